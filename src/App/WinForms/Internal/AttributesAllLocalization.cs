/*
 * NotifyChangedAttribute is a bodyless marker for properties and events;
 * ResourceDescriptionAttribute takes its description from ImageResources.GetString for a
 * ResourceKeys value.
 */
#pragma warning disable 1591

using System;
using System.ComponentModel;

namespace App.WinForms.Internal
{
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Event, AllowMultiple = false)]
	internal sealed class NotifyChangedAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false)]
	internal sealed class ResourceDescriptionAttribute : DescriptionAttribute
	{
		/// <summary>
		/// Looks the text up each time an instance is built, rather than caching it in a static
		/// field.
		/// </summary>
		public ResourceDescriptionAttribute(ResourceKeys key)
			: base(ImageResources.GetString(key))
		{
		}
	}

	//namespace App.WinForms.Internal
}
