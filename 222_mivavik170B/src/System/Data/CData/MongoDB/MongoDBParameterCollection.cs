using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using mivavik170B;

namespace System.Data.CData.MongoDB{
	public class MongoDBParameterCollection : LY
	{
        /// <summary>
        /// Keyed by ParameterName, so two parameters with the same name cannot both be added; the
        /// second Add throws.
        /// </summary>
        private KeyedCollection<string, MongoDBParameter> _parameters = new MyCollection();
    	#region Methods
    	/// <summary>
    	/// The key is read when an item is added. Renaming a parameter after adding it leaves the
    	/// old key in the lookup.
    	/// </summary>
    	private sealed class MyCollection : KeyedCollection<string, MongoDBParameter> {
    		protected override string GetKeyForItem(MongoDBParameter item) {
    			string s = item.ParameterName;
    			return s;
    		}
    	}

		/// <summary>
		/// Adds an array of items with the specified values to the <see cref="MongoDBParameterCollection"/>.
		/// </summary>
		/// <param name="values">An <see cref="Array"/> of objects to add to the collection.</param>
		public override void AddRange(Array values)
		{
		    // Every element must be a MongoDBParameter, or the cast throws. Items added before a
		    // failing element stay in the collection.
		    foreach (MongoDBParameter param in values)
 			{
 				this._parameters.Add(param);
 			}	
		}

		/// <summary>
		/// Removes all the <see cref="MongoDBParameter"/> objects from the collection.
		/// </summary>
		public override void Clear()
		{
		    _parameters.Clear();
		}

		/// <summary>
		/// Gets a value indicating whether a <see cref="MongoDBParameter"/> with the specified name is in the collection.
		/// </summary>
		/// <param name="value">The name of the <see cref="MongoDBParameter"/> to look for.</param>
		/// <returns><see langword="true"/> if the collection contains the parameter; otherwise <see langword="false"/>.</returns>
		public override bool Contains(string value)
		{
			return _parameters.Contains(value);
		}

		/// <summary>
		/// Gets a value indicating whether the specified <see cref="MongoDBParameter"/> object is in the collection.
		/// </summary>
		/// <param name="value">The <see cref="MongoDBParameter"/> to look for.</param>
		/// <returns><see langword="true"/> if the collection contains the parameter; otherwise <see langword="false"/>.</returns>
		public override bool Contains(object value)
		{
		    // Compares by reference, so an equal but distinct parameter object is not found.
		    foreach (var element in _parameters)
		    {
		        if (value == element)
		            return true;
		    }
		    return false;
		}

		/// <summary>
		/// Copies the <see cref="MongoDBParameter"/> objects to the specified array, starting at the specified index.
		/// </summary>
		/// <param name="array">The array to copy into.</param>
		/// <param name="index">The index in the array at which copying begins.</param>
		public override void CopyTo(Array array, int index)
		{
		    // Copies at most Count items. The bound index + array.Length does not stop writes past
		    // the end of the array, so SetValue throws there.
		    for (int i = 0; (i < this.Count) && (i < (index + array.Length)); i++)
		    {
		        array.SetValue(this[i], i + index);
		    }
		}

		/// <summary>
		/// Returns an enumerator that iterates through the <see cref="MongoDBParameterCollection"/>.
		/// </summary>
		/// <returns>An <see cref="IEnumerator"/>.</returns>
		public override IEnumerator GetEnumerator()
		{
			return  _parameters.GetEnumerator();
		}

		/// <summary>
		/// Returns the specified <see cref="DbParameter"/> from the collection.
		/// </summary>
		/// <param name="parameterName">The name of the <see cref="DbParameter"/> to retrieve.</param>
		/// <returns>The <see cref="DbParameter"/> from the collection.</returns>
		protected override DbParameter GetParameter(string parameterName)
		{
		    // Throws KeyNotFoundException for an unknown name rather than returning null.
		    return _parameters[parameterName];
		}

		/// <summary>
		/// Returns the specified <see cref="DbParameter"/> from the collection.
		/// </summary>
		/// <param name="index">The index of the DbParameter to be returned.</param>
		/// <returns>The <see cref="DbParameter"/> from the collection.</returns>
		protected override DbParameter GetParameter(int index)
		{
			return _parameters[index];
		}

		/// <summary>
		/// Returns the index of the <see cref="MongoDBParameter"/> with the specified name.
		/// </summary>
		/// <param name="parameterName">The name of the <see cref="MongoDBParameter"/> to look for.</param>
		/// <returns>The index of the <see cref="MongoDBParameter"/>, or -1 if it is not in the collection.</returns>
		public override int IndexOf(string parameterName)
		{
		    // Ordinal, case-sensitive match, unlike the keyed lookup, which uses the default
		    // string comparer.
		    for (int i = 0; i < this.Count; i++)
			{
			    if (_parameters[i].ParameterName == parameterName)	return i;
			}
			return -1;
		}

