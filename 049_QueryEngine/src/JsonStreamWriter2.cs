using System;
using System.Xml;

namespace QueryEngine {
	// Class for extracting data from JSON stream.  Feed this object one chunk at a time.
	class JsonStreamWriter2 : XmlStreamBase, IJsonEventSink, IXmlSource {
		protected internal string prefix;
		protected internal string readerRoot;
		protected internal string trimPrefix;
		protected internal HeaderCollection valueMap;
		protected internal bool flushOnClose;
		protected internal FlattenedTableBuilder writerBuffer;
		protected internal bool hasValues;
		protected internal TextBuilder textBuffer;
		protected internal bool isNil;
		protected internal PathBuilder nameBuilder;
		protected internal string localName;

		private NameStack nameStack;
		private bool usePrefixMap;
		private bool matchReaderRoot;
		private bool matchTrimPrefix;
		protected internal HeaderCollection namespaceMap;
		private string occurringValue;
		private string nonOccurringValue;
		private string occurringPath;
		private int dataDepth;

		protected internal string lastPath;
		protected internal RequestContext2 xmlWriter;
		protected internal XmlFlattener jsonReader;
		protected internal IProfileProvider sink;

		#region Standard XML Document Reader

		/// <summary>
		/// Feed this Object one piece of text/data at a time.
		/// </summary>
		/// <param name="buffer"></param>
		/// <param name="idx"></param>
		/// <param name="count"></param>
		public void Write(char[] buffer, int idx, int count) {
			ThrowIfError();
			this.CheckXmlDeclaration();
			try {
				jsonReader.p(buffer, idx, count);
			} catch(System.Exception f) {
				// Parse failures that mention "Invalid XML" are reported as unparseable JSON; all
				// other failures become a SinkException with code 500.
				if(StringUtil.vb(f).Contains("Invalid XML")) {
					// Invalid XML; Testing to see if this is JSON
					throw ResourceMessages.CreateException("500", "{0} Expected json, but could not parse the response.", new object[] { StringUtil.vb(f) });
				}
				throw new SinkException("500", StringUtil.vb(f));
			}
		}

		/// <summary>
		/// Process end of file data.
		/// </summary>
		public void Finish() {
			// The buffer is reset before any stored error is raised, so it is cleared even when
			// Finish throws.
			writerBuffer.Reset();
			ThrowIfError();
		}

		/// <summary>
		/// New element mapping - map Element names you are looking for.
		/// </summary>
		/// <param name="elementMap">Element Names - both GUI/XSD and XML</param>
		public virtual void SetValues(HeaderCollection elementMap) {
			valueMap = NormalizeTable(elementMap);
			// Tested on the incoming map and not on valueMap, so this is false for a null or empty
			// map.
			hasValues = elementMap != null && elementMap.M() > 0;
		}

		/// <summary>
		/// Append text content of the current element.
		/// </summary>
		/// <param name="text"></param>
		public virtual void WriteText(string text) {
			if(Error != null) {
				// Throw exception that is captured later
				return;
			}
			try {
				textBuffer.NV(text);
			} catch(Exception e) {
				Error = e;
				return;
			}
		}

		public void AppendValue(string name, string value) {
			WriteText(value);
		}

		private void SetLocalName(string name) {
			int colon = name.IndexOf(':');
			if(colon > 0) {
				localName = StringUtil2.S(name, colon + 1);
			} else {
				localName = name;
			}
		}

		private void WriteTagAttributes() {
			// Attributes go to nameStack only while it is not empty; every attribute is also
			// written as a value at "path@name".
			bool collect = !nameStack.h();
			int tagCount = jsonReader.g();
			for(int i = 0; i < tagCount; ++i) {
				string name = jsonReader.i(i);
				string value = jsonReader.a(i);
				if(collect) {
					nameStack.a(name, value);
				}
				nameBuilder.AppendAttribute(name);
				WriteValue(nameBuilder.ToString(), value);
				nameBuilder.RestoreLevel();
			}
		}

