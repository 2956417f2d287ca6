/*
 * Defines BER node types for signed-data structures, signer and digest records, certificate parts,
 * general names and RSA and elliptic-curve key structures. Each type can encode itself into a
 * BerWriter, and most can also decode from a byte array. Most Encode methods work the same way:
 * children write into a fresh BerWriter, ApplyTag wraps that content under the node's tag, and the
 * result is appended to the caller's writer. Decoding walks the children in a fixed order while
 * advancing an offset. The signed-data and signer classes skip children that are already complete
 * and return early at the first incomplete one, so a later call can continue. Optional fields are
 * found by peeking at the next tag once, and a flag records that the check was made; SEQUENCE OF
 * classes create each element through CreateElement.
 */
using System;
using System.Data;
using System.Data.Odbc;
using System.Xml.Xsl;
using System.Data.Common;

namespace DataProvider {
    /// <summary>
    /// A CHOICE between two alternatives, picked by the first tag byte. A byte of 160 (context [0],
    /// constructed) selects a SignerInfosSet in ExtendedCertificate, and 48 (SEQUENCE) selects a
    /// SignerInfo2 in Certificate. A decode creates only the chosen field and leaves the other
    /// null.
    /// </summary>
    internal sealed class ExtendedCertificateOrCertificate : BerChoice {
        internal SignerInfo2 Certificate = null;

        internal SignerInfosSet ExtendedCertificate = null;

        /// <summary>
        /// Collects the input bytes seen by Decode, so GetEncoded can return the encoding as it was
        /// received rather than a re-encoding.
        /// </summary>
        internal ByteBuffer EncodingBuffer = new ByteBuffer(0);

        /// <summary>
        /// Set once the first tag has been read. Later Decode calls with more data keep feeding the
        /// same alternative instead of peeking again.
        /// </summary>
        private bool choiceSelected = false;

        public ExtendedCertificateOrCertificate() {
        }

        /// <summary>
        /// Writes only the chosen alternative and adds no tag of its own. If both fields are set,
        /// Certificate is written and ExtendedCertificate is ignored.
        /// </summary>
        public override void Encode(BerWriter writer) {
            if (Certificate == null && ExtendedCertificate == null) {
                throw new ArchiveException(226, "None of the choices were specified in ExtendedCertificateOrCertificate.");
            }
            if (Certificate != null) {
                Certificate.Encode(writer);
            } else if (ExtendedCertificate != null) {
                ExtendedCertificate.Encode(writer);
            }
        }

        /// <summary>
        /// Overrides Decode as a whole rather than DecodeContent, because a CHOICE has no header of
        /// its own. Header length, content length and completion are copied from the selected child
        /// after it decodes.
        /// </summary>
        public override int Decode(byte[] data, int offset) {
            if (IsComplete) {
                return offset;
            }
            int start = offset;
            if (Certificate != null && Certificate.IsComplete) {
                Certificate = null;
            }
            if (ExtendedCertificate != null && ExtendedCertificate.IsComplete) {
                ExtendedCertificate = null;
            }
            if (!choiceSelected) {
                // With no byte to peek at, no alternative can be chosen yet. The call returns the
                // same offset and the choice is made on a later call.
                if (offset >= data.Length) {
                    EncodingBuffer.AppendRange(data, start, offset);
                    return offset;
                }
                // For example, a first byte of 160 selects ExtendedCertificate, 48 selects
                // Certificate, and any other byte, such as 2, throws error 222.
                if (PeekTag(data, offset) == 160) {
                    ExtendedCertificate = new SignerInfosSet();
                    choiceSelected = true;
                } else if (PeekTag(data, offset) == 48) {
                    Certificate = new SignerInfo2();
                    choiceSelected = true;
                } else {
                    throw new ArchiveException(222, "Unrecognized ASN type found in ExtendedCertificateOrCertificate.");
                }
            }
            if (ExtendedCertificate != null) {
                offset = ExtendedCertificate.Decode(data, offset);
                // The CHOICE takes its lengths and completion from the chosen child, so callers
                // see this node as if it were that child.
                HeaderLength = ExtendedCertificate.HeaderLength;
                ContentLength = ExtendedCertificate.ContentLength;
                IsComplete = ExtendedCertificate.IsComplete;
            } else if (Certificate != null) {
                offset = Certificate.Decode(data, offset);
                HeaderLength = Certificate.HeaderLength;
                ContentLength = Certificate.ContentLength;
                IsComplete = Certificate.IsComplete;
            }
            // Buffers input using start and the returned offset as the range bounds. This includes
            // partial progress, so repeated calls build up the received encoding.
            EncodingBuffer.AppendRange(data, start, offset);
            return offset;
        }

        /// <summary>
        /// Returns the buffered input once decoding has finished and something was buffered. An
        /// instance built for encoding, or one still incomplete, falls back to base.ToBytes().
        /// </summary>
        public byte[] GetEncoded() {
            if (IsComplete && EncodingBuffer.Length() > 0) {
                return EncodingBuffer.ToArray();
            }
            return base.ToBytes();
        }
    }

    /// <summary>
    /// SET OF choice elements. The constructor sets 49, the universal constructed SET tag;
    /// SignedData replaces it with 160.
    /// </summary>
    internal sealed class ExtendedCertificatesAndCertificates : BerSequenceOf {
        public ExtendedCertificatesAndCertificates() {
            Tag = 49;
        }

        /// <summary>
        /// Elements are encoded in list order into one buffer, and the buffer is wrapped once in
        /// this node's tag. With zero elements the loop writes nothing and only the wrapper is
        /// applied.
        /// </summary>
        public override void Encode(BerWriter writer) {
            BerWriter content = new BerWriter();
            for (int index = 0; index < Elements.Count; index++) {
                if (!(Elements[index] is BerNode)) {
                    throw new ArchiveException(222, "Type validation error in ExtendedCertificatesAndCertificates.");
                }
                ((ExtendedCertificateOrCertificate)Elements[index]).Encode(content);
            }
            // ApplyTag wraps everything collected in content under Tag, so a changed Tag, such as
            // the 160 set by SignedData, takes effect here.
            content.ApplyTag(Tag);
            writer.Append(content.ToArray());
        }

        /// <summary>
        /// Factory for this collection's element type. Each new element starts with its CHOICE
        /// unselected.
        /// </summary>
        protected internal override BerNode CreateElement() {
            BerNode element = new ExtendedCertificateOrCertificate();
            return element;
        }
    }

