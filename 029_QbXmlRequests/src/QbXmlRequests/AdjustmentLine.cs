/*
 * Holds one adjustment line: an item reference, a new quantity or quantity difference, a new
 * value, a lot number and a value difference, and renders them as request XML. OnInitialize
 * creates the fields and registers them in Fields in a fixed order. The getters and setters each
 * read or write a single field. BuildXml checks the fields and nests them into either a
 * ValueAdjustment or a QuantityAdjustment group. Three of the setters also clear some of the
 * competing fields, which steers which group BuildXml later takes.
 */
namespace QbXmlRequests{

using System;

internal sealed class AdjustmentLine : AddModField, System.ICloneable {
    private StringField lotNumber;
    private ReferenceField itemRef;
    private RateField newQuantity;
    private RateField quantityDifference;
    private AmountField newValue;
    private AmountField valueDifference;

    public AdjustmentLine (  ) {
        this.Configure ( "AdjustmentLine", 1, 1, 2 );
    }

    /// <summary>
    /// Uses the same configuration as the default constructor, then loads the given XML through
    /// SetValue.
    /// </summary>
    public AdjustmentLine ( string xml ) {
        this.Configure ( "AdjustmentLine", 1, 1, 2 );
        this.SetValue ( xml );
    }

    /// <summary>
    /// MemberwiseClone makes a shallow copy, so reference-typed members are shared with the
    /// original rather than duplicated.
    /// </summary>
    public object Clone (  ) {
        object copy = this.MemberwiseClone ();
        return copy;
    }

    public override string GetElementName (  ) {
        string name = "AdjustmentLineRet";
        return name;
    }

    protected internal override void OnInitialize (  ) {
        this.ValueField2 = new StringField ( null, "", "LineId", "TxnLineID", 2, 2, 0 );
        this.itemRef = new ReferenceField ( null, "", "Item", "ItemRef", 0, 2, 2 );
        this.newQuantity = new RateField ( null, "", "NewQuantity", "NewQuantity", 1, 2, 1 );
        this.newValue = new AmountField ( null, "", "NewValue", "NewValue", 1, 2, 1 );
        this.lotNumber = new StringField ( null, "", "LotNumber", "LotNumber", 1, 2, 2 );
        this.quantityDifference = new RateField ( null, "", "QuantityDifference", "QuantityDifference",
                          1, 2, 2 );
        this.valueDifference = new AmountField ( null, "", "ValueDifference", "ValueDifference", 2, 2,
                          0 );
        // The array is sized for exactly the seven fields added below. Adding a field means
        // raising this size, and the order of the appends sets the order of Fields.
        this.Fields = new RequestField[7];
        this.FieldCount = 0;
        this.Fields[this.FieldCount++] = this.ValueField2;
        this.Fields[this.FieldCount++] = this.itemRef;
        this.Fields[this.FieldCount++] = this.newQuantity;
        this.Fields[this.FieldCount++] = this.newValue;
        this.Fields[this.FieldCount++] = this.lotNumber;
        this.Fields[this.FieldCount++] = this.quantityDifference;
        this.Fields[this.FieldCount++] = this.valueDifference;
    }

    public string GetPrefix (  ) {
        string value = this.itemRef.GetFullName ();
        return value;
    }

    public string GetItemListId (  ) {
        string value = this.itemRef.GetListId ();
        return value;
    }

    public string GetQuantityDifference (  ) {
        string value = this.quantityDifference.GetRateText ();
        return value;
    }

    /// <summary>
    /// Returns the text of the value difference field; nothing is built.
    /// </summary>
    public string BuildBody (  ) {
        string value = this.valueDifference.GetAmountText ();
        return value;
    }

    public string GetNewValue (  ) {
        string value = this.newValue.GetAmountText ();
        return value;
    }

    public string GetNewQuantity (  ) {
        string value = this.newQuantity.GetRateText ();
        return value;
    }

    /// <summary>
    /// Returns the lot number text, not a boolean.
    /// </summary>
    public string IsOwnerEmpty (  ) {
        string value = this.lotNumber.GetText ();
        return value;
    }

