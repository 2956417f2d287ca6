/*
 * Routes flat ODBC-style calls, each given raw native handles, to the managed environment,
 * connection, statement and descriptor objects that BridgeMemory has bound to those handles. Most
 * entries resolve their handle with BridgeMemory.GetHandleManagedObject and an as-cast, forward
 * the remaining arguments unchanged, and turn failure into a return code. A handle that does not
 * resolve to the expected class gives SQL_ERROR, SQL_INVALID_HANDLE or SQL_NO_DATA_FOUND depending
 * on the entry, and a caught exception is posted to that object's diagnostics before SQL_ERROR is
 * returned. Allocation runs parent to child: SQLAllocHandle binds a new environment, an
 * environment makes connections, and a connection makes statements and descriptors, so nothing
 * below an environment resolves until one has been allocated. The two instance fields carry the
 * text encoding: entries without a W suffix forward codepage and entries ending in W forward
 * unicode, and both are set when an environment allocation succeeds.
 */
using System;
using DataProvider.Metadata;
using ZenraRa;

namespace ZenraRa {
	/// <summary>
	/// Lightweight abstraction layer between our ODBC library and this OdbcProvider managed wrapper.
	/// </summary>
	public class MelmeTroOdbcImp 
	{
		/// <summary>
		/// Encoding value forwarded by the narrow entries, those without a W suffix. Init sets it
		/// to 0 at construction, and each successful environment allocation overwrites it with
		/// ODBCEnvironment.ODBCC_DEFAULT_CODEPAGE. It is an instance field, so its value is shared
		/// by every handle served through this object, whichever environment the handle belongs to.
		/// </summary>
		private int codepage;
    /// <summary>
    /// Encoding value forwarded by the W entries, in the same argument position where the narrow
    /// entries pass codepage. Nothing assigns it until an environment allocation succeeds, so
    /// before that it keeps the int default 0; afterwards it holds ODBCEnvironment.ODBCC_UNICODE.
    /// </summary>
    private int unicode;

		public MelmeTroOdbcImp()
		{
			// Init runs before any entry can be called, so a narrow call made before any
			// environment allocation forwards codepage 0.
			this.Init();
		}

		///<summary>
		///SQLAllocConnect
		///</summary>
		public int SQLAllocConnect(IntPtr environmentHandle, IntPtr connectionHandle)
		{
			// Goes through SQLAllocHandle with SQL_HANDLE_DBC, so environmentHandle must resolve
			// to a bound ODBCEnvironment; if it does not, the result is SQL_INVALID_HANDLE and not
			// the SQL_ERROR that most other entries return for a bad handle.
			Logger.Info("SQLAllocConnect");
			int ret = SQLAllocHandle(ODBC_HANDLE_TYPE.SQL_HANDLE_DBC,environmentHandle,connectionHandle);
			return ret;
		}

		///<summary>
		///SQLAllocEnv
		///</summary>
		public int SQLAllocEnv(IntPtr environmentHandle)
		{
			// Passes IntPtr.Zero as the input handle because the environment case of
			// SQLAllocHandle never reads inputHandle; the new environment is bound to
			// environmentHandle, and on success both encoding fields are reset.
			Logger.Info("SQLAllocEnv");
			int ret = SQLAllocHandle(ODBC_HANDLE_TYPE.SQL_HANDLE_ENV,IntPtr.Zero,environmentHandle);
			return ret;
		}

		///<summary>
		///SQLAllocHandle
		///</summary>
		public int SQLAllocHandle(Int16 handleType, IntPtr inputHandle, IntPtr outputHandle)
		{
			// Switches on handleType to choose what the inputHandle must resolve to: nothing for
			// an environment, an ODBCEnvironment for a connection, and an ODBCConnection for a
			// statement or a descriptor. Any other handleType, or a parent that fails its as-cast,
			// returns SQL_INVALID_HANDLE and the child object is never created.
			Logger.Info("SQLAllocHandle");
			int nret;
			ODBCEnvironment tmp_env;
			HandleBindError bindError;
			
			switch(handleType)
			{
				case ODBC_HANDLE_TYPE.SQL_HANDLE_ENV:
					
					// The environment is the only object built here directly; the other cases hand
					// outputHandle to the parent object's own SQLAllocHandle, which makes the
					// child.
					tmp_env = new ODBCEnvironment();
					// The trace records the output handle pointer before binding, so the log shows
					// the handle even when binding then fails.
					tmp_env.Trace(LogLevel.Verbose, "SQLAllocHandle", "handleType: SQL_HANDLE_ENV(1), outputHandle: {0}", new object[] { outputHandle });
					// BindHandle returns null on success and an error object on failure. On
					// failure the return code comes from that object and the encoding fields keep
					// whatever values they had.
					bindError = BridgeMemory.BindHandle(tmp_env, outputHandle);

					if (null != bindError)
					{
						nret = bindError.GetReturnCode();
					}
					else
					{
						// Default to unicode
						this.unicode = ODBCEnvironment.ODBCC_UNICODE;
						// Reached only when BindHandle reported no error. From here on, narrow
						// entries forward ODBCC_DEFAULT_CODEPAGE and W entries forward
						// ODBCC_UNICODE instead of the 0 set at construction; a second environment
						// allocation assigns the same two constants again.
						this.codepage = ODBCEnvironment.ODBCC_DEFAULT_CODEPAGE;
						nret = ODBC_RESULT.SQL_SUCCESS;
					}
					break;
				case ODBC_HANDLE_TYPE.SQL_HANDLE_DBC:
					
					// inputHandle has to be an environment; passing a connection or statement
					// handle here fails the as-cast and gives SQL_INVALID_HANDLE without creating
					// anything.
					ODBCEnvironment tmp_parentEnv = BridgeMemory.GetHandleManagedObject(inputHandle) as ODBCEnvironment;
					if (null != tmp_parentEnv)
					{
						try
						{
							nret = tmp_parentEnv.SQLAllocHandle(outputHandle);
						} 
						catch (Exception e) 
						{
							// An exception while the environment builds the connection is posted
							// on the environment, because no connection object exists yet to hold
							// the diagnostic.
							tmp_parentEnv.PostError(SqlError.GetGenericError(e.Message) );
							nret = ODBC_RESULT.SQL_ERROR;
						}
					}
					else
					{
						nret = ODBC_RESULT.SQL_INVALID_HANDLE;
					}
					break;
				case ODBC_HANDLE_TYPE.SQL_HANDLE_STMT:
				// Statements and descriptors share one path because both hang off a connection;
				// handleType is passed through so the connection object can tell which of the two
				// to create.
				case ODBC_HANDLE_TYPE.SQL_HANDLE_DESC:               
					ODBCConnection tmp_con = BridgeMemory.GetHandleManagedObject(inputHandle) as ODBCConnection;
					if (null != tmp_con)
					{
						try
						{
							nret = tmp_con.SQLAllocHandle(handleType,outputHandle);
						} 
						catch (Exception e) 
						{
							tmp_con.PostError(SqlError.GetGenericError(e.Message) );
							nret = ODBC_RESULT.SQL_ERROR;
						}
					}
					else
					{
						nret = ODBC_RESULT.SQL_INVALID_HANDLE;
					}
					break;
				default :
					// Any handle type other than the four handled above lands here, and no object
					// is created.
					nret = ODBC_RESULT.SQL_INVALID_HANDLE;
					break;

			}

			return nret;
		}

		///<summary>
		///SQLAllocStmt
		///</summary>
		public int SQLAllocStmt(IntPtr connectionHandle, IntPtr statementHandle)
		{
			// Same as SQLAllocHandle with SQL_HANDLE_STMT: connectionHandle must resolve to an
			// ODBCConnection, and otherwise the result is SQL_INVALID_HANDLE.
			Logger.Info("SQLAllocStmt");
			int ret = SQLAllocHandle(ODBC_HANDLE_TYPE.SQL_HANDLE_STMT,connectionHandle,statementHandle);
			return ret;
		}

