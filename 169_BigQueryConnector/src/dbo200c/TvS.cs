/*
 * Stores a key string (v) and a text string (Y), and keeps unmatched tags in unknownFields. The
 * methods that compare, hash, write, measure and merge the message all treat an empty string as an
 * unset field. That shared rule is what keeps the size from sV equal to the number of bytes sX
 * emits.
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
	internal sealed class TvS : TTw<TvS>, TTI, System.IEquatable<TvS>, TTv<TvS> {
		private static readonly TTZ<TvS> parser = new TTZ<TvS>(() => new TvS());

		public static TTZ<TvS> r { get { return parser ; } }
		public static TDk Descriptor { get { return Tue.u() . y() [14] ; } }

		private string key = "" ;
		private string text = "" ;
		private Tkk unknownFields ;

		public TvS ( ) { }

		public TvS ( TvS other ) : this ( ) {
			key = other . key ;
			text = other . text ;
			unknownFields = Tkk . x ( other . unknownFields ) ;
		}
		public TvS sW () { TvS copy = new TvS ( this ) ; return copy ; }

		public string v {
			get { string result = key ; return result ; }
			set { key = TkN . v < string > ( value , "value" ) ; }
		}

		public string Y {
			get { string result = text ; return result ; }
			set { text = TkN . v < string > ( value , "value" ) ; }
		}

		public override bool Equals ( object other ) {
			bool result = Equals ( other as TvS ) ;
			return result ;
		}

		/// <summary>
		/// Returns false for null and true for the same instance, then compares v, Y and
		/// unknownFields in that order, stopping at the first difference.
		/// </summary>
		public bool Equals ( TvS other ) {
			bool result ;
			bool flag = ! object . ReferenceEquals ( other , null ) ;
			if ( ! flag ) { result = false ; }
			else
			{
				flag = ! object . ReferenceEquals ( other , this ) ;
				if ( ! flag ) { result = true ; }
				else
				{
					flag = ! ( v != other . v ) ;
					if ( ! flag ) { result = false ; }
					else
					{
						flag = ! ( Y != other . Y ) ;
						if ( ! flag ) { result = false ; }
						else { result = object . Equals ( unknownFields , other . unknownFields ) ; }
					}
				}
			}

			return result ;
		}

		/// <summary>
		/// Each non-empty string is XORed into a seed of 1. If v and Y hold the same non-empty
		/// string, their hashes cancel and the result is 1 ^ unknownFields' hash, or 1 when there
		/// are no unknown fields.
		/// </summary>
		public override int GetHashCode () {
			int hash = 1 ;
			int result ;
			bool flag = v . Length == 0 ;
			if ( ! flag ) { hash ^= v . GetHashCode ( ) ; }
			flag = Y . Length == 0 ;
			if ( ! flag ) { hash ^= Y . GetHashCode ( ) ; }
			flag = unknownFields == null ;
			if ( ! flag ) { hash ^= unknownFields . GetHashCode ( ) ; }
			result = hash ;
			return result ;
		}

		public override string ToString () { string result = TTg . w ( this ) ; return result ; }

		/// <summary>
		/// Emits v under tag 10 and then Y under tag 18, skipping empty strings, and appends any
		/// unknown fields after them.
		/// </summary>
		public void sX ( TTB output ) {
			bool flag = v . Length == 0 ;
			if ( ! flag )
			{
				output . ry ( 10 ) ;
				output . rn ( v ) ;
			}

			flag = Y . Length == 0 ;
			if ( ! flag )
			{
				output . ry ( 18 ) ;
				output . rn ( Y ) ;
			}

			flag = unknownFields == null ;
			if ( ! flag ) { unknownFields . g ( output ) ; }
		}

		/// <summary>
		/// Worked example: v "k" and Y "x" give (1 + TTB.o("k")) + (1 + TTB.o("x")). Each tag takes
		/// one byte because both 10 and 18 are below 128.
		/// </summary>
		public int sV () {
			int size = 0 ;
			int result ;
			bool flag = v . Length == 0 ;
			if ( ! flag ) { size += 1 + TTB . o ( v ) ; }
			flag = Y . Length == 0 ;
			if ( ! flag ) { size += 1 + TTB . o ( Y ) ; }
			flag = unknownFields == null ;
			if ( ! flag ) { size += unknownFields . r ( ) ; }
			result = size ;
			return result ;
		}

		/// <summary>
		/// Merging keeps the current value whenever other's string is empty, so merging can fill in
		/// or overwrite a field but cannot clear it.
		/// </summary>
		public void sM ( TvS other ) {
			bool flag = ! ( other == null ) ;
			if ( ! flag ) { return ; }
			flag = other . v . Length == 0 ;
			if ( ! flag ) { v = other . v ; }
			flag = other . Y . Length == 0 ;
			if ( ! flag ) { Y = other . Y ; }
			unknownFields = Tkk . T ( unknownFields , other . unknownFields ) ;
		}

		public void sM ( TTk input ) {
			uint tag ;
			while ( ( tag = input . u ( ) ) != 0u )
			{
				switch ( tag )
				{
					// Tags 10 and 18 are fields 1 and 2, both length-delimited strings read with
					// Hc; every other tag goes to Tkk.n.
					case 10 : { v = input . Hc ( ) ; break ; }
					case 18 : { Y = input . Hc ( ) ; break ; }
					default : { unknownFields = Tkk . n ( unknownFields , input ) ; break ; }
				}
			}
		}
	}
}
