/*
 * Turns an insert input into a create request and hands back the new item's id. Execute takes each
 * schema column in ResponseRows that has a value in the "_input" bag and places it inside an
 * element named by the itemName input. It then dispatches the request with this object as handler.
 * HandleResponse checks each returned row for an error and passes the id to the context.
 */
using System.Data.Common;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Web.Services.Description;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Windows.Forms;
using System.Web.Security;
using System.Security;
using EvdeFen.ADOSchema;
using EvdeFen.Cloud;
using System.Management;

namespace App.Labels
{
	internal class FreshBooksInsertCommand : RequestBuilderBase, ICommandDefinition, ICommandHandler
	{
		private ConnectorContext connectorContext;

		public string GetDescription()
		{
			return "";
		}

		public void Execute(ConnectorContext context)
		{
			this.connectorContext = context;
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
				bool hasValue = input.GetAttr(columnName) != null;
				// A read-only column that was given a value throws before any request is built;
				// read-only columns left out of the input are skipped.
				if (hasValue && isReadOnly)
				{
					throw new ConnectorException("Insert", "Column " + columnName + " is read-only.");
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
			BuildRequest("create", builder.ToString());
			RequestNode.SetAttr("RepeatElement", "/response/");
			context.Kt(new DeleteResultHandler(), RequestNode, this);
		}

		public void HandleResponse(AttributeBag row)
		{
			if (!AttributeHelpers.YK(row.GetAttr("error")))
			{
				throw new ConnectorException("Insert", row.GetAttr("error"));
			}
			// The output name is the returned itemname plus "id", and its value is read from
			// itemname plus "_id": for itemname "client", client_id is passed on as clientid.
			this.connectorContext.vs(row.GetAttr("itemname") + "id", row.GetAttr(row.GetAttr("itemname") + "_id"));
			this.connectorContext.sM();
		}
	}
}
