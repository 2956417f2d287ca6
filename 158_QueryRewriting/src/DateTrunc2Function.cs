/*
 * Truncates a date to the start of a named unit, from millennium down to second. The unit name
 * comes from the first argument, is lower-cased and is matched against a table that the static
 * constructor fills once per type; dayofyear, weekday and day all map to the same unit. For weeks,
 * an optional third argument names the weekday the week starts on. An empty unit name raises an
 * error, a date for which IsValidArgument is true returns null, and an unknown name leaves the
 * unit at enum value 0.
 */
using System;

namespace QueryRewriting {
    class DateTrunc2Function : ScalarFunctionBase {
        /// <summary>
        /// The keys are lower case, to match the ToLower call on the incoming name.
        /// </summary>
        static LookupTable<String, DatePart> partMap;
        static DateTrunc2Function() {
            partMap = new LookupTable<String, DatePart>();
            partMap.Put("millennium", DatePart.Millennium); 
            partMap.Put("century", DatePart.Century);
            partMap.Put("decade", DatePart.Decade);
            partMap.Put("year", DatePart.Year);
            partMap.Put("quarter", DatePart.Quarter);
            partMap.Put("month", DatePart.Month);
            partMap.Put("week", DatePart.Week);
            partMap.Put("dayofyear", DatePart.Day);
            partMap.Put("weekday", DatePart.Day);
            partMap.Put("day", DatePart.Day);
            partMap.Put("hour", DatePart.Hour);
            partMap.Put("minute", DatePart.Minute);
            partMap.Put("second", DatePart.Second);
        }
        public DateTrunc2Function() : base("DATE_TRUNC2", 6, 2, 3) { }
        public override object Invoke(EvaluationContext context, object[] args) {
            ValidateArgumentCount(args);
            // Check date part.
            if (this.IsValidArgument(args[0]) || ScalarFunctionBase.ValueConverter.ToStringValue(args[0], null).Length <= 0)
                throw FunctionErrors.CreateException("Function", 
                             "Function '{0}': The date part cannot be null.",
                             this.GetName());
            // Get arg 1.
            if (this.IsValidArgument(args[1]))
                return null;
            // Attempt to get arg 2 to determine the DOW anchor.
            int anchorDay = 0; // 0=sun, 1=mon, ...
            // The anchor is read only when a third argument exists and IsValidArgument reports
            // false for it; names are compared ignoring case, and an unrecognised name keeps 0.
            if (args.Length > 2 && !this.IsValidArgument(args[2])) {
                String anchorName = ScalarFunctionBase.ValueConverter.ToStringValue(args[2], null);
                if (StringUtil.EqualsIgnoreCase(anchorName, "sunday")) {
                    anchorDay = 0;
                } else if (StringUtil.EqualsIgnoreCase(anchorName, "monday")) {
                    anchorDay = 1;
                } else if (StringUtil.EqualsIgnoreCase(anchorName, "tuesday")) {
                    anchorDay = 2;
                } else if (StringUtil.EqualsIgnoreCase(anchorName, "wednesday")) {
                    anchorDay = 3;
                } else if (StringUtil.EqualsIgnoreCase(anchorName, "thursday")) {
                    anchorDay = 4;
                } else if (StringUtil.EqualsIgnoreCase(anchorName, "friday")) {
                    anchorDay = 5;
                } else if (StringUtil.EqualsIgnoreCase(anchorName, "saturday")) {
                    anchorDay = 6;
                }
            }
            DateTimeParameterValue date = ScalarFunctionBase.ValueConverter.ToDateTime(args[1], new DateTimeParameterValue());
            // A name that is not in the table leaves part at enum value 0.
            DatePart part = 0;
            // ToLower follows the current culture's casing rules.
            String partName = ScalarFunctionBase.ValueConverter.ToStringValue(args[0], null).ToLower();
            if (partMap.ContainsKey(partName)) {
                part = partMap.Get(partName.ToLower());
            }
            switch (part) {
                case DatePart.Millennium: {
                    // Integer division drops the lower digits: 2024 gives 2000 here, and 2020 for
                    // decade.
                    int millennium = 1000 *  (date.GetYear () / 1000);
                    return new DateTimeParameterValue(millennium, 1, 1);
                }
                case DatePart.Century: {
                    int century = 100 * (date.GetYear () / 100);
                    return new DateTimeParameterValue(century, 1, 1);
                }
                case DatePart.Decade: {
                    int decade = 10 * (date.GetYear () / 10);
                    return new DateTimeParameterValue(decade, 1, 1);
                }
                case DatePart.Year: {
                    return new DateTimeParameterValue(date.GetYear (), 1, 1);
                }
                case DatePart.Quarter: {
                    // Computes a zero-based quarter: month 8 gives (8 - 1) / 3 = 2, so the result
                    // starts in month 7.
                    int quarter = (date.GetMonth() - 1) / 3;
                    return new DateTimeParameterValue(date.GetYear (), quarter * 3 + 1, 1);
                }
                case DatePart.Month: {
                    return new DateTimeParameterValue(date.GetYear(), date.GetMonth(), 1);
                }
                case DatePart.Week: {
                    // offset is how many days, 0 to 6, the date lies after the most recent anchor
                    // day. Example: dayOfWeek 0 with anchor 1 gives 0 - 1 + 7 = 6, and dayOfWeek 3
                    // with anchor 1 gives 2.
                    int dayOfWeek = date.GetDayOfWeek();
                    int offset = 0;
                    if (dayOfWeek > anchorDay) {
                        offset = dayOfWeek - anchorDay;
                    } else if (dayOfWeek < anchorDay) {
                        offset = dayOfWeek - anchorDay + 7;
                    }
                    // start is rebuilt from year, month and day only, so the time of day is not
                    // carried over; AddDays then moves that new value back by offset.
                    DateTimeParameterValue start = new DateTimeParameterValue(date.GetYear(), date.GetMonth(), date.GetDay());
                    start.AddDays(-offset);
                    return start;
                }
                case DatePart.Day: {
                    return new DateTimeParameterValue(date.GetYear(), date.GetMonth(), date.GetDay());
                }
                // Hour, Minute and Second pass six parts, with the fields below the unit set to 0.
                case DatePart.Hour: {
                    return new DateTimeParameterValue(date.GetYear(), date.GetMonth(), date.GetDay(), date.GetHour(), 0, 0);
                }
                case DatePart.Minute: {
                    return new DateTimeParameterValue(date.GetYear(), date.GetMonth(), date.GetDay(), date.GetHour(), date.GetMinute(), 0);
                }
                case DatePart.Second: {
                    return new DateTimeParameterValue(date.GetYear(), date.GetMonth(), date.GetDay(), date.GetHour(), date.GetMinute(), date.GetSecond());
                }
                default: {
                    throw FunctionErrors.CreateException("Function", 
                                 "Function '{0}': Invalid date-part string.",
                                 this.GetName());
                }
            }
        }
    }
}
