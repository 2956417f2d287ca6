namespace dorlatix {
    internal sealed class CipherCore : dPF {
        public CipherCore(object owner, object context)
            : base(owner, context, 0) {
        }
    }


    internal sealed class EzCipherCore : dPF {

        public EzCipherCore(object owner, object context)
            : base(owner, context, 0) {
        }
        public void SetAlgorithm(int algorithm) {
            bool unchanged = A() == algorithm;
            if(!unchanged) {
                I(algorithm);
                he();
                ApplyDefaultKeyLength();
            }
        }
        public int GetAlgorithm() {
            int algorithm = A();
            return algorithm;
        }
        protected internal override string Ky(drm setting) {
            bool notMatched = !setting.M("TeaAlgorithm");
            if(!notMatched) {
                notMatched = !setting.Pwt();
                if(!notMatched) {
                    return "" + (this.W());
                }
                this.ll(setting.PwG());
            } else {
                return base.Ky(setting);
            }
            return "";
        }
        public void ApplyDefaultKeyLength() {
            int algorithm = GetAlgorithm();
            int selected = algorithm;
            switch(selected) {
                case 1:
                    this.k(448);
                    break;
                case 5:
                    this.k(128);
                    break;
                case 6:
                    this.k(2048);
                    break;
                case 8:
                    this.k(192);
                    break;
                case 7:
                    break;
                default:
                    break;
            }
        }
    }


    internal sealed class RandomCore : mwY {
        private int algorithm;
        private int max;
        private int min;
        private int randBytesLength;
        private int randomInt;
        private int initialized;
        private mBa defaultGenerator;
        private mcH rc4Generator;
        private System.Security.Cryptography.RandomNumberGenerator platformGenerator;
        internal System.Random random;
        private System.Security.Cryptography.RNGCryptoServiceProvider cryptoServiceProvider;
        private dmO seed = new dmO();
        private drl randBytes = new drl();
        private drl encodedBytes = new drl();
        private int outputEncoding;
        private dPq owner = null;
        public RandomCore(object owner, object context)
            : base(context) {
            bool notOwner = !(owner is dPq);
            if(!notOwner) {
                this.owner = (dPq)owner;
            }
            this.Reset();
            this.outputEncoding = 0;
        }
        public void SetAlgorithm(int value) {
            bool unchanged = this.algorithm == value;
            if(!unchanged) {
                this.Invalidate();
                this.algorithm = value;
            }
        }
        public void SetMax(int value) {
            this.max = value;
        }
        public void SetMin(int value) {
            this.min = value;
        }
        public void SetRandBytesLength(int value) {
            this.randBytesLength = value;
        }
        public void SetSeed(byte[] value) {
            this.Invalidate();
            this.seed.mm(value);
        }
        public byte[] GetRandBytes() {
            this.encodedBytes.X();
            dPl.T(this.randBytes, this.outputEncoding, this.encodedBytes);
            byte[] result = this.encodedBytes.N();
            return result;
        }
        public void GenerateBytes() {
            byte[] buffer;
            bool check = this.randBytesLength >= 0;
            if(!check) {
                throw new dGj(105, "RandBytesLength must not be negative.");
            }
            check = !(this.initialized == 0);
            if(!check) {
                this.Initialize();
                this.initialized = 1;
            }
            check = this.randBytes.k() == this.randBytesLength;
            if(!check) {
                this.randBytes.M(this.randBytesLength);
            }
            buffer = this.randBytes.N();
            switch(this.algorithm) {
                case 1:
                    mrw.e(this.platformGenerator, buffer, 0, buffer.Length);
                    this.randBytes.p(buffer, buffer.Length);
                    break;
                case 0:
                    this.defaultGenerator.j(ref buffer);
                    this.randBytes.W(buffer);
                    break;
                case 2:
                    this.random.NextBytes(buffer);
                    this.randBytes.W(buffer);
                    break;
                case 3:
                    this.cryptoServiceProvider.GetBytes(buffer);
                    this.randBytes.W(buffer);
                    break;
                case 4:
                    this.rc4Generator.GetBytes(buffer);
                    this.randBytes.W(buffer);
                    break;
                default:
                    throw new dGj(101, "Unsupported algorithm.");
            }
        }
        protected internal override string Ky(drm setting) {
            dmO state;
            bool notMatched = !setting.M("RC4SArray");
            if(!notMatched) {
                notMatched = !setting.Pwt();
                if(!notMatched) {
                    state = new dmO();
                    this.GetRc4State(state);
                    return "" + (state.p() ?? "");
                }
            } else {
                notMatched = !setting.M("OutputEncoding");
                if(!notMatched) {
                    notMatched = !setting.Pwt();
                    if(!notMatched) {
                        return "" + (this.outputEncoding);
                    }
                    this.outputEncoding = setting.PwG();
                } else {
                    return base.Ky(setting);
                }
            }
            return "";
        }
        protected internal void Reset() {
            this.Invalidate();
            this.max = 100;
            this.min = 0;
            this.seed.S();
            this.randBytesLength = 16;
            this.randomInt = 0;
            this.randBytes.X();
        }
        private void EnsureSeed() {
            bool hasSeed = this.seed.q() > 0;
            if(!hasSeed) {
                dPl.Os(this.seed, 256);
            }
        }
        private void Initialize() {
            bool check = this.min < this.max;
            if(!check) {
                throw new dGj(105, "Min must be less than max.");
            }
            this.EnsureSeed();
            check = !(this.algorithm == 0);
            if(!check) {
                check = !(this.defaultGenerator == null);
                if(!check) {
                    this.defaultGenerator = new mBa();
                }
                this.defaultGenerator.N(this.seed.M());
            } else {
                check = !(this.algorithm == 2);
                if(!check) {
                    this.random = new System.Random(this.seed.V() != 0 ? this.seed.V() : drd.T(this.seed.M(), 0, this.seed.q()));
                } else {
                    check = !(this.algorithm == 3);
                    if(!check) {
                        this.cryptoServiceProvider = new System.Security.Cryptography.RNGCryptoServiceProvider();
                    } else {
                        check = !(this.algorithm == 4);
                        if(!check) {
                            this.rc4Generator = new mcH();
                            this.rc4Generator.c(this.seed.M());
                        } else {
                            check = !(this.algorithm == 1);
                            if(!check) {
                                this.platformGenerator = mrw.D();
                            }
                        }
                    }
                }
            }

        }
        private void Invalidate() {
            this.initialized = 0;
        }
        private void GetRc4State(dmO target) {
            int[] state;
            mcH generator;
            byte[] bytes;
            bool check = !(this.algorithm == 4);
            if(!check) {
                state = null;
                generator = new mcH();
                check = !(this.initialized == 0);
                if(!check) {
                    generator.c(this.seed.M());
                    state = generator.e();
                } else {
                    state = this.rc4Generator.e();
                }
                check = state == null;
                if(!check) {
                    bytes = new byte[256];
                    for(int index = 0; index < 256; index++) {
                        bytes[index] = (byte)(state[index] & 255);
                    }
                    dPl.b(bytes, 256, target);
                }
            }
        }
    }


    internal sealed class HashCore : mwY {
        private int algorithm;
        protected internal System.Security.Cryptography.HashAlgorithm hashAlgorithm;
        private System.Security.Cryptography.KeyedHashAlgorithm keyedHashAlgorithm;
        private int state;
        private long totalLength;
        private long processedLength;
        private bool encodeHash;
        private bool usePlatformHash = false;
        private bool closeInputStreamAfterProcessing;
        private int sha3Version;
        private bool closeStream = false;
        protected internal dmO inputFile = new dmO();
        protected internal drl inputMessage = new drl();
        private dmO hashValue = new dmO();
        private dmO key = new dmO();

        protected internal mTw inputStream = null;
        protected internal dPr owner = null;
        public HashCore(object owner, object context)
            : base(context) {
            bool notOwner = !(owner is dPr);
            if(!notOwner) {
                this.owner = (dPr)owner;
            }
            this.Initialize();
            this.closeInputStreamAfterProcessing = true;
            this.sha3Version = 1;
        }
        public void SetInputMessage(byte[] value) {
            this.inputMessage.W(value);
        }
        public void SetInputFile(string value) {
            this.inputFile.mG(value);
        }
        public byte[] GetHashValue() {
            bool encoded = !(this.hashValue.q() == this.GetHashSize() / 8);
            dmO copy;
            byte[] result;
            bool check = !this.encodeHash && !encoded;
            if(!check) {
                copy = new dmO();
                copy.q(this.hashValue.M(), this.hashValue.q());
                check = !this.encodeHash ? true : encoded;
                if(!check) {
                    this.hashValue.S();
                    dPl.b(copy.M(), copy.q(), this.hashValue);
                } else {
                    check = this.encodeHash || !encoded;
                    if(!check) {
                        this.hashValue.S();
                        dPl.Oi(copy.p(), this.hashValue);
                    }
                }
            }
            result = this.hashValue.M();
            return result;
        }
        public void SetAlgorithm(int value) {
            this.algorithm = value;
            this.CreateAlgorithm();
        }
        public void SetKey(byte[] value) {
            this.key.mm(value);
        }
        public void SetEncodeHash(bool value) {
            this.encodeHash = value;
        }
        public int GetHashSize() {
            int size;
            bool keyed = this.state != 0 && !(this.state == 4);
            if(!keyed) {
                size = mrw.I(this.hashAlgorithm);
            } else {
                size = mrw.I((System.Security.Cryptography.HashAlgorithm)this.keyedHashAlgorithm);
            }
            return size;
        }
        public void SetUsePlatformHash(bool value) {
            bool unchanged = value == this.usePlatformHash;
            if(!unchanged) {
                this.usePlatformHash = value;
                this.CreateAlgorithm();
            }
        }
        public void ComputeHash() {
            byte[] buffer = new byte[262144];
            int count = 0;
            this.hashValue.S();
            this.OpenInput();
            try {
                bool check;
                do {
                    count = this.inputStream.xm(buffer);
                    check = count <= 0;
                    if(!check) {
                        this.HashBlock(drd.R(buffer, 0, count), false);
                    }
                    this.ReportProgress(count);
                    check = count > 0;
                }
                while(check);
                this.HashBlock(mwY.dxg, true);
            } catch(System.IO.IOException ex) {
                throw new dGj(104, "An I/O exception has occurred: " + dGj.b(ex));
            } finally {
                this.CloseInput();
            }
        }
        public byte[] HashBlock(byte[] data, bool final) {
            int length = data.Length;
            this.hashValue.S();
            byte[] result;
            bool check;
            try {
                check = !(this.state == 4);
                if(!check) {
                    this.hashAlgorithm.Initialize();
                    this.state = 0;
                } else {
                    check = !(this.state == 3);
                    if(!check) {
                        this.keyedHashAlgorithm.Initialize();
                        this.state = 1;
                    }
                }
            } catch(System.Security.Cryptography.CryptographicException ex) {
                throw new dGj((System.Exception)ex);
            }
            check = !(this.state == 1);
            if(!check) {
                try {
                    mrw.p(this.keyedHashAlgorithm, this.key.M());
                } catch(System.Security.Cryptography.CryptographicException ex) {
                    throw new dGj((System.Exception)ex);
                }
                this.state = 2;
            } else {
                check = !(this.state == 0);
                if(!check) {
                    check = this.algorithm > 20 || this.algorithm < 17;
                    if(!check) {
                        ((mHY)(object)this.hashAlgorithm).g(this.sha3Version);
                    }
                }
            }
            check = !final;
            if(!check) {
                try {
                    check = !(this.state == 2);
                    if(!check) {
                        this.keyedHashAlgorithm.TransformFinalBlock(data, 0, length);
                        this.hashValue.mm(mrw.R(this.keyedHashAlgorithm));
                        this.state = 3;
                    } else {
                        this.hashAlgorithm.TransformFinalBlock(data, 0, length);
                        this.hashValue.mm(mrw.R(this.hashAlgorithm));
                        this.state = 4;
                    }
                } catch(System.Exception ex) {
                    throw new dGj(0, dGj.b(ex));
                }
            } else {
                try {
                    check = !(this.state == 2);
                    if(!check) {
                        this.keyedHashAlgorithm.TransformBlock(data, 0, length, null, 0);
                    } else {
                        this.hashAlgorithm.TransformBlock(data, 0, length, null, 0);
                    }
                } catch(System.Exception ex) {
                    throw new dGj(0, dGj.b(ex));
                }
            }
            result = this.hashValue.M();
            return result;
        }
        public void Reset() {
            this.Initialize();
        }
        public void SetInputStream(mTw stream) {
            this.inputStream = stream;
        }
        protected internal override string Ky(drm setting) {
            string result;
            bool notMatched = !setting.M("HashSize") || !setting.Pwt();
            if(!notMatched) {
                result = "" + (this.GetHashSize());
            } else {
                notMatched = !setting.M("SHA3Version");
                if(!notMatched) {
                    notMatched = !setting.Pwt();
                    if(!notMatched) {
                        return "" + (this.sha3Version);
                    }
                    this.sha3Version = setting.PwG();
                } else {
                    notMatched = !setting.M("CloseInputStreamAfterProcessing");
                    if(!notMatched) {
                        notMatched = !setting.Pwt();
                        if(!notMatched) {
                            return "" + (this.closeInputStreamAfterProcessing);
                        }
                        this.closeInputStreamAfterProcessing = setting.Pwx();
                    } else {
                        notMatched = !setting.M("UseFIPSCompliantAPI");
                        if(!notMatched) {
                            notMatched = !setting.Pwt();
                            if(!notMatched) {
                                return base.Ky(setting);
                            }
                            notMatched = mwY.dxs == setting.Pwx();
                            if(!notMatched) {
                                base.Ky(setting);
                                this.CreateAlgorithm();
                            }
                        } else {
                            notMatched = !setting.M("UsePlatformHash");
                            if(!notMatched) {
                                notMatched = !setting.Pwt();
                                if(!notMatched) {
                                    return this.usePlatformHash ? "True" : "False";
                                }
                                this.SetUsePlatformHash(setting.Pwx());
                            } else {
                                return base.Ky(setting);
                            }
                        }
                    }
                }
                result = "";
            }
            return result;
        }
        protected internal void Initialize() {
            this.algorithm = 2;
            this.CreateAlgorithm();
            this.key.S();
            this.inputMessage.X();
            this.inputFile.S();
            this.hashValue.S();
            this.CloseInput();
            this.totalLength = 0L;
            this.processedLength = 0L;
            this.state = 0;
            this.encodeHash = true;
        }

        protected internal void CreateAlgorithm() {
            this.hashAlgorithm = null;
            this.keyedHashAlgorithm = null;
            int provider = 1;
            bool check = !mwY.dxs;
            if(!check) {
                provider = 2;
            } else {
                check = !this.usePlatformHash;
                if(!check) {
                    provider = 3;
                }
            }
            try {
                switch(this.algorithm) {
                    case 0:
                        this.hashAlgorithm = mrw.cb("sha1", provider);
                        this.hashAlgorithm.Initialize();
                        this.state = 0;
                        break;
                    case 1:
                        this.hashAlgorithm = mrw.cb("sha224", provider);
                        this.hashAlgorithm.Initialize();
                        this.state = 0;
                        break;
                    case 2:
                        this.hashAlgorithm = mrw.cb("sha256", provider);
                        this.hashAlgorithm.Initialize();
                        this.state = 0;
                        break;
                    case 3:
                        this.hashAlgorithm = mrw.cb("sha384", provider);
                        this.hashAlgorithm.Initialize();
                        this.state = 0;
                        break;
                    case 4:
                        this.hashAlgorithm = mrw.cb("sha512", provider);
                        this.hashAlgorithm.Initialize();
                        this.state = 0;
                        break;
                    case 21:
                        this.hashAlgorithm = mrw.cb("SHA512/224", provider);
                        this.hashAlgorithm.Initialize();
                        this.state = 0;
                        break;
                    case 22:
                        this.hashAlgorithm = mrw.cb("SHA512/256", provider);
                        this.hashAlgorithm.Initialize();
                        this.state = 0;
                        break;
                    case 5:
                        this.hashAlgorithm = mrw.cb("md2", provider);
                        this.hashAlgorithm.Initialize();
                        this.state = 0;
                        break;
                    case 6:
                        this.hashAlgorithm = mrw.cb("md4", provider);
                        this.hashAlgorithm.Initialize();
                        this.state = 0;
                        break;
                    case 7:
                        this.hashAlgorithm = mrw.cb("md5", provider);
                        this.hashAlgorithm.Initialize();
                        this.state = 0;
                        break;
                    case 8:
                        this.hashAlgorithm = mrw.cb("ripemd160", provider);
                        this.hashAlgorithm.Initialize();
                        this.state = 0;
                        break;
                    case 9:
                        this.hashAlgorithm = mrw.cb("md5sha1", provider);
                        this.hashAlgorithm.Initialize();
                        this.state = 0;
                        break;
                    case 10:
                        this.keyedHashAlgorithm = mrw.b("hmacmd5");
                        this.keyedHashAlgorithm.Initialize();
                        this.state = 1;
                        break;
                    case 16:
                        this.keyedHashAlgorithm = mrw.b("hmacripemd160");
                        this.keyedHashAlgorithm.Initialize();
                        this.state = 1;
                        break;
                    case 11:
                        this.keyedHashAlgorithm = mrw.b("hmacsha1");
                        this.keyedHashAlgorithm.Initialize();
                        this.state = 1;
                        break;
                    case 13:
                        this.keyedHashAlgorithm = mrw.b("hmacsha256");
                        this.keyedHashAlgorithm.Initialize();
                        this.state = 1;
                        break;
                    case 14:
                        this.keyedHashAlgorithm = mrw.b("hmacsha384");
                        this.keyedHashAlgorithm.Initialize();
                        this.state = 1;
                        break;
                    case 15:
                        this.keyedHashAlgorithm = mrw.b("hmacsha512");
                        this.keyedHashAlgorithm.Initialize();
                        this.state = 1;
                        break;
                    case 12:
                        this.keyedHashAlgorithm = mrw.b("hmacsha224");
                        this.keyedHashAlgorithm.Initialize();
                        this.state = 1;
                        break;
                    case 17:
                        this.hashAlgorithm = mrw.cb("sha3_224", provider);
                        this.hashAlgorithm.Initialize();
                        this.state = 0;
                        break;
                    case 18:
                        this.hashAlgorithm = mrw.cb("sha3_256", provider);
                        this.hashAlgorithm.Initialize();
                        this.state = 0;
                        break;
                    case 19:
                        this.hashAlgorithm = mrw.cb("sha3_384", provider);
                        this.hashAlgorithm.Initialize();
                        this.state = 0;
                        break;
                    case 20:
                        this.hashAlgorithm = mrw.cb("sha3_512", provider);
                        this.hashAlgorithm.Initialize();
                        this.state = 0;
                        break;
                    default:
                        this.state = 0;
                        throw new dGj(101, "Unsupported algorithm");
                }
            } catch(System.Security.Cryptography.CryptographicException) {
                check = this.hashAlgorithm == null && this.keyedHashAlgorithm == null;
                if(!check) {
                    throw new dGj(101, "Initialization error");
                }
                throw new dGj(101, "Unsupported algorithm");
            }
        }
        private void OpenInput() {
            this.totalLength = this.processedLength = 0L;
            this.closeStream = false;
            bool fromFile = false;
            bool check = !(this.inputStream == null);
            if(!check) {
                this.closeStream = true;
                check = this.inputFile.q() <= 0;
                if(!check) {
                    fromFile = true;
                    try {
                        this.inputStream = new dvn(this.inputFile.p());
                    } catch(System.IO.FileNotFoundException ex) {
                        throw new dGj(305, "An I/O exception has occurred: " + dGj.b(ex));
                    }

                } else {
                    this.inputStream = new dvj(this.inputMessage.N());
                }
            } else {
                this.closeStream = this.closeInputStreamAfterProcessing;
            }
            try {
                check = !fromFile;
                if(!check) {
                    this.totalLength = dPl.o(this.inputFile.p());
                } else {
                    this.totalLength = this.inputStream.vn();
                }
            } catch(System.Exception) {
                this.totalLength = -1L;
            }
        }
        private void CloseInput() {
            try {
                bool skip = !this.closeStream || this.inputStream == null;
                if(!skip) {
                    this.inputStream.vQ();
                }
            } catch(System.IO.IOException) {
                throw new dGj(304, "Error writing data.");
            } finally {
                this.inputStream = null;
            }
        }
        public void ReportProgress(long count) {
            int percent;
            bool check = count > 0L;
            if(!check) {
                return;
            }
            this.processedLength += count;
            percent = -1;
            check = this.totalLength <= 0L;
            if(!check) {
                percent = (int)(this.processedLength * 100L / this.totalLength);
                check = percent <= 100;
                if(!check) {
                    percent = 100;
                }
            }
            this.FireProgress(this.processedLength, percent);
        }
        public override void dP(int code, string description) {
            bool noOwner = this.owner == null;
            if(!noOwner) {
                this.owner.Od(code, description);
            }
        }
        public void FireProgress(long processed, int percent) {
            bool noOwner = this.owner == null;
            if(!noOwner) {
                this.owner.OO(processed, percent);
            }
        }
    }



    internal sealed class KeyDerivationCore : mwY {
        private int hashAlgorithm;
        private int iterations;
        private int keyLength;
        private int version;
        private bool encodeKey;
        private bool allowEmptyPassword;
        private dmO password = new dmO();
        private dmO salt = new dmO();
        private dmO key = new dmO();
        protected internal dPv owner = null;
        public KeyDerivationCore(object owner, object context)
            : base(context) {
            bool notOwner = !(owner is dPv);
            if(!notOwner) {
                this.owner = (dPv)owner;
            }
            this.hashAlgorithm = 0;
            this.iterations = 10000;
            this.keyLength = 1024;
            this.version = 1;
            this.allowEmptyPassword = false;
            this.Reset();
        }
        public void SetHashAlgorithm(int value) {
            this.hashAlgorithm = value;
        }
        public void SetVersion(int value) {
            this.version = value;
        }
        public void SetIterations(int value) {
            this.iterations = value;
        }
        public void SetKeyLength(int value) {
            this.keyLength = value;
        }
        public void SetPassword(byte[] value) {
            this.password.mm(value);
        }
        public void SetSalt(byte[] value) {
            this.salt.mm(value);
        }
        public byte[] GetKey() {
            dmO copy;
            byte[] result;
            bool check = !this.encodeKey;
            if(!check) {
                copy = new dmO();
                dPl.b(this.key.M(), this.key.q(), copy);
                result = copy.M();
                return result;
            }
            result = this.key.M();
            return result;
        }
        public void SetEncodeKey(bool value) {
            this.encodeKey = value;
        }
        public bool GetAllowEmptyPassword() {
            bool result = this.allowEmptyPassword;
            return result;
        }
        public void SetAllowEmptyPassword(bool value) {
            this.allowEmptyPassword = value;
        }
        public void CreateKey() {
            this.Validate();
            try {
                mcd derivation;
                bool check = !(this.version == 1);
                if(!check) {
                    derivation = new mcd();
                    this.key.mm(derivation.j(mrw.b(this.GetAlgorithmName(this.hashAlgorithm)), this.password.M(), this.salt.M(), this.iterations, this.keyLength));
                } else {
                    this.key.mm(mcP.c(this.iterations, this.GetAlgorithmName(this.hashAlgorithm), this.password.p(), this.salt.M(), this.keyLength / 8, false));
                }
            } catch(System.Security.Cryptography.CryptographicException ex) {
                throw new dGj(117, ex.Message);
            }
        }
        protected internal override string Ky(drm setting) {
            bool notMatched = !setting.M("AllowEmptyPassword");
            if(!notMatched) {
                notMatched = !setting.Pwt();
                if(!notMatched) {
                    return "" + (this.GetAllowEmptyPassword());
                }
                this.SetAllowEmptyPassword(setting.Pwx());
            } else {
                return base.Ky(setting);
            }
            return "";
        }
        protected internal void Reset() {
            this.password.S();
            this.salt.S();
            this.key.S();
            this.encodeKey = false;
        }
        private void Validate() {
            bool check = this.allowEmptyPassword || this.password.q() > 0;
            if(!check) {
                throw new dGj(116, "No password specified.");
            }
            check = this.keyLength % 8 == 0 && !(this.keyLength < 1);
            if(!check) {
                throw new dGj(108, "Invalid key length, the value must be divisible by 8.");
            }
            check = !(this.version == 0);
            if(!check) {
                check = this.hashAlgorithm == 7 || this.hashAlgorithm == 8 || this.hashAlgorithm == 9;
                if(!check) {
                    throw new dGj(118, "Invalid hash algorithm for PBKDF1.");
                }
                check = this.hashAlgorithm != 8 && this.hashAlgorithm != 9 || !(this.keyLength > 128);
                if(!check) {
                    throw new dGj(108, "Invalid key length, the maximum value is 128.");
                }
                check = this.hashAlgorithm != 7 || !(this.keyLength > 160);
                if(!check) {
                    throw new dGj(108, "Invalid key length, the maximum value is 160.");
                }
            } else {
                check = !(this.version == 1);
                if(!check) {
                    check = this.hashAlgorithm != 7 && this.hashAlgorithm != 8 && !(this.hashAlgorithm == 9);
                    if(!check) {
                        throw new dGj(118, "Invalid hash algorithm for PBKDF2.");
                    }
                }
            }
        }
        private string GetAlgorithmName(int algorithm) {
            string name;
            int selected = algorithm;
            switch(selected) {
                case 0:
                    name = "HMACSHA1";
                    break;
                case 1:
                    name = "HMACSHA224";
                    break;
                case 2:
                    name = "HMACSHA256";
                    break;
                case 3:
                    name = "HMACSHA384";
                    break;
                case 4:
                    name = "HMACSHA512";
                    break;
                case 5:
                    name = "HMACMD5";
                    break;
                case 6:
                    name = "HMACRIPEMD160";
                    break;
                case 7:
                    name = "SHA1";
                    break;
                case 8:
                    name = "MD5";
                    break;
                case 9:
                    name = "MD2";
                    break;
                default:
                    name = "";
                    break;
            }
            return name;
        }
    }
}
