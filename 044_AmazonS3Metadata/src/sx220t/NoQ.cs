/*
 * Copies the direct members of one parsed JSON item into an NZZ row as name/value pairs. b parses
 * the text with NgJ and calls ReadMembers only when the root node is named json. ReadMembers does
 * these steps: it lower-cases names unless keepCase is set, skips __metadata and members whose Y()
 * is above zero, and renames or drops odata annotations. Each value goes through ConvertValue,
 * which rebuilds a /Date(ms) string as a thr from ticks. Names whose raw value matches null are
 * also recorded in the nulls row.
 */
namespace sx220t
{
    using System;

    internal sealed class NoQ
    {
        private static string MetadataKey = "__metadata";
        /// <summary>
        /// EpochTicks is the base to which a /Date( millisecond count is added, at 10000 ticks per
        /// millisecond.
        /// </summary>
        private static long EpochTicks = 621355968000000000L;
        private static string DatePrefix = "/Date(";

        public NoQ()
        {
        }

        private void ReadMembers(NZZ row, Ngr node, NZZ nulls, bool keepCase)
        {
            uNm members = node.i();
            for (int i = 0; i < members.i(); i++)
            {
                Ngr member = (Ngr) members.i(i);
                string name = member.c();
                // Lower-casing happens before the checks below, so the lower-case literals
                // "@odata.type" and "@odata.context" still match names sent in another case. It is
                // skipped when keepCase is set or when tQr.ai holds for the name.
                if ( !keepCase && !tQr.ai(name))
                {
                    name = name.ToLower();
                }
                if ( uuc.t(name, MetadataKey))
                {
                    continue;
                }
                if ( member.Y() > 0)
                {
                    continue;
                }

                string value = ConvertValue(member.q());
                if ( name.Equals("@odata.type"))
                {
                    name = "odata:type";
                }
                else if ( name.Equals("@odata.context"))
                {
                    name = "odata:context";
                }
                else if ( name.EndsWith("@odata.type"))
                {
                    continue;
                }

                if ( name.Contains("#"))
                {
                    // A name containing # is replaced by the K part of the pair that NJI.ct
                    // returns.
                    NJx nameValue = NJI.ct(name);
                    name = nameValue.K;
                }
                row.UZ(name, value);
                // A "null:"+name marker is added only for names without a colon whose raw value
                // matches "null" by tQr.Ef. As a result, the renamed odata:type and odata:context
                // entries never get one.
                if ( name.IndexOf(":") < 0 && tQr.Ef("null", member.q()))
                {
                    nulls.VT("null:" + name, "true");
                }
            }
        }

        public void b(NZZ row, string json, NZZ nulls, bool keepCase)
        {
            try
            {
                NgJ parser = new NgJ(null, new object());
                parser.M(true);
                parser.p(json);
                // The root node is fetched at path "/". A root with any other name adds nothing to
                // the row and raises no error.
                Ngr root = parser.o("/");
                string rootName = root.c();
                if ( uuc.t(rootName, "json"))
                {
                    this.ReadMembers(row, root, nulls, keepCase);
                }
            }
            catch (Exception)
            {
                // Any exception raised while parsing or reading is replaced by this thD, and the
                // original exception is not attached.
                throw new thD("rsb:feed_parser", "MelmeTro feed parser could not parse an item in the feed.");
            }
        }

        private static string ConvertValue(string source)
        {
            string result = source;
            if ( result != null)
            {
                // Single-character strings skip tQr.bW and go straight to the date check.
                if ( result.Length > 1)
                {
                    result = tQr.bW(result, true);
                }
                int start = result.IndexOf(DatePrefix);
                if ( start > -1)
                {
                    // end is the first ")" anywhere in the string, and the date is rebuilt only
                    // when it lies after the "/Date(" prefix. For example, with "/Date(1500)/" the
                    // digits between the prefix and ")" are read, and 1500 * 10000 is added to
                    // EpochTicks.
                    int end = result.IndexOf(')');
                    if ( end > start)
                    {
                        result = uuc.D(result, start + DatePrefix.Length, end);
                        long ticks = EpochTicks;
                        try
                        {
                            // If the extracted text is not numeric, the exception is ignored and
                            // the result is a thr built from EpochTicks alone.
                            ticks += NZJ.Y(result) * 10000L;
                        }
                        catch (Exception)
                        {
                        }
                        result = new thr(ticks).ToString();
                    }
                }
            }
            return result;
        }
    }
}
