/*
 * Builds a delete request whose body holds one key element. The request node goes to the context
 * together with a DeleteResultHandler and this object. ThrowOnError raises a ConnectorException
 * carrying the result's "error" value whenever YK is false for it.
 */
namespace App.Labels
{
	internal class DeleteCommand : RequestBuilderBase, ICommandDefinition, ICommandHandler
	{
		public string Describe()
		{
			string info = "";
			return info;
		}
		public void Execute(ConnectorContext context)
		{
			Initialize(context);
			AttributeBag input = LanguageService.sM("_input");
			TextBuilder body = new TextBuilder();
			bool keyFound = false;
			AttributeBag[] columns = ResponseRows;
			// Only the first column marked isKey whose ColumnName has a non-null input value is
			// written, and later key columns are skipped. If none match, the body is empty.
			// Example: internal name "invoice_id" with input 42 writes
			// <invoice_id>42</invoice_id>.
			for (int index = 0; index < columns.Length; index++)
			{
				AttributeBag column = columns[index];
				if (!keyFound)
				{
					string internalName = column.GetAttr("other:internalname");
					string columnName = column.GetAttr("ColumnName");
					bool isKey = AttributeHelpers.V(column.GetAttr("isKey"), false);
					bool hasValue = input.GetAttr(columnName) != null;
					if (hasValue && isKey)
					{
						keyFound = true;
						body.ot("<" + internalName + ">");
						body.ot(input.GetAttr(columnName));
						body.ot("</" + internalName + ">");
					}
				}
			}
			BuildRequest("delete", body.ToString());
			context.Kt(new DeleteResultHandler(), RequestNode, this);
		}
		public void ThrowOnError(AttributeBag result)
		{
			if (!AttributeHelpers.YK(result.GetAttr("error")))
			{
				throw new ConnectorException("Delete", result.GetAttr("error"));
			}
		}
	}
}
