/*
 * Lists contact groups. Execute turns the optional paging, date-range and showdeleted inputs into
 * QueryParameters and joins them to DefaultGroupsFeedUrl with BuildQueryUrl. It passes that URL to
 * the inherited n call and loads the result into a new ResponseCache for ReadFeed. Each value
 * returned by r.we is added only when FormatHelpers.jY returns false for it. The endpoint and
 * feedXml fields hold the values of the last Execute.
 */
using System;
using System.Xml.XPath;
using App.Messaging;

namespace App.Messaging
{
	class ContactGroupListOperation : ContactsConnector, IOperation
	{
		public void Execute( OperationContext r )
		{
			bool ab = !FormatHelpers.Y();
			if ( !ab )
			{
				FormatHelpers.li( r, null );
			}
			cfh = r;
			
			this.endpoint = i( r, DefaultProjection );
			string args = DefaultGroupsFeedUrl;

			QueryParameters dict = new QueryParameters();
			string s;
			
			s = r.we("maxresults");
			ab = FormatHelpers.jY( s );
			if ( !ab )
			{
				// max-results is sent as the text of ValueConverter.n's result; the empty string
				// prefix forces the conversion to string.
				dict.D( "max-results", "" + ValueConverter.n( s ) );
			}
			
			s = r.we("startindex");
			ab = FormatHelpers.jY( s );
			if ( !ab )
			{
				dict.D( "start-index", "" + ValueConverter.n( s ) );
			}

			s = r.we("startmodifieddate");
			ab = FormatHelpers.jY( s );
			if ( !ab )
			{
				// The result of x(s) is assigned only if x returns. When it throws, s still holds
				// the original r.we value, and the error message is built with it.
				try
				{
					s = x( s );
				}
				catch( Exception exc )
				{
					throw ErrorFactory2.Y( "ContactGroupListException", "The date [{0}] cannot be parsed.", s );
				}
				dict.D( "updated-min", s );
			}
			
			s = r.we("endmodifieddate");
			ab = FormatHelpers.jY( s );
			if ( !ab )
			{
				try
				{
					s = x( s );
				}
				catch( Exception exc )
				{
					throw ErrorFactory2.Y( "ContactGroupListException", "The date [{0}] cannot be parsed.", s );
				}
				// The upper bound takes the same conversion and error path as the lower one, but
				// under updated-max.
				dict.D( "updated-max", s );
			}
		
			s = r.we("showdeleted");
			ab = FormatHelpers.jY( s );
			if ( !ab )
			{
				dict.D( "showdeleted", "" + ValueConverter.l( s ) );
			}
			
			// With no optional inputs set, BuildQueryUrl receives DefaultGroupsFeedUrl and an
			// empty dict.
			args = BuildQueryUrl( args, dict );
			
			this.feedXml = n( ConnectorBase.o, null, this.endpoint, args, "3.0" );
			ab = !FormatHelpers.jY( this.feedXml );
			if ( !ab )
			{
				throw ErrorFactory2.Y("ContactGroupListException", "No results were returned.");
			}

			Navigator = new ResponseCache();
			Navigator.V( true );
			Navigator.VP( "CacheContent=true" );
			Navigator.Vu( this.feedXml );
			// true is passed as ReadFeed's third argument, where the single-group operations pass
			// false.
			ReadFeed( r, GroupsTarget, true );
		}
		
		public string BuildDescription()
		{
			XmlBuilder sb = new XmlBuilder();
			sb.wN("<rsb:info desc='Lists Google contact groups.'>");
			sb.wN( ConnectorBase.P );
			sb.wN( ConnectorBase.cfk );
			sb.wN( ConnectorBase.F );
			sb.wN( ConnectorBase.cfl );
			// ConnectorBase.u is added here and in the contact list, but not in the single-group
			// descriptions.
			sb.wN( ConnectorBase.u );
			
			//Input
			sb.wN("<input  name=startindex                  desc='The 1-based index of the first result to be retrieved.' />");
			sb.wN("<input  name=extendedproperties          desc='Comma separated list of the extended properties to return. Use &apos;ALL&apos; to fetch all extended properties.'  def='ALL'/>");					
			sb.wN("<input  name=startmodifieddate           desc='The lower bound on entry update dates.(yyyy-MM-dd)' />");
			sb.wN("<input  name=endmodifieddate             desc='The upper bound on entry update dates.(yyyy-MM-dd)' />");
			sb.wN("<input  name=showdeleted                 desc='Include deleted contact groups in the returned contacts feed'  values='TRUE,FALSE' def='FALSE'/>");
			
			sb.wN( ConnectorBase.L );
			
			//Output
			sb.wN("<output name=etag                        desc='Note, the quotation marks are part of the etag.' />");
			sb.wN("<output name=id                          desc='The id of the contact group.' />");
			sb.wN("<output name=updated                     desc='The last update time.' />");
			sb.wN("<output name=group                       desc='The title of the contact group.' />");
			sb.wN("<output name=systemgroup                 desc='Determines if this group is a system group.' />");			
			sb.wN("<output name=selflink                    desc='The self link of the contact.' />");			
			
			sb.wN("<output name=totalresults                desc='The total results returned by the query.' />");
			sb.wN("<output name=startindex                  desc='The index of the first result.' />");
			sb.wN("<output name=itemsperpage                desc='The items in one page.' />");
			sb.wN("<output name=nextindex                   desc='The next index to retrieve next page.' />");
			sb.wN("</rsb:info>");
			
			string s = sb.ToString();
			return s;
		}

		string endpoint = "";
		string feedXml = "";
	}
}
