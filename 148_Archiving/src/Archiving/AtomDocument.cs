/*
 * Holds either an Atom feed or a single Atom entry. Incoming bytes have any UTF-8 BOM stripped and
 * are parsed through the Reader parser into a FeedDocument for feed-level items and a
 * FeedEntryList of EntryDocument objects. ToBytes rebuilds the XML text only when the feed or an
 * entry reports a change, and otherwise returns the cached bytes. Reset recreates these containers
 * and configures both parsers, so the load paths run it before parsing and clear the change flags
 * afterwards. The update methods write entry metadata into the base message, re-parse the result
 * through Builder, and keep that single entry. Base-class parse callbacks are forwarded to an
 * EventListener when the constructor's base object is one.
 */
using System;

#region AtomDocument
namespace Archiving
{
    internal sealed class AtomDocument : EngineInfoProvider
    {
        public AtomDocument(object prmBase, object prmMessage)
            : base(prmBase, prmMessage)
        {
            // The listener is taken only when prmBase implements EventListener; otherwise
            // m_handler stays null and the On* callbacks below forward nothing.
            if (prmBase is EventListener)
            {
                m_handler = (EventListener)prmBase;
            }
            OB(0L);
            // Reader parses incoming text and answers property lookups, while Builder re-parses
            // the message produced by UpdateEntry and UpdateMedia.
            Reader = new FeedParser(this, prmMessage);
            Builder = new FeedParser(this, prmMessage);

            ((AuthenticatorBase)this).Y.dCk("UTF-8");

            // Reset must follow the parser creation because it calls into both parsers; an
            // EdiException from it is swallowed, so construction still completes.
            try
            {
                Reset();
            }
            catch (EdiException) { }
        }

        /// <summary>
        /// Release this instance of AtomDocument.
        /// </summary>
		public override void Dispose(bool fImmediate)
		{
			if (Reader != null)
			{
				Reader.Dispose();
			}
			if (Reader != null)
			{
				Builder.Dispose();
			}
			// The base is disposed only after the parsers.
			base.Dispose(fImmediate);
		}

        #region EngineInfoProvider

		/// <summary>
		/// Every container is replaced rather than emptied, so objects handed out earlier by
		/// GetState, GetEntries or GetCurrentEntry are no longer the ones this instance holds.
		/// </summary>
		public override void Reset()
		{
			m_pOptionalItems = new FeedDocument();
			// The entry list is bound to the new feed root, so adds and removals through it also
			// edit that root's children.
			m_pEntries = new FeedEntryList(m_pOptionalItems.GetRoot());
			m_oFeedMetadata = new EntryDocument();
			m_abMessageBytes = AuthenticatorBase.d;
			m_pAttributes.Clear();
			Reader.dii();
			Reader.Ys(true);
			Builder.dii();
			Builder.Ys(true);
			Reader.TA(ATOM_NAMESPACE);
			Builder.TA(ATOM_NAMESPACE);
		}

        public void Load(byte[] data)
        {
            // The converted input goes to ParseBytes, which resets the document and then parses it
            // either as a feed or as a single entry.
            ParseBytes(ByteConverter.L(data));
        }

		public byte[] ToBytes()
		{
            // The message is rebuilt only when HasChanges reports an edit; otherwise the bytes
            // last parsed or built are returned as they are. If building fails, the cached bytes
            // are replaced with a value derived from the exception, so the caller receives bytes
            // instead of an exception.
            if(HasChanges())
                try
                {
                    BuildMessage();
                }
                catch(EdiException oException)
                {
                    m_abMessageBytes = ((AuthenticatorBase)this).Y.dCQ(oException.r());
                }

            return m_abMessageBytes;
		}

