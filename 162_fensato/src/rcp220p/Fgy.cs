/*
 * Parses a result body from the FPz stream at construction and keeps it for reading. The leading
 * kind code picks the branch: 1 carries nothing, 2 rows, 3 a keyspace, 4 a prepared id with column
 * metadata, and 5 a schema change; any other code throws. For rows, column metadata is read first,
 * then every row is decoded at once into a DecodedRow list, with values converted by type code
 * through the recursive DecodeValue. Callers then walk the rows with a cursor: u advances, z
 * returns the current values, P repositions, and sC drops the stored rows.
 */
using System;

namespace rcp220p {

  // represents the data part of the raw CQL Result
  // http://github.com/apache/cassandra/blob/trunk/doc/native_protocol_v5.spec#L997
  internal class Fgy : Fhj {
    // data structure to represent the records
    private int kind;
    private string keyspace;
    /// <summary>
    /// Set only when the rows metadata flags include 2; reset to null at the start of every rows
    /// metadata read.
    /// </summary>
    private byte[] pagingState;
    private FRb[] columns;
    private int rowCount;
    /// <summary>
    /// Cursor into rows, where -1 means before the first row. Only P and u change it, both under
    /// syncRoot.
    /// </summary>
    private int currentRow;
    private FPz reader;
    /// <summary>
    /// Filled only for kind 2; null for other kinds and after sC.
    /// </summary>
    private Wjh<DecodedRow> rows;
    private FNP schemaChange = null;
    private byte[] preparedId = null;
    /// <summary>
    /// Guards the cursor so that the range check and update in P, and the increment and end test in
    /// u, each happen together.
    /// </summary>
    private object syncRoot = new object ( );
    /// <summary>
    /// reader must be assigned before Read, because Read and its helpers pull every value from it.
    /// </summary>
    public Fgy ( FNX frame, FPz stream ) : base ( frame ){
      reader = stream;
      this . Read ( frame );
    }

    public string i ( ) {
      string value = keyspace;
      return value;
    }
    public FRb[] s ( ) {
      FRb[] value = columns;
      return value;
    }
    public byte[] L ( ) {
      byte[] value = preparedId;
      return value;
    }
    public FNP Q ( ) {
      FNP value = schemaChange;
      return value;
    }

    /// <summary>
    /// Accepts -1 through rowCount - 1, and -1 rewinds so the next u lands on row 0. With 3 rows,
    /// P(3) returns false and leaves the cursor where it was.
    /// </summary>
    public bool P ( int index ) {
      bool result;
      // acquire lock
      lock ( syncRoot ) {
        bool valid = index >= - 1 && index < rowCount;
        if ( !valid ) {
          result = false;
        }
        else {
          this . currentRow = index;
          result = true;
        }
      }

      return result;
    }

    // this returns 0 if the result is not rows
    public int x ( ) {
      int count;
      bool notRows = !( kind == 2 );
      if ( !notRows ) {
        count = rowCount;
      }
      else {
        count = 0;
      }

      return count;
    }
    /// <summary>
    /// Throws for any kind other than 2. Otherwise it increments first and tests after, so from -1
    /// with 3 rows it returns true for rows 0, 1 and 2 and then false. Later calls keep moving past
    /// the end and keep returning false.
    /// </summary>
    public bool u ( ) {
      bool hasRow;
      bool isRows = kind == 2;
      if ( !isRows ) {
        string source = "read";
        string format = "The stream mode is not supported in the response type: {0}.";
        object[] args = new object[1];
        args [ 0 ] = kind;
        throw FRV . L ( source, format, args );
      }

      lock ( syncRoot ) {
        bool pastEnd = ( currentRow = currentRow + 1 ) >= rowCount;
        hasRow = !pastEnd;
      }

      return hasRow;
    }
    public object[] z ( ) {
      // Reads the row at the cursor, so u or P must first have placed the cursor on a real row.
      object[] values = rows . gt ( currentRow ) . aZ ( );
      return values;
    }
    public bool si ( ) {
      bool hasPagingState = !( pagingState == null );
      return hasPagingState;
    }
    public byte[] ss ( ) {
      byte[] value = pagingState;
      return value;
    }

