/*
 * Exposes one CryptoContext through named get and set methods, so callers configure it with plain
 * calls rather than its short-named members. The constructor creates the context and applies a
 * fixed set of defaults through the same members the public setters use later. The context holds
 * three Certificate slots and three KeyMaterial slots. Load, Clear and SetEc*Params calls install
 * a new object in a slot, while the per-field setters fetch the slot's current object and change
 * it in place. Enum-like settings are stored as integer codes, and name methods translate between
 * names and codes through fixed tables. Setters and a few queries turn PgpException into
 * WrappedResolverException; plain getters pass exceptions through untouched, and two log methods
 * forward to an optional sink.
 */
using System;
using System.IO;

namespace QueryRewriting {
    /// <summary>
    /// The facade owns its context exclusively: Dispose disposes it and clears the field. After
    /// that, every method except Dispose and the two log methods dereferences a null field and
    /// throws NullReferenceException.
    /// </summary>
    internal class CryptoFacade : FacadeBase, IDisposable {

        /// <summary>
        /// With no arguments there is no log sink. Through the owner overload, the context also
        /// receives this facade as both of its constructor arguments.
        /// </summary>
        public CryptoFacade() : this((ILogSink)null) {
        }

        /// <summary>
        /// Chains with a null owner, which the full constructor replaces with this facade when it
        /// builds the context.
        /// </summary>
        public CryptoFacade(ILogSink sink) : this(sink, (object)null) {
        }

        /// <summary>
        /// Holds every setting and slot the facade exposes; the facade keeps no copies of its own.
        /// Dispose sets this field back to null.
        /// </summary>
        private CryptoContext context = null;
        /// <summary>
        /// Optional. The two log methods test it for null and drop their input when it is missing;
        /// nothing else in the class reads it.
        /// </summary>
        private ILogSink logSink = null;
        
        /// <summary>
        /// The owner argument becomes the context's second constructor argument. Passing null makes
        /// the facade fill that role too, so the parameterless and sink-only constructors both end
        /// up passing this facade twice.
        /// </summary>
        public CryptoFacade(ILogSink sink, object owner) {
            logSink = sink;
            try {
                // The first argument is always this facade; the second is the supplied owner, or
                // this facade again when the owner is null.
                context = new CryptoContext(this, owner == null ? this : owner);
                // Each default below uses the same context member as a public setter, so it can be
                // read in those terms. bW(1) is what SetHashAlgorithmCode(1) does, and 1 is the
                // code SetHashAlgorithm assigns to SHA256.
                context.bW(1);
                // Same member as SetCipherCode. Code 0 is the AES entry of the three-entry cipher
                // table.
                context.Y(0);
                // Same member as SetMacHashCode. In the MAC hash table, 2 is SHA256, whereas the
                // hash-algorithm table above puts SHA256 at 1, so codes cannot be carried from one
                // table to the other.
                context.E(2);
                // Same call SetFlagEnabled(false) makes; IsFlagEnabled reads this setting back
                // through a different member.
                context.bG(false);
                // Same member as SetKeyBytes, given a new zero-length array rather than null.
                context.b(new byte[0]);
                // Same member as the SetIv overloads, again given a zero-length array rather than
                // null.
                context.W(new byte[0]);
                // Same as SetMacAlgorithmCode(2), which the MAC algorithm table names HMACSHA256.
                context.c(2);
                // Same member as SetLabel, given an empty string rather than null.
                context.G("");
                // Same member as the SetSalt overloads, given a zero-length array.
                context.m(new byte[0]);
                // Same member as the SetInfo overloads, given a zero-length array.
                context.V(new byte[0]);
                // Same member SetContext uses, given the literal text "KDF2"; GetContext reads it
                // back through a different member.
                context.D("KDF2");
                // Same as SetKdfHashCode(2), which the five-entry KDF hash table names SHA256.
                context.q(2);
                // Same member SetCoreTag uses, given an empty string.
                context.A("");
                // Same call SetCoreFlag(false) makes; IsCoreFlagSet reads this setting back.
                context.F(false);
                // Same call SetCoreEnabled(false) makes, so IsCoreEnabled starts from this value.
                context.Z(false);
            } catch (PgpException) {
            }
        }
        
        /// <summary>
        /// Releases the context at most once. The null test lets Dispose be called repeatedly:
        /// after the first call the field is null and later calls return at once.
        /// </summary>
        public void Dispose() {
            bool isNull = context == null;
            if (!isNull) {
                context.Dispose();
                // Clearing the reference is what makes later Dispose calls do nothing. Any other
                // context-backed call after this point fails with NullReferenceException.
                context = null;
            }
        }
        
