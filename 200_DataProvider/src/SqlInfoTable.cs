using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Net.NetworkInformation;
using System.Linq;
using System.Runtime.Serialization.Json;
using System.Data;
#if NET40
using System.Data.Entity.Design.PluralizationServices;
#endif
using EvdeFen.ODBCm;




namespace DataProvider
{
    internal sealed class SqlInfoTable : SystemTableBase
    {
        public static readonly Int32 NameColumn;

        public static readonly Int32 ValueColumn;

        public static readonly String[] AggregateKeywords;

        public static readonly String[] AggregateKeywordsUpper;

        public SqlInfoTable()
        : base("sys_sqlinfo")
        {
        }
        
        public override void InitializeColumns()
        {
            Columns = new ConnectionSettings5[ 2 ];
            Columns[ NameColumn ] = CreateSizedColumn( NameColumn, "NAME", 255 );
            Columns[ ValueColumn ] = CreateSizedColumn( ValueColumn, "VALUE", 2000 );
            base.InitializeColumns();
        }
        
        public override RecordList2<AttributeCollection2> CreateRows( IStatementBuilder builder, SelectStatement statement, TypedValueList parameters )
        {
            ConnectionContext context;
            RecordList2<AttributeCollection2> rows;
            ComparePredicate predicate;
            RecordList2<AttributeCollection2> result;
            
            context = (ConnectionContext)( (ConnectionWrapper2)builder ).GetContext();
            context.GetHeaderInfo();
            rows = BuildRows( context );
            if ( statement.GetWhere() is ComparePredicate )
            {
                predicate = (ComparePredicate)statement.GetWhere();
                if ( ( predicate.GetLeft() is ColumnExpression ) && ( predicate.GetOperator() != null ) && ( predicate.GetRight() != null ) )
                {
                    try
                    {
                        result = FilterRows( predicate.GetColumnName(), predicate.GetOperator(), predicate.GetRight().Evaluate().ToText( null ), rows );
                    }
                    catch ( Exception ex )
                    {
                        throw new DetailedException( "", ExceptionFormatter.Format( ex ), ex );
                    }
                }
                else
                    result = rows;
            }
            else
                result = rows;
            return( result );
        }
        
