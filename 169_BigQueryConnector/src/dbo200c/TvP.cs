/*
 * Holds a name string and a TTT data value, which starts out as TTT.F(). The type can be copied,
 * with unknownFields taken through Tkk.x, and rendered as text through TTg.w.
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
	internal sealed partial class TvP : TTw<TvP>, TTI, System.IEquatable<TvP>, TTv<TvP> {
		private static readonly TTZ<TvP> parser = new TTZ<TvP>(() => new TvP());

		public static TTZ<TvP> Parser { get { return parser ; } }
		public static TDk Descriptor { get { return Tue.u() . y() [12] ; } }

		private string name = "" ;
		/// <summary>
		/// Starts from TTT.F() rather than null, so Data has a value before anything is assigned.
		/// </summary>
		private TTT data = TTT . F ( ) ;
		private Tkk unknownFields ;

		public TvP ( ) { }

		public TvP ( TvP other ) : this ( ) {
			name = other . name ;
			// The data value is assigned directly, not cloned, so the copy refers to the same TTT
			// object as the source.
			data = other . data ;
			unknownFields = Tkk . x ( other . unknownFields ) ;
		}
		public TvP sW () { TvP copy = new TvP ( this ) ; return copy ; }

		public string r {
			get { string result = name ; return result ; }
			set { name = TkN . v < string > ( value , "value" ) ; }
		}

		public TTT Data {
			get { TTT result = data ; return result ; }
			// Incoming values pass through TkN.v, the same call every string setter in these types
			// uses, before they are stored.
			set { data = TkN . v < TTT > ( value , "value" ) ; }
		}

		public override bool Equals ( object other ) {
			bool result = Equals ( other as TvP ) ;
			return result ;
		}

		public override string ToString () { string result = TTg . w ( this ) ; return result ; }
	}
}
