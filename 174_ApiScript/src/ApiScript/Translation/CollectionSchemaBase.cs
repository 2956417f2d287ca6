/*
 * Derives column definitions for collections by collecting sampled BSON values into per-path type
 * histograms and then turning those counts into ColumnDefinition objects. Subclasses implement
 * ReadSampleColumns and ReadResultColumns. SampleSchemaGenerator feeds each sampled document's
 * fields through CollectArrayColumns, CollectTypedArray and CollectLeafColumn. These share one
 * BsonTypeRegistry and key every entry by the escaped path from BuildPath.
 * BuildColumnsFromCollection and BuildSqlColumns then pass each histogram to ColumnFactory, which
 * maps the resolved type code through BsonSqlLength, asks the parent session to describe that code
 * and fills the metadata strings from BsonTypeName.
 */
using System;

namespace ApiScript.Translation
{
	internal abstract class CollectionSchemaBase
	{
		protected internal readonly MongoConnection Connection;
		protected internal readonly ConnectionSettings Options;
		protected internal readonly string CollectionName;
		/// <summary>
		/// Holds per-field limits that CollectTypedArray looks up by array name. It is built once
		/// from the FlattenObjects and FlattenArrays settings.
		/// </summary>
		private readonly ReadPreferenceTags tags;
		/// <summary>
		/// When non-null, the sampling subclass reads documents from this source instead of opening
		/// its own. It is set through SetSampleSource.
		/// </summary>
		protected internal ISampleSource SampleSource;
		/// <summary>
		/// Formats a node to text so that the text's length can be measured. It is used only when
		/// ColumnSizeDetect is on, and callers read GetResult right after each FormatDocument.
		/// </summary>
		protected internal readonly ExtendedJsonFormatter StringLengths;
		public static string[] ResponseFields = new string[4] { "ok", "code", "errmsg", "cursor.id" };
		public static string[] FirstBatchPath = new string[1] { "cursor.firstBatch" };
		public static string[] NextBatchPath = new string[1] { "cursor.nextBatch" };
		public static string[] CountResultFields = new string[2] { "ok", "n" };
		protected internal static ChunkList<string> SpecialTypeNames;
		static CollectionSchemaBase() { SpecialTypeNames = new ChunkList<string>(); SpecialTypeNames.Add("NativeTableType"); SpecialTypeNames.Add("View"); }

		protected internal abstract ColumnDefinition[] ReadSampleColumns(string database, string collection);
		protected internal abstract ColumnDefinition[] ReadResultColumns(string database, object statement);

		protected internal CollectionSchemaBase(MongoConnection connection, string collectionName)
		{
			Connection = connection;
			Options = connection.GetSettings();
			CollectionName = collectionName;
			tags = new ReadPreferenceTags(this.Options.FlattenObjects, this.Options.FlattenArrays);
			StringLengths = new ExtendedJsonFormatter(this.Options.StrictMode, this.Options.SerializeDateTimeAsUnixTs, this.Options.DocumentMapper);
		}
		/// <summary>
		/// Returns an empty array here; the method is virtual so that a subclass can supply fields.
		/// </summary>
		protected internal virtual CollectionInfo[] GetFallbackFields(string dbName)
		{
			CollectionInfo[] fields = new CollectionInfo[0];
			return fields;
		}
		/// <summary>
		/// Delegates to a CollectionCatalog built for the connection's data model. The catalog
		/// receives CollectionName as its label and dbName through SetCollectionName before
		/// GetTables is called.
		/// </summary>
		public virtual CollectionInfo[] RunSchemaQuery(string dbName)
		{
			CollectionCatalog catalog = CollectionCatalog.Create(this.Options.DataModel);
			catalog.SetLabel(CollectionName);
			catalog.SetCollectionName(dbName);
			catalog.SetOwner(Connection);
			CollectionInfo[] tables = catalog.GetTables();
			return tables;
		}