    internal sealed class DigestAlgorithmIdentifier2 : AlgorithmIdentifier {
        public DigestAlgorithmIdentifier2() {
        }
    }

    /// <summary>
    /// SET OF digest algorithm identifiers. Encode throws error 222 for any element that is not a
    /// DigestAlgorithmIdentifier2, so elements must be added as that exact type.
    /// </summary>
    internal sealed class DigestAlgorithmIdentifiers : BerSequenceOf {
        public DigestAlgorithmIdentifiers() {
            Tag = 49;
        }

        public override void Encode(BerWriter writer) {
            BerWriter content = new BerWriter();
            for (int index = 0; index < Elements.Count; index++) {
                if (!(Elements[index] is DigestAlgorithmIdentifier2)) {
                    throw new ArchiveException(222, "Type validation error in DigestAlgorithmIdentifiers.");
                }
                ((DigestAlgorithmIdentifier2)Elements[index]).Encode(content);
            }
            content.ApplyTag(Tag);
            writer.Append(content.ToArray());
        }

        protected internal override BerNode CreateElement() {
            BerNode element = new DigestAlgorithmIdentifier2();
            return element;
        }
    }

    internal sealed class SignatureValue : BerPrimitive {
        public SignatureValue() {
        }
    }

    /// <summary>
    /// One signer entry, in this order: version, a signer identifier chosen by version, digest
    /// algorithm, optional [0] signed attributes, signature algorithm, signature, and optional [1]
    /// unsigned attributes. Both optional parts start absent. They become present only through the
    /// tag checks in DecodeContent or through a caller.
    /// </summary>
    internal sealed class SignerInfo : BerNode {
        internal VersionInteger Version = new VersionInteger();

        internal DigestAlgorithmSet IssuerAndSerialNumber = new DigestAlgorithmSet();

        internal ContentInfo SubjectKeyIdentifier = new ContentInfo();

        internal DigestAlgorithmIdentifier2 DigestAlgorithm = new DigestAlgorithmIdentifier2();

        internal ExplicitBoolean SignedAttributes = new ExplicitBoolean();

        internal AlgorithmIdentifier SignatureAlgorithm = new DigestAlgorithmIdentifier2();

        internal SignatureValue Signature = new SignatureValue();

        internal ImplicitBoolean UnsignedAttributes = new ImplicitBoolean();

        /// <summary>
        /// Records that the presence of the signed attributes has been decided, so the peek happens
        /// once per instance even across resumed decodes.
        /// </summary>
        private bool signedAttrsChecked = false;

        private bool unsignedAttrsChecked = false;

        /// <summary>
        /// Tags 160 and 161 are context-specific constructed [0] and [1], the tags that the two
        /// presence checks test for.
        /// </summary>
        public SignerInfo() {
            Tag = 48;
            SignedAttributes.SetPresent(false);
            UnsignedAttributes.SetPresent(false);
            SignedAttributes.Tag = 160;
            UnsignedAttributes.Tag = 161;
        }

        /// <summary>
        /// Version picks the identifier. A version of 1 writes IssuerAndSerialNumber, 3 writes
        /// SubjectKeyIdentifier re-tagged 128 (context [0], primitive), and any other value writes
        /// neither, although DecodeContent throws on such a version. The optional attributes are
        /// re-tagged just before writing, so their output tag is fixed whatever Tag was set
        /// earlier.
        /// </summary>
        public override void Encode(BerWriter writer) {
            BerWriter content = new BerWriter();
            Version.Encode(content);
            if (Version.Value == 1) {
                IssuerAndSerialNumber.Encode(content);
            } else if (Version.Value == 3) {
                SubjectKeyIdentifier.Tag = 128;
                SubjectKeyIdentifier.Encode(content);
            }
            DigestAlgorithm.Encode(content);
            if (SignedAttributes.IsPresent()) {
                SignedAttributes.SetTag(160);
                SignedAttributes.Encode(content);
            }
            SignatureAlgorithm.Encode(content);
            Signature.Encode(content);
            if (UnsignedAttributes.IsPresent()) {
                UnsignedAttributes.SetTag(161);
                UnsignedAttributes.Encode(content);
            }
            content.ApplyTag(Tag);
            writer.Append(content.ToArray());
        }

        /// <summary>
        /// Decodes the fields in order. Each IsComplete guard lets a later call, after an early
        /// return, skip the fields already finished. Every early return hands back the offset
        /// reached, so the caller knows how much input was consumed.
        /// </summary>
        protected internal override int DecodeContent(byte[] data, int offset) {
            if (!Version.IsComplete) {
                offset = Version.Decode(data, offset);
                if (!Version.IsComplete) {
                    return offset;
                }
            }
            // For example, version 1 reads IssuerAndSerialNumber next, version 3 reads
            // SubjectKeyIdentifier, and version 2 throws error 446 before any further field is
            // read.
            if (Version.Value == 1) {
                if (!IssuerAndSerialNumber.IsComplete) {
                    offset = IssuerAndSerialNumber.Decode(data, offset);
                    if (!IssuerAndSerialNumber.IsComplete) {
                        return offset;
                    }
                }
            } else if (Version.Value == 3) {
                if (!SubjectKeyIdentifier.IsComplete) {
                    offset = SubjectKeyIdentifier.Decode(data, offset);
                    if (!SubjectKeyIdentifier.IsComplete) {
                        return offset;
                    }
                }
            } else {
                throw new ArchiveException(446, "not supported version number");
            }
            if (!DigestAlgorithm.IsComplete) {
                offset = DigestAlgorithm.Decode(data, offset);
                if (!DigestAlgorithm.IsComplete) {
                    return offset;
                }
            }
            // The signed-attributes check needs one byte to peek at. At the end of data the call
            // returns, and the check runs when more bytes arrive.
            if (!signedAttrsChecked) {
                if (offset >= data.Length) {
                    return offset;
                }
                CheckSignedAttrsTag(data, offset);
            }
            // Signed attributes are decoded only when the peek found 160; otherwise decoding moves
            // straight to the signature algorithm.
            if (SignedAttributes.IsPresent() && !SignedAttributes.IsComplete) {
                offset = SignedAttributes.Decode(data, offset);
                if (!SignedAttributes.IsComplete) {
                    return offset;
                }
            }
            if (!SignatureAlgorithm.IsComplete) {
                offset = SignatureAlgorithm.Decode(data, offset);
                if (!SignatureAlgorithm.IsComplete) {
                    return offset;
                }
            }
            if (!Signature.IsComplete) {
                offset = Signature.Decode(data, offset);
                if (!Signature.IsComplete) {
                    return offset;
                }
            }
            // Unsigned attributes are the last field and optional. Running out of data here skips
            // them and finishes decoding, leaving unsignedAttrsChecked false.
            if (offset < data.Length) {
                if (!unsignedAttrsChecked) {
                    CheckUnsignedAttrsTag(data, offset);
                }
                if (UnsignedAttributes.IsPresent() && !UnsignedAttributes.IsComplete) {
                    offset = UnsignedAttributes.Decode(data, offset);
                    if (!UnsignedAttributes.IsComplete) {
                        return offset;
                    }
                }
            }
            return FinishDecode(data, offset);
        }

