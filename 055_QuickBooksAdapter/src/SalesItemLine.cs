/*
 * Extends ItemLine with the fields a sales line carries: price level, line inventory site,
 * unit-of-measure set override, taxable flag, rate, rate percent, service date and two free-text
 * fields. InitializeFields builds the inherited fields first, then its own. It passes each field a
 * version string through W, gives SalesTaxCodeRef the TaxCodeRef name and replaces the field array
 * apb. Rate, RatePercent and PriceLevelRef are kept mutually exclusive: the setter for one resets
 * the other two to empty. Apart from the two WasSet methods, each setter first calls
 * EnsureNotInGroup, which throws RequestException 818 when Y() is true.
 */
namespace QuickBooksAdapter {

/// <summary>
/// Sales item line of a transaction.
/// </summary>
internal class SalesItemLine : QuickBooksAdapter.ItemLine
{
   protected internal ReferenceField PriceLevelRef;
   protected internal ReferenceField LineInventorySiteRef;
   protected internal ReferenceField OverrideUOMSetRef;
   protected internal TriStateField IsTaxable;
   protected internal DollarAmountField Rate;
   protected internal DecimalField RatePercent;
   protected internal DateField ServiceDate;
   protected internal StringField Other1;
   protected internal StringField Other2;

   /// <summary>Constructor</summary>
   public SalesItemLine()
      : base()
   {
      g("Items Undefined", 1, 1, 2);
   }

   /// <summary>Constructor</summary>
   public SalesItemLine(string code)
      : base()
   {
      g("Items Undefined", 1, 1, 2);

      this.kr(code);

      this.J = code;
   }
    
   /// <summary> Perform internal initialization of the component. </summary>
   protected internal override void InitializeFields()
   {
      // Must run first, because the array built below refers to ItemRef, o, Description, apd, T,
      // ClassRef, Amount and other inherited fields that only exist after this call.
      base.InitializeFields();

      this.OverrideUOMSetRef = new ReferenceField( null, "", "OverrideUOMSet", "OverrideUOMSetRef", 1, 1, 2 );
      this.PriceLevelRef = new ReferenceField( null, "", "PriceLevel", "PriceLevelRef", 1, 1, 2 );
      this.LineInventorySiteRef = new ReferenceField( null, "", "InventorySite", "InventorySiteRef", 1, 1, 2 );
      this.IsTaxable = new TriStateField( ( object )null, 0, "IsTaxable", "IsTaxable", 1, 1, 2 );
      this.Rate = new DollarAmountField( ( object )null, "", "Rate", "Rate", 1, 1, 2 );
      this.RatePercent = new DecimalField( ( object )null, "", "RatePercent", "RatePercent", 1, 1, 2 );
      this.ServiceDate = new DateField( ( object )null, "", "ServiceDate", "ServiceDate", 1, 1, 2 );
      this.Other1 = new StringField( ( object )null, "", "Other1", "Other1", 1, 1, 2 );
      this.Other2 = new StringField( ( object )null, "", "Other2", "Other2", 1, 1, 2 );
      // SerialNumber and LotNumber are recreated here, so the instances made by
      // ItemLine.InitializeFields are dropped and only these new ones go into apb.
      this.SerialNumber = new StringField( ( object )null, "", "SerialNumber", "SerialNumber", 1, 1, 2 );
      this.LotNumber = new StringField( ( object )null, "", "LotNumber", "LotNumber", 1, 1, 2 );
      
      this.OverrideUOMSetRef.W("7.0");
      this.PriceLevelRef.W("4.0");
      this.LineInventorySiteRef.W("10.0");
      this.IsTaxable.W("4.0");
      this.Other1.W("6.0");
      this.Other2.W("6.0");
      // Called again with "1.0" after ItemLine.InitializeFields passed "6.0" to W for the same
      // field, so this is the last value given.
      this.SalesTaxCodeRef.W("1.0");
      this.SerialNumber.W("11.0");
      this.LotNumber.W("11.0");
      
      // Sales lines use the TaxCodeRef tag.
      this.SalesTaxCodeRef.n( "TaxCodeRef" );
      this.SalesTaxCodeRef.c( "TaxCodeRef" );
      
      this.apc = 0;
      // The array is rebuilt with 22 slots, replacing the 18-entry one from ItemLine, and exactly
      // 22 assignments follow, with apc counting the filled slots. InventorySiteRef, CustomerRef,
      // Cost, BillableStatus and LinkToTxn are still created by the base but are left out of this
      // array, and LineInventorySiteRef carries the InventorySiteRef tag instead. Adding a field
      // means enlarging the array.
      this.apb = new FieldDescriptor[22];

      this.apb[this.apc++] = ((LineBase)this).q;
      this.apb[this.apc++] = ( (FieldDescriptor)ItemRef);
      this.apb[this.apc++] = ( (FieldDescriptor)o);
      this.apb[this.apc++] = ( (FieldDescriptor)Description);
      this.apb[this.apc++] = ( (FieldDescriptor)this.apd);
      this.apb[this.apc++] = ( (FieldDescriptor)this.T);
      this.apb[this.apc++] = ( (FieldDescriptor)this.OverrideUOMSetRef);
      this.apb[this.apc++] = ( (FieldDescriptor)this.Rate);
      this.apb[this.apc++] = ( (FieldDescriptor)this.RatePercent);
      this.apb[this.apc++] = ( (FieldDescriptor)this.PriceLevelRef);
      this.apb[this.apc++] = ( (FieldDescriptor)this.ClassRef);
      this.apb[this.apc++] = ( (FieldDescriptor)this.Amount);
      this.apb[this.apc++] = ( (FieldDescriptor)this.LineInventorySiteRef);
      this.apb[this.apc++] = ( (FieldDescriptor)this.InventorySiteLocationRef);
      this.apb[this.apc++] = ( (FieldDescriptor)this.SerialNumber);
      this.apb[this.apc++] = ( (FieldDescriptor)this.LotNumber);
      this.apb[this.apc++] = ( (FieldDescriptor)this.ServiceDate);
      this.apb[this.apc++] = ( (FieldDescriptor)this.SalesTaxCodeRef);
      this.apb[this.apc++] = ( (FieldDescriptor)this.IsTaxable);
      this.apb[this.apc++] = ( (FieldDescriptor)this.OverrideItemAccountRef);
      this.apb[this.apc++] = ( (FieldDescriptor)this.Other1);
      this.apb[this.apc++] = ( (FieldDescriptor)this.Other2);
   }
    
