/*
 * Wraps one hWo instance, created in the constructor and held in inner, and exposes its settings
 * and contents as flat methods that take an index or no index at all. One family of methods works
 * on hWV items taken from the list returned by inner.d(). Four parallel families read and write
 * the same eLA members: on the object from inner.j(), on items of the list from inner.F(), on the
 * object from inner.A(), and on the object from inner.GR(). Integer codes get string companions
 * that map fixed names to numbers and back through switch tables, and every try block here turns
 * an htc into an XoQ. The callback methods at the end forward to the optional XAh listener, and
 * every other member uses inner, so nothing but those callbacks works after Dispose.
 */
using System;
using rys250J;

namespace rys250J
{
    /// <summary>
    /// The instance is passed to hWo as its first constructor argument. It is also passed as the
    /// second argument when no owner is given, so hWo gets a reference back to this wrapper either
    /// way.
    /// </summary>
    internal class XAX : hgF, System.IDisposable
    {
        /// <summary>
        /// Chains to the listener constructor with null, so the event forwarders at the end of the
        /// class do nothing for instances built this way.
        /// </summary>
        public XAX() : this(null)
        {
        }

        /// <summary>
        /// Chains with a null owner, which the full constructor replaces by this instance before
        /// creating hWo.
        /// </summary>
        public XAX(XAh listener) : this(listener, null)
        {
        }

        /// <summary>
        /// Every member except the listener callbacks dereferences this field without a null check.
        /// It is null after Dispose, or if the hWo constructor threw an htc, and calls made then
        /// end in NullReferenceException.
        /// </summary>
        private hWo inner = null;
        /// <summary>
        /// Optional listener supplied at construction. A null value is allowed and makes v, mZ, Ev,
        /// Et and Ea silent no-ops.
        /// </summary>
        private XAh events = null;

        public XAX(XAh listener, object owner)
        {
            // Assigned before the try block, so the listener is kept even when the setup below
            // fails and is swallowed.
            events = listener;
            // Any htc from the hWo constructor or from one of the six setters is caught and
            // dropped, so construction itself never fails with htc. If hWo's constructor throws,
            // inner stays null. If a later setter throws, the defaults after it are simply not
            // applied.
            try
            {
                // A null owner is replaced with this, so hWo always receives a non-null second
                // argument.
                inner = new hWo(this, owner == null ? this : owner);
                // The six starting values go through the same inner setters the public writers
                // use: QX is also reached by wG, iP by qo, id by qF, iS by qX, iZ by Doo(int) and
                // iA by qD. The 0 passed to iZ is the code that Doo(string) maps from "DIGEST".
                inner.QX("3DES");
                inner.iP("sha256");
                inner.id("sha-256");
                inner.iS("");
                inner.iZ(0);
                inner.iA("");
            }
            catch (htc)
            {
            }
        }

        /// <summary>
        /// Disposes inner at most once, because the field is set to null afterwards and a second
        /// Dispose skips the block. After that, every accessor except the listener callbacks fails
        /// on the null field.
        /// </summary>
        public void Dispose()
        {
            bool isNull = inner == null;
            if (!isNull)
            {
                inner.Dispose();
                inner = null;
            }
        }

        /// <summary>
        /// Reads b() from the hWV at position index in inner.d(). Readers of this form have no try
        /// block, so an htc, an InvalidCastException when the item is not an hWV, or any failure of
        /// the indexer reaches the caller unwrapped.
        /// </summary>
        public virtual string q(int index)
        {
            string result = ((hWV)inner.d()[index]).b();
            return result;
        }

