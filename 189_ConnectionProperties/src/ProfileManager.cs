/*
 * Reads XML profile files for the local party ("self") or a named partner from under a data
 * directory, and builds certificate entries from the settings they hold. SwitchPartner calls
 * LoadProfiles, which checks that the data directory and partner name are set and replaces the
 * settings table. It then reads me.cfg from the data directory, or partner.cfg from a subdirectory
 * named by EncodePartnerDirectory. LoadProfile hands each child of the root element to
 * CollectionUtil.G together with the settings table, and the getters query that same table through
 * CollectionUtil.G. The exception is DataDir, which goes through SetDataDirectory instead.
 */
using System;
using System.IO;
using System.Collections;

namespace ConnectionProperties
{
	internal sealed class ProfileManager : EmptyBytes, IProfileEventSink
	{
		// properties 
		private string dataDirectory = "";   // directory is the same for all sessions
		private string partnerName = "";   // profile name for partner

		// state variables
		private bool isActive = true;  			// profile is active ?
		/// <summary>
		/// Replaced by a fresh Hashtable on each LoadProfiles call and cleared by Reset, so keys
		/// from a previously loaded partner do not carry over.
		/// </summary>
		private Hashtable settings = new Hashtable();

		// helpers
		private AtomXmlWriter reader = null;
		/// <summary>
		/// Set only when the constructor's handler argument is a PartnerEventHandler; otherwise it
		/// stays null and both the directory notification and OnError forwarding are skipped.
		/// </summary>
		private PartnerEventHandler eventHandler = null;
		private int counter = 0;

		public ProfileManager(object handler, object owner) : base(owner)
		{
			if (handler is PartnerEventHandler) {
				eventHandler = (PartnerEventHandler)handler;
			}
			// The reader has to exist before Reset runs, because Reset calls into it.
			reader = new AtomXmlWriter(this, owner);
			Reset();
		}
		/// <summary>
		/// Gives the subdirectory name used under the data directory and the expected path shown in
		/// the "No such partner" message. After the EnvelopeWriter and StringUtil steps, the loop
		/// rewrites the encoded text: every '*' becomes "%2a", a "%20" becomes a space unless it
		/// ends the string, and a final '.' becomes "%2E". For example, encoded text "a%20b*"
		/// yields "a b%2a", while "x%20" stays "x%20" because j must be below Length-3.
		/// </summary>
		public static string EncodePartnerDirectory(string partner)
		{
			EnvelopeWriter encoder = new EnvelopeWriter(null, new object());

			encoder.m(StringUtil.kI(partner));
			
			encoder.p(3);
			encoder.Dm(2);
			
			string encoded = StringUtil.kM(encoder.D());
			TextBuilder2 builder = new TextBuilder2();

			for (int j = 0; j < encoded.Length; j++)
			{
				char ch = encoded[j];
				if (ch == '*')
				{
					builder.YLb("%2a");
				}
				else if (j < encoded.Length - 3 && ch == '%' && encoded[j + 1] == '2' && encoded[j + 2] == '0')
				{
					builder.YLb(' ');
					// Skips the '2' and '0' folded into the space; the loop's own j++ then moves
					// past the last of the three characters.
					j += 2;
				}
				else if (j == encoded.Length - 1 && ch == '.')
				{
					builder.YLb("%2E");
				}
				else
				{
					builder.YLb(ch);
				}
			}
			return builder.i();
		}

