namespace DataProvider {
  ///<summary>
  ///A statement that just wraps another using the decorator
  ///pattern.
  ///</summary>
   
	internal class CompoundSource: SelectStatement {
		///<summary>
		///Sets the table reference attached to this statement.
		///</summary>
		public void SetTableRef( TableReference aOffset ){ 
			// The reference is kept as given and is shared by clones; CopyFrom copies this field
			// without cloning it.
			tableRef = aOffset; 
		}
		
		///<summary>
		///Gets the table reference attached to this statement.
		///</summary>
		public TableReference GetTableRef(){ 
			return tableRef; 
		} 
		
		///<summary>
		///Sets the second statement to be wrapped.
		///</summary>
		public void SetRight( SelectStatement a_oQuery ){
			// Columns exposed by the right statement are appended after those of the left one, so
			// the column list follows the order of the wrapping calls. Calling this twice appends
			// twice.
			this.right = a_oQuery;
			
			//collect the columns exposed by the wrapped statement.
			if( null != right && null != this.right.Y() ){
				foreach( ValueExpression oCol in this.right.Y() ){
					cjq.Add( oCol );
				}
			}
		}
	
		///<summary>
		///Gets the statement wrapped inside at construction.
		///</summary>
		public SelectStatement GetLeft(){ 
			return left; 
		}	
		///<summary>
		///Gets the second statement wrapped inside.
		///</summary>
		public SelectStatement GetRight(){ 
			return right; 
		}	
	
		private TableReference tableRef = null;
		private SelectStatement left = null;
		private SelectStatement right = null;
		
		///<summary>
		///Constructs a new statement wrapping the given one.
		///</summary>
		public CompoundSource( SelectStatement a_wrapped, SqlDialect a_parent ) : base( a_parent ){ 
			// Starts with an empty list, so GetAnnotations returns this list rather than a fresh
			// one until SetAnnotations replaces it.
			m_orderings = new ItemList2<AliasedExpression>();
			left = a_wrapped;
			
			//collect the columns exposed by the wrapped statement.
			if( null != left && null != left.Y() ){
				foreach( ValueExpression oCol in left.Y() ){
					cjq.Add( oCol );
				}
			}
			
		}
		
		private ItemList2<AliasedExpression> m_orderings;
	
		///<summary>
		///Disperses the visitor pattern throughout the wrapped statements.
		///</summary>
		public override void Accept( IVisitor visitor ){
			//accept the visitor
			if( null != left ){
				// The left statement is visited before the right one, and this node itself is
				// never passed to the visitor.
				left.Accept( visitor );
			}
			
			//also visit whatever is wrapped inside
			if( null != this.right ){
				this.right.Accept( visitor );
			}
		}
		
		///<summary>
		///Looks up the table for the given expression in the wrapped statement.
		///</summary>
		public override QualifiedName GetTable( string expr ){
			// Lookup goes only to the left statement and throws if it is null, as it is in a clone
			// of a statement built without one.
			QualifiedName newNode = left.GetTable( expr );
			
			return newNode;
		}
		
		
		///<summary>
		///Fetches the expressions as they would appear in the raw query.
		///</summary>
		public override ItemList2<Projection> GetConditions() {
			// Conditions, columns and the source table all come from the left statement only; the
			// right one never contributes to them.
			ItemList2<Projection> oRet = this.GetLeft().GetConditions();
			return oRet;
		}
		
		///<summary>
		///Just frontends the getter of the wrapped statement.
		///</summary>
		public override ItemList2<SqlNode> GetColumns(){
			ItemList2<SqlNode> oRet = left.GetColumns();
			return oRet;
		}
		
		///<summary>
		///Returns the from clause of the wrapped statement.
		///</summary>
		public override QualifiedName GetSourceTable(){
			QualifiedName oRet = left.GetSourceTable();
			return oRet;
		}
	
		///<summary>
		///Sets the columns that this statement will return.
		///Exposes the setter method from inside the wrapped statement.
		///</summary>
		public override void SetColumns( ItemList2<SqlNode> a_resultset ){
			// Writes through to the left statement, so the list of columns gathered at
			// construction is not updated by this call.
			GetLeft().SetColumns( a_resultset );			
		}

		///<summary>
		///Sets the orderings for this query.
		///</summary>
		public override void SetAnnotations( ItemList2<AliasedExpression> value ){
			m_orderings = value;
		}
	
		///<summary>
		///Fetches this query's orderings, or an empty list.
		///</summary>
		public override ItemList2<AliasedExpression> GetAnnotations( ) {
			ItemList2<AliasedExpression> retval;
			// A null list, which SetAnnotations can store, is read as empty, and the new list
			// returned is not kept here.
			if( null == m_orderings ){
				retval = new ItemList2<AliasedExpression>();
			} else {
				retval = m_orderings;
			}
			return retval;
		}
		
		///<summary>
		///See superclass documentation.
		///</summary>
		public override object Clone(  ){
			//construct an empty object for holding
			CompoundSource oRet = new CompoundSource(null, null);
			
			// The null constructor arguments leave the column list empty, so every member must
			// come through CopyFrom.
			oRet.CopyFrom( this ); 
			return oRet;
		}
		
		protected override void CopyFrom( ColumnSchemaRow a_from ){
			base.CopyFrom( a_from );
			
			//copy members from the other object
			CompoundSource oFrom = (CompoundSource) a_from;
			// Orderings and both statements are deep-copied, while the table reference stays
			// shared with the source.
			m_orderings = (null == oFrom.m_orderings ? null : 
				(ItemList2<AliasedExpression>)oFrom.m_orderings.Clone2() );
			tableRef = oFrom.tableRef;
			left = (null == oFrom.left ? null : 
				(SelectStatement)oFrom.left.Clone() );
			this.right = (null == oFrom.right ? null : 
				(SelectStatement)oFrom.right.Clone() );
		}
	}//class CompoundSource
}//namespace
