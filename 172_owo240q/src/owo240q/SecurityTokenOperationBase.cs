/*
 * Decryption with AES, AES-GCM, DES or triple DES, chosen by the algorithm name held in
 * PasswordChangeApi.strAlgorithm. Start must run first: it stores the name, creates the cipher
 * object, sets the IV length and puts state at 0. Data then arrives either as text through QMO,
 * which decodes it into pending and calls Process, or as a whole stream through DecryptStream. QAl
 * ends the text path with Process(true). The first ivLength bytes of the data are the IV.
 * Decrypted bytes go to the target processor when one was given, or to result for GetResult
 * otherwise.
 */
namespace owo240q
{
    /// <summary>
    /// Decrypts data with AES, DES or 3DES.
    /// </summary>
    internal sealed class HashCodeApi : PasswordChangeApi
    {
        /// <summary>
        /// When this is set, decrypted output is passed to it through Cj and result is not written.
        /// </summary>
        private Gak processor;
        private GhN des;
        private GhR aes;
        private Ghv tripleDes;
        private int ivLength;
        /// <summary>
        /// 0 while the IV is still being collected; 1 once SetIV has run and data goes to
        /// Transform.
        /// </summary>
        private int state;
        private OkQ pending = new OkQ();
        private OkQ iv = new OkQ();
        private GOi strValue = new GOi();
        private OkX result = new OkX();

        public HashCodeApi() : base(null, new object())
        {
        }

        /// <summary>
        /// Starts decrypting with the given key and algorithm.
        /// </summary>
        public void Start(Gak target, OkQ key, string algorithm)
        {
            this.processor = target;
            result.q();
            int keySize;
            if (target != null)
            {
                w(((Gap)target).v());
            }
            this.strAlgorithm.a(algorithm);
            iv.K();
            strValue.R();
            base.R("Starting to decrypt data.");
            base.R(K("Algorithm: {0}.", algorithm));
            // Reset on every Start so that the next Process call begins by collecting a new IV.
            state = 0;
            if (IsAes())
            {
                aes = new GhR(null, new object());
                // keySize starts at 128 and is raised to 192 or 256 when i accepts the name
                // against AES192 or AES256.
                keySize = 128;
                if (i(this.strAlgorithm.q(), "AES192")) keySize = 192;
                if (i(this.strAlgorithm.q(), "AES256")) keySize = 256;
                aes.m(4);
                aes.c(keySize);
                aes.w(key.P());
                ivLength = 16;
                // GCM uses a 12-byte IV instead of the 16 bytes set above, plus the extra settings
                // on aes.
                if (IsAesGcm())
                {
                    ivLength = 12;
                    aes.S(true);
                    aes.v(128);
                    aes.R(6);
                }
            }
            else if (Gap.h(this.strAlgorithm.q(), "DES"))
            {
                // DES is refused when NNi.l is true. The same test is repeated in DecryptStream,
                // SetIV and Transform.
                if (NNi.l)
                {
                    throw new Gki("DES is not supported in FIPS compliant mode.");
                }
                des = new GhN(null, new object());
                des.m(4);
                des.w(key.P());
                ivLength = 8;
            }
            else
            {
                // Any name that is neither AES nor DES lands here and is treated as triple DES. It
                // is refused when Nas.wl(2) returns false.
                if (!Nas.wl(2))
                {
                    throw new Gki("3DES is not supported in FIPS compliant mode.");
                }
                tripleDes = new Ghv(null, new object());
                tripleDes.m(4);
                tripleDes.w(key.P());
                ivLength = 8;
            }
        }

        public override void QMO(string data)
        {
            GBh decoder = new GBh(null, ewg);
            decoder.J(Oku.tw(data));
            decoder.D(1);
            decoder.R();
            // Decoded bytes join whatever pending still holds from earlier calls, and
            // Process(false) consumes them.
            pending.h(decoder.J());
            Process(false);
        }

        /// <summary>
        /// Decrypts a stream; the stream starts with the IV.
        /// </summary>
        public void DecryptStream(Nhk input, Nhk output)
        {
            // Relies on the ivLength value and cipher objects set by Start. The whole IV must come
            // from a single pI call; if that one read returns fewer bytes, Cannot read IV is
            // thrown.
            byte[] ivData = new byte[ivLength];
            int count = input.pI(ivData);
            if (count != ivData.Length)
            {
                throw new Gki("Cannot read IV");
            }
            if (IsAes())
            {
                // This path sets the IV directly and never touches state, pending or iv.
                aes.q(ivData);
                aes.wc(input);
                aes.wB(output);
                aes.bb();
            }
            else if (Gap.h(this.strAlgorithm.q(), "DES"))
            {
                if (NNi.l)
                {
                    throw new Gki("DES is not supported in FIPS compliant mode.");
                }
                des.q(ivData);
                des.wc(input);
                des.wB(output);
                des.bb();
            }
            else
            {
                if (!Nas.wl(2))
                {
                    throw new Gki("3DES is not supported in FIPS compliant mode.");
                }
                tripleDes.q(ivData);
                tripleDes.wc(input);
                tripleDes.wB(output);
                tripleDes.bb();
            }
        }

