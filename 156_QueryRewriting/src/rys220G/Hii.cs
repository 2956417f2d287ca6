/*
 * Looks up the query's table through ll.I and reads its saptabletype. An empty type or SAPTable
 * goes to HeK.xy, and any other type goes to HeT.h. dt always returns an empty string.
 */
using System;

namespace rys220G
{
    class Hii : Hex, sv
    {
        public string dt()
        {
            string text = "";
            return text;
        }

        public void xy(Pyl context)
        {
            FxJ query = (FxJ)context.Rl("query");
            FKP table = ll.I(context, query.Y().p(), true);
            string tableType = table.cv("other:saptabletype");
            bool isCustomType = !As.Uz(tableType) && !tableType.Equals("SAPTable");
            if (!isCustomType)
            {
                new HeK().xy(context);
            }
            else
            {
                new HeT().h(context);
            }
        }
    }
}
