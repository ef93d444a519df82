/*
 * Turns DateTime values into text under a .NET-style date and time format string; the values are
 * either read from a column or passed in directly. Construction resolves the provider's
 * DateTimeFormatInfo and calendar, and expands a one-character standard specifier into the
 * culture's full pattern. It then compiles the pattern into an ordered array of IPatternPart
 * objects. If the compiler rejects the pattern, the pattern is kept with its provider and later
 * handed to DateTime.ToString instead. At format time each part in turn writes its field or
 * literal to a TextWriter or to a reused TextBuffer, taking time-of-day fields from the value's
 * ticks. A lazily created shared instance, built from ArrayHelper.FormatCulture and the general
 * pattern, serves the static Format and Write methods.
 */
using System;
using System.IO;
using System.Globalization;

namespace App.WinForms.Internal
{
    /// <summary>
    /// Formats <see cref="DateTime"/> values. A custom pattern is compiled once into a list of
    /// parts that write straight to a <see cref="TextWriter"/>; a pattern that cannot be compiled
    /// falls back to <see cref="DateTime.ToString(string, IFormatProvider)"/>.
    /// </summary>
    internal sealed class DateTimeFormatter : FormatterBase
    {
        /// <summary>
        /// True when the column may hold <see cref="DBNull"/> values.
        /// </summary>
        private readonly bool isNullable;

        /// <summary>
        /// The column whose values are formatted.
        /// </summary>
        private readonly ColumnBase column;

        /// <summary>
        /// The format string used when the pattern was not compiled.
        /// </summary>
        private readonly string formatString;

        /// <summary>
        /// The format provider used when the pattern was not compiled.
        /// </summary>
        private readonly IFormatProvider formatProvider;

        /// <summary>
        /// Created lazily by the DefaultCalendar property and then shared by every instance; it
        /// replaces a non-Gregorian calendar when the 'U' specifier is expanded.
        /// </summary>
        private static GregorianCalendar defaultCalendar;

        /// <summary>
        /// The shared instance using the default format.
        /// </summary>
        private static DateTimeFormatter defaultInstance;

        /// <summary>
        /// Calendar that will be used. Tied to <see cref="formatInfo"/>.
        /// </summary>
        private readonly Calendar calendar;

        /// <summary>
        /// True when the pattern was compiled into <see cref="formatElements"/>.
        /// </summary>
        private readonly bool isCompiled;

        /// <summary>
        /// The formatting info object as determined from the supplied format information.
        /// </summary>
        private readonly DateTimeFormatInfo formatInfo;

        /// <summary>
        /// List of compiled formatting elements.
        /// </summary>
        private readonly IPatternPart[] formatElements;

        /// <summary>
        /// A number of <see cref="formatElements"/> in use. The array may be oversized.
        /// </summary>
        private readonly int formatElementsCount;

        /// <summary>
        /// True when the value is converted to universal time before output.
        /// </summary>
        private readonly bool isUTCBeingOutput;

        /// <summary>
        /// Buffer reused for string output.
        /// </summary>
        private TextBuffer buffer;

        /// <summary>
        /// True while the pattern holds no day, month or year element.
        /// </summary>
        private readonly bool isTimeOnly = true;

        /// <summary>
        /// Creates an instance that uses the default format.
        /// </summary>
        private DateTimeFormatter() 
        {
            // A null format takes the empty-format path in Compile. That path gives the general
            // 'G' pattern, unless the culture's calendar is one of those that force the fallback.
            string formatString = null;

            // The result of Compile is stored in isCompiled and tested in one step. On success
            // formatString and formatProvider stay null, because the compiled parts carry
            // everything the output needs.
            if (! (this.isCompiled = Compile(formatString, ArrayHelper.FormatCulture, ref this.formatInfo, 
                ref this.calendar, ref this.formatElements, ref this.formatElementsCount, ref this.isTimeOnly, 
                ref this.isUTCBeingOutput)))
            {
                // Only reached when Compile returned false, so FormatCore and WriteCore later pass
                // a null format to DateTime.ToString with the same culture.
                this.formatString = formatString;
                this.formatProvider = ArrayHelper.FormatCulture;
            }
        }

        /// <summary>
        /// Creates an instance that formats the values of a column with a custom format.
        /// </summary>
        internal DateTimeFormatter(ColumnBase column, string formatString, IFormatProvider formatProvider) 
        {
            // Read once here so that each GetValue call can choose between the typed read and the
            // boxed read with a DBNull check.
            this.isNullable = column.IsNullable();
            this.column = column;

            // A FormatException thrown while compiling leaves this constructor. Examples are an
            // unknown standard specifier, an unterminated quote, a trailing '%' or backslash, or
            // more than seven 'f' characters. A false result only means the pattern is kept for
            // DateTime.ToString.
            if (! (this.isCompiled = Compile(formatString, formatProvider, ref this.formatInfo, 
                ref this.calendar, ref this.formatElements, ref this.formatElementsCount, ref this.isTimeOnly, 
                ref this.isUTCBeingOutput)))
            {
                // The raw pattern, not its expansion, is kept here, so DateTime.ToString
                // interprets a standard specifier itself.
                this.formatString = formatString;
                this.formatProvider = formatProvider;
            }
        }

        /// <summary>
        /// Formats the <c>DateTime</c> with the default format.
        /// </summary>
        internal static string Format(DateTime dateTime) 
        {
            // The shared instance is built on first use and then reused by both Format and Write.
            if (defaultInstance == null) defaultInstance = new DateTimeFormatter();

            return defaultInstance.FormatCore(dateTime);
        }

