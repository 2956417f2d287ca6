/*
 * Holds one Atom entry as an XmlNode tree and reads, sets and removes values in it by
 * slash-separated paths, where a part written as name@attr refers to an attribute. Edits made
 * through paths change the tree directly. The serialized text is cached in content and rebuilt by
 * GetContent through WriteTo. ContentCurrent set to true means the cache must be rebuilt. Path
 * setters set it to true, and GetContent and SetContent set it to false. SetContent replaces the
 * tree by parsing text and can place the new element into a parent at InsertIndex.
 */
namespace NetSuiteConnector {
    internal sealed class AtomEntry: SchemaReaderBase {
		private int firstIndex = 0;

		private int lastIndex = 0;

		private int level = 0;

		private int flags = 0;

		/// <summary>
		/// This is the child position under parentElement where SetContent inserts the parsed
		/// element. Any value of -1 or lower means no insertion.
		/// </summary>
		public int InsertIndex = -1;

		protected internal XmlNode EntryElement = null;

		private XmlNode parentElement = null;

		public bool ContentCurrent = true;

		private string content = "";

		/// <summary>
		/// Each declaration is written as an xmlns attribute on the entry start tag by WriteTo.
		/// </summary>
		private ObjectList namespaceDeclarations = new ObjectList();

		public AtomEntry(): this(null, null, -1, "") {
		}

		/// <summary>
		/// A null element is replaced by a new empty "entry" node under parent. Non-empty text
		/// counts as an already valid cache, so the first GetContent returns it without
		/// serializing.
		/// </summary>
		public AtomEntry(XmlNode element, XmlNode parent, int insertIndex, string text) {
            bool check = element == null;

			if (check) {
				element = new XmlNode(parent, "", "entry", "", "entry", new ObjectList(), new ObjectList(), -1, -1);
			}

			EntryElement = element;
			parentElement = parent;
			InsertIndex = insertIndex;
			check = text.Length > 0;

			if (check) {
				ContentCurrent = false;
			}

			content = text;
        }

        public XmlNode GetElement() {
            XmlNode element = EntryElement;
            return element;
        }

        /// <summary>
        /// Linear search by attribute name. It returns the first match, or null if there is none.
        /// </summary>
        protected internal XmlAttributeNode FindAttribute(ObjectList attributes, string name) {
			int index = 0;

			while (index < attributes.Count) {
				bool differs = !((XmlAttributeNode)attributes[index]).J().Equals(name);

				if (!differs) {
					return (XmlAttributeNode)attributes[index];
				}

				index++;
			}

			return null;
		}

		/// <summary>
		/// Walks from EntryElement one child per part. For "category@term" it finds child
		/// "category" and returns its "term" attribute. An "@" at position 0 is not split off. The
		/// attribute name comes from the last part that had one. Returns "" when any step or the
		/// named attribute is missing.
		/// </summary>
		public string GetValueByPath(string path) {
			string[] parts = EdiText.uJ(path, "/");

			XmlNode node = EntryElement;
			string attributeName = "";
			int index = 0;

			while (index < parts.Length) {
				string part = parts[index];
				bool hasAttribute = part.IndexOf("@", System.StringComparison.Ordinal) > 0;

				if (hasAttribute) {
					attributeName = EdiText.up(part, part.IndexOf("@", System.StringComparison.Ordinal) + 1);
					part = EdiText.i(part, 0, part.IndexOf("@", System.StringComparison.Ordinal));
				}

				node = node.FindChild(part);

				bool missing = node == null;

				if (missing) {
					string empty = "";
					return empty;
				}

				index++;
			}

			string result;

			if (attributeName.Length > 0) {
				if (FindAttribute(node.attributes, attributeName) == null) {
					result = "";
				} else {
					result = FindAttribute(node.attributes, attributeName).T();
				}
			} else {
				result = node.GetText();
			}

            return result;
		}

