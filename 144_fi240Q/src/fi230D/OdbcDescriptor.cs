/*
 * Holds an ODBC descriptor: header fields kept directly on this object, plus a record list (Hys)
 * that is created lazily and holds the per-record fields. The SQLGetDescField, SQLSetDescField,
 * SQLGetDescRec and SQLSetDescRec entry points share one sequence. Each logs through the owning
 * connection's logger when there is one, calls base.p(), and fetches the addressed record with
 * GetRecord(recNumber, true). Each then ends by passing its diagnostic, or null, to O and
 * returning O's value. Writes to a record notify the optional record listener with the record
 * number. CopyDesc and CopyFrom move most header fields, and a clone of the record list, into
 * another descriptor.
 */
using System;
using System.Collections.Generic;
namespace fi230D {
internal sealed class OdbcDescriptor : HDo
{
    /// <summary>
    /// Owning connection. It supplies the logger through vLt and is handed this descriptor by
    /// FreeHandle. It may be null, and then logging is skipped.
    /// </summary>
    private HDE connection;
    /// <summary>
    /// Stays null until GetRecords or GetRecord creates it. CopyFrom replaces it with the source's
    /// clone, or with null.
    /// </summary>
    private Hys records;
    /// <summary>
    /// Optional. When it is set, SetDescField and SetDescRec call its Y method with the record
    /// number after every change. CopyFrom does not copy it.
    /// </summary>
    private HyE recordListener;
    private short allocType;
    private int arraySize;
    private int bindType;
    /// <summary>
    /// Reachable only through GetRowsetSize and SetRowsetSize. No descriptor field identifier maps
    /// to it, and CopyFrom leaves it unchanged.
    /// </summary>
    private int rowsetSize;
    /// <summary>
    /// The three pointer header fields are stored as given and only handed back. This class never
    /// dereferences them.
    /// </summary>
    private IntPtr arrayStatusPtr;
    private IntPtr bindOffsetPtr;
    private IntPtr rowsProcessedPtr;
    /// <summary>
    /// The connection may be null. Defaults are applied at once, but the record list stays null
    /// until first accessed.
    /// </summary>
    public OdbcDescriptor(HDE connection)
    {
        this.connection = connection;
        this.Initialize();
    }
    [System.Runtime.CompilerServices.SpecialName]
    public short GetAllocType()
    {
        short value = this.allocType;
        return value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public void SetAllocType(short value)
    {
        this.allocType = value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public int GetArraySize()
    {
        int value = this.arraySize;
        return value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public void SetArraySize(int value)
    {
        this.arraySize = value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public int GetBindType()
    {
        int value = this.bindType;
        return value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public void SetBindType(int value)
    {
        this.bindType = value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public int GetRowsetSize()
    {
        int value = this.rowsetSize;
        return value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public void SetRowsetSize(int value)
    {
        this.rowsetSize = value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public int GetRecordCount()
    {
        // Reads the record list without creating it, unlike GetRecords and GetRecord, so it is 0
        // until a record has been fetched or created.
        int value = this.records == null ? 0 : this.records.I();
        return value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public IntPtr GetArrayStatusPtr()
    {
        IntPtr value = this.arrayStatusPtr;
        return value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public void SetArrayStatusPtr(IntPtr value)
    {
        this.arrayStatusPtr = value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public IntPtr GetBindOffsetPtr()
    {
        IntPtr value = this.bindOffsetPtr;
        return value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public void SetBindOffsetPtr(IntPtr value)
    {
        this.bindOffsetPtr = value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public IntPtr GetRowsProcessedPtr()
    {
        IntPtr value = this.rowsProcessedPtr;
        return value;
    }
    [System.Runtime.CompilerServices.SpecialName]
    public void SetRowsProcessedPtr(IntPtr value)
    {
        this.rowsProcessedPtr = value;
    }
    /// <summary>
    /// Creating the empty list here means later GetRecordCount calls read this same instance
    /// instead of returning 0.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public System.Collections.IEnumerable GetRecords()
    {
        System.Collections.IEnumerable result;
        bool exists = !(this.records == null);
        if (!exists) 
        {
            this.records = new Hys(this);
        }
        result = this.records;
        return result;
    }
    [System.Runtime.CompilerServices.SpecialName]
    internal HDE GetConnection()
    {
        HDE result = this.connection;
        return result;
    }
    /// <summary>
    /// Copies into target through Copy, which does nothing for a null target. The call still
    /// returns O(null) in that case.
    /// </summary>
    public int CopyDesc(OdbcDescriptor target)
    {
        int result;
        bool noLog = this.vLt() == null;
        if (!noLog) 
        {
            this.vLt().a(HDf.lmm, "SQLCopyDesc", "targetDescHandle: {0}", target);
        }
        base.p();
        OdbcDescriptor.Copy(this, target);
        result = this.O(null);
        return result;
    }
    /// <summary>
    /// Hands this descriptor to the connection's C method before the base class's vLu produces the
    /// return code. With no connection, only the base step runs.
    /// </summary>
    public int FreeHandle()
    {
        int result;
        bool noLog = this.vLt() == null;
        if (!noLog) 
        {
            this.vLt().k(HDf.lmm, "SQLFreeHandle", "handleType: SQL_HANDLE_DESC(4)");
        }
        base.p();
        bool noConnection = this.connection == null;
        if (!noConnection) 
        {
            this.connection.C(this);
        }
        result = base.vLu();
        return result;
    }
    /// <summary>
    /// Maps each ODBC descriptor field identifier to the stored value and an HDC tag, then writes
    /// the value out through HyL.f. Header identifiers read this object's fields: 1099 alloc type,
    /// 20 array size, 21, 24, 25, 1001 count and 34. All others read the record. The tag follows
    /// the stored type: lga with short fields such as allocType, lgb with int fields such as
    /// arraySize and bindType, and lmj with the IntPtr fields.
    /// </summary>
    public int GetDescField(short recNumber, short fieldIdentifier, IntPtr value, long bufferLength, IntPtr stringLength, int characterMode)
    {
        OdbcDiagnostic error;
        HDs field;
        HyC record;
        int result;
        bool noLog = this.vLt() == null;
        if (!noLog) 
        {
            this.vLt().k(HDf.lmm, "SQLGetDescField", "recNumber: {0}, fieldIdentifier: {1}, value: {2}, bufferLength: {3}, stringLength: {4}", recNumber, fieldIdentifier, value, bufferLength, stringLength);
        }
        base.p();
        error = null;
        field = null;
        // GetRecord runs with create true even for header identifiers, so a request for field 20
        // with recNumber 0 still goes through GetRecord(0, true). It also guarantees the record
        // list exists before case 1001 reads records.I().
        record = this.GetRecord((int) recNumber, true);
        switch (fieldIdentifier)
        {
        case 1099:
            field = new HDs(fieldIdentifier, HDC.lga, (object) this.allocType);
            break;
        case 20:
            field = new HDs(fieldIdentifier, HDC.lgb, (object) this.arraySize);
            break;
        case 21:
            field = new HDs(fieldIdentifier, HDC.lmj, (object) this.arrayStatusPtr);
            break;
        case 24:
            field = new HDs(fieldIdentifier, HDC.lmj, (object) this.bindOffsetPtr);
            break;
        case 25:
            field = new HDs(fieldIdentifier, HDC.lgb, (object) this.bindType);
            break;
        case 1001:
            field = new HDs(fieldIdentifier, HDC.lga, (object) this.records.I());
            break;
        case 34:
            field = new HDs(fieldIdentifier, HDC.lmj, (object) this.rowsProcessedPtr);
            break;
        case 11:
            field = new HDs(fieldIdentifier, HDC.lgb, (object) record.i);
            break;
        case 22:
            field = new HDs(fieldIdentifier, HDC.lgf, record.D);
            break;
        case 23:
            field = new HDs(fieldIdentifier, HDC.lgf, record.k);
            break;
        case 12:
            field = new HDs(fieldIdentifier, HDC.lgb, (object) record.B);
            break;
        case 17:
            field = new HDs(fieldIdentifier, HDC.lgf, record.m);
            break;
        case 2:
            field = new HDs(fieldIdentifier, HDC.lga, (object) record.lmu);
            break;
        case 1010:
            field = new HDs(fieldIdentifier, HDC.lmj, (object) record.lmv);
            break;
        case 1007:
            field = new HDs(fieldIdentifier, HDC.lga, (object) record.s);
            break;
        case 26:
            field = new HDs(fieldIdentifier, HDC.lga, (object) record.S());
            break;
        case 6:
            field = new HDs(fieldIdentifier, HDC.lgb, (object) record.lmx);
            break;
        case 9:
            field = new HDs(fieldIdentifier, HDC.lga, (object) record.lmy);
            break;
        case 1009:
            field = new HDs(fieldIdentifier, HDC.lmj, (object) record.T());
            break;
        case 18:
            field = new HDs(fieldIdentifier, HDC.lgf, record.f);
            break;
        case 1003:
            field = new HDs(fieldIdentifier, HDC.lgb, (object) record.lna);
            break;
        case 27:
            field = new HDs(fieldIdentifier, HDC.lgf, record.v);
            break;
        case 28:
            field = new HDs(fieldIdentifier, HDC.lgf, record.L);
            break;
        case 29:
            field = new HDs(fieldIdentifier, HDC.lgf, record.q);
            break;
        case 1011:
            field = new HDs(fieldIdentifier, HDC.lgf, record.A);
            break;
        case 1008:
            field = new HDs(fieldIdentifier, HDC.lga, (object) record.lnb);
            break;
        case 32:
            field = new HDs(fieldIdentifier, HDC.lgb, (object) record.w());
            break;
        case 1013:
            field = new HDs(fieldIdentifier, HDC.lgb, (object) record.lnc);
            break;
        case 1004:
            field = new HDs(fieldIdentifier, HDC.lmj, (object) record.l);
            break;
        case 33:
            field = new HDs(fieldIdentifier, HDC.lga, (object) record.lnd);
            break;
        case 1005:
            field = new HDs(fieldIdentifier, HDC.lga, (object) record.G());
            break;
        case 35:
            field = new HDs(fieldIdentifier, HDC.lga, (object) record.lne);
            break;
        case 1006:
            field = new HDs(fieldIdentifier, HDC.lga, (object) record.lnf);
            break;
        case 16:
            field = new HDs(fieldIdentifier, HDC.lgf, record.lng);
            break;
        case 13:
            field = new HDs(fieldIdentifier, HDC.lga, (object) record.lnh);
            break;
        case 15:
            field = new HDs(fieldIdentifier, HDC.lgf, record.t);
            break;
        case 1002:
            field = new HDs(fieldIdentifier, HDC.lga, (object) record.lni);
            break;
        case 14:
            field = new HDs(fieldIdentifier, HDC.lgf, record.p);
            break;
        case 1012:
            field = new HDs(fieldIdentifier, HDC.lga, (object) record.lnj);
            break;
        case 8:
            // Identifier 8 is the only case whose value comes from a call on the record that takes
            // another of its fields, record.Y(record.lnk, 0).
            field = new HDs(fieldIdentifier, HDC.lga, (object) record.Y(record.lnk, 0));
            break;
        case 10:
            field = new HDs(fieldIdentifier, HDC.lga, (object) record.P);
            break;
        default:
            // Identifiers with no case, such as 3 or 30, produce HDR.D, and nothing is written to
            // value.
            error = HDR.D;
            break;
        }
        bool noError = error == null;
        if (!noError) 
        {
            result = this.O(error);
        }
        else
        {
            bool noField = field == null;
            if (!noField) 
            {
                // bufferLength is narrowed to short before the copy, so 40000 arrives as -25536.
                // HyL.f's diagnostic becomes the error passed to O.
                error = HyL.f(field, value, (short) bufferLength, stringLength, typeof(int), characterMode);
            }
            result = this.O(error);
        }
        return result;
    }
    /// <summary>
    /// Fills the SQLGetDescRec outputs from one record in a fixed order: name (A), type (lni),
    /// subtype (s), octet length (lnc), precision (G()), scale (lnf) and nullable (lnb). The first
    /// step that returns a diagnostic ends the chain and goes to O, so this call writes none of the
    /// later outputs.
    /// </summary>
    public int GetDescRec(short recNumber, IntPtr name, short bufferLength, IntPtr stringLength, IntPtr type, IntPtr subType, IntPtr length, IntPtr precision, IntPtr scale, IntPtr nullable, int characterMode)
    {
        OdbcDiagnostic error;
        HyC record;
        int result;
        bool done = this.vLt() == null;
        if (!done) 
        {
            this.vLt().j(HDf.lmm, "SQLGetDescRec", "recNumber: {0}, name: {1}, bufferLength: {2}, stringLength: {3}, type: {4}, subType: {5}, length: {6}, precision: {7}, scale: {8}, nullable: {9}", recNumber, name, bufferLength, stringLength, type, subType, length, precision, scale, nullable);
        }
        base.p();
        error = null;
        record = this.GetRecord((int) recNumber, true);
        // The name is the field that SetDescField identifier 1011 writes, and GetDescField 1011
        // reads back.
        done = (error = HyL.E(record.A, name, (int) bufferLength, stringLength, typeof(int), true, characterMode)) == null;
        if (!done) 
        {
            result = this.O(error);
        }
        else
        {
            done = (error = HyL.S(record.lni, type)) == null;
            if (!done) 
            {
                result = this.O(error);
            }
            else
            {
                done = (error = HyL.S(record.s, subType)) == null;
                if (!done) 
                {
                    result = this.O(error);
                }
                else
                {
                    // The octet length is cast to int and written with HyL.Y. The short-valued
                    // outputs use HyL.S.
                    done = (error = HyL.Y((int) record.lnc, length)) == null;
                    if (!done) 
                    {
                        result = this.O(error);
                    }
                    else
                    {
                        done = (error = HyL.S(record.G(), precision)) == null;
                        if (!done) 
                        {
                            result = this.O(error);
                        }
                        else
                        {
                            done = (error = HyL.S(record.lnf, scale)) == null;
                            if (!done) 
                            {
                                result = this.O(error);
                            }
                            else
                            {
                                done = (error = HyL.S(record.lnb, nullable)) == null;
                                if (!done) 
                                {
                                    result = this.O(error);
                                }
                                else
                                {
                                    result = this.O(null);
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
    /// Stores one field. Numeric values are read from value with HyL.R for int fields such as
    /// arraySize, or HyL.H for short fields such as record.s. Pointer fields keep value unchanged,
    /// and the name is copied with HyL.O. Read-only identifiers listed in the empty cases are
    /// accepted without any change.
    /// </summary>
    public int SetDescField(short recNumber, short fieldIdentifier, IntPtr value, long bufferLength, int characterMode)
    {
        OdbcDiagnostic error;
        HyC record;
        int result;
        bool noLog = this.vLt() == null;
        if (!noLog) 
        {
            this.vLt().k(HDf.lmm, "SQLSetDescField", "recNumber: {0}, fieldIdentifier: {1}, value: {2}, bufferLength: {3}", recNumber, fieldIdentifier, value, bufferLength);
        }
        base.p();
        error = null;
        // As in GetDescField, the record is fetched with create true for every identifier. Case
        // 1001 relies on this, because it needs records to be non-null.
        record = this.GetRecord((int) recNumber, true);
        switch (fieldIdentifier)
        {
        case 1099:
            break;
        case 20:
            this.arraySize = HyL.R(value);
            break;
        case 21:
            this.arrayStatusPtr = value;
            break;
        case 24:
            this.bindOffsetPtr = value;
            break;
        case 25:
            this.bindType = HyL.R(value);
            break;
        case 1001:
            // Identifier 1001 is the only one that acts on the record list itself, through
            // records.w, rather than on one record or header field.
            this.records.w(HyL.H(value));
            break;
        case 34:
            this.rowsProcessedPtr = value;
            break;
        case 11:
        case 12:
        case 17:
        case 22:
        case 23:
            break;
        case 2:
            record.T(HyL.H(value));
            break;
        case 1010:
            record.lmv = value;
            break;
        case 1007:
            record.s = HyL.H(value);
            break;
        case 26:
            record.E(new System.Nullable<short>(HyL.H(value)));
            break;
        case 6:
        case 9:
            break;
        case 1009:
            record.R(value);
            break;
        case 18:
        case 27:
        case 28:
        case 29:
        case 1003:
            break;
        case 1011:
            // record.A is the out target, so the stored name is whatever HyL.O produces. lnj,
            // which identifier 1012 reads back, is then set to 0 even when HyL.O returned a
            // diagnostic.
            error = HyL.O(value, (int) bufferLength, out record.A, characterMode);
            record.lnj = 0;
            break;
        case 1008:
            break;
        case 32:
            record.U(new System.Nullable<int>(HyL.R(value)));
            break;
        case 1013:
            record.lnc = HyL.R(value);
            break;
        case 1004:
            record.l = value;
            break;
        case 33:
            record.lnd = HyL.H(value);
            break;
        case 1005:
            record.w(HyL.H(value));
            break;
        case 35:
            record.lne = HyL.H(value);
            break;
        case 1006:
            record.lnf = HyL.H(value);
            break;
        case 13:
        case 15:
        case 16:
            break;
        case 1002:
            record.I(HyL.H(value));
            break;
        case 14:
        case 3:
        case 4:
        case 5:
        case 7:
        case 8:
        case 10:
        case 19:
        case 30:
        case 31:
        case 1012:
            break;
        }
        // Setting any identifier other than the pointer fields 1004, 1009 and 1010 resets the
        // record's data pointer to zero. So after changing, say, type 1002, a caller must set 1010
        // again. Identifiers with no case above, such as 99, also reach this reset and raise no
        // diagnostic.
        switch (fieldIdentifier)
        {
        case 1004:
        case 1009:
        case 1010:
            break;
        default:
            record.lmv = System.IntPtr.Zero;
            break;
        }
        // The listener hears about every call that reaches here, including header identifiers and
        // the ones accepted without change.
        bool noListener = this.recordListener == null;
        if (!noListener) 
        {
            this.recordListener.Y(recNumber);
        }
        // Only case 1011 can set error, so every other identifier returns O(null).
        result = this.O(error);
        return result;
    }
    /// <summary>
    /// Writes type, subtype, octet length, precision, scale and the three pointers in one call.
    /// Type is assigned straight to lni, whereas SetDescField 1002 calls record.I. Length is cast
    /// to int, so values above int.MaxValue wrap. Unlike SetDescField, this method always returns
    /// O(null) and resets no data pointer.
    /// </summary>
    public int SetDescRec(short recNumber, short type, short subType, long length, short precision, short scale, IntPtr data, IntPtr stringLength, IntPtr indicator, int characterMode)
    {
        HyC record;
        int result;
        bool noLog = this.vLt() == null;
        if (!noLog) 
        {
            this.vLt().m(HDf.lmm, "SQLSetDescRec", "recNumber: {0}, type: {1}, subType: {2}, length: {3}, precision: {4}, scale: {5}, data: {6}, stringLength: {7}, indicator: {8}", recNumber, type, subType, length, precision, scale, data, stringLength, indicator);
        }
        base.p();
        record = this.GetRecord((int) recNumber, true);
        record.lni = type;
        record.s = subType;
        record.lnc = (int) length;
        record.w(precision);
        record.lnf = scale;
        record.lmv = data;
        record.l = stringLength;
        record.R(indicator);
        bool noListener = this.recordListener == null;
        if (!noListener) 
        {
            this.recordListener.Y(recNumber);
        }
        result = this.O(null);
        return result;
    }
    /// <summary>
    /// Does nothing while the record list has never been created, and does not create one.
    /// </summary>
    public void ResetRecords()
    {
        bool noRecords = this.records == null;
        if (!noRecords) 
        {
            this.records.J();
        }
    }
    /// <summary>
    /// A null target is skipped. A null source is not checked, so CopyFrom would throw when it
    /// reads source.connection.
    /// </summary>
    public static void Copy(OdbcDescriptor source, OdbcDescriptor target)
    {
        bool noTarget = target == null;
        if (!noTarget) 
        {
            target.CopyFrom(source);
        }
    }
    /// <summary>
    /// The target takes the source's connection and the result of Clone() on its record list, cast
    /// with as, so a non-Hys result leaves the target with null records. rowsetSize and
    /// recordListener keep the target's own values.
    /// </summary>
    public void CopyFrom(OdbcDescriptor source)
    {
        this.connection = source.connection;
        this.records = source.records == null ? null : source.records.Clone() as Hys;
        this.allocType = source.allocType;
        this.arraySize = source.arraySize;
        this.bindType = source.bindType;
        this.arrayStatusPtr = source.arrayStatusPtr;
        this.bindOffsetPtr = source.bindOffsetPtr;
        this.rowsProcessedPtr = source.rowsProcessedPtr;
    }
    /// <summary>
    /// Passes count to records.T only when a list exists. With no list there is nothing to shorten
    /// and none is created.
    /// </summary>
    internal void TruncateRecords(int count)
    {
        bool noRecords = this.records == null;
        if (!noRecords) 
        {
            this.records.T(count);
        }
    }
    /// <summary>
    /// Every record lookup in this class goes through here. The list is created first so records.O
    /// always has an instance, and create is passed on unchanged.
    /// </summary>
    internal HyC GetRecord(int recNumber, bool create)
    {
        HyC record;
        bool exists = !(this.records == null);
        if (!exists) 
        {
            this.records = new Hys(this);
        }
        record = this.records.O(recNumber, create);
        return record;
    }
    internal void SetRecordListener(HyE listener)
    {
        this.recordListener = listener;
    }
    [System.Runtime.CompilerServices.SpecialName]
    internal override HDf vLt()
    {
        HDf log;
        bool noConnection = this.connection == null;
        if (!noConnection) 
        {
            log = this.connection.vLt();
        }
        else
        {
            log = null;
        }
        return log;
    }
    /// <summary>
    /// Defaults are alloc type 1, array size 1, rowset size 1, bind type 0 and all three pointers
    /// zero. The record list is not touched here.
    /// </summary>
    private void Initialize()
    {
        this.allocType = 1;
        this.arraySize = 1;
        this.bindType = 0;
        this.arrayStatusPtr = System.IntPtr.Zero;
        this.bindOffsetPtr = System.IntPtr.Zero;
        this.rowsProcessedPtr = System.IntPtr.Zero;
        this.rowsetSize = 1;
    }
}
}
