using System;
using System.Data;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;
using System.Data.CData.ExcelServices;
using System.Collections.ObjectModel;
using DataProviderCore;

namespace System.Data.CData.ExcelServices {
  /// <summary>
  /// Represents a collection of parameters relevant to a <see cref="ExcelServicesCommand" /> as well as their respective mappings to columns in a <see cref="DataSet" />.
  /// </summary>
  public class ExcelServicesParameterCollection : ParameterCollectionBase
	{
	/// <summary>
	/// The keyed collection indexes parameters by name, so two parameters with the same name cannot
	/// be added, and a name lookup needs no scan.
	/// </summary>
	private sealed class MyCollection : KeyedCollection<string, ExcelServicesParameter>
	{
		protected override string GetKeyForItem(ExcelServicesParameter item)
		{
			// The key is read when an item is added, so renaming a parameter after it is in the
			// collection leaves the index on the old name.
			return item.ParameterName;
		}
	}

    /// <summary>
    /// All storage goes through this one collection, so order and name lookup stay in step.
    /// </summary>
    private KeyedCollection<string, ExcelServicesParameter> _parameters = new MyCollection();

    public ExcelServicesParameterCollection()
    {
    }

    public override int Count
    {
      get { return _parameters.Count; }
    }

    public override bool IsFixedSize
    {
      get { return false; }
    }

    public override bool IsReadOnly
    {
      get { return false; }
    }

    public override bool IsSynchronized
    {
      get { return false; }
    }

    public ExcelServicesParameter this[string name]
    {
      get { return (ExcelServicesParameter) GetParameter(name); }
      set { SetParameter(name, value); }
    }

    public ExcelServicesParameter this[int index]
    {
      get { return (ExcelServicesParameter) GetParameter(index); }
      set { SetParameter(index, value); }
    }

    public override object SyncRoot
    {
      // SyncRoot is null while IsSynchronized is false, so callers cannot lock on this collection
      // and must share it across threads by their own means.
      get { return null; }
    }

    /// <summary>
    /// Adds the specified <see cref="ExcelServicesParameter" /> object to the collection.
    /// </summary>
    /// <param name="excelservicesParameter">The <see cref="ExcelServicesParameter" /> to add to the collection.</param>
    /// <returns>A reference to the newly added parameter.</returns>
    public override int Add(object excelservicesParameter)
    {
      // A non-parameter object throws InvalidCastException here, and a repeated name throws
      // ArgumentException from the keyed collection.
      var p = (ExcelServicesParameter) excelservicesParameter;
      _parameters.Add(p);
      // The index returned is the last slot, which is right because the keyed collection always
      // appends.
      return this.Count - 1;
    }

    /// <summary>
    /// Creates a new parameter and adds it to the end of the <see cref="ExcelServicesParameterCollection" />.
    /// </summary>
    /// <param name="name">The name of the parameter to add.</param>
    /// <returns>A reference to the newly added parameter.</returns>
    public ExcelServicesParameter Add(string name)
    {
      // The value is null, so the type stays Object until a value is set.
      var parameter = new ExcelServicesParameter(name, null);
      Add(parameter);
      return parameter;
    }

    /// <summary>
    /// Creates a new parameter and adds it to the end of the <see cref="ExcelServicesParameterCollection" />.
    /// </summary>
    /// <param name="name">The name of the parameter to add.</param>
    /// <param name="sourceColumn">The source column for the parameter.</param>
    /// <returns>A reference to the newly added parameter.</returns>
    public ExcelServicesParameter Add(string name, string sourceColumn)
    {
      var parameter = new ExcelServicesParameter(name, DbType.Object, sourceColumn);
      Add(parameter);
      return parameter;
    }

    /// <summary>
    /// Creates a new parameter and adds it to the end of the <see cref="ExcelServicesParameterCollection" />.
    /// </summary>
    /// <param name="name">The name of the parameter to add.</param>
    /// <param name="value">The value associated with the parameter.</param>
    /// <returns>A reference to the newly added parameter.</returns>
    public ExcelServicesParameter Add(string name, object value)
    {
      var parameter = new ExcelServicesParameter(name, value);
      Add(parameter);
      return parameter;
    }