        /// <returns>the category term of the entry</returns>
        public string GetCategoryTerm() {
            string term = GetValueByPath("category@term");
            return term;
        }

        /// <returns>the id of the entry</returns>
        public string GetId() {
            string id = GetValueByPath("id");
            return id;
        }

        /// <returns>the title of the entry</returns>
        public string GetTitle() {
            string title = GetValueByPath("title");
            return title;
        }

		/// <summary>
		/// An empty value removes the path instead. Otherwise, elements missing along the path are
		/// created in the Atom namespace, then the text is set or the attribute is added or
		/// updated.
		/// </summary>
		public void SetValueByPath(string path, string value) {
			bool check = value.Length == 0;

			if (check) {
				RemoveValueByPath(path);
			} else {
				string[] parts = EdiText.uJ(path, "/");

				XmlNode node = EntryElement;
				string attributeName = "";
				int index = 0;

				while (index < parts.Length) {
					string part = parts[index];

					check = part.IndexOf("@", System.StringComparison.Ordinal) > 0;

					if (check) {
						attributeName = EdiText.up(part, part.IndexOf("@", System.StringComparison.Ordinal) + 1);
						part = EdiText.i(part, 0, part.IndexOf("@", System.StringComparison.Ordinal));
					}

					check = node.FindChild(part) == null;

					if (!check) {
						node = node.FindChild(part);
					} else {
						XmlNode child = new XmlNode();
						child.SetName("", part, "http://www.w3.org/2005/Atom/");
						node.AppendChild(child);
						node = node.FindChild(part);
					}

					index++;
				}

				check = attributeName.Length > 0;

				if (!check) {
					node.SetText(value);
					ContentCurrent = true;
				} else {
					XmlAttributeNode attribute = null;

					attribute = FindAttribute(node.attributes, attributeName);

					check = attribute == null;

					if (check) {
						XmlAttributeNode created = new XmlAttributeNode(attributeName, "", "", value);
						node.attributes.Add(created);
					} else {
						attribute.c = value;
					}
				}
			}
        }

        /// <summary>
        /// Returns silently when any element or the named attribute is missing. It then prunes
        /// upward for at most parts.Length levels, removing each node that has no children and no
        /// attributes other than "type". For "author/name", where "author" has no other children,
        /// both "name" and "author" are removed.
        /// </summary>
        private void RemoveValueByPath(string path) {
			string[] parts = EdiText.uJ(path, "/");

			XmlNode node = EntryElement;
			string attributeName = "";
			int index = 0;

			while (index < parts.Length) {
				string part = parts[index];
				bool check = part.IndexOf("@", System.StringComparison.Ordinal) > 0;

				if (check) {
					attributeName = EdiText.up(part, part.IndexOf("@", System.StringComparison.Ordinal) + 1);
					part = EdiText.i(part, 0, part.IndexOf("@", System.StringComparison.Ordinal));
				}

				check = node.FindChild(part) == null;

				if (check) {
					return;
				}

				node = node.FindChild(part);
				index++;
			}

			if (attributeName.Length > 0) {
				XmlAttributeNode attribute = null;

				attribute = FindAttribute(node.attributes, attributeName);

				if (attribute == null) {
					return;
				}

				node.attributes.Remove(attribute);
			}

			index = parts.Length - 1;

			while (index >= 0) {
				// && binds tighter than ||, so a node is kept if it has children, or if it has an
				// attribute other than "type". Its text does not count.
				bool keep = node.GetChildCount() != 0 || node.attributes.Count != 0 && !HasOnlyTypeAttributes(node.attributes);

				if (keep) {
					break;
				}

				XmlNode removed = node;
				node = node.GetParent();
				node.RemoveNode(removed);

				index--;
			}

			ContentCurrent = true;
        }