        /// <summary>
        /// Formats the column value at the given index, or returns <paramref name="default_value"/> for a null value.
        /// </summary>
        public override string GetValue(int index, string default_value) 
        {
            DateTime value;

            // A non-nullable column is read through the typed accessor, which avoids boxing. Only
            // a nullable column goes through the object accessor, so that DBNull can be detected.
            if (! isNullable)
                value = column.GetDateTime(index);
            else
            {
                object obj = column.GetValue(index);

                // A DBNull cell returns the caller's default text at once, without formatting
                // anything.
                if (Convert.IsDBNull(obj)) 
                    return default_value;

                // The cast unboxes the cell, so a nullable column is expected to hold boxed
                // DateTime values besides DBNull.
                value = (DateTime) obj;
            }

            return FormatCore(value);
        }

        /// <summary>
        /// Writes the <c>DateTime</c> with the default format.
        /// </summary>
        internal static void Write(TextWriter writer, DateTime dateTime) 
        {
            if (defaultInstance == null) defaultInstance = new DateTimeFormatter();

            defaultInstance.WriteCore(writer, dateTime);
        }

        /// <summary>
        /// Writes the column value at the given index, or <paramref name="default_value"/> for a null value.
        /// </summary>
        public override void GetValue(int index, string default_value, TextWriter writer) 
        {
            DateTime value;

            // Null handling is the same as in the string overload, except that the default text is
            // written to the writer instead of returned.
            if (! isNullable)
                value = column.GetDateTime(index);
            else
            {
                object obj = column.GetValue(index);

                if (Convert.IsDBNull(obj)) 
                {
                    writer.Write(default_value);

                    return;
                }

                value = (DateTime) obj;
            }

            WriteCore(writer, value);
        }

        /// <summary>
        /// Returns the <c>String</c> representation of the given <see cref="DateTime"/> instance.
        /// </summary>
        private string FormatCore(DateTime dateTime) 
        {
            // On the compiled path every part writes into the instance's buffer, and the buffer's
            // text is returned. The buffer is created on first use with a capacity of 32 and kept
            // for later calls.
            if (this.isCompiled) 
            {
                string output;

                if (this.buffer == null)
                    this.buffer = new TextBuffer(32);

                // The 'U' specifier sets this flag, so the value is converted before any part
                // reads it. ToUniversalTime treats a value of unspecified kind as local time.
                if (this.isUTCBeingOutput) 
                    dateTime = dateTime.ToUniversalTime();

                // These are the ticks of the value as written, taken after any conversion. The
                // hour, minute, second and fraction parts divide these ticks to get their fields,
                // so the calendar is not consulted for them.
                long ticksUnconverted = dateTime.Ticks;

                // Passed to each part so that the offset field can tell a time-only value from a
                // full date.
                bool isTimeOnly = this.isTimeOnly;

                // Only the first formatElementsCount slots are filled, and the array may hold
                // further empty slots.
                for (int i=0; i < this.formatElementsCount; ++ i)
                    formatElements[i].Write(this.buffer, dateTime, ticksUnconverted, isTimeOnly);

                output = this.buffer.ToString();

                return output;
            } 
            else 
                return (dateTime.ToString(formatString, formatProvider));
        }

        /// <summary>
        /// Writes the <c>String</c> representation of the given <see cref="DateTime"/> instance
        /// to the supplied writer.
        /// </summary>
        private void WriteCore(TextWriter writer, DateTime dateTime) 
        {
            // Follows the same steps as FormatCore, but the parts write straight to the caller's
            // writer, so the buffer is not touched.
            if (this.isCompiled) 
            {
                if (this.isUTCBeingOutput) 
                    dateTime = dateTime.ToUniversalTime();

                long ticksUnconverted = dateTime.Ticks;

                bool isTimeOnly = this.isTimeOnly;

                for (int i=0; i < this.formatElementsCount; ++ i)
                    this.formatElements[i].Write(writer, dateTime, ticksUnconverted, isTimeOnly);
            } 
            else 
                writer.Write (dateTime.ToString(this.formatString, this.formatProvider));
        }

        /// <summary>
        /// Resolves the format information and calendar, expands a standard format specifier
        /// and compiles the resulting pattern.
        /// </summary>
        /// <returns>
        /// True if the pattern was compiled; false if it must be formatted by <c>DateTime.ToString</c>.
        /// </returns>
        private static bool Compile(string inFormatString, IFormatProvider iFormatProvider, ref
            DateTimeFormatInfo dateTimeFormatInfo, ref Calendar calendar, ref IPatternPart[] formatElements, ref 
            int formatElementsCount, ref bool isTimeOnly, ref bool isUTCBeingOutput)
        {
            // GetInstance accepts a culture, a DateTimeFormatInfo or a provider that supplies one.
            // The calendar and its kind decide which pattern letters can be compiled.
            dateTimeFormatInfo = DateTimeFormatInfo.GetInstance(iFormatProvider);
            calendar = dateTimeFormatInfo.Calendar;

            CalendarKind mode = GetCalendarKind(calendar);

            // A null format is treated the same as an empty one.
            int length = (inFormatString == null ? 0 : inFormatString.Length);

            // Formats of zero or one character are standard specifiers and are expanded first.
            // Longer formats are compiled as custom patterns as they stand.
            if (length <= 1) 
            {
                char formatChar;

                if (length == 0)
                {
                    // For an empty format the five listed calendars are not compiled; false sends
                    // the value to DateTime.ToString with a null format. Every other kind,
                    // including Other, uses the general 'G' pattern: ShortDatePattern, a space,
                    // then LongTimePattern.
                    switch (mode)
                    {
                        case CalendarKind.Hebrew:
                        case CalendarKind.Hijri:
                        case CalendarKind.Japanese:
                        case CalendarKind.Julian:
                        case CalendarKind.Taiwan:
                            return false;
                        default:
                            formatChar = 'G';
                            length = 1;
                            break;
                    }
                }
                else
                    formatChar = inFormatString[0];

                // Expansion may replace the format info, the calendar and the mode, and may turn
                // on UTC output, all through the ref parameters. An unknown specifier throws
                // FormatException.
                inFormatString = ExpandStandardFormat(formatChar, ref dateTimeFormatInfo, ref calendar, 
                    ref mode, ref isUTCBeingOutput);

                // The length is read again because the expanded pattern is longer than the
                // one-character specifier.
                length = inFormatString.Length;
            }

            // DateTime.Now is captured once here and stored in each 'z' part; that part uses the
            // offset for this date when formatting a time-only value.
            return CompileParts(inFormatString.ToCharArray(0, length), 0, length, dateTimeFormatInfo
                , calendar, mode, ref formatElements, ref formatElementsCount, ref isTimeOnly, 
                DateTime.Now);
        }

