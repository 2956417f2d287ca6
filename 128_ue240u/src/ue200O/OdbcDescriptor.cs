using ue200O;
using System;
using System.Collections;

namespace ue200O
{
	/// <summary>
	/// Represents an ODBC descriptor handle.
	/// </summary>
	/// <remarks>
	/// Each instance is a child of its parent <see cref="MvR"/> instance.
	/// </remarks>
	internal sealed class OdbcDescriptor : Mvn
	{
        /// <summary>
        /// The parent connection, used for tracing and for releasing this descriptor; CopyFrom
        /// overwrites it with the source's connection.
        /// </summary>
        private MvR connection;
        /// <summary>
        /// Created lazily by Records and GetRecord, so it stays null until a record is first asked
        /// for.
        /// </summary>
        private MuD records;
        /// <summary>
        /// When set, it is told the record number after every SetDescField and SetDescRec call.
        /// </summary>
        private Mun listener;
        private short allocType;
        private int arraySize;
        private int bindType;
        private int kind;
        private IntPtr arrayStatusPtr;
        private IntPtr bindOffsetPtr;
        private IntPtr rowsProcessedPtr;

		/// <summary>
		/// Creates an instance of the <c>OdbcDescriptor</c> class.
		/// </summary>
		/// <param name="connection">
		/// The parent <see cref="MvR"/> instance.
		/// </param>
		public OdbcDescriptor(MvR connection)
		{
			this.connection = connection;
			this.Initialize();
		}

		/// <summary>
		/// Gets or sets the allocation type of the descriptor (SQL_DESC_ALLOC_TYPE).
		/// </summary>
		public short AllocType
		{
			get { return this.allocType; }
			set { this.allocType = value; }
		}

		/// <summary>
		/// Gets or sets the number of rows in the row set (SQL_DESC_ARRAY_SIZE).
		/// </summary>
		public int ArraySize
		{
			get { return this.arraySize; }
			set { this.arraySize = value; }
		}

		/// <summary>
		/// Gets or sets the binding orientation (SQL_DESC_BIND_TYPE).
		/// </summary>
		public int BindType
		{
			get { return this.bindType; }
			set { this.bindType = value; }
		}

		/// <summary>
		/// Set to 1 by Initialize; nothing in this class reads it apart from this property.
		/// </summary>
		public int Kind
		{
			get { return this.kind; }
			set { this.kind = value; }
		}

		/// <summary>
		/// Gets the number of records in the descriptor (SQL_DESC_COUNT).
		/// </summary>
		public int Count
		{
			get
			{
				// This reads the record list without creating it, so Count is 0 on a descriptor
				// whose records were never touched.
				int count = object.ReferenceEquals(this.records, null) ? 0 : this.records.a();
				return count;
			}
		}

		/// <summary>
		/// Gets or sets the pointer to the row status array (SQL_DESC_ARRAY_STATUS_PTR).
		/// </summary>
		public IntPtr ArrayStatusPtr
		{
			get { return this.arrayStatusPtr; }
			set { this.arrayStatusPtr = value; }
		}

		/// <summary>
		/// Gets or sets the pointer to the binding offset (SQL_DESC_BIND_OFFSET_PTR).
		/// </summary>
		public IntPtr BindOffsetPtr
		{
			get { return this.bindOffsetPtr; }
			set { this.bindOffsetPtr = value; }
		}

		/// <summary>
		/// Gets or sets the pointer to the number of rows processed (SQL_DESC_ROWS_PROCESSED_PTR).
		/// </summary>
		public IntPtr RowsProcessedPtr
		{
			get { return this.rowsProcessedPtr; }
			set { this.rowsProcessedPtr = value; }
		}

		/// <summary>
		/// Enumerates the records in this <c>OdbcDescriptor</c> instance.
		/// </summary>
		public System.Collections.IEnumerable Records
		{
			get
			{
				System.Collections.IEnumerable enumerable;
				// The list is created on first enumeration, so enumerating a fresh descriptor
				// yields no records instead of failing.
				if (object.ReferenceEquals(this.records, null))
				{
					this.records = new MuD(this);
				}

				enumerable = this.records;
				return enumerable;
			}
		}

