/*
 * Builds XML text from XPath-style assignments, gathers the text of elements whose paths match
 * during a parse, forwards queries to an XML source object, and evaluates simple XPath expressions
 * with predicates against a reader. XPathXmlBuilder keeps a list of root nodes and a cursor,
 * currentNode. AddXPath walks that cursor one step at a time and always resets it when it
 * finishes. ToString then renders the roots. In XPathHelper, GetXPathValue parses the expression
 * into XPathStep objects, and MatchesPath walks them against the reader. ResolvePredicate turns a
 * bracketed condition into a concrete indexed step such as name[k], and may call GetXPathValue
 * again for sub-paths.
 */
using System;
using System.Collections;

namespace AttributeFormatters {
	/// <summary>
	/// Accumulates nodes across repeated AddXPath calls; each call starts again from the root list,
	/// so steps already created are reused rather than duplicated.
	/// </summary>
	internal class XPathXmlBuilder {

		#region Public Methods

		public void AddXPath(string xpath, string value) {
			try {
				String[] steps = ParseHelper.e(xpath, false, '/');
				for(int i = 0; i < steps.Length; i++) {
					string step = steps[i];
					// Empty step strings neither move the cursor nor create nodes.
					if(step.Equals("")) {
						continue;
					}
					string name = GetElementName(step);
					// Without a '[' the step index stays 0, and GetIndex is never called.
					int index = 0;
					if (step.IndexOf('[') > -1) {
						index = GetIndex(step);
					}
					string attribute = GetAttributeName(step);
					// With no cursor the step is matched against the root list rather than against
					// children.
					if(currentNode == null) {
						for(int j = 0; j < nodes.o(); j++) {
							XmlNode node = (XmlNode)nodes.I(j);
							// A root matches when its C() equals the step name and its list
							// position j equals the index. In row mode, the first root whose first
							// child's C() is "Row" matches whatever its name.
							if((node.C().Equals(name) && index == j) || (this.rowMode && node.y().o() > 0 && node.I(0).C().Equals("Row"))) {
								currentNode = node;
								break;
							}
						}
						// Outside row mode, placeholder roots named by the step, with empty text,
						// are appended while nodes.o() stays below index.
						for(; !rowMode && nodes.o() < index; ) {
							nodes.Add(new XmlNode(name, "", "", (NodeList)null));
						}
						if(currentNode == null) {
							currentNode = new XmlNode(name, value, attribute, (NodeList)null);
							nodes.Add(currentNode);
						} else if(!ParseHelper.ak(attribute)) {
							// A matched root with a non-empty ak result for the attribute only has
							// that attribute set; the value is not written as text.
							currentNode.J(attribute, value);
						} else if(this.rowMode && index > 0 && currentNode.y().o() > 0
								&& currentNode.I(0).C().Equals("Row")) {
							// In row mode a new Row child is hung under the matched root, and the
							// cursor moves to it so later steps nest inside that row.
							XmlNode row = new XmlNode("Row", value, attribute, (NodeList)null);
							currentNode.g(row);
							currentNode = row;
						}
					} else {
						// indicesToSkip starts at -1 and rises once per same-named child, and the
						// scan stops when it reaches index. For children A, B, A, A and step A[1],
						// it stops at position 2 with indicesToSkip 1, so foundIndex is 2.
						bool found = false;
						int indicesToSkip = -1;
						int foundIndex = -1;
						for (int j = 0; (indicesToSkip < index) && ((j < currentNode.y().o())); j++) {
							if(currentNode.I(j).C().Equals(name)) {
								found = true;
								indicesToSkip++;
								foundIndex = j;
							}
						}
						if(!found) {
							// In row mode, a missing Row step whose index equals nodes.o() copies
							// each root that has the cursor's C() into a Row under the first root,
							// counting each copy as a skipped index.
							if(this.rowMode) {
								if(nodes.o() == index && name.Equals("Row")) {
									for(int j = 0; j < nodes.o(); j++) {
										XmlNode root = (XmlNode)nodes.I(j);
										if(root.C().Equals(this.currentNode.C())) {
											XmlNode row = new XmlNode("Row", root.J());
											((XmlNode)nodes.I(0)).g(row);
											indicesToSkip++;
										}
									}
									nodes.o(1);
								}
							}
							// Fillers pad the children so the new child lands at the requested
							// occurrence. With none found (indicesToSkip -1) and index 2, two
							// fillers are added and the new child becomes the third.
							for(; indicesToSkip < index - 1; ) {
								XmlNode filler = new XmlNode(name, "", "", (NodeList)null);
								this.currentNode.g(filler);
								indicesToSkip++;
							}
							// With no attribute the value becomes the element text; otherwise the
							// text stays empty and the value goes to the attribute through J.
							XmlNode child = new XmlNode(name, ParseHelper.ak(attribute) ? value : "", (string)null, (NodeList)null);
							child.J(attribute, !ParseHelper.ak(attribute) ? value : "");
							this.currentNode.g(child);
							this.currentNode = child;
						} else if(indicesToSkip == index) {
							// Only the final step writes the value, either as an attribute through
							// J or through a(value); earlier steps just descend.
							if(steps.Length - 1 == i) {
								this.currentNode = this.currentNode.I(foundIndex);
								if(!ParseHelper.ak(attribute)) {
									this.currentNode.J(attribute, value);
								} else {
									this.currentNode.a(value);
								}
							} else {
								this.currentNode = this.currentNode.I(foundIndex);
							}
						} else {
							// Some same-named children exist, but fewer than index, so the missing
							// occurrences must be created.
							if(indicesToSkip < index) {
								// A Row step in row mode always appends a new row. The cursor
								// stays on the parent at the final step, so the next call's rows
								// become siblings.
								if(this.rowMode && name.Equals("Row")) {
									XmlNode child = new XmlNode(name, value, attribute, (NodeList)null);
									this.currentNode.g(child);
									if(steps.Length - 1 != i) {
										this.currentNode = child;
									}
								} else if(this.rowMode && index > 0 && this.currentNode.I(0).y().o() > 0 && this.currentNode.I(0).I(0).C().Equals("Row")) {
									// When the first child already holds Row children, a new Row
									// goes under the found element and the cursor moves onto it.
									this.currentNode = this.currentNode.I(foundIndex);
									XmlNode row = new XmlNode("Row", value, attribute, (NodeList)null);
									this.currentNode.g(row);
									this.currentNode = row;
								} else {
									// Same padding as for a missing name: with one match and index
									// 2, one filler is added before the new child.
									for(; indicesToSkip < index - 1; ) {
										XmlNode filler = new XmlNode(name, "", "", (NodeList)null);
										this.currentNode.g(filler);
										indicesToSkip++;
									}
									XmlNode child = new XmlNode(name, value, attribute, (NodeList)null);
									this.currentNode.g(child);
									this.currentNode = child;
								}
							} else {
								throw new OperationException("Invalid Xpath", "XPath index is invalid.  You have skipped a repeated element.");
							}
						}
					}
				}
				// Resetting the cursor makes the next AddXPath start at the roots again.
				this.currentNode = null;
			} catch(OperationException ex) { 
				// Only OperationException is wrapped, with the message taken from ex.g(); any
				// other exception passes through unchanged.
				throw new ProcessingException("Error adding XPath: " + ex.g()); 
			} finally {
				// The finally block also clears the cursor when an exception escapes, so a failed
				// call cannot leave the next one starting mid-tree.
				this.currentNode = null;
			}
		}

