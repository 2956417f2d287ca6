/*
 * Wraps a JJY row as an RSBItem, so attributes can be read by name or index. When the item is
 * writable, attributes can also be set, appended, cleared or copied. Each mutator checks the
 * writable flag first and throws JJV when it is off, and name-based writers qualify bare names
 * with the prefix set by PL. Name-based reads pass the caseSensitive flag. Zero-based row numbers
 * are shifted by one in the name-based GetAttr and in the non-vector SetAttr.
 */
using System;
using System.Collections;
using MelmeTro;

namespace dwo240f {
  internal sealed class JWL : MelmeTro.RSBItem {
    public void PE(bool caseSensitive) {
      this.caseSensitive = caseSensitive;
    }
    /// <summary>
    /// Names without a ':' get the PL prefix, so after PL("x") the name "a" becomes "x:a", while
    /// "y:a" is left as it is.
    /// </summary>
    public void AppendAttr(string name, string virtualValue) {
      if (!this.writable) {
        throw new JJV();
      }

      if (this.prefix != null && name.IndexOf(':') == -1) {
        name = this.qualifiedPrefix + name;
      }

      this.row.qT(name, virtualValue);
    }
    public void y(string name, JAL set) {
      if (!this.writable) {
        throw new JJV();
      }

      if (this.prefix != null && name.IndexOf(":") == -1) {
        name = this.qualifiedPrefix + name;
      }

      this.row.EE(name, set);
    }
    /// <summary>
    /// A null list does nothing. A plain ArrayList is wrapped in a new JAL, and y then applies the
    /// writable and prefix rules.
    /// </summary>
    public void SetAttrValues(string name, ArrayList values) {
      if (values == null) {
        return;
      }

      JAL set = null;
      if (values is JAL) {
        set = (JAL)values;
      } else {
        set = new JAL(values);
      }

      this.y(name, set);
    }
    /// <summary>
    /// Unlike the setters, this applies no prefix, so the exact stored name must be given.
    /// </summary>
    public void ClearAttrs(string name) {
      if (!this.writable) {
        throw new JJV();
      }

      this.row.PW(name);
    }
    /// <summary>
    /// Copies only from another JWL with the same vector flag (TL, the value IsVectorItem reports).
    /// Vector items take the source's key index and values, and other items take TA. In both cases
    /// the source's TJ entries are appended to this row's TJ, which is skipped when both rows share
    /// one collection.
    /// </summary>
    public void CopyFrom(MelmeTro.RSBItem source) {
      if (!this.writable) {
        throw new JJV();
      }

      JWL o = null;
      if (source is JWL) {
        o = (JWL)source;
      } else {
        throw new MelmeTro.RSBException("rsb:item", "The item specified to copy the values from is not an MelmeTro item.");
      }

      JJY aggRow = o.p();

      if (aggRow.TL() != this.row.TL()) {
        throw new MelmeTro.RSBException("rsb:item", "You can only copy from similar items.");
      }

      if (aggRow.TL()) {
        this.row.d(aggRow.TE());
        this.row.G(aggRow.TM());
        {
          JAT values = this.row.TJ();
          JAT v0 = aggRow.TJ();
          if (values != v0) {
            for (int i = 0; i < v0.c(); i++) {
              JJY v = (JJY)v0.c(i);
              values.Add(v);
            }
          }
        }
      } else {
        this.row.j(aggRow.TA());
        {
          JAT values = this.row.TJ();
          JAT v0 = aggRow.TJ();
          if (values != v0) {
            for (int i = 0; i < v0.c(); i++) {
              JJY v = (JJY)v0.c(i);
              values.Add(v);
            }
          }
        }
      }
    }
    public int GetAttrIndex(string name) {
      int i = this.row.x(name);
      return i;
    }
    public string GetAttr(string name) {
      string s = this.row.qI(name, this.caseSensitive);
      return s;
    }
    /// <summary>
    /// rowNumber is zero-based and passed on plus one, so 0 reads the first value.
    /// </summary>
    public string GetAttr(string name, int rowNumber) {
      string s = this.row.VC(name, this.caseSensitive, rowNumber + 1);
      return s;
    }
    public string GetAttr(int index) {
      string s = this.row.S(index);
      return s;
    }
    public string GetAttr(int index, int rowNumber) {
      string s = this.row.qI(index, rowNumber);
      return s;
    }
    public int GetAttrCount(string name) {
      int i = this.row.qY(name, this.caseSensitive);
      return i;
    }
    public int GetAttrCount(int index) {
      int i = this.row.p(index);
      return i;
    }
    public JJY p() {
      JJY aggRow = this.row;
      return aggRow;
    }
    public string GetNamespace(string name) {
      string s = this.row.PA(name);
      return s;
    }
    public bool a() {
      bool isWriteable = this.writable;
      return isWriteable;
    }
    public string[] ListAttrs() {
      string[] list = this.ListAttrs(null);
      return list;
    }
    public string[] ListAttrs(string name) {
      JAL list = this.row.qZ(name, this.caseSensitive);
      string[] s = new string[list.m()];
      for (int i = 0; i < list.m(); i++) {
        s[i] = (string)list.l(i);
      }
      string[] result = s;
      return result;
    }
    public void SetAttr(string name, string value) {
      if (this.writable == false) {
        throw new JJV();
      }

      if (this.prefix != null && name.IndexOf(':') == -1) {
        name = this.qualifiedPrefix + name;
      }

      this.row.Eg(name, value);
    }
    /// <summary>
    /// Vector rows take rowNumber directly. Other rows store the value under a suffixed name, so
    /// name "a" with rowNumber 0 writes "a#1".
    /// </summary>
    public void SetAttr(string name, string value, int rowNumber) {
      if (this.writable == false) {
        throw new JJV();
      }

      if (this.prefix != null && name.IndexOf(':') == -1) {
        name = this.qualifiedPrefix + name;
      }

      if (this.row.TL() == true) {
        this.row.VT(name, value, rowNumber);
      } else {
        this.row.Eg(name + "#" + (rowNumber + 1), value);
      }
    }
    public void SetAttr(int index, string value) {
      if (this.writable == false) {
        throw new JJV();
      }

      this.row.Eg(index, value);
    }
    public void SetAttr(int index, string value, int rowNumber) {
      if (this.writable == false) {
        throw new JJV();
      }

      this.row.VT(index, value, rowNumber);
    }
    /// <summary>
    /// A null prefix leaves the previous one in place.
    /// </summary>
    public void PL(string prefix) {
      if (prefix != null) {
        this.prefix = prefix;
        this.qualifiedPrefix = prefix + ":";
      }
    }
    public void SetNamespace(string prefix, string namespaceUrl) {
      if (this.writable == false) {
        throw new JJV();
      }

      this.row.EJ(prefix, namespaceUrl);
    }
    public void PM(bool b) {
      this.writable = b;
    }
    /// <summary>
    /// Renders each attribute value as an HTML table row, and attributes with several values get
    /// "#n" suffixes starting at 1. When a lookup throws, the rest of that attribute is skipped
    /// silently.
    /// </summary>
    public override string ToString() {
      string result = "<table>";
      string[] names = ListAttrs();
      {
        string value;
        for (int i = 0; i < names.Length; i++) {
          try {
            int count = GetAttrCount(names[i]);
            for (int j = 0; j < count; j++) {
              string theName = names[i];
              if (count > 1) {
                theName += "#" + (j + 1);
              }
              value = GetAttr(names[i], j);
              result += "<tr>";
              result += "<td>" + theName + "</td>";
              result += "<td>" + value + "</td>";
              result += "</tr>";
            }
          } catch (Exception) { /* ignored */ }
        }
      }
      result += "</table>";
      return result;
    }
    public void UseVectorItem(bool use) {
      this.row.e(use);
    }
    public bool IsVectorItem() {
      bool vectorItem = this.row.TL();
      return vectorItem;
    }
    public System.Collections.Hashtable GetKeyIndex() {
      System.Collections.Hashtable result = this.row.TE();
      return result;
    }
    /// <summary>
    /// Any Hashtable that is not already a JAC is wrapped in a new JAC before it is stored.
    /// </summary>
    public void SetKeyIndex(System.Collections.Hashtable newValue) {
      JAC newValueL = null;
      if (newValue is JAC) {
        newValueL = (JAC)newValue;
      } else {
        newValueL = new JAC(newValue);
      }

      this.row.d(newValueL);
    }
    public System.Collections.ArrayList GetValues() {
      System.Collections.ArrayList result = this.row.TM();
      return result;
    }
    public void SetValues(System.Collections.ArrayList newValue) {
      JAL newValueL = null;
      if (newValue is JAL) {
        newValueL = (JAL)newValue;
      } else {
        newValueL = new JAL(newValue);
      }
      this.row.G(newValueL);
    }
    public JWL(JJY aggRow) {
      this.row = aggRow;
    }
    public JWL(JJY aggRow, bool writable) {
      this.row = aggRow;
      this.writable = writable;
    }
    private JJY row = null;
    private string prefix = null;
    private string qualifiedPrefix = null;

    /// <summary>
    /// False by default, so an item is read-only unless it is built with true or given PM(true).
    /// </summary>
    private bool writable = false;
    /// <summary>
    /// Passed to each name-based read and list call.
    /// </summary>
    private bool caseSensitive = true;
  }
}
