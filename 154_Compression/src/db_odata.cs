/*
 * Parses a feed through a filter that watches each start element, gathering hrefs of link elements
 * whose rel is "next" and tracking whether the element carries null="true" so its empty values
 * become null. WritePagingMetadata turns what was gathered into paging output, so
 * ProcessStartElement must have run over the feed first. The remaining classes are plain holders:
 * a sort entry that is also its own comparer, annotation expressions and targets filled part by
 * part from name and value pairs, and small records for element data and fetch options.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Compression {

  // collects next page links while the feed is parsed
  internal class NextPageLinkFilter : AtomFeedParser, IMarkupListener {

    /// <summary>
    /// Receives "rabbithole=" before the first gathered href and "|" before each later one, chosen
    /// by whether pageLinks.j() is positive.
    /// </summary>
    private DecimalBuilder pageLinks = new DecimalBuilder() ;
    /// <summary>
    /// Set instead of pageLinks when the inherited any flag is true, and a later next link
    /// overwrites an earlier one.
    /// </summary>
    public string NextLink = null ;
    public int PageCount = 0 ;
    /// <summary>
    /// Reset at every start element, so it applies to values only until the next element begins.
    /// </summary>
    private bool isNullValue = false ;

    /// <summary>
    /// ANDed into the emit argument passed to the base parser, so false suppresses emission for
    /// every element.
    /// </summary>
    private bool includeLinks = true ;

    public NextPageLinkFilter ( IRequestContext context ) : base( context ) {
    }
 
    public void WritePagingMetadata ()
    {
      // Nothing is written when neither path gathered a next link.
      if ( pageLinks.j() > 0 || NextLink != null )
      {
        if ( Writer.G() > 0 )
        {
          // "|" goes before NextLink only when pageLinks.j() is positive, so with NextLink "b" the
          // argument is "|b"; with NextLink null an empty string is passed.
          pageLinks.dt ( ( pageLinks.j() > 0 && NextLink != null ) ? "|"+NextLink : NextLink != null ? NextLink : "" ) ;
          // fill the page with null rows (this is hack to make paging work)
          for ( int i = ((BatchPartList)Writer.v()).G() ; i < Host.X() ; i++ ) ((BatchPartList)Writer.v()).Add ( null ) ;
          Host.m ( "meta:nextpage", Host.X() ) ;
          // add the rabbithole
          ((BatchPartList)Writer.v()).Add ( pageLinks.ToString() ) ;
        }
      }
        
      // Runs whether or not metadata was written above.
      PageCount = Writer.G() ;
      e() ;
    }
 
    public new void ProcessStartElement ( string namespaceUri , string localName , string qualifiedName , bool emit )
    {
      if ( localName.Equals("link") )
      {
        // Both attributes are read before the checks, and rel must equal "next" exactly, case
        // included.
        string rel = aL ( "rel" ) ;
        string href = aL ( "href" ) ;
        if ( (!StringUtil.Ts( rel )) && rel.Equals("next") && (!StringUtil.Ts( href )) )
        {
          if ( !any ) 
          { 
            pageLinks.dt ( pageLinks.j() > 0 ? "|" : "rabbithole=" ).dt ( href ) ;
          }
          else
          {
            NextLink = href ;
          }
        }
      }

      // Any value other than exactly "true", including a missing attribute, clears the flag.
      string nullAttribute = aL ( "null" ) ;
      if ( !StringUtil.Ts( nullAttribute ) && nullAttribute.Equals("true") )
      {
        isNullValue = true ;
      }
      else
      {
        isNullValue = false ;
      }

      // continue
      base.ProcessStartElement ( namespaceUri , localName , qualifiedName , includeLinks && emit ) ;
    }
 
    protected internal override void ApplyAttributeValue ( string name , string value )
    {
      // an empty value of an element marked null is passed on as null
      if ( isNullValue  && "".Equals(value) ) value = null ;
      base.ApplyAttributeValue ( name , value ) ;

    }
 

    public void SetIncludeLinks ( bool include ) { includeLinks = include ; }
  }

  // table sort comparitor class
  internal class SortableEntry : IComparer
  { 
    /// <summary>
    /// Casts both arguments to SortableEntry, so any other type throws InvalidCastException;
    /// SortKeys compare ordinally ignoring case, so "apple" and "Apple" give 0 and "a" sorts before
    /// "B".
    /// </summary>
    public int Compare ( object d, object e) 
    { 
      int h = String.Compare
      (
          ((SortableEntry)d).SortKey, ((SortableEntry)e).SortKey, 
          StringComparison.OrdinalIgnoreCase
      ); 
      return h ; 
    }

    public string SortKey = "" ;
    public string Label = "" ;
    public StructuralDefinition ParentNode = null ;
    public bool IsVisible = true ;
    public bool IsExpanded = false ;
    public bool IsSelected = false ;
    public bool IsReadOnly = false ;
    public int SortIndex = -1 ;
    public int Depth = -1 ;
    public string Description = "" ;
    public EntryList<ValueTermBuilder> Children = null ;
    public LookupTable<string,string> Properties = new LookupTable<string,string>() ;
    public SortableEntry2 Metadata = null ;
  }

  
  // a value
  internal class AnnotationExpression : ExpressionBase
  { 

    public string PropertyName ;
        
    public string ValueType ;
    public string KindList ;
    public string PropertyPath ;

    public EntryList<AnnotationCollection> Items ;

    public LookupTable<string,string> Extras ; // other attributes

    /// <summary>
    /// Parts ("String","x") then ("Int","5") leave ValueType "x,5" and KindList "String,Int",
    /// keeping each value beside its kind at the same comma position; PropertyPath accumulates the
    /// same way, while Property keeps only the last value.
    /// </summary>
    public void AddAnnotationPart ( string name , string value , string ns )
    {
      switch ( name )
      {
        case "Property" :
          PropertyName = value ; 
          break ;
        case "PropertyPath" :
          if ( PropertyPath == null ) PropertyPath = value ; else PropertyPath = PropertyPath + "," + value ;
          break ;
        case "String" :
        case "Int" :
        case "Bool" :
          if ( ValueType == null ) ValueType = value ; else ValueType = ValueType + "," + value ;
          if ( this.KindList == null ) this.KindList = name ; else this.KindList = this.KindList + "," + name ; 
          break ;
        case "EnumMember" :
          // Created on the first EnumMember part, so it stays null when none arrive.
          if ( EnumMembers == null ) EnumMembers = new EntryList<string>() ;  
          EnumMembers.Add ( value ) ;
          break ;
        default :
          // Names not matched above are passed to Extras.T, with the table created on first use.
          if ( Extras == null ) Extras = new LookupTable<string,string>() ;
          Extras.T ( name , value ) ;
        break ;
      }
    }
  
    public EntryList<string>     EnumMembers = null ; // of enumvalues
  }

  // an annotation
  internal class AnnotationCollection
  {
    public EntryList<AnnotationExpression> Annotations ; // items in this Annotation
  }
  

  // data object
  internal class ElementInfo 
  { 
    public string Key      = "" ;
    public string Value    = "" ;
    public string Text     = "" ;
  }

  // kolumn type
  internal class FetchOptions
  {
    public string Source = null ;
    public bool IsEnabled = false ;
    public bool IsDebug = false ;
    public bool IsStrict = false ;
    public bool UseCache = false ;
    public bool IsRequired = false ;
  }

  // target
  internal class AnnotationTarget : ExpressionBase
  {
    public string TargetName ;
    public string QualifierName ;
    
    public EntryList<ValueTermBuilder> Targets ;

    /// <summary>
    /// Only Target and Qualifier are recognized; any other name is ignored, and a repeated name
    /// replaces the earlier value.
    /// </summary>
    public void ApplyTargetPart ( string name , string value , string ns )
    {
      switch ( name )
      {
        case "Target" :
          TargetName = value ;
          break ;
        case "Qualifier" :
          QualifierName = value ;
          break ;
      }
    }
  }

}
