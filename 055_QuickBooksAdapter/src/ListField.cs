using System;
using QuickBooksAdapter;

namespace QuickBooksAdapter
{
  /// <summary>A list of expense lines.</summary>
  internal sealed class ListField: LineList {
    #region Constructors (1)

    internal ListField(
      object parent,
      String defaultName, String nameProduced, String altNameProduced,
      String altDefaultName,
      int minNumOccurs, int maxNumOccurs, int ofs) :
        base(
      parent,
      defaultName, nameProduced, altNameProduced, altDefaultName,
      minNumOccurs, maxNumOccurs, ofs) {}

    #endregion Constructors

    #region Methods (2)

    // Public Methods (2) 

    public override void AddItem(String typeSpec) {
      if (Items == null) {
        Items = new ItemList();
      }
      // Creates the list on first use, so an empty ListField can still take its first line.
      Items.Add(new ExpenseLine(typeSpec));
    }

    /// <summary>Allows random access to expense line data.</summary>
    /// <param name="index">An integer between zero and Size().</param>
    /// <returns>null if the index is out of range, else the expense line
    /// at the specified index.</returns>
    public ExpenseLine GetEntry(int index) {
      ExpenseLine entry;

      if (Items == null) {
        entry = null;
      } else {
        // Out-of-range indexes, negative ones included, return null instead of throwing.
        if (index < 0 || index >= Items.v()) {
          entry = null;
        } else {
          entry = (ExpenseLine) Items.v(index);
        }
      }
      return entry;
    }

    #endregion Methods
  }
}
