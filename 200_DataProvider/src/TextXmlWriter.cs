using System;
using System.IO;

namespace DataProvider
{
	#region TextXmlWriter

	/**
	 *  Writes XML text to a file or to a given stream.  When neither is set,
	 *  the text is collected in a memory buffer.
	 */
	internal sealed class TextXmlWriter : ComponentBase
	{
	//
	//  constructor
	//
		
	/**
	 *  Uses ComponentBase's constructor, but also saves a reference to the callbacks,
	 *  so we can do logging.
	 */
		public TextXmlWriter(Object doc, Object pager)
			: base(pager)
		{
			if (doc is IWriterCallbacks)
				this.m_doc = (IWriterCallbacks) doc;
			setDefaultEncoding(DEF_CHARSET);
		}

	/**
	 *  Sets the output file name.
	 *
	 *  @param fileName The name of the file to write to.
	 */
		public void SetFilePath(String fileName)
		{
			// A file name and a supplied stream are mutually exclusive. Setting a non-empty name
			// drops the stream, and SetOutput clears the name.
			m_fileName = fileName != null ? fileName : "";
			if (m_fileName.Length > 0) {
				m_output = null;
			}
		}

	/**
	 *  Returns the indentation string.
	 *
	 *  @return The current indentation string.
	 */
		public String GetIndentString()
		{
			return m_indentStr;
		}

	/**
	 *  Sets the indentation string.
	 *
	 *  @param indentStr The new indentation string.
	 */
		public void SetIndentString(String indentStr)
		{
			m_indentStr = indentStr != null ? indentStr : "";
		}

	/**
	 *  Returns the new line string.
	 *
	 *  @return The current new line string.
	 */
		public String GetNewLine()
		{
			return m_newLineStr;
		}

	/**
	 *  Sets the new line string.
	 *
	 *  @param newLineStr The new new line string.
	 */
		public void SetNewLine(String newLineStr)
		{
			m_newLineStr = newLineStr != null ? newLineStr : "";
		}

	/**
	 *  Returns whether a given output stream is closed when the document ends.
	 *
	 *  @return The current value of the close stream flag.
	 */
		public bool GetCloseStream()
		{
			return m_closeStream;
		}

	/**
	 *  Sets the close stream flag.
	 *
	 *  @param flag New value for the close stream flag.
	 */
		public void SetCloseStream(bool flag)
		{
			m_closeStream = flag;
		}

	/**
	 *  Returns the current quote character.
	 *
	 *  @return The current quote character.
	 */
		public char GetQuoteChar()
		{
			return m_quoteChar;
		}

	/**
	 *  Sets the quote character to use when writing attributes.
	 *
	 *  @param quoteChar The new quote character to use.
	 */
		public void SetQuoteChar(char quoteChar)
		{
			m_quoteChar = quoteChar;
		}

	/**
	 *  Returns the bytes written into the memory buffer.
	 *
	 *  @return Document content
	 */
		public byte[] GetBytes()
		{
			return m_buffer.ToArray();
		}

		protected internal override String GetSetting(ConfigEntry prop)
		{
			// A bare key returns the current value as text. A key with a value stores that value
			// and returns an empty string.
			if (prop.KeyIs("CloseStream")) {
				if (prop.IsBareKey())
					return "" + GetCloseStream();
				SetCloseStream(prop.GetBoolean());
			}
			else if (prop.KeyIs("QuoteChar")) {
				if (prop.IsBareKey())
					return "" + GetQuoteChar();
				// Only the first character of the value is used as the quote character.
				string quoteText = prop.GetValue();
				if (quoteText.Length > 0)
					SetQuoteChar(quoteText[0]);
			}
			else {
				return base.GetSetting(prop);
			}
			return "";
		}

		/// <summary>
		/// Any close error is swallowed so that a reset always clears the buffer, the element stack
		/// and the state, even when the output cannot be closed.
		/// </summary>
		public void Reset()
		{
			try {
				closeOutput();
			}
			catch (ArchiveException) {}	//ignore
			m_buffer.ResetCapacity();
			m_items.Clear();
			m_currWriteState = 0;
			m_indent = 0;
			m_fHaveChars = false;
		}

		/// <summary>
		/// Closes every element still open and then the output. The output is closed and the state
		/// cleared even if closing an element throws; that first error is thrown again afterwards.
		/// </summary>
		public void EndDocument()
		{
			ArchiveException ex = null;
			try {
				while (m_items.GetCount() > 0)
					EndElement();
			}
			catch (ArchiveException e) {
				ex = e;
			}
			try {
				closeOutput();
			}
			catch (ArchiveException e) {
				if (ex == null)
					ex = e;
			}
			m_items.Clear();
			m_currWriteState = 0;
			m_indent = 0;
			if (ex != null)
				throw ex;
		}

