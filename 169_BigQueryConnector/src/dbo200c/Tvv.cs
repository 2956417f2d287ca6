/*
 * Represents a message with a name string (U), a Tuo enum (n), an int (d) and a text string (C),
 * and keeps unrecognized input in unknownFields. The fields use tags 10, 16, 24 and 34, which are
 * field numbers 1 to 4 with their wire types. Every method treats an empty string, Tuo.h or 0 as
 * absent: sX does not write such a field, sV does not count it, GetHashCode does not mix it in,
 * and sM(Tvv) does not copy it.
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
	internal sealed class Tvv : TTw<Tvv>, TTI, System.IEquatable<Tvv>, TTv<Tvv> {
		private static readonly TTZ<Tvv> parser = new TTZ<Tvv>(() => new Tvv());

		public static TTZ<Tvv> b { get { return parser ; } }
		public static TDk B { get { return Tue.u() . y() [17] ; } }
		TDk TTI . r () { return B ; }

		private string name = "" ;
		private int number ;
		private string text = "" ;
		private Tuo mode = Tuo . h ;
		private Tkk unknownFields ;

		public Tvv ( ) { }

		public Tvv ( Tvv other ) : this ( ) {
			name = other . name ;
			mode = other . mode ;
			number = other . number ;
			text = other . text ;
			unknownFields = Tkk . x ( other . unknownFields ) ;
		}
		public Tvv sW () { Tvv copy = new Tvv ( this ) ; return copy ; }

		public string U {
			get { string result = name ; return result ; }
			set { name = TkN . v < string > ( value , "value" ) ; }
		}

		public Tuo n {
			get { Tuo result = mode ; return result ; }
			set { mode = value ; }
		}

		public int d {
			get { int result = number ; return result ; }
			set { number = value ; }
		}

		public string C {
			get { string result = text ; return result ; }
			set { text = TkN . v < string > ( value , "value" ) ; }
		}

		public override bool Equals ( object other ) {
			bool result = Equals ( other as Tvv ) ;
			return result ;
		}

		/// <summary>
		/// Compares U, n, d and C in field order and then the unknown field sets. It returns false
		/// at the first mismatch and true at once for the same reference.
		/// </summary>
		public bool Equals ( Tvv other ) {
			bool result ;
			bool flag = ! object . ReferenceEquals ( other , null ) ;
			if ( ! flag ) { result = false ; }
			else
			{
				flag = ! object . ReferenceEquals ( other , this ) ;
				if ( ! flag ) { result = true ; }
				else
				{
					flag = ! ( U != other . U ) ;
					if ( ! flag ) { result = false ; }
					else
					{
						flag = n == other . n ;
						if ( ! flag ) { result = false ; }
						else
						{
							flag = d == other . d ;
							if ( ! flag ) { result = false ; }
							else
							{
								flag = ! ( C != other . C ) ;
								if ( ! flag ) { result = false ; }
								else { result = object . Equals ( unknownFields , other . unknownFields ) ; }
							}
						}
					}
				}
			}

			return result ;
		}

		/// <summary>
		/// Worked example: with d = 5, every other field at its default and no unknown fields, the
		/// hash is 1 ^ 5.GetHashCode() = 1 ^ 5 = 4, because an int's hash code is the int itself.
		/// </summary>
		public override int GetHashCode () {
			int hash = 1 ;
			int result ;
			bool flag = U . Length == 0 ;
			if ( ! flag ) { hash ^= U . GetHashCode ( ) ; }
			flag = n == Tuo . h ;
			if ( ! flag ) { hash ^= n . GetHashCode ( ) ; }
			flag = d == 0 ;
			if ( ! flag ) { hash ^= d . GetHashCode ( ) ; }
			flag = C . Length == 0 ;
			if ( ! flag ) { hash ^= C . GetHashCode ( ) ; }
			flag = unknownFields == null ;
			if ( ! flag ) { hash ^= unknownFields . GetHashCode ( ) ; }
			result = hash ;
			return result ;
		}

		public override string ToString () { string result = TTg . w ( this ) ; return result ; }

		/// <summary>
		/// Writes U under tag 10, n as an int under tag 16, d through rg under tag 24, and C under
		/// tag 34, in that order, followed by any unknown fields.
		/// </summary>
		public void sX ( TTB output ) {
			bool flag = U . Length == 0 ;
			if ( ! flag )
			{
				output . ry ( 10 ) ;
				output . rn ( U ) ;
			}

			flag = n == Tuo . h ;
			if ( ! flag )
			{
				output . ry ( 16 ) ;
				output . rX ( ( int ) n ) ;
			}

			flag = d == 0 ;
			if ( ! flag )
			{
				output . ry ( 24 ) ;
				output . rg ( d ) ;
			}

			flag = C . Length == 0 ;
			if ( ! flag )
			{
				output . ry ( 34 ) ;
				output . rn ( C ) ;
			}

			flag = unknownFields == null ;
			if ( ! flag ) { unknownFields . g ( output ) ; }
		}

		/// <summary>
		/// Every tag here (10, 16, 24, 34) is below 128, so each present field adds exactly one tag
		/// byte. TTB.o, TTB.w and TTB.F give the size of the value and must match the writers that
		/// sX uses for each field.
		/// </summary>
		public int sV () {
			int size = 0 ;
			int result ;
			bool flag = U . Length == 0 ;
			if ( ! flag ) { size += 1 + TTB . o ( U ) ; }
			flag = n == Tuo . h ;
			if ( ! flag ) { size += 1 + TTB . w ( ( int ) n ) ; }
			flag = d == 0 ;
			if ( ! flag ) { size += 1 + TTB . F ( d ) ; }
			flag = C . Length == 0 ;
			if ( ! flag ) { size += 1 + TTB . o ( C ) ; }
			flag = unknownFields == null ;
			if ( ! flag ) { size += unknownFields . r ( ) ; }
			result = size ;
			return result ;
		}

		/// <summary>
		/// A zero d, an empty string or Tuo.h in other never overwrites the value here, so merging
		/// cannot reset a field to its default.
		/// </summary>
		public void sM ( Tvv other ) {
			bool flag = ! ( other == null ) ;
			if ( ! flag ) { return ; }
			flag = other . U . Length == 0 ;
			if ( ! flag ) { U = other . U ; }
			flag = other . n == Tuo . h ;
			if ( ! flag ) { n = other . n ; }
			flag = other . d == 0 ;
			if ( ! flag ) { d = other . d ; }
			flag = other . C . Length == 0 ;
			if ( ! flag ) { C = other . C ; }
			unknownFields = Tkk . T ( unknownFields , other . unknownFields ) ;
		}

		public void sM ( TTk input ) {
			uint tag ;
			while ( ( tag = input . u ( ) ) != 0u )
			{
				switch ( tag )
				{
					case 10 : { U = input . Hc ( ) ; break ; }
					// Assigns the mode field directly instead of going through n; the result is
					// the same, since n's setter stores the value unchanged. An int with no named
					// Tuo member is kept as that raw value.
					case 16 : { mode = ( Tuo ) input . Hu ( ) ; break ; }
					// Tag 24 is field 3 encoded as a varint; it is read with a and stored through
					// d.
					case 24 : { d = input . a ( ) ; break ; }
					// Tag 34 is field 4, length-delimited, read as a string with Hc.
					case 34 : { C = input . Hc ( ) ; break ; }
					default : { unknownFields = Tkk . n ( unknownFields , input ) ; break ; }
				}
			}
		}
	}
}
