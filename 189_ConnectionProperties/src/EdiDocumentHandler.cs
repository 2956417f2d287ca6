using System;

namespace ConnectionProperties {
/// <summary>
/// XML handler that reads a grammar of segment, composite and data element definitions
/// and hands them to a schema context.
/// </summary>
internal sealed class EdiDocumentHandler : AtomXmlWriter {

	/// <summary>
	/// Receives top-level definitions through AddSegmentDef and segment definitions through
	/// AddElementDef.
	/// </summary>
	private SchemaContext builder;

	/// <summary>
	/// Stack of integer values, which are constants that specify the type of element: 
	/// 0, 1, 2 or 3 for the root element, data element, composite element, or segment element,
	/// respectively.
	/// </summary>
	private NodeList   nodeTypeStack = new NodeList();


	/// <summary>
	/// Element currently parsed from the XML file.
	/// </summary>
	private SchemaNode2  element = null;


	/// <summary>
	/// Element that was parsed before the current element. This becomes the parent element of the
	/// current element when the current element has been fully parsed. 
	/// </summary>
	private SchemaNode2  previous = null;

	/// <summary>
	/// Parent references saved when a data or composite element starts, restored when it ends.
	/// </summary>
	private System.Collections.Generic.Stack<SchemaNode2> parentStack =
		new System.Collections.Generic.Stack<SchemaNode2>();


	/// <summary>
	/// Creates a new handler that hands the parsed definitions to the specified schema context.
	/// </summary>
	/// <param name="builder">Schema context that collects the parsed definitions.</param>
	public EdiDocumentHandler(SchemaContext builder) : base(null, new System.Object()) {
		// The node type stack is not touched here; ParseDocument clears it and seeds it with the
		// root type before each parse.
		this.builder = builder;
		this.element = null;
		this.previous = null;
	}


	/// <summary>
	/// Resets this handler and parses the specified grammar file.
	/// </summary>
	/// <param name="file"> Grammar file to be parsed. </param>
	public void ParseDocument(string file) {
		// Clearing first and then pushing 0 means PeekDepth reports root level (0) until the first
		// segment starts.
		this.nodeTypeStack.Clear();
		PushState(0);
		this.element = null;
		this.previous = null;
		// Parse state must be reset before initialize runs the parse, because the element
		// callbacks read the stack and the current element.
		startParse();
		setExceptionOnError(false);
		initialize(file);
	}


	/// <summary>
	/// Gets the current node type for the current node or element being parsed.
	/// </summary>
	/// <returns> The current node type. </returns>
	public int PeekDepth() {
		int result;

		// An empty stack counts as root level (0), so an extra EndElement never makes this throw.
		if (this.nodeTypeStack.Count == 0) {
			result = 0;
		} else {
			result = (Int32) (this.nodeTypeStack[this.nodeTypeStack.Count - 1]);
		}

		return result;
	}


	/// <summary>
	/// Pushes a new node type onto this parser's node-type stack.
	/// </summary>
	/// <param name="type"> New node type. </param>
	public void PushState(int type) {
		this.nodeTypeStack.Add(type);
	}


	/// <summary>
	/// Pops the top-most node type off then stack
	/// </summary>
	public void PopState() {
		// Popping an empty stack does nothing, so unbalanced end tags leave the stack empty
		// instead of failing.
		if (this.nodeTypeStack.Count > 0) {
			this.nodeTypeStack.Truncate(this.nodeTypeStack.Count - 1);
		}
	}


	/// <summary>
	/// Parses the name, info, type, minLength, maxLength, ref, nodeName, mergedEntries, minOccurs
	/// and maxOccurs XML attributes for an element. Properties found in the XML are set in the
	/// current element.
	/// </summary>
	private void ParseAttributes() {
		AttributeNode node;
		string str;

		for (Int32 i = 0;
				i < attributes.Count;
				i++) {

			// Attribute names are matched one by one; an attribute not in this list is ignored.
			node = (AttributeNode) (attributes[i]);

			if (node.fieldEquals("name")) {
				this.element.SetTag(node.getValue());

			} else if (node.fieldEquals("info")) {
				this.element.SetCode(node.getValue());

			} else if (node.fieldEquals("type")) {
				this.element.SetText(node.getValue());

			} else if (node.fieldEquals("minLength")) {
				// minLength is stored through SetPosition, and maxLength through SetLength.
				this.element.SetPosition(EdiStrings.ParseInt(node.getValue()));

			} else if (node.fieldEquals("maxLength")) {
				this.element.SetLength(EdiStrings.ParseInt(node.getValue()));

			} else if (node.fieldEquals("ref")) {
				this.element.SetReference(node.getValue());

			} else if (node.fieldEquals("nodeName")) {
				this.element.SetDisplayName(node.getValue());

			} else if (node.fieldEquals("mergedEntries")) {
				// mergedEntries is stored as the repeat count.
				this.element.SetRepeats(EdiStrings.ParseInt(node.getValue()));

			} else if (node.fieldEquals("minOccurs")) {
				this.element.SetMinOccurs(EdiStrings.ParseInt(node.getValue()));

			} else if (node.fieldEquals("maxOccurs")) {
				str = node.getValue();

				// "unbounded" in any letter case becomes -1; any other value is parsed as an
				// integer.
				if (StringUtil.EqualsIgnoreCase(str, "unbounded")) {
					this.element.SetMaxOccurs(-1);

				} else {
					this.element.SetMaxOccurs(EdiStrings.ParseInt(str));
				}
			}
		}
	}


