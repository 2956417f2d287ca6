/*
 * Stores a name string and a TTT data value that starts out as TTT.F(), and keeps unrecognized
 * input in unknownFields. It supports copying through its copy constructor and sW, and rendering
 * through TTg.w.
 */
using System;
using System.Data.Common;
using System.Runtime.CompilerServices;
using System.Resources;
using System.Transactions;
using System.Management;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

using dbo20;

namespace dbo200c
{
	internal sealed partial class Tvx : TTw<Tvx>, TTI, System.IEquatable<Tvx>, TTv<Tvx> {
		private static readonly TTZ<Tvx> parser = new TTZ<Tvx>(() => new Tvx());

		public static TTZ<Tvx> Parser { get { return parser ; } }
		public static TDk Descriptor { get { return Tue.u() . y() [13] ; } }

		private string name = "" ;
		/// <summary>
		/// Initialized from TTT.F(), so a new instance already has a data value before any
		/// assignment.
		/// </summary>
		private TTT data = TTT . F ( ) ;
		private Tkk unknownFields ;

		public Tvx ( ) { }

		public Tvx ( Tvx other ) : this ( ) {
			name = other . name ;
			// The copy shares other's data object instead of cloning it, while the name string and
			// the unknown fields are copied individually.
			data = other . data ;
			unknownFields = Tkk . x ( other . unknownFields ) ;
		}
		public Tvx sW () { Tvx copy = new Tvx ( this ) ; return copy ; }

		public string r {
			get { string result = name ; return result ; }
			set { name = TkN . v < string > ( value , "value" ) ; }
		}

		public TTT Data {
			get { TTT result = data ; return result ; }
			// The setter routes the value through TkN.v before storing it, in the same way as the
			// name property.
			set { data = TkN . v < TTT > ( value , "value" ) ; }
		}

		public override bool Equals ( object other ) {
			bool result = Equals ( other as Tvx ) ;
			return result ;
		}

		public override string ToString () { string result = TTg . w ( this ) ; return result ; }
	}
}