    /// <summary>
    /// Creates a new parameter and adds it to the end of the <see cref="ExcelServicesParameterCollection" />.
    /// </summary>
    /// <param name="name">The name of the parameter to add.</param>
    /// <param name="value">The value associated with the parameter.</param>
    /// <returns>A reference to the newly added parameter.</returns>
    public ExcelServicesParameter AddWithValue(string name, object value)
    {
      var parameter = new ExcelServicesParameter(name, value);
      Add(parameter);
      return parameter;
    }

    /// <summary>
    /// Creates a new parameter and adds it to the end of the <see cref="ExcelServicesParameterCollection" />.
    /// </summary>
    /// <param name="name">The name of the parameter to add.</param>
    /// <param name="dbType">The type to assign to the parameter.</param>
    /// <returns>A reference to the newly added parameter.</returns>
    public ExcelServicesParameter Add(string name, DbType dbType)
    {
      var parameter = new ExcelServicesParameter(name, dbType);
      Add(parameter);
      return parameter;
    }

    /// <summary>
    /// Creates a new parameter and adds it to the end of the <see cref="ExcelServicesParameterCollection" />.
    /// </summary>
    /// <param name="name">The name of the parameter to add.</param>
    /// <param name="dbType">The type to assign to the parameter.</param>
    /// <param name="size">The length of the parameter.</param>
    /// <returns>A reference to the newly added parameter.</returns>
    public ExcelServicesParameter Add(string name, DbType dbType, int size)
    {
      var parameter = new ExcelServicesParameter(name, dbType, size);
      Add(parameter);
      return parameter;
    }

    /// <summary>
    /// Creates a new parameter and adds it to the end of the <see cref="ExcelServicesParameterCollection" />.
    /// </summary>
    /// <param name="name">The name of the parameter to add.</param>
    /// <param name="dbType">The type to assign to the parameter.</param>
    /// <param name="size">The length of the parameter.</param>
    /// <param name="sourceColumn">The source column for the parameter.</param>
    /// <returns>A reference to the newly added parameter.</returns>
    public ExcelServicesParameter Add(string name, DbType dbType, int size, string sourceColumn)
    {
      var parameter = new ExcelServicesParameter(name, dbType, size, sourceColumn);
      Add(parameter);
      return parameter;
    }

    /// <summary>
    /// Copies an array of <see cref="ExcelServicesParameter" /> objects to the end of the collection.
    /// </summary>
    /// <param name="values">An array of values of type <see cref="ExcelServicesParameter" />.</param>
    public override void AddRange(Array values)
    {
      // Items are added one by one, so a bad or repeated entry part way through leaves the items
      // before it in the collection.
      foreach (ExcelServicesParameter p in values)
      {
        _parameters.Add(p);
      }
    }

    public override void Clear()
    {
      _parameters.Clear();
    }

    /// <summary>
    /// Checks to see if a <see cref="ExcelServicesParameter" /> with the specified name exists in the collection.
    /// </summary>
    /// <param name="value">The name of the ExcelServicesParameter to check for.</param>
    /// <returns><b>True</b> if the collection contains the parameter and <b>false</b> if it does not.</returns>
    public override bool Contains(string value)
    {
      // The lookup is by name through the key index; a null name throws ArgumentNullException from
      // the keyed collection.
      return _parameters.Contains(value);
    }

    /// <summary>
    /// Determines whether the specified value is in the collection.
    /// </summary>
    /// <param name="value">The value to look for in the collection.</param>
    /// <returns><b>True</b> if the collection contains the parameter and <b>false</b> if it does not.</returns>
    public override bool Contains(object value)
    {
      foreach (var v in _parameters)
      {
        // This test compares references, so an equal but distinct parameter object is not found.
        if (value == v)
        {
          return true;
        }
      }
      return false;
    }

    public override void CopyTo(Array array, int index)
    {
      // Items are written from the given start index onward. For example, with five items and
      // index 2 they go to array slots 2 to 6, and the array must be long enough for that.
      for (int i = 0; i < Count && i < (index + array.Length); ++i)
      {
        array.SetValue(this[i], i + index);
      }
    }

    /// <summary>
    /// Gets an enumerator that can iterate through the collection.
    /// </summary>
    /// <returns>An enumerator that iterates through the collection.</returns>
    public override System.Collections.IEnumerator GetEnumerator()
    {
      return _parameters.GetEnumerator();
    }

    /// <summary>
    /// Returns the <see cref="ExcelServicesParameter" /> object with the specified name.
    /// </summary>
    /// <param name="parameterName">The name of the ExcelServicesParameter in the collection.</param>
    /// <returns>The <see cref="ExcelServicesParameter" /> object with the specified name.</returns>
    protected override DbParameter GetParameter(string parameterName)
    {
      // An unknown name throws KeyNotFoundException rather than returning null.
      return _parameters[parameterName];
    }

