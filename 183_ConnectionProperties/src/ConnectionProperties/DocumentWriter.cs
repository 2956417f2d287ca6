/*
 * Couples a SoapDocument parser with a TextXmlWriter behind one configurable component. Input
 * comes from a file name, a stream or a string set with SetInputText, and ReadInput feeds it to
 * the document in chunks; most getters then delegate to the document. Every output call passes
 * through EnsureOutputStarted, which configures the writer and may write the XML declaration, once
 * per document until ResetOutput ends it. Settings arrive as string keys through ApplyConfig, and
 * the Notify methods relay parse events to a MarkupListener when the user object is one.
 */
using System;
using System.IO;
using System.Text;

namespace ConnectionProperties
{
    /// <summary>
    /// Several public members are declared with new and hide same-named ConfigurableBase members; a
    /// call through a ConfigurableBase reference reaches the base version, which is why the code
    /// casts this before calling MeasureLength.
    /// </summary>
    internal sealed class DocumentWriter : ConfigurableBase, IDocumentWriter, IMarkupSink
    {
        private SoapDocument fDocument;
        private TextXmlWriter fWriter;
        private bool fOverwrite;
        private XmlDeclaration fDeclaration = new XmlDeclaration();
        /// <summary>
        /// Input text parsed by ReadInput when neither a file name nor an input stream is
        /// available.
        /// </summary>
        private String fXQuery = "";
        private StringBuilder fContent = new StringBuilder();
        private String fQueryFilename = "";
        private String fOutTextFilename = "";
        /// <summary>
        /// Decides whether ReadInput closes fInputStream; it is forced to true when ReadInput
        /// opened the file itself.
        /// </summary>
        private bool fCloseInputStream = false;
        private BodyStream fInputStream = null;
        private BodyStream fOutTextStream = null;
        /// <summary>
        /// The two AfterProcess flags survive ResetState and change only through ApplyConfig.
        /// </summary>
        private bool fCloseInputStreamAfterProcess = true;
        private bool fCloseOutputStreamAfterProcess = true;
        /// <summary>
        /// Set once EnsureOutputStarted has configured the writer; cleared by ResetOutput and
        /// ResetState so the next write starts a new document.
        /// </summary>
        private bool fInitialized = false;
        private bool fIncludeDeclaration = true;
        /// <summary>
        /// Null unless the user object given to the constructor implements MarkupListener, in which
        /// case every Notify method forwards to it.
        /// </summary>
        private MarkupListener fListener = null;

        public DocumentWriter(Object userObj, Object clientObj) : base(clientObj)
        {
            if (userObj is MarkupListener)
            {
                fListener = (MarkupListener)userObj;
            }
            // Both helpers receive this instance, and the document, the writer and the base class
            // share the same client object.
            fDocument = new SoapDocument(this, clientObj);
            fWriter = new TextXmlWriter(this, clientObj);
            // A PgpException from the initial reset is swallowed so construction always completes.
            try
            {
                ResetState();
            }
            catch (PgpException)
            {
            }
        }

        /// <summary>
        /// Disposal cascades to the document and the writer before the base class.
        /// </summary>
        public override void DisposeResources(bool value)
        {
            fDocument.DisposeResources(value);
            fWriter.DisposeResources(value);
            base.DisposeResources(value);
        }

        public void SetPrettyPrint(bool value)
        {
            fDocument.SetPrettyPrint(value);
        }

        public void SetInputText(String value)
        {
            fXQuery = value;
        }

        /// <summary>
        /// Hides the base member; returns StringUtil.GetStringValue applied to the result of the
        /// writer's ThrowPendingErrors.
        /// </summary>
        public new String IsMonoRuntime()
        {
            String retval = StringUtil.GetStringValue(fWriter.ThrowPendingErrors());
            return retval;
        }

        public void ResetTextBuffer(String value)
        {
            fContent = new StringBuilder();
            fContent.Append(value);
        }

        /// <summary>
        /// Stores the input file path that ReadInput reads; it hides the base MeasureLength, which
        /// ReadInput reaches through a cast.
        /// </summary>
        public new void MeasureLength(String value)
        {
            fQueryFilename = value;
        }

        public void SetOutputFilePath(String value)
        {
            fOutTextFilename = value;
        }

        public void SetOverwrite(bool value)
        {
            fOverwrite = value;
        }

        public void SetEscaping(bool value)
        {
            fDocument.SetEscaping(value);
        }

        public new int IsWindowsPlatform()
        {
            int retval = fDocument.GetParseState();
            return retval;
        }