        private RecordList2<AttributeCollection2> BuildRows( ConnectionContext context )
        {
            RecordList2<AttributeCollection2> result;
            ConnectionSettings5[] columns;
            CookieJar columnMap;
            SqlBuilder aggregates;
            Int32 i;
            SqlBuilder operators;
            String groupBy;
            String joins;
            String subqueries;
            object dialect;
            String[] procedures;
            
            result = new RecordList2<AttributeCollection2>();
            columns = MergeColumns( Columns, null );
            columnMap = BuildColumnMap( columns );
            if ( !context.HasOption( "aggs" ) )
            {
                // add AGG functions
                aggregates = new SqlBuilder();
                for ( i = 0;
                i < AggregateKeywords.Length;
                i++ )
                {
                    if ( context.HasOption( AggregateKeywords[ i ] ) )
                    {
                        if ( aggregates.Length() > 0 )
                            aggregates.Append( ", " );
                        aggregates.Append( AggregateKeywordsUpper[ i ] );
                    }
                }

                result.Add( CreateRow( columnMap, "AGGREGATE_FUNCTIONS", aggregates.ToString() ) );
            }
            else
            {
                result.Add( CreateRow( columnMap, "AGGREGATE_FUNCTIONS", "AVG, COUNT, MAX, MIN, SUM, DISTINCT, COUNTDISTINCT" ) );
            }
            result.Add( CreateRow( columnMap, "COUNT", context.HasOption( "count" ) ? "YES" : "NO" ) );
            result.Add( CreateRow( columnMap, "CREATE_TABLE", context.HasOption( "create" ) ? "CREATE_TABLE" : "NO" ) );
            result.Add( CreateRow( columnMap, "IDENTIFIER_QUOTE_OPEN_CHAR", context.GetStringSetting( ConnectionOption.IdentifierQuoteOpenChar, "[" ) ) );
            result.Add( CreateRow( columnMap, "IDENTIFIER_QUOTE_CLOSE_CHAR", context.GetStringSetting( ConnectionOption.IdentifierQuoteCloseChar, "]" ) ) );
            operators = new SqlBuilder();
            // add operators
            if ( GetSupportedOperators() != null )
            {
                foreach ( String op in GetSupportedOperators() )
                {
                    if ( operators.Length() > 0 )
                        operators.Append( ", " );
                    operators.Append( op );
                }
            }
            result.Add( CreateRow( columnMap, "SUPPORTED_OPERATORS", operators.ToString() ) );
            groupBy = "NO";
            if ( context.HasOption( "groupby" ) )
            {
                groupBy = "";
                if ( context.HasOption( "groupbynorelation" ) )
                {
                    groupBy = "NO_RELATION";
                }
                else
                {
                    groupBy = "EQUALS_SELECT";
                }
                if ( context.HasOption( "groupbycollate" ) )
                {
                    groupBy += ", SQL_GB_COLLATE";
                }
            }
            result.Add( CreateRow( columnMap, "GROUP_BY", groupBy ) );
            joins = "";
            if ( context.HasOption( "joins" ) )
            {
                joins = "LEFT, RIGHT, FULL, INNER";
            }
            else
            {
                if ( context.HasOption( "joinsfull" ) )
                {
                    joins = "NESTED, LEFT, RIGHT, INNER, NOT_ORDERED, ALL_COMPARISON_OPS";
                }
            }
            result.Add( CreateRow( columnMap, "OJ_CAPABILITIES", context.HasOption( "joins" ) || context.HasOption( "joinsfull" ) ? joins : "NO" ) );
            result.Add( CreateRow( columnMap, "OUTER_JOINS", context.HasOption( "joins" ) || context.HasOption( "joinsfull" ) ? "YES" : "NO" ) );
            subqueries = "";
            if ( context.HasOption( "subqueriesfull" ) )
            {
                subqueries = "COMPARISON, EXISTS, IN, CORRELATED_SUBQUERIES, QUANTIFIED";
            }
            else
            {
                if ( context.HasOption( "subqueries" ) )
                {
                    subqueries = "COMPARISON, EXISTS, IN";
                }
            }
            result.Add( CreateRow( columnMap, "SUBQUERIES", StringUtil.IsNullOrEmpty( subqueries ) ? "NO" : subqueries ) );
            result.Add( CreateRow( columnMap, "STRING_FUNCTIONS", GetStringFunctions( context.GetStringSetting( ConnectionOption.StringFunctions ) ) ) );
            result.Add( CreateRow( columnMap, "NUMERIC_FUNCTIONS", GetNumericFunctions( context.GetStringSetting( ConnectionOption.NumericFunctions ) ) ) );
            result.Add( CreateRow( columnMap, "TIMEDATE_FUNCTIONS", GetTimedateFunctions( context.GetStringSetting( ConnectionOption.TimedateFunctions ) ) ) );
            result.Add( CreateRow( columnMap, "REPLICATION_SKIP_TABLES", context.GetStringSetting( ConnectionOption.ReplicationSkipTables, null ) ) );
            result.Add( CreateRow( columnMap, "REPLICATION_TIMECHECK_COLUMNS", context.GetStringSetting( ConnectionOption.ReplicationTimecheckColumns, null ) ) );
            result.Add( CreateRow( columnMap, "IDENTIFIER_PATTERN", context.GetStringSetting( ConnectionOption.IdentifierPattern, null ) ) );
            result.Add( CreateRow( columnMap, "SUPPORT_TRANSACTION", context.GetBoolSetting( ConnectionOption.SupportTransaction, false ) ? "YES" : "NO" ) );
            dialect = context.GetRawSetting( ConnectionOption.Dialect );
            if ( dialect != null && !( dialect is SqlDialect ) )
            {
                result.Add( CreateRow( columnMap, "DIALECT", (String)dialect ) );
            }
            result.Add( CreateRow( columnMap, "KEY_PROPERTIES", context.GetStringSetting( ConnectionOption.KeyProperties, null ) ) );
            result.Add( CreateRow( columnMap, "SUPPORTS_MULTIPLE_SCHEMAS", context.GetBoolSetting( ConnectionOption.SupportsMultipleSchemas, false ) ? "YES" : "NO" ) );
            result.Add( CreateRow( columnMap, "SUPPORTS_MULTIPLE_CATALOGS", context.GetBoolSetting( ConnectionOption.SupportsMultipleCatalogs, false ) ? "YES" : "NO" ) );
            result.Add( CreateRow( columnMap, "DataSyncVersion".ToUpper(), DriverConfig.GetProperty( "DataSyncVersion" ) ) );
            result.Add( CreateRow( columnMap, "DataSyncCategory".ToUpper(), DriverConfig.GetProperty( "DataSyncCategory" ) ) );
            result.Add( CreateRow( columnMap, "SUPPORTSENHANCEDSQL", SupportsEnhancedSql( context ) ? "true" : "false" ) );
            result.Add( CreateRow( columnMap, "SUPPORTS_BATCH_OPERATIONS", context.HasOption( "bulkinsert" ) || context.HasOption( "bulkupdate" ) || context.HasOption( "bulkdelete" ) ? "YES" : "NO" ) );
            result.Add( CreateRow( columnMap, "SQL_CAP", GetSqlCapabilities() ) );
            result.Add( CreateRow( columnMap, "APP_CFG", DriverConfig.GetProperty( "AppCfg" ) ) );
            result.Add( CreateRow( columnMap, "PREFERRED_CACHE_OPTIONS", (String)context.GetSettingValue( ConnectionOption.PreferredCacheOptions ) ) );
            result.Add( CreateRow( columnMap, "ENABLE_EF_ADVANCED_QUERY", context.GetBoolSetting( ConnectionOption.EnableEfAdvancedQuery, false ) ? "YES" : "NO" ) );
            result.Add( CreateRow( columnMap, "PSEUDO_COLUMNS", context.GetStringSetting( ConnectionOption.PseudoColumns, null ) ) );
            result.Add( CreateRow( columnMap, "MERGE_ALWAYS", context.GetBoolSetting( ConnectionOption.MergeAlways, false ) ? "true" : "false" ) );
            result.Add( CreateRow( columnMap, "REPLICATION_MIN_DATE_QUERY", context.GetStringSetting( ConnectionOption.ReplicationMinDateQuery, null ) ) );
            result.Add( CreateRow( columnMap, "REPLICATION_MIN_FUNCTION", context.GetStringSetting( ConnectionOption.ReplicationMinFunction, null ) ) );
            result.Add( CreateRow( columnMap, "REPLICATION_START_DATE", context.GetStringSetting( ConnectionOption.ReplicationStartDate, null ) ) );
            result.Add( CreateRow( columnMap, "REPLICATION_MAX_DATE_QUERY", context.GetStringSetting( ConnectionOption.ReplicationMaxDateQuery, null ) ) );
            result.Add( CreateRow( columnMap, "REPLICATION_MAX_FUNCTION", context.GetStringSetting( ConnectionOption.ReplicationMaxFunction, null ) ) );
            result.Add( CreateRow( columnMap, "IGNORE_INTERVALS_ON_INITIAL_REPLICATE", context.GetStringSetting( ConnectionOption.IgnoreIntervalsOnInitialReplicate, null ) ) );
            result.Add( CreateRow( columnMap, "CHECKCACHE_USE_PARENTID", context.GetBoolSetting( ConnectionOption.CheckCacheUseParentId, false ) ? "true" : "false" ) );
            procedures = context.GetStringArraySetting( ConnectionOption.CreateSchemaProcedures, null );
            result.Add( CreateRow( columnMap, "CREATE_SCHEMA_PROCEDURES", procedures != null ? StringUtil.Join( ",", procedures ) : "" ) );
            result.Add( CreateRow( columnMap, "ALLOW_MULTIPLE_SCHEMAS", context.GetBoolSetting( ConnectionOption.AllowMultipleSchemas, false ) ? "YES" : "NO" ) );
            result.Add( CreateRow( columnMap, "RealDB".ToUpper(), DriverConfig.GetProperty( "RealDB" ) ) );
            result.Add( CreateRow( columnMap, "CACHE_METADATA_TABLES", context.GetBoolSetting( ConnectionOption.CacheMetadataTables, true ) ? "true" : "false" ) );
            return( result );
        }
        
