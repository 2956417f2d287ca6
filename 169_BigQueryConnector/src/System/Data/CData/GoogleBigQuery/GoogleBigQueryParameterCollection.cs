using System;
using System.Data.Common;
using System.Collections;
using System.Collections.ObjectModel;
using BigQueryConnector;

namespace System.Data.CData.GoogleBigQuery
{
    /// <summary>
    /// Represents a collection of parameters relevant to a <see cref="GoogleBigQueryCommand"/> as well as their
    /// respective mappings to columns in a <see cref="DataSet"/>.
    /// </summary>
    public class GoogleBigQueryParameterCollection : BigQueryConnector.ProviderParameterCollection
    {
    	/// <summary>
        /// Gets the GoogleBigQueryParameter with the specified name
        /// </summary>
    	public GoogleBigQueryParameter this[string name]
		{
			// The KeyedCollection indexer throws KeyNotFoundException for an unknown name; it does
			// not return null.
			get { return (GoogleBigQueryParameter) GetParameter(name); }
            // Replacing by name removes any existing entry and inserts the new one at that
            // position.
            set { SetParameter(name, (System.Data.Common.DbParameter) value); }
		}
    	
		/// <summary>
		/// Gets the GoogleBigQueryParameter at the specified index.
		/// </summary>
		public new GoogleBigQueryParameter this[int index]
		{
			get {  return (GoogleBigQueryParameter)GetParameter(index); }
			set { SetParameter(index, (System.Data.Common.DbParameter) value); }
		}

        /// <summary>
        /// Returns the number of GoogleBigQueryParameter objects in the collection.
        /// </summary>
        public override int Count
        {
            // The count comes from the keyed list, which holds one entry per parameter.
            get { return _parameters.Count; }
        }

		/// <summary>
		/// Return whether a set of parameters are fixed size or not.
		/// </summary>
		public override bool IsFixedSize
		{
			get { return false; }
		}
   
		/// <summary>
		/// Return whether a set of parameters is read only or not.
		/// </summary>
		public override bool IsReadOnly
		{
		  get { return false; }
		}
		  
		/// <summary>
		/// Return whether a set of parameters is synchronized or not.
		/// </summary>
		public override bool IsSynchronized
		{
		  get { return false; }
		}

		/// <summary>
		/// Gets an object to synchronize access to the GoogleBigQueryParameterCollection.
		/// </summary>
		public override object SyncRoot
		{
		    // SyncRoot is null, so callers cannot lock on it; the collection has no
		    // synchronization of its own.
		    get { return null; }
		}


        /// <summary>
        /// There are no standard options for binding parameters: the semantics are completely up to the provider.  
        /// Thus, the paramters are always maintained as a list and the provider can choose which semantics to 
        /// use when a command binds those parameters to the underlying command object.
        /// </summary>
        private System.Collections.ObjectModel.KeyedCollection<string, GoogleBigQueryParameter> _parameters = new MyCollection();

		/// <summary>
		/// Adds an instance of the <see cref="GoogleBigQueryParameter"/> object to the prarameters contained by this <see cref="GoogleBigQueryParameterCollection"/>.
		/// </summary>
		public override int Add(object googlebigqueryParameter)
		{
			// A non-GoogleBigQueryParameter throws InvalidCastException; a duplicate name throws
			// ArgumentException from the keyed collection.
			GoogleBigQueryParameter param = (GoogleBigQueryParameter)googlebigqueryParameter;
			_parameters.Add(param);
			// The new item is always appended, so its index is the last one.
			return (this.Count - 1);
		}
	
		/// <summary>
		/// Add a string name for a parameter to the collection and return the 
		/// added parameter object to the caller for further initialization.
		/// </summary>
		public GoogleBigQueryParameter Add(string name)
		{
            // The value is null and the type is Object until the caller sets them on the returned
            // parameter.
            GoogleBigQueryParameter param = new GoogleBigQueryParameter(name, null);
            ((System.Data.Common.DbParameterCollection)this).Add(param);
            return param;
		}

		/// <summary>
		/// Add a name and SourceColumn name for a parameter to the collection and return the 
		/// added parameter object to the caller for further initialization.
		/// </summary>
		public GoogleBigQueryParameter Add(string name, string sourceColumn)
		{
            // DbType.Object is set explicitly here, so later values do not change the type.
            GoogleBigQueryParameter param = new GoogleBigQueryParameter(name, DbType.Object, sourceColumn);
            ((System.Data.Common.DbParameterCollection)this).Add(param);
            return param;
		}
		
