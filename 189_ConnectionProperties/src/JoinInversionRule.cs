/*
 * Rewrites a command that joins two tables so that they appear in the opposite order. The
 * constructor takes the two join keys from the rule. It requires the command to be an
 * SqlTableSchema whose first table name matches the left key. TryInvert swaps the first two
 * entries of the table list, or defers to the base rewriter, and on that same table it replaces
 * every bare '*' select item with explicit key columns. RewriteKey and RewriteNode rebuild each
 * key with the other's target, flip the join type, and store the rebuilt keys back in the fields
 * so later reference checks match them.
 */
using System;

namespace ConnectionProperties
{
	// inverts the order of a two-table join
	internal sealed class JoinInversionRule: ExpressionRewriter {

		private static bool SameName( FilterBuilder left, FilterBuilder right ) {
			bool same = Uww.N( left.m(), right.m() );
			return same;
		}

		public JoinInversionRule( CommandContext command, UKP rule, IErrorSink sink ) {

			sink.LO( "2-tables join inversion required to proceed with optimization.", (UzH)2 );

			JoinKeys keys = (JoinKeys)rule.k();
			leftKey = keys.GetLeft();
			rightKey = keys.GetRight();

			bool valid = ( command is SqlTableSchema && leftKey != null && rightKey != null && SameName( command.WI(), leftKey ) );

			if ( !valid )
				throw new System.Exception( "Internal join modification error." );

			table = (SqlTableSchema)command;
		}

		/// <summary>
		/// Swaps codes 0 and 1, keeps 2 and 3 unchanged, and throws for any other value.
		/// </summary>
		private DataType InvertJoinType( DataType type ) {

			if ( type == (DataType)1 )
				return (DataType)0;
			if ( type == (DataType)0 )
				return (DataType)1;

			if ( type != (DataType)3 && type != (DataType)2 )
				throw new System.Exception( "Internal join modification error." );
			
			return type;
		}

		private bool SwapWildcard( ColumnCollection<ColumnEntry> items ) { 

			for ( int index = 0;  index < items.i();  index++ ) {
				ColumnEntry item = items.r(index);
				FilterBuilder key = item.WP();
				// Only plain '*' entries without a key qualify, and each call replaces just one of
				// them, so the caller loops until none remain.
				if ( key != null || !item.V().Equals("*") )
					continue;

				KeyColumnInfo rightColumn = new KeyColumnInfo( rightKey );
				KeyColumnInfo leftColumn = new KeyColumnInfo( leftKey );

				items.D( index, leftColumn ); 
				items.G( index, rightColumn );

				return true;
			}

			return false;
		}

		protected override bool TryInvert( CommandContext command ) {

			bool inverted = false;
			if ( command is SqlTableSchema ) {
				ColumnCollection<FilterBuilder> tables = ((SqlTableSchema)command).D();
				if ( tables.i() > 1 ) {
					FilterBuilder first = tables.r(0),
						second = tables.r(1);

					tables.D( 0, second );
					tables.D( 1, first );
					inverted = true;
				}
			}

			if (!inverted)
				inverted = base.TryInvert( command );

			// The star expansion applies only when the rewritten command is the table this rule
			// was built for.
			if ( inverted && (object)command == (object)table ) {
				ColumnCollection<ColumnEntry> items = table.WL();  
				while ( SwapWildcard(items) );
			}

			return inverted;
		}


		// modifies join conditions
		protected override NodeRef2 RewriteNode( NodeRef2 node ) {
			if ( node == null )
				return null;

			Condition condition = node.C();
			return new NodeRef2( InvertJoinType( node.G() ), RewriteKey( node.y() ), condition, node.t(), node.D() );
		}
		
		// modifies FROM tables set
		protected override FilterBuilder RewriteKey( FilterBuilder key ) {

			if ( (object)key == (object)leftKey ) {
				FilterBuilder rewritten = new FilterBuilder.rw( rightKey ).Q( RewriteNode( key.F() ) ).G();
				// Stored so that later reference comparisons match the rebuilt object rather than
				// the replaced one.
				leftKey = rewritten;
				return rewritten;
			}

			if ( (object)key == (object)rightKey ) {
				FilterBuilder rewritten = new FilterBuilder.rw( leftKey ).Q( RewriteNode( key.F() ) ).G();
				rightKey = rewritten;
				return rewritten;
			}

			return key;
		}

		private SqlTableSchema table;
		private FilterBuilder leftKey;
		private FilterBuilder rightKey;
	}


	// auxilliary context
	internal sealed class JoinKeys {

		public JoinKeys( FilterBuilder left, FilterBuilder right ) { this.left = left;  this.right = right; }

		public FilterBuilder GetLeft() { FilterBuilder value = left; return value; }
		public FilterBuilder GetRight() { FilterBuilder value = right; return value; }

		private FilterBuilder left;
		private FilterBuilder right;
	}
}
