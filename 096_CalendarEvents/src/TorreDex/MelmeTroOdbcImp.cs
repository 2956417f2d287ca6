/*
 * Exposes the ODBC entry points as instance methods. Each method logs its own name, turns the
 * handle pointers it receives into managed handle objects through OdbcMarshal.PtrToObject, and
 * forwards the remaining arguments to the matching method on an environment, connection, statement
 * or descriptor object. Handles must be created in order: an environment first, then a connection
 * from that environment's pointer, then statements or descriptors from the connection's pointer,
 * because SQLAllocHandle resolves the input pointer to the parent type before delegating. The only
 * state is the codepage field, fixed at 0 by the constructor and passed by the methods before the
 * Unicode analogs banner, while the methods after it pass -1 in the same position. When a pointer
 * does not resolve to the expected type, most methods return SQL_ERROR without calling anything
 * further, but allocation and freeing return SQL_INVALID_HANDLE and the diagnostic readers return
 * SQL_NO_DATA.
 */
using System;

namespace TorreDex
{
    /// <summary>
    /// Keeps no table of handles of its own: every handle lives behind the pointers callers pass in
    /// and is looked up again on each call, so the only per-instance data is the codepage field
    /// below.
    /// </summary>
    public class MelmeTroOdbcImp
    {
        /// <summary>
        /// Passed as the last argument by every method before the Unicode analogs banner that takes
        /// one. Init sets it to 0 and no method here changes it, so those calls always receive 0,
        /// while the Unicode analogs pass -1 in its place.
        /// </summary>
        private int codepage;

        /// <summary>
        /// Runs Init, so codepage is set before any entry point can be called on the instance.
        /// </summary>
        public MelmeTroOdbcImp()
        {
            this.Init();
        }

        /// <summary>
        /// Wraps SQLAllocHandle with HANDLE_DBC. The environment pointer becomes the input and
        /// connectionHandle the output, so an environment that does not resolve yields
        /// SQL_INVALID_HANDLE rather than the SQL_ERROR most entry points return.
        /// </summary>
        public int SQLAllocConnect(IntPtr environmentHandle, IntPtr connectionHandle)
        {
            ODBCLogger.Log("SQLAllocConnect");
            int sqlReturn = this.SQLAllocHandle(OdbcHandleType.HANDLE_DBC, environmentHandle, connectionHandle);
            return sqlReturn; 
        }

        /// <summary>
        /// IntPtr.Zero is passed as the input handle because the HANDLE_ENV branch of
        /// SQLAllocHandle never reads it; environmentHandle is the location that receives the new
        /// environment.
        /// </summary>
        public int SQLAllocEnv(IntPtr environmentHandle)
        {
            ODBCLogger.Log("SQLAllocEnv");
            int sqlReturn = this.SQLAllocHandle(OdbcHandleType.HANDLE_ENV, IntPtr.Zero, environmentHandle);
            return sqlReturn; 
        }

        /// <summary>
        /// Creates the handle that handleType names and has it written through outputHandle. A
        /// connection needs an environment as inputHandle, and a statement or descriptor needs a
        /// connection. A parent of the wrong type, or a handleType with no case, falls out of the
        /// switch to SQL_INVALID_HANDLE.
        /// </summary>
        public int SQLAllocHandle(short handleType, IntPtr inputHandle, IntPtr outputHandle)
        {
            ODBCLogger.Log("SQLAllocHandle");
            // Stays null unless WriteMemory reports a failure, in which case its Code becomes the
            // return value.
            OdbcError error = null;
            switch (handleType)
            {
                case OdbcHandleType.HANDLE_ENV:
                    // A new environment object is built on every call, so two SQLAllocEnv calls
                    // give two independent environments. A non-null result from WriteMemory
                    // returns that error's Code instead of 0.
                    if ((error = OdbcMarshal.WriteMemory(new OdbcEnvHandle(), outputHandle)) != null)
                        return error.Code;
                    return 0;
                case OdbcHandleType.HANDLE_DBC:
                    {
                        // The input must resolve to an OdbcEnvHandle. Creating the connection and
                        // writing it to outputHandle is then left to that environment's own
                        // SQLAllocHandle, whose return value is passed back unchanged.
                        OdbcEnvHandle environmentHandle = OdbcMarshal.PtrToObject(inputHandle) as OdbcEnvHandle;
                        if (environmentHandle != null)
                            return environmentHandle.SQLAllocHandle(outputHandle);
                        // A null or non-environment input leaves the switch here and ends at
                        // SQL_INVALID_HANDLE below.
                        break;
                    }
                // Statements and descriptors share one branch; handleType is passed on so the
                // connection receives the kind it is asked to create.
                case OdbcHandleType.HANDLE_STMT:
                case OdbcHandleType.HANDLE_DESC:
                    {
                        OdbcConnHandle connectionHandle = OdbcMarshal.PtrToObject(inputHandle) as OdbcConnHandle;
                        if (connectionHandle != null)
                            return connectionHandle.SQLAllocHandle(handleType, outputHandle);
                        break;
                    }
            }
            // Reached for an unknown handleType or for a parent pointer that did not resolve to
            // the required type.
            return OdbcReturn.SQL_INVALID_HANDLE;
        }

        /// <summary>
        /// Same as SQLAllocHandle with HANDLE_STMT, so connectionHandle must resolve to an
        /// OdbcConnHandle or the result is SQL_INVALID_HANDLE.
        /// </summary>
        public int SQLAllocStmt(IntPtr connectionHandle, IntPtr statementHandle)
        {
            ODBCLogger.Log("SQLAllocStmt");
            int sqlReturn = this.SQLAllocHandle(OdbcHandleType.HANDLE_STMT, connectionHandle, statementHandle);
            return sqlReturn; 
        }

        /// <summary>
        /// Forwards the column binding unchanged to the statement object. Unlike most statement
        /// calls, it passes no codepage.
        /// </summary>
        public int SQLBindCol(IntPtr statementHandle, ushort columnNumber, Int16 targetType, IntPtr targetValue, Int64 bufferLength, IntPtr strLen_or_Ind)
        {
            ODBCLogger.Log("SQLBindCol");
            // This lookup and null check recur in every statement entry point. The result of
            // PtrToObject is cast with as, so a pointer whose object is not an OdbcStmtHandle
            // gives null and the call returns SQL_ERROR.
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(statementHandle) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 

            return stmtObject.SQLBindCol(columnNumber, targetType, targetValue, bufferLength, strLen_or_Ind);
        }

        /// <summary>
        /// Maps onto the statement's SQLBindParameter as an input-only parameter with a buffer
        /// length of 0. SQLSetParam makes the same call with input-output and -1.
        /// </summary>
        public int SQLBindParam(IntPtr statementHandle, ushort parameterNumber, Int16 valueType, Int16 parameterType, ulong lengthPrecision, Int16 parameterScale, IntPtr parameterValue, IntPtr strLen_or_Ind)
        {
            ODBCLogger.Log("SQLBindParam");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(statementHandle) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            // valueType and parameterType are passed in the order they arrive, which places them
            // in the fCType and fSqlType positions used by SQLBindParameter further down.
            int sqlReturn = stmtObject.SQLBindParameter(parameterNumber, OdbcParameterDirection.SQL_PARAM_INPUT, valueType, parameterType, lengthPrecision, parameterScale, parameterValue, 0, strLen_or_Ind);
            return sqlReturn; 
        }

        /// <summary>
        /// Needs only the statement handle; the result is whatever the statement object's SQLCancel
        /// returns.
        /// </summary>
        public int SQLCancel(IntPtr statementHandle)
        {
            ODBCLogger.Log("SQLCancel");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(statementHandle) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = stmtObject.SQLCancel();
            return sqlReturn; 
        }

        /// <summary>
        /// Closes the cursor through the statement object. An unresolved handle returns SQL_ERROR
        /// before anything on the statement is touched.
        /// </summary>
        public int SQLCloseCursor(IntPtr statementHandle)
        {
            ODBCLogger.Log("SQLCloseCursor");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(statementHandle) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = stmtObject.SQLCloseCursor();
            return sqlReturn; 
        }

        /// <summary>
        /// Passes the narrow codepage (always 0 here) as the last argument. SQLColAttributeW makes
        /// the same call with -1.
        /// </summary>
        public int SQLColAttribute(IntPtr statementHandle, UInt16 columnNumber, UInt16 fieldIdentifier, IntPtr characterAttribute, Int16 bufferLength, IntPtr stringLength, IntPtr numericAttribute)
        {
            ODBCLogger.Log("SQLColAttribute");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(statementHandle) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = stmtObject.SQLColAttribute(columnNumber, fieldIdentifier, characterAttribute, bufferLength, stringLength, numericAttribute, codepage);
            return sqlReturn; 
        }

        /// <summary>
        /// Each name pointer is paired with the length that follows it, and the pairs keep their
        /// order (catalog, schema, table, column) when forwarded with the codepage.
        /// </summary>
        public int SQLColumns(IntPtr statementHandle, IntPtr catalogName, Int16 nameLength1, IntPtr schemaName, Int16 nameLength2, IntPtr tableName, Int16 nameLength3, IntPtr columnName, Int16 nameLength4)
        {
            ODBCLogger.Log("SQLColumns");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(statementHandle) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = stmtObject.SQLColumns(catalogName, nameLength1, schemaName, nameLength2, tableName, nameLength3, columnName, nameLength4, codepage);
            return sqlReturn; 
        }

