/*
 * Holds the settings of one trading partner, or of the local side named "self", read from XML
 * profiles. LoadProfile and LoadAggregate fill the attributes table through ParseProfile, which
 * walks the root element's children and sends DataDir to SetDataDirectory. The getters then read
 * that table, turning flag strings into booleans through IsTrue and certificate entries into
 * Certificate objects through CreateCertificate. The data directory and the partner name are
 * shared state: the partner folder and the Incoming, Logs and PendingInfo paths are built from
 * dataDir plus the partner name passed through EncodeDirectoryName. When the owner is an
 * IPairWriter, partner selection and SetAttribute calls are forwarded to it.
 */
using System;
using System.Collections;

namespace QueryRewriting
{
	internal sealed class PartnerProfile: CryptoSettings, IFileOperator
	{
		public PartnerProfile(Object owner, Object context):base(context)
			{

			// The owner is kept as pairWriter only when it implements IPairWriter; otherwise
			// pairWriter stays null and both forwarding paths, in LoadPartnerProfile and
			// SetAttribute, are skipped.
			bool isNotWriter = !(owner is IPairWriter);
			if (!isNotWriter) 
				this.pairWriter = (IPairWriter)owner;
			this.xmlReader = new DavXmlReader(this,context);
			// Reset runs after xmlReader is created because it calls methods on the reader;
			// swapping these two lines would throw a NullReferenceException.
			this.Reset();
			return ;
		}



        /// <summary>
        /// Base directory under which me.cfg and the per-partner folders are looked up; LoadProfile
        /// refuses to run while it is empty or null.
        /// </summary>
        private string dataDir = "";
        private string partnerName = "";
        private bool optionFlag = true;
		/// <summary>
		/// Element name to text pairs from the last parsed profile; LoadProfile and LoadAggregate
		/// replace it with a fresh table before parsing, so values from a previous partner do not
		/// carry over.
		/// </summary>
		private System.Collections.Hashtable attributes = new System.Collections.Hashtable();

		private DavXmlReader xmlReader = null;
		private IPairWriter pairWriter = null;
		private int counter = 0;



        public static string EncodeDirectoryName(string name)
		{
			// Runs the name through Base64Transform, then rewrites the resulting string character
			// by character for HeaderWriter: '*' becomes "%2a", a "%20" sequence becomes one
			// space, and a '.' in the last position becomes "%2E". For example, if the transformed
			// text were "a%20b*.", the builder would receive 'a', ' ', 'b', "%2a", "%2E".
			Base64Transform transform = new Base64Transform(null, new Object());
			transform.S(StringHelper2.aG(name));
			transform.q(3);
			transform.aq(2);
			String encoded = StringHelper2.Uz(transform.W());
			HeaderWriter builder = new HeaderWriter();

			for (int i = 0; i < encoded.Length; i++)
			{
				char c = encoded[i];
				if (c == '*')
				{
					builder.dCL("%2a");
				}
				else if ((i < encoded.Length - 3) && (c == '%') && (encoded[i + 1] == '2') && (encoded[i + 2] == '0'))
				{
                    // Because of the i < Length - 3 bound, a "%20" that ends the string, as in
                    // "ab%20" where '%' is at index 2 of 5, fails the test and its three
                    // characters pass through unchanged.
                    builder.dCL(' ');
					// Skips the '2' and '0' already consumed; the loop's own i++ then moves past
					// them.
					i += 2;
				}
				else if ((i == encoded.Length - 1) && (c == '.'))
				{
					builder.dCL("%2E");
				}
				else
				{
                    builder.dCL(c);
				}
			}
			return builder.W();
		}



