/*
 * Lists contacts. Execute picks the feed URL from the domain input and turns the optional paging,
 * date, group, showdeleted and query inputs into QueryParameters. It joins them with BuildQueryUrl
 * and passes the URL to the inherited n call. The result goes into a new ResponseCache in
 * Navigator, and ReadFeed is called with ContactsTarget. Each optional value is added only when
 * FormatHelpers.jY returns false for it. The endpoint and feedXml fields keep the last call's
 * values.
 */
using System;
using App.Messaging;

namespace App.Messaging
{
	class ContactListOperation : ContactsConnector, IOperation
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

			string domain;
			// Because of the negation through ab, DefaultContactsFeedUrl is used when jY returns
			// true for domain; otherwise the domain value goes through BuildFeedUrl.
			ab = !FormatHelpers.jY( r.we("domain") );
			if ( !ab )
			{
				domain = DefaultContactsFeedUrl;
			}
			else
			{
				domain = ContactsConnector.BuildFeedUrl( r.we("domain") );
			}
			
			QueryParameters dict = new QueryParameters();
			string s;
			
			s = r.we("maxresults");
			ab = FormatHelpers.jY( s );
			if ( !ab )
			{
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
				// If x throws, s is left as the original r.we value, which the
				// ContactListException message then quotes.
				try
				{
					s = x( s );
				}
				catch( Exception exc )
				{
					throw ErrorFactory2.Y( "ContactListException", "The date [{0}] cannot be parsed.", s );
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
					throw ErrorFactory2.Y( "ContactListException", "The date [{0}] cannot be parsed.", s );
				}
				dict.D( "updated-max", s );
			}
		
			s = r.we("group");
			ab = FormatHelpers.jY( s );
			if ( !ab )
			{
				// group and query are passed through unconverted, under the keys group and q.
				dict.D( "group", s );
			}
			
			s = r.we("showdeleted");
			ab = FormatHelpers.jY( s );
			if ( !ab )
			{
				dict.D( "showdeleted", "" + ValueConverter.l( s ) );
			}

			s = r.we("query");
			ab = FormatHelpers.jY( s );
			if ( !ab )
			{
				dict.D( "q", s );
			}

			// domain here is the chosen feed URL, not the raw domain input.
			string args = BuildQueryUrl( domain, dict );
			
			feedXml = n( ConnectorBase.o, null, endpoint, args, "3.0" );
			ab = !FormatHelpers.jY( feedXml );
			if ( !ab )
			{
				throw ErrorFactory2.Y("ContactListException", "No results were returned.");
			}

			Navigator = new ResponseCache();
			Navigator.V( true );
			Navigator.VP( "CacheContent=true" );
			Navigator.Vu( feedXml );
			// true is passed as ReadFeed's third argument, as in the group list.
			ReadFeed( r, ContactsTarget, true );
		}
		
		public string BuildDescription()
		{
			XmlBuilder sb = new XmlBuilder();
			sb.wN("<rsb:info desc='Lists Google contacts.'>");
			sb.wN( ConnectorBase.P );
			sb.wN( ConnectorBase.cfk );
			sb.wN( ConnectorBase.F );
			sb.wN( ConnectorBase.cfl );
			sb.wN( ConnectorBase.u );
			
			//Input
			sb.wN("<input  name=startindex                  desc='The 1-based index of the first result to be retrieved.' />");
			sb.wN("<input  name=startmodifieddate           desc='The lower bound on entry update dates.(yyyy-MM-dd)' />");
			sb.wN("<input  name=endmodifieddate             desc='The upper bound on entry update dates.(yyyy-MM-dd)' />");
			sb.wN("<input  name=showdeleted                 desc='Include deleted contacts in the returned contacts feed'  values='TRUE,FALSE' def='FALSE'/>");
			sb.wN("<input  name=group                       desc='The group id constrains the results to only the contacts belonging to the group specified.' />");
			sb.wN("<input  name=query                       desc='Fulltext query on all contacts data fields.' />");
			sb.wN("<input  name=domain                      desc='If specified, determines whether or not to list domain contacts. Ex: example.com' />");
			sb.wN("<input name=userdefinedfields            desc='Comma separated list of the user defined fields to return. Use &apos;ALL&apos; to fetch all user defined fields.'  def='ALL' />");
			sb.wN("<input name=extendedproperties           desc='Comma separated list of the extended properties to return. Use &apos;ALL&apos; to fetch all extended properties.'  def='ALL' />");
			
			sb.wN( ConnectorBase.L );
			// The contact output fields come from ContactsConnector.OutputFieldsXml rather than
			// being listed here, and the paging outputs follow them.
			sb.wN( ContactsConnector.OutputFieldsXml );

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
