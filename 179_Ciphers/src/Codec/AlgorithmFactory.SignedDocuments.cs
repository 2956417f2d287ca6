/*
 * Builds a document from a key and several fields, signs the encoding of its primary part, and
 * checks such signatures. CreateSignatureDocument fills the primary part with an integer from e,
 * name fields from c or p, two timestamps, the subject key encoded according to its type, and
 * optional extensions from s. It then signs that encoding either with the key in b (when p is
 * null) or with the key held in p, and stores the result in Tracker after one zero byte.
 * VerifyHash decodes raw bytes into a document and passes it to VerifySignedDocument, which
 * re-encodes the primary part and checks the stored signature against the key in c.
 */
using System;
using System.Security.Cryptography;
using MelmeTro.core;
using MelmeTro.core.j2cs;

namespace Codec {
internal sealed partial class AlgorithmFactory
{
  /// <summary>
  /// The key branch depends on b's runtime type: DSAParameters and SignatureRequest set their own
  /// key type and algorithm, and any other object keeps the first key type together with the
  /// algorithm resolved from x.
  /// </summary>
  public static SessionCodec CreateSignatureDocument(object b, string c, int e, int h, int i, AlgorithmIdentifier p, JavaVector s,
                      string x) {
    // Pick the key type and signature algorithm from the key that was passed in.
    string keyType = ErrorFormatter.Ⴈ(15, 1143080715, null, 4);
    string algorithm = ResolveName(x);

    if (b is DSAParameters) {
      keyType = AssemblyLoader.DecodeSecondary('\u0087', 695925996, 2, 9);
      algorithm = CollectionVisitor.DecodeString(1539194079, 0, 2, '¯');
    }
    else if (b is SignatureRequest) {
      keyType = NumberHelper.Ⴅ(i, 8, 1108397646);
      algorithm = CollectionVisitor.DecodeString(1539194165, 7, 4, '^');
    }

    var pool = new ConnectionPool();
    pool.Ⴗ = 2;
    var document = new SessionCodec();
    document.Primary.rd.Ⴈ = pool;
    // e passes through DataConverter.WriteInt32 and BitReader before it is stored, so only its
    // 32-bit form is kept.
    document.Primary.Ⴅ.outputBuffer = new BitReader(1, DataConverter.WriteInt32(e)).ႤႣ();

    // With p null, both name fields come from ParseFeed(c); otherwise this one comes from p while
    // rg below still uses c.
    if (p == null) {
      document.Primary.Ⴐ.Ⴃ = ParseFeed(c);
    }
    else {
      document.Primary.Ⴐ.Ⴃ = ParseFeed(p.ႳႨ());
    }

    // The start stamp goes through Ⴓ once with h, and the end stamp goes through it twice, first
    // with h and then with i.
    DateTime start = ႨႭႣ.ႰႥ(336, 268);
    document.Primary.rf.rb.Value = FormatTimestamp(DotNetOutputStream.Ⴓ(ref start, h, 540, 570));

    DateTime end = ႨႭႣ.ႰႥ(1001, 949);
    end = DotNetOutputStream.Ⴓ(ref end, h, 955, 925);
    document.Primary.rf.Ⴈ.Value = FormatTimestamp(DotNetOutputStream.Ⴓ(ref end, i, 702, 664));

    document.Primary.rg.Ⴃ = ParseFeed(c);
    byte[] encoded = null;

    if (EqualityChecker.Ⴀ<string, string>(keyType, ErrorFormatter.Ⴈ(h, 1143080712, null, 7), 544, 600)) {
      var rsa = (RSAParameters)b;
      var publicKey = new ChunkDecoder2();
      publicKey.Secondary.outputBuffer = PrefixWithZero(rsa.Exponent);
      publicKey.Primary.outputBuffer = PrefixWithZero(rsa.Modulus);
      encoded = publicKey.ExtractResult();

      // Index 0 of keyBits stays zero from allocation and the encoding starts at index 1, so a
      // 270-byte encoding gives 271 bytes; the same layout is built for the other key types and
      // for the signature at the end.
      var keyBits = new byte[encoded.Length + 1];
      SystemUtils.CopyArray(encoded, 0, keyBits, 1, encoded.Length);

      document.Primary.rh.Ⴍ.Ⴍ.Oid = ErrorFormatter.Ⴈ(h, 1143080718, null, 1);
      document.Primary.rh.rc.outputBuffer = keyBits;
      document.Primary.rh.Ⴅ = publicKey;
      document.Primary.re.Ⴍ.Oid = algorithm;
    }
    else if (EqualityChecker.Ⴀ<string, string>(keyType, AssemblyLoader.DecodeSecondary('\u0005', 695925994, 4, i), 52, 76)) {
      var dsa = (DSAParameters)b;
      var domain = new StageChain();
      domain.ThirdStage.outputBuffer = PrefixWithZero(dsa.G);
      domain.FirstStage.outputBuffer = PrefixWithZero(dsa.P);
      domain.SecondStage.outputBuffer = PrefixWithZero(dsa.Q);

      var publicKey = new FlagParser();
      publicKey.outputBuffer = PrefixWithZero(dsa.Y);
      encoded = publicKey.ExtractResult();

      var keyBits = new byte[encoded.Length + 1];
      SystemUtils.CopyArray(encoded, 0, keyBits, 1, encoded.Length);

      document.Primary.rh.Ⴍ.Ⴍ.Oid = AssemblyLoader.DecodeSecondary('s', 695925995, 5, h);
      document.Primary.rh.rc.outputBuffer = keyBits;
      document.Primary.rh.Ⴅ = publicKey;
      document.Primary.rh.Ⴍ.Ⴐ = domain;
      document.Primary.re.Ⴍ.Oid = algorithm;
    }
    else if (EqualityChecker.Ⴀ<string, string>(keyType, NumberHelper.Ⴅ(10, 2, 1108397636), 568, 576)) {
      var request = (SignatureRequest)b;
      // The digest needs both request fields, so a missing one stops creation with DecodeException
      // before anything is built or signed.
      if (request.Ⴍ == null || request.Ⴓ == null) {
        throw new DecodeException(ConfigSetting.Ⴅ(6, 233226545, typeof(ConfigEntryType)));
      }

      byte[] digest = SettingsLoaderBase.ComputeDigest(request.Ⴍ, request.Ⴓ, request.ff);
      var publicKey = new StreamBuffer(digest);
      var keyBits = new byte[digest.Length + 1];
      SystemUtils.CopyArray(digest, 0, keyBits, 1, digest.Length);

      document.Primary.rh.Ⴍ.Ⴍ.Oid = NumberHelper.Ⴅ(14, 3, 1108397637);
      document.Primary.rh.rc.outputBuffer = keyBits;
      document.Primary.rh.Ⴅ = publicKey;

      var curve = new ObjectIdentifierValue();
      curve.Oid = SignatureWriter.ႠႤ(request.ff);
      // For this key type the algorithm is replaced by one derived from ff, so the name resolved
      // from x is used neither here nor for signing below.
      algorithm = NameForIndex(request.ff);

      document.Primary.rh.Ⴍ.Ⴐ = curve;
      document.Primary.re.Ⴍ.Oid = algorithm;
    }

    // A null or empty s leaves rj not ready and its buffer unset.
    if (s != null && s.Size() > 0) {
      document.Primary.rj.isReady = true;
      var extensions = new CertificateFilter();
      for (var index = 0; index < s.Size(); index++) {
        var item = (BinaryText)s.Get(index);
        string name = item.GetText();

        var extension = new StreamReader2();
        extension.Reader.Oid = name;
        extension.FallbackCoder.outputBuffer = item.GetBytes();
        // A set flag marks the extension with a single 0xFF byte; otherwise that part stays not
        // ready and carries no bytes.
        if (item.GetFlag()) {
          extension.Decoder.isReady = true;
          extension.Decoder.outputBuffer = new byte[] { 255 };
        }
        else {
          extension.Decoder.isReady = false;
        }

        extensions.Append2(extension);
      }

      document.Primary.rj.outputBuffer = extensions.ExtractResult();
    }

    // With p null the document is signed by the same key it carries, so b must include private
    // parameters for the signing calls to work.
    if (p == null) {
      if (EqualityChecker.Ⴀ<string, string>(keyType, ErrorFormatter.Ⴈ(i, 1143080714, null, 5), 570, 578)) {
        document.Secondary.Ⴍ.Oid = algorithm;
        var provider = new RsaPkcs1Provider();
        NodeWriter.ImportRsaKey<RSA>(provider, (RSAParameters)b, 'ď', 'ģ');
        encoded = provider.SignWithAlgorithm(document.Primary.ExtractResult(), CreateAlgorithm(algorithm));
      }
      else if (EqualityChecker.Ⴀ<string, string>(keyType, AssemblyLoader.DecodeSecondary('µ', 695925998, 0, 10), 209, 169)) {
        document.Secondary.Ⴍ.Oid = algorithm;
        var signer = new Block128();
        signer.ႰႰ((DSAParameters)b);
        byte[] raw = signer.ႠႥ(document.Primary.ExtractResult());

        var value = new StreamReader();
        // The raw DSA signature is taken as two equal halves, r first and s second.
        value.Upstream.outputBuffer = DataConverter.ReadRange(raw, 0, raw.Length / 2);
        // Each half is raw.Length / 2 bytes, so a 40-byte raw signature gives two 20-byte values.
        value.Downstream.outputBuffer = DataConverter.ReadRange(raw, raw.Length / 2, raw.Length / 2);
        encoded = value.ExtractResult();
      }
      else if (EqualityChecker.Ⴀ<string, string>(keyType, NumberHelper.Ⴅ(14, 2, 1108397636), 1016, 896)) {
        document.Secondary.Ⴍ.Oid = algorithm;
        var writer = new SignatureWriter();
        writer.ႰႣ((SignatureRequest)b);
        // This signer takes a digest from CreateDigest rather than an algorithm from
        // CreateAlgorithm, and its output is split into First and Second the same way.
        byte[] raw = writer.Ⴈ(document.Primary.ExtractResult(), CreateDigest(algorithm));

        var value = new ChunkEncoder();
        value.First.outputBuffer = DataConverter.ReadRange(raw, 0, raw.Length / 2);
        value.Second.outputBuffer = DataConverter.ReadRange(raw, raw.Length / 2, raw.Length / 2);
        encoded = value.ExtractResult();
      }
    }
    else if (p.ႥႭ() == 1) {
      document.Secondary.Ⴍ.Oid = algorithm;
      var rsa = (RSAParameters)ToRsaParameters(p);
      var provider = new RsaPkcs1Provider();
      NodeWriter.ImportRsaKey<RSA>(provider, rsa, '\n', '&');
      encoded = provider.SignWithAlgorithm(document.Primary.ExtractResult(), CreateAlgorithm(algorithm));
    }
    else if (p.ႥႭ() == 2) {
      document.Secondary.Ⴍ.Oid = algorithm;
      var dsa = (DSAParameters)ToDsaParameters(p);
      var signer = new Block128();
      signer.ႰႰ(dsa);
      byte[] raw = signer.ႠႥ(document.Primary.ExtractResult());

      var value = new StreamReader();
      value.Upstream.outputBuffer = DataConverter.ReadRange(raw, 0, raw.Length / 2);
      value.Downstream.outputBuffer = DataConverter.ReadRange(raw, raw.Length / 2, raw.Length / 2);
      encoded = value.ExtractResult();
    }
    else if (p.ႥႭ() == 3) {
      throw new DecodeException(NumberHelper.Ⴅ(11, 5, 1108397428));
    }

    // The signature gets the same leading zero byte as the key bits, and VerifySignedDocument
    // skips that byte when reading it back.
    var signatureBits = new byte[encoded.Length + 1];
    SystemUtils.CopyArray(encoded, 0, signatureBits, 1, encoded.Length);
    document.Tracker.outputBuffer = signatureBits;
    return document;
  }