    /// <summary>
    /// Returns the specified <see cref="ExcelServicesParameter" /> object.
    /// </summary>
    /// <param name="index">The zero-based index of the ExcelServicesParameter.</param>
    /// <returns>The specified <see cref="ExcelServicesParameter" /> object.</returns>
    protected override DbParameter GetParameter(int index)
    {
      return _parameters[index];
    }

    /// <summary>
    /// Returns the zero-based index of the specified <see cref="ExcelServicesParameter" /> object.
    /// </summary>
    /// <param name="parameterName">The name of the ExcelServicesParameter in the collection.</param>
    /// <returns>The index of the <see cref="ExcelServicesParameter" /> object with the specified name.</returns>
    public override int IndexOf(string parameterName)
    {
      for (int i = 0; i < Count; ++i)
      {
        // The name match is exact and case-sensitive, and a null name always gives -1.
        if (parameterName != null && parameterName.Equals(this._parameters[i].ParameterName))
        {
          return i;
        }
      }
      return -1;
    }

    /// <summary>
    /// Returns the index of the specified <see cref="ExcelServicesParameter" /> object.
    /// </summary>
    /// <param name="value">The <see cref="ExcelServicesParameter" /> object in the collection.</param>
    /// <returns>The index of the specified <see cref="ExcelServicesParameter" /> object.</returns>
    public override int IndexOf(object value)
    {
      return _parameters.IndexOf((ExcelServicesParameter) value);
    }

    /// <summary>
    /// Inserts a <see cref="ExcelServicesParameter" /> object into the collection at the specified index.
    /// </summary>
    /// <param name="index">The zero-based index where the parameter is to be inserted within the collection.</param>
    /// <param name="value">The <see cref="ExcelServicesParameter" /> object to be inserted into the collection.</param>
    public override void Insert(int index, object value)
    {
      _parameters.Insert(index, (ExcelServicesParameter) value);
    }

    /// <summary>
    /// Removes the specified <see cref="ExcelServicesParameter" /> object from the collection.
    /// </summary>
    /// <param name="value">The <see cref="ExcelServicesParameter" /> object to remove from the collection.</param>
    public override void Remove(object value)
    {
      _parameters.Remove((ExcelServicesParameter) value);
    }

    /// <summary>
    /// Removes the specified <see cref="ExcelServicesParameter" /> object from the collection.
    /// </summary>
    /// <param name="parameterName">The name of the ExcelServicesParameter object to remove.</param>
    public override void RemoveAt(string parameterName)
    {
      // An unknown name gives index -1, so this throws ArgumentOutOfRangeException rather than
      // doing nothing.
      this.RemoveAt(this.IndexOf(parameterName));
    }

    /// <summary>
    /// Removes the specified <see cref="ExcelServicesParameter" /> object from the collection.
    /// </summary>
    /// <param name="index">The zero-based index of the parameter to remove.</param>
    public override void RemoveAt(int index)
    {
      _parameters.RemoveAt(index);
    }

    /// <summary>
    /// Sets the specified <see cref="ExcelServicesParameter" /> object to the collection.
    /// </summary>
    /// <param name="parameterName">The name of the parameter.</param>
    /// <param name="value">The <see cref="ExcelServicesParameter" /> object to set. </param>
    protected override void SetParameter(string parameterName, DbParameter value)
    {
      // When the name is not present the index is -1 and the parameter is added at the end.
      int index = IndexOf(parameterName);
      if (index >= 0)
      {
        _parameters.RemoveAt(index);
      }
      // The new parameter goes back at the old position, so order is kept, and it is keyed by its
      // own name, which may differ from parameterName.
      Insert(index < 0 ? Count : index, value);
    }

    /// <summary>
    /// Sets the <see cref="ExcelServicesParameter" /> object at the specified index.
    /// </summary>
    /// <param name="index">The zero-based index of the parameter to set.</param>
    /// <param name="value">The <see cref="ExcelServicesParameter" /> object to set.</param>
    protected override void SetParameter(int index, DbParameter value)
    {
      // Replacing by index also moves the key entry to the new parameter's name; a new name that
      // clashes with another entry throws.
      _parameters[index] = (ExcelServicesParameter) value;
    }
  }
}
