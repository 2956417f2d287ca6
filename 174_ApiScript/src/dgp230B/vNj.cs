using dgp230B;

namespace dgp230B {
  /// <summary>
  /// Helper utilities for all operations on BSON document.
  /// </summary>
  internal sealed class vNj {

    /// <summary>
    /// Sets the element to the specified position in the document. Creates the structure when
    /// the parent is not existed.
    /// </summary>
    /// <param name="fld">the scope to match</param>
    /// <param name="element">the field to update</param>
    /// <param name="elementType">the element type</param>
    /// <param name="val">the value</param>
    public static void S(vNy fld, vsD element, int elementType, object val) {
      // mark target object id.
      if (fld.c != null) {
        // Renames the element to the path id before the element is written or walked.
        element.dpm = fld.c;
      }
      // recursively search.
      if (fld.P) {
        element.dpn = val;
        element.dpo = (byte)elementType;
      } else {
        for (int x = 0; x < fld.a.Ar(); x++) {
          vNy cs = fld.a.xg(x);
          vsD d = element.J(cs.c);
          // create a new object/array when the structure does not exist.
          if (d == null) {
            d = new vsD();
            d.dpm = cs.c;
            // A missing container becomes an array (type 4) when its first child path is numeric,
            // and an object (type 3) otherwise. Without children, the type stays unset.
            if (cs.a != null && cs.a.Ar() > 0) {
              if (cs.a.xg(0).dus == true) {
                // array.
                d.dpo = 4;
              } else {
                // object.
                d.dpo = 3;
              }
            }
            element.L(d);
          }
          S(cs, d, elementType, val);
        }
      }
    }

    /// <summary>
    /// Clones the item and, recursively, all of its children. The cloned item will copy all the
    /// reference values.
    /// </summary>
    /// <param name="item">the item to clone</param>
    /// <returns>the cloned item</returns>
    public static vsD U(vsD item) {
      vsD clone = new vsD();
      // clone.
      clone.k = null;
      clone.dpo = item.dpo;
      clone.dpm = item.dpm;
      // The dpn value is shared by reference, not copied.
      clone.dpn = item.dpn;
      // recursively clone items into its destination.
      for (int x = 0; x < item.v(); x++) {
        vsD y = U(item.v(x));
        y.k = clone;
        clone.L(y);
      }
      return clone;
    }
  }
}
