using System;

using QuickBooksAdapter;

namespace QuickBooksAdapter
{
  /// <summary>Represents the request/response elements for a QuickBooks Purchase Order Line.</summary>
  internal sealed class PurchaseOrderLineItem: SalesItemLine {
    #region Fields (5)

    private TriStateField isManuallyClosed;
    private StringField partNumber;
    private DecimalField receivedQuantity;
    private BoolField isPrintItemsInGroup;
    private DollarAmountField totalAmount;

    #endregion Fields

    #region Constructors (2)

    /// <summary>Default Constructor</summary>
    public PurchaseOrderLineItem(): base() {
      g("PurchaseOrderLine",1,1,2);
    }

    public PurchaseOrderLineItem(String prefix): base() {
      g("PurchaseOrderLine",1,1,2);
      // The prefix is handed both to kr and to J on the LineAggregate base.
      kr(prefix);
      ((LineAggregate)this).J = prefix;
    }
    #endregion Constructors

    #region Methods (8)

    // Protected Methods (1) 

    protected internal override void InitializeFields() {
      // The base fields have to exist before apb refers to them below.
      base.InitializeFields();
      isManuallyClosed = new TriStateField((object)null, 0, "IsManuallyClosed", "IsManuallyClosed", 2, 1, 2);
      partNumber = new StringField((object)null, "", "PartNumber", "ManufacturerPartNumber",
        1, 1, 2);
      receivedQuantity = new DecimalField((object)null, "", "ReceivedQuantity", "ReceivedQuantity",
        2, 2, 0);
      totalAmount = new DollarAmountField((object)null, "", "TotalAmount", "TotalAmount",
        1, 1, 0);
      isPrintItemsInGroup = new BoolField(null, false, "IsPrintItemsInGroup",
        "IsPrintItemsInGroup", 1, 1, 0);
      partNumber.W("7.0");
      apc = 0;
      // All 22 slots are filled in the order below, which is also the element order in the
      // generated XML.
      apb = new FieldDescriptor[22];
      apb[apc++]=((LineBase)this).q;
      apb[apc++]=((ItemLine)this).ItemRef;
      apb[apc++]=o;
      apb[apc++]=partNumber;
      apb[apc++]=((ItemLine)this).Description;
      apb[apc++] = apd;
      apb[apc++] = T;
      apb[apc++] = OverrideUOMSetRef;
      apb[apc++] = isPrintItemsInGroup;
      apb[apc++] = totalAmount;

      apb[apc++] = Rate;
      apb[apc++] = ClassRef;
      apb[apc++] = Amount;
      apb[apc++] = InventorySiteLocationRef;
      apb[apc++] = CustomerRef;
      apb[apc++] = ServiceDate;
      apb[apc++] = SalesTaxCodeRef;
      apb[apc++] = receivedQuantity;
      apb[apc++] = isManuallyClosed;
      apb[apc++] = OverrideItemAccountRef;
      apb[apc++] = Other1;
      apb[apc++] = Other2;
    }

    // Public Methods (7) 

    /// <summary>Retrieves the manufacturer's part number of the item.</summary>
    public String GetPartNumber() {
      String result = partNumber.GetValue(); return result;
    }

    /// <summary>Retrieves the manually closed status of the PurchaseOrder Line.</summary>
    public int GetInventorySiteRefId() {
      // Despite its name, this method returns the line's manually-closed state.
      int result = isManuallyClosed.GetState(); return result;
    }

    /// <summary>Retrieves the quantity of the received item.</summary>
    /// <returns>The quantity represented as a string.</returns>
    public String GetReceivedQuantity() {
      String result = receivedQuantity.GetValue(); return result;
    }

    /// <summary>Retrieves whether to print the item's group lines on transactions.</summary>
    public bool GetIsPrintItemsInGroup() {
      bool result = isPrintItemsInGroup.GetValue(); return result;
    }

    /// <summary>Calculated by QuickBooks: Retrieves the total of the item.</summary>
    public String GetItemRefName() {
      String result = totalAmount.GetText(); return result;
    }

    /// <summary>Set the manufacturer's part number of the item.</summary>
    public void SetPartNumber(String value) {
      // Writes to the line are checked by EnsureNotInGroup first.
      EnsureNotInGroup();
      partNumber.Assign(value);
    }

    /// <summary>Sets the manually closed status of the PurchaseOrder Line.</summary>
    /// <param name="value">Zero if not closed, non-zero if closed.</param>
    public void SetIsManuallyClosed(int value) {
      EnsureNotInGroup();
      isManuallyClosed.SetState(value);
    }
    #endregion Methods
  }
}
