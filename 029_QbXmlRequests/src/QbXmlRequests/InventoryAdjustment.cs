/*
 * Represents an inventory adjustment transaction: header fields, account, site, customer and class
 * references, and a group of adjustment lines. InitializeFields builds thirteen fields and records
 * where the line group sits, so the base class can read the lines from a parser. The accessors
 * read or write single fields or reference parts. SetVersion rejects versions below 2.0.
 * ResolveQueryValue adds keys for per-line lot numbers and for the inventory site, and passes all
 * other keys to TransactionBase2.
 */
namespace QbXmlRequests{
internal sealed class InventoryAdjustment : TransactionBase2 {
    private StringField txnId;
    private StringField timeCreated;
    private StringField timeModified;
    private StringField editSequence;
    private IntField txnNumber;
    private ReferenceField accountRef;
    private ReferenceField inventorySiteRef;
    private DateField txnDate;
    private StringField refNumber;
    private ReferenceField customerRef;
    private ReferenceField classRef;
    private StringField memo;
    private LineGroup2 adjustmentLines;
    /// <summary>
    /// Holds the position of adjustmentLines in Fields. LineGroupIndex returns it, and
    /// TransactionBase2.PropagateRequest uses it to read the lines.
    /// </summary>
    private int lineGroupIndex;

    /// <summary>
    /// The base class builds its delete and query wrappers from this name, for example
    /// "&lt;InventoryAdjustmentQueryRq&gt;&lt;TxnID&gt;".
    /// </summary>
    internal override string TxnTypeName (  ) {
        string name = "InventoryAdjustment";
        return name;
    }

    public InventoryAdjustment ( object session, object owner ) : base ( owner ) {
        // The session is stored only when it is a SessionContext; any other object is ignored. The
        // fields are built in either case.
        bool isSession = session is SessionContext;
        if ( isSession ) {
            ( (QbxmlMessage)this ).Session = (SessionContext)session;
        }
        this.InitializeFields ();
    }

    protected internal override void InitializeFields (  ) {
        // Sized for the thirteen appends below. Fields follows the append order rather than the
        // construction order, so txnDate and refNumber come before inventorySiteRef.
        this.Fields = new RequestField[13];
        this.txnId = new StringField ( this, "", "Id", "TxnID", 2, 2, 0 );
        this.timeCreated = new StringField ( this, "", "TimeCreated", "TimeCreated", 2, 2,
                            0 );
        this.timeModified = new StringField ( this, "", "TimeModified", "TimeModified", 2, 2,
                            0 );
        this.editSequence = new StringField ( this, "", "EditSequence", "EditSequence", 2, 2, 2,
                          16 );
        this.txnNumber = new IntField ( this, 0, "TransactionNumber", "TxnNumber", 2, 2,
                            0 );
        this.accountRef = new ReferenceField ( this, "", "Account", "AccountRef", 0, 2, 2 );
        this.inventorySiteRef = new ReferenceField ( this, "", "InventorySite", "InventorySiteRef", 1,
                            2, 2 );
        this.txnDate = new DateField ( this, "", "TransactionDate", "TxnDate", 1, 2, 2 );
        this.refNumber = new StringField ( this, "", "RefNumber", "RefNumber", 1, 2, 2, 20 );
        this.customerRef = new ReferenceField ( this, "", "Customer", "CustomerRef", 1, 2, 2 );
        this.classRef = new ReferenceField ( this, "", "Class", "ClassRef", 1, 2, 2 );
        this.memo = new StringField ( this, "", "Memo", "Memo", 1, 2, 2, 4095 );
        this.adjustmentLines = new LineGroup2 ( this, "InventoryAdjustmentLine", "",
                          "InventoryAdjustmentLineRet", "", 0, 2, 2 );
        this.FieldCount = 0;
        this.Fields[this.FieldCount++] = this.txnId;
        this.Fields[this.FieldCount++] = this.timeCreated;
        this.Fields[this.FieldCount++] = this.timeModified;
        this.Fields[this.FieldCount++] = this.editSequence;
        this.Fields[this.FieldCount++] = this.txnNumber;
        this.Fields[this.FieldCount++] = this.accountRef;
        this.Fields[this.FieldCount++] = this.txnDate;
        this.Fields[this.FieldCount++] = this.refNumber;
        this.Fields[this.FieldCount++] = this.inventorySiteRef;
        this.Fields[this.FieldCount++] = this.customerRef;
        this.Fields[this.FieldCount++] = this.classRef;
        this.Fields[this.FieldCount++] = this.memo;
        this.Fields[this.FieldCount++] = this.adjustmentLines;
        // After thirteen appends FieldCount is 13, so this records 12. adjustmentLines must stay
        // the last append, or this index will point at the wrong field.
        this.lineGroupIndex = this.FieldCount - 1;
    }

