/*
 * Creates the Azure table named by the tablename input. The name is checked before the client is
 * built. Execute then passes the name to client.v, calls M, logs the call as a POST and writes one
 * success row. Any failure is logged and rethrown as an AzureException with the server's error
 * text appended.
 */
using System;
using App.DateFormatting;

namespace App.DateFormatting

{
	internal class CreateTableOperation : AzureTableOperationBase, IOperation
	{
		#region IRSBCustomOperation Members

		public string Describe()
		{
			XmlBuilder sb = new XmlBuilder();
			sb.yO("<rsb:info desc='Creates a new table.'>");
			sb.yO(AzureOpsHelper.NamespaceDeclaration);
			sb.yO(AzureOpsHelper.AccountInputs);
			sb.yO(AzureOpsHelper.TableNameInput);
			sb.yO("<output name='success' desc='The result of create table.'/>");
			sb.yO("</rsb:info>");
			String base16 = sb.ToString();
			return base16;
		}

		public void Execute(OperationContext ctx)
		{
			String tableName = ctx.PB("tablename");
			if (StringHelper.qT(tableName)) {
				throw AzureOpsErrors.CreateError("Create Table", "The table name must be specified.");
			}

			try {
				this.Initialize(ctx);

				client.v(tableName);
				client.M();

				AzureOpsHelper.LogRequest(ctx, client, "POST");

				// Adding "" to true gives the string "True" with a capital T, unlike the "true"
				// literal that the entity operations write.
				ctx.XA("success", true + "");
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
