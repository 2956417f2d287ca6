/*
 * Builds the command text during construction. The table name comes from the context and is quoted
 * as "schema"."name", with the schema left out when vG.nv is true for it. ej turns that name into
 * the full command, and the result is stored with p. Because ej is virtual and runs inside this
 * constructor, subclass overrides run before their own constructor bodies. Mk always builds an Hev
 * with Hey.dgg, whatever kind is passed in.
 */
namespace fpp240k
{
	internal abstract class NAN : NAe
	{
		private int number = 0;

		protected internal NAN(int mode, LpZ<LpZ<object>> rows, LGe<LAT> columns, NBq connection, NGy context)
			: base(null, connection, context)
		{
			this.p(this.BuildCommandText(mode, rows, context.Qb().p(), columns, connection));
		}

		private string BuildCommandText(int mode, LpZ<LpZ<object>> rows, LAw table, LGe<LAT> columns, NBq connection)
		{
			eKB name = table.kk();
			NpD builder = new NpD();
			if (!vG.nv(name.y()))
			{
				builder.bY('"').bY(NAe.d(name.y())).bY("\".");
			}
			builder.bY('"').bY(NAe.d(name.I())).bY('"');
			string tableName = builder.ToString();
			return this.ej(mode, rows, tableName, columns, connection).ToString();
		}

		protected internal override HeH Mk(Hey kind, bool keep, bool direct)
		{
			// base.H() reaches NAL.H(), the connection, because the int-returning H() declared
			// here would otherwise be chosen.
			return new Hev(Hey.dgg, keep, direct, this.Qs(), base.H(), this, 0, "");
		}

		public void H(int value)
		{
			this.number = value;
		}

		public int H()
		{
			return this.number;
		}

		public abstract int FM(int value);

		protected internal abstract NpD ej(int mode, LpZ<LpZ<object>> rows, string tableName, LGe<LAT> columns, NBq connection);
	}
}