        /// <summary>
        /// Splits the format pattern into parts that are later used by the compiled output.
        /// </summary>
        /// <returns>
        /// False if the pattern holds an element that cannot be compiled.
        /// </returns>
        private static bool CompileParts(char[] inFormatString, int start, int end, 
            DateTimeFormatInfo dateTimeFormatInfo, Calendar calendar, CalendarKind mode, 
            ref IPatternPart[] formatElements, ref int formatElementsCount, ref bool isTimeOnly, DateTime dateTimeNow)
        {
            // Number of pattern characters the current element used up. The for statement adds it
            // to start after each pass, including passes that end in continue.
            int deltaAhead;

            for (; start < end; start += deltaAhead)
            {
                IPatternPart newElement;

                char currChar = inFormatString[start];

                // Each letter case counts the run of that letter with CharsRepeats, and the run
                // length chooses the form. For example, "d" and "dd" give the day number, "ddd"
                // the abbreviated day name, and four or more the full name.
                switch (currChar) 
                {
                    case 'd':
                        deltaAhead = CharsRepeats(inFormatString, end, start, currChar);

                        // In the Hebrew calendar a numeric day cannot be compiled, so the whole
                        // pattern falls back to DateTime.ToString. Day names in that calendar
                        // still compile.
                        if (mode == CalendarKind.Hebrew && deltaAhead <= 2) return false;

                        if (deltaAhead <= 2) 
                            newElement = new FieldPart(PatternField.DayOfMonth
                                , deltaAhead, dateTimeFormatInfo, calendar);
                        else
                        {
                            if (deltaAhead == 3) 
                                newElement = new FieldPart(PatternField.AbbreviatedDayName
                                    , 0, dateTimeFormatInfo, calendar);
                            else 
                                newElement = new FieldPart(PatternField.DayName
                                    , 0, dateTimeFormatInfo, calendar);
                        }

                        // A day, month or year element marks the pattern as holding a date, which
                        // changes how the 'z' part picks its offset at output time.
                        isTimeOnly = false;

                        break;

                    case 'M':
                        deltaAhead = CharsRepeats(inFormatString, end, start, currChar);

                        // There is no part for the full month name, so "MMMM" and longer fall
                        // back, as does any month in the Hebrew calendar. "MMM" gives the
                        // abbreviated name.
                        if (mode == CalendarKind.Hebrew || deltaAhead >= 4) return false;

                        if (deltaAhead <= 2) 
                            newElement = new FieldPart(PatternField.Month
                                , deltaAhead, dateTimeFormatInfo, calendar);
                        else 
                            newElement = new FieldPart(PatternField.AbbreviatedMonthName
                                , 0, dateTimeFormatInfo, calendar);

                        isTimeOnly = false;

                        break;
                    case 'y':
                        // Years in the Hebrew calendar are not compiled, whatever the run length.
                        if (mode == CalendarKind.Hebrew) return false;

                        deltaAhead = CharsRepeats(inFormatString, end, start, currChar);

                        // Japanese and Taiwan years are always written as two-digit numbers,
                        // whatever the run length. For example, year 6 of an era writes 06 even
                        // for "yyyy".
                        if (mode == CalendarKind.Japanese || mode == CalendarKind.Taiwan)
                            newElement = new FieldPart(PatternField.Year
                                , 2, dateTimeFormatInfo, calendar);
                        else 
                            newElement = new FieldPart(PatternField.Year
                                , deltaAhead, dateTimeFormatInfo, calendar);

                        isTimeOnly = false;

                        break;
                    // Hour, minute and second parts receive the run length as their digit count,
                    // and FieldPart caps it at two.
                    case 'h':
                        deltaAhead = CharsRepeats(inFormatString, end, start, currChar);

                        newElement = new FieldPart(PatternField.Hour12
                            , deltaAhead, dateTimeFormatInfo, calendar);

                        break;
                    case 'H':
                        deltaAhead = CharsRepeats(inFormatString, end, start, currChar);

                        newElement = new FieldPart(PatternField.Hour24
                            , deltaAhead, dateTimeFormatInfo, calendar);

                        break;
                    case 's':
                        deltaAhead = CharsRepeats(inFormatString, end, start, currChar);

                        newElement = new FieldPart(PatternField.Second
                            , deltaAhead, dateTimeFormatInfo, calendar);

                        break;
                    case 'm':
                        deltaAhead = CharsRepeats(inFormatString, end, start, currChar);

                        newElement = new FieldPart(PatternField.Minute
                            , deltaAhead, dateTimeFormatInfo, calendar);

                        break;
                    // A run of n 'f' characters writes the first n digits of the fraction of a
                    // second. FractionPart throws for a run longer than seven.
                    case 'f':
                        deltaAhead = CharsRepeats(inFormatString, end, start, currChar);

                        newElement = new FractionPart(deltaAhead);

                        break;
                    // 'F', the fraction form that drops trailing zeros, has no compiled part, so
                    // any pattern that uses it falls back.
                    case 'F':
                        return false;
                    case 't':
                        // A single "t" writes the first character of the designator, and "tt" or
                        // longer writes the full designator.
                        deltaAhead = CharsRepeats(inFormatString, end, start, currChar);

                        newElement = new AmPmPart(dateTimeFormatInfo, deltaAhead);

                        break;
                    case 'z':
                        // The offset part keeps neither the format info nor the calendar; it keeps
                        // the compile-time DateTime.Now instead.
                        deltaAhead = CharsRepeats(inFormatString, end, start, currChar);

                        newElement = new FieldPart(dateTimeNow, deltaAhead);

                        break;

                    case 'g':
                        deltaAhead = CharsRepeats(inFormatString, end, start, currChar);

                        // The run length is stored but does not change the output; the era name
                        // comes from the format info.
                        newElement = new FieldPart(PatternField.Era
                            , deltaAhead, dateTimeFormatInfo, calendar);

                        break;

                    // Each 'K' uses up one character, so "KK" produces two Kind parts.
                    case 'K':
                        deltaAhead = 1;
                        newElement = new FieldPart(PatternField.Kind, 1
                            , dateTimeFormatInfo, calendar);
                        break;

                    // '/' stands for the culture's date separator, which is resolved now from the
                    // format info. A null or empty separator adds no part, and continue still
                    // moves past the '/' by deltaAhead.
                    case '/':
                    {
                        deltaAhead = 1;
                        string dateSeparator = dateTimeFormatInfo.DateSeparator;

                        if (dateSeparator == null) continue;

                        int count = dateSeparator.Length;
                        if (count == 0) continue;

                        // A one-character separator uses the char part, and a longer one uses a
                        // string part.
                        if (count == 1)
                            newElement = new LiteralCharPart(dateSeparator[0]);
                        else
                            newElement = new LiteralStringPart(dateSeparator);
                    }
                    break;

                    // ':' is handled like '/', but with the culture's time separator.
                    case ':':
                    {
                        deltaAhead = 1;
                        string timeSeparator = dateTimeFormatInfo.TimeSeparator;

                        if (timeSeparator == null) continue;

                        int count = timeSeparator.Length;
                        if (count == 0) continue;

                        if (count == 1)
                            newElement = new LiteralCharPart(timeSeparator[0]);
                        else
                            newElement = new LiteralStringPart(timeSeparator);
                    }
                    break;

                    // '%' marks the next character as a single custom specifier on its own, so
                    // "%d" writes only the day number. A '%' at the end of the pattern, or
                    // followed by another '%', throws FormatException.
                    case '%':
                        start ++;
                        if (start == end || (currChar = inFormatString[start]) == '%')
                            throw new FormatException(ImageResources.GetString(ResourceKeys.IncorrectFormatMsg));

                        deltaAhead = 1;
                        // The recursive call compiles exactly one character and appends to the
                        // same array and count. Because its end is start + 1, a letter run inside
                        // it always counts 1. The deltaAhead of 1 then steps past that character.
                        if (!CompileParts(inFormatString, start, start + 1, dateTimeFormatInfo, calendar, 
                            mode, ref formatElements, ref formatElementsCount, ref isTimeOnly, dateTimeNow))
                            return false;
                        continue;
                    // Text between matching single or double quotes becomes one literal part. For
                    // example, "'T'" uses three characters and writes T.
                    case '"':
                    case '\'':
                        deltaAhead = LeanToSingleQuotes(inFormatString, end, start);

                        newElement = new LiteralStringPart(new string(inFormatString, start+1, deltaAhead-2));

                        break;
                    // A backslash makes the next character a literal; a backslash at the end of
                    // the pattern throws FormatException.
                    case '\\':
                        start ++;
                        if (start == end) throw new FormatException(ImageResources.GetString(ResourceKeys.IncorrectFormatMsg));

                        deltaAhead = 1;
                        newElement = new LiteralCharPart(inFormatString[start]);
                        break;
                    // Any other character, such as a space, a dash or a comma, is written as it
                    // stands.
                    default:
                        deltaAhead = 1;
                        newElement = new LiteralCharPart(inFormatString[start]);
                        break;
                }

                // The array grows in steps of ten whenever the count reaches a multiple of ten: 0
                // parts gives 10 slots, 10 gives 20, and so on. The existing parts are copied over
                // first.
                if (formatElementsCount % 10 == 0) 
                {
                    IPatternPart[] newFormatElements = ArrayHelper.CreateArray(typeof(IPatternPart)
                        , formatElementsCount + 10) as IPatternPart[];

                    if (formatElementsCount > 0) Array.Copy(formatElements, 0, newFormatElements, 0
                        , formatElementsCount);

                    ArrayHelper.ClearArray(formatElements);
                    formatElements = newFormatElements;
                }

                // Parts are stored in pattern order, which is also the order in which they are
                // written.
                formatElements[formatElementsCount++] = newElement;
            }

            // Reached only after every character up to end has been turned into a part or skipped.
            return true;
        }

