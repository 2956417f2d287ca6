/*
 * Updates one SimpleDB item. A table name from the parsed query and an "ID" input are required;
 * without either it throws. It runs a column-map query for the table and keeps each column's
 * internal name under "map:<ColumnName>". Request inputs other than "table" and "@x-http-method"
 * become "attrs:" values, and then one PutAttributes request is sent for that item in that domain.
 */
using System;
namespace AmazonSimpleDbProvider
{
	internal class ExecuteUpdateOperation : OperationBase, ConnectorCommand, IOperationHost
	{
		/// <summary>
		/// Set in Execute so that OnRecord can return it in the result row.
		/// </summary>
		private string itemId = "";
		//EXECUTEUPDATE
		public void Execute(RequestContext c)
		{
			string paramName = "";
			string colName = "";
			Initialize(c);
			if (!RequestHelper.Us(c.kZ("rows@next")))
			{
				RequestProperties.cl("nexttoken", c.kZ("rows@next"));
			}
			ILanguageService p = (ILanguageService)c.lD("language.service");
			ConnectionProperties = p.kH("_connection");
			IQueryState jso = p.kH("_query");
			if (RequestHelper.Us(jso.lQ("table")))
			{
				throw DynamoDbMessages.CreateError("SimpleDB Exception", "The Domain must be specified to update a row in Amazon Simple DB.", new object[0]);
			}

			string tableName = jso.lQ("table");
			IQueryState jsoConn = Context.ki();
			jsoConn.cl("query:table", tableName);
			jsoConn.cl("connectionobject", ConnectionProperties.lQ("connectionobject"));

			IQueryState[] props = Context.Do(new ColumnMapQuery(), jsoConn);
			for (int index = 0; index < props.Length; index++)
			{
				// Each column-map row pairs a ColumnName with an InternalName. For example,
				// ColumnName "Price" with InternalName "price_v" is stored as map:Price = price_v.
				paramName = "map:" + props[index].lQ("ColumnName");
				colName = props[index].lQ("InternalName");
				if (!(RequestHelper.Us(paramName) || RequestHelper.Us(colName)))
				{
					RequestProperties.cl(paramName, colName);
				}
			}

			if (!RequestHelper.Us(c.kZ("ID")))
			{
				this.itemId = c.kZ("ID");
			}
			else
			{
				throw DynamoDbMessages.CreateError("SimpleDB Exception", "The ID must be specified to update a row in Amazon Simple DB.", new object[0]);
			}

			string[] attrs = c.nZ().kl();
			for (int i = 0; i < attrs.Length; i++)
			{
				string attr = attrs[i];
				// Every other name from c.nZ().kl(), "ID" included, is written as an
				// "attrs:<name>" property, and its name is also set under "replace#".
				if (!attr.Equals("table") && !attr.Equals("@x-http-method"))
				{
					RequestProperties.cl("attrs:" + attr, c.kZ(attr));
					RequestProperties.cl("replace#", attr);
				}
			}

			RequestProperties.cl("domain", tableName);
			RequestProperties.cl("itemname", this.itemId);
			Parameters.Clear();
			c.BH(new PutAttributes(), RequestProperties, this);
		}

		public string Describe()
		{
			StringBuilderWrapper tmpOut = new StringBuilderWrapper();
			tmpOut.le("<rsb:info                     desc='Executes a stored procedure.'>");
			tmpOut.le("<input name='*'               desc='Inputs may vary for various operations.' />");
			tmpOut.le("<output name='result'         desc='Whether or not teh table was deleted.' />");
			tmpOut.le("</rsb:info>");
			return tmpOut.ToString();
		}

		/// <summary>
		/// Each record from PutAttributes yields one output row that holds only the updated item's
		/// ID.
		/// </summary>
		public void OnRecord(IQueryState c)
		{
			Context.Ds("ID", this.itemId);
			Context.kD();
		}
	}
}
