/*
 * Wraps one hSW instance and exposes its settings and actions as public virtual members, each
 * forwarding either to the component itself or to one of three objects it returns through c(),
 * Qi() and Qr(). Setters and actions catch htc from the component and rethrow it wrapped in XoQ,
 * while most plain getters call straight through and let any exception escape unchanged. Several
 * integer settings appear twice, once as a raw number and once as an upper-case name, with a
 * switch table for each direction. Byte arrays passed in are mostly cloned first, and events reach
 * the optional XkU listener only when one was supplied. The component is created in the
 * constructor and released by Dispose, and every member except the event forwarders dereferences
 * it, so calls belong between those two points.
 */
using System;

namespace rys250J
{
/// <summary>
/// Adapts hSW to the hcV base type and controls the component's lifetime through IDisposable; the
/// two fields declared below are the only state this class keeps.
/// </summary>
internal class Xkc : hcV , IDisposable
{
    /// <summary>
    /// Chains to the one-argument constructor with no listener, so any event raised later is
    /// dropped.
    /// </summary>
    public Xkc() : this(null)
    {
    }
    
    /// <summary>
    /// Chains to the full constructor with a null owner, which makes this instance act as its own
    /// owner.
    /// </summary>
    public Xkc(XkU listener) : this(listener, null)
    {
    }
    
    /// <summary>
    /// The wrapped component; it stays null until the constructor assigns it and becomes null again
    /// after Dispose.
    /// </summary>
    hSW component = null;
    /// <summary>
    /// Optional receiver for forwarded events; when null, the five event methods at the end return
    /// without doing anything.
    /// </summary>
    XkU eventListener = null;

