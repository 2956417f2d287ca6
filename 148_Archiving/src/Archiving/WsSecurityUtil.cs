/*
 * Provides static helpers for WS-Security style XML handling, with no fields and therefore no
 * state shared between calls. XML trees are parsed with FeedParser and then compared or searched
 * as FeedNode objects. SignedInfo text is signed or verified by splitting the signature method URL
 * into a key type ("rsa" or "ecdsa") and a hash suffix, then feeding both to CreateRsaSigner or
 * CreateEcdsaSigner. Symmetric encryption, key generation and key wrapping each build a fresh
 * transform or signer object per call. The XML fragment builders (KeyInfo, EncryptedData,
 * EncryptedKey, BinarySecurityToken, Timestamp) all fill their templates through the
 * ReplacePlaceholderN chain.
 */
namespace Archiving
{
    /// <summary>
    /// Every member is static and the class declares no fields, so calls can run in any order.
    /// </summary>
    sealed class WsSecurityUtil
    {
        /// <summary>
        /// XMLのタグ名を置換する
        /// </summary>
        /// <param name="sXml">XML</param>
        /// <param name="sTarget">置換対象となるタグ名</param>
        /// <param name="sReplace">置換されたタグ名</param>
        /// <returns>タグ名を置換したXML</returns>
        public static string ReplacePathPrefix(string sXml, string sTarget, string sReplace)
        {
            // Each call builds its own parser. Ys(true) is set before the XML is loaded, which is
            // the same order used by every parser set up in this class.
            var parser = new FeedParser(null, new object());
            parser.Ys(true);
            parser.dRR(sXml);
            FeedNode node;
            string result;
            bool notFound;

            // notFound is the negation of YO for the target path. When it is set, the input string
            // is returned untouched and YK is never called.
            notFound = !parser.YO(sTarget);
            if (!notFound)
            {
                node = parser.YK(sTarget);
                // The output is the parser's M piece up to the node's H() position, then sReplace,
                // then the M piece from the node's s() position to sXml.Length. Whatever lies
                // between H() and s() is replaced by sReplace.
                result = parser.M(0, node.H()) + sReplace + parser.M(node.s(), sXml.Length);
            }
            else
            {
                result = sXml;
            }

            return result;
        }

        /// <summary>
        /// XmlPathが同じか判定する。
        /// </summary>
        /// <param name="aBaseXmlPath">判定対象XmlPath</param>
        /// <param name="aTargetXmlPath">判定対象XmlPath</param>
        /// <returns>判定結果</returns>
        public static bool IsSameXmlPath(string aBaseXmlPath, string aTargetXmlPath)
        {
            // Both paths are loaded with dRT rather than the dRR used for whole documents. Each
            // parser then yields its "/" node, and those two nodes are compared structurally.
            var baseParser = new FeedParser(null, new object());
            baseParser.Ys(true);
            baseParser.dRT(aBaseXmlPath);
            FeedNode baseRoot = baseParser.YK("/");
            
            var targetParser = new FeedParser(null, new object());
            targetParser.Ys(true);
            targetParser.dRT(aTargetXmlPath);
            FeedNode targetRoot = targetParser.YK("/");



            // The verdict rests entirely on the recursive comparison, which ignores the order of
            // namespace declarations, attributes and children.
            bool result = AreNodesEquivalent(baseRoot, targetRoot);
            return result;
        }

        /// <summary>
        /// ２つのXMLエレメントが同じかどうか判定
        /// </summary>
        /// <param name="oFirstElem">エレメント１</param>
        /// <param name="oSecondElem">エレメント２</param>
        /// <returns></returns>
        public static bool AreNodesEquivalent(FeedNode oFirstElem, FeedNode oSecondElem)
        {
            // プレフィックス、名前が同じか判定
            ObjectList firstNamespaces, secondNamespaces;
            // The comparison runs in stages and returns false at the first difference. The stages
            // are: the L() values of the two nodes, then namespace declarations, attributes, the
            // vs() values, the child counts, and finally a recursive pairing of the children.
            int i;
            NamespaceDeclaration firstNs;
            string nsUri;
            int j;
            NamespaceDeclaration secondNs;
            ObjectList firstAttributes, secondAttributes;
            FeedNode childNode;
            // The check uses string-style Equals on L(). A mismatch returns before any list is
            // built, so names that differ cost almost nothing.
            bool isSame = oFirstElem.L().Equals(oSecondElem.L());
            if (!isSame)
            {
                return false;
            }

            ///名前空間の判定
            ///多少入替処理。
            ///ListはCloneが浅いので、要素をremoveしないようにしている。

            firstNamespaces = new ObjectList(oFirstElem.y());
            // The pairing loops below call RemoveAt on these ObjectList instances. Matched entries
            // are consumed so that each entry can pair only once.
            secondNamespaces = new ObjectList(oSecondElem.y());

            // Unequal counts fail at once. Because every later match removes exactly one entry
            // from each side, equal counts also keep both lists the same length throughout the
            // loop.
            if (firstNamespaces.Count != secondNamespaces.Count)
            {
                return false;
            }

            // This is a greedy multiset match. Each declaration on the first side, walked from the
            // end, takes the first partner on the second side (also scanned from the end) whose
            // D() passes ByteConverter.av. Walking i downward keeps the lower indices valid after
            // RemoveAt(i). Example: first [A,B] and second [B,A]. At i=1, B pairs with j=0,
            // leaving [A] and [A]. At i=0, A pairs, leaving both lists empty.
            for (i = firstNamespaces.Count - 1; i >= 0; i--)
            {
                firstNs = (NamespaceDeclaration)firstNamespaces[i];
                nsUri = firstNs.D();
                for (j = secondNamespaces.Count - 1; j >= 0; j--)
                {
                    secondNs = (NamespaceDeclaration)secondNamespaces[j];
                    if (ByteConverter.av(nsUri, secondNs.D()))
                    {
                        secondNamespaces.RemoveAt(j);
                        firstNamespaces.RemoveAt(i);
                        break;
                    }
                }
            }

            // Any leftover means some declaration found no partner, so the nodes differ even
            // though the counts matched.
            if (firstNamespaces.Count != 0 || secondNamespaces.Count != 0)
            {
                return false;
            }

            firstAttributes = new ObjectList(oFirstElem.P());
            secondAttributes = new ObjectList(oSecondElem.P());

            // The attribute count gate works like the namespace one: counts stay in step because
            // matches remove entries in pairs.
            if (firstAttributes.Count != secondAttributes.Count)
            {
                return false;
            }

            ///属性の判定
            for (i = firstAttributes.Count - 1; i >= 0; i--)
            {
                // An attribute pairs only when all three parts agree: av on b(), plus Equals on
                // A() and on M(). Matching on only one part would let two attributes with the same
                // name but different values pass as equal.
                var orgAtt = (ElementAttribute)firstAttributes[i];
                for (j = secondAttributes.Count - 1; j >= 0; j--)
                {
                    var newAtt = (ElementAttribute)secondAttributes[j];
                    if (ByteConverter.av(orgAtt.b(), newAtt.b()) && orgAtt.A().Equals(newAtt.A()) && orgAtt.M().Equals(newAtt.M()))
                    {
                        secondAttributes.RemoveAt(j);
                        firstAttributes.RemoveAt(i);
                        break;
                    }
                }
            }

            // A leftover attribute on either side means at least one attribute had no exact
            // partner, so the nodes are not equivalent.
            if (firstAttributes.Count != 0 || secondAttributes.Count != 0)
            {
                return false;
            }

            ///値の判定
            if (!oFirstElem.vs().Equals(oSecondElem.vs()))
            {
                // This return is reached when the vs() values differ by Equals. Child nodes are
                // never examined in that case.
                return false;
            }

            ///子要素の判定
            if (oFirstElem.Z() != oSecondElem.Z())
            {
                // Unequal child counts fail before the quadratic pairing below runs.
                return false;
            }

            // The second node's children come from vw() and are consumed as they match. The first
            // node's children are read by index through oD(0) to oD(Z()-1).
            ObjectList letChildren = new ObjectList(oSecondElem.vw());
            for (int lentObjIndex = 0; lentObjIndex < oFirstElem.Z(); lentObjIndex++)
            {
                FeedNode letObj = oFirstElem.oD(lentObjIndex);
                bool letIsHit = false;
                // Each first-side child scans the remaining second-side children from the front
                // and recurses. A hit removes that child so it cannot pair twice, which means
                // duplicates must occur equally often on both sides. Example: first [X,X] and
                // second [X,Y]. The first X consumes X, the second X meets only Y, and the method
                // returns false. Recursion goes as deep as the tree.
                for (int letChildIndex = 0; letChildIndex < letChildren.Count; letChildIndex++)
                {
                    childNode = (FeedNode)letChildren[letChildIndex];
                    if (AreNodesEquivalent(letObj, childNode))
                    {
                        letIsHit = true;
                        letChildren.RemoveAt(letChildIndex);
                        break;
                    }
                }
                if (!letIsHit)
                {
                    return false;
                }
            }

            ///何れも引っかかなかったら終了。
            return (letChildren.Count == 0);
        }