		/// <summary>
		/// Also true for an empty list.
		/// </summary>
		private bool HasOnlyTypeAttributes(ObjectList attributes) {
			bool onlyType = true;
			int index = 0;

			while (index < attributes.Count) {
				bool notType = !((XmlAttributeNode)attributes[index]).J().Equals("type");

				if (notType) {
					onlyType = false;
				}

				index++;
			}

			bool result = onlyType;
            return result;
		}

		/// <summary>
		/// Returns "" when there is no entry element or it has no children. Otherwise it serializes
		/// again unless the cache is marked valid and is non-empty. Afterwards it marks the cache
		/// valid, so the next call reuses it.
		/// </summary>
		public string GetContent() {
			ByteBuffer buffer;
			string result;
			bool empty = EntryElement == null || EntryElement.GetChildCount() == 0;

			if (empty) {
				result = "";
            } else {
				bool cached = !ContentCurrent && (this.content != null && content.Length > 0);

				if (!cached) {
					buffer = new ByteBuffer();
					WriteTo(buffer);
					this.content = buffer.H();
				}

				ContentCurrent = false;
				result = content;
			}

            return result;
		}

        /// <summary>
        /// The parsed root replaces EntryElement. The given text becomes the cached content and is
        /// marked valid, so GetContent returns it unchanged.
        /// </summary>
        public void SetContent(string text) {
			XmlDocumentReader reader = new XmlDocumentReader(this, new object());

			reader.Id("http://www.w3.org/2005/Atom/");

			reader.b(text, true, false);

			bool hasIndex = InsertIndex > -1;

			if (hasIndex) {
				parentElement.InsertAt(reader.L, InsertIndex);
            }

			EntryElement = reader.L;

			this.content = text;

			ContentCurrent = false;
		}

