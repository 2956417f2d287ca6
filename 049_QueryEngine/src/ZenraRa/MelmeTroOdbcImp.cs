/*
 * Exposes the ODBC call set as instance methods that each log a trace entry, turn a native handle
 * into a managed object through NativeMarshal.ResolveHandle, and forward the call to that
 * environment, connection, statement or descriptor object. Two instance fields hold the encodings
 * read from EnvironmentHandle when an environment is allocated. The plain entry points pass the
 * ANSI value and the W-suffixed ones pass the Unicode value to the calls that take an encoding
 * argument. A handle that does not resolve to the expected class mostly yields -1, though the
 * dispatching methods use -2 and the diagnostic readers use 100. In most entry points an exception
 * from the target is caught, posted as a general-error record on that same object, and reported as
 * -1.
 */
using System;
using System.Reflection;
using System.Diagnostics;
using System.Security.Cryptography;
using QueryEngine;

namespace ZenraRa
{
   public class MelmeTroOdbcImp
   {
      /// <summary>
      /// ANSI code page handed to every non-W entry point that takes an encoding. Init sets it to 0
      /// in the constructor, and it is replaced with EnvironmentHandle.AnsiCodepage each time
      /// SQLAllocHandle successfully writes out a new environment, so the latest successful
      /// allocation decides its value.
      /// </summary>
      private int codepage;

      /// <summary>
      /// Encoding value handed to the W entry points. Init does not touch it, so it holds the int
      /// default of 0 until the first successful environment allocation copies
      /// EnvironmentHandle.UnicodeCodepage into it. A wide call made before that passes 0.
      /// </summary>
      private int unicode;

      //--------------------------------------------------------------------------//
      
