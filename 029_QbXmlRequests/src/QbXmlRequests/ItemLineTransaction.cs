/*
 * Base for transactions that carry both item lines and expense lines. InitializeFields creates the
 * shared header fields, the item and expense line lists, tax totals, exchange rate and currency
 * fields, and attaches version limits to several of them. The accessors read or write single
 * fields. The Apply methods set a clear flag and empty the matching list together.
 * ResolveQueryValue handles the clear flags and per-index item-line link, serial and lot
 * properties, then hands every other key to ExpenseLineTransaction.
 */
namespace QbXmlRequests{
internal abstract class ItemLineTransaction : ExpenseLineTransaction {
    internal StringField TxnId;
    internal IntField transactionNumber;
    internal StringField timeCreated;
    internal StringField timeModified;
    internal StringField editSequence;
    /// <summary>
    /// Not created here. VendorTransaction.InitializeFields creates it after calling this base
    /// method, and the date accessors use it directly.
    /// </summary>
    internal DateField TransactionDate;
    internal StringField memo;
    internal AmountField totalAmount;
    internal StringField refNumber;
    internal BooleanField IsTaxIncluded;
    internal ReferenceField SalesTaxCodeRef;
    internal NumberItemList ItemLines;
    internal BooleanField ClearItemLines;
    internal BooleanField ClearExpenseLines;
    internal ReferenceField CurrencyRef;

    public ItemLineTransaction ( object owner ) : base ( owner ) {
        
    }

    /// <summary>
    /// Creates the fields and lists shared by the subclasses. A text field and a decimal field both
    /// use the request name ExchangeRate, and TransactionBase2.ResolveQueryValue writes both of
    /// them on a set.
    /// </summary>
    protected internal override void InitializeFields (  ) {
        this.TxnId = new StringField ( this, "", "Id", "TxnID", 2, 0, 2 );
        this.timeCreated = new StringField ( this, "", "TimeCreated", "TimeCreated", 2, 2, 0 );
        this.timeModified = new StringField ( this, "", "TimeModified", "TimeModified", 2, 2, 0 );
        this.editSequence = new StringField ( this, "", "EditSequence", "EditSequence", 2, 0, 2,
                          16 );
        this.transactionNumber = new IntField ( this, 0, "TransactionNumber", "TxnNumber", 2, 2,
                            0 );
        this.refNumber = new StringField ( this, "", "RefNumber", "RefNumber", 1, 1, 2, 20 );
        this.ItemLines = new NumberItemList ( this, "ItemLine", "ItemGroupLine", "ItemLineRet",
                          "ItemGroupLineRet", 1, 1, 2 );
        this.ExpenseLines = new PriceLevelRetList ( this, "ExpenseLine", "", "ExpenseLineRet", "", 1, 1,
                          2 );
        this.memo = new StringField ( this, "", "Memo", "Memo", 1, 1, 2, 4095 );
        this.Tax1Total = new AmountField ( this, "", "Tax1Total", "Tax1Total", 1, 1, 2 );
        this.Tax2Total = new AmountField ( this, "", "Tax2Total", "Tax2Total", 1, 1, 2 );
        this.ExchangeRateText = new StringField ( this, "", "ExchangeRate", "ExchangeRate", 1, 1, 2 );
        this.ExchangeRateDecimal = new RateField ( this, "", "ExchangeRate", "ExchangeRate", 1, 1, 2 );
        this.CurrencyRef = new ReferenceField ( this, "", "Currency", "CurrencyRef", 2, 2, 0 );
        // Version limits are attached right after each field is created and before anything reads
        // the fields.
        this.Tax1Total.SetMinVersion ( "CA2.0" );
        this.Tax2Total.SetMinVersion ( "CA2.0" );
        this.ExchangeRateText.SetMinVersion ( "CA2.0" );
        this.Tax1Total.SetSupportedVersion ( "6.0" );
        this.Tax2Total.SetSupportedVersion ( "CA3.0" );
        this.ExchangeRateText.SetSupportedVersion ( "CA3.0" );
        this.ExchangeRateDecimal.SetMinVersion ( "8.0" );
        this.CurrencyRef.SetMinVersion ( "8.0" );
        this.IsTaxIncluded = new BooleanField ( this, false, "IsTaxIncluded", "IsTaxIncluded", 1, 1,
                            2 );
        this.SalesTaxCodeRef = new ReferenceField ( this, "", "SalesTaxCode", "SalesTaxCodeRef", 1, 1, 2 );
        this.IsTaxIncluded.SetMinVersion ( "6.0" );
        this.SalesTaxCodeRef.SetMinVersion ( "6.0" );
        this.IsTaxIncluded.MarkValidated ();
        this.SalesTaxCodeRef.MarkValidated ();
        this.CurrencyRef.MarkValidated ();
        this.ClearItemLines = new BooleanField ( this, false, "ClearItemLines", "ClearItemLines", 2,
                          1, 2 );
        this.ClearExpenseLines = new BooleanField ( this, false, "ClearExpenseLines",
                            "ClearExpenseLines", 2, 1, 2 );
    }