        /// <summary>
        /// Expands a standard format specifier into the culture's pattern. Some specifiers
        /// switch to the invariant format information; <c>U</c> also forces the Gregorian
        /// calendar and output in universal time.
        /// </summary>
        private static string ExpandStandardFormat(char formatChar, 
            ref DateTimeFormatInfo dateTimeFormatInfo, ref Calendar calendar, 
            ref CalendarKind mode, ref bool formatInUtc)
        {
            // The first switch adjusts the formatting context and the second picks the pattern;
            // both switch on the same character.
            switch (formatChar)
            {
                case 'O':
                case 'R':
                case 'o':
                case 'r':
                case 's':
                case 'u':
                    // These specifiers describe fixed round-trip or sortable layouts, so they use
                    // the invariant culture whatever the supplied provider, and its calendar.
                    dateTimeFormatInfo = DateTimeFormatInfo.InvariantInfo;
                    calendar = dateTimeFormatInfo.Calendar;
                    mode = GetCalendarKind(calendar);
                    break;
                case 'U':
                    // Clone gives a writable copy, so replacing its calendar leaves the provider's
                    // own format info unchanged.
                    dateTimeFormatInfo = dateTimeFormatInfo.Clone() as DateTimeFormatInfo;
                    calendar = dateTimeFormatInfo.Calendar;
                    mode = GetCalendarKind(calendar);
                    // When the culture's calendar is not Gregorian, the shared Gregorian calendar
                    // replaces it in the local variables and on the cloned format info. The parts
                    // built afterwards then read that calendar.
                    if (mode != CalendarKind.Gregorian)
                    {
                        calendar = DefaultCalendar;
                        mode = CalendarKind.Gregorian;
                        dateTimeFormatInfo.Calendar = calendar;
                    }
                    // FormatCore and WriteCore apply the conversion to universal time before any
                    // part runs.
                    formatInUtc = true;
                    break;
            }

            // Patterns made from two culture patterns are joined by a single space. For example,
            // 'g' is ShortDatePattern, a space, then ShortTimePattern.
            switch (formatChar)
            {
                case 'd': return dateTimeFormatInfo.ShortDatePattern;
                case 'f': return dateTimeFormatInfo.LongDatePattern + " " + dateTimeFormatInfo.ShortTimePattern;
                case 'g': return dateTimeFormatInfo.ShortDatePattern + " " + dateTimeFormatInfo.ShortTimePattern;
                case 'y':
                case 'Y': return dateTimeFormatInfo.YearMonthPattern;
                case 'M':
                case 'm': return dateTimeFormatInfo.MonthDayPattern;
                case 'o':
                // The round-trip pattern is fixed. Its quoted separators keep ':' from being
                // replaced by the culture's time separator. Seven 'f' characters and 'K' give full
                // tick precision and the kind marker.
                case 'O': return "yyyy'-'MM'-'dd'T'HH':'mm':'ss.fffffffK";
                case 'r':
                case 'R': return dateTimeFormatInfo.RFC1123Pattern;
                case 's': return dateTimeFormatInfo.SortableDateTimePattern;
                case 't': return dateTimeFormatInfo.ShortTimePattern;
                case 'u': return dateTimeFormatInfo.UniversalSortableDateTimePattern;
                case 'D': return dateTimeFormatInfo.LongDatePattern;
                case 'F': return dateTimeFormatInfo.FullDateTimePattern;
                case 'G': return dateTimeFormatInfo.ShortDatePattern + " " + dateTimeFormatInfo.LongTimePattern;
                case 'T': return dateTimeFormatInfo.LongTimePattern;
                case 'U': return dateTimeFormatInfo.FullDateTimePattern;
                // Any character not listed, such as 'x', throws FormatException, which leaves the
                // constructor.
                default: throw new FormatException(ImageResources.GetString(ResourceKeys.IncorrectFormatMsg));
            }
        }

