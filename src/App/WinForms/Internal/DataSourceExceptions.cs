using System;

namespace App.WinForms.Internal
{
	/// <summary>
	/// Thrown when a data source is none of the kinds a list can bind to.
	/// </summary>
	internal sealed class DataSourceNotSuitableException : Exception
	{
		internal DataSourceNotSuitableException()
		{
		}
	}

	/// <summary>
	/// Wraps a failure met while columns were built from a data source.
	/// </summary>
	internal sealed class DataSourceBindingException : Exception
	{
		internal DataSourceBindingException(Exception inner) : base(inner.Message, inner)
		{
		}
	}
}
