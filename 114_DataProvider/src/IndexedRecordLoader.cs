/*
 * Builds the column list for one collection from sampled documents. The documents come from the
 * Handler command when it is set, or else from a new QueryExecutor2 for the table and collection.
 * BuildDirectory tallies the documents' fields into a ServerDirectory, which both read paths then
 * turn into columns. Each path also adds a synthetic "_index" entry: ReadRows appends it as a
 * final column, while ReadRowsWithFilter puts it into the directory before the columns are built.
 */
using System;
using System.Collections.ObjectModel;
namespace DataProvider
{
	internal sealed class IndexedRecordLoader : SchemaReader
	{
		protected internal IndexedRecordLoader(MongoConnection2 connection, string databaseName) : base(connection, databaseName)
		{
		}

		protected internal override ColumnInfo[] ReadRows(string tableName, string qualifiedName)
		{
			TableRef tableRef = new TableRef(qualifiedName);
			CollectionInfo collectionInfo = CollectionInfo.Create(tableRef);
			string collectionName = collectionInfo.Name;
			PathNode path = collectionInfo.Table;
			CommandBase command;
			// A set Handler is reused in place of a fresh executor, so both read paths query
			// through the same command.
			if (this.Handler == null)
			{
				command = new QueryExecutor2(this.Context, tableName, collectionName);
			}
			else
			{
				command = this.Handler;
			}
			ServerDirectory directory = this.BuildDirectory(command, path, qualifiedName);
			ItemList<ColumnInfo> columns = SchemaReader.CreateColumnsFromSchema(directory, this.DatabaseName, tableName);
			ServerScorer indexScorer = new ServerScorer(SchemaReader.EscapeString("_index", Options.T), true);
			// The "_index" scorer is given a single count in bucket 16 before it becomes a column.
			indexScorer.Buckets[16]++;
			ColumnInfo indexColumn = SchemaReader.ColumnFactory.CreateColumn(columns.G(), this.DatabaseName, tableName, qualifiedName, indexScorer);
			// Because it is added after the schema columns, the index column always comes last.
			columns.Add(indexColumn);
			return columns.M(typeof(ColumnInfo));
		}

		protected internal override ColumnInfo[] ReadRowsWithFilter(string tableName, object scope)
		{
			CacheScope cacheScope = (CacheScope)scope;
			Collection<ColumnDefinition> definitions = cacheScope.it();
			TableRef tableRef = cacheScope.ic();
			CollectionInfo collectionInfo = CollectionInfo.Create(tableRef);
			PathNode path = collectionInfo.Table;
			string collectionName = collectionInfo.Name;
			CommandBase command;
			if (this.Handler == null)
			{
				command = new QueryExecutor2(this.Context, tableName, collectionName);
			}
			else
			{
				command = this.Handler;
			}
			ServerDirectory directory = this.BuildDirectory(command, path, tableRef.A());
			ServerScorer indexScorer = new ServerScorer(SchemaReader.EscapeString("_index", Options.T), true);
			indexScorer.Buckets[16]++;
			// Here the index scorer joins the directory members, so it is built together with the
			// supplied definitions rather than appended afterwards.
			directory.Members.Add(indexScorer);
			ItemList<ColumnInfo> columns = SchemaReader.CreateColumnsFromValues(this.DatabaseName, tableName, definitions, tableRef, directory);
			return columns.M(typeof(ColumnInfo));
		}

		private ServerDirectory BuildDirectory(CommandBase command, PathNode path, string name)
		{
			ItemList<QueryNode> documents = new ItemList<QueryNode>();
			// If fetching fails, the error is logged and the empty list is kept, so the directory
			// is returned with no members.
			try
			{
				documents = command.FetchResults();
			}
			catch (Exception ex)
			{
				this.Context.Log(NameUtil.Ag(ex), 0);
			}
			ServerDirectory directory = new ServerDirectory(name);
			bool idAdded = false;
			using (Cursor<QueryNode> cursor = documents.u())
			{
				while (cursor.MoveNext())
				{
					QueryNode document = cursor.Current;
					// Only the first document adds the "P_id" scorer, counted in the bucket given
					// by its "_id" child's Offset.
					if (!idAdded)
					{
						QueryNode idNode = document.FindChild("_id");
						ServerScorer idScorer = new ServerScorer(SchemaReader.EscapeString("P_id", Options.T), true);
						idScorer.Buckets[idNode.Offset]++;
						directory.Members.Add(idScorer);
						idAdded = true;
					}
					// Documents with no node at the path are skipped, but the first one has
					// already supplied the id scorer.
					QueryNode match = NodeValueHelpers.FindMatchingNode(document, path);
					if (match == null)
					{
						continue;
					}
					for (int i = 0; i < match.Children.G(); i++)
					{
						QueryNode child = match.Children.iJ(i);
						if (child.Offset == 3)
						{
							for (int j = 0; j < child.Children.G(); j++)
							{
								QueryNode element = child.Children.iJ(j);
								// The copy drops the parent link but shares the element's Children
								// collection, and each copy is collected as a separate field.
								QueryNode copy = new QueryNode();
								copy.Offset = element.Offset;
								copy.Parent = null;
								copy.Children = element.Children;
								copy.Name = element.Name;
								copy.Text = element.Text;
								CollectFieldTypes(directory, copy, false);
							}
						}
						else if (child.Offset != 4)
						{
							// The field name is built from the child's parent path, not from the
							// child itself.
							string fieldPath = SchemaReader.BuildFieldPath(child.Parent, Options.T);
							QueryNode field = new QueryNode();
							field.Name = fieldPath;
							field.Offset = child.Offset;
							field.Text = child.Text;
							CollectFieldTypes(directory, field, false);
						}
					}
				}
			}
			return directory;
		}
	}
}
