/*
 * Reads and writes INI-style settings through a DriverInterop chosen at construction. Strings go
 * over as Unicode copies in unmanaged memory. Each method copies its strings with
 * StringToHGlobalUni, makes one main interop call and frees every buffer in a finally block.
 * ReadSettingAuto grows the buffer it gives ReadSettingRaw until the result fits. WriteSetting may
 * switch the interop's config mode for the write and always restores the saved mode afterwards.
 */
namespace DataProviderSettings
{
	using System;
	using System.Runtime.InteropServices;

	internal sealed class OdbcIniStore
	{
		#region Private Fields

		/// <summary>
		/// Always ConnectionAttribute.Default, so CreateInterop yields a DefaultDriverInterop.
		/// </summary>
		private ConnectionAttribute protocol;

		private DriverInterop interop;

		#endregion

		#region Public Constructors

		public OdbcIniStore()
		{
			protocol = ConnectionAttribute.Default;
			interop = OdbcIniStore.CreateInterop(protocol);
		}
		#endregion

		#region Public Methods

		public void SetProtocol(ConnectionAttribute value)
		{
		}

		public bool WriteSetting(string section, string key, string value, string fileName)
		{
			IntPtr sectionPtr = IntPtr.Zero;
			IntPtr keyPtr = IntPtr.Zero;
			IntPtr valuePtr = IntPtr.Zero;
			IntPtr fileNamePtr = IntPtr.Zero;
			short configMode = 0;

			// Saved before any change so the finally block can put it back.
			interop.FD(ref configMode);

			try
			{
				// Only for the data-source file in mode 0: the write goes to mode 1 if the section
				// already has entries there, otherwise to mode 2. Other files and modes are
				// written as they stand.
				if (fileName.Equals(OdbcIniStore.IniFileName, StringComparison.InvariantCultureIgnoreCase))
				{
					if (configMode == 0)
					{
						this.interop.Fw(1);

						// A null key reads the section's entry names; a length of 0 or less means
						// the section is empty in this mode.
						if (ReadSettingRaw(section, null, "", out _, OdbcIniStore.IniFileName, 1024) <= 0)
						{
							this.interop.Fw(2);
						}
						else
						{
							this.interop.Fw(1);
						}
					}
				}

				sectionPtr = OdbcIniStore.ToHGlobal(section);
				keyPtr = OdbcIniStore.ToHGlobal(key);
				valuePtr = OdbcIniStore.ToHGlobal(value);
				fileNamePtr = OdbcIniStore.ToHGlobal(fileName);

				return this.interop.CB(sectionPtr, keyPtr, valuePtr, fileNamePtr);
			}
			finally
			{
				OdbcIniStore.FreeBuffer(sectionPtr);
				OdbcIniStore.FreeBuffer(keyPtr);
				OdbcIniStore.FreeBuffer(valuePtr);
				OdbcIniStore.FreeBuffer(fileNamePtr);
				this.interop.Fw(configMode);
			}
		}

		public bool ReadSetting(string section, string key, string defaultValue, out string value)
		{
			IntPtr sectionPtr = IntPtr.Zero;
			IntPtr keyPtr = IntPtr.Zero;
			IntPtr defaultPtr = IntPtr.Zero;
			// The native buffer is 2048 bytes; the interop is given 512, and the text is read back
			// up to its first NUL.
			IntPtr buffer = Marshal.AllocHGlobal(2048);

			value = string.Empty;

			try
			{
				sectionPtr = OdbcIniStore.ToHGlobal(section);
				keyPtr = OdbcIniStore.ToHGlobal(key);
				defaultPtr = OdbcIniStore.ToHGlobal(defaultValue);

				bool found = this.interop.B(sectionPtr, keyPtr, defaultPtr, buffer, 512, IntPtr.Zero);
				if (found)
				{
					// A length of -1 reads up to the first NUL. When the lookup reports not found,
					// value stays empty.
					value = OdbcIniStore.PtrToString(buffer, -1);
				}

				return found;
			}
			finally
			{
				OdbcIniStore.FreeBuffer(sectionPtr);
				OdbcIniStore.FreeBuffer(keyPtr);
				OdbcIniStore.FreeBuffer(defaultPtr);
				OdbcIniStore.FreeBuffer(buffer);
			}
		}

		public bool RemoveEntry(string section, string key, string value, string fileName)
		{
			IntPtr sectionPtr = OdbcIniStore.ToHGlobal(section);
			IntPtr keyPtr = OdbcIniStore.ToHGlobal(key);
			IntPtr valuePtr = OdbcIniStore.ToHGlobal(value);
			IntPtr fileNamePtr = OdbcIniStore.ToHGlobal(fileName);

			try
			{
				return this.interop.Ct(sectionPtr, keyPtr, valuePtr, fileNamePtr);
			}
			finally
			{
				OdbcIniStore.FreeBuffer(sectionPtr);
				OdbcIniStore.FreeBuffer(keyPtr);
				OdbcIniStore.FreeBuffer(valuePtr);
				OdbcIniStore.FreeBuffer(fileNamePtr);
			}
		}

