/*
 * Updates a list view. It requires viewid and type, copies the list, name, viewid, fields,
 * isdefault, query and type inputs onto a qFM client, and runs client.MT. It then writes the
 * values the client returns back to ctx. Any exception goes to tst.m and then tst.AQ.
 */
using System;

namespace rso200w {
	class tLN : vq , tyC {
		ipA context;
		public void qn( ipA ctx ) {
			this.context = ctx;
			qFM client = new qFM( this );
			tst.m( ctx , client );
			if ( BW.U( ) ) {
				BW.KF( ctx , null );
				client.Ek( "UsePlatformHTTPClient=true" );
			}
			tst.AS( "viewid" , ctx );
			tst.AS( "type" , ctx );
			client.v( ctx.hy( "list" ) );
			client.Ef( ctx.hy( "name" ) );
			client.Ep( ctx.hy( "viewid" ) );
			client.EG( ctx.hy( "fields" ) );
			// isdefault is converted by BW.FK, with false as the second argument.
			client.Ev( ( BW.FK( ctx.hy( "isdefault" ) , false ) ) );
			client.Er( ctx.hy( "query" ) );
			client.Ew( ctx.hy( "type" ) );
			try {
				client.MT( );
				tst.AL( ctx , client );
				ctx.AF( "result" , "true" );
				ctx.AF( "viewid" , client.J( ) );
				ctx.AF( "name" , client.S( ) );
				ctx.AF( "list" , client.U( ) );
				ctx.AF( "fields" , client.T( ) );
				// Concatenating the bool gives .NET's "True" or "False", not lowercase text.
				ctx.AF( "isdefault" , ( ( "" + client.e( ) ) ) );
				ctx.AF( "query" , client.r( ) );
				ctx.AF( "type" , client.k( ) );
				ctx.At( "Successfully updated the view." , null );
			} catch ( System.Exception ex ) {
				tst.m( ctx , client , ex );
				tst.AQ( ctx , ex );
			}
		}
		public String IE() {
			String a = "";
			return a;
		}
		public void Pc( string a , string b , string c , string d , bool e ) {
		}
		public void Vx( int a , string b ) {
		}
		public void PV( byte[] certificate , string b , string c , string d , bool[] accept ) {
			try {
				accept[ 0 ] = tq.G( this.context , certificate , accept[ 0 ] );
			} catch ( System.Exception ) {
			}
		}
		public void DE( string a ) {
		}
	}
}