		/// <summary>
		/// This is an overloaded method. This overload creates a new instance of the 
		/// the GoogleBigQueryParameter for the specified name and Value and 
		/// then adds that instance to the GoogleBigQueryParameterCollection.
		/// </summary>
		public GoogleBigQueryParameter Add(string name, Object value)
		{
			GoogleBigQueryParameter param = new GoogleBigQueryParameter(name, value);
    	    ((System.Data.Common.DbParameterCollection)this).Add(param);
    	    return param;
    	}

		/// <summary>
		/// Creates a GoogleBigQueryParameter for the specified name and Value and
		/// adds it to the GoogleBigQueryParameterCollection.
		/// </summary>
		public GoogleBigQueryParameter AddWithValue(string name, Object value)
		{
			// Identical to Add(name, value); the type is inferred from the value unless it is set
			// explicitly.
			GoogleBigQueryParameter param = new GoogleBigQueryParameter(name, value);
    	    ((System.Data.Common.DbParameterCollection)this).Add(param);
    	    return param;
    	}

		/// <summary>
		/// This is an overloaded method. This overload creates a new instance of the
		/// the GoogleBigQueryParameter for the specified name and DbType
		/// then adds that instance to the GoogleBigQueryParameterCollection.
		/// </summary>
		public GoogleBigQueryParameter Add(string name, DbType dbType)
		{
			GoogleBigQueryParameter param = new GoogleBigQueryParameter(name, dbType);
    	    ((System.Data.Common.DbParameterCollection)this).Add(param);
    	    return param;
    	}

		/// <summary>
		/// This is an overloaded method. This overload creates a new instance of the
		/// the GoogleBigQueryParameter for the specified name and DbType and Size then adds 
		/// that instance to the GoogleBigQueryParameterCollection.
		/// </summary>
		public GoogleBigQueryParameter Add(string name, DbType dbType, int size)
		{
			GoogleBigQueryParameter param = new GoogleBigQueryParameter(name, dbType, size);
    	    ((System.Data.Common.DbParameterCollection)this).Add(param);
    	    return param;
    	}

		/// <summary>
		/// This is an overloaded method. This overload creates a new instance of the
		/// the GoogleBigQueryParameter for the specified name and DbType and Size then
		/// adds that instance to the GoogleBigQueryParameterCollection.
		/// </summary>
		public GoogleBigQueryParameter Add(string name, DbType dbType, int size, string sourceColumn)
		{
			GoogleBigQueryParameter param = new GoogleBigQueryParameter(name, dbType, size, sourceColumn);
    	    ((System.Data.Common.DbParameterCollection)this).Add(param);
    	    return param;
    	}

		/// <summary>
		/// Adds an array of items to the collection.
		/// </summary>
		public override void AddRange(Array values)
		{
			// Each element must be a GoogleBigQueryParameter; the loop stops at the first failing
			// element, and items added before it stay in the collection.
			foreach(GoogleBigQueryParameter param in values)
			{
				_parameters.Add(param);
			}
		}

		/// <summary>
		/// Removes all the items from a collection.
		/// </summary>
		public override void Clear()
		{
			_parameters.Clear();
		}

		/// <summary>
		/// Determines whether the GoogleBigQueryParameterCollection holds a GoogleBigQueryParameter with the specified name.
		/// </summary>
		public override bool Contains(string value)
		{
			// Lookup is by the key taken from ParameterName, using the keyed collection's default
			// comparer, which is case-sensitive.
			return _parameters.Contains(value);
		}
		
