/*
 * Runs a query and streams the returned documents as rows. Inputs are parsed first: the selector
 * becomes the query document (optionally with $readPreference), and fields becomes a projection.
 * Columns are then chosen in one of three ways: a single _document column when fields is empty,
 * the top-level names of the first sampling rows, or flattened paths when flattenobjects is set.
 * The column map is built before rows are written and grows while they are written. Each row is
 * sent with a clone of that map, and the paging tag is added to the last row as rows@next.
 */
namespace App.CertificateSelection
{
	internal class QueryOperation : ConnectionBase, ServiceOperation
	{
		public static object SyncRoot = new object();
		/// <summary>
		/// Execute also reads inputs not declared here, such as authdatabase, slaveok,
		/// flattenobjects, flattenarrays, sampling and strictmode.
		/// </summary>
		public string Describe()
		{
			string info = "<rsb:info desc='Executes a query against the database.'>" 
				+ "<input name='server' desc='The server address' required='true' default='127.0.0.1' />"
				+ "<input name='port' desc='The server port' default='27017' />"
				+ "<input name='timeout' desc='TBD.' default='30' />"
				+ "<input name='user' desc='The username for authentication' />"
				+ "<input name='password' desc='The password for authentication' />"
				+ "<input name='database' desc='The database name' required='true' />"
				+ "<input name='collection' desc='The collection name.' required='true' />"
				+ ConnectionBase.BuildSelectorXml("Query", "")
				+ "<input name='numbertoskip' desc='The number of records is skipped for the result set.' default='0' />"
				+ "<input name='numbertoreturn' desc='The maximum of records will be returned in the result set.' default='0' />"
				+ "<input name='fields' desc='The document limits the fields in the resultset.'  />"
				+ "<input name='rows@next' desc='A marker for the next set of rows for the query.' />"
				+ "<output name='*' desc='Output varies based upon the query.' /></rsb:info>";
			return info;
		}
		public void Execute(ExecutionContext context)
		{
			this.InitializeLogging(context);
			string database = context.GetInput("database");
			string authDatabase = context.GetInput("authdatabase");
			string catalog = context.GetInput("mongodbcatalog");
			string collection = context.GetInput("collection");
			string selector = context.GetInput("selector");
			string rowsNext = context.GetInput("rows@next");
			int numberToSkip = QueryOperation.GetIntOption(context, "numbertoskip", 0);
			int numberToReturn = QueryOperation.GetIntOption(context, "numbertoreturn", 0);
			bool slaveOk = MongoHelper.ToBool(context.GetInput("slaveok"), false);
			bool flattenObjects = MongoHelper.ToBool(context.GetInput("flattenobjects"), false);
			string fields = context.GetInput("fields");
			// Only rows with an index below this count can add new columns; fields first seen in
			// later rows are not output.
			int sampling = QueryOperation.GetIntOption(context, "sampling", 100);
			string readPreference = context.GetInput("readpreference");
			bool useJsonExtract = MongoHelper.ToBool(context.GetInput("usejsonextract"), false);
			bool strictMode = MongoHelper.ToBool(context.GetInput("strictmode"), true);
			string flattenArrays = context.GetInput("flattenarrays");
			int flattenArrayLimit = 0;
			ElementDictionary flattenArrayOptions = null;
			// Blank or missing text gives limit 0. Text that ToInt converts, such as "5", sets one
			// limit for every array. If ToInt throws, the text is parsed as per-path options
			// instead; the limit then stays 0, and FlattenDocument uses the options rather than
			// the limit.
			if (flattenArrays == null)
			{
				flattenArrayLimit = 0;
			}
			else
			{
				flattenArrays = flattenArrays.Trim();
				if (flattenArrays.Length == 0)
				{
					flattenArrayLimit = 0;
				}
				else
				{
					try
					{
						flattenArrayLimit = MongoHelper.ToInt(flattenArrays, 0);
					}
					catch (System.Exception)
					{
						flattenArrayOptions = QueryOperation.ParseFlattenArrayOptions(flattenArrays);
					}
				}
			}
			this.Log("operation: query");
			this.Log("database: " + database);
			this.Log("collection: " + collection);
			this.Log("selector: " + selector);
			this.Log("numberToSkip: " + numberToSkip);
			this.Log("numberToReturn: " + numberToReturn);
			this.Log("fields: " + fields);
			this.Log("sampling: " + sampling);
			this.FlushLog();
			BsonDocument query = null;
			BsonDocument projection = null;
			try
			{
				// An empty selector queries with BsonDocument.Empty. A read preference is
				// validated and appended to the query as $readPreference with a mode field.
				query = ConnectionBase.IsNullOrEmpty(selector) ? BsonDocument.Empty : BsonDocument.Parse(selector);
				if (!MongoHelper.IsNullOrEmpty(readPreference))
				{
					ConnectionBase.ValidateReadPreference(readPreference);
					BsonDocument mode = new BsonDocument();
					mode.AppendString("mode", readPreference);
					query.AppendDocument("$readPreference", mode);
				}
			}
			catch (OperationException ex)
			{
				this.ThrowError(ex, ErrorMessages.InvalidSelector);
			}
			bool documentOnly = false;
			// With no fields input, each row is the whole document as text in one column, and the
			// column-discovery pass is skipped.
			if (ConnectionBase.IsNullOrEmpty(fields))
			{
				documentOnly = true;
			}
			else
			{
				// "*" leaves the projection null, so all fields are fetched, but output is still
				// split into per-field columns.
				if (!fields.Equals("*"))
				{
					try
					{
						projection = BsonDocument.Parse(fields);
					}
					catch (OperationException ex)
					{
						this.ThrowError(ex, ErrorMessages.InvalidFields);
					}
				}
			}
			ServerSession session = this.GetOrCreateConnection(context);
			CommandRunner runner = new CommandRunner(session);
			QueryResult result = runner.Execute(database, authDatabase, catalog, collection, query, rowsNext, numberToSkip, numberToReturn, projection, slaveOk);
			// Maps each lowercased column name to its index. Indexes follow insertion order, so a
			// new column always goes at the end.
			ElementDictionary columns = new ElementDictionary();
			ResultList descriptors = new ResultList();
			OperationParams output = context.GetOutput();
			output.SetStreaming(true);
			// First pass, which finds columns only. Flattening is run over every row with no row
			// to fill, and sampling is applied inside AddFlattenedValue. Without flattening, rows
			// {A:1,b:2} and {a:3,c:4} give a→0, b→1 and c→2, because names differing only in case
			// share one column.
			if (!documentOnly)
			{
				for (int rowIndex = 0; rowIndex < result.Documents.Size(); rowIndex++)
				{
					if (flattenObjects)
					{
						BsonDocument document = result.Documents.Get(rowIndex);
						if (document != null)
						{
							this.FlattenDocument(document, rowIndex, sampling, columns, descriptors, null, "", flattenArrayLimit, flattenArrayOptions, useJsonExtract, strictMode);
						}
					}
					else
					{
						if (rowIndex < sampling)
						{
							BsonDocument document = result.Documents.Get(rowIndex);
							if (document != null)
							{
								for (int elementIndex = 0; elementIndex < document.Count(); elementIndex++)
								{
									BsonElement element = document.GetElementAt(elementIndex);
									if (element != null)
									{
										string name = element.GetName();
										if (name != null)
										{
											name = name.ToLower();
											if (!columns.ContainsKey(name))
											{
												string elementName = document.ElementNameAt(elementIndex);
												columns.Put(elementName.ToLower(), columns.GetCount());
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// Second pass: fills and writes one row per non-null document, placing each value at
			// its column index.
			for (int rowIndex = 0; rowIndex < result.Documents.Size(); rowIndex++)
			{
				ResultList row = new ResultList();
				row.EnsureSize(columns.GetCount());
				BsonDocument document = result.Documents.Get(rowIndex);
				if (document != null)
				{
					if (documentOnly)
					{
						// The _document column is added once, on the first written row; every row
						// after that reuses index 0.
						if (!columns.ContainsKey("_document"))
						{
							columns.Put("_document", 0);
							row.EnsureSize(columns.GetCount());
						}
						row.Set(0, document.ToString());
					}
					else
					{
						if (flattenObjects)
						{
							// Passing sampling -1 means rowIndex < sampling is never true, so this
							// pass only fills columns found in the first pass.
							this.FlattenDocument(document, rowIndex, -1, columns, descriptors, row, "", flattenArrayLimit, flattenArrayOptions, useJsonExtract, strictMode);
						}
						else
						{
							for (int elementIndex = 0; elementIndex < document.Count(); elementIndex++)
							{
								BsonElement element = document.GetElementAt(elementIndex);
								if (element != null)
								{
									string name = element.GetName();
									if (name != null)
									{
										name = name.ToLower();
										// Fields outside the sampled columns are dropped from the
										// row.
										if (columns.ContainsKey(name))
										{
											int columnIndex = (int)columns.Get(name);
											row.Set(columnIndex, QueryOperation.FormatBsonValue(element, strictMode));
										}
									}
								}
							}
						}
					}
					// Only the last row carries the paging tag. After the padding, Add appends it
					// at index nextIndex, matching the rows@next column added to the map just
					// before.
					if ((rowIndex == result.Documents.Size() - 1) && (result.Tag != null))
					{
						int nextIndex = columns.GetCount();
						columns.Put("rows@next", nextIndex);
						row.Add(result.Tag);
					}
					// The map can grow while rows are written, through _document or rows@next, so
					// each row gets its own clone of it.
					output.SetColumns((ElementDictionary)columns.Clone());
					output.SetValues(row);
					context.WriteRow();
				}
			}
		}
		/// <summary>
		/// Walks a document recursively, naming each value by its path joined with "_". Element
		/// type 3 is an embedded document and type 4 an array, and GetBsonType() == 4 means this
		/// document is itself an array.
		/// </summary>
		private void FlattenDocument(BsonDocument document, int rowIndex, int sampling, ElementDictionary columns, ResultList descriptors, ResultList row, string prefix, int arrayLimit, ElementDictionary arrayOptions, bool useJsonExtract, bool strictMode)
		{
			int count = document.Count();
			// Limits apply only when this document is an array. With per-path options, the path is
			// looked up: a listed limit below the length trims the array, -1 keeps it whole, and
			// an unlisted path keeps no elements. Otherwise arrayLimit works the same way, so its
			// default of 0 adds no element columns. A five-element tags array with limit 2 gives
			// tags_0 and tags_1, since array keys are indexes.
			if (document.GetBsonType() == 4)
			{
				if (arrayOptions != null)
				{
					if (arrayOptions.ContainsKey(prefix))
					{
						int limit = MongoHelper.ParseInt((string)arrayOptions.Get(prefix));
						if ((limit < document.Count()) && (limit != -1))
						{
							count = limit;
						}
					}
					else
					{
						count = 0;
					}
				}
				else
				{
					if ((arrayLimit < document.Count()) && (arrayLimit != -1))
					{
						count = arrayLimit;
					}
				}
			}
			for (int index = 0; index < count; index++)
			{
				BsonElement element = document.GetElementAt(index);
				if (element != null)
				{
					string name;
					if ((prefix != null) && (prefix.Length > 0))
					{
						name = prefix + "_" + element.GetName();
					}
					else
					{
						name = element.GetName();
					}
					int elementType = element.GetElementType();
					if (elementType == 3)
					{
						// With useJsonExtract, the embedded object also gets its own column; in
						// every case its fields are flattened, so address.city becomes
						// address_city.
						if (useJsonExtract)
						{
							this.AddFlattenedValue(rowIndex, sampling, columns, descriptors, row, element, name, elementType, strictMode);
						}
						this.FlattenDocument((BsonDocument)element.GetValue(), rowIndex, sampling, columns, descriptors, row, name, arrayLimit, arrayOptions, useJsonExtract, strictMode);
					}
					else
					{
						this.AddFlattenedValue(rowIndex, sampling, columns, descriptors, row, element, name, elementType, strictMode);
						// Array fields are kept as one value and also expanded into their elements,
						// up to the array limits, unless nested directly inside another array.
						if ((elementType == 4) && (document.GetBsonType() != 4))
						{
							this.FlattenDocument((BsonDocument)element.GetValue(), rowIndex, sampling, columns, descriptors, row, name, arrayLimit, arrayOptions, useJsonExtract, strictMode);
						}
					}
				}
			}
		}
		private void AddFlattenedValue(int rowIndex, int sampling, ElementDictionary columns, ResultList descriptors, ResultList row, BsonElement element, string name, int elementType, bool strictMode)
		{
			// Columns are keyed on the normalized lowercase path, while the descriptor keeps the
			// path as written.
			string key = MongoHelper.NormalizeName(name.ToLower(), true);
			// A column is created only for sampled rows. If a row is being filled, it is padded so
			// the new index exists.
			if (rowIndex < sampling)
			{
				if (!columns.ContainsKey(key))
				{
					int newIndex = columns.GetCount();
					columns.Put(key, newIndex);
					descriptors.Add(new ColumnDescriptor(false, name, elementType));
					if (row != null)
					{
						row.EnsureSize(newIndex + 1);
					}
				}
			}
			// During discovery the row is null, so only the column map changes. A value whose key
			// was never made a column is dropped.
			if (columns.ContainsKey(key))
			{
				int columnIndex = (int)columns.Get(key);
				if (row != null)
				{
					row.Set(columnIndex, QueryOperation.FormatBsonValue(element, strictMode));
				}
			}
		}
	}

	/// <summary>
	/// Records a column's flag, original name and BSON element type. The class has no accessors,
	/// and its one construction above always passes false.
	/// </summary>
	internal sealed class ColumnDescriptor
	{
		private bool flag;
		private string name;
		private int dataType;
		public ColumnDescriptor(bool flag, string name, int dataType)
		{
			this.flag = flag;
			this.name = name;
			this.dataType = dataType;
		}
	}
}