		/// <summary>
		/// Runs listDatabases against the admin database and returns one DatabaseInfo per entry of
		/// the reply's databases array, reading only each entry's name. Any exception is logged and
		/// yields an empty array instead of propagating.
		/// </summary>
		internal DatabaseInfo[] ListDatabases()
		{
			try
			{
				CommandClient client = new CommandClient(Connection);
				BsonDocumentWriter response = client.SendCommand("listDatabases", new object[] { ProtocolConstants.AdminDatabase });
				// Only the first document of the reply is read.
				BsonNode document = response.GetDocument().Get(0);
				string[] paths = {"databases"};
				string[] names = paths;
				paths = new string[1] { "databases" };
				FieldPathNode root = FieldPathNode.ParsePaths(names, paths);
				paths = new string[1] { "name" };
				// Each row holds the requested fields in order, so row[0] is the name.
				ChunkList<object[]> rows = DocumentValueReader.QueryRows(document, root, paths);
				ArrayBuilder databases = new ArrayBuilder();
				for (int i = 0; i < rows.Count(); i++)
				{
					object[] row = rows.Get(i);
					// CollectionName is passed as the first argument for every database, and the
					// third argument is null.
					databases.Add(new DatabaseInfo(CollectionName, (string)(row[0]), null));
				}

				DatabaseInfo[] result = databases.ToArray();
				return result;
			}
			catch (System.Exception ex)
			{
				Connection.Log(StringHelper.GetMessage(ex), 0);
			}
			return new DatabaseInfo[0];
		}

		internal void SetSampleSource(ISampleSource source)
		{
			SampleSource = source;
		}

		internal ColumnInfo[] GetIndexes(string collection)
		{
			ColumnInfo[] indexes = new ColumnInfo[0];
			return indexes;
		}

		internal IndexInfo[] GetDocumentTypes(string database, string collection)
		{
			IndexInfo[] types = new IndexInfo[0];
			return types;
		}

		/// <summary>
		/// The prefix check is case-sensitive, and null returns false. Every name from BsonTypeName
		/// that carries this prefix is a BSON-specific type.
		/// </summary>
		public static bool IsBsonTyped(string value)
		{
			return value != null && value.StartsWith("bson:"); //case sensitive
		}

		/// <summary>
		/// Maps a BSON type code to the type name stored in column metadata. 131 and 132 are the
		/// codes CollectLeafColumn uses for binary subtypes 3 and 4, and any unlisted code gives
		/// bson:Undefined. SqlNameToBsonType reverses this for each listed code except 65535, which
		/// comes back as 2.
		/// </summary>
		protected internal static string BsonTypeName(int type)
		{
			switch (type)
			{
				case 1: return "double";
				case 2: return "string";
				case 3: return "bson:Document";
				case 4: return "bson:Array";
				case 5: return "VARBINARY";
				case 6: return "bson:Undefined";
				case 7: return "bson:ObjectId";
				case 8: return "boolean";
				case 9: return "datetime";
				case 10: return "bson:Null";
				case 11: return "bson:Regex";
				case 12: return "bson:DbPointer";
				case 13: return "bson:JSCode";
				case 14: return "bson:Symbol";
				case 15: return "bson:CodeWScope";
				case 16: return "integer";
				case 17: return "bson:Timestamp";
				case 18: return "long";
				case 19: return "decimal";
				case 127: return "bson:MaxKey";
				case 255: return "bson:MinKey";
				case 132: return "UUID";
				case 131: return "bson:LUUID";
				case 65535: return "string";
			}
			return "bson:Undefined";
		}

		/// <summary>
		/// Despite the name, ColumnFactory uses the result as the type code passed to the session's
		/// DescribeType. For example, a column resolved to 18 (long) is described as 12. Unlisted
		/// codes give 16, the same code used for strings and whenever type detection is disabled.
		/// </summary>
		protected internal static int BsonSqlLength(int bsonType)
		{
			switch (bsonType)
			{
				case 1: return 8;
				case 2: return 16;
				case 3: return 16;
				case 4: return 16;
				case 5: return 1;
				case 6: return 16;
				case 7: return 16;
				case 8: return 3;
				case 9: return 6;
				case 10: return 16;
				case 11: return 16;
				case 12: return 16;
				case 13: return 16;
				case 14: return 16;
				case 15: return 16;
				case 16: return 11;
				case 17: return 6;
				case 18: return 12;
				case 19: return 7;
				case 127: return 16;
				case 255: return 16;
				case 131:
				case 132: return 9;
			}
			return 16;
		}

