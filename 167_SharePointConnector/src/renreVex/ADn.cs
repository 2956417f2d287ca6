/*
 * Checks a certificate against a list of trusted certificates and builds DER-encoded subject
 * names, passing itself to AxQ as both constructor arguments. T sets up an AxQ run and returns
 * verifyStatus. Only g(..., int status, int) assigns verifyStatus, and it may clear bits first,
 * depending on the option flags or on a trusted match. r() builds the names table through a second
 * AxQ run while names is null. During that run g(..., bool) can add each new subject with its
 * encoding from EncodeName. The fields persist between calls, and nothing here resets accepted.
 */
namespace renreVex {
    using System;
    using System.Collections;
    using System.Data.Odbc;

    sealed class ADn : nt {
        private Hashtable oidMap;
        /// <summary>
        /// Stores options in flags before validating. flags keeps this value for later calls to the
        /// two-argument T, and g reads bits 16 and 1 from it.
        /// </summary>
        public int T(AQV certificate,string input,int options) {
            int result;
            this.flags=options;
            result=this.T(certificate,input);
            return result;
        }
        public int T(AQV certificate,string input) {
            AxQ validator;
            int result;
            validator=new AxQ(this,this,true);
            validator.Q(input);
            validator.C(certificate);
            validator.Ik();
            // If g(..., int status, int) is not reached during this run, the value left by an
            // earlier call (initially 0) is returned.
            result=this.verifyStatus;
            return result;
        }
        public void r(AQx certificates) {
            // Replaces the list that g searches. With null, the status passes through with only
            // the flag-based bit changes.
            this.trusted=certificates;
        }
        public AQx r() {
            AxQ reader;
            AQx list;
            IEnumerator keys;
            AQx result;
            // The table is built only on the first call. Later calls return the cached encodings
            // without running a reader.
            if(this.names==null)
            {
                // The OID map must exist before any encoding is built, because EncodeAttribute
                // resolves keys through it. names is created before the reader calls, because
                // g(..., bool) adds to it.
                this.InitOidMap();
                reader=new AxQ(this,this);
                this.names=new Hashtable();
                reader.fwt=true;
                reader.l(Als.tX("Root"));
                reader.O(1);
                reader.Io();
                reader.T();
                reader.l(Als.tX("Root"));
                reader.O(0);
            }
            // Copies the table's encoded names into a new list on every call.
            list=new AQx();
            for(keys=All.T(this.names);keys.MoveNext(); )
                list.Add(All.T(this.names,keys.Current));
            result=list;
            return result;
        }
        public void g(byte[] encoded,string subject,string issuer,string serial,int status,int reserved) {
            int index;
            AQV candidate;
            // After a trusted match, later status reports are ignored, so the status stays as it
            // was at acceptance.
            if(this.accepted)
                return;
            this.verifyStatus=status;
            // Flag bit 16 clears status bit 32 when subject equals issuer. Flag bit 1 clears
            // status bit 1.
            if((this.flags & 16)==16 && subject.Equals(issuer))
                this.verifyStatus &= ~32;
            if((this.flags & 1)==1)
                this.verifyStatus &= ~1;
            if(this.trusted==null || this.accepted)
                return;
            // Trusted certificates are tried in list order. The first match accepts the
            // certificate and clears bit 32. A candidate that throws is skipped and the loop
            // continues.
            for(index=0; index<this.trusted.T(); index++)
            {
                candidate=(AQV)this.trusted.J(index);
                try {
                    if(this.MatchesCertificate(encoded,subject,issuer,serial,candidate))
                    {
                        this.accepted=true;
                        this.verifyStatus &= ~32;
                        return;
                    }
                    // Second test: the candidate's QD value (used as its subject in
                    // MatchesCertificate) equals this certificate's issuer, and AQZ.mm accepts the
                    // two QQ values.
                    if(candidate.QD().Equals(issuer) && AQZ.mm(new AQV(encoded).QQ(),candidate.QQ()))
                    {
                        this.accepted=true;
                        this.verifyStatus &= ~32;
                        return;
                    }
                } catch(Exception) {
                }
            }
        }
        public void g(byte[] encoded,string subject,string issuer,string serial,bool last) {
            // For a duplicate subject, the first encoding stays in the table.
            if(this.names.ContainsKey(subject))
                return;
            All.e(this.names,subject,this.EncodeName(subject));
        }
        /// <summary>
        /// The remaining callbacks ignore their input.
        /// </summary>
        public void d(int code,string text) {
        }
        public void g(string text,int code,string detail,int level) {
        }
        public void L(string text) {
        }
        public void g(int code,string text,string detail) {
        }
        /// <summary>
        /// Parses a comma-separated name into a Name sequence. Spaces are dropped from keys but
        /// kept in values, and double quotes are removed while protecting commas. Each key/value
        /// pair becomes one SET holding one attribute. For example, CN=Alice, O="X, Y" gives CN
        /// with value Alice and O with value X, Y.
        /// </summary>
        private byte[] EncodeName(string text) {
            AQE sequence;
            AxC name;
            AxC value;
            byte[] encoded;
            bool inName;
            bool inQuotes;
            bool complete;
            int index;
            char ch;
            AQE attribute;
            AQE set;
            sequence=new AQE();
            name=new AxC();
            value=new AxC();
            inName=true;
            inQuotes=false;
            complete=false;
            for(index=0; index<text.Length; index++)
            {
                ch=text[index];
                if(inName)
                {
                    if(ch == '=')
                        inName=false;
                    else
                    if(ch!=' ')
                        name.zF(ch);
                }
                else
                {
                    if(inQuotes)
                    {
                        if(ch == '"')
                            inQuotes=false;
                        else
                            value.zF(ch);
                    }
                    else
                    {
                        if(ch == '"')
                            inQuotes=true;
                        else
                        if(ch == ',')
                        {
                            inName=true;
                            complete=true;
                        }
                        else
                            value.zF(ch);
                    }
                    // The last character closes the current attribute even without a trailing
                    // comma. This check runs only in value mode, so text ending inside a key or
                    // right after '=' (such as CN=) adds nothing for that part.
                    if(index==(text.Length - 1))
                        complete=true;
                    if(complete)
                    {
                        attribute=this.EncodeAttribute(name.a(),value.a());
                        set=this.WrapSet(attribute);
                        sequence.QS(set);
                        value.y(0);
                        name.y(0);
                        complete=false;
                    }
                }
            }
            // Tag 48 (0x30) is the ASN.1 SEQUENCE tag, and WrapSet uses 49 (0x31, SET). The result
            // is one SET per attribute inside the outer sequence.
            sequence.b(48);
            encoded=sequence.cs();
            return encoded;
        }
        private AQE WrapSet(AQE attribute) {
            AQE set;
            AQE result;
            set=new AQE();
            set.b(49);
            set.QS(attribute);
            result=set;
            return result;
        }
        private AQE EncodeAttribute(string key,string value)
        {
            AQE element;
            string oid;
            AQE result;
            element=new AQE();
            oid=this.ResolveOid(key);
            // Tag 6 is the ASN.1 OBJECT IDENTIFIER tag. The value follows with a string tag chosen
            // from the OID.
            element.r(oid,6);
            element.Q(Als.ty(value),this.GetStringTag(oid));
            element.cT();
            result=element;
            return result;
        }
        private string ResolveOid(string key) {
            string oid;
            string result;
            oid=(string)All.T(this.oidMap,key);
            if(oid==null)
                oid=key;
            result=oid;
            return result;
        }
        private int GetStringTag(string oid) {
            int tag;
            // 19, 22 and 12 are the ASN.1 PrintableString, IA5String and UTF8String tags. Every
            // OID not listed here, unmapped keys included, gets UTF8String.
            if(oid.Equals("2.5.4.6") || oid.Equals("2.5.4.5") || oid.Equals("1.2.840.113549.1.9.8"))
                tag=19;
            else
            if(oid.Equals("1.2.840.113549.1.9.1") || oid.Equals("0.9.2342.19200300.100.1.2.25") || oid.Equals("0.9.2342.19200300.100.1.3") || oid.Equals("1.2.840.113549.1.9.2"))
                tag=22;
            else
                tag=12;
            return tag;
        }
        private void InitOidMap() {
            this.oidMap=new Hashtable();
            All.e(this.oidMap,"E","1.2.840.113549.1.9.1");
            All.e(this.oidMap,"DC","0.9.2342.19200300.100.1.2.25");
            All.e(this.oidMap,"CN","2.5.4.3");
            All.e(this.oidMap,"C","2.5.4.6");
            All.e(this.oidMap,"L","2.5.4.7");
            All.e(this.oidMap,"S","2.5.4.8");
            All.e(this.oidMap,"STREET","2.5.4.9");
            All.e(this.oidMap,"O","2.5.4.10");
            All.e(this.oidMap,"OU","2.5.4.11");
            All.e(this.oidMap,"T","2.5.4.12");
            All.e(this.oidMap,"PostalCode","2.5.4.17");
            All.e(this.oidMap,"SERIALNUMBER","2.5.4.5");
            All.e(this.oidMap,"UNSTRUCTUREDNAME","1.2.840.113549.1.9.2");
            All.e(this.oidMap,"UNSTRUCTUREDADDRESS","1.2.840.113549.1.9.8");
        }
        /// <summary>
        /// Subject, issuer and serial must all be equal before the LQ values are compared. String
        /// == compares contents.
        /// </summary>
        private bool MatchesCertificate(byte[] encoded,string subject,string issuer,string serial,AQV candidate) {
            string candidateSubject;
            string candidateIssuer;
            string candidateSerial;
            string expected;
            string actual;
            candidateSubject=candidate.QD();
            candidateIssuer=candidate.Qy();
            candidateSerial=candidate.QG();
            if(subject.Equals(candidateSubject) && issuer.Equals(candidateIssuer) && serial.Equals(candidateSerial))
            {
                expected=candidate.LQ();
                actual=new AQV(encoded).LQ();
                if(actual==expected)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Status last stored by g(..., int status, int). T returns it.
        /// </summary>
        private int verifyStatus = 0;
        /// <summary>
        /// Subject text mapped to its encoded name. Null until r() first runs.
        /// </summary>
        private Hashtable names = null;
        private int flags = 0;
        private AQx trusted = null;
        /// <summary>
        /// Set by the first trusted match and never cleared in this class.
        /// </summary>
        private bool accepted = false;
    }
}