        /// <summary>
        /// Only an exact 160 marks the signed attributes present, and setting signedAttrsChecked
        /// fixes that result.
        /// </summary>
        protected internal void CheckSignedAttrsTag(byte[] data, int offset) {
            if (PeekTag(data, offset) == 160) {
                SignedAttributes.SetPresent(true);
            } else {
                SignedAttributes.SetPresent(false);
            }
            signedAttrsChecked = true;
        }

        /// <summary>
        /// Tests with a mask rather than equality: any tag with bits 128 and 32 both set counts as
        /// present. So 161 matches, and so would 160 or 191.
        /// </summary>
        protected internal void CheckUnsignedAttrsTag(byte[] data, int offset) {
            if ((PeekTag(data, offset) & 160) == 160) {
                UnsignedAttributes.SetPresent(true);
            } else {
                UnsignedAttributes.SetPresent(false);
            }
            unsignedAttrsChecked = true;
        }
    }

    /// <summary>
    /// SET OF SignerInfo. Encode throws error 222 for any element of another type.
    /// </summary>
    internal sealed class SignerInfos : BerSequenceOf {
        public SignerInfos() {
            Tag = 49;
        }

        public override void Encode(BerWriter writer) {
            BerWriter content = new BerWriter();
            for (int index = 0; index < Elements.Count; index++) {
                if (!(Elements[index] is SignerInfo)) {
                    throw new ArchiveException(222, "Type validation error in SignerInfos.");
                }
                ((SignerInfo)Elements[index]).Encode(content);
            }
            content.ApplyTag(Tag);
            writer.Append(content.ToArray());
        }

        protected internal override BerNode CreateElement() {
            BerNode element = new SignerInfo();
            return element;
        }
    }

    /// <summary>
    /// The signed structure, in this order: version, digest algorithms, content info, optional [0]
    /// certificates, optional [1] CRLs, and signer infos. Presence of each optional part is decided
    /// once from the next tag, using the two flags below.
    /// </summary>
    internal sealed class SignedData : BerNode {
        internal VersionInteger Version = new VersionInteger();

        internal DigestAlgorithmIdentifiers DigestAlgorithms = new DigestAlgorithmIdentifiers();

        /// <summary>
        /// The second constructor replaces this with a decoder bound to the given sink.
        /// </summary>
        internal ContentInfoDecoder ContentInfo = new ContentInfoDecoder();

        internal ExtendedCertificatesAndCertificates Certificates = new ExtendedCertificatesAndCertificates();

        internal ImplicitBoolean Crls = new ImplicitBoolean();

        internal SignerInfos SignerInfos = new SignerInfos();

        private bool certificatesChecked = false;

        private bool crlsChecked = false;

        public SignedData() {
            Tag = 48;
            Version.Value = 1;
            // Certificates is an implicitly tagged set: the SET tag 49 from its own constructor is
            // replaced here by 160 ([0] constructed).
            Certificates.Tag = 160;
            Crls.SetPresent(false);
        }

        /// <summary>
        /// Same setup as the parameterless constructor, except that the content info decoder is
        /// built with the given sink.
        /// </summary>
        public SignedData(OutputSink sink) {
            ContentInfo = new ContentInfoDecoder(sink);
            Tag = 48;
            Version.Value = 1;
            Certificates.Tag = 160;
            Crls.SetPresent(false);
        }

        /// <summary>
        /// Certificates and CRLs are written only when marked present, and each is re-tagged first
        /// so its implicit tag is fixed at 160 or 161.
        /// </summary>
        public override void Encode(BerWriter writer) {
            BerWriter content = new BerWriter();
            // Encoding writes the version as decoded or set; new instances start at version 1.
            Version.Encode(content);
            DigestAlgorithms.Encode(content);
            ContentInfo.Encode(content);
            if (Certificates.IsPresent()) {
                Certificates.SetTag(160);
                Certificates.Encode(content);
            }
            if (Crls.IsPresent()) {
                Crls.SetTag(161);
                Crls.Encode(content);
            }
            SignerInfos.Encode(content);
            content.ApplyTag(Tag);
            writer.Append(content.ToArray());
        }

        /// <summary>
        /// Decodes the fields in declaration order with the same resume pattern as SignerInfo:
        /// finished fields are skipped, and an incomplete one ends the call at the offset it
        /// reached.
        /// </summary>
        protected internal override int DecodeContent(byte[] data, int offset) {
            if (!Version.IsComplete) {
                offset = Version.Decode(data, offset);
                if (!Version.IsComplete) {
                    return offset;
                }
            }
            if (!DigestAlgorithms.IsComplete) {
                offset = DigestAlgorithms.Decode(data, offset);
                if (!DigestAlgorithms.IsComplete) {
                    return offset;
                }
            }
            if (!ContentInfo.IsComplete) {
                offset = ContentInfo.Decode(data, offset);
                if (!ContentInfo.IsComplete) {
                    return offset;
                }
            }
            // Both optional-field checks need a byte to peek at. At the end of data they return
            // without deciding, unlike SignerInfo's trailing check, because SignerInfos must still
            // follow.
            if (!certificatesChecked) {
                if (offset >= data.Length) {
                    return offset;
                }
                CheckCertificatesTag(data, offset);
            }
            if (Certificates.IsPresent() && !Certificates.IsComplete) {
                offset = Certificates.Decode(data, offset);
                if (!Certificates.IsComplete) {
                    return offset;
                }
            }
            if (!crlsChecked) {
                if (offset >= data.Length) {
                    return offset;
                }
                CheckCrlsTag(data, offset);
            }
            if (Crls.IsPresent() && !Crls.IsComplete) {
                offset = Crls.Decode(data, offset);
                if (!Crls.IsComplete) {
                    return offset;
                }
            }
            if (!SignerInfos.IsComplete) {
                offset = SignerInfos.Decode(data, offset);
                if (!SignerInfos.IsComplete) {
                    return offset;
                }
            }
            return FinishDecode(data, offset);
        }