		/// <summary>
		/// Returns "" when the step has no '@'; otherwise NameMatcher.l receives the position just
		/// past the '@'.
		/// </summary>
		private string GetAttributeName(string step) {
			int position = step.IndexOf('@');
			return position == -1 ? "" : NameMatcher.l(step, position + 1);
		}

		private int GetIndex(string step) {
			int start = step.IndexOf('[');
			int end = step.IndexOf(']');
			// A step with '[' but no matching ']' falls back to the text "0", so "a[" yields index
			// 0.
			string indexText = "0";           
			if(!(start < 0 || end < 0)) {
				indexText = NameMatcher.J(step, start + 1, end);
			}
			try {
				// Any parse failure becomes an OperationException that quotes the whole step.
				return ParseHelper.Lr(indexText);
			} catch(Exception) {
				throw new OperationException("RSBXmlWriter Error", "Illegal XPath, predicate only supports indicies. XPath=" + step);
			}
		}

		private string GetElementName(string step) {
			int position = step.IndexOf('[');
			if(position >= 0) {
				return NameMatcher.J(step, 0, position);
			}
			if(step.IndexOf('@') >= 0) {
				int attributePosition = step.IndexOf('@');
				return NameMatcher.J(step, 0, attributePosition);
			}
			return step;
		}