  public static bool VerifyHash(byte[] b, byte[] c) {
    var reader = new FallbackWriter();
    // b must be a full encoded document, because verification reads its primary part, its
    // algorithm name and its Tracker bytes.
    reader.DecodeBlock(b);

    var verified = VerifySignedDocument(reader.Primary, new AlgorithmIdentifier(c));

    return verified;
  }

  public static bool VerifySignedDocument(SessionCodec b, AlgorithmIdentifier c) {
    // Key type codes other than 1 and 2 fall through and return false instead of throwing.
    if (c.ႥႭ() == 1) {
      var rsa = (RSAParameters)ToRsaParameters(c);
      var provider = new RsaPkcs1Provider();
      NodeWriter.ImportRsaKey<RSA>(provider, rsa, 'Ȍ', 'Ƞ');
      // The algorithm comes from the document itself, so verifying uses whatever the signer named.
      // Offset 1 skips the leading unused-bits byte, as in the DSA branch below.
      var signature = DataConverter.ReadRange(b.Tracker.outputBuffer, 1, b.Tracker.outputBuffer.Length - 1);
      return provider.VerifyHashSignature(b.Primary.ExtractResult(), CreateAlgorithm(b.Secondary.Ⴍ.Oid), signature);
    }

    if (c.ႥႭ() == 2) {
      var dsa = (DSAParameters)ToDsaParameters(c);
      var verifier = new Block128();
      verifier.ႰႰ(dsa);

      var value = new StreamReader();
      // Decoding starts at offset 1, and the next lines join Upstream then Downstream into one
      // array, reversing the split made at signing: two 20-byte values give 40 bytes.
      value.DecodeBytes(b.Tracker.outputBuffer, 1);

      var signature = new byte[value.Upstream.outputBuffer.Length + value.Downstream.outputBuffer.Length];
      SystemUtils.CopyArray(value.Upstream.outputBuffer, 0, signature, 0, value.Upstream.outputBuffer.Length);
      SystemUtils.CopyArray(value.Downstream.outputBuffer, 0, signature, value.Upstream.outputBuffer.Length, value.Downstream.outputBuffer.Length);

      // The primary part is re-encoded here, so the check holds only when ExtractResult reproduces
      // exactly the bytes that were signed.
      return verifier.Ⴗ(b.Primary.ExtractResult(), signature);
    }

    return false;
  }
}
}