        /// <summary>
        /// Matches only 160 exactly. Any other tag, such as the 161 of CRLs or the 49 of
        /// SignerInfos, marks the certificates absent.
        /// </summary>
        private void CheckCertificatesTag(byte[] data, int offset) {
            if (PeekTag(data, offset) == 160) {
                Certificates.SetPresent(true);
            } else {
                Certificates.SetPresent(false);
            }
            certificatesChecked = true;
        }

        /// <summary>
        /// Matches only 161 exactly. For example, a next tag of 49 means the signer infos follow
        /// directly and the CRLs are absent.
        /// </summary>
        private void CheckCrlsTag(byte[] data, int offset) {
            if (PeekTag(data, offset) == 161) {
                Crls.SetPresent(true);
            } else {
                Crls.SetPresent(false);
            }
            crlsChecked = true;
        }
    }

    internal sealed class DigestValue : BerPrimitive {
        public DigestValue() {
        }
    }

    /// <summary>
    /// SEQUENCE of a digest algorithm and the digest bytes. Unlike SignerInfo, DecodeContent calls
    /// each child's Decode without checking completion first; an incomplete child ends the call at
    /// the offset it reached.
    /// </summary>
    internal sealed class DigestInfo : BerNode {
        internal DigestAlgorithmIdentifier2 DigestAlgorithm = new DigestAlgorithmIdentifier2();

        internal DigestValue Digest = new DigestValue();

        public DigestInfo() {
            Tag = 48;
        }

        public override void Encode(BerWriter writer) {
            BerWriter content = new BerWriter();
            DigestAlgorithm.Encode(content);
            Digest.Encode(content);
            content.ApplyTag(Tag);
            writer.Append(content.ToArray());
        }

        protected internal override int DecodeContent(byte[] data, int offset) {
            offset = DigestAlgorithm.Decode(data, offset);
            if (!DigestAlgorithm.IsComplete) {
                return offset;
            }
            offset = Digest.Decode(data, offset);
            if (!Digest.IsComplete) {
                return offset;
            }
            return FinishDecode(data, offset);
        }
    }

    internal sealed class ContentTypeIdentifier : AlgorithmIdentifier {
        public ContentTypeIdentifier() {
        }
    }

    /// <summary>
    /// SEQUENCE of a version, a content type identifier and the content. The sink constructor sends
    /// content decoding to a ContentInfoDecoder built with that sink.
    /// </summary>
    internal sealed class SignedContent : BerNode {
        internal VersionInteger Version = new VersionInteger();

        internal ContentTypeIdentifier ContentType = new ContentTypeIdentifier();

        internal ContentInfoDecoder Content = new ContentInfoDecoder();

        public SignedContent() {
            Tag = 48;
        }

        public SignedContent(OutputSink sink) {
            Tag = 48;
            Content = new ContentInfoDecoder(sink);
        }

        public override void Encode(BerWriter writer) {
            BerWriter content = new BerWriter();
            Version.Encode(content);
            ContentType.Encode(content);
            Content.Encode(content);
            content.ApplyTag(Tag);
            writer.Append(content.ToArray());
        }

        protected internal override int DecodeContent(byte[] data, int offset) {
            offset = Version.Decode(data, offset);
            if (!Version.IsComplete) {
                return offset;
            }
            offset = ContentType.Decode(data, offset);
            if (!ContentType.IsComplete) {
                return offset;
            }
            offset = Content.Decode(data, offset);
            if (!Content.IsComplete) {
                return offset;
            }
            return FinishDecode(data, offset);
        }
    }

    /// <summary>
    /// Skips its content without storing it. DecodeContent marks the node complete and returns the
    /// offset just past the content; for example, offset 10 with ContentLength 5 returns 15.
    /// </summary>
    internal sealed class PrimitiveOctetString : BerNode {
        public PrimitiveOctetString() {
            Tag = 4;
        }

        protected internal override int DecodeContent(byte[] data, int offset) {
            IsComplete = true;
            int end = offset + ContentLength;
            return end;
        }
    }

    /// <summary>
    /// SEQUENCE of a version followed by a context-tagged sequence, each decoded in turn, with an
    /// early return while either is incomplete.
    /// </summary>
    internal sealed class VersionedSet : BerNode {
        internal VersionInteger Version = new VersionInteger();

        internal ContextTaggedSequence Items = new ContextTaggedSequence();

        public VersionedSet() {
            Tag = 48;
        }

        public override void Encode(BerWriter writer) {
            BerWriter content = new BerWriter();
            Version.Encode(content);
            Items.Encode(content);
            content.ApplyTag(Tag);
            writer.Append(content.ToArray());
        }

        protected internal override int DecodeContent(byte[] data, int offset) {
            offset = Version.Decode(data, offset);
            if (!Version.IsComplete) {
                return offset;
            }
            offset = Items.Decode(data, offset);
            if (!Items.IsComplete) {
                return offset;
            }
            return FinishDecode(data, offset);
        }
    }

    internal sealed class CertificateTypeIdentifier : AlgorithmIdentifier {
        public CertificateTypeIdentifier() {
        }
    }

    /// <summary>
    /// SEQUENCE of an identifier, an optional BOOLEAN (tag 1) critical flag, and the value. Encode
    /// writes the critical flag only when it is marked present.
    /// </summary>
    internal sealed class Extension : BerNode {
        internal BerNull ExtnId = new BerNull();

        internal BerNode Critical = new BerNode();

        internal BerPrimitive ExtnValue = new BerPrimitive();

        private bool criticalChecked = false;

        public Extension() {
            Tag = 48;
            Critical.SetTag(1);
        }

        public override void Encode(BerWriter writer) {
            BerWriter content = new BerWriter();
            ExtnId.Encode(content);
            if (Critical.IsPresent()) {
                Critical.Encode(content);
            }
            ExtnValue.Encode(content);
            content.ApplyTag(Tag);
            writer.Append(content.ToArray());
        }

        protected internal override int DecodeContent(byte[] data, int offset) {
            offset = ExtnId.Decode(data, offset);
            if (!ExtnId.IsComplete) {
                return offset;
            }
            // Presence is decided once, from whether the next tag is exactly 1. At the end of data
            // the call returns, so the check runs when more bytes arrive.
            if (!criticalChecked) {
                if (offset >= data.Length) {
                    return offset;
                }
                CheckCriticalTag(data, offset);
            }
            // The Critical node's completion is not checked, and ExtnValue is decoded from
            // whatever offset Critical returned.
            if (Critical.IsPresent()) {
                offset = Critical.Decode(data, offset);
            }
            offset = ExtnValue.Decode(data, offset);
            if (!ExtnValue.IsComplete) {
                return offset;
            }
            return FinishDecode(data, offset);
        }

