using System;
using System.Data;
using System.Data.Common;

namespace QueryEngine
{
	/// <summary>
	/// A specialized data reader class which exposes its data directly from
	/// a datatable.
	/// </summary>
	/// <remarks>
	/// Columns can be accessed by name, or by ordinal index based on 1.
	/// </remarks>
	internal class DataReaderWrapper
	{

		#region Constructors

		/// <summary>
		/// The reader is loaded fully into memory and then closed and disposed, so the caller's
		/// reader cannot be read again after this constructor.
		/// </summary>
		public DataReaderWrapper( DbDataReader reader)
		{
			this.table = new DataTable();
			// A ConstraintException from Load is swallowed, and the table keeps whatever rows and
			// columns Load had produced by then.
			try
			{
				this.table.Load ( reader);
			}
			catch (ConstraintException)
			{
				// We don't care this is just
				// trying to build a schema.
    		}

			// create columns collection
			this.BuildColumnNames();

			// close the readers cursor
			reader.Close();
            reader.Dispose();
		}

		/// <summary>
		/// The given table instance is stored, not copied, so later changes to it show through this
		/// wrapper.
		/// </summary>
		public DataReaderWrapper( DataTable table)
		{
			this.table = table;

			// create columns collection
			this.BuildColumnNames();
		}

		#endregion

        #region Private methods

        /// <summary>
        /// The column names are captured once. Columns added to the table afterwards are invisible
        /// to lookups by name or ordinal.
        /// </summary>
        private void BuildColumnNames()
        {
            this.columnNames = new TypedList<string>();

            foreach ( DataColumn column in this.table.Columns)
                this.columnNames.Add ( column.ColumnName);

        }
        #endregion

        #region Public methods
        /// <summary>
        /// Positions the reader on the next available dataRow.  Allows the consumer to call the
        /// various typed field methods to retrieve the dataRow for the given field.  The reader will always be
        /// positioned just before the first dataRow when this call is first made, so the first call to Read will
        /// advance the reader to the first dataRow.
        /// </summary>
        /// <returns>True if there is dataRow to read.</returns>
        public bool Read()
		{

			// rowIndex starts at -1, so the first Read moves to row 0. The getters index
			// Rows[rowIndex], so calling them before the first Read, or after Read returns false,
			// throws.
			this.rowIndex++;
			return ( this.rowIndex < this.table.Rows.Count);

		}

		/// <summary>
		/// Closes the reader.
		/// </summary>
		public void Dispose()
		{
			// Nothing is released here. The source reader was closed in the constructor, and the
			// table stays usable.
			return;
		}
        

        /// <summary>
        /// Gets a null value for string types if the name doesn't exist.
        /// </summary>
        /// <param name="name">The name of the field.</param>
        /// <returns>The value of the field, or null.</returns>
        public string GetString(string name)
        {
            return this.GetStringOrDefault(name, null);
        }
        
        /// <summary>
		/// Gets the named field as a string, or default value if not present.
		/// </summary>
        /// <param name="name">The name of the field to return.</param>
		/// <param name="defaultValue">The value returned if none exists.</param>
        /// <returns>The field if available, or default value.</returns>
        public string GetStringOrDefault( string name, string defaultValue)
        {

            // An unknown or empty name resolves to null, and the default is returned instead of an
            // exception. A known column whose value is DBNull is handed to the converter with the
            // default.
            name = ResolveName( name);

            if ( StringUtil.yv(name) ) return defaultValue;

            return RealDbConnectionBase.ToStringOrDefault( this.table.Rows [ this.rowIndex] [ name], defaultValue);
        }

        /// <summary>
        /// Gets true or false for bool types if the name does not exist.
        /// </summary>
        /// <param name="name">The name of the field to retreieve.</param>
        /// <returns>true or false.</returns>
        public bool GetBoolean(string name)
        {
            return this.GetBooleanOrDefault( name, false);
        }
        
        /// <summary>
		/// Returns the named field as boolean or the default if doesn't exist.
		/// </summary>
        /// <param name="name">The name of the field.</param>
		/// <param name="defaultValue">The defaut condition of the method.</param>
        /// <returns>specified field or default value.</returns>
		public bool GetBooleanOrDefault( string name, bool defaultValue)
		{
            name = ResolveName( name);

            if ( StringUtil.yv(name)) return defaultValue;

            return RealDbConnectionBase.ToBoolOrDefault( this.table.Rows [ this.rowIndex] [ name], defaultValue);
        }

		/// <summary>
        /// Returns the value of the field with the specified name.
        /// </summary>
		/// <param name="name">The name of the field.</param>
        /// <returns>The field with the specified name.</returns>
		public int GetInt( string name)
		{
			// -1 is returned for a missing column, so a stored -1 cannot be told apart from
			// absence.
			return this.GetIntOrDefault( name, -1);
		}

        /// <summary>
        /// Returns the value of the field with the specified name.
        /// </summary>
        /// <param name="name">The name of the field.</param>
		/// <param name="defaultValue">The value returned if the field does not exist.</param>
        /// <returns>The field with the specified name.</returns>
        public int GetIntOrDefault( string name, int defaultValue)
        {
            name = ResolveName( name);

			if ( StringUtil.yv(name) ) return defaultValue;

			return RealDbConnectionBase.ToIntOrDefault( this.table.Rows [ this.rowIndex] [ name], defaultValue);
        }

