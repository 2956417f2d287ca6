/*
 * Turns an XML stream of JSON-shaped elements into tLv items, using a stack of integer states. LT
 * receives parser events: an element start maps the parent's state and the name through C to a new
 * state and pushes it. Text accumulates in textBuffer, and an element end hands the element's
 * state, name and text to e before the state is popped. Completed items go to handler.DK. Error
 * code and message elements are kept so that d and C can report them.
 */
using System;

namespace rso200w {
	class tLX {
		/// <summary>
		/// stateStack keeps one state per open element. Names not matched in C get state 255, so
		/// their children also get 255 and are ignored.
		/// </summary>
		iKh stateStack;
		iG parser;
		String currentName;
		iXq textBuffer;
		tOd handler;
		tLv currentItem = null;
		tLv nestedItem = null;
		tLv innerItem = null;
		/// <summary>
		/// With singleItem, the element under the root is itself the item and is delivered when the
		/// root ends. Without it, each child of "results" is delivered when it closes.
		/// </summary>
		bool singleItem = false;
		String errorCode = null;
		String errorMessage = null;
		public tLX( tOd a , bool b ) {
			this.singleItem = b;
			this.handler = a;
			this.CreateParser( );
			this.Reset( );
		}
		public void d( String a ) {
			// A stored error message blocks further input, so once an error element or parse
			// failure is recorded, every later call throws.
			if ( !BW.wy( this.errorMessage ) ) {
				throw new Ge( "" , this.errorMessage );
			}
			this.parser.C( a );
			this.parser.F( );
		}
		public Ge C() {
			// Returns null only when BW.wy holds for both errorCode and errorMessage. Reset sets
			// errorMessage to "" but leaves errorCode null.
			return ( BW.wy( this.errorCode ) && BW.wy( this.errorMessage ) ) ? null : tLG.H( this.errorCode , this.errorMessage );
		}
		private void CreateParser() {
			this.parser = new iG( new LT( this ) );
		}
		private void Reset() {
			this.stateStack = new iKh( );
			this.textBuffer = new iXq( );
			this.currentName = "";
			this.errorMessage = "";
		}
		/// <summary>
		/// Trace: json→1, d→17, results→33, any item element→49 with a new currentItem,
		/// __metadata→65, id→81, and a plain field under 49→66. Error path: error→18, code→35,
		/// message→34, value→50.
		/// </summary>
		protected internal int C( int a , String b ) {
			int c = 255;
			int g = a;
			switch ( g ) {
			case 0: {
				if ( BW.FY( b , "json" ) ) {
					c = 1;
				}
				break;
			}
			case 1: {
				if ( BW.FY( b , "error" ) ) {
					c = 18;
				} else {
					if ( BW.FY( b , "d" ) ) {
						c = 17;
					}
					if ( this.singleItem ) {
						c = 49;
						this.currentItem = new tLv( );
					}
				}
				break;
			}
			case 17: {
				if ( BW.FY( b , "results" ) ) {
					c = 33;
				}
				break;
			}
			case 18: {
				if ( BW.FY( b , "message" ) ) {
					c = 34;
				} else {
					if ( BW.FY( b , "code" ) ) {
						c = 35;
					}
				}
				break;
			}
			case 33: {
				this.currentItem = new tLv( );
				c = 49;
				break;
			}
			case 34: {
				this.currentItem = new tLv( );
				c = 50;
				break;
			}
			case 49: {
				if ( BW.FY( b , "__metadata" ) ) {
					c = 65;
				} else {
					c = 66;
				}
				break;
			}
			case 65: {
				c = 81;
				break;
			}
			// Children of a field pick nestedItem's role: __metadata→82 and __deferred→84 fill its
			// id, uri and type. results→85 marks it as a collection, and each of its entries→100
			// gathers innerItem. Any other child→83.
			case 66: {
				if ( BW.FY( b , "__metadata" ) ) {
					c = 82;
					if ( this.nestedItem == null ) {
						this.nestedItem = new tLv( );
					}
				} else {
					if ( BW.FY( b , "__deferred" ) ) {
						c = 84;
						if ( this.nestedItem == null ) {
							this.nestedItem = new tLv( );
						}
					} else {
						if ( BW.FY( b , "results" ) ) {
							if ( this.nestedItem == null ) {
								this.nestedItem = new tLv( );
							}
							this.nestedItem.e = true;
							c = 85;
						} else {
							c = 83;
						}
					}
				}
				break;
			}
			case 82: {
				c = 97;
				break;
			}
			case 83: {
				c = 99;
				break;
			}
			case 84: {
				c = 98;
				break;
			}
			case 85: {
				c = 100;
				break;
			}
			case 100: {
				if ( this.innerItem == null ) {
					this.innerItem = new tLv( );
				}
				c = 113;
				break;
			}
			}
			return c;
		}
		protected internal void e( int a , String b , String c ) {
			// The literal text "null" becomes a real null value. Everything else goes through
			// BW.Cl.
			if ( BW.FY( "null" , c ) ) {
				c = null;
			} else {
				c = BW.Cl( c , true );
			}
			int f = a;
			switch ( f ) {
			case 1: {
				if ( this.singleItem ) {
					this.i( this.currentItem );
					this.currentItem = null;
					this.nestedItem = null;
				}
				break;
			}
			case 35: {
				if ( BW.FY( "code" , b ) ) {
					this.errorCode = c;
				}
				break;
			}
			case 49: {
				if ( !this.singleItem ) {
					this.i( this.currentItem );
					this.currentItem = null;
					this.nestedItem = null;
					this.innerItem = null;
				}
				break;
			}
			case 50: {
				if ( BW.FY( "value" , b ) ) {
					this.errorMessage = c;
				}
				break;
			}
			case 66: {
				if ( !b.StartsWith( "_metadata" ) ) {
					this.currentItem.I.Add( b );
					if ( this.nestedItem != null ) {
						this.currentItem.O.Add( this.nestedItem );
						this.nestedItem = null;
					} else {
						this.currentItem.O.Add( c );
					}
				}
				break;
			}
			case 81: {
				if ( BW.FY( "id" , b ) ) {
					this.currentItem.E = c;
				} else {
					if ( BW.FY( "uri" , b ) ) {
						this.currentItem.m = c;
					} else {
						if ( BW.FY( "type" , b ) ) {
							this.currentItem.w = c;
						}
					}
				}
				break;
			}
			case 83: {
				if ( !b.StartsWith( "_metadata" ) ) {
					this.nestedItem.I.Add( b );
					this.nestedItem.O.Add( c );
				}
				break;
			}
			case 85: {
				break;
			}
			case 97: {
				if ( BW.FY( "id" , b ) ) {
					this.nestedItem.E = c;
				} else {
					if ( BW.FY( "uri" , b ) ) {
						this.nestedItem.P = c;
					} else {
						if ( BW.FY( "type" , b ) ) {
							this.nestedItem.w = c;
						}
					}
				}
				break;
			}
			case 98: {
				if ( BW.FY( "uri" , b ) ) {
					this.nestedItem.P = c;
				}
				break;
			}
			case 100: {
				if ( this.innerItem != null ) {
					// Collection entries are stored under an empty name, in document order.
					this.nestedItem.I.Add( "" );
					this.nestedItem.O.Add( this.innerItem );
					this.innerItem = null;
				}
				break;
			}
			case 113: {
				this.innerItem.I.Add( b );
				this.innerItem.O.Add( c );
				break;
			}
			}
		}
		protected internal void e( int a , String b ) {
		}
		protected internal void i( tLv a ) {
			if ( this.handler != null ) {
				this.handler.DK( a );
			}
		}
		private sealed class LT : iN , ie {
			tLX owner;
			public LT( tLX a ) {
				this.owner = a;
			}
			public void D( String a ) {
				this.owner.textBuffer.WK( a );
			}
			public void E( String a ) {
				try {
					// The state passed is the one this element pushed at its start, so e sees the
					// same state C chose.
					this.owner.e( ( ( int )this.owner.stateStack.J( ) ) , a , this.owner.textBuffer.ToString( ) );
					this.owner.stateStack.i( );
				} catch ( Ge ex ) {
					// The wrapped message is stored only when no error was set yet.
					if ( BW.wy( this.owner.errorMessage ) ) {
						this.owner.errorMessage = BW.CB( "The XML could not be parsed: {0}" , BW.Px( ex ) );
					}
				}
				// textBuffer is reset here so the next element's text starts fresh.
				this.owner.textBuffer.C( 0 );
			}
			public void j( int a , String b ) {
			}
			public void K( String a ) {
			}
			public void n( String a ) {
			}
			public void h() {
			}
			public void W() {
			}
			public void j( String a ) {
				try {
					this.owner.currentName = a;
					// The root element is mapped from state 0, used when stateStack.C() returns 0.
					int state = this.owner.C( ( ( this.owner.stateStack.C( ) == 0 ) ? 0 : ( ( int )this.owner.stateStack.J( ) ) ) , this.owner.currentName );
					this.owner.e( state , this.owner.currentName );
					this.owner.stateStack.C( ( ( object )state ) );
				} catch ( Ge ex ) {
					if ( BW.wy( this.owner.errorMessage ) ) {
						this.owner.errorMessage = BW.CB( "The XML could not be parsed: {0}" , BW.Px( ex ) );
					}
				}
			}
		}
	}
}
