using System;

namespace  ruo220N
{
	/// <summary>
	/// A helper class holding a catalog and a schema name, with the
	/// connection's catalog and "dbo" as defaults.
	/// </summary>
	sealed class UeO
	{
		public readonly String f;
		public readonly String J;

		private UeO(String catalog, String schema)
		{
			this.f = catalog;
			this.J = schema;
		}

		internal static UeO E(ROb table, UHn connection)
		{
			// A null catalog falls back to the connection's L, and a null schema falls back to
			// "dbo"; an empty string is kept as it is.
			String catalog = (null != table.j()) ? table.j() : connection.L;
			String schema = (null != table.R()) ? table.R() : "dbo";

            UeO o = new UeO(catalog, schema);
			return o;
		}
	}
}
