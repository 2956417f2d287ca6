/*
 * Tests access to Azure. It copies the connection settings into a new attribute set and runs
 * AzureTableListing through ctx.Xe with those settings. If that returns without throwing, one row
 * with success=true is written; any exception becomes a "Connection failed" error that carries the
 * exception's message.
 */
using System;
using App.DateFormatting;

namespace App.DateFormatting

{
	internal class TestConnectionOperation : AzureConnectorBase, IOperation
	{
		#region IRSBCustomOperation Members

		public void Execute(OperationContext ctx)
		{
			outputAttributes = ctx.PX();
			ConnectionAttributeCopier.CopyConnectionSettings(ctx, outputAttributes);

			try {
				ctx.Xe(new AzureTableListing(), outputAttributes);

				ctx.XA("success", "true");
				ctx.PL();
			}
			catch (System.Exception ex) {
				throw AzureOpsErrors.CreateError("Test Connection", "Connection failed: {0}", ex.Message);
			}
		}

		public string Describe()
		{
			XmlBuilder sb = new XmlBuilder();
			sb.yO("<rsb:info                     desc='Test the connection to see if we can communicate with Azure.'>");

			sb.yO("<output name='success'        desc='Whether the test was successful or not.' />");

			sb.yO("</rsb:info>");
			String base16 = sb.ToString();
			return base16;
		}

		#endregion
	}
}