    public string GetTxnId (  ) {
        string value = this.TxnId.GetText ();
        return value;
    }

    public string GetTransactionDate (  ) {
        string value = this.TransactionDate.GetText ();
        return value;
    }

    public string GetMemo (  ) {
        string value = this.memo.GetText ();
        return value;
    }

    public string GetRefNumber (  ) {
        string value = this.refNumber.GetText ();
        return value;
    }

    /// <summary>
    /// Returns text from totalAmount. It hides the inherited GetExpenseLines that returns the list,
    /// so code in this class reaches the list through base.GetExpenseLines.
    /// </summary>
    public string GetExpenseLines (  ) {
        string value = this.totalAmount.GetAmountText ();
        return value;
    }

    /// <summary>
    /// Supplies the item line list, which makes the group-based line access in
    /// ExpenseLineTransaction work for this class.
    /// </summary>
    public override ObjectList GetLineItems (  ) {
        ObjectList lines = this.ItemLines.GetItems ();
        return lines;
    }

    public bool IsClearItemLines (  ) {
        bool value = this.ClearItemLines.GetFlag ();
        return value;
    }

    public bool IsClearExpenseLines (  ) {
        bool value = this.ClearExpenseLines.GetFlag ();
        return value;
    }

    public void SetTransactionDate ( string value ) {
        this.TransactionDate.SetText ( value );
    }

    public void SetMemo ( string value ) {
        this.memo.SetText ( value );
    }

    public void SetRefNumber ( string value ) {
        this.refNumber.SetText ( value );
    }

    public void SetClearItemLines ( bool value ) {
        this.ClearItemLines.SetFlag ( value );
    }

    /// <summary>
    /// Writes the ClearExpenseLines flag. It hides TransactionBase2.SetIncludeLinkedTxns, which has
    /// the same signature, so a call through a TransactionBase2 reference sets the base
    /// IncludeLinkedTxns field instead.
    /// </summary>
    public void SetIncludeLinkedTxns ( bool value ) {
        this.ClearExpenseLines.SetFlag ( value );
    }

    /// <summary>
    /// Returns the clear-item-lines flag, or false when there is no item list. It hides the base
    /// bool method, which base BuildQueryBody keeps using.
    /// </summary>
    public bool IsIncludeLinkedTxns (  ) {
        bool result;
        bool missing = this.GetLineItems () == null;
        if ( missing ) {
            result = false;
        } else {
            result = this.IsClearItemLines ();
        }
        return result;
    }

    /// <summary>
    /// Acts only for true: it sets the flag and empties the item list. Passing false leaves both
    /// the flag and the lines as they are.
    /// </summary>
    public void ApplyClearItemLines ( bool value ) {
        bool apply = value && this.GetLineItems () != null;
        if ( apply ) {
            this.SetClearItemLines ( true );
            this.GetLineItems ().Clear ();
        }
    }

    public bool GetClearExpenseLinesFlag (  ) {
        bool result;
        // Uses the base list accessor because this class's own GetExpenseLines returns a string.
        bool missing = base.GetExpenseLines () == null;
        if ( missing ) {
            result = false;
        } else {
            result = this.IsClearExpenseLines ();
        }
        return result;
    }

