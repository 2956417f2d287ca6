/*
 * Carries a single name string, read from tag 10, and keeps every other tag in unknownFields. It
 * can be copied, rendered through TTg.w and parsed from a TTk stream.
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
	internal sealed partial class TvD : TTw<TvD>, TTI, System.IEquatable<TvD>, TTv<TvD> {
		private static readonly TTZ<TvD> parser = new TTZ<TvD>(() => new TvD());

		public static TTZ<TvD> Parser { get { return parser ; } }
		public static TDk Descriptor { get { return Tue.u() . y() [11] ; } }

		private string name = "" ;
		private Tkk unknownFields ;

		public TvD ( ) { }

		public TvD ( TvD other ) : this ( ) {
			name = other . name ;
			unknownFields = Tkk . x ( other . unknownFields ) ;
		}
		public TvD sW () { TvD copy = new TvD ( this ) ; return copy ; }

		public string r {
			get { string result = name ; return result ; }
			set { name = TkN . v < string > ( value , "value" ) ; }
		}

		public override bool Equals ( object other ) {
			bool result = Equals ( other as TvD ) ;
			return result ;
		}

		public override string ToString () { string result = TTg . w ( this ) ; return result ; }

		public void sM ( TTk input ) {
			uint tag ;
			while ( ( tag = input . u ( ) ) != 0u )
			{
				// Any tag other than 10 (field 1, length-delimited) is passed to Tkk.n, and its
				// result replaces unknownFields. The loop stops when u returns 0.
				if ( tag != 10u ) { unknownFields = Tkk . n ( unknownFields , input ) ; }
				else { r = input . Hc ( ) ; }
			}
		}
	}
}
