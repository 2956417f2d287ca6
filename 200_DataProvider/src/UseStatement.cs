namespace DataProvider {
  ///<summary>
  ///This parses the following syntax for the USE statement:-
  /// USE X
  ///</summary>
	public class UseStatement:
		ColumnSchemaRow
	{
    private string m_cat;
    ///<summary>
    ///Called at parse-time by the parser. Constructs a USE statement
    ///naming the database, or fails with an exception.
    ///</summary>
    public UseStatement( TokenStream str, SqlDialect a_parent ): base( a_parent ){ 

      str.Expect( "USE" );
      
      // This runs before the database name is read, so the name is taken from the token that
      // follows it.
      NameRules.g( this, str );
      
      this.m_cat = str.NextToken().Text;
      
      // A token must remain after the name for this to pass, so the tokenizer's end state decides
      // validity; a null name is also rejected.
      bool oIsValid = str.HasMoreTokens() && this.m_cat != null;
      if( ! oIsValid ){
        throw str.CreateError( ErrorFormatter.q( "Syntax error near [{0}]", new object[]{ str.GetCount() } ) );
      }
    }


		private UseStatement( SqlDialect a_parent ): base( a_parent ) 
		{ 
		}

	/// <summary>
	///  This method doesn't do anything.
	///</summary>
    public override void Accept( IVisitor visitor ){
    }

	/// <summary>
	///  Gets the named database.
	///</summary>
    public string GetDatabase(  ){
        string oRetVal = this.m_cat;
        return oRetVal;
    }

    /// <summary>
    /// See superclass documentation.
    /// </summary>
    public override object Clone(  ){
      //construct an empty object for holding
      UseStatement oRetVal = new UseStatement( (SqlDialect)null );

      //copy crap from other object.
      oRetVal.CopyFrom(this);

      return oRetVal;
    }

    protected override void CopyFrom( ColumnSchemaRow a_to ){
      base.CopyFrom( a_to );
      UseStatement oTo = (UseStatement) a_to;
      // Strings are immutable, so sharing the name reference is enough for a copy.
      m_cat = oTo.m_cat;
    }
	}
}
