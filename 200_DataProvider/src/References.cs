using System;

namespace DataProvider {
  ///<summary>
  ///Represents a full specification for a table/view, including all
  ///synonyms.
  ///</summary>
  public sealed class QualifiedName : IAcceptor, IProvider
  {
    private readonly string m_catalog;
    private readonly string m_schema;
    private readonly string m_table;
    private readonly string m_tableAlias;
    private readonly Projection m_condition;
    private readonly QualifiedName m_parent;
    private readonly SelectStatement m_source;
    private readonly AliasedItems m_options;
    private readonly CsvDialect m_ordering;
    private readonly QueryDescriptor m_hint;
    private readonly string[] m_parts;
    private int m_index;

    ///<summary>
    ///Copy constructor
    ///</summary>
    private QualifiedName( Builder a_copyFrom ) {
      // The parts array is shared with the builder, not copied, so changing the builder's array
      // afterwards changes this object.
      m_parts = a_copyFrom.Parts;
      m_catalog = a_copyFrom.Catalog;
      m_schema = a_copyFrom.Schema;
      m_table = a_copyFrom.Name;
      m_tableAlias = a_copyFrom.Alias;
      m_options = a_copyFrom.Options;
      m_condition = a_copyFrom.Condition;
      m_parent = a_copyFrom.Parent;
      m_source = a_copyFrom.Source;
      m_ordering = a_copyFrom.Ordering;
      m_hint = a_copyFrom.Hint;
      m_index = a_copyFrom.Index;
    }

		///<summary>
		///Constructs a placeholder table ref carrying the given alias.
		///</summary>
    public static QualifiedName FromName( string tname ){
      // The placeholder name marks the reference, and IsPlaceholder recognises it later; the given
      // value becomes only the alias.
      QualifiedName newModel = new QualifiedName.Builder( PLACEHOLDER_NAME )
        .WithAlias( tname ).Build();
      return newModel;
    }
  
    ///<summary>
    ///Makes a deep copy of this object.
    ///</summary>
    public object Clone2( ){
      // Condition, parent and source are deep-copied; options, ordering and hint stay shared, and
      // Build copies the parts array. Catalog, schema and index are not passed, so Build takes
      // catalog and schema back from the parts and the index resets to -1.
      object oRetVal = new QualifiedName.Builder( m_table )
        .WithParts( m_parts )
        .WithAlias( m_tableAlias )
        .WithCondition( m_condition == null ? null : (Projection) m_condition.Gh( ) )
        .WithParent( m_parent == null ? null : (QualifiedName) m_parent.Clone2( ) )
        .WithSource( m_source == null ? null : (SelectStatement) m_source.Clone( ) )
        .WithOptions( m_options )
        .WithOrdering( m_ordering )
        .WithHint( m_hint )
        .Build( );
      
      return oRetVal;
    }
		
		///<summary>
		///Fetches the catalog. First thing in the FQ tbl name.
		///</summary>
    public string GetCatalog(){ 
      string oRetVal = m_catalog; 
      return oRetVal;
    }
		
		///<summary>
		///Fetches the schema. Second thing in the FQ tbl name.
		///</summary>
    public string GetSchema(){
      string oRetVal = m_schema; 
      return oRetVal;
    }
		
		///<summary>
		///Fetches the table name, rightmost piece in the 
		///fully qualified table name.
		///</summary>
    public string GetName(){
      string oRetVal = m_table;
      return oRetVal;
    }
    
    ///<summary>
    ///Fetches the table alias(used outside this table ref).
    ///</summary>
    public string GetAlias(){
      string oRetVal = m_tableAlias;
      return oRetVal;
    }
		
		///<summary>
		///Fetches the condition attached to this table ref,
		///or null if one is not attached.
		///</summary>
    public Projection GetCondition(){
      Projection oRetVal = m_condition;
      return oRetVal;
    }
		
		///<summary>
		///Fetches the nested table ref from this table ref.
		///</summary>
    public QualifiedName GetParent(){
      QualifiedName rel = m_parent;
      return rel;
    }	
		
