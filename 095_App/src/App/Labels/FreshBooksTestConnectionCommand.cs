/*
 * Tests a connection with one fixed request: a POST with an XML content type and the connection
 * settings applied. Its body is a client.list call for page 1 with 10 per page, run through
 * context.vM with no handler from this class.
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
	internal class FreshBooksTestConnectionCommand : RequestBuilderBase, ICommandDefinition
	{
		private AttributeBag connectionInfo;

		public string GetDescription()
		{
			return "";
		}

		public void Execute(ConnectorContext context)
		{
			ILanguageService languageService = (ILanguageService)context.sz("language.service");
			this.connectionInfo = languageService.sM("_connection");
			Context = context;
			AttributeBag request = context.so();
			request.SetAttr("contenttype", "application/xml");
			request.SetAttr("method", "POST");
			ConnectionConfigurator.ApplyConnectionSettings(context, request);
			// The body is fixed, so no input changes which clients, or how many, are requested.
			request.SetAttr("data", "<?xml version=\"1.0\" encoding=\"utf-8\"?><request method=\"client.list\"><page>1</page><per_page>10</per_page></request>");
			context.vM(new DeleteResultHandler(), request);
		}
	}
}