        /// <summary>
        /// Installs a Certificate built by its parameterless constructor through bL, the member
        /// every primary Load method uses. It passes an object, not null.
        /// </summary>
        public virtual void ClearPrimaryKey() {
            try {
                context.bL(new Certificate());
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Builds a Certificate from the string and installs it in the primary slot. Only a
        /// PgpException from the constructor or from bL is turned into WrappedResolverException;
        /// other exception types pass through.
        /// </summary>
        public virtual void LoadPrimaryKey(string value) {
            try {
                context.bL(new Certificate(value));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// A non-null array is cloned before the Certificate sees it, so the caller can reuse or
        /// clear its buffer afterwards without changing the new certificate. A null array is passed
        /// on as null.
        /// </summary>
        public virtual void LoadPrimaryKey(byte[] value) {
            try {
                context.bL(new Certificate(value == null ? null : (byte[]) value.Clone()));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Identifies the certificate by store type, store, password and subject. storeType is
        /// passed as a raw integer; this method does not check it against the storage-type table
        /// used by SetPrimaryKeyStorageType.
        /// </summary>
        public virtual void LoadPrimaryKeyEntry(int storeType, string store, string password, string subject) {
            try {
                context.bL(new Certificate(storeType, store, password, subject));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// The four-argument form plus an options string, handed to the five-argument Certificate
        /// constructor unchanged.
        /// </summary>
        public virtual void LoadPrimaryKeyEntry(int storeType, string store, string password, string subject, string options) {
            try {
                context.bL(new Certificate(storeType, store, password, subject, options));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// The subject given as bytes is cloned first, and null stays null. The store remains a
        /// string and is passed as given.
        /// </summary>
        public virtual void LoadPrimaryKeyEntry(int storeType, string store, string password, byte[] subject) {
            try {
                context.bL(new Certificate(storeType, store, password, subject == null ? null : (byte[]) subject.Clone()));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// A store supplied as bytes is copied with Clone before construction. A null store is
        /// forwarded as null rather than rejected here.
        /// </summary>
        public virtual void LoadPrimaryKeyEntry(int storeType, byte[] store, string password, string subject) {
            try {
                context.bL(new Certificate(storeType, store == null ? null : (byte[]) store.Clone(), password, subject));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Byte store plus options. Only the store array needs copying, because the password,
        /// subject and options are immutable strings.
        /// </summary>
        public virtual void LoadPrimaryKeyEntry(int storeType, byte[] store, string password, string subject, string options) {
            try {
                context.bL(new Certificate(storeType, store == null ? null : (byte[]) store.Clone(), password, subject, options));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Store and subject are both byte arrays, and each is cloned on its own. Neither caller
        /// buffer ends up shared with the certificate, and either may be null independently.
        /// </summary>
        public virtual void LoadPrimaryKeyEntry(int storeType, byte[] store, string password, byte[] subject) {
            try {
                context.bL(new Certificate(storeType, store == null ? null : (byte[]) store.Clone(), password, subject == null ? null : (byte[]) subject.Clone()));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Tests the slot reference itself. The field getters and setters below call into Cl()
        /// without this test, so when this returns true they throw NullReferenceException, which
        /// their PgpException handlers do not catch.
        /// </summary>
        public virtual bool IsPrimaryKeyNull() {
            try {
                // The comparison runs inside the try only so that a PgpException raised by Cl()
                // comes out wrapped like the setters' errors.
                return context.Cl() == null;
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Getters in this group have no try block. They call Cl() and return the certificate's
        /// value as it is, so any exception reaches the caller in its original type rather than as
        /// WrappedResolverException.
        /// </summary>
        public virtual string GetPrimaryKeyName() {
            string value = context.Cl().jf();
            return value;
        }
        
        /// <summary>
        /// Like the other primary getters, this re-reads Cl() on every call, so it reflects the
        /// certificate most recently installed by a Load or Clear method.
        /// </summary>
        public virtual string GetPrimaryKeyComment() {
            string value = context.Cl().jg();
            return value;
        }
        
        /// <summary>
        /// Returns the certificate's string as it is. A null result is passed back without
        /// substitution.
        /// </summary>
        public virtual string GetPrimaryKeyPublicPart() {
            string value = context.Cl().jk();
            return value;
        }
        
        /// <summary>
        /// Reads from the same certificate object as GetPrimaryKeyPublicPart, through a different
        /// member.
        /// </summary>
        public virtual string GetPrimaryKeyPrivatePart() {
            string value = context.Cl().kC();
            return value;
        }
        
        public virtual string GetPrimaryKeyEncoding() {
            string value = context.Cl().kN();
            return value;
        }
        
        public virtual string GetPrimaryKeyFormat() {
            string value = context.Cl().ks();
            return value;
        }
        
        public virtual string GetPrimaryKeyUsage() {
            string value = context.Cl().js();
            return value;
        }
        
        public virtual string GetPrimaryKeyAlgorithm() {
            string value = context.Cl().jW();
            return value;
        }
        
        /// <summary>
        /// Returns the certificate's boolean unchanged. SetPrimaryKeyPassword, below, is the facade
        /// method that changes the password on this object.
        /// </summary>
        public virtual bool IsPrimaryKeyProtected() {
            bool value = context.Cl().jB();
            return value;
        }
        
        /// <summary>
        /// Returns whatever password the current certificate reports, whether it came from a Load
        /// call's password argument or from SetPrimaryKeyPassword.
        /// </summary>
        public virtual string GetPrimaryKeyPassword() {
            string value = context.Cl().jP();
            return value;
        }
        
        public virtual string GetPrimaryKeyIssuer() {
            string value = context.Cl().ju();
            return value;
        }
        
        public virtual string GetPrimaryKeySubject() {
            string value = context.Cl().jx();
            return value;
        }
        
        /// <summary>
        /// An int result, passed back with no range or sign check.
        /// </summary>
        public virtual int GetPrimaryKeyLength() {
            int value = context.Cl().jQ();
            return value;
        }
        
        public virtual string GetPrimaryKeyDescription() {
            string value = context.Cl().jR();
            return value;
        }
        
        public virtual string GetPrimaryKeyIdentifier() {
            string value = context.Cl().jY();
            return value;
        }
        
        /// <summary>
        /// Returns the array from the certificate's V() directly. Unlike the byte-array setter
        /// below, this getter makes no copy itself.
        /// </summary>
        public virtual byte[] GetPrimaryKeyData() {
            byte[] value = context.Cl().V();
            return value;
        }

        /// <summary>
        /// Clones a non-null array before handing it to A, so the stored data does not depend on
        /// the caller's buffer staying unchanged.
        /// </summary>
        public virtual void SetPrimaryKeyData(byte[] value) {
            try {
                // The null test has to come before Clone, because calling Clone on a null array
                // would throw NullReferenceException instead of passing null on.
                context.Cl().A(value == null ? null : (byte[]) value.Clone());
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Passes the buffer, offset and length to StringHelper2.W and stores the array it returns.
        /// This method does not check the range itself and makes no separate clone.
        /// </summary>
        public virtual void SetPrimaryKeyData(byte[] data, int offset, int length) {
            try {
                context.Cl().A(StringHelper2.W(data, offset, length));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }

        /// <summary>
        /// Converts the text with StringHelper2.aG before storing it. Unlike SetKeyText and the
        /// other context-level text setters, no value read from the context takes part in the
        /// conversion.
        /// </summary>
        public virtual void SetPrimaryKeyData(string value) {
            try {
                context.Cl().A(StringHelper2.aG(value));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Reads a string from the current certificate, with no wrapping of exceptions, like the
        /// other plain getters.
        /// </summary>
        public virtual string GetPrimaryKeyEncrypted() {
            string value = context.Cl().E();
            return value;
        }
        
        /// <summary>
        /// Acts on the object Cl() returns at the moment of the call. A later Load installs a
        /// different Certificate built only from that Load's own arguments.
        /// </summary>
        public virtual void SetPrimaryKeyPassword(string value) {
            try {
                context.Cl().b(value);
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Returns the raw storage code without validation; GetPrimaryKeyStorageType turns it into
        /// a name.
        /// </summary>
        public virtual int GetPrimaryKeyStorageTypeCode() {
            int value = context.Cl().R();
            return value;
        }
        
        /// <summary>
        /// Maps the storage code to a name through a 25-entry table: 0 through 23 in sequence, plus
        /// 99 for AUTO. For example, code 3 gives "PFXBLOB" and 99 gives "AUTO". Any other code,
        /// such as 24 or -1, raises PgpException inside the try and leaves as
        /// WrappedResolverException.
        /// </summary>
        public virtual string GetPrimaryKeyStorageType() {
            int code;
            string name;
            try {
                // Goes through the virtual code getter, so a subclass that overrides
                // GetPrimaryKeyStorageTypeCode also changes what this name getter reports.
                code = GetPrimaryKeyStorageTypeCode();
                
                // The same storage table is repeated in six switch blocks, a getter and a setter
                // for each of the three slots, so a change to the codes has to be made in all of
                // them.
                switch (code) {
                    case 0: {
                        name = "USER";
                    } break;
                    case 1: {
                        name = "MACHINE";
                    } break;
                    case 2: {
                        name = "PFXFILE";
                    } break;
                    case 3: {
                        name = "PFXBLOB";
                    } break;
                    case 4: {
                        name = "JKSFILE";
                    } break;
                    case 5: {
                        name = "JKSBLOB";
                    } break;
                    case 6: {
                        name = "PEMKEY_FILE";
                    } break;
                    case 7: {
                        name = "PEMKEY_BLOB";
                    } break;
                    case 8: {
                        name = "PUBLIC_KEY_FILE";
                    } break;
                    case 9: {
                        name = "PUBLIC_KEY_BLOB";
                    } break;
                    case 10: {
                        name = "SSHPUBLIC_KEY_BLOB";
                    } break;
                    case 11: {
                        name = "P7BFILE";
                    } break;
                    case 12: {
                        name = "P7BBLOB";
                    } break;
                    case 13: {
                        name = "SSHPUBLIC_KEY_FILE";
                    } break;
                    case 14: {
                        name = "PPKFILE";
                    } break;
                    case 15: {
                        name = "PPKBLOB";
                    } break;
                    case 16: {
                        name = "XMLFILE";
                    } break;
                    case 17: {
                        name = "XMLBLOB";
                    } break;
                    case 18: {
                        name = "JWKFILE";
                    } break;
                    case 19: {
                        name = "JWKBLOB";
                    } break;
                    case 20: {
                        name = "SECURITY_KEY";
                    } break;
                    case 21: {
                        name = "BCFKSFILE";
                    } break;
                    case 22: {
                        name = "BCFKSBLOB";
                    } break;
                    case 23: {
                        name = "PKCS11";
                    } break;
                    // 99 lies outside the contiguous range, so codes 24 through 98 fall through to
                    // the default branch.
                    case 99: {
                        name = "AUTO";
                    } break;
                    // Throwing PgpException here, rather than another type, is what lets the
                    // surrounding catch report a bad code in the same wrapped form as other
                    // failures.
                    default: {
                        throw new PgpException((("The Enum value '" + code) + "' is invalid."));
                    }
                }
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
            
            // Reached only when a case assigned name, because the default branch always throws.
            // That is also why the compiler accepts name as definitely assigned here.
            return name;
        }
        
        /// <summary>
        /// Does no range check of its own. Whatever I() accepts is later read back by
        /// GetPrimaryKeyStorageType, which throws for any code missing from its table.
        /// </summary>
        public virtual void SetPrimaryKeyStorageTypeCode(int value) {
            try {
                context.Cl().I(value);
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Looks up names without regard to case: the input is upper-cased, so "pemkey_file" and
        /// "PEMKEY_FILE" both select code 6. A null or unknown name throws PgpException, which the
        /// catch turns into WrappedResolverException.
        /// </summary>
        public virtual void SetPrimaryKeyStorageType(string value) {
            try {
                
                // This check must come before ToUpper, because calling ToUpper on null would throw
                // NullReferenceException, which the PgpException handler would not wrap.
                if(value == null) {
                    throw new PgpException("The Enum string value can't be null.");
                }
                
                // Upper-casing is what makes the match case-insensitive, since every case label is
                // written in upper case. Only exact spellings match, including underscores.
                switch (value.ToUpper()) {
                    case "USER": {
                        // Goes through the virtual code setter, so a subclass override of
                        // SetPrimaryKeyStorageTypeCode also sees changes made by name.
                        SetPrimaryKeyStorageTypeCode(0);
                    } break;
                    case "MACHINE": {
                        SetPrimaryKeyStorageTypeCode(1);
                    } break;
                    case "PFXFILE": {
                        SetPrimaryKeyStorageTypeCode(2);
                    } break;
                    case "PFXBLOB": {
                        SetPrimaryKeyStorageTypeCode(3);
                    } break;
                    case "JKSFILE": {
                        SetPrimaryKeyStorageTypeCode(4);
                    } break;
                    case "JKSBLOB": {
                        SetPrimaryKeyStorageTypeCode(5);
                    } break;
                    case "PEMKEY_FILE": {
                        SetPrimaryKeyStorageTypeCode(6);
                    } break;
                    case "PEMKEY_BLOB": {
                        SetPrimaryKeyStorageTypeCode(7);
                    } break;
                    case "PUBLIC_KEY_FILE": {
                        SetPrimaryKeyStorageTypeCode(8);
                    } break;
                    case "PUBLIC_KEY_BLOB": {
                        SetPrimaryKeyStorageTypeCode(9);
                    } break;
                    case "SSHPUBLIC_KEY_BLOB": {
                        SetPrimaryKeyStorageTypeCode(10);
                    } break;
                    case "P7BFILE": {
                        SetPrimaryKeyStorageTypeCode(11);
                    } break;
                    case "P7BBLOB": {
                        SetPrimaryKeyStorageTypeCode(12);
                    } break;
                    case "SSHPUBLIC_KEY_FILE": {
                        SetPrimaryKeyStorageTypeCode(13);
                    } break;
                    case "PPKFILE": {
                        SetPrimaryKeyStorageTypeCode(14);
                    } break;
                    case "PPKBLOB": {
                        SetPrimaryKeyStorageTypeCode(15);
                    } break;
                    case "XMLFILE": {
                        SetPrimaryKeyStorageTypeCode(16);
                    } break;
                    case "XMLBLOB": {
                        SetPrimaryKeyStorageTypeCode(17);
                    } break;
                    case "JWKFILE": {
                        SetPrimaryKeyStorageTypeCode(18);
                    } break;
                    case "JWKBLOB": {
                        SetPrimaryKeyStorageTypeCode(19);
                    } break;
                    case "SECURITY_KEY": {
                        SetPrimaryKeyStorageTypeCode(20);
                    } break;
                    case "BCFKSFILE": {
                        SetPrimaryKeyStorageTypeCode(21);
                    } break;
                    case "BCFKSBLOB": {
                        SetPrimaryKeyStorageTypeCode(22);
                    } break;
                    case "PKCS11": {
                        SetPrimaryKeyStorageTypeCode(23);
                    } break;
                    case "AUTO": {
                        // AUTO maps to 99, the same out-of-sequence code the name getter
                        // recognizes, so the name survives a set-then-get round trip.
                        SetPrimaryKeyStorageTypeCode(99);
                    } break;
                    // Raised inside the try, so an unrecognized name reaches the caller as
                    // WrappedResolverException with this message as its cause.
                    default: {
                        throw new PgpException((("The Enum string value '" + value) + "' is invalid."));
                    }
                }
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// The remaining primary getters follow the same pattern: they read Cl() on every call and
        /// have no try block.
        /// </summary>
        public virtual string GetPrimaryKeyHashName() {
            string value = context.Cl().LH();
            return value;
        }
        
        public virtual string GetPrimaryKeySignatureName() {
            string value = context.Cl().jZ();
            return value;
        }
        
        public virtual string GetPrimaryKeyComponent() {
            string value = context.Cl().kA();
            return value;
        }
        
        public virtual string GetPrimaryKeyLabel() {
            string value = context.Cl().kL();
            return value;
        }
        
        public virtual string GetPrimaryKeyOwner() {
            string value = context.Cl().kj();
            return value;
        }
        
        /// <summary>
        /// An int taken straight from the current certificate, with no check on its range.
        /// </summary>
        public virtual int GetPrimaryKeyVersion() {
            int value = context.Cl().kk();
            return value;
        }
        
        public virtual string GetPrimaryKeyFingerprint() {
            string value = context.Cl().ki();
            return value;
        }
        
        /// <summary>
        /// Returns the path the current certificate reports. SetPrimaryKeyPath, below, changes it
        /// on this same object.
        /// </summary>
        public virtual string GetPrimaryKeyPath() {
            string value = context.Cl().jC();
            return value;
        }
        
        /// <summary>
        /// Passes the new path to U on the current certificate. This method calls no Load method,
        /// so the slot keeps its present object.
        /// </summary>
        public virtual void SetPrimaryKeyPath(string value) {
            try {
                context.Cl().U(value);
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Returns the certificate's blob array from LA(). The setters below write it through Y, a
        /// different member from the data setters' A.
        /// </summary>
        public virtual byte[] GetPrimaryKeyBlob() {
            byte[] value = context.Cl().LA();
            return value;
        }

        /// <summary>
        /// Uses the same clone-before-store pattern as SetPrimaryKeyData, but on the blob member,
        /// Y.
        /// </summary>
        public virtual void SetPrimaryKeyBlob(byte[] value) {
            try {
                context.Cl().Y(value == null ? null : (byte[]) value.Clone());
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// The array returned by StringHelper2.W for this slice is what Y receives; the caller's
        /// buffer itself is not stored.
        /// </summary>
        public virtual void SetPrimaryKeyBlob(byte[] data, int offset, int length) {
            try {
                context.Cl().Y(StringHelper2.W(data, offset, length));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }

        /// <summary>
        /// Text input goes through StringHelper2.aG, the same conversion SetPrimaryKeyData(string)
        /// uses.
        /// </summary>
        public virtual void SetPrimaryKeyBlob(string value) {
            try {
                context.Cl().Y(StringHelper2.aG(value));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// The code is read through CE, while SetHashAlgorithmCode and the constructor write it
        /// through bW. The name methods treat the two as one setting.
        /// </summary>
        public virtual int GetHashAlgorithmCode() {
            int value = context.CE();
            return value;
        }
        
        /// <summary>
        /// Translates the hash code through a 15-entry table: 0 through 13, plus 99 for RAW. Plain
        /// hashes and HMAC names share this table, so code 8, for example, is "HMACSHA256". Unknown
        /// codes end as WrappedResolverException.
        /// </summary>
        public virtual string GetHashAlgorithm() {
            int code;
            string name;
            try {
                // A virtual call, so an overriding GetHashAlgorithmCode also decides which name is
                // returned here.
                code = GetHashAlgorithmCode();
                
                switch (code) {
                    case 0: {
                        name = "SHA1";
                    } break;
                    case 1: {
                        name = "SHA256";
                    } break;
                    case 2: {
                        name = "SHA384";
                    } break;
                    case 3: {
                        name = "SHA512";
                    } break;
                    case 4: {
                        name = "MD2";
                    } break;
                    case 5: {
                        name = "MD4";
                    } break;
                    case 6: {
                        name = "MD5";
                    } break;
                    case 7: {
                        name = "HMACSHA1";
                    } break;
                    case 8: {
                        name = "HMACSHA256";
                    } break;
                    case 9: {
                        name = "HMACSHA384";
                    } break;
                    case 10: {
                        name = "HMACSHA512";
                    } break;
                    case 11: {
                        name = "HMACMD5";
                    } break;
                    case 12: {
                        name = "TLS";
                    } break;
                    case 13: {
                        name = "CONCAT";
                    } break;
                    // As in the storage table, 99 sits outside the contiguous 0 to 13 range, so
                    // codes 14 through 98 are rejected.
                    case 99: {
                        name = "RAW";
                    } break;
                    default: {
                        throw new PgpException((("The Enum value '" + code) + "' is invalid."));
                    }
                }
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
            
            return name;
        }
        
        /// <summary>
        /// This is the member the constructor calls with 1, so passing 1 restores the initial hash
        /// choice.
        /// </summary>
        public virtual void SetHashAlgorithmCode(int value) {
            try {
                context.bW(value);
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Matches names without regard to case, so "sha256" selects code 1. This table differs
        /// from the MAC and KDF hash tables, where SHA256 is 2, so each name must be set through
        /// its own method.
        /// </summary>
        public virtual void SetHashAlgorithm(string value) {
            try {
                
                if(value == null) {
                    throw new PgpException("The Enum string value can't be null.");
                }
                
                // Upper-casing first lets mixed-case input such as "HmacSha256" reach the
                // upper-case label and select code 8.
                switch (value.ToUpper()) {
                    case "SHA1": {
                        SetHashAlgorithmCode(0);
                    } break;
                    case "SHA256": {
                        SetHashAlgorithmCode(1);
                    } break;
                    case "SHA384": {
                        SetHashAlgorithmCode(2);
                    } break;
                    case "SHA512": {
                        SetHashAlgorithmCode(3);
                    } break;
                    case "MD2": {
                        SetHashAlgorithmCode(4);
                    } break;
                    case "MD4": {
                        SetHashAlgorithmCode(5);
                    } break;
                    case "MD5": {
                        SetHashAlgorithmCode(6);
                    } break;
                    case "HMACSHA1": {
                        SetHashAlgorithmCode(7);
                    } break;
                    case "HMACSHA256": {
                        SetHashAlgorithmCode(8);
                    } break;
                    case "HMACSHA384": {
                        SetHashAlgorithmCode(9);
                    } break;
                    case "HMACSHA512": {
                        SetHashAlgorithmCode(10);
                    } break;
                    case "HMACMD5": {
                        SetHashAlgorithmCode(11);
                    } break;
                    case "TLS": {
                        SetHashAlgorithmCode(12);
                    } break;
                    case "CONCAT": {
                        SetHashAlgorithmCode(13);
                    } break;
                    // RAW is the only name that maps outside 0 to 13.
                    case "RAW": {
                        SetHashAlgorithmCode(99);
                    } break;
                    default: {
                        throw new PgpException((("The Enum string value '" + value) + "' is invalid."));
                    }
                }
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// The code is read through H and written through Y, both by SetCipherCode and by the
        /// constructor's default of 0.
        /// </summary>
        public virtual int GetCipherCode() {
            int value = context.H();
            return value;
        }
        
        /// <summary>
        /// A three-entry table: 0 is AES, 1 is TRIPLE_DES and 2 is XOR. Any other stored code
        /// becomes WrappedResolverException rather than a name.
        /// </summary>
        public virtual string GetCipher() {
            int code;
            string name;
            try {
                code = GetCipherCode();
                
                // This table has no out-of-sequence entry, so any code above 2 or below 0 reaches
                // the default branch.
                switch (code) {
                    case 0: {
                        name = "AES";
                    } break;
                    case 1: {
                        name = "TRIPLE_DES";
                    } break;
                    case 2: {
                        name = "XOR";
                    } break;
                    default: {
                        throw new PgpException((("The Enum value '" + code) + "' is invalid."));
                    }
                }
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
            
            return name;
        }
        
        /// <summary>
        /// Stores the integer without checking it against the three-entry table; GetCipher throws
        /// later for codes it does not list.
        /// </summary>
        public virtual void SetCipherCode(int value) {
            try {
                context.Y(value);
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Accepts any letter case, so "triple_des" selects 1. No other spelling, such as one
        /// without the underscore, is recognized.
        /// </summary>
        public virtual void SetCipher(string value) {
            try {
                
                if(value == null) {
                    throw new PgpException("The Enum string value can't be null.");
                }
                
                // Upper-casing before the switch is what lets lower-case names reach the three
                // labels.
                switch (value.ToUpper()) {
                    case "AES": {
                        SetCipherCode(0);
                    } break;
                    case "TRIPLE_DES": {
                        SetCipherCode(1);
                    } break;
                    case "XOR": {
                        SetCipherCode(2);
                    } break;
                    default: {
                        throw new PgpException((("The Enum string value '" + value) + "' is invalid."));
                    }
                }
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// The code is read through m and written through E; the constructor starts it at 2.
        /// </summary>
        public virtual int GetMacHashCode() {
            int value = context.m();
            return value;
        }
        
        /// <summary>
        /// Ten contiguous entries, 0 through 9. Compared with GetHashAlgorithm, this table adds
        /// SHA224, MD5SHA1 and RIPEMD160 and has no HMAC names, and every shared name after SHA1
        /// sits one code higher; MD5, for example, is 6 there and 7 here.
        /// </summary>
        public virtual string GetMacHash() {
            int code;
            string name;
            try {
                code = GetMacHashCode();
                
                // There is no 99 entry in this table, so any code outside 0 to 9 is reported as
                // invalid.
                switch (code) {
                    case 0: {
                        name = "SHA1";
                    } break;
                    case 1: {
                        name = "SHA224";
                    } break;
                    case 2: {
                        name = "SHA256";
                    } break;
                    case 3: {
                        name = "SHA384";
                    } break;
                    case 4: {
                        name = "SHA512";
                    } break;
                    case 5: {
                        name = "MD2";
                    } break;
                    case 6: {
                        name = "MD4";
                    } break;
                    case 7: {
                        name = "MD5";
                    } break;
                    case 8: {
                        name = "MD5SHA1";
                    } break;
                    case 9: {
                        name = "RIPEMD160";
                    } break;
                    default: {
                        throw new PgpException((("The Enum value '" + code) + "' is invalid."));
                    }
                }
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
            
            return name;
        }
        
        /// <summary>
        /// Passes the integer through unchanged. The caller has to use this table's numbering, not
        /// the hash-algorithm table's.
        /// </summary>
        public virtual void SetMacHashCode(int value) {
            try {
                context.E(value);
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Matches names without regard to case, so "ripemd160" selects 9. A null or unknown name
        /// becomes WrappedResolverException, as in the other name setters.
        /// </summary>
        public virtual void SetMacHash(string value) {
            try {
                
                if(value == null) {
                    throw new PgpException("The Enum string value can't be null.");
                }
                
                // The upper-cased input has to match a label exactly, so a spaced or hyphenated
                // name such as "SHA-256" is rejected.
                switch (value.ToUpper()) {
                    case "SHA1": {
                        SetMacHashCode(0);
                    } break;
                    case "SHA224": {
                        SetMacHashCode(1);
                    } break;
                    case "SHA256": {
                        SetMacHashCode(2);
                    } break;
                    case "SHA384": {
                        SetMacHashCode(3);
                    } break;
                    case "SHA512": {
                        SetMacHashCode(4);
                    } break;
                    case "MD2": {
                        SetMacHashCode(5);
                    } break;
                    case "MD4": {
                        SetMacHashCode(6);
                    } break;
                    case "MD5": {
                        SetMacHashCode(7);
                    } break;
                    case "MD5SHA1": {
                        SetMacHashCode(8);
                    } break;
                    case "RIPEMD160": {
                        SetMacHashCode(9);
                    } break;
                    default: {
                        throw new PgpException((("The Enum string value '" + value) + "' is invalid."));
                    }
                }
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Read through CI. SetFlagEnabled and the constructor, which passes false, write it
        /// through bG.
        /// </summary>
        public virtual bool IsFlagEnabled() {
            bool value = context.CI();
            return value;
        }
        
        /// <summary>
        /// Forwards the boolean unchanged. A PgpException from the context is the only failure this
        /// method translates.
        /// </summary>
        public virtual void SetFlagEnabled(bool value) {
            try {
                context.bG(value);
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Read through t. All three setters below write through b, and none of them goes through
        /// Certificate or KeyMaterial.
        /// </summary>
        public virtual byte[] GetKeyBytes() {
            byte[] value = context.t();
            return value;
        }

        /// <summary>
        /// Unlike the certificate data setters, this passes the caller's array on without cloning
        /// it first. A null argument is forwarded as null.
        /// </summary>
        public virtual void SetKeyBytes(byte[] value) {
            try {
                context.b(value);
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// This range overload slices through StringHelper2.W, as the certificate range setters do.
        /// </summary>
        public virtual void SetKeyBytes(byte[] data, int offset, int length) {
            try {
                context.b(StringHelper2.W(data, offset, length));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Converts the text with ByteDecoder.D. Its second argument is read from context.an() on
        /// every call rather than fixed here.
        /// </summary>
        public virtual void SetKeyText(string value) {
            try {
                // The call to an() is evaluated inside the try, so a PgpException from it is
                // wrapped just like one from b.
                context.b(ByteDecoder.D(value, context.an()));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Read through X; the three setters below write through W.
        /// </summary>
        public virtual byte[] GetIv() {
            byte[] value = context.X();
            return value;
        }

        /// <summary>
        /// Forwards the array without the defensive Clone the certificate setters apply.
        /// </summary>
        public virtual void SetIv(byte[] value) {
            try {
                context.W(value);
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// The slice is made by StringHelper2.W before W receives it, so only that returned array
        /// is passed on.
        /// </summary>
        public virtual void SetIv(byte[] data, int offset, int length) {
            try {
                context.W(StringHelper2.W(data, offset, length));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Text goes through ByteDecoder.D with the context-supplied second argument, matching
        /// SetKeyText rather than the certificate text setters.
        /// </summary>
        public virtual void SetIv(string value) {
            try {
                context.W(ByteDecoder.D(value, context.an()));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Read through D() with no arguments. SetMacAlgorithmCode writes through c, and the
        /// constructor starts the value at 2.
        /// </summary>
        public virtual int GetMacAlgorithmCode() {
            int value = context.D();
            return value;
        }
        
        /// <summary>
        /// Six contiguous entries, 0 through 5, all HMAC names. HMACSHA256 is 2 here but 8 in
        /// GetHashAlgorithm's table, so the two settings use separate numbering.
        /// </summary>
        public virtual string GetMacAlgorithm() {
            int code;
            string name;
            try {
                code = GetMacAlgorithmCode();
                
                switch (code) {
                    case 0: {
                        name = "HMACSHA1";
                    } break;
                    case 1: {
                        name = "HMACSHA224";
                    } break;
                    case 2: {
                        name = "HMACSHA256";
                    } break;
                    case 3: {
                        name = "HMACSHA384";
                    } break;
                    case 4: {
                        name = "HMACSHA512";
                    } break;
                    case 5: {
                        name = "HMACRIPEMD160";
                    } break;
                    default: {
                        throw new PgpException((("The Enum value '" + code) + "' is invalid."));
                    }
                }
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
            
            return name;
        }
        
        /// <summary>
        /// Stores the integer as given. Only GetMacAlgorithm judges whether it falls in 0 through
        /// 5.
        /// </summary>
        public virtual void SetMacAlgorithmCode(int value) {
            try {
                context.c(value);
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Matches names without regard to case; "hmacsha224" selects 1. HMACSHA224 and
        /// HMACRIPEMD160 exist only in this table, not in the hash-algorithm one.
        /// </summary>
        public virtual void SetMacAlgorithm(string value) {
            try {
                
                if(value == null) {
                    throw new PgpException("The Enum string value can't be null.");
                }
                
                switch (value.ToUpper()) {
                    case "HMACSHA1": {
                        SetMacAlgorithmCode(0);
                    } break;
                    case "HMACSHA224": {
                        SetMacAlgorithmCode(1);
                    } break;
                    case "HMACSHA256": {
                        SetMacAlgorithmCode(2);
                    } break;
                    case "HMACSHA384": {
                        SetMacAlgorithmCode(3);
                    } break;
                    case "HMACSHA512": {
                        SetMacAlgorithmCode(4);
                    } break;
                    case "HMACRIPEMD160": {
                        SetMacAlgorithmCode(5);
                    } break;
                    default: {
                        throw new PgpException((("The Enum string value '" + value) + "' is invalid."));
                    }
                }
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Read through l. SetLabel and the constructor, which passes an empty string, write
        /// through G(string).
        /// </summary>
        public virtual string GetLabel() {
            string value = context.l();
            return value;
        }
        
        /// <summary>
        /// Uses the string overload of the context's G. The no-argument G belongs to GetSalt, so
        /// the two overloads must not be confused when editing.
        /// </summary>
        public virtual void SetLabel(string value) {
            try {
                context.G(value);
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// The no-argument G overload returns the salt bytes. The setters below write through m,
        /// not G.
        /// </summary>
        public virtual byte[] GetSalt() {
            byte[] value = context.G();
            return value;
        }

        /// <summary>
        /// Uses m(byte[]), an overload of the same name GetMacHashCode calls with no arguments. The
        /// array is forwarded without a clone.
        /// </summary>
        public virtual void SetSalt(byte[] value) {
            try {
                context.m(value);
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// The slice from StringHelper2.W is stored in place of the caller's buffer.
        /// </summary>
        public virtual void SetSalt(byte[] data, int offset, int length) {
            try {
                context.m(StringHelper2.W(data, offset, length));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Text is converted with ByteDecoder.D and the context's an() value, the same path
        /// SetKeyText and SetIv(string) take.
        /// </summary>
        public virtual void SetSalt(string value) {
            try {
                context.m(ByteDecoder.D(value, context.an()));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Read through the no-argument Z. Z(bool) is the unrelated overload SetCoreEnabled uses.
        /// </summary>
        public virtual byte[] GetInfo() {
            byte[] value = context.Z();
            return value;
        }

        /// <summary>
        /// Writes through V(byte[]); the no-argument V is what GetCoreBytes reads. The array is
        /// passed on without a clone.
        /// </summary>
        public virtual void SetInfo(byte[] value) {
            try {
                context.V(value);
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// The range form, sliced through StringHelper2.W before V receives it.
        /// </summary>
        public virtual void SetInfo(byte[] data, int offset, int length) {
            try {
                context.V(StringHelper2.W(data, offset, length));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Text goes through ByteDecoder.D with the context's an() value, the same conversion the
        /// other context-level text setters use.
        /// </summary>
        public virtual void SetInfo(string value) {
            try {
                context.V(ByteDecoder.D(value, context.an()));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Read through I(), which returns the text the constructor sets to "KDF2" and SetContext
        /// changes.
        /// </summary>
        public virtual string GetContext() {
            string value = context.I();
            return value;
        }
        
        /// <summary>
        /// Writes through D(string); the no-argument D is the MAC algorithm code getter, so the two
        /// are different overloads.
        /// </summary>
        public virtual void SetContext(string value) {
            try {
                context.D(value);
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Read through F() with no arguments. F(bool) is the overload SetCoreFlag uses;
        /// SetKdfHashCode writes this value through q.
        /// </summary>
        public virtual int GetKdfHashCode() {
            int value = context.F();
            return value;
        }
        
        /// <summary>
        /// Five contiguous entries, 0 through 4, numbered the same as the first five MAC hash
        /// codes. For example, the constructor's default of 2 is reported as "SHA256" if the
        /// context returns it unchanged.
        /// </summary>
        public virtual string GetKdfHash() {
            int code;
            string name;
            try {
                code = GetKdfHashCode();
                
                switch (code) {
                    case 0: {
                        name = "SHA1";
                    } break;
                    case 1: {
                        name = "SHA224";
                    } break;
                    case 2: {
                        name = "SHA256";
                    } break;
                    case 3: {
                        name = "SHA384";
                    } break;
                    case 4: {
                        name = "SHA512";
                    } break;
                    default: {
                        throw new PgpException((("The Enum value '" + code) + "' is invalid."));
                    }
                }
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
            
            return name;
        }
        
        /// <summary>
        /// Passes the integer on through q with no range check; GetKdfHash rejects codes outside 0
        /// through 4.
        /// </summary>
        public virtual void SetKdfHashCode(int value) {
            try {
                context.q(value);
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Matches names without regard to case; "sha384" selects 3. Names such as MD5, which
        /// appear in other hash tables, are rejected here.
        /// </summary>
        public virtual void SetKdfHash(string value) {
            try {
                
                if(value == null) {
                    throw new PgpException("The Enum string value can't be null.");
                }
                
                switch (value.ToUpper()) {
                    case "SHA1": {
                        SetKdfHashCode(0);
                    } break;
                    case "SHA224": {
                        SetKdfHashCode(1);
                    } break;
                    case "SHA256": {
                        SetKdfHashCode(2);
                    } break;
                    case "SHA384": {
                        SetKdfHashCode(3);
                    } break;
                    case "SHA512": {
                        SetKdfHashCode(4);
                    } break;
                    default: {
                        throw new PgpException((("The Enum string value '" + value) + "' is invalid."));
                    }
                }
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Installs a KeyMaterial from its parameterless constructor through bn, the same member
        /// both SetEcPrimaryParams overloads use.
        /// </summary>
        public virtual void ResetEcPrimaryParams() {
            try {
                context.bn(new KeyMaterial());
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Builds a new KeyMaterial on each call rather than changing the current one. Both arrays
        /// are cloned when non-null, and type is passed as given.
        /// </summary>
        public virtual void SetEcPrimaryParams(byte[] firstPart, byte[] secondPart, int type) {
            try {
                // Each array is cloned on its own, so passing the same buffer for both parts still
                // gives the KeyMaterial two separate copies.
                context.bn(new KeyMaterial(firstPart == null ? null : (byte[]) firstPart.Clone(), secondPart == null ? null : (byte[]) secondPart.Clone(), type));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// The three-part form. All three arrays are cloned independently, and any of them may be
        /// null.
        /// </summary>
        public virtual void SetEcPrimaryParams(byte[] firstPart, byte[] secondPart, byte[] thirdPart, int type) {
            try {
                context.bn(new KeyMaterial(firstPart == null ? null : (byte[]) firstPart.Clone(), secondPart == null ? null : (byte[]) secondPart.Clone(), thirdPart == null ? null : (byte[]) thirdPart.Clone(), type));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Checks CF() only. The EC field methods below call into CF() without this check, so a
        /// null there surfaces as NullReferenceException rather than as a wrapped error.
        /// </summary>
        public virtual bool IsEcPrimaryKeyNull() {
            try {
                return context.CF() == null;
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Read through W on the current KeyMaterial. SetEcPrimaryCurveCode writes through Y on the
        /// same object.
        /// </summary>
        public virtual int GetEcPrimaryCurveCode() {
            int value = context.CF().W();
            return value;
        }
        
        /// <summary>
        /// Maps the curve code through 25 contiguous entries, 0 through 24, with no out-of-sequence
        /// value such as 99. For example, 10 is SECP_256K_1, 14 is BRAINPOOL_P256R_1 and 21 is
        /// BRAINPOOL_P256T_1.
        /// </summary>
        public virtual string GetEcPrimaryCurve() {
            int code;
            string name;
            try {
                code = GetEcPrimaryCurveCode();
                
                // This curve table is repeated six times, as the getter and setter of each EC
                // slot, so all copies must keep the same numbering.
                switch (code) {
                    case 0: {
                        name = "SECP_256R_1";
                    } break;
                    case 1: {
                        name = "SECP_384R_1";
                    } break;
                    case 2: {
                        name = "SECP_521R_1";
                    } break;
                    case 3: {
                        name = "ED_25519";
                    } break;
                    case 4: {
                        name = "ED_448";
                    } break;
                    case 5: {
                        name = "X25519";
                    } break;
                    case 6: {
                        name = "X448";
                    } break;
                    case 7: {
                        name = "SECP_160K_1";
                    } break;
                    case 8: {
                        name = "SECP_192K_1";
                    } break;
                    case 9: {
                        name = "SECP_224K_1";
                    } break;
                    case 10: {
                        name = "SECP_256K_1";
                    } break;
                    case 11: {
                        name = "BRAINPOOL_P160R_1";
                    } break;
                    case 12: {
                        name = "BRAINPOOL_P192R_1";
                    } break;
                    case 13: {
                        name = "BRAINPOOL_P224R_1";
                    } break;
                    case 14: {
                        name = "BRAINPOOL_P256R_1";
                    } break;
                    case 15: {
                        name = "BRAINPOOL_P320R_1";
                    } break;
                    case 16: {
                        name = "BRAINPOOL_P384R_1";
                    } break;
                    case 17: {
                        name = "BRAINPOOL_P512R_1";
                    } break;
                    case 18: {
                        name = "BRAINPOOL_P160T_1";
                    } break;
                    case 19: {
                        name = "BRAINPOOL_P192T_1";
                    } break;
                    case 20: {
                        name = "BRAINPOOL_P224T_1";
                    } break;
                    case 21: {
                        name = "BRAINPOOL_P256T_1";
                    } break;
                    case 22: {
                        name = "BRAINPOOL_P320T_1";
                    } break;
                    case 23: {
                        name = "BRAINPOOL_P384T_1";
                    } break;
                    case 24: {
                        name = "BRAINPOOL_P512T_1";
                    } break;
                    default: {
                        throw new PgpException((("The Enum value '" + code) + "' is invalid."));
                    }
                }
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
            
            return name;
        }
        
        /// <summary>
        /// Changes the curve on the object CF() returns now. A later SetEcPrimaryParams or
        /// ResetEcPrimaryParams call installs a different KeyMaterial.
        /// </summary>
        public virtual void SetEcPrimaryCurveCode(int value) {
            try {
                context.CF().Y(value);
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Names must match the listed spelling, with letter case ignored. "ed_25519" works but
        /// "ED25519" does not, while X25519 and X448 are written without an underscore.
        /// </summary>
        public virtual void SetEcPrimaryCurve(string value) {
            try {
                
                if(value == null) {
                    throw new PgpException("The Enum string value can't be null.");
                }
                
                // Upper-casing allows mixed-case input such as "Brainpool_P384t_1", which selects
                // 23.
                switch (value.ToUpper()) {
                    case "SECP_256R_1": {
                        SetEcPrimaryCurveCode(0);
                    } break;
                    case "SECP_384R_1": {
                        SetEcPrimaryCurveCode(1);
                    } break;
                    case "SECP_521R_1": {
                        SetEcPrimaryCurveCode(2);
                    } break;
                    // The Edwards names carry an underscore before the digits, unlike the X names
                    // just below.
                    case "ED_25519": {
                        SetEcPrimaryCurveCode(3);
                    } break;
                    case "ED_448": {
                        SetEcPrimaryCurveCode(4);
                    } break;
                    // X25519 has no underscore, so "X_25519" would fall to the default and be
                    // rejected.
                    case "X25519": {
                        SetEcPrimaryCurveCode(5);
                    } break;
                    case "X448": {
                        SetEcPrimaryCurveCode(6);
                    } break;
                    case "SECP_160K_1": {
                        SetEcPrimaryCurveCode(7);
                    } break;
                    case "SECP_192K_1": {
                        SetEcPrimaryCurveCode(8);
                    } break;
                    case "SECP_224K_1": {
                        SetEcPrimaryCurveCode(9);
                    } break;
                    case "SECP_256K_1": {
                        SetEcPrimaryCurveCode(10);
                    } break;
                    case "BRAINPOOL_P160R_1": {
                        SetEcPrimaryCurveCode(11);
                    } break;
                    case "BRAINPOOL_P192R_1": {
                        SetEcPrimaryCurveCode(12);
                    } break;
                    case "BRAINPOOL_P224R_1": {
                        SetEcPrimaryCurveCode(13);
                    } break;
                    case "BRAINPOOL_P256R_1": {
                        SetEcPrimaryCurveCode(14);
                    } break;
                    case "BRAINPOOL_P320R_1": {
                        SetEcPrimaryCurveCode(15);
                    } break;
                    case "BRAINPOOL_P384R_1": {
                        SetEcPrimaryCurveCode(16);
                    } break;
                    case "BRAINPOOL_P512R_1": {
                        SetEcPrimaryCurveCode(17);
                    } break;
                    case "BRAINPOOL_P160T_1": {
                        SetEcPrimaryCurveCode(18);
                    } break;
                    case "BRAINPOOL_P192T_1": {
                        SetEcPrimaryCurveCode(19);
                    } break;
                    case "BRAINPOOL_P224T_1": {
                        SetEcPrimaryCurveCode(20);
                    } break;
                    case "BRAINPOOL_P256T_1": {
                        SetEcPrimaryCurveCode(21);
                    } break;
                    case "BRAINPOOL_P320T_1": {
                        SetEcPrimaryCurveCode(22);
                    } break;
                    case "BRAINPOOL_P384T_1": {
                        SetEcPrimaryCurveCode(23);
                    } break;
                    case "BRAINPOOL_P512T_1": {
                        SetEcPrimaryCurveCode(24);
                    } break;
                    default: {
                        throw new PgpException((("The Enum string value '" + value) + "' is invalid."));
                    }
                }
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Read through c on the current KeyMaterial; the setters write through U.
        /// </summary>
        public virtual byte[] GetEcPrimaryKeyBlob() {
            byte[] value = context.CF().c();
            return value;
        }

        /// <summary>
        /// Uses the same clone-before-store rule as the certificate blob setters, applied to the EC
        /// slot.
        /// </summary>
        public virtual void SetEcPrimaryKeyBlob(byte[] value) {
            try {
                context.CF().U(value == null ? null : (byte[]) value.Clone());
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// The slice made by StringHelper2.W is stored; the caller's buffer is left unreferenced.
        /// </summary>
        public virtual void SetEcPrimaryKeyBlob(byte[] data, int offset, int length) {
            try {
                context.CF().U(StringHelper2.W(data, offset, length));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }

        /// <summary>
        /// Text is converted with StringHelper2.aG, without the context-supplied argument that the
        /// context-level text setters use.
        /// </summary>
        public virtual void SetEcPrimaryKeyBlob(string value) {
            try {
                context.CF().U(StringHelper2.aG(value));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Read through V on the current KeyMaterial, with no wrapping of exceptions.
        /// </summary>
        public virtual string GetEcPrimaryKeyPassword() {
            string value = context.CF().V();
            return value;
        }
        
        /// <summary>
        /// Sets the password through X on the object CF() returns now, not on any KeyMaterial
        /// installed later.
        /// </summary>
        public virtual void SetEcPrimaryKeyPassword(string value) {
            try {
                context.CF().X(value);
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Read through k; SetEcPrimaryKeyLabel writes it through E.
        /// </summary>
        public virtual string GetEcPrimaryKeyLabel() {
            string value = context.CF().k();
            return value;
        }
        
        /// <summary>
        /// The label is stored on the current KeyMaterial only; the context-wide label set by
        /// SetLabel is a separate call path.
        /// </summary>
        public virtual void SetEcPrimaryKeyLabel(string value) {
            try {
                context.CF().E(value);
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Read through R; the three setters below write through F.
        /// </summary>
        public virtual byte[] GetEcPrimaryKeyPublicData() {
            byte[] value = context.CF().R();
            return value;
        }

        /// <summary>
        /// A non-null array is cloned before F stores it.
        /// </summary>
        public virtual void SetEcPrimaryKeyPublicData(byte[] value) {
            try {
                context.CF().F(value == null ? null : (byte[]) value.Clone());
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// The range form, sliced through StringHelper2.W.
        /// </summary>
        public virtual void SetEcPrimaryKeyPublicData(byte[] data, int offset, int length) {
            try {
                context.CF().F(StringHelper2.W(data, offset, length));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }

        /// <summary>
        /// Text is converted with StringHelper2.aG, like the other EC text setters.
        /// </summary>
        public virtual void SetEcPrimaryKeyPublicData(string value) {
            try {
                context.CF().F(StringHelper2.aG(value));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Read through l on the KeyMaterial. This is the EC object's member, not the context's l
        /// that GetLabel uses.
        /// </summary>
        public virtual byte[] GetEcPrimaryKeyPrivateData() {
            byte[] value = context.CF().l();
            return value;
        }

        /// <summary>
        /// A non-null array is cloned before it reaches G, so later changes to the caller's buffer
        /// do not alter the stored value.
        /// </summary>
        public virtual void SetEcPrimaryKeyPrivateData(byte[] value) {
            try {
                context.CF().G(value == null ? null : (byte[]) value.Clone());
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// The slice from StringHelper2.W goes to G.
        /// </summary>
        public virtual void SetEcPrimaryKeyPrivateData(byte[] data, int offset, int length) {
            try {
                context.CF().G(StringHelper2.W(data, offset, length));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }

        /// <summary>
        /// Text is converted with StringHelper2.aG before it is stored through G.
        /// </summary>
        public virtual void SetEcPrimaryKeyPrivateData(string value) {
            try {
                context.CF().G(StringHelper2.aG(value));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Read through N; the setters below write through b on the KeyMaterial.
        /// </summary>
        public virtual byte[] GetEcPrimaryKeyEncoded() {
            byte[] value = context.CF().N();
            return value;
        }

        /// <summary>
        /// Clones a non-null array before passing it to b.
        /// </summary>
        public virtual void SetEcPrimaryKeyEncoded(byte[] value) {
            try {
                context.CF().b(value == null ? null : (byte[]) value.Clone());
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// The range form, sliced through StringHelper2.W.
        /// </summary>
        public virtual void SetEcPrimaryKeyEncoded(byte[] data, int offset, int length) {
            try {
                context.CF().b(StringHelper2.W(data, offset, length));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }

        /// <summary>
        /// Text is converted with StringHelper2.aG.
        /// </summary>
        public virtual void SetEcPrimaryKeyEncoded(string value) {
            try {
                context.CF().b(StringHelper2.aG(value));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Read through D on the KeyMaterial; the setters below write through O.
        /// </summary>
        public virtual byte[] GetEcPrimaryKeySignature() {
            byte[] value = context.CF().D();
            return value;
        }

        /// <summary>
        /// A non-null array is cloned before O stores it.
        /// </summary>
        public virtual void SetEcPrimaryKeySignature(byte[] value) {
            try {
                context.CF().O(value == null ? null : (byte[]) value.Clone());
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// StringHelper2.W produces the slice that O receives.
        /// </summary>
        public virtual void SetEcPrimaryKeySignature(byte[] data, int offset, int length) {
            try {
                context.CF().O(StringHelper2.W(data, offset, length));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }

        /// <summary>
        /// Text is converted with StringHelper2.aG before O stores it.
        /// </summary>
        public virtual void SetEcPrimaryKeySignature(string value) {
            try {
                context.CF().O(StringHelper2.aG(value));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Read through the no-argument b. SetCoreTag writes through A(string), and the constructor
        /// starts the tag as an empty string.
        /// </summary>
        public virtual string GetCoreTag() {
            string value = context.b();
            return value;
        }
        
        /// <summary>
        /// A(string) here is the context's member, distinct from the Certificate A(byte[]) that the
        /// key-data setters call.
        /// </summary>
        public virtual void SetCoreTag(string value) {
            try {
                context.A(value);
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Read-only through this facade: V() returns the bytes and no setter writes them.
        /// V(byte[]) is the SetInfo overload.
        /// </summary>
        public virtual byte[] GetCoreBytes() {
            byte[] value = context.V();
            return value;
        }
        
        /// <summary>
        /// Read through O(). SetCoreFlag and the constructor, which passes false, write it through
        /// F(bool).
        /// </summary>
        public virtual bool IsCoreFlagSet() {
            bool value = context.O();
            return value;
        }
        
        /// <summary>
        /// Forwards the boolean through F(bool). Only a PgpException from that call is wrapped.
        /// </summary>
        public virtual void SetCoreFlag(bool value) {
            try {
                context.F(value);
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// The secondary counterpart of ClearPrimaryKey. It installs through TW, and the secondary
        /// getters read the slot through CO().
        /// </summary>
        public virtual void ClearSecondaryKey() {
            try {
                context.TW(new Certificate());
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Builds a Certificate from the text and installs it through TW. The primary and tertiary
        /// slots are left unchanged.
        /// </summary>
        public virtual void LoadSecondaryKey(string value) {
            try {
                context.TW(new Certificate(value));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// A non-null array is cloned before the Certificate constructor receives it, as in the
        /// primary byte overload.
        /// </summary>
        public virtual void LoadSecondaryKey(byte[] value) {
            try {
                context.TW(new Certificate(value == null ? null : (byte[]) value.Clone()));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// storeType is passed unchecked, exactly as in LoadPrimaryKeyEntry, but the result lands
        /// in the secondary slot.
        /// </summary>
        public virtual void LoadSecondaryKeyEntry(int storeType, string store, string password, string subject) {
            try {
                context.TW(new Certificate(storeType, store, password, subject));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Adds an options string that is passed straight to the five-argument Certificate
        /// constructor.
        /// </summary>
        public virtual void LoadSecondaryKeyEntry(int storeType, string store, string password, string subject, string options) {
            try {
                context.TW(new Certificate(storeType, store, password, subject, options));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// The subject bytes are cloned when non-null; the store and password strings pass
        /// unchanged.
        /// </summary>
        public virtual void LoadSecondaryKeyEntry(int storeType, string store, string password, byte[] subject) {
            try {
                context.TW(new Certificate(storeType, store, password, subject == null ? null : (byte[]) subject.Clone()));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// A byte store is cloned before construction, and a null store is forwarded as null.
        /// </summary>
        public virtual void LoadSecondaryKeyEntry(int storeType, byte[] store, string password, string subject) {
            try {
                context.TW(new Certificate(storeType, store == null ? null : (byte[]) store.Clone(), password, subject));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Byte store with options; only the store array needs copying.
        /// </summary>
        public virtual void LoadSecondaryKeyEntry(int storeType, byte[] store, string password, string subject, string options) {
            try {
                context.TW(new Certificate(storeType, store == null ? null : (byte[]) store.Clone(), password, subject, options));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// The store and subject arrays are each cloned independently before the new secondary
        /// certificate is built.
        /// </summary>
        public virtual void LoadSecondaryKeyEntry(int storeType, byte[] store, string password, byte[] subject) {
            try {
                context.TW(new Certificate(storeType, store == null ? null : (byte[]) store.Clone(), password, subject == null ? null : (byte[]) subject.Clone()));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// The null test for CO(). None of the secondary field methods repeats it, so they throw
        /// NullReferenceException when this is true.
        /// </summary>
        public virtual bool IsSecondaryKeyNull() {
            try {
                return context.CO() == null;
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// The secondary getters call the same Certificate members as the primary ones, only on
        /// CO(), and like them they have no try block.
        /// </summary>
        public virtual string GetSecondaryKeyName() {
            string value = context.CO().jf();
            return value;
        }
        
        public virtual string GetSecondaryKeyComment() {
            string value = context.CO().jg();
            return value;
        }
        
        public virtual string GetSecondaryKeyPublicPart() {
            string value = context.CO().jk();
            return value;
        }
        
        public virtual string GetSecondaryKeyPrivatePart() {
            string value = context.CO().kC();
            return value;
        }
        
        public virtual string GetSecondaryKeyEncoding() {
            string value = context.CO().kN();
            return value;
        }
        
        public virtual string GetSecondaryKeyFormat() {
            string value = context.CO().ks();
            return value;
        }
        
        public virtual string GetSecondaryKeyUsage() {
            string value = context.CO().js();
            return value;
        }
        
        public virtual string GetSecondaryKeyAlgorithm() {
            string value = context.CO().jW();
            return value;
        }
        
        /// <summary>
        /// The same boolean member as IsPrimaryKeyProtected, read from the secondary certificate.
        /// </summary>
        public virtual bool IsSecondaryKeyProtected() {
            bool value = context.CO().jB();
            return value;
        }
        
        public virtual string GetSecondaryKeyPassword() {
            string value = context.CO().jP();
            return value;
        }
        
        public virtual string GetSecondaryKeyIssuer() {
            string value = context.CO().ju();
            return value;
        }
        
        public virtual string GetSecondaryKeySubject() {
            string value = context.CO().jx();
            return value;
        }
        
        /// <summary>
        /// An int passed back from CO() with no range check.
        /// </summary>
        public virtual int GetSecondaryKeyLength() {
            int value = context.CO().jQ();
            return value;
        }
        
        public virtual string GetSecondaryKeyDescription() {
            string value = context.CO().jR();
            return value;
        }
        
        public virtual string GetSecondaryKeyIdentifier() {
            string value = context.CO().jY();
            return value;
        }
        
        /// <summary>
        /// Returns the array from the secondary certificate's V() without copying it here.
        /// </summary>
        public virtual byte[] GetSecondaryKeyData() {
            byte[] value = context.CO().V();
            return value;
        }

        /// <summary>
        /// A non-null array is cloned before A stores it on the secondary certificate.
        /// </summary>
        public virtual void SetSecondaryKeyData(byte[] value) {
            try {
                context.CO().A(value == null ? null : (byte[]) value.Clone());
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// StringHelper2.W supplies the slice that A stores.
        /// </summary>
        public virtual void SetSecondaryKeyData(byte[] data, int offset, int length) {
            try {
                context.CO().A(StringHelper2.W(data, offset, length));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }

        /// <summary>
        /// Text goes through StringHelper2.aG before A stores it on the secondary certificate.
        /// </summary>
        public virtual void SetSecondaryKeyData(string value) {
            try {
                context.CO().A(StringHelper2.aG(value));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Reads from the secondary certificate, with no wrapping of exceptions.
        /// </summary>
        public virtual string GetSecondaryKeyEncrypted() {
            string value = context.CO().E();
            return value;
        }
        
        /// <summary>
        /// Changes only the object CO() returns now; a later secondary Load replaces that object.
        /// </summary>
        public virtual void SetSecondaryKeyPassword(string value) {
            try {
                context.CO().b(value);
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// The raw secondary storage code; GetSecondaryKeyStorageType names it.
        /// </summary>
        public virtual int GetSecondaryKeyStorageTypeCode() {
            int value = context.CO().R();
            return value;
        }
        
        /// <summary>
        /// Uses the same 25-entry table as GetPrimaryKeyStorageType, applied to CO(). For example,
        /// code 13 yields "SSHPUBLIC_KEY_FILE", and an unlisted code becomes
        /// WrappedResolverException.
        /// </summary>
        public virtual string GetSecondaryKeyStorageType() {
            int code;
            string name;
            try {
                // A virtual call, so overriding the secondary code getter also changes the name
                // reported here.
                code = GetSecondaryKeyStorageTypeCode();
                
                switch (code) {
                    case 0: {
                        name = "USER";
                    } break;
                    case 1: {
                        name = "MACHINE";
                    } break;
                    case 2: {
                        name = "PFXFILE";
                    } break;
                    case 3: {
                        name = "PFXBLOB";
                    } break;
                    case 4: {
                        name = "JKSFILE";
                    } break;
                    case 5: {
                        name = "JKSBLOB";
                    } break;
                    case 6: {
                        name = "PEMKEY_FILE";
                    } break;
                    case 7: {
                        name = "PEMKEY_BLOB";
                    } break;
                    case 8: {
                        name = "PUBLIC_KEY_FILE";
                    } break;
                    case 9: {
                        name = "PUBLIC_KEY_BLOB";
                    } break;
                    case 10: {
                        name = "SSHPUBLIC_KEY_BLOB";
                    } break;
                    case 11: {
                        name = "P7BFILE";
                    } break;
                    case 12: {
                        name = "P7BBLOB";
                    } break;
                    case 13: {
                        name = "SSHPUBLIC_KEY_FILE";
                    } break;
                    case 14: {
                        name = "PPKFILE";
                    } break;
                    case 15: {
                        name = "PPKBLOB";
                    } break;
                    case 16: {
                        name = "XMLFILE";
                    } break;
                    case 17: {
                        name = "XMLBLOB";
                    } break;
                    case 18: {
                        name = "JWKFILE";
                    } break;
                    case 19: {
                        name = "JWKBLOB";
                    } break;
                    case 20: {
                        name = "SECURITY_KEY";
                    } break;
                    case 21: {
                        name = "BCFKSFILE";
                    } break;
                    case 22: {
                        name = "BCFKSBLOB";
                    } break;
                    case 23: {
                        name = "PKCS11";
                    } break;
                    // As in the primary table, only 99 lies outside 0 through 23.
                    case 99: {
                        name = "AUTO";
                    } break;
                    default: {
                        throw new PgpException((("The Enum value '" + code) + "' is invalid."));
                    }
                }
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
            
            return name;
        }
        
        public virtual void SetSecondaryKeyStorageTypeCode(int value) {
            try {
                context.CO().I(value);
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Matches names without regard to case and uses the same name-to-code table as the primary
        /// setter; "jwkblob" selects 19 here too.
        /// </summary>
        public virtual void SetSecondaryKeyStorageType(string value) {
            try {
                
                if(value == null) {
                    throw new PgpException("The Enum string value can't be null.");
                }
                
                // Upper-casing first is what lets lower-case names reach the upper-case labels.
                switch (value.ToUpper()) {
                    case "USER": {
                        SetSecondaryKeyStorageTypeCode(0);
                    } break;
                    case "MACHINE": {
                        SetSecondaryKeyStorageTypeCode(1);
                    } break;
                    case "PFXFILE": {
                        SetSecondaryKeyStorageTypeCode(2);
                    } break;
                    case "PFXBLOB": {
                        SetSecondaryKeyStorageTypeCode(3);
                    } break;
                    case "JKSFILE": {
                        SetSecondaryKeyStorageTypeCode(4);
                    } break;
                    case "JKSBLOB": {
                        SetSecondaryKeyStorageTypeCode(5);
                    } break;
                    case "PEMKEY_FILE": {
                        SetSecondaryKeyStorageTypeCode(6);
                    } break;
                    case "PEMKEY_BLOB": {
                        SetSecondaryKeyStorageTypeCode(7);
                    } break;
                    case "PUBLIC_KEY_FILE": {
                        SetSecondaryKeyStorageTypeCode(8);
                    } break;
                    case "PUBLIC_KEY_BLOB": {
                        SetSecondaryKeyStorageTypeCode(9);
                    } break;
                    case "SSHPUBLIC_KEY_BLOB": {
                        SetSecondaryKeyStorageTypeCode(10);
                    } break;
                    case "P7BFILE": {
                        SetSecondaryKeyStorageTypeCode(11);
                    } break;
                    case "P7BBLOB": {
                        SetSecondaryKeyStorageTypeCode(12);
                    } break;
                    case "SSHPUBLIC_KEY_FILE": {
                        SetSecondaryKeyStorageTypeCode(13);
                    } break;
                    case "PPKFILE": {
                        SetSecondaryKeyStorageTypeCode(14);
                    } break;
                    case "PPKBLOB": {
                        SetSecondaryKeyStorageTypeCode(15);
                    } break;
                    case "XMLFILE": {
                        SetSecondaryKeyStorageTypeCode(16);
                    } break;
                    case "XMLBLOB": {
                        SetSecondaryKeyStorageTypeCode(17);
                    } break;
                    case "JWKFILE": {
                        SetSecondaryKeyStorageTypeCode(18);
                    } break;
                    case "JWKBLOB": {
                        SetSecondaryKeyStorageTypeCode(19);
                    } break;
                    case "SECURITY_KEY": {
                        SetSecondaryKeyStorageTypeCode(20);
                    } break;
                    case "BCFKSFILE": {
                        SetSecondaryKeyStorageTypeCode(21);
                    } break;
                    case "BCFKSBLOB": {
                        SetSecondaryKeyStorageTypeCode(22);
                    } break;
                    case "PKCS11": {
                        SetSecondaryKeyStorageTypeCode(23);
                    } break;
                    // AUTO maps to 99 here as well, so the secondary getter can read it back by
                    // name.
                    case "AUTO": {
                        SetSecondaryKeyStorageTypeCode(99);
                    } break;
                    default: {
                        throw new PgpException((("The Enum string value '" + value) + "' is invalid."));
                    }
                }
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// This and the following getters read CO() on every call and have no try block.
        /// </summary>
        public virtual string GetSecondaryKeyHashName() {
            string value = context.CO().LH();
            return value;
        }
        
        public virtual string GetSecondaryKeySignatureName() {
            string value = context.CO().jZ();
            return value;
        }
        
        public virtual string GetSecondaryKeyComponent() {
            string value = context.CO().kA();
            return value;
        }
        
        public virtual string GetSecondaryKeyLabel() {
            string value = context.CO().kL();
            return value;
        }
        
        public virtual string GetSecondaryKeyOwner() {
            string value = context.CO().kj();
            return value;
        }
        
        /// <summary>
        /// An int taken from the secondary certificate with no validation.
        /// </summary>
        public virtual int GetSecondaryKeyVersion() {
            int value = context.CO().kk();
            return value;
        }
        
        public virtual string GetSecondaryKeyFingerprint() {
            string value = context.CO().ki();
            return value;
        }
        
        /// <summary>
        /// Returns the path the secondary certificate reports.
        /// </summary>
        public virtual string GetSecondaryKeyPath() {
            string value = context.CO().jC();
            return value;
        }
        
        /// <summary>
        /// Passes the path to U on the current secondary certificate without reloading it.
        /// </summary>
        public virtual void SetSecondaryKeyPath(string value) {
            try {
                context.CO().U(value);
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Returns the secondary certificate's blob from LA().
        /// </summary>
        public virtual byte[] GetSecondaryKeyBlob() {
            byte[] value = context.CO().LA();
            return value;
        }

        /// <summary>
        /// A non-null array is cloned before it is stored through Y on the secondary certificate.
        /// </summary>
        public virtual void SetSecondaryKeyBlob(byte[] value) {
            try {
                context.CO().Y(value == null ? null : (byte[]) value.Clone());
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// The range form stores the slice StringHelper2.W returns.
        /// </summary>
        public virtual void SetSecondaryKeyBlob(byte[] data, int offset, int length) {
            try {
                context.CO().Y(StringHelper2.W(data, offset, length));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }

        /// <summary>
        /// Text is converted with StringHelper2.aG before Y stores it.
        /// </summary>
        public virtual void SetSecondaryKeyBlob(string value) {
            try {
                context.CO().Y(StringHelper2.aG(value));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Installs a parameterless KeyMaterial in the secondary EC slot through bi; the EC
        /// secondary getters read the slot through CG().
        /// </summary>
        public virtual void ClearEcSecondaryParams() {
            try {
                context.bi(new KeyMaterial());
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Builds a new secondary KeyMaterial from two cloned arrays and the type, and installs it
        /// through bi.
        /// </summary>
        public virtual void SetEcSecondaryParams(byte[] firstPart, byte[] secondPart, int type) {
            try {
                context.bi(new KeyMaterial(firstPart == null ? null : (byte[]) firstPart.Clone(), secondPart == null ? null : (byte[]) secondPart.Clone(), type));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// The three-part form; each array is cloned independently when non-null.
        /// </summary>
        public virtual void SetEcSecondaryParams(byte[] firstPart, byte[] secondPart, byte[] thirdPart, int type) {
            try {
                context.bi(new KeyMaterial(firstPart == null ? null : (byte[]) firstPart.Clone(), secondPart == null ? null : (byte[]) secondPart.Clone(), thirdPart == null ? null : (byte[]) thirdPart.Clone(), type));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// The null test for CG(); the secondary EC field methods call into CG() without it.
        /// </summary>
        public virtual bool IsEcSecondaryKeyNull() {
            try {
                return context.CG() == null;
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Read through W on the secondary KeyMaterial.
        /// </summary>
        public virtual int GetEcSecondaryCurveCode() {
            int value = context.CG().W();
            return value;
        }
        
        /// <summary>
        /// Uses the same 25-entry curve table as GetEcPrimaryCurve. For example, code 5 gives
        /// "X25519", and codes outside 0 through 24 become WrappedResolverException.
        /// </summary>
        public virtual string GetEcSecondaryCurve() {
            int code;
            string name;
            try {
                // A virtual call, so an override of GetEcSecondaryCurveCode feeds this switch.
                code = GetEcSecondaryCurveCode();
                
                switch (code) {
                    case 0: {
                        name = "SECP_256R_1";
                    } break;
                    case 1: {
                        name = "SECP_384R_1";
                    } break;
                    case 2: {
                        name = "SECP_521R_1";
                    } break;
                    case 3: {
                        name = "ED_25519";
                    } break;
                    case 4: {
                        name = "ED_448";
                    } break;
                    case 5: {
                        name = "X25519";
                    } break;
                    case 6: {
                        name = "X448";
                    } break;
                    case 7: {
                        name = "SECP_160K_1";
                    } break;
                    case 8: {
                        name = "SECP_192K_1";
                    } break;
                    case 9: {
                        name = "SECP_224K_1";
                    } break;
                    case 10: {
                        name = "SECP_256K_1";
                    } break;
                    case 11: {
                        name = "BRAINPOOL_P160R_1";
                    } break;
                    case 12: {
                        name = "BRAINPOOL_P192R_1";
                    } break;
                    case 13: {
                        name = "BRAINPOOL_P224R_1";
                    } break;
                    case 14: {
                        name = "BRAINPOOL_P256R_1";
                    } break;
                    case 15: {
                        name = "BRAINPOOL_P320R_1";
                    } break;
                    case 16: {
                        name = "BRAINPOOL_P384R_1";
                    } break;
                    case 17: {
                        name = "BRAINPOOL_P512R_1";
                    } break;
                    case 18: {
                        name = "BRAINPOOL_P160T_1";
                    } break;
                    case 19: {
                        name = "BRAINPOOL_P192T_1";
                    } break;
                    case 20: {
                        name = "BRAINPOOL_P224T_1";
                    } break;
                    case 21: {
                        name = "BRAINPOOL_P256T_1";
                    } break;
                    case 22: {
                        name = "BRAINPOOL_P320T_1";
                    } break;
                    case 23: {
                        name = "BRAINPOOL_P384T_1";
                    } break;
                    case 24: {
                        name = "BRAINPOOL_P512T_1";
                    } break;
                    default: {
                        throw new PgpException((("The Enum value '" + code) + "' is invalid."));
                    }
                }
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
            
            return name;
        }
        
        /// <summary>
        /// Writes through Y on the current secondary KeyMaterial, with no range check.
        /// </summary>
        public virtual void SetEcSecondaryCurveCode(int value) {
            try {
                context.CG().Y(value);
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Matches names without regard to case using the shared curve spellings; "secp_384r_1"
        /// selects 1.
        /// </summary>
        public virtual void SetEcSecondaryCurve(string value) {
            try {
                
                if(value == null) {
                    throw new PgpException("The Enum string value can't be null.");
                }
                
                switch (value.ToUpper()) {
                    case "SECP_256R_1": {
                        SetEcSecondaryCurveCode(0);
                    } break;
                    case "SECP_384R_1": {
                        SetEcSecondaryCurveCode(1);
                    } break;
                    case "SECP_521R_1": {
                        SetEcSecondaryCurveCode(2);
                    } break;
                    case "ED_25519": {
                        SetEcSecondaryCurveCode(3);
                    } break;
                    case "ED_448": {
                        SetEcSecondaryCurveCode(4);
                    } break;
                    case "X25519": {
                        SetEcSecondaryCurveCode(5);
                    } break;
                    case "X448": {
                        SetEcSecondaryCurveCode(6);
                    } break;
                    case "SECP_160K_1": {
                        SetEcSecondaryCurveCode(7);
                    } break;
                    case "SECP_192K_1": {
                        SetEcSecondaryCurveCode(8);
                    } break;
                    case "SECP_224K_1": {
                        SetEcSecondaryCurveCode(9);
                    } break;
                    case "SECP_256K_1": {
                        SetEcSecondaryCurveCode(10);
                    } break;
                    case "BRAINPOOL_P160R_1": {
                        SetEcSecondaryCurveCode(11);
                    } break;
                    case "BRAINPOOL_P192R_1": {
                        SetEcSecondaryCurveCode(12);
                    } break;
                    case "BRAINPOOL_P224R_1": {
                        SetEcSecondaryCurveCode(13);
                    } break;
                    case "BRAINPOOL_P256R_1": {
                        SetEcSecondaryCurveCode(14);
                    } break;
                    case "BRAINPOOL_P320R_1": {
                        SetEcSecondaryCurveCode(15);
                    } break;
                    case "BRAINPOOL_P384R_1": {
                        SetEcSecondaryCurveCode(16);
                    } break;
                    case "BRAINPOOL_P512R_1": {
                        SetEcSecondaryCurveCode(17);
                    } break;
                    case "BRAINPOOL_P160T_1": {
                        SetEcSecondaryCurveCode(18);
                    } break;
                    case "BRAINPOOL_P192T_1": {
                        SetEcSecondaryCurveCode(19);
                    } break;
                    case "BRAINPOOL_P224T_1": {
                        SetEcSecondaryCurveCode(20);
                    } break;
                    case "BRAINPOOL_P256T_1": {
                        SetEcSecondaryCurveCode(21);
                    } break;
                    case "BRAINPOOL_P320T_1": {
                        SetEcSecondaryCurveCode(22);
                    } break;
                    case "BRAINPOOL_P384T_1": {
                        SetEcSecondaryCurveCode(23);
                    } break;
                    case "BRAINPOOL_P512T_1": {
                        SetEcSecondaryCurveCode(24);
                    } break;
                    default: {
                        throw new PgpException((("The Enum string value '" + value) + "' is invalid."));
                    }
                }
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Read through c on the secondary KeyMaterial.
        /// </summary>
        public virtual byte[] GetEcSecondaryKeyBlob() {
            byte[] value = context.CG().c();
            return value;
        }

        /// <summary>
        /// Clones a non-null array before it is stored through U.
        /// </summary>
        public virtual void SetEcSecondaryKeyBlob(byte[] value) {
            try {
                context.CG().U(value == null ? null : (byte[]) value.Clone());
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// StringHelper2.W supplies the slice for U.
        /// </summary>
        public virtual void SetEcSecondaryKeyBlob(byte[] data, int offset, int length) {
            try {
                context.CG().U(StringHelper2.W(data, offset, length));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }

        /// <summary>
        /// Text is converted with StringHelper2.aG before U stores it.
        /// </summary>
        public virtual void SetEcSecondaryKeyBlob(string value) {
            try {
                context.CG().U(StringHelper2.aG(value));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Returns the password from the secondary KeyMaterial without wrapping exceptions.
        /// </summary>
        public virtual string GetEcSecondaryKeyPassword() {
            string value = context.CG().V();
            return value;
        }
        
        /// <summary>
        /// Writes the password through X on whatever object CG() returns at this moment.
        /// </summary>
        public virtual void SetEcSecondaryKeyPassword(string value) {
            try {
                context.CG().X(value);
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Read through k on the secondary KeyMaterial.
        /// </summary>
        public virtual string GetEcSecondaryKeyLabel() {
            string value = context.CG().k();
            return value;
        }
        
        /// <summary>
        /// Stores the label through E on the secondary KeyMaterial only.
        /// </summary>
        public virtual void SetEcSecondaryKeyLabel(string value) {
            try {
                context.CG().E(value);
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Read through R; the setters below write through F.
        /// </summary>
        public virtual byte[] GetEcSecondaryKeyPublicData() {
            byte[] value = context.CG().R();
            return value;
        }

        /// <summary>
        /// A non-null array is cloned before F stores it.
        /// </summary>
        public virtual void SetEcSecondaryKeyPublicData(byte[] value) {
            try {
                context.CG().F(value == null ? null : (byte[]) value.Clone());
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// The range form, sliced through StringHelper2.W.
        /// </summary>
        public virtual void SetEcSecondaryKeyPublicData(byte[] data, int offset, int length) {
            try {
                context.CG().F(StringHelper2.W(data, offset, length));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }

        /// <summary>
        /// Text is converted with StringHelper2.aG.
        /// </summary>
        public virtual void SetEcSecondaryKeyPublicData(string value) {
            try {
                context.CG().F(StringHelper2.aG(value));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Read through l on the secondary KeyMaterial.
        /// </summary>
        public virtual byte[] GetEcSecondaryKeyPrivateData() {
            byte[] value = context.CG().l();
            return value;
        }

        /// <summary>
        /// Clones a non-null array before it reaches G.
        /// </summary>
        public virtual void SetEcSecondaryKeyPrivateData(byte[] value) {
            try {
                context.CG().G(value == null ? null : (byte[]) value.Clone());
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// The slice from StringHelper2.W goes to G.
        /// </summary>
        public virtual void SetEcSecondaryKeyPrivateData(byte[] data, int offset, int length) {
            try {
                context.CG().G(StringHelper2.W(data, offset, length));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }

        /// <summary>
        /// Text is converted with StringHelper2.aG before G stores it.
        /// </summary>
        public virtual void SetEcSecondaryKeyPrivateData(string value) {
            try {
                context.CG().G(StringHelper2.aG(value));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Read through N on the secondary KeyMaterial.
        /// </summary>
        public virtual byte[] GetEcSecondaryKeyEncoded() {
            byte[] value = context.CG().N();
            return value;
        }

        /// <summary>
        /// A non-null array is cloned before b stores it.
        /// </summary>
        public virtual void SetEcSecondaryKeyEncoded(byte[] value) {
            try {
                context.CG().b(value == null ? null : (byte[]) value.Clone());
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// StringHelper2.W produces the slice passed to b.
        /// </summary>
        public virtual void SetEcSecondaryKeyEncoded(byte[] data, int offset, int length) {
            try {
                context.CG().b(StringHelper2.W(data, offset, length));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }

        /// <summary>
        /// Text is converted with StringHelper2.aG before b stores it.
        /// </summary>
        public virtual void SetEcSecondaryKeyEncoded(string value) {
            try {
                context.CG().b(StringHelper2.aG(value));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Read through D on the secondary KeyMaterial.
        /// </summary>
        public virtual byte[] GetEcSecondaryKeySignature() {
            byte[] value = context.CG().D();
            return value;
        }

        /// <summary>
        /// Clones a non-null array before O stores it.
        /// </summary>
        public virtual void SetEcSecondaryKeySignature(byte[] value) {
            try {
                context.CG().O(value == null ? null : (byte[]) value.Clone());
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// The range form, sliced through StringHelper2.W.
        /// </summary>
        public virtual void SetEcSecondaryKeySignature(byte[] data, int offset, int length) {
            try {
                context.CG().O(StringHelper2.W(data, offset, length));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }

        /// <summary>
        /// Text is converted with StringHelper2.aG.
        /// </summary>
        public virtual void SetEcSecondaryKeySignature(string value) {
            try {
                context.CG().O(StringHelper2.aG(value));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Read-only: the no-argument E returns these bytes, and the facade has no setter for them.
        /// E(int) is the MAC hash setter's overload.
        /// </summary>
        public virtual byte[] GetRawCoreOutput() {
            byte[] value = context.E();
            return value;
        }
        
        /// <summary>
        /// Installs a parameterless Certificate in the tertiary slot through bZ; the tertiary
        /// getters read it through Cb().
        /// </summary>
        public virtual void ClearTertiaryKey() {
            try {
                context.bZ(new Certificate());
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Builds a Certificate from the text and installs it only in the tertiary slot.
        /// </summary>
        public virtual void LoadTertiaryKey(string value) {
            try {
                context.bZ(new Certificate(value));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// A non-null array is cloned before the tertiary Certificate is built from it.
        /// </summary>
        public virtual void LoadTertiaryKey(byte[] value) {
            try {
                context.bZ(new Certificate(value == null ? null : (byte[]) value.Clone()));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// storeType is passed unchecked, as in the other two slots' entry loaders.
        /// </summary>
        public virtual void LoadTertiaryKeyEntry(int storeType, string store, string password, string subject) {
            try {
                context.bZ(new Certificate(storeType, store, password, subject));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Adds the options string for the five-argument Certificate constructor.
        /// </summary>
        public virtual void LoadTertiaryKeyEntry(int storeType, string store, string password, string subject, string options) {
            try {
                context.bZ(new Certificate(storeType, store, password, subject, options));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// The subject bytes are cloned when non-null before construction.
        /// </summary>
        public virtual void LoadTertiaryKeyEntry(int storeType, string store, string password, byte[] subject) {
            try {
                context.bZ(new Certificate(storeType, store, password, subject == null ? null : (byte[]) subject.Clone()));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// The byte store is cloned when non-null; a null store is forwarded as null.
        /// </summary>
        public virtual void LoadTertiaryKeyEntry(int storeType, byte[] store, string password, string subject) {
            try {
                context.bZ(new Certificate(storeType, store == null ? null : (byte[]) store.Clone(), password, subject));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Byte store with options; only the store array needs copying.
        /// </summary>
        public virtual void LoadTertiaryKeyEntry(int storeType, byte[] store, string password, string subject, string options) {
            try {
                context.bZ(new Certificate(storeType, store == null ? null : (byte[]) store.Clone(), password, subject, options));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Store and subject arrays are each cloned before the tertiary certificate is built.
        /// </summary>
        public virtual void LoadTertiaryKeyEntry(int storeType, byte[] store, string password, byte[] subject) {
            try {
                context.bZ(new Certificate(storeType, store == null ? null : (byte[]) store.Clone(), password, subject == null ? null : (byte[]) subject.Clone()));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// The null test for Cb(). The tertiary field methods call into Cb() without it and throw
        /// NullReferenceException when it is null.
        /// </summary>
        public virtual bool IsTertiaryKeyNull() {
            try {
                return context.Cb() == null;
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// The tertiary getters call the same Certificate members as the primary ones, on Cb(),
        /// with no try block.
        /// </summary>
        public virtual string GetTertiaryKeyName() {
            string value = context.Cb().jf();
            return value;
        }
        
        public virtual string GetTertiaryKeyComment() {
            string value = context.Cb().jg();
            return value;
        }
        
        public virtual string GetTertiaryKeyPublicPart() {
            string value = context.Cb().jk();
            return value;
        }
        
        public virtual string GetTertiaryKeyPrivatePart() {
            string value = context.Cb().kC();
            return value;
        }
        
        public virtual string GetTertiaryKeyEncoding() {
            string value = context.Cb().kN();
            return value;
        }
        
        public virtual string GetTertiaryKeyFormat() {
            string value = context.Cb().ks();
            return value;
        }
        
        public virtual string GetTertiaryKeyUsage() {
            string value = context.Cb().js();
            return value;
        }
        
        public virtual string GetTertiaryKeyAlgorithm() {
            string value = context.Cb().jW();
            return value;
        }
        
        /// <summary>
        /// The same boolean member as the other slots' Is*Protected methods, read from the tertiary
        /// certificate.
        /// </summary>
        public virtual bool IsTertiaryKeyProtected() {
            bool value = context.Cb().jB();
            return value;
        }
        
        public virtual string GetTertiaryKeyPassword() {
            string value = context.Cb().jP();
            return value;
        }
        
        public virtual string GetTertiaryKeyIssuer() {
            string value = context.Cb().ju();
            return value;
        }
        
        public virtual string GetTertiaryKeySubject() {
            string value = context.Cb().jx();
            return value;
        }
        
        /// <summary>
        /// An int passed back from Cb() with no range check.
        /// </summary>
        public virtual int GetTertiaryKeyLength() {
            int value = context.Cb().jQ();
            return value;
        }
        
        public virtual string GetTertiaryKeyDescription() {
            string value = context.Cb().jR();
            return value;
        }
        
        public virtual string GetTertiaryKeyIdentifier() {
            string value = context.Cb().jY();
            return value;
        }
        
        /// <summary>
        /// Returns the tertiary certificate's data array without copying it here.
        /// </summary>
        public virtual byte[] GetTertiaryKeyData() {
            byte[] value = context.Cb().V();
            return value;
        }

        /// <summary>
        /// A non-null array is cloned before A stores it on the tertiary certificate.
        /// </summary>
        public virtual void SetTertiaryKeyData(byte[] value) {
            try {
                context.Cb().A(value == null ? null : (byte[]) value.Clone());
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// StringHelper2.W supplies the slice that A stores.
        /// </summary>
        public virtual void SetTertiaryKeyData(byte[] data, int offset, int length) {
            try {
                context.Cb().A(StringHelper2.W(data, offset, length));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }

        /// <summary>
        /// Text is converted with StringHelper2.aG before it is stored.
        /// </summary>
        public virtual void SetTertiaryKeyData(string value) {
            try {
                context.Cb().A(StringHelper2.aG(value));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Reads from the tertiary certificate, with no wrapping of exceptions.
        /// </summary>
        public virtual string GetTertiaryKeyEncrypted() {
            string value = context.Cb().E();
            return value;
        }
        
        /// <summary>
        /// Changes the password only on the object Cb() returns now.
        /// </summary>
        public virtual void SetTertiaryKeyPassword(string value) {
            try {
                context.Cb().b(value);
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// The raw tertiary storage code; the name getter below translates it.
        /// </summary>
        public virtual int GetTertiaryKeyStorageTypeCode() {
            int value = context.Cb().R();
            return value;
        }
        
        /// <summary>
        /// Uses the same 25-entry storage table as the other two slots. For example, 23 gives
        /// "PKCS11", and 24 through 98 are rejected.
        /// </summary>
        public virtual string GetTertiaryKeyStorageType() {
            int code;
            string name;
            try {
                // A virtual call, so an override of the tertiary code getter changes the name
                // reported here.
                code = GetTertiaryKeyStorageTypeCode();
                
                switch (code) {
                    case 0: {
                        name = "USER";
                    } break;
                    case 1: {
                        name = "MACHINE";
                    } break;
                    case 2: {
                        name = "PFXFILE";
                    } break;
                    case 3: {
                        name = "PFXBLOB";
                    } break;
                    case 4: {
                        name = "JKSFILE";
                    } break;
                    case 5: {
                        name = "JKSBLOB";
                    } break;
                    case 6: {
                        name = "PEMKEY_FILE";
                    } break;
                    case 7: {
                        name = "PEMKEY_BLOB";
                    } break;
                    case 8: {
                        name = "PUBLIC_KEY_FILE";
                    } break;
                    case 9: {
                        name = "PUBLIC_KEY_BLOB";
                    } break;
                    case 10: {
                        name = "SSHPUBLIC_KEY_BLOB";
                    } break;
                    case 11: {
                        name = "P7BFILE";
                    } break;
                    case 12: {
                        name = "P7BBLOB";
                    } break;
                    case 13: {
                        name = "SSHPUBLIC_KEY_FILE";
                    } break;
                    case 14: {
                        name = "PPKFILE";
                    } break;
                    case 15: {
                        name = "PPKBLOB";
                    } break;
                    case 16: {
                        name = "XMLFILE";
                    } break;
                    case 17: {
                        name = "XMLBLOB";
                    } break;
                    case 18: {
                        name = "JWKFILE";
                    } break;
                    case 19: {
                        name = "JWKBLOB";
                    } break;
                    case 20: {
                        name = "SECURITY_KEY";
                    } break;
                    case 21: {
                        name = "BCFKSFILE";
                    } break;
                    case 22: {
                        name = "BCFKSBLOB";
                    } break;
                    case 23: {
                        name = "PKCS11";
                    } break;
                    // The one out-of-sequence code, matching AUTO in the tertiary setter below.
                    case 99: {
                        name = "AUTO";
                    } break;
                    default: {
                        throw new PgpException((("The Enum value '" + code) + "' is invalid."));
                    }
                }
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
            
            return name;
        }
        
        public virtual void SetTertiaryKeyStorageTypeCode(int value) {
            try {
                context.Cb().I(value);
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Matches names without regard to case using the shared storage table; "security_key"
        /// selects 20.
        /// </summary>
        public virtual void SetTertiaryKeyStorageType(string value) {
            try {
                
                if(value == null) {
                    throw new PgpException("The Enum string value can't be null.");
                }
                
                // Upper-casing first lets lower-case input match the upper-case labels.
                switch (value.ToUpper()) {
                    case "USER": {
                        SetTertiaryKeyStorageTypeCode(0);
                    } break;
                    case "MACHINE": {
                        SetTertiaryKeyStorageTypeCode(1);
                    } break;
                    case "PFXFILE": {
                        SetTertiaryKeyStorageTypeCode(2);
                    } break;
                    case "PFXBLOB": {
                        SetTertiaryKeyStorageTypeCode(3);
                    } break;
                    case "JKSFILE": {
                        SetTertiaryKeyStorageTypeCode(4);
                    } break;
                    case "JKSBLOB": {
                        SetTertiaryKeyStorageTypeCode(5);
                    } break;
                    case "PEMKEY_FILE": {
                        SetTertiaryKeyStorageTypeCode(6);
                    } break;
                    case "PEMKEY_BLOB": {
                        SetTertiaryKeyStorageTypeCode(7);
                    } break;
                    case "PUBLIC_KEY_FILE": {
                        SetTertiaryKeyStorageTypeCode(8);
                    } break;
                    case "PUBLIC_KEY_BLOB": {
                        SetTertiaryKeyStorageTypeCode(9);
                    } break;
                    case "SSHPUBLIC_KEY_BLOB": {
                        SetTertiaryKeyStorageTypeCode(10);
                    } break;
                    case "P7BFILE": {
                        SetTertiaryKeyStorageTypeCode(11);
                    } break;
                    case "P7BBLOB": {
                        SetTertiaryKeyStorageTypeCode(12);
                    } break;
                    case "SSHPUBLIC_KEY_FILE": {
                        SetTertiaryKeyStorageTypeCode(13);
                    } break;
                    case "PPKFILE": {
                        SetTertiaryKeyStorageTypeCode(14);
                    } break;
                    case "PPKBLOB": {
                        SetTertiaryKeyStorageTypeCode(15);
                    } break;
                    case "XMLFILE": {
                        SetTertiaryKeyStorageTypeCode(16);
                    } break;
                    case "XMLBLOB": {
                        SetTertiaryKeyStorageTypeCode(17);
                    } break;
                    case "JWKFILE": {
                        SetTertiaryKeyStorageTypeCode(18);
                    } break;
                    case "JWKBLOB": {
                        SetTertiaryKeyStorageTypeCode(19);
                    } break;
                    case "SECURITY_KEY": {
                        SetTertiaryKeyStorageTypeCode(20);
                    } break;
                    case "BCFKSFILE": {
                        SetTertiaryKeyStorageTypeCode(21);
                    } break;
                    case "BCFKSBLOB": {
                        SetTertiaryKeyStorageTypeCode(22);
                    } break;
                    case "PKCS11": {
                        SetTertiaryKeyStorageTypeCode(23);
                    } break;
                    // AUTO maps to 99, mirroring the primary and secondary setters.
                    case "AUTO": {
                        SetTertiaryKeyStorageTypeCode(99);
                    } break;
                    default: {
                        throw new PgpException((("The Enum string value '" + value) + "' is invalid."));
                    }
                }
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// This and the following getters read Cb() on every call and have no try block.
        /// </summary>
        public virtual string GetTertiaryKeyHashName() {
            string value = context.Cb().LH();
            return value;
        }
        
        public virtual string GetTertiaryKeySignatureName() {
            string value = context.Cb().jZ();
            return value;
        }
        
        public virtual string GetTertiaryKeyComponent() {
            string value = context.Cb().kA();
            return value;
        }
        
        public virtual string GetTertiaryKeyLabel() {
            string value = context.Cb().kL();
            return value;
        }
        
        public virtual string GetTertiaryKeyOwner() {
            string value = context.Cb().kj();
            return value;
        }
        
        /// <summary>
        /// An int taken from the tertiary certificate with no validation.
        /// </summary>
        public virtual int GetTertiaryKeyVersion() {
            int value = context.Cb().kk();
            return value;
        }
        
        public virtual string GetTertiaryKeyFingerprint() {
            string value = context.Cb().ki();
            return value;
        }
        
        /// <summary>
        /// Returns the path the tertiary certificate reports.
        /// </summary>
        public virtual string GetTertiaryKeyPath() {
            string value = context.Cb().jC();
            return value;
        }
        
        /// <summary>
        /// Passes the path to U on the current tertiary certificate without reloading it.
        /// </summary>
        public virtual void SetTertiaryKeyPath(string value) {
            try {
                context.Cb().U(value);
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Returns the tertiary certificate's blob from LA().
        /// </summary>
        public virtual byte[] GetTertiaryKeyBlob() {
            byte[] value = context.Cb().LA();
            return value;
        }

        /// <summary>
        /// A non-null array is cloned before Y stores it.
        /// </summary>
        public virtual void SetTertiaryKeyBlob(byte[] value) {
            try {
                context.Cb().Y(value == null ? null : (byte[]) value.Clone());
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// The range form stores the slice StringHelper2.W returns.
        /// </summary>
        public virtual void SetTertiaryKeyBlob(byte[] data, int offset, int length) {
            try {
                context.Cb().Y(StringHelper2.W(data, offset, length));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }

        /// <summary>
        /// Text is converted with StringHelper2.aG before Y stores it.
        /// </summary>
        public virtual void SetTertiaryKeyBlob(string value) {
            try {
                context.Cb().Y(StringHelper2.aG(value));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Installs a parameterless KeyMaterial in the tertiary EC slot through bA; its getters
        /// read it through CD().
        /// </summary>
        public virtual void ClearEcTertiaryParams() {
            try {
                context.bA(new KeyMaterial());
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Builds a new tertiary KeyMaterial from two cloned arrays and the type.
        /// </summary>
        public virtual void SetEcTertiaryParams(byte[] firstPart, byte[] secondPart, int type) {
            try {
                context.bA(new KeyMaterial(firstPart == null ? null : (byte[]) firstPart.Clone(), secondPart == null ? null : (byte[]) secondPart.Clone(), type));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// The three-part form; each array is cloned independently when non-null.
        /// </summary>
        public virtual void SetEcTertiaryParams(byte[] firstPart, byte[] secondPart, byte[] thirdPart, int type) {
            try {
                context.bA(new KeyMaterial(firstPart == null ? null : (byte[]) firstPart.Clone(), secondPart == null ? null : (byte[]) secondPart.Clone(), thirdPart == null ? null : (byte[]) thirdPart.Clone(), type));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// The null test for CD(); the tertiary EC field methods below do not repeat it.
        /// </summary>
        public virtual bool IsEcTertiaryKeyNull() {
            try {
                return context.CD() == null;
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Read through W on the tertiary KeyMaterial.
        /// </summary>
        public virtual int GetEcTertiaryCurveCode() {
            int value = context.CD().W();
            return value;
        }
        
        /// <summary>
        /// Uses the same 25 contiguous curve entries as the other EC slots. For example, 2 gives
        /// "SECP_521R_1", and 25 becomes WrappedResolverException.
        /// </summary>
        public virtual string GetEcTertiaryCurve() {
            int code;
            string name;
            try {
                // A virtual call, so an override of GetEcTertiaryCurveCode feeds this switch.
                code = GetEcTertiaryCurveCode();
                
                switch (code) {
                    case 0: {
                        name = "SECP_256R_1";
                    } break;
                    case 1: {
                        name = "SECP_384R_1";
                    } break;
                    case 2: {
                        name = "SECP_521R_1";
                    } break;
                    case 3: {
                        name = "ED_25519";
                    } break;
                    case 4: {
                        name = "ED_448";
                    } break;
                    case 5: {
                        name = "X25519";
                    } break;
                    case 6: {
                        name = "X448";
                    } break;
                    case 7: {
                        name = "SECP_160K_1";
                    } break;
                    case 8: {
                        name = "SECP_192K_1";
                    } break;
                    case 9: {
                        name = "SECP_224K_1";
                    } break;
                    case 10: {
                        name = "SECP_256K_1";
                    } break;
                    case 11: {
                        name = "BRAINPOOL_P160R_1";
                    } break;
                    case 12: {
                        name = "BRAINPOOL_P192R_1";
                    } break;
                    case 13: {
                        name = "BRAINPOOL_P224R_1";
                    } break;
                    case 14: {
                        name = "BRAINPOOL_P256R_1";
                    } break;
                    case 15: {
                        name = "BRAINPOOL_P320R_1";
                    } break;
                    case 16: {
                        name = "BRAINPOOL_P384R_1";
                    } break;
                    case 17: {
                        name = "BRAINPOOL_P512R_1";
                    } break;
                    case 18: {
                        name = "BRAINPOOL_P160T_1";
                    } break;
                    case 19: {
                        name = "BRAINPOOL_P192T_1";
                    } break;
                    case 20: {
                        name = "BRAINPOOL_P224T_1";
                    } break;
                    case 21: {
                        name = "BRAINPOOL_P256T_1";
                    } break;
                    case 22: {
                        name = "BRAINPOOL_P320T_1";
                    } break;
                    case 23: {
                        name = "BRAINPOOL_P384T_1";
                    } break;
                    case 24: {
                        name = "BRAINPOOL_P512T_1";
                    } break;
                    default: {
                        throw new PgpException((("The Enum value '" + code) + "' is invalid."));
                    }
                }
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
            
            return name;
        }
        
        /// <summary>
        /// Writes through Y on the current tertiary KeyMaterial, with no range check.
        /// </summary>
        public virtual void SetEcTertiaryCurveCode(int value) {
            try {
                context.CD().Y(value);
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Matches names without regard to case using the shared curve spellings;
        /// "brainpool_p512t_1" selects 24.
        /// </summary>
        public virtual void SetEcTertiaryCurve(string value) {
            try {
                
                if(value == null) {
                    throw new PgpException("The Enum string value can't be null.");
                }
                
                // Upper-casing first means input written in any letter case matches the upper-case
                // labels.
                switch (value.ToUpper()) {
                    case "SECP_256R_1": {
                        SetEcTertiaryCurveCode(0);
                    } break;
                    case "SECP_384R_1": {
                        SetEcTertiaryCurveCode(1);
                    } break;
                    case "SECP_521R_1": {
                        SetEcTertiaryCurveCode(2);
                    } break;
                    case "ED_25519": {
                        SetEcTertiaryCurveCode(3);
                    } break;
                    case "ED_448": {
                        SetEcTertiaryCurveCode(4);
                    } break;
                    case "X25519": {
                        SetEcTertiaryCurveCode(5);
                    } break;
                    case "X448": {
                        SetEcTertiaryCurveCode(6);
                    } break;
                    case "SECP_160K_1": {
                        SetEcTertiaryCurveCode(7);
                    } break;
                    case "SECP_192K_1": {
                        SetEcTertiaryCurveCode(8);
                    } break;
                    case "SECP_224K_1": {
                        SetEcTertiaryCurveCode(9);
                    } break;
                    case "SECP_256K_1": {
                        SetEcTertiaryCurveCode(10);
                    } break;
                    case "BRAINPOOL_P160R_1": {
                        SetEcTertiaryCurveCode(11);
                    } break;
                    case "BRAINPOOL_P192R_1": {
                        SetEcTertiaryCurveCode(12);
                    } break;
                    case "BRAINPOOL_P224R_1": {
                        SetEcTertiaryCurveCode(13);
                    } break;
                    case "BRAINPOOL_P256R_1": {
                        SetEcTertiaryCurveCode(14);
                    } break;
                    case "BRAINPOOL_P320R_1": {
                        SetEcTertiaryCurveCode(15);
                    } break;
                    case "BRAINPOOL_P384R_1": {
                        SetEcTertiaryCurveCode(16);
                    } break;
                    case "BRAINPOOL_P512R_1": {
                        SetEcTertiaryCurveCode(17);
                    } break;
                    case "BRAINPOOL_P160T_1": {
                        SetEcTertiaryCurveCode(18);
                    } break;
                    case "BRAINPOOL_P192T_1": {
                        SetEcTertiaryCurveCode(19);
                    } break;
                    case "BRAINPOOL_P224T_1": {
                        SetEcTertiaryCurveCode(20);
                    } break;
                    case "BRAINPOOL_P256T_1": {
                        SetEcTertiaryCurveCode(21);
                    } break;
                    case "BRAINPOOL_P320T_1": {
                        SetEcTertiaryCurveCode(22);
                    } break;
                    case "BRAINPOOL_P384T_1": {
                        SetEcTertiaryCurveCode(23);
                    } break;
                    case "BRAINPOOL_P512T_1": {
                        SetEcTertiaryCurveCode(24);
                    } break;
                    default: {
                        throw new PgpException((("The Enum string value '" + value) + "' is invalid."));
                    }
                }
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Read through c on the tertiary KeyMaterial.
        /// </summary>
        public virtual byte[] GetEcTertiaryKeyBlob() {
            byte[] value = context.CD().c();
            return value;
        }

        /// <summary>
        /// Clones a non-null array before U stores it.
        /// </summary>
        public virtual void SetEcTertiaryKeyBlob(byte[] value) {
            try {
                context.CD().U(value == null ? null : (byte[]) value.Clone());
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// StringHelper2.W supplies the slice for U.
        /// </summary>
        public virtual void SetEcTertiaryKeyBlob(byte[] data, int offset, int length) {
            try {
                context.CD().U(StringHelper2.W(data, offset, length));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }

        /// <summary>
        /// Text is converted with StringHelper2.aG before U stores it.
        /// </summary>
        public virtual void SetEcTertiaryKeyBlob(string value) {
            try {
                context.CD().U(StringHelper2.aG(value));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Returns the tertiary KeyMaterial's password without wrapping exceptions.
        /// </summary>
        public virtual string GetEcTertiaryKeyPassword() {
            string value = context.CD().V();
            return value;
        }
        
        /// <summary>
        /// Writes the password through X on the object CD() returns now.
        /// </summary>
        public virtual void SetEcTertiaryKeyPassword(string value) {
            try {
                context.CD().X(value);
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Read through k on the tertiary KeyMaterial.
        /// </summary>
        public virtual string GetEcTertiaryKeyLabel() {
            string value = context.CD().k();
            return value;
        }
        
        /// <summary>
        /// Stores the label through E on the tertiary KeyMaterial only.
        /// </summary>
        public virtual void SetEcTertiaryKeyLabel(string value) {
            try {
                context.CD().E(value);
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Read through R; the setters below write through F.
        /// </summary>
        public virtual byte[] GetEcTertiaryKeyPublicData() {
            byte[] value = context.CD().R();
            return value;
        }

        /// <summary>
        /// A non-null array is cloned before F stores it.
        /// </summary>
        public virtual void SetEcTertiaryKeyPublicData(byte[] value) {
            try {
                context.CD().F(value == null ? null : (byte[]) value.Clone());
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// The range form, sliced through StringHelper2.W.
        /// </summary>
        public virtual void SetEcTertiaryKeyPublicData(byte[] data, int offset, int length) {
            try {
                context.CD().F(StringHelper2.W(data, offset, length));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }

        /// <summary>
        /// Text is converted with StringHelper2.aG.
        /// </summary>
        public virtual void SetEcTertiaryKeyPublicData(string value) {
            try {
                context.CD().F(StringHelper2.aG(value));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Read through l on the tertiary KeyMaterial.
        /// </summary>
        public virtual byte[] GetEcTertiaryKeyPrivateData() {
            byte[] value = context.CD().l();
            return value;
        }

        /// <summary>
        /// Clones a non-null array before it reaches G.
        /// </summary>
        public virtual void SetEcTertiaryKeyPrivateData(byte[] value) {
            try {
                context.CD().G(value == null ? null : (byte[]) value.Clone());
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// The slice from StringHelper2.W goes to G.
        /// </summary>
        public virtual void SetEcTertiaryKeyPrivateData(byte[] data, int offset, int length) {
            try {
                context.CD().G(StringHelper2.W(data, offset, length));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }

        /// <summary>
        /// Text is converted with StringHelper2.aG before G stores it.
        /// </summary>
        public virtual void SetEcTertiaryKeyPrivateData(string value) {
            try {
                context.CD().G(StringHelper2.aG(value));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Read through N on the tertiary KeyMaterial.
        /// </summary>
        public virtual byte[] GetEcTertiaryKeyEncoded() {
            byte[] value = context.CD().N();
            return value;
        }

        /// <summary>
        /// A non-null array is cloned before b stores it.
        /// </summary>
        public virtual void SetEcTertiaryKeyEncoded(byte[] value) {
            try {
                context.CD().b(value == null ? null : (byte[]) value.Clone());
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// StringHelper2.W produces the slice passed to b.
        /// </summary>
        public virtual void SetEcTertiaryKeyEncoded(byte[] data, int offset, int length) {
            try {
                context.CD().b(StringHelper2.W(data, offset, length));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }

        /// <summary>
        /// Text is converted with StringHelper2.aG before b stores it.
        /// </summary>
        public virtual void SetEcTertiaryKeyEncoded(string value) {
            try {
                context.CD().b(StringHelper2.aG(value));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Read through D on the tertiary KeyMaterial.
        /// </summary>
        public virtual byte[] GetEcTertiaryKeySignature() {
            byte[] value = context.CD().D();
            return value;
        }

        /// <summary>
        /// Clones a non-null array before O stores it.
        /// </summary>
        public virtual void SetEcTertiaryKeySignature(byte[] value) {
            try {
                context.CD().O(value == null ? null : (byte[]) value.Clone());
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// The range form, sliced through StringHelper2.W.
        /// </summary>
        public virtual void SetEcTertiaryKeySignature(byte[] data, int offset, int length) {
            try {
                context.CD().O(StringHelper2.W(data, offset, length));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }

        /// <summary>
        /// Text is converted with StringHelper2.aG; this is the last of the per-slot EC setters.
        /// </summary>
        public virtual void SetEcTertiaryKeySignature(string value) {
            try {
                context.CD().O(StringHelper2.aG(value));
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Read through Ct. SetCoreEnabled and the constructor, which passes false, write it
        /// through Z(bool).
        /// </summary>
        public virtual bool IsCoreEnabled() {
            bool value = context.Ct();
            return value;
        }
        
        /// <summary>
        /// Uses the bool overload of Z; the no-argument Z is what GetInfo reads.
        /// </summary>
        public virtual void SetCoreEnabled(bool value) {
            try {
                context.Z(value);
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// The operation methods from here on each forward one call to the context at once. The
        /// facade enforces no order among them and keeps no state of its own between calls.
        /// </summary>
        public virtual void FlushCore() {
            try {
                context.tm();
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Returns the context's result for the given text as it is. Only a PgpException is
        /// translated.
        /// </summary>
        public virtual string TransformCoreText(string value) {
            try {
                // The return sits inside the try so that a failure in dji reaches the caller
                // wrapped, like the setters' errors.
                return context.dji(value);
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Hands the text to Tb and returns nothing; any result stays inside the context.
        /// </summary>
        public virtual void ProcessCoreText(string value) {
            try {
                context.Tb(value);
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }
        
        /// <summary>
        /// Forwards to tE with no arguments; a PgpException from it comes back wrapped.
        /// </summary>
        public virtual void CloseCore() {
            try {
                context.tE();
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }

        /// <summary>
        /// Forwards to tt with no arguments, with the same exception translation.
        /// </summary>
        public virtual void FinishCore() {
            try {
                context.tt();
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }

        /// <summary>
        /// Forwards to CZ. This facade does not reapply the constructor's defaults here.
        /// </summary>
        public virtual void ResetCore() {
            try {
                context.CZ();
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }

        /// <summary>
        /// The Stream parameter is cast to CmsContent before the context sees it.
        /// </summary>
        public virtual void ReadFromCoreStream(Stream stream) {
            try {
                // If the cast fails, the resulting InvalidCastException is not a PgpException, so
                // it passes through this handler unwrapped.
                context.TY((CmsContent) stream);
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }

        /// <summary>
        /// Mirrors ReadFromCoreStream: the Stream is cast to CmsContent, then passed to TD.
        /// </summary>
        public virtual void WriteToCoreStream(Stream stream) {
            try {
                // A failed cast escapes unwrapped here too; only PgpException from TD is
                // translated.
                context.TD((CmsContent) stream);
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }

        /// <summary>
        /// Forwards to tX with no arguments; a PgpException comes back as WrappedResolverException.
        /// </summary>
        public virtual void StartCore() {
            try {
                context.tX();
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }

        /// <summary>
        /// Returns the context's boolean unchanged, inside a try so a PgpException is reported in
        /// wrapped form.
        /// </summary>
        public virtual bool IsCoreBusy() {
            try {
                return context.tC();
            } catch (PgpException ex) {
                throw new WrappedResolverException(ex);
            }
        }

        /// <summary>
        /// Does not use the context, so it still works after Dispose. With no sink, the level and
        /// message are dropped without any error.
        /// </summary>
        public virtual void LogCoreMessage(int level, string message) {
            bool noSink = logSink == null;
            if (!noSink) {
                // The level and message reach the sink's J unchanged; the facade neither filters
                // by level nor formats the text.
                logSink.J(level, message);
            }
        }

        /// <summary>
        /// Behaves like LogCoreMessage but forwards a long value and an int code; it is likewise a
        /// no-op when no sink was given.
        /// </summary>
        public virtual void LogCoreEvent(long value, int code) {
            bool noSink = logSink == null;
            if (!noSink) {
                // Both arguments go to the sink's n in the order received.
                logSink.n(value, code);
            }
        }
    }
}
