/*
 * Infers columns by reading documents from a sample source and counting the BSON type seen at each
 * field path, optionally merged with a JSON schema stored on the collection. ReadSampleColumns
 * picks a source, runs SampleDocuments, merges the schema's properties and an _id entry into the
 * same registry, then builds one column per entry. ReadResultColumns samples using the query's
 * projection and builds one column per projected item. Both prefer a source set through
 * SetSampleSource.
 */
using System;

namespace ApiScript.Translation
{
	internal sealed class SampleSchemaGenerator : CollectionSchemaBase  //native
	{
		/// <summary>
		/// Created on the first schema parse and reused afterwards, being cleared before each later
		/// parse.
		/// </summary>
		private JsonWriter schemaReader;
		public SampleSchemaGenerator(MongoConnection connection, string collectionName) : base(connection, collectionName)
		{
			
		}

		/// <summary>
		/// Requires exactly one root entry and merges each of its properties into the registry by
		/// name. Each property adds counts for its own types and for every anyOf alternative, and
		/// its description becomes the entry's label.
		/// </summary>
		protected internal static void CollectProperties(BsonTypeRegistry schemaList, NodeList<JsonSchemaProperty> properties)
		{
			SharedHelpers.RequireEqual<int>(properties.Count(), 1, "properties.size");
			for (int i = 0; i < properties.Get(0).Properties.Count(); i++)
			{
				JsonSchemaProperty property = properties.Get(0).Properties.Get(i);

				BsonTypeStatistics stats = schemaList.FindByName(property.Name);
				if (null == stats)
				{
					stats = new BsonTypeStatistics(property.Name, false);
					schemaList.Histograms.Add(stats);
				}
				stats.Label = property.Description;
				CountTypes(stats, property);
				foreach (JsonSchemaProperty alternative in property.AnyOf)
				{
					CountTypes(stats, alternative);
				}
			}
		}

		/// <summary>
		/// Adds one count per listed type name; types int and null add one each at 16 and 10. Any
		/// name not listed is counted as string.
		/// </summary>
		private static void CountTypes(BsonTypeStatistics column, JsonSchemaProperty property)
		{
			foreach (string typeName in property.Types)
			{
				if ("string".Equals(typeName))
				{
					column.Histogram[2]++;
					continue;
				}
				if ("int".Equals(typeName))
				{
					column.Histogram[16]++;
					continue;
				}
				if ("double".Equals(typeName))
				{
					column.Histogram[1]++;
					continue;
				}
				if ("long".Equals(typeName))
				{
					column.Histogram[18]++;
					continue;
				}
				if ("decimal".Equals(typeName))
				{
					column.Histogram[19]++;
					continue;
				}
				if ("binData".Equals(typeName))
				{
					column.Histogram[5]++;
					continue;
				}
				if ("objectId".Equals(typeName))
				{
					column.Histogram[7]++;
					continue;
				}
				if ("bool".Equals(typeName))
				{
					column.Histogram[8]++;
					continue;
				}
				if ("date".Equals(typeName))
				{
					column.Histogram[9]++;
					continue;
				}
				if ("null".Equals(typeName))
				{
					column.Histogram[10]++;
					continue;
				}
				if ("timestamp".Equals(typeName))
				{
					column.Histogram[17]++;
					continue;
				}
				if ("object".Equals(typeName))
				{
					column.Histogram[3]++;
					continue;
				}
				if ("array".Equals(typeName))
				{
					column.Histogram[4]++;
					continue;
				}
				column.Histogram[2]++;
			}
		}

