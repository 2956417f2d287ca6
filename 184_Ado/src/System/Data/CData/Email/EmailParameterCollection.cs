/*
 * Keeps EmailParameter objects in a KeyedCollection keyed by ParameterName, giving access both by
 * position and by name. Every Add overload builds a parameter and routes it through Add(object),
 * which appends it and returns its index. Lookups by name use two paths. Contains(string) and the
 * name indexer use the collection's key lookup, while IndexOf(string), RemoveAt(string) and
 * SetParameter(string) scan the current names in order. Both paths compare names case-sensitively.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Ado.Email;

namespace System.Data.CData.Email {
  public class EmailParameterCollection : ParameterCollectionBase {
    /// <summary>
    /// Each key is taken from ParameterName when the item is added. Renaming a parameter afterwards
    /// does not change the key lookup, although IndexOf(string) sees the new name.
    /// </summary>
    private System.Collections.ObjectModel.KeyedCollection<String, EmailParameter> _parameters = new MyCollection();

    #region IDataParameterCollection

    public override bool IsFixedSize {
      get { return false; }
    }

    public override bool IsReadOnly {
      get { return false; }
    }
    #endregion

    #region IList

    public override int Count {
      get { return _parameters.Count; }
    }

    public override bool IsSynchronized {
      get { return false; }
    }

    public override object SyncRoot {
      get { return null; }
    }

    public EmailParameter this[string name] {
      get { return (EmailParameter)GetParameter(name); }
      set { SetParameter(name, value); }
    }

    public EmailParameter this[int index] {
      get { return (EmailParameter)GetParameter(index); }
      set { SetParameter(index, value); }
    }
    /// <summary>
    /// A non-EmailParameter argument throws InvalidCastException, and a name already present throws
    /// ArgumentException from the keyed collection. The return value is the new last index: with
    /// two items already present, it returns 2.
    /// </summary>
    public override int Add(object emailParameter) {
      EmailParameter value = (EmailParameter)emailParameter;
      _parameters.Add(value);
      return Count - 1;
    }

    public EmailParameter Add(string name) {
      // A null value selects the (string, object) constructor, so the type is inferred as Object
      // and stays non-explicit.
      EmailParameter value = new EmailParameter(name, null);
      Add((object)value);
      return value;
    }

    public EmailParameter Add(string name, string sourceColumn) {
      // DbType.Object is marked explicit here, so later values assigned to this parameter do not
      // have their type inferred.
      EmailParameter value = new EmailParameter(name, DbType.Object, sourceColumn);
      Add((object)value);
      return value;
    }

    public EmailParameter Add(string name, object value) {
      EmailParameter result = new EmailParameter(name, value);
      Add((object)result);
      return result;
    }

    /// <summary>
    /// Behaves the same as Add(string, object).
    /// </summary>
    public EmailParameter AddWithValue(string name, object value) {
      EmailParameter result = new EmailParameter(name, value);
      Add((object)result);
      return result;
    }

    public EmailParameter Add(string name, DbType dbType) {
      EmailParameter value = new EmailParameter(name, dbType);
      Add((object)value);
      return value;
    }

    public EmailParameter Add(string name, DbType dbType, int size) {
      EmailParameter value = new EmailParameter(name, dbType, size);
      Add((object)value);
      return value;
    }

    public EmailParameter Add(string name, DbType dbType, int size, string sourceColumn) {
      EmailParameter value = new EmailParameter(name, dbType, size, sourceColumn);
      Add((object)value);
      return value;
    }

    /// <summary>
    /// Items go straight into the keyed collection. If an element fails the cast or duplicates a
    /// name, the items before it remain added.
    /// </summary>
    public override void AddRange(Array values) {
      foreach (EmailParameter value in values) {
        _parameters.Add(value);
      }
    }

    public override void Clear() {
      _parameters.Clear();
    }

    /// <summary>
    /// Uses the keyed lookup, so the comparison is exact and case-sensitive.
    /// </summary>
    public override bool Contains(string value) {
      return _parameters.Contains(value);
    }

    /// <summary>
    /// Matches by reference only. A different parameter with the same name and value is not found.
    /// </summary>
    public override bool Contains(object value) {
      foreach(EmailParameter item in _parameters) {
        if (value == item)
          return true;
      }
      return false;
    }

    /// <summary>
    /// Item i is written to array position index + i.
    /// </summary>
    public override void CopyTo(Array array, int index) {
      for (int i = 0; (i < Count) && (i < (index + array.Length)); ++i) {
        array.SetValue(this[i], (i + index));
      }
    }

    public override IEnumerator GetEnumerator() {
      return _parameters.GetEnumerator();
    }

    /// <summary>
    /// Throws KeyNotFoundException when no parameter has that key.
    /// </summary>
    protected override System.Data.Common.DbParameter GetParameter(string parameterName) {
      return _parameters[parameterName];
    }
    protected override System.Data.Common.DbParameter GetParameter(int index) {
      return _parameters[index];
    }

    /// <summary>
    /// A linear scan that returns the first exact, case-sensitive match. A null name, or no match,
    /// gives -1.
    /// </summary>
    public override int IndexOf(string parameterName) {
      for (int i = 0; i < Count; ++i) {
        if ((parameterName != null) && parameterName.Equals(_parameters[i].ParameterName))
          return i;
      }
      return -1;
    }
    public override int IndexOf(object value) {
      return _parameters.IndexOf((EmailParameter)value);
    }
    public override void Insert(int index, object value) {
      _parameters.Insert(index, (EmailParameter)value);
    }

    public override void Remove(object value) {
      _parameters.Remove((EmailParameter)value);
    }

    public override void RemoveAt(string parameterName) {
      // An unknown name gives index -1, which makes RemoveAt throw ArgumentOutOfRangeException.
      _parameters.RemoveAt(IndexOf(parameterName));
    }

    public override void RemoveAt(int index) {
      _parameters.RemoveAt(index);
    }

    protected override void SetParameter(string parameterName, System.Data.Common.DbParameter value) {
      int index = IndexOf(parameterName);
      // When the name exists, the new parameter takes the old one's place. When it does not, it is
      // added at the end.
      if (0 <= index) {
        _parameters.RemoveAt(index);
      }
      Insert(index < 0 ? Count : index, value);
    }

    protected override void SetParameter(int index, System.Data.Common.DbParameter value) {
      // Replaces the item at that position, and the keyed collection re-keys it. A name used by
      // another item throws ArgumentException.
      _parameters[index] = (EmailParameter)value;
    }
    #endregion

    /// <summary>
    /// Supplies ParameterName as the lookup key for each stored parameter.
    /// </summary>
    private sealed class MyCollection : System.Collections.ObjectModel.KeyedCollection<string, EmailParameter> {
      protected override string GetKeyForItem(EmailParameter item) {
        return item.ParameterName;
      }
    }
  }
}
