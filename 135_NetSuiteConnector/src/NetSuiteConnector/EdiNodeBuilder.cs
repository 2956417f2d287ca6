/*
 * Turns a stream of nested names and values into EdiNode results by keeping one builder per open
 * name, each linked to its parent. Advance creates the child for a name and chooses its state from
 * the parent's state and the name, which is compared with the writer's tag fields. Complete then
 * acts on the parent or grandparent according to the child's state and returns the parent, so
 * callers must continue from the builder it returns. A finished node waits in a builder's Result
 * until the writer takes it. All builders share the root's pool, so a completed builder is reset
 * and reused.
 */
using System;

namespace NetSuiteConnector {
    internal sealed class EdiNodeBuilder 
    {
        /// <summary>
        /// The state number is the whole parse position. The root is 0, and a child whose name
        /// matches no case in Advance also stays at 0, which Complete ignores.
        /// </summary>
        private int state = 0;
        /// <summary>
        /// The builder whose Advance created this one. Complete writes into it and returns it.
        /// Reset leaves it as is, and Advance overwrites it on reuse.
        /// </summary>
        private EdiNodeBuilder parent = null;
        /// <summary>
        /// The root whose pool every builder in the chain uses. Only the root's own pool field is
        /// ever filled, by Attach.
        /// </summary>
        private EdiNodeBuilder root = null;
        private EdiNode node = null;
        private EdiElement element = null;
        private EdiFieldInfo field = null;
        private ObjectList pool = null;
        private EdiXmlWriter writer = null;
        public string Text = "";
        /// <summary>
        /// Value text set by the writer before Complete. The value states read it: 3, 9, 14, 19, 4,
        /// 18, 23, 27 and 30.
        /// </summary>
        public string Data = "";
        /// <summary>
        /// Node finished by a descendant that waits for the writer to take it. It is null when
        /// nothing is ready.
        /// </summary>
        public EdiNode Result = null;
        /// <summary>
        /// Set on the meta builder when a delimiters child completes. The writer's FinishState
        /// reads it and clears it.
        /// </summary>
        public EdiDelimiterSet Delimiters = null;
        
        /// <summary>
        /// Called once on the root with itself as owner, so root.pool becomes the shared pool.
        /// Other builders get root, writer and parent from Advance instead.
        /// </summary>
        public void Attach(EdiNodeBuilder owner, EdiXmlWriter target) 
        {
            root = owner;
            pool = new ObjectList();
            writer = target;
        }
        
        /// <summary>
        /// Clears the per-use state before pooling. Parent, root, writer and pool are kept, and
        /// Advance overwrites the first three when the builder is reused.
        /// </summary>
        private EdiNodeBuilder Reset() 
        {
            state = 0;
            node = null;
            element = null;
            field = null;
            Text = "";
            Data = "";
            Result = null;
            Delimiters = null;
            return this;
        }
        
        /// <summary>
        /// Pops the builder returned most recently, last in, first out. On an empty pool it returns
        /// null and Advance makes a new builder.
        /// </summary>
        private EdiNodeBuilder TakeFromPool() 
        {
            if (root.pool.Count <= 0)
            {
                return null;
            }
            int last = root.pool.Count - 1;
            EdiNodeBuilder builder = (EdiNodeBuilder)root.pool[last];
            root.pool.RemoveAt(last);
            return builder;
        }
        
        private void ReturnToPool(EdiNodeBuilder builder) 
        {
            root.pool.Add(builder.Reset());
        }
        