		///<summary>
		///Fetches the nested subquery from this table ref.
		///</summary>
    public SelectStatement GetSource(){
      SelectStatement rel = m_source;
      return rel;
    }
		
		///<summary>
		///Fetches the options passed in.
		///</summary>
    public AliasedItems GetOptions(){
      AliasedItems oRetVal = m_options;
      return oRetVal;
    }
  
    ///<summary>
    ///Returns something.something.something representing the full name
    ///of this table, unquoted.
    ///</summary>
    public string GetQualifiedName(){ 
      // The nul character means no quoting, so the parts are joined without quote characters.
      string oRetVal = GetQualifiedNameWith( '\0' );
      return oRetVal;
    }
    
    ///<summary>
    ///Retuns a qualified name for this using the given 
    ///identifier quote character.
    ///</summary>
    public string GetQualifiedNameWith( char a_quote ){
      string oRetVal = BuildQualifiedName( a_quote, a_quote );
      return oRetVal;
    }
    
    ///<summary>
    ///Returns a qualified name that is quoted with
    ///the given start and end characters.
    ///</summary>
    public string BuildQualifiedName( char a_start, char a_end ){
    
      //return something in the form "quote table.quote name.quote ..."
      string oRetVal;
      // With neither schema nor catalog the table name alone is returned, for example [t] for
      // start '[' and end ']'.
      if( null == m_schema && null == m_catalog ){
      	//[quote_char]table[quote_char]
				oRetVal = QuoteTableName(a_start,a_end);
      }else{
				//names for "catalog.schema.table" are optional.
				RecordList2<string> optional_name = new RecordList2<string>( );
				
				bool goodName;
				// A name built from parts reads m_parts; a builder always fills it, so it is
				// non-null here.
				for( int i = 0; i < m_parts.Length; i++ ){
					// Only parts for which this check fails are emitted, and a skipped part drops
					// its dot too, so catalog null, schema s and table t gives s.t.
					goodName = StringUtil.vO( m_parts[i] );
					
					if( ! goodName ){
						SqlBuilder sb = new SqlBuilder( );
						if( '\0' != a_start ){ sb.NM(a_start); }
						sb.NM(m_parts[i]);
						if( '\0' != a_end ){ sb.NM(a_end); }
						
						// The first three parts are appended in order; any later part is inserted
						// at index i-3, in front of what is already there.
						if( i < 3 ){
							optional_name.Add( sb.ToString( ) );
						} else {
							optional_name.InsertAt( i-3, sb.ToString( ) );
						}
					}
				}
				
				oRetVal = StringUtil.Um( ".", optional_name );
      }
      
      return oRetVal;
    }
    
    private string QuoteTableName( char a_start, char a_end ){
			string sRetVal;
			if('\0' != a_start){
				// The table name is quoted only when a start character is given; the end character
				// is used whenever it is.
				sRetVal = a_start+m_table+a_end;
			} else {
				sRetVal = m_table;
			}
    	return sRetVal;
    }
    
    ///<summary>
    ///Returns either the table name or the table alias, whatever has priority.
    ///</summary>
    public string GetDisplayName(){
      string oRetVal = this.GetName( );
    
      //the alias has priority unless the name itself qualifies.
      bool good = NameRules.o( oRetVal ); 
			
      // The alias replaces the name only when the name fails this check and an alias exists.
      if( !good && null != m_tableAlias ){
        //priority to the alias
        oRetVal = m_tableAlias;
      }
      
      return oRetVal;
    }
    
    ///<summary>
    ///Returns an array containing the "fully qualified name" 
    ///of this table ref(i.e. {"catalog","schema","table"}).
    ///Any of these may be null.
    ///</summary>
    public string[] GetParts(){
      string[] res = m_parts;
      return res;
    }
		
