/*
 * Holds one parsed XPath step: its kind, its name with any position folded in, and its raw
 * non-numeric predicates. Equals compares steps field by field, which lets XPathHelper find the
 * shared prefix of two parsed paths.
 */
using System;
using System.Collections.Generic;

namespace EvdeFen.DwoToyVendor.Read {
  internal sealed class XPathNode {

    public override bool Equals(object o) {
      if(o is XPathNode) {
        XPathNode right = (XPathNode)o;

        if (right.Type != this.Type) {
          return false;
        }

        if ((right.Name == null) != (this.Name == null) || 
          (right.Name != null && !right.Name.Equals(this.Name))) {
          return false;
        }

        if (right.Predicates == null != (this.Predicates == null) || 
          (right.Predicates != null && right.Predicates.Count != this.Predicates.Count)) {
          return false;
        }

        if (right.Predicates != null && right.Predicates.Count > 0) {
          for (int index = 0; index < right.Predicates.Count; ++index) {
            if (!right.Predicates[index].Equals(this.Predicates[index])) {
              return false;
            }
          }
        }

        return true;
      } else {
        return this.Type == 0 && this.Name != null && this.Name.Equals(o);
      }
    }

    public int Type = 0;                          // 0 for element, 1 for attribute.

    /// <summary>
    /// Null only on the trailing-slash step, which matches any node.
    /// </summary>
    public String Name = null;                    // node name
    public List<String> Predicates = null;        // xpath predicate for target node.
  }
}
