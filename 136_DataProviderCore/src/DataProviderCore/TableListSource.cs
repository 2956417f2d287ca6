/*
 * Lists tables: after requiring url and format, it gets the names from GetTableNames and, for each
 * non-null name, passes it to the context under tablename and then calls dF. A null or empty list
 * returns without output.
 */
using System.Data.SqlTypes;
using System.Data.OleDb;
using System.Web.UI;
using System.Web;

namespace DataProviderCore 
 
{ 	internal class TableListSource
		: QueryLoader,IBatchVisitor
	{
		public string GetDialect()
		{
			string c = "";
			return c;
		}
		
		public void Connect(ConverterContext a)
		{
			RequiredSettings.RequireSetting("url", a);
			RequiredSettings.RequireSetting("format", a);
			ItemList<string> b = this.GetTableNames(a, a.KK("url"), a.KK("format"));
			bool c = (b != null && b.lF() > 0);
			if (!c)
			{
				return;
			}
			for (int d = 0; d < b.lF(); d++)
			{
				bool e = (b.Jd(d) != null);
				if (e)
				{
					a.bZ("tablename", b.Jd(d));
					a.dF();
				}
			}
		}
	}
}