		/// <summary>
		/// Returns null when store is null. Without an explicit store type, the type depends on
		/// whether a password is given and on o() of the last locator checked. With a password it
		/// is 2 or 3, without one it is 8 or 9, and the lower number is used when o() is true. An
		/// explicit storeTypeValue goes through int.Parse, so non-numeric text throws. A null
		/// subject becomes "*".
		/// </summary>
		private CertificateEntry CreateCertificate(string storeTypeValue, string store, string password, string subject)
		{
			int storeType;
			CertificateEntry certificate;
			if (store == null)
			{
				certificate = null;
			}
			else
			{
				storeType = 0;
				FileLocator file;
				if (storeTypeValue == null)
				{
					file = new FileLocator(store);
					// When neither check passes for store as given, it is retried relative to the
					// data directory. Only if that second locator passes o() is store replaced by
					// its S() value, and file stays the second locator for the type choice below.
					if (!(file.o() || file.ft()))
					{
						file = new FileLocator(dataDirectory + FileLocator.fN() + store);
						if (file.o())
						{
							store = file.S();
						}
					}
					if (password != null)
					{
						if (file.o())
						{
							storeType = 2;
						}
						else
						{
							storeType = 3;
						}
					}
					else
					{
						if (file.o())
						{
							storeType = 8;
						}
						else
						{
							storeType = 9;
						}
					}
				}
				else
				{
					storeType = int.Parse(storeTypeValue);
				}
				if (subject == null)
				{
					subject = "*";
				}
				certificate = new CertificateEntry(storeType, store, password, subject);
			}
			return certificate;
		}
		/// <summary>
		/// The shared reader is re-prepared on every call. fromFile selects whether source goes to
		/// HG or ZU. With a null rootName, the root tag decides: MyInfo sets partnerName to "self",
		/// PartnerInfo takes it from /PartnerInfo/Organization, and anything else throws 607.
		/// Callers in this class always pass a root name, so partnerName keeps the value
		/// LoadProfiles set.
		/// </summary>
		private void LoadProfile(string source, string rootName, bool fromFile)
		{
			reader.YYb();
			reader.Hf(true);
			int count = 0;

			if (fromFile)
			{
				reader.HG(source);
			}
			else
			{
				reader.ZU(source);
			}

			if (rootName == null)
			{		// determine the partner type by the type of root node.

				reader.HU("/[1]");
				string rootTag = reader.LF();
				if (rootTag.Equals("MyInfo"))
				{
					rootName = "MyInfo";
					partnerName = "self";
				}
				else if (rootTag.Equals("PartnerInfo"))
				{
					rootName = "PartnerInfo";
					reader.HU("/PartnerInfo/Organization");
					partnerName = reader.Lw();
				}
				else
				{
					string message = "Invalid aggregate, the root element should either be MyInfo or PartnerInfo.";
					throw new EdiException(607, message);
				}
			}			
			reader.HU("/" + rootName);
			NodeList nodes = reader.z();

			count = nodes.Count;
			for (int j = 0; j < count; j++)
			{
				ElementNode node = (ElementNode)nodes[j];
				string key = node.i();    // name
				string value = node.DD();  // value

				// DataDir is not kept as a setting; an inaccessible directory named in a profile
				// throws 601 during the load, which the loading caller rewraps.
				if (key.Equals("DataDir"))
				{
					SetDataDirectory(value);
				}
				else
				{
					CollectionUtil.G(settings, key, value);
				}
			}
		}

		// read and construct profile information about myself.
		private void LoadSelfProfile()
		{
			try
			{
				// Any exception from the lookup or from LoadProfile, including 607, is rethrown as
				// 604 with EdiException.G(ex) appended.
				FileLocator file = new FileLocator(dataDirectory + FileLocator.e() + "me.cfg");
				// if the profile doesn't exist, keep moving.
				if (file.o())
				{
					LoadProfile(file.S(), "MyInfo", true);
				}
			}
			catch (Exception ex)
			{
				string message = "Cannot load self profile: " + EdiException.G(ex);
				throw new EdiException(604, message);
			}
		}

		// load or reload all profiles.
		private void LoadProfiles(string partner, bool notify)
		{
			// Both checks run before settings is replaced, so a rejected call leaves the loaded
			// settings and partnerName as they were.
			if (dataDirectory == null || dataDirectory.Length == 0)
			{
				throw new EdiException(602, "This operation requires data directory to be set.");
			}

			// check
			if (partner == null || partner.Equals(""))
			{
				throw new EdiException(606, "Partner name not specified.");
			}

			settings = new Hashtable();
			partnerName = partner;

			if (StringUtil.Ai(partner, "self"))
			{
				LoadSelfProfile();
			}
			else
			{
				// somebody
				LoadPartnerProfile(partner, notify);
			}
		}
		private void LoadPartnerProfile(string partner, bool notify)
		{
			try
			{
				// The path travels in a one-element array so the event handler can write a
				// different directory into slot 0 before partner.cfg is looked up there.
				string[] directory = new string[1];
				directory[0] = dataDirectory + FileLocator.e() + EncodePartnerDirectory(partner);
				if (notify && eventHandler != null)
				{
					eventHandler.i(partner, directory);
				}
				FileLocator file = new FileLocator(directory[0] + FileLocator.e() + "partner.cfg");
				if (file.o())
				{
					LoadProfile(file.S(), "PartnerInfo", true);
				}
				else
				{
					string[] parts = new string[5];
					parts[0] = "No such partner. [";
					parts[1] = partner;
					parts[2] = "] Directory expected [";
					parts[3] = EncodePartnerDirectory(partner);
					parts[4] = "]";
					string message = string.Concat(parts);
					// Caught by the catch below and rethrown as 606 with the "Cannot load partner
					// profile." prefix.
					throw new EdiException(606, message);
				}
			}
			catch (Exception ex)
			{
				string message = "Cannot load partner profile. " + EdiException.G(ex);
				throw new EdiException(606, message);
			}
		}