		/// <summary>
		/// Gets a reference to the parent <see cref="MvR"/> instance.
		/// </summary>
		internal MvR Connection
		{
			get
			{
				MvR parent = this.connection;
				return parent;
			}
		}

		/// <summary>
		/// Invokes the copy function of this <c>OdbcDescriptor</c> instance.
		/// </summary>
		/// <param name="targetDescHandle">
		/// The descriptor that receives the copy.
		/// </param>
		/// <returns>
		/// An <c>int</c> value representing an ODBC return code.
		/// </returns>
		/// <remarks>
		/// Copies descriptor information for one descriptor handle to another.
		/// </remarks>
		public int CopyDesc(OdbcDescriptor targetDescHandle)
		{
			int result;
			this.Trace(Mvn.gay, "SQLCopyDesc", "targetDescHandle: {0}", new object[ ] {
				targetDescHandle
			});
			// Called before the copy, as it is at the start of every ODBC entry point here.
			this.b();
			// Copy skips a null target, so a null target handle still returns the plain success
			// result.
			OdbcDescriptor.Copy(this, targetDescHandle);
			result = this.x((OdbcDiagnostic)null);
			return result;
		}

		/// <summary>
		/// Invokes the free handle function of this <c>OdbcDescriptor</c> instance.
		/// </summary>
		/// <returns>
		/// An <c>int</c> value representing an ODBC return code.
		/// </returns>
		public int FreeHandle()
		{
			int result;
			this.Trace(Mvn.gay, "SQLFreeHandle", "handleType: SQL_HANDLE_DESC(4)", new object[ ] {});
			this.b();
			// A descriptor built with a null parent is freed without being detached from any
			// connection.
			if (!object.ReferenceEquals(this.connection, null))
			{
				this.connection.b(this);
			}

			result = base.gv();
			return result;
		}