        /// <summary>
        /// Determines the kind of the given calendar.
        /// </summary>
        /// <returns>
        /// <see cref="CalendarKind.Other"/> if the calendar is none of the known ones.
        /// </returns>
        private static CalendarKind GetCalendarKind(Calendar calendar)
        {
            // Types are compared exactly, so a class derived from one of these calendars maps to
            // Other, like any unlisted calendar.
            Type calendarType = calendar.GetType();

            if (calendarType == typeof(GregorianCalendar)) return CalendarKind.Gregorian;
            if (calendarType == typeof(JapaneseCalendar)) return CalendarKind.Japanese;
            if (calendarType == typeof(TaiwanCalendar)) return CalendarKind.Taiwan;
            if (calendarType == typeof(HijriCalendar)) return CalendarKind.Hijri;
            if (calendarType == typeof(HebrewCalendar)) return CalendarKind.Hebrew;
            if (calendarType == typeof(JulianCalendar)) return CalendarKind.Julian;

            return CalendarKind.Other;
        }

        /// <summary>
        /// The shared Gregorian calendar.
        /// </summary>
        private static GregorianCalendar DefaultCalendar
        {
            get
            {
                // Created once on first access, then shared by all callers.
                if (defaultCalendar == null)
                    defaultCalendar = new GregorianCalendar();

                return defaultCalendar;
            }
        }

