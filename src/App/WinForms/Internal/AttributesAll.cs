/*
 * Category attributes that group properties and events of the controls in a property grid. Most
 * look up their category name once, in a static field set from ImageResources.GetFormsString with
 * a resource key and an English fallback, and hand it to CategoryAttribute's constructor.
 * DisplayStyles and _Mapping pass fixed literals instead and make no lookup. Each attribute may
 * appear at most once per member, and PropertyChangedCategoryAttribute applies only to events.
 */
#pragma warning disable 1591

using System;
using System.ComponentModel;

namespace App.WinForms.Internal
{
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Event, AllowMultiple = false)]
	internal sealed class AccessibilityCategoryAttribute : global::System.ComponentModel.CategoryAttribute
	{
		/// <summary>
		/// Looked up once, when the type is first used, and shared by every instance; unlike most
		/// of the other fields it is internal, so code outside the class can read the same text.
		/// </summary>
		internal static String CategoryName = ImageResources.GetFormsString("CatAccessibility", "Accessibility");

		/// <summary>
		/// The static CategoryName is already set when this runs, because static initializers
		/// finish before the first instance is built.
		/// </summary>
		public AccessibilityCategoryAttribute()
			: base(CategoryName)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Event, AllowMultiple = false)]
	internal sealed class AppearanceCategoryAttribute : global::System.ComponentModel.CategoryAttribute
	{
		/// <summary>
		/// Internal like the accessibility name, so the resolved text can be read from outside the
		/// class.
		/// </summary>
		internal static String CategoryName = ImageResources.GetFormsString("CatAppearance", "Appearance");

		public AppearanceCategoryAttribute()
			: base(CategoryName)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Event, AllowMultiple = false)]
	internal sealed class BehaviorCategoryAttribute : global::System.ComponentModel.CategoryAttribute
	{
		/// <summary>
		/// Private, used only to feed the base constructor; the lookup happens once for the type.
		/// </summary>
		private static string CategoryName = ImageResources.GetFormsString("CatBehavior", "Behavior");

		public BehaviorCategoryAttribute()
			: base(CategoryName)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Event, AllowMultiple = false)]
	internal sealed class DataCategoryAttribute : global::System.ComponentModel.CategoryAttribute
	{
		private static string CategoryName = ImageResources.GetFormsString("CatData", "Data");

		public DataCategoryAttribute()
			: base(CategoryName)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Event, AllowMultiple = false)]
	internal sealed class DisplayStylesCategoryAttribute : global::System.ComponentModel.CategoryAttribute
	{
		/// <summary>
		/// Passes the literal DisplayStyles straight to the base, with no resource lookup.
		/// </summary>
		public DisplayStylesCategoryAttribute()
			: base("DisplayStyles")
		{
		}
	}

	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Event, AllowMultiple = false)]
	internal sealed class FocusCategoryAttribute : global::System.ComponentModel.CategoryAttribute
	{
		private static string CategoryName = ImageResources.GetFormsString("CatFocus", "Focus");

		public FocusCategoryAttribute()
			: base(CategoryName)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Event, AllowMultiple = false)]
	internal sealed class LayoutCategoryAttribute : global::System.ComponentModel.CategoryAttribute
	{
		private static string CategoryName = ImageResources.GetFormsString("CatLayout", "Layout");

		public LayoutCategoryAttribute()
			: base(CategoryName)
		{
		}
	}

	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Event, AllowMultiple = false)]
	internal sealed class MappingCategoryAttribute : global::System.ComponentModel.CategoryAttribute
	{
		/// <summary>
		/// The leading underscore is part of the category text handed to the base; no resource
		/// lookup is made.
		/// </summary>
		public MappingCategoryAttribute()
			: base("_Mapping")
		{
		}
	}

	/// <summary>
	/// Restricted to events, unlike the other categories here, which also allow properties.
	/// </summary>
	[AttributeUsage(AttributeTargets.Event, AllowMultiple = false)]
	internal sealed class PropertyChangedCategoryAttribute : global::System.ComponentModel.CategoryAttribute
	{
		private static string CategoryName = ImageResources.GetFormsString("CatPropertyChanged", "PropertyChanged");

		public PropertyChangedCategoryAttribute()
			: base(CategoryName)
		{
		}
	}

	//namespace App.WinForms.Internal
}
