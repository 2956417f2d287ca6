/*
 * Lists the keyspaces as ejy entries, each tagged with the catalog passed to the constructor. g
 * uses the system_schema.keyspaces query when the connection mode K is HHv.br and the
 * system.schema_keyspaces query otherwise. It reads column 0 of each row and closes the reader
 * with Fb.
 */
namespace rcp200q
{
	internal sealed class HLF
	{
		private readonly HHL connection;

		private readonly string catalog;

		private static readonly string LegacyKeyspacesQuery = "SELECT keyspace_name FROM system.schema_keyspaces";

		private static readonly string KeyspacesQuery = "SELECT keyspace_name FROM system_schema.keyspaces";

		public HLF(HHL connection, string catalog)
		{
			this.connection = connection;
			this.catalog = catalog;
		}

		public ejy[] g()
		{
			string command;
			if (this.connection.O().K == HHv.br)
			{
				command = HLF.KeyspacesQuery;
			}
			else
			{
				command = HLF.LegacyKeyspacesQuery;
			}
			HFD reader = new HFD(this.connection, command, false);
			eLF<ejy> keyspaces = new eLF<ejy>();
			while (reader.FQ())
			{
				string keyspaceName = (string)reader.ur(0);
				ejy value = new ejy(this.catalog, keyspaceName, null);
				keyspaces.Add(value);
			}
			reader.Fb();
			return keyspaces.y(typeof(ejy));
		}
	}
}