    /// <summary>
    /// Clears the decoded row list and drops the reference; calling it again does nothing.
    /// </summary>
    public void sC ( ) {
      bool empty = rows == null;
      if ( !empty ) {
        rows . Clear ( );
        rows = null;
      }
    }

    // helper methods
    private void Read ( FNX frame ) {
      // These defaults make every non-rows result report no rows and a cursor before the start.
      rowCount = 0;
      this . currentRow = - 1;
      // The kind code is the first value of the body and must be consumed before any branch reads
      // from the stream.
      this . kind = reader . aX ( );
      bool other = !( kind == 1 );
      if ( !other ) {
        // void
      }
      else {
        other = !( kind == 2 );
        if ( !other ) {
          this . ReadRows ( reader );
        }
        else {
          other = !( kind == 3 );
          if ( !other ) {
            ReadKeyspace ( reader );
          }
          else {
            other = !( kind == 4 );
            if ( !other ) {
              ReadPrepared ( reader );
            }
            else {
              other = !( kind == 5 );
              if ( !other ) {
                this . ReadSchemaChange ( reader );
              }
              else {
                string source = "ResultResponse";
                string format = "Unknown response type: {0}.";
                object[] args = new object[1];
                args [ 0 ] = kind;
                throw FRV . L ( source, format, args );
              }
            }
          }
        }
      }
    }
    private void ReadSchemaChange ( FPz stream ) {
      schemaChange = FNd . gB ( base . p, stream );
    }
    private void ReadKeyspace ( FPz stream ) {
      keyspace = Fjy . m ( stream );
    }
    private void ReadPrepared ( FPz stream ) {
      // The value from stream.aY() is passed as the length to BZ, and the prepared metadata is
      // read directly after the id.
      int length = stream . aY ( );
      preparedId = stream . BZ ( length );
      columns = ReadPreparedMetadata ( stream );
    }
    private void ReadRows ( FPz stream ) {
      // Metadata must come before the rows, since ReadRow sizes each value array from columns.
      columns = ReadRowsMetadata ( stream );
      rowCount = stream . aX ( );
      rows = new Wjh<DecodedRow> ( );
      // int32_t count is the number of records in this result
      for ( int row = 0; row < rowCount; row++ ) {
        rows . Add ( new DecodedRow ( this . ReadRow ( stream ) ) );
      }
    }
    private FRb[] ReadRowsMetadata ( FPz stream ) {
      pagingState = null;
      // read flags
      int flags = stream . aX ( );
      int columnCount = stream . aX ( );
      // following are global table spec, if exists
      string globalKeyspace = null;
      string globalTable = null;
      // Flag 2: the paging state precedes the global table spec in the stream, so it is read
      // first.
      bool noFlag = ( flags & 2 ) <= 0;
      if ( !noFlag ) {
        pagingState = Fjy . e ( stream );
      }

      // Flag 4: no column metadata follows. The column count has still been consumed, and columns
      // ends up empty, so every row decodes to an empty array without reading bytes.
      noFlag = ( flags & 4 ) <= 0;
      FRb[] result;
      if ( !noFlag ) {
        result = new FRb[0];
      } // no more columns
      else {
        // Flag 1: a single keyspace and table pair is read here and shared by all columns instead
        // of being read per column. For example, flags 3 reads the paging state and then this
        // pair.
        noFlag = ( flags & 1 ) <= 0;
        if ( !noFlag ) {
          globalKeyspace = Fjy . m ( stream );
          globalTable = Fjy . m ( stream );
        }

        Wjh<FRb> list = new Wjh<FRb> ( );
        // int32_t columns_count -> number of columns in this query result
        for ( int column = 0; column < columnCount; column++ ) {
          string columnKeyspace, columnTable;
          noFlag = ( flags & 1 ) <= 0;
          if ( !noFlag ) {
            columnKeyspace = globalKeyspace;
            columnTable = globalTable;
          } // per column spec - keyspace
          else {
            columnKeyspace = Fjy . m ( stream );
            columnTable = Fjy . m ( stream );
          }

          string columnName = Fjy . m ( stream );
          // The type code is read before its descriptor, because Fjy.gh takes it together with the
          // stream.
          int typeCode = stream . aY ( );
          DataTypeDescriptor typeInfo = Fjy . gh ( stream, typeCode );
          list . Add ( new FRb ( columnKeyspace, columnTable, columnName, typeCode, null, typeInfo ) );
        }

        result = list . A ( typeof ( FRb ) );
      }

      return result;
    }
    private FRb[] ReadPreparedMetadata ( FPz stream ) {
      // read flags
      int flags = stream . aX ( );
      int columnCount = stream . aX ( );
      // int32_t partition key count
      int keyCount = stream . aX ( );
      // The partition key count must lie in 0..columnCount; with 3 columns, a count of 4 or -1
      // throws before any array is allocated.
      bool validKeyCount = keyCount >= 0 && keyCount <= columnCount;
      if ( !validKeyCount ) {
        string source = "ResultResponse";
        string format = "Invalid partition key count: {0}.";
        object[] args = new object[1];
        args [ 0 ] = keyCount;
        throw FRV . L ( source, format, args );
      }
      // array of short
      int[] keyIndexes = new int[keyCount];
      for ( int index = 0; index < keyIndexes . Length; index++ ) {
        int keyIndex = stream . aY ( );
        keyIndexes [ index ] = keyIndex;
      }
      // end of read flags

      // following are global table spec, if exists
      string globalKeyspace = null;
      string globalTable = null;
      bool noFlag = ( flags & 1 ) <= 0;
      if ( !noFlag ) {
        globalKeyspace = Fjy . m ( stream );
        globalTable = Fjy . m ( stream );
      }

      Wjh<FRb> list = new Wjh<FRb> ( );
      for ( int column = 0; column < columnCount; column++ ) {
        string columnKeyspace, columnTable;
        noFlag = ( flags & 1 ) <= 0;
        if ( !noFlag ) {
          columnKeyspace = globalKeyspace;
          columnTable = globalTable;
        } // per column spec - keyspace
        else {
          columnKeyspace = Fjy . m ( stream );
          columnTable = Fjy . m ( stream );
        }

        string columnName = Fjy . m ( stream );
        int typeCode = stream . aY ( );
        DataTypeDescriptor typeInfo = Fjy . gh ( stream, typeCode );
        list . Add ( new FRb ( columnKeyspace, columnTable, columnName, typeCode, null, typeInfo ) );
      }

      FRb[] result = list . A ( typeof ( FRb ) );
      return result;
    }
    private object[] ReadRow ( FPz stream ) {
      // If columns is null, the row is empty and the stream is not touched.
      int count = columns == null ? 0 : columns . Length;
      object[] values = new object[count];
      // The byte from base.p.D() is passed down as protocolVersion and selects the collection size
      // and element reads.
      byte protocolVersion = base . p . D ( );
      for ( int index = 0; index < count; index++ ) {
        //getting column values. [Bytes]: column value. If the length is < 0 the value is NULL;
        FRb column = columns [ index ];
        int length = stream . aX ( );
        // A negative length means NULL, and no value bytes follow.
        bool present = length >= 0;
        if ( !present ) {
          values [ index ] = null;
        }
        else {
          // A zero length is also NULL, except for type code 13, which is still decoded from an
          // empty array.
          present = length != 0 || column . P ( ) == 13;
          if ( !present ) {
            values [ index ] = null;
          }
          else {
            byte[] data = stream . BZ ( length );
            values [ index ] = DecodeValue ( protocolVersion, data, column . P ( ), column . J ( ) );
          }
        }
      }