    /// <summary>
    /// Stores the listener first, then builds the component and seeds its settings. Any htc raised
    /// while building or seeding is discarded, so construction does not fail on it; if hSW's own
    /// constructor throws htc, component keeps its null value.
    /// </summary>
    public Xkc(XkU listener, Object owner)
    {
        eventListener = listener;
        try
        {
            // The component receives a reference back to this wrapper as its first argument, and
            // the owner falls back to this instance when null is passed; for example, Xkc()
            // reaches this line with owner == null and hands this in both positions.
            component = new hSW(this, owner == null ? this : owner);
            // Seeds the string settings with empty strings; the public setters reach the same
            // component methods later, for example s(string) calls O, c(string) calls A and
            // q(string) calls c.
            component.O("");
            component.A("");
            component.c("");
            component.U("");
            component.b("");
            component.r("");
            component.V("");
            // The integer setting that DEY writes through component.e starts at 0, which is
            // A128CBC_HS256 in the DEY and rd tables.
            component.e(0);
            component.wO("");
            // The setting DES writes through component.d starts at 0, which is RSA1_5 in the DES
            // and rt tables.
            component.d(0);
            // The byte setting starts as an empty array rather than null; es, the slice overload
            // of s and ec all write through this same j setter later.
            component.j(new byte[0]);
            component.l("");
            component.h("");
            // The setting DKw writes through component.F starts at 0, which is HS256 in the DKw
            // and ec tables.
            component.F(0);
        }
        catch (htc)
        {
        }
    }    
    /// <summary>
    /// Releases the component once; a second call finds component null and returns without doing
    /// anything.
    /// </summary>
    public void Dispose()
    {
        bool alreadyDisposed = (component == null);
        if (!alreadyDisposed)
        {
            component.Dispose();
            // Clearing the field is what turns a repeated Dispose into a no-op.
            component = null;
        }
    }
    /// <summary>
    /// Hands a default-constructed eLA to component.wA; every DEg, vQ and KL overload below ends in
    /// the same wA call with a differently built eLA.
    /// </summary>
    public virtual void r()
    {
        try
        {
            component.wA(new eLA());
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Same as r() except that the eLA is built from a store name.
    /// </summary>
    public virtual void DEg(string storeName)
    {
        try
        {
            component.wA(new eLA(storeName));
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// The blob is cloned before it reaches eLA, so later changes to the caller's array do not
    /// reach the component; a null blob is passed on as null instead of throwing here.
    /// </summary>
    public virtual void DEg(byte[] storeBlob)
    {
        try
        {
            component.wA(new eLA(storeBlob == null ? (byte[]) null : (byte[]) storeBlob.Clone()));
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Builds the eLA from flags and three strings; nothing is checked in this method, so any
    /// validation is left to eLA or wA.
    /// </summary>
    public virtual void vQ(int flags, string certAlias, string certFilePath, string certPassword)
    {
        try
        {
            component.wA(new eLA(flags, certAlias, certFilePath, certPassword));
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Like the string form of vQ with an extra subjectDN argument, passed to the five-argument eLA
    /// constructor.
    /// </summary>
    public virtual void KL(int flags, string certAlias, string certFilePath, string certPassword, string subjectDN)
    {
        try
        {
            component.wA(new eLA(flags, certAlias, certFilePath, certPassword, subjectDN));
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Byte-array password overload: the password is cloned, with null staying null, before it
    /// reaches eLA.
    /// </summary>
    public virtual void vQ(int flags, string certAlias, string certFilePath, byte[] certPassword)
    {
        try
        {
            component.wA(new eLA(flags, certAlias, certFilePath, certPassword == null ? (byte[]) null : (byte[]) certPassword.Clone()));
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Byte-array alias overload with the same clone-or-null handling as the password overloads.
    /// </summary>
    public virtual void vQ(int flags, byte[] certAlias, string certFilePath, string certPassword)
    {
        try
        {
            component.wA(new eLA(flags, certAlias == null ? (byte[]) null : (byte[]) certAlias.Clone(), certFilePath, certPassword));
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Five-argument form with a byte-array alias; only the alias is cloned, since the other
    /// arguments are strings.
    /// </summary>
    public virtual void KL(int flags, byte[] certAlias, string certFilePath, string certPassword, string subjectDN)
    {
        try
        {
            component.wA(new eLA(flags, certAlias == null ? (byte[]) null : (byte[]) certAlias.Clone(), certFilePath, certPassword, subjectDN));
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Alias and password are both byte arrays here, and each is cloned independently; either may
    /// be null.
    /// </summary>
    public virtual void vQ(int flags, byte[] certAlias, string certFilePath, byte[] certPassword)
    {
        try
        {
            component.wA(new eLA(flags, certAlias == null ? (byte[]) null : (byte[]) certAlias.Clone(), certFilePath, certPassword == null ? (byte[]) null : (byte[]) certPassword.Clone()));
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Returns true when component.c() yields null. The getters that follow call members on that
    /// result without checking it, so this test belongs before them.
    /// </summary>
    public virtual bool i()
    {
        try
        {
            return(component.c() == null);
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Plain getter with no try block: an htc from the component escapes unwrapped rather than as
    /// XoQ, and a null component.c() result raises NullReferenceException.
    /// </summary>
    public virtual string e()
    {
        string val = component.c().eD();    

        return val;
    }
    public virtual string h()
    {
        string val = component.c().eI();    

        return val;
    }
    public virtual string X()
    {
        string val = component.c().eF();    

        return val;
    }
    public virtual string P()
    {
        string val = component.c().VB();    

        return val;
    }
    public virtual string d()
    {
        string val = component.c().Vz();    

        return val;
    }
    public virtual string V()
    {
        string val = component.c().te();    

        return val;
    }
    public virtual string F()
    {
        string val = component.c().VY();    

        return val;
    }
    public virtual string j()
    {
        string val = component.c().VL();    

        return val;
    }
    public virtual bool W()
    {
        bool val = component.c().Vt();    

        return val;
    }
    public virtual string k()
    {
        string val = component.c().VV();    

        return val;
    }
    public virtual string A()
    {
        string val = component.c().Vu();    

        return val;
    }
    public virtual string U()
    {
        string val = component.c().Vg();    

        return val;
    }
    /// <summary>
    /// Returns the raw integer from Vq with no name mapping, unlike QX, which QP turns into a name.
    /// </summary>
    public virtual int c()
    {
        int val = component.c().Vq();    

        return val;
    }
    public virtual string Qr()
    {
        string val = component.c().Vx();    

        return val;
    }
    public virtual string Qi()
    {
        string val = component.c().VP();    

        return val;
    }
    /// <summary>
    /// Returns the component's array as it comes back; this wrapper clones inputs but not outputs,
    /// so a caller that changes the result should copy it first.
    /// </summary>
    public virtual byte[] Qe()
    {
        byte[] val = component.c().F();    

        return val;
    }
    /// <summary>
    /// Clones the input before writing through F, so the caller may reuse its array afterwards;
    /// null is passed on as null.
    /// </summary>
    public virtual void DEL(byte[] val)
    {
        try
        {
            component.c().F(val == null ? (byte[]) null : (byte[]) val.Clone());
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Writes the part of val selected by offset and length; XYn.q builds the value passed to F,
    /// and any range checking happens there, not here.
    /// </summary>
    public virtual void e(byte[] val, int offset, int length)
    {
        try
        {
            component.c().F(XYn.q(val, offset, length));
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// String overload: the text goes through XYn.nHa and then to the same F setter, so all three
    /// of these writers end in one setter.
    /// </summary>
    public virtual void DEL(string val)
    {
        try
        {
            component.c().F(XYn.nHa(val));
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    public virtual string Qh()
    {
        string val = component.c().z();    

        return val;
    }
    /// <summary>
    /// Writes a string through component.c().s, with the usual translation of htc to XoQ.
    /// </summary>
    public virtual void e(string val)
    {
        try
        {
            component.c().s(val);
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Raw number behind QP's name; no mapping or range check happens on this path.
    /// </summary>
    public virtual int QX()
    {
        int val = component.c().eY();    

        return val;
    }
    /// <summary>
    /// Maps QX's number to a name using a fixed table: 0 through 23 are consecutive and 99 is AUTO.
    /// Anything else, such as 24 or -1, throws htc, which the catch below turns into XoQ.
    /// </summary>
    public virtual string QP()
    {
        string ret;
        try
        {
            int val = QX();
            switch (val)
            {
                case 0: ret = "USER"; break;
                case 1: ret = "MACHINE"; break;
                case 2: ret = "PFXFILE"; break;
                case 3: ret = "PFXBLOB"; break;
                case 4: ret = "JKSFILE"; break;
                case 5: ret = "JKSBLOB"; break;
                case 6: ret = "PEMKEY_FILE"; break;
                case 7: ret = "PEMKEY_BLOB"; break;
                case 8: ret = "PUBLIC_KEY_FILE"; break;
                case 9: ret = "PUBLIC_KEY_BLOB"; break;
                case 10: ret = "SSHPUBLIC_KEY_BLOB"; break;
                case 11: ret = "P7BFILE"; break;
                case 12: ret = "P7BBLOB"; break;
                case 13: ret = "SSHPUBLIC_KEY_FILE"; break;
                case 14: ret = "PPKFILE"; break;
                case 15: ret = "PPKBLOB"; break;
                case 16: ret = "XMLFILE"; break;
                case 17: ret = "XMLBLOB"; break;
                case 18: ret = "JWKFILE"; break;
                case 19: ret = "JWKBLOB"; break;
                case 20: ret = "SECURITY_KEY"; break;
                case 21: ret = "BCFKSFILE"; break;
                case 22: ret = "BCFKSBLOB"; break;
                case 23: ret = "PKCS11"; break;
                case 99: ret = "AUTO"; break;
                default: throw new htc("The Enum value '"+ val +"' is invalid.");
            }
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
        return ret;
    }
    /// <summary>
    /// No range check happens in this method; whether a value such as 50 is refused depends on
    /// component.c().r, though QP would refuse it when mapping back.
    /// </summary>
    public virtual void DEI(int val)
    {
        try
        {
            component.c().r(val);
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Name-to-number counterpart of QP, using the same table in reverse. The null check must come
    /// first because val.ToUpper() would otherwise throw NullReferenceException, which the htc
    /// catch does not convert.
    /// </summary>
    public virtual void DEI(string val)
    {
        try
        {
            if (val == null)
            {
                throw new htc("The Enum string value can't be null.");
            }
            // Matching ignores case because the input is upper-cased first: "pfxfile" becomes
            // "PFXFILE" and calls DEI(2), while an unknown name falls to the default and throws.
            switch (val.ToUpper()) {
                case "USER": DEI(0); break; 
                case "MACHINE": DEI(1); break; 
                case "PFXFILE": DEI(2); break; 
                case "PFXBLOB": DEI(3); break; 
                case "JKSFILE": DEI(4); break; 
                case "JKSBLOB": DEI(5); break; 
                case "PEMKEY_FILE": DEI(6); break; 
                case "PEMKEY_BLOB": DEI(7); break; 
                case "PUBLIC_KEY_FILE": DEI(8); break; 
                case "PUBLIC_KEY_BLOB": DEI(9); break; 
                case "SSHPUBLIC_KEY_BLOB": DEI(10); break; 
                case "P7BFILE": DEI(11); break; 
                case "P7BBLOB": DEI(12); break; 
                case "SSHPUBLIC_KEY_FILE": DEI(13); break; 
                case "PPKFILE": DEI(14); break; 
                case "PPKBLOB": DEI(15); break; 
                case "XMLFILE": DEI(16); break; 
                case "XMLBLOB": DEI(17); break; 
                case "JWKFILE": DEI(18); break; 
                case "JWKBLOB": DEI(19); break; 
                case "SECURITY_KEY": DEI(20); break; 
                case "BCFKSFILE": DEI(21); break; 
                case "BCFKSBLOB": DEI(22); break; 
                case "PKCS11": DEI(23); break; 
                // AUTO maps to 99, outside the 0 to 23 run, which matches QP's table.
                case "AUTO": DEI(99); break; 
                default: throw new htc("The Enum string value '"+val+"' is invalid.");
            }
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    public virtual string Qd()
    {
        string val = component.c().en();    

        return val;
    }
    public virtual string QV()
    {
        string val = component.c().Vk();    

        return val;
    }
    public virtual string QF()
    {
        string val = component.c().VW();    

        return val;
    }
    public virtual string Qj()
    {
        string val = component.c().Va();    

        return val;
    }
    public virtual string QW()
    {
        string val = component.c().VR();    

        return val;
    }
    public virtual int Qk()
    {
        int val = component.c().VF();    

        return val;
    }
    public virtual string QA()
    {
        string val = component.c().Vo();    

        return val;
    }
    public virtual string QU()
    {
        string val = component.c().eB();    

        return val;
    }
    /// <summary>
    /// Wrapped string setter that sends the value to component.c().G.
    /// </summary>
    public virtual void V(string val)
    {
        try
        {
            component.c().G(val);
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Second byte-valued getter on the same object, returned without copying, like Qe.
    /// </summary>
    public virtual byte[] Qc()
    {
        byte[] val = component.c().et();    

        return val;
    }
    /// <summary>
    /// Clone-then-write overload for component.c().P; the slice and string overloads below reach
    /// the same setter.
    /// </summary>
    public virtual void DEo(byte[] val)
    {
        try
        {
            component.c().P(val == null ? (byte[]) null : (byte[]) val.Clone());
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Slice overload: XYn.q builds the value from val, offset and length before it goes to P.
    /// </summary>
    public virtual void V(byte[] val, int offset, int length)
    {
        try
        {
            component.c().P(XYn.q(val, offset, length));
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// String overload: XYn.nHa converts the text before it goes to P.
    /// </summary>
    public virtual void DEo(string val)
    {
        try
        {
            component.c().P(XYn.nHa(val));
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// rB through W(string) form getter and setter pairs over strings held directly on the
    /// component; the setters are ones the constructor seeded with empty strings.
    /// </summary>
    public virtual string rB()
    {
        string val = component.r();    

        return val;
    }
    /// <summary>
    /// Writes through component.O, the first setter seeded in the constructor.
    /// </summary>
    public virtual void s(string val)
    {
        try
        {
            component.O(val);
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    public virtual string rQ()
    {
        string val = component.i();    

        return val;
    }
    /// <summary>
    /// Writes through component.A.
    /// </summary>
    public virtual void c(string val)
    {
        try
        {
            component.A(val);
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    public virtual string rr()
    {
        string val = component.e();    

        return val;
    }
    /// <summary>
    /// Writes through component.c(string), which is not the parameterless c() that returns the
    /// first object.
    /// </summary>
    public virtual void q(string val)
    {
        try
        {
            component.c(val);
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    public virtual string ri()
    {
        string val = component.h();    

        return val;
    }
    /// <summary>
    /// Writes through component.U.
    /// </summary>
    public virtual void P(string val)
    {
        try
        {
            component.U(val);
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    public virtual string re()
    {
        string val = component.X();    

        return val;
    }
    /// <summary>
    /// Writes through component.b.
    /// </summary>
    public virtual void k(string val)
    {
        try
        {
            component.b(val);
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    public virtual string rh()
    {
        string val = component.P();    

        return val;
    }
    /// <summary>
    /// Writes through component.r(string), a different overload from the parameterless r() read by
    /// rB.
    /// </summary>
    public virtual void W(string val)
    {
        try
        {
            component.r(val);
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Reads an entry of the collection returned by component.Qh(), cast to hSo. A wrong entry type
    /// raises InvalidCastException from the cast, and with no try block here any failure escapes
    /// unwrapped.
    /// </summary>
    public virtual int F(int arrayIndex)
    {
        int val = ((hSo)component.Qh()[arrayIndex]).i();    

        return val;
    }
    /// <summary>
    /// Setter for the same entry; only htc becomes XoQ, so a cast failure still escapes as
    /// InvalidCastException.
    /// </summary>
    public virtual void d(int arrayIndex, int val)
    {
        try
        {
            ((hSo)component.Qh()[arrayIndex]).O(val);
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// String reader for the same indexed entry, with the same unwrapped failure behaviour as
    /// F(int).
    /// </summary>
    public virtual string z(int arrayIndex)
    {
        string val = ((hSo)component.Qh()[arrayIndex]).G();    

        return val;
    }
    /// <summary>
    /// Writes the entry's k value; the index is not checked here.
    /// </summary>
    public virtual void k(int arrayIndex, string val)
    {
        try
        {
            ((hSo)component.Qh()[arrayIndex]).k(val);
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Second string reader on the indexed hSo entry.
    /// </summary>
    public virtual string eY(int arrayIndex)
    {
        string val = ((hSo)component.Qh()[arrayIndex]).V();    

        return val;
    }
    /// <summary>
    /// Writes through the entry's c setter, wrapped like the other setters.
    /// </summary>
    public virtual void i(int arrayIndex, string val)
    {
        try
        {
            ((hSo)component.Qh()[arrayIndex]).c(val);
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Reads component.d(); ee writes the related value through component.V(string), which the
    /// constructor seeded with an empty string.
    /// </summary>
    public virtual string rX()
    {
        string val = component.d();    

        return val;
    }
    public virtual void ee(string val)
    {
        try
        {
            component.V(val);
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Raw number behind rd's name; DEY writes this setting through component.e.
    /// </summary>
    public virtual int rP()
    {
        int val = component.V();    

        return val;
    }
    /// <summary>
    /// Six entries, 0 through 5, with no extra escape value; 6 or higher throws htc and is rethrown
    /// as XoQ.
    /// </summary>
    public virtual string rd()
    {
        string ret;
        try
        {
            int val = rP();
            switch (val)
            {
                case 0: ret = "A128CBC_HS256"; break;
                case 1: ret = "A192CBC_HS384"; break;
                case 2: ret = "A256CBC_HS512"; break;
                case 3: ret = "A128GCM"; break;
                case 4: ret = "A192GCM"; break;
                case 5: ret = "A256GCM"; break;
                default: throw new htc("The Enum value '"+ val +"' is invalid.");
            }
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
        return ret;
    }
    /// <summary>
    /// Writes the number unchecked; DEY(string) funnels into this overload.
    /// </summary>
    public virtual void DEY(int val)
    {
        try
        {
            component.e(val);
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Same upper-case lookup as DEI: "a256gcm" becomes "A256GCM" and stores 5, while null is
    /// refused before ToUpper runs.
    /// </summary>
    public virtual void DEY(string val)
    {
        try
        {
            if (val == null)
            {
                throw new htc("The Enum string value can't be null.");
            }
            switch (val.ToUpper()) {
                case "A128CBC_HS256": DEY(0); break; 
                case "A192CBC_HS384": DEY(1); break; 
                case "A256CBC_HS512": DEY(2); break; 
                case "A128GCM": DEY(3); break; 
                case "A192GCM": DEY(4); break; 
                case "A256GCM": DEY(5); break; 
                default: throw new htc("The Enum string value '"+val+"' is invalid.");
            }
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Reads component.U(); eV writes through component.wO, which the constructor seeded with an
    /// empty string.
    /// </summary>
    public virtual string rV()
    {
        string val = component.U();    

        return val;
    }
    public virtual void eV(string val)
    {
        try
        {
            component.wO(val);
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Raw number behind rt's name, written by DES through component.d.
    /// </summary>
    public virtual int rF()
    {
        int val = component.F();    

        return val;
    }
    /// <summary>
    /// Table of 17 names numbered 0 through 16; the constructor's d(0) seed corresponds to RSA1_5
    /// here.
    /// </summary>
    public virtual string rt()
    {
        string ret;
        try
        {
            int val = rF();
            switch (val)
            {
                case 0: ret = "RSA1_5"; break;
                case 1: ret = "RSA_OAEP"; break;
                case 2: ret = "RSA_OAEP_256"; break;
                case 3: ret = "A128KW"; break;
                case 4: ret = "A192KW"; break;
                case 5: ret = "A256KW"; break;
                case 6: ret = "DIR"; break;
                case 7: ret = "ECDH_ES"; break;
                case 8: ret = "ECDH_ES_A128KW"; break;
                case 9: ret = "ECDH_ES_A192KW"; break;
                case 10: ret = "ECDH_ES_A256KW"; break;
                case 11: ret = "A128GCMKW"; break;
                case 12: ret = "A192GCMKW"; break;
                case 13: ret = "A256GCMKW"; break;
                case 14: ret = "PBES2_HS256_A128KW"; break;
                case 15: ret = "PBES2_HS384_A192KW"; break;
                case 16: ret = "PBES2_HS512_A256KW"; break;
                default: throw new htc("The Enum value '"+ val +"' is invalid.");
            }
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
        return ret;
    }
    /// <summary>
    /// Writes the number unchecked; DES(string) funnels into this overload.
    /// </summary>
    public virtual void DES(int val)
    {
        try
        {
            component.d(val);
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Example: "rsa_oaep_256" upper-cases to "RSA_OAEP_256" and writes 2, and "dir" writes 6.
    /// </summary>
    public virtual void DES(string val)
    {
        try
        {
            if (val == null)
            {
                throw new htc("The Enum string value can't be null.");
            }
            switch (val.ToUpper()) {
                case "RSA1_5": DES(0); break; 
                case "RSA_OAEP": DES(1); break; 
                case "RSA_OAEP_256": DES(2); break; 
                case "A128KW": DES(3); break; 
                case "A192KW": DES(4); break; 
                case "A256KW": DES(5); break; 
                case "DIR": DES(6); break; 
                case "ECDH_ES": DES(7); break; 
                case "ECDH_ES_A128KW": DES(8); break; 
                case "ECDH_ES_A192KW": DES(9); break; 
                case "ECDH_ES_A256KW": DES(10); break; 
                case "A128GCMKW": DES(11); break; 
                case "A192GCMKW": DES(12); break; 
                case "A256GCMKW": DES(13); break; 
                case "PBES2_HS256_A128KW": DES(14); break; 
                case "PBES2_HS384_A192KW": DES(15); break; 
                case "PBES2_HS512_A256KW": DES(16); break; 
                default: throw new htc("The Enum string value '"+val+"' is invalid.");
            }
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Same indexed pattern as the Qh accessors, but over component.Qe() with entries cast to hSP.
    /// </summary>
    public virtual int et(int arrayIndex)
    {
        int val = ((hSP)component.Qe()[arrayIndex]).V();    

        return val;
    }
    /// <summary>
    /// Indexed integer setter on the hSP entry; only htc is translated.
    /// </summary>
    public virtual void W(int arrayIndex, int val)
    {
        try
        {
            ((hSP)component.Qe()[arrayIndex]).j(val);
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// String reader on the indexed hSP entry.
    /// </summary>
    public virtual string eL(int arrayIndex)
    {
        string val = ((hSP)component.Qe()[arrayIndex]).d();    

        return val;
    }
    /// <summary>
    /// Writes through the entry's h setter.
    /// </summary>
    public virtual void s(int arrayIndex, string val)
    {
        try
        {
            ((hSP)component.Qe()[arrayIndex]).h(val);
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Reads through the entry's parameterless k().
    /// </summary>
    public virtual string eu(int arrayIndex)
    {
        string val = ((hSP)component.Qe()[arrayIndex]).k();    

        return val;
    }
    /// <summary>
    /// Writes through the entry's k(string) overload.
    /// </summary>
    public virtual void N(int arrayIndex, string val)
    {
        try
        {
            ((hSP)component.Qe()[arrayIndex]).k(val);
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Returns component.k() as it comes back, without copying.
    /// </summary>
    public virtual byte[] rj()
    {
        byte[] val = component.k();    

        return val;
    }
    /// <summary>
    /// Passes the caller's array to component.j without the clone step that the slot setters use.
    /// </summary>
    public virtual void es(byte[] val)
    {
        try
        {
            component.j(val);
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Slice form: XYn.q builds the value from val, offset and length before it goes to j.
    /// </summary>
    public virtual void s(byte[] val, int offset, int length)
    {
        try
        {
            component.j(XYn.q(val, offset, length));
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// String form: XWL.T converts the text, taking component.SY() as a second input, and the
    /// result goes to the same j setter.
    /// </summary>
    public virtual void ec(string val)
    {
        try
        {
            component.j(XWL.T(val, component.SY()));
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Reads component.A(); en writes the related value through component.l(string), seeded empty
    /// in the constructor.
    /// </summary>
    public virtual string rg()
    {
        string val = component.A();    

        return val;
    }
    public virtual void en(string val)
    {
        try
        {
            component.l(val);
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Reads component.W(); eH writes through component.h, also seeded empty.
    /// </summary>
    public virtual string rY()
    {
        string val = component.W();    

        return val;
    }
    public virtual void eH(string val)
    {
        try
        {
            component.h(val);
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Counterpart of r() for the second loader, component.wU; the DER, vt and KI overloads mirror
    /// DEg, vQ and KL argument for argument.
    /// </summary>
    public virtual void rW()
    {
        try
        {
            component.wU(new eLA());
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    public virtual void DER(string storeName)
    {
        try
        {
            component.wU(new eLA(storeName));
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Blob is cloned before it reaches eLA, with null staying null.
    /// </summary>
    public virtual void DER(byte[] storeBlob)
    {
        try
        {
            component.wU(new eLA(storeBlob == null ? (byte[]) null : (byte[]) storeBlob.Clone()));
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Four-argument string form for wU; no checks happen in this method.
    /// </summary>
    public virtual void vt(int flags, string certAlias, string certFilePath, string certPassword)
    {
        try
        {
            component.wU(new eLA(flags, certAlias, certFilePath, certPassword));
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Adds subjectDN to the vt form for wU.
    /// </summary>
    public virtual void KI(int flags, string certAlias, string certFilePath, string certPassword, string subjectDN)
    {
        try
        {
            component.wU(new eLA(flags, certAlias, certFilePath, certPassword, subjectDN));
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Password bytes are cloned before they reach eLA.
    /// </summary>
    public virtual void vt(int flags, string certAlias, string certFilePath, byte[] certPassword)
    {
        try
        {
            component.wU(new eLA(flags, certAlias, certFilePath, certPassword == null ? (byte[]) null : (byte[]) certPassword.Clone()));
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Alias bytes are cloned before they reach eLA.
    /// </summary>
    public virtual void vt(int flags, byte[] certAlias, string certFilePath, string certPassword)
    {
        try
        {
            component.wU(new eLA(flags, certAlias == null ? (byte[]) null : (byte[]) certAlias.Clone(), certFilePath, certPassword));
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Five-argument form with a byte-array alias for wU.
    /// </summary>
    public virtual void KI(int flags, byte[] certAlias, string certFilePath, string certPassword, string subjectDN)
    {
        try
        {
            component.wU(new eLA(flags, certAlias == null ? (byte[]) null : (byte[]) certAlias.Clone(), certFilePath, certPassword, subjectDN));
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Both byte arrays are cloned independently, and either may be null.
    /// </summary>
    public virtual void vt(int flags, byte[] certAlias, string certFilePath, byte[] certPassword)
    {
        try
        {
            component.wU(new eLA(flags, certAlias == null ? (byte[]) null : (byte[]) certAlias.Clone(), certFilePath, certPassword == null ? (byte[]) null : (byte[]) certPassword.Clone()));
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Null test for component.Qi(); rm through DEZ(string) call into that object unchecked, so
    /// this belongs before them.
    /// </summary>
    public virtual bool ro()
    {
        try
        {
            return(component.Qi() == null);
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Unwrapped getter on the second object, the counterpart of e() on the first.
    /// </summary>
    public virtual string rm()
    {
        string val = component.Qi().eD();    

        return val;
    }
    public virtual string rk()
    {
        string val = component.Qi().eI();    

        return val;
    }
    public virtual string rn()
    {
        string val = component.Qi().eF();    

        return val;
    }
    public virtual string rL()
    {
        string val = component.Qi().VB();    

        return val;
    }
    public virtual string rA()
    {
        string val = component.Qi().Vz();    

        return val;
    }
    public virtual string rS()
    {
        string val = component.Qi().te();    

        return val;
    }
    public virtual string rU()
    {
        string val = component.Qi().VY();    

        return val;
    }
    public virtual string rc()
    {
        string val = component.Qi().VL();    

        return val;
    }
    public virtual bool rZ()
    {
        bool val = component.Qi().Vt();    

        return val;
    }
    public virtual string iB()
    {
        string val = component.Qi().VV();    

        return val;
    }
    public virtual string iQ()
    {
        string val = component.Qi().Vu();    

        return val;
    }
    public virtual string ir()
    {
        string val = component.Qi().Vg();    

        return val;
    }
    public virtual int ii()
    {
        int val = component.Qi().Vq();    

        return val;
    }
    public virtual string ie()
    {
        string val = component.Qi().Vx();    

        return val;
    }
    public virtual string ih()
    {
        string val = component.Qi().VP();    

        return val;
    }
    /// <summary>
    /// Byte array returned without copying.
    /// </summary>
    public virtual byte[] iX()
    {
        byte[] val = component.Qi().F();    

        return val;
    }
    /// <summary>
    /// Clones the input, null staying null, before writing through component.Qi().F.
    /// </summary>
    public virtual void DEp(byte[] val)
    {
        try
        {
            component.Qi().F(val == null ? (byte[]) null : (byte[]) val.Clone());
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Slice overload through XYn.q to the same F setter.
    /// </summary>
    public virtual void c(byte[] val, int offset, int length)
    {
        try
        {
            component.Qi().F(XYn.q(val, offset, length));
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// String overload through XYn.nHa to the same F setter.
    /// </summary>
    public virtual void DEp(string val)
    {
        try
        {
            component.Qi().F(XYn.nHa(val));
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    public virtual string iP()
    {
        string val = component.Qi().z();    

        return val;
    }
    public virtual void eJ(string val)
    {
        try
        {
            component.Qi().s(val);
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Raw number behind iV's name.
    /// </summary>
    public virtual int id()
    {
        int val = component.Qi().eY();    

        return val;
    }
    /// <summary>
    /// Same table as QP, applied to id()'s number; unknown values become XoQ.
    /// </summary>
    public virtual string iV()
    {
        string ret;
        try
        {
            int val = id();
            switch (val)
            {
                case 0: ret = "USER"; break;
                case 1: ret = "MACHINE"; break;
                case 2: ret = "PFXFILE"; break;
                case 3: ret = "PFXBLOB"; break;
                case 4: ret = "JKSFILE"; break;
                case 5: ret = "JKSBLOB"; break;
                case 6: ret = "PEMKEY_FILE"; break;
                case 7: ret = "PEMKEY_BLOB"; break;
                case 8: ret = "PUBLIC_KEY_FILE"; break;
                case 9: ret = "PUBLIC_KEY_BLOB"; break;
                case 10: ret = "SSHPUBLIC_KEY_BLOB"; break;
                case 11: ret = "P7BFILE"; break;
                case 12: ret = "P7BBLOB"; break;
                case 13: ret = "SSHPUBLIC_KEY_FILE"; break;
                case 14: ret = "PPKFILE"; break;
                case 15: ret = "PPKBLOB"; break;
                case 16: ret = "XMLFILE"; break;
                case 17: ret = "XMLBLOB"; break;
                case 18: ret = "JWKFILE"; break;
                case 19: ret = "JWKBLOB"; break;
                case 20: ret = "SECURITY_KEY"; break;
                case 21: ret = "BCFKSFILE"; break;
                case 22: ret = "BCFKSBLOB"; break;
                case 23: ret = "PKCS11"; break;
                case 99: ret = "AUTO"; break;
                default: throw new htc("The Enum value '"+ val +"' is invalid.");
            }
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
        return ret;
    }
    /// <summary>
    /// Writes through component.Qi().r without a range check in this method.
    /// </summary>
    public virtual void DEJ(int val)
    {
        try
        {
            component.Qi().r(val);
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Same reverse table as DEI, writing through component.Qi().r; null is refused before ToUpper
    /// runs.
    /// </summary>
    public virtual void DEJ(string val)
    {
        try
        {
            if (val == null)
            {
                throw new htc("The Enum string value can't be null.");
            }
            switch (val.ToUpper()) {
                case "USER": DEJ(0); break; 
                case "MACHINE": DEJ(1); break; 
                case "PFXFILE": DEJ(2); break; 
                case "PFXBLOB": DEJ(3); break; 
                case "JKSFILE": DEJ(4); break; 
                case "JKSBLOB": DEJ(5); break; 
                case "PEMKEY_FILE": DEJ(6); break; 
                case "PEMKEY_BLOB": DEJ(7); break; 
                case "PUBLIC_KEY_FILE": DEJ(8); break; 
                case "PUBLIC_KEY_BLOB": DEJ(9); break; 
                case "SSHPUBLIC_KEY_BLOB": DEJ(10); break; 
                case "P7BFILE": DEJ(11); break; 
                case "P7BBLOB": DEJ(12); break; 
                case "SSHPUBLIC_KEY_FILE": DEJ(13); break; 
                case "PPKFILE": DEJ(14); break; 
                case "PPKBLOB": DEJ(15); break; 
                case "XMLFILE": DEJ(16); break; 
                case "XMLBLOB": DEJ(17); break; 
                case "JWKFILE": DEJ(18); break; 
                case "JWKBLOB": DEJ(19); break; 
                case "SECURITY_KEY": DEJ(20); break; 
                case "BCFKSFILE": DEJ(21); break; 
                case "BCFKSBLOB": DEJ(22); break; 
                case "PKCS11": DEJ(23); break; 
                case "AUTO": DEJ(99); break; 
                default: throw new htc("The Enum string value '"+val+"' is invalid.");
            }
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    public virtual string iF()
    {
        string val = component.Qi().en();    

        return val;
    }
    public virtual string it()
    {
        string val = component.Qi().Vk();    

        return val;
    }
    public virtual string ij()
    {
        string val = component.Qi().VW();    

        return val;
    }
    public virtual string ig()
    {
        string val = component.Qi().Va();    

        return val;
    }
    public virtual string iY()
    {
        string val = component.Qi().VR();    

        return val;
    }
    public virtual int iW()
    {
        int val = component.Qi().VF();    

        return val;
    }
    public virtual string io()
    {
        string val = component.Qi().Vo();    

        return val;
    }
    public virtual string im()
    {
        string val = component.Qi().eB();    

        return val;
    }
    public virtual void eg(string val)
    {
        try
        {
            component.Qi().G(val);
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    public virtual byte[] ik()
    {
        byte[] val = component.Qi().et();    

        return val;
    }
    /// <summary>
    /// Clone-then-write for component.Qi().P.
    /// </summary>
    public virtual void DEZ(byte[] val)
    {
        try
        {
            component.Qi().P(val == null ? (byte[]) null : (byte[]) val.Clone());
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    public virtual void q(byte[] val, int offset, int length)
    {
        try
        {
            component.Qi().P(XYn.q(val, offset, length));
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    public virtual void DEZ(string val)
    {
        try
        {
            component.Qi().P(XYn.nHa(val));
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// The @ prefix lets the method be named in, which is a C# keyword. Passes a default eLA to the
    /// third loader, component.wc.
    /// </summary>
    public virtual void @in()
    {
        try
        {
            component.wc(new eLA());
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Store-name form for wc; the DKf, vv and Ko overloads mirror the wA and wU families.
    /// </summary>
    public virtual void DKf(string storeName)
    {
        try
        {
            component.wc(new eLA(storeName));
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Blob is cloned before it reaches eLA, with null staying null.
    /// </summary>
    public virtual void DKf(byte[] storeBlob)
    {
        try
        {
            component.wc(new eLA(storeBlob == null ? (byte[]) null : (byte[]) storeBlob.Clone()));
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Four-argument string form for wc.
    /// </summary>
    public virtual void vv(int flags, string certAlias, string certFilePath, string certPassword)
    {
        try
        {
            component.wc(new eLA(flags, certAlias, certFilePath, certPassword));
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Adds subjectDN for wc.
    /// </summary>
    public virtual void Ko(int flags, string certAlias, string certFilePath, string certPassword, string subjectDN)
    {
        try
        {
            component.wc(new eLA(flags, certAlias, certFilePath, certPassword, subjectDN));
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Password bytes are cloned.
    /// </summary>
    public virtual void vv(int flags, string certAlias, string certFilePath, byte[] certPassword)
    {
        try
        {
            component.wc(new eLA(flags, certAlias, certFilePath, certPassword == null ? (byte[]) null : (byte[]) certPassword.Clone()));
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Alias bytes are cloned.
    /// </summary>
    public virtual void vv(int flags, byte[] certAlias, string certFilePath, string certPassword)
    {
        try
        {
            component.wc(new eLA(flags, certAlias == null ? (byte[]) null : (byte[]) certAlias.Clone(), certFilePath, certPassword));
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Five-argument form with a byte-array alias for wc.
    /// </summary>
    public virtual void Ko(int flags, byte[] certAlias, string certFilePath, string certPassword, string subjectDN)
    {
        try
        {
            component.wc(new eLA(flags, certAlias == null ? (byte[]) null : (byte[]) certAlias.Clone(), certFilePath, certPassword, subjectDN));
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Both arrays are cloned independently.
    /// </summary>
    public virtual void vv(int flags, byte[] certAlias, string certFilePath, byte[] certPassword)
    {
        try
        {
            component.wc(new eLA(flags, certAlias == null ? (byte[]) null : (byte[]) certAlias.Clone(), certFilePath, certPassword == null ? (byte[]) null : (byte[]) certPassword.Clone()));
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Null test for component.Qr(); iA through DKu(string) call into that object unchecked.
    /// </summary>
    public virtual bool iL()
    {
        try
        {
            return(component.Qr() == null);
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Unwrapped getter on the third object, the counterpart of e() and rm().
    /// </summary>
    public virtual string iA()
    {
        string val = component.Qr().eD();    

        return val;
    }
    public virtual string iS()
    {
        string val = component.Qr().eI();    

        return val;
    }
    public virtual string iU()
    {
        string val = component.Qr().eF();    

        return val;
    }
    public virtual string ic()
    {
        string val = component.Qr().VB();    

        return val;
    }
    public virtual string iZ()
    {
        string val = component.Qr().Vz();    

        return val;
    }
    public virtual string eB()
    {
        string val = component.Qr().te();    

        return val;
    }
    public virtual string eQ()
    {
        string val = component.Qr().VY();    

        return val;
    }
    public virtual string er()
    {
        string val = component.Qr().VL();    

        return val;
    }
    public virtual bool ei()
    {
        bool val = component.Qr().Vt();    

        return val;
    }
    public virtual string ee()
    {
        string val = component.Qr().VV();    

        return val;
    }
    public virtual string eh()
    {
        string val = component.Qr().Vu();    

        return val;
    }
    public virtual string eX()
    {
        string val = component.Qr().Vg();    

        return val;
    }
    public virtual int eP()
    {
        int val = component.Qr().Vq();    

        return val;
    }
    public virtual string ed()
    {
        string val = component.Qr().Vx();    

        return val;
    }
    public virtual string eV()
    {
        string val = component.Qr().VP();    

        return val;
    }
    /// <summary>
    /// Byte array returned without copying.
    /// </summary>
    public virtual byte[] eF()
    {
        byte[] val = component.Qr().F();    

        return val;
    }
    /// <summary>
    /// Clones the input, null staying null, before writing through component.Qr().F.
    /// </summary>
    public virtual void DKn(byte[] val)
    {
        try
        {
            component.Qr().F(val == null ? (byte[]) null : (byte[]) val.Clone());
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Slice overload through XYn.q.
    /// </summary>
    public virtual void P(byte[] val, int offset, int length)
    {
        try
        {
            component.Qr().F(XYn.q(val, offset, length));
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// String overload through XYn.nHa.
    /// </summary>
    public virtual void DKn(string val)
    {
        try
        {
            component.Qr().F(XYn.nHa(val));
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    public virtual string et()
    {
        string val = component.Qr().z();    

        return val;
    }
    public virtual void eq(string val)
    {
        try
        {
            component.Qr().s(val);
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Raw number behind eg's name.
    /// </summary>
    public virtual int ej()
    {
        int val = component.Qr().eY();    

        return val;
    }
    /// <summary>
    /// Third copy of the QP table, here applied to ej()'s number.
    /// </summary>
    public virtual string eg()
    {
        string ret;
        try
        {
            int val = ej();
            switch (val)
            {
                case 0: ret = "USER"; break;
                case 1: ret = "MACHINE"; break;
                case 2: ret = "PFXFILE"; break;
                case 3: ret = "PFXBLOB"; break;
                case 4: ret = "JKSFILE"; break;
                case 5: ret = "JKSBLOB"; break;
                case 6: ret = "PEMKEY_FILE"; break;
                case 7: ret = "PEMKEY_BLOB"; break;
                case 8: ret = "PUBLIC_KEY_FILE"; break;
                case 9: ret = "PUBLIC_KEY_BLOB"; break;
                case 10: ret = "SSHPUBLIC_KEY_BLOB"; break;
                case 11: ret = "P7BFILE"; break;
                case 12: ret = "P7BBLOB"; break;
                case 13: ret = "SSHPUBLIC_KEY_FILE"; break;
                case 14: ret = "PPKFILE"; break;
                case 15: ret = "PPKBLOB"; break;
                case 16: ret = "XMLFILE"; break;
                case 17: ret = "XMLBLOB"; break;
                case 18: ret = "JWKFILE"; break;
                case 19: ret = "JWKBLOB"; break;
                case 20: ret = "SECURITY_KEY"; break;
                case 21: ret = "BCFKSFILE"; break;
                case 22: ret = "BCFKSBLOB"; break;
                case 23: ret = "PKCS11"; break;
                case 99: ret = "AUTO"; break;
                default: throw new htc("The Enum value '"+ val +"' is invalid.");
            }
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
        return ret;
    }
    /// <summary>
    /// Writes through component.Qr().r without a range check in this method.
    /// </summary>
    public virtual void DKD(int val)
    {
        try
        {
            component.Qr().r(val);
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Same reverse table as DEI and DEJ, writing through component.Qr().r.
    /// </summary>
    public virtual void DKD(string val)
    {
        try
        {
            if (val == null)
            {
                throw new htc("The Enum string value can't be null.");
            }
            switch (val.ToUpper()) {
                case "USER": DKD(0); break; 
                case "MACHINE": DKD(1); break; 
                case "PFXFILE": DKD(2); break; 
                case "PFXBLOB": DKD(3); break; 
                case "JKSFILE": DKD(4); break; 
                case "JKSBLOB": DKD(5); break; 
                case "PEMKEY_FILE": DKD(6); break; 
                case "PEMKEY_BLOB": DKD(7); break; 
                case "PUBLIC_KEY_FILE": DKD(8); break; 
                case "PUBLIC_KEY_BLOB": DKD(9); break; 
                case "SSHPUBLIC_KEY_BLOB": DKD(10); break; 
                case "P7BFILE": DKD(11); break; 
                case "P7BBLOB": DKD(12); break; 
                case "SSHPUBLIC_KEY_FILE": DKD(13); break; 
                case "PPKFILE": DKD(14); break; 
                case "PPKBLOB": DKD(15); break; 
                case "XMLFILE": DKD(16); break; 
                case "XMLBLOB": DKD(17); break; 
                case "JWKFILE": DKD(18); break; 
                case "JWKBLOB": DKD(19); break; 
                case "SECURITY_KEY": DKD(20); break; 
                case "BCFKSFILE": DKD(21); break; 
                case "BCFKSBLOB": DKD(22); break; 
                case "PKCS11": DKD(23); break; 
                case "AUTO": DKD(99); break; 
                default: throw new htc("The Enum string value '"+val+"' is invalid.");
            }
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    public virtual string eY()
    {
        string val = component.Qr().en();    

        return val;
    }
    public virtual string eW()
    {
        string val = component.Qr().Vk();    

        return val;
    }
    public virtual string eo()
    {
        string val = component.Qr().VW();    

        return val;
    }
    public virtual string em()
    {
        string val = component.Qr().Va();    

        return val;
    }
    public virtual string ek()
    {
        string val = component.Qr().VR();    

        return val;
    }
    public virtual int en()
    {
        int val = component.Qr().VF();    

        return val;
    }
    public virtual string eL()
    {
        string val = component.Qr().Vo();    

        return val;
    }
    public virtual string eA()
    {
        string val = component.Qr().eB();    

        return val;
    }
    public virtual void ex(string val)
    {
        try
        {
            component.Qr().G(val);
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    public virtual byte[] eS()
    {
        byte[] val = component.Qr().et();    

        return val;
    }
    /// <summary>
    /// Clone-then-write for component.Qr().P; the slice and string overloads follow.
    /// </summary>
    public virtual void DKu(byte[] val)
    {
        try
        {
            component.Qr().P(val == null ? (byte[]) null : (byte[]) val.Clone());
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    public virtual void k(byte[] val, int offset, int length)
    {
        try
        {
            component.Qr().P(XYn.q(val, offset, length));
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    public virtual void DKu(string val)
    {
        try
        {
            component.Qr().P(XYn.nHa(val));
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Raw number behind ec's name, read from component.j().
    /// </summary>
    public virtual int eU()
    {
        int val = component.j();    

        return val;
    }
    /// <summary>
    /// Fourteen names: 0 through 12 in sequence, then NONE at 99. Values 13 to 98, or negative
    /// ones, are rejected as XoQ.
    /// </summary>
    public virtual string ec()
    {
        string ret;
        try
        {
            int val = eU();
            switch (val)
            {
                case 0: ret = "HS256"; break;
                case 1: ret = "HS384"; break;
                case 2: ret = "HS512"; break;
                case 3: ret = "RS256"; break;
                case 4: ret = "RS384"; break;
                case 5: ret = "RS512"; break;
                case 6: ret = "ES256"; break;
                case 7: ret = "ES384"; break;
                case 8: ret = "ES512"; break;
                case 9: ret = "PS256"; break;
                case 10: ret = "PS384"; break;
                case 11: ret = "PS512"; break;
                case 12: ret = "ES256K"; break;
                case 99: ret = "NONE"; break;
                default: throw new htc("The Enum value '"+ val +"' is invalid.");
            }
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
        return ret;
    }
    /// <summary>
    /// Writes through component.F, which the constructor seeded with 0, and 0 is HS256 in this
    /// table.
    /// </summary>
    public virtual void DKw(int val)
    {
        try
        {
            component.F(val);
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Example: "es256k" upper-cases to "ES256K" and writes 12, while "none" writes 99.
    /// </summary>
    public virtual void DKw(string val)
    {
        try
        {
            if (val == null)
            {
                throw new htc("The Enum string value can't be null.");
            }
            switch (val.ToUpper()) {
                case "HS256": DKw(0); break; 
                case "HS384": DKw(1); break; 
                case "HS512": DKw(2); break; 
                case "RS256": DKw(3); break; 
                case "RS384": DKw(4); break; 
                case "RS512": DKw(5); break; 
                case "ES256": DKw(6); break; 
                case "ES384": DKw(7); break; 
                case "ES512": DKw(8); break; 
                case "PS256": DKw(9); break; 
                case "PS384": DKw(10); break; 
                case "PS512": DKw(11); break; 
                case "ES256K": DKw(12); break; 
                case "NONE": DKw(99); break; 
                default: throw new htc("The Enum string value '"+val+"' is invalid.");
            }
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Passes a name, value and props triple to the three-argument component.l, which is a separate
    /// overload from the one-argument l used by en(string).
    /// </summary>
    public virtual void W(string name, string value, int props)
    {
        try
        {
            component.l(name, value, props);
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Same shape as W(string, string, int) but sent to the three-argument component.G.
    /// </summary>
    public virtual void F(string name, string value, int props)
    {
        try
        {
            component.G(name, value, props);
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Returns component.nfK's result for cipherText directly; htc becomes XoQ, as it does
    /// elsewhere.
    /// </summary>
    public virtual string eP(string cipherText)
    {
        try
        {
            return(component.nfK(cipherText));
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// eZ through he each invoke one parameterless component method (QP, Qd, Qj, QX, QV, QF) and
    /// add only the exception translation; any result those calls produce is not passed back.
    /// </summary>
    public virtual void eZ()
    {
        try
        {
            component.QP();
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Invokes component.Qd.
    /// </summary>
    public virtual void hB()
    {
        try
        {
            component.Qd();
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Invokes component.Qj.
    /// </summary>
    public virtual void hQ()
    {
        try
        {
            component.Qj();
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Invokes component.QX, which is the component's own method and not this class's QX().
    /// </summary>
    public virtual void hr()
    {
        try
        {
            component.QX();
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Invokes component.QV.
    /// </summary>
    public virtual void hi()
    {
        try
        {
            component.QV();
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Invokes component.QF.
    /// </summary>
    public virtual void he()
    {
        try
        {
            component.QF();
        }
        catch (htc e)
        {
            throw new XoQ(e);
        }
    }
    /// <summary>
    /// Event forwarders: each checks eventListener and passes its arguments on unchanged, and with
    /// no listener the event is dropped without an error. This one goes to the three-argument Y.
    /// </summary>
    public virtual void ta(string header, string cert, int statusCode)
    {
        if (eventListener != null)
        {
            eventListener.Y(header, cert, statusCode);
        }
    }
    /// <summary>
    /// Sends status and message to the two-argument Y overload.
    /// </summary>
    public virtual void Lm(int status, string errorMessage)
    {
        if (eventListener != null)
        {
            eventListener.Y(status, errorMessage);
        }
    }
    /// <summary>
    /// Takes the same argument types as ta but goes to eventListener.e instead of Y.
    /// </summary>
    public virtual void tB(string header, string cert, int statusCode)
    {
        if (eventListener != null)
        {
            eventListener.e(header, cert, statusCode);
        }
    }
    /// <summary>
    /// Sends both strings to the two-argument e overload.
    /// </summary>
    public virtual void LH(string first, string second)
    {
        if (eventListener != null)
        {
            eventListener.e(first, second);
        }
    }
    /// <summary>
    /// Sends both strings to eventListener.V.
    /// </summary>
    public virtual void Lg(string first, string second)
    {
        if (eventListener != null)
        {
            eventListener.V(first, second);
        }
    }
};
}
