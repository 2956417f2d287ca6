/*
 * Builds EdiLoop objects from a nested, named structure, with one state per open item, as
 * X12Document's PushState and PopState walk through it. Advance creates the child state and picks
 * its kind from the parent's kind and the item name, matched against the document's tag names.
 * Commit acts on the finished state, mostly by filling the parent's loop, field or element, and
 * returns the parent. Finished loops are left in the Node of a state higher up, where
 * X12Document.ReadNode collects them. States are recycled through a pool held by the root, and
 * every state in a tree shares that root and the owning document.
 */
namespace DataProvider
{
    internal sealed class X12ParseState
    {
        /// <summary>
        /// Only called for the root, which passes itself as rootState. Child states get root and
        /// document from Advance and never use a pool of their own.
        /// </summary>
        public void Initialize(X12ParseState rootState, X12Document owner)
        {
            root = rootState;
            pool = new ItemList();
            document = owner;
        }

        /// <summary>
        /// Resets the data for one item but keeps parent, root, document and pool, which Advance
        /// overwrites when the state is reused.
        /// </summary>
        private X12ParseState Clear()
        {
            kind = 0;
            loop = null;
            field = null;
            element = null;
            Name = "";
            Value = "";
            Node = null;
            Delimiters = null;
            return this;
        }

        /// <summary>
        /// Takes the most recently returned state from the root's pool, or returns null when the
        /// pool is empty.
        /// </summary>
        private X12ParseState TakeFromPool()
        {
            if (root.pool.Count > 0)
            {
                int last = root.pool.Count - 1;
                X12ParseState state = (X12ParseState)root.pool[last];
                root.pool.RemoveAt(last);
                return state;
            }
            return null;
        }

        private void ReturnToPool(X12ParseState state)
        {
            root.pool.Add(state.Clear());
        }

