using System;

namespace QueryEngine {
	// Class for Streaming Flattened Data for Non-Aggregated XMl Streams
	class XmlStreamFlatten2 : XmlStreamFlatten {
		protected internal int MaxDepth;
		private int maxLevels;
		protected internal bool IsAggregate;
		protected internal int MinCount;
		protected internal bool UseKeys;
		private bool lineBreaks;
		protected internal ElementNode Current;
		private SynchronizedTable < string, string > flattenedKeys;
		private bool nullOnSkip;
		private SynchronizedTable < string, string > flattenedTable;
		protected internal int ItemCount;

		/// <summary>
		/// Signal that XML Streaming is complete.
		/// </summary>
		public override void CompleteOutput() {
			// With a wildcard root the cursor moves up to the parent so FlushNodes writes the
			// whole collected tree.
			if(hasWildcardPath && writer.HasParent() && Current.v() != null) {
				// If data is pending, when do some cleaning up
				Current = Current.v();
			}
			this.FlushNodes(true);
			// The root node is reset after the forced flush and before the base completes output.
			Current.n();
			base.CompleteOutput();
		}

		public override SynchronizedTable < string, string > GetFlattenedValues() {
			SynchronizedTable < string, string > values = writer.GetHeaderNames();
			return values;
		}

		/// <summary>
		/// Temporary key-values.  Intermediate values for current readability.
		/// </summary>
		public override SynchronizedTable < string, string > GetFlattenedKeys() {
			SynchronizedTable < string, string > values = flattenedKeys;
			return values;
		}

		public override SynchronizedTable < string, string > GetFlattenedTable() {
			SynchronizedTable < string, string > values = flattenedTable;
			return values;
		}

		/// <summary>
		/// New element mapping - map Element names you are looking for.
		/// </summary>
		/// <param name="elementMap">Element Names - both GUI/XSD and XML</param>
		public override void SetRootTable(HeaderCollection elementMap) {
			// ElementMap is not used in this class
			throw new SinkException("XmlStreamFlatten", "ElementMap is not available here.  Please use XmlStream, XmlStreamIndexed or XmlStreamAggregates");
		}

		public override void OpenElement(string xmlElemPath, string elemName, string elemValue, bool actualValue) {
			if(Error != null) {
				// Throw exception that is captured later
				return;
			}

			// Wildcard streams get a synthetic "/" root at document start so records have a parent
			// node.
			if(hasWildcardPath && !writer.HasParent() && pathBuilder.GetLength() == 0) {
				Current = Current.g("/", "");
			}

			// Add to Parsed Map
			string theElem = null, theRealElem = null;
			// The parent's real name is captured before base.OpenElement extends pathBuilder. The
			// key is then mapped to the real name, for example "p/local" to "p/ns:elem".
			if(UseKeys) {
				theElem = pathBuilder.ToString();
				theRealElem = flattenedTable.ContainsKey(theElem) ? flattenedTable.GetItem(theElem) : theElem;
			}
			base.OpenElement(xmlElemPath, elemName, elemValue, actualValue);
			if(UseKeys) {
				flattenedTable.Swap(theElem + "/" + localName, theRealElem + "/" + elemName);
			}

			if(!writer.HasParent()) {
				return;
			}
			try {
				// The record-level element opens a new child node and becomes Current. Deeper
				// elements are added as items only when they carry no value or the pending value
				// passes StringUtil.yv.
				if(pathBuilder.GetLength() == writer.GetCurrentPath().Length) {
					// Root Element, of Record Element(s)
					Current = Current.g(pathBuilder.ToString(), localName);
				} else if(!actualValue || StringUtil.yv(pendingValue)) {
					// Element other that Table Nodes.  Table nodes can have children
					Current.R(pathBuilder.ToString(), localName);
				}

				if(autoClose) {
					int count = attributes.g();
					for(int i = 0; i < count; ++i) {
						Current.M(attributes.i(i), attributes.a(i));
					}
				}
			} catch(Exception e) {
				Error = e;
			}
		}