		/// <summary>
		/// A separate code mapping with its own targets. Codes not listed, including 2 and 4, give
		/// 2.
		/// </summary>
		protected internal static int BsonToSqlType(int nativeType)
		{
			switch (nativeType)
			{
				case 7: return 19;
				case 3: return 8;
				case 5:
				case 6:
				case 17: return 9;
				case 1: return 5;
				case 8:
				case 15: return 1;
				case 10:
				case 11:
				case 14: return 16;
				case 16: return 2;
				case 12: return 18;
			}
			return 2;
		}

		/// <summary>
		/// Accepts the names BsonTypeName produces plus aliases such as float, real, BIT, bigint
		/// and int64. datetime and TIMESTAMP both give 9, while bson:Timestamp gives 17. Any
		/// unrecognised name falls back to 2.
		/// </summary>
		protected internal static int SqlNameToBsonType(string typeName)
		{
			if (StringHelper.AreEqual("double", typeName) || StringHelper.AreEqual("float", typeName) || StringHelper.AreEqual("real", typeName))
			{
				return 1;
			}
			else if (StringHelper.AreEqual("decimal", typeName))
			{
				return 19;
			}
			else if (StringHelper.AreEqual("string", typeName))
			{
				return 2;
			}
			else if (StringHelper.AreEqual("bson:Document", typeName))
			{
				return 3;
			}
			else if (StringHelper.AreEqual("bson:Array", typeName))
			{
				return 4;
			}
			else if (StringHelper.AreEqual("VARBINARY", typeName))
			{
				return 5;
			}
			else if (StringHelper.AreEqual("bson:ObjectId", typeName))
			{
				return 7;
			}
			else if (StringHelper.AreEqual("boolean", typeName) || StringHelper.AreEqual("BIT", typeName))
			{
				return 8;
			}
			else if (StringHelper.AreEqual("datetime", typeName)) 
			{
				return 9;
			}
			else if (StringHelper.AreEqual("TIMESTAMP", typeName))
			{
				return 9;
			}
			else if (StringHelper.AreEqual("bson:Null", typeName))
			{
				return 10;
			}
			else if (StringHelper.AreEqual("bson:Regex", typeName))
			{
				return 11;
			}
			else if (StringHelper.AreEqual("bson:DbPointer", typeName))
			{
				return 12;
			}
			else if (StringHelper.AreEqual("bson:JSCode", typeName))
			{
				return 13;
			}
			else if (StringHelper.AreEqual("bson:Symbol", typeName))
			{
				return 14;
			}
			else if (StringHelper.AreEqual("bson:CodeWScope", typeName))
			{
				return 15;
			}
			else if (StringHelper.AreEqual("int", typeName) || StringHelper.AreEqual("integer", typeName))
			{
				return 16;
			}
			else if (StringHelper.AreEqual("bson:Timestamp", typeName))
			{
				return 17;
			}
			else if (StringHelper.AreEqual("long", typeName) || StringHelper.AreEqual("bigint", typeName) || StringHelper.AreEqual("int64", typeName))
			{
				return 18;
			}
			else if (StringHelper.AreEqual("bson:MinKey", typeName))
			{
				return 255;
			}
			else if (StringHelper.AreEqual("bson:MaxKey", typeName))
			{
				return 127;
			}
			else if (StringHelper.AreEqual("bson:Undefined", typeName))
			{
				return 6;
			}
			else if (StringHelper.AreEqual("UUID", typeName))
			{
				return 132;
			}
			else if (StringHelper.AreEqual("bson:LUUID", typeName))
			{
				return 131;
			}
			return 2;
		}

