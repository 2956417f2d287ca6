/*
 * Stores parameters in a KeyedCollection keyed by each parameter's name, so lookups by name use
 * its dictionary while index operations work on the ordered list beneath it. The Add overloads
 * build a parameter with the matching constructor and append it through Add(object), which returns
 * the new index. The name indexer replaces in place or appends, and the integer indexer replaces
 * at a position. Name lookups and comparisons are case-sensitive.
 */
namespace System.Data.CData.ExcelOnline {
    using System;
    using System.Collections;
    using System.Collections.ObjectModel;
    using System.Data;

    public class ExcelOnlineParameterCollection : lordaro.Ul {
        #region Fields

        /// <summary>
        /// The key is read from ParameterName when an item is inserted or replaced, so lookups by
        /// name use the name the parameter had then. A parameter with a null name is stored but
        /// cannot be found by key, and adding a second parameter with the same non-null name throws
        /// ArgumentException.
        /// </summary>
        System.Collections.ObjectModel.KeyedCollection<string, ExcelOnlineParameter> _parameters = new MyCollection();

        #endregion Fields

        #region Properties

        public override int Count {
            get { return _parameters.Count; }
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

        public ExcelOnlineParameter this[string name] {
            get { return (ExcelOnlineParameter)GetParameter(name); }
            set { SetParameter(name, value); }
        }

        public ExcelOnlineParameter this[int index] {
            get { return (ExcelOnlineParameter)GetParameter(index); }
            set { SetParameter(index, value); }
        }

        #endregion Properties

        #region Constructors

        public ExcelOnlineParameterCollection() {
        }

        #endregion Constructors

        #region Private Classes

        private sealed class MyCollection : System.Collections.ObjectModel.KeyedCollection<string, ExcelOnlineParameter> {
            protected override string GetKeyForItem(ExcelOnlineParameter item) {
                return item.ParameterName;
            }
        }

        #endregion Private Classes

        #region Methods

        /// <summary>
        /// Throws InvalidCastException for any other type. The returned index is the last position,
        /// for example 2 after the third add.
        /// </summary>
        public override int Add(object excelonlineParameter) {
            var value = (ExcelOnlineParameter)excelonlineParameter;
            _parameters.Add(value);
            return this.Count - 1;
        }

        public ExcelOnlineParameter Add(string name) {
            // The named argument selects the (string, object) constructor, so the DbType stays
            // unfixed and the first assigned value decides it.
            var value = new ExcelOnlineParameter(name, value: null);
            this.Add(value);
            return value;
        }

        public ExcelOnlineParameter Add(string name, string sourceColumn) {
            // Passing DbType.Object explicitly fixes the type, so values assigned later do not
            // change it.
            var value = new ExcelOnlineParameter(name, DbType.Object, sourceColumn);
            this.Add(value);
            return value;
        }

        public ExcelOnlineParameter Add(string name, object value) {
            var result = new ExcelOnlineParameter(name, value);
            this.Add(result);
            return result;
        }

        public ExcelOnlineParameter AddWithValue(string name, object value) {
            var result = new ExcelOnlineParameter(name, value);
            this.Add(result);
            return result;
        }

        public ExcelOnlineParameter Add(string name, DbType dbType) {
            var value = new ExcelOnlineParameter(name, dbType);
            this.Add(value);
            return value;
        }

        public ExcelOnlineParameter Add(string name, DbType dbType, int size) {
            var value = new ExcelOnlineParameter(name, dbType, size);
            this.Add(value);
            return value;
        }

        public ExcelOnlineParameter Add(string name, DbType dbType, int size, string sourceColumn) {
            var value = new ExcelOnlineParameter(name, dbType, size, sourceColumn);
            this.Add(value);
            return value;
        }

        /// <summary>
        /// Each element is cast as the loop reaches it, so a wrong type throws after the earlier
        /// elements were already added.
        /// </summary>
        public override void AddRange(Array values) {
            foreach (ExcelOnlineParameter value in values) {
                _parameters.Add(value);
            }
        }

        public override void Clear() {
            _parameters.Clear();
        }

        /// <summary>
        /// Looks up by key, so the match is case-sensitive and a null name throws
        /// ArgumentNullException.
        /// </summary>
        public override bool Contains(string value) {
            return _parameters.Contains(value);
        }

        /// <summary>
        /// Matches by reference identity, not by name.
        /// </summary>
        public override bool Contains(object value) {
            foreach (object o in _parameters) {
                if (value == o)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Element i goes to array position index + i; for example, three parameters with index 1
        /// fill positions 1 to 3.
        /// </summary>
        public override void CopyTo(Array array, int index) {
            for (int i = 0; (i < Count && i < (index + array.Length)); ++i)
                array.SetValue(this[i], (i + index));
        }

        public override IEnumerator GetEnumerator() {
            return _parameters.GetEnumerator();
        }

        protected override System.Data.Common.DbParameter GetParameter(string parameterName) {
            return _parameters[parameterName];
        }

        protected override System.Data.Common.DbParameter GetParameter(int index) {
            return _parameters[index];
        }

        /// <summary>
        /// A linear scan with case-sensitive comparison; a null name or no match gives -1.
        /// </summary>
        public override int IndexOf(string parameterName) {
            for (int i = 0; (i < Count); ++i) {
                if ((null != parameterName) && (parameterName.Equals(_parameters[i].ParameterName)))
                    return i;
            }
            return -1;
        }

        public override int IndexOf(object value) {
            return _parameters.IndexOf((ExcelOnlineParameter)value);
        }

        public override void Insert(int index, object value) {
            _parameters.Insert(index, (ExcelOnlineParameter)value);
        }

        public override void Remove(object value) {
            _parameters.Remove((ExcelOnlineParameter)value);
        }

        /// <summary>
        /// An unknown name gives index -1, which RemoveAt rejects with ArgumentOutOfRangeException.
        /// </summary>
        public override void RemoveAt(string parameterName) {
            RemoveAt(IndexOf(parameterName));
        }

        public override void RemoveAt(int index) {
            _parameters.RemoveAt(index);
        }

        protected override void SetParameter(string parameterName, System.Data.Common.DbParameter value) {
            int index = IndexOf(parameterName);
            if (0 <= index) {
                _parameters.RemoveAt(index);
            }
            Insert(index < 0 ? Count : index, value);
        }

        /// <summary>
        /// Replacing through KeyedCollection updates the key, and throws if the new name already
        /// belongs to another item.
        /// </summary>
        protected override void SetParameter(int index, System.Data.Common.DbParameter value) {
            _parameters[index] = (ExcelOnlineParameter)value;
        }

        #endregion Methods
    }
}