		/// <summary>
		/// Determines whether the GoogleBigQueryParameterCollection holds the specified GoogleBigQueryParameter.
		/// </summary>
		public override bool Contains(object value)
		{	
			// Matching is by reference, so an equal but separate parameter object is not found.
			foreach(object o in _parameters)
			{
				if(value ==  o)
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Copy elements into the specified array starting at the specified index.
		/// </summary>
		public override void CopyTo(Array array, int index)
		{
			// Items that would not fit past the end of the array are silently dropped instead of
			// throwing. Example: 5 parameters copied at index 3 into an array of length 6 copies
			// only 3 of them.
			for (int i = 0; ((i < this.Count) && ((i + index) < array.Length)); i++)
			{
				array.SetValue(this[i], i + index);
			}
		}

		/// <summary>
		/// Gets an enumerator used to iterate through the collection.
		/// </summary>
		public override IEnumerator GetEnumerator()
		{
			return _parameters.GetEnumerator();
		}

		/// <summary>
		/// Gets the parameter matching the name.
		/// </summary>
		protected override System.Data.Common.DbParameter GetParameter(string parameterName)
		{
			return _parameters[parameterName];
		}

		/// <summary>
		/// Gets the parameter at the specified position.
		/// </summary>
		protected override System.Data.Common.DbParameter GetParameter(int index)
		{
    	    return _parameters[index];
		}

		/// <summary>
		/// Returns the index of the specified GoogleBigQueryParameter object with the specified name.
		/// </summary>
		public override int IndexOf(string parameterName)
		{
			// This is a linear scan by ordinal string equality; a null name always yields -1.
			for (int i = 0; i < this.Count; i++)
			{
				if ((parameterName != null) && parameterName.Equals(_parameters[i].ParameterName))
				{
					return i;
				}
			}

		    return -1;
		}
		
		/// <summary>
		/// Returns the index of the specified GoogleBigQueryParameter object.
		/// </summary>
		public override int IndexOf(object value)
		{
			return _parameters.IndexOf((GoogleBigQueryParameter)value);
		}
		
		/// <summary>
		/// Inserts the specified GoogleBigQueryParameter object to the GoogleBigQueryParameterCollection at the specified index.
		/// </summary>
		public override void Insert(int index, object value)
		{
    	    _parameters.Insert(index, (GoogleBigQueryParameter)value);
		}
		
		/// <summary>
		/// Specifies the GoogleBigQueryParameter object to remove from the GoogleBigQueryParameterCollection.
		/// </summary>
		public override void Remove(object value)
		{
    	    _parameters.Remove((GoogleBigQueryParameter)value);
		}
		
		/// <summary>
		/// Removes the GoogleBigQueryParameter object with the specified name from the collection.
		/// </summary>
		public override void RemoveAt(string parameterName)
		{
			// An unknown name makes IndexOf return -1, and RemoveAt(-1) throws
			// ArgumentOutOfRangeException.
			_parameters.RemoveAt(IndexOf(parameterName));
		}
		
		/// <summary>
		/// Removes the GoogleBigQueryParameter object from the GoogleBigQueryParameterCollection at the specified index.
		/// </summary>
		public override void RemoveAt(int index)
		{
    	    _parameters.RemoveAt(index);
		}

		/// <summary>
		/// Sets the GoogleBigQueryParameter object with the specified name to a new value.
		/// </summary>
		protected override void SetParameter(string parameterName, System.Data.Common.DbParameter value)
		{
			// When the name is missing, index stays -1 and the parameter is added at the end.
			int index = IndexOf(parameterName);
			if (index >= 0)
				_parameters.RemoveAt(index);
			// Insert puts the new value in the removed one's slot, so the position is kept.
			this.Insert(index < 0 ? Count : index, value);
		}

		/// <summary>
		/// Sets the GoogleBigQueryParameter object at the specified index to a new value.
		/// </summary>
		protected override void SetParameter(int index, System.Data.Common.DbParameter value)
		{
			 // Replaces the item at that slot; the keyed lookup is updated to the new
			 // ParameterName.
			 _parameters[index] = (GoogleBigQueryParameter)value;
		}

        /// <summary>
        /// MyCollection subclass of the KeyedCollection object.
        /// </summary>
		private sealed class MyCollection : System.Collections.ObjectModel.KeyedCollection<string, GoogleBigQueryParameter>
		{
            /// <summary>
            /// Default constructor.
            /// </summary>
			public MyCollection() 
			{
			}

            /// <summary>
            /// Gets the GoogleBigQueryParameter item with the specified key.
            /// </summary>
            /// <param name="item">The item.</param>
            /// <returns>The key of the supplied item.</returns>
			protected override string GetKeyForItem(GoogleBigQueryParameter item)
			{
				// The key is read once, when the item is added; renaming a parameter later does
				// not re-key it, so name lookups can go stale.
				return item.ParameterName;
			}
		}
	}
}
