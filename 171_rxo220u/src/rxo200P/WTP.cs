/*
 * Wraps an egs component, created in the constructor with a fixed set of defaults, behind plain
 * setter and action methods, and relays the component's events back to an optional WPP listener.
 * Every setter and action calls one component method and rethrows any eAA as HVM, so callers see a
 * single exception type for component failures. The event methods are virtual, letting subclasses
 * such as WTM.Client replace the forwarding, and each does nothing while no listener is set.
 * Dispose releases the component and leaves the field null.
 */
using System;
using System.IO;

namespace rxo200P
{
    internal class WTP : WTT, kU, IDisposable
    {
        /// <summary>
        /// Both shorter constructors chain down to the three-argument one, passing null for the
        /// missing arguments.
        /// </summary>
        public WTP() : this((WPP)null)
        {
        }

        public WTP(WPP listener) : this(listener, null)
        { 
        }

        private egs component = null;
        private WPP listener = null;

        /// <summary>
        /// A null owner makes this object its own owner when the component is built. Any eAA raised
        /// during setup is swallowed, so construction does not fail on it; if the egs constructor
        /// itself throws, component stays null.
        /// </summary>
        public WTP(WPP listener, object owner)
        {
            this.listener = listener;
            try
            {
                component = new egs(this, owner == null ? this : owner);
                component.eP("");
                component.TM("");
                component.ed(false);
                component.eR(true);
                component.eu("");
                component.ev("");
                component.TD("");
                component.eg("");
                // These initial numeric values are the same properties later set through r (Jd), d
                // (uv) and t (ey); WTM passes its own values through those setters after
                // construction.
                component.Jd(3);
                component.uv(60);
                component.ey(0);
                component.et("");
            }
            catch (eAA)
            {
            }
        }

        /// <summary>
        /// Calling it again does nothing, because component is cleared after the first disposal.
        /// </summary>
        public void Dispose()
        {
            bool open = component != null;
            if (open)
            {
                component.Dispose();
                component = null;
            }
        }

        /// <summary>
        /// Replaces the listener that receives every forwarded event; passing null stops
        /// forwarding.
        /// </summary>
        public void c(WPP listener)
        {
            this.listener = listener;
        }

        /// <summary>
        /// Ou, iN, X(int) and iO all read the list returned by eI(): Ou gives its count, and the
        /// others cast one entry to egi by index, so an index must stay below Ou().
        /// </summary>
        public int Ou()
        {
            int count = component.eI().Count;
            return count;
        }

        public string iN(int index)
        {
            string value = ((egi)component.eI()[index]).g();
            return value;
        }

        public string X(int index)
        {
            string value = ((egi)component.eI()[index]).d();
            return value;
        }

        public bool iO(int index)
        {
            bool value = ((egi)component.eI()[index]).X();
            return value;
        }

        public void OT()
        {
            try
            {
                component.gJ(new egL());
            }
            catch (eAA e)
            {
                throw new HVM(e);
            }
        }

        /// <summary>
        /// iv, iu, iT, ix and iS configure the object returned by TQ() rather than the component
        /// itself.
        /// </summary>
        public void iv(int value)
        {
            try
            {
                component.TQ().W(value);
            }
            catch (eAA e)
            {
                throw new HVM(e);
            }
        }

        public void iu(string value)
        {
            try
            {
                component.TQ().g(value);
            }
            catch (eAA e)
            {
                throw new HVM(e);
            }
        }

        public void iT(string value)
        {
            try
            {
                component.TQ().s(value);
            }
            catch (eAA e)
            {
                throw new HVM(e);
            }
        }

        public void ix(int value)
        {
            try
            {
                component.TQ().t(value);
            }
            catch (eAA e)
            {
                throw new HVM(e);
            }
        }

        public void iS(string value)
        {
            try
            {
                component.TQ().X(value);
            }
            catch (eAA e)
            {
                throw new HVM(e);
            }
        }

        /// <summary>
        /// I, Oy, s and Oa overwrite the string properties eu, ev, TD and eg that the constructor
        /// set to empty.
        /// </summary>
        public void I(string value)
        {
            try
            {
                component.eu(value);
            }
            catch (eAA e)
            {
                throw new HVM(e);
            }
        }

        public void Oy(string value)
        {
            try
            {
                component.ev(value);
            }
            catch (eAA e)
            {
                throw new HVM(e);
            }
        }

        public void s(string value)
        {
            try
            {
                component.TD(value);
            }
            catch (eAA e)
            {
                throw new HVM(e);
            }
        }

        public void Oa(string value)
        {
            try
            {
                component.eg(value);
            }
            catch (eAA e)
            {
                throw new HVM(e);
            }
        }

        public void e(int value)
        {
            try
            {
                component.gS(value);
            }
            catch (eAA e)
            {
                throw new HVM(e);
            }
        }

        public void OD(string value)
        {
            try
            {
                component.JW(new eqk(value));
            }
            catch (eAA e)
            {
                throw new HVM(e);
            }
        }

        /// <summary>
        /// The array is cloned before being handed over, so later changes by the caller do not
        /// reach the component; a null array is passed on as null.
        /// </summary>
        public void OD(byte[] value)
        {
            try
            {
                component.JW(new eqk(value != null ? (byte[])value.Clone() : null));
            }
            catch (eAA e)
            {
                throw new HVM(e);
            }
        }