		public void SetWriteDeclaration(bool value) {
			writeDeclaration = value;
		}

		public void SetRowMode(bool value) {
			this.rowMode = value;
		}

		#endregion

		public override string ToString() {
			DescriptionBuilder stringBuilder = new DescriptionBuilder();

			// writeDeclaration defaults to true, so the UTF-8 declaration is written unless
			// SetWriteDeclaration(false) was called.
			if(writeDeclaration) {
				stringBuilder.LH("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			}

			// Roots are rendered in list order, including any placeholder roots added during
			// padding.
			for(int i = 0; i < nodes.o(); i++) {
				((XmlNode)nodes.I(i)).a("", stringBuilder);
			}

			return stringBuilder.ToString();		
		}

		#region Fields

		/// <summary>
		/// Created in the constructor and never replaced, so all AddXPath calls share one root
		/// list.
		/// </summary>
		private NodeList nodes;
		/// <summary>
		/// Only non-null while an AddXPath call is running.
		/// </summary>
		private XmlNode currentNode;
		private bool writeDeclaration = true;
		/// <summary>
		/// Changes how AddXPath matches roots and handles "Row" steps; set it before adding paths.
		/// </summary>
		private bool rowMode = false;		
		#endregion

		#region Constructors

		public XPathXmlBuilder()
		{
			nodes = new NodeList();
		}

		#endregion
	}

	internal interface ErrorResourceBase {
		string LocalizeMessage(string key, string text);
	}

	internal interface ICallbackHandler {
		void HandleResult(IPropertyBag result);
	}

	/// <summary>
	/// Tracks the current element path and records text while a path matching one of matchPaths is
	/// open. EndElement stores each captured text under its path, so repeated elements collect
	/// several entries.
	/// </summary>
	internal class XmlOutputHandler : IXmlWriterBase {
		#region Public Methods

		/// <summary>
		/// Will be called when the start of an XML element is encountered.
		/// </summary>
		/// <param name="localName">Element name</param>
		/// <param name="qualifiedName">Qualified Element name</param>
		/// <param name="namespaceUri">Namespace URI</param>
		/// <param name="isEmpty">Empty element flag</param>
		public virtual void SkipUntilMatch(string localName, string qualifiedName, string namespaceUri, bool isEmpty)
		{
			// The prefix is stripped here and in EndElement in the same way, so the text appended
			// here is exactly what EndElement later trims off.
			qualifiedName = GetLocalName(qualifiedName);
			elementBuffer.LH("/").LH(qualifiedName);

			string path = elementBuffer.ToString();

			IEnumerator enumerator = matchPaths.GetEnumerator();

			while(enumerator.MoveNext())
			{
				string xp = (string)enumerator.Current;
				// The first entry of matchPaths that NameMatcher.S accepts for the path turns
				// capturing on; the remaining entries are not checked.
				if(NameMatcher.S(xp, path) == true) {
					suppressOutput = true;
					break;
				}
			}
		}

		/// <summary>
		/// Will be called when the end of an XML element is encountered.
		/// </summary>
		/// <param name="localName">Element name</param>
		/// <param name="qualifiedName">Qualified Element name</param>
		/// <param name="namespaceUri">Namespace URI</param>
		/// <param name="isEmpty">Empty element flag</param>
		public virtual void EndElement(string localName, string qualifiedName, string namespaceUri, bool isEmpty)
		{
			qualifiedName = GetLocalName(qualifiedName);

			// Captured text is stored under the full path. A path seen before gets another entry
			// in its list instead of replacing the earlier text.
			if(suppressOutput) {
				try {
					string path = elementBuffer.ToString();				

					if(results.ContainsKey(path)) {
						results.o(path).Add(contentBuffer.ToString());
					} else {
						ItemList<string> rows = new ItemList<string>();
						rows.Add(contentBuffer.ToString());					
						results.V(path, rows);
					}					
				} finally {
					// The flag and content buffer are reset even if storing fails, so text from
					// one element never leaks into the next.
					suppressOutput = false;
					contentBuffer = new DescriptionBuilder();
				}
			}
			
			// The length removed is the local name plus one for the '/' added in SkipUntilMatch.
			// With q() at 10 for "/root/item" and name "item", idx is 5.
			int idx = elementBuffer.q() - (qualifiedName.Length + 1);

			elementBuffer.g(idx);
		}   

		/// <summary>
		/// Will be called when binary data is found within an object.
		/// </summary>
		/// <param name="data">Byte array</param>
		public void WriteBinaryText(byte[] data) {
			if(suppressOutput) {
				try {
					// Bytes are read with the encoding field, which is "utf-8".
					contentBuffer.LH(ParseHelper.aT(ParseHelper.Im(data, encoding)));
				} catch(ProcessingException ex) {
					// A ProcessingException is logged to errorBuffer rather than thrown, so one
					// bad chunk does not stop the parse.
					errorBuffer.LH(ParseHelper.kg(ex));
				}
			}
		}

		public void WA(string value) {
		}

		public void WR(string value) {
		}

		public void sH(int index, string value) {
		}

		public void sm(string name, string[] values) {
		}

		public void Wd(string value) {
		}

		public void WQ(string value) {
		}

		public void WW(string value) {
		}

		/// <summary>
		/// Will be called when text data is encountered in an element.
		/// </summary>
		/// <param name="name">The name of the element</param>
		/// <param name="text">The text</param>
		public void WriteText(string name, string text) {
			// Text outside a matched element is dropped.
			if(suppressOutput) {
				contentBuffer.LH(text);
			}
		}    

		public void Ad(string name, string value) {
		}

		protected internal string GetLocalName(string name)
		{
			// Only the first colon counts: for "ns:item", NameMatcher.l gets position 3. Names
			// without a colon are returned as given.
			int i = name.IndexOf(':');

			if(i > -1) {
				return NameMatcher.l(name, i + 1);
			}
			return name;
		}
		#endregion

		/// <summary>
		/// Holds the open element path as "/a/b". SkipUntilMatch appends to it and EndElement trims
		/// it back.
		/// </summary>
		protected internal DescriptionBuilder elementBuffer = new DescriptionBuilder();
		protected internal DescriptionBuilder contentBuffer = new DescriptionBuilder();
		/// <summary>
		/// While true, WriteText and WriteBinaryText append to contentBuffer; EndElement clears it.
		/// </summary>
		protected internal bool suppressOutput = false;
		protected internal DescriptionBuilder errorBuffer = new DescriptionBuilder();

		private ItemList<string> matchPaths = new ItemList<string>();
		/// <summary>
		/// Keyed by element path; each list keeps captured texts in the order their elements
		/// closed.
		/// </summary>
		private LookupTable<string, ItemList<string>> results = new LookupTable<string, ItemList<string>>();
		private String encoding = "utf-8";
		
		#region Constructors
		
		public XmlOutputHandler()
		{
		}

		#endregion
	}

	/// <summary>
	/// Each member casts source to IXmlSource and forwards the call. source must be set by a
	/// subclass or caller first, because a null source causes a NullReferenceException and any
	/// other type an InvalidCastException.
	/// </summary>
	internal class XmlSourceAdapter {
		#region Methods and Properties

		public virtual int GetCount() {
			int count = ((IXmlSource)source).V();	

			return count;
		}

		public virtual string GetName(int index) {
			string row = ((IXmlSource)source).a(index);

			return row;
		}

		public virtual string GetPrefix(int index) {
			string row = ((IXmlSource)source).P(index);

			return row;
		}

		public virtual string GetNamespace(int index) {
			string row = ((IXmlSource)source).b(index);

			return row;
		}

		public virtual string GetDataType(int index) {
			string row = ((IXmlSource)source).o(index);

			return row;
		}

		public virtual int GetFieldCount() {
			int count = ((IXmlSource)source).b();	

			return count;
		}

		public virtual string GetFieldName(int index) {
			string row = ((IXmlSource)source).K(index);

			return row;
		}

		public virtual string GetFieldValue(int index) {
			string row = ((IXmlSource)source).z(index);

			return row;
		}

		public virtual string GetAttributeName(int index) {
			string row = ((IXmlSource)source).XW(index);

			return row;
		}

		public virtual string GetAttributeValue(int index) {
			string value = ((IXmlSource)source).XX(index);
			return value;
		}

		public virtual string GetPath() {
			string path = ((IXmlSource)source).q();
			return path;
		}

		public virtual string GetRootName() {
			string path = ((IXmlSource)source).w();
			return path;
		}

		public virtual string GetElementName() {
			string path = ((IXmlSource)source).C();
			return path;
		}

		public virtual string GetElementPrefix() {
			string path = ((IXmlSource)source).D();
			return path;
		}

		public virtual void SetXPath(string path) {
			((IXmlSource)source).WN(path);
		}

		public virtual bool HasXPath(string path) {
			// Sends "HasXPath=" plus the path through XC and passes the reply to ParseHelper.Ip
			// with false.
			return ParseHelper.Ip(((IXmlSource)source).XC("HasXPath=" + path), false);
		}

		public virtual string GetElementNamespace() {
			string value = ((IXmlSource)source).n();
			return value;
		}

		public virtual string GetText() {
			string path = ((IXmlSource)source).S();
			return path;
		}

		public virtual string GetValue() {
			string path = ((IXmlSource)source).QA();
			return path;
		}

		public virtual string GetChildName(int index) {
			string row = ((IXmlSource)source).M(index);
			return row;
		}

		public virtual int GetChildCount() {
			return ((IXmlSource)source).a();
		}

		public virtual string GetChildValue(int index) {
			string row = ((IXmlSource)source).n(index);
			return row;
		}

		#endregion

		protected internal object source;
		public static String PathSeparator = "/";

		#region Constructors

		protected internal XmlSourceAdapter()
		{
		}

		#endregion
	}

	/// <summary>
	/// GetXPathValue drives the flow. MatchesPath hands the reader each accumulated path in turn,
	/// so the reader's state is changed by every lookup.
	/// </summary>
	internal sealed class XPathHelper {
		#region Public Methods

		/// <summary>
		/// Returns the data of the element
		/// </summary>
		/// <param name="reader">The XPathHandler</param>
		/// <param name="xpath">The xpath to the element in the document</param>
		/// <returns>the data value of the element, or null if not found</returns>
		public static string GetXPathValue(IXmlReaderBase reader, string xpath)
		{
			if(reader == null) {
				throw new OperationException("XPathHelper", "XPath handler must be set");
			}

			if(ParseHelper.ak(xpath)) {
				return null;
			}

			// A leading '/' produces a first step with an empty name, so the built path starts
			// with "/".
			ItemList<XPathStep> nodes = ParseSteps(xpath);

			if(nodes == null) {
				return null;
			}

			// For "a/b/@id", MatchesPath checks "a/" and "a/b/", and the attribute step's name
			// "id" is then read with kQ. Element steps return QA() instead.
			if(MatchesPath(reader, nodes)) {
				XPathStep lastNode = nodes.o(nodes.S() - 1);
				 
				if(lastNode.nodeType == 1) {
					return reader.kQ(lastNode.name);
				} else {
					return reader.QA();
				}
			} else {
				return null;
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Returns true if the node structure is matched in the 
		/// document.
		/// </summary>
		/// <param name="reader">XPathHandler</param>
		/// <param name="steps">NodeList representing an element structure</param>
		/// <returns>Whether or not the structure was a match</returns>
		private static bool MatchesPath(IXmlReaderBase reader, ItemList<XPathStep> steps)
		{
			if(reader == null) {
				throw new OperationException("XPathHelper", "XPath handler must be set");
			}

			// Null or empty step lists never match.
			if(steps == null || steps.S() == 0) {
				return false;
			}

			// locateList holds the resolved step names in order, and pathBuff their concatenation,
			// each followed by '/'.
			ItemList<string> locateList = new ItemList<string>();
			DescriptionBuilder pathBuff = new DescriptionBuilder();

			for(int i = 0; i < steps.S(); i++) {
				XPathStep node = steps.o(i);

				if(node.nodeType == 1) {
					if(i == steps.S() - 1) {
						return true;
					} else {
						throw new OperationException("XPathHelper", "@Attribute should at end of xpath");
					}
				}

				String nodeValue = node.name;

				// ".." rebuilds the path from every entry of locateList except the last: after "a"
				// and "b" it becomes "a/". "." leaves the path unchanged.
				if(nodeValue.Equals("..")) {
					pathBuff = new DescriptionBuilder();

					for(int j = 0; j < locateList.S() - 1; j++) {
						pathBuff.LH(locateList.o(j)).LH("/");
					}
				} else if(!nodeValue.Equals(".")) {
					//add predicate to path
					if(node.predicates != null && node.predicates.S() > 0) {
						// A step with predicates is replaced by the indexed name that
						// ResolvePredicate picks, such as "item[2]". A null or empty result means
						// no sibling satisfied it.
						nodeValue = ResolvePredicate(
							reader, 
							pathBuff.ToString(),
							node					
						);

						if(ParseHelper.ak(nodeValue)) {
							return false;
						}
					}

					locateList.Add(nodeValue);
					pathBuff.LH(nodeValue).LH("/");
				}

				// Each prefix must pass reader.WL before WN receives it, so the walk fails at the
				// first missing level.
				if( reader.WL(pathBuff.ToString()) == false) {
					return false;
				}

				reader.WN(pathBuff.ToString());				
			}

			return true;
		}

		/// <summary>
		/// Tries the predicates in order and returns on the first success, so several predicates
		/// act as alternatives rather than combined conditions. Candidates are name[1], name[2] and
		/// so on, for as long as reader.WL accepts them.
		/// </summary>
		private static string ResolvePredicate(IXmlReaderBase reader, string basePath, XPathStep step)
		{
			if(reader == null) {
				throw new OperationException("XPathHelper", "XPath handler must be set");
			}

			if(step == null || step.nodeType != 0) {
				throw new OperationException("XPathHelper", "Node must be element type");
			}

			if(step.predicates == null || step.predicates.S() <= 0) {
				return step.name;
			}

			// If no element of this name exists at all, no candidate is tried.
			if(!reader.WL(basePath + step.name)) {
				return null;
			}

			for(int i = 0; i < step.predicates.S(); i++) {
				String predText = step.predicates.o(i);
				//find end of left hand expression
				bool inString = predText.StartsWith("\"") || predText.StartsWith("'");
				// The scan skips an opening quoted left operand before looking for '=', so an '='
				// inside those quotes does not split the predicate.
				char currChar = predText[0];
				int j = inString ? 1 : 0;
				
				for(; j < predText.Length; j++) {
					char cc = predText[j];

					if(inString) {
						if(cc == currChar) {
							inString = false;
						}
					} else if(inString == false && cc == '=') {
						break;
					}
				}

				// For "@id='7'", leftValue is "@id" and rightValue is "'7'". Without an '=',
				// rightValue stays null.
				String leftValue = NameMatcher.J(predText, 0, j);
				String rightValue = null;

				if(j < predText.Length) {
					rightValue = NameMatcher.l(predText, j + 1);
				}

				// Textually equal sides, as in "1=1", are treated as always true, and the bare
				// name is returned without an index.
				if(leftValue.Equals(rightValue)) {
					return step.name;
				}

				//determine values to compare
				try {                  
					// Indexing starts at 1 and runs until reader.WL rejects name[k], which ends
					// the loop through the break below.
					for(int k = 1; ; k++) {
						String indexedPredText = step.name + "[" + k + "]";

						if(reader.WL(basePath + indexedPredText)) {
							reader.WN(basePath + indexedPredText);

							String predText1 = null;

							// Operands are quoted constants with their quotes removed, "@attr"
							// read through kQ, "." read through QA, or otherwise a relative path
							// evaluated by a recursive GetXPathValue.
							if(leftValue.StartsWith("'") || leftValue.StartsWith("\"")) {
								predText1 = NameMatcher.J(leftValue, 1, leftValue.Length - 1);
							} else if(leftValue.StartsWith("@")) {
								predText1 = reader.kQ(NameMatcher.l(leftValue, 1));
							} else if(leftValue.Equals(".")) {
								predText1 = reader.QA();
							} else {
								//sub-expression
								predText1 = GetXPathValue(reader, basePath + indexedPredText + "/" + leftValue);
							}

							// With no '=', the first candidate whose left value is non-empty by ak
							// wins.
							if(rightValue == null) {
								if(!ParseHelper.ak(predText1)) {
									return indexedPredText;
								}
							} else {
								// WN is called again because the left operand's sub-path lookup
								// may have moved the reader.
								reader.WN(basePath + indexedPredText);

								String predText2 = null;

								if(rightValue.StartsWith("'") || rightValue.StartsWith("\"")) {
									//constant
									predText2 = NameMatcher.J(rightValue, 1, rightValue.Length - 1);
								} else if(rightValue.StartsWith("@")) {
									//@attribute
									predText2 = reader.kQ(NameMatcher.l(rightValue, 1));
								} else if(rightValue.Equals(".")) {
									predText2 = reader.QA();
								} else {
									//sub-expression
									predText2 = GetXPathValue(reader, basePath + indexedPredText + "/" + rightValue);
								}

								// Both sides are compared as strings; an empty left value never
								// matches, even against an empty right value.
								if(!ParseHelper.ak(predText1) && predText1.Equals(predText2)) {
									return indexedPredText;
								}
							}
						} else {
							break;
						}
					}
				} finally {
					// The reader is handed basePath again after each predicate, whether or not a
					// match was returned.
					reader.WN(basePath);
				}
			}

			return null;
		}

		/// <summary>
		/// returns a NodeList tokenized with forward slashes
		/// embedded string searches will return additional nodes
		///
		/// string may be in one of two forms:
		/// ~~~~~~~~~~~~~
		/// TAG[predText]
		/// ~~~~~~~~~~~~~
		/// or
		/// ~~~~~~~~~~~
		/// @ATTRIBUTE
		/// ~~~~~~~~~~~
		/// </summary>
		/// <param name="xpath">String to parse</param>
		/// <returns>List of XPathStep nodes</returns>
		private static ItemList<XPathStep> ParseSteps(string xpath)
		{
			// Splits the expression on '/'. Bracketed text becomes a predicate, and '@' marks the
			// current step as an attribute.
			if(ParseHelper.ak(xpath)) {
				return null;
			}

			ItemList<XPathStep> nodeList = new ItemList<XPathStep>();
			DescriptionBuilder buffer = new DescriptionBuilder();

			XPathStep node = new XPathStep();

			for(int i = 0; i < xpath.Length; ++i) {
				char currchar = xpath[i];

				switch(currchar) {
					// Each '/' closes the current step, even an empty one, so "a//b" yields an
					// empty-named middle step.
					case '/':	// tag
						node.name = buffer.ToString();
						nodeList.Add(node);
						node = new XPathStep();
						buffer.n(0);

						break;
					case '[':	// predicate
						DescriptionBuilder preBuffer = new DescriptionBuilder();
						bool inString = false;
						
						char quote = '"';

						// The outer index i is advanced here, so the main loop resumes after the
						// closing ']'.
						for(++i; i < xpath.Length; ++i) {
							char currchar2 = xpath[i];

							if(inString) {
								if(currchar2 == quote) {
									inString = false;
								}
							} else {
								// A ']' inside quotes does not end the predicate: "a[@n='x]y']"
								// gives the predicate "@n='x]y'".
								if(currchar2 == ']') {
									break;
								}

								if(currchar2 == '\'' || currchar2 == '"') {
									inString = true;
									quote = currchar2;
								}
							}

							preBuffer.LH(currchar2);
						}

						// When ParseHelper.LD accepts the text, it stays in the step name in
						// brackets and never reaches ResolvePredicate.
						if(ParseHelper.LD(preBuffer.ToString())) {
							buffer.LH('[').LH(preBuffer.ToString()).LH(']');
						} else {
							if(node.predicates == null) {
								node.predicates = new ItemList<string>();
							}

							node.predicates.Add(preBuffer.ToString());
						}

						break;
					// The '@' itself is not buffered, so "@id" gives a step named "id" with
					// nodeType 1.
					case '@':   // attribute
						node.nodeType = 1;
						break;
					default:
						buffer.LH(currchar);
						break;
				}
			}

			// Text after the last '/' becomes the final step only when buffer.q() is above 0.
			if(buffer.q() > 0) {
				node.name = buffer.ToString();
				nodeList.Add(node);
			}

			return nodeList;
		}
		#endregion
	}

	/// <summary>
	/// One parsed XPath step. nodeType is 0 for an element and 1 for an attribute, as set by
	/// ParseSteps. predicates stays null until a bracket is kept as a condition.
	/// </summary>
	internal sealed class XPathStep {
		public int nodeType = 0;
		public string name = null;
		public ItemList<string> predicates = null;
	}

	internal class TextConstants {
		#region Fields and Properties
    
		#region Class Constants
		
		public static String NewLine = System.Environment.NewLine;

		#endregion
		#endregion
	}

	internal class AsciiEncodingHolder {

		#region Private Fields

		private static readonly System.Text.Encoding asciiEncoding = System.Text.Encoding.ASCII;

		#region Class Constructors
		
		public AsciiEncodingHolder()
		{
		}

		#endregion
		#endregion
	}

	/// <summary>
	/// Both methods forward to errorSink, which starts as null and must be assigned by a subclass
	/// before either is called.
	/// </summary>
	internal class BufferedWriterBase {
		#region Protected Methods

		protected virtual void FlushBuffer() {
			errorSink.Nv();
		}

		protected virtual void WriteNamedValue(string name, string value) {
			errorSink.RE(name, value);
		}

		#endregion

		protected FormatCache primaryBuffer = new FormatCache();
		protected FormatCache secondaryBuffer = new FormatCache();
		protected string wildcard = "*";
		protected string currentName = null;
		protected string currentValue = null;
		protected IExecutionContext errorSink = null;
		protected byte[] rawBytes = null;
		protected bool isDirty = false;
		protected int depth = 0;

		public BufferedWriterBase()
		{
		}
	}

	internal class BoolParser {

		#region Class Methods

		/// <summary>
		/// Only null maps to 0; an empty or whitespace-only string fails int.Parse and throws.
		/// </summary>
		public static int ParseInt(string text) {
			if(text == null) { return 0; }

			try {
				// Surrounding whitespace is ignored, but overflow and bad formats both become an
				// OperationException quoting the original text.
				return int.Parse(text.Trim());
			} catch(System.Exception) {
				throw new OperationException("rsb:StrFormat", "Error parsing integer value [" + text + "]");
			}
		}

		public static long ParseLong(string text) {
			// Same rules as ParseInt but with long's range.
			if(text == null) { return 0; }

			try {
				return long.Parse(text.Trim());
			} catch(System.Exception) {
				throw new OperationException("rsb:StrFormat", "Error parsing long value [" + text + "]");
			}
		}

		public static bool ParseBool(string text) {
			// Null or empty input counts as false instead of failing.
			if(text == null || text.Length <= 0) {
				return false;
			}

			text = text.Trim();
			// The words are matched case-insensitively, so "TRUE" and "Yes" are accepted. The
			// digits accept only exactly "1" and "0".
			if(text.Equals("1") || text.ToLower().Equals("yes") || text.ToLower().Equals("true")) {
				return true;
			}
			if(text.Equals("0") || text.ToLower().Equals("no") || text.ToLower().Equals("false")) {
				return false;
			}

			// Anything else throws, including whitespace-only input, which passes the length check
			// but trims to "".
			throw new OperationException("rsb:StrFormat", "Error parsing boolean value [" + text + "]");
		}

		#endregion
	}
}