		///<summary>
		///Fetches the innermost table ref, following nested table refs
		///and the from clause of a nested subquery.
		///</summary>
    public QualifiedName GetRoot(){ 
      QualifiedName result;
      
      // A nested table ref has priority over a nested subquery when both are set.
      if( null != m_parent ){
         result = m_parent.GetRoot();
      } else if( null != m_source ){
        //descend into the from clause of the subquery, if it has one.
        QualifiedName from = m_source.GetSourceTable();
        // A subquery without a from clause stops the descent at this reference.
        if( from != null ){
        	result = from.GetRoot( );
        } else {
        	result = this;
        }
        
      }else{
        result = this;
      }
      
      return result;
    }
		
		///<summary>
		///Fetches the ordering attached to this table ref.
		///</summary>
    public CsvDialect GetOrdering(){
      CsvDialect oRetVal = m_ordering;
      return oRetVal;
    }
    
    ///<summary>
    ///Gets the hint assocciated with this table ref,
    ///or null if there is none.
    ///</summary>
    public QueryDescriptor GetHint(){
      QueryDescriptor oRetVal = m_hint;
      return oRetVal;
    }
		
		///<summary>
		///Visits this table ref.
		///</summary>
    public void Accept( IVisitor visitor ){
      visitor.VisitQuery( this );
    }

		///<summary>
		///Yes when the nested subquery member is non-null.
		///</summary>
    public bool HasSource(){
      bool oRetVal =  null != m_source;
      return oRetVal;
    }
		
		///<summary>
		///Yes when the nested table ref member is non-null.
		///</summary>
    public bool HasParent(){
      bool oRetVal = null != m_parent;
      return oRetVal;
    }
                     
		///<summary>
		///Yes when the options member is non-null.
		///</summary>
    public bool HasOptions(){
      bool oRetVal = null != m_options;
      return oRetVal;
    }
                     
		///<summary>
		///Yes when there is no nested subquery, no nested table ref and no condition.
		///</summary>
    public bool IsPlain(){
      bool oRetVal = ! HasSource() && ! HasParent() && !HasCondition();
      return oRetVal;
    }
                     
		///<summary>
		///Is this table ref a placeholder?
		///</summary>
    public bool IsPlaceholder(){
      // The test compares the name against the placeholder constant, so any reference named like
      // it is treated as a placeholder.
      bool oRetVal = StringUtil.tN( m_table, PLACEHOLDER_NAME );
      return oRetVal;
    }

		///<summary>
		///Whether a condition is attached to this table ref.
		///</summary>
    public bool HasCondition(){
      bool oRetVal = ! (GetCondition() == null);
      return oRetVal;
    }

		///<summary>
		///Whether an ordering is attached to this table ref.
		///</summary>
    public bool HasOrdering(){
      bool oRetVal = null != m_ordering;
      return oRetVal;
    }
		
		///<summary>
		///See if the alias differs from the table name.
		///</summary>
    public bool HasDistinctAlias(){
      // True when only the alias is set, or when both are set and differ by ordinal comparison.
      // Since Build defaults the alias to the name, this is false unless an alias was given
      // explicitly.
      bool oRetVal = this.GetName() == null && this.GetAlias( ) != null ||
                     this.GetName() != null && this.GetAlias( ) != null && 
                     (!this.GetName().Equals( this.GetAlias() )); 
      
      return oRetVal;
    }
    
    ///convenience factory
    public static Builder Begin( string a_qtn ){
      Builder oRetVal = new Builder( a_qtn );
      return oRetVal;
    }

    ///constructs a copy
    public static Builder BeginFrom( QualifiedName a_qref ){ 
      Builder oRetVal = new Builder( a_qref );
      return oRetVal;
    }

		///convenience factory from catalog, schema and table
    public static Builder BeginWithParts( string a_qt, string a_b, string a_a ){
    	Builder oRetVal = 
        new Builder( a_qt, a_b, a_a );
      return oRetVal;
    }
    
    ///convenience factory for derived tables
    public static NestedQueryBuilder BeginNestedQuery( SelectStatement a_query ){
      NestedQueryBuilder oRetVal = new NestedQueryBuilder( a_query );
      return oRetVal;
    }
    
