/*
 * Wraps one WsseSoapMessage behind a flat API in which each member forwards to one call on that
 * message, on one of its MIME parts, or on one of its KeyMaterial objects: the encryption, signer
 * and recipient certificates and the indexed list from GetEncryptionCerts. Setters and multi-step
 * calls catch EdiException and rethrow it wrapped in ClientException, while plain getters let
 * exceptions from the message pass through untouched. Integer settings such as canonicalization,
 * key mode and password type also have string forms that map names to numbers through fixed switch
 * tables, and each string form calls its int form, so both forms read and write the same stored
 * value. The constructor creates the message and gives it defaults. Encode and decode calls then
 * act on whatever the earlier setters stored on it, and Dispose releases it. Event callbacks go to
 * an optional EventSink4 and are dropped without error when none was given.
 */
using System;

namespace Archiving
{
    /// <summary>
    /// Implements IEbmsSettings and IDisposable. One instance owns one message object for its whole
    /// life, and every public member is virtual, so a subclass can intercept any single forward
    /// without touching the others.
    /// </summary>
    internal class CryptoSessionWrapper :  IEbmsSettings, IDisposable
    { 
        /// <summary>
        /// Creates a wrapper with no event sink and no owner. Both defaults pass down the
        /// constructor chain to the three-argument constructor, where the null owner becomes this
        /// wrapper.
        /// </summary>
        public CryptoSessionWrapper()
            : this((EventSink4)null)
        {
        }

        /// <summary>
        /// Keeps the given sink and leaves the owner null, which the main constructor replaces with
        /// this wrapper itself.
        /// </summary>
        public CryptoSessionWrapper(EventSink4 eventSink)
            : this(
            eventSink, (object)null)
        {
        }

        /// <summary>
        /// The wrapped message. It is set once in the constructor and cleared by Dispose. Every
        /// other member dereferences it without a null check, so it must be live whenever they run.
        /// </summary>
        private WsseSoapMessage message = null;
        /// <summary>
        /// Receiver for the Forward* callbacks. Null means those callbacks are ignored. It is
        /// private and assigned only in the constructor, so it never changes for a given instance.
        /// </summary>
        private EventSink4 eventSink = null;

        /// <summary>
        /// Main constructor. It stores the sink, builds the message with this wrapper as the first
        /// argument and an owner that falls back to this wrapper, and then applies fixed defaults
        /// that the getters report until a setter changes them.
        /// </summary>
        public CryptoSessionWrapper(EventSink4 eventSink, object owner)
        {
            // Assigned before this wrapper is handed to the WsseSoapMessage constructor, so the
            // sink field is already in place by the time the message holds a reference to the
            // wrapper.
            this.eventSink = eventSink;
            // An EdiException raised while building or configuring the message is caught and
            // discarded, and construction still completes. A failure part way through leaves the
            // remaining defaults unapplied, and a failure in the WsseSoapMessage constructor
            // itself leaves the message field null.
            try
            {
                // Passing this gives the message a reference to the wrapper, which implements
                // IEbmsSettings. When owner is null the wrapper is also used as the owner, so the
                // second argument is never null.
                this.message = new WsseSoapMessage(this, owner == null ? this : owner);
                // Until CipherAlgorithm(string) replaces it, CipherAlgorithm returns 3DES on every
                // new instance where this call succeeded.
                this.message.SetSymmetricAlgorithm("3DES");
                // HashAlgorithm reads this digest value back. It is spelled without a hyphen,
                // unlike the signature default on the next line.
                this.message.SetDigestUri("sha256");
                // MacAlgorithm reads this signature value back. The spelling differs from the
                // digest default, and each value is passed on unchanged.
                this.message.SetSignatureUri("sha-256");
                // SessionPadding and SessionPadding(string) read and write this same password
                // field.
                this.message.SetPassword("");
                // Password type 0 is the number OutputModeName reports as DIGEST, so a newly built
                // wrapper starts in that mode.
                this.message.SetPasswordType(0);
                // SessionNonce and SessionNonce(string) read and write this username field.
                this.message.SetUsername("");
            }
            catch (EdiException)
            {
            }

        }

        /// <summary>
        /// Disposes the message and clears the field. A second call finds null and returns without
        /// doing anything, so Dispose may be called more than once.
        /// </summary>
        public void Dispose()
        {
            // This guard also returns quietly when the constructor left the field null because
            // WsseSoapMessage itself failed.
            bool flag = this.message == null;
            if (!flag)
            {
                this.message.Dispose();
                // Clearing the reference keeps a repeated Dispose from reaching the message again.
                // Any later forwarding call then dereferences null and throws
                // NullReferenceException.
                this.message = null;
            }
        }

        /// <summary>
        /// Reads the disposition of the MIME part at index. The element from GetMimeParts is cast
        /// to MimeAttachment, so a non-null element of another type throws InvalidCastException.
        /// Getters like this one have no try block, so an EdiException from the part reaches the
        /// caller unwrapped.
        /// </summary>
        public virtual string Name(int index)
        {
            // index goes straight to the part collection with no range check here, so an
            // out-of-range index fails inside that collection.
            string result = ((MimeAttachment)this.message.GetMimeParts()[index]).GetDisposition();
            return result;
        }

