/*
 * Holds the per-item price lines of a price level: a LineList whose constructor passes every
 * argument to the base and whose AddItem fills the list with PriceLevelItem entries.
 */
using System;
using QuickBooksAdapter;

namespace QuickBooksAdapter
{
  internal sealed class PerItemField: LineList {
    #region Constructors (1)

    internal PerItemField(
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
      // Each new PriceLevelItem receives typeSpec, which its constructor hands to kr.
      Items.Add(new PriceLevelItem(typeSpec));
    }
    #endregion Methods
  }
}
