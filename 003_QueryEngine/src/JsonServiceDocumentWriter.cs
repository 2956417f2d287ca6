/*
 * Writes the JSON form of an OData service document, picking one of three layouts by comparing the
 * version held in base.H against ODataVersion thresholds. The header opens a JSON array, each
 * WriteEntry call adds one item, and the footer closes the array, so entries belong between those
 * two calls.
 */
using System;


namespace QueryEngine
{
	//Serializer for json feed format of odata service document
	//v3:{"EntitySets":["AllColumnTypesAggregatesTests","ByteTests","DateTimeTests","DecimalTests","FloatTests","GuidTests","Int16Tests","Int32Tests","Int64Tests","StringTests","TimeTests","TimeSpanTests","AllColumnTypesAggregates_x0020_@TESTS"]}
	//v4:{"@odata.context":"http://host:port/service.svc/$metadata","value":[{"name":"Incident","url":"Incident"},{"name":"IncidentType","url":"IncidentType"}]}
	
	internal sealed class JsonServiceDocumentWriter : ServiceDocumentWriter
	{
#region Protected members
		public override void WriteEntry( PageContext odataUri, KeywordEntry entity )
		{
			//////////////////// service document
			if( !bxe )	// not metadata only request
				r( odataUri );

			// Null entries, entries whose name fails MetadataHelper.Hs, and FunctionImport kinds
			// are skipped.
			if( !( entity == null || MetadataHelper.Hs( entity.n( "odata:name" ) ) || NameResolver.a( entity.n( "odata:kind" ), "FunctionImport" ) ) )

			{
				// Skipped entries leave entryCount unchanged, so commas go only between entries
				// that were actually written.
				if( entryCount > 0 )
					bxd.eW(",");

				// Above ODataVersion.i each item is an object with name, kind and url fields, with
				// url repeating the name. Above W each item has name and url. Otherwise each item
				// is a bare quoted name.
				if( base.H > ODataVersion.i )
					bxd.eW( "{\"name\":\"" + JsonEscaper.l( entity.n( "odata:name" ) ) + "\",\"kind\":\"" + JsonEscaper.l( entity.n( "odata:kind" ) ) +  "\",\"url\":\"" + JsonEscaper.l( entity.n( "odata:name" ) ) + "\"}" );
				else if( base.H > ODataVersion.W )
					bxd.eW( "{\"name\":\"" + JsonEscaper.l( entity.n( "odata:name" ) ) + "\",\"url\":\"" + JsonEscaper.l( entity.n( "odata:name" ) ) + "\"}" );
				else
					bxd.eW( "\"" ).eW( JsonEscaper.l( entity.n( "odata:name") ) ).eW( "\"" );

				entryCount ++;
			}

			WV( odataUri );
		}
		
		protected internal override bool CanWriteInline()
		{
			const bool canWrite = true;

			return canWrite;
		}

        protected internal override string GetContentType(PageContext odataUri) 
		{
            const String contentType = "application/json;charset=utf-8";
            
            return contentType;
        }

		protected internal override void WriteHeader( String title )

		{
			// Both newer forms open a "value" array after a context key that points at G plus
			// "$metadata".
			if( base.H >= ODataVersion.d )
				bxd.eW( "{\"@odata.context\":\"" + G + "$metadata\",\"value\":[" );

			else if( base.H > ODataVersion.W )
				bxd.eW( "{\"odata.metadata\":\"" + G + "$metadata\",\"value\":[" );

			else
			{	
				bxd.eW( "{\r\n" );
				bxd.eW( "" );

				bxd.eW( "\"EntitySets\" : [\r\n" );
			}
		}
		
		protected internal override void WriteFooter()
		{
			// This uses the same W threshold as the entries, so "]}" closes the "value" array.
			if( base.H > ODataVersion.W )
				bxd.eW( "]}" );
			else
			{
				bxd.eW( "\r\n]" );
				bxd.eW( "\r\n}" );
				bxd.eW( "\r\n}" );
			}
		}

		private int entryCount = 0;
#endregion
	}
}
