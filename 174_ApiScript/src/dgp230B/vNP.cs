using System;
using dgp230B;

namespace dgp230B {
  /// <summary>
  /// Reads values out of BSON element trees according to a parsed field path.
  /// </summary>
  internal sealed class vNP {

    /// <summary>
    /// Converts the specified state.
    /// </summary>
    /// <param name="row">the data</param>
    /// <param name="fScope">the figured scope</param>
    /// <param name="fld">the requested column index</param>
    /// <param name="keepObjectId">whether or not the object id is kept as it is or converted to a hex string.</param>
    /// <param name="undefinedAsNull">whether or not retrieves a undefined type value as null.</param>
    /// <param name="info">the info</param>
    internal static void G(object[] row, vsD fScope, vNy fld,
        bool keepObjectId, bool undefinedAsNull, jbX info) {
      // firstly check whether or not the root element matches the specified scope.
      if(null == fScope){
        // With no root element, the row slot is left as it was instead of being cleared.
        return;
      }
      vsD element = m(fScope, fld);
      object o = null;
      if (element != null) {
        // Types 3 and 4 are nested objects and arrays, which are serialized by vHO. Other types
        // copy the raw value from dpn.
        if (element.dpo == 3 || element.dpo == 4) {
          // objects and arrays.
          vHO nodeWriter = new vHO(keepObjectId, undefinedAsNull, info);
          nodeWriter.gx(element);
          o = nodeWriter.Yr();
        } else {
          // other fields.
          o = element.dpn;
        }
      }
      // A field that is not found still writes null into its column slot.
      row[fld.y] = o;
    }

    /// <summary>
    /// Returns the first node in the children with the same id.
    /// </summary>
    /// <param name="r">the root element</param>
    /// <param name="fld">the scope</param>
    /// <returns>the figured child</returns>
    internal static vsD m(vsD r, vNy fld) {
      vsD fc = null;
      if (null == r) {
        fc = null;
      } else if (null == fld.a) {
        // wildcard
        if(fld.c.Equals(r.dpm)){
          fc = r;
        } else if(fld.c.Equals("$ROOT")){
          fc = r;
        } else {
          fc = null;
        }
      } else {
        // Only the first child of each path node is followed, so each call walks a single branch.
        vNy ec = fld.a.xg(0);
        fc = m(r.J(ec.c), ec);
      }
      return fc;
    }

    /// <summary>
    /// Reads the named fields of every item of the array found at the specified field.
    /// </summary>
    /// <param name="doc">the document</param>
    /// <param name="sec">the matched scope</param>
    /// <param name="names">the array elements' names</param>
    internal static Psk<object[]> f(vsD doc, vNy sec, params string[] names) {
      // the array.
      vsD arr = m(doc, sec);
      // A missing array throws, with the dotted path in the message, and a non-array element (type
      // other than 4) is rejected.
      vNW.o<vsD>(arr, vNy.TM(sec, "."));
      vNW.S<int>(4, (int)arr.dpo, "EType");
      Psk<object[]> objs = new Psk<object[]>();
      // for every array item.
      for (int x = 0; x < arr.v(); x++) {
        vsD item = arr.v(x);
        object[] oa = new object[names.Length];
        // read all requested names.
        for (int y = 0; y < names.Length; y++) {
          vsD e = item.J(names[y]);
          // Item fields that are missing stay null in the returned row.
          if (e != null) {
            oa[y] = e.dpn;
          }
        }
        objs.Add(oa);
      }
      return objs;
    }

    /// <summary>
    /// Serializes the specified BSON element. It's assumed the element is serialized to its string format.
    /// </summary>
    /// <remarks>
    /// Clients should always ensure the type of BSON element is STRING.
    /// </remarks>
    /// <param name="r">the element.</param>
    /// <param name="info">the infomation.</param>
    /// <returns>the string.</returns>
    internal static string J(vsD r, vTL info) {
      // The result is cast to string, so the caller must pass a string-typed element.
      vNW.o<vsD>(r, "BSONElement");
      vHO nw = new vHO(info.q, info.G, info.dtt);
      nw.gx(r);
      string w = (string)nw.Yr();
      return w;
    }
  }
}