		/// <summary>
		/// Recognises the form {$binary: &lt;string&gt;, $type: &lt;string&gt;} by its first two
		/// children, both string-typed. Further children after them are allowed, and names are
		/// compared case-sensitively.
		/// </summary>
		public static bool IsBinaryWrapper(BsonNode token)
		{
			if (token.ChildCount() >= 2 &&
				token.GetChildAt(0).Name.Equals("$binary") && token.GetChildAt(0).Type == 2 &&
				token.GetChildAt(1).Name.Equals("$type") && token.GetChildAt(1).Type == 2)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Recognises the form whose only child is $binary, which in turn holds exactly base64 then
		/// subType, in that order.
		/// </summary>
		public static bool IsBinaryDocument(BsonNode token)
		{
			if (1 == token.ChildCount() &&
				StringHelper.AreEqual("$binary", token.GetChildAt(0).Name) &&
				2 == token.GetChildAt(0).ChildCount() &&
				StringHelper.AreEqual("base64", token.GetChildAt(0).GetChildAt(0).Name) &&
				StringHelper.AreEqual("subType", token.GetChildAt(0).GetChildAt(1).Name))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// An embedded document (type 3) is expanded into its fields only when isInArray is true
		/// and it is not a $binary/$type wrapper, and its own path still gets a type-3 count.
		/// Arrays go to CollectTypedArray. Every other node, including a document that is not
		/// expanded, is recorded as a leaf.
		/// </summary>
		protected internal virtual void CollectArrayColumns(BsonTypeRegistry schemaList, BsonNode token, bool isInArray)
		{
			if (3 == token.Type)
			{
				if (!IsBinaryWrapper(token) && isInArray)
				{
					string path = GetFieldPath(token, Options);

					BsonTypeStatistics stats = schemaList.FindByName(path);
					if (null == stats)
					{
						stats = new BsonTypeStatistics(path, false);
						schemaList.Histograms.Add(stats);
					}
					stats.Histogram[3]++;

					for (int i = 0; i < token.ChildCount(); i++)
						CollectArrayColumns(schemaList, token.GetChildAt(i), isInArray);
					return;
				}
			}
			else if (4 == token.Type)
			{
				CollectTypedArray(schemaList, token);
				return;
			}
			CollectLeafColumn(schemaList, token);
		}
		/// <summary>
		/// Records one observation of a scalar or unexpanded node under its field path, creating
		/// the entry on first sight. Only an entry whose node is named _id gets the flag that later
		/// makes the column case-sensitive.
		/// </summary>
		protected internal void CollectLeafColumn(BsonTypeRegistry schemaList, BsonNode token)
		{
			string path = GetFieldPath(token, Options);

			BsonTypeStatistics stats = schemaList.FindByName(path);
			if (null == stats)
			{
				stats = new BsonTypeStatistics(path, "_id".Equals(token.Name));
				schemaList.Histograms.Add(stats);
			}

			// Binary subtypes 4 and 3 are counted under the separate codes 132 and 131, so they
			// map to UUID and bson:LUUID rather than VARBINARY.
			if (5 == token.Type && (4 == token.Subtype || 3 == token.Subtype))
			{
				if (4 == token.Subtype)
					stats.Histogram[132 /*UUID*/]++;
				else
					stats.Histogram[131 /*LUUID*/]++;
			}
			else
			{
				// A $binary/$type wrapper is counted in Scores[5] instead of the histogram, and
				// CreateFromEntry later checks that score to force a VARBINARY column. The & 0xFF
				// keeps the histogram index within 0–255, so a type code of -1 lands at 255.
				if (IsBinaryWrapper(token))
					stats.Scores[5]++;
				else
					stats.Histogram[token.Type & 0xFF]++;
			}

			// With ColumnSizeDetect on, Count keeps the longest formatted text seen for this path.
			// For example, values formatting to 3 and 12 characters leave 12, and CreateFromEntry
			// uses that as the size of code-16 columns.
			if (Options.ColumnSizeDetect)
			{
				StringLengths.FormatDocument(token);
				string text = (string)StringLengths.GetResult();
				stats.Count = System.Math.Max(stats.Count, text.Length);
			}
		}

		/// <summary>
		/// An array is expanded element by element only when a tag exists for its name with a
		/// non-zero value; a value of -1 also needs a non-empty array. Otherwise the whole array is
		/// counted once as type 4 under its own path. A positive value caps the elements read: 2 on
		/// a five-element array reads indexes 0 and 1, while -1 reads all.
		/// </summary>
		protected internal virtual void CollectTypedArray(BsonTypeRegistry schemaList, BsonNode token)
		{
			if (4 != token.Type)
				return;

			ReadPreferenceTag tag = tags.FindTag(token.Name);
			if (null != tag && (0 != tag.Value && (-1 != tag.Value || 0 != token.ChildCount())))
			{
				for (int i = 0; i < token.ChildCount(); i++)
				{
					if (-1 != tag.Value && i >= tag.Value)
						break;
					BsonNode element = token.GetChildAt(i);
					if (3 == element.Type)
					{
						// Document elements go through CollectArrayColumns with FlattenObjects as
						// the flag, so they are expanded only when that option is on.
						CollectArrayColumns(schemaList, element, Options.FlattenObjects);
						continue;
					}

					// GetFieldPath keeps the names of array elements, so each element gets its own
					// path entry instead of sharing the array's.
					string elementPath = GetFieldPath(element, Options);

					BsonTypeStatistics stats = schemaList.FindByName(elementPath);
					if (null == stats)
					{
						stats = new BsonTypeStatistics(elementPath, false);
						schemaList.Histograms.Add(stats);
					}
					stats.Histogram[element.Type & 0xFF]++;

					if (Options.ColumnSizeDetect)
					{
						StringLengths.FormatDocument(element);
						string text = (string)StringLengths.GetResult();
						stats.Count = System.Math.Max(stats.Count, text.Length);
					}
				}
			}
			else
			{
				string path = GetFieldPath(token, Options);

				BsonTypeStatistics stats = schemaList.FindByName(path);
				if (null == stats)
				{
					stats = new BsonTypeStatistics(path, false);
					schemaList.Histograms.Add(stats);
				}
				stats.Histogram[token.Type & 0xFF]++;

				if (Options.ColumnSizeDetect)
				{
					StringLengths.FormatDocument(token);
					string text = (string)StringLengths.GetResult();
					stats.Count = System.Math.Max(stats.Count, text.Length);
				}
			}
		}

		/// <summary>
		/// Walks up the Parent links until a node has no name, collecting names leaf-first, then
		/// escapes each name and joins them root-first with PeriodsSeparator. With matchLabel true,
		/// nodes whose parent is an array are left out. With separator '.', a field b.c inside
		/// field a gives a.b\.c.
		/// </summary>
		protected internal string BuildPath(BsonNode token, bool matchLabel, ConnectionSettings options)
		{
			PathBuilder builder = new PathBuilder();

			ChunkList<string> list = new ChunkList<string>();

			BsonNode child = token;
			while (null != child && null != child.Name)
			{
				if (!matchLabel || null == child.Parent || (child.Parent != null && 4 != child.Parent.Type))
				{
					list.Add(child.Name);
				}

				child = child.Parent;
			}

			// Iterating backwards turns the leaf-first list into root-first order.
			for (int i = list.Count() - 1; i >= 0; i--)
			{
				if (builder.Length() > 0)
					builder.Append(options.PeriodsSeparator);
				string prop = EscapePathSegment(list.Get(i), options.PeriodsSeparator);
				builder.Append(prop);
			}

			string path = builder.ToString();
			return path;
		}
		/// <summary>
		/// Virtual so that a subclass can change how fields are keyed. The base version keeps array
		/// element names in the path.
		/// </summary>
		protected internal virtual string GetFieldPath(BsonNode token, ConnectionSettings options)
		{
			string path = BuildPath(token, false, options);
			return path;
		}

		/// <summary>
		/// Prefixes each backslash and each occurrence of the delimiter's first character with a
		/// backslash, so joined segments can be split apart again; a.b with delimiter '.' becomes
		/// a\.b. Null or empty values come back unchanged. The delimiter must be non-empty because
		/// its first character is read.
		/// </summary>
		public static string EscapePathSegment(string value, string delimiter)
		{
			if (StringHelper.IsNullOrEmpty(value)) return value;

			char ch = delimiter[0];
			PathBuilder builder = new PathBuilder();
			for (int i = 0; i < value.Length; i++)
			{
				char ch1 = value[i];
				if ('\\' == ch1)
					builder.Append('\\');
				else if (ch1 == ch)
					builder.Append('\\');
				builder.Append(ch1);
			}
			return builder.ToString();
		}

		#region - Meta Column -
		/// <summary>
		/// Builds one column per projected item, in projection order. Group expressions are looked
		/// up by alias and other items by name. An item with no sampled entry gets a fresh entry
		/// holding one string count, so it is still described.
		/// </summary>
		protected internal ChunkList<ColumnDefinition> BuildSqlColumns(string databaseName, string tableName, DocumentList<Document> projection, QueryShape oldColumn, BsonTypeRegistry schemaList)
		{
			ChunkList<ColumnDefinition> columns = new ChunkList<ColumnDefinition>();

			for (int i = 0; i < projection.Count(); i++)
			{
				Document d = projection.Get(i);
				string key = d.GetAlias();
				BsonTypeStatistics stats;
				if (d is GroupExpression)
					stats = schemaList.FindByName(key);
				else
					stats = schemaList.FindByName(d.GetName());
				if (null == stats)
				{
					stats = new BsonTypeStatistics(d.GetName(), false);
					stats.Histogram[2]++;
				}
				columns.Add(ColumnFactory.CreateFromValue(i, databaseName, tableName, d, oldColumn, stats, Connection));
			}

			return columns;
		}
		/// <summary>
		/// Builds one column per registry entry, in the order the entries were added, passing the
		/// registry's name as the table argument.
		/// </summary>
		protected internal ChunkList<ColumnDefinition> BuildColumnsFromCollection(BsonTypeRegistry schemaList, string databaseName, string tableName)
		{
			ChunkList<ColumnDefinition> columns = new ChunkList<ColumnDefinition>();

			for (int i = 0; i < schemaList.Histograms.Count(); i++)
			{
				BsonTypeStatistics stats = schemaList.Histograms.Get(i);
				columns.Add(ColumnFactory.CreateFromEntry(i, databaseName, tableName, schemaList.Name, stats, Connection));
			}

			return columns;
		}
		#endregion

		/// <summary>
		/// Creates ColumnDefinition objects from sampled statistics, from a projected value, from
		/// an existing column or for a group expression. Three of the four methods get type details
		/// from the parent DataSession's session, or from a NullSession when the parent is not a
		/// DataSession.
		/// </summary>
		internal static class ColumnFactory
		{
			/// <summary>
			/// With type detection disabled, every column is described as code 16; otherwise the
			/// resolved type goes through BsonSqlLength. Failures from DescribeType are rethrown as
			/// SystemException, with the original exception kept as the inner one.
			/// </summary>
			public static ColumnDefinition CreateFromEntry(int ordinal, string databaseName, string tableName, string table, BsonTypeStatistics column, MongoConnection connection)
			{
				int columnType = (connection.GetSettings().TypeDetector.IsDisabled() ? 16 : CollectionSchemaBase.BsonSqlLength(column.Resolve()));

				Session session = null;
				if (connection.GetParentConnection() is DataSession)
				{
					session = ((DataSession)connection.GetParentConnection()).GetSession();
				}
				else
				{
					session = new NullSession(null);
				}

				BatchState typeInfo = null;
				try
				{
					typeInfo = session.DescribeType(columnType, -1, -1, -1);
				}
				catch (System.Exception e)
				{
					throw new System.SystemException(StringHelper.GetMessage(e), e);
				}
				int columnSize = typeInfo.ColumnSize;
				// Only code-16 columns take the measured maximum length, and only with
				// ColumnSizeDetect on. A longest value of 40 characters gives size 40 instead of
				// the described size.
				if (16 == columnType && connection.GetSettings().ColumnSizeDetect)
					columnSize = column.Count;
				int decimalDigits = typeInfo.DecimalDigits;
				int radix = typeInfo.Radix;

				// IsFlag, which is set for _id entries, marks the column case-sensitive, and the
				// case-insensitive flag is its negation. Every column is reported as non-nullable.
				bool lColumnCaseSensitive = (column.IsFlag);
				bool isCaseInsensitive = (lColumnCaseSensitive ? false : true);

				bool nullable = false;

				DocumentBuilder lStringDictionary = new DocumentBuilder();
				int nativeType = column.Resolve();
				// SystemDataType reports string when type detection is disabled, while
				// __SOURCE_BSON_TYPE_NAME always records the resolved BSON type.
				if (connection.GetSettings().TypeDetector.IsDisabled())
				{
					lStringDictionary.Set("SystemDataType", CollectionSchemaBase.BsonTypeName(2));
				}
				else
				{
					lStringDictionary.Set("SystemDataType", CollectionSchemaBase.BsonTypeName(nativeType));
				}
				lStringDictionary.Set("__SOURCE_BSON_TYPE_NAME", CollectionSchemaBase.BsonTypeName(nativeType));
				// Any $binary/$type wrapper seen for this path turns the column into VARBINARY
				// (code 1) and records the path to its $binary value. Size, digits and radix were
				// already taken above for the resolved type.
				if (column.Scores[5] > 0)
				{
					columnType = CollectionSchemaBase.BsonSqlLength(5);
					if (connection.GetSettings().TypeDetector.IsDisabled())
					{
						lStringDictionary.Set("SystemDataType", CollectionSchemaBase.BsonTypeName(2));
					}
					else
					{
						lStringDictionary.Set("SystemDataType", CollectionSchemaBase.BsonTypeName(5));
					}
					lStringDictionary.Set("__SOURCE_BSON_TYPE_NAME", CollectionSchemaBase.BsonTypeName(5));
					lStringDictionary.Set("other:bsonpath", column.Key + ".$binary");
				}
				// The column is reported as auto-increment only when it is document-typed and
				// FlattenObjects is on.
				bool isAutoIncrement = (3 == column.Resolve() && connection.GetSettings().FlattenObjects ? true : false);

				ColumnDefinition lColumnDescriptor = new ColumnDefinition(ordinal, databaseName, tableName, table, column.Key, columnType,
					columnSize, decimalDigits, radix,
					false, false, isAutoIncrement, isCaseInsensitive, nullable, lColumnCaseSensitive, false,
					column.Label, null, lStringDictionary);
				return lColumnDescriptor;
			}

			/// <summary>
			/// Unlike CreateFromEntry, this looks up the type through DescribeNativeType, passing
			/// the referenced column's size as text (null when no column is referenced). No
			/// measured length is applied.
			/// </summary>
			public static ColumnDefinition CreateFromValue(int ordinal, string databaseName, string tableName, Document proj, QueryShape oldColumn, BsonTypeStatistics column, MongoConnection connection)
			{
				int bsonType = column.Resolve();
				int columnType = (connection.GetSettings().TypeDetector.IsDisabled() ? 16 : CollectionSchemaBase.BsonSqlLength(bsonType));

				string nativeType = (null != proj.GetReference() && null != proj.GetReference().GetColumn()) ? "" + proj.GetReference().GetColumn().GetColumnSize() : null;
				Session session = null;
				if (connection.GetParentConnection() is DataSession)
				{
					session = ((DataSession)connection.GetParentConnection()).GetSession();
				}
				else
				{
					session = new NullSession(null);
				}

				BatchState typeInfo = null;
				try
				{
					typeInfo = session.DescribeNativeType(columnType, nativeType, -1, -1);
				}
				catch (System.Exception e)
				{
					throw new System.SystemException(StringHelper.GetMessage(e), e);
				}
				int columnSize = typeInfo.ColumnSize;
				int decimalDigits = typeInfo.DecimalDigits;
				int radix = typeInfo.Radix;

				bool lColumnCaseSensitive = (column.IsFlag);
				bool isCaseInsensitive = (lColumnCaseSensitive ? false : true);

				bool nullable = false;

				QueryShape lcolDescriptor = proj.GetTable();
				DocumentBuilder lStringDictionary = new DocumentBuilder();
				if (connection.GetSettings().TypeDetector.IsDisabled())
				{
					lStringDictionary.Set("SystemDataType", CollectionSchemaBase.BsonTypeName(2));
				}
				else
				{
					lStringDictionary.Set("SystemDataType", CollectionSchemaBase.BsonTypeName(column.Resolve()));
				}
				lStringDictionary.Set("__SOURCE_BSON_TYPE_NAME", CollectionSchemaBase.BsonTypeName(column.Resolve()));
				// The projection's own table descriptor wins, and oldColumn is used only when the
				// projection has none.
				if (null == lcolDescriptor)
					lcolDescriptor = oldColumn;
				// The numeric codes for long, integer, double and decimal are marked as signed in
				// the metadata.
				if (18 == bsonType || 16 == bsonType || 1 == bsonType || 19 == bsonType)
					lStringDictionary.Set("IsUnsigned", "false");
				ColumnDefinition lColumnDescriptor = new ColumnDefinition2(ordinal, databaseName, tableName, lcolDescriptor.GetName(), lcolDescriptor.GetAlias(), column.Key,
					proj.GetAlias(), columnType, 0, columnSize, decimalDigits, radix,
					false, false, false, isCaseInsensitive, nullable, lColumnCaseSensitive, false, (string)null, null,
					ColumnMetaFactory.Create(null, lStringDictionary));
				return lColumnDescriptor;
			}

			/// <summary>
			/// Copies every attribute of an existing column but takes the name and alias from the
			/// projection and the table from its descriptor or oldColumn. No session is consulted,
			/// and no metadata is attached.
			/// </summary>
			public static ColumnDefinition CreateFromExisting(int ordinal, string databaseName, string tableName, Document proj, QueryShape oldColumn, ColumnDefinition oldC)
			{
				QueryShape lcolDescriptor = proj.GetTable();

				if (null == lcolDescriptor)
					lcolDescriptor = oldColumn;

				ColumnDefinition lColumnDescriptor = new ColumnDefinition2(ordinal, databaseName, tableName, lcolDescriptor.GetName(), lcolDescriptor.GetAlias(), proj.GetName(),
					proj.GetAlias(), oldC.GetDataType(), 0, oldC.GetColumnSize(), oldC.GetDecimalDigits(), oldC.GetRadix(), oldC.IsKey(), oldC.IsReadOnly(),
					oldC.IsAutoIncrement(), oldC.IsCaseInsensitive(), oldC.IsNullable(), oldC.IsCaseSensitive(), oldC.IsHidden(), oldC.GetLabel(), oldC.GetDefaultValue(), null);
				return lColumnDescriptor;
			}

			/// <summary>
			/// Group expressions always become case-insensitive, non-nullable code-16 columns
			/// without database or table names, sized by the session's description of code 16.
			/// </summary>
			public static ColumnDefinition CreateFromArrayItem(int ordinal, GroupExpression property, DatabaseSession connection)
			{
				Session session = null;
				if (connection is DataSession)
				{
					session = ((DataSession)connection).GetSession();
				}
				else
				{
					session = new NullSession(null);
				}

				BatchState typeInfo = session.DescribeType(16, -1, -1, -1);

				ColumnDefinition lColumnDescriptor = new ColumnDefinition2(ordinal, null, null, null, null, property.GetName(),
					property.GetAlias(), 16, 0, typeInfo.ColumnSize, typeInfo.DecimalDigits, typeInfo.Radix,
					false, false, false, true, false, false, false, null, null, null);
				return lColumnDescriptor;
			}
		}
	}
}