		protected internal override ColumnDefinition[] ReadSampleColumns(string database, string collection)
		{
			ISampleSource source = null;

			string jsonSchema = null;
			try
			{
				// Only the first returned table is checked for a stored schema. Lookup errors are
				// rethrown wrapped, with no message.
				CollectionInfo[] tables = Connection.GetParentConnection().GetTables(CollectionName, database, collection);
				if (tables.Length > 0 && tables[0].GetProperty("____$JSONSCHEMA") != null)
				{
					jsonSchema = tables[0].GetProperty("____$JSONSCHEMA");
				}
			}
			catch (System.Exception ex)
			{
				throw new System.Exception(null, ex);
			}

			// Sources are chosen in this order: an injected source, then a CollectionCursor on
			// servers at or above 5.1, then a FindCommandRunner when RowScanDepth is -1, and
			// otherwise a FindCommandCursor.
			if (null != SampleSource)
				source = SampleSource;
			else if (Options.MinServerVersion.CompareTo(ServerVersion.Version5_1) >= 0)
			{
				source = new CollectionCursor(Connection, database, collection);
			}
			else if (-1 == Options.RowScanDepth)
				source = new FindCommandRunner(Connection, database, collection);
			else
				source = new FindCommandCursor(Connection, database, collection);

			BsonTypeRegistry registry = SampleDocuments(source, collection);
			if (!StringHelper.IsNullOrEmpty(jsonSchema))
			{
				try
				{
					if (null == schemaReader)
					{
						schemaReader = new JsonWriter();
						schemaReader.Reset("");
					}
					else
						schemaReader.Clear();
					schemaReader.Parse(jsonSchema);
				}
				catch (ServerVersionException ex)
				{
					throw new System.Exception(null, ex);
				}

				CollectProperties(registry, schemaReader.GetProperties());
				// The schema may omit _id, so an ObjectId-typed _id entry is added after merging
				// when none exists.
				if (null == registry.FindByName("_id"))
				{
					BsonTypeStatistics stats = new BsonTypeStatistics(EscapePathSegment("_id", Options.PeriodsSeparator), true);
					stats.Histogram[7]++;
					registry.Histograms.Add(stats);
				}
			}
			ChunkList<ColumnDefinition> columns = BuildColumnsFromCollection(registry, CollectionName, database);

			// A collection that yields no entries still gets a single ObjectId _id column.
			if (0 == columns.Count())
			{
				BsonTypeStatistics stats = new BsonTypeStatistics(EscapePathSegment("_id", Options.PeriodsSeparator), true);
				{
					stats.Histogram[7]++;
					columns.Add(ColumnFactory.CreateFromEntry(0, CollectionName, database, collection, stats, Connection));
				}
			}

			ColumnDefinition[] result = columns.ToArray(typeof(ColumnDefinition));
			return result;
		}

		protected internal override ColumnDefinition[] ReadResultColumns(string database, object statement)
		{
			FindRequest request = (FindRequest)statement;
			DocumentList<Document> projection = request.GetProjection();
			QueryShape lcolDescriptor = request.GetTable();

			ISampleSource source;
			// Here RowScanDepth is checked before the server version. With -1, servers at 5.1 or
			// later use a CollectionCursor filtered by the projection and older ones use a
			// FindCommandRunner; any other depth uses a FindCommandCursor. Each of these receives
			// the projection.
			if (null != SampleSource)
				source = SampleSource;
			else if (Options.RowScanDepth == -1)
			{
				if (Connection.GetSettings().MinServerVersion.CompareTo(ServerVersion.Version5_1) >= 0)
				{
					source = new CollectionCursor(Connection, database, lcolDescriptor.GetName());
					((CollectionCursor)source).SetFilters(projection);
				}
				else
					source = new FindCommandRunner(Connection, database, lcolDescriptor.GetName(), projection);
			}
			else
				source = new FindCommandCursor(Connection, database, lcolDescriptor.GetName(), projection);

			BsonTypeRegistry registry = SampleDocuments(source, lcolDescriptor.GetName());
			ChunkList<ColumnDefinition> columns = this.BuildSqlColumns(CollectionName, database, projection, lcolDescriptor, registry);

			ColumnDefinition[] result = columns.ToArray(typeof(ColumnDefinition));
			return result;
		}

		/// <summary>
		/// Reads until the source reports no more documents. An exception from HasNextDocument is
		/// logged and ends sampling, while one from GetNextDocument propagates. Top-level arrays go
		/// straight to CollectTypedArray, and other fields go to CollectArrayColumns with
		/// FlattenObjects as the expansion flag.
		/// </summary>
		private BsonTypeRegistry SampleDocuments(ISampleSource source, string name)
		{
			BsonTypeRegistry registry = new BsonTypeRegistry(name);

			while (true)
			{
				bool hasNext = false;
				try
				{
					hasNext = source.HasNextDocument();
				}
				catch (System.Exception ex)
				{
					Connection.Log(StringHelper.GetMessage(ex), 0);
				}
				if (!hasNext)
					break;

				BsonNode document = source.GetNextDocument();
				for (int i = 0; i < document.ChildCount(); i++)
				{
					BsonNode child = document.GetChildAt(i);
					if (4 == child.Type)
					{
						CollectTypedArray(registry, child);
						continue;
					}

					CollectArrayColumns(registry, child, Options.FlattenObjects);
				}
			}
			return registry;
		}
	}
}
