/*
 * Builds and checks the Preamble XML part of a batch transaction, and holds small types used in
 * MIME handling: a name/value pair, a multi-value header collection and an attachment part.
 * PreambleDocument keeps its fields in TextBuffer objects. BuildContent writes them in one of two
 * layouts chosen by base.GetVersion(), and Validate processes the same fields by path.
 * HeaderCollection lowercases names on the way in and out and keeps every value for repeated
 * names. AttachmentPart adds content location, description and a temp-directory step on top of
 * MimePart.
 */
namespace Archiving
{
	#region BatchTransaction preamble parts.

	internal sealed class PreambleDocument : RnifDocument
	{
		/// <summary>
		/// The string fields are set through WriteValue by the setters; usageCode is a plain int.
		/// </summary>
		private TextBuffer authorityCode = new TextBuffer();
		private TextBuffer versionIdentifier = new TextBuffer();
		private int usageCode = 0;
		private TextBuffer timeStamp = new TextBuffer();

		/// <summary>
		/// When true, BuildContent starts with the XML declaration and, for layouts 0 and 1, a
		/// DOCTYPE.
		/// </summary>
		private bool writeDeclaration = true;

		public PreambleDocument(object owner): base(owner, "Preamble")
		{
			this.ResetPreamble();
		}

		/// <summary>
		/// An EdiException from one setter is swallowed, and the setters after it in the try are
		/// skipped; dig() runs in either case.
		/// </summary>
		protected internal void ResetPreamble()
		{
			try
			{
				this.SetAuthorityCode("");
				this.SetVersion("");
				this.SetUsageCode(0);
				this.SetTimeStamp("");
			}
			catch (EdiException)
			{
			}
			finally
			{
				this.dig();
			}
		}

		protected internal override string BuildContent()
		{
			TextBuffer sw = new TextBuffer();
			if (this.writeDeclaration)
			{
				sw.dRu("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>\r\n");
				// Layout 1 uses the V02_00 DTD with nested standardName and standardVersion pairs,
				// and layout 0 uses a flat list. Any other value writes no DOCTYPE and an empty
				// Preamble element.
				if (base.GetVersion() == 1)
				{
					sw.dRu("<!DOCTYPE Preamble SYSTEM \"Preamble_MS_V02_00.dtd\">\r\n");
				}
				else if (base.GetVersion() == 0)
				{
					sw.dRu("<!DOCTYPE Preamble SYSTEM \"PreamblePartMessageGuideline.dtd\">\r\n");
				}
			}
			WriteOpenTag(sw, "Preamble", 0, true);

			if (base.GetVersion() == 1)
			{
				WritePairElement(sw, "standardName", "GlobalAdministeringAuthorityCode", this.authorityCode, 1);
				WritePairElement(sw, "standardVersion", "VersionIdentifier", this.versionIdentifier, 1);
			}
			else if (base.GetVersion() == 0)
			{
				WriteChildElement(sw, "DateTimeStamp", this.timeStamp, 1);
				WriteChildElement(sw, "GlobalAdministeringAuthorityCode", this.authorityCode, 1);
				// usageCode 0 writes Test and 1 writes Production; any other value leaves
				// GlobalUsageCode out.
				switch (this.usageCode)
				{
					case 0:
						WriteTextElement(sw, "GlobalUsageCode", "Test", 1);
						break;
					case 1:
						WriteTextElement(sw, "GlobalUsageCode", "Production", 1);
						break;
				}
				WriteChildElement(sw, "VersionIdentifier", this.versionIdentifier, 1);
			}

			WriteEndTag(sw, "Preamble", 0);

			return sw.y();
		}

