/*
 * MySQL adapter. It quotes names in backticks, doubling any backtick inside, and returns the
 * shared static Formatter as its dialect options. It supplies MySQL type strings and numeric
 * limits, renames through ALTER TABLE ... RENAME, and writes bulk updates as INSERT ... SELECT ...
 * ON DUPLICATE KEY UPDATE. MySqlCDataDialect inherits all of this.
 */
namespace QueryEngine {
    using System;
    using System.Text;


    internal class MySqlDialect2 : DataProviderBase
    {
        /// <summary>
        /// Public static, so one DefaultValueConverter serves every MySqlDialect2 and
        /// MySqlCDataDialect instance.
        /// </summary>
        public static SqlDialect2 Formatter = new DefaultValueConverter();

        public override String GetDefaultConnectionName()
        {
            return "MySql.Data.MySqlClient";
        }

        public override SqlDialect2 GetSqlDialectOptions()
        {
            return Formatter;
        }

        public override String GetAutoIncrementSyntax()
        {
            return " INTEGER PRIMARY KEY AUTO_INCREMENT ";
        }

        public override String GetQuotedIdentifier()
        {
            return "date";
        }

        public override String GetIdentifierQuote()
        {
            return "datetime";
        }

        public override String GetDefaultDecimalScale()
        {
            return "time";
        }

        public override String GetConnectionKeyword()
        {
            return "double";
        }

        /**
         * <code>GetMaxPrecision</code> gives maximum number of Numeric Precision
         *
         * @return int
         */
        protected internal override int GetMaxPrecision()
        {
            return 65;
        }
        /**
         * <code>GetMaxScale</code> gives maximum number of Numeric Scale
         *
         * @return int
         */
        protected internal override int GetMaxScale()
        {
            return 30;
        }

        public override String GetPrimaryKeyPrefix()
        {
            return "bigint";
        }

        public override String GetDefaultSchemaName()
        {
            return "int";
        }

        public override String GetDriverClassName()
        {
            return "tinyint";
        }

        public override String GetDatabaseTypeName()
        {
            return "bit";
        }

        public override String GetCatalogSeparator()
        {
            return "longtext";
        }

        /// <summary>
        /// isClob or a size up to 255 gives varchar(size), otherwise longtext: 255 gives
        /// varchar(255), and 300 without isClob gives longtext.
        /// </summary>
        public override String FormatConstant(bool isClob, int size)
        {
            return (isClob || size <= 255) ? ("varchar(" + size + ")") : "longtext";
        }

        public override String GetQuoteFormat()
        {
            return "`{0}`";
        }
        /// <summary>
        /// Both names are inserted as given: (t1, t2) gives ALTER TABLE t1 RENAME t2.
        /// </summary>
        public override String BuildQualifiedName(String tableName, String newName)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("ALTER TABLE ");
            sb.Append(tableName);
            sb.Append(" RENAME ");
            sb.Append(newName);

            return sb.ToString();
        }

        protected internal override DataProviderBase ResolveAdapter() {
            return new MySqlDialect2();
        }

        public override bool SupportsIdentityInsert()
        {
            return true;
        }
        public override bool SupportsQuotedNames()
        {
            return false;
        }
        public override bool SupportsNamedParameters()
        {
            return true;
        }
        /// <summary>
        /// Every column, keys included, goes into the UPDATE list, and which rows clash is decided
        /// by the target's primary or unique keys. Columns [id, name] give INSERT INTO t SELECT *
        /// FROM s AS B ON DUPLICATE KEY UPDATE id=B.id,name=B.name, with names shown before
        /// FormatIdentifier; SELECT * needs source and target columns to line up by position.
        /// </summary>
        public override String BuildBulkUpdate(String target, String source, TypedList<String> joinKeys, int[] joinKeyIndexes)
        {
            StringBuilder updateStatementElements = new StringBuilder();
            for (int i = 0; i < joinKeys.CountItems(); i++)
            {
                String element = joinKeys.GetAt(i);
                if (updateStatementElements.Length > 0)
                {
                    updateStatementElements.Append(",");
                }
                updateStatementElements.Append(FormatIdentifier(element)).Append("=").Append("B.").Append(FormatIdentifier(element));
            }

            String[] renderSegments = { "INSERT INTO ", target, " SELECT * FROM ", source, " AS B ON DUPLICATE KEY UPDATE ", updateStatementElements.ToString() };
            return String.Concat(renderSegments);
        }
        public override String GetEscapeSequence()
        {
            return "4.1.0";
        }
        /// <summary>
        /// Each backtick is doubled before wrapping, so a`b becomes `a``b`.
        /// </summary>
        public override String FormatQuotedName(String identifier)
        {
            if(!StringUtil.yv(identifier) && identifier.IndexOf('`') != -1){
                identifier = StringUtil.Fd(identifier, "`", "``"  /* escapes '`' */);
            }
            String un_named = string.Format(GetQuoteFormat(), identifier);
            return un_named;
        }
    }
}
