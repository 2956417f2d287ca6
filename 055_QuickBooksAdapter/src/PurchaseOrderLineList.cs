/*
 * Collects the line items of a purchase order; PurchaseOrderRecord builds one in OnReset and reads
 * it through GetLines, while AddItem appends one new PurchaseOrderLineItem per typeSpec given.
 */
using System;
using QuickBooksAdapter;

namespace QuickBooksAdapter
{
  internal sealed class PurchaseOrderLineList: ElementGroup {
    #region Constructors (1)

    internal PurchaseOrderLineList(
      object parent,
      String defaultName, String nameProduced, String altNameProduced,
      String altDefaultName,
      int minNumOccurs, int maxNumOccurs, int ofs) :
        base(
      parent,
      defaultName, nameProduced, altNameProduced, altDefaultName,
      minNumOccurs, maxNumOccurs, ofs) {}

    #endregion Constructors

    #region Methods (1)

    public override void AddItem(String typeSpec) {
      Items.Add(new PurchaseOrderLineItem(typeSpec));
    }
    #endregion Methods
  }
}
