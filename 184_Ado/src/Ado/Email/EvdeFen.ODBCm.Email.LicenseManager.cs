/*
 * Checks and reports the license for the Email driver. The static constructor builds
 * licensedApplications from the paired entries table, reads the node id and the installed license
 * through GetCachedLicense, and creates the shared UsageReporter. Installed licenses are read from
 * HKLM or from a .lic file laid out like a registry export. ReadLicenseEntry parses one entry,
 * ReadVersionedLicense retries under a product subkey, and BuildLicenseMessage, which the
 * GetLicense* wrappers all reach, throws on failure and shapes the returned text. Keys passed in
 * directly are judged by ComputeHashCode, where 0 means valid, while IsLicensedFor matches
 * application names instead.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32;

namespace Ado.Email
{
	internal sealed class LicenseManager : o
	{
		/// <summary>
		/// Copies the 16 placeholder bytes into the start of key, which must hold at least 16
		/// bytes. When decode is nonzero, the buffer then goes through N.
		/// </summary>
		private static void FillPrimaryKey(byte[] key, int decode)
		{
			byte[] placeholder = Encoding.ASCII.GetBytes("PRIMARY_KEY_0016");
			Array.Copy(placeholder, key, placeholder.Length);
			if (decode != 0)
			{
				N(key, 68, 65);
			}
		}

		/// <summary>
		/// Callers pass a 16-byte buffer, which the copy fills exactly.
		/// </summary>
		private static void GetPrimaryKey(byte[] key)
		{
			FillPrimaryKey(key, 1);
		}

		/// <summary>
		/// Follows the same pattern as FillPrimaryKey with the secondary placeholder; a 17-byte
		/// buffer keeps its last byte 0.
		/// </summary>
		private static void FillSecondaryKey(byte[] key, int decode)
		{
			byte[] placeholder = Encoding.ASCII.GetBytes("SECONDARY_KEY_16");
			Array.Copy(placeholder, key, placeholder.Length);
			if (decode != 0)
			{
				N(key, 68, 65);
			}
		}

		private static void GetSecondaryKey(byte[] key)
		{
			FillSecondaryKey(key, 1);
		}

		/// <summary>
		/// Runs once, on first use of LicenseManager. It fills licensedApplications before any call
		/// to IsLicensedFor and already reads the installed license through GetCachedLicense.
		/// Failures there show up only as the fallback strings below.
		/// </summary>
		static LicenseManager()
		{
			cachedLicense = "";
			licenseSummary = "";
			entryKey = Encoding.ASCII.GetBytes("<entry-key>");
			// Each even position holds a lookup hash, and the odd position after it holds the
			// encrypted pattern list for that hash. The loop reads them in pairs, so the length
			// must stay even.
			entries = new string[]
			{
				"JLkhg24yurY0jaArYx5qBhDXJTTDzRrs7In1B9sBC0HvoJirfr9OMuPvO/ZWmqI7F76uAQxUv01MPsPkIlqvYw==",
				"eJqh+nLVmkPNnDMoJROoBUVMOOumJ6Yy2wO6yObcKLAntyIwqivlgR2nE52aSLod",
				"xvo70m2VqooKYTon/4UCCwKNpAIqSiszC2/TE6cCKX9WKixZWbQN5nahw1Jiluzuxj1KslAX5TU8kjpEi4oHrg==",
				"CcuZMJ1RtrDm83uHJuqmE2+HoW+sJfaa5M7XdJ8IER0="
			};
			licensedApplications = new Hashtable();
			int num = 0;
			while (num < entries.Length)
			{
				// Hashtable.Add throws on a repeated hash, and that exception would fail the type
				// initializer.
				licensedApplications.Add(entries[num], DecryptEntry(entries[num + 1]));
				num += 2;
			}
			string text;
			try
			{
				text = o.w();
			}
			catch (Exception)
			{
				text = "UnknownNodeId";
			}
			// These one-element arrays act as output slots for GetCachedLicense: the activated
			// flag, the trial flag and the status code, starting at false, false and -1.
			bool[] array = new bool[]
			{
				false
			};
			bool[] array2 = new bool[]
			{
				false
			};
			int[] array3 = new int[]
			{
				-1
			};
			string text2;
			try
			{
				// Throws when no valid license is installed; the serial number then becomes the
				// placeholder text below.
				text2 = GetCachedLicense(array, array2, array3);
			}
			catch (Exception)
			{
				text2 = "UnknownSerialNumber";
			}
			usageReporter = new UsageReporter(text, text2, array[0], array3[0], "REDKA", "9175");
			if (IsReportingDisabled(text2))
			{
				usageReporter.SetEnabled(false);
			}
		}

		/// <summary>
		/// Returns the single reporter built by the static constructor; every caller shares it.
		/// </summary>
		internal static UsageReporter GetActiveLicense()
		{
			return usageReporter;
		}

		/// <summary>
		/// Fills the f.y struct, with P set to its marshalled size and gr set to f.P, and returns
		/// what f.p reports for it under the fixed condition mask. BuildLicenseMessage calls this
		/// only for S1MAC keys and throws a license error when it returns false.
		/// </summary>
		private static bool CheckWorkstationOs(out string message)
		{
			f.y structure = default(f.y);
			structure.P = Marshal.SizeOf(typeof(f.y));
			structure.gr = f.P;
			ulong conditionMask = 9223372036856872960UL;
			bool flag = f.p(ref structure, f.l, conditionMask);
			bool result;
			if (!flag)
			{
				uint mLastErr = f.g();
				if (mLastErr != f.Y)
				{
					message = "Failed to get system version information. [code: {0} nodeid: {1}]";
				}
				message = "";
				result = flag;
			}
			else
			{
				message = "";
				result = flag;
			}
			return result;
		}

		/// <summary>
		/// Reads the REDKA key from the license file when FindLicenseFile finds one, and otherwise
		/// from the registry. A file without a matching line gives null, and the registry is not
		/// tried in that case. The result then has its last six non-dash characters hidden.
		/// </summary>
		internal static string GetMaskedLicenseKey()
		{
			string text = null;
			string text2 = FindLicenseFile();
			if (text2 != null)
			{
				StreamReader streamReader = File.OpenText(text2);
				try
				{
					char[] trimChars = new char[]
					{
						'"'
					};
					string text3;
					while ((text3 = streamReader.ReadLine()) != null)
					{
						// Quotes are trimmed before the prefix test, so both REDKA=... and
						// "REDKA"="..." lines match; the first matching line with an equals sign
						// wins.
						if (text3.Trim(trimChars).StartsWith("REDKA"))
						{
							int num = text3.IndexOf("=");
							if (num > -1)
							{
								text = text3.Substring(num + 1).Trim(trimChars);
								break;
							}
						}
					}
				}
				finally
				{
					streamReader.Close();
				}
			}
			else
			{
				try
				{
					// A missing key, a missing value or a failed read leaves text null; the empty
					// catch also swallows a value that is not a string.
					RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\EvdeFen\\RT\\");
					if (registryKey != null)
					{
						text = (string)registryKey.GetValue("REDKA");
					}
				}
				catch (Exception)
				{
				}
			}
			if (!StringUtil2.DZ(text))
			{
				StringBuilder stringBuilder = new StringBuilder(text);
				int num3 = 0;
				// Walks from the end and replaces each non-dash character with * until six are
				// replaced. Example: ABCD-EFGH becomes AB**-****, because H, G, F, E, D and C are
				// the six.
				for (int num2 = text.Length - 1; num2 >= 0; num2--)
				{
					if (text[num2] != '-')
					{
						stringBuilder[num2] = '*';
						num3++;
					}
					if (num3 >= 6)
					{
						break;
					}
				}
				text = stringBuilder.ToString();
			}
			return text;
		}

		/// <summary>
		/// The SHA-512 hash of the key, through StringUtil2.Uo and tH, must be a table entry, and
		/// the running application's name must match one of that entry's patterns. Any exception
		/// gives false, including one from a null ApplicationName or an unparsable version suffix.
		/// </summary>
		internal static bool IsLicensedFor(string key)
		{
			bool result;
			try
			{
				if (StringUtil2.DZ(key))
				{
					result = false;
				}
				else
				{
					string hash = StringUtil2.tH(SHA512.Create().ComputeHash(StringUtil2.Uo(key)));
					if (!licensedApplications.ContainsKey(hash))
					{
						result = false;
					}
					else
					{
						double num = 1.0;
						if (key.LastIndexOf("_") > -1)
						{
							int num2 = key.LastIndexOf("_");
							num = Convert.ToDouble(key.Substring(num2 + 2, key.Length - (num2 + 2)));
						}
						string[] array = StringUtil2.X((string)licensedApplications[hash], true, ",", true);
						// When there are no patterns, the single pattern * is used, and it matches
						// any application name.
						if (array == null || array.Length == 0)
						{
							string[] array2 = new string[]
							{
								"*"
							};
							array = array2;
						}
						if (num > 1.0)
						{
							result = false;
						}
						else
						{
							int?[] array3 = new int?[array.Length];
							string applicationName = AppDomain.CurrentDomain.SetupInformation.ApplicationName;
							for (int i = 0; i < array.Length; i++)
							{
								string text = array[i];
								if (array3[i] == null)
								{
									array3[i] = new int?(text.IndexOf("*"));
								}
								// Only the first * counts. The name must start with the text
								// before it and end with the text after it, so Report*.exe matches
								// ReportViewer.exe. A pattern without * must equal the name
								// exactly.
								if (array3[i].Value > -1)
								{
									if (applicationName.StartsWith(text.Substring(0, array3[i].Value)) && applicationName.EndsWith(text.Substring(array3[i].Value + 1, text.Length - array3[i].Value - 1)))
									{
										result = true;
										return result;
									}
								}
								else if (applicationName.Equals(text))
								{
									result = true;
									return result;
								}
							}
							result = false;
						}
					}
				}
			}
			catch
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Fixes the product code at 13, the same code that GetRegisteredOwner and GetCachedLicense
		/// use.
		/// </summary>
		internal static int HashString(string value)
		{
			int result = ComputeKeyedHash(13, value);
			return result;
		}

		/// <summary>
		/// A null value gives 18 through ComputeHashCode; otherwise the string plus a trailing NUL
		/// goes through o.M first.
		/// </summary>
		internal static int ComputeKeyedHash(int productCode, string value)
		{
			int result = ComputeHashCode(productCode, (value == null) ? null : o.M(value + "\0"));
			return result;
		}

		/// <summary>
		/// TryValidateKey and ReadLicenseInfoCore treat a return of 0 as a valid key, and null data
		/// gives 18. o.h runs only after o.L returns 0, and its result becomes the answer.
		/// </summary>
		internal static int ComputeHashCode(int productCode, byte[] data)
		{
			int result;
			if (data == null)
			{
				result = 18;
			}
			else
			{
				// Holds 17 bytes: the 16 secondary-key bytes followed by a 0.
				byte[] array = new byte[17];
				GetSecondaryKey(array);
				int num = o.L(data, array, productCode);
				if (num == 0)
				{
					num = o.h(data, 'K');
				}
				result = num;
			}
			return result;
		}

		/// <summary>
		/// The bool argument is ignored.
		/// </summary>
		internal static void ReadLicenseInfo(int productCode, Type licensedType, string licenseKey, bool unused, ref int daysLeft)
		{
			ReadLicenseInfoCore(productCode, licensedType, licenseKey, ref daysLeft);
		}

		/// <summary>
		/// A key given directly wins when it hashes to 0, and its summary and days left come from
		/// the key itself. Otherwise the installed license is read through GetLicenseMessageState,
		/// which throws when none is valid.
		/// </summary>
		internal static void ReadLicenseInfoCore(int productCode, Type licensedType, string licenseKey, ref int daysLeft)
		{
			int num = 18;
			byte[] array = (licenseKey == null) ? null : o.M(licenseKey + "\0");
			if (array != null)
			{
				num = ComputeHashCode(productCode, array);
			}
			if (num == 0)
			{
				string inputString = o.i(licenseKey);
				licenseSummary = o.u(inputString);
				daysLeft = o.x(array);
			}
			else
			{
				string text = null;
				GetLicenseMessageState(productCode, licensedType, ref num, ref text, true, false, ref daysLeft);
				// cachedLicense starts as an empty string, so only the first fallback stores a key
				// here.
				if ("".Equals(cachedLicense))
				{
					cachedLicense = text;
					licenseSummary = o.u(cachedLicense);
				}
			}
		}

		/// <summary>
		/// Works like ReadLicenseInfoCore without the fallback: it returns true only when the key
		/// hashes to 0, and in that case licenseSummary is updated as a side effect.
		/// </summary>
		internal static bool TryValidateKey(int productCode, string licenseKey)
		{
			int num = 18;
			byte[] array = (licenseKey == null) ? null : o.M(licenseKey + "\0");
			if (array != null)
			{
				num = ComputeHashCode(productCode, array);
			}
			bool result;
			if (num == 0)
			{
				string inputString = o.i(licenseKey);
				licenseSummary = o.u(inputString);
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Returns the installed license key and writes false, the status code and the trial flag
		/// into slot 0 of the three arrays. Null arrays are replaced by private one-element ones.
		/// Throws when BuildLicenseMessage finds no valid license.
		/// </summary>
		internal static string GetCachedLicense(bool[] activatedFlags, bool[] trialFlags, int[] statusCodes)
		{
			if (activatedFlags == null)
			{
				activatedFlags = new bool[1];
			}
			if (trialFlags == null)
			{
				trialFlags = new bool[1];
			}
			if (statusCodes == null)
			{
				statusCodes = new int[1];
			}
			string text = cachedLicense;
			// After the null replacements this condition always holds, so every call reads the
			// license again.
			if (!(text != null && text.Length != 0 && (activatedFlags == null && trialFlags == null && statusCodes == null)))
			{
				string result = null;
				int daysLeft = -1;
				activatedFlags[0] = false;
				// Passes product code 13 with detailed true. The key that was read comes back
				// through result, and the returned message text is dropped.
				BuildLicenseMessage(13, null, ref statusCodes[0], ref result, true, false, ref daysLeft, out trialFlags[0]);
				text = result;
			}
			return text;
		}

		/// <summary>
		/// The per-user file under .evdefen in the profile is searched first, then the file next
		/// to this assembly; null means neither exists.
		/// </summary>
		private static string FindLicenseFile()
		{
			string text = null;
			if (text == null)
			{
				string path = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
				text = Path.Combine(path, string.Format(".evdefen/{0}", "EvdeFen.ODBC.Email.lic"));
				if (!File.Exists(text))
				{
					text = null;
				}
			}
			if (text == null)
			{
				// CodeBase is a file URI; the local path is unescaped so that escapes such as %20
				// in a folder name turn back into spaces.
				string path2 = Assembly.GetExecutingAssembly().CodeBase;
				string localPath = Uri.UnescapeDataString(new Uri(path2).LocalPath);
				text = Path.Combine(Path.GetDirectoryName(localPath), "EvdeFen.ODBC.Email.lic");
				if (!File.Exists(text))
				{
					text = null;
				}
			}
			return text;
		}

		/// <summary>
		/// Reads one entry from the license file when one is given, and otherwise from
		/// HKLM\keyPath. Returns 6 for a missing section, key or default value, 7 when decoded byte
		/// 0 is 0, and 10 when o.w(byte 5) is false. Returns 8 when the per-node value is missing
		/// or fails the check, and otherwise what o.H returns. licenseKey and licenseData are set
		/// as soon as the default value is found.
		/// </summary>
		private static int ReadLicenseEntry(string keyPath, byte[] key, string licenseFile, ref string licenseKey, ref byte[] licenseData)
		{
			byte[] array = null;
			Hashtable hashtable = null;
			// Starts as * followed by 0, which means the entry is not tied to a node id.
			byte[] array2 = new byte[20];
			array2[0] = 42;
			array2[1] = 0;
			int result2;
			if (licenseFile != null)
			{
				hashtable = new Hashtable();
				StreamReader streamReader = File.OpenText(licenseFile);
				try
				{
					// Skips to the line [HKEY_LOCAL_MACHINE\keyPath], then reads name=value lines,
					// with quotes trimmed, until a blank line or the end. A line without = throws
					// from Substring, and a repeated name throws from Hashtable.Add; neither
					// exception is caught here.
					string text = "[HKEY_LOCAL_MACHINE\\" + keyPath + "]";
					string text2;
					while ((text2 = streamReader.ReadLine()) != null)
					{
						if (text2.Equals(text))
						{
							break;
						}
					}
					if (text2 == null)
					{
						result2 = 6;
						return result2;
					}
					char[] trimChars = new char[]
					{
						'"'
					};
					while ((text2 = streamReader.ReadLine()) != null && text2.Length != 0)
					{
						int num = text2.IndexOf("=");
						string name = text2.Substring(0, num);
						string text3 = text2.Substring(num + 1);
						hashtable.Add(name.Trim(trimChars), text3.Trim(trimChars));
					}
				}
				finally
				{
					streamReader.Close();
				}
				if (!hashtable.ContainsKey("@"))
				{
					result2 = 6;
					return result2;
				}
				// In the file, @ names the key's default value, which is the same value the
				// registry path reads under the empty name.
				licenseKey = (string)hashtable["@"];
				licenseData = UnD.F(licenseKey + "\0");
			}
			else
			{
				try
				{
					RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(keyPath);
					if (null == registryKey)
					{
						result2 = 6;
						return result2;
					}
					object value = registryKey.GetValue("");
					if (value == null)
					{
						result2 = 6;
						return result2;
					}
					licenseKey = (string)value;
					licenseData = UnD.F((string)value + "\0");
				}
				catch (SecurityException ex)
				{
					throw ErrorFactory2.y("LicenseException", "Error reading registry: {0}", new object[]
					{
						ex.Message
					});
				}
				catch (Exception)
				{
					result2 = 6;
					return result2;
				}
			}
			o.A(licenseData, 0);
			if (licenseData[0] == 0)
			{
				result2 = 7;
			}
			else if (!o.w(licenseData[5]))
			{
				result2 = 10;
			}
			else
			{
				// When o.e accepts byte 5, the value is looked up under the name *. Otherwise the
				// name is the first 8 bytes of this machine's node id from o.w().
				if (o.e(licenseData[5]))
				{
					array2[0] = 42;
					array2[1] = 0;
				}
				else
				{
					array2 = UnD.F(o.w());
				}
				string text4;
				try
				{
					text4 = o.g(array2, 0, 8);
					// Any name that starts with * collapses to exactly *.
					if (text4[0] == '*')
					{
						text4 = "*";
					}
					object value2 = null;
					if (hashtable != null)
					{
						value2 = hashtable[text4];
					}
					else
					{
						value2 = Registry.LocalMachine.OpenSubKey(keyPath).GetValue(text4);
					}
					if (value2 == null)
					{
						result2 = 8;
						return result2;
					}
					array = UnD.F((string)value2 + "\0");
				}
				catch (Exception)
				{
					result2 = 8;
					return result2;
				}
				int num2;
				// Node bytes go to o.m only for a node-bound entry; the * case passes null.
				if (array2[0] == 42)
				{
					num2 = o.m(licenseData, null, array, key);
				}
				else
				{
					num2 = o.m(licenseData, array2, array, key);
				}
				if (num2 == 0)
				{
					num2 = o.W(licenseData, 'K');
				}
				if (num2 != 0)
				{
					result2 = 8;
				}
				else
				{
					result2 = o.H(licenseData);
				}
			}
			return result2;
		}

		/// <summary>
		/// Reads keyPath first. When that entry passes o.g on byte 5 but names a different product,
		/// it retries under keyPath\productCode, and returns 10 or 11 if that entry fails the same
		/// checks. A 5 from the retry falls back to the first result.
		/// </summary>
		private static int ReadVersionedLicense(string keyPath, byte[] key, int productCode, string licenseFile, ref string licenseKey, ref byte[] licenseData)
		{
			int num = ReadLicenseEntry(keyPath, key, licenseFile, ref licenseKey, ref licenseData);
			int result;
			if (num != 0)
			{
				result = num;
			}
			else if (licenseData == null)
			{
				result = num;
			}
			else if (!o.g(licenseData[5]))
			{
				result = num;
			}
			else if (productCode == (int)(10 * (licenseData[6] - 48) + licenseData[7] - 48))
			{
				result = 0;
			}
			else
			{
				int num2 = num;
				// For product 13 this reads the subkey ...\REDKA\13, or the file section with that
				// path.
				keyPath = keyPath + "\\" + productCode;
				num = ReadLicenseEntry(keyPath, key, licenseFile, ref licenseKey, ref licenseData);
				if (num != 0)
				{
					if (num == 5)
					{
						result = num2;
					}
					else
					{
						result = num;
					}
				}
				else if (!o.g(licenseData[5]))
				{
					result = 10;
				}
				else if (productCode != (int)(10 * (licenseData[6] - 48) + licenseData[7] - 48))
				{
					result = 11;
				}
				else
				{
					result = 0;
				}
			}
			return result;
		}

		/// <summary>
		/// Builds a detailed message with connection info off; the license key that was read is
		/// dropped.
		/// </summary>
		internal static string GetLicenseText(int productCode, Type licensedType, ref int code)
		{
			string result = null;
			string result2 = GetLicenseMessage(productCode, licensedType, ref code, ref result, true);
			return result2;
		}

		/// <summary>
		/// Appends a NUL, encodes with the system default code page, and decodes back only the byte
		/// count that o.A returns.
		/// </summary>
		internal static string ReadNullTerminated(string value)
		{
			byte[] bytes = Encoding.Default.GetBytes(value + "\0");
			int num = o.A(bytes, 0);
			string @string = Encoding.Default.GetString(bytes, 0, num);
			return @string;
		}

		internal static string GetLicenseMessage(int productCode, Type licensedType, ref int code, ref string licenseKey, bool detailed)
		{
			string result = GetLicenseMessageDetail(productCode, licensedType, ref code, ref licenseKey, detailed, false);
			return result;
		}

		internal static string GetLicenseMessageDetail(int productCode, Type licensedType, ref int code, ref string licenseKey, bool detailed, bool connectionInfo)
		{
			int daysLeft = -1;
			string result = GetLicenseMessageState(productCode, licensedType, ref code, ref licenseKey, detailed, connectionInfo, ref daysLeft);
			return result;
		}

		internal static string GetLicenseMessageState(int productCode, Type licensedType, ref int code, ref string licenseKey, bool detailed, bool connectionInfo, ref int daysLeft)
		{
			bool isTrial;
			string result = BuildLicenseMessage(productCode, licensedType, ref code, ref licenseKey, detailed, connectionInfo, ref daysLeft, out isTrial);
			return result;
		}

		/// <summary>
		/// Every license message ends here. It reads the REDKA entry from the registry and, if that
		/// fails and a license file exists, from the file; any nonzero code then throws. With a
		/// valid entry it returns the key, a trial banner, a connection-limit string or null,
		/// chosen by detailed, connectionInfo and byte 5 of the decoded data.
		/// </summary>
		internal static string BuildLicenseMessage(int productCode, Type licensedType, ref int code, ref string licenseKey, bool detailed, bool connectionInfo, ref int daysLeft, out bool isTrial)
		{
			string text = "";
			byte[] array = new byte[16];
			GetPrimaryKey(array);
			daysLeft = -1;
			byte[] array2 = null;
			string text2 = FindLicenseFile();
			code = ReadVersionedLicense("SOFTWARE\\EvdeFen\\RT\\REDKA", array, productCode, null, ref licenseKey, ref array2);
			// The file is only a fallback, so a valid registry entry is used even when a file
			// exists.
			if (code != 0 && text2 != null)
			{
				code = ReadVersionedLicense("SOFTWARE\\EvdeFen\\RT\\REDKA", array, productCode, text2, ref licenseKey, ref array2);
			}
			if (array2 != null && array2.Length > 5)
			{
				isTrial = o.A(array2[5]);
			}
			else
			{
				isTrial = false;
			}
			if (code != 0)
			{
				// The code becomes a letter in the error name and message: 'A' plus the code, so 6
				// gives G and 8 gives I.
				char c = (char)(65 + code);
				string text3 = o.w();
				string arg = "EvdeFen ODBC Driver for Email";
				string arg2 = "www.vendor.example";
				string arg3 = "support@vendor.example";
				switch (code)
				{
				case 8:
					text = "This system contains a license for {0} that has been installed but not activated.  You must run setup in order to activate the license on this system [code: {3} nodeid: {4}].";
					break;
				case 9:
					text = "This system contains a trial license for {0} that has expired.  Please visit {1} or email {2} for information on purchasing a license or extending your trial [code: {3} nodeid: {4}].";
					break;
				default:
					text = "Could not find a valid license for using {0} on this system.  To obtain a trial license, please visit {1} or email {2} [code: {3} nodeid: {4}].";
					break;
				}
				throw ErrorFactory2.y("LicenseException:" + c, text, new object[]
				{
					arg,
					arg2,
					arg3,
					c,
					text3
				});
			}
			// Keys with S1MAC in characters 5 to 9 must pass CheckWorkstationOs, and on failure
			// the code becomes 2, shown as C. Substring throws for a key shorter than 10
			// characters.
			if (licenseKey.Substring(5, 5).Equals("S1MAC"))
			{
				string text4;
				if (!CheckWorkstationOs(out text4))
				{
					code = 2;
					char c = (char)(65 + code);
					if (!string.IsNullOrEmpty(text4))
					{
						text += text4;
						throw new Exception(string.Format(text, c, o.w()));
					}
					throw ErrorFactory2.y("LicenseException:" + c, "This license can not be used in a Server Operating System [code: {1} nodeid: {2}]", new object[]
					{
						"",
						c,
						o.w()
					});
				}
			}
			daysLeft = o.x(array2);
			string result;
			if (!detailed)
			{
				if (o.A(array2[5]))
				{
					result = "EXPIRING TRIAL [" + daysLeft + " DAYS LEFT]";
				}
				else
				{
					result = licenseKey;
				}
			}
			else if (Environment.OSVersion.Platform == PlatformID.WinCE)
			{
				result = null;
			}
			else if (connectionInfo)
			{
				// Here code is reused as the connection limit: 10 for a trial, and 0 for the free
				// single-connection text.
				code = 0;
				if (o.A(array2[5]))
				{
					code = 10;
					result = "[30 DAY TRIAL VERSION - " + code + " CONNECTION LIMIT]";
				}
				else if (array2[6] != 78)
				{
					result = "[FREE SINGLE CONNECTION VERSION]";
				}
				else if (array2[7] < 48 || array2[7] > 57)
				{
					result = "[FREE SINGLE CONNECTION VERSION]";
				}
				else if (array2[8] < 48 || array2[8] > 57)
				{
					result = "[FREE SINGLE CONNECTION VERSION]";
				}
				else if (array2[9] < 48 || array2[9] > 57)
				{
					result = "[FREE SINGLE CONNECTION VERSION]";
				}
				else
				{
					code = 100 * (array2[7] - 48) + 10 * (array2[8] - 48) + (array2[9] - 48);
					result = licenseKey;
				}
			}
			else if (o.A(array2[5]))
			{
				result = null;
			}
			else if (o.q(array2[5]))
			{
				// The key is padded with spaces and a NUL and run through o.d with the secondary
				// key into a 129-byte buffer; the first 128 bytes come back as text.
				array = new byte[16];
				GetSecondaryKey(array);
				byte[] array3 = new byte[129];
				string s = licenseKey + "                                           \0";
				o.d(array3, UnD.F(s), array);
				result = o.g(array3, 0, 128);
			}
			else
			{
				result = null;
			}
			return result;
		}

		private static bool IsReportingDisabled(string licenseKey)
		{
			return false;
		}

		/// <summary>
		/// Decrypts a table value with entryKey through StringUtil2.Ub and Xf.F; any failure gives
		/// an empty string.
		/// </summary>
		private static string DecryptEntry(string value)
		{
			string result;
			try
			{
				result = StringUtil2.Ub(Xf.F(StringUtil2.Ub(entryKey), value));
			}
			catch
			{
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Holds the key of the installed license, set once by ReadLicenseInfoCore and empty until
		/// then.
		/// </summary>
		private static string cachedLicense;

		/// <summary>
		/// Holds the summary from o.u for the most recently accepted key.
		/// </summary>
		private static string licenseSummary;

		/// <summary>
		/// Maps each hash to its decrypted application-pattern list; the static constructor fills
		/// it.
		/// </summary>
		private static Hashtable licensedApplications;

		private static readonly byte[] entryKey;

		private static readonly string[] entries;

		private static UsageReporter usageReporter;
	}
}
