/*
 * Writes metadata for each collected table. Execute returns at once unless TypeMapper.us accepts
 * the config; otherwise it runs Initialize, RunTableQuery and WriteTables in that order.
 * RunTableQuery lets the subclass prepare, then passes the path and verb set in Initialize to Y
 * and calls p with this object. WriteTables writes each entry of tables with TableType "TABLE".
 */
using System;

namespace NetSuiteConnector
{
	internal abstract class TableSchemaBase : ConnectorCommand, IRecordHandler, IResultSink
	{
		public abstract void PrepareTables();

		public abstract void ReadTable(SearchRow row);

		public string GetSchemaName()
		{
			string schemaName = null;
			return schemaName;
		}

		public virtual void Execute(ConfigSource config)
		{
			if (!TypeMapper.us(config)) {
				return;
			}

			this.Initialize(config);
			this.RunTableQuery();
			this.WriteTables();
		}

		public virtual void Initialize(ConfigSource config)
		{
			base.PF(config);

			v = "get";
			a = "/";
		}

		public virtual void RunTableQuery()
		{
			PrepareTables();

			this.Y.mF(this.i);
			this.Y.O(this.a);
			this.Y.M(this.v);

			this.p(f, dnc, this, this.Y);
		}

		public virtual void WriteTables()
		{
			SearchRow row = C.Pj();

			if (this.tables.cc() > 0 && row.PS()) {
				row.Fc(new ConnectionStringDictionary());
			}

			ItemEnumerator<TableMetadata2> enumerator = this.tables.C();
			try {
				while (enumerator.MoveNext()) {
					TableMetadata2 table = enumerator.Current;

					// Schema and catalog values that fail the Ot check are filled from I.DY() and
					// I.az() before they are written.
					if (StringUtil.Ot(table.O())) {
						table.J(I.DY());
					}

					if (StringUtil.Ot(table.b())) {
						table.V(I.az());
					}

					C.qY("BaseCatalogName", table.b());
					C.qY("BaseSchemaName", table.O());
					C.qY("TableName", table.d());
					C.qY("Description", table.s());
					C.qY("TableType", "TABLE");

					// Extra properties from table.V() are written after the fixed keys, before
					// C.Pc().
					ConnectionStringCursor cursor = table.V().e();

					while (cursor.Ea()) {
						string key = (string)cursor.EL();
						C.qY(key, (string)table.V().C(key));
					}

					C.Pc();
				}
			}
			finally {
				if (enumerator != null) {
					((IDisposable)enumerator).Dispose();
				}
			}
		}

		protected internal ItemList<TableMetadata2> tables = new ItemList<TableMetadata2>();
	}
}
