/*
 * Wraps one CmsProcessor behind a flat API of getters, setters and operation methods, and passes
 * notifications on to an optional CmsListener. The constructor creates the processor, handing it
 * this object and an owner (this object again when none is given), and then loads a fixed set of
 * defaults into it. Scalar properties read or write one processor setting directly. Indexed
 * properties reach into one of three processor collections, GetRecipients, GetCertificates or
 * GetOutputCertificates, and cast the element to KeyMaterial. Setters and operation methods catch
 * EdiException and rethrow it as ClientException, while most plain getters let exceptions pass
 * through. The operation methods take no arguments, so they act on whatever the setters have left
 * in the shared processor, and Dispose releases that processor.
 */
using System;
using System.IO;

namespace Archiving
{
    /// <summary>
    /// Implements IDisposable because it creates and holds the processor; disposing this object
    /// disposes that processor and drops the reference to it.
    /// </summary>
    internal class CmsSigner : CmsBase, IDisposable
    {
        /// <summary>
        /// The single processor behind every property and operation in this class. The constructor
        /// assigns it, it stays null if the CmsProcessor constructor itself throws EdiException,
        /// and Dispose clears it.
        /// </summary>
        private CmsProcessor processor = null;
        /// <summary>
        /// Target for the Notify methods. It may be null, and then each Notify call does nothing.
        /// </summary>
        private CmsListener listener = null;

        /// <summary>
        /// Builds an instance with no listener, so every later Notify call is dropped.
        /// </summary>
        public CmsSigner() : this((CmsListener)null)
        {
        }

        /// <summary>
        /// Chains to the full constructor with a null owner, which makes this object its own owner
        /// in the processor.
        /// </summary>
        public CmsSigner(CmsListener listener) : this(listener, null)
        {
        }

        public CmsSigner(CmsListener listener, object owner)
        {
            // The listener is stored before the try block, so it is kept even if creating or
            // configuring the processor fails.
            this.listener = listener;
            // If the constructor or any setter below throws EdiException, the rest of the defaults
            // are skipped and the exception is swallowed. The object is then still constructed,
            // holding only the settings applied before the failure.
            try
            {
                // When owner is null this object is passed in both positions, so the processor
                // never receives a null owner.
                processor = new CmsProcessor(this, owner == null ? this : owner);
                // These defaults are the starting values the getters report until a setter changes
                // them. For example, GetAlgorithm starts as 3DES, GetPassphrase as PEM and
                // GetHashAlgorithm as SHA256, and GetIncludeCertificatesText gives SIGNER_CERTS
                // because the signer mode starts at 1.
                processor.SetUsesPrefixBytes(false);
                // Empty arrays and empty strings are passed here rather than null.
                processor.SetPrefixBytes(new byte[0]);
                processor.SetDetachedContent(false);
                processor.SetEncryptionAlgorithm("3DES");
                // Signer mode 1 is the value that GetIncludeCertificatesText maps to SIGNER_CERTS
                // and that GetKeyLength returns.
                processor.SetSignerMode(1);
                processor.SetInputFilePath("");
                processor.SetInputBytes(new byte[0]);
                processor.SetOutputFilePath("");
                processor.SetMessageFormat("PEM");
                // SHA256 is the starting value that GetHashAlgorithm reads back through
                // GetSignerKeyHash.
                processor.SetSignerKeyHash("SHA256");
                processor.SetIncludeCertificates(false);
                // Streaming mode starts off; IsVerified reads it and SetEmbedded changes it.
                processor.SetStreamingMode(false);
            }
            catch (EdiException)
            {
            }
        }

        /// <summary>
        /// Disposes the processor once and then drops the reference, so a second call finds null
        /// and does nothing.
        /// </summary>
        public void Dispose()
        {
            if (processor != null)
            {
                processor.Dispose();
                // Clearing the field is what makes a repeated Dispose a no-op.
                processor = null;
            }
        }

        /// <summary>
        /// Every accessor whose name starts with Certificate indexes into
        /// processor.GetRecipients(), not GetCertificates(). Each element is cast to KeyMaterial,
        /// so an element of another type throws InvalidCastException, and that exception is not
        /// wrapped.
        /// </summary>
        public virtual string GetCertificateName(int index)
        {
            return ((KeyMaterial)processor.GetRecipients()[index]).GetName();
        }

        /// <summary>
        /// Returns whatever array GetData gives back and makes no copy of its own, unlike
        /// SetCertificateData, which clones its input.
        /// </summary>
        public virtual byte[] GetCertificateData(int index)
        {
            return ((KeyMaterial)processor.GetRecipients()[index]).GetData();
        }

