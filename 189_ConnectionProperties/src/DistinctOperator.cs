/*
 * Filters a wrapped expression's outputs so that each value passes only once per row key, and it
 * rejects a bare "*" operand. Seen values are kept in a dictionary of dictionaries. The outer key
 * is the key of the row from vh() when vh().Px() holds, and otherwise a shared default row built
 * with 0. ApplyContext empties these sets after the base reset, so a new pass starts with nothing
 * recorded.
 */
using System;

namespace ConnectionProperties
{
	// DISTINCT operator
	internal class DistinctOperator: WrappingOperator {

		public DistinctOperator( FunctionCall2 call, IParent parent ) : base( "DISTINCT", parent ) {
			bv( call );
		}

		public override void SetInner( IChildNode left, IChildNode right ){

			if ( right != null && right is IElementNode && Uww.N(((IElementNode)right).GetName(),"*") )
				throw new System.Exception("Incorrect syntax near '*': " + vc());

			base.SetInner( left, right );
		}


		// Reset AGG functions
		public override void ApplyContext( IBinder binder ) {
			base.ApplyContext( binder );

			foreach ( ConnectionProperties2< object, object > values in seenValues.Values )
				values.Clear();
		}


		public override void PropagateLimit( int limit ) { if ( vh() != null ) vh().PropagateLimit( limit ); }


		// unary operator implementation interface
		protected override IValueNode MapOutput( IValueNode value ) {

			// Null or empty inputs map to the shared empty value and are not recorded as seen.
			if ( value == null || value.IsEmpty() )
				return EmptyValue;

			IRowValue row = ( vh() != null && vh().Px() ) ? ((UHA)vh()).PT() : DefaultRow;

			// Creates the per-row set the first time that row key is used.
			if (!seenValues.ContainsKey( row.PR() ))
				seenValues.w( row.PR(), new ConnectionProperties2<object,object>() );

			ConnectionProperties2<object, object> values = seenValues.t( row.PR() );

			// not distinct
			if ( values.ContainsKey( value.Value() ) )
				return EmptyValue;

			// distinct
			values.w( value.Value(), EmptyValue );
			return value;
		}

		protected override IValueNode MapInput( IValueNode value ) { IValueNode result = value; return result; }


		// helpers
		private static IValueNode EmptyValue = UHO.D;
		private static IRowValue DefaultRow = new UHj( 0 );


		private ConnectionProperties2< int, ConnectionProperties2< object, object > > seenValues = new ConnectionProperties2< int, ConnectionProperties2< object, object > >();
	}
}
