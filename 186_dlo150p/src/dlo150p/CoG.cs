/*
 * Helpers that turn text values into JSON fragments: A renders a date string as a
 * "\/Date(milliseconds)\/" literal, w turns a boolean string into "true" or "false", and D escapes
 * a string for use inside a JSON string literal. All three are static and keep no state apart from
 * the two static fields.
 */
using System;


namespace dlo150p
{
internal sealed class CoG
{

          public static string M = "application/json";

          /// <summary>
          /// Tick count of 1970-01-01 00:00 in .NET's 100-nanosecond ticks, the Unix epoch origin.
          /// </summary>
          private static long epochTicks = 621355968000000000;


          public static string A(string szDate)
          {
              long ms = 0;
              // Any parse or conversion failure is swallowed and leaves ms at 0, so a bad date
              // renders as \/Date(0)\/.
              try
              {
                  Cro zcal = Cro.w(szDate);
                  // Dividing by 10000, the number of ticks per millisecond, turns the tick offset
                  // into milliseconds: a value 15,000,000 ticks past the epoch gives 1500.
                  ms = (zcal.Y() - epochTicks) / 10000;
              }
              catch (Exception)
              {

              }


              string szMsDate = "\\/Date(" + ms + ")\\/";

              return szMsDate;

          }


          public static string w(string szBool)
          {
              try
              {
                  bool bFlag = Cru.m(szBool, false);
                  return (bFlag ? "true" : "false");
              }
              catch (Exception)
              {
                  return "false";
              }
          }


          public static string D(string szMessage)
          {
              string szNewMessage = "";

              // A null szMessage throws on Length; characters not listed below, including other
              // control characters, are copied unchanged.
              for (int i = 0; i < szMessage.Length; i++)
              {
                  char szChar = szMessage[i];
                  if (szChar == '\"')
                  {
                      szNewMessage += "\\\"";
                  }
                  else if (szChar == '\n')
                  {
                      szNewMessage += "\\n";
                  }
                  else if (szChar == '\r')
                  {
                      szNewMessage += "\\r";
                  }
                  else if (szChar == '\t')
                  {
                      szNewMessage += "\\t";
                  }
                  else if (szChar == '\b')
                  {
                      szNewMessage += "\\b";
                  }
                  else if (szChar == '\f')
                  {
                      szNewMessage += "\\f";
                  }
                  else if (szChar == '/')
                  {
                      szNewMessage += "\\/";
                  }
                  else if (szChar == '\\')
                  {
                      szNewMessage += "\\\\";
                  }
                  else
                  {
                      szNewMessage += szChar;
                  }
              }

              return szNewMessage;

          }

}

}