    /// <summary>Get the value of Rate.</summary>
    public string GetRate()
    {
        string ret = Rate.GetText();
        return ret;
    }

    /// <summary>Get the value of RatePercent.</summary>
    public string GetRatePercent()
    {
        string ret = this.RatePercent.GetValue();
        return ret;
    }

    /// <summary>Get the value of ServiceDate.</summary>
    public string GetPartNumber()
    {
        // Returns the ServiceDate value. It hides ItemLine.GetPartNumber instead of overriding it,
        // so a call through an ItemLine reference runs the inherited method.
        string ret = this.ServiceDate.GetValue();
        return ret;
    }

   /// <summary>Get the value of Other1.</summary>
   public string GetOther1()
   {
      string ret = this.Other1.GetValue();
      return ret;
   }

   /// <summary>Get the value of Other2.</summary>
   public string GetOther2()
   {
      string ret = this.Other2.GetValue();
      return ret;
   }

   /// <summary>Get the value of InventorySiteName.</summary>
   public string GetLineInventorySiteName()
   {
      string ret = this.LineInventorySiteRef.GetFullName();
      return ret;
   }

    /// <summary>Get the value of InventorySiteListID.</summary>
    public string GetLineInventorySiteListId()
    {
        string ret = this.LineInventorySiteRef.GetListId();
        return ret;
    }

   /// <summary>Get the value of OverrideUOMSetName.</summary>
   public string GetOverrideUOMSetName()
   {
      string ret = this.OverrideUOMSetRef.GetFullName();
      return ret;
   }

   /// <summary>Get the value of OverrideUOMSetListID.</summary>
   public string GetOverrideUOMSetListId()
   {
      string ret = this.OverrideUOMSetRef.GetListId();
      return ret;
   }

   /// <summary>Set the value of ServiceDate.</summary>
   public void SetServiceDate( string value )
   {
      this.EnsureNotInGroup();
      this.ServiceDate.Assign( value );
   }

   /// <summary>Set the value of Other1.</summary>
   public void SetOther1( string value )
   {
      this.EnsureNotInGroup();
      this.Other1.Assign( value );
   }

   /// <summary>Set the value of Other2.</summary>
   public void SetOther2(string value)
   {
       this.EnsureNotInGroup();
       this.Other2.Assign(value);
   }

