/*
 * Keeps parameters in a KeyedCollection keyed by each parameter's ParameterName, so they can be
 * reached by position or by name. The Add overloads build a parameter with the matching
 * constructor and append it through Add(object). Name lookups by indexer or Contains(string) go
 * through the key. IndexOf(string), RemoveAt(string) and SetParameter(string) instead scan the
 * list comparing names. Adding a second parameter with the same non-null name throws from the
 * KeyedCollection.
 */
namespace System.Data.CData.ActiveDirectory
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Data;
	using System.Data.Common;
	using QueryRewriting;

	public class ActiveDirectoryParameterCollection:
		ParameterCollectionBase
	{
		/// <summary>
		/// The key is read from ParameterName when an item is inserted. KeyedCollection uses the
		/// default string comparer here, so lookups by name are case-sensitive.
		/// </summary>
		private sealed class MyCollection : KeyedCollection<string,ActiveDirectoryParameter> {
			protected override string GetKeyForItem(ActiveDirectoryParameter item) {
				return item.ParameterName;
			}
		}
		private KeyedCollection<string,ActiveDirectoryParameter> _parameters = new MyCollection();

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

		public override object SyncRoot
		{
			get { return null; }
		}

		/// <summary>
		/// Throws KeyNotFoundException when no parameter has that key, rather than returning null.
		/// </summary>
		new public ActiveDirectoryParameter this[string name]
		{
			get { return (ActiveDirectoryParameter)GetParameter(name); }
			set { SetParameter(name, value); }
		}

		new public ActiveDirectoryParameter this[int index]
		{
			get { return (ActiveDirectoryParameter)GetParameter(index); }
			set { SetParameter(index, value); }
		}

		/// <summary>
		/// Throws InvalidCastException for an object that is not a parameter. The returned index is
		/// Count - 1 because the item was appended.
		/// </summary>
		public override int Add(object activedirectoryParameter) {
			ActiveDirectoryParameter value = (ActiveDirectoryParameter)activedirectoryParameter;
			_parameters.Add(value);
			return(Count - 1);
		}

        /// <summary>
        /// The null value goes through SetValue, leaving DbType as Object and not marked explicit.
        /// </summary>
        public ActiveDirectoryParameter Add(string name) {
        	ActiveDirectoryParameter parameter = new ActiveDirectoryParameter(name, null);
			Add(parameter);
            return parameter;
        }

        public ActiveDirectoryParameter Add(string name, string sourceColumn) {
        	ActiveDirectoryParameter parameter = new ActiveDirectoryParameter(name, System.Data.DbType.Object, sourceColumn);
			Add(parameter);
            return parameter;
        }

        public ActiveDirectoryParameter Add(string name, object value)
        {
            ActiveDirectoryParameter parameter = new ActiveDirectoryParameter(name, value);
            Add(parameter);
            return parameter;
        }

        /// <summary>
        /// Unlike Add with two strings, a string value passed here becomes the parameter's value.
        /// </summary>
        public ActiveDirectoryParameter AddWithValue(string name, object value)
        {
            ActiveDirectoryParameter parameter = new ActiveDirectoryParameter(name, value);
            Add(parameter);
            return parameter;
        }

        public ActiveDirectoryParameter Add(string name, DbType dbType)
        {
            ActiveDirectoryParameter parameter = new ActiveDirectoryParameter(name, dbType);
            Add(parameter);
            return parameter;
        }

        public ActiveDirectoryParameter Add(string name, DbType dbType, int size)
        {
            ActiveDirectoryParameter parameter = new ActiveDirectoryParameter(name, dbType, size);
            Add(parameter);
            return parameter;
        }

        public ActiveDirectoryParameter Add(string name, DbType dbType, int size, string sourceColumn)
        {
            ActiveDirectoryParameter parameter = new ActiveDirectoryParameter(name, dbType, size, sourceColumn);
            Add(parameter);
            return parameter;
        }

		public override void AddRange(Array values)
		{
			// Each element is cast to ActiveDirectoryParameter. An element of another type throws,
			// and the elements before it stay added.
			foreach (ActiveDirectoryParameter value in values) {
				_parameters.Add(value);
			}
		}

		public override void Clear()
		{
			 _parameters.Clear();
		}

		public override bool Contains(string value)
		{
			return _parameters.Contains(value);
		}

		public override bool Contains(object value)
		{
			// Compares references, so an equal but separate parameter object is not found.
			foreach (object parameter in _parameters) {
				if (value == parameter) {
					return true;
				}
			}
			return false;
		}

		public override void CopyTo(Array array, int index)
		{
			// Element i is written to array position index + i.
			for(int i = 0; (i < Count) && (i < (index + array.Length)); ++i) {
				array.SetValue(this[i], (i + index));
			}
		}

        public override System.Collections.IEnumerator GetEnumerator() {
			return _parameters.GetEnumerator();
		}

		protected override DbParameter GetParameter(string parameterName) {
			return _parameters[parameterName];
		}

		protected override DbParameter GetParameter(int index) {
			return _parameters[index];
		}

		public override int IndexOf(string parameterName) {
			for(int i = 0; i < Count; ++i) {
				// Linear, case-sensitive comparison against current names; a null name returns -1.
				if ((null != parameterName) && parameterName.Equals(_parameters[i].ParameterName)) {
					return i;
                }
			}
			return -1;
		}

		public override int IndexOf(object value)
		{
			return _parameters.IndexOf((ActiveDirectoryParameter)value);
		}

		public override void Insert(int index, object value)
		{
			_parameters.Insert(index, (ActiveDirectoryParameter)value);
		}

		public override void Remove(object value)
		{
			_parameters.Remove((ActiveDirectoryParameter)value);
		}

		public override void RemoveAt(string parameterName)
		{
			// An unknown name gives -1, and RemoveAt(-1) throws ArgumentOutOfRangeException.
			_parameters.RemoveAt(IndexOf(parameterName));
		}

		public override void RemoveAt(int index)
		{
			_parameters.RemoveAt(index);
		}

		protected override void SetParameter(string parameterName, System.Data.Common.DbParameter value) {
			int index = IndexOf(parameterName);
			if (0 <= index) {
				_parameters.RemoveAt(index);
			} 
			Insert(index < 0 ? Count : index, value);
		}

		protected override void SetParameter(int index, System.Data.Common.DbParameter value) {
			// Replacing through the KeyedCollection indexer also swaps the key to the new item's
			// name.
			_parameters[index] = (ActiveDirectoryParameter)value;
		}
	}
}
