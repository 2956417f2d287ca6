/*
 * Builds command text from a subclass prefix (ri), the table name, an optional list of quoted
 * column names, and a subclass suffix (rZ).
 */
namespace fpp240k
{
	internal abstract class NAH : NAN
	{
		protected internal NAH(int mode, LpZ<LpZ<object>> rows, NBq connection, NGy context)
			: base(mode, rows, context.Qb().p().kw(), connection, context)
		{
		}

		protected internal override NpD ej(int mode, LpZ<LpZ<object>> rows, string tableName, LGe<LAT> columns, NBq connection)
		{
			NpD builder = new NpD();
			builder.bY(this.ri()).bY(tableName);
			if (columns.L() > 0)
			{
				builder.bY(" (");
				bool flag = false;
				foreach (LAT item in columns)
				{
					if (flag)
					{
						builder.bY(",");
					}
					// NAe.d doubles any embedded double quote before the name is wrapped, so a"b
					// is written as "a""b".
					builder.bY('"').bY(NAe.d(item.L())).bY('"');
					flag = true;
				}
				builder.bY(")");
			}
			builder.bY(this.rZ());
			return builder;
		}

		/// <summary>
		/// Always returns 1, whatever value is passed.
		/// </summary>
		public override int FM(int value)
		{
			return 1;
		}

		protected internal abstract string ri();

		protected internal abstract string rZ();
	}
}
