/*
 * Holds one descriptor's header fields and a lazily created collection of per-column records, and
 * serves the get-field, set-field, get-record, set-record, copy and free calls named in its trace
 * messages. Each public entry point follows the same steps. It traces its arguments when the
 * owning connection supplies a tracer, calls base.ClearRecords(), and does its work. It then
 * returns the code from PostRecord, passing the diagnostic of the failing step or null. Header
 * values live in fields here, while per-record values are read and written on the
 * ColumnDescriptor3 returned by GetRecord. Record changes made through SetDescField and SetDescRec
 * are reported to an optional listener with the record number.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;

namespace QueryEngine
{
    /// <summary>
    /// Tracing goes through the GetTracer override below, so a descriptor without a connection
    /// never traces.
    /// </summary>
    internal sealed class OdbcDescriptor : DiagnosticsBase
    {
        /// <summary>
        /// Owning connection; it supplies the tracer and receives RebindStatements on free. It may
        /// be null, in which case tracing and rebinding are skipped.
        /// </summary>
        private OdbcConnection connection;
        /// <summary>
        /// Null until first needed: GetRecord and GetRecordEnumerator create it, while RecordCount
        /// reports 0 without creating it.
        /// </summary>
        private ColumnCollection3 records;
        /// <summary>
        /// Optional; set only through SetListener, and told the record number after SetDescField or
        /// SetDescRec.
        /// </summary>
        private IColumnCache listener;
        /// <summary>
        /// Header values, seeded by InitializeDefaults and returned by GetDescField for identifiers
        /// 1099, 20, 21, 24, 25 and 34.
        /// </summary>
        private Int16 allocType;
        private Int32 arraySize;
        private Int32 bindType;
        private Int32 firstIndex;
        private IntPtr arrayStatusPtr;
        private IntPtr bindOffsetPtr;
        private IntPtr rowsProcessedPtr;
        
        /// <summary>
        /// The record collection is not built here; the first record access creates it.
        /// </summary>
        public OdbcDescriptor(OdbcConnection e)
        {
            connection = e;
            InitializeDefaults();
        }

        #region Properties

        [SpecialName]
        public Int16 GetAllocType()
        {
            Int16 e = allocType;
			return e;
        }

        [SpecialName]
        public void SetAllocType(Int16 e)
        {
			allocType = e;
        }

        [SpecialName]
        public Int32 GetArraySize()
        {
            Int32 e = arraySize;
			return e;
        }

        [SpecialName]
        public void SetArraySize(Int32 e)
        {
			arraySize = e;
        }

        /// <summary>
        /// Returns bindType, the value SetBindType stores and identifier 25 reads.
        /// </summary>
        [SpecialName]
        public Int32 SelfHandle()
        {
            Int32 e = bindType;
			return e;
        }

        [SpecialName]
        public void SetBindType(Int32 e)
        {
			bindType = e;
        }

        [SpecialName]
        public Int32 GetFirstIndex()
        {
            Int32 e = firstIndex;
			return e;
        }

        [SpecialName]
        public void SetFirstIndex(Int32 e)
        {
			firstIndex = e;
        }

        /// <summary>
        /// Reports 0 while records is null and does not create the collection, unlike
        /// GetRecordEnumerator.
        /// </summary>
        [SpecialName]
        public Int32 RecordCount()
        {
            Int32 e = records == null ? 0 : records.Length();
			return e;
        }

        [SpecialName]
        public IntPtr GetArrayStatusPtr()
        {
            IntPtr e = arrayStatusPtr;
			return e;
        }

        [SpecialName]
        public void SetArrayStatusPtr(IntPtr e)
        {
			arrayStatusPtr = e;
        }

        /// <summary>
        /// Returns bindOffsetPtr only; nothing is cleared here, and the base.ClearRecords called by
        /// the entry points is a different member.
        /// </summary>
        [SpecialName]
        public IntPtr ClearRecords()
        {
            IntPtr e = bindOffsetPtr;
			return e;
        }

        [SpecialName]
        public void SetBindOffsetPtr(IntPtr e)
        {
			bindOffsetPtr = e;
        }

        [SpecialName]
        public IntPtr GetRowsProcessedPtr()
        {
            IntPtr e = rowsProcessedPtr;
			return e;
        }

        [SpecialName]
        public void SetRowsProcessedPtr(IntPtr e)
        {

			rowsProcessedPtr = e;
        }

        /// <summary>
        /// Creates the collection when absent, so the enumerable handed out is the same instance
        /// later GetRecord calls fill.
        /// </summary>
        [SpecialName]
        public IEnumerable GetRecordEnumerator()
        {
            IEnumerable e;
            if (records == null)
            {
				records = new ColumnCollection3(this);
			}
			e = records;
			return e;
        }

        [SpecialName]
        internal OdbcConnection GetParent()
        {
            OdbcConnection e = connection;
			return e;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Copies this descriptor's state into e, the target, through CopyInto. A null e copies
        /// nothing yet still returns the PostRecord(null) result.
        /// </summary>
        public Int32 CopyTo(OdbcDescriptor e)
        {
            Int32 f;
            if (GetTracer() != null)
            {
                GetTracer().h(LogCategories.hfa, "SQLCopyDesc", "targetDescHandle: {0}", e);
			}
            base.ClearRecords();
			CopyInto(this, e);
            f = this.PostRecord(null);
			return f;
        }

        /// <summary>
        /// The connection rebinds statements that use this descriptor before ReleaseSelfHandle
        /// produces the return code; without a connection only the release happens.
        /// </summary>
        public Int32 FreeHandle()
        {
            Int32 e;
            if (GetTracer() != null)
            {
                GetTracer().C(LogCategories.hfa, "SQLFreeHandle", "handleType: SQL_HANDLE_DESC(4)");
			}
            base.ClearRecords();
            if (connection != null)
			{
				connection.RebindStatements(this);
			}
			e = base.ReleaseSelfHandle();
			return e;
        }

        /// <summary>
        /// e is the record number, f the field identifier, j the output buffer, l its length and m
        /// the length output, while o is passed through to WriteValue. The matching header or
        /// record value is wrapped in a BindingEntry with its value kind for WriteValue to marshal.
        /// An unknown f posts InvalidAttributeId and writes nothing.
        /// </summary>
        public Int32 GetDescField(Int16 e, Int16 f, IntPtr j, Int64 l, IntPtr m, Int32 o)
        {
            DiagnosticRecord r;
            BindingEntry s;
            ColumnDescriptor3 v;
            Int32 ab;
            if (GetTracer() != null)
            {
                GetTracer().q(LogCategories.hfa, "SQLGetDescField", "recNumber: {0}, fieldIdentifier: {1}, value: {2}, bufferLength: {3}, stringLength: {4}", e, f, j, l, m);
			}
            base.ClearRecords();
            r = null;
            s = null;
            // Fetched even for header identifiers, so any call creates the records collection and
            // asks GetOrCreate for record e with the flag true; this is also why records is
            // non-null when case 1001 reads its length.
            v = GetRecord(e, true);
            switch (f)
            {
                case 1099:
                    s = new BindingEntry(f, ValueKind.Int16, allocType);
                    break;
                case 20:
                    s = new BindingEntry(f, ValueKind.Int32, arraySize);
                    break;
                case 21:
                    s = new BindingEntry(f, ValueKind.Pointer, arrayStatusPtr);
                    break;
                case 24:
                    s = new BindingEntry(f, ValueKind.Pointer, bindOffsetPtr);
                    break;
                case 25:
                    s = new BindingEntry(f, ValueKind.Int32, bindType);
                    break;
                case 1001:
                    s = new BindingEntry(f, ValueKind.Int16, records.Length());
                    break;
                case 34:
                    s = new BindingEntry(f, ValueKind.Pointer, rowsProcessedPtr);
                    break;
                case 11:
                    s = new BindingEntry(f, ValueKind.Int32, v.precision);
                    break;
                case 22:
                    s = new BindingEntry(f, ValueKind.String, v.columnName);
                    break;
                case 23:
                    s = new BindingEntry(f, ValueKind.String, v.tableName);
                    break;
                case 12:
                    s = new BindingEntry(f, ValueKind.Int32, v.displaySize);
                    break;
                case 17:
                    s = new BindingEntry(f, ValueKind.String, v.typeName);
                    break;
                case 2:
                    s = new BindingEntry(f, ValueKind.Int16, v.rawType);
                    break;
                case 1010:
                    s = new BindingEntry(f, ValueKind.Pointer, v.valuePointer);
                    break;
                case 1007:
                    s = new BindingEntry(f, ValueKind.Int16, v.subType);
                    break;
                case 26:
                    // Some record values come through accessor methods such as SizeOverride,
                    // BufferAddress and MaxLength rather than plain fields.
                    s = new BindingEntry(f, ValueKind.Int16, v.SizeOverride());
                    break;
                case 6:
                    s = new BindingEntry(f, ValueKind.Int32, v.rowOffset);
                    break;
                case 9:
                    s = new BindingEntry(f, ValueKind.Int16, v.flagsValue);
                    break;
                case 1009:
                    s = new BindingEntry(f, ValueKind.Pointer, v.BufferAddress());
                    break;
                case 18:
                    s = new BindingEntry(f, ValueKind.String, v.baseName);
                    break;
                case 1003:
                    s = new BindingEntry(f, ValueKind.Int32, v.byteCount);
                    break;
                case 27:
                    s = new BindingEntry(f, ValueKind.String, v.catalog);
                    break;
                case 28:
                    s = new BindingEntry(f, ValueKind.String, v.schema);
                    break;
                case 29:
                    s = new BindingEntry(f, ValueKind.String, v.sourceText);
                    break;
                case 1011:
                    s = new BindingEntry(f, ValueKind.String, v.remarks);
                    break;
                case 1008:
                    s = new BindingEntry(f, ValueKind.Int16, v.fetchMode);
                    break;
                case 32:
                    s = new BindingEntry(f, ValueKind.Int32, v.MaxLength());
                    break;
                case 1013:
                    s = new BindingEntry(f, ValueKind.Int32, v.byteOffset);
                    break;
                case 1004:
                    s = new BindingEntry(f, ValueKind.Pointer, v.cursorPointer);
                    break;
                case 33:
                    s = new BindingEntry(f, ValueKind.Int16, v.updateMode);
                    break;
                case 1005:
                    s = new BindingEntry(f, ValueKind.Int16, v.DefaultScale());
                    break;
                case 35:
                    s = new BindingEntry(f, ValueKind.Int16, v.flagsMask);
                    break;
                case 1006:
                    s = new BindingEntry(f, ValueKind.Int16, v.decimalPlaces);
                    break;
                case 16:
                    s = new BindingEntry(f, ValueKind.String, v.literalPrefix);
                    break;
                case 13:
                    s = new BindingEntry(f, ValueKind.Int16, v.nullability);
                    break;
                case 15:
                    s = new BindingEntry(f, ValueKind.String, v.literalSuffix);
                    break;
                case 1002:
                    s = new BindingEntry(f, ValueKind.Int16, v.typeCode);
                    break;
                case 14:
                    s = new BindingEntry(f, ValueKind.String, v.collationName);
                    break;
                case 1012:
                    s = new BindingEntry(f, ValueKind.Int16, v.sortOrder);
                    break;
                case 8:
                    // optionalScale goes through GetOrDefault with 0 as the fallback.
                    s = new BindingEntry(f, ValueKind.Int16, v.GetOrDefault(v.optionalScale, 0));
                    break;
                case 10:
                    s = new BindingEntry(f, ValueKind.Int16, v.bindMode);
                    break;
                default:

                    // Setting r here sends the error straight to PostRecord below, skipping the
                    // write.
                    r = ErrorCatalog.InvalidAttributeId;
                    break;
            }
            if (r != null)
            {
                ab = this.PostRecord(r);
            }
            else
            {
                if (s != null)
                {
                    // l is narrowed to Int16 and then widened, so values from -32768 to 32767 pass
                    // unchanged while 40000 arrives as -25536. The WriteValue diagnostic, or null,
                    // becomes the posted record.
                    r = NativeMarshal.WriteValue(s, j, (Int32)((Int16)l), m, typeof(Int32), o);
                }
                ab = this.PostRecord(r);
            }
            return ab;


		}

        /// <summary>
        /// Writes seven values of record e to the caller's pointers in a fixed order. It stops at
        /// the first write that returns a diagnostic and posts it, leaving the later outputs
        /// unwritten. Only when every write succeeds is PostRecord(null) used.
        /// </summary>
        public Int32 GetDescRec(Int16 e, IntPtr f, Int16 j, IntPtr l, IntPtr m, IntPtr o, IntPtr r, IntPtr s, IntPtr v, IntPtr ab, Int32 ad)
        {
            DiagnosticRecord af;
            ColumnDescriptor3 aj;
            Int32 am;
            if (GetTracer() != null)
            {
                GetTracer().G(LogCategories.hfa, "SQLGetDescRec", "recNumber: {0}, name: {1}, bufferLength: {2}, stringLength: {3}, type: {4}, subType: {5}, length: {6}, precision: {7}, scale: {8}, nullable: {9}", e, f, j, l, m, o, r, s, v, ab);
			}
            base.ClearRecords();
            af = null;
            aj = GetRecord(e, true);
            // remarks goes to buffer f of length j with its length written to l; ad is passed as
            // the final argument.
            if ((af = NativeMarshal.e(aj.remarks, f, j, l, typeof(Int32), true, ad)) != null)
            {
                am = this.PostRecord(af);
            }
            else
            {
                // The remaining outputs are typeCode to m, subType to o, byteOffset narrowed to
                // Int32 to r, DefaultScale() to s, decimalPlaces to v and fetchMode to ab.
                if ((af = NativeMarshal.WriteInt16(aj.typeCode, m)) != null)
                {
                    am = this.PostRecord(af);
                }
                else
                {
                    if ((af = NativeMarshal.WriteInt16(aj.subType, o)) != null)
                    {
                        am = this.PostRecord(af);
                    }
                    else
                    {
                        if ((af = NativeMarshal.WriteInt32((Int32)aj.byteOffset, r)) != null)
                        {
                            am = this.PostRecord(af);
                        }
                        else
                        {
                            if ((af = NativeMarshal.WriteInt16(aj.DefaultScale(), s)) != null)
                            {
                                am = this.PostRecord(af);
                            }
                            else
                            {
                                if ((af = NativeMarshal.WriteInt16(aj.decimalPlaces, v)) != null)
                                {
                                    am = this.PostRecord(af);
                                }
                                else
                                {
                                    if ((af = NativeMarshal.WriteInt16(aj.fetchMode, ab)) != null)
                                    {
                                        am = this.PostRecord(af);
                                    }
                                    else
                                    {
                                        am = this.PostRecord(null);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return am;
		}

        /// <summary>
        /// Stores the value given in j into a header field or into record e, chosen by f. Many
        /// identifiers, including 1099 and any unknown one, are accepted and change nothing, so no
        /// error is raised for them; only the string case 1011 can produce a diagnostic.
        /// </summary>
        public Int32 SetDescField(Int16 e, Int16 f, IntPtr j, Int64 l, Int32 m)
        {
            DiagnosticRecord o;
            ColumnDescriptor3 r;
            Int32 s;
            if (GetTracer() != null)
            {
                GetTracer().q(LogCategories.hfa, "SQLSetDescField", "recNumber: {0}, fieldIdentifier: {1}, value: {2}, bufferLength: {3}", e, f, j, l);
			}
            base.ClearRecords();
            o = null;
            r = GetRecord(e, true);
            switch (f)
            {
                case 1099:
                    break;
                case 20:
                    // Integer fields take j through PointerToInt32 or PointerToInt16, while
                    // pointer fields store j as is.
                    arraySize = NativeMarshal.PointerToInt32(j);
                    break;
                case 21:
                    arrayStatusPtr = j;
                    break;
                case 24:
                    bindOffsetPtr = j;
                    break;
                case 25:
                    bindType = NativeMarshal.PointerToInt32(j);
                    break;
                case 1001:
                    // Changes the record count through Length(int), with the Int16 value of j
                    // widened to Int32.
                    records.Length(Convert.ToInt32(NativeMarshal.PointerToInt16(j)));
					break;
                case 34:
                    rowsProcessedPtr = j;
                    break;
                case 11:
                    break;
                case 12:
                    break;
                case 17:
                    break;
                case 22:
                    break;
                case 23:
                    break;
                case 2:
                    // The type goes through ResolveType rather than a plain store; identifier 1002
                    // likewise goes through MapType.
                    r.ResolveType(NativeMarshal.PointerToInt16(j));
					break;
                case 1010:
                    r.valuePointer = j;
                    break;
                case 1007:
                    r.subType = NativeMarshal.PointerToInt16(j);
					break;
                case 26:
                    r.SizeOverride(new Nullable<Int16>(NativeMarshal.PointerToInt16(j)));
					break;
                case 6:
                    break;
                case 9:
                    break;
                case 1009:
                    r.BufferAddress(j);
                    break;
                case 18:
                    break;
                case 27:
                    break;
                case 28:
                    break;
                case 29:
                    break;
                case 1003:
                    break;
                case 1011:
					// The string is read from j with l narrowed to Int32 and option m into
					// remarks. Its diagnostic is kept in o for posting, and sortOrder is reset to
					// 0 whether or not the read failed.
					o = NativeMarshal.ReadString(j, (Int32)l, out r.remarks, m);
					r.sortOrder = 0;
					break;
                case 1008:
                    break;
                case 32:
                    r.MaxLength(new Nullable<Int32>(NativeMarshal.PointerToInt32(j)));
					break;
                case 1013:
                    r.byteOffset = NativeMarshal.PointerToInt32(j);
                    break;
                case 1004:
                    r.cursorPointer = j;
                    break;
                case 33:
                    r.updateMode = NativeMarshal.PointerToInt16(j);
					break;
                case 1005:
                    r.DefaultScale(NativeMarshal.PointerToInt16(j));
					break;
                case 35:
                    r.flagsMask = NativeMarshal.PointerToInt16(j);
					break;
                case 1006:
                    r.decimalPlaces = NativeMarshal.PointerToInt16(j);
					break;
                case 13:
                    break;
                case 15:
                    break;
                case 16:
                    break;
                case 1002:
                    r.MapType(NativeMarshal.PointerToInt16(j));
					break;
                case 14:
                    break;
                case 3:
                    break;
                case 4:
                    break;
                case 5:
                    break;
                case 7:
                    break;
                case 8:
                    break;
                case 10:
                    break;
                case 19:
                    break;
                case 30:
                    break;
                case 31:
                    break;
                case 1012:
                    break;
                default:

                    break;
            }
            // Any identifier other than 1004, 1009 and 1010 clears valuePointer, even one the
            // first switch ignored. For example, setting 1013 stores byteOffset and then zeroes
            // valuePointer, while setting 1010 keeps the pointer just stored.
            switch (f)
            {
                case 1004:
                case 1009:
                case 1010:
                    break;
                default:
                    r.valuePointer = IntPtr.Zero;
                    break;
            }
            // The listener hears record number e after every call, header identifiers included.
            if (listener != null)
            {
                listener.D(e);
			}

            s = this.PostRecord(o);
			return s;
        }

        /// <summary>
        /// Overwrites eight fields of record e in one call. l is narrowed to Int32 for byteOffset,
        /// and valuePointer takes r directly, with no later clearing as in SetDescField. It always
        /// posts null.
        /// </summary>
        public Int32 SetDescRec(Int16 e, Int16 f, Int16 j, Int64 l, Int16 m, Int16 o, IntPtr r, IntPtr s, IntPtr v, Int32 ab)
        {
            ColumnDescriptor3 ad;
            Int32 af;
            if (GetTracer() != null)
            {
                GetTracer().V(LogCategories.hfa, "SQLSetDescRec", "recNumber: {0}, type: {1}, subType: {2}, length: {3}, precision: {4}, scale: {5}, data: {6}, stringLength: {7}, indicator: {8}", e, f, j, l, m, o, r, s, v);
			}
            base.ClearRecords();
            ad = GetRecord(e, true);
            ad.typeCode = f;
            ad.subType = j;
            ad.byteOffset = (Int32)l;
            ad.DefaultScale(m);
            ad.decimalPlaces = o;
            ad.valuePointer = r;
            ad.cursorPointer = s;
            ad.BufferAddress(v);
            if (listener != null)
            {
                listener.D(e);
			}

            af = this.PostRecord(null);
			return af;
        }

        /// <summary>
        /// Does nothing while records is null; otherwise it calls Reset on the existing collection.
        /// </summary>
        public void ResetRecords()
        {
            if (records != null)
            {
				records.Reset();
			}


		}

		#endregion

		#region StaticMethods

		/// <summary>
		/// e is the source and f the target: the target pulls the values through CopyFields, and a
		/// null target is ignored.
		/// </summary>
		public static void CopyInto(OdbcDescriptor e, OdbcDescriptor f)
        {
            if (f != null)
            {
                f.CopyFields(e);
			}


		}

		#endregion

		#region RecordMethods

		/// <summary>
		/// Overwrites this descriptor's connection, header fields and records from e. firstIndex
		/// and listener are not copied and keep this descriptor's values.
		/// </summary>
		public void CopyFields(OdbcDescriptor e)
        {
			connection = e.connection;
            // A null source collection leaves records null; otherwise Clone's result is cast with
            // as, which gives null if it is not a ColumnCollection3.
            records = e.records == null ? null : e.records.Clone() as ColumnCollection3;
			allocType = e.allocType;
            arraySize = e.arraySize;
            bindType = e.bindType;
            arrayStatusPtr = e.arrayStatusPtr;
            bindOffsetPtr = e.bindOffsetPtr;
			rowsProcessedPtr = e.rowsProcessedPtr;
        }

        /// <summary>
        /// Calls RemoveAt with e on the collection; nothing happens while records is null.
        /// </summary>
        internal void ResizeRecords(Int32 e)
        {
            if (records != null)
            {
				records.RemoveAt(e);
			}
        }

        /// <summary>
        /// Creates the collection on first use and passes record number e and flag f to
        /// GetOrCreate; every entry point in this class passes true.
        /// </summary>
        internal ColumnDescriptor3 GetRecord(Int32 e, bool f)
        {
            ColumnDescriptor3 j;
            if (records == null)
            {
				records = new ColumnCollection3(this);
			}

            j = records.GetOrCreate(e, f);
			return j;
        }

        /// <summary>
        /// Replaces any previous listener; passing null stops notifications.
        /// </summary>
        internal void SetListener(IColumnCache e)
        {
			listener = e;
        }

		#endregion

		#region Overrides

		/// <summary>
		/// Yields the connection's tracer, or null without a connection; every trace call above
		/// checks for null first.
		/// </summary>
		[SpecialName]
        internal override LogCategories GetTracer()
        {
            LogCategories e;
            if (connection != null)
            {
                e = connection.GetTracer();
			}
            else
            {
                e = null;
			}


			return e;
        }

		#endregion

		#region Helper

        /// <summary>
        /// Seeds the header: allocType and arraySize 1, bindType 0, all three pointers zero and
        /// firstIndex 1, while records stays null.
        /// </summary>
        private void InitializeDefaults()
        {
            allocType = 1;
            arraySize = 1;
			bindType = 0;
            arrayStatusPtr = IntPtr.Zero;
			bindOffsetPtr = IntPtr.Zero;
			rowsProcessedPtr = IntPtr.Zero;
			firstIndex = 1;
        }

		#endregion
	}
}
