/*
 * Updates SharePoint list items in one of two modes. When itemcount is given, it fills a batch of
 * items whose fields come from the fieldname array and whose values are converted by format, then
 * returns the raw SOAPResponse. Otherwise it updates the single item named by itemid from parallel
 * name and value arrays and reports one affected row. Both modes share the same qFq client and
 * send once through client.w.
 */
using System;

namespace rso200w {
	class tLM : vq , typ {
		ipA context;
		public void qn( ipA ctx ) {
			this.context = ctx;
			qFq client = new qFq( this );
			tst.T( ctx , client );
			if ( BW.U( ) ) {
				BW.KF( ctx , null );
				client.gk( "UsePlatformHTTPClient=true" );
			}
			tst.AS( "list" , ctx );
			tst.AS( "itemid" , ctx );
			try {
				bool isEmpty = false;
				client.a( ctx.hy( "list" ) );
				isEmpty = BW.wy( ctx.hy( "continueonerror" ) );
				if ( !isEmpty ) {
					client.gk( ( ( "ContinueOnError=" + ctx.hy( "continueonerror" ) ) ) );
				}
			} catch ( qFA ex ) {
				tst.L( ctx , client , ( System.Exception )ex );
				tst.AQ( ctx , ex );
			}
			int nameCount = ctx.hM( "name" );
			int valueCount = ctx.hM( "value" );
			// The name and value arrays are paired by index, so mismatched counts throw before any
			// item is built.
			if ( nameCount != valueCount ) {
				throw tLG.H( "SharePoint Exception" , "Your parameter names and values must contain the same number of entries." );
			}
			try {
				if ( !BW.wy( ctx.hy( "itemcount" ) ) ) {
					int itemCount = BW.wk( ctx.hy( "itemcount" ) );
					for ( int item = 0 ; item < itemCount ; item++ ) {
						client.T( );
						client.O( item , ctx.hM( "fieldname" ) );
						for ( int field = 0 ; field < client.v( item ) ; field++ ) {
							client.p( item , field );
							string fieldName = ctx.Ay( "fieldname" , field );
							client.r( item , fieldName );
							string value = ctx.Ay( client.i( item ) , item );
							// Values that pass BW.wy become "". Others go through BW.mE before
							// format conversion.
							value = !BW.wy( value ) ? BW.mE( value ) : "";
							string format = BW.Fe( ctx.Ay( "format" , field ) , "String" );
							if ( !BW.wy( format ) ) {
								// Format is lowercased first, so "DateTime" matches "datetime".
								// Dates are converted by tst.U only when a value is present. For
								// booleans, a value that BW.FK accepts becomes "1", and anything
								// else becomes "0".
								format = format.ToLower( );
								if ( format.Equals( "datetime" ) && !BW.wy( value ) ) {
									value = tst.U( value );
								} else if ( format.Equals( "boolean" ) ) {
									value = BW.FK( value , false ) ? "1" : "0";
								}
							}
							client.m( item , value );
						}
					}
				} else {
					client.T( );
					// Single mode: slot 0 carries ID = itemid and each pair shifts up by one. For
					// example, two names Title and Status give three slots: 0 ID, 1 Title, 2
					// Status.
					int item = client.Q( ) - 1;
					client.O( item , valueCount + 1 );
					client.p( item , 0 );
					client.r( item , "ID" );
					client.m( item , ctx.hy( "itemid" ) );
					for ( int index = 0 ; index < valueCount ; index++ ) {
						string value = tst.AT( ctx.Ay( "value" , index ) , BW.Fe( ctx.Ay( "format" , index ) , "String" ) );
						client.p( item , index + 1 );
						client.r( item , ctx.Ay( "name" , index ) );
						client.m( item , value );
					}
				}
				client.w( );
			} catch ( qFA ex ) {
				tst.L( ctx , client , ( System.Exception )ex );
				// In batch mode, a qFA whose code is 909 is logged through tst.L but not passed on
				// to tst.AQ.
				if ( !( !BW.wy( ctx.hy( "itemcount" ) ) && ex.w( ) == 909 ) ) {
					tst.AQ( ctx , ex );
				}
			}
			tst.G( ctx , client );
			// Batch mode outputs the SOAPResponse text. Single mode always reports "@affectedrows"
			// as "1".
			if ( !BW.wy( ctx.hy( "itemcount" ) ) ) {
				ctx.AF( "soapresponse" , client.gk( "SOAPResponse" ) );
				ctx.Wz( );
			} else {
				ctx.AF( "result" , "true" );
				ctx.AF( "@affectedrows" , "1" );
				ctx.At( "Successfully updated items on " + ctx.hy( "list" ) , null );
			}
		}
		public String IE() {
			String a = "";
			return a;
		}
		public void DW( string a ) {
		}
		public void Dh( string a ) {
		}
		public void VF( int a , string b ) {
		}
		public void Pg( byte[] certificate , string b , string c , string d , bool[] accept ) {
			try {
				accept[ 0 ] = tq.G( this.context , certificate , accept[ 0 ] );
			} catch ( System.Exception ) {
			}
		}
		public void PF( int a , string b , string c , string d ) {
		}
	}
}
