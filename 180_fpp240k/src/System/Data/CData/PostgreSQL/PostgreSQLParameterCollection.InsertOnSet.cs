/*
 * Parameter collection backed by a KeyedCollection keyed on each parameter's ParameterName, so
 * lookups by name go through the key dictionary while positions follow insertion order. The Add
 * overloads build a PostgreSQLParameter through the matching constructor and append it through
 * Add(object), which returns the new item's index. The name and index indexers route to
 * GetParameter and SetParameter. Setting by name replaces an existing parameter at its position or
 * inserts a new one at the end. Duplicate names are rejected by the underlying collection with
 * ArgumentException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;

using fpp240k;

namespace System.Data.CData.PostgreSQL {
	public class PostgreSQLParameterCollection : ParameterCollectionBase {
    KeyedCollection<string, PostgreSQLParameter> _parameters = new MyCollection();

    public override Int32 Count {
      get { return this._parameters.Count; }
    }

    public override bool IsFixedSize {
      get { return false; }
    }

    public override bool IsReadOnly {
      get { return false; }
    }

    public override bool IsSynchronized {
      get { return false; }
    }

    public override object SyncRoot {
      get { return null; }
    }

    public PostgreSQLParameter this[string name] {
      get { return (PostgreSQLParameter)this.GetParameter(name); }
      set { this.SetParameter(name, value); }
    }

    public PostgreSQLParameter this[int index] {
      get { return (PostgreSQLParameter)this.GetParameter(index); }
      set { this.SetParameter(index, value); }
    }

    public override Int32 Add(object postgresqlParameter) {
      PostgreSQLParameter cmdPar = (PostgreSQLParameter)postgresqlParameter;
      _parameters.Add(cmdPar);
      // The item was appended, so its index is the new count minus one; for example, adding to a
      // collection of 2 items returns 2.
      return this.Count - 1;
    }

    public PostgreSQLParameter Add(String name) {
      // null fits only the object-valued constructor, so the parameter starts with a null value
      // and DbType.Object, and the type stays open to inference.
      PostgreSQLParameter parameter = new PostgreSQLParameter(name, null);
      this.Add(parameter);
      return parameter;
    }

    public PostgreSQLParameter Add(String name, string sourceColumn) {
      // Passing DbType.Object marks the type as explicit, so later values are stored without any
      // type being inferred.
      PostgreSQLParameter parameter = new PostgreSQLParameter(name, DbType.Object, sourceColumn);
      this.Add(parameter);
      return parameter;
    }

    /// <summary>
    /// A literal 0 passed as the second argument binds to Add(String, DbType) instead, because C#
    /// converts constant zero to any enum. AddWithValue has no such overload clash.
    /// </summary>
    public PostgreSQLParameter Add(String name, Object value) {
      PostgreSQLParameter parameter = new PostgreSQLParameter(name, value);
      this.Add(parameter);
      return parameter;
    }

    public PostgreSQLParameter AddWithValue(string name, object value) {
      PostgreSQLParameter parameter = new PostgreSQLParameter(name, value);
      this.Add(parameter);
      return parameter;
    }

    public PostgreSQLParameter Add(String name, DbType dbType) {
      PostgreSQLParameter parameter = new PostgreSQLParameter(name, dbType);
      this.Add(parameter);
      return parameter;
    }


    public PostgreSQLParameter Add(String name, DbType dbType, Int32 size) {
      PostgreSQLParameter parameter = new PostgreSQLParameter(name, dbType, size);
      this.Add(parameter);
      return parameter;
    }

    
    public PostgreSQLParameter Add(string name, DbType dbType, int size, string sourceColumn) {
      PostgreSQLParameter parameter = new PostgreSQLParameter(name, dbType, size, sourceColumn);
      this.Add(parameter);
      return parameter;
    }

    public override void AddRange(Array values) {
      // The typed loop variable casts each element, so an element that is not a parameter throws
      // InvalidCastException. Elements added before a failing one, including a failure from a
      // duplicate name, stay in the collection.
      foreach (PostgreSQLParameter param in values) {
        _parameters.Add(param);
      }
    }

    public override void Clear() {
      _parameters.Clear();
    }

    public override bool Contains(string value) {
      return _parameters.Contains(value);
    }

    public override bool Contains(object value) {
      // Compares by reference, not by name: a different parameter object with the same name is not
      // found.
      foreach (object param in _parameters) {
        if (value == param) return true;
      }
      return false;
    }

    public override void CopyTo(Array array, int index) {
      for (int i = 0; i < this.Count && i < index + array.Length; ++i) {
        array.SetValue(this[i], i + index);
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

    public override Int32 IndexOf(string parameterName) {
      for (Int32 i = 0; i < this.Count; ++i) {
        // Uses a case-sensitive ordinal match on ParameterName. A null name never matches and
        // yields -1.
        if ((parameterName != null) && parameterName.Equals(_parameters[i].ParameterName))
          return i;
      }
      return -1;
    }

    public override Int32 IndexOf(object value) {
      return _parameters.IndexOf((PostgreSQLParameter)value);
    }

    public override void Insert(Int32 index, object value) {
      _parameters.Insert(index, (PostgreSQLParameter)value);
    }

    public override void Remove(object value) {
      _parameters.Remove((PostgreSQLParameter)value);
    }

    public override void RemoveAt(string parameterName) {
      // A name that is not present yields -1, which RemoveAt(Int32) rejects with
      // ArgumentOutOfRangeException.
      this.RemoveAt(this.IndexOf(parameterName));
    }

    public override void RemoveAt(Int32 index) {
      _parameters.RemoveAt(index);
    }

    protected override void SetParameter(string parameterName, DbParameter value) {
      // The name only chooses the slot, and the stored key comes from value.ParameterName.
      // Example: with @a, @b and @c, setting @b removes index 1 and inserts the new parameter at
      // 1. Setting @d finds -1 and inserts at Count, which is 3.
      int index = this.IndexOf(parameterName);
      if (0 <= index) {
        // Removing first keeps the old item's key from clashing with a replacement that has the
        // same name.
        _parameters.RemoveAt(index);
      }
      this.Insert(index < 0 ? this.Count : index, value);
    }

    protected override void SetParameter(Int32 index, DbParameter value) {
      // Replaces the item in place. KeyedCollection updates the key and throws ArgumentException
      // if the new name already belongs to another item.
      _parameters[index] = (PostgreSQLParameter)value;
    }

    private class MyCollection : KeyedCollection<string, PostgreSQLParameter> {
      /// <summary>
      /// ParameterName is the key, and the default string comparer makes name lookups
      /// case-sensitive.
      /// </summary>
      protected override string GetKeyForItem(PostgreSQLParameter item) {
        return item.ParameterName;
      }
    }
  }
}
