namespace DataProvider {
	/// <summary>
  ///Represents the UPDATE part of SQL.
  ///</summary>
  public class UpdateStatement2:
    ColumnSchemaRow
  {
		private SelectStatement m_valueQuery = null;
		private ItemList2<SqlNode> m_childExprs = null;
    private Predicate m_where = null;
    private ExpressionListItem m_limit = null;
    /// <summary>
    /// Starts as an empty list rather than null, because CopyFrom clones it without a null check.
    /// </summary>
    private ItemList2<QualifiedName> m_tableRefs = new ItemList2<QualifiedName>( );
    ///<summary>
    ///Constructs an empty update statement.
    ///</summary>
    public UpdateStatement2( SqlDialect a_parent ): base( a_parent ){ }

	/// <summary>
	/// Gets the item parsed after the column assignments.
	/// </summary>
      public ExpressionListItem GetLimit(  ){
          ExpressionListItem oRetVal = this.m_limit;
          return oRetVal;
      }

    ///<summary>
    ///Constructs an update statement by reading in the
    ///UPDATE and WHERE tokens, and adding to the children
    ///each pairing of (column=expr).
    ///</summary>
    public UpdateStatement2( TokenStream a_str, SqlDialect a_parent ): base( a_parent ){ 
      a_str.NextToken(); //skip past "UPDATE" or "REPLACE"
      
      //deal with table name
      ParseTableName( a_str );
      Token f = a_str.PeekToken();

   
      // SET is optional here, so the statement can begin with a column list straight after the
      // table name.
      bool b_IsTable = f.MatchesText( "SET" );
      if( b_IsTable ) {
	      a_str.NextToken();
	      f = a_str.PeekToken();
      }
      
      // A parenthesised column list selects the form (cols) = subquery; otherwise assignments are
      // parsed.
      bool isOpenAlreadyRead = f.MatchesText( "(" );
      if( isOpenAlreadyRead ){
      	a_str.NextToken(); //skip open paren...
      	
	  //setup columns in update
	  m_childExprs = NameRules.K( a_str, this );
      a_str.Require( Token.CloseParen.Text );
    
	  // The equals sign is optional before the value source.
	  bool isEq = a_str.PeekToken().MatchesText( "=" );//skip past "="   
	  if( isEq ) {
	    a_str.NextToken();
	  }


	  bool isSubquery = NameRules.l( a_str );
	  if( isSubquery ){
	    m_valueQuery = NameRules.rg( a_str, a_parent );
	  
	    //validate that the number of columns matches the number of 
	    //values coming out of the resulting result set
	    bool correctNumColumns = ( m_valueQuery.GetColumns().GetCount() == this.m_childExprs.GetCount() );
	    if( ! correctNumColumns ){
	      throw a_str.CreateError( ErrorFormatter.q( "SQL column count does not match.", new object[]{} ) );
	    }
    
	    for( int i = 0; i < this.m_childExprs.GetCount(); i++){
	      // The name is misleading: it is true when neither side is "*", and a star on either side
	      // is rejected.
	      bool has_column_star  = ! ( (SqlNode) this.m_childExprs.GetAt(i) ).q().Equals( "*" ) &&
	                              ! ( (SqlNode) this.m_valueQuery.GetColumns().GetAt(i) ).q().Equals( "*" );
	      
	      if( ! has_column_star ){              
		//this is an invalid database query!
		throw ErrorFormatter.I( "QueryException", "Column name '*' cannot be used for UPDATE-SELECT query.", new object[]{} );
	      }
	    }

	  }
      }else{
	 // After the assignments comes the limit item, then an optional FROM list, then WHERE, and
	 // then the trailing part; this order follows the statement syntax.
	 ParseAssignments( a_str );
	 this.m_limit = NameRules.o( a_str, this );
      	f = a_str.PeekToken();
      	bool hasFrom = f.MatchesText( "FROM" );
      	if( hasFrom ) {
          a_str.NextToken();
	      // A temporary table holder collects the FROM list, and only its references are kept.
	      DerivedTable fd = new DerivedTable( (SqlDialect)null );
	      NameRules.MJ( a_parent, fd, a_str );
	      this.m_tableRefs = fd.r();
      	}

      m_where = NameRules.rr( a_str ,this );
      
      NameRules.g( this, a_str );
      }
    }

	/// <summary>
	///  Disperses the visitor pattern throughout the parameter 
	///  list and Update Statement.
	///</summary>
    public override void Accept( IVisitor visitor ){
      //accept the visitor
      visitor.VisitNode( (ColumnSchemaRow)this );
      
      //the table being updated
      visitor.VisitQuery( cjp );

      // Throws when no column list was parsed, as in a clone of an empty statement.
      foreach( SqlNode oExpr in m_childExprs ) {
        visitor.VisitItem( oExpr );
      }
      
       //export the visitor to the WHERE part
      visitor.VisitExpression( m_where );
    }
    
    ///<summary>
    ///Accessor method. Lists the top-level columns that we are
    ///going to update, e.g. {acct_num, app_handling_code, branch_num}.
    ///</summary>
    public override ItemList2<SqlNode> GetColumns() {
      ItemList2<SqlNode> oRetVal;
      if( null != m_childExprs ){
        oRetVal = m_childExprs;
      } else {
        oRetVal = base.GetColumns();
      }
      return oRetVal;
    }
		
    ///<summary>
    ///Setter method. Lists the top-level columns that we are
    ///going to update, e.g. {acct_num, app_handling_code, branch_num}.
    ///</summary>
    public override void SetColumns( ItemList2<SqlNode> a_resultset ){
      this.m_childExprs = a_resultset;
    }
    
    ///<summary>
    ///Gets the underlying WHERE part of this update statement.
    ///</summary>
    public override Predicate GetWhere(){
      Predicate oRetVal = m_where;
      return oRetVal;
    }
    
    ///<summary>
    ///Sets the underlying WHERE part of this update statement.
    ///</summary>
		public override void SetWhere( Predicate a_query ){
		    m_where = a_query;
		}
    
    ///<summary>
    ///Says to attach the a_query in an ANDed form to the
    ///selection part of this query.
    ///</summary>
    public override void AddWhere( Predicate a_query ) {
      // A new condition is ANDed after any existing one, so adding p and then q gives p AND q.
      if( null == m_where ){
        m_where = a_query;
      } else {
        m_where = new BinaryPredicate( m_where, CompareOperator.And, a_query );
      }
    }

      public SelectStatement GetSource(  ){
          SelectStatement oRetVal = this.m_valueQuery;
          return oRetVal;
      }

      public ItemList2<QualifiedName> GetTables(  ){
          ItemList2<QualifiedName> oRetVal = this.m_tableRefs;
          return oRetVal;
      }

    /// <summary>
    /// See superclass documentation.
    /// </summary>
    public override object Clone(  ){
      //construct an empty object for holding
      UpdateStatement2 oRetVal = new UpdateStatement2( (SqlDialect)null );
      
      //copy crap from other object.
      oRetVal.CopyFrom(this);

      return oRetVal;
    }

    protected override void CopyFrom( ColumnSchemaRow a_to ){
      base.CopyFrom( a_to );

      UpdateStatement2 oTo = (UpdateStatement2) a_to;

      // Every member is deep-copied. m_tableRefs is cloned without a null check, so it must never
      // be set to null.
      this.m_valueQuery = (oTo.m_valueQuery == null ? null : (SelectStatement) oTo.m_valueQuery.Clone( ));
      this.m_childExprs = (oTo.m_childExprs == null ? null : (ItemList2<SqlNode>) oTo.m_childExprs.Clone2( ));
      this.m_where = (oTo.m_where == null ? null : (Predicate) oTo.m_where.Clone());
      this.m_tableRefs = (ItemList2<QualifiedName>) oTo.m_tableRefs.Clone2();
      this.m_limit = ( oTo.m_limit == null ? null : (ExpressionListItem) oTo.m_limit.Clone2( ) );
    }
    ///<summary>
    ///Parses the table name.
    ///</summary>
    private void ParseTableName( TokenStream aStream ) {
      QualifiedName oTref = NameRules.rN( aStream, cjm );
        
      //validate its not empty
      bool isEmpty = StringUtil.vO( oTref.GetName() );
      // The variable name is reversed from the test's meaning: a name that passes the check is the
      // failing case here.
      if( isEmpty ) {
        throw aStream.CreateError( ErrorFormatter.q( "Expected table name but statement ended prematurely.", new object[]{} ) );
      }
    
      this.cjo = oTref.GetName( );
      // The alias from the parsed reference is dropped; Build then sets the alias to the table
      // name.
      this.cjp = QualifiedName.BeginWithParts( oTref.GetCatalog( ), oTref.GetSchema( ), this.cjo )
                        .Build();
    }

    ///<summary>
    ///Parses a comma-delimited list of column=value expressions, putting the
    ///columns into the children of this class.
    ///</summary>
    private void ParseAssignments( TokenStream a_str ) {
      this.m_childExprs = new ItemList2<SqlNode>( );

      for( ;; ){
                
        // The token is peeked before parsing so an error can quote where the bad expression
        // started.
        Token oToken = a_str.PeekToken();
        Expression oExpr = NameRules.v( a_str, this );
        
        bool isColumnPair = ( oExpr is ComparePredicate && ( (ComparePredicate) oExpr ).r() is ColumnExpression );
        if( ! isColumnPair ) {
          throw a_str.CreateError( ErrorFormatter.q( "Expected column=value expression but found '{0}'.", new object[]{ oToken.Text } ) );
        }
        
        bool isEquality = ( (ComparePredicate)oExpr ).d() == ComparisonKind.Equal;
        if( ! isEquality ) {
          throw a_str.CreateError( ErrorFormatter.q( "Expected '=' but found '{0}'.",
            new object[]{ ( (ComparePredicate)oExpr ).rr() } ) );
        }
        
				ComparePredicate sExp = (ComparePredicate) oExpr;
				ColumnExpression oN = (ColumnExpression) sExp.r();
				// Each assignment becomes a column that carries its value, so the columns and
				// values are stored together in one list.
				ColumnExpression oA = new ColumnExpression( oN.Gk() , oN.q(), sExp.C() );
        this.m_childExprs.Add( oA );

        //get next token..
        Token next = a_str.PeekToken();
        bool isThingAfterComma = next.MatchesText( "," );
        // A comma continues the list; any other token ends it without consuming that token.
        if( isThingAfterComma ){
          a_str.NextToken();
        } else {
          break;
        }
      }
    }
  }//class UpdateStatement2
}//namespace
