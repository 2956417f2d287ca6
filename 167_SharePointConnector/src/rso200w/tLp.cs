/*
 * Changes attributes of one column in a named list. Client calls back into this object: g marks
 * listFound while client.L runs, and Pb marks columnFound while client.bv runs. A missing list or
 * column throws a "500" error before any change is made. Given attributes go into slot 0, and
 * client.bX sends the update.
 */
using System;

namespace rso200w {
	class tLp : vq , tyy {
		ipA context;
		public void qn( ipA ctx ) {
			this.context = ctx;
			this.client = new qFB( this );
			tst.Q( ctx , this.client );
			// listName and columnName must be set before client.L and client.bv, because g and Pb
			// compare against them during those calls.
			this.listName = ctx.hy( "list" );
			this.columnName = ctx.hy( "ColumnName" );
			this.client.L( );
			if ( !this.listFound ) {
				// This check only sees callbacks delivered during client.L; listFound is never
				// reset within qn.
				throw tLG.H( "500" , "The list {0} was not found." , this.listName );
			}
			this.client.bv( this.listName );
			if ( !this.columnFound ) {
				throw tLG.H( "500" , "The {0} column is not found." , this.columnName );
			}
			bool isEmpty = false;
			isEmpty = BW.wy( ctx.hy( "DisplayName" ) );
			if ( !isEmpty ) {
				this.client.r( 0 , ctx.hy( "DisplayName" ) );
			}
			isEmpty = BW.wy( ctx.hy( "DefaultValue" ) );
			if ( !isEmpty ) {
				this.client.p( 0 , ctx.hy( "DefaultValue" ) );
			}
			isEmpty = BW.wy( ctx.hy( "ColumnType" ) );
			if ( !isEmpty ) {
				this.client.O( 0 , tst.w( ctx.hy( "ColumnType" ) ) );
			}
			isEmpty = BW.wy( ctx.hy( "MaxLength" ) );
			if ( !isEmpty ) {
				// MaxLength is parsed by BW.Fl with 2000 as the second argument.
				int maxLength = BW.Fl( ctx.hy( "MaxLength" ) , 2000 );
				this.client.m( 0 , maxLength );
			}
			isEmpty = BW.wy( ctx.hy( "PrimaryKey" ) );
			if ( !isEmpty ) {
				bool primaryKey = BW.FK( ctx.hy( "PrimaryKey" ) , false );
				this.client.S( 0 , primaryKey );
			}
			isEmpty = BW.wy( ctx.hy( "ReadOnly" ) );
			if ( !isEmpty ) {
				bool readOnly = BW.FK( ctx.hy( "ReadOnly" ) , false );
				this.client.X( 0 , readOnly );
			}
			isEmpty = BW.wy( ctx.hy( "Required" ) );
			if ( !isEmpty ) {
				bool required = BW.FK( ctx.hy( "Required" ) , false );
				this.client.Q( 0 , required );
			}
			this.client.d( 0 , 2 );
			try {
				this.client.bX( this.listName );
			} catch ( qFA ex ) {
				tst.AQ( ctx , ex );
			}
			ctx.AF( "Result" , "Success" );
			ctx.Wz( );
		}
		/// <summary>
		/// Unlike the sibling classes, IE here returns null rather than "".
		/// </summary>
		public string IE() {
			string a = null;
			return a;
		}
		private bool columnFound = false;
		/// <summary>
		/// For each column that does not match, client.d gets 1 once the target column has already
		/// been seen and 0 before it.
		/// </summary>
		public void Pb( string a , string name , string c , bool d , string f ) {
			bool matches = BW.FY( name , this.columnName );
			if ( matches ) {
				this.columnFound = true;
			} else {
				this.client.d( this.columnFound ? 1 : 0 );
			}
		}
		public void PR( string a , string b , string c , string d , string f ) {
		}
		public void Pq( string a , string b , string c , string d , int f ) {
		}
		public void VK( int a , string b ) {
		}
		private bool listFound = false;
		public void g( string a , int b , int c , string title , string f , string i , string k , int m , string o ) {
			bool matches = BW.FY( this.listName , title );
			if ( matches ) {
				this.listFound = true;
			}
		}
		public void PI( byte[] certificate , string b , string c , string d , bool[] accept ) {
			try {
				accept[ 0 ] = tq.G( this.context , certificate , accept[ 0 ] );
			} catch ( System.Exception ) {
			}
		}
		public void Dt( string a ) {
		}
		public void Vn( string a , string b ) {
		}
		public void PD( string a , string b , string c , string d ) {
		}
		private string columnName = "";
		private string listName = "";
		internal qFB client = null;
	}
}
