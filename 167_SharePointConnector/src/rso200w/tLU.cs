/*
 * Applies an update to slot 0 of a qFi client built without a callback. It sets only the name,
 * description, permissions and newname inputs that do not pass BW.wy, sends through client.MG, and
 * then writes the name, description and permissions held in slot 0 back to ctx.
 */
using System;

namespace rso200w {
	class tLU : vq {
		qFi client;
		ipA context;
		public void qn( ipA ctx ) {
			this.context = ctx;
			this.client = new qFi(  );
			tst.U( ctx , this.client );
			bool isEmpty = false;
			if ( BW.U( ) ) {
				BW.KF( ctx , null );
				this.client.bf( "UsePlatformHTTPClient=true" );
			}
			try {
				this.client.C( );
				isEmpty = BW.wy( ctx.hy( "name" ) );
				if ( !isEmpty ) {
					this.client.f( 0 , ctx.hy( "name" ) );
				}
				isEmpty = BW.wy( ctx.hy( "description" ) );
				if ( !isEmpty ) {
					this.client.v( 0 , ctx.hy( "description" ) );
				}
				isEmpty = BW.wy( ctx.hy( "permissions" ) );
				if ( !isEmpty ) {
					// BW.wk's int result is widened to long for client.Q.
					this.client.Q( 0 , ( ( long )BW.wk( ctx.hy( "permissions" ) ) ) );
				}
				isEmpty = BW.wy( ctx.hy( "newname" ) );
				if ( !isEmpty ) {
					this.client.a( 0 , ctx.hy( "newname" ) );
				}
				this.client.MG( );
			} catch ( qFA ex ) {
				tst.U( ctx , this.client , ( System.Exception )ex );
				tst.AQ( ctx , ex );
			}
			// These outputs run after the catch, so they also run whenever tst.AQ returns.
			ctx.AF( "name" , this.client.hi( 0 ) );
			ctx.AF( "description" , this.client.hY( 0 ) );
			ctx.AF( "permissions" , ( ( "" + this.client.hp( 0 ) ) ) );
			ctx.Wz( );
			tst.H( ctx , this.client );
		}
		public String IE(  ) {
			String a = "";
			return a;
		}
	}
}
