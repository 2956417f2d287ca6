namespace CodeMessages
{
    ///
    /// <summary>
    /// Detects and keeps the data types of columns, keyed by column name
    /// </summary>
    ///
    internal class DataTypeCache
    {
        ///
        /// <summary>
        /// Column definition dictionary with columns names as key
        /// </summary>
        ///
        private ColumnDictionary<string, ColumnTypeDetector> columns;
        ///
        /// <summary>
        /// Current datetime format
        /// </summary>
        ///
        private string culture ="";
        ///
        /// <summary>
        /// Current datetime alternate format(s)
        /// </summary>
        ///
        private string[] dateFormats ={};

        ///
        ///<summary>
        /// Default constructor
        ///</summary>
        ///
        public DataTypeCache():this(true,true,true,true,true,true)
        {}
        /// <summary>
        /// These flags are copied into each new detector so every column starts with the same set
        /// of allowed types.
        /// </summary>
        private bool useBool=true;
        private bool useCurrency=true;
        private bool useDate=true;
        private bool useDatetime=true;
        private bool useDouble=true;
        private bool useInt=true;
        ///
        ///<summary>
        /// Constructor
        ///</summary>
        ///
        /// <param name="useBool">
        /// True to enable boolean evaluation
        /// </param>
        /// <param name="useCurrency">
        /// True to enable currency evaluation
        /// </param>
        /// <param name="useDate">
        /// True to enable date evaluation
        /// </param>
        /// <param name="useDatetime">
        /// True to enable datetime evaluation
        /// </param>
        /// <param name="useDouble">
        /// True to enable double evaluation
        /// </param>
        /// <param name="useInt">
        /// True to enable int evaluation
        /// </param>
        ///
        public DataTypeCache(bool useBool,bool useCurrency,bool useDate,bool useDatetime,bool useDouble,bool useInt)
        {
            columns= new ColumnDictionary<string, ColumnTypeDetector>();
            this.useBool=useBool;
            this.useCurrency=useCurrency;
            this.useDate=useDate;
            this.useDatetime=useDatetime;
            this.useDouble=useDouble;
            this.useInt=useInt;
        }
        ///
        ///<summary>
        /// Get the current schema
        ///</summary>
        ///
        /// <returns>
        /// ColumnDictionary&lt;string, ColumnTypeDetector&gt;
        /// </returns>
        ///
        public ColumnDictionary<string, ColumnTypeDetector> GetDetectors()
        {
            ColumnDictionary<string, ColumnTypeDetector> result = this.columns;
            return result;
        }
        ///
        ///<summary>
        /// Get the data type of the specified column name
        ///</summary>
        ///
        /// <param name="name">
        /// Column name whose data type we need
        /// </param>
        ///
        /// <returns>
        /// string
        /// </returns>
        ///
        public string GetColumnType(string name)
        {
            string result;
            // A column never seen returns "unknown" without creating a detector.
            if(this.columns.ContainsKey(name))
            {
                result= this.columns.H(name).GetTypeName();
            }
            else
            {
                result="unknown";
            }
            return result;
        }
        ///
        ///<summary>
        /// Update the schema w/the specified column value
        ///</summary>
        ///
        /// <param name="column">
        /// Column name to update
        /// </param>
        /// <param name="value">
        /// Value from a row of data for the column that will be updated
        /// </param>
        ///
        /// <returns>
        /// string
        /// </returns>
        ///
        public string DetectType(string column,string value)
        {
            ColumnTypeDetector detector;
            string detected, result;
            if(this.columns.ContainsKey(column))
            {
                // Later values narrow the type already found; a column can only lose candidate
                // types and never gains them back.
                result= this.columns.H(column).Analyze(value);
            }
            else
            {
                detector= new ColumnTypeDetector (column,useBool,useCurrency,useDate,useDatetime,useDouble,useInt);
                // Culture and date formats are applied only when set. Both default to empty and no
                // setter is shown here, so new detectors keep the invariant defaults.
                if(!(StringUtil.SB(culture)))
                {
                    detector.SetCulture(culture);
                }
                if(dateFormats.Length>0)
                {
                    detector.SetDateFormats(dateFormats);
                }
                detected= detector.Analyze(value);
                // The detector is stored after its first Analyze, so the first value of a column
                // has already narrowed its type.
                this.columns.U(column,detector);
                result= detected;							
            }
            return result;
        }
        ///
        ///<summary>
        /// Add a manually set column to the schema
        ///</summary>
        ///
        /// <param name="column">
        /// Column name
        /// </param>
        /// <param name="dataType">
        /// Data type of the column
        /// </param>
        ///
        public void SetColumnType(string column,string dataType)
        {
            ColumnTypeDetector detector;
            if(this.columns.ContainsKey(column))
            {
                this.columns.H(column).SetTypeName(dataType);
            }
            else    
            {
                // A manually typed column gets a detector with all types enabled, but SetTypeName
                // then fixes exactly one of them.
                detector= new ColumnTypeDetector (column);
                detector.SetTypeName(dataType);
                this.columns.U(column,detector);
            }
        }
    }
}
