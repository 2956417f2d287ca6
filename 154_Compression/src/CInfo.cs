/*
 * Finds, checks and describes the product license, and answers related product questions. The
 * static constructor of LicenseManager builds the OEM application table, then resolves the
 * installed license once and caches the result as a LicenseInfo. ResolveLicense looks first under
 * a fixed HKEY_LOCAL_MACHINE key and then in a .lic file laid out like a registry export. It
 * checks the entry against the node's activation value and either returns text about the license
 * or throws a license exception with a letter code. ApplyLicense and TryApplyLicense first try a
 * serial passed in by the caller. ProductInfo holds fixed product strings and the reserved-keyword
 * lookup.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using System.ComponentModel.Design;
namespace Compression {
	/// <summary>
	/// All members are static, and the static constructor fills the shared state once.
	/// cachedLicense and licenseOwner are set later by ApplyLicense and TryApplyLicense.
	/// </summary>
	internal sealed class LicenseManager : LicenseCrypto {
		private static string cachedLicense = "";
		private static string licenseOwner = "";
		/// <summary>
		/// Maps a hash string to a comma-separated list of application-name patterns. It is filled
		/// in the static constructor and read by MatchesLicensedApp.
		/// </summary>
		private static System.Collections.Hashtable oemApplications = null;
		private static readonly byte[] oemKey = System.Text.Encoding.ASCII.GetBytes("OEM_KEY_PLACEHOLDER");
		/// <summary>
		/// Read as pairs: each even index is the lookup hash and the odd index after it is the
		/// encrypted pattern list. The length must stay even.
		/// </summary>
		private static readonly string[] oemEntries = new string[4]{ "JLkhg24yurY0jaArYx5qBhDXJTTDzRrs7In1B9sBC0HvoJirfr9OMuPvO/ZWmqI7F76uAQxUv01MPsPkIlqvYw==", "eJqh+nLVmkPNnDMoJROoBUVMOOumJ6Yy2wO6yObcKLAntyIwqivlgR2nE52aSLod", "xvo70m2VqooKYTon/4UCCwKNpAIqSiszC2/TE6cCKX9WKixZWbQN5nahw1Jiluzuxj1KslAX5TU8kjpEi4oHrg==", "CcuZMJ1RtrDm83uHJuqmE2+HoW+sJfaa5M7XdJ8IER0=" };
		private static LicenseInfo currentLicense = null;

		/// <summary>
		/// Copies the ASCII bytes of the key into the front of the caller's buffer, then runs
		/// LicenseCrypto.k on it when transform is non-zero. The buffer must be at least as long as
		/// the key, or Array.Copy throws.
		/// </summary>
		private static void LoadRegistryKey(byte[] buffer,int transform){
			byte[] key = System.Text.Encoding.ASCII.GetBytes("KEY_PLACEHOLDER1");
			System.Array.Copy(key,buffer,key.Length);
			if(transform != 0) { LicenseCrypto.k(buffer,68,65); }
		}
		private static void GetRegistryKey(byte[] buffer){LoadRegistryKey(buffer,1);}
		private static void LoadSerialKey(byte[] buffer,int transform){
			byte[] key = System.Text.Encoding.ASCII.GetBytes("KEY_PLACEHOLDER2");
			System.Array.Copy(key,buffer,key.Length);
			if(transform != 0) { LicenseCrypto.k(buffer,68,65); }
		}
		private static void GetSerialKey(byte[] buffer){LoadSerialKey(buffer,1);}

		/// <summary>
		/// A failure to get the node id or the serial is replaced by a fixed fallback string.
		/// Because of this, a missing or invalid license never stops the type from loading.
		/// </summary>
		static LicenseManager(){
			oemApplications = new System.Collections.Hashtable();
			for(int index = 0; index < oemEntries.Length; index += 2) {
				// Hashtable.Add throws on a duplicate hash. Any such exception here fails the type
				// initializer.
				oemApplications.Add(oemEntries[index],DecryptEntry(oemEntries[index + 1]));
			}
			string nodeId;
			try {
				nodeId = LicenseCrypto.d();
			}catch(System.Exception) {
				nodeId = "UnknownNodeId";
			}
			bool[] licenseFlag = null;
			bool[] isTrial = null;
			int[] statusCode = null;
			licenseFlag = new bool[1];
			isTrial = new bool[1];
			// statusCode starts at -1, so the LicenseInfo gets -1 if GetSerialNumber throws before
			// it writes a status.
			statusCode = new int[1]{ -1 };
			string serial;
			try {
				serial = GetSerialNumber(licenseFlag,isTrial,statusCode);
			}catch(System.Exception) {
				serial = "UnknownSerialNumber";
			}
			currentLicense = new LicenseInfo(nodeId,serial,licenseFlag[0],statusCode[0],"CJDKA","9175");
			if(IsBlockedSerial(serial)) { currentLicense.m(false); }
		}

		internal static LicenseInfo GetCurrentLicense(){ return currentLicense; }

		/// <summary>
		/// Passes the struct size and the NativeMethods fields to NativeMethods.W. When the check
		/// fails and the error from NativeMethods.ar is not NativeMethods.e, it returns a message
		/// with {0} and {1} slots for ResolveLicense to fill.
		/// </summary>
		private static bool CheckSystemVersion(out string message){
			NativeMethods.SystemVersionInfo versionInfo = default(NativeMethods.SystemVersionInfo);
			versionInfo.W = System.Runtime.InteropServices.Marshal.SizeOf(typeof(NativeMethods.SystemVersionInfo));
			versionInfo.a = NativeMethods.an;
			ulong conditionMask = 9223372036856872960;
			bool matches = NativeMethods.W(ref versionInfo,NativeMethods.Q,conditionMask);
			message = "";
			if(!matches) {
				uint error = NativeMethods.ar();
				if(error != NativeMethods.e) {
					message = "Failed to get system version information. [code: {0} nodeid: {1}]";
				}
			}
			return matches;
		}

		/// <summary>
		/// Reads the license text from the .lic file when FindLicenseFile finds one, and otherwise
		/// from the registry value. The result is masked before it is returned.
		/// </summary>
		internal static string ReadLicenseText(){
			string license = null;
			string licenseFile = FindLicenseFile();
			if(licenseFile != null) {
				System.IO.StreamReader reader = System.IO.File.OpenText(licenseFile);
				try {
					char[] quotes = new char[1]{ '"' };
					string line;
					while((line = reader.ReadLine()) != null) {
						// Only the first line whose quote-trimmed text starts with the value name
						// is used. The value is everything after the first '=', with quotes
						// trimmed.
						if(line.Trim(quotes).StartsWith("CJDKA")) {
							int separator = line.IndexOf("=");
							if(separator > -1) {
								license = line.Substring(separator + 1).Trim(quotes);
								break;
							}
						}
					}
				}finally {
					reader.Close();
				}
			}else {
				try {
					Microsoft.Win32.RegistryKey registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\EvdeFen\RT\");
					if(registryKey != null) {
						license = (string)registryKey.GetValue("CJDKA");
					}
				}catch(System.Exception) {
				}
			}
			if(StringUtil.Ts(license) == false) {
				System.Text.StringBuilder masked = new System.Text.StringBuilder(license);
				// Walks back from the end and replaces the last six non-dash characters with '*',
				// leaving the dashes. Example: "ABCD-EFGH" becomes "AB**-****". A text with fewer
				// than six non-dash characters is masked completely.
				for(int index = license.Length - 1,maskedCount = 0;index >= 0;index--) {
					char current = license[index];
					if(current != '-') {
						masked[index] = '*';
						maskedCount++;
					}
					if(maskedCount >= 6) {
						break;
					}
				}
				license = masked.ToString();
			}
			return license;
		}

		/// <summary>
		/// Hashes the text and looks the hash up in oemApplications. It returns true only if the
		/// current AppDomain's application name matches one of that entry's patterns. Any
		/// exception, including a suffix that fails to parse, gives false.
		/// </summary>
		internal static bool MatchesLicensedApp(string oemKeyText){
			try {
				if(StringUtil.Ts(oemKeyText)) {
					return false;
				}
				string hash = StringUtil.Ti(System.Security.Cryptography.SHA512.Create().ComputeHash(StringUtil.ya(oemKeyText)));
				if(!oemApplications.ContainsKey(hash)) {
					return false;
				}
				double version = 1.0;
				// The version is read from the second character after the last '_'. For "X_v2.0",
				// the text "2.0" gives 2.0, which is above 1.0, so no pattern is tried and the
				// method returns false. The parse uses the current culture.
				if(oemKeyText.LastIndexOf("_") > -1) {
					int separator = oemKeyText.LastIndexOf("_");
					version = System.Convert.ToDouble(oemKeyText.Substring(separator + 2,oemKeyText.Length - (separator + 2)));
				}
				string[] patterns = StringUtil.c((string)oemApplications[hash],true,",",true);
				if(patterns == null || patterns.Length == 0) {
					// An empty pattern list becomes "*", which matches every application name.
					patterns = new string[1]{ "*" };
				}
				if(version <= 1.0) {
					int?[] wildcardPositions = new int?[patterns.Length];
					string applicationName = System.AppDomain.CurrentDomain.SetupInformation.ApplicationName;
					for(int index = 0;index < patterns.Length;index++) {
						string pattern = patterns[index];
						if(wildcardPositions[index].HasValue == false) {
							wildcardPositions[index] = new int?(pattern.IndexOf("*"));
						}
						// A pattern with a '*' matches on the text before and after the first '*'.
						// For example, "App*.exe" matches "AppTool.exe". A pattern with no '*'
						// must equal the name exactly.
						if(wildcardPositions[index].Value > -1) {
							if(applicationName.StartsWith(pattern.Substring(0,wildcardPositions[index].Value)) && applicationName.EndsWith(pattern.Substring(wildcardPositions[index].Value + 1,pattern.Length - wildcardPositions[index].Value - 1))) {
								return true;
							}
						}else if(applicationName.Equals(pattern)) {
							return true;
						}
					}
				}
				return false;
			}catch {
				return false;
			}
		}

		internal static int ValidateSerial(string serial){
			int status = ValidateWithKey(13,serial);
			return status;
		}

		internal static int ValidateWithKey(int version,string serial){
			// A "\x0" terminator is appended before LicenseCrypto.a converts the serial. A null
			// serial reaches ValidateWithBytes as null.
			int status = ValidateWithBytes(version,serial != null ? LicenseCrypto.a(serial + "\x0") : null);
			return status;
		}

		/// <summary>
		/// Returns 18 for a null input. Otherwise it returns the status from LicenseCrypto.bh with
		/// the serial key, and when that is 0 it returns the result of the second check with 'K'.
		/// Zero means valid.
		/// </summary>
		internal static int ValidateWithBytes(int version,byte[] serialBytes){
			if(serialBytes == null) {
				return 18;
			}
			// Seventeen bytes, one more than ResolveLicense gives its key buffers. The key must
			// still fit, because LoadSerialKey copies it in.
			byte[] serialKey = new byte[17];
			GetSerialKey(serialKey);
			int status = LicenseCrypto.bh(serialBytes,serialKey,version);
			if(status == 0) {
				status = LicenseCrypto.C(serialBytes,'K');
			}
			return status;
		}

		internal static void CheckLicense(int version,System.Type type,string serial,bool unused,ref int daysLeft){ApplyLicense(version,type,serial,ref daysLeft);}

		/// <summary>
		/// A serial that validates sets licenseOwner and daysLeft directly. Otherwise the installed
		/// license is resolved, which throws if none is valid.
		/// </summary>
		internal static void ApplyLicense(int version,System.Type type,string serial,ref int daysLeft){
			int status = 18;
			byte[] serialBytes = serial != null ? LicenseCrypto.a(serial + "\x0") : null;
			if(serialBytes != null) {status = ValidateWithBytes(version,serialBytes);}
			if(status == 0) {
				string owner = LicenseCrypto.H(serial);
				licenseOwner = LicenseCrypto.N(owner);
				daysLeft = LicenseCrypto.C(serialBytes);
			}else {
				string licenseText = null;
				GetLicenseText(version,type,ref status,ref licenseText,true,false,ref daysLeft);
				// cachedLicense is taken only while it is still the empty string. If licenseText
				// is null at that point, cachedLicense becomes null and is never replaced later.
				if(@"".Equals(cachedLicense)) {
					cachedLicense = licenseText;
					licenseOwner = LicenseCrypto.N(cachedLicense);
				}
			}
		}

		/// <summary>
		/// Works like ApplyLicense but does not fall back to the installed license. It reports
		/// success as a bool and leaves daysLeft and cachedLicense untouched.
		/// </summary>
		internal static bool TryApplyLicense(int version,string serial){
			int status = 18;
			byte[] serialBytes = serial != null ? LicenseCrypto.a(serial + "\x0") : null;
			if(serialBytes != null) {status = ValidateWithBytes(version,serialBytes);}
			if(status == 0) {
				string owner = LicenseCrypto.H(serial);
				licenseOwner = LicenseCrypto.N(owner);
				return true;
			}
			return false;
		}

		internal static string GetSerialNumber(bool[] licenseFlag,bool[] isTrial,int[] statusCode){
			// Null arrays are swapped for one-element arrays, so the writes through index 0 below
			// always succeed.
			if(licenseFlag == null) {licenseFlag = new bool[1];}
			if(isTrial == null) {isTrial = new bool[1];}
			if(statusCode == null) {statusCode = new int[1];}
			string serial = cachedLicense;
			// The null checks on the arrays always fail here because of the swaps above, so the
			// condition holds and the license is resolved again rather than taken from
			// cachedLicense.
			if(serial == null || serial.Length == 0 || !(licenseFlag == null && isTrial == null && statusCode == null)) {
				string licenseText = null;
				int daysLeft = -1;
				licenseFlag[0] = false;
				// Uses version 13 with describe set to true. ResolveLicense throws when no valid
				// license is found, and the static constructor catches that.
				ResolveLicense(13,null,ref statusCode[0],ref licenseText,true,false,ref daysLeft,out isTrial[0]);
				serial = licenseText;
			}
			return serial;
		}

		/// <summary>
		/// Looks in a folder under the user profile first, then in the folder of the executing
		/// assembly. It returns null when neither file exists.
		/// </summary>
		private static string FindLicenseFile(){
			string path = null;
			{
				string profile = System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile);
				path = System.IO.Path.Combine(profile,string.Format(".evdefen/{0}","EvdeFen.ODBC.AzureAD.lic"));
				if(System.IO.File.Exists(path) == false) {path = null;}
			}
			if(path == null) {
				string codeBase = System.Reflection.Assembly.GetExecutingAssembly().CodeBase;
				// CodeBase is a URI, so it is turned into a local path and unescaped before the
				// directory is taken.
				string assemblyPath = System.Uri.UnescapeDataString(new System.Uri(codeBase).LocalPath);
				path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(assemblyPath),"EvdeFen.ODBC.AzureAD.lic");
				if(System.IO.File.Exists(path) == false) {path = null;}
			}
			string result = path;
			return result;
		}

		/// <summary>
		/// Reads one license entry from the file or from the registry key, then checks it against
		/// this node's activation value. It returns 0 on success. It returns 6 when the entry is
		/// missing, 7 when the first decoded byte is zero, 10 when byte 5 fails LicenseCrypto.L,
		/// and 8 when activation is missing or fails. On success it returns the result of
		/// LicenseCrypto.bh.
		/// </summary>
		private static int ReadLicenseEntry(string keyPath,byte[] key,string licenseFile,ref string licenseText,ref byte[] licenseBytes){
			byte[] activationBytes = null;
			System.Collections.Hashtable entries = null;
			byte[] nodeBytes = new byte[20];
			nodeBytes[0] = 42;
			int result = 0;
			if(licenseFile != null) {
				entries = new System.Collections.Hashtable();
				System.IO.StreamReader reader = System.IO.File.OpenText(licenseFile);
				try {
					// In the file, the key appears as a section header such as
					// "[HKEY_LOCAL_MACHINE\path]". Its name=value lines run until the first empty
					// line. Hashtable.Add throws if a name appears twice.
					keyPath = "[HKEY_LOCAL_MACHINE\\" + keyPath + "]";
					string line;
					while((line = reader.ReadLine()) != null) {
						if(line.Equals(keyPath)) {break;}
					}
					if(line == null) {return 6;}
					char[] quotes = new char[1]{ '"' };
					while((line = reader.ReadLine()) != null) {
						if(line.Length == 0) {break;}
						int separator = line.IndexOf("=");
						string name = line.Substring(0,separator);
						string entryValue = line.Substring(separator + 1);
						entries.Add(name.Trim(quotes),entryValue.Trim(quotes));
					}
				}finally {
					reader.Close();
				}
				if(entries.ContainsKey("@") == false) {return 6;}
				// The name "@" holds the key's default value, in the same way as the registry read
				// uses GetValue("").
				licenseText = (string)entries["@"];
				licenseBytes = ByteConverter.Q(licenseText + "\x0");
			}else {
				try {
					Microsoft.Win32.RegistryKey registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyPath);
					if(null == registryKey) {return 6;}
					object defaultValue = registryKey.GetValue("");
					if(defaultValue == null) {return 6;}
					licenseText = (string)defaultValue;
					licenseBytes = ByteConverter.Q((string)defaultValue + "\x0");
				}catch(System.Security.SecurityException securityException) {
					// A SecurityException is rethrown as a license exception. Every other registry
					// failure is reported as 6.
					throw LicenseExceptionFactory.w("LicenseException","Error reading registry: {0}",new object[1]{ securityException.Message });
				}catch(System.Exception) {
					return 6;
				}
			}
			LicenseCrypto.y(licenseBytes,0);
			if(licenseBytes[0] == 0) {return 7;}
			if(LicenseCrypto.L(licenseBytes[5]) == false) {return 10;}
			// When byte 5 passes LicenseCrypto.K, nodeBytes keeps the 42 marker and a zero second
			// byte. This marker later selects the node-less activation check.
			if(LicenseCrypto.K(licenseBytes[5])) {
				nodeBytes[0] = 42;
				nodeBytes[1] = 0;
			}else {
				nodeBytes = ByteConverter.Q(LicenseCrypto.d());
			}
			try {
				string nodeName = LicenseCrypto.X(nodeBytes,0,8);
				// A node name that starts with '*' is looked up under the single name "*".
				if(nodeName[0] == '*') {nodeName = "*";}
				object activation = null;
				if(entries != null) {
					activation = entries[nodeName];
				}else {
					activation = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyPath).GetValue(nodeName);
				}
				if(activation == null) {return 8;}
				activationBytes = ByteConverter.Q((string)activation + "\x0");
			}catch(System.Exception) {
				return 8;
			}
			if(nodeBytes[0] == 42) {
				result = LicenseCrypto.i(licenseBytes,null,activationBytes,key);
			}else {
				result = LicenseCrypto.i(licenseBytes,nodeBytes,activationBytes,key);
			}
			// Activation passes only when both LicenseCrypto.i and the check with 'K' return 0.
			// Either failure is reported as 8.
			if(result == 0) {result = LicenseCrypto.X(licenseBytes,'K');}
			if(result != 0) {return 8;}
			return LicenseCrypto.bh(licenseBytes);
		}

		/// <summary>
		/// Reads the base entry first. When byte 5 passes LicenseCrypto.I and bytes 6 and 7 do not
		/// hold the requested version, it reads the subkey named after the version. Example: for
		/// version 13 the base must hold '1','3'; otherwise "...\13" is tried. The second read
		/// replaces licenseText and licenseBytes.
		/// </summary>
		private static int ReadVersionedLicense(string keyPath,byte[] key,int version,string licenseFile,ref string licenseText,ref byte[] licenseBytes){
			int result = ReadLicenseEntry(keyPath,key,licenseFile,ref licenseText,ref licenseBytes);
			if(result != 0) {return result;}
			if(licenseBytes == null) {return result;}
			if(LicenseCrypto.I(licenseBytes[5]) == false) {return result;}
			// Bytes 6 and 7 are ASCII digits: 10*(b6-48)+(b7-48) turns '1','3' into 13.
			if(version == 10 * (licenseBytes[6] - 48) + (licenseBytes[7] - 48)) {return 0;}
			int previousResult = result;
			keyPath = keyPath + "\\" + version;
			result = ReadLicenseEntry(keyPath,key,licenseFile,ref licenseText,ref licenseBytes);
			if(result != 0) {
				// At this point the earlier result is 0, so a 5 from the versioned read reports
				// success.
				if(result == 5) {return previousResult;}
				return result;
			}
			if(LicenseCrypto.I(licenseBytes[5]) == false) {return 10;}
			if(version != 10 * (licenseBytes[6] - 48) + (licenseBytes[7] - 48)) {return 11;}
			return 0;
		}

		internal static string GetLicenseMessage(int version,System.Type type,ref int status){string licenseText = null;string message = GetLicenseText(version,type,ref status,ref licenseText,true);return message;}

		/// <summary>
		/// Encodes with the system default code page plus a terminator. It keeps only the first
		/// bytes up to the length returned by LicenseCrypto.y.
		/// </summary>
		internal static string ToAnsiString(string text){byte[] bytes = System.Text.Encoding.Default.GetBytes(text + "\x0");int length = LicenseCrypto.y(bytes,0);string result = System.Text.Encoding.Default.GetString(bytes,0,length);return result;}

		internal static string GetLicenseText(int version,System.Type type,ref int status,ref string licenseText,bool describe){string message = GetLicenseText(version,type,ref status,ref licenseText,describe,false);return message;}

		internal static string GetLicenseText(int version,System.Type type,ref int status,ref string licenseText,bool describe,bool connectionInfo){int daysLeft = -1;string message = GetLicenseText(version,type,ref status,ref licenseText,describe,connectionInfo,ref daysLeft);return message;}

		internal static string GetLicenseText(int version,System.Type type,ref int status,ref string licenseText,bool describe,bool connectionInfo,ref int daysLeft){bool isTrial;string message = ResolveLicense(version,type,ref status,ref licenseText,describe,connectionInfo,ref daysLeft,out isTrial);return message;}

		/// <summary>
		/// Tries the registry first and reads the .lic file only if that fails. On a bad status it
		/// throws, with a letter code equal to 'A' plus the status. Otherwise it sets daysLeft and
		/// isTrial and returns text chosen by describe and connectionInfo. It may also overwrite
		/// status.
		/// </summary>
		internal static string ResolveLicense(int version,System.Type type,ref int status,ref string licenseText,bool describe,bool connectionInfo,ref int daysLeft,out bool isTrial){
			string message = "";
			byte[] registryKey = new byte[16];
			GetRegistryKey(registryKey);
			daysLeft = -1;
			byte[] licenseBytes = null;
			string licenseFile = FindLicenseFile();
			status = ReadVersionedLicense("SOFTWARE\\EvdeFen\\RT\\CJDKA",registryKey,version,null,ref licenseText,ref licenseBytes);
			// The non-short-circuit '&' evaluates both operands, but neither has side effects.
			if((0 != status) & (licenseFile != null)) {
				status = ReadVersionedLicense("SOFTWARE\\EvdeFen\\RT\\CJDKA",registryKey,version,licenseFile,ref licenseText,ref licenseBytes);
			}
			if(licenseBytes != null && licenseBytes.Length > 5) {
				isTrial = LicenseCrypto.Y(licenseBytes[5]);
			}else {
				isTrial = false;
			}
			if(status != 0) {
				// For example, status 8 gives 'I' and status 9 gives 'J'. The message slots are
				// {0} product, {1} site, {2} mail, {3} code and {4} node id.
				char code = (char)(65 + status);
				string nodeId = LicenseCrypto.d();
				string productName = @"EvdeFen ODBC Driver for Azure Active Directory";
				string website = @"www.vendor.example";
				string email = @"support@vendor.example";
				switch(status) {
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
				throw LicenseExceptionFactory.w("LicenseException:" + code,message,new object[5]{ productName,website,email,code,nodeId });
			}
			// Characters 5 to 9 of the license text select an extra system check. The text must be
			// at least ten characters long, or Substring throws.
			if(licenseText.Substring(5,5).Equals(@"S1MAC")) {
				string versionMessage;
				if(CheckSystemVersion(out versionMessage) == false) {
					status = 2;
					char code = (char)(65 + status);
					if(string.IsNullOrEmpty(versionMessage) == false) {
						message = message + versionMessage;
						// message is still empty here, so only versionMessage is formatted. The
						// code 'C' (status 2) and the result of LicenseCrypto.d fill its {0} and
						// {1}.
						throw new System.Exception(string.Format(message,(object)code,(object)LicenseCrypto.d()));
					}else {
						throw LicenseExceptionFactory.w("LicenseException:" + code,"This license can not be used in a Server Operating System [code: {1} nodeid: {2}]",new object[3]{ "",code,LicenseCrypto.d() });
					}
				}
			}
			daysLeft = LicenseCrypto.C(licenseBytes);
			string result = "";
			if(describe == false) {
				if(LicenseCrypto.Y(licenseBytes[5]) == false) {
					result = licenseText;
				}else {
					// A trial license is reported with its day count, for example "EXPIRING TRIAL
					// [12 DAYS LEFT]".
					result = "EXPIRING TRIAL [" + daysLeft + " DAYS LEFT]";
				}
			}else {
				if(System.Environment.OSVersion.Platform == System.PlatformID.WinCE) {return null;}
				// In connection mode, status is reused to return the connection limit: 10 for a
				// trial license, otherwise three ASCII digits in bytes 7 to 9. For example
				// '0','2','5' gives 25. A license with 78 in byte 6 and digits in bytes 7 to 9
				// returns its text; anything else returns the free single-connection text.
				if(connectionInfo) {
					status = 0;
					if(LicenseCrypto.Y(licenseBytes[5])) {
						status = 10;
						return "[30 DAY TRIAL VERSION - " + status + " CONNECTION LIMIT]";
					}else if(licenseBytes[6] != 78) {
						return "[FREE SINGLE CONNECTION VERSION]";
					}else if(licenseBytes[7] < 48 || licenseBytes[7] > 57) {
						return "[FREE SINGLE CONNECTION VERSION]";
					}else if(licenseBytes[8] < 48 || licenseBytes[8] > 57) {
						return "[FREE SINGLE CONNECTION VERSION]";
					}else if(licenseBytes[9] < 48 || licenseBytes[9] > 57) {
						return "[FREE SINGLE CONNECTION VERSION]";
					}
					status = 100 * (licenseBytes[7] - 48) + 10 * (licenseBytes[8] - 48) + (licenseBytes[9] - 48);
					result = licenseText;
				}else if(LicenseCrypto.Y(licenseBytes[5])) {
					return null;
				}else if(LicenseCrypto.e(licenseBytes[5])) {
					// Pads the license text with spaces and a terminator. It encodes the result
					// with the 16-byte serial key into a 129-byte buffer and returns the first 128
					// bytes as text.
					byte[] serialKey = new byte[16];
					GetSerialKey(serialKey);
					byte[] encoded = new byte[129];
					string padded = licenseText + @"                                           " + "\x0";
					LicenseCrypto.i(encoded,ByteConverter.Q(padded),serialKey);
					result = LicenseCrypto.X(encoded,0,128);
				}else {
					return null;
				}
			}
			return result;
		}

		private static bool IsBlockedSerial(string serial){return false;}
		/// <summary>
		/// Decrypts one OEM entry with oemKey. Any failure gives an empty string, so that entry's
		/// pattern list is empty.
		/// </summary>
		private static string DecryptEntry(string encrypted){try {return StringUtil.yx(Cipher.c(StringUtil.yx(oemKey),encrypted));}catch {return @"";}}
	}

	/// <summary>
	/// A System.ComponentModel.License whose LicenseKey is built from a raw byte array.
	/// </summary>
	internal sealed class ByteLicense : System.ComponentModel.License {
		public byte[] KeyBytes;

		public ByteLicense(byte[] keyBytes){
			this.KeyBytes = keyBytes;
		}

		/// <summary>
		/// Returns an empty string when KeyBytes is null, including after Dispose. Otherwise it
		/// converts the whole array.
		/// </summary>
		public override string LicenseKey {
			get {
				string key;if(this.KeyBytes == null) {
					key = "";
				}else {
					key = LicenseCrypto.X(this.KeyBytes,0,this.KeyBytes.Length);
				}return key;}
		}

		public override void Dispose(){
			this.KeyBytes = null;
		}
	}
}
namespace Compression {
	internal static class ProductInfo {
		public static readonly string Version = "03.00.0000";
		public static readonly string ProtocolVersion = "03.50";
		public static readonly string BuildVersion = "24.0.9175";
		public static readonly string VendorName = "EvdeFen";
		public static readonly string VendorPrefix = ProductInfo.VendorName;
		public static readonly string ProviderNamespace = "AzureAD";
		public static readonly string SchemaVersion = "01.00.0000";
		public static readonly string ProviderShortName = "AzureAD";
		public static readonly string ProductName = "EvdeFen ODBC Driver for Azure Active Directory";
		public static readonly string ProductDisplayName = "EvdeFen ODBC Driver for Azure Active Directory";
		public static readonly string ServiceName = "Azure Active Directory";
		public static readonly string CompanyName = "EvdeFen";
		public static readonly string ConfigFileName = "evdefen.odbc.azuread.ini";
		public static readonly bool IsTrialBuild = false;
		public static readonly int LicenseStatusCode = -1;
		public static readonly System.Type ConnectionStringBuilderType = typeof (ZenraRa.AzureADConnectionStringBuilder);
		/// <summary>
		/// Built lazily with double-checked locking. The field is volatile, so a thread that sees
		/// it non-null also sees the finished dictionary.
		/// </summary>
		private static volatile System.Collections.Generic.Dictionary<string,bool> reservedKeywords = null;
		private static object reservedKeywordsLock = new object();
		public static readonly string[] SecretPropertyNames = new string[9]{ "FirewallPassword", "OAuthAccessToken", "OAuthClientSecret", "OAuthJWTCert", "OAuthJWTCertPassword", "OAuthRefreshToken", "OAuthVerifier", "ProxyPassword", "SSLServerCert" };

		static ProductInfo(){
			Localization.s("en");
		}

		public static string[] GetConnectionStringProperties () {
			// Returns a new array on every call, so callers may change it freely. The names are
			// lowercase and in alphabetical order.
			return new string[131]{ "allownormalizebitasbool", "allowreadonlycolumnsinupdate", "appendzerosuffixtodecimal", "booleanasbit", "booleancolumnsize", "cachecommandtimeout", "cachedbhaspoolingenabled", "cacheoptions", "cacheschema", "cachestatusconnection", "cachestatusprovider", "cachetransactionsize", "charset", "checkpromptmode", "class", "clientculture", "connecttimeout", "contentbidiformatstr", "convertdatetimetogmt", "culture", "customizeddefaultcatalogname", "customizeddefaultschemaname", "customizedlog", "database", "datestringformat", "datetimestringformat", "dbtable", "defaultbinarysize", "defaultcolumnsize", "defaultdecimalprecision", "defaultdecimalscale", "defaultlongvarcharcolumnsize", "defaulttimestampscale", "disabletelemetry", "driver", "driverconfigonly", "emptydatevalue", "enabledscripttypes", "enableexecspschemaonlyquery", "enableloosecriteriaevaluation", "enablemultipesyncs", "enablepowerbicriteriamodifier", "encalgo", "enciv", "enckey", "enckeylen", "excludeembeddedschemas", "executestoredprocforschema", "fetchsize", "hideconnectionstringinlog", "hidecustomerdatainexceptions", "hideproperties", "identifierquotestring", "ignoretypeerrors", "ignoretypes", "includesynonyms", "invariantdecimalstring", "jar", "javatruststorepassword", "javatruststorepath", "javatruststoreprovider", "javatruststoretype", "jdbcdriverclassname", "jdbcurl", "logprefix", "maxbinarysize", "maxkeycolumnsize", "maxprecision", "maxthreads", "metadatabidiformatstr", "metadatasources", "minimumdatetime", "oauthencryptkey", "oauthrefreshcontext", "odadriverclass", "odajndiname", "odapassword", "odapropertyconfigid", "odaurl", "odauser", "oemkey", "password", "pli", "preferreddateformats", "preferredtimeformats", "preloaddatalocation", "prompt", "providerpermissions", "pwd", "query", "querycache", "remarksreporting", "replaceinvaliddateswithnull", "replaceinvalidtypeswithnull", "replaceinvalidvalueswithnull", "replicateignoredeletederrors", "replicateinterval", "replicatestartdate", "reportmetadataexceptions", "returncatalog", "returnschema", "returnviewsastables", "schemacacheduration", "scope", "selectmethod", "serialization.format", "setbigstringtryclob", "sqldbmsname", "sslcert", "supportaccesslinkedmode", "supportenhancedsql", "supportnativedatatype", "supportscatalogsintabledefinitions", "supportsschemasintabledefinitions", "testpooledconnection", "throwskeynotfound", "timestringformat", "tokenstorecontext", "transactionasbatch", "uid", "url", "usecacheinaccesslinkedmode", "usecolumnlabelascolumnname", "useinternalsecurityapi", "useplatformsslvalidator", "user", "useragent", "username", "userviewsschemaname", "validatestoredprocedureparameters", "webservertimeout" };
		}
		/// <summary>
		/// The lookup is case-insensitive because the name is lowercased first. A null name throws.
		/// </summary>
		public static bool IsReservedKeyword (string name) {
			if(reservedKeywords != null) {
				return reservedKeywords.ContainsKey(name.ToLower());
			}else {
				lock (reservedKeywordsLock) {
					if(reservedKeywords != null) {return reservedKeywords.ContainsKey(name.ToLower());}
					if(reservedKeywords == null) {
						// The set is filled completely before it is published to the shared field,
						// so a reader without the lock never sees a half-built dictionary.
						System.Collections.Generic.Dictionary<string,bool> set = new System.Collections.Generic.Dictionary<string,bool>();
						set.Add("oauth",true);
						set.Add("count",true);
						set.Add("limit",true);
						set.Add("like",true);
						set.Add("select",true);
						set.Add("insert",true);
						set.Add("update",true);
						set.Add("delete",true);
						reservedKeywords = set;
					}
					return reservedKeywords.ContainsKey(name.ToLower());
				}
			}
		}
		/// <summary>
		/// Asks for the described license text for version 13. Any failure, including a missing
		/// license, gives an empty string.
		/// </summary>
		public static string GetLicenseDescription () {
			try {
				int status = 0;
				string description = LicenseManager.GetLicenseMessage(13,typeof (ProductInfo),ref status);return description;
			}catch (System.Exception) {
				return "";}
		}
	}
}
