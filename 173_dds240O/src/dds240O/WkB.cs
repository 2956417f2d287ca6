/*
 * Rebuilds format-definition nodes (WkX) from XML callbacks. XG handles opening tags and Xy
 * handles closing tags. A segment tag starts a top-level node. Data and composite tags open nested
 * nodes, and the enclosing node is saved on parentStack so that the matching close can restore it.
 * Alongside this, a stack of parser-context ints records which kind of tag is open. Named nodes
 * that close are passed to the handler on their own, unnamed ones are attached to their parent,
 * and a closing segment tag hands the finished node to the handler. Y(String) must be called
 * before each response.
 */
using System;
using System.Collections.Generic;

namespace dds240O {
	/// <summary>
	/// ResponseHandlerState parses the response elements
	/// and creates the appropriate structure/format definition nodes.
	/// </summary>
	internal sealed class WkB : WtF {
		/// <summary>
		/// Parser contexts.
		/// </summary>
		private const int NO_CONTEXT= 0;
		/// <summary>
		/// Context ids pushed by d(int). Y() compares the top one against NO_CONTEXT to decide
		/// whether a segment tag may start a new node.
		/// </summary>
		private const int DATA_CONTEXT= 1;
		private const int COMPOSITE_CONTEXT= 2;
		private const int SEGMENT_CONTEXT= 3;

		/// <summary>
		/// Tags that open a format node.
		/// </summary>
		private const String DATA= "data";
		private const String COMPOSITE= "composite";
		private const String SEGMENT= "segment";

		/// <summary>
		/// Tags used in the format definition.
		/// </summary>
		private const String NAME= "name";
		private const String INFO= "info";
		private const String TYPE= "type";
		private const String MIN_LENGTH= "minLength";
		private const String MAX_LENGTH= "maxLength";
		private const String REF= "ref";
		private const String NODE_NAME= "nodeName";
		private const String MERGED_ENTRIES= "mergedEntries";
		private const String MIN_OCCURS= "minOccurs";
		private const String MAX_OCCURS= "maxOccurs";
		private const String UNBOUNDED= "unbounded";

		/// <summary>
		/// The ResponseHandler that initialized this instance and
		/// that receives the format nodes when they are complete.
		/// </summary>
		private Wkj handler;

		/// <summary>
		/// Stack used to keep track of nodes when processing structure tags.
		/// </summary>
		private dRs parserContext= new dRs();

		/// <summary>
		/// The Format node currently being processed.
		/// </summary>
		private WkX currentFormat= null;

		/// <summary>
		/// Reference to the "parent" Format node that the node currently
		/// being processed will be referenced by.
		/// </summary>
		private WkX parentFormat= null;	

		/// <summary>
		/// Parent references saved when a data or composite tag opens, restored when it closes.
		/// </summary>
		private Stack<WkX> parentStack= new Stack<WkX>();

		/// <summary>
		/// Constructs a ResponseHandlerState that passes its format nodes
		/// to the given handler.
		/// </summary>
		/// <param name="handler">The ResponseHandle that uses this state instance.</param>
		public WkB(Wkj handler) : base(null, new object()) {
			this.handler= handler;
			this.currentFormat= null;
			this.parentFormat= null;
		}

		/// <summary>
		/// Initializes this instance to begin processing a new response.
		/// </summary>
		public void Y(String value) {
			// The stack is cleared and then seeded with NO_CONTEXT, so Y() reports no context from
			// the first tag onward, and a segment tag may open a node only at this level.
			this.parserContext.Clear();
			this.d(WkB.NO_CONTEXT);
			this.currentFormat= null;
			this.parentFormat= null;
			this.ppG();
			this.AR(false);
			this.MR(value);
		}

		/// <summary>
		/// Returns the current parser context, i.e., the value of the 
		/// topmost element of the parserContext stack.
		/// </summary>
		public int Y() {
			// An empty stack is also reported as NO_CONTEXT, so popping past the seed still gives
			// 0.
			if (this.parserContext.Count == 0) {
				return WkB.NO_CONTEXT;
			}
			return (int)this.parserContext[this.parserContext.Count - 1];
		}

		/// <summary>
		/// Pushes a new context on this.parserContext.
		/// </summary>
		/// <param name="parserContextId">value for the new context.</param>
		public void d(int parserContextId) {
			this.parserContext.Add(parserContextId);
		}

		/// <summary>
		/// Removes the current parserContext from the stack.
		/// </summary>
		public void d() {
			if (this.parserContext.Count > 0) {
				this.parserContext.w(this.parserContext.Count - 1);
			}
		}

