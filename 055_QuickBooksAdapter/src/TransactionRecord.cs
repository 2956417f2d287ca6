namespace QuickBooksAdapter {
/// <summary>
/// Base class for transaction records. Builds the query and delete
/// requests and parses the repeating line lists of a transaction.
/// </summary>
internal abstract class TransactionRecord :QbRequestBase
{
	/// <summary>
	/// Whether to include linked transactions.
	/// </summary>
	public bool IsIncludeLinkedTxns = false;
		
	/// <summary>
	/// Whether to include line items.
	/// </summary>
	public bool IsIncludeLineItems = true;
	
    protected internal TextItemList LinkedTxn;
    
    public DollarAmountField TaxRate;
    
    public DollarAmountField ExchangeRateSource;
    
    public StringField ExchangeRateTarget;
    
    public DecimalField ExchangeRate;
    
	/// <summary>
	/// Constructor
	/// </summary>
	public TransactionRecord(object owner)
     :base(owner)
	{
	}

	/// <summary>
	/// An index of -1 means the record has no such line list; OnAfterParse skips it.
	/// </summary>
	internal abstract int GetFirstLineIndex();

	internal abstract int GetSecondLineIndex();

	/// <summary>Sets the value of IncludeLinkedTxns.</summary>
	public void GetLocalAuth(bool value)
	{
	   this.IsIncludeLinkedTxns	= value;
	}

	/// <summary>Gets the value of IncludeLinkedTxns.</summary>
	public bool GetCreditCardAccountId()
	{
	   bool ret = this.IsIncludeLinkedTxns;
	   return ret;
	}
	
	/// <summary>Sets the value of IncludeLineItems.</summary>
	public void IsSslEnabled(bool value)
	{
	   this.IsIncludeLineItems = value;
	}

	/// <summary>Gets the value of IncludeLineItems.</summary>
	public bool BuildExportXml()
	{
	   bool ret = this.IsIncludeLineItems;
	   return ret;
	}
	
	/// <summary>
	/// Internal method to create a request.
	/// </summary>
	internal override string DeleteOpenTag()
	{
		string ret;
	   // Create delete request.
		ret = "<TxnDelRq>" + "<TxnDelType>" + this.EntityTag() 
		   + "</TxnDelType>";
		return ret;
	}

	/// <summary>
	/// Internal method to create a request.
	/// </summary>
	internal override string DeleteCloseTag()
	{
		string ret;
		ret = "</TxnDelRq>";
		return ret;
	}

	/// <summary>
	/// Internal method to create a request.
	/// </summary>
   internal override string GetOpenTag( )
   {
      string ret;
      // Create query request.
      ret = "<" + this.EntityTag() + "QueryRq>" + "<TxnID>";
      return ret;
   }
   
	/// <summary>
	/// Internal method to create a request.
	/// </summary>
	internal override string GetCloseTag()
	{
      string ret;
      ret = "</TxnID>";
      
      // Order is important here, must follow naming convention
      if (((QuickBooksSession)this).HasSessionTickets() == false && this.BuildExportXml() == true)
      {
         ret = ret + "<IncludeLineItems>true</IncludeLineItems>";
      }

      if (this.GetCreditCardAccountId() == true)
      {
         ret = ret + "<IncludeLinkedTxns>true</IncludeLinkedTxns>";
      }
      
      ret = ret + this.BuildIncludeRetElements();

      // OwnerID 0 is sent only from version 2.0 on and only without session tickets.
      if (this.CheckVersion( "2.0" ) == true && ((QuickBooksSession)this).HasSessionTickets() == false)
      {
         ret = ret + "<OwnerID>0</OwnerID>";
      }

      ret = ret + "</" + this.EntityTag() + "QueryRq>";
      
      string totalRequest = ret;
      return totalRequest;
	}

	/// <summary>
	/// Internal code only. Not visible to developer.
	/// </summary>
	protected internal override void OnAfterParse( QbXmlParser parser )
	{
      if (this.GetFirstLineIndex() != -1)
      {
         ((QuickBooksAdapter.LineList)(object) this.Fields[this.GetFirstLineIndex()]).ParseLines(parser);
      }
      
      if (this.GetSecondLineIndex() != -1)
      {
         ((QuickBooksAdapter.LineList)(object) this.Fields[this.GetSecondLineIndex()]).ParseLines(parser);
      }

      if (this.LinkedTxn != null)
      {
         this.LinkedTxn.ParseLines(parser);
      }
	}

	/// <summary>
	/// Internal method called by parsing code to set value of returned attribute.
	/// Unless this needs to be overridden for different behavior, application developers
	/// do not use this.
	/// </summary>
	protected internal override string ReadSpecialField( ConnectionOptions option )
   {
      // TransactionId and ro-TransactionId are aliases mapped onto Id and ro-Id, for both reads
      // and writes.
      if (option.i( "TransactionId" ) == true)
      {
         if (option.m() == true)
         {
            option = new ConnectionOptions( "Id" );
            return base.ReadSpecialField( option );
         }
         else
         {
            option = new ConnectionOptions( "Id=" + option.d() );
            return base.ReadSpecialField( option );
         }
      }
      else if (option.i( "ro-TransactionId" ) == true)
      {
         if (option.m( ) == true )
         {
            option = new ConnectionOptions( "ro-Id" );
            return base.ReadSpecialField( option );
         }
         else
         {
            option = new ConnectionOptions( "ro-Id=" + option.d() );
            return base.ReadSpecialField( option );
         }
      }
      else if (option.i( "ExchangeRate" ) == true)
      {
         if (option.m() == true)
         {
            return "" + this.ExchangeRate.GetValue();
         }
         else
         {
            // Writing ExchangeRate also copies the same text into ExchangeRateTarget when that
            // field exists.
            this.ExchangeRate.Assign( option.d() );
            
            if( this.ExchangeRateTarget != null )
            {
            	this.ExchangeRateTarget.Assign( option.d() );
            }
            
            return "";
         }
      }
      
      return base.ReadSpecialField( option );
   }
}
}