        /// <summary>
        /// The child takes root and writer from this builder. Its state starts at 0, either fresh
        /// or after Reset, and changes only when a case below matches.
        /// </summary>
        public EdiNodeBuilder Advance(string name) 
        {
            EdiNodeBuilder next = TakeFromPool();
            if (next == null)
            {
                next = new EdiNodeBuilder();
            }
            next.Text = name;
            next.root = root;
            next.parent = this;
            next.writer = writer;
            // Each case maps the parent state and the name to the child state. Trace: the root (0)
            // gives its first child state 1. MetaTag under 1 gives 2 with a new node. TypeTag
            // under 2 gives 3, and on Complete that child's Data goes into the state-2 node.
            switch (state)
            {
                case 0:
                    next.state = 1;
                    break;
                case 1:
                    // Under state 1 the four tags open the meta, groups, transaction sets and
                    // segments branches. A name that the inner handler accepts in G starts a
                    // state-28 node that already carries /Interchange.
                    if (name.Equals(writer.MetaTag))
                    {
                        next.state = 2;
                        next.node = new EdiNode();
                    }
                    else if (name.Equals(writer.FunctionalGroupsTag))
                    {
                        next.state = 6;
                    }
                    else if (name.Equals(writer.TransactionSetsTag))
                    {
                        next.state = 11;
                    }
                    else if (name.Equals(writer.SegmentsTag))
                    {
                        next.state = 16;
                    }
                    else if (writer.GetInner() != null && writer.GetInner().G(name))
                    {
                        next.state = 28;
                        next.node = new EdiNode();
                        next.node.i("/Interchange");
                    }
                    break;
                case 2:
                    // Meta children are the type (3), the delimiters (4) or any other name, which
                    // becomes an element named through C (state 5).
                    if (name.Equals(writer.TypeTag))
                    {
                        next.state = 3;
                    }
                    else if (name.Equals(writer.DelimitersTag))
                    {
                        next.state = 4;
                    }
                    else
                    {
                        next.state = 5;
                        next.element = new EdiElement();
                        next.element.C(name);
                    }
                    break;
                case 5:
                case 10:
                case 15:
                case 20:
                    // Element children: a type child (24) moves the element builder to 25 when it
                    // completes, a value child (23) sets the element's value, and an unnamed child
                    // opens a nested 29 entry.
                    if (name.Equals(writer.TypeTag))
                    {
                        next.state = 24;
                    }
                    else if (name.Equals(writer.ValueTag))
                    {
                        next.state = 23;
                    }
                    else if (!name.Equals(writer.DescTag) && name.Equals(""))
                    {
                        next.state = 29;
                    }
                    break;
                case 29:
                    if (name.Equals(writer.TypeTag))
                    {
                        next.state = 31;
                    }
                    else if (name.Equals(writer.ValueTag))
                    {
                        next.state = 30;
                    }
                    break;
                case 6:
                    // Only an unnamed child advances here. A named child stays at state 0, so
                    // lists are read as unnamed items.
                    if (name.Length == 0)
                    {
                        next.state = 7;
                    }
                    break;
                case 7:
                    if (name.Equals(writer.MetaTag))
                    {
                        next.state = 8;
                        next.node = new EdiNode();
                    }
                    else if (name.Equals(writer.TransactionSetsTag))
                    {
                        next.state = 11;
                    }
                    else if (writer.GetInner() != null && writer.GetInner().b(name))
                    {
                        next.state = 28;
                        next.node = new EdiNode();
                        next.node.i("/FunctionalGroup");
                    }
                    break;
                case 8:
                    if (name.Equals(writer.TypeTag))
                    {
                        next.state = 9;
                    }
                    else
                    {
                        next.state = 10;
                        next.element = new EdiElement();
                        next.element.C(name);
                    }
                    break;
                case 11:
                    if (name.Length == 0)
                    {
                        next.state = 12;
                    }
                    break;
                case 12:
                    if (name.Equals(writer.MetaTag))
                    {
                        next.state = 13;
                        next.node = new EdiNode();
                    }
                    else if (name.Equals(writer.SegmentsTag))
                    {
                        next.state = 16;
                    }
                    else if (writer.GetInner() != null && writer.GetInner().w(name))
                    {
                        next.state = 28;
                        next.node = new EdiNode();
                        next.node.i("/TransactionSet");
                    }
                    break;
                case 13:
                    if (name.Equals(writer.TypeTag))
                    {
                        next.state = 14;
                    }
                    else
                    {
                        next.state = 15;
                        next.element = new EdiElement();
                        next.element.C(name);
                    }
                    break;
                case 16:
                // In segment lists each unnamed child (17) starts a fresh node. State 22 is the
                // list inside a Loop.
                case 22:
                    if (name.Length == 0)
                    {
                        next.state = 17;
                        next.node = new EdiNode();
                    }
                    break;
                case 17:
                case 28:
                    // Children of a segment or of a state-28 node are a type (18), a name (19) or
                    // an element (20). A DescTag child is left at state 0 and so is ignored.
                    if (name.Equals(writer.TypeTag))
                    {
                        next.state = 18;
                    }
                    else if (name.Equals(writer.DescTag))
                    {
                    }
                    else if (name.Equals(writer.NameTag))
                    {
                        next.state = 19;
                    }
                    else
                    {
                        next.state = 20;
                        next.element = new EdiElement();
                        next.element.C(name);
                    }
                    break;
                // State 21 comes from a type child whose Data was Loop. Its child becomes a
                // state-22 list.
                case 21:
                    next.state = 22;
                    break;
                case 25:
                    // After a type child moves an element builder to 25, each non-desc child
                    // becomes a field (26) whose name is passed to x.
                    if (!name.Equals(writer.DescTag))
                    {
                        next.field = new EdiFieldInfo();
                        next.field.x(name);
                        next.state = 26;
                    }
                    break;
                case 26:
                    if (name.Equals(writer.ValueTag))
                    {
                        next.state = 27;
                    }
                    break;
            }
            return next;
        }
        
