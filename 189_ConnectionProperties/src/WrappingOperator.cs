namespace ConnectionProperties
{
	// unary operator abstracted iterator
	internal abstract class WrappingOperator: UHm {

		// protected constructor
		protected WrappingOperator( string name, IParent parent ) : base( name, parent ) {}


		// protected getter
		protected IParent GetInner() { 
			IParent value = inner; 
			return value; 
		}
	

		// set left && right sub-trees
		public override void SetInner( IChildNode left, IChildNode right ) { inner = right;  innerList = null; }

		// get sub-trees
		public override ElementList< IChildNode > GetInnerList() {
			ElementList< IChildNode > list;

			// The list is built lazily and stays null while there is no inner node.
			if (innerList != null) {
				list = innerList;
			} else {
				if (inner != null)
				{	innerList = new ElementList< IChildNode >();
					innerList.Add( inner );
				}

				list = innerList;
			}

			return list;
		}

		// state of the inner node
		public override bool InnerIsDone() {
			// Requires an inner node to be set; the call is made on it without a null check.
			bool done = inner.InnerIsDone(); 
			return done;
		}
		
		// text of the inner node
		public override string GetSql() { 
			string sql = inner.GetSql();
			return sql;
		}

		// reset state of just those aggregate functions, which are in a subtree of this node
		public override void ApplyContext( IBinder binder ) { inner.ApplyContext( binder ); }


		// unary operator implementation
		protected override IValueNode ProcessRow( IRowValue row ) {
			IValueNode value = MapOutput( inner.bT( row ) );
			return value;
		}

		// logic expression iterator
		public override IValueNode TransformRow( IRowValue row ) {
			IValueNode value = MapInput( inner.TransformRow( row ) );
			return value;
		}


		// sub-tree traverse
		protected override ColumnInfo GetColumnAt( int index, int depth ) { 
			ColumnInfo column = ( inner == null ) ? p( index ) : inner.ss( index, depth );   
			return column;
		}



		// left && right sub-trees
		private IChildNode inner;
		private ElementList< IChildNode > innerList;

		// abstract interface
		protected abstract IValueNode MapOutput( IValueNode value );
		protected abstract IValueNode MapInput( IValueNode value );
	}
}