        /// <summary>
        /// Server, user and authentication arrive as pointer-and-length pairs and go to the
        /// connection object with the codepage, so reading the three strings happens there and not
        /// in this method.
        /// </summary>
        public int SQLConnect(IntPtr connectionHandle, IntPtr serverName, Int16 nameLength1, IntPtr userName, Int16 nameLength2, IntPtr authentication, Int16 nameLength3)
        {
            ODBCLogger.Log("SQLConnect");
            OdbcConnHandle connObject = OdbcMarshal.PtrToObject(connectionHandle) as OdbcConnHandle;
            if (connObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = connObject.SQLConnect(serverName, nameLength1, userName, nameLength2, authentication, nameLength3, codepage);
            return sqlReturn; 
        }

        /// <summary>
        /// Both descriptors must resolve. The source object runs the copy and receives the target
        /// as its argument, so the direction is always source into target.
        /// </summary>
        public int SQLCopyDesc(IntPtr sourceDescHandle, IntPtr targetDescHandle)
        {
            ODBCLogger.Log("SQLCopyDesc");
            OdbcDescHandle sDescObject = OdbcMarshal.PtrToObject(sourceDescHandle) as OdbcDescHandle;
            OdbcDescHandle dDescObject = OdbcMarshal.PtrToObject(targetDescHandle) as OdbcDescHandle;
            // If either side fails to resolve, the result is SQL_ERROR and no copy is attempted.
            if (sDescObject == null || dDescObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = sDescObject.SQLCopyDesc(dDescObject);
            return sqlReturn; 
        }

        /// <summary>
        /// Resolved against the environment. The two output strings each come with their own buffer
        /// size and length pointer, and direction is passed through for the environment to
        /// interpret.
        /// </summary>
        public int SQLDataSources(IntPtr environmentHandle, UInt16 direction, IntPtr serverName, Int16 bufferLength1, IntPtr nameLength1, IntPtr description, Int16 bufferLength2, IntPtr nameLength2)
        {
            ODBCLogger.Log("SQLDataSources");
            OdbcEnvHandle envHandleObj = OdbcMarshal.PtrToObject(environmentHandle) as OdbcEnvHandle;
            if (envHandleObj == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = envHandleObj.SQLDataSources(direction, serverName, bufferLength1, nameLength1, description, bufferLength2, nameLength2, codepage);
            return sqlReturn; 
        }

        /// <summary>
        /// columnNumber, the name buffer, its size and the five output pointers go to the statement
        /// object in the order they arrive, followed by the codepage.
        /// </summary>
        public int SQLDescribeCol(IntPtr statementHandle, UInt16 columnNumber, IntPtr columnName, Int16 bufferLength, IntPtr nameLength, IntPtr dataType, IntPtr columnSize, IntPtr decimalDigits, IntPtr nullable)
        {
            ODBCLogger.Log("SQLDescribeCol");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(statementHandle) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = stmtObject.SQLDescribeCol(columnNumber, columnName, bufferLength, nameLength, dataType, columnSize, decimalDigits, nullable, codepage);
            return sqlReturn; 
        }

        /// <summary>
        /// Resolves only the connection. This method does not visit statements allocated from it.
        /// </summary>
        public int SQLDisconnect(IntPtr connectionHandle)
        {
            ODBCLogger.Log("SQLDisconnect");
            OdbcConnHandle connObject = OdbcMarshal.PtrToObject(connectionHandle) as OdbcConnHandle;
            if (connObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = connObject.SQLDisconnect();
            return sqlReturn; 
        }

        /// <summary>
        /// Ends a transaction at environment or connection level, depending on handleType. The
        /// pointer must resolve to the type that handleType names. Statement, descriptor and other
        /// values go to the default branch and return SQL_INVALID_HANDLE.
        /// </summary>
        public int SQLEndTran(Int16 handleType, IntPtr handle, Int16 completionType)
        {
            ODBCLogger.Log("SQLEndTran");
            switch (handleType)
            {
                case OdbcHandleType.HANDLE_ENV:
                    OdbcEnvHandle envObject = OdbcMarshal.PtrToObject(handle) as OdbcEnvHandle;
                    // A handle of a supported kind that does not resolve gives SQL_ERROR, whereas
                    // an unsupported handleType gives SQL_INVALID_HANDLE. Callers can tell the two
                    // cases apart.
                    if (envObject == null)
                    {
                        return ((int)OdbcReturn.SQL_ERROR);
                    } 
                    else
                    {
                        return envObject.SQLEndTran(completionType);
                    }	    		
                // The same check as the environment branch, applied to a connection.
                // completionType is forwarded without change.
                case OdbcHandleType.HANDLE_DBC:
                    OdbcConnHandle connObject = OdbcMarshal.PtrToObject(handle) as OdbcConnHandle;
                    if (connObject == null)
                    {
                        return ((int)OdbcReturn.SQL_ERROR);
                    } 
                    else
                    {
                        return connObject.SQLEndTran(completionType);
                    }	    		
                // HANDLE_STMT, HANDLE_DESC and any other value land here and leave the switch.
                default:
                    break;
            }
            return OdbcReturn.SQL_INVALID_HANDLE;
        }

        /// <summary>
        /// The first handle that resolves is used, checked in the order statement, connection,
        /// environment. Returns SQL_ERROR when none resolves.
        /// </summary>
        public int SQLError(IntPtr environmentHandle, IntPtr connectionHandle, IntPtr statementHandle, IntPtr sqlstate, IntPtr nativeError, IntPtr messageText, Int16 bufferLength, IntPtr textLength)
        {
            ODBCLogger.Log("SQLError");
            // Because the statement is tried first, a caller who passes all three handles gets the
            // statement's error, and the connection and environment are not consulted.
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(statementHandle) as OdbcStmtHandle;
            if (stmtObject != null)
            {
                return stmtObject.SQLError(sqlstate, nativeError, messageText, bufferLength, textLength, codepage);
            }
            // Checked only when the statement pointer did not resolve. A connection here hides any
            // environment diagnostics.
            OdbcConnHandle connObject = OdbcMarshal.PtrToObject(connectionHandle) as OdbcConnHandle;
            if (connObject != null)
            {
                return connObject.SQLError(sqlstate, nativeError, messageText, bufferLength, textLength, codepage);
            }
            OdbcEnvHandle envObject = OdbcMarshal.PtrToObject(environmentHandle) as OdbcEnvHandle;
            if (envObject != null)
            {
                return envObject.SQLError(sqlstate, nativeError, messageText, bufferLength, textLength, codepage);
            }
            // Reached only when none of the three pointers resolves to its expected type.
            return ((int)OdbcReturn.SQL_ERROR);
        }

        /// <summary>
        /// Hands the raw text pointer, its length and the codepage to the statement. textLength is
        /// forwarded untouched, so any special length value is interpreted by the statement object.
        /// </summary>
        public int SQLExecDirect(IntPtr statementHandle, IntPtr statementText, Int32 textLength)
        {
            ODBCLogger.Log("SQLExecDirect");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(statementHandle) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 

            return stmtObject.SQLExecDirect(statementText, textLength, codepage);
        }

        /// <summary>
        /// Runs whatever the statement object holds. This method keeps no record of whether
        /// SQLPrepare was called first; that check, if any, belongs to the statement.
        /// </summary>
        public int SQLExecute(IntPtr statementHandle)
        {
            ODBCLogger.Log("SQLExecute");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(statementHandle) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = stmtObject.SQLExecute();
            return sqlReturn; 
        }

        /// <summary>
        /// Advances through the statement object. Return codes, including the one for running out
        /// of rows, come straight back from its SQLFetch.
        /// </summary>
        public int SQLFetch(IntPtr statementHandle)
        {
            ODBCLogger.Log("SQLFetch");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(statementHandle) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = stmtObject.SQLFetch();
            return sqlReturn; 
        }

        /// <summary>
        /// fetchOrientation and the 64-bit fetchOffset are forwarded as they are. No codepage is
        /// involved.
        /// </summary>
        public int SQLFetchScroll(IntPtr statementHandle, Int16 fetchOrientation, Int64 fetchOffset)
        {
            ODBCLogger.Log("SQLFetchScroll");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(statementHandle) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = stmtObject.SQLFetchScroll(fetchOrientation, fetchOffset);
            return sqlReturn; 
        }

        /// <summary>
        /// Routes through SQLFreeHandle. An unresolved connection therefore gives
        /// SQL_INVALID_HANDLE, whereas SQLDisconnect gives SQL_ERROR for the same pointer.
        /// </summary>
        public int SQLFreeConnect(IntPtr connectionHandle)
        {
            ODBCLogger.Log("SQLFreeConnect");
            int sqlReturn = this.SQLFreeHandle(OdbcHandleType.HANDLE_DBC, connectionHandle);
            return sqlReturn; 
        }

        /// <summary>
        /// Routes through SQLFreeHandle with HANDLE_ENV, so the pointer must resolve to an
        /// OdbcEnvHandle or the result is SQL_INVALID_HANDLE.
        /// </summary>
        public int SQLFreeEnv(IntPtr environmentHandle)
        {
            ODBCLogger.Log("SQLFreeEnv");
            int sqlReturn = this.SQLFreeHandle(OdbcHandleType.HANDLE_ENV, environmentHandle);
            return sqlReturn; 
        }

        /// <summary>
        /// Each handle kind frees itself through its own SQLFreeHandle. The pointer must resolve to
        /// the kind that handleType names; for example, passing a statement pointer with HANDLE_DBC
        /// returns SQL_INVALID_HANDLE.
        /// </summary>
        public int SQLFreeHandle(Int16 handleType, IntPtr handle)
        {
            ODBCLogger.Log("SQLFreeHandle");
            switch (handleType)
            {
                case OdbcHandleType.HANDLE_ENV:
                    OdbcEnvHandle envObject = OdbcMarshal.PtrToObject(handle) as OdbcEnvHandle;
                    if (envObject != null)
                        return envObject.SQLFreeHandle();
                    // Every break leads to the single SQL_INVALID_HANDLE return after the switch.
                    break;
                case OdbcHandleType.HANDLE_DBC:
                    OdbcConnHandle connObject = OdbcMarshal.PtrToObject(handle) as OdbcConnHandle;
                    if (connObject != null)
                        return connObject.SQLFreeHandle();
                    break;
                case OdbcHandleType.HANDLE_STMT:
                    OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(handle) as OdbcStmtHandle;
                    if (stmtObject != null)
                        return stmtObject.SQLFreeHandle();
                    break;
                case OdbcHandleType.HANDLE_DESC:
                    OdbcDescHandle descObject = OdbcMarshal.PtrToObject(handle) as OdbcDescHandle;
                    if (descObject != null)
                        return descObject.SQLFreeHandle();
                    break;
            }
            return OdbcReturn.SQL_INVALID_HANDLE;
        }

        /// <summary>
        /// option is forwarded to the statement object, which decides what to release. This path
        /// does not go through SQLFreeHandle.
        /// </summary>
        public int SQLFreeStmt(IntPtr statementHandle, UInt16 option)
        {
            ODBCLogger.Log("SQLFreeStmt");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(statementHandle) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = stmtObject.SQLFreeStmt(option);
            return sqlReturn; 
        }

        /// <summary>
        /// The attribute id, value buffer, its length and the length output are passed with the
        /// codepage to the connection object.
        /// </summary>
        public int SQLGetConnectAttr(IntPtr connectionHandle, Int32 attribute, IntPtr value, Int32 bufferLength, IntPtr stringLength)
        {
            ODBCLogger.Log("SQLGetConnectAttr");
            OdbcConnHandle connObject = OdbcMarshal.PtrToObject(connectionHandle) as OdbcConnHandle;
            if (connObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = connObject.SQLGetConnectAttr(attribute, value, bufferLength, stringLength, codepage);
            return sqlReturn; 
        }

        /// <summary>
        /// Reuses the connection's SQLGetConnectAttr with a buffer length of -1 and IntPtr.Zero for
        /// the length output, because this signature has neither argument. option widens from
        /// UInt16 to Int32 without any change in value.
        /// </summary>
        public int SQLGetConnectOption(IntPtr connectionHandle, UInt16 option, IntPtr value)
        {
            ODBCLogger.Log("SQLGetConnectOption");
            OdbcConnHandle connObject = OdbcMarshal.PtrToObject(connectionHandle) as OdbcConnHandle;
            if (connObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = connObject.SQLGetConnectAttr(option, value, -1, IntPtr.Zero, codepage);
            return sqlReturn; 
        }

        /// <summary>
        /// The cursor name is written through cursorName by the statement object, with the codepage
        /// and the caller's bufferLength.
        /// </summary>
        public int SQLGetCursorName(IntPtr statementHandle, IntPtr cursorName, Int16 bufferLength, IntPtr nameLength)
        {
            ODBCLogger.Log("SQLGetCursorName");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(statementHandle) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = stmtObject.SQLGetCursorName(cursorName, bufferLength, nameLength, codepage);
            return sqlReturn; 
        }

        /// <summary>
        /// Unlike SQLBindCol, this call passes the codepage, so the statement object receives it
        /// alongside the target type and buffer when it copies column data.
        /// </summary>
        public int SQLGetData(IntPtr statementHandle, ushort columnNumber, Int16 targetType, IntPtr targetValue, Int64 bufferLength, IntPtr strLen_or_Ind)
        {
            ODBCLogger.Log("SQLGetData");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(statementHandle) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            return stmtObject.SQLGetData(columnNumber, targetType, targetValue, bufferLength, strLen_or_Ind, codepage);
        }

        /// <summary>
        /// Resolved against a descriptor. recNumber and fieldIdentifier choose the field, and the
        /// value buffer, its Int32 length and the codepage are passed on.
        /// </summary>
        public int SQLGetDescField(IntPtr descriptorHandle, Int16 recNumber, Int16 fieldIdentifier, IntPtr value, Int32 bufferLength, IntPtr stringLength)
        {
            ODBCLogger.Log("SQLGetDescField");
            OdbcDescHandle descObject = OdbcMarshal.PtrToObject(descriptorHandle) as OdbcDescHandle;
            if (descObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = descObject.SQLGetDescField(recNumber, fieldIdentifier, value, bufferLength, stringLength, codepage);
            return sqlReturn; 
        }

        /// <summary>
        /// Returns the whole record through the output pointers in one call. All of them, plus the
        /// codepage, go to the descriptor in the order received.
        /// </summary>
        public int SQLGetDescRec(IntPtr descriptorHandle, Int16 recNumber, IntPtr name, Int16 bufferLength, IntPtr stringLength, IntPtr type, IntPtr subType, IntPtr length, IntPtr precision, IntPtr scale, IntPtr nullable)
        {
            ODBCLogger.Log("SQLGetDescRec");
            OdbcDescHandle descObject = OdbcMarshal.PtrToObject(descriptorHandle) as OdbcDescHandle;
            if (descObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = descObject.SQLGetDescRec(recNumber, name, bufferLength, stringLength, type, subType, length, precision, scale, nullable, codepage);
            return sqlReturn; 
        }

        /// <summary>
        /// The handle is resolved to the common OdbcHandle type, so dispatch depends on the
        /// resolved object and not on handleType. Any object that PtrToObject returns and that
        /// derives from OdbcHandle can answer.
        /// </summary>
        public int SQLGetDiagField(Int16 handleType, IntPtr handle, Int16 recNumber, Int16 diagIdentifier, IntPtr diagInfo, Int16 bufferLength, IntPtr stringLength)
        {
            ODBCLogger.Log("SQLGetDiagField");
            OdbcHandle odbcHandle = OdbcMarshal.PtrToObject(handle) as OdbcHandle;
            // An unresolved handle reports SQL_NO_DATA instead of SQL_ERROR, which is the same
            // code a handle gives when it has no record to return.
            if (odbcHandle == null)
                return OdbcReturn.SQL_NO_DATA;
            return odbcHandle.SQLGetDiagField(recNumber, diagIdentifier, diagInfo, bufferLength, stringLength, codepage);
        }

        /// <summary>
        /// Same resolution and SQL_NO_DATA fallback as SQLGetDiagField. recNumber and the output
        /// pointers go to the handle unchanged, with the codepage.
        /// </summary>
        public int SQLGetDiagRec(Int16 handleType, IntPtr handle, Int16 recNumber, IntPtr sqlstate, IntPtr nativeError, IntPtr messageText, Int16 bufferLength, IntPtr textLength)
        {
            ODBCLogger.Log("SQLGetDiagRec");
            OdbcHandle odbcHandle = OdbcMarshal.PtrToObject(handle) as OdbcHandle;
            if (odbcHandle == null)
                return OdbcReturn.SQL_NO_DATA;
            return odbcHandle.SQLGetDiagRec(recNumber, sqlstate, nativeError, messageText, bufferLength, textLength, codepage);
        }

        /// <summary>
        /// Resolved against the environment. Unlike SQLSetEnvAttr, the getter also passes the
        /// codepage.
        /// </summary>
        public int SQLGetEnvAttr(IntPtr environmentHandle, Int32 attribute, IntPtr value, Int32 bufferLength, IntPtr stringLength)
        {
            ODBCLogger.Log("SQLGetEnvAttr");
            OdbcEnvHandle envObject = OdbcMarshal.PtrToObject(environmentHandle) as OdbcEnvHandle;
            if (envObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = envObject.SQLGetEnvAttr(attribute, value, bufferLength, stringLength, codepage);
            return sqlReturn; 
        }

        public int SQLGetFunctions(IntPtr connectionHandle, UInt16 functionId, IntPtr supported)
        {
            ODBCLogger.Log("SQLGetFunctions");
            throw new NotImplementedException("All functions should be returned in native code.");
        }

        /// <summary>
        /// infoType widens from UInt16 and is answered by the connection, so a pointer that does
        /// not resolve to an OdbcConnHandle returns SQL_ERROR.
        /// </summary>
        public int SQLGetInfo(IntPtr connectionHandle, UInt16 infoType, IntPtr infoValue, Int16 bufferLength, IntPtr stringLength)
        {
            ODBCLogger.Log("SQLGetInfo");
            OdbcConnHandle connObject = OdbcMarshal.PtrToObject(connectionHandle) as OdbcConnHandle;
            if (connObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = connObject.SQLGetInfo(infoType, infoValue, bufferLength, stringLength, codepage);
            return sqlReturn; 
        }

        /// <summary>
        /// Forwards the attribute id, output buffer, its Int32 length and the length output with
        /// the codepage.
        /// </summary>
        public int SQLGetStmtAttr(IntPtr statementHandle, Int32 attribute, IntPtr value, Int32 bufferLength, IntPtr stringLength)
        {
            ODBCLogger.Log("SQLGetStmtAttr");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(statementHandle) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = stmtObject.SQLGetStmtAttr(attribute, value, bufferLength, stringLength, codepage);
            return sqlReturn; 
        }

        /// <summary>
        /// Reuses SQLGetStmtAttr with a zero buffer length and no length output.
        /// SQLGetConnectOption, by contrast, passes -1 as its buffer length.
        /// </summary>
        public int SQLGetStmtOption(IntPtr statementHandle, UInt16 option, IntPtr value)
        {
            ODBCLogger.Log("SQLGetStmtOption");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(statementHandle) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            Int32 bufferLength = 0;
            int sqlReturn = stmtObject.SQLGetStmtAttr(option, value, bufferLength, IntPtr.Zero, codepage);
            return sqlReturn; 
        }

        /// <summary>
        /// dataType selects the type to describe. The result set it produces belongs to the
        /// statement and is read through the fetch calls.
        /// </summary>
        public int SQLGetTypeInfo(IntPtr statementHandle, Int16 dataType)
        {
            ODBCLogger.Log("SQLGetTypeInfo");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(statementHandle) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            return stmtObject.SQLGetTypeInfo(dataType, codepage);
        }

        /// <summary>
        /// columnCount is an output pointer filled by the statement object. This call takes no
        /// codepage.
        /// </summary>
        public int SQLNumResultCols(IntPtr statementHandle, IntPtr columnCount)
        {
            ODBCLogger.Log("SQLNumResultCols");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(statementHandle) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = stmtObject.SQLNumResultCols(columnCount);
            return sqlReturn; 
        }

        /// <summary>
        /// The value output pointer is handed to the statement object untouched. This call takes no
        /// codepage.
        /// </summary>
        public int SQLParamData(IntPtr statementHandle, IntPtr value)
        {
            ODBCLogger.Log("SQLParamData");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(statementHandle) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = stmtObject.SQLParamData(value);
            return sqlReturn; 
        }

        /// <summary>
        /// Prepares through the statement object. SQLExecute later runs the statement without
        /// taking the text again.
        /// </summary>
        public int SQLPrepare(IntPtr statementHandle, IntPtr statementText, Int32 textLength)
        {
            ODBCLogger.Log("SQLPrepare");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(statementHandle) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            return stmtObject.SQLPrepare(statementText, textLength, codepage);
        }

        /// <summary>
        /// strLen_or_Ind is a 64-bit length or indicator passed through with the data pointer. No
        /// codepage is involved.
        /// </summary>
        public int SQLPutData(IntPtr statementHandle, IntPtr data, Int64 strLen_or_Ind)
        {
            ODBCLogger.Log("SQLPutData");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(statementHandle) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            return stmtObject.SQLPutData(data, strLen_or_Ind);
        }

        /// <summary>
        /// rowCount is an output pointer written by the statement object.
        /// </summary>
        public int SQLRowCount(IntPtr statementHandle, IntPtr rowCount)
        {
            ODBCLogger.Log("SQLRowCount");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(statementHandle) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = stmtObject.SQLRowCount(rowCount);
            return sqlReturn; 
        }

        /// <summary>
        /// The value pointer and stringLength go to the connection with the codepage. The
        /// connection object decides how to read value for each attribute.
        /// </summary>
        public int SQLSetConnectAttr(IntPtr connectionHandle, Int32 attribute, IntPtr value, Int32 stringLength)
        {
            ODBCLogger.Log("SQLSetConnectAttr");
            OdbcConnHandle connObject = OdbcMarshal.PtrToObject(connectionHandle) as OdbcConnHandle;
            if (connObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = connObject.SQLSetConnectAttr(attribute, value, stringLength, codepage);
            return sqlReturn; 
        }

        /// <summary>
        /// The ulong value is cast to long and wrapped in an IntPtr, then passed to
        /// SQLSetConnectAttr with a string length of 0. In the default unchecked context, a value
        /// such as ulong.MaxValue becomes -1.
        /// </summary>
        public int SQLSetConnectOption(IntPtr connectionHandle, UInt16 option, ulong value)
        {
            ODBCLogger.Log("SQLSetConnectOption");
            OdbcConnHandle connObject = OdbcMarshal.PtrToObject(connectionHandle) as OdbcConnHandle;
            if (connObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = connObject.SQLSetConnectAttr(option, new IntPtr((long)value), 0, codepage);
            return sqlReturn; 
        }

        /// <summary>
        /// The name pointer and its Int16 length go to the statement object with the codepage.
        /// </summary>
        public int SQLSetCursorName(IntPtr statementHandle, IntPtr cursorName, Int16 nameLength)
        {
            ODBCLogger.Log("SQLSetCursorName");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(statementHandle) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = stmtObject.SQLSetCursorName(cursorName, nameLength, codepage);
            return sqlReturn; 
        }

        /// <summary>
        /// bufferLength is 64-bit here, while SQLGetDescField takes Int32. Both are forwarded with
        /// the codepage.
        /// </summary>
        public int SQLSetDescField(IntPtr descriptorHandle, Int16 recNumber, Int16 fieldIdentifier, IntPtr value, Int64 bufferLength)
        {
            ODBCLogger.Log("SQLSetDescField");
            OdbcDescHandle descObject = OdbcMarshal.PtrToObject(descriptorHandle) as OdbcDescHandle;
            if (descObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = descObject.SQLSetDescField(recNumber, fieldIdentifier, value, bufferLength, codepage);
            return sqlReturn; 
        }

        /// <summary>
        /// All record fields arrive as separate arguments and go to the descriptor in the same
        /// order, with the three trailing pointers and the codepage.
        /// </summary>
        public int SQLSetDescRec(IntPtr descriptorHandle, Int16 recNumber, Int16 type, Int16 subType, Int64 length, Int16 precision, Int16 scale, IntPtr data, IntPtr stringLength, IntPtr indicator)
        {
            ODBCLogger.Log("SQLSetDescRec");
            OdbcDescHandle descObject = OdbcMarshal.PtrToObject(descriptorHandle) as OdbcDescHandle;
            if (descObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = descObject.SQLSetDescRec(recNumber, type, subType, length, precision, scale, data, stringLength, indicator, codepage);
            return sqlReturn; 
        }

        /// <summary>
        /// This is the only setter here that does not pass the codepage: the environment receives
        /// just the attribute, value and stringLength.
        /// </summary>
        public int SQLSetEnvAttr(IntPtr environmentHandle, Int32 attribute, IntPtr value, Int32 stringLength)
        {
            ODBCLogger.Log("SQLSetEnvAttr");
            OdbcEnvHandle envObject = OdbcMarshal.PtrToObject(environmentHandle) as OdbcEnvHandle;
            if (envObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = envObject.SQLSetEnvAttr(attribute, value, stringLength);
            return sqlReturn; 
        }

        /// <summary>
        /// Also ends in SQLBindParameter, but as an input-output parameter with a buffer length of
        /// -1. SQLBindParam uses input and 0.
        /// </summary>
        public int SQLSetParam(IntPtr statementHandle, ushort parameterNumber, Int16 valueType, Int16 parameterType, ulong lengthPrecision, Int16 parameterScale, IntPtr parameterValue, IntPtr strLen_or_Ind)
        {
            ODBCLogger.Log("SQLSetParam");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(statementHandle) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = stmtObject.SQLBindParameter(parameterNumber, OdbcParameterDirection.SQL_PARAM_INPUT_OUTPUT, valueType, parameterType, lengthPrecision, parameterScale, parameterValue, -1, strLen_or_Ind);
            return sqlReturn; 
        }

        /// <summary>
        /// The attribute, value pointer and stringLength go to the statement object with the
        /// codepage.
        /// </summary>
        public int SQLSetStmtAttr(IntPtr statementHandle, Int32 attribute, IntPtr value, Int32 stringLength)
        {
            ODBCLogger.Log("SQLSetStmtAttr");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(statementHandle) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = stmtObject.SQLSetStmtAttr(attribute, value, stringLength, codepage);
            return sqlReturn; 
        }

        /// <summary>
        /// Uses the same ulong-to-long-to-IntPtr conversion as SQLSetConnectOption, then calls
        /// SQLSetStmtAttr with a string length of 0.
        /// </summary>
        public int SQLSetStmtOption(IntPtr statementHandle, UInt16 option, ulong value)
        {
            ODBCLogger.Log("SQLSetStmtOption");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(statementHandle) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            Int32 stringLength = 0;
            int sqlReturn = stmtObject.SQLSetStmtAttr(option, new IntPtr((long)value), stringLength, codepage);
            return sqlReturn; 
        }

        /// <summary>
        /// identifierType, scope and nullable are forwarded as UInt16 values around the three name
        /// pairs. This call has no column-name pair.
        /// </summary>
        public int SQLSpecialColumns(IntPtr statementHandle, UInt16 identifierType, IntPtr catalogName, Int16 nameLength1, IntPtr schemaName, Int16 nameLength2, IntPtr tableName, Int16 nameLength3, UInt16 scope, UInt16 nullable)
        {
            ODBCLogger.Log("SQLSpecialColumns");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(statementHandle) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = stmtObject.SQLSpecialColumns(identifierType, catalogName, nameLength1, schemaName, nameLength2, tableName, nameLength3, scope, nullable, codepage);
            return sqlReturn; 
        }

        /// <summary>
        /// unique and reserved are passed straight through after the catalog, schema and table
        /// pairs.
        /// </summary>
        public int SQLStatistics(IntPtr statementHandle, IntPtr catalogName, Int16 nameLength1, IntPtr schemaName, Int16 nameLength2, IntPtr tableName, Int16 nameLength3, UInt16 unique, UInt16 reserved)
        {
            ODBCLogger.Log("SQLStatistics");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(statementHandle) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = stmtObject.SQLStatistics(catalogName, nameLength1, schemaName, nameLength2, tableName, nameLength3, unique, reserved, codepage);
            return sqlReturn; 
        }

        /// <summary>
        /// The fourth pointer-and-length pair carries the table-type filter instead of a column
        /// name.
        /// </summary>
        public int SQLTables(IntPtr statementHandle, IntPtr catalogName, Int16 nameLength1, IntPtr schemaName, Int16 nameLength2, IntPtr tableName, Int16 nameLength3, IntPtr tableType, Int16 nameLength4)
        {
            ODBCLogger.Log("SQLTables");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(statementHandle) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = stmtObject.SQLTables(catalogName, nameLength1, schemaName, nameLength2, tableName, nameLength3, tableType, nameLength4, codepage);
            return sqlReturn; 
        }

        /// <summary>
        /// At least one of the two handles must resolve. If only the environment resolves, the
        /// environment ends the transaction; if the connection resolves, the connection does. If
        /// neither does, the call returns SQL_ERROR.
        /// </summary>
        public int SQLTransact(IntPtr environmentHandle, IntPtr connectionHandle, UInt16 completionType)
        {
            // Both pointers are resolved before any decision is made, so the order in which the
            // caller fills them does not matter.
            ODBCLogger.Log("SQLTransact");
            OdbcEnvHandle envObject = OdbcMarshal.PtrToObject(environmentHandle) as OdbcEnvHandle;
            OdbcConnHandle connObject = OdbcMarshal.PtrToObject(connectionHandle) as OdbcConnHandle;
            // When both handles resolve, this test fails and the connection branch below is taken.
            if ((envObject != null) && (connObject == null))
            {
                // completionType is narrowed from UInt16 to short for SQLEndTran. Values up to
                // 32767 keep their value.
                return envObject.SQLEndTran((short)(completionType));
            }
            else if (connObject != null)
            {
                return connObject.SQLEndTran((short)(completionType));
            }
            return OdbcReturn.SQL_ERROR;
        }

        /// <summary>
        /// The input connection string, the output buffer, its maximum size and the length pointer
        /// go to the connection in that order, followed by the codepage.
        /// </summary>
        public int SQLBrowseConnect(IntPtr hdbc, IntPtr szConnStrIn, Int16 cbConnStrIn, IntPtr szConnStrOut, Int16 cbConnStrOutMax, IntPtr pcbConnStrOut)
        {
            ODBCLogger.Log("SQLBrowseConnect");
            OdbcConnHandle connObject = OdbcMarshal.PtrToObject(hdbc) as OdbcConnHandle;
            if (connObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = connObject.SQLBrowseConnect(szConnStrIn, cbConnStrIn, szConnStrOut, cbConnStrOutMax, pcbConnStrOut, codepage);
            return sqlReturn; 
        }

        /// <summary>
        /// operation is forwarded without change to the statement object. No codepage is involved.
        /// </summary>
        public int SQLBulkOperations(IntPtr statementHandle, Int16 operation)
        {
            ODBCLogger.Log("SQLBulkOperations");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(statementHandle) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = stmtObject.SQLBulkOperations(operation);
            return sqlReturn; 
        }

        /// <summary>
        /// Forwards to the statement's separate SQLColAttributes method rather than
        /// SQLColAttribute, so the two calls are answered by different methods on the statement
        /// object.
        /// </summary>
        public int SQLColAttributes(IntPtr hstmt, UInt16 icol, UInt16 fDescType, IntPtr rgbDesc, Int16 cbDescMax, IntPtr pcbDesc, IntPtr pfDesc)
        {
            ODBCLogger.Log("SQLColAttributes");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(hstmt) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = stmtObject.SQLColAttributes(icol, fDescType, rgbDesc, cbDescMax, pcbDesc, pfDesc, codepage);
            return sqlReturn; 
        }

        /// <summary>
        /// Like SQLColumns, the four name pairs keep their order: catalog, schema, table, column.
        /// </summary>
        public int SQLColumnPrivileges(IntPtr hstmt, IntPtr szCatalogName, Int16 cbCatalogName, IntPtr szSchemaName, Int16 cbSchemaName, IntPtr szTableName, Int16 cbTableName, IntPtr szColumnName, Int16 cbColumnName)
        {
            ODBCLogger.Log("SQLColumnPrivileges");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(hstmt) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = stmtObject.SQLColumnPrivileges(szCatalogName, cbCatalogName, szSchemaName, cbSchemaName, szTableName, cbTableName, szColumnName, cbColumnName, codepage);
            return sqlReturn; 
        }

        /// <summary>
        /// ipar plus four output pointers for type, size, scale and nullability. No codepage is
        /// passed.
        /// </summary>
        public int SQLDescribeParam(IntPtr hstmt, UInt16 ipar, IntPtr pfSqlType, IntPtr pcbParamDef, IntPtr pibScale, IntPtr pfNullable)
        {
            ODBCLogger.Log("SQLDescribeParam");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(hstmt) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = stmtObject.SQLDescribeParam(ipar, pfSqlType, pcbParamDef, pibScale, pfNullable);
            return sqlReturn; 
        }

        /// <summary>
        /// irow is 64-bit. The pcrow and rgfRowStatus output pointers are handed on untouched.
        /// </summary>
        public int SQLExtendedFetch(IntPtr hstmt, UInt16 fFetchType, Int64 irow, IntPtr pcrow, IntPtr rgfRowStatus)
        {
            ODBCLogger.Log("SQLExtendedFetch");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(hstmt) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = stmtObject.SQLExtendedFetch(fFetchType, irow, pcrow, rgfRowStatus);
            return sqlReturn; 
        }

        /// <summary>
        /// The primary-key catalog, schema and table pairs come first, then the foreign-key ones,
        /// and they are forwarded in the same order with the codepage.
        /// </summary>
        public int SQLForeignKeys(IntPtr hstmt, IntPtr szPkCatalogName, Int16 cbPkCatalogName, IntPtr szPkSchemaName, Int16 cbPkSchemaName, IntPtr szPkTableName, Int16 cbPkTableName, IntPtr szFkCatalogName, Int16 cbFkCatalogName, 
            IntPtr szFkSchemaName, Int16 cbFkSchemaName, IntPtr szFkTableName, Int16 cbFkTableName)
        {
            ODBCLogger.Log("SQLForeignKeys");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(hstmt) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = stmtObject.SQLForeignKeys(szPkCatalogName, cbPkCatalogName, szPkSchemaName, cbPkSchemaName, szPkTableName, cbPkTableName, szFkCatalogName, cbFkCatalogName, szFkSchemaName, cbFkSchemaName, szFkTableName, cbFkTableName, codepage);
            return sqlReturn; 
        }

        /// <summary>
        /// Moving to the next result is left entirely to the statement object, whose return code
        /// passes back unchanged.
        /// </summary>
        public int SQLMoreResults(IntPtr hstmt)
        {
            ODBCLogger.Log("SQLMoreResults");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(hstmt) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = stmtObject.SQLMoreResults();
            return sqlReturn; 
        }

        /// <summary>
        /// Lengths here are Int32, unlike the Int16 name lengths of the catalog calls. Input text,
        /// output buffer and length pointer go to the connection.
        /// </summary>
        public int SQLNativeSql(IntPtr hdbc, IntPtr szSqlStrIn, Int32 cchSqlStrIn, IntPtr szSqlStr, Int32 cchSqlStrMax, IntPtr pcbSqlStr)
        {
            ODBCLogger.Log("SQLNativeSql");
            OdbcConnHandle connObject = OdbcMarshal.PtrToObject(hdbc) as OdbcConnHandle;
            if (connObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = connObject.SQLNativeSql(szSqlStrIn, cchSqlStrIn, szSqlStr, cchSqlStrMax, pcbSqlStr, codepage);
            return sqlReturn; 
        }

        /// <summary>
        /// pcpar is an output pointer filled by the statement object.
        /// </summary>
        public int SQLNumParams(IntPtr hstmt, IntPtr pcpar)
        {
            ODBCLogger.Log("SQLNumParams");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(hstmt) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = stmtObject.SQLNumParams(pcpar);
            return sqlReturn; 
        }

        /// <summary>
        /// Maps this call onto two statement attributes, set in order: SQL_ATTR_PARAMSET_SIZE from
        /// crow, then SQL_ATTR_PARAMS_PROCESSED_PTR from pirow. The second is attempted only if the
        /// first returned 0.
        /// </summary>
        public int SQLParamOptions(IntPtr hstmt, ulong crow, IntPtr pirow)
        {
            ODBCLogger.Log("SQLParamOptions");
            // Holds each step's return code so that a nonzero one can be returned as it is.
            Int32 value = 0;
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(hstmt) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            // crow is cast from ulong to long before the IntPtr is built. In the default unchecked
            // context, values above long.MaxValue turn negative.
            if ((value = stmtObject.SQLSetStmtAttr(OdbcStatementAttribute.SQL_ATTR_PARAMSET_SIZE, new IntPtr((long)crow), 0, codepage)) != 0)
            {
                // A nonzero result from the first attribute is returned straight away, and pirow
                // is then never set.
                return value;
            } 
            if ((value = stmtObject.SQLSetStmtAttr(OdbcStatementAttribute.SQL_ATTR_PARAMS_PROCESSED_PTR, pirow, 0, codepage)) != 0)
            {
                return value; 
            }
            // Both attributes returned 0, and the call reports 0.
            return 0;
        }

        /// <summary>
        /// Catalog, schema and table pairs are forwarded in order with the codepage.
        /// </summary>
        public int SQLPrimaryKeys(IntPtr hstmt, IntPtr szCatalogName, Int16 cbCatalogName, IntPtr szSchemaName, Int16 cbSchemaName, IntPtr szTableName, Int16 cbTableName)
        {
            ODBCLogger.Log("SQLPrimaryKeys");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(hstmt) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = stmtObject.SQLPrimaryKeys(szCatalogName, cbCatalogName, szSchemaName, cbSchemaName, szTableName, cbTableName, codepage);
            return sqlReturn; 
        }

        /// <summary>
        /// The procedure name takes the place of the table name, followed by a column-name pair.
        /// </summary>
        public int SQLProcedureColumns(IntPtr hstmt, IntPtr szCatalogName, Int16 cbCatalogName, IntPtr szSchemaName, Int16 cbSchemaName, IntPtr szProcName, Int16 cbProcName, IntPtr szColumnName, Int16 cbColumnName)
        {
            ODBCLogger.Log("SQLProcedureColumns");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(hstmt) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = stmtObject.SQLProcedureColumns(szCatalogName, cbCatalogName, szSchemaName, cbSchemaName, szProcName, cbProcName, szColumnName, cbColumnName, codepage);
            return sqlReturn; 
        }

        /// <summary>
        /// Same shape as SQLPrimaryKeys, with a procedure name as the third pair.
        /// </summary>
        public int SQLProcedures(IntPtr hstmt, IntPtr szCatalogName, Int16 cbCatalogName, IntPtr szSchemaName, Int16 cbSchemaName, IntPtr szProcName, Int16 cbProcName)
        {
            ODBCLogger.Log("SQLProcedures");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(hstmt) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = stmtObject.SQLProcedures(szCatalogName, cbCatalogName, szSchemaName, cbSchemaName, szProcName, cbProcName, codepage);
            return sqlReturn; 
        }

        /// <summary>
        /// irow is a ulong passed as it is. fOption and fLock go through unchanged, and the call
        /// takes no codepage.
        /// </summary>
        public int SQLSetPos(IntPtr hstmt, ulong irow, UInt16 fOption, UInt16 fLock)
        {
            ODBCLogger.Log("SQLSetPos");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(hstmt) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = stmtObject.SQLSetPos(irow, fOption, fLock);
            return sqlReturn; 
        }

        /// <summary>
        /// Catalog, schema and table pairs are forwarded in order with the codepage.
        /// </summary>
        public int SQLTablePrivileges(IntPtr hstmt, IntPtr szCatalogName, Int16 cbCatalogName, IntPtr szSchemaName, Int16 cbSchemaName, IntPtr szTableName, Int16 cbTableName)
        {
            ODBCLogger.Log("SQLTablePrivileges");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(hstmt) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = stmtObject.SQLTablePrivileges(szCatalogName, cbCatalogName, szSchemaName, cbSchemaName, szTableName, cbTableName, codepage);
            return sqlReturn; 
        }

        /// <summary>
        /// Resolved against the environment, like SQLDataSources. The driver description and
        /// attribute buffers each come with their own maximum size and length pointer.
        /// </summary>
        public int SQLDrivers(IntPtr henv, UInt16 fDirection, IntPtr szDriverDesc, Int16 cbDriverDescMax, IntPtr pcbDriverDesc, IntPtr szDriverAttributes, Int16 cbDrvrAttrMax, IntPtr pcbDrvrAttr)
        {
            ODBCLogger.Log("SQLDrivers");
            OdbcEnvHandle envObject = OdbcMarshal.PtrToObject(henv) as OdbcEnvHandle;
            if (envObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = envObject.SQLDrivers(fDirection, szDriverDesc, cbDriverDescMax, pcbDriverDesc, szDriverAttributes, cbDrvrAttrMax, pcbDrvrAttr, codepage);
            return sqlReturn; 
        }

        /// <summary>
        /// The only path where the caller supplies the parameter direction and buffer length.
        /// SQLBindParam and SQLSetParam fix both.
        /// </summary>
        public int SQLBindParameter(IntPtr hstmt, ushort ipar, Int16 fParamType, Int16 fCType, Int16 fSqlType, ulong cbColDef, Int16 ibScale, IntPtr rgbValue, Int64 cbValueMax, IntPtr pcbValue)
        {
            ODBCLogger.Log("SQLBindParameter");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(hstmt) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = stmtObject.SQLBindParameter(ipar, fParamType, fCType, fSqlType, cbColDef, ibScale, rgbValue, cbValueMax, pcbValue);
            return sqlReturn; 
        }

        /// <summary>
        /// hwnd and fDriverCompletion pass straight to the connection with the codepage; this
        /// method inspects neither.
        /// </summary>
        public int SQLDriverConnect(IntPtr hdbc, IntPtr hwnd, IntPtr szConnStrIn, Int16 cbConnStrIn, IntPtr szConnStrOut, Int16 cbConnStrOutMax, IntPtr pcbConnStrOut, UInt16 fDriverCompletion)
        {
            ODBCLogger.Log("SQLDriverConnect");
            OdbcConnHandle connObject = OdbcMarshal.PtrToObject(hdbc) as OdbcConnHandle;
            if (connObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = connObject.SQLDriverConnect(hwnd, szConnStrIn, cbConnStrIn, szConnStrOut, cbConnStrOutMax, pcbConnStrOut, fDriverCompletion, codepage);
            return sqlReturn; 
        }

        /// <summary>
        /// fConcurrency, the 64-bit keyset size and the rowset size go to the statement object with
        /// the codepage.
        /// </summary>
        public int SQLSetScrollOptions(IntPtr hstmt, ushort fConcurrency, Int64 crowKeyset, UInt16 crowRowset)
        {
            ODBCLogger.Log("SQLSetScrollOptions");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(hstmt) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            int sqlReturn = stmtObject.SQLSetScrollOptions(fConcurrency, crowKeyset, crowRowset, codepage);
            return sqlReturn; 
        }

        //////////////////////
        // UNICODE ANALOGS 
        //////////////////////
        public int SQLColAttributeW(IntPtr statementHandle, ushort columnNumber, ushort fieldIdentifier, IntPtr characterAttribute, Int16 bufferLength, IntPtr stringLength, IntPtr numericAttribute)
        {
            // Each method from here on repeats its counterpart above but passes -1 where the
            // counterpart passes codepage, so these calls never see the field's value.
            ODBCLogger.Log("SQLColAttributeW");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(statementHandle) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 

            return stmtObject.SQLColAttribute(columnNumber, fieldIdentifier, characterAttribute, bufferLength, stringLength, numericAttribute, -1);
        }

        /// <summary>
        /// Same four name pairs and order as SQLColumns. Only the final argument differs.
        /// </summary>
        public int SQLColumnsW(IntPtr statementHandle, IntPtr catalogName, Int16 nameLength1, IntPtr schemaName, Int16 nameLength2, IntPtr tableName, Int16 nameLength3, IntPtr columnName, Int16 nameLength4)
        {
            ODBCLogger.Log("SQLColumnsW");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(statementHandle) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            return stmtObject.SQLColumns(catalogName, nameLength1, schemaName, nameLength2, tableName, nameLength3, columnName, nameLength4, -1);
        }

        /// <summary>
        /// Same call as SQLConnect, with -1 in place of the codepage.
        /// </summary>
        public int SQLConnectW(IntPtr connectionHandle, IntPtr serverName, Int16 nameLength1, IntPtr userName, Int16 nameLength2, IntPtr authentication, Int16 nameLength3)
        {
            ODBCLogger.Log("SQLConnectW");
            OdbcConnHandle connObject = OdbcMarshal.PtrToObject(connectionHandle) as OdbcConnHandle;
            if (connObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            return connObject.SQLConnect(serverName, nameLength1, userName, nameLength2, authentication, nameLength3, -1);
        }

        /// <summary>
        /// The environment fills both output strings, as in SQLDataSources, receiving -1 for the
        /// codepage.
        /// </summary>
        public int SQLDataSourcesW(IntPtr environmentHandle, UInt16 direction, IntPtr serverName, Int16 bufferLength1, IntPtr nameLength1, IntPtr description, Int16 bufferLength2, IntPtr nameLength2)
        {
            ODBCLogger.Log("SQLDataSourcesW");
            OdbcEnvHandle envHandleObj = OdbcMarshal.PtrToObject(environmentHandle) as OdbcEnvHandle;
            if (envHandleObj == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            return envHandleObj.SQLDataSources(direction, serverName, bufferLength1, nameLength1, description, bufferLength2, nameLength2, -1);
        }

        /// <summary>
        /// Arguments match SQLDescribeCol position for position; the trailing -1 is the only
        /// change.
        /// </summary>
        public int SQLDescribeColW(IntPtr statementHandle, UInt16 columnNumber, IntPtr columnName, Int16 bufferLength, IntPtr nameLength, IntPtr dataType, IntPtr columnSize, IntPtr decimalDigits, IntPtr nullable)
        {
            ODBCLogger.Log("SQLDescribeColW");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(statementHandle) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            return stmtObject.SQLDescribeCol(columnNumber, columnName, bufferLength, nameLength, dataType, columnSize, decimalDigits, nullable, -1);
        }

        /// <summary>
        /// Uses the same resolution order as SQLError (statement, then connection, then
        /// environment), but passes -1 in the codepage position.
        /// </summary>
        public int SQLErrorW(IntPtr environmentHandle, IntPtr connectionHandle, IntPtr statementHandle, IntPtr sqlstate, IntPtr nativeError, IntPtr messageText, Int16 bufferLength, IntPtr textLength)
        {
            ODBCLogger.Log("SQLErrorW");
            // As in the narrow version, the statement is tried first, then the connection, then
            // the environment.
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(statementHandle) as OdbcStmtHandle;
            if (stmtObject != null)
            {
                return stmtObject.SQLError(sqlstate, nativeError, messageText, bufferLength, textLength, -1);
            }
            OdbcConnHandle connObject = OdbcMarshal.PtrToObject(connectionHandle) as OdbcConnHandle;
            if (connObject != null)
            {
                return connObject.SQLError(sqlstate, nativeError, messageText, bufferLength, textLength, -1);
            }
            OdbcEnvHandle envObject = OdbcMarshal.PtrToObject(environmentHandle) as OdbcEnvHandle;
            if (envObject != null)
            {
                return envObject.SQLError(sqlstate, nativeError, messageText, bufferLength, textLength, -1);
            }
            // Reached only when none of the three pointers resolves, just as in SQLError.
            return ((int)OdbcReturn.SQL_ERROR);
        }

        /// <summary>
        /// The text pointer and length are forwarded as in SQLExecDirect, with -1 as the final
        /// argument.
        /// </summary>
        public int SQLExecDirectW(IntPtr statementHandle, IntPtr statementText, Int32 textLength)
        {
            ODBCLogger.Log("SQLExecDirectW");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(statementHandle) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            return stmtObject.SQLExecDirect(statementText, textLength, -1);
        }

        /// <summary>
        /// Same as SQLGetConnectAttr with -1 in the codepage position.
        /// </summary>
        public int SQLGetConnectAttrW(IntPtr connectionHandle, Int32 attribute, IntPtr value, Int32 bufferLength, IntPtr stringLength)
        {
            ODBCLogger.Log("SQLGetConnectAttrW");
            OdbcConnHandle connObject = OdbcMarshal.PtrToObject(connectionHandle) as OdbcConnHandle;
            if (connObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            return connObject.SQLGetConnectAttr(attribute, value, bufferLength, stringLength, -1);
        }

        /// <summary>
        /// -1 appears twice here: once as the buffer length, as in SQLGetConnectOption, and once in
        /// the codepage position.
        /// </summary>
        public int SQLGetConnectOptionW(IntPtr connectionHandle, UInt16 option, IntPtr value)
        {
            ODBCLogger.Log("SQLGetConnectOptionW");
            OdbcConnHandle connObject = OdbcMarshal.PtrToObject(connectionHandle) as OdbcConnHandle;
            if (connObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            return connObject.SQLGetConnectAttr(option, value, -1, IntPtr.Zero, -1);
        }

        /// <summary>
        /// The cursor name goes out through the statement object with -1 as the final argument.
        /// </summary>
        public int SQLGetCursorNameW(IntPtr statementHandle, IntPtr cursorName, Int16 bufferLength, IntPtr nameLength)
        {
            ODBCLogger.Log("SQLGetCursorNameW");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(statementHandle) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            return stmtObject.SQLGetCursorName(cursorName, bufferLength, nameLength, -1);
        }

        /// <summary>
        /// Same descriptor lookup as SQLGetDescField; the Int32 bufferLength is forwarded
        /// unchanged.
        /// </summary>
        public int SQLGetDescFieldW(IntPtr descriptorHandle, Int16 recNumber, Int16 fieldIdentifier, IntPtr value, Int32 bufferLength, IntPtr stringLength)
        {
            ODBCLogger.Log("SQLGetDescFieldW");
            OdbcDescHandle descObject = OdbcMarshal.PtrToObject(descriptorHandle) as OdbcDescHandle;
            if (descObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            return descObject.SQLGetDescField(recNumber, fieldIdentifier, value, bufferLength, stringLength, -1);
        }

        /// <summary>
        /// Every output pointer is forwarded in the order of SQLGetDescRec, with -1 last.
        /// </summary>
        public int SQLGetDescRecW(IntPtr descriptorHandle, Int16 recNumber, IntPtr name, Int16 bufferLength, IntPtr stringLength, IntPtr type, IntPtr subType, IntPtr length, IntPtr precision, IntPtr scale, IntPtr nullable)
        {
            ODBCLogger.Log("SQLGetDescRecW");
            OdbcDescHandle descObject = OdbcMarshal.PtrToObject(descriptorHandle) as OdbcDescHandle;
            if (descObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            return descObject.SQLGetDescRec(recNumber, name, bufferLength, stringLength, type, subType, length, precision, scale, nullable, -1);
        }

        /// <summary>
        /// Keeps the SQL_NO_DATA fallback of the narrow version. The explicit int cast returns the
        /// same value.
        /// </summary>
        public int SQLGetDiagFieldW(Int16 handleType, IntPtr handle, Int16 recNumber, Int16 diagIdentifier, IntPtr diagInfo, Int16 bufferLength, IntPtr stringLength)
        {
            ODBCLogger.Log("SQLGetDiagFieldW");
            OdbcHandle odbcHandle = OdbcMarshal.PtrToObject(handle) as OdbcHandle;
            if (odbcHandle == null)
                return ((int)OdbcReturn.SQL_NO_DATA);
            return odbcHandle.SQLGetDiagField(recNumber, diagIdentifier, diagInfo, bufferLength, stringLength, -1);
        }

        /// <summary>
        /// Resolves to OdbcHandle as SQLGetDiagRec does, so any derived handle kind can answer.
        /// </summary>
        public int SQLGetDiagRecW(Int16 handleType, IntPtr handle, Int16 recNumber, IntPtr sqlstate, IntPtr nativeError, IntPtr messageText, Int16 bufferLength, IntPtr textLength)
        {
            ODBCLogger.Log("SQLGetDiagRecW");
            OdbcHandle odbcHandle = OdbcMarshal.PtrToObject(handle) as OdbcHandle;
            if (odbcHandle == null)
                return ((int)OdbcReturn.SQL_NO_DATA);
            return odbcHandle.SQLGetDiagRec(recNumber, sqlstate, nativeError, messageText, bufferLength, textLength, -1);
        }

        /// <summary>
        /// infoType widens from UInt16 as in SQLGetInfo. The connection receives -1 instead of the
        /// codepage.
        /// </summary>
        public int SQLGetInfoW(IntPtr connectionHandle, UInt16 infoType, IntPtr infoValue, Int16 bufferLength, IntPtr stringLength)
        {
            ODBCLogger.Log("SQLGetInfoW");
            OdbcConnHandle connObject = OdbcMarshal.PtrToObject(connectionHandle) as OdbcConnHandle;
            if (connObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            return connObject.SQLGetInfo(infoType, infoValue, bufferLength, stringLength, -1);
        }

        /// <summary>
        /// Same arguments as SQLGetStmtAttr, ending in -1.
        /// </summary>
        public int SQLGetStmtAttrW(IntPtr statementHandle, Int32 attribute, IntPtr value, Int32 bufferLength, IntPtr stringLength)
        {
            ODBCLogger.Log("SQLGetStmtAttrW");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(statementHandle) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            return stmtObject.SQLGetStmtAttr(attribute, value, bufferLength, stringLength, -1);
        }

        /// <summary>
        /// Same as SQLGetTypeInfo with -1 in the codepage position.
        /// </summary>
        public int SQLGetTypeInfoW(IntPtr statementHandle, Int16 dataType)
        {
            ODBCLogger.Log("SQLGetTypeInfoW");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(statementHandle) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            return stmtObject.SQLGetTypeInfo(dataType, -1);
        }

        /// <summary>
        /// The prepared text is held by the statement object, so a later SQLExecute needs no wide
        /// counterpart.
        /// </summary>
        public int SQLPrepareW(IntPtr statementHandle, IntPtr statementText, Int32 textLength)
        {
            ODBCLogger.Log("SQLPrepareW");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(statementHandle) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            return stmtObject.SQLPrepare(statementText, textLength, -1);
        }

        /// <summary>
        /// Same as SQLSetConnectAttr with -1 as the final argument.
        /// </summary>
        public int SQLSetConnectAttrW(IntPtr connectionHandle, Int32 attribute, IntPtr value, Int32 stringLength)
        {
            ODBCLogger.Log("SQLSetConnectAttrW");
            OdbcConnHandle connObject = OdbcMarshal.PtrToObject(connectionHandle) as OdbcConnHandle;
            if (connObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            return connObject.SQLSetConnectAttr(attribute, value, stringLength, -1);
        }

        /// <summary>
        /// Wide counterpart of SQLSetConnectOption. It builds the pointer through the same long
        /// cast, so the full 64-bit pattern of value is kept.
        /// </summary>
        public int SQLSetConnectOptionW(IntPtr connectionHandle, UInt16 option, ulong value)
        {
            ODBCLogger.Log("SQLSetConnectOptionW");
            OdbcConnHandle connObject = OdbcMarshal.PtrToObject(connectionHandle) as OdbcConnHandle;
            if (connObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            // The string length is 0 and the codepage -1; otherwise the call matches
            // SQLSetConnectOption.
            IntPtr valuePtr = new IntPtr((long)value);
            return connObject.SQLSetConnectAttr(option, valuePtr, 0, -1);
        }

        /// <summary>
        /// The name pointer and its Int16 length are forwarded with -1.
        /// </summary>
        public int SQLSetCursorNameW(IntPtr statementHandle, IntPtr cursorName, Int16 nameLength)
        {
            ODBCLogger.Log("SQLSetCursorNameW");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(statementHandle) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            return stmtObject.SQLSetCursorName(cursorName, nameLength, -1);
        }

        /// <summary>
        /// The 64-bit bufferLength is forwarded as in SQLSetDescField, with -1 last.
        /// </summary>
        public int SQLSetDescFieldW(IntPtr descriptorHandle, Int16 recNumber, Int16 fieldIdentifier, IntPtr value, Int64 bufferLength)
        {
            ODBCLogger.Log("SQLSetDescFieldW");
            OdbcDescHandle descObject = OdbcMarshal.PtrToObject(descriptorHandle) as OdbcDescHandle;
            if (descObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            return descObject.SQLSetDescField(recNumber, fieldIdentifier, value, bufferLength, -1);
        }

        /// <summary>
        /// Same as SQLSetStmtAttr with -1 in the codepage position.
        /// </summary>
        public int SQLSetStmtAttrW(IntPtr statementHandle, Int32 attribute, IntPtr value, Int32 stringLength)
        {
            ODBCLogger.Log("SQLSetStmtAttrW");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(statementHandle) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            return stmtObject.SQLSetStmtAttr(attribute, value, stringLength, -1);
        }

        /// <summary>
        /// The UInt16 selectors and the three name pairs keep the order used by SQLSpecialColumns.
        /// </summary>
        public int SQLSpecialColumnsW(IntPtr statementHandle, UInt16 identifierType, IntPtr catalogName, Int16 nameLength1, IntPtr schemaName, Int16 nameLength2, IntPtr tableName, Int16 nameLength3, UInt16 scope, UInt16 nullable)
        {
            ODBCLogger.Log("SQLSpecialColumnsW");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(statementHandle) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            return stmtObject.SQLSpecialColumns(identifierType, catalogName, nameLength1, schemaName, nameLength2, tableName, nameLength3, scope, nullable, -1);
        }

        /// <summary>
        /// unique and reserved pass through unchanged, as in SQLStatistics.
        /// </summary>
        public int SQLStatisticsW(IntPtr statementHandle, IntPtr catalogName, Int16 nameLength1, IntPtr schemaName, Int16 nameLength2, IntPtr tableName, Int16 nameLength3, UInt16 unique, UInt16 reserved)
        {
            ODBCLogger.Log("SQLStatisticsW");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(statementHandle) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            return stmtObject.SQLStatistics(catalogName, nameLength1, schemaName, nameLength2, tableName, nameLength3, unique, reserved, -1);
        }

        /// <summary>
        /// The fourth pair is again the table-type filter, as in SQLTables.
        /// </summary>
        public int SQLTablesW(IntPtr statementHandle, IntPtr catalogName, Int16 nameLength1, IntPtr schemaName, Int16 nameLength2, IntPtr tableName, Int16 nameLength3, IntPtr tableType, Int16 nameLength4)
        {
            ODBCLogger.Log("SQLTablesW");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(statementHandle) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            return stmtObject.SQLTables(catalogName, nameLength1, schemaName, nameLength2, tableName, nameLength3, tableType, nameLength4, -1);
        }

        /// <summary>
        /// Connection string in and out, in the same order as SQLBrowseConnect, with -1 last.
        /// </summary>
        public int SQLBrowseConnectW(IntPtr hdbc, IntPtr szConnStrIn, Int16 cbConnStrIn, IntPtr szConnStrOut, Int16 cbConnStrOutMax, IntPtr pcbConnStrOut)
        {
            ODBCLogger.Log("SQLBrowseConnectW");
            OdbcConnHandle connObject = OdbcMarshal.PtrToObject(hdbc) as OdbcConnHandle;
            if (connObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            return connObject.SQLBrowseConnect(szConnStrIn, cbConnStrIn, szConnStrOut, cbConnStrOutMax, pcbConnStrOut, -1);
        }

        /// <summary>
        /// Goes to the statement's SQLColAttributes, not SQLColAttribute, matching the narrow
        /// SQLColAttributes.
        /// </summary>
        public int SQLColAttributesW(IntPtr hstmt, UInt16 icol, UInt16 fDescType, IntPtr rgbDesc, Int16 cbDescMax, IntPtr pcbDesc, IntPtr pfDesc)
        {
            ODBCLogger.Log("SQLColAttributesW");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(hstmt) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            return stmtObject.SQLColAttributes(icol, fDescType, rgbDesc, cbDescMax, pcbDesc, pfDesc, -1);
        }

        /// <summary>
        /// The four name pairs keep the catalog, schema, table, column order.
        /// </summary>
        public int SQLColumnPrivilegesW(IntPtr hstmt, IntPtr szCatalogName, Int16 cbCatalogName, IntPtr szSchemaName, Int16 cbSchemaName, IntPtr szTableName, Int16 cbTableName, IntPtr szColumnName, Int16 cbColumnName)
        {
            ODBCLogger.Log("SQLColumnPrivilegesW");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(hstmt) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            return stmtObject.SQLColumnPrivileges(szCatalogName, cbCatalogName, szSchemaName, cbSchemaName, szTableName, cbTableName, szColumnName, cbColumnName, -1);
        }

        /// <summary>
        /// Primary-key pairs first, then foreign-key pairs, as in SQLForeignKeys.
        /// </summary>
        public int SQLForeignKeysW(IntPtr hstmt, IntPtr szPkCatalogName, Int16 cbPkCatalogName, IntPtr szPkSchemaName, Int16 cbPkSchemaName, IntPtr szPkTableName, Int16 cbPkTableName, IntPtr szFkCatalogName, Int16 cbFkCatalogName, 
            IntPtr szFkSchemaName, Int16 cbFkSchemaName, IntPtr szFkTableName, Int16 cbFkTableName)
        {
            ODBCLogger.Log("SQLForeignKeysW");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(hstmt) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            return stmtObject.SQLForeignKeys(szPkCatalogName, cbPkCatalogName, szPkSchemaName, cbPkSchemaName, szPkTableName, cbPkTableName, szFkCatalogName, cbFkCatalogName, szFkSchemaName, cbFkSchemaName, szFkTableName, cbFkTableName, -1);
        }

        /// <summary>
        /// Int32 lengths as in SQLNativeSql, with -1 in the codepage position.
        /// </summary>
        public int SQLNativeSqlW(IntPtr hdbc, IntPtr szSqlStrIn, Int32 cchSqlStrIn, IntPtr szSqlStr, Int32 cchSqlStrMax, IntPtr pcbSqlStr)
        {
            ODBCLogger.Log("SQLNativeSqlW");
            OdbcConnHandle connObject = OdbcMarshal.PtrToObject(hdbc) as OdbcConnHandle;
            if (connObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            return connObject.SQLNativeSql(szSqlStrIn, cchSqlStrIn, szSqlStr, cchSqlStrMax, pcbSqlStr, -1);
        }

        /// <summary>
        /// Catalog, schema and table pairs forwarded in order, ending in -1.
        /// </summary>
        public int SQLPrimaryKeysW(IntPtr hstmt, IntPtr szCatalogName, Int16 cbCatalogName, IntPtr szSchemaName, Int16 cbSchemaName, IntPtr szTableName, Int16 cbTableName)
        {
            ODBCLogger.Log("SQLPrimaryKeysW");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(hstmt) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            return stmtObject.SQLPrimaryKeys(szCatalogName, cbCatalogName, szSchemaName, cbSchemaName, szTableName, cbTableName, -1);
        }

        /// <summary>
        /// Same shape as SQLProcedureColumns, with -1 as the final argument.
        /// </summary>
        public int SQLProcedureColumnsW(IntPtr hstmt, IntPtr szCatalogName, Int16 cbCatalogName, IntPtr szSchemaName, Int16 cbSchemaName, IntPtr szProcName, Int16 cbProcName, IntPtr szColumnName, Int16 cbColumnName)
        {
            ODBCLogger.Log("SQLProcedureColumnsW");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(hstmt) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            return stmtObject.SQLProcedureColumns(szCatalogName, cbCatalogName, szSchemaName, cbSchemaName, szProcName, cbProcName, szColumnName, cbColumnName, -1);
        }

        /// <summary>
        /// Catalog, schema and procedure pairs forwarded in order, ending in -1.
        /// </summary>
        public int SQLProceduresW(IntPtr hstmt, IntPtr szCatalogName, Int16 cbCatalogName, IntPtr szSchemaName, Int16 cbSchemaName, IntPtr szProcName, Int16 cbProcName)
        {
            ODBCLogger.Log("SQLProceduresW");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(hstmt) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            return stmtObject.SQLProcedures(szCatalogName, cbCatalogName, szSchemaName, cbSchemaName, szProcName, cbProcName, -1);
        }

        /// <summary>
        /// Same as SQLTablePrivileges with -1 in place of the codepage.
        /// </summary>
        public int SQLTablePrivilegesW(IntPtr hstmt, IntPtr szCatalogName, Int16 cbCatalogName, IntPtr szSchemaName, Int16 cbSchemaName, IntPtr szTableName, Int16 cbTableName)
        {
            ODBCLogger.Log("SQLTablePrivilegesW");
            OdbcStmtHandle stmtObject = OdbcMarshal.PtrToObject(hstmt) as OdbcStmtHandle;
            if (stmtObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            return stmtObject.SQLTablePrivileges(szCatalogName, cbCatalogName, szSchemaName, cbSchemaName, szTableName, cbTableName, -1);
        }

        /// <summary>
        /// Resolved against the environment like SQLDrivers; both output buffers are forwarded with
        /// -1.
        /// </summary>
        public int SQLDriversW(IntPtr henv, UInt16 fDirection, IntPtr szDriverDesc, Int16 cbDriverDescMax, IntPtr pcbDriverDesc, IntPtr szDriverAttributes, Int16 cbDrvrAttrMax, IntPtr pcbDrvrAttr)
        {
            ODBCLogger.Log("SQLDriversW");
            OdbcEnvHandle envObject = OdbcMarshal.PtrToObject(henv) as OdbcEnvHandle;
            if (envObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            return envObject.SQLDrivers(fDirection, szDriverDesc, cbDriverDescMax, pcbDriverDesc, szDriverAttributes, cbDrvrAttrMax, pcbDrvrAttr, -1);
        }

        /// <summary>
        /// hwnd and fDriverCompletion pass through as in SQLDriverConnect; only the final -1
        /// differs.
        /// </summary>
        public int SQLDriverConnectW(IntPtr hdbc, IntPtr hwnd, IntPtr szConnStrIn, Int16 cbConnStrIn, IntPtr szConnStrOut, Int16 cbConnStrOutMax, IntPtr pcbConnStrOut, UInt16 fDriverCompletion)
        {
            ODBCLogger.Log("SQLDriverConnectW");
            OdbcConnHandle connObject = OdbcMarshal.PtrToObject(hdbc) as OdbcConnHandle;
            if (connObject == null)
            {
                return ((int)OdbcReturn.SQL_ERROR);
            } 
            return connObject.SQLDriverConnect(hwnd, szConnStrIn, cbConnStrIn, szConnStrOut, cbConnStrOutMax, pcbConnStrOut, fDriverCompletion, -1);
        }

        /// <summary>
        /// The only assignment to codepage in the class. An int field already starts at 0, so this
        /// assignment keeps that value and states it explicitly; any other starting value would
        /// have to be set here.
        /// </summary>
        private void Init()
        {
            this.codepage = 0;
        }
    }
}