        /// <summary>
        /// Returns the length of the quoted string starting at <paramref name="start"/>,
        /// including both quotes and skipping characters escaped with a back-slash.
        /// </summary>
        /// <exception cref="FormatException">
        /// The quoted string is not terminated.
        /// </exception>
        private static int LeanToSingleQuotes(char[] 
            inFormatString, int end, int start)
        {
            // deltaAhead holds the opening position so that the returned length can be computed
            // from it.
            int deltaAhead = start;

            // The first character is the opening quote, and only the same character closes the
            // string. A single quote can therefore appear inside double quotes, and the reverse.
            char quoteChar = inFormatString[start ++];
            char currChar;

            while (start < end) 
            {
                currChar = inFormatString[start ++];

                // The count includes both quotes. For "'ab'" at position 0, the closing quote is
                // read at index 3, start becomes 4, and 4 is returned.
                if (currChar == quoteChar) return start - deltaAhead;

                // The character after a backslash is skipped, so an escaped quote does not close
                // the string. The method throws when the escape leaves no room for a closing
                // quote.
                if (currChar == '\\') 
                {
                    start ++;
                    if (start >= end)
                        throw new FormatException(ImageResources.GetString(ResourceKeys.IncorrectFormatMsg));
                }
            }

            // Reached when the pattern ends before the closing quote; the message is formatted
            // with the quote character.
            throw new FormatException(String.Format(ArrayHelper.FormatCulture
                , ImageResources.GetString(ResourceKeys.IncorrectFormatBadQuoteMsg), quoteChar));
        }

        /// <summary>
        /// Counts matching chars.
        /// </summary>
        private static int CharsRepeats(char[] inFormatString, int end, int start, char inMatchChar)
        {
            // The character at start is always counted, so the result is at least 1. For example,
            // "yyyy-MM" from position 0 returns 4.
            int deltaAhead = start;

            for (start ++; (start < end) && (inFormatString[start] == inMatchChar); start ++);
            return start - deltaAhead;
        }

        /// <summary>
        /// Writes a single literal character.
        /// </summary>
        private sealed class LiteralCharPart : IPatternPart
        {
            private readonly char character;

            internal LiteralCharPart(char ch) { this.character = ch; }

            /// <summary>
            /// Writes its character whatever the value being formatted.
            /// </summary>
            void IPatternPart.Write(TextWriter writer, DateTime dateTime, long ticksUnconverted
                , bool isTimeOnly) { writer.Write(character); }
        }

        /// <summary>
        /// Writes a date or time field.
        /// </summary>
        private sealed class FieldPart : IPatternPart
        {
            readonly Calendar calendar;

            /// <summary>
            /// The run length of the pattern letter. For numeric fields it is the digit count; for
            /// names it is ignored, and for the offset it selects the layout.
            /// </summary>
            readonly int dominantLength;

            readonly DateTimeFormatInfo dateTimeFormatInfo;

            /// <summary>
            /// Set only by the offset constructor. A time-only value takes its offset from this
            /// date.
            /// </summary>
            readonly DateTime staticDate;

            readonly PatternField numberType;

            internal FieldPart(PatternField numberType, int maskLength, 
                DateTimeFormatInfo dateTimeFormatInfo, Calendar calendar)
            {
                this.calendar = calendar;
                this.dominantLength = maskLength;
                this.dateTimeFormatInfo = dateTimeFormatInfo;
                this.numberType = numberType;
            }

            /// <summary>
            /// The offset constructor leaves the calendar and the format info unset, and the Offset
            /// case does not read them.
            /// </summary>
            internal FieldPart(DateTime concreteStaticDate, int dominantLength)
            {
                this.dominantLength = dominantLength;
                this.staticDate = concreteStaticDate;
                this.numberType = PatternField.Offset;
            }