        /// <summary>
        /// Writes the disposition of the part at index. Name(int) reads it back.
        /// </summary>
        public virtual void Name(int index, string value)
        {
            try
            {
                ((MimeAttachment)this.message.GetMimeParts()[index]).SetDisposition(value);
            }
            catch (EdiException ex)
            {
                // A setter failure surfaces as ClientException with the original EdiException
                // inside. Every setter in this class follows this pattern, so callers catch one
                // type for setter errors.
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the content id of the part at index. Comment(int, string) writes it.
        /// </summary>
        public virtual string Comment(int index)
        {
            string result = ((MimeAttachment)this.message.GetMimeParts()[index]).GetContentId();
            return result;
        }

        /// <summary>
        /// Sets the content id of the part at index through SetContentId.
        /// </summary>
        public virtual void Comment(int index, string value)
        {
            try
            {
                ((MimeAttachment)this.message.GetMimeParts()[index]).SetContentId(value);
            }
            catch (EdiException ex)
            {
                // Only EdiException is converted. Other exceptions, such as a failed cast, pass
                // through as they are.
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the location value of the part at index, as read by GetLocation.
        /// </summary>
        public virtual string Description(int index)
        {
            string result = ((MimeAttachment)this.message.GetMimeParts()[index]).GetLocation();
            return result;
        }

        /// <summary>
        /// Stores a new location on the part at index through SetLocation.
        /// </summary>
        public virtual void Description(int index, string value)
        {
            try
            {
                ((MimeAttachment)this.message.GetMimeParts()[index]).SetLocation(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the content type of the part at index. Tag(int, string) writes it.
        /// </summary>
        public virtual string Tag(int index)
        {
            string result = ((MimeAttachment)this.message.GetMimeParts()[index]).GetContentType();
            return result;
        }

        /// <summary>
        /// Replaces the content type on the part at index through SetContentType.
        /// </summary>
        public virtual void Tag(int index, string value)
        {
            try
            {
                ((MimeAttachment)this.message.GetMimeParts()[index]).SetContentType(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads the part id through GetPartId. The setter with the same name, Title(int, string),
        /// does not write this value; it calls AppendHeader instead.
        /// </summary>
        public virtual string Title(int index)
        {
            string result = ((MimeAttachment)this.message.GetMimeParts()[index]).GetPartId();
            return result;
        }

        /// <summary>
        /// Returns the raw header text of the part at index. No setter shares this name, and
        /// Title(int, string) is the member that passes header text to the part.
        /// </summary>
        public virtual string Subject(int index)
        {
            string result = ((MimeAttachment)this.message.GetMimeParts()[index]).GetRawHeader();
            return result;
        }

        /// <summary>
        /// Hands value to AppendHeader on the part, not to a part-id setter, so a later Title(int)
        /// call does not necessarily return what was passed here.
        /// </summary>
        public virtual void Title(int index, string value)
        {
            try
            {
                ((MimeAttachment)this.message.GetMimeParts()[index]).AppendHeader(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the part content from ToBytes, without the Clone that Payload(int, byte[])
        /// applies on the way in.
        /// </summary>
        public virtual byte[] Payload(int index)
        {
            byte[] result = ((MimeAttachment)this.message.GetMimeParts()[index]).ToBytes();
            return result;
        }

        /// <summary>
        /// Returns the part content as text. The bytes from ToBytes go to TextCodec2.n along with
        /// message.ov(), and an EdiException from any of these calls is wrapped, unlike the byte
        /// getter above.
        /// </summary>
        public virtual string PayloadText(int index)
        {
            try
            {
                // ToBytes is called again here rather than through Payload(int), so a subclass
                // override of Payload(int) does not change what this method decodes.
                return TextCodec2.n(((MimeAttachment)this.message.GetMimeParts()[index]).ToBytes(), this.message.ov());
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Writes a clone of value, so later changes the caller makes to its own array do not reach
        /// the part. A null value is passed on as null rather than cloned.
        /// </summary>
        public virtual void Payload(int index, byte[] value)
        {
            try
            {
                ((MimeAttachment)this.message.GetMimeParts()[index]).Write(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Writes the result of ByteConverter.BQ(data, offset, length). None of the three arguments
        /// is checked here, so their validation is left to BQ.
        /// </summary>
        public virtual void PayloadSegment(int index, byte[] data, int offset, int length)
        {
            try
            {
                ((MimeAttachment)this.message.GetMimeParts()[index]).Write(ByteConverter.BQ(data, offset, length));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Writes the result of ByteConverter.sQ(value). This is the string form of Payload(int,
        /// byte[]), and value is passed on without a null check.
        /// </summary>
        public virtual void PayloadText(int index, string value)
        {
            try
            {
                ((MimeAttachment)this.message.GetMimeParts()[index]).Write(ByteConverter.sQ(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the encoding mode of the part as a raw int. Unlike the key modes, this value has
        /// no name mapping.
        /// </summary>
        public virtual int Revision(int index)
        {
            int result = ((MimeAttachment)this.message.GetMimeParts()[index]).GetEncodingMode();
            return result;
        }

        /// <summary>
        /// Sets the encoding mode. This method does not range-check the number.
        /// </summary>
        public virtual void Revision(int index, int value)
        {
            try
            {
                ((MimeAttachment)this.message.GetMimeParts()[index]).SetEncodingMode(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the file name recorded on the part at index.
        /// </summary>
        public virtual string Reference(int index)
        {
            string result = ((MimeAttachment)this.message.GetMimeParts()[index]).GetFileName();
            return result;
        }

        /// <summary>
        /// Sets the file name of the part at index through SetFileName.
        /// </summary>
        public virtual void Reference(int index, string value)
        {
            try
            {
                ((MimeAttachment)this.message.GetMimeParts()[index]).SetFileName(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the part tag from GetTag. This is distinct from the certificate Tag members
        /// further down.
        /// </summary>
        public virtual string Locator(int index)
        {
            string result = ((MimeAttachment)this.message.GetMimeParts()[index]).GetTag();
            return result;
        }

        /// <summary>
        /// Sets the part tag through SetTag.
        /// </summary>
        public virtual void Locator(int index, string value)
        {
            try
            {
                ((MimeAttachment)this.message.GetMimeParts()[index]).SetTag(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the outer stream of the part, cast to System.IO.Stream. A null result stays null
        /// through the cast.
        /// </summary>
        public virtual System.IO.Stream Content(int index)
        {
            System.IO.Stream result = (System.IO.Stream)((MimeAttachment)this.message.GetMimeParts()[index]).GetOuterStream();
            return result;
        }

        /// <summary>
        /// Stores value as the outer stream of the part. The explicit cast to NativeStream throws
        /// InvalidCastException for any other stream type, and because that is not an EdiException
        /// it escapes unwrapped. A null stream passes the cast as null.
        /// </summary>
        public virtual void Content(int index, System.IO.Stream value)
        {
            try
            {
                ((MimeAttachment)this.message.GetMimeParts()[index]).SetOuterStream((NativeStream)value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the part name from GetName.
        /// </summary>
        public virtual string Summary(int index)
        {
            string result = ((MimeAttachment)this.message.GetMimeParts()[index]).GetName();
            return result;
        }

        /// <summary>
        /// Sets the part name through SetName.
        /// </summary>
        public virtual void Summary(int index, string value)
        {
            try
            {
                ((MimeAttachment)this.message.GetMimeParts()[index]).SetName(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the base stream of the part. Content(int) is the outer-stream counterpart.
        /// </summary>
        public virtual System.IO.Stream Snapshot(int index)
        {
            System.IO.Stream result = (System.IO.Stream)((MimeAttachment)this.message.GetMimeParts()[index]).GetBaseStream();
            return result;
        }

        /// <summary>
        /// Sets the base stream under the same NativeStream cast rule as Content(int, Stream).
        /// </summary>
        public virtual void Snapshot(int index, System.IO.Stream value)
        {
            try
            {
                ((MimeAttachment)this.message.GetMimeParts()[index]).SetBaseStream((NativeStream)value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the transform kind of the part as a raw int.
        /// </summary>
        public virtual int Ordinal(int index)
        {
            int result = ((MimeAttachment)this.message.GetMimeParts()[index]).GetTransformKind();
            return result;
        }

        /// <summary>
        /// Sets the transform kind. This method does not range-check the number.
        /// </summary>
        public virtual void Ordinal(int index, int value)
        {
            try
            {
                ((MimeAttachment)this.message.GetMimeParts()[index]).SetTransformKind(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the number held through GetUnsupportedValue. It is the same value that
        /// CanonicalizationMethod(int) writes and CanonicalizationName decodes, so despite the
        /// method's name it is not a count of parts.
        /// </summary>
        public virtual int ItemCount()
        {
            int result = this.message.GetUnsupportedValue();
            return result;
        }

        /// <summary>
        /// Maps the number from ItemCount to a canonicalization name. Each of the values 0 to 5 has
        /// one name. Any other value, for example 6, raises EdiException with the text The Enum
        /// value '6' is invalid., and the catch below turns it into ClientException.
        /// </summary>
        public virtual string CanonicalizationName()
        {
            int num;
            string result;
            try
            {
                // ItemCount has no try block of its own, so an EdiException it raises is also
                // caught and wrapped here.
                num = this.ItemCount();
                int num2 = num;
                switch (num2)
                {
                    // The numbers in this table match those written by
                    // CanonicalizationMethod(string), so a name stored there reads back here in
                    // upper case.
                    case 0:
                        result = "C14N";
                        break;
                    case 1:
                        result = "C14NCOMMENTS";
                        break;
                    case 2:
                        result = "C14N11";
                        break;
                    case 3:
                        result = "C14N11COMMENTS";
                        break;
                    case 4:
                        result = "EXC_C14N";
                        break;
                    case 5:
                        result = "EXC_C14NCOMMENTS";
                        break;
                    // Reached for negative numbers and anything above 5.
                    default:
                        throw new EdiException("The Enum value '" + num + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                // This wraps both the invalid-number exception above and any failure from
                // ItemCount.
                throw new ClientException(ex);
            }
            return result;
        }

        /// <summary>
        /// Stores the canonicalization number directly. This method does no range check of its own,
        /// and CanonicalizationName rejects values outside 0 to 5 when it reads them back.
        /// </summary>
        public virtual void CanonicalizationMethod(int value)
        {
            try
            {
                this.message.SetUnsupportedValue(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Accepts a canonicalization name in any letter case and stores its number. Example:
        /// exc_c14n becomes EXC_C14N, matches the case for 4 and calls CanonicalizationMethod(4),
        /// after which CanonicalizationName returns EXC_C14N.
        /// </summary>
        public virtual void CanonicalizationMethod(string value)
        {
            try
            {
                // Null is rejected before ToUpper is called, because calling ToUpper on null would
                // throw NullReferenceException. The EdiException raised here is wrapped like any
                // other failure.
                bool flag = value == null;
                if (flag)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }

                // ToUpper applies the current culture's casing rules, and the result is compared
                // exactly afterward, so surrounding whitespace is not trimmed and makes the name
                // invalid.
                switch (value.ToUpper())
                {
                    case "C14N":
                        // The int overload already converts its own EdiException into
                        // ClientException. This method's catch handles only EdiException, so that
                        // ClientException passes through without being wrapped twice.
                        this.CanonicalizationMethod(0);
                        break;
                    case "C14NCOMMENTS":
                        this.CanonicalizationMethod(1);
                        break;
                    case "C14N11":
                        this.CanonicalizationMethod(2);
                        break;
                    case "C14N11COMMENTS":
                        this.CanonicalizationMethod(3);
                        break;
                    case "EXC_C14N":
                        this.CanonicalizationMethod(4);
                        break;
                    case "EXC_C14NCOMMENTS":
                        this.CanonicalizationMethod(5);
                        break;
                    default:
                        // The message quotes the caller's original spelling, not the upper-cased
                        // form that was compared.
                        throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                // Wraps the null and unknown-name failures raised above.
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Builds a KeyMaterial with its parameterless constructor and passes it to
        /// SetEncryptionCert. After that, PrimaryIsEmpty returns false as long as the message keeps
        /// the object.
        /// </summary>
        public virtual void AddPrimaryKey()
        {
            try
            {
                // An exception thrown by the KeyMaterial constructor is wrapped as well, because
                // construction happens inside the try.
                this.message.SetEncryptionCert(new KeyMaterial());
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Builds a KeyMaterial from the encoded string and hands it to SetEncryptionCert.
        /// </summary>
        public virtual void AddPrimaryKey(string encoded)
        {
            try
            {
                this.message.SetEncryptionCert(new KeyMaterial(encoded));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Clones the encoded bytes before they reach KeyMaterial, so the caller's array stays
        /// independent of the stored key. Null stays null.
        /// </summary>
        public virtual void AddPrimaryKey(byte[] encoded)
        {
            try
            {
                this.message.SetEncryptionCert(new KeyMaterial(encoded != null ? (byte[])encoded.Clone() : null));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Builds a KeyMaterial from a store type, a store string, a password and a subject, and
        /// sets it as the encryption certificate. The strings are passed on unchanged.
        /// </summary>
        public virtual void AddPrimaryKey(int storeType, string store, string password, string subject)
        {
            try
            {
                this.message.SetEncryptionCert(new KeyMaterial(storeType, store, password, subject));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Same as the four-argument string-store overload, plus an options string passed through
        /// to KeyMaterial.
        /// </summary>
        public virtual void AddPrimaryKey(int storeType, string store, string password, string subject, string options)
        {
            try
            {
                this.message.SetEncryptionCert(new KeyMaterial(storeType, store, password, subject, options));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Takes the store as a string and the certificate as encoded bytes. Only the byte array is
        /// cloned.
        /// </summary>
        public virtual void AddPrimaryKey(int storeType, string store, string password, byte[] encoded)
        {
            try
            {
                this.message.SetEncryptionCert(new KeyMaterial(storeType, store, password, encoded != null ? (byte[])encoded.Clone() : null));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Takes the store as bytes and clones them before use. The password and subject strings
        /// are passed unchanged.
        /// </summary>
        public virtual void AddPrimaryKey(int storeType, byte[] store, string password, string subject)
        {
            try
            {
                this.message.SetEncryptionCert(new KeyMaterial(storeType, (store != null ? (byte[])store.Clone() : null), password, subject));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Byte store with options. The store array is cloned, and the three strings are not.
        /// </summary>
        public virtual void AddPrimaryKey(int storeType, byte[] store, string password, string subject, string options)
        {
            try
            {
                this.message.SetEncryptionCert(new KeyMaterial(storeType, (store != null ? (byte[])store.Clone() : null), password, subject, options));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Both store and encoded are byte arrays, and each is null-checked and cloned separately,
        /// so either one may be null without affecting the other.
        /// </summary>
        public virtual void AddPrimaryKey(int storeType, byte[] store, string password, byte[] encoded)
        {
            try
            {
                this.message.SetEncryptionCert(new KeyMaterial(storeType, (store != null ? (byte[])store.Clone() : null), password, (encoded != null ? (byte[])encoded.Clone() : null)));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns true when GetEncryptionCert yields null. The other Primary members call methods
        /// on that result without checking it, so they need this to return false first.
        /// </summary>
        public virtual bool PrimaryIsEmpty()
        {
            try
            {
                // The comparison is wrapped in try, so an EdiException from GetEncryptionCert is
                // converted like a setter failure.
                return this.message.GetEncryptionCert() == null;
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns dWW of the encryption certificate. Like every Primary getter, it throws
        /// NullReferenceException when PrimaryIsEmpty is true, and that exception is not wrapped.
        /// </summary>
        public virtual string PrimaryTitle()
        {
            string result = this.message.GetEncryptionCert().dWW();
            return result;
        }

        /// <summary>
        /// Returns ddu of the encryption certificate. The PrimaryPayload setters write through K.
        /// </summary>
        public virtual byte[] PrimaryPayload()
        {
            byte[] result = this.message.GetEncryptionCert().ddu();
            return result;
        }

        /// <summary>
        /// Clones value and passes it to K on the encryption certificate. Null is passed as null.
        /// </summary>
        public virtual void PrimaryPayload(byte[] value)
        {
            try
            {
                this.message.GetEncryptionCert().K(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Passes ByteConverter.BQ(data, offset, length) to K. This is the segment form of
        /// PrimaryPayload(byte[]).
        /// </summary>
        public virtual void PrimaryPayloadSegment(byte[] data, int offset, int length)
        {
            try
            {
                this.message.GetEncryptionCert().K(ByteConverter.BQ(data, offset, length));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Passes ByteConverter.sQ(value) to K. This is the text form of PrimaryPayload(byte[]).
        /// </summary>
        public virtual void PrimaryPayloadText(string value)
        {
            try
            {
                this.message.GetEncryptionCert().K(ByteConverter.sQ(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns dWi of the encryption certificate. PrimaryAlias(string) writes through y.
        /// </summary>
        public virtual string PrimaryAlias()
        {
            string result = this.message.GetEncryptionCert().dWi();
            return result;
        }

        /// <summary>
        /// Returns dWm. No setter is paired with this getter.
        /// </summary>
        public virtual string PrimaryOwner()
        {
            string result = this.message.GetEncryptionCert().dWm();
            return result;
        }

        /// <summary>
        /// Passes value to y on the encryption certificate. A null certificate causes
        /// NullReferenceException, which this catch does not handle.
        /// </summary>
        public virtual void PrimaryAlias(string value)
        {
            try
            {
                this.message.GetEncryptionCert().y(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Read-only: returns dih of the encryption certificate.
        /// </summary>
        public virtual string PrimaryIssuer()
        {
            string result = this.message.GetEncryptionCert().dih();
            return result;
        }

        /// <summary>
        /// Read-only: returns dik of the encryption certificate.
        /// </summary>
        public virtual string PrimarySubject()
        {
            string result = this.message.GetEncryptionCert().dik();
            return result;
        }

        /// <summary>
        /// Read-only: returns diR of the encryption certificate.
        /// </summary>
        public virtual string PrimaryFingerprint()
        {
            string result = this.message.GetEncryptionCert().diR();
            return result;
        }

        /// <summary>
        /// Read-only: returns dWR of the encryption certificate.
        /// </summary>
        public virtual string PrimarySerial()
        {
            string result = this.message.GetEncryptionCert().dWR();
            return result;
        }

        /// <summary>
        /// Read-only: returns dWB of the encryption certificate.
        /// </summary>
        public virtual string PrimaryFormat()
        {
            string result = this.message.GetEncryptionCert().dWB();
            return result;
        }

        /// <summary>
        /// Returns the boolean dWS of the encryption certificate.
        /// </summary>
        public virtual bool PrimaryFlag()
        {
            bool result = this.message.GetEncryptionCert().dWS();
            return result;
        }

        /// <summary>
        /// Read-only: returns dWl.
        /// </summary>
        public virtual string PrimaryLabel()
        {
            string result = this.message.GetEncryptionCert().dWl();
            return result;
        }

        /// <summary>
        /// Read-only: returns dWN.
        /// </summary>
        public virtual string PrimaryNote()
        {
            string result = this.message.GetEncryptionCert().dWN();
            return result;
        }

        /// <summary>
        /// Returns dWx. PrimaryHint(string) writes through j.
        /// </summary>
        public virtual string PrimaryHint()
        {
            string result = this.message.GetEncryptionCert().dWx();
            return result;
        }

        /// <summary>
        /// Passes value to j on the encryption certificate.
        /// </summary>
        public virtual void PrimaryHint(string value)
        {
            try
            {
                this.message.GetEncryptionCert().j(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the int dWY of the encryption certificate. This class does not map it to any
        /// name.
        /// </summary>
        public virtual int PrimaryRank()
        {
            int result = this.message.GetEncryptionCert().dWY();
            return result;
        }

        /// <summary>
        /// Read-only: returns dWa.
        /// </summary>
        public virtual string PrimaryScope()
        {
            string result = this.message.GetEncryptionCert().dWa();
            return result;
        }

        /// <summary>
        /// Read-only: returns dWF.
        /// </summary>
        public virtual string PrimaryKind()
        {
            string result = this.message.GetEncryptionCert().dWF();
            return result;
        }

        /// <summary>
        /// Returns ddS of the encryption certificate. The PrimaryData setters write through H.
        /// </summary>
        public virtual byte[] PrimaryData()
        {
            byte[] result = this.message.GetEncryptionCert().ddS();
            return result;
        }

        /// <summary>
        /// Clones value before passing it to H, so the caller keeps sole ownership of its array.
        /// </summary>
        public virtual void PrimaryData(byte[] value)
        {
            try
            {
                this.message.GetEncryptionCert().H(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Passes ByteConverter.BQ(data, offset, length) to H, the segment form of
        /// PrimaryData(byte[]).
        /// </summary>
        public virtual void PrimaryDataSegment(byte[] data, int offset, int length)
        {
            try
            {
                this.message.GetEncryptionCert().H(ByteConverter.BQ(data, offset, length));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Passes ByteConverter.sQ(value) to H, the text form of PrimaryData(byte[]).
        /// </summary>
        public virtual void PrimaryDataText(string value)
        {
            try
            {
                this.message.GetEncryptionCert().H(ByteConverter.sQ(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns ddB. PrimaryDetail(string) writes through X.
        /// </summary>
        public virtual string PrimaryDetail()
        {
            string result = this.message.GetEncryptionCert().ddB();
            return result;
        }

        /// <summary>
        /// Passes value to X on the encryption certificate.
        /// </summary>
        public virtual void PrimaryDetail(string value)
        {
            try
            {
                this.message.GetEncryptionCert().X(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the raw mode number ddN. PrimaryModeName turns it into a name.
        /// </summary>
        public virtual int PrimaryMode()
        {
            int result = this.message.GetEncryptionCert().ddN();
            return result;
        }

        /// <summary>
        /// Maps the mode number of the encryption certificate to a name. It recognises 0 to 23 and
        /// 99. Negative numbers and 24 to 98 fall to the default and surface as ClientException.
        /// Example: a stored 99 returns AUTO, and a stored 24 throws.
        /// </summary>
        public virtual string PrimaryModeName()
        {
            int num;
            string result;
            try
            {
                // PrimaryMode is not wrapped itself, so this try also catches its EdiException. A
                // missing certificate still gives NullReferenceException, which the catch does not
                // handle.
                num = PrimaryMode();
                int num2 = num;
                switch (num2)
                {
                    case 0:
                        result = "USER";
                        break;
                    case 1:
                        result = "MACHINE";
                        break;
                    case 2:
                        result = "PFXFILE";
                        break;
                    case 3:
                        result = "PFXBLOB";
                        break;
                    case 4:
                        result = "JKSFILE";
                        break;
                    case 5:
                        result = "JKSBLOB";
                        break;
                    case 6:
                        result = "PEMKEY_FILE";
                        break;
                    case 7:
                        result = "PEMKEY_BLOB";
                        break;
                    case 8:
                        result = "PUBLIC_KEY_FILE";
                        break;
                    case 9:
                        result = "PUBLIC_KEY_BLOB";
                        break;
                    case 10:
                        result = "SSHPUBLIC_KEY_BLOB";
                        break;
                    case 11:
                        result = "P7BFILE";
                        break;
                    case 12:
                        result = "P7BBLOB";
                        break;
                    case 13:
                        result = "SSHPUBLIC_KEY_FILE";
                        break;
                    case 14:
                        result = "PPKFILE";
                        break;
                    case 15:
                        result = "PPKBLOB";
                        break;
                    case 16:
                        result = "XMLFILE";
                        break;
                    case 17:
                        result = "XMLBLOB";
                        break;
                    case 18:
                        result = "JWKFILE";
                        break;
                    case 19:
                        result = "JWKBLOB";
                        break;
                    case 20:
                        result = "SECURITY_KEY";
                        break;
                    case 21:
                        result = "BCFKSFILE";
                        break;
                    case 22:
                        result = "BCFKSBLOB";
                        break;
                    case 23:
                        result = "PKCS11";
                        break;
                    // 99 stands apart from the contiguous range 0 to 23. PrimaryMode(string) maps
                    // AUTO back to this same number.
                    case 99:
                        result = "AUTO";
                        break;
                    default:
                        // The exception text quotes the unrecognised number, for example The Enum
                        // value '50' is invalid..
                        throw new EdiException("The Enum value '" + num + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }

            return result;
        }

        /// <summary>
        /// Stores the mode number through n. This method does no range check, and PrimaryModeName
        /// rejects unknown numbers when it reads them back.
        /// </summary>
        public virtual void PrimaryMode(int value)
        {
            try
            {
                this.message.GetEncryptionCert().n(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Converts a mode name in any letter case to its number and stores it through
        /// PrimaryMode(int). Example: pemkey_blob becomes PEMKEY_BLOB and stores 7. This table
        /// matches PrimaryModeName entry for entry, so a name written here reads back in upper
        /// case.
        /// </summary>
        public virtual void PrimaryMode(string value)
        {
            try
            {
                // Null is rejected before ToUpper, in the same way as in
                // CanonicalizationMethod(string).
                bool flag = value == null;
                if (flag)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }

                // Casing follows the current culture, and matching is exact afterward, so
                // whitespace or an unknown spelling reaches the default case.
                switch (value.ToUpper())
                {
                    case "USER":
                        // The int overload's ClientException is not caught again here, so a
                        // failure inside n reaches the caller wrapped once.
                        this.PrimaryMode(0);
                        break;
                    case "MACHINE":
                        this.PrimaryMode(1);
                        break;
                    case "PFXFILE":
                        this.PrimaryMode(2);
                        break;
                    case "PFXBLOB":
                        this.PrimaryMode(3);
                        break;
                    case "JKSFILE":
                        this.PrimaryMode(4);
                        break;
                    case "JKSBLOB":
                        this.PrimaryMode(5);
                        break;
                    case "PEMKEY_FILE":
                        this.PrimaryMode(6);
                        break;
                    case "PEMKEY_BLOB":
                        this.PrimaryMode(7);
                        break;
                    case "PUBLIC_KEY_FILE":
                        this.PrimaryMode(8);
                        break;
                    case "PUBLIC_KEY_BLOB":
                        this.PrimaryMode(9);
                        break;
                    case "SSHPUBLIC_KEY_BLOB":
                        this.PrimaryMode(10);
                        break;
                    case "P7BFILE":
                        this.PrimaryMode(11);
                        break;
                    case "P7BBLOB":
                        this.PrimaryMode(12);
                        break;
                    case "SSHPUBLIC_KEY_FILE":
                        this.PrimaryMode(13);
                        break;
                    case "PPKFILE":
                        this.PrimaryMode(14);
                        break;
                    case "PPKBLOB":
                        this.PrimaryMode(15);
                        break;
                    case "XMLFILE":
                        this.PrimaryMode(16);
                        break;
                    case "XMLBLOB":
                        this.PrimaryMode(17);
                        break;
                    case "JWKFILE":
                        this.PrimaryMode(18);
                        break;
                    case "JWKBLOB":
                        this.PrimaryMode(19);
                        break;
                    case "SECURITY_KEY":
                        this.PrimaryMode(20);
                        break;
                    case "BCFKSFILE":
                        this.PrimaryMode(21);
                        break;
                    case "BCFKSBLOB":
                        this.PrimaryMode(22);
                        break;
                    case "PKCS11":
                        this.PrimaryMode(23);
                        break;
                    case "AUTO":
                        // AUTO maps to 99, not to the next free number 24.
                        this.PrimaryMode(99);
                        break;
                    default:
                        // The message quotes the caller's original text, not the upper-cased form.
                        throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns dWh of the encryption certificate. PrimaryAuthor(string) writes through U.
        /// </summary>
        public virtual string PrimaryAuthor()
        {
            string result = this.message.GetEncryptionCert().dWh();
            return result;
        }

        /// <summary>
        /// Passes value to U on the encryption certificate.
        /// </summary>
        public virtual void PrimaryAuthor(string value)
        {
            try
            {
                this.message.GetEncryptionCert().U(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Read-only: returns dda.
        /// </summary>
        public virtual string PrimaryVersion()
        {
            string result = this.message.GetEncryptionCert().dda();
            return result;
        }

        /// <summary>
        /// Read-only: returns dWo.
        /// </summary>
        public virtual string PrimaryRegion()
        {
            string result = this.message.GetEncryptionCert().dWo();
            return result;
        }

        /// <summary>
        /// Read-only: returns dWp.
        /// </summary>
        public virtual string PrimaryZone()
        {
            string result = this.message.GetEncryptionCert().dWp();
            return result;
        }

        /// <summary>
        /// Read-only: returns dWv.
        /// </summary>
        public virtual string PrimaryBranch()
        {
            string result = this.message.GetEncryptionCert().dWv();
            return result;
        }

        /// <summary>
        /// Returns dWz. PrimaryTag(string) writes through b.
        /// </summary>
        public virtual string PrimaryTag()
        {
            string result = this.message.GetEncryptionCert().dWz();
            return result;
        }

        /// <summary>
        /// Passes value to b on the encryption certificate.
        /// </summary>
        public virtual void PrimaryTag(string value)
        {
            try
            {
                this.message.GetEncryptionCert().b(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the int dim. PrimaryIndex(int) writes through nV.
        /// </summary>
        public virtual int PrimaryIndex()
        {
            int result = this.message.GetEncryptionCert().dim();
            return result;
        }

        /// <summary>
        /// Passes the number to nV. This method does no range check.
        /// </summary>
        public virtual void PrimaryIndex(int value)
        {
            try
            {
                this.message.GetEncryptionCert().nV(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Read-only: returns did of the encryption certificate.
        /// </summary>
        public virtual string PrimaryGroup()
        {
            string result = this.message.GetEncryptionCert().did();
            return result;
        }

        /// <summary>
        /// Returns GetReservedText from the message. SessionPassword(string) writes the same field
        /// through SetReservedText.
        /// </summary>
        public virtual string SessionPassword()
        {
            string result = this.message.GetReservedText();
            return result;
        }

        /// <summary>
        /// Stores value through SetReservedText. This method does not check value for null or
        /// empty.
        /// </summary>
        public virtual void SessionPassword(string value)
        {
            try
            {
                this.message.SetReservedText(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns GetReservedAltText. The setter below writes the same field.
        /// </summary>
        public virtual string SessionPassphrase()
        {
            string result = this.message.GetReservedAltText();
            return result;
        }

        /// <summary>
        /// Stores value through SetReservedAltText.
        /// </summary>
        public virtual void SessionPassphrase(string value)
        {
            try
            {
                this.message.SetReservedAltText(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns GetHeaderText. The paired setter calls AppendHeaderText rather than a setter of
        /// the same stem, so the getter and setter do not form a plain read/write pair by name.
        /// </summary>
        public virtual string SessionSecret()
        {
            string result = this.message.GetHeaderText();
            return result;
        }

        /// <summary>
        /// Passes value to AppendHeaderText on the message.
        /// </summary>
        public virtual void SessionSecret(string value)
        {
            try
            {
                this.message.AppendHeaderText(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the symmetric algorithm, which is 3DES on a newly built wrapper whose
        /// construction succeeded.
        /// </summary>
        public virtual string CipherAlgorithm()
        {
            string result = this.message.GetSymmetricAlgorithm();
            return result;
        }

        /// <summary>
        /// Passes value to SetSymmetricAlgorithm unchanged. This class accepts any string, and the
        /// message decides which values are valid.
        /// </summary>
        public virtual void CipherAlgorithm(string value)
        {
            try
            {
                this.message.SetSymmetricAlgorithm(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The Entry members address the indexed list from GetEncryptionCerts, not the single
        /// certificate behind the Primary members. Each element is cast to KeyMaterial, and index
        /// is not range-checked here. This getter returns dWW of that element.
        /// </summary>
        public virtual string EntryTitle(int index)
        {
            string result = ((KeyMaterial)this.message.GetEncryptionCerts()[index]).dWW();
            return result;
        }

        /// <summary>
        /// Returns ddu of the entry at index.
        /// </summary>
        public virtual byte[] EntryPayload(int index)
        {
            byte[] result = ((KeyMaterial)this.message.GetEncryptionCerts()[index]).ddu();
            return result;
        }

        /// <summary>
        /// Decodes ddu of the entry at index to text through TextCodec2.n with message.ov(), which
        /// is the same decoding PayloadText applies to MIME parts. Failures from these calls are
        /// wrapped.
        /// </summary>
        public virtual string EntryPayloadText(int index)
        {
            try
            {
                return TextCodec2.n(((KeyMaterial)this.message.GetEncryptionCerts()[index]).ddu(), this.message.ov());
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Clones value before passing it to K on the entry. Null stays null.
        /// </summary>
        public virtual void EntryPayload(int index, byte[] value)
        {
            try
            {
                ((KeyMaterial)this.message.GetEncryptionCerts()[index]).K(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Passes ByteConverter.BQ(data, offset, length) to K on the entry at index.
        /// </summary>
        public virtual void EntryPayloadSegment(int index, byte[] data, int offset, int length)
        {
            try
            {
                ((KeyMaterial)this.message.GetEncryptionCerts()[index]).K(ByteConverter.BQ(data, offset, length));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Passes ByteConverter.sQ(value) to K on the entry at index.
        /// </summary>
        public virtual void EntryPayloadText(int index, string value)
        {
            try
            {
                ((KeyMaterial)this.message.GetEncryptionCerts()[index]).K(ByteConverter.sQ(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns dWi of the entry. EntryAlias(int, string) writes through y.
        /// </summary>
        public virtual string EntryAlias(int index)
        {
            string result = ((KeyMaterial)this.message.GetEncryptionCerts()[index]).dWi();
            return result;
        }

        /// <summary>
        /// Read-only: returns dWm of the entry.
        /// </summary>
        public virtual string EntryOwner(int index)
        {
            string result = ((KeyMaterial)this.message.GetEncryptionCerts()[index]).dWm();
            return result;
        }

        /// <summary>
        /// Passes value to y on the entry at index.
        /// </summary>
        public virtual void EntryAlias(int index, string value)
        {
            try
            {
                ((KeyMaterial)this.message.GetEncryptionCerts()[index]).y(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Read-only: returns dih of the entry.
        /// </summary>
        public virtual string EntryIssuer(int index)
        {
            string result = ((KeyMaterial)this.message.GetEncryptionCerts()[index]).dih();
            return result;
        }

        /// <summary>
        /// Read-only: returns dik of the entry.
        /// </summary>
        public virtual string EntrySubject(int index)
        {
            string result = ((KeyMaterial)this.message.GetEncryptionCerts()[index]).dik();
            return result;
        }

        /// <summary>
        /// Read-only: returns diR of the entry.
        /// </summary>
        public virtual string EntryFingerprint(int index)
        {
            string result = ((KeyMaterial)this.message.GetEncryptionCerts()[index]).diR();
            return result;
        }

        /// <summary>
        /// Read-only: returns dWR of the entry.
        /// </summary>
        public virtual string EntrySerial(int index)
        {
            string result = ((KeyMaterial)this.message.GetEncryptionCerts()[index]).dWR();
            return result;
        }

        /// <summary>
        /// Read-only: returns dWB of the entry.
        /// </summary>
        public virtual string EntryFormat(int index)
        {
            string result = ((KeyMaterial)this.message.GetEncryptionCerts()[index]).dWB();
            return result;
        }

        /// <summary>
        /// Returns the boolean dWS of the entry.
        /// </summary>
        public virtual bool EntryFlag(int index)
        {
            bool result = ((KeyMaterial)this.message.GetEncryptionCerts()[index]).dWS();
            return result;
        }

        /// <summary>
        /// Read-only: returns dWl of the entry.
        /// </summary>
        public virtual string EntryLabel(int index)
        {
            string result = ((KeyMaterial)this.message.GetEncryptionCerts()[index]).dWl();
            return result;
        }

        /// <summary>
        /// Read-only: returns dWN of the entry.
        /// </summary>
        public virtual string EntryNote(int index)
        {
            string result = ((KeyMaterial)this.message.GetEncryptionCerts()[index]).dWN();
            return result;
        }

        /// <summary>
        /// Returns dWx of the entry. EntryHint(int, string) writes through j.
        /// </summary>
        public virtual string EntryHint(int index)
        {
            string result = ((KeyMaterial)this.message.GetEncryptionCerts()[index]).dWx();
            return result;
        }

        /// <summary>
        /// Passes value to j on the entry at index.
        /// </summary>
        public virtual void EntryHint(int index, string value)
        {
            try
            {
                ((KeyMaterial)this.message.GetEncryptionCerts()[index]).j(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the int dWY of the entry.
        /// </summary>
        public virtual int EntryRank(int index)
        {
            int result = ((KeyMaterial)this.message.GetEncryptionCerts()[index]).dWY();
            return result;
        }

        /// <summary>
        /// Read-only: returns dWa of the entry.
        /// </summary>
        public virtual string EntryScope(int index)
        {
            string result = ((KeyMaterial)this.message.GetEncryptionCerts()[index]).dWa();
            return result;
        }

        /// <summary>
        /// Read-only: returns dWF of the entry.
        /// </summary>
        public virtual string EntryKind(int index)
        {
            string result = ((KeyMaterial)this.message.GetEncryptionCerts()[index]).dWF();
            return result;
        }

        /// <summary>
        /// Returns ddS of the entry. The EntryData setters write through H.
        /// </summary>
        public virtual byte[] EntryData(int index)
        {
            byte[] result = ((KeyMaterial)this.message.GetEncryptionCerts()[index]).ddS();
            return result;
        }

        /// <summary>
        /// Text form of EntryData(int): ddS goes through TextCodec2.n with message.ov(). The
        /// Primary, Secondary and Tertiary groups have no text getter for this value.
        /// </summary>
        public virtual string EntryDataText(int index)
        {
            try
            {
                return TextCodec2.n(((KeyMaterial)this.message.GetEncryptionCerts()[index]).ddS(), this.message.ov());
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Clones value before passing it to H on the entry.
        /// </summary>
        public virtual void EntryData(int index, byte[] value)
        {
            try
            {
                ((KeyMaterial)this.message.GetEncryptionCerts()[index]).H(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Passes ByteConverter.BQ(data, offset, length) to H on the entry.
        /// </summary>
        public virtual void EntryDataSegment(int index, byte[] data, int offset, int length)
        {
            try
            {
                ((KeyMaterial)this.message.GetEncryptionCerts()[index]).H(ByteConverter.BQ(data, offset, length));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Passes ByteConverter.sQ(value) to H on the entry.
        /// </summary>
        public virtual void EntryDataText(int index, string value)
        {
            try
            {
                ((KeyMaterial)this.message.GetEncryptionCerts()[index]).H(ByteConverter.sQ(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns ddB of the entry. EntryDetail(int, string) writes through X.
        /// </summary>
        public virtual string EntryDetail(int index)
        {
            string result = ((KeyMaterial)this.message.GetEncryptionCerts()[index]).ddB();
            return result;
        }

        /// <summary>
        /// Passes value to X on the entry at index.
        /// </summary>
        public virtual void EntryDetail(int index, string value)
        {
            try
            {
                ((KeyMaterial)this.message.GetEncryptionCerts()[index]).X(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the raw mode number of the entry. Unlike the three single certificates, entries
        /// have no name-based mode accessors, so a caller converting names would use the table in
        /// PrimaryModeName.
        /// </summary>
        public virtual int EntryMode(int index)
        {
            int result = ((KeyMaterial)this.message.GetEncryptionCerts()[index]).ddN();
            return result;
        }

        /// <summary>
        /// Stores the mode number through n. This method does no range check.
        /// </summary>
        public virtual void EntryMode(int index, int value)
        {
            try
            {
                ((KeyMaterial)this.message.GetEncryptionCerts()[index]).n(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns dWh of the entry. EntryAuthor(int, string) writes through U.
        /// </summary>
        public virtual string EntryAuthor(int index)
        {
            string result = ((KeyMaterial)this.message.GetEncryptionCerts()[index]).dWh();
            return result;
        }

        /// <summary>
        /// Passes value to U on the entry.
        /// </summary>
        public virtual void EntryAuthor(int index, string value)
        {
            try
            {
                ((KeyMaterial)this.message.GetEncryptionCerts()[index]).U(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Read-only: returns dda of the entry.
        /// </summary>
        public virtual string EntryVersion(int index)
        {
            string result = ((KeyMaterial)this.message.GetEncryptionCerts()[index]).dda();
            return result;
        }

        /// <summary>
        /// Read-only: returns dWo of the entry.
        /// </summary>
        public virtual string EntryRegion(int index)
        {
            string result = ((KeyMaterial)this.message.GetEncryptionCerts()[index]).dWo();
            return result;
        }

        /// <summary>
        /// Read-only: returns dWp of the entry.
        /// </summary>
        public virtual string EntryZone(int index)
        {
            string result = ((KeyMaterial)this.message.GetEncryptionCerts()[index]).dWp();
            return result;
        }

        /// <summary>
        /// Read-only: returns dWv of the entry.
        /// </summary>
        public virtual string EntryBranch(int index)
        {
            string result = ((KeyMaterial)this.message.GetEncryptionCerts()[index]).dWv();
            return result;
        }

        /// <summary>
        /// Returns dWz of the entry. EntryTag(int, string) writes through b.
        /// </summary>
        public virtual string EntryTag(int index)
        {
            string result = ((KeyMaterial)this.message.GetEncryptionCerts()[index]).dWz();
            return result;
        }

        /// <summary>
        /// Passes value to b on the entry.
        /// </summary>
        public virtual void EntryTag(int index, string value)
        {
            try
            {
                ((KeyMaterial)this.message.GetEncryptionCerts()[index]).b(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the int dim of the entry.
        /// </summary>
        public virtual int EntryIndex(int index)
        {
            int result = ((KeyMaterial)this.message.GetEncryptionCerts()[index]).dim();
            return result;
        }

        /// <summary>
        /// Passes the number to nV on the entry at index.
        /// </summary>
        public virtual void EntryIndex(int index, int value)
        {
            try
            {
                ((KeyMaterial)this.message.GetEncryptionCerts()[index]).nV(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Read-only: returns did of the entry.
        /// </summary>
        public virtual string EntryGroup(int index)
        {
            string result = ((KeyMaterial)this.message.GetEncryptionCerts()[index]).did();
            return result;
        }

        /// <summary>
        /// Returns the digest URI value, which stays sha256 after construction until
        /// HashAlgorithm(string) changes it.
        /// </summary>
        public virtual string HashAlgorithm()
        {
            string result = this.message.GetDigestUri();
            return result;
        }

        /// <summary>
        /// Passes value to SetDigestUri unchanged. This class validates nothing.
        /// </summary>
        public virtual void HashAlgorithm(string value)
        {
            try
            {
                this.message.SetDigestUri(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the signature URI value, which stays sha-256 after construction until changed.
        /// </summary>
        public virtual string MacAlgorithm()
        {
            string result = this.message.GetSignatureUri();
            return result;
        }

        /// <summary>
        /// Passes value to SetSignatureUri unchanged.
        /// </summary>
        public virtual void MacAlgorithm(string value)
        {
            try
            {
                this.message.SetSignatureUri(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The Secondary members target the signer certificate through GetSignerCert and
        /// SetSignerCert. They use the same construction overloads, cloning rules and accessors as
        /// the Primary members.
        /// </summary>
        public virtual void AddSecondaryKey()
        {
            try
            {
                this.message.SetSignerCert(new KeyMaterial());
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Builds a KeyMaterial from the encoded string and sets it as the signer certificate.
        /// </summary>
        public virtual void AddSecondaryKey(string encoded)
        {
            try
            {
                this.message.SetSignerCert(new KeyMaterial(encoded));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Clones the encoded bytes before building the signer KeyMaterial.
        /// </summary>
        public virtual void AddSecondaryKey(byte[] encoded)
        {
            try
            {
                this.message.SetSignerCert(new KeyMaterial(encoded != null ? (byte[])encoded.Clone() : null));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Signer certificate from a store type, a store string, a password and a subject.
        /// </summary>
        public virtual void AddSecondaryKey(int storeType, string store, string password, string subject)
        {
            try
            {
                this.message.SetSignerCert(new KeyMaterial(storeType, store, password, subject));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Signer certificate from a string store with an options string.
        /// </summary>
        public virtual void AddSecondaryKey(int storeType, string store, string password, string subject, string options)
        {
            try
            {
                this.message.SetSignerCert(new KeyMaterial(storeType, store, password, subject, options));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Signer certificate from a string store and encoded bytes. Only the bytes are cloned.
        /// </summary>
        public virtual void AddSecondaryKey(int storeType, string store, string password, byte[] encoded)
        {
            try
            {
                this.message.SetSignerCert(new KeyMaterial(storeType, store, password, encoded != null ? (byte[])encoded.Clone() : null));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Signer certificate from a byte store, which is cloned before use.
        /// </summary>
        public virtual void AddSecondaryKey(int storeType, byte[] store, string password, string subject)
        {
            try
            {
                this.message.SetSignerCert(new KeyMaterial(storeType, (store != null ? (byte[])store.Clone() : null), password, subject));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Signer certificate from a byte store with options. Only the store array is cloned.
        /// </summary>
        public virtual void AddSecondaryKey(int storeType, byte[] store, string password, string subject, string options)
        {
            try
            {
                this.message.SetSignerCert(new KeyMaterial(storeType, (store != null ? (byte[])store.Clone() : null), password, subject, options));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Both byte arrays are null-checked and cloned separately before the signer KeyMaterial is
        /// built.
        /// </summary>
        public virtual void AddSecondaryKey(int storeType, byte[] store, string password, byte[] encoded)
        {
            try
            {
                this.message.SetSignerCert(new KeyMaterial(storeType, (store != null ? (byte[])store.Clone() : null), password, (encoded != null ? (byte[])encoded.Clone() : null)));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// True when no signer certificate is set. The other Secondary members dereference it
        /// unchecked, so they need this to return false.
        /// </summary>
        public virtual bool SecondaryIsEmpty()
        {
            try
            {
                return this.message.GetSignerCert() == null;
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns dWW of the signer certificate, or throws NullReferenceException when none is
        /// set.
        /// </summary>
        public virtual string SecondaryTitle()
        {
            string result = this.message.GetSignerCert().dWW();
            return result;
        }

        /// <summary>
        /// Returns ddu of the signer certificate.
        /// </summary>
        public virtual byte[] SecondaryPayload()
        {
            byte[] result = this.message.GetSignerCert().ddu();
            return result;
        }

        /// <summary>
        /// Clones value and passes it to K on the signer certificate.
        /// </summary>
        public virtual void SecondaryPayload(byte[] value)
        {
            try
            {
                this.message.GetSignerCert().K(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Passes ByteConverter.BQ(data, offset, length) to K on the signer certificate.
        /// </summary>
        public virtual void SecondaryPayloadSegment(byte[] data, int offset, int length)
        {
            try
            {
                this.message.GetSignerCert().K(ByteConverter.BQ(data, offset, length));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Passes ByteConverter.sQ(value) to K on the signer certificate.
        /// </summary>
        public virtual void SecondaryPayloadText(string value)
        {
            try
            {
                this.message.GetSignerCert().K(ByteConverter.sQ(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns dWi of the signer certificate.
        /// </summary>
        public virtual string SecondaryAlias()
        {
            string result = this.message.GetSignerCert().dWi();
            return result;
        }

        /// <summary>
        /// Read-only: returns dWm of the signer certificate.
        /// </summary>
        public virtual string SecondaryOwner()
        {
            string result = this.message.GetSignerCert().dWm();
            return result;
        }

        /// <summary>
        /// Passes value to y on the signer certificate.
        /// </summary>
        public virtual void SecondaryAlias(string value)
        {
            try
            {
                this.message.GetSignerCert().y(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Read-only: returns dih of the signer certificate.
        /// </summary>
        public virtual string SecondaryIssuer()
        {
            string result = this.message.GetSignerCert().dih();
            return result;
        }

        /// <summary>
        /// Read-only: returns dik of the signer certificate.
        /// </summary>
        public virtual string SecondarySubject()
        {
            string result = this.message.GetSignerCert().dik();
            return result;
        }

        /// <summary>
        /// Read-only: returns diR of the signer certificate.
        /// </summary>
        public virtual string SecondaryFingerprint()
        {
            string result = this.message.GetSignerCert().diR();
            return result;
        }

        /// <summary>
        /// Read-only: returns dWR of the signer certificate.
        /// </summary>
        public virtual string SecondarySerial()
        {
            string result = this.message.GetSignerCert().dWR();
            return result;
        }

        /// <summary>
        /// Read-only: returns dWB of the signer certificate.
        /// </summary>
        public virtual string SecondaryFormat()
        {
            string result = this.message.GetSignerCert().dWB();
            return result;
        }

        /// <summary>
        /// Returns the boolean dWS of the signer certificate.
        /// </summary>
        public virtual bool SecondaryFlag()
        {
            bool result = this.message.GetSignerCert().dWS();
            return result;
        }

        /// <summary>
        /// Read-only: returns dWl.
        /// </summary>
        public virtual string SecondaryLabel()
        {
            string result = this.message.GetSignerCert().dWl();
            return result;
        }

        /// <summary>
        /// Read-only: returns dWN.
        /// </summary>
        public virtual string SecondaryNote()
        {
            string result = this.message.GetSignerCert().dWN();
            return result;
        }

        /// <summary>
        /// Returns dWx. SecondaryHint(string) writes through j.
        /// </summary>
        public virtual string SecondaryHint()
        {
            string result = this.message.GetSignerCert().dWx();
            return result;
        }

        /// <summary>
        /// Passes value to j on the signer certificate.
        /// </summary>
        public virtual void SecondaryHint(string value)
        {
            try
            {
                this.message.GetSignerCert().j(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the int dWY of the signer certificate.
        /// </summary>
        public virtual int SecondaryRank()
        {
            int result = this.message.GetSignerCert().dWY();
            return result;
        }

        /// <summary>
        /// Read-only: returns dWa.
        /// </summary>
        public virtual string SecondaryScope()
        {
            string result = this.message.GetSignerCert().dWa();
            return result;
        }

        /// <summary>
        /// Read-only: returns dWF.
        /// </summary>
        public virtual string SecondaryKind()
        {
            string result = this.message.GetSignerCert().dWF();
            return result;
        }

        /// <summary>
        /// Returns ddS of the signer certificate.
        /// </summary>
        public virtual byte[] SecondaryData()
        {
            byte[] result = this.message.GetSignerCert().ddS();
            return result;
        }

        /// <summary>
        /// Clones value before passing it to H on the signer certificate.
        /// </summary>
        public virtual void SecondaryData(byte[] value)
        {
            try
            {
                this.message.GetSignerCert().H(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Passes ByteConverter.BQ(data, offset, length) to H.
        /// </summary>
        public virtual void SecondaryDataSegment(byte[] data, int offset, int length)
        {
            try
            {
                this.message.GetSignerCert().H(ByteConverter.BQ(data, offset, length));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Passes ByteConverter.sQ(value) to H.
        /// </summary>
        public virtual void SecondaryDataText(string value)
        {
            try
            {
                this.message.GetSignerCert().H(ByteConverter.sQ(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns ddB. SecondaryDetail(string) writes through X.
        /// </summary>
        public virtual string SecondaryDetail()
        {
            string result = this.message.GetSignerCert().ddB();
            return result;
        }

        /// <summary>
        /// Passes value to X on the signer certificate.
        /// </summary>
        public virtual void SecondaryDetail(string value)
        {
            try
            {
                this.message.GetSignerCert().X(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the raw mode number of the signer certificate.
        /// </summary>
        public virtual int SecondaryMode()
        {
            int result = this.message.GetSignerCert().ddN();
            return result;
        }

        /// <summary>
        /// Uses the same name table as PrimaryModeName, applied to the signer certificate's mode.
        /// For example, a stored 3 returns PFXBLOB, and any number outside 0 to 23 other than 99
        /// throws ClientException.
        /// </summary>
        public virtual string SecondaryModeName()
        {
            int num;
            string result;
            try
            {
                // SecondaryMode has no try of its own, so its EdiException is wrapped by the catch
                // below.
                num = this.SecondaryMode();
                int num2 = num;
                switch (num2)
                {
                    case 0:
                        result = "USER";
                        break;
                    case 1:
                        result = "MACHINE";
                        break;
                    case 2:
                        result = "PFXFILE";
                        break;
                    case 3:
                        result = "PFXBLOB";
                        break;
                    case 4:
                        result = "JKSFILE";
                        break;
                    case 5:
                        result = "JKSBLOB";
                        break;
                    case 6:
                        result = "PEMKEY_FILE";
                        break;
                    case 7:
                        result = "PEMKEY_BLOB";
                        break;
                    case 8:
                        result = "PUBLIC_KEY_FILE";
                        break;
                    case 9:
                        result = "PUBLIC_KEY_BLOB";
                        break;
                    case 10:
                        result = "SSHPUBLIC_KEY_BLOB";
                        break;
                    case 11:
                        result = "P7BFILE";
                        break;
                    case 12:
                        result = "P7BBLOB";
                        break;
                    case 13:
                        result = "SSHPUBLIC_KEY_FILE";
                        break;
                    case 14:
                        result = "PPKFILE";
                        break;
                    case 15:
                        result = "PPKBLOB";
                        break;
                    case 16:
                        result = "XMLFILE";
                        break;
                    case 17:
                        result = "XMLBLOB";
                        break;
                    case 18:
                        result = "JWKFILE";
                        break;
                    case 19:
                        result = "JWKBLOB";
                        break;
                    case 20:
                        result = "SECURITY_KEY";
                        break;
                    case 21:
                        result = "BCFKSFILE";
                        break;
                    case 22:
                        result = "BCFKSBLOB";
                        break;
                    case 23:
                        result = "PKCS11";
                        break;
                    case 99:
                        result = "AUTO";
                        break;
                    default:
                        // Covers negative numbers and 24 to 98.
                        throw new EdiException("The Enum value '" + num + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }

            return result;
        }

        /// <summary>
        /// Stores the signer certificate's mode number through n.
        /// </summary>
        public virtual void SecondaryMode(int value)
        {
            try
            {
                this.message.GetSignerCert().n(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Uses the same name table as PrimaryMode(string), applied to the signer certificate. For
        /// example, Machine becomes MACHINE and stores 1.
        /// </summary>
        public virtual void SecondaryMode(string value)
        {
            try
            {
                // Null is rejected before ToUpper is called.
                bool flag = value == null;
                if (flag)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }

                // Casing follows the current culture, and the comparison after that is exact.
                switch (value.ToUpper())
                {
                    case "USER":
                        this.SecondaryMode(0);
                        break;
                    case "MACHINE":
                        this.SecondaryMode(1);
                        break;
                    case "PFXFILE":
                        this.SecondaryMode(2);
                        break;
                    case "PFXBLOB":
                        this.SecondaryMode(3);
                        break;
                    case "JKSFILE":
                        this.SecondaryMode(4);
                        break;
                    case "JKSBLOB":
                        this.SecondaryMode(5);
                        break;
                    case "PEMKEY_FILE":
                        this.SecondaryMode(6);
                        break;
                    case "PEMKEY_BLOB":
                        this.SecondaryMode(7);
                        break;
                    case "PUBLIC_KEY_FILE":
                        this.SecondaryMode(8);
                        break;
                    case "PUBLIC_KEY_BLOB":
                        this.SecondaryMode(9);
                        break;
                    case "SSHPUBLIC_KEY_BLOB":
                        this.SecondaryMode(10);
                        break;
                    case "P7BFILE":
                        this.SecondaryMode(11);
                        break;
                    case "P7BBLOB":
                        this.SecondaryMode(12);
                        break;
                    case "SSHPUBLIC_KEY_FILE":
                        this.SecondaryMode(13);
                        break;
                    case "PPKFILE":
                        this.SecondaryMode(14);
                        break;
                    case "PPKBLOB":
                        this.SecondaryMode(15);
                        break;
                    case "XMLFILE":
                        this.SecondaryMode(16);
                        break;
                    case "XMLBLOB":
                        this.SecondaryMode(17);
                        break;
                    case "JWKFILE":
                        this.SecondaryMode(18);
                        break;
                    case "JWKBLOB":
                        this.SecondaryMode(19);
                        break;
                    case "SECURITY_KEY":
                        this.SecondaryMode(20);
                        break;
                    case "BCFKSFILE":
                        this.SecondaryMode(21);
                        break;
                    case "BCFKSBLOB":
                        this.SecondaryMode(22);
                        break;
                    case "PKCS11":
                        this.SecondaryMode(23);
                        break;
                    case "AUTO":
                        // AUTO stores 99, matching the extra case in SecondaryModeName.
                        this.SecondaryMode(99);
                        break;
                    default:
                        // The text quotes the unrecognised name as the caller gave it.
                        throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns dWh of the signer certificate.
        /// </summary>
        public virtual string SecondaryAuthor()
        {
            string result = this.message.GetSignerCert().dWh();
            return result;
        }

        /// <summary>
        /// Passes value to U on the signer certificate.
        /// </summary>
        public virtual void SecondaryAuthor(string value)
        {
            try
            {
                this.message.GetSignerCert().U(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Read-only: returns dda.
        /// </summary>
        public virtual string SecondaryVersion()
        {
            string result = this.message.GetSignerCert().dda();
            return result;
        }

        /// <summary>
        /// Read-only: returns dWo.
        /// </summary>
        public virtual string SecondaryRegion()
        {
            string result = this.message.GetSignerCert().dWo();
            return result;
        }

        /// <summary>
        /// Read-only: returns dWp.
        /// </summary>
        public virtual string SecondaryZone()
        {
            string result = this.message.GetSignerCert().dWp();
            return result;
        }

        /// <summary>
        /// Read-only: returns dWv.
        /// </summary>
        public virtual string SecondaryBranch()
        {
            string result = this.message.GetSignerCert().dWv();
            return result;
        }

        /// <summary>
        /// Returns dWz. SecondaryTag(string) writes through b.
        /// </summary>
        public virtual string SecondaryTag()
        {
            string result = this.message.GetSignerCert().dWz();
            return result;
        }

        /// <summary>
        /// Passes value to b on the signer certificate.
        /// </summary>
        public virtual void SecondaryTag(string value)
        {
            try
            {
                this.message.GetSignerCert().b(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the int dim of the signer certificate.
        /// </summary>
        public virtual int SecondaryIndex()
        {
            int result = this.message.GetSignerCert().dim();
            return result;
        }

        /// <summary>
        /// Passes the number to nV on the signer certificate.
        /// </summary>
        public virtual void SecondaryIndex(int value)
        {
            try
            {
                this.message.GetSignerCert().nV(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Read-only: returns did of the signer certificate.
        /// </summary>
        public virtual string SecondaryGroup()
        {
            string result = this.message.GetSignerCert().did();
            return result;
        }

        /// <summary>
        /// The Tertiary members target the recipient certificate through GetRecipientCert and
        /// SetRecipientCert, mirroring the Primary and Secondary groups member for member.
        /// </summary>
        public virtual void AddTertiaryKey()
        {
            try
            {
                this.message.SetRecipientCert(new KeyMaterial());
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Builds a KeyMaterial from the encoded string and sets it as the recipient certificate.
        /// </summary>
        public virtual void AddTertiaryKey(string encoded)
        {
            try
            {
                this.message.SetRecipientCert(new KeyMaterial(encoded));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Clones the encoded bytes before building the recipient KeyMaterial.
        /// </summary>
        public virtual void AddTertiaryKey(byte[] encoded)
        {
            try
            {
                this.message.SetRecipientCert(new KeyMaterial(encoded != null ? (byte[])encoded.Clone() : null));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Recipient certificate from a store type, a store string, a password and a subject.
        /// </summary>
        public virtual void AddTertiaryKey(int storeType, string store, string password, string subject)
        {
            try
            {
                this.message.SetRecipientCert(new KeyMaterial(storeType, store, password, subject));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Recipient certificate from a string store with an options string.
        /// </summary>
        public virtual void AddTertiaryKey(int storeType, string store, string password, string subject, string options)
        {
            try
            {
                this.message.SetRecipientCert(new KeyMaterial(storeType, store, password, subject, options));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Recipient certificate from a string store and encoded bytes. Only the bytes are cloned.
        /// </summary>
        public virtual void AddTertiaryKey(int storeType, string store, string password, byte[] encoded)
        {
            try
            {
                this.message.SetRecipientCert(new KeyMaterial(storeType, store, password, encoded != null ? (byte[])encoded.Clone() : null));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Recipient certificate from a byte store, which is cloned before use.
        /// </summary>
        public virtual void AddTertiaryKey(int storeType, byte[] store, string password, string subject)
        {
            try
            {
                this.message.SetRecipientCert(new KeyMaterial(storeType, (store != null ? (byte[])store.Clone() : null), password, subject));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Recipient certificate from a byte store with options.
        /// </summary>
        public virtual void AddTertiaryKey(int storeType, byte[] store, string password, string subject, string options)
        {
            try
            {
                this.message.SetRecipientCert(new KeyMaterial(storeType, (store != null ? (byte[])store.Clone() : null), password, subject, options));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Both byte arrays are null-checked and cloned separately before the recipient KeyMaterial
        /// is built.
        /// </summary>
        public virtual void AddTertiaryKey(int storeType, byte[] store, string password, byte[] encoded)
        {
            try
            {
                this.message.SetRecipientCert(new KeyMaterial(storeType, (store != null ? (byte[])store.Clone() : null), password, (encoded != null ? (byte[])encoded.Clone() : null)));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// True when no recipient certificate is set. The other Tertiary members need this to
        /// return false.
        /// </summary>
        public virtual bool TertiaryIsEmpty()
        {
            try
            {
                return this.message.GetRecipientCert() == null;
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns dWW of the recipient certificate, or throws NullReferenceException when none is
        /// set.
        /// </summary>
        public virtual string TertiaryTitle()
        {
            string result = this.message.GetRecipientCert().dWW();
            return result;
        }

        /// <summary>
        /// Returns ddu of the recipient certificate.
        /// </summary>
        public virtual byte[] TertiaryPayload()
        {
            byte[] result = this.message.GetRecipientCert().ddu();
            return result;
        }

        /// <summary>
        /// Clones value and passes it to K on the recipient certificate.
        /// </summary>
        public virtual void TertiaryPayload(byte[] value)
        {
            try
            {
                this.message.GetRecipientCert().K(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Passes ByteConverter.BQ(data, offset, length) to K.
        /// </summary>
        public virtual void TertiaryPayloadSegment(byte[] data, int offset, int length)
        {
            try
            {
                this.message.GetRecipientCert().K(ByteConverter.BQ(data, offset, length));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Passes ByteConverter.sQ(value) to K.
        /// </summary>
        public virtual void TertiaryPayloadText(string value)
        {
            try
            {
                this.message.GetRecipientCert().K(ByteConverter.sQ(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns dWi of the recipient certificate.
        /// </summary>
        public virtual string TertiaryAlias()
        {
            string result = this.message.GetRecipientCert().dWi();
            return result;
        }

        /// <summary>
        /// Read-only: returns dWm.
        /// </summary>
        public virtual string TertiaryOwner()
        {
            string result = this.message.GetRecipientCert().dWm();
            return result;
        }

        /// <summary>
        /// Passes value to y on the recipient certificate.
        /// </summary>
        public virtual void TertiaryAlias(string value)
        {
            try
            {
                this.message.GetRecipientCert().y(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Read-only: returns dih.
        /// </summary>
        public virtual string TertiaryIssuer()
        {
            string result = this.message.GetRecipientCert().dih();
            return result;
        }

        /// <summary>
        /// Read-only: returns dik.
        /// </summary>
        public virtual string TertiarySubject()
        {
            string result = this.message.GetRecipientCert().dik();
            return result;
        }

        /// <summary>
        /// Read-only: returns diR.
        /// </summary>
        public virtual string TertiaryFingerprint()
        {
            string result = this.message.GetRecipientCert().diR();
            return result;
        }

        /// <summary>
        /// Read-only: returns dWR.
        /// </summary>
        public virtual string TertiarySerial()
        {
            string result = this.message.GetRecipientCert().dWR();
            return result;
        }

        /// <summary>
        /// Read-only: returns dWB.
        /// </summary>
        public virtual string TertiaryFormat()
        {
            string result = this.message.GetRecipientCert().dWB();
            return result;
        }

        /// <summary>
        /// Returns the boolean dWS of the recipient certificate.
        /// </summary>
        public virtual bool TertiaryFlag()
        {
            bool result = this.message.GetRecipientCert().dWS();
            return result;
        }

        /// <summary>
        /// Read-only: returns dWl.
        /// </summary>
        public virtual string TertiaryLabel()
        {
            string result = this.message.GetRecipientCert().dWl();
            return result;
        }

        /// <summary>
        /// Read-only: returns dWN.
        /// </summary>
        public virtual string TertiaryNote()
        {
            string result = this.message.GetRecipientCert().dWN();
            return result;
        }

        /// <summary>
        /// Returns dWx. TertiaryHint(string) writes through j.
        /// </summary>
        public virtual string TertiaryHint()
        {
            string result = this.message.GetRecipientCert().dWx();
            return result;
        }

        /// <summary>
        /// Passes value to j on the recipient certificate.
        /// </summary>
        public virtual void TertiaryHint(string value)
        {
            try
            {
                this.message.GetRecipientCert().j(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the int dWY.
        /// </summary>
        public virtual int TertiaryRank()
        {
            int result = this.message.GetRecipientCert().dWY();
            return result;
        }

        /// <summary>
        /// Read-only: returns dWa.
        /// </summary>
        public virtual string TertiaryScope()
        {
            string result = this.message.GetRecipientCert().dWa();
            return result;
        }

        /// <summary>
        /// Read-only: returns dWF.
        /// </summary>
        public virtual string TertiaryKind()
        {
            string result = this.message.GetRecipientCert().dWF();
            return result;
        }

        /// <summary>
        /// Returns ddS of the recipient certificate.
        /// </summary>
        public virtual byte[] TertiaryData()
        {
            byte[] result = this.message.GetRecipientCert().ddS();
            return result;
        }

        /// <summary>
        /// Clones value before passing it to H.
        /// </summary>
        public virtual void TertiaryData(byte[] value)
        {
            try
            {
                this.message.GetRecipientCert().H(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Passes ByteConverter.BQ(data, offset, length) to H.
        /// </summary>
        public virtual void TertiaryDataSegment(byte[] data, int offset, int length)
        {
            try
            {
                this.message.GetRecipientCert().H(ByteConverter.BQ(data, offset, length));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Passes ByteConverter.sQ(value) to H.
        /// </summary>
        public virtual void TertiaryDataText(string value)
        {
            try
            {
                this.message.GetRecipientCert().H(ByteConverter.sQ(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns ddB. TertiaryDetail(string) writes through X.
        /// </summary>
        public virtual string TertiaryDetail()
        {
            string result = this.message.GetRecipientCert().ddB();
            return result;
        }

        /// <summary>
        /// Passes value to X on the recipient certificate.
        /// </summary>
        public virtual void TertiaryDetail(string value)
        {
            try
            {
                this.message.GetRecipientCert().X(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the raw mode number of the recipient certificate.
        /// </summary>
        public virtual int TertiaryMode()
        {
            int result = this.message.GetRecipientCert().ddN();
            return result;
        }

        /// <summary>
        /// Uses the same name table as PrimaryModeName, applied to the recipient certificate. For
        /// example, a stored 23 returns PKCS11.
        /// </summary>
        public virtual string TertiaryModeName()
        {
            int num;
            string result;
            try
            {
                // TertiaryMode is unwrapped, so its EdiException is caught and wrapped here.
                num = TertiaryMode();
                int num2 = num;
                switch (num2)
                {
                    case 0:
                        result = "USER";
                        break;
                    case 1:
                        result = "MACHINE";
                        break;
                    case 2:
                        result = "PFXFILE";
                        break;
                    case 3:
                        result = "PFXBLOB";
                        break;
                    case 4:
                        result = "JKSFILE";
                        break;
                    case 5:
                        result = "JKSBLOB";
                        break;
                    case 6:
                        result = "PEMKEY_FILE";
                        break;
                    case 7:
                        result = "PEMKEY_BLOB";
                        break;
                    case 8:
                        result = "PUBLIC_KEY_FILE";
                        break;
                    case 9:
                        result = "PUBLIC_KEY_BLOB";
                        break;
                    case 10:
                        result = "SSHPUBLIC_KEY_BLOB";
                        break;
                    case 11:
                        result = "P7BFILE";
                        break;
                    case 12:
                        result = "P7BBLOB";
                        break;
                    case 13:
                        result = "SSHPUBLIC_KEY_FILE";
                        break;
                    case 14:
                        result = "PPKFILE";
                        break;
                    case 15:
                        result = "PPKBLOB";
                        break;
                    case 16:
                        result = "XMLFILE";
                        break;
                    case 17:
                        result = "XMLBLOB";
                        break;
                    case 18:
                        result = "JWKFILE";
                        break;
                    case 19:
                        result = "JWKBLOB";
                        break;
                    case 20:
                        result = "SECURITY_KEY";
                        break;
                    case 21:
                        result = "BCFKSFILE";
                        break;
                    case 22:
                        result = "BCFKSBLOB";
                        break;
                    case 23:
                        result = "PKCS11";
                        break;
                    case 99:
                        result = "AUTO";
                        break;
                    default:
                        // Covers negative numbers and 24 to 98.
                        throw new EdiException("The Enum value '" + num + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }

            return result;
        }

        /// <summary>
        /// Stores the recipient certificate's mode number through n.
        /// </summary>
        public virtual void TertiaryMode(int value)
        {
            try
            {
                this.message.GetRecipientCert().n(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Uses the same name table as PrimaryMode(string), applied to the recipient certificate.
        /// For example, jwkfile stores 18.
        /// </summary>
        public virtual void TertiaryMode(string value)
        {
            try
            {
                // Null is rejected before ToUpper is called.
                bool flag = value == null;
                if (flag)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }

                // Casing follows the current culture, and the comparison after that is exact.
                switch (value.ToUpper())
                {
                    case "USER":
                        this.TertiaryMode(0);
                        break;
                    case "MACHINE":
                        this.TertiaryMode(1);
                        break;
                    case "PFXFILE":
                        this.TertiaryMode(2);
                        break;
                    case "PFXBLOB":
                        this.TertiaryMode(3);
                        break;
                    case "JKSFILE":
                        this.TertiaryMode(4);
                        break;
                    case "JKSBLOB":
                        this.TertiaryMode(5);
                        break;
                    case "PEMKEY_FILE":
                        this.TertiaryMode(6);
                        break;
                    case "PEMKEY_BLOB":
                        this.TertiaryMode(7);
                        break;
                    case "PUBLIC_KEY_FILE":
                        this.TertiaryMode(8);
                        break;
                    case "PUBLIC_KEY_BLOB":
                        this.TertiaryMode(9);
                        break;
                    case "SSHPUBLIC_KEY_BLOB":
                        this.TertiaryMode(10);
                        break;
                    case "P7BFILE":
                        this.TertiaryMode(11);
                        break;
                    case "P7BBLOB":
                        this.TertiaryMode(12);
                        break;
                    case "SSHPUBLIC_KEY_FILE":
                        this.TertiaryMode(13);
                        break;
                    case "PPKFILE":
                        this.TertiaryMode(14);
                        break;
                    case "PPKBLOB":
                        this.TertiaryMode(15);
                        break;
                    case "XMLFILE":
                        this.TertiaryMode(16);
                        break;
                    case "XMLBLOB":
                        this.TertiaryMode(17);
                        break;
                    case "JWKFILE":
                        this.TertiaryMode(18);
                        break;
                    case "JWKBLOB":
                        this.TertiaryMode(19);
                        break;
                    case "SECURITY_KEY":
                        this.TertiaryMode(20);
                        break;
                    case "BCFKSFILE":
                        this.TertiaryMode(21);
                        break;
                    case "BCFKSBLOB":
                        this.TertiaryMode(22);
                        break;
                    case "PKCS11":
                        this.TertiaryMode(23);
                        break;
                    case "AUTO":
                        // AUTO stores 99.
                        this.TertiaryMode(99);
                        break;
                    default:
                        // The text quotes the caller's original spelling.
                        throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns dWh of the recipient certificate.
        /// </summary>
        public virtual string TertiaryAuthor()
        {
            string result = this.message.GetRecipientCert().dWh();
            return result;
        }

        /// <summary>
        /// Passes value to U on the recipient certificate.
        /// </summary>
        public virtual void TertiaryAuthor(string value)
        {
            try
            {
                this.message.GetRecipientCert().U(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Read-only: returns dda.
        /// </summary>
        public virtual string TertiaryVersion()
        {
            string result = this.message.GetRecipientCert().dda();
            return result;
        }

        /// <summary>
        /// Read-only: returns dWo.
        /// </summary>
        public virtual string TertiaryRegion()
        {
            string result = this.message.GetRecipientCert().dWo();
            return result;
        }

        /// <summary>
        /// Read-only: returns dWp.
        /// </summary>
        public virtual string TertiaryZone()
        {
            string result = this.message.GetRecipientCert().dWp();
            return result;
        }

        /// <summary>
        /// Read-only: returns dWv.
        /// </summary>
        public virtual string TertiaryBranch()
        {
            string result = this.message.GetRecipientCert().dWv();
            return result;
        }

        /// <summary>
        /// Returns dWz. TertiaryTag(string) writes through b.
        /// </summary>
        public virtual string TertiaryTag()
        {
            string result = this.message.GetRecipientCert().dWz();
            return result;
        }

        /// <summary>
        /// Passes value to b on the recipient certificate.
        /// </summary>
        public virtual void TertiaryTag(string value)
        {
            try
            {
                this.message.GetRecipientCert().b(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the int dim.
        /// </summary>
        public virtual int TertiaryIndex()
        {
            int result = this.message.GetRecipientCert().dim();
            return result;
        }

        /// <summary>
        /// Passes the number to nV on the recipient certificate.
        /// </summary>
        public virtual void TertiaryIndex(int value)
        {
            try
            {
                this.message.GetRecipientCert().nV(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Read-only: returns did of the recipient certificate.
        /// </summary>
        public virtual string TertiaryGroup()
        {
            string result = this.message.GetRecipientCert().did();
            return result;
        }

        /// <summary>
        /// Returns GetBodyText from the message. SessionPath(string) stores it through SetBodyText.
        /// </summary>
        public virtual string SessionPath()
        {
            string result = this.message.GetBodyText();
            return result;
        }

        /// <summary>
        /// Passes value to SetBodyText unchanged.
        /// </summary>
        public virtual void SessionPath(string value)
        {
            try
            {
                this.message.SetBodyText(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns GetSecurityBuffer, while the setter below calls SetSecurityHeader, so the two
        /// sides use differently named message calls.
        /// </summary>
        public virtual string SessionTarget()
        {
            string result = this.message.GetSecurityBuffer();
            return result;
        }

        /// <summary>
        /// Passes value to SetSecurityHeader on the message.
        /// </summary>
        public virtual void SessionTarget(string value)
        {
            try
            {
                this.message.SetSecurityHeader(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads the password field that the constructor initialised.
        /// </summary>
        public virtual string SessionPadding()
        {
            string result = this.message.GetPassword();
            return result;
        }

        /// <summary>
        /// Replaces the password field through SetPassword.
        /// </summary>
        public virtual void SessionPadding(string value)
        {
            try
            {
                this.message.SetPassword(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the password type number, which is 0 after construction.
        /// </summary>
        public virtual int OutputMode()
        {
            int result = this.message.GetPasswordType();
            return result;
        }

        /// <summary>
        /// Names only 0 (DIGEST) and 1 (TEXT). Any other stored number, for example 2, raises The
        /// Enum value '2' is invalid. wrapped in ClientException.
        /// </summary>
        public virtual string OutputModeName()
        {
            int num;
            string result;
            try
            {
                // OutputMode is unwrapped, so its EdiException is wrapped by the catch below.
                num = OutputMode();
                int num2 = num;
                switch (num2)
                {
                    case 0:
                        result = "DIGEST";
                        break;
                    case 1:
                        result = "TEXT";
                        break;
                    default:
                        throw new EdiException("The Enum value '" + num + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }

            return result;
        }

        /// <summary>
        /// Stores the password type number through SetPasswordType. This method does no range
        /// check, and OutputModeName rejects unknown numbers when it reads them back.
        /// </summary>
        public virtual void OutputMode(int value)
        {
            try
            {
                this.message.SetPasswordType(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Accepts DIGEST or TEXT in any letter case. Example: text becomes TEXT and stores 1, and
        /// digest stores 0, which is the constructor's default.
        /// </summary>
        public virtual void OutputMode(string value)
        {
            try
            {
                // Null is rejected before ToUpper is called.
                bool flag = value == null;
                if (flag)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }

                string text = value.ToUpper();
                if (text != null)
                {
                    // Each match stores its number and returns at once, so only an unmatched name
                    // reaches the throw below.
                    if (text == "DIGEST")
                    {
                        this.OutputMode(0);
                        return;
                    }

                    if (text == "TEXT")
                    {
                        this.OutputMode(1);
                        return;
                    }
                }

                // Reached for any name other than the two accepted ones, and quotes it as the
                // caller gave it.
                throw new EdiException("The Enum string value '" + value + "' is invalid.");
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the username field that the constructor initialised.
        /// </summary>
        public virtual string SessionNonce()
        {
            string result = this.message.GetUsername();
            return result;
        }

        /// <summary>
        /// Replaces the username field through SetUsername.
        /// </summary>
        public virtual void SessionNonce(string value)
        {
            try
            {
                this.message.SetUsername(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns GetSignatureMode as a raw int. This class does not map it to any name.
        /// </summary>
        public virtual int SessionCounter()
        {
            int result = this.message.GetSignatureMode();
            return result;
        }

        /// <summary>
        /// Stores the number through SetSignatureMode without a range check here.
        /// </summary>
        public virtual void SessionCounter(int value)
        {
            try
            {
                this.message.SetSignatureMode(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Looks up one configuration value by its setting string through GetConfigValue and wraps
        /// failures. The accepted setting strings are decided by the message, not by this class.
        /// </summary>
        public virtual string SessionDetailFor(string setting)
        {
            try
            {
                return this.message.GetConfigValue(setting);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Runs DecodeMessage, which works on the same message object and so on whatever streams,
        /// keys and settings the earlier setters left on it.
        /// </summary>
        public virtual void SessionFinalize()
        {
            try
            {
                this.message.DecodeMessage();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Runs DecodeMessageRaw on the message and wraps failures.
        /// </summary>
        public virtual void SessionReset()
        {
            try
            {
                this.message.DecodeMessageRaw();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Runs EncodeMessage on the message and wraps failures.
        /// </summary>
        public virtual void SessionStart()
        {
            try
            {
                this.message.EncodeMessage();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Runs ResetMessage on the message. The message fields that this class's getters read then
        /// report whatever ResetMessage leaves behind.
        /// </summary>
        public virtual void SessionStop()
        {
            try
            {
                this.message.ResetMessage();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Hands the stream to SetInputStream. The cast to NativeStream throws InvalidCastException
        /// for other stream types, and that exception escapes unwrapped.
        /// </summary>
        public virtual void SessionInput(System.IO.Stream stream)
        {
            try
            {
                this.message.SetInputStream((NativeStream)stream);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Hands the stream to SetOutputStream under the same NativeStream cast rule.
        /// </summary>
        public virtual void SessionOutput(System.IO.Stream stream)
        {
            try
            {
                this.message.SetOutputStream((NativeStream)stream);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Runs EncodeMessageSigned on the same message state.
        /// </summary>
        public virtual void SessionFlush()
        {
            try
            {
                this.message.EncodeMessageSigned();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Runs EncodeMessageEncrypted on the same message state.
        /// </summary>
        public virtual void SessionCommit()
        {
            try
            {
                this.message.EncodeMessageEncrypted();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Runs DecodeMessageEncrypted on the same message state.
        /// </summary>
        public virtual void SessionClose()
        {
            try
            {
                this.message.DecodeMessageEncrypted();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Passes code and text to m on the sink when one exists. With no sink the call does
        /// nothing and reports no error.
        /// </summary>
        public virtual void ForwardSetting(int code, string text)
        {
            // The sink is fixed at construction, so this check gives the same result on every call
            // for a given instance.
            bool flag = this.eventSink != null;
            if (flag)
            {
                this.eventSink.m(code, text);
            }
        }

        /// <summary>
        /// Passes name and value to d on the sink when one was supplied. Otherwise the call is
        /// dropped.
        /// </summary>
        public virtual void ForwardText(string name, string value)
        {
            bool flag = this.eventSink != null;
            if (flag)
            {
                this.eventSink.d(name, value);
            }
        }

        /// <summary>
        /// Passes all four strings to D on the sink when one exists.
        /// </summary>
        public virtual void ForwardRecord(string name, string value, string kind, string text)
        {
            bool flag = this.eventSink != null;
            if (flag)
            {
                this.eventSink.D(name, value, kind, text);
            }
        }

        /// <summary>
        /// Passes the arguments to p on the sink when one exists. The byte array is handed over as
        /// is, without the Clone that the setters apply.
        /// </summary>
        public virtual void ForwardBinary(string name, string value, string kind, byte[] data)
        {
            bool flag = this.eventSink != null;
            if (flag)
            {
                this.eventSink.p(name, value, kind, data);
            }
        }

        /// <summary>
        /// Passes the name, the values array, kind and the flags array to U on the sink when one
        /// exists. The arrays are not copied here, and their lengths are not compared.
        /// </summary>
        public virtual void ForwardList(string name, string[] values, string kind, bool[] flags)
        {
            bool flag = this.eventSink != null;
            if (flag)
            {
                this.eventSink.U(name, values, kind, flags);
            }
        }
    }
}
