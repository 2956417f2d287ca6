/*
 * Exposes the AVE installer operations through the ODBC installer library named only libodbcinst,
 * leaving the runtime's probing to add the platform prefix or suffix and find the file. The
 * overrides are thin pass-throughs: each calls its private extern with the same arguments and
 * returns the native value unchanged. All text arguments and buffers are IntPtr values, so the
 * callers must marshal strings in and read results out.
 */
namespace renreVex {
	using System;
	using System.Runtime.InteropServices;

	internal class AVt : AVE {
		/// <summary>
		/// buffer receives the text, truncated to bufferSize, and the int result gives the number
		/// of characters written.
		/// </summary>
		[DllImport( "libodbcinst", EntryPoint = "SQLGetPrivateProfileString" )]
		private static extern int GetPrivateProfileString( IntPtr section, IntPtr entry, IntPtr defaultValue, IntPtr buffer, int bufferSize, IntPtr fileName );

		[DllImport( "libodbcinst", EntryPoint = "SQLWritePrivateProfileString" )]
		private static extern bool WritePrivateProfileString( IntPtr section, IntPtr entry, IntPtr value, IntPtr fileName );

		/// <summary>
		/// appName and keyName select the section and the key inside the file DSN that fileName
		/// names.
		/// </summary>
		[DllImport( "libodbcinst", EntryPoint = "SQLReadFileDSN" )]
		private static extern bool ReadFileDsn( IntPtr fileName, IntPtr appName, IntPtr keyName, IntPtr buffer, int bufferSize, IntPtr length );

		/// <summary>
		/// The short mode is sent as a two-byte value, matching the width of the native parameter.
		/// </summary>
		[DllImport( "libodbcinst", EntryPoint = "SQLSetConfigMode" )]
		private static extern bool SetConfigMode( short mode );

		[DllImport( "libodbcinst", EntryPoint = "SQLGetConfigMode" )]
		private static extern bool GetConfigMode( ref short mode );

		[DllImport( "libodbcinst", EntryPoint = "SQLWriteDSNToIni" )]
		private static extern bool WriteDsnToIni( IntPtr dsn, IntPtr driver );

		/// <summary>
		/// A zero value pointer asks the library to delete the key rather than write one.
		/// </summary>
		[DllImport( "libodbcinst", EntryPoint = "SQLWriteFileDSN" )]
		private static extern bool WriteFileDsn( IntPtr fileName, IntPtr appName, IntPtr keyName, IntPtr value );

		[DllImport( "libodbcinst", EntryPoint = "SQLValidDSN" )]
		private static extern bool ValidDsn( IntPtr dsn );

		[DllImport( "libodbcinst", EntryPoint = "SQLRemoveDSNFromIni" )]
		private static extern bool RemoveDsnFromIni( IntPtr dsn );

		[DllImport( "libodbcinst", EntryPoint = "SQLInstallerError" )]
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
		/// The int result is the native status; errorCode and messageLength come back through ref,
		/// while message must point to a buffer of messageSize characters.
		/// </summary>
		public override int Mt( System.Int32 errorIndex, ref System.Int32 errorCode, System.IntPtr message, System.Int32 messageSize, ref System.Int32 messageLength ) {
			Int32 result = InstallerError( errorIndex, ref errorCode, message, messageSize, ref messageLength );
			return result;
		}
	}
}
