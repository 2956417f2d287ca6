/*
 * Wraps three native RFC libraries, librfc32, librfc32u and sapnwrfc, behind instance methods for
 * subclasses. InitializeBindings may first set the DLL directory from LibrfcPath, then stores a
 * delegate over each DllImport entry point in static fields that all instances share. Each
 * librfc32 wrapper picks the plain or U delegate by libraryUnicode and returns a fixed fallback,
 * or does nothing, when that delegate is null; several copy structured data through
 * BinarySerializer buffers in unmanaged memory. The sapnwrfc wrappers pass NativeErrorInfo by ref,
 * fill it through SetNullHandlerError when unbound, and many trace values through the virtual
 * WriteTrace when raw-data logging is on.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.Common;

using System.Runtime.InteropServices;
using System.Collections;
namespace SapConnector
{
    // Unmanaged SAP RFC Library interface class(es), Managed code interface class(es).
    internal partial class RfcNativeBinding : ColumnMapBase
    {
        /// <summary>
        /// Reference variables to the functions delegates in the loaded library files.
        /// </summary>
        private static ConnectionCallback isValidHandle;
        /// <summary>
        /// Delegates over the librfc32 imports, used when libraryUnicode is false. They stay null
        /// until InitializeBindings runs. Every wrapper checks for null before calling, so an
        /// instance that never initializes gets each wrapper's fallback result instead of a native
        /// call.
        /// </summary>
        private static AbortCallback abort;
        private static CloseCallback close;
        private static GetAttributesCallback getAttributes;
        private static LastErrorCallback lastErrorEx;
        private static OpenConnectionCallback openEx;
        private static CallReceiveCallback callReceive;
        /// <summary>
        /// Typed ConvertCharToBcdCallback, whose parameter list (input, length, decimals, output,
        /// length) matches RfcConvertBcdToChar. The delegate type names run opposite to the fields
        /// they serve, so match by signature when adding a binding.
        /// </summary>
        private static ConvertCharToBcdCallback convertBcdToChar;
        /// <summary>
        /// Typed ConvertBcdToCharCallback, whose ref numericLength parameter matches
        /// RfcConvertCharToBcd; ConvertCharToBcd calls through this field.
        /// </summary>
        private static ConvertBcdToCharCallback convertCharToBcd;
        private static AcceptCallback acceptExt;
        private static ListenCallback listen;
        private static InstallTransactionControlCallback installTransactionControl;
        private static LengthRowCallback itLengthRow;
        private static UpdateRowCallback itUpdateRow;
        private static DeleteRowCallback itDeleteRow;
        private static AppendRowCallback itAppendRow;
        private static GetCallInfoCallback getCallInfo;
        private static DispatchCallback dispatch;
        private static GetDataCallback getData;
        private static InstallFunctionCallback installFunction;
        private static RaiseCallback raise;
        private static SendDataCallback sendData;
        private static SetSystemTimeoutCallback setSystemTimeout;
        private static CreateTransIdCallback createTransId;
        private static IndirectCallCallback indirectCallEx;
        private static ConfirmTransIdCallback confirmTransId;
        private static AppLineCallback itAppLine;
        private static CreateItCallback itCreate;
        private static FillCallback itFill;
        private static DeleteItCallback itDelete;
        private static GetLineCallback itGetLine;
        private static LengCallback itLeng;
        private static PutLineCallback itPutLine;
        private static ResizeXStringCallback resizeXString;
        /// <summary>
        /// Delegates over the librfc32u imports, chosen in place of the fields above whenever
        /// libraryUnicode is true. Each wrapper swaps to the U field before its null check, so a
        /// null U field yields the fallback even when the plain field is bound.
        /// </summary>
        private static ConnectionCallback isValidHandleU;
        private static AbortCallback abortU;
        private static CloseCallback closeU;
        private static GetAttributesCallback getAttributesU;
        private static LastErrorCallback lastErrorExU;
        private static OpenConnectionCallback openExU;
        private static CallReceiveCallback callReceiveU;
        private static ConvertCharToBcdCallback convertBcdToCharU;
        private static ConvertBcdToCharCallback convertCharToBcdU;
        private static AcceptCallback acceptExtU;
        private static ListenCallback listenU;
        private static InstallTransactionControlCallback installTransactionControlU;
        private static LengthRowCallback itLengthRowU;
        private static UpdateRowCallback itUpdateRowU;
        private static DeleteRowCallback itDeleteRowU;
        private static AppendRowCallback itAppendRowU;
        private static GetCallInfoCallback getCallInfoU;
        private static DispatchCallback dispatchU;
        private static GetDataCallback getDataU;
        private static InstallFunctionCallback installFunctionU;
        private static RaiseCallback raiseU;
        private static SendDataCallback sendDataU;
        private static SetSystemTimeoutCallback setSystemTimeoutU;
        private static CreateTransIdCallback createTransIdU;
        private static IndirectCallCallback indirectCallExU;
        private static ConfirmTransIdCallback confirmTransIdU;
        private static AppLineCallback itAppLineU;
        private static CreateItCallback itCreateU;
        private static FillCallback itFillU;
        private static DeleteItCallback itDeleteU;
        private static GetLineCallback itGetLineU;
        private static LengCallback itLengU;
        private static PutLineCallback itPutLineU;
        private static ResizeXStringCallback resizeXStringU;
        /// <summary>
        /// Delegates over the sapnwrfc imports. They have no U counterparts, and the wrappers that
        /// use them consult neither libraryUnicode nor useSapnwrfc, so they are called whenever
        /// they are bound.
        /// </summary>
        private static OpenConnectionExCallback openConnection;
        private static RegisterServerCallback registerServer;
        private static StartServerCallback startServer;
        private static CloseConnectionCallback closeConnection;
        private static ResetServerContextCallback resetServerContext;
        private static GetConnectionAttributesCallback getConnectionAttributes;
        private static ListenAndDispatchCallback listenAndDispatch;
        private static InvokeCallback invoke;
        private static GetTransactionIdCallback getTransactionId;
        private static CreateTransactionCallback createTransaction;
        private static InvokeInTransactionCallback invokeInTransaction;
        private static SubmitTransactionCallback submitTransaction;
        private static ConfirmTransactionCallback confirmTransaction;
        private static DestroyTransactionCallback destroyTransaction;
        private static CreateFunctionCallback createFunction;
        private static DestroyFunctionCallback destroyFunction;
        private static CreateStructureCallback createStructure;
        private static CloneStructureCallback cloneStructure;
        private static DestroyStructureCallback destroyStructure;
        private static InstallServerFunctionCallback installServerFunction;
        private static InstallTransactionHandlersCallback installTransactionHandlers;
        private static CreateTableCallback createTable;
        private static CloneTableCallback cloneTable;
        private static DestroyTableCallback destroyTable;
        private static GetCurrentRowCallback getCurrentRow;
        private static AppendNewRowCallback appendNewRow;
        private static InsertNewRowCallback insertNewRow;
        /// <summary>
        /// Typed AppendRowServerCallback, which takes table and structure handles plus
        /// NativeErrorInfo. This is a different signature from the librfc32 AppendRowCallback held
        /// in itAppendRow.
        /// </summary>
        private static AppendRowServerCallback appendRow;
        private static InsertRowCallback insertRow;
        private static DeleteAllRowsCallback deleteAllRows;
        private static MoveToFirstRowCallback moveToFirstRow;
        private static MoveToNextRowCallback moveToNextRow;
        private static GetRowCountCallback getRowCount;
        private static GetCharsCallback getChars;
        private static GetNumCallback getNum;
        private static GetDateCallback getDate;
        private static GetTimeCallback getTime;
        private static GetStringCallback getString;
        private static GetBytesCallback getBytes;
        private static GetXStringCallback getXString;
        private static GetIntCallback getInt;
        private static GetInt1Callback getInt1;
        private static GetInt2Callback getInt2;
        private static GetFloatCallback getFloat;
        private static GetDecF16Callback getDecF16;
        private static GetDecF34Callback getDecF34;
        private static GetStructureCallback getStructure;
        private static GetTableCallback getTable;
        private static GetStringLengthCallback getStringLength;
        private static SetCharsCallback setChars;
        private static SetNumCallback setNum;
        private static SetStringCallback setString;
        /// <summary>
        /// setDate holds a SetTimeCallback and setTime holds a SetDateCallback. Both delegate types
        /// have the same parameter list, so the assignments compile either way, and the field name
        /// is what decides the entry point.
        /// </summary>
        private static SetTimeCallback setDate;
        private static SetDateCallback setTime;
        private static SetBytesCallback setBytes;
        private static SetXStringCallback setXString;
        /// <summary>
        /// setInt uses SetIntCallbackTwo, which takes an int, while setInt1 uses SetIntCallback,
        /// which takes a byte. The wrappers SetInt and SetInt1 depend on that pairing.
        /// </summary>
        private static SetIntCallbackTwo setInt;
        private static SetIntCallback setInt1;
        private static SetInt2Callback setInt2;
        private static SetFloatCallback setFloat;
        private static SetDecF16Callback setDecF16;
        private static SetDecF34Callback setDecF34;
        private static SetStructureCallback setStructure;
        private static SetTableCallback setTable;
        /// <summary>
        /// getFunctionDesc is bound to RfcGetFunctionDesc through the GetTypeDescCallback type, and
        /// getTypeDesc is bound to RfcGetTypeDesc through DescribeTypeCallback. Both types take a
        /// handle, a name and NativeErrorInfo and return a handle.
        /// </summary>
        private static GetTypeDescCallback getFunctionDesc;
        private static GetFunctionNameCallback getFunctionName;
        private static GetFieldCountCallback getFieldCount;
        private static GetFieldDescByIndexCallback getFieldDescByIndex;
        private static GetFieldDescByNameCallback getFieldDescByName;
        private static DescribeTypeCallback getTypeDesc;
        /// <summary>
        /// describeType takes only a structure or table handle, unlike getTypeDesc, which looks a
        /// type up by name on a connection.
        /// </summary>
        private static DescribeTypeHandleCallback describeType;
        private static DescribeFunctionCallback describeFunction;
        private static GetTypeLengthCallback getTypeLength;
        private static GetTypeNameCallback getTypeName;
        private static CreateFunctionDescCallback createFunctionDesc;
        private static GetParameterCountCallback getParameterCount;
        private static GetParameterDescByIndexCallback getParameterDescByIndex;
        private static GetParameterDescByNameCallback getParameterDescByName;
        private static DestroyFunctionDescCallback destroyFunctionDesc;

        /// <summary>
        /// librfc32 imports use CharSet.Ansi, so string arguments are marshalled as single-byte
        /// text. DllImport resolves the DLL on its first call, so the directory set at the start of
        /// InitializeBindings applies as long as no import was called earlier.
        /// </summary>
        [DllImport("librfc32", EntryPoint = "RfcIsValidHandle", CharSet = CharSet.Ansi)]
        internal static extern RfcResult RfcIsValidHandle(IntPtr handle, IntPtr info);
        [DllImport("librfc32", EntryPoint = "RfcAbort", CharSet = CharSet.Ansi)]
        internal static extern void RfcAbort(IntPtr handle, string text);
        [DllImport("librfc32", EntryPoint = "RfcClose", CharSet = CharSet.Ansi)]
        internal static extern void RfcClose(IntPtr handle);
        /// <summary>
        /// RfcGetAttributes and RfcLastErrorEx write into a block given as IntPtr. The wrappers
        /// fill that block from BinarySerializer bytes and read it back after the call.
        /// </summary>
        [DllImport("librfc32", EntryPoint = "RfcGetAttributes", CharSet = CharSet.Ansi)]
        internal static extern int RfcGetAttributes(IntPtr handle, IntPtr attributes);
        [DllImport("librfc32", EntryPoint = "RfcLastErrorEx", CharSet = CharSet.Ansi)]
        internal static extern int RfcLastErrorEx(IntPtr errorInfo);
        [DllImport("librfc32", EntryPoint = "RfcOpenEx", CharSet = CharSet.Ansi)]
        internal static extern IntPtr RfcOpenEx(string connectString, IntPtr errorInfo);
        /// <summary>
        /// exception is a ref IntPtr through which the library may hand back a pointer to its
        /// exception text. InvokeCallReceive reads that text with PtrToStringAnsi or
        /// PtrToStringUni.
        /// </summary>
        [DllImport("librfc32", EntryPoint = "RfcCallReceive", CharSet = CharSet.Ansi)]
        internal static extern RfcResult RfcCallReceive(IntPtr handle, string function, IntPtr exporting, IntPtr importing, IntPtr tables, ref IntPtr exception);
        /// <summary>
        /// Both BCD conversions take caller-owned byte arrays with explicit lengths. The lengths
        /// bound the native reads and writes, so they must not exceed the array sizes.
        /// </summary>
        [DllImport("librfc32", EntryPoint = "RfcConvertCharToBcd", CharSet = CharSet.Ansi)]
        internal static extern int RfcConvertCharToBcd(byte[] input, int inputLength, ref int numericLength, byte[] output, int outputLength);
        [DllImport("librfc32", EntryPoint = "RfcConvertBcdToChar", CharSet = CharSet.Ansi)]
        internal static extern int RfcConvertBcdToChar(byte[] input, int inputLength, int decimals, byte[] output, int outputLength);
        [DllImport("librfc32", EntryPoint = "RfcAcceptExt", CharSet = CharSet.Ansi)]
        internal static extern IntPtr RfcAcceptExt(string commandLine);
        [DllImport("librfc32", EntryPoint = "RfcListen", CharSet = CharSet.Ansi)]
        internal static extern RfcResult RfcListen(IntPtr handle);
        /// <summary>
        /// Passes four managed delegates to native code as function pointers. The library can call
        /// them later, so those delegates must stay referenced for as long as that can happen.
        /// </summary>
        [DllImport("librfc32", EntryPoint = "RfcInstallTransactionControl2", CharSet = CharSet.Ansi)]
        internal static extern void RfcInstallTransactionControl2(TransactionCommitHandler commit, TransactionRollbackHandler rollback, TransactionCheckHandler check, TransactionConfirmHandler confirm);
        /// <summary>
        /// The It* imports work on table pointers with uint line numbers and lengths. The Invoke
        /// wrappers that call them pass their results back unchanged.
        /// </summary>
        [DllImport("librfc32", EntryPoint = "ItLengthRow", CharSet = CharSet.Ansi)]
        internal static extern uint ItLengthRow(IntPtr table);
        [DllImport("librfc32", EntryPoint = "ItUpdateRow", CharSet = CharSet.Ansi)]
        internal static extern int ItUpdateRow(IntPtr table, uint line, IntPtr data, uint length);
        [DllImport("librfc32", EntryPoint = "ItDeleteRow", CharSet = CharSet.Ansi)]
        internal static extern int ItDeleteRow(IntPtr table, uint line);
        [DllImport("librfc32", EntryPoint = "ItAppendRow", CharSet = CharSet.Ansi)]
        internal static extern int ItAppendRow(IntPtr table, IntPtr data, uint length);
        [DllImport("librfc32", EntryPoint = "RfcGetCallInfo", CharSet = CharSet.Ansi)]
        internal static extern RfcResult RfcGetCallInfo(IntPtr handle, IntPtr callInfo);
        [DllImport("librfc32", EntryPoint = "RfcDispatch", CharSet = CharSet.Ansi)]
        internal static extern RfcResult RfcDispatch(IntPtr handle);
        [DllImport("librfc32", EntryPoint = "RfcGetData", CharSet = CharSet.Ansi)]
        internal static extern RfcResult RfcGetData(IntPtr handle, IntPtr parameters, IntPtr tables);
        /// <summary>
        /// name is a char[], so under CharSet.Ansi it is marshalled as single-byte characters, and
        /// under the U import below as UTF-16.
        /// </summary>
        [DllImport("librfc32", EntryPoint = "RfcInstallFunction", CharSet = CharSet.Ansi)]
        internal static extern RfcResult RfcInstallFunction(char[] name, RfcFunctionHandler handler, string docu);
        [DllImport("librfc32", EntryPoint = "RfcRaise", CharSet = CharSet.Ansi)]
        internal static extern RfcResult RfcRaise(IntPtr handle, string exception);
        [DllImport("librfc32", EntryPoint = "RfcSendData", CharSet = CharSet.Ansi)]
        internal static extern RfcResult RfcSendData(IntPtr handle, IntPtr parameters, IntPtr tables);
        /// <summary>
        /// RfcCreateTransID and RfcConfirmTransID take the transaction ID as a raw pointer.
        /// InvokeRaise and InvokeConfirmTransId allocate that buffer, read it back and free it.
        /// </summary>
        [DllImport("librfc32", EntryPoint = "RfcCreateTransID", CharSet = CharSet.Ansi)]
        internal static extern RfcResult RfcCreateTransID(IntPtr handle, IntPtr transactionId);
        /// <summary>
        /// Takes exporting and tables blocks and a transaction ID pointer, but no importing block.
        /// </summary>
        [DllImport("librfc32", EntryPoint = "RfcIndirectCallEx", CharSet = CharSet.Ansi)]
        internal static extern RfcResult RfcIndirectCallEx(IntPtr handle, string function, IntPtr exporting, IntPtr tables, IntPtr transactionId);
        [DllImport("librfc32", EntryPoint = "RfcConfirmTransID", CharSet = CharSet.Ansi)]
        internal static extern RfcResult RfcConfirmTransID(IntPtr handle, IntPtr transactionId);
        /// <summary>
        /// Takes only an int timeout; InvokeAcceptExt routes its argument here.
        /// </summary>
        [DllImport("librfc32", EntryPoint = "RfcSetSystemTimeout", CharSet = CharSet.Ansi)]
        internal static extern RfcResult RfcSetSystemTimeout(int timeout);
        [DllImport("librfc32", EntryPoint = "ItAppLine", CharSet = CharSet.Ansi)]
        internal static extern IntPtr ItAppLine(IntPtr table);
        /// <summary>
        /// ItCreate takes a name, a row length, an occurs count and a memType; InvokeCreateIt
        /// always passes 0 for memType.
        /// </summary>
        [DllImport("librfc32", EntryPoint = "ItCreate", CharSet = CharSet.Ansi)]
        internal static extern IntPtr ItCreate(string name, uint length, uint occurs, uint memType);
        [DllImport("librfc32", EntryPoint = "ItFill", CharSet = CharSet.Ansi)]
        internal static extern uint ItFill(IntPtr table);
        [DllImport("librfc32", EntryPoint = "ItDelete", CharSet = CharSet.Ansi)]
        internal static extern uint ItDelete(IntPtr table);
        [DllImport("librfc32", EntryPoint = "ItGetLine", CharSet = CharSet.Ansi)]
        internal static extern IntPtr ItGetLine(IntPtr table, uint line);
        [DllImport("librfc32", EntryPoint = "ItLeng", CharSet = CharSet.Ansi)]
        internal static extern uint ItLeng(IntPtr table);
        [DllImport("librfc32", EntryPoint = "ItPutLine", CharSet = CharSet.Ansi)]
        internal static extern int ItPutLine(IntPtr table, uint line, IntPtr data);
        /// <summary>
        /// Takes NativeStructureValue by ref, so changes the library makes to the struct are copied
        /// back into the caller's variable.
        /// </summary>
        [DllImport("librfc32", EntryPoint = "RfcResizeXString", CharSet = CharSet.Ansi)]
        internal static extern RfcResult RfcResizeXString(ref NativeTypes.NativeStructureValue value, int size);
        /// <summary>
        /// librfc32u imports: the same entry points with a U suffix and CharSet.Unicode, so strings
        /// go as UTF-16. The wrappers select these whenever libraryUnicode is true.
        /// </summary>
        [DllImport("librfc32u", EntryPoint = "RfcIsValidHandleU", CharSet = CharSet.Unicode)]
        internal static extern RfcResult RfcIsValidHandleU(IntPtr handle, IntPtr info);
        [DllImport("librfc32u", EntryPoint = "RfcAbortU", CharSet = CharSet.Unicode)]
        internal static extern void RfcAbortU(IntPtr handle, string text);
        [DllImport("librfc32u", EntryPoint = "RfcCloseU", CharSet = CharSet.Unicode)]
        internal static extern void RfcCloseU(IntPtr handle);
        [DllImport("librfc32u", EntryPoint = "RfcGetAttributesU", CharSet = CharSet.Unicode)]
        internal static extern int RfcGetAttributesU(IntPtr handle, IntPtr attributes);
        [DllImport("librfc32u", EntryPoint = "RfcLastErrorExU", CharSet = CharSet.Unicode)]
        internal static extern int RfcLastErrorExU(IntPtr errorInfo);
        [DllImport("librfc32u", EntryPoint = "RfcOpenExU", CharSet = CharSet.Unicode)]
        internal static extern IntPtr RfcOpenExU(string connectString, IntPtr errorInfo);
        [DllImport("librfc32u", EntryPoint = "RfcCallReceiveU", CharSet = CharSet.Unicode)]
        internal static extern RfcResult RfcCallReceiveU(IntPtr handle, string function, IntPtr exporting, IntPtr importing, IntPtr tables, ref IntPtr exception);
        [DllImport("librfc32u", EntryPoint = "RfcConvertCharToBcdU", CharSet = CharSet.Unicode)]
        internal static extern int RfcConvertCharToBcdU(byte[] input, int inputLength, ref int numericLength, byte[] output, int outputLength);
        [DllImport("librfc32u", EntryPoint = "RfcConvertBcdToCharU", CharSet = CharSet.Unicode)]
        internal static extern int RfcConvertBcdToCharU(byte[] input, int inputLength, int decimals, byte[] output, int outputLength);
        [DllImport("librfc32u", EntryPoint = "RfcAcceptExtU", CharSet = CharSet.Unicode)]
        internal static extern IntPtr RfcAcceptExtU(string commandLine);
        [DllImport("librfc32u", EntryPoint = "RfcListenU", CharSet = CharSet.Unicode)]
        internal static extern RfcResult RfcListenU(IntPtr handle);
        [DllImport("librfc32u", EntryPoint = "RfcInstallTransactionControl2U", CharSet = CharSet.Unicode)]
        internal static extern void RfcInstallTransactionControl2U(TransactionCommitHandler commit, TransactionRollbackHandler rollback, TransactionCheckHandler check, TransactionConfirmHandler confirm);
        [DllImport("librfc32u", EntryPoint = "ItLengthRowU", CharSet = CharSet.Unicode)]
        internal static extern uint ItLengthRowU(IntPtr table);
        [DllImport("librfc32u", EntryPoint = "ItUpdateRowU", CharSet = CharSet.Unicode)]
        internal static extern int ItUpdateRowU(IntPtr table, uint line, IntPtr data, uint length);
        [DllImport("librfc32u", EntryPoint = "ItDeleteRowU", CharSet = CharSet.Unicode)]
        internal static extern int ItDeleteRowU(IntPtr table, uint line);
        [DllImport("librfc32u", EntryPoint = "ItAppendRowU", CharSet = CharSet.Unicode)]
        internal static extern int ItAppendRowU(IntPtr table, IntPtr data, uint length);
        [DllImport("librfc32u", EntryPoint = "RfcGetCallInfoU", CharSet = CharSet.Unicode)]
        internal static extern RfcResult RfcGetCallInfoU(IntPtr handle, IntPtr callInfo);
        [DllImport("librfc32u", EntryPoint = "RfcDispatchU", CharSet = CharSet.Unicode)]
        internal static extern RfcResult RfcDispatchU(IntPtr handle);
        [DllImport("librfc32u", EntryPoint = "RfcGetDataU", CharSet = CharSet.Unicode)]
        internal static extern RfcResult RfcGetDataU(IntPtr handle, IntPtr parameters, IntPtr tables);
        [DllImport("librfc32u", EntryPoint = "RfcInstallFunctionU", CharSet = CharSet.Unicode)]
        internal static extern RfcResult RfcInstallFunctionU(char[] name, RfcFunctionHandler handler, string docu);
        [DllImport("librfc32u", EntryPoint = "RfcRaiseU", CharSet = CharSet.Unicode)]
        internal static extern RfcResult RfcRaiseU(IntPtr handle, string exception);
        [DllImport("librfc32u", EntryPoint = "RfcSendDataU", CharSet = CharSet.Unicode)]
        internal static extern RfcResult RfcSendDataU(IntPtr handle, IntPtr parameters, IntPtr tables);
        [DllImport("librfc32u", EntryPoint = "RfcCreateTransIDU", CharSet = CharSet.Unicode)]
        internal static extern RfcResult RfcCreateTransIDU(IntPtr handle, IntPtr transactionId);
        [DllImport("librfc32u", EntryPoint = "RfcIndirectCallExU", CharSet = CharSet.Unicode)]
        internal static extern RfcResult RfcIndirectCallExU(IntPtr handle, string function, IntPtr exporting, IntPtr tables, IntPtr transactionId);
        [DllImport("librfc32u", EntryPoint = "RfcConfirmTransIDU", CharSet = CharSet.Unicode)]
        internal static extern RfcResult RfcConfirmTransIDU(IntPtr handle, IntPtr transactionId);
        [DllImport("librfc32u", EntryPoint = "RfcSetSystemTimeoutU", CharSet = CharSet.Unicode)]
        internal static extern RfcResult RfcSetSystemTimeoutU(int timeout);
        [DllImport("librfc32u", EntryPoint = "ItAppLineU", CharSet = CharSet.Unicode)]
        internal static extern IntPtr ItAppLineU(IntPtr table);
        [DllImport("librfc32u", EntryPoint = "ItCreateU", CharSet = CharSet.Unicode)]
        internal static extern IntPtr ItCreateU(string name, uint length, uint occurs, uint memType);
        [DllImport("librfc32u", EntryPoint = "ItFillU", CharSet = CharSet.Unicode)]
        internal static extern uint ItFillU(IntPtr table);
        [DllImport("librfc32u", EntryPoint = "ItDeleteU", CharSet = CharSet.Unicode)]
        internal static extern uint ItDeleteU(IntPtr table);
        [DllImport("librfc32u", EntryPoint = "ItGetLineU", CharSet = CharSet.Unicode)]
        internal static extern IntPtr ItGetLineU(IntPtr table, uint line);
        [DllImport("librfc32u", EntryPoint = "ItLengU", CharSet = CharSet.Unicode)]
        internal static extern uint ItLengU(IntPtr table);
        [DllImport("librfc32u", EntryPoint = "ItPutLineU", CharSet = CharSet.Unicode)]
        internal static extern int ItPutLineU(IntPtr table, uint line, IntPtr data);
        /// <summary>
        /// Unlike the rest of this group it is declared CharSet.Ansi. It has no string parameter,
        /// so the setting does not change how its arguments are marshalled.
        /// </summary>
        [DllImport("librfc32u", EntryPoint = "RfcResizeXStringU", CharSet = CharSet.Ansi)]
        internal static extern RfcResult RfcResizeXStringU(ref NativeTypes.NativeStructureValue value, int size);
        /// <summary>
        /// sapnwrfc imports, all CharSet.Unicode. Each reports failure detail through a ref
        /// NativeErrorInfo, which the wrappers hand straight back to their callers.
        /// </summary>
        [DllImport("sapnwrfc", EntryPoint = "RfcOpenConnection", CharSet = CharSet.Unicode)]
        internal static extern IntPtr RfcOpenConnection([MarshalAs(UnmanagedType.LPArray)] NativeTypes.NativeConnectionParam[] parameters, uint count, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcRegisterServer", CharSet = CharSet.Unicode)]
        internal static extern IntPtr RfcRegisterServer([MarshalAs(UnmanagedType.LPArray)] NativeTypes.NativeConnectionParam[] parameters, uint count, ref NativeTypes.NativeErrorInfo errorInfo);
        /// <summary>
        /// argv is a single ref string marshalled as LPWStr and paired with argc. The parameter
        /// array goes as an LPArray together with its count.
        /// </summary>
        [DllImport("sapnwrfc", EntryPoint = "RfcStartServer", CharSet = CharSet.Unicode)]
        internal static extern IntPtr RfcStartServer(int argc, [MarshalAs(UnmanagedType.LPWStr)] ref string argv, [MarshalAs(UnmanagedType.LPArray)] NativeTypes.NativeConnectionParam[] parameters, uint count, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcCloseConnection", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcCloseConnection(IntPtr handle, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcResetServerContext", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcResetServerContext(IntPtr handle, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcGetConnectionAttributes", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcGetConnectionAttributes(IntPtr handle, ref NativeTypes.NativeAttributesEx attributes, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcListenAndDispatch", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcListenAndDispatch(IntPtr handle, int timeout, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcInvoke", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcInvoke(IntPtr handle, IntPtr function, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcGetTransactionID", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcGetTransactionID(IntPtr handle, char[] transactionId, ref NativeTypes.NativeErrorInfo errorInfo);
        /// <summary>
        /// Returns a transaction handle. The TID is passed as a char[] and the queue name as a ref
        /// string, so a value the library writes for queueName replaces the caller's.
        /// </summary>
        [DllImport("sapnwrfc", EntryPoint = "RfcCreateTransaction", CharSet = CharSet.Unicode)]
        internal static extern IntPtr RfcCreateTransaction(IntPtr handle, char[] transactionId, ref string queueName, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcInvokeInTransaction", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcInvokeInTransaction(IntPtr transaction, IntPtr function, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcSubmitTransaction", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcSubmitTransaction(IntPtr transaction, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcConfirmTransaction", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcConfirmTransaction(IntPtr transaction, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcDestroyTransaction", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcDestroyTransaction(IntPtr transaction, ref NativeTypes.NativeErrorInfo errorInfo);
        /// <summary>
        /// handler is marshalled to a function pointer that the library may keep.
        /// serverFunctionHandler is a static field that can hold such a delegate so it stays
        /// reachable.
        /// </summary>
        [DllImport("sapnwrfc", EntryPoint = "RfcInstallServerFunction", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcInstallServerFunction(char[] systemId, IntPtr functionDesc, ServerFunctionHandler handler, ref NativeTypes.NativeErrorInfo errorInfo);
        /// <summary>
        /// Takes four transaction delegates. The parameter named onCheck takes a
        /// TransactionHandlerSet and onConfirm takes a TransactionHandlerCheck, so match arguments
        /// by type, not by name.
        /// </summary>
        [DllImport("sapnwrfc", EntryPoint = "RfcInstallTransactionHandlers", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcInstallTransactionHandlers(char[] systemId, TransactionHandlerSet onCheck, TransactionHandlerCommit onCommit, TransactionHandlerRollback onRollback, TransactionHandlerCheck onConfirm, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcCreateFunction", CharSet = CharSet.Unicode)]
        internal static extern IntPtr RfcCreateFunction(IntPtr functionDesc, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcDestroyFunction", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcDestroyFunction(IntPtr function, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcCreateStructure", CharSet = CharSet.Unicode)]
        internal static extern IntPtr RfcCreateStructure(IntPtr typeDesc, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcCloneStructure", CharSet = CharSet.Unicode)]
        internal static extern IntPtr RfcCloneStructure(IntPtr structure, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcDestroyStructure", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcDestroyStructure(IntPtr structure, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcCreateTable", CharSet = CharSet.Unicode)]
        internal static extern IntPtr RfcCreateTable(IntPtr typeDesc, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcCloneTable", CharSet = CharSet.Unicode)]
        internal static extern IntPtr RfcCloneTable(IntPtr table, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcDestroyTable", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcDestroyTable(IntPtr table, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcGetCurrentRow", CharSet = CharSet.Unicode)]
        internal static extern IntPtr RfcGetCurrentRow(IntPtr table, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcAppendNewRow", CharSet = CharSet.Unicode)]
        internal static extern IntPtr RfcAppendNewRow(IntPtr table, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcInsertNewRow", CharSet = CharSet.Unicode)]
        internal static extern IntPtr RfcInsertNewRow(IntPtr table, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcAppendRow", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcAppendRow(IntPtr table, IntPtr structure, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcInsertRow", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcInsertRow(IntPtr table, IntPtr structure, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcDeleteAllRows", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcDeleteAllRows(IntPtr table, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcMoveToFirstRow", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcMoveToFirstRow(IntPtr table, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcMoveToNextRow", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcMoveToNextRow(IntPtr table, ref NativeTypes.NativeErrorInfo errorInfo);
        /// <summary>
        /// The row count is written through ref uint. GetRowCount traces it only when both the
        /// return value and errorInfo.Code are RFC_OK.
        /// </summary>
        [DllImport("sapnwrfc", EntryPoint = "RfcGetRowCount", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcGetRowCount(IntPtr table, ref uint rowCount, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcGetChars", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcGetChars(IntPtr handle, string name, char[] value, uint length, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcGetNum", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcGetNum(IntPtr handle, string name, char[] value, uint length, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcGetDate", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcGetDate(IntPtr handle, string name, string value, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcGetTime", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcGetTime(IntPtr handle, string name, string value, ref NativeTypes.NativeErrorInfo errorInfo);
        /// <summary>
        /// value is a managed string passed with a length, and usedLength comes back by ref;
        /// InvokeGetString uses usedLength to cut the traced text.
        /// </summary>
        [DllImport("sapnwrfc", EntryPoint = "RfcGetString", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcGetString(IntPtr handle, string name, string value, uint length, ref uint usedLength, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcGetBytes", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcGetBytes(IntPtr handle, string name, byte[] value, uint length, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcGetXString", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcGetXString(IntPtr handle, string name, byte[] value, uint length, ref uint usedLength, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcGetInt", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcGetInt(IntPtr handle, string name, ref int value, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcGetInt1", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcGetInt1(IntPtr handle, string name, ref byte value, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcGetInt2", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcGetInt2(IntPtr handle, string name, ref short value, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcGetFloat", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcGetFloat(IntPtr handle, string name, ref double value, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcGetDecF16", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcGetDecF16(IntPtr handle, string name, byte[] value, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcGetDecF34", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcGetDecF34(IntPtr handle, string name, byte[] value, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcGetStructure", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcGetStructure(IntPtr handle, string name, ref IntPtr structure, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcGetTable", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcGetTable(IntPtr handle, string name, ref IntPtr table, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcGetStringLength", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcGetStringLength(IntPtr handle, string name, ref uint length, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcSetChars", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcSetChars(IntPtr handle, string name, char[] value, uint length, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcSetNum", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcSetNum(IntPtr handle, string name, char[] value, uint length, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcSetString", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcSetString(IntPtr handle, string name, string value, uint length, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcSetDate", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcSetDate(IntPtr handle, string name, string value, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcSetTime", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcSetTime(IntPtr handle, string name, string value, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcSetBytes", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcSetBytes(IntPtr handle, string name, byte[] value, uint length, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcSetXString", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcSetXString(IntPtr handle, string name, byte[] value, uint length, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcSetInt", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcSetInt(IntPtr handle, string name, int value, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcSetInt1", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcSetInt1(IntPtr handle, string name, byte value, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcSetInt2", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcSetInt2(IntPtr handle, string name, short value, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcSetFloat", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcSetFloat(IntPtr handle, string name, double value, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcSetDecF16", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcSetDecF16(IntPtr handle, string name, byte[] value, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcSetDecF34", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcSetDecF34(IntPtr handle, string name, byte[] value, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcSetStructure", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcSetStructure(IntPtr handle, string name, IntPtr structure, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcSetTable", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcSetTable(IntPtr handle, string name, IntPtr table, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcGetFunctionDesc", CharSet = CharSet.Unicode)]
        internal static extern IntPtr RfcGetFunctionDesc(IntPtr handle, string functionName, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcGetFunctionName", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcGetFunctionName(IntPtr functionDesc, char[] functionName, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcGetFieldCount", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcGetFieldCount(IntPtr typeDesc, ref uint count, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcGetFieldDescByIndex", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcGetFieldDescByIndex(IntPtr typeDesc, uint index, ref NativeTypes.NativeFieldInfo fieldInfo, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcGetFieldDescByName", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcGetFieldDescByName(IntPtr typeDesc, string name, ref NativeTypes.NativeFieldInfo fieldInfo, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcGetTypeDesc", CharSet = CharSet.Unicode)]
        internal static extern IntPtr RfcGetTypeDesc(IntPtr handle, string typeName, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcDescribeType", CharSet = CharSet.Unicode)]
        internal static extern IntPtr RfcDescribeType(IntPtr handle, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcDescribeFunction", CharSet = CharSet.Unicode)]
        internal static extern IntPtr RfcDescribeFunction(IntPtr function, ref NativeTypes.NativeErrorInfo errorInfo);
        /// <summary>
        /// Returns two lengths through ref uint; GetTypeLength traces only the first, nucLength.
        /// </summary>
        [DllImport("sapnwrfc", EntryPoint = "RfcGetTypeLength", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcGetTypeLength(IntPtr typeDesc, ref uint nucLength, ref uint ucLength, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcGetTypeName", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcGetTypeName(IntPtr typeDesc, string typeName, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcCreateFunctionDesc", CharSet = CharSet.Unicode)]
        internal static extern IntPtr RfcCreateFunctionDesc(string functionName, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcGetParameterCount", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcGetParameterCount(IntPtr functionDesc, ref uint count, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcGetParameterDescByIndex", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcGetParameterDescByIndex(IntPtr functionDesc, uint index, ref NativeTypes.NativeFunctionParam parameter, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcGetParameterDescByName", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcGetParameterDescByName(IntPtr functionDesc, string name, ref NativeTypes.NativeFunctionParam parameter, ref NativeTypes.NativeErrorInfo errorInfo);
        [DllImport("sapnwrfc", EntryPoint = "RfcDestroyFunctionDesc", CharSet = CharSet.Unicode)]
        internal static extern SapResult RfcDestroyFunctionDesc(IntPtr functionDesc, ref NativeTypes.NativeErrorInfo errorInfo);

        /// <summary>
        /// When true, selects the librfc32u delegates and UTF-16 handling. It also halves byte
        /// lengths in the BCD conversions and doubles lengths in GetTable.
        /// </summary>
        protected internal bool libraryUnicode = false;
        /// <summary>
        /// When true, GetTimeout checks for sapnwrfc.dll. When false, it checks for librfc32.dll or
        /// librfc32u.dll, chosen by libraryUnicode.
        /// </summary>
        protected internal bool useSapnwrfc = true;
        /// <summary>
        /// File or directory path set through the LibrfcPath property. Empty means
        /// InitializeBindings leaves the DLL search path untouched.
        /// </summary>
        private string librfcPath = "";
        /// <summary>
        /// Raw-data tracing switch for the sapnwrfc get and set wrappers. GetExportParameters
        /// reports it, and TraceRawData checks it again.
        /// </summary>
        protected internal bool logRawData = false;
        /// <summary>
        /// Switches for TracePerformance, TraceStructureParse and TraceProcess; each trace method
        /// returns at once when its flag is false.
        /// </summary>
        protected internal bool logPerformanceData = false;
        protected internal bool logStructureParse = false;
        protected internal bool logProcess = false;

        /// <summary>
        /// parent is not stored; only settings reaches the ColumnMapBase constructor. No binding is
        /// made here, so InitializeBindings must run before any wrapper can reach a library.
        /// </summary>
        public RfcNativeBinding(object parent, object settings): base(settings)
        {
        }

        /// <summary>
        /// Serves both reads and writes of named settings. A get returns the current value as text,
        /// and a set stores the context's value and returns an empty string. Unknown names fall
        /// through to ColumnMapBase.
        /// </summary>
        protected internal override string GetProperty(RfcMetadataContext context)
        {
            string result;

            // Names are matched through context.IsProperty against these exact strings. The checks
            // run in order, and the first match wins.
            if (context.IsProperty("LibrfcPath"))
            {
                if (context.IsGet())
                {
                    // Returns the stored path text, which is empty when it was never set.
                    result = librfcPath;
                }
                else
                {
                    // Only the stored path changes here; the DLL directory is set from it when
                    // InitializeBindings next runs.
                    librfcPath = context.GetStringValue();
                    result = "";
                }
            }
            else if (context.IsProperty("LogRawData"))
            {
                if (context.IsGet())
                {
                    // Booleans are reported as the literal strings True or False.
                    result = logRawData ? "True" : "False";
                }
                else
                {
                    // Converting the incoming value to bool is left to context.GetBoolValue.
                    logRawData = context.GetBoolValue();
                    result = "";
                }
            }
            else if (context.IsProperty("LogPerformanceData"))
            {
                if (context.IsGet())
                {
                    result = logPerformanceData ? "True" : "False";
                }
                else
                {
                    logPerformanceData = context.GetBoolValue();
                    result = "";
                }
            }
            else if (context.IsProperty("LogStructureParse"))
            {
                if (context.IsGet())
                {
                    result = logStructureParse ? "True" : "False";
                }
                else
                {
                    logStructureParse = context.GetBoolValue();
                    result = "";
                }
            }
            else if (context.IsProperty("LogProcess"))
            {
                if (context.IsGet())
                {
                    result = logProcess ? "True" : "False";
                }
                else
                {
                    logProcess = context.GetBoolValue();
                    result = "";
                }
            }
            else
            {
                // Any other name, for a get or a set, is answered by ColumnMapBase.GetProperty.
                result = base.GetProperty(context);
            }
            return result;
        }

        /// <summary>
        /// Would be handy in the debug trace output to place the date and
        /// time for the beginning of the function's activity.
        /// </summary>
        /// <returns>Current time in milliseconds.</returns>
        public static long CurrentTimeMillis()
        {
            // DateTime ticks are 100-nanosecond units, so dividing by 10000 gives milliseconds;
            // for example, 25,000,000 ticks become 2,500. The base is DateTime.MinValue in local
            // time, not the Unix epoch, so only differences between two readings are meaningful.
            long millis = DateTime.Now.Ticks / 10000L;
            return millis;
        }

        /// <summary>
        /// Writes a trace message; the logic is implemented by children.
        /// </summary>
        /// <param name="message">Message to be traced.</param>
        public virtual void WriteTrace(string message)
        {
        }

        /// <summary>
        /// Doubles the given length when the Unicode library is used.
        /// </summary>
        /// <param name="length">Current length.</param>
        /// <returns>Length considering the Unicode option.</returns>
        protected internal int GetTable(int length)
        {
            int result;

            // With the Unicode library each character needs two bytes, so 10 becomes 20; otherwise
            // 10 stays 10. The doubling is unchecked, so lengths above 1,073,741,823 wrap to
            // negative.
            if (libraryUnicode)
            {
                length *= 2;
            }
            result = length;
            return result;
        }

        /// <summary>
        /// Whether to or not output the SAP RFC raw data.
        /// </summary>
        /// <returns>True for output, false for not.</returns>
        public bool GetExportParameters()
        {
            // Returns logRawData. TraceRawData checks this method, so it gates every raw-data
            // trace line.
            bool enabled = logRawData;
            return enabled;
        }

        /// <summary>
        /// Whether to or not output the performance data.
        /// </summary>
        /// <returns>True for output, false for not.</returns>
        public bool IsLogPerformanceData()
        {
            // Read by TracePerformance to decide whether any text is built at all.
            bool enabled = logPerformanceData;
            return enabled;
        }

        /// <summary>
        /// Trace for performance data is output in the debug stack trace as well.
        /// </summary>
        /// <param name="function">Function name.</param>
        /// <param name="subFunction">Sub function name.</param>
        /// <param name="milliseconds">Time it takes.</param>
        public void TracePerformance(string function, string subFunction, Int64 milliseconds)
        {
            TextBuffer3 buffer;

            // Returns before allocating a buffer, so disabled tracing costs only the flag check.
            if (!IsLogPerformanceData())
            {
                return;
            }
            // function and subFunction are appended with no separator. For example, Read, Rows and
            // 42 give the line ReadRows time cost: 42 milliseconds.
            buffer = new TextBuffer3();
            buffer.Append(function);
            buffer.Append(subFunction);
            buffer.Append(" time cost: ");
            buffer.AppendLong(milliseconds);
            buffer.Append(" milliseconds.");
            // WriteTrace is a no-op in this class, so nothing is emitted unless a subclass
            // overrides it.
            WriteTrace(buffer.GetText());
        }


        /// <summary>
        /// Whether to or not output the parsed structural meta data.
        /// </summary>
        /// <returns>True for output, false for not.</returns>
        public bool IsLogStructureParse()
        {
            // Checked first by TraceStructureParse, so this flag alone decides whether a line is
            // built.
            bool enabled = logStructureParse;
            return enabled;
        }

        /// <summary>
        /// Trace of parsed structural meta data.
        /// </summary>
        /// <param name="structureType">Structure Type.</param>
        /// <param name="columnName">Column Name.</param>
        /// <param name="offset">Field Offset.</param>
        /// <param name="length">Length in Bytes.</param>
        /// <param name="decimals">Number of Decimals.</param>
        /// <param name="exid">Single Char Type exid.</param>
        public void TraceStructureParse(string structureType, string columnName, int offset, int length, int decimals, char exid)
        {
            TextBuffer3 buffer;

            if (!IsLogStructureParse())
            {
                return;
            }
            // Fields are tab-separated, each a label followed by its value. For example, type T1,
            // column NAME, offset 4, length 10, decimals 0 and exid C give
            // StructureParse\tstructure type: T1\tcolumn name: NAME\toffset: 4\tlength:
            // 10\tdecimals: 0\texid: C.
            buffer = new TextBuffer3();
            buffer.Append("StructureParse\tstructure type: ");
            buffer.Append(structureType);
            buffer.Append("\tcolumn name: ");
            buffer.Append(columnName);
            buffer.Append("\toffset: ");
            buffer.AppendInt(offset);
            buffer.Append("\tlength: ");
            buffer.AppendInt(length);
            buffer.Append("\tdecimals: ");
            buffer.AppendInt(decimals);
            buffer.Append("\texid: ");
            buffer.AppendChar(exid);
            WriteTrace(buffer.GetText());
        }

        /// <summary>
        /// Whether to or not output the processing of the queries.
        /// </summary>
        /// <returns>True for output, false for not.</returns>
        public bool IsLogProcess()
        {
            // Checked first by TraceProcess, so nothing is built while it is false.
            bool enabled = logProcess;
            return enabled;
        }

        /// <summary>
        /// Outputs the processing of the queries.
        /// </summary>
        /// <param name="information">Process Information.</param>
        public void TraceProcess(string information)
        {
            TextBuffer3 buffer;

            if (!IsLogProcess())
            {
                return;
            }
            // The line is Process:, a tab, then the text; for example, Process:\tOpening
            // connection.
            buffer = new TextBuffer3();
            buffer.Append("Process:\t");
            buffer.Append(information);
            WriteTrace(buffer.GetText());
        }

        protected void InitializeBindings()
        {
            string directory;

            // With an empty LibrfcPath the search path is left alone, and the DLLs must be found
            // by the default rules.
            if (librfcPath.Length > 0)
            {
                directory = "";
                // File.GetAttributes throws when the path does not exist, so a nonexistent
                // LibrfcPath makes InitializeBindings fail before any delegate is created. A
                // directory path is used as it is.
                if ((System.IO.File.GetAttributes(librfcPath) & System.IO.FileAttributes.Directory) == System.IO.FileAttributes.Directory)
                {
                    directory = librfcPath;
                }
                else
                {
                    // A file path yields its folder, so C:\rfc\librfc32.dll gives C:\rfc. A bare
                    // file name such as librfc32.dll gives an empty string, and the next check
                    // then skips setting the directory.
                    directory = System.IO.Path.GetDirectoryName(librfcPath);
                }
                if (directory.Length > 0)
                {
                    // Runs before any binding is called, so imports that resolve their DLL on
                    // first call see this directory.
                    NativeTypes.SetDllDirectory(directory);
                }
            }
            // Each field becomes a delegate over its extern method, and invoking the delegate
            // performs that method's P/Invoke marshalling. Because the fields are static, calling
            // InitializeBindings from any instance reassigns the same targets for all instances.
            abort = new AbortCallback(RfcAbort);
            close = new CloseCallback(RfcClose);
            getAttributes = new GetAttributesCallback(RfcGetAttributes);
            lastErrorEx = new LastErrorCallback(RfcLastErrorEx);
            openEx = new OpenConnectionCallback(RfcOpenEx);
            isValidHandle = new ConnectionCallback(RfcIsValidHandle);
            setSystemTimeout = new SetSystemTimeoutCallback(RfcSetSystemTimeout);
            // The types fit by signature. RfcConvertBcdToChar matches ConvertCharToBcdCallback,
            // which has the decimals parameter, and RfcConvertCharToBcd matches
            // ConvertBcdToCharCallback, which has ref numericLength.
            convertBcdToChar = new ConvertCharToBcdCallback(RfcConvertBcdToChar);
            convertCharToBcd = new ConvertBcdToCharCallback(RfcConvertCharToBcd);
            resizeXString = new ResizeXStringCallback(RfcResizeXString);
            callReceive = new CallReceiveCallback(RfcCallReceive);
            createTransId = new CreateTransIdCallback(RfcCreateTransID);
            indirectCallEx = new IndirectCallCallback(RfcIndirectCallEx);
            confirmTransId = new ConfirmTransIdCallback(RfcConfirmTransID);
            acceptExt = new AcceptCallback(RfcAcceptExt);
            listen = new ListenCallback(RfcListen);
            installTransactionControl = new InstallTransactionControlCallback(RfcInstallTransactionControl2);
            getCallInfo = new GetCallInfoCallback(RfcGetCallInfo);
            dispatch = new DispatchCallback(RfcDispatch);
            getData = new GetDataCallback(RfcGetData);
            installFunction = new InstallFunctionCallback(RfcInstallFunction);
            raise = new RaiseCallback(RfcRaise);
            sendData = new SendDataCallback(RfcSendData);
            itAppLine = new AppLineCallback(ItAppLine);
            itCreate = new CreateItCallback(ItCreate);
            itFill = new FillCallback(ItFill);
            itDelete = new DeleteItCallback(ItDelete);
            itGetLine = new GetLineCallback(ItGetLine);
            itLeng = new LengCallback(ItLeng);
            itPutLine = new PutLineCallback(ItPutLine);
            itLengthRow = new LengthRowCallback(ItLengthRow);
            itUpdateRow = new UpdateRowCallback(ItUpdateRow);
            itDeleteRow = new DeleteRowCallback(ItDeleteRow);
            itAppendRow = new AppendRowCallback(ItAppendRow);
            // The U variants are bound unconditionally alongside the ANSI ones; libraryUnicode
            // decides at call time which set a wrapper uses.
            abortU = new AbortCallback(RfcAbortU);
            closeU = new CloseCallback(RfcCloseU);
            getAttributesU = new GetAttributesCallback(RfcGetAttributesU);
            lastErrorExU = new LastErrorCallback(RfcLastErrorExU);
            openExU = new OpenConnectionCallback(RfcOpenExU);
            isValidHandleU = new ConnectionCallback(RfcIsValidHandleU);
            setSystemTimeoutU = new SetSystemTimeoutCallback(RfcSetSystemTimeoutU);
            convertBcdToCharU = new ConvertCharToBcdCallback(RfcConvertBcdToCharU);
            convertCharToBcdU = new ConvertBcdToCharCallback(RfcConvertCharToBcdU);
            resizeXStringU = new ResizeXStringCallback(RfcResizeXStringU);
            callReceiveU = new CallReceiveCallback(RfcCallReceiveU);
            createTransIdU = new CreateTransIdCallback(RfcCreateTransIDU);
            indirectCallExU = new IndirectCallCallback(RfcIndirectCallExU);
            confirmTransIdU = new ConfirmTransIdCallback(RfcConfirmTransIDU);
            acceptExtU = new AcceptCallback(RfcAcceptExtU);
            listenU = new ListenCallback(RfcListenU);
            installTransactionControlU = new InstallTransactionControlCallback(RfcInstallTransactionControl2U);
            getCallInfoU = new GetCallInfoCallback(RfcGetCallInfoU);
            dispatchU = new DispatchCallback(RfcDispatchU);
            getDataU = new GetDataCallback(RfcGetDataU);
            installFunctionU = new InstallFunctionCallback(RfcInstallFunctionU);
            raiseU = new RaiseCallback(RfcRaiseU);
            sendDataU = new SendDataCallback(RfcSendDataU);
            itAppLineU = new AppLineCallback(ItAppLineU);
            itCreateU = new CreateItCallback(ItCreateU);
            itFillU = new FillCallback(ItFillU);
            itDeleteU = new DeleteItCallback(ItDeleteU);
            itGetLineU = new GetLineCallback(ItGetLineU);
            itLengU = new LengCallback(ItLengU);
            itPutLineU = new PutLineCallback(ItPutLineU);
            itLengthRowU = new LengthRowCallback(ItLengthRowU);
            itUpdateRowU = new UpdateRowCallback(ItUpdateRowU);
            itDeleteRowU = new DeleteRowCallback(ItDeleteRowU);
            itAppendRowU = new AppendRowCallback(ItAppendRowU);
            // sapnwrfc bindings are likewise made regardless of useSapnwrfc; in this class that
            // flag is consulted only by GetTimeout.
            openConnection = new OpenConnectionExCallback(RfcOpenConnection);
            registerServer = new RegisterServerCallback(RfcRegisterServer);
            startServer = new StartServerCallback(RfcStartServer);
            closeConnection = new CloseConnectionCallback(RfcCloseConnection);
            resetServerContext = new ResetServerContextCallback(RfcResetServerContext);
            getConnectionAttributes = new GetConnectionAttributesCallback(RfcGetConnectionAttributes);
            listenAndDispatch = new ListenAndDispatchCallback(RfcListenAndDispatch);
            invoke = new InvokeCallback(RfcInvoke);
            getTransactionId = new GetTransactionIdCallback(RfcGetTransactionID);
            createTransaction = new CreateTransactionCallback(RfcCreateTransaction);
            invokeInTransaction = new InvokeInTransactionCallback(RfcInvokeInTransaction);
            submitTransaction = new SubmitTransactionCallback(RfcSubmitTransaction);
            confirmTransaction = new ConfirmTransactionCallback(RfcConfirmTransaction);
            destroyTransaction = new DestroyTransactionCallback(RfcDestroyTransaction);
            createFunction = new CreateFunctionCallback(RfcCreateFunction);
            destroyFunction = new DestroyFunctionCallback(RfcDestroyFunction);
            createStructure = new CreateStructureCallback(RfcCreateStructure);
            cloneStructure = new CloneStructureCallback(RfcCloneStructure);
            destroyStructure = new DestroyStructureCallback(RfcDestroyStructure);
            createTable = new CreateTableCallback(RfcCreateTable);
            cloneTable = new CloneTableCallback(RfcCloneTable);
            destroyTable = new DestroyTableCallback(RfcDestroyTable);
            getCurrentRow = new GetCurrentRowCallback(RfcGetCurrentRow);
            appendNewRow = new AppendNewRowCallback(RfcAppendNewRow);
            insertNewRow = new InsertNewRowCallback(RfcInsertNewRow);
            appendRow = new AppendRowServerCallback(RfcAppendRow);
            insertRow = new InsertRowCallback(RfcInsertRow);
            deleteAllRows = new DeleteAllRowsCallback(RfcDeleteAllRows);
            moveToFirstRow = new MoveToFirstRowCallback(RfcMoveToFirstRow);
            moveToNextRow = new MoveToNextRowCallback(RfcMoveToNextRow);
            getRowCount = new GetRowCountCallback(RfcGetRowCount);
            getChars = new GetCharsCallback(RfcGetChars);
            getNum = new GetNumCallback(RfcGetNum);
            getDate = new GetDateCallback(RfcGetDate);
            getTime = new GetTimeCallback(RfcGetTime);
            getString = new GetStringCallback(RfcGetString);
            getBytes = new GetBytesCallback(RfcGetBytes);
            getXString = new GetXStringCallback(RfcGetXString);
            getInt = new GetIntCallback(RfcGetInt);
            getInt1 = new GetInt1Callback(RfcGetInt1);
            getInt2 = new GetInt2Callback(RfcGetInt2);
            getFloat = new GetFloatCallback(RfcGetFloat);
            getDecF16 = new GetDecF16Callback(RfcGetDecF16);
            getDecF34 = new GetDecF34Callback(RfcGetDecF34);
            getStructure = new GetStructureCallback(RfcGetStructure);
            getTable = new GetTableCallback(RfcGetTable);
            getStringLength = new GetStringLengthCallback(RfcGetStringLength);
            setChars = new SetCharsCallback(RfcSetChars);
            setNum = new SetNumCallback(RfcSetNum);
            setString = new SetStringCallback(RfcSetString);
            // setDate is bound to RfcSetDate and setTime to RfcSetTime, each through the other's
            // delegate type, which has the same signature.
            setDate = new SetTimeCallback(RfcSetDate);
            setTime = new SetDateCallback(RfcSetTime);
            setBytes = new SetBytesCallback(RfcSetBytes);
            setXString = new SetXStringCallback(RfcSetXString);
            setInt = new SetIntCallbackTwo(RfcSetInt);
            setInt1 = new SetIntCallback(RfcSetInt1);
            setInt2 = new SetInt2Callback(RfcSetInt2);
            setFloat = new SetFloatCallback(RfcSetFloat);
            setDecF16 = new SetDecF16Callback(RfcSetDecF16);
            setDecF34 = new SetDecF34Callback(RfcSetDecF34);
            setStructure = new SetStructureCallback(RfcSetStructure);
            setTable = new SetTableCallback(RfcSetTable);
            getFunctionDesc = new GetTypeDescCallback(RfcGetFunctionDesc);
            getFunctionName = new GetFunctionNameCallback(RfcGetFunctionName);
            getFieldCount = new GetFieldCountCallback(RfcGetFieldCount);
            getFieldDescByIndex = new GetFieldDescByIndexCallback(RfcGetFieldDescByIndex);
            getFieldDescByName = new GetFieldDescByNameCallback(RfcGetFieldDescByName);
            // getTypeDesc, used by InvokeGetTypeDesc, looks a type up by name. describeType, used
            // by InvokeDescribeType, works from an existing structure or table handle.
            getTypeDesc = new DescribeTypeCallback(RfcGetTypeDesc);
            describeType = new DescribeTypeHandleCallback(RfcDescribeType);
            describeFunction = new DescribeFunctionCallback(RfcDescribeFunction);
            getTypeLength = new GetTypeLengthCallback(RfcGetTypeLength);
            getTypeName = new GetTypeNameCallback(RfcGetTypeName);
            createFunctionDesc = new CreateFunctionDescCallback(RfcCreateFunctionDesc);
            getParameterCount = new GetParameterCountCallback(RfcGetParameterCount);
            getParameterDescByIndex = new GetParameterDescByIndexCallback(RfcGetParameterDescByIndex);
            getParameterDescByName = new GetParameterDescByNameCallback(RfcGetParameterDescByName);
            destroyFunctionDesc = new DestroyFunctionDescCallback(RfcDestroyFunctionDesc);
            installServerFunction = new InstallServerFunctionCallback(RfcInstallServerFunction);
            installTransactionHandlers = new InstallTransactionHandlersCallback(RfcInstallTransactionHandlers);
        }

        /// <summary>
        /// Calls RfcIsValidHandle or RfcIsValidHandleU with detail serialized into an unmanaged
        /// block, then reads the block back into detail so values the library wrote reach the
        /// caller. When the delegate is unbound it returns RFC_SYS_EXCEPTION without touching
        /// detail.
        /// </summary>
        protected RfcResult InvokeConnect(IntPtr handle, ref NativeTypes.NativeErrorDetail detail)
        {
            ConnectionCallback callback = isValidHandle;
            byte[] buffer;
            IntPtr pointer;
            RfcResult callResult, result;

            // The U delegate replaces the ANSI one before the null check, so only the set that
            // matches libraryUnicode counts.
            if (libraryUnicode)
            {
                callback = isValidHandleU;
            }
            if (callback == null)
            {
                return RfcResult.RFC_SYS_EXCEPTION;
            }
            // The same libraryUnicode flag goes to SerializeHeader and DeserializeHeader, so the
            // bytes are read back with the layout they were written in.
            buffer = BinarySerializer.SerializeHeader(detail, libraryUnicode);
            // The import takes an IntPtr, so the bytes are copied into an HGlobal block of the
            // same length that stays valid through the call.
            pointer = Marshal.AllocHGlobal(buffer.Length);
            Marshal.Copy(buffer, 0, pointer, buffer.Length);
            callResult = callback(handle, pointer);
            // The copy back must happen before FreeHGlobal; reading the block after it is freed
            // would read released memory.
            Marshal.Copy(pointer, buffer, 0, buffer.Length);
            Marshal.FreeHGlobal(pointer);
            BinarySerializer.DeserializeHeader(buffer, ref detail, libraryUnicode);
            result = callResult;
            return result;
        }

        /// <summary>
        /// Passes text to RfcAbort or RfcAbortU, whose CharSet makes it single-byte or UTF-16 text.
        /// When the delegate is unbound it does nothing, and the caller gets no sign that the abort
        /// was skipped.
        /// </summary>
        protected void InvokeAbort(IntPtr handle, string text)
        {
            AbortCallback callback = abort;
            if (libraryUnicode)
            {
                callback = abortU;
            }
            if (callback == null)
            {
                return;
            }
            callback(handle, text);
        }

        /// <summary>
        /// Closes the connection handle.
        /// </summary>
        /// <param name="handle">Connection Handle.</param>
        protected void InvokeClose(IntPtr handle)
        {
            CloseCallback callback = close;
            if (libraryUnicode)
            {
                callback = closeU;
            }
            // As in InvokeAbort, an unbound delegate makes this a silent no-op.
            if (callback == null)
            {
                return;
            }
            callback(handle);
        }

        /// <summary>
        /// Same round trip as InvokeConnect, but through SerializeRecord and DeserializeRecord over
        /// NativeAttributes, so what the library writes into the block comes back in attributes.
        /// Returns the library's int result, or 1 when unbound.
        /// </summary>
        protected int InvokeGetAttributes(IntPtr handle, ref NativeTypes.NativeAttributes attributes)
        {
            GetAttributesCallback callback = getAttributes;
            byte[] buffer;
            IntPtr pointer;
            int callResult, result;

            if (libraryUnicode)
            {
                callback = getAttributesU;
            }
            if (callback == null)
            {
                return 1;
            }
            buffer = BinarySerializer.SerializeRecord(attributes, libraryUnicode);
            pointer = Marshal.AllocHGlobal(buffer.Length);
            Marshal.Copy(buffer, 0, pointer, buffer.Length);
            callResult = callback(handle, pointer);
            Marshal.Copy(pointer, buffer, 0, buffer.Length);
            Marshal.FreeHGlobal(pointer);
            BinarySerializer.DeserializeRecord(buffer, ref attributes, libraryUnicode);
            result = callResult;
            return result;
        }

        /// <summary>
        /// API call RfcLastErrorEx.
        /// <param name="detail">Error detail filled by the library.</param>
        /// <returns>SAP Call Result.</returns>
        /// </summary>
        protected int InvokeLastError(ref NativeTypes.NativeErrorDetail detail)
        {
            // Round-trips detail through an unmanaged block as InvokeConnect does, so detail
            // receives the library's last error. With no delegate it returns 0 and leaves detail
            // as passed.
            LastErrorCallback callback = lastErrorEx;
            byte[] buffer;
            IntPtr pointer;
            int callResult, result;

            if (libraryUnicode)
            {
                callback = lastErrorExU;
            }
            if (callback == null)
            {
                return 0;
            }
            buffer = BinarySerializer.SerializeHeader(detail, libraryUnicode);
            pointer = Marshal.AllocHGlobal(buffer.Length);
            Marshal.Copy(buffer, 0, pointer, buffer.Length);
            callResult = callback(pointer);
            Marshal.Copy(pointer, buffer, 0, buffer.Length);
            Marshal.FreeHGlobal(pointer);
            BinarySerializer.DeserializeHeader(buffer, ref detail, libraryUnicode);
            result = callResult;
            return result;
        }

        /// <summary>
        /// Opens a connection from a connect string. The handle comes back as the return value and
        /// error details come back in detail through the serialized header block. Returns
        /// IntPtr.Zero, with detail unchanged, when unbound.
        /// </summary>
        protected IntPtr InvokeOpenConnection(string connectString, ref NativeTypes.NativeErrorDetail detail)
        {
            OpenConnectionCallback callback = openEx;
            byte[] buffer;
            IntPtr pointer, handle, result;

            if (libraryUnicode)
            {
                callback = openExU;
            }
            if (callback == null)
            {
                return IntPtr.Zero;
            }
            buffer = BinarySerializer.SerializeHeader(detail, libraryUnicode);
            pointer = Marshal.AllocHGlobal(buffer.Length);
            Marshal.Copy(buffer, 0, pointer, buffer.Length);
            // detail is copied back whether or not the returned handle is zero, so callers should
            // check both.
            handle = callback(connectString, pointer);
            Marshal.Copy(pointer, buffer, 0, buffer.Length);
            Marshal.FreeHGlobal(pointer);
            BinarySerializer.DeserializeHeader(buffer, ref detail, libraryUnicode);
            result = handle;
            return result;
        }

        /// <summary>
        /// Converts a number in packed (BCD) representation into a
        /// character-oriented representation.
        /// </summary>
        /// <returns>Library result, or -1 when no library is bound.</returns>
        public int ConvertBcdToChar(byte[] input, int inputLength, int decimals, byte[] output, int outputLength)
        {
            // Routes to RfcConvertBcdToChar through the field whose type is named
            // ConvertCharToBcdCallback.
            ConvertCharToBcdCallback callback = convertBcdToChar;
            int result;

            if (libraryUnicode)
            {
                callback = convertBcdToCharU;
                // With the Unicode library, outputLength arrives as a byte count and is halved to
                // a character count. A 20-byte output is passed as 10, and odd values round down,
                // so 21 also gives 10.
                outputLength /= 2;
            }
            if (callback == null)
            {
                // -1 means no conversion was attempted, and output is left untouched.
                return -1;
            }
            // The library's int result is returned unchanged.
            result = callback(input, inputLength, decimals, output, outputLength);
            return result;
        }

        /// <summary>
        /// Converts a numeric character field into packed (BCD) representation.
        /// </summary>
        /// <returns>Library result, or -1 when no library is bound.</returns>
        public int ConvertCharToBcd(byte[] input, int inputLength, ref int numericLength, byte[] output, int outputLength)
        {
            // Routes to RfcConvertCharToBcd through the ConvertBcdToCharCallback-typed field.
            ConvertBcdToCharCallback callback = convertCharToBcd;
            int result;

            if (libraryUnicode)
            {
                callback = convertCharToBcdU;
                // Here the input length is halved for the Unicode library, since the input is the
                // character side. For example, 24 input bytes are passed as 12, while outputLength
                // goes through unchanged.
                inputLength /= 2;
            }
            if (callback == null)
            {
                return -1;
            }
            // numericLength is passed by ref, so whatever the library writes there is visible to
            // the caller afterwards.
            result = callback(input, inputLength, ref numericLength, output, outputLength);
            return result;
        }

        /// <summary>
        /// Passes the NativeStructureValue by ref, with the requested size, to RfcResizeXString or
        /// its U variant, so changes the library makes reach the caller's struct. Returns
        /// RFC_SYS_EXCEPTION when unbound.
        /// </summary>
        public RfcResult ResizeXString(ref NativeTypes.NativeStructureValue value, Int32 size)
        {
            ResizeXStringCallback callback = resizeXString;
            RfcResult result;

            if (libraryUnicode)
            {
                callback = resizeXStringU;
            }
            if (callback == null)
            {
                return RfcResult.RFC_SYS_EXCEPTION;
            }
            result = callback(ref value, size);
            return result;
        }

        /// <summary>
        /// Calls a function module by name on handle, passing the exporting, importing and tables
        /// arrays through three separate unmanaged blocks. All three are copied back, so each array
        /// reflects what the library wrote. exception receives the library's exception text. All
        /// blocks are allocated before the call and freed after the copy-back.
        /// </summary>
        protected RfcResult InvokeCallReceive(IntPtr handle, string function, ref NativeTypes.NativeParameterDescriptor[] exporting, ref NativeTypes.NativeParameterDescriptor[] importing, ref NativeTypes.NativeTableDescriptor[] tables, ref string exception)
        {
            CallReceiveCallback callback = callReceive;
            byte[] exportBuffer, importBuffer, tableBuffer;
            IntPtr exportPointer, importPointer, tablePointer, exceptionPointer;
            RfcResult callResult, result;

            if (libraryUnicode)
            {
                callback = callReceiveU;
            }
            if (callback == null)
            {
                return RfcResult.RFC_SYS_EXCEPTION;
            }
            // Exporting and importing both use SerializeSegments while tables use
            // SerializeEntries, and the matching Deserialize calls below must keep the same
            // pairing.
            exportBuffer = BinarySerializer.SerializeSegments(exporting);
            importBuffer = BinarySerializer.SerializeSegments(importing);
            tableBuffer = BinarySerializer.SerializeEntries(tables);
            exportPointer = Marshal.AllocHGlobal(exportBuffer.Length);
            importPointer = Marshal.AllocHGlobal(importBuffer.Length);
            tablePointer = Marshal.AllocHGlobal(tableBuffer.Length);

            Marshal.Copy(exportBuffer, 0, exportPointer, exportBuffer.Length);
            Marshal.Copy(importBuffer, 0, importPointer, importBuffer.Length);
            Marshal.Copy(tableBuffer, 0, tablePointer, tableBuffer.Length);
            // Set to zero before the call; the library passes back its exception text by
            // overwriting this pointer.
            exceptionPointer = IntPtr.Zero;
            callResult = callback(handle, function, exportPointer, importPointer, tablePointer, ref exceptionPointer);
            // Copies back before the blocks are freed, into the same byte arrays, so the
            // Deserialize calls see the library's output.
            Marshal.Copy(exportPointer, exportBuffer, 0, exportBuffer.Length);
            Marshal.Copy(importPointer, importBuffer, 0, importBuffer.Length);
            Marshal.Copy(tablePointer, tableBuffer, 0, tableBuffer.Length);
            Marshal.FreeHGlobal(exportPointer);
            Marshal.FreeHGlobal(importPointer);
            Marshal.FreeHGlobal(tablePointer);
            BinarySerializer.DeserializeSegments(exportBuffer, ref exporting);
            BinarySerializer.DeserializeSegments(importBuffer, ref importing);
            BinarySerializer.DeserializeEntries(tableBuffer, ref tables);
            // The text is read up to its terminator, in the width that matches libraryUnicode. For
            // IntPtr.Zero these Marshal calls return null, so exception is null when the library
            // set no text.
            if (libraryUnicode)
            {
                exception = Marshal.PtrToStringUni(exceptionPointer);
            }
            else
            {
                exception = Marshal.PtrToStringAnsi(exceptionPointer);
            }
            result = callResult;
            return result;
        }

        /// <summary>
        /// API call RfcSetSystemTimeout.
        /// <param name="timeout">Timeout value.</param>
        /// <returns>SAP Call Result.</returns>
        /// </summary>
        protected RfcResult InvokeAcceptExt(Int32 timeout)
        {
            // The timeout is passed on with no range check. The result is the library's RfcResult,
            // or RFC_SYS_EXCEPTION when unbound.
            SetSystemTimeoutCallback callback = setSystemTimeout;
            RfcResult result;

            if (libraryUnicode)
            {
                callback = setSystemTimeoutU;
            }
            if (callback == null)
            {
                return RfcResult.RFC_SYS_EXCEPTION;
            }
            result = callback(timeout);
            return result;
        }

        /// <summary>
        /// Calls RfcCreateTransID or RfcCreateTransIDU with a native string copy of transactionId,
        /// then copies the text the library leaves in that block back into the array. The array
        /// length sets both the native buffer size, plus a terminator, and the number of characters
        /// read back.
        /// </summary>
        protected RfcResult InvokeRaise(IntPtr handle, ref char[] transactionId)
        {
            CreateTransIdCallback callback = createTransId;
            string text;
            IntPtr pointer;
            RfcResult callResult, result;

            if (libraryUnicode)
            {
                callback = createTransIdU;
            }
            if (callback == null)
            {
                return RfcResult.RFC_SYS_EXCEPTION;
            }
            // The whole array becomes the string, trailing zero characters included, so its length
            // fixes the size of the native buffer.
            text = new string(transactionId);
            pointer = IntPtr.Zero;
            if (libraryUnicode)
            {
                // StringToCoTaskMemUni writes two bytes per character plus a terminator, and the
                // Ansi branch writes one byte per character; the library must write only within
                // that block.
                pointer = Marshal.StringToCoTaskMemUni(text);
            }
            else
            {
                pointer = Marshal.StringToCoTaskMemAnsi(text);
            }
            callResult = callback(handle, pointer);
            if (libraryUnicode)
            {
                // Reads exactly transactionId.Length characters back, embedded zeros included, so
                // a 24-character array yields a 24-character string.
                text = Marshal.PtrToStringUni(pointer, transactionId.Length);
            }
            else
            {
                text = Marshal.PtrToStringAnsi(pointer, transactionId.Length);
            }
            // The block was allocated here, so it is freed here, after the read-back.
            Marshal.FreeCoTaskMem(pointer);
            // Overwrites the caller's array element by element. The array object itself is kept,
            // so other references to it see the new ID.
            text.CopyTo(0, transactionId, 0, text.Length);
            result = callResult;
            return result;
        }

        /// <summary>
        /// API call RfcIndirectCallEx.
        /// Calls a function module with a transaction ID.
        /// </summary>
        /// <param name="handle">Connection handle.</param>
        /// <param name="function">Function module name.</param>
        /// <param name="exporting">Parameters to be exported.</param>
        /// <param name="tables">Tables passed to the call.</param>
        /// <param name="transactionId">Transaction ID.</param>
        /// <returns>SAP Call Result.</returns>
        protected RfcResult InvokeIndirectCall(IntPtr handle, string function, ref NativeTypes.NativeParameterDescriptor[] exporting, ref NativeTypes.NativeTableDescriptor[] tables, ref char[] transactionId)
        {
            IndirectCallCallback callback = indirectCallEx;
            byte[] exportBuffer, tableBuffer;
            IntPtr exportPointer, tablePointer;
            string text;
            IntPtr idPointer;
            RfcResult callResult, result;

            if (libraryUnicode)
            {
                callback = indirectCallExU;
            }
            if (callback == null)
            {
                return RfcResult.RFC_SYS_EXCEPTION;
            }
            // Only exporting and tables travel; unlike InvokeCallReceive there is no importing
            // block.
            exportBuffer = BinarySerializer.SerializeSegments(exporting);
            tableBuffer = BinarySerializer.SerializeEntries(tables);
            exportPointer = Marshal.AllocHGlobal(exportBuffer.Length);
            tablePointer = Marshal.AllocHGlobal(tableBuffer.Length);
            Marshal.Copy(exportBuffer, 0, exportPointer, exportBuffer.Length);
            Marshal.Copy(tableBuffer, 0, tablePointer, tableBuffer.Length);
            // The transaction ID goes as a CoTaskMem string built from the full array, the same
            // way InvokeRaise builds it.
            text = new string(transactionId);
            idPointer = IntPtr.Zero;
            if (libraryUnicode)
            {
                idPointer = Marshal.StringToCoTaskMemUni(text);
            }
            else
            {
                idPointer = Marshal.StringToCoTaskMemAnsi(text);
            }
            // The library receives the serialized exporting and tables blocks plus the ID block;
            // exporting and tables come back through the copies below.
            callResult = callback(handle, function, exportPointer, tablePointer, idPointer);
            Marshal.Copy(exportPointer, exportBuffer, 0, exportBuffer.Length);
            Marshal.Copy(tablePointer, tableBuffer, 0, tableBuffer.Length);
            // The ID text is read back before its block is freed, and it is written into
            // transactionId only after all three blocks are released.
            if (libraryUnicode)
            {
                text = Marshal.PtrToStringUni(idPointer, transactionId.Length);
            }
            else
            {
                text = Marshal.PtrToStringAnsi(idPointer, transactionId.Length);
            }
            // Each block goes back to the allocator that made it: FreeHGlobal for the two HGlobal
            // blocks and FreeCoTaskMem for the ID string.
            Marshal.FreeHGlobal(exportPointer);
            Marshal.FreeHGlobal(tablePointer);
            Marshal.FreeCoTaskMem(idPointer);
            text.CopyTo(0, transactionId, 0, text.Length);
            // Deserialization runs last, from the byte arrays that were copied back before the
            // free.
            BinarySerializer.DeserializeSegments(exportBuffer, ref exporting);
            BinarySerializer.DeserializeEntries(tableBuffer, ref tables);
            result = callResult;
            return result;
        }

        /// <summary>
        /// Same string round trip as InvokeRaise, but to RfcConfirmTransID or its U variant;
        /// transactionId ends up holding whatever text the library leaves in the block.
        /// </summary>
        protected RfcResult InvokeConfirmTransId(IntPtr handle, ref char[] transactionId)
        {
            ConfirmTransIdCallback callback = confirmTransId;
            string text;
            IntPtr pointer;
            RfcResult callResult, result;

            if (libraryUnicode)
            {
                callback = confirmTransIdU;
            }
            if (callback == null)
            {
                return RfcResult.RFC_SYS_EXCEPTION;
            }
            text = new string(transactionId);
            pointer = IntPtr.Zero;
            if (libraryUnicode)
            {
                pointer = Marshal.StringToCoTaskMemUni(text);
            }
            else
            {
                pointer = Marshal.StringToCoTaskMemAnsi(text);
            }
            callResult = callback(handle, pointer);
            if (libraryUnicode)
            {
                text = Marshal.PtrToStringUni(pointer, transactionId.Length);
            }
            else
            {
                text = Marshal.PtrToStringAnsi(pointer, transactionId.Length);
            }
            Marshal.FreeCoTaskMem(pointer);
            text.CopyTo(0, transactionId, 0, text.Length);
            result = callResult;
            return result;
        }

        /// <summary>
        /// Returns the pointer from ItAppLine or ItAppLineU for table, or IntPtr.Zero when unbound,
        /// so callers cannot tell an unbound delegate from a zero returned by the library.
        /// </summary>
        protected IntPtr InvokeAppLine(IntPtr table)
        {
            AppLineCallback callback = itAppLine;
            IntPtr result;

            if (libraryUnicode)
            {
                callback = itAppLineU;
            }
            if (callback == null)
            {
                return IntPtr.Zero;
            }
            result = callback(table);
            return result;
        }

        /// <summary>
        /// Creates a table through ItCreate or ItCreateU from name, length and occurs; returns
        /// IntPtr.Zero when unbound.
        /// </summary>
        protected IntPtr InvokeCreateIt(string name, UInt32 length, UInt32 occurs)
        {
            CreateItCallback callback = itCreate;
            IntPtr result;

            if (libraryUnicode)
            {
                callback = itCreateU;
            }
            if (callback == null)
            {
                return IntPtr.Zero;
            }
            // memType is fixed at 0u, so callers cannot choose it through this wrapper.
            result = callback(name, length, occurs, 0u);
            return result;
        }

        /// <summary>
        /// The call goes to the ItDelete entry point bound in itDelete, or itDeleteU, and ItLeng is
        /// not used here. Returns the result cast to Int32, or -1 when unbound.
        /// </summary>
        protected Int32 InvokeItLength(IntPtr table)
        {
            DeleteItCallback callback = itDelete;
            Int32 result;

            if (libraryUnicode)
            {
                callback = itDeleteU;
            }
            if (callback == null)
            {
                return -1;
            }
            // The unchecked cast turns results above Int32.MaxValue negative, so 4294967295
            // becomes -1, the same value as the unbound case.
            result = (Int32)callback(table);
            return result;
        }

        /// <summary>
        /// Returns the pointer ItGetLine or ItGetLineU gives for line of table, or IntPtr.Zero when
        /// unbound. line is passed unchanged, so its numbering base is whatever the library uses.
        /// </summary>
        protected IntPtr InvokeGetLine(IntPtr table, UInt32 line)
        {
            GetLineCallback callback = itGetLine;
            IntPtr result;

            if (libraryUnicode)
            {
                callback = itGetLineU;
            }
            if (callback == null)
            {
                return IntPtr.Zero;
            }
            result = callback(table, line);
            return result;
        }

        /// <summary>
        /// Passes data, an unmanaged pointer the caller owns, to ItPutLine or ItPutLineU for line.
        /// Returns -1 when unbound, otherwise the library's int result.
        /// </summary>
        protected Int32 InvokePutLine(IntPtr table, UInt32 line, IntPtr data)
        {
            PutLineCallback callback = itPutLine;
            Int32 result;

            if (libraryUnicode)
            {
                callback = itPutLineU;
            }
            if (callback == null)
            {
                return -1;
            }
            result = callback(table, line, data);
            return result;
        }

        /// <summary>
        /// API call RfcOpenConnection.
        /// This function is used to open an RFC Connection.
        /// <param name="parameters">SAP RFC Connection Parameters.</param>
        /// <param name="count">Count of Parameters</param>
        /// <param name="errorInfo">[OUT] RFC ERROR INFO-STRUCTURE</param>
        /// <returns>A pointer to the RFC connection handle.</returns>
        /// </summary>
        public IntPtr InvokeOpenConnectionEx(ref NativeTypes.NativeConnectionParam[] parameters, UInt32 count, ref NativeTypes.NativeErrorInfo errorInfo)
        {
            // There is no U variant to choose. An unbound delegate fills errorInfo through
            // SetNullHandlerError and yields IntPtr.Zero, so callers can test errorInfo.Code as
            // they would after a real failure.
            if (openConnection == null)
            {
                SetNullHandlerError(ref errorInfo);
                return IntPtr.Zero;
            }
            // parameters is marshalled as a C array, and count tells the library how many entries
            // to read, so it must not exceed parameters.Length.
            return openConnection(parameters, count, ref errorInfo);
        }

        /// <summary>
        /// API call RfcCloseConnection.
        /// <param name="handle">The RFC connection handle</param>
        /// <param name="errorInfo">[OUT] RFC ERROR INFO-STRUCTURE containing the exception name and messages.</param>
        /// <returns>SAP Call Result.</returns>
        /// </summary>
        public SapResult InvokeCloseConnection(IntPtr handle, ref NativeTypes.NativeErrorInfo errorInfo)
        {
            SapResult result;

            // The null-delegate path returns RFC_UNKNOWN_ERROR and sets errorInfo.Code to that
            // same value, so both the result and errorInfo report the failure.
            if (closeConnection == null)
            {
                SetNullHandlerError(ref errorInfo);
                return SapResult.RFC_UNKNOWN_ERROR;
            }
            else
            {
                result = closeConnection(handle, ref errorInfo);
            }
            return result;
        }

        /// <summary>
        /// API call RfcGetConnectionAttributes.
        /// This function can be used to query the attributes of the current connection.
        /// <param name="handle">The RFC connection handle</param>
        /// <param name="attributes">[OUT] RFC Connection Attributes Structure.</param>
        /// <param name="errorInfo">[OUT] RFC ERROR INFO-STRUCTURE containing the exception name and messages.</param>
        /// <returns>SAP Call Result.</returns>
        /// </summary>
        public SapResult InvokeGetConnectionAttributes(IntPtr handle, ref NativeTypes.NativeAttributesEx attributes, ref NativeTypes.NativeErrorInfo errorInfo)
        {
            SapResult result;

            // Attributes come back through the ref NativeAttributesEx with no serialization step,
            // unlike the librfc32 InvokeGetAttributes.
            if (getConnectionAttributes == null)
            {
                SetNullHandlerError(ref errorInfo);
                return SapResult.RFC_UNKNOWN_ERROR;
            }
            else
            {
                result = getConnectionAttributes(handle, ref attributes, ref errorInfo);
            }
            return result;
        }

        /// <summary>
        /// API call RfcInvoke.
        /// Transfer control to the R/3 function module.
        /// <param name="handle">SAP RFC Connection handle.</param>
        /// <param name="function">SAP RFC function handle.</param>
        /// <param name="errorInfo">[OUT] The RFC ERROR INFO-STRUCTURE containing the exception name and messages. </param>
        /// <returns>SAP Call Result.</returns>
        /// </summary>
        public SapResult InvokeListenAndDispatch(IntPtr handle, IntPtr function, ref NativeTypes.NativeErrorInfo errorInfo)
        {
            SapResult result;

            // Uses the invoke field; neither the listenAndDispatch field nor any timeout is
            // involved, whatever the method name suggests.
            if (invoke == null)
            {
                SetNullHandlerError(ref errorInfo);
                return SapResult.RFC_UNKNOWN_ERROR;
            }
            else
            {
                result = invoke(handle, function, ref errorInfo);
            }
            return result;
        }

        /// <summary>
        /// API call RfcGetTransactionID.
        /// If this function is called in the context of a transactional remote function call,
        /// it returns the current transaction id.
        /// <param name="handle">SAP RFC Connection handle.</param>
        /// <param name="transactionId">[OUT] Retrieved value.</param>
        /// <param name="errorInfo">[OUT] RFC ERROR INFO-STRUCTURE containing the exception name and messages. </param>
        /// <returns>SAP Call Result.</returns>
        /// </summary>
        public SapResult InvokeGetTransactionId(IntPtr handle, char[] transactionId, ref NativeTypes.NativeErrorInfo errorInfo)
        {
            SapResult result;

            // transactionId is a caller-allocated char[] for the library to fill. No length is
            // passed, so the array must be large enough for the ID.
            if (getTransactionId == null)
            {
                SetNullHandlerError(ref errorInfo);
                return SapResult.RFC_UNKNOWN_ERROR;
            }
            else
            {
                result = getTransactionId(handle, transactionId, ref errorInfo);
            }
            return result;
        }

        /// <summary>
        /// API call RfcCreateTransaction.
        /// This function creates a client transaction.
        /// <param name="handle">SAP RFC Connection handle.</param>
        /// <param name="transactionId">TID allocated by client application.</param>
        /// <param name="queueName">Queue name.</param>
        /// <param name="errorInfo">[OUT] RFC ERROR INFO-STRUCTURE</param>
        /// <returns>A pointer to the transaction handle.</returns>
        /// </summary>
        public IntPtr InvokeCreateTransaction(IntPtr handle, char[] transactionId, ref string queueName, ref NativeTypes.NativeErrorInfo errorInfo)
        {
            // When unbound, returns IntPtr.Zero plus the null-handler error, so a zero handle with
            // errorInfo.Code RFC_UNKNOWN_ERROR and the message Null function handler means no
            // binding.
            if (createTransaction == null)
            {
                SetNullHandlerError(ref errorInfo);
                return IntPtr.Zero;
            }
            // queueName goes by ref, so the library may replace the caller's string.
            return createTransaction(handle, transactionId, ref queueName, ref errorInfo);
        }

        /// <summary>
        /// API call RfcInvokeInTransaction.
        /// Calls the given RFM inside the current RFC transaction.
        /// <param name="transaction">SAP RFC transaction handle.</param>
        /// <param name="function">SAP RFC function handle.</param>
        /// <param name="errorInfo">[OUT] RFC ERROR INFO-STRUCTURE</param>
        /// <returns>SAP Call Result.</returns>
        /// </summary>
        public SapResult InvokeInvokeInTransaction(IntPtr transaction, IntPtr function, ref NativeTypes.NativeErrorInfo errorInfo)
        {
            // A shorter form of the null-check pattern that returns directly, with the same
            // outcome.
            if (invokeInTransaction == null)
            {
                SetNullHandlerError(ref errorInfo);
                return SapResult.RFC_UNKNOWN_ERROR;
            }
            return invokeInTransaction(transaction, function, ref errorInfo);
        }

        /// <summary>
        /// API call RfcSubmitTransaction.
        /// When this function is called, the current transaction is submitted to
        /// the backend system for execution.
        /// <param name="transaction">SAP RFC transaction handle.</param>
        /// <param name="errorInfo">[OUT] RFC ERROR INFO-STRUCTURE</param>
        /// <returns>SAP Call Result.</returns>
        /// </summary>
        public SapResult InvokeSubmitTransaction(IntPtr transaction, ref NativeTypes.NativeErrorInfo errorInfo)
        {
            SapResult result;

            // When unbound, returns RFC_UNKNOWN_ERROR and nothing is submitted.
            if (submitTransaction == null)
            {
                SetNullHandlerError(ref errorInfo);
                return SapResult.RFC_UNKNOWN_ERROR;
            }
            else
            {
                result = submitTransaction(transaction, ref errorInfo);
            }
            return result;
        }

        /// <summary>
        /// API call RfcConfirmTransaction.
        /// <param name="transaction">SAP RFC transaction handle.</param>
        /// <param name="errorInfo">[OUT] RFC ERROR INFO-STRUCTURE</param>
        /// <returns>SAP Call Result.</returns>
        /// </summary>
        public SapResult InvokeConfirmTransaction(IntPtr transaction, ref NativeTypes.NativeErrorInfo errorInfo)
        {
            SapResult result;

            // Same null-handler fallback; the transaction handle is passed straight through.
            if (confirmTransaction == null)
            {
                SetNullHandlerError(ref errorInfo);
                return SapResult.RFC_UNKNOWN_ERROR;
            }
            else
            {
                result = confirmTransaction(transaction, ref errorInfo);
            }
            return result;
        }

        /// <summary>
        /// API call RfcDestroyTransaction.
        /// <param name="transaction">SAP RFC transaction handle.</param>
        /// <param name="errorInfo">[OUT] RFC ERROR INFO-STRUCTURE</param>
        /// <returns>SAP Call Result.</returns>
        /// </summary>
        public SapResult InvokeDestroyTransaction(IntPtr transaction, ref NativeTypes.NativeErrorInfo errorInfo)
        {
            SapResult result;

            // When unbound, no native destroy takes place, so the handle is not released, and
            // RFC_UNKNOWN_ERROR is reported.
            if (destroyTransaction == null)
            {
                SetNullHandlerError(ref errorInfo);
                return SapResult.RFC_UNKNOWN_ERROR;
            }
            else
            {
                result = destroyTransaction(transaction, ref errorInfo);
            }
            return result;
        }

        /// <summary>
        /// API call RfcCreateFunction.
        /// Creates an executable instance of the supplied remote function
        /// description.
        /// <param name="functionDesc">SAP RFC Function Description handle.</param>
        /// <param name="errorInfo">[OUT] RFC ERROR INFO-STRUCTURE</param>
        /// <returns>SAP Call Function Handle.</returns>
        /// </summary>
        public IntPtr InvokeCreateFunction(IntPtr functionDesc, ref NativeTypes.NativeErrorInfo errorInfo)
        {
            // Returns the new function handle, or IntPtr.Zero with errorInfo filled by
            // SetNullHandlerError when unbound.
            if (createFunction == null)
            {
                SetNullHandlerError(ref errorInfo);
                return IntPtr.Zero;
            }
            return createFunction(functionDesc, ref errorInfo);
        }

        /// <summary>
        /// API call RfcDestroyFunction.
        /// Cleans up a remote function call.
        /// <param name="function">SAP RFC Function handle.</param>
        /// <param name="errorInfo">[OUT] RFC ERROR INFO-STRUCTURE</param>
        /// <returns>SAP Call Result.</returns>
        /// </summary>
        public SapResult InvokeDestroyFunction(IntPtr function, ref NativeTypes.NativeErrorInfo errorInfo)
        {
            SapResult result;

            // When unbound, returns RFC_UNKNOWN_ERROR and function is not released natively.
            if (destroyFunction == null)
            {
                SetNullHandlerError(ref errorInfo);
                return SapResult.RFC_UNKNOWN_ERROR;
            }
            else
            {
                result = destroyFunction(function, ref errorInfo);
            }
            return result;
        }

        /// <summary>
        /// API call RfcCreateStructure.
        /// </summary>
        public IntPtr InvokeCreateStructure(IntPtr typeDesc, ref NativeTypes.NativeErrorInfo errorInfo)
        {

            // Creates a structure from a type description; returns IntPtr.Zero with the
            // null-handler error when unbound.
            if (createStructure == null)
            {
                SetNullHandlerError(ref errorInfo);
                return IntPtr.Zero;
            }
            return createStructure(typeDesc, ref errorInfo);
        }

        /// <summary>
        /// API call RfcCreateTable.
        /// <param name="typeDesc">Type description handle.</param>
        /// <param name="errorInfo">[OUT] RFC ERROR INFO-STRUCTURE</param>
        /// <returns>New table handle.</returns>
        /// </summary>
        public IntPtr InvokeCreateTable(IntPtr typeDesc, ref NativeTypes.NativeErrorInfo errorInfo)
        {
            // Table counterpart of InvokeCreateStructure, with the same fallback.
            if (createTable == null)
            {
                SetNullHandlerError(ref errorInfo);
                return IntPtr.Zero;
            }
            return createTable(typeDesc, ref errorInfo);
        }

        /// <summary>
        /// API call RfcGetCurrentRow.
        /// Get a handle for the current row of the given table.
        /// <param name="table">SAP RFC Table handle.</param>
        /// <param name="errorInfo">[OUT] RFC ERROR INFO-STRUCTURE</param>
        /// <returns>SAP Call result - pointer to Current Row.</returns>
        /// </summary>
        public IntPtr InvokeGetCurrentRow(IntPtr table, ref NativeTypes.NativeErrorInfo errorInfo)
        {
            // Returns the current-row handle of table, or IntPtr.Zero when unbound.
            if (getCurrentRow == null)
            {
                SetNullHandlerError(ref errorInfo);
                return IntPtr.Zero;
            }
            return getCurrentRow(table, ref errorInfo);
        }

        /// <summary>
        /// API call RfcAppendNewRow.
        /// Appends a new row to the given table.
        /// <param name="caller">Calling function name.</param>
        /// <param name="function">Retrieving function name.</param>
        /// <param name="table">SAP RFC Table handle.</param>
        /// <param name="errorInfo">[OUT] RFC ERROR INFO-STRUCTURE</param>
        /// <returns>SAP Call new Row handle.</returns>
        /// </summary>
        public IntPtr InvokeAppendNewRow(string caller, string function, IntPtr table, ref NativeTypes.NativeErrorInfo errorInfo)
        {
            IntPtr row, result;

            if (appendNewRow == null)
            {
                SetNullHandlerError(ref errorInfo);
                return IntPtr.Zero;
            }
            else
            {
                // row is whatever the library returns, and it is passed back even when errorInfo
                // reports an error.
                row = appendNewRow(table, ref errorInfo);
            }
            // Calls that return a handle have no SapResult, so success is judged by errorInfo.Code
            // alone. The traced value is the fixed text Append New Row, not row contents.
            if (logRawData && errorInfo.Code == SapResult.RFC_OK)
            {
                TraceRawData(caller, "RfcAppendNewRow", function, "", "Append New Row.");
            }
            result = row;
            return result;
        }

        /// <summary>
        /// API call RfcDeleteAllRows.
        /// Clears the given table.
        /// <param name="caller">Calling function name.</param>
        /// <param name="function">Retrieving function name.</param>
        /// <param name="table">SAP RFC Table handle.</param>
        /// <param name="errorInfo"> [OUT] RFC ERROR INFO-STRUCTURE</param>
        /// <returns>SAP Call Result.</returns>
        /// </summary>
        public SapResult InvokeDeleteAllRows(string caller, string function, IntPtr table, ref NativeTypes.NativeErrorInfo errorInfo)
        {
            SapResult callResult, result;

            if (deleteAllRows == null)
            {
                SetNullHandlerError(ref errorInfo);
                return SapResult.RFC_UNKNOWN_ERROR;
            }
            else
            {
                callResult = deleteAllRows(table, ref errorInfo);
            }
            // Traces only when both the return value and errorInfo.Code are RFC_OK, so failed
            // calls leave no raw-data line.
            if (logRawData && callResult == SapResult.RFC_OK && errorInfo.Code == SapResult.RFC_OK)
            {
                TraceRawData(caller, "RfcDeleteAllRows", function, "", "Delete all Rows.");
            }
            result = callResult;
            return result;
        }

        /// <summary>
        /// API call RfcMoveToFirstRow.
        /// Moves to the first row of the specified table.
        /// <param name="caller">Calling function name.</param>
        /// <param name="function">Retrieving function name.</param>
        /// <param name="table">SAP RFC Table handle.</param>
        /// <param name="errorInfo"> [OUT] RFC ERROR INFO-STRUCTURE</param>
        /// <returns>SAP Call Result.</returns>
        /// </summary>
        public SapResult InvokeMoveToFirstRow(string caller, string function, IntPtr table, ref NativeTypes.NativeErrorInfo errorInfo)
        {
            SapResult callResult, result;

            if (moveToFirstRow == null)
            {
                SetNullHandlerError(ref errorInfo);
                return SapResult.RFC_UNKNOWN_ERROR;
            }
            else
            {
                callResult = moveToFirstRow(table, ref errorInfo);
            }
            if (logRawData && callResult == SapResult.RFC_OK && errorInfo.Code == SapResult.RFC_OK)
            {
                TraceRawData(caller, "RfcMoveToFirstRow", function, "", "Move to First Row.");
            }
            result = callResult;
            return result;
        }

        /// <summary>
        /// API call RfcMoveToNextRow.
        /// Moves to the next row of the specified table.
        /// <param name="table">SAP RFC Table handle.</param>
        /// <param name="errorInfo">[OUT] RFC ERROR INFO-STRUCTURE</param>
        /// <returns>SAP Call Result.</returns>
        /// </summary>
        public SapResult InvokeMoveToNextRow(IntPtr table, ref NativeTypes.NativeErrorInfo errorInfo)
        {
            // Unlike InvokeMoveToFirstRow, it takes no caller or function and writes no trace; the
            // library's result is returned as is.
            if (moveToNextRow == null)
            {
                SetNullHandlerError(ref errorInfo);
                return SapResult.RFC_UNKNOWN_ERROR;
            }
            return moveToNextRow(table, ref errorInfo);
        }

        /// <summary>
        /// API call RfcGetRowCount.
        /// Gets a number of rows of specified table.
        /// <param name="caller">Calling function name.</param>
        /// <param name="function">Retrieving function name.</param>
        /// <param name="table">SAP RFC Table handle.</param>
        /// <param name="rowCount"> [OUT] Retrieved value.</param>
        /// <param name="errorInfo"> [OUT] RFC ERROR INFO-STRUCTURE</param>
        /// <returns>SAP Call Result.</returns>
        /// </summary>
        public SapResult GetRowCount(string caller, string function, IntPtr table, ref UInt32 rowCount, ref NativeTypes.NativeErrorInfo errorInfo)
        {
            SapResult callResult, result;

            if (getRowCount == null)
            {
                SetNullHandlerError(ref errorInfo);
                return SapResult.RFC_UNKNOWN_ERROR;
            }
            else
            {
                callResult = getRowCount(table, ref rowCount, ref errorInfo);
            }
            if (logRawData && callResult == SapResult.RFC_OK && errorInfo.Code == SapResult.RFC_OK)
            {
                // function is passed both as the function and as the name column, and the value
                // column holds the row count in decimal.
                TraceRawData(caller, "RfcGetRowCount", function, function, rowCount.ToString());
            }
            result = callResult;
            return result;
        }

        /// <summary>
        /// API call RfcGetString.
        /// Gets the contents of a field as String.
        /// <param name="caller">Calling function name.</param>
        /// <param name="function">Retrieving function name.</param>
        /// <param name="handle">SAP RFC data container handle.</param>
        /// <param name="name">Field name.</param>
        /// <param name="value">[OUT] Retrieved value.</param>
        /// <param name="length">Field value length.</param>
        /// <param name="usedLength">[OUT] Returned length of field.</param>
        /// <param name="errorInfo">[OUT] RFC ERROR INFO-STRUCTURE</param>
        /// <returns>SAP Call Result.</returns>
        /// </summary>
        public SapResult InvokeGetString(string caller, string function, IntPtr handle, string name, string value,
            UInt32 length, ref UInt32 usedLength, ref NativeTypes.NativeErrorInfo errorInfo)
        {
            SapResult callResult, result;

            if (getString == null)
            {
                SetNullHandlerError(ref errorInfo);
                return SapResult.RFC_UNKNOWN_ERROR;
            }
            else
            {
                callResult = getString(handle, name, value, length, ref usedLength, ref errorInfo);
            }
            if (logRawData && callResult == SapResult.RFC_OK && errorInfo.Code == SapResult.RFC_OK)
            {
                // The buffer text is cut to usedLength characters; Substring throws
                // ArgumentOutOfRangeException if usedLength exceeds value.Length.
                TraceRawData(caller, "RfcGetString", function, name, value.Substring(0, (Int32)usedLength));
            }
            result = callResult;
            return result;
        }

        /// <summary>
        /// API call RfcGetXString.
        /// Gets the contents of an XSTRING field as bytes.
        /// <param name="caller">Calling function name.</param>
        /// <param name="function">Retrieving function name.</param>
        /// <param name="handle">SAP RFC data container handle.</param>
        /// <param name="name">The field name.</param>
        /// <param name="value">[OUT] Retrieved value.</param>
        /// <param name="length">Field Value length.</param>
        /// <param name="usedLength">[OUT] Used length of field.</param>
        /// <param name="errorInfo">[OUT] RFC ERROR INFO-STRUCTURE</param>
        /// <returns>SAP Call Result.</returns>
        /// </summary>
        public SapResult GetXString(string caller, string function, IntPtr handle, string name, byte[] value,
            UInt32 length, ref UInt32 usedLength, ref NativeTypes.NativeErrorInfo errorInfo)
        {
            SapResult callResult;
            TextBuffer3 buffer;
            int index;
            SapResult result;

            if (getXString == null)
            {
                SetNullHandlerError(ref errorInfo);
                return SapResult.RFC_UNKNOWN_ERROR;
            }
            else
            {
                callResult = getXString(handle, name, value, length, ref usedLength, ref errorInfo);
            }
            // Unless logging is on and both results are RFC_OK, the call result is returned before
            // any hex text is built.
            if (!(logRawData && callResult == SapResult.RFC_OK && errorInfo.Code == SapResult.RFC_OK))
            {
                return callResult;
            }
            buffer = new TextBuffer3();
            // Only the first usedLength bytes are traced, each as AppendHex output followed by a
            // space, so a usedLength of 3 gives three hex items.
            for (index = 0; index < usedLength; index++)
            {
                buffer.AppendHex(value[index]);
                buffer.AppendChar(' ');
            }
            TraceRawData(caller, "RfcGetXString", function, name, buffer.GetText());
            result = callResult;
            return result;
        }

        /// <summary>
        /// API call RfcGetInt.
        /// Gets the Integer value of a integer variable.
        /// <param name="caller">Calling function name.</param>
        /// <param name="function">Retrieving function name.</param>
        /// <param name="handle">SAP RFC data container handle.</param>
        /// <param name="name">The field name.</param>
        /// <param name="value">[OUT] Retrieving value.</param>
        /// <param name="errorInfo">[OUT] RFC ERROR INFO-STRUCTURE</param>
        /// <returns>SAP Call Result.</returns>
        /// </summary>
        public SapResult GetInt(string caller, string function, IntPtr handle, string name, ref Int32 value, ref
            NativeTypes.NativeErrorInfo errorInfo)
        {
            SapResult callResult, result;

            if (getInt == null)
            {
                SetNullHandlerError(ref errorInfo);
                return SapResult.RFC_UNKNOWN_ERROR;
            }
            else
            {
                callResult = getInt(handle, name, ref value, ref errorInfo);
            }
            // The integer is traced in decimal through ToString, after both results are RFC_OK.
            if (logRawData && callResult == SapResult.RFC_OK && errorInfo.Code == SapResult.RFC_OK)
            {
                TraceRawData(caller, "RfcGetInt", function, name, value.ToString());
            }
            result = callResult;
            return result;
        }

        /// <summary>
        /// API call RfcGetInt1.
        /// Gets the Byte value of a integer variable.
        /// <param name="caller">Calling function name.</param>
        /// <param name="function">Retrieving function name.</param>
        /// <param name="handle">SAP RFC data container handle.</param>
        /// <param name="name">The field name.</param>
        /// <param name="value">[OUT] Retrieving value.</param>
        /// <param name="errorInfo">[OUT] RFC ERROR INFO-STRUCTURE</param>
        /// <returns>SAP Call Result.</returns>
        /// </summary>
        public SapResult GetInt1(string caller, string function, IntPtr handle, string name, ref byte value,
            ref NativeTypes.NativeErrorInfo errorInfo)
        {
            SapResult callResult, result;

            if (getInt1 == null)
            {
                SetNullHandlerError(ref errorInfo);
                return SapResult.RFC_UNKNOWN_ERROR;
            }
            else
            {
                callResult = getInt1(handle, name, ref value, ref errorInfo);
            }
            if (logRawData && callResult == SapResult.RFC_OK && errorInfo.Code == SapResult.RFC_OK)
            {
                TraceRawData(caller, "RfcGetInt1", function, name, value.ToString());
            }
            result = callResult;
            return result;
        }

        /// <summary>
        /// API call RfcGetInt2.
        /// Gets the Short value of integer 2 variable.
        /// <param name="caller">Calling function name.</param>
        /// <param name="function">Retrieving function name.</param>
        /// <param name="handle">SAP RFC data container handle.</param>
        /// <param name="name">The field name.</param>
        /// <param name="value">[OUT] Retrieving value.</param>
        /// <param name="errorInfo">[OUT] RFC ERROR INFO-STRUCTURE</param>
        /// <returns>SAP Call Result.</returns>
        /// </summary>
        public SapResult GetInt2(string caller, string function, IntPtr handle, string name, ref Int16 value,
            ref NativeTypes.NativeErrorInfo errorInfo)
        {
            SapResult callResult, result;

            if (getInt2 == null)
            {
                SetNullHandlerError(ref errorInfo);
                return SapResult.RFC_UNKNOWN_ERROR;
            }
            else
            {
                callResult = getInt2(handle, name, ref value, ref errorInfo);
            }
            if (logRawData && callResult == SapResult.RFC_OK && errorInfo.Code == SapResult.RFC_OK)
            {
                TraceRawData(caller, "RfcGetInt2", function, name, value.ToString());
            }
            result = callResult;
            return result;
        }

        /// <summary>
        /// API call RfcGetFloat.
        /// Gets the Double value of float variable.
        /// <param name="caller">Calling function name.</param>
        /// <param name="function">Retrieving function name.</param>
        /// <param name="handle">SAP RFC data container handle.</param>
        /// <param name="name">The field name.</param>
        /// <param name="value">[OUT] Retrieving value.</param>
        /// <param name="errorInfo">[OUT] RFC ERROR INFO-STRUCTURE</param>
        /// <returns>SAP Call Result.</returns>
        /// </summary>
        public SapResult GetFloat(string caller, string function, IntPtr handle, string name, ref Double value,
            ref NativeTypes.NativeErrorInfo errorInfo)
        {
            SapResult callResult, result;

            if (getFloat == null)
            {
                SetNullHandlerError(ref errorInfo);
                return SapResult.RFC_UNKNOWN_ERROR;
            }
            else
            {
                callResult = getFloat(handle, name, ref value, ref errorInfo);
            }
            if (logRawData && callResult == SapResult.RFC_OK && errorInfo.Code == SapResult.RFC_OK)
            {
                // double.ToString uses the current culture, so the traced decimal separator can
                // differ between machines, as in 1.5 versus 1,5.
                TraceRawData(caller, "RfcGetFloat", function, name, value.ToString());
            }
            result = callResult;
            return result;
        }

        /// <summary>
        /// API call RfcGetDecF16.
        /// Converts the value of a DecF16 variable to a byte buffer.
        /// <param name="caller">Calling function name.</param>
        /// <param name="function">Retrieving function name.</param>
        /// <param name="handle">SAP RFC data container handle.</param>
        /// <param name="name">Field name.</param>
        /// <param name="value">[OUT] Converted value.</param>
        /// <param name="errorInfo">[OUT] RFC ERROR INFO-STRUCTURE</param>
        /// <returns>SAP Call Result.</returns>
        /// </summary>
        public SapResult GetDecF16(string caller, string function, IntPtr handle, string name, byte[] value,
            ref NativeTypes.NativeErrorInfo errorInfo)
        {
            SapResult callResult;
            TextBuffer3 buffer;
            int index;
            SapResult result;

            if (getDecF16 == null)
            {
                SetNullHandlerError(ref errorInfo);
                return SapResult.RFC_UNKNOWN_ERROR;
            }
            else
            {
                callResult = getDecF16(handle, name, value, ref errorInfo);
            }
            if (!(logRawData && callResult == SapResult.RFC_OK && errorInfo.Code == SapResult.RFC_OK))
            {
                return callResult;
            }
            buffer = new TextBuffer3();
            // Unlike GetXString, this traces the whole value array, however many bytes the library
            // wrote.
            for (index = 0; index < value.Length; index++)
            {
                buffer.AppendHex(value[index]);
                buffer.AppendChar(' ');
            }
            TraceRawData(caller, "RfcGetDecF16", function, name, buffer.GetText());
            result = callResult;
            return result;
        }

        /// <summary>
        /// API call RfcGetDecF34.
        /// Converts the value of a DecF34 variable to a byte buffer.
        /// <param name="caller">Calling function name.</param>
        /// <param name="function">Retrieving function name.</param>
        /// <param name="handle">SAP RFC data container handle.</param>
        /// <param name="name">Field name.</param>
        /// <param name="value">[OUT] Converted value.</param>
        /// <param name="errorInfo">[OUT] RFC ERROR INFO-STRUCTURE</param>
        /// <returns>SAP Call Result.</returns>
        /// </summary>
        public SapResult GetDecF34(string caller, string function, IntPtr handle, string name, byte[] value,
            ref NativeTypes.NativeErrorInfo errorInfo)
        {
            SapResult callResult;
            TextBuffer3 buffer;
            int index;
            SapResult result;

            if (getDecF34 == null)
            {
                SetNullHandlerError(ref errorInfo);
                return SapResult.RFC_UNKNOWN_ERROR;
            }
            else
            {
                callResult = getDecF34(handle, name, value, ref errorInfo);
            }
            if (!(logRawData && callResult == SapResult.RFC_OK && errorInfo.Code == SapResult.RFC_OK))
            {
                return callResult;
            }
            buffer = new TextBuffer3();
            // Same full-array hex trace as GetDecF16, here for the DecF34 buffer.
            for (index = 0; index < value.Length; index++)
            {
                buffer.AppendHex(value[index]);
                buffer.AppendChar(' ');
            }
            TraceRawData(caller, "RfcGetDecF34", function, name, buffer.GetText());
            result = callResult;
            return result;
        }

        /// <summary>
        /// API call RfcGetStructure.
        /// Gets the handle of a structure field.
        /// <param name="caller">Calling function name.</param>
        /// <param name="function">Retrieving function name.</param>
        /// <param name="structureName">Structure name.</param>
        /// <param name="handle">SAP RFC data container handle.</param>
        /// <param name="name"> The field name.</param>
        /// <param name="structure">[OUT] Retrieving value.</param>
        /// <param name="errorInfo">[OUT] RFC ERROR INFO-STRUCTURE</param>
        /// <returns>SAP Call Result.</returns>
        /// </summary>
        public SapResult GetStructure(string caller, string function, string structureName, IntPtr handle, string name, ref
            IntPtr structure, ref NativeTypes.NativeErrorInfo errorInfo)
        {
            SapResult callResult, result;

            if (getStructure == null)
            {
                SetNullHandlerError(ref errorInfo);
                return SapResult.RFC_UNKNOWN_ERROR;
            }
            else
            {
                callResult = getStructure(handle, name, ref structure, ref errorInfo);
            }
            if (logRawData && callResult == SapResult.RFC_OK && errorInfo.Code == SapResult.RFC_OK)
            {
                // The trace records structureName as supplied by the caller, not anything read
                // from the returned structure handle.
                TraceRawData(caller, "RfcGetStructure", function, name, "structureName: " + structureName);
            }
            result = callResult;
            return result;
        }

        /// <summary>
        /// API call RfcGetTable.
        /// Gets the handle of a table field.
        /// <param name="caller">Calling function name.</param>
        /// <param name="function">Retrieving function name.</param>
        /// <param name="tableName">Table name.</param>
        /// <param name="handle">SAP RFC data container handle.</param>
        /// <param name="name">The field name.</param>
        /// <param name="table">[OUT] Retrieving value.</param>
        /// <param name="errorInfo">[OUT] RFC ERROR INFO-STRUCTURE</param>
        /// <returns>SAP Call Result.</returns>
        /// </summary>
        public SapResult GetTableParameter(string caller, string function, string tableName, IntPtr handle, string name, ref
            IntPtr table, ref NativeTypes.NativeErrorInfo errorInfo)
        {
            SapResult callResult, result;

            if (getTable == null)
            {
                SetNullHandlerError(ref errorInfo);
                return SapResult.RFC_UNKNOWN_ERROR;
            }
            else
            {
                callResult = getTable(handle, name, ref table, ref errorInfo);
            }
            if (logRawData && callResult == SapResult.RFC_OK && errorInfo.Code == SapResult.RFC_OK)
            {
                // As in GetStructure, the traced value is the caller's tableName.
                TraceRawData(caller, "RfcGetTable", function, name, "tableName: " + tableName);
            }
            result = callResult;
            return result;
        }

        /// <summary>
        /// API call RfcSetChars.
        /// Passes a set of N characters as an input to a function module.
        /// <param name="caller">Calling function name.</param>
        /// <param name="function">Retrieving function name.</param>
        /// <param name="handle">SAP RFC data container handle.</param>
        /// <param name="name">Field name.</param>
        /// <param name="value">Field value.</param>
        /// <param name="length">Value length.</param>
        /// <param name="errorInfo">[OUT] RFC ERROR INFO-STRUCTURE</param>
        /// <returns>SAP Call Result.</returns>
        /// </summary>
        public SapResult SetChars(string caller, string function, IntPtr handle, string name, char[] value,
            UInt32 length, ref NativeTypes.NativeErrorInfo errorInfo)
        {
            SapResult result;

            if (setChars == null)
            {
                SetNullHandlerError(ref errorInfo);
                return SapResult.RFC_UNKNOWN_ERROR;
            }
            // Setters trace before the call, so the line is written even if the library then
            // rejects the value.
            if (logRawData)
            {
                // new String(value) covers the whole array, not only the first length characters.
                TraceRawData(caller, "RfcSetChars", function, name, new String(value));
            }
            // length is passed separately from the array, so it is length that decides how many
            // characters the library takes.
            result = setChars(handle, name, value, length, ref errorInfo);
            return result;
        }


        /// <summary>
        /// API call RfcSetBytes.
        /// Passes a set of N bytes as an input to a function module.
        /// <param name="caller">Calling function name.</param>
        /// <param name="function">Retrieving function name.</param>
        /// <param name="handle">SAP RFC data container handle.</param>
        /// <param name="name">Field name.</param>
        /// <param name="value">Value collection.</param>
        /// <param name="length">Value length.</param>
        /// <param name="errorInfo">[OUT] RFC ERROR INFO-STRUCTURE</param>
        /// <returns>SAP Call Result.</returns>
        /// </summary>
        public SapResult SetBytes(string caller, string function, IntPtr handle, string name, byte[] value,
            UInt32 length, ref NativeTypes.NativeErrorInfo errorInfo)
        {
            TextBuffer3 buffer;
            int index;
            SapResult result;

            if (setBytes == null)
            {
                SetNullHandlerError(ref errorInfo);
                return SapResult.RFC_UNKNOWN_ERROR;
            }
            if (logRawData)
            {
                buffer = new TextBuffer3();
                // The trace covers all of value, not only the first length bytes passed to the
                // library.
                for (index = 0; index < value.Length; index++)
                {
                    buffer.AppendHex(value[index]);
                    buffer.AppendChar(' ');
                }
                TraceRawData(caller, "RfcSetBytes", function, name, buffer.GetText());
            }
            result = setBytes(handle, name, value, length, ref errorInfo);
            return result;
        }


        /// <summary>
        /// API call RfcSetInt.
        /// Assigns an integer value to a field.
        /// <param name="caller">Calling function name.</param>
        /// <param name="function">Retrieving function name.</param>
        /// <param name="handle">SAP RFC data container handle.</param>
        /// <param name="name">Field name.</param>
        /// <param name="value">The field value.</param>
        /// <param name="errorInfo">[OUT] RFC ERROR INFO-STRUCTURE</param>
        /// <returns>SAP Call Result.</returns>
        /// </summary>
        public SapResult SetInt(string caller, string function, IntPtr handle, string name, Int32 value,
            ref NativeTypes.NativeErrorInfo errorInfo)
        {
            SapResult result;

            if (setInt == null)
            {
                SetNullHandlerError(ref errorInfo);
                return SapResult.RFC_UNKNOWN_ERROR;
            }
            if (logRawData)
            {
                TraceRawData(caller, "RfcSetInt", function, name, value.ToString());
            }
            result = setInt(handle, name, value, ref errorInfo);
            return result;
        }

        /// <summary>
        /// API call RfcSetInt1.
        /// Assigns a byte value to an integer variable.
        /// <param name="caller">Calling function name.</param>
        /// <param name="function">Retrieving function name.</param>
        /// <param name="handle">SAP RFC data container handle.</param>
        /// <param name="name">Field name.</param>
        /// <param name="value">The field value.</param>
        /// <param name="errorInfo">[OUT] RFC ERROR INFO-STRUCTURE</param>
        /// <returns>SAP Call Result.</returns>
        /// </summary>
        public SapResult SetInt1(string caller, string function, IntPtr handle, string name, byte value, ref
            NativeTypes.NativeErrorInfo errorInfo)
        {
            SapResult result;

            if (setInt1 == null)
            {
                SetNullHandlerError(ref errorInfo);
                return SapResult.RFC_UNKNOWN_ERROR;
            }
            if (logRawData)
            {
                TraceRawData(caller, "RfcSetInt1", function, name, value.ToString());
            }
            result = setInt1(handle, name, value, ref errorInfo);
            return result;
        }

        /// <summary>
        /// API call RfcSetInt2.
        /// Assigns a short value to an integer variable.
        /// <param name="caller">Calling function name.</param>
        /// <param name="function">Retrieving function name.</param>
        /// <param name="handle">SAP RFC data container handle.</param>
        /// <param name="name">Field name.</param>
        /// <param name="value">The field value.</param>
        /// <param name="errorInfo">[OUT] RFC ERROR INFO-STRUCTURE</param>
        /// <returns>SAP Call Result.</returns>
        /// </summary>
        public SapResult SetInt2(string caller, string function, IntPtr handle, string name, Int16 value,
            ref NativeTypes.NativeErrorInfo errorInfo)
        {
            SapResult result;

            if (setInt2 == null)
            {
                SetNullHandlerError(ref errorInfo);
                return SapResult.RFC_UNKNOWN_ERROR;
            }
            if (logRawData)
            {
                TraceRawData(caller, "RfcSetInt2", function, name, value.ToString());
            }
            result = setInt2(handle, name, value, ref errorInfo);
            return result;
        }

        /// <summary>
        /// API call RfcSetFloat.
        /// Assigns a floating point value to a floating-point variable.
        /// <param name="caller">Calling function name.</param>
        /// <param name="function">Retrieving function name.</param>
        /// <param name="handle">SAP RFC data container handle.</param>
        /// <param name="name">Field name.</param>
        /// <param name="value">The field value.</param>
        /// <param name="errorInfo">[OUT] RFC ERROR INFO-STRUCTURE</param>
        /// <returns>SAP Call Result.</returns>
        /// </summary>
        public SapResult SetFloat(string caller, string function, IntPtr handle, string name, Double value,
            ref NativeTypes.NativeErrorInfo errorInfo)
        {
            SapResult result;

            if (setFloat == null)
            {
                SetNullHandlerError(ref errorInfo);
                return SapResult.RFC_UNKNOWN_ERROR;
            }
            if (logRawData)
            {
                TraceRawData(caller, "RfcSetFloat", function, name, value.ToString());
            }
            result = setFloat(handle, name, value, ref errorInfo);
            return result;
        }

        /// <summary>
        /// API call RfcSetDecF16.
        /// Assigns the value of a DecF16 variable.
        /// <param name="caller">Calling function name.</param>
        /// <param name="function">Retrieving function name.</param>
        /// <param name="handle">SAP RFC data container handle.</param>
        /// <param name="name">Field name.</param>
        /// <param name="value">The field value.</param>
        /// <param name="errorInfo">[OUT] RFC ERROR INFO-STRUCTURE</param>
        /// <returns>SAP Call Result.</returns>
        /// </summary>
        public SapResult SetDecF16(string caller, string function, IntPtr handle, string name, byte[] value,
            ref NativeTypes.NativeErrorInfo errorInfo)
        {
            TextBuffer3 buffer;
            int index;
            SapResult result;

            if (setDecF16 == null)
            {
                SetNullHandlerError(ref errorInfo);
                return SapResult.RFC_UNKNOWN_ERROR;
            }
            // An empty array is replaced by an 8-byte zero-filled array before the trace and the
            // call, so the library always receives some bytes. A non-empty array is passed as
            // given, whatever its length.
            if (value.Length == 0)
            {
                value = new byte[8];
            }
            if (logRawData)
            {
                buffer = new TextBuffer3();
                for (index = 0; index < value.Length; index++)
                {
                    buffer.AppendHex(value[index]);
                    buffer.AppendChar(' ');
                }
                TraceRawData(caller, "RfcSetDecF16", function, name, buffer.GetText());
            }
            result = setDecF16(handle, name, value, ref errorInfo);
            return result;
        }

        /// <summary>
        /// API call RfcSetDecF34.
        /// Assigns the value of a DecF34 variable.
        /// <param name="caller">Calling function name.</param>
        /// <param name="function">Retrieving function name.</param>
        /// <param name="handle">SAP RFC data container handle.</param>
        /// <param name="name">Field name.</param>
        /// <param name="value">The field value.</param>
        /// <param name="errorInfo">[OUT] RFC ERROR INFO-STRUCTURE</param>
        /// <returns>SAP Call Result.</returns>
        /// </summary>
        public SapResult SetDecF34(string caller, string function, IntPtr handle, string name, byte[] value,
            ref NativeTypes.NativeErrorInfo errorInfo)
        {
            TextBuffer3 buffer;
            int index;
            SapResult result;

            if (setDecF34 == null)
            {
                SetNullHandlerError(ref errorInfo);
                return SapResult.RFC_UNKNOWN_ERROR;
            }
            // Same substitution as SetDecF16, but with a 16-byte zero-filled array.
            if (value.Length == 0)
            {
                value = new byte[16];
            }
            if (logRawData)
            {
                buffer = new TextBuffer3();
                for (index = 0; index < value.Length; index++)
                {
                    buffer.AppendHex(value[index]);
                    buffer.AppendChar(' ');
                }
                TraceRawData(caller, "RfcSetDecF34", function, name, buffer.GetText());
            }
            result = setDecF34(handle, name, value, ref errorInfo);
            return result;
        }

        /// <summary>
        /// API call RfcSetStructure.
        /// Sets structure constructed in function arguments.
        /// <param name="caller">Calling function name.</param>
        /// <param name="function">Retrieving function name.</param>
        /// <param name="structureName">Structure name.</param>
        /// <param name="handle">SAP RFC data container handle.</param>
        /// <param name="name">Field name.</param>
        /// <param name="structure">SAP RFC structure handle.</param>
        /// <param name="errorInfo">[OUT] RFC ERROR INFO-STRUCTURE</param>
        /// <returns>SAP Call Result.</returns>
        /// </summary>
        public SapResult SetStructure(string caller, string function, string structureName, IntPtr handle, string name, IntPtr
            structure, ref NativeTypes.NativeErrorInfo errorInfo)
        {
            SapResult result;

            if (setStructure == null)
            {
                SetNullHandlerError(ref errorInfo);
                return SapResult.RFC_UNKNOWN_ERROR;
            }
            if (logRawData)
            {
                // Only the caller's structureName is traced; the structure handle itself is not
                // described.
                TraceRawData(caller, "RfcSetStructure", function, name, "structureName: " + structureName);
            }
            result = setStructure(handle, name, structure, ref errorInfo);
            return result;
        }

        /// <summary>
        /// API call RfcSetTable.
        /// Sets table constructed in function arguments.
        /// <param name="caller">Calling function name.</param>
        /// <param name="function">Retrieving function name.</param>
        /// <param name="tableName">Table name.</param>
        /// <param name="handle">SAP RFC data container handle.</param>
        /// <param name="name">Field name.</param>
        /// <param name="table">SAP RFC Table handle.</param>
        /// <param name="errorInfo">[OUT] RFC ERROR INFO-STRUCTURE</param>
        /// <returns>SAP Call Result.</returns>
        /// </summary>
        public SapResult SetTable(string caller, string function, string tableName, IntPtr handle, string name, IntPtr
            table, ref NativeTypes.NativeErrorInfo errorInfo)
        {
            SapResult result;

            if (setTable == null)
            {
                SetNullHandlerError(ref errorInfo);
                return SapResult.RFC_UNKNOWN_ERROR;
            }
            if (logRawData)
            {
                TraceRawData(caller, "RfcSetTable", function, name, "tableName: " + tableName);
            }
            result = setTable(handle, name, table, ref errorInfo);
            return result;
        }

        /// <summary>
        /// API call RfcGetFunctionDesc.
        /// Returns a function description handle for a function module.
        /// <param name="handle">The connection handle.</param>
        /// <param name="functionName">The function module name to be queried.</param>
        /// <param name="errorInfo">[OUT] RFC ERROR INFO-STRUCTURE.</param>
        /// <returns>Function description handle.</returns>
        /// </summary>
        public IntPtr InvokeGetFunctionDesc(IntPtr handle, string functionName, ref NativeTypes.NativeErrorInfo errorInfo)
        {
            IntPtr result;

            // Returns IntPtr.Zero with the null-handler error when unbound. This wrapper writes no
            // trace.
            if (getFunctionDesc == null)
            {
                SetNullHandlerError(ref errorInfo);
                return IntPtr.Zero;
            }
            else
            {
                result = getFunctionDesc(handle, functionName, ref errorInfo);
            }
            return result;
        }

        /// <summary>
        /// API call RfcGetFieldCount.
        /// Gets the number of fields of a type description.
        /// <param name="typeDesc">The type description handle.</param>
        /// <param name="count">[OUT] Count of fields.</param>
        /// <param name="errorInfo">[OUT] RFC ERROR INFO-STRUCTURE</param>
        /// <returns>SAP Call Result.</returns>
        /// </summary>
        public SapResult InvokeGetFieldCount(IntPtr typeDesc, ref UInt32 count, ref NativeTypes.NativeErrorInfo errorInfo)
        {
            SapResult result;

            // The field count comes back in count; when the delegate is unbound, count keeps its
            // incoming value.
            if (getFieldCount == null)
            {
                SetNullHandlerError(ref errorInfo);
                return SapResult.RFC_UNKNOWN_ERROR;
            }
            result = getFieldCount(typeDesc, ref count, ref errorInfo);
            return result;
        }

        /// <summary>
        /// API call RfcGetFieldDescByIndex.
        /// Returns a field description by index.
        /// <param name="typeDesc">The type description handle.</param>
        /// <param name="index">Field index.</param>
        /// <param name="fieldInfo">[OUT] Retrieved field description.</param>
        /// <param name="errorInfo">[OUT] RFC ERROR INFO-STRUCTURE</param>
        /// <returns>SAP Call Result.</returns>
        /// </summary>
        public SapResult InvokeGetFieldDescByIndex(IntPtr typeDesc, UInt32 index, ref NativeTypes.NativeFieldInfo fieldInfo, ref NativeTypes.NativeErrorInfo errorInfo)
        {
            SapResult result;

            // index is passed unchanged, and fieldInfo is filled by the library only when the
            // delegate is bound.
            if (getFieldDescByIndex == null)
            {
                SetNullHandlerError(ref errorInfo);
                return SapResult.RFC_UNKNOWN_ERROR;
            }
            else
            {
                result = getFieldDescByIndex(typeDesc, index, ref fieldInfo, ref errorInfo);
            }
            return result;
        }

        /// <summary>
        /// API call RfcGetTypeDesc.
        /// Returns a structure type handle.
        /// <param name="caller">Calling function name.</param>
        /// <param name="handle">The connection handle.</param>
        /// <param name="typeName">The structure name.</param>
        /// <param name="errorInfo">[OUT] RFC ERROR INFO-STRUCTURE</param>
        /// <returns>Returned structure type handle.</returns>
        /// </summary>
        public IntPtr InvokeGetTypeDesc(string caller, IntPtr handle, string typeName, ref NativeTypes.NativeErrorInfo errorInfo)
        {
            IntPtr typeDesc, result;

            if (getTypeDesc == null)
            {
                SetNullHandlerError(ref errorInfo);
                return IntPtr.Zero;
            }
            else
            {
                typeDesc = getTypeDesc(handle, typeName, ref errorInfo);
            }
            // The trace leaves the function and name columns empty and records the looked-up
            // typeName.
            if (logRawData && errorInfo.Code == SapResult.RFC_OK)
            {
                TraceRawData(caller, "RfcGetTypeDesc", "", "", "typeName: " + typeName);
            }
            result = typeDesc;
            return result;
        }

        /// <summary>
        /// API call RfcDescribeType.
        /// Returns the type description handle of a structure or table.
        /// <param name="caller">Calling function name.</param>
        /// <param name="function">Retrieving function name.</param>
        /// <param name="handle">Structure or table handle.</param>
        /// <param name="errorInfo">[OUT] The RFC ERROR INFO-STRUCTURE.</param>
        /// <returns>A structure type handle.</returns>
        /// </summary>
        public IntPtr InvokeDescribeType(string caller, string function, IntPtr handle, ref NativeTypes.NativeErrorInfo errorInfo)
        {
            IntPtr typeDesc, result;

            if (describeType == null)
            {
                SetNullHandlerError(ref errorInfo);
                return IntPtr.Zero;
            }
            else
            {
                typeDesc = describeType(handle, ref errorInfo);
            }
            // Traces the fixed text Describe Type when errorInfo.Code is RFC_OK; the returned
            // handle is not inspected.
            if (logRawData && errorInfo.Code == SapResult.RFC_OK)
            {
                TraceRawData(caller, "RfcDescribeType", function, "", "Describe Type.");
            }
            result = typeDesc;
            return result;
        }

        /// <summary>
        /// API call RfcGetTypeLength.
        /// Length of given type handle.
        /// <param name="caller">Calling function name.</param>
        /// <param name="function">Retrieving function name.</param>
        /// <param name="typeDesc">The structure type handle.</param>
        /// <param name="nucLength">[OUT] Non-Unicode length.</param>
        /// <param name="ucLength">[OUT] Unicode length.</param>
        /// <param name="errorInfo">[OUT] RFC ERROR INFO-STRUCTURE</param>
        /// <returns>SAP Call Result.</returns>
        /// </summary>
        public SapResult GetTypeLength(string caller, string function, IntPtr typeDesc, ref UInt32 nucLength, ref UInt32 ucLength,
            ref NativeTypes.NativeErrorInfo errorInfo)
        {
            SapResult callResult, result;

            if (getTypeLength == null)
            {
                SetNullHandlerError(ref errorInfo);
                return SapResult.RFC_UNKNOWN_ERROR;
            }
            else
            {
                callResult = getTypeLength(typeDesc, ref nucLength, ref ucLength, ref errorInfo);
            }
            if (logRawData && callResult == SapResult.RFC_OK && errorInfo.Code == SapResult.RFC_OK)
            {
                // Only nucLength is traced; ucLength reaches the caller but is not logged.
                TraceRawData(caller, "RfcGetTypeLength", function, "", (nucLength).ToString());
            }
            result = callResult;
            return result;
        }

        /// <summary>
        /// API call RfcGetTypeName.
        /// Gets the ABAP type name of given type handle.
        /// <param name="typeDesc">The structure type handle.</param>
        /// <param name="typeName">[OUT] Retrieved structure name.</param>
        /// <param name="errorInfo">[OUT] RFC ERROR INFO-STRUCTURE</param>
        /// <returns>SAP Call Result.</returns>
        /// </summary>
        public SapResult InvokeGetTypeName(IntPtr typeDesc, string typeName, ref NativeTypes.NativeErrorInfo errorInfo)
        {
            SapResult result;

            if (getTypeName == null)
            {
                SetNullHandlerError(ref errorInfo);
                return SapResult.RFC_UNKNOWN_ERROR;
            }
            else
            {
                result = getTypeName(typeDesc, typeName, ref errorInfo);
            }
            return result;
        }

        /// <summary>
        /// API call RfcGetParameterCount.
        /// Count of parameters in a remote function.
        /// <param name="functionDesc">The function description handle.</param>
        /// <param name="count">[OUT] Count of parameters.</param>
        /// <param name="errorInfo">[OUT] RFC ERROR INFO-STRUCTURE</param>
        /// <returns>SAP Call Result.</returns>
        /// </summary>
        public SapResult InvokeGetParameterCount(IntPtr functionDesc, ref UInt32 count, ref NativeTypes.NativeErrorInfo errorInfo)
        {
            SapResult result;

            if (getParameterCount == null)
            {
                SetNullHandlerError(ref errorInfo);
                return SapResult.RFC_UNKNOWN_ERROR;
            }
            else
            {
                // count comes back by ref; when the delegate is unbound it keeps its incoming
                // value.
                result = getParameterCount(functionDesc, ref count, ref errorInfo);
            }
            return result;
        }

        /// <summary>
        /// API call RfcGetParameterDescByIndex.
        /// Returns a parameter description from a given function description handle.
        /// <param name="functionDesc">The function description handle.</param>
        /// <param name="index">The parameter index.</param>
        /// <param name="parameter">[OUT] Retrieved function parameter description.</param>
        /// <param name="errorInfo">[OUT] RFC ERROR INFO-STRUCTURE</param>
        /// <returns>SAP Call Result.</returns>
        /// </summary>
        public SapResult InvokeGetParameterDescByIndex(IntPtr functionDesc, UInt32 index, ref NativeTypes.NativeFunctionParam parameter, ref NativeTypes.NativeErrorInfo errorInfo)
        {
            SapResult result;

            if (getParameterDescByIndex == null)
            {
                SetNullHandlerError(ref errorInfo);
                return SapResult.RFC_UNKNOWN_ERROR;
            }
            else
            {
                result = getParameterDescByIndex(functionDesc, index, ref parameter, ref errorInfo);
            }
            return result;
        }

        /// <summary>
        /// Fills errorInfo so that an unbound delegate looks like a library failure: Code
        /// RFC_UNKNOWN_ERROR, Group EXTERNAL_RUNTIME_FAILURE, the message Null function handler and
        /// a one-character Key. Other fields keep what the caller passed in.
        /// </summary>
        private void SetNullHandlerError(ref NativeTypes.NativeErrorInfo errorInfo)
        {
            errorInfo.Code = SapResult.RFC_UNKNOWN_ERROR;
            errorInfo.Group = NativeTypes.RfcErrorGroup.EXTERNAL_RUNTIME_FAILURE;
            errorInfo.Message = "Null function handler".ToCharArray();
            // Key becomes a one-element array holding the default char, never a null array, so
            // code that reads Key does not meet null.
            errorInfo.Key = new char[1];
        }

        /// <summary>
        /// Builds one tab-separated line of caller, function and apiName, then name: and value:,
        /// each followed by its text. For example, Load, FN1, RfcGetInt, COUNT and 5 give
        /// Load\tFN1\tRfcGetInt\tname:\tCOUNT\tvalue:\t5.
        /// </summary>
        private void TraceRawData(string caller, string apiName, string function, string name, string value)
        {
            StringBuilder builder;

            // The flag is tested again here, so any path into this method writes nothing while
            // raw-data logging is off.
            if (!GetExportParameters())
                return;
            builder = new StringBuilder();
            builder.Append(caller);
            builder.Append("\t");
            builder.Append(function);
            builder.Append("\t");
            builder.Append(apiName);
            builder.Append("\tname:\t");
            builder.Append(name);
            builder.Append("\tvalue:\t");
            builder.Append(value);
            WriteTrace(builder.ToString());
        }


        /// <summary>
        /// Checks that the native library for the current settings can be loaded. It picks the file
        /// name, loads it with NativeTypes.LoadLibrary and frees the handle at once. A zero handle
        /// raises RfcException with code 500 and a message that names the file and mentions
        /// matching x86 or x64 targets.
        /// </summary>
        protected void GetTimeout()
        {
            string fileName = null;
            IntPtr handle;

            // useSapnwrfc takes precedence; libraryUnicode only chooses between the two librfc32
            // files.
            if (!useSapnwrfc)
            {
                fileName = "librfc32.dll";
                if (libraryUnicode)
                {
                    fileName = "librfc32u.dll";
                }
            }
            else
            {
                fileName = "sapnwrfc.dll";
            }
            // The file name carries no directory, so where it is found depends on the loader's
            // search path at the time of the call.
            handle = NativeTypes.LoadLibrary(fileName);
            if (handle == IntPtr.Zero)
            {
                throw new RfcException(500, "Unable to load file \"" + fileName +
                    "\". Verify the file exists and that both the project and dll were compiled with the same platform target (x86 or x64).");
            }
            // Freed right after a successful load. The DllImport declarations resolve the library
            // on their own when first called, so this handle serves only as a presence check.
            NativeTypes.FreeLibrary(handle);
        }

        /// <summary>
        /// Virtual default that returns RFC_FAILURE for any handle; subclasses override it to
        /// supply a real result.
        /// </summary>
        public virtual RfcResult InvokeDefaultHandler(IntPtr handle)
        {
            RfcResult result = RfcResult.RFC_FAILURE;
            return result;
        }

        /// <summary>
        /// Static slots for delegates handed to native code, all starting null. Once assigned they
        /// stay reachable for the life of the process, as a delegate must for as long as the
        /// library may call its function pointer.
        /// </summary>
        protected static TransactionCommitHandler transactionCommitHandler = null;
        protected static TransactionRollbackHandler transactionRollbackHandler = null;
        protected static TransactionCheckHandler transactionCheckHandler = null;
        protected static TransactionConfirmHandler transactionConfirmHandler = null;
        protected static RfcFunctionHandler rfcFunctionHandler = null;
        protected static TransactionHandlerSet transactionSetHandler = null;
        protected static TransactionHandlerCommit transactionCommit = null;
        protected static TransactionHandlerRollback transactionRollback = null;
        protected static TransactionHandlerCheck transactionCheck = null;
        protected static ServerFunctionHandler serverFunctionHandler = null;

        /// <summary>
        /// Function pointers bound to the functions of the loaded libraries.
        /// </summary>
        public delegate IntPtr DescribeTypeHandleCallback(IntPtr handle, ref NativeTypes.NativeErrorInfo errorInfo);
        /// <summary>
        /// Public delegate types shaped like the sapnwrfc type-description and function-description
        /// imports; each matching field in the sapnwrfc group is declared with one of them.
        /// </summary>
        public delegate SapResult GetTypeNameCallback(IntPtr handle, string typeName, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult GetFieldDescByNameCallback(IntPtr handle, string name, ref NativeTypes.NativeFieldInfo fieldInfo, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult GetFieldDescByIndexCallback(IntPtr handle, UInt32 index, ref NativeTypes.NativeFieldInfo fieldInfo, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate IntPtr DescribeTypeCallback(IntPtr handle, string typeName, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult GetTypeLengthCallback(IntPtr handle, ref UInt32 nucLength, ref UInt32 ucLength, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult GetParameterCountCallback(IntPtr handle, ref UInt32 parameterCount, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult SetTableCallback(IntPtr handle, string fieldName, IntPtr tableHandle, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult GetParameterDescByNameCallback(IntPtr handle, string parameterName, ref NativeTypes.NativeFunctionParam parameterDescription, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult GetFieldCountCallback(IntPtr handle, ref UInt32 count, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult DestroyFunctionDescCallback(IntPtr handle, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate IntPtr CreateFunctionDescCallback(string functionName, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult GetFunctionNameCallback(IntPtr handle, char[] functionName, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult GetParameterDescByIndexCallback(IntPtr handle, UInt32 index, ref NativeTypes.NativeFunctionParam parameterDescription, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult SetStructureCallback(IntPtr handle, string fieldName, IntPtr structHandle, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate IntPtr GetTypeDescCallback(IntPtr handle, string name, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate IntPtr DescribeFunctionCallback(IntPtr handle, ref NativeTypes.NativeErrorInfo errorInfo);

        /// <summary>
        /// Private delegate types for the librfc32 and librfc32u imports. Each type serves both the
        /// plain field and the U field, since the two imports share a signature.
        /// </summary>
        private delegate RfcResult ConnectionCallback(IntPtr handle, IntPtr info);
        private delegate IntPtr AppLineCallback(IntPtr table);
        private delegate UInt32 LengthRowCallback(IntPtr table);
        private delegate Int32 AppendRowCallback(IntPtr table, IntPtr data, UInt32 length);
        private delegate RfcResult ListenCallback(IntPtr handle);
        private delegate IntPtr AcceptCallback(string commandLine);
        private delegate RfcResult IndirectCallCallback(IntPtr handle, string function, IntPtr exporting, IntPtr tables, IntPtr transactionId);
        private delegate void InstallTransactionControlCallback(TransactionCommitHandler commit, TransactionRollbackHandler rollback, TransactionCheckHandler check, TransactionConfirmHandler confirm);
        private delegate RfcResult CreateTransIdCallback(IntPtr handle, IntPtr transactionId);
        private delegate RfcResult ConfirmTransIdCallback(IntPtr handle, IntPtr transactionId);
        private delegate Int32 DeleteRowCallback(IntPtr table, UInt32 line);
        private delegate RfcResult DispatchCallback(IntPtr handle);
        private delegate Int32 GetAttributesCallback(IntPtr handle, IntPtr attributes);
        /// <summary>
        /// Has a decimals parameter, matching the BCD-to-char import, and is the type of
        /// convertBcdToChar and convertBcdToCharU.
        /// </summary>
        private delegate Int32 ConvertCharToBcdCallback(byte[] input, Int32 inputLength, Int32 decimals, byte[] output, Int32
            outputLength);
        private delegate RfcResult SendDataCallback(IntPtr handle, IntPtr parameters, IntPtr tables);
        private delegate RfcResult InstallFunctionCallback(char[] name, RfcFunctionHandler handler, string docu);
        private delegate RfcResult CallReceiveCallback(IntPtr handle, string function, IntPtr exporting, IntPtr importing, IntPtr
            tables, ref IntPtr exception);
        /// <summary>
        /// Has ref numericLength, matching the char-to-BCD import, and is the type of
        /// convertCharToBcd and convertCharToBcdU.
        /// </summary>
        private delegate Int32 ConvertBcdToCharCallback(byte[] input, Int32 inputLength, ref Int32 numericLength, byte[] output, Int32
            outputLength);
        private delegate RfcResult RaiseCallback(IntPtr handle, string exception);
        private delegate RfcResult GetCallInfoCallback(IntPtr handle, IntPtr callInfo);
        private delegate IntPtr OpenConnectionCallback(string connectString, IntPtr errorInfo);
        private delegate RfcResult GetDataCallback(IntPtr handle, IntPtr parameters, IntPtr tables);
        private delegate void CloseCallback(IntPtr handle);
        private delegate IntPtr CreateItCallback(string name, UInt32 length, UInt32 occurs, UInt32 memType);
        private delegate Int32 LastErrorCallback(IntPtr errorInfo);
        private delegate Int32 UpdateRowCallback(IntPtr table, UInt32 line, IntPtr data, UInt32 length);
        private delegate UInt32 FillCallback(IntPtr table);
        /// <summary>
        /// Public delegate types for the sapnwrfc getters and setters. Fixed-size values go by
        /// value or by ref; text and binary data go as string, char[] or byte[], with explicit
        /// lengths where the import takes one.
        /// </summary>
        public delegate SapResult SetFloatCallback(IntPtr handle, string name, double value, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult GetDecF16Callback(IntPtr handle, string name, byte[] value, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult GetTableCallback(IntPtr handle, string name, ref IntPtr table, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult GetInt2Callback(IntPtr handle, string name, ref short value, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult GetInt1Callback(IntPtr handle, string name, ref byte value, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult SetXStringCallback(IntPtr handle, string name, byte[] value, uint length, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult GetFloatCallback(IntPtr handle, string name, ref double value, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult SetBytesCallback(IntPtr handle, string name, byte[] value, uint length, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult SetIntCallbackTwo(IntPtr handle, string name, int value, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult GetStructureCallback(IntPtr handle, string name, ref IntPtr structure, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult SetCharsCallback(IntPtr handle, string name, char[] value, uint length, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult GetStringCallback(IntPtr handle, string name, string value, uint length, ref uint usedLength, ref NativeTypes.NativeErrorInfo errorInfo);
        /// <summary>
        /// Takes a byte and types setInt1, while SetIntCallbackTwo takes an int and types setInt.
        /// </summary>
        public delegate SapResult SetIntCallback(IntPtr handle, string name, byte value, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult SetDateCallback(IntPtr handle, string name, string value, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult SetStringCallback(IntPtr handle, string name, string value, uint length, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult GetIntCallback(IntPtr handle, string name, ref int value, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult SetInt2Callback(IntPtr handle, string name, short value, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult SetTimeCallback(IntPtr handle, string name, string value, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult GetStringLengthCallback(IntPtr handle, string name, ref uint length, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult GetXStringCallback(IntPtr handle, string name, byte[] value, uint length, ref uint usedLength, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult SetNumCallback(IntPtr handle, string name, char[] value, uint length, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult GetTimeCallback(IntPtr handle, string name, string value, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult SetDecF16Callback(IntPtr handle, string name, byte[] value, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult GetBytesCallback(IntPtr handle, string name, byte[] value, uint length, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult GetDecF34Callback(IntPtr handle, string name, byte[] value, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult SetDecF34Callback(IntPtr handle, string name, byte[] value, ref NativeTypes.NativeErrorInfo errorInfo);
        private delegate void AbortCallback(IntPtr handle, string text);
        public delegate SapResult GetCharsCallback(IntPtr handle, string name, char[] value, uint length, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate IntPtr CreateStructureCallback(IntPtr typeDesc, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate IntPtr CreateTableCallback(IntPtr typeDesc, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate IntPtr CreateFunctionCallback(IntPtr functionDesc, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult InstallTransactionHandlersCallback(char[] systemId, TransactionHandlerSet onCheck, TransactionHandlerCommit onCommit, TransactionHandlerRollback onRollback, TransactionHandlerCheck onConfirm, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult DeleteAllRowsCallback(IntPtr table, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult DestroyFunctionCallback(IntPtr function, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult InsertRowCallback(IntPtr table, IntPtr structure, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult MoveToFirstRowCallback(IntPtr table, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult DestroyStructureCallback(IntPtr structure, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult DestroyTableCallback(IntPtr table, ref NativeTypes.NativeErrorInfo errorInfo);
        /// <summary>
        /// Rollback handler shape for RfcInstallTransactionHandlers: receives handle and
        /// transactionId pointers and returns a SapResult.
        /// </summary>
        public delegate SapResult TransactionHandlerRollback(IntPtr handle, IntPtr transactionId);
        public delegate SapResult MoveToNextRowCallback(IntPtr table, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult AppendRowServerCallback(IntPtr table, IntPtr structure, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate IntPtr AppendNewRowCallback(IntPtr table, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult InstallServerFunctionCallback(char[] systemId, IntPtr functionDesc, ServerFunctionHandler handler, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult GetRowCountCallback(IntPtr table, ref uint rowCount, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate IntPtr InsertNewRowCallback(IntPtr table, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate IntPtr CloneTableCallback(IntPtr table, ref NativeTypes.NativeErrorInfo errorInfo);
        /// <summary>
        /// Callback shape accepted by RfcInstallServerFunction: a handle, a function handle and a
        /// ref NativeErrorInfo that the handler can fill.
        /// </summary>
        public delegate SapResult ServerFunctionHandler(IntPtr handle, IntPtr function, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate IntPtr GetCurrentRowCallback(IntPtr table, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult TransactionHandlerCommit(IntPtr handle, IntPtr transactionId);
        public delegate SapResult GetNumCallback(IntPtr handle, string name, char[] value, uint length, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult TransactionHandlerCheck(IntPtr handle, IntPtr transactionId);
        public delegate IntPtr CloneStructureCallback(IntPtr structure, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult GetDateCallback(IntPtr handle, string name, string value, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult ConfirmTransactionCallback(IntPtr transaction, ref NativeTypes.NativeErrorInfo errorInfo);
        /// <summary>
        /// Shapes of the librfc32 transaction callbacks: commit returns an int, confirm and
        /// rollback return nothing, and check also receives an int status.
        /// </summary>
        public delegate void TransactionConfirmHandler(IntPtr handle, IntPtr transactionId);
        /// <summary>
        /// The connection parameters go as an LPArray with a separate count, matching
        /// RfcOpenConnection.
        /// </summary>
        public delegate IntPtr OpenConnectionExCallback([MarshalAs(UnmanagedType.LPArray)] NativeTypes.NativeConnectionParam[] parameters, uint count, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate void TransactionRollbackHandler(IntPtr handle, IntPtr transactionId);
        public delegate int TransactionCommitHandler(IntPtr handle, IntPtr transactionId);
        public delegate SapResult GetTransactionIdCallback(IntPtr handle, char[] transactionId, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate void TransactionCheckHandler(IntPtr handle, IntPtr transactionId, int status);
        public delegate SapResult InvokeCallback(IntPtr handle, IntPtr function, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate IntPtr CreateTransactionCallback(IntPtr handle, char[] transactionId, ref string queueName, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate RfcResult SetSystemTimeoutCallback(int timeout);
        /// <summary>
        /// argv is one ref string marshalled as LPWStr, matching RfcStartServer.
        /// </summary>
        public delegate IntPtr StartServerCallback(int argc, [MarshalAs(UnmanagedType.LPWStr)] ref string argv, [MarshalAs(UnmanagedType.LPArray)] NativeTypes.NativeConnectionParam[] parameters, uint count, ref NativeTypes.NativeErrorInfo errorInfo);
        private delegate IntPtr GetLineCallback(IntPtr table, uint line);
        public delegate SapResult InvokeInTransactionCallback(IntPtr transaction, IntPtr function, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult ListenAndDispatchCallback(IntPtr handle, int timeout, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult ResetServerContextCallback(IntPtr handle, ref NativeTypes.NativeErrorInfo errorInfo);
        /// <summary>
        /// Private like the other librfc32 types, and takes the struct by ref like its import, so
        /// changes come back to the caller.
        /// </summary>
        private delegate RfcResult ResizeXStringCallback(ref NativeTypes.NativeStructureValue value, int size);
        public delegate SapResult SubmitTransactionCallback(IntPtr transaction, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate SapResult GetConnectionAttributesCallback(IntPtr handle, ref NativeTypes.NativeAttributesEx attributes, ref NativeTypes.NativeErrorInfo errorInfo);
        public delegate IntPtr RegisterServerCallback([MarshalAs(UnmanagedType.LPArray)] NativeTypes.NativeConnectionParam[] parameters, uint count, ref NativeTypes.NativeErrorInfo errorInfo);
        private delegate int PutLineCallback(IntPtr table, uint line, IntPtr data);
        public delegate SapResult CloseConnectionCallback(IntPtr handle, ref NativeTypes.NativeErrorInfo errorInfo);
        private delegate uint DeleteItCallback(IntPtr table);
        public delegate SapResult DestroyTransactionCallback(IntPtr transaction, ref NativeTypes.NativeErrorInfo errorInfo);
        private delegate uint LengCallback(IntPtr table);
        /// <summary>
        /// Handler type for RfcInstallFunction and its U variant; it returns an RfcResult for the
        /// handle it is given, as InvokeDefaultHandler does.
        /// </summary>
        public delegate RfcResult RfcFunctionHandler(IntPtr handle);
        /// <summary>
        /// Type of the onCheck argument of RfcInstallTransactionHandlers and of
        /// transactionSetHandler.
        /// </summary>
        public delegate SapResult TransactionHandlerSet(IntPtr handle, IntPtr transactionId);
    }
}
