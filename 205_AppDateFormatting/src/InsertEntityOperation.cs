/*
 * Inserts an entity built from the table name, the partition and row keys, and the indexed lists
 * of property names, datatypes and values. The table name and both keys are checked before
 * Initialize. Inside the try, the three list counts must match, each property goes to client.w
 * with its type converted by ToTypeCode, and only after that is client.T called with the keys.
 * Success is reported as a single row, and any failure is logged and wrapped in an AzureException.
 */
using System;
using App.DateFormatting;

namespace App.DateFormatting

{
	internal class InsertEntityOperation : AzureTableOperationBase, IOperation
	{
		#region IRSBCustomOperation Members

		public string Describe()
		{
			XmlBuilder sb = new XmlBuilder();
			sb.yO("<rsb:info desc='Insert a new entity into a specified table.'>");
			sb.yO(AzureOpsHelper.NamespaceDeclaration);
			sb.yO(AzureOpsHelper.AccountInputs);
			sb.yO(AzureOpsHelper.TableNameInput);
			sb.yO(AzureOpsHelper.PartitionKeyInputs);
			sb.yO(AzureOpsHelper.PropertyInputs);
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
				throw AzureOpsErrors.CreateError("Table Insert", "The table name must be specified.");
			}

			if (StringHelper.qT(partitionKey)) {
				throw AzureOpsErrors.CreateError("Table Insert", "The partition key must be specified.");
			}

			if (StringHelper.qT(rowKey)) {
				throw AzureOpsErrors.CreateError("Table Insert", "The row key must be specified.");
			}

			try {
				this.Initialize(ctx);
				client.v(tableName);

				int nameCount = ctx.PJ("propertyname");
				int typeCount = ctx.PJ("propertydatatype");
				int valueCount = ctx.PJ("propertyvalue");

				// All three counts must be equal. Zero of each also passes, and then no property
				// is added before T.
				if (!(nameCount == typeCount && nameCount == valueCount && typeCount == valueCount)) {
					throw AzureOpsErrors.CreateError("Table Insert", "The property count doesn't match.");
				}

				for (int i = 0; i < nameCount; i++) {
					string name = ctx.XW("propertyname", i);
					String dataType = ctx.XW("propertydatatype", i);
					String value = ctx.XW("propertyvalue", i);

					// An unknown datatype throws from ToTypeCode inside the loop, before T is
					// reached.
					client.w(name, this.ToTypeCode(dataType), value);
				}

				client.T(partitionKey, rowKey);

				AzureOpsHelper.LogRequest(ctx, client, "POST");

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
