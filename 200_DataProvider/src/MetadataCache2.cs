using System;
namespace DataProvider
{
	internal class MetadataCache2
	{
		private IDatabaseEx database;
		private IDiagnosticsReporter reporter;
		private ConnectionProperties<string, ConnectionSettings5> cache = new ConnectionProperties<string, ConnectionSettings5>();
		public MetadataCache2(IDatabaseEx database,
			IDiagnosticsReporter reporter)
		{
			this.database = database;
			this.reporter = reporter;
		}
		private string GetKey(ITypeNode node)
		{
			QualifiedName table = node.GetOwner();
			SqlBuilder builder = new SqlBuilder(table.GetName()).
				NM(".").
				NM(node.GetName());
			string schema = table.GetSchema();
			string catalog;
			string key;
			bool hasSchema = !StringHelper2.IsNullOrEmpty(schema);
			if (!hasSchema)
			{
				key = builder.ToString().ToLower();
			}
			else
			{
				builder.NM("@").NM(schema);
				catalog = table.GetCatalog();
				hasSchema = !StringHelper2.IsNullOrEmpty(catalog);
				if (!hasSchema)
				{
					key = builder.ToString().ToLower();
				}
				else
				{
					builder.NM("@").NM(catalog);
					key = builder.ToString().ToLower();
				}
			}
			return key;
		}
		private string GetEntryKey(ConnectionSettings5 entry,
			string catalog,
			string schema)
		{
			// These parts must line up with GetKey so that a fetched entry is found again under
			// the same key.
			SqlBuilder builder = new SqlBuilder(entry.GetUsername()).
				NM(".").
				NM(entry.GetPassword());
			string key;
			bool hasValue = !StringHelper2.IsNullOrEmpty(schema);
			if (!hasValue)
			{
				key = builder.ToString().ToLower();
			}
			else
			{
				builder.NM("@").NM(entry.GetDatabase());
				hasValue = !StringHelper2.IsNullOrEmpty(catalog);
				if (!hasValue)
				{
					key = builder.ToString().ToLower();
				}
				else
				{
					builder.NM("@").NM(entry.GetHost());
					key = builder.ToString().ToLower();
				}
			}
			return key;
		}
		public ConnectionSettings5 Resolve(ITypeNode node)
		{
			QualifiedName table = node.GetOwner();
			bool hasTable = !(table == null);
			if (!hasTable)
			{
				return null;
			}
			string key = GetKey(node);
			ConnectionSettings5 match = null;
			bool cached = cache.ContainsKey(key);
			if (cached)
			{
				match = cache.j(key);
			}
			else
			{
				reporter.ReportNamed("Querying meta-data of table '" + table.GetName() + "'",
					TraceLevel.Info);
				ConnectionSettings5[] entries = database.GetIndexes(table.GetCatalog(),
					table.GetSchema(),
					table.GetName());
				bool found = false;
				bool ambiguous = false;
				// Every fetched entry is cached, even when its key differs from the one sought, so
				// later lookups for other columns of the same table skip the query.
				for (int index = 0; index < entries.Length; index++)
				{
					ConnectionSettings5 entry = entries[index];
					string entryKey = GetEntryKey(entry,
						table.GetCatalog(),
						table.GetSchema());
					cache.I(entryKey,
						entry);
					if (StringHelper2.EqualsIgnoreCase(entryKey, key))
					{
						if (found)
						{
							// Two entries with the same key are ambiguous, so no match is
							// returned.
							ambiguous = true;
						}
						match = entry;
						found = true;
					}
				}
				if (ambiguous)
				{
					match = null;
					cache.I(key, match);
				}
			}
			return match;
		}
	}
}
