/*
 * Fills an RXN key object from many key encodings: PuTTY PPK text, JSON Web Keys, PEM public and
 * private keys, PKCS#8 data that may be password-protected, SSH2 encrypted private keys, one-line
 * SSH public keys, SSH wire-format public blobs and OpenSSH private keys. Most entry points first
 * pick the key family and store it in key.eal (1 RSA, 2 DSA, 3 elliptic curve, 4 the
 * Edwards/Montgomery family), then write the matching component set: key.u for RSA, key.W for DSA,
 * key.eam for EC and key.G for family 4. Some entry points chain: ab hands its base64 body to aQ,
 * aF routes PEM text through kf or kw into ak, and p and aT both finish in j. Most failures
 * surface as RbQ, with code 271 for unrecognized formats and 280 for decoding or password
 * problems.
 */
using System;
using System.Collections;
using System.Globalization;

namespace rho220r {
  internal sealed partial class RXj {
    /// <summary>
    /// Value passed to sYz.i when the OpenSSH cipher name contains "-ctr"; it is cast from an
    /// integer rather than taken from a named enum member.
    /// </summary>
    private const System.Security.Cryptography.CipherMode CtrMode = (System.Security.Cryptography.CipherMode)6;

    /// <summary>
    /// Imports a PuTTY PPK key. G splits the text into header values and named sections; the
    /// "Public" and "Private" sections each go through B and feed their own RXv, and every key part
    /// is taken from whichever reader holds it.
    /// </summary>
    public static void s(RXN key, string text, string password) {
      Hashtable headers = new Hashtable();
      Hashtable sections = new Hashtable();
      string encryption;
      string publicBlob;
      string privateBlob;
      byte[] derivedKey;
      sEt argon;
      byte[] passwordBytes;
      RXv privateReader;
      RXv publicReader;
      string algorithm;
      string message;
      byte[] privateBytes;
      byte[] publicBytes;
      // A false result means the text could not be split into headers and sections; that is
      // reported as code 271.
      bool test = G(text, headers, sections);
      if (!test) {
        throw new RbQ(271, "Cannot open certificate store: PPK encoding method is unknown.");
      }
      encryption = (string)Ruh.a(headers, "Encryption");
      publicBlob = (string)Ruh.a(sections, "Public");
      privateBlob = (string)Ruh.a(sections, "Private");
      // derivedKey stays null unless the Argon2 branch runs, so p is still called with a null key
      // and the raw password for files that skip that branch.
      derivedKey = null;
      // test is false only when the file has the PuTTY-User-Key-File-3 header and Encryption
      // matches aes256-cbc; only then are the Argon2 parameters read and a key derived.
      test = !headers.ContainsKey("PuTTY-User-Key-File-3") || !Ruc.LN(encryption, "aes256-cbc");
      if (!test) {
        // A non-numeric Argon2 count or any exception thrown by these calls becomes code 280 with
        // the dzy message; the original exception is not attached.
        try {
          argon = new sEt();
          argon.D((string)Ruh.a(headers, "Key-Derivation"));
          argon.U(int.Parse((string)Ruh.a(headers, "Argon2-Memory")));
          argon.B(int.Parse((string)Ruh.a(headers, "Argon2-Passes")));
          argon.k(int.Parse((string)Ruh.a(headers, "Argon2-Parallelism")));
          argon.n(Ruc.Vs((string)Ruh.a(headers, "Argon2-Salt")));
          passwordBytes = Ruc.PR(password);
          derivedKey = argon.R(passwordBytes, 0, passwordBytes.Length);
        } catch (Exception) {
          throw new RbQ(280, dzy);
        }
      }
      // The private section is passed through p together with the derived key, password and
      // encryption name before it is read; the public section is used as B returns it.
      privateReader = new RXv(p(B(Ruc.PR(privateBlob)), derivedKey, password, encryption));
      publicReader = new RXv(B(Ruc.PR(publicBlob)));
      algorithm = "";
      try {
        // The first field of the public section names the algorithm; if it cannot be read, the RbQ
        // is rewrapped with a hint about the encoding.
        algorithm = publicReader.AJ();
      } catch (RbQ ex) {
        message = "Cannot open certificate store: Unknown key structure. Please verify that the PEM data is correctly encoded.";
        throw new RbQ(ex, 271, message);
      }
      test = !Ruc.LN(algorithm, "ssh-rsa");
      if (!test) {
        // For ssh-rsa the public reader supplies exponent then modulus and the private reader D,
        // P, Q and InverseQ in that order; swapping two calls would put bytes in the wrong
        // component. DP and DQ are not set here.
        key.eal = 1;
        try {
          key.u.Exponent = publicReader.Az();
          key.u.Modulus = publicReader.Az();
          key.u.D = privateReader.Az();
          key.u.P = privateReader.Az();
          key.u.Q = privateReader.Az();
          key.u.InverseQ = privateReader.Az();
        } catch (Exception) {
          throw new RbQ(280, dzy);
        }
      }
      else {
        test = !Ruc.LN(algorithm, "ssh-dss");
        if (!test) {
          // DSA takes P, Q, G and Y from the public section and only X from the private section.
          key.eal = 2;
          try {
            key.W.P = publicReader.Az();
            key.W.Q = publicReader.Az();
            key.W.G = publicReader.Az();
            key.W.Y = publicReader.Az();
            key.W.X = privateReader.Az();
          } catch (Exception) {
            throw new RbQ(280, dzy);
          }
        }
        else {
          test = !Ruc.LN(algorithm, "ssh-ed25519") && !Ruc.LN(algorithm, "ssh-ed448");
          if (!test) {
            // Ed25519 and Ed448 share family 4: djh becomes 3 for ssh-ed25519 and 4 otherwise. The
            // private field is read before the public one, but they come from separate readers, so
            // that order does not mix them.
            key.eal = 4;
            try {
              privateBytes = privateReader.Az();
              publicBytes = publicReader.Az();
            } catch (Exception) {
              throw new RbQ(280, dzy);
            }
            key.G.djh = Ruc.LN(algorithm, "ssh-ed25519") ? 3: 4;
            key.G.w = publicBytes;
            key.G.m = privateBytes;
          }
          else {
            test = !Ruc.LN(algorithm, "ecdsa-sha2-nistp256") && !Ruc.LN(algorithm, "ecdsa-sha2-nistp384") && !Ruc.LN(algorithm, "ecdsa-sha2-nistp521");
            if (!test) {
              // The public section holds a curve name, mapped to djh by RXY.v, followed by the
              // point bytes given to eam.t; the private section supplies only dje.
              key.eal = 3;
              try {
                key.eam.djh = RXY.v(publicReader.AJ());
                key.eam.t(publicReader.Az());
                key.eam.dje = privateReader.Az();
              } catch (Exception) {
                throw new RbQ(280, dzy);
              }
            }
            else {
              throw new RbQ(271, "Cannot open certificate store: Unrecognized SSH public key algorithm.");
            }
          }
        }
      }
    }

