/*
 * Holds a key string and a text string, and keeps unrecognized input in unknownFields. Equality,
 * hashing, writing, size and merge all skip empty strings, so an empty field behaves exactly like
 * one that was never set. Because sV must predict the bytes that sX writes, the two methods need
 * to check the same conditions.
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
	internal sealed class TvI : TTw<TvI>, TTI, System.IEquatable<TvI>, TTv<TvI> {
		private static readonly TTZ<TvI> parser = new TTZ<TvI>(() => new TvI());

		public static TTZ<TvI> v { get { return parser ; } }
		public static TDk c { get { return Tue.u() . y() [15] ; } }
		TDk TTI . r () { return c ; }

		private string key = "" ;
		private string text = "" ;
		private Tkk unknownFields ;

		public TvI ( ) { }

		public TvI ( TvI other ) : this ( ) {
			key = other . key ;
			text = other . text ;
			unknownFields = Tkk . x ( other . unknownFields ) ;
		}
		public TvI sW () { TvI copy = new TvI ( this ) ; return copy ; }

		public string f {
			get { string result = key ; return result ; }
			set { key = TkN . v < string > ( value , "value" ) ; }
		}

		public string s {
			get { string result = text ; return result ; }
			set { text = TkN . v < string > ( value , "value" ) ; }
		}

		public override bool Equals ( object other ) {
			bool result = Equals ( other as TvI ) ;
			return result ;
		}

		/// <summary>
		/// Compares key, then text, using C# string inequality, which is ordinal, and then compares
		/// the unknown field sets. Reference identity returns true before any field is examined.
		/// </summary>
		public bool Equals ( TvI other ) {
			bool result ;
			bool flag = ! object . ReferenceEquals ( other , null ) ;
			if ( ! flag ) { result = false ; }
			else
			{
				flag = ! object . ReferenceEquals ( other , this ) ;
				if ( ! flag ) { result = true ; }
				else
				{
					flag = ! ( f != other . f ) ;
					if ( ! flag ) { result = false ; }
					else
					{
						flag = ! ( s != other . s ) ;
						if ( ! flag ) { result = false ; }
						else { result = object . Equals ( unknownFields , other . unknownFields ) ; }
					}
				}
			}

			return result ;
		}

		/// <summary>
		/// XOR does not depend on order, so swapping the key and text values produces the same
		/// hash; Equals still tells such messages apart.
		/// </summary>
		public override int GetHashCode () {
			int hash = 1 ;
			int result ;
			bool flag = f . Length == 0 ;
			if ( ! flag ) { hash ^= f . GetHashCode ( ) ; }
			flag = s . Length == 0 ;
			if ( ! flag ) { hash ^= s . GetHashCode ( ) ; }
			flag = unknownFields == null ;
			if ( ! flag ) { hash ^= unknownFields . GetHashCode ( ) ; }
			result = hash ;
			return result ;
		}

		public override string ToString () { string result = TTg . w ( this ) ; return result ; }

		/// <summary>
		/// Writes key as tag 10 (field 1) and then text as tag 18 (field 2), both length-delimited.
		/// </summary>
		public void sX ( TTB output ) {
			bool flag = f . Length == 0 ;
			if ( ! flag )
			{
				output . ry ( 10 ) ;
				output . rn ( f ) ;
			}

			flag = s . Length == 0 ;
			if ( ! flag )
			{
				output . ry ( 18 ) ;
				output . rn ( s ) ;
			}

			flag = unknownFields == null ;
			if ( ! flag ) { unknownFields . g ( output ) ; }
		}

		/// <summary>
		/// Worked example: key "ab", empty text and no unknown fields gives a size of 1 +
		/// TTB.o("ab"). The empty text adds nothing because sX does not write it.
		/// </summary>
		public int sV () {
			int size = 0 ;
			int result ;
			bool flag = f . Length == 0 ;
			if ( ! flag ) { size += 1 + TTB . o ( f ) ; }
			flag = s . Length == 0 ;
			if ( ! flag ) { size += 1 + TTB . o ( s ) ; }
			flag = unknownFields == null ;
			if ( ! flag ) { size += unknownFields . r ( ) ; }
			result = size ;
			return result ;
		}

		/// <summary>
		/// Non-empty strings from other overwrite the current ones, empty strings leave the current
		/// values in place, and unknown fields are combined by Tkk.T.
		/// </summary>
		public void sM ( TvI other ) {
			bool flag = ! ( other == null ) ;
			if ( ! flag ) { return ; }
			flag = other . f . Length == 0 ;
			if ( ! flag ) { f = other . f ; }
			flag = other . s . Length == 0 ;
			if ( ! flag ) { s = other . s ; }
			unknownFields = Tkk . T ( unknownFields , other . unknownFields ) ;
		}

		public void sM ( TTk input ) {
			uint tag ;
			while ( ( tag = input . u ( ) ) != 0u )
			{
				switch ( tag )
				{
					case 10 : { f = input . Hc ( ) ; break ; }
					// Tag 18 is field 2, length-delimited; Hc reads it as a string and the value
					// goes through the s setter.
					case 18 : { s = input . Hc ( ) ; break ; }
					default : { unknownFields = Tkk . n ( unknownFields , input ) ; break ; }
				}
			}
		}
	}
}
