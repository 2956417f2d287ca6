/*
 * Base for bulk statements built from a list of rows. The constructor quotes the table name and
 * lets the subclass write the SQL through iA, which may remove rows from that same list. The rows
 * left afterwards are passed to JcH in yU.
 */
namespace frp200W
{
	internal abstract class JbQ : JlP
	{
		private Uxx<Uxx<object>> rows;

		public abstract int Ud(int p0);

		protected internal abstract PHR iA(Uxx<Uxx<object>> p0, string p1, UoP<Uoo> p2, JxR p3);

		protected internal JbQ(UbV table, string query, Uxx<Uxx<object>> rows, UoP<Uoo> columns, JxR connection) : base(connection, (string)null, query)
		{
			this.rows = rows;
			base.V(this.BuildStatement(rows, table, columns, connection));
		}

		private string BuildStatement(Uxx<Uxx<object>> rows, UbV table, UoP<Uoo> columns, JxR connection)
		{
			UTf tableName = table.dW();
			PHR builder = new PHR();
			if (!bV.yb(tableName.r()))
			{
				// Schema and table are each wrapped in double quotes with inner quotes doubled.
				// For example, schema my"s and table t give "my""s"."t", and an empty schema is
				// left out.
				builder.vR('"').vR(tableName.r().Replace("\"", "\"\"")).vR("\".");
			}
			builder.vR('"').vR(tableName.V().Replace("\"", "\"\"")).vR('"');
			string quotedName = builder.ToString();
			return this.iA(rows, quotedName, columns, connection).ToString();
		}

		protected internal override Jcx yU(JcE kind, bool flag, Jcx previous)
		{
			return new JcH(flag, base.Q(), this.rows, base.u(), this);
		}

		protected internal override Jcx Uf()
		{
			Jcx result = null;
			return result;
		}

		public virtual int RR()
		{
			// By default this counts the rows still in the list. Subclasses that consume rows
			// override it with their own count.
			int result = this.rows.dv();
			return result;
		}
	}
}
