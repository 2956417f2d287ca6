using System;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Security;
using System.Web;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Transactions;
namespace App.Events
{
    /// <summary>
    /// A schema manager class for connection. In case that the schema names may be not compliant to Dts meta data, this schema manager will generate a new name for the one impossible to be used by Dts meta data directly.
    /// Besides, the this class can also managed the temporary names constructed by driver.
    /// </summary>
    internal class IdentifierMap
    {
        /// <summary>
        /// The forward name map between the schema name received and the  schema name available by Dts meta data directly.
        /// </summary>
        internal StringMap<string, string> forwardNames = null;    // Key--hive name, Value--sqlserver name

        /// <summary>
        /// The backward name map between the the schema name available by Dts meta data directly and the schema name received.
        /// </summary>
        internal StringMap<string, string> usedNames = null; // Key--sqlserver name, Value--hive name

        /// <summary>
        /// The map between the table names received and their alias names.
        /// </summary>
        internal StringMap<string, string> reverseNames = null;    // Key--table name, Value--alias name

        /// <summary>
        /// The backward name map between the the schema name available by Dts meta data directly and the temporary schema name received.
        /// </summary>
        internal StringMap<string, string> scratchNames = null; // Key--sqlserver name, Value--hive name

        /// <summary>
        /// Constructor
        /// </summary>
        public IdentifierMap()
        {
            this.forwardNames = new StringMap<string, string>();
            this.usedNames = new StringMap<string, string>();
            this.reverseNames = new StringMap<string, string>();
            this.scratchNames = new StringMap<string, string>();
        }

        /// <summary>
        /// Get the schema name tailored for Dts meta data from the given column description.
        /// </summary>
        /// <param name="columnDesc">The given column description.</param>
        /// <returns>The schema name tailored.</returns>
        public string UniqueName(IColumnDescriptor columnDesc)
        {
            string columnName = this.forwardNames.s(columnDesc.i());

            if (KeywordValidator.gx(columnName))
            {
                try
                {
                    if (columnDesc.EM())
                    {
                        if (columnDesc.K().ToLower().Equals(columnDesc.i().ToLower()))
                        {
                            columnName = columnDesc.i();
                            int i = 1;
                            while (usedNames.ContainsKey(columnName.ToLower()))
                            {
                                columnName = columnDesc.i() + "_" + i;
                                i++;
                            }
                        }
                        else
                        {
                            columnName = columnDesc.i();
                        }
                    }
                    else
                    {
                        columnName = columnDesc.K();
                        int i = 1;
                        while (usedNames.ContainsKey(columnName.ToLower()))
                        {
                            columnName = columnDesc.i() + "_" + i;
                            i++;
                        }
                    }
                }
                catch (System.Exception)
                {
                    columnName = columnDesc.K();
                }

                this.forwardNames.D(columnDesc.i(), columnName);
                this.usedNames.D(columnName.ToLower(), columnDesc.i());
            }

            return columnName;
        }

        /// <summary>
        /// Get the hive schema name from the given schema name at SQL Server side.
        /// </summary>
        /// <param name="hiveName">SQL Server schema name.</param>
        /// <returns>Hive schema name.</returns>
        public string GetSourceName(string hiveName)
        {
            string columnName = this.usedNames.s(hiveName.ToLower());

            if (KeywordValidator.gx(columnName))
            {
                columnName = hiveName;
            }

            return columnName;
        }

        public void AddAlias(string tableName, string aliasName)
        {
            this.reverseNames.D(tableName.ToLower(), aliasName);
        }

        public string GetAlias(string tableName)
        {
            string aliasName = this.reverseNames.s(tableName.ToLower());

            if (!KeywordValidator.gx(aliasName))
            {
                return aliasName;
            }
            else
            {
                return tableName;
            }
        }
    }
}
