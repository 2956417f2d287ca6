/*
 * Holds REST parameters in a keyed collection that uses each parameter's ParameterName as its key,
 * read when the parameter is inserted. The name and index indexers go through the GetParameter and
 * SetParameter overrides, which cast to RESTParameter. Every Add overload builds a parameter,
 * appends it through Add(object) and returns it. Name lookups come in two forms: Contains and
 * GetParameter use the key dictionary, while IndexOf(string) scans the parameters in order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Collections.ObjectModel;

namespace System.Data.CData.REST {
  public class RESTParameterCollection: dwo240f.RESTParameterCollectionBase {
    /// <summary>
    /// Adding two parameters with the same name throws ArgumentException. A parameter with a null
    /// name is stored, but it gets no key, so name lookups cannot find it. Renaming a parameter
    /// after adding it does not update its key.
    /// </summary>
    private KeyedCollection<string, RESTParameter> _parameters = new MyCollection();
    public override int Count {
      get { return _parameters.Count;}
    }
    public override bool IsFixedSize {
      get { return false;}
    }
    public override bool IsReadOnly {
      get { return false;}
    }
    public override bool IsSynchronized {
      get { return false;}
    }
    public RESTParameter this[string name] {
      get {
        return (RESTParameter)GetParameter(name);
      }
      set {
        SetParameter(name, value);
      }
    }
    public RESTParameter this[int index] {
      get {
        return (RESTParameter)GetParameter(index);
      }
      set {
        SetParameter(index, value);
      }
    }
    public override object SyncRoot {
      get {return null;}
    }

    /// <summary>
    /// A non-RESTParameter argument throws InvalidCastException. The parameter is appended, so its
    /// index is Count-1.
    /// </summary>
    public override int Add(object restParameter) {
      RESTParameter p = (RESTParameter)restParameter;
      _parameters.Add(p);
      return Count-1;
    }

    /// <summary>
    /// The null binds to the object overload, so the type is inferred and becomes DbType.Object.
    /// </summary>
    public RESTParameter Add(string name) {
      RESTParameter p = new RESTParameter(name, null);
      Add((object)p);
      return p;
    }

    /// <summary>
    /// Passing DbType.Object explicitly marks the type as set by the user, so a value assigned
    /// later does not change it.
    /// </summary>
    public RESTParameter Add(string name, string sourceColumn) {
      RESTParameter p = new RESTParameter(name, System.Data.DbType.Object, sourceColumn);
      Add((object)p);
      return p;
    }

    public RESTParameter Add(string name, object value) {
      RESTParameter p = new RESTParameter(name, value);
      Add((object)p);
      return p;
    }

    public RESTParameter AddWithValue(string name, object value) {
      RESTParameter p = new RESTParameter(name, value);
      Add((object)p);
      return p;
    }

    public RESTParameter Add(string name, DbType dbType) {
      RESTParameter p = new RESTParameter(name, dbType);
      Add((object)p);
      return p;
    }

    public RESTParameter Add(string name, DbType dbType, int size) {
      RESTParameter p = new RESTParameter(name, dbType, size);
      Add((object)p);
      return p;
    }

    public RESTParameter Add(string name, DbType dbType, int size, string sourceColumn) {
      RESTParameter p = new RESTParameter(name, dbType, size, sourceColumn);
      Add((object)p);
      return p;
    }

    /// <summary>
    /// Each element is cast as it is added, so an element that is not a RESTParameter throws, and
    /// the elements before it stay added.
    /// </summary>
    public override void AddRange(Array values) {
      foreach(RESTParameter p in values) {
        _parameters.Add(p);
      }
    }

    public override void Clear() {
      _parameters.Clear();
    }

    /// <summary>
    /// This is a dictionary key lookup that compares names case-sensitively.
    /// </summary>
    public override bool Contains(string value) {
      return _parameters.Contains(value);
    }

    /// <summary>
    /// Compares references, so a different parameter with the same name and value is not found.
    /// </summary>
    public override bool Contains(object value) {
      foreach(object p in _parameters) {
        if(value == p)
          return true;
      }
      return false;
    }

    public override void CopyTo(Array array, int index) {
      for(int i=0; i<Count && i<index+array.Length; i++){
        array.SetValue(this[i], i+index);
      }
    }

    public override IEnumerator GetEnumerator() {
      return _parameters.GetEnumerator();
    }

    /// <summary>
    /// An unknown name throws KeyNotFoundException instead of returning null.
    /// </summary>
    protected override DbParameter GetParameter(string parameterName) {
      return _parameters[parameterName];
    }

    protected override DbParameter GetParameter(int index) {
      return _parameters[index];
    }

    /// <summary>
    /// Scans in order and compares with the case-sensitive string Equals. A null name returns -1.
    /// </summary>
    public override int IndexOf(string parameterName) {
      for(int i=0; i<Count; i++) {
        if(parameterName != null && parameterName.Equals(_parameters[i].ParameterName)) {
          return i;
        }
      }
      return -1;
    }

    public override int IndexOf(object value) {
      return _parameters.IndexOf((RESTParameter)value);
    }

    public override void Insert(int index, object value) {
      _parameters.Insert(index, (RESTParameter)value);
    }

    public override void Remove(object value) {
      _parameters.Remove((RESTParameter)value);
    }

    /// <summary>
    /// An unknown name gives -1, and RemoveAt(-1) throws ArgumentOutOfRangeException.
    /// </summary>
    public override void RemoveAt(string parameterName) {
      this.RemoveAt(IndexOf(parameterName));
    }

    public override void RemoveAt(int index) {
      _parameters.RemoveAt(index);
    }

    protected override void SetParameter(string parameterName, DbParameter value) {
      int index = IndexOf(parameterName);
      if (index >= 0) {
        _parameters.RemoveAt(index);
      }
      this.Insert(index < 0 ? Count : index, value);
    }

    protected override void SetParameter(int index, DbParameter value) {
      // Replacing an item also re-keys it, so a value whose name matches another parameter throws
      // ArgumentException.
      _parameters[index] = (RESTParameter)value;
    }

    private sealed class MyCollection: KeyedCollection<string, RESTParameter>
    {
      protected override string GetKeyForItem(RESTParameter item) {
        return item.ParameterName;
      }
    }
  }
}