   /// <summary>Set the value of InventorySiteName.</summary>
   public void SetLinkToTxnLabel( string value )
   {
      this.EnsureNotInGroup();
      this.LineInventorySiteRef.SetFullName( value );
   }

   /// <summary>Set the value of InventorySiteListID.</summary>
   public void SetLineInventorySiteListId( string value )
   {
      this.EnsureNotInGroup();
      this.LineInventorySiteRef.SetListId( value );
   }

   /// <summary>Set the value of OverrideUOMSetName.</summary>
   public void SetOverrideUOMSetName( string value )
   {
      this.EnsureNotInGroup();
      this.OverrideUOMSetRef.SetFullName( value );
   }

   /// <summary>Set the value of OverrideUOMSetListID.</summary>
   public void SetMarkupRate( string value )
   {
      // Stores the value as the OverrideUOMSetRef list id. Like GetPartNumber, it hides the
      // ItemLine method of the same name, so the static type of the reference decides which one
      // runs.
      this.EnsureNotInGroup();
      this.OverrideUOMSetRef.SetListId( value );
   }

    /// <summary>Set whether Rate is marked as set.</summary>
    public void SetRateWasSet(bool isSet)
    {
        this.Rate.f(isSet);        
    }

    /// <summary>Set whether RatePercent is marked as set.</summary>
    public void SetRatePercentWasSet(bool isSet)
    {
        this.RatePercent.f(isSet);
    }

   /// <summary>Set the value of Rate.</summary>
   public virtual void SetRate( string value )
   {
      this.EnsureNotInGroup();

      // Parses the rate, then empties RatePercent and PriceLevelRef. For example,
      // SetRatePercent("10") followed by SetRate("5.00") leaves only Rate holding a value.
      this.Rate.ParseDollarAmount( value );
      this.RatePercent.f( false );
      this.RatePercent.SetValue( "" );
      
      this.PriceLevelRef.f( false );
      this.PriceLevelRef.ParseValue( "" );
   }

   /// <summary>Set the value of RatePercent.</summary>
   public virtual void SetRatePercent( string value )
   {
      this.EnsureNotInGroup();

      this.RatePercent.Assign( value );
      this.Rate.f( false );
      this.Rate.AssignValue( "" );
      
      this.PriceLevelRef.f( false );
      this.PriceLevelRef.ParseValue( "" );
   }

   /// <summary>Set the value of PriceLevelName.</summary>
   public virtual void SetAmount( string value )
   {
      this.EnsureNotInGroup();

      // Stores the value as the PriceLevelRef full name, then empties Rate and RatePercent, so a
      // price level replaces any rate given earlier.
      this.PriceLevelRef.SetFullName( value );
      
      this.Rate.f( false );
      this.Rate.AssignValue("" );
      this.RatePercent.f( false );
      this.RatePercent.SetValue( "" );
   }

   /// <summary>Set the value of PriceLevelListID.</summary>
   public virtual void SetAmountPercent( string value )
   {
      this.EnsureNotInGroup();

      // Same as SetAmount, but stores the value as the PriceLevelRef list id.
      this.PriceLevelRef.SetListId( value );
      
      this.Rate.f( false );
      this.Rate.AssignValue("" );
      this.RatePercent.f( false );
      this.RatePercent.SetValue( "" );
   }

   /// <summary>Clear the value of Rate.</summary>
   public void ClearRate()
   {
      // Empties only Rate; RatePercent and PriceLevelRef are left as they were.
      this.EnsureNotInGroup();
      this.Rate.f( false );
      this.Rate.AssignValue( "" );
   }

   /// <summary>Clear the value of RatePercent.</summary>
   public void GetUnitOfMeasure()
   {
      // Empties only RatePercent and returns nothing; Rate and PriceLevelRef are left as they
      // were.
      this.EnsureNotInGroup();
      this.RatePercent.f( false );
      this.RatePercent.SetValue( "" );
   }

   /// <summary>Internal code</summary>
   protected internal override string GetDisplayText()
   {
      // For a subtotal line, only the line id and the item reference are sent.
      if (this.K == 1 && StringUtil.xb(this.GetItemRefId(), "subtotal"))
      {
         // GetItemRefId returns ItemRef's full name, so the test is made against the item name.
         // When it passes and K is 1, only the LineId field q and ItemRef contribute text.
         return this.q.h( this.K ) + this.ItemRef.h( this.K );
      }
      else
      {
         // Every other line, and any K other than 1, uses the full text built by the base class.
         return base.GetDisplayText();
      }
   }
}

}