        /// <summary>
        /// Acts on the parent according to this builder's state, then pools this builder and
        /// returns the parent.
        /// </summary>
        public EdiNodeBuilder Complete() 
        {
            switch (state)
            {
                case 3:
                case 9:
                case 14:
                case 19:
                    parent.node.i(Data);
                    break;
                case 4:
                    // Data is parsed only when "UNA" plus Data reaches 8 characters, that is, when
                    // Data has at least 5. For example, a 6-character value gives a 9-character
                    // header. Shorter values set no delimiters.
                    string header = "UNA" + Data;
                    if (header.Length >= 8)
                    {
                        EdiDelimiterSet delimiters = new EdiDelimiterSet();
                        EdiSubelementHandler.J(header, delimiters);
                        // Stored on the meta builder, which is the parent, so the writer's
                        // FinishState finds it as soon as this Complete returns.
                        parent.Delimiters = delimiters;
                    }
                    break;
                case 18:
                    // A Loop type drops the segment node and turns the segment builder into state
                    // 21, so what it holds is read as a nested list and not as one segment.
                    if (Data.Equals("Loop"))
                    {
                        parent.node = null;
                        parent.state = 21;
                    }
                    break;
                case 5:
                case 10:
                case 15:
                case 20:
                case 25:
                    // When r() is above 1, dL() is called before the element is added to the
                    // owning node.
                    if (element.r() > 1)
                    {
                        element.dL();
                    }
                    parent.node.kC(element);
                    break;
                case 23:
                    parent.element.s(Data);
                    break;
                // Value children fill the field (27), and a finished field is added to the element
                // (26).
                case 27:
                    parent.field.p(Data);
                    break;
                case 26:
                    parent.element.b(field);
                    break;
                case 24:
                    parent.state = 25;
                    break;
                // A type under a nested 29 entry moves the element builder two levels up to state
                // 32, whose Complete adds the element without the r() check. A value (30) goes
                // directly to that element.
                case 31:
                    parent.parent.state = 32;
                    break;
                case 30:
                    parent.parent.element.s(Data);
                    break;
                case 32:
                    parent.node.kC(element);
                    break;
                case 29:
                    parent.element.dc();
                    break;
                // Finished meta and segment nodes go to the parent's Result. A state-28 node goes
                // one level higher, to the builder above its list item.
                case 2:
                case 8:
                case 13:
                case 17:
                    parent.Result = node;
                    break;
                case 28:
                    parent.parent.Result = node;
                    break;
                // When a transaction set item (12), a group item (7) or the state-1 builder closes
                // and its parent holds no pending node, an end node is produced. A pending node is
                // never overwritten.
                case 12:
                    if (parent.Result == null)
                    {
                        parent.Result = CreateTransactionSetEnd();
                    }
                    break;
                case 7:
                    if (parent.Result == null)
                    {
                        parent.Result = CreateGroupEnd();
                    }
                    break;
                case 1:
                    if (parent.Result == null)
                    {
                        parent.Result = CreateInterchangeEnd();
                    }
                    break;
            }
            // The parent is read before ReturnToPool. This builder can then be handed out again by
            // the next Advance.
            EdiNodeBuilder result = parent;
            ReturnToPool(this);
            return result;
        }
        
        /// <summary>
        /// Each end node only carries its closing name, passed to i.
        /// </summary>
        private EdiNode CreateTransactionSetEnd() 
        {
            EdiNode end = new EdiNode();
            end.i("/TransactionSet");
            return end;
        }
        
        private EdiNode CreateGroupEnd() 
        {
            EdiNode end = new EdiNode();
            end.i("/FunctionalGroup");
            return end;
        }
        
        private EdiNode CreateInterchangeEnd() 
        {
            EdiNode end = new EdiNode();
            end.i("/Interchange");
            return end;
        }
    }
}