      return values;
    }
    private static object DecodeValue ( byte protocolVersion, byte[] data, int typeCode, DataTypeDescriptor typeInfo ) {
      // detect appropriate results casting for different data types
      object result;
      switch ( typeCode ) {
      case 0: {
        // Code 0 is decoded only when Pg.Om(typeInfo.y(), ...) is true for the duration class
        // name; the value becomes FgV's text form, such as 1y2mo3d.
        bool notDuration = !Pg . Om ( typeInfo . y ( ), "org.apache.cassandra.db.marshal.DurationType" );
        if ( !notDuration ) {
          result = FgV . r ( data ) . v ( );
        }
        else {
          string source = "decodeValue";
          string format = "Unsupported type code: {0}.";
          object[] args = new object[1];
          args [ 0 ] = typeCode;
          throw FRV . L ( source, format, args );
        }

        break;
      }

      case 1: {
        result = FPz . o ( data, 0, data . Length, Fjy . V );
        break;
      }

      case 2: {
        // Codes 2, 5 and 11 all use ReadInt64's big-endian read.
        result = ReadInt64 ( data );
        break;
      }

      case 5: {
        result = ReadInt64 ( data );
        break;
      }

      case 3: {
        // can return byte array directly
        byte[] copy = new byte[data . Length];
        TXm . J ( data, 0, copy, 0, data . Length );
        result = copy;
        break;
      }

      case 4: {
        // Only a first byte of exactly 1 gives true; 0, 2 or 0xFF give false.
        result = data [ 0 ] == 1;
        break;
      }

      case 6: // DECIMAL
      {
        // The first four bytes go to FPz.Q(data, 0) as the scale, and the rest are the unscaled
        // bytes. A 6-byte value leaves 2 unscaled bytes; fewer than 4 bytes makes the array size
        // negative and throws.
        int scale = FPz . Q ( data, 0 );
        byte[] unscaled = new byte[data . Length - 4];
        TXm . J ( data, 4, unscaled, 0, data . Length - 4 );
        result = FPz . J ( unscaled, scale );
        break;
      }

      case 7: {
        result = FPz . L ( data );
        break;
      }

      case 8: {
        result = FPz . c ( data );
        break;
      }

      case 9: {
        result = FPz . Q ( data, 0 );
        break;
      }

      case 11: {
        long timestamp = ReadInt64 ( data );
        result = timestamp;
        break;
      }

      case 12: {
        // Codes 12 and 15 both go through the byte reordering in ToGuid.
        result = ToGuid ( data );
        break;
      }

      case 15: {
        result = ToGuid ( data );
        break;
      }

      case 13: {
        result = FPz . o ( data, 0, data . Length, Fjy . csu );
        break;
      }

      case 14: {
        result = new FhF ( data ) . ToString ( );
        break;
      }

      case 16: // Big-Endian order: e.g. 127.0.0.1 == 0x7F000001
      {
        // A 16-byte value goes to IPAddress; any other length is printed from its first four
        // bytes, so C0 A8 00 01 gives 192.168.0.1.
        if ( data . Length == 16 ) {
          result = new System.Net.IPAddress ( data ) . ToString ( );
          break;
        }
        result = ( 255 & data [ 0 ] ) + "." + ( 255 & data [ 1 ] ) + "." + ( 255 & data [ 2 ] ) + "." + ( 255 & data [ 3 ] );
        break;
      }

      case 17: {
        int b0 = 255 & data [ 0 ];
        int b1 = 255 & data [ 1 ];
        int b2 = 255 & data [ 2 ];
        int b3 = 255 & data [ 3 ];
        // Big-endian: 00 00 01 00 gives 256, and a first byte of 0x80 or higher gives a negative
        // int.
        int days = ( b0 << 24 ) | ( b1 << 16 ) | ( b2 << 8 ) | b3;
        result = days;
        break;
      }

      case 18: // in Cassandra, time value is saved in ns.
      {
        long nanoseconds = ReadInt64 ( data );
        // Integer division truncates toward zero: 1,999,999 ns gives 1 ms, and 3,723,000,000,000
        // ns gives 3,723,000 ms.
        int milliseconds = ( int ) ( nanoseconds / 1000000L );
        result = milliseconds;
        break;
      }

      case 19: {
        // Big-endian: FF FE forms 0xFFFE, which the cast to short turns into -2.
        result = ( short ) ( ( data [ 0 ] << 8 ) | ( data [ 1 ] ) );
        break;
      }

      case 20: {
        // Reinterpreted as signed, so 0xFF becomes -1.
        result = ( sbyte ) data [ 0 ];
        break;
      }

      case 34: {
        FhO elements = new FhO ( data );
        // Every element is decoded with child 0's type code and descriptor; the same holds for the
        // list case below.
        int size = ReadCollectionSize ( elements, protocolVersion );
        DecodedSet set = new DecodedSet ( size );
        for ( int index = 0; index < size; index++ ) {
          byte[] item = ReadCollectionElement ( elements, protocolVersion );
          set . k [ index ] = DecodeValue ( protocolVersion, item, typeInfo . A ( 0 ), typeInfo . k ( 0 ) );
        }

        result = set;
        break;
      }

      case 32: {
        FhO elements = new FhO ( data );
        int size = ReadCollectionSize ( elements, protocolVersion );
        object[] list = new object[size];
        for ( int index = 0; index < size; index++ ) {
          byte[] item = ReadCollectionElement ( elements, protocolVersion );
          list [ index ] = DecodeValue ( protocolVersion, item, typeInfo . A ( 0 ), typeInfo . k ( 0 ) );
        }

        result = list;
        break;
      }

      case 33: {
        FhO elements = new FhO ( data );
        int size = ReadCollectionSize ( elements, protocolVersion );
        TXQ map = new TXQ ( );
        for ( int index = 0; index < size; index++ ) {
          byte[] keyData = ReadCollectionElement ( elements, protocolVersion );
          byte[] valueData = ReadCollectionElement ( elements, protocolVersion );
          // Each pair is read key first, then value; keys use child 0 and values use child 1.
          object key = DecodeValue ( protocolVersion, keyData, typeInfo . A ( 0 ), typeInfo . k ( 0 ) );
          object value = DecodeValue ( protocolVersion, valueData, typeInfo . A ( 1 ), typeInfo . k ( 1 ) );
          map . gq ( key, value );
        }

        result = map;
        break;
      }

      case 48: {
        FhO fields = new FhO ( data );
        TXQ udt = new TXQ ( );
        // Without typeInfo, the result is an empty TXQ and no bytes are read.
        bool noInfo = typeInfo == null;
        if ( !noInfo ) {
          for ( int index = 0; index < typeInfo . T ( ); index++ ) {
            string fieldName = typeInfo . W ( index );
            // A field for which Pg.Ti(fieldName) is true is skipped without reading any bytes, so
            // the next field reads from the same position.
            bool noName = Pg . Ti ( fieldName );
            if ( !noName ) {
              int fieldType = typeInfo . A ( index );
              DataTypeDescriptor fieldInfo = typeInfo . k ( index );
              byte[] item = ReadCollectionElement ( fields, protocolVersion );
              udt . gq ( fieldName, DecodeValue ( protocolVersion, item, fieldType, fieldInfo ) );
            }
          }
        }

        result = udt;
        break;
      }

      case 49: {
        FhO elements = new FhO ( data );
        // The tuple has one slot per child of typeInfo, however many bytes actually arrive.
        object[] tuple = new object[typeInfo . T ( )];
        bool noInfo = typeInfo == null;
        if ( !noInfo ) {
          for ( int index = 0; index < typeInfo . T ( ); index++ ) {
            int elementType = typeInfo . A ( index );
            DataTypeDescriptor elementInfo = typeInfo . k ( index );
            bool hasMore = elements . hC ( );
            if ( !hasMore ) {
              // When the bytes run out early, each remaining element is filled with the shared MissingTupleElement
              // marker rather than null.
              for ( int rest = index; rest < typeInfo . T ( ); rest++ ) {
                tuple [ rest ] = MissingTupleElement . aZ ( );
              }

              break;
            }

            // Tuple elements go through Fjy.e for every protocol version, unlike collection
            // elements.
            byte[] item = Fjy . e ( elements );
            tuple [ index ] = DecodeValue ( protocolVersion, item, elementType, elementInfo );
          }
        }

        result = tuple;
        break;
      }

      default: {
        string source = "decodeValue";
        string format = "Unsupported type code: {0}.";
        object[] args = new object[1];
        args [ 0 ] = typeCode;
        throw FRV . L ( source, format, args );
      }
      }