    ///convenience method for nested joins
    public static NestedJoinBuilder BeginNestedJoin( QualifiedName a_qref ){
      NestedJoinBuilder oRetVal = new NestedJoinBuilder( a_qref );
      return oRetVal;
    }

    /// <summary>
    /// Name given to placeholder references; IsPlaceholder tests against this same value.
    /// </summary>
    private static readonly string PLACEHOLDER_NAME = "____";    
    
    ///<summary>
    ///Helps one define a table ref piecemeal. 
    ///</summary>
    public sealed class Builder{
      internal readonly string Name; 
      internal string Alias = null; 
      internal AliasedItems Options = null; 
      internal string Catalog = null; 
      internal string Schema = null; 
      internal Projection Condition = null; 
      internal QualifiedName Parent = null; 
      internal SelectStatement Source = null; 
      internal CsvDialect Ordering = null; 
      internal QueryDescriptor Hint = null; 
      internal string[] Parts = null; 
      /// <summary>
      /// -1 means no index was set.
      /// </summary>
      internal int Index = -1; 
      
      public Builder( string a_table ){
      	this.Name = a_table;
      }
    
    	public Builder( string a_catalog, string a_schema, string a_table ){
				this.Catalog = a_catalog;
				this.Schema = a_schema;
				this.Name = a_table;
    	}
    	
    	/// <summary>
    	/// Copies the references, not deep copies; Build writes into a copy of the parts array.
    	/// </summary>
    	public Builder( QualifiedName a_base ){
    		this.Name = a_base.GetName( );
    		this.Alias = a_base.GetAlias( );
				this.Options = a_base.GetOptions( );
    		this.Catalog = a_base.GetCatalog( ); 
    		this.Schema = a_base.GetSchema( );
    		this.Condition = a_base.GetCondition( ); 
    		this.Parent = a_base.GetParent( ); 
    		this.Source = a_base.GetSource( );
    		this.Ordering = a_base.GetOrdering( );
    		this.Hint = a_base.GetHint( );
    		this.Parts = a_base.GetParts( );
        Index = a_base.m_index;
    	}

    	///<summary>
    	///Sets the alias member.
    	///</summary>
      public QualifiedName.Builder WithAlias( string value ){
        Alias = value; 
        return this;
      }

    	///<summary>
    	///Sets the options member.
    	///</summary>
      public QualifiedName.Builder WithOptions( AliasedItems value ){
        Options = value; 
        return this;
      }

    	///<summary>
    	///Sets the catalog member.
    	///</summary>
      public QualifiedName.Builder WithCatalog( string value ){
        Catalog = value; 
        return this;
      }

    	///<summary>
    	///Sets the schema member.
    	///</summary> 
      public QualifiedName.Builder WithSchema( string value ){
        Schema = value; 
        return this;
      }
    	///<summary>
    	///Sets the condition member.
    	///</summary>
      public QualifiedName.Builder WithCondition( Projection value ){
        Condition = value; 
        return this;
      }
    	///<summary>
    	///Sets the nested table ref member.
    	///</summary>
      public QualifiedName.Builder WithParent( QualifiedName value ){
        Parent = value; 
        return this;
      }
    	///<summary>
    	///Sets the nested subquery member.
    	///</summary>
      public QualifiedName.Builder WithSource( SelectStatement value ){
        Source = value; 
        return this;
      }

    	///<summary>
    	///Sets the ordering member.
    	///</summary>
      public QualifiedName.Builder WithOrdering( CsvDialect value ){
        Ordering = value; 
        return this;
      }
    	///<summary>
    	///Sets the hint member.
    	///</summary>
      public QualifiedName.Builder WithHint( QueryDescriptor value ){
        Hint = value; 
        return this;
      }
      
      ///<summary>
      ///Sets the array of parts of the table name.
      ///</summary>
      public QualifiedName.Builder WithParts( string[] value ){
        Parts = value;
        return this;
      }
      
      ///<summary>
      ///Sets the ordinal number for the table name.
      ///</summary>
      public QualifiedName.Builder WithIndex( int value ){
        Index = value;
        return this;
      }

