/*
 * Wraps a Ybb component. The constructor sets initial values and ignores YKM, setters and one
 * action rethrow YKM as YSb, and message and progress callbacks forward to an optional YSd
 * listener. Several setters act on the object returned by component.j() rather than on the
 * component itself. Two overloads hand a new WOE to component.u. Byte input reaches component.q
 * either directly or as text encoded with YRK.K. Dispose nulls the component, so no call may
 * follow it.
 */
using System;
namespace ruo200u
{
    internal class YSl : Ybl, System.IDisposable
    {
        private Ybb component = null;
        private YSd listener = null;
        public YSl()
        : this(null)
        {
        }
        public YSl(YSd owner)
        : this(owner, null)
        {
        }
        public YSl(YSd owner, object source)
        {
            listener = owner;
            try
            {
                // e(2) sets the member that M(int) changes later. q starts as an empty array, the
                // input later set by e(byte[]) or i(string).
                component = new Ybb(this, source == null ? this : source);
                component.e(2);
                component.H(new byte[0]);
                component.M(new byte[0]);
                component.G("");
                component.q(new byte[0]);
                component.i("");
                component.R(false);
                component.L(false);
                component.j(false);
                component.W(false);
            }
            catch (YKM)
            {
            }

        }
        public void Dispose()
        {
            bool disposed = component == null;
            if (!disposed)
            {
                component.Dispose();
                component = null;
            }

        }
        /// <summary>
        /// Passes a WOE built with no arguments to component.u.
        /// </summary>
        public void M()
        {
            try
            {
                component.u(new WOE());
            }
            catch (YKM error)
            {
                throw new YSb(error);
            }

        }
        /// <summary>
        /// Builds a WOE from the four values and hands it to component.u, the same path M() uses.
        /// </summary>
        public void S(int storeType, string store, string storePassword, string subject)
        {
            try
            {
                component.u(new WOE(storeType, store, storePassword, subject));
            }
            catch (YKM error)
            {
                throw new YSb(error);
            }

        }
        /// <summary>
        /// The encoded string goes through YKd.Hi first, and the result is passed to K on
        /// component.j().
        /// </summary>
        public void S(string encoded)
        {
            try
            {
                component.j().K(YKd.Hi(encoded));
            }
            catch (YKM error)
            {
                throw new YSb(error);
            }

        }
        public void p(string value)
        {
            try
            {
                component.j().F(value);
            }
            catch (YKM error)
            {
                throw new YSb(error);
            }

        }
        /// <summary>
        /// Takes the numeric code directly; F(string) maps names onto the codes used here.
        /// </summary>
        public void K(int storeType)
        {
            try
            {
                component.j().p(storeType);
            }
            catch (YKM error)
            {
                throw new YSb(error);
            }

        }
        /// <summary>
        /// Case-insensitive lookup through ToUpper: 21 names map to 0 to 20, and "AUTO" maps to 99;
        /// for example, "pfxblob" gives 3. A null or unknown name raises YKM inside the try and
        /// surfaces as YSb. A YSb from K passes the catch because it is not a YKM.
        /// </summary>
        public void F(string storeTypeName)
        {
            try
            {
                bool hasName = !(storeTypeName == null);
                if (!hasName)
                {
                    throw new YKM("The Enum string value can\'t be null.");
                }

                switch (storeTypeName.ToUpper())
                {
                case "USER":
                    this.K(0);
                    break;
                case "MACHINE":
                    this.K(1);
                    break;
                case "PFXFILE":
                    this.K(2);
                    break;
                case "PFXBLOB":
                    this.K(3);
                    break;
                case "JKSFILE":
                    this.K(4);
                    break;
                case "JKSBLOB":
                    this.K(5);
                    break;
                case "PEMKEY_FILE":
                    this.K(6);
                    break;
                case "PEMKEY_BLOB":
                    this.K(7);
                    break;
                case "PUBLIC_KEY_FILE":
                    this.K(8);
                    break;
                case "PUBLIC_KEY_BLOB":
                    this.K(9);
                    break;
                case "SSHPUBLIC_KEY_BLOB":
                    this.K(10);
                    break;
                case "P7BFILE":
                    this.K(11);
                    break;
                case "P7BBLOB":
                    this.K(12);
                    break;
                case "SSHPUBLIC_KEY_FILE":
                    this.K(13);
                    break;
                case "PPKFILE":
                    this.K(14);
                    break;
                case "PPKBLOB":
                    this.K(15);
                    break;
                case "XMLFILE":
                    this.K(16);
                    break;
                case "XMLBLOB":
                    this.K(17);
                    break;
                case "JWKFILE":
                    this.K(18);
                    break;
                case "JWKBLOB":
                    this.K(19);
                    break;
                case "SECURITY_KEY":
                    this.K(20);
                    break;
                case "AUTO":
                    this.K(99);
                    break;
                default:
                    throw new YKM("The Enum string value \'" + storeTypeName + "\' is invalid.");
                }

            }
            catch (YKM error)
            {
                throw new YSb(error);
            }

        }
        public void N(string value)
        {
            try
            {
                component.j().N(value);
            }
            catch (YKM error)
            {
                throw new YSb(error);
            }

        }
        /// <summary>
        /// Reads through component.j() without catching YKM.
        /// </summary>
        public string W()
        {
            string value = component.j().NP();
            return value;
        }
        public void M(int value)
        {
            try
            {
                component.e(value);
            }
            catch (YKM error)
            {
                throw new YSb(error);
            }

        }
        /// <summary>
        /// Getter with no YKM handling.
        /// </summary>
        public byte[] G()
        {
            byte[] data = component.T();
            return data;
        }
        public void e(byte[] data)
        {
            try
            {
                component.q(data);
            }
            catch (YKM error)
            {
                throw new YSb(error);
            }

        }
        /// <summary>
        /// The text is converted by YRK.K using component.G(), then takes the same path as
        /// e(byte[]).
        /// </summary>
        public void i(string text)
        {
            try
            {
                component.q(YRK.K(text, component.G()));
            }
            catch (YKM error)
            {
                throw new YSb(error);
            }

        }
        /// <summary>
        /// The only action here; it runs component.K.
        /// </summary>
        public void Y()
        {
            try
            {
                component.K();
            }
            catch (YKM error)
            {
                throw new YSb(error);
            }

        }
        /// <summary>
        /// Both callbacks do nothing when the listener is null.
        /// </summary>
        public virtual void As(int code, string message)
        {
            bool noListener = listener == null;
            if (!noListener)
            {
                listener.w(code, message);
            }

        }
        public virtual void Ak(long processed, int percent)
        {
            bool noListener = listener == null;
            if (!noListener)
            {
                listener.x(processed, percent);
            }

        }
    }
}
