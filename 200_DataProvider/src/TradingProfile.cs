/*
 * Loads the settings of one trading partner, or of the local side, from an XML profile into a
 * hashtable and hands out single values from it, including certificate-store settings built from
 * the encryption entries. SelectPartner checks the data directory and the name and replaces the
 * table. It then reads me.cfg from the data directory for "self", or partner.cfg from a
 * per-partner subdirectory named by EncodePathSegment. Parsing goes through a MarkupParser that
 * has this object as its writer. Of those callbacks only ReportError acts, passing errors to the
 * optional event sink. ResetState, which the constructor also runs, clears the directory, the
 * partner name and the settings.
 */
using System;
using System.Collections;

namespace DataProvider
{
	internal sealed class TradingProfile : ByteConstants, IRssWriter
	{
		/// <summary>
		/// A sink of any other type is ignored, leaving eventSink null, so partner notifications
		/// and parser errors go nowhere. The parser has to exist before ResetState runs, because
		/// ResetState calls parser.CloseDocument.
		/// </summary>
		public TradingProfile(object sink, object owner) : base(owner)
		{
			if (sink is ProfileEventSink)
			{
				eventSink = (ProfileEventSink)sink;
			}
			parser = new MarkupParser(this, owner);
			ResetState();
		}

		/// <summary>
		/// Produces the subdirectory name used for a partner under the data directory, and the name
		/// shown in the "No such partner" message. The name passes through BerBuffer and
		/// StringHelper, and the resulting text is then rewritten one character at a time.
		/// </summary>
		public static string EncodePathSegment(string name)
		{
			BerBuffer encoder = new BerBuffer(null, new object());
			encoder.C(StringHelper.rZ(name));
			encoder.m(3);
			encoder.Ky(2);
			string text = StringHelper.rf(encoder.beM());
			TextBuilder2 builder = new TextBuilder2();
			for (int j = 0; j < text.Length; j++)
			{
				char c = text[j];
				// Every '*' becomes the lowercase escape "%2a".
				if (c == '*')
				{
					builder.byu("%2a");
				}
				else
				{
					// "%20" turns back into a space only when at least one character follows it:
					// for "a%20b" (length 5), j=1 < 2 gives "a b". A "%20" in the last three
					// characters fails j < Length-3 and is copied unchanged.
					if (j < text.Length - 3 && c == '%' && text[j + 1] == '2' && text[j + 2] == '0')
					{
						builder.byu(' ');
						j += 2;
					}
					else
					{
						// Only a '.' in the final position is escaped, so "x.y." becomes "x.y%2E".
						if (j == text.Length - 1 && c == '.')
						{
							builder.byu("%2E");
						}
						else
						{
							builder.byu(c);
						}
					}
				}
			}
			return builder.d();
		}

		/// <summary>
		/// Returns null when no certificate is given. A missing subject becomes "*". An explicit
		/// store type must be integer text, or int.Parse throws FormatException.
		/// </summary>
		private CertStoreSettings BuildCertStoreSettings(string storeType, string cert, string password, string subject)
		{
			if (cert == null)
			{
				return null;
			}
			// With no explicit store type, the kind depends on whether the path names an existing
			// file, as given or under the data directory (2 or 8), or not (3 or 9), and on whether
			// a password is present. A file found under the data directory is passed on resolved.
			int storeKind;
			if (storeType == null)
			{
				FileHandle file = new FileHandle(cert);
				if (!file.H() && !file.rf())
				{
					file = new FileHandle(dataDirectory + FileHandle.ri() + cert);
					if (file.H())
					{
						cert = file.rc();
					}
				}
				if (password != null)
				{
					storeKind = (file.H() ? 2 : 3);
				}
				else
				{
					storeKind = (file.H() ? 8 : 9);
				}
			}
			else
			{
				storeKind = int.Parse(storeType);
			}
			if (subject == null)
			{
				subject = "*";
			}
			return new CertStoreSettings(storeKind, cert, password, subject);
		}

