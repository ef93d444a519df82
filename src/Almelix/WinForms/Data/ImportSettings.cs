/*
 * Bundles the culture, an exact date-time format with its DateTimeStyles, and the NumberStyles to
 * use when imported text is turned into values. Each constructor fills only the fields it takes.
 * The rest keep their defaults (null culture and format, zero enum flags) until they are set
 * through the properties. Enum arguments pass through ArgumentGuard.CheckEnum before they are
 * stored, while culture and format are stored without checks.
 */
namespace Almelix.WinForms.Data
{
    using System;
    using System.Globalization;

    using App.WinForms.Internal;


    public sealed class ImportSettings
    {
        /// <summary>
        /// These fields are internal so other code in the assembly can read them directly; the
        /// properties below wrap the same storage.
        /// </summary>
        internal CultureInfo culture;
        internal string dateTimeFormat;
        internal DateTimeStyles dateTimeStyle;
        internal NumberStyles numberStyle;


        public ImportSettings(CultureInfo culture)
        {
            this.culture = culture;
        }

        public ImportSettings(String dateTimeFormat,
            DateTimeStyles dateTimeStyle)
        {
            ArgumentGuard.CheckEnum(dateTimeStyle, "dateTimeStyle");

            this.dateTimeFormat = dateTimeFormat;
            this.dateTimeStyle = dateTimeStyle;
        }

        public ImportSettings(String dateTimeFormat,
            DateTimeStyles dateTimeStyle, CultureInfo culture)
        {
            ArgumentGuard.CheckEnum(dateTimeStyle, "dateTimeStyle");

            this.culture = culture;
            this.dateTimeFormat = dateTimeFormat;
            this.dateTimeStyle = dateTimeStyle;
        }

        public ImportSettings(NumberStyles numberStyle)
        {
            ArgumentGuard.CheckEnum(numberStyle, "numberStyle");

            this.numberStyle = numberStyle;
        }

        public ImportSettings(NumberStyles numberStyle,
            CultureInfo culture)
        {
            ArgumentGuard.CheckEnum(numberStyle, "numberStyle");

            this.culture = culture;
            this.numberStyle = numberStyle;
        }

        public CultureInfo CultureInfo
        {
            get { return this.culture; }
            set { this.culture = value; }
        }

        public String DateTimeFormat
        {
            get { return this.dateTimeFormat; }
            set { this.dateTimeFormat = value; }
        }

        public DateTimeStyles DateTimeStyle
        {
            get { return this.dateTimeStyle; }
            set
            {
                // Validation runs only on a change, so assigning the value already held returns
                // without calling CheckEnum.
                if (this.dateTimeStyle != value)
                {
                    ArgumentGuard.CheckEnum(value, "value");
                    this.dateTimeStyle = value;
                }
            }
        }

        public NumberStyles NumberStyle
        {
            get { return this.numberStyle; }
            set
            {
                // Same pattern as DateTimeStyle: CheckEnum runs only when the assigned style
                // differs from the stored one.
                if (this.numberStyle != value)
                {
                    ArgumentGuard.CheckEnum(value, "value");
                    this.numberStyle = value;
                }
            }
        }
    }
}