        public ObjectList GetNodeList()
        {
            ObjectList retval = fDocument.GetNodeList();
            return retval;
        }

        public new String GetConfig()
        {
            String retval = fDocument.GetText();
            return retval;
        }

        /// <summary>
        /// Accepts only a null or empty value, which does nothing; any other value throws
        /// PgpException 702.
        /// </summary>
        public new void ParseLong(String value)
        {
            if (!StringUtil.IsNullOrEmpty(value))
            {
                throw new PgpException(702, "Not yet implemented.");
            }
        }

        public new String IsMacOsPlatform()
        {
            String retval = fDocument.GetElementName();
            return retval;
        }

        public new String GetSyncRoot()
        {
            String retval = fDocument.GetElementPath();
            return retval;
        }

        public void SetDeclarationValue(String value)
        {
            fDocument.SetDeclarationValue(value);
        }

        public String GetEncodingLabel()
        {
            String retval = fDocument.GetEncodingLabel();
            return retval;
        }

        public String GetStandaloneValue()
        {
            String retval = fDocument.GetStandaloneValue();
            return retval;
        }

        /// <summary>
        /// Same rule as ParseLong, and the two validators below follow it too: empty or null is a
        /// no-op, anything else raises error 702.
        /// </summary>
        public void ValidateStandalone(String value)
        {
            if (!StringUtil.IsNullOrEmpty(value))
            {
                throw new PgpException(702, "Not yet implemented.");
            }
        }

        public void ValidateEncodingName(String value)
        {
            if (!StringUtil.IsNullOrEmpty(value))
            {
                throw new PgpException(702, "Not yet implemented.");
            }
        }

        public void ValidateSystemId(String value)
        {
            if (!StringUtil.IsNullOrEmpty(value))
            {
                throw new PgpException(702, "Not yet implemented.");
            }
        }

        public new ObjectList GetError()
        {
            ObjectList retval = fDocument.GetErrorList();
            return retval;
        }

        /// <summary>
        /// Clears the input text, both file paths, the declaration, the overwrite flag and both
        /// helpers, but leaves the listener, the two AfterProcess flags and any streams set earlier
        /// unchanged.
        /// </summary>
        public void ResetState()
        {
            fXQuery = "";
            fContent = new StringBuilder();
            fQueryFilename = "";
            fOutTextFilename = "";
            fDeclaration.Reset();
            fOverwrite = false;
            fCloseInputStream = false;
            fInitialized = false;
            fIncludeDeclaration = true;
            fDocument.Reset();
            fWriter.Reset();
        }