		/// <summary>
		/// Fills the settings from a profile document, read from a file path or written in as raw
		/// text. The root is given or detected. Each child element of the root becomes one setting,
		/// keyed by its name and holding its content.
		/// </summary>
		private void LoadProfile(string source, string rootName, bool fromFile)
		{
			// The previous document is closed and DOM building turned on before each parse, so the
			// XPath and child-node queries below run on this document.
			parser.CloseDocument();
			parser.SetBuildDom(true);
			int num = 0;
			if (fromFile)
			{
				parser.ParseFile(source);
			}
			else
			{
				parser.WriteRawText(source);
			}
			// With no root name, the first element decides. MyInfo marks the local profile
			// ("self"). PartnerInfo takes the partner name from its Organization element. Any
			// other root fails with code 607.
			if (rootName == null)
			{
				parser.ValidateXPath("/[1]");
				string text = parser.GetNodeName();
				if (text.Equals("MyInfo"))
				{
					rootName = "MyInfo";
					partnerName = "self";
				}
				else
				{
					if (!text.Equals("PartnerInfo"))
					{
						string text2 = "Invalid aggregate, the root element should either be MyInfo or PartnerInfo.";
						throw new ArchiveException(607, text2);
					}
					rootName = "PartnerInfo";
					parser.ValidateXPath("/PartnerInfo/Organization");
					partnerName = parser.GetNodeContent();
				}
			}
			parser.ValidateXPath("/" + rootName);
			ItemList children = parser.GetChildNodes();
			num = children.Count;
			for (int j = 0; j < num; j++)
			{
				ElementDefinition child = (ElementDefinition)children[j];
				string text3 = child.bDG();
				string text4 = child.bDZ();
				// DataDir is not stored as a setting. It goes through SetDataDirectory, which
				// checks the path and changes where later profile and certificate lookups look.
				if (text3.Equals("DataDir"))
				{
					this.SetDataDirectory(text4);
				}
				else
				{
					SystemUtils.SyncSet(settings, text3, text4);
				}
			}
		}

		/// <summary>
		/// When me.cfg is absent, nothing is loaded and the settings stay empty without an error.
		/// Any exception during loading is wrapped as code 604.
		/// </summary>
		private void LoadSelfProfile()
		{
			string text;
			try
			{
				FileHandle file = new FileHandle(dataDirectory + FileHandle.rr() + "me.cfg");
				if (file.H())
				{
					LoadProfile(file.rc(), "MyInfo", true);
				}
			}
			catch (Exception ex)
			{
				Exception ex2 = ex;
				text = "Cannot load self profile: " + ArchiveException.A(ex2);
				throw new ArchiveException(604, text);
			}
		}

		/// <summary>
		/// Both checks come before any state changes: an empty data directory gives 602, and a null
		/// or empty name gives 606.
		/// </summary>
		private void LoadPartner(string name, bool notify)
		{
			if (dataDirectory == null || dataDirectory.Length == 0)
			{
				throw new ArchiveException(602, "This operation requires data directory to be set.");
			}
			if (name == null || name.Equals(""))
			{
				throw new ArchiveException(606, "Partner name not specified.");
			}
			// A fresh table is created so that no key from the previously selected partner
			// remains. If loading fails, the table stays empty or partly filled.
			settings = new Hashtable();
			partnerName = name;
			if (StringHelper.sj(name, "self"))
			{
				LoadSelfProfile();
			}
			else
			{
				LoadPartnerProfile(name, notify);
			}
		}

