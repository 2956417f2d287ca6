using System.Data.Common;
using System;
using QueryRewriting;
using System.Collections.ObjectModel;
using System.Collections;
using System.Collections.Generic;

namespace System.Data.CData.ServiceNow {

  /// <summary>
  /// Represents a collection of parameters relevant to a ServiceNowCommand as well as their respective mappings to columns in a DataSet.
  /// </summary>
  public class ServiceNowParameterCollection : ParameterCollectionBase {

    /// <summary>
    /// Keys each parameter by its ParameterName. Adding a second parameter with the same name
    /// throws ArgumentException, and a null name throws as well.
    /// </summary>
    private sealed class MyCollection : KeyedCollection<string, ServiceNowParameter> {
      protected override string GetKeyForItem(ServiceNowParameter item) {
        return item.ParameterName;
      }
    }
    /// <summary>
    /// Keeps one ordered list plus a name lookup, so parameters can be reached by index or by name.
    /// </summary>
    private KeyedCollection<string, ServiceNowParameter> _parameters = new MyCollection();

    /// <summary>
    /// The number of ServiceNowParameter objects in the ServiceNowParameterCollection. 
    /// </summary>
    public override int Count {
      get { return _parameters.Count; }
    }

    /// <summary>
    /// Unsupported. 
    /// </summary>
    public override bool IsFixedSize {
      get { return false; }
    }

    /// <summary>
    /// Unsupported. 
    /// </summary>
    public override bool IsReadOnly {
      get { return false; }
    }

    /// <summary>
    /// Unsupported. 
    /// </summary>
    public override bool IsSynchronized {
      get { return false; }
    }

    /// <summary>
    /// Unsupported. 
    /// </summary>
    public override object SyncRoot {
      // Returns null, so callers cannot lock on this collection through SyncRoot.
      get { return null; }
    }

    /// <summary>
    /// Gets or sets the ServiceNowParameter with a specified attribute. 
    /// </summary>
    public ServiceNowParameter this[string name] {
      get { return (ServiceNowParameter)GetParameter(name); }
      set { SetParameter(name, value); }
    }

    /// <summary>
    /// Gets or sets the ServiceNowParameter at the specified index. 
    /// </summary>
    public ServiceNowParameter this[int index] {
      get { return (ServiceNowParameter)GetParameter(index); }
      set { SetParameter(index, value); }
    }

    /// <summary>
    /// Adds a ServiceNowParameter to the ServiceNowParameterCollection.
    /// </summary>
    public override int Add(object servicenowParameter) {
      ServiceNowParameter parameter = (ServiceNowParameter)servicenowParameter;
      _parameters.Add(parameter);
      // The new item is appended at the end, so its index is always Count-1.
      return Count-1;
    }

    /// <summary>
    /// Adds a ServiceNowParameter to the ServiceNowParameterCollection.
    /// </summary>
    public ServiceNowParameter Add(string name) {
      // Creates a parameter with a null value, so the DbType stays Object until a value or a type
      // is set.
      ServiceNowParameter parameter = new ServiceNowParameter(name, null);
      Add(parameter);
      return parameter;
    }

    /// <summary>
    /// Adds a ServiceNowParameter to the ServiceNowParameterCollection.
    /// </summary>
    public ServiceNowParameter Add(string name, string sourceColumn) {
      // DbType.Object is given explicitly here, so later values do not change the type.
      ServiceNowParameter parameter = new ServiceNowParameter(name, DbType.Object, sourceColumn);
      Add(parameter);
      return parameter;
    }

    /// <summary>
    /// Adds a ServiceNowParameter to the ServiceNowParameterCollection.
    /// </summary>
    public ServiceNowParameter Add(string name, object value) {
      ServiceNowParameter parameter = new ServiceNowParameter(name, value);
      Add(parameter);
      return parameter;
    }

    /// <summary>
    /// Adds a ServiceNowParameter to the ServiceNowParameterCollection with the parameter name and the value.
    /// </summary>
    public ServiceNowParameter AddWithValue(string name, object value) {
      ServiceNowParameter parameter = new ServiceNowParameter(name, value);
      Add(parameter);
      return parameter;
    }

    /// <summary>
    /// Adds a ServiceNowParameter to the ServiceNowParameterCollection with the parameter name and the data type.
    /// </summary>
    public ServiceNowParameter Add(string name, DbType dbType) {
      ServiceNowParameter parameter = new ServiceNowParameter(name, dbType);
      Add(parameter);
      return parameter;
    }

    /// <summary>
    /// Adds a ServiceNowParameter to the ServiceNowParameterCollection with the parameter name, the DbType, and the Size.
    /// </summary>
    public ServiceNowParameter Add(string name, DbType dbType, int size) {
      ServiceNowParameter parameter = new ServiceNowParameter(name, dbType, size);
      Add(parameter);
      return parameter;
    }