		public int ReadSettingAuto(string section, string key, string defaultValue, out string value, string fileName)
		{
			// Doubles until more than two characters of room remain: a 2048 request that returns
			// 2046 retries with 4096, one that returns 1500 stops at once. value and the returned
			// length come from the last attempt.
			int bufferSize = 2048;
			int length = 0;
			while (true)
			{
				length = ReadSettingRaw(section, key, defaultValue, out value, fileName, bufferSize);
				if (bufferSize - length > 2)
				{
					break;
				}

				bufferSize += bufferSize;
			}

			return length;
		}

		public int ReadSettingRaw(string section, string key, string defaultValue, out string value, string fileName, int bufferSize)
		{
			value = string.Empty;
			IntPtr sectionPtr = OdbcIniStore.ToHGlobal(section);
			IntPtr keyPtr = OdbcIniStore.ToHGlobal(key);
			IntPtr defaultPtr = OdbcIniStore.ToHGlobal(defaultValue);

			int length;

			// Six bytes for each requested character; the zeroed space past the requested size
			// gives the scan below a NUL to stop at.
			int byteCount = bufferSize * 6;

			IntPtr buffer = AllocZeroed(byteCount);

			IntPtr fileNamePtr = OdbcIniStore.ToHGlobal(fileName);

			try
			{
				length = this.interop.l(sectionPtr, keyPtr, defaultPtr, buffer, bufferSize, fileNamePtr);
				// When the interop reports 0 for a key, the length is recounted from the buffer. A
				// leading NUL followed by text is counted and skipped, then characters up to the
				// next NUL are counted. L"\0ab\0" gives 3 and value "\0ab".
				if (length == 0 && key != null)
				{
					unsafe
					{
						char* current = (char*)buffer;
						if (*current == '\0')
						{
							if (bufferSize > 1 && *(((ushort*)current) + 1) != '\0')
							{
								length++;

								current++;
							}
						}
						while (length <= bufferSize && (*current) != '\0')
						{
							length++;

							current++;
						}
					}
				}

				// An explicit length keeps embedded NULs, which the callers rely on to split key
				// lists.
				value = Marshal.PtrToStringUni(buffer, length);

				return length;
			}
			finally
			{
				OdbcIniStore.FreeBuffer(sectionPtr);
				OdbcIniStore.FreeBuffer(keyPtr);
				OdbcIniStore.FreeBuffer(defaultPtr);
				OdbcIniStore.FreeBuffer(buffer);
				OdbcIniStore.FreeBuffer(fileNamePtr);
			}
		}

		public bool SetConfigMode(short mode)
		{
			return this.interop.Fw(mode);
		}

		public short GetConfigMode()
		{
			short mode = -1;
			if (this.interop.FD(ref mode))
			{
				return mode;
			}

			// 1 is returned when the interop cannot report the mode.
			return 1;
		}
		#endregion

		#region Private Members

		private static DriverInterop CreateInterop(ConnectionAttribute value)
		{
			switch (value)
			{
				case ConnectionAttribute.Default:
					return new DefaultDriverInterop();
				default:
					// Any other protocol yields null; the constructor only ever passes Default.
					return null;
			}
		}

		private static unsafe IntPtr AllocZeroed(int size)
		{
			// Zeroed so unused space reads as NUL characters when ReadSettingRaw scans it.
			IntPtr buffer = Marshal.AllocHGlobal(size);

			byte* current = (byte*)buffer;
			byte* end = current + size;

			while (current < end)
			{
				*current = 0;

				current++;
			}

			return buffer;
		}

		private static void FreeBuffer(IntPtr pointer)
		{
			if (pointer != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(pointer);
			}
		}

		private static IntPtr ToHGlobal(string text)
		{
			// Null maps to IntPtr.Zero, which FreeBuffer skips, so optional keys and defaults
			// allocate nothing.
			return text == null ? IntPtr.Zero : Marshal.StringToHGlobalUni(text);
		}

		private static string PtrToString(IntPtr pointer, int length)
		{
			if (length < 0)
			{
				return pointer == IntPtr.Zero ? null : Marshal.PtrToStringUni(pointer);
			}

			return pointer == IntPtr.Zero ? null : Marshal.PtrToStringUni(pointer, length);
		}

		#endregion

		#region Public Fields

		public static readonly string DataSourcesSection = "ODBC Data Sources";

		public static readonly string IniFileName = "ODBC.INI";

		public static readonly string DriversSection = "ODBC Drivers";

		public static readonly string DriverIniFileName = "ODBCINST.INI";

		public static readonly string DataSourcesRegistryPath = @"Software\ODBC\ODBC.INI\";

		#endregion
	}
}
