/*
 * Groups incoming pairs by key: each pair's first element is turned into a key, and its second
 * element is added to that key's bucket in a map kept in the accumulator state.
 */
using System;

namespace rfo220k
{
	internal sealed class RNt : RYL
	{
		public RNt( SmL context, RYt definition )
			: base( context, definition )
		{
		}

		protected override RYL.ik oM( RYf source, RBj options )
		{
			RYL.ik accumulator = new RNt.GroupAccumulator( source.@or( -1, 1 ), options );
			return accumulator;
		}

		private sealed class GroupAccumulator : RYL.ik
		{
			public GroupAccumulator( SWe source, RBj options )
				: base( source, options )
			{
			}

			public override Rea FH( RYN items, int index, bool flag )
			{
				Rea result = base.FH( items, index, flag );

				// The map is attached only when index is at or past items.Count, and oE relies on
				// it being there when it casts state.Gt().
				if( items.Count <= index )
				{
					RBS map = new RBS( k( ) );
					result.Ht( map );
				}

				return result;
			}

			public override RYX oE( Rea state, RYX value )
			{
				RfU pair = ( RfU )value;

				RYX keyValue = pair.KM( 0 );
				RYX itemValue = pair.KM( 1 );

				RfR key = RNY.x( keyValue );
				RBS map = ( RBS )state.Gt( );

				RBR bucket;
				// The first value for a key creates its bucket, and later values with an equal key
				// go into that same bucket.
				if( !map.ContainsKey( key ) )
				{
					bucket = new RBU( 0, true, key );
					map.MF( key, bucket );
				}
				else
				{
					bucket = map.No( key );
				}

				bucket.Br( itemValue );

				return state;
			}
		}
	}
}
