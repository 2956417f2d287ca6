namespace QuickBooksAdapter 
{
using System;

/// <summary>
/// Standard item line of a transaction.
/// </summary>
internal class ItemLine :LineBase, System.ICloneable
{    
    protected internal ReferenceField ItemRef;
    protected internal ReferenceField InventorySiteRef;
    protected internal ReferenceField InventorySiteLocationRef;
    protected internal ReferenceField CustomerRef;
    protected internal ReferenceField ClassRef;
    protected internal ReferenceField SalesTaxCodeRef;
    protected internal ReferenceField OverrideItemAccountRef;
    protected internal StringField Description;
    protected internal StringField SerialNumber;
    protected internal StringField LotNumber;
    protected internal DollarAmountField Amount;
    protected internal DollarAmountField Cost;
    protected internal EnumField BillableStatus;
    protected internal LinkToTxnRef LinkToTxn;

   /// <summary>Constructor</summary>
   public ItemLine()
      : base()
   {
      // Registers this component under the "StandardItem" element name; derived line types pass
      // their own name instead.
      g("StandardItem", 1, 1, 2);
   }

   /// <summary>Constructor</summary>
   public ItemLine(string code)
      : base()
   {
      g("StandardItem", 1, 1, 2);

      // The code string is handed to kr before J is assigned, so kr sees it while the line is
      // still unset.
      this.kr(code);

      base.J = code;
   }

    // For ICloneable
    public object Clone()
    {
        // MemberwiseClone is shallow: the clone shares every field object with this line, so
        // setting a value on one changes the other.
        object ret = this.MemberwiseClone();
        return ret;
    } // Clone
    
   /// <summary> 
   /// Perform internal initialization of the component. 
   /// </summary> 
   protected internal override void InitializeFields()
   {
      // The first five arguments after the owner are the default value, the property name and the
      // XML tag; names and tags differ here, so lookups by name and output by tag must use the
      // right one.
      this.q = new StringField( ( object )null, "", "LineId", "TxnLineID", 2, 0, 2 );
      this.ItemRef = new ReferenceField( null, "", "Item", "ItemRef", 1, 1, 2 );
      this.o = new ReferenceField( null, "", "ItemGroup", "ItemGroupRef", 1, 1, 2 );
      this.InventorySiteRef = new ReferenceField( null, "", "InventorySiteRef", "InventorySiteRef", 1, 1, 2 );
      this.InventorySiteLocationRef = new ReferenceField( null, "", "InventorySiteLocationRef", "InventorySiteLocationRef", 1, 1, 2 );
      this.SerialNumber = new StringField( ( object )null, "", "SerialNumber", "SerialNumber", 1, 1, 2 );
      this.LotNumber = new StringField( ( object )null, "", "LotNumber", "LotNumber", 1, 1, 2 );
      this.Description = new StringField( ( object )null, "", "Desc", "Desc", 1, 1, 2 );
      this.apd = new DecimalField( ( object )null, "", "Quantity", "Quantity", 1, 1, 2 );
      this.T = new StringField( ( object )null, "", "UnitOfMeasure", "UnitOfMeasure", 1, 1, 2 );
      this.Cost = new DollarAmountField( ( object )null, "", "Cost", "Cost", 1, 1, 2 );
      this.Amount = new DollarAmountField( ( object )null, "", "Amount", "Amount", 1, 1, 2 );
      this.CustomerRef = new ReferenceField( null, "", "Customer", "CustomerRef", 1, 1, 2 );
      this.ClassRef = new ReferenceField( null, "", "Class", "ClassRef", 1, 1, 2 );
      this.SalesTaxCodeRef = new ReferenceField( null, "", "SalesTaxCode", "SalesTaxCodeRef", 1, 1, 2 );
      // The trailing 3 matches the three options registered below for BillableStatus.
      this.BillableStatus = new EnumField( null, 0, "BillableStatus", "BillableStatus", 1, 1, 2, 
                       3 );
      this.OverrideItemAccountRef = new ReferenceField( null, "", "OverrideItemAccount", "OverrideItemAccountRef", 1, 1, 2 );
      this.LinkToTxn = new LinkToTxnRef( null, "LinkToTxn", "LinkToTxn", 1, 2, 2 );
      // Each W call pairs a field with a version string; the fields with no call stay at the base
      // behaviour for every version.
      this.T.W( "7.0" );
      this.SalesTaxCodeRef.W( "6.0" );
      this.BillableStatus.W( "2.0" );
      this.OverrideItemAccountRef.W( "2.0" );
      this.LinkToTxn.W( "4.0" );
      this.InventorySiteRef.W( "10.0" );
      this.SerialNumber.W( "11.0" );
      this.LotNumber.W( "11.0" );
      this.InventorySiteLocationRef.W( "12.0" );
      
      // Starts BillableStatus as not set, so its default value 0 is not treated as a chosen
      // status.
      this.BillableStatus.SetWasSet(false);
      // Option values 1 to 3 are the ints GetBillableStatus returns and SetBillableStatus accepts.
      this.BillableStatus.SetOption( "Billable", 1 );
      this.BillableStatus.SetOption( "NotBillable", 2 );
      this.BillableStatus.SetOption( "HasBeenBilled", 3 );
      this.apc = 0;
      // The array is sized to exactly the 18 entries added below; adding a field means raising
      // this size too, or the next store overruns it.
      this.apb = new FieldDescriptor[ 18 ];
      // Entries are written out in this order, so the order here is the element order of the
      // request and must follow the schema.
      this.apb[ this.apc++ ] = ( ( FieldDescriptor )this.q );
      this.apb[ this.apc++ ] = ( (FieldDescriptor)ItemRef );
      this.apb[ this.apc++ ] = ( (FieldDescriptor)o );
      this.apb[ this.apc++ ] = ( (FieldDescriptor)this.InventorySiteRef );
      this.apb[ this.apc++ ] = ( (FieldDescriptor)this.InventorySiteLocationRef );
      this.apb[ this.apc++ ] = ( (FieldDescriptor)this.SerialNumber );
      this.apb[ this.apc++ ] = ( (FieldDescriptor)this.LotNumber );
      this.apb[ this.apc++ ] = ( (FieldDescriptor)this.Description );
      this.apb[ this.apc++ ] = ( (FieldDescriptor)this.apd );
      this.apb[ this.apc++ ] = ( (FieldDescriptor)this.T );
      this.apb[ this.apc++ ] = ( (FieldDescriptor)this.Cost );
      this.apb[ this.apc++ ] = ( (FieldDescriptor)this.Amount );
      this.apb[ this.apc++ ] = ( (FieldDescriptor)this.CustomerRef );
      this.apb[ this.apc++ ] = ( (FieldDescriptor)this.ClassRef );
      this.apb[ this.apc++ ] = ( (FieldDescriptor)this.SalesTaxCodeRef );
      this.apb[ this.apc++ ] = ( (FieldDescriptor)this.BillableStatus );
      this.apb[ this.apc++ ] = ( (FieldDescriptor)this.OverrideItemAccountRef );
      this.apb[ this.apc++ ] = ( (FieldDescriptor)this.LinkToTxn );
   }
   
    /// <summary>Get the value of ItemName.</summary>
    public string GetItemRefId()
    {
        string ret = ItemRef.GetFullName();
        return ret;
    }
    
   /// <summary>Get the value of ItemListID.</summary>
   public string GetItemRefName()
   {
      string ret = this.ItemRef.GetListId();
      return ret;
   }

    /// <summary>Get the value of InventorySiteRefName.</summary>
    public string GetInventorySiteRefId()
    {
        string ret = InventorySiteRef.GetFullName();
        return ret;
    }
    
   /// <summary>Get the value of InventorySiteRefListID.</summary>
   public string GetInventorySiteRefName()
   {
      string ret = this.InventorySiteRef.GetListId();
      return ret;
   }

    /// <summary>Get the value of InventorySiteLocationRefName.</summary>
    public string GetInventorySiteLocationName()
    {
        string ret = InventorySiteLocationRef.GetFullName();
        return ret;
    }
    
   /// <summary>Get the value of InventorySiteLocationRefListID.</summary>
   public string GetPartNumber()
   {
      string ret = this.InventorySiteLocationRef.GetListId();
      return ret;
   }

   /// <summary>Get the value of Desc.</summary>
   public string GetDescription()
   {
      string ret = this.Description.GetValue();
      return ret;
   }

    /// <summary>Get the value of Quantity.</summary>
    public string GetQuantity()
    {
        string ret = apd.GetValue();
        return ret;
    }
    
   /// <summary>Get the value of UOM.</summary>
   public string GetUnitOfMeasure()
   {
      string ret = this.T.GetValue();
      return ret;
   }

   /// <summary>Get the value of ClassName.</summary>
   public string GetClassName()
   {
      string ret = this.ClassRef.GetFullName();
      return ret;
   }

    /// <summary>Get the value of ClassListID.</summary>
    public string GetClassListId()
    {
        string ret = ClassRef.GetListId();
        return ret;
    }
    
   /// <summary>Get the value of Amount.</summary>
   public string GetAmount()
   {
      string ret = this.Amount.GetText();
      return ret;
   }

   /// <summary>Get the value of SalesTaxCodeName.</summary>
   public string GetSalesTaxCodeName()
   {
      string ret = this.SalesTaxCodeRef.GetFullName();
      return ret;
   }

    /// <summary>Get the value of SalesTaxCodeListID.</summary>
    public string GetSalesTaxCodeListId()
    {
        string ret = SalesTaxCodeRef.GetListId();
        return ret;
    }
    
   /// <summary>Get the value of OverrideItemAccountName.</summary>
   public string GetOverrideItemAccountName()
   {
      string ret = this.OverrideItemAccountRef.GetFullName();
      return ret;
   }

   /// <summary>Get the value of OverrideItemAccountListID.</summary>
   public string GetOverrideItemAccountListId()
   {
      string ret = this.OverrideItemAccountRef.GetListId();
      return ret;
   }

   /// <summary>Get the value of ItemGroupName.</summary>
   public string GetItemGroupName()
   {
      string ret = this.o.GetFullName();
      return ret;
   }

   /// <summary>Get the value of ItemGroupListID.</summary>
   public string GetItemGroupListId()
   {
      string ret = this.o.GetListId();
      return ret;
   }

    /// <summary>
    /// BillableStatus
    /// The billable status of this line. Valid values include Billable, NotBillable and HasBeenBilled.
    /// </summary>
    public int GetBillableStatus()
    {
        // BillableStatus is read through its IntField view, so the result is the option number (1,
        // 2 or 3), or 0 when nothing was chosen.
        int ret = ((IntField)BillableStatus).GetValue();
        return ret;
    }

   /// <summary>Get the value of Cost.</summary>
   public string GetCost()
   {
      string ret = this.Cost.GetText();
      return ret;
   }

   /// <summary>Get the value of CustomerListID.</summary>
   public string GetCustomerListId()
   {
      string ret = this.CustomerRef.GetListId();
      return ret;
   }

   /// <summary>Get the value of CustomerName.</summary>
   public string GetCustomerName()
   {
      string ret = this.CustomerRef.GetFullName();
      return ret;
   }

   /// <summary>Get the value of LinkedTxnID.</summary>
   public string GetLinkToTxnSource()
   {
      string ret = this.LinkToTxn.GetTxnId();
      return ret;
   }

   /// <summary>Get the value of LinkedTxnLineID.</summary>
   public string GetLinkToTxnTarget()
   {
      string ret = this.LinkToTxn.GetTxnLineId();
      return ret;
   }

    /// <summary>
    /// SerialNumber
    /// Serial number identifying a specific item.
    /// </summary>
    public string GetSerialNumber()
    {
        string ret = SerialNumber.GetValue();
        return ret;
    }

    /// <summary>
    /// LotNumber
    /// Lot number assigned to a specific item.
    /// </summary>
    public string GetLotNumber()
    {
        string ret = LotNumber.GetValue();
        return ret;
    }

   /// <summary>Set the value of ItemName.</summary>
   public void SetItemName( string value )
   {
      // Every setter that calls this throws error 818 on a line that belongs to an item group;
      // description, quantity, unit and item group setters skip the check.
      this.EnsureNotInGroup();
      this.ItemRef.SetFullName( value );
   }

   /// <summary>Set the value of ItemListID.</summary>
   public void SetItemListId( string value )
   {
      this.EnsureNotInGroup();
      this.ItemRef.SetListId( value );
   }

   /// <summary>Set the value of InventorySiteRefName.</summary>
   public void SetPartNumber( string value )
   {
      this.EnsureNotInGroup();
      this.InventorySiteRef.SetFullName( value );
   }

   /// <summary>Set the value of InventorySiteRefListID.</summary>
   public void SetInventorySiteRefListId( string value )
   {
      this.EnsureNotInGroup();
      this.InventorySiteRef.SetListId( value );
   }

   /// <summary>Set the value of InventorySiteLocationRefName.</summary>
   public void SetMarkupRate( string value )
   {
      this.EnsureNotInGroup();
      this.InventorySiteLocationRef.SetFullName( value );
   }

   /// <summary>Set the value of InventorySiteLocationRefListID.</summary>
   public void SetInventorySiteLocationListId( string value )
   {
      this.EnsureNotInGroup();
      this.InventorySiteLocationRef.SetListId( value );
   }

   /// <summary>Set the value of Desc.</summary>
   public void SetDescription( string value )
   {
      this.Description.Assign( value );
   }

   /// <summary>Set the value of Quantity.</summary>
   public void SetQuantity( string value )
   {
      this.apd.Assign( value );
   }

   /// <summary>Set the value of UOM.</summary>
   public void SetUnitOfMeasure( string value )
   {
      this.T.Assign( value );
   }

   /// <summary>Set the value of ClassName.</summary>
   public void SetClassName( string value )
   {
      this.EnsureNotInGroup();
      this.ClassRef.SetFullName( value );
   }

   /// <summary>Set the value of ClassListID.</summary>
   public void SetClassListId( string value )
   {
      this.EnsureNotInGroup();
      this.ClassRef.SetListId( value );
   }

   /// <summary>Set the value of Amount.</summary>
   public void SetLineAmount( string value )
   {
      this.EnsureNotInGroup();
      this.Amount.ParseDollarAmount( value );
   }

   /// <summary>Set the value of SalesTaxCodeName.</summary>
   public void SetSalesTaxCodeName( string value )
   {
      this.EnsureNotInGroup();
      this.SalesTaxCodeRef.SetFullName( value );
   }

   /// <summary>Set the value of SalesTaxCodeListID.</summary>
   public void SetSalesTaxCodeListId( string value )
   {
      this.EnsureNotInGroup();
      this.SalesTaxCodeRef.SetListId( value );
   }

   /// <summary>Set the value of OverrideItemAccountName.</summary>
   public void SetOverrideItemAccountName( string value )
   {
      this.EnsureNotInGroup();
      this.OverrideItemAccountRef.SetFullName( value );
   }

   /// <summary>Set the value of OverrideItemAccountListID.</summary>
   public void SetOverrideItemAccountListId( string value )
   {
      this.EnsureNotInGroup();
      this.OverrideItemAccountRef.SetListId( value );
   }

   /// <summary>Set the value of ItemGroupName.</summary>
   public void SetItemGroupName( string value )
   {
      this.o.SetFullName( value );
   }

   /// <summary>Set the value of ItemGroupListID.</summary>
   public void SetItemGroupListId( string value )
   {
      this.o.SetListId( value );
   }

    /// <summary>
    /// BillableStatus
    /// The billable status of this line. Valid values include Billable, NotBillable and HasBeenBilled.
    /// </summary>
    public void SetBillableStatus( int value )
    {
        this.EnsureNotInGroup();
        this.BillableStatus.AssignValue( value );
    }


   /// <summary>Set the value of Cost.</summary>
   public void SetCost( string value )
   {
      this.EnsureNotInGroup();
      this.Cost.ParseDollarAmount( value );
   }

   /// <summary>Set the value of CustomerListID.</summary>
   public void SetCustomerListId( string value )
   {
      this.EnsureNotInGroup();
      this.CustomerRef.SetListId( value );
   }

   /// <summary>Set the value of CustomerName.</summary>
   public void SetCustomerName( string value )
   {
      this.EnsureNotInGroup();
      this.CustomerRef.SetFullName( value );
   }

   /// <summary>Set the value of LinkedTxnID.</summary>
   public void SetLinkToTxnId( string value )
   {
      this.LinkToTxn.SetTxnId( value );
   }

   /// <summary>Set the value of LinkedTxnLineID.</summary>
   public void SetLinkToTxnLineId( string value )
   {
      this.LinkToTxn.SetTxnLineId( value );
   }

    /// <summary>
    /// SerialNumber
    /// Serial number identifying a specific item. Clears the lot number.
    /// </summary>
    public void SetSerialNumber( string value )
    {
        this.EnsureNotInGroup();
        // Serial and lot number exclude each other: the other one is marked unset and emptied
        // before the new value is stored.
        this.LotNumber.f( false );
        this.LotNumber.SetLimitedValue( "" );
        this.SerialNumber.Assign( value );
    }

    /// <summary>
    /// LotNumber
    /// Lot number assigned to a specific item. Clears the serial number.
    /// </summary>
    public void SetLotNumber( string value )
    {
        this.EnsureNotInGroup();
        // Mirror of SetSerialNumber: the serial number is cleared so only one of the two is ever
        // sent.
        this.SerialNumber.f( false );
        this.SerialNumber.SetLimitedValue( "" );
        this.LotNumber.Assign( value );
    }

   /// <summary>Internal code</summary>
   protected internal void EnsureNotInGroup()
   {
      // Y reports group membership; group lines can only be edited through the group component.
      if (this.Y() == true)
      {
          throw new RequestException(818, "You must use the LineItemGroups component to edit group lines.");
      }
   }

}

}
