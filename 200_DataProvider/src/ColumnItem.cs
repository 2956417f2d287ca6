namespace DataProvider
{
	/// <summary>
	/// A node that wraps a single source expression, optionally under an alias.
	/// </summary>
	internal sealed class ColumnItem : SqlNode, IAcceptor
	{
		private readonly SourceExpression m_source;

		/// <summary>
		/// Constructs the simple form, in which a single source is wrapped by this 
		/// node.
		/// </summary>
		public ColumnItem( SourceExpression a_queryHolder ) : base( null, null, false ){ 
			// The simple form passes no name and no alias to the base node, and the alias is not
			// in use.
			this.m_source = a_queryHolder;
		}
		
		/// <summary>
		/// Constructs the aliased form.
		/// </summary>
		public ColumnItem( string a_sQueryAlias, bool a_useAlias, SourceExpression a_queryHolder)
			: base( a_sQueryAlias, a_sQueryAlias, a_useAlias ){
			this.m_source = a_queryHolder;
		}
		
		/// <summary>
		/// Constructs the aliased form with the alias in use.
		/// </summary>
		public ColumnItem( string a_sQueryAlias, SourceExpression a_queryHolder)
				: this( a_sQueryAlias, true, a_queryHolder ){ 
			
		}
		

		///<summary>
		///Fetches the wrapped source expression.
		///</summary>
		public override Expression GetItem(  ){
			Expression rs = this.m_source;
			return rs;
		}
		
		/// <summary>
		/// Clones this node.
		/// </summary>
		public override object Clone( ){
			// The clone shares the same source expression rather than copying it; only the
			// attributes come through CopyFrom.
			ColumnItem sqh = new ColumnItem( this.l(), this.m(), this.m_source );
			sqh.CopyFrom( this ); //copy attributes as cloning would entail
			
			return sqh;
		}
		
		public override bool Equals(string query)
		{
			// The comparison with a query string always yields false for this node.
			bool result = false;
			return result;
		}

		///<summary>
		///Always false.
		///</summary>
		public override bool IsAggregate( ){
			bool ret = false;
			return ret;
		}

		///<summary>
		///Returns the null value.
		///</summary>
		public override SqlValue GetEmptyValue( ){
			SqlValue oRetVal = SqlValue.GetNullValue();
			return oRetVal;
		}
	}
}
