/*
 * Requires tablename, splits it with SplitSheetName into a name and an optional range, and calls
 * LoadSource, which loads the range when one is given and the whole table otherwise.
 */
using System.Data.SqlTypes;
using System.Data.OleDb;
using System.Web.UI;
using System.Web;

namespace DataProviderCore 
 
{ 	internal class TableSource
		: QueryLoader,IBatchVisitor
	{
		public string GetDialect()
		{
			string c = "";
			return c;
		}
		
		public void Connect(ConverterContext a)
		{
			RequiredSettings.RequireSetting("tablename", a);
			string b = a.KK("tablename");
			string p = null;
			string[] p0 = TableNameHelper.SplitSheetName(b);
			bool e = p0[1] == null;
			if (!(e)) 
			{
				b = p0[0];
				p = p0[1];
			}
			this.LoadSource(a, b, p);
		}
	}
}
