/*
 * Updates an existing entity by merging indexed property changes into it. After the table name and
 * both keys pass their checks, client.o is called with the keys, and client.i gives the number of
 * existing properties. Each requested property is matched by exact name against those: a match is
 * either deleted or has its type and value replaced, and a name with no match is added and needs
 * both a type and a value. client.ff is called once every requested property has been handled, and
 * then a single success row is written.
 */
using System;
using App.DateFormatting;

namespace App.DateFormatting

{
	internal class UpdateEntityOperation : AzureTableOperationBase, IOperation
	{
		#region IRSBCustomOperation Members

		public string Describe()
		{
			XmlBuilder sb = new XmlBuilder();
			sb.yO("<rsb:info desc='Update a existed entity in a specified table.'>");
			sb.yO(AzureOpsHelper.NamespaceDeclaration);
			sb.yO(AzureOpsHelper.AccountInputs);
			sb.yO(AzureOpsHelper.TableNameInput);
			sb.yO(AzureOpsHelper.PartitionKeyInputs);
			sb.yO(AzureOpsHelper.PropertyInputs);
			sb.yO(AzureOpsHelper.PropertyDeleteInputs);
			sb.yO("<output name='success' desc='The result of this action.'/>");
			sb.yO("</rsb:info>");
			String base16 = sb.ToString();
			return base16;
		}

		public void Execute(OperationContext ctx)
		{
			String tableName = ctx.PB("tablename");
			String partitionKey = ctx.PB("partitionkey");
			String rowKey = ctx.PB("rowKey");

			if (StringHelper.qT(tableName)) {
				throw AzureOpsErrors.CreateError("Table Update", "The table name must be specified.");
			}

			if (StringHelper.qT(partitionKey)) {
				throw AzureOpsErrors.CreateError("Table Update", "The partition key must be specified.");
			}

			if (StringHelper.qT(rowKey)) {
				throw AzureOpsErrors.CreateError("Table Update", "The row key must be specified.");
			}

			try {
				this.Initialize(ctx);
				client.v(tableName);
				client.o(partitionKey, rowKey);

				AzureOpsHelper.LogRequest(ctx, client, "GET");

				int nameCount = ctx.PJ("propertyname");
				int typeCount = ctx.PJ("propertydatatype");
				int valueCount = ctx.PJ("propertyvalue");

				if (!(nameCount == typeCount && nameCount == valueCount && typeCount == valueCount)) {
					throw AzureOpsErrors.CreateError("Table Update", "The property count doesn't match.");
				}

				// Delete flags are optional; when they are given, the delete list must have the
				// same length as the name list.
				int deleteCount = ctx.PJ("propertydelete");

				if (deleteCount != 0 && nameCount != deleteCount) {
					throw AzureOpsErrors.CreateError("Table Update", "The property count doesn't match.");
				}

				// This count is fixed before the loop, so only properties that existed before any
				// change made here are searched for matches.
				int existingCount = client.i();

				for (int propertyIndex = 0; propertyIndex < nameCount; propertyIndex++) {
					String name = ctx.XW("propertyname", propertyIndex);
					String dataType = ctx.XW("propertydatatype", propertyIndex);
					String value = ctx.XW("propertyvalue", propertyIndex);
					// A missing or short delete list counts as false. For example, with 3 names
					// and no delete flags, deleteCount is 0 and no property is deleted.
					bool deleteProperty = propertyIndex < deleteCount
						&& StringHelper.a(ctx.XW("propertydelete", propertyIndex), false);

					bool found = false;

					for (int existingIndex = 0; existingIndex < existingCount; existingIndex++) {
						String existingName = client.Y(existingIndex);

						// Matching is exact and case-sensitive, and the first match ends the
						// search.
						if (name.Equals(existingName)) {
							found = true;

							if (deleteProperty) {
								client.b(existingIndex);
							}
							else {
								// An empty type or value leaves that part of an existing property
								// unchanged, so changing only the value needs no datatype.
								if (!StringHelper.qT(dataType)) {
									client.D(existingIndex, this.ToTypeCode(dataType));
								}

								if (!StringHelper.qT(value)) {
									client.f(existingIndex, value);
								}
							}

							break;
						}
					}

					if (found) {
						continue;
					}

					// A name that is not found is treated as an addition even when its delete flag
					// is true, so it needs both a type and a value.
					if (StringHelper.qT(dataType) || StringHelper.qT(value)) {
						throw AzureOpsErrors.CreateError("Table Update", "The date type and value are required when adding this property.");
					}

					client.w(name, this.ToTypeCode(dataType), value);
				}

				client.ff();

				AzureOpsHelper.LogRequest(ctx, client, "MERGE");

				ctx.XA("success", "true");
				ctx.PL();
			}
			catch (System.Exception ex) {
				AzureOpsHelper.LogFailure(ctx, client, ex);
				throw new AzureException(StringHelper.GT(ex) + " " + AzureOpsHelper.GetServerError(client));
			}
		}
		#endregion
	}
}
