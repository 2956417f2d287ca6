/*
 * Uploads one document for a request and reports the outcome on ctx. It builds a target from the
 * siteurl, library and name inputs, chooses where the content comes from, and sends it through a
 * qFt client that takes this object as its callback. On success it writes "result" and a message.
 * When ReturnID is "true" it also copies the transferred data into ctx and looks up the new item's
 * ID. PP answers certificate callbacks using the context stored at the start of qn.
 */
using System;
using System.IO;

namespace rso200w {
	class tLK : vq , tye {
		ipA context;
		public void qn( ipA ctx ) {
			// The context is stored before the client is built with this, so PP reads this
			// request's context whenever the client calls back.
			this.context = ctx;
			qFt client = new qFt( this );
			tst.L( ctx , client );
			if ( BW.U( ) ) {
				BW.KF( ctx , null );
				client.Ci( "UsePlatformHTTPClient=true" );
			}
			tst.AS( "library" , ctx );
			String file = ctx.hy( "file" );
			String fileContent = ctx.hy( "filecontent" );
			System.Object uploadStream = ctx.hn( "FileUploadStream" );
			tsq target = tst.G( ctx.hy( "siteurl" ) , ctx.hy( "library" ) , ctx.hy( "name" ) );
			// When BW.wy holds for target.i, the name comes from file.service's ut applied to the
			// file input. An IOException there is rethrown wrapped in Be before the main try, so
			// it skips tst.T and tst.AQ.
			if ( BW.wy( target.i ) ) {
				iMG fileService = ( ( iMG )ctx.hK( "file.service" ) );
				try {
					target.i = fileService.ut( file );
				} catch ( System.IO.IOException ex ) {
					throw new Be( ( System.Exception )ex );
				}
			}
			try {
				client.EY( target.d );
				client.C( target.A );
				// Content source precedence: an irv upload stream first, then filecontent
				// converted by BW.my into an iXB stream, and only then the file input passed to
				// client.f.
				if ( uploadStream is irv ) {
					client.Cp( ( ( irv )uploadStream ) );
				} else {
					if ( !BW.wy( fileContent ) ) {
						irv contentStream = new iXB( BW.my( fileContent ) );
						client.Cp( ( contentStream ) );
					} else {
						client.f( file );
					}
				}
				client.EO( target.i );
				tst.w( ctx , client );
				ctx.AF( "result" , "true" );
				// ReturnID must be present and pass BW.FY against "true"; otherwise only the
				// result and the success message are written.
				if ( !BW.wy( ctx.hy( "ReturnID" ) ) && BW.FY( ctx.hy( "ReturnID" ) , "true" ) ) {
					ieB data = tst.AU( this.context , client.Ci( "TransferredData" ) );
					String[] names = data.Mq( );
					int index = 0;
					for ( ; index < names.Length ; index++ ) {
						String name = names[ index ];
						// document_name is written twice, once as FileRef and once under its own
						// name. Every other name is copied once.
						if ( BW.FY( "document_name" , name ) ) {
							ctx.AF( "FileRef" , ( data.WR( name ) ) );
						}
						ctx.AF( name , ( data.WR( name ) ) );
					}
					try {
						// The lookup uses the list input (or the library when no list is given)
						// and the name that was uploaded.
						tsq item = tst.G( ctx.hy( "siteurl" ) , BW.wy( ctx.hy( "list" ) ) ? ctx.hy( "library" ) : ctx.hy( "list" ) , BW.wy( ctx.hy( "name" ) ) ? target.i : ctx.hy( "name" ) );
						client.C( item.A );
						client.CJ( item.i );
						// ID is read from the ows_ID attribute of the first z:row in the
						// GetListItems SOAP response.
						ctx.AF( "ID" , ( client.CY( "/soap:Envelope/soap:Body/GetListItemsResponse/GetListItemsResult/listitems/rs:data/z:row[1]/@ows_ID" ) ) );
					} catch ( System.Exception ex ) {
						// A failed ID lookup sets ID to "" and is passed to tst.T, but it does not
						// reach the outer catch, so the upload still counts as done.
						ctx.AF( "ID" , "" );
						tst.T( ctx , client , ex );
					}
					tst.w( ctx , client );
				}
				ctx.At( "Successfully uploaded the document to document library " + ctx.hy( "library" ) , null );
			} catch ( System.Exception ex ) {
				tst.T( ctx , client , ex );
				tst.AQ( ctx , ex );
			}
		}
		public String IE() {
			String a = "";
			return a;
		}
		public void Vt( int a , string b ) {
		}
		public void VD( int a , string b ) {
		}
		public void g( string a , string b , string c , string d , string e , string f , string i , bool k ) {
		}
		public void h( string a , string b , string c , long d , string e , string f ) {
		}
		public void DM( int a ) {
		}
		public void VE( int a , string b ) {
		}
		public void PP( byte[] certificate , string b , string c , string d , bool[] accept ) {
			try {
				// If tq.G throws, accept[0] keeps the value the client passed in, because the
				// assignment never runs.
				accept[ 0 ] = tq.G( this.context , certificate , accept[ 0 ] );
			} catch ( System.Exception ) {
			}
		}
		public void Dy( string a ) {
		}
		public void DF( int a ) {
		}
		public void Pt( int a , long b , int c , byte[] d ) {
		}
	}
}
