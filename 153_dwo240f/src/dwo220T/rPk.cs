using MelmeTro;
using System;

namespace dwo220T
{
    /// <summary>
    /// Mutation object used by all Passive Readers and Writers as input when performing the specified mutation
    /// </summary>
    /// <id>D33687C1-F63A-48EC-BAFD-F4F0344BFEA2</id>
    /// <type>UTIL</type>
    /// <description>Mutation object used by all Passive Readers and Writers as input when performing the specified mutation</description>
    /// <version>dev</version>
    internal partial class rPk
    {
        /// <summary>
        /// The type of mutation to be performed (i.e. UPDATE, INSERT, or DELETE)
        /// </summary>
        private rPk.ve mutationType;

        /// <summary>
        /// The set of columns to use for the mutation
        /// </summary>
        private gCx<string> columns;

        /// <summary>
        /// The set of values to use for the mutation
        /// </summary>
        private gCx<string> values;

        /// <summary>
        /// The values of the current row
        /// </summary>
        private gCx<string> valueList;

        /// <summary>
        /// A map of the key values whose rows should be modified
        /// </summary>
        private PoP<string, object> keyMap;

        /// <summary>
        /// The index of the key column in the values of the current row
        /// </summary>
        private int keyIndex;

        /// <summary>
        /// A flag that if true, indicates that the key column should not be looked up
        /// </summary>
        private bool noKeyLookup;

        /// <summary>
        /// The starting column offset of the mutation
        /// </summary>
        private int startColumn;

        /// <summary>
        /// Create a new mutation object
        /// </summary>
        private rPk()
        {
            // The key map exists from construction, so the null branch in F() is never reached
            // from the builder path.
            keyMap = new PoP<string, object>();
        }

        /// <summary>
        /// Returns true if the key value of the current row is one of the keys (always true for inserts)
        /// </summary>
        public bool F()
        {
            bool b;
            if (mutationType == rPk.ve.INSERT)
            {
                b = true;
            }
            else if (keyMap == null)
            {
                b = false;
            }
            else
            {
                // An index past the row's values means the row is too short to hold a key, and
                // this throws.
                if (valueList == null || keyIndex >= valueList.Pj())
                {
                    throw new MelmeTro.RSBException("300", "Set of values do not contain a value for the key column.");
                }

                // The match is exact and case sensitive. lm lowercases key values for
                // updateValues, but not for this lookup.
                b = keyMap.ContainsKey(valueList.wj(keyIndex));
            }
            return b;
        }

        /// <summary>
        /// Returns true if the key column should not be looked up for this mutation
        /// </summary>
        public bool k()
        {
            bool b = noKeyLookup;
            return b;
        }

        /// <summary>
        /// The type of mutation to be performed (i.e. UPDATE, INSERT, or DELETE)
        /// </summary>
        public rPk.ve Q()
        {
            rPk.ve e = this.mutationType;
            return e;
        }

        /// <summary>
        /// The set of columns to use for the mutation
        /// </summary>
        public gCx<string> s()
        {
            gCx<string> e = columns;
            return e;
        }

        /// <summary>
        /// The set of values to use for the mutation
        /// </summary>
        public gCx<string> t()
        {
            gCx<string> e = this.values;
            return e;
        }

        /// <summary>
        /// The values of the current row
        /// </summary>
        public gCx<string> e()
        {
            gCx<string> e = valueList;
            return e;
        }

        /// <summary>
        /// The starting column offset of the mutation
        /// </summary>
        public int D()
        {
            int num = this.startColumn;
            return num;
        }

        /// <summary>
        /// Static inner class used for creating a new Mutation object
        /// </summary>
        public sealed class vl
        {
            /// <summary>
            /// The mutation object being created
            /// </summary>
            private rPk mutation;

            /// <summary>
            /// The list of columns being used for the mutation
            /// </summary>
            private gCx<string> columns;

            /// <summary>
            /// The list of value being used for the mutation
            /// </summary>
            private gCx<string> values;

            /// <summary>
            /// The values of the current row
            /// </summary>
            private gCx<string> valueList;

            /// <summary>
            /// Create a new Mutation object instance
            /// </summary>
            private vl()
            {
                this.mutation = new rPk();
                columns = new gCx<string>();
                this.values = new gCx<string>();
                valueList = new gCx<string>();
            }

            /// <summary>
            /// Create a new Mutation object
            /// </summary>
            public static rPk.vl U()
            {
                rPk.vl s = new rPk.vl();
                return s;
            }