		public void SetOutput(StreamWrapper os)
		{
			m_output = os;
			if (m_output != null)
				m_fileName = "";
		}

		public void StartElement(String name, String namespaceURI)
		{
			String[] outPrefix = new String[1];
			String[] outLocalName = new String[1];
			validateNameEx(name, outPrefix, outLocalName);

			// Do some work so we're done unless we get an exception while
			//  validating.
			makeReady(TEXT_ELEMENT_START);
			MessageHeader element = new MessageHeader(outPrefix[0], outLocalName[0], namespaceURI);
			// The root element gets an empty-prefix to empty-URI mapping marked as written.
			// Lookups then see the default namespace as already declared, and no xmlns="" is
			// emitted for it.
			if (m_items.IsEmpty())
				element.AddElement("", "").setWritten(true);
			m_items.Push(element);

			// Redefining is allowed here, so an element may bind its own prefix to a new URI. A
			// match found anywhere up the stack suppresses a duplicate declaration.
			NameValuePair2 writerNamespace = findNamespaceUri(outPrefix[0], namespaceURI, true);
			if (writerNamespace == null) {
				// Declare the namespace on this element
				element.AddElement(outPrefix[0], namespaceURI);
			}
			writeText("<" + name);
		}

		public void EndElement()
		{
			makeReady(TEXT_ELEMENT_END);
			m_items.Pop();
		}

		public void WriteElementString(String localName, String namespaceURI, String value)
		{
			StartElement(localName, namespaceURI);
			WriteString(value);
			EndElement();
		}

		public void WriteAttribute(String name, String namespaceURI, String value)
		{
			String[] outPrefix = new String[1];
			String[] outLocalName = new String[1];
			validateNameEx(name, outPrefix, outLocalName);

			// Do some work before the mapping code so the object remains consistent
			// in the case of an exception.
			makeReady(TEXT_ATTRIBUTE);
			// Attributes with the xml prefix are written as given and never added to the namespace
			// mappings.
			if (isXmlReservedAttr(outPrefix[0], outLocalName[0])) {
				writeText(" " + name + "=");
				writeQuoted(value);
				return;
			}
			// xmlns attributes are not written directly. They are recorded on the open element and
			// emitted once by writeEndAttributes, which keeps each prefix declared a single time.
			if (isXmlnsAttr(outPrefix, outLocalName)) {
				NameValuePair2 writerNamespace = findNamespaceUri(outLocalName[0], value, true);
				if (writerNamespace == null) {
					((MessageHeader)m_items.Peek()).AddElement(outLocalName[0], value);
				}
				return;
			}
			writeText(" " + name + "=");
			writeQuoted(value);

			// Map the attribute's namespace; an attribute without a prefix
			// uses the prefix of its element
			if (!(isEmpty(outPrefix[0]) && isEmpty(namespaceURI))) {
				// An unprefixed attribute that has a namespace takes the prefix held in the open
				// element's Scope.
				if (isEmpty(outPrefix[0])) {
					outPrefix[0] = ((MessageHeader)m_items.Peek()).Scope;
				}
				// Redefining is not allowed for attributes, so a prefix already bound to another
				// URI on the top element throws.
				NameValuePair2 writerNamespace = findNamespaceUri(outPrefix[0], namespaceURI, false);
				if (writerNamespace == null) {
					((MessageHeader)m_items.Peek()).AddElement(outPrefix[0], namespaceURI);
				}
			}
		}

		public void WriteString(String text)
		{
			if (text != null && text.Length > 0) {
				makeReady(TEXT_CONTENT);
				writeText(text, true);
			}
		}

		public void WriteRaw(String text)
		{
			if (text != null && text.Length > 0) {
				makeReady(TEXT_ANY);
				writeText(text, false);
			}
		}

		public void WriteXmlDeclaration(String version, bool encodingSpecified, bool standalone)
		{
			makeReady(TEXT_XM_DECLARATION);
			writeText("<?xml version=");
			writeQuoted(version);
			if (encodingSpecified) {
				writeText(" encoding=");
				writeQuoted(DefaultEncoding.getName());
			}
			if (standalone) {
				writeText(" standalone=");
				writeQuoted("yes");
			}
			writeText("?>");
		}

