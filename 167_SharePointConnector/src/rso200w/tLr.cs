/*
 * Sets list properties one at a time. For each input among a fixed set that does not pass BW.wy,
 * it calls client.O with the list name, a SharePoint property name and the raw input value, then
 * runs tst.Y for that property alone. Any exception stops the remaining properties and goes to
 * tst.Q and tst.AQ. Output is "result" = "success". All callbacks except PI are empty.
 */
using System;

namespace rso200w {
	class tLr : vq , tyy {
		ipA context;
		public void qn( ipA ctx ) {
			this.context = ctx;
			qFB client = new qFB( this );
			tst.Q( ctx , client );
			bool isEmpty = false;
			if ( BW.U( ) ) {
				BW.KF( ctx , null );
				client.hC( "UsePlatformHTTPClient=true" );
			}
			String list = ctx.hy( "list" );
			// Each property gets its own tst.Y, so an error on one leaves earlier properties
			// already applied. For example, with description and hidden given, Description is
			// applied before Hidden is attempted.
			try {
				isEmpty = BW.wy( ctx.hy( "allowmultiresponses" ) );
				if ( !isEmpty ) {
					client.O( list , "AllowMultiResponses" , ctx.hy( "allowmultiresponses" ) );
					tst.Y( ctx , client );
				}
				isEmpty = BW.wy( ctx.hy( "description" ) );
				if ( !isEmpty ) {
					client.O( list , "Description" , ctx.hy( "description" ) );
					tst.Y( ctx , client );
				}
				isEmpty = BW.wy( ctx.hy( "direction" ) );
				if ( !isEmpty ) {
					client.O( list , "Direction" , ctx.hy( "direction" ) );
					tst.Y( ctx , client );
				}
				isEmpty = BW.wy( ctx.hy( "enableassignedtoemail" ) );
				if ( !isEmpty ) {
					client.O( list , "EnableAssignedToEmail" , ctx.hy( "enableassignedtoemail" ) );
					tst.Y( ctx , client );
				}
				isEmpty = BW.wy( ctx.hy( "enableattachments" ) );
				if ( !isEmpty ) {
					client.O( list , "EnableAttachments" , ctx.hy( "enableattachments" ) );
					tst.Y( ctx , client );
				}
				isEmpty = BW.wy( ctx.hy( "enablemoderation" ) );
				if ( !isEmpty ) {
					client.O( list , "EnableModeration" , ctx.hy( "enablemoderation" ) );
					tst.Y( ctx , client );
				}
				isEmpty = BW.wy( ctx.hy( "enableversioning" ) );
				if ( !isEmpty ) {
					client.O( list , "EnableVersioning" , ctx.hy( "enableversioning" ) );
					tst.Y( ctx , client );
				}
				isEmpty = BW.wy( ctx.hy( "hidden" ) );
				if ( !isEmpty ) {
					client.O( list , "Hidden" , ctx.hy( "hidden" ) );
					tst.Y( ctx , client );
				}
				isEmpty = BW.wy( ctx.hy( "multipledatalist" ) );
				if ( !isEmpty ) {
					client.O( list , "MultipleDataList" , ctx.hy( "multipledatalist" ) );
					tst.Y( ctx , client );
				}
				isEmpty = BW.wy( ctx.hy( "ordered" ) );
				if ( !isEmpty ) {
					client.O( list , "Ordered" , ctx.hy( "ordered" ) );
					tst.Y( ctx , client );
				}
				isEmpty = BW.wy( ctx.hy( "showuser" ) );
				if ( !isEmpty ) {
					client.O( list , "ShowUser" , ctx.hy( "showuser" ) );
					tst.Y( ctx , client );
				}
				// Title is the only property whose tst.Y sits outside its if. tst.Y therefore runs
				// once more even when title is absent, for example right after Hidden's own call.
				isEmpty = BW.wy( ctx.hy( "title" ) );
				if ( !isEmpty ) {
					client.O( list , "Title" , ctx.hy( "title" ) );
				}
				tst.Y( ctx , client );
			} catch ( System.Exception ex ) {
				tst.Q( ctx , client , ex );
				tst.AQ( ctx , ex );
			}
			// This is reached after the catch too, whenever tst.AQ returns.
			ctx.AF( "result" , "success" );
			ctx.Wz( );
		}
		public String IE() {
			String a = "";
			return a;
		}
		public void Vn( string a , string b ) {
		}
		public void Pq( string a , string b , string c , string d , int e ) {
		}
		public void PI( byte[] certificate , string b , string c , string d , bool[] accept ) {
			try {
				accept[ 0 ] = tq.G( this.context , certificate , accept[ 0 ] );
			} catch ( System.Exception ) {
			}
		}
		public void g( string a , int b , int c , string d , string e , string f , string i , int k , string l ) {
		}
		public void PD( string a , string b , string c , string d ) {
		}
		public void Dt( string a ) {
		}
		public void Pb( string a , string b , string c , bool d , string e ) {
		}
		public void PR( string a , string b , string c , string d , string e ) {
		}
		public void VK( int a , string b ) {
		}
	}
}
