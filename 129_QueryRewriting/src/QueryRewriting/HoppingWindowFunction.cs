/*
 * Turns a call into a hopping window over rows. Construction rewrites the call so its first
 * argument becomes the column's name as a string literal. BindRow reads the window size and step
 * from the next arguments. CombineRowValues keeps the newest SlidingWindowState and starts a new
 * one each time that state reports step rows, linking it to older states that are still open.
 * Until BindRow runs, size and step keep their default of 1.
 */
using System;
namespace QueryRewriting
{
    internal class HoppingWindowFunction : WindowFunctionBase
    {
        /// <summary>
        /// Newest window state; null until the first row is combined, then replaced each time a new
        /// window starts.
        /// </summary>
        private SlidingWindowState state;
        private int windowSize = 1;
        private int windowStep = 1;
        private int maxArguments = 4;
        /// <summary>
        /// Checks the raw call and returns the call handed to the base constructor. Example:
        /// HoppingWindow(price, 10, 5) becomes HoppingWindow('price', 10, 5). A first argument that
        /// is itself a call passes unchanged only when its name matches Duration. Any other shape
        /// throws.
        /// </summary>
        private static Call NormalizeArguments(Call call, int argumentLimit)
        {
            ItemList<Expression> arguments = call.I();
            if (arguments == null || arguments.V() > argumentLimit || arguments.V() < 1)
            {
                throw new Exception("Wrong parameters in function " + ((ColumnReference2)call).GetName());
            }
            Expression first = arguments.d(0);
            if (!(first is ColumnReference2))
            {
                throw new Exception("Wrong parameters in function " + ((ColumnReference2)call).GetName());
            }
            string name = ((ColumnReference2)first).GetName();
            if (first is Call)
            {
                if (NameHelper.O(name, "Duration"))
                {
                    return call;
                }
                throw new Exception("Wrong parameters in function " + ((ColumnReference2)call).GetName());
            }
            if (arguments.V() < 2)
            {
                throw new Exception("Wrong parameters in function " + ((ColumnReference2)call).GetName());
            }
            ItemList<Expression> normalized = new ItemList<Expression>();
            normalized.Add(new Literal(LiteralKind.String, name));
            // The count was already capped at argumentLimit, so this copies every remaining
            // argument in order.
            for (int index = 1; index < argumentLimit && index < arguments.V(); index++)
            {
                normalized.Add(arguments.d(index));
            }
            return new Call(((ColumnReference2)call).GetName(), normalized);
        }
        public HoppingWindowFunction(Call call, QueryNode parent) : this(call, parent, 4, "HoppingWindow") { }
        /// <summary>
        /// Normalization runs before the base constructor, so the base stores the rewritten call.
        /// </summary>
        protected HoppingWindowFunction(Call call, QueryNode parent, int argumentLimit, string name) : base(NormalizeArguments(call, argumentLimit), name, parent)
        {
            this.maxArguments = argumentLimit;
        }
        protected override Column BindRow(QueryContext2 context)
        {
            Column column = base.BindRow(context);
            QuerySource argument = this.fh().ai(1);
            if (!argument.fZ() || argument.fM())
            {
                throw new Exception("Wrong " + vN() + " parameter value");
            }
            windowSize = (int)argument.fU();
            // When Yq() reports 2 there is no step argument, so the step equals the size and the
            // windows do not overlap.
            if (this.fh().Yq() == 2)
            {
                windowStep = windowSize;
            }
            else
            {
                argument = this.fh().ai(2);
                if (!argument.fZ() || argument.fM())
                {
                    throw new Exception("Wrong " + vN() + " parameter value");
                }
                windowStep = (int)argument.fU();
            }
            // Keeps 1 <= step <= size. Size 10 with step 5 passes; step 0 or step 12 throws.
            if (windowSize <= 0 || windowStep > windowSize || windowStep < 1)
            {
                throw new Exception("Wrong " + vN() + " parameter value");
            }
            return column;
        }
        /// <summary>
        /// Advance returns true once per state, when it reaches step rows. With step 2, new states
        /// start on rows 1, 3, 5 and so on. The first row creates the first state without advancing
        /// it.
        /// </summary>
        protected override IWindowValue CombineRowValues(CacheList<IWindowValue> values, object key)
        {
            if (state == null || state.Advance(key))
            {
                state = new SlidingWindowState(null, windowSize, windowStep, state);
            }
            return state;
        }
        protected override IWindowValue CombineFinalValues(CacheList<IWindowValue> values)
        {
            IWindowValue value = null;
            return value;
        }
        /// <summary>
        /// One window in a chain. count tracks Advance calls, previous links to an older window
        /// that is still open, and emitted lets the new-window signal fire only once.
        /// </summary>
        public sealed class SlidingWindowState : WindowRowBase
        {
            private SlidingWindowState previous;
            private object key;
            private int size;
            private int step;
            private bool emitted;
            private int count = 0;
            public SlidingWindowState(object windowKey, int windowSize, int windowStep, SlidingWindowState previousState)
            {
                this.key = windowKey;
                size = windowSize;
                step = windowStep;
                // A finished or absent predecessor is not linked, so the chain holds only open
                // windows.
                this.previous = previousState == null || previousState.IsFinished() ? null : previousState;
            }
            private bool IsComplete(object value)
            {
                bool complete = this.count >= size;
                return complete;
            }
            private bool ShouldEmit(object value)
            {
                bool emit = !emitted && this.count >= step;
                if (emit)
                {
                    emitted = true;
                }
                bool result = emit;
                return result;
            }
            private bool ShouldDetach(object value)
            {
                // With step equal to size the threshold is 0, so the older window is unlinked on
                // the first Advance. With size 4 and step 2 it is unlinked after two rows.
                bool detach = this.count >= size - step;
                return detach;
            }
            public override int GetDepth()
            {
                int depth = previous == null ? 1 : previous.GetDepth() + 1;
                return depth;
            }
            public override IFrameNode GetNodeAt(int index)
            {
                IFrameNode node = index == 0 ? this : previous == null ? null : previous.GetNodeAt(index - 1);
                return node;
            }
            /// <summary>
            /// Advances older windows first so they can finish. Then it finishes this window at
            /// size rows, unlinks the predecessor at size - step rows, and reports whether step
            /// rows have just been reached for the first time.
            /// </summary>
            public bool Advance(object value)
            {
                this.count++;
                if (previous != null)
                {
                    previous.Advance(value);
                }
                if (IsComplete(value))
                {
                    MarkFinished();
                }
                if (ShouldDetach(value))
                {
                    previous = null;
                }
                bool status = ShouldEmit(value);
                return status;
            }
            /// <summary>
            /// Finishing cascades down the chain and drops the link, so older windows end once a
            /// newer one does.
            /// </summary>
            public override void MarkFinished()
            {
                base.MarkFinished();
                if (previous != null)
                {
                    previous.MarkFinished();
                }
                previous = null;
            }
        }
    }
}