        /// <summary>
        /// Returns the value of the field with the specified name.
        /// </summary>
		/// <param name="name">The name of the field.</param>
        /// <returns>The field with the specified name.</returns>
        public short GetShort( string name)
        {
            return this.GetShortOrDefault( name, -1);
        }

        /// <summary>
        /// Returns the value of the field with the specified name.
        /// </summary>
        /// <param name="name">The name of the field.</param>
        /// <param name="defaultValue">The default condition.</param>
        /// <returns>The field with the specified name or default value.</returns>
        public short GetShortOrDefault( string name, short defaultValue)
        {
            name = ResolveName( name);

			if ( StringUtil.yv(name) ) return defaultValue;

			return RealDbConnectionBase.ToShortOrDefault( this.table.Rows [ this.rowIndex] [ name], defaultValue);
        }

        /// <summary>
		/// Returns the field as a string.
		/// </summary>
        /// <param name="ordinalId">The ordinal ID of the field.</param>
        /// <returns>String value.</returns>
        public string GetStringByOrdinal( int ordinalId)
        {
			return this.GetStringByOrdinalOrDefault( ordinalId, null); 
        }

		/// <summary>
		/// Returns the field as a string or default value.
		/// </summary>
        /// <param name="ordinalId">The ordinal ID of the field.</param>
		/// <param name="defaultValue">The default condition.</param>
        /// <returns>String value.</returns>
        public string GetStringByOrdinalOrDefault( int ordinalId, string defaultValue)
        {
			// Ordinals are 1-based: 1 is the first column. Zero, negatives and values past the
			// column count return the default.
			if ( IsInvalidOrdinal ( ordinalId) ) return defaultValue;

			// The index is decremented only after validation, so ordinal 1 reads DataTable column
			// 0.
			ordinalId--;
			return RealDbConnectionBase.ToStringOrDefault( this.table.Rows [ this.rowIndex] [ ordinalId], defaultValue);
        }
		/// <summary>
		/// Returns the field as a boolean.
		/// </summary>
		/// <param name="ordinalId">The ordinal ID of the field.</param>
		/// <returns>Boolean value.</returns>
		public bool GetBooleanByOrdinal( int ordinalId )
		{
			return this.GetBooleanByOrdinalOrDefault ( ordinalId, false); 
		}

		/// <summary>
		/// Returns the field as a boolean or default value.
		/// </summary>
        /// <param name="ordinalId">The ordinal ID of the field.</param>
		/// <param name="defaultValue">The default condition.</param>
		/// <returns>Boolean value.</returns>
		public bool GetBooleanByOrdinalOrDefault( int ordinalId, bool defaultValue)
		{
			if ( IsInvalidOrdinal ( ordinalId) ) return defaultValue;

			ordinalId--;

			return RealDbConnectionBase.ToBoolOrDefault( this.table.Rows [ this.rowIndex] [ ordinalId], defaultValue);
		}
		/// <summary>
		/// Returns the field as a int.
		/// </summary>
		/// <param name="ordinalId">The ordinal ID of the field.</param>
		/// <returns>Int value.</returns>
		public int GetIntByOrdinal( int ordinalId )
		{
			return this.GetIntByOrdinalOrDefault ( ordinalId, -1);
		}

		/// <summary>
		/// Returns the field as a int or default value.
		/// </summary>
        /// <param name="ordinalId">The ordinal ID of the field.</param>
		/// <param name="defaultValue">The default condition.</param>
		/// <returns>Int value.</returns>
		public int GetIntByOrdinalOrDefault( int ordinalId, int defaultValue)
		{
			if ( IsInvalidOrdinal ( ordinalId) ) return defaultValue;

			ordinalId--;
			return RealDbConnectionBase.ToIntOrDefault( this.table.Rows [ this.rowIndex] [ ordinalId], defaultValue);
		}

        /// <summary>
        /// Returns the column names.
        /// </summary>
        /// <returns>Column names.</returns>
        public TypedList<string> GetColumnNames()
        {
            return this.columnNames;
        }

		#endregion

        #region Private Methods

        /// <summary>
        /// Looks up the given name among the column names and returns the matching column name.
        /// </summary>
        /// <param name="name">The name of the field.</param>
        /// <returns>Field name.</returns>
        private string ResolveName( string name)
        {
            // An exact match is tried first. The loop then returns the first column that
            // StringUtil.Ql accepts, so with duplicate candidates the earlier column wins.
            if ( this.columnNames == null || StringUtil.yv(name) )
                return null;

            if ( this.columnNames.Contains( name) ) return name;

            for ( var index = 0 ;
				index < this.columnNames.CountItems() ;
				index++)
            {
                var sortName = this.columnNames.GetAt(index);
                if ( StringUtil.Ql( sortName, name) ) return sortName;
            }
            return null;
        }

		/// <summary>
		/// Checks if the ordinal lies outside the columns.
		/// </summary>
        /// <param name="ordinalId">The ordinal ID of the field.</param>
        /// <returns>Boolean value.</returns>
        private bool IsInvalidOrdinal( int ordinalId)
        {
			// Valid range is 1 to the column count inclusive. For 3 columns, 0 and 4 are rejected.
			return (ordinalId <= 0 || ordinalId > this.columnNames.CountItems());
        }

        #endregion

        #region Private members

		private DataTable table = null;
        private TypedList<string> columnNames = null;
		private int rowIndex = -1;

		#endregion
    }
}
