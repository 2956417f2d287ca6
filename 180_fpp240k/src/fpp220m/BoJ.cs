using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace fpp220m
{
    ///<summary>Provides the base functionality for PostgreSQL result sets.  This object is meant for internal use only.</summary>
    internal abstract class BoJ : Boq, da
    {
        /// <summary>
        /// Constructs the result set.
        /// </summary>
        /// <param name="query">The query string.</param>
        /// <param name="owner">The owning connection.</param>
        /// <param name="status">Query status source.</param>
        protected internal BoJ(string query, Bdn owner, BoT status) : this(query, (Jau) null, 0, owner, status) { }

        /// <summary>
        /// Constructs the result set.
        /// </summary>
        /// <param name="query">The query string.</param>
        /// <param name="protocol">The protocol variation.</param>
        /// <param name="protocolVersion">The protocol version.</param>
        /// <param name="owner">The owning connection.</param>
        /// <param name="status">Query status source.</param>
        protected internal BoJ(string query, Jau protocol, int protocolVersion, Bdn owner, BoT status) : base(owner) {
            this.queryText = query;
            this.protocol = protocol;
            this.protocolVersion = protocolVersion;
            statusSource = status;
        }

        /// <summary>
        /// Gets the statement name, creating it when requested.
        /// </summary>
        /// <param name="create">Whether the name is created if missing.</param>
        /// <returns>The statement name.</returns>
        protected internal string B(bool create)
        {
            string name;
            // The name is created at most once, and only when H().qC() allows it; otherwise it
            // stays null.
            if (statementName == null && create)
            {
                if (H().qC())
                {
                    // The name is "ST" followed by the connection's counter, for example "ST12".
                    statementName = "ST" + H().C();
                }
            }
            name = statementName;
            return name;
        }

        /// <summary>
        /// Gets the portal name, creating it when requested.
        /// </summary>
        /// <param name="create">Whether the name is created if missing.</param>
        /// <returns>The portal name.</returns>
        protected internal string n(bool create)
        {
            string name;
            if (this.portalName == null && create)
            {
                // A portal name is used only when the connection mode is Default.
                if (H().Eo() == Bdr.Default)
                {
                    this.portalName = "P" + H().C();
                }
            }
            name = this.portalName;
            return name;
        }

        /// <summary>
        /// Sets the query string.
        /// </summary>
        /// <param name="query">Query string.</param>
        protected internal void A(string query)
        {
            this.queryText = query;
        }

        /// <summary>
        /// Gets the query string.
        /// </summary>
        /// <returns>Query string.</returns>
        protected internal string B()
        {
            string query = this.queryText;
            return query;
        }

        /// <summary>
        /// Gets a value that represents a variation of the PostgreSQL protocol.
        /// </summary>
        /// <returns>A value that represents a variation of the PostgreSQL protocol.</returns>
        protected internal Jau U()
        {
            Jau result = protocol;
            return result;
        }

        /// <summary>
        /// Gets the version of the PostgreSQL protocol.
        /// </summary>
        /// <returns>Version of the PostgreSQL protocol.</returns>
        protected internal int v()
        {
            int version = protocolVersion;
            return version;
        }

        /// <summary>
        /// Sets parameters.
        /// </summary>
        /// <param name="values">Parameters.</param>
        protected internal void Y(JhP<Jay> values)
        {
            parameters = values;
        }

        /// <summary>
        /// Advances this result set to the next record.
        /// </summary>
        /// <returns>Value indicating if result set advanced to the next record.</returns>
        public override bool xh()
        {
            // Recorded so that bg does not advance again after the caller has already called xh.
            nextCalled = true;
            bool fetched = base.xh();
            return fetched;
        }

        ///<summary>Starts watching the query.</summary>
        protected internal override bool hx()
        {
            // Watching happens only when a status source exists and accepts the connection's
            // setting.
            bool watched = statusSource != null && statusSource.lN(((dh)H().yE()).Fc());
            return watched;
        }

        ///<summary>Stops watching the query.</summary>
        ///<returns>True if the query was canceled, false otherwise.</returns>
        protected internal override bool hF()
        {
            bool canceled = statusSource != null && statusSource.ht();
            return canceled;
        }

        protected internal override void lw(long[] values)
        {
        }

        /// <summary>
        /// Gets the statistics.
        /// </summary>
        /// <returns>
        /// The statistics.  null indicates the statistics is not supported.
        /// </returns>
		protected internal override int[] hb()
		{
			int[] statistics = null;
			return statistics;
		}

        ///<summary>Sets a locally-generated result holding the given texts, if no result is set yet.</summary>
        ///<param name="texts">The texts, one column each.</param>
        ///<param name="table">The table name to use for the columns.</param>
        ///<param name="firstName">The name of the first column.</param>
		private void SetPseudoResult(string[] texts, string table, string firstName)
		{
			// An existing result is never replaced; texts only fill an empty result.
			if(xo() == null)
            {
				JaK[] columns = new JaK[texts.Length];
				short[] mask = new short[texts.Length];
				var position = 0;
				while (position < texts.Length)
				{
                    // Columns are named firstName, Tip1, Tip2 and so on; all are type 16 and the
                    // mask is all zeros.
                    string name = position == 0 ? firstName : "Tip"+position;

                    columns[position] = new JaK(position, "", "", table, table, name, name, 16, 0, 100, 0, 0, false, false, false, false, false, false, false, "", "", null);
					position++;
                }
				this.H(Boq.p(columns, true), mask);
			}
        }

        ///<summary>Reads the row count from the last word of the status.</summary>
        ///<param name="tokens">The words of the status.</param>
        ///<param name="fallback">The count to use if there is none.</param>
        ///<returns>The row count.</returns>
		private int ParseCount(string[] tokens, int fallback)
		{
			if(tokens.Length > 1){
				String columnInfo = tokens[tokens.Length - 1];
				// The pattern matches any digit anywhere in the word, so int.Parse can still throw
				// on mixed text; KP catches that and returns 0.
				bool isNumeric = System.Text.RegularExpressions.Regex.IsMatch(columnInfo, "\\d+");
				if(isNumeric){
					return int.Parse(tokens[tokens.Length - 1]);
				}
			}
			return fallback;

		}

        ///<summary>Handles the completion status of the query.</summary>
        ///<param name="tokens">The words of the status.</param>
        ///<param name="error">The error message, if any.</param>
        ///<returns>The number of affected rows, -1 if the query returned rows.</returns>
		protected internal override int KP(string[] tokens, string error)
		{
			try
			{
				if(tokens != null)
				{
					// A real result with columns means the query returned rows, so -1 is returned
					// instead of a count.
					if(!this.pseudoResultSet && xo() != null)
					{
						return -1;
					}
					this.pseudoResultSet = true;
					this.SetPseudoResult(tokens, "pseudo", "Operation");
					// For the status "UPDATE 3", the count read from the last word is 3.
					return this.ParseCount(tokens, 0);
				}
				if(error != null)
				{
                    this.SetPseudoResult(new string[]
					{
						error
					}, "pseudo", "Error");
					return 0;
				}
				if(xo() == null)
				{
					// An empty local result keeps xo() non-null after completion.
					H(Boq.p(new JaK[0], true), new short[0]);
				}
				return 0;
            }
            catch(Exception)
            {
            }
            return 0;
        }

        ///<summary>Gets the status of the next result.</summary>
        ///<returns>-1 if the result has columns, 0 otherwise.</returns>
		protected internal override int hi()
		{
			try
			{
				return (xo() != null) ? -1 : 0;
            }
            catch(Exception)
            {
            }
			return 0;
        }

		///<summary>Releases the statement if requested.</summary>
		protected internal override void la(bool release)
		{
			bool releasing = release;
			if (!releasing)
			{
				return;
			}
			// The statement is released on the connection before its name is cleared.
			H().W(statementName, this);
			statementName = null;
        }

        /// <summary>
        /// Gets the parameters.
        /// </summary>
        /// <returns>The parameters.</returns>
		public Jay[] qi()
		{
			Jay[] values = parameters == null ? new Jay[0] : parameters.v();
			return values;
		}

        /// <summary>
        /// Returns a value from the specified column in the current record.
        /// </summary>
        /// <param name="name">The name of the column from which to retrieve data.</param>
        /// <param name="type">The data type of the object.</param>
        /// <returns>The value from the specified column in the current record.</returns>
		public object bg(string name, int type)
		{
			// A name that ve.gF rejects gives null.
			if (ve.gF(name))
			{
				return null;
			}
			// The name-to-index map is built once from the first column set seen; names are
			// lower-cased, so lookups ignore case.
			if (this.columnIndexes == null)
			{
				this.columnIndexes = new XKu<string, int>();
				int index = 0;
				JyP[] columns = xo();
				for (int i = 0; i < columns.Length; i++)
				{
					JyP column = columns[i];
					this.columnIndexes.qS(column.E().ToLower(), index);
					index++;
				}
			}
			if (!nextCalled)
			{
				// The first lookup by name moves to the first row if the caller has not done so.
				xh();
			}
			return this.im(this.columnIndexes.G(name.ToLower()), type);
        }

        public override bool qP()
        {
            bool result = true;
            return result;
        }

        /// <summary>
        /// Returns this result set or the first column of the current row.
        /// </summary>
        /// <param name="type">Data type; 13 returns this result set.</param>
        /// <returns>This result set for type 13, the value of the first column otherwise.</returns>
        public object Fi(int type)
		{
			// Type 13 returns the result set itself rather than a column value.
			object value = type == 13 ? this : this.im(0, type);
			return value;
		}

        /// <summary>
        /// Returns the string result.
        /// </summary>
        /// <returns>The string result.</returns>
        protected internal override string hq()
        {
            string result = statusSource.hd();
            return result;
        }

        /// <summary>
        /// Gets the message to be run before the command; there is none.
        /// </summary>
        /// <returns>The message.</returns>
		protected internal override Bum gZ(bool flag, bool notWatched)
		{
			Bum message = null;
			return message;
        }

        protected internal override void hP()
        {
        }

        /// <summary>
        /// Stores the protocol version.
        /// </summary>
        private int protocolVersion;

        /// <summary>
        /// Stores the query string.
        /// </summary>
        private string queryText;

        /// <summary>
        /// Stores value which represents a variation of the PostgreSQL protocol.
        /// </summary>
		private Jau protocol;

        /// <summary>
        /// Stores column indexes by lower-case name.
        /// </summary>
        private XKu<string, int> columnIndexes;

        /// <summary>
        /// Stores the query status source.
        /// </summary>
        private BoT statusSource;

        /// <summary>
        /// Stores the statement name.
        /// </summary>
        private string statementName;

        /// <summary>
        /// Stores the portal name.
        /// </summary>
        private string portalName;

        /// <summary>
        /// Stores value indicating if method 'next' is called.
        /// </summary>
        private bool nextCalled;

        /// <summary>
        /// Stores parameters.
        /// </summary>
        private JhP<Jay> parameters;

        /// <summary>
        /// Stores value indicating if the pseudo result set is set.
        /// </summary>
        private bool pseudoResultSet;
    }
}