        /// <summary>
        /// Writer paired with q(int). Only htc from the write is rethrown as XoQ, with the original
        /// exception handed to the XoQ constructor. Other exception types pass through unchanged.
        /// </summary>
        public virtual void e(int index, string value)
        {
            try
            {
                ((hWV)inner.d()[index]).O(value);
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// r and V form one more read/write pair on the same hWV item, through A() and r(string).
        /// They follow the rule used across this class: readers unwrapped, writers wrapped.
        /// </summary>
        public virtual string r(int index)
        {
            string result = ((hWV)inner.d()[index]).A();
            return result;
        }

        public virtual void V(int index, string value)
        {
            try
            {
                ((hWV)inner.d()[index]).r(value);
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// G(int) and s(int, string) pair M() with l(string) on the indexed hWV.
        /// </summary>
        public virtual string G(int index)
        {
            string result = ((hWV)inner.d()[index]).M();
            return result;
        }

        public virtual void s(int index, string value)
        {
            try
            {
                ((hWV)inner.d()[index]).l(value);
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// A(int) and c(int, string) pair e() with F(string) on the indexed hWV.
        /// </summary>
        public virtual string A(int index)
        {
            string result = ((hWV)inner.d()[index]).e();
            return result;
        }

        public virtual void c(int index, string value)
        {
            try
            {
                ((hWV)inner.d()[index]).F(value);
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Read-only: no method in this class writes the field read by hWV.d().
        /// </summary>
        public virtual string T(int index)
        {
            string result = ((hWV)inner.d()[index]).d();
            return result;
        }

        /// <summary>
        /// h(int) and q(int, string) pair i() with c(string). q is overloaded here, and q(int)
        /// above reads a different field, b().
        /// </summary>
        public virtual string h(int index)
        {
            string result = ((hWV)inner.d()[index]).i();
            return result;
        }

        public virtual void q(int index, string value)
        {
            try
            {
                ((hWV)inner.d()[index]).c(value);
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Returns the array from O() as is, with no copy. In contrast, the byte writers below
        /// clone their input.
        /// </summary>
        public virtual byte[] b(int index)
        {
            byte[] result = ((hWV)inner.d()[index]).O();
            return result;
        }

        /// <summary>
        /// Reads the same bytes as b(int), but returns the string that XWL.G produces from them and
        /// from inner.SY(). Unlike the plain readers, this one wraps htc as XoQ.
        /// </summary>
        public virtual string e(int index)
        {
            try
            {
                return XWL.G(((hWV)inner.d()[index]).O(), inner.SY());
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Clones the array so the hWV receives its own copy, and later edits to the caller's array
        /// leave the passed value unchanged. A null argument is passed on as null rather than
        /// rejected.
        /// </summary>
        public virtual void SZ(int index, byte[] value)
        {
            try
            {
                ((hWV)inner.d()[index]).W(value != null ? (byte[])value.Clone() : null);
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Third route into W: data, start and count go to XYn.q, and only its result is stored.
        /// Any checking of start and count against data's length happens inside XYn.q or not at all
        /// here.
        /// </summary>
        public virtual void e(int index, byte[] data, int start, int count)
        {
            try
            {
                ((hWV)inner.d()[index]).W(XYn.q(data, start, count));
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// String route into the same W write, with XYn.nHa converting value first. All three
        /// overloads for this field end in hWV.W.
        /// </summary>
        public virtual void SZ(int index, string value)
        {
            try
            {
                ((hWV)inner.d()[index]).W(XYn.nHa(value));
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// l(int) and P(int, int) read j() and write KT(int) on the indexed hWV. No range check is
        /// applied to value at this level.
        /// </summary>
        public virtual int l(int index)
        {
            int result = ((hWV)inner.d()[index]).j();
            return result;
        }

        public virtual void P(int index, int value)
        {
            try
            {
                ((hWV)inner.d()[index]).KT(value);
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// s(int) and k(int, string) read Yj() and write bP(string) on the indexed hWV.
        /// </summary>
        public virtual string s(int index)
        {
            string result = ((hWV)inner.d()[index]).Yj();
            return result;
        }

        public virtual void k(int index, string value)
        {
            try
            {
                ((hWV)inner.d()[index]).bP(value);
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// P(int) and W(int, string) read h() and write s(string) on the indexed hWV.
        /// </summary>
        public virtual string P(int index)
        {
            string result = ((hWV)inner.d()[index]).h();
            return result;
        }

        public virtual void W(int index, string value)
        {
            try
            {
                ((hWV)inner.d()[index]).s(value);
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// The object returned by YN() is cast to Stream. A null result comes back as null, and the
        /// result is not wrapped or copied.
        /// </summary>
        public virtual System.IO.Stream F(int index)
        {
            System.IO.Stream result = (System.IO.Stream)((hWV)inner.d()[index]).YN();
            return result;
        }

        /// <summary>
        /// The caller's Stream is cast to eLm before KW receives it. Only htc raised along the way
        /// is rethrown as XoQ.
        /// </summary>
        public virtual void F(int index, System.IO.Stream value)
        {
            try
            {
                ((hWV)inner.d()[index]).KW((eLm)value);
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// i(int) and z(int, string) read Yd() and write bK(string) on the indexed hWV.
        /// </summary>
        public virtual string i(int index)
        {
            string result = ((hWV)inner.d()[index]).Yd();
            return result;
        }

        public virtual void z(int index, string value)
        {
            try
            {
                ((hWV)inner.d()[index]).bK(value);
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Second stream pair on the indexed hWV: c(int) reads P(), and eY(int, Stream) writes
        /// P(eLm) after the same kind of cast as F(int, Stream).
        /// </summary>
        public virtual System.IO.Stream c(int index)
        {
            System.IO.Stream result = (System.IO.Stream)((hWV)inner.d()[index]).P();
            return result;
        }

        public virtual void eY(int index, System.IO.Stream value)
        {
            try
            {
                ((hWV)inner.d()[index]).P((eLm)value);
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// V(int) and ee(int, int) read X() and write KN(int) on the indexed hWV.
        /// </summary>
        public virtual int V(int index)
        {
            int result = ((hWV)inner.d()[index]).X();
            return result;
        }

        public virtual void ee(int index, int value)
        {
            try
            {
                ((hWV)inner.d()[index]).KN(value);
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Raw integer code from inner.b(). G() turns this code into one of six names.
        /// </summary>
        public virtual int l()
        {
            int result = inner.b();
            return result;
        }

        /// <summary>
        /// Maps the code to its name: 0 gives "C14N", 2 gives "C14N11", and 5 gives
        /// "EXC_C14NCOMMENTS". Any other code, such as 6 or -1, reaches the default branch, whose
        /// htc is caught just below and rethrown as XoQ, so callers only ever see XoQ.
        /// </summary>
        public virtual string G()
        {
            int value;
            try
            {
                value = this.l();
                switch (value)
                {
                    case 0:
                        return "C14N";
                    case 1:
                        return "C14NCOMMENTS";
                    case 2:
                        return "C14N11";
                    case 3:
                        return "C14N11COMMENTS";
                    case 4:
                        return "EXC_C14N";
                    case 5:
                        return "EXC_C14NCOMMENTS";
                    default:
                        // Thrown inside the try on purpose, so it goes through the same htc-to-XoQ
                        // conversion as failures from l().
                        throw new htc("The Enum value '" + value + "' is invalid.");
                }
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Passes any integer to inner.QF unchecked. Only the string overload limits input to the
        /// six named codes.
        /// </summary>
        public virtual void DoK(int value)
        {
            try
            {
                inner.QF(value);
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Accepts names in any letter case, because input is upper-cased before matching. For
        /// example, "exc_c14n" becomes "EXC_C14N" and leads to DoK(4). Null and unknown names raise
        /// htc inside the try, which becomes XoQ.
        /// </summary>
        public virtual void DoK(string value)
        {
            try
            {
                bool hasValue = !(value == null);
                if (!hasValue)
                {
                    throw new htc("The Enum string value can't be null.");
                }
                switch (value.ToUpper())
                {
                    case "C14N":
                        // The nested DoK(int) call does its own htc-to-XoQ wrapping, so a failure
                        // in inner.QF reaches the caller already wrapped.
                        DoK(0);
                        break;
                    case "C14NCOMMENTS":
                        DoK(1);
                        break;
                    case "C14N11":
                        DoK(2);
                        break;
                    case "C14N11COMMENTS":
                        DoK(3);
                        break;
                    case "EXC_C14N":
                        DoK(4);
                        break;
                    case "EXC_C14NCOMMENTS":
                        DoK(5);
                        break;
                    default:
                        throw new htc("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Start of the Qi family. Every overload builds one new eLA and passes it to inner.Qi.
        /// They differ only in which eLA constructor is chosen. This overload uses the
        /// argument-less one.
        /// </summary>
        public virtual void s()
        {
            try
            {
                inner.Qi(new eLA());
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// The single-string eLA constructor is used, and value is passed as given, including null.
        /// </summary>
        public virtual void Dox(string value)
        {
            try
            {
                inner.Qi(new eLA(value));
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// The array is cloned before eLA receives it, so later changes to the caller's array do
        /// not reach the new eLA. Null stays null.
        /// </summary>
        public virtual void Dox(byte[] value)
        {
            try
            {
                inner.Qi(new eLA(value != null ? (byte[])value.Clone() : null));
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Four-argument form with everything as strings. storeType is not checked against any
        /// table here, and whatever eLA does with an unexpected code decides the outcome.
        /// </summary>
        public virtual void Ba(int storeType, string store, string password, string subject)
        {
            try
            {
                inner.Qi(new eLA(storeType, store, password, subject));
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// QY adds a fifth string, option, selecting the five-argument eLA constructor. Otherwise
        /// it matches Ba with string store.
        /// </summary>
        public virtual void QY(int storeType, string store, string password, string subject, string option)
        {
            try
            {
                inner.Qi(new eLA(storeType, store, password, subject, option));
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// subject arrives as bytes and is cloned. store and password, being strings, are passed
        /// directly.
        /// </summary>
        public virtual void Ba(int storeType, string store, string password, byte[] subject)
        {
            try
            {
                inner.Qi(new eLA(storeType, store, password, subject != null ? (byte[])subject.Clone() : null));
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// store arrives as bytes and is cloned, with null passed through. password and subject are
        /// passed as given.
        /// </summary>
        public virtual void Ba(int storeType, byte[] store, string password, string subject)
        {
            try
            {
                inner.Qi(new eLA(storeType, store != null ? (byte[])store.Clone() : null, password, subject));
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Byte-array store with the extra option string. Only the store array is cloned.
        /// </summary>
        public virtual void QY(int storeType, byte[] store, string password, string subject, string option)
        {
            try
            {
                inner.Qi(new eLA(storeType, store != null ? (byte[])store.Clone() : null, password, subject, option));
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Both arrays are cloned independently, each keeping null as null, before the
        /// four-argument eLA constructor runs.
        /// </summary>
        public virtual void Ba(int storeType, byte[] store, string password, byte[] subject)
        {
            try
            {
                inner.Qi(new eLA(storeType, store != null ? (byte[])store.Clone() : null, password, subject != null ? (byte[])subject.Clone() : null));
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// True when inner.j() returns null. Check this before calling the readers that follow,
        /// since they call members on that result directly and would raise NullReferenceException
        /// when it is absent.
        /// </summary>
        public virtual bool e()
        {
            try
            {
                return inner.j() == null;
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Returns eD() of the inner.j() object. Like every reader in this group, it has no catch,
        /// so an htc escapes unwrapped.
        /// </summary>
        public virtual string c()
        {
            string result = inner.j().eD();
            return result;
        }

        /// <summary>
        /// The readers from y through ls each return one member of the inner.j() object: eI, eF,
        /// VB, Vz, te, VY, VL, Vt, VV, Vu, Vg, Vq, Vx and VP. Each one calls inner.j() again
        /// instead of keeping a reference.
        /// </summary>
        public virtual string y()
        {
            string result = inner.j().eI();
            return result;
        }

        public virtual string P()
        {
            string result = inner.j().eF();
            return result;
        }

        public virtual string i()
        {
            string result = inner.j().VB();
            return result;
        }

        public virtual string j()
        {
            string result = inner.j().Vz();
            return result;
        }

        public virtual string A()
        {
            string result = inner.j().te();
            return result;
        }

        public virtual string F()
        {
            string result = inner.j().VY();
            return result;
        }

        public virtual string U()
        {
            string result = inner.j().VL();
            return result;
        }

        /// <summary>
        /// The only bool among this group's readers. It reads Vt().
        /// </summary>
        public virtual bool d()
        {
            bool result = inner.j().Vt();
            return result;
        }

        public virtual string b()
        {
            string result = inner.j().VV();
            return result;
        }

        public virtual string z()
        {
            string result = inner.j().Vu();
            return result;
        }

        public virtual string lH()
        {
            string result = inner.j().Vg();
            return result;
        }

        /// <summary>
        /// The only int reader of this run. It reads Vq(), which is separate from the store-type
        /// code that lc() reads through eY().
        /// </summary>
        public virtual int ll()
        {
            int result = inner.j().Vq();
            return result;
        }

        public virtual string lG()
        {
            string result = inner.j().Vx();
            return result;
        }

        public virtual string ls()
        {
            string result = inner.j().VP();
            return result;
        }

        /// <summary>
        /// Returns the F() array of the inner.j() object without copying it. The three writers
        /// below feed the same F member.
        /// </summary>
        public virtual byte[] le()
        {
            byte[] result = inner.j().F();
            return result;
        }

        /// <summary>
        /// Clones value before handing it to F, so the stored bytes do not follow later edits to
        /// the caller's array.
        /// </summary>
        public virtual void DoQ(byte[] value)
        {
            try
            {
                inner.j().F(value != null ? (byte[])value.Clone() : null);
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Byte-range route into F: XYn.q builds the array from data, start and count.
        /// </summary>
        public virtual void r(byte[] data, int start, int count)
        {
            try
            {
                inner.j().F(XYn.q(data, start, count));
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// String route into F, converted by XYn.nHa.
        /// </summary>
        public virtual void DoQ(string value)
        {
            try
            {
                inner.j().F(XYn.nHa(value));
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// lo() reads z() of the inner.j() object, and y(string) below writes it through s(value).
        /// </summary>
        public virtual string lo()
        {
            string result = inner.j().z();
            return result;
        }

        public virtual void y(string value)
        {
            try
            {
                inner.j().s(value);
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Raw integer code from eY() of the inner.j() object. ly() maps it to a name, and Dot
        /// writes it.
        /// </summary>
        public virtual int lc()
        {
            int result = inner.j().eY();
            return result;
        }

        /// <summary>
        /// Maps the code to one of 25 names: 0 to 23 in order from "USER" to "PKCS11", plus 99 for
        /// "AUTO". Codes 24 to 98, or negative ones, fall to the default and surface as XoQ. For
        /// example, 3 gives "PFXBLOB" and 50 fails.
        /// </summary>
        public virtual string ly()
        {
            int value;
            try
            {
                value = this.lc();
                switch (value)
                {
                    case 0:
                        return "USER";
                    case 1:
                        return "MACHINE";
                    case 2:
                        return "PFXFILE";
                    case 3:
                        return "PFXBLOB";
                    case 4:
                        return "JKSFILE";
                    case 5:
                        return "JKSBLOB";
                    case 6:
                        return "PEMKEY_FILE";
                    case 7:
                        return "PEMKEY_BLOB";
                    case 8:
                        return "PUBLIC_KEY_FILE";
                    case 9:
                        return "PUBLIC_KEY_BLOB";
                    case 10:
                        return "SSHPUBLIC_KEY_BLOB";
                    case 11:
                        return "P7BFILE";
                    case 12:
                        return "P7BBLOB";
                    case 13:
                        return "SSHPUBLIC_KEY_FILE";
                    case 14:
                        return "PPKFILE";
                    case 15:
                        return "PPKBLOB";
                    case 16:
                        return "XMLFILE";
                    case 17:
                        return "XMLBLOB";
                    case 18:
                        return "JWKFILE";
                    case 19:
                        return "JWKBLOB";
                    case 20:
                        return "SECURITY_KEY";
                    case 21:
                        return "BCFKSFILE";
                    case 22:
                        return "BCFKSBLOB";
                    case 23:
                        return "PKCS11";
                    case 99:
                        return "AUTO";
                    default:
                        throw new htc("The Enum value '" + value + "' is invalid.");
                }
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Writes any integer through r(value) on the inner.j() object, with no check against the
        /// names table.
        /// </summary>
        public virtual void Dot(int value)
        {
            try
            {
                inner.j().r(value);
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// The table mirrors ly() entry for entry. Matching is case-insensitive through ToUpper, so
        /// "pfxfile" becomes "PFXFILE" and leads to Dot(2). "auto" leads to Dot(99). Null or
        /// unknown text raises htc, which is rethrown as XoQ.
        /// </summary>
        public virtual void Dot(string value)
        {
            try
            {
                bool hasValue = !(value == null);
                if (!hasValue)
                {
                    throw new htc("The Enum string value can't be null.");
                }
                switch (value.ToUpper())
                {
                    case "USER":
                        Dot(0);
                        break;
                    case "MACHINE":
                        Dot(1);
                        break;
                    case "PFXFILE":
                        Dot(2);
                        break;
                    case "PFXBLOB":
                        Dot(3);
                        break;
                    case "JKSFILE":
                        Dot(4);
                        break;
                    case "JKSBLOB":
                        Dot(5);
                        break;
                    case "PEMKEY_FILE":
                        Dot(6);
                        break;
                    case "PEMKEY_BLOB":
                        Dot(7);
                        break;
                    case "PUBLIC_KEY_FILE":
                        Dot(8);
                        break;
                    case "PUBLIC_KEY_BLOB":
                        Dot(9);
                        break;
                    case "SSHPUBLIC_KEY_BLOB":
                        Dot(10);
                        break;
                    case "P7BFILE":
                        Dot(11);
                        break;
                    case "P7BBLOB":
                        Dot(12);
                        break;
                    case "SSHPUBLIC_KEY_FILE":
                        Dot(13);
                        break;
                    case "PPKFILE":
                        Dot(14);
                        break;
                    case "PPKBLOB":
                        Dot(15);
                        break;
                    case "XMLFILE":
                        Dot(16);
                        break;
                    case "XMLBLOB":
                        Dot(17);
                        break;
                    case "JWKFILE":
                        Dot(18);
                        break;
                    case "JWKBLOB":
                        Dot(19);
                        break;
                    case "SECURITY_KEY":
                        Dot(20);
                        break;
                    case "BCFKSFILE":
                        Dot(21);
                        break;
                    case "BCFKSBLOB":
                        Dot(22);
                        break;
                    case "PKCS11":
                        Dot(23);
                        break;
                    case "AUTO":
                        Dot(99);
                        break;
                    default:
                        throw new htc("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Readers lP through lm return en, Vk, VW, Va, VR, VF (as int), Vo and eB of the inner.j()
        /// object, again with no exception wrapping.
        /// </summary>
        public virtual string lP()
        {
            string result = inner.j().en();
            return result;
        }

        public virtual string li()
        {
            string result = inner.j().Vk();
            return result;
        }

        public virtual string lv()
        {
            string result = inner.j().VW();
            return result;
        }

        public virtual string lj()
        {
            string result = inner.j().Va();
            return result;
        }

        public virtual string ln()
        {
            string result = inner.j().VR();
            return result;
        }

        /// <summary>
        /// Integer reader on the same object, reading VF().
        /// </summary>
        public virtual int lK()
        {
            int result = inner.j().VF();
            return result;
        }

        public virtual string lA()
        {
            string result = inner.j().Vo();
            return result;
        }

        public virtual string lm()
        {
            string result = inner.j().eB();
            return result;
        }

        /// <summary>
        /// Writes G(value) on the inner.j() object. This is the writer matching the eB() reader in
        /// lm().
        /// </summary>
        public virtual void X(string value)
        {
            try
            {
                inner.j().G(value);
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Returns et() without copying. The writers below feed the same data through P on the
        /// inner.j() object.
        /// </summary>
        public virtual byte[] lQ()
        {
            byte[] result = inner.j().et();
            return result;
        }

        /// <summary>
        /// Cloned array path into P. Null is passed through.
        /// </summary>
        public virtual void Dov(byte[] value)
        {
            try
            {
                inner.j().P(value != null ? (byte[])value.Clone() : null);
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Byte-range path into P through XYn.q.
        /// </summary>
        public virtual void i(byte[] data, int start, int count)
        {
            try
            {
                inner.j().P(XYn.q(data, start, count));
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// String path into P through XYn.nHa.
        /// </summary>
        public virtual void Dov(string value)
        {
            try
            {
                inner.j().P(XYn.nHa(value));
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// The getter and setter use different inner members: lt reads inner.z(), and z(string)
        /// writes inner.Qj(value).
        /// </summary>
        public virtual string lt()
        {
            string result = inner.z();
            return result;
        }

        public virtual void z(string value)
        {
            try
            {
                inner.Qj(value);
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// lR reads inner.lH(), and wq writes inner.QW(value).
        /// </summary>
        public virtual string lR()
        {
            string result = inner.lH();
            return result;
        }

        public virtual void wq(string value)
        {
            try
            {
                inner.QW(value);
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// lx reads inner.ll(), and wr writes inner.Qk(value).
        /// </summary>
        public virtual string lx()
        {
            string result = inner.ll();
            return result;
        }

        public virtual void wr(string value)
        {
            try
            {
                inner.Qk(value);
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// lF reads inner.U(), and wG writes inner.QX(value), the same setter the constructor
        /// called with "3DES".
        /// </summary>
        public virtual string lF()
        {
            string result = inner.U();
            return result;
        }

        public virtual void wG(string value)
        {
            try
            {
                inner.QX(value);
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Readers wA through qe take an index into the list from inner.F() and cast that item to
        /// eLA. They return the same eLA members that the single-object readers above read from
        /// inner.j(). A non-eLA item raises InvalidCastException.
        /// </summary>
        public virtual string wA(int index)
        {
            string result = ((eLA)inner.F()[index]).eD();
            return result;
        }

        public virtual string wT(int index)
        {
            string result = ((eLA)inner.F()[index]).eI();
            return result;
        }

        public virtual string wh(int index)
        {
            string result = ((eLA)inner.F()[index]).eF();
            return result;
        }

        public virtual string wb(int index)
        {
            string result = ((eLA)inner.F()[index]).VB();
            return result;
        }

        public virtual string we(int index)
        {
            string result = ((eLA)inner.F()[index]).Vz();
            return result;
        }

        public virtual string wl(int index)
        {
            string result = ((eLA)inner.F()[index]).te();
            return result;
        }

        public virtual string ws(int index)
        {
            string result = ((eLA)inner.F()[index]).VY();
            return result;
        }

        public virtual string wP(int index)
        {
            string result = ((eLA)inner.F()[index]).VL();
            return result;
        }

        /// <summary>
        /// Bool reader for the list item, reading Vt() like d() does for the inner.j() object.
        /// </summary>
        public virtual bool wF(int index)
        {
            bool result = ((eLA)inner.F()[index]).Vt();
            return result;
        }

        public virtual string wi(int index)
        {
            string result = ((eLA)inner.F()[index]).VV();
            return result;
        }

        public virtual string wc(int index)
        {
            string result = ((eLA)inner.F()[index]).Vu();
            return result;
        }

        public virtual string wV(int index)
        {
            string result = ((eLA)inner.F()[index]).Vg();
            return result;
        }

        /// <summary>
        /// Integer reader Vq() for the list item at index.
        /// </summary>
        public virtual int wy(int index)
        {
            int result = ((eLA)inner.F()[index]).Vq();
            return result;
        }

        public virtual string wX(int index)
        {
            string result = ((eLA)inner.F()[index]).Vx();
            return result;
        }

        public virtual string wz(int index)
        {
            string result = ((eLA)inner.F()[index]).VP();
            return result;
        }

        /// <summary>
        /// Returns the item's F() array without copying. Here inner.F() is the list and eLA.F() is
        /// a byte member, despite the shared name.
        /// </summary>
        public virtual byte[] qu(int index)
        {
            byte[] result = ((eLA)inner.F()[index]).F();
            return result;
        }

        /// <summary>
        /// Like qu, but the bytes go through XWL.G together with inner.SY(), and htc is wrapped as
        /// XoQ.
        /// </summary>
        public virtual string qw(int index)
        {
            try
            {
                return XWL.G(((eLA)inner.F()[index]).F(), inner.SY());
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Cloned array path into the item's F member.
        /// </summary>
        public virtual void Rf(int index, byte[] value)
        {
            try
            {
                ((eLA)inner.F()[index]).F(value != null ? (byte[])value.Clone() : null);
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Byte-range path into the item's F member through XYn.q.
        /// </summary>
        public virtual void F(int index, byte[] data, int start, int count)
        {
            try
            {
                ((eLA)inner.F()[index]).F(XYn.q(data, start, count));
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// String path into the item's F member through XYn.nHa.
        /// </summary>
        public virtual void Rf(int index, string value)
        {
            try
            {
                ((eLA)inner.F()[index]).F(XYn.nHa(value));
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// qq reads z() of the list item, and eV writes it through s(value).
        /// </summary>
        public virtual string qq(int index)
        {
            string result = ((eLA)inner.F()[index]).z();
            return result;
        }

        public virtual void eV(int index, string value)
        {
            try
            {
                ((eLA)inner.F()[index]).s(value);
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Integer code eY() of the list item. Unlike the single objects, it has no companion that
        /// maps it to a name.
        /// </summary>
        public virtual int qJ(int index)
        {
            int result = ((eLA)inner.F()[index]).eY();
            return result;
        }

        /// <summary>
        /// Writes any integer through r(value) on the list item. No range check is applied.
        /// </summary>
        public virtual void et(int index, int value)
        {
            try
            {
                ((eLA)inner.F()[index]).r(value);
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Readers qr through ql return en, Vk, VW, Va, VR, VF, Vo and eB of the list item at
        /// index.
        /// </summary>
        public virtual string qr(int index)
        {
            string result = ((eLA)inner.F()[index]).en();
            return result;
        }

        public virtual string qG(int index)
        {
            string result = ((eLA)inner.F()[index]).Vk();
            return result;
        }

        public virtual string qA(int index)
        {
            string result = ((eLA)inner.F()[index]).VW();
            return result;
        }

        public virtual string qT(int index)
        {
            string result = ((eLA)inner.F()[index]).Va();
            return result;
        }

        public virtual string qh(int index)
        {
            string result = ((eLA)inner.F()[index]).VR();
            return result;
        }

        public virtual int qb(int index)
        {
            int result = ((eLA)inner.F()[index]).VF();
            return result;
        }

        public virtual string qe(int index)
        {
            string result = ((eLA)inner.F()[index]).Vo();
            return result;
        }

        public virtual string ql(int index)
        {
            string result = ((eLA)inner.F()[index]).eB();
            return result;
        }

        /// <summary>
        /// Writes G(value) on the list item, matching the eB() reader in ql.
        /// </summary>
        public virtual void eL(int index, string value)
        {
            try
            {
                ((eLA)inner.F()[index]).G(value);
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Returns the item's et() array, uncopied.
        /// </summary>
        public virtual byte[] qs(int index)
        {
            byte[] result = ((eLA)inner.F()[index]).et();
            return result;
        }

        /// <summary>
        /// String form of qs's bytes, produced by XWL.G with inner.SY(). htc becomes XoQ.
        /// </summary>
        public virtual string qP(int index)
        {
            try
            {
                return XWL.G(((eLA)inner.F()[index]).et(), inner.SY());
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Cloned array path into the item's P member.
        /// </summary>
        public virtual void Rn(int index, byte[] value)
        {
            try
            {
                ((eLA)inner.F()[index]).P(value != null ? (byte[])value.Clone() : null);
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Byte-range path into the item's P member through XYn.q.
        /// </summary>
        public virtual void V(int index, byte[] data, int start, int count)
        {
            try
            {
                ((eLA)inner.F()[index]).P(XYn.q(data, start, count));
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// String path into the item's P member through XYn.nHa.
        /// </summary>
        public virtual void Rn(int index, string value)
        {
            try
            {
                ((eLA)inner.F()[index]).P(XYn.nHa(value));
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// lU reads inner.Gm(), and qo writes inner.iP(value), the setter that received "sha256" in
        /// the constructor.
        /// </summary>
        public virtual string lU()
        {
            string result = inner.Gm();
            return result;
        }

        public virtual void qo(string value)
        {
            try
            {
                inner.iP(value);
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// ld reads inner.GQ(), and qF writes inner.id(value), the setter that received "sha-256"
        /// in the constructor.
        /// </summary>
        public virtual string ld()
        {
            string result = inner.GQ();
            return result;
        }

        public virtual void qF(string value)
        {
            try
            {
                inner.id(value);
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Start of the Qe family. It mirrors the Qi family overload for overload, but passes each
        /// new eLA to inner.Qe.
        /// </summary>
        public virtual void lb()
        {
            try
            {
                inner.Qe(new eLA());
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Single-string eLA passed to Qe.
        /// </summary>
        public virtual void Doa(string value)
        {
            try
            {
                inner.Qe(new eLA(value));
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Cloned byte array wrapped in a new eLA for Qe.
        /// </summary>
        public virtual void Doa(byte[] value)
        {
            try
            {
                inner.Qe(new eLA(value != null ? (byte[])value.Clone() : null));
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Four strings to eLA and then to Qe, with storeType unchecked.
        /// </summary>
        public virtual void BB(int storeType, string store, string password, string subject)
        {
            try
            {
                inner.Qe(new eLA(storeType, store, password, subject));
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Adds the option string, choosing the five-argument eLA constructor.
        /// </summary>
        public virtual void QS(int storeType, string store, string password, string subject, string option)
        {
            try
            {
                inner.Qe(new eLA(storeType, store, password, subject, option));
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// subject bytes are cloned before building the eLA.
        /// </summary>
        public virtual void BB(int storeType, string store, string password, byte[] subject)
        {
            try
            {
                inner.Qe(new eLA(storeType, store, password, subject != null ? (byte[])subject.Clone() : null));
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// store bytes are cloned before building the eLA.
        /// </summary>
        public virtual void BB(int storeType, byte[] store, string password, string subject)
        {
            try
            {
                inner.Qe(new eLA(storeType, store != null ? (byte[])store.Clone() : null, password, subject));
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// store bytes are cloned, and option is passed through.
        /// </summary>
        public virtual void QS(int storeType, byte[] store, string password, string subject, string option)
        {
            try
            {
                inner.Qe(new eLA(storeType, store != null ? (byte[])store.Clone() : null, password, subject, option));
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Both arrays are cloned independently before the eLA is built.
        /// </summary>
        public virtual void BB(int storeType, byte[] store, string password, byte[] subject)
        {
            try
            {
                inner.Qe(new eLA(storeType, store != null ? (byte[])store.Clone() : null, password, subject != null ? (byte[])subject.Clone() : null));
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// True when inner.A() returns null. The readers below dereference that result and need it
        /// to be present.
        /// </summary>
        public virtual bool lw()
        {
            try
            {
                return inner.A() == null;
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Readers lz through GK return eD, eI, eF, VB, Vz, te, VY, VL, Vt, VV, Vu, Vg, Vq, Vx and
        /// VP of the inner.A() object, with no wrapping of htc.
        /// </summary>
        public virtual string lz()
        {
            string result = inner.A().eD();
            return result;
        }

        public virtual string GH()
        {
            string result = inner.A().eI();
            return result;
        }

        public virtual string Gl()
        {
            string result = inner.A().eF();
            return result;
        }

        public virtual string GG()
        {
            string result = inner.A().VB();
            return result;
        }

        public virtual string Gs()
        {
            string result = inner.A().Vz();
            return result;
        }

        public virtual string Ge()
        {
            string result = inner.A().te();
            return result;
        }

        public virtual string Go()
        {
            string result = inner.A().VY();
            return result;
        }

        public virtual string Gc()
        {
            string result = inner.A().VL();
            return result;
        }

        /// <summary>
        /// Bool reader Vt() on the inner.A() object.
        /// </summary>
        public virtual bool Gy()
        {
            bool result = inner.A().Vt();
            return result;
        }

        public virtual string GP()
        {
            string result = inner.A().VV();
            return result;
        }

        public virtual string Gi()
        {
            string result = inner.A().Vu();
            return result;
        }

        public virtual string Gv()
        {
            string result = inner.A().Vg();
            return result;
        }

        /// <summary>
        /// Integer reader Vq() on the inner.A() object.
        /// </summary>
        public virtual int Gj()
        {
            int result = inner.A().Vq();
            return result;
        }

        public virtual string Gn()
        {
            string result = inner.A().Vx();
            return result;
        }

        public virtual string GK()
        {
            string result = inner.A().VP();
            return result;
        }

        /// <summary>
        /// Returns the F() array of the inner.A() object without copying.
        /// </summary>
        public virtual byte[] GA()
        {
            byte[] result = inner.A().F();
            return result;
        }

        /// <summary>
        /// Cloned array path into F on the inner.A() object.
        /// </summary>
        public virtual void DoB(byte[] value)
        {
            try
            {
                inner.A().F(value != null ? (byte[])value.Clone() : null);
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Byte-range path into F on the inner.A() object through XYn.q.
        /// </summary>
        public virtual void e(byte[] data, int start, int count)
        {
            try
            {
                inner.A().F(XYn.q(data, start, count));
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// String path into F on the inner.A() object through XYn.nHa.
        /// </summary>
        public virtual void DoB(string value)
        {
            try
            {
                inner.A().F(XYn.nHa(value));
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// This class's Gm reads z() of the inner.A() object. It is unrelated to inner.Gm(), which
        /// lU reads.
        /// </summary>
        public virtual string Gm()
        {
            string result = inner.A().z();
            return result;
        }

        /// <summary>
        /// Writes s(value) on the inner.A() object, the counterpart of Gm().
        /// </summary>
        public virtual void qm(string value)
        {
            try
            {
                inner.A().s(value);
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// This class's GQ reads eY() of the inner.A() object. It is unrelated to inner.GQ(), which
        /// ld reads.
        /// </summary>
        public virtual int GQ()
        {
            int result = inner.A().eY();
            return result;
        }

        /// <summary>
        /// Same 25-entry table as ly(): codes 0 to 23 and 99. For example, 23 gives "PKCS11", while
        /// 24 reaches the default and ends as XoQ.
        /// </summary>
        public virtual string Gt()
        {
            int value;
            try
            {
                value = this.GQ();
                switch (value)
                {
                    case 0:
                        return "USER";
                    case 1:
                        return "MACHINE";
                    case 2:
                        return "PFXFILE";
                    case 3:
                        return "PFXBLOB";
                    case 4:
                        return "JKSFILE";
                    case 5:
                        return "JKSBLOB";
                    case 6:
                        return "PEMKEY_FILE";
                    case 7:
                        return "PEMKEY_BLOB";
                    case 8:
                        return "PUBLIC_KEY_FILE";
                    case 9:
                        return "PUBLIC_KEY_BLOB";
                    case 10:
                        return "SSHPUBLIC_KEY_BLOB";
                    case 11:
                        return "P7BFILE";
                    case 12:
                        return "P7BBLOB";
                    case 13:
                        return "SSHPUBLIC_KEY_FILE";
                    case 14:
                        return "PPKFILE";
                    case 15:
                        return "PPKBLOB";
                    case 16:
                        return "XMLFILE";
                    case 17:
                        return "XMLBLOB";
                    case 18:
                        return "JWKFILE";
                    case 19:
                        return "JWKBLOB";
                    case 20:
                        return "SECURITY_KEY";
                    case 21:
                        return "BCFKSFILE";
                    case 22:
                        return "BCFKSBLOB";
                    case 23:
                        return "PKCS11";
                    case 99:
                        return "AUTO";
                    default:
                        throw new htc("The Enum value '" + value + "' is invalid.");
                }
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Writes any integer code through r(value) on the inner.A() object.
        /// </summary>
        public virtual void DoC(int value)
        {
            try
            {
                inner.A().r(value);
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Case-insensitive name lookup mirroring Gt(). For example, "jwkblob" gives DoC(19). Null
        /// or unknown names end as XoQ.
        /// </summary>
        public virtual void DoC(string value)
        {
            try
            {
                bool hasValue = !(value == null);
                if (!hasValue)
                {
                    throw new htc("The Enum string value can't be null.");
                }
                switch (value.ToUpper())
                {
                    case "USER":
                        DoC(0);
                        break;
                    case "MACHINE":
                        DoC(1);
                        break;
                    case "PFXFILE":
                        DoC(2);
                        break;
                    case "PFXBLOB":
                        DoC(3);
                        break;
                    case "JKSFILE":
                        DoC(4);
                        break;
                    case "JKSBLOB":
                        DoC(5);
                        break;
                    case "PEMKEY_FILE":
                        DoC(6);
                        break;
                    case "PEMKEY_BLOB":
                        DoC(7);
                        break;
                    case "PUBLIC_KEY_FILE":
                        DoC(8);
                        break;
                    case "PUBLIC_KEY_BLOB":
                        DoC(9);
                        break;
                    case "SSHPUBLIC_KEY_BLOB":
                        DoC(10);
                        break;
                    case "P7BFILE":
                        DoC(11);
                        break;
                    case "P7BBLOB":
                        DoC(12);
                        break;
                    case "SSHPUBLIC_KEY_FILE":
                        DoC(13);
                        break;
                    case "PPKFILE":
                        DoC(14);
                        break;
                    case "PPKBLOB":
                        DoC(15);
                        break;
                    case "XMLFILE":
                        DoC(16);
                        break;
                    case "XMLBLOB":
                        DoC(17);
                        break;
                    case "JWKFILE":
                        DoC(18);
                        break;
                    case "JWKBLOB":
                        DoC(19);
                        break;
                    case "SECURITY_KEY":
                        DoC(20);
                        break;
                    case "BCFKSFILE":
                        DoC(21);
                        break;
                    case "BCFKSBLOB":
                        DoC(22);
                        break;
                    case "PKCS11":
                        DoC(23);
                        break;
                    case "AUTO":
                        DoC(99);
                        break;
                    default:
                        throw new htc("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Readers GR through Gz return en, Vk, VW, Va, VR, VF, Vo and eB of the inner.A() object.
        /// This class's GR is not inner.GR().
        /// </summary>
        public virtual string GR()
        {
            string result = inner.A().en();
            return result;
        }

        public virtual string Gx()
        {
            string result = inner.A().Vk();
            return result;
        }

        public virtual string GF()
        {
            string result = inner.A().VW();
            return result;
        }

        public virtual string GU()
        {
            string result = inner.A().Va();
            return result;
        }

        public virtual string Gd()
        {
            string result = inner.A().VR();
            return result;
        }

        /// <summary>
        /// Integer reader VF() on the inner.A() object.
        /// </summary>
        public virtual int Gb()
        {
            int result = inner.A().VF();
            return result;
        }

        public virtual string Gw()
        {
            string result = inner.A().Vo();
            return result;
        }

        public virtual string Gz()
        {
            string result = inner.A().eB();
            return result;
        }

        /// <summary>
        /// Writes G(value) on the inner.A() object, the counterpart of Gz().
        /// </summary>
        public virtual void qi(string value)
        {
            try
            {
                inner.A().G(value);
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Returns et() of the inner.A() object, uncopied.
        /// </summary>
        public virtual byte[] sH()
        {
            byte[] result = inner.A().et();
            return result;
        }

        /// <summary>
        /// Cloned array path into P on the inner.A() object.
        /// </summary>
        public virtual void Dom(byte[] value)
        {
            try
            {
                inner.A().P(value != null ? (byte[])value.Clone() : null);
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Byte-range path into P on the inner.A() object through XYn.q.
        /// </summary>
        public virtual void h(byte[] data, int start, int count)
        {
            try
            {
                inner.A().P(XYn.q(data, start, count));
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// String path into P on the inner.A() object through XYn.nHa.
        /// </summary>
        public virtual void Dom(string value)
        {
            try
            {
                inner.A().P(XYn.nHa(value));
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Start of the iF family. It mirrors the Qi and Qe families overload for overload, but
        /// hands each new eLA to inner.iF.
        /// </summary>
        public virtual void sl()
        {
            try
            {
                inner.iF(new eLA());
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Single-string eLA passed to iF.
        /// </summary>
        public virtual void DoH(string value)
        {
            try
            {
                inner.iF(new eLA(value));
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Cloned byte array wrapped in a new eLA for iF.
        /// </summary>
        public virtual void DoH(byte[] value)
        {
            try
            {
                inner.iF(new eLA(value != null ? (byte[])value.Clone() : null));
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Four strings to eLA and then to iF, with storeType unchecked.
        /// </summary>
        public virtual void BC(int storeType, string store, string password, string subject)
        {
            try
            {
                inner.iF(new eLA(storeType, store, password, subject));
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Adds option, choosing the five-argument eLA constructor.
        /// </summary>
        public virtual void QR(int storeType, string store, string password, string subject, string option)
        {
            try
            {
                inner.iF(new eLA(storeType, store, password, subject, option));
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// subject bytes are cloned before building the eLA.
        /// </summary>
        public virtual void BC(int storeType, string store, string password, byte[] subject)
        {
            try
            {
                inner.iF(new eLA(storeType, store, password, subject != null ? (byte[])subject.Clone() : null));
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// store bytes are cloned before building the eLA.
        /// </summary>
        public virtual void BC(int storeType, byte[] store, string password, string subject)
        {
            try
            {
                inner.iF(new eLA(storeType, store != null ? (byte[])store.Clone() : null, password, subject));
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// store bytes are cloned, and option is passed through.
        /// </summary>
        public virtual void QR(int storeType, byte[] store, string password, string subject, string option)
        {
            try
            {
                inner.iF(new eLA(storeType, store != null ? (byte[])store.Clone() : null, password, subject, option));
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Both arrays are cloned independently before the eLA is built.
        /// </summary>
        public virtual void BC(int storeType, byte[] store, string password, byte[] subject)
        {
            try
            {
                inner.iF(new eLA(storeType, store != null ? (byte[])store.Clone() : null, password, subject != null ? (byte[])subject.Clone() : null));
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// True when inner.GR() returns null. The readers below need that object to be present.
        /// </summary>
        public virtual bool sG()
        {
            try
            {
                return inner.GR() == null;
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Readers ss through st return eD, eI, eF, VB, Vz, te, VY, VL, Vt, VV, Vu, Vg, Vq, Vx and
        /// VP of the inner.GR() object, with no htc wrapping.
        /// </summary>
        public virtual string ss()
        {
            string result = inner.GR().eD();
            return result;
        }

        public virtual string se()
        {
            string result = inner.GR().eI();
            return result;
        }

        public virtual string so()
        {
            string result = inner.GR().eF();
            return result;
        }

        public virtual string sc()
        {
            string result = inner.GR().VB();
            return result;
        }

        public virtual string sy()
        {
            string result = inner.GR().Vz();
            return result;
        }

        public virtual string sP()
        {
            string result = inner.GR().te();
            return result;
        }

        public virtual string si()
        {
            string result = inner.GR().VY();
            return result;
        }

        public virtual string sv()
        {
            string result = inner.GR().VL();
            return result;
        }

        /// <summary>
        /// Bool reader Vt() on the inner.GR() object.
        /// </summary>
        public virtual bool sj()
        {
            bool result = inner.GR().Vt();
            return result;
        }

        public virtual string sn()
        {
            string result = inner.GR().VV();
            return result;
        }

        public virtual string sK()
        {
            string result = inner.GR().Vu();
            return result;
        }

        public virtual string sA()
        {
            string result = inner.GR().Vg();
            return result;
        }

        /// <summary>
        /// Integer reader Vq() on the inner.GR() object.
        /// </summary>
        public virtual int sm()
        {
            int result = inner.GR().Vq();
            return result;
        }

        public virtual string sQ()
        {
            string result = inner.GR().Vx();
            return result;
        }

        public virtual string st()
        {
            string result = inner.GR().VP();
            return result;
        }

        /// <summary>
        /// Returns the F() array of the inner.GR() object without copying.
        /// </summary>
        public virtual byte[] sR()
        {
            byte[] result = inner.GR().F();
            return result;
        }

        /// <summary>
        /// Cloned array path into F on the inner.GR() object.
        /// </summary>
        public virtual void Dog(byte[] value)
        {
            try
            {
                inner.GR().F(value != null ? (byte[])value.Clone() : null);
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Byte-range path into F on the inner.GR() object through XYn.q.
        /// </summary>
        public virtual void X(byte[] data, int start, int count)
        {
            try
            {
                inner.GR().F(XYn.q(data, start, count));
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// String path into F on the inner.GR() object through XYn.nHa.
        /// </summary>
        public virtual void Dog(string value)
        {
            try
            {
                inner.GR().F(XYn.nHa(value));
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// sx reads z() of the inner.GR() object, and qc writes it through s(value).
        /// </summary>
        public virtual string sx()
        {
            string result = inner.GR().z();
            return result;
        }

        public virtual void qc(string value)
        {
            try
            {
                inner.GR().s(value);
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Raw code eY() of the inner.GR() object. sU names it, and DoL writes it.
        /// </summary>
        public virtual int sF()
        {
            int result = inner.GR().eY();
            return result;
        }

        /// <summary>
        /// Same 25-name table as ly() and Gt(). For example, 0 gives "USER" and 99 gives "AUTO".
        /// Other values raise htc, which becomes XoQ.
        /// </summary>
        public virtual string sU()
        {
            int value;
            try
            {
                value = this.sF();
                switch (value)
                {
                    case 0:
                        return "USER";
                    case 1:
                        return "MACHINE";
                    case 2:
                        return "PFXFILE";
                    case 3:
                        return "PFXBLOB";
                    case 4:
                        return "JKSFILE";
                    case 5:
                        return "JKSBLOB";
                    case 6:
                        return "PEMKEY_FILE";
                    case 7:
                        return "PEMKEY_BLOB";
                    case 8:
                        return "PUBLIC_KEY_FILE";
                    case 9:
                        return "PUBLIC_KEY_BLOB";
                    case 10:
                        return "SSHPUBLIC_KEY_BLOB";
                    case 11:
                        return "P7BFILE";
                    case 12:
                        return "P7BBLOB";
                    case 13:
                        return "SSHPUBLIC_KEY_FILE";
                    case 14:
                        return "PPKFILE";
                    case 15:
                        return "PPKBLOB";
                    case 16:
                        return "XMLFILE";
                    case 17:
                        return "XMLBLOB";
                    case 18:
                        return "JWKFILE";
                    case 19:
                        return "JWKBLOB";
                    case 20:
                        return "SECURITY_KEY";
                    case 21:
                        return "BCFKSFILE";
                    case 22:
                        return "BCFKSBLOB";
                    case 23:
                        return "PKCS11";
                    case 99:
                        return "AUTO";
                    default:
                        throw new htc("The Enum value '" + value + "' is invalid.");
                }
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Writes any integer through r(value) on the inner.GR() object, with no range check.
        /// </summary>
        public virtual void DoL(int value)
        {
            try
            {
                inner.GR().r(value);
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Case-insensitive lookup mirroring sU(). For example, "Machine" is upper-cased to
        /// "MACHINE" and gives DoL(1). Null or unknown text becomes XoQ.
        /// </summary>
        public virtual void DoL(string value)
        {
            try
            {
                bool hasValue = !(value == null);
                if (!hasValue)
                {
                    throw new htc("The Enum string value can't be null.");
                }
                switch (value.ToUpper())
                {
                    case "USER":
                        DoL(0);
                        break;
                    case "MACHINE":
                        DoL(1);
                        break;
                    case "PFXFILE":
                        DoL(2);
                        break;
                    case "PFXBLOB":
                        DoL(3);
                        break;
                    case "JKSFILE":
                        DoL(4);
                        break;
                    case "JKSBLOB":
                        DoL(5);
                        break;
                    case "PEMKEY_FILE":
                        DoL(6);
                        break;
                    case "PEMKEY_BLOB":
                        DoL(7);
                        break;
                    case "PUBLIC_KEY_FILE":
                        DoL(8);
                        break;
                    case "PUBLIC_KEY_BLOB":
                        DoL(9);
                        break;
                    case "SSHPUBLIC_KEY_BLOB":
                        DoL(10);
                        break;
                    case "P7BFILE":
                        DoL(11);
                        break;
                    case "P7BBLOB":
                        DoL(12);
                        break;
                    case "SSHPUBLIC_KEY_FILE":
                        DoL(13);
                        break;
                    case "PPKFILE":
                        DoL(14);
                        break;
                    case "PPKBLOB":
                        DoL(15);
                        break;
                    case "XMLFILE":
                        DoL(16);
                        break;
                    case "XMLBLOB":
                        DoL(17);
                        break;
                    case "JWKFILE":
                        DoL(18);
                        break;
                    case "JWKBLOB":
                        DoL(19);
                        break;
                    case "SECURITY_KEY":
                        DoL(20);
                        break;
                    case "BCFKSFILE":
                        DoL(21);
                        break;
                    case "BCFKSBLOB":
                        DoL(22);
                        break;
                    case "PKCS11":
                        DoL(23);
                        break;
                    case "AUTO":
                        DoL(99);
                        break;
                    default:
                        throw new htc("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Readers sd through es return en, Vk, VW, Va, VR, VF, Vo and eB of the inner.GR() object.
        /// </summary>
        public virtual string sd()
        {
            string result = inner.GR().en();
            return result;
        }

        public virtual string sb()
        {
            string result = inner.GR().Vk();
            return result;
        }

        public virtual string sw()
        {
            string result = inner.GR().VW();
            return result;
        }

        public virtual string sz()
        {
            string result = inner.GR().Va();
            return result;
        }

        public virtual string eH()
        {
            string result = inner.GR().VR();
            return result;
        }

        /// <summary>
        /// Integer reader VF() on the inner.GR() object.
        /// </summary>
        public virtual int el()
        {
            int result = inner.GR().VF();
            return result;
        }

        public virtual string eG()
        {
            string result = inner.GR().Vo();
            return result;
        }

        public virtual string es()
        {
            string result = inner.GR().eB();
            return result;
        }

        /// <summary>
        /// Writes G(value) on the inner.GR() object, the counterpart of es().
        /// </summary>
        public virtual void qV(string value)
        {
            try
            {
                inner.GR().G(value);
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Returns et() of the inner.GR() object, uncopied. This ee() overload is separate from
        /// ee(int, int), which writes hWV items.
        /// </summary>
        public virtual byte[] ee()
        {
            byte[] result = inner.GR().et();
            return result;
        }

        /// <summary>
        /// Cloned array path into P on the inner.GR() object.
        /// </summary>
        public virtual void DoI(byte[] value)
        {
            try
            {
                inner.GR().P(value != null ? (byte[])value.Clone() : null);
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Byte-range path into P on the inner.GR() object through XYn.q.
        /// </summary>
        public virtual void P(byte[] data, int start, int count)
        {
            try
            {
                inner.GR().P(XYn.q(data, start, count));
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// String path into P on the inner.GR() object through XYn.nHa.
        /// </summary>
        public virtual void DoI(string value)
        {
            try
            {
                inner.GR().P(XYn.nHa(value));
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// eo reads inner.Gv(), and qn writes inner.iB(value).
        /// </summary>
        public virtual string eo()
        {
            string result = inner.Gv();
            return result;
        }

        public virtual void qn(string value)
        {
            try
            {
                inner.iB(value);
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// ec reads inner.Gi(), and qy writes inner.rZ(value).
        /// </summary>
        public virtual string ec()
        {
            string result = inner.Gi();
            return result;
        }

        public virtual void qy(string value)
        {
            try
            {
                inner.rZ(value);
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// ey reads inner.ss(), and qX writes inner.iS(value), which the constructor called with an
        /// empty string.
        /// </summary>
        public virtual string ey()
        {
            string result = inner.ss();
            return result;
        }

        public virtual void qX(string value)
        {
            try
            {
                inner.iS(value);
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Raw code from inner.so(). ei() accepts only 0 and 1.
        /// </summary>
        public virtual int eP()
        {
            int result = inner.so();
            return result;
        }

        /// <summary>
        /// 0 gives "DIGEST" and 1 gives "TEXT". Any other code raises htc, which the catch rethrows
        /// as XoQ.
        /// </summary>
        public virtual string ei()
        {
            int value;
            try
            {
                value = this.eP();
                switch (value)
                {
                    case 0:
                        return "DIGEST";
                    case 1:
                        return "TEXT";
                    default:
                        throw new htc("The Enum value '" + value + "' is invalid.");
                }
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Writes through inner.iZ, the setter the constructor called with 0. No range check is
        /// applied here.
        /// </summary>
        public virtual void Doo(int value)
        {
            try
            {
                inner.iZ(value);
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Case-insensitive: "text" becomes "TEXT" and gives Doo(1). Null or any other name becomes
        /// XoQ.
        /// </summary>
        public virtual void Doo(string value)
        {
            try
            {
                bool hasValue = !(value == null);
                if (!hasValue)
                {
                    throw new htc("The Enum string value can't be null.");
                }
                switch (value.ToUpper())
                {
                    case "DIGEST":
                        Doo(0);
                        break;
                    case "TEXT":
                        Doo(1);
                        break;
                    default:
                        throw new htc("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// ev reads inner.sG(), and qD writes inner.iA(value), which the constructor called with an
        /// empty string.
        /// </summary>
        public virtual string ev()
        {
            string result = inner.sG();
            return result;
        }

        public virtual void qD(string value)
        {
            try
            {
                inner.iA(value);
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// ej reads inner.ly(), and qK writes inner.rd(value), with no range check.
        /// </summary>
        public virtual int ej()
        {
            int result = inner.ly();
            return result;
        }

        public virtual void qK(int value)
        {
            try
            {
                inner.rd(value);
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Returns the string inner.nfK produces for value. htc is rethrown as XoQ.
        /// </summary>
        public virtual string qz(string value)
        {
            try
            {
                return inner.nfK(value);
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// en, eK, eA and em take no arguments and call inner.li, lv, lj and ln respectively,
        /// adding only the htc-to-XoQ conversion.
        /// </summary>
        public virtual void en()
        {
            try
            {
                inner.li();
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        public virtual void eK()
        {
            try
            {
                inner.lv();
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        public virtual void eA()
        {
            try
            {
                inner.lj();
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        public virtual void em()
        {
            try
            {
                inner.ln();
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// The stream is cast to eLm and passed to inner.rj. Jr below does the same with inner.rg.
        /// </summary>
        public virtual void Jq(System.IO.Stream stream)
        {
            try
            {
                inner.rj((eLm)stream);
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        public virtual void Jr(System.IO.Stream stream)
        {
            try
            {
                inner.rg((eLm)stream);
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// eQ, et and eR call inner.lK, lA and lm with no arguments, wrapping htc as XoQ.
        /// </summary>
        public virtual void eQ()
        {
            try
            {
                inner.lK();
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        public virtual void et()
        {
            try
            {
                inner.lA();
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        public virtual void eR()
        {
            try
            {
                inner.lm();
            }
            catch (htc ex)
            {
                throw new XoQ(ex);
            }
        }

        /// <summary>
        /// Forwards code and description to the listener's D method, or does nothing when no
        /// listener was given.
        /// </summary>
        public virtual void v(int code, string description)
        {
            bool hasListener = events != null;
            if (hasListener)
            {
                events.D(code, description);
            }
        }

        /// <summary>
        /// Forwards both strings to the listener's V method when a listener exists.
        /// </summary>
        public virtual void mZ(string first, string second)
        {
            bool hasListener = events != null;
            if (hasListener)
            {
                events.V(first, second);
            }
        }

        /// <summary>
        /// Forwards four strings to the listener's S method when a listener exists.
        /// </summary>
        public virtual void Ev(string first, string second, string third, string fourth)
        {
            bool hasListener = events != null;
            if (hasListener)
            {
                events.S(first, second, third, fourth);
            }
        }

        /// <summary>
        /// Passes data to the listener's H method without cloning it, so the listener sees the
        /// caller's array itself.
        /// </summary>
        public virtual void Et(string first, string second, string third, byte[] data)
        {
            bool hasListener = events != null;
            if (hasListener)
            {
                events.H(first, second, third, data);
            }
        }

        /// <summary>
        /// Passes both arrays on to the listener's k method uncopied. Nothing happens when events
        /// is null.
        /// </summary>
        public virtual void Ea(string first, string[] names, string third, bool[] flags)
        {
            bool hasListener = events != null;
            if (hasListener)
            {
                events.k(first, names, third, flags);
            }
        }
    }
}
