/*
 * Forwards every AVE operation to the ODBC installer library, bound by the file name
 * libodbcinst.2.dylib so the platform's library search decides which copy loads. Each public
 * override hands its arguments unchanged to the matching private extern and returns the native
 * result as is, adding no checks or error handling. Strings cross as IntPtr, so callers must write
 * them to native memory in the encoding the library expects and free that memory themselves.
 */
namespace renreVex {
	using System;
	using System.Runtime.InteropServices;

	internal class AVC : AVE {
		/// <summary>
		/// The int result is the count of characters the library placed in buffer, which bufferSize
		/// bounds.
		/// </summary>
		[DllImport( "libodbcinst.2.dylib", EntryPoint = "SQLGetPrivateProfileString" )]
		private static extern int GetPrivateProfileString( IntPtr section, IntPtr entry, IntPtr defaultValue, IntPtr buffer, int bufferSize, IntPtr fileName );

		/// <summary>
		/// Native BOOL results use the default bool marshalling, a four-byte value where any
		/// nonzero value reads as true.
		/// </summary>
		[DllImport( "libodbcinst.2.dylib", EntryPoint = "SQLWritePrivateProfileString" )]
		private static extern bool WritePrivateProfileString( IntPtr section, IntPtr entry, IntPtr value, IntPtr fileName );

		[DllImport( "libodbcinst.2.dylib", EntryPoint = "SQLReadFileDSN" )]
		private static extern bool ReadFileDsn( IntPtr fileName, IntPtr appName, IntPtr keyName, IntPtr buffer, int bufferSize, IntPtr length );

		/// <summary>
		/// The mode stays in force for later installer calls in the process until it is set again.
		/// </summary>
		[DllImport( "libodbcinst.2.dylib", EntryPoint = "SQLSetConfigMode" )]
		private static extern bool SetConfigMode( short mode );

		[DllImport( "libodbcinst.2.dylib", EntryPoint = "SQLGetConfigMode" )]
		private static extern bool GetConfigMode( ref short mode );

		[DllImport( "libodbcinst.2.dylib", EntryPoint = "SQLWriteDSNToIni" )]
		private static extern bool WriteDsnToIni( IntPtr dsn, IntPtr driver );

		[DllImport( "libodbcinst.2.dylib", EntryPoint = "SQLWriteFileDSN" )]
		private static extern bool WriteFileDsn( IntPtr fileName, IntPtr appName, IntPtr keyName, IntPtr value );

		[DllImport( "libodbcinst.2.dylib", EntryPoint = "SQLValidDSN" )]
		private static extern bool ValidDsn( IntPtr dsn );

		[DllImport( "libodbcinst.2.dylib", EntryPoint = "SQLRemoveDSNFromIni" )]
		private static extern bool RemoveDsnFromIni( IntPtr dsn );

		/// <summary>
		/// errorIndex picks an entry from the errors queued by the last failing installer call;
		/// messageLength receives the full text length even when message is too small to hold it.
		/// </summary>
		[DllImport( "libodbcinst.2.dylib", EntryPoint = "SQLInstallerError" )]
		private static extern int InstallerError( int errorIndex, ref int errorCode, IntPtr message, int messageSize, ref int messageLength );

		public override int p( IntPtr section, IntPtr entry, IntPtr defaultValue, IntPtr buffer, int bufferSize, IntPtr fileName ) {
			Int32 result = GetPrivateProfileString( section, entry, defaultValue, buffer, bufferSize, fileName );
			return result;
		}

		public override bool MA( IntPtr section, IntPtr entry, IntPtr value, IntPtr fileName ) {
			bool result = WritePrivateProfileString( section, entry, value, fileName );
			return result;
		}

		public override bool A( IntPtr fileName, IntPtr appName, IntPtr keyName, IntPtr buffer, int bufferSize, IntPtr length ) {
			bool result = ReadFileDsn( fileName, appName, keyName, buffer, bufferSize, length );
			return result;
		}

		public override bool zV( Int16 mode ) {
			bool result = SetConfigMode( mode );
			return result;
		}

		public override bool zo( ref Int16 mode ) {
			bool result = GetConfigMode( ref mode );
			return result;
		}

		public override bool Hx( System.IntPtr dsn, System.IntPtr driver ) {
			bool result = WriteDsnToIni( dsn, driver );
			return result;
		}

		public override bool MV( IntPtr fileName, IntPtr appName, IntPtr keyName, IntPtr value ) {
			bool result = WriteFileDsn( fileName, appName, keyName, value );
			return result;
		}

		public override bool zn( IntPtr dsn ) {
			bool result = ValidDsn( dsn );
			return result;
		}

		public override bool zq( IntPtr dsn ) {
			bool result = RemoveDsnFromIni( dsn );
			return result;
		}

		/// <summary>
		/// The return value is the native status code, passed on without being mapped to an
		/// exception.
		/// </summary>
		public override int Mt( System.Int32 errorIndex, ref System.Int32 errorCode, System.IntPtr message, System.Int32 messageSize, ref System.Int32 messageLength ) {
			Int32 result = InstallerError( errorIndex, ref errorCode, message, messageSize, ref messageLength );
			return result;
		}
	}
}