		/// <summary>
		/// Uses the same layout switch as BuildContent, with paths that mirror the written
		/// elements. For layout 0 the usage code goes through a scratch buffer: a dTi match on
		/// "production" sets usageCode 1, "test" sets 0, and anything else throws error 3008.
		/// </summary>
		protected internal override void Validate()
		{
			if (base.GetVersion() == 1)
			{
				WriteField(this.authorityCode, "/Preamble/standardName/GlobalAdministeringAuthorityCode", true);
				WriteField(this.versionIdentifier, "/Preamble/standardVersion/VersionIdentifier", true);
			}
			else if (base.GetVersion() == 0)
			{
				WriteField(this.versionIdentifier, "/Preamble/VersionIdentifier", true);
				WriteField(this.timeStamp, "/Preamble/DateTimeStamp", true);
				WriteField(this.authorityCode, "/Preamble/GlobalAdministeringAuthorityCode", true);
				TextBuffer sw = new TextBuffer();
				WriteField(sw, "/Preamble/GlobalUsageCode", true);
				if (sw.dTi("test"))
				{
					this.usageCode = 0;
				}
				else if (sw.dTi("production"))
				{
					this.usageCode = 1;
				}
				else
				{
					throw new EdiException(3008, "Unknown value for GlobalUsageCode.");
				}
			}
		}
		
		public bool GetWriteDeclaration()
		{
			bool value = this.writeDeclaration;
			return value;
		}
		public string GetAuthorityCode()
		{
			string value = this.authorityCode.y();
			return value;
		}
		public string GetVersion2()
		{
			string value = this.versionIdentifier.y();
			return value;
		}
		/// <summary>
		/// Returns usageCode, not the layout number; BuildContent and Validate get the layout from
		/// base.GetVersion().
		/// </summary>
		public int GetVersion()
		{
			int value = this.usageCode;
			return value;
		}
		public string GetTimeStamp()
		{
			string value = this.timeStamp.y();
			return value;
		}
		public void SetWriteDeclaration(bool value)
		{
			this.writeDeclaration = value;
		}
		public void SetAuthorityCode(string value)
		{
			this.WriteValue(this.authorityCode, value);
		}
		public void SetVersion(string value)
		{
			this.WriteValue(this.versionIdentifier, value);
		}
		/// <summary>
		/// Unlike the string setters, which go through WriteValue, this one marks the document
		/// dirty directly.
		/// </summary>
		public void SetUsageCode(int value)
		{
			this.usageCode = value;
			IsDirty = true;
		}
		public void SetTimeStamp(string value)
		{
			this.WriteValue(this.timeStamp, value);
		}

	}

	/// <summary>
	/// Plain name and value holder; with the parameterless constructor, both start as empty
	/// strings.
	/// </summary>
	internal sealed class NameValuePair2 : ClaimBase
	{

		private string name = "";
		private string value = "";

		public NameValuePair2()
		{
		}

		public NameValuePair2(string name, string value)
		{
			this.name = name;
			this.value = value;
		}

		public string GetName()
		{
			string value = this.name;
			return value;
		}

		public string GetValue()
		{
			string value = this.value;
			return value;
		}

		public void SetName(string value)
		{
			this.name = value;
		}

		public void SetValue(string value)
		{
			this.value = value;
		}

	}
	#endregion

	#region HTTP/MIME protocol classes.

	/// <summary>
	/// A collection of HTTP response headers.
	/// </summary>
	internal sealed class HeaderCollection
	{

		public void Clear()
		{
			this.table.Clear();
			this.keys.SetSize(0);
		}

		/// <summary>
		/// Names are lowercased, so "Content-Type" and "content-type" share one entry. The first
		/// add records the name in keys, and later adds append values. A null name throws in
		/// ToLower.
		/// </summary>
		public void Add(string name, string value)
		{
			name = name.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			ObjectList values = this.GetValues(name);
			if (values == null)
			{
				values = new ObjectList();
				this.table[name] = values;
				keys.Add(name);
			}
			values.Add(value);
		}

		public ObjectList GetKeys()
		{
			ObjectList value = this.keys;
			return value;
		}

		public ObjectList GetValues(string name)
		{
			name = name.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			ObjectList value = (ObjectList)this.table[name];
			return value;
		}

		/// <summary>
		/// Returns null when the name is absent or has no values.
		/// </summary>
		public string GetFirstValue(string name)
		{
			ObjectList values = GetValues(name);
			if (values == null || values.Count == 0)
			{
				return null;
			}
			else
			{
				return (string)values[0];
			}
		}