        private void CheckCriticalTag(byte[] data, int offset) {
            if (PeekTag(data, offset) == 1) {
                Critical.SetPresent(true);
            } else {
                Critical.SetPresent(false);
            }
            criticalChecked = true;
        }
    }

    /// <summary>
    /// SEQUENCE OF Extension, tagged 48 rather than as a SET. Encode throws error 222 for any
    /// element of another type.
    /// </summary>
    internal sealed class Extensions : BerSequenceOf {
        public Extensions() {
            Tag = 48;
        }

        public override void Encode(BerWriter writer) {
            BerWriter content = new BerWriter();
            for (int index = 0; index < Elements.Count; index++) {
                if (!(Elements[index] is Extension)) {
                    throw new ArchiveException(222, "Type validation error in Extensions.");
                }
                ((Extension)Elements[index]).Encode(content);
            }
            content.ApplyTag(Tag);
            writer.Append(content.ToArray());
        }

        protected internal override BerNode CreateElement() {
            BerNode element = new Extension();
            return element;
        }
    }

    /// <summary>
    /// SEQUENCE OF GeneralName. Element creation and the type check both use GeneralName.
    /// </summary>
    internal sealed class GeneralNames : BerSequenceOf {
        public GeneralNames() {
            Tag = 48;
        }

        public override void Encode(BerWriter writer) {
            BerWriter content = new BerWriter();
            for (int index = 0; index < Elements.Count; index++) {
                if (!(Elements[index] is GeneralName)) {
                    throw new ArchiveException(222, "Type validation error in Extensions.");
                }
                ((GeneralName)Elements[index]).Encode(content);
            }
            content.ApplyTag(Tag);
            writer.Append(content.ToArray());
        }

        protected internal override BerNode CreateElement() {
            BerNode element = new GeneralName();
            return element;
        }
    }

    /// <summary>
    /// A name whose form comes from the low four bits of its context tag. Value holds the text
    /// form: a string for forms 1, 2 and 6, dotted decimal for form 7, and for form 0 the text that
    /// Decode extracts from the OtherName.
    /// </summary>
    internal sealed class GeneralName : BerNode {
        internal string Value = "";

        /// <summary>
        /// The form number, refreshed by both Encode and Decode; for example, 2 for tag 130.
        /// </summary>
        internal int NameType = 0;

        /// <summary>
        /// The default tag 160 has low bits 0, which Encode rejects. Tag must be set to a supported
        /// form before encoding.
        /// </summary>
        public GeneralName() {
            Tag = 160;
        }

        public override void Encode(BerWriter writer) {
            BerWriter content = new BerWriter();
            // For example, Tag 130 gives form 2, so Value is written as its string bytes; Tag 135
            // gives form 7.
            NameType = Tag & 15;
            switch (Tag & 15) {
            case 1:
            case 2:
            case 6:
                content.WriteValue(StringHelper.ToBytes(Value));
                break;
            // Form 7 needs exactly four dot-separated decimal parts. Each part is masked to one
            // byte, so a part of 300 becomes 44, and a non-numeric part makes int.Parse throw.
            case 7: {
                string[] parts = StringHelper.Split(Value, ".");
                if (parts.Length != 4) {
                    throw new ArchiveException(Value + " not supported");
                }
                byte[] address = new byte[4];
                address[0] = (byte)(int.Parse(parts[0]) & 255);
                address[1] = (byte)(int.Parse(parts[1]) & 255);
                address[2] = (byte)(int.Parse(parts[2]) & 255);
                address[3] = (byte)(int.Parse(parts[3]) & 255);
                content.WriteValue(address);
                break;
            }
            default:
                throw new ArchiveException("SubjectAltName:" + Tag + " not supported.");
            }
            content.ApplyTag(Tag);
            writer.Append(content.ToArray());
        }

        /// <summary>
        /// Overrides Decode because the child type depends on the peeked tag. The tag's low bits
        /// choose an OtherName, an IA5 string or a raw primitive, and the child is given the exact
        /// peeked tag before it decodes. Afterwards the lengths are copied from the child.
        /// </summary>
        public override int Decode(byte[] data, int offset) {
            if (offset >= data.Length) {
                return offset;
            }
            int start = offset;
            BerNode node = null;
            // Only the low four bits select the form, so a constructed 160 and a primitive 128
            // both mean form 0.
            int nameType = PeekTag(data, offset) & 15;
            NameType = nameType;
            switch (nameType) {
            case 0:
                node = new OtherName();
                break;
            case 1:
            case 2:
            case 6:
                node = new BerIA5String();
                break;
            case 7:
                node = new BerPrimitive();
                break;
            default:
                // An unlisted form is not decoded, so the starting offset is returned.
                return start;
            }
            // For example, a peeked tag of 130 gives form 2 and Tag 130. A peeked 160 gives form 0
            // and Tag 128, while the child still decodes under 160.
            Tag = nameType | 128;
            node.SetTag(PeekTag(data, offset));
            offset = node.Decode(data, offset);
            // An incomplete child is discarded and the start offset is returned, so the next call
            // decodes this name again from its first byte with a new child.
            if (!node.IsComplete) {
                return start;
            }
            // For this one OtherName type, the text stops at the first zero byte. For example,
            // bytes {65, 66, 0, 67} give a length of 2, so only the first two bytes become the
            // string.
            if (nameType == 0 && ((OtherName)node).TypeId.Oid.Equals("1.3.6.1.4.1.311.20.2.3")) {
                byte[] bytes = ((OtherName)node).Value.InnerValue.ContentBytes;
                int length = 0;
                while (length < bytes.Length && bytes[length] != 0) {
                    length++;
                }
                Value = StringHelper.GetString(bytes, 0, length);
            } else if (nameType == 7) {
                // Form 7 must carry exactly four content bytes, or error 446 is thrown. Each byte
                // prints as a number from 0 to 255, and the four numbers are joined with dots.
                if (node.ContentBytes.Length != 4) {
                    throw new ArchiveException(446, "Error decoding.");
                }
                Value = (node.ContentBytes[0] & 255) + "." + (node.ContentBytes[1] & 255) + "." + (node.ContentBytes[2] & 255) + "." + (node.ContentBytes[3] & 255);
            } else {
                // Forms 1, 2 and 6, and form 0 with any other OtherName type, take the child's
                // content bytes as text.
                Value = StringHelper.BytesToString(node.ContentBytes);
            }
            HeaderLength = node.HeaderLength;
            ContentLength = node.ContentLength;
            return FinishDecode(data, offset);
        }
    }

