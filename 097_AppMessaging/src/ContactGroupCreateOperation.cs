/*
 * Creates a contact group. Execute checks the group input and builds a ContactGroupEntry holding
 * the name and any indexed extended properties. It passes builder.x() and DefaultGroupsFeedUrl to
 * the inherited n call and loads the result into a new ResponseCache kept in Navigator. After that
 * load, TryFindValue is called for the self and edit link paths, and each value it leaves in attrs
 * is passed to r.vL. BuildDescription returns the static description of these inputs and outputs.
 */
using System;
using App.Messaging;

namespace App.Messaging
{
	class ContactGroupCreateOperation: ContactsConnector, IOperation
	{
		public void Execute( OperationContext r )
		{
			// li runs with r only when FormatHelpers.Y() returns true; the double negation through
			// ab keeps that meaning.
			bool ab = !FormatHelpers.Y();
			if ( !ab )
			{
				FormatHelpers.li( r, null );
			}
			cfh = r;
			string group = r.we( "group" );
			// A null or empty group name is rejected before any entry is built.
			ab = group != null && !group.Equals( "" );
			if ( !ab )
			{
				throw ErrorFactory2.Y("ContactGroupCreate", "The name of the group must be specified.");
			}
			
			ContactGroupEntry builder = new ContactGroupEntry();
			builder.j( group );
			
			//Add extended properties
			int extendedPropertyNameCount = r.wt( "extendedpropertyname" );
			int extendedPropertyValueCount = r.wt( "extendedpropertyvalue" );
			int extendedPropertyTypeCount = r.wt( "extendedpropertytype" );
			// Types may be fewer than names and values, but names and values must pair one to one
			// by index.
			ab = extendedPropertyNameCount == extendedPropertyValueCount;
			if ( !ab )
			{
				throw ErrorFactory2.Y("ContactGroupCreate", "The ExtendedPropertyName count must equal the ExtendPropertyValue count.");
			}

			for( int n = 0; n < extendedPropertyNameCount; n++ )
			{
				string name = r.vU( "extendedpropertyname", n );
				string v = r.vU( "extendedpropertyvalue", n );
				// An index past the type count falls back to ExtendedPropertyKind.B. With three
				// names, three values and one type, index 0 uses the parsed type and indexes 1 and
				// 2 use B.
				ExtendedPropertyKind type = n < extendedPropertyTypeCount ? ExtendedPropertyKind.j( r.vU( "extendedpropertytype", n ) ) : ExtendedPropertyKind.B;
				builder.KP( name, v, type );
			}

			string endpoint = i( r, DefaultProjection );
			string xml = n( ConnectorBase.cfn, builder.x(), endpoint, ContactsConnector.DefaultGroupsFeedUrl, "3.0" );
			
			Navigator = new ResponseCache();
			Navigator.V( true );
			Navigator.VP( "CacheContent=true" );
			Navigator.Vu( xml );
			r.vL("success", "true");

			const string selfLinkHref = "/entry/link[@rel=\"self\"]";
			const string editLinkHref = "/entry/link[@rel=\"edit\"]";
			// One array slot serves both lookups, and each result goes to r.vL right after its own
			// TryFindValue call, before the next call uses the slot.
			string[] attrs = new string[ 1 ];
			TryFindValue( selfLinkHref, "href", attrs );
			r.vL( "selflink", attrs[ 0 ] );
			TryFindValue( editLinkHref, "href", attrs );
			r.vL( "editlink", attrs[ 0 ] );
			i();
		}
		
		public string BuildDescription()
		{
			XmlBuilder sb = new XmlBuilder();
			sb.wN("<rsb:info desc='Creates a Google contact group.'>");
			sb.wN( ConnectorBase.P );
			sb.wN( ConnectorBase.cfk );
			sb.wN( ConnectorBase.F );
			sb.wN( ConnectorBase.cfl );
			
			//Input
			sb.wN("<input name=group                  desc='The name of the group.'  req=true/>");			
			sb.wN("<input name=extendedpropertytype#  desc='The type of the extended property to associate with the group.'  values='KEYVALUEPAIR, XMLBLOB'  def='KEYVALUEPAIR' />");
			sb.wN("<input name=extendedpropertyname#  desc='The name of the extended property to associate with the group. Each group may have at most ten (10) extended properties associated.' />");
			sb.wN("<input name=extendedpropertyvalue# desc='The value of the extended property to associate with the group. Each group may have at most ten (10) extended properties associated.' />");
			
			sb.wN( ConnectorBase.L );
			
			//Output
			sb.wN("<output name=success               desc='True if the contact is created successfully.' />");
			sb.wN("<output name=selflink              desc='The selflink of the contact.'/>");
			sb.wN("<output name=editlink              desc='The editlink of the contact.'/>");
			
			sb.wN("</rsb:info>");

			string s = sb.ToString();
			return s;
		}
	}
}