        /// <summary>
        /// Kind 1 is an item directly under the root. Kinds 6, 11 and 16 are lists of groups,
        /// transaction sets and segments, whose items arrive with an empty name. Kinds 2, 8 and 13
        /// are meta blocks that start a new loop. A name that matches no case leaves the child at
        /// kind 0, which Commit passes over.
        /// </summary>
        public X12ParseState Advance(string name)
        {
            X12ParseState child = TakeFromPool();
            if (child == null)
            {
                child = new X12ParseState();
            }
            child.Name = name;
            child.root = root;
            child.parent = this;
            child.document = document;
            switch (kind)
            {
                case 0:
                    child.kind = 1;
                    break;
                case 1:
                    if (name.Equals(document.MetaTag))
                    {
                        child.kind = 2;
                        child.loop = new EdiLoop();
                    }
                    else if (name.Equals(document.FunctionalGroupTag))
                    {
                        child.kind = 6;
                    }
                    else if (name.Equals(document.TransactionSetTag))
                    {
                        child.kind = 11;
                    }
                    else if (name.Equals(document.SegmentTag))
                    {
                        child.kind = 16;
                    }
                    else if (document.CreateNestedSchema() != null
                        && document.CreateNestedSchema().IsSixthSegmentCode(name))
                    {
                        child.kind = 28;
                        child.loop = new EdiLoop();
                        child.loop.SetName("/Interchange");
                    }
                    break;
                // Inside an interchange meta block, type names the loop (3), delimiters carries
                // the delimiter text (4), and any other name becomes a field (5).
                case 2:
                    if (name.Equals(document.TypeTag))
                    {
                        child.kind = 3;
                    }
                    else if (name.Equals(document.DelimitersTag))
                    {
                        child.kind = 4;
                    }
                    else
                    {
                        child.kind = 5;
                        child.field = new RepeatingFieldState();
                        child.field.SetName(name);
                    }
                    break;
                // Inside a field, type leads to a composite (committing 24 turns the field into
                // 25) and value sets the value (23). An empty name is an array item (29), unless
                // DescTag is empty too.
                case 5:
                case 10:
                case 15:
                case 20:
                    if (name.Equals(document.TypeTag))
                    {
                        child.kind = 24;
                    }
                    else if (name.Equals(document.ValueTag))
                    {
                        child.kind = 23;
                    }
                    else if (!name.Equals(document.DescTag) && name.Equals(""))
                    {
                        child.kind = 29;
                    }
                    break;
                case 29:
                    if (name.Equals(document.TypeTag))
                    {
                        child.kind = 31;
                    }
                    else if (name.Equals(document.ValueTag))
                    {
                        child.kind = 30;
                    }
                    break;
                case 6:
                    if (name.Length == 0)
                    {
                        child.kind = 7;
                    }
                    break;
                case 7:
                    if (name.Equals(document.MetaTag))
                    {
                        child.kind = 8;
                        child.loop = new EdiLoop();
                    }
                    else if (name.Equals(document.TransactionSetTag))
                    {
                        child.kind = 11;
                    }
                    else if (document.CreateNestedSchema() != null
                        && document.CreateNestedSchema().IsFifthSegmentCode(name))
                    {
                        child.kind = 28;
                        child.loop = new EdiLoop();
                        child.loop.SetName("/FunctionalGroup");
                    }
                    break;
                case 8:
                    if (name.Equals(document.TypeTag))
                    {
                        child.kind = 9;
                    }
                    else
                    {
                        child.kind = 10;
                        child.field = new RepeatingFieldState();
                        child.field.SetName(name);
                    }
                    break;
                case 11:
                    if (name.Length == 0)
                    {
                        child.kind = 12;
                    }
                    break;
                case 12:
                    if (name.Equals(document.MetaTag))
                    {
                        child.kind = 13;
                        child.loop = new EdiLoop();
                    }
                    else if (name.Equals(document.SegmentTag))
                    {
                        child.kind = 16;
                    }
                    else if (document.CreateNestedSchema() != null
                        && document.CreateNestedSchema().IsFourthSegmentCode(name))
                    {
                        child.kind = 28;
                        child.loop = new EdiLoop();
                        child.loop.SetName("/TransactionSet");
                    }
                    break;
                case 13:
                    if (name.Equals(document.TypeTag))
                    {
                        child.kind = 14;
                    }
                    else
                    {
                        child.kind = 15;
                        child.field = new RepeatingFieldState();
                        child.field.SetName(name);
                    }
                    break;
                // Segment lists, and the lists under a segment retyped to Loop (22), hold unnamed
                // items that each start a new loop (17).
                case 16:
                case 22:
                    if (name.Length == 0)
                    {
                        child.kind = 17;
                        child.loop = new EdiLoop();
                    }
                    break;
                // Inside a segment, type, name and any other name except DescTag map to 18, 19 and
                // 20. DescTag leaves the child at kind 0.
                case 17:
                case 28:
                    if (name.Equals(document.TypeTag))
                    {
                        child.kind = 18;
                    }
                    else if (!name.Equals(document.DescTag))
                    {
                        if (name.Equals(document.NameTag))
                        {
                            child.kind = 19;
                        }
                        else
                        {
                            child.kind = 20;
                            child.field = new RepeatingFieldState();
                            child.field.SetName(name);
                        }
                    }
                    break;
                case 21:
                    child.kind = 22;
                    break;
                // In a composite field, every child except DescTag becomes an element whose item
                // name goes to SetValue; its value child (27) is later passed to SetName.
                case 25:
                    if (!name.Equals(document.DescTag))
                    {
                        child.element = new EdiElement2();
                        child.element.SetValue(name);
                        child.kind = 26;
                    }
                    break;
                case 26:
                    if (name.Equals(document.ValueTag))
                    {
                        child.kind = 27;
                    }
                    break;
                default:
                    break;
            }
            return child;
        }