		/// <summary>
		/// Null or empty is stored without checks, which makes the next LoadProfiles call fail with
		/// 602. A non-empty path is kept only when FileLocator.D() is true. A false result or any
		/// exception from the check yields 601 and leaves the previous directory in place.
		/// </summary>
		public void SetDataDirectory(string directory)
		{
			if (directory == null || directory.Equals(""))
			{
				dataDirectory = directory;
			}
			else
			{
				try
				{
					FileLocator file = new FileLocator(directory);
					if (!file.D())
					{
						throw new EdiException(601, "Cannot access data directory.");
					}
					dataDirectory = directory;
				}
				catch (Exception)
				{
					throw new EdiException(601, "Cannot access data directory.");
				}
			}
		}

		public string GetAsyncMdnUrl()
		{
			string url = (string)CollectionUtil.G(settings, "AsyncMDNUrl");
			return url;
		}

		public string GetOrganization()
		{
			string organization = (string)CollectionUtil.G(settings, "Organization");
			return organization;
		}

		/// <summary>
		/// Returns null when the EncryptionCert setting is null; the store type, subject and
		/// password values are passed to CreateCertificate as read.
		/// </summary>
		public CertificateEntry GetEncryptionCertificate()
		{
			string storeType = (string)CollectionUtil.G(settings, "EncryptionCertStoreType");
			string subject = (string)CollectionUtil.G(settings, "EncryptionCertSubject");
			string store = (string)CollectionUtil.G(settings, "EncryptionCert");
			CertificateEntry certificate;
			if (store == null)
			{
				certificate = null;
			}
			else
			{
				string password = (string)CollectionUtil.G(settings, "EncryptionCertPassword");
				certificate = CreateCertificate(storeType, store, password, subject);
			}
			return certificate;
		}

		public void SwitchPartner(string partner)
		{
			LoadProfiles(partner, true);
		}
		public string GetSetting(string key)
		{
			string value = (string)CollectionUtil.G(settings, key);
			return value;
		}

		/// <summary>
		/// After this, SwitchPartner fails with 602 until SetDataDirectory is called with a usable
		/// path.
		/// </summary>
		public void Reset()
		{
			reader.YYb();
			reader.Hf(true);
			dataDirectory = "";
			partnerName = "";
			isActive = true;
			settings.Clear();
		}

		public void OnDocumentStart(string name)
		{
		}
		public void OnDocumentEnd(string name)
		{
		}
		public void OnSegmentStart(string name, string code, string parent, bool flag)
		{
		}

		public void OnSegmentEnd(string name)
		{
		}

		/// <summary>
		/// The only callback with behavior: errors go to the handler's k when a handler was
		/// supplied, and every other callback does nothing.
		/// </summary>
		public override void OnError(int code, string message)
		{
			if (eventHandler != null)
			{
				eventHandler.k(code, message);
			}
		}
		public void OnFileList(string name, string[] files)
		{
		}
		public void OnElementStart(string name)
		{
		}
		public void OnElementEnd(string name)
		{
		}
		public void OnValue(string value)
		{
		}
		public void OnAttribute(string name, string value)
		{
		}
		public void OnCompositeStart(string name, string code, string parent, bool flag)
		{
		}
		public void OnCompositeEnd(string name, string value)
		{
		}
	}

}
