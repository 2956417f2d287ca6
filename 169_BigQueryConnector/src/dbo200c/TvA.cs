/*
 * Holds a message made of a repeated list of Tvu items and a name string, and keeps any field it
 * does not recognize in unknownFields. The copy constructor clones the list, and sW uses that
 * constructor to copy the whole message. ToString renders the message through TTg.w, and sM(TTk)
 * fills the message from an input stream one tag at a time.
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
	internal sealed partial class TvA : TTw<TvA>, TTI, System.IEquatable<TvA>, TTv<TvA> {
		private static readonly TTZ<TvA> parser = new TTZ<TvA>(() => new TvA());

		public static TTZ<TvA> Parser { get { return parser ; } }
		public static TDk Descriptor { get { return Tue.u() . y() [18] ; } }

		/// <summary>
		/// The field is readonly, so callers change the list's contents through c and never swap
		/// the list itself; only the copy constructor gives it a different instance, taken from
		/// other.items.sW().
		/// </summary>
		private readonly Tkw<Tvu> items = new Tkw<Tvu>() ;
		private string name = "" ;
		private Tkk unknownFields ;

		public TvA ( ) { }

		public TvA ( TvA other ) : this ( ) {
			items = other . items . sW ( ) ;
			name = other . name ;
			unknownFields = Tkk . x ( other . unknownFields ) ;
		}
		public TvA sW () { TvA copy = new TvA ( this ) ; return copy ; }

		public Tkw<Tvu> c {
			get { Tkw<Tvu> result = items ; return result ; }
		}

		public string g {
			get { string result = name ; return result ; }
			set { name = TkN . v < string > ( value , "value" ) ; }
		}

		public override bool Equals ( object other ) {
			bool result = Equals ( other as TvA ) ;
			return result ;
		}

		public override string ToString () { string result = TTg . w ( this ) ; return result ; }

		public void sM ( TTk input ) {
			uint tag ;
			while ( ( tag = input . u ( ) ) != 0u )
			{
				switch ( tag )
				{
					// Tag 10 is field 1 with the length-delimited wire type. items.r reads the
					// entry using itemsCodec, which is built with the same tag 10.
					case 10 : { items . r ( input , itemsCodec ) ; break ; }
					case 18 : { g = input . Hc ( ) ; break ; }
					default : { unknownFields = Tkk . n ( unknownFields , input ) ; break ; }
				}
			}
		}
		/// <summary>
		/// The codec is built once per type, from Tvu.r (Tvu's parser) and tag 10, so it decodes
		/// exactly the entries the read switch routes to it.
		/// </summary>
		static TvA () { itemsCodec = TTD . k < Tvu > ( 10u , Tvu . r ) ; }
		private static readonly TTP<Tvu> itemsCodec ;
	}
}
