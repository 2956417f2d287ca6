/*
 * Updates a contact group in two round trips. Execute first passes the editlink input to the
 * inherited n call, loads the result into Navigator, and takes the ContactGroupEntry that
 * ReadGroup returns once that load is done. Inputs then change the name and extended properties on
 * that builder. Finally, builder.x(), ConnectorBase.q, builder.E() and an If-Match entry go to the
 * inherited k call, whose result replaces the cache content and is read by ReadFeed.
 */
using App.Messaging;

namespace App.Messaging
{
	class ContactGroupUpdateOperation : ContactsConnector, IOperation
	{
		public void Execute( OperationContext r )
		{
			bool ab = !FormatHelpers.Y();
			if ( !ab )
			{
				FormatHelpers.li( r, null );
			}

			cfh = r;
			
			string endpoint = i(r, DefaultProjection);
			string editlink = r.we("editlink");	
			
			string entryXml = n(
				ConnectorBase.o,
				null,
				endpoint,
				editlink,
				"3.0"
			);

			// When FormatHelpers.jY returns true for the fetched entry, the update stops before k
			// is ever called.
			ab = !FormatHelpers.jY( entryXml );
			if ( !ab )
			{
				throw ErrorFactory2.Y("ContactGroupUpdateException", "The contact group specified cannot be found.");
			}
			Navigator = new ResponseCache();
			Navigator.V( true );
			Navigator.VP( "CacheContent=true" );
			Navigator.Vu( entryXml );

			ContactGroupEntry builder = ReadGroup( r, "/entry" );

			string etag = r.we("etag");
			QueryParameters dict = new QueryParameters();
			// The If-Match entry carries etag when jY returns false for it and "*" otherwise.
			// Under HTTP, If-Match "*" matches any current version, while an etag limits the write
			// to that version.
			ab = FormatHelpers.jY( etag );
			if ( !ab )
			{
				dict.D( "If-Match", etag );
			}
			else
			{
				dict.D( "If-Match", "*" );
			}

			string group = r.we("group");
			// Only null skips builder.j; an empty string is still passed to it, whereas create
			// rejects empty names.
			ab = group != null;
			if ( ab )
			{
				builder.j( group );
			}
			
			//Add extended properties
			int extendedPropertyNameCount = r.wt( "extendedpropertyname" );
			int extendedPropertyValueCount = r.wt( "extendedpropertyvalue" );
			int extendedPropertyTypeCount = r.wt( "extendedpropertytype" );
			ab = extendedPropertyNameCount == extendedPropertyValueCount;
			if ( !ab )
			{
				throw ErrorFactory2.Y("ContactGroupUpdateException", "The ExtendedPropertyName count must equal the ExtendPropertyValue count.");
			}

			for( int n = 0; n < extendedPropertyNameCount; n++ )
			{
				string name = r.vU( "extendedpropertyname", n );
				string v = r.vU( "extendedpropertyvalue", n );
				ExtendedPropertyKind type = n < extendedPropertyTypeCount ? ExtendedPropertyKind.j( r.vU( "extendedpropertytype", n ) ) : ExtendedPropertyKind.B;
				// Each name goes through builder.Q before KP, which create does not do; the count
				// check and type fallback match create.
				builder.Q( name );
				builder.KP( name, v, type );
			}
			
			entryXml = k(
				ConnectorBase.q,
				builder.x(),
				endpoint,
				builder.E(),
				dict,
				"3.0"
			);
			
			// The same ResponseCache is reused: G is called, then the same V, VP and Vu sequence
			// runs with the k result.
			Navigator.G();
			Navigator.V( true );
			Navigator.VP( "CacheContent=true" );
			Navigator.Vu( entryXml );
			// success is written before ReadFeed, so it is already set if ReadFeed throws.
			r.vL("success", "true");
			ReadFeed( r, GroupsTarget, false );
		}
		
		public string BuildDescription()
		{
			XmlBuilder sb = new XmlBuilder();
			sb.wN("<rsb:info desc='Updates a Google contact group.'>");
			sb.wN( ConnectorBase.P );
			sb.wN( ConnectorBase.cfk );
			sb.wN( ConnectorBase.F );
			sb.wN( ConnectorBase.cfl );
			
			//Input
			sb.wN("<input name=editlink                     desc='The editlink of the contact you want to update.' req=true />");
			sb.wN("<input name=group                        desc='The name of the contact group.' />");
			sb.wN("<input name=etag                         desc='Sets this tag to avoid overwriting other ones&apos; modifications of the contact. Use the ContactGet operation to get the ETag of the contact.' />");
			sb.wN("<input name=extendedpropertytype#        desc='The type of the extended property to associate with the group.'  values='KEYVALUEPAIR, XMLBLOB'  def='KEYVALUEPAIR' />");
			sb.wN("<input name=extendedpropertyname#        desc='The name of the extended property to associate with the group. Each group may have at most ten (10) extended properties associated.' />");
			sb.wN("<input name=extendedpropertyvalue#       desc='The value of the extended property to associate with the group. Each group may have at most ten (10) extended properties associated.' />");
			
			sb.wN( ConnectorBase.L );
	
			//Output
			sb.wN("<output name=success                     desc='True if the contact is updated successfully.' />");
			sb.wN("<output name=etag                        desc='Note, the quotation marks are part of the etag.' />");
			sb.wN("<output name=id                          desc='The id of the contact group.' />");
			sb.wN("<output name=updated                     desc='The last update time.' />");
			sb.wN("<output name=group                       desc='The title of the contact group.' />");
			sb.wN("<output name=systemgroup                 desc='Determines if this group is a system group.' />");
			sb.wN("<output name=selflink                    desc='The self link of the contact group.' />");
			sb.wN("<output name=editlink                    desc='The edit link of the contact group.' />");
			
			sb.wN("</rsb:info>");
			
			string s = sb.ToString();
			return s;
		}
	}
}
