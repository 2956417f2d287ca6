namespace bs160q {
#region Using Directives
using System;
#endregion
      /// <summary>
      /// Returns a signed number indicating the relative values of dates represented by the attribute value and parameter value.
      /// </summary>
      internal class LBg : LBc, Ze {
          /// <summary>
          /// Returns a signed number indicating the relative values of dates represented by the attribute value and parameter value.
          /// </summary>
          /// <param name="value">String value of the date retrieved from the attribute.</param>
          /// <param name="args">Contains the date to compare with, and the input format to use when comparing the two dates.</param>
          /// <returns>A signed number that will be less than 0 if date represented by attribute value
          /// is after the date represented by parameter value, 0 if they are they same, greater than 0 if 
          /// if date represented by attribute value is before the date represented by parameter value.</returns>
          /// <exception cref="Lva"> If there is an error parsing the date. </exception>
          public override string sQ(string value, string[] args) {
              try {
                  // With no usable first argument, the comparison date defaults to the current
                  // time.
                  Lpt compareDate = Lpt.Y();
                  string inputFormat = null;
                  if (args != null) {
                      if (args.Length > 1) {
                          // The input format applies to both dates, so it is read before either
                          // one is parsed.
                          inputFormat = args[1];
                      }
                      // An empty first argument keeps the default of the current time rather than
                      // being parsed.
                      if (args.Length > 0 && !LBL.BH(args[0])) {
                          compareDate = Lpt.J(args[0], inputFormat);
                      }
                  }
                  // If the attribute value is empty or unreadable, the default passed here is the
                  // current time.
                  Lpt date = LBL.D(value, Lpt.Y(), inputFormat);
                  return LBL.BJ(compareDate.V(date));
              } catch (Exception ex) {
                  // Any parse or compare failure is rethrown as Lva named after this formatter, so
                  // callers see one exception type.
                  throw new Lva(LBL.gV(this), LBL.gM(ex));
              }
          }

          /// <summary>
          /// Returns documentation for the formatter.
          /// </summary>
          /// <returns>Returns documentation for the formatter.</returns>
          public string fx() {
              string str =
                  "<rsb:info title='[rss:attr | " + LBL.gV(this) + "([value][, inputformat])]' " +
                  "desc='Returns a signed number indicating the relative values of dates" +
                  " represented by the attribute value and parameter value.'>" +
                  "<ns prefix='Date'           name=http://www.formatters.example/formatters/date />" +
                  "<input name='value' desc='The optional string representation of the date that" +
                  " will be compared with the attribute value. Default is now.'/>" +
                  "<input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/>" +
                  "<output desc='A signed number that will be less than 0 if date represented by attribute value" +
                  " is after the date represented by parameter value, 0 if they are they same, greater than 0 if  " +
                  "if date represented by attribute value is before the date represented by parameter value.'/>" +
                  "</rsb:info>";
              return str;
          }
      }
}