		private Certificate CreateCertificate(string storeType, string store, string password, string subject)
		{
			// An explicit storeType is parsed as an integer, and int.Parse throws FormatException
			// on non-numeric text; otherwise the code is picked from whether a password is present
			// and whether file.c() is true for the store path.
			int storeTypeCode = 0;
			bool hasStore = !(store == null);
			if (!hasStore) return null;

			if (storeType == null)
			{
				FileHandle file = new FileHandle(store);
				// When neither check on the path as given succeeds, the store is retried relative
				// to dataDir, and store is replaced with file.GG() only if that second handle
				// passes file.c().
				if (!((file.c()) || (file.Gc())))
				{
					file = new FileHandle(this.dataDir + FileHandle.Gb() + store);
					if (file.c()) store = file.GG();
				}

				// Worked cases: a password with file.c() true gives 2, a password otherwise gives
				// 3; no password with file.c() true gives 8, otherwise 9. The handle tested here
				// is the dataDir-relative one whenever the first lookup failed.
				if (password != null)
				{
					if (file.c()) storeTypeCode = 2;
					else storeTypeCode = 3;
				}
				else
				{
					if (file.c()) storeTypeCode = 8;
					else storeTypeCode = 9;
				}
			}
			else
			{
				storeTypeCode = int.Parse(storeType);
			}

			// A missing subject falls back to "*".
			if (subject == null)
				subject = "*";

			return new Certificate(storeTypeCode, store, password, subject);
		}



		private bool IsTrue(string value)
		{
            // Returns true only when value is non-null and StringHelper2.GM(value, "true") returns
            // true, so an absent attribute reads as false.
            bool notTrue = value == null || !StringHelper2.GM(value, "true");
            if (!notTrue)
            {
                return true;
            }
            return false;
		}



		private void ParseProfile(string source, string rootName, bool fromFile)
		{	
			// Loads XML either from a path (fromFile) or from the text itself, then copies each
			// child of the root into attributes. With rootName null the first element decides:
			// MyInfo sets partnerName to "self", PartnerInfo takes partnerName from its
			// Organization element, and anything else throws PgpException 607.
			int count=0;
			String rootElement;
			// Repeats the two reader calls that Reset makes, ahead of loading the new source.
			this.xmlReader.dni();
			this.xmlReader.qm(true);
			
			if (fromFile == true)
				this.xmlReader.Tb(source);
			else
				this.xmlReader.duf(source);
			
			bool check = !(rootName == null);
			if (!check)
			{
				this.xmlReader.qR("/[1]");
				

				rootElement = this.xmlReader.Yz();
				check = !rootElement.Equals("MyInfo");

				if (!check)
				{
					rootName = "MyInfo";
					partnerName = "self";
				}
				else
				{
					check = !rootElement.Equals("PartnerInfo");

					if (!check)
					{
						rootName = "PartnerInfo";
						this.xmlReader.qR("/PartnerInfo/Organization");
						partnerName = this.xmlReader.nW();
					}
					else
					{
						String message = "Invalid aggregate, the root element should either be MyInfo or PartnerInfo.";
						throw new PgpException(607,message);
					}
				}	
			}
			this.xmlReader.qR("/" + rootName);


            XmlElement element = null;
			ObjectList2 children = this.xmlReader.YI();
			count = children.Count;

            for (int i = 0; i < count; i++)
            {
                element = (XmlElement)children[i];
				String elementName = element.G();
                String elementValue = element.Cb();

                // DataDir is not stored as an attribute; SetDataDirectory may throw 601 here, and
                // a new value changes the base used by later certificate and partner lookups.
                if (elementName.Equals("DataDir"))
                {
                    this.SetDataDirectory(elementValue);
                }
                else
                {
                    DictionaryHelper.D(attributes, elementName, elementValue);
                }
            }
		}




		private void LoadSelfProfile()
		{
			try
			{
				// A missing me.cfg is not an error, and the attributes table, already emptied by
				// LoadProfile, stays empty. Any exception raised in this try, including a 607 from
				// ParseProfile, is rethrown as PgpException 604.
				FileHandle configFile = new FileHandle(this.dataDir + FileHandle.S() + "me.cfg");
				bool missing = !configFile.c();
				if (!missing)
				{
					this.ParseProfile(configFile.GG(), "MyInfo", true);

				}
			}
			catch (System.Exception ex)
			{
				String message = "Cannot load self profile: " + PgpException.D(ex);

				throw new PgpException(604, message);
			}

		}