      ///<summary>
      ///Finishes building the object and returns one.
      ///
      ///Whenever the alias isn't set(i.e. is null)
      ///then it is set to the table name.
      ///</summary>
      public QualifiedName Build( ){ 
        QualifiedName oRetVal;
      	
      	//restore consistency of parts/schema/catalog/table
  			if( null == Parts ){
  				//should happen most frequently...
  				Parts = new string[3];
  				Parts[0] = Catalog;
  				Parts[1] = Schema;
  				Parts[2] = Name;
  			} else {
  				//set the parts array appropriately.
  				Parts = (string[])Parts.Clone();
  				Catalog = StringUtil.tQ( Catalog, Parts[0] ); 
  				Parts[0] = Catalog;
  				Schema = StringUtil.tQ( Schema, Parts[1] ); 
  				Parts[1] = Schema;
  				// The table slot is always overwritten with Name, so the parts array must have at
  				// least three entries.
  				Parts[2] = Name; //back-fill table. Just in case...
  			}
  			
        //set alias to the table name if no alias given..
        if( null == Alias ){
        	// A null alias becomes the table name, so GetAlias is never null after Build unless
        	// the name is null too.
        	Alias = Name;
        }
      
        oRetVal = new QualifiedName( this );
        return oRetVal; 
      }
    }
    
    ///<summary>
    ///Helps one define a table ref with a nested subquery piecemeal.
    ///</summary>
    public sealed class NestedQueryBuilder{
      internal readonly SelectStatement Source;
      internal string Alias = null;

      ///<summary>
      ///Required to be non-null.
      ///</summary>
      public NestedQueryBuilder( SelectStatement a_nested ){
      	this.Source = a_nested;
      }
      
  
      ///<summary>
      ///Sets the alias member.
      ///</summary> 
      public QualifiedName.NestedQueryBuilder WithAlias( string value ){
        Alias = value; 
        return this;
      }
  
      ///<summary>
      ///Finishes building the object and returns a "NESTED_QUERY" table ref
      ///wrapped around the subquery with the alias set.
      ///</summary>
      public QualifiedName Build( ){ 
        QualifiedName oRetVal = 
          new Builder( "NESTED_QUERY" )
              .WithAlias( this.Alias ).WithSource( this.Source ).Build();
        return oRetVal;
      }
    }
    
    ///<summary>
    ///Helps one define a table ref wrapped around a nested
    ///table ref piecemeal.
    ///</summary>
    public sealed class NestedJoinBuilder{
      internal readonly QualifiedName Parent;
      internal string Alias = null;
      public NestedJoinBuilder( QualifiedName a_nested ){
      	this.Parent = a_nested;
      }
  
      ///<summary>
      ///Sets the alias member.
      ///</summary> 
      public QualifiedName.NestedJoinBuilder WithAlias( string value ){
        Alias = value; 
        return this;
      }
  
      ///<summary>
      ///Finishes building the object and returns a NESTED_JOIN 
      ///table reference with the alias set.
      ///</summary>
      public QualifiedName Build( ){ 
        // As with nested queries, a missing alias falls back to the literal name NESTED_JOIN.
        QualifiedName oRetVal = new Builder( "NESTED_JOIN" )
              .WithAlias( this.Alias ).WithParent( this.Parent ).Build();

        return oRetVal;
      }
    }
  }//class 
  
  ///<summary>
  ///Holds a name and alias together with two lists of expressions.
  ///
  ///Instances of this class should be considered immutable.
  ///</summary>
  public class AliasedItems {
    /// <summary>
    /// The short form leaves the alias and the secondary list null.
    /// </summary>
    public AliasedItems( string aPrimaryTable, ItemList2<Expression> aVirtualTableNames ) : this( aPrimaryTable, null, aVirtualTableNames, null ){}

    public AliasedItems( string aPrimaryTable, string aPrimaryTableAlias, ItemList2<Expression> aVirtualTableNames, ItemList2<Expression> aDistinctTableNames ){
      primaryTable = aPrimaryTable;
      primaryTableAlias = aPrimaryTableAlias;
      virtualTableNames = aVirtualTableNames;
      distinctTableNames = aDistinctTableNames;
    }

