/*
 * Represents a message with a name string and two enum fields, of types Tug and TuY, and keeps
 * unrecognized input in unknownFields. Equality, hashing, writing, sizing and merging all treat a
 * field at its default value (empty string, Tug.T, TuY.v) as absent. Because of this the methods
 * stay consistent: a field that sX skips adds nothing to sV and nothing to the hash. Reading in
 * sM(TTk) and writing in sX use the same tags, 10, 16 and 24, so a written message reads back into
 * the same fields.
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
	internal sealed class TvB : TTw<TvB>, TTI, System.IEquatable<TvB>, TTv<TvB> {
		private static readonly TTZ<TvB> parser = new TTZ<TvB>(() => new TvB());

		public static TTZ<TvB> P { get { return parser ; } }
		public static TDk W { get { return Tue.u() . y() [10] ; } }
		TDk TTI . r () { return W ; }

		private string name = "" ;
		private Tug kind = Tug . T ;
		private TuY mode = TuY . v ;
		private Tkk unknownFields ;

		public TvB ( ) { }

		public TvB ( TvB other ) : this ( ) {
			name = other . name ;
			kind = other . kind ;
			mode = other . mode ;
			unknownFields = Tkk . x ( other . unknownFields ) ;
		}
		public TvB sW () { TvB copy = new TvB ( this ) ; return copy ; }

		public string a {
			get { string result = name ; return result ; }
			set { name = TkN . v < string > ( value , "value" ) ; }
		}

		public Tug f {
			get { Tug result = kind ; return result ; }
			set { kind = value ; }
		}

		public TuY r {
			get { TuY result = mode ; return result ; }
			set { mode = value ; }
		}

		public override bool Equals ( object other ) {
			bool result = Equals ( other as TvB ) ;
			return result ;
		}

		/// <summary>
		/// Returns early in two cases: null is never equal, and the same reference is always equal.
		/// Otherwise it compares name, then kind, then mode, and compares unknownFields last with
		/// object.Equals, under which two null sets count as equal.
		/// </summary>
		public bool Equals ( TvB other ) {
			bool result ;
			bool flag = ! object . ReferenceEquals ( other , null ) ;
			if ( ! flag ) { result = false ; }
			else
			{
				flag = ! object . ReferenceEquals ( other , this ) ;
				if ( ! flag ) { result = true ; }
				else
				{
					flag = ! ( a != other . a ) ;
					if ( ! flag ) { result = false ; }
					else
					{
						flag = f == other . f ;
						if ( ! flag ) { result = false ; }
						else
						{
							flag = r == other . r ;
							if ( ! flag ) { result = false ; }
							else { result = object . Equals ( unknownFields , other . unknownFields ) ; }
						}
					}
				}
			}

			return result ;
		}

		/// <summary>
		/// Starts at 1 and XORs in each field that is not at its default. A message with every
		/// field at its default and no unknown fields hashes to 1, and Equals also treats any two
		/// such messages as equal.
		/// </summary>
		public override int GetHashCode () {
			int hash = 1 ;
			int result ;
			bool flag = a . Length == 0 ;
			if ( ! flag ) { hash ^= a . GetHashCode ( ) ; }
			flag = f == Tug . T ;
			if ( ! flag ) { hash ^= f . GetHashCode ( ) ; }
			flag = r == TuY . v ;
			if ( ! flag ) { hash ^= r . GetHashCode ( ) ; }
			flag = unknownFields == null ;
			if ( ! flag ) { hash ^= unknownFields . GetHashCode ( ) ; }
			result = hash ;
			return result ;
		}

		public override string ToString () { string result = TTg . w ( this ) ; return result ; }

		/// <summary>
		/// Writes fields in ascending field number, each as its tag followed by its value. Enums
		/// are written as their int value through rX, and stored unknown fields are appended last.
		/// </summary>
		public void sX ( TTB output ) {
			bool flag = a . Length == 0 ;
			if ( ! flag )
			{
				output . ry ( 10 ) ;
				output . rn ( a ) ;
			}

			flag = f == Tug . T ;
			if ( ! flag )
			{
				output . ry ( 16 ) ;
				output . rX ( ( int ) f ) ;
			}

			flag = r == TuY . v ;
			if ( ! flag )
			{
				output . ry ( 24 ) ;
				output . rX ( ( int ) r ) ;
			}

			flag = unknownFields == null ;
			if ( ! flag ) { unknownFields . g ( output ) ; }
		}

		public int sV () {
			int size = 0 ;
			int result ;
			bool flag = a . Length == 0 ;
			// Each present field costs one byte for its tag, because 10, 16 and 24 are all below
			// 128 and fit in a single varint byte; TTB adds the size of the value itself.
			if ( ! flag ) { size += 1 + TTB . o ( a ) ; }
			flag = f == Tug . T ;
			if ( ! flag ) { size += 1 + TTB . w ( ( int ) f ) ; }
			flag = r == TuY . v ;
			if ( ! flag ) { size += 1 + TTB . w ( ( int ) r ) ; }
			flag = unknownFields == null ;
			if ( ! flag ) { size += unknownFields . r ( ) ; }
			result = size ;
			return result ;
		}

		/// <summary>
		/// Copies only the fields of other that are not at their default, so a merge can never
		/// reset a field here back to its default. A null other leaves this message unchanged.
		/// </summary>
		public void sM ( TvB other ) {
			bool flag = ! ( other == null ) ;
			if ( ! flag ) { return ; }
			flag = other . a . Length == 0 ;
			if ( ! flag ) { a = other . a ; }
			flag = other . f == Tug . T ;
			if ( ! flag ) { f = other . f ; }
			flag = other . r == TuY . v ;
			if ( ! flag ) { r = other . r ; }
			unknownFields = Tkk . T ( unknownFields , other . unknownFields ) ;
		}

		public void sM ( TTk input ) {
			uint tag ;
			while ( ( tag = input . u ( ) ) != 0u )
			{
				switch ( tag )
				{
					case 10 : { a = input . Hc ( ) ; break ; }
					// Tag 16 is field 2 encoded as a varint. The int from Hu is cast straight to
					// Tug, so a number with no named member is kept as that raw value.
					case 16 : { kind = ( Tug ) input . Hu ( ) ; break ; }
					case 24 : { mode = ( TuY ) input . Hu ( ) ; break ; }
					default : { unknownFields = Tkk . n ( unknownFields , input ) ; break ; }
				}
			}
		}
	}
}
