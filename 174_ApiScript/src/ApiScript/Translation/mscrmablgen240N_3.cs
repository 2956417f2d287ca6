namespace ApiScript.Translation
{

	/// <summary>
	/// 
	/// Class used to generate the bulk insert command of MongoDB.
	/// 
	/// </summary>
	internal sealed class BulkInsertCommand : OperationBase
	{
		/// <summary>
		/// list of bson documents in a parallel array to the columns being inserted.
		/// </summary>
		private readonly BatchItem[] batchItems;

		/// <summary>
		/// the builder the command is written to.
		/// </summary>
		private readonly BsonWriter bsonBuilder;

		public BulkInsertCommand(DatabaseSession spec, ConnectionSettings query, BatchItem[] mongo, PathBuilder pathBuilder, BsonWriter bsonExpr) : base(spec, query, pathBuilder)
		{
			// set the list of documents to process.
			this.batchItems = mongo;

			// the builder used for the command.
			this.bsonBuilder = bsonExpr;
		}

		protected internal override byte[] GetRequestBytes()
		{
			// With no rows, an empty array is returned and nothing is written to the builder.
			if (batchItems == null || batchItems.Length == 0)
			{
				return new byte[0];
			}

			// this is the insert into clause.
			bsonBuilder.BeginDocument();
			bsonBuilder.BeginSimpleElement("insert", 2);
			bsonBuilder.SetValue(this.Context.c());
			bsonBuilder.EndElement();

			// the documents array containing the columns to insert.
			bsonBuilder.BeginSimpleElement("documents", 4);

			// cache the bson in the query object for now and query the column details.
			System.Collections.Hashtable columnMap = batchItems[0].uq();

			int i;
			int[] bsonIndex = new int[Batch.j()];
			FieldPathNode[] names = new FieldPathNode[Batch.j()];
			// remove case significance for the column names.
			ElementEnumerator<Document> fieldIterator = Batch.P();
			try
			{
				for (i = 0; fieldIterator.MoveNext(); i++)
				{
					Document col = fieldIterator.Current;

					// get the 0 based index into the parameters array to use for
					// this column entry.
					bsonIndex[i] = (int)columnMap[col.n().ToLower()];

					// the name components of the column.
					names[i] = FieldPathNode.ParseNodes(new string[] {col.K()}, new string[] {col.K()}, ",", Options.PeriodsSeparator[0]);
				}
			}
			finally
			{
				if (fieldIterator != null)
				{
					((System.IDisposable)fieldIterator).Dispose();
				}
			}

			// each array element is a document to insert.
			BsonNode valueDoc = new BsonNode();
			valueDoc.Type = 3;

			for (i = 0; i < batchItems.Length; i++)
			{
				valueDoc.Name = i + "";

				BatchItem batchValues = batchItems[i];

				for (int j = 0; j < Batch.j(); j++)
				{
					Document col = Batch.c(j);

					// get the index of the value for this column.
					int columnIndex = bsonIndex[j];

					// grab the value from the parameter list.
					System.Collections.ArrayList batchValuesList = batchValues.uN();

					string column = (string)batchValuesList[columnIndex];

					TypedValue value;
					if (!FilterTranslator.IsBlank(column))
					{
						value = new TypedValue(ValueKind.SQLCHAR, column);
					}
					else
					{
						value = TypedValue.b();
					}

					AddColumnValue(valueDoc, col, value, names[j]);
				}

				// add the document of the row.
				FilterTranslator.WriteNode(valueDoc, bsonBuilder);
			}

			// end of the documents array.
			bsonBuilder.EndElement();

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

			// The command stays in the caller's builder; the returned array is always empty.
			byte[] bytes = new byte[0];

			return bytes;
		} // getByteMessage

		/// <summary>
		/// 
		/// Helper method to add the mongo attributes to the bson document.	 This
		/// function has been separated out of the loop to adhere to method size
		/// coding standards.
		/// 
		/// </summary>
		/// <param name="doc"> bson document in the result being built </param>
		/// <param name="col"> the SQL column of the document element </param>
		/// <param name="value"> the value struc of the document element </param>
		/// <param name="nameStruc"> the name components of the column </param>
		private void AddColumnValue(BsonNode doc, Document col, TypedValue value, FieldPathNode nameStruc)
		{
			// get the mongo native type of the column.
			string mongoTable = SharedHelpers.ResolveName(Server, Options);

			int columnType;
			// Null and unknown values are written as type 10.
			if (value == TypedValue.b() || value.t() == ValueKind.UNKNOWN)
			{
				columnType = 10;
			}
			else
			{
				if (col.b() != null)
				{
					columnType = CollectionSchemaBase.BsonToSqlType(col.b().X().Q());
				}
				else
				{
					columnType = FilterTranslator.ResolveFieldType(Cluster, mongoTable, Server.E(), col.K(), value.n());
				}
				// allow an overflow situation to resolve as a string.
				if (columnType == 10)
				{
					columnType = FilterTranslator.ResolveFieldType(null, mongoTable, Server.E(), col.K(), value.n());
				}
			}

			// check for integer overflow situations in our definition of a number.
			if (7 == columnType)
			{
				columnType = FilterTranslator.AdjustType(columnType, value, Options.ObjectIdFormat);
			}

			string outname = FilterTranslator.FormatValue(value, columnType, false);

			ElementTreeWriter.SetNodeValueRecursive(nameStruc, doc, columnType, outname, Options.SslCertBytes != null);
		} // getBsonValues
	}

	/// <summary>
	/// 
	/// Class used to generate the delete command of MongoDB.
	/// 
	/// </summary>
	internal sealed class DeleteCommand : OperationBase
	{
		/// <summary>
		/// list of bson documents in a parallel array to the rows being deleted.
		/// </summary>
		private readonly BatchItem[] batchItems;
		protected internal DeleteCommand(DatabaseSession spec, ConnectionSettings query, BatchItem[] mongo) : base(spec, query, new PathBuilder())
		{
			// set the list of documents to process, may be null if the where
			// criteria is used to perform the delete.
			this.batchItems = mongo;
		}

		protected internal override byte[] GetRequestBytes()
		{
			BsonWriter bsonBuilder = new BsonWriter(null);
			bsonBuilder.BeginDocument();

			// this is the delete clause.
			bsonBuilder.BeginSimpleElement("delete", 2);
			bsonBuilder.SetValue(Server.E());
			bsonBuilder.EndElement();

			// the delete array containing information to delete.
			bsonBuilder.BeginSimpleElement("deletes", 4);

			// With bind rows, each row becomes one delete entry matched on its _id.
			if (batchItems != null && batchItems.Length > 0)
			{
				// mongo native way of deleting documents when the query is known.
				string mongoTable = SharedHelpers.ResolveName(Server, Options);
				Cursor tabInfo = CursorFactory2.m(Cluster, null, mongoTable, Server.E());

				// create an array of objects for deleting multiple values, the
				// com.mongodb driver needs this specific format
				for (int i = 0; i < batchItems.Length; i++)
				{
					string id = "";
					try
					{
						// A failed lookup leaves the id empty, and the entry then matches on an
						// empty _id.
						id = batchItems[i].NZ("_id");
					}
					catch (System.Exception)
					{
					}

					bsonBuilder.BeginSimpleElement(i + "", 3);
					bsonBuilder.BeginSimpleElement("q", 3);

					BinaryExpression bol = new BinaryExpression(new ColumnReference("_id"), ExpressionOperator.Equals, new LiteralExpression(new TypedValue(ValueKind.SQLCHAR, id)));

					// add the mongodb specific type to the SQL_column
					((Document)bol.U()).o(new ValueWrapper(tabInfo.n("_id")));
					AppendFilter(bsonBuilder, bol);
					bsonBuilder.EndElement();

					// A limit of 1 removes one matching document and 0 removes all of them.
					bsonBuilder.BeginSimpleElement("limit", 1);
					if (Options.SingleRemove)
					{
						bsonBuilder.SetValue("1");
					}
					else
					{
						bsonBuilder.SetValue("0");
					}
					bsonBuilder.EndElement();
					bsonBuilder.EndElement();
				}
			}
			else
			{
				// the less efficient way mongo does a delete operation, with a full
				// query on the where criteria.
				// create an array of objects for deleting multiple values, the
				// com.mongodb driver needs this specific format
				bsonBuilder.BeginSimpleElement("0", 3);
				bsonBuilder.BeginSimpleElement("q", 3);
				// Without bind rows, a single delete entry uses the statement's filter.
				AppendFilter(bsonBuilder, (Expression)ReadPreference);

				// close off the query of the delete document.
				bsonBuilder.EndElement();

				bsonBuilder.BeginSimpleElement("limit", 1);
				if (Options.SingleRemove)
				{
					bsonBuilder.SetValue("1");
				}
				else
				{
					bsonBuilder.SetValue("0");
				}
				bsonBuilder.EndElement();

				// close off the delete document.
				bsonBuilder.EndElement();
			}

			// close off the delete array.
			bsonBuilder.EndElement();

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
