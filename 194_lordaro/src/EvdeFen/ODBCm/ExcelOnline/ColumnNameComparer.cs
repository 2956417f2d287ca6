/*
 * Orders strings by length first and uses string.CompareTo only between equal lengths, so
 * "excel:z" sorts before "excel:aa", the way column letters run.
 */
using System;
using System.Collections;

namespace EvdeFen.ODBCm.ExcelOnline
{
	///<summary>
	///   String comparator.
	///</summary>
	sealed class ColumnNameComparer : IComparer {			
		
		public int Compare ( object left , object right ) {
			string x = ( string ) left;
			string y = ( string ) right;
		
			int len1 = x.Length;
			int len2 = y.Length;
		
			// A null argument fails at Length, and a non-string fails at the cast.
			if ( len1 != len2 ) {
				if ( len1 > len2 )
					return (1);
				else
					return (-1);
			}
			return ( x.CompareTo ( y ) );
		}
	}
}
