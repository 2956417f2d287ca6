/*
 * Recognises certificate and key material in many encodings and turns each recognised object into
 * a ResultItem handed to an OutputSink. ParseAndStore first tries to split the input into PEM
 * blocks with ReadPemBlocks and handles each block by its tag. Otherwise it tries ASN.1 container
 * formats, then text formats, in a fixed order, and stops at the first that succeeds. Along the
 * way it writes a numeric store-type code into an optional one-element array, which FormatName
 * turns into a label. The remaining helpers check PuTTY key headers, test for Base64, pull
 * certificates out of PEM text, fetch bytes over HTTP and forward chain checks to VerifyChain.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;

namespace ConnectionProperties
{
  internal sealed partial class CertificateChainValidator2
  {
    /// <summary>
    /// Collects every "Name: value" header of a PuTTY private key text into headers and the joined
    /// Public and Private line blocks into blocks. It then returns true only when the version
    /// header, required headers, key type and encryption all match. The blocks table is filled as a
    /// side result and plays no part in the verdict.
    /// </summary>
    public static bool IsValidPpkContent(string content, Hashtable headers, Hashtable blocks)
    {
      int position = 0;
      int length = content.Length;
      // One-element array that ReadPemLine fills with the line it has just read, while the next
      // read position comes back as its return value.
      string[] line = new string[1];
      line[0] = "";
      while (position < length) {
        position = ReadPemLine(content, position, line);
        line[0] = line[0].Trim();
        // Lines without a colon are skipped. The split is at the first colon, so "Comment: a:b"
        // gives the name "Comment" and the value "a:b".
        if (line[0].Contains(":")) {
          int colon = line[0].IndexOf(":", StringComparison.Ordinal);
          string name = StringUtil.wt(line[0], 0, colon).Trim();
          string value = StringUtil.DB(line[0], colon + 1).Trim();
          SystemUtil.SyncSet(headers, name, value);
          if (name.Equals("Public-Lines")) {
            // The value must be a plain integer, or int.Parse throws and the exception leaves this
            // method. The next lineCount lines are then consumed as data without any header check,
            // so "Public-Lines: 2" swallows the following two lines even if they contain colons.
            int lineCount = int.Parse(value);
            string data = "";
            for (int i = 0; i < lineCount; i++) {
              position = ReadPemLine(content, position, line);
              line[0] = line[0].Trim();
              data += line[0];
            }
            SystemUtil.SyncSet(blocks, "Public", data);
          }
          if (name.Equals("Private-Lines")) {
            int lineCount = int.Parse(value);
            string data = "";
            for (int i = 0; i < lineCount; i++) {
              position = ReadPemLine(content, position, line);
              line[0] = line[0].Trim();
              data += line[0];
            }
            SystemUtil.SyncSet(blocks, "Private", data);
          }
        }
      }
      // A version 3 header takes precedence: when it is present, the version 1 and 2 headers are
      // not looked at at all.
      if (headers.ContainsKey("PuTTY-User-Key-File-3")) {
        bool hasHeaders = headers.ContainsKey("Encryption") && headers.ContainsKey("Comment") && headers.ContainsKey("Public-Lines") && headers.ContainsKey("Private-Lines") && headers.ContainsKey("Private-MAC");
        if (!hasHeaders) {
          return false;
        }
        string keyType = (string) SystemUtil.SyncGet(headers, "PuTTY-User-Key-File-3");
        // The header value must be exactly one of these algorithm names; the comparison is ordinal
        // and case-sensitive.
        bool knownType = keyType.Equals("ssh-rsa") || keyType.Equals("ssh-dsa") || keyType.Equals("ssh-dss") || keyType.Equals("ssh-ed25519") || keyType.Equals
        ("ssh-ed448") || keyType.Equals("ecdsa-sha2-nistp256") || keyType.Equals("ecdsa-sha2-nistp384") || keyType.Equals("ecdsa-sha2-nistp521");
        if (!knownType) {
          return false;
        }
        string encryption = (string) SystemUtil.SyncGet(headers, "Encryption");
        // In version 3 an encrypted key also needs all five key-derivation headers. Any encryption
        // value other than "aes256-cbc" or "none" falls through to the final false.
        if (encryption.Equals("aes256-cbc")) {
          return headers.ContainsKey("Key-Derivation") && headers.ContainsKey("Argon2-Memory") && headers.ContainsKey("Argon2-Passes") && headers.ContainsKey("Argon2-Parallelism") && headers.ContainsKey("Argon2-Salt");
        }
        if (encryption.Equals("none")) {
          return true;
        }
      }
      else {
        // Versions 1 and 2 share one set of checks. When both headers are present, the version 1
        // value is the one used as the key type.
        if (headers.ContainsKey("PuTTY-User-Key-File-1") || headers.ContainsKey("PuTTY-User-Key-File-2")) {
          bool hasHeaders = headers.ContainsKey("Encryption") && headers.ContainsKey("Comment") && headers.ContainsKey("Public-Lines") && headers.ContainsKey("Private-Lines") && headers.ContainsKey("Private-MAC");
          if (!hasHeaders) {
            return false;
          }
          string keyType = headers.ContainsKey("PuTTY-User-Key-File-1") ? (string) SystemUtil.SyncGet(headers, "PuTTY-User-Key-File-1") : (string) SystemUtil.SyncGet(headers, "PuTTY-User-Key-File-2");
          bool knownType = keyType.Equals("ssh-rsa") || keyType.Equals("ssh-dsa") || keyType.Equals("ssh-dss") || keyType.Equals("ssh-ed25519") || keyType.Equals("ssh-ed448") || keyType.Equals
          ("ecdsa-sha2-nistp256") || keyType.Equals("ecdsa-sha2-nistp384") || keyType.Equals("ecdsa-sha2-nistp521");
          if (!knownType) {
            return false;
          }
          string encryption = (string) SystemUtil.SyncGet(headers, "Encryption");
          // Unlike version 3, older versions accept "aes256-cbc" without any key-derivation
          // headers.
          if (encryption.Equals("aes256-cbc") || encryption.Equals("none")) {
            return true;
          }
        }
      }
      // Reached when no version header was found or the encryption name is not accepted.
      return false;
    }

    /// <summary>
    /// Shorthand for ParseAndStore with file-path lookup switched off and no log or result arrays.
    /// ParseAndStore calls it again on the certificate-plus-key bundle it builds.
    /// </summary>
    public static void ProcessInput(OutputSink output, byte[] data, string password)
    {
      ParseAndStore(output, data, false, password, null, null, null);
    }

    /// <summary>
    /// loadedFromFile and storeType are optional one-element arrays used as output slots, and log
    /// is optional. Items go to output as they are parsed. In the non-PEM branch, earlier failed
    /// attempts add nothing and the method returns after the first format that succeeds.
    /// </summary>
    public static void ParseAndStore(OutputSink output, byte[] data, bool allowFilePath, string password, ByteBuffer2 log, bool[] loadedFromFile, int[] storeType)
    {
      // Called before any parsing, so it runs even when no format matches.
      output.sE();
      bool isBlob = true;
      // Both output slots are reset first, so a caller sees false and 0 unless some branch below
      // sets them.
      if (loadedFromFile != null) {
        loadedFromFile[0] = false;
      }
      if (storeType != null) {
        storeType[0] = 0;
      }
      // Short input may name a file instead of holding data. Anything that starts like a PEM
      // armour line is never treated as a path. When a file is read, isBlob becomes false, which
      // selects the lower code of each store-type pair.
      if (allowFilePath && data.Length < 1024) {
        string path = StringUtil.ny(data);
        if (!path.StartsWith("-----BEGIN ", StringComparison.Ordinal) && SystemUtil.IsValidPath(path)) {
          if (log != null) {
            log.j("Input data is in file format.\r\n");
          }
          data = gy(path);
          if (loadedFromFile != null) {
            loadedFromFile[0] = true;
          }
          isBlob = false;
        }
      }
      string text = StringUtil.nM(data);
      ObjectList certificates = new ObjectList();
      ObjectList keys = new ObjectList();
      ObjectList tags = new ObjectList();
      ObjectList pemHeaders = new ObjectList();
      ObjectList bodies = new ObjectList();
      // The PEM branch: each block is dispatched by its tag. A later block overwrites the store
      // type written by an earlier one, so the last recognised block decides the final code.
      if (ReadPemBlocks(text, tags, pemHeaders, bodies)) {
        if (log != null) {
          log.j("Parsed PEM input data successfully.\r\n");
        }
        // These hold the last certificate and the last private key seen. They are used after the
        // loop to decide whether the pair should also be emitted as a combined bundle.
        CertificateData certificate = null;
        KeyDecodeResult privateKey = null;
        for (int i = 0; i < tags.Count; i++) {
          KeyDecodeResult key = new KeyDecodeResult();
          string tag = (string) tags[i];
          Hashtable blockHeaders = (Hashtable) pemHeaders[i];
          byte[] body = (byte[]) bodies[i];
          if (log != null) {
            log.j("current tag: " + tag + "\r\n");
          }
          ResultItem item;
          if (tag.Equals("PKCS7")) {
            Pkcs7Data pkcs7 = new Pkcs7Data();
            pkcs7.F(body);
            if (storeType != null) {
              // Codes come in pairs chosen by isBlob; for example, a PKCS7 block read from a file
              // gives 11, and one passed in memory gives 12. FormatName maps both to "P7B".
              storeType[0] = isBlob ? 12 : 11;
            }
            item = new ResultItem();
            item.a = pkcs7;
            item.e = data;
            output.s(item);
          }
          else if (tag.Equals("CERTIFICATE")) {
            CertificateData parsedCertificate = new CertificateData(body);
            if (storeType != null) {
              storeType[0] = isBlob ? 7 : 6;
            }
            item = new ResultItem();
            item.U = parsedCertificate;
            item.e = StringUtil.Q(body, "CERTIFICATE");
            output.s(item);
            certificate = parsedCertificate;
          }
          else if (tag.Equals("SSH2 ENCRYPTED PRIVATE KEY")) {
            ParseSsh2EncryptedKey(key, body, password);
            if (storeType != null) {
              storeType[0] = isBlob ? 7 : 6;
            }
            item = new ResultItem();
            item.c = key;
            item.e = StringUtil.nF(gc(key));
            output.s(item);
          }
          else if (tag.Equals("SSH2 PUBLIC KEY")) {
            ParseSshPublicKeyBlob(key, body);
            if (storeType != null) {
              storeType[0] = isBlob ? 7 : 6;
            }
            item = new ResultItem();
            item.c = key;
            item.e = StringUtil.nF(gc(key));
            // Public-key items also hand the result of StringUtil.F on the raw body to the key's s
            // method. Private-key items do not get this step.
            item.c.s(StringUtil.F(body));
            output.s(item);
          }
          else if (tag.Equals("OPENSSH PRIVATE KEY")) {
            ParseOpenSshPrivateKey(key, body, password);
            if (storeType != null) {
              storeType[0] = isBlob ? 7 : 6;
            }
            item = new ResultItem();
            item.c = key;
            item.e = StringUtil.nF(gc(key));
            output.s(item);
          }
          else if (tag.Equals("ENCRYPTED PRIVATE KEY") || tag.Equals("PRIVATE KEY")) {
            // The same parser handles both PKCS8 forms; only the boolean derived from the tag
            // tells it whether the body is encrypted.
            ParsePkcs8PrivateKey(key, body, false, tag.Equals("ENCRYPTED PRIVATE KEY"), password);
            if (storeType != null) {
              storeType[0] = isBlob ? 7 : 6;
            }
            item = new ResultItem();
            item.c = key;
            item.e = StringUtil.nF(gc(key));
            output.s(item);
            privateKey = key;
          }
          else if (tag.Equals("PUBLIC KEY")) {
            ParsePublicPem(key, StringUtil.nM(StringUtil.Q(body, "PUBLIC KEY")));
            if (storeType != null) {
              storeType[0] = isBlob ? 7 : 6;
            }
            item = new ResultItem();
            item.c = key;
            item.e = StringUtil.nF(gc(key));
            item.c.s(StringUtil.F(body));
            output.s(item);
          }
          else {
            // Only the legacy tags below consult a DEK-Info header. The first comma-separated
            // field becomes the cipher name, and the second feeds the IV. Without that header,
            // both stay null when passed to DecryptKeyBlob.
            string cipher = null;
            byte[] iv = null;
            if (blockHeaders != null && SystemUtil.SyncGet(blockHeaders, "DEK-Info") != null) {
              string[] dekInfo = StringUtil.g((string) SystemUtil.SyncGet(blockHeaders, "DEK-Info"), ",", true);
              cipher = dekInfo[0];
              iv = StringUtil.c(8, StringUtil.nx(dekInfo[1]));
            }
            if (tag.Equals("RSA PRIVATE KEY")) {
              // The body is passed through DecryptKeyBlob before loading. The numbers 1, 2 and 3
              // passed to LoadKeyOfType select RSA, DSA and EC for the three legacy private-key
              // tags.
              body = DecryptKeyBlob(body, password, cipher, iv, false);
              LoadKeyOfType(key, 1, body);
              if (storeType != null) {
                storeType[0] = isBlob ? 7 : 6;
              }
              item = new ResultItem();
              item.c = key;
              item.e = StringUtil.nF(gc(key));
              output.s(item);
              privateKey = key;
            }
            else if (tag.Equals("DSA PRIVATE KEY")) {
              body = DecryptKeyBlob(body, password, cipher, iv, false);
              LoadKeyOfType(key, 2, body);
              if (storeType != null) {
                storeType[0] = isBlob ? 7 : 6;
              }
              item = new ResultItem();
              item.c = key;
              item.e = StringUtil.nF(gc(key));
              output.s(item);
              privateKey = key;
            }
            else if (tag.Equals("EC PRIVATE KEY")) {
              body = DecryptKeyBlob(body, password, cipher, iv, false);
              LoadKeyOfType(key, 3, body);
              if (storeType != null) {
                storeType[0] = isBlob ? 7 : 6;
              }
              item = new ResultItem();
              item.c = key;
              item.e = StringUtil.nF(gc(key));
              output.s(item);
              privateKey = key;
            }
            else if (tag.Equals("RSA PUBLIC KEY")) {
              ParsePublicPem(key, StringUtil.nM(StringUtil.Q(body, "RSA PUBLIC KEY")));
              if (storeType != null) {
                storeType[0] = isBlob ? 7 : 6;
              }
              item = new ResultItem();
              item.c = key;
              item.e = StringUtil.nF(gc(key));
              item.c.s(StringUtil.F(body));
              output.s(item);
            }
            else if (tag.Equals("DSA PUBLIC KEY")) {
              ParsePublicPem(key, StringUtil.nM(StringUtil.Q(body, "DSA PUBLIC KEY")));
              if (storeType != null) {
                storeType[0] = isBlob ? 7 : 6;
              }
              item = new ResultItem();
              item.c = key;
              item.e = StringUtil.nF(gc(key));
              item.c.s(StringUtil.F(body));
              output.s(item);
            }
            else if (tag.Equals("EC PUBLIC KEY")) {
              ParsePublicPem(key, StringUtil.nM(StringUtil.Q(body, "EC PUBLIC KEY")));
              if (storeType != null) {
                storeType[0] = isBlob ? 7 : 6;
              }
              item = new ResultItem();
              item.c = key;
              item.e = StringUtil.nF(gc(key));
              item.c.s(StringUtil.F(body));
              output.s(item);
            }
            else if (tag.Equals("SECURITY KEY")) {
              SecurityKeyData securityKey = new SecurityKeyData();
              // Unlike the other tags, this one is parsed from the whole input text rather than
              // the block body. Its store-type code is 20 whatever isBlob is.
              securityKey.U(text, password);
              if (storeType != null) {
                storeType[0] = 20;
              }
              item = new ResultItem();
              item.gng = securityKey;
              item.e = data;
              output.s(item);
            }
            else {
              if (log != null) {
                log.j("Unknown PEM tag (" + tag + ") was ignored.\r\n");
              }
            }
          }
        }
        // Exactly two blocks, one certificate and one private key: they are combined with the
        // password into a new blob and fed back through ProcessInput. The items already emitted
        // for the two blocks stay in output.
        if (tags.Count == 2 && certificate != null && privateKey != null) {
          byte[] combined = g(certificate.U.h, password, privateKey, (Certificate) null);
          // This recursion cannot loop through the file path branch, because ProcessInput passes
          // allowFilePath as false. It also does not touch storeType, which is why the code is set
          // again just below.
          ProcessInput(output, combined, password);
          if (storeType != null) {
            storeType[0] = isBlob ? 7 : 6;
          }
        }
        else {
          // With more blocks, or when this is not a simple pair, the PEM code is applied only if
          // the sink's st method returns true.
          if (certificate != null && privateKey != null) {
            if (output.st()) {
              if (storeType != null) {
                storeType[0] = isBlob ? 7 : 6;
              }
            }
          }
        }
      }
      else {
        // Base64 text is decoded into data before the binary attempts. The text variable keeps the
        // original string for the text-format attempts further down.
        if (IsBase642(text)) {
          data = StringUtil.x(text);
        }
        // Binary candidates are tried in order: PFX, X509 certificate, PKCS7, BCFKS. Each failure
        // is logged and the next format is tried.
        if (Asn1Stream.Ac(data, true)) {
          try {
            PfxData pfx = new PfxData();
            pfx.v(data, password);
            if (storeType != null) {
              storeType[0] = isBlob ? 3 : 2;
            }
            ResultItem item = new ResultItem();
            item.k = pfx;
            item.e = data;
            output.s(item);
            if (log != null) {
              log.j("Successfully parsed ASN.1 input data as PFX certificate.\r\n");
            }
            return;
          }
          catch (Exception ex) {
            if (log != null) {
              log.j("Parsing ASN.1 input data as PFX certificate failed: " + PgpException.c(ex) + "\r\n");
            }
            // A PgpException with code 500 from the PFX parser ends the whole search. storeType is
            // left as PFX, but no item is emitted.
            if (ex is PgpException && ((PgpException) ex).w() == 500) {
              if (storeType != null) {
                storeType[0] = isBlob ? 3 : 2;
              }
              return;
            }
          }
          try {
            // From here on, the first parser that succeeds emits its item and returns, so later
            // formats are never tried.
            CertificateData certificate = new CertificateData(data);
            if (storeType != null) {
              storeType[0] = isBlob ? 7 : 6;
            }
            ResultItem item = new ResultItem();
            item.U = certificate;
            item.e = StringUtil.Q(data, "CERTIFICATE");
            output.s(item);
            if (log != null) {
              log.j("Successfully parsed ASN.1 input data as X509 certificate.\r\n");
            }
            return;
          }
          catch (Exception ex) {
            if (log != null) {
              log.j("Parsing ASN.1 input data as X509 certificate failed: " + PgpException.c(ex) + "\r\n");
            }
          }
          try {
            Pkcs7Data pkcs7 = new Pkcs7Data();
            pkcs7.F(data);
            if (storeType != null) {
              storeType[0] = isBlob ? 12 : 11;
            }
            ResultItem item = new ResultItem();
            item.a = pkcs7;
            item.e = data;
            output.s(item);
            if (log != null) {
              log.j("Successfully parsed ASN.1 input data as P7B certificate.\r\n");
            }
            return;
          }
          catch (Exception ex) {
            if (log != null) {
              log.j("Parsing ASN.1 input data as P7B certificate failed: " + PgpException.c(ex) + "\r\n");
            }
          }
          try {
            BcfksData bcfks = new BcfksData();
            bcfks.U(data, password);
            if (storeType != null) {
              storeType[0] = isBlob ? 22 : 21;
            }
            ResultItem item = new ResultItem();
            item.R = bcfks;
            item.e = data;
            output.s(item);
            if (log != null) {
              log.j("Successfully parsed ASN.1 input data as PFX certificate.\r\n");
            }
            return;
          }
          catch (Exception ex) {
            if (log != null) {
              log.j("Parsing ASN.1 input data as BCFKS certificate failed: " + PgpException.c(ex) + "\r\n");
            }
          }
        }
        // The text formats that follow are tried on the original string even when the binary
        // attempts used decoded Base64 bytes.
        try {
          ParseXmlKey(text, certificates, keys);
          if (storeType != null) {
            storeType[0] = isBlob ? 17 : 16;
          }
          // ParseXmlKey fills both lists completely before anything is emitted. Certificates are
          // emitted first, then keys, each in list order.
          for (int i = 0; i < certificates.Count; i++) {
            ResultItem item = new ResultItem();
            item.U = (CertificateData) certificates[i];
            item.e = StringUtil.Q(item.U.F(), "CERTIFICATE");
            output.s(item);
          }
          for (int i = 0; i < keys.Count; i++) {
            ResultItem item = new ResultItem();
            item.c = (KeyDecodeResult) keys[i];
            item.e = StringUtil.nF(gc(item.c));
            output.s(item);
          }
          if (log != null) {
            log.j("Successfully parsed ASCII input data as XML.\r\n");
          }
          return;
        }
        catch (Exception ex) {
          if (log != null) {
            log.j("Parsing input data as XML failed: " + PgpException.c(ex) + "\r\n");
          }
        }
        try {
          KeyDecodeResult key = new KeyDecodeResult();
          // PPK is tried after XML and before JWK.
          LoadPuttyKey(key, text, password);
          if (storeType != null) {
            storeType[0] = isBlob ? 15 : 14;
          }
          ResultItem item = new ResultItem();
          item.c = key;
          item.e = StringUtil.nF(gc(key));
          output.s(item);
          if (log != null) {
            log.j("Successfully parsed ASCII input data as PPK.\r\n");
          }
          return;
        }
        catch (Exception ex) {
          if (log != null) {
            log.j("Parsing input data as PPK failed: " + PgpException.c(ex) + "\r\n");
          }
          // A failure whose message equals DecodeErrorMessage ends the search with the PPK store
          // type set and no item emitted. Any other PPK failure moves on to JWK.
          if (PgpException.c(ex).Equals(DecodeErrorMessage)) {
            if (storeType != null) {
              storeType[0] = isBlob ? 15 : 14;
            }
            if (log != null) {
              log.j("Parsing PPK failed: " + DecodeErrorMessage + "\r\n");
            }
            return;
          }
        }
        try {
          KeyDecodeResult key = new KeyDecodeResult();
          ParseJsonWebKey(key, text);
          if (storeType != null) {
            storeType[0] = isBlob ? 19 : 18;
          }
          ResultItem item = new ResultItem();
          item.c = key;
          item.e = StringUtil.nF(gc(key));
          output.s(item);
          if (log != null) {
            log.j("Successfully parsed ASCII input data as JWK.\r\n");
          }
          return;
        }
        catch (Exception ex) {
          if (log != null) {
            log.j("Parsing input data as JWK failed: " + PgpException.c(ex) + "\r\n");
          }
        }
        try {
          // For a single-line input, the loop below runs once, over the whole text.
          string[] lines = new string[1];
          lines[0] = text;
          // Several "ssh-" or "ecdsa-" lines are split and parsed one by one. Any line that fails
          // throws, and after that no more lines are tried, but items already added for earlier
          // lines stay in output.
          bool multiLine = (text.StartsWith("ssh-", StringComparison.Ordinal)
              || text.StartsWith("ecdsa-", StringComparison.Ordinal)) && (text.Contains("\n") || text.Contains("\r"));
          if (multiLine) {
            text = text.Replace("\r\n", "\n").Replace("\r", "\n");
            lines = StringUtil.P(text, "\n", true, false);
          }
          for (int i = 0; i < lines.Length; i++) {
            text = lines[i];
            KeyDecodeResult key = new KeyDecodeResult();
            ParseSshPublicKeyLine(key, text);
            if (storeType != null) {
              // Here the pair is reversed compared with the others: in-memory input gives 10 and
              // file input gives 13. FormatName maps both to "SSH Public Key".
              storeType[0] = isBlob ? 10 : 13;
            }
            ResultItem item = new ResultItem();
            item.c = key;
            item.e = StringUtil.nF(gc(key));
            // Only when at least two fields come back is the second one attached to the key. A
            // line with a single field gets no such value.
            string[] fields = StringUtil.P(text, " ", true, false);
            if (fields.Length >= 2) {
              item.c.s(StringUtil.nF(fields[1]));
            }
            output.s(item);
            if (log != null) {
              log.j("Successfully parsed ASCII input data as OpenSSH public key.\r\n");
            }
          }
          // Reached only if every line parsed. A failure on any line jumps to the catch below, and
          // the raw-blob attempt still runs.
          return;
        }
        catch (Exception ex) {
          if (log != null) {
            log.j("Parsing input data as OpenSSH public key failed: " + PgpException.c(ex) + "\r\n");
          }
        }
        try {
          KeyDecodeResult key = new KeyDecodeResult();
          // This last attempt parses data, which holds the decoded bytes when the input was
          // Base64, and the raw input otherwise.
          ParseSshPublicKeyBlob(key, data);
          if (storeType != null) {
            storeType[0] = isBlob ? 10 : 13;
          }
          ResultItem item = new ResultItem();
          item.c = key;
          item.e = StringUtil.nF(gc(key));
          output.s(item);
          if (log != null) {
            log.j("Successfully parsed ASCII input data as SSH public key without header.\r\n");
          }
          return;
        }
        catch (Exception ex) {
          if (log != null) {
            log.j("Parsing input data as SSH public key without header failed: " + PgpException.c(ex) + "\r\n");
          }
        }
        // When nothing matched, no item is emitted and storeType keeps its reset value 0, which
        // FormatName reports as "User".
        if (log != null) {
          log.j("All attempts to parse the input data failed.\n");
        }
      }
    }

    /// <summary>
    /// Accepts only standard Base64 characters, allows whitespace between runs, and allows up to
    /// two trailing '=' followed only by whitespace. The characters counted, padding included, must
    /// be a nonzero multiple of four. "-" and "_" are rejected.
    /// </summary>
    public static bool IsBase642(string text)
    {
      int position = 0;
      int length = text.Length;
      char current = ' ';
      position = SkipWhitespace(text, position);
      // Empty or all-whitespace text is not Base64.
      if (position >= length) {
        return false;
      }
      int count = 0;
      while (true) {
        while (position < length) {
          current = text[position];
          bool isBase64Char = current == '/' || current == '+' || (current >= '0' && current <= '9') || (current >= 'a' && current <= 'z') || (current >= 'A' && current <= 'Z');
          if (!isBase64Char) {
            break;
          }
          position++;
          count++;
        }
        if (position >= length) {
          break;
        }
        // A whitespace run is skipped and scanning resumes. If the text ends inside that run, the
        // loop exits and the final count check decides.
        if (current == ' ' || current == '\t' || current == '\r' || current == '\n') {
          while (position < length && (current == ' ' || current == '\t' || current == '\r' || current == '\n')) {
            position++;
            if (position < length) {
              current = text[position];
            }
          }
          if (position >= length) {
            break;
          }
        }
        else if (current == '=') {
          position++;
          count++;
          if (position < length && text[position] == '=') {
            position++;
            count++;
          }
          break;
        }
        else {
          return false;
        }
      }
      position = SkipWhitespace(text, position);
      // Example: "QUJD" counts 4 and gives true; "QQ==" also counts 4 and gives true; "QUJ" counts
      // 3 and gives false.
      return position >= length && count > 0 && count % 4 == 0;
    }

    /// <summary>
    /// Maps the store-type codes written by ParseAndStore to labels. Paired codes share a label,
    /// and any code not listed, such as 20, falls to "Unknown".
    /// </summary>
    public static string FormatName(int storeType)
    {
      string name;
      switch (storeType) {
        case 0: {
          name = "User";
          break;
        }
        case 1: {
          name = "Machine";
          break;
        }
        case 2:
        case 3: {
          name = "PFX";
          break;
        }
        case 4:
        case 5: {
          name = "JKS";
          break;
        }
        case 6:
        case 7: {
          name = "PEM";
          break;
        }
        case 8:
        case 9: {
          name = "Public Key";
          break;
        }
        case 11:
        case 12: {
          name = "P7B";
          break;
        }
        case 10:
        case 13: {
          name = "SSH Public Key";
          break;
        }
        case 14:
        case 15: {
          name = "PPK";
          break;
        }
        case 16:
        case 17: {
          name = "XML";
          break;
        }
        case 18:
        case 19: {
          name = "JWK";
          break;
        }
        case 21:
        case 22: {
          name = "BCFKS";
          break;
        }
        case 99: {
          name = "Auto";
          break;
        }
        default: {
          name = "Unknown";
          break;
        }
      }
      return name;
    }

    /// <summary>
    /// Returns only the CERTIFICATE blocks, re-armoured with "\n" line endings in input order. The
    /// array is empty when the text has no PEM blocks or no certificates.
    /// </summary>
    public static string[] ExtractCertificates(string text)
    {
      ObjectList tags = new ObjectList();
      ObjectList headers = new ObjectList();
      ObjectList bodies = new ObjectList();
      StringList certificates = new StringList();
      if (ReadPemBlocks(text, tags, headers, bodies)) {
        for (int i = 0; i < tags.Count; i++) {
          if (tags[i].Equals("CERTIFICATE")) {
            certificates.Add("-----BEGIN CERTIFICATE-----\n" + StringUtil.U((byte[]) bodies[i]) + "\n-----END CERTIFICATE-----\n");
          }
        }
      }
      string[] result = certificates.ToArray();
      return result;
    }

    /// <summary>
    /// Sends a GET when body is null and a POST otherwise, and returns the response bytes only for
    /// HTTP 200. Any other status gives an empty array.
    /// </summary>
    private static byte[] DownloadBytes(string url, ObjectList headers, byte[] body)
    {
      HttpWebRequest request = null;
      HttpWebResponse response = null;
      MemoryStream result = new MemoryStream();
      try {
        // Every exception is swallowed by the empty catch. A failure before reading returns no
        // bytes, and a failure mid-read returns the bytes read so far.
        try {
          request = (HttpWebRequest) WebRequest.Create(url);
          request.Method = body == null ? "GET" : "POST";
          request.AllowAutoRedirect = true;
          if (headers != null) {
            // headers is a flat list of alternating names and values, so the loop steps by two and
            // reads the value at i + 1.
            for (int i = 0; i < headers.v(); i += 2) {
              string name = (string) headers.P(i);
              // Content-Type must go through the ContentType property, because HttpWebRequest
              // rejects that header when it is added through Headers.Add.
              if (StringUtil.DP(name, "Content-Type")) {
                request.ContentType = (string) headers.P(i + 1);
              }
              else {
                request.Headers.Add((string) headers.P(i), (string) headers.P(i + 1));
              }
            }
          }
          if (body != null) {
            Stream requestStream = request.GetRequestStream();
            requestStream.Write(body, 0, body.Length);
          }
          response = (HttpWebResponse) request.GetResponse();
          if (response.StatusCode == HttpStatusCode.OK) {
            Stream responseStream = response.GetResponseStream();
            byte[] buffer = new byte[4096];
            int read = responseStream.Read(buffer, 0, buffer.Length);
            while (read > 0) {
              result.Write(buffer, 0, read);
              read = responseStream.Read(buffer, 0, buffer.Length);
            }
          }
        }
        catch {
        }
      }
      finally {
        if (response != null) {
          response.Close();
        }
      }
      byte[] bytes = result.ToArray();
      return bytes;
    }

    /// <summary>
    /// Forwards to ExecuteWithOffset with offset 0.
    /// </summary>
    public static uint ExecuteDefault(Certificate certificate, ObjectList chain, string name, string location, int flags, string setting, string options, string[] includes, string[] excludes)
    {
      uint status = ExecuteWithOffset(certificate, chain, name, location, flags, setting, options, includes, excludes, 0);
      return status;
    }

    /// <summary>
    /// Forwards to VerifyChain, adding an empty string before location, true and a trailing empty
    /// string, and returns its status unchanged.
    /// </summary>
    public static uint ExecuteWithOffset(Certificate certificate, ObjectList chain, string name, string location, int flags, string setting, string options, string[] includes, string[] excludes, int offset)
    {
      uint status = VerifyChain(certificate, chain, name, "", location, flags, setting, options, includes, excludes, offset, true, "");
      return status;
    }
  }
}
