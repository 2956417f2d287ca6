/*
 * Fetches one contact group. Execute resolves the endpoint and passes the selflink input,
 * ConnectorBase.o and no body to the inherited n call. It throws when FormatHelpers.jY returns
 * true for the result; otherwise it loads the result into a new ResponseCache in Navigator and
 * calls ReadFeed with GroupsTarget after that load. The endpoint and entryXml fields keep these
 * values between the steps.
 */
using App.Messaging;

namespace App.Messaging
{
	class ContactGroupGetOperation : ContactsConnector, IOperation
	{
		public void Execute( OperationContext r )
		{
			bool ab = !FormatHelpers.Y();
			if ( !ab )
			{
				FormatHelpers.li( r, null );
			}
			cfh = r;
			endpoint = i( r, DefaultProjection );
			string url = r.we("selflink");
			entryXml = n( ConnectorBase.o, null, endpoint, url, "3.0" );
			// When jY returns true for the response, nothing is loaded and
			// ContactGroupGetException is thrown.
			ab = !FormatHelpers.jY( entryXml );
			if ( !ab )
			{
				throw ErrorFactory2.Y("ContactGroupGetException", "No results were returned.");
			}

			Navigator = new ResponseCache();
			Navigator.V( true );
			Navigator.VP( "CacheContent=true" );
			Navigator.Vu( entryXml );
			// false is passed as the third argument here, where the list operations pass true.
			ReadFeed( r, GroupsTarget, false );
		}
		
		public string BuildDescription()
		{
			XmlBuilder sb = new XmlBuilder();
			sb.wN("<rsb:info desc='Gets a Google contact group.'>");
			sb.wN( ConnectorBase.P );
			sb.wN( ConnectorBase.cfk );
			sb.wN( ConnectorBase.F );
			sb.wN( ConnectorBase.cfl );
			
			//Input
			sb.wN("<input name=selflink                     desc='The self link of the contact group to get.'  req=true/>");			
			sb.wN("<input name=extendedproperties           desc='Comma separated list of the extended properties to return. Use &apos;ALL&apos; to fetch all extended properties.'  def='ALL'/>");			
			
			sb.wN( ConnectorBase.L );
			
			//Output
			sb.wN("<output name=etag                        desc='Note, the quotation marks are part of the etag.' />");
			sb.wN("<output name=id                          desc='The id of the contact group.' />");
			sb.wN("<output name=updated                     desc='The last update time.' />");
			sb.wN("<output name=group                       desc='The title of the contact group.' />");
			sb.wN("<output name=systemgroup                 desc='Determines if this group is a system group.' />");
			sb.wN("<output name=selflink                    desc='The self link of the contact group.' />");
			sb.wN("<output name=editlink                    desc='The self link of the contact group.' />");
			
			sb.wN("</rsb:info>");
			
			string s = sb.ToString();
			return s;
		}
		
		/// <summary>
		/// These fields start as empty strings and are overwritten on each Execute, so an instance
		/// carries the last call's endpoint and response.
		/// </summary>
		string endpoint = "";
		string entryXml = "";
	}
}