		/// <summary>
		/// Returns the index of the specified <see cref="MongoDBParameter"/> object.
		/// </summary>
		/// <param name="value">The <see cref="MongoDBParameter"/> to retrieve the index for.</param>
		/// <returns>The index of the specified <see cref="MongoDBParameter"/> object.</returns>
		public override int IndexOf(object value)
		{
			return _parameters.IndexOf((MongoDBParameter)value);
		}

		/// <summary>
		///  Inserts the specified <see cref="MongoDBParameter"/> object into the collection at the specified index.
		/// </summary>
		/// <param name="index">The index where the <see cref="MongoDBParameter"/> is to be inserted within the collection.</param>
		/// <param name="value">The <see cref="MongoDBParameter"/> to be inserted into the collection.</param>
		public override void Insert(int index, object value)
		{
			_parameters.Insert(index, (MongoDBParameter)value);
		}

		/// <summary>
		/// Removes the specified <see cref="MongoDBParameter"/> object from the collection.
		/// </summary>
		/// <param name="value">The <see cref="MongoDBParameter"/> to remove from the collection.</param>
		public override void Remove(object value)
		{
			_parameters.Remove((MongoDBParameter)value);
		}

		/// <summary>
		/// Removes the <see cref="MongoDBParameter"/> from the collection at the specified name.
		/// </summary>
		/// <param name="parameterName">The <see cref="MongoDBParameter"/> to remove from the collection.</param>
		public override void RemoveAt(string parameterName)
		{
		    // An unknown name gives -1 here, and RemoveAt then throws ArgumentOutOfRangeException.
		    _parameters.RemoveAt(IndexOf(parameterName));
		}

		/// <summary>
		/// Removes the <see cref="MongoDBParameter"/> from the collection at the specified index.
		/// </summary>
		/// <param name="index">The index of the <see cref="MongoDBParameter"/> to remove from the collection.</param>
		public override void RemoveAt(int index)
		{
		    _parameters.RemoveAt(index);
		}

		/// <summary>
		/// Sets the specified <see cref="DbParameter"/> object to the specified <see cref="string"/> value.
		/// </summary>
		/// <param name="parameterName">The name of the parameter to set.</param>
		/// <param name="value">The value to set the parameter to.</param>
		protected override void SetParameter(string parameterName, DbParameter value)
		{
		    // Replacing by name keeps the old position. With no match, the parameter is added at the
		    // end.
		    int index = IndexOf(parameterName);
			if (index >= 0)
		    {
                _parameters.RemoveAt(index);
		    }
			Insert(index < 0 ? Count : index, value);
		}

