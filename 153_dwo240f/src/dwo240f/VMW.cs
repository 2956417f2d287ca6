/*
 * VMW returns rows from several files as one result. It keeps its progress in a tf object stored
 * under AggregateIterator, so later Exec calls continue from where the last one stopped. The first
 * call takes the file list from Q() and starts a VMB iterator on file 0. Each call pushes up to N
 * rows, copying every attribute and numbering rows in rows@next. The first row of each file is
 * checked against the table schema. A file whose rows fail to read or match is ended, reported
 * through b and skipped.
 */
using System;
using MelmeTro;
using System.Data.Common;

namespace dwo240f
{
    class VMW : VMJ, RSBOperation
    {
        public void Exec(RSBContext context)
        {
            o(context);

            gJE statestore = (gJE)context.GetObject("statestore");
            tf state = (tf)statestore.qY("AggregateIterator");

            if (state == null)
            {
                U();

                state = new tf();
                state.a = Q();

                // An empty file list returns before any state is stored, so the next call builds
                // the list again.
                if (state.a.Length == 0)
                {
                    return;
                }

                StartIterator(state);
                statestore.VT("AggregateIterator", state);
            }

            RSBIterator iterator = state.I;

            // While the iterator has no rows and files remain, the iterator is restarted on file
            // q. q only advances when that restart also has no rows.
            while (!iterator.HasNext() && state.q < state.a.Length)
            {
                iterator = StartIterator(state);

                if (!iterator.HasNext())
                {
                    state.q++;
                }
            }

            // The operation ends when q has passed the last file and the iterator has no more
            // rows.
            if (!(state.q < state.a.Length || iterator.HasNext()))
            {
                //done
                return;
            }

            // H counts the rows pushed in this call and is reset at the end. D keeps counting
            // across calls and files.
            while (iterator.HasNext() && state.H < N)
            {
                RSBItem output = context.GetOutputItem();
                output.UseVectorItem(true);
                output.ClearAttrs(null);

                RSBItem item = null;

                try
                {
                    item = iterator.Next();

                    // StartIterator sets T, so only the first row read from each file is
                    // validated.
                    if (state.T)
                    {
                        ValidateSchema(item);
                        state.T = false;
                    }
                }
                catch (Exception e)
                {
                    // A failure while reading or validating a row ends this call. SkipFailedFile
                    // moves on to the next file.
                    SkipFailedFile(state, iterator, e);
                    return;
                }

                string[] keys = item.ListAttrs();

                for (int i = 0; i < keys.Length; i++)
                {
                    string key = keys[i];
                    output.SetAttr(key, item.GetAttr(key));
                }

                // The postfix D++ stores the value before the increment, so the first row gets 0,
                // the next 1, and so on.
                output.SetAttr("rows@next", "" + state.D++);
                context.PushItem();
                state.H++;
            }

            // Fewer than N rows means the iterator ran out, so a new VMW continues on the same
            // stored state. b limits this nesting to 100 calls and then resets to 0 without
            // another call.
            if (state.H < N)
            {
                state.b++;

                if (state.b > 100)
                {
                    state.b = 0;
                }
                else
                {
                    context.Call(new VMW(), X);
                }
            }

            state.H = 0;
        }

        private void ValidateSchema(RSBItem item)
        {
            DDW[] columns = IO.U(dtn, dtp.b().uY());

            foreach (DDW column in columns)
            {
                string name = column.U();

                if (!item.GetKeyIndex().ContainsKey(name))
                {
                    throw VNJ.b("500", "File does not match schema.");
                }
            }

            int extraKeys = 0;

            if (item.GetKeyIndex().ContainsKey("rows@next"))
            {
                extraKeys++;
            }
            if (item.GetKeyIndex().ContainsKey("@AggregateKey"))
            {
                extraKeys++;
            }

            if (item.GetKeyIndex().Count - extraKeys != columns.Length)
            {
                throw VNJ.b("500", "File does not match schema.");
            }
        }

        /// <summary>
        /// Errors from End are ignored. b reports the file only while q still indexes one. If
        /// another file remains after q advances, an iterator is started on it and a new VMW is
        /// called through dtn.
        /// </summary>
        private void SkipFailedFile(tf state, RSBIterator iterator, Exception error)
        {
            try
            {
                iterator.End();
            }
            catch (Exception)
            {
            }

            if (state.q < state.a.Length)
            {
                b(state.a[state.q], LA.hx(error));
            }

            state.q++;

            if (state.q < state.a.Length)
            {
                StartIterator(state);
                dtn.Call(new VMW(), X);
            }
        }

        private RSBIterator StartIterator(tf state)
        {
            X.SetAttr("URI", state.a[state.q]);
            X.SetAttr("BASEURI", state.a[state.q]);
            X.SetAttr("@AggregateKey", "" + state.q);
            state.I = dtn.Iterate(new VMB(), X);
            state.I.SetOverflowPolicy(1);
            state.T = true;

            return state.I;
        }
        public string Info()
        {
            string info = null;
            return info;
        }

        public sealed class tf : IA
        {
            public RSBIterator I;
            public int H = 0;
            public int q = 0;
            public int b = 0;
            public int D = 0;
            public string[] a;
            public bool T;

            public void Ag()
            {
                I.End();
            }
        }
    }
}