        /// <summary>
        /// Without a parent, writes an XML declaration and the entry with no indent. With a parent,
        /// the entry is nested one tab deep. A declaration whose prefix is "xmlns" is written as
        /// the default namespace (xmlns="...") and any other prefix as xmlns:prefix.
        /// </summary>
        public void WriteTo(ByteBuffer output) {
			string indent = "";
			bool isRoot = parentElement == null;

			if (isRoot) {
				output.N("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
			} else {
				indent = "\t";
			}

			output.N("\r\n" + indent + "<entry");

			int index = 0;

			while (index < namespaceDeclarations.Count) {
				NamespaceDeclaration declaration = (NamespaceDeclaration)namespaceDeclarations[index];

				output.N(" xmlns");

				bool isDefault = declaration.GetPrefix().Equals("xmlns");

				if (!isDefault) {
					output.N(":");
					output.N(declaration.GetPrefix());
				}

				output.N("=\"");
				output.N(declaration.GetNamespaceUri());
				output.N("\"");
				index++;
			}

			output.N(">");

			WriteChildren(EntryElement, output, indent + "\t");

			output.N("\r\n" + indent + "</entry>");
        }

        /// <summary>
        /// Recurses one tab deeper per level, and each element starts on a new CRLF line.
        /// Attributes are written as prefix:name="value" without escaping. Elements with no
        /// children and no text are self-closed. Text-only elements close on the same line, and
        /// elements with children close on their own line.
        /// </summary>
        private void WriteChildren(XmlNode node, ByteBuffer output, string indent) {
			int index = 0;

			while (index < node.GetChildCount()) {
				XmlNode child = node.GetChildAt(index);

				output.N("\r\n" + indent + "<" + child.GetQualifiedName());

				int attributeIndex = 0;

				while (attributeIndex < child.attributes.Count) {
					XmlAttributeNode attribute = (XmlAttributeNode)child.attributes[attributeIndex];

					string name = attribute.f().Length > 0 ? attribute.f() + ":" + attribute.J() : attribute.J();

					ByteBuffer target = output;
					string[] parts = new string[5];
					parts[0] = " ";
					parts[1] = name;
					parts[2] = "=\"";
					parts[3] = attribute.T();
					parts[4] = "\"";

					target.N(string.Concat(parts));

					attributeIndex++;
				}

				bool hasBody = child.GetChildCount() != 0 || child.GetText().Length != 0;

				if (!hasBody) {
					output.N("/>");
				} else {
					output.N(">");

					bool hasChildren = child.GetChildCount() > 0;

					if (!hasChildren) {
						bool hasText = child.GetText().Length > 0;

						if (hasText) {
							WriteText(child, output);

							output.N("</" + child.GetQualifiedName() + ">");
						}
					} else {
						WriteChildren(child, output, indent + "\t");

						ByteBuffer target = output;
						string[] closing = new string[5];
						closing[0] = "\r\n";
						closing[1] = indent;
						closing[2] = "</";
						closing[3] = child.GetQualifiedName();
						closing[4] = ">";

						target.N(string.Concat(closing));
					}
				}

				index++;
			}
		}

        /// <summary>
        /// With no type, or a type of kind 0 or 1, the text is escaped. Kind 2 (xhtml) is wrapped
        /// in an XHTML div unless "div" occurs before the first "&gt;". For example,
        /// "&lt;div&gt;x&lt;/div&gt;" is left as is, while "&lt;p&gt;div&lt;/p&gt;" is wrapped.
        /// Kind 3 (application/xml) is written raw.
        /// </summary>
        private void WriteText(XmlNode node, ByteBuffer output) {
			string type, text;

			bool hasType = FindAttribute(node.attributes, "type") != null;

			if (!hasType) {
				output.N(Escape(node.GetText(), false));
				return;
			}

			type = FindAttribute(node.attributes, "type").T();

			switch (GetContentKind(type)) {
			case 0:
			case 1:
				output.N(Escape(node.GetText(), false));
				return;

			case 2:
				text = node.GetText();

				bool startsWithDiv = text.IndexOf("div", System.StringComparison.Ordinal) >= 0 && !(text.IndexOf(">", System.StringComparison.Ordinal) < text.IndexOf("div", System.StringComparison.Ordinal));

				if (!startsWithDiv) {
					text = "<div xmlns=\"http://www.w3.org/1999/xhtml\">" + text + "</div>";
				}

				output.N(text);
				return;

			case 3:
				break;
			}

			output.N(node.GetText());
        }

        /// <summary>
        /// Replaces &lt;, &gt; and &amp; with entities, and also " when escapeQuotes is true. All
        /// other characters, including '=', are copied unchanged.
        /// </summary>
        private static string Escape(string text, bool escapeQuotes) {
			TextBuilder builder = new TextBuilder();

			int index = 0;

			while (index < text.Length) {
				char current = text[index];

				switch (current) {
				case '<':
					builder.kqI("&lt;");
					break;

				case '>':
					builder.kqI("&gt;");
					break;

				case '&':
					builder.kqI("&amp;");
					break;

				case '"':
					if (escapeQuotes) {
						builder.kqI("&quot;");
					} else {
						builder.kqI(current);
					}
					break;

				case '=':
				default:
					builder.kqI(current);
					break;
				}

				index++;
			}

			string result = builder.J();
            return result;
		}

        /// <summary>
        ///Returns the kind of the entry content
        /// </summary>
        /// <param name="type">the type tag from the entry</param>
        /// <returns>1 for html, 2 for xhtml, 3 for application/xml, else 0</returns>
		private int GetContentKind(string type) {
			int kind;
			bool matches = EdiText.ue(type, "html");

            if (matches) {
				kind = 1;
			} else {
				matches = EdiText.ue(type, "xhtml");

				if (matches) {
					kind = 2;
				} else {
					matches = EdiText.ue(type, "application/xml");

					if (matches) {
						kind = 3;
					} else {
						kind = 0;
					}
				}
			}

			return kind;
		}

        /// <returns>A shallow copy</returns>
        public override object Clone() {
			// MemberwiseClone shares EntryElement, parentElement and namespaceDeclarations with
			// the original.
			object copy = MemberwiseClone();

			return copy;
		}
	}
}
