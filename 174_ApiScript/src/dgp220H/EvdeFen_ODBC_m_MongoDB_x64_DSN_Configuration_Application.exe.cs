/*
 * Keeps ODBC data source names in the Windows registry in step with a mode value, and adds a combo
 * box that opens its list on click and refuses typed characters. The static entry points test each
 * flag bit of a TOK value and build a single-mode OdbcRegistry for each bit that is set. That
 * instance then opens the list key, the ODBC.INI key, the per-DSN key or the driver key for its
 * mode under either HKCU or HKLM. Every key opener creates missing keys and throws when the key
 * still cannot be opened. HasWow64Node caches in shared static state whether Wow6432Node paths are
 * used.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using dgp220H;
namespace dgp220H
{
	internal class DropDownComboBox : System.Windows.Forms.ComboBox
	{
		protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs b)
		{
			// MapVirtualKey with map type 2 turns the key code into its unshifted character, or 0
			// when the key yields no character. Only KeyCode is passed, without the modifier bits,
			// so a chord such as Shift+A gives the same character as A.
			int num = DropDownComboBox.MapVirtualKey((uint)b.KeyCode, 2u);
			// Only the low 16 bits are kept, so ToChar gets a value in the char range. A key with
			// no character gives '\0'.
			char c = System.Convert.ToChar(num & 0xFFFF);
			// The flag is true only for characters in none of the listed categories, such as '\0'
			// from arrow, function or Delete keys. Those keys keep working, so the list can still
			// be browsed.
			bool flag = !char.IsLetterOrDigit(c) && !char.IsWhiteSpace(c) && !char.IsSeparator(c) && !char.IsPunctuation(c) && !char.IsSymbol(c);
			if (!flag)
			{
				// Any printable character is dropped before it reaches the text, so the box cannot
				// be edited by typing.
				b.SuppressKeyPress = true;
			}
			base.OnKeyDown(b);
		}
		protected override void OnClick(System.EventArgs b)
		{
			base.OnClick(b);
			// Clicking anywhere, the text area included, opens the list; the arrow cursor replaces
			// the text I-beam.
			base.DroppedDown = true;
			this.Cursor = System.Windows.Forms.Cursors.Arrow;
		}
		[System.Runtime.InteropServices.DllImport("user32.dll", EntryPoint = "MapVirtualKey")]
		private static extern int MapVirtualKey(uint A_0, uint A_1);
	}
	internal class OdbcRegistry
	{
		/// <summary>
		/// Set once in the constructor. It selects the hive and path in every Open*Key call, so it
		/// must be exactly one mode and not a combination.
		/// </summary>
		private TOK mode;
		private static readonly string OdbcIniPath = "SOFTWARE\\ODBC\\ODBC.INI";
		private static readonly string OdbcIniWow64Path = "SOFTWARE\\Wow6432Node\\ODBC\\ODBC.INI";
		private static readonly string OdbcInstIniPath = "SOFTWARE\\ODBC\\ODBCINST.INI";
		private static readonly string OdbcInstIniWow64Path = "SOFTWARE\\Wow6432Node\\ODBC\\ODBCINST.INI";
		/// <summary>
		/// This is the limit IsValidDsnName and AddDataSource check: 32 characters passes and 33
		/// fails.
		/// </summary>
		private static readonly int MaxDsnLength = 32;
		/// <summary>
		/// Stays null until the first HasWow64Node call, and then holds that answer for the process
		/// lifetime.
		/// </summary>
		private static bool? hasWow64Node = null;
		[DllImport("ODBCCP32.DLL")]
		private static extern bool SQLGetConfigMode(ref short a);
		public OdbcRegistry(TOK b)
		{
			this.mode = b;
		}
		public static TOK GetConfigMode()
		{
			short num = 0;
			// The return value is ignored. If the call fails, num stays 0 and the result is the
			// combined both-modes value.
			OdbcRegistry.SQLGetConfigMode(ref num);
			TOK result = default(TOK);
			// With 8-byte pointers the process is 64-bit, and the config mode maps onto the User
			// and Drivers flags. A 32-bit process maps the same modes onto DataSources and
			// DriversWith64On32.
			bool flag = System.IntPtr.Size == 8;
			if (flag)
			{
				short num2 = num;
				switch (num2)
				{
				case 0:
					result = TOK.User | TOK.Drivers;
					return result;
				case 1:
					result = TOK.User;
					return result;
				case 2:
					result = TOK.Drivers;
					return result;
				// Any mode other than 0 to 2 returns default(TOK), which is numeric 0, so no flag
				// bit is set and the callers write nothing.
				default:
					return result;
				}
			}
			short num3 = num;
			switch (num3)
			{
			case 0:
				result = TOK.DataSources | TOK.DriversWith64On32;
				break;
			case 1:
				result = TOK.DataSources;
				break;
			case 2:
				result = TOK.DriversWith64On32;
				break;
			}
			return result;
		}
		public static bool IsValidDsnName(string b)
		{
			// A null name is rejected but an empty name passes, because only the upper bound is
			// checked.
			bool result = b != null && b.Length <= OdbcRegistry.MaxDsnLength;
			return result;
		}
		public static void AddDataSource(TOK b, string d, string g)
		{
			bool flag = !OdbcRegistry.IsValidDsnName(d);
			if (flag)
			{
				throw FF.G("Registry", "The Data Source Name '{0}' is longer than {1} characters.", new object[]
				{
					d,
					OdbcRegistry.MaxDsnLength
				});
			}
			// Bits are tested from 1 to 8 in order. For example, a value with bits 1 and 8 writes
			// the DSN once under HKCU and once under the native HKLM path.
			flag = ((int)b & 1) > 0;
			if (flag)
			{
				new OdbcRegistry(TOK.DataSources).AddEntry(d, g);
			}
			flag = ((int)b & 2) > 0;
			if (flag)
			{
				// Bits 1 and 2 both write to HKCU. When both are set the DataSources pass runs
				// first and creates the subkey, so this second pass only rewrites the list value,
				// and the driver found under the DataSources lookup path is the one kept.
				new OdbcRegistry(TOK.User).AddEntry(d, g);
			}
			flag = ((int)b & 4) > 0;
			if (flag)
			{
				new OdbcRegistry(TOK.DriversWith64On32).AddEntry(d, g);
			}
			flag = ((int)b & 8) > 0;
			if (flag)
			{
				new OdbcRegistry(TOK.Drivers).AddEntry(d, g);
			}
		}
		public static void RemoveDataSource(TOK b, string d)
		{
			// DataSources and User open the same HKCU keys, so the two bits share a single
			// removal.
			bool flag = ((int)b & 1) > 0 || ((int)b & 2) > 0;
			if (flag)
			{
				new OdbcRegistry(TOK.DataSources).RemoveEntry(d);
			}
			flag = ((int)b & 4) > 0;
			if (flag)
			{
				new OdbcRegistry(TOK.DriversWith64On32).RemoveEntry(d);
			}
			flag = ((int)b & 8) > 0;
			if (flag)
			{
				new OdbcRegistry(TOK.Drivers).RemoveEntry(d);
			}
		}
		public static void ClearDataSource(TOK b, string d)
		{
			bool flag = ((int)b & 1) > 0 || ((int)b & 2) > 0;
			if (flag)
			{
				new OdbcRegistry(TOK.DataSources).ClearValues(d);
			}
			flag = ((int)b & 4) > 0;
			if (flag)
			{
				new OdbcRegistry(TOK.DriversWith64On32).ClearValues(d);
			}
			flag = ((int)b & 8) > 0;
			if (flag)
			{
				new OdbcRegistry(TOK.Drivers).ClearValues(d);
			}
		}
		public static void SetDataSourceValue(TOK b, string d, string g, string k)
		{
			bool flag = ((int)b & 1) > 0 || ((int)b & 2) > 0;
			if (flag)
			{
				new OdbcRegistry(TOK.DataSources).SetValue(d, g, k);
			}
			flag = ((int)b & 4) > 0;
			if (flag)
			{
				new OdbcRegistry(TOK.DriversWith64On32).SetValue(d, g, k);
			}
			flag = ((int)b & 8) > 0;
			if (flag)
			{
				new OdbcRegistry(TOK.Drivers).SetValue(d, g, k);
			}
		}
		public void AddEntry(string b, string d)
		{
			// The list value maps the DSN name to the driver name given in d.
			using (Microsoft.Win32.RegistryKey registryKey = OdbcRegistry.OpenDataSourcesListKey(this.mode, true))
			{
				registryKey.SetValue(b, d);
			}
			using (Microsoft.Win32.RegistryKey registryKey2 = OdbcRegistry.OpenOdbcIniKey(this.mode, true))
			{
				string[] subKeyNames = registryKey2.GetSubKeyNames();
				// An existing DSN subkey is left as it is, which keeps settings already stored
				// there.
				bool flag = System.Array.IndexOf<string>(subKeyNames, b) == -1;
				if (flag)
				{
					// The driver's own "Driver" value, read from ODBCINST.INI, is what goes into
					// the new subkey.
					string text = this.GetDriverValue(d, "Driver");
					// If that value cannot be found, no subkey is made, though the name is already
					// in the list.
					bool flag2 = text != null;
					if (flag2)
					{
						using (Microsoft.Win32.RegistryKey registryKey3 = registryKey2.CreateSubKey(b, Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree))
						{
							registryKey3.SetValue("Driver", text);
						}
					}
				}
			}
		}
		public void RemoveListedName(string b)
		{
			using (Microsoft.Win32.RegistryKey registryKey = OdbcRegistry.OpenDataSourcesListKey(this.mode, true))
			{
				// Passing false means a name that is not in the list is ignored instead of
				// throwing.
				registryKey.DeleteValue(b, false);
			}
		}
		public void RemoveEntry(string b)
		{
			// The list value goes first and the DSN subkey second, so a failure on the subkey
			// still leaves the name unlisted.
			this.RemoveListedName(b);
			using (Microsoft.Win32.RegistryKey registryKey = OdbcRegistry.OpenOdbcIniKey(this.mode, true))
			{
				registryKey.DeleteSubKey(b, false);
			}
		}
		public string[] GetValueNames(string b)
		{
			string[] valueNames;
			// The key is opened with create on, so a DSN with no subkey yields an empty array
			// rather than null.
			using (Microsoft.Win32.RegistryKey registryKey = OdbcRegistry.OpenDataSourceKey(this.mode, b, false))
			{
				valueNames = registryKey.GetValueNames();
			}
			return valueNames;
		}
		public string GetDriverValue(string b, string d)
		{
			string result;
			try
			{
				using (Microsoft.Win32.RegistryKey registryKey = OdbcRegistry.OpenDriverKey(this.mode, b, false))
				{
					// Returns null when the value is absent or is not a string. The catch turns
					// any failure to open the key into null as well.
					result = (registryKey.GetValue(d, null) as string);
				}
			}
			catch
			{
				result = null;
			}
			return result;
		}
		public void ClearValues(string b)
		{
			// Names are read through a separate read-only handle before the writable one is
			// opened.
			string[] array = this.GetValueNames(b);
			using (Microsoft.Win32.RegistryKey registryKey = OdbcRegistry.OpenDataSourceKey(this.mode, b, true))
			{
				string[] array2 = array;
				for (int i = 0; i < array2.Length; i++)
				{
					string text = array2[i];
					// Driver is kept, compared without regard to case, so the subkey still names
					// its driver after clearing.
					bool flag = text.Equals("DRIVER", System.StringComparison.InvariantCultureIgnoreCase);
					if (!flag)
					{
						registryKey.DeleteValue(text, false);
					}
				}
			}
		}
		public void SetValue(string b, string d, string g)
		{
			using (Microsoft.Win32.RegistryKey registryKey = OdbcRegistry.OpenDataSourceKey(this.mode, b, true))
			{
				// A null value deletes the setting and an absent one is ignored. Any other value,
				// including an empty string, is stored as a string value.
				bool flag = g == null;
				if (flag)
				{
					registryKey.DeleteValue(d, false);
				}
				else
				{
					registryKey.SetValue(d, g, Microsoft.Win32.RegistryValueKind.String);
				}
			}
		}
		private static Microsoft.Win32.RegistryKey OpenKey(Microsoft.Win32.RegistryKey b, string d, bool g, bool k)
		{
			Microsoft.Win32.RegistryKey registryKey = b.OpenSubKey(d, g);
			// If the key is missing and k is true, it is created and then opened again with the
			// requested writability. Every caller passes true.
			bool flag = registryKey == null && k;
			if (flag)
			{
				b.CreateSubKey(d);
				registryKey = b.OpenSubKey(d, g);
			}
			return registryKey;
		}
		private static Microsoft.Win32.RegistryKey OpenDataSourcesListKey(TOK b, bool d)
		{
			Microsoft.Win32.RegistryKey registryKey = null;
			TOK tOK = b;
			// A mode value outside the four listed cases leaves the key null and reaches the throw
			// below.
			switch (tOK)
			{
			case TOK.DataSources:
			case TOK.User:
				registryKey = OdbcRegistry.OpenKey(Microsoft.Win32.Registry.CurrentUser, OdbcRegistry.OdbcIniPath + "\\ODBC Data Sources", d, true);
				break;
			case TOK.DriversWith64On32:
				// The 32-bit-on-64 mode uses Wow6432Node only when HasWow64Node found it.
				// Otherwise it falls back to the native HKLM path.
				if (OdbcRegistry.HasWow64Node())
				{
					registryKey = OdbcRegistry.OpenKey(Microsoft.Win32.Registry.LocalMachine, OdbcRegistry.OdbcIniWow64Path + "\\ODBC Data Sources", d, true);
				}
				else
				{
					registryKey = OdbcRegistry.OpenKey(Microsoft.Win32.Registry.LocalMachine, OdbcRegistry.OdbcIniPath + "\\ODBC Data Sources", d, true);
				}
				break;
			case TOK.Drivers:
				registryKey = OdbcRegistry.OpenKey(Microsoft.Win32.Registry.LocalMachine, OdbcRegistry.OdbcIniPath + "\\ODBC Data Sources", d, true);
				break;
			}
			bool flag = registryKey == null;
			if (flag)
			{
				throw FF.G("Registry", "Error reading registry: {0}", new object[]
				{
					"ODBC.INI\\ODBC Data Sources"
				});
			}
			return registryKey;
		}
		private static Microsoft.Win32.RegistryKey OpenOdbcIniKey(TOK b, bool d)
		{
			Microsoft.Win32.RegistryKey registryKey = null;
			TOK tOK = b;
			switch (tOK)
			{
			case TOK.DataSources:
			case TOK.User:
				registryKey = OdbcRegistry.OpenKey(Microsoft.Win32.Registry.CurrentUser, OdbcRegistry.OdbcIniPath, d, true);
				break;
			case TOK.DriversWith64On32:
				if (OdbcRegistry.HasWow64Node())
				{
					registryKey = OdbcRegistry.OpenKey(Microsoft.Win32.Registry.LocalMachine, OdbcRegistry.OdbcIniWow64Path, d, true);
				}
				else
				{
					registryKey = OdbcRegistry.OpenKey(Microsoft.Win32.Registry.LocalMachine, OdbcRegistry.OdbcIniPath, d, true);
				}
				break;
			case TOK.Drivers:
				registryKey = OdbcRegistry.OpenKey(Microsoft.Win32.Registry.LocalMachine, OdbcRegistry.OdbcIniPath, d, true);
				break;
			}
			bool flag = registryKey == null;
			if (flag)
			{
				throw FF.G("Registry", "Error reading registry: {0}", new object[]
				{
					"ODBC.INI"
				});
			}
			return registryKey;
		}
		private static Microsoft.Win32.RegistryKey OpenDataSourceKey(TOK b, string d, bool g)
		{
			Microsoft.Win32.RegistryKey registryKey = null;
			TOK tOK = b;
			switch (tOK)
			{
			case TOK.DataSources:
			case TOK.User:
				// The DSN name is appended as a path segment, so d must not contain a backslash or
				// it reaches a deeper key.
				registryKey = OdbcRegistry.OpenKey(Microsoft.Win32.Registry.CurrentUser, OdbcRegistry.OdbcIniPath + "\\" + d, g, true);
				break;
			case TOK.DriversWith64On32:
				if (OdbcRegistry.HasWow64Node())
				{
					registryKey = OdbcRegistry.OpenKey(Microsoft.Win32.Registry.LocalMachine, OdbcRegistry.OdbcIniWow64Path + "\\" + d, g, true);
				}
				else
				{
					registryKey = OdbcRegistry.OpenKey(Microsoft.Win32.Registry.LocalMachine, OdbcRegistry.OdbcIniPath + "\\" + d, g, true);
				}
				break;
			case TOK.Drivers:
				registryKey = OdbcRegistry.OpenKey(Microsoft.Win32.Registry.LocalMachine, OdbcRegistry.OdbcIniPath + "\\" + d, g, true);
				break;
			}
			bool flag = registryKey == null;
			if (flag)
			{
				throw FF.G("Registry", "Error reading registry: {0}", new object[]
				{
					d + "(" + b.ToString() + ")"
				});
			}
			return registryKey;
		}
		private static Microsoft.Win32.RegistryKey OpenDriverKey(TOK b, string d, bool g)
		{
			Microsoft.Win32.RegistryKey registryKey = null;
			TOK tOK = b;
			switch (tOK)
			{
			// Driver lookups pair modes differently from the DSN keys: DataSources goes with the
			// Wow6432Node ODBCINST path, and User goes with the native HKLM path.
			case TOK.DataSources:
			case TOK.DriversWith64On32:
				if (OdbcRegistry.HasWow64Node())
				{
					registryKey = OdbcRegistry.OpenKey(Microsoft.Win32.Registry.LocalMachine, OdbcRegistry.OdbcInstIniWow64Path + "\\" + d, g, true);
				}
				else
				{
					registryKey = OdbcRegistry.OpenKey(Microsoft.Win32.Registry.LocalMachine, OdbcRegistry.OdbcInstIniPath + "\\" + d, g, true);
				}
				break;
			case TOK.User:
			case TOK.Drivers:
				registryKey = OdbcRegistry.OpenKey(Microsoft.Win32.Registry.LocalMachine, OdbcRegistry.OdbcInstIniPath + "\\" + d, g, true);
				break;
			}
			bool flag = registryKey == null;
			if (flag)
			{
				throw FF.G("Registry", "Error reading registry: {0}", new object[]
				{
					d + "(" + b.ToString() + ")"
				});
			}
			return registryKey;
		}
		public static bool HasWow64Node()
		{
			bool value;
			bool flag = !OdbcRegistry.hasWow64Node.HasValue;
			if (flag)
			{
				// Only the ODBCINST.INI node is probed, yet the cached answer also picks the
				// ODBC.INI paths.
				OdbcRegistry.hasWow64Node = new bool?(Microsoft.Win32.Registry.LocalMachine.OpenSubKey(OdbcRegistry.OdbcInstIniWow64Path) != null);
			}
			value = OdbcRegistry.hasWow64Node.Value;
			return value;
		}
	}
}
