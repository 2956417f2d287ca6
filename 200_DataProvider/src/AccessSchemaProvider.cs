/*
 * Adapts the shared data-access base to Access databases reached through an OleDb connection. It
 * reports one fixed catalog, with one schema named after the provider. It reads tables, columns
 * and primary keys from the ADO.NET and OleDb schema collections and maps provider types and
 * values. It copies rows through temporary tables: CreateTempTable clones a table's structure with
 * SELECT INTO, and MergeTempTable writes the rows back with a joined UPDATE that BuildUpdateSql
 * builds. Synchronize removes the options that would need table creation, dropping or alteration
 * before the base class runs.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;

using DataProvider;

namespace DataProvider
{
	using System.Data;
	using System.Data.Common;
	using System.Data.OleDb;

	/// <summary>
	/// Summary description for AccessDataAccess.
	/// </summary>
	internal class AccessSchemaProvider : DataAccessBase
	{
		/// <summary>
		/// Passes the event source straight to the base class and keeps no state of its own.
		/// </summary>
		public AccessSchemaProvider( IDatabase eventSource ) : base( eventSource ) 
		{
		}
#region Public Methods
		/// <summary>
		/// Builds the settings only on the first call and caches them in m_statementParser, so
		/// every later call returns that same object. The excluded list names nine statement kinds,
		/// covering table creation and dropping and every row-changing statement including the bulk
		/// forms.
		/// </summary>
		public override ExportSettings CreateCapabilities( )
		{
			// Statement Types
			if( this.m_statementParser == null )
			{
				this.m_statementParser = new ExportSettings( );
				
				this.m_statementParser.Excludes = new string[] { 	"CREATE",	  "DROP",
															"INSERT",	 "UPDATE",	 "DELETE",	  "MERGE",
															"BULKINSERT", "BULKUPDATE", "BULKDELETE"};

				this.m_statementParser.Includes = new string[] { "data source" };
				this.m_statementParser.Validate = true;
			}

			return this.m_statementParser;
		}

		/// <summary>
		/// Returns the same name string that GetPrimaryKeyNames passes to ResourceMessages when it
		/// fails.
		/// </summary>
		public override string GetDataAccessName( )
		{
			return "AccessDataAccess";
		}

		/// <summary>
		/// 카탈로그를 모두 가져옴.
		/// </summary>
		public override ProviderEntry[] GetDatabases( )
		{
			// Fails through CheckIsClosed before tracing, so a closed connection never yields a
			// catalog list. The single entry uses the same fixed name that GetDatabaseName and
			// GetSchemas use.
			this.CheckIsClosed( );
			this.TraceVerbose( "Invoking getCatalogs()", DataAccessBase.TraceLevelVerbose );
			this.TraceVerbose( "Single Catalog:EvdeFen", DataAccessBase.TraceLevelVerbose );

			ProviderEntry[] cats = { new ProviderEntry( "EvdeFen", null ) };

			return cats;
		}

		/// <summary>
		/// 카탈로그들의 스키마를 가져옴
		/// </summary>
		/// <param name="catalogName">스키마를 조회한 카탈로그</param>
		/// <returns></returns>
		public override FieldGroup[] GetSchemas( string catalogName )
		{
			this.CheckIsClosed( );
			this.TraceVerbose( StringUtil.Format( "Invoking getSchemas({0})", new string[] { catalogName } ), DataAccessBase.TraceLevelVerbose );

			// A null catalog counts as a match. Any other name that differs from the fixed catalog
			// gets an empty array, not an error.
			if( catalogName != null && StringUtil.AreEqual( catalogName, "EvdeFen" ) == false )
			{
				return new FieldGroup[ 0 ];
			}

			this.TraceVerbose( StringUtil.Format( "Single Schema. Catalog:{0}, Schema:{1}", new string[] { "EvdeFen", this.GetProviderName( ) } ), DataAccessBase.TraceLevelVerbose );
			FieldGroup[] schemas = new FieldGroup[ 1 ];
			// The schema name is the provider name, which is the same value ReadSchemaName
			// returns, so the schemas reported here agree with those read from query results.
			schemas[ 0 ] = new FieldGroup( "EvdeFen", this.GetProviderName( ), null );

			return schemas;
		}

		public override ResultBuffer Synchronize( ResultSet rows, QualifiedName target, QueryOptions queryOptions )
        {
			// The flags are cleared on the object that Clone returns, and only that object reaches
			// base.Synchronize.
			QueryOptions pref = queryOptions.Clone( );

			// Clears bit 32, which the log describes as column type alteration. Worked example:
			// WriteFlags 48 becomes 48 & ~32 = 16 here, and then 0 after the next block.
			if( pref.HasWriteFlag( 32 ) )
            {
				pref.WriteFlags &= ~32;
				this.TraceVerbose( DataAccessBase.TraceLevelInfo, LogEntry.SqlCacheLog.WithPrefix( this.GetTraceSource( ) ), "The column type alteration is disabled.", new object[ 0 ] );
			}

			// Clears bit 16, which the log describes as column size alteration. Each bit is tested
			// on its own, so either flag may be set without the other.
			if( pref.HasWriteFlag( 16 ) )
			{
				pref.WriteFlags &= ~16;
				this.TraceVerbose( DataAccessBase.TraceLevelInfo, LogEntry.SqlCacheLog.WithPrefix( this.GetTraceSource( ) ), "The column size alteration is disabled.", new object[ 0 ] );
			}
			
			// 백업기능은 사용하지 않도록 설정한다.
			if( pref.Level != 0 )
            {
				// Any non-zero Level is forced to 0. The log explains that the rows backup needs
				// create, drop and rename table support.
				pref.Level = 0;
				this.TraceVerbose( DataAccessBase.TraceLevelInfo, LogEntry.SqlCacheLog.WithPrefix( this.GetTraceSource( ) ), "The 'ROWS BACKUP MANAGER' is disabled, because it requires create table, drop table and rename table capabilities.", new object[ 0 ] );
            }
			

			ResultBuffer result = base.Synchronize( rows, target, pref );

			return result;
		}
#endregion

#region Overridden Methods



		/// <summary>
		/// SELECT INTO 구문을 이용하여 테이블을 생성한다.
		/// </summary>
        public override QualifiedName CreateTempTable( QualifiedName sources, QualifiedName target, bool dropExisting, QueryOptions options )
        {
			// Every part of the target name goes through MakeCorrectName before use. The returned
			// QualifiedName is built from these corrected parts, so callers should pass the return
			// value to MergeTempTable and not the target they supplied.
			string tableName = this.MakeCorrectName( target.GetName( ) );
			QualifiedName tempTable = QualifiedName.BeginWithParts( this.MakeCorrectName( target.GetCatalog( ) ), this.MakeCorrectName( target.GetSchema( ) ), tableName ).Build( );
			string targetName = QuoteName( tempTable );
			string sourceName = QuoteName( sources );

			// 테이블이 있는가를 확인한후에
			if( dropExisting == true )
			{
				// Looks up the corrected name, so the drop runs only when a table with that exact
				// name is already listed.
				ColumnKey[] tables = this.GetTables( tempTable.GetCatalog( ), tempTable.GetSchema( ), tempTable.GetName( ), null );
				if( tables.Length > 0 )
				{
					try
					{
						string ufm = "DROP TABLE {0}";
						string dropSql = StringUtil.Format( ufm, new string[] { targetName } );

						this.ExecuteQuery( new NamedItem( new ParsedStatement( dropSql, null, CommandKind.Native ), 1 ), null, 0 );
					}
					catch( System.Exception ex )
					{
						// A failed drop is only traced. The SELECT INTO below still runs, and if
						// the table remains it will fail there instead.
						this.TraceVerbose( StringUtil.Format( "Dropping '{0}' table is failed. {1}", new string[] { targetName, StringUtil.GetErrorText( ex ) } ), DataAccessBase.TraceLevelVerbose );
					}
				}
			}

			// Access는 Primary Key를 Select문으로 생성할 수 없으므로,
			// Where 1=0 조건을 이용하여 빈 테이블을 생성함
			string createSql = StringUtil.Format( "SELECT * INTO {0} FROM {1} WHERE 1=0;", new string[] { targetName, sourceName } );

			this.ExecuteQuery( new NamedItem( new ParsedStatement( createSql, null, CommandKind.Native ), 1 ), null, 0 );

			// Returns the corrected name that the table was created under.
			return tempTable;
        }

		/// <summary>
		/// Access UPDATE 구문을 이용해 테이블을 갱신해준다. 
		/// </summary>
		public override void MergeTempTable( QualifiedName source, QualifiedName target, QueryOptions options )
        {
			string tableName = this.MakeCorrectName( target.GetName( ) );
			// The corrected name is used only to look up columns. The UPDATE statement uses the
			// quoted form of the target exactly as it was passed in.
			QualifiedName ara3 = QualifiedName.BeginWithParts( this.MakeCorrectName( target.GetCatalog( ) ), this.MakeCorrectName( target.GetSchema( ) ), tableName ).Build( );
			string target2 = QuoteName( target );

			ConnectionSettings5[] columns = this.GetColumns( ara3.GetCatalog( ), ara3.GetSchema( ), ara3.GetName( ), null );

			RecordList2<string> columnNames = new RecordList2<string>( );
			RecordList2<int> keyIndexes = new RecordList2<int>( );

            // Columns are visited in the order GetColumns returns them, which is ORDINAL_POSITION.
            // Each column adds the value of its GetPassword to the name list, and its position is
            // recorded when SchemaUtilities.IsMatchingKey accepts it under the given options.
            for( int int1 = 0; int1 < columns.Length; int1++ )
            {
				ConnectionSettings5 unit2 = columns[ int1 ];

				columnNames.Add( unit2.GetPassword( ) );

				if( SchemaUtilities.IsMatchingKey( unit2, options ) == true )
				{
					keyIndexes.Add( int1 );
				}
			}

			// Copies the key positions into an array. Example: for the columns Id, Name and Price
			// with only Id as a key, ordinals is {0}.
			int[] ordinals = new int[ keyIndexes.Length( ) ];
            for( int int2 = 0; int2 < ordinals.Length; int2++ )
			{
				ordinals[ int2 ] = keyIndexes.GetAt( int2 );
			}
	
			// The target table comes first and the temporary source table second, matching the A
			// and B aliases in BuildUpdateSql.
			string source3 = BuildUpdateSql( target2, QuoteName( source ), columnNames, ordinals );

            this.ExecuteQuery( new NamedItem( new ParsedStatement( source3, null, CommandKind.Native ), 1 ), null, 0 );
		}
        public override ConnectionSettings5[] GetColumns( string catalog, string schema, string tableName, string columnName )
        {
			this.CheckIsClosed( );
			this.TraceVerbose( StringUtil.Format( "Invoking getColumns({0}, {1}, {2})", new string[] { catalog, schema, tableName } ), DataAccessBase.TraceLevelInfo );

            // Primary keys are looked up by table name alone, with null catalog and schema,
            // whatever catalog and schema were passed.
            RecordList2<string> source2 = this.GetPrimaryKeyNames( null, null, tableName );
			// The Columns collection takes restrictions in the order catalog, schema, table, so
			// only the table name narrows the result.
			System.Data.DataTable dataTable4 = this.Connection.GetSchema( "Columns", new string[] { null, null, tableName } );

			// 정렬시도
			dataTable4.DefaultView.Sort = "ORDINAL_POSITION";

			// 정렬된결과로 변경
			dataTable4 = dataTable4.DefaultView.ToTable( );

			ResultSetReader gj3 = new ResultSetReader( dataTable4 );
			ConnectionSettings5[] dbColumns = this.ReadColumns( gj3, source2, catalog, schema, tableName );

			return dbColumns;
		}

		internal override RecordList2<string> GetPrimaryKeyNames( string catalog, string schema, string tableName )
        {
			// Reads only the COLUMN_NAME of each row, in the order the provider returns them. A
			// table without a primary key yields an empty list.
			RecordList2<string> pkNames = new RecordList2<string>( );

			if( Connection is System.Data.OleDb.OleDbConnection )
			{
				System.Data.OleDb.OleDbConnection connection = this.Connection as System.Data.OleDb.OleDbConnection;
				System.Data.DataTable source2 = connection.GetOleDbSchemaTable( System.Data.OleDb.OleDbSchemaGuid.Primary_Keys, new string[] { catalog, schema, tableName } );
				foreach( System.Data.DataRow lb in source2.Rows )
				{
					pkNames.Add( lb[ "COLUMN_NAME" ] as string );
				}
			}
			else
			{
				// Every connection that is not an OleDbConnection fails here, because the
				// primary-key schema table is available only through GetOleDbSchemaTable.
				throw ResourceMessages.CreateException( "AccessDataAccess", "The Access only support the OleDbConnection.", new object[ 0 ] );
			}

			return pkNames;
		}

		/// <summary>
		/// 스키마에 속한 테이블들을 읽어들인다.
		/// </summary>
		protected internal override ColumnKey[] GetTableInfoList( string catalog, string schema, string tableName, bool tables )
		{
			System.Data.Common.DbConnection connection = this.Connection;

			// The fourth restriction is the table type, so one call returns either tables or
			// views, never both. A null tableName leaves the name unrestricted.
			ResultSetReader gj = new ResultSetReader( connection.GetSchema( "Tables", new string[] { null, null, tableName, tables ? "TABLE" : "VIEW" } ) );

			return this.GetInfos( gj, catalog, schema, tables );
		}
        public override string GetProviderName( )
        {
            // This name also serves as the single schema name in GetSchemas and ReadSchemaName.
            return "Access";
        }

        protected internal override string GetDefaultSetting( ConnectionProperties<string, string> keyValues )
        {
			// Builds the connection string only from Provider and Data Source, and ignores every
			// other key. Example: Provider X and Data Source C:\a.mdb give "Provider=X;Data
			// Source=C:\a.mdb;".
			SqlBuilder builder = new SqlBuilder( );
			string connectString;

			string provider = keyValues.GetValue("Provider");
			if( StringUtil.IsNullOrEmpty( provider ) == true )
			{
				// A missing or empty Provider throws before any text is built, and the same rule
				// applies to Data Source below.
				throw new DetailedException( "Access", "You must provide a Provider to connect access." );
			}
			builder.Append( "Provider=" ).Append( provider ).Append( ";" );

			string dataSource = keyValues.GetValue("Data Source");
			if( StringUtil.IsNullOrEmpty( dataSource ) == true )
			{
				throw new DetailedException( "Access", "You must provide a Data Source to connect access." );
			}
			builder.Append( "Data Source=" ).Append( dataSource ).Append( ";" );

			connectString = builder.ToString( );

			return connectString;
		}

        protected internal override ConnectionFactory CreateIdentifier( string sql, string commandText, ConnectionProperties<string, string> schemaCollection )
        {
			// Only sql and the name options reach the SchemaReader. commandText and
			// schemaCollection are not used.
			ConnectionFactory statement = new SchemaReader( sql, this.GetNameOptions( ) );

			return statement;
		}


        protected internal override SchemaMappingRewriter CreateRowLoader( )
		{
			// Hands the reader this provider instance together with two false flags.
			SchemaMappingRewriter reader = new SchemaMappingRewriter( this, false, false );

			return reader;
		}

        /// <summary>
        /// 실제로 조회된 결과로부터 카탈로그 이름을 가져옴.
        /// </summary>
		/// <param name="resultSet">데이터베이스에서 얻어온 테이블 및 테이블 스키마 정보</param>
		/// <returns></returns>
		protected internal override string GetDatabaseName( ResultSetReader resultSet )
		{
			// Ignores the result set and always returns the fixed catalog name, matching
			// GetDatabases.
			string name = "EvdeFen";

			return name;
		}

		/// <summary>
		/// 실제로 조회된 결과로부터 스키마 이름을 가져옴.
		/// </summary>
		/// <param name="resultSet">데이터베이스에서 얻어온 테이블 및 테이블 스키마 정보</param>
		/// <returns></returns>
		protected internal override string ReadSchemaName( ResultSetReader resultSet )
		{
			// Ignores the result set, matching the single schema that GetSchemas reports.
			string name = GetProviderName();

			return name;
		}

        

        /// <summary>
        /// LAST_INSERT_ID
        /// </summary>
        protected internal override string BuildMaxValueQuery( string name, string catalog, string schema, string table )
        {
			// SELECT @@Identity AS colName
			string format = "SELECT @@Identity AS {0}";
			// Only name is placed in the query, and catalog, schema and table are ignored.
			// Example: name "Id" gives "SELECT @@Identity AS Id".
			string retval = StringUtil.Format( format, new string[] { name } );
			return retval;
		}

		protected internal override System.Data.DbType NormalizeDbType( System.Data.DbType dataType )
		{
			System.Data.DbType retval;

			// Only DateTime is changed, becoming Object. Every other DbType is returned unchanged.
			switch( dataType )
			{
				case System.Data.DbType.DateTime:
					{
						retval = System.Data.DbType.Object;
						break;
					}

				default:
					{
						retval = dataType; break;
					}
			}

			return retval;
		}

        /// <summary>
        /// Access 범위 에러 발생시키지 않도록 Overriding
        /// </summary>
        /// <param name="value"></param>
        /// <param name="ordinal"></param>
        /// <param name="af"></param>
        public override object ConvertValue( object value, int ordinal, int af )
        {
			object retval;

			if( value == null )
			{
				retval = null;
			}
			else if( value is DateTime )
			{
				DateTime dt = (DateTime)value;
				// Dates with a year of 1753 or later, and all values that are not dates, go to the
				// base conversion. Example: a DateTime in year 1600 becomes null when af contains
				// NullOnInvalidDateFlag, and otherwise throws with the value in the message.
				if( dt.Year < 1753 )
				{
					// 빈 값을 처리해주는 옵션이 설정되어있지 않으면, 예외를 발생시킴
					if( ( af & DataAccessBase.NullOnInvalidDateFlag ) > 0 )
					{
						retval = null;
					}
					else
					{
						throw ErrorFactory5.Create( "SQLException", "Value [{0}] does not fall within the expected range,", new object[] { value.ToString( ) } );
					}

				}
				else
				{
					retval = base.ConvertValue( value, ordinal, af );
				}
			}
			else
			{
				retval = base.ConvertValue( value, ordinal, af );
			}

			return retval;
		}

        public override void SetCommandTimeout( DbCommand command, int timeout )
		{
			// Sets the timeout directly on the command with no extra checks or mapping.
			command.CommandTimeout = timeout;
		}

        public override NameCaseOptions GetNameOptions( )
		{
			// Creates a new object on each call. Identifiers use the bracket pattern "[{0}]" and
			// parameters use the "@{0}" pattern.
			NameCaseOptions retVal = new NameCaseOptions( "[{0}]", "@{0}", false, true, false, false, false );
			return retVal;
		}

		protected internal override IPlanner CreateLogger( )
		{
			// The cast assumes that the base class returns a TableWriter. If it returns any other
			// type, an InvalidCastException is thrown. Progress reporting is turned off before the
			// writer is returned.
			TableWriter writer = (TableWriter)base.CreateLogger( );
			writer.SetProgress( false );
			IPlanner planner = writer;
			return planner;
		}

		protected internal override int GetDbTypeCode( string providerType )
        {
			// 	Integer value of the OleDbType enumeration.
			int intType = StringUtil.ToInt32( providerType, 0 );

			int retType;
			// Only the nine listed codes are mapped. Every other value, including whatever ToInt32
			// yields for text it cannot parse, reaches the default branch and throws with the
			// OleDbType name.
			switch( intType )
			{
					// adSmallInt
				case 2:		retType = 10; break;
					// adInteger
				case 3:		retType = 11; break;
					// adDate
				case 7:		retType = 6; break;
					// adBoolean
				case 11:		retType = 3; break;
					// adSingle
				case 4:		retType = 15; break;
					// adDouble
				case 5:		retType = 8; break;
					// adBinary
				case 128:	retType = 1; break;
					// adWChar
				case 130:	retType = 16; break;
					// adCurrency
				case 6:		retType = 7; break;
				default:		throw this.CreateError( "Does not support data type: " + (System.Data.OleDb.OleDbType)intType + "." );
			}
			return retType;
		}

        protected internal override TypeMappingList GetDataTypes( )
        {
			// Builds a new list on every call. Several entries share a ColumnName but differ in
			// TypeName, so many type names resolve to one Access column type. For example, BIGINT
			// and INTEGER both map to LONG, and DATE, TIME and TIMESTAMP all map to DATETIME.
			TypeMappingList allDatatype = new TypeMappingList( );

			ColumnSpec textType1 = new ColumnSpec( );
			textType1.ColumnName			= "VARCHAR";
			textType1.DefaultSize		= 16;
			textType1.Scale					= 255;
			textType1.Alias			= "VARCHAR";
			textType1.DefaultValue		= null;
			textType1.TypeName		= "VARCHAR";
			textType1.AllowNull			= true;
			textType1.Searchable	= true;
			textType1.Tag			= null;
			textType1.Source			= null;
			allDatatype.Add(textType1);

			ColumnSpec textType2 = new ColumnSpec( );
			textType2.ColumnName			= "LONGTEXT";
			textType2.DefaultSize		= 16;
			textType2.Scale					= 2147483647;
			textType2.Alias			= "LONGTEXT";
			textType2.DefaultValue		= null;
			textType2.TypeName		= "VARCHAR";
			textType2.AllowNull			= true;
			textType2.Searchable	= true;
			textType2.Tag			= null;
			textType2.Source			= null;
			allDatatype.Add(textType2);

			ColumnSpec char1 = new ColumnSpec( );
			char1.ColumnName			= "VARCHAR";
			char1.DefaultSize		= 23;
			char1.Scale					= 255;
			char1.Alias			= "VARCHAR";
			char1.DefaultValue		= null;
			char1.TypeName		= "CHAR";
			char1.AllowNull			= true;
			char1.Searchable	= true;
			char1.Tag			= null;
			char1.Source			= null;
			allDatatype.Add(char1);

			ColumnSpec char2 = new ColumnSpec( );
			char2.ColumnName			= "LONGTEXT";
			// This is the only entry that sets SizeOverride. Its other fields follow the same
			// pattern as the rest.
			char2.SizeOverride			= 16;
			char2.DefaultSize		= 23;
			char2.Scale					= 2147483647;
			char2.Alias			= "LONGTEXT";
			char2.DefaultValue		= null;
			char2.TypeName		= "CHAR";
			char2.AllowNull			= true;
			char2.Searchable	= true;
			char2.Tag			= null;
			char2.Source			= null;
			allDatatype.Add(char2);

			ColumnSpec bool1 = new ColumnSpec( );
			bool1.ColumnName			= "BIT";
			bool1.DefaultSize		= 3;
			bool1.Scale					= 1;
			bool1.Alias			= "BIT";
			bool1.DefaultValue		= null;
			bool1.TypeName		= "BIT";
			bool1.AllowNull			= true;
			bool1.Searchable	= true;
			bool1.Tag			= null;
			bool1.Source			= null;
			allDatatype.Add(bool1);

			ColumnSpec binary1 = new ColumnSpec( );
			binary1.ColumnName			= "LONGBINARY";
			binary1.DefaultSize		= 1;
			binary1.Scale				= 2147483647;
			binary1.Alias			= "LONGBINARY";
			binary1.DefaultValue		= null;
			binary1.TypeName		= "BINARY";
			binary1.AllowNull			= true;
			binary1.Searchable	= true;
			binary1.Tag			= null;
			binary1.Source			= null;
			allDatatype.Add(binary1);

			ColumnSpec binary2 = new ColumnSpec( );
			binary2.ColumnName			= "LONGBINARY";
			binary2.DefaultSize		= 1;
			binary2.Scale				= 2147483647;
			binary2.Alias			= "LONGBINARY";
			binary2.DefaultValue		= null;
			binary2.TypeName		= "VARBINARY";
			binary2.AllowNull			= true;
			binary2.Searchable	= true;
			binary2.Tag		= null;
			binary2.Source		= null;
			allDatatype.Add(binary2);

			ColumnSpec i641 = new ColumnSpec( );
			i641.ColumnName			= "LONG";
			i641.DefaultSize		= 12;
			i641.Scale				= 19;
			i641.Alias			= "LONG";
			i641.DefaultValue		= null;
			i641.TypeName		= "BIGINT";
			i641.AllowNull			= true;
			i641.Searchable	= true;
			i641.Tag		= null;
			i641.Source		= null;
			allDatatype.Add(i641);

			ColumnSpec int1 = new ColumnSpec( );
			int1.ColumnName			= "LONG";
			int1.DefaultSize		= 11;
			int1.Scale				= 19;
			int1.Alias			= "LONG";
			int1.DefaultValue		= null;
			int1.TypeName		= "INTEGER";
			int1.AllowNull			= true;
			int1.Searchable	= true;
			int1.Tag		= null;
			int1.Source		= null;
			allDatatype.Add(int1);

			ColumnSpec intShort = new ColumnSpec( );
			intShort.ColumnName			= "SHORT";
			intShort.DefaultSize		= 10;
			intShort.Scale				= 5;
			intShort.Alias		= "SHORT";
			intShort.DefaultValue	= null;
			intShort.TypeName	= "SMALLINT";
			intShort.AllowNull		= true;
			intShort.Searchable	= true;
			intShort.Tag		= null;
			intShort.Source		= null;
			allDatatype.Add(intShort);

			ColumnSpec float1 = new ColumnSpec( );
			float1.ColumnName			= "SINGLE";
			float1.DefaultSize		= 15;
			float1.Scale					= 24;
			float1.Alias		= "SINGLE";
			float1.DefaultValue		= null;
			float1.TypeName		= "FLOAT";
			float1.AllowNull			= true;
			float1.Searchable	= true;
			float1.Tag		= null;
			float1.Source		= null;
			allDatatype.Add(float1);

			ColumnSpec double1 = new ColumnSpec( );
			double1.ColumnName			= "DOUBLE";
			double1.DefaultSize		= 8;
			double1.Scale				= 53;
			double1.Alias		= "DOUBLE";
			double1.DefaultValue	= null;
			double1.TypeName	= "DOUBLE";
			double1.AllowNull		= true;
			double1.Searchable	= true;
			double1.Tag		= null;
			double1.Source		= null;
			allDatatype.Add(double1);

			ColumnSpec decimal1 = new ColumnSpec( );
			decimal1.ColumnName			= "CURRENCY";
			decimal1.DefaultSize	= 7;
			decimal1.Scale				= 53;
			decimal1.Alias			= "CURRENCY";
			decimal1.DefaultValue	= null;
			decimal1.TypeName	= "DECIMAL";
			decimal1.AllowNull		= true;
			decimal1.Searchable	= true;
			decimal1.Tag		= null;
			decimal1.Source		= null;
			allDatatype.Add(decimal1);

			ColumnSpec datetim1 = new ColumnSpec( );
			datetim1.ColumnName			= "DATETIME";
			datetim1.DefaultSize	= 5;
			datetim1.Scale				= 8;
			datetim1.Alias			= "DATETIME";
			datetim1.DefaultValue	= null;
			datetim1.TypeName	= "DATE";
			datetim1.AllowNull		= true;
			datetim1.Searchable	= true;
			datetim1.Tag		= null;
			datetim1.Source		= null;
			allDatatype.Add(datetim1);

			ColumnSpec datetim2 = new ColumnSpec( );
			datetim2.ColumnName			= "DATETIME";
			datetim2.DefaultSize	= 17;
			datetim2.Scale				= 8;
			datetim2.Alias			= "DATETIME";
			datetim2.DefaultValue	= null;
			datetim2.TypeName	= "TIME";
			datetim2.AllowNull		= true;
			datetim2.Searchable	= true;
			datetim2.Tag		= null;
			datetim2.Source		= null;
			allDatatype.Add(datetim2);

			ColumnSpec datetim3 = new ColumnSpec( );
			datetim3.ColumnName			= "DATETIME";
			datetim3.DefaultSize	= 6;
			datetim3.Scale				= 8;
			datetim3.Alias			= "DATETIME";
			datetim3.DefaultValue	= null;
			datetim3.TypeName	= "TIMESTAMP";
			datetim3.AllowNull		= true;
			datetim3.Searchable	= true;
			datetim3.Tag		= null;
			datetim3.Source		= null;
			allDatatype.Add(datetim3);

			return allDatatype;
        }

        /// <summary>
        /// Returns true for every input, including null, so each type name is handled as a
        /// date-time type.
        /// </summary>
        protected internal override bool IsDateTimeType( string dataType )
        {
			bool retval = true;
			return retval;
        }
#endregion

#region 자체 개발 utility 함수

		/// <summary>
		/// The first argument is the table being updated and is aliased A. The second is the joined
		/// source and is aliased B. Each column adds A.col=B.col to the SET list, and each column
		/// whose position appears in pkOrdinals also adds one to the ON condition.
		/// </summary>
		private string BuildUpdateSql( string key, string target, RecordList2<string> columnList, int[] pkOrdinals )
		{
			SqlBuilder join = new SqlBuilder( );
			SqlBuilder set = new SqlBuilder( );

			for( int int1 = 0; int1 < columnList.Length( ); int1++ )
			{
				string target2 = columnList.GetAt( int1 );

				// Compares every key ordinal with the current position. A duplicated ordinal
				// therefore adds the same key comparison twice.
				for( int int2 = 0; int2 < pkOrdinals.Length; int2++ )
				{
					if( pkOrdinals[ int2 ] == int1 )
					{
						if( join.Length( ) > 0 )
						{
							join.Append( " AND " );
						}
						join.Append( "A." ).Append( this.DecorateColumnName( target2 ) ).Append( "=B." ).Append( this.DecorateColumnName( target2 ) );
					}
				}

				if( set.Length( ) > 0 )
				{
					set.Append( "," );
				}
				// Key columns are also assigned in SET, so every listed column is copied from B to
				// A. Example: with Id, Name, Price and key {0}, the SQL is UPDATE t AS A RIGHT
				// JOIN s AS B ON (A.Id=B.Id) SET A.Id=B.Id,A.Name=B.Name,A.Price=B.Price, with
				// each name passed through DecorateColumnName.
				set.Append( "A." ).Append( this.DecorateColumnName( target2 ) ).Append( "=B." ).Append( this.DecorateColumnName( target2 ) );
			}

			string retval = "UPDATE " + key + " AS A RIGHT JOIN " + target + " AS B ON ("
				+ join.ToString( ) + ")" + ( set.Length( ) > 0 ? " SET " + set.ToString( ) : "" );
			return retval;
		}

#endregion


        public static bool IsOleDbProviderName( string fromProductName )
		{
			// Returns false for null or empty input. Otherwise it returns true when the name
			// contains either "sqlite" or "System.Data.OleDb". Example: "System.Data.OleDb" gives
			// true, and "Oracle" gives false.
			bool retVal = !StringUtil.IsNullOrEmpty( fromProductName ) && ( StringUtil.Contains( fromProductName, "sqlite" ) || StringUtil.Contains( fromProductName, "System.Data.OleDb" ) );
			return retVal;
		}
	} // end class AccessDataAccess
} // end namespace DataProvider
