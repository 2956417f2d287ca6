/*
 * Writes JSON text step by step into a kop buffer, returned by c and reset by N. S and t write
 * array brackets, r and E object braces, and p one property with its value. first tracks whether
 * the next item needs a leading comma, and levels records for each r whether it wrote a brace so
 * the matching E writes a closing brace only then.
 */
using System;
namespace dbo220V 
{
    internal sealed class aoR
    {
        private kop json;
        private bool first;
        /// <summary>
        /// True right after r writes an opening brace, so r can fold the next special name into
        /// that object instead of opening another.
        /// </summary>
        private bool justOpened;
        private FU levels;
        public aoR ()
        {
            this.json = new kop();
            first = true;
            this.justOpened = false;
            levels = new FU();
        }
        public string c ()
        {
            string result = this.json.ToString();
            return result;
        }
        public void N ()
        {
            first = true;
            this.json.S(0);
            this.justOpened = false;
            levels.t();
        }
        public void S (string name)
        {
            bool flag = first;
            if (!flag)
            {
                this.json.nC(",");
            }
            flag = name == null;
            if (!flag)
            {
                this.json.nC("\"").nC(name).nC("\":");
            }
            this.json.nC("[");
            first = true;
            this.justOpened = false;
        }
        public void t ()
        {
            this.json.nC("]");
            first = false;
            this.justOpened = false;
        }
        public void r (string name)
        {
            // A name for which aob.r is true, arriving directly after an opening brace, writes
            // nothing and records 0; any other call writes a comma if needed, the name unless it
            // is null or special, and an opening brace, then records 1.
            bool special = name != null && aob.r(name);
            bool flag = !this.justOpened || !special;
            if (!flag)
            {
                levels.w(0);
                this.justOpened = false;
            }
            else
            {
                levels.w(1);
                this.justOpened = true;
                flag = first;
                if (!flag)
                {
                    this.json.nC(",");
                }
                flag = name == null || aob.r(name);
                if (!flag)
                {
                    this.json.nC("\"").nC(name).nC("\":");
                }
                this.json.nC("{");
                first = true;
            }
        }
        public void E ()
        {
            // Pairs with r: only a recorded 1 produces a closing brace, so folded objects leave no
            // extra brace.
            bool flag = !(levels.k() == 1);
            if (!flag)
            {
                this.json.nC("}");
                first = false;
                this.justOpened = false;
            }
        }
        public void p (string name, apg type, object value)
        {
            // After an opening brace p("a", ...) writes no comma, and a following p("b", ...)
            // writes a comma before "b":.
            bool flag = first;
            if (!flag)
            {
                this.json.nC(",");
            }
            first = false;
            this.justOpened = false;
            flag = name == null;
            if (!flag)
            {
                this.json.nC("\"").nC(name).nC("\":");
            }
            // Null type or null value writes null; binary goes through Uv.od inside quotes, with
            // null written if that fails; strings go through Uv.sq; other values are written
            // unquoted with ToString.
            flag = type != apg.Null && value != null;
            if (!flag)
            {
                this.json.nC("null");
            }
            else
            {
                flag = !(type == apg.Binary);
                if (!flag)
                {
                    try
                    {
                        this.json.nC("\"").nC(Uv.od((byte[])value)).nC("\"");
                    }
                    catch (Exception )
                    {
                        this.json.nC("null");
                    }
                }
                else
                {
                    flag = !(type == apg.String);
                    if (!flag)
                    {
                        Uv.sq(value.ToString(), true, this.json);
                    }
                    else
                    {
                        this.json.nC(value.ToString());
                    }
                }
            }
        }
    }
}