		/// <summary>
		/// Signify to the implementer that a tag exists
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		public virtual void WriteStartElement(string xmlPath, string name, string value, bool nil) {
			if(Error != null) {
				// Throw exception that is captured later
				return;
			}
			textBuffer.f(0);
			isNil = nil;
			string elemName;
			try {
				this.SetLocalName(name);
				nameBuilder.AppendSegment(localName);
				elemName = nameBuilder.ToString();
				if(writerBuffer.HasParent()) {
					// Reaching the trim path restarts the data depth at 0; deeper elements raise
					// it, and -1 leaves it off.
					bool isTrimPath = matchTrimPrefix && StringUtil.SY(trimPrefix, elemName, true) || PathBuilder.EqualChars(elemName, trimPrefix);
					if(isTrimPath) {
						// Location of data end - cannot exist in middle of Aggregated data
						lastPath = localName;
						// rather than start on 1
						dataDepth = 0;
					} else if(dataDepth >= 0) {
						// Increment point of Data End
						++dataDepth;
					}
					if(nameStack.h() && dataDepth > 0) {
						// Save to Futher test for returning an aggregate
						nameStack.E(elemName);
						nameStack.h(lastPath);
					}
				} else {
					if(usePrefixMap) {
						elemName = this.ResolvePrefix(elemName);
					}
					// Reaching the data prefix sends any finished rows on before a new record path
					// opens.
					bool isDataStart = PathBuilder.EqualChars(elemName, prefix);
					if(isDataStart) {
						// Return an InstanceObject.  This current one must be closed out right away.
						PublishRows();
						writerBuffer.EnterPath(elemName);
						dataDepth = -1;
					}
				}
				if(!nameStack.h()) {
					nameStack.h(name);
				}
				if(flushOnClose) {
					WriteTagAttributes();
				}
			} catch(Exception e) {
				// Register an error - and don't allow to attempt to continue
				Error = e;
				return;
			}
		}

		/// <summary>
		/// Signify to the delegate that a end of tag has been reached.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		public void WriteEndElement(string xmlPath, string name, string value, bool nil) {
			if(Error != null) {
				// Throw exception that is captured later
				return;
			}

			try {
				// Write Output - Fill in the missing data for the parsed row
				string startValue = null;
				// A value saved on the name stack has priority over the text buffer when the
				// element is written.
				if(!nameStack.h()) {
					nameStack.M(textBuffer.ToString());
					nameStack.M();
					if(nameStack.W()) {
						// Start Value
						startValue = nameStack.p();
						nameStack.C();
					}
				}

				// Write End Tag
				string rootElemName = nameBuilder.ToString();
				this.SetLocalName(name);
				if(startValue != null) {
					// Use saved start value, in case the xmlStream object removed it on End Elem
					WriteValue(rootElemName, startValue);
				} else if(isNil) {
					// But, if the end Elem value is null, and the start tag returned null
					WriteValue(rootElemName, null);
				} else {
					// Ignore ending element when value could be start tag content
					WriteValue(rootElemName, textBuffer.ToString());
				}

				if(writerBuffer.HasParent()) {
					// Test for Data End
					bool isPrefixEnd = usePrefixMap && PathBuilder.HaveSameDepth(writerBuffer.GetCurrentPath(), this.ResolvePrefix(rootElemName), false);
					bool isPathEnd = PathBuilder.EqualChars(writerBuffer.GetCurrentPath(), rootElemName);
					// Pending pairs are forced out before the record path is ended; rows are
					// published only after EndPath.
					if(isPrefixEnd || isPathEnd) {
						// Handle End of Record
						FlushName(true);
						writerBuffer.EndPath();
						// End of Record
						PublishRows();
						dataDepth = -1;
					} else if(dataDepth >= 0) {
						// Keep reducing SubElement Value, by "1"
						--dataDepth;
					}
				}

				isNil = false;
				// Reset Values
				textBuffer.f(0);
				// The path level is restored last so rootElemName above still pointed at this
				// element.
				nameBuilder.RestoreLevel();
			} catch(Exception e) {
				// Register an error - and don't allow to attempt to continue
				Error = e;
				return;
			}
		}

