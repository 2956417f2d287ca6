/*
 * Adds vendor and accounts-payable account references to item-line transactions, and creates the
 * transaction date field that ItemLineTransaction leaves unset. InitializeFields runs the base
 * setup first and then creates these fields. The accessors read or write each reference's list id
 * or full name.
 */
namespace QbXmlRequests{
internal abstract class VendorTransaction : ItemLineTransaction {
    internal ReferenceField VendorRef;
    internal ReferenceField ApAccountRef;

    public VendorTransaction ( object owner ) : base ( owner ) {
        
    }

    protected internal override void InitializeFields (  ) {
        // The base runs first so that the TransactionDate assigned here is the one that stays.
        base.InitializeFields ();
        this.VendorRef = new ReferenceField ( this, "", "Vendor", "VendorRef", 0, 1, 2 );
        this.ApAccountRef = new ReferenceField ( this, "", "APAccount", "APAccountRef", 1, 1, 2 );
        this.TransactionDate = new DateField ( this, "", "TransactionDate", "TxnDate", 0, 1, 2 );
        this.ApAccountRef.SetMinVersion ( "2.0" );
    }

    /// <summary>
    /// Returns the AP account list id as a string. It hides the inherited methods of the same name,
    /// so callers holding a VendorTransaction get this string version.
    /// </summary>
    public string IsIncludeLinkedTxns (  ) {
        string value = this.ApAccountRef.GetListId ();
        return value;
    }

    /// <summary>
    /// Returns the AP account full name as a string. It hides the inherited bool method of the same
    /// name.
    /// </summary>
    public string IsIncludeLineItems (  ) {
        string value = this.ApAccountRef.GetFullName ();
        return value;
    }

    public string GetVendorListId (  ) {
        string value = this.VendorRef.GetListId ();
        return value;
    }

    public string GetVendorFullName (  ) {
        string value = this.VendorRef.GetFullName ();
        return value;
    }

    public void SetApAccountFullName ( string value ) {
        this.ApAccountRef.SetFullName ( value );
    }

    public void SetApAccountListId ( string value ) {
        this.ApAccountRef.SetListId ( value );
    }

    public void SetVendorFullName ( string value ) {
        this.VendorRef.SetFullName ( value );
    }

    public void SetVendorListId ( string value ) {
        this.VendorRef.SetListId ( value );
    }
}

}
