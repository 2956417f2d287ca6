/*
 * Returns an English weekday name for a date, using the value directly when it is already a
 * DateTimeParameterValue and converting it otherwise. An argument for which IsValidArgument is
 * true, or whose text is empty, gives null.
 */
using System;

namespace QueryRewriting {
    /*Function DAYNAME( Date )

The DAYNAME function returns the English name of the weekday for Date.
		*/
    class DayNameFunction : ScalarFunctionBase {
        /// <summary>
        /// Ordered from Monday, so index 0 is Monday and index 6 is Sunday.
        /// </summary>
        static String[] DayNames = new String[] {
            "Monday", 
            "Tuesday", 
            "Wednesday", 
            "Thursday", 
            "Friday", 
            "Saturday", 
            "Sunday"
        };
        public DayNameFunction() : base("DAYNAME", 16, 1, 1) { }
        public override object Invoke(EvaluationContext context, object[] args) {
            // Validate / convert the first arg.
            if (this.IsValidArgument(args[0]) || ScalarFunctionBase.ValueConverter.ToStringValue(args[0], null).Length <= 0)
                return null;
            DateTimeParameterValue date;
            if (args[0] is DateTimeParameterValue) {
                date = (DateTimeParameterValue) args[0];
            }
            else {
                date = ScalarFunctionBase.ValueConverter.ToDateTime(args[0], new DateTimeParameterValue());
            }
            // GetDayOfWeek values 1 to 6 map to DayNames[dow - 1], Monday to Saturday; 0 takes the
            // else branch and gives DayNames[6], Sunday.
            int firstDay = 1;
            int dayOfWeek = date.GetDayOfWeek();
            if (dayOfWeek >= firstDay) {
                return DayNames[dayOfWeek - firstDay];
            }
            else {
                return DayNames[6 - dayOfWeek];
            }
        }
    }
}