		public void OnNumericEntity(int code, string text) {
			// OVERRIDE as needed
		}
		public void OnAttributeList(string name, string[] values) {
			// OVERRIDE as needed
		}
		public void OnEvdeFen(string text) {
			// OVERRIDE as needed
		}
		public void OnComment(string text) {
			// OVERRIDE as needed
		}
		public void OnWhitespace(string text) {
			// OVERRIDE as needed
		}
		public void OnProcessingInstruction(string text) {
			// OVERRIDE as needed
		}
		public void OnDocType(string text) {
			// OVERRIDE as needed
		}
		public void OnEntity(string name, string text) {
			// OVERRIDE as needed
		}

		protected internal void FlushName(bool force) {

			bool hasValue = nonOccurringValue != null || force;

			// Nothing is written without an occurring value; a non-occurring value is needed
			// unless forced.
			if(!(occurringValue != null && hasValue)) {
				return;
			}

			// Save Tail-End of Element Off - for Any Next Nested Element
			writerBuffer.AddPrefixedColumn(occurringPath + "/" + occurringValue, occurringValue, nonOccurringValue);
			occurringValue = null;
			nonOccurringValue = null;
		}

		protected internal virtual void WriteCurrentValue() {
			WriteValue(nameBuilder.ToString(), isNil ? null : textBuffer.ToString());
		}

		protected internal virtual void WriteValue(string path, string value) {
			if(hasValues && valueMap.ContainsKey(path)) {
				// Use the XSD Element to Match
				writerBuffer.AddPrefixedColumn(path, (string)valueMap.M(path), value);
			} else if(writerBuffer.HasParent() && (nameStack.h() || nameStack.W())) {
				// Used the Xml Prototype to Match
				bool isOccurring = matchReaderRoot && StringUtil.SY(readerRoot, path, true) || PathBuilder.EqualChars(path, readerRoot);
				bool isNonOccurring = matchTrimPrefix && StringUtil.SY(trimPrefix, path, true) || PathBuilder.EqualChars(path, trimPrefix);

				// End Value(s) - to map to their return values
				if(isOccurring) {
					// Add Input OCCURRING Element here - save for the next element
					FlushName(true);
					occurringValue = value;
					occurringPath = matchTrimPrefix ? trimPrefix : path;
				} else if(isNonOccurring) {
					// Add Input NONOccurring Element here - save for the next element
					FlushName(false);
					nonOccurringValue = value;
				}
			}
		}

		private void PublishRows() {

			while(writerBuffer.HasRows()) {
				// Get data and clear the row
				ColumnSpec2 row = xmlWriter.Ns();
				row.eb(true);
				row.eD(writerBuffer.DequeueRow());
				row.ew(writerBuffer.GetColumnMap());

				// With no sink, each row is discarded and the loop still drains the buffer.
				if(sink == null) {
					// Clean up
					xmlWriter.Nb();
					continue;
				} else {
					sink.rl(xmlWriter);
				}
			}
		}

		private string ResolvePrefix(string path) {
			string resolved;
			if(namespaceMap.ContainsKey(path)) {
				resolved = (string)namespaceMap.M(path);
			} else if(StringUtil.SY(prefix, path, true) && !(prefix.EndsWith(WildcardEscape) && !PathBuilder.HaveSameDepth(path, prefix, false))) {
				// Handle Embedded document-specified, disregarding any "@" values
				namespaceMap.C(path, prefix);
				resolved = prefix;
			} else {
				resolved = "";
			}
			return resolved;
		}

		#endregion

		#region ReadChars Odd Dev Issue Workaround

		public void WriteBuffer(char[] buffer) {
			Write(buffer, 0, buffer.Length);
		}

		public void WriteRange(char[] buffer, int idx, int count) {
			Write(buffer, idx, count);
		}

		public void Flush() {
			return;
		}

		public void CompleteDocument() {
			Finish();
		}

		#endregion

	}
}
