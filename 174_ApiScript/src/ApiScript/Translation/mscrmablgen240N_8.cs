namespace ApiScript.Translation
{

	/// <summary>
	/// Reads the column definitions of a collection, either from the stored
	/// schema or from the columns of a query result.
	/// </summary>
	internal sealed class FieldProjector : CollectionSchemaBase
	{
		/// <summary>
		/// The session used to look up column information.
		/// </summary>
		private readonly DatabaseSession spec;

		/// <summary>
		/// 
		/// Constructor for building the column reader.
		/// 
		/// </summary>
		/// <param name="mongoSpec"> the specification for connecting to the MongoDB server. </param>
		/// <param name="connection"> the connection in use. </param>
		/// <param name="comando"> the collection name. </param>
		public FieldProjector(DatabaseSession mongoSpec, MongoConnection connection, string comando) : base(connection, comando)
		{
			// the specification to use to look up the columns.
			this.spec = mongoSpec;
		} // constructor

		/// <summary>
		/// 
		/// Helper method to get the column details of a table.
		/// 
		/// </summary>
		/// <param name="schema"> the schema to check for table information. </param>
		/// <param name="table"> the table being read. </param>
		/// <returns> the list of columns found. </returns>
		protected internal override ColumnDefinition[] ReadSampleColumns(string schema, string table)
		{
			// get the specification to use for execution.
			ColumnDefinition[] columns = spec.Sl(CollectionName, schema, table);

			return columns;
		} // getMongoFields

		/// <summary>
		/// 
		/// Helper method to get the column details of a query result.
		/// 
		/// </summary>
		/// <param name="schema"> the schema to check for table information. </param>
		/// <param name="info"> the query details. </param>
		/// <returns> the list of columns found. </returns>
		protected internal override ColumnDefinition[] ReadResultColumns(string schema, object info)
		{
			// The info object must be a FindRequest, and any other type throws an
			// InvalidCastException here.
			FindRequest mongoInfo = (FindRequest)info;
			DocumentList<Document> columns = mongoInfo.RW();
			QueryShape mongoDetails = mongoInfo.RF();
			Cursor mongoTableInfo = CursorFactory2.m(spec, CollectionName, schema, mongoDetails.G());
			// One definition is created per result column, in result order, so index k means the
			// same column in the result list and in the returned array.
			ColumnDefinition[] mongoFields = new ColumnDefinition[columns.j()];

			// turn off column adornment for mongodb
			Session adorner = null;
			// Only a DataSession supplies its own adorner; every other session falls back to a
			// NullSession, so there is always a session for the batch state below.
			if (spec is DataSession)
			{
				adorner = ((DataSession)spec).Oq();
			}
			else
			{
				adorner = new NullSession(null);
			}
			BatchState source = adorner.P(16, null, null, null);

			for (int k = 0; k < columns.j(); k++)
			{
				Document col = columns.c(k);
				ColumnDefinition colInfo = null;

				// A column that already carries type information uses it directly and is not
				// looked up by name in the collection.
				if (col.b() != null)
				{
					colInfo = col.b().X();
				}
				else
				{
					// Plain column references take their definition from the collection cursor by
					// name; any other expression has no schema entry.
					if (col is ColumnReference)
					{
						colInfo = mongoTableInfo.n(col.K());
					}
					else
					{
						// Computed values get a generic definition of type 16 built from the
						// column name and alias, using the batch state values; it is stored as is
						// and skips the shared conversion below.
						colInfo = new ColumnDefinition2(k, null, null, null, null, col.K(), col.n(), 16, 0, source.n, source.E, source.I, false, false, false, true, true, false, false, null, null, null);
						mongoFields[k] = colInfo;
						continue;
					}
				}
				// Definitions from the wrapper or the cursor pass through the shared converter so
				// the result carries the alias at position k.
				mongoFields[k] = SharedHelpers.ToColumnMetadata(k, colInfo, col.n());
			}
			return mongoFields;
		} // getMongoFields
	}

	/// <summary>
	/// 
	/// Base class used to build the body of a command for mongodb using a query to
	/// filter the rows.
	/// 
	/// </summary>
	internal class FindCommandBase : OperationBase
	{
		/// <summary>
		/// 
		/// List of SortKey elements that contain the columns to sort by.  An empty
		/// list indicates that no sorting is to be performed.
		/// 
		/// </summary>
		protected internal DocumentList<SortKey> orderBy = new DocumentList<SortKey>();

		/// <summary>
		/// 
		/// The filter applied after grouping.  A null value indicates that there
		/// is no such filter.
		/// 
		/// </summary>
		protected internal Expression2 filter;


		/// <summary>
		/// 
		/// List of the expressions the rows are grouped by.
		/// 
		/// </summary>
		protected internal DocumentList<Expression> grouping = new DocumentList<Expression>();

		/// <summary>
		/// 
		/// Constructor to initialize the internal structures.
		/// 
		/// </summary>
		/// <param name="command"> the session the command is executed in. </param>
		/// <param name="query"> the connection settings. </param>
		/// <param name="pathBuilder"> the path builder to use. </param>
		public FindCommandBase(DatabaseSession command, ConnectionSettings query, PathBuilder pathBuilder) : base(command, query, pathBuilder)
		{
		} // constructor

		protected internal override ChunkList<FieldPath> BuildPathSet(DocumentList<Document> fields)
		{
			ChunkList<FieldPath> fieldList;

			// check for the id and adjust the fields as needed.
			if (Context is ElementContainer && SharedHelpers.ContainsAnyName((ElementContainer)Context, SharedHelpers.IndexTypes))
			{
				fieldList = base.BuildPathSet(new DocumentList<Document>());
			}
			else
			{
				fieldList = base.BuildPathSet(fields);
			}

			return fieldList;
		} // getFieldList

		/// <summary>
		/// 
		/// Gets the binary encoding for the mongoDB BSON message.
		/// 
		/// </summary>
		/// <returns> the BSON encoded binary string. </returns>
		protected internal override byte[] GetRequestBytes()
		{
			// The request wraps the filter in $query and follows it with the read preference,
			// $orderby and the database, all in one document.
			BsonWriter bsonBuilder = new BsonWriter(this);

			bsonBuilder.BeginDocument();
			bsonBuilder.BeginSimpleElement("$query", 3);
			AppendFilter(bsonBuilder, (Expression)ReadPreference);
			bsonBuilder.EndElement();
			// add the read preference when one is configured.
			if (!StringHelper.JJ(Options.ReadPreference))
			{
				OperationBase.AppendReadPreference(bsonBuilder, Options.ReadPreference, Options.ReadPreferenceTags);
			}
			// $orderby is always written, as an empty document when the sort list is empty.
			bsonBuilder.BeginSimpleElement("$orderby", 3);
			WriteOrderBy(bsonBuilder, orderBy);
			bsonBuilder.EndElement();

			AppendDatabase(bsonBuilder);
			bsonBuilder.EndDocument();

			byte[] bytes = bsonBuilder.ToByteArray();

			return bytes;
		} // getByteMessage

		protected internal override byte[] GetResponseBytes()
		{
			// build the projection for the query
			BsonWriter bsonBuilder = new BsonWriter(null);

			bsonBuilder.BeginDocument();
			// The projection uses the selected columns after the id adjustment made in
			// BuildPathSet.
			ChunkList<FieldPath> fieldList = BuildPathSet(Batch);

			FilterTranslator.WriteSortKeys(bsonBuilder, fieldList);

			bsonBuilder.EndDocument();

			byte[] bytes = bsonBuilder.ToByteArray();

			return bytes;
		} // getByteProject

		/// <summary>
		/// 
		/// Updates the instance values based on the specified query details.
		/// 
		/// </summary>
		/// <param name="mongoInfo"> the origin of the data values. </param>
		protected internal override void ApplyContext(FindRequest mongoInfo)
		{
			// The base call runs first so Context is set before it is cast to QueryState; a
			// context of another type throws here.
			base.ApplyContext(mongoInfo);

			QueryState query = (QueryState)Context;
			SetOrderBy(query.pH());
			SetFilter(query.n());
			SetGrouping(query.pC());
			BatchIndex = query.t();
			Limit = query.o();
			IsComplete = query.r();
		} // setOptions

		/// <summary>
		/// 
		/// Helper method to sort the result set.
		/// 
		/// </summary>
		/// <param name="bsonBuilder"> where the command is being built. </param>
		/// <param name="orderBy"> list with the fields and directions to sort.    </param>
		protected internal virtual void WriteOrderBy(BsonWriter bsonBuilder, DocumentList<SortKey> orderBy)
		{
			ElementEnumerator<SortKey> sortIterator = orderBy.P();
			try
			{
				while (sortIterator.MoveNext())
				{
					SortKey element = sortIterator.Current;
					// The column name is split on the first character of PeriodsSeparator and
					// rejoined with dots, so a nested field reaches the server as a dotted path.
					bsonBuilder.BeginSimpleElement(FieldPathNode.BuildPath(FieldPathNode.ParseNodes(new string[] {element.A()}, new string[] {element.A()}, ",", Options.PeriodsSeparator[0]), "."), 16);
					if (element.w() == SortOrder.Ascending)
					{
						bsonBuilder.SetValue("1");
					}
					else
					{
						bsonBuilder.SetValue("-1");
					}
					bsonBuilder.EndElement();
				}
			}
			finally
			{
				// The enumerator is disposed even when writing a sort key throws.
				if (sortIterator != null)
				{
					((System.IDisposable)sortIterator).Dispose();
				}
			}
		} // addOrderBy

		private void SetGrouping(DocumentList<Expression> group)
		{
			grouping = group;
		}

		private void SetFilter(Expression2 function)
		{
			filter = function;
		}

		/// <summary>
		/// 
		/// Setter method for the order by list.
		/// 
		/// </summary>
		/// <param name="orderBy"> the list of columns to use when sorting. </param>
		private void SetOrderBy(DocumentList<SortKey> orderBy)
		{
			this.orderBy = orderBy;
		} // setOrderBy

	}

	/// <summary>
	/// 
	/// Class used for the count command of MongoDB.
	/// 
	/// </summary>
	internal sealed class CountCommand : OperationBase
	{
		public CountCommand(DatabaseSession mongoSpec, ConnectionSettings query) : base(mongoSpec, query, new PathBuilder())
		{
			// call to the super implementation.
		} // constructor

		protected internal override byte[] GetRequestBytes()
		{
			BsonWriter bsonBuilder = new BsonWriter(null);
			bsonBuilder.BeginDocument();

			bsonBuilder.BeginSimpleElement("count", 2);
			// The count command takes the collection name as its value.
			bsonBuilder.SetValue(Server.E());
			bsonBuilder.EndElement();

			bsonBuilder.BeginSimpleElement("query", 3);
			AppendFilter(bsonBuilder, (Expression)ReadPreference);
			bsonBuilder.EndElement();

			AppendDatabase(bsonBuilder);
			bsonBuilder.EndDocument();

			byte[] bytes = bsonBuilder.ToByteArray();

			return bytes;
		}
	}

	/// <summary>
	/// 
	/// Class used for Distinct command operations for MongoDB.
	/// 
	/// </summary>
	internal sealed class ProjectedFindCommand : FindCommandBase
	{
		/// <summary>
		/// The query information (table and filter fields).
		/// </summary>
		private readonly TableReference _distinctInfo;

		public ProjectedFindCommand(DatabaseSession spec, ConnectionSettings query, TableReference distinctInfo) : base(spec, query, new PathBuilder())
		{
			// set the distinct field information.
			_distinctInfo = distinctInfo;
		}

		protected internal override ChunkList<FieldPath> BuildPathSet(DocumentList<Document> fields)
		{
			// change the query fields to change select distinct x to the group by stage in
			// an aggregate command.
			DocumentList<Document> tFields = new DocumentList<Document>();
			// The distinct field is always the first entry, so the projection and grouping start
			// from it.
			ColumnReference newColumn = new ColumnReference(_distinctInfo.GetCollectionName());
			tFields.Add(newColumn);

			// When the Server.nI check fails, only the distinct field is projected; otherwise
			// qualifying fields follow it.
			if (!Server.nI())
			{
				return base.BuildPathSet(tFields);
			}

			for (int i = 0; i < fields.j(); i++)
			{
				Document field = fields.c(i);

				bool found = false;

				// A field is kept only when it carries a table reference and fails the SY
				// comparison against Server.G().
				if (field.RN() != null && !StringHelper.SY(Server.G(), field.E()))
				{
					found = true;
				}

				if (found)
				{
					tFields.Add(field);
				}
			}

			return base.BuildPathSet(tFields);
		} // getFieldList

		/// <summary>
		/// 
		/// Method used to add the where criteria for this query.  Handles the resulting of
		/// complex expressions and functional operations for BSON as needed.
		/// 
		/// </summary>
		/// <param name="bsonBuilder"> where the where criteria is being built for MongoDB. </param>
		/// <param name="item"> the item being processed for the where criteria. </param>
		protected internal override void AppendQuery(BsonWriter bsonBuilder, BinaryExpression item)
		{
			// check for the special _id processing of the distinct query as it is
			// sent to mongodb as a structure not a sql expression.
			Expression leftItem = item.U();
			Expression rightItem = item.j();

			// Only column references on the left side need rewriting; any other expression keeps
			// the default handling.
			if (!(leftItem is Document))
			{
				// the item is not a column, send the default handling
				base.AppendQuery(bsonBuilder, item);
				return;
			}

			Document leftColumn = (Document)leftItem;

			// Columns without a table reference are top-level fields, and only P_id is renamed to
			// _id.
			if (leftColumn.RN() == null)
			{
				if (StringHelper.SY("P_id", leftColumn.K()))
				{
					ColumnReference newLeftColumn = new ColumnReference("_id");
					ValueWrapper mongoInfo = null;

					// A failed schema lookup leaves mongoInfo null, so the column is still sent as
					// _id but without type information.
					try
					{
						string idTable = SharedHelpers.ResolveName(Server, Options);
						Cursor tableInfo = CursorFactory2.m(Cluster, null, idTable, Server.E());
						ColumnDefinition idInfo = tableInfo.n("P_id");

						mongoInfo = new ValueWrapper(idInfo);
					}
					catch (System.Exception)
					{
						// no information for the field, so there is nothing to set.
					}
					newLeftColumn.o(mongoInfo);

					base.AppendQuery(bsonBuilder, new BinaryExpression(newLeftColumn, item.t(), item.j()));
				}
				else
				{
					base.AppendQuery(bsonBuilder, item);
				}
				return;
			}

			// get the specification for the field.
			TableReference fieldInfo = TableReference.Find(leftColumn.RN(), Cluster);

			// A table reference that cannot be found falls back to the default handling.
			if (fieldInfo == null)
			{
				base.AppendQuery(bsonBuilder, item);
				return;
			}

			// generate the match with a dot in it for the array reference.
			bsonBuilder.BeginSimpleElement(fieldInfo.GetQualifiedName(), 3);

			// see if the _id was referenced and send the correct field name.
			if (StringHelper.SY("P_id", leftColumn.K()))
			{
				leftColumn = new ColumnReference("_id");
			}

			// get the array element type.
			int arrayType;
			// The element type comes from a literal right side; otherwise 16 is used.
			if (rightItem.RJ())
			{
				TypedValue rightElement = rightItem.Rq();
				arrayType = rightElement.n();
			}
			else
			{
				// assume a document or string element type.
				arrayType = 16;
			}

			// get the table name.
			string mongoTable;

			if (leftColumn.RN() != null)
			{
				mongoTable = SharedHelpers.ResolveName(leftColumn.RN(), Options);
			}
			else
			{
				mongoTable = SharedHelpers.ResolveName(Server, Options);
			}

			string field = leftColumn.RN() != null ? leftColumn.RN().E() : Server.P();

			int leftType;

			// A known column type is converted with BsonToSqlType; otherwise it is resolved from
			// the collection with arrayType as the hint.
			if (leftColumn.b() != null)
			{
				leftType = CollectionSchemaBase.BsonToSqlType(leftColumn.b().X().Q());
			}
			else
			{
				leftType = FilterTranslator.ResolveFieldType(Cluster, mongoTable, field, leftColumn.K(), arrayType);
			}

			// construct the match object on the document.
			bsonBuilder.BeginSimpleElement("$elemMatch", 3);

			FilterTranslator.WriteCondition(leftColumn.K(), item.t(), rightItem, leftType, bsonBuilder, Options);
			bsonBuilder.EndElement();

			bsonBuilder.EndElement();
		}
	}

	/// <summary>
	/// 
	/// Class used for the find command of MongoDB.
	/// 
	/// </summary>
	internal sealed class JsonFindCommand : OperationBase
	{
		/// <summary>
		/// 
		/// bson document that has table, query filter, and projection attributes for
		/// the find command.
		/// 
		/// </summary>
		private ParsedCommand dbobjFindDoc;
		private readonly ErrorHandler errorHandler;

		public JsonFindCommand(DatabaseSession spec, ConnectionSettings query, ErrorHandler log, ParsedCommand dbobjCommand) : base(spec, query, new PathBuilder())
		{
			// keep the handler used to report errors.
			errorHandler = log;

			// the document for the find command
			dbobjFindDoc = dbobjCommand;
		}

		/// <summary>
		/// 
		/// Gets the binary encoding for the mongoDB BSON message.
		/// 
		/// </summary>
		/// <returns> the BSON encoded binary string. </returns>
		protected internal override byte[] GetRequestBytes()
		{
			// Only a FindCommand produces a request; any other parsed command yields the empty
			// document.
			if (!(dbobjFindDoc is FindCommand))
			{
				return OperationBase.EmptyDocument; // a zero length array
			}

			// cast the command object to the find command type.
			FindCommand findCommand = (FindCommand)dbobjFindDoc;

			// add the query/filter for the find command
			BsonNode searchFilter = null;
			// A parse failure is logged when a handler is set and is then treated as no filter, so
			// the empty document is returned instead of an exception.
			try
			{
				searchFilter = BsonNode.ParseBsonText(findCommand.GetFilter());
			}
			catch (System.Exception ex)
			{
				if (errorHandler != null)
				{
					string msg = ErrorMessages.Format("Unable to parse the json input, {0}, {1}.", new object[]{findCommand.GetFilter(), StringHelper.sY(ex)});
					errorHandler.Log(msg, 0);
				}
			}

			if (searchFilter == null)
			{
				// there is no filter.
				return OperationBase.EmptyDocument; // a zero length array
			}

			BsonWriter bsonBuilder = new BsonWriter(null);
			bsonBuilder.BeginDocument();

			// Servers at or above Version5_1 get the find command with collection, filter and
			// database; older servers get the $query wrapper with no database element.
			if (Options.MinServerVersion.CompareTo(ServerVersion.Version5_1) >= 0)
			{
				// add the command and collection
				bsonBuilder.BeginSimpleElement("find", 2);
				// The first entry of the field list is used as the collection name.
				bsonBuilder.SetValue(findCommand.GetFields().xp(0));
				bsonBuilder.EndElement();

				bsonBuilder.BeginSimpleElement("filter", 3);

				DocumentBuilder2 findFilter = new DocumentBuilder2(bsonBuilder);
				findFilter.WriteDocument(searchFilter);

				bsonBuilder.EndElement();

				// complete the command with the database.
				AppendDatabase(bsonBuilder);
			}
			else
			{
				// older query style
				bsonBuilder.BeginSimpleElement("$query", 3);

				DocumentBuilder2 queryFilter = new DocumentBuilder2(bsonBuilder);
				queryFilter.WriteDocument(searchFilter);

				bsonBuilder.EndElement();
			}

			// add the read preference when one is configured.
			if (!StringHelper.JJ(Options.ReadPreference))
			{
				OperationBase.AppendReadPreference(bsonBuilder, Options.ReadPreference, Options.ReadPreferenceTags);
			}

			bsonBuilder.EndDocument();

			byte[] bytes = bsonBuilder.ToByteArray();

			return bytes;
		} // getByteMessage

		protected internal override byte[] GetResponseBytes()
		{
			if (!(dbobjFindDoc is FindCommand))
			{
				return OperationBase.EmptyDocument; // a zero length array
			}

			// cast the command object to the find command type.
			FindCommand findCommand = (FindCommand)dbobjFindDoc;

			// add the projection fields for the find command
			BsonNode projFields = null;
			try
			{
				// A parse failure leaves projFields null, and the empty document is returned.
				projFields = BsonNode.ParseBsonText(findCommand.GetProjection());
			}
			catch (System.Exception ex)
			{
				if (errorHandler != null)
				{
					string msg = ErrorMessages.Format("Unable to parse the json input, {0}, {1}.", new object[]{findCommand.GetFilter(), StringHelper.sY(ex)});
					errorHandler.Log(msg, 0);
				}
			}

			// build the projection for the query
			if (projFields != null)
			{
				// Without a writer, the builder holds its own output, which GetResult returns as a
				// byte array.
				DocumentBuilder2 projectFilter = new DocumentBuilder2();
				projectFilter.WriteDocument(projFields);
				return (byte[])projectFilter.GetResult();
			}

			return OperationBase.EmptyDocument; // a zero length array
		} // getByteProject
	}

	/// <summary>
	/// 
	/// Class implements the aggregate command for MongoDB.
	/// 
	/// </summary>
	internal sealed class AggregateCommand : FindCommandBase
	{
		/// <summary>
		/// Records the match stage being written: 2 for the where stage before grouping and 1 for
		/// the having stage after it; AppendQuery reads it.
		/// </summary>
		private int matchStage = 0;
		/// <summary>
		/// Picks the selected columns named exactly _id when the project stage is built.
		/// </summary>
		private readonly AggregateCommand.DocumentIdMatcher<Document> idMatcher = new AggregateCommand.DocumentIdMatcher<Document>("_id");

		public AggregateCommand(DatabaseSession command, ConnectionSettings query, PathBuilder pathBuilder) : base(command, query, pathBuilder)
		{
			// call to the super to initialize the internal structures.
		} // constructor

		protected internal override byte[] GetRequestBytes()
		{
			BsonWriter bsonBuilder = new BsonWriter(this);

			bsonBuilder.BeginDocument();
			// add the read preference when one is configured.
			if (!StringHelper.JJ(Options.ReadPreference))
			{
				// In both branches the pipeline is written before the read preference.
				WriteCommandBody(bsonBuilder);
				OperationBase.AppendReadPreference(bsonBuilder, Options.ReadPreference, Options.ReadPreferenceTags);
			}
			else
			{
				WriteCommandBody(bsonBuilder);
			}

			// end of the command constructor
			AppendDatabase(bsonBuilder);
			bsonBuilder.EndDocument();

			byte[] bytes = bsonBuilder.ToByteArray();

			return bytes;
		} // getByteMessage

		protected internal override void AppendQuery(BsonWriter bsonBuilder, BinaryExpression item)
		{
			Expression leftItem = item.U();

			if ((leftItem is Document))
			{
				// The where stage runs before $group, so columns keep their source field names.
				if (matchStage == 2)
				{
					// the where clause is matched before grouping, keep the column as it is.
					base.AppendQuery(bsonBuilder, item);
					return;
				}

				Document itemC = (Document)leftItem;

				// get the grouped column, or null if not found.
				Document k = FilterTranslator.FindMatchingRecord(Batch, itemC);
				if (k != null)
				{
					int i = Batch.IndexOf(k);
					ColumnReference newColumn = new ColumnReference("g" + i);

					ValueWrapper mongoInfo;
					// When the select column has no type, a definition is built from the right
					// side's value type with size 2000; this requires the right side to be a
					// value.
					if (k.b() != null)
					{
						// use the object originally defined
						mongoInfo = k.b();
					}
					else
					{
						// standard numeric type
						ColumnDefinition definition = new ColumnDefinition(k.K(), item.j().Rq().n(), 2000);
						mongoInfo = new ValueWrapper(definition);
					}

					newColumn.o(mongoInfo);
					base.AppendQuery(bsonBuilder, new BinaryExpression(newColumn, item.t(), item.j()));

					return;
				}
			}

			base.AppendQuery(bsonBuilder, item);

		} // addWhereClause

		/// <summary>
		/// 
		/// Helper method to sort the result set.
		/// 
		/// </summary>
		/// <param name="bsonBuilder"> where the command is being built. </param>
		/// <param name="orderBy"> list with the fields and directions to sort.    </param>
		protected internal override void WriteOrderBy(BsonWriter bsonBuilder, DocumentList<SortKey> orderBy)
		{
			ElementEnumerator<SortKey> sortIterator = orderBy.P();
			try
			{
				while (sortIterator.MoveNext())
				{
					SortKey element = sortIterator.Current;
					// Sort keys that match a select column sort on its group output gN; others
					// keep their own name. element.m() must be a Document or the cast throws.
					Document k = FilterTranslator.FindMatchingRecord(Batch, (Document)element.m());
					string field = element.A();
					if (k != null)
					{
						int i = Batch.IndexOf(k);
						field = "g" + i;
					}

					bsonBuilder.BeginSimpleElement(field, 16);
					if (element.w() == SortOrder.Ascending)
					{
						bsonBuilder.SetValue("1");
					}
					else
					{
						bsonBuilder.SetValue("-1");
					}
					bsonBuilder.EndElement();
				}
			}
			finally
			{
				if (sortIterator != null)
				{
					((System.IDisposable)sortIterator).Dispose();
				}
			}
		} // addOrderBy

		/// <summary>
		/// 
		/// Helper function to generate the method body of the aggregate operation.
		/// 
		/// </summary>
		/// <param name="bsonBuilder"> where the command is being built. </param>
		private void WriteCommandBody(BsonWriter bsonBuilder)
		{
			bsonBuilder.BeginSimpleElement("aggregate", 2);
			bsonBuilder.SetValue(Server.E());
			bsonBuilder.EndElement();

			bsonBuilder.BeginSimpleElement("pipeline", 4);
			WritePipeline(bsonBuilder);
			bsonBuilder.EndElement();

			// check for the minimum server support for respbatch.
			if (Options.MinServerVersion.CompareTo(ServerVersion.Version3_5) >= 0)
			{
				// generate the cursor specification to use true cursor support in the service.
				bsonBuilder.BeginSimpleElement("cursor", 3);
				bsonBuilder.EndElement();
			}
			AppendAllowDiskUse(bsonBuilder);
		} // getMessageBody

		/// <summary>
		/// 
		/// Builds the pipeline details in the object.
		/// 
		/// </summary>
		/// <param name="bsonBuilder"> where the command is being built. </param>
		private void WritePipeline(BsonWriter bsonBuilder)
		{
			// track the number of pipeline stages being created to use the correct sequence.
			int stageNo = -1;

			// The order is match (where), group, match (having), sort, project, skip, limit. The
			// where match has to come before $group because it still uses source field names.
			if (ReadPreference != null)
			{
				matchStage = 2;

				// this is the query or where clause.
				stageNo++;
				bsonBuilder.BeginSimpleElement(stageNo + "", 3);
				WriteMatchStage(bsonBuilder, ReadPreference);
				bsonBuilder.EndElement();
			}

			// The group keys are the select columns followed by the grouping expressions, so each
			// distinct combination forms one group.
			if (IsComplete)
			{
				// for distinct processing the projection stage follows the aggregate
				// group stage.	 do not add the columns unless it is not a count(field)
				// or count(distinct field) operation.
				stageNo++;

				DocumentList<Expression> whitelist = new DocumentList<Expression>();

				ElementEnumerator<Document> columnIterator = Batch.P();
				try
				{
					while (columnIterator.MoveNext())
					{
						whitelist.Add(columnIterator.Current);
					}
				}
				finally
				{
					if (columnIterator != null)
					{
						((System.IDisposable)columnIterator).Dispose();
					}
				}

				// the elements to return are appended to the group elements
				if (this.grouping != null)
				{
					ElementEnumerator<Expression> groupIterator = this.grouping.P();
					try
					{
						while (groupIterator.MoveNext())
						{
							whitelist.Add(groupIterator.Current);
						}
					}
					finally
					{
						if (groupIterator != null)
						{
							((System.IDisposable)groupIterator).Dispose();
						}
					}
				}

				bsonBuilder.BeginSimpleElement(stageNo + "", 3);
				WriteGroupStage(bsonBuilder, whitelist);
				bsonBuilder.EndElement();
			}
			else if (this.grouping != null)
			{
				// start checking.
				stageNo++;
				bsonBuilder.BeginSimpleElement(stageNo + "", 3);
				WriteGroupStage(bsonBuilder, this.grouping);
				bsonBuilder.EndElement();
			}

			if (filter != null)
			{
				// this is the aggregate or having clause.
				matchStage = 1;

				stageNo++;
				bsonBuilder.BeginSimpleElement(stageNo + "", 3);
				WriteMatchStage(bsonBuilder, this.filter);
				bsonBuilder.EndElement();
			}

			// Sort runs before project, so the sort keys refer to the group output names gN.
			if (base.orderBy != null && base.orderBy.j() > 0)
			{
				// this is the order by clause, or sort.
				stageNo++;
				bsonBuilder.BeginSimpleElement(stageNo + "", 3);
				WriteSortStage(bsonBuilder, base.orderBy);
				bsonBuilder.EndElement();
			}

			if (Batch != null && Batch.j() > 0)
			{
				// create the projection for the query.
				stageNo++;
				bsonBuilder.BeginSimpleElement(stageNo + "", 3);
				WriteProjectStage(bsonBuilder, Batch);
				bsonBuilder.EndElement();
			}

			// A value of -1 means the stage is left out.
			if (this.Limit != -1)
			{
				// this is the skip clause that will skip records.
				stageNo++;

				bsonBuilder.BeginSimpleElement(stageNo + "", 3);
				this.WriteSkipStage(bsonBuilder, this.Limit);
				bsonBuilder.EndElement();
			}

			if (this.BatchIndex != -1)
			{
				// this is the limit clause that will cut off records at the 'n'th record.
				stageNo++;

				bsonBuilder.BeginSimpleElement(stageNo + "", 3);
				this.WriteLimitStage(bsonBuilder, this.BatchIndex);
				bsonBuilder.EndElement();
			}
		} // getPipeline

		private void WriteMatchStage(BsonWriter bsonBuilder, Expression query)
		{
			bsonBuilder.BeginSimpleElement("$match", 3);
			AppendFilter(bsonBuilder, query);
			bsonBuilder.EndElement();
		}

		private void WriteProjectStage(BsonWriter bsonBuilder, DocumentList<Document> fields)
		{
			bsonBuilder.BeginSimpleElement("$project", 3);

			// filter out the _id field.	If there is no id field then use null.
			DocumentList<Document> fieldList = new DocumentList<Document>();

			// MongoDB returns an error if the $project field list is empty, so fill
			// it with at least _id.
			FieldMerger.kB<Document>(fields, fieldList, idMatcher);

			// When no _id column was selected, _id is written with a null value so the $project
			// document is never empty.
			if (fieldList.j() == 0)
			{
				FilterTranslator.WriteIdFilter(bsonBuilder, "_id", null);
			}
			// add the fields for grouped columns, or alias fields as are needed.
			for (int k = 0; k < fields.j(); k++)
			{
				Document col = fields.c(k);

				if (col is GroupExpression)
				{
					GroupExpression fieldFunction = (GroupExpression)col;
					Expression parameter = fieldFunction.K().c(0);

					// For count(distinct), the size of the array collected in gk is projected.
					if (StringHelper.SY("count_distinct", ((Document)fieldFunction).K()))
					{
						// for count(distinct()) process the field as a normal value
						// like max() or min() and there is a projection stage for distinct.
						FilterTranslator.WriteArraySize(bsonBuilder, col.n(), "$g" + k);
						continue;
					}

					// count of a column that is also a grouping key was already written as a $sum
					// of 1, so the column falls through to the plain projection.
					if (StringHelper.SY("count", ((Document)fieldFunction).K()) && !(parameter is WildcardExpression))
					{
						// the count(*) is converted to count(1) for all rows so don't
						// recalculate this column if it was part of the selected columns.
						bool skip = false;

						string leftEntityC = ((Document)parameter).K();

						ElementEnumerator<Expression> selectIterator = this.grouping.P();
						try
						{
							while (selectIterator.MoveNext())
							{
								Expression selectItem = selectIterator.Current;
								if (selectItem is ColumnReference)
								{
									ColumnReference alias = (ColumnReference)selectItem;

									if (StringHelper.SY(alias.K(), leftEntityC))
									{
										// count(*) is being used so skip it.
										skip = true;
										break;
									}
								}
							}
						}
						finally
						{
							if (selectIterator != null)
							{
								((System.IDisposable)selectIterator).Dispose();
							}
						}
						if (!skip)
						{
							FilterTranslator.WriteArraySizeFilter(bsonBuilder, false, col.n(), "$g" + k);
							continue;
						}
					}
				}

				// When col.j() holds, n() is used as the output name; otherwise the dotted name is
				// joined with underscores. For example, a.b becomes a_b.
				if (col.j())
				{
					FilterTranslator.WriteIdFilter(bsonBuilder, col.n(), "$g" + k);
				}
				else
				{
					FieldPathNode mongoParts = FieldPathNode.ParseNodes(new string[] {col.n()}, new string[] {col.K()}, ",", Options.PeriodsSeparator[0]);

					FilterTranslator.WriteIdFilter(bsonBuilder, FieldPathNode.BuildPath(mongoParts, "_"), "$g" + k);
				}
			}

			bsonBuilder.EndElement();
		} // projectFields

		private void WriteGroupStage(BsonWriter bsonBuilder, DocumentList<Expression> fields)
		{
			bsonBuilder.BeginSimpleElement("$group", 3);

			// With no fields, _id is null, so all documents fall into a single group.
			if (fields.j() == 0)
			{
				// there are no fields to return so use _id:null to report back a unique id
				bsonBuilder.BeginSimpleElement("_id", 10);
				bsonBuilder.EndElement();
			}
			else
			{
				// add the _id field with the fields already unique as mongodb does not normally
				// support distinct operations in an aggregate command projection.
				bsonBuilder.BeginSimpleElement("_id", 3);
				ColumnMap<string, FieldPathNode> uniqueCheck = new ColumnMap<string, FieldPathNode>();

				for (int k = 0; k < fields.j(); k++)
				{
					Expression col = fields.c(k);

					if (col is ColumnReference)
					{
						ColumnReference mongoAlias = (ColumnReference)col;
						Document referencedColumn = FilterTranslator.FindMatchingRecord(Batch, (Document)mongoAlias);

						if (null == referencedColumn)
						{
							referencedColumn = mongoAlias;
						}

						FieldPathNode mongoParts = FieldPathNode.ParseNodes(new string[] {referencedColumn.K()}, new string[] {referencedColumn.K()}, ",", Options.PeriodsSeparator[0]);

						string columnName;

						if (referencedColumn.j())
						{
							columnName = referencedColumn.n();
							// Group key names cannot hold periods, so they are replaced. For
							// example, addr.city becomes the key addr_city, with the value
							// $addr.city.
							if (columnName.IndexOf(".") > -1)
							{
								// replace the period in the name
								FieldPathNode mongoTmpParts = FieldPathNode.ParseNodes(new string[] {referencedColumn.n()}, new string[] {referencedColumn.n()}, ",", Options.PeriodsSeparator[0]);

								columnName = FieldPathNode.BuildPath(mongoTmpParts, "_");
							}
						}
						else
						{
							columnName = FieldPathNode.BuildPath(mongoParts, "_");
						}

						// A repeated key name is written only once, so the _id document has no
						// duplicate keys.
						if (uniqueCheck.ContainsKey(columnName))
						{
							// keep only unique columns by not repeating the same id.
							continue;
						}

						uniqueCheck.j(columnName, mongoParts);

						// generate the field reference by using the dotted convention for the id
						bsonBuilder.BeginSimpleElement(columnName, 2);
						bsonBuilder.SetValue("$" + FieldPathNode.BuildPath(mongoParts, "."));
						bsonBuilder.EndElement();
					}
				}
				bsonBuilder.EndElement();
			}

			// build the other columns being requested.
			for (int k = 0; k < Batch.j(); k++)
			{
				Document col = Batch.c(k);
				string name = "g" + k;

				if (col is GroupExpression)
				{
					GroupExpression mongoFunction = (GroupExpression)col;

					string operation = FilterTranslator.GetAggregateOperator(((Document)mongoFunction).K());
					Expression parameter = mongoFunction.K().c(0);
					string parameterName;

					if (parameter is Document)
					{
						parameterName = "$" + ((Document)parameter).K();
					}
					else
					{
						// A function whose argument is not a column is left out of the group
						// stage.
						continue;
					}

					if (StringHelper.SY("count", ((Document)mongoFunction).K()))
					{
						// convert the count(*) into count(1) for all rows.
						if (parameter is WildcardExpression)
						{
							// count(*) becomes a $sum of 1 per document.
							FilterTranslator.WriteNamedValue(bsonBuilder, name, "$sum", 16, "1");
							continue;
						}

						// the count(*) is converted to count(1) for all rows so don't
						// recalculate this column if it was part of the selected columns.

						bool skip = false;

						string leftEntityC = ((Document)parameter).K();

						ElementEnumerator<Expression> selectIterator = this.grouping.P();
						try
						{
							while (selectIterator.MoveNext())
							{
								Expression selectItem = selectIterator.Current;
								if (selectItem is ColumnReference)
								{
									ColumnReference alias = (ColumnReference)selectItem;

									if (StringHelper.SY(alias.K(), leftEntityC))
									{
										// count(*) is being used so skip it.
										skip = true;
										break;
									}
								}
							}
						}
						finally
						{
							if (selectIterator != null)
							{
								((System.IDisposable)selectIterator).Dispose();
							}
						}
						if (skip)
						{
							FilterTranslator.WriteNamedValue(bsonBuilder, name, "$sum", 16, "1");
							continue;
						}
					}

					// add all other functions to the complete aggregate.
					FilterTranslator.WriteField(bsonBuilder, name, operation, parameterName);
				}
				else
				{
					// just generate a value and not a function or scalar function
					string operation = "$first";

					FieldPathNode mongoParts = FieldPathNode.ParseNodes(new string[] {col.K()}, new string[] {col.K()}, ",", Options.PeriodsSeparator[0]);
					string parameterName = "$" + FieldPathNode.BuildPath(mongoParts, ".");

					// add the constant as the value for each row
					FilterTranslator.WriteField(bsonBuilder, name, operation, parameterName);
				}
			}

			bsonBuilder.EndElement();
		} // aggregateFields

		private void WriteSortStage(BsonWriter bsonBuilder, DocumentList<SortKey> orderBy)
		{
			bsonBuilder.BeginSimpleElement("$sort", 3);
			WriteOrderBy(bsonBuilder, orderBy);
			bsonBuilder.EndElement();
		}

		private void WriteSkipStage(BsonWriter bsonBuilder, int num)
		{
			bsonBuilder.BeginSimpleElement("$skip", 16);
			bsonBuilder.SetValue(num + "");
			bsonBuilder.EndElement();
		}

		private void WriteLimitStage(BsonWriter bsonBuilder, int num)
		{
			bsonBuilder.BeginSimpleElement("$limit", 16);
			bsonBuilder.SetValue(num + "");
			bsonBuilder.EndElement();
		}

		protected internal override byte[] GetResponseBytes()
		{
			// not used by this command.
			byte[] buf = OperationBase.EmptyDocument;

			return buf;
		} // getByteProject


		internal sealed class DocumentIdMatcher<TField> : IFieldMatcher<TField> where TField : Document
		{
			private readonly string name;
			public DocumentIdMatcher(string name)
			{
				this.name = name;
			}

			public int MatchesId(TField o1)
			{
				// Returns 0 when the column name equals name, and -1 otherwise, including for
				// null.
				if (null == o1)
				{
					return -1;
				}

				if (StringHelper.SY(name, o1.K()))
				{
					return 0;
				}

				return -1;
			}
		}
	}

	/// <summary>
	/// 
	/// Class used to generate the insert command of MongoDB.
	/// 
	/// </summary>
	internal sealed class InsertCommand : OperationBase
	{
		/// <summary>
		/// list of bson documents in a parallel array to the columns being inserted.
		/// </summary>
		private readonly BatchItem[] batchItems;

		protected internal InsertCommand(DatabaseSession spec, ConnectionSettings query, BatchItem[] mongo, PathBuilder pathBuilder) : base(spec, query, pathBuilder)
		{
			// set the list of documents to process, may be null if the column
			// values of the statement are used.
			this.batchItems = mongo;
		}

		protected internal override byte[] GetRequestBytes()
		{
			BsonWriter bsonBuilder;

			// When SslCertBytes is set, a ByteArrayCommand builder is used in place of the plain
			// writer.
			if (Options.SslCertBytes != null)
			{
				// special version of the BSON builder
				bsonBuilder = new ByteArrayCommand(this, Options.SslCertBytes);
			}
			else
			{
				bsonBuilder = new BsonWriter(this);
			}

			bsonBuilder.BeginDocument();

			// this is the insert into clause.
			bsonBuilder.BeginSimpleElement("insert", 2);
			bsonBuilder.SetValue(this.Context.c());
			bsonBuilder.EndElement();

			// the documents array containing the columns to insert.
			bsonBuilder.BeginSimpleElement("documents", 4);

			// we need to check whether bind values are being sent to override the
			// column generated bson document. The array, if not null, will have
			// the values for each row.  If there are no values, then the
			// column values of the statement are used.
			if (batchItems != null && batchItems.Length > 0)
			{
				// create an array of objects for inserting multiple rows, the com.mongodb
				// driver needs this specific format
				for (int i = 0; i < batchItems.Length; i++)
				{
					BsonNode insertDoc = new BsonNode();
					insertDoc.Name = i + "";
					insertDoc.Type = 3;

					BatchItem batchValues = batchItems[i];
					ElementEnumerator<Document> columnIterator = Batch.P();
					try
					{
						while (columnIterator.MoveNext())
						{
							Document column = columnIterator.Current;
							// A failed lookup leaves v empty, and the value is then sent as null.
							string v = "";
							try
							{
								string name = column.n();

								v = batchValues.NZ(name);
							}
							catch (System.Exception)
							{
							}

							TypedValue value;

							// Non-blank values are passed as SQLCHAR text; AppendUpdate applies
							// the column type.
							if (!FilterTranslator.IsBlank(v))
							{
								value = new TypedValue(ValueKind.SQLCHAR, v);
							}
							else
							{
								value = TypedValue.b();
							}
							AppendUpdate(insertDoc, column, value);
						}
					}
					finally
					{
						if (columnIterator != null)
						{
							((System.IDisposable)columnIterator).Dispose();
						}
					}
					FilterTranslator.WriteNode(insertDoc, bsonBuilder);
				}
			}
			else
			{
				// use the columns and data fields for an insert statement
				BsonNode columns = new BsonNode();
				columns.Name = "0";
				columns.Type = 3;

				for (int i = 0; i < Batch.j(); i++)
				{
					Document col = Batch.c(i);

					// Literal values, function arguments and arrays are written; any other kind of
					// value is left out of the document.
					Expression item = col.RM();

					if (item.RJ())
					{
						TypedValue value = item.Rq();
						AppendUpdate(columns, col, value);
					}
					else if (item is GroupExpression)
					{
						AppendKeys(columns, col, ((GroupExpression)item).K().w(typeof(Expression)));
					}
					else if (item is ArrayExpression)
					{
						AppendKeys(columns, col, ((ArrayExpression)item).j());
					}
				}
				FilterTranslator.WriteNode(columns, bsonBuilder);
			}

			bsonBuilder.EndElement();

			// ordered false lets the server keep inserting after a document fails.
			if (Options.ContinueOnError)
			{
				// turn off when we want the insert to continue.
				bsonBuilder.BeginSimpleElement("ordered", 8);
				bsonBuilder.SetValue("false");
				bsonBuilder.EndElement();
			}

			// if 'transactions' are being simulated then send the token information.
			if (Options.UseReplicaSet)
			{
				AppendWriteConcern(bsonBuilder, Options.WriteConcern, Options.WriteConcernJournaled, Options.WriteConcernTimeout);
			}

			// end of the command constructor
			AppendDatabase(bsonBuilder);
			bsonBuilder.EndDocument();

			byte[] bytes = bsonBuilder.ToByteArray();

			return bytes;
		} // getByteMessage
	}
} // namespace
