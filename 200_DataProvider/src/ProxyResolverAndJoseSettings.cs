/*
 * Gathers Windows helpers and JWE, JWS and JWT settings holders. DeviceRecord is a plain value
 * record with field-wise equality. DnsHelper and RegistryReader read name servers and other values
 * from the registry. WinHttpProxyResolver asks WinHTTP for a URL's proxy, either through the
 * user's auto-config script or through auto-detection, and waits on a native callback that writes
 * static fields. JweSettings and JwsSettings expose their configuration through a keyed
 * GetSettingValue that reads on a bare key and writes otherwise. JwtSettings owns one forwarding
 * subclass of each and routes each key to the JWE side, the JWS side, both, or its own fields.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Microsoft.Win32;
using nsoftware.Sys.Internal.Public;

namespace DataProvider
{
	/// <summary>
	/// Describes one device through seven public fields that the constructor fills in parameter
	/// order; nothing stops callers from changing them afterwards.
	/// </summary>
	internal sealed class DeviceRecord
	{
		public DeviceRecord(int number, string description, string vendor, bool isActive, string kind, string model, string serialNumber)
		{
			this.Number = number;
			this.Description = description;
			this.Vendor = vendor;
			this.IsActive = isActive;
			this.Kind = kind;
			this.Model = model;
			this.SerialNumber = serialNumber;
		}

		/// <summary>
		/// Leaves out Description and IsActive; for example number 3, kind "Camera", model "M1",
		/// serial "42", vendor "V" gives "3: Camera(M1, s/n: 42, V)".
		/// </summary>
		public override string ToString()
		{
			return this.Number + ": " + this.Kind + "(" + this.Model + ", s/n: " + this.SerialNumber + ", " + this.Vendor + ")";
		}

		/// <summary>
		/// Two records are equal only when all seven fields match, with strings compared by value;
		/// null or any other type gives false.
		/// </summary>
		public override bool Equals(object obj)
		{
			DeviceRecord other = obj as DeviceRecord;
			bool result;
			if (other == null)
			{
				result = false;
			}
			else
			{
				result = (this.Number == other.Number && this.Description == other.Description && this.Vendor == other.Vendor && this.IsActive == other.IsActive && this.Kind == other.Kind && this.Model == other.Model && this.SerialNumber == other.SerialNumber);
			}
			return result;
		}

		public override int GetHashCode()
		{
			// XORs the hashes of all seven fields, so records that Equals calls equal get equal
			// hashes; since the fields are public, changing one after the record is stored as a
			// dictionary key changes its hash.
			return this.Number.GetHashCode() ^ this.Description.GetHashCode() ^ this.Vendor.GetHashCode() ^ this.IsActive.GetHashCode() ^ this.Kind.GetHashCode() ^ this.Model.GetHashCode() ^ this.SerialNumber.GetHashCode();
		}

		public int Number;

		public string Description;

		public string Vendor;

		public bool IsActive;

		public string Kind;

		public string Model;

		public string SerialNumber;
	}

	/// <summary>
	/// Carries a numeric code and a completion flag for an event; nothing shown here sets them.
	/// </summary>
	internal sealed class StatusEventArgs : EventArgs
	{
		public int Code;

		public bool IsComplete;
	}

	internal sealed class DnsHelper
	{
		/// <summary>
		/// Reads NameServer under HKEY_LOCAL_MACHINE at keyPath and falls back to DhcpNameServer
		/// when the first is empty or missing, since both reads default to ""; when both are absent
		/// the result is "".
		/// </summary>
		public static string ReadDnsServer(string keyPath)
		{
			RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(keyPath);
			string text = (string)registryKey.GetValue("NameServer", "");
			if (text.Length == 0)
			{
				text = (string)registryKey.GetValue("DhcpNameServer", "");
			}
			registryKey.Close();
			return text;
		}

		public static string GetSystemDnsServer()
		{
			return SystemIPHlpAPI.GetDnsServer();
		}

		public static void QueryDnsRecords(string name, int recordType, CDNSAPIDLL.DNSEntryCallback callback)
		{
			CDNSAPIDLL.GetDNSRecords(name, recordType, callback);
		}
	}

	internal sealed class RegistryReader
	{
		/// <summary>
		/// Reads from HKEY_CURRENT_USER and returns an empty string instead of failing.
		/// </summary>
		public static string ReadUserRegistryValue(string subKey, string valueName)
		{
			return RegistryReader.ReadRegistryValue(Registry.CurrentUser, subKey, valueName);
		}

		/// <summary>
		/// A missing subkey gives string.Empty, and so does any exception while reading; a
		/// non-string value comes back as its ToString text, so a DWORD of 5 becomes "5".
		/// </summary>
		private static string ReadRegistryValue(RegistryKey root, string subKey, string valueName)
		{
			RegistryKey registryKey = root.OpenSubKey(subKey);
			string result;
			if (registryKey == null)
			{
				result = string.Empty;
			}
			else
			{
				try
				{
					// The string.Empty default covers a value name that is absent under an
					// existing key.
					result = registryKey.GetValue(valueName, string.Empty).ToString();
				}
				catch (Exception)
				{
					result = string.Empty;
				}
			}
			return result;
		}

		/// <summary>
		/// Returns true only when DynamicDaylightTimeDisabled holds exactly 1; a missing key or
		/// value gives false, and the key is closed only when it was opened.
		/// </summary>
		public static bool IsDaylightTimeDisabled()
		{
			RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Control\\TimeZoneInformation");
			bool result = false;
			if (registryKey != null)
			{
				result = ((int)registryKey.GetValue("DynamicDaylightTimeDisabled", 0) == 1);
				registryKey.Close();
			}
			return result;
		}
	}

	/// <summary>
	/// Resolves the proxy for a URL through winhttp.dll. Because callbackCompleted and
	/// resolvedProxy are static, overlapping calls to ResolveProxy share and overwrite the same
	/// result.
	/// </summary>
	internal sealed class WinHttpProxyResolver
	{
		/// <summary>
		/// Each binding sets SetLastError, so a failure code stays readable through
		/// Marshal.GetLastWin32Error right after the call.
		/// </summary>
		[DllImport("winhttp.dll", EntryPoint = "WinHttpGetIEProxyConfigForCurrentUser", SetLastError = true)]
		private static extern bool GetIEProxyConfigForCurrentUser(ref WinHttpProxyResolver.CurrentUserProxyConfig config);

		[DllImport("Winhttp.dll", EntryPoint = "WinHttpOpen", SetLastError = true)]
		private static extern IntPtr Open(string userAgent, uint accessType, [MarshalAs(UnmanagedType.LPWStr)] string proxyName, [MarshalAs(UnmanagedType.LPWStr)] string proxyBypass, uint flags);

		[DllImport("winhttp.dll", EntryPoint = "WinHttpGetProxyForUrl", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern bool GetProxyForUrl(IntPtr session, [MarshalAs(UnmanagedType.LPWStr)] string url, ref WinHttpProxyResolver.AutoProxyOptions options, out WinHttpProxyResolver.ProxyInfo proxyInfo);

		[DllImport("winhttp.dll", EntryPoint = "WinHttpCloseHandle", SetLastError = true)]
		private static extern bool CloseHandle(IntPtr handle);

		[DllImport("winhttp.dll", EntryPoint = "WinHttpCreateProxyResolver", SetLastError = true)]
		private static extern uint CreateProxyResolver(IntPtr session, ref IntPtr resolver);

		[DllImport("winhttp.dll", EntryPoint = "WinHttpGetProxyForUrlEx", SetLastError = true)]
		private static extern bool GetProxyForUrlEx(IntPtr resolver, [MarshalAs(UnmanagedType.LPWStr)] string url, ref WinHttpProxyResolver.AutoProxyOptions options, IntPtr context);

		[DllImport("winhttp.dll", EntryPoint = "WinHttpGetProxyResult", SetLastError = true)]
		private static extern uint GetProxyResult(IntPtr resolver, out WinHttpProxyResolver.ProxyResult result);

		/// <summary>
		/// Native code keeps only a pointer to the delegate, so the managed delegate must stay
		/// reachable while a callback can still arrive; ResolveProxy ensures this with
		/// GC.KeepAlive.
		/// </summary>
		[DllImport("winhttp.dll", EntryPoint = "WinHttpSetStatusCallback", SetLastError = true)]
		private static extern IntPtr SetStatusCallback(IntPtr handle, WinHttpProxyResolver.StatusCallbackDelegate callback, uint notificationFlags, uint reserved);

		/// <summary>
		/// Runs when WinHTTP reports on the resolver handle. It reads the result, formats the first
		/// entry into resolvedProxy, closes the resolver handle and only then sets
		/// callbackCompleted, so the polling thread never reads a half-written result.
		/// </summary>
		private static void OnStatusCallback(IntPtr handle, IntPtr context, uint status, IntPtr statusInfo, uint statusInfoLength)
		{
			WinHttpProxyResolver.ProxyResult proxyResult = default(WinHttpProxyResolver.ProxyResult);
			try
			{
				WinHttpProxyResolver.GetProxyResult(handle, out proxyResult);
				// An empty result leaves resolvedProxy at the "" that ResolveProxy set before
				// starting.
				if (proxyResult.EntryCount != 0u)
				{
					// Entries points at an unmanaged array, and only its first element is
					// marshalled; later entries are ignored.
					WinHttpProxyResolver.ProxyResultEntry entry = (WinHttpProxyResolver.ProxyResultEntry)Marshal.PtrToStructure(proxyResult.Entries, typeof(WinHttpProxyResolver.ProxyResultEntry));
					// Scheme 0 leaves resolvedProxy untouched, so the caller gets the empty value
					// set before the lookup started.
					int scheme = (int)entry.Scheme;
					// Scheme 1, 2 or 3 with host "gw" and port 3128 gives "PROXY gw:3128"; any
					// value above 3 gives "SOCKS gw:3128" instead.
					switch (scheme)
					{
					case 0:
						break;
					case 1:
					case 2:
					case 3:
						WinHttpProxyResolver.resolvedProxy = string.Concat(new object[]
						{
							"PROXY ",
							entry.HostName,
							":",
							(short)entry.Port
						});
						break;
					default:
						WinHttpProxyResolver.resolvedProxy = string.Concat(new object[]
						{
							"SOCKS ",
							entry.HostName,
							":",
							(short)entry.Port
						});
						break;
					}
				}
			}
			finally
			{
				// The callback owns the resolver handle and releases it; ResolveProxy closes only
				// the session.
				if (handle != IntPtr.Zero)
				{
					WinHttpProxyResolver.CloseHandle(handle);
					handle = IntPtr.Zero;
				}
			}
			// Set last, after the handle is closed and the result is stored, because the waiting
			// loop in ResolveProxy returns as soon as it sees true.
			WinHttpProxyResolver.callbackCompleted = true;
		}

		/// <summary>
		/// Returns a proxy string for url, or "" when none is found or any setup step fails. The
		/// user's auto-config URL chooses between a script-based lookup and auto-detection. An
		/// asynchronous lookup through a resolver is tried first, and the synchronous
		/// GetProxyForUrl is used only when no resolver could be created.
		/// </summary>
		public static string ResolveProxy(string url, TextBuilder log)
		{
			WinHttpProxyResolver.CurrentUserProxyConfig config = default(WinHttpProxyResolver.CurrentUserProxyConfig);
			string text = "";
			try
			{
				// The return value is not checked; a failed call leaves AutoConfigUrl null, which
				// the later test treats the same as an empty URL, and an exception also leads to
				// auto-detection.
				WinHttpProxyResolver.GetIEProxyConfigForCurrentUser(ref config);
				text = config.AutoConfigUrl;
			}
			catch (Exception)
			{
				text = "";
			}
			WinHttpProxyResolver.AutoProxyOptions options = default(WinHttpProxyResolver.AutoProxyOptions);
			WinHttpProxyResolver.ProxyInfo proxyInfo = default(WinHttpProxyResolver.ProxyInfo);
			IntPtr session = IntPtr.Zero;
			try
			{
				// A configured script URL selects the first branch, which puts that address in
				// AutoConfigUrl with AutoDetectFlags 0; otherwise AutoConfigUrl stays empty,
				// AutoDetectFlags is set and automatic logon is allowed.
				if (text != null && text.Length > 0)
				{
					log.C("System AutoConfigURL: " + text);
					session = WinHttpProxyResolver.Open("", 0u, null, null, 268435456u);
					options.Flags = 2u;
					options.AutoConfigUrl = text;
					options.AutoDetectFlags = 0u;
					options.AutoLogonIfChallenged = false;
					options.ReservedValue = IntPtr.Zero;
					options.ReservedFlags = 0u;
				}
				else
				{
					session = WinHttpProxyResolver.Open("", 1u, null, null, 0u);
					options.Flags = 1u;
					options.AutoConfigUrl = "";
					options.AutoDetectFlags = 3u;
					options.AutoLogonIfChallenged = true;
					options.ReservedValue = IntPtr.Zero;
					options.ReservedFlags = 0u;
				}
				// When the session cannot be opened, everything below is skipped and the method
				// ends with "".
				if (session != IntPtr.Zero)
				{
					IntPtr resolver = IntPtr.Zero;
					// The status code is ignored; a resolver that is still zero is the only
					// failure signal and sends the call down the synchronous path.
					WinHttpProxyResolver.CreateProxyResolver(session, ref resolver);
					if (resolver != IntPtr.Zero)
					{
						WinHttpProxyResolver.StatusCallbackDelegate callback = new WinHttpProxyResolver.StatusCallbackDelegate(WinHttpProxyResolver.OnStatusCallback);
						// The callback is registered before the lookup starts so that a completion
						// arriving right away is not missed.
						WinHttpProxyResolver.SetStatusCallback(resolver, callback, 18874368u, 0u);
						// Both statics are reset before GetProxyForUrlEx, because the callback may
						// run on another thread as soon as the lookup starts, and a later reset
						// could erase its result.
						WinHttpProxyResolver.callbackCompleted = false;
						WinHttpProxyResolver.resolvedProxy = "";
						if (WinHttpProxyResolver.GetProxyForUrlEx(resolver, url, ref options, IntPtr.Zero))
						{
							// The thread polls every 10 ms for at most five seconds. After a
							// timeout the method still returns resolvedProxy, which was cleared
							// before the lookup started.
							DateTime deadline = DateTime.Now.AddSeconds(5.0);
							while (!WinHttpProxyResolver.callbackCompleted && DateTime.Now < deadline)
							{
								Thread.Sleep(10);
							}
							// Keeps the delegate alive until after the wait; without this it could
							// be collected while WinHTTP still holds its pointer.
							GC.KeepAlive(callback);
							if (!WinHttpProxyResolver.callbackCompleted)
							{
								log.q("\r\nError: PACURL timeout");
							}
							return WinHttpProxyResolver.resolvedProxy;
						}
					}
					else if (WinHttpProxyResolver.GetProxyForUrl(session, url, ref options, out proxyInfo) && proxyInfo.AccessType == 3u && proxyInfo.ProxyServer.Length > 0)
					{
						// Accepts the synchronous result only when AccessType equals 3 and
						// ProxyServer is non-empty, and returns the server text as WinHTTP gave
						// it, without the PROXY or SOCKS prefix that the callback path adds.
						log.q("\r\nFound proxy for \"" + url + "\". Proxy server: " + proxyInfo.ProxyServer);
						return proxyInfo.ProxyServer;
					}
					// Reached when the asynchronous lookup could not be started or the synchronous
					// lookup produced nothing usable.
					log.q("\r\nDid not find proxy for \"" + url + "\".");
					return "";
				}
			}
			finally
			{
				// Runs on every exit from the try, including the early returns, so the session
				// handle is always released once it was opened.
				if (session != IntPtr.Zero)
				{
					WinHttpProxyResolver.CloseHandle(session);
					session = IntPtr.Zero;
				}
			}
			// Reached only when opening the session returned a zero handle.
			return "";
		}

		/// <summary>
		/// Written by OnStatusCallback and polled by ResolveProxy, possibly on different threads.
		/// </summary>
		private static bool callbackCompleted = false;

		/// <summary>
		/// Holds the formatted result of the last completed callback; "" means no proxy was found.
		/// </summary>
		private static string resolvedProxy = "";

		/// <summary>
		/// C# structs use sequential layout by default, so the field order here and in the structs
		/// below must match the native structures the calls fill in.
		/// </summary>
		private struct ProxyInfo
		{
			public uint AccessType;

			[MarshalAs(UnmanagedType.LPWStr)]
			public string ProxyServer;

			[MarshalAs(UnmanagedType.LPWStr)]
			public string ProxyBypass;
		}

		private struct ProxyResult
		{
			public uint EntryCount;

			public IntPtr Entries;
		}

		private struct ProxyResultEntry
		{
			/// <summary>
			/// An unannotated bool is marshalled as a four-byte Win32 BOOL, which keeps the later
			/// fields at the offsets the native layout expects.
			/// </summary>
			public bool UseProxy;

			public bool IsDirect;

			public uint Scheme;

			[MarshalAs(UnmanagedType.LPWStr)]
			public string HostName;

			public uint Port;
		}

		/// <summary>
		/// Must match the native status callback signature exactly, or the marshalled call will
		/// read its arguments wrongly.
		/// </summary>
		private delegate void StatusCallbackDelegate(IntPtr handle, IntPtr context, uint status, IntPtr statusInfo, uint statusInfoLength);

		private struct AutoProxyOptions
		{
			public uint Flags;

			public uint AutoDetectFlags;

			[MarshalAs(UnmanagedType.LPWStr)]
			public string AutoConfigUrl;

			public IntPtr ReservedValue;

			public uint ReservedFlags;

			public bool AutoLogonIfChallenged;
		}

		private struct CurrentUserProxyConfig
		{
			[MarshalAs(UnmanagedType.Bool)]
			public bool AutoDetect;

			[MarshalAs(UnmanagedType.LPWStr)]
			public string AutoConfigUrl;

			[MarshalAs(UnmanagedType.LPWStr)]
			public string ProxyServer;

			[MarshalAs(UnmanagedType.LPWStr)]
			public string ProxyBypass;
		}
	}

	/// <summary>
	/// Holds the settings and per-message state for one JWE operation. Configuration values such as
	/// PBES2Count survive ResetSettings, while buffers, keys, key length and encryption mode are
	/// cleared. Report calls reach the listener only when it is a ProtocolListener; otherwise they
	/// are dropped.
	/// </summary>
	internal class JweSettings : ByteConstants
	{
		public JweSettings(object listener, object owner) : base(owner)
		{
			// A listener of any other type leaves eventListener null, which turns every Report
			// method of this class into a no-op.
			if (listener is ProtocolListener)
			{
				this.eventListener = (ProtocolListener)listener;
			}
			// ResetState runs first, and the configuration defaults are set after it because
			// ResetState never touches them.
			this.ResetState();
			this.closeInputStream = true;
			this.closeOutputStream = true;
			this.serializationMethod = 0;
			this.keyEncoding = 0;
			// These defaults repeat the field initializers, so a salt length of 16 and a count of
			// 1000 apply from construction onward.
			this.pbes2SaltLength = 16;
			this.pbes2Count = 1000;
			this.strictValidation = false;
			this.keyAssigned = false;
		}

		public void SetHeaderValue(string value)
		{
			this.protocolState.M.B(value);
		}

		/// <summary>
		/// Passes the name stored in protocolState.M through ParseCompressionAlgorithm, so a stored
		/// name other than empty or "DEF" throws when read.
		/// </summary>
		public int GetCompressionAlgorithm()
		{
			string a = this.protocolState.M.A();
			return this.ParseCompressionAlgorithm(a);
		}

		/// <summary>
		/// Code 0 stores an empty name and 1 stores "DEF"; any other code throws ArchiveException
		/// 102 before protocolState is touched.
		/// </summary>
		public void SetCompressionAlgorithm(int algorithm)
		{
			string value = this.GetCompressionName(algorithm);
			this.protocolState.M.U(value);
		}

		/// <summary>
		/// SetKeyLength and SetEncryptionMode keep their own copy and also pass the value to
		/// protocolState.M; ResetState zeroes both copies held here.
		/// </summary>
		public void SetKeyLength(int length)
		{
			this.keyLength = length;
			this.protocolState.M.m(length);
		}

		public void SetEncryptionMode(int mode)
		{
			this.encryptionMode = mode;
			this.protocolState.M.T(mode);
		}

		public void AddRecipient(string recipient)
		{
			this.recipients.C(recipient);
		}

		public void SetPayload(byte[] data)
		{
			this.payload.SetBytes(data);
		}

		public void ResetSettings()
		{
			this.ResetState();
		}

		/// <summary>
		/// A bare key reads the current value as text, and a key that carries a value writes it and
		/// returns "". For example, a bare "PBES2Count" gives "1000" by default, and booleans read
		/// back as "True" or "False". Keys not matched here go to the base class.
		/// </summary>
		protected internal override string GetSettingValue(ConfigEntry entry)
		{
			string result;
			if (entry.KeyIs("SerializationMethod"))
			{
				if (entry.IsBareKey())
				{
					result = string.Concat(this.serializationMethod);
				}
				else
				{
					this.serializationMethod = entry.GetInt();
					result = "";
				}
			}
			else if (entry.KeyIs("PBES2Count"))
			{
				if (entry.IsBareKey())
				{
					result = string.Concat(this.pbes2Count);
				}
				else
				{
					this.pbes2Count = entry.GetInt();
					result = "";
				}
			}
			else if (entry.KeyIs("PBES2SaltLength"))
			{
				if (entry.IsBareKey())
				{
					result = string.Concat(this.pbes2SaltLength);
				}
				else
				{
					this.pbes2SaltLength = entry.GetInt();
					result = "";
				}
			}
			else if (entry.KeyIs("CloseInputStreamAfterProcess"))
			{
				if (entry.IsBareKey())
				{
					result = string.Concat(this.closeInputStream);
				}
				else
				{
					this.closeInputStream = entry.GetBoolean();
					result = "";
				}
			}
			else if (entry.KeyIs("CloseOutputStreamAfterProcess"))
			{
				if (entry.IsBareKey())
				{
					result = string.Concat(this.closeOutputStream);
				}
				else
				{
					this.closeOutputStream = entry.GetBoolean();
					result = "";
				}
			}
			else if (entry.KeyIs("CompressionAlgorithm"))
			{
				if (entry.IsBareKey())
				{
					result = string.Concat(this.GetCompressionAlgorithm());
				}
				else
				{
					// Goes through SetCompressionAlgorithm, so a written value other than 0 or 1
					// throws ArchiveException 102.
					this.SetCompressionAlgorithm(entry.GetInt());
					result = "";
				}
			}
			else if (entry.KeyIs("PartyUInfo"))
			{
				if (entry.IsBareKey())
				{
					result = this.protocolState.M.m();
				}
				else
				{
					// PartyUInfo and PartyVInfo are written with GetRawValue rather than GetInt or
					// GetValue, and are read back from protocolState.M rather than from a field.
					this.protocolState.M.j(entry.GetRawValue());
					result = "";
				}
			}
			else if (entry.KeyIs("PartyVInfo"))
			{
				if (entry.IsBareKey())
				{
					result = this.protocolState.M.q();
				}
				else
				{
					this.protocolState.M.C(entry.GetRawValue());
					result = "";
				}
			}
			else if (entry.KeyIs("StrictValidation"))
			{
				if (entry.IsBareKey())
				{
					result = string.Concat(this.strictValidation);
				}
				else
				{
					this.strictValidation = entry.GetBoolean();
					result = "";
				}
			}
			else if (entry.KeyIs("KeyEncoding"))
			{
				if (entry.IsBareKey())
				{
					result = string.Concat(this.keyEncoding);
				}
				else
				{
					this.keyEncoding = entry.GetInt();
					result = "";
				}
			}
			else
			{
				// RawHeader can only be read; writing it falls through to the base class like any
				// unknown key.
				if (!entry.KeyIs("RawHeader") || !entry.IsBareKey())
				{
					return base.GetSettingValue(entry);
				}
				result = (this.protocolState.M.ToString() ?? "");
			}
			return result;
		}

		/// <summary>
		/// Clears per-message state: protocol state, buffers, recipients, keys, stream flags, key
		/// length and encryption mode. The configuration fields and keyAssigned are left as they
		/// are.
		/// </summary>
		private void ResetState()
		{
			this.protocolState.W();
			this.encryptedKey.s();
			this.initVector.s();
			this.cipherText.s();
			this.authTag.s();
			this.payload.Clear();
			this.recipients.s();
			this.keyList.Clear();
			this.processed = false;
			this.hasInputStream = false;
			this.hasOutputStream = false;
			this.certStore = null;
			this.keyLength = 0;
			this.encryptionMode = 0;
		}

		/// <summary>
		/// Maps 0 to an empty name and 1 to "DEF"; ParseCompressionAlgorithm is its inverse.
		/// </summary>
		private string GetCompressionName(int algorithm)
		{
			string result;
			if (algorithm == 0)
			{
				result = "";
			}
			else
			{
				if (algorithm != 1)
				{
					throw new ArchiveException(102, "Unsupported compression algorithm.");
				}
				result = "DEF";
			}
			return result;
		}

		private int ParseCompressionAlgorithm(string name)
		{
			// The name is copied into a TextBuilder before the tests; an x() result of 0 or less
			// counts as no compression and gives 0.
			TextBuilder textBuilder = new TextBuilder();
			textBuilder.C(name);
			int result;
			if (textBuilder.x() <= 0)
			{
				result = 0;
			}
			else
			{
				if (!textBuilder.Ns("DEF"))
				{
					throw new ArchiveException(102, "Unsupported compression algorithm.");
				}
				result = 1;
			}
			return result;
		}

		/// <summary>
		/// Each Report method forwards to eventListener and does nothing when it is null; the
		/// forwarding subclass overrides all three.
		/// </summary>
		public override void ReportError(int code, string message)
		{
			if (this.eventListener != null)
			{
				this.eventListener.P(code, message);
			}
		}

		public virtual void ReportWarning(string source, string message)
		{
			if (this.eventListener != null)
			{
				this.eventListener.t(source, message);
			}
		}

		public virtual void ReportEvent(string source, string message, int level)
		{
			if (this.eventListener != null)
			{
				this.eventListener.P(source, message, level);
			}
		}

		private bool processed = false;

		private int encryptionMode = 0;

		private int keyLength = 0;

		private bool closeInputStream = true;

		private bool closeOutputStream = true;

		private int keyEncoding = 0;

		private int serializationMethod = 0;

		/// <summary>
		/// Paired with pbes2Count as the values read and written through the PBES2SaltLength and
		/// PBES2Count keys.
		/// </summary>
		private int pbes2SaltLength = 16;

		private int pbes2Count = 1000;

		private bool strictValidation = false;

		/// <summary>
		/// Reached through its M member for the header, compression, key length, encryption mode
		/// and the PartyUInfo and PartyVInfo values.
		/// </summary>
		private JweProtocolState protocolState = new JweProtocolState();

		private TextBuilder encryptedKey = new TextBuilder();

		private TextBuilder initVector = new TextBuilder();

		private TextBuilder cipherText = new TextBuilder();

		private TextBuilder authTag = new TextBuilder();

		private TextBuffer payload = new TextBuffer();

		private TextBuilder recipients = new TextBuilder();

		private bool keyAssigned = false;

		private CertStoreSettings certStore = null;

		private ItemList keyList = new ItemList();

		private bool hasInputStream = false;

		private bool hasOutputStream = false;

		private StreamWrapper inputStream = null;

		private StreamWrapper outputStream = null;

		protected internal ProtocolListener eventListener = null;
	}

	/// <summary>
	/// Sends reports to a LogSink2 instead of the ProtocolListener. The overrides never call the
	/// base methods, so even when the listener is both types only logSink receives reports, and
	/// when it is not a LogSink2 they are dropped.
	/// </summary>
	internal sealed class ForwardingJweSettings : JweSettings
	{
		public ForwardingJweSettings(object listener, object owner) : base(listener, owner)
		{
			if (listener is LogSink2)
			{
				this.logSink = (LogSink2)listener;
			}
		}

		public override void ReportError(int code, string message)
		{
			if (this.logSink != null)
			{
				this.logSink.JP(code, message);
			}
		}

		public override void ReportWarning(string source, string message)
		{
			if (this.logSink != null)
			{
				this.logSink.Jc(source, message);
			}
		}

		public override void ReportEvent(string source, string message, int level)
		{
			if (this.logSink != null)
			{
				this.logSink.hL(source, message, level);
			}
		}

		private LogSink2 logSink;
	}

	/// <summary>
	/// Holds the settings and per-message state for one JWS operation, in the same bare-key-reads,
	/// valued-key-writes style as JweSettings. Certificate and issuer data live in protocolState.P,
	/// and report calls reach the listener only when it is a JwsListener.
	/// </summary>
	internal class JwsSettings : ByteConstants
	{
		public JwsSettings(object listener, object owner) : base(owner)
		{
			if (listener is JwsListener)
			{
				this.eventListener = (JwsListener)listener;
			}
			this.ResetState();
			this.serializationType = 0;
			this.keyEncoding = 0;
			// SSLSecurityFlags defaults to 16 and ValidateCertChain to true; ResetState keeps
			// both.
			this.sslSecurityFlags = 16;
			this.closeInputStream = true;
			this.closeOutputStream = true;
			this.strictValidation = false;
			this.validateCertChain = true;
			// allowedSigningAlgorithms is reset only here, outside ResetState, so ResetSettings
			// keeps the configured list.
			this.allowedSigningAlgorithms.s();
		}

		public void SetIssuer(string issuer)
		{
			this.protocolState.P.B(issuer);
		}

		public void SetSigningMode(int mode)
		{
			this.signingMode = mode;
			this.protocolState.P.T(mode);
		}

		public void SetCertificateFormat(int format)
		{
			this.protocolState.P.H(format);
		}

		public int GetCertificateFormat()
		{
			int result = this.protocolState.P.Y();
			return result;
		}

		public void AddIssuerCertificate(string certificate)
		{
			this.protocolState.P.p(certificate);
		}

		public string GetIssuerCertificates()
		{
			string result = this.protocolState.P.o();
			return result;
		}

		public void SetPayload(byte[] data)
		{
			this.payload.SetBytes(data);
		}

		public int GetSslSecurityFlags()
		{
			int result = this.sslSecurityFlags;
			return result;
		}

		public bool IsValidatingCertChain()
		{
			bool result = this.validateCertChain;
			return result;
		}

		public void SetValidateCertChain(bool validate)
		{
			this.validateCertChain = validate;
		}

		public void AddRootCertificate(string certificate)
		{
			this.protocolState.P.g(certificate);
		}

		public void ResetSettings()
		{
			this.ResetState();
		}

		/// <summary>
		/// Reads on a bare key and writes on a valued key, returning "" after a write.
		/// AddRootCertificate can only be written and RawHeader can only be read; the other form of
		/// either falls through the remaining branches to the base class.
		/// </summary>
		protected internal override string GetSettingValue(ConfigEntry entry)
		{
			string result;
			if (entry.KeyIs("SerializationType"))
			{
				if (entry.IsBareKey())
				{
					result = string.Concat(this.serializationType);
				}
				else
				{
					this.serializationType = entry.GetInt();
					result = "";
				}
			}
			else if (entry.KeyIs("StrictValidation"))
			{
				if (entry.IsBareKey())
				{
					result = string.Concat(this.strictValidation);
				}
				else
				{
					this.strictValidation = entry.GetBoolean();
					result = "";
				}
			}
			else if (entry.KeyIs("AllowedSigningAlgorithms"))
			{
				if (entry.IsBareKey())
				{
					result = this.allowedSigningAlgorithms.E();
				}
				else
				{
					// AllowedSigningAlgorithms, IssuerCerts and AddRootCertificate take
					// entry.GetValue, not GetRawValue.
					this.allowedSigningAlgorithms.C(entry.GetValue());
					result = "";
				}
			}
			else if (entry.KeyIs("ValidateCertChain"))
			{
				if (entry.IsBareKey())
				{
					result = string.Concat(this.IsValidatingCertChain());
				}
				else
				{
					this.SetValidateCertChain(entry.GetBoolean());
					result = "";
				}
			}
			else if (entry.KeyIs("RawHeader") && entry.IsBareKey())
			{
				result = (this.protocolState.P.ToString() ?? "");
			}
			else if (entry.KeyIs("CloseInputStreamAfterProcess"))
			{
				if (entry.IsBareKey())
				{
					result = string.Concat(this.closeInputStream);
				}
				else
				{
					this.closeInputStream = entry.GetBoolean();
					result = "";
				}
			}
			else if (entry.KeyIs("CloseOutputStreamAfterProcess"))
			{
				if (entry.IsBareKey())
				{
					result = string.Concat(this.closeOutputStream);
				}
				else
				{
					this.closeOutputStream = entry.GetBoolean();
					result = "";
				}
			}
			else if (entry.KeyIs("KeyEncoding"))
			{
				if (entry.IsBareKey())
				{
					result = string.Concat(this.keyEncoding);
				}
				else
				{
					this.keyEncoding = entry.GetInt();
					result = "";
				}
			}
			else if (entry.KeyIs("SSLSecurityFlags"))
			{
				if (entry.IsBareKey())
				{
					result = string.Concat(this.GetSslSecurityFlags());
				}
				else
				{
					this.sslSecurityFlags = entry.GetInt();
					result = "";
				}
			}
			else if (!entry.IsBareKey() && entry.KeyIs("AddRootCertificate"))
			{
				this.AddRootCertificate(entry.GetValue());
				result = "";
			}
			else if (entry.KeyIs("IssuerCerts"))
			{
				if (entry.IsBareKey())
				{
					result = this.GetIssuerCertificates();
				}
				else
				{
					// Writing IssuerCerts goes through AddIssuerCertificate, while a bare read
					// returns what protocolState.P reports.
					this.AddIssuerCertificate(entry.GetValue());
					result = "";
				}
			}
			else
			{
				if (!entry.KeyIs("IncludeCertificateFormat"))
				{
					return base.GetSettingValue(entry);
				}
				if (entry.IsBareKey())
				{
					result = string.Concat(this.GetCertificateFormat());
				}
				else
				{
					this.SetCertificateFormat(entry.GetInt());
					result = "";
				}
			}
			return result;
		}

		/// <summary>
		/// Clears the signature, signing input, header and payload text, the protocol state and the
		/// keys, and zeroes signingMode; serialization, validation, stream and SSL settings are
		/// kept.
		/// </summary>
		private void ResetState()
		{
			this.signature.s();
			this.signingInput.s();
			this.headerText.s();
			this.payloadText.s();
			this.protocolState.v();
			this.payload.Clear();
			this.keyList.Clear();
			this.signingMode = 0;
			this.processed = false;
			this.hasInputStream = false;
			this.hasOutputStream = false;
			this.certStore = null;
		}

		public override void ReportError(int code, string message)
		{
			if (this.eventListener != null)
			{
				this.eventListener.P(code, message);
			}
		}

		public virtual void ReportWarning(string source, string message)
		{
			if (this.eventListener != null)
			{
				this.eventListener.t(source, message);
			}
		}

		public virtual void ReportEvent(string source, string message, int level)
		{
			if (this.eventListener != null)
			{
				this.eventListener.P(source, message, level);
			}
		}

		private bool processed = false;

		private int signingMode = 0;

		private bool closeInputStream = true;

		private bool closeOutputStream = true;

		private int keyEncoding = 0;

		private int serializationType = 0;

		private bool strictValidation = false;

		private JwsProtocolState protocolState = new JwsProtocolState();

		private TextBuilder signature = new TextBuilder();

		private TextBuilder signingInput = new TextBuilder();

		private TextBuilder headerText = new TextBuilder();

		private TextBuilder payloadText = new TextBuilder();

		private TextBuilder allowedSigningAlgorithms = new TextBuilder();

		private TextBuffer payload = new TextBuffer();

		private bool validateCertChain = true;

		private int sslSecurityFlags = 16;

		private CertStoreSettings certStore = null;

		private ItemList keyList = new ItemList();

		private bool hasInputStream = false;

		private bool hasOutputStream = false;

		private StreamWrapper inputStream = null;

		private StreamWrapper outputStream = null;

		protected internal JwsListener eventListener = null;
	}

	/// <summary>
	/// Redirects reports to a LogSink2 in the same way as ForwardingJweSettings; a listener that is
	/// not a LogSink2 leaves all three report methods silent.
	/// </summary>
	internal sealed class ForwardingJwsSettings : JwsSettings
	{
		public ForwardingJwsSettings(object listener, object owner) : base(listener, owner)
		{
			if (listener is LogSink2)
			{
				this.logSink = (LogSink2)listener;
			}
		}

		public override void ReportError(int code, string message)
		{
			if (this.logSink != null)
			{
				this.logSink.JP(code, message);
			}
		}

		public override void ReportWarning(string source, string message)
		{
			if (this.logSink != null)
			{
				this.logSink.Jf(source, message);
			}
		}

		public override void ReportEvent(string source, string message, int level)
		{
			if (this.logSink != null)
			{
				this.logSink.hL(source, message, level);
			}
		}

		private LogSink2 logSink;
	}

	/// <summary>
	/// Combines JWT claim settings with one forwarding JWE and one forwarding JWS settings object,
	/// both built from the same listener and owner. GetSettingValue sends shared keys to both
	/// objects, JWE-only or JWS-only keys to one of them, and keeps claim expectations itself.
	/// </summary>
	internal sealed class JwtSettings : ByteConstants
	{
		public JwtSettings(object listener, object owner) : base(owner)
		{
			if (listener is LogSink2)
			{
				this.logSink = (LogSink2)listener;
			}
			this.jweSettings = new ForwardingJweSettings(listener, owner);
			this.jwsSettings = new ForwardingJwsSettings(listener, owner);
			// Must follow the creation of the inner settings, because ResetState calls
			// ResetSettings on both and would fail on null fields.
			this.ResetState();
			// Set after ResetState, which never clears audienceDelimiter, so the ";" default
			// survives later resets.
			this.audienceDelimiter.C(";");
			this.validateClaimTime = false;
		}

		public void AddClaimName(string value)
		{
			this.claimNames.C(value);
		}

		public void AddHeaderValue(string value)
		{
			this.headerValues.C(value);
		}

		public void AddSigningKey(string value)
		{
			this.signingKeys.C(value);
		}

		public void AddPendingClaim(string value)
		{
			this.pendingClaims.C(value);
		}

		public void AddExcludedClaim(string value)
		{
			this.excludedClaims.C(value);
		}

		public void AddIncludedClaim(string value)
		{
			this.includedClaims.C(value);
		}

		public void AddRequiredClaim(string value)
		{
			this.requiredClaims.C(value);
		}

		public void SetKeyLength(int length)
		{
			this.jweSettings.SetKeyLength(length);
		}

		public void SetEncryptionMode(int mode)
		{
			this.jweSettings.SetEncryptionMode(mode);
		}

		public void SetSigningMode(int mode)
		{
			this.jwsSettings.SetSigningMode(mode);
		}

		public void SetInputMessage(string value)
		{
			// The value goes to the JWE recipients, not to the inputMessage field that the
			// InputMessage key reads.
			this.jweSettings.AddRecipient(value);
		}

		public void SetPayload(byte[] data)
		{
			// The same byte array is handed to both inner settings so that either path can use it.
			this.jweSettings.SetPayload(data);
			this.jwsSettings.SetPayload(data);
		}

		public void SetHeaderValue(string value)
		{
			// The one value becomes the JWE header value and the JWS issuer.
			this.jweSettings.SetHeaderValue(value);
			this.jwsSettings.SetIssuer(value);
		}

		public void AddAudience(string value)
		{
			this.audiences.C(value);
		}

		protected internal override string GetSettingValue(ConfigEntry entry)
		{
			string result;
			// A bare read of a shared key comes from the JWE side when isEncrypted is true and
			// from the JWS side otherwise. A write goes to both sides, so they stay in step, and
			// their return values are discarded. JwsSettings has no SerializationMethod branch, so
			// on that side such entries reach its base class.
			if (entry.KeyIs("CloseInputStreamAfterProcess") || entry.KeyIs("CloseOutputStreamAfterProcess") || entry.KeyIs("KeyEncoding") || entry.KeyIs("StrictValidation") || entry.KeyIs("SerializationMethod") || entry.KeyIs("RawHeader"))
			{
				if (entry.IsBareKey())
				{
					if (this.isEncrypted)
					{
						result = this.jweSettings.GetSettingValue(entry);
					}
					else
					{
						result = this.jwsSettings.GetSettingValue(entry);
					}
				}
				else
				{
					this.jweSettings.GetSettingValue(entry);
					this.jwsSettings.GetSettingValue(entry);
					result = "";
				}
			}
			else if (entry.KeyIs("PBES2Count") || entry.KeyIs("PBES2SaltLength") || entry.KeyIs("CompressionAlgorithm") || entry.KeyIs("PartyUInfo") || entry.KeyIs("PartyVInfo"))
			{
				// Keys that exist only in JweSettings, including the compression check that may
				// throw.
				result = this.jweSettings.GetSettingValue(entry);
			}
			else if (entry.KeyIs("IssuerCerts") || entry.KeyIs("IncludeCertificateFormat") || entry.KeyIs("AllowedSigningAlgorithms"))
			{
				// Keys that exist only in JwsSettings.
				result = this.jwsSettings.GetSettingValue(entry);
			}
			else if (entry.KeyIs("AudienceDelimiter"))
			{
				if (entry.IsBareKey())
				{
					result = this.audienceDelimiter.E();
				}
				else
				{
					// AudienceDelimiter and InputMessage are written with GetRawValue, while the
					// Expected keys below use GetValue.
					this.audienceDelimiter.C(entry.GetRawValue());
					result = "";
				}
			}
			else if (entry.KeyIs("InputMessage"))
			{
				if (entry.IsBareKey())
				{
					result = this.inputMessage.E();
				}
				else
				{
					this.inputMessage.C(entry.GetRawValue());
					result = "";
				}
			}
			else if (entry.KeyIs("OutputMessage") && entry.IsBareKey())
			{
				// OutputMessage can only be read, and GetOutputMessage may return the audiences
				// instead of the stored message.
				result = this.GetOutputMessage();
			}
			else if (entry.KeyIs("ValidateClaimTime"))
			{
				if (entry.IsBareKey())
				{
					result = string.Concat(this.validateClaimTime);
				}
				else
				{
					this.validateClaimTime = entry.GetBoolean();
					result = "";
				}
			}
			else if (entry.KeyIs("IsSigned") && entry.IsBareKey())
			{
				// IsSigned and IsEncrypted can only be read and are always opposites; with the
				// default isEncrypted false they read "True" and "False".
				result = string.Concat(!this.isEncrypted);
			}
			else if (entry.KeyIs("IsEncrypted") && entry.IsBareKey())
			{
				result = string.Concat(this.isEncrypted);
			}
			else if (entry.KeyIs("ExpectedAudience"))
			{
				if (entry.IsBareKey())
				{
					result = this.expectedAudience.E();
				}
				else
				{
					this.expectedAudience.C(entry.GetValue());
					result = "";
				}
			}
			else if (entry.KeyIs("ExpectedExp"))
			{
				if (entry.IsBareKey())
				{
					result = this.expectedExp.E();
				}
				else
				{
					this.expectedExp.C(entry.GetValue());
					result = "";
				}
			}
			else if (entry.KeyIs("ExpectedIssuer"))
			{
				if (entry.IsBareKey())
				{
					result = this.expectedIssuer.E();
				}
				else
				{
					this.expectedIssuer.C(entry.GetValue());
					result = "";
				}
			}
			else if (entry.KeyIs("ExpectedSubject"))
			{
				if (entry.IsBareKey())
				{
					result = this.expectedSubject.E();
				}
				else
				{
					this.expectedSubject.C(entry.GetValue());
					result = "";
				}
			}
			else if (entry.KeyIs("ExpectedNotBefore"))
			{
				if (entry.IsBareKey())
				{
					result = this.expectedNotBefore.E();
				}
				else
				{
					this.expectedNotBefore.C(entry.GetValue());
					result = "";
				}
			}
			else if (entry.KeyIs("ExpectedIssuedAt"))
			{
				if (entry.IsBareKey())
				{
					result = this.expectedIssuedAt.E();
				}
				else
				{
					this.expectedIssuedAt.C(entry.GetValue());
					result = "";
				}
			}
			else
			{
				// ExpectedJWTId is the last key handled here; anything else goes to the base
				// class.
				if (!entry.KeyIs("ExpectedJWTId"))
				{
					return base.GetSettingValue(entry);
				}
				if (entry.IsBareKey())
				{
					result = this.expectedJwtId.E();
				}
				else
				{
					this.expectedJwtId.C(entry.GetValue());
					result = "";
				}
			}
			return result;
		}

		/// <summary>
		/// Clears claim lists, messages, audiences, certificates and every expected claim value,
		/// resets both inner settings and sets isEncrypted to false; validateClaimTime and
		/// audienceDelimiter are kept.
		/// </summary>
		private void ResetState()
		{
			this.claimNames.s();
			this.headerValues.s();
			this.signingKeys.s();
			this.pendingClaims.s();
			this.excludedClaims.s();
			this.includedClaims.s();
			this.requiredClaims.s();
			this.inputMessage.s();
			this.outputMessage.s();
			this.audiences.s();
			this.signingCertificates.Clear();
			this.encryptionCertificates.Clear();
			this.expectedAudience.s();
			this.expectedExp.s();
			this.expectedIssuer.s();
			this.expectedIssuedAt.s();
			this.expectedNotBefore.s();
			this.expectedSubject.s();
			this.expectedJwtId.s();
			this.jweSettings.ResetSettings();
			this.jwsSettings.ResetSettings();
			this.isEncrypted = false;
		}

		/// <summary>
		/// Returns outputMessage when its x() is positive and otherwise the text from audiences.
		/// </summary>
		private string GetOutputMessage()
		{
			string result;
			if (this.outputMessage.x() > 0)
			{
				result = this.outputMessage.E();
			}
			else
			{
				result = this.audiences.E();
			}
			return result;
		}

		/// <summary>
		/// Each Report method forwards to a different logSink member and does nothing when the
		/// listener was not a LogSink2.
		/// </summary>
		public override void ReportError(int code, string message)
		{
			if (this.logSink != null)
			{
				this.logSink.JP(code, message);
			}
		}

		public void ReportWarning(string source, string message)
		{
			if (this.logSink != null)
			{
				this.logSink.Jf(source, message);
			}
		}

		public void ReportInfo(string source, string message)
		{
			if (this.logSink != null)
			{
				this.logSink.Jc(source, message);
			}
		}

		public void ReportEventWithCode(string source, string message, int code)
		{
			if (this.logSink != null)
			{
				this.logSink.hk(source, message, code);
			}
		}

		public void ReportNumericEvent(string source, string message, int level)
		{
			if (this.logSink != null)
			{
				this.logSink.hL(source, message, level);
			}
		}

		private ForwardingJweSettings jweSettings;

		private ForwardingJwsSettings jwsSettings;

		/// <summary>
		/// Chooses which inner settings answer bare reads of shared keys and drives the IsSigned
		/// and IsEncrypted values.
		/// </summary>
		private bool isEncrypted = false;

		private bool validateClaimTime = false;

		private TextBuilder claimNames = new TextBuilder();

		private TextBuilder headerValues = new TextBuilder();

		private TextBuilder signingKeys = new TextBuilder();

		private TextBuilder pendingClaims = new TextBuilder();

		private TextBuilder excludedClaims = new TextBuilder();

		private TextBuilder includedClaims = new TextBuilder();

		private TextBuilder requiredClaims = new TextBuilder();

		private TextBuilder inputMessage = new TextBuilder();

		private TextBuilder outputMessage = new TextBuilder();

		private TextBuilder audiences = new TextBuilder();

		private CertStoreSettings signingCertStore = null;

		private ItemList signingCertificates = new ItemList();

		private CertStoreSettings encryptionCertStore = null;

		private ItemList encryptionCertificates = new ItemList();

		private TextBuilder expectedAudience = new TextBuilder();

		private TextBuilder expectedExp = new TextBuilder();

		private TextBuilder expectedIssuer = new TextBuilder();

		private TextBuilder expectedSubject = new TextBuilder();

		private TextBuilder expectedNotBefore = new TextBuilder();

		private TextBuilder expectedIssuedAt = new TextBuilder();

		private TextBuilder expectedJwtId = new TextBuilder();

		/// <summary>
		/// Read and written through the AudienceDelimiter key; the constructor seeds it with ";".
		/// </summary>
		private TextBuilder audienceDelimiter = new TextBuilder();

		private LogSink2 logSink = null;

		private CertStoreSettings rootCertStore = null;
	}
}