        private static RecordList2<AttributeCollection2> FilterRows( String columnName, String op, String value, RecordList2<AttributeCollection2> rows )
        {
            RecordList2<AttributeCollection2> result;
            AttributeCollection2 row;
            String cell;
            Boolean matches;
            ItemEnumerator<AttributeCollection2> enumerator;
            result = new RecordList2<AttributeCollection2>();
            enumerator = rows.CreateEnumerator();
            try
            {
                while ( enumerator.MoveNext() )
                {
                    row = enumerator.Current;
                    cell = row.GetValue( columnName );
                    if ( cell != null )
                    {
                        matches = false;
                        if ( StringSlicer.EqualsIgnoreCase( op, "LIKE" ) )
                        {
                            matches = WildcardMatcher.IsMatch( cell, StringUtil.NormalizePattern( value ) );
                        }
                        else
                        {
                            if ( op.Equals( "=" ) )
                            {
                                matches = StringSlicer.EqualsIgnoreCase( cell, value );
                            }
                        }
                        if ( matches )
                        {
                            result.Add( row );
                        }
                    }
                }
            }
            finally
            {
                if (enumerator != null) ((IDisposable)enumerator).Dispose();
            }
            return( result );
        }

        private AttributeCollection2 CreateRow( CookieJar columnMap, String name, String value )
        {
            TypeMappingList values;
            AttributeCollection2 result;
            values = new TypeMappingList( columnMap.Count() );
            values.SetCount( columnMap.Count() );
            values.Set( NameColumn, name );
            values.Set( ValueColumn, value );
            result = new SchemaRowWrapper( new RowSource( "", new RowDefinition( false, columnMap, values, null ) ), true );
            return( result );
        }
        