    public ItemList2<Expression> GetSecondaryItems(){
      ItemList2<Expression> oRetVal = this.distinctTableNames;

      return oRetVal;
    }

    public ItemList2<Expression> GetPrimaryItems(){
      ItemList2<Expression> oRetVal = this.virtualTableNames;

      return oRetVal;
    }
    
    public string GetAlias(){ 
      string oRetVal = this.primaryTableAlias;
      return oRetVal;
    }
    
    public string GetName(){
      string oRetVal = this.primaryTable;
      return oRetVal;
    }
    
    private readonly ItemList2<Expression> distinctTableNames;
    private readonly ItemList2<Expression> virtualTableNames;
    private readonly string primaryTable;
    private readonly string primaryTableAlias;
  }//class
  
  
  
  ///<summary>
  ///A token that represents a function, variable, operator, or
  ///other item that is atomic.
  ///
  ///The static fields that can be accessed off of this class
  ///represent several commonly occurring tokens.
  ///</summary>
  public sealed class Token {
    public Token( string _token, TokenKind _kind ):
      this( _token, false, null, null, _kind ){}

    public Token( string _token, bool _isVar, string _openQuote, string _closeQuote, TokenKind _kind ){
      Kind = _kind;
      Text = _token;
      IsDelimited = _isVar;
      OpenQuote = _openQuote;
      CloseQuote = _closeQuote;
    }
  
    ///<summary>
    ///@return true if this equals the empty token, false otherwise.
    ///</summary>
    public bool IsEmpty(){
      // Equality with Empty means empty text of the default kind.
      bool oRetVal = Equals( Empty );
      
      return oRetVal;
    }

    ///<summary>
    ///Returns the text of the token.
    ///</summary>
    public override string ToString(){
      string oRetVal = Text;
      return oRetVal;
    }

    ///<summary>
    ///Sees if the given string matches this token. Only plain, non-delimited
    ///tokens of the default kind can match.
    ///</summary>
    public bool MatchesKeyword( string _token ){
      bool oRetVal;
      // Constants, operators and other kinds never match a keyword, even when their text is the
      // same.
      if( TokenKind.token != Kind ){
        oRetVal = false;
      } else if( IsDelimited ){
        // Delimited tokens never match, so a quoted identifier is not read as a keyword.
        oRetVal = false;
      } else {
        oRetVal = StringSlicer.I( Text, _token );
      }
      
      return oRetVal;
    }
    
    ///<summary>
    ///Compute a hash code based on the kind of token and its text, 
    ///independent of case.
    ///</summary>
    public override int GetHashCode(){
      // Lower-casing keeps the hash in line with Equals, which ignores case, so "Select" and
      // "SELECT" of one kind hash alike. Null text throws here.
      int hashCode = 7;
      hashCode = 97*hashCode + Kind.GetHashCode();

      //we want a case-independent value.
      hashCode = 97*hashCode + Text.ToLower().GetHashCode();
      
      int oRetVal = hashCode;
      
      return oRetVal;
    }

    ///<summary>
    ///One instance will compare as equal to another if they are
    ///of the same kind and represent the same text. A string compares
    ///against the text only.
    ///</summary>
    public override bool Equals( object o ){
      bool bRetVal;
      if( o is Token ){
        Token oa = (Token)o;
        // The comparison is on text and kind only; delimited status and quotes are ignored.
        bRetVal = StringSlicer.I( Text, oa.Text ) &&
          oa.Kind == Kind;
      } else if( o is string ){
        //compare just the token value...
        string a = (string)o;
        // A plain string matches on text alone, whatever the kind, so Equals is not symmetric with
        // string.Equals.
        bRetVal = StringSlicer.I( Text, a );
      } else {
        bRetVal = false;
      }
      
      return bRetVal;
    }

