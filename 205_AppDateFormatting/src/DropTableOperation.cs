/*
 * Drops the Azure table named by the tablename input. The name is checked before the client is
 * built. The name then goes to client.v, h is called and the call is logged as a DELETE; success
 * comes back as one row, and failures are logged and wrapped in an AzureException.
 */
using System;
using App.DateFormatting;

namespace App.DateFormatting

{
	internal class DropTableOperation : AzureTableOperationBase, IOperation
	{
		#region IRSBCustomOperation Members

		public string Describe()
		{
			XmlBuilder sb = new XmlBuilder();
			sb.yO("<rsb:info desc='Drop a table.'>");
			sb.yO(AzureOpsHelper.NamespaceDeclaration);
			sb.yO(AzureOpsHelper.AccountInputs);
			sb.yO(AzureOpsHelper.TableNameInput);
			sb.yO("<output name='success' desc='The result of this action.'/>");
			sb.yO("</rsb:info>");
			String base16 = sb.ToString();
			return base16;
		}

		public void Execute(OperationContext ctx)
		{
			String tableName = ctx.PB("tablename");
			// An empty name fails here, before Initialize, so no client exists yet for this call.
			if (StringHelper.qT(tableName)) {
				throw AzureOpsErrors.CreateError("Drop Table", "The table name must be specified.");
			}

			try {
				this.Initialize(ctx);

				client.v(tableName);
				client.h();

				AzureOpsHelper.LogRequest(ctx, client, "DELETE");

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
