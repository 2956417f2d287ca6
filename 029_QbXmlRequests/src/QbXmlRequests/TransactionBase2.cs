/*
 * Base for transaction requests. It stores the include-linked-transactions and include-line-items
 * query options, reads child containers from a parser, and builds the delete and query request
 * wrappers from TxnTypeName. Subclasses supply PrimaryChildIndex and LineGroupIndex, each a
 * position in Fields or -1, and PropagateRequest uses them to find the containers to read.
 * ResolveQueryValue maps the TransactionId keys onto Id keys and writes ExchangeRate to both rate
 * fields.
 */
namespace QbXmlRequests{
internal abstract class TransactionBase2 : FieldTableBase {
    public bool IncludeLinkedTxns = false;  
    /// <summary>
    /// Defaults to true, so a query asks for line items unless this is turned off or the query is a
    /// summary.
    /// </summary>
    public bool IncludeLineItems = true;     
    protected internal TextItemList ChildLines;
    public AmountField Tax1Total;
    public AmountField Tax2Total;
    public StringField ExchangeRateText;
    public RateField ExchangeRateDecimal;

    public TransactionBase2 ( object owner ) : base ( owner ) {
        
    }

    internal abstract int PrimaryChildIndex ();

    internal abstract int LineGroupIndex ();

    public void SetIncludeLinkedTxns ( bool value ) {
        this.IncludeLinkedTxns = value;
    }

    public bool IsIncludeLinkedTxns () {
        bool result = this.IncludeLinkedTxns;
        return result;
    }

    public void SetIncludeLineItems ( bool value ) {
        this.IncludeLineItems = value;
    }

    public bool IsIncludeLineItems () {
        bool result = this.IncludeLineItems;
        return result;
    }

    /// <summary>
    /// Reads from one parser in a fixed order: the primary child, then the line group, then
    /// ChildLines, skipping any that are absent. The indexed entries must be LineContainer
    /// instances or the cast fails.
    /// </summary>
    protected internal override void PropagateRequest ( XmlMessageParser parser ) {
        bool missing = this.PrimaryChildIndex () == -1;
        if ( ! missing ) {
            ( (LineContainer)this.Fields[PrimaryChildIndex()] ).ReadXml ( parser );
        }
        missing = this.LineGroupIndex () == -1;
        if ( ! missing ) {
            ( (LineContainer)this.Fields[LineGroupIndex()] ).ReadXml ( parser );
        }
        missing = this.ChildLines == null;
        if ( ! missing ) {
            this.ChildLines.ReadXml ( parser );
        }
    }

    /// <summary>
    /// For the type "InventoryAdjustment" this yields
    /// "&lt;TxnDelRq&gt;&lt;TxnDelType&gt;InventoryAdjustment&lt;/TxnDelType&gt;", which
    /// CloseDeleteRequest later closes.
    /// </summary>
    internal override string OpenDeleteRequest (  ) {
        string xml = "<TxnDelRq><TxnDelType>" + this.TxnTypeName () +
                    "</TxnDelType>";
        return xml;
    }

    internal override string CloseDeleteRequest (  ) {
        string xml = "</TxnDelRq>";
        return xml;
    }

    /// <summary>
    /// Leaves the TxnID element open. BuildQueryBody starts by closing it, so the id text has to be
    /// placed between the two.
    /// </summary>
    internal override string OpenQueryRequest (  ) {
        string xml = "<" + this.TxnTypeName () + "QueryRq><TxnID>";
        return xml;
    }

    /// <summary>
    /// With default options, no summary and version 2.0 or later, the output for type X is
    /// "&lt;/TxnID&gt;&lt;IncludeLineItems&gt;true&lt;/IncludeLineItems&gt;", then any extra
    /// elements, then "&lt;OwnerID&gt;0&lt;/OwnerID&gt;&lt;/XQueryRq&gt;". A summary query drops
    /// both IncludeLineItems and OwnerID.
    /// </summary>
    internal override string BuildQueryBody (  ) {
        string xml = "</TxnID>";
        string result;
        bool skip = this.IsSummaryQuery () || ! this.IsIncludeLineItems ();
        if ( ! skip ) {
            xml += "<IncludeLineItems>true</IncludeLineItems>";
        }
        skip = ! this.IsIncludeLinkedTxns ();
        if ( ! skip ) {
            xml += "<IncludeLinkedTxns>true</IncludeLinkedTxns>";
        }
        xml += this.BuildExtraQueryElements ();
        skip = this.SupportsVersion ( "2.0" ) == false || this.IsSummaryQuery () == true;
        if ( ! skip ) {
            xml += "<OwnerID>0</OwnerID>";
        }
        xml = xml + "</" + this.TxnTypeName () + "QueryRq>";
        result = xml;
        return result;
    }

    protected internal override string ResolveQueryValue ( ConfigReader request ) {
        string result;
        // Rebuilds the request under the Id key: a get of "TransactionId" becomes "Id" and a set
        // becomes "Id=value". The ro- keys below follow the same rule.
        bool matched = request.Matches ( "TransactionId" );
        if ( matched ) {
            matched = request.IsGet ();
            if ( matched ) {
                request = new ConfigReader ( "Id" );
                result = base.ResolveQueryValue ( request );
            } else {
                request = new ConfigReader ( "Id=" + request.GetValue () );
                result = base.ResolveQueryValue ( request );
            }
        } else {
            matched = request.Matches ( "ro-TransactionId" );
            if ( matched ) {
                matched = request.IsGet ();
                if ( matched ) {
                    request = new ConfigReader ( "ro-Id" );
                    result = base.ResolveQueryValue ( request );
                } else {
                    request = new ConfigReader ( "ro-Id=" + request.GetValue () );
                    result = base.ResolveQueryValue ( request );
                }
            } else {
                matched = request.Matches ( "ExchangeRate" );
                if ( matched ) {
                    matched = request.IsGet ();
                    if ( matched ) {
                        result = this.ExchangeRateDecimal.GetRateText ();
                    } else {
                        // A set writes the decimal field and also the text field when it exists. A
                        // get reads only the decimal field.
                        this.ExchangeRateDecimal.SetRateText ( request.GetValue () );
                        matched = this.ExchangeRateText == null;
                        if ( ! matched ) {
                            this.ExchangeRateText.SetText ( request.GetValue () );
                        }
                        result = "";
                    }
                } else {
                    result = base.ResolveQueryValue ( request );
                }
            }
        }
        return result;
    }  

}

}