		private bool isEmpty(String str) {
			return str == null || str.Length==0;
		}

		private void validateNameEx(String name, String[] outPrefix, String[] outLocalName)
		{
			outPrefix[0] = "";
			outLocalName[0] = name;
			// The flag is true only when every part of the name passes checkName; any other
			// outcome throws.
			bool invalidName = false;

			// A colon at index 0 matches neither branch below, so the flag stays false and the
			// name is rejected.
			int i = name.IndexOf(':');
			if (i > 0) {
				outPrefix[0] = name.Substring(0, i);
				outLocalName[0] = name.Substring(i + 1);
				invalidName = checkName(outPrefix[0]);
				invalidName = invalidName && checkName(outLocalName[0]);
			} else
			if (i < 0) {
				invalidName = checkName(outLocalName[0]);
			}
			if (!invalidName) {
				throw new ArchiveException(CO_INVALID_XML_NAME, "Invalid XML name: \"" + name + "\".");
			}
		}

	/**
	 *  Checks whether a name is well formed.
	 *
	 *  @param[in] name Name to check for well-formedness.
	 *
	 *  @returns Whether the name was well formed.
	 */
		private bool checkName(String name)
		{
			if (name.Length == 0) {
				return false;
			}
			if (!MarkupParser.IsNameStartChar(name[0])) {
				return false;
			}
			for (int n = 1; n < name.Length; n++) {
				if (!MarkupParser.IsNameChar(name[n]))
					return false;
			}
			return true;
		}

	/**
	 *  Returns whether the given attribute is xmlns or an attribute in the xmlns
	 *  namespace. Strips the "xmlns" if it is an "xmlns" namespace.
	 *
	 *  @param localName The local name of the attribute.
	 *  @param prefix The prefix of the attribute if any.
	 *
	 *  @return Whether the given attribute is an xmlns attribute.
	 */
		private bool isXmlnsAttr(String[] prefix, String[] localName)
		{
			// Is it the "xmlns attribute of the empty namespace" ?
			if (prefix[0].Equals("xmlns"))
				return true;

			// Or "xmlns namespace alias"?				
			if (prefix[0].Length == 0 && localName[0].Equals("xmlns"))
			{
				// Yes, it's an xmlns namespace alias, but we must convert it to the
				// "xmlns attribute of the empty namespace".  We do this by changing
				// the current buffer.
				localName[0] = "";
				return true;
			}
			return false;
		}

	/**
	 *  Returns whether the attribute is "xml:attr".
	 *
	 *  @param prefix The prefix of the attribute.
	 *  @param localName The local name of the attribute.
	 *
	 *  @returns Whether the attribute is "xml:attr".
	 */
		private bool isXmlReservedAttr(String prefix, String localName)
		{
			return prefix.Equals("xml");
		}