		private void LoadPartnerProfile(string name, bool notify)
		{
			string[] array;
			string text;
			try
			{
				array = new string[1];
				array[0] = dataDirectory + FileHandle.rr() + EncodePathSegment(name);
				// When notify is set, the sink receives the name and a one-element array holding
				// the partner directory path, before partner.cfg is checked.
				if (notify && eventSink != null)
				{
					eventSink.r(name, array);
				}
				FileHandle file = new FileHandle(array[0] + FileHandle.rr() + "partner.cfg");
				if (file.H())
				{
					LoadProfile(file.rc(), "PartnerInfo", true);
				}
				else
				{
					string[] array2 = new string[5];
					array2[0] = "No such partner. [";
					array2[1] = name;
					array2[2] = "] Directory expected [";
					array2[3] = EncodePathSegment(name);
					array2[4] = "]";
					text = string.Concat(array2);
					throw new ArchiveException(606, text);
				}
			}
			catch (Exception ex)
			{
				// The 606 thrown just above is also caught here and wrapped again, so its message
				// gains the "Cannot load partner profile." prefix.
				Exception ex2 = ex;
				text = "Cannot load partner profile. " + ArchiveException.A(ex2);
				throw new ArchiveException(606, text);
			}
		}

		/// <summary>
		/// Null or empty is stored as given and skips the rd() check. Any failure, whether from
		/// rd() or from creating the FileHandle, surfaces as 601, and the previous directory is
		/// kept.
		/// </summary>
		public void SetDataDirectory(string directory)
		{
			if (directory == null || directory.Equals(""))
			{
				dataDirectory = directory;
				return;
			}
			try
			{
				FileHandle file = new FileHandle(directory);
				if (!file.rd())
				{
					throw new ArchiveException(601, "Cannot access data directory.");
				}
				dataDirectory = directory;
			}
			catch (Exception)
			{
				throw new ArchiveException(601, "Cannot access data directory.");
			}
		}

		public string GetAsyncMdnUrl()
		{
			return (string)SystemUtils.SyncGet(settings, "AsyncMDNUrl");
		}

		public string GetOrganization()
		{
			return (string)SystemUtils.SyncGet(settings, "Organization");
		}

		/// <summary>
		/// Returns null when the profile has no EncryptionCert entry. Otherwise the optional store
		/// type, password and subject entries go to BuildCertStoreSettings with it.
		/// </summary>
		public CertStoreSettings GetEncryptionCertSettings()
		{
			string storeType = (string)SystemUtils.SyncGet(settings, "EncryptionCertStoreType");
			string subject = (string)SystemUtils.SyncGet(settings, "EncryptionCertSubject");
			string text = (string)SystemUtils.SyncGet(settings, "EncryptionCert");
			if (text == null)
			{
				return null;
			}
			string password = (string)SystemUtils.SyncGet(settings, "EncryptionCertPassword");
			return BuildCertStoreSettings(storeType, text, password, subject);
		}

		public void SelectPartner(string name)
		{
			LoadPartner(name, true);
		}

		public string GetSetting(string name)
		{
			return (string)SystemUtils.SyncGet(settings, name);
		}

		/// <summary>
		/// The settings table is cleared, not replaced, so the table object the constructor created
		/// is reused.
		/// </summary>
		public void ResetState()
		{
			parser.CloseDocument();
			parser.SetBuildDom(true);
			dataDirectory = "";
			partnerName = "";
			this.enabled = true;
			settings.Clear();
		}

		public void OnLoadStarted(string text)
		{
		}

		public void OnLoadCompleted(string text)
		{
		}

		public void OnSettingChanged(string name, string oldValue, string newValue, bool changed)
		{
		}

		public void OnWarning(string message)
		{
		}

		/// <summary>
		/// Parser errors reach the caller only through the event sink. Without one they are
		/// dropped.
		/// </summary>
		public override void ReportError(int code, string message)
		{
			if (eventSink != null)
			{
				eventSink.P(code, message);
			}
		}

		public void OnPathResolved(string path, string[] parts)
		{
		}

		public void OnSegmentStarted(string name)
		{
		}

		public void OnSegmentEnded(string name)
		{
		}

		public void OnLoopEnded(string name)
		{
		}

		public void OnSettingRead(string name, string value)
		{
		}

		public void OnSettingWritten(string name, string oldValue, string newValue, bool changed)
		{
		}

		public void OnSettingLoaded(string name, string value)
		{
		}

		private string dataDirectory = "";

		private string partnerName = "";

		private bool enabled = true;

		private Hashtable settings = new Hashtable();

		private MarkupParser parser = null;

		private ProfileEventSink eventSink = null;
	}
}
