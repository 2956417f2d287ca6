/*
 * Moves a date forward for LDWEEK by 7 - (DayOfWeek() + 1) days, then by seven days per unit of
 * the optional second argument. A date that cannot be converted becomes today.
 */
using Evdefen.CSharp;
using Evdefen.CSharp.Converter;
using Evdefen.CSharp.Expression;
using System;

namespace Evdefen.CSharp.Expression.Functions
{
    class Ldweek : RSqlFunction
    {
        public Ldweek() : base("LDWEEK", 5, 1, 2) { }

        public override object Evaluate(QueryContext context, object[] args)
        {
            CheckNulls(args);
            DateValue lTempDate = ValueConverter.ToDate(args[0], DateValue.Today());
            // Example: a DayOfWeek of 2 adds 7 - 3 = 4 days, and a DayOfWeek of 6 adds none.
            lTempDate.DaysAdd(7 - (lTempDate.DayOfWeek() + 1));
            if (args.Length >= 2)
            {
                lTempDate.DaysAdd(7 * ValueConverter.ToInt(args[1], 0));
            }
            DateValue lNewDate= new DateValue(lTempDate.Year(), lTempDate.Month(), lTempDate.Day());
            return lNewDate;
        }
    }
}