    /// <summary>
    /// SEQUENCE of a type identifier and a [0] explicitly tagged value. The value is decoded only
    /// for two identifiers: as a UTF-8 string for the first and as a raw primitive for the second.
    /// For any other identifier the value is left undecoded and FinishDecode is called directly.
    /// </summary>
    internal sealed class OtherName : BerNode {
        internal BerNull TypeId = new BerNull();

        internal ExplicitTaggedValue Value = new ExplicitTaggedValue(160);

        public OtherName() {
            Tag = 48;
        }

        public override void Encode(BerWriter writer) {
            BerWriter content = new BerWriter();
            TypeId.Encode(content);
            Value.Encode(content);
            content.ApplyTag(Tag);
            writer.Append(content.ToArray());
        }

        protected internal override int DecodeContent(byte[] data, int offset) {
            offset = TypeId.Decode(data, offset);
            if (!TypeId.IsComplete) {
                return offset;
            }
            if (TypeId.Oid.Equals("1.3.6.1.4.1.311.20.2.3")) {
                offset = Value.DecodeWithValue(data, offset, new BerUtf8String());
                if (!Value.IsComplete) {
                    return offset;
                }
            } else if (TypeId.Oid.Equals("1.3.6.1.4.1.311.25.1")) {
                offset = Value.DecodeWithValue(data, offset, new BerPrimitive());
                if (!Value.IsComplete) {
                    return offset;
                }
            }
            return FinishDecode(data, offset);
        }
    }

    /// <summary>
    /// SEQUENCE OF BerNull elements, the same node type that carries an Oid in OtherName. Encode
    /// throws error 222 for any other element type.
    /// </summary>
    internal sealed class ExtKeyUsage : BerSequenceOf {
        public ExtKeyUsage() {
            Tag = 48;
        }

        public override void Encode(BerWriter writer) {
            BerWriter content = new BerWriter();
            for (int index = 0; index < Elements.Count; index++) {
                if (!(Elements[index] is BerNull)) {
                    throw new ArchiveException(222, "Type validation error in ExtKeyUsage.");
                }
                ((BerNull)Elements[index]).Encode(content);
            }
            content.ApplyTag(Tag);
            writer.Append(content.ToArray());
        }

        protected internal override BerNode CreateElement() {
            BerNode element = new BerNull();
            return element;
        }
    }

    /// <summary>
    /// Decodes its to-be-signed part and keeps that part's raw bytes for GetEncoded. DecodeContent
    /// runs in a single pass: TbsCertificate.Decode, then FinishDecode, then GetRawBytes over the
    /// same data.
    /// </summary>
    internal sealed class Certificate : BerNode {
        internal TbsCertificate TbsCertificate = new TbsCertificate();

        private byte[] encoded = null;

        public Certificate() {
            Tag = 4;
        }

        protected internal override int DecodeContent(byte[] data, int offset) {
            offset = TbsCertificate.Decode(data, offset);
            offset = FinishDecode(data, offset);
            encoded = TbsCertificate.GetRawBytes(data);
            return offset;
        }

        /// <summary>
        /// Returns null until DecodeContent has run; after that, the array that GetRawBytes
        /// produced.
        /// </summary>
        public byte[] GetEncoded() {
            return encoded;
        }
    }

    /// <summary>
    /// Decodes five leading fields unconditionally, then up to five optional ones in a fixed order
    /// of tags: 48, 1, 2, 160, 161. Each optional field is tried only when a byte remains and the
    /// next tag matches. A tag that appears out of that order is not tried again in this method,
    /// and absent optional fields stay null.
    /// </summary>
    internal sealed class TbsCertificate : BerNode {
        internal UniqueIdentifiers OptionalPair;

        internal BigIntegerField SerialNumber;

        internal ExplicitTag0Holder ExplicitTag0;

        internal ExplicitTag1Holder ExplicitTag1;

        internal BerInteger Version = new BerInteger();

        internal BerNull SignatureOid = new BerNull();

        internal SubjectPublicKeyInfo PublicKeyInfo = new SubjectPublicKeyInfo();

        internal BigIntegerField Issuer = new BigIntegerField();

        internal IntegerField Validity = new IntegerField();

        /// <summary>
        /// Set by the BOOLEAN step in DecodeContent; true only when its value byte is 255.
        /// </summary>
        internal bool versionFlag = false;

        public TbsCertificate() {
            Tag = 48;
        }

        protected internal override int DecodeContent(byte[] data, int offset) {
            offset = Version.Decode(data, offset);
            offset = SignatureOid.Decode(data, offset);
            offset = PublicKeyInfo.Decode(data, offset);
            offset = Issuer.Decode(data, offset);
            offset = Validity.Decode(data, offset);
            // HasDataAt guards every peek, so a TbsCertificate that ends after Validity decodes
            // with all optional fields left null.
            if (HasDataAt(data, offset) && PeekTag(data, offset) == 48) {
                OptionalPair = new UniqueIdentifiers();
                offset = OptionalPair.Decode(data, offset);
            }
            // The BOOLEAN is read by hand. The offset skips the tag and a one-byte length, the
            // value byte is compared with 255, and the offset moves past it; for example, bytes 1,
            // 1, 255 set versionFlag and advance the offset by 3.
            if (HasDataAt(data, offset) && PeekTag(data, offset) == 1) {
                offset += 2;
                versionFlag = data[offset] == 255;
                offset++;
            }
            if (HasDataAt(data, offset) && PeekTag(data, offset) == 2) {
                SerialNumber = new BigIntegerField();
                offset = SerialNumber.Decode(data, offset);
            }
            if (HasDataAt(data, offset) && PeekTag(data, offset) == 160) {
                ExplicitTag0 = new ExplicitTag0Holder();
                offset = ExplicitTag0.Decode(data, offset);
            }
            if (HasDataAt(data, offset) && PeekTag(data, offset) == 161) {
                ExplicitTag1 = new ExplicitTag1Holder();
                offset = ExplicitTag1.Decode(data, offset);
            }
            return FinishDecode(data, offset);
        }
    }

