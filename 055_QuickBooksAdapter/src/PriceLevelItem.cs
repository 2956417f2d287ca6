using System;

using QuickBooksAdapter;

namespace QuickBooksAdapter
{
  /// <summary>
  /// One per-item price entry; a custom price or a custom percentage must be set before it can be
  /// written out as XML.
  /// </summary>
  internal sealed class PriceLevelItem: LineBase, ICloneable {
    #region Fields (5)

    internal ReferenceField itemRef;
    internal DollarAmountField customPrice;
    internal DecimalField customPricePercent;
    internal DecimalField adjustPercentage;
    internal EnumField adjustRelativeTo;

    #endregion Fields

    #region Constructors (2)

    public PriceLevelItem(): base() {
      g("PriceLevelPerItem", 1,1, 2);
    }

    public PriceLevelItem(String typeSpec):base() {
      g("PriceLevelPerItem", 1,1, 2);
      kr(typeSpec);
    }
    #endregion Constructors

    #region Methods (16)

    // Public Methods (14) 

    /// <summary>Make a clone (copy) of this instance.</summary>
    public Object Clone () {
      Object result = this.MemberwiseClone(); return result;
    }

    public override String OpenTag() {
      String elemStart = "<" + s() + ">";
      return elemStart;
    }

    public override String CloseTag() {
      String elemEnd = "</" + s() + ">";
      return elemEnd;
    }

    public override String GetOpenTag() {
      String elemStart = this.OpenTag();
      return elemStart;
    }

    public override String GetCloseTag() {
      String elemEnd = CloseTag();
      return elemEnd;
    }


    // Protected Methods (1) 

    protected internal override void InitializeFields() {
      // Fields are built with a null parent and are registered through apb instead.
      itemRef=new ReferenceField(null, "", "Item", "ItemRef",1,0,2);
      customPrice = new DollarAmountField((object)null, "", "CustomPrice", "CustomPrice", 1, 1, 2);
      customPricePercent = new DecimalField((object)null, "", "CustomPricePercent",
  "CustomPricePercent", 1, 1, 2);
      adjustPercentage = new DecimalField((object)null, "", "AdjustPercentage", "AdjustPercentage",
  2, 1, 1);
      adjustRelativeTo = new EnumField(null, 0, "AdjustRelativeTo",
  "AdjustRelativeTo", 2, 1, 1,3);
      // Option 0 is an empty name, so 0 means no adjustment basis is set.
      adjustRelativeTo.SetOption("", 0);
      adjustRelativeTo.SetOption("StandardPrice", 1);
      adjustRelativeTo.SetOption("Cost", 2);
      adjustRelativeTo.SetOption("CurrentCustomPrice", 3);
      apc = 0;
      // The order of apb decides the order of the child elements in the generated XML.
      apb = new FieldDescriptor[5];
      apb[apc++] = itemRef;
      apb[apc++] = customPrice;
      apb[apc++] = customPricePercent;
      apb[apc++] = adjustPercentage;
      apb[apc++] = adjustRelativeTo;
    }

    /// <summary>Overrides the normal behavior to insure proper master data memeber values.</summary>
    /// <param name="prefix">Used by QBFC to prefix this type's name with the name of his parent.</param>
    public override String BuildXml(object prefix) {
      String result;

      // Refuses to build the XML, with error 201, unless one of the two pricing fields has been
      // changed.
      if (!customPrice.HasChanged() && !customPricePercent.IsModified()) {
        throw new RequestException (201, "You must set either the CustomPrice or "
          + "CustomPricePercent for each PriceLevel item.");
      }

      result = base.BuildXml(prefix); return result;
    }

    /// <summary>Retrieves the item being manipulated by this price level.</summary>
    /// <returns>The FullName of the item.</returns>
    public String GetItemRefName() {
      String result = itemRef.GetFullName(); return result;
    }

    /// <summary>Retrieves the item being manipulated by this price level.</summary>
    /// <returns>The ListID of the item.</returns>
    public String GetItemRefId() {
      String result = itemRef.GetListId(); return result;
    }

    /// <summary>Retrieves the custom price of the item.</summary>
    public String GetCustomPrice() {
      String result = customPrice.GetText(); return result;
    }

    /// <summary>Retrieves the custom price percentage of the item.</summary>
    public String GetCustomPricePercent() {
      String result = customPricePercent.GetValue(); return result;
    }

    /// <summary>Sets the ListID of the item being manipulated by this price level.</summary>
    public void SetItemRefId(String value) {
      itemRef.SetListId(value);
    }

    /// <summary>Sets the FullName of the item being manipulated by this price level.</summary>
    public void SetItemRefName(String value) {
      itemRef.SetFullName(value);
    }

    /// <summary>Sets the custom price of the price level.</summary>
    public void SetCustomPrice(String value) {
      customPrice.AssignValue(value);
      // An empty value clears the custom price but leaves the percent and adjustment fields as
      // they were.
      if (value.Length == 0) {
        return;
      }
      // A non-empty custom price excludes the percent-based fields, so they are reset to empty and
      // option 0.
      adjustPercentage.SetValue("");
      adjustRelativeTo.SetValue(0);
      customPricePercent.SetValue("");
    }

    /// <summary>Sets the custom price percentage of the item.</summary>
    public void SetCustomPricePercent(String value) {
      // Setting a percentage always clears the fixed custom price and the adjustment fields, even
      // when the value is empty.
      customPricePercent.SetValue(value);
      adjustPercentage.SetValue("");
      adjustRelativeTo.SetValue(0);
      customPrice.AssignValue("");
    }
    #endregion Methods
  }
}