		public override void CloseElement(string xmlEndElemPath, string elemName, string elemValue, bool actualValue) {
			if(Error != null) {
				// Throw exception that is captured later
				return;
			}
			try {
				if(writer.HasParent()) {
					// At the record level, leftover text is stored as an item with the namespace
					// prefix removed, for example "ns:row" gives "row".
					if(valueBuffer.k() > 0 && pathBuilder.GetLength() == writer.GetCurrentPath().Length) {
						// Table Node - Signifies Row Boundary 
						Current.R(pathBuilder.ToString(), elemName.IndexOf(':') > 0 ? StringUtil2.S(elemName, elemName.IndexOf(':') + 1) : elemName);
					}
					if(!actualValue || StringUtil.yv(pendingValue)) {
						// Skipped values are stored as null only when nullOnSkip is set; otherwise
						// the buffered text is kept.
						Current.n(pathBuilder.ToString(), nullOnSkip && skipValue ? null : valueBuffer.ToString());
					}
					// Leaving the record element moves Current back up to its parent.
					if(pathBuilder.GetLength() == writer.GetCurrentPath().Length) {
						Current = Current.v();
					}
				}
				base.CloseElement(xmlEndElemPath, elemName, elemValue, actualValue);
			} catch(Exception e) {
				Error = e;
			}
		}

		protected internal override void FlushPending() {
			this.FlushNodes(false);
		}

		protected internal virtual void FlushNodes(bool force) {

			// Stream out Collected/Parked Data
			if(force || (Current.v() == null && Current.f() && Current.O().k() >= MinCount)) {
				this.ItemCount = 0;
				if(Current.f()) {
					ValueList < ElementNode > children = Current.O();
					for(int i = 0; i < children.k(); ++i) {
						WriteNode(children.h(i));
					}
				}

				// Children are cleared after writing so the next flush does not emit them again.
				Current.d();
			}
		}

		protected internal virtual void WriteNode(ElementNode node) {
			writer.EnterPath(node.p());
			// Handle Children
			SynchronizedTable < string, int > nodeTypes = node.u();
			SynchronizedTable < string, int > siblingIndexes = new SynchronizedTable < string, int > ();
			SynchronizedTable < string, TextBuilder > concatenated = new SynchronizedTable < string, TextBuilder > ();
			this.WriteAttributes(node.p(), node.k());
			for(int i = 0; i < node.q(); ++i) {
				// Every item shares siblingIndexes and concatenated, so sibling numbering and
				// joined text run across the whole node.
				this.WriteItem(node.p(i), nodeTypes, siblingIndexes, concatenated, 0);
			}

			// Process concatenated objects
			if(concatenated.GetCount() > 0) {
				AttributeEnumerator keys = concatenated.GetKeyList();
				while(keys.UK()) {
					string key = (string)keys.UH();
					// Concatenated values are written after all items, one column per path.
					WriteRaw(key, concatenated.GetItem(key).ToString());
				}
			}

			// Process Child nodes
			if(node.f()) {
				ValueList < ElementNode > children = node.O();
				for(int i = 0; i < children.k(); ++i) {
					WriteNode(children.h(i));
				}
			}

			// ItemCount counts written nodes that produced rows and is reset by FlushNodes.
			if(writer.HasRows()) {
				this.ItemCount++;
			}
			writer.EndPath();
			// Each node is passed on through the base flush once its path has ended.
			base.FlushPending();
		}

		private void WriteItem(ItemNode item, SynchronizedTable < string, int > nodeTypes, SynchronizedTable < string, int > siblingIndexes, SynchronizedTable < string, TextBuilder > concatenated, int level) {
			WriteRecursive(item.v(), item, nodeTypes, siblingIndexes, concatenated, level);
		}

