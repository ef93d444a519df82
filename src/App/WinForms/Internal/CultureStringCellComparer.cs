/*
 * Replaces the ordinal order of its base with a culture-aware comparison. It uses the culture's
 * CompareInfo with the given CompareOptions, or ArgumentGuard.InvariantCulture when no culture is
 * passed.
 */
using System.Globalization;
using Almelix.WinForms.Data;


namespace App.WinForms.Internal
	{
	internal sealed class CultureStringCellComparer : StringCellComparer
		{
		private readonly CompareInfo		Comparer;
		private readonly CompareOptions	Options;


		internal CultureStringCellComparer (IDumpWriter source, CompareOptions options, CultureInfo culture) : base (source)
			{
			if (culture == null)
				{
				culture = ArgumentGuard.InvariantCulture;
				}


			this.Comparer = culture.CompareInfo;
			this.Options = options;
			}


		protected override int CompareStrings (string left, string right)
			{
			if (object.ReferenceEquals (left, right))
				{
				return 0;
				}

			return this.Comparer.Compare (left, right, this.Options);
			}
		}
	}
