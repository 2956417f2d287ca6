/*
 * Wraps two native RFC libraries behind one class: the older librfc32/librfc32u entry points,
 * picked per call by useUnicode, and the sapnwrfc entry points, used in both modes.
 * InitializeDelegates binds each import to a static delegate field. Every wrapper reads its field
 * and returns a fixed fallback result while that field is still null, so InitializeDelegates must
 * run before any wrapper reaches native code. The older buffer-style wrappers copy managed
 * structures into unmanaged memory through RfcMarshalHelper, call the import, copy the bytes back
 * and rebuild the structures. The sapnwrfc wrappers pass structures by ref, report problems
 * through ErrorInfo, and optionally write raw-value log lines; all logging ends in the overridable
 * WriteLog.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;
namespace SapConnector {
    /// <summary>
    /// The delegate fields below are static and shared by every instance, so an InitializeDelegates
    /// call on any instance fills them for all instances. Per-instance state is limited to the mode
    /// flags, the library path and the log switches near the constructor.
    /// </summary>
    internal class RfcConnection2 : IMessagePump {
        /// <summary>
        /// ANSI group: each field holds one librfc32 import once InitializeDelegates has run, and
        /// stays null before that. The wrappers test for null and return their fallback code
        /// instead of calling through.
        /// </summary>
        private static RfcConnection2.RfcIsValidHandleFn isValidHandleFn;
        private static RfcConnection2.RfcAbortFn abortFn;
        private static RfcConnection2.RfcCloseFn closeFn;
        private static RfcConnection2.RfcGetAttributesFn getAttributesFn;
        private static RfcConnection2.RfcLastErrorExFn lastErrorExFn;
        private static RfcConnection2.RfcOpenExFn openExFn;
        private static RfcConnection2.RfcCallReceiveFn callReceiveFn;
        private static RfcConnection2.RfcConvertCharToBcdFn convertBcdToCharFn;
        private static RfcConnection2.RfcConvertBcdToCharFn convertCharToBcdFn;
        private static RfcConnection2.RfcAcceptExtFn acceptExtFn;
        private static RfcConnection2.RfcListenUFn listenFn;
        private static RfcConnection2.RfcConfirmTransIdFn installTransactionControlFn;
        private static RfcConnection2.RfcItLengthRowFn itLengthRowFn;
        private static RfcConnection2.RfcItUpdateRowFn itUpdateRowFn;
        private static RfcConnection2.RfcItDeleteRowFn itDeleteRowFn;
        private static RfcConnection2.RfcItAppendRowFn itAppendRowFn;
        private static RfcConnection2.RfcGetCallInfoFn getCallInfoFn;
        private static RfcConnection2.RfcDispatchFn dispatchFn;
        private static RfcConnection2.RfcGetDataFn getDataFn;
        private static RfcConnection2.RfcInstallFunctionFn installFunctionFn;
        private static RfcConnection2.RfcRaiseFn raiseFn;
        private static RfcConnection2.RfcSendDataFn sendDataFn;
        private static RfcConnection2.RfcListenFn setSystemTimeoutFn;
        private static RfcConnection2.RfcGetCallInfoUFn createTransIdFn;
        private static RfcConnection2.RfcIndirectCallExFn indirectCallExFn;
        private static RfcConnection2.RfcCreateTransIdFn confirmTransIdFn;
        private static RfcConnection2.ItAppLineFn itAppLineFn;
        private static RfcConnection2.ItCreateFn itCreateFn;
        private static RfcConnection2.ItFillFn itFillFn;
        private static RfcConnection2.ItDeleteFn itDeleteFn;
        private static RfcConnection2.ItGetLineFn itGetLineFn;
        private static RfcConnection2.ItLengFn itLengFn;
        private static RfcConnection2.ItPutLineFn itPutLineFn;
        private static RfcConnection2.RfcResizeXStringFn resizeXStringFn;
        /// <summary>
        /// Unicode group: the same delegate types as the ANSI group, bound to the U-suffixed
        /// librfc32u imports. Each wrapper starts from the ANSI field and switches to the matching
        /// field here whenever useUnicode is true, so one method serves both modes.
        /// </summary>
        private static RfcConnection2.RfcIsValidHandleFn isValidHandleUFn;
        private static RfcConnection2.RfcAbortFn abortUFn;
        private static RfcConnection2.RfcCloseFn closeUFn;
        private static RfcConnection2.RfcGetAttributesFn getAttributesUFn;
        private static RfcConnection2.RfcLastErrorExFn lastErrorExUFn;
        private static RfcConnection2.RfcOpenExFn openExUFn;
        private static RfcConnection2.RfcCallReceiveFn callReceiveUFn;
        private static RfcConnection2.RfcConvertCharToBcdFn convertBcdToCharUFn;
        private static RfcConnection2.RfcConvertBcdToCharFn convertCharToBcdUFn;
        private static RfcConnection2.RfcAcceptExtFn acceptExtUFn;
        private static RfcConnection2.RfcListenUFn listenUFn;
        private static RfcConnection2.RfcConfirmTransIdFn installTransactionControlUFn;
        private static RfcConnection2.RfcItLengthRowFn itLengthRowUFn;
        private static RfcConnection2.RfcItUpdateRowFn itUpdateRowUFn;
        private static RfcConnection2.RfcItDeleteRowFn itDeleteRowUFn;
        private static RfcConnection2.RfcItAppendRowFn itAppendRowUFn;
        private static RfcConnection2.RfcGetCallInfoFn getCallInfoUFn;
        private static RfcConnection2.RfcDispatchFn dispatchUFn;
        private static RfcConnection2.RfcGetDataFn getDataUFn;
        private static RfcConnection2.RfcInstallFunctionFn installFunctionUFn;
        private static RfcConnection2.RfcRaiseFn raiseUFn;
        private static RfcConnection2.RfcSendDataFn sendDataUFn;
        private static RfcConnection2.RfcListenFn setSystemTimeoutUFn;
        private static RfcConnection2.RfcGetCallInfoUFn createTransIdUFn;
        private static RfcConnection2.RfcIndirectCallExFn indirectCallExUFn;
        private static RfcConnection2.RfcCreateTransIdFn confirmTransIdUFn;
        private static RfcConnection2.ItAppLineFn itAppLineUFn;
        private static RfcConnection2.ItCreateFn itCreateUFn;
        private static RfcConnection2.ItFillFn itFillUFn;
        private static RfcConnection2.ItDeleteFn itDeleteUFn;
        private static RfcConnection2.ItGetLineFn itGetLineUFn;
        private static RfcConnection2.ItLengFn itLengUFn;
        private static RfcConnection2.ItPutLineFn itPutLineUFn;
        private static RfcConnection2.RfcResizeXStringFn resizeXStringUFn;
        /// <summary>
        /// sapnwrfc group: these imports have no ANSI/Unicode pair, so the wrappers call them
        /// directly whatever useUnicode says. When one of them is still null, the wrapper fills the
        /// caller's ErrorInfo through SetNullHandlerError.
        /// </summary>
        private static RfcConnection2.RfcOpenConnectionFn openConnectionFn;
        private static RfcConnection2.RfcRegisterServerFn registerServerFn;
        private static RfcConnection2.RfcStartServerFn startServerFn;
        private static RfcConnection2.RfcCloseConnectionFn closeConnectionFn;
        private static RfcConnection2.RfcDestroyTransactionFn resetServerContextFn;
        private static RfcConnection2.RfcGetConnectionAttributesFn getConnectionAttributesFn;
        private static RfcConnection2.RfcListenAndDispatchFn listenAndDispatchFn;
        private static RfcConnection2.RfcInvokeFn invokeFn;
        private static RfcConnection2.RfcGetTransactionIdFn getTransactionIdFn;
        private static RfcConnection2.RfcCreateTransactionHandleFn createTransactionFn;
        private static RfcConnection2.RfcInvokeInTransactionFn invokeInTransactionFn;
        private static RfcConnection2.RfcCreateTransactionFn submitTransactionFn;
        private static RfcConnection2.RfcConfirmTransactionFn confirmTransactionFn;
        private static RfcConnection2.RfcDestroyTransactionHandleFn destroyTransactionFn;
        private static RfcConnection2.RfcCreateFunctionFn createFunctionFn;
        private static RfcConnection2.RfcDestroyFunctionFn destroyFunctionFn;
        private static RfcConnection2.RfcCreateStructureFn createStructureFn;
        private static RfcConnection2.RfcCloneStructureFn cloneStructureFn;
        private static RfcConnection2.RfcDestroyStructureFn destroyStructureFn;
        private static RfcConnection2.RfcInstallServerFunctionFn installServerFunctionFn;
        private static RfcConnection2.RfcInstallTransactionHandlersFn installTransactionHandlersFn;
        private static RfcConnection2.RfcCreateTableFn createTableFn;
        private static RfcConnection2.RfcCloneTableFn cloneTableFn;
        private static RfcConnection2.RfcDestroyTableFn destroyTableFn;
        private static RfcConnection2.RfcGetCurrentRowFn getCurrentRowFn;
        private static RfcConnection2.RfcAppendNewRowFn appendNewRowFn;
        private static RfcConnection2.RfcInsertNewRowFn insertNewRowFn;
        private static RfcConnection2.RfcAppendRowFn appendRowFn;
        private static RfcConnection2.RfcInsertRowFn insertRowFn;
        private static RfcConnection2.RfcDeleteAllRowsFn deleteAllRowsFn;
        private static RfcConnection2.RfcMoveToFirstRowFn moveToFirstRowFn;
        private static RfcConnection2.RfcMoveToNextRowFn moveToNextRowFn;
        private static RfcConnection2.RfcGetRowCountFn getRowCountFn;
        private static RfcConnection2.RfcGetCharsFn getCharsFn;
        private static RfcConnection2.RfcGetNumFn getNumFn;
        private static RfcConnection2.RfcGetDateFn getDateFn;
        private static RfcConnection2.RfcGetTimeFn getTimeFn;
        private static RfcConnection2.RfcGetStringFn getStringFn;
        private static RfcConnection2.RfcGetBytesFn getBytesFn;
        private static RfcConnection2.RfcGetXStringFn getXStringFn;
        private static RfcConnection2.RfcGetIntFn getIntFn;
        private static RfcConnection2.RfcGetInt1Fn getInt1Fn;
        private static RfcConnection2.RfcGetInt2Fn getInt2Fn;
        private static RfcConnection2.RfcGetFloatFn getFloatFn;
        private static RfcConnection2.RfcGetDecF16Fn getDecF16Fn;
        private static RfcConnection2.RfcGetDecF34Fn getDecF34Fn;
        private static RfcConnection2.RfcGetStructureHandleFn getStructureFn;
        private static RfcConnection2.RfcGetStructureFn getTableFn;
        private static RfcConnection2.RfcGetTableFn getStringLengthFn;
        private static RfcConnection2.RfcSetCharsFn setCharsFn;
        private static RfcConnection2.RfcSetNumFn setNumFn;
        private static RfcConnection2.RfcSetStringFn setStringFn;
        private static RfcConnection2.RfcSetDateFn setDateFn;
        private static RfcConnection2.RfcSetTimeFn setTimeFn;
        private static RfcConnection2.RfcSetBytesFn setBytesFn;
        private static RfcConnection2.RfcSetXStringFn setXStringFn;
        private static RfcConnection2.RfcSetIntFn setIntFn;
        private static RfcConnection2.RfcSetInt1Fn setInt1Fn;
        private static RfcConnection2.RfcSetInt2Fn setInt2Fn;
        private static RfcConnection2.RfcSetFloatFn setFloatFn;
        private static RfcConnection2.RfcSetDecF16Fn setDecF16Fn;
        private static RfcConnection2.RfcSetDecF34Fn setDecF34Fn;
        private static RfcConnection2.RfcSetStructureFn setStructureFn;
        private static RfcConnection2.RfcSetTableFn setTableFn;
        private static RfcConnection2.RfcGetFunctionDescFn getFunctionDescFn;
        private static RfcConnection2.RfcGetFunctionNameFn getFunctionNameFn;
        private static RfcConnection2.RfcGetFieldCountFn getFieldCountFn;
        private static RfcConnection2.RfcGetFieldDescByIndexFn getFieldDescByIndexFn;
        private static RfcConnection2.RfcGetFieldDescByNameFn getFieldDescByNameFn;
        private static RfcConnection2.RfcGetTypeDescFn getTypeDescFn;
        private static RfcConnection2.RfcDescribeTypeFn describeTypeFn;
        private static RfcConnection2.RfcDescribeFunctionFn describeFunctionFn;
        private static RfcConnection2.RfcGetTypeLengthFn getTypeLengthFn;
        private static RfcConnection2.RfcGetTypeNameFn getTypeNameFn;
        private static RfcConnection2.RfcCreateFunctionDescFn createFunctionDescFn;
        private static RfcConnection2.RfcGetParameterCountFn getParameterCountFn;
        private static RfcConnection2.RfcGetParameterDescByIndexFn getParameterDescByIndexFn;
        private static RfcConnection2.RfcGetParameterDescByNameFn getParameterDescByNameFn;
        private static RfcConnection2.RfcDestroyFunctionDescFn destroyFunctionDescFn;

        /// <summary>
        /// The librfc32 imports declare CharSet.Ansi, so each string argument is marshaled as a
        /// null-terminated single-byte copy in the system ANSI code page. Their signatures take raw
        /// IntPtr buffers that the wrapper methods allocate and fill.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("librfc32", CharSet = System.Runtime.InteropServices.CharSet.Ansi, EntryPoint = "RfcIsValidHandle")]
        internal extern static RfcResult RfcIsValidHandle(
System.IntPtr handle, 
System.IntPtr cInfo);

        /// <summary>
        /// RfcAbort takes the connection pointer and a detail string; AbortWithMessage reaches it
        /// through abortFn or, in Unicode mode, abortUFn.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("librfc32", CharSet = System.Runtime.InteropServices.CharSet.Ansi, EntryPoint = "RfcAbort")]
        internal extern static void RfcAbort(
System.IntPtr handle, 
string detail);

        /// <summary>
        /// RfcClose is bound to closeFn and called from CloseHandle, which skips the call when no
        /// delegate is bound.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("librfc32", CharSet = System.Runtime.InteropServices.CharSet.Ansi, EntryPoint = "RfcClose")]
        internal extern static void RfcClose(
System.IntPtr handle);

        /// <summary>
        /// RfcGetAttributes returns a plain int rather than RfcResult; GetAttributesBuffer passes
        /// it an unmanaged block it has filled from a managed structure.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("librfc32", CharSet = System.Runtime.InteropServices.CharSet.Ansi, EntryPoint = "RfcGetAttributes")]
        internal extern static int RfcGetAttributes(
System.IntPtr handle, 
System.IntPtr attributes);

        /// <summary>
        /// RfcLastErrorEx takes a single pointer and no connection handle; LastErrorBuffer supplies
        /// an unmanaged copy of its structure.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("librfc32", CharSet = System.Runtime.InteropServices.CharSet.Ansi, EntryPoint = "RfcLastErrorEx")]
        internal extern static int RfcLastErrorEx(
System.IntPtr handle);

        /// <summary>
        /// RfcOpenEx returns the new connection handle as an IntPtr. Its errorInfo is a raw
        /// pointer, and OpenBuffer supplies an unmanaged block that the native side may write into.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("librfc32", CharSet = System.Runtime.InteropServices.CharSet.Ansi, EntryPoint = "RfcOpenEx")]
        internal extern static System.IntPtr RfcOpenEx(
string connectionParams, 
System.IntPtr errorInfo);

        /// <summary>
        /// The last parameter is a ref IntPtr, so the native side can replace the pointer itself.
        /// CallReceive starts it at IntPtr.Zero and reads a string from whatever it holds after the
        /// call.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("librfc32", CharSet = System.Runtime.InteropServices.CharSet.Ansi, EntryPoint = "RfcCallReceive")]
        internal extern static RfcResult RfcCallReceive(
System.IntPtr rfchandle, 
string functionName, 
System.IntPtr importParamHandles, 
System.IntPtr exportParamHandles, 
System.IntPtr tableParamHandles, 
ref IntPtr errorInfo);

        /// <summary>
        /// length is passed by ref, so the native side can write a new value back into the caller's
        /// variable.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("librfc32", CharSet = System.Runtime.InteropServices.CharSet.Ansi, EntryPoint = "RfcConvertCharToBcd")]
        internal extern static int RfcConvertCharToBcd(
byte[] input, 
int numBytesEntry, 
ref int length, 
byte[] output, 
int numPackedBytes);

        [System.Runtime.InteropServices.DllImport("librfc32", CharSet = System.Runtime.InteropServices.CharSet.Ansi, EntryPoint = "RfcConvertBcdToChar")]
        internal extern static int RfcConvertBcdToChar(
byte[] input, 
int numPackedBytes, 
int length, 
byte[] output, 
int numBytesEntry);

        /// <summary>
        /// RfcAcceptExt takes one string and returns a handle as IntPtr; it is bound to
        /// acceptExtFn.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("librfc32", CharSet = System.Runtime.InteropServices.CharSet.Ansi, EntryPoint = "RfcAcceptExt")]
        internal extern static System.IntPtr RfcAcceptExt(
string gwhost);

        /// <summary>
        /// RfcListen takes only the connection handle; it is bound to listenFn.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("librfc32", CharSet = System.Runtime.InteropServices.CharSet.Ansi, EntryPoint = "RfcListen")]
        internal extern static RfcResult RfcListen(
System.IntPtr rfchandle);

        /// <summary>
        /// These four callback parameters are marshaled as function pointers. The managed delegates
        /// behind them must stay reachable for as long as the native library may call them, because
        /// the garbage collector sees no reference from native code.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("librfc32", CharSet = System.Runtime.InteropServices.CharSet.Ansi, EntryPoint = "RfcInstallTransactionControl2")]
        internal extern static void RfcInstallTransactionControl2(
RfcConnection2.RfcTransactionIdHandle bCheck, 
RfcConnection2.RfcTransactionCommitFn g, 
RfcConnection2.RfcTransactionRollbackFn commit, 
RfcConnection2.RfcTransactionErrorFn r2);

        /// <summary>
        /// The It* row imports address rows with unsigned indexes and take row data as raw pointers
        /// with explicit byte lengths.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("librfc32", CharSet = System.Runtime.InteropServices.CharSet.Ansi, EntryPoint = "ItLengthRow")]
        internal extern static uint ItLengthRow(
System.IntPtr itTabptr);

        [System.Runtime.InteropServices.DllImport("librfc32", CharSet = System.Runtime.InteropServices.CharSet.Ansi, EntryPoint = "ItUpdateRow")]
        internal extern static int ItUpdateRow(
System.IntPtr itTabptr, 
uint row, 
System.IntPtr str, 
uint Len);

        [System.Runtime.InteropServices.DllImport("librfc32", CharSet = System.Runtime.InteropServices.CharSet.Ansi, EntryPoint = "ItDeleteRow")]
        internal extern static int ItDeleteRow(
System.IntPtr itTabptr, 
uint row);

        [System.Runtime.InteropServices.DllImport("librfc32", CharSet = System.Runtime.InteropServices.CharSet.Ansi, EntryPoint = "ItAppendRow")]
        internal extern static int ItAppendRow(
System.IntPtr itTabptr, 
System.IntPtr str, 
uint Len);

        /// <summary>
        /// RfcGetCallInfo takes the handle and a raw info pointer; it is bound to getCallInfoFn.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("librfc32", CharSet = System.Runtime.InteropServices.CharSet.Ansi, EntryPoint = "RfcGetCallInfo")]
        internal extern static RfcResult RfcGetCallInfo(
System.IntPtr rfchandle, 
System.IntPtr info);

        /// <summary>
        /// RfcDispatch takes only the handle; it is bound to dispatchFn.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("librfc32", CharSet = System.Runtime.InteropServices.CharSet.Ansi, EntryPoint = "RfcDispatch")]
        internal extern static RfcResult RfcDispatch(
System.IntPtr rfchandle);

        [System.Runtime.InteropServices.DllImport("librfc32", CharSet = System.Runtime.InteropServices.CharSet.Ansi, EntryPoint = "RfcGetData")]
        internal extern static RfcResult RfcGetData(
System.IntPtr rfchandle, 
System.IntPtr parameter, 
System.IntPtr errorInfo);

        /// <summary>
        /// The handler delegate is handed to native code, so the reachability rule noted for
        /// RfcInstallTransactionControl2 applies here as well.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("librfc32", CharSet = System.Runtime.InteropServices.CharSet.Ansi, EntryPoint = "RfcInstallFunction")]
        internal extern static RfcResult RfcInstallFunction(
char[] functionName, 
RfcConnection2.RfcFunctionHandler fp, 
string handlerContext);

        /// <summary>
        /// RfcRaise sends an exception name string with the handle; it is bound to raiseFn.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("librfc32", CharSet = System.Runtime.InteropServices.CharSet.Ansi, EntryPoint = "RfcRaise")]
        internal extern static RfcResult RfcRaise(
System.IntPtr rfchandle, 
string exception);

        [System.Runtime.InteropServices.DllImport("librfc32", CharSet = System.Runtime.InteropServices.CharSet.Ansi, EntryPoint = "RfcSendData")]
        internal extern static RfcResult RfcSendData(
System.IntPtr rfchandle, 
System.IntPtr parameter, 
System.IntPtr errorInfo);

        /// <summary>
        /// RfcCreateTransID receives a raw pointer; CreateTransactionId supplies a CoTaskMem copy
        /// of its char buffer and reads the same memory back after the call.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("librfc32", CharSet = System.Runtime.InteropServices.CharSet.Ansi, EntryPoint = "RfcCreateTransID")]
        internal extern static RfcResult RfcCreateTransID(
System.IntPtr rfchandle, 
System.IntPtr errorInfo);

        /// <summary>
        /// Parameters and tables arrive as unmanaged blocks that IndirectCallEx builds from managed
        /// arrays. The fifth pointer is the CoTaskMem copy of its rc buffer.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("librfc32", CharSet = System.Runtime.InteropServices.CharSet.Ansi, EntryPoint = "RfcIndirectCallEx")]
        internal extern static RfcResult RfcIndirectCallEx(
System.IntPtr rfchandle, 
string functionName, 
System.IntPtr importParamHandles, 
System.IntPtr exportParamHandles, 
System.IntPtr tableParamHandles);

        /// <summary>
        /// RfcConfirmTransID uses the same pointer-in, pointer-out pattern as RfcCreateTransID;
        /// ConfirmTransactionId drives it.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("librfc32", CharSet = System.Runtime.InteropServices.CharSet.Ansi, EntryPoint = "RfcConfirmTransID")]
        internal extern static RfcResult RfcConfirmTransID(
System.IntPtr rfchandle, 
System.IntPtr errorInfo);

        /// <summary>
        /// RfcSetSystemTimeout takes only a timeout value and no connection handle;
        /// SetSystemTimeout forwards the caller's value unchanged.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("librfc32", CharSet = System.Runtime.InteropServices.CharSet.Ansi, EntryPoint = "RfcSetSystemTimeout")]
        internal extern static RfcResult RfcSetSystemTimeout(
int timeout);

        [System.Runtime.InteropServices.DllImport("librfc32", CharSet = System.Runtime.InteropServices.CharSet.Ansi, EntryPoint = "ItAppLine")]
        internal extern static System.IntPtr ItAppLine(
System.IntPtr itEntPtr);

        /// <summary>
        /// ItCreate takes a name and three unsigned sizes; CreateItabRow always passes 0 as the
        /// last one.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("librfc32", CharSet = System.Runtime.InteropServices.CharSet.Ansi, EntryPoint = "ItCreate")]
        internal extern static System.IntPtr ItCreate(
string itName, 
uint itLength, 
uint inc, 
uint maxRowsItem);

        [System.Runtime.InteropServices.DllImport("librfc32", CharSet = System.Runtime.InteropServices.CharSet.Ansi, EntryPoint = "ItFill")]
        internal extern static uint ItFill(
System.IntPtr itTabptr);

        [System.Runtime.InteropServices.DllImport("librfc32", CharSet = System.Runtime.InteropServices.CharSet.Ansi, EntryPoint = "ItDelete")]
        internal extern static uint ItDelete(
System.IntPtr itTabptr);

        /// <summary>
        /// at is an unsigned row index, and GetItabLine passes its Rowcount argument straight
        /// through.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("librfc32", CharSet = System.Runtime.InteropServices.CharSet.Ansi, EntryPoint = "ItGetLine")]
        internal extern static System.IntPtr ItGetLine(
System.IntPtr itTabptr, 
uint at);

        [System.Runtime.InteropServices.DllImport("librfc32", CharSet = System.Runtime.InteropServices.CharSet.Ansi, EntryPoint = "ItLeng")]
        internal extern static uint ItLeng(
System.IntPtr itTabptr);

        /// <summary>
        /// ItPutLine takes a row offset and a pointer to the row data; PutItabLine forwards all
        /// three values.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("librfc32", CharSet = System.Runtime.InteropServices.CharSet.Ansi, EntryPoint = "ItPutLine")]
        internal extern static int ItPutLine(
System.IntPtr itTabptr, 
uint offset, 
System.IntPtr str);

        /// <summary>
        /// The Wy value is passed by ref, so whatever the native side changes in it becomes visible
        /// to ResizeXString's caller.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("librfc32", CharSet = System.Runtime.InteropServices.CharSet.Ansi, EntryPoint = "RfcResizeXString")]
        internal extern static RfcResult RfcResizeXString(
ref ErrorTypes.Wy string_, 
int newLength);

        /// <summary>
        /// The librfc32u imports mirror the ANSI block entry for entry, with U-suffixed entry
        /// points and CharSet.Unicode, so strings travel as UTF-16.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("librfc32u", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcIsValidHandleU")]
        internal extern static RfcResult RfcIsValidHandleU(
System.IntPtr handle, 
System.IntPtr cInfo);

        [System.Runtime.InteropServices.DllImport("librfc32u", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcAbortU")]
        internal extern static void RfcAbortU(
System.IntPtr handle, 
string detail);

        [System.Runtime.InteropServices.DllImport("librfc32u", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcCloseU")]
        internal extern static void RfcCloseU(
System.IntPtr handle);

        [System.Runtime.InteropServices.DllImport("librfc32u", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcGetAttributesU")]
        internal extern static int RfcGetAttributesU(
System.IntPtr handle, 
System.IntPtr attributes);

        [System.Runtime.InteropServices.DllImport("librfc32u", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcLastErrorExU")]
        internal extern static int RfcLastErrorExU(
System.IntPtr handle);

        [System.Runtime.InteropServices.DllImport("librfc32u", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcOpenExU")]
        internal extern static System.IntPtr RfcOpenExU(
string connectionParams, 
System.IntPtr errorInfo);

        /// <summary>
        /// Same shape as RfcCallReceive, including the ref IntPtr error pointer. CallReceive reads
        /// that pointer with PtrToStringUni in Unicode mode.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("librfc32u", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcCallReceiveU")]
        internal extern static RfcResult RfcCallReceiveU(
System.IntPtr rfchandle, 
string functionName, 
System.IntPtr importParamHandles, 
System.IntPtr exportParamHandles, 
System.IntPtr tableParamHandles, 
ref IntPtr errorInfo);

        /// <summary>
        /// As in the ANSI version, length is by ref and the native result flows back to the caller.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("librfc32u", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcConvertCharToBcdU")]
        internal extern static int RfcConvertCharToBcdU(
byte[] input, 
int numBytesEntry, 
ref int length, 
byte[] output, 
int numPackedBytes);

        [System.Runtime.InteropServices.DllImport("librfc32u", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcConvertBcdToCharU")]
        internal extern static int RfcConvertBcdToCharU(
byte[] input, 
int numPackedBytes, 
int length, 
byte[] output, 
int numBytesEntry);

        [System.Runtime.InteropServices.DllImport("librfc32u", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcAcceptExtU")]
        internal extern static System.IntPtr RfcAcceptExtU(
string gwhost);

        [System.Runtime.InteropServices.DllImport("librfc32u", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcListenU")]
        internal extern static RfcResult RfcListenU(
System.IntPtr rfchandle);

        /// <summary>
        /// Unicode counterpart of RfcInstallTransactionControl2; the same four callback delegates
        /// must stay reachable while the library may call them.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("librfc32u", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcInstallTransactionControl2U")]
        internal extern static void RfcInstallTransactionControl2U(
RfcConnection2.RfcTransactionIdHandle bCheck, 
RfcConnection2.RfcTransactionCommitFn g, 
RfcConnection2.RfcTransactionRollbackFn commit, 
RfcConnection2.RfcTransactionErrorFn r2);

        [System.Runtime.InteropServices.DllImport("librfc32u", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "ItLengthRowU")]
        internal extern static uint ItLengthRowU(
System.IntPtr itTabptr);

        [System.Runtime.InteropServices.DllImport("librfc32u", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "ItUpdateRowU")]
        internal extern static int ItUpdateRowU(
System.IntPtr itTabptr, 
uint row, 
System.IntPtr str, 
uint Len);

        [System.Runtime.InteropServices.DllImport("librfc32u", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "ItDeleteRowU")]
        internal extern static int ItDeleteRowU(
System.IntPtr itTabptr, 
uint row);

        [System.Runtime.InteropServices.DllImport("librfc32u", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "ItAppendRowU")]
        internal extern static int ItAppendRowU(
System.IntPtr itTabptr, 
System.IntPtr str, 
uint Len);

        [System.Runtime.InteropServices.DllImport("librfc32u", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcGetCallInfoU")]
        internal extern static RfcResult RfcGetCallInfoU(
System.IntPtr rfchandle, 
System.IntPtr info);

        [System.Runtime.InteropServices.DllImport("librfc32u", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcDispatchU")]
        internal extern static RfcResult RfcDispatchU(
System.IntPtr rfchandle);

        [System.Runtime.InteropServices.DllImport("librfc32u", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcGetDataU")]
        internal extern static RfcResult RfcGetDataU(
System.IntPtr rfchandle, 
System.IntPtr parameter, 
System.IntPtr errorInfo);

        [System.Runtime.InteropServices.DllImport("librfc32u", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcInstallFunctionU")]
        internal extern static RfcResult RfcInstallFunctionU(
char[] functionName, 
RfcConnection2.RfcFunctionHandler fp, 
string handlerContext);

        [System.Runtime.InteropServices.DllImport("librfc32u", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcRaiseU")]
        internal extern static RfcResult RfcRaiseU(
System.IntPtr rfchandle, 
string exception);

        [System.Runtime.InteropServices.DllImport("librfc32u", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcSendDataU")]
        internal extern static RfcResult RfcSendDataU(
System.IntPtr rfchandle, 
System.IntPtr parameter, 
System.IntPtr errorInfo);

        /// <summary>
        /// Used by CreateTransactionId in Unicode mode, where the buffer it receives holds UTF-16
        /// text from StringToCoTaskMemUni.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("librfc32u", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcCreateTransIDU")]
        internal extern static RfcResult RfcCreateTransIDU(
System.IntPtr rfchandle, 
System.IntPtr errorInfo);

        /// <summary>
        /// Unicode counterpart used by IndirectCallEx; its rc buffer is likewise UTF-16.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("librfc32u", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcIndirectCallExU")]
        internal extern static RfcResult RfcIndirectCallExU(
System.IntPtr rfchandle, 
string functionName, 
System.IntPtr importParamHandles, 
System.IntPtr exportParamHandles, 
System.IntPtr tableParamHandles);

        [System.Runtime.InteropServices.DllImport("librfc32u", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcConfirmTransIDU")]
        internal extern static RfcResult RfcConfirmTransIDU(
System.IntPtr rfchandle, 
System.IntPtr errorInfo);

        [System.Runtime.InteropServices.DllImport("librfc32u", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcSetSystemTimeoutU")]
        internal extern static RfcResult RfcSetSystemTimeoutU(
int timeout);

        [System.Runtime.InteropServices.DllImport("librfc32u", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "ItAppLineU")]
        internal extern static System.IntPtr ItAppLineU(
System.IntPtr itEntPtr);

        /// <summary>
        /// ItCreateU has the same four-argument shape as ItCreate; CreateItabRow picks it when
        /// useUnicode is set.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("librfc32u", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "ItCreateU")]
        internal extern static System.IntPtr ItCreateU(
string itName, 
uint itLength, 
uint inc, 
uint maxRowsItem);

        [System.Runtime.InteropServices.DllImport("librfc32u", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "ItFillU")]
        internal extern static uint ItFillU(
System.IntPtr itTabptr);

        [System.Runtime.InteropServices.DllImport("librfc32u", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "ItDeleteU")]
        internal extern static uint ItDeleteU(
System.IntPtr itTabptr);

        [System.Runtime.InteropServices.DllImport("librfc32u", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "ItGetLineU")]
        internal extern static System.IntPtr ItGetLineU(
System.IntPtr itTabptr, 
uint at);

        [System.Runtime.InteropServices.DllImport("librfc32u", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "ItLengU")]
        internal extern static uint ItLengU(
System.IntPtr itTabptr);

        [System.Runtime.InteropServices.DllImport("librfc32u", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "ItPutLineU")]
        internal extern static int ItPutLineU(
System.IntPtr itTabptr, 
uint offset, 
System.IntPtr str);

        [System.Runtime.InteropServices.DllImport("librfc32u", CharSet = System.Runtime.InteropServices.CharSet.Ansi, EntryPoint = "RfcResizeXStringU")]
        internal extern static RfcResult RfcResizeXStringU(
ref ErrorTypes.Wy string_, 
int newLength);

        /// <summary>
        /// The sapnwrfc imports use CharSet.Unicode throughout. Each one reports errors through a
        /// ref ErrorInfo structure that is marshaled in and back out, and functions that create
        /// objects return IntPtr handles, with IntPtr.Zero when nothing is created.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcOpenConnection")]
        internal extern static System.IntPtr RfcOpenConnection(
[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] ErrorTypes.Wk[] cParams, 
uint cParams_len, 
ref ErrorTypes.ErrorInfo errorInfo);

        /// <summary>
        /// RfcRegisterServer takes the same parameter array shape as RfcOpenConnection, and returns
        /// a handle.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcRegisterServer")]
        internal extern static System.IntPtr RfcRegisterServer(
[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] ErrorTypes.Wk[] cParams, 
uint cParams_len, 
ref ErrorTypes.ErrorInfo errorInfo);

        /// <summary>
        /// argc and argv come before the parameter array; argv is a single ref string marshaled as
        /// LPWStr.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcStartServer")]
        internal extern static System.IntPtr RfcStartServer(
int argc, 
[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] ref string argv, 
[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] ErrorTypes.Wk[] cParams, 
uint cParams_len, 
ref ErrorTypes.ErrorInfo errorInfo);

        /// <summary>
        /// RfcCloseConnection returns an RfcReturnCode, and the ErrorInfo also carries the detail.
        /// CloseConnection forwards both.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcCloseConnection")]
        internal extern static RfcConnection2.RfcReturnCode RfcCloseConnection(
System.IntPtr rfcHandle, 
ref ErrorTypes.ErrorInfo errorInfo);

        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcResetServerContext")]
        internal extern static RfcConnection2.RfcReturnCode RfcResetServerContext(
System.IntPtr rfcHandle, 
ref ErrorTypes.ErrorInfo errorInfo);

        /// <summary>
        /// The attributes structure is passed by ref, so the native side fills the caller's WN
        /// value directly.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcGetConnectionAttributes")]
        internal extern static RfcConnection2.RfcReturnCode RfcGetConnectionAttributes(
System.IntPtr rfcHandle, 
ref ErrorTypes.WN attributes, 
ref ErrorTypes.ErrorInfo errorInfo);

        /// <summary>
        /// The handle is marked In only, and the timeout passes through as an int.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcListenAndDispatch")]
        internal extern static RfcConnection2.RfcReturnCode RfcListenAndDispatch(
[System.Runtime.InteropServices.In] System.IntPtr rfcHandle, 
int timeout, 
ref ErrorTypes.ErrorInfo errorInfo);

        /// <summary>
        /// RfcInvoke takes a client handle and a function container handle; InvokeFunction forwards
        /// both along with ErrorInfo.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcInvoke")]
        internal extern static RfcConnection2.RfcReturnCode RfcInvoke(
System.IntPtr clientHandle, 
[System.Runtime.InteropServices.In] System.IntPtr data_container, 
ref ErrorTypes.ErrorInfo errorInfo);

        /// <summary>
        /// tid is a char array with no length argument, and GetTransactionId passes the caller's
        /// array as is.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcGetTransactionID")]
        internal extern static RfcConnection2.RfcReturnCode RfcGetTransactionID(
System.IntPtr rfcHandle, 
char[] tid, 
ref ErrorTypes.ErrorInfo errorInfo);

        /// <summary>
        /// destination is a ref string, so it is marshaled to the native side and back.
        /// CreateTransaction passes the caller's reference through, so any change reaches the
        /// caller.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcCreateTransaction")]
        internal extern static System.IntPtr RfcCreateTransaction(
System.IntPtr clientHandle, 
char[] programID, 
ref string destination, 
ref ErrorTypes.ErrorInfo errorInfo);

        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcInvokeInTransaction")]
        internal extern static RfcConnection2.RfcReturnCode RfcInvokeInTransaction(
System.IntPtr clientHandle, 
[System.Runtime.InteropServices.In] System.IntPtr data_container, 
ref ErrorTypes.ErrorInfo errorInfo);

        /// <summary>
        /// RfcSubmitTransaction, RfcConfirmTransaction and RfcDestroyTransaction all take a
        /// transaction handle, such as the one RfcCreateTransaction returns.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcSubmitTransaction")]
        internal extern static RfcConnection2.RfcReturnCode RfcSubmitTransaction(
System.IntPtr transactionHandle, 
ref ErrorTypes.ErrorInfo errorInfo);

        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcConfirmTransaction")]
        internal extern static RfcConnection2.RfcReturnCode RfcConfirmTransaction(
System.IntPtr transactionHandle, 
ref ErrorTypes.ErrorInfo errorInfo);

        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcDestroyTransaction")]
        internal extern static RfcConnection2.RfcReturnCode RfcDestroyTransaction(
System.IntPtr transactionHandle, 
ref ErrorTypes.ErrorInfo errorInfo);

        /// <summary>
        /// The serverFunction delegate becomes a native callback, so it must remain reachable for
        /// as long as the function stays installed.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcInstallServerFunction")]
        internal extern static RfcConnection2.RfcReturnCode RfcInstallServerFunction(
char[] fName, 
[System.Runtime.InteropServices.In] System.IntPtr funcDesc, 
RfcConnection2.RfcServerFunction serverFunction, 
ref ErrorTypes.ErrorInfo errorInfo);

        /// <summary>
        /// Four callbacks are installed for one program ID, and each of them is subject to the same
        /// reachability rule.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcInstallTransactionHandlers")]
        internal extern static RfcConnection2.RfcReturnCode RfcInstallTransactionHandlers(
char[] programID, 
RfcConnection2.RfcOnCheckTransaction checkTransaction, 
RfcConnection2.RfcOnCommitTransaction commitTransaction, 
RfcConnection2.RfcOnRollbackTransaction rollbackTransaction, 
RfcConnection2.RfcOnConfirmTransaction confirmTransaction, 
ref ErrorTypes.ErrorInfo errorInfo);

        /// <summary>
        /// RfcCreateFunction builds a function container from a description handle. Its partner
        /// RfcDestroyFunction takes the container handle back.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcCreateFunction")]
        internal extern static System.IntPtr RfcCreateFunction(
System.IntPtr funcDesc, 
ref ErrorTypes.ErrorInfo errorInfo);

        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcDestroyFunction")]
        internal extern static RfcConnection2.RfcReturnCode RfcDestroyFunction(
System.IntPtr funcHandle, 
ref ErrorTypes.ErrorInfo ErrorInfo);

        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcCreateStructure")]
        internal extern static System.IntPtr RfcCreateStructure(
System.IntPtr typeDesc, 
ref ErrorTypes.ErrorInfo errorInfo);

        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcCloneStructure")]
        internal extern static System.IntPtr RfcCloneStructure(
System.IntPtr structHandle, 
ref ErrorTypes.ErrorInfo errorInfo);

        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcDestroyStructure")]
        internal extern static RfcConnection2.RfcReturnCode RfcDestroyStructure(
System.IntPtr structHandle, 
ref ErrorTypes.ErrorInfo errorInfo);

        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcCreateTable")]
        internal extern static System.IntPtr RfcCreateTable(
System.IntPtr typeDesc, 
ref ErrorTypes.ErrorInfo errorInfo);

        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcCloneTable")]
        internal extern static System.IntPtr RfcCloneTable(
System.IntPtr tableHandle, 
ref ErrorTypes.ErrorInfo errorInfo);

        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcDestroyTable")]
        internal extern static RfcConnection2.RfcReturnCode RfcDestroyTable(
System.IntPtr tableHandle, 
ref ErrorTypes.ErrorInfo errorInfo);

        /// <summary>
        /// Row functions return IntPtr row handles; the three pointer-returning ones report
        /// problems only through ErrorInfo.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcGetCurrentRow")]
        internal extern static System.IntPtr RfcGetCurrentRow(
System.IntPtr tableHandle, 
ref ErrorTypes.ErrorInfo errorInfo);

        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcAppendNewRow")]
        internal extern static System.IntPtr RfcAppendNewRow(
System.IntPtr tableHandle, 
ref ErrorTypes.ErrorInfo errorInfo);

        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcInsertNewRow")]
        internal extern static System.IntPtr RfcInsertNewRow(
System.IntPtr tableHandle, 
ref ErrorTypes.ErrorInfo errorInfo);

        /// <summary>
        /// wa is a raw pointer to the row data, passed through without marshaling.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcAppendRow")]
        internal extern static RfcConnection2.RfcReturnCode RfcAppendRow(
System.IntPtr tableHandle, 
System.IntPtr wa, 
ref ErrorTypes.ErrorInfo errorInfo);

        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcInsertRow")]
        internal extern static RfcConnection2.RfcReturnCode RfcInsertRow(
System.IntPtr tableHandle, 
System.IntPtr wa, 
ref ErrorTypes.ErrorInfo errorInfo);

        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcDeleteAllRows")]
        internal extern static RfcConnection2.RfcReturnCode RfcDeleteAllRows(
System.IntPtr tableHandle, 
ref ErrorTypes.ErrorInfo errorInfo);

        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcMoveToFirstRow")]
        internal extern static RfcConnection2.RfcReturnCode RfcMoveToFirstRow(
System.IntPtr tableHandle, 
ref ErrorTypes.ErrorInfo errorInfo);

        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcMoveToNextRow")]
        internal extern static RfcConnection2.RfcReturnCode RfcMoveToNextRow(
System.IntPtr tableHandle, 
ref ErrorTypes.ErrorInfo errorInfo);

        /// <summary>
        /// rowCount is written back by ref; GetRowCount logs the value afterwards.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcGetRowCount")]
        internal extern static RfcConnection2.RfcReturnCode RfcGetRowCount(
System.IntPtr tableHandle, 
ref uint rowCount, 
ref ErrorTypes.ErrorInfo errorInfo);

        /// <summary>
        /// The value is a char array with an explicit length; RfcGetNum below has the same shape.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcGetChars")]
        internal extern static RfcConnection2.RfcReturnCode RfcGetChars(
System.IntPtr dataContainerHandle, 
string name, 
char[] value, 
uint valueLength, 
ref ErrorTypes.ErrorInfo errorInfo);

        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcGetNum")]
        internal extern static RfcConnection2.RfcReturnCode RfcGetNum(
System.IntPtr dataContainerHandle, 
string name, 
char[] value, 
uint valueLength, 
ref ErrorTypes.ErrorInfo errorInfo);

        /// <summary>
        /// The C# name differs from the entry point RfcGetDate; getDateFn is bound to this method
        /// in InitializeDelegates.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcGetDate")]
        internal extern static RfcConnection2.RfcReturnCode RfcGetNumRfcGetDate(
System.IntPtr dataContainerHandle, 
string name, 
[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string date, 
ref ErrorTypes.ErrorInfo errorInfo);

        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcGetTime")]
        internal extern static RfcConnection2.RfcReturnCode RfcGetTime(
System.IntPtr dataContainerHandle, 
string name, 
[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string timeString, 
ref ErrorTypes.ErrorInfo errorInfo);

        /// <summary>
        /// resultLength comes back by ref, and GetString uses it to cut the logged text.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcGetString")]
        internal extern static RfcConnection2.RfcReturnCode RfcGetString(
System.IntPtr clientHandle, 
string name, 
[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string stringValue, 
uint stringLength, 
ref uint resultLength, 
ref ErrorTypes.ErrorInfo errorInfo);

        /// <summary>
        /// byte arrays are blittable and pinned during the call, so data the native side writes
        /// into byteValue appears in the managed array.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcGetBytes")]
        internal extern static RfcConnection2.RfcReturnCode RfcGetBytes(
System.IntPtr dataContainerHandle, 
string name, 
[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] byteValue, 
uint byteValueLength, 
ref ErrorTypes.ErrorInfo errorInfo);

        /// <summary>
        /// Like RfcGetBytes, with an extra ref resultLength that reports how many bytes the call
        /// produced.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcGetXString")]
        internal extern static RfcConnection2.RfcReturnCode RfcGetXString(
System.IntPtr dataContainerHandle, 
string name, 
[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] byteValue, 
uint byteValueLength, 
ref uint resultLength, 
ref ErrorTypes.ErrorInfo errorInfo);

        /// <summary>
        /// The numeric getters return their value through a ref parameter of the matching width:
        /// int, byte, short or double.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcGetInt")]
        internal extern static RfcConnection2.RfcReturnCode RfcGetInt(
System.IntPtr dataContainerHandle, 
string name, 
ref int intValue, 
ref ErrorTypes.ErrorInfo errorInfo);

        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcGetInt1")]
        internal extern static RfcConnection2.RfcReturnCode RfcGetInt1(
System.IntPtr dataContainerHandle, 
string name, 
ref byte intValue, 
ref ErrorTypes.ErrorInfo errorInfo);

        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcGetInt2")]
        internal extern static RfcConnection2.RfcReturnCode RfcGetInt2(
System.IntPtr dataContainerHandle, 
string name, 
ref short intValue, 
ref ErrorTypes.ErrorInfo errorInfo);

        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcGetFloat")]
        internal extern static RfcConnection2.RfcReturnCode RfcGetFloat(
System.IntPtr dataContainerHandle, 
string name, 
ref double floatValue, 
ref ErrorTypes.ErrorInfo errorInfo);

        /// <summary>
        /// No length is passed, so the size of the supplied array is the only bound the native side
        /// sees.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcGetDecF16")]
        internal extern static RfcConnection2.RfcReturnCode RfcGetDecF16(
System.IntPtr dataContainerHandle, 
string name, 
[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] value, 
ref ErrorTypes.ErrorInfo errorInfo);

        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcGetDecF34")]
        internal extern static RfcConnection2.RfcReturnCode RfcGetDecF34(
System.IntPtr dataContainerHandle, 
string name, 
[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] value, 
ref ErrorTypes.ErrorInfo errorInfo);

        /// <summary>
        /// The structure handle comes back by ref; no data is copied into managed memory.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcGetStructure")]
        internal extern static RfcConnection2.RfcReturnCode RfcGetStructure(
System.IntPtr dataContainerHandle, 
string name, 
ref System.IntPtr structHandle, 
ref ErrorTypes.ErrorInfo errorInfo);

        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcGetTable")]
        internal extern static RfcConnection2.RfcReturnCode RfcGetTable(
System.IntPtr dataContainerHandle, 
string name, 
ref System.IntPtr tableHandle, 
ref ErrorTypes.ErrorInfo errorInfo);

        /// <summary>
        /// stringLengthPtr receives the length by ref; getStringLengthFn is bound to this method.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcGetStringLength")]
        internal extern static RfcConnection2.RfcReturnCode RfcGetStringLength(
System.IntPtr dataContainerHandle, 
string name, 
ref uint stringLengthPtr, 
ref ErrorTypes.ErrorInfo errorInfo);

        /// <summary>
        /// The setters mirror the getters but pass values in by value or as arrays with explicit
        /// lengths.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcSetChars")]
        internal extern static RfcConnection2.RfcReturnCode RfcSetChars(
System.IntPtr dataContainerHandle, 
string name, 
char[] value, 
uint valueLength, 
ref ErrorTypes.ErrorInfo errorInfo);

        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcSetNum")]
        internal extern static RfcConnection2.RfcReturnCode RfcSetNum(
System.IntPtr dataContainerHandle, 
string name, 
char[] value, 
uint valueLength, 
ref ErrorTypes.ErrorInfo errorInfo);

        /// <summary>
        /// stringValue is marshaled as LPWStr along with an explicit length in characters.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcSetString")]
        internal extern static RfcConnection2.RfcReturnCode RfcSetString(
System.IntPtr dataContainerHandle, 
string name, 
[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string stringValue, 
uint stringLength, 
ref ErrorTypes.ErrorInfo errorInfo);

        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcSetDate")]
        internal extern static RfcConnection2.RfcReturnCode RfcSetDate(
System.IntPtr dataContainerHandle, 
string name, 
[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string date, 
ref ErrorTypes.ErrorInfo errorInfo);

        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcSetTime")]
        internal extern static RfcConnection2.RfcReturnCode RfcSetTime(
System.IntPtr dataContainerHandle, 
string name, 
[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string timeString, 
ref ErrorTypes.ErrorInfo errorInfo);

        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcSetBytes")]
        internal extern static RfcConnection2.RfcReturnCode RfcSetBytes(
System.IntPtr dataContainerHandle, 
string name, 
[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] byteValue, 
uint byteValueLength, 
ref ErrorTypes.ErrorInfo errorInfo);

        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcSetXString")]
        internal extern static RfcConnection2.RfcReturnCode RfcSetXString(
System.IntPtr dataContainerHandle, 
string name, 
[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] byteValue, 
uint byteValueLength, 
ref ErrorTypes.ErrorInfo errorInfo);

        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcSetInt")]
        internal extern static RfcConnection2.RfcReturnCode RfcSetInt(
System.IntPtr dataContainerHandle, 
string name, 
int intValue, 
ref ErrorTypes.ErrorInfo errorInfo);

        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcSetInt1")]
        internal extern static RfcConnection2.RfcReturnCode RfcSetInt1(
System.IntPtr dataContainerHandle, 
string name, 
byte intValue, 
ref ErrorTypes.ErrorInfo errorInfo);

        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcSetInt2")]
        internal extern static RfcConnection2.RfcReturnCode RfcSetInt2(
System.IntPtr dataContainerHandle, 
string name, 
short intValue, 
ref ErrorTypes.ErrorInfo errorInfo);

        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcSetFloat")]
        internal extern static RfcConnection2.RfcReturnCode RfcSetFloat(
System.IntPtr dataContainerHandle, 
string name, 
double floatValue, 
ref ErrorTypes.ErrorInfo errorInfo);

        /// <summary>
        /// The decimal setters take raw byte arrays with no length; SetDecF16 and SetDecF34 pad an
        /// empty array to 8 or 16 bytes before calling.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcSetDecF16")]
        internal extern static RfcConnection2.RfcReturnCode RfcSetDecF16(
System.IntPtr dataContainerHandle, 
string name, 
[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] value, 
ref ErrorTypes.ErrorInfo errorInfo);

        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcSetDecF34")]
        internal extern static RfcConnection2.RfcReturnCode RfcSetDecF34(
System.IntPtr dataContainerHandle, 
string name, 
[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] value, 
ref ErrorTypes.ErrorInfo errorInfo);

        /// <summary>
        /// Structures and tables are attached by handle, so only the IntPtr travels across the
        /// call.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcSetStructure")]
        internal extern static RfcConnection2.RfcReturnCode RfcSetStructure(
System.IntPtr dataContainerHandle, 
string name, 
System.IntPtr structHandle, 
ref ErrorTypes.ErrorInfo errorInfo);

        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcSetTable")]
        internal extern static RfcConnection2.RfcReturnCode RfcSetTable(
System.IntPtr dataContainerHandle, 
string name, 
System.IntPtr tableHandle, 
ref ErrorTypes.ErrorInfo errorInfo);

        /// <summary>
        /// RfcGetFunctionDesc looks up a description by name on a connection and returns a handle,
        /// or IntPtr.Zero with ErrorInfo set.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcGetFunctionDesc")]
        internal extern static System.IntPtr RfcGetFunctionDesc(
System.IntPtr connectionHandle, 
string name, 
ref ErrorTypes.ErrorInfo errorInfo);

        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcGetFunctionName")]
        internal extern static RfcConnection2.RfcReturnCode RfcGetFunctionName(
System.IntPtr functionDescHandle, 
char[] name, 
ref ErrorTypes.ErrorInfo errorInfo);

        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcGetFieldCount")]
        internal extern static RfcConnection2.RfcReturnCode RfcGetFieldCount(
System.IntPtr typeHandle, 
ref uint count, 
ref ErrorTypes.ErrorInfo errorInfo);

        /// <summary>
        /// The field description comes back by ref into the caller's WT value.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcGetFieldDescByIndex")]
        internal extern static RfcConnection2.RfcReturnCode RfcGetFieldDescByIndex(
System.IntPtr typeHandle, 
uint index, 
ref ErrorTypes.WT descPtr, 
ref ErrorTypes.ErrorInfo errorInfo);

        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcGetFieldDescByName")]
        internal extern static RfcConnection2.RfcReturnCode RfcGetFieldDescByName(
System.IntPtr typeHandle, 
[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string name, 
ref ErrorTypes.WT descPtr, 
ref ErrorTypes.ErrorInfo errorInfo);

        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcGetTypeDesc")]
        internal extern static System.IntPtr RfcGetTypeDesc(
System.IntPtr connectionHandle, 
[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string typeName, 
ref ErrorTypes.ErrorInfo errorInfo);

        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcDescribeType")]
        internal extern static System.IntPtr RfcDescribeType(
System.IntPtr dataContainerHandle, 
ref ErrorTypes.ErrorInfo errorInfo);

        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcDescribeFunction")]
        internal extern static System.IntPtr RfcDescribeFunction(
System.IntPtr functionDescHandle, 
ref ErrorTypes.ErrorInfo errorInfo);

        /// <summary>
        /// Two lengths come back by ref; GetTypeLength logs only nucLength.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcGetTypeLength")]
        internal extern static RfcConnection2.RfcReturnCode RfcGetTypeLength(
System.IntPtr typeHandle, 
ref uint nucLength, 
ref uint ucLength, 
ref ErrorTypes.ErrorInfo errorInfo);

        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcGetTypeName")]
        internal extern static RfcConnection2.RfcReturnCode RfcGetTypeName(
System.IntPtr typeHandle, 
[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string name, 
ref ErrorTypes.ErrorInfo errorInfo);

        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcCreateFunctionDesc")]
        internal extern static System.IntPtr RfcCreateFunctionDesc(
[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string name, 
ref ErrorTypes.ErrorInfo errorInfo);

        /// <summary>
        /// The count comes back by ref for later index-based lookups through
        /// RfcGetParameterDescByIndex.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcGetParameterCount")]
        internal extern static RfcConnection2.RfcReturnCode RfcGetParameterCount(
System.IntPtr funcDescHandle, 
ref uint count, 
ref ErrorTypes.ErrorInfo errorInfo);

        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcGetParameterDescByIndex")]
        internal extern static RfcConnection2.RfcReturnCode RfcGetParameterDescByIndex(
System.IntPtr funcDescHandle, 
uint index, 
ref ErrorTypes.Wv param, 
ref ErrorTypes.ErrorInfo errorInfo);

        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcGetParameterDescByName")]
        internal extern static RfcConnection2.RfcReturnCode RfcGetParameterDescByName(
System.IntPtr funcDescHandle, 
[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string name, 
ref ErrorTypes.Wv param, 
ref ErrorTypes.ErrorInfo errorInfo);

        [System.Runtime.InteropServices.DllImport("sapnwrfc", CharSet = System.Runtime.InteropServices.CharSet.Unicode, EntryPoint = "RfcDestroyFunctionDesc")]
        internal extern static RfcConnection2.RfcReturnCode RfcDestroyFunctionDesc(
System.IntPtr funcDescHandle, 
ref ErrorTypes.ErrorInfo errorInfo);
        /// <summary>
        /// Drives the mode choices: it selects the librfc32u delegates in the buffer-style
        /// wrappers, halves numBytesEntry in the BCD conversions, doubles values in ScaleTimeout
        /// and selects the library name in LoadNativeLibrary.
        /// </summary>
        protected internal bool useUnicode = false;
        /// <summary>
        /// LoadNativeLibrary reads this flag: true probes sapnwrfc.dll, and false probes
        /// librfc32.dll, or librfc32u.dll when useUnicode is also true.
        /// </summary>
        protected internal bool useRfc32Library = true;

        /// <summary>
        /// Empty means no extra search directory. Otherwise InitializeDelegates passes the path to
        /// ErrorTypes.M if it names a directory, or its parent directory if it names a file. The
        /// value is set through the "LibrfcPath" key of GetConfigValue.
        /// </summary>
        private string librfcPath = "";
        /// <summary>
        /// The four log switches are off by default. Each is set through GetConfigValue and checked
        /// by its Is...Enabled method before any log text is built.
        /// </summary>
        protected internal bool logRawData = false;
        protected internal bool logPerformanceData = false;
        protected internal bool logStructureParse = false;
        protected internal bool logProcess = false;
        /// <summary>
        /// Settings go to the base constructor; no library is touched here, so InitializeDelegates
        /// still has to run before any wrapper can reach native code.
        /// </summary>
        public RfcConnection2(object owner, object settings):
                base(settings) {
        }

        /// <summary>
        /// Handles both reading and writing for five keys. When context.f accepts a key and hG() is
        /// true, the current value comes back as text. Otherwise the field takes the value of hS()
        /// (the path) or hW() (a flag), and the method returns an empty string. Keys none of the
        /// branches claim go to the base class.
        /// </summary>
        protected internal override string GetConfigValue(ColumnContext context) {
            string RETURN_VALUE;
            // The names are tested in a fixed order, and the first match wins, so each call
            // touches at most one field.
            if(context.f("LibrfcPath")) {
                if(context.hG()) {
                    RETURN_VALUE = librfcPath;
                } else {
                    // The path is stored exactly as given. A path that does not exist is not
                    // caught here; it surfaces later when InitializeDelegates calls
                    // File.GetAttributes on it.
                    librfcPath = context.hS();
                    RETURN_VALUE = "";
                }
            } else if(context.f("LogRawData")) {
                if(context.hG()) {
                    // Flags read back as the literals "True" or "False"; for example, logRawData
                    // set to true returns "True".
                    RETURN_VALUE = (logRawData ? "True" : "False");
                } else {
                    logRawData = context.hW();
                    RETURN_VALUE = "";
                }
            } else if(context.f("LogPerformanceData")) {
                if(context.hG()) {
                    RETURN_VALUE = (logPerformanceData ? "True" : "False");
                } else {
                    logPerformanceData = context.hW();
                    RETURN_VALUE = "";
                }
            } else if(context.f("LogStructureParse")) {
                if(context.hG()) {
                    RETURN_VALUE = (logStructureParse ? "True" : "False");
                } else {
                    logStructureParse = context.hW();
                    RETURN_VALUE = "";
                }
            } else if(context.f("LogProcess")) {
                if(context.hG()) {
                    RETURN_VALUE = (logProcess ? "True" : "False");
                } else {
                    logProcess = context.hW();
                    RETURN_VALUE = "";
                }
            } else {
                // Any key not handled above goes to the base class unchanged.
                RETURN_VALUE = base.GetConfigValue(context);
            }
            return RETURN_VALUE;
        }

        /// <summary>
        /// DateTime ticks are 100-nanosecond units, so dividing by 10000 gives whole milliseconds
        /// since 0001-01-01 in local time. Integer division drops the remainder; for example,
        /// 25,000 ticks give 2. Because the value uses local time, the difference between two calls
        /// can jump when the clock or daylight saving changes.
        /// </summary>
        public static long CurrentMillis() {
            long RETURN_VALUE = System.DateTime.Now.Ticks / 10000L;
            return RETURN_VALUE;
        }

        /// <summary>
        /// The performance, structure, process and raw-data log paths all end here. This base
        /// version discards the text, so no log output appears unless an overriding class writes it
        /// somewhere.
        /// </summary>
        public virtual void WriteLog(string message) {
        }

        /// <summary>
        /// Doubles the value in Unicode mode and returns it unchanged otherwise; for example, 30
        /// becomes 60 with useUnicode set and stays 30 without it. Under default unchecked
        /// arithmetic, inputs above 1073741823 wrap to negative numbers when doubled.
        /// </summary>
        protected internal int ScaleTimeout(int timeout) {
            int RETURN_VALUE;
            if(useUnicode) {
                timeout *= 2;
            }
            RETURN_VALUE = timeout;
            return RETURN_VALUE;
        }

        /// <summary>
        /// WriteRawLog checks this value again, so raw log lines need logRawData to be true both at
        /// the wrapper and inside WriteRawLog.
        /// </summary>
        public bool IsRawLogEnabled() {
            bool RETURN_VALUE = logRawData;
            return RETURN_VALUE;
        }

        public bool IsPerformanceLogEnabled() {
            bool RETURN_VALUE = logPerformanceData;
            return RETURN_VALUE;
        }

        /// <summary>
        /// Returns at once when performance logging is off, so no builder is created. Otherwise the
        /// builder receives message, processName, " time cost: ", timeCost and " milliseconds." in
        /// that order, with nothing added between message and processName, and the result of
        /// builder.w() goes to WriteLog.
        /// </summary>
        public void LogPerformance(string message, string processName, long timeCost) {
            RfcTraceBuilder builder;
            if(!this.IsPerformanceLogEnabled()) {
                return ;
            }
            builder = new RfcTraceBuilder();
            builder.e(message);
            builder.e(processName);
            builder.e(" time cost: ");
            builder.H(timeCost);
            builder.e(" milliseconds.");
            WriteLog(builder.w());
        }

        public bool IsStructureLogEnabled() {
            bool RETURN_VALUE = logStructureParse;
            return RETURN_VALUE;
        }

        /// <summary>
        /// Skipped unless logStructureParse is set. The text is a fixed sequence of tab-separated
        /// labels and values: structure type, column name, offset, length, decimals and exid. The
        /// three ints go to builder.w and the exid char to builder.f, each after its label.
        /// </summary>
        public void LogStructureParse(string structureType, string column, int offset, int length, int decimals, char exid) {
            RfcTraceBuilder builder;
            if(!this.IsStructureLogEnabled()) {
                return ;
            }
            builder = new RfcTraceBuilder();
            builder.e("StructureParse\tstructure type: ");
            builder.e(structureType);
            builder.e("\tcolumn name: ");
            builder.e(column);
            builder.e("\toffset: ");
            builder.w(offset);
            builder.e("\tlength: ");
            builder.w(length);
            builder.e("\tdecimals: ");
            builder.w(decimals);
            builder.e("\texid: ");
            builder.f(exid);
            WriteLog(builder.w());
        }

        public bool IsProcessLogEnabled() {
            bool RETURN_VALUE = logProcess;
            return RETURN_VALUE;
        }

        /// <summary>
        /// Gated by logProcess. The line is "Process:" followed by a tab and then the process text.
        /// </summary>
        public void LogProcess(string process) {
            RfcTraceBuilder builder;
            if(!this.IsProcessLogEnabled()) {
                return ;
            }
            builder = new RfcTraceBuilder();
            builder.e("Process:\t");
            builder.e(process);
            WriteLog(builder.w());
        }

        /// <summary>
        /// Must run before any wrapper does real work, because every delegate field stays null
        /// until then. The fields are static, so one call fills them for every instance, and
        /// repeated calls simply bind the same methods again. When librfcPath is set, its directory
        /// is first passed to ErrorTypes.M.
        /// </summary>
        protected void InitializeDelegates() {
            string directoryName;
            // An empty path skips the directory step entirely.
            if(librfcPath.Length > 0) {
                directoryName = "";
                // File.GetAttributes throws when the path does not exist, so a wrong LibrfcPath
                // setting fails here before any delegate is bound.
                if((File.GetAttributes(librfcPath) & FileAttributes.Directory) == FileAttributes.Directory) {
                    directoryName = librfcPath;
                } else {
                    // A file path contributes its folder; for example, lib\sapnwrfc.dll gives lib.
                    // A bare file name gives an empty string, so the next check skips
                    // ErrorTypes.M.
                    directoryName = Path.GetDirectoryName(librfcPath);
                }
                if(directoryName.Length > 0) {
                    ErrorTypes.M(directoryName);
                }
            }
            // Each assignment wraps a static extern method in a delegate and stores it in the
            // shared field. Wrappers later choose between this ANSI group and the U group below
            // according to useUnicode.
            abortFn = RfcAbort;
            closeFn = RfcClose;
            getAttributesFn = RfcGetAttributes;
            lastErrorExFn = RfcLastErrorEx;
            openExFn = RfcOpenEx;
            isValidHandleFn = RfcIsValidHandle;
            setSystemTimeoutFn = RfcSetSystemTimeout;
            convertBcdToCharFn = RfcConvertBcdToChar;
            convertCharToBcdFn = RfcConvertCharToBcd;
            resizeXStringFn = RfcResizeXString;
            callReceiveFn = RfcCallReceive;
            createTransIdFn = RfcCreateTransID;
            indirectCallExFn = RfcIndirectCallEx;
            confirmTransIdFn = RfcConfirmTransID;
            acceptExtFn = RfcAcceptExt;
            listenFn = RfcListen;
            installTransactionControlFn = RfcInstallTransactionControl2;
            getCallInfoFn = RfcGetCallInfo;
            dispatchFn = RfcDispatch;
            getDataFn = RfcGetData;
            installFunctionFn = RfcInstallFunction;
            raiseFn = RfcRaise;
            sendDataFn = RfcSendData;
            itAppLineFn = ItAppLine;
            itCreateFn = ItCreate;
            itFillFn = ItFill;
            itDeleteFn = ItDelete;
            itGetLineFn = ItGetLine;
            itLengFn = ItLeng;
            itPutLineFn = ItPutLine;
            itLengthRowFn = ItLengthRow;
            itUpdateRowFn = ItUpdateRow;
            itDeleteRowFn = ItDeleteRow;
            itAppendRowFn = ItAppendRow;
            // Unicode bindings: there is one for each ANSI field above, 34 in each group, so
            // switching useUnicode at run time needs no rebinding.
            abortUFn = RfcAbortU;
            closeUFn = RfcCloseU;
            getAttributesUFn = RfcGetAttributesU;
            lastErrorExUFn = RfcLastErrorExU;
            openExUFn = RfcOpenExU;
            isValidHandleUFn = RfcIsValidHandleU;
            setSystemTimeoutUFn = RfcSetSystemTimeoutU;
            convertBcdToCharUFn = RfcConvertBcdToCharU;
            convertCharToBcdUFn = RfcConvertCharToBcdU;
            resizeXStringUFn = RfcResizeXStringU;
            callReceiveUFn = RfcCallReceiveU;
            createTransIdUFn = RfcCreateTransIDU;
            indirectCallExUFn = RfcIndirectCallExU;
            confirmTransIdUFn = RfcConfirmTransIDU;
            acceptExtUFn = RfcAcceptExtU;
            listenUFn = RfcListenU;
            installTransactionControlUFn = RfcInstallTransactionControl2U;
            getCallInfoUFn = RfcGetCallInfoU;
            dispatchUFn = RfcDispatchU;
            getDataUFn = RfcGetDataU;
            installFunctionUFn = RfcInstallFunctionU;
            raiseUFn = RfcRaiseU;
            sendDataUFn = RfcSendDataU;
            itAppLineUFn = ItAppLineU;
            itCreateUFn = ItCreateU;
            itFillUFn = ItFillU;
            itDeleteUFn = ItDeleteU;
            itGetLineUFn = ItGetLineU;
            itLengUFn = ItLengU;
            itPutLineUFn = ItPutLineU;
            itLengthRowUFn = ItLengthRowU;
            itUpdateRowUFn = ItUpdateRowU;
            itDeleteRowUFn = ItDeleteRowU;
            itAppendRowUFn = ItAppendRowU;
            // sapnwrfc bindings have no U-suffixed twin; the wrappers that use them do not consult
            // useUnicode.
            openConnectionFn = RfcOpenConnection;
            registerServerFn = RfcRegisterServer;
            startServerFn = RfcStartServer;
            closeConnectionFn = RfcCloseConnection;
            resetServerContextFn = RfcResetServerContext;
            getConnectionAttributesFn = RfcGetConnectionAttributes;
            listenAndDispatchFn = RfcListenAndDispatch;
            invokeFn = RfcInvoke;
            getTransactionIdFn = RfcGetTransactionID;
            createTransactionFn = RfcCreateTransaction;
            invokeInTransactionFn = RfcInvokeInTransaction;
            submitTransactionFn = RfcSubmitTransaction;
            confirmTransactionFn = RfcConfirmTransaction;
            destroyTransactionFn = RfcDestroyTransaction;
            createFunctionFn = RfcCreateFunction;
            destroyFunctionFn = RfcDestroyFunction;
            createStructureFn = RfcCreateStructure;
            cloneStructureFn = RfcCloneStructure;
            destroyStructureFn = RfcDestroyStructure;
            createTableFn = RfcCreateTable;
            cloneTableFn = RfcCloneTable;
            destroyTableFn = RfcDestroyTable;
            getCurrentRowFn = RfcGetCurrentRow;
            appendNewRowFn = RfcAppendNewRow;
            insertNewRowFn = RfcInsertNewRow;
            appendRowFn = RfcAppendRow;
            insertRowFn = RfcInsertRow;
            deleteAllRowsFn = RfcDeleteAllRows;
            moveToFirstRowFn = RfcMoveToFirstRow;
            moveToNextRowFn = RfcMoveToNextRow;
            getRowCountFn = RfcGetRowCount;
            getCharsFn = RfcGetChars;
            getNumFn = RfcGetNum;
            // getDateFn takes RfcGetNumRfcGetDate, the import whose entry point is RfcGetDate.
            getDateFn = RfcGetNumRfcGetDate;
            getTimeFn = RfcGetTime;
            getStringFn = RfcGetString;
            getBytesFn = RfcGetBytes;
            getXStringFn = RfcGetXString;
            getIntFn = RfcGetInt;
            getInt1Fn = RfcGetInt1;
            getInt2Fn = RfcGetInt2;
            getFloatFn = RfcGetFloat;
            getDecF16Fn = RfcGetDecF16;
            getDecF34Fn = RfcGetDecF34;
            getStructureFn = RfcGetStructure;
            getTableFn = RfcGetTable;
            getStringLengthFn = RfcGetStringLength;
            setCharsFn = RfcSetChars;
            setNumFn = RfcSetNum;
            setStringFn = RfcSetString;
            setDateFn = RfcSetDate;
            setTimeFn = RfcSetTime;
            setBytesFn = RfcSetBytes;
            setXStringFn = RfcSetXString;
            setIntFn = RfcSetInt;
            setInt1Fn = RfcSetInt1;
            setInt2Fn = RfcSetInt2;
            setFloatFn = RfcSetFloat;
            setDecF16Fn = RfcSetDecF16;
            setDecF34Fn = RfcSetDecF34;
            setStructureFn = RfcSetStructure;
            setTableFn = RfcSetTable;
            getFunctionDescFn = RfcGetFunctionDesc;
            getFunctionNameFn = RfcGetFunctionName;
            getFieldCountFn = RfcGetFieldCount;
            getFieldDescByIndexFn = RfcGetFieldDescByIndex;
            getFieldDescByNameFn = RfcGetFieldDescByName;
            getTypeDescFn = RfcGetTypeDesc;
            describeTypeFn = RfcDescribeType;
            describeFunctionFn = RfcDescribeFunction;
            getTypeLengthFn = RfcGetTypeLength;
            getTypeNameFn = RfcGetTypeName;
            createFunctionDescFn = RfcCreateFunctionDesc;
            getParameterCountFn = RfcGetParameterCount;
            getParameterDescByIndexFn = RfcGetParameterDescByIndex;
            getParameterDescByNameFn = RfcGetParameterDescByName;
            destroyFunctionDescFn = RfcDestroyFunctionDesc;
            installServerFunctionFn = RfcInstallServerFunction;
            installTransactionHandlersFn = RfcInstallTransactionHandlers;
        }

        /// <summary>
        /// This is the buffer-style round trip. It picks the ANSI or Unicode RfcIsValidHandle
        /// delegate and returns result 3 without touching dataStruct when that delegate is unset.
        /// Otherwise it copies dataStruct into unmanaged memory, calls the delegate, copies the
        /// block back and rebuilds dataStruct, so native writes reach the caller through the ref
        /// parameter.
        /// </summary>
        protected RfcConnection2.RfcResult InvokeWithBuffer(System.IntPtr rfchandle, ref ErrorTypes.ph dataStruct) {
            RfcIsValidHandleFn handler = isValidHandleFn;
            byte[] buffer;
            System.IntPtr bufferPtr;
            RfcResult result;
            if(useUnicode) {
                handler = isValidHandleUFn;
            }
            if(handler == null) {
                return (RfcResult)
3;
            }
            // The byte array that RfcMarshalHelper.N returns for dataStruct and the current mode
            // sets the exact size of the unmanaged block.
            buffer = RfcMarshalHelper.N(dataStruct, useUnicode);
            bufferPtr = Marshal.AllocHGlobal(buffer.Length);
            Marshal.Copy(buffer, 0, bufferPtr, buffer.Length);
            result = handler(rfchandle, bufferPtr);
            // The bytes must be copied back before FreeHGlobal, because anything the native call
            // wrote lives only in the unmanaged block.
            Marshal.Copy(bufferPtr, buffer, 0, buffer.Length);
            Marshal.FreeHGlobal(bufferPtr);
            // RfcMarshalHelper.x rebuilds dataStruct from the copied-back bytes; without this
            // step, the caller's structure would not reflect the native call.
            RfcMarshalHelper.x(buffer, ref dataStruct, useUnicode);
            return result;
        }

        /// <summary>
        /// Sends the function text to the ANSI or Unicode RfcAbort import. When neither delegate is
        /// bound, the method returns without any sign that nothing was sent.
        /// </summary>
        protected void AbortWithMessage(System.IntPtr errorInfoPtr, string function) {
            RfcAbortFn handler = abortFn;
            if(useUnicode) {
                handler = abortUFn;
            }
            if(handler == null) {
                return ;
            }
            handler(errorInfoPtr, function);
        }

        /// <summary>
        /// Selects the delegate the same way as AbortWithMessage; with no bound delegate, the call
        /// does nothing.
        /// </summary>
        protected void CloseHandle(System.IntPtr errorInfoPtr) {
            RfcCloseFn handler = closeFn;
            if(useUnicode) {
                handler = closeUFn;
            }
            if(handler == null) {
                return ;
            }
            handler(errorInfoPtr);
        }

        /// <summary>
        /// Follows the same round trip as InvokeWithBuffer, using RfcMarshalHelper.u and q for the
        /// pM structure. It returns 1 without touching func when no delegate is bound.
        /// </summary>
        protected int GetAttributesBuffer(System.IntPtr rfchandle, ref ErrorTypes.pM func) {
            RfcGetAttributesFn handler = getAttributesFn;
            byte[] buffer;
            System.IntPtr bufferPtr;
            int result;
            if(useUnicode) {
                handler = getAttributesUFn;
            }
            if(handler == null) {
                return 1;
            }
            buffer = RfcMarshalHelper.u(func, useUnicode);
            bufferPtr = Marshal.AllocHGlobal(buffer.Length);
            Marshal.Copy(buffer, 0, bufferPtr, buffer.Length);
            result = handler(rfchandle, bufferPtr);
            Marshal.Copy(bufferPtr, buffer, 0, buffer.Length);
            Marshal.FreeHGlobal(bufferPtr);
            RfcMarshalHelper.q(buffer, ref func, useUnicode);
            return result;
        }

        /// <summary>
        /// No connection handle goes to the native side; only the pointer to the marshaled
        /// dataStruct does. It returns 0 when no delegate is bound, and a native call can also
        /// return 0.
        /// </summary>
        protected int LastErrorBuffer(ref ErrorTypes.ph dataStruct) {
            RfcLastErrorExFn handler = lastErrorExFn;
            byte[] buffer;
            System.IntPtr bufferPtr;
            int result;
            if(useUnicode) {
                handler = lastErrorExUFn;
            }
            if(handler == null) {
                return 0;
            }
            buffer = RfcMarshalHelper.N(dataStruct, useUnicode);
            bufferPtr = Marshal.AllocHGlobal(buffer.Length);
            Marshal.Copy(buffer, 0, bufferPtr, buffer.Length);
            result = handler(bufferPtr);
            Marshal.Copy(bufferPtr, buffer, 0, buffer.Length);
            Marshal.FreeHGlobal(bufferPtr);
            RfcMarshalHelper.x(buffer, ref dataStruct, useUnicode);
            return result;
        }

        /// <summary>
        /// Opens a connection with servername as the connection string and dataStruct as the error
        /// buffer. IntPtr.Zero comes back both when no delegate is bound and when the native open
        /// returns it, so the result alone does not tell the two cases apart.
        /// </summary>
        protected System.IntPtr OpenBuffer(string servername, ref ErrorTypes.ph dataStruct) {
            RfcOpenExFn handler = openExFn;
            if(useUnicode) {
                handler = openExUFn;
            }
            if(handler == null) {
                return System.IntPtr.Zero;
            }
            byte[] buffer = RfcMarshalHelper.N(dataStruct, useUnicode);
            // bufferCopy refers to the same array as buffer and is not a copy, so the copy-back
            // below fills the array that RfcMarshalHelper.x later reads.
            byte[] bufferCopy = buffer;
            System.IntPtr bufferPtr = Marshal.AllocHGlobal(bufferCopy.Length);
            Marshal.Copy(bufferCopy, 0, bufferPtr, bufferCopy.Length);
            System.IntPtr result = handler(servername, bufferPtr);
            Marshal.Copy(bufferPtr, bufferCopy, 0, bufferCopy.Length);
            Marshal.FreeHGlobal(bufferPtr);
            RfcMarshalHelper.x(buffer, ref dataStruct, useUnicode);
            return result;
        }

        /// <summary>
        /// In Unicode mode numBytesEntry is halved before the call; for example, 20 becomes 10, and
        /// odd values round down, so 21 also becomes 10. It returns -1 without calling when no
        /// delegate is bound. The other arguments go through in the caller's order.
        /// </summary>
        public int ConvertCharToBcd(byte[] input, int numPackedBytes, int length, byte[] output, int numBytesEntry) {
            RfcConvertCharToBcdFn handler = convertBcdToCharFn;
            if(useUnicode) {
                handler = convertBcdToCharUFn;
                numBytesEntry /= 2;
            }
            if(handler == null) {
                return  - 1;
            }
            return handler(input, numPackedBytes, length, output, numBytesEntry);
        }

        /// <summary>
        /// Halves numBytesEntry in Unicode mode just as ConvertCharToBcd does. length is passed by
        /// ref, so the native value reaches the caller; with no bound delegate the method returns
        /// -1 and leaves length untouched.
        /// </summary>
        public int ConvertBcdToChar(byte[] input, int numBytesEntry, ref int length, byte[] output, int numPackedBytes) {
            RfcConvertBcdToCharFn handler = convertCharToBcdFn;
            if(useUnicode) {
                handler = convertCharToBcdUFn;
                numBytesEntry /= 2;
            }
            if(handler == null) {
                return  - 1;
            }
            return handler(input, numBytesEntry, ref length, output, numPackedBytes);
        }

        /// <summary>
        /// Passes the Wy value by ref straight to the selected import and returns result 3 when
        /// none is bound.
        /// </summary>
        public RfcConnection2.RfcResult ResizeXString(ref ErrorTypes.Wy string_, int newLength) {
            RfcResizeXStringFn handler = resizeXStringFn;
            if(useUnicode) {
                handler = resizeXStringUFn;
            }
            if(handler == null) {
                return (RfcResult)
3;
            }
            return handler(ref string_, newLength);
        }

        /// <summary>
        /// Marshals the import and export arrays with RfcMarshalHelper.Y and the table array with R
        /// into three separate unmanaged blocks, then calls the selected RfcCallReceive import.
        /// Afterwards it copies all three blocks back, frees them and rebuilds the arrays with O
        /// and e, so native changes reach the caller's ref arrays. It returns result 3 and leaves
        /// error unchanged when nothing is bound.
        /// </summary>
        protected RfcConnection2.RfcResult CallReceive(System.IntPtr rfchandle, string functionName, ref ErrorTypes.pj[] impParams, ref ErrorTypes.pj[] expParams, ref ErrorTypes.pz[] tabParams, ref string error) {
            RfcCallReceiveFn handler = callReceiveFn;
            byte[] importBytes;
            byte[] exportBytes;
            byte[] tableBytes;
            System.IntPtr importPtr;
            System.IntPtr exportPtr;
            System.IntPtr tablePtr;
            System.IntPtr errorPtr;
            RfcResult result;
            if(useUnicode) {
                handler = callReceiveUFn;
            }
            if(handler == null) {
                return (RfcResult)
3;
            }
            importBytes = RfcMarshalHelper.Y(impParams);
            exportBytes = RfcMarshalHelper.Y(expParams);
            tableBytes = RfcMarshalHelper.R(tabParams);
            importPtr = Marshal.AllocHGlobal(importBytes.Length);
            exportPtr = Marshal.AllocHGlobal(exportBytes.Length);
            tablePtr = Marshal.AllocHGlobal(tableBytes.Length);
            Marshal.Copy(importBytes, 0, importPtr, importBytes.Length);
            Marshal.Copy(exportBytes, 0, exportPtr, exportBytes.Length);
            Marshal.Copy(tableBytes, 0, tablePtr, tableBytes.Length);
            // The pointer starts at IntPtr.Zero so that an untouched value reads back as no error
            // text.
            errorPtr =  System.IntPtr.Zero;
            result = handler(rfchandle, functionName, importPtr, exportPtr, tablePtr, ref errorPtr);
            // All three copies back happen before any FreeHGlobal; the blocks are independent, so
            // their order does not matter.
            Marshal.Copy(importPtr, importBytes, 0, importBytes.Length);
            Marshal.Copy(exportPtr, exportBytes, 0, exportBytes.Length);
            Marshal.Copy(tablePtr, tableBytes, 0, tableBytes.Length);
            Marshal.FreeHGlobal(importPtr);
            Marshal.FreeHGlobal(exportPtr);
            Marshal.FreeHGlobal(tablePtr);
            RfcMarshalHelper.O(importBytes, ref impParams);
            RfcMarshalHelper.O(exportBytes, ref expParams);
            RfcMarshalHelper.e(tableBytes, ref tabParams);
            // PtrToStringUni and PtrToStringAnsi return null for IntPtr.Zero, so error becomes
            // null when the native call leaves the pointer unset. The text is copied into a
            // managed string, and the pointer is not freed here.
            if(useUnicode) {
                error = Marshal.PtrToStringUni(errorPtr);
            } else {
                error = Marshal.PtrToStringAnsi(errorPtr);
            }
            return result;
        }

        /// <summary>
        /// This timeout is process-wide and takes no connection handle. It returns result 3 when
        /// unbound, and the value passes through without ScaleTimeout.
        /// </summary>
        protected RfcConnection2.RfcResult SetSystemTimeout(int timeout) {
            RfcListenFn handler = setSystemTimeoutFn;
            if(useUnicode) {
                handler = setSystemTimeoutUFn;
            }
            if(handler == null) {
                return (RfcResult)
3;
            }
            return handler(timeout);
        }

        /// <summary>
        /// funcname is both the input and the output buffer. Its characters are copied into
        /// CoTaskMem as UTF-16 or ANSI according to the mode, with a terminator; the native call
        /// may overwrite that memory, and the text read back is copied into the same array, so the
        /// array's length never changes. In Unicode mode exactly funcname.Length characters come
        /// back; for example, a 24-char array receives 24 chars.
        /// </summary>
        protected RfcConnection2.RfcResult CreateTransactionId(System.IntPtr rfchandle, ref char[] funcname) {
            RfcGetCallInfoUFn handler = createTransIdFn;
            if(useUnicode) {
                handler = createTransIdUFn;
            }
            if(handler == null) {
                return (RfcResult)
3;
            }
            string text = new string(funcname);
            System.IntPtr textPtr =  System.IntPtr.Zero;
            if(useUnicode) {
                textPtr = Marshal.StringToCoTaskMemUni(text);
            } else {
                textPtr = Marshal.StringToCoTaskMemAnsi(text);
            }
            RfcResult result = handler(rfchandle, textPtr);
            if(useUnicode) {
                text = Marshal.PtrToStringUni(textPtr, funcname.Length);
            } else {
                text = Marshal.PtrToStringAnsi(textPtr, funcname.Length);
            }
            // The memory is freed after the read-back and before CopyTo, which only touches the
            // managed string and array.
            Marshal.FreeCoTaskMem(textPtr);
            text.CopyTo(0, funcname, 0, text.Length);
            return result;
        }

        /// <summary>
        /// Works like CallReceive, but with one parameter array instead of separate import and
        /// export arrays. It adds the char buffer rc, which makes the same CoTaskMem round trip as
        /// funcname in CreateTransactionId. It returns result 3 without touching any argument when
        /// unbound.
        /// </summary>
        protected RfcConnection2.RfcResult IndirectCallEx(System.IntPtr rfchandle, string funcname, ref ErrorTypes.pj[] parameters, ref ErrorTypes.pz[] tabParams, ref char[] rc) {
            RfcIndirectCallExFn handler = indirectCallExFn;
            if(useUnicode) {
                handler = indirectCallExUFn;
            }
            if(handler == null) {
                return (RfcResult)
3;
            }
            byte[] parameterBytes = RfcMarshalHelper.Y(parameters);
            // parameterBuffer and tableBuffer refer to the same arrays as parameterBytes and
            // tableBytes, so the copies back from unmanaged memory are exactly what O and e read
            // at the end.
            byte[] parameterBuffer = parameterBytes;
            byte[] tableBytes = RfcMarshalHelper.R(tabParams);
            byte[] tableBuffer = tableBytes;
            System.IntPtr parameterPtr = Marshal.AllocHGlobal(parameterBuffer.Length);
            System.IntPtr tablePtr = Marshal.AllocHGlobal(tableBuffer.Length);
            Marshal.Copy(parameterBuffer, 0, parameterPtr, parameterBuffer.Length);
            Marshal.Copy(tableBuffer, 0, tablePtr, tableBuffer.Length);
            string text = new string(rc);
            System.IntPtr textPtr =  System.IntPtr.Zero;
            if(useUnicode) {
                textPtr = Marshal.StringToCoTaskMemUni(text);
            } else {
                textPtr = Marshal.StringToCoTaskMemAnsi(text);
            }
            RfcResult result = handler(rfchandle, funcname, parameterPtr, tablePtr, textPtr);
            Marshal.Copy(parameterPtr, parameterBuffer, 0, parameterBuffer.Length);
            Marshal.Copy(tablePtr, tableBuffer, 0, tableBuffer.Length);
            if(useUnicode) {
                text = Marshal.PtrToStringUni(textPtr, rc.Length);
            } else {
                text = Marshal.PtrToStringAnsi(textPtr, rc.Length);
            }
            Marshal.FreeHGlobal(parameterPtr);
            Marshal.FreeHGlobal(tablePtr);
            Marshal.FreeCoTaskMem(textPtr);
            // rc keeps its length. In Unicode mode all rc.Length characters are replaced with what
            // the native call left in the buffer.
            text.CopyTo(0, rc, 0, text.Length);
            // The arrays are rebuilt only after every unmanaged block is freed, because from here
            // on only the managed copies are read.
            RfcMarshalHelper.O(parameterBytes, ref parameters);
            RfcMarshalHelper.e(tableBytes, ref tabParams);
            return result;
        }

        /// <summary>
        /// Same in-and-out char buffer routine as CreateTransactionId, driven by the
        /// confirmTransIdFn or confirmTransIdUFn delegate.
        /// </summary>
        protected RfcConnection2.RfcResult ConfirmTransactionId(System.IntPtr rfchandle, ref char[] funcname) {
            RfcCreateTransIdFn handler = confirmTransIdFn;
            if(useUnicode) {
                handler = confirmTransIdUFn;
            }
            if(handler == null) {
                return (RfcResult)
3;
            }
            string text = new string(funcname);
            System.IntPtr textPtr =  System.IntPtr.Zero;
            if(useUnicode) {
                textPtr = Marshal.StringToCoTaskMemUni(text);
            } else {
                textPtr = Marshal.StringToCoTaskMemAnsi(text);
            }
            RfcResult result = handler(rfchandle, textPtr);
            if(useUnicode) {
                text = Marshal.PtrToStringUni(textPtr, funcname.Length);
            } else {
                text = Marshal.PtrToStringAnsi(textPtr, funcname.Length);
            }
            Marshal.FreeCoTaskMem(textPtr);
            text.CopyTo(0, funcname, 0, text.Length);
            return result;
        }

        /// <summary>
        /// Passes rfchandle as the only argument of the selected ItAppLine delegate. IntPtr.Zero
        /// comes back when no delegate is bound.
        /// </summary>
        protected System.IntPtr GetCallInfoHandle(System.IntPtr rfchandle) {
            ItAppLineFn handler = itAppLineFn;
            if(useUnicode) {
                handler = itAppLineUFn;
            }
            if(handler == null) {
                return  System.IntPtr.Zero;
            }
            return handler(rfchandle);
        }

        /// <summary>
        /// Forwards name, maxRows and Increment as the first three native arguments and fixes the
        /// fourth at 0. It returns IntPtr.Zero when no delegate is bound.
        /// </summary>
        protected System.IntPtr CreateItabRow(string name, uint maxRows, uint Increment) {
            ItCreateFn handler = itCreateFn;
            if(useUnicode) {
                handler = itCreateUFn;
            }
            if(handler == null) {
                return  System.IntPtr.Zero;
            }
            return handler(name, maxRows, Increment, 0);
        }

        /// <summary>
        /// Returns -1 when no delegate is bound. Otherwise the unsigned native result is cast to
        /// int, so values above int.MaxValue turn negative; for example, 4294967295 comes out as
        /// -1, the same value as the unbound case.
        /// </summary>
        protected int ItabLength(System.IntPtr tabPtr) {
            ItDeleteFn handler = itDeleteFn;
            if(useUnicode) {
                handler = itDeleteUFn;
            }
            if(handler == null) {
                return  - 1;
            }
            return (int)handler(tabPtr);
        }

        /// <summary>
        /// The row index passes through unchanged, and IntPtr.Zero comes back when no delegate is
        /// bound.
        /// </summary>
        protected System.IntPtr GetItabLine(System.IntPtr tabPtr, uint Rowcount) {
            ItGetLineFn handler = itGetLineFn;
            if(useUnicode) {
                handler = itGetLineUFn;
            }
            if(handler == null) {
                return  System.IntPtr.Zero;
            }
            return handler(tabPtr, Rowcount);
        }

        /// <summary>
        /// Returns -1 when no delegate is bound, and otherwise the native int result as is.
        /// </summary>
        protected int PutItabLine(System.IntPtr tabPtr, uint Row, System.IntPtr entPtr) {
            ItPutLineFn handler = itPutLineFn;
            if(useUnicode) {
                handler = itPutLineUFn;
            }
            if(handler == null) {
                return  - 1;
            }
            return handler(tabPtr, Row, entPtr);
        }

        /// <summary>
        /// Calls sapnwrfc with no useUnicode choice. When the delegate is unbound,
        /// SetNullHandlerError fills errorInfo and IntPtr.Zero is returned, so callers can learn
        /// the reason from errorInfo instead of only testing the handle.
        /// </summary>
        public System.IntPtr OpenConnection(ref ErrorTypes.Wk[] cParams, uint cParams_len, ref ErrorTypes.ErrorInfo errorInfo) {
            if(openConnectionFn == null) {
                this.SetNullHandlerError(ref errorInfo);
                return  System.IntPtr.Zero;
            }
            return openConnectionFn(cParams, cParams_len, ref errorInfo);
        }

        /// <summary>
        /// When unbound, the method returns code 26, which is the same value SetNullHandlerError
        /// stores in errorInfo.Q, so the return code and errorInfo agree. The other code-returning
        /// sapnwrfc wrappers follow this pattern.
        /// </summary>
        public RfcConnection2.RfcReturnCode CloseConnection(System.IntPtr rfcHandle, ref ErrorTypes.ErrorInfo errorInfo) {
            if(closeConnectionFn == null) {
                this.SetNullHandlerError(ref errorInfo);
                return (RfcReturnCode)
26;
            }
            return closeConnectionFn(rfcHandle, ref errorInfo);
        }

        /// <summary>
        /// attributes is filled by ref by the native call; when unbound, attributes is left as the
        /// caller passed it.
        /// </summary>
        public RfcConnection2.RfcReturnCode GetConnectionAttributes(System.IntPtr rfcHandle, ref ErrorTypes.WN attributes, ref ErrorTypes.ErrorInfo errorInfo) {
            if(getConnectionAttributesFn == null) {
                this.SetNullHandlerError(ref errorInfo);
                return (RfcReturnCode)
26;
            }
            return getConnectionAttributesFn(rfcHandle, ref attributes, ref errorInfo);
        }

        /// <summary>
        /// funcHandle is the function container to run over rfcHandle. The call returns the native
        /// code without logging.
        /// </summary>
        public RfcConnection2.RfcReturnCode InvokeFunction(System.IntPtr rfcHandle, System.IntPtr funcHandle, ref ErrorTypes.ErrorInfo errorInfo) {
            if(invokeFn == null) {
                this.SetNullHandlerError(ref errorInfo);
                return (RfcReturnCode)
26;
            }
            return invokeFn(rfcHandle, funcHandle, ref errorInfo);
        }

        /// <summary>
        /// The caller's tid array goes straight to native code, with no copy and no length
        /// argument.
        /// </summary>
        public RfcConnection2.RfcReturnCode GetTransactionId(System.IntPtr rfcHandle, char[] tid, ref ErrorTypes.ErrorInfo errorInfo) {
            if(getTransactionIdFn == null) {
                this.SetNullHandlerError(ref errorInfo);
                return (RfcReturnCode)
26;
            }
            return getTransactionIdFn(rfcHandle, tid, ref errorInfo);
        }

        /// <summary>
        /// destination travels by ref in both directions, so any change made by the native side
        /// reaches the caller. When unbound, the method returns IntPtr.Zero with errorInfo filled.
        /// </summary>
        public System.IntPtr CreateTransaction(System.IntPtr clientHandle, char[] programID, ref string destination, ref ErrorTypes.ErrorInfo errorInfo) {
            if(createTransactionFn == null) {
                this.SetNullHandlerError(ref errorInfo);
                return  System.IntPtr.Zero;
            }
            return createTransactionFn(clientHandle, programID, ref destination, ref errorInfo);
        }

        public RfcConnection2.RfcReturnCode InvokeInTransaction(System.IntPtr clientHandle, System.IntPtr funcHandle, ref ErrorTypes.ErrorInfo errorInfo) {
            if(invokeInTransactionFn == null) {
                this.SetNullHandlerError(ref errorInfo);
                return (RfcReturnCode)
26;
            }
            return invokeInTransactionFn(clientHandle, funcHandle, ref errorInfo);
        }

        /// <summary>
        /// Submit, confirm and destroy all take the transaction handle that CreateTransaction
        /// returned, and each uses the same unbound fallback.
        /// </summary>
        public RfcConnection2.RfcReturnCode SubmitTransaction(System.IntPtr transactionHandle, ref ErrorTypes.ErrorInfo errorInfo) {
            if(submitTransactionFn == null) {
                this.SetNullHandlerError(ref errorInfo);
                return (RfcReturnCode)
26;
            }
            return submitTransactionFn(transactionHandle, ref errorInfo);
        }

        public RfcConnection2.RfcReturnCode ConfirmTransaction(System.IntPtr transactionHandle, ref ErrorTypes.ErrorInfo errorInfo) {
            if(confirmTransactionFn == null) {
                this.SetNullHandlerError(ref errorInfo);
                return (RfcReturnCode)
26;
            }
            return confirmTransactionFn(transactionHandle, ref errorInfo);
        }

        public RfcConnection2.RfcReturnCode DestroyTransaction(System.IntPtr transactionHandle, ref ErrorTypes.ErrorInfo errorInfo) {
            if(destroyTransactionFn == null) {
                this.SetNullHandlerError(ref errorInfo);
                return (RfcReturnCode)
26;
            }
            return destroyTransactionFn(transactionHandle, ref errorInfo);
        }

        /// <summary>
        /// A function container created here has a counterpart, DestroyFunction, which takes the
        /// same handle back.
        /// </summary>
        public System.IntPtr CreateFunction(System.IntPtr funcDesc, ref ErrorTypes.ErrorInfo errorInfo) {
            if(createFunctionFn == null) {
                this.SetNullHandlerError(ref errorInfo);
                return  System.IntPtr.Zero;
            }
            return createFunctionFn(funcDesc, ref errorInfo);
        }

        public RfcConnection2.RfcReturnCode DestroyFunction(System.IntPtr funcHandle, ref ErrorTypes.ErrorInfo errorInfo) {
            if(destroyFunctionFn == null) {
                this.SetNullHandlerError(ref errorInfo);
                return (RfcReturnCode)
26;
            }
            return destroyFunctionFn(funcHandle, ref errorInfo);
        }

        public System.IntPtr CreateStructure(System.IntPtr typeDesc, ref ErrorTypes.ErrorInfo errorInfo) {
            if(createStructureFn == null) {
                this.SetNullHandlerError(ref errorInfo);
                return  System.IntPtr.Zero;
            }
            return createStructureFn(typeDesc, ref errorInfo);
        }

        public System.IntPtr CloneStructure(System.IntPtr tableHandle, ref ErrorTypes.ErrorInfo errorInfo) {
            if(createTableFn == null) {
                this.SetNullHandlerError(ref errorInfo);
                return  System.IntPtr.Zero;
            }
            return createTableFn(tableHandle, ref errorInfo);
        }

        public System.IntPtr GetCurrentRow(System.IntPtr tableHandle, ref ErrorTypes.ErrorInfo errorInfo) {
            if(getCurrentRowFn == null) {
                this.SetNullHandlerError(ref errorInfo);
                return  System.IntPtr.Zero;
            }
            return getCurrentRowFn(tableHandle, ref errorInfo);
        }

        /// <summary>
        /// The new row pointer is returned as given. Because this import returns a pointer rather
        /// than a code, the raw log line depends only on logRawData and on errorInfo.Q being 0
        /// after the call.
        /// </summary>
        public System.IntPtr AppendNewRow(string name, string container, System.IntPtr tableHandle, ref ErrorTypes.ErrorInfo errorInfo) {
            if(appendNewRowFn == null) {
                this.SetNullHandlerError(ref errorInfo);
                return  System.IntPtr.Zero;
            }
            System.IntPtr row = appendNewRowFn(tableHandle, ref errorInfo);
            if((logRawData && errorInfo.Q == (RfcReturnCode)0)) {
                this.WriteRawLog(name, "RfcAppendNewRow", container, "", "Append New Row.");
            }
            return row;
        }

        /// <summary>
        /// Logs only when both the returned code and errorInfo.Q are 0, so a failed call writes no
        /// log line.
        /// </summary>
        public RfcConnection2.RfcReturnCode DeleteAllRows(string name, string container, System.IntPtr tableHandle, ref ErrorTypes.ErrorInfo errorInfo) {
            if(deleteAllRowsFn == null) {
                this.SetNullHandlerError(ref errorInfo);
                return (RfcReturnCode)
26;
            }
            RfcReturnCode result = deleteAllRowsFn(tableHandle, ref errorInfo);
            if(((logRawData && (int)result == 0) && errorInfo.Q == (RfcReturnCode)0)) {
                this.WriteRawLog(name, "RfcDeleteAllRows", container, "", "Delete all Rows.");
            }
            return result;
        }

        public RfcConnection2.RfcReturnCode MoveToFirstRow(string name, string container, System.IntPtr tableHandle, ref ErrorTypes.ErrorInfo errorInfo) {
            if(moveToFirstRowFn == null) {
                this.SetNullHandlerError(ref errorInfo);
                return (RfcReturnCode)
26;
            }
            RfcReturnCode result = moveToFirstRowFn(tableHandle, ref errorInfo);
            if(((logRawData && (int)result == 0) && errorInfo.Q == (RfcReturnCode)0)) {
                this.WriteRawLog(name, "RfcMoveToFirstRow", container, "", "Move to First Row.");
            }
            return result;
        }

        /// <summary>
        /// Unlike MoveToFirstRow, this method takes no name or container and writes no log line.
        /// </summary>
        public RfcConnection2.RfcReturnCode MoveToNextRow(System.IntPtr tableHandle, ref ErrorTypes.ErrorInfo errorInfo) {
            if(moveToNextRowFn == null) {
                this.SetNullHandlerError(ref errorInfo);
                return (RfcReturnCode)
26;
            }
            return moveToNextRowFn(tableHandle, ref errorInfo);
        }

        /// <summary>
        /// Logs the row count as the value, with container also used as the parameter name; for
        /// example, 12 rows log the value "12".
        /// </summary>
        public RfcConnection2.RfcReturnCode GetRowCount(string name, string container, System.IntPtr tableHandle, ref uint rowCount, ref ErrorTypes.ErrorInfo errorInfo) {
            if(getRowCountFn == null) {
                this.SetNullHandlerError(ref errorInfo);
                return (RfcReturnCode)
26;
            }
            RfcReturnCode result = getRowCountFn(tableHandle, ref rowCount, ref errorInfo);
            if(((logRawData && (int)result == 0) && errorInfo.Q == (RfcReturnCode)0)) {
                this.WriteRawLog(name, "RfcGetRowCount", container, container, rowCount.ToString());
            }
            return result;
        }

        /// <summary>
        /// The logged value is the first resultLength characters of resultValue, as reported by the
        /// native call.
        /// </summary>
        public RfcConnection2.RfcReturnCode GetString(string name, string container, System.IntPtr dataContainerHandle, string paramName, string resultValue, uint valueLength, ref uint resultLength, ref ErrorTypes.ErrorInfo errorInfo) {
            if(getStringFn == null) {
                this.SetNullHandlerError(ref errorInfo);
                return (RfcReturnCode)
26;
            }
            RfcReturnCode result = getStringFn(dataContainerHandle, paramName, resultValue, valueLength, ref resultLength, ref errorInfo);
            if(((logRawData && (int)result == 0) && errorInfo.Q == (RfcReturnCode)0)) {
                this.WriteRawLog(name, "RfcGetString", container, paramName, resultValue.Substring(0, (int)resultLength));
            }
            return result;
        }

        /// <summary>
        /// Logs only as many bytes as the native call reports through byteValueLengthPtr, not the
        /// whole array. For example, with a 100-byte array and a reported length of 3, three bytes
        /// are logged, each passed to builder.q and followed by a space.
        /// </summary>
        public RfcConnection2.RfcReturnCode GetXString(string name, string container, System.IntPtr dataContainerHandle, string paramName, byte[] byteValue, uint byteValueLength, ref uint byteValueLengthPtr, ref ErrorTypes.ErrorInfo errorInfo) {
            if(getXStringFn == null) {
                this.SetNullHandlerError(ref errorInfo);
                return (RfcReturnCode)
26;
            }
            RfcReturnCode result = getXStringFn(dataContainerHandle, paramName, byteValue, byteValueLength, ref byteValueLengthPtr, ref errorInfo);
            if(((logRawData && (int)result == 0) && errorInfo.Q == (RfcReturnCode)0)) {
                RfcTraceBuilder builder = new RfcTraceBuilder();
                int index = 0;
                while(index < (long)byteValueLengthPtr) {
                    builder.q(byteValue[index]);
                    builder.f(' ');
                    index++;
                }
                this.WriteRawLog(name, "RfcGetXString", container, paramName, builder.w());
            }
            return result;
        }

        /// <summary>
        /// intValue is passed by ref, so the logged number is the value the native call wrote.
        /// </summary>
        public RfcConnection2.RfcReturnCode GetInt(string name, string container, System.IntPtr dataContainerHandle, string paramName, ref int intValue, ref ErrorTypes.ErrorInfo errorInfo) {
            if(getIntFn == null) {
                this.SetNullHandlerError(ref errorInfo);
                return (RfcReturnCode)
26;
            }
            RfcReturnCode result = getIntFn(dataContainerHandle, paramName, ref intValue, ref errorInfo);
            if(((logRawData && (int)result == 0) && errorInfo.Q == (RfcReturnCode)0)) {
                this.WriteRawLog(name, "RfcGetInt", container, paramName, intValue.ToString());
            }
            return result;
        }

        /// <summary>
        /// Logs byteValue after the call, only when the returned code and errorInfo.Q are both 0.
        /// </summary>
        public RfcConnection2.RfcReturnCode GetInt1(string name, string container, System.IntPtr dataContainerHandle, string paramName, ref byte byteValue, ref ErrorTypes.ErrorInfo errorInfo) {
            if(getInt1Fn == null) {
                this.SetNullHandlerError(ref errorInfo);
                return (RfcReturnCode)
26;
            }
            RfcReturnCode result = getInt1Fn(dataContainerHandle, paramName, ref byteValue, ref errorInfo);
            if(((logRawData && (int)result == 0) && errorInfo.Q == (RfcReturnCode)0)) {
                this.WriteRawLog(name, "RfcGetInt1", container, paramName, byteValue.ToString());
            }
            return result;
        }

        /// <summary>
        /// Same pattern as GetInt, for a short value.
        /// </summary>
        public RfcConnection2.RfcReturnCode GetInt2(string name, string container, System.IntPtr dataContainerHandle, string paramName, ref short shortValue, ref ErrorTypes.ErrorInfo errorInfo) {
            if(getInt2Fn == null) {
                this.SetNullHandlerError(ref errorInfo);
                return (RfcReturnCode)
26;
            }
            RfcReturnCode result = getInt2Fn(dataContainerHandle, paramName, ref shortValue, ref errorInfo);
            if(((logRawData && (int)result == 0) && errorInfo.Q == (RfcReturnCode)0)) {
                this.WriteRawLog(name, "RfcGetInt2", container, paramName, shortValue.ToString());
            }
            return result;
        }

        /// <summary>
        /// floatValue is logged with double.ToString under the current culture.
        /// </summary>
        public RfcConnection2.RfcReturnCode GetFloat(string name, string container, System.IntPtr dataContainerHandle, string paramName, ref double floatValue, ref ErrorTypes.ErrorInfo errorInfo) {
            if(getFloatFn == null) {
                this.SetNullHandlerError(ref errorInfo);
                return (RfcReturnCode)
26;
            }
            RfcReturnCode result = getFloatFn(dataContainerHandle, paramName, ref floatValue, ref errorInfo);
            if(((logRawData && (int)result == 0) && errorInfo.Q == (RfcReturnCode)0)) {
                this.WriteRawLog(name, "RfcGetFloat", container, paramName, floatValue.ToString());
            }
            return result;
        }

        /// <summary>
        /// Logs every byte of paramValue, because no length comes back; bytes the native side did
        /// not write are logged as they were.
        /// </summary>
        public RfcConnection2.RfcReturnCode GetDecF16(string name, string container, System.IntPtr dataContainerHandle, string paramName, byte[] paramValue, ref ErrorTypes.ErrorInfo errorInfo) {
            if(getDecF16Fn == null) {
                this.SetNullHandlerError(ref errorInfo);
                return (RfcReturnCode)
26;
            }
            RfcReturnCode result = getDecF16Fn(dataContainerHandle, paramName, paramValue, ref errorInfo);
            if(((logRawData && (int)result == 0) && errorInfo.Q == (RfcReturnCode)0)) {
                RfcTraceBuilder builder = new RfcTraceBuilder();
                int index = 0;
                while(index < paramValue.Length) {
                    builder.q(paramValue[index]);
                    builder.f(' ');
                    index++;
                }
                this.WriteRawLog(name, "RfcGetDecF16", container, paramName, builder.w());
            }
            return result;
        }

        /// <summary>
        /// Same as GetDecF16, over whatever length the caller's array has.
        /// </summary>
        public RfcConnection2.RfcReturnCode GetDecF34(string name, string container, System.IntPtr dataContainerHandle, string paramName, byte[] paramValue, ref ErrorTypes.ErrorInfo errorInfo) {
            if(getDecF34Fn == null) {
                this.SetNullHandlerError(ref errorInfo);
                return (RfcReturnCode)
26;
            }
            RfcReturnCode result = getDecF34Fn(dataContainerHandle, paramName, paramValue, ref errorInfo);
            if(((logRawData && (int)result == 0) && errorInfo.Q == (RfcReturnCode)0)) {
                RfcTraceBuilder builder = new RfcTraceBuilder();
                int index = 0;
                while(index < paramValue.Length) {
                    builder.q(paramValue[index]);
                    builder.f(' ');
                    index++;
                }
                this.WriteRawLog(name, "RfcGetDecF34", container, paramName, builder.w());
            }
            return result;
        }

        /// <summary>
        /// structName appears only in the log text; the native call looks up paramName.
        /// </summary>
        public RfcConnection2.RfcReturnCode GetStructure(string name, string container, string structName, System.IntPtr dataContainerHandle, string paramName, ref System.IntPtr structHandle, ref ErrorTypes.ErrorInfo errorInfo) {
            if(getStructureFn == null) {
                this.SetNullHandlerError(ref errorInfo);
                return (RfcReturnCode)
26;
            }
            RfcReturnCode result = getStructureFn(dataContainerHandle, paramName, ref structHandle, ref errorInfo);
            if(((logRawData && (int)result == 0) && errorInfo.Q == (RfcReturnCode)0)) {
                this.WriteRawLog(name, "RfcGetStructure", container, paramName, "structureName: " + structName);
            }
            return result;
        }

        /// <summary>
        /// tableName appears only in the log text; the native lookup uses paramName.
        /// </summary>
        public RfcConnection2.RfcReturnCode GetTable(string name, string container, string tableName, System.IntPtr dataContainerHandle, string paramName, ref System.IntPtr tableHandle, ref ErrorTypes.ErrorInfo errorInfo) {
            if(getTableFn == null) {
                this.SetNullHandlerError(ref errorInfo);
                return (RfcReturnCode)
26;
            }
            RfcReturnCode result = getTableFn(dataContainerHandle, paramName, ref tableHandle, ref errorInfo);
            if(((logRawData && (int)result == 0) && errorInfo.Q == (RfcReturnCode)0)) {
                this.WriteRawLog(name, "RfcGetTable", container, paramName, "tableName: " + tableName);
            }
            return result;
        }

        /// <summary>
        /// The setters log before the native call, so a value is logged even when the call then
        /// fails. Here the whole char array is logged whatever valueLength says.
        /// </summary>
        public RfcConnection2.RfcReturnCode SetChars(string name, string container, System.IntPtr dataContainerHandle, string paramName, char[] paramValue, uint valueLength, ref ErrorTypes.ErrorInfo errorInfo) {
            if(setCharsFn == null) {
                this.SetNullHandlerError(ref errorInfo);
                return (RfcReturnCode)
26;
            }
            if(logRawData) {
                this.WriteRawLog(name, "RfcSetChars", container, paramName, new string(paramValue));
            }
            return setCharsFn(dataContainerHandle, paramName, paramValue, valueLength, ref errorInfo);
        }

        /// <summary>
        /// Logs every byte of paramValue, even when byteValueLength is smaller.
        /// </summary>
        public RfcConnection2.RfcReturnCode SetBytes(string name, string container, System.IntPtr dataContainerHandle, string paramName, byte[] paramValue, uint byteValueLength, ref ErrorTypes.ErrorInfo errorInfo) {
            if(setBytesFn == null) {
                this.SetNullHandlerError(ref errorInfo);
                return (RfcReturnCode)
26;
            }
            if(logRawData) {
                RfcTraceBuilder builder = new RfcTraceBuilder();
                for(                int index = 0; index < paramValue.Length; index++) {
                    builder.q(paramValue[index]);
                    builder.f(' ');
                }
                this.WriteRawLog(name, "RfcSetBytes", container, paramName, builder.w());
            }
            return setBytesFn(dataContainerHandle, paramName, paramValue, byteValueLength, ref errorInfo);
        }

        /// <summary>
        /// Logs before calling, in the same way as SetChars.
        /// </summary>
        public RfcConnection2.RfcReturnCode SetInt(string name, string container, System.IntPtr dataContainerHandle, string paramName, int intValue, ref ErrorTypes.ErrorInfo errorInfo) {
            if(setIntFn == null) {
                this.SetNullHandlerError(ref errorInfo);
                return (RfcReturnCode)
26;
            }
            if(logRawData) {
                this.WriteRawLog(name, "RfcSetInt", container, paramName, intValue.ToString());
            }
            return setIntFn(dataContainerHandle, paramName, intValue, ref errorInfo);
        }

        public RfcConnection2.RfcReturnCode SetInt1(string name, string container, System.IntPtr dataContainerHandle, string paramName, byte byteValue, ref ErrorTypes.ErrorInfo errorInfo) {
            if(setInt1Fn == null) {
                this.SetNullHandlerError(ref errorInfo);
                return (RfcReturnCode)
26;
            }
            if(logRawData) {
                this.WriteRawLog(name, "RfcSetInt1", container, paramName, byteValue.ToString());
            }
            return setInt1Fn(dataContainerHandle, paramName, byteValue, ref errorInfo);
        }

        public RfcConnection2.RfcReturnCode SetInt2(string name, string container, System.IntPtr dataContainerHandle, string paramName, short shortValue, ref ErrorTypes.ErrorInfo errorInfo) {
            if(setInt2Fn == null) {
                this.SetNullHandlerError(ref errorInfo);
                return (RfcReturnCode)
26;
            }
            if(logRawData) {
                this.WriteRawLog(name, "RfcSetInt2", container, paramName, shortValue.ToString());
            }
            return setInt2Fn(dataContainerHandle, paramName, shortValue, ref errorInfo);
        }

        public RfcConnection2.RfcReturnCode SetFloat(string name, string container, System.IntPtr dataContainerHandle, string paramName, double floatValue, ref ErrorTypes.ErrorInfo errorInfo) {
            if(setFloatFn == null) {
                this.SetNullHandlerError(ref errorInfo);
                return (RfcReturnCode)
26;
            }
            if(logRawData) {
                this.WriteRawLog(name, "RfcSetFloat", container, paramName, floatValue.ToString());
            }
            return setFloatFn(dataContainerHandle, paramName, floatValue, ref errorInfo);
        }

        /// <summary>
        /// The unbound check comes before the padding, so errorInfo is filled and 26 is returned
        /// without touching paramValue.
        /// </summary>
        public RfcConnection2.RfcReturnCode SetDecF16(string name, string container, System.IntPtr dataContainerHandle, string paramName, byte[] paramValue, ref ErrorTypes.ErrorInfo errorInfo) {
            RfcTraceBuilder builder;
            int index;
            if(setDecF16Fn == null) {
                this.SetNullHandlerError(ref errorInfo);
                return (RfcReturnCode)
26;
            }
            // An empty array is replaced with 8 zero bytes before both the log and the native
            // call, so both see the same padded value. Arrays of any other length pass through as
            // given.
            if(paramValue.Length == 0) {
                paramValue = new byte[8];
            }
            if(logRawData) {
                builder = new RfcTraceBuilder();
                index = 0;
                while(index < paramValue.Length) {
                    builder.q(paramValue[index]);
                    builder.f(' ');
                    index++;
                }
                this.WriteRawLog(name, "RfcSetDecF16", container, paramName, builder.w());
            }
            return setDecF16Fn(dataContainerHandle, paramName, paramValue, ref errorInfo);
        }

        public RfcConnection2.RfcReturnCode SetDecF34(string name, string container, System.IntPtr dataContainerHandle, string paramName, byte[] paramValue, ref ErrorTypes.ErrorInfo errorInfo) {
            RfcTraceBuilder builder;
            int index;
            if(setDecF34Fn == null) {
                this.SetNullHandlerError(ref errorInfo);
                return (RfcReturnCode)
26;
            }
            // Same padding rule as SetDecF16, but to 16 zero bytes.
            if(paramValue.Length == 0) {
                paramValue = new byte[16];
            }
            if(logRawData) {
                builder = new RfcTraceBuilder();
                index = 0;
                while(index < paramValue.Length) {
                    builder.q(paramValue[index]);
                    builder.f(' ');
                    index++;
                }
                this.WriteRawLog(name, "RfcSetDecF34", container, paramName, builder.w());
            }
            return setDecF34Fn(dataContainerHandle, paramName, paramValue, ref errorInfo);
        }

        /// <summary>
        /// structName only labels the log line; paramName and structHandle go to the native call.
        /// </summary>
        public RfcConnection2.RfcReturnCode SetStructure(string name, string container, string structName, System.IntPtr dataContainerHandle, string paramName, System.IntPtr structHandle, ref ErrorTypes.ErrorInfo errorInfo) {
            if(setStructureFn == null) {
                this.SetNullHandlerError(ref errorInfo);
                return (RfcReturnCode)
26;
            }
            if(logRawData) {
                this.WriteRawLog(name, "RfcSetStructure", container, paramName, "structureName: " + structName);
            }
            return setStructureFn(dataContainerHandle, paramName, structHandle, ref errorInfo);
        }

        /// <summary>
        /// tableName only labels the log line; the table is attached by handle.
        /// </summary>
        public RfcConnection2.RfcReturnCode SetTable(string name, string container, string tableName, System.IntPtr dataContainerHandle, string paramName, System.IntPtr tableHandle, ref ErrorTypes.ErrorInfo errorInfo) {
            if(setTableFn == null) {
                this.SetNullHandlerError(ref errorInfo);
                return (RfcReturnCode)
26;
            }
            if(logRawData) {
                this.WriteRawLog(name, "RfcSetTable", container, paramName, "tableName: " + tableName);
            }
            return setTableFn(dataContainerHandle, paramName, tableHandle, ref errorInfo);
        }

        /// <summary>
        /// No logging here. When unbound, the method returns IntPtr.Zero with errorInfo filled.
        /// </summary>
        public System.IntPtr GetFunctionDesc(System.IntPtr rfcHandle, string name, ref ErrorTypes.ErrorInfo errorInfo) {
            if(getFunctionDescFn == null) {
                this.SetNullHandlerError(ref errorInfo);
                return  System.IntPtr.Zero;
            }
            return getFunctionDescFn(rfcHandle, name, ref errorInfo);
        }

        public RfcConnection2.RfcReturnCode GetFieldCount(System.IntPtr funcDescHandle, ref uint count, ref ErrorTypes.ErrorInfo errorInfo) {
            if(getFieldCountFn == null) {
                this.SetNullHandlerError(ref errorInfo);
                return (RfcReturnCode)
26;
            }
            return getFieldCountFn(funcDescHandle, ref count, ref errorInfo);
        }

        /// <summary>
        /// descPtr is filled by ref by the native call; when unbound it is left as passed.
        /// </summary>
        public RfcConnection2.RfcReturnCode GetFieldDescByIndex(System.IntPtr typeHandle, uint index, ref ErrorTypes.WT descPtr, ref ErrorTypes.ErrorInfo errorInfo) {
            if(getFieldDescByIndexFn == null) {
                this.SetNullHandlerError(ref errorInfo);
                return (RfcReturnCode)
26;
            }
            return getFieldDescByIndexFn(typeHandle, index, ref descPtr, ref errorInfo);
        }

        /// <summary>
        /// name labels the log line, and typeName goes to the native call. Because a pointer comes
        /// back, the log decision depends only on errorInfo.Q.
        /// </summary>
        public System.IntPtr GetTypeDesc(string name, System.IntPtr connectionHandle, string typeName, ref ErrorTypes.ErrorInfo errorInfo) {
            if(getTypeDescFn == null) {
                this.SetNullHandlerError(ref errorInfo);
                return  System.IntPtr.Zero;
            }
            System.IntPtr typeDesc = getTypeDescFn(connectionHandle, typeName, ref errorInfo);
            if((logRawData && errorInfo.Q == (RfcReturnCode)0)) {
                this.WriteRawLog(name, "RfcGetTypeDesc", "", "", "typeName: " + typeName);
            }
            return typeDesc;
        }

        /// <summary>
        /// Logs "Describe Type." for the container when errorInfo.Q is 0 after the call.
        /// </summary>
        public System.IntPtr DescribeType(string name, string container, System.IntPtr dataContainerHandle, ref ErrorTypes.ErrorInfo errorInfo) {
            if(describeTypeFn == null) {
                this.SetNullHandlerError(ref errorInfo);
                return  System.IntPtr.Zero;
            }
            System.IntPtr typeDesc = describeTypeFn(dataContainerHandle, ref errorInfo);
            if((logRawData && errorInfo.Q == (RfcReturnCode)0)) {
                this.WriteRawLog(name, "RfcDescribeType", container, "", "Describe Type.");
            }
            return typeDesc;
        }

        /// <summary>
        /// Both lengths come back by ref, but only nucLength is logged, turned to text by string
        /// concatenation; for example, 16 logs "16".
        /// </summary>
        public RfcConnection2.RfcReturnCode GetTypeLength(string name, string container, System.IntPtr typeHandle, ref uint nucLength, ref uint ucLength, ref ErrorTypes.ErrorInfo errorInfo) {
            if(getTypeLengthFn == null) {
                this.SetNullHandlerError(ref errorInfo);
                return (RfcReturnCode)
26;
            }
            RfcReturnCode result = getTypeLengthFn(typeHandle, ref nucLength, ref ucLength, ref errorInfo);
            if(((logRawData && (int)result == 0) && errorInfo.Q == (RfcReturnCode)0)) {
                this.WriteRawLog(name, "RfcGetTypeLength", container, "", "" + nucLength);
            }
            return result;
        }

        public RfcConnection2.RfcReturnCode GetTypeName(System.IntPtr funcDescHandle, string name, ref ErrorTypes.ErrorInfo errorInfo) {
            if(getTypeNameFn == null) {
                this.SetNullHandlerError(ref errorInfo);
                return (RfcReturnCode)
26;
            }
            return getTypeNameFn(funcDescHandle, name, ref errorInfo);
        }

        /// <summary>
        /// count comes back by ref and can serve as the upper bound for GetParameterDescByIndex.
        /// </summary>
        public RfcConnection2.RfcReturnCode GetParameterCount(System.IntPtr funcDescHandle, ref uint count, ref ErrorTypes.ErrorInfo errorInfo) {
            if(getParameterCountFn == null) {
                this.SetNullHandlerError(ref errorInfo);
                return (RfcReturnCode)
26;
            }
            return getParameterCountFn(funcDescHandle, ref count, ref errorInfo);
        }

        public RfcConnection2.RfcReturnCode GetParameterDescByIndex(System.IntPtr funcDescHandle, uint index, ref ErrorTypes.Wv param, ref ErrorTypes.ErrorInfo errorInfo) {
            if(getParameterDescByIndexFn == null) {
                this.SetNullHandlerError(ref errorInfo);
                return (RfcReturnCode)
26;
            }
            return getParameterDescByIndexFn(funcDescHandle, index, ref param, ref errorInfo);
        }

        /// <summary>
        /// Marks errorInfo as failed without any native call. Q gets code 26, the same value the
        /// wrappers return; x gets Wu value 5; i gets the text "Null function handler"; and T gets
        /// a one-element char array. Every sapnwrfc wrapper calls this when its delegate is
        /// unbound.
        /// </summary>
        private void SetNullHandlerError(ref ErrorTypes.ErrorInfo errorInfo) {
            errorInfo.Q = (RfcReturnCode)
26;
            errorInfo.x = (ErrorTypes.Wu)
5;
            errorInfo.i = "Null function handler".ToCharArray();
            errorInfo.T = new char[1];
        }

        /// <summary>
        /// Builds one tab-separated line in the order process, container, action, "name:",
        /// parameter, "value:", value; note that container comes before action. For example, ("P",
        /// "RfcGetInt", "IMP", "COUNT", "5") gives P, IMP, RfcGetInt, name:, COUNT, value:, 5
        /// joined by tabs.
        /// </summary>
        private void WriteRawLog(string process, string action, string container, string parameterName, string value) {
            StringBuilder builder;
            if(!this.IsRawLogEnabled()) {
                return ;
            }
            builder = new StringBuilder();
            builder.Append(process);
            builder.Append("\t");
            builder.Append(container);
            builder.Append("\t");
            builder.Append(action);
            builder.Append("\tname:\t");
            builder.Append(parameterName);
            builder.Append("\tvalue:\t");
            builder.Append(value);
            WriteLog(builder.ToString());
        }
        /// <summary>
        /// These callback fields are static, so all instances share them, and each starts as null.
        /// A delegate handed to native code must stay reachable while the library may call it, and
        /// a static field keeps it rooted.
        /// </summary>
        protected static RfcTransactionIdHandle checkHandler = null;
        protected static RfcTransactionCommitFn commitHandler = null;
        protected static RfcTransactionRollbackFn rollbackHandler = null;
        protected static RfcTransactionErrorFn confirmHandler = null;
        protected static RfcFunctionHandler functionHandler = null;
        protected static RfcOnCheckTransaction checkTransactionHandler = null;
        protected static RfcOnCommitTransaction commitTransactionHandler = null;
        protected static RfcOnRollbackTransaction rollbackTransactionHandler = null;
        protected static RfcOnConfirmTransaction confirmTransactionHandler = null;
        protected static RfcServerFunction serverFunctionHandler = null;

        /// <summary>
        /// Only checks that the chosen DLL can be loaded and then releases it; it binds nothing.
        /// With useRfc32Library true the file is sapnwrfc.dll; otherwise it is librfc32.dll, or
        /// librfc32u.dll when useUnicode is set. If loading fails, RfcException2 is thrown with
        /// code 500 and the file name.
        /// </summary>
        protected void LoadNativeLibrary() {
            string moduleName = null;
            if(useRfc32Library) {
                moduleName = "sapnwrfc.dll";
            } else {
                moduleName = "librfc32.dll";
                if(useUnicode) {
                    moduleName = "librfc32u.dll";
                }
            }
            System.IntPtr module = ErrorTypes.RfcOpenLibrary(moduleName);
            if(module == System.IntPtr.Zero) {
                throw new RfcException2(500, "Unable to load file \"" + moduleName + "\". Verify the file exists and that both the project and dll were compiled with the same platform target (x86 or x64).");
            }
            // The module is released at once, because the DllImport declarations load the library
            // themselves when an import is first called.
            ErrorTypes.RfcCloseLibrary(module);
        }

        /// <summary>
        /// Returns result 1 without any native call; an overriding class can supply real behavior.
        /// </summary>
        public virtual RfcConnection2.RfcResult ExecuteDefault(System.IntPtr rfchandle) {
            RfcResult RETURN_VALUE = (RfcResult)
1;
            return RETURN_VALUE;
        }
        /// <summary>
        /// Private delegate types match the librfc32 import shapes, so one field type can hold
        /// either the ANSI import or its U twin. Public types serve the sapnwrfc bindings and the
        /// callbacks that native code invokes.
        /// </summary>
        private delegate uint RfcItLengthRowFn(System.IntPtr tabPtr);

        private delegate RfcResult RfcInstallFunctionFn(char[] funcname, RfcFunctionHandler fp, string context);

        private delegate int RfcItDeleteRowFn(System.IntPtr tabPtr, uint Rowcount);

        private delegate RfcResult RfcGetCallInfoFn(System.IntPtr rfchandle, System.IntPtr info);

        private delegate RfcResult RfcDispatchFn(System.IntPtr rfchandle);

        private delegate RfcResult RfcIndirectCallExFn(System.IntPtr rfchandle, string funcname, System.IntPtr parameters, System.IntPtr tabParams, System.IntPtr rc);

        private delegate RfcResult RfcCallReceiveFn(System.IntPtr rfchandle, string functionName, System.IntPtr impParams, System.IntPtr expParams, System.IntPtr tabParams, ref IntPtr error);

        private delegate RfcResult RfcGetDataFn(System.IntPtr rfchandle, System.IntPtr parameter, System.IntPtr errorInfo);

        private delegate RfcResult RfcListenUFn(System.IntPtr rfchandle);

        private delegate IntPtr RfcOpenExFn(string connectionParams, System.IntPtr errorInfo);

        private delegate int RfcItAppendRowFn(System.IntPtr itTabptr, System.IntPtr str, uint len);

        private delegate RfcResult RfcGetCallInfoUFn(System.IntPtr rfchandle, System.IntPtr funcname);

        private delegate RfcResult RfcCreateTransIdFn(System.IntPtr rfchandle, System.IntPtr funcname);

        private delegate int RfcItUpdateRowFn(System.IntPtr itTabptr, uint row, System.IntPtr str, uint Len);

        private delegate int RfcConvertCharToBcdFn(byte[] io_entry, int lengthEntry, int lengthStructure, byte[] io_structure, int amountStructure);

        private delegate System.IntPtr RfcAcceptExtFn(string gwhost);

        private delegate RfcResult RfcIsValidHandleFn(System.IntPtr rfchandle, System.IntPtr cInfo);

        private delegate void RfcAbortFn(System.IntPtr errorInfoPtr, string function);

        private delegate int RfcLastErrorExFn(System.IntPtr Handle);

        private delegate RfcResult RfcRaiseFn(System.IntPtr rfchandle, string detail);

        private delegate RfcResult RfcSendDataFn(System.IntPtr rfchandle, System.IntPtr parameter, System.IntPtr errorInfo);

        private delegate void RfcCloseFn(System.IntPtr errorInfoPtr);

        private delegate void RfcConfirmTransIdFn(RfcTransactionIdHandle bCheck, RfcTransactionCommitFn commit, RfcTransactionRollbackFn rollback, RfcTransactionErrorFn confirm);

        private delegate int RfcGetAttributesFn(System.IntPtr Handle, System.IntPtr dataStruct);

        private delegate int RfcConvertBcdToCharFn(byte[] io_entry, int lengthEntry, ref int lengthStructure, byte[] io_structure, int amountStructure);

        /// <summary>
        /// Callback shape passed to the transaction-control install; native code calls it with the
        /// connection handle and a transaction ID pointer.
        /// </summary>
        public delegate void RfcTransactionErrorFn(System.IntPtr rfchandle, System.IntPtr tid);

        public delegate RfcReturnCode RfcDestroyTransactionFn(System.IntPtr rfchandle, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcResult RfcListenFn(int val);

        public delegate System.IntPtr RfcRegisterServerFn(
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] ErrorTypes.Wk[] cParams,
            uint cParams_len,
            ref ErrorTypes.ErrorInfo errorInfo);

        public delegate System.IntPtr RfcStartServerFn(
            int argc,
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] ref string argv,
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] ErrorTypes.Wk[] cParams,
            uint cParams_len,
            ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcInvokeFn(System.IntPtr clientHandle, System.IntPtr data_container, ref ErrorTypes.ErrorInfo errorInfo);

        private delegate RfcResult RfcResizeXStringFn(ref ErrorTypes.Wy string_, int newLength);

        public delegate RfcReturnCode RfcCloseConnectionFn(System.IntPtr rfcHandle, ref ErrorTypes.ErrorInfo errorInfo);

        /// <summary>
        /// Same shape as the error callback: a connection handle and a transaction ID pointer, with
        /// no return value.
        /// </summary>
        public delegate void RfcTransactionCommitFn(System.IntPtr rfchandle, System.IntPtr tid);

        private delegate int ItPutLineFn(System.IntPtr tabPtr, uint Row, System.IntPtr entPtr);

        public delegate System.IntPtr RfcOpenConnectionFn(
            [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] ErrorTypes.Wk[] cParams,
            uint length,
            ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcListenAndDispatchFn(System.IntPtr rfchandle, int timeout, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcGetTransactionIdFn(System.IntPtr rfchandle, char[] tid, ref ErrorTypes.ErrorInfo errorInfo);

        /// <summary>
        /// Callback shape for RfcInstallFunction; native code calls it with one function handle and
        /// reads back an RfcResult.
        /// </summary>
        public delegate RfcResult RfcFunctionHandler(System.IntPtr funcHandle);

        public delegate System.IntPtr RfcCreateTransactionHandleFn(System.IntPtr clientHandle, char[] programID, ref string destination, ref ErrorTypes.ErrorInfo errorInfo);

        /// <summary>
        /// The check callback returns an int to the native caller, unlike the commit, rollback and
        /// error callbacks, which return nothing.
        /// </summary>
        public delegate int RfcTransactionIdHandle(System.IntPtr rfchandle, System.IntPtr tid);

        private delegate System.IntPtr ItCreateFn(string name, uint maxRows, uint Increment, uint maxRowsItem);

        private delegate uint ItFillFn(System.IntPtr itPtr);

        private delegate uint ItLengFn(System.IntPtr itTabptr);

        public delegate RfcReturnCode RfcGetConnectionAttributesFn(System.IntPtr rfcHandle, ref ErrorTypes.WN attributes, ref ErrorTypes.ErrorInfo errorInfo);

        private delegate uint ItDeleteFn(System.IntPtr tabPtr);

        /// <summary>
        /// The rollback callback carries an extra int beyond the handle and transaction ID.
        /// </summary>
        public delegate void RfcTransactionRollbackFn(System.IntPtr rfchandle, IntPtr tid, int sem);

        private delegate System.IntPtr ItGetLineFn(System.IntPtr tabPtr, uint Rowcount);

        private delegate System.IntPtr ItAppLineFn(System.IntPtr itEntPtr);

        public delegate RfcReturnCode RfcInvokeInTransactionFn(System.IntPtr clientHandle, System.IntPtr data_container, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate System.IntPtr RfcGetTypeDescFn(System.IntPtr connectionHandle, string typeName, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcGetParameterCountFn(System.IntPtr funcDescHandle, ref uint count, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate System.IntPtr RfcDescribeTypeFn(System.IntPtr dataContainerHandle, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcGetTypeLengthFn(System.IntPtr typeHandle, ref uint nucLength, ref uint ucLength, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcGetTypeNameFn(System.IntPtr typeHandle, string name, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcGetFunctionNameFn(System.IntPtr functionDescHandle, char[] name, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate System.IntPtr RfcCreateFunctionDescFn(string name, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcGetFieldDescByIndexFn(System.IntPtr typeHandle, uint index, ref ErrorTypes.WT descPtr, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate System.IntPtr RfcGetFunctionDescFn(System.IntPtr connectionHandle, string name, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate System.IntPtr RfcDescribeFunctionFn(System.IntPtr functionDescHandle, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcDestroyFunctionDescFn(System.IntPtr funcDescHandle, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcGetFieldCountFn(System.IntPtr typeHandle, ref uint count, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcSetFloatFn(System.IntPtr dataContainerHandle, string name, double floatValue, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcSetDecF16Fn(System.IntPtr dataContainerHandle, string name, byte[] value, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcSetTableFn(System.IntPtr dataContainerHandle, string name, System.IntPtr tableHandle, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcGetParameterDescByIndexFn(System.IntPtr funcDescHandle, uint index, ref ErrorTypes.Wv param, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcGetParameterDescByNameFn(System.IntPtr funcDescHandle, string name, ref ErrorTypes.Wv param, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcSetDecF34Fn(System.IntPtr dataContainerHandle, string name, byte[] value, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcGetFieldDescByNameFn(System.IntPtr typeHandle, string name, ref ErrorTypes.WT descPtr, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcSetStructureFn(System.IntPtr dataContainerHandle, string name, System.IntPtr structHandle, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcSetInt2Fn(System.IntPtr dataContainerHandle, string name, short intValue, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcDestroyFunctionFn(System.IntPtr funcHandle, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate System.IntPtr RfcGetCurrentRowFn(System.IntPtr tableHandle, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate System.IntPtr RfcCloneStructureFn(System.IntPtr structHandle, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate System.IntPtr RfcCreateTableFn(System.IntPtr typeDesc, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate System.IntPtr RfcCloneTableFn(System.IntPtr tableHandle, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcInsertRowFn(System.IntPtr tableHandle, System.IntPtr wa, ref ErrorTypes.ErrorInfo errorInfo);

        /// <summary>
        /// Server function callback for RfcInstallServerFunction: it receives the connection and
        /// function handles plus a ref ErrorInfo it can fill, and returns a code to the native
        /// caller.
        /// </summary>
        public delegate RfcReturnCode RfcServerFunction(System.IntPtr rfcHandle, System.IntPtr funcHandle, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcDestroyTableFn(System.IntPtr tableHandle, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcInstallTransactionHandlersFn(char[] programID, RfcOnCheckTransaction checkTransaction, RfcOnCommitTransaction commitTransaction, RfcOnRollbackTransaction rollbackTransaction, RfcOnConfirmTransaction confirmTransaction, ref ErrorTypes.ErrorInfo errorInfo);

        /// <summary>
        /// The sapnwrfc transaction callbacks for check, commit, rollback and confirm share this
        /// shape: a handle and a transaction ID pointer in, an RfcReturnCode out.
        /// </summary>
        public delegate RfcReturnCode RfcOnConfirmTransaction(System.IntPtr rfcHandle, System.IntPtr tid);

        public delegate RfcReturnCode RfcDestroyStructureFn(System.IntPtr structHandle, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcAppendRowFn(System.IntPtr tableHandle, System.IntPtr wa, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcDeleteAllRowsFn(System.IntPtr tableHandle, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate System.IntPtr RfcCreateStructureFn(System.IntPtr typeDesc, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcMoveToFirstRowFn(System.IntPtr tableHandle, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcInstallServerFunctionFn(char[] fName, System.IntPtr funcDesc, RfcServerFunction serverFunction, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcConfirmTransactionFn(System.IntPtr transactionHandle, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcDestroyTransactionHandleFn(System.IntPtr transactionHandle, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcOnRollbackTransaction(System.IntPtr rfcHandle, System.IntPtr tid);

        public delegate System.IntPtr RfcAppendNewRowFn(System.IntPtr tableHandle, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate System.IntPtr RfcInsertNewRowFn(System.IntPtr tableHandle, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcOnCheckTransaction(System.IntPtr rfcHandle, System.IntPtr tid);

        public delegate System.IntPtr RfcCreateFunctionFn(System.IntPtr funcDesc, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcOnCommitTransaction(System.IntPtr rfcHandle, System.IntPtr tid);

        public delegate RfcReturnCode RfcCreateTransactionFn(System.IntPtr transactionHandle, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcMoveToNextRowFn(System.IntPtr tableHandle, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcGetFloatFn(System.IntPtr dataContainerHandle, string name, ref double floatValue, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcSetNumFn(System.IntPtr dataContainerHandle, string name, char[] value, uint valueLength, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcGetDecF34Fn(System.IntPtr dataContainerHandle, string name, byte[] value, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcGetStructureFn(System.IntPtr dataContainerHandle, string name, ref System.IntPtr handle, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcGetTableFn(System.IntPtr dataContainerHandle, string name, ref uint stringLengthPtr, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcSetBytesFn(System.IntPtr dataContainerHandle, string name, byte[] byteValue, uint byteValueLength, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcGetXStringFn(System.IntPtr dataContainerHandle, string name, byte[] byteValue, uint byteValueLength, ref uint resultLength, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcSetCharsFn(System.IntPtr dataContainerHandle, string name, char[] value, uint valueLength, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcGetInt1Fn(System.IntPtr dataContainerHandle, string name, ref byte intValue, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcGetBytesFn(System.IntPtr dataContainerHandle, string name, byte[] byteValue, uint byteValueLength, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcGetStructureHandleFn(System.IntPtr dataContainerHandle, string name, ref System.IntPtr structHandle, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcSetTimeFn(System.IntPtr dataContainerHandle, string name, string timeString, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcSetXStringFn(System.IntPtr dataContainerHandle, string name, byte[] byteValue, uint byteValueLength, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcGetDecF16Fn(System.IntPtr dataContainerHandle, string name, byte[] value, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcSetIntFn(System.IntPtr dataContainerHandle, string name, int intValue, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcGetIntFn(System.IntPtr dataContainerHandle, string name, ref int intValue, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcGetCharsFn(System.IntPtr dataContainerHandle, string name, char[] value, uint valueLength, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcGetNumFn(System.IntPtr dataContainerHandle, string name, char[] value, uint valueLength, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcGetStringFn(System.IntPtr dataContainerHandle, string name, string stringValue, uint stringLength, ref uint resultLength, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcSetStringFn(System.IntPtr dataContainerHandle, string name, string stringValue, uint stringLength, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcSetDateFn(System.IntPtr dataContainerHandle, string name, string date, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcGetDateFn(System.IntPtr dataContainerHandle, string name, string date, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcGetInt2Fn(System.IntPtr dataContainerHandle, string name, ref short intValue, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcGetTimeFn(System.IntPtr dataContainerHandle, string name, string timeString, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcGetRowCountFn(System.IntPtr tableHandle, ref uint rowCount, ref ErrorTypes.ErrorInfo errorInfo);

        public delegate RfcReturnCode RfcSetInt1Fn(System.IntPtr dataContainerHandle, string name, byte intValue, ref ErrorTypes.ErrorInfo errorInfo);
    }
}
