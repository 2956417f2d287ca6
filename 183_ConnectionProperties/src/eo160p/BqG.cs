/*
 * Binds P/Invoke entry points of the ODBC installer library ODBCCP32.DLL for profile strings, file
 * DSNs, config mode, and DSN validation, writing and removal, plus installer errors. Strings go to
 * the wide (W) forms as IntPtr, so callers must place UTF-16 text in unmanaged memory and free it
 * afterwards; bool results marshal as 4-byte Win32 BOOL values.
 */
using System;
using System.Runtime.Remoting.Messaging;
using System.Runtime.InteropServices;
namespace eo160p{internal static class BqG{[DllImport("ODBCCP32.DLL",EntryPoint="SQLGetPrivateProfileStringW")]
public static extern int M(IntPtr lpszSection,IntPtr lpszEntry,IntPtr lpszDefault,IntPtr RetBuffer,int nBuffer,IntPtr lpszFilename);[DllImport("ODBCCP32.DLL",EntryPoint="SQLWritePrivateProfileStringW")]public static extern bool D(IntPtr lpszSection,IntPtr lpszEntry,IntPtr lpszValue,IntPtr lpszFilename);[DllImport("ODBCCP32.DLL",EntryPoint="SQLReadFileDSNW")]public static extern bool x(IntPtr lpszFileName,IntPtr lpszAppName,IntPtr lpszKeyName,IntPtr lpszString,int cbString,IntPtr pcbString);[DllImport("ODBCCP32.DLL",EntryPoint="SQLSetConfigMode")]public static extern bool I(short uMode);[DllImport("ODBCCP32.DLL",EntryPoint="SQLGetConfigMode")]public static extern bool g(ref short pusMode);[DllImport("ODBCCP32.DLL",EntryPoint="SQLWriteDSNToIniW")]public static extern bool e(IntPtr lpszDSN,IntPtr lpszDriver);[DllImport("ODBCCP32.DLL",EntryPoint="SQLWriteFileDSNW")]public static extern bool o(IntPtr lpszFileName,IntPtr lpszAppName,IntPtr lpszKeyName,IntPtr lpszString);
[DllImport("ODBCCP32.DLL",EntryPoint="SQLValidDSNW")]public static extern bool P(IntPtr lpszDSN);[DllImport("ODBCCP32.DLL",EntryPoint="SQLRemoveDSNFromIniW")]
public static extern bool H(IntPtr lpszDSN);[DllImport("ODBCCP32.DLL",EntryPoint="SQLInstallerErrorW")]
public static extern int N(int iError,ref int pfErrorCode,IntPtr lpszErrorMsg,int cbErrorMsgMax,ref int pcbErrorMsg);}}