    /// <summary>
    /// SEQUENCE of an algorithm identifier and the key bytes, decoded in one pass with no
    /// completion check between the two children.
    /// </summary>
    internal sealed class SubjectPublicKeyInfo : BerNode {
        internal AlgorithmIdentifier Algorithm = new AlgorithmIdentifier();

        internal BerPrimitive PublicKey = new BerPrimitive();

        public SubjectPublicKeyInfo() {
            Tag = 48;
        }

        public override void Encode(BerWriter writer) {
            BerWriter content = new BerWriter();
            Algorithm.Encode(content);
            PublicKey.Encode(content);
            content.ApplyTag(Tag);
            writer.Append(content.ToArray());
        }

        protected internal override int DecodeContent(byte[] data, int offset) {
            offset = Algorithm.Decode(data, offset);
            offset = PublicKey.Decode(data, offset);
            offset = FinishDecode(data, offset);
            return offset;
        }
    }

    /// <summary>
    /// SEQUENCE whose decode accepts an INTEGER (tag 2), then a [0] integer (128) and a [1] integer
    /// (129), each only if its tag comes next. IssuerId and SubjectId stay null when their tags are
    /// absent.
    /// </summary>
    internal sealed class UniqueIdentifiers : BerNode {
        internal BerInteger IssuerId;

        internal BerInteger SubjectId;

        internal BerInteger Serial = new BerInteger();

        public UniqueIdentifiers() {
            Tag = 48;
        }

        /// <summary>
        /// Serial is always written. IssuerId and SubjectId are written only when non-null, and are
        /// re-tagged 128 and 129 first so they keep their implicit tags even when a caller created
        /// them.
        /// </summary>
        public override void Encode(BerWriter writer) {
            BerWriter content = new BerWriter();
            Serial.Encode(content);
            if (IssuerId != null) {
                IssuerId.SetTag(128);
                IssuerId.Encode(content);
            }
            if (SubjectId != null) {
                SubjectId.SetTag(129);
                SubjectId.Encode(content);
            }
            content.ApplyTag(Tag);
            writer.Append(content.ToArray());
        }

        protected internal override int DecodeContent(byte[] data, int offset) {
            if (HasDataAt(data, offset) && PeekTag(data, offset) == 2) {
                offset = Serial.Decode(data, offset);
            }
            if (HasDataAt(data, offset) && PeekTag(data, offset) == 128) {
                IssuerId = new BerInteger();
                IssuerId.SetTag(128);
                offset = IssuerId.Decode(data, offset);
            }
            if (HasDataAt(data, offset) && PeekTag(data, offset) == 129) {
                SubjectId = new BerInteger();
                SubjectId.SetTag(129);
                offset = SubjectId.Decode(data, offset);
            }
            return FinishDecode(data, offset);
        }
    }

    /// <summary>
    /// Node preset to tag 160, which TbsCertificate creates and decodes when that tag comes next.
    /// </summary>
    internal sealed class ExplicitTag0Holder : BerNode {
        public ExplicitTag0Holder() {
            Tag = 160;
        }
    }

    /// <summary>
    /// Node preset to tag 161, which TbsCertificate creates and decodes after the 160 check.
    /// </summary>
    internal sealed class ExplicitTag1Holder : BerNode {
        public ExplicitTag1Holder() {
            Tag = 161;
        }
    }

    internal sealed class SignatureBytes : BerPrimitive {
        public SignatureBytes() {
        }
    }

    internal sealed class NullAlgorithmIdentifier : AlgorithmIdentifier {
        public NullAlgorithmIdentifier() {
        }
    }

    /// <summary>
    /// SEQUENCE of a version and eight big integers in fixed order, followed by optional
    /// other-prime data. Encode writes them in the same order and adds OtherPrimeInfos only when it
    /// is marked present.
    /// </summary>
    internal sealed class RsaPrivateKey : BerNode {
        internal VersionInteger Version = new VersionInteger();

        internal BigIntegerField Modulus = new BigIntegerField();

        internal BigIntegerField PublicExponent = new BigIntegerField();

        internal BigIntegerField PrivateExponent = new BigIntegerField();

        internal BigIntegerField Prime1 = new BigIntegerField();

        internal BigIntegerField Prime2 = new BigIntegerField();

        internal BigIntegerField Exponent1 = new BigIntegerField();

        internal BigIntegerField Exponent2 = new BigIntegerField();

        internal BigIntegerField Coefficient = new BigIntegerField();

        internal OtherPrimeInfos OtherPrimeInfos = new OtherPrimeInfos();

        private bool otherPrimeInfosChecked = false;

        public RsaPrivateKey() {
            Tag = 48;
        }

        public override void Encode(BerWriter writer) {
            BerWriter content = new BerWriter();
            Version.Encode(content);
            Modulus.Encode(content);
            PublicExponent.Encode(content);
            PrivateExponent.Encode(content);
            Prime1.Encode(content);
            Prime2.Encode(content);
            Exponent1.Encode(content);
            Exponent2.Encode(content);
            Coefficient.Encode(content);
            if (OtherPrimeInfos.IsPresent()) {
                OtherPrimeInfos.SetTag(48);
                OtherPrimeInfos.Encode(content);
            }
            content.ApplyTag(Tag);
            writer.Append(content.ToArray());
        }

        protected internal override int DecodeContent(byte[] data, int offset) {
            offset = Version.Decode(data, offset);
            if (!Version.IsComplete) {
                return offset;
            }
            offset = Modulus.Decode(data, offset);
            if (!Modulus.IsComplete) {
                return offset;
            }
            offset = PublicExponent.Decode(data, offset);
            if (!PublicExponent.IsComplete) {
                return offset;
            }
            offset = PrivateExponent.Decode(data, offset);
            if (!PrivateExponent.IsComplete) {
                return offset;
            }
            offset = Prime1.Decode(data, offset);
            if (!Prime1.IsComplete) {
                return offset;
            }
            offset = Prime2.Decode(data, offset);
            if (!Prime2.IsComplete) {
                return offset;
            }
            offset = Exponent1.Decode(data, offset);
            if (!Exponent1.IsComplete) {
                return offset;
            }
            offset = Exponent2.Decode(data, offset);
            if (!Exponent2.IsComplete) {
                return offset;
            }
            offset = Coefficient.Decode(data, offset);
            if (!Coefficient.IsComplete) {
                return offset;
            }
            // Unlike the other optional checks, running out of data here finishes the key instead
            // of waiting, because OtherPrimeInfos is the last field; otherPrimeInfosChecked then
            // stays false.
            if (!otherPrimeInfosChecked) {
                if (offset >= data.Length) {
                    return FinishDecode(data, offset);
                }
                CheckOtherPrimeInfosTag(data, offset);
            }
            // OtherPrimeInfos is decoded without a completion check, and FinishDecode follows
            // immediately.
            if (OtherPrimeInfos.IsPresent()) {
                offset = OtherPrimeInfos.Decode(data, offset);
            }
            return FinishDecode(data, offset);
        }

