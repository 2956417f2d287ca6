/*
 * Keeps an enabled flag, false until SetEnabled, that switches how ResolveRecord and HasContent
 * work, plus static helpers that copy a TypeRegistry under lowercased keys.
 */
using System;

namespace App.Labels
{
    class RecordHelper
    {

        private bool enabled = false;

        protected internal void SetEnabled(bool a)
        {
            enabled = a;
        }

        protected internal bool IsEnabled()
        {
            return enabled;
        }
        /// <summary>
        /// Fills a new registry and leaves a unchanged; each key is lowercased and paired with a.F
        /// for the original key, so Name and NAME both become name.
        /// </summary>
        protected internal static TypeRegistry<string, Value> LowerKeys2(TypeRegistry<string, Value> a)
        {
            TypeRegistry<string, Value> b = new TypeRegistry<string, Value>();
            KeyEnumerator c = a.k();
            while (c.bs())
            {
                string d = (string)c.bh();
                b.k(d.ToLower(), a.F(d));
            }
            return b;
        }

        protected internal static TypeRegistry<string, ListValue<string>> LowerKeys(TypeRegistry<string, ListValue<string>> a)
        {
            TypeRegistry<string, ListValue<string>> b = new TypeRegistry<string, ListValue<string>>();
            KeyEnumerator c = a.k();
            while (c.bs())
            {
                string d = (string)c.bh();
                b.k(d.ToLower(), a.F(d));
            }
            return b;
        }

        protected internal IRecordReader ResolveRecord(IRequestContext a, IRecordReader b)
        {
            FieldMap c = null;
            if (enabled)
            {
                // Read from the incoming record before b is reassigned below, after which it can
                // no longer be reached.
                c = (FieldMap)b.bK();
            }
            // The returned record always comes from a.bL(); the argument only supplies c, and is
            // ignored when the flag is off.
            b = a.bL();
            if (enabled)
            {
                b.vj(true);
                b.vO(c);
            }
            return b;
        }

        protected internal bool HasContent(IRecordReader a)
        {
            bool b = false;
            if (enabled)
            {
                // When enabled, content means c.r() above zero; otherwise a non-empty a.bv().
                RecordSet c = (RecordSet)a.bm();
                if (c.r() > 0)
                {
                    b = true;
                }
            }
            else
            {
                if (a.bv().Length > 0)
                {
                    b = true;
                }
            }
            return b;
        }
    }
}