        private static String[] GetSupportedOperators()
        {
            String[] result;
            result = DriverConfig.GetOperators();
            return( result );
        }
        
        private static String GetStringFunctions( String functions )
        {
            SqlBuilder builder;
            String[] parts;
            String part;
            String trimmed;
            String result;
            if ( !StringUtil.IsNullOrEmpty( functions ) )
            {
                builder = new SqlBuilder();
                parts = StringUtil.Split( functions, ',' );
                foreach ( String item in parts )
                {
                    part = item;
                    trimmed = part.Trim();
                    if ( builder.Length() > 0 )
                        builder.Append( "," );
                    builder.Append( trimmed.ToUpper() );
                }
                result = builder.ToString();
            }
            else
            {
                result = "ASCII,CHAR,CONCAT,LEFT,LTRIM,REPLACE,RIGHT,RTRIM,SOUNDEX,SPACE,SUBSTRING" ;
            }
            return( result );
        }
        
        private static String GetNumericFunctions( String functions )
        {
            SqlBuilder builder;
            String[] parts;
            String part;
            String trimmed;
            String result;
            if ( !StringUtil.IsNullOrEmpty( functions ) )
            {
                builder = new SqlBuilder();
                parts = StringUtil.Split( functions, ',' );
                foreach ( String item in parts )
                {
                    part = item;
                    trimmed = part.Trim();
                    if ( builder.Length() > 0 )
                        builder.Append( "," );
                    builder.Append( trimmed.ToUpper() );
                }
                result = builder.ToString();
            }
            else
            {
                result = "ABS,ACOS,ASIN,ATAN,CEILING,COS,COT,DEGREES,EXP,FLOOR,LOG,LOG10,PI,POWER,RADIANS,RAND,ROUND,SIGN,SIN,SQRT,TAN" ;
            }
            return( result );
        }
        
        private static String GetTimedateFunctions( String functions )
        {
            SqlBuilder builder;
            String[] parts;
            String part;
            String trimmed;
            String result;
            if ( !StringUtil.IsNullOrEmpty( functions ) )
            {
                builder = new SqlBuilder();
                parts = StringUtil.Split( functions, ',' );
                foreach ( String item in parts )
                {
                    part = item;
                    trimmed = part.Trim();
                    if ( builder.Length() > 0 )
                        builder.Append( "," );
                    builder.Append( trimmed.ToUpper() );
                }
                result = builder.ToString();
            }
            else
            {
                result = "CURRENT_DATE,CURRENT_TIMESTAMP,MONTH,YEAR" ;
            }
            return( result );
        }
        
        private static Boolean SupportsEnhancedSql( ConnectionContext context )
        {
            Boolean supported;
            Boolean result;
            IStatementBuilder current;
            supported = false;
            current = context.GetHeaderInfo();

            while ( current != null )
            {
                if ( current is QueryExecModel )
                {
                    supported = true;
                }
                try
                {
                    current = current.GetInner();
                }
                catch ( Exception )
                {
                    current = null;

                }
            }

            result = supported;
            return( result );
        }
        
        private static String GetSqlCapabilities()
        {
            String result;
            result = DriverConfig.GetSelectPrefix();
            return( result );
        }
        
        static SqlInfoTable()
        {
            NameColumn = 0;
            ValueColumn = 1;
            AggregateKeywords = new String[] {
            "avg"            , "count"            , "max"            , "min"            , "sum", "distinct", "countdistinct" };
            AggregateKeywordsUpper = new String[] {
            "AVG"            , "COUNT"            , "MAX"            , "MIN"            , "SUM", "DISTINCT", "COUNTDISTINCT" };
        }
    }
}
