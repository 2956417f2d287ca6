/*
 * Lists the account's table names. Execute hands a nested AzureTableListing to ctx.RV, with this
 * object as the IRowHandler. ReadTableName writes the az:table attribute of each row it receives
 * as one tablename row.
 */
using System;
using App.DateFormatting;


namespace App.DateFormatting

{
	internal class ListTablesOperation : AzureConnectorBase, IOperation, IRowHandler
	{
		#region IRSBCustomOperation Members

		public string Describe()
		{
			XmlBuilder sb = new XmlBuilder();
			sb.yO("<rsb:info                     desc='Returns the columns for a specified table.'>");

			sb.yO("<input name='*'               desc='Various connection string properties may change' />");

			sb.yO("<output name='TableName'      desc='The table name.' />");

			sb.yO("</rsb:info>");
			String base16 = sb.ToString();
			return base16;
		}

		public void Execute(OperationContext ctx)
		{
			InitializeContext(ctx);
			ctx.RV(new AzureTableListing(), outputAttributes, this);
		}

		public void ReadTableName(RowData row)
		{
			host.XA("tablename", row.GetAttr("az:table"));
			host.PL();
		}

		#endregion
	}
}