        /// <summary>
        /// ダイジェスト計算
        /// </summary>
        /// <param name="hashTargetData">ハッシュ対象</param>
        /// <param name="digestAlgorithmURL">ダイジェストアルゴリズム</param>
        /// <returns>ダイジェスト</returns>
        public static string ComputeHashBase64(byte[] hashTargetData, string digestAlgorithmURL)
        {
            System.Security.Cryptography.HashAlgorithm hashAlgorithm;
            string digest;

            // The HashAlgorithm instance is chosen by CipherSizes.D from the URL.
            hashAlgorithm = CipherSizes.D(digestAlgorithmURL);

            // The array returned by ComputeHash is discarded. The next line reads the Hash
            // property, which holds the same value once ComputeHash has run.
            hashAlgorithm.ComputeHash(hashTargetData);

            // The digest bytes pass through ByteConverter.y to produce the returned string.
            digest = ByteConverter.y(hashAlgorithm.Hash);

            return digest;
        }

        /// <summary>
        /// [XML署名]パブリック関数
        /// </summary>
        /// <param name="xml">署名するXML</param>
        /// <param name="targetName">署名対象（ここだけが署名される文書。Ｘ１）</param>
        /// <param name="canonicalizationMethodURL">正規化アルゴリズム（引数にＣ１４ＮがＯＫ。コメント付／なしＯＫ。）</param>
        /// <returns>結果の署名付ＸＭＬ</returns>
        public static string BuildXmlSignature(string xml, string targetName, string canonicalizationMethodURL, string prefix, bool isEveryTime, bool isEmptyPrefix)
        {
            string signedXml;
            // Forwards every argument unchanged and fixes expandEmptyElement to false.
            signedXml = BuildSignedXml(xml, targetName, canonicalizationMethodURL, prefix, isEveryTime, isEmptyPrefix, false);
            return signedXml;
        }

        /// <summary>
        /// [XML署名]
        /// expandEmptyElement 引数をつけている個所はとりあえず個別案件対応
        /// windows標準の正規化では、空タグは　<hoge /> ではなく <hoge></hoge> のように
        /// 展開してしまうので), false の場合は従来処理を踏襲
        /// </summary>
        public static string BuildSignedXml(string xml, string targetName, string canonicalizationMethodURL, string prefix, bool isEveryTime, bool isEmptyPrefix, bool expandEmptyElement)
        {
            // The order of these calls matters. e() fills the algorithm buffer from the URL, P()
            // reads that buffer together with the target name and flags, f() processes the XML,
            // and b() yields the output. Calling P before e would hand it an empty buffer.
            C14nBase canonicalizer = new C14nBase();
            TextBuffer algorithm = new TextBuffer();
            canonicalizer.e(canonicalizationMethodURL, algorithm);
            canonicalizer.P(algorithm.y(), targetName, isEveryTime, isEmptyPrefix, prefix, expandEmptyElement);


            canonicalizer.f(xml, true);
            string canonicalized;
            string signedXml;
            canonicalized = canonicalizer.b();

            // The returned text is exactly what the canonicalizer's b() produced; no further
            // processing happens in this method.
            signedXml = canonicalized;

            return signedXml;
        }

        /// <summary>
        /// XML署名（isEveryTime、isEmptyPrefixをtrueに設定）
        /// </summary>
        /// <param name="xml">XML</param>
        /// <param name="targetName">署名対象</param>
        /// <param name="canonicalizationMethodURL">正規化方式</param>
        /// <param name="prefix">プレフィックス</param>
        /// <returns>署名付XML</returns>
        public static string BuildSignedXmlWithFlag(string xml, string targetName, string canonicalizationMethodURL, string prefix, bool expandEmptyElement)
        {
            // Fixes isEveryTime and isEmptyPrefix to true and lets the caller choose
            // expandEmptyElement.
            string signedXml = BuildSignedXml(xml, targetName, canonicalizationMethodURL, prefix, true, true, expandEmptyElement);
            return signedXml;
        }

        /// <summary>
        /// XML署名（isEveryTime、isEmptyPrefixをtrueに設定）
        /// </summary>
        /// <param name="xml">XML</param>
        /// <param name="targetName">署名対象</param>
        /// <param name="canonicalizationMethodURL">正規化方式</param>
        /// <param name="prefix">プレフィックス</param>
        /// <returns>署名付XML</returns>
        public static string BuildSignedXmlDefault(string xml, string targetName, string canonicalizationMethodURL, string prefix)
        {
            // Same as BuildSignedXmlWithFlag called with expandEmptyElement false.
            string signedXml = BuildSignedXml(xml, targetName, canonicalizationMethodURL, prefix, true, true, false);
            return signedXml;
        }

