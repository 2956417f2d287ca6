/*
 * Wraps a CertificateFactory engine in a parameter object with typed get and set methods. It
 * covers numeric ids and name strings for the hash, encryption, digest, MAC and KDF-hash
 * algorithms, byte-array fields such as key, salt, nonce and personalization, plain strings and
 * flags, and three elliptic-curve key slots reached through engine.HJ(), engine.Hc() and
 * engine.HD(). The constructor creates the engine and writes a starting value into most of these
 * settings; each setter then overwrites a value on that same engine instance, which is the only
 * state besides an optional log sink. Setters and action methods turn EdiException into
 * ClientException, while the simple getters let engine exceptions pass unchanged. Dispose releases
 * the engine and nulls the field, so every other engine-backed member has to be called before it.
 */
namespace Archiving
{
    /// <summary>
    /// Derives from ParameterBase and implements IDisposable; the engine field is the backing store
    /// behind almost every method, and the class adds no caching of its own, so each getter reads
    /// the engine's current value.
    /// </summary>
    internal class CryptoParameters : ParameterBase, System.IDisposable
    {
        /// <summary>
        /// Chains with a null sink, so ReportMessage and ReportEvent on an instance built this way
        /// do nothing.
        /// </summary>
        public CryptoParameters()
            : this((LogSink2)null)
        { }
        /// <summary>
        /// Chains with a null owner, which the main constructor replaces with this instance before
        /// creating the engine.
        /// </summary>
        public CryptoParameters(LogSink2 sink)
            : this(sink, (object)null)
        {
        }
        /// <summary>
        /// Created once in the main constructor and set back to null only by Dispose; every method
        /// except Dispose, ReportMessage and ReportEvent dereferences it, so after Dispose those
        /// calls end in a NullReferenceException rather than a ClientException.
        /// </summary>
        private CertificateFactory engine = null;
        /// <summary>
        /// May be null; ReportMessage and ReportEvent check it before each use, and nothing else in
        /// the class reads it.
        /// </summary>
        LogSink2 logSink = null;
        /// <summary>
        /// The constructor the other two chain to: it stores the sink, builds the engine and then
        /// pushes a starting value into each engine setting through the same engine calls the
        /// public setters use.
        /// </summary>
        public CryptoParameters(LogSink2 sink, object owner)
        {
            logSink = sink;
            try
            {
                // The engine gets this instance as its first argument and, as its second, the
                // caller's owner or this instance when none was given; for example new
                // CryptoParameters(sink) ends up calling new CertificateFactory(this, this).
                engine = new CertificateFactory(this, owner == null ? this : owner);
                // Same call as SetHashAlgorithm(int), so 1 starts the hash algorithm at SHA256 by
                // the table in GetHashAlgorithmName.
                engine.ls(1);
                // Same call as SetEncryptionAlgorithm(int); 0 is AES in the encryption table.
                engine.G(0);
                // Same call as SetDigestAlgorithm(int); in the digest table 2 is SHA256, whereas
                // the hash table uses 1 for SHA256.
                engine.D(2);
                // Same call as SetPrimaryFlag, starting that flag as false.
                engine.hf(false);
                // The key starts as an empty array rather than null; the same holds for salt,
                // nonce and personalization below.
                engine.s(new byte[0]);
                engine.X(new byte[0]);
                // Same call as SetMacAlgorithm(int); 2 is HMACSHA256 in the MAC table.
                engine.y(2);
                // Same call as SetLabel, starting the label as an empty string.
                engine.q("");
                // Same calls as SetNonce and SetPersonalization, both starting as empty arrays.
                engine.f(new byte[0]);
                engine.Z(new byte[0]);
                // Same call as SetKeyDerivationFunction, so GetKeyDerivationFunction reports the
                // string passed here until a caller changes it.
                engine.O("KDF2");
                // Same call as SetKdfHashAlgorithm(int); 2 is SHA256 in the five-entry KDF hash
                // table.
                engine.t(2);
                // Same call as SetContext, starting the context as an empty string.
                engine.A("");
                // Same calls as SetTertiaryFlag and SetSecondaryFlag, both starting as false.
                engine.b(false);
                engine.lX(false);
            }
            catch (EdiException)
            {
            }
        }
        /// <summary>
        /// Idempotent: the null check makes a second call do nothing, because the first call sets
        /// the field to null after disposing the engine.
        /// </summary>
        public void Dispose()
        {
            bool released = engine == null;
            if (!released)
            {
                engine.Dispose();
                // Clearing the field is what makes a repeat Dispose harmless and what turns any
                // later use of the engine into a NullReferenceException.
                engine = null;
            }
        }
        /// <summary>
        /// Returns the engine's raw id with no try block, so an EdiException from the engine
        /// reaches the caller unwrapped; GetHashAlgorithmName is the wrapped path.
        /// </summary>
        public virtual int GetHashAlgorithmId()
        {
            int id = engine.Hp();
            return id;
        }
        /// <summary>
        /// Turns the id from GetHashAlgorithmId into a name using the same 0 to 13 order as
        /// SetHashAlgorithm(string); for example an id of 3 returns "SHA512" and an id of 13
        /// returns "CONCAT".
        /// </summary>
        public virtual string GetHashAlgorithmName()
        {
            int id;
            try
            {
                id = GetHashAlgorithmId();
                switch (id)
                {
                    case 0:
                        return "SHA1";
                    case 1:
                        return "SHA256";
                    case 2:
                        return "SHA384";
                    case 3:
                        return "SHA512";
                    case 4:
                        return "MD2";
                    case 5:
                        return "MD4";
                    case 6:
                        return "MD5";
                    case 7:
                        return "HMACSHA1";
                    case 8:
                        return "HMACSHA256";
                    case 9:
                        return "HMACSHA384";
                    case 10:
                        return "HMACSHA512";
                    case 11:
                        return "HMACMD5";
                    case 12:
                        return "TLS";
                    case 13:
                        return "CONCAT";
                    default:
                        // Thrown inside the try, so the catch below converts it into a
                        // ClientException; a caller therefore sees ClientException both for an
                        // engine failure and for an id outside 0 to 13.
                        throw new EdiException("The Enum value '" + id + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                // The wrapping pattern used throughout the class: the original EdiException is
                // passed to the ClientException constructor instead of being rethrown directly.
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Passes the number to the engine without any range check here; whether an out-of-range id
        /// such as 14 is refused is up to engine.ls.
        /// </summary>
        public virtual void SetHashAlgorithm(int value)
        {
            try
            {
                engine.ls(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Accepts the names GetHashAlgorithmName produces and maps each back to its id before
        /// delegating to the int overload, so "sha384" becomes "SHA384" after ToUpper and ends up
        /// as engine.ls(2).
        /// </summary>
        public virtual void SetHashAlgorithm(string value)
        {
            try
            {
                // The null test comes before ToUpper so that a null argument reports a described
                // EdiException instead of a NullReferenceException from the call on null.
                bool present = !(value == null);
                if (!present)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }
                // ToUpper makes the match case-insensitive, while spelling still has to be exact:
                // "SHA-256" with a hyphen falls through to the default case.
                switch (value.ToUpper())
                {
                    case "SHA1":
                        this.SetHashAlgorithm(0);
                        break;
                    case "SHA256":
                        this.SetHashAlgorithm(1);
                        break;
                    case "SHA384":
                        this.SetHashAlgorithm(2);
                        break;
                    case "SHA512":
                        this.SetHashAlgorithm(3);
                        break;
                    case "MD2":
                        this.SetHashAlgorithm(4);
                        break;
                    case "MD4":
                        this.SetHashAlgorithm(5);
                        break;
                    case "MD5":
                        this.SetHashAlgorithm(6);
                        break;
                    case "HMACSHA1":
                        this.SetHashAlgorithm(7);
                        break;
                    case "HMACSHA256":
                        this.SetHashAlgorithm(8);
                        break;
                    case "HMACSHA384":
                        this.SetHashAlgorithm(9);
                        break;
                    case "HMACSHA512":
                        this.SetHashAlgorithm(10);
                        break;
                    case "HMACMD5":
                        this.SetHashAlgorithm(11);
                        break;
                    case "TLS":
                        this.SetHashAlgorithm(12);
                        break;
                    case "CONCAT":
                        this.SetHashAlgorithm(13);
                        break;
                    default:
                        // Unknown names are reported with the caller's original text, not the
                        // upper-cased form, and are wrapped into ClientException by the catch
                        // below.
                        throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Reads the engine's raw encryption id without wrapping exceptions;
        /// GetEncryptionAlgorithmName gives the checked name.
        /// </summary>
        public virtual int GetEncryptionAlgorithmId()
        {
            int id = engine.D();
            return id;
        }
        /// <summary>
        /// Only ids 0, 1 and 2 have names; for example 1 returns "TRIPLE_DES" and any other id ends
        /// in a ClientException.
        /// </summary>
        public virtual string GetEncryptionAlgorithmName()
        {
            int id;
            try
            {
                id = GetEncryptionAlgorithmId();
                switch (id)
                {
                    case 0:
                        return "AES";
                    case 1:
                        return "TRIPLE_DES";
                    case 2:
                        return "XOR";
                    default:
                        throw new EdiException("The Enum value '" + id + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Writes through engine.G, the same call the constructor uses with 0; no range check is
        /// done here.
        /// </summary>
        public virtual void SetEncryptionAlgorithm(int value)
        {
            try
            {
                engine.G(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Maps "AES", "TRIPLE_DES" and "XOR" in any letter case to 0, 1 and 2; "triple_des" is
        /// accepted, while "3DES" or "TRIPLEDES" reach the default case.
        /// </summary>
        public virtual void SetEncryptionAlgorithm(string value)
        {
            try
            {
                bool present = !(value == null);
                if (!present)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }
                switch (value.ToUpper())
                {
                    case "AES":
                        this.SetEncryptionAlgorithm(0);
                        break;
                    case "TRIPLE_DES":
                        this.SetEncryptionAlgorithm(1);
                        break;
                    case "XOR":
                        this.SetEncryptionAlgorithm(2);
                        break;
                    default:
                        throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Reads the engine's raw digest id without exception wrapping.
        /// </summary>
        public virtual int GetDigestAlgorithmId()
        {
            int id = engine.w();
            return id;
        }
        /// <summary>
        /// The digest table is ordered differently from the hash table: SHA224 takes 1 here, which
        /// shifts SHA256 to 2, MD5 to 7, and adds MD5SHA1 and RIPEMD160, so ids from one table
        /// cannot be reused in the other.
        /// </summary>
        public virtual string GetDigestAlgorithmName()
        {
            int id;
            try
            {
                id = GetDigestAlgorithmId();
                switch (id)
                {
                    case 0:
                        return "SHA1";
                    case 1:
                        return "SHA224";
                    case 2:
                        return "SHA256";
                    case 3:
                        return "SHA384";
                    case 4:
                        return "SHA512";
                    case 5:
                        return "MD2";
                    case 6:
                        return "MD4";
                    case 7:
                        return "MD5";
                    case 8:
                        return "MD5SHA1";
                    case 9:
                        return "RIPEMD160";
                    default:
                        throw new EdiException("The Enum value '" + id + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Writes through engine.D, the same call the constructor makes with 2.
        /// </summary>
        public virtual void SetDigestAlgorithm(int value)
        {
            try
            {
                engine.D(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// For example "md5sha1" upper-cases to "MD5SHA1" and ends up as SetDigestAlgorithm(8);
        /// names missing from this table, such as "CONCAT", are rejected even though the hash
        /// setter accepts them.
        /// </summary>
        public virtual void SetDigestAlgorithm(string value)
        {
            try
            {
                bool present = !(value == null);
                if (!present)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }
                switch (value.ToUpper())
                {
                    case "SHA1":
                        SetDigestAlgorithm(0);
                        break;
                    case "SHA224":
                        SetDigestAlgorithm(1);
                        break;
                    case "SHA256":
                        SetDigestAlgorithm(2);
                        break;
                    case "SHA384":
                        SetDigestAlgorithm(3);
                        break;
                    case "SHA512":
                        SetDigestAlgorithm(4);
                        break;
                    case "MD2":
                        SetDigestAlgorithm(5);
                        break;
                    case "MD4":
                        SetDigestAlgorithm(6);
                        break;
                    case "MD5":
                        SetDigestAlgorithm(7);
                        break;
                    case "MD5SHA1":
                        SetDigestAlgorithm(8);
                        break;
                    case "RIPEMD160":
                        SetDigestAlgorithm(9);
                        break;
                    default:
                        throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Reads the flag the constructor starts as false via engine.hf; the read goes through
        /// engine.Hw and is not wrapped.
        /// </summary>
        public virtual bool GetPrimaryFlag()
        {
            bool flag = engine.Hw();
            return flag;
        }
        /// <summary>
        /// Writes the flag through engine.hf, converting engine errors into ClientException.
        /// </summary>
        public virtual void SetPrimaryFlag(bool value)
        {
            try
            {
                engine.hf(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Returns whatever array engine.V gives back; no copy is made in this method.
        /// </summary>
        public virtual byte[] GetKey()
        {
            byte[] data = engine.V();
            return data;
        }
        /// <summary>
        /// Hands the caller's array to the engine as it is, with no Clone call here, unlike the
        /// elliptic-curve key setters further down.
        /// </summary>
        public virtual void SetKey(byte[] value)
        {
            try
            {
                engine.s(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Passes buffer, offset and count to ByteConverter.BQ and stores its result; any argument
        /// checking happens in that helper or in the engine, and only EdiException is wrapped.
        /// </summary>
        public virtual void SetKey(byte[] buffer, int offset, int count)
        {
            try
            {
                engine.s(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Text is turned into bytes by TextCodec2.V with engine.ov() as its second argument, a
        /// different conversion from the ByteConverter.sQ call used by the string overloads of the
        /// key-slot setters.
        /// </summary>
        public virtual void SetKey(string value)
        {
            try
            {
                engine.s(TextCodec2.V(value, engine.ov()));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Reads the salt through engine.H, returning the engine's array directly.
        /// </summary>
        public virtual byte[] GetSalt()
        {
            byte[] data = engine.H();
            return data;
        }
        /// <summary>
        /// Same pattern as SetKey(byte[]): the array goes to engine.X without being cloned here.
        /// </summary>
        public virtual void SetSalt(byte[] value)
        {
            try
            {
                engine.X(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Slices the salt input with ByteConverter.BQ before storing it, as the key overload does.
        /// </summary>
        public virtual void SetSalt(byte[] buffer, int offset, int count)
        {
            try
            {
                engine.X(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Uses the same TextCodec2.V conversion with engine.ov() as SetKey(string).
        /// </summary>
        public virtual void SetSalt(string value)
        {
            try
            {
                engine.X(TextCodec2.V(value, engine.ov()));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Reads the engine's raw MAC id without exception wrapping.
        /// </summary>
        public virtual int GetMacAlgorithmId()
        {
            int id = engine.O();
            return id;
        }
        /// <summary>
        /// This table has only HMAC names and includes HMACSHA224 at 1, so HMACSHA256 is 2 here but
        /// 8 in the hash table; for example 5 returns "HMACRIPEMD160".
        /// </summary>
        public virtual string GetMacAlgorithmName()
        {
            int id;
            try
            {
                id = GetMacAlgorithmId();
                switch (id)
                {
                    case 0:
                        return "HMACSHA1";
                    case 1:
                        return "HMACSHA224";
                    case 2:
                        return "HMACSHA256";
                    case 3:
                        return "HMACSHA384";
                    case 4:
                        return "HMACSHA512";
                    case 5:
                        return "HMACRIPEMD160";
                    default:
                        throw new EdiException("The Enum value '" + id + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Writes through engine.y, the same call the constructor makes with 2.
        /// </summary>
        public virtual void SetMacAlgorithm(int value)
        {
            try
            {
                engine.y(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// For example "HmacSha512" upper-cases to "HMACSHA512" and becomes SetMacAlgorithm(4); a
        /// plain name such as "SHA256" is not in this table and is rejected.
        /// </summary>
        public virtual void SetMacAlgorithm(string value)
        {
            try
            {
                bool present = !(value == null);
                if (!present)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }
                switch (value.ToUpper())
                {
                    case "HMACSHA1":
                        this.SetMacAlgorithm(0);
                        break;
                    case "HMACSHA224":
                        this.SetMacAlgorithm(1);
                        break;
                    case "HMACSHA256":
                        this.SetMacAlgorithm(2);
                        break;
                    case "HMACSHA384":
                        this.SetMacAlgorithm(3);
                        break;
                    case "HMACSHA512":
                        this.SetMacAlgorithm(4);
                        break;
                    case "HMACRIPEMD160":
                        this.SetMacAlgorithm(5);
                        break;
                    default:
                        throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Returns the engine's label string as read through engine.K, unwrapped.
        /// </summary>
        public virtual string GetLabel()
        {
            string text = engine.K();
            return text;
        }
        /// <summary>
        /// Stores the label through engine.q; the constructor starts it as an empty string.
        /// </summary>
        public virtual void SetLabel(string value)
        {
            try
            {
                engine.q(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Reads the nonce through engine.X with no arguments, the same name as the salt setter,
        /// which takes an array instead.
        /// </summary>
        public virtual byte[] GetNonce()
        {
            byte[] data = engine.X();
            return data;
        }
        /// <summary>
        /// The nonce array goes to engine.f without a Clone call here.
        /// </summary>
        public virtual void SetNonce(byte[] value)
        {
            try
            {
                engine.f(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Builds the nonce from a slice of buffer via ByteConverter.BQ.
        /// </summary>
        public virtual void SetNonce(byte[] buffer, int offset, int count)
        {
            try
            {
                engine.f(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Converts text with TextCodec2.V and engine.ov(), like the key and salt string overloads.
        /// </summary>
        public virtual void SetNonce(string value)
        {
            try
            {
                engine.f(TextCodec2.V(value, engine.ov()));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Reads personalization bytes through engine.HH.
        /// </summary>
        public virtual byte[] GetPersonalization()
        {
            byte[] data = engine.HH();
            return data;
        }
        /// <summary>
        /// Stores the array through engine.Z without cloning it here.
        /// </summary>
        public virtual void SetPersonalization(byte[] value)
        {
            try
            {
                engine.Z(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Slices the input with ByteConverter.BQ before storing it.
        /// </summary>
        public virtual void SetPersonalization(byte[] buffer, int offset, int count)
        {
            try
            {
                engine.Z(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Same text conversion as the other string overloads for the top-level byte fields.
        /// </summary>
        public virtual void SetPersonalization(string value)
        {
            try
            {
                engine.Z(TextCodec2.V(value, engine.ov()));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Returns the function name as a free string; unlike the algorithm settings, there is no
        /// id table or name check in this class.
        /// </summary>
        public virtual string GetKeyDerivationFunction()
        {
            string text = engine.c();
            return text;
        }
        /// <summary>
        /// Any string, including null or an empty string, goes straight to engine.O; rejecting it,
        /// if it happens at all, is left to the engine.
        /// </summary>
        public virtual void SetKeyDerivationFunction(string value)
        {
            try
            {
                engine.O(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Reads the engine's raw KDF hash id without exception wrapping.
        /// </summary>
        public virtual int GetKdfHashAlgorithmId()
        {
            int id = engine.q();
            return id;
        }
        /// <summary>
        /// The KDF hash table stops at SHA512 with five entries 0 to 4, so an id of 5 or more ends
        /// in a ClientException.
        /// </summary>
        public virtual string GetKdfHashAlgorithmName()
        {
            int id;
            try
            {
                id = GetKdfHashAlgorithmId();
                switch (id)
                {
                    case 0:
                        return "SHA1";
                    case 1:
                        return "SHA224";
                    case 2:
                        return "SHA256";
                    case 3:
                        return "SHA384";
                    case 4:
                        return "SHA512";
                    default:
                        throw new EdiException("The Enum value '" + id + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Writes through engine.t, the same call the constructor makes with 2.
        /// </summary>
        public virtual void SetKdfHashAlgorithm(int value)
        {
            try
            {
                engine.t(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Only the five SHA names are accepted here; "MD5", valid for the hash and digest setters,
        /// reaches the default case.
        /// </summary>
        public virtual void SetKdfHashAlgorithm(string value)
        {
            try
            {
                bool present = !(value == null);
                if (!present)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }
                switch (value.ToUpper())
                {
                    case "SHA1":
                        this.SetKdfHashAlgorithm(0);
                        break;
                    case "SHA224":
                        this.SetKdfHashAlgorithm(1);
                        break;
                    case "SHA256":
                        this.SetKdfHashAlgorithm(2);
                        break;
                    case "SHA384":
                        this.SetKdfHashAlgorithm(3);
                        break;
                    case "SHA512":
                        this.SetKdfHashAlgorithm(4);
                        break;
                    default:
                        throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Gives the engine a new EcKeyParameters built with its parameterless constructor through
        /// engine.hq.
        /// </summary>
        public virtual void InitializeFirstKey()
        {
            try
            {
                engine.hq(new EcKeyParameters());
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Each array is cloned before it goes into the new EcKeyParameters, so later changes to
        /// the caller's arrays do not reach the stored key; a null argument stays null rather than
        /// being replaced by an empty array.
        /// </summary>
        public virtual void InitializeFirstKey(byte[] primary, byte[] secondary, int curveId)
        {
            try
            {
                engine.hq(new EcKeyParameters(primary != null ? (byte[])primary.Clone() : null, secondary != null ? (byte[])secondary.Clone() : null, curveId));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Same as the three-argument overload but with a third array, cloned under the same null
        /// rule, before curveId.
        /// </summary>
        public virtual void InitializeFirstKey(byte[] primary, byte[] secondary, byte[] tertiary, int curveId)
        {
            try
            {
                engine.hq(new EcKeyParameters(
                    primary != null ? (byte[])primary.Clone() : null,
                    secondary != null ? (byte[])secondary.Clone() : null,
                    tertiary != null ? (byte[])tertiary.Clone() : null,
                    curveId));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        public virtual bool HasLocalKey()
        {
            try
            {
                return engine.HJ() == null;
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Reads the curve id of the key object returned by engine.HJ(); if that object is null the
        /// call throws a NullReferenceException, which is not wrapped, and the same holds for every
        /// local-key getter below.
        /// </summary>
        public virtual int GetLocalKeyCurveId()
        {
            int id = engine.HJ().K();
            return id;
        }
        /// <summary>
        /// Maps ids 0 to 24 to curve names; the remote and ephemeral curve getters use the same
        /// table, so for example 14 always returns "BRAINPOOL_P256R_1" and 5 returns "X25519".
        /// </summary>
        public virtual string GetLocalKeyCurveName()
        {
            int id;
            try
            {
                id = GetLocalKeyCurveId();
                switch (id)
                {
                    case 0:
                        return "SECP_256R_1";
                    case 1:
                        return "SECP_384R_1";
                    case 2:
                        return "SECP_521R_1";
                    case 3:
                        return "ED_25519";
                    case 4:
                        return "ED_448";
                    case 5:
                        return "X25519";
                    case 6:
                        return "X448";
                    case 7:
                        return "SECP_160K_1";
                    case 8:
                        return "SECP_192K_1";
                    case 9:
                        return "SECP_224K_1";
                    case 10:
                        return "SECP_256K_1";
                    case 11:
                        return "BRAINPOOL_P160R_1";
                    case 12:
                        return "BRAINPOOL_P192R_1";
                    case 13:
                        return "BRAINPOOL_P224R_1";
                    case 14:
                        return "BRAINPOOL_P256R_1";
                    case 15:
                        return "BRAINPOOL_P320R_1";
                    case 16:
                        return "BRAINPOOL_P384R_1";
                    case 17:
                        return "BRAINPOOL_P512R_1";
                    case 18:
                        return "BRAINPOOL_P160T_1";
                    case 19:
                        return "BRAINPOOL_P192T_1";
                    case 20:
                        return "BRAINPOOL_P224T_1";
                    case 21:
                        return "BRAINPOOL_P256T_1";
                    case 22:
                        return "BRAINPOOL_P320T_1";
                    case 23:
                        return "BRAINPOOL_P384T_1";
                    case 24:
                        return "BRAINPOOL_P512T_1";
                    default:
                        throw new EdiException("The Enum value '" + id + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        public virtual void SetLocalKeyCurve(int value)
        {
            try
            {
                engine.HJ().I(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// The accepted names keep their underscores, so "secp_256r_1" upper-cases to "SECP_256R_1"
        /// and becomes 0, while "SECP256R1" without underscores is rejected.
        /// </summary>
        public virtual void SetLocalKeyCurve(string value)
        {
            try
            {
                bool present = !(value == null);
                if (!present)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }
                switch (value.ToUpper())
                {
                    case "SECP_256R_1":
                        SetLocalKeyCurve(0);
                        break;
                    case "SECP_384R_1":
                        SetLocalKeyCurve(1);
                        break;
                    case "SECP_521R_1":
                        SetLocalKeyCurve(2);
                        break;
                    case "ED_25519":
                        SetLocalKeyCurve(3);
                        break;
                    case "ED_448":
                        SetLocalKeyCurve(4);
                        break;
                    case "X25519":
                        SetLocalKeyCurve(5);
                        break;
                    case "X448":
                        SetLocalKeyCurve(6);
                        break;
                    case "SECP_160K_1":
                        SetLocalKeyCurve(7);
                        break;
                    case "SECP_192K_1":
                        SetLocalKeyCurve(8);
                        break;
                    case "SECP_224K_1":
                        SetLocalKeyCurve(9);
                        break;
                    case "SECP_256K_1":
                        SetLocalKeyCurve(10);
                        break;
                    case "BRAINPOOL_P160R_1":
                        SetLocalKeyCurve(11);
                        break;
                    case "BRAINPOOL_P192R_1":
                        SetLocalKeyCurve(12);
                        break;
                    case "BRAINPOOL_P224R_1":
                        SetLocalKeyCurve(13);
                        break;
                    case "BRAINPOOL_P256R_1":
                        SetLocalKeyCurve(14);
                        break;
                    case "BRAINPOOL_P320R_1":
                        SetLocalKeyCurve(15);
                        break;
                    case "BRAINPOOL_P384R_1":
                        SetLocalKeyCurve(16);
                        break;
                    case "BRAINPOOL_P512R_1":
                        SetLocalKeyCurve(17);
                        break;
                    case "BRAINPOOL_P160T_1":
                        SetLocalKeyCurve(18);
                        break;
                    case "BRAINPOOL_P192T_1":
                        SetLocalKeyCurve(19);
                        break;
                    case "BRAINPOOL_P224T_1":
                        SetLocalKeyCurve(20);
                        break;
                    case "BRAINPOOL_P256T_1":
                        SetLocalKeyCurve(21);
                        break;
                    case "BRAINPOOL_P320T_1":
                        SetLocalKeyCurve(22);
                        break;
                    case "BRAINPOOL_P384T_1":
                        SetLocalKeyCurve(23);
                        break;
                    case "BRAINPOOL_P512T_1":
                        SetLocalKeyCurve(24);
                        break;
                    default:
                        throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Returns the array from V on the local key object without copying it here.
        /// </summary>
        public virtual byte[] GetLocalKeyPublicPoint()
        {
            byte[] data = engine.HJ().V();
            return data;
        }
        /// <summary>
        /// Clones the caller's array before handing it to c, so the caller can reuse its buffer;
        /// null is passed on as null.
        /// </summary>
        public virtual void SetLocalKeyPublicPoint(byte[] value)
        {
            try
            {
                engine.HJ().c(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Slices the input with ByteConverter.BQ, which produces the array that c receives.
        /// </summary>
        public virtual void SetLocalKeyPublicPoint(byte[] buffer, int offset, int count)
        {
            try
            {
                engine.HJ().c(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// The string is converted by ByteConverter.sQ, not by TextCodec2.V as with SetKey(string),
        /// so the same text may give different bytes in the two kinds of setter.
        /// </summary>
        public virtual void SetLocalKeyPublicPoint(string value)
        {
            try
            {
                engine.HJ().c(ByteConverter.sQ(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Reads the label through O on the key object; the key object's single-letter members do
        /// not match the engine's, where O is a setter.
        /// </summary>
        public virtual string GetLocalKeyLabel()
        {
            string text = engine.HJ().O();
            return text;
        }
        /// <summary>
        /// Stores the label through q on the key object.
        /// </summary>
        public virtual void SetLocalKeyLabel(string value)
        {
            try
            {
                engine.HJ().q(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Reads the key context through t on the key object.
        /// </summary>
        public virtual string GetLocalKeyContext()
        {
            string text = engine.HJ().t();
            return text;
        }
        /// <summary>
        /// Writes the context through H(string); the same name H with no arguments reads the shared
        /// secret, so the two must not be mixed up.
        /// </summary>
        public virtual void SetLocalKeyContext(string value)
        {
            try
            {
                engine.HJ().H(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Reads the private value through n(); n with an array argument writes the shared secret,
        /// not this value.
        /// </summary>
        public virtual byte[] GetLocalKeyPrivateValue()
        {
            byte[] data = engine.HJ().n();
            return data;
        }
        /// <summary>
        /// The private value is written through M, with the caller's array cloned first.
        /// </summary>
        public virtual void SetLocalKeyPrivateValue(byte[] value)
        {
            try
            {
                engine.HJ().M(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Slices the input with ByteConverter.BQ before storing it through M.
        /// </summary>
        public virtual void SetLocalKeyPrivateValue(byte[] buffer, int offset, int count)
        {
            try
            {
                engine.HJ().M(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Converts the string with ByteConverter.sQ before storing it through M.
        /// </summary>
        public virtual void SetLocalKeyPrivateValue(string value)
        {
            try
            {
                engine.HJ().M(ByteConverter.sQ(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Reads the shared secret through H() on the key object.
        /// </summary>
        public virtual byte[] GetLocalKeySharedSecret()
        {
            byte[] data = engine.HJ().H();
            return data;
        }
        /// <summary>
        /// Writes the shared secret through n(byte[]), cloning the caller's array first.
        /// </summary>
        public virtual void SetLocalKeySharedSecret(byte[] value)
        {
            try
            {
                engine.HJ().n(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Slices the input with ByteConverter.BQ before storing it through n.
        /// </summary>
        public virtual void SetLocalKeySharedSecret(byte[] buffer, int offset, int count)
        {
            try
            {
                engine.HJ().n(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Converts the string with ByteConverter.sQ before storing it through n.
        /// </summary>
        public virtual void SetLocalKeySharedSecret(string value)
        {
            try
            {
                engine.HJ().n(ByteConverter.sQ(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Reads the signature through U on the key object.
        /// </summary>
        public virtual byte[] GetLocalKeySignature()
        {
            byte[] data = engine.HJ().U();
            return data;
        }
        /// <summary>
        /// Writes the signature through f, cloning the caller's array first.
        /// </summary>
        public virtual void SetLocalKeySignature(byte[] value)
        {
            try
            {
                engine.HJ().f(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Slices the input with ByteConverter.BQ before storing it through f.
        /// </summary>
        public virtual void SetLocalKeySignature(byte[] buffer, int offset, int count)
        {
            try
            {
                engine.HJ().f(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Converts the string with ByteConverter.sQ before storing it through f.
        /// </summary>
        public virtual void SetLocalKeySignature(string value)
        {
            try
            {
                engine.HJ().f(ByteConverter.sQ(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Reads the key nonce through X(), while writes go through V, whose no-argument form reads
        /// the public point.
        /// </summary>
        public virtual byte[] GetLocalKeyNonce()
        {
            byte[] data = engine.HJ().X();
            return data;
        }
        /// <summary>
        /// Writes the key nonce through V(byte[]), cloning the caller's array first.
        /// </summary>
        public virtual void SetLocalKeyNonce(byte[] value)
        {
            try
            {
                engine.HJ().V(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Slices the input with ByteConverter.BQ before storing it through V.
        /// </summary>
        public virtual void SetLocalKeyNonce(byte[] buffer, int offset, int count)
        {
            try
            {
                engine.HJ().V(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Converts the string with ByteConverter.sQ before storing it through V.
        /// </summary>
        public virtual void SetLocalKeyNonce(string value)
        {
            try
            {
                engine.HJ().V(ByteConverter.sQ(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Reads the engine-level context through engine.t, which is separate from the per-key
        /// context on the key objects.
        /// </summary>
        public virtual string GetContext()
        {
            string text = engine.t();
            return text;
        }
        /// <summary>
        /// Writes the engine-level context through engine.A; the constructor starts it as an empty
        /// string.
        /// </summary>
        public virtual void SetContext(string value)
        {
            try
            {
                engine.A(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Read-only: the class has no setter for this value, and the array from engine.L is
        /// returned without a copy.
        /// </summary>
        public virtual byte[] GetOutput()
        {
            byte[] data = engine.L();
            return data;
        }
        /// <summary>
        /// Reads the flag the constructor starts as false via engine.b.
        /// </summary>
        public virtual bool GetTertiaryFlag()
        {
            bool flag = engine.Hg();
            return flag;
        }
        /// <summary>
        /// Writes the flag through engine.b.
        /// </summary>
        public virtual void SetTertiaryFlag(bool value)
        {
            try
            {
                engine.b(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Gives the engine a parameterless EcKeyParameters through engine.hb.
        /// </summary>
        public virtual void InitializeSecondKey()
        {
            try
            {
                engine.hb(new EcKeyParameters());
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Clones both arrays before building EcKeyParameters, keeping nulls as nulls, as
        /// InitializeFirstKey does.
        /// </summary>
        public virtual void InitializeSecondKey(byte[] primary, byte[] secondary, int curveId)
        {
            try
            {
                engine.hb(new EcKeyParameters(primary != null ? (byte[])primary.Clone() : null, secondary != null ? (byte[])secondary.Clone() : null, curveId));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Four-argument form with a third cloned array, passed to engine.hb.
        /// </summary>
        public virtual void InitializeSecondKey(byte[] primary, byte[] secondary, byte[] tertiary, int curveId)
        {
            try
            {
                engine.hb(new EcKeyParameters(
                    primary != null ? (byte[])primary.Clone() : null,
                    secondary != null ? (byte[])secondary.Clone() : null,
                    tertiary != null ? (byte[])tertiary.Clone() : null,
                    curveId));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        public virtual bool HasRemoteKey()
        {
            try
            {
                return engine.Hc() == null;
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// All remote-key members work on the object from engine.Hc(); a null result gives an
        /// unwrapped NullReferenceException in the getters, and it is not an EdiException in the
        /// setters either.
        /// </summary>
        public virtual int GetRemoteKeyCurveId()
        {
            int id = engine.Hc().K();
            return id;
        }
        /// <summary>
        /// Uses the same 25-entry table as GetLocalKeyCurveName; for example 24 returns
        /// "BRAINPOOL_P512T_1".
        /// </summary>
        public virtual string GetRemoteKeyCurveName()
        {
            int id;
            try
            {
                id = GetRemoteKeyCurveId();
                switch (id)
                {
                    case 0:
                        return "SECP_256R_1";
                    case 1:
                        return "SECP_384R_1";
                    case 2:
                        return "SECP_521R_1";
                    case 3:
                        return "ED_25519";
                    case 4:
                        return "ED_448";
                    case 5:
                        return "X25519";
                    case 6:
                        return "X448";
                    case 7:
                        return "SECP_160K_1";
                    case 8:
                        return "SECP_192K_1";
                    case 9:
                        return "SECP_224K_1";
                    case 10:
                        return "SECP_256K_1";
                    case 11:
                        return "BRAINPOOL_P160R_1";
                    case 12:
                        return "BRAINPOOL_P192R_1";
                    case 13:
                        return "BRAINPOOL_P224R_1";
                    case 14:
                        return "BRAINPOOL_P256R_1";
                    case 15:
                        return "BRAINPOOL_P320R_1";
                    case 16:
                        return "BRAINPOOL_P384R_1";
                    case 17:
                        return "BRAINPOOL_P512R_1";
                    case 18:
                        return "BRAINPOOL_P160T_1";
                    case 19:
                        return "BRAINPOOL_P192T_1";
                    case 20:
                        return "BRAINPOOL_P224T_1";
                    case 21:
                        return "BRAINPOOL_P256T_1";
                    case 22:
                        return "BRAINPOOL_P320T_1";
                    case 23:
                        return "BRAINPOOL_P384T_1";
                    case 24:
                        return "BRAINPOOL_P512T_1";
                    default:
                        throw new EdiException("The Enum value '" + id + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        public virtual void SetRemoteKeyCurve(int value)
        {
            try
            {
                engine.Hc().I(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Same name table as SetLocalKeyCurve; for example "x448" becomes 6.
        /// </summary>
        public virtual void SetRemoteKeyCurve(string value)
        {
            try
            {
                bool present = !(value == null);
                if (!present)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }
                switch (value.ToUpper())
                {
                    case "SECP_256R_1":
                        this.SetRemoteKeyCurve(0);
                        break;
                    case "SECP_384R_1":
                        this.SetRemoteKeyCurve(1);
                        break;
                    case "SECP_521R_1":
                        this.SetRemoteKeyCurve(2);
                        break;
                    case "ED_25519":
                        this.SetRemoteKeyCurve(3);
                        break;
                    case "ED_448":
                        this.SetRemoteKeyCurve(4);
                        break;
                    case "X25519":
                        this.SetRemoteKeyCurve(5);
                        break;
                    case "X448":
                        this.SetRemoteKeyCurve(6);
                        break;
                    case "SECP_160K_1":
                        this.SetRemoteKeyCurve(7);
                        break;
                    case "SECP_192K_1":
                        this.SetRemoteKeyCurve(8);
                        break;
                    case "SECP_224K_1":
                        this.SetRemoteKeyCurve(9);
                        break;
                    case "SECP_256K_1":
                        this.SetRemoteKeyCurve(10);
                        break;
                    case "BRAINPOOL_P160R_1":
                        this.SetRemoteKeyCurve(11);
                        break;
                    case "BRAINPOOL_P192R_1":
                        this.SetRemoteKeyCurve(12);
                        break;
                    case "BRAINPOOL_P224R_1":
                        this.SetRemoteKeyCurve(13);
                        break;
                    case "BRAINPOOL_P256R_1":
                        this.SetRemoteKeyCurve(14);
                        break;
                    case "BRAINPOOL_P320R_1":
                        this.SetRemoteKeyCurve(15);
                        break;
                    case "BRAINPOOL_P384R_1":
                        this.SetRemoteKeyCurve(16);
                        break;
                    case "BRAINPOOL_P512R_1":
                        this.SetRemoteKeyCurve(17);
                        break;
                    case "BRAINPOOL_P160T_1":
                        this.SetRemoteKeyCurve(18);
                        break;
                    case "BRAINPOOL_P192T_1":
                        this.SetRemoteKeyCurve(19);
                        break;
                    case "BRAINPOOL_P224T_1":
                        this.SetRemoteKeyCurve(20);
                        break;
                    case "BRAINPOOL_P256T_1":
                        this.SetRemoteKeyCurve(21);
                        break;
                    case "BRAINPOOL_P320T_1":
                        this.SetRemoteKeyCurve(22);
                        break;
                    case "BRAINPOOL_P384T_1":
                        this.SetRemoteKeyCurve(23);
                        break;
                    case "BRAINPOOL_P512T_1":
                        this.SetRemoteKeyCurve(24);
                        break;
                    default:
                        throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Returns the remote public point as given by V, without copying it.
        /// </summary>
        public virtual byte[] GetRemoteKeyPublicPoint()
        {
            byte[] data = engine.Hc().V();
            return data;
        }
        /// <summary>
        /// Clones the caller's array before passing it to c.
        /// </summary>
        public virtual void SetRemoteKeyPublicPoint(byte[] value)
        {
            try
            {
                engine.Hc().c(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Slices the input with ByteConverter.BQ for c.
        /// </summary>
        public virtual void SetRemoteKeyPublicPoint(byte[] buffer, int offset, int count)
        {
            try
            {
                engine.Hc().c(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Converts the string with ByteConverter.sQ for c.
        /// </summary>
        public virtual void SetRemoteKeyPublicPoint(string value)
        {
            try
            {
                engine.Hc().c(ByteConverter.sQ(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Reads the remote label through O.
        /// </summary>
        public virtual string GetRemoteKeyLabel()
        {
            string text = engine.Hc().O();
            return text;
        }
        /// <summary>
        /// Writes the remote label through q.
        /// </summary>
        public virtual void SetRemoteKeyLabel(string value)
        {
            try
            {
                engine.Hc().q(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Reads the remote context through t.
        /// </summary>
        public virtual string GetRemoteKeyContext()
        {
            string text = engine.Hc().t();
            return text;
        }
        /// <summary>
        /// Writes the remote context through H(string).
        /// </summary>
        public virtual void SetRemoteKeyContext(string value)
        {
            try
            {
                engine.Hc().H(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Reads the remote private value through n().
        /// </summary>
        public virtual byte[] GetRemoteKeyPrivateValue()
        {
            byte[] data = engine.Hc().n();
            return data;
        }
        /// <summary>
        /// Writes the remote private value through M, with the array cloned first.
        /// </summary>
        public virtual void SetRemoteKeyPrivateValue(byte[] value)
        {
            try
            {
                engine.Hc().M(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Slices the input with ByteConverter.BQ for M.
        /// </summary>
        public virtual void SetRemoteKeyPrivateValue(byte[] buffer, int offset, int count)
        {
            try
            {
                engine.Hc().M(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Converts the string with ByteConverter.sQ for M.
        /// </summary>
        public virtual void SetRemoteKeyPrivateValue(string value)
        {
            try
            {
                engine.Hc().M(ByteConverter.sQ(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Reads the remote shared secret through H().
        /// </summary>
        public virtual byte[] GetRemoteKeySharedSecret()
        {
            byte[] data = engine.Hc().H();
            return data;
        }
        /// <summary>
        /// Writes the remote shared secret through n(byte[]), with the array cloned first.
        /// </summary>
        public virtual void SetRemoteKeySharedSecret(byte[] value)
        {
            try
            {
                engine.Hc().n(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Slices the input with ByteConverter.BQ for n.
        /// </summary>
        public virtual void SetRemoteKeySharedSecret(byte[] buffer, int offset, int count)
        {
            try
            {
                engine.Hc().n(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Converts the string with ByteConverter.sQ for n.
        /// </summary>
        public virtual void SetRemoteKeySharedSecret(string value)
        {
            try
            {
                engine.Hc().n(ByteConverter.sQ(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Reads the remote signature through U.
        /// </summary>
        public virtual byte[] GetRemoteKeySignature()
        {
            byte[] data = engine.Hc().U();
            return data;
        }
        /// <summary>
        /// Writes the remote signature through f, with the array cloned first.
        /// </summary>
        public virtual void SetRemoteKeySignature(byte[] value)
        {
            try
            {
                engine.Hc().f(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Slices the input with ByteConverter.BQ for f.
        /// </summary>
        public virtual void SetRemoteKeySignature(byte[] buffer, int offset, int count)
        {
            try
            {
                engine.Hc().f(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Converts the string with ByteConverter.sQ for f.
        /// </summary>
        public virtual void SetRemoteKeySignature(string value)
        {
            try
            {
                engine.Hc().f(ByteConverter.sQ(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Reads the remote nonce through X().
        /// </summary>
        public virtual byte[] GetRemoteKeyNonce()
        {
            byte[] data = engine.Hc().X();
            return data;
        }
        /// <summary>
        /// Writes the remote nonce through V(byte[]), with the array cloned first.
        /// </summary>
        public virtual void SetRemoteKeyNonce(byte[] value)
        {
            try
            {
                engine.Hc().V(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Slices the input with ByteConverter.BQ for V.
        /// </summary>
        public virtual void SetRemoteKeyNonce(byte[] buffer, int offset, int count)
        {
            try
            {
                engine.Hc().V(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Converts the string with ByteConverter.sQ for V.
        /// </summary>
        public virtual void SetRemoteKeyNonce(string value)
        {
            try
            {
                engine.Hc().V(ByteConverter.sQ(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Read-only like GetOutput: returns the array from engine.e with no setter in this class.
        /// </summary>
        public virtual byte[] GetBuffer()
        {
            byte[] data = engine.e();
            return data;
        }
        /// <summary>
        /// Gives the engine a parameterless EcKeyParameters through engine.hA.
        /// </summary>
        public virtual void InitializeThirdKey()
        {
            try
            {
                engine.hA(new EcKeyParameters());
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Clones both arrays, keeping nulls, before passing the new parameters to engine.hA.
        /// </summary>
        public virtual void InitializeThirdKey(byte[] primary, byte[] secondary, int curveId)
        {
            try
            {
                engine.hA(new EcKeyParameters(primary != null ? (byte[])primary.Clone() : null, secondary != null ? (byte[])secondary.Clone() : null, curveId));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Four-argument form with a third cloned array, passed to engine.hA.
        /// </summary>
        public virtual void InitializeThirdKey(byte[] primary, byte[] secondary, byte[] tertiary, int curveId)
        {
            try
            {
                engine.hA(new EcKeyParameters(
                    primary != null ? (byte[])primary.Clone() : null,
                    secondary != null ? (byte[])secondary.Clone() : null,
                    tertiary != null ? (byte[])tertiary.Clone() : null,
                    curveId));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        public virtual bool HasEphemeralKey()
        {
            try
            {
                return engine.HD() == null;
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Ephemeral-key members all go through engine.HD(); as with the other slots, a null key
        /// object gives an unwrapped NullReferenceException.
        /// </summary>
        public virtual int GetEphemeralKeyCurveId()
        {
            int id = engine.HD().K();
            return id;
        }
        /// <summary>
        /// Same 25-entry curve table as the local and remote slots; for example 3 returns
        /// "ED_25519".
        /// </summary>
        public virtual string GetEphemeralKeyCurveName()
        {
            int id;
            try
            {
                id = GetEphemeralKeyCurveId();
                switch (id)
                {
                    case 0:
                        return "SECP_256R_1";
                    case 1:
                        return "SECP_384R_1";
                    case 2:
                        return "SECP_521R_1";
                    case 3:
                        return "ED_25519";
                    case 4:
                        return "ED_448";
                    case 5:
                        return "X25519";
                    case 6:
                        return "X448";
                    case 7:
                        return "SECP_160K_1";
                    case 8:
                        return "SECP_192K_1";
                    case 9:
                        return "SECP_224K_1";
                    case 10:
                        return "SECP_256K_1";
                    case 11:
                        return "BRAINPOOL_P160R_1";
                    case 12:
                        return "BRAINPOOL_P192R_1";
                    case 13:
                        return "BRAINPOOL_P224R_1";
                    case 14:
                        return "BRAINPOOL_P256R_1";
                    case 15:
                        return "BRAINPOOL_P320R_1";
                    case 16:
                        return "BRAINPOOL_P384R_1";
                    case 17:
                        return "BRAINPOOL_P512R_1";
                    case 18:
                        return "BRAINPOOL_P160T_1";
                    case 19:
                        return "BRAINPOOL_P192T_1";
                    case 20:
                        return "BRAINPOOL_P224T_1";
                    case 21:
                        return "BRAINPOOL_P256T_1";
                    case 22:
                        return "BRAINPOOL_P320T_1";
                    case 23:
                        return "BRAINPOOL_P384T_1";
                    case 24:
                        return "BRAINPOOL_P512T_1";
                    default:
                        throw new EdiException("The Enum value '" + id + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        public virtual void SetEphemeralKeyCurve(int value)
        {
            try
            {
                engine.HD().I(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Same accepted names as the other curve setters; for example "brainpool_p384t_1" becomes
        /// 23.
        /// </summary>
        public virtual void SetEphemeralKeyCurve(string value)
        {
            try
            {
                bool present = !(value == null);
                if (!present)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }
                switch (value.ToUpper())
                {
                    case "SECP_256R_1":
                        SetEphemeralKeyCurve(0);
                        break;
                    case "SECP_384R_1":
                        SetEphemeralKeyCurve(1);
                        break;
                    case "SECP_521R_1":
                        SetEphemeralKeyCurve(2);
                        break;
                    case "ED_25519":
                        SetEphemeralKeyCurve(3);
                        break;
                    case "ED_448":
                        SetEphemeralKeyCurve(4);
                        break;
                    case "X25519":
                        SetEphemeralKeyCurve(5);
                        break;
                    case "X448":
                        SetEphemeralKeyCurve(6);
                        break;
                    case "SECP_160K_1":
                        SetEphemeralKeyCurve(7);
                        break;
                    case "SECP_192K_1":
                        SetEphemeralKeyCurve(8);
                        break;
                    case "SECP_224K_1":
                        SetEphemeralKeyCurve(9);
                        break;
                    case "SECP_256K_1":
                        SetEphemeralKeyCurve(10);
                        break;
                    case "BRAINPOOL_P160R_1":
                        SetEphemeralKeyCurve(11);
                        break;
                    case "BRAINPOOL_P192R_1":
                        SetEphemeralKeyCurve(12);
                        break;
                    case "BRAINPOOL_P224R_1":
                        SetEphemeralKeyCurve(13);
                        break;
                    case "BRAINPOOL_P256R_1":
                        SetEphemeralKeyCurve(14);
                        break;
                    case "BRAINPOOL_P320R_1":
                        SetEphemeralKeyCurve(15);
                        break;
                    case "BRAINPOOL_P384R_1":
                        SetEphemeralKeyCurve(16);
                        break;
                    case "BRAINPOOL_P512R_1":
                        SetEphemeralKeyCurve(17);
                        break;
                    case "BRAINPOOL_P160T_1":
                        SetEphemeralKeyCurve(18);
                        break;
                    case "BRAINPOOL_P192T_1":
                        SetEphemeralKeyCurve(19);
                        break;
                    case "BRAINPOOL_P224T_1":
                        SetEphemeralKeyCurve(20);
                        break;
                    case "BRAINPOOL_P256T_1":
                        SetEphemeralKeyCurve(21);
                        break;
                    case "BRAINPOOL_P320T_1":
                        SetEphemeralKeyCurve(22);
                        break;
                    case "BRAINPOOL_P384T_1":
                        SetEphemeralKeyCurve(23);
                        break;
                    case "BRAINPOOL_P512T_1":
                        SetEphemeralKeyCurve(24);
                        break;
                    default:
                        throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Returns the ephemeral public point as given by V, without copying it.
        /// </summary>
        public virtual byte[] GetEphemeralKeyPublicPoint()
        {
            byte[] data = engine.HD().V();
            return data;
        }
        /// <summary>
        /// Clones the caller's array before passing it to c.
        /// </summary>
        public virtual void SetEphemeralKeyPublicPoint(byte[] value)
        {
            try
            {
                engine.HD().c(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Slices the input with ByteConverter.BQ for c.
        /// </summary>
        public virtual void SetEphemeralKeyPublicPoint(byte[] buffer, int offset, int count)
        {
            try
            {
                engine.HD().c(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Converts the string with ByteConverter.sQ for c.
        /// </summary>
        public virtual void SetEphemeralKeyPublicPoint(string value)
        {
            try
            {
                engine.HD().c(ByteConverter.sQ(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Reads the ephemeral label through O.
        /// </summary>
        public virtual string GetEphemeralKeyLabel()
        {
            string text = engine.HD().O();
            return text;
        }
        /// <summary>
        /// Writes the ephemeral label through q.
        /// </summary>
        public virtual void SetEphemeralKeyLabel(string value)
        {
            try
            {
                engine.HD().q(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Reads the ephemeral context through t.
        /// </summary>
        public virtual string GetEphemeralKeyContext()
        {
            string text = engine.HD().t();
            return text;
        }
        /// <summary>
        /// Writes the ephemeral context through H(string).
        /// </summary>
        public virtual void SetEphemeralKeyContext(string value)
        {
            try
            {
                engine.HD().H(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Reads the ephemeral private value through n().
        /// </summary>
        public virtual byte[] GetEphemeralKeyPrivateValue()
        {
            byte[] data = engine.HD().n();
            return data;
        }
        /// <summary>
        /// Writes the ephemeral private value through M, with the array cloned first.
        /// </summary>
        public virtual void SetEphemeralKeyPrivateValue(byte[] value)
        {
            try
            {
                engine.HD().M(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Slices the input with ByteConverter.BQ for M.
        /// </summary>
        public virtual void SetEphemeralKeyPrivateValue(byte[] buffer, int offset, int count)
        {
            try
            {
                engine.HD().M(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Converts the string with ByteConverter.sQ for M.
        /// </summary>
        public virtual void SetEphemeralKeyPrivateValue(string value)
        {
            try
            {
                engine.HD().M(ByteConverter.sQ(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Reads the ephemeral shared secret through H().
        /// </summary>
        public virtual byte[] GetEphemeralKeySharedSecret()
        {
            byte[] data = engine.HD().H();
            return data;
        }
        /// <summary>
        /// Writes the ephemeral shared secret through n(byte[]), with the array cloned first.
        /// </summary>
        public virtual void SetEphemeralKeySharedSecret(byte[] value)
        {
            try
            {
                engine.HD().n(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Slices the input with ByteConverter.BQ for n.
        /// </summary>
        public virtual void SetEphemeralKeySharedSecret(byte[] buffer, int offset, int count)
        {
            try
            {
                engine.HD().n(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Converts the string with ByteConverter.sQ for n.
        /// </summary>
        public virtual void SetEphemeralKeySharedSecret(string value)
        {
            try
            {
                engine.HD().n(ByteConverter.sQ(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Reads the ephemeral signature through U.
        /// </summary>
        public virtual byte[] GetEphemeralKeySignature()
        {
            byte[] data = engine.HD().U();
            return data;
        }
        /// <summary>
        /// Writes the ephemeral signature through f, with the array cloned first.
        /// </summary>
        public virtual void SetEphemeralKeySignature(byte[] value)
        {
            try
            {
                engine.HD().f(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Slices the input with ByteConverter.BQ for f.
        /// </summary>
        public virtual void SetEphemeralKeySignature(byte[] buffer, int offset, int count)
        {
            try
            {
                engine.HD().f(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Converts the string with ByteConverter.sQ for f.
        /// </summary>
        public virtual void SetEphemeralKeySignature(string value)
        {
            try
            {
                engine.HD().f(ByteConverter.sQ(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Reads the ephemeral nonce through X().
        /// </summary>
        public virtual byte[] GetEphemeralKeyNonce()
        {
            byte[] data = engine.HD().X();
            return data;
        }
        /// <summary>
        /// Writes the ephemeral nonce through V(byte[]), with the array cloned first.
        /// </summary>
        public virtual void SetEphemeralKeyNonce(byte[] value)
        {
            try
            {
                engine.HD().V(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Slices the input with ByteConverter.BQ for V.
        /// </summary>
        public virtual void SetEphemeralKeyNonce(byte[] buffer, int offset, int count)
        {
            try
            {
                engine.HD().V(ByteConverter.BQ(buffer, offset, count));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Converts the string with ByteConverter.sQ for V.
        /// </summary>
        public virtual void SetEphemeralKeyNonce(string value)
        {
            try
            {
                engine.HD().V(ByteConverter.sQ(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Reads the flag the constructor starts as false via engine.lX.
        /// </summary>
        public virtual bool GetSecondaryFlag()
        {
            bool flag = engine.HF();
            return flag;
        }
        /// <summary>
        /// Writes the flag through engine.lX.
        /// </summary>
        public virtual void SetSecondaryFlag(bool value)
        {
            try
            {
                engine.lX(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// A parameterless action on the engine through engine.HB; the class keeps no state of its
        /// own, so any effect is stored in the engine.
        /// </summary>
        public virtual void Complete()
        {
            try
            {
                engine.HB();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Passes the string to engine.ddB and returns that result directly; only EdiException is
        /// converted.
        /// </summary>
        public virtual string TransformText(string value)
        {
            try
            {
                return engine.ddB(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Hands the string to engine.ss and returns nothing.
        /// </summary>
        public virtual void ApplyText(string value)
        {
            try
            {
                engine.ss(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Calls engine.Hu; the engine field stays in place, so later calls still work.
        /// </summary>
        public virtual void Restart()
        {
            try
            {
                engine.Hu();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Calls engine.HX, leaving the engine field and the log sink as they were.
        /// </summary>
        public virtual void Clear()
        {
            try
            {
                engine.HX();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Unlike Dispose, this leaves the engine field set, so the object can still be used after
        /// engine.Hq returns.
        /// </summary>
        public virtual void Release()
        {
            try
            {
                engine.Hq();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// The Stream argument is cast to NativeStream before the engine reads it; a failed cast is
        /// not an EdiException, so it reaches the caller without being wrapped.
        /// </summary>
        public virtual void LoadFromStream(System.IO.Stream stream)
        {
            try
            {
                engine.sC((NativeStream)stream);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Uses the same NativeStream cast as LoadFromStream and writes through engine.sm.
        /// </summary>
        public virtual void SaveToStream(System.IO.Stream stream)
        {
            try
            {
                engine.sm((NativeStream)stream);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Calls engine.HY, converting an EdiException into ClientException.
        /// </summary>
        public virtual void Commit()
        {
            try
            {
                engine.HY();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Returns the engine's bool from engine.HO; an engine failure shows up as a
        /// ClientException instead of a false result.
        /// </summary>
        public virtual bool Validate()
        {
            try
            {
                return engine.HO();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
        /// <summary>
        /// Forwards level and message unchanged to the sink's k method; with no sink the call is
        /// silently dropped.
        /// </summary>
        public virtual void ReportMessage(int level, string message)
        {
            bool noSink = logSink == null;
            if (!noSink)
            {
                logSink.k(level, message);
            }
        }
        /// <summary>
        /// Forwards value and kind unchanged to the sink's i method; with no sink nothing happens.
        /// </summary>
        public virtual void ReportEvent(long value, int kind)
        {
            bool noSink = logSink == null;
            if (!noSink)
            {
                logSink.i(value, kind);
            }
        }
    }
}
