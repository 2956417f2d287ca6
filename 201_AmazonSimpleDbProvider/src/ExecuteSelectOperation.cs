/*
 * Runs a select against SimpleDB through the request context. If the request has an "id" input, it
 * sends a GetItem for that item in the query's table; otherwise it sends the query's "amazonquery"
 * text as QueryItems. Results come back through OnRecord, which joins multi-valued attributes and
 * writes each row. Both counters are static, so every select in the process shares them.
 */
using System;
namespace AmazonSimpleDbProvider
{
	internal class ExecuteSelectOperation : OperationBase, ConnectorCommand, IOperationHost
	{
		private static int recordCount = 0;

		//EXECUTESELECT
		public void Execute(RequestContext c)
		{
			Initialize(c);
			// The record counter is static and shared by every instance. Here it is reset
			// when no continuation token is given, so each new select starts counting anew.
			bool _m = RequestHelper.Us(c.kZ("rows@next"));
			if (_m)
			{
				recordCount = 0;
			}
			// A token from the caller is passed on as the request's "nexttoken" property.
			if (!RequestHelper.Us(c.kZ("rows@next")))
			{
				RequestProperties.cl("nexttoken", c.kZ("rows@next"));
			}
			ILanguageService p = (ILanguageService)c.lD("language.service");
			IQueryState jsoQuery = p.kH("_query");
			Parameters.Clear();
			if (!RequestHelper.Us(c.kZ("id")))
			{
				RequestProperties.cl("itemname", c.kZ("id"));
				RequestProperties.cl("domain", jsoQuery.lQ("table"));
				c.BH(new GetItem(), RequestProperties, this);
			}
			else
			{
				// Zero or a negative maxRecords means no cap. The check uses the value stored by
				// earlier calls, because the query's "limit" is read only inside this branch.
				if (maxRecords <= 0 || recordCount < maxRecords)
				{
					if (!RequestHelper.Us(jsoQuery.lQ("limit")))
					{
						maxRecords = RequestHelper.UL(jsoQuery.lQ("limit"));
					}
					RequestProperties.cl("query", jsoQuery.lQ("amazonquery"));
					c.BH(new QueryItems(), RequestProperties, this);
				}
			}
		}

		public string Describe()
		{
			StringBuilderWrapper tmpOut = new StringBuilderWrapper();
			tmpOut.le("<rsb:info                     desc='Executes a stored procedure.'>");
			tmpOut.le("<input name='*'               desc='Inputs may vary for various operations.' />");
			tmpOut.le("<output name='result'         desc='Whether or not the table was deleted.' />");
			tmpOut.le("</rsb:info>");
			return tmpOut.ToString();
		}

		/// <summary>
		/// Called for each returned item. For example, attribute "color" with values red and blue
		/// becomes "red,blue". Single-valued attributes and "id" are left as they are. Once
		/// recordCount reaches a positive maxRecords, later items are dropped without writing a
		/// row.
		/// </summary>
		public void OnRecord(IQueryState c)
		{
			if (maxRecords <= 0 || recordCount < maxRecords)
			{
				recordCount++;
				string[] attrs = c.kl();
				for (int i = 0; i < attrs.Length; i++)
				{
					string attr = attrs[i];
					if (!attr.Equals("id"))
					{
						if (c.lX(attr) > 1)
						{
							string attrsList = "";
							for (int j = 0; j < c.lX(attr); j++)
							{
								attrsList += c.ck(attr, j);
								if (j < c.lX(attr) - 1)
								{
									attrsList += ",";
								}
							}
							c.cl(attr, attrsList);
						}
					}
				}
				// Copying the item's next token into "rows@next" lets a caller send it back to
				// continue the select.
				if (!RequestHelper.Us(c.lQ("meta:nexttoken")))
				{
					c.cl("rows@next", c.lQ("meta:nexttoken"));
				}
				Context.kD();
			}
		}

		private static int maxRecords = 0;
	}
}
