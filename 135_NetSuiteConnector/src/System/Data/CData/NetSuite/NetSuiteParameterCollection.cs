/*
 * Stores NetSuiteParameter objects in a KeyedCollection that is keyed by ParameterName. Access by
 * name and by position both use this one store. All Add overloads build a parameter and pass it
 * through the object-typed Add, which casts it and appends it. Name matching uses the default
 * string comparison, so it is case-sensitive. Replacing a parameter by name keeps its position,
 * and a parameter that is not found is appended at the end.
 */
using System.Collections;
using System.Collections.ObjectModel;
using System.Data.Common;
using NetSuiteConnector;

namespace System.Data.CData.NetSuite {
  public class NetSuiteParameterCollection : ParameterCollectionBase {
    /// <summary>
    /// The key is read from ParameterName when an item is added, so adding a second parameter with
    /// the same name throws ArgumentException.
    /// </summary>
    private KeyedCollection<string, NetSuiteParameter> _parameters = new MyCollection();

    private sealed class MyCollection : KeyedCollection<String, NetSuiteParameter> {
      protected override string GetKeyForItem(NetSuiteParameter item) {
        return item.ParameterName;
      }
    }

    public NetSuiteParameterCollection() : base() {
    }

    public override int Count {
      get {
          return _parameters.Count;
        }
    }

    public override bool IsFixedSize {
      get {
        return false;
      }
    }

    public override bool IsReadOnly {
      get {
        return false;
      }
    }

    public override bool IsSynchronized {
      get {
        return false;
      }
    }

    public NetSuiteParameter this[string name] {
      get {
        return (NetSuiteParameter)GetParameter(name);
      }

      set {
        SetParameter(name, value);
      }
    }

    public NetSuiteParameter this[int index] {
      get {
        return (NetSuiteParameter)GetParameter(index);
      }

      set {
        SetParameter(index, value);
      }
    }

    public override object SyncRoot {
      get {
        return null;
      }
    }

    /// <summary>
    /// Passing anything other than a NetSuiteParameter throws InvalidCastException; the return
    /// value is the index of the newly appended item.
    /// </summary>
    public override int Add(object netsuiteParameter) {
      _parameters.Add((NetSuiteParameter)netsuiteParameter);
      return (this.Count - 1);
    }

    public NetSuiteParameter Add(string name) {
      // The null value makes this call the (string, object) constructor, so the new parameter has
      // type Object with inference left on.
      NetSuiteParameter parameter = new NetSuiteParameter(name,null);
      ((DbParameterCollection)this).Add(parameter);
      return parameter;
    }

    public NetSuiteParameter Add(string name, string sourceColumn) {
      NetSuiteParameter parameter = new NetSuiteParameter(name, DbType.Object, sourceColumn);
      ((DbParameterCollection)this).Add(parameter);
      return parameter;
    }

    public NetSuiteParameter Add(string name, object value) {
      NetSuiteParameter parameter = new NetSuiteParameter(name, value);
      ((DbParameterCollection)this).Add(parameter);
      return parameter;
    }

    public NetSuiteParameter AddWithValue(string name, object value) {
      NetSuiteParameter parameter = new NetSuiteParameter(name, value);
      ((DbParameterCollection)this).Add(parameter);
      return parameter;
    }

    public NetSuiteParameter Add(string name, DbType dbType) {
      NetSuiteParameter parameter = new NetSuiteParameter(name, dbType);
      ((DbParameterCollection)this).Add(parameter);
      return parameter;
    }

    public NetSuiteParameter Add(string name, DbType dbType, int size) {
      NetSuiteParameter parameter = new NetSuiteParameter(name, dbType, size);
      ((DbParameterCollection)this).Add(parameter);
      return parameter;
    }

    public NetSuiteParameter Add(string name, DbType dbType, int size, string sourceColumn) {
      NetSuiteParameter parameter = new NetSuiteParameter(name, dbType, size, sourceColumn);
      ((DbParameterCollection)this).Add(parameter);
      return parameter;
    }

    /// <summary>
    /// Every element is cast, so an array that holds another type throws InvalidCastException
    /// partway through, and the items added before it stay in the collection.
    /// </summary>
    public override void AddRange(Array values) {
      foreach (NetSuiteParameter parameter in values)
        _parameters.Add(parameter);
    }

    public override void Clear() {
      _parameters.Clear();
    }

    public override bool Contains(string value) {
      // Looks the name up by key, with the same case-sensitive matching that is used when items
      // are added.
      return _parameters.Contains(value);
    }

    public override bool Contains(object value) {
      foreach (object parameter in _parameters) {
        // Compares references, so a different parameter object with the same name and value does
        // not match.
        if (value == parameter) {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Copies the items in order into the array, starting at the given index.
    /// </summary>
    public override void CopyTo(Array array, int index) {
      int j = 0;
      while (j < this.Count && j < index + array.Length) {
        array.SetValue(this[j], j + index);
        j++;
      }
    }

    public override IEnumerator GetEnumerator() {
      return _parameters.GetEnumerator();
    }

    protected override DbParameter GetParameter(string parameterName) {
      return _parameters[parameterName];
    }

    protected override DbParameter GetParameter(int index) {
      return _parameters[index];
    }

    public override int IndexOf(string parameterName) {
      for (int i = 0; i < this.Count; i++) {
        // A linear, case-sensitive search; a null name never matches, so it returns -1.
        if ((null != parameterName) && parameterName.Equals(_parameters[i].ParameterName)) {
          return i;
        }
      }
      return -1;
    }

    public override int IndexOf(object value) {
      return _parameters.IndexOf((NetSuiteParameter)value);
    }

    public override void Insert(int index, object value) {
      _parameters.Insert(index, ((NetSuiteParameter)value));
    }

    public override void Remove(object value) {
      _parameters.Remove((NetSuiteParameter)value);
    }    

    public override void RemoveAt(string parameterName) {
      // A name that is not present gives -1 from IndexOf, and RemoveAt(-1) then throws
      // ArgumentOutOfRangeException.
      _parameters.RemoveAt(this.IndexOf(parameterName));
    }

    public override void RemoveAt(int index) {
      _parameters.RemoveAt(index);
    }    

    /// <summary>
    /// Replaces the parameter at the same position; for example, with a, b, c, setting "b" removes
    /// index 1 and inserts the new item at index 1.
    /// </summary>
    protected override void SetParameter(string parameterName, DbParameter value) {
      int num;
      if ((num = this.IndexOf(parameterName)) >= 0) {
        _parameters.RemoveAt(num);
      }
      // If the name was not found, num is -1 and the parameter is added at the end.
      Insert(num < 0 ? Count : num, value);
    }

    protected override void SetParameter(int index, DbParameter value) {
      // Replaces the item at that index in place; an index out of range throws.
      _parameters[index] = (NetSuiteParameter)value;
    }
  }
}
