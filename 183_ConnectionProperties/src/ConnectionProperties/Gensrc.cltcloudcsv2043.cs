/*
 * Decodes RSA, DSA, ECDSA and Edwards/Montgomery-curve keys from several encodings into a
 * caller-supplied KeyDecodeResult: PuTTY PPK text, JSON Web Keys, PEM blocks, encrypted or plain
 * PKCS#8, an encrypted SSH2 container, OpenSSH public key lines and blobs, and openssh-key-v1
 * private keys. Each entry point fills the result in place, first setting KeyType (1 RSA, 2 DSA, 3
 * ECDSA, 4 Edwards/Montgomery) and then the matching parameter holder. Several paths hand off to
 * one another: ParsePublicPem to ApplyPublicKeyData, ParsePrivatePem and LoadKeyOfType to
 * ParsePkcs8Key, ParseSshPublicKeyLine to ParseSshPublicKeyBlob, and ParsePkcs8PrivateKey to
 * LoadKeyOfType once decryption is done. The code's own failures are raised as PgpException,
 * mostly with code 271 for unknown formats or algorithms and 280 for decoding or password
 * failures.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Security.Cryptography;

namespace ConnectionProperties {
    internal sealed partial class CertificateChainValidator2 {

        /// <summary>
        /// Parses the PPK headers and the Public and Private sections, passes the Private section
        /// through DecryptAes256WithKey, then uses the algorithm name from the public blob to
        /// decide which fields come from which blob. Public values are read from the public blob
        /// and secret values from the private blob, each in a fixed order.
        /// </summary>
        public static void LoadPuttyKey( KeyDecodeResult   key,  string content,  string password) {
            Hashtable   headers       =  new Hashtable();
            Hashtable   sections      =  new Hashtable();
            // IsValidPpkContent fills headers (name to value) and sections (Public, Private) as a
            // side effect. A false result means the text is not recognized as PPK, and the method
            // throws code 271 before reading any header.
            bool        ok            =      IsValidPpkContent((string)content, headers, sections);
            byte[]      derivedKey    =  null;
            if(!ok) {
                throw new PgpException  (271, "Cannot open certificate store: PPK encoding method is unknown.");
            }
            string      encryption    =  (string)SystemUtil.SyncGet(headers, "Encryption");
            string      publicData    =  (string)SystemUtil.SyncGet(sections, "Public");
            string      privateData   =  (string)SystemUtil.SyncGet(sections, "Private");
            // The Argon2 branch runs only for a file that has the PuTTY-User-Key-File-3 header and
            // an Encryption value of aes256-cbc, compared ignoring case. The flag is inverted: ok
            // is false exactly when both hold. For example, a version-3 file with Encryption none
            // leaves ok true and derivedKey null.
            ok = !headers.ContainsKey("PuTTY-User-Key-File-3") || !StringUtil.EqualsIgnoreCase(encryption, "aes256-cbc");
            if(!ok) {
                // Cipher support is checked before KDF support. When both are missing, the caller
                // sees code 4001, not 280.
                ok = !CipherEngine.IsCipherUnavailable();
                if(!ok) {
                    throw new PgpException  (4001, CipherUnavailableMessage);
                }
                ok = !CipherEngine.IsKdfUnavailable();
                if(!ok) {
                    throw new PgpException  (280, KdfUnavailableMessage);
                }
                // Every failure inside this block is reported as code 280 with DecodeErrorMessage.
                // This includes a missing Argon2 header, because int.Parse throws on null, and a
                // non-numeric value such as "abc".
                try {
                    Argon2Kdf     kdf = new Argon2Kdf(); {
                        kdf.SetVariant       ((string)SystemUtil.SyncGet(headers, "Key-Derivation"));

                        kdf.SetMemory        (int.Parse((string)SystemUtil.SyncGet(headers, "Argon2-Memory")                ));
                        kdf.SetPasses        (int.Parse((string)SystemUtil.SyncGet(headers, "Argon2-Passes")                ));
                        kdf.SetParallelism   (int.Parse((string)SystemUtil.SyncGet(headers, "Argon2-Parallelism")           ));
                        // The salt header is hex text, so a header of "a1b2" becomes the two bytes
                        // 0xA1 0xB2.
                        kdf.SetSalt          (StringUtil.HexToBytes   ((string)SystemUtil.SyncGet(headers, "Argon2-Salt")   ));

                        byte[]  passwordBytes = StringUtil.GetBytes(password);
                        // The whole password byte array goes into the KDF. The resulting
                        // derivedKey is used only by DecryptAes256WithKey below.
                        derivedKey   =  kdf                .DeriveKey     (passwordBytes, 0, passwordBytes.Length);
                    }   
                } catch(Exception) {
                    throw new PgpException  (280, DecodeErrorMessage);
                }
            }
            // The private section is normalized and then handed to DecryptAes256WithKey along with
            // derivedKey, the password and the Encryption header. That helper therefore receives a
            // null derivedKey whenever the Argon2 branch was skipped. The public section is only
            // normalized, never decrypted.
            SshPacket   privatePacket   =  new SshPacket  (DecryptAes256WithKey(NormalizeKeyBytes(StringUtil.GetBytes(privateData)), derivedKey, password, encryption));
            SshPacket   publicPacket    =  new SshPacket  (NormalizeKeyBytes(StringUtil.GetBytes(publicData)));
            string      algorithm;
            algorithm = "";
            try {
                // The algorithm name is the first string of the public blob. A malformed blob is
                // rethrown as code 271, wrapping the original PgpException.
                algorithm = publicPacket.ReadString();
            } catch(PgpException    ex) {
                throw     new PgpException  ((Exception)ex, 271, "Cannot open certificate store: Unknown key structure. Please verify that the PEM data is correctly encoded.");
            }
            // Each branch below uses the same inverted test: ok is false when the name matches.
            // Comparisons ignore case, so "SSH-RSA" also selects RSA.
            ok = !StringUtil.EqualsIgnoreCase(algorithm, "ssh-rsa");
            if(!ok) {
                key.KeyType    =  1;
                try {
                    // RSA reads e and then n from the public blob, and d, p, q and the inverse of
                    // q from the private blob. DP and DQ are not set on this path. Any read
                    // failure becomes code 280.
                    key.RsaParameters.Exponent = publicPacket.ReadBytes();
                    key.RsaParameters.Modulus = publicPacket.ReadBytes();
                    key.RsaParameters.D = privatePacket.ReadBytes();
                    key.RsaParameters.P = privatePacket.ReadBytes();
                    key.RsaParameters.Q = privatePacket.ReadBytes();
                    key.RsaParameters.InverseQ = privatePacket.ReadBytes();
                } catch(Exception) {
                    throw new PgpException  (280, DecodeErrorMessage);
                }
            } else {
                ok = !StringUtil.EqualsIgnoreCase(algorithm, "ssh-dss");
                if(!ok) {
                    key.KeyType    =  2;
                    try {
                        // DSA takes p, q, g and y from the public blob and only x from the private
                        // blob.
                        key.DsaParameters.P = publicPacket.ReadBytes();
                        key.DsaParameters.Q = publicPacket.ReadBytes();
                        key.DsaParameters.G = publicPacket.ReadBytes();
                        key.DsaParameters.Y = publicPacket.ReadBytes();
                        key.DsaParameters.X = privatePacket.ReadBytes();
                    } catch(Exception) {
                        throw new PgpException  (280, DecodeErrorMessage);
                    }
                } else {
                    ok = !StringUtil.EqualsIgnoreCase(algorithm, "ssh-ed25519") && !StringUtil.EqualsIgnoreCase(algorithm, "ssh-ed448");
                    if(!ok) {
                        // Both Edwards algorithms share KeyType 4 and differ only in CurveId: 3
                        // for ssh-ed25519 and 4 for ssh-ed448. Each blob contributes exactly one
                        // byte string.
                        key.KeyType    =  4;
                        byte[]          privateKey  =  null;
                        byte[]          publicKey   =  null;
                        try {
                            privateKey  =  privatePacket.ReadBytes();
                            publicKey   =  publicPacket.ReadBytes();
                        } catch(Exception) {
                            throw new PgpException  (280, DecodeErrorMessage);
                        }
                        key.EddsaKey.CurveId = StringUtil.EqualsIgnoreCase(algorithm, "ssh-ed25519") ? 3 : 4;
                        key.EddsaKey.EncodedPublicKey = publicKey;
                        key.EddsaKey.EncodedPrivateKey = privateKey;
                    } else {
                        ok = !StringUtil.EqualsIgnoreCase(algorithm, "ecdsa-sha2-nistp256") && !StringUtil.EqualsIgnoreCase(algorithm, "ecdsa-sha2-nistp384") && !StringUtil.EqualsIgnoreCase(algorithm, "ecdsa-sha2-nistp521");
                        if(!ok) {
                            // ECDSA reads a curve name string and then a byte string from the
                            // public blob, and passes that byte string to LoadPrivateKey.
                            // PrivateKey is then set from the private blob without padding.
                            key.KeyType    =  3;
                            try {
                                key.EcdsaKey.CurveId = CurveIds.FromName(publicPacket.ReadString());
                                key.EcdsaKey.LoadPrivateKey(publicPacket.ReadBytes());
                                key.EcdsaKey.PrivateKey = privatePacket.ReadBytes();
                            } catch(Exception) {
                                throw new PgpException  (280, DecodeErrorMessage);
                            }
                        } else {
                            // A name matching none of the algorithms throws code 271 without
                            // changing KeyType.
                            throw new PgpException  (271, "Cannot open certificate store: Unrecognized SSH public key algorithm.");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads the whole JSON into a validating DOM before looking up "kty", so member order in
        /// the input does not matter. KeyType is set from kty, then every top-level member is
        /// visited and the fields for that type are stored.
        /// </summary>
        public static void ParseJsonWebKey( KeyDecodeResult   key,  string json) {
            JsonWebKeyReader  reader  =      new JsonWebKeyReader(null, new object());
            reader.SetMode(1);
            reader.SetBuildDom(true);
            reader.SetValidate(true);
            reader.Load(json);
            // A JWK without a top-level kty member is rejected with code 271 before any field is
            // read.
            if(!reader.TryXPath("/json/kty")) {
                throw new PgpException  (271, "No 'kty' found.");
            }
            string      kty     =  reader.GetXText();
            // kty matching is case-sensitive: "RSA" gives 1, "EC" gives 3 and "OKP" gives 4.
            // Anything else, such as "rsa" or "oct", throws. As elsewhere, w is false on a match.
            bool        w       =      !kty.Equals("RSA");
            byte[]      data    =  null;
            if(!w) {
                key.KeyType    =  1;
            } else {
                w = !kty.Equals("EC");
                if(!w) {
                    key.KeyType    =  3;
                } else {
                    w = !kty.Equals("OKP");
                    if(!w) {
                        key.KeyType    =  4;
                    } else {
                        throw new PgpException  (271, "Unsupported 'kty'.");
                    }
                }
            }
            // The cursor is moved to the root so GetXChildren returns the top-level members.
            // Inside the loop the cursor moves to each member in turn to read its text.
            reader.SetXPath("/json/");
            ObjectList children     =  reader.GetXChildren();
            for (int i = 0; i < children.Count; i++) {
                JsonItem     item  =  (JsonItem)children[i];
                string      name  =  item.GetName();
                reader.SetXPath("/json/"         + name);
                string      value  =  reader.GetXText();
                // KeyType is fixed before the loop, so at most one of the three type blocks below
                // acts on a member. Members a block does not name, such as "kty" or "use", set no
                // key field.
                w   =  !(key.KeyType == 3);
                if(!w) {
                    // EC "crv" values map case-sensitively to CurveId: P-256 gives 0, P-384 1,
                    // P-521 2, secp256k1 10, BP-256 14, BP-384 16 and BP-512 17. Any other value
                    // throws code 271, even if x and y are present.
                    w = !"crv".Equals(name);
                    if(!w) {
                        w = !"P-256".Equals(value);
                        if(!w) {
                            key.EcdsaKey.CurveId = 0;
                        } else {
                            w = !"P-384".Equals(value);
                            if(!w) {
                                key.EcdsaKey.CurveId = 1;
                            } else {
                                w = !"P-521".Equals(value);
                                if(!w) {
                                    key.EcdsaKey.CurveId = 2;
                                } else {
                                    w = !"secp256k1".Equals(value);
                                    if(!w) {
                                        key.EcdsaKey.CurveId = 10;
                                    } else {
                                        w = !"BP-256".Equals(value);
                                        if(!w) {
                                            key.EcdsaKey.CurveId = 14;
                                        } else {
                                            w = !"BP-384".Equals(value);
                                            if(!w) {
                                                key.EcdsaKey.CurveId = 16;
                                            } else {
                                                w = !"BP-512".Equals(value);
                                                if(!w) {
                                                    key.EcdsaKey.CurveId = 17;
                                                } else {
                                                    throw new PgpException  (271, "Unsupported 'crv' value.");
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    } else {
                        w = !"x".Equals(name);
                        if(!w) {
                            // Coordinates and the private scalar arrive Base64url-encoded and are
                            // stored decoded.
                            key.EcdsaKey.PublicX = StringUtil.Base64UrlDecode(value); 
                        } else {
                            w = !"y".Equals(name);
                            if(!w) {
                                key.EcdsaKey.PublicY = StringUtil.Base64UrlDecode(value); 
                            } else {
                                w = !"d".Equals(name);
                                if(!w) {
                                    key.EcdsaKey.PrivateKey = StringUtil.Base64UrlDecode(value); 
                                }
                            }
                        }
                    }
                }
                w   =  !(key.KeyType == 1);
                if(!w) {
                    // For RSA, every member's text is Base64url-decoded before its name is
                    // checked. Decoding therefore also runs on members that are not stored, such
                    // as "kty".
                    data = StringUtil.Base64UrlDecode(value);  
                    // RSA member names map one-to-one onto RsaParameters, including the CRT values
                    // dp, dq and qi. The PPK and SSH paths in this class do not set DP and DQ.
                    w  = !"n".Equals(name);
                    if(!w) {
                        key.RsaParameters.Modulus = data;
                    } else {
                        w = !"e".Equals(name);
                        if(!w) {
                            key.RsaParameters.Exponent = data;
                        } else {
                            w = !"d".Equals(name);
                            if(!w) {
                                key.RsaParameters.D = data;
                            } else {
                                w = !"p".Equals(name);
                                if(!w) {
                                    key.RsaParameters.P = data;
                                } else {
                                    w = !"q".Equals(name);
                                    if(!w) {
                                        key.RsaParameters.Q = data;
                                    } else {
                                        w = !"dp".Equals(name);
                                        if(!w) {
                                            key.RsaParameters.DP = data;
                                        } else {
                                            w = !"dq".Equals(name);
                                            if(!w) {
                                                key.RsaParameters.DQ = data;
                                            } else {
                                                w = !"qi".Equals(name);
                                                if(!w) {
                                                    key.RsaParameters.InverseQ = data;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                w   =  !(key.KeyType == 4);
                if(!w) {
                    w = !"crv".Equals(name);
                    if(!w) {
                        // OKP curves map Ed25519 to CurveId 3, Ed448 to 4 and X25519 to 5. X448 is
                        // set through its curve OID string instead of a numeric id. Any other crv
                        // throws code 271.
                        w = !"Ed25519".Equals(value);
                        if(!w) {
                            key.EddsaKey.CurveId = 3;
                        } else {
                            w = !"Ed448".Equals(value);
                            if(!w) {
                                key.EddsaKey.CurveId = 4;
                            } else {
                                w = !"X25519".Equals(value);
                                if(!w) {
                                    key.EddsaKey.CurveId = 5;
                                } else {
                                    w = !"X448".Equals(value);
                                    if(!w) {
                                        key.EddsaKey.SetCurveOid("1.3.101.111");
                                    } else {
                                        throw new PgpException  (271, "Unsupported 'crv' value.");
                                    }
                                }
                            }
                        }
                    } else {
                        w = !"x".Equals(name);
                        if(!w) {
                            // For OKP, "x" is the encoded public key and "d" the encoded private
                            // key, both stored exactly as decoded.
                            key.EddsaKey.EncodedPublicKey = StringUtil.Base64UrlDecode(value); 
                        } else {
                            w = !"d".Equals(name);
                            if(!w) {
                                key.EddsaKey.EncodedPrivateKey = StringUtil.Base64UrlDecode(value); 
                            }
                        }
                    }
                }
                // Every member, recognized or not, is also copied as raw text into key.Attributes.
                // The attribute name is built from "JWK_", the reader's current element and the
                // member name.
                SystemUtil.SyncSet((IDictionary)key.Attributes, (object)("JWK_" + reader.GetXElement() + "_" + name), (object)value);
            }
            // After the loop, the required members are enforced: RSA needs n and e, and EC needs x
            // and y. OKP has no such check, so an OKP key without "x" is accepted with
            // EncodedPublicKey left as it was.
            w   =  !(key.KeyType == 1);
            if(!w) {
                w = key.RsaParameters.Modulus != null && key.RsaParameters.Exponent != null;
                if(!w) {
                    throw new PgpException  (271, "RSA's 'n' and/or 'e' header is missing.");
                }
            }
            w   =  !(key.KeyType == 3);
            if(!w) {
                w = key.EcdsaKey.PublicX != null && key.EcdsaKey.PublicY != null;
                if(!w) {
                    throw new PgpException  (271, "ECDSA's 'x' and/or 'y' header is missing.");
                }
            }
        }

        /// <summary>
        /// Picks the private or public block reader by whether "PRIVATE KEY" appears anywhere in
        /// the text, case-sensitively. Either way, the resulting block is applied to key by
        /// ApplyKeyBlock.
        /// </summary>
        public static void ParsePemKey( KeyDecodeResult   key,  string pem) {
            PemKeyBlock block   =  null;
            bool        isPrivate  =      pem.IndexOf("PRIVATE KEY") >= 0;
            if(isPrivate) {
                block     =  ReadPrivateKeyBlock(pem);
            } else {
                block        =  ReadPublicKeyBlock(pem);
            }
            ApplyKeyBlock(key, block);
        }

        /// <summary>
        /// Optionally normalizes the input, and decrypts an encrypted PKCS#8 structure with the
        /// password when asked. It then reads the algorithm OID of the plain data and hands over to
        /// LoadKeyOfType. PBES2 with PBKDF2 and the older PBES1 schemes are accepted. Every
        /// exception, including the PgpExceptions raised here, is rethrown as code 271 with the
        /// "Failed to decode PKCS8 private key: " prefix plus the inner message.
        /// </summary>
        public static void ParsePkcs8PrivateKey( KeyDecodeResult   key,  byte[]      data,  bool        normalize,  bool        encrypted,  string      password) {
            Asn1Stream  asn     =  null;
            try {
                if(normalize) {
                    data    =  NormalizeKeyBytes(data);
                }
                if(encrypted) {
                    asn           =  new Asn1Stream(data);
                    // The encrypted octets are taken first and the algorithm identifier is read
                    // from the same root afterwards. From here until DecryptWithPassword, data
                    // holds ciphertext.
                    data          =  asn                                   .Child(0).GetChildData(1);
                    string      schemeOid   =  asn                         .Child(0).Child(0).GetOid();
                    Asn1Stream  kdfParams   =  null;
                    string      cipher      =  "";
                    byte[]      iv          =  null;
                    byte[]      salt        =  null;
                    int         iterations  =  0;
                    string      hash        =  "";
                    // 1.2.840.113549.1.5.13 is the PBES2 identifier. Its parameters nest a
                    // key-derivation identifier and an encryption-scheme identifier, each reached
                    // through its own Child path below.
                    if(schemeOid.Equals("1.2.840.113549.1.5.13")) {
                        string      kdfOid      =  asn                 .Child(0).Child(0).Child(1).Child(0).GetOid();
                        kdfParams   =  asn                             .Child(0).Child(0).Child(1).Child(0).Child(1);
                        // Salt and iteration count come from the PBKDF2 parameters. hash starts as
                        // hmacsha1, which stays in force unless a PRF is found.
                        salt        =  kdfParams.GetBytes();
                        iterations  =  kdfParams.GetInteger();
                        hash        =  "hmacsha1";
                        // The key length and PRF fields are optional, so the PRF may sit at index 2
                        // or 3; if it is absent the default "hmacsha1" stays in place.
                        string prfOid = null;
                        // The loop stops at the first index that yields an OID. A failing Child or
                        // GetOid call is swallowed, so a missing field just leaves prfOid null.
                        // Example: parameters with an HMAC-SHA256 identifier give "hmacsha256",
                        // while parameters with only salt and count keep "hmacsha1".
                        for(int prfIndex = 2; prfIndex < 4 && prfOid == null; prfIndex++) {
                            try {
                                prfOid = kdfParams.Child(prfIndex).GetOid();
                            } catch(Exception) {
                            }
                        }
                        // The HMAC-SHA256 OID switches the hash and the HMAC-SHA1 OID keeps the
                        // default. Any other PRF OID is rejected, with its value in the message.
                        if(prfOid != null && prfOid.Equals("1.2.840.113549.2.9")) {
                            hash        =  "hmacsha256";
                        } else if(prfOid != null && !prfOid.Equals("1.2.840.113549.2.7")) {
                            throw new PgpException  (271,
                                "Failed to decode PKCS8 private key: Unsupported PBKDF2 PRF. (OID: " + prfOid + ")");
                        }
                        // The encryption scheme supplies the cipher OID and, from its parameters,
                        // the IV.
                        Asn1Stream scheme  =  asn                      .Child(0).Child(0).Child(1).Child(1);
                        cipher                =  scheme.GetOid();
                        iv         =  scheme.GetBytes();
                        // Requires the KDF to be PBKDF2 (1.2.840.113549.1.5.12). This check runs
                        // only after salt, PRF, cipher and IV have been read.
                        if(!(kdfOid.Equals("1.2.840.113549.1.5.12") && schemeOid.Equals("1.2.840.113549.1.5.13"))) {
                            throw new PgpException  (271, "Failed to decode PKCS8 private key: Unsupported PBKDF or PBES2 algorithm.");
                        }
                        // Cipher OIDs are turned into the names DecryptWithPassword takes. Only
                        // 3DES-CBC, AES-128-CBC and AES-256-CBC are accepted; any other cipher OID
                        // throws with its value in the message.
                        if(cipher.Equals("1.2.840.113549.3.7")) {
                            cipher        =  "DES-EDE3-CBC";
                        } else if(cipher.Equals("2.16.840.1.101.3.4.1.2")) {
                            cipher        =  "AES-128-CBC";
                        } else if(cipher.Equals("2.16.840.1.101.3.4.1.42")) {
                            cipher        =  "AES-256-CBC";
                        } else {
                            throw new PgpException  (271, "Failed to decode PKCS8 private key: Unsupported encryption algorithm. (OID: " + cipher + ")");
                        }
                    } else {
                        // PBES1 schemes hold salt and iteration count directly in their
                        // parameters, and the scheme OID alone fixes both cipher and digest. iv
                        // stays null on this path.
                        kdfParams   =  asn                             .Child(0).Child(0).Child(1);
                        salt                  =  kdfParams.GetBytes();
                        iterations =  kdfParams.GetInteger();
                        if(schemeOid.Equals("1.2.840.113549.1.5.1")) {
                            cipher        =  "DES-CBC"; hash        =  "MD2";  
                        } else if(schemeOid.Equals("1.2.840.113549.1.5.4")) {
                            cipher        =  "RC2-CBC"; hash        =  "MD2";  
                        } else if(schemeOid.Equals("1.2.840.113549.1.5.3")) {
                            cipher        =  "DES-CBC"; hash        =  "MD5";  
                        } else if(schemeOid.Equals("1.2.840.113549.1.5.6")) {
                            cipher        =  "RC2-CBC"; hash        =  "MD5";  
                        } else if(schemeOid.Equals("1.2.840.113549.1.5.10")) {
                            cipher        =  "DES-CBC"; hash        =  "SHA1"; 
                        } else if(schemeOid.Equals("1.2.840.113549.1.5.11")) {
                            cipher        =  "RC2-CBC"; hash        =  "SHA1"; 
                        } else {
                            throw new PgpException  (271, "Failed to decode PKCS8 private key: Unsupported pbesType oid: " + schemeOid + ".");
                        }
                    }
                    // From here on, data holds the decrypted bytes, which are processed exactly
                    // like unencrypted input.
                    data                   =  DecryptWithPassword(data, password, cipher, salt, false, hash, iterations, iv);
                }
                // The key type comes from the algorithm OID inside the plain data. LoadKeyOfType
                // sets it on key before parsing.
                int         keyType        =  GetKeyTypeFromOid(GetAlgorithmOid(data));
                LoadKeyOfType(key, keyType, data);
            } catch(Exception ex) {
                throw new PgpException  (271, "Failed to decode PKCS8 private key: " + PgpException.GetMessage(ex));
            }
        }

        /// <summary>
        /// Reads a binary container made of a 32-bit magic value, a skipped 32-bit field, the key
        /// type name, the cipher name and an encrypted blob. The blob is decrypted by
        /// DecryptKeyBlob and read as multiple-precision integers in a type-specific order. A read
        /// failure there is reported as code 280 with the message that the password was incorrect.
        /// </summary>
        public static void ParseSsh2EncryptedKey( KeyDecodeResult   key,  byte[]      data,  string      password) {
            data           =  NormalizeKeyBytes (data);
            SshPacket   packet  =  new SshPacket  (data);
            string      message;
            // The first 32-bit value must equal the fixed magic constant. Anything else throws
            // code 271 before decryption is attempted.
            if(packet.ReadInt32() != 1064303083) {
                message     =  "Cannot open certificate store: Invalid header in \"SSH2 ENCRYPTED PRIVATE\" data.";
                throw new PgpException  (271, message);
            }
            packet.ReadInt32();
            string      keyTypeName  =  packet.ReadString();
            string      cipherName   =  packet.ReadString();
            data           =  packet.ReadBytes();
            // The null and true arguments go to DecryptKeyBlob as shown. The result replaces data
            // and is the only input to keyData.
            data           =  DecryptKeyBlob(data, password, cipherName, null, true);
            // Lowercasing with the invariant culture makes the prefix tests below independent of
            // input case and of the current culture. For example, "IF-MODN{SIGN{RSA..." still
            // selects RSA.
            keyTypeName                     =  keyTypeName.ToLower(CultureInfo.InvariantCulture);
            SshPacket   keyData =  new SshPacket(data);
            // RSA skips one 32-bit field and then reads e, d, n, the inverse of q, q and p, in
            // that order. Swapping any two reads would fill the wrong fields without raising an
            // error.
            if(keyTypeName.StartsWith("if-modn{sign{rsa", StringComparison.Ordinal)) {
                try {
                    key.KeyType    =  1;
                    keyData.ReadInt32();
                    key.RsaParameters.Exponent = keyData.ReadMpInt();
                    key.RsaParameters.D = keyData.ReadMpInt();
                    key.RsaParameters.Modulus = keyData.ReadMpInt();
                    key.RsaParameters.InverseQ = keyData.ReadMpInt();
                    key.RsaParameters.Q = keyData.ReadMpInt();
                    key.RsaParameters.P = keyData.ReadMpInt();
                } catch(Exception) {
                    message = "Error decoding key: Password was incorrect.";
                    throw new PgpException  (280, message);
                }
            } else if(keyTypeName.StartsWith("dl-modp{sign{dsa", StringComparison.Ordinal)) {
                // DSA skips two 32-bit fields and reads p, g, q, y and x. Here g comes before q,
                // unlike the SSH blob order used elsewhere in this class.
                try {
                    key.KeyType    =  2;
                    keyData.ReadInt32();
                    keyData.ReadInt32();
                    key.DsaParameters.P = keyData.ReadMpInt();
                    key.DsaParameters.G = keyData.ReadMpInt();
                    key.DsaParameters.Q = keyData.ReadMpInt();
                    key.DsaParameters.Y = keyData.ReadMpInt();
                    key.DsaParameters.X = keyData.ReadMpInt();
                } catch(Exception) {
                    message = "Error decoding key: Password was incorrect.";
                    throw new PgpException  (280, message);
                }
            } else if(keyTypeName.StartsWith("ec-modp", StringComparison.Ordinal)) {
                // For EC, the curve name is read first so GetKeyByteLength can report the target
                // size for PadToLength. The public key is then derived from the private value
                // instead of being read.
                try {
                    key.KeyType    =  3;
                    keyData.ReadInt32();
                    keyData.ReadInt32();
                    key.EcdsaKey.CurveId = CurveIds.FromName(keyData.ReadString());
                    key.EcdsaKey.PrivateKey = EcKey.PadToLength (keyData.ReadMpInt(), key.EcdsaKey.GetKeyByteLength());
                    key.EcdsaKey.DerivePublicKey();
                } catch(Exception) {
                    message = "Error decoding key: Password was incorrect.";
                    throw new PgpException  (280, message);
                }
            } else {
                // An unmatched type name throws code 280, after decryption has already run.
                throw new PgpException  (280, "Unsupported key type.");
            }
        }

        /// <summary>
        /// Accepts one key line: an algorithm name, a space, the key text, and an optional comment.
        /// Only the eight listed prefixes, each followed by a space, are accepted, and the match is
        /// case-sensitive. The key text is then passed to ParseSshPublicKeyBlob, which reads the
        /// algorithm name again from the blob.
        /// </summary>
        public static void ParseSshPublicKeyLine( KeyDecodeResult   key,  string      line) {
            line          =  line.Trim();
            if(line.StartsWith("ssh-rsa ", StringComparison.Ordinal) || line.StartsWith("ssh-dsa ", StringComparison.Ordinal) || line.StartsWith("ssh-dss ", StringComparison.Ordinal) || line.StartsWith("ssh-ed25519 ", StringComparison.Ordinal) || line.StartsWith("ssh-ed448 ", StringComparison.Ordinal) || line.StartsWith("ecdsa-sha2-nistp256 ", StringComparison.Ordinal) || line.StartsWith("ecdsa-sha2-nistp384 ", StringComparison.Ordinal) || line.StartsWith("ecdsa-sha2-nistp521 ", StringComparison.Ordinal)) {
                // Example: for "ssh-rsa AAAB c1", the first space is at 7, so start is 8. The next
                // space is at 12, so "c1" is stored as Comment and "AAAB" is the key text. With no
                // second space, end is -1 and the key text runs to the end of the line.
                int         end     =      line.IndexOf(' ');
                int         start   =  end + 1;
                end     =  line.IndexOf(' ', start);
                // A comment made only of spaces is not stored, and any existing Comment attribute
                // is left untouched.
                if(end > 0 && StringUtil.Slice(line, end + 1, line.Length).Trim().Length > 0) {
                    SystemUtil.SyncSet((IDictionary)key.Attributes, (object)"Comment", (object)StringUtil.Slice  (line, end + 1, line.Length).Trim());
                }
                line      =  StringUtil.Slice  (line, start, end > 0 ? end : line.Length);
                // The key text is converted with GetRawBytes, and the decoding is left to
                // NormalizeKeyBytes inside ParseSshPublicKeyBlob. The line prefix and the blob's
                // own algorithm name are never compared; the blob's name decides the parse.
                ParseSshPublicKeyBlob(key, StringUtil.GetRawBytes(line));
            } else {
                throw new PgpException  (271, "Cannot open certificate store: Unrecognized SSH public key algorithm.");
            }
        }

        /// <summary>
        /// Reads an SSH public key blob: the algorithm name, then the public fields in wire order.
        /// Only public parts are set. On the Edwards path, EncodedPrivateKey is set to null,
        /// replacing any value already in key.
        /// </summary>
        public static void ParseSshPublicKeyBlob( KeyDecodeResult   key,  byte[]      data) {
            data            =  NormalizeKeyBytes(data);
            SshPacket   packet  =  new SshPacket  (data);
            string      algorithm  =  "";
            try {
                algorithm     =  packet.ReadString();
            } catch(PgpException    ex) {
                throw     new PgpException  ((Exception)ex, 271, "Cannot open certificate store: Unknown key structure. Please verify that the PEM data is correctly encoded.");
            }
            // RSA blobs give e before n, and DSA blobs give p, q, g and y. Read failures in these
            // branches are reported as code 280.
            if(StringUtil.EqualsIgnoreCase(algorithm, "ssh-rsa")) {
                try {
                    key.KeyType    =  1;
                    key.RsaParameters.Exponent = packet.ReadBytes();
                    key.RsaParameters.Modulus = packet.ReadBytes();
                } catch(Exception) {
                    throw new PgpException  (280, "Error decoding key: Password was incorrect.");
                }
            } else if(StringUtil.EqualsIgnoreCase(algorithm, "ssh-dss")) {
                try {
                    key.KeyType    =  2;
                    key.DsaParameters.P = packet.ReadBytes();
                    key.DsaParameters.Q = packet.ReadBytes();
                    key.DsaParameters.G = packet.ReadBytes();
                    key.DsaParameters.Y = packet.ReadBytes();
                } catch(Exception) {
                    throw new PgpException  (280, "Error decoding key: Password was incorrect.");
                }
            } else if(algorithm.StartsWith("ecdsa-sha2-", StringComparison.Ordinal)) {
                try {
                    key.KeyType    =  3;
                    key.EcdsaKey.CurveId = CurveIds.FromName(packet.ReadString());
                    key.EcdsaKey.LoadPrivateKey(packet.ReadBytes());
                } catch(Exception) {
                    throw new PgpException  (280, "Error decoding key: Password was incorrect.");
                }
            } else if(StringUtil.EqualsIgnoreCase(algorithm, "ssh-ed25519") || StringUtil.EqualsIgnoreCase(algorithm, "ssh-ed448")) {
                // The Edwards branch has no try block, so a truncated blob surfaces whatever
                // ReadBytes throws rather than code 280.
                key.KeyType    =  4;
                key.EddsaKey.CurveId = StringUtil.EqualsIgnoreCase(algorithm, "ssh-ed25519") ? 3 : 4;
                key.EddsaKey.EncodedPublicKey = packet.ReadBytes();
                key.EddsaKey.EncodedPrivateKey = null;
            } else {
                throw new PgpException  (271, "Cannot open certificate store: Unrecognized SSH public key algorithm.");
            }
        }

        /// <summary>
        /// Reads the openssh-key-v1 layout in sequence: magic, cipher name, KDF name and options,
        /// two 32-bit fields, the public key (skipped), the private section length, then the
        /// private section. The private section is decrypted only when the KDF is bcrypt. It then
        /// yields the key fields, plus a comment for Edwards keys. Reads advance through the packet
        /// in order, so unused fields must still be read to reach later ones.
        /// </summary>
        public static void ParseOpenSshPrivateKey( KeyDecodeResult   key,  byte[]      data,  string      password) {
            try {
                byte[]      salt       =  new byte[0];
                // The key buffer defaults to 32 bytes and shrinks to 16 or 24 below for aes128 and
                // aes192 names. The IV buffer is always 16 bytes.
                byte[]      cipherKey  =  new byte[32];
                byte[]      cipherIv   =  new byte[16];
                int         rounds     =  0;
                SshPacket   packet     =  new SshPacket(data);
                // The magic is read as a C string and compared ignoring case. A mismatch throws a
                // PgpException without a code, which the final catch passes through as is.
                string      magic      =  packet.ReadCString();
                bool        ok         =      StringUtil.EqualsIgnoreCase(magic, "openssh-key-v1");

                if(!ok) {
                    throw new PgpException    ("Error decoding MAGIC.");
                }
                // Lowercasing lets the prefix and mode tests below work on any input case.
                // Example: "aes128-ctr" gives a 16-byte key and counter mode, while "aes256-cbc"
                // keeps 32 bytes and CBC.
                string      cipherName =  packet.ReadString().ToLower(CultureInfo.InvariantCulture);
                if(cipherName.StartsWith("aes128", StringComparison.Ordinal)) {
                    cipherKey          =  new byte[16];
                } else if(cipherName.StartsWith("aes192", StringComparison.Ordinal)) {
                    cipherKey          =  new byte[24];
                }
                string      kdfName    =  packet.ReadString();
                // With KDF "none", the options field is one string and is skipped whole; salt then
                // stays empty and rounds stays 0. Otherwise a 32-bit field is skipped and the salt
                // and round count are read.
                if(StringUtil.EqualsIgnoreCase(kdfName, "none")) {
                    packet.ReadString();
                } else {
                    packet.ReadInt32();
                    salt                   =  packet.ReadBytes();
                    rounds                 =  packet.ReadInt32();
                }
                // Two 32-bit fields are read and discarded before the public key type.
                packet.ReadInt32();
                packet.ReadInt32();
                // Key and IV are derived before the public section is read, and filled into the
                // key buffer sized for the named AES cipher and the 16-byte IV buffer.
                DeriveOpenSshKey(password, kdfName, salt, rounds, cipherKey, cipherIv);
                string      publicType =  packet.ReadString();
                // The public key fields are read and dropped according to their type. The key
                // values stored in the result come only from the private section.
                if(StringUtil.EqualsIgnoreCase(publicType, "ssh-rsa")) {
                    packet.ReadBytes();
                    packet.ReadBytes();
                } else if(StringUtil.EqualsIgnoreCase(publicType, "ssh-dss")) {
                    packet.ReadBytes();
                    packet.ReadBytes();
                    packet.ReadBytes();
                    packet.ReadBytes();
                } else if(publicType.StartsWith("ecdsa-sha2-", StringComparison.Ordinal)) {
                    packet.ReadString();
                    packet.ReadBytes();
                } else if(StringUtil.EqualsIgnoreCase(publicType, "ssh-ed25519") || StringUtil.EqualsIgnoreCase(publicType, "ssh-ed448")) {
                    packet.ReadBytes();
                }
                // privateLength is the number of raw bytes the decryption step reads. Without
                // bcrypt it is read but not used, and parsing continues straight into the private
                // section.
                int         privateLength     =      packet.ReadInt32();
                // Decryption depends only on the KDF name being bcrypt, compared ignoring case.
                // The cipher name must start with "aes" and contain "-cbc" or "-ctr"; otherwise a
                // PgpException naming the cipher is thrown. "-ctr" selects the mode value held in
                // counterMode.
                if(StringUtil.EqualsIgnoreCase(kdfName, "bcrypt")) {
                    const CipherMode counterMode = (CipherMode)6;
                    CipherEngine cipher      =  new CipherEngine();
                    CipherMode  mode;
                    if(!cipherName.StartsWith("aes", StringComparison.Ordinal)) {
                        throw new PgpException  ("Unsupported cipher name: " + cipherName);
                    }
                    if(cipherName.IndexOf("-cbc", StringComparison.Ordinal) > 0) {
                        mode        =  CipherMode.CBC;
                    } else if(cipherName.IndexOf("-ctr", StringComparison.Ordinal) > 0) {
                        mode        =  counterMode;
                    } else {
                        throw new PgpException  ("Unsupported cipher name: " + cipherName);
                    }
                    cipher.Init("aes", cipherKey, cipherIv, true, mode, PaddingMode.None);
                    // The ciphertext is decrypted without padding. The same packet object is then
                    // cleared and reloaded with the result, so the reads below work the same for
                    // encrypted and plain files.
                    byte[]      decrypted         =  cipher.Process(packet.ReadRaw(privateLength), 0, privateLength, true);
                    packet        .Clear();
                    packet        .Load(decrypted, 0, decrypted.Length);
                }
                // Two 32-bit fields at the start of the private section are read and discarded
                // without being compared to each other.
                packet.ReadInt32();
                packet.ReadInt32();
                string      keyTypeName  =  packet.ReadString();

                // RSA here is read as n, e, d, the inverse of q, p, q. This differs from the
                // public blob order, where e comes before n.
                if(StringUtil.EqualsIgnoreCase(keyTypeName, "ssh-rsa")) {
                    key.KeyType    =  1;
                    key.RsaParameters.Modulus = packet.ReadBytes();
                    key.RsaParameters.Exponent = packet.ReadBytes();
                    key.RsaParameters.D = packet.ReadBytes();
                    key.RsaParameters.InverseQ = packet.ReadBytes();
                    key.RsaParameters.P = packet.ReadBytes();
                    key.RsaParameters.Q = packet.ReadBytes();
                } else if(StringUtil.EqualsIgnoreCase(keyTypeName, "ssh-dss")) {
                    key.KeyType    =  2;
                    key.DsaParameters.P = packet.ReadBytes();
                    key.DsaParameters.Q = packet.ReadBytes();
                    key.DsaParameters.G = packet.ReadBytes();
                    key.DsaParameters.Y = packet.ReadBytes();
                    key.DsaParameters.X = packet.ReadBytes();
                } else if(keyTypeName.StartsWith("ecdsa-sha2-", StringComparison.Ordinal)) {
                    // ECDSA reads a curve name, then a byte string passed to LoadPrivateKey, then
                    // the private scalar, which PadToLength sizes to the curve's key byte length.
                    key.KeyType    =  3;
                    key.EcdsaKey.CurveId = CurveIds.FromName(packet.ReadString());
                    key.EcdsaKey.LoadPrivateKey(packet.ReadBytes());
                    key.EcdsaKey.PrivateKey = EcKey.PadToLength(packet.ReadBytes(), key.EcdsaKey.GetKeyByteLength());
                } else if(StringUtil.EqualsIgnoreCase(keyTypeName, "ssh-ed25519")) {
                    byte[]      publicKey =  packet.ReadBytes();
                    byte[]      keyPair   =  packet.ReadBytes();
                    string      comment   =  packet.ReadString();
                    // The key-pair field is split in half, and only the first half is copied as
                    // the private key; a 64-byte field gives bytes 0 to 31. The comment that
                    // follows is stored under the lower-case "comment" attribute, unlike the
                    // "Comment" attribute set by ParseSshPublicKeyLine.
                    byte[]      privateKey      =  new byte[keyPair.Length / 2];
                    IoUtil.CopyArray((Array)keyPair, 0, (Array)privateKey, 0, privateKey.Length);
                    key.KeyType    =  4;
                    key.EddsaKey.CurveId = 3;
                    key.EddsaKey.EncodedPrivateKey = privateKey;
                    key.EddsaKey.EncodedPublicKey = publicKey;
                    SystemUtil.SyncSet((IDictionary)key.Attributes, (object)"comment", (object)comment);
                } else if(StringUtil.EqualsIgnoreCase(keyTypeName, "ssh-ed448")) {
                    byte[]      publicKey =  packet.ReadBytes();
                    byte[]      keyPair   =  packet.ReadBytes();
                    string      comment   =  packet.ReadString();
                    // Ed448 uses the same halving, so a 114-byte field gives a 57-byte private
                    // key.
                    byte[]      privateKey      =  new byte[keyPair.Length / 2];
                    IoUtil.CopyArray((Array)keyPair, 0, (Array)privateKey, 0, privateKey.Length);
                    key.KeyType    =  4;
                    key.EddsaKey.CurveId = 4;
                    key.EddsaKey.EncodedPrivateKey = privateKey;
                    key.EddsaKey.EncodedPublicKey = publicKey;
                    SystemUtil.SyncSet((IDictionary)key.Attributes, (object)"comment", (object)comment);
                }
            } catch(PgpException      ex) {
                throw     ex;
            } catch(CryptographicException ex) {
                throw new PgpException  (271, "Failed to decode OpenSSH private key: " + PgpException.GetMessage(ex));
            } catch(Exception ex) {
                throw new PgpException  (271, "Failed to decode OpenSSH private key: " + PgpException.GetMessage(ex));
            }
        }

        /// <summary>
        /// Chooses the key type from the PEM label and hands the extracted bytes to
        /// ApplyPublicKeyData. The specific labels are checked before the generic "PUBLIC KEY",
        /// which each of them contains; otherwise an "RSA PUBLIC KEY" block would take the OID
        /// path. Only the generic label sets isPkcs8.
        /// </summary>
        public static void ParsePublicPem( KeyDecodeResult   key,  string      pem) {
            byte[]      data    =  null;
            bool        isPkcs8 =  false;
            bool        found   =      pem.IndexOf("RSA PUBLIC") >= 0;
            if(found) {
                 data = StringUtil.ExtractPemData(StringUtil.GetRawBytes(pem), "RSA PUBLIC KEY");
                key.KeyType    =  1;
            } else {
                found     =  pem.IndexOf("DSA PUBLIC") >= 0;
                if(found) {
                     data = StringUtil.ExtractPemData(StringUtil.GetRawBytes(pem), "DSA PUBLIC KEY");
                    key.KeyType    =  2;
                } else {
                    found  = pem.IndexOf("EC PUBLIC") >= 0;
                    if(found) {
                         data = StringUtil.ExtractPemData(StringUtil.GetRawBytes(pem), "EC PUBLIC KEY");
                        key.KeyType    =  3;
                    } else {
                        found = pem.IndexOf("PUBLIC KEY") >= 0;
                        if(found) {
                            isPkcs8   =  true;
                             data = StringUtil.ExtractPemData(StringUtil.GetRawBytes(pem), "PUBLIC KEY");
                            string   oid =  GetFirstOid (data);
                            if(oid.Equals("1.2.840.113549.1.1.1")) {
                                key.KeyType    =  1;
                            } else if(oid.Equals("1.2.840.10040.4.1")) {
                                key.KeyType    =  2;
                            } else if(oid.Equals("1.2.840.10045.2.1")) {
                                key.KeyType    =  3;
                            } else if(oid.Equals("1.3.101.112") || oid.Equals("1.3.101.113") || oid.Equals("1.3.101.110") || oid.Equals("1.3.101.111")) {
                                key.KeyType    =  4;
                            } else {
                                throw new PgpException  (271, "Unknown algorithm OID: " + oid);
                            }
                        } else {
                            throw new PgpException  (271, "Unknown key format.");
                        }
                    }
                }
            }
            ApplyPublicKeyData(key, data, isPkcs8);
        }

        /// <summary>
        /// Reads the public fields for key.KeyType from DER data, so KeyType must be set before the
        /// call. Every exception raised inside, including the unknown-type one, is caught and
        /// replaced by a single code 280 "Error decoding key: " exception carrying the inner
        /// message.
        /// </summary>
        private static void ApplyPublicKeyData( KeyDecodeResult   key,  byte[]  data,  bool    isPkcs8) {
            string      error   =  "";
            Asn1Stream  asn;
            try {
                asn     =  new Asn1Stream  (data);
                asn.Parse();
                if(key.KeyType == 1) {
                    // In the PKCS#8 form the algorithm OID is checked again. The RSA key sits in
                    // the bit string at element 1, which is parsed as a fresh structure holding
                    // the modulus and the exponent.
                    if(isPkcs8) {
                        if(!"1.2.840.113549.1.1.1".Equals(GetFirstOid(data))) {
                            throw new Exception(            "Invalid PKCS8 RSA key data.");
                        }
                        asn     =  new Asn1Stream (asn.Element(1).GetBitString());
                        asn.Parse();
                    }
                    key.RsaParameters.Modulus = asn.Element(0).GetBytes();
                    key.RsaParameters.Exponent = asn.Element(1).GetBytes();
                } else if(key.KeyType == 2) {
                    if(isPkcs8) {
                        if(!"1.2.840.10040.4.1".Equals(GetFirstOid(data))) {
                            throw new Exception(            "Invalid PKCS8 DSA key data");
                        }
                        // PKCS#8 DSA keeps p, q and g in the algorithm parameters and only y in
                        // the bit string. The bare form lists p, q, g and y as four top-level
                        // elements.
                        key.DsaParameters.P          =  asn.Element(0).Element(1).Element(0).GetBytes();
                        key.DsaParameters.Q          =  asn.Element(0).Element(1).Element(1).GetBytes();
                        key.DsaParameters.G          =  asn.Element(0).Element(1).Element(2).GetBytes();
                        asn     =  new Asn1Stream (asn.Element(1).GetBitString());
                        asn.Parse();
                        key.DsaParameters.Y          =  asn.GetBytes();
                    } else {
                        key.DsaParameters.P          =  asn.Element(0).GetBytes();
                        key.DsaParameters.Q          =  asn.Element(1).GetBytes();
                        key.DsaParameters.G          =  asn.Element(2).GetBytes();
                        key.DsaParameters.Y          =  asn.Element(3).GetBytes();
                    }
                } else if(key.KeyType == 3) {
                    // The ecPublicKey OID is required for both the "EC PUBLIC KEY" and the generic
                    // labels, because isPkcs8 is not consulted in this branch.
                    if(!"1.2.840.10045.2.1".Equals(GetFirstOid(data))) {
                        throw new Exception(            "Invalid PKCS8 ECC key data");
                    }
                    // Tag 48 is a DER SEQUENCE, meaning explicit curve parameters, which
                    // ParseEcPrivateKey turns into a curve OID. Otherwise the parameter is a
                    // named-curve OID and is set directly. The public point then comes from the
                    // bit string.
                    if(asn.Element(0).Element(1).GetTag() == 48) {
                        EcCurveOid curveOid = ParseEcPrivateKey(asn.Element(0).Element(1).GetBytes());
                        key.EcdsaKey.CurveId = CurveIds.FromOid(curveOid);
                    } else {
                        key.EcdsaKey.SetCurveOid(asn.Element(0).Element(1).GetOid());
                    }
                    key.EcdsaKey.LoadPrivateKey(asn.Element(1).GetBitString());
                } else if(key.KeyType == 4) {
                    // Edwards and Montgomery keys take the curve from the algorithm OID and store
                    // the bit string unchanged as the encoded public key.
                    key.EddsaKey.SetCurveOid(asn.Element(0).Element(0).GetOid());
                    key.EddsaKey.EncodedPublicKey = asn.Element(1).GetBitString();
                } else {
                    throw new PgpException(280, "Unknown key type.");
                }
            } catch(Exception ex) {
                error                      =  PgpException.GetMessage(ex);
            }
            // The exception is raised outside the try, so the code 280 exception is not itself
            // caught and rewrapped.
            if(!StringUtil.IsNullOrEmpty(error)) {
                throw new PgpException  (280, "Error decoding key: " + error);
            }
        }

        /// <summary>
        /// Works like ParsePublicPem but for private labels: RSA, DSA and EC labels are tested
        /// before the generic "PRIVATE KEY", and only the generic label sets isPkcs8. The generic
        /// path identifies the algorithm with GetAlgorithmOid rather than GetFirstOid. All paths
        /// end in ParsePkcs8Key.
        /// </summary>
        public static void ParsePrivatePem( KeyDecodeResult   key,  string      pem) {
            byte[]      data    =  null;
            bool        isPkcs8 =  false;
            bool        found   =      pem.IndexOf("RSA PRIVATE") >= 0;
            if(found) {
                 data = StringUtil.ExtractPemData(StringUtil.GetRawBytes(pem), "RSA PRIVATE KEY");
                key.KeyType    =  1;
            } else {
                found     =  pem.IndexOf("DSA PRIVATE") >= 0;
                if(found) {
                     data = StringUtil.ExtractPemData(StringUtil.GetRawBytes(pem), "DSA PRIVATE KEY");
                    key.KeyType    =  2;
                } else {
                    found  = pem.IndexOf("EC PRIVATE") >= 0;
                    if(found) {
                         data = StringUtil.ExtractPemData(StringUtil.GetRawBytes(pem), "EC PRIVATE KEY");
                        key.KeyType    =  3;
                    } else {
                        found = pem.IndexOf("PRIVATE KEY") >= 0;
                        if(found) {
                            isPkcs8   =  true;
                             data = StringUtil.ExtractPemData(StringUtil.GetRawBytes(pem), "PRIVATE KEY");
                            string   oid =  GetAlgorithmOid (data);
                            if(oid.Equals("1.2.840.113549.1.1.1")) {
                                key.KeyType    =  1;
                            } else if(oid.Equals("1.2.840.10040.4.1")) {
                                key.KeyType    =  2;
                            } else if(oid.Equals("1.2.840.10045.2.1")) {
                                key.KeyType    =  3;
                            } else if(oid.Equals("1.3.101.112") || oid.Equals("1.3.101.113") || oid.Equals("1.3.101.110") || oid.Equals("1.3.101.111")) {
                                key.KeyType    =  4;
                            } else {
                                throw new PgpException  (271, "Unknown algorithm OID: " + oid);
                            }
                        } else {
                            throw new PgpException  (271, "Unknown key format.");
                        }
                    }
                }
            }
            ParsePkcs8Key(key, data, isPkcs8);
        }

        /// <summary>
        /// Sets the given KeyType and parses data with ParsePkcs8Key, treating it as PKCS#8
        /// whenever GetAlgorithmOid finds an OID. String != compares content, so only an empty
        /// result counts as not PKCS#8.
        /// </summary>
        public static void LoadKeyOfType( KeyDecodeResult   key,  int       keyType,  byte[]      data) {
            key.KeyType    =  keyType;
            ParsePkcs8Key(key, data, GetAlgorithmOid(data) != "");
        }
    }
}
