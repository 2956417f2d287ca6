/*
 * Adapts the shared BaseProvider data-access layer to SQL Server reached through the
 * "System.Data.CData.SQL" driver. It reports connection keys and capabilities, builds sp_rename
 * statements, and rewrites queries that have both a limit and an offset into ROW_NUMBER() form. It
 * builds a table of type mappings that changes with the server's major version, maps SQL type
 * names to numeric codes, and converts parameter values, including SQL Server date range checks.
 * EnsureChangeTracking sets a flag that CreateCommandBuilder reads, and the builder is cached on
 * first use. So the change-tracking check must run before the first CreateCommandBuilder call to
 * have any effect.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;

namespace ConnectionProperties
{
    /// <summary>
    /// Provider for the "System.Data.CData.SQL" invariant name; IsSqlProvider matches that name,
    /// and CreateProviderInfo builds its driver factory from it.
    /// </summary>
    internal class SqlServerDataAccess2 : BaseProvider
    {
        /// <summary>
        /// Chooses the builder pair in CreateCommandBuilder. The constructor sets it to true, and
        /// EnsureChangeTracking sets it to false only when the table has Change Tracking but not
        /// Change Data Capture.
        /// </summary>
        private bool useChangeDataCapture;
        /// <summary>
        /// Upper bound used by ConvertParameterValue; it has no fractional seconds.
        /// </summary>
        private static DateTime maxSqlDateTime;
        /// <summary>
        /// Lower bound used by ConvertParameterValue. A DateTime earlier than this is rejected or
        /// turned to null, depending on the flags.
        /// </summary>
        private static DateTime minSqlDateTime;
        /// <summary>
        /// Runs once per process, before the first use of the type, so both bounds are set before
        /// any ConvertParameterValue call.
        /// </summary>
        static SqlServerDataAccess2()
        {
            // Max supported SQL Server date time
            maxSqlDateTime = new System.DateTime(9999, 12, 31, 23, 59, 59, 0);
            // Min supported SQL Server date time
            minSqlDateTime = new System.DateTime(1753, 1, 1, 0, 0, 0, 0);
        }

        /// <summary>
        /// Cached on the first CreateCommandBuilder call and returned unchanged afterwards,
        /// whatever arguments later calls pass.
        /// </summary>
        private CommandBuilder2 commandBuilder;
        public SqlServerDataAccess2(ConnectionInfo connection) : base(connection)
        {
            // Starts in Change Data Capture mode until EnsureChangeTracking finds otherwise.
            this.useChangeDataCapture = true;
        }

        /// <summary>
        /// Returns true only for a non-empty name that equals the driver invariant name, ignoring
        /// case. A null or empty name returns false without comparing.
        /// </summary>
        public static bool IsSqlProvider(string providerName)
        {
            bool result;
            result = !PropertyNameValidator.IsNullOrEmpty(providerName) && PropertyNameValidator.EqualsIgnoreCase(providerName, "System.Data.CData.SQL");
            return result;
        }

        /// <summary>
        /// Starts from the base capabilities, overrides the SQL Server specific entries, and stores
        /// the result in the capabilities field. The returned object and the field are the same
        /// instance, so later changes to one show in the other.
        /// </summary>
        public override ProviderCapabilities GetProviderSettings()
        {
            this.capabilities = base.GetProviderSettings();
            ProviderCapabilities settings = this.capabilities;
            // Connection-string keys, in lower case, that carry the server or the database name.
            string[] keys = new string[4];
            keys[0] = "database";
            keys[1] = "data source";
            keys[2] = "initial catalog";
            keys[3] = "server";
            settings.ConnectionKeys = keys;
            // Identifiers are quoted in square brackets, as in [dbo].[Orders].
            this.capabilities.QuoteStyle = ProviderCapabilities.BracketQuotes;
            this.capabilities.SupportsTransactions = true;
            this.capabilities.SupportsBatching = true;
            ProviderCapabilities result = this.capabilities;
            return result;
        }

        public override string GetProviderName()
        {
            // Fixed name for this provider; it does not depend on the connection.
            string name = "CDataSQLServerDataAccess";
            return name;
        }

        /// <summary>
        /// Builds the command builder on the first call only. The choice follows this table: Change
        /// Data Capture mode with incremental true gives CdcCommandBuilder, with incremental false
        /// it gives BasicCommandBuilder. Change Tracking mode gives CdcBatchCommandBuilder or
        /// BasicBatchCommandBuilder. Only the builders for the incremental case receive the two
        /// options. Arguments of later calls are ignored because the cached builder is returned.
        /// </summary>
        public override CommandBuilder2 CreateCommandBuilder(bool incremental, bool firstOption, bool secondOption)
        {
            if (null == this.commandBuilder)
            {
                if (this.useChangeDataCapture)
                {
                    if (incremental)
                    {
                        this.commandBuilder = new CdcCommandBuilder(this, firstOption, secondOption);
                    }
                    else
                    {
                        this.commandBuilder = new BasicCommandBuilder(this);
                    }
                }
                else
                {
                    if (incremental)
                    {
                        this.commandBuilder = new CdcBatchCommandBuilder(this, firstOption, secondOption);
                    }
                    else
                    {
                        this.commandBuilder = new BasicBatchCommandBuilder(this);
                    }
                }
            }

            return this.commandBuilder;
        }

        /// <summary>
        /// A RenameTarget whose target is a table or a column becomes an sp_rename call. Every
        /// other input, including null, a non-rename statement or a rename of another kind of
        /// object, is parsed, passed to the query interceptor if one is set, and formatted through
        /// BuildPagedQuery.
        /// </summary>
        public override string GetRenameStatement(ParameterSetSource statement)
        {
            if (null != statement && statement is RenameTarget)
            {
                RenameTarget rename = (RenameTarget)statement;
                string[] args;
                if (rename.GetTarget() is TableObject)
                {
                    TableObject table = (TableObject)rename.GetTarget();
                    // Both names go inside N'...' literals, so every single quote in them must be
                    // doubled by EscapeQuotes.
                    string tableFormat = "EXEC sp_rename N'{0}', N'{1}'";
                    args = new string[2];
                    args[0] = this.EscapeQuotes(this.GetTableName(rename.GetSourceName()));
                    // The new name is unquoted first because sp_rename takes its second argument
                    // literally; left as is, the brackets would become part of the new table name.
                    args[1] = this.EscapeQuotes(this.Unquote(table.GetNewName().GetText()));
                    return PropertyNameValidator.Format(tableFormat, args);
                }

                if (rename.GetTarget() is ColumnObject)
                {
                    ColumnObject column = (ColumnObject)rename.GetTarget();
                    // The old name is the table name, a dot and the bracket-quoted column, escaped
                    // as a whole. For example, table Orders and column Ship'To give
                    // Orders.[Ship''To] when the quoter uses brackets.
                    string oldColumnName = this.EscapeQuotes(this.GetTableName(rename.GetSourceName()) + "." + this.identifierQuoter.Quote(this.EncodeIdentifier(column.GetOldColumn().GetName())));
                    // The third argument 'COLUMN' tells sp_rename that the first argument names a
                    // column, not a table.
                    string columnFormat = "EXEC sp_rename N'{0}', N'{1}', 'COLUMN'";
                    args = new string[2];
                    args[0] = oldColumnName;
                    // Only the bare column name is passed as the new name, again unquoted so
                    // brackets are not kept literally.
                    args[1] = this.EscapeQuotes(this.Unquote(column.GetNewColumn().GetName()));
                    return PropertyNameValidator.Format(columnFormat, args);
                }
            }

            // Fallback path for anything that is not a table or column rename.
            SqlParser parser = new SqlParser(statement);
            if (null != this.queryInterceptor)
            {
                // The interceptor can change the parsed statement before it is formatted.
                this.queryInterceptor.Intercept(parser);
            }

            // A new QueryOptions is passed as the translator that BuildPagedQuery hands to
            // SqlFormatter2.ForTranslator.
            QueryOptions options = new QueryOptions();
            string result = this.BuildPagedQuery(parser, this.identifierQuoter, options);
            return result;
        }

        /// <summary>
        /// Doubles every single quote so the text can sit inside a T-SQL string literal; for
        /// example, O'Neil becomes O''Neil. Null or empty text is returned unchanged.
        /// </summary>
        private string EscapeQuotes(string text)
        {
            string result;
            if (PropertyNameValidator.IsNullOrEmpty(text))
            {
                result = text;
            }
            else
            {
                SqlTextBuilder builder = new SqlTextBuilder();
                for (int index = 0; index < text.Length; index++)
                {
                    char current = text[index];
                    if ('\'' == current)
                    {
                        // The extra copy appended before the normal one is what turns ' into ''.
                        builder.Append(current);
                    }

                    builder.Append(current);
                }

                result = builder.ToString();
            }
            return result;
        }

        /// <summary>
        /// Encodes a column name with square bracket delimiters through the shared
        /// IdentifierEncoder. If encoding fails, the error is logged and the raw name is returned,
        /// so the rename statement is still built.
        /// </summary>
        private string EncodeIdentifier(string name)
        {
            try
            {
                return IdentifierEncoder.GetInstance().Encode(name, "[", "]");
            }
            catch (Exception ex)
            {
                int level = GenericDataAccess.ErrorLevel;
                string format = "Unable to encode identity '{0}' string. Error: {1}";
                object[] args = new object[2];
                args[0] = name;
                args[1] = ex.Message;
                Log(level, format, args);
                return name;
            }
        }

        /// <summary>
        /// Change Data Capture is checked first, so a table with both features uses the CDC
        /// builders. Both checks log their own errors and report false, so a failing query moves on
        /// to the next check or to the exception. Because the command builder is cached, this must
        /// run before the first CreateCommandBuilder call.
        /// </summary>
        public override void EnsureChangeTracking(TableName table)
        {
            if (this.IsChangeDataCaptureEnabled(table))
            {
                this.useChangeDataCapture = true;
                Log(2, "Verified ChangeDataCapture is enabled for " + table.GetFullName(), new object[0]);
            }
            else
            {
                if (this.IsChangeTrackingEnabled(table))
                {
                    // The false value switches CreateCommandBuilder to the Batch-named builders.
                    this.useChangeDataCapture = false;
                    Log(2, "Verified ChangeTracking is enabled for " + table.GetFullName(), new object[0]);
                }
                else
                {
                    // Neither feature was found, or both checks failed, so replication cannot go
                    // on for this table.
                    throw new QueueException("Replicate", "Please enable the SQL Server Change Data Capture or SQL Server Change Tracking When ReplicationType is set to ChangeDataCapture");
                }
            }
        }

        /// <summary>
        /// Ignores the provider name, connection string and properties, and always creates the
        /// factory for the fixed driver name.
        /// </summary>
        protected internal override DriverFactory CreateProviderInfo(string providerName, string connectionString, ContextVariables<string, string> properties)
        {
            DriverFactory factory = DriverFactory.Create("System.Data.CData.SQL");
            return factory;
        }

        /// <summary>
        /// Builds the type mapping list in a fixed order. Several entries share a GenericName but
        /// differ in MaxSize and IsPreferred, such as a length-limited nvarchar and an
        /// nvarchar(max) form. Three blocks depend on the server's major version: servers up to
        /// version 8 get no max-length or XML entries, get image for both binary generic types, and
        /// get datetime2 forms for DATE and TIME.
        /// </summary>
        protected internal override ItemList BuildDataTypes()
        {
            ItemList types = new ItemList();
            // Stays 0 if the version lookup fails, and 0 falls into the version 8 or lower
            // branches below.
            int serverVersion = 0;
            try
            {
                serverVersion = this.GetServerVersion().Major;
            }
            catch (Exception ex)
            {
                object[] args;
                int level = GenericDataAccess.ErrorLevel;
                string format = "[Sql Server] Retrieveing server version is failed. Error:{0}";
                args = new object[1];
                args[0] = PropertyNameValidator.GetMessage(ex);
                Log(level, format, args);
            }

            // Length-limited nvarchar, up to 4000 characters, used for VARCHAR and not marked
            // preferred. TypeCode 16 is the code that MapSqlTypeToCode returns for nvarchar.
            TypeMapping nvarcharType = new TypeMapping()
            {
                TypeName = "nvarchar",
                TypeCode = 16,
                MaxSize = 4000,
                CreateFormat = "nvarchar({0})",
                CreateParams = "length",
                GenericName = "VARCHAR",
                IsPreferred = false,
                IsSimple = true,
                DefaultPrecision = null,
                DefaultScale = null,
                Aliases = new string[]
                {
                    "nvarchar",
                    "varchar"
                }
            };
            types.Add(nvarcharType);
            // Length-limited nchar for CHAR; TypeCode 23 is the code MapSqlTypeToCode gives char
            // and nchar.
            TypeMapping ncharType = new TypeMapping()
            {
                TypeName = "nchar",
                TypeCode = 23,
                MaxSize = 4000,
                CreateFormat = "nchar({0})",
                CreateParams = "length",
                GenericName = "CHAR",
                IsPreferred = false,
                IsSimple = true,
                DefaultPrecision = null,
                DefaultScale = null,
                Aliases = new string[]
                {
                    "char",
                    "nchar"
                }
            };
            types.Add(ncharType);
            // The same version test is repeated before each version-dependent block, and each
            // gives the same answer.
            bool isLegacyServer = serverVersion <= 8;
            if (!isLegacyServer)
            {
                // Unbounded nvarchar for VARCHAR: MaxSize is int.MaxValue, the create format
                // carries no length, and the entry is marked preferred.
                TypeMapping nvarcharMaxType = new TypeMapping()
                {
                    TypeName = "nvarchar",
                    TypeCode = 16,
                    MaxSize = int.MaxValue,
                    CreateFormat = "nvarchar",
                    CreateParams = "max length",
                    GenericName = "VARCHAR",
                    IsPreferred = true,
                    IsSimple = true,
                    DefaultPrecision = null,
                    DefaultScale = null,
                    Aliases = new string[]
                    {
                        "nvarchar",
                        "varchar",
                        "char",
                        "nchar"
                    }
                };
                types.Add(nvarcharMaxType);
                // Values with the char code 23 are stored in an nvarchar column; NativeTypeCode 16
                // records the nvarchar code.
                TypeMapping ncharMaxType = new TypeMapping()
                {
                    TypeName = "nvarchar",
                    NativeTypeCode = 16,
                    TypeCode = 23,
                    MaxSize = int.MaxValue,
                    CreateFormat = "nvarchar",
                    CreateParams = "max length",
                    GenericName = "CHAR",
                    IsPreferred = true,
                    IsSimple = true,
                    DefaultPrecision = null,
                    DefaultScale = null,
                    Aliases = new string[]
                    {
                        "nvarchar",
                        "varchar",
                        "char",
                        "nchar"
                    }
                };
                types.Add(ncharMaxType);
                // XML with the same code, 65537, that GetColumnSize returns for XML columns.
                // MapSqlTypeToCode itself maps the name xml to the default 16.
                TypeMapping xmlType = new TypeMapping()
                {
                    TypeName = "XML",
                    NativeTypeCode = 65537,
                    TypeCode = 65537,
                    MaxSize = int.MaxValue,
                    CreateFormat = "XML",
                    CreateParams = null,
                    GenericName = "XML",
                    IsPreferred = true,
                    IsSimple = true,
                    DefaultPrecision = null,
                    DefaultScale = null
                };
                types.Add(xmlType);
            }

            // Bit has size 1; CreateProcedureParameter forces the precision of bit parameters to
            // the same value.
            TypeMapping bitType = new TypeMapping()
            {
                TypeName = "bit",
                TypeCode = 3,
                MaxSize = 1,
                CreateFormat = "bit",
                CreateParams = null,
                GenericName = "BIT",
                IsPreferred = true,
                IsSimple = true,
                DefaultPrecision = null,
                DefaultScale = null,
                Aliases = new string[]
                {
                    "bit"
                }
            };
            types.Add(bitType);
            isLegacyServer = serverVersion <= 8;
            if (!isLegacyServer)
            {
                // Non-legacy binary family: fixed binary(n) up to 8000 bytes, varbinary(n) up to
                // 4000 bytes, and two unbounded varbinary forms marked preferred.
                TypeMapping binaryType = new TypeMapping()
                {
                    TypeName = "binary",
                    TypeCode = 1,
                    MaxSize = 8000,
                    CreateFormat = "binary({0})",
                    CreateParams = "length",
                    GenericName = "BINARY",
                    IsPreferred = false,
                    IsSimple = true,
                    DefaultPrecision = null,
                    DefaultScale = null
                };
                types.Add(binaryType);
                TypeMapping binaryMaxType = new TypeMapping()
                {
                    TypeName = "varbinary",
                    TypeCode = 1,
                    MaxSize = int.MaxValue,
                    CreateFormat = "varbinary",
                    CreateParams = "max length",
                    GenericName = "BINARY",
                    IsPreferred = true,
                    IsSimple = true,
                    DefaultPrecision = null,
                    DefaultScale = null
                };
                types.Add(binaryMaxType);
                TypeMapping varbinaryType = new TypeMapping()
                {
                    TypeName = "varbinary",
                    TypeCode = 1,
                    MaxSize = 4000,
                    CreateFormat = "varbinary({0})",
                    CreateParams = "length",
                    GenericName = "VARBINARY",
                    IsPreferred = false,
                    IsSimple = true,
                    DefaultPrecision = null,
                    DefaultScale = null,
                    Aliases = new string[]
                    {
                        "image",
                        "varbinary"
                    }
                };
                types.Add(varbinaryType);
                TypeMapping varbinaryMaxType = new TypeMapping()
                {
                    TypeName = "varbinary",
                    TypeCode = 1,
                    MaxSize = int.MaxValue,
                    CreateFormat = "varbinary",
                    CreateParams = "max length",
                    GenericName = "VARBINARY",
                    IsPreferred = true,
                    IsSimple = true,
                    DefaultPrecision = null,
                    DefaultScale = null,
                    Aliases = new string[]
                    {
                        "image",
                        "varbinary"
                    }
                };
                types.Add(varbinaryMaxType);
            }
            else
            {
                // Legacy servers use image for both the BINARY and the VARBINARY generic types,
                // with no length parameter.
                TypeMapping binaryMaxType = new TypeMapping()
                {
                    TypeName = "image",
                    TypeCode = 1,
                    MaxSize = int.MaxValue,
                    CreateFormat = "image",
                    CreateParams = null,
                    GenericName = "BINARY",
                    IsPreferred = true,
                    IsSimple = true,
                    DefaultPrecision = null,
                    DefaultScale = null,
                    Aliases = new string[]
                    {
                        "image",
                        "binary"
                    }
                };
                types.Add(binaryMaxType);
                TypeMapping varbinaryMaxType = new TypeMapping()
                {
                    TypeName = "image",
                    TypeCode = 1,
                    MaxSize = int.MaxValue,
                    CreateFormat = "image",
                    CreateParams = null,
                    GenericName = "VARBINARY",
                    IsPreferred = true,
                    IsSimple = true,
                    DefaultPrecision = null,
                    DefaultScale = null,
                    Aliases = new string[]
                    {
                        "image",
                        "varbinary"
                    }
                };
                types.Add(varbinaryMaxType);
            }

            // For bigint, int and smallint, MaxSize equals the number of decimal digits in the
            // type's largest value: 19, 10 and 5.
            TypeMapping bigintType = new TypeMapping()
            {
                TypeName = "bigint",
                TypeCode = 12,
                MaxSize = 19,
                CreateFormat = "bigint",
                CreateParams = null,
                GenericName = "BIGINT",
                IsPreferred = true,
                IsSimple = true,
                DefaultPrecision = null,
                DefaultScale = null
            };
            types.Add(bigintType);
            TypeMapping intType = new TypeMapping()
            {
                TypeName = "int",
                TypeCode = 11,
                MaxSize = 10,
                CreateFormat = "int",
                CreateParams = null,
                GenericName = "INTEGER",
                IsPreferred = true,
                IsSimple = true,
                DefaultPrecision = null,
                DefaultScale = null
            };
            types.Add(intType);
            TypeMapping smallintType = new TypeMapping()
            {
                TypeName = "smallint",
                TypeCode = 10,
                MaxSize = 5,
                CreateFormat = "smallint",
                CreateParams = null,
                GenericName = "SMALLINT",
                IsPreferred = true,
                IsSimple = true,
                DefaultPrecision = null,
                DefaultScale = null
            };
            types.Add(smallintType);
            // TypeCode 1014 differs from NativeTypeCode 14, the code MapSqlTypeToCode gives
            // tinyint, and the generic name marks the type as unsigned.
            TypeMapping tinyintType = new TypeMapping()
            {
                TypeName = "tinyint",
                NativeTypeCode = 14,
                TypeCode = 1014,
                MaxSize = 5,
                CreateFormat = "tinyint",
                CreateParams = null,
                GenericName = "UNSIGNED TINYINT",
                IsPreferred = true,
                IsSimple = true,
                DefaultPrecision = null,
                DefaultScale = null
            };
            types.Add(tinyintType);
            // float(24) stores a 4-byte real in SQL Server. TypeCode 15 matches the code
            // MapSqlTypeToCode gives real.
            TypeMapping floatType = new TypeMapping()
            {
                TypeName = "float",
                TypeCode = 15,
                MaxSize = 24,
                CreateFormat = "float({0})",
                CreateParams = "precision",
                GenericName = "FLOAT",
                IsPreferred = true,
                IsSimple = true,
                DefaultPrecision = null,
                DefaultScale = null,
                Aliases = new string[]
                {
                    "float",
                    "real"
                }
            };
            types.Add(floatType);
            // float(53) stores an 8-byte value for DOUBLE. TypeCode 8 matches the code
            // MapSqlTypeToCode gives float.
            TypeMapping doubleType = new TypeMapping()
            {
                TypeName = "float",
                TypeCode = 8,
                MaxSize = 53,
                CreateFormat = "float({0})",
                CreateParams = "precision",
                GenericName = "DOUBLE",
                IsPreferred = true,
                IsSimple = true,
                DefaultPrecision = null,
                DefaultScale = null,
                Aliases = new string[]
                {
                    "double",
                    "float"
                }
            };
            types.Add(doubleType);
            // The only entry with default precision and scale. IsSimple is false because the
            // create format needs two parameters, for example decimal(38,0) when none are given.
            TypeMapping decimalType = new TypeMapping()
            {
                TypeName = "decimal",
                TypeCode = 7,
                MaxSize = 38,
                CreateFormat = "decimal({0},{1})",
                CreateParams = "precision, scale",
                GenericName = "DECIMAL",
                IsPreferred = true,
                IsSimple = false,
                DefaultPrecision = "38",
                DefaultScale = "0",
                Aliases = new string[]
                {
                    "decimal",
                    "money",
                    "numeric"
                }
            };
            types.Add(decimalType);
            isLegacyServer = serverVersion <= 8;
            if (!isLegacyServer)
            {
                // Native date and time(scale) types on servers newer than version 8.
                TypeMapping dateType = new TypeMapping()
                {
                    TypeName = "date",
                    TypeCode = 5,
                    MaxSize = 3,
                    CreateFormat = "date",
                    CreateParams = null,
                    GenericName = "DATE",
                    IsPreferred = true,
                    IsSimple = true,
                    DefaultPrecision = null,
                    DefaultScale = null,
                    Aliases = new string[]
                    {
                        "date"
                    }
                };
                types.Add(dateType);
                TypeMapping timeType = new TypeMapping()
                {
                    TypeName = "time",
                    TypeCode = 17,
                    MaxSize = 7,
                    CreateFormat = "time({0})",
                    CreateParams = "scale",
                    GenericName = "TIME",
                    IsPreferred = true,
                    IsSimple = false,
                    DefaultPrecision = null,
                    DefaultScale = null,
                    Aliases = new string[]
                    {
                        "time"
                    }
                };
                types.Add(timeType);
            }
            else
            {
                // On servers up to version 8, DATE and TIME are both mapped to datetime2(scale),
                // with the same codes 5 and 17.
                TypeMapping dateType = new TypeMapping()
                {
                    TypeName = "datetime2",
                    TypeCode = 5,
                    MaxSize = 7,
                    CreateFormat = "datetime2({0})",
                    CreateParams = "scale",
                    GenericName = "DATE",
                    IsPreferred = true,
                    IsSimple = false,
                    DefaultPrecision = null,
                    DefaultScale = null,
                    Aliases = new string[]
                    {
                        "date"
                    }
                };
                types.Add(dateType);
                TypeMapping timeType = new TypeMapping()
                {
                    TypeName = "datetime2",
                    TypeCode = 17,
                    MaxSize = 7,
                    CreateFormat = "datetime2({0})",
                    CreateParams = "scale",
                    GenericName = "TIME",
                    IsPreferred = true,
                    IsSimple = false,
                    DefaultPrecision = null,
                    DefaultScale = null,
                    Aliases = new string[]
                    {
                        "time"
                    }
                };
                types.Add(timeType);
            }

            // uniqueidentifier has a fixed size of 16 bytes.
            TypeMapping uuidType = new TypeMapping()
            {
                TypeName = "uniqueidentifier",
                TypeCode = 9,
                MaxSize = 16,
                CreateFormat = "uniqueidentifier",
                CreateParams = null,
                GenericName = "UUID",
                IsPreferred = false,
                IsSimple = false,
                DefaultPrecision = null,
                DefaultScale = null,
                Aliases = new string[]
                {
                    "uniqueidentifier"
                }
            };
            types.Add(uuidType);
            // Every datetime variant is created as datetime2(scale). Code 6 is also what
            // MapSqlTypeToCode returns for datetime, datetime2, smalldatetime and datetimeoffset.
            TypeMapping timestampType = new TypeMapping()
            {
                TypeName = "datetime2",
                TypeCode = 6,
                MaxSize = 7,
                CreateFormat = "datetime2({0})",
                CreateParams = "scale",
                GenericName = "TIMESTAMP",
                IsPreferred = true,
                IsSimple = false,
                DefaultPrecision = null,
                DefaultScale = null,
                Aliases = new string[]
                {
                    "datetime",
                    "datetime2",
                    "smalldatetime"
                }
            };
            types.Add(timestampType);
            return types;
        }

        protected internal override ProcedureArgument CreateProcedureParameter(DataRowReader row, string catalog, string defaultSchema, string objectName)
        {
            string procedureName = row.GetString("specific_name");
            string schema, parameterName;
            int typeCode, precision, direction;
            if (PropertyNameValidator.IsNullOrEmpty(procedureName))
            {
                procedureName = row.GetString("PROCEDURE_NAME");
            }

            schema = row.GetStringOrDefault("specific_schema", defaultSchema);
            parameterName = row.GetString("parameter_name");
            parameterName = parameterName.StartsWith("@") ? (parameterName.Substring(1)) : parameterName;
            typeCode = this.ResolveTypeCode(row.GetString("data_type"));
            // Precision is taken from the first column present: datetime_precision, then
            // numeric_precision, then character_maximum_length, and 2000 if none of them is
            // present.
            precision = row.GetIntOrDefault("datetime_precision", row.GetIntOrDefault("numeric_precision", row.GetIntOrDefault("character_maximum_length", 2000)));
            // Code 3 is bit, which is always given precision 1.
            if (typeCode == 3)
            {
                precision = 1;
            }

            direction = this.GetParameterDirection(row.GetString("parameter_mode"));
            int ordinal = row.GetInt("ordinal_position");
            string nameFormat = "[{0}].[{1}].[{2}].[@{3}]";
            string[] nameParts = new string[]
            {
                catalog,
                schema,
                procedureName,
                parameterName
            };
            // The type name is derived from the resolved code and precision. The scale comes
            // straight from numeric_scale.
            ProcedureArgument argument = new ProcedureArgument(ordinal, PropertyNameValidator.Format(nameFormat, nameParts), catalog, schema, procedureName, parameterName, direction, typeCode, precision, DefaultNames.GetTypeName(typeCode, precision), row.GetInt("numeric_scale"), false, false, GenericDataAccess.IsNumericType(typeCode), (string)null, (IList<string>)null);
            return argument;
        }

        /// <summary>
        /// Every schema name is accepted, including null or empty ones.
        /// </summary>
        protected internal override bool SupportsSchemaName(string schemaName)
        {
            bool supported = true;
            return supported;
        }

        /// <summary>
        /// Only a type name equal to BINARY is renamed to VARBINARY before the base mapping; all
        /// other names pass through unchanged.
        /// </summary>
        public override TypeMapping MapBinaryType(string typeName, int typeCode, int size, int scale, bool nullable)
        {
            string mappedName = typeName;
            if (PropertyNameValidator.AreEqual(typeName, "BINARY"))
            {
                mappedName = "VARBINARY";
            }

            TypeMapping mapping = base.MapBinaryType(mappedName, typeCode, size, scale, nullable);
            return mapping;
        }

        /// <summary>
        /// True only when the name matches TINYINT as PropertyNameValidator.AreEqual compares it.
        /// </summary>
        protected internal override bool IsTinyIntType(string typeName)
        {
            bool isTinyInt = PropertyNameValidator.AreEqual(typeName, "TINYINT");
            return isTinyInt;
        }

        public override void EnsureTable(TableName table, bool recreate)
        {
            // If the base call throws, the table is created with a direct CREATE TABLE instead.
            // Errors from that attempt are passed on to the caller.
            bool created = false;
            try
            {
                // The flag is set only if the base call returns normally, so any exception leads
                // to the fallback.
                base.EnsureTable(table, recreate);
                created = true;
            }
            catch (Exception)
            {
            }

            if (!created)
            {
                // The CREATE TABLE text is written by SqlWriter, rendered by SqlFormatter2 and
                // parsed back into a request for ExecuteNonQuery.
                SqlWriter writer = new SqlWriter((SqlTranslatorBase)null);
                writer.WriteCreateTable(table);
                SqlFormatter2 formatter = SqlFormatter2.Create();
                formatter.Write(writer);
                CommandRequest request = new CommandRequest(SqlParser.Parse(formatter.GetText()), 1);
                try
                {
                    this.ExecuteNonQuery(request, null, 0);
                }
                catch (Exception)
                {
                    throw;
                }
            }

        }

        /// <summary>
        /// Delegates to MapSqlTypeToCode, so unknown names resolve to 16.
        /// </summary>
        protected internal override int ResolveTypeCode(string typeName)
        {
            int typeCode = this.MapSqlTypeToCode(typeName);
            return typeCode;
        }

        public override string GetSeparator(bool quoted)
        {
            // Returns an empty separator whether or not the identifier is quoted.
            string separator = "";
            return separator;
        }

        /// <summary>
        /// Reads the Verbosity connection property. If it is empty, or if parsing throws a
        /// QueueException, the default verbosity is kept. The logger writes to the log path from
        /// the connection settings.
        /// </summary>
        protected internal override ITypeMapper CreateLogger()
        {
            string verbosityText = this.connectionSettings.GetProperty("Verbosity");
            int verbosity = GenericDataAccess.DefaultVerbosity;
            if (!PropertyNameValidator.IsNullOrEmpty(verbosityText))
            {
                try
                {
                    verbosity = PropertyNameValidator.ParseInt(verbosityText, verbosity);
                }
                catch (QueueException)
                {
                }
            }

            ITypeMapper logger;
            logger = new ConsoleLogger(this, this.connectionSettings.GetLogPath(), verbosity);
            return logger;
        }

        /// <summary>
        /// Codes 5, 6 and 27 go through the base conversion and then a SQL Server range check. Code
        /// 1 keeps the value as is, except that null becomes SqlBinary.Null. All other codes use
        /// the base conversion. The TimeSpan step at the end applies to the result of every branch.
        /// </summary>
        public override object ConvertParameterValue(object value, int typeCode, int flags)
        {
            object result = value;
            switch (typeCode)
            {
                case 5:
                case 6:
                case 27:
                    {
                        result = base.ConvertParameterValue(value, typeCode, flags);
                        if (result is DateTime)
                        {
                            DateTime dateTime = (DateTime)result;
                            // Check if date time does not fall within SQL Server date time range.
                            if (PropertyNameValidator.IsAfter(dateTime, maxSqlDateTime) || PropertyNameValidator.IsBefore(dateTime, minSqlDateTime))
                            {
                                // Check if can suppress exception.
                                if ((flags & GenericDataAccess.NullOnInvalidDate) > 0)
                                {
                                    result = null;
                                }
                                else
                                {
                                    // Throw exception because of invalid date time.
                                    string errorName = "RealDbException";
                                    string errorFormat = "Data time [{0}] does not fall within the expected range.";
                                    object[] args = new object[1];
                                    args[0] = value.ToString();
                                    throw ErrorFactory.Create(errorName, errorFormat, args);
                                }
                            }
                        }

                        break;
                    }
                case 1:
                    {
                        if (null == value)
                        {
                            // The binary case does not call the base conversion; a non-null value
                            // is passed through unchanged.
                            result = System.Data.SqlTypes.SqlBinary.Null;
                        }

                        break;
                    }
                default:
                    {
                        result = base.ConvertParameterValue(value, typeCode, flags);
                        break;
                    }
            }

            // TimeSpan results become either a string or a DateTime, depending on the TimeAsString
            // flag.
            if (result is TimeSpan)
            {
                TimeSpan time = (TimeSpan)result;
                if ((flags & GenericDataAccess.TimeAsString) > 0)
                {
                    // The TimeSpan hh specifier gives only the hours part, so days are dropped:
                    // 1.02:03:04.005 becomes "02:03:04.005".
                    result = time.ToString("hh':'mm':'ss'.'fff");
                }
                else
                {
                    // The time is placed in January 1753, with day = Days + 1. For example,
                    // 1.02:03:04.005 becomes 1753-01-02 02:03:04.005. A TimeSpan of 31 days or
                    // more, or a negative one, gives an invalid day, and the DateTime constructor
                    // throws.
                    result = new DateTime(1753, 1, time.Days + 1, time.Hours, time.Minutes, time.Seconds, time.Milliseconds);
                }
            }

            return result;
        }

        protected internal override int GetColumnSize(string typeName, int defaultSize)
        {
            int size;
            // XML gets the fixed size 65537, which matches the XML type mapping's code. Every
            // other type uses the base size.
            if (PropertyNameValidator.AreEqual("XML", typeName))
            {
                size = 65537;
            }
            else
            {
                size = base.GetColumnSize(typeName, defaultSize);
            }

            return size;
        }

        /// <summary>
        /// Paging is rewritten only when the select has both a limit and an offset greater than
        /// zero; any other statement is formatted as it stands. A paged select must have ORDER BY,
        /// because that ordering feeds ROW_NUMBER(). For example, offset 20 and limit 10 keep rows
        /// where RowNum &gt;= 21 AND RowNum &lt; 31, so rows 21 to 30.
        /// </summary>
        private string BuildPagedQuery(SqlParser parser, IdentifierCaseSettings quoter, SqlTranslatorBase translator)
        {
            ElementNode select = parser.GetSelect();
            SqlFormatter2 formatter = SqlFormatter2.ForTranslator(translator);
            formatter.SetQuoter(quoter);
            bool paged = !(null == select) && select.GetLimit() > 0 && select.GetOffset() > 0;
            if (!paged)
            {
                // Building the limit and offset support with the query generator
                string query = formatter.Format(parser.GetStatement());
                return query;
            }

            if (!(select.GetOrderBy().GetCount() > 0))
            {
                string error = "SQL Server requires OrderBy clause to be set when Limit is used.";
                throw new Exception(error);
            }

            int offset = select.GetOffset();
            int limit = select.GetLimit();
            select.SetLimitValue(new ColumnDefinition(FilterOperator.Number, (select.GetLimit() + offset).ToString()));
            select.SetLimitValue(new ColumnDefinition(FilterOperator.Number, limit.ToString()));
            SqlTextBuilder builder = new SqlTextBuilder();
            ColumnCollection<ColumnDefinition2> columns = select.GetColumns();
            // Outer shape: SELECT RowConstrainedResult.cols FROM (SELECT ROW_NUMBER() OVER (ORDER
            // BY ...) AS RowNum, InnerQueryResult.cols FROM (inner) AS InnerQueryResult) AS
            // RowConstrainedResult. Both column lists come from the same select list.
            builder.Append("SELECT ").Append(this.BuildColumnList(columns, "RowConstrainedResult", quoter)).Append(" FROM (SELECT ROW_NUMBER() OVER (").Append(this.BuildOrderByClause(select, quoter)).Append(") AS RowNum, ");
            builder.Append(this.BuildColumnList(columns, "InnerQueryResult", quoter)).Append(" FROM ");
            // ORDER BY, limit and offset are removed on the cloned node. SQL Server does not allow
            // ORDER BY in a derived table without TOP or OFFSET, and the row range is applied
            // outside.
            ElementNode inner = (ElementNode)select.Clone();
            inner.SetOrderBy(null);
            inner.SetLimitValue(null);
            inner.SetOffsetValue(null);
            builder.Append("(").Append(formatter.Format(inner)).Append(") AS InnerQueryResult");
            // RowNum starts at 1, so the lower bound is offset + 1 and the upper bound is
            // exclusive at limit + offset + 1. The final ORDER BY RowNum keeps the original sort
            // order.
            builder.Append(") AS RowConstrainedResult WHERE RowNum >= ").Append((offset + 1).ToString()).Append(" AND RowNum < ").Append((limit + offset + 1).ToString()).Append(" ORDER BY RowNum");
            string result = builder.ToString();
            return result;
        }

        /// <summary>
        /// Writes each column as quoted alias, a dot and the quoted column name, separated by ", ".
        /// An empty collection gives an empty string. The enumerator is disposed even if quoting
        /// throws.
        /// </summary>
        private string BuildColumnList(ColumnCollection<ColumnDefinition2> columns, string alias, IdentifierCaseSettings quoter)
        {
            SqlTextBuilder builder = new SqlTextBuilder();
            ColumnEnumerator2<ColumnDefinition2> enumerator = columns.GetEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    ColumnDefinition2 column = enumerator.Current;
                    // A non-empty builder means a column has already been written, so a separator
                    // is needed.
                    if (builder.GetLength() > 0)
                    {
                        builder.Append(", ");
                    }

                    builder.Append(quoter.Quote(alias)).Append(".").Append(quoter.Quote(column.GetName()));
                }
            }
            finally
            {
                if (null != enumerator)
                {
                    ((System.IDisposable)enumerator).Dispose();
                }

            }

            string result = builder.ToString();
            return result;
        }

        /// <summary>
        /// Builds "ORDER BY " followed by the items joined with commas, each ending in " ASC " or "
        /// DESC ". Any direction other than Ascending is written as DESC. For example, columns a
        /// ascending and b descending give ORDER BY [a] ASC ,[b] DESC when the quoter uses
        /// brackets.
        /// </summary>
        private string BuildOrderByClause(ElementNode select, IdentifierCaseSettings quoter)
        {
            string clause = "ORDER BY ";
            for (int index = 0; index < select.GetOrderBy().GetCount(); index++)
            {
                string separator = ",";
                OrderByItem item = select.GetOrderBy().GetItem(index);
                string column = quoter.Quote(item.GetColumnName());
                bool ascending = item.GetDirection() == SortDirection.Ascending;
                if (0 == index)
                {
                    separator = "";
                }

                clause = clause + separator + column + ((ascending) ? (" ASC ") : (" DESC "));
            }

            return clause;
        }

        /// <summary>
        /// Looks up the table's object id in sys.change_tracking_tables. The full name is escaped
        /// because it sits inside the OBJECT_ID('...') literal. Any returned row means Change
        /// Tracking is on. A query error is logged at level 5 and counts as not enabled. Reader and
        /// command are closed in that order, and errors while closing are ignored.
        /// </summary>
        private bool IsChangeTrackingEnabled(TableName table)
        {
            ResultSet reader = null;
            ConnectionHandle2 command = null;
            int objectId = -1;
            try
            {
                SqlTextBuilder sql = new SqlTextBuilder("SELECT object_id FROM sys.change_tracking_tables WHERE object_id = OBJECT_ID('");
                sql.Append(this.EscapeQuotes(table.GetFullName())).Append("')");
                QueryCommand query = new QueryCommand((SqlTranslatorBase)null);
                query.SetText(sql.ToString());
                SqlFormatter2 formatter = SqlFormatter2.Create();
                formatter.Write(query);
                command = this.CreateCommand(new CommandRequest(SqlParser.Parse(formatter.GetText()), 1));
                reader = ExecuteReader(command, new ParameterCache(), 0);
                if (reader.Read())
                {
                    // Code 11 is the int code, matching the integer object_id column.
                    objectId = (int)reader.GetValue(0, 11);
                }

            }
            catch (Exception ex)
            {
                LogError(PropertyNameValidator.GetMessage(ex), 5);
            }
            finally
            {
                if (null != reader)
                {
                    try
                    {
                        reader.Close();
                    }
                    catch (System.Exception)
                    {
                    }

                }

                if (null != command)
                {
                    try
                    {
                        command.Close();
                    }
                    catch (Exception)
                    {
                    }

                }

            }

            // -1 remains only when no row was read or the query failed.
            bool enabled = !(objectId == -1);
            return enabled;
        }

        /// <summary>
        /// Calls sys.sp_cdc_help_change_data_capture with the table's schema and name, and treats
        /// any returned row as Change Data Capture being on. Errors are logged at level 5 and give
        /// false. The early return inside try still runs the finally block that closes reader and
        /// command.
        /// </summary>
        private bool IsChangeDataCaptureEnabled(TableName table)
        {
            ResultSet reader = null;
            ConnectionHandle2 command = null;
            try
            {
                string schema = table.GetSchema(), name = table.GetName();
                TableInfo[] tables = this.GetTables(table.GetCatalog(), schema, name, new string[]
                {
                    "table"
                });
                // When exactly one matching table is found, its schema and name as stored in the
                // catalog replace the given ones. Otherwise the given names are used as they are.
                if (null != tables && tables.Length == 1)
                {
                    schema = tables[0].GetSchema();
                    name = tables[0].GetName();
                }

                QueryCommand query = new QueryCommand((SqlTranslatorBase)null);
                query.SetText("sys.sp_cdc_help_change_data_capture");
                ParameterCache parameters = new ParameterCache();
                parameters.Add(new ParameterDefinition("@source_schema", schema));
                parameters.Add(new ParameterDefinition("@source_name", name));
                SqlFormatter2 formatter = SqlFormatter2.Create();
                formatter.Write(query);
                // This request uses command kind 4, where the change tracking query uses 1, and it
                // carries named parameters instead of text built inline.
                command = this.CreateCommand(new CommandRequest(SqlParser.Parse(formatter.GetText()), 4));
                reader = ExecuteReader(command, parameters, 0);
                if (reader.Read())
                {
                    return true;
                }

            }
            catch (Exception ex)
            {
                LogError(PropertyNameValidator.GetMessage(ex), 5);
            }
            finally
            {
                if (null != reader)
                {
                    try
                    {
                        reader.Close();
                    }
                    catch (System.Exception)
                    {
                    }

                }

                if (null != command)
                {
                    try
                    {
                        command.Close();
                    }
                    catch (Exception)
                    {
                    }

                }

            }

            return false;
        }

        /// <summary>
        /// Compares the name case-insensitively against each group in turn and returns the first
        /// match. Names not listed, such as nvarchar, varchar, text or xml, fall through to 16.
        /// Binary-like names, including hierarchyid, geography and timestamp, all give 1, the same
        /// code as varbinary and image.
        /// </summary>
        protected internal int MapSqlTypeToCode(string typeName)
        {
            int typeCode;
            if (PropertyNameValidator.EqualsIgnoreCase(typeName, "bit"))
            {
                typeCode = 3;
            }
            else if (PropertyNameValidator.EqualsIgnoreCase(typeName, "datetimeoffset") || PropertyNameValidator.EqualsIgnoreCase(typeName, "datetime2") || PropertyNameValidator.EqualsIgnoreCase(typeName, "datetime") || PropertyNameValidator.EqualsIgnoreCase(typeName, "smalldatetime"))
            {
                typeCode = 6;
            }
            else if (PropertyNameValidator.EqualsIgnoreCase(typeName, "date"))
            {
                typeCode = 5;
            }
            else if (PropertyNameValidator.EqualsIgnoreCase(typeName, "time"))
            {
                typeCode = 17;
            }
            else if (PropertyNameValidator.EqualsIgnoreCase(typeName, "decimal") || PropertyNameValidator.EqualsIgnoreCase(typeName, "money") || PropertyNameValidator.EqualsIgnoreCase(typeName, "smallmoney") || PropertyNameValidator.EqualsIgnoreCase(typeName, "numeric"))
            {
                typeCode = 7;
            }
            else if (PropertyNameValidator.EqualsIgnoreCase(typeName, "varbinary") || PropertyNameValidator.EqualsIgnoreCase(typeName, "image"))
            {
                typeCode = 1;
            }
            else if (PropertyNameValidator.EqualsIgnoreCase(typeName, "binary") || PropertyNameValidator.EqualsIgnoreCase(typeName, "hierarchyid") || PropertyNameValidator.EqualsIgnoreCase(typeName, "geography") || PropertyNameValidator.EqualsIgnoreCase(typeName, "timestamp"))
            {
                typeCode = 1;
            }
            else if (PropertyNameValidator.EqualsIgnoreCase(typeName, "bigint"))
            {
                typeCode = 12;
            }
            else if (PropertyNameValidator.EqualsIgnoreCase(typeName, "int"))
            {
                typeCode = 11;
            }
            else if (PropertyNameValidator.EqualsIgnoreCase(typeName, "smallint"))
            {
                typeCode = 10;
            }
            else if (PropertyNameValidator.EqualsIgnoreCase(typeName, "tinyint"))
            {
                typeCode = 14;
            }
            else if (PropertyNameValidator.EqualsIgnoreCase(typeName, "real"))
            {
                typeCode = 15;
            }
            else if (PropertyNameValidator.EqualsIgnoreCase(typeName, "float"))
            {
                typeCode = 8;
            }
            else if (PropertyNameValidator.EqualsIgnoreCase(typeName, "uniqueidentifier"))
            {
                typeCode = 9;
            }
            else if (PropertyNameValidator.EqualsIgnoreCase(typeName, "char") || PropertyNameValidator.EqualsIgnoreCase(typeName, "nchar"))
            {
                typeCode = 23;
            }
            else
            {
                typeCode = 16;
            }

            return typeCode;
        }
    }
}