		private void LoadProfile(string name, bool notifyWriter)
		{		
			// The data directory is checked before the name, so a call with neither set reports
			// 602, not 606.
			bool check= !(this.dataDir == null || this.dataDir.Length == 0);
			if (!check)
			{
				throw new PgpException(602, "This operation requires data directory to be set.");
			}

			check= !(name==null || name.Equals(""));
			if (!check)
			{
				throw new PgpException(606, "Partner name not specified.");
			}
		
			// partnerName is set before loading, so it keeps the requested name even when loading
			// throws, while attributes are left empty.
			this.attributes = new System.Collections.Hashtable();
			this.partnerName = name;


			// Names for which StringHelper2.GM(name, "self") is true load me.cfg; every other name
			// loads a partner folder.
			check= !(StringHelper2.GM(name, "self"));
			if (!check)
			{
				this.LoadSelfProfile();
			}
			else
			{
				this.LoadPartnerProfile(name, notifyWriter);
			}
		}




		private void LoadPartnerProfile(string name, bool notifyWriter)
		{

			string[] directories = new string[1];
			// The partner folder is dataDir, the FileHandle.S() value and the encoded name; this
			// one-element array is what WriteNameList receives.
			directories[0] = this.dataDir + FileHandle.S() + EncodeDirectoryName(name);

			try
			{						
				// The name list goes out when notifyWriter is set and a writer exists. Otherwise
				// the call is skipped.
				bool skip = !((notifyWriter == true) && (pairWriter != null));
				if (!skip)
				{
					this.pairWriter.WriteNameList(name, directories);
				}


				FileHandle configFile = new FileHandle(directories[0] + FileHandle.S() + "partner.cfg");
				skip = !configFile.c();
				if (!skip)
				{
					this.ParseProfile(configFile.GG(), "PartnerInfo", true);
				}
				else
				{

					string[] parts = new string[5];
					parts[0] = "No such partner. [";
					parts[1] = name;
					parts[2] = "] Directory expected [";
					parts[3] = EncodeDirectoryName(name);
					parts[4] = "]";
					string message = string.Concat(parts);
					// This exception is caught by the catch below and rewrapped, still with code
					// 606 and the prefix "Cannot load partner profile. ". Failures in
					// WriteNameList or ParseProfile are wrapped the same way.
					throw new PgpException(606, message);

				}

			}
			catch (System.Exception ex)
			{	
				string message = "Cannot load partner profile. " + PgpException.D(ex);
				throw new PgpException(606, message);

			}			

		}



        public string GetPartnerName()
        {
            string result = this.partnerName;
            return result;
        }



        public void SetDataDirectory(string directory)
        {
            // Null or empty input is stored as is with no check. Any other value is kept only if
            // file.Gt() returns true; a false result or any exception during the check becomes
            // PgpException 601 and leaves the old dataDir in place.
            bool isSet = directory != null && !directory.Equals("");
			if (!isSet)
			{
				this.dataDir = directory;
			}
            else
            {
			    try
			    {
				    FileHandle file = new FileHandle(directory);
				    isSet = file.Gt();
				    if (!isSet)
				    {
					    throw new PgpException(601, "Cannot access data directory.");
				    }
			        
					this.dataDir = directory;
			    }
			    catch(System.Exception)
			    {
				    throw new PgpException(601, "Cannot access data directory.");
			    }
            }
        }


        public string GetIncomingDirectory()
        {
            FileHandle directory;
            string result;
            try
            {
                // Returns null for an empty or exactly "self" partner name and for any exception.
                // Otherwise, for partner "acme", the joined string is dataDir, FileHandle.S(),
                // EncodeDirectoryName("acme"), FileHandle.S() and "Incoming", and the result is
                // that handle's GG() value.
                bool isSelf = this.partnerName.Equals("") || this.partnerName.Equals("self");
                if (!isSelf)
                {
					string[] parts = new string[5];
					parts[0] = this.dataDir;
					parts[1] = FileHandle.S();
					parts[2] = EncodeDirectoryName(this.partnerName);
					parts[3] = FileHandle.S();
					parts[4] = "Incoming";
                    directory = new FileHandle(string.Concat(parts));
                    result = directory.GG();
                    return result;
                }
            }
            catch (System.Exception)
            {
                // Ignore any exceptions, returning null in the event
                // of an exception.                
            }

            return null;
        }