      public MelmeTroOdbcImp()
      {
         // Sets codepage to 0, so ANSI calls made before any environment is allocated on this
         // instance see a defined value.
         Init();
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLAllocConnect(IntPtr environmentHandle,IntPtr connectionHandle)
      {
         LogHelper.Trace("SQLAllocConnect");
         // Handle type 2 sends the call to the connection branch of SQLAllocHandle. That branch
         // resolves environmentHandle as an EnvironmentHandle and lets it write the new connection
         // into connectionHandle. The status comes straight back, including -2 when the
         // environment does not resolve.
         int retVal = SQLAllocHandle(2, environmentHandle, connectionHandle);
         return(retVal);
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLAllocEnv(IntPtr environmentHandle)
      {
         LogHelper.Trace("SQLAllocEnv");
         // Type 1 selects the environment branch, which never reads the input handle, so
         // IntPtr.Zero is enough. This branch is also the only place in the class where the two
         // encoding fields are refreshed.
         int retVal = SQLAllocHandle(1, IntPtr.Zero, environmentHandle);
         return(retVal);
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLAllocHandle( Int16 handleType, IntPtr inputHandle, IntPtr outputHandle)
      {
         LogHelper.Trace("SQLAllocHandle");
         // Only the environment branch assigns this. A non-null record means that writing the new
         // object out to outputHandle failed, and its native error becomes the return value.
         DiagnosticRecord record = null;
         // Handle types follow the ODBC numbering: 1 environment, 2 connection, 3 statement, 4
         // descriptor. Any other value falls through to -2, the ODBC invalid-handle code. So does
         // a parent handle that does not resolve to the class a branch needs. The single-handle
         // wrappers below return -1 in that situation instead.
         switch(handleType)
         {
            case 1 : {
               // A new environment has no parent, so inputHandle plays no part in this branch.
               EnvironmentHandle conn = new EnvironmentHandle();
               // The API trace is queued on the new object before the write to outputHandle. It is
               // therefore queued whether or not that write succeeds.
               conn.QueueMessage(LogCategories.Api, "SQLAllocHandle", "handleType: SQL_HANDLE_ENV(1), outputHandle: {0}", new object[] {outputHandle});
               // NativeMarshal hands the new object to the native caller through outputHandle. A
               // failure here returns early, before the encoding fields are assigned, so they keep
               // their previous values.
               record = NativeMarshal.WriteNativeValue(conn, outputHandle);
               if (record != null)
               {
                  return record.GetNativeError();
               }
               // Both values come from static members of EnvironmentHandle, so every environment
               // allocated on this instance supplies the same pair. They are stored only after the
               // handle was written out successfully.
               unicode = EnvironmentHandle.UnicodeCodepage;
               codepage = EnvironmentHandle.AnsiCodepage;
               // 0 is the ODBC success code for a newly allocated environment.
               return 0;
            }
            case 2 : {
               // A connection is created by its parent environment. If a connection or statement
               // handle is passed here, the cast yields null and the branch ends in -2.
               EnvironmentHandle connection = NativeMarshal.ResolveHandle(inputHandle) as EnvironmentHandle;
               if (connection != null)
               {
                  try {
                     // The environment writes the new connection handle into outputHandle and
                     // chooses the status itself. This method adds nothing to that status.
                     int result = connection.AllocHandle(outputHandle);
                     return result;
                  }
                  catch (Exception exception) {
                     // An exception is recorded on the parent environment, so the caller reads the
                     // failure through the input handle it supplied. The method then returns the
                     // ODBC error code -1.
                     connection.PostRecord((ErrorCatalog.GeneralError).WithMessage(exception.Message));
                     return -1;
                  }
                  
               }
               // An environment that did not resolve leaves the switch, which ends in -2.
               break;
            }
            // Statements and descriptors share one branch because both are created from a
            // connection. handleType is forwarded so the connection can tell which kind to build.
            case 3 : case 4 : {
               OdbcConnection stmt = NativeMarshal.ResolveHandle(inputHandle) as OdbcConnection;
               if (stmt != null)
               {
                  try {
                     // For example, SQLAllocStmt passes 3, so the connection receives 3 together
                     // with the caller's output pointer and returns its own status.
                     int result = stmt.AllocHandle(handleType, outputHandle);
                     return result;
                  }
                  catch (Exception exception) {
                     stmt.PostRecord((ErrorCatalog.GeneralError).WithMessage(exception.Message));
                     return -1;
                  }
                  
               }
               break;
            }
         }
         // Reached for handle types outside 1 to 4, and for a parent handle that did not resolve
         // to the class its branch requires.
         return -2;
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLAllocStmt(IntPtr connectionHandle,IntPtr statementHandle)
      {
         LogHelper.Trace("SQLAllocStmt");
         // Type 3 routes to the connection branch of SQLAllocHandle, so connectionHandle has to
         // resolve to an OdbcConnection. Otherwise the result is -2, not the -1 that the statement
         // wrappers give.
         int retVal = SQLAllocHandle(3, connectionHandle, statementHandle);
         return(retVal);
      }

      //--------------------------------------------------------------------------//

      public int SQLBindCol(IntPtr statementHandle,UInt16 columnNumber,Int16 targetType,IntPtr targetValue,Int64 bufferLength,IntPtr strLen_or_Ind)
      {
         LogHelper.Trace("SQLBindCol");
         // The as-cast gives null both for a handle that does not resolve and for one of another
         // class. Either way the method returns -1 without posting a record, because there is no
         // object to hold it.
         OdbcStatement statement = NativeMarshal.ResolveHandle(statementHandle) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // Column number, C type, target buffer, Int64 buffer length and length/indicator
            // pointer are forwarded unchanged. No encoding is passed to BindColumn.
            return statement.BindColumn(columnNumber, targetType, targetValue, bufferLength, strLen_or_Ind);
         }
         catch (Exception ex) {
            // The exception's message is wrapped in the general-error record and posted on this
            // statement. The caller can then read it back through SQLGetDiagRec on the same handle
            // after the -1.
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLBindParam(IntPtr statementHandle,UInt16 parameterNumber,Int16 valueType,Int16 parameterType,UInt64 lengthPrecision,Int16 parameterScale,IntPtr parameterValue,IntPtr strLen_or_Ind)
      {
         LogHelper.Trace("SQLBindParam");
         OdbcStatement statement = NativeMarshal.ResolveHandle(statementHandle) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // Forwards to the same BindParameter that SQLBindParameter uses. Its parameter-type
            // slot gets 1, the ODBC input-parameter value, and its buffer-length slot gets 0,
            // because this call carries neither. SQLSetParam fills the same two slots with 2 and
            // -1.
            return statement.BindParameter(parameterNumber, (Int16)1, valueType, parameterType, lengthPrecision, parameterScale, parameterValue, 0, strLen_or_Ind);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLCancel(IntPtr statementHandle)
      {
         LogHelper.Trace("SQLCancel");
         OdbcStatement statement = NativeMarshal.ResolveHandle(statementHandle) as OdbcStatement;
         // An unresolved statement handle gives -1 with no record. Otherwise the statement's
         // status is passed back unchanged.
         if (statement == null)
            return -1;
         try {
            return statement.GetConnectionState();
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLCloseCursor(IntPtr statementHandle)
      {
         LogHelper.Trace("SQLCloseCursor");
         OdbcStatement statement = NativeMarshal.ResolveHandle(statementHandle) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // No text crosses the boundary here, so CloseCursor receives no encoding. Its status
            // code is returned as is.
            return statement.CloseCursor();
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLColAttribute(IntPtr statementHandle,UInt16 columnNumber,UInt16 fieldIdentifier,IntPtr characterAttribute,Int16 bufferLength,IntPtr stringLength,IntPtr numericAttribute)
      {
         LogHelper.Trace("SQLColAttribute");
         OdbcStatement statement = NativeMarshal.ResolveHandle(statementHandle) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // The ANSI code page is passed along with the text and numeric output pointers.
            // SQLColAttributeW makes the identical call with the Unicode value, and that is the
            // only difference between the two.
            return statement.GetColumnAttribute(columnNumber, fieldIdentifier, characterAttribute, bufferLength, stringLength, numericAttribute, codepage);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLColumns(IntPtr statementHandle,IntPtr catalogName,Int16 nameLength1,IntPtr schemaName,Int16 nameLength2,IntPtr tableName,Int16 nameLength3,IntPtr columnName,Int16 nameLength4)
      {
         LogHelper.Trace("SQLColumns");
         OdbcStatement statement = NativeMarshal.ResolveHandle(statementHandle) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // Each name arrives as a pointer plus a separate Int16 length. All four pairs go to
            // GetColumns unconverted, together with the ANSI code page, so decoding is left to the
            // statement.
            return statement.GetColumns(catalogName, nameLength1, schemaName, nameLength2, tableName, nameLength3, columnName, nameLength4, codepage);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLConnect(IntPtr connectionHandle,IntPtr serverName,Int16 nameLength1,IntPtr userName,Int16 nameLength2,IntPtr authentication,Int16 nameLength3)
      {
         LogHelper.Trace("SQLConnect");
         OdbcConnection connection = NativeMarshal.ResolveHandle(connectionHandle) as OdbcConnection;
         if (connection == null)
            return -1;
         try {
            // Server, user and authentication strings are forwarded as raw pointer/length pairs.
            // Connect decodes them with the ANSI code page, and its status is returned directly.
            return connection.Connect(serverName, nameLength1, userName, nameLength2, authentication, nameLength3, codepage);
         }
         catch (Exception ex) {
            connection.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLCopyDesc(System.IntPtr sourceDescHandle,System.IntPtr targetDescHandle)
      {
         LogHelper.Trace("SQLCopyDesc");
         OdbcDescriptor sourceDesc = NativeMarshal.ResolveHandle(sourceDescHandle) as OdbcDescriptor;
         OdbcDescriptor targetDesc = NativeMarshal.ResolveHandle(targetDescHandle) as OdbcDescriptor;
         // Both descriptors must resolve. If either does not, nothing is copied and -1 is returned
         // without a record on either side.
         if (sourceDesc == null || targetDesc == null)
            return -1;
         // This call has no try/catch, unlike most entry points here. An exception from CopyTo
         // therefore reaches the caller rather than being turned into a diagnostic record.
         return sourceDesc.CopyTo(targetDesc);
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLDataSources(IntPtr environmentHandle,UInt16 direction,IntPtr serverName,Int16 bufferLength1,IntPtr nameLength1,IntPtr description,Int16 bufferLength2,IntPtr nameLength2)
      {
         LogHelper.Trace("SQLDataSources");
         EnvironmentHandle environment = NativeMarshal.ResolveHandle(environmentHandle) as EnvironmentHandle;
         if (environment == null)
            return -1;
         try {
            // direction is forwarded untouched. The name and description buffers each travel with
            // their own Int16 capacity and length pointer, and the ANSI code page covers both
            // strings.
            return environment.GetDataSources(direction, serverName, bufferLength1, nameLength1, description, bufferLength2, nameLength2, codepage);
         }
         catch (Exception ex) {
            environment.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLDescribeCol(IntPtr statementHandle,UInt16 columnNumber,IntPtr columnName,Int16 bufferLength,IntPtr nameLength,IntPtr dataType,IntPtr columnSize,IntPtr decimalDigits,IntPtr nullable)
      {
         LogHelper.Trace("SQLDescribeCol");
         OdbcStatement statement = NativeMarshal.ResolveHandle(statementHandle) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // The column name buffer and its length pointer are the only text outputs. The type,
            // size, digits and nullability pointers are passed alongside, and the ANSI code page
            // goes with them.
            return statement.DescribeColumn(columnNumber, columnName, bufferLength, nameLength, dataType, columnSize, decimalDigits, nullable, codepage);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLDisconnect(IntPtr connectionHandle)
      {
         LogHelper.Trace("SQLDisconnect");
         OdbcConnection connection = NativeMarshal.ResolveHandle(connectionHandle) as OdbcConnection;
         if (connection == null)
            return -1;
         try {
            // Disconnect runs on the resolved connection. The connection object itself is not
            // freed here; that happens through SQLFreeHandle with type 2.
            return connection.Disconnect();
         }
         catch (Exception ex) {
            connection.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLEndTran( Int16 handleType,IntPtr handle,Int16 completionType)
      {
         LogHelper.Trace("SQLEndTran");
         // Only environment (1) and connection (2) handles are accepted. Any other type skips the
         // switch and gives -2, while a matching type whose handle fails to resolve gives -1.
         switch(handleType)
         {
            case 1 : {
               EnvironmentHandle environment = NativeMarshal.ResolveHandle(handle) as EnvironmentHandle;
               if (environment == null)
                  return -1;
               try {
                  // completionType is forwarded unchanged. Whether that value means commit or
                  // rollback is decided inside EndTransaction.
                  return environment.EndTransaction(completionType);
               }
               catch (Exception ex) {
                  environment.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
                  return -1;
               }
            }
            case 2 : {
               OdbcConnection connection = NativeMarshal.ResolveHandle(handle) as OdbcConnection;
               if (connection == null)
                  return -1;
               try {
                  // On the connection path the same completionType reaches the connection's
                  // EndTransaction. SQLTransact also uses this path when it has a connection.
                  return connection.EndTransaction(completionType);
               }
               catch (Exception ex) {
                  connection.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
                  return -1;
               }
            }
         }
         return -2;
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLError(IntPtr environmentHandle,IntPtr connectionHandle,IntPtr statementHandle,IntPtr sqlstate,IntPtr nativeError,IntPtr messageText,Int16 bufferLength,IntPtr textLength)
      {
         LogHelper.Trace("SQLError");
         // The older error call passes three handles and is answered from the first one that
         // resolves, in statement, connection, environment order.
         OdbcStatement statement = NativeMarshal.ResolveHandle(statementHandle) as OdbcStatement;
         if (statement != null)
         {
            try {
               // The statement is read through its DiagnosticsBase side, the same base the
               // diag-record calls resolve to. The first handle that resolves answers even if it
               // has nothing queued, so the later handles are not consulted.
               return ((DiagnosticsBase)statement).ReadError(sqlstate, nativeError, messageText, bufferLength, textLength, codepage);
            }
            catch (Exception exception) {
               statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(exception.Message));
               return -1;
            }
            
         }
         // Reached only when the statement handle did not resolve.
         OdbcConnection connection = NativeMarshal.ResolveHandle(connectionHandle) as OdbcConnection;
         if (connection != null)
         {
            try {
               return ((DiagnosticsBase)connection).ReadError(sqlstate, nativeError, messageText, bufferLength, textLength, codepage);
            }
            catch (Exception exception) {
               connection.PostRecord((ErrorCatalog.GeneralError).WithMessage(exception.Message));
               return -1;
            }
            
         }
         EnvironmentHandle environment = NativeMarshal.ResolveHandle(environmentHandle) as EnvironmentHandle;
         if (environment != null)
         {
            try {
               // The environment is tried last. Its ReadError is called directly, without the
               // DiagnosticsBase cast used for the other two.
               return environment.ReadError(sqlstate, nativeError, messageText, bufferLength, textLength, codepage);
            }
            catch (Exception exception) {
               environment.PostRecord((ErrorCatalog.GeneralError).WithMessage(exception.Message));
               return -1;
            }
         }
         // None of the three handles resolved, so there is no object on which to post a record.
         return -1;
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLExecDirect(IntPtr statementHandle,IntPtr statementText,int textLength)
      {
         LogHelper.Trace("SQLExecDirect");
         OdbcStatement statement = NativeMarshal.ResolveHandle(statementHandle) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // textLength is an int, wider than the Int16 lengths of the catalog calls. It reaches
            // ExecuteDirect with the raw text pointer and the ANSI code page.
            return statement.ExecuteDirect(statementText, textLength, codepage);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLExecute(IntPtr statementHandle)
      {
         LogHelper.Trace("SQLExecute");
         OdbcStatement statement = NativeMarshal.ResolveHandle(statementHandle) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // Execute takes no text argument, so no encoding is passed, and the statement's status
            // is returned unchanged.
            return statement.Execute();
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLFetch(IntPtr statementHandle)
      {
         LogHelper.Trace("SQLFetch");
         OdbcStatement statement = NativeMarshal.ResolveHandle(statementHandle) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // Fetch gets only the statement. Whatever status it reports, including 100 when it has
            // no more rows to give, is passed straight through.
            return statement.Fetch();
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLFetchScroll(System.IntPtr statementHandle,Int16 fetchOrientation,Int64 fetchOffset)
      {
         LogHelper.Trace("SQLFetchScroll");
         OdbcStatement statement = NativeMarshal.ResolveHandle(statementHandle) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // fetchOffset is Int64, so signed offsets and large row numbers reach FetchScroll
            // without narrowing. fetchOrientation is forwarded as is.
            return statement.FetchScroll(fetchOrientation, fetchOffset);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLFreeConnect(IntPtr connectionHandle)
      {
         LogHelper.Trace("SQLFreeConnect");
         // Type 2 makes SQLFreeHandle resolve the handle as a connection. A handle of another
         // class therefore gives -2 here rather than -1.
         int retVal = SQLFreeHandle(2, connectionHandle);
         return(retVal);
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLFreeEnv(IntPtr environmentHandle)
      {
         LogHelper.Trace("SQLFreeEnv");
         // Type 1 frees through the environment branch. Freeing does not reset the encoding
         // fields, so later calls keep the values of the last environment allocated.
         int retVal = SQLFreeHandle(1, environmentHandle);
         return(retVal);
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLFreeHandle( Int16 handleType,IntPtr handle)
      {
         LogHelper.Trace("SQLFreeHandle");
         // Dispatch mirrors SQLAllocHandle. Types 1 to 4 each resolve the handle as their own
         // class and call that object's release method. An unknown type, or a handle of the wrong
         // class, leaves the switch and returns -2.
         switch(handleType)
         {
            case 1 : {
               EnvironmentHandle environment = NativeMarshal.ResolveHandle(handle) as EnvironmentHandle;
               if (environment != null)
               {
                  try {
                     // The environment's own release status is returned as is.
                     return environment.FreeHandle();
                  }
                  catch (Exception ex) {
                     environment.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
                     // A failed release still posts its record on the object that was being freed,
                     // and the method returns -1.
                     return -1;
                  }
                  
               }
               break;
            }
            case 2 : {
               // A connection handle is released by the connection itself, through
               // FreeConnectionHandle.
               OdbcConnection connection = NativeMarshal.ResolveHandle(handle) as OdbcConnection;
               if (connection != null)
               {
                  try {
                     return connection.FreeConnectionHandle();
                  }
                  catch (Exception ex) {
                     connection.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
                     return -1;
                  }
                  
               }
               break;
            }
            case 3 : {
               OdbcStatement statement = NativeMarshal.ResolveHandle(handle) as OdbcStatement;
               if (statement != null)
               {
                  try {
                     return statement.ResolveHandleDiagnostics();
                  }
                  catch (Exception ex) {
                     statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
                     return -1;
                  }
                  
               }
               break;
            }
            case 4 : {
               // Descriptor handles are released by the descriptor itself. A handle that resolves
               // to something else falls out of the case and ends in -2.
               OdbcDescriptor descriptor = NativeMarshal.ResolveHandle(handle) as OdbcDescriptor;
               if (descriptor != null)
               {
                  try {
                     return descriptor.FreeHandle();
                  }
                  catch (Exception ex) {
                     descriptor.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
                     return -1;
                  }
                  
               }
               break;
            }
         }
         // Reached for types outside 1 to 4, and for handles that did not resolve to the class
         // their case expects.
         return -2;
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLFreeStmt(IntPtr statementHandle,UInt16 option)
      {
         LogHelper.Trace("SQLFreeStmt");
         OdbcStatement statement = NativeMarshal.ResolveHandle(statementHandle) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // option is forwarded untouched to FreeStatement. Unlike SQLFreeHandle, a statement
            // handle that fails to resolve gives -1 here, not -2.
            return statement.FreeStatement(option);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLGetConnectAttr(IntPtr connectionHandle,System.Int32 attribute,System.IntPtr value,System.Int32 bufferLength,System.IntPtr stringLength)
      {
         LogHelper.Trace("SQLGetConnectAttr");
         OdbcConnection connection = NativeMarshal.ResolveHandle(connectionHandle) as OdbcConnection;
         if (connection == null)
            return -1;
         try {
            // attribute, the output buffer, its Int32 length and the string-length pointer go
            // through together with the ANSI code page.
            return connection.GetConnectAttr(attribute, value, bufferLength, stringLength, codepage);
         }
         catch (Exception ex) {
            connection.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLGetConnectOption(IntPtr connectionHandle,UInt16 option,IntPtr value)
      {
         LogHelper.Trace("SQLGetConnectOption");
         OdbcConnection connection = NativeMarshal.ResolveHandle(connectionHandle) as OdbcConnection;
         if (connection == null)
            return -1;
         try {
            // Maps the older option call onto GetConnectAttr. The UInt16 option widens to Int32
            // without change, so 65535 stays 65535. The buffer length is -1 and no string-length
            // pointer is supplied.
            return connection.GetConnectAttr((Int32)option, value, -1, System.IntPtr.Zero, codepage);
         }
         catch (Exception ex) {
            connection.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLGetCursorName(IntPtr statementHandle,IntPtr cursorName,Int16 bufferLength,IntPtr nameLength)
      {
         LogHelper.Trace("SQLGetCursorName");
         OdbcStatement statement = NativeMarshal.ResolveHandle(statementHandle) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // The cursor name is written into the caller's buffer by GetCursorName, using the ANSI
            // code page and bounded by the Int16 bufferLength.
            return statement.GetCursorName(cursorName, bufferLength, nameLength, codepage);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLGetData(IntPtr statementHandle,UInt16 columnNumber,Int16 targetType,IntPtr targetValue,Int64 bufferLength,IntPtr strLen_or_Ind)
      {
         LogHelper.Trace("SQLGetData");
         OdbcStatement statement = NativeMarshal.ResolveHandle(statementHandle) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // Unlike SQLBindCol, this call passes the ANSI code page along with the target type,
            // buffer, Int64 length and indicator pointer.
            return statement.GetData(columnNumber, targetType, targetValue, bufferLength, strLen_or_Ind, codepage);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLGetDescField(IntPtr descriptorHandle,Int16 recNumber,Int16 fieldIdentifier,IntPtr value,Int32 bufferLength,IntPtr stringLength)
      {
         LogHelper.Trace("SQLGetDescField");
         OdbcDescriptor descriptor = NativeMarshal.ResolveHandle(descriptorHandle) as OdbcDescriptor;
         if (descriptor == null)
            return -1;
         try {
            // recNumber and fieldIdentifier select the field. The Int32 bufferLength and the ANSI
            // code page go with the output pointer.
            return descriptor.GetDescField(recNumber, fieldIdentifier, value, bufferLength, stringLength, codepage);
         }
         catch (Exception ex) {
            descriptor.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLGetDescRec(IntPtr descriptorHandle,Int16 recNumber,IntPtr name,Int16 bufferLength,IntPtr stringLength,IntPtr type,IntPtr subType,IntPtr length,IntPtr precision,IntPtr scale,IntPtr nullable)
      {
         LogHelper.Trace("SQLGetDescRec");
         OdbcDescriptor descriptor = NativeMarshal.ResolveHandle(descriptorHandle) as OdbcDescriptor;
         if (descriptor == null)
            return -1;
         try {
            // name, with its Int16 capacity and length pointer, is the only text output. The seven
            // other pointers are passed alongside it in the same order the caller gave them.
            return descriptor.GetDescRec(recNumber, name, bufferLength, stringLength, type, subType, length, precision, scale, nullable, codepage);
         }
         catch (Exception ex) {
            descriptor.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLGetDiagField( Int16 handleType,IntPtr handle,Int16 recNumber,Int16 diagIdentifier,IntPtr diagInfo,Int16 bufferLength,IntPtr stringLength)
      {
         LogHelper.Trace("SQLGetDiagField");
         // All handle kinds resolve here because they are read through DiagnosticsBase. The lookup
         // uses only the handle, not handleType.
         DiagnosticsBase diagnostics = NativeMarshal.ResolveHandle(handle) as DiagnosticsBase;
         if (diagnostics == null)
            return 100;
         try {
            return diagnostics.GetDiagField(recNumber, diagIdentifier, diagInfo, bufferLength, stringLength, codepage);
         }
         catch (Exception ex) {
            // If reading a field throws, the failure becomes a new record on the same object the
            // field was being read from.
            diagnostics.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLGetDiagRec( Int16 handleType,IntPtr handle,Int16 recNumber,IntPtr sqlstate,IntPtr nativeError,IntPtr messageText,Int16 bufferLength,IntPtr textLength)
      {
         LogHelper.Trace("SQLGetDiagRec");
         DiagnosticsBase diagnostics = NativeMarshal.ResolveHandle(handle) as DiagnosticsBase;
         if (diagnostics == null)
            return 100;
         try {
            // recNumber selects the record. SQLSTATE, native error and message text go to the
            // caller's pointers, and the message is encoded with the ANSI code page.
            return diagnostics.GetDiagRec(recNumber, sqlstate, nativeError, messageText, bufferLength, textLength, codepage);
         }
         catch (Exception ex) {
            diagnostics.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLGetEnvAttr(IntPtr environmentHandle,Int32 attribute,IntPtr value,Int32 bufferLength,IntPtr stringLength)
      {
         LogHelper.Trace("SQLGetEnvAttr");
         EnvironmentHandle environment = NativeMarshal.ResolveHandle(environmentHandle) as EnvironmentHandle;
         if (environment == null)
            return -1;
         try {
            // GetEnvAttribute receives the ANSI code page as well as the attribute, value pointer,
            // Int32 buffer length and string-length pointer.
            return environment.GetEnvAttribute(attribute, value, bufferLength, stringLength, codepage);
         }
         catch (Exception ex) {
            environment.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLGetFunctions(IntPtr connectionHandle,UInt16 functionId,IntPtr supported)
      {
         LogHelper.Trace("SQLGetFunctions");
         throw new NotImplementedException(ErrorFactory.Format("All functions should be returned in native code.", new object[] {}));
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLGetInfo(IntPtr connectionHandle,UInt16 infoType,IntPtr infoValue,Int16 bufferLength,IntPtr stringLength)
      {
         LogHelper.Trace("SQLGetInfo");
         OdbcConnection connection = NativeMarshal.ResolveHandle(connectionHandle) as OdbcConnection;
         if (connection == null)
            return -1;
         try {
            // infoType and the Int16 buffer length go to GetInfo. Any text answer is produced with
            // the ANSI code page passed here.
            return connection.GetInfo(infoType, infoValue, bufferLength, stringLength, codepage);
         }
         catch (Exception ex) {
            connection.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLGetStmtAttr(IntPtr statementHandle,Int32 attribute,IntPtr value,Int32 bufferLength,IntPtr stringLength)
      {
         LogHelper.Trace("SQLGetStmtAttr");
         OdbcStatement statement = NativeMarshal.ResolveHandle(statementHandle) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // Same shape as SQLGetConnectAttr, but resolved against a statement and forwarded to
            // GetStatementAttribute with the ANSI code page.
            return statement.GetStatementAttribute(attribute, value, bufferLength, stringLength, codepage);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLGetStmtOption(IntPtr statementHandle,UInt16 option,IntPtr value)
      {
         LogHelper.Trace("SQLGetStmtOption");
         OdbcStatement statement = NativeMarshal.ResolveHandle(statementHandle) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // Same mapping as SQLGetConnectOption, with the UInt16 option widened to Int32. The
            // differences are a buffer length of 0 instead of -1 and no string-length pointer.
            return statement.GetStatementAttribute((Int32)option, value, 0, System.IntPtr.Zero, codepage);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLGetTypeInfo(IntPtr statementHandle,Int16 dataType)
      {
         LogHelper.Trace("SQLGetTypeInfo");
         OdbcStatement statement = NativeMarshal.ResolveHandle(statementHandle) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // dataType is forwarded unchanged, and GetTypeInfo receives the ANSI code page along
            // with it.
            return statement.GetTypeInfo(dataType, codepage);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLNumResultCols(IntPtr statementHandle,IntPtr columnCount)
      {
         LogHelper.Trace("SQLNumResultCols");
         OdbcStatement statement = NativeMarshal.ResolveHandle(statementHandle) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // columnCount is the caller's pointer, handed over unchanged. The return value is only
            // the status reported by GetColumnCount.
            return statement.GetColumnCount(columnCount);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLParamData(IntPtr statementHandle,IntPtr value)
      {
         LogHelper.Trace("SQLParamData");
         OdbcStatement statement = NativeMarshal.ResolveHandle(statementHandle) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // The caller's value pointer is passed straight to ParamData, and no encoding is
            // involved.
            return statement.ParamData(value);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLPrepare(IntPtr statementHandle,IntPtr statementText,int textLength)
      {
         LogHelper.Trace("SQLPrepare");
         OdbcStatement statement = NativeMarshal.ResolveHandle(statementHandle) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // The statement text and its int length go to Prepare with the ANSI code page. That is
            // the same text path SQLExecDirect uses.
            return statement.Prepare(statementText, textLength, codepage);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLPutData(System.IntPtr statementHandle,System.IntPtr data,Int64 strLen_or_Ind)
      {
         LogHelper.Trace("SQLPutData");
         OdbcStatement statement = NativeMarshal.ResolveHandle(statementHandle) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // strLen_or_Ind stays Int64 and travels with the data pointer. PutData receives no
            // encoding argument.
            return statement.PutData(data, strLen_or_Ind);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLRowCount(IntPtr statementHandle,IntPtr rowCount)
      {
         LogHelper.Trace("SQLRowCount");
         OdbcStatement statement = NativeMarshal.ResolveHandle(statementHandle) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // rowCount is the caller's output pointer. GetRowCount gets it unchanged and decides
            // the status.
            return statement.GetRowCount(rowCount);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLSetConnectAttr(IntPtr connectionHandle,System.Int32 attribute,System.IntPtr value,System.Int32 stringLength)
      {
         LogHelper.Trace("SQLSetConnectAttr");
         OdbcConnection connection = NativeMarshal.ResolveHandle(connectionHandle) as OdbcConnection;
         if (connection == null)
            return -1;
         try {
            // value and its Int32 stringLength go to SetConnectAttr together with the ANSI code
            // page, and the connection's status is returned.
            return connection.SetConnectAttr(attribute, value, stringLength, codepage);
         }
         catch (Exception ex) {
            connection.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLSetConnectOption(IntPtr connectionHandle,UInt16 option,UInt64 value)
      {
         LogHelper.Trace("SQLSetConnectOption");
         OdbcConnection connection = NativeMarshal.ResolveHandle(connectionHandle) as OdbcConnection;
         if (connection == null)
            return -1;
         try {
            // The UInt64 value is packed into the pointer argument. The cast to Int64 is
            // unchecked, so 0xFFFFFFFFFFFFFFFF becomes -1. In a 32-bit process, new IntPtr(long)
            // throws OverflowException for values beyond 32 bits, for example 4294967296, and the
            // catch below turns that into -1.
            return connection.SetConnectAttr((Int32)option, new System.IntPtr((Int64)value), 0, codepage);
         }
         catch (Exception ex) {
            connection.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLSetCursorName(IntPtr statementHandle,IntPtr cursorName,Int16 nameLength)
      {
         LogHelper.Trace("SQLSetCursorName");
         OdbcStatement statement = NativeMarshal.ResolveHandle(statementHandle) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // The new cursor name arrives as a pointer with an Int16 length. SetCursorName decodes
            // it with the ANSI code page.
            return statement.SetCursorName(cursorName, nameLength, codepage);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLSetDescField(IntPtr descriptorHandle,Int16 recNumber,Int16 fieldIdentifier,IntPtr value,Int64 bufferLength)
      {
         LogHelper.Trace("SQLSetDescField");
         OdbcDescriptor descriptor = NativeMarshal.ResolveHandle(descriptorHandle) as OdbcDescriptor;
         if (descriptor == null)
            return -1;
         try {
            // bufferLength is Int64 here, unlike the Int32 used by SQLGetDescField. It is
            // forwarded with the ANSI code page.
            return descriptor.SetDescField(recNumber, fieldIdentifier, value, bufferLength, codepage);
         }
         catch (Exception ex) {
            descriptor.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLSetDescRec(IntPtr descriptorHandle,Int16 recNumber,Int16 type,Int16 subType,Int64 length,Int16 precision,Int16 scale,IntPtr data,IntPtr stringLength,IntPtr indicator)
      {
         LogHelper.Trace("SQLSetDescRec");
         OdbcDescriptor descriptor = NativeMarshal.ResolveHandle(descriptorHandle) as OdbcDescriptor;
         if (descriptor == null)
            return -1;
         try {
            // All nine record values, including the data, string-length and indicator pointers, go
            // to SetDescRec in the caller's order.
            return descriptor.SetDescRec(recNumber, type, subType, length, precision, scale, data, stringLength, indicator, codepage);
         }
         catch (Exception ex) {
            descriptor.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLSetEnvAttr(IntPtr environmentHandle,Int32 attribute,IntPtr value,Int32 stringLength)
      {
         LogHelper.Trace("SQLSetEnvAttr");
         EnvironmentHandle environment = NativeMarshal.ResolveHandle(environmentHandle) as EnvironmentHandle;
         if (environment == null)
            return -1;
         try {
            // SetEnvAttribute receives no encoding argument, only the attribute, the value pointer
            // and the Int32 length.
            return environment.SetEnvAttribute(attribute, value, stringLength);
         }
         catch (Exception ex) {
            environment.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLSetParam(IntPtr statementHandle,UInt16 parameterNumber,Int16 valueType,Int16 parameterType,UInt64 lengthPrecision,Int16 parameterScale,IntPtr parameterValue,IntPtr strLen_or_Ind)
      {
         LogHelper.Trace("SQLSetParam");
         OdbcStatement statement = NativeMarshal.ResolveHandle(statementHandle) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // Same BindParameter as SQLBindParam, but 2, the ODBC input-output value, fills the
            // parameter-type slot and -1 fills the buffer-length slot.
            return statement.BindParameter(parameterNumber, (Int16)2, valueType, parameterType, lengthPrecision, parameterScale, parameterValue, -1, strLen_or_Ind);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLSetStmtAttr(IntPtr statementHandle,Int32 attribute,IntPtr value,Int32 stringLength)
      {
         LogHelper.Trace("SQLSetStmtAttr");
         OdbcStatement statement = NativeMarshal.ResolveHandle(statementHandle) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // SetStatementAttribute gets the attribute, value pointer, Int32 length and the ANSI
            // code page.
            return statement.SetStatementAttribute(attribute, value, stringLength, codepage);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLSetStmtOption(IntPtr statementHandle,UInt16 option,UInt64 value)
      {
         LogHelper.Trace("SQLSetStmtOption");
         OdbcStatement statement = NativeMarshal.ResolveHandle(statementHandle) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // Same packing as SQLSetConnectOption. An unchecked UInt64-to-Int64 cast turns
            // UInt64.MaxValue into -1, and on a 32-bit process a value above 32 bits makes new
            // IntPtr(long) throw, which ends in -1 here.
            return statement.SetStatementAttribute((Int32)option, new System.IntPtr((Int64)value), 0, codepage);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLSpecialColumns(IntPtr statementHandle,UInt16 identifierType,IntPtr catalogName,Int16 nameLength1,IntPtr schemaName,Int16 nameLength2,IntPtr tableName,Int16 nameLength3,UInt16 scope,UInt16 nullable)
      {
         LogHelper.Trace("SQLSpecialColumns");
         OdbcStatement statement = NativeMarshal.ResolveHandle(statementHandle) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // identifierType, scope and nullable are forwarded as UInt16, and the three name pairs
            // go through with the ANSI code page.
            return statement.GetSpecialColumns(identifierType, catalogName, nameLength1, schemaName, nameLength2, tableName, nameLength3, scope, nullable, codepage);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLStatistics(IntPtr statementHandle,IntPtr catalogName,Int16 nameLength1,IntPtr schemaName,Int16 nameLength2,IntPtr tableName,Int16 nameLength3,UInt16 unique,UInt16 reserved)
      {
         LogHelper.Trace("SQLStatistics");
         OdbcStatement statement = NativeMarshal.ResolveHandle(statementHandle) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // unique and reserved are forwarded unchanged after the three name pairs. The ANSI
            // code page is the last argument.
            return statement.GetStatistics(catalogName, nameLength1, schemaName, nameLength2, tableName, nameLength3, unique, reserved, codepage);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLTables(IntPtr statementHandle,IntPtr catalogName,Int16 nameLength1,IntPtr schemaName,Int16 nameLength2,IntPtr tableName,Int16 nameLength3,IntPtr tableType,Int16 nameLength4)
      {
         LogHelper.Trace("SQLTables");
         OdbcStatement statement = NativeMarshal.ResolveHandle(statementHandle) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // tableType travels as a fourth pointer/length pair beside the three name pairs, all
            // decoded with the ANSI code page inside GetTables.
            return statement.GetTables(catalogName, nameLength1, schemaName, nameLength2, tableName, nameLength3, tableType, nameLength4, codepage);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLTransact(IntPtr environmentHandle,IntPtr connectionHandle,UInt16 completionType)
      {
         LogHelper.Trace("SQLTransact");
         // Both lookups run before either result is checked, so an unresolved environment handle
         // is harmless when the connection handle resolves.
         EnvironmentHandle environment = NativeMarshal.ResolveHandle(environmentHandle) as EnvironmentHandle;
         OdbcConnection connection = NativeMarshal.ResolveHandle(connectionHandle) as OdbcConnection;
         // At least one of the two handles has to resolve. The environment is used when only it
         // resolves, and the connection whenever it does. Neither gives -1.
         if (environment != null && connection == null)
         {
            try {
               // The (Int16) cast on a UInt16 is unchecked and wraps values above 32767, so 65535
               // becomes -1 before EndTransaction sees it. SQLEndTran takes Int16 to begin with.
               return environment.EndTransaction((Int16)completionType);
            }
            catch (Exception ex) {
               environment.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
               return -1;
            }
            
         }
         if (connection != null)
         {
            try {
               return connection.EndTransaction((Int16)completionType);
            }
            catch (Exception ex) {
               connection.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
               return -1;
            }
            
         }
         return -1;
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLBrowseConnect(System.IntPtr hdbc,System.IntPtr szConnStrIn,System.Int16 cbConnStrIn,System.IntPtr szConnStrOut,System.Int16 cbConnStrOutMax,System.IntPtr pcbConnStrOut)
      {
         LogHelper.Trace("SQLBrowseConnect");
         OdbcConnection connection = NativeMarshal.ResolveHandle(hdbc) as OdbcConnection;
         if (connection == null)
            return -1;
         try {
            // The input connection string and the output buffer with its capacity and length
            // pointer go to BrowseConnect with the ANSI code page.
            return connection.BrowseConnect(szConnStrIn, cbConnStrIn, szConnStrOut, cbConnStrOutMax, pcbConnStrOut, codepage);
         }
         catch (Exception ex) {
            connection.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLBulkOperations(IntPtr statementHandle,Int16 operation)
      {
         LogHelper.Trace("SQLBulkOperations");
         OdbcStatement statement = NativeMarshal.ResolveHandle(statementHandle) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // operation is forwarded unchanged, and BulkOperation takes no encoding.
            return statement.BulkOperation(operation);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLColAttributes(IntPtr hstmt,UInt16 icol,UInt16 fDescType,IntPtr rgbDesc,Int16 cbDescMax,IntPtr pcbDesc,IntPtr pfDesc)
      {
         LogHelper.Trace("SQLColAttributes");
         OdbcStatement statement = NativeMarshal.ResolveHandle(hstmt) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // This is a separate method from SQLColAttribute's GetColumnAttribute:
            // GetColumnAttributes gets the same kinds of pointers in the older argument order,
            // with the ANSI code page.
            return statement.GetColumnAttributes(icol, fDescType, rgbDesc, cbDescMax, pcbDesc, pfDesc, codepage);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLColumnPrivileges(IntPtr hstmt,IntPtr szCatalogName,Int16 cbCatalogName,IntPtr szSchemaName,Int16 cbSchemaName,IntPtr szTableName,Int16 cbTableName,IntPtr szColumnName,Int16 cbColumnName)
      {
         LogHelper.Trace("SQLColumnPrivileges");
         OdbcStatement statement = NativeMarshal.ResolveHandle(hstmt) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // The four name pairs reach GetColumnPrivileges in catalog, schema, table, column
            // order, with the ANSI code page.
            return statement.GetColumnPrivileges(szCatalogName, cbCatalogName, szSchemaName, cbSchemaName, szTableName, cbTableName, szColumnName, cbColumnName, codepage);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLDescribeParam(System.IntPtr hstmt,System.UInt16 ipar,System.IntPtr pfSqlType,System.IntPtr pcbParamDef,System.IntPtr pibScale,System.IntPtr pfNullable)
      {
         LogHelper.Trace("SQLDescribeParam");
         OdbcStatement statement = NativeMarshal.ResolveHandle(hstmt) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // No encoding is passed, since none of the four pointers for SQL type, size, scale and
            // nullability carries text.
            return statement.DescribeParameter(ipar, pfSqlType, pcbParamDef, pibScale, pfNullable);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLExtendedFetch(IntPtr hstmt,UInt16 fFetchType,Int64 irow,IntPtr pcrow,IntPtr rgfRowStatus)
      {
         LogHelper.Trace("SQLExtendedFetch");
         OdbcStatement statement = NativeMarshal.ResolveHandle(hstmt) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // fFetchType, the Int64 irow, and the row-count and row-status pointers go to
            // ExtendedFetch without any conversion.
            return statement.ExtendedFetch(fFetchType, irow, pcrow, rgfRowStatus);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLForeignKeys(IntPtr hstmt,IntPtr szPkCatalogName,Int16 cbPkCatalogName,IntPtr szPkSchemaName,Int16 cbPkSchemaName,IntPtr szPkTableName,Int16 cbPkTableName,IntPtr szFkCatalogName,Int16 cbFkCatalogName,IntPtr szFkSchemaName,Int16 cbFkSchemaName,IntPtr szFkTableName,Int16 cbFkTableName)
      {
         LogHelper.Trace("SQLForeignKeys");
         OdbcStatement statement = NativeMarshal.ResolveHandle(hstmt) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // Six name/length pairs, primary-key side first and then foreign-key side, reach
            // GetForeignKeys in the same order, followed by the ANSI code page.
            return statement.GetForeignKeys(szPkCatalogName, cbPkCatalogName, szPkSchemaName, cbPkSchemaName, szPkTableName, cbPkTableName, szFkCatalogName, cbFkCatalogName, szFkSchemaName, cbFkSchemaName, szFkTableName, cbFkTableName, codepage);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLMoreResults(IntPtr hstmt)
      {
         LogHelper.Trace("SQLMoreResults");
         OdbcStatement statement = NativeMarshal.ResolveHandle(hstmt) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // MoreResults takes only the statement. Its status is returned as given.
            return statement.MoreResults();
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLNativeSql(System.IntPtr hdbc,System.IntPtr szSqlStrIn,System.Int32 cchSqlStrIn,System.IntPtr szSqlStr,System.Int32 cchSqlStrMax,System.IntPtr pcbSqlStr)
      {
         LogHelper.Trace("SQLNativeSql");
         OdbcConnection connection = NativeMarshal.ResolveHandle(hdbc) as OdbcConnection;
         if (connection == null)
            return -1;
         // This ANSI form has no try/catch, unlike SQLNativeSqlW, so an exception from NativeSql
         // is not posted on the connection.
         return connection.NativeSql(szSqlStrIn, cchSqlStrIn, szSqlStr, cchSqlStrMax, pcbSqlStr, codepage);
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLNumParams(IntPtr hstmt,IntPtr pcpar)
      {
         LogHelper.Trace("SQLNumParams");
         OdbcStatement statement = NativeMarshal.ResolveHandle(hstmt) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // pcpar is handed unchanged to GetParameterCount, which decides the status.
            return statement.GetParameterCount(pcpar);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLParamOptions(IntPtr hstmt,UInt64 crow,IntPtr pirow)
      {
         LogHelper.Trace("SQLParamOptions");
         // Holds each attribute call's status so one expression can both test it and return it.
         int iResult = 0;
         OdbcStatement statement = NativeMarshal.ResolveHandle(hstmt) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // 22 and 21 are the standard ODBC statement attributes for the parameter-set size and
            // the processed-rows pointer. The size is set first. Any nonzero result, including
            // success with info (1) or an error, is returned at once and skips setting the
            // pointer.
            if ((iResult = statement.SetStatementAttribute(22, new System.IntPtr((Int64)crow), 0, codepage)) != 0)
            {
               return iResult;
            }
         }
         catch (Exception ex) {
            // An exception while setting the size also stops the method before the pointer
            // attribute is touched.
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
         try {
            // pirow goes through as the caller's pointer itself, not as a number packed into a
            // pointer the way crow was.
            if ((iResult = statement.SetStatementAttribute(21, pirow, 0, codepage)) != 0)
            {
               return iResult;
            }
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
         // Reached when both attribute calls returned zero.
         return 0;
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLPrimaryKeys(IntPtr hstmt,IntPtr szCatalogName,Int16 cbCatalogName,IntPtr szSchemaName,Int16 cbSchemaName,IntPtr szTableName,Int16 cbTableName)
      {
         LogHelper.Trace("SQLPrimaryKeys");
         OdbcStatement statement = NativeMarshal.ResolveHandle(hstmt) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // Three name pairs and the ANSI code page go to GetPrimaryKeys.
            return statement.GetPrimaryKeys(szCatalogName, cbCatalogName, szSchemaName, cbSchemaName, szTableName, cbTableName, codepage);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLProcedureColumns(IntPtr hstmt,IntPtr szCatalogName,Int16 cbCatalogName,IntPtr szSchemaName,Int16 cbSchemaName,IntPtr szProcName,Int16 cbProcName,IntPtr szColumnName,Int16 cbColumnName)
      {
         LogHelper.Trace("SQLProcedureColumns");
         OdbcStatement statement = NativeMarshal.ResolveHandle(hstmt) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // Procedure name and column name pairs follow the catalog and schema pairs, and
            // GetProcedureColumns receives the ANSI code page.
            return statement.GetProcedureColumns(szCatalogName, cbCatalogName, szSchemaName, cbSchemaName, szProcName, cbProcName, szColumnName, cbColumnName, codepage);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLProcedures(IntPtr hstmt,IntPtr szCatalogName,Int16 cbCatalogName,IntPtr szSchemaName,Int16 cbSchemaName,IntPtr szProcName,Int16 cbProcName)
      {
         LogHelper.Trace("SQLProcedures");
         OdbcStatement statement = NativeMarshal.ResolveHandle(hstmt) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // The same three-pair shape as SQLPrimaryKeys, with a procedure name in the table
            // slot.
            return statement.GetProcedures(szCatalogName, cbCatalogName, szSchemaName, cbSchemaName, szProcName, cbProcName, codepage);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLSetPos(IntPtr hstmt,UInt64 irow,UInt16 fOption,UInt16 fLock)
      {
         LogHelper.Trace("SQLSetPos");
         OdbcStatement statement = NativeMarshal.ResolveHandle(hstmt) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // irow stays UInt64, and fOption and fLock are forwarded unchanged. SetPosition
            // receives no encoding.
            return statement.SetPosition(irow, fOption, fLock);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLTablePrivileges(IntPtr hstmt,IntPtr szCatalogName,Int16 cbCatalogName,IntPtr szSchemaName,Int16 cbSchemaName,IntPtr szTableName,Int16 cbTableName)
      {
         LogHelper.Trace("SQLTablePrivileges");
         OdbcStatement statement = NativeMarshal.ResolveHandle(hstmt) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // The three name pairs and the ANSI code page go to GetTablePrivileges.
            return statement.GetTablePrivileges(szCatalogName, cbCatalogName, szSchemaName, cbSchemaName, szTableName, cbTableName, codepage);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLDrivers(System.IntPtr henv,System.UInt16 fDirection,System.IntPtr szDriverDesc,System.Int16 cbDriverDescMax,System.IntPtr pcbDriverDesc,System.IntPtr szDriverAttributes,System.Int16 cbDrvrAttrMax,System.IntPtr pcbDrvrAttr)
      {
         LogHelper.Trace("SQLDrivers");
         EnvironmentHandle environment = NativeMarshal.ResolveHandle(henv) as EnvironmentHandle;
         if (environment == null)
            return -1;
         try {
            // The driver description and attribute buffers, each with its own Int16 capacity and
            // length pointer, go to GetDrivers with the ANSI code page.
            return environment.GetDrivers(fDirection, szDriverDesc, cbDriverDescMax, pcbDriverDesc, szDriverAttributes, cbDrvrAttrMax, pcbDrvrAttr, codepage);
         }
         catch (Exception ex) {
            environment.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLBindParameter(IntPtr hstmt,UInt16 ipar,Int16 fParamType,Int16 fCType,Int16 fSqlType,UInt64 cbColDef,Int16 ibScale,IntPtr rgbValue,Int64 cbValueMax,IntPtr pcbValue)
      {
         LogHelper.Trace("SQLBindParameter");
         OdbcStatement statement = NativeMarshal.ResolveHandle(hstmt) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // This is the full form: all nine values reach BindParameter in the order SQLBindParam
            // and SQLSetParam also use. Those two differ from it only in the constants they
            // supply.
            return statement.BindParameter(ipar, fParamType, fCType, fSqlType, cbColDef, ibScale, rgbValue, cbValueMax, pcbValue);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLDriverConnect(IntPtr hdbc,IntPtr hwnd,IntPtr szConnStrIn,Int16 cbConnStrIn,IntPtr szConnStrOut,Int16 cbConnStrOutMax,IntPtr pcbConnStrOut,UInt16 fDriverCompletion)
      {
         LogHelper.Trace("SQLDriverConnect");
         OdbcConnection connection = NativeMarshal.ResolveHandle(hdbc) as OdbcConnection;
         if (connection == null)
            return -1;
         try {
            // hwnd and fDriverCompletion go through untouched. The in and out connection strings
            // travel as pointer/length pairs with the ANSI code page.
            return connection.DriverConnect(hwnd, szConnStrIn, cbConnStrIn, szConnStrOut, cbConnStrOutMax, pcbConnStrOut, fDriverCompletion, codepage);
         }
         catch (Exception ex) {
            connection.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLSetScrollOptions(IntPtr hstmt,UInt16 fConcurrency,Int64 crowKeyset,UInt16 crowRowset)
      {
         LogHelper.Trace("SQLSetScrollOptions");
         OdbcStatement statement = NativeMarshal.ResolveHandle(hstmt) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // fConcurrency, the Int64 keyset size and the UInt16 rowset size go to
            // SetScrollOptions, which also receives the ANSI code page.
            return statement.SetScrollOptions(fConcurrency, crowKeyset, crowRowset, codepage);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLColAttributeW(IntPtr statementHandle,UInt16 columnNumber,UInt16 fieldIdentifier,IntPtr characterAttribute,Int16 bufferLength,IntPtr stringLength,IntPtr numericAttribute)
      {
         LogHelper.Trace("SQLColAttributeW");
         OdbcStatement statement = NativeMarshal.ResolveHandle(statementHandle) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // This is the wide form of SQLColAttribute: the call is the same except that unicode
            // replaces codepage.
            return statement.GetColumnAttribute(columnNumber, fieldIdentifier, characterAttribute, bufferLength, stringLength, numericAttribute, unicode);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLColumnsW(IntPtr statementHandle,IntPtr catalogName,Int16 nameLength1,IntPtr schemaName,Int16 nameLength2,IntPtr tableName,Int16 nameLength3,IntPtr columnName,Int16 nameLength4)
      {
         LogHelper.Trace("SQLColumnsW");
         OdbcStatement statement = NativeMarshal.ResolveHandle(statementHandle) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // Same as SQLColumns except that the four name pairs are decoded with the Unicode
            // value.
            return statement.GetColumns(catalogName, nameLength1, schemaName, nameLength2, tableName, nameLength3, columnName, nameLength4, unicode);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLConnectW(IntPtr connectionHandle,IntPtr serverName,Int16 nameLength1,IntPtr userName,Int16 nameLength2,IntPtr authentication,Int16 nameLength3)
      {
         LogHelper.Trace("SQLConnectW");
         OdbcConnection connection = NativeMarshal.ResolveHandle(connectionHandle) as OdbcConnection;
         if (connection == null)
            return -1;
         try {
            // The wide connect passes the same three pairs as SQLConnect, with unicode as the
            // encoding.
            return connection.Connect(serverName, nameLength1, userName, nameLength2, authentication, nameLength3, unicode);
         }
         catch (Exception ex) {
            connection.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLDataSourcesW(IntPtr environmentHandle,UInt16 direction,IntPtr serverName,Int16 bufferLength1,IntPtr nameLength1,IntPtr description,Int16 bufferLength2,IntPtr nameLength2)
      {
         LogHelper.Trace("SQLDataSourcesW");
         EnvironmentHandle environment = NativeMarshal.ResolveHandle(environmentHandle) as EnvironmentHandle;
         if (environment == null)
            return -1;
         try {
            // Same as SQLDataSources, but the name and description buffers are filled using the
            // Unicode value.
            return environment.GetDataSources(direction, serverName, bufferLength1, nameLength1, description, bufferLength2, nameLength2, unicode);
         }
         catch (Exception ex) {
            environment.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLDescribeColW(IntPtr statementHandle,UInt16 columnNumber,IntPtr columnName,Int16 bufferLength,IntPtr nameLength,IntPtr dataType,IntPtr columnSize,IntPtr decimalDigits,IntPtr nullable)
      {
         LogHelper.Trace("SQLDescribeColW");
         OdbcStatement statement = NativeMarshal.ResolveHandle(statementHandle) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // The wide form of SQLDescribeCol. Only the column name output is affected by the
            // change of encoding.
            return statement.DescribeColumn(columnNumber, columnName, bufferLength, nameLength, dataType, columnSize, decimalDigits, nullable, unicode);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLErrorW(IntPtr environmentHandle,IntPtr connectionHandle,IntPtr statementHandle,IntPtr sqlstate,IntPtr nativeError,IntPtr messageText,Int16 bufferLength,IntPtr textLength)
      {
         LogHelper.Trace("SQLErrorW");
         // Uses the same first-match order as SQLError, statement then connection then
         // environment, but with the wide encoding.
         OdbcStatement statement = NativeMarshal.ResolveHandle(statementHandle) as OdbcStatement;
         if (statement != null)
         {
            try {
               // As in SQLError, the statement answers through its DiagnosticsBase side, and the
               // lookup stops at the first handle that resolves.
               return ((DiagnosticsBase)statement).ReadError(sqlstate, nativeError, messageText, bufferLength, textLength, unicode);
            }
            catch (Exception exception) {
               statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(exception.Message));
               return -1;
            }
            
         }
         OdbcConnection connection = NativeMarshal.ResolveHandle(connectionHandle) as OdbcConnection;
         if (connection != null)
         {
            try {
               return ((DiagnosticsBase)connection).ReadError(sqlstate, nativeError, messageText, bufferLength, textLength, unicode);
            }
            catch (Exception exception) {
               connection.PostRecord((ErrorCatalog.GeneralError).WithMessage(exception.Message));
               return -1;
            }
            
         }
         // The environment is consulted only when neither the statement nor the connection handle
         // resolved.
         EnvironmentHandle environment = NativeMarshal.ResolveHandle(environmentHandle) as EnvironmentHandle;
         if (environment != null)
         {
            try {
               return environment.ReadError(sqlstate, nativeError, messageText, bufferLength, textLength, unicode);
            }
            catch (Exception exception) {
               environment.PostRecord((ErrorCatalog.GeneralError).WithMessage(exception.Message));
               return -1;
            }
         }
         // None of the three handles resolved, so no record can be posted.
         return -1;
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLExecDirectW(IntPtr statementHandle,IntPtr statementText,int textLength)
      {
         LogHelper.Trace("SQLExecDirectW");
         OdbcStatement statement = NativeMarshal.ResolveHandle(statementHandle) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // Same as SQLExecDirect except that the text is decoded with the Unicode value.
            return statement.ExecuteDirect(statementText, textLength, unicode);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLGetConnectAttrW(IntPtr connectionHandle,System.Int32 attribute,System.IntPtr value,System.Int32 bufferLength,System.IntPtr stringLength)
      {
         LogHelper.Trace("SQLGetConnectAttrW");
         OdbcConnection connection = NativeMarshal.ResolveHandle(connectionHandle) as OdbcConnection;
         if (connection == null)
            return -1;
         try {
            // The wide form of SQLGetConnectAttr: identical arguments, with unicode as the
            // encoding.
            return connection.GetConnectAttr(attribute, value, bufferLength, stringLength, unicode);
         }
         catch (Exception ex) {
            connection.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLGetConnectOptionW(IntPtr connectionHandle,UInt16 option,IntPtr value)
      {
         LogHelper.Trace("SQLGetConnectOptionW");
         OdbcConnection connection = NativeMarshal.ResolveHandle(connectionHandle) as OdbcConnection;
         if (connection == null)
            return -1;
         try {
            // Same option mapping as SQLGetConnectOption, with a buffer length of -1 and no
            // string-length pointer, but with the Unicode value.
            return connection.GetConnectAttr((Int32)option, value, -1, System.IntPtr.Zero, unicode);
         }
         catch (Exception ex) {
            connection.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLGetCursorNameW(IntPtr statementHandle,IntPtr cursorName,Int16 bufferLength,IntPtr nameLength)
      {
         LogHelper.Trace("SQLGetCursorNameW");
         OdbcStatement statement = NativeMarshal.ResolveHandle(statementHandle) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // The cursor name is written using the Unicode value. bufferLength is the same Int16
            // capacity the ANSI form takes.
            return statement.GetCursorName(cursorName, bufferLength, nameLength, unicode);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLGetDescFieldW(IntPtr descriptorHandle,Int16 recNumber,Int16 fieldIdentifier,IntPtr value,Int32 bufferLength,IntPtr stringLength)
      {
         LogHelper.Trace("SQLGetDescFieldW");
         OdbcDescriptor descriptor = NativeMarshal.ResolveHandle(descriptorHandle) as OdbcDescriptor;
         if (descriptor == null)
            return -1;
         try {
            // Same as SQLGetDescField except for the encoding handed to GetDescField.
            return descriptor.GetDescField(recNumber, fieldIdentifier, value, bufferLength, stringLength, unicode);
         }
         catch (Exception ex) {
            descriptor.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLGetDescRecW(IntPtr descriptorHandle,Int16 recNumber,IntPtr name,Int16 bufferLength,IntPtr stringLength,IntPtr type,IntPtr subType,IntPtr length,IntPtr precision,IntPtr scale,IntPtr nullable)
      {
         LogHelper.Trace("SQLGetDescRecW");
         OdbcDescriptor descriptor = NativeMarshal.ResolveHandle(descriptorHandle) as OdbcDescriptor;
         if (descriptor == null)
            return -1;
         try {
            // The wide form of SQLGetDescRec. name is the only output the Unicode value applies
            // to.
            return descriptor.GetDescRec(recNumber, name, bufferLength, stringLength, type, subType, length, precision, scale, nullable, unicode);
         }
         catch (Exception ex) {
            descriptor.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLGetDiagFieldW( Int16 handleType,IntPtr handle,Int16 recNumber,Int16 diagIdentifier,IntPtr diagInfo,Int16 bufferLength,IntPtr stringLength)
      {
         LogHelper.Trace("SQLGetDiagFieldW");
         DiagnosticsBase diagnostics = NativeMarshal.ResolveHandle(handle) as DiagnosticsBase;
         if (diagnostics == null)
            return 100;
         try {
            return diagnostics.GetDiagField(recNumber, diagIdentifier, diagInfo, bufferLength, stringLength, unicode);
         }
         catch (Exception ex) {
            diagnostics.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLGetDiagRecW( Int16 handleType,IntPtr handle,Int16 recNumber,IntPtr sqlstate,IntPtr nativeError,IntPtr messageText,Int16 bufferLength,IntPtr textLength)
      {
         LogHelper.Trace("SQLGetDiagRecW");
         DiagnosticsBase diagnostics = NativeMarshal.ResolveHandle(handle) as DiagnosticsBase;
         if (diagnostics == null)
            return 100;
         try {
            // The record is read exactly as in SQLGetDiagRec, but the message text is produced
            // with the Unicode value.
            return diagnostics.GetDiagRec(recNumber, sqlstate, nativeError, messageText, bufferLength, textLength, unicode);
         }
         catch (Exception ex) {
            diagnostics.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLGetInfoW(IntPtr connectionHandle,UInt16 infoType,IntPtr infoValue,Int16 bufferLength,IntPtr stringLength)
      {
         LogHelper.Trace("SQLGetInfoW");
         OdbcConnection connection = NativeMarshal.ResolveHandle(connectionHandle) as OdbcConnection;
         if (connection == null)
            return -1;
         try {
            // GetInfo gets the Unicode value in place of the ANSI code page. Nothing else changes.
            return connection.GetInfo(infoType, infoValue, bufferLength, stringLength, unicode);
         }
         catch (Exception ex) {
            connection.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLGetStmtAttrW(IntPtr statementHandle,Int32 attribute,IntPtr value,Int32 bufferLength,IntPtr stringLength)
      {
         LogHelper.Trace("SQLGetStmtAttrW");
         OdbcStatement statement = NativeMarshal.ResolveHandle(statementHandle) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // Same as SQLGetStmtAttr with the Unicode value.
            return statement.GetStatementAttribute(attribute, value, bufferLength, stringLength, unicode);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLGetTypeInfoW(IntPtr statementHandle,Int16 dataType)
      {
         LogHelper.Trace("SQLGetTypeInfoW");
         OdbcStatement statement = NativeMarshal.ResolveHandle(statementHandle) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // The wide form of SQLGetTypeInfo. dataType is forwarded unchanged.
            return statement.GetTypeInfo(dataType, unicode);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLPrepareW(IntPtr statementHandle,IntPtr statementText,int textLength)
      {
         LogHelper.Trace("SQLPrepareW");
         OdbcStatement statement = NativeMarshal.ResolveHandle(statementHandle) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // Same as SQLPrepare except that the text is decoded with the Unicode value.
            return statement.Prepare(statementText, textLength, unicode);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLSetConnectAttrW(IntPtr connectionHandle,System.Int32 attribute,System.IntPtr value,System.Int32 stringLength)
      {
         LogHelper.Trace("SQLSetConnectAttrW");
         OdbcConnection connection = NativeMarshal.ResolveHandle(connectionHandle) as OdbcConnection;
         if (connection == null)
            return -1;
         try {
            // Same as SQLSetConnectAttr, with unicode as the encoding.
            return connection.SetConnectAttr(attribute, value, stringLength, unicode);
         }
         catch (Exception ex) {
            connection.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLSetConnectOptionW(IntPtr connectionHandle,UInt16 option,UInt64 value)
      {
         LogHelper.Trace("SQLSetConnectOptionW");
         OdbcConnection connection = NativeMarshal.ResolveHandle(connectionHandle) as OdbcConnection;
         if (connection == null)
            return -1;
         try {
            // Same packing as SQLSetConnectOption. An unchecked cast wraps UInt64.MaxValue to -1,
            // and on a 32-bit process a value above 32 bits makes new IntPtr(long) throw, which
            // ends in -1.
            return connection.SetConnectAttr((Int32)option, new System.IntPtr((Int64)value), 0, unicode);
         }
         catch (Exception ex) {
            connection.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLSetCursorNameW(IntPtr statementHandle,IntPtr cursorName,Int16 nameLength)
      {
         LogHelper.Trace("SQLSetCursorNameW");
         OdbcStatement statement = NativeMarshal.ResolveHandle(statementHandle) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // The cursor name pointer and its Int16 length are decoded with the Unicode value.
            return statement.SetCursorName(cursorName, nameLength, unicode);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLSetDescFieldW(IntPtr descriptorHandle,Int16 recNumber,Int16 fieldIdentifier,IntPtr value,Int64 bufferLength)
      {
         LogHelper.Trace("SQLSetDescFieldW");
         OdbcDescriptor descriptor = NativeMarshal.ResolveHandle(descriptorHandle) as OdbcDescriptor;
         if (descriptor == null)
            return -1;
         try {
            // Same as SQLSetDescField, keeping the Int64 bufferLength but with the Unicode value.
            return descriptor.SetDescField(recNumber, fieldIdentifier, value, bufferLength, unicode);
         }
         catch (Exception ex) {
            descriptor.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLSetStmtAttrW(IntPtr statementHandle,Int32 attribute,IntPtr value,Int32 stringLength)
      {
         LogHelper.Trace("SQLSetStmtAttrW");
         OdbcStatement statement = NativeMarshal.ResolveHandle(statementHandle) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // The wide form of SQLSetStmtAttr.
            return statement.SetStatementAttribute(attribute, value, stringLength, unicode);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLSpecialColumnsW(IntPtr statementHandle,UInt16 identifierType,IntPtr catalogName,Int16 nameLength1,IntPtr schemaName,Int16 nameLength2,IntPtr tableName,Int16 nameLength3,UInt16 scope,UInt16 nullable)
      {
         LogHelper.Trace("SQLSpecialColumnsW");
         OdbcStatement statement = NativeMarshal.ResolveHandle(statementHandle) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // Same as SQLSpecialColumns with the Unicode value passed last.
            return statement.GetSpecialColumns(identifierType, catalogName, nameLength1, schemaName, nameLength2, tableName, nameLength3, scope, nullable, unicode);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLStatisticsW(IntPtr statementHandle,IntPtr catalogName,Int16 nameLength1,IntPtr schemaName,Int16 nameLength2,IntPtr tableName,Int16 nameLength3,UInt16 unique,UInt16 reserved)
      {
         LogHelper.Trace("SQLStatisticsW");
         OdbcStatement statement = NativeMarshal.ResolveHandle(statementHandle) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // Same as SQLStatistics with the Unicode value.
            return statement.GetStatistics(catalogName, nameLength1, schemaName, nameLength2, tableName, nameLength3, unique, reserved, unicode);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLTablesW(IntPtr statementHandle,IntPtr catalogName,Int16 nameLength1,IntPtr schemaName,Int16 nameLength2,IntPtr tableName,Int16 nameLength3,IntPtr tableType,Int16 nameLength4)
      {
         LogHelper.Trace("SQLTablesW");
         OdbcStatement statement = NativeMarshal.ResolveHandle(statementHandle) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // The four pairs, including tableType, are decoded with the Unicode value.
            return statement.GetTables(catalogName, nameLength1, schemaName, nameLength2, tableName, nameLength3, tableType, nameLength4, unicode);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLBrowseConnectW(System.IntPtr hdbc,System.IntPtr szConnStrIn,System.Int16 cbConnStrIn,System.IntPtr szConnStrOut,System.Int16 cbConnStrOutMax,System.IntPtr pcbConnStrOut)
      {
         LogHelper.Trace("SQLBrowseConnectW");
         OdbcConnection connection = NativeMarshal.ResolveHandle(hdbc) as OdbcConnection;
         if (connection == null)
            return -1;
         try {
            // The wide form of SQLBrowseConnect. The output connection string is written with the
            // Unicode value.
            return connection.BrowseConnect(szConnStrIn, cbConnStrIn, szConnStrOut, cbConnStrOutMax, pcbConnStrOut, unicode);
         }
         catch (Exception ex) {
            connection.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLColAttributesW(IntPtr hstmt,UInt16 icol,UInt16 fDescType,IntPtr rgbDesc,Int16 cbDescMax,IntPtr pcbDesc,IntPtr pfDesc)
      {
         LogHelper.Trace("SQLColAttributesW");
         OdbcStatement statement = NativeMarshal.ResolveHandle(hstmt) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // Same as SQLColAttributes, calling GetColumnAttributes with unicode instead of
            // codepage.
            return statement.GetColumnAttributes(icol, fDescType, rgbDesc, cbDescMax, pcbDesc, pfDesc, unicode);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLColumnPrivilegesW(IntPtr hstmt,IntPtr szCatalogName,Int16 cbCatalogName,IntPtr szSchemaName,Int16 cbSchemaName,IntPtr szTableName,Int16 cbTableName,IntPtr szColumnName,Int16 cbColumnName)
      {
         LogHelper.Trace("SQLColumnPrivilegesW");
         OdbcStatement statement = NativeMarshal.ResolveHandle(hstmt) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // The four name pairs go to GetColumnPrivileges with the Unicode value.
            return statement.GetColumnPrivileges(szCatalogName, cbCatalogName, szSchemaName, cbSchemaName, szTableName, cbTableName, szColumnName, cbColumnName, unicode);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLForeignKeysW(IntPtr hstmt,IntPtr szPkCatalogName,Int16 cbPkCatalogName,IntPtr szPkSchemaName,Int16 cbPkSchemaName,IntPtr szPkTableName,Int16 cbPkTableName,IntPtr szFkCatalogName,Int16 cbFkCatalogName,IntPtr szFkSchemaName,Int16 cbFkSchemaName,IntPtr szFkTableName,Int16 cbFkTableName)
      {
         LogHelper.Trace("SQLForeignKeysW");
         OdbcStatement statement = NativeMarshal.ResolveHandle(hstmt) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // Primary-key pairs then foreign-key pairs, as in SQLForeignKeys, followed by the
            // Unicode value.
            return statement.GetForeignKeys(szPkCatalogName, cbPkCatalogName, szPkSchemaName, cbPkSchemaName, szPkTableName, cbPkTableName, szFkCatalogName, cbFkCatalogName, szFkSchemaName, cbFkSchemaName, szFkTableName, cbFkTableName, unicode);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLNativeSqlW(System.IntPtr hdbc,System.IntPtr szSqlStrIn,System.Int32 cchSqlStrIn,System.IntPtr szSqlStr,System.Int32 cchSqlStrMax,System.IntPtr pcbSqlStr)
      {
         LogHelper.Trace("SQLNativeSqlW");
         OdbcConnection connection = NativeMarshal.ResolveHandle(hdbc) as OdbcConnection;
         if (connection == null)
            return -1;
         try {
            // Unlike SQLNativeSql, this wide form catches exceptions and posts them on the
            // connection before returning -1.
            return connection.NativeSql(szSqlStrIn, cchSqlStrIn, szSqlStr, cchSqlStrMax, pcbSqlStr, unicode);
         }
         catch (Exception ex) {
            connection.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLPrimaryKeysW(IntPtr hstmt,IntPtr szCatalogName,Int16 cbCatalogName,IntPtr szSchemaName,Int16 cbSchemaName,IntPtr szTableName,Int16 cbTableName)
      {
         LogHelper.Trace("SQLPrimaryKeysW");
         OdbcStatement statement = NativeMarshal.ResolveHandle(hstmt) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // The wide form of SQLPrimaryKeys.
            return statement.GetPrimaryKeys(szCatalogName, cbCatalogName, szSchemaName, cbSchemaName, szTableName, cbTableName, unicode);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }

      //--------------------------------------------------------------------------//

      public int SQLProcedureColumnsW(System.IntPtr hstmt,System.IntPtr szCatalogName,System.Int16 cbCatalogName,System.IntPtr szSchemaName,System.Int16 cbSchemaName,System.IntPtr szProcName,System.Int16 cbProcName,System.IntPtr szColumnName,System.Int16 cbColumnName)
      {
         LogHelper.Trace("SQLProcedureColumnsW");
         OdbcStatement statement = NativeMarshal.ResolveHandle(hstmt) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // Same as SQLProcedureColumns with the Unicode value.
            return statement.GetProcedureColumns(szCatalogName, cbCatalogName, szSchemaName, cbSchemaName, szProcName, cbProcName, szColumnName, cbColumnName, unicode);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLProceduresW(IntPtr hstmt,IntPtr szCatalogName,Int16 cbCatalogName,IntPtr szSchemaName,Int16 cbSchemaName,IntPtr szProcName,Int16 cbProcName)
      {
         LogHelper.Trace("SQLProceduresW");
         OdbcStatement statement = NativeMarshal.ResolveHandle(hstmt) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // Same as SQLProcedures with the Unicode value.
            return statement.GetProcedures(szCatalogName, cbCatalogName, szSchemaName, cbSchemaName, szProcName, cbProcName, unicode);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLTablePrivilegesW(IntPtr hstmt,IntPtr szCatalogName,Int16 cbCatalogName,IntPtr szSchemaName,Int16 cbSchemaName,IntPtr szTableName,Int16 cbTableName)
      {
         LogHelper.Trace("SQLTablePrivilegesW");
         OdbcStatement statement = NativeMarshal.ResolveHandle(hstmt) as OdbcStatement;
         if (statement == null)
            return -1;
         try {
            // The wide form of SQLTablePrivileges.
            return statement.GetTablePrivileges(szCatalogName, cbCatalogName, szSchemaName, cbSchemaName, szTableName, cbTableName, unicode);
         }
         catch (Exception ex) {
            statement.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      public int SQLDriversW(System.IntPtr henv,System.UInt16 fDirection,System.IntPtr szDriverDesc,System.Int16 cbDriverDescMax,System.IntPtr pcbDriverDesc,System.IntPtr szDriverAttributes,System.Int16 cbDrvrAttrMax,System.IntPtr pcbDrvrAttr)
      {
         LogHelper.Trace("SQLDriversW");
         EnvironmentHandle environment = NativeMarshal.ResolveHandle(henv) as EnvironmentHandle;
         if (environment == null)
            return -1;
         try {
            // Same as SQLDrivers, but both output buffers are filled using the Unicode value.
            return environment.GetDrivers(fDirection, szDriverDesc, cbDriverDescMax, pcbDriverDesc, szDriverAttributes, cbDrvrAttrMax, pcbDrvrAttr, unicode);
         }
         catch (Exception ex) {
            environment.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }

      //--------------------------------------------------------------------------//

      public int SQLDriverConnectW(System.IntPtr hdbc,System.IntPtr hwnd,System.IntPtr szConnStrIn,System.Int16 cbConnStrIn,System.IntPtr szConnStrOut,System.Int16 cbConnStrOutMax,System.IntPtr pcbConnStrOut,System.UInt16 fDriverCompletion)
      {
         LogHelper.Trace("SQLDriverConnectW");
         OdbcConnection connection = NativeMarshal.ResolveHandle(hdbc) as OdbcConnection;
         if (connection == null)
            return -1;
         try {
            // The wide form of SQLDriverConnect. hwnd and fDriverCompletion pass through
            // unchanged.
            return connection.DriverConnect(hwnd, szConnStrIn, cbConnStrIn, szConnStrOut, cbConnStrOutMax, pcbConnStrOut, fDriverCompletion, unicode);
         }
         catch (Exception ex) {
            connection.PostRecord((ErrorCatalog.GeneralError).WithMessage(ex.Message));
            return -1;
         }
      }
      
      //--------------------------------------------------------------------------//
      
      /// <summary>
      /// Initializes the object.
      /// </summary>
      //--------------------------------------------------------------------------//
      private void Init()
      {
         // Clear the codepage.
         codepage = 0;
      }
   }
}