    /// <summary>
    /// Sets the ClearExpenseLines flag through SetIncludeLinkedTxns and then empties the expense
    /// list. Passing false does nothing.
    /// </summary>
    public void ApplyClearExpenseLines ( bool value ) {
        bool apply = value && base.GetExpenseLines () != null;
        if ( apply ) {
            this.SetIncludeLinkedTxns ( true );
            base.GetExpenseLines ().Clear ();
        }
    }

    /// <summary>
    /// Tests the keys in a fixed order and returns "True" or "False" for the two flag gets. Indexed
    /// keys check that the index lies within the item list, and each line is cast to SalesLineItem.
    /// An index outside the list returns an empty string on a get and drops a set; for example,
    /// with 3 lines, index 3 is ignored. The serial number and lot number keys each accept two
    /// names.
    /// </summary>
    protected internal override string ResolveQueryValue ( ConfigReader request ) {
        int index;
        SalesLineItem line;
        string result;
        bool matched = request.Matches ( "ClearExpenseLinesFlag" );
        if ( matched ) {
            matched = request.IsGet ();
            if ( ! matched ) {
                ApplyClearExpenseLines ( request.GetBoolValue () );
                result = "";
            } else {
                result = this.GetClearExpenseLinesFlag () ? "True" : "False";
            }
        } else {
            matched = request.Matches ( "ClearItemLinesFlag" );
            if ( matched ) {
                matched = request.IsGet ();
                if ( ! matched ) {
                    ApplyClearItemLines ( request.GetBoolValue () );
                    result = "";
                } else {
                    result = this.IsIncludeLinkedTxns () ? "True" : "False";
                }
            } else {
                matched = request.Matches ( "ItemLineLinkToTxnId" );
                if ( matched ) {
                    index = request.GetIndex ();
                    matched = ( index < 0 ) || ( index >= this.ItemLines.GetItems ().GetCount () );
                    if ( matched ) {
                        result = "";
                    } else {
                        line = (SalesLineItem)this.ItemLines.GetItems ().GetItem ( index );
                        matched = request.IsGet ();
                        if ( matched ) {
                            result = line.LinkToTxnId ();
                        } else {
                            line.SetLinkToTxnId ( request.GetValue () );
                            result = "";
                        }
                    }
                } else {
                    matched = request.Matches ( "ItemLineLinkToTxnLineId" );
                    if ( matched ) {
                        index = request.GetIndex ();
                        matched = ( index < 0 ) || ( index >= this.ItemLines.GetItems ().GetCount () );
                        if ( matched ) {
                            result = "";
                        } else {
                            line = (SalesLineItem)this.ItemLines.GetItems ().GetItem ( index );
                            matched = request.IsGet ();
                            if ( matched ) {
                                result = line.LinkToTxnType ();
                            } else {
                                line.SetLinkToTxnLineId ( request.GetValue () );
                                result = "";
                            }
                        }
                    } else {
                        matched = request.Matches ( "ItemLineSerialNumber" ) || request.Matches ( "LineItems.SerialNumber" );
                        if ( matched ) {
                            index = request.GetIndex ();
                            matched = ( index < 0 ) || ( index >= this.ItemLines.GetItems ().GetCount () );
                            if ( matched ) {
                                result = "";
                            } else {
                                line = (SalesLineItem)this.ItemLines.GetItems ().GetItem ( index );
                                matched = request.IsGet ();
                                if ( matched ) {
                                    result = line.SerialNumberText ();
                                } else {
                                    line.SetSerialNumber ( request.GetValue () );
                                    result = "";
                                }
                            }
                        } else {
                            matched = request.Matches ( "ItemLineLotNumber" ) || request.Matches ( "LineItems.LotNumber" );
                            if ( matched ) {
                                index = request.GetIndex ();
                                matched = ( index < 0 ) || ( index >= this.ItemLines.GetItems ().GetCount () );
                                if ( matched ) {
                                    result = "";
                                } else {
                                    line = (SalesLineItem)this.ItemLines.GetItems ().GetItem ( index );
                                    matched = request.IsGet ();
                                    if ( matched ) {
                                        result = line.LotNumberText ();
                                    } else {
                                        line.SetLotNumber ( request.GetValue () );
                                        result = "";
                                    }
                                }
                            } else {
                                result = base.ResolveQueryValue ( request );
                            }
                        }
                    }
                }
            }
        }
        return result;
    }  

}

}