    public void SetItemListId ( string value ) {
        this.itemRef.SetListId ( value );
    }

    public void SetElementName ( string value ) {
        this.itemRef.SetFullName ( value );
    }

    public void SetLotNumber ( string value ) {
        this.lotNumber.AssignText ( value );
    }

    /// <summary>
    /// Clears both the new quantity and the new value before storing the difference. BuildXml
    /// prefers NewValue and then NewQuantity, so without this clearing an earlier value would hide
    /// the difference.
    /// </summary>
    public void SetQuantityDifference ( string value ) {
        this.newQuantity.AssignRateText ( "" );
        this.newValue.AssignAmount ( "" );
        this.quantityDifference.AssignRateText ( value );
    }

    /// <summary>
    /// Clears only the quantity difference. A new quantity set earlier stays and is emitted beside
    /// the value inside ValueAdjustment.
    /// </summary>
    public void SetNewValue ( string value ) {
        this.quantityDifference.AssignRateText ( "" );
        this.newValue.AssignAmount ( value );
    }

    /// <summary>
    /// Stores a new quantity and clears the difference. The new value is left alone, so if one was
    /// set earlier BuildXml still takes the ValueAdjustment branch.
    /// </summary>
    public void SetFilterMode ( string value ) {
        this.quantityDifference.AssignRateText ( "" );
        this.newQuantity.AssignRateText ( value );
    }

    /// <summary>
    /// Emits the item reference first, then exactly one of ValueAdjustment or QuantityAdjustment,
    /// then an optional LotNumberAdjustment, all inside the element's open and close tags. For
    /// example, with no new value, new quantity "5" and difference "2", the output holds
    /// QuantityAdjustment with only NewQuantity, and the difference is dropped.
    /// </summary>
    internal override string BuildXml (  ) {
        TextBuffer buffer = new TextBuffer ();
        buffer.Append ( this.OpenTag () );
        string result;
        bool present = this.itemRef.HasAnyValue ();
        // The item reference is required in every branch; without it the method throws error 201
        // before writing any line content.
        if ( ! present ) {
            throw new
            QbRequestException ( 201, "Required field Adjustment ItemRef not specified." );
        }
        buffer.Append ( this.itemRef.BuildXml () );
        // Whether a new value is present decides the branch. A new quantity, if set, is written
        // inside ValueAdjustment ahead of the value.
        present = this.newValue.HasAnyValue ();
        if ( present ) {
            buffer.Append ( "<ValueAdjustment>" );
            present = this.newQuantity.HasAnyValue ();
            if ( present ) {
                buffer.Append ( this.newQuantity.BuildXml () );
            }
            buffer.Append ( this.newValue.BuildXml () );
            buffer.Append ( "</ValueAdjustment>" );
        } else {
            buffer.Append ( "<QuantityAdjustment>" );
            present = this.newQuantity.HasAnyValue () || this.quantityDifference.HasAnyValue ();
            // In the quantity branch at least one of new quantity or quantity difference must be
            // set, otherwise the method throws error 201.
            if ( ! present ) {
                throw new
                QbRequestException ( 201,
                     "You must set a NewValue, NewQuantity, or QuantityDifference for each adjustment line." );
            }
            present = this.newQuantity.HasAnyValue ();
            // New quantity wins when both it and the difference are set.
            if ( present ) {
                buffer.Append ( this.newQuantity.BuildXml () );
            } else {
                present = this.quantityDifference.HasAnyValue ();
                if ( present ) {
                    buffer.Append ( this.quantityDifference.BuildXml () );
                }
            }
            buffer.Append ( "</QuantityAdjustment>" );
        }
        // The lot number is independent of the branch and is wrapped in its own group only when it
        // holds a value.
        present = this.lotNumber.HasAnyValue ();
        if ( present ) {
            buffer.Append ( "<LotNumberAdjustment>" );
            buffer.Append ( this.lotNumber.BuildXml () );
            buffer.Append ( "</LotNumberAdjustment>" );
        }
        buffer.Append ( this.CloseTag () );
        result = buffer.GetText ();
        return result;
    }
}

}