    /// <summary>
    /// Imports a JSON Web Key. The parser is loaded with the text, kty fixes key.eal before any
    /// member is examined, and one pass over the top-level members fills the component set of that
    /// family. Because the family is known first, member order in the JSON does not matter. Every
    /// member, recognized or not, is also copied into key.t.
    /// </summary>
    public static void aW(RXN key, string json) {
      Rsm parser = new Rsm(null, new object());
      parser.x(1);
      parser.w(true);
      parser.e(true);
      parser.nC(json);
      string keyType;
      RiN children;
      int index;
      Rsk child;
      string name;
      string value;
      byte[] bytes;
      // kty is required and must equal RSA, EC or OKP exactly (string Equals is ordinal and
      // case-sensitive); any other value, or none, is code 271.
      bool test = !parser.ny("/json/kty");
      if (!test) {
        keyType = parser.wo();
        test = !keyType.Equals("RSA");
        if (!test) {
          key.eal = 1;
        }
        else {
          test = !keyType.Equals("EC");
          if (!test) {
            key.eal = 3;
          }
          else {
            test = !keyType.Equals("OKP");
            if (!test) {
              key.eal = 4;
            }
            else {
              throw new RbQ(271, "Unsupported 'kty'.");
            }
          }
        }
      }
      else {
        throw new RbQ(271, "No 'kty' found.");
      }
      // After moving to /json/, wD yields the children that the loop walks by index; each pass
      // moves the parser to /json/<name> so that wo returns that member's value.
      parser.nn("/json/");
      children = parser.wD();
      for (index = 0; index < children.G(); index++) {
        child = (Rsk)children.t(index);
        name = child.G();
        parser.nn("/json/" + name);
        value = parser.wo();
        // Only the block for the current key.eal acts on a member; the three family checks are
        // separate ifs, but only one can match a given key.
        test = !(key.eal == 3);
        if (!test) {
          // EC curve names map to djh: P-256 gives 0, P-384 gives 1, P-521 gives 2 and secp256k1
          // gives 10; any other crv stops the import.
          test = !"crv".Equals(name);
          if (!test) {
            test = !"P-256".Equals(value);
            if (!test) {
              key.eam.djh = 0;
            }
            else {
              test = !"P-384".Equals(value);
              if (!test) {
                key.eam.djh = 1;
              }
              else {
                test = !"P-521".Equals(value);
                if (!test) {
                  key.eam.djh = 2;
                }
                else {
                  test = !"secp256k1".Equals(value);
                  if (!test) {
                    key.eam.djh = 10;
                  }
                  else {
                    throw new RbQ(271, "Unsupported 'crv' value.");
                  }
                }
              }
            }
          }
          else {
            // x, y and d are each converted with Ruc.O; other EC members are only copied into
            // key.t.
            test = !"x".Equals(name);
            if (!test) {
              key.eam.G = Ruc.O(value);
            }
            else {
              test = !"y".Equals(name);
              if (!test) {
                key.eam.djf = Ruc.O(value);
              }
              else {
                test = !"d".Equals(name);
                if (!test) {
                  key.eam.dje = Ruc.O(value);
                }
              }
            }
          }
        }
        test = !(key.eal == 1);
        if (!test) {
          // For RSA, every member's value goes through Ruc.O before its name is matched, and n, e,
          // d, p, q, dp, dq and qi each land in their own RSA field.
          bytes = Ruc.O(value);
          test = !"n".Equals(name);
          if (!test) {
            key.u.Modulus = bytes;
          }
          else {
            test = !"e".Equals(name);
            if (!test) {
              key.u.Exponent = bytes;
            }
            else {
              test = !"d".Equals(name);
              if (!test) {
                key.u.D = bytes;
              }
              else {
                test = !"p".Equals(name);
                if (!test) {
                  key.u.P = bytes;
                }
                else {
                  test = !"q".Equals(name);
                  if (!test) {
                    key.u.Q = bytes;
                  }
                  else {
                    test = !"dp".Equals(name);
                    if (!test) {
                      key.u.DP = bytes;
                    }
                    else {
                      test = !"dq".Equals(name);
                      if (!test) {
                        key.u.DQ = bytes;
                      }
                      else {
                        test = !"qi".Equals(name);
                        if (!test) {
                          key.u.InverseQ = bytes;
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
        test = !(key.eal == 4);
        if (!test) {
          // OKP curves: Ed25519 gives djh 3, Ed448 gives 4 and X25519 gives 5, while X448 is set
          // through key.G.B with its OID string rather than a number.
          test = !"crv".Equals(name);
          if (!test) {
            test = !"Ed25519".Equals(value);
            if (!test) {
              key.G.djh = 3;
            }
            else {
              test = !"Ed448".Equals(value);
              if (!test) {
                key.G.djh = 4;
              }
              else {
                test = !"X25519".Equals(value);
                if (!test) {
                  key.G.djh = 5;
                }
                else {
                  test = !"X448".Equals(value);
                  if (!test) {
                    key.G.B("1.3.101.111");
                  }
                  else {
                    throw new RbQ(271, "Unsupported 'crv' value.");
                  }
                }
              }
            }
          }
          else {
            test = !"x".Equals(name);
            if (!test) {
              key.G.w = Ruc.O(value);
            }
            else {
              test = !"d".Equals(name);
              if (!test) {
                key.G.m = Ruc.O(value);
              }
            }
          }
        }
        // The raw string value is stored under a name built from "JWK_", the result of
        // parser.wb(), an underscore and the member name; this runs for every member in every
        // family.
        Ruh.k(key.t, "JWK_" + parser.wb() + "_" + name, value);
      }
      // Only RSA and EC keys are checked for required members after the loop: RSA needs n and e,
      // and EC needs x and y. An OKP key without x is not rejected here.
      test = !(key.eal == 1);
      if (!test) {
        test = key.u.Modulus != null && key.u.Exponent != null;
        if (!test) {
          throw new RbQ(271, "RSA's 'n' and/or 'e' header is missing.");
        }
      }
      test = !(key.eal == 3);
      if (!test) {
        test = key.eam.G != null && key.eam.djf != null;
        if (!test) {
          throw new RbQ(271, "ECDSA's 'x' and/or 'y' header is missing.");
        }
      }
    }

    /// <summary>
    /// Text containing "PRIVATE KEY" anywhere, which includes an "ENCRYPTED PRIVATE KEY" label,
    /// goes to kf; all other PEM text goes to kw. Either way ak applies the resulting RXh to key.
    /// </summary>
    public static void aF(RXN key, string pem) {
      RXh keyInfo = null;
      bool test = !pem.Contains("PRIVATE KEY");
      if (!test) {
        keyInfo = kf(pem);
      }
      else {
        keyInfo = kw(pem);
      }
      ak(key, keyInfo);
    }

    /// <summary>
    /// Imports a PKCS#8 private key. When decode is set, the bytes first pass through B. When
    /// encrypted is set, the password decrypts the wrapper before O receives the inner structure.
    /// The scheme OID selects either the PBES2 path, which reads KDF and cipher parameters from
    /// nested elements, or one of six PBES1 schemes with a fixed cipher and digest.
    /// </summary>
    public static void p(RXN key, byte[] data, bool decode, bool encrypted, string password) {
      RiE asn = null;
      string schemeOid;
      RiE kdfParams;
      string cipherName;
      byte[] iv;
      byte[] salt;
      int iterations;
      string digest;
      string kdfOid;
      Exception error;
      try {
        RiE cipherParams;
        int keyType;
        bool test = !decode;
        if (!test) {
          data = B(data);
        }
        test = !encrypted;
        if (!test) {
          // data is replaced by asn.j(0).R(1) before any parameter is examined, so the later call
          // to b works on that value and not on the whole structure.
          asn = new RiE(data);
          data = asn.j(0).R(1);
          schemeOid = asn.j(0).j(0).jI();
          kdfParams = null;
          cipherName = "";
          iv = null;
          salt = null;
          iterations = 0;
          digest = "";
          // 1.2.840.113549.1.5.13 selects PBES2. The salt and iteration count come from the KDF
          // parameter element nested under index 1 of the scheme identifier.
          test = !schemeOid.Equals("1.2.840.113549.1.5.13");
          if (!test) {
            kdfOid = asn.j(0).j(0).j(1).j(0).jI();
            kdfParams = asn.j(0).j(0).j(1).j(0).j(1);
            salt = kdfParams.jy();
            iterations = kdfParams.f();
            // HMAC-SHA1 is the PBKDF2 default when no PRF is given. The key length is optional
            // too, so the PRF may sit at index 2 or 3; a missing element throws and is skipped.
            digest = "hmacsha1";
            string prfOid = null;
            for (int prfIndex = 2; prfIndex < 4 && prfOid == null; prfIndex++) {
              try {
                prfOid = kdfParams.j(prfIndex).jI();
              } catch (Exception) {
              }
            }
            // The HMAC-SHA256 OID switches the digest. The HMAC-SHA1 OID, or no PRF at all, keeps
            // hmacsha1. Any other PRF OID is rejected, with the OID in the message.
            if (prfOid != null && prfOid.Equals("1.2.840.113549.2.9")) {
              digest = "hmacsha256";
            }
            else if (prfOid != null && !prfOid.Equals("1.2.840.113549.2.7")) {
              throw new RbQ(271, "Failed to decode PKCS8 private key: Unsupported PBKDF2 PRF. (OID: " + prfOid + ")");
            }
            // The cipher element supplies both the algorithm OID and the IV that is later passed
            // to b.
            cipherParams = asn.j(0).j(0).j(1).j(1);
            cipherName = cipherParams.jI();
            iv = cipherParams.jy();
            // The KDF must be PBKDF2 (1.2.840.113549.1.5.12). This check runs after the PRF
            // search, so an unusual KDF may fail on the PRF test first.
            test = kdfOid.Equals("1.2.840.113549.1.5.12") && schemeOid.Equals("1.2.840.113549.1.5.13");
            if (!test) {
              throw new RbQ(271, "Failed to decode PKCS8 private key: Unsupported PBKDF or PBES2 algorithm.");
            }
            // Three cipher OIDs are accepted and renamed to the strings passed to b: triple DES,
            // AES-128 and AES-256, all in CBC mode.
            test = !cipherName.Equals("1.2.840.113549.3.7");
            if (!test) {
              cipherName = "DES-EDE3-CBC";
            }
            else {
              test = !cipherName.Equals("2.16.840.1.101.3.4.1.2");
              if (!test) {
                cipherName = "AES-128-CBC";
              }
              else {
                test = !cipherName.Equals("2.16.840.1.101.3.4.1.42");
                if (!test) {
                  cipherName = "AES-256-CBC";
                }
                else {
                  throw new RbQ(271, "Failed to decode PKCS8 private key: Unsupported encryption algorithm. (OID: " + cipherName + ")");
                }
              }
            }
          }
          else {
            // PBES1 parameters sit directly at index 1 and hold only a salt and an iteration
            // count, so iv stays null when b runs.
            kdfParams = asn.j(0).j(0).j(1);
            salt = kdfParams.jy();
            iterations = kdfParams.f();
            // Each PBES1 OID fixes one cipher and digest pair, DES or RC2 with MD2, MD5 or SHA1;
            // for example, 1.2.840.113549.1.5.3 gives DES-CBC with MD5.
            test = !schemeOid.Equals("1.2.840.113549.1.5.1");
            if (!test) {
              cipherName = "DES-CBC";
              digest = "MD2";
            }
            else {
              test = !schemeOid.Equals("1.2.840.113549.1.5.4");
              if (!test) {
                cipherName = "RC2-CBC";
                digest = "MD2";
              }
              else {
                test = !schemeOid.Equals("1.2.840.113549.1.5.3");
                if (!test) {
                  cipherName = "DES-CBC";
                  digest = "MD5";
                }
                else {
                  test = !schemeOid.Equals("1.2.840.113549.1.5.6");
                  if (!test) {
                    cipherName = "RC2-CBC";
                    digest = "MD5";
                  }
                  else {
                    test = !schemeOid.Equals("1.2.840.113549.1.5.10");
                    if (!test) {
                      cipherName = "DES-CBC";
                      digest = "SHA1";
                    }
                    else {
                      test = !schemeOid.Equals("1.2.840.113549.1.5.11");
                      if (!test) {
                        cipherName = "RC2-CBC";
                        digest = "SHA1";
                      }
                      else {
                        throw new RbQ(271, "Failed to decode PKCS8 private key: Unsupported pbesType oid: " + schemeOid + ".");
                      }
                    }
                  }
                }
              }
            }
          }
          // The result replaces data, so the type detection below sees the inner key structure
          // whether or not the input was encrypted.
          data = b(data, password, cipherName, salt, false, digest, iterations, iv);
        }
        // kh reads an OID from the structure and kL turns it into the family number that O stores
        // in key.eal.
        keyType = kL(kh(data));
        O(key, keyType, data);
      } catch (Exception ex) {
        error = ex;
        throw new RbQ(271, "Failed to decode PKCS8 private key: " + RbQ.a(error));
      }
    }

    /// <summary>
    /// Imports an SSH2 encrypted private key. After B, the data must start with a fixed magic
    /// value, followed by one further value, the key type string, the cipher name and the encrypted
    /// body. a decrypts the body with the password, and a second reader then takes the key fields
    /// from the result.
    /// </summary>
    public static void v(RXN key, byte[] data, string password) {
      data = B(data);
      RXv reader = new RXv(data);
      string message;
      int length;
      string keyType;
      string cipher;
      RXv keyReader;
      bool test = reader.Aq() == 1064303083;
      if (!test) {
        message = "Cannot open certificate store: Invalid header in \"SSH2 ENCRYPTED PRIVATE\" data.";
        throw new RbQ(271, message);
      }
      // Read only to move past the value that precedes the key type.
      length = reader.Aq();
      keyType = reader.AJ();
      cipher = reader.AJ();
      data = reader.Az();
      data = a(data, password, cipher, null, true);
      // The type string is lowercased with the invariant culture and matched by ordinal prefix, so
      // a type written as IF-MODN{SIGN{RSA... still selects RSA.
      keyType = keyType.ToLower(CultureInfo.InvariantCulture);
      keyReader = new RXv(data);
      test = !keyType.StartsWith("if-modn{sign{rsa", StringComparison.Ordinal);
      if (!test) {
        // A wrong password leaves unusable bytes, so any failure while reading fields is reported
        // as an incorrect password with code 280. After one skipped value, RSA fields come as e,
        // d, n, InverseQ, Q, P.
        try {
          key.eal = 1;
          keyReader.Aq();
          key.u.Exponent = keyReader.qT();
          key.u.D = keyReader.qT();
          key.u.Modulus = keyReader.qT();
          key.u.InverseQ = keyReader.qT();
          key.u.Q = keyReader.qT();
          key.u.P = keyReader.qT();
        } catch (Exception) {
          message = "Error decoding key: Password was incorrect.";
          throw new RbQ(280, message);
        }
      }
      else {
        test = !keyType.StartsWith("dl-modp{sign{dsa", StringComparison.Ordinal);
        if (!test) {
          try {
            // DSA skips two leading values and then reads P, G, Q, Y, X; G comes before Q here,
            // unlike in the PPK and OpenSSH readers.
            key.eal = 2;
            keyReader.Aq();
            keyReader.Aq();
            key.W.P = keyReader.qT();
            key.W.G = keyReader.qT();
            key.W.Q = keyReader.qT();
            key.W.Y = keyReader.qT();
            key.W.X = keyReader.qT();
          } catch (Exception) {
            message = "Error decoding key: Password was incorrect.";
            throw new RbQ(280, message);
          }
        }
        else {
          test = !keyType.StartsWith("ec-modp", StringComparison.Ordinal);
          if (!test) {
            try {
              // The curve name sets djh, the private value goes through skG.t with key.eam.U(),
              // and eam.k() is called only after djh and dje are both set.
              key.eal = 3;
              keyReader.Aq();
              keyReader.Aq();
              key.eam.djh = RXY.v(keyReader.AJ());
              key.eam.dje = skG.t(keyReader.qT(), key.eam.U());
              key.eam.k();
            } catch (Exception) {
              message = "Error decoding key: Password was incorrect.";
              throw new RbQ(280, message);
            }
          }
          else {
            // A type with none of the three prefixes is reported with code 280.
            throw new RbQ(280, "Unsupported key type.");
          }
        }
      }
    }

    /// <summary>
    /// Imports a one-line SSH public key of the form algorithm, base64 body, optional comment. The
    /// line is trimmed, the trailing text becomes the Comment property, and the body passes through
    /// Ruc.Pf before aQ reads it.
    /// </summary>
    public static void ab(RXN key, string line) {
      line = line.Trim();
      int spaceIndex;
      int start;
      string message;
      // The trailing space in each prefix rejects a name joined directly to its data. ssh-dsa is
      // accepted as well as ssh-dss, but aQ still checks the algorithm named inside the blob.
      bool test = !line.StartsWith("ssh-rsa ", StringComparison.Ordinal) && !line.StartsWith("ssh-dsa ", StringComparison.Ordinal) && !line.StartsWith("ssh-dss ", StringComparison.Ordinal) && !line.StartsWith("ssh-ed25519 ", StringComparison.Ordinal) && !line.StartsWith("ssh-ed448 ", StringComparison.Ordinal) && !line.StartsWith("ecdsa-sha2-nistp256 ", StringComparison.Ordinal) && !line.StartsWith("ecdsa-sha2-nistp384 ", StringComparison.Ordinal) && !line.StartsWith("ecdsa-sha2-nistp521 ", StringComparison.Ordinal);
      if (!test) {
        // Worked example: for "ssh-ed25519 AAAA my key" the first space is at 11, start is 12 and
        // the second space is at 16, so the comment becomes "my key" and the body is the text from
        // 12 up to 16, "AAAA".
        spaceIndex = line.IndexOf(' ');
        start = spaceIndex + 1;
        spaceIndex = line.IndexOf(' ', start);
        // With no second space, IndexOf returns -1, so no comment is stored and the body runs to
        // the end of the line.
        test = spaceIndex <= 0 || !(Ruc.x(line, spaceIndex + 1, line.Length).Trim().Length > 0);
        if (!test) {
          Ruh.k(key.t, "Comment", Ruc.x(line, spaceIndex + 1, line.Length).Trim());
        }
        line = Ruc.x(line, start, spaceIndex > 0 ? spaceIndex: line.Length);
        aQ(key, Ruc.Pf(line));
      }
      else {
        message = "Cannot open certificate store: Unrecognized SSH public key algorithm.";
        throw new RbQ(271, message);
      }
    }

    /// <summary>
    /// Reads a public key in SSH wire form after B: an algorithm string, then the public fields for
    /// that algorithm. Only the public half of the key is filled.
    /// </summary>
    public static void aQ(RXN key, byte[] blob) {
      blob = B(blob);
      RXv reader = new RXv(blob);
      string algorithm = "";
      string message;
      try {
        // If even the algorithm string cannot be read, the RbQ is rewrapped with a hint about the
        // encoding.
        algorithm = reader.AJ();
      } catch (RbQ ex) {
        message = "Cannot open certificate store: Unknown key structure. Please verify that the PEM data is correctly encoded.";
        throw new RbQ(ex, 271, message);
      }
      bool test = !Ruc.LN(algorithm, "ssh-rsa");
      if (!test) {
        try {
          // RSA blobs hold the exponent before the modulus, which is the reverse of the OpenSSH
          // private layout read in Q.
          key.eal = 1;
          key.u.Exponent = reader.Az();
          key.u.Modulus = reader.Az();
        } catch (Exception) {
          message = "Error decoding key: Password was incorrect.";
          throw new RbQ(280, message);
        }
      }
      else {
        test = !Ruc.LN(algorithm, "ssh-dss");
        if (!test) {
          try {
            key.eal = 2;
            key.W.P = reader.Az();
            key.W.Q = reader.Az();
            key.W.G = reader.Az();
            key.W.Y = reader.Az();
          } catch (Exception) {
            message = "Error decoding key: Password was incorrect.";
            throw new RbQ(280, message);
          }
        }
        else {
          // Any name with the ecdsa-sha2- prefix is accepted here; the curve comes from the string
          // that follows, through RXY.v, not from the algorithm name.
          test = !algorithm.StartsWith("ecdsa-sha2-", StringComparison.Ordinal);
          if (!test) {
            try {
              key.eal = 3;
              key.eam.djh = RXY.v(reader.AJ());
              key.eam.t(reader.Az());
            } catch (Exception) {
              message = "Error decoding key: Password was incorrect.";
              throw new RbQ(280, message);
            }
          }
          else {
            // Only ssh-ed25519 is handled in family 4, and key.G.m is set to null so no earlier
            // private value remains. An ssh-ed448 blob, which ab lets through, ends in the
            // unrecognized-algorithm error below.
            test = !Ruc.LN(algorithm, "ssh-ed25519");
            if (!test) {
              key.eal = 4;
              key.G.djh = 3;
              key.G.w = reader.Az();
              key.G.m = null;
            }
            else {
              message = "Cannot open certificate store: Unrecognized SSH public key algorithm.";
              throw new RbQ(271, message);
            }
          }
        }
      }
    }

    /// <summary>
    /// Imports an OpenSSH private key marked openssh-key-v1. The header gives the cipher, the KDF
    /// name and the KDF options. cipherKey and iv are passed to Rto.A with the password, salt and
    /// rounds, the public key is skipped, and for bcrypt the private section is decrypted with AES
    /// before the key fields are read from the same reader.
    /// </summary>
    public static void Q(RXN key, byte[] data, string password) {
      byte[] salt;
      byte[] cipherKey;
      byte[] iv;
      int rounds;
      RXv reader;
      string magic;
      string cipherName;
      string kdfName;
      string publicAlgorithm;
      int privateLength;
      System.Security.Cryptography.SymmetricAlgorithm cipher;
      Exception error;
      try {
        salt = new byte[0];
        // By default the key is 32 bytes, the AES-256 size, and the IV 16 bytes; cipher names
        // starting aes128 or aes192 shrink the key to 16 or 24 bytes before Rto.A and the
        // decryptor see it.
        cipherKey = new byte[32];
        iv = new byte[16];
        rounds = 0;
        reader = new RXv(data);
        magic = reader.AM();
        System.Security.Cryptography.ICryptoTransform decryptor;
        byte[] plain;
        string algorithm;
        byte[] publicBytes;
        byte[] privateBytes;
        string comment;
        byte[] seed;
        bool test = Ruc.LN(magic, "openssh-key-v1");
        if (!test) {
          throw new RbQ("Error decoding MAGIC.");
        }
        cipherName = reader.AJ().ToLower(CultureInfo.InvariantCulture);
        if (cipherName.StartsWith("aes128", StringComparison.Ordinal)) {
          cipherKey = new byte[16];
        }
        else if (cipherName.StartsWith("aes192", StringComparison.Ordinal)) {
          cipherKey = new byte[24];
        }
        kdfName = reader.AJ();
        // With KDF none, the single options string is read and ignored; otherwise the options hold
        // one skipped value, then the salt, then the round count.
        test = !Ruc.LN(kdfName, "none");
        if (!test) {
          reader.AJ();
        }
        else {
          reader.Aq();
          salt = reader.Az();
          rounds = reader.Aq();
        }
        // Two header values are skipped before the public key section.
        reader.Aq();
        reader.Aq();
        Rto.A(password, kdfName, salt, rounds, cipherKey, iv);
        // The public key is read only to move past it: RSA has two fields, DSA four, ECDSA a curve
        // name and a point, and Ed25519 or Ed448 one. Any other name skips nothing.
        publicAlgorithm = reader.AJ();
        test = !Ruc.LN(publicAlgorithm, "ssh-rsa");
        if (!test) {
          reader.Az();
          reader.Az();
        }
        else {
          test = !Ruc.LN(publicAlgorithm, "ssh-dss");
          if (!test) {
            reader.Az();
            reader.Az();
            reader.Az();
            reader.Az();
          }
          else {
            test = !publicAlgorithm.StartsWith("ecdsa-sha2-", StringComparison.Ordinal);
            if (!test) {
              reader.AJ();
              reader.Az();
            }
            else {
              test = !Ruc.LN(publicAlgorithm, "ssh-ed25519") && !Ruc.LN(publicAlgorithm, "ssh-ed448");
              if (!test) {
                reader.Az();
              }
            }
          }
        }
        privateLength = reader.Aq();
        // Decryption happens only for the bcrypt KDF; for any other KDF name the private section
        // is read as stored.
        test = !Ruc.LN(kdfName, "bcrypt");
        if (!test) {
          cipher = null;
          test = cipherName.StartsWith("aes", StringComparison.Ordinal);
          if (!test) {
            throw new RbQ("Unsupported cipher name: " + cipherName);
          }
          try {
            cipher = sYz.l("aes");
          } catch (Exception ex) {
            error = ex;
            throw new RbQ(271, RbQ.a(error));
          }
          // The suffix must appear after the first character, so aes256-ctr selects CtrMode and
          // aes128-cbc selects CBC; an AES name with neither suffix fails.
          test = cipherName.IndexOf("-cbc", StringComparison.Ordinal) <= 0;
          if (!test) {
            sYz.i(cipher, System.Security.Cryptography.CipherMode.CBC);
          }
          else {
            test = cipherName.IndexOf("-ctr", StringComparison.Ordinal) <= 0;
            if (!test) {
              sYz.i(cipher, CtrMode);
            }
            else {
              throw new RbQ("Unsupported cipher name: " + cipherName);
            }
          }
          // No padding is removed. Exactly privateLength bytes are taken and decrypted, so a
          // length that is not a multiple of the AES block makes TransformFinalBlock throw, and
          // that CryptographicException is wrapped below.
          sYz.Y(cipher, System.Security.Cryptography.PaddingMode.None);
          decryptor = cipher.CreateDecryptor(cipherKey, iv);
          plain = decryptor.TransformFinalBlock(reader.WD(privateLength), 0, privateLength);
          // The decrypted bytes are handed back to the same reader, and the field reads below
          // continue on that reader.
          reader.Ay();
          reader.H(plain, 0, plain.Length);
        }
        // Two values are skipped before the key type string.
        reader.Aq();
        reader.Aq();
        algorithm = reader.AJ();
        test = !Ruc.LN(algorithm, "ssh-rsa");
        if (!test) {
          // OpenSSH stores RSA as n, e, d, iqmp, p, q, so InverseQ is read before P and Q.
          key.eal = 1;
          key.u.Modulus = reader.Az();
          key.u.Exponent = reader.Az();
          key.u.D = reader.Az();
          key.u.InverseQ = reader.Az();
          key.u.P = reader.Az();
          key.u.Q = reader.Az();
        }
        else {
          test = !Ruc.LN(algorithm, "ssh-dss");
          if (!test) {
            key.eal = 2;
            key.W.P = reader.Az();
            key.W.Q = reader.Az();
            key.W.G = reader.Az();
            key.W.Y = reader.Az();
            key.W.X = reader.Az();
          }
          else {
            test = !algorithm.StartsWith("ecdsa-sha2-", StringComparison.Ordinal);
            if (!test) {
              // The point goes to eam.t, and the private value passes through skG.t with
              // key.eam.U() before it is stored in dje.
              key.eal = 3;
              key.eam.djh = RXY.v(reader.AJ());
              key.eam.t(reader.Az());
              key.eam.dje = skG.t(reader.Az(), key.eam.U());
            }
            else {
              test = !Ruc.LN(algorithm, "ssh-ed25519");
              if (!test) {
                // Only the first half of the private field is kept as the seed, copied by RuN.s;
                // for example, a 64-byte field yields a 32-byte seed. The comment is stored under
                // lowercase "comment", unlike the "Comment" property set by ab.
                publicBytes = reader.Az();
                privateBytes = reader.Az();
                comment = reader.AJ();
                seed = new byte[privateBytes.Length / 2];
                RuN.s(privateBytes, 0, seed, 0, seed.Length);
                key.eal = 4;
                key.G.djh = 3;
                key.G.m = seed;
                key.G.w = publicBytes;
                Ruh.k(key.t, "comment", comment);
              }
              else {
                test = !Ruc.LN(algorithm, "ssh-ed448");
                if (!test) {
                  publicBytes = reader.Az();
                  privateBytes = reader.Az();
                  comment = reader.AJ();
                  seed = new byte[privateBytes.Length / 2];
                  RuN.s(privateBytes, 0, seed, 0, seed.Length);
                  key.eal = 4;
                  key.G.djh = 4;
                  key.G.m = seed;
                  key.G.w = publicBytes;
                  Ruh.k(key.t, "comment", comment);
                }
              }
            }
          }
        }
      } catch (RbQ ex) {
        // RbQ errors pass through unchanged; CryptographicException and any other exception become
        // code 271 with the OpenSSH prefix.
        throw ex;
      } catch (System.Security.Cryptography.CryptographicException ex) {
        throw new RbQ(271, "Failed to decode OpenSSH private key: " + RbQ.a(ex));
      } catch (Exception ex) {
        error = ex;
        throw new RbQ(271, "Failed to decode OpenSSH private key: " + RbQ.a(error));
      }
    }

    /// <summary>
    /// Imports a PEM public key. For RSA, DSA and EC PUBLIC KEY blocks the label picks the family;
    /// a bare PUBLIC KEY block is treated as SubjectPublicKeyInfo, and the algorithm OID from kr
    /// picks the family. The DER is then walked with RiE, and any error is collected into errorText
    /// and reported once as code 280.
    /// </summary>
    public static void aC(RXN key, string pem) {
      byte[] der = null;
      bool isPkcs8 = false;
      string oid;
      string message;
      string errorText;
      RiE asn;
      svj curveParams;
      // The specific labels must be tested first because each of them also contains "PUBLIC KEY".
      bool test = !pem.Contains("RSA PUBLIC");
      if (!test) {
        der = Ruc.f(Ruc.Pf(pem), "RSA PUBLIC KEY");
        key.eal = 1;
      }
      else {
        test = !pem.Contains("DSA PUBLIC");
        if (!test) {
          der = Ruc.f(Ruc.Pf(pem), "DSA PUBLIC KEY");
          key.eal = 2;
        }
        else {
          test = !pem.Contains("EC PUBLIC");
          if (!test) {
            der = Ruc.f(Ruc.Pf(pem), "EC PUBLIC KEY");
            key.eal = 3;
          }
          else {
            test = !pem.Contains("PUBLIC KEY");
            if (!test) {
              isPkcs8 = true;
              der = Ruc.f(Ruc.Pf(pem), "PUBLIC KEY");
              oid = kr(der);
              // Algorithm OIDs map as follows: rsaEncryption to 1, DSA to 2, id-ecPublicKey to 3,
              // and the Ed25519, Ed448, X25519 and X448 OIDs to 4.
              test = !oid.Equals("1.2.840.113549.1.1.1");
              if (!test) {
                key.eal = 1;
              }
              else {
                test = !oid.Equals("1.2.840.10040.4.1");
                if (!test) {
                  key.eal = 2;
                }
                else {
                  test = !oid.Equals("1.2.840.10045.2.1");
                  if (!test) {
                    key.eal = 3;
                  }
                  else {
                    test = !oid.Equals("1.3.101.112") && !oid.Equals("1.3.101.113") && !oid.Equals("1.3.101.110") && !oid.Equals("1.3.101.111");
                    if (!test) {
                      key.eal = 4;
                    }
                    else {
                      message = "Unknown algorithm OID: " + oid;
                      throw new RbQ(271, message);
                    }
                  }
                }
              }
            }
            else {
              throw new RbQ(271, "Unknown key format.");
            }
          }
        }
      }
      errorText = "";
      try {
        asn = new RiE(der);
        asn.jW();
        test = !(key.eal == 1);
        if (!test) {
          test = !isPkcs8;
          if (!test) {
            // In the SubjectPublicKeyInfo form, the key bits in element 1 are parsed again as
            // their own structure holding modulus then exponent; the RSA PUBLIC KEY form has both
            // at the top level.
            test = "1.2.840.113549.1.1.1".Equals(kr(der));
            if (!test) {
              throw new Exception("Invalid PKCS8 RSA key data.");
            }
            asn = new RiE(asn.XD(1).jA());
            asn.jW();
            key.u.Modulus = asn.XD(0).jy();
            key.u.Exponent = asn.XD(1).jy();
          }
          else {
            key.u.Modulus = asn.XD(0).jy();
            key.u.Exponent = asn.XD(1).jy();
          }
        }
        else {
          test = !(key.eal == 2);
          if (!test) {
            test = !isPkcs8;
            if (!test) {
              test = "1.2.840.10040.4.1".Equals(kr(der));
              if (!test) {
                throw new Exception("Invalid PKCS8 DSA key data");
              }
              // DSA parameters P, Q and G sit in element 1 of the algorithm identifier, and Y is
              // the value parsed from the key bits in element 1.
              key.W.P = asn.XD(0).XD(1).XD(0).jy();
              key.W.Q = asn.XD(0).XD(1).XD(1).jy();
              key.W.G = asn.XD(0).XD(1).XD(2).jy();
              asn = new RiE(asn.XD(1).jA());
              asn.jW();
              key.W.Y = asn.jy();
            }
            else {
              // The DSA PUBLIC KEY label expects P, Q, G and Y as four top-level elements.
              key.W.P = asn.XD(0).jy();
              key.W.Q = asn.XD(1).jy();
              key.W.G = asn.XD(2).jy();
              key.W.Y = asn.XD(3).jy();
            }
          }
          else {
            test = !(key.eal == 3);
            if (!test) {
              // EC keys are always parsed as SubjectPublicKeyInfo, so even an EC PUBLIC KEY block
              // must carry the EC OID or it fails here.
              test = "1.2.840.10045.2.1".Equals(kr(der));
              if (!test) {
                throw new Exception("Invalid PKCS8 ECC key data");
              }
              // 48 is the DER SEQUENCE tag: explicit curve parameters go through kp and RXY.k,
              // while any other tag is read as a named-curve OID.
              test = !(asn.XD(0).XD(1).R() == 48);
              if (!test) {
                curveParams = kp(asn.XD(0).XD(1).jy());
                key.eam.djh = RXY.k(curveParams);
              }
              else {
                key.eam.B(asn.XD(0).XD(1).jI());
              }
              key.eam.t(asn.XD(1).jA());
            }
            else {
              test = !(key.eal == 4);
              if (!test) {
                // Family 4 takes its curve from the algorithm OID itself and the raw key bytes
                // from element 1.
                key.G.B(asn.XD(0).XD(0).jI());
                key.G.w = asn.XD(1).jA();
              }
              else {
                throw new RbQ(280, "Unknown key type.");
              }
            }
          }
        }
      } catch (Exception ex) {
        // The RbQ for an unknown type, raised inside the try, is caught here too, so it reaches
        // the caller as an "Error decoding key" message with code 280.
        errorText = RbQ.a(ex);
      }
      // errorText changes from its initial value only in the catch above, and Ruc.hn on it decides
      // whether the 280 error is thrown.
      test = Ruc.hn(errorText);
      if (!test) {
        throw new RbQ(280, "Error decoding key: " + errorText);
      }
    }

    /// <summary>
    /// Imports a PEM private key. The label, or for a bare PRIVATE KEY block the OID read by kh,
    /// sets key.eal, and j then parses the DER using the isPkcs8 flag.
    /// </summary>
    public static void aT(RXN key, string pem) {
      byte[] der = null;
      bool isPkcs8 = false;
      string oid;
      string message;
      // Specific labels come first because each also contains "PRIVATE KEY". In the OID branch,
      // the family 4 check accepts two literal OIDs plus the values held in skG.o and skG.T.
      bool test = !pem.Contains("RSA PRIVATE");
      if (!test) {
        der = Ruc.f(Ruc.Pf(pem), "RSA PRIVATE KEY");
        key.eal = 1;
      }
      else {
        test = !pem.Contains("DSA PRIVATE");
        if (!test) {
          der = Ruc.f(Ruc.Pf(pem), "DSA PRIVATE KEY");
          key.eal = 2;
        }
        else {
          test = !pem.Contains("EC PRIVATE");
          if (!test) {
            der = Ruc.f(Ruc.Pf(pem), "EC PRIVATE KEY");
            key.eal = 3;
          }
          else {
            test = !pem.Contains("PRIVATE KEY");
            if (!test) {
              isPkcs8 = true;
              der = Ruc.f(Ruc.Pf(pem), "PRIVATE KEY");
              oid = kh(der);
              test = !oid.Equals("1.2.840.113549.1.1.1");
              if (!test) {
                key.eal = 1;
              }
              else {
                test = !oid.Equals("1.2.840.10040.4.1");
                if (!test) {
                  key.eal = 2;
                }
                else {
                  test = !oid.Equals("1.2.840.10045.2.1");
                  if (!test) {
                    key.eal = 3;
                  }
                  else {
                    test = !oid.Equals("1.3.101.112") && !oid.Equals("1.3.101.113") && !oid.Equals(skG.o) && !oid.Equals(skG.T);
                    if (!test) {
                      key.eal = 4;
                    }
                    else {
                      message = "Unknown algorithm OID: " + oid;
                      throw new RbQ(271, message);
                    }
                  }
                }
              }
            }
            else {
              throw new RbQ(271, "Unknown key format.");
            }
          }
        }
      }
      // isPkcs8 is true only for the bare PRIVATE KEY label; RSA, DSA and EC labels reach j with
      // false.
      j(key, der, isPkcs8);
    }

    /// <summary>
    /// Stores the given family and parses der through j, passing true as the PKCS#8 flag whenever
    /// kh returns anything other than an empty string; p calls this after taking the family from
    /// the same OID.
    /// </summary>
    public static void O(RXN key, int keyType, byte[] der) {
      key.eal = keyType;
      j(key, der, kh(der) != "");
    }
  }
}
