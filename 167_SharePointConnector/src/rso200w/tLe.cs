/*
 * Updates one user through a qFi client that takes this object as its callback. Only the name,
 * loginname, email and notes inputs that do not pass BW.wy are placed in slot 0. After client.MO
 * sends them, slot 0's values are echoed back, with groupname copied straight from the input. A
 * qFA from the update goes to tst.U and then tst.AQ.
 */
using System;

namespace rso200w {
	class tLe : vq , tyh {
		qFi client;
		ipA context;
		public void qn( ipA ctx ) {
			this.context = ctx;
			this.client = new qFi( this );
			tst.U( ctx , this.client );
			bool isEmpty = false;
			if ( BW.U( ) ) {
				BW.KF( ctx , null );
				this.client.bf( "UsePlatformHTTPClient=true" );
			}
			try {
				this.client.B( );
				isEmpty = BW.wy( ctx.hy( "name" ) );
				if ( !isEmpty ) {
					this.client.G( 0 , ctx.hy( "name" ) );
				}
				isEmpty = BW.wy( ctx.hy( "loginname" ) );
				if ( !isEmpty ) {
					this.client.T( 0 , ctx.hy( "loginname" ) );
				}
				isEmpty = BW.wy( ctx.hy( "email" ) );
				if ( !isEmpty ) {
					this.client.S( 0 , ctx.hy( "email" ) );
				}
				isEmpty = BW.wy( ctx.hy( "notes" ) );
				if ( !isEmpty ) {
					this.client.MJ( 0 , ctx.hy( "notes" ) );
				}
				this.client.MO( );
			} catch ( qFA ex ) {
				tst.U( ctx , this.client , ( System.Exception )ex );
				tst.AQ( ctx , ex );
			}
			ctx.AF( "name" , this.client.bd( 0 ) );
			ctx.AF( "loginname" , this.client.bv( 0 ) );
			// A null email or notes from the client is written as "" so the output is never null.
			ctx.AF( "email" , ( this.client.hZ( 0 ) ) == null ? "" : ( this.client.hZ( 0 ) ) );
			ctx.AF( "notes" , ( this.client.bX( 0 ) ) == null ? "" : ( this.client.bX( 0 ) ) );
			// groupname is not sent anywhere; it is only passed through from input to output,
			// defaulting to "".
			ctx.AF( "groupname" , ( ctx.hy( "groupname" ) ) == null ? "" : ( ctx.hy( "groupname" ) ) );
			ctx.Wz( );
			tst.H( ctx , this.client );
		}
		public String IE() {
			String a = "";
			return a;
		}
		public void Vj( int a , string b ) {
		}
		public void PA( string a , string b , string c , string d , string e ) {
		}
		public void W( string a , bool b , string c , string d , long e , string f ) {
		}
		public void Ps( byte[] certificate , string b , string c , string d , bool[] accept ) {
			try {
				accept[ 0 ] = tq.G( this.context , certificate , accept[ 0 ] );
			} catch ( System.Exception ) {
			}
		}
		public void DD( string a ) {
		}
		public void P( string a , string b , bool c , bool d , string e , string f , string g , string i ) {
		}
	}
}
