/*
 * Describes and runs an operation on an XML handle: GetDescription returns a descriptor declaring
 * one required input, handle, and Execute passes that input's value to XmlDocumentHandles.f.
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
	internal class FreshBooksXmlEndCommand : ICommandDefinition
	{
		public string GetDescription()
		{
			string description = "<rsb:info desc='End read or write an XML document. '> <input name='handle' desc='The handle of the specified XML reader.' required='true' /></rsb:info>";
			return description;
		}

		public void Execute(ConnectorContext context)
		{
			XmlDocumentHandles.f(context.sr("handle"));
		}
	}
}