		/// <summary>
		/// Writes one "name: value\r\n" line per stored value, using the lowercased name; two adds
		/// for Content-Type give two lines. Names come from CollectionUtil.H over the table, not
		/// from keys.
		/// </summary>
		public override string ToString()
		{
			EscapingBuilder sb = new EscapingBuilder();
			System.Collections.IEnumerator names = CollectionUtil.H(this.table);
			while (names.MoveNext())
			{
				string name = (string)names.Current;
				ObjectList values = GetValues(name);
				for (int i = 0; i < values.Count; i++)
				{
					sb.dCh(name + ": " + (string)values[i] + "\r\n");
				}
			}
			return sb.K();
		}

		/// <summary>
		/// keys keeps names in first-add order; table maps each lowercased name to its ObjectList
		/// of values.
		/// </summary>
		private ObjectList keys = new ObjectList();
		private System.Collections.Hashtable table = new System.Collections.Hashtable();

		public HeaderCollection()
		{
		}
	}

	/// <summary>
	/// Represents a file attachment
	/// </summary>
	internal sealed class AttachmentPart : MimePart
	{
		private string contentLocation = "";
		private string description = "";
		private string tempDirectory = "";

		public AttachmentPart(bool isInternal, MimeMessage2 package) : base(isInternal, package) { }

		/// <summary>
		/// Passes NewLine2.C as content and empty strings for every text field.
		/// </summary>
		public AttachmentPart() : this(NewLine2.C, "", "", "", "") { }

		public AttachmentPart(byte[] content, string contentType, string descriptionText, string location, string fileName)
		{
			this.SetContent(content);
			this.SetContentType(contentType);
			this.SetFileName(fileName);
			this.SetContentLocation(location);
			this.SetDescription(descriptionText);
			this.dhl(2);
			this.dhW("attachment");
			this.SetContentType(contentType);
		}
		
		public void SetContent(byte[] value)
		{
			dhu(value);
		}
		
		public byte[] GetContent()
		{
			byte[] value = this.X();
			return value;
		}
		
		public void SetContentLocation(string value)
		{
			this.contentLocation = value;
		}
		
		public string GetContentLocation()
		{
			string value = this.contentLocation;
			return value;
		}

		/// <summary>
		/// Each content type goes both to the base part and to dgz.
		/// </summary>
		public override void SetContentType(string value)
		{
			base.SetContentType(value);
			dgz(value);
		}
		
		/// <summary>
		/// Calls base.ResolveFile directly, so the temp-directory step in the override below does
		/// not run here.
		/// </summary>
		public string GetFilePath()
		{
			string value = base.ResolveFile();
			return value;
		}
		
		
		/// <summary>
		/// When C is false, k is seeded from q() if it is empty. With a tempDirectory set, a new
		/// path joins tempDirectory with D() of k, CollectionUtil.w gets the old and new
		/// FileHelper, and k takes NM() of the new one; the base method then resolves.
		/// </summary>
		public override string ResolveFile()
		{
			if (!this.C)
			{
				string tp = this.q();
				if (this.k.Length == 0)
				{
					this.k = tp;
				}

				if (this.tempDirectory.Length > 0)
				{
					FileHelper fi = new FileHelper(tp);
					FileHelper fiNew = new FileHelper(System.IO.Path.Combine(this.tempDirectory, new FileHelper(this.k).D()));
					CollectionUtil.w(fi, fiNew);
					this.k = fiNew.NM();
				}
			}

			string value = base.ResolveFile();
			return value;
		}
		
		public void SetDescription(string value)
		{
			this.description = value;
		}
		
		public string GetDescription()
		{
			string value = this.description;
			return value;
		}
		
		public void SetBody(NativeStream value)
		{
			this.dhx(value);
		}

		public NativeStream GetBody()
		{
			NativeStream value = base.TH();
			return value;
		}


		public void SetFileName(string value)
		{
			this.dhR(value);
		}
		
		public string GetAttachmentName()
		{
			string value = this.n();
			return value;
		}
		
		/// <summary>
		/// An empty value skips the temp-directory step in ResolveFile.
		/// </summary>
		public void SetTempDirectory(string value)
		{
			this.tempDirectory = value;
		}
		
		
		public void SetEncodedBody(NativeStream value)
		{
			this.dhY(value);
		}

		public NativeStream GetEncodedBody()
		{
			NativeStream value = base.TD();
			return value;
		}

	}
	#endregion
}
