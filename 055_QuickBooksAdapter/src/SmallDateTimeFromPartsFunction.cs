/*
 * Implements SMALLDATETIMEFROMPARTS. Five arguments are parsed as integers in the order year,
 * month, day, hour, minute. They are then handed to DateParser with a seconds value of zero, and
 * its text in the pattern "yyyy-MM-dd HH:mm:ss" is returned. Parsing stops at the first bad part,
 * and the error names that part.
 */
using System;

using QuickBooksAdapter;

namespace QuickBooksAdapter {

internal class SmallDateTimeFromPartsFunction : FunctionBase, IFunctionInfo {

    public string GetInfo() {
        string info = "<rsb:info title='SMALLDATETIMEFROMPARTS(integer_year, integer_month, integer_day, integer_hour, integer_minute)' desc='Returns the datetime value for the " + "specified date and time.'><ns prefix=SqlDate         name=http://www.formatters.example/formatters/string /><input name='year' desc='The integer expression specifying the year.' req='true'/><input name='month' desc='The integer expression specifying the month.' " + "req='true'/><input name='day' desc='The integer expression specifying the day.' req='true'/><input name='hour' desc='The integer expression specifying the hour.' req='true'/><input name='minute' desc='The integer expression specifying the minute.' req='true'/><output " + "desc='The datetime value for the specified date and time.' xs:type='datetime'/></rsb:info>";
        return info;
    }
    public override String Evaluate(String[] args) {
        // Exactly five arguments are required; there is no seconds argument.
        if (args.Length != 5) {
          throw FunctionErrors.Create(StringHelper2.GetName(this), "You must set five parameters.");
        }

        // Get the specified year, month, day, hour, and minutes.
        int hres, mmres, dres, minres, yres;
        String sRetVal;
        // Each part is parsed in its own try block so the message can say which value was
        // rejected. Any exception from Int32.Parse, including for a null argument or a value
        // outside the int range, is replaced by that message.
        try {
          yres = Int32.Parse(args[0]);
        } catch (Exception thrown) {
          throw FunctionErrors.Create(StringHelper2.GetName(this), "Year is not a valid value.");
        }
        try {
          mmres = Int32.Parse(args[1]);
        } catch (Exception thrown) {
          throw FunctionErrors.Create(StringHelper2.GetName(this), "Month is not a valid value.");
        }
        try {
          dres = Int32.Parse(args[2]);
        } catch (Exception thrown) {
          throw FunctionErrors.Create(StringHelper2.GetName(this), "Day is not a valid value.");
        }
        try {
          hres = Int32.Parse(args[3]);
        } catch (Exception thrown) {
          throw FunctionErrors.Create(StringHelper2.GetName(this), "Hour is not a valid value.");
        }
        try {
          minres = Int32.Parse(args[4]);
        } catch (Exception thrown) {
          throw FunctionErrors.Create(StringHelper2.GetName(this), "Minutes is not a valid value.");
        }
        // No range check is made here on month, day, hour or minute, so what DateParser does with
        // them decides the outcome; seconds are always 0.
        sRetVal = new DateParser(yres, mmres, dres, hres, minres, 0).Format("yyyy-MM-dd HH:mm:ss");
  
        // Return the result.
        return sRetVal;
    }
}
}
