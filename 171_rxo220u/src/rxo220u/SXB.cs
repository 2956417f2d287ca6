/*
 * FW loads the schema of the transform:tableName table. The first row after FW builds columnMap
 * through IV.J with the query and other:mirror. Every row, the first included, is then passed to
 * IV.A with that map.
 */
using rxo220u;

namespace rxo220u
{
	internal class SXB : SXA
	{
		public override void FW(cef context)
		{
			string name = context.kc("transform:tableName");
			this.query = (JMV)context.kX("query");
			this.schema = IV.l(context, name);
			this.columnMap = new cut();
			this.mapped = false;
		}

		public override void FI(cOA row)
		{
			bool flag = !this.mapped;
			if (flag)
			{
				IV.J(row.Fa(), this.schema, this.query.O(), this.columnMap, "other:mirror");
				this.mapped = true;
			}
			IV.A(row.Fa(), row.FN(), this.columnMap);
		}

		private cut columnMap;

		private bool mapped;

		private JMV query;

		private OY schema = new OY();
	}
}