		/**
		 *  Opens the output if needed and checks and updates the writer state
		 *  for the given action, ending an open start tag where required.
		 *
		 *  @param[in] action The action that needs to be done.
		 *
		 *  @throws ArchiveException
		 */
		private void makeReady(int action)
		{
			// The output is opened lazily on the first write. A file named through SetFilePath
			// wins over a supplied stream. If neither is set, m_outputFile stays null and the
			// bytes go to m_buffer.
			if (m_outputFile == null) {
				if (m_fileName.Length > 0) {
					try {
						m_outputFile = new ProgressStream2(new FileWriteStream(m_fileName));
						// Files this writer opens are always closed by closeOutput.
						m_fHaveBytes = true;
						m_fHaveChars = false;
					}
					catch (IOException ) {
						String err = "Cannot open file \"" + m_fileName + "\".";
						throw new ArchiveException(CO_FILE_OPEN_FAILED, err);
					}
				} else
				if (m_output != null) {
					m_outputFile = m_output;
					// A supplied stream is closed only when the CloseStream setting is true.
					m_fHaveBytes = m_closeStream;
					m_fHaveChars = false;
				}
			}

			MessageHeader element = m_items.IsEmpty() ? null : (MessageHeader) m_items.Peek();
			switch (action) {
			case TEXT_ELEMENT_START:
				if (m_currWriteState == TEXT_ELEMENT_START || m_currWriteState == TEXT_ATTRIBUTE) {
					writeEndAttributes(false);
				}
				// The indent is written before m_indent is raised, so a start tag sits at its
				// parent's depth. For example, a child of the root gets one indent string.
				writeIndent();
				m_indent++;
				break;
			case TEXT_ELEMENT_END:
				if (m_items.IsEmpty()) {
					throw new ArchiveException(CO_XML_PROGRAM_ERROR, "No elements are currently open.");
				}
				// If the start tag is still open, the element has no content and is closed as "
				// />". In that case no end tag or indent is written.
				if (m_currWriteState == TEXT_ELEMENT_START || m_currWriteState == TEXT_ATTRIBUTE) {
					writeEndAttributes(true);
					m_indent--;
				} else {
					m_indent--;
					writeIndent();
					writeText("</" + element.GetSourceName() + ">");
				}
				break;
			case TEXT_CONTENT:
				if (m_items.IsEmpty()) {
					throw new ArchiveException(CO_XML_PROGRAM_ERROR, "Can't write content text here.");
				}
				if (m_currWriteState == TEXT_ELEMENT_START || m_currWriteState == TEXT_ATTRIBUTE) {
					writeEndAttributes(false);
				}
				// Marking the element as having content makes writeIndent skip line breaks inside
				// it, so text is never padded with whitespace.
				element.Enabled = true;
				break;
			case TEXT_ATTRIBUTE:
				if (m_currWriteState != TEXT_ELEMENT_START && m_currWriteState != TEXT_ATTRIBUTE) {
					throw new ArchiveException(CO_XML_PROGRAM_ERROR, "Attributes cannot be written at this time.");
				}
				break;
			case TEXT_ELEMENT_VALUE:
				if (m_currWriteState == TEXT_ELEMENT_START || m_currWriteState == TEXT_ATTRIBUTE) {
					writeEndAttributes(false);
				}
				writeIndent();
				break;
			case TEXT_COMMENT:
				if (m_currWriteState == TEXT_ELEMENT_START || m_currWriteState == TEXT_ATTRIBUTE) {
					writeEndAttributes(false);
				}
				element.Enabled = true;
				break;
			case TEXT_XM_DECLARATION:
				// A declaration is allowed only before anything else is written (state 0) or right
				// after an element end.
				if (m_currWriteState != 0 && m_currWriteState != TEXT_ELEMENT_END) {
					throw new ArchiveException(CO_XML_PROGRAM_ERROR, "Cannot write an XML declaration at this time.");
				}
				break;
			case TEXT_ANY:
				if (m_currWriteState == TEXT_ELEMENT_START || m_currWriteState == TEXT_ATTRIBUTE) {
					writeEndAttributes(false);
				}
				if (element != null) {
					element.Enabled = true;
				}
				break;
			}
			// The action just done becomes the state that the next call checks against.
			m_currWriteState = action;
		}

		/**
		 *  Writes the end of the start tag out into the document.
		 *
		 *  @param[in] needEnd Whether we need a '/' at the end of the tag.
		 *
		 *  @throws ArchiveException
		 */
		private void writeEndAttributes(bool needEnd)
		{
			MessageHeader element = (MessageHeader) m_items.Peek();
			for (int n = 0; n < element.Elements.Count; n++) {
				NameValuePair2 writerNamespace = (NameValuePair2) element.Elements[n];

				if (!writerNamespace.getWritten()) {
					// Write out the namespace
					writerNamespace.setWritten(true);
					writeText(" xmlns");
					if (writerNamespace.getPrefix().Length > 0) {
						writeText(":" + writerNamespace.getPrefix());
					}
					writeText("=");
					writeQuoted(writerNamespace.getUri());
				}
			}
			// Pending namespace declarations are emitted first because they must appear inside the
			// start tag before it is closed.
			writeText(needEnd ? " />" : ">");
		}

		/**
		 *  Finds the namespace for a prefix, walking the element stack from the top.
		 *
		 *  @param prefix The prefix to use.
		 *  @param namespaceUri The URI of the namespace.
		 *  @param canRedefine Whether a prefix mapped on the top element may be mapped again.
		 *
		 *  @return The found namespace, null if it couldn't be found.
		 *
		 *  @throws ArchiveException
		 */
		private NameValuePair2 findNamespaceUri(String prefix, String namespaceUri, bool canRedefine)
		{
			for (int n = 0; n < m_items.GetCount(); n++) {
				MessageHeader element = (MessageHeader)(m_items.PeekAt(n));
				NameValuePair2 writerNamespace = element.FindElement(prefix);
				if (writerNamespace != null) {
					if (writerNamespace.isEqual(namespaceUri)) {
						return writerNamespace;
					}
					// The prefix is already mapped to another URI on the top element
					if (!canRedefine && n == 0) {
						String err = "The prefix \"" + prefix + "\" cannot be mapped to namespace \"" + namespaceUri  + "\" because it has already been mapped to \"" + writerNamespace.getUri() + "\".";
						throw new ArchiveException(CO_XML_PROGRAM_ERROR, err);
					}
					return null;
				}
			}
			return null;
		}

