using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Microsoft.Win32;
using System.Security;


namespace DataProvider
{
    /// <summary>
    /// Represents a stored procedure that is exposed through the driver as a static view.
    /// </summary>
    internal class ProcedureInfo
    {
        // NESTED TYPES

        private struct ParameterInfo2
        {
            public string Name;
            public string Values;
            public string DefaultValue;
            public string Description;
            public string DataType;
            public bool IsRequired;
            public bool SupportsStreams;
        }

        // FIELDS

        private string name;
        private string description;
        /// <summary>
        /// Parameters are kept in the order their rows were read. Every index-based getter below
        /// uses positions in this list.
        /// </summary>
        private List<ParameterInfo2> parameters = new List<ParameterInfo2>();

        // CONSTRUCTORS

        /// <summary>
        /// Initializes a new instance of the <see cref="ProcedureInfo" /> class using the specified name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="description">The description.</param>
        public ProcedureInfo(string name, string description)
        {
            // Save state.
            this.name = name;
            this.description = description;
        }

        // METHODS (STATIC)

        /// <summary>
        /// Converts the specified Pascal-cased string into a display-ready version of the same string.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns></returns>
        public static string SplitCamelCase(string item)
        {
            // Splits before each capital that is followed by a lowercase letter, so runs of
            // capitals stay together. For example "SchemaDirectory" becomes "Schema Directory" and
            // "IDValue" becomes "ID Value". Null or empty input returns null, not an empty string.
            string result;

            // Use the capital letters within the specified item as boundaries to separate words.

            if (!string.IsNullOrEmpty(item))
            {
                StringBuilder builder = new StringBuilder();

                for (int i = 0; i < item.Length; i++)
                {
                    // The last character has no successor, so it never starts a new word.
                    bool nextCharIsLower = i < item.Length - 1 ? char.IsLower(item[i + 1]) : false;

                    if (char.IsUpper(item[i]) && nextCharIsLower)
                    {
                        builder.Append(" ");
                    }

                    builder.Append(item[i]);
                }

                // Removes the space added before a leading capital, for example " Schema
                // Directory" becomes "Schema Directory".
                result = builder.ToString().Trim(new char[] { ' ' });
            }
            else
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Passes no procedure table, so the name and description come from the first parameter
        /// row. Passes no catalog, so a SchemaDirectory default resolves to the install folder plus
        /// "\db".
        /// </summary>
        public static ProcedureInfo LoadProcedure(string prefix, DataTable parameterInfo)
        {
            return ReadProcedure(prefix, null, parameterInfo, null);
        }
        /// <summary>
        /// Creates a new view based on the specified parameters.
        /// </summary>
        /// <param name="prefix">The view prefix.</param>
        /// <param name="procedureInfo">The procedure information.</param>
        /// <param name="parameterInfo">The parameter information that is used to filter parameters.</param>
        /// <param name="filteredCatalog">The name of the filtered catalog. (Used for replacing the %SchemaDirectory% value)</param>
        /// <returns></returns>
        public static ProcedureInfo ReadProcedure(string prefix, DataTable procedureInfo, DataTable parameterInfo, string filteredCatalog)
        {
            // A missing or empty parameter table returns null, even when procedure info is
            // supplied.
            if ((parameterInfo == null) || (parameterInfo.Rows.Count <= 0))
            {
                return null;
            }

            ProcedureInfo item = null;
            string catalogName = null;
            string schemaName = null;
            string procedureName = null;
            if (procedureInfo != null)
            {
                // Only the first row of the procedure table is used.
                catalogName = procedureInfo.Rows[0]["CatalogName"] as string;
                schemaName = procedureInfo.Rows[0]["SchemaName"] as string;
                procedureName = procedureInfo.Rows[0]["ProcedureName"] as string;
                string procedureDescription = procedureInfo.Rows[0]["Description"] as string;
                // A procedure row without a name rejects the whole procedure.
                if (string.IsNullOrEmpty(procedureName))
                {
                    return null;
                }
                item = new ProcedureInfo(procedureName, procedureDescription);
            }

            foreach (DataRow current in parameterInfo.Rows)
            {
                string rowCatalogName = current["CatalogName"] as string;
                string rowSchemaName = current["SchemaName"] as string;
                string rowProcedureName = current["ProcedureName"] as string;
                // Without a procedure table, the first parameter row supplies the name and
                // description. Later rows are then not compared against it.
                if (item == null)
                {
                    item = new ProcedureInfo(rowProcedureName, current["ProcedureDescription"] as string);
                }
                if (procedureInfo != null)
                {
                    // With a procedure table, one row from a different catalog, schema or
                    // procedure makes the whole result null. The row is not just skipped.
                    // Comparisons ignore case.
                    if (string.IsNullOrEmpty(rowCatalogName) || !rowCatalogName.Equals(catalogName, StringComparison.OrdinalIgnoreCase))
                    {
                        return null;
                    }
                    if (string.IsNullOrEmpty(rowSchemaName) || !rowSchemaName.Equals(schemaName, StringComparison.OrdinalIgnoreCase))
                    {
                        return null;
                    }
                    if (string.IsNullOrEmpty(rowProcedureName) || !rowProcedureName.Equals(procedureName, StringComparison.OrdinalIgnoreCase))
                    {
                        return null;
                    }
                }
                string columnName = current["ColumnName"] as string;
                string defaultValue = current["Default"] as string;
                string values = current["Values"] as string;
                // These casts need non-null boolean and integer values. A DBNull value throws
                // InvalidCastException.
                bool isRequired = (bool)current["IsRequired"];
                string description = current["Description"] as string;
                string dataTypeName = current["DataTypeName"] as string;
                bool supportsStreams = (bool)current["SupportsStreams"];
                int direction = (int)current["Direction"];

                // Skip the iterator key and every parameter that is not an input.
                if (columnName.ToLower().Equals("iterator@key"))
                {
                    continue;
                }
                // Only direction 1 is kept as an input parameter. All other directions are
                // dropped.
                if (direction != 1)
                {
                    continue;
                }

                if (string.Equals(columnName, "SchemaDirectory", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Looks under the native registry view first, then under Wow6432Node. The
                    // unnamed default value of the key holds the install path.
                    RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\" + prefix);
                    if (key == null)
                    {
                        key = Registry.LocalMachine.OpenSubKey(@"Software\Wow6432Node\" + prefix);
                    }
                    if (key != null)
                    {
                        string installPath = key.GetValue(null) as string;
                        if (!string.IsNullOrEmpty(installPath))
                        {
                            // For example, install path P with catalog "Sales" gives "P\db\Sales".
                            // Without a catalog it gives "P\db".
                            if (!string.IsNullOrEmpty(filteredCatalog))
                            {
                                defaultValue = string.Format(@"{0}\db\{1}", installPath, filteredCatalog);
                            }
                            else
                            {
                                defaultValue = string.Format(@"{0}\db", installPath);
                            }
                        }
                    }
                }
                // If no key or install path is found, the Default column value is kept unchanged.
                item.AddParameter(columnName, values, defaultValue, description, isRequired, dataTypeName, supportsStreams);
            }

            return item;
        }

        // PROPERTIES

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public string ProcedureName()
        {
            return name;
        }
        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>The description.</value>
        public string ProcedureDescription()
        {
            return description;
        }

        // METHODS (INSTANCE)

        /// <summary>
        /// Adds a parameter to the view has the specified constraints.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="values">The values.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <param name="description">The description.</param>
        /// <param name="isRequired">if set to <c>true</c> the parameter is required.</param>
        /// <param name="dataTypeName">Name of the data type.</param>
        /// <param name="supportsStreams">if set to <c>true</c> stream values are supported.</param>
        public void AddParameter(string name, string values, string defaultValue, string description, bool isRequired, string dataTypeName, bool supportsStreams)
        {
            ParameterInfo2 rp;
            rp = new ParameterInfo2();
            rp.Name = name;
            rp.Values = values;
            rp.DefaultValue = defaultValue;
            rp.Description = description;
            rp.IsRequired = isRequired;
            rp.DataType = dataTypeName;
            rp.SupportsStreams = supportsStreams;
            // Save the specified parameters.
            parameters.Add(rp);
        }
        /// <summary>
        /// Gets the number of parameters within this instance.
        /// </summary>
        /// <returns></returns>
        public int GetParameterCount()
        {
            return parameters.Count;
        }
        /// <summary>
        /// Gets the name of the parameter at the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        public string GetParameterName(int index)
        {
            string str;
            // An index out of range returns null instead of throwing. The other getters do the
            // same, returning null or false.
            if ((index > -1) && (index < parameters.Count))
            {
                str = parameters[index].Name;
            }
            else
            {
                str = null;
            }
            return str;
        }
        /// <summary>
        /// Gets the display-ready name of the parameter at the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        public string GetParameterDisplayName(int index)
        {
            string str;
            if ((index > -1) && (index < parameters.Count))
            {
                str = SplitCamelCase(parameters[index].Name);
            }
            else
            {
                str = null;
            }
            return str;
        }
        /// <summary>
        /// Gets the possible values of the parameter at the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        public string[] GetParameterValues(int index)
        {
            string[] array = null;
            if ((index > -1) && (index < parameters.Count))
            {
                string str = parameters[index].Values;
                if (str != null)
                {
                    // Splits on commas and trims spaces, for example "A, B ,C" gives
                    // {"A","B","C"}. An empty string gives one empty entry. A null Values field
                    // gives null.
                    string[] strArray = str.Split(new char[] { ',' });
                    List<string> result = new List<string>();
                    foreach (string value in strArray)
                    {
                        result.Add(value.Trim(new char[] { ' ' }));
                    }
                    array = result.ToArray();
                }
            }
            return array;
        }
        /// <summary>
        /// Gets the default value of the parameter at the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        public string GetParameterDefault(int index)
        {
            string str;
            if ((index > -1) && (index < parameters.Count))
            {
                str = parameters[index].DefaultValue;
            }
            else
            {
                str = null;
            }
            return str;
        }
        /// <summary>
        /// Gets the description of the parameter at the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        public string GetParameterDescription(int index)
        {
            string str;
            if ((index > -1) && (index < parameters.Count))
            {
                str = parameters[index].Description;
            }
            else
            {
                str = null;
            }
            return str;
        }
        /// <summary>
        /// Gets a value indicating whether the parameter at the specified index is required.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        public bool IsParameterRequired(int index)
        {
            bool flag;
            if ((index > -1) && (index < parameters.Count))
            {
                flag = parameters[index].IsRequired;
            }
            else
            {
                flag = false;
            }
            return flag;
        }
        /// <summary>
        /// Gets a value indicating whether the parameter at the specified index supports streams.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        public bool SupportsParameterStreams(int index)
        {
            bool flag;
            if ((index > -1) && (index < parameters.Count))
            {
                flag = parameters[index].SupportsStreams;
            }
            else
            {
                flag = false;
            }
            return flag;
        }
        /// <summary>
        /// Gets the type of the parameter at the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        public string GetParameterDataType(int index)
        {
            string str;
            if ((index > -1) && (index < parameters.Count))
            {
                str = parameters[index].DataType;
            }
            else
            {
                str = null;
            }
            return str;
        }

        // OVERRIDES

        /// <summary>
        /// Returns the display-ready name of this instance.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Shown in lists, so it uses the spaced form. A null or empty name gives null.
            return SplitCamelCase(name);
        }
    }
}