		/// <summary>
		/// Invokes the get field function of this <c>OdbcDescriptor</c> instance.
		/// </summary>
		/// <param name="recNumber">
		/// The number of the descriptor record.
		/// </param>
		/// <param name="fieldIdentifier">
		/// The field to be returned.
		/// </param>
		/// <param name="value">
		/// The buffer that receives the value of the field.
		/// </param>
		/// <param name="bufferLength">
		/// The length, in bytes, of the buffer.
		/// </param>
		/// <param name="stringLength">
		/// The buffer that receives the length of the value.
		/// </param>
		/// <param name="encoding">
		/// The character encoding of the buffer.
		/// </param>
		/// <returns>
		/// An <c>int</c> value representing an ODBC return code.
		/// </returns>
		/// <remarks>
		/// Returns descriptor information for a single descriptor field.
		/// </remarks>
		public int GetDescField(short recNumber, short fieldIdentifier, IntPtr value, long bufferLength, IntPtr stringLength, int encoding)
		{
			this.Trace(Mvn.gay, "SQLGetDescField", "recNumber: {0}, fieldIdentifier: {1}, value: {2}, bufferLength: {3}, stringLength: {4}", new object[ ] {
				recNumber, 
				fieldIdentifier, 
				value, 
				bufferLength, 
				stringLength
			});
			// Called before the lookup, like the other entry points, so it runs even when the
			// field identifier is rejected.
			this.b();
			OdbcDiagnostic diagnostic;
			Mvc field;
			MuP record;
			int result;
			diagnostic = null;
			field = null;
			// The record is created on demand, so reading a field past the current count adds
			// records instead of reporting an invalid record number.
			record = this.GetRecord((int)recNumber, true);
			switch (fieldIdentifier)
			{
				case 1099: // SQL_DESC_ALLOC_TYPE
					field = new Mvc(fieldIdentifier, MvD.UInt32, this.allocType);
					break;
				case 20: // SQL_DESC_ARRAY_SIZE
					field = new Mvc(fieldIdentifier, MvD.Int32, this.arraySize);
					break;
				case 21: // SQL_DESC_ARRAY_STATUS_PTR
					field = new Mvc(fieldIdentifier, MvD.IntPtr, this.arrayStatusPtr);
					break;
				case 24: // SQL_DESC_BIND_OFFSET_PTR
					field = new Mvc(fieldIdentifier, MvD.IntPtr, this.bindOffsetPtr);
					break;
				case 25: // SQL_DESC_BIND_TYPE
					field = new Mvc(fieldIdentifier, MvD.Int32, this.bindType);
					break;
				case 1001: // SQL_DESC_COUNT
					// The records were just created by GetRecord above, so this call cannot meet a
					// null list.
					field = new Mvc(fieldIdentifier, MvD.UInt32, this.records.a());
					break;
				case 34: // SQL_DESC_ROWS_PROCESSED_PTR
					field = new Mvc(fieldIdentifier, MvD.IntPtr, this.rowsProcessedPtr);
					break;
				case 11: // SQL_DESC_AUTO_UNIQUE_VALUE
					field = new Mvc(fieldIdentifier, MvD.Int32, record.l);
					break;
				case 22: // SQL_DESC_BASE_COLUMN_NAME
					field = new Mvc(fieldIdentifier, MvD.String, record.X);
					break;
				case 23: // SQL_DESC_BASE_TABLE_NAME
					field = new Mvc(fieldIdentifier, MvD.String, record.p);
					break;
				case 12: // SQL_DESC_CASE_SENSITIVE
					field = new Mvc(fieldIdentifier, MvD.Int32, record.gdk);
					break;
				case 17: // SQL_DESC_CATALOG_NAME
					field = new Mvc(fieldIdentifier, MvD.String, record.U);
					break;
				case 2: // SQL_DESC_CONCISE_TYPE
					field = new Mvc(fieldIdentifier, MvD.UInt32, record.gdl);
					break;
				case 1010: // SQL_DESC_DATA_PTR
					field = new Mvc(fieldIdentifier, MvD.IntPtr, record.G);
					break;
				case 1007: // SQL_DESC_DATETIME_INTERVAL_CODE
					field = new Mvc(fieldIdentifier, MvD.UInt32, record.gdm);
					break;
				case 26: // SQL_DESC_DATETIME_INTERVAL_PRECISION
					field = new Mvc(fieldIdentifier, MvD.UInt32, record.n());
					break;
				case 6: // SQL_DESC_DISPLAY_SIZE
					field = new Mvc(fieldIdentifier, MvD.Int32, record.w);
					break;
				case 9: // SQL_DESC_FIXED_PREC_SCALE
					field = new Mvc(fieldIdentifier, MvD.UInt32, record.gdo);
					break;
				case 1009: // SQL_DESC_INDICATOR_PTR
					field = new Mvc(fieldIdentifier, MvD.IntPtr, record.q());
					break;
				case 18: // SQL_DESC_LABEL
					field = new Mvc(fieldIdentifier, MvD.String, record.gdq);
					break;
				case 27: // SQL_DESC_LITERAL_PREFIX
					field = new Mvc(fieldIdentifier, MvD.String, record.gdr);
					break;
				case 1003: // SQL_DESC_LENGTH
					field = new Mvc(fieldIdentifier, MvD.Int32, record.H);
					break;
				case 28: // SQL_DESC_LITERAL_SUFFIX
					field = new Mvc(fieldIdentifier, MvD.String, record.N);
					break;
				case 29: // SQL_DESC_LOCAL_TYPE_NAME
					field = new Mvc(fieldIdentifier, MvD.String, record.S);
					break;
				case 1011: // SQL_DESC_NAME
					field = new Mvc(fieldIdentifier, MvD.String, record.gds);
					break;
				case 1008: // SQL_DESC_NULLABLE
					field = new Mvc(fieldIdentifier, MvD.UInt32, record.i);
					break;
				case 32: // SQL_DESC_NUM_PREC_RADIX
					field = new Mvc(fieldIdentifier, MvD.Int32, record.J());
					break;
				case 1013: // SQL_DESC_OCTET_LENGTH
					field = new Mvc(fieldIdentifier, MvD.Int32, record.o);
					break;
				case 1004: // SQL_DESC_OCTET_LENGTH_PTR
					field = new Mvc(fieldIdentifier, MvD.IntPtr, record.gdu);
					break;
				case 33: // SQL_DESC_PARAMETER_TYPE
					field = new Mvc(fieldIdentifier, MvD.UInt32, record.gdv);
					break;
				case 1005: // SQL_DESC_PRECISION
					field = new Mvc(fieldIdentifier, MvD.UInt32, record.R());
					break;
				case 35: // SQL_DESC_ROWVER
					field = new Mvc(fieldIdentifier, MvD.UInt32, record.gdw);
					break;
				case 1006: // SQL_DESC_SCALE
					field = new Mvc(fieldIdentifier, MvD.UInt32, record.v);
					break;
				case 16: // SQL_DESC_SCHEMA_NAME
					field = new Mvc(fieldIdentifier, MvD.String, record.gdx);
					break;
				case 13: // SQL_DESC_SEARCHABLE
					field = new Mvc(fieldIdentifier, MvD.UInt32, record.g);
					break;
				case 15: // SQL_DESC_TABLE_NAME
					field = new Mvc(fieldIdentifier, MvD.String, record.gdy);
					break;
				case 1002: // SQL_DESC_TYPE
					field = new Mvc(fieldIdentifier, MvD.UInt32, record.gdz);
					break;
				case 14: // SQL_DESC_TYPE_NAME
					field = new Mvc(fieldIdentifier, MvD.String, record.T);
					break;
				case 1012: // SQL_DESC_UNNAMED
					field = new Mvc(fieldIdentifier, MvD.UInt32, record.gea);
					break;
				case 8: // SQL_DESC_UNSIGNED
					field = new Mvc(fieldIdentifier, MvD.UInt32, record.a());
					break;
				case 10: // SQL_DESC_UPDATABLE
					field = new Mvc(fieldIdentifier, MvD.UInt32, record.geb);
					break;
				default:
					// Any identifier not listed is rejected through this diagnostic, and nothing
					// is written to the caller's buffers.
					diagnostic = Mul.l;
					break;
			}

			if (!object.ReferenceEquals(diagnostic, null))
			{
				result = this.x(diagnostic);
			}
			else 
			{
				if (!object.ReferenceEquals(field, null))
				{
					// The buffer length is cut to a short before the write, so a length of 70000
					// arrives as 4464.
					diagnostic = Muf.q(field, value, (int)(short)bufferLength, stringLength, typeof(Int32), encoding);
				}

				result = this.x(diagnostic);
			}

			return result;
		}