    ///<summary>
    ///Sees if the given string is equal to the text of this token.
    ///</summary>
    public bool MatchesText( string _token ){
      bool oRetVal = StringSlicer.I( Text, _token );
      return oRetVal;
    }

    ///<summary>
    ///Sees if this token is a question mark or a "@" variable and hence a
    ///substitution token.
    ///</summary>
    public bool IsParameter(){
      // The question-mark kind and undelimited @-prefixed tokens both count as parameters; a
      // delimited "@x" does not.
      bool oRetVal = Equals( QuestionMark ) ||
                       Kind == TokenKind.questionmark ||
        ( TokenKind.token == Kind && Text.StartsWith( "@" ) && !IsDelimited );
      return oRetVal;
    } 

    /// <summary>
    /// These shared tokens are public fields that are not readonly, so assigning one elsewhere
    /// would change matching for every caller.
    /// </summary>
    public static Token Empty = new Token( "", TokenKind.token );
    public static Token Null = new Token( "NULL", TokenKind.constant );

    ///<summary>
    ///Question-mark token used for parameter databinding.
    ///</summary>
    public static Token QuestionMark = new Token( "?", TokenKind.questionmark );
    
		///<summary>
		///{
		///</summary>
    public static Token OpenBrace = new Token( "{", TokenKind.leftbrace );
		///<summary>
		///}
		///</summary>
    public static Token CloseBrace = new Token( "}", TokenKind.rightbrace );
		///<summary>
		///(
		///</summary>
    public static Token OpenParen = new Token( "(", TokenKind.leftparen );
		///<summary>
		///)
		///</summary>
    public static Token CloseParen = new Token( ")", TokenKind.rightparen );

	///<summary>
	///The dot (".") used between the catalog, schema, and table in fully qualified
	///table names, and potentially other places.
	///</summary>
    public static Token Dot = new Token( ".", TokenKind.dot );

#region fields for instance
    ///<summary>
    ///Holds the kind this object represents.
    ///</summary>
    public readonly TokenKind Kind;
    
    ///<summary>
    ///The "atomic" item is what we actually contain
    ///and is our value.
    ///</summary>
    public readonly string Text;
    
    ///<summary>
    ///Says that the token was delimited and is matched case-sensitively.
    ///</summary>
    public readonly bool IsDelimited;

    ///<summary>
    ///The opening quote given at construction. May be null.
    ///</summary>
    public readonly string OpenQuote;
    
    ///<summary>
    ///The closing quote given at construction. May be null.
    ///</summary>
    public readonly string CloseQuote;
#endregion fields for instance
  }///class

  ///<summary>
  ///A token stream over an SQL string, backed by a tokenizer.
  ///</summary>
  public sealed class TokenStream {
    ///<summary>
    ///Generates a token stream on the input.
    ///</summary>
    public TokenStream(string exp){
      m_str = new SqlTokenizer( exp );
    }

    ///<summary>
    ///Generates a token stream on the input using the given name format.
    ///</summary>
    public TokenStream(string exp, NameFormat mapping){
      m_str = new SqlTokenizer( exp, mapping );
    }

    ///<summary>
    ///@return true if there is another token remaining in the input string.
    ///</summary>
    public bool HasMoreTokens(){
      // The result is returned as the tokenizer gives it, with no negation.
      bool oRetval = m_str.IsAtEnd();
      return oRetval;
    }

    ///<summary>
    ///Sees what the next token in the input is, without removing it.
    ///</summary>
    public Token PeekToken(){
      Token oRetVal = m_str.PeekToken();
      return oRetVal;
    }

    ///<summary>
    ///Sees what the next given count of tokens are, 
    ///without removing them.
    ///</summary>
    public Token[] PeekTokens(int aCount){
      Token[] oRetVal = m_str.PeekTokens( aCount );
      return oRetVal;
    }
    
    ///<summary>
    ///Reads the next token from the input.
    ///</summary>
    public Token NextToken(){
      Token oRetVal = m_str.ReadToken();
      return oRetVal;
    }