        /// <summary>
        /// Sets presence only on a tag of 48. Any other tag leaves OtherPrimeInfos with whatever
        /// presence it already had.
        /// </summary>
        private void CheckOtherPrimeInfosTag(byte[] data, int offset) {
            if (PeekTag(data, offset) == 48) {
                OtherPrimeInfos.SetPresent(true);
            }
            otherPrimeInfosChecked = true;
        }
    }

    /// <summary>
    /// SEQUENCE OF OtherPrimeInfo. Encode throws error 222 for any element of another type.
    /// </summary>
    internal sealed class OtherPrimeInfos : BerSequenceOf {
        public OtherPrimeInfos() {
            Tag = 48;
        }

        public override void Encode(BerWriter writer) {
            BerWriter content = new BerWriter();
            for (int index = 0; index < Elements.Count; index++) {
                if (!(Elements[index] is OtherPrimeInfo)) {
                    throw new ArchiveException(222, "Type validation error in OtherPrimeInfos.");
                }
                ((OtherPrimeInfo)Elements[index]).Encode(content);
            }
            content.ApplyTag(Tag);
            writer.Append(content.ToArray());
        }

        protected internal override BerNode CreateElement() {
            BerNode element = new OtherPrimeInfo();
            return element;
        }
    }

    /// <summary>
    /// SEQUENCE of three integers decoded in order; the first incomplete one ends the call at its
    /// offset.
    /// </summary>
    internal sealed class OtherPrimeInfo : BerNode {
        internal BerInteger Prime = new BerInteger();

        internal BerInteger Exponent = new BerInteger();

        internal BerInteger Coefficient = new BerInteger();

        public OtherPrimeInfo() {
            Tag = 48;
        }

        public override void Encode(BerWriter writer) {
            BerWriter content = new BerWriter();
            Prime.Encode(content);
            Exponent.Encode(content);
            Coefficient.Encode(content);
            content.ApplyTag(Tag);
            writer.Append(content.ToArray());
        }

        protected internal override int DecodeContent(byte[] data, int offset) {
            offset = Prime.Decode(data, offset);
            if (!Prime.IsComplete) {
                return offset;
            }
            offset = Exponent.Decode(data, offset);
            if (!Exponent.IsComplete) {
                return offset;
            }
            offset = Coefficient.Decode(data, offset);
            if (!Coefficient.IsComplete) {
                return offset;
            }
            return FinishDecode(data, offset);
        }
    }

    internal sealed class BigIntegerValue : BigIntegerField {
        public BigIntegerValue() {
        }
    }

    /// <summary>
    /// SEQUENCE of three big integers, Prime, SubPrime and Generator, decoded in that order with an
    /// early return at the first incomplete one.
    /// </summary>
    internal sealed class DsaParameters : BerNode {
        internal BigIntegerField Prime = new BigIntegerField();

        internal BigIntegerField SubPrime = new BigIntegerField();

        internal BigIntegerField Generator = new BigIntegerField();

        public DsaParameters() {
            Tag = 48;
        }

        public override void Encode(BerWriter writer) {
            BerWriter content = new BerWriter();
            Prime.Encode(content);
            SubPrime.Encode(content);
            Generator.Encode(content);
            content.ApplyTag(Tag);
            writer.Append(content.ToArray());
        }

        protected internal override int DecodeContent(byte[] data, int offset) {
            offset = Prime.Decode(data, offset);
            if (!Prime.IsComplete) {
                return offset;
            }
            offset = SubPrime.Decode(data, offset);
            if (!SubPrime.IsComplete) {
                return offset;
            }
            offset = Generator.Decode(data, offset);
            if (!Generator.IsComplete) {
                return offset;
            }
            return FinishDecode(data, offset);
        }
    }

    /// <summary>
    /// Encode-only node that builds a key structure from KeyParameters: an outer SEQUENCE holding
    /// INTEGER 0, an algorithm SEQUENCE of two OIDs, and the private key structure wrapped in an
    /// OCTET STRING. KeyParameters must be set before Encode is called. The outer writer is
    /// appended directly, so this node's Tag is not applied.
    /// </summary>
    internal sealed class PublicKeyInfoBuilder : BerNode {
        internal EccKeyBlob KeyParameters;

        public PublicKeyInfoBuilder() {
            Tag = 48;
        }

        public override void Encode(BerWriter writer) {
            // The algorithm part is a fixed OID followed by the curve OID that KeyParameters
            // reports.
            BerWriter algorithm = new BerWriter();
            algorithm.BeginSequence();
            algorithm.WriteOid("1.2.840.10045.2.1");
            algorithm.WriteOid(KeyParameters.GetCurveOid());
            // The private key part is INTEGER 1, then the private key bytes under tag 4, the OCTET
            // STRING tag.
            BerWriter privateKey = new BerWriter();
            privateKey.BeginSequence();
            privateKey.WriteInteger(1);
            privateKey.WriteTagged(KeyParameters.PrivateKey, 4);
            // The [1] public-key element (tag 161, holding tag 3, the BIT STRING tag) is added
            // only when X and Y are both non-null and non-empty. If either is missing, the private
            // key part ends after the key bytes.
            if (KeyParameters.X != null && KeyParameters.Y != null && KeyParameters.X.Length > 0 && KeyParameters.Y.Length > 0) {
                byte[] publicPoint = KeyParameters.GetPublicPoint(false);
                BerWriter publicKey = new BerWriter();
                publicKey.BeginConstructed(161);
                publicKey.WritePrimitive(publicPoint, 3);
                publicKey.EndConstructed();
                privateKey.AppendWriter(publicKey);
            }
            BerWriter keyInfo = new BerWriter();
            keyInfo.BeginSequence();
            keyInfo.WriteInteger(0);
            keyInfo.Append(algorithm.ToArray());
            // The bytes from privateKey.Finish() go under tag 4, so the nested private key
            // structure is carried as the content of an OCTET STRING.
            keyInfo.WriteTagged(privateKey.Finish(), 4);
            writer.Append(keyInfo.ToArray());
        }
    }
}
