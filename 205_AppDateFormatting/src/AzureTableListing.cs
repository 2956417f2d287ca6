/*
 * Lists the tables of an Azure account as rows holding tablename, uri and lastmodified. Execute
 * builds the client through Initialize and then calls client.fu. OnEntityRow, the ITableHost
 * callback this class overrides, writes the three values and pushes a row to the context. Errors
 * raised while writing a row are stored and rethrown once fu returns, then logged and wrapped
 * together with the server's error text.
 */
using System;
using System.Collections.Generic;
using App.DateFormatting;

namespace App.DateFormatting

{
	internal class AzureTableListing : AzureTableOperationBase, IOperation
	{
		#region IRSBCustomOperation Members

		public string Describe()
		{
			XmlBuilder sb = new XmlBuilder();
			sb.yO("<rsb:info desc='List the tables available in an Azure account.'>");
			sb.yO(AzureOpsHelper.NamespaceDeclaration);
			sb.yO(AzureOpsHelper.AccountInputs);
			sb.yO("<output name='tablename' desc='The name of the table.'/>");
			sb.yO("<output name='uri' desc='The URI of the table.'/>");
			sb.yO("<output name='lastmodified' desc='The last modified datetime of the table.'/>");
			sb.yO("</rsb:info>");
			String base16 = sb.ToString();
			return base16;
		}

		public void Execute(OperationContext ctx)
		{
			try {
				Initialize(ctx);
				client.fu();

				// OnEntityRow stores its errors instead of throwing them. The last one stored is
				// thrown here, after fu has returned.
				if (this.pendingError != null) {
					throw this.pendingError;
				}

				AzureOpsHelper.LogRequest(ctx, client, "GET");
			}
			catch (Exception ex) {
				AzureOpsHelper.LogFailure(ctx, client, ex);
				throw new OperationException("Azure Error", StringHelper.GT(ex) + " " + AzureOpsHelper.GetServerError(client));
			}
		}

		public override void OnEntityRow(String tableName, String uri, String lastModified)
		{
			try {
				this.context.XA("tablename", tableName);
				this.context.XA("uri", uri);
				this.context.XA("lastmodified", lastModified);
				this.context.PL();
			}
			catch (OperationException error) {
				// A later failure overwrites an earlier one, so only the most recent error is
				// kept.
				this.pendingError = error;
			}
		}

		#endregion

		private OperationException pendingError = null;
	}
}
