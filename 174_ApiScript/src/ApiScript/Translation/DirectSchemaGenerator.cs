/*
 * Describes columns from metadata the database session already holds instead of sampling
 * documents. ReadSampleColumns asks the session for a collection's columns. ReadResultColumns
 * builds each projected column from an existing column definition, falling back to a
 * SampleSchemaGenerator when no cursor can be opened.
 */
using System;

namespace ApiScript.Translation
{
	internal sealed class DirectSchemaGenerator : CollectionSchemaBase  //table-mode
	{
		private readonly DatabaseSession session;
		public DirectSchemaGenerator(DatabaseSession databaseSession, MongoConnection connection, string collectionName) : base(connection, collectionName)
		{
			session = databaseSession;
		}

		protected internal override ColumnDefinition[] ReadSampleColumns(string database, string collection)
		{
			// Errors are logged and give an empty array, so callers see a failure the same way as
			// a collection with no columns.
			try
			{
				ColumnDefinition[] columns = session.GetColumns(CollectionName, database, collection);
				return columns;
			}
			catch (System.Exception ex)
			{
				Connection.Log(StringHelper.GetMessage(ex), 0);
			}
			return new ColumnDefinition[0];
		}

		protected internal override ColumnDefinition[] ReadResultColumns(string database, object statement)
		{
			// The statement must be a FindRequest; any other type fails the cast.
			FindRequest request = (FindRequest)statement;
			DocumentList<Document> projection = request.GetProjection();
			QueryShape lcolDescriptor = request.GetTable();

			Cursor cursor = null;
			try
			{
				cursor = CursorFactory2.Open(session, CollectionName, database, lcolDescriptor.GetName());
			}
			catch (System.Exception ex)
			{
				Connection.Log(StringHelper.GetMessage(ex), 0);
			}
			// The fallback generator is created without this instance's SampleSource, so it opens
			// its own source.
			if (null == cursor)
			{
				SampleSchemaGenerator generator = new SampleSchemaGenerator(Connection, CollectionName);
				ColumnDefinition[] sampled = generator.ReadResultColumns(database, statement);
				return sampled;
			}

			ColumnDefinition[] columns = new ColumnDefinition[projection.Count()];

			for (int i = 0; i < projection.Count(); i++)
			{
				Document field = projection.Get(i);

				ColumnDefinition existingColumn = null;
				// Group expressions get a generic code-16 column. Other fields reuse the
				// referenced column when there is one, and otherwise the cursor's column of the
				// same name.
				if (field is GroupExpression)
				{
					columns[i] = ColumnFactory.CreateFromArrayItem(i, (GroupExpression)field, session);
					continue;
				}

				if (null != field.GetReference())
				{
					existingColumn = field.GetReference().GetColumn();
				}
				else
				{
					existingColumn = cursor.GetColumn(field.GetName());
				}

				columns[i] = ColumnFactory.CreateFromExisting(i, CollectionName, database, field, lcolDescriptor, existingColumn);
			}
			return columns;
		}
	}
}
