/*
 * Sets the schema mode connection.O().K from one probe of system_schema.tables. An HFj result
 * gives HHv.at when connection.K() is below 2 and HHv.p otherwise; any other result gives HHv.br.
 * HLe.K and HLF.g choose their queries from this mode.
 */
namespace rcp200q
{
	internal sealed class HLn
	{
		private static readonly string ProbeQuery = "SELECT * FROM system_schema.tables LIMIT 1";

		private HHL connection;

		public HLn(HHL connection)
		{
			this.connection = connection;
		}

		public void f()
		{
			Hkq result = this.connection.B(HLn.ProbeQuery);
			if (result is HFj)
			{
				if (this.connection.K() < 2)
				{
					this.connection.O().K = HHv.at;
				}
				else
				{
					this.connection.O().K = HHv.p;
				}
			}
			else
			{
				this.connection.O().K = HHv.br;
			}
		}
	}
}
