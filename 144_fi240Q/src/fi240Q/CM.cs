/*
 * Holds one named section of a parsed configuration as a tree: each CM keeps its own key/value
 * entries, added through A, and nested CM children, added through C. T answers lookups by
 * appending every matching value to a caller-supplied list. With no section name it reads this
 * section's own entries; otherwise it walks the children depth-first for sections with exactly
 * that name.
 */
namespace fi240Q
{
    internal sealed class CM
    {
        private string name;
        private OGI<ConfigEntry> entries;
        private OGI<CM> children;
        public CM(string sectionName)
        {
            this.name = sectionName;
            this.entries = new OGI<ConfigEntry>();
            this.children = new OGI<CM>();
        }
        public string u()
        {
            string a;
            a = this.name;
            return a;
        }
        public OGI<CM> m()
        {
            OGI<CM> a;
            a = this.children;
            return a;
        }
        public OGI<ConfigEntry> g()
        {
            OGI<ConfigEntry> a;
            a = this.entries;
            return a;
        }
        /// <summary>
        /// True only when children.fU() is above zero; the lookups use it to skip recursing into
        /// leaf sections.
        /// </summary>
        public bool I()
        {
            bool a;
            if (this.children.fU() > 0)
            {
                a = true;
            }
            else
            {
                a = false;
            }
            return a;
        }
        public void A(string key, string value)
        {
            ConfigEntry entry = new ConfigEntry(key, value);
            this.entries.Add(entry);
        }
        public void C(CM child)
        {
            this.children.Add(child);
        }
        /// <summary>
        /// A null key returns at once with nothing added. A non-null sectionName never reads this
        /// section's own entries, only those of descendants. For example, for a realms section with
        /// a child R holding kdc=a and kdc=b, T("R", "kdc", v) appends a, then b.
        /// </summary>
        public void T(string sectionName, string key, OGI<string> values)
        {
            if (key == null) return;
            if (sectionName == null)
            {
                CollectValues(this.entries, key, values);
            }
            else if (this.I())
            {
                CollectFromChildren(this.children, sectionName, key, values);
            }
        }
        /// <summary>
        /// Once a child's name matches, its entries are collected and its own children are not
        /// searched. Children that do not match are descended, so equally named sections at
        /// different depths can all contribute.
        /// </summary>
        private static void CollectFromChildren(OGI<CM> sections, string sectionName, string key, OGI<string> values)
        {
            CM section = null;
            for (int index = 0; index < sections.fU(); index++)
            {
                section = sections.US(index);
                if (section.u().Equals(sectionName))
                {
                    CollectValues(section.g(), key, values);
                }
                else if (section.I())
                {
                    CollectFromChildren(section.m(), sectionName, key, values);
                }
            }
        }
        /// <summary>
        /// Keys are compared with Equals, so matching is exact and case-sensitive; repeated keys
        /// each add their value in stored order.
        /// </summary>
        private static void CollectValues(OGI<ConfigEntry> sectionEntries, string key, OGI<string> values)
        {
            ConfigEntry entry = null;
            for (int index = 0; index < sectionEntries.fU(); index++)
            {
                entry = sectionEntries.US(index);
                if (entry.B().Equals(key))
                {
                    values.Add(entry.F());
                }
            }
        }
    }
}
