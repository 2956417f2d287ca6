/*
 * Turns encoded key and certificate data into the program's key objects. PEM text is split into
 * labeled blocks by ReadPemBlocks, and GetPemData picks one block by label. DER key bytes are
 * walked with Asn1Reader, and DecodePkcs8Key fills the KeyMaterial slot that matches the key type.
 * XML key documents are walked into certificates and keys. GetAlgorithmOid and MapOidToKeyType
 * supply the OID and type code that DecodePkcs8Key branches on, and DecodeEcPrivateKey turns
 * explicit curve parameters into an EcPrivateKey whose curve id is then looked up.
 * CreateKeyFromName generates new keys by name, BuildCertificateChain links issuers, and
 * FindCertificateIndex searches certificates; all methods are static and keep no shared state.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace QueryEngine {
  internal sealed partial class ChainValidator {

    /// <summary>
    /// Fills the parameter slot of key that matches key.KeyType from DER bytes: 1 fills
    /// RsaParameters, 2 DsaParameters, 3 EcdsaKey and 4 EdKey. isPkcs8 says whether data is the
    /// wrapped form (version, algorithm identifier, octet string holding the inner key) or the bare
    /// inner structure. Any failure inside, including the unknown-type error, is caught and
    /// rethrown as one CertificateException with code 280 and the message prefixed.
    /// </summary>
    private static void DecodePkcs8Key(KeyMaterial key, byte[] data, bool isPkcs8)
    {
      bool flag;
      string error;
      Asn1Reader reader;

      // error stays empty on success, and that is how the check after the try tells success from
      // failure.
      error = "";
      try {
        reader = new Asn1Reader(data);

        // ParseAll splits the outer element into the children that GetChild indexes below.
        reader.ParseAll();

        flag = (key.KeyType == 1);
        if (flag) {
          flag = isPkcs8;
          if (flag) {
            // GetAlgorithmOid re-reads data from the start; malformed input yields an empty
            // string, which also fails this comparison.
            flag = "1.2.840.113549.1.1.1".Equals(GetAlgorithmOid(data));
            if (!flag) {
              throw new Exception("Invalid PKCS8 RSA key data");
            }

            // Child 2 of the wrapper is the octet string, and its content is itself a DER
            // sequence, so a new reader over that content replaces the outer one.
            reader = new Asn1Reader(reader.GetChild(2).ReadContent());
            
            reader.ParseAll();
            
            // Child 0 of the inner sequence is skipped, so the eight RSA values sit at children 1
            // to 8 in fixed order: modulus, public exponent, private exponent, the two primes, the
            // two CRT exponents and the coefficient.
            key.RsaParameters.Modulus = reader.GetChild(1).ReadContent();
            key.RsaParameters.Exponent = reader.GetChild(2).ReadContent();
            key.RsaParameters.D = reader.GetChild(3).ReadContent();
            key.RsaParameters.P = reader.GetChild(4).ReadContent();
            key.RsaParameters.Q = reader.GetChild(5).ReadContent();
            key.RsaParameters.DP = reader.GetChild(6).ReadContent();
            key.RsaParameters.DQ = reader.GetChild(7).ReadContent();
            key.RsaParameters.InverseQ = reader.GetChild(8).ReadContent();
          } else {
            // Without the wrapper the outer sequence already is the inner key, so the same child
            // indexes apply directly.
            key.RsaParameters.Modulus = reader.GetChild(1).ReadContent();
            key.RsaParameters.Exponent = reader.GetChild(2).ReadContent();
            key.RsaParameters.D = reader.GetChild(3).ReadContent();
            key.RsaParameters.P = reader.GetChild(4).ReadContent();
            key.RsaParameters.Q = reader.GetChild(5).ReadContent();
            key.RsaParameters.DP = reader.GetChild(6).ReadContent();
            key.RsaParameters.DQ = reader.GetChild(7).ReadContent();
            key.RsaParameters.InverseQ = reader.GetChild(8).ReadContent();
          }
        }
        else {
          flag = (key.KeyType == 2);
          if (flag) {
            flag = isPkcs8;
            if (flag) {
              flag = "1.2.840.10040.4.1".Equals(GetAlgorithmOid(data));
              if (!flag) {
                throw new Exception("Invalid PKCS8 DSA key data");
              }

              // In the wrapped form P, Q and G come from the algorithm identifier (child 1), whose
              // parameter sequence (its child 1) holds them as children 0 to 2.
              key.DsaParameters.P = reader.GetChild(1).GetChild(1).GetChild(0).ReadContent();
              key.DsaParameters.Q = reader.GetChild(1).GetChild(1).GetChild(1).ReadContent();
              key.DsaParameters.G = reader.GetChild(1).GetChild(1).GetChild(2).ReadContent();
              // X is taken from the content of the octet string at child 2; only P, Q, G and X are
              // set on this path.
              reader = new Asn1Reader(reader.GetChild(2).ReadContent());

              reader.ParseAll();

              key.DsaParameters.X = reader.ReadContent();
            }
            else
            {
              // The bare form lists P, Q, G, Y and X at children 1 to 5, with child 0 not read.
              key.DsaParameters.P = reader.GetChild(1).ReadContent();
              key.DsaParameters.Q = reader.GetChild(2).ReadContent();
              key.DsaParameters.G = reader.GetChild(3).ReadContent();
              key.DsaParameters.Y = reader.GetChild(4).ReadContent();
              key.DsaParameters.X = reader.GetChild(5).ReadContent();
            }
          } else {
            flag = (key.KeyType == 3);
            if (flag) {
              flag = isPkcs8;
              if (flag) {
                flag = "1.2.840.10045.2.1".Equals(GetAlgorithmOid(data));
                if (!flag) {
                  throw new Exception("Invalid PKCS8 ECC key data");
                }

                // Tag 48 is a DER SEQUENCE: explicit curve parameters are decoded and mapped to a
                // curve id, otherwise the parameter is read as a named-curve OID.
                flag = ((reader.GetChild(1).GetChild(1).GetTag() == 48));
                if (flag) {
                  EcPrivateKey curveKey;
                  
                  curveKey = DecodeEcPrivateKey(reader.GetChild(1).GetChild(1).ReadContent());
                  key.EcdsaKey.CurveId = EcCurveUtils.GetCurveId(curveKey);
                } else {
                  key.EcdsaKey.SetCurveFromOid(reader.GetChild(1).GetChild(1).ReadOid());
                }

                // From here on reader walks the inner EC key held in the octet string, so the code
                // below serves both the wrapped and the bare form.
                reader = reader.GetChild(2).GetContentReader();

                reader.ParseAll();
              }
              
              // Child 0 is not read; child 1 holds the private scalar.
              key.EcdsaKey.PrivateScalar = reader.GetChild(1).ReadContent();
              
              Asn1Reader curveParameters, publicKey;
              
              curveParameters = null;
              publicKey = null;
              
              // Four children means both optional tagged fields are present: [0] curve parameters
              // at child 2 and [1] public key at child 3. With three, the single optional field is
              // identified by its tag, using the constructed bit 0x20 plus low tag number 0 or 1.
              // With two, neither is set and any curve chosen above stands.
              flag = (reader.GetChildCount() == 4);
              if (flag)
              {
                curveParameters = reader.GetChild(2).GetChild(0);
                publicKey = reader.GetChild(3).GetChild(0);
              }
              else
              {
                flag = (reader.GetChildCount() == 3);
                if (flag)
                {
                  flag = (((reader.GetChild(2).GetTag() & 32) == 32) && ((reader.GetChild(2).GetTag() & 15) == 0));
                  if (flag)
                  {
                    curveParameters = reader.GetChild(2).GetChild(0);
                  }

                  flag = (((reader.GetChild(2).GetTag() & 32) == 32) && ((reader.GetChild(2).GetTag() & 15) == 1));
                  if (flag)
                  {
                    publicKey = reader.GetChild(2).GetChild(0);
                  }
                }
              }

              // Curve parameters found inside the key replace any curve already set from the
              // wrapper's algorithm identifier.
              flag = (curveParameters != null);
              if (flag)
              {
                // Bit 0x10 is set in a SEQUENCE tag (0x30) but not in an OID tag (0x06), so it
                // separates explicit parameters from a named curve.
                flag = ((curveParameters.GetTag() & 16) == 16);
                if (flag) {
                  EcPrivateKey curveKey;
                  
                  curveKey = DecodeEcPrivateKey(curveParameters.ReadContent());

                  key.EcdsaKey.CurveId = EcCurveUtils.GetCurveId(curveKey);
                } else {
                  key.EcdsaKey.SetCurveFromOid(curveParameters.ReadOid());
                }
              }
                      
              flag = (publicKey != null);
              if (flag)
              {
                // The public key arrives as a bit string holding the encoded point.
                key.EcdsaKey.DecodePoint(publicKey.ReadBitString());
              }
            } else {
              // This branch always reads the wrapped layout, whatever isPkcs8 says.
              flag = (key.KeyType == 4);
              if (flag) {
                int index;
                Asn1Reader privateKeyReader;

                key.EdKey.SetCurveFromOid(reader.GetChild(1).GetChild(0).ReadOid());
                
                // The octet string at child 2 wraps a second octet string, so its content is
                // parsed once more and the inner content is the raw private key.
                privateKeyReader = new Asn1Reader(reader.GetChild(2).ReadContent());
                privateKeyReader.Parse();

                key.EdKey.PrivateKey = privateKeyReader.ReadContent();
                
                // Optional trailing fields start at child 3. Constructed ones are skipped; a
                // primitive one whose tag has bits 0x80 and 0x01 set, as context tag [1] does,
                // supplies the encoded public key.
                for (index = 3; (reader.GetChildCount() > index); index++)
                {

                  flag = ((reader.GetChild(index).GetTag() & 32) == 32);
                  if (!flag)
                  {
                    flag = ((reader.GetChild(index).GetTag() & 129) == 129);
                    if (flag)
                    {
                      key.EdKey.EncodedPublicKey = reader.GetChild(index).ReadContent();
                    }
                  }
                }
                
                key.EdKey.ComputePublicKey();
              } else {
                throw new CertificateException(280, "Unknown key type.");
              }
            }
          }
        }
      } catch (Exception ex) {
        // Only the message is kept here and the throw happens after the try, so the wrapping
        // exception is not itself caught by this handler and wrapped again.
        error = CertificateException.GetErrorMessage(ex);
      }
      flag = (!ByteStringHelper.IsNullOrEmpty(error));
      if (flag) {
        throw new CertificateException(280, "Error decoding key: " + error);
      }
    }

    /// <summary>
    /// Generates a new key for algorithmName, matched ignoring case. RSA and DSA keys are resized
    /// to keySize and exported with their private parts; names starting with ECDSA or ED are mapped
    /// to a curve id, and keySize is not used for them. Any other name throws
    /// CryptographicException.
    /// </summary>
    public static KeyMaterial CreateKeyFromName(string algorithmName, int keySize)
    {
      KeyMaterial key = new KeyMaterial();
      AsymmetricAlgorithm algorithm;
      RSAParameters rsaParameters;
      DSAParameters dsaParameters;
      EcKey ecKey;
      bool flag;
      
        
      flag = ByteStringHelper.EqualsIgnoreCase(algorithmName, "RSA");
      if (flag) {
        algorithm = CryptoHelper.CreateAsymmetricAlgorithm("RSA");
        // The algorithm is passed by ref, so the object exported on the next line is whatever
        // ResizeAsymmetricKey leaves in the variable.
        CryptoHelper.ResizeAsymmetricKey(ref algorithm, keySize);
        // true asks for private parameters; the exported object is cast to the parameter type of
        // this branch.
        rsaParameters = (RSAParameters) CryptoHelper.ExportAsymmetricParameters(algorithm, true);

        key.KeyType = 1;
        key.RsaParameters = rsaParameters;
      } else {
        flag = ByteStringHelper.EqualsIgnoreCase(algorithmName, "DSA");
        if (flag) {
          algorithm = CryptoHelper.CreateAsymmetricAlgorithm("DSA");
          CryptoHelper.ResizeAsymmetricKey(ref algorithm, keySize);
          dsaParameters = (DSAParameters) CryptoHelper.ExportAsymmetricParameters(algorithm, true);

          key.KeyType = 2;
          key.DsaParameters = dsaParameters;
        } else {
          // The prefix test only routes to the curve table; an ECDSA name missing from that table
          // still throws at the end of it. For example, "ecdsa_p384" gets curve id 1.
          flag = algorithmName.ToUpper(CultureInfo.InvariantCulture).StartsWith("ECDSA", StringComparison.Ordinal);
          if (flag) {
            int curveId;
            
            flag = ByteStringHelper.EqualsIgnoreCase(algorithmName, "ECDSA_P256");
            if (flag) {
              curveId = 0;
            } else {
              flag = ByteStringHelper.EqualsIgnoreCase(algorithmName, "ECDSA_P384");
              if (flag) {
                curveId = 1;
              } else {
                flag = ByteStringHelper.EqualsIgnoreCase(algorithmName, "ECDSA_P521");
                if (flag) {
                  curveId = 2;
                } else {
                  flag = ByteStringHelper.EqualsIgnoreCase(algorithmName, "ECDSA_secp256k1");
                  if (flag) {
                    curveId = 10;
                  } else {
                    flag = ByteStringHelper.EqualsIgnoreCase(algorithmName, "ECDSA_secp224k1");
                    if (flag) {
                      curveId = 9;
                    } else {
                      flag = ByteStringHelper.EqualsIgnoreCase(algorithmName, "ECDSA_secp192k1");
                      if (flag) {
                        curveId = 8;
                      } else {
                        flag = ByteStringHelper.EqualsIgnoreCase(algorithmName, "ECDSA_secp160k1");
                        if (flag) {
                          curveId = 7;
                        } else {
                          flag = ByteStringHelper.EqualsIgnoreCase(algorithmName, "ECDSA_BRAINPOOLP160R1");
                          if (flag) {
                            curveId = 11;
                          } else {
                            flag = ByteStringHelper.EqualsIgnoreCase(algorithmName, "ECDSA_BRAINPOOLP192R1");
                            if (flag) {
                              curveId = 12;
                            } else {
                              flag = ByteStringHelper.EqualsIgnoreCase(algorithmName, "ECDSA_BRAINPOOLP224R1");
                              if (flag) {
                                curveId = 13;
                              } else {
                                flag = ByteStringHelper.EqualsIgnoreCase(algorithmName, "ECDSA_BRAINPOOLP256R1");
                                if (flag) {
                                  curveId = 14;
                                } else {
                                  flag = ByteStringHelper.EqualsIgnoreCase(algorithmName, "ECDSA_BRAINPOOLP320R1");
                                  if (flag) {
                                    curveId = 15;
                                  } else {
                                    flag = ByteStringHelper.EqualsIgnoreCase(algorithmName, "ECDSA_BRAINPOOLP384R1");
                                    if (flag) {
                                      curveId = 16;
                                    } else {
                                      flag = ByteStringHelper.EqualsIgnoreCase(algorithmName, "ECDSA_BRAINPOOLP512R1");
                                      if (flag) {
                                        curveId = 17;
                                      } else {
                                        flag = ByteStringHelper.EqualsIgnoreCase(algorithmName, "ECDSA_BRAINPOOLP160T1");
                                        if (flag) {
                                          curveId = 18;
                                        } else {
                                          flag = ByteStringHelper.EqualsIgnoreCase(algorithmName, "ECDSA_BRAINPOOLP192T1");
                                          if (flag) {
                                            curveId = 19;
                                          } else {
                                            flag = ByteStringHelper.EqualsIgnoreCase(algorithmName, "ECDSA_BRAINPOOLP224T1");
                                            if (flag) {
                                              curveId = 20;
                                            } else {
                                              flag = ByteStringHelper.EqualsIgnoreCase(algorithmName, "ECDSA_BRAINPOOLP256T1");
                                              if (flag) {
                                                curveId = 21;
                                              } else {
                                                flag = ByteStringHelper.EqualsIgnoreCase(algorithmName, "ECDSA_BRAINPOOLP320T1");
                                                if (flag) {
                                                  curveId = 22;
                                                } else {
                                                  flag = ByteStringHelper.EqualsIgnoreCase(algorithmName, "ECDSA_BRAINPOOLP384T1");
                                                  if (flag) {
                                                    curveId = 23;
                                                  } else {
                                                    flag = ByteStringHelper.EqualsIgnoreCase(algorithmName, "ECDSA_BRAINPOOLP512T1");
                                                    if (flag) {
                                                      curveId = 24;
                                                    } else {
                                                      throw new CryptographicException("Unsupported public key algorithm.");
                                                    }
                                                  }
                                                }
                                              }
                                            }
                                          }
                                        }
                                      }
                                    }
                                  }
                                }
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }
            }

            // EC keys are created through the ECDSA algorithm and given a curve id;
            // SessionBase.UseFipsCompliantApi decides which interface the curve id is set through.
            algorithm = CryptoHelper.CreateAsymmetricAlgorithm("ECDSA");

            flag = SessionBase.UseFipsCompliantApi;
            if (flag) {
              ((EcdsaCngKey) algorithm).SetCurveId(curveId);
            } else {
              ((IEcKeyFactoryLegacy) algorithm).SetCurveId(curveId);
            }
	        
            ecKey = (EcKey) CryptoHelper.ExportAsymmetricParameters(algorithm, true);

            key.KeyType = 3;
            key.EcdsaKey = ecKey;
          } else {
            flag = algorithmName.ToUpper(CultureInfo.InvariantCulture).StartsWith("ED", StringComparison.Ordinal);
            if (flag) {
              int curveId;
              
              flag = ByteStringHelper.EqualsIgnoreCase(algorithmName, "Ed25519");
              if (flag) {
                curveId = 3;
              } else {
                flag = ByteStringHelper.EqualsIgnoreCase(algorithmName, "Ed448");
                if (flag) {
                  curveId = 4;
                } else {
                  throw new CryptographicException("Unsupported public key algorithm.");
                }
              }

              // Ed curves use the same creation path as ECDSA; only the stored key type (4) and
              // the EdKey slot differ.
              algorithm = CryptoHelper.CreateAsymmetricAlgorithm("ECDSA");
  
              flag = SessionBase.UseFipsCompliantApi;
              if (flag) {
                ((EcdsaCngKey) algorithm).SetCurveId(curveId);
              } else {
                ((IEcKeyFactoryLegacy) algorithm).SetCurveId(curveId);
              }
  	        

              ecKey = (EcKey) CryptoHelper.ExportAsymmetricParameters(algorithm, true);
  
              key.KeyType = 4;
              key.EdKey = ecKey;
            } else {
              throw new CryptographicException("Unsupported public key algorithm.");
            }
          }
        }
      }
      
      return key;
    }

    /// <summary>
    /// Returns the OID that begins the first child of data's outer element, but only when that
    /// child is a SEQUENCE (tag 48) whose first child is an OID (tag 6). Any other shape, and any
    /// parse exception, gives an empty string.
    /// </summary>
    public static string GetFirstOid(byte[] data)
    {
      string oid;
      Asn1Reader reader;
      
      try {
        reader = new Asn1Reader(data);

        reader.Parse();

        bool flag = ((reader.GetChildCount() > 0) && (reader.GetChild(0).RawTag == 48));
        if (flag) {
          // Only the outer level has been parsed so far, so this child is parsed before its own
          // children are read.
          reader.GetChild(0).Parse();

          flag = ((reader.GetChild(0).GetChildCount() > 0) && (reader.GetChild(0).GetChild(0).RawTag == 6));
          if (flag) {
            oid = reader.GetChild(0).GetChild(0).ReadOid();

            return oid;
          }
        }
      } catch (Exception) {}
      
      oid = ""; 
      
      return oid;
    }

    /// <summary>
    /// Reads the algorithm OID from a wrapped key: child 0 must be an INTEGER (tag 2) and child 1 a
    /// SEQUENCE whose first child is an OID. Errors and other shapes return an empty string, which
    /// none of DecodePkcs8Key's OID comparisons accepts.
    /// </summary>
    public static string GetAlgorithmOid(byte[] data)
    {
      string oid;
      Asn1Reader reader;
      
      try {
        reader = new Asn1Reader(data);

        reader.Parse();
        
        bool flag = (reader.GetChildCount() >= 2) && (reader.GetChild(0).RawTag == 2) && (reader.GetChild(1).RawTag == 48);
        if (flag) {
          reader.GetChild(1).Parse();

          flag = ((reader.GetChild(1).GetChildCount() > 0) && (reader.GetChild(1).GetChild(0).RawTag == 6));
          if (flag) {
            oid = reader.GetChild(1).GetChild(0).ReadOid();

            return oid;
          }
        }
      } catch (Exception) {}
      
      oid = ""; 
      
      return oid;
    }

    /// <summary>
    /// Maps a key-algorithm OID to the KeyType codes DecodePkcs8Key branches on. Both OIDs in the
    /// last test give 4; anything else gives 0, which DecodePkcs8Key rejects as an unknown key
    /// type. A null oid throws NullReferenceException at the first Equals.
    /// </summary>
    public static int MapOidToKeyType(string oid)
    {
      int keyType, result;
      
      keyType = 0;
      
      bool flag = oid.Equals("1.2.840.113549.1.1.1");
      if (flag) {
        keyType = 1;
      } else {
        flag = oid.Equals("1.2.840.10040.4.1");
        if (flag) {
          keyType = 2;
        } else {
          flag = oid.Equals("1.2.840.10045.2.1");
          if (flag) {
            keyType = 3;
          }
          else {
            flag = (oid.Equals("1.3.101.112") || oid.Equals("1.3.101.113"));
            if (flag) {
              keyType = 4;
            } else {
              keyType = 0;
            }
          }
        }
      }
      
      result = keyType;
      
      return result;
    }

    /// <summary>
    /// Appends certificate to chain, followed by as many issuers from chainText as can be linked. A
    /// candidate is accepted when its normalized subject equals the normalized GetSerialNumber
    /// value of the current certificate and VerifySignature passes on the two encoded key infos.
    /// The accepted candidate then becomes current, and accepted candidates leave the pool, so each
    /// joins at most once and the walk ends.
    /// </summary>
    public static void BuildCertificateChain(Certificate certificate, string chainText, ExtensionList chain)
    {
      int index;
      string[] encodedCertificates;
      string issuerName;
      Certificate candidate, current;
      bool flag;
      ExtensionList candidates;


      // The start certificate is always added first, even when there is no chain text.
      chain.Add(certificate);

      flag = ByteStringHelper.IsNullOrEmpty(chainText);
      if (flag)
      {
        return;
      }

      encodedCertificates = SplitCertificates(chainText);

      candidates = new ExtensionList();
      
      for (index = 0; index < encodedCertificates.Length; index++)
      {
        candidate = new Certificate(7, encodedCertificates[index], "", "*");

        candidates.Add(candidate);
      }

      // Each pass either removes one candidate or stops, so with n candidates there are at most n
      // + 1 passes.
      for (current = certificate; ; )
      {
        issuerName = NormalizeDistinguishedName(current.GetSerialNumber());
        
        for (index = 0; (index < candidates.Count); index++)
        {
          candidate = (Certificate) (candidates[index]);

          try {
            flag = NormalizeDistinguishedName(candidate.GetSubjectName()).Equals(issuerName);
            if (!flag) {
              continue;
            }
            else {

              flag = VerifySignature(current.GetEncodedKeyInfo(), candidate.GetEncodedKeyInfo());
              if (!flag) {
                continue;
              }
              else {
                current = candidate;
                chain.Add(candidate);

                break;
              }
            }
          } catch (CryptographicException) {
            // A CryptographicException ends the scan at this candidate with index still in range.
            // That candidate is removed below, and the search repeats for the same current
            // certificate without it.
            break;
          }
        }

        // index equals Count only when the scan finished without a match, and that ends the chain.
        flag = (index >= candidates.Count);
        if (!flag)
          candidates.RemoveAt(index);
        else {
          break;
        }
      }
    }

    /// <summary>
    /// Two nulls are equal and a single null is not. Otherwise both arrays are wrapped as
    /// DerInteger values and compared with DerInteger.Equals rather than element by element.
    /// </summary>
    public static bool BytesEqual(byte[] first, byte[] second)
    {
      bool flag = ((first != null) || (second != null));
      if (!flag)
      {
        return true;
      }
      else
      {
        flag = ((first != null) && (second != null));
        if (!flag)
        {
          return false;
        }
        else
        {
          DerInteger firstValue, secondValue;

          firstValue = new DerInteger(1, first);

          secondValue = new DerInteger(1, second);
          
          return firstValue.Equals(secondValue);
        }
      }
    }

    /// <summary>
    /// Decodes explicit elliptic-curve parameters in DER order: version, field prime, curve
    /// coefficients a and b with an optional seed, base point, order and an optional cofactor. The
    /// reads are made in exactly that order on one reader, so reordering them would mix up the
    /// fields.
    /// </summary>
    public static EcPrivateKey DecodeEcPrivateKey(byte[] data)
    {
      EcPrivateKey privateKey;
      Asn1Reader reader;
     
      privateKey = null;
      
      reader = new Asn1Reader(data); 

      // The value is discarded; this read only moves past the version.
      reader.ReadInt();
      
      Asn1Reader fieldReader = new Asn1Reader(reader.ReadContent());
      // The value read after ParseSkipFirst is taken as the field prime.
      fieldReader.ParseSkipFirst();

      DerInteger prime;
      prime = new DerInteger(1, fieldReader.ReadContent());

      PrimeField field;
      field = new PrimeField(prime);
      
      Asn1Reader curveReader = new Asn1Reader(reader.ReadContent());

      DerInteger coefficientA, coefficientB;
      coefficientA = new DerInteger(1, curveReader.ReadContent());
      coefficientB = new DerInteger(1, curveReader.ReadContent());
      
      byte[] seed;
      seed = null;

      // The seed is optional and stays null when the curve sequence ends after b.
      bool atEnd = curveReader.IsAtEnd();
      if (!atEnd)
      {
        seed = curveReader.ReadBitString();
      }
      
      EcCurve curve;

      curve = new EcCurve(field, coefficientA, coefficientB, seed);

      byte[] encodedPoint;
      int coordinateLength, cofactor;
      byte[] x;
      byte[] y;
      
      encodedPoint = reader.ReadContent();
      
      // Example: a 65-byte uncompressed point (0x04, then X, then Y) gives coordinateLength 32, so
      // X comes from bytes 1 to 32 and Y from bytes 33 to 64.
      coordinateLength = (encodedPoint.Length - 1)/2;

      x = new byte[coordinateLength];

      y = new byte[coordinateLength];

      // Only the uncompressed form starting with 0x04 is accepted; any other first byte throws.
      bool flag = (encodedPoint[0] == 4);
      if (flag)
      {
        ArrayCopy.Copy(encodedPoint, 1, x, 0, coordinateLength);

        ArrayCopy.Copy(encodedPoint, 1 + coordinateLength, y, 0, coordinateLength);
      }
      else
      {
        throw new CertificateException("Unsupported ECPoint format.");
      }
      
      EcPoint generator;
      generator = new EcPoint(new DerInteger(1, x), new DerInteger(1, y));
      
      DerInteger order;
      order = new DerInteger(1, reader.ReadContent());

      // The cofactor defaults to 1 when the sequence ends right after the order.
      cofactor = 1;
      
      flag = reader.IsAtEnd();
      if (!flag)
      {
        cofactor = reader.ReadInt();
      }
      
      privateKey = new EcPrivateKey(curve, generator, order, cofactor);

      EcPrivateKey result;
      result = privateKey;
 
      return result;
    }

    /// <summary>
    /// Reads an XML key document into certificates and keys. Text that contains none of the three
    /// element names is rejected at once. Otherwise the parsed tree is walked depth first with
    /// pending as a stack: RSAKeyValue, DSAKeyValue and X509Data elements are consumed whole, and
    /// every other element only has its children pushed.
    /// </summary>
    public static void ParseXmlKeys(string xml, ExtensionList certificates, ExtensionList keys)
    {
      XmlKeyParser parser;
      ExtensionList pending;
      XmlElement element, certificateElement;
      KeyMaterial key;
      int index;
      XmlElement child;
      bool flag;
      
      flag = (xml.IndexOf("DSAKeyValue", StringComparison.Ordinal) >= 0);
      if (!flag) {
        flag = (xml.IndexOf("RSAKeyValue", StringComparison.Ordinal) >= 0);
        if (!flag) {
          flag = (xml.IndexOf("X509Data", StringComparison.Ordinal) >= 0);
        }
      }
      
      if (flag) {
        
        parser = new XmlKeyParser(null, new Object());

        parser.SetLenient(true);

        parser.Parse(xml);

        pending = new ExtensionList();
        
        flag = (parser.Root != null);
        if (flag) {
          pending.Add(parser.Root);
        }

        while (pending.Count > 0) {
          // Popping from the end makes pending a stack, so children pushed in document order are
          // visited last to first, and keys and certificates are added in reverse sibling order.
          element = (XmlElement)pending[pending.Count - 1];
          pending.RemoveAt(pending.Count - 1);

          flag = element.HasName("X509Data");
          if (flag) {
            // Only one certificate per X509Data is taken, the one FindChild returns, and the
            // children of X509Data are not pushed.
            certificateElement = element.FindChild("X509Certificate");
            flag = (certificateElement != null);
            if (flag) {
              certificates.Add(new CertificateData(ByteStringHelper.FromBase64(certificateElement.GetText())));
            }
          } else {
            flag = element.HasName("RSAKeyValue");
            if (flag) {
              key = new KeyMaterial();

              // Each child's text is base64 and fills the RSA field of the same name; a field with
              // no matching child stays unset.
              key.KeyType = 1;

              // Children not listed here are ignored.
              for (index = 0; index < element.GetChildCount(); index++) {
                child = element.GetChild(index);

                flag = child.HasName("Modulus");
                if (flag) {
                  key.RsaParameters.Modulus = ByteStringHelper.FromBase64(child.GetText());
                }
                else {
                  flag = child.HasName("Exponent");
                  if (flag) {
                    key.RsaParameters.Exponent = ByteStringHelper.FromBase64(child.GetText());
                  }
                  else {
                    flag = child.HasName("D");
                    if (flag) {
                      key.RsaParameters.D = ByteStringHelper.FromBase64(child.GetText());
                    }
                    else {
                      flag = child.HasName("P");
                      if (flag) {
                        key.RsaParameters.P = ByteStringHelper.FromBase64(child.GetText());
                      }
                      else {
                        flag = child.HasName("Q");
                        if (flag) {
                          key.RsaParameters.Q = ByteStringHelper.FromBase64(child.GetText());
                        }
                        else {
                          flag = child.HasName("DP");
                          if (flag) {
                            key.RsaParameters.DP = ByteStringHelper.FromBase64(child.GetText());
                          }
                          flag = child.HasName("DQ");
                          if (flag) {
                            key.RsaParameters.DQ = ByteStringHelper.FromBase64(child.GetText());
                          }
                          flag = child.HasName("InverseQ");
                          if (flag) {
                            key.RsaParameters.InverseQ = ByteStringHelper.FromBase64(child.GetText());
                          }
                        }
                      }
                    }
                  }
                }
              }

              keys.Add(key);
            } else {
              flag = element.HasName("DSAKeyValue");
              if (flag) {
                key = new KeyMaterial();

                key.KeyType = 2;

                // The same pattern fills the DSA fields P, Q, G, Y and X; other children are
                // ignored.
                for (index = 0; index < element.GetChildCount(); index++) {
                  child = element.GetChild(index);

                  flag = child.HasName("P");
                  if (flag) {
                    key.DsaParameters.P = ByteStringHelper.FromBase64(child.GetText());
                  }
                  else {
                    flag = child.HasName("Q");
                    if (flag) {
                      key.DsaParameters.Q = ByteStringHelper.FromBase64(child.GetText());
                    }
                    else {
                      flag = child.HasName("G");
                      if (flag) {
                        key.DsaParameters.G = ByteStringHelper.FromBase64(child.GetText());
                      }
                      else {
                        flag = child.HasName("Y");
                        if (flag) {
                          key.DsaParameters.Y = ByteStringHelper.FromBase64(child.GetText());
                        }
                        else {
                          flag = child.HasName("X");
                          if (flag) {
                            key.DsaParameters.X = ByteStringHelper.FromBase64(child.GetText());
                          }
                        }
                      }
                    }
                  }
                }

                keys.Add(key);
              } else {
                for (index = 0; index < element.GetChildCount(); index++) {
                  pending.Add(element.GetChild(index));
                }
              }
            }
          }
        }

        // The count includes entries the two lists held before this call, so a caller passing
        // non-empty lists gets no error even if nothing new was found.
        flag = ((certificates.Count > 0) || (keys.Count > 0));
        if (!flag) {
          throw new CertificateException(271, "Cannot open certificate store: XML encoding method is unknown.");
        }

      } else {
        throw new CertificateException(271, "Cannot open certificate store: XML encoding method is unknown.");
      }
    }

    /// <summary>
    /// Returns the index of the ChainNode whose decoded subject matches subject. A null, empty or
    /// "*" subject returns the first non-null entry, and a containment match through IsDnContained
    /// on raw or normalized names returns at once. Otherwise the first entry whose name contains
    /// subject, ignoring case, is kept as a fallback; -1 means nothing matched or the list was
    /// empty.
    /// </summary>
    public static int FindCertificateIndex(ExtensionList list, string subject)
    {
      int index, partialMatch;
      ChainNode node;
      string name;
      
      
      if (list.Count == 0) {
        return -1;
      }

      partialMatch = -1;

      for (index = 0; (index < list.Count); index++) {
        // Null entries are skipped, so a list holding only nulls returns -1 even for "*".
        bool flag = (list[index] == null);
        if (flag) {
          continue;
        }

        node = (ChainNode) (list[index]);

        name = DecodeDistinguishedName(node.Value.Body.Subject.RawBytes);

        flag = ((subject == null) || (subject.Length == 0) || subject.Equals("*"));
        if (flag) {
          return index;
        }
        else {
          flag = (IsDnContained(name, subject) || IsDnContained(NormalizeDistinguishedName(name), NormalizeDistinguishedName(subject)));
          if (flag) {
            return index;
          } else {
            // The partialMatch < 0 test keeps the earliest partial match; later partial matches do
            // not replace it.
            flag = ((partialMatch < 0) && ((name.ToLower(CultureInfo.InvariantCulture).Contains(subject.ToLower(CultureInfo.InvariantCulture))) || (NormalizeDistinguishedName(name).ToLower(CultureInfo.InvariantCulture).Contains(NormalizeDistinguishedName(subject.ToLower(CultureInfo.InvariantCulture))))));
            if (flag) {
              partialMatch = index;
            }
          }
        }
      }
      
      return partialMatch;
    }

    /// <summary>
    /// Puts the text from start up to the next CR, LF or end of text into line[0], a one-element
    /// array used as an out value. It returns the position just past the line break, treating CRLF
    /// as one break. Example: "AB\r\nCD" read from 0 gives "AB" and 4; read from 4 it gives "CD"
    /// and 6.
    /// </summary>
    private static int ReadPemLine(string text, int start, string[] line)
    {
      int position;

      line[0] = "";

      for (position = start; ; position++) {
        bool atLineEnd = ((position >= text.Length) || (text[position] == '\r') || (text[position] == '\n'));
        if (atLineEnd) {
          break;
        }
      }
      
      line[0] = ByteStringHelper.Slice(text, start, position);

      // The length check keeps text[position + 1] in range. A lone CR or LF is stepped over by
      // one, and at the end of text position does not move.
      bool flag = (((position + 1) < text.Length) && (text[position] == '\r') && (text[position + 1] == '\n'));
      if (flag) {
        position += 2;
      }
      else {
        flag = (position < text.Length);
        if (flag) {
          position++;
        }
      }
      
      return position;
    }

    /// <summary>
    /// True when every character is in the base64 alphabet, with "=" allowed only as the last
    /// character or as a final "==". Empty text is true, so ReadPemBlocks treats a blank line as
    /// data. Example: "QUI=" is true, while "Q=UI" and "Key: v" are false.
    /// </summary>
    private static bool IsBase642(string text)
    {
      int index;
      
      for (index = 0; (index < text.Length); index++) {
        char c = text[index];
        bool flag = ((c == '/') || (c == '+') || ((c >= '0') && (c <= '9')) || ((c >= 'a') && (c <= 'z')) || ((c >= 'A') && (c <= 'Z')));

        if (!flag) {
          flag = ((c == '=') && ((index + 1) == text.Length));
          if (flag) {
            return true;
          }

          flag = ((c == '=') && ((index + 2) == text.Length) && (text[index + 1] == '='));
          if (flag) {
            return true;
          }

          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Returns the first position at or after position that is not a space, tab, CR or LF, or
    /// text.Length if there is none.
    /// </summary>
    private static int SkipWhitespace(string text, int position)
    {
      for (; ; position++) {
        bool isWhitespace = (position < text.Length) && ((text[position] == ' ') || (text[position] == '\t') || (text[position] == '\r') || (text[position] == '\n'));

        if (!isWhitespace) {
          break;
        }
      }
      
      return position;
    }

    /// <summary>
    /// Turns PEM header lines into a name-to-value table. Each name runs up to the first ':', and
    /// its value runs from there, after any spaces, to the next CR; a backslash right before CRLF
    /// joins the next line into the value. Example: "A: 1\r\nB: 2" gives two entries. Returns null
    /// rather than an empty table when nothing was found.
    /// </summary>
    private static Hashtable ParseHeaders(string text)
    {
      Hashtable headers;
      int index;
      string name, value;
      
      headers = new Hashtable();
      
      bool flag = ((text != null) && (text.Length > 0));
      if (flag)
      {
        index = 0;
        // The loop continues only while a ':' lies at or after index, so trailing text without one
        // is left unread.
        while ((index < text.Length) && (text.IndexOf(':', index) > 0))
        {
          name = "";

          value = "";

          while (text[index] != ':')
          {
            name += text[index];
            index++;
          }

          index++; 

          while ((index < text.Length) && (text[index] == ' '))
          {
            index++;
          }

          while ((index < text.Length) && (text[index] != '\r'))
          {
            if (((index + 2) < text.Length) && (text[index] == '\\') && (text[index + 1] == '\r') && (text[index + 2] == '\n'))
            {
              index += 3;
            }
            else
            {
              value += text[index];
              index++;
            }
          }

          // Steps over the CR and the LF that end the value line.
          index += 2;

          name = name.Trim();
          value = value.Trim();
          SystemUtils.SyncSet(headers, name, value);
        }

      }

      Hashtable result;

      result = headers.Count > 0 ? headers : null;
      return result;
    }

    /// <summary>
    /// Re-lays a PEM block written on one line as three CRLF-separated lines: the BEGIN boundary,
    /// the base64 body and the END boundary. It returns an empty string if the text does not start
    /// with "----", if a boundary is missing, or if the END label differs from the BEGIN label.
    /// ReadPemBlocks then parses the result again.
    /// </summary>
    public static string ExtractPemBody(string text)
    {
      PemWriter writer;
      int position;
      string label, footer, result;

      writer = new PemWriter();

      text = text.Trim();

      bool flag = text.StartsWith("----", StringComparison.Ordinal);
      if (!flag) {
        return "";
      }

      // Searching from 4 skips the opening dashes and finds the dashes that close the BEGIN
      // boundary.
      position = text.IndexOf("----", 4, StringComparison.Ordinal);
      flag = (position < 0);
      if (flag) {
        return "";
      }

      position += 4;

      // The label is the header with dashes and tabs turned into spaces, BEGIN removed, and the
      // result trimmed.
      label = ByteStringHelper.Slice(text, 0, position).Replace('-', ' ').Replace('\t', ' ').Replace("BEGIN", "").Trim();

      // Example: for "-----BEGIN X-----QUJD-----END X-----" the search finds 12, so position
      // becomes 16, this fifth dash moves it to 17, and the label is "X".
      flag = ((position < text.Length) && (text[position] == '-'));
      if (flag) {
        position++;
      }

      writer.Append(ByteStringHelper.Slice(text, 0, position)).Append("\r\n");
      int footerStart;

      footerStart = text.IndexOf("----", position, StringComparison.Ordinal);

      flag = (footerStart < 0);
      if (flag) {
        return "";
      }
      
      writer.Append(ByteStringHelper.Slice(text, position, footerStart)).Append("\r\n");
      
      footer = ByteStringHelper.SliceFrom(text, footerStart);

      flag = (!footer.EndsWith("----", StringComparison.Ordinal));
      if (flag) {
        return "";
      }

      // The footer is reduced the same way with END removed, so the two labels must match exactly
      // after trimming.
      flag = (!label.Equals(footer.Replace('-', ' ').Replace('\t', ' ').Replace("END", "").Trim()));
      if (flag) {
        return "";
      }

      result = "";

      writer.Append(footer);

      result = writer.GetText();

      return result;
    }

    /// <summary>
    /// Scans text for PEM blocks with a small state machine and appends, for each complete block,
    /// its label, its header table (or null) and its decoded bytes to the three lists at the same
    /// index. States: 0 looks for a boundary line, 1 checks the BEGIN line, 2 peeks at the first
    /// body line, 3 gathers headers, 4 gathers base64, 5 checks the END line, and 100 reflows
    /// one-line input. The first error stops the scan but keeps blocks already added.
    /// </summary>
    public static bool ReadPemBlocks(string text, ExtensionList labels, ExtensionList headerList, ExtensionList dataList)
    {
      int position, length, state;
      string error, dashes, label;
      string[] line;
      Hashtable headers;
      byte[] data;
      PemLineBuffer buffer;
      string current, message;

      position = 0;

      length = text.Length;
      
      state = 0;

      error = null;

      dashes = "";

      // line is a one-element array so that ReadPemLine can hand back the line it read.
      line = new string[1];
      line[0] = "";

      label = "";

      headers = null;
      
      data = null;

      buffer = null;

      while (position < length)
      {
        switch(state)
        {
          case 0:
            
            label = "";

            dashes = "";

            position = SkipWhitespace(text, position);
            
            position = ReadPemLine(text, position, line);
            
            line[0] = line[0].Trim();

            // Lines that are not boundaries are skipped, so any text before a block is ignored.
            bool isBoundary = (line[0].StartsWith("----", StringComparison.Ordinal) && line[0].EndsWith("----", StringComparison.Ordinal));
            if (isBoundary) {
              // If reading the boundary line used up all of the text, the whole block sits on one
              // line; state 100 reflows it and scanning restarts from 0.
              bool isSingleLine = (position == text.Length);
              if (isSingleLine) {
                position = 0;
                state = 100;
                continue;
              } else {
                state = 1;
                // goto case 1 checks the same line right away, without reading another one.
                goto case 1;
              }
            }

            break;

          case 1:

            current = line[0];

            for (int dash = 0; ((dash < current.Length) && (current[dash] == '-')); dash++) {
              dashes += current[dash];
            }

            // The BEGIN line must open and close with the same run of 4 or 5 dashes, and that run
            // is kept in dashes so the END line must use it too. Example: "-----BEGIN
            // CERTIFICATE-----" gives 5 dashes and the label CERTIFICATE.
            bool hasDashes = (((dashes.Length == 4) || (dashes.Length == 5)) && current.EndsWith(dashes, StringComparison.Ordinal));
            if (hasDashes) {

              current = ByteStringHelper.Slice(current, dashes.Length, current.Length - dashes.Length).Trim();
              bool isBegin = current.StartsWith("BEGIN ", StringComparison.Ordinal);
              if (isBegin) {
                
                label = ByteStringHelper.SliceFrom(current, "BEGIN ".Length).Trim();
                
                state = 2;
                break;
              }
            }

            message = "Invalid begin: " + current;
            error = message;

            break;

          case 2:

            // The return value is dropped, so position stays on this line and state 3 or 4 reads
            // it again after this peek.
            ReadPemLine(text, position, line);

            line[0] = line[0].Trim();

            buffer = new PemLineBuffer();

            headers = null;

            // A base64 line goes straight to data, a line containing ':' starts the headers, and
            // anything else is an error.
            bool isData = IsBase642(line[0]);
            if (isData) {
              state = 4;
            } else {
              bool isHeader = line[0].Contains(":");
              if (isHeader) {
                state = 3;
              } else {
                message = "Invalid PEM line: " + line[0];
                error = message;
              }
            }

            break;

          case 3:

            position = ReadPemLine(text, position, line);
            
            line[0] = line[0].Trim();

            bool hasText = (line[0].Length > 0);
            if (hasText) {
            
              // A base64 line ends the headers unless the text gathered so far ends with a
              // backslash, which makes this line a continuation of the last header.
              bool startsData = (!buffer.EndsWith("\\") && IsBase642(line[0]));
              if (startsData) {
                // The gathered header text is parsed, and the buffer is reused for data, starting
                // with this line.
                headers = ParseHeaders(buffer.GetText());
                
                buffer.SetText(line[0]);

                state = 4;
              }
              else {
              
                bool hasContent = (buffer.GetLength() > 0);
                if (hasContent) {
                  // Lines are joined with CRLF because ParseHeaders finds line ends by CR and
                  // steps over two characters.
                  buffer.Append("\r\n");
                }

                buffer.Append(line[0]);
              }
            }
            else {
            
              // A blank line also closes the headers and leaves the buffer empty for the data
              // lines.
              headers = ParseHeaders(buffer.GetText());
              buffer.Clear();
              
              state = 4;
            }

            break;

          case 4:

            position = ReadPemLine(text, position, line);

            line[0] = line[0].Trim();
            
            // The first non-base64 line ends the data and is treated as the END line; blank lines
            // pass IsBase642 and add nothing.
            bool isEnd = (!IsBase642(line[0]));
            if (isEnd) {
              state = 5;
            }
            else {
              buffer.Append(line[0]);
              break;
            }
            
            data = ByteStringHelper.FromBase64(buffer.ToString());
            
            goto case 5;

          case 5:

            current = line[0];

            // The END line must use the same dash run as BEGIN and name the same label, for
            // example "-----END X-----" after "-----BEGIN X-----".
            bool hasEndDashes = (current.StartsWith(dashes, StringComparison.Ordinal) && current.EndsWith(dashes, StringComparison.Ordinal));
            if (hasEndDashes) {
            
              current = ByteStringHelper.Slice(current, dashes.Length, current.Length - dashes.Length).Trim();

              bool isMatchingEnd = current.Equals("END " + label);
              if (isMatchingEnd) {

                // Each block adds one entry to every list, keeping the three lists' indexes
                // aligned.
                labels.Add(label);
                headerList.Add(headers);
                dataList.Add(data);
                
                state = 0;
                break;
              }
            }
            
            message = "Invalid end: " + current;
            error = message;

            break;

          case 100:
            
            // The reflowed text replaces the original, and position was already reset to 0, so the
            // boundary is read again as the first of three lines. If reflowing fails the text
            // becomes empty and the loop ends.
            text = ExtractPemBody(text);

            position = 0;

            length = text.Length;

            state = 0;

            break;

          default:
            break;
        }

        // Text that ends inside a block leaves the loop without an error, and that unfinished
        // block is not added.
        if (error != null) {
          break;
        }
      }

      bool found;

      // The result also counts labels the list held before the call.
      found = (labels.Count > 0);
      return found;

    }

    /// <summary>
    /// Returns the decoded bytes of the first block whose label equals label exactly, or null. The
    /// Contains test avoids parsing when the BEGIN or END marker for the label is absent, and a
    /// parse that finds no blocks also gives null.
    /// </summary>
    public static byte[] GetPemData(string text, string label)
    {
      int index;

      bool hasBlock = ((text.Contains("BEGIN " + label)) && (text.Contains("END " + label)));
      if (hasBlock) {
        ExtensionList labels, headers, blocks;
        
        labels = new ExtensionList();
        headers = new ExtensionList();
        blocks = new ExtensionList();

        bool failed = (!ReadPemBlocks(text, labels, headers, blocks));
        if (failed) {
          return null;
        } else {

          for (index = 0; (index < labels.Count); index++) {
            bool isMatch = (label.Equals(labels[index]));
            if (isMatch) {
              return ((byte[]) blocks[index]);
            }
          }
        }
      }
      
      return null;
    }

  } // class ChainValidator

} // namespace QueryEngine