        /// <summary>
        /// 指定されたハッシュアルゴリズムを使用して署名を検証する。
        /// </summary>
        /// <param name="signedInfoData">正規化済みSignedInfoデータ</param>
        /// <param name="cert">署名確認に使うCertificate</param>
        /// <param name="signatureMethodUrl">SignatureMethod値</param>
        /// <param name="signatureValue">SignatureValue値(Base64エンコード)</param>
        public static void VerifySignature(string signedInfoData, KeyMaterial cert, string signatureMethodUrl, string signatureValue)
        {
            // 署名データをデコード
            byte[] signedBytes = ByteConverter.sg(signedInfoData);
            // 署名をデコード
            byte[] signatureBytes = ByteConverter.D(signatureValue);

            string algorithmURL;
            // The URL is cut at the position just after its first '#', which gives 0 when there is
            // no '#' because IndexOf returns -1. The fragment is then split at its first '-': text
            // before it becomes IdAlgorithm and text after it the hash name. Example: for a
            // fragment "rsa-sha256", '-' sits at index 3, so positions 0 to 3 and from 4 are used,
            // giving "rsa" and "sha256".
            algorithmURL = ByteConverter.ap(signatureMethodUrl, signatureMethodUrl.IndexOf('#') + 1);
            string IdAlgorithm;
            IdAlgorithm = ByteConverter.Nd(algorithmURL, 0, algorithmURL.IndexOf('-'));
            string HashAlgorightm;
            HashAlgorightm = ByteConverter.ap(algorithmURL, algorithmURL.IndexOf('-') + 1);

            // Equals compares ordinally and case-sensitively, so only the exact lowercase "rsa" or
            // "ecdsa" selects a branch. Any other key type throws "Not supported".
            if(IdAlgorithm.Equals("rsa")== true)
            {
                CryptoCore     signAlg;
                signAlg = CreateRsaSigner(HashAlgorightm);
                // The RSA verifier receives the certificate, then the signature bytes, then the
                // signed bytes, and bj() gives the outcome. The method returns normally only on
                // success; a failed check surfaces as EdiException, never as a return value.
                signAlg.xM(cert);
                signAlg.r(signatureBytes);
                signAlg.O(signedBytes);

                if (signAlg.bj() != true)
                {
                    throw new EdiException("Failed to verify signature using SignerCert.");
                }
            }
            else if (IdAlgorithm.Equals("ecdsa") == true)
            {
                CertificateFactory signAlg;
                signAlg = CreateEcdsaSigner(HashAlgorightm);
                // The ECDSA path follows the same sequence through CertificateFactory: certificate
                // via sh, signature via s, data via f, and the verdict from HO().
                signAlg.sh(cert);
                signAlg.s(signatureBytes);
                signAlg.f(signedBytes);

                if (signAlg.HO() != true)
                {
                    throw new EdiException("Failed to verify signature using SignerCert.");
                }
            }
            else {
                throw new EdiException("Not supported for:" + signatureMethodUrl);
            }
        }

        /// <summary>
        /// 指定されたハッシュアルゴリズムを使用して署名する。
        /// </summary>
        /// <param name="signedInfoData">正規化済みSignedInfoデータ</param>
        /// <param name="cert">署名に使うCertificate</param>
        /// <param name="signatureMethodUrl">SignatureMethod値</param>
        public static string ComputeSignature(string signedInfoData, KeyMaterial cert, string signatureMethodUrl)
        {
            string algorithmURL;
            // Splits the URL exactly as VerifySignature does, so a URL that one method accepts is
            // handled the same way by the other.
            algorithmURL = ByteConverter.ap(signatureMethodUrl, signatureMethodUrl.IndexOf('#') + 1);
            string IdAlgorithm;
            IdAlgorithm = ByteConverter.Nd(algorithmURL, 0, algorithmURL.IndexOf('-'));
            string HashAlgorightm;
            HashAlgorightm = ByteConverter.ap(algorithmURL, algorithmURL.IndexOf('-') + 1);

            string strSignatureValueBase64;
            if(IdAlgorithm.Equals("rsa")== true)
            {
                CryptoCore signAlg;
                signAlg = CreateRsaSigner(HashAlgorightm);

                byte[] encSource;

                // SignedInfo.CanonicalizationDataをＵｎｉｃｏｄｅ→バイト変換
                encSource = ByteConverter.sg(signedInfoData);
                // The RSA signer gets the certificate through xr before the bytes through O. bk()
                // then produces the signature read by D(), which passes through Yz(..., false) and
                // sk to give the returned string.
                signAlg.xr(cert);
                signAlg.O(encSource);
                signAlg.bk();
                // 署名をBase64エンコードして返す
                strSignatureValueBase64 = ByteConverter.sk(ByteConverter.Yz(signAlg.D(), false));
            }
            else if(IdAlgorithm.Equals("ecdsa")== true)
            {
                CertificateFactory signAlg;
                signAlg = CreateEcdsaSigner(HashAlgorightm);

                byte[] encSource;

                // SignedInfo.CanonicalizationDataをＵｎｉｃｏｄｅ→バイト変換
                encSource = ByteConverter.sg(signedInfoData);
                // The ECDSA branch repeats the RSA sequence with sl, f and HY, and takes the
                // signature bytes from V().
                signAlg.sl(cert);
                signAlg.f(encSource);
                signAlg.HY();
                strSignatureValueBase64 = ByteConverter.sk(ByteConverter.Yz(signAlg.V(), false));
            }
            else
            {
                throw new EdiException("Not support signature method:" + signatureMethodUrl);
            }
            // 署名をBase64エンコードして返す
            return strSignatureValueBase64;
        }

        /// <summary>
        /// ハッシュ方式からRSAHashAlgorithmをリターン
        /// </summary>
        /// <param name="hashAlgorithm"></param>
        /// <returns></returns>
        private static CryptoCore CreateRsaSigner(string hashAlgorithm)
        {
            // Maps the hash name to the numeric code passed to signer.M. The name is lowercased
            // with the invariant culture and tested by ordinal suffix, with the first hit winning
            // in this order: sha256, sha384, sha512, sha1, sha224, md5. Example: "RSA-SHA384"
            // becomes "rsa-sha384", fails the sha256 test and matches sha384, so M(3) is called. A
            // name with no matching suffix goes to the wM test below, and otherwise throws.
            var signer = new CryptoCore(null, new object());
            CryptoCore result;
            bool isSha256 = hashAlgorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture).EndsWith("sha256", System.StringComparison.Ordinal);
            string lowerAlgorithm = hashAlgorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            if (isSha256 == true)
            {
                signer.M(2);
            }
            else if(lowerAlgorithm.EndsWith("sha384", System.StringComparison.Ordinal) == true)
            {
                signer.M(3);
            }
            else if(lowerAlgorithm.EndsWith("sha512", System.StringComparison.Ordinal) == true)
            {
                signer.M(4);
            }
            else if(lowerAlgorithm.EndsWith("sha1", System.StringComparison.Ordinal) == true)
            {
                signer.M(0);
            }
            else if (lowerAlgorithm.EndsWith("sha224", System.StringComparison.Ordinal))
            {
                signer.M(1);
            }
            else if (lowerAlgorithm.EndsWith("md5", System.StringComparison.Ordinal))
            {
                signer.M(7);
            }
            else if (ByteConverter.wM(lowerAlgorithm) == true)
            {
                // When ByteConverter.wM returns true for the lowered name, the same code as the
                // sha1 branch is used.
                signer.M(0);
            }
            else
            {
                throw new EdiException("Unsupported RSA hash algorithm: " + lowerAlgorithm);
            }
            result = signer;
            return result;
        }

