/*
 * Deletes a contact group. Execute runs the same FormatHelpers.Y check as the other operations and
 * then passes the whole context to the inherited SaveContact. BuildDescription lists editlink as
 * required and etag as optional.
 */
using System.Xml.XPath;

using App.Messaging;

namespace App.Messaging
{
	class ContactGroupDeleteOperation : ContactsConnector, IOperation
	{
		public void Execute( OperationContext r )
		{
			bool ab = !FormatHelpers.Y();
			if ( !ab )
			{
				FormatHelpers.li( r, null );
			}
			// Unlike its siblings, this operation sets neither cfh nor Navigator itself before the
			// call.
			this.SaveContact( r );
		}
		
		public string BuildDescription()
		{
			XmlBuilder sb = new XmlBuilder();
			sb.wN("<rsb:info desc='Deletes a Google contact group.'>");
			sb.wN( ConnectorBase.P );
			sb.wN( ConnectorBase.cfk );
			sb.wN( ConnectorBase.F );
			sb.wN( ConnectorBase.cfl );
			
			//Input
			sb.wN("<input  name=editlink              desc='The editlink of the contact/contact group.'   req='true'/>");
			sb.wN("<input  name=etag                  desc='Before deleting the item checks if the item has been changed.' />");
			
			sb.wN( ConnectorBase.L );
			sb.wN("<output name=success               desc='True if the contact group is deleted.' />");
			sb.wN("</rsb:info>");

			string s = sb.ToString();
			return s;
		}
	}
}
