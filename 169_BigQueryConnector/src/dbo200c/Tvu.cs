/*
 * Describes an entry made of name, display name and description strings, a repeated list of
 * strings, a stage value from the nested yQ enum, a TTT data value and a boolean, plus
 * unrecognized fields. The copy constructor builds a fresh list from the source's list and assigns
 * every other field directly. Each stage member carries a TDx attribute holding an upper-case
 * label.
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
	internal sealed partial class Tvu : TTw<Tvu>, TTI, System.IEquatable<Tvu>, TTv<Tvu> {
		private static readonly TTZ<Tvu> parser = new TTZ<Tvu>(() => new Tvu());

		public static TTZ<Tvu> r { get { return parser ; } }
		public static TDk Descriptor { get { return Tue.u() . y() [16] ; } }

		private string name = "" ;
		private string displayName = "" ;
		private string description = "" ;
		/// <summary>
		/// Exposes the repeated string list itself, so callers edit it in place instead of
		/// assigning a new one.
		/// </summary>
		public Tkw<string> p_ { get { return values ; } }
		private readonly Tkw<string> values = new Tkw<string>() ;
		/// <summary>
		/// Starts at yQ.G, the member whose value is 0.
		/// </summary>
		private Tvu.yD.yQ stage = Tvu.yD.yQ.G ;
		private TTT data = TTT . F ( ) ;
		private bool flag ;
		private Tkk unknownFields ;

		public Tvu ( ) { }

		public Tvu ( Tvu other ) : this ( ) {
			name = other . name ;
			displayName = other . displayName ;
			description = other . description ;
			// The list comes from other.values.sW() instead of reusing other's instance, even
			// though the field is readonly; a constructor is allowed to assign it.
			values = other . values . sW ( ) ;
			stage = other . stage ;
			data = other . data ;
			flag = other . flag ;
			unknownFields = Tkk . x ( other . unknownFields ) ;
		}
		public Tvu sW () { Tvu copy = new Tvu ( this ) ; return copy ; }

		public string v {
			get { string result = name ; return result ; }
			set { name = TkN . v < string > ( value , "value" ) ; }
		}

		public string Y {
			get { string result = displayName ; return result ; }
			set { displayName = TkN . v < string > ( value , "value" ) ; }
		}

		public string A {
			get { string result = description ; return result ; }
			set { description = TkN . v < string > ( value , "value" ) ; }
		}

		public Tvu.yD.yQ T {
			get { Tvu.yD.yQ result = stage ; return result ; }
			set { stage = value ; }
		}

		public TTT Data {
			get { TTT result = data ; return result ; }
			set { data = TkN . v < TTT > ( value , "value" ) ; }
		}

		public bool G {
			get { bool result = flag ; return result ; }
			set { flag = value ; }
		}

		public override bool Equals ( object other ) {
			bool result = Equals ( other as Tvu ) ;
			return result ;
		}

		public override string ToString () { string result = TTg . w ( this ) ; return result ; }

		public static class yD {
			/// <summary>
			/// The values are set explicitly and skip 3, so casting 3 to yQ gives a value with no
			/// named member.
			/// </summary>
			public enum yQ : int {
				[TDx ( "ALPHA" )]
				G = 0 ,
				[TDx ( "BETA" )]
				J = 1 ,
				[TDx ( "GA" )]
				u = 2 ,
				[TDx ( "DEPRECATED" )]
				l = 4 ,
				[TDx ( "DISABLED" )]
				P = 5 ,
				[TDx ( "EAP" )]
				e = 6 ,
			}
		}
		/// <summary>
		/// 58 is field 7 with the length-delimited wire type (7 × 8 + 2); it is the tag used for
		/// the repeated strings in values.
		/// </summary>
		static Tvu () { valuesCodec = TTD . q ( 58u ) ; }
		private static readonly TTP<string> valuesCodec ;
	}
}
