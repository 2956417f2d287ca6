/*
 * Holds a table reference's name, alias, Xjm table and XNs kind, all set through setters. Only the
 * name and table can be read back here, and the columns list starts null with nothing in this
 * class assigning it.
 */
using owo2339;
using owo2343;
using owo4d9;
using owo7a7;
using owo99c;
using yqN;

namespace owo220a
{
    internal class SnowflakeTableReference
    {
        private string name;
        private string alias;
        private Xjm table;
        private XNs kind = default(XNs);

        /**
         *  Set of columns.
         */
        private XEA<string> columns = null;

        public SnowflakeTableReference(){}

        public string GetName()
        {
            return name;
        }

        public void SetName(string a)
        {
            name = a;
        }

        public void SetKind(XNs a)
        {
            kind = a;
        }

        public void SetAlias(string a)
        {
            alias = a;
        }

        public Xjm GetTable()
        {
            return table;
        }

        public void SetTable(Xjm a)
        {
            table = a;
        }
    }
}
