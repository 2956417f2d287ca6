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
    internal sealed class OptionsTable : SystemTableBase
    {
        public static readonly Int32 NameColumn = 0;

        public static readonly Int32 ValueColumn = 1;

        public OptionsTable()
        : base("sys_options")
        {
        }
        
        public override void InitializeColumns()
        {
            Columns = new ConnectionSettings5[ 2 ];
            Columns[ NameColumn ] = CreateSizedColumn( NameColumn, "Name", 255 );
            Columns[ ValueColumn ] = CreateSizedColumn( ValueColumn, "Value", 2000 );
            base.InitializeColumns();
        }
        
        public override RecordList2<AttributeCollection2> CreateRows( IStatementBuilder builder, SelectStatement statement, TypedValueList parameters )
        {
            RecordList2<AttributeCollection2> rows;
            RecordList2<AttributeCollection2> result;
            ComparePredicate predicate;

            rows = BuildRows();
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
        
        private RecordList2<AttributeCollection2> BuildRows()
        {
            RecordList2<AttributeCollection2> result;
            ConnectionSettings5[] columns;
            CookieJar columnMap;
            Array options;
            Int32 i;
            ConnectionOption option;
            Object value;
            SqlBuilder builder;
            String[] items;
            Int32 j;
            RecordList2<AttributeCollection2> rows;
            
            result = new RecordList2<AttributeCollection2>();
            columns = MergeColumns( Columns, null );
            columnMap = BuildColumnMap( columns );
            options = Enum.GetValues( typeof ( ConnectionOption ) );
            if ( options != null )
            {
                for ( i = 0;
                i < options.Length;
                i++ )
                {
                    option = (ConnectionOption)options.GetValue( i );
                    value = OperationRegistry.FormatOptions.GetValue( option );
                    if ( value != null )
                    {
                        // add value
                        if ( ( value is String ) || ( value is Boolean ) || ( value is Int32 ) )
                        {
                            result.Add( CreateRow( columnMap, Enum.GetName( typeof ( ConnectionOption ), option ), value.ToString() ) );
                        }else if(value is String[]){
                            builder = new SqlBuilder();
                            items = (String[])value;
                            for ( j = 0;
                            j < items.Length;
                            j++ )
                            {
                                if ( j > 0 )
                                {
                                    builder.Append( "," );
                                }
                                builder.Append( items[ j ] );
                            }
                            result.Add( CreateRow( columnMap, Enum.GetName( typeof( ConnectionOption ), option ), builder.ToString() ) );
                        }
                    }
                }
            }
            rows = result;
            return rows;
        }
    }
}
