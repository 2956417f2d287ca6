/*
 * Deletes one entity identified by table name, partition key and row key. All three are checked in
 * that order before the client is built, so the first missing value decides the error. After
 * Initialize, the table name goes to client.v and both keys go to client.E. The call is logged as
 * a DELETE and a single success row is written.
 */
using System;
using App.DateFormatting;

namespace App.DateFormatting

{
	internal class DeleteEntityOperation : AzureTableOperationBase, IOperation
	{
		#region IRSBCustomOperation Members

		public string Describe()
		{
			XmlBuilder sb = new XmlBuilder();
			sb.yO("<rsb:info desc='Delete a specified entity in table.'>");
			sb.yO(AzureOpsHelper.NamespaceDeclaration);
			sb.yO(AzureOpsHelper.AccountInputs);
			sb.yO(AzureOpsHelper.TableNameInput);
			sb.yO(AzureOpsHelper.PartitionKeyInputs);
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
				throw AzureOpsErrors.CreateError("Table Delete", "The table name must be specified.");
			}

			if (StringHelper.qT(partitionKey)) {
				throw AzureOpsErrors.CreateError("Table Delete", "The partition key must be specified.");
			}

			if (StringHelper.qT(rowKey)) {
				throw AzureOpsErrors.CreateError("Table delete", "The row key must be specified.");
			}

			try {
				this.Initialize(ctx);

				client.v(tableName);
				client.E(partitionKey, rowKey);

				AzureOpsHelper.LogRequest(ctx, client, "DELETE");

				ctx.XA("success", "true");
				ctx.PL();
			}
			catch (System.Exception ex) {
				AzureOpsHelper.LogFailure(ctx, client, ex);
				// The message is the exception text followed by a space and the server's "code:
				// message". When no error body came back, only the trailing space is added.
				throw new AzureException(StringHelper.GT(ex) + " " + AzureOpsHelper.GetServerError(client));
			}
		}
		#endregion
	}
}