            void IPatternPart.Write(TextWriter writer, DateTime dateTime, long ticksUnconverted, bool isTimeOnly)
            {
                int length = dominantLength;

                switch (numberType)
                {
                    case PatternField.DayOfMonth:
                        // Day and month numbers come from the resolved calendar, so they follow
                        // the culture's calendar and not always the Gregorian one.
                        OutputNDigitNumber(writer, calendar.GetDayOfMonth(dateTime), length);
                        break;
                    case PatternField.AbbreviatedDayName:
                        // The calendar's day of the week indexes the format info's day names.
                        writer.Write(dateTimeFormatInfo.GetAbbreviatedDayName(calendar.GetDayOfWeek(dateTime)));
                        break;
                    case PatternField.DayName:
                        writer.Write(dateTimeFormatInfo.GetDayName(calendar.GetDayOfWeek(dateTime)));
                        break;
                    case PatternField.Month:
                        OutputNDigitNumber(writer, calendar.GetMonth(dateTime), length);
                        break;
                    case PatternField.AbbreviatedMonthName:
                        writer.Write(dateTimeFormatInfo.GetAbbreviatedMonthName(calendar.GetMonth(dateTime)));
                        break;

                    case PatternField.Year:
                    {
                        int year = calendar.GetYear(dateTime);

                        // One or two y's keep only the last two digits: 2005 writes 5 with "y" and
                        // 05 with "yy". Lengths of three or five and more use a D format with that
                        // minimum width, so "yyyyy" turns 2024 into 02024.
                        if (length <= 2)
                            OutputNDigitNumber(writer, year % 100, length);
                        else if (length == 4)
                        {
                            // Four y's always write exactly four digits: 2024 gives 2, 0, 2, 4,
                            // and year 987 gives 0987.
                            writer.Write((char)('0' + year / 1000 % 10));
                            writer.Write((char)('0' + year / 100 % 10));
                            writer.Write((char)('0' + year / 10 % 10));
                            writer.Write((char)('0' + year % 10));
                        }
                        else
                            writer.Write(year.ToString("D" + length, ArrayHelper.FormatCulture));
                    }
                    break;

                    case PatternField.Hour12: 
                    {
                        // 36000000000 ticks make an hour, and the ticks of each midnight are whole
                        // days, so the remainder of 12 is the hour on a 12-hour clock. 0 becomes
                        // 12, so midnight and noon both write 12, and 13:00 writes 1.
                        int hours = checked((int) (ticksUnconverted / 36000000000L % 12L));
                        if (hours == 0) hours = 12;

                        OutputNDigitNumber(writer, hours, length);
                    }
                    break;

                    case PatternField.Hour24:
                    {
                        // The same division with a remainder of 24 gives the 24-hour clock; for
                        // example, 15:40 gives 15.
                        int hours = checked((int) (ticksUnconverted / 36000000000L % 24L));
                        OutputNDigitNumber(writer, hours, length);
                    }
                    break;

                    case PatternField.Minute: 
                    {
                        // 600000000 ticks make a minute, and below, 10000000 ticks make a second;
                        // the remainder of 60 keeps each field in range.
                        int minutes = checked((int) (ticksUnconverted / 600000000L % 60L));
                        OutputNDigitNumber(writer, minutes, length);
                    }
                    break;

                    case PatternField.Second:
                    {
                        int seconds = checked((int) (ticksUnconverted / 10000000L % 60L));
                        OutputNDigitNumber(writer, seconds, length);
                    }
                    break;

                    case PatternField.Offset:
                    {
                        // 864000000000 ticks make one day. A value below that lies on the first
                        // day of the DateTime range, and it counts as a bare time only when the
                        // pattern also has no date element.
                        TimeSpan utcOffset;

                        // A time-only value shorter than a day takes the offset of the compile date.
                        if (!isTimeOnly || ticksUnconverted >= 864000000000L)
                        {
                            // A UTC value is relabelled as local before the lookup, so the local
                            // zone's offset for that clock time is used.
                            if (dateTime.Kind == DateTimeKind.Utc) 
                                utcOffset = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.SpecifyKind(dateTime
                                , DateTimeKind.Local));
                            else
                                utcOffset = TimeZone.CurrentTimeZone.GetUtcOffset(dateTime);
                        }
                        else
                            utcOffset = TimeZone.CurrentTimeZone.GetUtcOffset(staticDate);

                        // "z" writes the signed hour and "zz" two signed digits; longer runs add
                        // minutes. An offset of 5:30 gives +5, +05 and +05:30.
                        if (length == 1) 
                            writer.Write(utcOffset.Hours.ToString("+0;-0", ArrayHelper.FormatCulture));
                        else if (length == 2)
                            writer.Write(utcOffset.Hours.ToString("+00;-00", ArrayHelper.FormatCulture));
                        else 
                        {
                            // For a negative offset both Hours and Minutes are negative, so they
                            // are negated after the fixed minus sign: -3:30 becomes -03:30.
                            if (utcOffset.Ticks >= 0)
                                writer.Write(string.Format(ArrayHelper.FormatCulture, "+{0:00}:{1:00}"
                                    , utcOffset.Hours, utcOffset.Minutes));
                            else
                                writer.Write(string.Format(ArrayHelper.FormatCulture, "-{0:00}:{1:00}"
                                    , checked(0 - utcOffset.Hours), checked(0 - utcOffset.Minutes)));
                        }
                    }
                    break;

                    case PatternField.Era:
                        writer.Write(dateTimeFormatInfo.GetEraName(calendar.GetEra(dateTime)));
                        break;

                    case PatternField.Kind: 
                    {
                        // The kind decides the suffix: Z for UTC, the local offset for Local, and
                        // nothing for Unspecified.
                        DateTimeKind dateTimeKind = dateTime.Kind;

                        switch (dateTimeKind)
                        {
                            case DateTimeKind.Utc:
                                writer.Write('Z');
                                break;

                            case DateTimeKind.Local:
                                TimeSpan utcOffset = TimeZone.CurrentTimeZone.GetUtcOffset(dateTime);

                                if (utcOffset.Ticks >= 0) 
                                    writer.Write(string.Format(ArrayHelper.FormatCulture, "+{0:00}:{1:00}"
                                        , utcOffset.Hours, utcOffset.Minutes));
                                else 
                                    writer.Write(string.Format(ArrayHelper.FormatCulture, "-{0:00}:{1:00}"
                                        , checked(0 - utcOffset.Hours), checked(0 - utcOffset.Minutes)));

                                break;

                            default:
                                break;
                        }

                        break;
                    }

                    default:
                        break;
                }
            }

            /// <summary>
            /// Writes one or two digits. The length is capped at two, and values above 31 keep only
            /// their last two digits.
            /// </summary>
            private static void OutputNDigitNumber(TextWriter writer, int number, int length)
            {
                if (length > 2) length = 2;

                // A single digit gets a leading zero only for a two-letter run: minute 5 writes 5
                // for "m" and 05 for "mm". Larger values always write two digits, even for a
                // one-letter run, so hour 15 with "H" writes 15.
                if (number <= 9)
                {
                    if (length == 2) 
                        writer.Write('0');

                    writer.Write((char) ('0' + number));
                }
                else if (number <= 31) 
                    writer.Write(ArrayHelper.GetTwoDigits(number));
                else 
                {
                    // Values from 32 up, such as later minutes and seconds or two-digit years, are
                    // written as a tens digit and a units digit.
                    writer.Write((char)('0' + (number / 10) % 10));
                    writer.Write((char)('0' + number % 10));
                }
            }
        }