		/// <summary>
		/// Adds record/field definition info to current Format node using
		/// subnodes of the current XML node.
		/// </summary>
		private void addFormatInfo() {
			// Walks the inherited child list X of the current XML node and copies each recognised
			// child's text onto currentFormat. Unrecognised children are ignored. Numeric values
			// are converted with WXH.m.
			for (int i= 0; i < this.X.Count; i++) {
				WtU structureDataNode= (WtU)this.X[i];
				if (structureDataNode.a(WkB.NAME)) {
					this.currentFormat.g(structureDataNode.C());
				} else if (structureDataNode.a(WkB.INFO)) {
					this.currentFormat.Sg(structureDataNode.C());
				} else if (structureDataNode.a(WkB.TYPE)) {
					this.currentFormat.P(structureDataNode.C());
				} else if (structureDataNode.a(WkB.MIN_LENGTH)) {
					this.currentFormat.T(WXH.m(structureDataNode.C()));
				} else if (structureDataNode.a(WkB.MAX_LENGTH)) {
					this.currentFormat.o(WXH.m(structureDataNode.C()));
				} else if (structureDataNode.a(WkB.REF)) {
					this.currentFormat.R(structureDataNode.C());
				} else if (structureDataNode.a(WkB.NODE_NAME)) {
					this.currentFormat.n(structureDataNode.C());
				} else if (structureDataNode.a(WkB.MERGED_ENTRIES)) {
					this.currentFormat.U(WXH.m(structureDataNode.C()));
				} else if (structureDataNode.a(WkB.MIN_OCCURS)) {
					this.currentFormat.Q(WXH.m(structureDataNode.C()));
				} else if (structureDataNode.a(WkB.MAX_OCCURS)) {
					String maxOccurs= structureDataNode.C();
					// The word unbounded is stored as -1. For example, maxOccurs unbounded gives
					// C(-1), while maxOccurs 5 gives C(5).
					if (IWz.ir(maxOccurs, WkB.UNBOUNDED)) {
						this.currentFormat.C(-1);
					} else {
						this.currentFormat.C(WXH.m(maxOccurs));
					}
				}
			}
		}

		/// <summary>
		/// Handles opening XML tags for this.parserState.
		/// </summary>
		public override void XG(String namespaceURI, String localName, String qualifiedName, bool attributePresent) {
			int currentContext= this.Y();
			String tagName= WXH.o(localName);
			// Nesting step: the old parent is saved and the current node becomes the parent of a
			// fresh node. For segment S containing data D, opening D pushes null, sets the parent
			// to S and the current node to D, and the context stack becomes NO, SEGMENT, DATA.
			if (tagName.Equals(WkB.DATA)) {
				this.parentStack.Push(this.parentFormat);
				this.parentFormat= this.currentFormat;
				this.currentFormat= new WkX();
				this.d(WkB.DATA_CONTEXT);
				this.addFormatInfo();
			} else if (tagName.Equals(WkB.COMPOSITE)) {
				this.parentStack.Push(this.parentFormat);
				this.parentFormat= this.currentFormat;
				this.currentFormat= new WkX();
				this.d(WkB.COMPOSITE_CONTEXT);
				this.addFormatInfo();
			} else if (tagName.Equals(WkB.SEGMENT)) {
				// A segment tag that appears while any data, composite or segment context is open
				// is ignored.
				if (currentContext == WkB.NO_CONTEXT) {
					this.parentFormat= null;
					this.currentFormat= new WkX();
					this.d(WkB.SEGMENT_CONTEXT);
					this.addFormatInfo();
				}
			}
		}

		/// <summary>
		/// Handles closing XML tags for this.parserState.
		/// </summary>
		public override void Xy(String namespaceURI, String localName, String qualifiedName, bool attributePresent) {
			String tagName= WXH.o(localName);
			if (tagName.Equals(WkB.DATA)) {
				if (this.currentFormat != null) {
					// A node that WXH.g does not reject by its name is passed to the handler on
					// its own. Otherwise it is attached to the node that was its parent when it
					// opened.
					if (!WXH.g(this.currentFormat.g())) {
						this.handler.l(this.currentFormat);
					} else {
						this.parentFormat.SR(this.currentFormat);
					}
					// Undoes the push made when this tag opened. Continuing the example, closing D
					// restores S as the current node and null as the parent.
					this.currentFormat= this.parentFormat;
					this.parentFormat= this.parentStack.Pop();
					this.d();
				}
			} else if (tagName.Equals(WkB.COMPOSITE)) {
				if (this.currentFormat != null) {
					if (!WXH.g(this.currentFormat.g())) {
						this.handler.l(this.currentFormat);
	                } else {
						this.parentFormat.SR(this.currentFormat);
					}
					this.currentFormat= this.parentFormat;
					this.parentFormat= this.parentStack.Pop();
					this.d();
				}
			} else if (tagName.Equals(WkB.SEGMENT)) {
				// The closing segment gives the finished top-level node to the handler. The
				// context is popped and both references are cleared, ready for the next segment.
				this.handler.o(this.currentFormat);
				this.d();
				this.currentFormat= this.parentFormat= null;
			}
		}

	}
}
