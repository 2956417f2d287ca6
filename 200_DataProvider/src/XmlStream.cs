/*
 * Turns streamed XML text into records built by a JsonBuffer. Input from WriteChars or WriteString
 * goes to an XmlNavigator constructed around this object, and StartElement, AppendText,
 * AppendAttributeValue and EndElement keep the element path in pathTracker. Those callbacks decide
 * which paths open a new record (pendingPaths, attributePaths) and which values go to mapped
 * columns (pathMap), then write them into xmlWriter. FlushResults moves finished records into the
 * context record and hands it to resultSink or the context. ConfigureFromPaths, directly or
 * through SetRootPath, must run before any input because it creates the parser. XmlStreamFlatten
 * keeps a second path that carries repeat indexes.
 */
using DataProvider;
namespace DataProvider {
	/// <summary>
	/// Event handler for one XML response. Any exception raised inside a callback is stored in R,
	/// and once R is set the element and text callbacks do nothing, so only the first failure is
	/// kept.
	/// </summary>
	internal class XmlStream : XmlStreamBase, IJsonWriter, EventHandlerBase {
		protected internal StringPool hasher;
		protected internal PathBuilder pathTracker;
		protected internal SqlBuilder currentPath;
		protected internal RequestContext context;
		protected internal XmlNavigator parser;
		protected internal IOutputSink resultSink;
		protected internal CookieJar pathMap = null;
		protected internal bool writeValues = true;
		/// <summary>
		/// Element paths that start a record. When ConfigureFromPaths gets no paths, this holds
		/// only "/".
		/// </summary>
		protected internal ObjectList pendingPaths = new ObjectList();
		/// <summary>
		/// Normalized configured paths that contain XmlStreamBase.aoc past their first character.
		/// They are matched in FindAttributePath rather than compared exactly.
		/// </summary>
		protected internal ObjectList attributePaths = new ObjectList();
		protected internal ObjectList rootNames = new ObjectList();
		protected internal bool emitRepeats = true;
		private bool preserveWhitespace = true;
		private bool includeRepeatPathInfo = false;
		private bool ignoreEmptyElements = false;
		protected internal string pageUrlFormat = "{0}";
		protected internal bool outerValueMode = false;
		protected internal XmlStreamBase.ElementStack elementStack = new XmlStreamBase.ElementStack();
		protected internal JsonBuffer xmlWriter = new JsonBuffer();
		protected internal SqlBuilder valueBuffer = new SqlBuilder();
		/// <summary>
		/// Text an element had gathered before its first child started, put back into valueBuffer
		/// when that child ends.
		/// </summary>
		protected internal string savedText = null;
		/// <summary>
		/// Older savedText values, stacked so that nested mixed content restores the right text at
		/// each level.
		/// </summary>
		private System.Collections.Generic.Stack<string> outerSavedTexts = new System.Collections.Generic.Stack<string>();
		protected internal bool emptyValue = false;
		protected internal XmlStreamBase.RepeatTable repeatTable = new XmlStreamBase.RepeatTable();
		protected internal bool hasPathMap = false;
		protected internal bool hasAttributePaths = false;
		protected internal bool hasAttributeRepeats = false;
		protected internal CookieJar attributeMap = null;
		/// <summary>
		/// Cache for FindAttributePath: element path to matched pattern. Hits are the only entries
		/// stored, so a miss is searched again on every call.
		/// </summary>
		protected internal CookieJar resolvedPaths = new CookieJar();
		/// <summary>
		/// Paths of elements that have child elements. EndElement skips writing a value for these
		/// unless they also collected text.
		/// </summary>
		protected internal CookieJar repeatedPaths = new CookieJar();
		protected internal bool hasIndexedPath = false;
		protected internal string pageValue = null;
		protected internal bool pageLoaded = false;
		protected internal bool outerValueWritten = false;
		private IEnvelopeWriter envelopeWriter = null;
		protected internal string currentRepeatPath = null;
		protected internal string lastRepeatName = null;
		protected internal string currentName = null;
		/// <summary>
		/// Throws when context is null. The hashing algorithm comes from the context setting
		/// "XPathHashingAlgorithm" through StringUtil.tk, and pathTracker shares hasher with any
		/// later tracker.
		/// </summary>
		public XmlStream(RequestContext context) {
			int algorithm;
			bool hasContext = ! (context == null);
			if (! hasContext) {
				throw new DetailedException("XmlStream", "The context must be specified for XmlStream to create items.");
			}
			this.context = context;
			algorithm = StringUtil.tk (this.context.La("XPathHashingAlgorithm"), 2);
			hasher = new StringPool (algorithm, 1);
			pathTracker = new PathBuilder (hasher);
			currentPath = pathTracker.GetBuffer();
			xmlWriter.q(JsonBuffer.akk);
		}
		/// <summary>
		/// An empty path adds nothing, so ConfigureFromPaths falls back to "/". A null path throws
		/// on Length.
		/// </summary>
		public void SetRootPath(string path) {
			RecordList2<string> paths = new RecordList2<string>();
			bool empty = path.Length <= 0;
			if (! empty) {
				paths.Add(path);
			}
			ConfigureFromPaths(paths);
		}
		/// <summary>
		/// Creates a new parser bound to this handler, so it must run before WriteChars,
		/// WriteString or EndDocument. Each path is then sorted into attributePaths or
		/// pendingPaths.
		/// </summary>
		public virtual void ConfigureFromPaths(RecordList2<string> paths) {
			parser = new XmlNavigator (this);
			parser.A(false);
			parser.q(false);
			parser.AA("CacheContent=False");
			parser.AA("Charset=" + this.m);
			parser.AA("StringProcessingOptions=1");
			parser.AA("DisableEvalEntityEvent=True");
			parser.AA("PreserveWhitespace=" + preserveWhitespace);
			string path, normalized;
			// skip is true when paths has entries. An empty list therefore takes the first branch
			// and makes "/" the only record path.
			bool skip = ! (paths.Length() == 0);
			if (! skip) {
				pendingPaths.Add("/");
			} else {
				ItemEnumerator<string> items = paths.CreateEnumerator();
				try {
					while (items.MoveNext()) {
						path = items.Current;
						normalized = XmlStreamBase.p(path, true);
						// Only an aoc found past index 0 makes an attribute path. A path with no
						// aoc, or one that starts with it, goes to pendingPaths.
						skip = normalized.IndexOf(XmlStreamBase.aoc) <= 0;
						if (! skip) {
							attributePaths.Add(normalized);
						} else {
							pendingPaths.Add(normalized);
							// A normalized path of length 1, such as "/", sets hasIndexedPath,
							// which enables the "/" record start and the depth-1 write in
							// EndElement.
							skip = ! (normalized.Length == 1);
							if (! skip) {
								hasIndexedPath = true;
							}
						}
					}
				}
				finally {
					skip = items == null;
					if (! skip) {
						((System.IDisposable) items).Dispose();
					}
				}
			}
			xmlWriter.bG();
			pathTracker.ClearAll();
			// Recomputed here because BeginPaths may already have set pathMap before this call.
			hasPathMap = pathMap != null && pathMap.d() > 0;
			hasAttributePaths = attributePaths != null && attributePaths.iD() > 0;
		}
		public void EndDocument() {
			parser.H();
		}
		/// <summary>
		/// Parser failures whose text contains "Invalid XML" are rethrown as an "Expected xml"
		/// error. Any other failure becomes a DetailedException with code "500".
		/// </summary>
		public void WriteChars(char[] buffer, int offset, int count) {
			U();
			r();
			try {
				parser.yw(buffer, offset, count);
			}
			catch (System.Exception ex) {
				bool notXml = ! StringUtil.xB(ex).Contains("Invalid XML");
				if (! notXml) {
					throw JsonErrorFactory.U("500", "{0} Expected xml, but could not parse the response.", StringUtil.xB(ex));
				}
				throw new DetailedException("500", StringUtil.xB(ex));
			}
		}
		/// <summary>
		/// Same flow and error mapping as WriteChars, for a whole string.
		/// </summary>
		public void WriteString(string text) {
			U();
			r();
			try {
				parser.Al(text);
			}
			catch (System.Exception ex) {
				bool notXml = ! StringUtil.xB(ex).Contains("Invalid XML");
				if (! notXml) {
					throw JsonErrorFactory.U("500", "{0} Expected xml, but could not parse the response.", StringUtil.xB(ex));
				}
				throw new DetailedException("500", StringUtil.xB(ex));
			}
		}
		/// <summary>
		/// When xmlWriter.bX() or bQ() is true, the pending record is closed and flushed.
		/// Otherwise, in outerValueMode, the outer value is written once, guarded by
		/// outerValueWritten.
		/// </summary>
		public virtual void FlushOutput() {
			bool skip = ! xmlWriter.bX() && ! xmlWriter.bQ();
			if (! skip) {
				xmlWriter.ba();
				FlushResults();
			} else {
				skip = ! outerValueMode || outerValueWritten;
				if (! skip) {
					outerValueWritten = true;
					xmlWriter.by();
					FlushResults();
				}
			}
			xmlWriter.bG();
			U();
		}
		/// <summary>
		/// Always throws in this class; the three flattened getters share this behavior.
		/// </summary>
		public virtual ConnectionProperties<string, string> GetFlattenedPairs() {
			throw new DetailedException("XmlStream", "Use XmlStreamFlatten for flattening functionality.");
		}
		public virtual ConnectionProperties<string, string> GetFlattenedKeys() {
			throw new DetailedException("XmlStream", "Use XmlStreamFlatten for flattening functionality.");
		}
		public virtual ConnectionProperties<string, string> GetFlattenedValues() {
			throw new DetailedException("XmlStream", "Use XmlStreamFlatten for flattening functionality.");
		}
		public void SetResultSink(IOutputSink sink) {
			resultSink = sink;
		}
		/// <summary>
		/// Uses normalized keys. XmlStreamFlatten overrides this and calls ApplyPathMap without
		/// normalization.
		/// </summary>
		public virtual void BeginPaths(CookieJar map) {
			ApplyPathMap(map, true);
		}
		/// <summary>
		/// Stores the path map and notes every key whose last segment holds an attribute filter
		/// "[@" after position 0. attributeMap gets the key part before that filter, so later
		/// lookups by plain attribute path can find filtered entries.
		/// </summary>
		protected internal void ApplyPathMap(CookieJar map, bool normalize) {
			pathMap = s(map, base.B, normalize);
			hasPathMap = map != null && map.d() > 0;
			ConnectionStringEnumerator keys;
			string key;
			int slash, bracket;
			bool skip = ! hasPathMap;
			if (! skip) {
				keys = pathMap.W();
				while (keys.ie()) {
					key = (string) keys.ib();
					skip = ! key.Contains("[@");
					if (! skip) {
						slash = key.LastIndexOf('/');
						bracket = StringSlicer.j(key, slash).IndexOf("[@");
						// bracket is counted from the last slash, so a value of 0 or -1 means the
						// last segment has no usable "[@".
						skip = bracket <= 0;
						if (! skip) {
							hasAttributeRepeats = true;
							skip = ! (attributeMap == null);
							if (! skip) {
								attributeMap = new CookieJar();
							}
							// The map is created lazily. A key seen twice is simply stored again
							// with an empty value.
							attributeMap.U(StringSlicer.g(key, 0, slash + bracket), "");
						}
					}
				}
			}
		}
		public void WriteInt(int value) {
			xmlWriter.l(value);
		}
		public void WriteChar(char value) {
			xmlWriter.g(value);
		}
		/// <summary>
		/// Replaces any earlier root names with this single one. WriteValue uses it to capture
		/// pageValue.
		/// </summary>
		public void SetRootName(string name) {
			rootNames = new ObjectList();
			rootNames.Add(XmlStreamBase.T(name));
		}
		public virtual void SetAggregateFlag(bool value) {
			throw new DetailedException("XmlStream", "Use XmlStreamAggregate for aggregate functionality.");
		}
		public virtual void SetAggregatePaths(CookieJar paths) {
			throw new DetailedException("XmlStream", "Use XmlStreamAggregate for aggregate functionality.");
		}
		/// <summary>
		/// Text is appended across several calls until EndElement or a child StartElement takes it.
		/// </summary>
		public virtual void AppendText(string text) {
			bool failed = R != null;
			if (! failed) {
				try {
					valueBuffer.NM(text);
				}
				catch (System.Exception ex) {
					R = ex;
				}
			}
		}
		/// <summary>
		/// Handles the opening of an element. It saves pending parent text, records parent paths
		/// that have children, extends pathTracker, and may flush a record and start a new one at a
		/// configured path. It then emits the element's attributes.
		/// </summary>
		public virtual void StartElement(string prefix, string name, string namespaceUri, bool isEmpty) {
			int colon;
			string path, attributePath;
			SqlBuilder repeatPath;
			int level;
			bool skip = R != null;
			if (! skip) {
				// Text already in valueBuffer belongs to the parent (mixed content). It is moved
				// to savedText, and any earlier savedText is pushed so EndElement can restore both
				// in order.
				skip = valueBuffer.I() <= 0;
				if (! skip) {
					if (savedText != null) {
						outerSavedTexts.Push(savedText);
					}
					savedText = valueBuffer.ToString();
					valueBuffer.W(0);
				}
				// With ignoreEmptyElements false (the default here), emptyValue follows isEmpty,
				// so mapped writes for empty elements pass null. When it is true, emptyValue stays
				// false.
				skip = ! ignoreEmptyElements;
				if (! skip) {
					emptyValue = false;
				} else {
					emptyValue = isEmpty;
				}
				try {
					// A colon past index 0 means a prefixed name. Only the part from
					// StringSlicer.j after the colon is pushed on elementStack and appended to the
					// path.
					colon = name.IndexOf(':');
					skip = colon > 0;
					if (! skip) {
						currentName = name;
					} else {
						currentName = StringSlicer.j(name, colon + 1);
					}
					elementStack.r(currentName);
					path = null;
					// With no pending parent text, the parent path (pathTracker before the append)
					// is marked as having children. Under a matching wildcard attribute record,
					// the parent path minus its last character plus lastRepeatName is also marked.
					skip = ! (savedText == null);
					if (! skip) {
						currentRepeatPath = pathTracker.ToString();
						skip = repeatedPaths.ContainsKey(currentRepeatPath);
						if (! skip) {
							repeatedPaths.U(currentRepeatPath, "");
						}
						skip = ! hasAttributePaths || ! PathBuilder.PatternEquals(xmlWriter.bR(), currentRepeatPath) || ! PathBuilder.IsWildcardPath(currentRepeatPath, false);
						if (! skip) {
							path = StringSlicer.g(currentRepeatPath, 0, currentRepeatPath.Length - 1) + lastRepeatName;
							repeatedPaths.U(path, "");
						}
					} else {
						// A self-closing element inside mixed content removes the parent's
						// children mark, so the parent's text can still be written.
						skip = ! isEmpty || ! repeatedPaths.ContainsKey(pathTracker.ToString());
						if (! skip) {
							repeatedPaths.Remove(pathTracker.ToString());
						}
					}
					// With "/" configured, the root element (empty path) starts a record at "/"
					// unless xmlWriter.bX() is already true.
					skip = ! hasIndexedPath || xmlWriter.bX() || pathTracker.GetLength() != 0;
					if (! skip) {
						xmlWriter.s("/");
					}
					pathTracker.AppendSegment(currentName);
					path = pathTracker.ToString();
					// Remembers this element for attribute-filtered columns. The matching
					// repeatTable.d call in EndElement releases it.
					skip = ! hasAttributeRepeats || ! attributeMap.ContainsKey(path);
					if (! skip) {
						repeatTable.p(path, parser);
					}
					skip = ! hasAttributePaths;
					if (! skip) {
						// Attribute-path records start only when the matched pattern differs from
						// xmlWriter.bR(), so repeated siblings under the same pattern do not
						// restart the record. pathTracker is then switched to the pattern itself.
						attributePath = FindAttributePath(path);
						skip = StringUtil.vO(attributePath);
						if (! skip) {
							skip = PathBuilder.PatternEquals(xmlWriter.bR(), attributePath);
							if (! skip) {
								FlushResults();
								xmlWriter.s(attributePath);
								// Optional diagnostic columns: the concrete element chain from
								// elementStack, and the pattern with "%" passed through
								// StringUtil.ty with "*".
								skip = ! includeRepeatPathInfo;
								if (! skip) {
									repeatPath = new SqlBuilder();
									level = 0;
									while (level < elementStack.o()) {
										repeatPath.NM("/").NM(elementStack.x(level));
										level++;
									}
									xmlWriter.q(attributePath + "[_repeatpath]", "_repeatpath", repeatPath.ToString());
									xmlWriter.q(attributePath + "[_wildcardrepeatpath]", "_wildcardrepeatpath", StringUtil.ty(attributePath, "%", "*"));
								}
								pathTracker.SetPath(attributePath);
								lastRepeatName = currentName;
							}
						}
					}
					// An exact match in pendingPaths flushes earlier results and starts a new
					// record at this path. The _repeatpath column is added only when that info is
					// enabled and the path differs from bR().
					skip = ! pendingPaths.Contains(path);
					if (! skip) {
						FlushResults();
						skip = ! includeRepeatPathInfo || PathBuilder.PatternEquals(xmlWriter.bR(), path);
						if (! skip) {
							xmlWriter.s(path);
							xmlWriter.q(path + "[_repeatpath]", "_repeatpath", path);
						} else {
							xmlWriter.s(path);
						}
					}
					// Attribute emission comes after any record switch, so attributes land in the
					// new record.
					skip = ! emitRepeats;
					if (! skip) {
						EmitRepeatedPaths();
					}
					skip = envelopeWriter == null;
					if (! skip) {
						envelopeWriter.BeginMessage(currentPath);
					}
				}
				catch (System.Exception ex) {
					R = ex;
				}
			}
		}
		/// <summary>
		/// Handles the close of an element. It writes the collected text unless the element only
		/// had children, closes a record that started here, restores the parent's saved text, and
		/// pops elementStack, repeatTable and pathTracker in the same order as StartElement pushed
		/// them.
		/// </summary>
		public virtual void EndElement(string prefix, string name, string namespaceUri, bool isEmpty) {
			string path;
			bool valueWritten;
			string replacedPath;
			bool skip = R != null;
			if (! skip) {
				skip = envelopeWriter == null;
				if (! skip) {
					envelopeWriter.EndMessage(currentPath, valueBuffer.ToString());
				}
				skip = name.IndexOf(':') > 0;
				if (! skip) {
					currentName = name;
				} else {
					currentName = StringSlicer.j (name, name.IndexOf (':') + 1);
				}
				path = pathTracker.ToString();
				valueWritten = false;
				// The element that opened the current record: its value is written (when it has no
				// children) and the record is closed with ba().
				skip = ! xmlWriter.bX() || ! PathBuilder.PatternEquals(path, xmlWriter.bR());
				if (! skip) {
					try {
						skip = repeatedPaths.ContainsKey(path);
						if (! skip) {
							WriteNodeValue(currentName);
							WriteAttributeRepeats(path);
						}
						xmlWriter.ba();
						valueWritten = true;
					}
					catch (System.Exception ex) {
						R = ex;
					}
				}
				// Depth 1 means the root element. It either writes the root value (with "/"
				// configured and a record open) or marks outerValueWritten and flushes. It then
				// unwinds and returns without restoring saved text.
				skip = ! (pathTracker.GetDepth() == 1);
				if (! skip) {
					bool failed = false;
					try {
						skip = ! hasIndexedPath || ! xmlWriter.bX();
						if (! skip) {
							WriteNodeValue(currentName);
							WriteAttributeRepeats(path);
						} else {
							outerValueWritten = true;
							FlushResults();
						}
						emptyValue = false;
						valueBuffer.W(0);
						elementStack.q();
						skip = ! hasAttributeRepeats || ! attributeMap.ContainsKey(path);
						if (! skip) {
							repeatTable.d(path);
						}
						pathTracker.RevertToMark();
					}
					catch (System.Exception ex) {
						R = ex;
						failed = true;
					}
					// Only after a failure does control fall through to the shared tail below.
					if (! failed) {
						return;
					}
				} else {
					// For wildcard attribute paths, the children mark is looked up under the path
					// with its last segment replaced by currentName. A marked element is popped
					// without writing a value.
					skip = ! hasAttributePaths || ! PathBuilder.IsWildcardPath(path, false);
					if (! skip) {
						replacedPath = PathBuilder.ReplaceLastSegment(path, currentName, false);
						skip = ! repeatedPaths.ContainsKey(replacedPath);
						if (! skip) {
							elementStack.q();
							skip = ! hasAttributeRepeats || ! attributeMap.ContainsKey(path);
							if (! skip) {
								repeatTable.d(path);
							}
							pathTracker.RevertToMark();
							return;
						}
					} else {
						// A marked element with its own text drops the mark and falls through to
						// be written. One without text is popped silently.
						skip = ! repeatedPaths.ContainsKey(path);
						if (! skip) {
							skip = valueBuffer.I() == 0;
							if (! skip) {
								repeatedPaths.Remove(path);
							} else {
								elementStack.q();
								skip = ! hasAttributeRepeats || ! attributeMap.ContainsKey(path);
								if (! skip) {
									repeatTable.d(path);
								}
								pathTracker.RevertToMark();
								return;
							}
						}
					}
				}
				// Skipped when the value was already written while closing the record above.
				try {
					skip = valueWritten;
					if (! skip) {
						WriteNodeValue(currentName);
						WriteAttributeRepeats(path);
					}
				}
				catch (System.Exception ex) {
					R = ex;
				}
				emptyValue = false;
				valueBuffer.W(0);
				// Puts back the parent's text saved when this element started, and steps
				// outerSavedTexts back one level.
				skip = savedText == null;
				if (! skip) {
					valueBuffer.NM(savedText);
					savedText = outerSavedTexts.Count > 0 ? outerSavedTexts.Pop() : null;
				}
				elementStack.q();
				skip = ! hasAttributeRepeats || ! attributeMap.ContainsKey(path);
				if (! skip) {
					repeatTable.d(path);
				}
				pathTracker.RevertToMark();
			}
		}
		/// <summary>
		/// Attribute values share valueBuffer with element text. Unlike AppendText, a failure here
		/// is not captured into R.
		/// </summary>
		public void AppendAttributeValue(string name, string value) {
			bool failed = R != null;
			if (! failed) {
				valueBuffer.NM(value);
			}
		}
		/// <summary>
		/// The remaining parser events are ignored.
		/// </summary>
		public void OnComment(string text) {
		}
		public void OnEntityReference(int code, string name) {
		}
		public void OnDocumentType(string name, string[] parts) {
		}
		public void OnWhitespace(string text) {
		}
		public void OnEntity(string name) {
		}
		public void OnEndEntity(string name) {
		}
		public void OnProcessingInstruction(string target, string data) {
		}
		public void OnNamespace(string uri) {
		}
		/// <summary>
		/// For each index below parser.A(), builds the attribute path under the current element,
		/// reverts the tracker right away, and writes parser.U(index) as the value for name
		/// parser.I(index). Filtered columns are emitted first.
		/// </summary>
		protected internal virtual void EmitRepeatedPaths() {
			int index = 0;
			while (index < parser.A()) {
				pathTracker.AppendAtPrefix(parser.I(index));
				string path = pathTracker.ToString();
				pathTracker.RevertToMark();
				EmitAttributes(path, index);
				WriteAttribute(path, parser.I(index), parser.U(index));
				index++;
			}
		}
		protected internal virtual void EmitAttributes(string path, int attributeIndex) {
			int index;
			string filter, filteredPath;
			bool skip = ! hasAttributeRepeats || ! attributeMap.ContainsKey(path);
			if (! skip) {
				index = 0;
				while (index < parser.A()) {
					skip = attributeIndex == index;
					if (! skip) {
						filter = "[@" + parser.I(index) + "=" + parser.U(index) + "]";
						filteredPath = path + filter;
						skip = ! pathMap.ContainsKey(filteredPath);
						if (! skip) {
							WriteNamedValue(filteredPath, parser.I(attributeIndex), parser.U(attributeIndex), true);
						}
					}
					index++;
				}
			}
		}
		/// <summary>
		/// Plain node write. The flatten subclass routes it through its own WriteValue.
		/// </summary>
		protected internal virtual void WriteNodeValue(string name) {
			WriteValue(name, false);
		}
		/// <summary>
		/// Writes the element text at the current path. valueHandled true means a caller already
		/// wrote the unmapped value, so only pageValue capture and the mapped write remain.
		/// </summary>
		protected internal virtual void WriteValue(string name, bool valueHandled) {
			string path = pathTracker.ToString();
			// Captures the first value found at a root-name path, and does so only until LoadPage
			// has run.
			bool skip = pageLoaded || rootNames.iD() <= 0 || ! PathBuilder.MatchesAny(rootNames, path);
			if (! skip) {
				pageValue = valueBuffer.ToString();
			}
			// Mapped columns are written even when writeValues is off or no record is open.
			skip = ! hasPathMap || ! pathMap.ContainsKey(path);
			if (! skip) {
				xmlWriter.q(path, (string) pathMap.Y(path), emptyValue ? null : valueBuffer.ToString());
			} else {
				skip = ! writeValues || valueHandled || ! xmlWriter.bX();
				if (! skip) {
					// For wildcard attribute paths, the last segment is replaced by the real
					// element name so unmapped columns keep concrete names.
					skip = ! hasAttributePaths || ! attributePaths.Contains(path) || ! PathBuilder.IsWildcardPath(path, false);
					if (! skip) {
						path = PathBuilder.ReplaceLastSegment(path, name, false);
					}
					xmlWriter.x(path, valueBuffer.ToString());
				}
			}
		}
		protected internal virtual void WriteAttribute(string path, string name, string value) {
			WriteNamedValue(path, name, value, false);
		}
		/// <summary>
		/// Mapped paths always write. Otherwise the value is written only when writeValues is set,
		/// mappedOnly is false and xmlWriter.bX() is true.
		/// </summary>
		protected internal virtual void WriteNamedValue(string path, string name, string value, bool mappedOnly) {
			string columnName = null;
			bool skip = ! hasPathMap || ! pathMap.ContainsKey(path);
			if (! skip) {
				xmlWriter.q(path, (string) pathMap.Y(path), value);
			} else {
				skip = ! writeValues || mappedOnly || ! xmlWriter.bX();
				if (! skip) {
					// Paths containing aoc pass through StringUtil.ty with aoc and an empty
					// string. The attribute name becomes the column name only when the path starts
					// with bR() followed by "@".
					skip = ! hasAttributePaths || ! path.Contains(XmlStreamBase.aoc);
					if (! skip) {
						skip = ! path.StartsWith(xmlWriter.bR() + "@");
						if (! skip) {
							columnName = name;
						}
						path = StringUtil.ty(path, XmlStreamBase.aoc, "");
					}
					xmlWriter.q(path, columnName, value);
				}
			}
		}
		protected internal virtual void FlushResults() {
			bool written = false;
			AttributeCollection2 record;
			bool hasSink;
			while (xmlWriter.bQ()) {
				// Runs before the first record so the page provider gets its command text before
				// any output.
				LoadPage();
				record = context.OV();
				record.Ne(true);
				record.NR(xmlWriter.bh());
				record.ND(xmlWriter.bV());
				written = true;
				hasSink = ! (resultSink == null);
				if (! hasSink) {
					context.Oh();
				} else {
					resultSink.bO(context);
				}
			}
			bool skip = written || ! outerValueWritten || ! outerValueMode;
			if (! skip) {
				record = context.OV();
				xmlWriter.q("/@isoutervalue", "@isoutervalue", "true");
				xmlWriter.by();
				record.Ne(true);
				record.ND(xmlWriter.bV());
				record.NR(xmlWriter.bh());
				hasSink = ! (resultSink == null);
				if (! hasSink) {
					context.Oh();
				} else {
					resultSink.bO(context);
				}
			}
		}
		/// <summary>
		/// Runs at most once per stream. The "PAGEPROVIDER" context entry must be an
		/// IIdentifierSink, or the cast throws.
		/// </summary>
		protected internal void LoadPage() {
			IIdentifierSink pageProvider;
			bool skip = pageLoaded || StringUtil.vO(pageValue);
			if (! skip) {
				pageProvider = (IIdentifierSink) context.Lk("PAGEPROVIDER");
				pageProvider.SetCommandText(StringUtil.ro(pageUrlFormat, pageValue));
				pageLoaded = true;
			}
		}
		/// <summary>
		/// Returns the first attributePaths pattern that StringUtil.rw accepts for path, or null.
		/// Patterns ending in aoc must also have the same slash count as the path, so they match
		/// only at one depth.
		/// </summary>
		private string FindAttributePath(string path) {
			int index;
			string pattern;
			bool skip = ! resolvedPaths.ContainsKey(path);
			if (! skip) {
				return (string) resolvedPaths.Y(path);
			}
			index = 0;
			while (index < attributePaths.iD()) {
				pattern = (string) attributePaths.q(index);
				skip = ! StringUtil.rw(pattern, path);
				if (! skip) {
					skip = pattern.EndsWith(XmlStreamBase.aoc) && ! SameSlashCount (path, pattern);
					if (! skip) {
						resolvedPaths.U(path, pattern);
						return pattern;
					}
				}
				index++;
			}
			return null;
		}
		/// <summary>
		/// Both counts start at -1, which does not change the comparison. Example: "/a/b" and
		/// "/a/%" each have two slashes, so this returns true.
		/// </summary>
		private bool SameSlashCount(string first, string second) {
			int firstCount = -1;
			int secondCount = -1;
			int index = 0;
			while (index < first.Length) {
				if (first[index] == '/') {
					firstCount++;
				}
				index++;
			}
			index = 0;
			while (index < second.Length) {
				if (second[index] == '/') {
					secondCount++;
				}
				index++;
			}
			return firstCount == secondCount;
		}
		/// <summary>
		/// Writes the element text into every attribute-filtered column that repeatTable recorded
		/// for this path. It returns without writing when any of the flags or the table entry is
		/// missing.
		/// </summary>
		private void WriteAttributeRepeats(string path) {
			string[] repeats;
			string key;
			bool active = hasPathMap && hasAttributeRepeats && attributeMap.ContainsKey(path);
			if (! active) {
				return;
			}
			repeats = repeatTable.W (path);
			if (repeats == null) {
				return;
			}
			int index = 0;
			while (index < repeats.Length) {
				key = repeats[index];
				bool skip = ! pathMap.ContainsKey(key);
				if (! skip) {
					xmlWriter.q(key, (string) pathMap.Y(key), emptyValue ? null : valueBuffer.ToString());
				}
				index++;
			}
		}
		public void WriteBuffer(char[] buffer) {
			WriteChars (buffer, 0, buffer.Length);
		}
		public void WriteBufferRange(char[] buffer, int offset, int count) {
			WriteChars (buffer, offset, count);
		}
		/// <summary>
		/// CloseStream and CommitStream are aliases for EndDocument and FlushOutput.
		/// </summary>
		public void CloseStream() {
			EndDocument();
		}
		public void CommitStream() {
			FlushOutput();
		}
		/// <summary>
		/// Copied from JsonBuffer when the type is initialized.
		/// </summary>
		public static int OptionsMask = JsonBuffer.aki;
		public static int FlagsMask = JsonBuffer.akj;
	}
	/// <summary>
	/// Adds a second tracker, flattenPath, that mirrors pathTracker but inserts "[n]/" repeat
	/// indexes. Values and attributes are then matched against pathMap keys that carry indexes,
	/// such as "[0]" or a trailing "[n]".
	/// </summary>
	internal class XmlStreamFlatten : XmlStream {
		protected internal PathBuilder flattenTracker;
		protected internal SqlBuilder flattenPath;
		protected internal bool hasIndexedRepeat = false;
		protected internal bool hasZeroIndex = false;
		protected internal bool hasBracketedRepeat = false;
		/// <summary>
		/// Maps a key with "[0]" taken out (plus any attribute suffix) to the key with only a
		/// trailing "[0]" removed.
		/// </summary>
		protected internal ConnectionProperties<string, string> indexedPathMap = new ConnectionProperties<string, string>();
		protected internal string currentFlatPath = "";
		private bool elementStarted = false;
		public XmlStreamFlatten(RequestContext context) : base(context) {
			flattenTracker = new PathBuilder(hasher);
			flattenPath = flattenTracker.GetBuffer();
		}
		public override void BeginPaths(CookieJar map) {
			ApplyPathMap(map, false);
			ConnectionStringEnumerator keys;
			string key, attribute;
			int at;
			string unindexed;
			bool skip = ! hasPathMap;
			if (! skip) {
				keys = pathMap.W();
				while (keys.ie()) {
					key = (string) keys.ib();
					attribute = "";
					at = key.IndexOf('@');
					skip = at <= 0;
					if (! skip) {
						attribute = StringSlicer.j(key, at);
						key = StringSlicer.g(key, 0, at);
					}
					skip = hasBracketedRepeat || ! key.EndsWith("]");
					if (! skip) {
						hasBracketedRepeat = true;
					}
					skip = key.IndexOf('[') <= 0;
					if (! skip) {
						hasIndexedRepeat = true;
						skip = key.IndexOf("[0]") >= key.Length - 3;
						if (! skip) {
							hasZeroIndex = true;
							unindexed = StringUtil.ty(key, "[0]", "");
							skip = ! key.EndsWith("[0]");
							if (! skip) {
								key = StringSlicer.g (key, 0, key.Length - 3);
							}
							// The attribute suffix is added back on both sides, so attribute
							// lookups can use the same map.
							indexedPathMap.I(unindexed + attribute, key + attribute);
						}
					}
				}
			}
		}
		/// <summary>
		/// parentPath is taken before base.StartElement extends pathTracker. elementStarted stays
		/// false during the base call, so the override of EmitRepeatedPaths skips attributes until
		/// flattenTracker holds the new element.
		/// </summary>
		public override void StartElement(string prefix, string name, string namespaceUri, bool isEmpty) {
			bool skip = R != null;
			if (! skip) {
				elementStarted = false;
				currentFlatPath = pathTracker.ToString();
				base.StartElement(prefix, name, namespaceUri, isEmpty);
				skip = ! xmlWriter.bX();
				if (! skip) {
					try {
						// When flattenTracker is not longer than bR(), the record was just opened,
						// and the flat path is reset to a copy of pathTracker.
						skip = flattenTracker.GetLength() <= xmlWriter.bR().Length;
						if (! skip) {
							// A child of a repeated parent gets "[n]/name", where n is
							// elementStack.d at the entry two below the top. Example: n = 3 and
							// name "b" appends "[3]/b". Otherwise the plain segment is added.
							skip = elementStack.d(elementStack.o() - 2) <= 0 || currentFlatPath.Length <= xmlWriter.bR().Length || (savedText == null && ! repeatedPaths.ContainsKey(currentFlatPath));
							if (! skip) {
								object[] parts = new object[4];
								parts[0] = "[";
								parts[1] = elementStack.d(elementStack.o() - 2);
								parts[2] = "]/";
								parts[3] = currentName;
								flattenTracker.AppendRaw(string.Concat(parts));
							} else {
								flattenTracker.AppendSegment(currentName);
							}
						} else {
							flattenTracker.ClearAll();
							flattenTracker.AppendRaw(pathTracker.ToString());
						}
						// Attributes are emitted here, once per element, now that both trackers
						// are extended.
						elementStarted = true;
						EmitRepeatedPaths();
					}
					catch (System.Exception ex) {
						R = ex;
					}
				}
			}
		}
		/// <summary>
		/// Each flattenTracker segment added in StartElement is removed here after the base
		/// unwinding.
		/// </summary>
		public override void EndElement(string prefix, string name, string namespaceUri, bool isEmpty) {
			bool skip = R != null;
			if (! skip) {
				try {
					base.EndElement (prefix, name, namespaceUri, isEmpty);
					flattenTracker.RevertToMark();
				}
				catch (System.Exception ex) {
					R = ex;
				}
			}
		}
		/// <summary>
		/// Without an open record (bX false), this uses the base path logic. With a record open,
		/// attribute paths come from flattenTracker, and under a repeated parent an index from
		/// elementStack.T() is appended first.
		/// </summary>
		protected internal override void EmitRepeatedPaths() {
			int count, index;
			string path;
			bool skip = xmlWriter.bX();
			if (! skip) {
				base.EmitRepeatedPaths();
			} else {
				skip = ! elementStarted;
				if (! skip) {
					count = parser.A();
					index = 0;
					while (index < count) {
						// The two RevertToMark calls undo AppendIndex and AppendAtPrefix, leaving
						// flattenTracker as it was.
						skip = elementStack.T() <= 0 || pathTracker.GetLength() <= xmlWriter.bR().Length || ! repeatedPaths.ContainsKey(pathTracker.ToString());
						if (! skip) {
							flattenTracker.AppendIndex(elementStack.T());
							flattenTracker.AppendAtPrefix(parser.I(index));
							path = flattenTracker.ToString();
							flattenTracker.RevertToMark();
							flattenTracker.RevertToMark();
						} else {
							flattenTracker.AppendAtPrefix(parser.I(index));
							path = flattenTracker.ToString();
							flattenTracker.RevertToMark();
						}
						EmitAttributes(path, index);
						WriteAttribute(path, parser.I(index), parser.U(index));
						index++;
					}
				}
			}
		}
		protected internal override void WriteNodeValue(string name) {
			WriteValue(name, false);
		}
		/// <summary>
		/// Writes element text using the flat path. Mapped keys are tried in order: the zero-index
		/// remap, the path with a "[n]" suffix, then the indexed path itself. The base WriteValue
		/// handles pageValue capture and the plain-path mapped write, with valueHandled true
		/// whenever an unmapped write already happened here.
		/// </summary>
		protected internal override void WriteValue(string name, bool valueHandled) {
			string path = flattenTracker.ToString();
			string indexedPath;
			bool skip = ! hasZeroIndex;
			if (! skip) {
				skip = ! indexedPathMap.ContainsKey(path);
				if (! skip) {
					path = indexedPathMap.j(path);
				}
			}
			// Example: path "/r/item" with elementStack.T() = 2 checks the key "/r/item[2]".
			skip = ! hasBracketedRepeat;
			if (! skip) {
				object[] parts = new object[4];
				parts[0] = path;
				parts[1] = "[";
				parts[2] = elementStack.T();
				parts[3] = "]";
				indexedPath = string.Concat(parts);
				skip = ! pathMap.ContainsKey(indexedPath);
				if (! skip) {
					xmlWriter.q(indexedPath, (string) pathMap.Y(indexedPath), emptyValue ? null : valueBuffer.ToString());
				}
			}
			// valueHandled true skips everything below, including the call to the base method.
			skip = valueHandled;
			if (! skip) {
				skip = ! hasIndexedRepeat;
				if (! skip) {
					skip = ! pathMap.ContainsKey(path);
					if (! skip) {
						xmlWriter.q(path, (string) pathMap.Y(path), emptyValue ? null : valueBuffer.ToString());
						skip = path.IndexOf('[') <= 0;
						if (! skip) {
							base.WriteValue(name, true);
						}
						return;
					}
				}
				// A wildcard attribute path defers fully to the base. An unmapped flat path is
				// written here and then the base runs with valueHandled true. A mapped one goes to
				// the base unchanged.
				skip = ! writeValues || ! xmlWriter.bX();
				if (! skip) {
					skip = ! hasAttributePaths || ! pathTracker.ContainsWildcard();
					if (! skip) {
						base.WriteValue(name, false);
						return;
					}
					skip = hasPathMap && pathMap.ContainsKey(path);
					if (! skip) {
						xmlWriter.x(path, emptyValue ? null : valueBuffer.ToString());
					} else {
						base.WriteValue(name, false);
						return;
					}
				}
				base.WriteValue(name, true);
			}
		}
		protected internal override void WriteAttribute(string path, string name, string value) {
			string indexedPath, attributePath;
			bool skip = ! hasZeroIndex;
			if (! skip) {
				skip = ! indexedPathMap.ContainsKey(path);
				if (! skip) {
					path = indexedPathMap.j(path);
				}
			}
			skip = ! hasBracketedRepeat;
			if (! skip) {
				object[] parts = new object[5];
				parts[0] = StringSlicer.g(path, 0, path.LastIndexOf('@'));
				parts[1] = "[";
				parts[2] = elementStack.T();
				parts[3] = "]@";
				parts[4] = name;
				indexedPath = string.Concat(parts);
				skip = ! pathMap.ContainsKey(indexedPath);
				if (! skip) {
					xmlWriter.q(indexedPath, (string) pathMap.Y(indexedPath), value);
				}
			}
			skip = ! hasIndexedRepeat;
			if (! skip) {
				skip = ! pathMap.ContainsKey(path);
				if (! skip) {
					xmlWriter.q(path, (string) pathMap.Y(path), value);
					skip = path.IndexOf("[") <= 0;
					if (! skip) {
						pathTracker.AppendAtPrefix(name);
						attributePath = pathTracker.ToString();
						pathTracker.RevertToMark();
						WriteNamedValue (attributePath, name, value, true);
					}
					return;
				}
			}
			// With no open record, only a mapped plain attribute path can still receive the value.
			skip = ! writeValues || ! xmlWriter.bX();
			if (! skip) {
				xmlWriter.x(path, value);
			} else {
				skip = ! hasPathMap;
				if (! skip) {
					pathTracker.AppendAtPrefix(name);
					attributePath = pathTracker.ToString();
					pathTracker.RevertToMark();
					WriteNamedValue (attributePath, name, value, true);
				}
			}
		}
	}
}
