/*
 * Splits a table name on a separator and resolves it against a catalog. P(string) stores the name.
 * If the catalog knows the whole name, apiTableName comes from that table's other:tableApiName
 * value. Otherwise the first part must name a catalog table, and the remaining parts build
 * jsonPath, a quoted member path, and nestedTableName. P returns the same object, so a getter can
 * be called on the result directly.
 */
using dds240O;

namespace dds240O
{
    internal class Osy
    {
        private char separator;

        private LCj catalog;

        private string tableName;

        private string apiTableName;

        /// <summary>
        /// These two stay null for names the catalog resolves whole, and for nested names whose
        /// builders end up empty.
        /// </summary>
        private string nestedTableName = null;

        private string jsonPath = null;

        public Osy(nX a)
        {
            this.separator = OAm.T(a);
            this.catalog = a.x(a.Oz(), a.LH(), null);
        }

        public Osy(LCj a, char b)
        {
            this.catalog = a;
            this.separator = b;
        }

        public string P()
        {
            string result = this.apiTableName;
            return result;
        }

        public string Q()
        {
            string result = this.nestedTableName;
            return result;
        }

        public string m()
        {
            string result = this.jsonPath;
            return result;
        }

        public string x()
        {
            string result = this.tableName;
            return result;
        }

        public Osy P(string a)
        {
            this.tableName = a;
            OFj pathBuilder = new OFj();
            OFj nameBuilder = new OFj();
            string[] parts = jd.IN(a, this.separator);
            gOU table = null;

            // Any lookup exception is treated as not found and sends the name to the nested parse.
            // The parts[0] lookup below has no such guard.
            try
            {
                table = this.catalog.Q(a);
            }
            catch (System.Exception)
            {
            }
            bool flag3 = table != null;
            Osy result;
            if (flag3)
            {
                this.apiTableName = table.uj("other:tableApiName");
                result = this;
            }
            else
            {
                // A single-part name that the catalog did not resolve has nothing to nest under,
                // so it is rejected.
                bool flag4 = parts.Length == 1;
                if (flag4)
                {
                    throw new kR("", "Invalid table name : " + a);
                }
                this.apiTableName = this.catalog.Q(parts[0]).uj("other:tableApiName");
                bool first = true;
                bool inArray = false;

                // With separator '.', T.addr.[x].city gives jsonPath "addr" (quoted) and
                // nestedTableName addr.city. The [x] trims the trailing dot and ends the path, and
                // city joins the name only because it is the last part.
                for (int index = 1; index < parts.Length; index++)
                {
                    string part = parts[index];
                    bool last = index == parts.Length - 1;
                    string nameSeparator = last ? "" : this.separator.ToString();
                    string pathSeparator = last ? "" : ".";

                    if (part.Equals("[x]"))
                    {
                        if (first)
                        {
                            pathBuilder.C(pathBuilder.F() - 1);
                            first = false;
                        }
                        nameBuilder.WW(parts[index - 1]).WW(nameSeparator);
                    }
                    else if (part.StartsWith("[") && part.EndsWith("]") && jd.Lo(OFI.g(part, 1, part.Length - 1)))
                    {
                        if (first)
                        {
                            pathBuilder.C(pathBuilder.F() - 1);
                            pathBuilder.WW(part).WW(pathSeparator);
                        }
                        if (!inArray && !part.Equals("[0]"))
                        {
                            inArray = true;
                            nameBuilder.WW(parts[index - 1]).WW(part).WW(nameSeparator);
                        }
                    }
                    else
                    {
                        if (first)
                        {
                            pathBuilder.WW("\"").WW(part).WW("\"").WW(pathSeparator);
                        }
                        if (inArray || last)
                        {
                            nameBuilder.WW(part).WW(nameSeparator);
                        }
                    }
                }
                this.jsonPath = ((pathBuilder.F() == 0) ? null : pathBuilder.ToString());
                this.nestedTableName = ((nameBuilder.F() == 0) ? null : nameBuilder.ToString());
                result = this;
            }
            return result;
        }
    }
}