        /// <summary>
        /// Wraps the four values in an eqk and passes it to TH, whereas OD passes its eqk to JW.
        /// </summary>
        public void Hv(int storeType, string store, string password, string subject)
        {
            try
            {
                component.TH(new eqk(storeType, store, password, subject));
            }
            catch (eAA e)
            {
                throw new HVM(e);
            }
        }

        public void r(int value)
        {
            try
            {
                component.Jd(value);
            }
            catch (eAA e)
            {
                throw new HVM(e);
            }
        }

        /// <summary>
        /// Maps a mode name to the number passed to r, ignoring case: "Implicit" becomes "IMPLICIT"
        /// and calls r(1). A null or unrecognized name throws eAA inside the try, so the caller
        /// receives it as HVM like any component failure.
        /// </summary>
        public void h(string value)
        {
            try
            {
                bool missing = value == null;
                if (missing)
                {
                    throw new eAA("The Enum string value can't be null.");
                }

                switch (value.ToUpper())
                {
                    case "AUTOMATIC":
                        r(0);
                        return;
                    case "IMPLICIT":
                        r(1);
                        return;
                    case "EXPLICIT":
                        r(2);
                        return;
                    case "NONE":
                        r(3);
                        return;
                }

                throw new eAA("The Enum string value '" + value + "' is invalid.");
            }
            catch (eAA e)
            {
                throw new HVM(e);
            }
        }

        public void d(int value)
        {
            try
            {
                component.uv(value);
            }
            catch (eAA e)
            {
                throw new HVM(e);
            }
        }

        public void t(int value)
        {
            try
            {
                component.ey(value);
            }
            catch (eAA e)
            {
                throw new HVM(e);
            }
        }

        public void A(string value)
        {
            try
            {
                component.et(value);
            }
            catch (eAA e)
            {
                throw new HVM(e);
            }
        }

        /// <summary>
        /// Casts the component to ekT and returns whatever its t method gives for the setting
        /// string; WTM passes a key=value text here.
        /// </summary>
        public string OR(string setting)
        {
            try
            {
                return ((ekT)component).t(setting);
            }
            catch (eAA e)
            {
                throw new HVM(e);
            }
        }

        /// <summary>
        /// Ox, OS, X() and U() each trigger one argument-free component action (U, TL, n and A
        /// respectively); WTM calls OS from its OO.
        /// </summary>
        public void Ox()
        {
            try
            {
                component.U();
            }
            catch (eAA e)
            {
                throw new HVM(e);
            }
        }

        public void OS()
        {
            try
            {
                component.TL();
            }
            catch (eAA e)
            {
                throw new HVM(e);
            }
        }

        public void X()
        {
            try
            {
                component.n();
            }
            catch (eAA e)
            {
                throw new HVM(e);
            }
        }

        public void U()
        {
            try
            {
                component.A();
            }
            catch (eAA e)
            {
                throw new HVM(e);
            }
        }

        /// <summary>
        /// The Stream is cast to ePN, so a stream of any other type fails with
        /// InvalidCastException, which the eAA catch does not turn into HVM; U(Stream) behaves the
        /// same way.
        /// </summary>
        public void V(Stream stream)
        {
            try
            {
                component.k((ePN)stream);
            }
            catch (eAA e)
            {
                throw new HVM(e);
            }
        }

        public void U(Stream stream)
        {
            try
            {
                component.I((ePN)stream);
            }
            catch (eAA e)
            {
                throw new HVM(e);
            }
        }

        public void Oz()
        {
            try
            {
                component.Q();
            }
            catch (eAA e)
            {
                throw new HVM(e);
            }
        }

        /// <summary>
        /// Each event method below forwards its arguments unchanged to the matching listener method
        /// and drops the event when no listener is set.
        /// </summary>
        public virtual void aP(string name, int code, string text)
        {
            bool present = listener != null;
            if (present)
            {
                listener.q(name, code, text);
            }
        }

        public virtual void j(string name, string permissions, bool isDirectory, long size, string time)
        {
            bool present = listener != null;
            if (present)
            {
                listener.HH(name, permissions, isDirectory, size, time);
            }
        }

        public virtual void OE(int direction)
        {
            bool present = listener != null;
            if (present)
            {
                listener.b(direction);
            }
        }

        public virtual void Gb(int code, string description)
        {
            bool present = listener != null;
            if (present)
            {
                listener.K(code, description);
            }
        }

        public virtual void GL(int level, string message)
        {
            bool present = listener != null;
            if (present)
            {
                listener.GS(level, message);
            }
        }

        /// <summary>
        /// The accept array lets the listener report its decision by writing accept[0]; with no
        /// listener the array is left as it was.
        /// </summary>
        public virtual void H(byte[] cert, string subject, string issuer, string status, bool[] accept)
        {
            bool present = listener != null;
            if (present)
            {
                listener.w(cert, subject, issuer, status, accept);
            }
        }

        public virtual void D(string line)
        {
            bool present = listener != null;
            if (present)
            {
                listener.K(line);
            }
        }

        public virtual void OG(int direction)
        {
            bool present = listener != null;
            if (present)
            {
                listener.N(direction);
            }
        }

        public virtual void Hu(int direction, long bytes, int percent, byte[] text)
        {
            bool present = listener != null;
            if (present)
            {
                listener.w(direction, bytes, percent, text);
            }
        }
    }
}