        public string GetLogsDirectory()
        {
            FileHandle directory;
            string result;
            try
            {
                // Same rules as GetIncomingDirectory, with "Logs" as the last segment.
                bool isSelf = this.partnerName.Equals("") || this.partnerName.Equals("self");
                if (!isSelf)
                {
					string[] parts = new string[5];
					parts[0] = this.dataDir;
					parts[1] = FileHandle.S();
					parts[2] = EncodeDirectoryName(this.partnerName);
					parts[3] = FileHandle.S();
					parts[4] = "Logs";
                    directory = new FileHandle(string.Concat(parts));
                    result = directory.GG();
                    return result;
                }
            }
            catch (System.Exception)
            {
                // Ignore any exceptions, returning null in the event
                // of an exception.                
            }

            return null;
        }


        public string GetPendingInfoDirectory()
        {
            FileHandle directory;
            string result;
            try
            {
                // Same rules again, with "PendingInfo" as the last segment.
                bool isSelf = this.partnerName.Equals("") || this.partnerName.Equals("self");
                if (!isSelf)
                {
					string[] parts = new string[5];
					parts[0] = this.dataDir;
					parts[1] = FileHandle.S();
					parts[2] = EncodeDirectoryName(this.partnerName);
					parts[3] = FileHandle.S();
					parts[4] = "PendingInfo";
                    directory = new FileHandle(string.Concat(parts));
                    result = directory.GG();
                    return result;
                }
            }
            catch (System.Exception)
            {
				// Ignore any exceptions, returning null in the event
				// of an exception.                
            }

            return null;
        }

        public string GetEmail()
        {
            string result = (string)DictionaryHelper.Y(attributes, "Email");
            return result;
        }

        public string GetAsyncMdnUrl()
        {
            string result = (string)DictionaryHelper.Y(attributes, "AsyncMDNUrl");
            return result;
        }

        public string GetSslCertPassword()
        {
            string result = (string)DictionaryHelper.Y(attributes, "SSLCertPassword");
            return result;
        }

        public string GetUrl()
        {
            string result = (string)DictionaryHelper.Y(attributes, "Url");
            return result;
        }

        public string GetOrganization()
        {
            string result = (string)DictionaryHelper.Y(attributes, "Organization");
            return result;
        }

        public Certificate GetEncryptionCert()
        {
			// Without an EncryptionCert store entry no certificate is built, and the password is
			// only read after that check.
			string storeType = (string)DictionaryHelper.Y(attributes, "EncryptionCertStoreType");
			string subject = (string)DictionaryHelper.Y(attributes, "EncryptionCertSubject");
			string store = (string)DictionaryHelper.Y(attributes, "EncryptionCert");
			bool hasStore = !(store == null);
			if (!hasStore) return null;

			string password = (string)DictionaryHelper.Y(attributes, "EncryptionCertPassword");

			Certificate certificate = this.CreateCertificate(storeType, store, password, subject);
			return certificate;
        }

        public Certificate GetSigningCert()
        {
			// Same steps as GetEncryptionCert, over the SigningCert entries.
			string storeType = (string)DictionaryHelper.Y(attributes, "SigningCertStoreType");
			string subject = (string)DictionaryHelper.Y(attributes, "SigningCertSubject");
			string store = (string)DictionaryHelper.Y(attributes, "SigningCert");
			bool hasStore = !(store == null);
			if (!hasStore) return null;

			string password = (string)DictionaryHelper.Y(attributes, "SigningCertPassword");

			Certificate certificate = this.CreateCertificate(storeType, store, password, subject);
			return certificate;
        }

        public Certificate GetSslCert()
        {
			// Same steps again, over the SSLCert entries; the password key is also the one
			// GetSslCertPassword reads.
			string storeType = (string)DictionaryHelper.Y(attributes, "SSLCertStoreType");
			string subject = (string)DictionaryHelper.Y(attributes, "SSLCertSubject");
			string store = (string)DictionaryHelper.Y(attributes, "SSLCert");
			bool hasStore = !(store == null);
			if (!hasStore) return null;

			string password = (string)DictionaryHelper.Y(attributes, "SSLCertPassword");

			Certificate certificate = this.CreateCertificate(storeType, store, password, subject);
			return certificate;
        }

        public bool IsSignOptionSet()
        {
            // Flags such as OptionSign count as set only when IsTrue accepts the stored text, so a
            // profile without the element gives false.
            bool result = this.IsTrue((string)DictionaryHelper.Y(attributes, "OptionSign"));
            return result;
        }