            /// <summary>
            /// Set the type of the mutation
            /// </summary>
            /// <param name="type">The Mutation type (i.e. Mutation.UPDATE|Mutation.INSERT|Mutation.DELETE)</param>
            /// <returns>This mutation object for chaining</returns>
            public rPk.vl F(rPk.ve type)
            {
                mutation.mutationType = type;
                rPk.vl s = this;
                return s;
            }

            /// <summary>
            /// Add the specified column and value to the mutation
            /// </summary>
            /// <param name="column">The name of the column/param</param>
            /// <param name="value">The value to use for the specified column</param>
            /// <returns>This mutation object for chaining</returns>
            public rPk.vl s(string column, string value)
            {
                columns.Add(column);
                values.Add(value);

                rPk.vl s = this;
                return s;
            }

            /// <summary>
            /// Set a flag if this mutation isnt going to use a key value to determine whether we need to lookup the KeyColumn to see if it exists
            /// </summary>
            /// <param name="temp">True if this mutation will not lookup the KeyColumn value to see if it exists</param>
            /// <returns>This mutation object for chaining</returns>
            public rPk.vl k(bool temp)
            {
                mutation.noKeyLookup = temp;
                rPk.vl s = this;
                return s;
            }

            /// <summary>
            /// Add the values of the current row to the mutation
            /// </summary>
            /// <param name="rowValues">The values to pass to the mutation</param>
            /// <returns>This mutation object for chaining</returns>
            public rPk.vl Q(gCx<string> rowValues)
            {
                rPk.vl s;
                if (rowValues != null)
                {
                    // The row values are copied, so the caller can clear its list after the
                    // builder is set up.
                    valueList.wY(rowValues);
                }
                s = this;
                return s;
            }

            public void s(gCx<string> columns)
            {
                // This replaces the list where the two-argument s adds to it. Mixing both on one
                // builder leaves the calls interleaved.
                this.columns = columns;
            }
            public void t(gCx<string> values) 
            {
                this.values = values;
            }

            /// <summary>
            /// Set the starting column offset of the mutation
            /// </summary>
            /// <param name="offset">The zero based column offset</param>
            /// <returns>This mutation object for chaining</returns>
            public rPk.vl e(int offset)
            {
                mutation.startColumn = offset;
                rPk.vl s = this;
                return s;
            }

            /// <summary>
            /// Set the collection of keys for the mutation
            /// </summary>
            /// <param name="keys">The set of key values to be set in the mutation</param>
            /// <returns>This mutation object for chaining</returns>
            public rPk.vl D(gCx<string> keys)
            {
                // Initialize the key map
                Pkx<string> enumerator = keys.Q();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        string name = enumerator.Current;
                        // Only membership matters, so every key maps to null. Repeated keys
                        // collapse into one entry.
                        this.mutation.keyMap.Rf(name, null);
                    }
                }
                finally
                {
                    if (enumerator != null)
                    {
                        ((IDisposable)enumerator).Dispose();
                    }
                }

                rPk.vl s = this;
                return s;
            }

            /// <summary>
            /// Set the index of the key column in the values of the current row
            /// </summary>
            /// <param name="index">The zero based column number</param>
            /// <returns>This mutation object for chaining</returns>
            public rPk.vl L(int index)
            {
                mutation.keyIndex = index;
                rPk.vl s = this;
                return s;
            }

            /// <summary>
            /// Build the Mutation object with the collection of value to use if a match is found or is not found when performing the mutation
            /// </summary>
            /// <returns>The Mutation object to process</returns>
            public rPk D()
            {
                rPk s;
                // An empty columns list is ignored, and the mutation then gets a fresh empty list.
                if (columns != null && columns.Pj() > 0) 
                {
                    this.mutation.columns = columns;
                }

                if (this.mutation.columns == null) 
                {
                    this.mutation.columns = new gCx<string>();
                }

                if (this.values != null && this.values.Pj() > 0)
                {
                    // The values are copied, so later changes to the builder's list don't reach
                    // the built mutation.
                    this.mutation.values = new gCx<string>(this.values.Pj());
                    this.mutation.values.wY(this.values);
                }

                if (valueList != null && valueList.Pj() > 0)
                {
                    this.mutation.valueList = valueList;
                }

                // With no key lookup, such as for the header or null-value inserts, a missing
                // value set is allowed.
                if (!this.mutation.k())
                {
                    // Empty value lists are never copied in, so an insert or update with zero
                    // values also fails here. Deletes may carry no values.
                    if (this.mutation.values == null && this.mutation.mutationType != rPk.ve.DELETE)
                    {
                        throw new MelmeTro.RSBException("WriteMutation", "You need to pass a set of values for insert and update mutation types.");
                    }
                }

                s = this.mutation;
                return s;
            }
        }
    }
}