      return result;
    }
    /// <summary>
    /// Guid(byte[]) reads its first three fields little-endian. Bytes 0-3 are therefore reversed,
    /// and 4-5 and 6-7 swapped, while 8-15 stay in place, so ToString shows the wire order. At
    /// least 16 bytes are needed.
    /// </summary>
    private static object ToGuid ( byte[] data ) {
      var guid = new Guid ( new[] {
       data [ 3 ],
       data [ 2 ],
       data [ 1 ],
       data [ 0 ],
       data [ 5 ],
       data [ 4 ],
       data [ 7 ],
       data [ 6 ],
       data [ 8 ],
       data [ 9 ],
       data [ 10 ],
       data [ 11 ],
       data [ 12 ],
       data [ 13 ],
       data [ 14 ],
       data [ 15 ]
      } );
      return guid;
    }
    /// <summary>
    /// Big-endian over the first eight bytes: 00 00 00 00 00 00 01 00 gives 256. Extra bytes are
    /// ignored, and fewer than eight throw.
    /// </summary>
    private static long ReadInt64 ( byte[] data ) {
      long b0 = 255 & data [ 0 ];
      long b1 = 255 & data [ 1 ];
      long b2 = 255 & data [ 2 ];
      long b3 = 255 & data [ 3 ];
      long b4 = 255 & data [ 4 ];
      long b5 = 255 & data [ 5 ];
      long b6 = 255 & data [ 6 ];
      long b7 = 255 & data [ 7 ];
      long value = ( b0 << 56 ) | ( b1 << 48 ) | ( b2 << 40 ) | ( b3 << 32 ) | ( b4 << 24 ) | ( b5 << 16 ) | ( b6 << 8 ) | b7;
      return value;
    }

    private static int ReadCollectionSize ( FPz stream, byte protocolVersion ) {
      int size;
      // The size read switches at protocol version 3, the same point where ReadCollectionElement
      // switches, so sizes and elements stay in step.
      bool older = protocolVersion < 3;
      if ( !older ) {
        size = stream . aX ( );
      }
      else {
        size = stream . aY ( );
      }

      // every element takes at least one byte of the remaining data
      bool validSize = size >= 0 && size <= stream . aq ( );
      // For example, a size of 10 when aq() reports 6 throws before any array sized from it is
      // allocated.
      if ( !validSize ) {
        string source = "decodeValue";
        string format = "Invalid collection size: {0}.";
        object[] args = new object[1];
        args [ 0 ] = size;
        throw FRV . L ( source, format, args );
      }

      return size;
    }
    private static byte[] ReadCollectionElement ( FPz stream, byte protocolVersion ) {
      byte[] item;
      bool older = protocolVersion < 3;
      if ( !older ) {
        item = Fjy . e ( stream );
      }
      else {
        item = Fjy . k ( stream );
      }
      return item;
    }
  }
}
