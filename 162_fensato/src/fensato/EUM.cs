/*
 * Gathers static helpers that turn connection settings into objects and convert column values. b
 * splits the server setting into nodes and registers a new EUW connection for each node key that
 * is not already in the registry. w reads the flattening options into an EUI. V converts a raw
 * value between integer type codes: it first handles the three date-like source codes against the
 * Unix epoch, then applies the target conversion.
 */
using evdefen.tds;
using System;

namespace fensato
{
    internal class EUM
    {
        /// <summary>
        /// Shared converter for numeric targets; each call passes a zero default of the target
        /// type.
        /// </summary>
        private static OyC converter;
        private static DateTime epoch;

        static EUM()
        {
            EUM.converter = new OyC();
            EUM.epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        }

        internal static void b(IO settings, EUP registry)
        {
            string servers = settings.JJ("server");
            // PP.xM gets 9042 as the default, and EUg applies that port to every entry that names
            // none.
            int port = PP.xM(settings.JJ("port"), 9042);
            EUg parser = new EUg(servers, port);
            parser.b();
            ServerAddress[] nodes = parser.o();
            int index = 0;
            while (index < nodes.Length)
            {
                ServerAddress node = nodes[index];
                EUy nodeSettings = EUy.Y(settings, node.i, node.dgq);
                // Host and port together form the registry key, so an existing entry for a node is
                // reused and its settings are not applied again.
                string key = EUL.w(node.i, node.dgq);
                EUL entry = registry.o(key);
                if (null == entry)
                {
                    // Only My settings provide a context string; any other settings object passes
                    // the empty string.
                    string context = "";
                    if (settings is My)
                    {
                        context = ((My)settings).Em();
                    }
                    EUW connection = new EUW(settings.Jy(), nodeSettings.V, context);
                    connection.K(nodeSettings);
                    connection.m(settings);
                    entry = new EUL();
                    entry.c = key;
                    entry.b = connection;
                    registry.f.Add(entry);
                }

                index++;
            }
        }

        public static EUI w(IO settings)
        {
            int rowScanDepth = PP.xM(settings.JJ("RowScanDepth"), 100);
            bool flattenObjects = PP.xy(settings.JJ("FlattenObjects"), false);
            // Each of the four flags reads the same FlattenObjects key, so they always hold the
            // same value.
            bool secondFlag = PP.xy(settings.JJ("FlattenObjects"), false);
            bool thirdFlag = PP.xy(settings.JJ("FlattenObjects"), false);
            bool fourthFlag = PP.xy(settings.JJ("FlattenObjects"), false);
            // The value -1 means no array flattening; anything else is parsed as comma-separated
            // name=count entries.
            string flattenArrays = PP.xV(settings.JJ("FlattenArrays"), "-1");
            VJI<string> arrayColumns = new VJI<string>();
            ETC naming = ETC.q;
            if (!flattenArrays.Equals("-1"))
            {
                string[] entries = PP.Ms(flattenArrays, ",");
                for (int p = 0; p < entries.Length; p++)
                {
                    string entry = entries[p];
                    if (!PP.sz(entry))
                    {
                        // Entries without '=' are skipped, and a non-numeric count makes int.Parse
                        // throw. For example "tags=2" adds "tags" + naming.S(0) and "tags" +
                        // naming.S(1), while a count of zero or less adds nothing.
                        string[] parts = PP.Ms(entry, "=");
                        if (parts.Length > 1)
                        {
                            string column = parts[0];
                            int count = int.Parse(parts[1]);
                            for (int x = 0; x < count; x++)
                            {
                                arrayColumns.Add(column + naming.S(x));
                            }
                        }
                    }
                }
            }

            EUI options = new EUI(rowScanDepth, flattenObjects, secondFlag, thirdFlag, fourthFlag, arrayColumns.j(typeof(string)), ETC.q);
            return options;
        }
        public static VTP j(bool first, bool second)
        {
            EII handler = new EII(first, second);
            VTP result = handler;
            return result;
        }
        /// <summary>
        /// Null stays null. The source code chooses a first step: 11 reads a long as milliseconds
        /// after the epoch and converts it to local time; 17 reads an int day count shifted by
        /// int.MinValue and keeps only the date; 18 reads an int as milliseconds after the epoch.
        /// The target code then decides the final form: 5, 6 or 17 wrap the DateTime in rP, 16
        /// produces text, 1 leaves the value as it is, and the listed numeric codes go through the
        /// shared converter.
        /// </summary>
        public static object V(zy formatter, object value, int sourceType, int targetType)
        {
            object result;
            if (value == null)
            {
                result = null;
            }
            else
            {
                result = value;
                if (sourceType == 11)
                {
                    DateTime timestamp = EUM.epoch.AddMilliseconds((double)(long)value);
                    result = timestamp.ToLocalTime();
                }
                else if (sourceType == 17)
                {
                    // Subtracting int.MinValue shifts the count, so a stored value of int.MinValue
                    // + 1 gives one day after the epoch.
                    DateTime day = EUM.epoch.AddDays((double)((int)value - -2147483648));
                    result = new DateTime(day.Year, day.Month, day.Day, 0, 0, 0, DateTimeKind.Local);
                }
                else if (sourceType == 18)
                {
                    result = EUM.epoch.AddMilliseconds((double)(int)value);
                }

                // These targets cast result to DateTime, so the value must come from one of the
                // date-like sources above or already be a DateTime.
                if (targetType == 6 || targetType == 5 || targetType == 17)
                {
                    result = new rP((DateTime)result);
                }
                else
                {
                    if (targetType == 16)
                    {
                        // Date and time sources are formatted with fixed patterns. Every other
                        // source goes through formatter.Eg, and source 11 is wrapped in rP first.
                        if (sourceType == 17)
                        {
                            DateTime date = (DateTime)result;
                            result = date.ToString("yyyy-MM-dd");
                        }
                        else if (sourceType == 18)
                        {
                            DateTime time = (DateTime)result;
                            result = time.ToString("HH:mm:ss");
                        }
                        else
                        {
                            if (sourceType == 11)
                            {
                                result = formatter.Eg(new rP((DateTime)result));
                            }
                            else
                            {
                                if (sourceType == 6)
                                {
                                    result = formatter.Eg(result);
                                }
                                else
                                {
                                    result = formatter.Eg(result);
                                }
                            }
                        }
                    }
                    else if (targetType != 1)
                    {
                        if (targetType == 11)
                        {
                            result = EUM.converter.kR(result, 0);
                        }
                        else if (targetType == 12)
                        {
                            result = EUM.converter.kH(result, 0L);
                        }
                        else if (targetType == 15)
                        {
                            result = EUM.converter.ky(result, 0f);
                        }
                        else if (targetType == 8)
                        {
                            result = EUM.converter.kG(result, 0.0);
                        }
                        else if (targetType == 10)
                        {
                            result = EUM.converter.kl(result, 0);
                        }
                        else if (targetType == 7)
                        {
                            result = EUM.converter.kq(result, new decimal(0));
                        }
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// A non-null name from properties.Q() takes precedence over the node settings' F.
        /// </summary>
        internal static string U(EUy nodeSettings, VMP properties)
        {
            string name;
            if (properties != null && properties.Q() != null)
            {
                name = properties.Q();
            }
            else
            {
                name = nodeSettings.F;
            }

            return name;
        }
    }
}
