/*
 * Ordered parameter list stored in a KeyedCollection whose key is each parameter's ParameterName.
 * Position-based calls act on the list order, and name-based calls use the key dictionary or a
 * linear scan. The typed Add overloads construct a parameter and then go through Add(object), so
 * every add path ends in the same append. The indexers call GetParameter and SetParameter. Setting
 * by name either swaps a parameter in at its current position or appends it. A second parameter
 * with a name already present makes the underlying collection throw ArgumentException.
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
      // After the append, the new item sits at Count - 1; for an empty collection that is 0.
      return this.Count - 1;
    }

    public PostgreSQLParameter Add(String name) {
      // The null argument can only match the object-valued constructor, so the parameter starts
      // with no value and an inferable DbType.Object.
      PostgreSQLParameter parameter = new PostgreSQLParameter(name, null);
      this.Add(parameter);
      return parameter;
    }

    public PostgreSQLParameter Add(String name, string sourceColumn) {
      // The explicit DbType.Object sets hasDbType, so values assigned later are never used to
      // infer a different type.
      PostgreSQLParameter parameter = new PostgreSQLParameter(name, DbType.Object, sourceColumn);
      this.Add(parameter);
      return parameter;
    }

    /// <summary>
    /// Called with a literal 0, this overload loses to Add(String, DbType), because constant zero
    /// converts to any enum. AddWithValue takes only an object, so it always treats the argument as
    /// the value.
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
      // Each element is cast to PostgreSQLParameter as it is read. A wrong element type or a
      // duplicate name throws partway through and leaves the earlier elements added.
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
      foreach (object param in _parameters) {
        // Reference equality is used, so only the very same parameter instance counts as
        // contained.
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
        // An exact, case-sensitive comparison with each ParameterName in list order; for a null
        // name the loop runs but never matches, so the result is -1.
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
      // IndexOf returns -1 for an unknown name, and removing at -1 throws
      // ArgumentOutOfRangeException.
      this.RemoveAt(this.IndexOf(parameterName));
    }

    public override void RemoveAt(Int32 index) {
      _parameters.RemoveAt(index);
    }

    protected override void SetParameter(string parameterName, DbParameter value) {
      // Example: with @a and @b present, setting @a removes index 0 and inserts the new parameter
      // at 0, so the order is unchanged. Setting @c finds nothing and appends it at index 2. The
      // key stored is value.ParameterName, not the name used for the lookup.
      int index = this.IndexOf(parameterName);
      if (0 <= index) {
        // The old item must leave first; otherwise a replacement with the same name would collide
        // with its key.
        _parameters.RemoveAt(index);
        this.Insert(index, value);
      } else {
        this.Add(value);
      }
    }

    protected override void SetParameter(Int32 index, DbParameter value) {
      // Replaces the item in place. If the new parameter's name differs and is already held by
      // another item, KeyedCollection throws ArgumentException.
      _parameters[index] = (PostgreSQLParameter)value;
    }

    private class MyCollection : KeyedCollection<string, PostgreSQLParameter> {
      /// <summary>
      /// The key is ParameterName, compared by the default case-sensitive string comparer.
      /// </summary>
      protected override string GetKeyForItem(PostgreSQLParameter item) {
        return item.ParameterName;
      }
    }
  }
}
