/*
 * Maps SQL_TSI_ interval keywords to plain date-part names for subclasses such as the TIMESTAMPADD
 * and TIMESTAMPDIFF rewrites.
 */
namespace ruo240C
{
    internal class KBd : KCP
    {
        /// <summary>
        /// Filled once by the static constructor with eight entries and shared by every instance.
        /// </summary>
        protected internal static GYl<string, string> IntervalUnits;

        static KBd()
        {
            IntervalUnits = new GYl<string, string>();
            IntervalUnits.f("SQL_TSI_SECOND", "second");
            IntervalUnits.f("SQL_TSI_MINUTE", "minute");
            IntervalUnits.f("SQL_TSI_HOUR", "hour");
            IntervalUnits.f("SQL_TSI_DAY", "day");
            IntervalUnits.f("SQL_TSI_WEEK", "week");
            IntervalUnits.f("SQL_TSI_MONTH", "month");
            IntervalUnits.f("SQL_TSI_QUARTER", "quarter");
            IntervalUnits.f("SQL_TSI_YEAR", "year");
        }

        /// <summary>
        /// Returns the mapped value of the first key UK.Xd matches against the node's I() text, so
        /// SQL_TSI_WEEK gives week; when UK.Eq holds for that value, which stays null if no key
        /// matched, the node's own text is returned instead.
        /// </summary>
        protected internal string MapIntervalUnit(vqP unitNode)
        {
            string text = unitNode.I();
            string value = null;
            KtY keys = IntervalUnits.G();
            while (keys.Td())
            {
                string name = (string)keys.uZ();
                if (UK.Xd(text, name))
                {
                    value = IntervalUnits.E(name);
                    break;
                }
            }
            return UK.Eq(value) ? text : value;
        }
    }
}