		///<summary>
		///SQLBindCol
		///</summary>
		public int SQLBindCol(IntPtr statementHandle, UInt16 columnNumber, Int16 targetType, IntPtr targetValue, long bufferLength, IntPtr strLen_or_Ind)
		{
			// Forwards the column binding to the statement exactly as received; no encoding value
			// is passed for column bindings, unlike SQLGetData. A handle that does not resolve to
			// an ODBCStatement returns SQL_ERROR here, not SQL_INVALID_HANDLE.
			Logger.Info("SQLBindCol");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(statementHandle) as ODBCStatement;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLBindCol( columnNumber, targetType, targetValue, bufferLength, strLen_or_Ind);
				} 
				catch (Exception e) 
				{
					// Each catch in this file does the same thing: it records the exception
					// message on the object that was resolved, as a generic SqlError, and returns
					// SQL_ERROR instead of letting the exception reach the native caller.
					tmp.PostError(SqlError.GetGenericError(e.Message));
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLBindParam
		///</summary>
		public int SQLBindParam(IntPtr statementHandle, UInt16 parameterNumber, Int16 valueType, Int16 parameterType, UInt64 lengthPrecision, Int16 parameterScale, IntPtr parameterValue, IntPtr strLen_or_Ind)
		{
			Logger.Info("SQLBindParam");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(statementHandle) as ODBCStatement;
			int ret;
			if (null != tmp)
			{
				try
				{
					// Maps this older binding call onto SQLBindParameter with fixed values in the
					// fParamType slot (1) and the cbValueMax slot (0). SQLSetParam uses 2 and -1
					// for the same two slots, so the two entries bind differently even when given
					// identical arguments.
					ret = tmp.SQLBindParameter(parameterNumber, 1, valueType, parameterType, lengthPrecision, parameterScale, parameterValue, 0, strLen_or_Ind);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLCancel
		///</summary>
		public int SQLCancel(IntPtr statementHandle)
		{
			// Only the resolved statement is needed; no further arguments and no encoding are
			// forwarded. A bad handle gives SQL_ERROR.
			Logger.Info("SQLCancel");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(statementHandle) as ODBCStatement;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLCancel();
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLCloseCursor
		///</summary>
		public int SQLCloseCursor(IntPtr statementHandle)
		{
			// Like SQLCancel, this forwards nothing but the resolved statement and turns a bad
			// handle into SQL_ERROR.
			Logger.Info("SQLCloseCursor");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(statementHandle) as ODBCStatement;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLCloseCursor();
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLColAttribute
		///</summary>
		public int SQLColAttribute(IntPtr statementHandle, UInt16 columnNumber, UInt16 fieldIdentifier, IntPtr characterAttribute, Int16 bufferLength, IntPtr stringLength, IntPtr numericAttribute)
		{
			// Narrow form: forwards codepage as the last argument. SQLColAttributeW calls the same
			// statement method with unicode in that place, and nothing else differs.
			Logger.Info("SQLColAttribute");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(statementHandle) as ODBCStatement;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLColAttribute( columnNumber, fieldIdentifier, characterAttribute, bufferLength, stringLength, numericAttribute, codepage);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLColumns
		///</summary>
		public int SQLColumns(IntPtr statementHandle, IntPtr catalogName, Int16 nameLength1, IntPtr schemaName, Int16 nameLength2, IntPtr tableName, Int16 nameLength3, IntPtr columnName, Int16 nameLength4)
		{
			// The four name pointers go through as raw pointers with their Int16 lengths, followed
			// by codepage; SQLColumnsW differs only in passing unicode.
			Logger.Info("SQLColumns");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(statementHandle) as ODBCStatement;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLColumns( catalogName, nameLength1, schemaName, nameLength2, tableName, nameLength3, columnName, nameLength4, codepage);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLConnect
		///</summary>
		public int SQLConnect(IntPtr connectionHandle, IntPtr serverName, Int16 nameLength1, IntPtr userName, Int16 nameLength2, IntPtr authentication, Int16 nameLength3)
		{
			// Server, user and authentication arrive as raw pointers with separate Int16 lengths
			// and are forwarded in that order with codepage to the connection resolved from
			// connectionHandle.
			Logger.Info("SQLConnect");
			ODBCConnection tmp = BridgeMemory.GetHandleManagedObject(connectionHandle) as ODBCConnection;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLConnect(serverName, nameLength1, userName, nameLength2, authentication, nameLength3, codepage);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLCopyDesc
		///</summary>
		public int SQLCopyDesc(IntPtr sourceDescHandle, IntPtr targetDescHandle)
		{
			// Both descriptor handles must resolve; if either one fails, the result is SQL_ERROR
			// and nothing is copied. The copy is carried out by the source descriptor, which is
			// handed the target object.
			Logger.Info("SQLCopyDesc");
			ODBCDescriptor tmpSrc = BridgeMemory.GetHandleManagedObject(sourceDescHandle) as ODBCDescriptor;
			ODBCDescriptor tmpDst = BridgeMemory.GetHandleManagedObject(targetDescHandle) as ODBCDescriptor;

			int ret;
			if (tmpSrc != null && tmpDst != null)
			{
				ret = tmpSrc.SQLCopyDesc(tmpDst);
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLDataSources
		///</summary>
		public int SQLDataSources(IntPtr environmentHandle, UInt16 direction, IntPtr serverName, Int16 bufferLength1, IntPtr nameLength1, IntPtr description, Int16 bufferLength2, IntPtr nameLength2)
		{
			// Runs on the environment, so environmentHandle must resolve to an ODBCEnvironment;
			// direction, both output buffers and their length pointers are forwarded with
			// codepage.
			Logger.Info("SQLDataSources");
			ODBCEnvironment tmp = BridgeMemory.GetHandleManagedObject(environmentHandle) as ODBCEnvironment;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLDataSources( direction, serverName, bufferLength1, nameLength1, description, bufferLength2, nameLength2,codepage);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLDescribeCol
		///</summary>
		public int SQLDescribeCol(IntPtr statementHandle, UInt16 columnNumber, IntPtr columnName, Int16 bufferLength, IntPtr nameLength, IntPtr dataType, IntPtr columnSize, IntPtr decimalDigits, IntPtr nullable)
		{
			// All output pointers for name, type, size, digits and nullability are forwarded to
			// the statement, together with codepage for the column name text.
			Logger.Info("SQLDescribeCol");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(statementHandle) as ODBCStatement;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLDescribeCol( columnNumber, columnName, bufferLength, nameLength, dataType, columnSize, decimalDigits, nullable,codepage);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLDisconnect
		///</summary>
		public int SQLDisconnect(IntPtr connectionHandle)
		{
			// Works on the connection resolved from connectionHandle; the handle itself is not
			// freed here, which is left to SQLFreeHandle with SQL_HANDLE_DBC.
			Logger.Info("SQLDisconnect");
			ODBCConnection tmp = BridgeMemory.GetHandleManagedObject(connectionHandle) as ODBCConnection;
            int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLDisconnect();
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLEndTran
		///</summary>
		public int SQLEndTran(Int16 handleType, IntPtr handle, Int16 completionType)
		{
			// Accepts only environment and connection handle types. Any other handleType returns
			// SQL_INVALID_HANDLE, while a known type whose handle fails the as-cast returns
			// SQL_ERROR; completionType is forwarded unchanged to whichever object is found.
			Logger.Info("SQLEndTran");
			ODBCEnvironment tmpEnv;
			ODBCConnection tmpCon;
			int ret;

			switch (handleType) 
			{

				case ODBC_HANDLE_TYPE.SQL_HANDLE_ENV:
					tmpEnv = BridgeMemory.GetHandleManagedObject(handle) as ODBCEnvironment;
					if (null != tmpEnv)
					{
						try
						{
							ret = tmpEnv.SQLEndTran(completionType);
						} 
						catch (Exception e) 
						{
							tmpEnv.PostError(SqlError.GetGenericError(e.Message) );
							ret = ODBC_RESULT.SQL_ERROR;
						}
					}
					else
					{
						ret = ODBC_RESULT.SQL_ERROR;
					}
					break;
				case ODBC_HANDLE_TYPE.SQL_HANDLE_DBC:
					tmpCon = BridgeMemory.GetHandleManagedObject(handle) as ODBCConnection;
					if (null != tmpCon)
					{
						try
						{
							ret = tmpCon.SQLEndTran(completionType);
						} 
						catch (Exception e) 
						{
							tmpCon.PostError(SqlError.GetGenericError(e.Message) );
							ret = ODBC_RESULT.SQL_ERROR;
						}
					}
					else
					{
						ret = ODBC_RESULT.SQL_ERROR;
					}
					break;
				default :
					ret = ODBC_RESULT.SQL_INVALID_HANDLE;
					break;

			}

			return ret;
		}

		///<summary>
		///SQLError
		///</summary>
		public int SQLError(IntPtr environmentHandle, IntPtr connectionHandle, IntPtr statementHandle, IntPtr sqlstate, IntPtr nativeError, IntPtr messageText, Int16 bufferLength, IntPtr textLength)
		{
			// The environment handle does not have to be valid for the connection or statement
			// branch to run. Worked cases: environment and connection valid, statement unbound,
			// gives the connection branch; all three valid gives the statement branch; none valid
			// gives SQL_ERROR with no diagnostic posted anywhere.
			Logger.Info("SQLError");
			ODBCEnvironment tmpEnv = BridgeMemory.GetHandleManagedObject(environmentHandle) as ODBCEnvironment;
			// Only the most specific valid handle is read: the statement if valid, else the connection,
			// else the environment.
			bool hasStmt = BridgeMemory.GetHandleManagedObject(statementHandle) is ODBCStatement;
			// These two flags test only the class; the else branches below resolve the same
			// handles again to obtain references they can call.
			bool hasCon = BridgeMemory.GetHandleManagedObject(connectionHandle) is ODBCConnection;
			int ret;
			if(tmpEnv != null && !hasCon && !hasStmt)
			{
				try
				{
					ret = tmpEnv.SQLError(sqlstate, nativeError, messageText, bufferLength, textLength, codepage);
				} 
				catch (Exception e) 
				{
					tmpEnv.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ODBCConnection tmpCon = BridgeMemory.GetHandleManagedObject(connectionHandle) as ODBCConnection;
				// The connection is used only when no statement resolved; otherwise control falls
				// through to the statement branch.
				if (null != tmpCon && !hasStmt)
				{
					try
					{
						ret = tmpCon.SQLError(sqlstate, nativeError, messageText, bufferLength, textLength,codepage);
					} 
					catch (Exception e) 
					{
						tmpCon.PostError(SqlError.GetGenericError(e.Message) );
						ret = ODBC_RESULT.SQL_ERROR;
					}
				}
				else
				{
					ODBCStatement tmpStmt = BridgeMemory.GetHandleManagedObject(statementHandle) as ODBCStatement;
					if (null != tmpStmt)
					{
						try
						{
							ret = tmpStmt.SQLError(sqlstate, nativeError, messageText, bufferLength, textLength,codepage);
						} 
						catch (Exception e) 
						{
							tmpStmt.PostError(SqlError.GetGenericError(e.Message) );
							ret = ODBC_RESULT.SQL_ERROR;
						}
					}
					else
					{
						ret = ODBC_RESULT.SQL_ERROR;
					}
				}
			}

			return ret;
		}

		///<summary>
		///SQLExecDirect
		///</summary>
		public int SQLExecDirect(IntPtr statementHandle, IntPtr statementText, System.Int32 textLength)
		{
			// textLength is an Int32 here, unlike the Int16 lengths of the catalog entries; it
			// goes to the statement with the text pointer and codepage.
			Logger.Info("SQLExecDirect");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(statementHandle) as ODBCStatement;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLExecDirect(statementText, textLength, codepage);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLExecute
		///</summary>
		public int SQLExecute(IntPtr statementHandle)
		{
			// Takes no statement text and no encoding value; the statement object runs on whatever
			// state it already holds.
			Logger.Info("SQLExecute");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(statementHandle) as ODBCStatement;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLExecute();
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLFetch
		///</summary>
		public int SQLFetch(IntPtr statementHandle)
		{
			// Forwards only the resolved statement; a bad handle gives SQL_ERROR.
			Logger.Info("SQLFetch");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(statementHandle) as ODBCStatement;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLFetch();
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLFetchScroll
		///</summary>
		public int SQLFetchScroll(IntPtr statementHandle, Int16 fetchOrientation, long fetchOffset)
		{
			// fetchOrientation and the long fetchOffset are forwarded without conversion.
			Logger.Info("SQLFetchScroll");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(statementHandle) as ODBCStatement;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLFetchScroll(fetchOrientation, fetchOffset);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

        ///<summary>
        ///SQLFreeConnect
        ///</summary>
        public int SQLFreeConnect(IntPtr connectionHandle)
		{
			// Goes through SQLFreeHandle with SQL_HANDLE_DBC, so a handle that is not a connection
			// gives SQL_INVALID_HANDLE.
			Logger.Info("SQLFreeConnect");
			int ret = SQLFreeHandle(ODBC_HANDLE_TYPE.SQL_HANDLE_DBC,connectionHandle);
			return ret;
		}

		///<summary>
		///SQLFreeEnv
		///</summary>
		public int SQLFreeEnv(IntPtr environmentHandle)
		{
			// Goes through SQLFreeHandle with SQL_HANDLE_ENV. The encoding fields are not reset
			// when an environment is freed and keep the values set by the last allocation.
			Logger.Info("SQLFreeEnv");
			int ret = SQLFreeHandle(ODBC_HANDLE_TYPE.SQL_HANDLE_ENV,environmentHandle);
			return ret;
		}

		///<summary>
		///SQLFreeHandle
		///</summary>
		public int SQLFreeHandle(Int16 handleType, IntPtr handle)
		{
			// Dispatches on handleType, and the handle must resolve to the class matching it: a
			// statement handle passed with SQL_HANDLE_DBC fails the as-cast and returns
			// SQL_INVALID_HANDLE without freeing anything. The freeing itself is done by each
			// object through its own SQLFreeHandle.
			Logger.Info("SQLFreeHandle");
			ODBCEnvironment tmpEnv;
			ODBCConnection tmpCon;
			ODBCStatement tmp;
			ODBCDescriptor tmpDesc;
			int ret;
			switch (handleType)
			{
				case ODBC_HANDLE_TYPE.SQL_HANDLE_ENV:
					tmpEnv = BridgeMemory.GetHandleManagedObject(handle) as ODBCEnvironment;
					if (null != tmpEnv)
					{
						try
						{
							ret = tmpEnv.SQLFreeHandle();
						} 
						catch (Exception e) 
						{
							tmpEnv.PostError(SqlError.GetGenericError(e.Message) );
							ret = ODBC_RESULT.SQL_ERROR;
						}
					}
					else
					{
						ret = ODBC_RESULT.SQL_INVALID_HANDLE;
					}
					break;
				case ODBC_HANDLE_TYPE.SQL_HANDLE_DBC:
					tmpCon = BridgeMemory.GetHandleManagedObject(handle) as ODBCConnection;
					if (null != tmpCon)
					{
						try
						{
							ret = tmpCon.SQLFreeHandle();
						} 
						catch (Exception e) 
						{
							tmpCon.PostError(SqlError.GetGenericError(e.Message) );
							ret = ODBC_RESULT.SQL_ERROR;
						}
					}
					else
					{
						ret = ODBC_RESULT.SQL_INVALID_HANDLE;
					}
					break;
				case ODBC_HANDLE_TYPE.SQL_HANDLE_STMT:
					tmp = BridgeMemory.GetHandleManagedObject(handle) as ODBCStatement;
					if (null != tmp)
					{
						try
						{
							ret = tmp.SQLFreeHandle();
						} 
						catch (Exception e) 
						{
							tmp.PostError(SqlError.GetGenericError(e.Message) );
							ret = ODBC_RESULT.SQL_ERROR;
						}
					}
					else
					{
						ret = ODBC_RESULT.SQL_INVALID_HANDLE;
					}
					break;

				// Descriptors get their own case here, whereas in SQLAllocHandle they share a case
				// with statements.
				case ODBC_HANDLE_TYPE.SQL_HANDLE_DESC:
					tmpDesc = BridgeMemory.GetHandleManagedObject(handle) as ODBCDescriptor;
					if (null != tmpDesc)
					{
						try
						{
							ret = tmpDesc.SQLFreeHandle();
						} 
						catch (Exception e) 
						{
							tmpDesc.PostError(SqlError.GetGenericError(e.Message) );
							ret = ODBC_RESULT.SQL_ERROR;
						}
					}
					else
					{
						ret = ODBC_RESULT.SQL_INVALID_HANDLE;
					}
					break;
				default:
					// Unknown handle types free nothing and return SQL_INVALID_HANDLE.
					ret = ODBC_RESULT.SQL_INVALID_HANDLE;
					break;
			}
			return ret;
		}

		///<summary>
		///SQLFreeStmt
		///</summary>
		public int SQLFreeStmt(IntPtr statementHandle, UInt16 option)
		{
			// option is forwarded unchanged to the statement resolved from statementHandle.
			Logger.Info("SQLFreeStmt");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(statementHandle) as ODBCStatement;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLFreeStmt(option);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLGetConnectAttr
		///</summary>
		public int SQLGetConnectAttr(IntPtr connectionHandle, System.Int32 attribute, IntPtr value, System.Int32 bufferLength, IntPtr stringLength)
		{
			// The attribute id, value buffer, bufferLength and stringLength pointer pass through
			// with codepage.
			Logger.Info("SQLGetConnectAttr");
			ODBCConnection tmp = BridgeMemory.GetHandleManagedObject(connectionHandle) as ODBCConnection;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLGetConnectAttr(attribute, value, bufferLength, stringLength, codepage);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLGetConnectOption
		///</summary>
		public int SQLGetConnectOption(IntPtr connectionHandle, UInt16 option, IntPtr value)
		{
			// Reuses SQLGetConnectAttr: the UInt16 option widens to the Int32 attribute,
			// bufferLength is fixed at -1 and stringLength at IntPtr.Zero, because this older call
			// supplies neither a buffer size nor a length output.
			Logger.Info("SQLGetConnectOption");
			ODBCConnection tmp = BridgeMemory.GetHandleManagedObject(connectionHandle) as ODBCConnection;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLGetConnectAttr(option, value, -1, IntPtr.Zero, codepage);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLGetCursorName
		///</summary>
		public int SQLGetCursorName(IntPtr statementHandle, IntPtr cursorName, Int16 bufferLength, IntPtr nameLength)
		{
			// The cursor name buffer, its Int16 size and the length pointer go to the statement
			// with codepage.
			Logger.Info("SQLGetCursorName");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(statementHandle) as ODBCStatement;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLGetCursorName(cursorName, bufferLength, nameLength, codepage);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLGetData
		///</summary>
		public int SQLGetData(IntPtr statementHandle, UInt16 columnNumber, Int16 targetType, IntPtr targetValue, long bufferLength, IntPtr strLen_or_Ind)
		{
			// bufferLength is a long and strLen_or_Ind a raw pointer; both reach the statement
			// with codepage, whereas SQLBindCol forwards no encoding value.
			Logger.Info("SQLGetData");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(statementHandle) as ODBCStatement;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLGetData( columnNumber, targetType, targetValue, bufferLength, strLen_or_Ind, codepage);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLGetDescField
		///</summary>
		public int SQLGetDescField(IntPtr descriptorHandle, Int16 recNumber, Int16 fieldIdentifier, IntPtr value, System.Int32 bufferLength, IntPtr stringLength)
		{
			// Record number, field id, value buffer, Int32 bufferLength and length pointer are
			// forwarded with codepage to the resolved descriptor.
			Logger.Info("SQLGetDescField");
			ODBCDescriptor tmp = BridgeMemory.GetHandleManagedObject(descriptorHandle) as ODBCDescriptor;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLGetDescField( recNumber, fieldIdentifier, value, bufferLength, stringLength, codepage);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLGetDescRec
		///</summary>
		public int SQLGetDescRec(IntPtr descriptorHandle, Int16 recNumber, IntPtr name, Int16 bufferLength, IntPtr stringLength, IntPtr type, IntPtr subType, IntPtr length, IntPtr precision, IntPtr scale, IntPtr nullable)
		{
			// All seven output pointers for the record are forwarded with codepage; the descriptor
			// must resolve or the result is SQL_ERROR.
			Logger.Info("SQLGetDescRec");
			ODBCDescriptor tmp = BridgeMemory.GetHandleManagedObject(descriptorHandle) as ODBCDescriptor;
			int ret;
			if(null != tmp)
			{
				try
				{
					ret = tmp.SQLGetDescRec( recNumber, name, bufferLength, stringLength, type, subType, length, precision, scale, nullable, codepage);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLGetDiagField
		///</summary>
		public int SQLGetDiagField(Int16 handleType, IntPtr handle, Int16 recNumber, Int16 diagIdentifier, IntPtr diagInfo, Int16 bufferLength, IntPtr stringLength)
		{
			// handleType is never read: the handle is resolved as ODBCBase, so any bound object
			// deriving from it qualifies. A handle that does not resolve returns SQL_NO_DATA_FOUND
			// rather than SQL_ERROR or SQL_INVALID_HANDLE.
			Logger.Info("SQLGetDiagField");
			ODBCBase tmp = BridgeMemory.GetHandleManagedObject(handle) as ODBCBase;
			int ret;
			if(null != tmp)
			{
				try
				{
					ret = tmp.SQLGetDiagField( recNumber, diagIdentifier, diagInfo, bufferLength, stringLength,codepage);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_NO_DATA_FOUND;
			}
			return ret;
		}

		///<summary>
		///SQLGetDiagRec
		///</summary>
		public int SQLGetDiagRec(Int16 handleType, IntPtr handle, Int16 recNumber, IntPtr sqlstate, IntPtr nativeError, IntPtr messageText, Int16 bufferLength, IntPtr textLength)
		{
			// Same lookup as SQLGetDiagField: handleType is ignored, any ODBCBase object is
			// accepted, and an unresolved handle returns SQL_NO_DATA_FOUND.
			Logger.Info("SQLGetDiagRec");
			ODBCBase tmp = BridgeMemory.GetHandleManagedObject(handle) as ODBCBase;
			int ret;
			if(null != tmp)
			{
				try
				{
					ret = tmp.SQLGetDiagRec(recNumber, sqlstate, nativeError, messageText, bufferLength, textLength, codepage);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_NO_DATA_FOUND;
			}
			return ret;
		}

		///<summary>
		///SQLGetEnvAttr
		///</summary>
		public int SQLGetEnvAttr(IntPtr environmentHandle, System.Int32 attribute, IntPtr value, System.Int32 bufferLength, IntPtr stringLength)
		{
			// Requires an environment handle; the attribute buffer and lengths are forwarded with
			// codepage.
			Logger.Info("SQLGetEnvAttr");
			ODBCEnvironment tmp = BridgeMemory.GetHandleManagedObject(environmentHandle) as ODBCEnvironment;
			int ret;
			if(null != tmp)
			{
				try
				{
					ret = tmp.SQLGetEnvAttr( attribute, value, bufferLength, stringLength, codepage);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLGetFunctions
		///</summary>
		public int SQLGetFunctions(IntPtr connectionHandle, UInt16 functionId, IntPtr supported)
		{
			// Always throws NotImplementedException and never returns a code; its message states
			// that all functions should be returned in native code.
			Logger.Info("SQLGetFunctions");
			throw new NotImplementedException(ResourceFormatter.getString("All functions should be returned in native code.", new object[0]));
		}

		///<summary>
		///SQLGetInfo
		///</summary>
		public int SQLGetInfo(IntPtr connectionHandle, UInt16 infoType, IntPtr infoValue, Int16 bufferLength, IntPtr stringLength)
		{
			// infoType, the output buffer, its Int16 size and the length pointer go to the
			// connection with codepage.
			Logger.Info("SQLGetInfo");
			ODBCConnection tmp = BridgeMemory.GetHandleManagedObject(connectionHandle) as ODBCConnection;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLGetInfo(infoType, infoValue, bufferLength, stringLength, codepage);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLGetStmtAttr
		///</summary>
		public int SQLGetStmtAttr(IntPtr statementHandle, System.Int32 attribute, IntPtr value, System.Int32 bufferLength, IntPtr stringLength)
		{
			// Forwards the statement attribute query with codepage; a bad handle gives SQL_ERROR.
			Logger.Info("SQLGetStmtAttr");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(statementHandle) as ODBCStatement;
			int ret ;
			if(null != tmp)
			{
				try
				{
					ret = tmp.SQLGetStmtAttr( attribute, value, bufferLength, stringLength, codepage);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLGetStmtOption
		///</summary>
		public int SQLGetStmtOption(IntPtr statementHandle, UInt16 option, IntPtr value)
		{
			// Maps onto SQLGetStmtAttr with bufferLength 0 and IntPtr.Zero for stringLength,
			// whereas SQLGetConnectOption passes -1 as its length.
			Logger.Info("SQLGetStmtOption");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(statementHandle) as ODBCStatement;
			int ret;
			System.Int32 valueLength;
			if(null != tmp)
			{
				// valueLength is assigned only in the resolved branch and is always 0 when it is
				// used.
				valueLength = 0;
				try
				{
					ret = tmp.SQLGetStmtAttr(option, value, valueLength, IntPtr.Zero, codepage);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLGetTypeInfo
		///</summary>
		public int SQLGetTypeInfo(IntPtr statementHandle, Int16 dataType)
		{
			// dataType is forwarded with codepage; the statement produces the type list.
			Logger.Info("SQLGetTypeInfo");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(statementHandle) as ODBCStatement;
			int ret;
			if(null != tmp)
			{
				try
				{
					ret = tmp.SQLGetTypeInfo(dataType, codepage);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLNumResultCols
		///</summary>
		public int SQLNumResultCols(IntPtr statementHandle, IntPtr columnCount)
		{
			// columnCount is an output pointer passed straight to the statement; no encoding value
			// is needed.
			Logger.Info("SQLNumResultCols");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(statementHandle) as ODBCStatement;
			int ret;
			if(null != tmp)
			{
				try
				{
					ret = tmp.SQLNumResultCols(columnCount);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLParamData
		///</summary>
		public int SQLParamData(IntPtr statementHandle, IntPtr value)
		{
			// The value pointer goes to the statement unchanged; no encoding value is forwarded.
			Logger.Info("SQLParamData");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(statementHandle) as ODBCStatement;
			int ret;
			if(null != tmp)
			{
				try
				{
					ret = tmp.SQLParamData(value);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLPrepare
		///</summary>
		public int SQLPrepare(IntPtr statementHandle, IntPtr statementText, System.Int32 textLength)
		{
			// Takes the same arguments as SQLExecDirect, text pointer, Int32 length and codepage,
			// but calls the statement's SQLPrepare.
			Logger.Info("SQLPrepare");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(statementHandle) as ODBCStatement;
			int ret;
			if(null != tmp)
			{
				try
				{
					ret = tmp.SQLPrepare(statementText, textLength, codepage);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLPutData
		///</summary>
		public int SQLPutData(IntPtr statementHandle, IntPtr data, long strLen_or_Ind)
		{
			// data and the long strLen_or_Ind are forwarded unchanged, with no encoding value.
			Logger.Info("SQLPutData");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(statementHandle) as ODBCStatement;
			int ret ;
			if(null != tmp)
			{
				try
				{
					ret = tmp.SQLPutData(data, strLen_or_Ind);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLRowCount
		///</summary>
		public int SQLRowCount(IntPtr statementHandle, IntPtr rowCount)
		{
			// rowCount is an output pointer passed to the statement as received.
			Logger.Info("SQLRowCount");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(statementHandle) as ODBCStatement;
			int ret;
			if(null != tmp)
			{
				try
				{
					ret = tmp.SQLRowCount(rowCount);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLSetConnectAttr
		///</summary>
		public int SQLSetConnectAttr(IntPtr connectionHandle, System.Int32 attribute, IntPtr value, System.Int32 stringLength)
		{
			// value is forwarded as a pointer-sized value, followed by stringLength and codepage.
			Logger.Info("SQLSetConnectAttr");
			ODBCConnection tmp = BridgeMemory.GetHandleManagedObject(connectionHandle) as ODBCConnection;
			int ret;
			if(null != tmp)
			{
				try
				{
					ret = tmp.SQLSetConnectAttr( attribute, value, stringLength, codepage);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLSetConnectOption
		///</summary>
		public int SQLSetConnectOption(IntPtr connectionHandle, UInt16 option, System.UInt64 value)
		{
			// The older call passes an integer value: the UInt64 is cast to long and wrapped in an
			// IntPtr so it travels in the value slot of SQLSetConnectAttr with stringLength 0.
			// Example: value 5 becomes new IntPtr(5). In a 32-bit process a value above
			// Int32.MaxValue makes the IntPtr constructor throw OverflowException, which the catch
			// posts and turns into SQL_ERROR.
			Logger.Info("SQLSetConnectOption");
			ODBCConnection tmp = BridgeMemory.GetHandleManagedObject(connectionHandle) as ODBCConnection;
			int ret;
			if(null != tmp)
			{
				try
				{
					ret = tmp.SQLSetConnectAttr( option, new IntPtr((long)value), 0, codepage);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLSetCursorName
		///</summary>
		public int SQLSetCursorName(IntPtr statementHandle, IntPtr cursorName, Int16 nameLength)
		{
			// The cursor name pointer and its Int16 length go to the statement with codepage.
			Logger.Info("SQLSetCursorName");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(statementHandle) as ODBCStatement;
			int ret;
			if(null != tmp)
			{
				try
				{
					ret = tmp.SQLSetCursorName(cursorName, nameLength, codepage);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLSetDescField
		///</summary>
		public int SQLSetDescField(IntPtr descriptorHandle, Int16 recNumber, Int16 fieldIdentifier, IntPtr value, long bufferLength)
		{
			// bufferLength is a long here, while SQLGetDescField takes an Int32; both reach the
			// descriptor with codepage.
			Logger.Info("SQLSetDescField");
			ODBCDescriptor tmp = BridgeMemory.GetHandleManagedObject(descriptorHandle) as ODBCDescriptor;
			int ret;
			if(null != tmp)
			{
				try
				{
					ret = tmp.SQLSetDescField( recNumber, fieldIdentifier, value, bufferLength, codepage);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLSetDescRec
		///</summary>
		public int SQLSetDescRec(IntPtr descriptorHandle, Int16
			recNumber, Int16 type, Int16 subType, long length, Int16 precision, Int16 scale, IntPtr data, IntPtr stringLength, IntPtr indicator)
		{
			// All record fields, including the data, stringLength and indicator pointers, are
			// forwarded with codepage.
			Logger.Info("SQLSetDescRec");
			ODBCDescriptor tmp = BridgeMemory.GetHandleManagedObject(descriptorHandle) as ODBCDescriptor;
			int ret;
			if(null != tmp)
			{
				try
				{
					ret = tmp.SQLSetDescRec( recNumber, type, subType, length, precision, scale, data, stringLength, indicator, codepage);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLSetEnvAttr
		///</summary>
		public int SQLSetEnvAttr(IntPtr environmentHandle, System.Int32 attribute, IntPtr value, System.Int32 stringLength)
		{
			// Unlike the other attribute setters, this one forwards no encoding value to the
			// environment.
			Logger.Info("SQLSetEnvAttr");
			ODBCEnvironment tmp = BridgeMemory.GetHandleManagedObject(environmentHandle) as ODBCEnvironment;
			int ret;
			if(null != tmp)
			{
				try
				{
					ret = tmp.SQLSetEnvAttr( attribute, value, stringLength);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLSetParam
		///</summary>
		public int SQLSetParam(IntPtr statementHandle, UInt16 parameterNumber, Int16 valueType, Int16 parameterType, System.UInt64 lengthPrecision, Int16 parameterScale, IntPtr parameterValue, IntPtr strLen_or_Ind)
		{
			// Forwards to SQLBindParameter with 2 in the fParamType slot and -1 in cbValueMax,
			// against the 1 and 0 used by SQLBindParam.
			Logger.Info("SQLSetParam");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(statementHandle) as ODBCStatement;
			int ret;
			if(null != tmp)
			{
				try
				{
					ret = tmp.SQLBindParameter( parameterNumber, 2, valueType, parameterType, lengthPrecision, parameterScale, parameterValue, -1, strLen_or_Ind);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLSetStmtAttr
		///</summary>
		public int SQLSetStmtAttr(IntPtr statementHandle, System.Int32 attribute, IntPtr value, System.Int32 stringLength)
		{
			// Forwards attribute, value pointer and stringLength with codepage.
			Logger.Info("SQLSetStmtAttr");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(statementHandle) as ODBCStatement;
			int ret;
			if(null != tmp)
			{
				try
				{
					ret = tmp.SQLSetStmtAttr( attribute, value, stringLength, codepage);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLSetStmtOption
		///</summary>
		public int SQLSetStmtOption(IntPtr statementHandle, UInt16 option, System.UInt64 value)
		{
			// Same conversion as SQLSetConnectOption: the UInt64 is cast to long and wrapped in an
			// IntPtr inside the try, then sent through SQLSetStmtAttr with length 0.
			Logger.Info("SQLSetStmtOption");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(statementHandle) as ODBCStatement;
			int ret;
			System.Int32 valueLength;
			if(null != tmp)
			{
				// Set only in the resolved branch; always 0 when passed.
				valueLength = 0;
				try
				{
					ret = tmp.SQLSetStmtAttr( option, new IntPtr((long)value), valueLength, codepage);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLSpecialColumns
		///</summary>
		public int SQLSpecialColumns(IntPtr statementHandle, UInt16 identifierType, IntPtr catalogName, Int16 nameLength1, IntPtr schemaName, Int16 nameLength2, IntPtr tableName, Int16 nameLength3, UInt16 scope, UInt16 nullable)
		{
			// identifierType, the three name pairs, scope and nullable are forwarded in order with
			// codepage.
			Logger.Info("SQLSpecialColumns");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(statementHandle) as ODBCStatement;
			int ret;
			if(null != tmp)
			{
				try
				{
					ret = tmp.SQLSpecialColumns( identifierType, catalogName, nameLength1, schemaName, nameLength2, tableName, nameLength3, scope, nullable,codepage);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLStatistics
		///</summary>
		public int SQLStatistics(IntPtr statementHandle, IntPtr catalogName, Int16 nameLength1, IntPtr schemaName, Int16 nameLength2, IntPtr tableName, Int16 nameLength3, UInt16 unique, UInt16 reserved)
		{
			// unique and reserved are forwarded as given after the three name pairs, with
			// codepage.
			Logger.Info("SQLStatistics");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(statementHandle) as ODBCStatement;
			int ret;
			if(null != tmp)
			{
				try
				{
					ret = tmp.SQLStatistics(catalogName, nameLength1, schemaName, nameLength2, tableName, nameLength3, unique, reserved, codepage);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLTables
		///</summary>
		public int SQLTables(IntPtr statementHandle, IntPtr catalogName, Int16 nameLength1, IntPtr schemaName, Int16 nameLength2, IntPtr tableName, Int16 nameLength3, IntPtr tableType, Int16 nameLength4)
		{
			// The tableType pointer and its length follow the three name pairs, and codepage is
			// added last.
			Logger.Info("SQLTables");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(statementHandle) as ODBCStatement;
			int ret;
			if(null != tmp)
			{
				try
				{
					ret = tmp.SQLTables( catalogName, nameLength1, schemaName, nameLength2, tableName, nameLength3, tableType, nameLength4,codepage);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLTransact
		///</summary>
		public int SQLTransact(IntPtr environmentHandle, IntPtr connectionHandle, UInt16 completionType)
		{
			// The older transaction entry point. The connection is used whenever it resolves, the
			// environment only when it alone does; if neither does, the result is SQL_ERROR.
			Logger.Info("SQLTransact");
			ODBCEnvironment tmpEnv = BridgeMemory.GetHandleManagedObject(environmentHandle) as ODBCEnvironment;
			ODBCConnection tmpCon = BridgeMemory.GetHandleManagedObject(connectionHandle) as ODBCConnection;
			int ret;
			if((null != tmpEnv) && (null == tmpCon))
			{
				try
				{
					// The UInt16 completionType is cast to short for SQLEndTran; in the default
					// unchecked context values up to 32767 keep their value and larger ones wrap
					// to negative numbers.
					ret = tmpEnv.SQLEndTran((short) completionType);
				} 
				catch (Exception e) 
				{
					tmpEnv.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else if(null != tmpCon)
			{
				try
				{
					// Reached whenever the connection resolves, even when the environment resolves
					// too, so a valid connection always takes precedence.
					ret = tmpCon.SQLEndTran((short)completionType);
				} 
				catch (Exception e) 
				{
					tmpCon.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLBrowseConnect
		///</summary>
		public int SQLBrowseConnect(IntPtr hdbc, IntPtr szConnStrIn, Int16 cbConnStrIn, IntPtr szConnStrOut, Int16 cbConnStrOutMax, IntPtr pcbConnStrOut)
		{
			// The connection-string input and output buffers with their Int16 lengths are
			// forwarded with codepage.
			Logger.Info("SQLBrowseConnect");
			ODBCConnection tmp = BridgeMemory.GetHandleManagedObject(hdbc) as ODBCConnection;
			int ret;
			if(null != tmp)
			{
				try
				{
					ret = tmp.SQLBrowseConnect(szConnStrIn, cbConnStrIn, szConnStrOut, cbConnStrOutMax, pcbConnStrOut, codepage);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLBulkOperations
		///</summary>
		public int SQLBulkOperations(IntPtr statementHandle, Int16 operation)
		{
			// operation is forwarded unchanged; no encoding value is needed.
			Logger.Info("SQLBulkOperations");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(statementHandle) as ODBCStatement;
			int ret;
			if(null != tmp)
			{
				try
				{
					ret = tmp.SQLBulkOperations(operation);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLColAttributes
		///</summary>
		public int SQLColAttributes(IntPtr hstmt, UInt16 icol, UInt16 fDescType, IntPtr rgbDesc, Int16 cbDescMax, IntPtr pcbDesc, IntPtr pfDesc)
		{
			// Older form: calls the statement's SQLColAttributes, a separate method from the
			// SQLColAttribute used by the newer entry, with codepage.
			Logger.Info("SQLColAttributes");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(hstmt) as ODBCStatement;
			int ret;
			if(null != tmp)
			{
				try
				{
					ret = tmp.SQLColAttributes(icol, fDescType, rgbDesc, cbDescMax, pcbDesc, pfDesc, codepage);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;

		}

		///<summary>
		///SQLColumnPrivileges
		///</summary>
		public int SQLColumnPrivileges(IntPtr hstmt, IntPtr szCatalogName, Int16 cbCatalogName, IntPtr szSchemaName, Int16 cbSchemaName, IntPtr szTableName, Int16 cbTableName, IntPtr szColumnName, Int16 cbColumnName)
		{
			// Four catalog name pairs are forwarded with codepage.
			Logger.Info("SQLColumnPrivileges");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(hstmt) as ODBCStatement;
			int ret;
			if(null != tmp)
			{
				try
				{
					ret = tmp.SQLColumnPrivileges(szCatalogName, cbCatalogName, szSchemaName, cbSchemaName, szTableName, cbTableName, szColumnName, cbColumnName, codepage);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLDescribeParam
		///</summary>
		public int SQLDescribeParam(IntPtr hstmt, UInt16 ipar, IntPtr pfSqlType, IntPtr pcbParamDef, IntPtr pibScale, IntPtr pfNullable)
		{
			// All four output pointers for the parameter description go to the statement; no
			// encoding value is forwarded.
			Logger.Info("SQLDescribeParam");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(hstmt) as ODBCStatement;
			int ret;
			if(null != tmp)
			{
				try
				{
					ret = tmp.SQLDescribeParam(ipar, pfSqlType, pcbParamDef, pibScale, pfNullable);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLExtendedFetch
		///</summary>
		public int SQLExtendedFetch(IntPtr hstmt, UInt16 fFetchType, long irow, IntPtr pcrow, IntPtr rgfRowStatus)
		{
			// irow is a long and both output pointers are passed through unchanged with
			// fFetchType.
			Logger.Info("SQLExtendedFetch");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(hstmt) as ODBCStatement;
			int ret;
			if(null != tmp)
			{
				try
				{
					ret = tmp.SQLExtendedFetch(fFetchType, irow, pcrow, rgfRowStatus);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLForeignKeys
		///</summary>
		public int SQLForeignKeys(IntPtr hstmt, IntPtr szPkCatalogName, Int16 cbPkCatalogName, IntPtr szPkSchemaName, Int16 cbPkSchemaName, IntPtr szPkTableName, Int16 cbPkTableName, IntPtr szFkCatalogName, Int16 cbFkCatalogName, IntPtr szFkSchemaName, Int16 cbFkSchemaName, IntPtr szFkTableName, Int16 cbFkTableName)
		{
			// Six name pointer and length pairs, the primary-key table first and then the
			// foreign-key table, are forwarded with codepage; the result is cast to int before
			// returning.
			Logger.Info("SQLForeignKeys");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(hstmt) as ODBCStatement;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = (int) tmp.SQLForeignKeys(szPkCatalogName, cbPkCatalogName, szPkSchemaName, cbPkSchemaName, szPkTableName, cbPkTableName, szFkCatalogName, cbFkCatalogName, szFkSchemaName, cbFkSchemaName, szFkTableName, cbFkTableName, codepage);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLMoreResults
		///</summary>
		public int SQLMoreResults(IntPtr hstmt)
		{
			// Only the resolved statement is needed; a bad handle gives SQL_ERROR.
			Logger.Info("SQLMoreResults");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(hstmt) as ODBCStatement;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLMoreResults();
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLNativeSql
		///</summary>
		public int SQLNativeSql(IntPtr hdbc, IntPtr szSqlStrIn, Int32 cchSqlStrIn, IntPtr szSqlStr, Int32 cchSqlStrMax, IntPtr pcbSqlStr)
		{
			// Input and output lengths here are Int32, unlike the Int16 lengths of the connect
			// entries; both buffers go to the connection with codepage.
			Logger.Info("SQLNativeSql");
			ODBCConnection tmp = BridgeMemory.GetHandleManagedObject(hdbc) as ODBCConnection;
			int ret;
			if (null != tmp)
			{
				ret = tmp.SQLNativeSql(szSqlStrIn, cchSqlStrIn, szSqlStr, cchSqlStrMax, pcbSqlStr, codepage);
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLNumParams
		///</summary>
		public int SQLNumParams(IntPtr hstmt, IntPtr pcpar)
		{
			// pcpar is an output pointer forwarded as received.
			Logger.Info("SQLNumParams");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(hstmt) as ODBCStatement;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLNumParams(pcpar);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLParamOptions
		///</summary>
		public int SQLParamOptions(IntPtr hstmt, System.UInt64 crow, IntPtr pirow)
		{
			// Emulates the older call with two statement-attribute writes, first the row count
			// crow and then the pirow pointer. ret starts as SQL_ERROR, so a handle that does not
			// resolve returns that value without either write being tried.
			Logger.Info("SQLParamOptions");
			int ret = ODBC_RESULT.SQL_ERROR;
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(hstmt) as ODBCStatement;
			if (null != tmp)
			{
				try
				{
					// crow is cast to long and carried in an IntPtr; in a 32-bit process a value
					// above Int32.MaxValue makes the constructor throw OverflowException inside
					// this try, which ends in SQL_ERROR.
					ret = tmp.SQLSetStmtAttr(22, new IntPtr((long)crow), 0, codepage);
					// Any nonzero return code from the first write returns at once, so pirow is
					// not set.
					if (ret != 0)
						return ret;
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					return ODBC_RESULT.SQL_ERROR;
				}
				try
				{
					// Runs only after the first write returned 0; pirow is passed as the pointer
					// itself, not as a value read from it.
					ret = tmp.SQLSetStmtAttr(21, pirow, 0, codepage);
					if (ret != 0)
						return ret;
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					return ODBC_RESULT.SQL_ERROR;
				}
				// Reached only when both writes returned zero; the result is then reported as
				// SQL_SUCCESS.
				ret = 0;
			}
			return ret;
		}

		///<summary>
		///SQLPrimaryKeys
		///</summary>
		public int SQLPrimaryKeys(IntPtr hstmt, IntPtr szCatalogName, Int16 cbCatalogName, IntPtr szSchemaName, Int16 cbSchemaName, IntPtr szTableName, Int16 cbTableName)
		{
			// The three name pairs are forwarded with codepage to the resolved statement.
			Logger.Info("SQLPrimaryKeys");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(hstmt) as ODBCStatement;
			int ret;
			if(null != tmp)
			{
				try
				{
					ret = tmp.SQLPrimaryKeys(szCatalogName, cbCatalogName, szSchemaName, cbSchemaName, szTableName, cbTableName, codepage);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLProcedureColumns
		///</summary>
		public int SQLProcedureColumns(IntPtr hstmt, IntPtr szCatalogName, Int16 cbCatalogName, IntPtr szSchemaName, Int16 cbSchemaName, IntPtr szProcName, Int16 cbProcName, IntPtr szColumnName, Int16 cbColumnName)
		{
			// Catalog, schema, procedure and column name pairs are forwarded with codepage.
			Logger.Info("SQLProcedureColumns");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(hstmt) as ODBCStatement;
			int ret;
			if(null != tmp)
			{
				try
				{
					ret = tmp.SQLProcedureColumns(szCatalogName, cbCatalogName, szSchemaName, cbSchemaName, szProcName, cbProcName, szColumnName, cbColumnName, codepage);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLProcedures
		///</summary>
		public int SQLProcedures(IntPtr hstmt, IntPtr szCatalogName, Int16 cbCatalogName, IntPtr szSchemaName, Int16 cbSchemaName, IntPtr szProcName, Int16 cbProcName)
		{
			// Catalog, schema and procedure name pairs go to the statement with codepage.
			Logger.Info("SQLProcedures");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(hstmt) as ODBCStatement;
			int ret;
			if(null != tmp)
			{
				try
				{
					ret = tmp.SQLProcedures(szCatalogName, cbCatalogName, szSchemaName, cbSchemaName, szProcName, cbProcName, codepage);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLSetPos
		///</summary>
		public int SQLSetPos(IntPtr hstmt, System.UInt64 irow, UInt16 fOption, UInt16 fLock)
		{
			// irow stays a UInt64 and goes through with fOption and fLock unchanged.
			Logger.Info("SQLSetPos");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(hstmt) as ODBCStatement;
			int ret;
			if(null != tmp)
			{
				try
				{
					ret = tmp.SQLSetPos(irow, fOption, fLock);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;

		}

		///<summary>
		///SQLTablePrivileges
		///</summary>
		public int SQLTablePrivileges(IntPtr hstmt, IntPtr szCatalogName, Int16 cbCatalogName, IntPtr szSchemaName, Int16 cbSchemaName, IntPtr szTableName, Int16 cbTableName)
		{
			// The three name pairs are forwarded with codepage.
			Logger.Info("SQLTablePrivileges");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(hstmt) as ODBCStatement;
			int ret;
			if(null != tmp)
			{
				try
				{
					ret = tmp.SQLTablePrivileges(szCatalogName, cbCatalogName, szSchemaName, cbSchemaName, szTableName, cbTableName, codepage);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLDrivers
		///</summary>
		public int SQLDrivers(IntPtr henv, UInt16 fDirection, IntPtr szDriverDesc, Int16 cbDriverDescMax, IntPtr pcbDriverDesc, IntPtr szDriverAttributes, Int16 cbDrvrAttrMax, IntPtr pcbDrvrAttr)
		{
			// Runs on the environment; direction, both output buffers and their length pointers
			// are forwarded with codepage.
			Logger.Info("SQLDrivers");
			ODBCEnvironment tmp = BridgeMemory.GetHandleManagedObject(henv) as ODBCEnvironment;
			int ret;
			if (tmp != null)
			{
				try
				{
					ret = tmp.SQLDrivers(fDirection, szDriverDesc, cbDriverDescMax, pcbDriverDesc, szDriverAttributes, cbDrvrAttrMax, pcbDrvrAttr, codepage);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLBindParameter
		///</summary>
		public int SQLBindParameter(IntPtr hstmt, UInt16 ipar, Int16 fParamType, Int16 fCType, Int16 fSqlType, System.UInt64 cbColDef, Int16 ibScale, IntPtr rgbValue, long cbValueMax, IntPtr pcbValue)
		{
			// Full binding call: all nine arguments reach the statement as given. SQLBindParam and
			// SQLSetParam call this same statement method with fixed values in the fParamType and
			// cbValueMax slots.
			Logger.Info("SQLBindParameter");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(hstmt) as ODBCStatement;
			int ret;
			if(null != tmp)
			{
				try
				{
					ret = tmp.SQLBindParameter( ipar, fParamType, fCType, fSqlType, cbColDef, ibScale, rgbValue, cbValueMax, pcbValue);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLDriverConnect
		///</summary>
		public int SQLDriverConnect(IntPtr hdbc, IntPtr hwnd, IntPtr szConnStrIn, Int16 cbConnStrIn, IntPtr szConnStrOut, Int16 cbConnStrOutMax, IntPtr pcbConnStrOut, UInt16 fDriverCompletion)
		{
			// hwnd and fDriverCompletion are forwarded unchanged with the connection-string
			// buffers and codepage.
			Logger.Info("SQLDriverConnect");
			ODBCConnection tmp = BridgeMemory.GetHandleManagedObject(hdbc) as ODBCConnection;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLDriverConnect(hwnd, szConnStrIn, cbConnStrIn, szConnStrOut, cbConnStrOutMax, pcbConnStrOut, fDriverCompletion, codepage);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;

		}

		///<summary>
		///SQLSetScrollOptions
		///</summary>
		public int SQLSetScrollOptions(IntPtr hstmt, UInt16 fConcurrency, long crowKeyset, UInt16 crowRowset)
		{
			// codepage is forwarded even though none of these arguments is a text buffer.
			Logger.Info("SQLSetScrollOptions");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(hstmt) as ODBCStatement;
			int ret;
			if(null != tmp)
			{
				try
				{
					ret = tmp.SQLSetScrollOptions(fConcurrency, crowKeyset, crowRowset, codepage);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLColAttributeW
		///</summary>
		public int SQLColAttributeW(IntPtr statementHandle, UInt16 columnNumber, UInt16 fieldIdentifier, IntPtr characterAttribute, Int16 bufferLength, IntPtr stringLength, IntPtr numericAttribute)
		{
			// W form of SQLColAttribute: the same statement method is called, with unicode in
			// place of codepage.
			Logger.Info("SQLColAttributeW");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(statementHandle) as ODBCStatement;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLColAttribute( columnNumber, fieldIdentifier, characterAttribute, bufferLength, stringLength, numericAttribute, unicode);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLColumnsW
		///</summary>
		public int SQLColumnsW(IntPtr statementHandle, IntPtr catalogName, Int16 nameLength1, IntPtr schemaName, Int16 nameLength2, IntPtr tableName, Int16 nameLength3, IntPtr columnName, Int16 nameLength4)
		{
			// Matches SQLColumns except that unicode is forwarded instead of codepage.
			Logger.Info("SQLColumnsW");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(statementHandle) as ODBCStatement;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLColumns( catalogName, nameLength1, schemaName, nameLength2, tableName, nameLength3, columnName, nameLength4,unicode);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLConnectW
		///</summary>
		public int SQLConnectW(IntPtr connectionHandle, IntPtr serverName, Int16 nameLength1, IntPtr userName, Int16 nameLength2, IntPtr authentication, Int16 nameLength3)
		{
			// Matches SQLConnect but forwards unicode, so the three text pointers are handed over
			// with the wide encoding value.
			Logger.Info("SQLConnectW");
			ODBCConnection tmp = BridgeMemory.GetHandleManagedObject(connectionHandle) as ODBCConnection;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLConnect(serverName, nameLength1, userName, nameLength2, authentication, nameLength3, unicode);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLDataSourcesW
		///</summary>
		public int SQLDataSourcesW(IntPtr environmentHandle, UInt16 direction, IntPtr serverName, Int16 bufferLength1, IntPtr nameLength1, IntPtr description, Int16 bufferLength2, IntPtr nameLength2)
		{
			// Matches SQLDataSources with unicode; environmentHandle must still resolve to an
			// ODBCEnvironment.
			Logger.Info("SQLDataSourcesW");
			ODBCEnvironment tmp = BridgeMemory.GetHandleManagedObject(environmentHandle) as ODBCEnvironment;
			int ret;
			if(null != tmp)
			{
				try
				{
					ret = tmp.SQLDataSources( direction, serverName, bufferLength1, nameLength1, description, bufferLength2, nameLength2,unicode);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLDescribeColW
		///</summary>
		public int SQLDescribeColW(IntPtr statementHandle, UInt16 columnNumber, IntPtr columnName, Int16 bufferLength, IntPtr nameLength, IntPtr dataType, IntPtr columnSize, IntPtr decimalDigits, IntPtr nullable)
		{
			// Matches SQLDescribeCol with unicode as the encoding value for the column name.
			Logger.Info("SQLDescribeColW");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(statementHandle) as ODBCStatement;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLDescribeCol( columnNumber, columnName, bufferLength, nameLength, dataType, columnSize, decimalDigits, nullable,unicode);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLErrorW
		///</summary>
		public int SQLErrorW(IntPtr environmentHandle, IntPtr connectionHandle, IntPtr statementHandle, IntPtr sqlstate, IntPtr nativeError, IntPtr messageText, Int16 bufferLength, IntPtr textLength)
		{
			// Same branch order as SQLError with unicode forwarded. Worked case: environment
			// unbound, connection and statement valid, gives the statement branch, because a valid
			// statement overrides the connection.
			Logger.Info("SQLErrorW");
			ODBCEnvironment tmpEnv = BridgeMemory.GetHandleManagedObject(environmentHandle) as ODBCEnvironment;
			// Only the most specific valid handle is read: the statement if valid, else the connection,
			// else the environment.
			bool hasStmt = BridgeMemory.GetHandleManagedObject(statementHandle) is ODBCStatement;
			bool hasCon = BridgeMemory.GetHandleManagedObject(connectionHandle) is ODBCConnection;
			int ret;
			// The environment branch runs only when neither other handle resolved to its class.
			if (null != tmpEnv && !hasCon && !hasStmt)
			{
				try
				{
					ret = tmpEnv.SQLError(sqlstate, nativeError, messageText, bufferLength, textLength, unicode);
				} 
				catch (Exception e) 
				{
					tmpEnv.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ODBCConnection tmpCon = BridgeMemory.GetHandleManagedObject(connectionHandle) as ODBCConnection;
				if (null != tmpCon && !hasStmt)
				{
					try
					{
						ret = tmpCon.SQLError(sqlstate, nativeError, messageText, bufferLength, textLength,unicode);
					} 
					catch (Exception e) 
					{
						tmpCon.PostError(SqlError.GetGenericError(e.Message) );
						ret = ODBC_RESULT.SQL_ERROR;
					}
				}
				else
				{
					ODBCStatement tmpStmt = BridgeMemory.GetHandleManagedObject(statementHandle) as ODBCStatement;
					if (null != tmpStmt)
					{
						try
						{
							ret = tmpStmt.SQLError(sqlstate, nativeError, messageText, bufferLength, textLength,unicode);
						} 
						catch (Exception e) 
						{
							tmpStmt.PostError(SqlError.GetGenericError(e.Message) );
							ret = ODBC_RESULT.SQL_ERROR;
						}
					}
					else
					{
						ret = ODBC_RESULT.SQL_ERROR;
					}
				}
			}

			return ret;
		}

		///<summary>
		///SQLExecDirectW
		///</summary>
		public int SQLExecDirectW(IntPtr statementHandle, IntPtr statementText, System.Int32 textLength)
		{
			// Matches SQLExecDirect with unicode; textLength is still an Int32 and is forwarded as
			// received.
			Logger.Info("SQLExecDirectW");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(statementHandle) as ODBCStatement;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLExecDirect(statementText, textLength, unicode);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLGetConnectAttrW
		///</summary>
		public int SQLGetConnectAttrW(IntPtr connectionHandle, System.Int32 attribute, IntPtr value, System.Int32 bufferLength, IntPtr stringLength)
		{
			// Matches SQLGetConnectAttr with unicode.
			Logger.Info("SQLGetConnectAttrW");
			ODBCConnection tmp = BridgeMemory.GetHandleManagedObject(connectionHandle) as ODBCConnection;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLGetConnectAttr(attribute, value, bufferLength, stringLength, unicode);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}


		///<summary>
		///SQLGetConnectOptionW
		///</summary>
		public int SQLGetConnectOptionW(IntPtr connectionHandle, UInt16 option, IntPtr value)
		{
			// Same mapping as SQLGetConnectOption, bufferLength -1 and IntPtr.Zero for the length
			// output, but with unicode.
			Logger.Info("SQLGetConnectOptionW");
			ODBCConnection tmp = BridgeMemory.GetHandleManagedObject(connectionHandle) as ODBCConnection;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLGetConnectAttr(option, value, -1, IntPtr.Zero, unicode);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLGetCursorNameW
		///</summary>
		public int SQLGetCursorNameW(IntPtr statementHandle, IntPtr cursorName, Int16 bufferLength, IntPtr nameLength)
		{
			// Matches SQLGetCursorName with unicode.
			Logger.Info("SQLGetCursorNameW");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(statementHandle) as ODBCStatement;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLGetCursorName(cursorName, bufferLength, nameLength, unicode);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}


		///<summary>
		///SQLGetDescFieldW
		///</summary>
		public int SQLGetDescFieldW(IntPtr descriptorHandle, Int16 recNumber, Int16 fieldIdentifier, IntPtr value, System.Int32 bufferLength, IntPtr stringLength)
		{
			// Matches SQLGetDescField with unicode.
			Logger.Info("SQLGetDescFieldW");
			ODBCDescriptor tmp = BridgeMemory.GetHandleManagedObject(descriptorHandle) as ODBCDescriptor;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLGetDescField( recNumber, fieldIdentifier, value, bufferLength, stringLength, unicode);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLGetDescRecW
		///</summary>
		public int SQLGetDescRecW(IntPtr descriptorHandle, Int16 recNumber, IntPtr name, Int16 bufferLength, IntPtr stringLength, IntPtr type, IntPtr subType, IntPtr length, IntPtr precision, IntPtr scale, IntPtr nullable)
		{
			// Matches SQLGetDescRec with unicode for the name buffer.
			Logger.Info("SQLGetDescRecW");
			ODBCDescriptor tmp = BridgeMemory.GetHandleManagedObject(descriptorHandle) as ODBCDescriptor;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLGetDescRec( recNumber, name, bufferLength, stringLength, type, subType, length, precision, scale, nullable, unicode);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLGetDiagFieldW
		///</summary>
		public int SQLGetDiagFieldW(Int16 handleType, IntPtr handle, Int16 recNumber, Int16 diagIdentifier, IntPtr diagInfo, Int16 bufferLength, IntPtr stringLength)
		{
			// Like SQLGetDiagField: handleType is ignored, any ODBCBase object is accepted, an
			// unresolved handle gives SQL_NO_DATA_FOUND, and unicode is forwarded.
			Logger.Info("SQLGetDiagFieldW");
			ODBCBase tmp = BridgeMemory.GetHandleManagedObject(handle) as ODBCBase;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLGetDiagField( recNumber, diagIdentifier, diagInfo, bufferLength, stringLength, unicode);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_NO_DATA_FOUND;
			}
			return ret;
		}

		///<summary>
		///SQLGetDiagRecW
		///</summary>
		public int SQLGetDiagRecW(Int16 handleType, IntPtr handle, Int16 recNumber, IntPtr sqlstate, IntPtr nativeError, IntPtr messageText, Int16 bufferLength, IntPtr textLength)
		{
			// Like SQLGetDiagRec with unicode; an unresolved handle also gives SQL_NO_DATA_FOUND.
			Logger.Info("SQLGetDiagRecW");
			ODBCBase tmp = BridgeMemory.GetHandleManagedObject(handle) as ODBCBase;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLGetDiagRec( recNumber, sqlstate, nativeError, messageText, bufferLength, textLength, unicode);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_NO_DATA_FOUND;
			}
			return ret;
		}

		///<summary>
		///SQLGetInfoW
		///</summary>
		public int SQLGetInfoW(IntPtr connectionHandle, UInt16 infoType, IntPtr infoValue, Int16 bufferLength, IntPtr stringLength)
		{
			// Matches SQLGetInfo with unicode.
			Logger.Info("SQLGetInfoW");
			ODBCConnection tmp = BridgeMemory.GetHandleManagedObject(connectionHandle) as ODBCConnection;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLGetInfo(infoType, infoValue, bufferLength, stringLength, unicode);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLGetStmtAttrW
		///</summary>
		public int SQLGetStmtAttrW(IntPtr statementHandle, System.Int32 attribute, IntPtr value, System.Int32 bufferLength, IntPtr stringLength)
		{
			// Matches SQLGetStmtAttr with unicode.
			Logger.Info("SQLGetStmtAttrW");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(statementHandle) as ODBCStatement;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLGetStmtAttr( attribute, value, bufferLength, stringLength, unicode);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLGetTypeInfoW
		///</summary>
		public int SQLGetTypeInfoW(IntPtr statementHandle, Int16 dataType)
		{
			// Matches SQLGetTypeInfo with unicode.
			Logger.Info("SQLGetTypeInfoW");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(statementHandle) as ODBCStatement;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLGetTypeInfo(dataType, unicode);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLPrepareW
		///</summary>
		public int SQLPrepareW(IntPtr statementHandle, IntPtr statementText, System.Int32 textLength)
		{
			// Matches SQLPrepare with unicode.
			Logger.Info("SQLPrepareW");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(statementHandle) as ODBCStatement;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLPrepare(statementText, textLength, unicode);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLSetConnectAttrW
		///</summary>
		public int SQLSetConnectAttrW(IntPtr connectionHandle, System.Int32 attribute, IntPtr value, System.Int32 stringLength)
		{
			// Matches SQLSetConnectAttr with unicode.
			Logger.Info("SQLSetConnectAttrW");
			ODBCConnection tmp = BridgeMemory.GetHandleManagedObject(connectionHandle) as ODBCConnection;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLSetConnectAttr( attribute, value, stringLength, unicode);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLSetConnectOptionW
		///</summary>
		public int SQLSetConnectOptionW(IntPtr connectionHandle, UInt16 option, System.UInt64 value)
		{
			Logger.Info("SQLSetConnectOptionW");
			ODBCConnection tmp = BridgeMemory.GetHandleManagedObject(connectionHandle) as ODBCConnection;
			int retCode;
			if (null != tmp)
			{
				// The UInt64 value is cast to long and wrapped in an IntPtr, as in
				// SQLSetConnectOption, then passed with stringLength 0 and unicode.
				IntPtr tmp_int = new IntPtr((long)value);
				try
				{
					retCode = tmp.SQLSetConnectAttr( option, tmp_int, 0, unicode);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					retCode = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				retCode = ODBC_RESULT.SQL_ERROR;
			}
			return retCode;
		}

		///<summary>
		///SQLSetCursorNameW
		///</summary>
		public int SQLSetCursorNameW(IntPtr statementHandle, IntPtr cursorName, Int16 nameLength)
		{
			// Matches SQLSetCursorName with unicode.
			Logger.Info("SQLSetCursorNameW");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(statementHandle) as ODBCStatement;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLSetCursorName(cursorName, nameLength, unicode);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLSetDescFieldW
		///</summary>
		public int SQLSetDescFieldW(IntPtr descriptorHandle, Int16 recNumber, Int16 fieldIdentifier, IntPtr value, long bufferLength)
		{
			// Matches SQLSetDescField with unicode; bufferLength stays a long.
			Logger.Info("SQLSetDescFieldW");
			ODBCDescriptor tmp = BridgeMemory.GetHandleManagedObject(descriptorHandle) as ODBCDescriptor;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLSetDescField( recNumber, fieldIdentifier, value, bufferLength, unicode);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLSetStmtAttrW
		///</summary>
		public int SQLSetStmtAttrW(IntPtr statementHandle, System.Int32
			attribute, IntPtr value, System.Int32 stringLength)
		{
			// Matches SQLSetStmtAttr with unicode.
			Logger.Info("SQLSetStmtAttrW");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(statementHandle) as ODBCStatement;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLSetStmtAttr( attribute, value, stringLength, unicode);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLSpecialColumnsW
		///</summary>
		public int SQLSpecialColumnsW(IntPtr statementHandle, UInt16 identifierType, IntPtr catalogName, Int16 nameLength1, IntPtr schemaName, Int16 nameLength2, IntPtr tableName, Int16 nameLength3, UInt16 scope, UInt16 nullable)
		{
			// Matches SQLSpecialColumns with unicode.
			Logger.Info("SQLSpecialColumnsW");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(statementHandle) as ODBCStatement;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLSpecialColumns( identifierType, catalogName, nameLength1, schemaName, nameLength2, tableName, nameLength3, scope, nullable,unicode);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLStatisticsW
		///</summary>
		public int SQLStatisticsW(IntPtr statementHandle, IntPtr catalogName, Int16 nameLength1, IntPtr schemaName, Int16 nameLength2, IntPtr tableName, Int16 nameLength3, UInt16 unique, UInt16 reserved)
		{
			// Matches SQLStatistics with unicode.
			Logger.Info("SQLStatisticsW");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(statementHandle) as ODBCStatement;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLStatistics(catalogName, nameLength1, schemaName, nameLength2, tableName, nameLength3, unique, reserved, unicode);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLTablesW
		///</summary>
		public int SQLTablesW(IntPtr statementHandle, IntPtr catalogName, Int16 nameLength1, IntPtr schemaName, Int16 nameLength2, IntPtr tableName, Int16 nameLength3, IntPtr tableType, Int16 nameLength4)
		{
			// Matches SQLTables with unicode.
			Logger.Info("SQLTablesW");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(statementHandle) as ODBCStatement;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLTables( catalogName, nameLength1, schemaName, nameLength2, tableName, nameLength3, tableType, nameLength4,unicode);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLBrowseConnectW
		///</summary>
		public int SQLBrowseConnectW(IntPtr hdbc, IntPtr szConnStrIn, Int16 cbConnStrIn, IntPtr szConnStrOut, Int16 cbConnStrOutMax, IntPtr pcbConnStrOut)
		{
			// Matches SQLBrowseConnect with unicode.
			Logger.Info("SQLBrowseConnectW");
			ODBCConnection tmp = BridgeMemory.GetHandleManagedObject(hdbc) as ODBCConnection;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLBrowseConnect(szConnStrIn, cbConnStrIn, szConnStrOut, cbConnStrOutMax, pcbConnStrOut, unicode);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLColAttributesW
		///</summary>
		public int SQLColAttributesW(IntPtr hstmt, UInt16 icol, UInt16 fDescType, IntPtr rgbDesc, Int16 cbDescMax, IntPtr pcbDesc, IntPtr pfDesc)
		{
			// Matches SQLColAttributes, the older attribute method, with unicode.
			Logger.Info("SQLColAttributesW");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(hstmt) as ODBCStatement;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLColAttributes(icol, fDescType, rgbDesc, cbDescMax, pcbDesc, pfDesc, unicode);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLColumnPrivilegesW
		///</summary>
		public int SQLColumnPrivilegesW(IntPtr hstmt, IntPtr szCatalogName, Int16 cbCatalogName, IntPtr szSchemaName, Int16 cbSchemaName, IntPtr szTableName, Int16 cbTableName, IntPtr szColumnName, Int16 cbColumnName)
		{
			// Matches SQLColumnPrivileges with unicode.
			Logger.Info("SQLColumnPrivilegesW");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(hstmt) as ODBCStatement;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLColumnPrivileges(szCatalogName, cbCatalogName, szSchemaName, cbSchemaName, szTableName, cbTableName, szColumnName, cbColumnName,unicode);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLForeignKeysW
		///</summary>
		public int SQLForeignKeysW(IntPtr hstmt, IntPtr szPkCatalogName, Int16 cbPkCatalogName, IntPtr szPkSchemaName, Int16 cbPkSchemaName, IntPtr szPkTableName, Int16 cbPkTableName, IntPtr szFkCatalogName, Int16 cbFkCatalogName, IntPtr szFkSchemaName, Int16 cbFkSchemaName, IntPtr szFkTableName, Int16 cbFkTableName)
		{
			// Matches SQLForeignKeys with unicode; the result is again cast to int.
			Logger.Info("SQLForeignKeysW");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(hstmt) as ODBCStatement;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = (int)tmp.SQLForeignKeys(szPkCatalogName, cbPkCatalogName, szPkSchemaName, cbPkSchemaName, szPkTableName, cbPkTableName, szFkCatalogName, cbFkCatalogName, szFkSchemaName, cbFkSchemaName, szFkTableName, cbFkTableName, unicode);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLNativeSqlW
		///</summary>
		public int SQLNativeSqlW(IntPtr hdbc, IntPtr szSqlStrIn, Int32 cchSqlStrIn, IntPtr szSqlStr, Int32 cchSqlStrMax, IntPtr pcbSqlStr)
		{
			// Matches SQLNativeSql with unicode; the lengths stay Int32, and an exception from the
			// connection is posted and returned as SQL_ERROR.
			Logger.Info("SQLNativeSqlW");
			ODBCConnection tmp = BridgeMemory.GetHandleManagedObject(hdbc) as ODBCConnection;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLNativeSql(szSqlStrIn, cchSqlStrIn, szSqlStr, cchSqlStrMax, pcbSqlStr, unicode);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLPrimaryKeysW
		///</summary>
		public int SQLPrimaryKeysW(IntPtr hstmt, IntPtr szCatalogName, Int16 cbCatalogName, IntPtr szSchemaName, Int16 cbSchemaName, IntPtr szTableName, Int16 cbTableName)
		{
			// Matches SQLPrimaryKeys with unicode.
			Logger.Info("SQLPrimaryKeysW");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(hstmt) as ODBCStatement;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLPrimaryKeys(szCatalogName, cbCatalogName, szSchemaName, cbSchemaName, szTableName, cbTableName, unicode);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLProcedureColumnsW
		///</summary>
		public int SQLProcedureColumnsW(IntPtr hstmt, IntPtr szCatalogName, Int16 cbCatalogName, IntPtr szSchemaName, Int16 cbSchemaName, IntPtr szProcName, Int16 cbProcName, IntPtr szColumnName, Int16 cbColumnName)
		{
			// Matches SQLProcedureColumns with unicode.
			Logger.Info("SQLProcedureColumnsW");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(hstmt) as ODBCStatement;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLProcedureColumns(szCatalogName, cbCatalogName, szSchemaName, cbSchemaName, szProcName, cbProcName, szColumnName, cbColumnName, unicode);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLProceduresW
		///</summary>
		public int SQLProceduresW(IntPtr hstmt, IntPtr szCatalogName, Int16
			cbCatalogName, IntPtr szSchemaName, Int16 cbSchemaName, IntPtr szProcName, Int16 cbProcName)
		{
			// Matches SQLProcedures with unicode.
			Logger.Info("SQLProceduresW");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(hstmt) as ODBCStatement;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLProcedures(szCatalogName, cbCatalogName, szSchemaName, cbSchemaName, szProcName, cbProcName, unicode);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLTablePrivilegesW
		///</summary>
		public int SQLTablePrivilegesW(IntPtr hstmt, IntPtr szCatalogName, Int16 cbCatalogName, IntPtr szSchemaName, Int16 cbSchemaName, IntPtr szTableName, Int16 cbTableName)
		{
			// Matches SQLTablePrivileges with unicode.
			Logger.Info("SQLTablePrivilegesW");
			ODBCStatement tmp = BridgeMemory.GetHandleManagedObject(hstmt) as ODBCStatement;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLTablePrivileges(szCatalogName, cbCatalogName, szSchemaName, cbSchemaName, szTableName, cbTableName, unicode);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLDriversW
		///</summary>
		public int SQLDriversW(IntPtr henv, UInt16 fDirection, IntPtr szDriverDesc, Int16 cbDriverDescMax, IntPtr pcbDriverDesc, IntPtr szDriverAttributes, Int16 cbDrvrAttrMax, IntPtr pcbDrvrAttr)
		{
			// Matches SQLDrivers with unicode; henv must resolve to an ODBCEnvironment.
			Logger.Info("SQLDriversW");
			ODBCEnvironment tmp = BridgeMemory.GetHandleManagedObject(henv) as ODBCEnvironment;
			int ret;
			if (tmp != null)
			{
				try
				{
					ret = tmp.SQLDrivers(fDirection, szDriverDesc, cbDriverDescMax, pcbDriverDesc, szDriverAttributes, cbDrvrAttrMax, pcbDrvrAttr, unicode);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;
		}

		///<summary>
		///SQLDriverConnectW
		///</summary>
		public int SQLDriverConnectW(IntPtr hdbc, IntPtr hwnd, IntPtr szConnStrIn, Int16 cbConnStrIn, IntPtr szConnStrOut, Int16 cbConnStrOutMax, IntPtr pcbConnStrOut, UInt16 fDriverCompletion)
		{
			// Matches SQLDriverConnect with unicode; hwnd and fDriverCompletion pass through
			// unchanged.
			Logger.Info("SQLDriverConnectW");
			ODBCConnection tmp = BridgeMemory.GetHandleManagedObject(hdbc) as ODBCConnection;
			int ret;
			if (null != tmp)
			{
				try
				{
					ret = tmp.SQLDriverConnect(hwnd, szConnStrIn, cbConnStrIn, szConnStrOut, cbConnStrOutMax, pcbConnStrOut, fDriverCompletion, unicode);
				} 
				catch (Exception e) 
				{
					tmp.PostError(SqlError.GetGenericError(e.Message) );
					ret = ODBC_RESULT.SQL_ERROR;
				}
			}
			else
			{
				ret = ODBC_RESULT.SQL_ERROR;
			}
			return ret;

		}

		/// <summary>
		/// Sets only codepage; unicode keeps its field default until an environment allocation
		/// succeeds.
		/// </summary>
		private void Init()
		{
			codepage = 0;
		}
	}
}
