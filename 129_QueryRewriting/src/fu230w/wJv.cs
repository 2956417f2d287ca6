/*
 * Adjusts table metadata returned by the base aj. When DK.cr is false for the table's other:search
 * value, it copies every property into a new collection, sets other:search to DK.cn of that value,
 * and adds other:staticfile true. It then rebuilds the RSo from the original's parts with those
 * properties. Otherwise the table is returned unchanged.
 */
using evdefen.core;
using evdefen.odbc.core;
namespace fu230w
{
    internal class wJv : ZX
    {
        protected internal override RSo aj(string first, string second, string third)
        {
            RSo table = base.aj(first, second, third);
            string search = table.te("other:search");
            if (!DK.cr(search))
            {
                string[] keys = table.RB();
                wwc properties = new wwc();
                foreach (string key in keys)
                {
                    properties.T(key, table.te(key));
                }

                properties.T("other:search", DK.cn(search));
                properties.T("other:staticfile", "true");
                RSo result = new RSo(table.A(), table.u(), table.o(), table.G(), table.I(), table.F(), table.x(), RSE.Q(null, properties));
                return result;
            }
            else
            {
                return table;
            }
        }
    }
}