    ///<summary>
    ///Reads an identifier from the input.
    ///</summary>
    public Token LookAhead(){
      Token oRetVal = m_str.ExpectIdentifier();
      return oRetVal;
    }

    ///<summary>
    ///Constructs a parse error given the specified message.
    ///</summary>
    public Exception CreateError( string aMessage ){
      Exception oRetVal = m_str.CreateSyntaxError( aMessage );
      return oRetVal;
    }
    
    ///<summary>
    ///Expects the given keyword.
    ///</summary>
    public void Expect( string keyword ){
      m_str.ExpectKeyword( keyword );
    }
    
    ///<summary>
    ///Requires the given token.
    ///</summary>
    public void Require( string tokenName ){ 
      m_str.ExpectToken( tokenName );
    }
    
	///<summary>
	///@return the tokenizer's current position.
	///</summary>
    public int GetCount(){
      int oRetVal = m_str.GetPosition();
      return oRetVal;
    }
    
    ///<summary>
    ///@return the position where the current token starts.
    ///
    ///This is used in cases where we need to "back up" to 
    ///a previous position in the string being parsed.
    ///</summary>
    public int GetPosition() {
      // This is the start of the current token, not the scanner position returned by GetCount;
      // pass this value to SetPosition to back up.
      int oRetVal = m_str.GetTokenStart();
      return oRetVal;
    }

    ///<summary>
    ///Fetches the current token.
    ///</summary>
    public Token CurrentToken(){
      Token oRetVal = m_str.GetCurrentToken();
      return oRetVal;
    }
    
    ///<summary>
    ///Moves to the given position in the buffer. This is the
    ///counterpart to GetPosition().
    ///</summary>
    public void SetPosition(int n){
      m_str.SetPosition(n);
    }

    ///<summary>
    ///Reads a trimmed segment of the input.
    ///</summary> 
    public string ReadWord(){
      string oRetval = m_str.GetTrimmedSegment();
      return oRetval;
    }
      
    ///<summary>
    ///Returns the text of the tokenizer.
    ///</summary>
    public string ReadString(){
        string oRetVal = m_str.GetText();
        return oRetVal;
    }

    public void Reset(){
      // Unlike SetPosition, this does not move the stream to a saved position.
      m_str.StartToken();
    }
    
    ///<summary>
    ///Formats the given value as SQL text for the given options.
    ///</summary>
    public static string ToSql( SqlValue aAST, NameCaseOptions aConfig ){
      string oRetVal = SqlTokenizer.FormatLiteral( aAST, aConfig );
        
      return oRetVal;
    }
#region fields for instance
    ///<summary>
    ///the scanner used to split out the tokens
    ///</summary>
    private readonly SqlTokenizer m_str;
#endregion fields for instance
  }//class


  ///<summary>
  ///Holds a mode together with a list of nodes.
  ///</summary>
  public class ValueRow
  {
    
    ///<summary>
    ///Constructs a holder with the given mode and no nodes.
    ///</summary>
    public ValueRow( int union_type ) : this( union_type, new ItemList2<SqlNode>() )
    {
    }

    ///<summary>
    ///Constructs a holder with the given mode and nodes.
    ///</summary>
    public ValueRow( int union_type, ItemList2<SqlNode> pkeys )
    {
      m_union_type = union_type;
      primary_key_columns = pkeys;
    }
    
    ///<summary>
    ///Gets the mode given at construction.
    ///</summary>
    public int GetCount()
    {
      // Returns the mode given at construction, not the number of nodes.
      int oRetVal = m_union_type;    
      return oRetVal;
    }
    
    ///<summary>
    ///Gets the nodes.
    ///</summary>
    public ItemList2<SqlNode> GetValues()
    {
      ItemList2<SqlNode> oRetVal = primary_key_columns;    
      return oRetVal;
    }
    
    private readonly int m_union_type;
    private readonly ItemList2<SqlNode> primary_key_columns;
    
    ///<summary>
    ///Mode constants.
    ///</summary>
    public static readonly int FirstMode = 1;
    public static readonly int SecondMode = 2;
  }//class
}
