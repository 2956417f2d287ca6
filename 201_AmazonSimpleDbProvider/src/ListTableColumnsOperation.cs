/*
 * Reports the columns of a SimpleDB domain. Execute selects one item from the requested table,
 * OnRecord stores each returned item in Parameters, and WriteColumns then writes the rows. It
 * writes a fixed key row for "id", followed by one row per "amz:" attribute on the stored items.
 * If the select returns no item, only the "id" row is written.
 */
using System;

namespace AmazonSimpleDbProvider
{
	internal class ListTableColumnsOperation : OperationBase, ConnectorCommand, IOperationHost
	{
		//SYSTABLECOLUMNS
		public void Execute(RequestContext c)
		{
			// Saved before the select because WriteColumns writes its rows through this context
			// after the callbacks have filled Parameters.
			currentRequest = c;
			Initialize(c);
			ILanguageService p = (ILanguageService)c.lD("language.service");
			IQueryState _lJsoQuery = p.kH("_query");
			string _lStrTablename = "";
			string _lStrQuery = "";

			_lStrTablename = c.kZ("tablename");
			// Backticks in the table name are doubled so the name stays inside the quoted
			// identifier. For example, my`t becomes `my``t`, and a null name becomes ``. LIMIT 1
			// samples a single item.
			_lStrQuery = "SELECT * FROM `" + (_lStrTablename ?? "").Replace("`", "``") + "` LIMIT 1";
			RequestProperties.cl("query", _lStrQuery);
			// Clearing first means WriteColumns sees only the items from this select.
			Parameters.Clear();
			c.BH(new QueryItems(), RequestProperties, this);

			this.WriteColumns();
		}

		private void WriteColumns()
		{
			currentRequest.Ds("ColumnName", "id");
			currentRequest.Ds("InternalName", "id");
			currentRequest.Ds("IsKey", "true");
			currentRequest.Ds("SystemDataType", "string");
			currentRequest.Ds("IsReadOnly", "false");
			currentRequest.Ds("Description", "The primary key of the table.");
			currentRequest.kD();

			for (int i = 0; i < Parameters.w(); i++)
			{
				IQueryState _ljso = (IQueryState)Parameters.P(i);

				string[] gs = _ljso.lH("amz:*");
				for (int i_x = 0; i_x < gs.Length; i_x++)
				{
					string attName = gs[i_x];
					// Replace removes every "amz:" in the name, not only the leading one. For
					// example, "amz:color" gives "color".
					string name = attName.Replace("amz:", "");
					// The key row for "id" is always written first, so an attribute named id in
					// any casing is skipped to avoid a second row.
					if (name.ToLower().Equals("id")) continue;
					currentRequest.Ds("ColumnName", name);
					// The internal name is taken from the item's "map:" entry for the attribute.
					currentRequest.Ds("InternalName", _ljso.lQ("map:" + name));
					currentRequest.Ds("IsKey", "false");
					currentRequest.Ds("SystemDataType", "string");
					currentRequest.Ds("IsReadOnly", "false");
					currentRequest.Ds("Description", "This field is dynamic and maps to the SimpleDB column with the same name.");
					currentRequest.kD();
				}
			}
		}

		public string Describe()
		{
			StringBuilderWrapper tmpOut = new StringBuilderWrapper();
			tmpOut.le("<rsb:info                     desc='Executes a stored procedure.'>");
			tmpOut.le("<input name='*'               desc='Inputs may vary for various operations.' />");
			tmpOut.le("<output name='domain'         desc='The name of the domain.' />");
			tmpOut.le("<output name='nexttoken'      desc='The next token for the list of domains. Returned only in the last item if the number of domains exceeds \"maxdomains\". Can be passed into subsequents calls to \"amazonDbListDomains\" to retrieve more results.' />");
			tmpOut.le("</rsb:info>");
			return tmpOut.ToString();
		}

		public void OnRecord(IQueryState c)
		{
			Parameters.Add(c);
		}

		private RequestContext currentRequest;
	}
}