        /// <summary>
        /// Checks to see if the feed or any of the entries have changed.
        /// </summary>
        /// <returns>True if anything has changed.</returns>
        private bool HasChanges()
        {
            // The feed-level flag is checked first, then each entry's xmlCurrent flag; the first
            // flag that is set returns true.
            if(m_pOptionalItems.IsChanged)
            {
                return true;
            }
            
            for (int i = 0; i < m_pEntries.Size(); ++i)
            {
                if (((EntryDocument)m_pEntries.GetItem(i)).xmlCurrent)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The same flag is applied to the feed document and to every entry currently listed. The
        /// load and build paths pass false, so freshly produced content counts as unchanged.
        /// </summary>
        private void SetChanged(bool src)
        {
            m_pOptionalItems.IsChanged = src;
            for (int i = 0; i < m_pEntries.Size(); ++i)
            {
                ((EntryDocument)m_pEntries.GetItem(i)).xmlCurrent = src;
            }
        }

        /// <summary>
        /// The live list is returned, not a copy, so changes made through it alter the xmlns
        /// attributes that BuildMessage writes.
        /// </summary>
        public ObjectList GetNamespaces()
		{
			ObjectList val = m_pAttributes;
			return val;
		}

		public FeedDocument GetState()
		{
			FeedDocument val = m_pOptionalItems;
			return val;
		}

        /// <summary>
        /// Marking the new state as changed forces the next ToBytes call to rebuild the message
        /// from it.
        /// </summary>
        public void SetState(FeedDocument src)
        {
            m_pOptionalItems = src;
            m_pOptionalItems.IsChanged = true;
        } 

		public override void SetContentType(string strValue)
		{
			m_strContentType = strValue;
		}

		public override string GetContentType()
		{
			string val = m_strContentType;
			return val;
		}

		public ObjectList GetEntries()
		{
			ObjectList val = m_pEntries;
			return val;
		}

		/// <summary>
		/// The stored value is the starting text that AddSlugHeader builds on before it sets the
		/// base title.
		/// </summary>
		public override void SetTitle(string strValue)
		{
			this.m_strLogin = ByteConverter.f(strValue);
		}

        public override string GetTitle()
		{
			string val = this.m_strLogin;
			return val;
		}

        /// <summary>
        /// The slug is kept in title; AddSlugHeader adds a Slug line only when it is non-empty.
        /// </summary>
        public string GetSlug()
		{
			string val = title;
			return val;
		}

        public void SetSlug(string value)
        {
            title = value;
        }

		public EntryDocument GetCurrentEntry()
		{
			EntryDocument val = m_oFeedMetadata;
			return val;
		}

		public void SetCurrentEntry(EntryDocument src)
		{
			m_oFeedMetadata = src;
		}

        /// <summary>
        /// A non-empty path switches UpdateEntry and UpdateMedia to publishing that file, and lets
        /// ApplyContentType pick a type from its extension.
        /// </summary>
        public string GetFilePath()
		{
			string val = media;
			return val;
		}

		public void SetFilePath(string value)
		{
			media = value;
		}

        /// <summary>
        /// Only the "MaxEntries" setting is handled here. When nHdr.dlz() holds, the current limit
        /// is returned as text ("-1" by default); otherwise the limit is replaced with nHdr.dSg()
        /// and an empty string is returned. The parse loops treat -1 as no limit; with 2, a feed of
        /// five entries keeps only the first two in the list.
        /// </summary>
        protected internal override string GetSettingValue(ConfigItem nHdr)
		{
			if (nHdr.dCh("MaxEntries"))
			{
				if (nHdr.dlz())
				{
					return "" + m_iMaxEntries;
				}
				m_iMaxEntries = nHdr.dSg();
			}
			else
			{
				return base.GetSettingValue(nHdr);
			}
			return "";
		}

        #endregion

        /// <summary>
        /// Adds a link to the vector of links.
        /// </summary>
        public void AddNamespace(string name, string value)
        {
            // No duplicate check is made here; BuildMessage writes one xmlns attribute per stored
            // declaration.
            m_pAttributes.Add(new NamespaceDeclaration(value, name));
        }

        /// <summary>
        /// Sets the message from the generic data schema as an Entry document.
        /// </summary>
        public void PostEntry(string strMsg)
        {
            // The slug header and the content type are applied to the base before the message text
            // is set.
            AddSlugHeader();
            base.SetContentType(m_strContentType);
            jn(AuthenticatorBase.d);
            c(strMsg);
        }


        /// <summary>
        /// Adds Slug for media-entry object in full-read mode
        /// </summary>
        private void AddSlugHeader()
        { 
                // The builder starts from the SetTitle value. The text "Slug: " + title + "\r\n"
                // is passed to it only when a slug is set, and the builder's result becomes the
                // base title.
                EscapingBuilder pMessage = new EscapingBuilder(m_strLogin);

                if (title.Length > 0)
                {
                    pMessage.dCh("Slug: " + title + "\r\n");
                }
                base.SetTitle(pMessage.K());
        }

        /// <summary>
        /// Retrieve the value of the specified virtual property.
        /// </summary>
        public string GetPropertyValue(string prmName)
        {
            // The reader is bound to the feed root on first use when it has no current node yet.
            if ((Reader.Y == null))
            {
                Reader.s(m_pOptionalItems.GetRoot());
            }

            // Absolute names must begin with "/feed/" or "/entry/": "/other/x" is rejected with
            // 501, while a relative name such as "title" passes this check.
            if (prmName.StartsWith("/", StringComparison.Ordinal) && !prmName.StartsWith("/feed/", StringComparison.Ordinal) && !prmName.StartsWith("/entry/", StringComparison.Ordinal))
            {
                throw new EdiException(501, "Invalid property name");
            }

            string strDataType = "";

            // An "@" at position 0 is ignored. If the character before the first "@" is "[", that
            // "@" belongs to a predicate and only a later "@" splits the name; a plain "@", as in
            // "/feed/link@href", splits at once. The chosen index divides prmName into the element
            // path and strDataType.
            if (prmName.IndexOf("@", StringComparison.Ordinal) > 0)
            {
                int ix = prmName.IndexOf("@", StringComparison.Ordinal);

                if (ByteConverter.Nd(prmName, ix - 1, ix) == "[")
                {
                    if (prmName.IndexOf("@", ix + 1, StringComparison.Ordinal) > ix)
                    {
                        ix = prmName.IndexOf("@", ix + 1, StringComparison.Ordinal);

                        strDataType = ByteConverter.ap(prmName, ix + 1);
                        prmName = ByteConverter.Nd(prmName, 0, ix);
                    }
                }
                else
                {
                    strDataType = ByteConverter.ap(prmName, ix + 1);
                    prmName = ByteConverter.Nd(prmName, 0, ix);
                }
            }

            // Any failure while navigating to the path is reported as the same 501 error.
            try
            {
                Reader.YX(prmName);
            }
            catch (Exception)
            {
                throw new EdiException(501, "Invalid property name");
            }

            string strValue = "";
            ElementAttribute pElement;

            // With an attribute part, the first attribute of the current node whose type matches
            // is used and a missing match is a 501 error; without one, the node's text is
            // returned.
            if (strDataType.Length > 0)
            {
                pElement = FindAttribute(Reader.guh, strDataType);
                if (pElement == null)
                {
                    throw new EdiException(501, "Invalid property name");
                }
                strValue = pElement.M();
            }
            else
            {
                strValue = Reader.bU();
            }


            // This call runs only after a successful read; an exception above skips it.
            Reader.YX("/");

            return strValue;
        }


		#region Message Set and Get Operations Wrt the Underlying Informational Model

        /// <summary>
        /// Finds the attribute of the specified type.
        /// </summary>
        /// <returns>The matching attribute, or null if there is none.</returns>
        private ElementAttribute FindAttribute(ObjectList itLinks, string type)
		{
			// The list is searched linearly with ordinal string equality on each item's A() value,
			// so the first match wins.
			for (int i = 0; i < itLinks.Count; i++)
			{
				if (((ElementAttribute)itLinks[i]).A().Equals(type))
				{
					return (ElementAttribute)itLinks[i];
				}
			}
			return null;
		}
		
		/// <summary>
		/// Sets the message from the specified string and parses it when its content type is Atom.
		/// </summary>
		public void ParseMultipart(string strMsg)
		{
			// The slug header and the content type are applied before the message text is set.
			AddSlugHeader();

			base.SetContentType(m_strContentType);

			r(strMsg);
			// The raw message is cached before the header scan, so ToBytes returns it even when no
			// Atom part is found.
			m_abMessageBytes = RU();

			// Each header that ByteConverter.av matches as a content-type with the Atom media type
			// causes the message to be parsed again, after a fresh Reset each time.
			for (int i = 0; i < ekj.Count; i++)
			{
				AttachmentItem pHeader = (AttachmentItem)ekj[i];
				if ((pHeader != null) && ByteConverter.av(pHeader.G(), "content-type"))
				{
					if (ByteConverter.av(pHeader.r(), "application/atom+xml"))
					{
						ParseBytes(RU());
					}
				}
			}
		}
		
		/// <summary>
		/// An explicit content type wins. Next, an existing media file gets a type from its
		/// extension, compared lowercased in the invariant culture, so "photo.PNG" yields
		/// "image/png". An extension not listed leaves the base type untouched, and with no media
		/// path the Atom type is used.
		/// </summary>
		private void ApplyContentType()
		{
			if (m_strContentType.Length > 0)
			{
				base.SetContentType(m_strContentType);
			}
			else if ((media.Length > 0) && new FileHelper(media).G())
			{
				string s = ByteConverter.ap(media, media.LastIndexOf('.') + 1).ToLower(System.Globalization.CultureInfo.InvariantCulture);
				if (s.Equals("htm"))
				{
					base.SetContentType("text/html");
				}
				else if (s.Equals("txt"))
				{
					base.SetContentType("text/plain");
				}
				else if (s.Equals("jpg"))
				{
					base.SetContentType("image/jpg");
				}
				else if (s.Equals("gif"))
				{
					base.SetContentType("image/gif");
				}
				else if (s.Equals("bmp"))
				{
					base.SetContentType("image/bmp");
				}
				else if (s.Equals("png"))
				{
					base.SetContentType("image/png");
				}
				else if (s.Equals("exe"))
				{
					base.SetContentType("application/stream");
				}
			}
			else if (media.Length > 0)
			{
				base.SetContentType(m_strContentType);
			}
			else
			{
				base.SetContentType("application/atom+xml");
			}
		}



        /// <summary>
        /// Sets the message to the specified string as a Atom entry element.
        /// </summary>
        public void UpdateEntry(string strMsg)
        {
            // The current entry is written into the message before strMsg is applied.
            AddSlugHeader();
            ApplyContentType();

            // When a media path is set, its file must pass FileHelper.G(), otherwise error 303 is
            // thrown; the file is handed to n() before the message and n("") is called afterwards.
            if (media.Length > 0)
            {
                if (!(new FileHelper(media).G()))
                {

                    throw new EdiException(303, "Cannot find file \"" + media + "\".");
                }
                n(media); // publish file first
                jn(AuthenticatorBase.d);
                G(strMsg);
                n("");
            }
            else
            {
                // The current entry gets a clone of the namespace list, so later AddNamespace
                // calls do not change what it writes.
                EnsureAtomNamespace();
                m_oFeedMetadata.SetNamespaces((ObjectList) m_pAttributes.Clone());
                var metadata = new ArrayComparer();
                m_oFeedMetadata.WriteTo(metadata);
                jn(metadata.V());
                G(strMsg);
                // The built message is decoded and re-parsed by Builder. Both the current entry
                // and the single item in the entry list are then rebuilt from the parsed result,
                // replacing any entries that were there before.
                Builder.dRR(((AuthenticatorBase)this).Y.dCN(RU()));
                m_oFeedMetadata = new EntryDocument(Builder.Y, Builder.Y.K(), -1, Builder.bC());
                m_pEntries.Clear();
                m_pEntries.Add(new EntryDocument(Builder.Y, Builder.Y.K(), -1, Builder.bC()));
            }
            // Both branches end by caching the base message as the bytes that ToBytes returns.
            m_abMessageBytes = RU();
        }

        /// <summary>
        /// Publish message from the specified string as a Atom entry element for high speed encoding.
        /// </summary>
        public void UpdateMedia(string strMsg)
        {
            // This follows the same two paths as UpdateEntry, with dWC applying strMsg in place of
            // G.
            AddSlugHeader();
            ApplyContentType();

            if (media.Length > 0)
            {
                if (!(new FileHelper(media).G()))
                {

                    throw new EdiException(303, "Cannot find file \"" + media + "\".");
                }
                n(media); // publish file first
                jn(AuthenticatorBase.d);
                dWC(strMsg);
                n("");
            }
            else
            {
                EnsureAtomNamespace();
                m_oFeedMetadata.SetNamespaces((ObjectList) m_pAttributes.Clone());
                var metadata = new ArrayComparer();
                m_oFeedMetadata.WriteTo(metadata);
                jn(metadata.V());
                dWC(strMsg);
                Builder.dRR(((AuthenticatorBase)this).Y.dCN(RU()));
                m_oFeedMetadata = new EntryDocument(Builder.Y, Builder.Y.K(), -1, Builder.bC());
                m_pEntries.Clear();
                m_pEntries.Add(new EntryDocument(Builder.Y, Builder.Y.K(), -1, Builder.bC()));
            }
            m_abMessageBytes = RU();
        }
        
        /// <summary>
        /// Set the specified virtual property with the specified value.
        /// </summary>
        public void SetProperty(string prmName,string prmValue)
        {
            // "/feed/title" is stored as "title" and relative names are stored unchanged. Any
            // other absolute path, including "/entry/...", raises 501, even though
            // GetPropertyValue accepts such paths.
            if (prmName.StartsWith("/", StringComparison.Ordinal))
            {
                if (!prmName.StartsWith("/feed/", StringComparison.Ordinal))
                {
                    throw new EdiException(501, "Invalid property name");
                }
                prmName = ByteConverter.ap(prmName, "/feed/".Length);
            }

            m_pOptionalItems.SetValue(prmName,prmValue);
        }

        /// <summary>
        /// Write the cached Atom entry element to the specified file.
        /// </summary>
        public void WriteToFile(string strPath)
		{
			// The build runs even when nothing has changed, and it clears the change flags, so the
			// ToBytes call below returns exactly those freshly built bytes.
			BuildMessage();

			try
			{
				NativeStream oFout = new BufferedWriteStream(new EdiWriter(strPath));
				var bytesToWrite = ToBytes();
				oFout.kE(bytesToWrite, 0, bytesToWrite.Length);
				oFout.ddm();
			}
			catch (System.IO.IOException)
			{
				// Only IOException is turned into error 304; other exceptions pass through
				// unchanged.
				throw new EdiException(304, "Can't write to file \"" + strPath + "\".");
			}
		}

        #region Atom Validation Operations

        /// <summary>
        /// Validates the message and upgrades to the library's internal structures.
        /// </summary>
        public void LoadFeed(string strMessage)
        {
            Reset();
            SetChanged(false);

            // The string is parsed directly by Reader, with no BOM handling and no root-name
            // check.
            Reader.TM(strMessage);

            Reader.YX("/");
            m_pAttributes = Reader.bi();
            Reader.YX("/feed");

            m_pOptionalItems.SetRoot(Reader.Y);

            m_pEntries = new FeedEntryList(Reader.Y);

            FeedNode pElement = Reader.Y.n();

            // i counts every child node, not only entries, and becomes the entry's position. With
            // children title, id, entry, the entry receives 2.
            for(int i = 0; pElement != null; ++i, pElement = pElement.q())
            {
                if (ByteConverter.av("entry", pElement.U()))
                {
                    if ((m_iMaxEntries == -1) || (m_pEntries.Size() < m_iMaxEntries))
                    {
                        // AppendUnchecked records the existing element in the list only, without
                        // the Feed.X call that Add makes.
                        m_pEntries.AppendUnchecked(new EntryDocument(pElement, Reader.Y, i, ""));
                    }
                }
            }
            SetChanged(false);
        }


        /// <summary>
        /// Sets the message from the specified string and parses it when it is not empty.
        /// </summary>
        public void LoadEntry(string prmXML)
        {
            // The message is parsed only when the base yields a non-empty byte array, so empty
            // input leaves the document as it was after its last load.
            AddSlugHeader();
            base.SetContentType(m_strContentType);
            r(prmXML);
            m_abMessageBytes = RU();
            if ((m_abMessageBytes != null) && (m_abMessageBytes.Length > 0))
            {
                ParseBytes(m_abMessageBytes);
            }
        }

        /// <summary>
        /// Sets the message from the specified raw byte array.
        /// </summary>
        protected internal void ParseBytes(byte[] prmMessage)
        {
            // Reset discards all earlier state before the new bytes are cached.
            Reset();
            /* The following just sets up the messages, this doesn't parse it */
            m_abMessageBytes = prmMessage;
            // A message starting with the three BOM bytes is decoded from offset 3; a 100-byte
            // message therefore decodes 97 bytes.
            if (ArrayComparer.V(prmMessage, ByteBOM))
            {
                ParseXml(
                    ((AuthenticatorBase)this).Y.BE(
                        prmMessage, ByteBOM.Length,
                        prmMessage.Length - ByteBOM.Length));
            }
            else
            {
                ParseXml(((AuthenticatorBase)this).Y.dCN(prmMessage));
            }
        }

        private void ParseXml(string src)
		{
			// The flags are cleared before parsing as well as after, so entries added during the
			// parse do not count as edits.
			SetChanged(false);

            Reader.dRR(src);

            Reader.YX("/");
			m_pAttributes = Reader.bi();

			// For an entry root, the entry list is bound to the entry element itself at position
			// 0, and the feed-level document stays as Reset left it.
			if (Reader.bs().Equals("entry"))
			{
				Reader.YX("/entry");
				m_pEntries = new FeedEntryList(Reader.Y);
				m_pEntries.AppendUnchecked(new EntryDocument(Reader.Y, Reader.Y, 0, ""));
			}
			else
			{
				try
				{
					// Without a feed root, any failure to reach "/feed" becomes an "Invalid feed"
					// EdiException.
					Reader.YX("/feed");
				}
				catch (Exception)
				{
					throw new EdiException("Invalid feed: feed element not found.");
				}
				m_pOptionalItems.SetRoot(Reader.Y);
				m_pEntries = new FeedEntryList(Reader.Y);
				FeedNode pElement = Reader.Y.n();
				for (int i = 0; pElement != null; i++, pElement = pElement.q())
				{
					if (ByteConverter.av("entry", pElement.U()))
					{
						if ((m_iMaxEntries == -1) || (m_pEntries.Size() < m_iMaxEntries))
						{
							m_pEntries.AppendUnchecked(new EntryDocument(pElement, Reader.Y, i, ""));
						}
					}
				}
			}
			SetChanged(false);
		}
		
		#endregion

		#endregion

		#region Private Operations

		/// <summary>
		/// Adds the Atom namespace to the message being written (if it does not exist).
		/// </summary>
		private void EnsureAtomNamespace()
		{

			// Nothing is added when any declaration matches the Atom namespace by D() or the
			// "xmlns" marker by U(); otherwise the Atom namespace is added as the default one.
			for (int i = 0; i < this.m_pAttributes.Count; i++)
			{
				NamespaceDeclaration pQName = (NamespaceDeclaration)m_pAttributes[i];
				if (ATOM_NAMESPACE.Equals(pQName.D()) || ATOM_ATTRIBUTE.Equals(pQName.U()))
				{
					return;
				}
			}
			m_pAttributes.Add(new NamespaceDeclaration(ATOM_NAMESPACE, ATOM_ATTRIBUTE));
		}

		/// <summary>
		/// Write the Atom message for with/without editing.
		/// </summary>
		private void BuildMessage()
		{
			// The output is an XML declaration and a feed root with one xmlns attribute per
			// declaration. The "xmlns" marker gives a default declaration ' xmlns="..."', while a
			// prefix p gives ' xmlns:p="..."'. The feed document writes the body, the bytes are
			// cached and the change flags are cleared.
			var memMessage = new ArrayComparer();
			memMessage.M("<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<feed");
			EnsureAtomNamespace();
			for (int i = 0; i < this.m_pAttributes.Count; i++)
			{
				NamespaceDeclaration pQName = (NamespaceDeclaration)m_pAttributes[i];
				memMessage.A(" xmlns");
				if (!(pQName.U().Equals(ATOM_ATTRIBUTE)))
				{
					memMessage.A(":");
					memMessage.A(pQName.U());
				}
				memMessage.A("=\"");
				memMessage.A(pQName.D());
				memMessage.A("\"");
			}

			memMessage.A(">");
            m_pOptionalItems.WriteXml(memMessage);
			memMessage.A("\r\n</feed>");
			m_abMessageBytes = memMessage.V();
			SetChanged(false);
		}
		
		#endregion

        #region Stub parse methods


        /// <summary>
        /// Each callback below forwards its arguments to m_handler when one is set; OnText alone
        /// also runs the base handler first.
        /// </summary>
        public override void OnStartElement(int iOffset, string strName)
        {
            if (m_handler != null)
            {
                m_handler.Np(iOffset, strName);
            }
        }

        public override void OnAttribute(string prmName, int dataType, string dataTypeName, string contentType)
        {
            if (m_handler != null)
            {
                m_handler.RT(prmName, dataType, dataTypeName);
            }
        }

        public override void OnText(int iOffset, string strName)
        {
            base.OnText(iOffset, strName);
            if (m_handler != null)
            {
                m_handler.Nv(iOffset, strName);
            }
        }

        public override void OnEndElementIndex(int id)
        {
            if (m_handler != null)
            {
                m_handler.dRC(id);
            }
        }

        public override void OnBinaryValue(int cNodeIndex, long len, byte[] bValue)
        {
            if (m_handler != null)
            {
                // cNodeIndex must be a valid index into eih, since its entry supplies the extra
                // argument computed from len.
                m_handler.gF(cNodeIndex, len, eih[cNodeIndex].c(len), bValue);
            }
        }

        public override void OnEndElement(int id)
        {
            if (m_handler != null)
            {
                m_handler.dRu(id);
            }
        }

        public override void OnComment(int iOffset, string strElementData)
        {
            if (m_handler != null)
            {
              m_handler.Nz(iOffset, strElementData);
            }
        }

        public override void OnProcessingInstruction(string name, string sData)
        {
            if (m_handler != null)
            {
                m_handler.Qm(name, sData);
            }
        }

        public override void OnBooleanList(string psTag, bool[] pfData)
        {
            if (m_handler != null)
            {
                m_handler.Qd(psTag, pfData);
            }
        }

        public override void OnElementWithNamespace(string psForum, string psAuthor, string psAuthEmail, string psTitle, string psMessage, bool iReply)
        {
            if (m_handler != null)
            {
                m_handler.x(psForum, psAuthor, psAuthEmail, psTitle, psMessage, iReply);
            }
        }

        public override void OnNamespaceDeclaration(string name, int dt, string val)
        {
            if (m_handler != null)
            {
                m_handler.RS(name, dt, val);
            }
        }

        public override void OnEntityReference(int id, string name, string val)
        {
            if (m_handler != null)
            {
                m_handler.Rl(id, name, val);
            }
        }

        #endregion

        #region Private Variables

        /// <summary>
        /// This list holds namespace declarations; each parse replaces it with the parsed root's
        /// declarations.
        /// </summary>
        private ObjectList m_pAttributes = new ObjectList();

        /// <summary>
        /// This holds feed-level content; its IsChanged flag is one of the inputs to HasChanges.
        /// </summary>
        private FeedDocument m_pOptionalItems = new FeedDocument();

        /// <summary>
        /// The list is null only until the constructor's Reset runs.
        /// </summary>
        private FeedEntryList m_pEntries = null;

        /// <summary>
        /// This is the entry whose metadata the update methods write into the message.
        /// </summary>
        private EntryDocument m_oFeedMetadata = new EntryDocument();

        /// <summary>
        /// These are the cached bytes that ToBytes returns when nothing has changed.
        /// </summary>
        private byte[] m_abMessageBytes = AuthenticatorBase.d;

        protected internal FeedParser Reader = null;

        protected internal FeedParser Builder = null;

        private string media = "";

        private string title = "";

        private string m_strLogin = "";

        private string m_strContentType = "";

        /// <summary>
        /// A value of -1 means no cap on the number of entries kept while parsing.
        /// </summary>
        private int m_iMaxEntries = -1;

        /// <summary>
        /// This stays null unless the constructor's base object is an EventListener.
        /// </summary>
        private EventListener m_handler = null;

        /// <summary>
        /// These are the UTF-8 byte order mark bytes that ParseBytes skips.
        /// </summary>
        private static byte[] ByteBOM =
        {
            0xEF, 0xBB, 0xBF
        };

        private const string ATOM_NAMESPACE = "http://www.w3.org/2005/Atom";

        /// <summary>
        /// This prefix value marks the default namespace, which is written without a prefix.
        /// </summary>
        private static string ATOM_ATTRIBUTE = "xmlns";


        #endregion
    }
}
#endregion
