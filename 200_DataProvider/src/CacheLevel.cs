/*
 * An abstract tree node over a wrapped source that holds child producers, an owner value and a
 * schema row. When rows are dispatched, each child produces into the reducer in list order, and
 * only then is this node reduced together with its owner. Apply first writes table references: the
 * length of the Continue chain plus the entries collected from the schema row. It then visits
 * nested levels bottom-up, with children before their parent and depth rising by one per level.
 * Finally it sets the deferred flag.
 */
namespace DataProvider
{
    using System;

    abstract class CacheLevel<TOwner> : WrappedSourceBase<TOwner>
    {
        /// <summary>
        /// Every child is dispatched, but only children that are themselves CacheLevel nodes take
        /// part in VisitTree.
        /// </summary>
        private RecordList2<IProducer<TOwner>> children;

        private ColumnSchemaRow context;

        private TOwner owner;

        protected CacheLevel(TOwner owner, ColumnSchemaRow context, IProducer<TOwner> source) : base(source)
        {
            children = new RecordList2<IProducer<TOwner>>();
            this.context = context;
            this.owner = owner;
        }

        private QualifiedName CreateOwnEntry()
        {
            QualifiedName entry = CreateEntryFor(this.GetContext());
            return entry;
        }

        internal TOwner GetOwner()
        {
            TOwner result = owner;
            return result;
        }

        public RecordList2<IProducer<TOwner>> GetChildren()
        {
            RecordList2<IProducer<TOwner>> result = children;
            return result;
        }

        public ColumnSchemaRow GetContext()
        {
            ColumnSchemaRow result = context;
            return result;
        }

        /// <summary>
        /// Counts the producers reachable through Continue, excluding this node. If Continue gives
        /// A, A gives B and B gives null, the loop runs twice and returns 2. A null first Continue
        /// returns 0.
        /// </summary>
        protected int CountChain()
        {
            int count = 0;
            IProducer<TOwner> producer = Continue();
            while (producer != null)
            {
                producer = producer.Continue();
                count++;
            }

            return count;
        }

        /// <summary>
        /// Called once per level after all nested levels below it have been visited. The root of
        /// Apply is at depth 0.
        /// </summary>
        protected abstract void Visit(int depth, IEmitContext emitContext);

        protected void ClearChildren()
        {
            // Any exception thrown by ResetChildren is caught and discarded, so callers of
            // ClearChildren never see it.
            try
            {
                ResetChildren(children);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The default empties the list in place; overrides decide how children are reset.
        /// </summary>
        protected virtual void ResetChildren(RecordList2<IProducer<TOwner>> list)
        {
            list.Clear();
        }

        protected override void DispatchRows<TValue>(IReducer<TValue, TOwner> reducer)
        {
            ItemEnumerator<IProducer<TOwner>> enumerator = GetChildren().CreateEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    IProducer<TOwner> child = enumerator.Current;
                    child.Produce<TValue>(reducer);
                }
            }
            finally
            {
                // The finally block disposes the enumerator even when a child's Produce throws.
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }

            // Runs only after every child has produced, so this node is reduced last.
            reducer.Reduce2222(this, GetOwner());
        }

        public void Apply(IEmitContext emitContext)
        {
            WriteEntries(emitContext);
            VisitTree(0, emitContext);
            // Set only after the entries are written and the whole tree is visited.
            emitContext.SetDeferredFlag(true);
        }

        public void WriteEntries(IEmitContext emitContext)
        {
            RecordList2<QualifiedName> entries = CollectEntries(emitContext, this.GetContext());
            emitContext.SetTableRefs(this.CountChain(), entries);
        }

        private void VisitTree(int depth, IEmitContext emitContext)
        {
            ItemEnumerator<IProducer<TOwner>> enumerator = GetChildren().CreateEnumerator();
            try
            {
                while (enumerator.MoveNext())
                {
                    IProducer<TOwner> child = enumerator.Current;
                    // Other producers are skipped here and add nothing to the visit.
                    CacheLevel<TOwner> level = child as CacheLevel<TOwner>;
                    if (level != null)
                    {
                        level.VisitTree(depth + 1, emitContext);
                    }
                }
            }
            finally
            {
                if (enumerator != null)
                {
                    ((IDisposable)enumerator).Dispose();
                }
            }

            Visit(depth, emitContext);
        }

        /// <summary>
        /// The default ignores both arguments and builds the entry from this node's own schema row.
        /// A null entry is left out, so the list may be empty.
        /// </summary>
        protected virtual RecordList2<QualifiedName> CollectEntries(IEmitContext emitContext, ColumnSchemaRow node)
        {
            RecordList2<QualifiedName> entries = new RecordList2<QualifiedName>();
            QualifiedName entry = CreateOwnEntry();
            if (entry != null)
            {
                entries.Add(entry);
            }

            return entries;
        }

        protected virtual QualifiedName CreateEntryFor(ColumnSchemaRow node)
        {
            // The default takes the entry from the row's GX().
            QualifiedName entry = node.GX();
            return entry;
        }
    }
}
