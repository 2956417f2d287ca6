/*
 * Turns an update input into an update request. Like the insert command, it places each column
 * that has an input value inside an itemName element, named by the column's internal name. Key
 * columns are exempt from the read-only check. HandleResponse only checks for an error.
 */
using System.Data.Common;
using System.Web.Services;
using System.Web.Services.Description;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Windows.Forms;
using EvdeFen.ADOSchema;
using EvdeFen.Cloud;
using System.Security;
using System.Web.Security;
using System.Management;

namespace App.Labels
{
	internal class FreshBooksUpdateCommand : RequestBuilderBase, ICommandDefinition, ICommandHandler
	{
		private ConnectorContext connectorContext;

		public string GetDescription()
		{
			return "";
		}

		public void Execute(ConnectorContext context)
		{
			connectorContext = context;
			Initialize(context);
			AttributeBag input = LanguageService.sM("_input");
			TextBuilder builder = new TextBuilder();
			string itemName = context.sr("itemName");
			builder.ot("<");
			builder.ot(itemName);
			builder.ot(">");
			foreach (AttributeBag column in ResponseRows)
			{
				string internalName = column.GetAttr("other:internalName");
				string columnName = column.GetAttr("ColumnName");
				bool isReadOnly = AttributeHelpers.V(column.GetAttr("IsReadOnly"), false);
				bool isKey = AttributeHelpers.V(column.GetAttr("IsKey"), false);
				bool hasValue = input.GetAttr(columnName) != null;
				// A read-only key column with a value does not throw, so its value is still
				// included in the request; any other read-only column given a value throws.
				if (hasValue && isReadOnly && !isKey)
				{
					throw new ConnectorException("Update", "Column " + columnName + " is read-only.");
				}
				if (hasValue)
				{
					builder.ot("<" + internalName + ">");
					builder.ot(SecurityElement.Escape(input.GetAttr(columnName)));
					builder.ot("</" + internalName + ">");
				}
			}
			builder.ot("</");
			builder.ot(itemName);
			builder.ot(">");
			BuildRequest("update", builder.ToString());
			context.Kt(new DeleteResultHandler(), RequestNode, this);
		}

		public void HandleResponse(AttributeBag row)
		{
			// Unlike the insert handler, nothing is passed to connectorContext and sM is never
			// called, so rows without an error end here.
			if (!AttributeHelpers.YK(row.GetAttr("error")))
			{
				throw new ConnectorException("Update", row.GetAttr("error"));
			}
		}
	}
}
