/*
 * Supports server calls that go beyond plain SQL text. Three small classes copy one row of a
 * metadata result into readonly fields by column name, and two more only hold qualified names.
 * RpcRequest writes a procedure call, by name or by numeric id, followed by each parameter's name,
 * status, type, value and optional metadata. ExecuteSqlParameterBuilder produces that parameter
 * list for a parameterised statement: the statement text, a declaration string and one entry per
 * value, encrypting a value when key information exists for its name. TableValuedRpcRequest works
 * like RpcRequest, but it first turns DataTable values into TableValueRows, fetches their table
 * types' column types with a single query, and writes those tables inline.
 */
using System;
using System.Data;

namespace ruo240C {
   internal sealed class PrimaryKeyColumn {
      public readonly string Catalog;
      public readonly string Owner;
      public readonly string Table;
      public readonly string Column;
      public readonly string KeyName;
      public readonly short KeySequence;
      public PrimaryKeyColumn( string catalog, string owner, string table, string column, string keyName, short keySequence ) {
         Catalog = catalog;
         Owner = owner;
         Table = table;
         Column = column;
         KeyName = keyName;
         KeySequence = keySequence;
      }
      /// <summary>
      /// The string casts let null cells through as null. KEY_SEQ, however, must come back as a
      /// boxed short, because unboxing any other type to short throws InvalidCastException.
      /// </summary>
      internal static PrimaryKeyColumn FromReader( KWt reader ) {
         PrimaryKeyColumn res = new PrimaryKeyColumn( (string)reader.C( "TABLE_QUALIFIER" ), (string)reader.C( "TABLE_OWNER" ), (string)reader.C( "TABLE_NAME" ), (string)reader.C( "COLUMN_NAME" ), (string)reader.C( "PK_NAME" ), (short)reader.C( "KEY_SEQ" ) );
         return res;
      }
   }
   internal sealed class KeyColumnUsage {
      public readonly string Catalog;
      public readonly string Schema;
      public readonly string Table;
      public readonly string Column;
      private KeyColumnUsage( string catalog, string schema, string table, string column ) {
         Catalog = catalog;
         Schema = schema;
         Table = table;
         Column = column;
      }
      /// <summary>
      /// All four cells are cast to string, so null values come through as null.
      /// </summary>
      internal static KeyColumnUsage FromReader( KWt reader ) {
         KeyColumnUsage co = new KeyColumnUsage( (string)reader.C( "TABLE_CATALOG" ), (string)reader.C( "TABLE_SCHEMA" ), (string)reader.C( "TABLE_NAME" ), (string)reader.C( "COLUMN_NAME" ) );
         return co;
      }
   }
   internal sealed class DomainType {
      private readonly string catalog;
      private readonly string schema;
      private readonly string name;
      private readonly string dataType;
      private DomainType( string catalog, string schema, string name, string dataType ) {
         this.catalog = catalog;
         this.schema = schema;
         this.name = name;
         this.dataType = dataType;
      }
      internal static DomainType FromReader( KWt reader ) {
         DomainType co = new DomainType( (string)reader.C( "DOMAIN_CATALOG" ), (string)reader.C( "DOMAIN_SCHEMA" ), (string)reader.C( "DOMAIN_NAME" ), (string)reader.C( "DATA_TYPE" ) );
         return co;
      }
      /// <summary>
      /// Returns the stored data type only when all three names match this domain exactly, using
      /// case-sensitive ordinal equality; otherwise it returns null. The arguments must be
      /// non-null, because Equals is called on them.
      /// </summary>
      public string GetDataType( string catalog, string schema, string name ) {
         string res = ( catalog.Equals( this.catalog ) && schema.Equals( this.schema ) && name.Equals( this.name ) ) ? dataType : null;
         return res;
      }
   }
   internal sealed class QualifiedTableName {
      public readonly string Catalog;
      public readonly string Schema;
      public readonly string Table;
      public QualifiedTableName( string catalog, string schema, string table ) {
         Catalog = catalog;
         Schema = schema;
         Table = table;
      }
   }
   internal sealed class QualifiedColumnName {
      public readonly string Catalog;
      public readonly string Schema;
      public readonly string Table;
      public readonly string Column;
      public QualifiedColumnName( string catalog, string schema, string table, string column ) {
         Catalog = catalog;
         Schema = schema;
         Table = table;
         Column = column;
      }
   }
   /// <summary>
   /// Describes one procedure call; procedureId is -1 whenever the call is made by name.
   /// </summary>
   internal sealed class RpcRequest : KxN {
      private readonly int procedureId;
      private readonly string procedureName;
      private readonly vaG<Kzz> parameters;
      /// <summary>
      /// The two public constructors differ only in which of id or name they set; the name form
      /// passes -1 as the id.
      /// </summary>
      public RpcRequest( KdE session, int procedureId, vaG<Kzz> parameters, KWi options )
         : this( session, procedureId, null, parameters, options ) {
      }
      public RpcRequest( KdE session, string procedureName, vaG<Kzz> parameters, KWi options )
         : this( session, -1, procedureName, parameters, options ) {
      }
      /// <summary>
      /// Written after the procedure name or id; nothing in this class assigns it after this
      /// initialiser.
      /// </summary>
      private short optionFlags = 0;
      private RpcRequest( KdE session, int procedureId, string procedureName, vaG<Kzz> parameters, KWi options )
         : base( session, options ) {
         this.procedureId = procedureId;
         this.procedureName = procedureName;
         this.parameters = parameters;
      }
      public override KWt Bh() {
         KWU writer = new KWU();
         KxN.H( h, writer );
         // A name takes precedence. Without one, 65535 is written, followed by procedureId.
         if ( procedureName != null ) {
            Kqs.b( writer, procedureName );
         }
         else {
            Kqs.x( writer, 65535 );
            Kqs.x( writer, procedureId );
         }
         Kqs.x( writer, optionFlags );
         // Each parameter is written as name N, status Y, type Q and value H.
         // ExecuteSqlParameterBuilder sets Y to 8 and supplies metadata m for encrypted values,
         // and that metadata follows the value.
         foreach ( Kzz parameter in parameters ) {
            Kqs.q( writer, parameter.N );
            Kqs.G( (KYP)writer, parameter.Y );
            KqF.k( writer, T.dir, parameter.Q );
            KqF.G( writer, T.dir, parameter.Q, parameter.H );
            if ( parameter.m != null ) {
               Kqs.I( (KYP)writer, parameter.m );
            }
         }
         Kdl response = this.B.n( writer.Th(), 3 );
         KWt result = new KxJ( response, this.t );
         return result;
      }
   }
   /// <summary>
   /// Builds the parameter list for running a statement with bound values. The first two entries
   /// are always the statement text and the declaration string, each typed with RHU.x(4000,
   /// collation), and the values follow in parameter order.
   /// </summary>
   internal sealed class ExecuteSqlParameterBuilder {
      private readonly vdW statement;
      private readonly GKt parameters;
      private readonly KzR collation;
      /// <summary>
      /// Created once per builder and reused for every encrypted value.
      /// </summary>
      private readonly KqN cipher;
      /// <summary>
      /// Passed to KqF.t when each value is serialised into plain bytes.
      /// </summary>
      private readonly long serializerOptions;
      public ExecuteSqlParameterBuilder( vdW statement, GKt parameters, KzR collation, long serializerOptions ) {
         this.statement = statement;
         this.parameters = parameters;
         this.collation = collation;
         cipher = new KqN();
         this.serializerOptions = serializerOptions;
      }
      public vaG<Kzz> CreateStatementParameters() {
         vaG<Kzz> result = new vaG<Kzz>();
         Kzz statementParameter = new Kzz();
         statementParameter.Q = RHU.x( (short)4000, collation );
         statementParameter.H = GetStatementText();
         result.Add( statementParameter );
         Kzz declarationParameter = new Kzz();
         declarationParameter.Q = RHU.x( (short)4000, collation );
         declarationParameter.H = BuildParameterDeclarations();
         result.Add( declarationParameter );
         return result;
      }
      public vaG<Kzz> CreateParameters( vaG<KzG> encryptionInfo ) {
         vaG<Kzz> result = CreateStatementParameters();
         AddParameters( result, encryptionInfo );
         return result;
      }
      private void AddParameters( vaG<Kzz> target, vaG<KzG> encryptionInfo ) {
         Kqa hmac = new Kqa();
         for ( int index = 0;index < parameters.H();index++ ) {
            GKN parameter = parameters.x( index );
            string name = "@" + parameter.y();
            KzG keyInfo = KqF.Ky( encryptionInfo, name );
            // The type comes from parameter.f(). Precision and scale come from Kxm.L on
            // parameter.A() and overwrite the type's V and dne, so the plain bytes are encoded
            // with those values.
            RHU typeInfo = Kxm.x( parameter.f() );
            int[] precisionScale = Kxm.L( parameter.A() );
            typeInfo.V = (short)precisionScale[0];
            typeInfo.dne = (short)precisionScale[1];
            byte[] plain = KqF.t( serializerOptions, typeInfo.dnc, typeInfo.dnd, (int)typeInfo.o, typeInfo.V, typeInfo.dne, parameter.t() );
            Kzz item;
            // A value is encrypted only when key information exists and its S member is set;
            // otherwise it is sent as is, under the builder's collation.
            if ( keyInfo != null && keyInfo.S != null ) {
               // The IV is the first 16 bytes of hmac.I over the plain bytes, computed with key
               // S.X.
               byte[] mac = hmac.I( keyInfo.S.X, plain );
               byte[] iv = new byte[16];
               KtU.I( mac, 0, iv, 0, iv.Length );
               // Room is reserved for whole 16-byte blocks, always one more than plain fills
               // completely. For example, 20 plain bytes give 2 blocks and a total of 1 + 32 + 16
               // + 32 = 81 bytes, and exactly 16 plain bytes also give 2 blocks.
               int blockCount = plain.Length / 16 + 1;
               int macLength = 32;
               int ivOffset = 1 + macLength;
               int cipherOffset = ivOffset + 16;
               int totalLength = 1 + macLength + iv.Length + ( blockCount * 16 );
               // Layout: byte 0 is 1, bytes 1 to 32 hold the second MAC, bytes 33 to 48 hold the
               // IV, and the cipher text starts at byte 49.
               byte[] encrypted = new byte[totalLength];
               encrypted[0] = (byte)1;
               KtU.I( iv, 0, encrypted, ivOffset, iv.Length );
               byte[] cipherText = cipher.j( keyInfo.S.m, iv, plain );
               KtU.I( cipherText, 0, encrypted, cipherOffset, cipherText.Length );
               // The MAC input is 1, then the IV, the cipher text and a trailing 1. For 32 bytes
               // of cipher text that is 1 + 16 + 32 + 1 = 50 bytes, and the MAC computed with key
               // S.C then fills bytes 1 to 32.
               byte[] authData = new byte[1 + iv.Length + cipherText.Length + 1];
               authData[0] = (byte)1;
               KtU.I( iv, 0, authData, 1, iv.Length );
               KtU.I( cipherText, 0, authData, 1 + iv.Length, cipherText.Length );
               authData[authData.Length - 1] = (byte)1;
               mac = hmac.I( keyInfo.S.C, authData );
               KtU.I( mac, 0, encrypted, 1, macLength );
               // The entry sent has type RHU.I() and status 8, and its metadata carries the
               // value's real type, which RpcRequest writes after the value.
               byte[] metadata = BuildCipherMetadata( typeInfo, parameter, keyInfo );
               item = new Kzz();
               item.N = name;
               item.Q = RHU.I();
               item.H = encrypted;
               item.Y = 8;
               item.m = metadata;
               target.Add( item );
            }
            else {
               // Unencrypted values keep their own type with the builder's collation and send the
               // original value object rather than plain.
               typeInfo.dnd = collation;
               item = new Kzz();
               item.N = name;
               item.Q = typeInfo;
               item.H = parameter.t();
               item.Y = 0;
               target.Add( item );
            }
         }
      }
      /// <summary>
      /// The first switch counts bytes and gathers the fields for each type code, the second writes
      /// those fields after the type byte at index 0, and the key information goes last; type codes
      /// not listed throw. Example: type 175 with a length of 10 uses 1 type byte, 2 bytes for
      /// maxLength, 4 for lcid and 1 for sortId, which makes 8, and 23 key bytes bring the total to
      /// 31.
      /// </summary>
      private byte[] BuildCipherMetadata( RHU typeInfo, GKN parameter, KzG keyInfo ) {
         int length = 0;
         int typeId = typeInfo.dnc;
         length++;
         int lcid = 0;
         byte sortId = 0;
         int maxLength = 0;
         byte precision = 0;
         byte scale = 0;
         switch ( typeId ) {
            case 104: {
                  maxLength = 1;
                  length++;
                  break;
               }
            case 175: {
                  // maxLength is parameter.A().Length here, and twice that for 231, so a length of
                  // 10 gives 20 there.
                  maxLength = parameter.A().Length;
                  length += 2;
                  lcid = collation.n();
                  length += 4;
                  sortId = collation.f();
                  length++;
                  break;
               }
            case 231: {
                  maxLength = parameter.A().Length * 2;
                  length += 2;
                  lcid = collation.n();
                  length += 4;
                  sortId = collation.f();
                  length++;
                  break;
               }
            // 42 and 111 share one path and start out as 111. The second switch then keeps 111
            // with a length byte when uS() is 0, switches to 40 with no extra byte when uS() is 1,
            // and otherwise switches to 41 followed by scale.
            case 42:
            case 111: {
                  typeId = 111;
                  ti temporalType = (ti)parameter.t();
                  if ( temporalType.uS() == 0 ) {
                     maxLength = (int)typeInfo.o;
                     length++;
                  }
                  else if ( temporalType.uS() != 1 ) {
                     scale = (byte)typeInfo.dne;
                     length++;
                  }
                  break;
               }
            // 40 adds nothing beyond the type byte, and the second switch has no case for it.
            case 40: {
                  break;
               }
            // 106 is written as 108 with maxLength 11, and a precision of 0 from Kxm.L is raised
            // to 1.
            case 106:
            case 108: {
                  typeId = 108;
                  maxLength = 11;
                  length++;
                  int[] precisionScale = Kxm.L( parameter.A() );
                  precision = precisionScale[0] == 0 ? (byte)1 : (byte)precisionScale[0];
                  length++;
                  scale = (byte)precisionScale[1];
                  length++;
                  break;
               }
            case 109: {
                  maxLength = 8;
                  length++;
                  break;
               }
            // 165 takes its two-byte length from the H array of the KGl value.
            case 165: {
                  maxLength = (int)( (KGl)parameter.t() ).H.Length;
                  length += 2;
                  break;
               }
            case 36:
            case 38: {
                  maxLength = (int)typeInfo.o;
                  length++;
                  break;
               }
            default: {
                  throw new Exception( "Type " + typeId + " is not supported." );
               }
         }
         byte[] keyInfoBytes = BuildEncryptionKeyInfo( keyInfo );
         length += keyInfoBytes.Length;
         // Each case below advances offset by exactly the bytes counted above, so keyInfoBytes
         // fills the final bytes of metadata.
         int offset = 0;
         byte[] metadata = new byte[length];
         metadata[0] = (byte)typeId;
         offset++;
         switch ( typeId ) {
            case 36:
            case 38:
            case 104:
            case 109: {
                  metadata[offset] = (byte)maxLength;
                  offset++;
                  break;
               }
            case 111: {
                  ti temporalType = (ti)parameter.t();
                  if ( temporalType.uS() == 0 ) {
                     metadata[offset] = (byte)maxLength;
                     offset++;
                  }
                  else {
                     if ( temporalType.uS() == 1 ) {
                        metadata[0] = 40;
                     }
                     else {
                        metadata[0] = 41;
                        metadata[offset] = scale;
                        offset++;
                     }
                  }
                  break;
               }
            case 108: {
                  metadata[offset] = (byte)maxLength;
                  offset++;
                  metadata[offset] = precision;
                  offset++;
                  metadata[offset] = scale;
                  offset++;
                  break;
               }
            case 175:
            case 231: {
                  // KYx.p fills two bytes and KYx.y fills four, matching the offset steps.
                  KYx.p( metadata, offset, maxLength );
                  offset += 2;
                  KYx.y( metadata, offset, lcid );
                  offset += 4;
                  metadata[offset] = sortId;
                  offset++;
                  break;
               }
            case 165: {
                  KYx.p( metadata, offset, maxLength );
                  offset += 2;
                  break;
               }
         }
         KtU.I( keyInfoBytes, 0, metadata, offset, keyInfoBytes.Length );
         return metadata;
      }
      /// <summary>
      /// Lays out 23 bytes: f, E, the three four-byte values S.W, S.Y and S.q, 8 bytes reserved for
      /// S.N, and then C. The size assumes S.N is 8 bytes, and C is written directly after whatever
      /// S.N holds.
      /// </summary>
      private byte[] BuildEncryptionKeyInfo( KzG keyInfo ) {
         int length = 0;
         length++;
         length++;
         length += 4;
         length += 4;
         length += 4;
         length += 8;
         length++;
         byte[] data = new byte[length];
         int offset = 0;
         data[offset++] = keyInfo.f;
         data[offset++] = keyInfo.E;
         KYx.y( data, offset, keyInfo.S.W );
         offset += 4;
         KYx.y( data, offset, keyInfo.S.Y );
         offset += 4;
         KYx.y( data, offset, keyInfo.S.q );
         offset += 4;
         KtU.I( keyInfo.S.N, 0, data, offset, keyInfo.S.N.Length );
         offset += keyInfo.S.N.Length;
         data[offset] = keyInfo.C;
         return data;
      }
      private string BuildParameterDeclarations() {
         KOO builder = new KOO();
         for ( int index = 0;index < parameters.H();index++ ) {
            if ( builder.I() > 0 ) {
               builder.iJ( ", " );
            }
            GKN parameter = parameters.x( index );
            builder.iJ( "@" ).iJ( parameter.y() );
            builder.iJ( " " );
            builder.iJ( Kxm.D( parameter.f(), parameter ) );
         }
         string declarations = builder.ToString();
         return declarations;
      }
      private string GetStatementText() {
         string text = statement.ToString();
         return text;
      }
   }
   /// <summary>
   /// The constructor runs the table-type query at once, so creating this request already sends a
   /// query whenever a DataTable parameter is present.
   /// </summary>
   internal sealed class TableValuedRpcRequest : KxN {
      private readonly int procedureId;
      private readonly string procedureName;
      private readonly vaG<Kzz> parameters;
      /// <summary>
      /// Filled by LoadTableTypeColumns only when at least one DataTable parameter exists;
      /// otherwise it stays null.
      /// </summary>
      private vaG<TableTypeColumn> tableTypeColumns;
      public TableValuedRpcRequest( KdE session, string procedureName, vaG<Kzz> parameters, KWi options )
         : this( session, -1, procedureName, parameters, options ) {
      }
      private short optionFlags = 0;
      private TableValuedRpcRequest( KdE session, int procedureId, string procedureName, vaG<Kzz> parameters, KWi options )
         : base( session, options ) {
         this.procedureId = procedureId;
         this.procedureName = procedureName;
         this.parameters = parameters;
         LoadTableTypeColumns();
      }
      private void LoadTableTypeColumns() {
         KOO filter = new KOO();
         KOO buffer = new KOO();
         // A parameter qualifies when its type code equals RHU.Ds.dnc and its value is a
         // DataTable. Its value is replaced in place with TableValueRows, so the Kzz objects
         // passed in are changed.
         foreach ( Kzz parameter in parameters ) {
            if ( RHU.Ds.dnc == parameter.Q.dnc && parameter.H is DataTable ) {
               parameter.H = TableValueRows.FromDataTable( (DataTable)parameter.H );
               // parameter.E is escaped and used as a t.name value here, and the same E is the key
               // that FindColumnType matches later.
               string typeName = EscapeLiteral( buffer, parameter.E );
               // Two types A and B give " t.name='A' OR t.name='B'", which is appended in
               // parentheses after TableTypeColumnsQuery.
               if ( filter.I() == 0 ) {
                  filter.iJ( " t.name='" ).iJ( typeName ).iJ( "'" );
               }
               else {
                  filter.iJ( " OR t.name='" ).iJ( typeName ).iJ( "'" );
               }
            }
         }
         if ( filter.I() > 0 ) {
            vzU query = vzU.S( TableTypeColumnsQuery + " AND (" + filter.ToString() + ")" );
            // The query runs as a plain KxF batch, and each returned row becomes one
            // TableTypeColumn.
            KxF batch = new KxF( this.B, this.t, Kdi.t( query, null ) );
            KWt reader = batch.Bh();
            tableTypeColumns = new vaG<TableTypeColumn>();
            while ( reader.Ta() ) {
               string tableTypeName = (string)reader.C( "table_type_name" );
               string columnName = (string)reader.C( "column_name" );
               string dataType = (string)reader.C( "data_type" );
               // max_length is unboxed as short and then widened. precision and scale must come
               // back as bytes, or the unboxing throws.
               int maxLength = (short)reader.C( "max_length" );
               byte precision = (byte)reader.C( "precision" );
               byte scale = (byte)reader.C( "scale" );
               tableTypeColumns.Add( new TableTypeColumn( tableTypeName, columnName, dataType, maxLength, precision, scale ) );
            }
            reader.q();
         }
      }
      /// <summary>
      /// Doubles each single quote so the value can sit inside a quoted literal, so a'b becomes
      /// a''b. The caller passes in one shared buffer, and W(0) is called on it before a new value
      /// is appended.
      /// </summary>
      private static string EscapeLiteral( KOO buffer, string value ) {
         if ( !UK.Eq( value ) ) {
            buffer.W( 0 );
            for ( int index = 0;index < value.Length;index++ ) {
               char ch = value[index];
               if ( ch == '\'' ) {
                  buffer.iJ( '\'' );
               }
               buffer.iJ( ch );
            }
         }
         string escaped = buffer.ToString();
         return escaped;
      }
      public override KWt Bh() {
         KWU writer = new KWU();
         KxN.H( base.h, writer );
         if ( procedureName != null ) {
            Kqs.b( writer, procedureName );
         }
         else {
            Kqs.x( writer, 65535 );
            Kqs.x( writer, procedureId );
         }
         Kqs.x( writer, optionFlags );
         foreach ( Kzz parameter in parameters ) {
            // Only parameters converted in the constructor take the table path; all others are
            // written as in RpcRequest.
            if ( RHU.Ds.dnc == parameter.Q.dnc && parameter.H is TableValueRows ) {
               Kqs.q( writer, parameter.N );
               Kqs.G( (KYP)writer, parameter.Y );
               KqF.k( writer, T.dir, parameter.Q );
               // Three zero bytes follow the type, and the column count comes after them.
               writer.ia( 0 );
               writer.ia( 0 );
               writer.ia( 0 );
               TableValueRows table = (TableValueRows)parameter.H;
               int columnCount = table.ColumnCount();
               RHU[] columnTypes = new RHU[columnCount];
               writer.iQ( columnCount );
               // For each column the code writes iZ(0), iQ(1), the type found by name and a zero
               // byte. The types are kept so the row values are encoded with them.
               for ( int column = 0;column < columnCount;column++ ) {
                  writer.iZ( 0 );
                  writer.iQ( 1 );
                  RHU columnType = FindColumnType( tableTypeColumns, parameter.E, table.GetColumnName( column ) );
                  columnTypes[column] = columnType;
                  KqF.k( writer, T.dir, columnType );
                  writer.ia( 0 );
               }
               // A single zero byte closes the column list.
               writer.ia( 0 );
               // Each row is prefixed with byte 1 and its values follow in column order; a single
               // zero byte after the loop ends the rows.
               for ( int rowIndex = 0;rowIndex < table.RowCount();rowIndex++ ) {
                  object[] row = table.GetRow( rowIndex );
                  writer.ia( 1 );
                  for ( int column = 0;column < columnCount;column++ ) {
                     KqF.G( writer, T.dir, columnTypes[column], row[column] );
                  }
               }
               writer.ia( 0 );
            }
            else {
               Kqs.q( writer, parameter.N );
               Kqs.G( (KYP)writer, parameter.Y );
               KqF.k( writer, T.dir, parameter.Q );
               KqF.G( writer, T.dir, parameter.Q, parameter.H );
            }
         }
         Kdl response = this.B.n( writer.Th(), 3 );
         KWt result = new KxJ( response, this.t );
         return result;
      }
      /// <summary>
      /// Searches the list linearly, comparing table type and column name with UK.Xd. The first
      /// match builds the type from the stored data type, length, precision and scale, with the
      /// collation replaced by KqG.BX(T.m). If nothing matches, an exception is thrown.
      /// </summary>
      private RHU FindColumnType( vaG<TableTypeColumn> columns, string tableTypeName, string columnName ) {
         foreach ( TableTypeColumn column in columns ) {
            if ( UK.Xd( tableTypeName, column.TableTypeName() ) && UK.Xd( columnName, column.ColumnName() ) ) {
               RHU typeInfo = Kqd.I( vlP.x( column.DataType() ), T.dir, column.MaxLength(), column.Precision(), column.Scale(), true );
               typeInfo.dnd = KqG.BX( T.m );
               return typeInfo;
            }
         }
         throw new Exception( "Unknown table:column " + tableTypeName + ":" + columnName );
      }
      /// <summary>
      /// Lists the columns of user-defined table types. LoadTableTypeColumns appends the name
      /// filter and reads only table_type_name, column_name, data_type, max_length, precision and
      /// scale.
      /// </summary>
      private static string TableTypeColumnsQuery = "SELECT t.name [table_type_name] " + ",schema_name(t.schema_id) [schema_name] " + ",c.name [column_name] " + ",y.name [data_type] " + ",c.max_length " + ",c.precision " + ",c.scale " + ",c.is_identity " + ",c.is_nullable " + "FROM sys.table_types t " + "INNER JOIN sys.columns c ON c.object_id = t.type_table_object_id " + "INNER JOIN sys.types y ON y.user_type_id = c.user_type_id " + "WHERE t.is_user_defined = 1 " + "AND t.is_table_type = 1";
   }
   internal sealed class TableTypeColumn {
      private readonly string tableTypeName;
      private readonly string columnName;
      private readonly string dataType;
      private readonly int maxLength;
      private readonly byte precision;
      private readonly byte scale;
      public TableTypeColumn( string tableTypeName, string columnName, string dataType, int maxLength, byte precision, byte scale ) {
         this.tableTypeName = tableTypeName;
         this.columnName = columnName;
         this.dataType = dataType;
         this.maxLength = maxLength;
         this.precision = precision;
         this.scale = scale;
      }
      public string TableTypeName() {
         string value = tableTypeName;
         return value;
      }
      public string ColumnName() {
         string value = columnName;
         return value;
      }
      public string DataType() {
         string value = dataType;
         return value;
      }
      public int MaxLength() {
         int value = maxLength;
         return value;
      }
      public byte Precision() {
         byte value = precision;
         return value;
      }
      public byte Scale() {
         byte value = scale;
         return value;
      }
   }
   /// <summary>
   /// Holds DataTable contents as column names plus rows of values in the same column order. Bh
   /// pairs row[i] with the type of column i, so the DataTable's column order decides the order in
   /// which values are written.
   /// </summary>
   internal sealed class TableValueRows {
      private readonly string[] columnNames;
      private vaG<object[]> rows = new vaG<object[]>();
      private TableValueRows( string[] columnNames ) {
         this.columnNames = columnNames;
      }
      public int ColumnCount() {
         int count = columnNames.Length;
         return count;
      }
      public string GetColumnName( int index ) {
         string name = columnNames[index];
         return name;
      }
      public object[] GetRow( int index ) {
         object[] row = rows.Vc( index );
         return row;
      }
      private void AddRow( object[] row ) {
         rows.Add( row );
      }
      public int RowCount() {
         int count = rows.Rl();
         return count;
      }
      /// <summary>
      /// Column names and rows are taken in the DataTable's own order, and each row is stored as
      /// its ItemArray.
      /// </summary>
      public static TableValueRows FromDataTable( DataTable table ) {
         TableValueRows result = null;
         string[] names = new string[table.Columns.Count];
         for ( int index = 0;index < table.Columns.Count;index++ ) {
            names[index] = table.Columns[index].ColumnName;
         }
         result = new TableValueRows( names );
         foreach ( DataRow row in table.Rows ) {
            result.AddRow( row.ItemArray );
         }
         return result;
      }
   }
}