		/// <summary>
		/// Invokes the get record function of this <c>OdbcDescriptor</c> instance.
		/// </summary>
		/// <returns>
		/// An <c>int</c> value representing an ODBC return code.
		/// </returns>
		/// <remarks>
		/// Returns the name, type, length, precision, scale and nullability of a descriptor record.
		/// </remarks>
        public int GetDescRec(short recNumber, IntPtr name, short bufferLength, IntPtr stringLength, IntPtr type, IntPtr subType, IntPtr length, IntPtr precision, IntPtr scale, IntPtr nullable, int encoding)
		{
			this.Trace(Mvn.gay, "SQLGetDescRec", "recNumber: {0}, name: {1}, bufferLength: {2}, stringLength: {3}, type: {4}, subType: {5}, length: {6}, precision: {7}, scale: {8}, nullable: {9}", new object[ ] {
				recNumber, 
				name, 
				bufferLength, 
				stringLength, 
				type, 
				subType, 
				length, 
				precision, 
				scale, 
				nullable
			});
			this.b();
			OdbcDiagnostic diagnostic;
			MuP record;
			int result;
			diagnostic = null;
			// As in GetDescField, a missing record is created rather than reported.
			record = this.GetRecord((int)recNumber, true);
			// Each output is written in turn and the first diagnostic ends the chain, so the
			// outputs after a failed one stay unwritten.
			if (!object.ReferenceEquals(diagnostic = Muf.q(record.gds, name, (int)bufferLength, stringLength, typeof(Int32), true, encoding), null))
			{
				result = this.x(diagnostic);
			}
			else 
			{
				if (!object.ReferenceEquals(diagnostic = Muf.K(record.gdz, type), null))
				{
					result = this.x(diagnostic);
				}
				else 
				{
					if (!object.ReferenceEquals(diagnostic = Muf.K(record.gdm, subType), null))
					{
						result = this.x(diagnostic);
					}
					else 
					{
						// The length output carries the octet length, narrowed to int.
						if (!object.ReferenceEquals(diagnostic = Muf.a((int)record.o, length), null))
						{
							result = this.x(diagnostic);
						}
						else 
						{
							if (!object.ReferenceEquals(diagnostic = Muf.K(record.R(), precision), null))
							{
								result = this.x(diagnostic);
							}
							else 
							{
								if (!object.ReferenceEquals(diagnostic = Muf.K(record.v, scale), null))
								{
									result = this.x(diagnostic);
								}
								else 
								{
									if (!object.ReferenceEquals(diagnostic = Muf.K(record.i, nullable), null))
									{
										result = this.x(diagnostic);
									}
									else 
									{
										result = this.x((OdbcDiagnostic)null);
									}
								}
							}
						}
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Invokes the set field function of this <c>OdbcDescriptor</c> instance.
		/// </summary>
		/// <param name="recNumber">
		/// The number of the descriptor record.
		/// </param>
		/// <param name="fieldIdentifier">
		/// The field to be set.
		/// </param>
		/// <param name="value">
		/// The new value of the field.
		/// </param>
		/// <param name="bufferLength">
		/// The length, in bytes, of a character value.
		/// </param>
		/// <param name="encoding">
		/// The character encoding of the value.
		/// </param>
		/// <returns>
		/// An <c>int</c> value representing an ODBC return code.
		/// </returns>
		/// <remarks>
		/// Implements the SQLSetDescField function.
		/// </remarks>
		public int SetDescField(short recNumber, short fieldIdentifier, IntPtr value, long bufferLength, int encoding)
		{
			this.Trace(Mvn.gay, "SQLSetDescField", "recNumber: {0}, fieldIdentifier: {1}, value: {2}, bufferLength: {3}", new object[ ] {
				recNumber, 
				fieldIdentifier, 
				value, 
				bufferLength
			});
			this.b();
			OdbcDiagnostic diagnostic;
			MuP record;
			int result;
			diagnostic = null;
			// The record is created for every field identifier, including header fields and the
			// ones that are ignored.
			record = this.GetRecord(recNumber, true);
			switch (fieldIdentifier)
			{
				case 1099: // SQL_DESC_ALLOC_TYPE
					// ignored
					break;
				case 20: // SQL_DESC_ARRAY_SIZE
					this.arraySize = Muf.d(value);
					break;
				case 21: // SQL_DESC_ARRAY_STATUS_PTR
					this.arrayStatusPtr = value;
					break;
				case 24: // SQL_DESC_BIND_OFFSET_PTR
					this.bindOffsetPtr = value;
					break;
				case 25: // SQL_DESC_BIND_TYPE
					this.bindType = Muf.d(value);
					break;
				case 1001: // SQL_DESC_COUNT
					// This changes the record count; the list already exists because GetRecord
					// just ran.
					this.records.F(Muf.R(value));
					break;
				case 34: // SQL_DESC_ROWS_PROCESSED_PTR
					this.rowsProcessedPtr = value;
					break;
				case 11: // SQL_DESC_AUTO_UNIQUE_VALUE
				case 12: // SQL_DESC_CASE_SENSITIVE
				case 17: // SQL_DESC_CATALOG_NAME
				case 22: // SQL_DESC_BASE_COLUMN_NAME
				case 23: // SQL_DESC_BASE_TABLE_NAME
					// ignored
					break;
				case 2: // SQL_DESC_CONCISE_TYPE
					record.s(Muf.R(value));
					break;
				case 1010: // SQL_DESC_DATA_PTR
					record.G = value;
					break;
				case 1007: // SQL_DESC_DATETIME_INTERVAL_CODE
					record.gdm = Muf.R(value);
					break;
				case 26: // SQL_DESC_DATETIME_INTERVAL_PRECISION
					record.K(Muf.R(value));
					break;
				case 6: // SQL_DESC_DISPLAY_SIZE
				case 9: // SQL_DESC_FIXED_PREC_SCALE
					// ignored
					break;
				case 1009: // SQL_DESC_INDICATOR_PTR
					record.b(value);
					break;
				case 18: // SQL_DESC_LABEL
				case 27: // SQL_DESC_LITERAL_PREFIX
				case 28: // SQL_DESC_LITERAL_SUFFIX
				case 29: // SQL_DESC_LOCAL_TYPE_NAME
				case 1003: // SQL_DESC_LENGTH
					// ignored
					break;
				case 1011: // SQL_DESC_NAME
					// A name set by the caller marks the record as named by clearing the unnamed
					// flag.
					diagnostic = Muf.i(value, (int)bufferLength, out record.gds, encoding);
					record.gea = 0;
					break;
				case 1008: // SQL_DESC_NULLABLE
					// ignored
					break;
				case 32: // SQL_DESC_NUM_PREC_RADIX
					record.y(Muf.d(value));
					break;
				case 1013: // SQL_DESC_OCTET_LENGTH
					record.o = Muf.d(value);
					break;
				case 1004: // SQL_DESC_OCTET_LENGTH_PTR
					record.gdu = value;
					break;
				case 33: // SQL_DESC_PARAMETER_TYPE
					record.gdv = Muf.R(value);
					break;
				case 1005: // SQL_DESC_PRECISION
					record.a(Muf.R(value));
					break;
				case 35: // SQL_DESC_ROWVER
					record.gdw = Muf.R(value);
					break;
				case 1006: // SQL_DESC_SCALE
					record.v = Muf.R(value);
					break;
				case 13: // SQL_DESC_SEARCHABLE
				case 15: // SQL_DESC_TABLE_NAME
				case 16: // SQL_DESC_SCHEMA_NAME
					// ignored
					break;
				case 1002: // SQL_DESC_TYPE
					record.x(Muf.R(value));
					break;
				case 14: // SQL_DESC_TYPE_NAME
					// ignored
					break;
				case 3:
				case 4:
				case 5:
				case 7:
				case 8: // SQL_DESC_UNSIGNED
				case 10: // SQL_DESC_UPDATABLE
				case 19:
				case 30: // SQL_DESC_MAXIMUM_SCALE
				case 31: // SQL_DESC_MINIMUM_SCALE
				case 1012: // SQL_DESC_UNNAMED
					// ignored
					break;
			}

			// Setting any field except the data, indicator or octet-length pointers clears the
			// data pointer, and so unbinds the record. A caller must set the data pointer last.
			// For example, setting the type after the data pointer leaves the record unbound.
			switch (fieldIdentifier)
			{
				case 1004: // SQL_DESC_OCTET_LENGTH_PTR
				case 1009: // SQL_DESC_INDICATOR_PTR
				case 1010: // SQL_DESC_DATA_PTR
					// pointer fields keep the record bound
					break;
				default:
					record.G = IntPtr.Zero;
					break;
			}

			// The listener is told after the record has changed, so it sees the new values.
			if (!object.ReferenceEquals(this.listener, null))
			{
				this.listener.B(recNumber);
			}

			// Only a name conversion can produce a diagnostic here; ignored or unknown identifiers
			// return success.
			result = this.x(diagnostic);
			return result;
		}

		/// <summary>
		/// Invokes the set record function of this <c>OdbcDescriptor</c> instance.
		/// </summary>
		/// <param name="recNumber">
		/// The number of the descriptor record.
		/// </param>
		/// <param name="type">
		/// The SQL data type of the column (or parameter) or the concise data type if the type is a datetime or interval type.
		/// </param>
		/// <param name="subType">
		/// The SQL data type of the column (or parameter) for datetime or interval data types.
		/// </param>
		/// <param name="length">
		/// The length of a bound parameter or column.
		/// </param>
		/// <param name="precision">
		/// For abstract numeric type, the maximum length in decimal digits of the data.
		/// </param>
		/// <param name="scale">
		/// The scale of the column or parameter, or the decimal digits of fractional seconds.
		/// </param>
		/// <param name="data">
		/// A pointer to memory to be associated with the column or parameter.
		/// </param>
		/// <param name="stringLength">
		/// A pointer to the length of the data in the buffer pointed to by data.
		/// </param>
		/// <param name="indicator">
		/// A pointer to a buffer to store length or indicator values.
		/// </param>
		/// <param name="encoding">
		/// The character encoding of the data.
		/// </param>
		/// <returns>
		/// An <c>int</c> value representing an ODBC return code.
		/// </returns>
		public int SetDescRec(short recNumber, short type, short subType, long length, short precision, short scale, IntPtr data, IntPtr stringLength, IntPtr indicator, int encoding)
		{
			int result;
			this.Trace(Mvn.gay, "SQLSetDescRec", "recNumber: {0}, type: {1}, subType: {2}, length: {3}, precision: {4}, scale: {5}, data: {6}, stringLength: {7}, indicator: {8}", new object[ ] {
				recNumber, 
				type, 
				subType, 
				length, 
				precision, 
				scale, 
				data, 
				stringLength, 
				indicator
			});
			this.b();
			MuP record;
			// Unlike SetDescField, the data pointer is assigned last here and is not cleared
			// afterwards, so the record stays bound.
			record = this.GetRecord((int)recNumber, true);
			record.gdz = type;
			record.gdm = subType;
			// The 64-bit length is cut to int without a range check.
			record.o = (int)length;
			record.a(precision);
			record.v = scale;
			record.G = data;
			record.gdu = stringLength;
			record.b(indicator);
			if (!object.ReferenceEquals(this.listener, null))
			{
				this.listener.B((short)recNumber);
			}

			result = this.x((OdbcDiagnostic)null);
			return result;
		}

		/// <summary>
		/// Resets the records of this descriptor.
		/// </summary>
		public void ResetRecords()
		{
			if (!object.ReferenceEquals(this.records, null))
			{
				this.records.R();
			}
		}

		/// <summary>
		/// A null target is skipped; a null source throws in CopyFrom.
		/// </summary>
		public static void Copy(ue200O.OdbcDescriptor source, ue200O.OdbcDescriptor target)
		{
			if (!object.ReferenceEquals(target, null))
			{
				target.CopyFrom(source);
			}
		}

		/// <summary>
		/// The record list is cloned, while the pointer fields are copied as addresses, so both
		/// descriptors refer to the same application buffers. The target's listener and kind are
		/// left as they were.
		/// </summary>
		public void CopyFrom(ue200O.OdbcDescriptor source)
		{
			this.connection = source.connection;
			this.records = object.ReferenceEquals(source.records, null) ? null : source.records.Clone() as MuD;
			this.allocType = source.allocType;
			this.arraySize = source.arraySize;
			this.bindType = source.bindType;
			this.arrayStatusPtr = source.arrayStatusPtr;
			this.bindOffsetPtr = source.bindOffsetPtr;
			this.rowsProcessedPtr = source.rowsProcessedPtr;
		}

		internal void AdjustRecords(int number)
		{
			if (!object.ReferenceEquals(this.records, null))
			{
				this.records.K(number);
			}
		}

		/// <summary>
		/// GetRecord also creates the record list if needed, so callers never see a null list from
		/// here.
		/// </summary>
		internal MuP GetRecord(int number, bool create)
		{
			MuP record;
			if (object.ReferenceEquals(this.records, null))
			{
				this.records = new MuD(this);
			}

			record = this.records.V(number, create);
			return record;
		}

		internal void SetListener(Mun listener)
		{
			this.listener = listener;
		}

		/// <summary>
		/// Trace output depends on the parent connection; with a null parent it is dropped.
		/// </summary>
		internal void Trace(int level, string function, string format, params object[] args)
		{
			if (!object.ReferenceEquals(this.connection, null))
			{
				this.connection.W((Mvn)this, level, function, format, args);
			}
		}

		/// <summary>
		/// Defaults: allocation type 1, one row per row set, and column-wise binding (0), with no
		/// status, offset or rows-processed pointers.
		/// </summary>
		private void Initialize()
		{
			this.allocType = 1;
			this.arraySize = 1;
			this.bindType = 0;
			this.arrayStatusPtr = IntPtr.Zero;
			this.bindOffsetPtr = IntPtr.Zero;
			this.rowsProcessedPtr = IntPtr.Zero;
			this.kind = 1;
		}
	}
}