	/// <summary>
	/// Called whenever a node is first encountered in the XML. This method calls the method to 
	/// parse the current element's attributes. Once the attributes have been parsed, the current 
	/// element becomes the previous element and the current element becomes a new element that
	/// will be parsed when the call to the body of this method has returned.
	/// </summary>
	/// <param name="uri"> Not used by this implementation. </param>
	/// <param name="localName"> This is used to determine the type of element -- data element,
	/// segment element, or a composite element (a container for a set of data elements). </param>
	/// <param name="qname"> Not used by this implementation. </param>
	/// <param name="attr"> Not used by this implementation. </param>
	public override void StartElement(string uri, string localName, string qname, bool attr) {
		// The type is read before anything is pushed, so it reflects the enclosing element.
		int saveType = this.PeekDepth();
		string elementType = EdiStrings.ToLower(localName);

		if (elementType.Equals("data")) {
			// The current element becomes the parent that EndElement reattaches this element to.
			this.parentStack.Push(this.previous);
			this.previous = this.element;
			this.element = new SchemaNode2();
			PushState(1);
			ParseAttributes();

		} else if (elementType.Equals("composite")) {
			this.parentStack.Push(this.previous);
			this.previous = this.element;
			this.element = new SchemaNode2();
			PushState(2);
			ParseAttributes();

		} else if (elementType.Equals("segment")) {
			// A segment starts only at root level (type 0); a segment nested inside another
			// definition is ignored and pushes no state.
			if (saveType == 0) {
				// A segment is always a top-level container, so it has no parent.
				this.previous = null;
				this.element = new SchemaNode2();
				PushState(3);
				ParseAttributes();
			}
		}
	}


	/// <summary>
	/// Called for each XML end tag. This is used to detect the closing tag for context elements,
	/// such as data elements, segment elements and composite elements.
	/// </summary>
	/// <param name="uri"></param>
	/// <param name="localName"></param>
	/// <param name="qname"></param>
	/// <param name="attr"></param>
	public override void EndElement(string uri, string localName, string qname, bool attr) {
		// End tags are matched on localName, like StartElement.
		string elementType = EdiStrings.ToLower(localName);

		if (elementType.Equals("data")) {
			// A null element means no matching start was recorded, so the end tag is skipped and
			// the stack is left as it is.
			if (this.element != null) {
				// A data element with a name is a standalone definition for the context; one
				// without a name belongs to its enclosing element.
				if (!EdiStrings.IsEmpty(this.element.GetTag())) {
					this.builder.AddSegmentDef(this.element);

				} else {
					this.previous.AddChild(this.element);
				}
				// Restores the enclosing element as current so that its later children and its end
				// tag find it.
				this.element = this.previous;
				this.previous = this.parentStack.Pop();
				PopState();
			}

		} else if (elementType.Equals("composite")) {
			if (this.element != null) {
				// A composite follows the same rule: named means standalone, unnamed means a child
				// of the enclosing element.
				if (!EdiStrings.IsEmpty(this.element.GetTag())) {
					this.builder.AddSegmentDef(this.element);

				} else {
					this.previous.AddChild(this.element);
				}
				this.element = this.previous;
				this.previous = this.parentStack.Pop();
				PopState();
			}

		} else if (elementType.Equals("segment")) {
			// The finished segment goes to the context, and both references are cleared so the
			// next segment starts with no parent.
			this.builder.AddElementDef(this.element);
			PopState();
			this.element = this.previous = null;
		}
	}
}
}
