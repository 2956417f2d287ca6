/*
 * Wraps a YbR component behind setters and actions that turn its YKM errors into YSb, and forwards
 * progress and message callbacks to an optional YSS listener. The constructor seeds the component
 * with initial values and swallows YKM, so construction itself never raises it; later calls assume
 * the component exists. Dispose releases the component once and leaves the field null, after which
 * any other member hits a null reference.
 */
using System;
using System.IO;
namespace ruo200u
{
    internal class YSC : Ybd, System.IDisposable
    {
        /// <summary>
        /// Null after Dispose, or if creating the component threw YKM in the constructor.
        /// </summary>
        private YbR component = null;
        /// <summary>
        /// Optional; when it is null, callbacks are dropped.
        /// </summary>
        private YSS listener = null;
        public YSC()
        : this(null)
        {
        }
        public YSC(YSS owner)
        : this(owner, null)
        {
        }
        /// <summary>
        /// The component receives this instance and the given source, falling back to this instance
        /// when source is null. component.H(2) is the same call S(int) makes, so the algorithm
        /// starts at the code p maps "SHA256" to. b(true) sets the member that K(bool) changes
        /// later. i gets an empty array, the input that F later replaces.
        /// </summary>
        public YSC(YSS owner, object source)
        {
            this.listener = owner;
            try
            {
                component = new YbR(this, source == null ? this : source);
                component.H(2);
                component.b(true);
                component.c("");
                component.i(new byte[0]);
                component.p(new byte[0]);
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
        /// Passes the numeric code straight to component.H; any YKM raised there is rethrown as
        /// YSb.
        /// </summary>
        public void S(int algorithm)
        {
            try
            {
                component.H(algorithm);
            }
            catch (YKM error)
            {
                throw new YSb(error);
            }

        }
        /// <summary>
        /// Case-insensitive name lookup through ToUpper, mapping 23 names to codes 0 to 22 in
        /// order; for example, "md5" becomes 7. A null or unknown name raises YKM inside the try,
        /// so the caller sees YSb. A YSb thrown by S passes through the catch unchanged because it
        /// is not a YKM.
        /// </summary>
        public void p(string algorithmName)
        {
            try
            {
                bool hasName = !(algorithmName == null);
                if (!hasName)
                {
                    throw new YKM("The Enum string value can\'t be null.");
                }

                switch (algorithmName.ToUpper())
                {
                case "SHA1":
                    this.S(0);
                    break;
                case "SHA224":
                    this.S(1);
                    break;
                case "SHA256":
                    this.S(2);
                    break;
                case "SHA384":
                    this.S(3);
                    break;
                case "SHA512":
                    this.S(4);
                    break;
                case "MD2":
                    this.S(5);
                    break;
                case "MD4":
                    this.S(6);
                    break;
                case "MD5":
                    this.S(7);
                    break;
                case "RIPEMD160":
                    this.S(8);
                    break;
                case "MD5SHA1":
                    this.S(9);
                    break;
                case "HMACMD5":
                    this.S(10);
                    break;
                case "HMACSHA1":
                    this.S(11);
                    break;
                case "HMACSHA224":
                    this.S(12);
                    break;
                case "HMACSHA256":
                    this.S(13);
                    break;
                case "HMACSHA384":
                    this.S(14);
                    break;
                case "HMACSHA512":
                    this.S(15);
                    break;
                case "HMACRIPEMD160":
                    this.S(16);
                    break;
                case "SHA3_224":
                    this.S(17);
                    break;
                case "SHA3_256":
                    this.S(18);
                    break;
                case "SHA3_384":
                    this.S(19);
                    break;
                case "SHA3_512":
                    this.S(20);
                    break;
                case "SHA512_224":
                    this.S(21);
                    break;
                case "SHA512_256":
                    this.S(22);
                    break;
                default:
                    throw new YKM("The Enum string value \'" + algorithmName + "\' is invalid.");
                }

            }
            catch (YKM error)
            {
                throw new YSb(error);
            }

        }
        public void K(bool value)
        {
            try
            {
                component.b(value);
            }
            catch (YKM error)
            {
                throw new YSb(error);
            }

        }
        /// <summary>
        /// Unlike the setters, this getter does not catch, so a YKM from the component reaches the
        /// caller unchanged.
        /// </summary>
        public byte[] v()
        {
            byte[] data = component.K();
            return data;
        }
        /// <summary>
        /// F and the three-argument S both feed component.i; the three-argument form first passes
        /// data, offset and count through YKd.L.
        /// </summary>
        public void F(byte[] data)
        {
            try
            {
                component.i(data);
            }
            catch (YKM error)
            {
                throw new YSb(error);
            }

        }
        public void S(byte[] data, int offset, int count)
        {
            try
            {
                component.i(YKd.L(data, offset, count));
            }
            catch (YKM error)
            {
                throw new YSb(error);
            }

        }
        public void T()
        {
            try
            {
                component.W();
            }
            catch (YKM error)
            {
                throw new YSb(error);
            }

        }
        /// <summary>
        /// The stream is cast to WOF, so any other Stream type throws InvalidCastException, which
        /// is not wrapped.
        /// </summary>
        public void N(System.IO.Stream stream)
        {
            try
            {
                component.Y((WOF)stream);
            }
            catch (YKM error)
            {
                throw new YSb(error);
            }

        }
        /// <summary>
        /// Virtual forwarding hooks; overriding them replaces the forwarding to the listener.
        /// </summary>
        public virtual void Aw(int code, string message)
        {
            bool noListener = this.listener == null;
            if (!noListener)
            {
                this.listener.k(code, message);
            }

        }
        public virtual void AU(long processed, int percent)
        {
            bool noListener = this.listener == null;
            if (!noListener)
            {
                this.listener.q(processed, percent);
            }

        }
    }
}
