/*
 * Serves queries over metadata tables: OCM builds one handler per table name, which this provider
 * caches and asks for columns and rows. MU parses the statement, rejects one whose parsed I() is
 * null with status 400, files the table's columns under the select's lower-cased Q(), and wraps
 * the handler's rows, or an empty list, in an Ote result. Two connection settings fill the options
 * object that every cached handler receives.
 */
using System;
namespace fi240Q
{
	internal class OCR : sW, OFh
	{
		/// <summary>
		/// Static, so one OCM serves every provider; GetFactory creates it on demand.
		/// </summary>
		private static OCM factory;
		private sV connection;
		private MetadataOptions options = new MetadataOptions();
		public OCR(RI connection) : base(connection, null)
		{
			// Settings are only read when the connection is an RK; otherwise the options keep
			// their false defaults.
			if (connection is RK)
			{
				this.connection = (sV)connection;
				this.ApplySettings((RK)connection);
			}
		}
		public void ld(RI connection)
		{
			if (connection is sV)
			{
				this.connection = (sV)connection;
			}
			// Settings are reapplied even when the new connection is not an sV, using the
			// connection kept before.
			this.ApplySettings(this.connection);
		}
		public OFI Pd(RA query)
		{
			return new OIM(query.El());
		}
		public OFI PE(Fhs statement)
		{
			return new OFK((FhQ)1);
		}
		public RI lG()
		{
			return this.connection;
		}
		public override FFt[] b(string catalog, string schema, string tableName, string columnName)
		{
			OCe handler = this.GetTable(catalog, schema, tableName, this.options);
			return handler.UE(this);
		}
		public override PY MU(RA query, FhU context, int behavior)
		{
			Fhs statement = query.El();
			OZW parsed = statement.B();
			if (parsed.I() == null)
			{
				throw sx.I(400, xG.I("Only SELECT queries can be executed on metadata tables.", new object[0]));
			}
			NB.F(parsed, context, this.connection.df());
			OZA select = parsed.I();
			FBO table = select.bf();
			FMP<string, LK> tableColumns = new FMP<string, LK>();
			if (table != null && !jF.oI(table.u()))
			{
				FFt[] columns = this.b(table.e(), table.j(), table.u(), null);
				// Columns are registered only when Q() passes jF.oI; otherwise the result gets an
				// empty map.
				if (!jF.oI(((OYN)select).Q()))
				{
					tableColumns.T(((OYN)select).Q().ToLower(), new LK(columns));
				}
			}
			PY result;
			// No handler runs when YF.r(behavior) holds or there is no table, and the result then
			// gets an empty row list.
			if (YF.r(behavior) || table == null)
			{
				Ote empty = new Ote(this.connection, select, new OGI<hIA>());
				empty.Ub(tableColumns);
				result = empty;
			}
			else
			{
				OCe handler = this.GetTable(table.e(), table.j(), table.u(), this.options);
				OGI<hIA> rows = handler.qd(this, select, context);
				Ote filled = new Ote(this.connection, select, rows);
				filled.Ub(tableColumns);
				result = filled;
			}
			return result;
		}
		public override RA JZ(Fhs statement)
		{
			RA query = null;
			// bia comes from the base class; its answer wins, and Re is the fallback when it
			// returns null.
			if (bia != null)
			{
				query = bia.JZ(statement);
			}
			if (query == null)
			{
				query = new Re(this.connection, statement);
			}
			return query;
		}
		private void ApplySettings(RK settings)
		{
			if (settings != null)
			{
				this.options.C = settings.qc("ReportMetadataExceptions", false);
				this.options.R = settings.qc("UpperCaseIdentifiers", false);
			}
			else
			{
				this.options.C = false;
				this.options.R = false;
			}
		}
		private static OCM GetFactory()
		{
			// Double-checked creation: the lock on the static syncRoot stops two threads from each
			// making a factory.
			if (OCR.factory == null)
			{
				lock (OCR.syncRoot)
				{
					if (OCR.factory == null)
					{
						OCR.factory = new OCM();
					}
				}
			}
			return OCR.factory;
		}
		/// <summary>
		/// The unlocked scan is repeated under the lock, so a handler added meanwhile is found
		/// before another is created. Handlers are cached per provider and keep this provider's
		/// options object.
		/// </summary>
		private OCe GetTable(string catalog, string schema, string tableName, MetadataOptions options)
		{
			OCe handler = null;
			for (int i = 0; i < this.tables.fU(); i++)
			{
				OCe candidate = this.tables.US(i);
				if (candidate != null && jF.on(candidate.w, tableName))
				{
					handler = candidate;
					break;
				}
			}
			lock (this.tables)
			{
				for (int i = 0; i < this.tables.fU(); i++)
				{
					OCe candidate = this.tables.US(i);
					if (candidate != null && jF.on(candidate.w, tableName))
					{
						handler = candidate;
						break;
					}
				}
				if (handler == null)
				{
					handler = OCR.GetFactory().B(catalog, schema, tableName, options);
					this.tables.Add(handler);
				}
			}
			return handler;
		}
		private static object syncRoot = new object();
		private OGI<OCe> tables = new OGI<OCe>();
	}
}