        public override void QAl()
        {
            // Passes last=true through to Transform. If fewer than ivLength bytes ever arrived,
            // state is still 0 and Transform never runs.
            Process(true);
            base.R("Decrypting finished.");
            m(K("Decrypt result: {0}", strValue.q()));
        }

        /// <summary>
        /// Gets the decrypted data.
        /// </summary>
        public byte[] GetResult()
        {
            // Filled only when Start received a null target; with a processor, the data went to
            // that processor instead.
            byte[] data = result.w();
            return data;
        }

        private void Process(bool last)
        {
            // Everything in pending is copied into data for this call. While state is 0, length is
            // the smaller of data.u() and the room left in iv. For example, with ivLength 16,
            // iv.u() 10 and data.u() 20, length is 6, so iv reaches 16, SetIV runs and state
            // becomes 1 within the same call.
            int count = pending.u();
            OkQ data = new OkQ();
            data.h(pending.P(), count);
            z(pending, count);
            int length;
            if (state == 0)
            {
                length = data.u() > ivLength - iv.u() ? ivLength - iv.u() : data.u();
                if (length > 0)
                {
                    iv.v(data.P(), length);
                    z(data, length);
                }
                if (iv.u() == ivLength)
                {
                    SetIV(iv.P());
                    state = 1;
                }
            }
            // This is not an else branch: a call that has just completed the IV falls through and
            // transforms the remaining data straight away.
            if (state == 1)
            {
                Transform(data.P(), last);
            }
        }

        private void SetIV(byte[] ivData)
        {
            if (IsAes())
            {
                aes.q(ivData);
            }
            else if (Gap.h(this.strAlgorithm.q(), "DES"))
            {
                if (NNi.l)
                {
                    throw new Gki("DES is not supported in FIPS compliant mode.");
                }
                des.q(ivData);
            }
            else
            {
                if (!Nas.wl(2))
                {
                    throw new Gki("3DES is not supported in FIPS compliant mode.");
                }
                tripleDes.q(ivData);
            }
        }

        private void Transform(byte[] data, bool last)
        {
            byte[] decrypted = null;
            if (IsAes())
            {
                decrypted = aes.S(data, last);
            }
            else if (Gap.h(this.strAlgorithm.q(), "DES"))
            {
                if (NNi.l)
                {
                    throw new Gki("DES is not supported in FIPS compliant mode.");
                }
                decrypted = des.S(data, last);
            }
            else
            {
                if (!Nas.wl(2))
                {
                    throw new Gki("3DES is not supported in FIPS compliant mode.");
                }
                decrypted = tripleDes.S(data, last);
            }
            // Nothing is logged or forwarded when the cipher returns no bytes for this chunk.
            if (decrypted.Length > 0)
            {
                LogResult(decrypted);
                if (this.processor != null)
                {
                    this.processor.Cj(0, Oku.CN(decrypted));
                }
                else
                {
                    result.o(decrypted);
                }
            }
        }

        private void LogResult(byte[] data)
        {
            // strValue is filled only when v() is set and v().QWM() returns 3; QAl logs it in
            // either case.
            if (v() != null && v().QWM() == 3)
            {
                strValue.q(Oku.CN(data));
            }
        }
    }

    /// <summary>
    /// Base class holding the selected encryption algorithm.
    /// </summary>
    internal class PasswordChangeApi : Gap
    {
        protected internal GOi strAlgorithm = new GOi();

        public PasswordChangeApi(object owner, object context) : base(owner, context)
        {
        }

        protected internal bool IsAes()
        {
            // Any of the three GCM names also counts as AES, so GCM always takes the AES branch,
            // where IsAesGcm then selects the GCM settings.
            bool isAes = Gap.h(this.strAlgorithm.q(), "AES128") || Gap.h(this.strAlgorithm.q(), "AES192") || Gap.h(this.strAlgorithm.q(), "AES256") || this.IsAesGcm();
            return isAes;
        }

        protected internal bool IsAesGcm()
        {
            bool isGcm = Gap.h(this.strAlgorithm.q(), "AES128GCM") || Gap.h(this.strAlgorithm.q(), "AES192GCM") || Gap.h(this.strAlgorithm.q(), "AES256GCM");
            return isGcm;
        }
    }
}
