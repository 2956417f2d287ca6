using System.Data.Common;
using System.Data.Odbc;
using owo2339;
using owo2343;
using owo2510;
using owo4d9;
using owo7a7;
using owo99c;
using yqN;
using owo108;

namespace owo220a
{
    internal sealed class SnowflakeMetadataRule : XEL
    {
        public static string[] TableTypes = new string[] {"BASE TABLE", "EXTERNAL TABLE", "LOCAL TEMPORARY"};
        public static string[] ViewTypes = new string[] {"VIEW", "MATERIALIZED VIEW"};

        public static string NormalizeTableType(string a)
        {
            if (IF.Uj(a, "BASE TABLE") || IF.Uj(a, "EXTERNAL TABLE") || IF.Uj(a, "LOCAL TEMPORARY"))
            {
                return "TABLE";
            }

            return IF.Uj(a, "MATERIALIZED VIEW") ? "VIEW" : a;
        }

        /// <summary>
        /// <para>Provides the list values that define database objects and
        /// object groups that are considered valid tables.</para>
        /// <para>If <code>includeTableTypes</code> is set to
        /// <code>true</code>, this method returns:  
        /// <ul>
        /// <li>BASE TABLE</li>
        /// <li>EXTERNAL TABLE</li>
        /// <li>LOCAL TEMPORARY</li>
        /// </ul></para>
        /// <para>Otherwise it returns [TABLE].</para>
        /// </summary>
        /// <returns>The list of table types.</returns>
        public override string[] Wl()
        {
            if (IF.UU(nG().XH("includetabletypes"), false))
            {
                return TableTypes;
            }

            return new string[] {"TABLE"};
        }

        /// <summary>
        /// <para>Provides the list values that define database objects and
        /// object groups that are considered valid views.</para>
        /// <para>If <code>includeTableTypes</code> is set to
        /// <code>true</code>, this method returns:  
        /// <ul>
        /// <li>VIEW</li>
        /// <li>MATERIALIZED VIEW</li>
        /// </ul></para>
        /// <para>Otherwise it returns [VIEW].</para>
        /// </summary>
        /// <returns>The list of view types.</returns>
        public override string[] WS()
        {
            if (IF.UU(nG().XH("includetabletypes"), false))
            {
                return ViewTypes;
            }

            return new string[] {"VIEW"};
        }
    }
}