        /// <summary>
        /// Runs when an item closes and acts on the parent, or for some kinds the grandparent,
        /// according to this state's kind. It then returns this state to the pool and gives back
        /// the parent, which becomes X12Document's current state.
        /// </summary>
        public X12ParseState Commit()
        {
            switch (kind)
            {
                case 3:
                    parent.loop.SetName(Value);
                    break;
                case 4:
                    // The text is parsed only when "UNA" plus it makes at least 8 characters, that
                    // is, at least five delimiter characters; shorter text leaves the delimiters
                    // unchanged. The set is left on the parent for X12Document.PopState to apply.
                    string una = "UNA" + Value;
                    if (una.Length >= 8)
                    {
                        DelimiterSet delimiters = new DelimiterSet();
                        EdifactSyntax.ParseUnaString(una, delimiters);
                        parent.Delimiters = delimiters;
                    }
                    break;
                case 9:
                    parent.loop.SetName(Value);
                    break;
                case 14:
                    parent.loop.SetName(Value);
                    break;
                // A segment typed Loop drops its loop and becomes kind 21, so its later children
                // are read as nested segment lists rather than fields. Any other type value is
                // ignored here.
                case 18:
                    if (Value.Equals("Loop"))
                    {
                        parent.loop = null;
                        parent.kind = 21;
                    }
                    break;
                case 19:
                    parent.loop.SetName(Value);
                    break;
                case 5:
                case 10:
                case 15:
                case 20:
                case 25:
                    // Each array item (29) adds a repetition when it closes. A field with more
                    // than one extra repetition therefore drops one before it joins the parent's
                    // loop.
                    if (field.GetExtraRepetitions() > 1)
                    {
                        field.RemoveRepetition();
                    }
                    parent.loop.AddSegment(field);
                    break;
                case 23:
                    parent.field.SetCurrentValue(Value);
                    break;
                case 27:
                    parent.element.SetName(Value);
                    break;
                case 26:
                    parent.field.AddItem(element);
                    break;
                case 24:
                    parent.kind = 25;
                    break;
                // An array item with a type child turns the whole field into kind 32. On commit
                // that field joins the loop without the repetition trim above.
                case 31:
                    parent.parent.kind = 32;
                    break;
                case 30:
                    parent.parent.field.SetCurrentValue(Value);
                    break;
                case 32:
                    parent.loop.AddSegment(field);
                    break;
                case 29:
                    parent.field.AddRepetition();
                    break;
                // Meta blocks and segment loops place their loop in the parent's Node for ReadNode
                // to collect. Kind 28 places it in its grandparent's Node instead.
                case 2:
                case 8:
                case 13:
                case 17:
                    parent.Node = loop;
                    break;
                case 28:
                    parent.parent.Node = loop;
                    break;
                // Closing a transaction set, group or interchange item produces a closing loop
                // only when the parent's Node is empty, so a loop that is already waiting is never
                // overwritten.
                case 12:
                    if (parent.Node == null)
                    {
                        parent.Node = CreateTransactionSetEnd();
                    }
                    break;
                case 7:
                    if (parent.Node == null)
                    {
                        parent.Node = CreateFunctionalGroupEnd();
                    }
                    break;
                case 1:
                    if (parent.Node == null)
                    {
                        parent.Node = CreateInterchangeEnd();
                    }
                    break;
                default:
                    break;
            }
            // The state is cleared into the pool before the parent is returned, so no reference to
            // it may be kept after Commit.
            ReturnToPool(this);
            return parent;
        }

        private EdiLoop CreateTransactionSetEnd()
        {
            EdiLoop end = new EdiLoop();
            end.SetName("/TransactionSet");
            return end;
        }

        private EdiLoop CreateFunctionalGroupEnd()
        {
            EdiLoop end = new EdiLoop();
            end.SetName("/FunctionalGroup");
            return end;
        }

        private EdiLoop CreateInterchangeEnd()
        {
            EdiLoop end = new EdiLoop();
            end.SetName("/Interchange");
            return end;
        }

        /// <summary>
        /// kind selects the rule used in Advance and Commit. loop, field and element hold the
        /// object being built for this item, and only the root's pool is used.
        /// </summary>
        private int kind = 0;
        private X12ParseState parent = null;
        private X12ParseState root = null;
        private EdiLoop loop = null;
        private RepeatingFieldState field = null;
        private EdiElement2 element = null;
        private ItemList pool = null;
        private X12Document document = null;
        /// <summary>
        /// Name is the item name set by Advance, and Value is set through X12Document.SetValue and
        /// read in Commit. Node and Delimiters carry results up to X12Document.
        /// </summary>
        public string Name = "";
        public string Value = "";
        public EdiLoop Node = null;
        public DelimiterSet Delimiters = null;

        public X12ParseState()
        {
        }
    }
}
