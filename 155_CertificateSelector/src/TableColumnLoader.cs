/*
 * Collects table column descriptions into the dictionary handed to the constructor. LoadColumns
 * takes the node from context.VU() and, when StringUtil.vS(name) is false, builds one node per
 * columns_column_name entry carrying tablename, columnname and columntype. The list is given to
 * tableColumns.i under the upper-cased table name, so "Orders" goes under "ORDERS" and lookups
 * must upper-case too.
 */
using System;

namespace CertificateSelector
{
    internal sealed class TableColumnLoader : RowHandlerBase
    {
        private Dictionary2<string, ArrayList2> tableColumns;
        public TableColumnLoader(Dictionary2<string, ArrayList2> ocols)
        {
            this.tableColumns = ocols;
        }
        // Parse the schema info from the framework
        public void LoadColumns(CommandContext context)
        {
            XmlNode table = context.VU();
            string text = table.Ap("name");
            bool flag = !StringUtil.vS(text);
            if (flag)
            {
                ArrayList2 columns = new ArrayList2();
                int num = table.Ae("columns_column_name");
                for (int i = 0; i < num; i++)
                {
                    XmlNode column = context.VN();
                    column.Wo("tablename", text);
                    column.Wo("columnname", table.WU("columns_column_name", i));
                    column.Wo("columntype", table.WU("columns_column_type", i));
                    columns.Add(column);
                }
                this.tableColumns.i(text.ToUpper(), columns);
            }
        }
    }
}