        public bool IsEncryptOptionSet()
        {
            bool result = this.IsTrue((string)DictionaryHelper.Y(attributes, "OptionEncrypt"));
            return result;
        }

        public bool IsCompressOptionSet()
        {
            bool result = this.IsTrue((string)DictionaryHelper.Y(attributes, "OptionCompress"));
            return result;
        }

        public bool IsSignRequired()
        {
            bool result = this.IsTrue((string)DictionaryHelper.Y(attributes, "RequireSign"));
            return result;
        }

        public bool IsMdnRequested()
        {
            bool result = this.IsTrue((string)DictionaryHelper.Y(attributes, "RequestMDN"));
            return result;
        }

        public bool IsEncryptRequired()
        {
            bool result = this.IsTrue((string)DictionaryHelper.Y(attributes, "RequireEncrypt"));
            return result;
        }

        public bool IsMdnSignedRequested()
        {
            string value = (string)DictionaryHelper.Y(attributes, "RequestMDNSigned");
            bool result;
            // Unlike the other flags, RequestMDNSigned defaults to true when the element is
            // missing or empty; only present text goes to IsTrue, and any text it rejects gives
            // false.
            bool isSet = value != null && !value.Equals("");
            if (!isSet)
            {
                result = true;
            }
            else
            {
                result = this.IsTrue((string)DictionaryHelper.Y(attributes, "RequestMDNSigned"));
            }

            return result;
        }

        public bool IsMdnSynchronousRequested()
        {
            string value = (string)DictionaryHelper.Y(attributes, "RequestMDNSynchronous");
            bool result;
            // RequestMDNSynchronous follows the same default-to-true rule as RequestMDNSigned.
            bool isSet = value != null && !value.Equals("");
            if (!isSet)
            {
                result = true;
            }
            else
            {
                result = this.IsTrue((string)DictionaryHelper.Y(attributes, "RequestMDNSynchronous"));
            }

            return result;
        }



        public void SelectPartner(string name)
        {
			// notifyWriter is passed as true here, so WriteNameList runs whenever a writer is
			// present.
			this.LoadProfile(name, true);
            return;
        }

        public void LoadAggregate(string e)
        {
            try
            {
                // Parses XML text rather than a file, letting the root element choose between
                // MyInfo and PartnerInfo. Only PgpException is rewrapped as 607; other exception
                // types propagate unchanged. dataDir is not cleared first, but a DataDir element
                // in the text can replace it.
                this.attributes = new System.Collections.Hashtable();
                this.ParseProfile(e, null, false);
            }
            catch (PgpException ex)
            {
                throw new PgpException(607, "Invalid aggregate: " + PgpException.D(ex));
            }
        }


        public string GetAttribute(string name)
        {
            string result = (string)DictionaryHelper.Y(attributes, name);
            return result;
        }

        public void Reset()
        {
            // Returns the object to its constructed state: reader calls repeated, no data
            // directory, no partner, empty attributes. After Reset, LoadProfile throws 602 until a
            // data directory is set again.
            this.xmlReader.dni();
            this.xmlReader.qm(true);
            this.dataDir = "";
            this.partnerName = "";
            this.optionFlag = true;
			this.attributes.Clear();
            return;
        }

        public void CreateFolder(string path)
        {
            return;
        }

        public void DeleteFolder(string path)
        {
            return;
        }


        public void CopyFile(string source, string target, string name, bool overwrite)
        {
            return;
        }

        public void OpenFile(string path)
        {
            return;
        }

        public override void SetAttribute(int code, string value)
        {
			// The code and value reach the writer only when the owner supplied one; otherwise the
			// call has no effect.
			bool hasWriter = !(this.pairWriter == null); if (hasWriter) this.pairWriter.WriteCodePair(code, value);
            return;
        }

        public void ListFiles(string path, string[] names)
        {
            return;
        }

        public void RenameFile(string path)
        {
            return;
        }

        public void MoveFile(string path)
        {
            return;
        }

        public void LockFile(string path)
        {
            return;
        }

        public void LinkFile(string source, string target)
        {
            return;
        }

        public void MoveTree(string source, string target, string name, bool overwrite)
        {
            return;
        }

        public void CompareFiles(string first, string second)
        {
            return;
        }
	}
}