		protected internal virtual void WriteRecursive(string path, ItemNode item, SynchronizedTable < string, int > nodeTypes, SynchronizedTable < string, int > siblingIndexes, SynchronizedTable < string, TextBuilder > concatenated, int level) {
			// An item with no type entry gets -1 and writes nothing.
			int nodeType = nodeTypes.ContainsKey(item.v()) ? nodeTypes.GetItem(item.v()) : -1;
			// Allow Childrne of Root elements to be written.  Columns and/or sub-nodes
			if(nodeType == ElementNode.c) {
				// Text - Data Elements - Concateanted
				if(writer.HasParent() && writer.GetCurrentPath().Length == path.Length) {
					// Mapping the Parent Node/Element - table name - map to key
					WriteEntry(path, item.t(), item.g());
				} else {
					// Column
					WriteRaw(path, item.g());
				}
				this.WriteAttributes(path, item);
			} else if(nodeType == ElementNode.y) {
				// Complex Element, Occurs more than once, use Index
				if(IsAggregate) {
					this.WriteAttributes(path, item);
					if(item.R()) {
						// Children - as new XML node -> children follow 
						ValueList < ItemNode > children = item.u();
						foreach(ItemNode child in children) {
							WriteRecursive(path + "/" + child.t(), child, nodeTypes, siblingIndexes, concatenated, level);
						}
					}
				} else {
					flattenedKeys.Swap(path, "");
					WriteRaw(path, item.g());
				}
			} else if(nodeType == ElementNode.eco) {
				// Complex Element, Occurs more than once: Handle as Concatenated Values
				flattenedKeys.Swap(path, "");

				// Create data
				if(!concatenated.ContainsKey(path)) {
					concatenated.Swap(path, new TextBuilder());
				}
				TextBuilder buffer = concatenated.GetItem(path);
				if(lineBreaks && buffer.k() > 0) {
					buffer.NV("\r\n");
				}
				buffer.NV(item.g());

				// Level of Hierarchy Control
				if(HasDepthLimit() && level < maxLevels) {
					// Level of Siblings Control
					int index = 0;
					if(siblingIndexes.ContainsKey(path)) {
						index = siblingIndexes.GetItem(path) + 1;
						siblingIndexes.Swap(path, index);
					} else {
						siblingIndexes.Swap(path, index);
					}

					// A negative MaxDepth means no sibling limit; otherwise siblings 0 to
					// MaxDepth-1 become "path[index]" columns.
					if(MaxDepth < 0 || index < MaxDepth) {
						// Processing is within the Column Limit
						path = path + "[" + index + "]";
						if(!item.R()) {
							// No Children - do not repeat siblings - just output the first sibling, vs. repeating the entire list of siblings within this element
							WriteRaw(path, item.a().GetAt(0));
							this.WriteAttributes(path, item);
						} else {
							if(IsAggregate) {
								this.WriteAttributes(path, item);
								ValueList < ItemNode > children = item.u();
								foreach(ItemNode child in children) {
									WriteRecursive(path + "/" + child.t(), child, nodeTypes, siblingIndexes, concatenated, level + 1);
								}
							} else {
								flattenedKeys.Swap(path, "");
								WriteRaw(path, item.g());
							}
						}
					}
				}
			}
		}

		protected internal override void WriteAttributeValues() {
		}
		protected internal override void RegisterPath(string elemName) {
			// Overrides parent class method
		}

		protected internal override void WriteValue(string xmlElemPath, string elemName, string elemValue, bool actualValue) {
			// Overrides parent method
		}

		protected internal virtual void RegisterNodeValue(string elemName, string skipAttrs) {
		}

		protected internal virtual void WriteRaw(string path, string value) {
			writer.AddColumnSimple(path, value);
		}

		protected internal virtual void WriteEntry(string path, string name, string value) {
			writer.AddPrefixedColumn(path, name, value);
		}

		/// <summary>
		/// Lay out each attribute as a regular, labeled column.  These attributes are those that are found on the current XMl Elemnt.
		/// </summary>
		/// <param name="path"></param>
		/// <param name="item"></param>
		protected internal void WriteAttributes(string path, ItemNode item) {
			// Attributes are written only in autoClose mode and only for items that carry
			// attributes, as "path@name" columns.
			if(!autoClose || !item.S()) {
				return;
			}

			int count = item.X().CountItems();
			for(int i = 0; i < count; ++i) {
				WriteRaw(path + "@" + item.X().GetAt(i), item.O().GetAt(i));
			}
		}

		private bool HasDepthLimit() {
			// Zero turns the depth limit off; any other value, negative included, turns it on.
			bool limited = !(MaxDepth == 0);
			return limited;
		}
	}
}