    /// <summary>
    /// Adds a ServiceNowParameter to the ServiceNowParameterCollection with the parameter name, the DbType, the Size, and the SourceColumn name.
    /// </summary>
    public ServiceNowParameter Add(string name, DbType dbType, int size, string sourceColumn) {
      ServiceNowParameter parameter = new ServiceNowParameter(name, dbType, size, sourceColumn);
      Add(parameter);
      return parameter;
    }

    /// <summary>
    /// Adds an array of ServiceNowParameters to the end of the ServiceNowParameterCollection.
    /// </summary>
    public override void AddRange(Array values) {
      // Each element is cast to ServiceNowParameter. A wrong element type or a duplicate name
      // throws partway through, and the items added before it stay in the collection.
      foreach(ServiceNowParameter parameter in values) {
        _parameters.Add(parameter);
      }
    }

    /// <summary>
    /// Removes all values from the ServiceNowParameterCollection.
    /// </summary>
    public override void Clear() {
      _parameters.Clear();
    }

    /// <summary>
    /// Checks to see if a ServiceNowParameter with the specified name exists in the collection.
    /// </summary>
    public override bool Contains(string value) {
      // Name lookup through the keyed collection is case-sensitive, because its default string
      // comparer is used.
      return _parameters.Contains(value);
    }

    /// <summary>
    /// Checks to see if a ServiceNowParameter exists in the collection.
    /// </summary>
    public override bool Contains(object value) {
      foreach(object parameter in _parameters) {
        // Compares references, so a different object with the same name and value does not count
        // as contained.
        if (value == parameter) {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Copies the elements of the ServiceNowParameterCollection is to an Array, starting at a particular index.
    /// </summary>
    public override void CopyTo(Array array, int index) {
      // The loop stops at whichever limit comes first: the end of the collection or index +
      // array.Length.
      for (int i = 0; i < Count && i < index + array.Length; i++) {
        array.SetValue(this[i], i + index);
      }
    }

    /// <summary>
    /// Returns an enumerator that iterates through the ServiceNowParameterCollection.
    /// </summary>
    public override IEnumerator GetEnumerator() {
      return _parameters.GetEnumerator();
    }

    /// <summary>
    /// Gets the specified ServiceNowParameter from the collection based on the parameter name.
    /// </summary>
    protected override DbParameter GetParameter(string parameterName) {
      return _parameters[parameterName];
    }

    /// <summary>
    /// Gets the specified ServiceNowParameter from the collection based on the the index of the ServiceNowParameter within the collection.
    /// </summary>
    protected override DbParameter GetParameter(int index) {
      return _parameters[index];
    }

    /// <summary>
    /// Gets the index of a ServiceNowParameter within the collection, based on the name of the ServiceNowParameter.
    /// </summary>
    public override int IndexOf(string parameterName) {
      for (int i = 0; i < Count; i++) {
        // Matches names with exact, case-sensitive Equals. A null name always returns -1.
        if (parameterName != null && parameterName.Equals(_parameters[i].ParameterName)) {
          return i;
        }
      }
      return -1;
    }

    /// <summary>
    /// Gets the index of a ServiceNowParameter within the ServiceNowParameterCollection.
    /// </summary>
    public override int IndexOf(object value) {
      return _parameters.IndexOf((ServiceNowParameter) value);
    }

    /// <summary>
    /// Inserts a ServiceNowParameter into the ServiceNowParameterCollection at the specified index.
    /// </summary>
    public override void Insert(int index, object value) {
      _parameters.Insert(index, (ServiceNowParameter) value);
    }

    /// <summary>
    /// Removes the the ServiceNowParameter from the ServiceNowParameterCollection.
    /// </summary>
    public override void Remove(object value) {
      _parameters.Remove((ServiceNowParameter) value);
    }

    /// <summary>
    /// Removes the the ServiceNowParameter from the ServiceNowParameterCollection with the specified name.
    /// </summary>
    public override void RemoveAt(string parameterName) {
      // If the name is missing, IndexOf returns -1 and RemoveAt(-1) throws
      // ArgumentOutOfRangeException.
      _parameters.RemoveAt(IndexOf(parameterName));
    }

    /// <summary>
    /// Removes the the ServiceNowParameter from the ServiceNowParameterCollection at the specified index.
    /// </summary>
    public override void RemoveAt(int index) {
      _parameters.RemoveAt(index);
    }

    /// <summary>
    /// Sets a particular ServiceNowParameter with the specified name.
    /// </summary>
    protected override void SetParameter(string parameterName, DbParameter value) {
      // The old parameter is removed first so that reinserting a parameter under the same name
      // does not hit the duplicate-key check.
      int index = IndexOf(parameterName);
      if (index >= 0) {
        _parameters.RemoveAt(index);
      }
      // When the name is missing, index is -1 and the parameter is added at the end.
      Insert(index < 0 ? Count : index, value);
    }

    /// <summary>
    /// Sets the ServiceNowParameter at the specified index. 
    /// </summary>
    protected override void SetParameter(int index, DbParameter value) {
      // Replacing an item updates its key in the dictionary; a new name that clashes with another
      // item throws.
      _parameters[index] = (ServiceNowParameter)value;
    }
  }
}
