using System;
using System.Collections;
using System.Reflection;
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace XmlDataProvider {
	/* 
	 * This class defines how the license is validated for the product. 
	 */
	internal sealed class LicenseManager : LicenseBase {

		private static string serialNumber = "";
		private static string activationCode = ""; 

		private static System.Collections.Hashtable applicationLists; 
		private static readonly byte[] oemKey = System.Text.Encoding.ASCII.GetBytes("OEM_KEY_PLACEHOLDER");
		private static readonly string[] oemKeyEntries = {
			"JLkhg24yurY0jaArYx5qBhDXJTTDzRrs7In1B9sBC0HvoJirfr9OMuPvO/ZWmqI7F76uAQxUv01MPsPkIlqvYw==", 
			"eJqh+nLVmkPNnDMoJROoBUVMOOumJ6Yy2wO6yObcKLAntyIwqivlgR2nE52aSLod", 
			"xvo70m2VqooKYTon/4UCCwKNpAIqSiszC2/TE6cCKX9WKixZWbQN5nahw1Jiluzuxj1KslAX5TU8kjpEi4oHrg==", 
			"CcuZMJ1RtrDm83uHJuqmE2+HoW+sJfaa5M7XdJ8IER0="
		};
		private static LicenseInfo licenseInfo;

		private static void FillLicenseKey(byte[] buffer, int shift) {
			byte[] key = System.Text.Encoding.ASCII.GetBytes("LICENSE_KEY_0001");
			for (int index = 0; index < 16; index++) {
				buffer[index] = key[index];
			}
			if (shift != 0) {
				LicenseBase.R(buffer, (byte) 70, (byte) 65);
			}
		}
		private static void LoadLicenseKey(byte[] buffer) {
			FillLicenseKey(buffer, 1);
		}
		private static void FillActivationKey(byte[] buffer, int shift) {
			byte[] key = System.Text.Encoding.ASCII.GetBytes("ACTIVATE_KEY_001");
			for (int index = 0; index < 16; index++) {
				buffer[index] = key[index];
			}
			if (shift != 0) {
				LicenseBase.R(buffer, (byte) 70, (byte) 65);
			}
		}
		private static void LoadActivationKey(byte[] buffer) {
			FillActivationKey(buffer, 1);
		}
		static LicenseManager() {
			int index;
			string nodeId;
			string serial;
			bool[] serverFlags;
			bool[] trialFlags;
			int[] codes;
			applicationLists = new System.Collections.Hashtable();
			
			for (index = 0; index < oemKeyEntries.Length; index += 2) {
				applicationLists.Add(oemKeyEntries[index], DecryptApplicationList(oemKeyEntries[index + 1]));
			}

			try {
				nodeId = LicenseBase.P();
			} catch(Exception) {
				nodeId = "UnknownNodeId";
			}
			
			bool[] flags = new bool[1];
			serverFlags = flags;
			flags = new bool[1];
			trialFlags = flags;
			int[] initialCodes = new int[1];
			initialCodes[0] = -1;
			codes = initialCodes;
			try {
				serial = GetLicenseText(serverFlags, trialFlags, codes);
			} catch(Exception) {
				serial = "UnknownSerialNumber";
			}
			licenseInfo = new LicenseInfo(nodeId, serial, serverFlags[0], codes[0], "DVFHA", "8389");

			if (IsRestrictedSerial(serial)) {
				licenseInfo.w(false);
			}
		}

		private static bool CheckSystemVersion(out string message) {
			message = "";
			SystemInfo.SystemInfoBlock versionInfo;
			versionInfo = default(SystemInfo.SystemInfoBlock);
			versionInfo.D = System.Runtime.InteropServices.Marshal.SizeOf(typeof(SystemInfo.SystemInfoBlock));
			versionInfo.dee = SystemInfo.D;
			UInt64 conditionMask = 0x8000000000200000;

			bool verified = SystemInfo.F(ref versionInfo, SystemInfo.ded, conditionMask);

			if (!verified) {
				UInt32 errorCode = SystemInfo.c();

				if (errorCode != SystemInfo.e) {
					message = "Failed to get system version information. [code: {0} nodeid: {1}]";
				}
			}
			return verified;
		}



		internal static bool MatchesApplicationName(String key) {
			try {
			if (StringHelper.LJ(key))
				return false;

				System.Security.Cryptography.HashAlgorithm hashAlgorithm = System.Security.Cryptography.SHA512.Create();
				byte[] hash = hashAlgorithm.ComputeHash(StringHelper.uZ(key));
				string hashText = StringHelper.uh(hash);

				if (!applicationLists.ContainsKey(hashText))
					return false;

				double keyVersion = 1;
				
				if (key.LastIndexOf("_") > -1) {
					int separator = key.LastIndexOf("_");
					int length = key.Length - (separator + 2);
					keyVersion = Convert.ToDouble(key.Substring(separator + 2, length));
				}
				
				String[] patterns = StringHelper.R((string) applicationLists[hashText], true, ",", true);
				if (patterns == null || patterns.Length == 0)
					patterns = new String[] { "*" };
				
				if (keyVersion <= 1) {
					int?[] wildcardPositions = new int?[patterns.Length];
					String applicationName = AppDomain.CurrentDomain.SetupInformation.ApplicationName;
					for (int index = 0; index < patterns.Length; index++) {
						String pattern = patterns[index];
						if (wildcardPositions[index] == null)
							wildcardPositions[index] = pattern.IndexOf("*");
						if (wildcardPositions[index].Value > -1) {
							if (!applicationName.StartsWith(pattern.Substring(0, wildcardPositions[index].Value)))
								continue;
							if ((!applicationName.EndsWith(pattern.Substring(wildcardPositions[index].Value + 1, pattern.Length - wildcardPositions[index].Value - 1))))
								continue;
							return true;
						}
						if (applicationName.Equals(pattern))
							return true;
					}
				}
				return false;
			} catch {
				return false;
			}
		}
		
		internal static int GetKeyCode(string key) {
			int keyCode = ComputeKeyCode(13, key);
			return keyCode;
		}
		
		internal static int ComputeKeyCode(int version, string key) {
			int keyCode = ComputeKeyCodeBytes(version, key != null ? LicenseBase.q(key + "\0") : null);
			return keyCode;
		}
		
		internal static int ComputeKeyCodeBytes(int version, byte[] key) {
			if (key == null) {
				return 18;
			}
			byte[] activationKey = new byte[17];
			LoadActivationKey(activationKey);
			int keyCode = LicenseBase.T(key, activationKey, version);
		
			if (keyCode == 0) {
				keyCode = LicenseBase.a(key, 'H');
			}
			return keyCode;
		}
		
		internal static bool ActivateKey(int version, string key) {
			int keyCode = 18;
			byte[] keyBytes = key != null ? LicenseBase.q(key + "\0") : null;
			if (keyBytes != null) {
				keyCode = ComputeKeyCodeBytes(version, keyBytes);
			}
			if (keyCode == 0) {
				String normalizedKey = LicenseBase.E(key);
				activationCode = LicenseBase.d(normalizedKey);
				return true;
			}
			return false;
		}

		
		internal static string GetLicenseText(bool[] serverFlags, bool[] trialFlags, int[] codes) {
			if (serverFlags == null) {
				serverFlags = new bool[1];
			}
			if (trialFlags == null) {
				trialFlags = new bool[1];
			}
			if (codes == null) {
				codes = new int[1];
			}
			String serial = serialNumber;
			if (serial == null || serial.Length == 0 || !(serverFlags == null && trialFlags == null && codes == null)) {
				String licenseSerial = null;
				int daysLeft = -1;
				serverFlags[0] = false;
				BuildLicenseDescription(13, null, ref codes[0], ref licenseSerial, true, false, ref daysLeft, out trialFlags[0]);
				serial = licenseSerial;
			}
			return serial;
		}

		private static string FindLicenseFile() {
			string codeBase = System.Reflection.Assembly.GetExecutingAssembly().CodeBase;
			string assemblyPath = Uri.UnescapeDataString(new Uri(codeBase).LocalPath);
			string licenseFile = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(assemblyPath), "EvdeFen.FireDAC.XML.lic");
			if (!System.IO.File.Exists(licenseFile)) {
				licenseFile = null;
			}
			return licenseFile;
		}

		private static int ReadLicense(String registryPath, byte[] licenseKey, String licenseFile, 
									   ref String serial, ref byte[] serialBytes) {
			
			byte[] codeBytes = null;
			System.Collections.Hashtable fileValues = null;
			byte[] nodeBytes = new byte[(16 + 4)];
			nodeBytes[0] = 42;
			nodeBytes[1] = 0;
			int result = 0;
			if (licenseFile != null) {
				fileValues = new System.Collections.Hashtable();
				System.IO.StreamReader reader = System.IO.File.OpenText(licenseFile);
				try {
					String line;
					registryPath = "[HKEY_LOCAL_MACHINE\\" + registryPath + "]";
					while (((line = reader.ReadLine()) != null) && 
						 (!line.Equals(registryPath))) {
					}
					if (line == null) {
						return 6;
					}
					char[] quotes = new char[1];
					quotes[0] = '"';
					while ((line = reader.ReadLine()) != null) {
						if (line.Length == 0)
							break;
						int separator = line.IndexOf("=");
						String name = 
							line.Substring(0, separator);
						String value = 
							line.Substring(separator + 1);
						fileValues.Add(name.Trim(quotes), value.Trim(quotes));
					}
				} finally {
					reader.Close();
				}
				if (!fileValues.ContainsKey("@")) { 
					return 6;
				}
				serial = (string)fileValues["@"];
				serialBytes = AnsiEncoder.F(serial + "\0");
			} else {
				try {
					Microsoft.Win32.RegistryKey licenseKeyEntry = 
						Microsoft.Win32.Registry.LocalMachine.OpenSubKey(registryPath);
					if (null == licenseKeyEntry) { 
						return 6;
					}
					Object defaultValue = licenseKeyEntry.GetValue("");
					if (defaultValue == null) { 
						return 6;
					}
					serial = (string)defaultValue;
					serialBytes = AnsiEncoder.F(((string)defaultValue) + "\0");
				} catch (System.Security.SecurityException securityException) {
					throw LicenseExceptions.w("LicenseException", "Error reading registry: {0}", securityException.Message);
				} catch (System.Exception) {
					return 6;
				}
			}

			LicenseBase.L(serialBytes, 0);
			if (serialBytes[0] == 0) { 
				result = 7;
			} else if (!LicenseBase.c(serialBytes[5])) {
				result = 10;
			} else {
				if (!LicenseBase.x(serialBytes[5])) {
					nodeBytes[0] = 42;
					nodeBytes[1] = 0;
				} else {
					nodeBytes = AnsiEncoder.F(LicenseBase.P());
				}
				try {
					String nodeName = LicenseBase.j(nodeBytes, 0, 8);
					if (nodeName[0] == '*') {
						nodeName = "*";
					}
					Object codeValue = null;
					if (fileValues != null) {
						codeValue = fileValues[nodeName];
					} else {
						codeValue = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(registryPath).GetValue(nodeName);
					}
					if (codeValue == null) { 
						return 8;
					}
					codeBytes = 
						AnsiEncoder.F(((string)codeValue) + "\0");
				} catch (System.Exception) {
					return 8;
				}
				if (nodeBytes[0] == 42) {
					result = LicenseBase.x(serialBytes, (byte[])null, 
						codeBytes, licenseKey);
				} else {
					result = LicenseBase.x(serialBytes, nodeBytes, 
						codeBytes, licenseKey);
				}
				if (result == 0) {
					result = LicenseBase.O(serialBytes, 'H');
				}
				if (result != 0) {
					result = 8;
				} else {
					result = 
						LicenseBase.n(serialBytes);
				}
			}
			return result;
		}

		private static int ReadVersionedLicense(String registryPath, byte[] licenseKey, int version, 
							  String licenseFile, ref String serial, ref byte[] serialBytes) {
			int result = ReadLicense(registryPath, licenseKey, licenseFile, ref serial, ref serialBytes);
			if (result != 0) {
				return result;
			}
			if (serialBytes == null) {
				return result;
			}
			if (!LicenseBase.w(serialBytes[5])) {
				return result;
			}
			if (version == 10 * (serialBytes[6] - 48) + serialBytes[7] - 48) {
				return 0;
			}
			int previousResult = result;
			registryPath = registryPath + "\\" + version;
			
			result = ReadLicense(registryPath, licenseKey, licenseFile, ref serial, ref serialBytes);
			if (result != 0) {
				if (result == 5) {
					return previousResult;
				}
				return result;
			}
			if (!LicenseBase.w(serialBytes[5])) {
				return 10; 
			}
			if (version != 10 * (serialBytes[6] - 48) + serialBytes[7] - 48) {
				return 11;
			}
			return 0;
		}
		
		internal static String GetLicenseMessage(int version, Type type, ref int code) {
			String serial = null;
			String message = GetLicenseMessageDetails(version, type, ref code, ref serial, true);
			return message;
		}
		
		internal static String GetLicenseMessageDetails(int version, Type type, ref int code, 
												ref String serial, bool includeDetails) {
			String message = BuildLicenseMessage(version, type, ref code, ref serial, includeDetails, false);
			return message;
		}
		
		internal static String BuildLicenseMessage(int version, Type type, ref int code, 
												ref String serial, bool includeDetails, bool reportConnectionLimit) {
			int daysLeft = -1;
			String message = BuildLicenseMessageWithCode(version, type, ref code, ref serial, includeDetails, reportConnectionLimit, ref daysLeft);
			return message;
		}
		
		internal static String BuildLicenseMessageWithCode(int version, Type type, ref int code, ref String serial, 
								bool includeDetails, bool reportConnectionLimit, ref int daysLeft) {
			bool isTrial;
			String message;
			message = BuildLicenseDescription(version, type, ref code, ref serial, includeDetails, 
							reportConnectionLimit, ref daysLeft, out isTrial);
			return message;
		}

		internal static String BuildLicenseDescription(int version, Type type, ref int code, ref String serial, 
								bool includeDetails, bool reportConnectionLimit, ref int daysLeft, out bool isTrial) {

			String message = "";

			byte[] licenseKey = new byte[16];
			LoadLicenseKey(licenseKey);

			daysLeft = -1;

			byte[] serialBytes = null;

			String licenseFile = FindLicenseFile();

			code = 6;
			if (licenseFile != null) { 
				code = ReadVersionedLicense("SOFTWARE\\EvdeFen\\RT\\DVFHA", 
									licenseKey, version, licenseFile, ref serial, ref serialBytes);
			}
			if (code != 0) { 
				code = ReadVersionedLicense("SOFTWARE\\EvdeFen\\RT\\DVFHA", 
									licenseKey, version, null, ref serial, ref serialBytes);
			}
			
			if (serialBytes != null && serialBytes.Length > 5) {
					isTrial = LicenseBase.I(serialBytes[5]);
				} else {
					isTrial = false;
				}

			if (code != 0) {
				
				char codeChar = (char)(65 + code);
				String nodeId = LicenseBase.P(); 

				String productName = "EvdeFen FireDAC Components for XML";
				String website = 
								"www.vendor.example";
				String supportEmail =
								"support@vendor.example";
				switch (code) {
					case 8: 
						message = "This system contains a license for {0} that has been installed but not activated.  You must run setup in order to activate the license on this system [code: {3} nodeid: {4}].";
						break;
					case 9:
						message = "This system contains a trial license for {0} that has expired.  Please visit {1} or email {2} for information on purchasing a license or extending your trial [code: {3} nodeid: {4}].";
						break;
					default: 
						message = "Could not find a valid license for using {0} on this system.  To obtain a trial license, please visit {1} or email {2} [code: {3} nodeid: {4}].";
						break;
				}

				throw LicenseExceptions.w("LicenseException:" + codeChar, message, productName, website, supportEmail, codeChar, nodeId);
			}

			if (serial.Substring(5, 5).Equals("S1MAC")) {
				string systemMessage;
				if (!CheckSystemVersion(out systemMessage)) {
					
					code = 2; 
					char codeChar = (char)(65 + code);
					if (!string.IsNullOrEmpty(systemMessage)) {
						message += systemMessage;
						throw new System.Exception(string.Format(message, codeChar, LicenseBase.P()));
					}
					throw LicenseExceptions.w("LicenseException:" + codeChar, "This license can not be used in a Server Operating System [code: {1} nodeid: {2}]", "", codeChar, LicenseBase.P()); 
				}
			}
			
			daysLeft = LicenseBase.L(serialBytes); 

			String result;
			if (!includeDetails) {
				if (LicenseBase.I(serialBytes[5]))
					result = "EXPIRING TRIAL [" + daysLeft + " DAYS LEFT]";
				else
					result = serial;
			} else {
				if (System.Environment.OSVersion.Platform == System.PlatformID.WinCE)
					result = null;
				else if (reportConnectionLimit) {
					
					code = 0;
					if (LicenseBase.I(serialBytes[5])) {
						
						code = 10;
						result = "[30 DAY TRIAL VERSION - " + code + " CONNECTION LIMIT]";
					} else {
					
						if (serialBytes[6] != 'N') {
							result = "[FREE SINGLE CONNECTION VERSION]";
						} else if (serialBytes[7] < '0' || serialBytes[7] > '9') {
							result = "[FREE SINGLE CONNECTION VERSION]";
						} else if (serialBytes[8] < '0' || serialBytes[8] > '9') {
							result = "[FREE SINGLE CONNECTION VERSION]";
						} else if (serialBytes[9] < '0' || serialBytes[9] > '9') {
							result = "[FREE SINGLE CONNECTION VERSION]";
						} else {
							
							code = (100 * (serialBytes[7] - 48) +  10 * (serialBytes[8] - 48) + (serialBytes[9] - 48));
							result = serial;
						}
					}
								
				} else { 
				
					if (LicenseBase.I(serialBytes[5])) { 
					
						result = null; 
					} else if (!LicenseBase.j(serialBytes[5])) {
						result = null;
					} else {
						
						byte[] activationKey = new byte[16];
						LoadActivationKey(activationKey);
						byte[] encrypted = new byte[(128) + 1];
						String paddedSerial = serial + "                                           " + (char)(0x0);
						LicenseBase.E(encrypted, AnsiEncoder.F(
												paddedSerial), activationKey);
						result = LicenseBase.j(encrypted, 0, 128);
					}
				}
			}
			return result;
		}
		
		private static bool IsRestrictedSerial(string serial) {
			return false;
		}
		
		private static String DecryptApplicationList(string encrypted) {
			
			try {
				return StringHelper.Vs(CryptoHelper.S(StringHelper.Vs(oemKey), encrypted));
			}
			catch {
				return "";
			}
		}
	}
	
}