		/// <summary>
		/// Sets the specified <see cref="DbParameter"/> object to the specified value, using the specified index.
		/// </summary>
		/// <param name="index">The index of the parameter to set.</param>
		/// <param name="value">The value to set the parameter to.</param>
		protected override void SetParameter(int index, DbParameter value)
		{
			// Replacing through the keyed collection re-keys the slot, so the new parameter's name
			// must not clash with another entry.
			_parameters[index] = (MongoDBParameter) value;
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets the number of parameters.
		/// </summary>
		public override int Count
		{
			get { return this._parameters.Count; }
		}

		/// <summary>
		/// Gets a value indicating whether the <see cref="MongoDBParameterCollection"/> has a fixed size.
		/// </summary>
		/// <value><see langword="false"/></value>
		public override bool IsFixedSize
		{
			get { return false; }
		}

		/// <summary>
		/// Gets a value indicating whether the <see cref="MongoDBParameterCollection"/> is read-only.
		/// </summary>
		/// <value><see langword="false"/></value>
		public override bool IsReadOnly
		{
			get { return false; }
		}

		/// <summary>
		/// Gets a value indicating whether the <see cref="MongoDBParameterCollection"/> is synchronized.
		/// </summary>
		/// <value><see langword="false"/></value>
		public override bool IsSynchronized
		{
			get { return false; }
		}

		/// <summary>
		/// Gets an object that can be used to synchronize access to the <see cref="MongoDBParameterCollection"/>.
		/// </summary>
		/// <value>Always <see langword="null"/>.</value>
		public override object SyncRoot
		{
			// Null means callers cannot lock on this object to synchronize access.
			get { return null; }
		}

		/// <summary>
		///	Gets or sets the <see cref="MongoDBParameter"/> at the specified index.
		/// </summary>
		/// <param name="index">The zero-based index of the <see cref="MongoDBParameter"/>.</param>
		new public MongoDBParameter this[int index]
		{
			get { return (MongoDBParameter) GetParameter(index); }
			set
			{
                SetParameter(index, value);
			}
		}

		/// <summary>
		/// Gets or sets the <see cref="MongoDBParameter"/> with the specified name.
		/// </summary>
		/// <param name="name">The name of the <see cref="MongoDBParameter"/> to retrieve.</param>
		/// <value>The <see cref="MongoDBParameter"/> with the specified name.</value>
		new public MongoDBParameter this[string name]
		{
			get { return (MongoDBParameter) GetParameter(name); }
			set { SetParameter(name, value); }
		}

		#endregion

		#region Add

		/// <summary>
		/// Adds an object to the end of the <see cref="MongoDBParameterCollection"/>.
		/// </summary>
		/// <param name="mongodbParameter">A <see cref="MongoDBParameter"/> to add to the collection.</param>
		/// <returns>The index of the added <see cref="MongoDBParameter"/> object.</returns>
        public override int Add(object mongodbParameter)
		{
			MongoDBParameter parameter = (MongoDBParameter) mongodbParameter;
			this._parameters.Add(parameter);
			// The item was appended, so its index is Count - 1. A duplicate name throws before
			// this line.
			return (this.Count - 1);
		}
		/// <summary>
		/// Adds a new instance of the <see cref="MongoDBParameter"/> class with the parameter name to the end of the <see cref="MongoDBParameterCollection"/>.
		/// </summary>
		/// <param name="name">The name of the parameter to map.</param>
		/// <returns>The new <see cref="MongoDBParameter"/> object.</returns>
		public MongoDBParameter Add(string name) {
			// The value is null, so the type is left to the base class default set by ResetDbType.
			MongoDBParameter parameter = new MongoDBParameter(name, null);
			((DbParameterCollection) this).Add(parameter);
			return parameter;
		}

		/// <summary>
		/// Adds a new instance of the <see cref="MongoDBParameter"/> class with the parameter name and source column to the end of <see cref="MongoDBParameterCollection"/>.
		/// </summary>
		/// <param name="name">The name of the parameter to map.</param>
		/// <param name="sourceColumn">The name of the source column.</param>
		/// <returns>The new <see cref="MongoDBParameter"/> object.</returns>
		public MongoDBParameter Add(string name, string sourceColumn) {
			MongoDBParameter parameter = new MongoDBParameter(name, DbType.Object, sourceColumn);
			((DbParameterCollection) this).Add(parameter);
			return parameter;
		}

		/// <summary>
		/// Adds a new instance of the <see cref="MongoDBParameter"/> class with the parameter name and value to the end of <see cref="MongoDBParameterCollection"/>.
		/// </summary>
		/// <param name="name">The name of the parameter to map.</param>
		/// <param name="value">The value of the parameter.</param>
		/// <returns>The new <see cref="MongoDBParameter"/> object.</returns>
		public MongoDBParameter Add(string name, object value) {
			MongoDBParameter parameter = new MongoDBParameter(name, value);
			((DbParameterCollection) this).Add(parameter);
			return parameter;
		}

		/// <summary>
		/// Adds a new instance of the <see cref="MongoDBParameter"/> class with the parameter name and value to the end of <see cref="MongoDBParameterCollection"/>.
		/// </summary>
		/// <param name="name">The name of the parameter to map.</param>
		/// <param name="value">The value of the parameter.</param>
		/// <returns>The new <see cref="MongoDBParameter"/> object.</returns>
		public MongoDBParameter AddWithValue(string name, object value) {
			// Same as Add(name, value); kept for the common ADO.NET call name.
			MongoDBParameter parameter = new MongoDBParameter(name, value);
			((DbParameterCollection) this).Add(parameter);
			return parameter;
		}

		/// <summary>
		/// Adds a new instance of the <see cref="MongoDBParameter"/> class with the parameter name and type to the end of <see cref="MongoDBParameterCollection"/>.
		/// </summary>
		/// <param name="name">The name of the parameter to map.</param>
		/// <param name="dbType">The <see cref="DbType"/> of the parameter.</param>
		/// <returns>The new <see cref="MongoDBParameter"/> object.</returns>
		public MongoDBParameter Add(string name, DbType dbType) {
			MongoDBParameter parameter = new MongoDBParameter(name, dbType);
			((DbParameterCollection) this).Add(parameter);
			return parameter;
		}

		/// <summary>
		/// Adds a new instance of the <see cref="MongoDBParameter"/> class with the parameter name, type, and size to the end of <see cref="MongoDBParameterCollection"/>.
		/// </summary>
		/// <param name="name">The name of the parameter to map.</param>
		/// <param name="dbType">The <see cref="DbType"/> of the parameter.</param>
		/// <param name="size">The length of the parameter.</param>
		/// <returns>The new <see cref="MongoDBParameter"/> object.</returns>
		public MongoDBParameter Add(string name, DbType dbType, int size) {
			MongoDBParameter parameter = new MongoDBParameter(name, dbType, size);
			((DbParameterCollection) this).Add(parameter);
			return parameter;
		}

		/// <summary>
		/// Adds a new instance of the <see cref="MongoDBParameter"/> class with the parameter name, type, size, and source column name to the end of <see cref="MongoDBParameterCollection"/>.
		/// </summary>
		/// <param name="name">The name of the parameter to map.</param>
		/// <param name="dbType">The <see cref="DbType"/> of the parameter.</param>
		/// <param name="size">The length of the parameter.</param>
		/// <param name="sourceColumn">The name of the source column.</param>
		/// <returns>The new <see cref="MongoDBParameter"/> object.</returns>
		public MongoDBParameter Add(string name, DbType dbType, int size, string sourceColumn) {
			MongoDBParameter parameter = new MongoDBParameter(name, dbType, size, sourceColumn);
			((DbParameterCollection) this).Add(parameter);
			return parameter;
		}

		#endregion
	}
}