        /// <summary>
        /// Mirrors CreateRsaSigner suffix for suffix and code for code, but sets the code through
        /// CertificateFactory.D and uses its own error text.
        /// </summary>
        private static CertificateFactory CreateEcdsaSigner(string hashAlgorithm)
        {
            var signer = new CertificateFactory(null, new object());
            CertificateFactory result;
            bool isSha256 = hashAlgorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture).EndsWith("sha256", System.StringComparison.Ordinal);
            string lowerAlgorithm = hashAlgorithm.ToLower(System.Globalization.CultureInfo.InvariantCulture);
            if (isSha256 == true)
            {
                signer.D(2);
            }
            else if(lowerAlgorithm.EndsWith("sha384", System.StringComparison.Ordinal) == true)
            {
                signer.D(3);
            }
            else if(lowerAlgorithm.EndsWith("sha512", System.StringComparison.Ordinal) == true)
            {
                signer.D(4);
            }
            else if(lowerAlgorithm.EndsWith("sha1", System.StringComparison.Ordinal) == true)
            {
                signer.D(0);
            }
            else if (lowerAlgorithm.EndsWith("sha224", System.StringComparison.Ordinal))
            {
                signer.D(1);
            }
            else if (lowerAlgorithm.EndsWith("md5", System.StringComparison.Ordinal))
            {
                signer.D(7);
            }
            else if (ByteConverter.wM(lowerAlgorithm) == true)
            {
                signer.D(0);
            }
            else
            {
                throw new EdiException("Unsupported algorithm: " + lowerAlgorithm);
            }
            result = signer;
            return result;
        }

        /// <summary>
        /// 共通鍵から暗号鍵作成時処理
        /// </summary>
        public static byte[] EncryptBytes(string data, string algorithm, ByteBuffer key)
        {
            // The algorithm string is first passed through the transform's c() and the result
            // replaces it. BeginDecryption must come before dRR loads the data, and diW() runs
            // before GetDecryptedBytes reads the result.
            var transform = new DecryptionTransform();
            algorithm = transform.c(algorithm);
            transform.BeginDecryption(null, key, algorithm);
            transform.dRR(data);
            transform.diW();
            byte[] result = transform.GetDecryptedBytes();
            return result;
        }

        public static void EncryptStream(NativeStream input, NativeStream output, string algorithm, ByteBuffer key)
        {
            // Uses the same setup sequence as EncryptBytes but streams from input to output
            // through DecryptWithIv; nothing is returned and neither stream is closed here.
            var transform = new DecryptionTransform();
            algorithm = transform.c(algorithm);
            transform.BeginDecryption(null, key, algorithm);
            transform.DecryptWithIv(input, output);
        }

        /// <summary>
        /// 共通鍵から暗号鍵作成時処理
        /// </summary>
        public static string DecryptToString(byte[] data, string algorithm, ByteBuffer key)
        {
            // XmlEncryptor is set up the same way: c() rewrites the algorithm string, then
            // Initialize receives the key. The whole byte array goes to EncryptChunk in one call
            // before ComputeDigest produces the returned string.
            var encryptor = new XmlEncryptor();
            algorithm = encryptor.c(algorithm);
            encryptor.Initialize(null, key, algorithm);
            encryptor.EncryptChunk(data);
            encryptor.IsAesGcmAlgorithm();
            string result = encryptor.ComputeDigest();
            return result;
        }

        public static void DecryptStream(NativeStream input, NativeStream output, string algorithm, ByteBuffer key)
        {
            // This is the streaming counterpart of DecryptToString: after the same initialization,
            // Transform moves data from input to output with its flag set to true.
            var encryptor = new XmlEncryptor();
            algorithm = encryptor.c(algorithm);
            encryptor.Initialize(null, key, algorithm);
            encryptor.Transform(input, output, true);
        }

        /// <summary>
        /// セッション鍵のサイズを取得する。（バイト単位）
        /// </summary>
        /// <param name="blockEncryptionURI">暗号化アルゴリズム ＵＲＩ</param>
        /// <returns>セッション鍵サイズ</returns>
        public static int GetKeySizeInBytes(string blockEncryptionURI)
        {
            int keyBits = 0;
            // The branches are tested in order and the first av hit fixes the bit count. An
            // unrecognized URI throws, so callers never receive a zero size.
            if (ByteConverter.av(blockEncryptionURI, "") || ByteConverter.av(blockEncryptionURI, ""))
            {
                keyBits = 256;
            }
            else if(ByteConverter.av(blockEncryptionURI, "") ||ByteConverter.av(blockEncryptionURI, ""))
            {
                keyBits = 128;
            }
            else if(ByteConverter.av(blockEncryptionURI, "") ||ByteConverter.av(blockEncryptionURI, ""))
            {
                keyBits = 192;
            }
            else if(ByteConverter.av(blockEncryptionURI, ""))
            {
                keyBits = 192;
            }
            else if(ByteConverter.av(blockEncryptionURI, ""))
            {
                keyBits = 64;
            }
            else
            {
                throw new EdiException("Not implemented for:" + blockEncryptionURI);
            }
            // Every bit count assigned above is a multiple of 8, so the integer division is exact.
            // For example, 256 gives 32, 192 gives 24, 128 gives 16 and 64 gives 8.
            int keyBytes = keyBits / 8;
            return keyBytes;
        }

        /// <summary>
        /// 共通鍵を生成する。
        /// </summary>
        public static void GenerateSymmetricKey(string algorithm, ByteBuffer key)
        {
            // The size lookup runs before key.dSm(). An unsupported algorithm therefore throws
            // while the key buffer is still as the caller passed it.
            int keySize = GetKeySizeInBytes(algorithm);
            TextBuffer buffer = new TextBuffer();
            key.dSm();
            // The generated key material of keySize bytes goes into a TextBuffer first, and its
            // P() and j() values are then handed to key.b.
            buffer.dRp(CipherSizes.y(keySize));
            key.b(buffer.P(), buffer.j());
        }

        /// <summary>
        /// 秘密鍵より、署名を作成する。
        /// </summary>
        public static void WrapKeyWithCertificate(string data, string hashAlgorithm, KeyMaterial cert, string mgfAlgorithm, string oaepParams, ByteBuffer output)
        {
            var input = new ByteBuffer();
            // The signer comes from the same hash-suffix table used for signatures. The OAEP
            // settings are applied only when wM is not true for mgfAlgorithm: D(true) is set, the
            // MGF URL is first rewritten by C14nBase.q, and then oaepParams is passed through xG.
            CryptoCore signAlg = CreateRsaSigner(hashAlgorithm);
            if (ByteConverter.wM(mgfAlgorithm) != true)
            {
                signAlg.D(true);
                TextBuffer mgf = new TextBuffer();
                new C14nBase().q(mgfAlgorithm, mgf);
                signAlg.Z(mgf.y());
                signAlg.xG(oaepParams);
            }

            // The data is loaded into a ByteBuffer, dSg() is applied, and the resulting dlv()
            // bytes are fed to the signer. In this method the certificate is attached through xr
            // only after the data, and bP() produces the bytes that G() copies into output.
            input.dCT(data);
            input.dSg();
            signAlg.O(input.dlv());

            signAlg.xr(cert);
            signAlg.bP();
            output.dCl(signAlg.G());
        }

        /// <summary>
        /// 秘密鍵よりメッセージダイジェストを作成する。
        /// </summary>
        public static string ComputeKeyWrap(ByteBuffer data, string encryptionMethod, string hashAlgorithm, string mgfAlgorithm, KeyMaterial cert, string oaepParams)
        {
            var signer = CreateRsaSigner(hashAlgorithm);
            // The certificate is attached right after the signer is created. The OAEP block
            // depends on TraceWriterBase.L(encryptionMethod), not on mgfAlgorithm. Here
            // mgfAlgorithm goes to Z unchanged, whereas WrapKeyWithCertificate first rewrites it
            // through C14nBase.q.
            signer.xD(cert);
            if (TraceWriterBase.L(encryptionMethod) == true)
            {
                signer.D(true);
                signer.Z(mgfAlgorithm);
                if (ByteConverter.wM(oaepParams) != true)
                {
                    signer.xG(oaepParams);
                }
            }

            // The bytes come from data.dlv() and bO() performs the operation. The G() result is
            // then passed through Yz(..., false) and sk to give the returned string.
            signer.O(data.dlv());
            signer.bO();
            string result = ByteConverter.sk(ByteConverter.Yz(signer.G(), false));
            return result;
        }

        /// <summary>
        /// タグ名を指定し、指定したタグ名に該当する要素をすべて返す
        /// </summary>
        /// <param name="element">対象XML</param>
        /// <param name="sElementName">タグ名</param>
        /// <param name="sElementNS">ネームスペース</param>
        /// <returns></returns>
        public static ObjectList FindDescendants(FeedNode element, string sElementName, string sElementNS)
        {
            // This is an iterative depth-first search that uses pending as a stack by always
            // taking its last entry, so deep trees do not deepen the call stack. The starting node
            // itself can be a match.
            ObjectList matches = new ObjectList();
            ObjectList pending = new ObjectList();

            pending.Add(element);

            while (pending.Count > 0)
            {
                // Pop from the end; because children are pushed in reverse index order, child 0
                // comes off first and matches are collected in pre-order.
                var letTemp = (FeedNode)pending[pending.Count - 1];
                pending.RemoveAt(pending.Count - 1);
                // A node matches when M() equals the name and G() equals the namespace. The
                // continue skips its children, so matches nested inside a match are not returned.
                // Example: root R has children A (match) and B, and B has child A2 (match). The
                // result is [A, A2], and nothing inside A is searched.
                if (letTemp.M().Equals(sElementName) && letTemp.G().Equals(sElementNS))
                {
                    matches.Add(letTemp);
                    continue;
                }
                else
                {
                    // Pushing from the highest index down leaves child 0 on top of the stack.
                    for (int childIndex = (letTemp.Z() - 1); childIndex >= 0; childIndex--)
                    {
                        pending.Add(letTemp.oD(childIndex));
                    }
                }
            }
            return matches;
        }

        /// <summary>
        /// タグ名を指定し、指定したタグ名に該当する要素を返す
        /// （複数あった場合には、最初に見つかったものを返す）
        /// </summary>
        /// <param name="element"></param>
        /// <param name="sElementName"></param>
        /// <param name="sElementNS"></param>
        /// <returns></returns>
        public static FeedNode FindFirstDescendant(FeedNode element, string sElementName, string sElementNS)
        {
            // The whole tree is still traversed even though only the first match is wanted. The
            // method returns null when nothing matches, so callers must check for it.
            ObjectList matches = FindDescendants(element, sElementName, sElementNS);
            FeedNode result;
            result = matches.Count == 0 ? null : (FeedNode)matches[0];
            return result;
        }

        /// <summary>
        /// 要素の値を返す関数（開始タグと終了タグの間のテキストの値を返す）
        /// （該当する要素がちょうど１つでない場合は "" を返す）
        /// </summary>
        /// <param name="element">対象XML</param>
        /// <param name="sElementName">タグ名</param>
        /// <param name="sElementNS">ネームスペース</param>
        /// <returns></returns>
        public static string GetSingleDescendantValue(FeedNode element, string sElementName, string sElementNS)
        {
            ObjectList matches = FindDescendants(element, sElementName, sElementNS);
            string result;
            // Returns "" both when nothing matches and when two or more elements match, so callers
            // cannot tell those cases apart.
            result = matches.Count == 1 ? ((FeedNode)matches[0]).vs() : "";
            return result;
        }

        /// <summary>
        /// 親エレメントとなるエレメントオブジェクトから名前空間で指定された属性値を取得する
        /// 該当する属性が無いときは、"" を返す
        /// （複数あった場合には、最初に見つかったものを返す）
        /// </summary>
        /// <param name="parentNode">親エレメント</param>
        /// <param name="attName">属性名</param>
        /// <returns>属性値</returns>
        public static string GetChildValueByName(FeedNode parentNode, string attName)
        {
            // Each entry of d is cast to ElementAttribute, so d must hold only those. The first
            // entry for which dRC(attName) is true supplies the value, and entries after it are
            // not examined.
            ObjectList attributes = parentNode.d;

            for (int i = 0; i < attributes.Count; i++)
            {
                ElementAttribute attribute = (ElementAttribute)attributes[i];
                if (attribute.dRC(attName))
                {
                    return attribute.M();
                }
            }

            return "";
        }

        /// <summary>
        /// 親要素の名前を指定し、要素名 から 該当要素の属性の値を返す
        /// 該当する属性が無いとき、または該当する要素がちょうど１つでないときは "" を返す
        /// </summary>
        /// <param name="element">対象XML</param>
        /// <param name="sParentElementName">親要素名</param>
        /// <param name="sParentElementNS">親要素のネームスペース</param>
        /// <param name="strAttr">属性名</param>
        /// <returns>属性値</returns>
        public static string GetDescendantValue(FeedNode element, string sParentElementName, string sParentElementNS, string strAttr)
        {
            ObjectList matches = FindDescendants(element, sParentElementName, sParentElementNS);
            string result;
            // The attribute is read only when exactly one element matches; zero or several matches
            // give "", the same value as a missing attribute.
            result = matches.Count == 1 ? GetChildValueByName((FeedNode)matches[0], strAttr) : "";
            return result;
        }

        /// <summary>
        /// 名前と名前空間を指定し、該当する属性の値を返す
        /// 該当する属性が無かったら "" を返す
        /// （複数あった場合には、最初に見つかったものを返す）
        /// </summary>
        public static string GetChildValueByNameAndNamespace(FeedNode element, string attName, string attNamespace)
        {
            ObjectList attributes = element.d;
            for (int i = 0; i < attributes.Count; i++)
            {
                ElementAttribute attribute = (ElementAttribute)attributes[i];
                // An attribute must pass both ordinal Equals tests, b() against the namespace and
                // A() against the name. The first one in list order wins.
                if (attribute.b().Equals(attNamespace) && attribute.A().Equals(attName))
                {
                    return attribute.M();
                }
            }

            return "";
        }


        /// <summary>
        /// 指定タグのXML文字列を返す（失敗時は元のXMLを返す）
        /// </summary>
        public static string SafeCanonicalize(string xml, string targetPath, bool option)
        {
            // Every exception is caught, whether it comes from parsing, YX or output, and the
            // input comes back unchanged. A caller therefore cannot tell a failure from a result
            // that happens to equal the input.
            try
            {
                var parser = new FeedParser(null, new object());
                parser.Ys(true);
                parser.dRR(xml);
                parser.YX(targetPath);

                // option selects between the parser's bD() and bC() outputs.
                if (option == true)
                {
                    return parser.bD();
                }
                else
                {
                    return parser.bC();
                }
            }
            catch (System.Exception)
            {
                return xml;
            }
        }

        /// <summary>
        /// 指定タグにプレフィックス／名前空間／属性を付与した図を返す
        /// ※属性付与用途として利用している
        /// </summary>
        public static string AddNamespaceDeclaration(string xml, string targetPath, string attributeName, string namespaceUri, string prefix, string attributeValue)
        {
            // 対象XMLドキュメントをエレメント化する
            var parser = new FeedParser(null, new object());
            // The document is parsed, and then YX is called for the target path before the
            // namespace scan that follows.
            parser.Ys(true);
            parser.dRR(xml);

            // NamespaceMNGを作成しStartTagに含まれるNamespaceをすべて登録する
            parser.YX(targetPath);

            // 引数タグが登録している名前空間に存在するか検索する
            bool isDeclared = false;
            // The parser's bK() entries are scanned for one whose D(namespaceUri) is true. When
            // one is found, its U() replaces the caller's prefix, so an existing binding wins over
            // the requested prefix and no new xmlns declaration is written.
            for (int i = 0; i < parser.bK(); i++)
            {
                if (parser.JX(i).D(namespaceUri) == true )
                {
                    prefix = parser.JX(i).U();
                    isDeclared = true;
                    break;
                }
            }

            // 該当の名前空間がタグに付与されているか
            string attributeText = "";

            // An xmlns declaration is added only when the namespace was not found and wM is not
            // true for the prefix. Example: prefix "ds", namespace not found, attribute "Id" with
            // value "x" gives xmlns:ds="…" ds:Id="x".
            if (isDeclared == false && ByteConverter.wM(prefix) != true)
            {
                attributeText = "xmlns:" + prefix + "=\"" + namespaceUri + "\" ";
            }

            // The qualifier is added whenever wM is not true for the prefix, including a prefix
            // taken over from an existing declaration.
            if (ByteConverter.wM(prefix) != true)
            {
                attributeText = attributeText + prefix + ":";
            }

            attributeText = attributeText + attributeName + "=\"" + attributeValue + "\"";

            // XMLドキュメント文字列に所定の位置に文字列を挿入する
            int insertPos = parser.YK(targetPath).H() - 1;
            // insertPos is one before the node's H() position. The xml is split there and the
            // piece after it resumes at insertPos + 1, while the inserted text ends with its own
            // '>'. attributeValue and namespaceUri are inserted verbatim, so they must already be
            // valid inside double quotes.
            string result = ByteConverter.Nd(xml, 0, insertPos) + " " + attributeText + ">" + ByteConverter.ap(xml, insertPos + 1);
            return result;
        }

        /// <summary>
        /// 指定タグに属性を付与した文字列を返す
        /// auth6.1 7.2 要求/応答対応による追加
        /// </summary>
        public static string BuildKeyInfoSecurityTokenRef(string keyInfoId, string tokenRefId, string wssePrefix, string wsuPrefix, string keyIdentifier, bool useTokenType)
        {
            string result;
            // The placeholders are {0} keyInfoId, {1} tokenRefId, {2} keyIdentifier, {3}
            // wssePrefix and {4} wsuPrefix. With useTokenType, an extra prefix wssePrefix + "11"
            // (for example "wsse11") is declared on the reference and carries TokenType. The ds
            // prefix is written literally and is not declared in this fragment.
            if (useTokenType == true)
            {
                string prefix11 = wssePrefix + "11";
                string tokenType = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509SubjectKeyIdentifier";
                result = ReplacePlaceholder4("<ds:KeyInfo Id=\"{0}\"><{3}:SecurityTokenReference {4}:Id=\"{1}\" xmlns:" + prefix11 + "=\"http://docs.oasis-open.org/wss/oasis-wss-wssecurity-secext-1.1.xsd\" " + prefix11 + ":TokenType=\"" + tokenType + "\"><{3}:KeyIdentifier EncodingType=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary\" ValueType=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509SubjectKeyIdentifier\">{2}</{3}:KeyIdentifier></{3}:SecurityTokenReference></ds:KeyInfo>", keyInfoId, tokenRefId, keyIdentifier, wssePrefix, wsuPrefix);
            }
            else
            {
                result = ReplacePlaceholder4("<ds:KeyInfo Id=\"{0}\"><{3}:SecurityTokenReference {4}:Id=\"{1}\"><{3}:KeyIdentifier EncodingType=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary\" ValueType=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#X509SubjectKeyIdentifier\">{2}</{3}:KeyIdentifier></{3}:SecurityTokenReference></ds:KeyInfo>", keyInfoId, tokenRefId, keyIdentifier, wssePrefix, wsuPrefix);
            }

            return result;
        }

        /// <summary>
        /// 指定タグに属性を付与した文字列を返す
        /// </summary>
        public static string BuildEncryptedDataXml(string id, string algorithm, string referenceUri, string cipherValue, string wssePrefix)
        {
            var builder = new EscapingBuilder();
            // The fragment is assembled in three appends. This first one sets {0} to id, {1} to
            // the algorithm and {2} to the Type URI, so every {0} in the literal becomes id.
            builder.dCh(ReplacePlaceholder2("<xenc:EncryptedData xmlns:xenc=\"http://www.w3.org/2001/04/xmlenc#\" Id=\"{0}\" Type=\"{2}\"><xenc:EncryptionMethod Algorithm=\"{1}\"/>", id, algorithm, "http://www.w3.org/2001/04/xmlenc#Content"));
            // Here {0} is the reference URI and {1} the element prefix. Unlike the attachment
            // variant, the declaration is written as xmlns:wsse whatever wssePrefix is.
            builder.dCh(ReplacePlaceholder3("<ds:KeyInfo xmlns:ds=\"{3}\"><{1}:SecurityTokenReference xmlns:wsse=\"{2}\"><{1}:Reference URI=\"{0}\"/></{1}:SecurityTokenReference></ds:KeyInfo>", referenceUri, wssePrefix, "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd", "http://www.w3.org/2000/09/xmldsig#"));
            builder.dCh(ReplacePlaceholder0("<xenc:CipherData><xenc:CipherValue>{0}</xenc:CipherValue></xenc:CipherData></xenc:EncryptedData>", cipherValue));

            // K() returns the concatenation of all appended parts in append order.
            string result = builder.K();

            return result;
        }

        /// <summary>
        /// 指定タグに属性を付与した文字列を返す
        /// （添付対応）
        /// </summary>
        public static string BuildAttachmentEncryptedDataXml(string id, string algorithm, string referenceUri, string mimeType, string cipherReferenceUri, string transformAlgorithm, string wssePrefix)
        {
            var builder = new EscapingBuilder();
            // The attachment variant writes MimeType and declares the element prefix as xmlns:{1},
            // so any wssePrefix is bound. {2} is the xmlenc namespace and {3} is the Type URI.
            builder.dCh(ReplacePlaceholder3("<xenc:EncryptedData xmlns:xenc=\"{2}\" Id=\"{0}\" MimeType=\"{1}\" Type=\"{3}\">", id, mimeType, "http://www.w3.org/2001/04/xmlenc#", "http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Content-Only"));
            builder.dCh(ReplacePlaceholder0("<xenc:EncryptionMethod Algorithm=\"{0}\"/>", algorithm));
            builder.dCh(ReplacePlaceholder3("<ds:KeyInfo xmlns:ds=\"{3}\"><{1}:SecurityTokenReference xmlns:{1}=\"{2}\"><{1}:Reference URI=\"{0}\"/></{1}:SecurityTokenReference></ds:KeyInfo>", referenceUri, wssePrefix, "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd", "http://www.w3.org/2000/09/xmldsig#"));
            // The cipher text is not embedded; CipherReference points at cipherReferenceUri with a
            // single transform whose Algorithm is transformAlgorithm.
            builder.dCh(ReplacePlaceholder2("  <xenc:CipherData><xenc:CipherReference URI=\"{0}\"><xenc:Transforms><ds:Transform xmlns:ds=\"{2}\" Algorithm=\"{1}\"/></xenc:Transforms></xenc:CipherReference></xenc:CipherData></xenc:EncryptedData>", cipherReferenceUri, transformAlgorithm, "http://www.w3.org/2000/09/xmldsig#"));

            string result = builder.K();
            return result;
        }

        /// <summary>
        /// 指定タグに属性を付与した文字列を返す
        /// auth6.1 7.3 対応による修正
        /// </summary>
        public static string BuildKeyInfoReference(string keyInfoId, string tokenRefId, string wssePrefix, string wsuPrefix, string referenceUri, string valueType, bool useTokenType)
        {
            string result;
            if (useTokenType == true)
            {
                string prefix11 = wssePrefix + "11";
                // The same valueType appears twice here, as the wssePrefix+"11" TokenType
                // attribute and as the Reference ValueType. Without useTokenType, only the
                // ValueType is written.
                result = ReplacePlaceholder4("<ds:KeyInfo Id=\"{0}\"><{3}:SecurityTokenReference {4}:Id=\"{1}\" xmlns:" + prefix11 + "=\"http://docs.oasis-open.org/wss/oasis-wss-wssecurity-secext-1.1.xsd\" " + prefix11 + ":TokenType=\"" + valueType + "\"><{3}:Reference URI=\"{2}\" ValueType=\"" + valueType + "\" /></{3}:SecurityTokenReference></ds:KeyInfo>", keyInfoId, tokenRefId, referenceUri, wssePrefix, wsuPrefix);
            }
            else
            {
                result = ReplacePlaceholder4("<ds:KeyInfo Id=\"{0}\"><{3}:SecurityTokenReference {4}:Id=\"{1}\"><{3}:Reference URI=\"{2}\" ValueType=\"" + valueType + "\" /></{3}:SecurityTokenReference></ds:KeyInfo>", keyInfoId, tokenRefId, referenceUri, wssePrefix, wsuPrefix);
            }

            return result;
        }

        /// <summary>
        /// ＢｉｎａｒｙＳｅｃｕｒｉｔｙＴｏｋｅｎを作成
        /// </summary>
        public static string BuildBinarySecurityToken(string id, string wssePrefix, string wsuPrefix, string encodingType, string valueType, string token)
        {
            // token is joined to the template before substitution, so any "{0}" to "{4}" text
            // inside token would also be replaced. The wsu prefix ({1}) is declared in the
            // fragment, but the wsse prefix ({0}) is not.
            string template = "<{0}:BinarySecurityToken xmlns:{1}=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" EncodingType=\"{2}\" ValueType=\"{3}\" {1}:Id=\"{4}\">" + token + "</{0}:BinarySecurityToken>";

            string result = ReplacePlaceholder4(template, wssePrefix, wsuPrefix, encodingType, valueType, id);

            return result;
        }

        /// <summary>
        /// 日時設定テンプレートに日時を付与する。
        /// </summary>
        public static string BuildTimestamp(int expiresOffset, string wsuPrefix, string id)
        {
            string template = "<{0}:Timestamp {0}:Id=\"{1}\"><{0}:Created>{2}</{0}:Created><{0}:Expires>{3}</{0}:Expires></{0}:Timestamp>";
            // Created and Expires come from two separate FormatTimestampAt calls, with offsets 0
            // and expiresOffset. Each call evaluates DateFormatter.dmz() on its own.
            string result = ReplacePlaceholder3(template, wsuPrefix, id, GetCurrentTimestamp(), FormatTimestampAt(expiresOffset));
            return result;
        }

        /// <summary>
        /// The element is built in a fixed order: EncryptedKey opens, then comes EncryptionMethod
        /// with DigestMethod and the optional MGF and OAEPparams children, then keyInfo inserted
        /// verbatim, then CipherData, and then a ReferenceList only when referenceUris is not
        /// empty.
        /// </summary>
        public static string BuildEncryptedKeyXml(string id, string encryptionMethod, string digestMethod, string mgfAlgorithm, string cipherValue, System.Collections.Generic.List<string> referenceUris, string oaepParams, string keyInfo)
        {
            // When av matches encryptionMethod against the first literal, the method URL can be
            // replaced by the xmlenc11 rsa-oaep URI, either through the digestMethod tests or when
            // the mgfAlgorithm test returns false.
            if (ByteConverter.av(encryptionMethod, ""))
            {
                if (ByteConverter.av(digestMethod, "") || ByteConverter.av(digestMethod, ""))
                {
                    encryptionMethod = "http://www.w3.org/2009/xmlenc11#rsa-oaep";
                }
                if (!ByteConverter.av(mgfAlgorithm, ""))
                {
                    encryptionMethod = "http://www.w3.org/2009/xmlenc11#rsa-oaep";
                }
            }

            string mgfXml = "";
            var letAlg = new TextBuffer();
            // The MGF element depends on the possibly rewritten encryptionMethod, so the
            // replacement above can be what enables it. It also needs letAlg.j() to be positive
            // and av on letAlg.y() to return false.
            TraceWriterBase.H(mgfAlgorithm, letAlg);

            if (letAlg.j() > 0 && !ByteConverter.av(letAlg.y(), "") && TraceWriterBase.L(encryptionMethod))
            {
                mgfXml = "<xenc11:MGF xmlns:xenc11=\"http://www.w3.org/2009/xmlenc11#\" Algorithm=\"" + letAlg.y() + "\"/>";
            }

            string oaepXml = "";
            // OAEPparams appears only when wM is not true for oaepParams. The value passes through
            // AppendHexBytes and Jk before its y() text is embedded.
            if (ByteConverter.wM(oaepParams) != true)
            {
                var letTemp = new TextBuffer();
                var outputByte = new TextBuffer();
                JoseEncodingHelper.AppendHexBytes(oaepParams, letTemp);
                outputByte.Jk(letTemp.P(), letTemp.j());
                oaepXml = ReplacePlaceholder0("<xenc:OAEPparams>{0}</xenc:OAEPparams>", outputByte.y());
            }

            var builder = new EscapingBuilder();
            builder.dCh(ReplacePlaceholder1("<xenc:EncryptedKey xmlns:xenc=\"{1}\" Id=\"{0}\">", id, "http://www.w3.org/2001/04/xmlenc#"));
            // mgfXml and oaepXml are joined into the format before substitution, so {0} is the
            // encryption method, {1} the digest method and {2} the xmldsig namespace throughout.
            builder.dCh(ReplacePlaceholder2("<xenc:EncryptionMethod Algorithm=\"{0}\"><ds:DigestMethod xmlns:ds=\"{2}\" Algorithm=\"{1}\"/>" + mgfXml + oaepXml + "</xenc:EncryptionMethod>", encryptionMethod, digestMethod, "http://www.w3.org/2000/09/xmldsig#"));
            builder.dCh(keyInfo);
            builder.dCh(ReplacePlaceholder0("<xenc:CipherData><xenc:CipherValue>{0}</xenc:CipherValue></xenc:CipherData>", cipherValue));

            // Each URI becomes one DataReference in list order. An empty list leaves out the
            // ReferenceList element entirely.
            if (referenceUris.Count > 0)
            {
                builder.dCh("<xenc:ReferenceList>");
                for (int i = 0; i < referenceUris.Count; i++)
                {
                    builder.dCh(ReplacePlaceholder0("<xenc:DataReference URI=\"{0}\"/>", referenceUris[i]));
                }
                builder.dCh("</xenc:ReferenceList>");

            }
            builder.dCh("</xenc:EncryptedKey>");

            string result = builder.K();
            return result;
        }

        /// <summary>
        /// ＧＵＩＤを生成する。
        /// </summary>
        /// <returns>ＧＵＩＤ文字列</returns>
        public static string GenerateIdentifier()
        {
            string letBuf = ByteConverter.dlz();
            // The leading underscore guarantees the value never starts with a digit, whatever dlz
            // returns, so it can serve where an XML ID name is required.
            string returnVal = "_" + letBuf;
            return returnVal;
        }

        /// <summary>
        /// 時刻情報文字列を取得する
        /// </summary>
        /// <returns></returns>
        public static string GetCurrentTimestamp()
        {
            // Equivalent to FormatTimestampAt with offset 0, which BuildTimestamp uses for
            // Created.
            string returnVal = FormatTimestampAt(0);
            return returnVal;
        }

        public static string FormatTimestampAt(int offset)
        {
            /// 時刻情報文字列を取得する
            string returnVal = DateFormatter.dmz().gK(offset).M("");
            return returnVal;
        }

        /// <summary>
        /// {0}を含む文字列を与えられたものに置き換える
        /// </summary>
        /// <param name="format"></param>
        /// <param name="arg0"></param>
        /// <returns></returns>
        public static string ReplacePlaceholder0(string format, string arg0)
        {
            // String.Replace substitutes every occurrence of "{0}", not just the first.
            string returnVal = format.Replace("{0}", arg0);
            return returnVal;
        }

        /// <summary>
        /// {1}を含む文字列を与えられたものに置き換える
        /// </summary>
        public static string ReplacePlaceholder1(string format, string arg0, string arg1)
        {
            string replaced = ReplacePlaceholder0(format, arg0);
            // Placeholders are replaced in ascending order, each on the output of the previous
            // step. A value substituted earlier that contains a later token is therefore replaced
            // again. Example: ReplacePlaceholder1("a{0}", "{1}", "x") becomes "a{1}" and then
            // "ax".
            string returnVal = replaced.Replace("{1}", arg1);
            return returnVal;
        }

        /// <summary>
        /// {2}を含む文字列を与えられたものに置き換える
        /// </summary>
        public static string ReplacePlaceholder2(string format, string arg0, string arg1, string arg2)
        {
            string replaced = ReplacePlaceholder1(format, arg0, arg1);
            // This continues the chain: "{0}" and "{1}" are already filled before "{2}" is
            // replaced.
            string returnVal = replaced.Replace("{2}", arg2);
            return returnVal;
        }

        /// <summary>
        /// {3}を含む文字列を与えられたものに置き換える
        /// </summary>
        public static string ReplacePlaceholder3(string format, string arg0, string arg1, string arg2, string arg3)
        {
            string replaced = ReplacePlaceholder2(format, arg0, arg1, arg2);
            // It adds "{3}" to the chain that ReplacePlaceholder2 has already applied.
            string returnVal = replaced.Replace("{3}", arg3);
            return returnVal;
        }

        /// <summary>
        /// {4}を含む文字列を与えられたものに置き換える
        /// </summary>
        public static string ReplacePlaceholder4(string format, string arg0, string arg1, string arg2, string arg3, string arg4)
        {
            string replaced = ReplacePlaceholder3(format, arg0, arg1, arg2, arg3);
            // The five-argument form used by the KeyInfo and BinarySecurityToken builders.
            string returnVal = replaced.Replace("{4}", arg4);
            return returnVal;
        }


        /// <summary>
        /// {5}を含む文字列を与えられたものに置き換える
        /// </summary>
        public static string ReplacePlaceholder5(string format, string arg0, string arg1, string arg2, string arg3, string arg4, string arg5)
        {
            // This is the top of the chain, covering "{0}" through "{5}". Tokens above "{5}" are
            // left as written.
            string replaced = ReplacePlaceholder4(format, arg0, arg1, arg2, arg3, arg4);
            string returnVal = replaced.Replace("{5}", arg5);
            return returnVal;
        }


        /// <summary>
        /// InputStreamの内容をOutputStream に書きます。
        /// </summary>
        public static void CopyStream(NativeStream input, ArrayComparer output)
        {
            int bytesReceived = 0;
            // One 4096-byte buffer is reused for every read. Only bytesReceived bytes are written
            // each time, so bytes left over from an earlier, longer read never reach the output.
            byte[] wrBuf = new byte[4096];
            ///ストリーム書き込み
            try
            {
                // The loop ends when dgC returns zero or less. Neither stream is closed here.
                while ((bytesReceived = input.dgC(wrBuf)) > 0)
                {
                    ///出力ストリームに書き込む
                    output.s(wrBuf, 0, bytesReceived);
                }
            }
            catch (System.IO.IOException e2)
            {
                // Only IOException is wrapped, with code 1224 and the message text from
                // EdiException.j. Other exceptions propagate unchanged.
                throw new EdiException(1224, "An I/O exception has occurred: " + EdiException.j(e2));
            }
        }

        public static bool ProcessReferenceTransforms(MimeAttachment attachment, byte[] data, ITextDecoder decoder)
        {
            //暗号化エレメント
            string encXmlStr = decoder.dCN(data);
            /// パース
            ObjectList attLst = new ObjectList();
            // The decoded text from dCN is parsed by MimeHeaderUtil.P into attLst. Each entry is
            // expected to be an AttachmentItem.
            MimeHeaderUtil.P(attLst, encXmlStr);
            /// 各々について復号
            for (int lentatt = 0; lentatt < attLst.Count; lentatt++)
            {
                AttachmentItem attObj = (AttachmentItem)attLst[lentatt];
                // Each item is updated in place: its r() content goes through decoder.dCS and the
                // result is stored back with b().
                attObj.b(decoder.dCS(attObj.r()));
            }

            ///添付書き込み
            MimePart attMng = new MimePart();
            // The updated list is loaded into a new MimePart with flags true and false, and that
            // part then fills the caller's attachment. The method returns true whenever no
            // exception occurs.
            attMng.kx(attLst, true, false);
            attachment.LoadFrom(attMng);
            return (true);
        }
    }
}
