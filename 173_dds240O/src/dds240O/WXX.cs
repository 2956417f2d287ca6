/*
 * Parses segment text one character at a time with a four-state machine (tag, element, component,
 * repetition), builds WCz objects and passes each finished one to the WCI handler. P(WXC, char) is
 * the entry point: it handles the escape character, dispatches to the method for the current state
 * and records positions on the current segment. When pOG reports a segment end, it flushes the
 * last element, emits the segment and returns to tag state. All states share one StringBuilder of
 * pending text, which SetState clears.
 */
namespace dds240O
{
    using System.Text;
    internal class WXX : dOt
    {
        public WXX()
        {
            // Field initializers have already created delimiters and buffer, so Q can clear the
            // buffer here.
            Q();
            state = 0;
            escaped = false;
            current = null;
            last = null;
            definition = null;
            handler = null;
        }
        private int state;
        private WCz current;
        private WCz last;
        private bool escaped;
        private WRk definition;
        private WCI handler;
        private WXg delimiters = new WXg();
        private StringBuilder buffer = (new System.Text.StringBuilder());
        public void P(WCI e)
        {
            // Resets parse state before attaching the handler; last is also cleared here, unlike
            // in P().
            Q();
            handler = e;
            current = null;
            last = null;
            definition = null;
        }
        public void Y(WXg e)
        {
            (this.delimiters).Vj(e);
        }
        public virtual void pOe(WRk e)
        {
            definition = e;
        }
        public WCz a()
        {
            WCz e = last;
            return e;
        }
        public void P()
        {
            // Returns to tag state and drops current and definition but keeps last, so a() still
            // returns the most recently emitted segment.
            SetState(0);
            current = null;
            definition = null;
        }
        public void Q()
        {
            P();
        }
        public virtual void pLr()
        {
            // At end of input a partly parsed segment is emitted as it stands, without adding
            // pending buffer text.
            bool e = (!((current) == null));
            if (e)
            {
                U(current);
                P();
            }
        }
        public void T(WXC e, string f)
        {
            for (int i = 0; i < (f).Length; i++)
                P(e, f[i]);
        }
        public void P(WXC e, char f)
        {
            // The state before dispatch is kept in i so the character that just completed the tag
            // can be detected.
            int i = (state);
            bool l = (escaped);
            // A character after the escape character is buffered literally in any state and cannot
            // end anything.
            if (l)
            {
                (this.buffer).Append(f);
                escaped = false;
            }
            else
            {
                l = (!((f) == ((this.delimiters).E())));
                if (!l)
                    escaped = true;
                else
                {
                    switch (state)
                    {
                    case TagState:
                        bS(e, f);
                        break;
                    case ElementState:
                        pOV(f);
                        break;
                    case ComponentState:
                        ParseComponent(f);
                        break;
                    case RepetitionState:
                        ParseRepetition(f);
                        break;
                    }
                    l = (!((current) == null));
                    if (l)
                    {
                        // bY records a WCW built from e.H and e.b when this character moved the
                        // parser from tag to element state, or when it equals delimiters.P() or
                        // delimiters.k(); otherwise xB is called when it equals delimiters.m().
                        l = (((i != 0) || (state != 1)) && (((f != (this.delimiters).P())) && (!((f) == ((this.delimiters).k())))));
                        if (!l)
                            current.bY(new WCW(e.H, e.b));
                        else
                        {
                            l = (!((f) == ((this.delimiters).m())));
                            if (!l)
                                current.xB();
                        }
                    }
                    l = (!(pOG(f)));
                    if (!l)
                    {
                        l = (!((current) == null));
                        if (l)
                        {
                            // Pending text is flushed through m only in element state; in other
                            // states the buffered text is not added before the segment is emitted.
                            l = ((state != 1) || (!((this.buffer).Length > 0)));
                            if (!l)
                                m(f);
                            U(current);
                        }
                        // P() clears state, buffer and current, so the next character starts a new
                        // tag.
                        P();
                    }
                }
            }
        }
        public void k(WXC e, char f, WXj i)
        {
            (this.buffer).Append(f);
            string[] l;
            WCz r;
            // Text accumulates until '>', then i.g receives the whole buffer and may report a
            // message in l[0]. A null result with a non-empty message throws WIk 1099, and a null
            // result without a message drops the text; a non-null result is emitted and the parser
            // reset.
            bool s = (!((f) == '>'));
            if (!s)
            {
                l = (new string[1]);
                r = i.g(((this.buffer)).ToString(), l);
                WXH.td(this.buffer, 0);
                s = (!((r) == null));
                if (!s)
                {
                    s = ((((l[0]) == null)) || (!((((l[0])).Length) > 0)));
                    if (!s)
                        throw new WIk(1099, (l[0]));
                }
                else
                {
                    current = r;
                    U(current);
                    P();
                }
            }
        }
        public void o(WXC e, char f, WXI i)
        {
            (this.buffer).Append(f);
            string[] l;
            WCz r;
            bool s = (!((f) == '}'));
            // Same flow as k, but ending at '}' and delegating to i.Y.
            if (!s)
            {
                l = (new string[1]);
                r = i.Y(((this.buffer)).ToString(), l);
                WXH.td(this.buffer, 0);
                s = (!((r) == null));
                if (!s)
                {
                    s = ((((l[0]) == null)) || (!((((l[0])).Length) > 0)));
                    if (!s)
                        throw new WIk(1099, (l[0]));
                }
                else
                {
                    current = r;
                    U(current);
                    P();
                }
            }
        }
        protected internal virtual bool pOG(char e)
        {
            bool f = (((this.delimiters).Z(e)));
            return f;
        }
        protected internal virtual bool pOy(char e)
        {
            bool f = (((this.delimiters).h(e)));
            return f;
        }
        protected internal virtual void bS(WXC e, char f)
        {
            // In tag state whitespace is skipped unless it equals delimiters.k(), and a CR or LF
            // is also not buffered while the tag buffer is still empty.
            bool i = (!(WXH.U(f)) || ((f) == ((this.delimiters).k())));
            if (i)
            {
                i = (pOy(f));
                if (i)
                    bc(e, true);
                else
                {
                    i = ((((this.buffer).Length == 0) && (((f == '\r') || (f == '\n')))));
                    if (!i)
                        (this.buffer).Append(f);
                }
            }
        }
        protected internal virtual void bc(WXC e, bool f)
        {
            // Start position of the segment: e.b minus the tag length, minus one for the
            // terminating delimiter; with f false no delimiter was consumed, so one is added back.
            // With e.b at 10 and a 3-character tag this gives 6, or 7 when f is false.
            int i = (((e.b - (this.buffer).Length) - 1));
            bool l = (f);
            if (!l)
                i++;
            current = new WCz(e.H, i);
            current.o((this.buffer).ToString());
            h(current.h());
            l = (!((definition) == null));
            if (l)
                current.v(definition);
            SetState(1);
        }
        protected internal virtual void pOV(char e)
        {
            // Characters that neither bi nor h accepts are element text; either kind of delimiter
            // ends the element through m.
            bool f = ((((!((this.delimiters).bi(e))) && (!((this.delimiters).h(e))))));
            if (f)
                (this.buffer).Append(e);
            else
                m(e);
        }
        protected internal void m(char e)
        {
            bool f = (false);
            // The finished element is matched with current.Z at index current.s() - 1; a composite
            // follows either from a bi delimiter or from that WFR returning true from P().
            WFR i = current.Z(((current.s()) - 1));
            WCW l;
            bool r = ((this.delimiters).bi(e));
            if (r)
                f = true;
            else
            {
                r = (!((i) == null));
                if (r)
                    f = (i.P());
            }
            l = current.l();
            l.s(i);
            r = (f);
            if (r)
            {
                // State is assigned directly rather than through SetState, so the buffer survives
                // for ParseComponent to use.
                state = WXX.ComponentState;
                ParseComponent(e);
            }
            else
            {
                l.x((this.buffer).ToString());
                SetState(1);
            }
        }
        protected internal int R()
        {
            int e = ((this.buffer).Length);
            return e;
        }
        protected internal string J()
        {
            string e = ((this.buffer).ToString());
            return e;
        }
        protected internal int g()
        {
            int e = (state);
            return e;
        }
        protected internal WRk v()
        {
            WRk e = (definition);
            return e;
        }
        protected internal void o(WXO e)
        {
            bool f = (!((handler) == null));
            if (f)
            {
                handler.bM(e, current.h());
                f = (!((definition) == null));
                if (f)
                    current.v(definition);
            }
        }
        private void ParseComponent(char e)
        {
            WCg f;
            // Only characters accepted by g close a component; anything else is component text.
            bool i = (((this.delimiters).g(e)));
            if (i)
            {
                f = new WCg();
                f.o((this.buffer).ToString());
                // After the component is added, a bl character also starts repetition handling
                // with the same character while the buffer still holds the text. An h character
                // closes the element, and any other separator continues with the next component.
                current.a(f, (this.delimiters).h(e));
                i = (((this.delimiters).bl(e)));
                if (i)
                {
                    f.o("");
                    ParseRepetition(e);
                }
                else
                {
                    i = ((this.delimiters).h(e));
                    if (i)
                    {
                        current.bv(this.delimiters);
                        SetState(WXX.ElementState);
                    }
                    else
                        SetState(WXX.ComponentState);
                }
            }
            else
                (this.buffer).Append(e);
        }
        private void ParseRepetition(char e)
        {
            WCg f;
            bool i = (((this.delimiters).g(e)));
            if (i)
            {
                f = new WCg();
                f.o((this.buffer).ToString());
                current.bn(f);
                // An m character closes the repetition group: with h it returns to element state
                // after bv, otherwise bo is applied and components continue. Other separators
                // start the next repetition.
                i = ((this.delimiters).m(e));
                if (i)
                {
                    i = ((this.delimiters).h(e));
                    if (i)
                    {
                        current.bv(this.delimiters);
                        SetState(WXX.ElementState);
                    }
                    else
                    {
                        current.bo(this.delimiters);
                        SetState(WXX.ComponentState);
                    }
                }
                else
                    SetState(WXX.RepetitionState);
            }
            else
                (this.buffer).Append(e);
        }
        private void SetState(int e)
        {
            state = e;
            // Every state change clears both the escape flag and the buffer.
            escaped = false;
            WXH.td(this.buffer, 0);
        }
        protected internal void U(WCz e)
        {
            last = e;
            bool f = (!((handler) == null));
            if (f)
            {
                handler.pXz(e);
                handler.pXf(e);
            }
        }
        protected internal void h(string e)
        {
            bool f = (!((handler) == null));
            if (f)
                handler.pXI(e);
        }
        protected internal const int ComponentState = 2;
        protected internal const int RepetitionState = 3;
        protected internal const int ElementState = 1;
        protected internal const int TagState = 0;
    }
}