        /// <summary>
        /// Decodes the entry's data bytes with the processor's current encoding through TextCodec2.
        /// An EdiException raised while reading the encoding or decoding reaches the caller as
        /// ClientException.
        /// </summary>
        public virtual string GetCertificateText(int index)
        {
            try
            {
                return TextCodec2.GetString(((KeyMaterial)processor.GetRecipients()[index]).GetData(), processor.GetEncoding());
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Clones a non-null array, so changes the caller later makes to value do not reach the
        /// stored entry. A null value is passed through as null.
        /// </summary>
        public virtual void SetCertificateData(int index, byte[] value)
        {
            try
            {
                ((KeyMaterial)processor.GetRecipients()[index]).SetData(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Stores the array that ByteConverter.CopyRange builds from value, offset and length,
        /// rather than value itself.
        /// </summary>
        public virtual void SetCertificateDataRange(int index, byte[] value, int offset, int length)
        {
            try
            {
                ((KeyMaterial)processor.GetRecipients()[index]).SetData(ByteConverter.CopyRange(value, offset, length));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Converts the text with ByteConverter.FromString, which takes no encoding, whereas
        /// GetCertificateText decodes with the processor's encoding. A round trip through the two
        /// is symmetric only when those conversions agree.
        /// </summary>
        public virtual void SetCertificateText(int index, string value)
        {
            try
            {
                ((KeyMaterial)processor.GetRecipients()[index]).SetData(ByteConverter.FromString(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Read-only accessors like this one have no try block. Any exception from the collection,
        /// the cast or KeyMaterial reaches the caller unwrapped.
        /// </summary>
        public virtual string GetCertificateAlias(int index)
        {
            return ((KeyMaterial)processor.GetRecipients()[index]).GetAlias();
        }

        /// <summary>
        /// The thumbprint can only be read through this class; there is no matching setter.
        /// </summary>
        public virtual string GetCertificateThumbprint(int index)
        {
            return ((KeyMaterial)processor.GetRecipients()[index]).GetThumbprint();
        }

        /// <summary>
        /// Writes to the element that GetRecipients()[index] returns, and wraps any EdiException
        /// from SetAlias.
        /// </summary>
        public virtual void SetCertificateAlias(int index, string value)
        {
            try
            {
                ((KeyMaterial)processor.GetRecipients()[index]).SetAlias(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Subject, issuer, URL, comment, description, the enabled flag, label and owner are
        /// read-only from this class; none of them has a setter.
        /// </summary>
        public virtual string GetCertificateSubject(int index)
        {
            return ((KeyMaterial)processor.GetRecipients()[index]).GetSubject();
        }

        public virtual string GetCertificateIssuer(int index)
        {
            return ((KeyMaterial)processor.GetRecipients()[index]).GetIssuer();
        }

        public virtual string GetCertificateUrl(int index)
        {
            return ((KeyMaterial)processor.GetRecipients()[index]).GetUrl();
        }

        public virtual string GetCertificateComment(int index)
        {
            return ((KeyMaterial)processor.GetRecipients()[index]).GetComment();
        }

        public virtual string GetCertificateDescription(int index)
        {
            return ((KeyMaterial)processor.GetRecipients()[index]).GetDescription();
        }

        /// <summary>
        /// Returns the entry's own enabled flag as a bool, with no conversion.
        /// </summary>
        public virtual bool IsCertificateEnabled(int index)
        {
            return ((KeyMaterial)processor.GetRecipients()[index]).IsEnabled();
        }

        public virtual string GetCertificateLabel(int index)
        {
            return ((KeyMaterial)processor.GetRecipients()[index]).GetLabel();
        }

        public virtual string GetCertificateOwner(int index)
        {
            return ((KeyMaterial)processor.GetRecipients()[index]).GetOwner();
        }

        public virtual string GetCertificateSource(int index)
        {
            return ((KeyMaterial)processor.GetRecipients()[index]).GetSource();
        }

        /// <summary>
        /// Source is one of the entry properties that can be written here, along with data,
        /// content, alias, hint, size, header, extension and flags.
        /// </summary>
        public virtual void SetCertificateSource(int index, string value)
        {
            try
            {
                ((KeyMaterial)processor.GetRecipients()[index]).SetSource(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Position, kind and format can only be read; nothing in this class assigns them.
        /// </summary>
        public virtual int GetCertificatePosition(int index)
        {
            return ((KeyMaterial)processor.GetRecipients()[index]).GetPosition();
        }

        public virtual string GetCertificateKind(int index)
        {
            return ((KeyMaterial)processor.GetRecipients()[index]).GetKind();
        }

        public virtual string GetCertificateFormat(int index)
        {
            return ((KeyMaterial)processor.GetRecipients()[index]).GetFormat();
        }

        /// <summary>
        /// Content is a second byte buffer on each entry, read with GetContent rather than GetData,
        /// and it has its own clone, range and text setters.
        /// </summary>
        public virtual byte[] GetCertificateContent(int index)
        {
            return ((KeyMaterial)processor.GetRecipients()[index]).GetContent();
        }

        /// <summary>
        /// Decodes content with the processor's encoding, just as GetCertificateText does for the
        /// data buffer.
        /// </summary>
        public virtual string GetCertificateContentText(int index)
        {
            try
            {
                return TextCodec2.GetString(((KeyMaterial)processor.GetRecipients()[index]).GetContent(), processor.GetEncoding());
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Follows the same copy-on-set rule as SetCertificateData: a non-null array is cloned, and
        /// null passes through.
        /// </summary>
        public virtual void SetCertificateContent(int index, byte[] value)
        {
            try
            {
                ((KeyMaterial)processor.GetRecipients()[index]).SetContent(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Stores the array built by ByteConverter.CopyRange instead of the caller's array.
        /// </summary>
        public virtual void SetCertificateContentRange(int index, byte[] value, int offset, int length)
        {
            try
            {
                ((KeyMaterial)processor.GetRecipients()[index]).SetContent(ByteConverter.CopyRange(value, offset, length));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Uses ByteConverter.FromString like SetCertificateText, not the processor's encoding.
        /// </summary>
        public virtual void SetCertificateContentText(int index, string value)
        {
            try
            {
                ((KeyMaterial)processor.GetRecipients()[index]).SetContent(ByteConverter.FromString(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The hint is a plain string, read and written without any change in this class.
        /// </summary>
        public virtual string GetCertificateHint(int index)
        {
            return ((KeyMaterial)processor.GetRecipients()[index]).GetHint();
        }

        public virtual void SetCertificateHint(int index, string value)
        {
            try
            {
                ((KeyMaterial)processor.GetRecipients()[index]).SetHint(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The size is returned exactly as the entry stores it. This class never compares it with
        /// the length of the data or content buffers.
        /// </summary>
        public virtual int GetCertificateSize(int index)
        {
            return ((KeyMaterial)processor.GetRecipients()[index]).GetSize();
        }

        /// <summary>
        /// Any int is passed on, including zero and negative values. Whether a value is rejected is
        /// decided by KeyMaterial.SetSize, and a rejection by EdiException surfaces as
        /// ClientException.
        /// </summary>
        public virtual void SetCertificateSize(int index, int value)
        {
            try
            {
                ((KeyMaterial)processor.GetRecipients()[index]).SetSize(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The header has both a getter and a setter; neither one transforms the string.
        /// </summary>
        public virtual string GetCertificateHeader(int index)
        {
            return ((KeyMaterial)processor.GetRecipients()[index]).GetHeader();
        }

        public virtual void SetCertificateHeader(int index, string value)
        {
            try
            {
                ((KeyMaterial)processor.GetRecipients()[index]).SetHeader(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Prefix, suffix, tag, version and identifier are read-only here, while extension and
        /// flags below have setters.
        /// </summary>
        public virtual string GetCertificatePrefix(int index)
        {
            return ((KeyMaterial)processor.GetRecipients()[index]).GetPrefix();
        }

        public virtual string GetCertificateSuffix(int index)
        {
            return ((KeyMaterial)processor.GetRecipients()[index]).GetSuffix();
        }

        public virtual string GetCertificateTag(int index)
        {
            return ((KeyMaterial)processor.GetRecipients()[index]).GetTag();
        }

        public virtual string GetCertificateVersion(int index)
        {
            return ((KeyMaterial)processor.GetRecipients()[index]).GetVersion();
        }

        public virtual string GetCertificateExtension(int index)
        {
            return ((KeyMaterial)processor.GetRecipients()[index]).GetExtension();
        }

        /// <summary>
        /// Wraps any EdiException from SetExtension as ClientException, like the other entry
        /// setters.
        /// </summary>
        public virtual void SetCertificateExtension(int index, string value)
        {
            try
            {
                ((KeyMaterial)processor.GetRecipients()[index]).SetExtension(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Flags come back as a single int with no decoding of individual bits.
        /// </summary>
        public virtual int GetCertificateFlags(int index)
        {
            return ((KeyMaterial)processor.GetRecipients()[index]).GetFlags();
        }

        /// <summary>
        /// The given int replaces the flags as a whole. No bits are merged with the existing value
        /// in this method.
        /// </summary>
        public virtual void SetCertificateFlags(int index, int value)
        {
            try
            {
                ((KeyMaterial)processor.GetRecipients()[index]).SetFlags(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetCertificateIdentifier(int index)
        {
            return ((KeyMaterial)processor.GetRecipients()[index]).GetIdentifier();
        }

        /// <summary>
        /// Reports the processor's prefix-bytes switch, the same flag that SetArmored writes. The
        /// constructor starts it as false.
        /// </summary>
        public virtual bool IsOpen()
        {
            return processor.GetUsesPrefixBytes();
        }

        /// <summary>
        /// Sets the flag that IsOpen reads back.
        /// </summary>
        public virtual void SetArmored(bool value)
        {
            try
            {
                processor.SetUsesPrefixBytes(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the processor's prefix bytes. SetPayload, SetPayloadRange and SetPayloadText all
        /// write this one field, and the constructor starts it as an empty array.
        /// </summary>
        public virtual byte[] GetPayload()
        {
            return processor.GetPrefixBytes();
        }

        /// <summary>
        /// Passes value straight to the processor without the Clone that the entry setters apply.
        /// </summary>
        public virtual void SetPayload(byte[] value)
        {
            try
            {
                processor.SetPrefixBytes(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Only the array built by ByteConverter.CopyRange from the three arguments reaches the
        /// processor.
        /// </summary>
        public virtual void SetPayloadRange(byte[] value, int offset, int length)
        {
            try
            {
                processor.SetPrefixBytes(ByteConverter.CopyRange(value, offset, length));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Encodes the text with the processor's current encoding through TextCodec2, unlike the
        /// entry Text setters, which use ByteConverter.FromString.
        /// </summary>
        public virtual void SetPayloadText(string value)
        {
            try
            {
                processor.SetPrefixBytes(TextCodec2.GetBytes(value, processor.GetEncoding()));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads the processor's detached-content flag, which SetCompressed writes. The constructor
        /// starts it as false.
        /// </summary>
        public virtual bool IsEncrypted()
        {
            return processor.GetDetachedContent();
        }

        public virtual void SetCompressed(bool value)
        {
            try
            {
                processor.SetDetachedContent(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The getter and setter share the processor's encryption algorithm string. It starts as
        /// 3DES, and this class does not validate it.
        /// </summary>
        public virtual string GetAlgorithm()
        {
            return processor.GetEncryptionAlgorithm();
        }

        public virtual void SetAlgorithm(string value)
        {
            try
            {
                processor.SetEncryptionAlgorithm(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the processor's signer mode as an int. The constructor sets it to 1, and either
        /// SetIncludeCertificates overload can change it.
        /// </summary>
        public virtual int GetKeyLength()
        {
            return processor.GetSignerMode();
        }

        /// <summary>
        /// Maps the signer mode to its name: 0 to NONE, 1 to SIGNER_CERTS and 2 to
        /// SIGNER_CERTS_AND_CHAIN. With the constructor's default of 1, the result is SIGNER_CERTS.
        /// </summary>
        public virtual string GetIncludeCertificatesText()
        {
            try
            {
                int mode = GetKeyLength();
                switch (mode)
                {
                    case 0:
                        return "NONE";
                    case 1:
                        return "SIGNER_CERTS";
                    case 2:
                        return "SIGNER_CERTS_AND_CHAIN";
                    // Any other mode, for example 3 or -1 that the processor accepted through
                    // SetIncludeCertificates(int), lands here. The EdiException thrown is caught
                    // just below and rethrown as ClientException.
                    default:
                        throw new EdiException("The Enum value '" + mode + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Performs no range check of its own. If the processor accepts a value outside 0 to 2,
        /// GetIncludeCertificatesText will throw later when it reads that value.
        /// </summary>
        public virtual void SetIncludeCertificates(int value)
        {
            try
            {
                processor.SetSignerMode(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Parses a mode name without regard to case, by upper-casing it, and delegates to the int
        /// overload. For example, signer_certs_and_chain matches SIGNER_CERTS_AND_CHAIN and sets
        /// mode 2.
        /// </summary>
        public virtual void SetIncludeCertificates(string value)
        {
            try
            {
                // Null is rejected before ToUpper, which would otherwise throw
                // NullReferenceException. The null case and the unmatched case both leave through
                // the same EdiException-to-ClientException path.
                if (value == null)
                {
                    throw new EdiException("The Enum string value can't be null.");
                }
                switch (value.ToUpper())
                {
                    case "NONE":
                        // Each match returns right away, so control never reaches the
                        // invalid-value throw below.
                        SetIncludeCertificates(0);
                        return;
                    case "SIGNER_CERTS":
                        SetIncludeCertificates(1);
                        return;
                    case "SIGNER_CERTS_AND_CHAIN":
                        SetIncludeCertificates(2);
                        return;
                }
                // Reached only when no case matched, for example an empty string or a name with
                // surrounding spaces, since the text is not trimmed.
                throw new EdiException("The Enum string value '" + value + "' is invalid.");
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Backed by the processor's input file path, which the constructor starts as an empty
        /// string.
        /// </summary>
        public virtual string GetContentType()
        {
            return processor.GetInputFilePath();
        }

        public virtual void SetContentType(string value)
        {
            try
            {
                processor.SetInputFilePath(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Backed by the processor's input bytes. SetIv, SetIvRange and SetIvText all feed this
        /// same field.
        /// </summary>
        public virtual byte[] GetIv()
        {
            return processor.GetInputBytes();
        }

        public virtual void SetIv(byte[] value)
        {
            try
            {
                processor.SetInputBytes(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Stores the ByteConverter.CopyRange result built from the three arguments as the input
        /// bytes.
        /// </summary>
        public virtual void SetIvRange(byte[] value, int offset, int length)
        {
            try
            {
                processor.SetInputBytes(ByteConverter.CopyRange(value, offset, length));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Encodes with the processor's current encoding, as SetPayloadText does.
        /// </summary>
        public virtual void SetIvText(string value)
        {
            try
            {
                processor.SetInputBytes(TextCodec2.GetBytes(value, processor.GetEncoding()));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Backed by the processor's output file path, which starts as an empty string.
        /// </summary>
        public virtual string GetKeyLabel()
        {
            return processor.GetOutputFilePath();
        }

        public virtual void SetKeyLabel(string value)
        {
            try
            {
                processor.SetOutputFilePath(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Backed by the processor's message format, which the constructor sets to PEM.
        /// </summary>
        public virtual string GetPassphrase()
        {
            return processor.GetMessageFormat();
        }

        public virtual void SetPassphrase(string value)
        {
            try
            {
                processor.SetMessageFormat(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the processor's output bytes. This class has no setter for them, and the
        /// constructor gives them no default.
        /// </summary>
        public virtual byte[] GetSalt()
        {
            return processor.GetOutputBytes();
        }

        /// <summary>
        /// Every accessor whose name starts with Recipient indexes into
        /// processor.GetCertificates(). Otherwise they follow the same pattern as the Certificate
        /// accessors, including the unwrapped KeyMaterial cast.
        /// </summary>
        public virtual string GetRecipientName(int index)
        {
            return ((KeyMaterial)processor.GetCertificates()[index]).GetName();
        }

        /// <summary>
        /// Returns the entry's data array without making a copy in this method.
        /// </summary>
        public virtual byte[] GetRecipientData(int index)
        {
            return ((KeyMaterial)processor.GetCertificates()[index]).GetData();
        }

        /// <summary>
        /// Decodes with the processor's encoding. An EdiException from decoding surfaces as
        /// ClientException.
        /// </summary>
        public virtual string GetRecipientText(int index)
        {
            try
            {
                return TextCodec2.GetString(((KeyMaterial)processor.GetCertificates()[index]).GetData(), processor.GetEncoding());
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Clones a non-null input, so the caller can reuse its array afterwards; null is stored as
        /// null.
        /// </summary>
        public virtual void SetRecipientData(int index, byte[] value)
        {
            try
            {
                ((KeyMaterial)processor.GetCertificates()[index]).SetData(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Stores the ByteConverter.CopyRange result rather than the caller's array.
        /// </summary>
        public virtual void SetRecipientDataRange(int index, byte[] value, int offset, int length)
        {
            try
            {
                ((KeyMaterial)processor.GetCertificates()[index]).SetData(ByteConverter.CopyRange(value, offset, length));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Text goes through ByteConverter.FromString, not the processor's encoding used by
        /// GetRecipientText.
        /// </summary>
        public virtual void SetRecipientText(int index, string value)
        {
            try
            {
                ((KeyMaterial)processor.GetCertificates()[index]).SetData(ByteConverter.FromString(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetRecipientAlias(int index)
        {
            return ((KeyMaterial)processor.GetCertificates()[index]).GetAlias();
        }

        public virtual string GetRecipientThumbprint(int index)
        {
            return ((KeyMaterial)processor.GetCertificates()[index]).GetThumbprint();
        }

        /// <summary>
        /// The alias can be written, but the thumbprint above cannot.
        /// </summary>
        public virtual void SetRecipientAlias(int index, string value)
        {
            try
            {
                ((KeyMaterial)processor.GetCertificates()[index]).SetAlias(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Subject through owner are read-only, matching the Certificate group.
        /// </summary>
        public virtual string GetRecipientSubject(int index)
        {
            return ((KeyMaterial)processor.GetCertificates()[index]).GetSubject();
        }

        public virtual string GetRecipientIssuer(int index)
        {
            return ((KeyMaterial)processor.GetCertificates()[index]).GetIssuer();
        }

        public virtual string GetRecipientUrl(int index)
        {
            return ((KeyMaterial)processor.GetCertificates()[index]).GetUrl();
        }

        public virtual string GetRecipientComment(int index)
        {
            return ((KeyMaterial)processor.GetCertificates()[index]).GetComment();
        }

        public virtual string GetRecipientDescription(int index)
        {
            return ((KeyMaterial)processor.GetCertificates()[index]).GetDescription();
        }

        public virtual bool IsRecipientEnabled(int index)
        {
            return ((KeyMaterial)processor.GetCertificates()[index]).IsEnabled();
        }

        public virtual string GetRecipientLabel(int index)
        {
            return ((KeyMaterial)processor.GetCertificates()[index]).GetLabel();
        }

        public virtual string GetRecipientOwner(int index)
        {
            return ((KeyMaterial)processor.GetCertificates()[index]).GetOwner();
        }

        public virtual string GetRecipientSource(int index)
        {
            return ((KeyMaterial)processor.GetCertificates()[index]).GetSource();
        }

        /// <summary>
        /// Source is writable, and an EdiException from SetSource is wrapped.
        /// </summary>
        public virtual void SetRecipientSource(int index, string value)
        {
            try
            {
                ((KeyMaterial)processor.GetCertificates()[index]).SetSource(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Position, kind and format have no setters in this group either.
        /// </summary>
        public virtual int GetRecipientPosition(int index)
        {
            return ((KeyMaterial)processor.GetCertificates()[index]).GetPosition();
        }

        public virtual string GetRecipientKind(int index)
        {
            return ((KeyMaterial)processor.GetCertificates()[index]).GetKind();
        }

        public virtual string GetRecipientFormat(int index)
        {
            return ((KeyMaterial)processor.GetCertificates()[index]).GetFormat();
        }

        /// <summary>
        /// The content-buffer accessors mirror the data-buffer ones: the getters make no copy, the
        /// array setter clones, and the text setter uses FromString.
        /// </summary>
        public virtual byte[] GetRecipientContent(int index)
        {
            return ((KeyMaterial)processor.GetCertificates()[index]).GetContent();
        }

        /// <summary>
        /// Decodes the content buffer with the processor's encoding.
        /// </summary>
        public virtual string GetRecipientContentText(int index)
        {
            try
            {
                return TextCodec2.GetString(((KeyMaterial)processor.GetCertificates()[index]).GetContent(), processor.GetEncoding());
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Clones non-null content before storing it.
        /// </summary>
        public virtual void SetRecipientContent(int index, byte[] value)
        {
            try
            {
                ((KeyMaterial)processor.GetCertificates()[index]).SetContent(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void SetRecipientContentRange(int index, byte[] value, int offset, int length)
        {
            try
            {
                ((KeyMaterial)processor.GetCertificates()[index]).SetContent(ByteConverter.CopyRange(value, offset, length));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Uses ByteConverter.FromString, not the processor's encoding.
        /// </summary>
        public virtual void SetRecipientContentText(int index, string value)
        {
            try
            {
                ((KeyMaterial)processor.GetCertificates()[index]).SetContent(ByteConverter.FromString(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetRecipientHint(int index)
        {
            return ((KeyMaterial)processor.GetCertificates()[index]).GetHint();
        }

        public virtual void SetRecipientHint(int index, string value)
        {
            try
            {
                ((KeyMaterial)processor.GetCertificates()[index]).SetHint(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Size is read as stored and is not tied to any buffer length here.
        /// </summary>
        public virtual int GetRecipientSize(int index)
        {
            return ((KeyMaterial)processor.GetCertificates()[index]).GetSize();
        }

        /// <summary>
        /// Passes any int to SetSize and wraps a rejection by EdiException as ClientException.
        /// </summary>
        public virtual void SetRecipientSize(int index, int value)
        {
            try
            {
                ((KeyMaterial)processor.GetCertificates()[index]).SetSize(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetRecipientHeader(int index)
        {
            return ((KeyMaterial)processor.GetCertificates()[index]).GetHeader();
        }

        public virtual void SetRecipientHeader(int index, string value)
        {
            try
            {
                ((KeyMaterial)processor.GetCertificates()[index]).SetHeader(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Prefix, suffix, tag, version and identifier stay read-only, as in the Certificate group.
        /// </summary>
        public virtual string GetRecipientPrefix(int index)
        {
            return ((KeyMaterial)processor.GetCertificates()[index]).GetPrefix();
        }

        public virtual string GetRecipientSuffix(int index)
        {
            return ((KeyMaterial)processor.GetCertificates()[index]).GetSuffix();
        }

        public virtual string GetRecipientTag(int index)
        {
            return ((KeyMaterial)processor.GetCertificates()[index]).GetTag();
        }

        public virtual string GetRecipientVersion(int index)
        {
            return ((KeyMaterial)processor.GetCertificates()[index]).GetVersion();
        }

        public virtual string GetRecipientExtension(int index)
        {
            return ((KeyMaterial)processor.GetCertificates()[index]).GetExtension();
        }

        public virtual void SetRecipientExtension(int index, string value)
        {
            try
            {
                ((KeyMaterial)processor.GetCertificates()[index]).SetExtension(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual int GetRecipientFlags(int index)
        {
            return ((KeyMaterial)processor.GetCertificates()[index]).GetFlags();
        }

        /// <summary>
        /// Replaces the flags with the given int, with no merging of bits.
        /// </summary>
        public virtual void SetRecipientFlags(int index, int value)
        {
            try
            {
                ((KeyMaterial)processor.GetCertificates()[index]).SetFlags(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetRecipientIdentifier(int index)
        {
            return ((KeyMaterial)processor.GetCertificates()[index]).GetIdentifier();
        }

        /// <summary>
        /// Reads the processor's signer key hash, which starts as SHA256. SetHashAlgorithm passes
        /// any string on unchanged.
        /// </summary>
        public virtual string GetHashAlgorithm()
        {
            return processor.GetSignerKeyHash();
        }

        public virtual void SetHashAlgorithm(string value)
        {
            try
            {
                processor.SetSignerKeyHash(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Every accessor whose name starts with Signer indexes into
        /// processor.GetOutputCertificates(), the third collection. They use the same KeyMaterial
        /// cast and the same wrapping rules as the other two groups.
        /// </summary>
        public virtual string GetSignerName(int index)
        {
            return ((KeyMaterial)processor.GetOutputCertificates()[index]).GetName();
        }

        /// <summary>
        /// Returns the entry's data array with no copy made here.
        /// </summary>
        public virtual byte[] GetSignerData(int index)
        {
            return ((KeyMaterial)processor.GetOutputCertificates()[index]).GetData();
        }

        /// <summary>
        /// Decodes the data bytes with the processor's encoding.
        /// </summary>
        public virtual string GetSignerText(int index)
        {
            try
            {
                return TextCodec2.GetString(((KeyMaterial)processor.GetOutputCertificates()[index]).GetData(), processor.GetEncoding());
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Clones a non-null input before storing it.
        /// </summary>
        public virtual void SetSignerData(int index, byte[] value)
        {
            try
            {
                ((KeyMaterial)processor.GetOutputCertificates()[index]).SetData(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Stores the ByteConverter.CopyRange result.
        /// </summary>
        public virtual void SetSignerDataRange(int index, byte[] value, int offset, int length)
        {
            try
            {
                ((KeyMaterial)processor.GetOutputCertificates()[index]).SetData(ByteConverter.CopyRange(value, offset, length));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Text is converted by ByteConverter.FromString, not by the processor's encoding.
        /// </summary>
        public virtual void SetSignerText(int index, string value)
        {
            try
            {
                ((KeyMaterial)processor.GetOutputCertificates()[index]).SetData(ByteConverter.FromString(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetSignerAlias(int index)
        {
            return ((KeyMaterial)processor.GetOutputCertificates()[index]).GetAlias();
        }

        public virtual string GetSignerThumbprint(int index)
        {
            return ((KeyMaterial)processor.GetOutputCertificates()[index]).GetThumbprint();
        }

        /// <summary>
        /// Alias is writable in this group as well.
        /// </summary>
        public virtual void SetSignerAlias(int index, string value)
        {
            try
            {
                ((KeyMaterial)processor.GetOutputCertificates()[index]).SetAlias(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Subject through owner have getters only.
        /// </summary>
        public virtual string GetSignerSubject(int index)
        {
            return ((KeyMaterial)processor.GetOutputCertificates()[index]).GetSubject();
        }

        public virtual string GetSignerIssuer(int index)
        {
            return ((KeyMaterial)processor.GetOutputCertificates()[index]).GetIssuer();
        }

        public virtual string GetSignerUrl(int index)
        {
            return ((KeyMaterial)processor.GetOutputCertificates()[index]).GetUrl();
        }

        public virtual string GetSignerComment(int index)
        {
            return ((KeyMaterial)processor.GetOutputCertificates()[index]).GetComment();
        }

        public virtual string GetSignerDescription(int index)
        {
            return ((KeyMaterial)processor.GetOutputCertificates()[index]).GetDescription();
        }

        public virtual bool IsSignerEnabled(int index)
        {
            return ((KeyMaterial)processor.GetOutputCertificates()[index]).IsEnabled();
        }

        public virtual string GetSignerLabel(int index)
        {
            return ((KeyMaterial)processor.GetOutputCertificates()[index]).GetLabel();
        }

        public virtual string GetSignerOwner(int index)
        {
            return ((KeyMaterial)processor.GetOutputCertificates()[index]).GetOwner();
        }

        public virtual string GetSignerSource(int index)
        {
            return ((KeyMaterial)processor.GetOutputCertificates()[index]).GetSource();
        }

        /// <summary>
        /// Wraps any EdiException from SetSource.
        /// </summary>
        public virtual void SetSignerSource(int index, string value)
        {
            try
            {
                ((KeyMaterial)processor.GetOutputCertificates()[index]).SetSource(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual int GetSignerPosition(int index)
        {
            return ((KeyMaterial)processor.GetOutputCertificates()[index]).GetPosition();
        }

        public virtual string GetSignerKind(int index)
        {
            return ((KeyMaterial)processor.GetOutputCertificates()[index]).GetKind();
        }

        public virtual string GetSignerFormat(int index)
        {
            return ((KeyMaterial)processor.GetOutputCertificates()[index]).GetFormat();
        }

        /// <summary>
        /// Content getters return the buffer as GetContent provides it.
        /// </summary>
        public virtual byte[] GetSignerContent(int index)
        {
            return ((KeyMaterial)processor.GetOutputCertificates()[index]).GetContent();
        }

        public virtual string GetSignerContentText(int index)
        {
            try
            {
                return TextCodec2.GetString(((KeyMaterial)processor.GetOutputCertificates()[index]).GetContent(), processor.GetEncoding());
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Clones non-null content.
        /// </summary>
        public virtual void SetSignerContent(int index, byte[] value)
        {
            try
            {
                ((KeyMaterial)processor.GetOutputCertificates()[index]).SetContent(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void SetSignerContentRange(int index, byte[] value, int offset, int length)
        {
            try
            {
                ((KeyMaterial)processor.GetOutputCertificates()[index]).SetContent(ByteConverter.CopyRange(value, offset, length));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Uses FromString for the content text.
        /// </summary>
        public virtual void SetSignerContentText(int index, string value)
        {
            try
            {
                ((KeyMaterial)processor.GetOutputCertificates()[index]).SetContent(ByteConverter.FromString(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetSignerHint(int index)
        {
            return ((KeyMaterial)processor.GetOutputCertificates()[index]).GetHint();
        }

        public virtual void SetSignerHint(int index, string value)
        {
            try
            {
                ((KeyMaterial)processor.GetOutputCertificates()[index]).SetHint(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Size is independent of the buffer lengths here.
        /// </summary>
        public virtual int GetSignerSize(int index)
        {
            return ((KeyMaterial)processor.GetOutputCertificates()[index]).GetSize();
        }

        public virtual void SetSignerSize(int index, int value)
        {
            try
            {
                ((KeyMaterial)processor.GetOutputCertificates()[index]).SetSize(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetSignerHeader(int index)
        {
            return ((KeyMaterial)processor.GetOutputCertificates()[index]).GetHeader();
        }

        public virtual void SetSignerHeader(int index, string value)
        {
            try
            {
                ((KeyMaterial)processor.GetOutputCertificates()[index]).SetHeader(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Prefix, suffix, tag, version and identifier are read-only.
        /// </summary>
        public virtual string GetSignerPrefix(int index)
        {
            return ((KeyMaterial)processor.GetOutputCertificates()[index]).GetPrefix();
        }

        public virtual string GetSignerSuffix(int index)
        {
            return ((KeyMaterial)processor.GetOutputCertificates()[index]).GetSuffix();
        }

        public virtual string GetSignerTag(int index)
        {
            return ((KeyMaterial)processor.GetOutputCertificates()[index]).GetTag();
        }

        public virtual string GetSignerVersion(int index)
        {
            return ((KeyMaterial)processor.GetOutputCertificates()[index]).GetVersion();
        }

        public virtual string GetSignerExtension(int index)
        {
            return ((KeyMaterial)processor.GetOutputCertificates()[index]).GetExtension();
        }

        public virtual void SetSignerExtension(int index, string value)
        {
            try
            {
                ((KeyMaterial)processor.GetOutputCertificates()[index]).SetExtension(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual int GetSignerFlags(int index)
        {
            return ((KeyMaterial)processor.GetOutputCertificates()[index]).GetFlags();
        }

        /// <summary>
        /// Replaces the flags as a whole.
        /// </summary>
        public virtual void SetSignerFlags(int index, int value)
        {
            try
            {
                ((KeyMaterial)processor.GetOutputCertificates()[index]).SetFlags(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetSignerIdentifier(int index)
        {
            return ((KeyMaterial)processor.GetOutputCertificates()[index]).GetIdentifier();
        }

        /// <summary>
        /// Reads the processor's include-certificates boolean, which SetDetached writes. It is
        /// separate from the int signer mode exposed by GetKeyLength and SetIncludeCertificates.
        /// </summary>
        public virtual bool IsSigned()
        {
            return processor.GetIncludeCertificates();
        }

        /// <summary>
        /// Writes the boolean that IsSigned reads back; the constructor starts it as false.
        /// </summary>
        public virtual void SetDetached(bool value)
        {
            try
            {
                processor.SetIncludeCertificates(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads the processor's streaming-mode flag, which SetEmbedded writes and the constructor
        /// starts as false.
        /// </summary>
        public virtual bool IsVerified()
        {
            return processor.GetStreamingMode();
        }

        public virtual void SetEmbedded(bool value)
        {
            try
            {
                processor.SetStreamingMode(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Adds one entry through processor.AddRecipient, passing all four arguments unchanged.
        /// This method does not decide which collection grows or how kind is interpreted.
        /// </summary>
        public virtual void AddEntry(int kind, string name, string value, string extra)
        {
            try
            {
                processor.AddRecipient(kind, name, value, extra);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Passes the byte array to processor.AddCertificate without cloning it.
        /// </summary>
        public virtual void SetCustomHeader(byte[] value)
        {
            try
            {
                processor.AddCertificate(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The only operation here that takes input and returns a value. It forwards the string to
        /// processor.DecryptString and returns that result.
        /// </summary>
        public virtual string DecryptString(string value)
        {
            try
            {
                return processor.DecryptString(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Runs processor.Decrypt on whatever configuration the setters have stored. Like the
        /// operations below, it takes no arguments, and it wraps a failure as ClientException.
        /// </summary>
        public virtual void ResetState()
        {
            try
            {
                processor.Decrypt();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Runs processor.DecryptAndVerify against the current processor state.
        /// </summary>
        public virtual void StartProcessing()
        {
            try
            {
                processor.DecryptAndVerify();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Runs processor.Encrypt against the current processor state.
        /// </summary>
        public virtual void FinishProcessing()
        {
            try
            {
                processor.Encrypt();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Runs processor.Unwrap against the current processor state.
        /// </summary>
        public virtual void FlushBuffers()
        {
            try
            {
                processor.Unwrap();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Runs processor.Inspect against the current processor state.
        /// </summary>
        public virtual void CommitSignatures()
        {
            try
            {
                processor.Inspect();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Calls processor.Reset but keeps the same processor object, unlike Dispose, which
        /// releases it.
        /// </summary>
        public virtual void CloseStream()
        {
            try
            {
                processor.Reset();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The cast to NativeStream means a Stream of any other type throws InvalidCastException,
        /// which this catch does not handle. A null stream passes the cast unchanged.
        /// </summary>
        public virtual void ReadFrom(Stream stream)
        {
            try
            {
                processor.SetInputStream((NativeStream)stream);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Uses the same NativeStream cast rule as ReadFrom, for the output side.
        /// </summary>
        public virtual void WriteTo(Stream stream)
        {
            try
            {
                processor.SetOutputStream((NativeStream)stream);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Runs processor.Sign against the current processor state.
        /// </summary>
        public virtual void ApplyRecipients()
        {
            try
            {
                processor.Sign();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Runs processor.EncryptAndSign against the current processor state.
        /// </summary>
        public virtual void ExtractContent()
        {
            try
            {
                processor.EncryptAndSign();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Runs processor.Verify; a failure that arrives as EdiException is wrapped as
        /// ClientException.
        /// </summary>
        public virtual void CheckStatus()
        {
            try
            {
                processor.Verify();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Forwards to OnAttribute when a listener was supplied. With none, the call is silently
        /// dropped.
        /// </summary>
        public virtual void NotifyAttribute(int code, string message)
        {
            if (listener != null)
            {
                listener.OnAttribute(code, message);
            }
        }

        /// <summary>
        /// Forwards the code, name and value to OnAttributeValue only when a listener exists.
        /// </summary>
        public virtual void NotifyAttributeValue(int code, string name, string value)
        {
            if (listener != null)
            {
                listener.OnAttributeValue(code, name, value);
            }
        }

        /// <summary>
        /// Forwards the four strings, in order, to OnRecord when a listener exists.
        /// </summary>
        public virtual void NotifyRecord(string first, string second, string third, string fourth)
        {
            if (listener != null)
            {
                listener.OnRecord(first, second, third, fourth);
            }
        }

        /// <summary>
        /// Passes the byte array to the listener as it is, without copying, and does nothing when
        /// there is no listener.
        /// </summary>
        public virtual void NotifyRecordData(string first, string second, string third, byte[] data)
        {
            if (listener != null)
            {
                listener.OnRecordData(first, second, third, data);
            }
        }
    }
}
