/*
 * Two shared format strings used by WkF: q for dates, D for date-times.
 */
namespace alviNor
{
    #region Using directives
    #endregion
    internal class DateFormats
    {
        public static string q = "yyyy-MM-dd";
        public static string D = "yyyy-MM-dd\u0027T\u0027HH:mm:ssZ";
        public DateFormats()
        {
        }
    }
}
