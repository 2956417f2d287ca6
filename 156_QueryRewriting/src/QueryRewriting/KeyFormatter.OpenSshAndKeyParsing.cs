/*
 * Converts asymmetric keys between an in-memory AsymmetricKey and several key formats. It writes
 * the OpenSSH "openssh-key-v1" private-key container, exports PKCS8 or PKCS1 text, and reads PuTTY
 * PPK files, JSON Web Keys and PEM text. Encoding builds nested BitBuffer blobs (outer container,
 * public blob, padded private section). When a password is given, the private section is encrypted
 * with AES-256-CBC using a key and IV from DeriveBcryptKey. The readers all fill the same
 * AsymmetricKey fields (KeyType plus RsaParams, DsaParams, EcParams or EdParams), and PPK parsing
 * depends on ReadHeaderLine and ReadDataLines consuming the text strictly in order.
 */
using System;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace QueryRewriting
{
   sealed partial class KeyFormatter 
   {
      /// <summary>
      /// Builds the container in this order: magic, cipher name, KDF name, KDF options, key count,
      /// public blob, then the private section. The private section holds a random check value
      /// twice, the key fields, the comment and 16-byte padding, and is encrypted when a password
      /// is set. A rounds value of zero or less becomes 16. An empty password forces cipher and KDF
      /// to "none". With a password, an empty cipher becomes "aes256-cbc" and any other cipher name
      /// than that one (case-insensitive) throws.
      /// </summary>
      public static byte[] EncodeOpenSshPrivateKey(AsymmetricKey key, string password, string comment, string cipher, int rounds)
      {
         
         // Starts as "bcrypt" and is replaced by "none" only when the password is empty, so any
         // non-empty password takes the derivation branch below.
         string kdfName = "bcrypt";
         byte[] derivedKey, iv;
         
         // Padding unit for the private section; it equals the AES block, which is what lets the
         // cipher run with PaddingMode.None.
         int blockSize = 16; //block length
         
         bool flag = rounds > 0;
         
         if (!flag) 
         {
            rounds = 16; //rounds
         }
         
         // An empty password turns off both encryption and key derivation, whatever cipher the
         // caller passed.
         flag = !StringHelper2.IsNullOrEmpty(password);
         
         if (!flag) 
         {
            cipher = "none";
            
            kdfName = "none";
         }
         else 
         {
            flag = !StringHelper2.IsNullOrEmpty(cipher);
            
            if (!flag) 
            {
               cipher = "aes256-cbc";
            }
            else 
            {
               // Only aes256-cbc can be written; the check runs before any buffer is built, so an
               // unsupported name fails without side effects.
               flag = StringHelper2.EqualsIgnoreCase(cipher, "aes256-cbc");
               if (!flag) 
               {
                  throw new PgpException(283,"Cannot encode certificate: unsupported encryption algorithm " + cipher);
               }
            }
         }
         
         // AES256 block is 32 bytes key + 16 block.
         derivedKey = new byte[32];
         // derivedKey and iv are filled only on the bcrypt path; with cipher "none" they are never
         // read.
         iv = new byte[16];
         
         // Every field below is appended in the order a reader expects, so the writes must not be
         // reordered.
         BitBuffer buffer = new BitBuffer(); //Struct used for encoding.
         buffer.WriteMagic("openssh-key-v1");
         buffer.WriteString(cipher);
         buffer.WriteString(kdfName);
         try
         {
            // Only the "bcrypt" KDF writes options: a 16-byte random salt and the round count,
            // packed in a second buffer and embedded as one byte-string field.
            flag = !StringHelper2.EqualsIgnoreCase(kdfName, "bcrypt");
            
            if (!flag) 
            {
               // Generate a salt.
               byte[] salt = CryptoEngine.RandomBytes(16);
               
               // Calculate hashed password (key).
               DeriveBcryptKey(password, kdfName, salt, rounds, derivedKey, iv);
               
               BitBuffer kdfOptions = new BitBuffer();
               kdfOptions.WriteBytes(salt);
               kdfOptions.WriteInt(rounds); //round
             
               buffer.WriteBytes(kdfOptions.ToArray());
            }
            else 
            {
               // With KDF "none", the options field is still written, as an empty string, so the
               // container keeps the same number of fields.
               flag = !StringHelper2.EqualsIgnoreCase(kdfName, "none");
               if (!flag) 
               {
                  buffer.WriteString(""); 
               }   
            }

            buffer.WriteInt(1); // number of keys
                                 
            int checkInt = CryptoEngine.RandomInt(); //get random 32 bit integer
         
            BitBuffer publicBlob = new BitBuffer(); // Struct1 used for encoding.
            BitBuffer privateBlob = new BitBuffer(); // Struct2 used for encoding.
            
            // The same random value is written twice; after decryption a reader can compare the
            // two copies to tell whether the right key was used.
            privateBlob.WriteInt(checkInt);
            privateBlob.WriteInt(checkInt);
            
            // For RSA the public blob is "ssh-rsa", e, n, while the private blob is "ssh-rsa", n,
            // e, d, iqmp, p, q; the differing order between the two blobs is part of the format.
            flag = !key.IsRsa();

            if (!flag) 
            {
               RSAParameters rsaParams = key.GetRsaParameters();
               publicBlob.WriteString("ssh-rsa");
               publicBlob.WriteBytes(rsaParams.Exponent);
               publicBlob.WriteBytes(rsaParams.Modulus);
                     
               // The public blob goes into the container as one field, while privateBlob keeps
               // growing until padding and encryption.
               buffer.WriteBytes(publicBlob.ToArray());
               
               privateBlob.WriteString("ssh-rsa");
               privateBlob.WriteBytes(rsaParams.Modulus);
               privateBlob.WriteBytes(rsaParams.Exponent);
               
               privateBlob.WriteBytes(rsaParams.D);
               privateBlob.WriteBytes(rsaParams.InverseQ);
               privateBlob.WriteBytes(rsaParams.P);
               privateBlob.WriteBytes(rsaParams.Q);
            }
            else
            {
               // The DSA branch writes P, Q, G and the public Y to both blobs and adds the private
               // X only to the private blob.
               flag = !key.IsDsa();
               if (!flag) 
               {
                  publicBlob.WriteString("");
                  
                  DSAParameters dsaParams = key.GetDsaParameters();
                  publicBlob.WriteBytes(dsaParams.P);
                  publicBlob.WriteBytes(dsaParams.Q);
                  publicBlob.WriteBytes(dsaParams.G);
                  publicBlob.WriteBytes(dsaParams.Y);
                  
                  buffer.WriteBytes(publicBlob.ToArray());
                  
                  privateBlob.WriteString("");
                  privateBlob.WriteBytes(dsaParams.P);
                  privateBlob.WriteBytes(dsaParams.Q);
                  privateBlob.WriteBytes(dsaParams.G);
                  privateBlob.WriteBytes(dsaParams.Y);
                  privateBlob.WriteBytes(dsaParams.X);
               }
               else
               {
                  // For EC, curve ids 0, 1 and 2 select nistp256, nistp384 and nistp521; any other
                  // id throws before the public blob is added to the container.
                  flag = !key.IsEc();
                  if (!flag) 
                  {
                     EcKey ecKey = key.GetEcKey();
                     int curveId = ecKey.CurveId;
                     
                     string curveName;
                     byte[] point;
                     
                     if (curveId == 0) 
                     {
                        publicBlob.WriteString("ecdsa-sha2-nistp256");
                        privateBlob.WriteString("ecdsa-sha2-nistp256");
                        curveName = "nistp256";
                     }  
                     else if (curveId == 1) 
                     {
                        publicBlob.WriteString("ecdsa-sha2-nistp384");
                        privateBlob.WriteString("ecdsa-sha2-nistp384");
                        curveName = "nistp384";
                     }
                     else if (curveId == 2)
                     {
                        publicBlob.WriteString("ecdsa-sha2-nistp521");
                        privateBlob.WriteString("ecdsa-sha2-nistp521");
                        curveName = "nistp521";
                     }
                     else{
                        throw new PgpException(283, "Unsupported algorithm.");
                     }
                        
                     point = ecKey.EncodePoint(false); //SSH-Format for compressed = false
                
                     // The curve name follows the key type name, then the point; the private blob
                     // repeats both fields and appends the private scalar.
                     publicBlob.WriteString(curveName);
                     publicBlob.WriteBytes(point);
                        
                     buffer.WriteBytes(publicBlob.ToArray());
                         
                     privateBlob.WriteString(curveName);
                     privateBlob.WriteBytes(point);
                     privateBlob.WriteBytes(ecKey.PrivateKey);
                  }
                  else
                  {
                     // For EdDSA, CurveId 3 selects "ssh-ed25519" and every other id "ssh-ed448".
                     flag = !key.IsEdDsa();
                     if (!flag) 
                     {
                        EcKey edKey = key.GetEdKey(); //get Ed25519 or Ed448 key

                        byte[] publicKey = edKey.PublicKey;

                        string algorithmName = (edKey.CurveId == 3) ? "ssh-ed25519" : "ssh-ed448";
                        
                        publicBlob.WriteString(algorithmName);
                        publicBlob.WriteBytes(publicKey);
                        buffer.WriteBytes(publicBlob.ToArray());
                  
                        byte[] secretKey = edKey.SecretKey;
                        
                        // The Ed private part is built in its own buffer and appended to
                        // privateBlob with WriteRaw, unlike the other branches, which write into
                        // privateBlob directly.
                        BitBuffer edBlob = new BitBuffer();
                        edBlob.WriteString(algorithmName);
                        edBlob.WriteBytes(publicKey);
                  
                        // The private field is the secret followed by the public key; for example,
                        // a 32-byte secret and a 32-byte public key give a 64-byte field with the
                        // public key starting at offset 32.
                        byte[] keyPair = new byte[secretKey.Length + publicKey.Length];
                        
                        ArrayUtil.Copy(secretKey, 0, keyPair, 0, secretKey.Length);
                        ArrayUtil.Copy(publicKey, 0, keyPair, secretKey.Length, publicKey.Length);
                        edBlob.WriteBytes(keyPair);
                        privateBlob.WriteRaw(edBlob.ToArray());             
                     }
                     else
                     {
                        // Keys that are none of RSA, DSA, EC or EdDSA stop here, before any
                        // padding or encryption.
                        throw new PgpException("Unsupported key algorithm.");
                     }
                  }
               }
            }
            
            // The comment is the last field before padding, so it is inside the encrypted part.
            privateBlob.WriteString(comment);
            // padLength always lies between 1 and 16. A 37-byte section gives 37 % 16 = 5, so 11
            // bytes are added; a 48-byte section gives 0, so a full 16 bytes are added.
            int padLength = blockSize - privateBlob.GetLength() % blockSize; 
               
            byte[] padding = new byte[padLength];
         
            int index = 0;
            
            // Padding bytes count up from 1 (1, 2, 3, ...), so a reader can check them after
            // decryption.
            for (;index < padLength; index++)
            {
               padding[index] = (byte)(index + 1);
            }
         
            privateBlob.WriteRaw(padding);
            // data holds the complete padded section and is replaced by ciphertext when
            // encrypting.
            byte[] data = privateBlob.ToArray();
            
            // Encryption happens only for aes256-cbc; with "none" the padded plaintext is written
            // unchanged.
            if (StringHelper2.EqualsIgnoreCase(cipher, "aes256-cbc")) 
            {
               CryptoEngine engine = new CryptoEngine();
               
               // PaddingMode.None works because the section was already padded to a 16-byte
               // multiple above.
               engine.InitSymmetric("aes", derivedKey, iv, false, CipherMode.CBC, PaddingMode.None);
               
               try
               {
                  data = engine.EncryptAead(data, 0, data.Length, true); //encrypt
               }
               catch(Exception encryptError)
               {
                  // Cipher errors are rethrown as PgpException carrying the original message.
                  throw new PgpException(283, PgpException.GetMessage(encryptError));
               } 
            }
            // The private section, encrypted or not, is the last field of the container.
            buffer.WriteBytes(data); 
         } 
         catch (CryptographicException cryptoError) 
         {
            // CryptographicException from salt generation, key derivation or parameter export
            // becomes a PgpException; PgpExceptions thrown above pass through unchanged.
            throw new PgpException(271, "Failed to encode OpenSSH private key: " + PgpException.GetMessage(cryptoError));
         } 
         
         byte[] result = buffer.ToArray(); 
         return result;
      }
      
       
      /// <summary>
      /// Does nothing unless kdfName is "bcrypt" (case-insensitive), and throws under FIPS
      /// enforcement or platform crypto mode. It hashes the password once with SHA-512, hashes the
      /// salt plus a block counter, and combines the two through BlockXor.Apply. It then repeats
      /// rounds - 1 more times, XOR-accumulating each round into output. Each block's bytes are
      /// spread across a 48-byte result with a stride. The first 32 bytes go to key and bytes 32 to
      /// 47 to iv, so callers pass a 32-byte and a 16-byte array.
      /// </summary>
      public static void DeriveBcryptKey(string password, string kdfName, byte[] salt, int rounds, byte[] key, byte[] iv)
      {
         
         bool flag = !StringHelper2.EqualsIgnoreCase(kdfName, "bcrypt");

         if (!flag) 
         {
            flag = !CryptoEngine.IsFipsEnforced();
            if (!flag) 
            {
               throw new PgpException(9999, "OpenSSH formatted keys are not supported in FIPS compliance mode.");
            }
            
            flag = !CryptoEngine.IsPlatformMode(); 
            if (!flag) 
            {
               throw new PgpException(271, "OpenSSH formatted keys are not supported with platform crypto API.");
            }
   
            // The 48 bytes cover the 32-byte AES key plus the 16-byte IV copied out at the end.
            byte[] derived = new byte[48]; //Derived key.
               
            byte[] output = new byte[32]; //Hash cyphertext
               
            byte[] chain = new byte[32]; //Hash chain

            int keyLength = 48; //key length
               
            // stride is the number of blocks needed: (48 + 31) / 32 = 2.
            int stride = (keyLength + 32 - 1) / 32;
               
            // blockLength is the number of bytes taken from each block: (48 + 2 - 1) / 2 = 24, so
            // two blocks of 24 bytes fill the 48-byte result.
            int blockLength = (keyLength + stride - 1) / stride;
               
            // originalLength keeps 48 for the bounds check below, because keyLength counts down as
            // blocks are placed.
            int originalLength = keyLength;

            CryptoEngine engine = new CryptoEngine();

            engine.InitHash("sha512");  //SHA512.
               
            byte[] passwordBytes = StringHelper2.GetBytes(password);

            // The password hash is computed once and reused for every block and round.
            byte[] passwordHash = engine.ComputeHashOf(passwordBytes);
               
            // The four extra bytes hold the block counter written after the salt on each pass.
            byte[] saltBuffer = new byte[salt.Length + 4];

            //copy salt
            DictionaryHelper.CopyBytes(salt, 0, saltBuffer, 0, salt.Length);

            // block starts at 1, and its four bytes are written big-endian after the salt, so
            // block 1 appends 00 00 00 01 and block 2 appends 00 00 00 02.
            int block = 1;

            // Each pass produces one block; with a 48-byte result the loop ends after block 2.
            for (; keyLength > 0; block++)
            {
               //suffix counter to hash input

               saltBuffer[salt.Length] = (byte)((block & 4278190080L) >> 24);

               saltBuffer[salt.Length + 1] = (byte)((block & 16711680) >> 16);

               saltBuffer[salt.Length + 2] = (byte)((block & 65280) >> 8);

               saltBuffer[salt.Length + 3] = (byte)(block & 255);

               //H = SHA2(S || (L2BE(i))

               byte[] hash = engine.ComputeHashOf(saltBuffer);

               // The first value for this block combines the password hash with the salt hash;
               // output then accumulates each later round.
               BlockXor.Apply(passwordHash, hash, output); // XOR

               // chain carries the running value into the next round, while output keeps the XOR
               // of all rounds.
               Array.Copy(output, 0, chain, 0, chain.Length);

               int round = 1;

               // Runs rounds - 1 times because the first round happened above: the default 16
               // gives 15 iterations, and a rounds value of 1 skips the loop.
               for (; round < rounds; round++) //Round count.
               {

                  hash = engine.ComputeHashOf(chain); //SHA512(S)
              
                  BlockXor.Apply(passwordHash, hash, chain); // XOR 
               
                  int index = 0;

                  for (; index < 32; index++)
                  {
                     output[index] ^= chain[index];
                  }
               }

               int count = blockLength;

               // Clamps the last block to the bytes still needed; in the 48-byte case both blocks
               // use the full 24.
               blockLength = (blockLength > keyLength ? keyLength : blockLength);

               int position = 0;

               for (; position < blockLength; position++)
               {
                  // Bytes are interleaved by position * stride + (block - 1): block 1 fills 0, 2,
                  // 4, ..., 46 and block 2 fills 1, 3, ..., 47.
                  int target = position * stride + (block - 1);

                  // If a target would fall past the end, count records how many bytes were
                  // actually placed, so keyLength drops only by that amount.
                  if (target >= originalLength)
                  {
                     count = position;
                     break;
                  }
                  
                  derived[target] = output[position];
               }
                  
               // keyLength goes 48, then 24, then 0 in the worked case.
               keyLength -= count;
            }
            
            // Copies key.Length bytes from the start, so key may hold at most 48 bytes; the IV is
            // taken from offset 32.
            Array.Copy(derived, 0, key, 0, key.Length);
            
            Array.Copy(derived, 32, iv, 0, iv.Length);
         }
      }
      
      /// <summary>
      /// Dispatches on an exact, case-sensitive format string. "PKCS8" works for any key type;
      /// "PKCS1" works only for KeyType 1 (RSA parameters) or 2 (DSA parameters). Other key types
      /// under PKCS1, and any other format string, throw.
      /// </summary>
      public static string ExportPrivateKey (AsymmetricKey key, string format) 
      {
         string result;
         bool flag = !format.Equals("PKCS8");

         if (!flag) 
         {
            result = ExportPkcs8(key);
         }
         else 
         {
            flag = !format.Equals("PKCS1");
            if (!flag) 
            {
               switch (key.KeyType) 
               {
                  case 1:
                     result = ExportRsaPkcs1(key.RsaParams);
                     break;
                  case 2:
                     result = ExportDsaPkcs1(key.DsaParams);
                     break;
                  default:
                     throw new PgpException("Cannot export to PKCS1.");
               }
            }
            else
            {
               throw new PgpException("Unknown format.");
            }
         }
         
         return result;
      }
      
      /// <summary>
      /// Copies the components of a handle from the PEM importers into key after clearing it.
      /// GetAlgorithm values 1 to 4 select the RSA, DSA, EC and EdDSA builders. Each component is
      /// copied only when present, so a public-only handle leaves the private fields unset. An
      /// algorithm outside 1 to 4 leaves key cleared without an error.
      /// </summary>
      public static void PopulateKeyData(AsymmetricKey key, AsymmetricKeyHandle handle) 
      {
         // Clearing first ensures no field from a previously held key survives when the new handle
         // lacks that component.
         key.Clear();
         
         bool flag = !(handle.GetAlgorithm() == 1);
         
         if (!flag) 
         {
            // The cast relies on algorithm 1 meaning an RsaKeyBuilder handle; a handle of another
            // type would throw InvalidCastException here.
            RsaKeyBuilder rsa = (RsaKeyBuilder) handle;
            key.KeyType = 1;
            flag = rsa.Exponent == null;
            
            if (!flag) 
            {
               key.RsaParams.Exponent = rsa.Exponent.ToByteArray();
            }
            
            flag = rsa.Modulus == null;
            
            if (!flag) 
            {
               key.RsaParams.Modulus = rsa.Modulus.ToByteArray();
            }
            
            flag = rsa.P == null;
            if (!flag) 
            {
               key.RsaParams.P = rsa.P.ToByteArray();
            }
            flag = rsa.Q == null;
            if (!flag) 
            {
               key.RsaParams.Q = rsa.Q.ToByteArray();
            }
            flag = rsa.DP == null;
            if (!flag) 
            {
               key.RsaParams.DP = rsa.DP.ToByteArray();
            }
            flag = rsa.DQ == null;
            if (!flag) 
            {
               key.RsaParams.DQ = rsa.DQ.ToByteArray();
            }
            flag = rsa.InverseQ == null;
            if (!flag) 
            {
               key.RsaParams.InverseQ = rsa.InverseQ.ToByteArray();
            }
            flag = rsa.D == null;
            if (!flag) 
            {
               key.RsaParams.D = rsa.D.ToByteArray();
            }
         }
         else 
         {
            flag = !(handle.GetAlgorithm() == 2);
            if (!flag) 
            {
               DsaKeyBuilder dsa = (DsaKeyBuilder) handle;
               key.KeyType = 2;
               flag = dsa.P == null;
               
               if (!flag) 
               {
                  key.DsaParams.P = dsa.P.ToByteArray();
               }
               
               flag = dsa.Q == null;
               if (!flag) 
               {
                  key.DsaParams.Q = dsa.Q.ToByteArray();
               }
               flag = dsa.G == null;
               if (!flag) 
               {
                  key.DsaParams.G = dsa.G.ToByteArray();
               }
               flag = dsa.Y == null;
               if (!flag) 
               {
                  key.DsaParams.Y = dsa.Y.ToByteArray();
               }
               flag = dsa.X == null;
               if (!flag) 
               {
                  key.DsaParams.X = dsa.X.ToByteArray();
               }
            }
            else 
            {
               flag = !(handle.GetAlgorithm() == 3);
               if (!flag) 
               {
                  CurveIdResolver ec = (CurveIdResolver) handle;
                  // KeyType takes the handle's algorithm value, which is 3 in this branch. The
                  // curve id is set before the coordinates, which are sized using
                  // key.EcParams.GetFieldSize().
                  key.KeyType = ec.GetAlgorithm();
                  key.EcParams.CurveId = ec.CurveId;
            
                  flag = ec.X == null;
                  if (!flag) 
                  {
                     // Each coordinate and the private scalar are converted to bytes and passed
                     // through EcKey.PadLeft with the field size.
                     key.EcParams.PublicX = EcKey.PadLeft(ec.X.ToByteArray(), key.EcParams.GetFieldSize());
                  }
                  
                  flag = ec.Y == null;
                  if (!flag) 
                  {
                     key.EcParams.PublicY = EcKey.PadLeft(ec.Y.ToByteArray(), key.EcParams.GetFieldSize());
                  }
                  
                  flag = ec.D == null;
                  if (!flag) 
                  {
                     key.EcParams.PrivateKey = EcKey.PadLeft(ec.D.ToByteArray(), key.EcParams.GetFieldSize());
                  }
               }
               else 
               {
                  flag = !(handle.GetAlgorithm() == 4);
                  if (!flag) 
                  {
                     EdKeyBuilder ed = (EdKeyBuilder) handle;
                     key.KeyType = ed.GetAlgorithm();
                     key.EdParams.CurveId = ed.CurveId;
                     // Ed key parts are copied as byte arrays, without the ToByteArray conversion
                     // used for the other algorithms.
                     flag = ed.GetPublicKey() == null;
                     
                     if (!flag) 
                     {
                        key.EdParams.PublicKey = ed.PublicKey;
                     }
                     
                     flag = ed.GetPrivateKey() == null;
            
                     if (!flag) 
                     {
                        key.EdParams.SecretKey = ed.PrivateKey;
                     }
                  }
               }
            }
         }
      }
      
      /// <summary>
      /// Reads a PuTTY PPK version 2 or 3 key, whose headers must appear in a fixed order: file
      /// header with algorithm, Encryption, Comment, Public-Lines with its data, the Argon2 headers
      /// for encrypted version 3, Private-Lines with its data, then Private-MAC. A missing or
      /// misnamed header throws. The private data is decrypted if needed and a MAC over all fields
      /// is checked. Only after that are the key fields read from the public and private blobs into
      /// key.
      /// </summary>
      public static void ParsePuttyKey(AsymmetricKey key, string text, string password) 
      {
         int position = 0;
         string[] lines, header;
         int version;
         byte[] macKey;
         // These arrays act as out parameters and are reused for every read: ReadDataLines writes
         // lines[0], and ReadHeaderLine writes header[0] (name) and header[1] (value).
         string[] temp = new string[1];
            temp[0] = "";
         lines = temp;
         temp = new string[2];
            temp[0] = "";
            temp[1] = "";
         header = temp;
         // position advances through text, and each reader returns where the next line begins, so
         // the reads must stay in file order.
         position = ReadHeaderLine(text, position, header);
         // Header names are case-sensitive; version 3 is checked first, then version 2, and any
         // other first line throws.
         bool flag = !IsHeaderMatch(header[0], "PuTTY-User-Key-File-3");
         
         if (!flag) 
         {
            version = 3;
         }
         else 
         {
            flag = !IsHeaderMatch(header[0], "PuTTY-User-Key-File-2");
            if (!flag) 
            {
               version = 2;
            }
            else 
            {
               throw new PgpException(271, "Cannot open certificate store: PPK version is unknown.");
            }
         }
         
         // The first header's value is the key algorithm name, which is part of the MAC input
         // later.
         string algorithm = header[1];
         position = ReadHeaderLine(text, position, header);
         
         flag = IsHeaderMatch(header[0], "Encryption");
         
         if (!flag) 
         {
            throw new PgpException(271, "Cannot open certificate store: PPK encoding method is unknown.");
         }
            
         string encryption = header[1];
            
         // Exact, case-sensitive match; any other value is rejected before any key material is
         // read.
         flag = encryption.Equals("aes256-cbc") || encryption.Equals("none");
            
         if (!flag) 
         {
            throw new PgpException(271, "Cannot open certificate store: PPK encryption-type is unknown.");
         }
            
         position = ReadHeaderLine(text, position, header);
         flag = IsHeaderMatch(header[0], "Comment");
         if (!flag) 
         {
            throw new PgpException(271, "Cannot open certificate store: PPK encoding method is unknown.");
         }
            
         string comment = header[1];
         position = ReadHeaderLine(text, position, header);
         flag = IsHeaderMatch(header[0], "Public-Lines");
            
         if (!flag) 
         {
            throw new PgpException(271, "Cannot open certificate store: PPK encoding method is unknown.");
         }
            
         // The count comes from int.Parse, which throws FormatException on a non-numeric value.
         int lineCount = int.Parse(header[1]);
         // The counted lines are trimmed and joined into one string in lines[0].
         position = ReadDataLines(text, position, lineCount, lines);
         string publicText = lines[0];
         byte[] derivedKey = null;
            
         // Argon2 headers appear only in encrypted version 3 files; version 2 and unencrypted
         // files go straight to Private-Lines.
         flag = version < 3 || !encryption.Equals("aes256-cbc");

         if (!flag) 
         {
            // Encrypted version 3 files are refused when FIPS enforcement or platform crypto mode
            // is on.
            flag = !CryptoEngine.IsFipsEnforced();
            if (!flag) 
            {
               throw new PgpException(9999, DefaultText);
            }
            
            flag = !CryptoEngine.IsPlatformMode();
            if (!flag) 
            {
               throw new PgpException(280, PlatformApiVersion3Error);
            }
            
            position = ReadHeaderLine(text, position, header);
            flag = IsHeaderMatch(header[0], "Key-Derivation");
            
            if (!flag) 
            {
               throw new PgpException(271, "Cannot open certificate store: PPK encoding method is unknown.");
            }
            
            string kdf = header[1];
            // Only the three Argon2 variants are accepted; the name is later mapped by
            // CryptoEngine.ArgonTypeOf.
            flag = kdf.Equals("Argon2d") || kdf.Equals("Argon2i") || kdf.Equals("Argon2id");
            
            if (!flag) 
            {
               throw new PgpException(271, "Cannot open certificate store: PPK Key-Derivation is unknown.");
            }
            
            position = ReadHeaderLine(text, position, header);
            flag = IsHeaderMatch(header[0], "Argon2-Memory");
            
            if (!flag) 
            {
               throw new PgpException(271, "Cannot open certificate store: PPK encoding method is unknown.");
            }
            string memory = header[1];
            
            position = ReadHeaderLine(text, position, header);
            flag = IsHeaderMatch(header[0], "Argon2-Passes");
            
            if (!flag) 
            {
               throw new PgpException(271, "Cannot open certificate store: PPK encoding method is unknown.");
            }
            string passes = header[1];
            position = ReadHeaderLine(text, position, header);
            
            flag = IsHeaderMatch(header[0], "Argon2-Parallelism");
            
            if (!flag) 
            {
               throw new PgpException(271, "Cannot open certificate store: PPK encoding method is unknown.");
            }
            
            string parallelism = header[1];
            position = ReadHeaderLine(text, position, header);
            flag = IsHeaderMatch(header[0], "Argon2-Salt");
            
            if (!flag) 
            {
               throw new PgpException(271, "Cannot open certificate store: PPK encoding method is unknown.");
            }
            string argonSalt = header[1];

            try
            {
               // Argon2 yields 80 bytes: 0 to 31 become the AES key, 32 to 47 the IV, and 48 to 79
               // the MAC key. The salt header is hex, and passes, memory and parallelism are
               // parsed as integers. Any failure here, including a bad number, is reported with
               // DecryptFailureMessage.
               derivedKey = CryptoEngine.Argon2Derive(CryptoEngine.ArgonTypeOf(kdf), StringHelper2.GetBytes(password), StringHelper2.HexToBytes(argonSalt), int.Parse(passes), int.Parse(memory), int.Parse(parallelism), 80);
            }
            catch (Exception)
            {
               throw new PgpException(280, DecryptFailureMessage);
            }
         }
         
         position = ReadHeaderLine(text, position, header);
         flag = IsHeaderMatch(header[0], "Private-Lines");
            
         if (!flag) 
         {
            throw new PgpException(271, "Cannot open certificate store: PPK encoding method is unknown.");
         } 
         
         // The private line count is parsed the same way as the public one.
         lineCount = int.Parse(header[1]);
         position = ReadDataLines(text, position, lineCount, lines);
         string privateText = lines[0];
         position = ReadHeaderLine(text, position, header);
         flag = IsHeaderMatch(header[0], "Private-MAC");
            
         if (!flag) 
         {
            throw new PgpException(271, "Cannot open certificate store: PPK encoding method is unknown.");
         }
            
         string mac = header[1];
         // privateBytes is replaced by its decrypted form below, so the MAC check and the field
         // reads both see plaintext.
         byte[] privateBytes = EnsurePositiveBytes(StringHelper2.GetBytes(privateText));
         byte[] publicBytes = EnsurePositiveBytes(StringHelper2.GetBytes(publicText));
         
         flag = !encryption.Equals("aes256-cbc");
         
         if (!flag) 
         {
            CryptoEngine engine = new CryptoEngine();

            try
            {
               byte[] aesKey = new byte[32];
               byte[] aesIv = new byte[16];
               // derivedKey is non-null only for encrypted version 3; encrypted version 2 derives
               // its keys from SHA-1 in the else branch.
               flag = derivedKey == null;
               if (!flag) 
               {
                  ArrayUtil.Copy(derivedKey, 0, aesKey, 0, 32);
                  ArrayUtil.Copy(derivedKey, 32, aesIv, 0, 16);
                  macKey = new byte[32];
                  // The MAC key is the last 32 of the 80 derived bytes.
                  ArrayUtil.Copy(derivedKey, 48, macKey, 0, 32);
               }
               else 
               {
                  // For version 2, SHA-1 of four zero bytes plus the password gives 20 key bytes.
                  // SHA-1 of 00 00 00 01 plus the password gives 12 more, for 32 in total. The MAC
                  // key is SHA-1 of the fixed string followed by the password.
                  byte[] passwordBytes = StringHelper2.GetBytes(password);
                  CryptoEngine sha = new CryptoEngine();
                  sha.InitHash("SHA1");
                  byte[] counter = new byte[4];
                  sha.HashChunk(counter, 0, 4, false);
                  sha.HashData(passwordBytes, true);
                  DictionaryHelper.CopyBytes(sha.GetHash(), 0, aesKey, 0, 20);
                  sha.FlushProvider();
                  counter = new byte[4];
                  counter[3] = 1;
                  sha.HashChunk(counter, 0, 4, false);
                  sha.HashData(passwordBytes, true);
                  DictionaryHelper.CopyBytes(sha.GetHash(), 0, aesKey, 20, 12);
                  sha.FlushProvider();
                  sha.HashData(StringHelper2.GetBytes("putty-private-key-file-mac-key"), false);
                  sha.HashData(passwordBytes, true);
                  macKey = sha.GetHash();
               }
               bool lockTaken = false;
               try
               {
                  // Decryption runs while holding the SyncRoot lock; lockTaken makes sure
                  // Monitor.Exit runs only if Enter succeeded, even when decryption throws.
                  Monitor.Enter(SyncRoot, ref lockTaken);
                  // With PaddingMode.None the private data must be a multiple of 16 bytes; other
                  // lengths make the cipher fail and land in the catch below.
                  engine.InitSymmetric("aes", aesKey, aesIv, true, CipherMode.CBC, PaddingMode.None);
                  privateBytes = engine.DecryptAead(privateBytes, 0, privateBytes.Length, true);
               }
               finally
               {
                  flag = !lockTaken;
                  if (!flag) 
                  {
                     Monitor.Exit(SyncRoot);
                  }
               }
               
            }
            catch (Exception decryptError)
            {

               // Any failure during key setup or decryption is wrapped, keeping the original
               // exception as the inner one.
               string message = "Cannot open certificate store: Could not decrypt data (" + PgpException.GetMessage(decryptError) + ").";
               throw new PgpException(decryptError, 271, message);
            }
         }
         else 
         {
            // Unencrypted files still carry a MAC: version 3 uses an empty key, and version 2 uses
            // SHA-1 of the fixed string alone.
            flag = !(version == 3);
            if (!flag) 
            {
               macKey = new byte[0];
            }
            else 
            {
               macKey = CryptoEngine.ComputeHash("sha1", StringHelper2.GetBytes("putty-private-key-file-mac-key"));
            }
         }
         
         // The MAC covers algorithm, encryption, comment, public bytes and private bytes in this
         // order; changing the order would make every valid file fail verification.
         BitBuffer macData = new BitBuffer();
         macData.WriteString(algorithm);
         macData.WriteString(encryption);
         macData.WriteString(comment);
         macData.WriteBytes(publicBytes);
         macData.WriteBytes(privateBytes);
            
         // Uses HMAC-SHA256 for version 3 and HMAC-SHA1 for version 2, hex-encodes the result and
         // compares it case-insensitively with the Private-MAC value.
         string expectedMac = StringHelper2.BytesToHex(CryptoEngine.ComputeHmac(version == 3 ? "hmacsha256" : "hmacsha1", macKey, macData.ToArray()));
         flag = StringHelper2.EqualsIgnoreCase(mac, expectedMac);
            
         // For encrypted files a mismatch is reported as a decryption failure, because a wrong
         // password gives a wrong MAC key; for plain files it is reported as a MAC failure.
         if (!flag) 
         {
            flag = !encryption.Equals("aes256-cbc");
            if (!flag) 
            {
               throw new PgpException(280, DecryptFailureMessage);
            }
            throw new PgpException(271, "Cannot open certificate store: Failed to verify PPK MAC.");
         }

         // Two readers walk the public and private blobs independently; the algorithm name is read
         // from the public blob only.
         BitBuffer privateReader = new BitBuffer(privateBytes);
         BitBuffer publicReader = new BitBuffer(publicBytes);
            
         string keyAlgorithm = "";

         try
         {
            keyAlgorithm = publicReader.ReadString();
         }
         catch (PgpException structureError)
         {
            string message = "Cannot open certificate store: Unknown key structure. Please verify that the PEM data is correctly encoded.";
            throw new PgpException(structureError, 271, message);
         }

         // RSA reads e and n from the public blob, then d, p, q and iqmp from the private blob in
         // that order; DP and DQ are not set here.
         flag = !StringHelper2.EqualsIgnoreCase(keyAlgorithm, "ssh-rsa");
         
         if (!flag) 
         {
            key.KeyType = 1;
            
            try
            {
               key.RsaParams.Exponent = publicReader.ReadBytes();
               key.RsaParams.Modulus = publicReader.ReadBytes();
               key.RsaParams.D = privateReader.ReadBytes();
               key.RsaParams.P = privateReader.ReadBytes();
               key.RsaParams.Q = privateReader.ReadBytes();
               key.RsaParams.InverseQ = privateReader.ReadBytes();
            }
            catch (Exception)
            {
               throw new PgpException(280, DecryptFailureMessage);
            }
         }

         else {
            flag = !StringHelper2.EqualsIgnoreCase(keyAlgorithm, "ssh-dss");
            
            if (!flag) 
            {
               key.KeyType = 2;
               
               try
               {
                  key.DsaParams.P = publicReader.ReadBytes();
                  key.DsaParams.Q = publicReader.ReadBytes();
                  key.DsaParams.G = publicReader.ReadBytes();
                  key.DsaParams.Y = publicReader.ReadBytes();
                  // DSA takes all domain parameters and Y from the public blob and only X from the
                  // private blob.
                  key.DsaParams.X = privateReader.ReadBytes();
               }
               catch (Exception)
               {
                  throw new PgpException(280, DecryptFailureMessage);
               }
            }

            else 
            {
               flag = !StringHelper2.EqualsIgnoreCase(keyAlgorithm, "ssh-ed25519") && !StringHelper2.EqualsIgnoreCase(keyAlgorithm, "ssh-ed448");
               
               if (!flag) 
               {
                  key.KeyType = 4;
                  byte[] privateKey, publicKey;
                  
                  try
                  {
                     privateKey = privateReader.ReadBytes();
                     publicKey = publicReader.ReadBytes();
                  }
                  catch (Exception)
                  {
                     throw new PgpException(280, DecryptFailureMessage);
                  }
                     
                  // Curve id 3 for "ssh-ed25519" and 4 for "ssh-ed448", the same ids the OpenSSH
                  // encoder tests.
                  key.EdParams.CurveId = StringHelper2.EqualsIgnoreCase(keyAlgorithm, "ssh-ed25519") ? 3 : 4;
                  
                  key.EdParams.PublicKey = publicKey;
                  key.EdParams.SecretKey = privateKey;
               }
               else 
               {

                  flag = !StringHelper2.EqualsIgnoreCase(keyAlgorithm, "ecdsa-sha2-nistp256") && !StringHelper2.EqualsIgnoreCase(keyAlgorithm, "ecdsa-sha2-nistp384") && !StringHelper2.EqualsIgnoreCase(keyAlgorithm, "ecdsa-sha2-nistp521");
                  if (!flag) 
                  {
                     key.KeyType = 3;

                     try
                     {
                        // The EC public blob holds the curve name after the algorithm name, mapped
                        // by CurveIdResolver.FromName, followed by the point; the private blob
                        // holds the scalar.
                        key.EcParams.CurveId = CurveIdResolver.FromName(publicReader.ReadString());
                        key.EcParams.SetPublicPoint(publicReader.ReadBytes());
                        key.EcParams.PrivateKey = privateReader.ReadBytes();
                     }
                     catch (Exception)
                     {
                        throw new PgpException(280, DecryptFailureMessage);
                     }
                  }
                  else 
                  {
                     // Any other algorithm name is rejected, and this happens only after the MAC
                     // has been verified.
                     throw new PgpException(271, "Cannot open certificate store: Unrecognized SSH public key algorithm.");
                  }
               }
            }  
         }
      }
   
      /// <summary>
      /// Reads the next line with ReadPemLine, trims it and splits it at the first colon into a
      /// trimmed name and value; "Encryption: aes256-cbc" gives "Encryption" and "aes256-cbc".
      /// Later colons stay in the value. A line without a colon leaves both empty, which fails the
      /// caller's IsHeaderMatch. The position after the line is returned either way.
      /// </summary>
      private static int ReadHeaderLine(string text, int position, string[] header) 
      {
         header[0] = "";
         header[1] = "";

         string[] line;

         string[] buffer = new string[1];
            buffer[0] = "";
         line = buffer;
         
         position = ReadPemLine(text, position, line);
         line[0] = line[0].Trim();
         int colon = line[0].IndexOf(":", System.StringComparison.Ordinal);
         int result;
         bool flag = colon >= 0;
         
         if (!flag) 
         {
            result = position;
         }
         else 
         {
            header[0] = StringHelper2.Substring(line[0], 0, colon).Trim();
            header[1] = StringHelper2.SubstringFrom(line[0], colon + 1).Trim();
            result = position;
         }

         return result;
      }

      /// <summary>
      /// Reads count lines and concatenates them, trimmed, into result[0]. With count 0 the result
      /// is an empty string and position is returned unchanged.
      /// </summary>
      private static int ReadDataLines(string text, int position, int count, string[] result) 
      {
         result[0] = "";
         string[] line;
         
         string[] buffer = new string[1];
            buffer[0] = "";
         line = buffer;
          
         int index = 0;
         
         for (; index < count; index++)
         {
            position = ReadPemLine(text, position, line);
            line[0] = line[0].Trim();
            result[0] = result[0] + line[0];
         }
         
         return position;
      }
      
      /// <summary>
      /// Ordinal, case-sensitive comparison, so "comment" does not match "Comment".
      /// </summary>
      private static bool IsHeaderMatch(string name, string expected) 
      {
         bool result = name.Equals(expected);
         
         return result;
      }
      
      /// <summary>
      /// Loads the JSON into a DOM and reads "kty" to set KeyType (RSA 1, EC 3, OKP 4). It then
      /// walks every top-level member once. Members relevant to the key type fill key fields, and
      /// every member is also stored raw in key.Properties under "JWK_" plus the reader index plus
      /// the name. Afterwards it checks the required fields and turns the x5c, nbf and exp entries
      /// into chain and validity properties.
      /// </summary>
      public static void ParseJwkKey (AsymmetricKey key, string json) 
      {
         JsonPathReader reader = new JsonPathReader(null, new Object());
         
         // Mode, relaxed parsing and DOM building are set before Load; the DOM is what GetChildren
         // walks below.
         reader.SetMode(1);
         reader.SetRelaxedParsing(true);
         reader.SetBuildDom(true);
         reader.Load(json);

         // Without kty the key type is unknown, so it throws before any other member is read.
         bool flag = !reader.HasPath("/json/kty");
         
         if (!flag) 
         {
            // The kty value is compared case-sensitively, so "rsa" is treated as unsupported.
            string keyType = reader.GetValue();
         
            flag = !keyType.Equals("RSA");

            if (!flag) 
            {
               key.KeyType = 1;
            }
            else 
            {
               flag = !keyType.Equals("EC");
               
               if (!flag) 
               {
                  key.KeyType = 3;
               }
               else 
               {
                  flag = !keyType.Equals("OKP");
                  if (!flag) 
                  {
                     key.KeyType = 4;
                  }
                  else 
                  {
                     throw new PgpException(271, "Unsupported 'kty'.");
                  }
               }
            }
         }
         else 
         {
            throw new PgpException(271, "No 'kty' found.");
         }
         
         // Each member is visited by pointing the path at it and reading its value, so the member
         // order in the JSON does not affect which fields are set.
         reader.SetXPath("/json/");
         ObjectList2 children = reader.GetChildren();
         
         int index = 0;
         
         for (;index < children.Count; index++)
         {
            JsonNode node = (JsonNode) children[index];
            string name = node.GetName();
            reader.SetXPath("/json/" + name);
            string value = reader.GetValue();
            // The key-type checks are separate ifs, but KeyType holds one value, so only one of
            // them acts on each member.
            flag = !(key.KeyType == 3);
            
            if (!flag) 
            {
               flag = !"crv".Equals(name);
               if (!flag) 
               {
                    // P-256, P-384 and P-521 map to ids 0, 1 and 2, the same ids the OpenSSH
                    // encoder turns into nistp names. secp256k1 and the BP names map to other ids,
                    // and any other value throws.
                    flag = !"P-256".Equals(value);
                    if (!flag) 
                    {
                        key.EcParams.CurveId = 0;
                    }
                    else 
                    {
                        flag = !"P-384".Equals(value);
                        
                        if (!flag) 
                        {
                           key.EcParams.CurveId = 1;
                        }
                        else 
                        {
                           flag = !"P-521".Equals(value);
                           
                           if (!flag) 
                           {
                              key.EcParams.CurveId = 2;
                           }
                           else 
                           {
                              flag = !"secp256k1".Equals(value);
                              
                              if (!flag) 
                              {
                                 key.EcParams.CurveId = 10;
                              }
                              else 
                              {
                                 flag = !"BP-256".Equals(value);
                                 
                                 if (!flag) 
                                 {
                                    key.EcParams.CurveId = 14;
                                 }
                                 else 
                                 {
                                    flag = !"BP-384".Equals(value);
                                    
                                    if (!flag) 
                                    {
                                       key.EcParams.CurveId = 16;
                                    }
                                    else 
                                    {
                                       flag = !"BP-512".Equals(value);
                                       if (!flag) 
                                       {
                                          key.EcParams.CurveId = 17;
                                       }
                                       else 
                                       {
                                          throw new PgpException(271, "Unsupported 'crv' value.");
                                       }
                                    }
                                 }
                              }
                           }
                        }
                     }
               }
               else 
               {
                  flag = !"x".Equals(name);
                  if (!flag) 
                  {
                    // Coordinates and the private value are base64url-decoded into raw bytes.
                    key.EcParams.PublicX = StringHelper2.Base64UrlDecode(value);
                  }
                  else 
                  {
                     flag = !"y".Equals(name);
                     
                     if (!flag) 
                     {
                       key.EcParams.PublicY = StringHelper2.Base64UrlDecode(value);
                     }
                     else 
                     {
                        flag = !"d".Equals(name);
                        if (!flag) 
                        {
                           key.EcParams.PrivateKey = StringHelper2.Base64UrlDecode(value);
                        }
                     }
                  }
               }
            }

            flag = !(key.KeyType == 1);
            
            if(!flag) 
            {
               // For RSA, n and e are the public parts and d, p, q, dp, dq and qi the private
               // ones; other names set no key field and are kept only in the property store.
               byte[] bytes = StringHelper2.Base64UrlDecode(value);
               
               flag = !"n".Equals(name);
               
               if (!flag) 
               {
                  key.RsaParams.Modulus = bytes;
               }
               else 
               {
                  flag = !"e".Equals(name);
                  
                  if (!flag) 
                  {
                     key.RsaParams.Exponent = bytes;
                  }
                  else 
                  {
                     flag = !"d".Equals(name);
                     
                     if (!flag) 
                     {
                        key.RsaParams.D = bytes;
                     }
                     else 
                     {
                        flag = !"p".Equals(name);
                        
                        if (!flag) 
                        {
                           key.RsaParams.P = bytes;
                        }
                        else 
                        {
                           flag = !"q".Equals(name);
                           
                           if (!flag) 
                           {
                              key.RsaParams.Q = bytes;
                           }
                           else 
                           {
                              flag = !"dp".Equals(name);
                              
                              if (!flag) 
                              {
                                 key.RsaParams.DP = bytes;
                              }
                              else 
                              {
                                 flag = !"dq".Equals(name);
                                 if (!flag) 
                                 {
                                    key.RsaParams.DQ = bytes;
                                 }
                                 else 
                                 {
                                    flag = !"qi".Equals(name);
                                    if (!flag) 
                                    {
                                       key.RsaParams.InverseQ = bytes;
                                    }
                                 }
                              }
                           }
                        }
                     }
                  }
               }
            }
            
            flag = !(key.KeyType == 4);
            
            if (!flag) 
            {
               flag = !"crv".Equals(name);
               if (!flag) 
               {
                  // Ed25519 maps to 3 and Ed448 to 4, as in the PPK reader; X25519 and X448 map to
                  // 5, and any other value throws.
                  flag = !"Ed25519".Equals(value);
                  
                  if (!flag) 
                  {
                     key.EdParams.CurveId = 3;
                  }
                  else 
                  {
                     flag = !"Ed448".Equals(value);
                     
                     if (!flag) 
                     {
                        key.EdParams.CurveId = 4;
                     }
                     else 
                     {
                        flag = !"X25519".Equals(value);
                        
                        if (!flag) 
                        {
                           key.EdParams.CurveId = 5;
                        }
                        else 
                        {
                           flag = !"X448".Equals(value);
                           
                           if (!flag) 
                           {
                              key.EdParams.CurveId = 5;
                           }
                           else 
                           {
                              throw new PgpException(271, "Unsupported 'crv' value.");
                           }
                        }
                     }
                  }
               }
               else 
               {
                  flag = !"x".Equals(name);
                  if (!flag) 
                  {
                    // x holds the public key and d the secret, both base64url-decoded.
                    key.EdParams.PublicKey = StringHelper2.Base64UrlDecode(value);
                  }
                  else 
                  {
                     flag = !"d".Equals(name);
                     
                     if (!flag) 
                     {
                        key.EdParams.SecretKey = StringHelper2.Base64UrlDecode(value);
                     }
                  }
               }
            }
            // Every member, including kty and crv, is stored with the reader's current index in
            // the key; the lookups below depend on those index values.
            DictionaryHelper.Put(key.Properties, "JWK_"+ reader.GetIndex() + "_" + name, value);
         }
         
         // RSA needs n and e, and EC needs x and y; an OKP key has no such check here.
         flag = !(key.KeyType == 1);
         
         if (!flag) 
         {
            flag = key.RsaParams.Modulus != null && key.RsaParams.Exponent != null;
            
            if (!flag) 
            {
                  throw new PgpException(271, "RSA's 'n' and/or 'e' header is missing.");
            }
         }
         
         flag = !(key.KeyType == 3);
         
         if (!flag) 
         {
            flag = key.EcParams.PublicX != null && key.EcParams.PublicY != null;
            
            if (!flag) 
            {
               throw new PgpException(271, "ECDSA's 'x' and/or 'y' header is missing.");
            }
         }
         
         // The x5c value is a JSON array of base64 certificates. Brackets, quotes and line breaks
         // are stripped, the value is split on commas, and each entry is wrapped in BEGIN and END
         // CERTIFICATE lines.
         flag = !DictionaryHelper.ContainsKey(key.Properties, "JWK_" + 1 + "_x5c");
         
         if (!flag) 
         {
            string chain;
            chain = (string)DictionaryHelper.Get(key.Properties, "JWK_" + 1 + "_x5c");
            chain = StringHelper2.RemoveChars(chain, new char[] {'[', ']',  '"', '\r', '\n'});
            string[] certs = StringHelper2.Split(chain, ",", true);
            
            int certIndex = 0;

            for (;certIndex < certs.Length; certIndex++)
            {
               certs[certIndex] = "-----BEGIN CERTIFICATE-----\r\n" + StringHelper2.RemoveChars(certs[certIndex], new char[] {' ', '"'}) + "\r\n-----END CERTIFICATE-----";
            }
            
            // The full chain is stored, but the validity dates come from the first certificate
            // only.
            DictionaryHelper.Put(key.Properties, "JWK-CertChain", certs);

            Certificate cert = new Certificate(7, certs[0], "", "*");
            
            DictionaryHelper.Put(key.Properties, "JWK-NotBefore", cert.GetEffectiveDate());
            DictionaryHelper.Put(key.Properties, "JWK-NotAfter", cert.GetExpirationDate());
         }
         
         flag = !DictionaryHelper.ContainsKey(key.Properties, "JWK_" + 3 + "_nbf");
         
         if (!flag) 
         {
            string timestamp;

            timestamp = (string)DictionaryHelper.Get(key.Properties, "JWK_"+ 3 + "_nbf");
               
            // nbf and exp are in seconds and multiplied by 1000 for DateTimeValue, so 60 becomes
            // 60000. Because this runs after x5c, these values replace any dates taken from the
            // certificate.
            DictionaryHelper.Put(key.Properties, "JWK-NotBefore", new DateTimeValue(StringHelper2.ParseLong(timestamp) * 1000L).FormatWithZone("dd-MMM-yyyy HH:mm:ss"));
         }
         flag = !DictionaryHelper.ContainsKey(key.Properties, "JWK_" + 3 + "_exp");
         
         if (!flag) 
         {
            string timestamp = (string)DictionaryHelper.Get(key.Properties, "JWK_" + 3 + "_exp");
               
            DictionaryHelper.Put(key.Properties, "JWK-NotAfter", new DateTimeValue(StringHelper2.ParseLong(timestamp) * 1000L).FormatWithZone("dd-MMM-yyyy HH:mm:ss"));
         }
      }

      /// <summary>
      /// Chooses the importer by a case-sensitive substring test. Text containing "PRIVATE KEY"
      /// goes to ImportPkcs8Text and anything else to ImportPkcs1Text. The resulting handle fills
      /// key through PopulateKeyData, which clears key first.
      /// </summary>
      public static void LoadPemKey(AsymmetricKey key, string pem) 
      {
         AsymmetricKeyHandle handle = null;
         bool flag = !pem.Contains("PRIVATE KEY");
         
         if (!flag) 
         {
            handle = ImportPkcs8Text(pem);
         }
         else 
         {
            handle = ImportPkcs1Text(pem);
         }
         
         PopulateKeyData(key, handle);
      }
   }
}
