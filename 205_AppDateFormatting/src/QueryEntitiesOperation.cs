/*
 * Queries one Azure table and streams the entities to the context. An optional query string and
 * the next partition and row keys are applied to the client before client.r is called. The entity
 * count from client.f then drives one of two output loops, and the ismetadataquery input chooses
 * between them. Every failure is logged and wrapped in an AzureException together with the
 * server's error text.
 */
using System;
using App.DateFormatting;

namespace App.DateFormatting

{
	internal class QueryEntitiesOperation : AzureTableOperationBase, IOperation
	{
		#region IRSBCustomOperation Members

		public string Describe()
		{
			XmlBuilder sb = new XmlBuilder();
			sb.yO("<rsb:info desc='Query with a specified table.'>");
			sb.yO(AzureOpsHelper.NamespaceDeclaration);
			sb.yO(AzureOpsHelper.AccountInputs);
			sb.yO(AzureOpsHelper.TableNameInput);
			sb.yO(AzureOpsHelper.NextKeyInputs);
			sb.yO(AzureOpsHelper.QueryInputs);
			sb.yO("<output name='*' desc='Output from this query.'/>");
			sb.yO("</rsb:info>");
			String base16 = sb.ToString();
			return base16;
		}

		/// <summary>
		/// Runs in two modes: normal queries write each property's name, type and value per entity, while
		/// metadata queries write each entity's values as a schema row.
		/// </summary>
		public void Execute(OperationContext ctx)
		{
			String tableName = ctx.PB("tablename");
			String queryString = ctx.PB("querystring");
			String nextPartitionKey = ctx.PB("nextPartitionKey");
			String nextRowKey = ctx.PB("nextRowKey");
			// pushedRows is added to this call's entity count in the final paging cell. For
			// example, 20 earlier rows and 5 entities now give 25.
			int pushedRows = StringHelper.G(ctx.PB("pushedRows"), 0);
			bool isMetadataQuery = StringHelper.a(ctx.PB("ismetadataquery"), false);

			if (StringHelper.qT(tableName)) {
				throw AzureOpsErrors.CreateError("Table Query", "The table name must be specified.");
			}

			try {
				this.Initialize(ctx);
				client.v(tableName);

				if (!StringHelper.qT(queryString)) {
					client.s("QueryString=" + queryString);
				}

				if (!StringHelper.qT(nextPartitionKey)) {
					client.U(nextPartitionKey);
				}

				if (!StringHelper.qT(nextRowKey)) {
					client.c(nextRowKey);
				}

				client.r();

				AzureOpsHelper.LogRequest(ctx, client, "GET");

				int entityCount = client.f();

				if (!isMetadataQuery) {
					for (int entityIndex = 0; entityIndex < entityCount; entityIndex++) {
						client.p(entityIndex);
						int propertyCount = client.i();

						for (int propertyIndex = 0; propertyIndex < propertyCount; propertyIndex++) {
							String propertyName = client.Y(propertyIndex);
							String propertyType = this.ToTypeName(client.G(propertyIndex));
							String propertyValue = client.o(propertyIndex);

							// The suffixes use the property's index within this entity, so the
							// same suffix can name different properties in different rows.
							ctx.XA("propertyname_" + propertyIndex, propertyName);
							ctx.XA("propertytype_" + propertyIndex, propertyType);
							ctx.XA(propertyName, propertyValue);
						}

						ctx.PL();
					}
				}
				else {
					RowData schemaRowTable = ctx.PR();

					schemaRowTable.UseVectorItem(true);
					// Maps each lower-cased column name to its position in every value row. Only
					// the first entity adds entries, so later entities' values are placed by the
					// first entity's positions.
					OrderedMap<string, int> columns = new OrderedMap<string, int>();

					for (int entityIndex = 0; entityIndex < entityCount; entityIndex++) {
						ValueList<string> row = new ValueList<string>();
						client.p(entityIndex);
						int propertyCount = client.i();

						for (int propertyIndex = 0; propertyIndex < propertyCount; propertyIndex++) {
							if (entityIndex == 0) {
								columns.x(client.Y(propertyIndex).ToLower(), propertyIndex);
							}

							row.Add(client.o(propertyIndex));
						}

						// Key columns come after the properties. With 3 properties, partitionkey
						// gets 3, rowkey gets 4 and rows@next gets 5 when all of them are present.
						int startingEmptyCols = propertyCount;

						String partitionKey = client.Q();
						String rowKey = client.x();
						if (!StringHelper.qT(partitionKey)) {
							if (entityIndex == 0) {
								columns.x("partitionkey", startingEmptyCols++);
							}
							row.Add(client.Q());
						}

						if (!StringHelper.qT(rowKey)) {
							if (entityIndex == 0) {
								columns.x("rowkey", startingEmptyCols++);
							}
							row.Add(client.x());
						}

						// rows@next is registered only when client.j is non-empty for the first
						// entity, and its value is appended only to the last entity's row.
						if (entityIndex == 0 && !StringHelper.qT(client.j())) {
							columns.x("rows@next", startingEmptyCols++);
						}

						if (entityIndex == entityCount - 1) {
							// The paging cell joins client.j, client.a and the running count with
							// "|". For example, values A and B with 5 entities and 20 pushed rows
							// give "A|B|25".
							row.Add(client.j() + "|" + client.a() + "|" + (entityCount + pushedRows));
						}

						// The same columns map is passed for every row, so all rows look up names
						// against the first entity's layout.
						schemaRowTable.SetKeyIndex(columns);
						schemaRowTable.SetValues(row);

						ctx.PL();
					}
				}
			}
			catch (System.Exception ex) {
				AzureOpsHelper.LogFailure(ctx, client, ex);
				throw new AzureException(StringHelper.GT(ex) + " " + AzureOpsHelper.GetServerError(client));
			}
		}

		public override void OnEntity(String first, String second, String third, String fourth)
		{
		}

		#endregion
	}
}
