/*
 * Builds the table list reported as metadata for a Couchbase connection. It covers buckets,
 * scope/collection keyspaces or Analytics datasets, plus optional child-path tables and flavor
 * tables. WriteMetadata reads the separators, dataverse, TableSupport and CouchbaseService
 * settings into fields, then picks ListScopedTables when SupportsCollections holds and ListTables
 * otherwise. Each of those runs one catalog query through ExecuteN1qlCommand and emits one entry
 * per result row. It then descends into ListChildTables and, depending on TypeDetectionScheme,
 * ListDocTypeFlavors or ListInferredFlavors. Every listing method builds names from the separator
 * fields and ends entries with AddBaseColumns, so WriteMetadata must set those fields before any
 * listing runs.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data.Common;

namespace App.Counters
{
		/// <summary>
		/// Entry point is WriteMetadata. The fields below hold per-call configuration and are
		/// filled there before any private listing method runs.
		/// </summary>
		internal class MetadataTableReader : CouchbaseContext, IProcedure
		{
		public MetadataTableReader()
		{
		}

		public string EmptyValue()
		{
			string _ = "";



			return _;
		}
		/// <summary>
		/// Passes catalogName and schemaName as the last two values of every entry, just before
		/// Host.Te. It relies on WriteMetadata having set both fields.
		/// </summary>
		private void AddBaseColumns()
		{
			Host.ba("BaseCatalogName"						, catalogName);
			Host.ba("BaseSchemaName"						, schemaName);
		}
		private string FlavorDescription(string table, string flavor)
		{
			// The flavor text goes through RestRequestBase.TryUnescape before insertion. For
			// example, table "travel" with flavor "hotel" reads "A flavor table of travel with the
			// flavor hotel".
			string _ = "A flavor table of " + table + " with the flavor " + RestRequestBase.TryUnescape(flavor);

			return _;
		}
		private string ChildDescription(string table, string path, string flavor)
		{
			string _;

			// When KeywordValidator.ji(flavor) holds, the flavor clause is dropped, e.g. "A child
			// table of travel at the path reviews". Otherwise the unescaped flavor sits between
			// the table and the path.
			if (KeywordValidator.ji(flavor))
				_ = "A child table of " + table + " at the path " + path;
			else
				_ = "A child table of " + table + " with the flavor " + RestRequestBase.TryUnescape(flavor) + " at the path " + path;

			return _;
		}
		/// <summary>
		/// Runs one query over a keyspace in "child_tables" mode and emits one entry per returned
		/// row, sorted by child path. The filter is both the WHERE text and the flavor expression.
		/// The flavor value only appears in table names when a filter is given.
		/// </summary>
		private void ListChildTables(string bucket, string scope, string collection, string filter, string flavor)
		{
			// noDataverse is true only in Analytics mode (useN1ql false) when
			// KeywordValidator.ji(dataverse) holds.
			bool noDataverse = !useN1ql && KeywordValidator.ji(dataverse);

			string prefix, depth;

			// In Analytics mode with noDataverse false, names are relative to the configured
			// dataverse, so the prefix is the collection alone. Otherwise the prefix is the full
			// path: bucket "travel", scope "inventory", collection "airline" with separator "."
			// give "travel.inventory.airline".
			if (!noDataverse && !useN1ql)
				prefix = collection;
			else
				prefix = bucket + (KeywordValidator.ji(scope) ? "" : dataverseSeparator + scope) + (KeywordValidator.ji(collection) ? "" : dataverseSeparator + collection);

			QueryBuilder query = new QueryBuilder();

			// The projection alias is the collection when there is one, else the bucket. For
			// bucket b and collection c with no scope, this reads SELECT <c>.* FROM <b>.<c>, each
			// part passed through QuoteIdentifier.
			query.Ti("SELECT ");

			if (!KeywordValidator.ji(collection))
				query.Ti(CouchbaseContext.QuoteIdentifier(collection));
			else
				query.Ti(CouchbaseContext.QuoteIdentifier(bucket));

			query.Ti(".* FROM ").Ti(CouchbaseContext.QuoteIdentifier(bucket));

			if (!KeywordValidator.ji(scope))			
				query.Ti(".").Ti(CouchbaseContext.QuoteIdentifier(scope));
			
			if (!KeywordValidator.ji(collection))
				query.Ti(".").Ti(CouchbaseContext.QuoteIdentifier(collection));

			// The filter is appended as raw expression text, unquoted, so callers must pass a
			// complete predicate.
			if (!KeywordValidator.ji(filter))
				query.Ti(" WHERE ").Ti(filter);

			depth = Settings.fR("RowScanDepth");

			// int.Parse throws on a missing or non-numeric RowScanDepth. A value of zero or below
			// adds no LIMIT. When a LIMIT is added, the original text rather than the parsed
			// number follows it.
			int rowScanDepth = int.Parse(depth);

			if (rowScanDepth > 0)
				query.Ti(" LIMIT ").Ti(depth);

			Settings.MU("mode", "child_tables");
			Settings.MU("query", query.ToString());

			TransactionManager.AddTransactionOptions(Settings);

			ExecuteN1qlCommand command = new ExecuteN1qlCommand();

			ArgumentMap[] rows = Host.MO(command, Settings);

			// NameComparer compares the ChildPathKey values, so child entries come out ordered by
			// path.
			KeywordValidator.lt(rows, new NameComparer());

			foreach (ArgumentMap row in rows)
			{
				string path = row.fR(CouchbaseContext.ChildPathKey);
				string pathSpec = row.fR(CouchbaseContext.PathSpecKey);
				string isArray = row.fR(CouchbaseContext.IsArrayKey);

				string tableName = "";

				// For prefix "travel", path "reviews", separators "~" (flavor) and "." (child):
				// without a filter the name is "travel.reviews". With flavor "hotel" it is
				// "travel~hotel.reviews".
				if (KeywordValidator.ji(filter))
				{
					tableName = prefix + childSeparator + path;
				}
				else
				{
					tableName = prefix + this.flavorSeparator + flavor + childSeparator + path;
				}

				Host.ba("TableName"							, tableName);
				Host.ba("TableType"							, this.useN1ql ? "TABLE" : "VIEW");
				// The description receives the filter expression, not the flavor value.
				Host.ba("Description"						, this.ChildDescription(prefix, path, filter));
				Host.ba(CouchbaseContext.BucketKey			, bucket);
				Host.ba(CouchbaseContext.ScopeKey			, KeywordValidator.tQ(scope, ""));
				Host.ba(CouchbaseContext.CollectionKey		, KeywordValidator.tQ(collection, ""));
				// The flavor expression column holds the filter after RestRequestBase.EncodeValue,
				// while the flavor value column holds the flavor as passed in.
				Host.ba(CouchbaseContext.FlavorExprKey		, RestRequestBase.EncodeValue(filter));
				Host.ba(CouchbaseContext.FlavorValueKey		, flavor);
				Host.ba(CouchbaseContext.ChildPathKey		, path);
				Host.ba(CouchbaseContext.PathSpecKey		, pathSpec);
				Host.ba(CouchbaseContext.IsArrayKey			, isArray);
				Host.ba(CouchbaseContext.IsExternalKey		, "false");
				this.AddBaseColumns();
				Host.Te();
			}
		}

		private KeyIndex<string, FlavorGroup> GroupByFlavor(ArgumentMap[] rows)
		{
			KeyIndex<string, FlavorGroup> groups = new KeyIndex<string, FlavorGroup>();

			foreach (ArgumentMap row in rows)
			{
				string flavor = row.fR(CouchbaseContext.FlavorValueKey);

				if (KeywordValidator.tG(row.fR("@isschema"), false))
				{
					if (!groups.ContainsKey(flavor))
					{
						FlavorGroup group = new FlavorGroup(row.fR(CouchbaseContext.FlavorExprKey), flavor);

						groups.g(flavor, group);
					}
				}
				else
				{
					FlavorGroup group;
					if (groups.ContainsKey(flavor))
					{
						group = groups.r(flavor);
					}

					else
					{
						group = new FlavorGroup(row.fR(CouchbaseContext.FlavorExprKey), flavor);

						groups.g(flavor, group);
					}

					group.ChildRows.Add(row);

				}
			}

			return groups;
		}

		/// <summary>
		/// Runs SchemaInferrer once in "schema,child_tables" mode. It emits one flavor entry per
		/// group and, when includeChildTables is set, one entry per child row of that group. Child
		/// rows come from this same call, not from a per-flavor query.
		/// </summary>
		private void ListInferredFlavors(string bucket, string scope, string collection)
		{
			Settings.MU("bucket", bucket);
			Settings.MU("scope", scope);
			Settings.MU("collection", collection);

			Settings.MU("mode", "schema,child_tables");

			TransactionManager.AddTransactionOptions(Settings);

			SchemaInferrer inferrer = new SchemaInferrer();

			ArgumentMap[] rows = Host.MO(inferrer, Settings);

			KeyIndex<string, FlavorGroup> groups = this.GroupByFlavor(rows);

			string prefix = bucket + (KeywordValidator.ji(scope) ? "" : dataverseSeparator + scope) + (KeywordValidator.ji(collection) ? "" : dataverseSeparator + collection);

			foreach (string key in KeywordValidator.ii(groups))
			{
				// The group keyed by the empty string is skipped, so rows with an empty flavor
				// value never yield a flavor table.
				if (key.Equals(""))
				{
					continue;
				}

				FlavorGroup group = groups.r(key);

				// For prefix "travel.inventory.airline", flavorSeparator "~" and group name
				// "hotel", the name is "travel.inventory.airline~hotel".
				Host.ba("TableName"							, prefix + this.flavorSeparator + group.Name);
				Host.ba("TableType"							, this.useN1ql ? "TABLE" : "VIEW");
				// The description and the flavor expression column both use group.Description, the
				// expression taken from the group's first row.
				Host.ba("Description"						, FlavorDescription(prefix, group.Description));
				Host.ba(CouchbaseContext.BucketKey			, bucket);
				Host.ba(CouchbaseContext.ScopeKey			, KeywordValidator.tQ(scope, ""));
				Host.ba(CouchbaseContext.CollectionKey		, KeywordValidator.tQ(collection, ""));
				Host.ba(CouchbaseContext.FlavorExprKey		, group.Description);
				Host.ba(CouchbaseContext.FlavorValueKey		, group.Name);
				Host.ba(CouchbaseContext.ChildPathKey		, "");
				Host.ba(CouchbaseContext.PathSpecKey		, "");
				Host.ba(CouchbaseContext.IsArrayKey			, "false");
				Host.ba(CouchbaseContext.IsExternalKey		, "false");
				this.AddBaseColumns();
				Host.Te();

				if (this.includeChildTables)
				{
					using (StringEnumerator<ArgumentMap> children = group.ChildRows.GetIterator())
					{
						while (children.MoveNext())
						{
							ArgumentMap child = children.Current;

							string path = child.fR(CouchbaseContext.ChildPathKey);
							string pathSpec = child.fR(CouchbaseContext.PathSpecKey);
							string isArray = child.fR(CouchbaseContext.IsArrayKey);
						
							// Child names append childSeparator and the path to the flavor table
							// name, e.g. "travel~hotel.reviews".
							this.Host.ba("TableName", prefix + this.flavorSeparator + group.Name + this.childSeparator + path);
							this.Host.ba("TableType", this.useN1ql ? "TABLE" : "VIEW");
							this.Host.ba("Description", this.ChildDescription(prefix, path, group.Description));
							this.Host.ba(CouchbaseContext.BucketKey, bucket);
							this.Host.ba(CouchbaseContext.ScopeKey, KeywordValidator.tQ(scope, ""));
							this.Host.ba(CouchbaseContext.CollectionKey, KeywordValidator.tQ(collection, ""));
							this.Host.ba(CouchbaseContext.FlavorExprKey, group.Description);
							this.Host.ba(CouchbaseContext.FlavorValueKey, group.Name);
							this.Host.ba(CouchbaseContext.ChildPathKey, path);
							this.Host.ba(CouchbaseContext.PathSpecKey, pathSpec);
							this.Host.ba(CouchbaseContext.IsArrayKey, isArray);
							this.Host.ba(CouchbaseContext.IsExternalKey, "false");
							this.AddBaseColumns();
							this.Host.Te();
						}
					}
				}
			}
		}

		/// <summary>
		/// Emits one flavor entry per DocTypeDiscovery row. When child tables are enabled, it runs
		/// a separate ListChildTables query per flavor, filtered by that flavor's expression.
		/// </summary>
		private void ListDocTypeFlavors(string bucket, string scope, string collection)
		{
			DocTypeDiscovery discovery = new DocTypeDiscovery();

			Settings.MU("bucket", bucket);
			Settings.MU("scope", scope);
			Settings.MU("collection", collection);

			ArgumentMap[] rows = Host.MO(discovery, Settings);

			string prefix = bucket + (KeywordValidator.ji(scope) ? "" : dataverseSeparator + scope) + (KeywordValidator.ji(collection) ? "" : dataverseSeparator + collection);

			foreach (ArgumentMap row in rows)
			{
				string flavor	= row.fR(CouchbaseContext.FlavorValueKey);
				string flavorExpr	= row.fR(CouchbaseContext.FlavorExprKey);

				Host.ba("TableName"							, prefix + flavorSeparator + flavor);
				Host.ba("TableType"							, useN1ql ? "TABLE" : "VIEW");
				Host.ba("Description"						, FlavorDescription(prefix, flavorExpr));
				Host.ba(CouchbaseContext.BucketKey			, bucket);
				Host.ba(CouchbaseContext.ScopeKey			, KeywordValidator.tQ(scope, ""));
				Host.ba(CouchbaseContext.CollectionKey		, KeywordValidator.tQ(collection, ""));
				Host.ba(CouchbaseContext.FlavorExprKey		, row.fR(CouchbaseContext.FlavorExprKey));
				Host.ba(CouchbaseContext.FlavorValueKey		, flavor);
				Host.ba(CouchbaseContext.ChildPathKey		, "");
				Host.ba(CouchbaseContext.PathSpecKey		, "");
				Host.ba(CouchbaseContext.IsArrayKey			, "false");
				Host.ba(CouchbaseContext.IsExternalKey		, "false");
				this.AddBaseColumns();
				Host.Te();

				if (this.includeChildTables)
				{
					// The expression is unescaped before use as the WHERE text. ListChildTables
					// therefore scans only that flavor's documents and puts the flavor value into
					// each child name.
					this.ListChildTables(bucket, scope, collection, RestRequestBase.TryUnescape(flavorExpr), flavor);
				}
			}
		}
		/// <summary>
		/// Collection-aware listing. N1QL reads bucket, scope and name from system:keyspaces.
		/// Analytics reads datasets from Metadata.`Dataset`, including their type and datatype.
		/// </summary>
		private void ListScopedTables()
		{
			string keyField = null, nameField = null;

			string typeField = null,
				dataTypeField = null;
			string mode = null;

			string query = null;
			string scopeField = null;

			if (useN1ql)
			{
				query = "SELECT `bucket`, `scope`, name FROM system:keyspaces";
				keyField = "bucket"; scopeField = "scope"; nameField = "name";

			string scheme = Settings.fR("TypeDetectionScheme");

			// Any scheme other than "infer" or "doctype" yields mode "none", and no flavor tables
			// are listed. The Analytics branch always uses "none".
			if (scheme.Equals("infer"))
					mode = "infer";
				else if (scheme.Equals("doctype"))
					mode = "doctype";
				else
					mode = "none";
			}
			else
			{
				query = "SELECT DatasetName, DataverseName, DatasetType, DatatypeName FROM Metadata.`Dataset`";

				string[] parts = CouchbaseContext.ParseDataverseName(dataverse);

				// A parsed dataverse restricts the query to that DataverseName, rejoined by
				// JoinDataverseScope and passed through jh and tQ. Without one, every dataverse
				// except Metadata is listed.
				if (parts != null)
				{
					query = query + " WHERE DataverseName = " + KeywordValidator.tQ(KeywordValidator.jh(CouchbaseContext.JoinDataverseScope(parts)), "\"\"");

				}
				else
				{
					query += " WHERE DataverseName != \"Metadata\"";
				}

				// Row values are read with these lowercase keys rather than the column spelling
				// used in the query text.
				keyField = "dataversename";
				nameField = "datasetname";
				typeField = "datasettype";
				dataTypeField = "datatypename";

				mode = "none";
			}

			Settings.MU("mode", "data");
			Settings.MU("query", query);

			TransactionManager.AddTransactionOptions(Settings);

			ExecuteN1qlCommand command = new ExecuteN1qlCommand();

			ArgumentMap[] rows = Host.MO(command, Settings);

			foreach (ArgumentMap row in rows)
			{
				string bucket = row.fR(keyField);
				string name = row.fR(nameField);
				string scope = null;

				if (scopeField != null)
				{
					scope = row.fR(scopeField);
				}

				// A keyspace row for which KeywordValidator.ji(bucket) holds is treated as a
				// bucket. Its name becomes the bucket, and scope and name are cleared, so the
				// entry is named by the bucket alone.
				if (useN1ql && KeywordValidator.ji(bucket))
				{
					bucket = name;
					scope = null;
					name = null;
				}

				string tableName;

				if (useN1ql)
				{
					if (KeywordValidator.ji(name))
					{
						tableName = bucket;
					}
					else
					{
						// E.g. bucket "travel", scope "inventory", name "airline" with "." give
						// "travel.inventory.airline".
						tableName = bucket + dataverseSeparator + scope + dataverseSeparator + name;
					}
				}
				else
				{
					// The DataverseName is split into a bucket and an optional scope. With a
					// dataverse configured the table name is the dataset name alone. Otherwise it
					// is "bucket.name" or "bucket.scope.name" depending on how many parts the
					// split returns.
					string[] parts = CouchbaseContext.SplitDataverseScope(bucket);

					bucket = parts[0];
					scope = parts.Length > 1 ? parts[1] : null;

					if (!KeywordValidator.ji(this.dataverse))
					{
						tableName = name;
					}
					else if (parts.Length == 1)
					{
						tableName = bucket + dataverseSeparator + name;
					}
					else
					{
						tableName = bucket + dataverseSeparator + scope + dataverseSeparator + name;
					}
				}

				Host.ba("TableName"			, tableName);

				string description = "This table is stored on the Couchbase server";
				bool isExternal = false;

				// Only the Analytics branch sets typeField. isExternal follows membership in
				// ExternalTypes, while the description separates EXTERNAL from every other dataset
				// type.
				if (typeField != null)
				{
					isExternal = KeywordValidator.tP(ExternalTypes, row.fR(typeField));

					if (KeywordValidator.tw(row.fR(typeField), "EXTERNAL"))
					{
						description = "This table is stored on S3 or another remote source";
					}
					else
					{
						description = "This table is an Analytics view";
					}
				}

				string dataType = null;

				if (dataTypeField != null)
				{
					dataType = row.fR(dataTypeField);

					// A datatype of AnyObject is reported as an empty ViewDataTypeKey.
					if (KeywordValidator.tw(dataType, "AnyObject"))
					{
						dataType = null;
					}
				}

				Host.ba("TableType"							, useN1ql ? "TABLE" : "VIEW");
				Host.ba("Description"						, description);
				Host.ba(CouchbaseContext.BucketKey			, bucket);
				Host.ba(CouchbaseContext.ScopeKey			, KeywordValidator.tQ(scope, ""));
				Host.ba(CouchbaseContext.CollectionKey		, KeywordValidator.tQ(name, ""));
				Host.ba(CouchbaseContext.FlavorExprKey		, "");
				Host.ba(CouchbaseContext.FlavorValueKey		, "");
				Host.ba(CouchbaseContext.ChildPathKey		, "");
				Host.ba(CouchbaseContext.PathSpecKey		, "");
				Host.ba(CouchbaseContext.IsArrayKey			, "false");
				Host.ba(CouchbaseContext.IsExternalKey		, isExternal ? "true" : "false");
				Host.ba(CouchbaseContext.ViewDataTypeKey	, KeywordValidator.tQ(dataType, ""));
				this.AddBaseColumns();
				Host.Te();

				// External datasets skip the child scan. Any exception from ListChildTables is
				// caught and ignored, so the remaining rows are still listed.
				if (!isExternal && this.includeChildTables)
				{
					try
					{
						this.ListChildTables(bucket, scope, name, "", "");							
					}
					catch (System.Exception)
					{
						;
					}
				}

				if (mode.Equals("doctype"))
				{
					try
					{
						this.ListDocTypeFlavors(bucket, scope, name);
					}
					catch (System.Exception)
					{
						;
					}
				}
				else if (mode.Equals("infer"))
				{
					// Unlike the doctype branch, exceptions from ListInferredFlavors are not
					// caught, so they end the whole listing.
					this.ListInferredFlavors(bucket, scope, name);
				}
			}
		}
		/// <summary>
		/// Listing for servers without collections. N1QL reads only keyspace names, and each name
		/// serves as the bucket. Analytics reads datasets with their dataverse and type, but no
		/// datatype.
		/// </summary>
		private void ListTables()
		{
			string query = null, nameField = null;

			string dataverseField = null,
				typeField = null;

			string mode = null;

			if (useN1ql)
			{
				query = "SELECT name FROM system:keyspaces";
				nameField = "name";

			string scheme = Settings.fR("TypeDetectionScheme");

				if (scheme.Equals("infer"))
					mode = "infer";
				else if (scheme.Equals("doctype"))
					mode = "doctype";
				else
					mode = "none";
			}
			else
			{
				query = "SELECT DatasetName, DataverseName, DatasetType FROM Metadata.`Dataset`";

				if (!KeywordValidator.ji(this.dataverse))
				{
					query = query + " WHERE DataverseName = " + KeywordValidator.tQ(KeywordValidator.jh(this.dataverse), "\"\"");
				}
				else
				{
					query += " WHERE DataverseName != \"Metadata\"";
				}

				nameField = "datasetname";
				dataverseField = "dataversename";
				typeField = "datasettype";

				mode = "none";
			}

			Settings.MU("mode", "data");
			Settings.MU("query", query);

			TransactionManager.AddTransactionOptions(Settings);

			ExecuteN1qlCommand command = new ExecuteN1qlCommand();

			ArgumentMap[] rows = Host.MO(command, Settings);

			foreach (ArgumentMap row in rows)
			{
				string name = row.fR(nameField);
				string dataverseName = null;

				if (dataverseField != null)
				{
					dataverseName = row.fR(dataverseField);
				}

				// In Analytics mode with no dataverse configured, the name is qualified, e.g.
				// "travel" + "." + "routes". Otherwise the bare name is used.
				if (dataverseField != null && KeywordValidator.ji(this.dataverse))
				{
					Host.ba("TableName", dataverseName + dataverseSeparator + name);
				}
				else
				{
					Host.ba("TableName", name);
				}

				bool isExternal = false;

				if (typeField != null)
				{
					isExternal = KeywordValidator.tw("EXTERNAL", row.fR(typeField));
				}

				Host.ba("TableType"							, useN1ql ? "TABLE" : "VIEW");
				Host.ba("Description"						, isExternal ? "This table is stored on S3 or another remote source" : "This table is stored on the Couchbase server");
				// The bucket column holds the keyspace name under N1QL and the dataverse name
				// under Analytics. The scope is always empty here.
				Host.ba(CouchbaseContext.BucketKey			, useN1ql ? name : dataverseName);
				Host.ba(CouchbaseContext.ScopeKey			, "");
				Host.ba(CouchbaseContext.CollectionKey		, useN1ql ? "" : name);
				Host.ba(CouchbaseContext.FlavorExprKey		, "");
				Host.ba(CouchbaseContext.FlavorValueKey		, "");
				Host.ba(CouchbaseContext.ChildPathKey		, "");
				Host.ba(CouchbaseContext.PathSpecKey		, "");
				Host.ba(CouchbaseContext.IsArrayKey			, "false");
				Host.ba(CouchbaseContext.IsExternalKey		, isExternal ? "true" : "false");
				this.AddBaseColumns();
				Host.Te();

				if (!isExternal && this.includeChildTables)
				{
					try
					{
						// N1QL scans the keyspace as a bucket. Analytics passes the dataverse as
						// the bucket and the dataset as the collection. Failures are ignored
						// either way.
						if (useN1ql)
							ListChildTables(name, "", "", "", "");
						else
							ListChildTables(dataverseName, "", name, "", "");
					}
					catch(System.Exception)
					{
						;
					}
				}

				if (mode.Equals("doctype"))
				{
					try
					{
						this.ListDocTypeFlavors(name, null, null);
					}
					catch (System.Exception)
					{
						;
					}
				}
				else if (mode.Equals("infer"))
				{
					this.ListInferredFlavors(name, null, null);
				}
			}
		}
		/// <summary>
		/// Initialize(session) runs first so that Settings and Host are ready. catalogName and
		/// schemaName are captured next, because every entry ends with them.
		/// </summary>
		public void WriteMetadata(ProcedureSession session)
		{
			this.Initialize(session);

			catalogName		=	((ConnectionInfo)session.fJ("connection")).Jz();
			schemaName		=	((ConnectionInfo)session.fJ("connection")).hl();

			string tableSupport = Settings.fR("TableSupport");

			// TableSupport "None" returns before any entry is produced.
			if (KeywordValidator.tw(tableSupport, "None"))
				return;

			this.dataverse			=	Settings.fR("Dataverse");
			this.dataverseSeparator	=	Settings.fR("DataverseSeparator");
			this.flavorSeparator	=	Settings.fR("FlavorSeparator");
			this.childSeparator		=	Settings.fR("ChildSeparator");

			// Only "Full" enables child tables. Any other value lists top-level and flavor tables
			// only.
			this.includeChildTables	=	KeywordValidator.tw(tableSupport, "Full");

			string service = Settings.fR("CouchbaseService");

			this.useN1ql			=	KeywordValidator.tw(service, "n1ql");

			// If EntityResolver.Ks (N1QL) or EntityResolver.KB (Analytics) returns false for the
			// session, the method returns with no entries.
			if (this.useN1ql && !EntityResolver.Ks(session))
				return;
			if (!this.useN1ql && !EntityResolver.KB(session))
				return;

			if (this.SupportsCollections)
			{
				this.ListScopedTables();
			}
			else
			{
				this.ListTables();
			}
		}

		/// <summary>
		/// Separators joining name parts are read from settings per call. dataverseSeparator joins
		/// bucket/scope/collection, flavorSeparator precedes a flavor value, and childSeparator
		/// precedes a child path.
		/// </summary>
		private string dataverseSeparator;
		private string flavorSeparator;
		private string childSeparator;
		private string dataverse;

		private bool useN1ql;

		private bool includeChildTables;

		private string catalogName;

		private string schemaName;

		/// <summary>
		/// Dataset types counted as external. Those datasets are flagged in IsExternalKey and skip
		/// the child-table scan.
		/// </summary>
		private static readonly string[] ExternalTypes = { "EXTERNAL", "VIEW" };
	}

	/// <summary>
	/// Collects the inferrer rows for one flavor value. Description holds the flavor expression and
	/// Name the flavor value, both taken from the first row seen for that flavor.
	/// </summary>
	internal sealed class FlavorGroup
	{
		public readonly ItemList<ArgumentMap> ChildRows;
		public readonly string Description;
		public readonly string Name;

		public FlavorGroup(string description, string name)
		{
			this.Description = description;
			this.Name = name;

			ChildRows = new ItemList<ArgumentMap>();
		}
	}

	/// <summary>
	/// Orders ArgumentMap rows by their ChildPathKey values through KeywordValidator.xB.
	/// </summary>
	internal sealed class NameComparer: IComparer
	{
		public NameComparer() : base()
		{
		}

		public int Compare(object s, object d)
		{
			// The casts sit outside the try, so a non-ArgumentMap argument throws
			// InvalidCastException.
			ArgumentMap x = (ArgumentMap)s,
				y = (ArgumentMap)d;

			try
			{
				string a = x.fR(CouchbaseContext.ChildPathKey);
				string b = y.fR(CouchbaseContext.ChildPathKey);

				return KeywordValidator.xB(a, b);
			}
			catch (ComparisonException)
			{
				return 0;
			}
		}
	}
}