		private void writeIndent()
		{
			// Nothing is indented before the first bytes of an output, so the document never
			// starts with a line break.
			if (m_fHaveChars)
			{
				if (!m_items.IsEmpty())
				{
					MessageHeader element = (MessageHeader) m_items.Peek();
					if (element.Enabled)
						return;
				}

				if (m_newLineStr.Length > 0)
					writeText(m_newLineStr);

				if (m_indentStr.Length > 0)
				{
					for (int n = 0; n < m_indent; n++)
						writeText(m_indentStr);
				}
			}
		}

		private void writeQuoted(String value)
		{
			writeText(m_quoteChar + encodeString(value) + m_quoteChar);
		}

		private void writeText(String value)
		{
			writeText(value, false);
		}

		private void writeText(String value, bool useXmlEncoding)
		{
			if (value != null && value.Length > 0) {
				String val = useXmlEncoding ? encodeString(value) : value;
				writeBytes(DefaultEncoding.encode(val));
			}
		}

		private void writeBytes(byte[] buffer)
		{
			// This flag is set on every write, which turns on indentation for the following tags.
			m_fHaveChars = true;
			if (m_outputFile != null) {
				try {
					m_outputFile.WriteRange(buffer, 0, buffer.Length);
				}
				catch (IOException e) {
					throw new ArchiveException(e);
				}
			} else {
				// With no output open, the bytes accumulate in m_buffer for GetBytes.
				m_buffer.Append(buffer);
			}
		}

		private void closeOutput()
		{
			IOException closeErr = null;
			if (m_fHaveBytes && m_outputFile != null) {
				try {
					m_outputFile.CloseStream();
				}
				catch (IOException e) {
					closeErr = e;
				}
			}
			// The supplied stream is dropped as well, so a new one must be set through SetOutput
			// before the next document.
			m_output = m_outputFile = null;
			m_fHaveChars = false;
			if (closeErr != null)
				throw new ArchiveException(closeErr);
		}

		/**
		 *  Encodes the given string for use in a text node of an XML document.
		 *
		 *  @param src The input string.
		 *
		 *  @return Properly encoded string.
		 */
		private String encodeString(String src)
		{
			// The ampersand must be replaced first. Otherwise the entities added below would be
			// escaped again: "a<b" must give "a&lt;b", not "a&amp;lt;b".
			src = src.Replace("&", "&amp;");
			src = src.Replace("<", "&lt;");
			src = src.Replace(">", "&gt;");
			// Both quote kinds are escaped, so a value can be written with either quote character.
			src = src.Replace("\"", "&quot;");
			src = src.Replace("'", "&apos;");

			return src;
		}

		public override void ReportError(int errorCode, String errMsg)
		{
			if (m_doc != null) {
				m_doc.ReportError(errorCode, errMsg);
			}
		}

	//
	//  Data Members
	//
	private IWriterCallbacks m_doc;
	
	private String m_fileName = "";
	private String m_indentStr = "\t";
	private String m_newLineStr = "\r\n";
	private StreamWrapper m_output = null;
	private StreamWrapper m_outputFile = null;
	private bool m_closeStream = true;
	private bool m_fHaveBytes = true;
	private ByteBuffer m_buffer = new ByteBuffer();
	private ObjectStack m_items = new ObjectStack();
	/// <summary>
	/// Holds the last action constant. 0 means nothing has been written since the last reset or end
	/// of document.
	/// </summary>
	private int m_currWriteState = 0;
	private int m_indent = 0;
	private char m_quoteChar = '"';
	private bool m_fHaveChars = false;

	////const
	private const String DEF_CHARSET = "utf-8";
	
	private const int CO_XML_PROGRAM_ERROR = 401;
	private const int CO_INVALID_XML_NAME = 402;
	private const int CO_FILE_OPEN_FAILED = 306;

	private const int TEXT_ELEMENT_START = 1;
	private const int TEXT_ELEMENT_END = 2;
	private const int TEXT_CONTENT = 4;
	private const int TEXT_ATTRIBUTE = 3;
	private const int TEXT_ELEMENT_VALUE = 5;
	private const int TEXT_COMMENT = 6;
	private const int TEXT_XM_DECLARATION = 7;
    private const int TEXT_ANY = 8;
	}

	#endregion
}