        public void ReadInput()
        {
            // The base MeasureLength decides whether the file name counts as set; a file name wins
            // over a stream when both are present.
            if (fInputStream != null || ((ConfigurableBase)this).MeasureLength(fQueryFilename) > 0)
            {
                try
                {
                    // The document is reset before each file or stream read, so a second call does
                    // not append to the first parse.
                    fDocument.Reset();
                    if (((ConfigurableBase)this).MeasureLength(fQueryFilename) > 0)
                    {
                        fInputStream = new FileByteSource(fQueryFilename);
                        // A stream opened here is owned here, so it is closed regardless of
                        // CloseInputStreamAfterProcess.
                        fCloseInputStream = true;
                    }
                    else
                    {
                        fCloseInputStream = fCloseInputStreamAfterProcess;
                    }
                    // Characters are decoded with the charset returned by Config.GetCharset.
                    TextReader reader = SystemUtil.OpenReader(fInputStream, Config.GetCharset());
                    // Text is fed in pieces of up to 131072 characters, so ParseText receives a
                    // document split at arbitrary character boundaries.
                    char[] buffer = new char[131072];
                    int count;
                    while ((count = reader.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        fDocument.ParseText(new String(buffer, 0, count));
                    }
                }
                catch (IOException e)
                {
                    // Only an IOException gets this message naming the file; other exceptions
                    // propagate unchanged.
                    throw new PgpException(305, "Can't read file \"" + fQueryFilename + "\": " + PgpException.GetMessage(e));
                }
                finally
                {
                    if (fCloseInputStream && fInputStream != null)
                    {
                        try
                        {
                            fInputStream.Close();
                        }
                        catch (IOException)
                        {
                        }
                        // Cleared after closing so a later call cannot read from a closed stream.
                        fInputStream = null;
                    }
                }
            }
            else
            {
                // With no file name or stream, the string from SetInputText is parsed in a single
                // call.
                fDocument.ParseText(fXQuery);
            }
        }

        public void ResetOutput()
        {
            // Ends the document on the writer and clears fInitialized, so the next write call
            // reconfigures the writer and can write a fresh declaration.
            fWriter.WriteEndDocument();
            fInitialized = false;
        }

        public void WriteElement(String name, String namespaceUri)
        {
            // Every write method starts with EnsureOutputStarted, so whichever comes first fixes
            // the output target for the whole document.
            EnsureOutputStarted();
            fWriter.WriteStartElement(name, namespaceUri);
        }

        public new void GetLabel()
        {
            EnsureOutputStarted();
            fWriter.WriteEndElement();
        }

        /// <summary>
        /// Passes name, namespace and value to fWriter.WriteAttributeString.
        /// </summary>
        public void WriteElementWithValue(String name, String namespaceUri, String value)
        {
            EnsureOutputStarted();
            fWriter.WriteAttributeString(name, namespaceUri, value);
        }

        /// <summary>
        /// Passes name, namespace and value to fWriter.WriteElementString.
        /// </summary>
        public void WriteProcessingInstruction(String name, String namespaceUri, String value)
        {
            EnsureOutputStarted();
            fWriter.WriteElementString(name, namespaceUri, value);
        }

        /// <summary>
        /// The text is handed to fWriter.SetCharset.
        /// </summary>
        public void WriteComment(String text)
        {
            EnsureOutputStarted();
            fWriter.SetCharset(text);
        }

        public void SetOutputStream(BodyStream value)
        {
            fOutTextStream = value;
        }

        /// <summary>
        /// Delegates to the document's HasXPath, the same check the HasXPath config key exposes.
        /// </summary>
        public bool HasAttribute(String name)
        {
            bool retval = fDocument.HasXPath(name);
            return retval;
        }

        public bool IsReservedName(String name)
        {
            bool retval = fDocument.IsReservedName(name);
            return retval;
        }

        public String ResolveName(String name)
        {
            String retval = fDocument.ResolveName(name);
            return retval;
        }

        /// <summary>
        /// Each key works in two modes: a name-only entry is a query and the current value comes
        /// back as text, while any other entry applies the value and returns an empty string. Keys
        /// not matched here fall through to base.ApplyConfig. Example: a name-only
        /// "IncludeXMLDeclaration" returns "True" by default, because string concatenation formats
        /// a bool as True or False.
        /// </summary>
        protected internal override String ApplyConfig(SettingEntry props)
        {
            String retval = "";
            // These six keys go whole to the document's own ApplyConfig, which handles both their
            // query and their set forms.
            if (props.MatchesKey("HTMLComments") || props.MatchesKey("ErrorOnEmptyAttr") || props.MatchesKey("CheckPendingException") || props.MatchesKey("CurrentElementOffset") || props.MatchesKey("ValidateLessThanSign") || props.MatchesKey("AllowReservedCharacters"))
            {
                retval = fDocument.ApplyConfig(props);
            }
            else if (props.MatchesKey("IgnoreBadAttributePrefixes"))
            {
                if (props.IsNameOnly())
                {
                    retval = "" + fDocument.GetIgnoreBadAttributePrefixes();
                }
                else
                {
                    fDocument.SetIgnoreBadAttributePrefixes(props.GetBool());
                }
            }
            else if (props.MatchesKey("IgnoreBadElementPrefixes"))
            {
                if (props.IsNameOnly())
                {
                    retval = "" + fDocument.GetIgnoreBadElementPrefixes();
                }
                else
                {
                    fDocument.SetIgnoreBadElementPrefixes(props.GetBool());
                }
            }
            else if (props.MatchesKey("CacheContent"))
            {
                if (props.IsNameOnly())
                {
                    retval = "" + fDocument.GetCacheContent();
                }
                else
                {
                    fDocument.SetCacheContent(props.GetBool());
                }
            }
            else if (props.MatchesKey("ResolveXPathOnSet"))
            {
                if (props.IsNameOnly())
                {
                    retval = "" + fDocument.GetResolveXPathOnSet();
                }
                else
                {
                    fDocument.SetResolveXPathOnSet(props.GetBool());
                }
            }
            else if (props.MatchesKey("CustomNamespace"))
            {
                if (props.IsNameOnly())
                {
                    // Querying CustomNamespace always returns an empty string; only the set form
                    // has an effect.
                    retval = "";
                }
                else
                {
                    fDocument.SetCustomNamespace(props.GetValue());
                }
            }
            else if (props.MatchesKey("PreserveWhitespace"))
            {
                if (props.IsNameOnly())
                {
                    retval = "" + fDocument.GetPreserveWhitespace();
                }
                else
                {
                    fDocument.SetPreserveWhitespace(props.GetBool());
                }
            }
            else if (props.MatchesKey("HasXPath") && !props.IsNameOnly())
            {
                // Only the set form is handled here: the value is an XPath, and HasXPath's result
                // comes back as "True" or "False". A name-only HasXPath falls through to the base
                // class.
                retval = "" + fDocument.HasXPath(props.GetValue());
            }
            else if (props.MatchesKey("AllowLeadingDigit"))
            {
                if (props.IsNameOnly())
                {
                    retval = "" + fDocument.GetAllowLeadingDigit();
                }
                else
                {
                    fDocument.SetAllowLeadingDigit(props.GetBool());
                }
            }
            else if (props.MatchesKey("FlushOnEOL"))
            {
                if (props.IsNameOnly())
                {
                    retval = "" + fDocument.GetFlushOnEOL();
                }
                else
                {
                    fDocument.SetFlushOnEOL(props.GetBool());
                }
            }
            else if (props.MatchesKey("XContents") && props.IsNameOnly())
            {
                // Read-only: a set attempt on XContents is not matched here and falls through to
                // the base class.
                retval = fDocument.GetXml();
            }
            else if (props.MatchesKey("CloseInputStreamAfterProcess"))
            {
                if (props.IsNameOnly())
                {
                    retval = "" + fCloseInputStreamAfterProcess;
                }
                else
                {
                    fCloseInputStreamAfterProcess = props.GetBool();
                }
            }
            else if (props.MatchesKey("CloseStream") || props.MatchesKey("CloseOutputStreamAfterProcess"))
            {
                // CloseStream and CloseOutputStreamAfterProcess are aliases for the same flag,
                // which EnsureOutputStarted passes to the writer.
                if (props.IsNameOnly())
                {
                    retval = "" + fCloseOutputStreamAfterProcess;
                }
                else
                {
                    fCloseOutputStreamAfterProcess = props.GetBool();
                }
            }
            else if (props.MatchesKey("QuoteChar"))
            {
                if (props.IsNameOnly())
                {
                    // The query reports fWriter.GetTimeoutValue.
                    retval = "" + fWriter.GetTimeoutValue();
                }
                else
                {
                    string quoteText = props.GetValue();
                    // Only the first character of the value is used; an empty value leaves the
                    // quote character unchanged.
                    if (quoteText.Length > 0)
                    {
                        fWriter.SetQuoteChar(quoteText[0]);
                    }
                }
            }
            else if (props.MatchesKey("EOL"))
            {
                if (props.IsNameOnly())
                {
                    // A null result becomes "" so the query never returns null; Indent,
                    // ExtraSpaceChars and ExtraNameChars do the same.
                    retval = fWriter.GetCharsetMode() ?? "";
                }
                else
                {
                    // The set form is passed to fWriter.MeasureLength.
                    fWriter.MeasureLength(props.GetValue());
                }
            }
            else if (props.MatchesKey("IncludeXMLDeclaration"))
            {
                if (props.IsNameOnly())
                {
                    retval = "" + fIncludeDeclaration;
                }
                else
                {
                    fIncludeDeclaration = props.GetBool();
                }
            }
            else if (props.MatchesKey("Indent"))
            {
                if (props.IsNameOnly())
                {
                    retval = fWriter.GetSyncRoot() ?? "";
                }
                else
                {
                    fWriter.SetIndentString(props.GetValue());
                }
            }
            else if (props.MatchesKey("ExtraSpaceChars"))
            {
                if (props.IsNameOnly())
                {
                    retval = fDocument.GetExtraSpaceChars() ?? "";
                }
                else
                {
                    fDocument.SetExtraSpaceChars(props.GetValue());
                }
            }
            else if (props.MatchesKey("ExtraNameChars"))
            {
                if (props.IsNameOnly())
                {
                    retval = fDocument.GetExtraNameChars() ?? "";
                }
                else
                {
                    fDocument.SetExtraNameChars(props.GetValue());
                }
            }
            else if (props.MatchesKey("Offset"))
            {
                // Offset is read-only; a set request is accepted silently and returns "".
                if (props.IsNameOnly())
                {
                    retval = "" + fDocument.GetOffset();
                }
            }
            else if (props.MatchesKey("IncludeElementPrefix"))
            {
                if (props.IsNameOnly())
                {
                    retval = "" + fDocument.GetIncludeElementPrefix();
                }
                else
                {
                    fDocument.SetIncludeElementPrefix(props.GetBool());
                }
            }
            else if (props.MatchesKey("DisableEvalEntityEvent"))
            {
                if (props.IsNameOnly())
                {
                    retval = "" + fDocument.GetDisableEvalEntityEvent();
                }
                else
                {
                    fDocument.SetDisableEvalEntityEvent(props.GetBool());
                }
            }
            else if (props.MatchesKey("FireAttributeEvent"))
            {
                if (props.IsNameOnly())
                {
                    retval = "" + fDocument.GetFireAttributeEvent();
                }
                else
                {
                    fDocument.SetFireAttributeEvent(props.GetBool());
                }
            }
            else if (props.MatchesKey("StringProcessingOptions"))
            {
                if (props.IsNameOnly())
                {
                    retval = "" + fDocument.GetStringProcessingOptions();
                }
                else
                {
                    // This key takes an integer value; the neighbouring keys take booleans or
                    // text.
                    fDocument.SetStringProcessingOptions(props.GetInteger());
                }
            }
            else if (props.MatchesKey("RawText") && props.IsNameOnly())
            {
                // Read-only like XContents; a set attempt falls through to the base class.
                retval = fDocument.GetRawText();
            }
            else
            {
                retval = base.ApplyConfig(props);
            }
            return retval;
        }

        private void EnsureOutputStarted()
        {
            if (!fInitialized)
            {
                // The overwrite check applies only to a named output file; output to a stream is
                // never checked.
                if (((ConfigurableBase)this).MeasureLength(fOutTextFilename) > 0)
                {
                    FilePath outputFile = new FilePath(fOutTextFilename);
                    if (!fOverwrite && outputFile.Exists())
                    {
                        throw new PgpException(304, "OutputFile already exists and Overwrite is False.");
                    }
                }
                fWriter.SetFilePath(fOutTextFilename);
                fWriter.SetOutput(fOutTextStream);
                fWriter.SetUseMasterThread(fCloseOutputStreamAfterProcess);
                // The declaration is written only when it has a version and IncludeXMLDeclaration
                // is true; the encoding is passed only as a flag saying whether one is set.
                if (!fDeclaration.HasNoVersion() && fIncludeDeclaration)
                {
                    fWriter.WriteStartDocument(fDeclaration.GetVersion(), !StringUtil.IsNullOrEmpty(fDeclaration.GetEncoding()), fDeclaration.IsStandalone());
                }
                // Set last, so if the overwrite check throws, the next write call runs the whole
                // setup again.
                fInitialized = true;
            }
        }

        /// <summary>
        /// The Notify methods form the IMarkupSink side: each is a no-op without a listener and
        /// otherwise forwards its arguments unchanged to the matching listener method.
        /// </summary>
        public void NotifyText(String text)
        {
            if (fListener != null)
            {
                fListener.OnText(text);
            }
        }

        public void NotifyAttribute(String name, String value)
        {
            if (fListener != null)
            {
                fListener.OnAttribute(name, value);
            }
        }

        public void NotifyComment(String text)
        {
            if (fListener != null)
            {
                fListener.OnComment(text);
            }
        }

        public void NotifyEvdefen(String text)
        {
            if (fListener != null)
            {
                fListener.OnEvdefen(text);
            }
        }

        public void NotifyNamespaceList(String name, String[] values)
        {
            if (fListener != null)
            {
                fListener.OnNamespaceList(name, values);
            }
        }

        public void NotifyElementStart(String namespaceUri, String name, String qualifiedName, bool isEmpty)
        {
            if (fListener != null)
            {
                fListener.OnElementStart(namespaceUri, name, qualifiedName, isEmpty);
            }
        }

        public void NotifyElementEnd(String namespaceUri, String name, String qualifiedName, bool isEmpty)
        {
            if (fListener != null)
            {
                fListener.OnElementEnd(namespaceUri, name, qualifiedName, isEmpty);
            }
        }

        public void NotifyEntity(String name)
        {
            if (fListener != null)
            {
                fListener.OnEntity(name);
            }
        }

        public void NotifyDeclaration(String text)
        {
            if (fListener != null)
            {
                fListener.OnDeclaration(text);
            }
        }

        public void NotifyPair(String name, String value)
        {
            if (fListener != null)
            {
                fListener.OnPair(name, value);
            }
        }

        public void NotifyWhitespace(String text)
        {
            if (fListener != null)
            {
                fListener.OnWhitespace(text);
            }
        }

        /// <summary>
        /// Overrides the base status hook so status codes and messages also reach the listener.
        /// </summary>
        public override void NotifyStatus(int code, String message)
        {
            if (fListener != null)
            {
                fListener.OnStatus(code, message);
            }
        }

        public void NotifyDocumentType(String text)
        {
            if (fListener != null)
            {
                fListener.OnDocumentType(text);
            }
        }
    }
}