        /// <summary>
        /// Writes the AM or PM designator for the <c>t</c> notation.
        /// </summary>
        private sealed class AmPmPart : IPatternPart
        {
            private readonly string am;
            /// <summary>
            /// Used instead of the full AM designator when the pattern has a single 't' and the
            /// designator is not empty.
            /// </summary>
            private readonly char oneLetterAmPmStart;
            private readonly bool useOneLetterAm ;

            private readonly string pm;
            /// <summary>
            /// Used instead of the full PM designator under the same rule.
            /// </summary>
            private readonly char oneLetterAmPmEnd;
            private readonly bool useOneLetterPm;

            /// <summary>
            /// Only a run of exactly one 't' switches to first letters. An empty or null designator
            /// keeps the full string even then.
            /// </summary>
            internal AmPmPart(DateTimeFormatInfo dateTimeFormatInfo, int dominantLength)
            {
                this.am = dateTimeFormatInfo.AMDesignator;
                this.pm = dateTimeFormatInfo.PMDesignator;

                if (dominantLength == 1)
                {
                    if (am != null && am.Length >= 1) 
                    {
                        oneLetterAmPmStart = am[0];
                        useOneLetterAm = true;
                    }

                    if (pm != null && pm.Length >= 1) 
                    {
                        oneLetterAmPmEnd = pm[0];
                        useOneLetterPm = true;
                    }
                }
            }

            void IPatternPart.Write(TextWriter writer, DateTime dateTime, long ticksUnconverted, bool isTimeOnly)
            {
                // The designator follows the 24-hour clock taken from the ticks: hours 0 to 11
                // write AM, and 12 to 23 write PM.
                int hours = checked((int) (ticksUnconverted / 36000000000L % 24L));

                if (hours < 12) 
                {
                    if (useOneLetterAm) writer.Write(oneLetterAmPmStart);
                    else writer.Write(am);
                }
                else 
                {
                    if (useOneLetterPm) writer.Write(oneLetterAmPmEnd);
                    else writer.Write(pm);
                }
            }
        }

        /// <summary>
        /// Writes the given number of digits of the fraction of a second.
        /// </summary>
        /// <remarks>
        /// A tick is 1e-7 seconds, so at most 7 digits are allowed.
        /// </remarks>
        private sealed class FractionPart : IPatternPart
        {
            /// <summary>
            /// 10 raised to 7 minus the digit count; dividing by it drops the tick digits that are
            /// not shown.
            /// </summary>
            private readonly long coefficient;

            /// <summary>
            /// Serves both as the output for a zero fraction and as the custom numeric format that
            /// pads the result to the requested width.
            /// </summary>
            private readonly string knownFillerString;

            /// <exception cref="FormatException">
            /// More than 7 digits were requested.
            /// </exception>
            internal FractionPart(int dominantLength)
            {
                // dominantLength is at least 1, because CharsRepeats counts the first 'f'.
                if (dominantLength > 7) throw new FormatException(ImageResources.GetString(ResourceKeys.IncorrectFormatMsg));

                // For example, "fff" gives 10 to the power 4, which is 10000.
                this.coefficient = checked((long) Math.Pow(10, 7-dominantLength));
                this.knownFillerString = new string('0', dominantLength);
            }

            void IPatternPart.Write(TextWriter writer, DateTime dateTime, long ticksUnconverted, bool isTimeOnly)
            {
                // Keep only the fraction of the second, then drop the digits not shown.
                ticksUnconverted %= 10000000L;
                // With "fff", a fraction of 1234567 ticks becomes 123, and 50000 ticks become 5,
                // which the zero-padded format writes as 005.
                ticksUnconverted /= this.coefficient;

                if (ticksUnconverted == 0) { writer.Write(knownFillerString); return; }

                string filler = checked((int) ticksUnconverted).ToString(knownFillerString, ArrayHelper.FormatCulture);

                writer.Write(filler);
            }
        }

        /// <summary>
        /// Writes a literal string.
        /// </summary>
        private sealed class LiteralStringPart : IPatternPart
        {
            private readonly string knownString;

            internal LiteralStringPart(string str) {this.knownString = str;}

            void IPatternPart.Write(TextWriter writer, DateTime dateTime, long ticksUnconverted
                , bool isTimeOnly){writer.Write(knownString);}
        }

        /// <summary>
        /// The fields a <see cref="FieldPart"/> can write.
        /// </summary>
        private enum PatternField
        {
            AbbreviatedDayName = 0,
            AbbreviatedMonthName = 1,
            DayOfMonth = 2,
            DayName = 3,
            None = 4,
            Era = 5,
            Hour12 = 6,
            Hour24 = 7,
            Kind = 8,
            Minute = 9,
            Month = 10,
            Second = 11,
            Offset = 12,
            Year = 13,
        }

        /// <summary>
        /// A compiled part of a format pattern.
        /// </summary>
        internal interface IPatternPart
        {
            /// <summary>
            /// dateTime feeds the calendar and kind fields, ticksUnconverted feeds the time-of-day
            /// fields, and isTimeOnly is read only by the offset field.
            /// </summary>
            void Write(TextWriter writer, DateTime dateTime, long ticksUnconverted, bool isTimeOnly);
        }

        /// <summary>
        /// The known calendars.
        /// </summary>
        private enum CalendarKind
        {
            Gregorian = 0,
            Hebrew = 1,
            Hijri = 2,
            Japanese = 3,
            Julian = 4,
            /// <summary>
            /// Any calendar not matched exactly in GetCalendarKind; it is compiled the same way as
            /// Gregorian.
            /// </summary>
            Other = 5,
            Taiwan = 6,
        }
    }
}