    /// <summary>
    /// The version is checked before the base call, so a rejected version throws error 752 without
    /// reaching the base. For example, "1.1" throws and "2.0" passes.
    /// </summary>
    public override void SetVersion ( string version ) {
        bool supported = QbxmlMessage.IsVersionAtLeast ( version, "2.0" );
        if ( ! supported ) {
            throw new
            QbRequestException ( 752, "The AdjustInventory component requires that QBXMLVersion be 2.0 or higher." );
        }
        base.SetVersion ( version );
    }

    public string GetTxnId (  ) {
        string value = this.txnId.GetText ();
        return value;
    }

    public string GetAccountListId (  ) {
        string value = this.accountRef.GetListId ();
        return value;
    }

    public string GetAccountFullName (  ) {
        string value = this.accountRef.GetFullName ();
        return value;
    }

    public string GetClassFullName (  ) {
        string value = this.classRef.GetFullName ();
        return value;
    }

    public string GetClassListId (  ) {
        string value = this.classRef.GetListId ();
        return value;
    }

    /// <summary>
    /// Returns the customer list id as a string. It hides the inherited bool method of the same
    /// name, so which one runs depends on the static type of the reference; the base BuildQueryBody
    /// still binds to the bool one.
    /// </summary>
    public string IsIncludeLinkedTxns (  ) {
        string value = this.customerRef.GetListId ();
        return value;
    }

    public string GetCustomerFullName (  ) {
        string value = this.customerRef.GetFullName ();
        return value;
    }

    /// <summary>
    /// Returns the memo text. Like the method above, it hides the inherited bool method of the same
    /// name.
    /// </summary>
    public string IsIncludeLineItems (  ) {
        string value = this.memo.GetText ();
        return value;
    }

    public string GetRefNumber ( ) {
        string value = this.refNumber.GetText ();
        return value;
    }

        public string GetTransactionDate (  ) {
            string value = this.txnDate.GetText ();
            return value;
        }

    public void SetAccountFullName ( string value ) {
        this.accountRef.SetFullName ( value );
    }

    public void SetAccountListId ( string value ) {
        this.accountRef.SetListId ( value );
    }

    public void SetClassListId ( string value ) {
        this.classRef.SetListId ( value );
    }

    public void SetClassFullName ( string value ) {
        this.classRef.SetFullName ( value );
    }

    public void SetCustomerFullName ( string value ) {
        this.customerRef.SetFullName ( value );
    }

    public void SetCustomerListId ( string value ) {
        this.customerRef.SetListId ( value );
    }

    public void SetRefNumber ( string value )
        {
        this.refNumber.SetText ( value );
        }

    public void SetTransactionDate ( string value ) {
        this.txnDate.SetText ( value );
    }

    public void SetMemo ( string value ) {
        this.memo.SetText ( value );
    }

    /// <summary>
    /// Returns -1 because there is no primary child, so PropagateRequest reads only the line group.
    /// </summary>
    internal override int PrimaryChildIndex (  ) {
        int index = -1;
        return index;
    }

    internal override int LineGroupIndex (  ) {
        int index = this.lineGroupIndex;
        return index;
    }

    public ObjectList GetAdjustmentLines (  ) {
        ObjectList lines = this.adjustmentLines.GetItems ();
        return lines;
    }

    protected internal override string ResolveQueryValue ( ConfigReader request ) {
        int index;
        string result;
        // Per-line lot numbers are reached by index on the adjustment line list, with each item
        // cast to AdjustmentLine. A get reads through IsOwnerEmpty and a set writes through
        // SetLotNumber.
        bool matched = request.Matches ( "Adjustments.LotNumber" );
        if ( matched ) {
            index = request.GetIndex ();
            matched = request.IsGet ();
            if ( matched ) {
                result = ( (AdjustmentLine)this.adjustmentLines.GetItems ().GetItem ( index ) ).IsOwnerEmpty ();
            } else {
                ( (AdjustmentLine)this.adjustmentLines.GetItems ().GetItem ( index ) ).SetLotNumber ( request.GetValue () );
                result = "";
            }
        } else {
            // Setting InventorySiteName writes the site's full name; setting InventorySiteId below
            // writes its list id.
            matched = request.Matches ( "InventorySiteName" );
            if ( matched ) {
                matched = request.IsGet ();
                if ( matched ) {
                    result = this.inventorySiteRef.GetListId ();
                } else {
                    this.inventorySiteRef.SetFullName ( request.GetValue () );
                    result = "";
                }
            } else {
                matched = request.Matches ( "InventorySiteId" );
                if ( matched ) {
                    matched = request.IsGet ();
                    if ( matched ) {
                        result = this.inventorySiteRef.GetFullName ();
                    } else {
                        this.inventorySiteRef.SetListId ( request.GetValue () );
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
