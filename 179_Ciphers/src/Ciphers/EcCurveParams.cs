using System;
using System.Security.Cryptography;

namespace Ciphers {
    internal sealed partial class EcCurveParams {
        /// <summary>
        /// Shared zero-length array kept for callers that need an empty byte array without
        /// allocating a new one.
        /// </summary>
        private static byte[] emptyBytes = new byte[] { };

        [System.Security.SecuritySafeCritical]
        static EcCurveParams() {
            // This runs before any of the string decoding below, so the three built-in curves are
            // built only after it has been called.
            ResourceProvider.RegisterResourceResolver();

            // Each built-in curve takes its seven numeric parameters in constructor order: prime,
            // a, b, generator x, generator y, order and cofactor. The curve name comes last.
            PrimaryCurve = new EcCurveParams(ByteConverter.WriteInt32(8, ByteConverter.EncodeDefault(StringTable2.DecodeString(1617503847, typeof(CipherBase), 6))),
                ByteConverter.WriteInt32(8, ByteConverter.EncodeDefault(Program.DecryptString(620695638, typeof(ByteConverter), 4, null))),
                ByteConverter.WriteInt32(8, ByteConverter.EncodeDefault(StringResolver.DecodeString(null, 7, null, 985240432))),
                ByteConverter.WriteInt32(8, ByteConverter.EncodeDefault(ConfigWriter.DecodeString(1221376234, 4L, 3))),
                ByteConverter.WriteInt32(8, ByteConverter.EncodeDefault(ContextHolder.DecodeString(110439458, 3, typeof(BufferReader)))),
                ByteConverter.WriteInt32(8, ByteConverter.EncodeDefault(Program.DecryptString(620695724, typeof(BufferedCodec), 3, null))),
                ByteConverter.WriteInt32(8, ByteConverter.EncodeDefault(ConfigWriter.DecodeString(1221376166, 13L, 0))),
                StringDecoder.DecodeString(657490300, typeof(ControlBinder), 7));

            SecondaryCurve = new EcCurveParams(ByteConverter.WriteInt32(8, ByteConverter.EncodeDefault(StringTable2.DecodeString(1617504184, typeof(Sha512Managed), 4))),
                ByteConverter.WriteInt32(8, ByteConverter.EncodeDefault(StringDecoder.DecodeString(657492625, typeof(ChaCha20Core), 5))),
                ByteConverter.WriteInt32(8, ByteConverter.EncodeDefault(StringDecoder.DecodeString(657490247, typeof(AccountResolver), 8))),
                ByteConverter.WriteInt32(8, ByteConverter.EncodeDefault(StringDecoder.DecodeString(657490665, typeof(LengthHelper), 3))),
                ByteConverter.WriteInt32(8, ByteConverter.EncodeDefault(StringDecoder.DecodeString(657490582, typeof(CryptoUtil), 3))),
                ByteConverter.WriteInt32(8, ByteConverter.EncodeDefault(StringDecoder.DecodeString(657492532, typeof(HmacBase), 3))),
                ByteConverter.WriteInt32(8, ByteConverter.EncodeDefault(StringDecoder.DecodeString(657490484, typeof(ZalroRex.ServerOptionsForm.ServerSettings), 4))),
                SecureBlobLoader.DecodeString(1, 1889558730, '\u0098'));

            TertiaryCurve = new EcCurveParams(ByteConverter.WriteInt32(8, ByteConverter.EncodeDefault(SecureBlobLoader.DecodeString(4, 1889558747, '¤'))),
                ByteConverter.WriteInt32(8, ByteConverter.EncodeDefault(SecureBlobLoader.DecodeString(8, 1889558608, 'ð'))),
                ByteConverter.WriteInt32(8, ByteConverter.EncodeDefault(SecureBlobLoader.DecodeString(7, 1889559526, '÷'))),
                ByteConverter.WriteInt32(8, ByteConverter.EncodeDefault(SecureBlobLoader.DecodeString(8, 1889559396, 'G'))),
                ByteConverter.WriteInt32(8, ByteConverter.EncodeDefault(SecureBlobLoader.DecodeString(3, 1889559286, 'ñ'))),
                ByteConverter.WriteInt32(8, ByteConverter.EncodeDefault(SecureBlobLoader.DecodeString(6, 1889559160, '\u0091'))),
                ByteConverter.WriteInt32(8, ByteConverter.EncodeDefault(SecureBlobLoader.DecodeString(8, 1889559951, '1'))),
                StringDecoder.DecodeString(657490460, typeof(ListProcessor), 7));

            // These are the DER content bytes of object identifiers under the ANSI X9.62 arc
            // 1.2.840.10045. The first byte 42 packs the arcs 1 and 2 as 1*40+2, and 134,0x48 is
            // the base-128 encoding of 840.
            EcPrimeOid1 = new byte[] { 42, 134, 0x48, 0xce, 0x3d, 3, 0, 1 };
            EcPrimeOid2 = new byte[] { 42, 134, 0x48, 0xce, 0x3d, 3, 0, 2 };

            EcPrimeOid3 = new byte[] { 42, 134, 0x48, 0xce, 0x3d, 3, 0, 3 };
            EcPrimeOid4 = new byte[] { 42, 134, 0x48, 0xce, 0x3d, 3, 0, 4 };

            EcPrimeOid5 = new byte[] { 42, 134, 0x48, 0xce, 0x3d, 3, 0, 5 };
            EcPrimeOid6 = new byte[] { 42, 134, 0x48, 0xce, 0x3d, 3, 0, 6 };

            EcPrimeOid7 = new byte[] { 42, 134, 0x48, 0xce, 0x3d, 3, 0, 7 };
            EcPrimeOid8 = new byte[] { 42, 134, 0x48, 0xce, 0x3d, 3, 0, 8 };

            EcPrimeOid9 = new byte[] { 42, 134, 0x48, 0xce, 0x3d, 3, 0, 9 };
            EcPrimeOid10 = new byte[] { 42, 134, 0x48, 0xce, 0x3d, 3, 0, 10 };

            EcPrimeOid11 = new byte[] { 42, 134, 0x48, 0xce, 0x3d, 3, 0, 11 };
            EcPrimeOid12 = new byte[] { 42, 134, 0x48, 0xce, 0x3d, 3, 0, 12 };

            EcPrimeOid13 = new byte[] { 42, 134, 0x48, 0xce, 0x3d, 3, 0, 13 };
            EcPrimeOid14 = new byte[] { 42, 134, 0x48, 0xce, 0x3d, 3, 0, 14 };

            EcPrimeOid15 = new byte[] { 42, 134, 0x48, 0xce, 0x3d, 3, 0, 15 };
            EcPrimeOid16 = new byte[] { 42, 134, 0x48, 0xce, 0x3d, 3, 0, 16 };

            EcPrimeOid17 = new byte[] { 42, 134, 0x48, 0xce, 0x3d, 3, 0, 17 };
            EcPrimeOid18 = new byte[] { 42, 134, 0x48, 0xce, 0x3d, 3, 0, 18 };

            EcPrimeOid19 = new byte[] { 42, 134, 0x48, 0xce, 0x3d, 3, 0, 19 };
            EcPrimeOid20 = new byte[] { 42, 134, 0x48, 0xce, 0x3d, 3, 0, 20 };


            // Same X9.62 arc, but the second-to-last arc is 1 here instead of 0, which separates
            // this group from the EcPrimeOid group.
            EcCharTwoOid1 = new byte[] { 42, 134, 0x48, 0xce, 0x3d, 3, 1, 1 };
            EcCharTwoOid2 = new byte[] { 42, 134, 0x48, 0xce, 0x3d, 3, 1, 2 };
            EcCharTwoOid3 = new byte[] { 42, 134, 0x48, 0xce, 0x3d, 3, 1, 3 };
            EcCharTwoOid4 = new byte[] {42,134,72,206,61,3,1,4};
            EcCharTwoOid5 = new byte[] { 42, 134, 0x48, 0xce, 0x3d, 3, 1, 5 };
            EcCharTwoOid6 = new byte[] { 42, 134, 0x48, 0xce, 0x3d, 3, 1, 6 };
            EcCharTwoOid7 = new byte[] { 42, 134, 0x48, 0xce, 0x3d, 3, 1, 7 };
            // Identifiers under the SECG arc 1.3.132.0. The first byte 0x2b packs the arcs 1 and 3
            // as 1*40+3, and the last byte is the curve number.
            SecgOid6 = new byte[] { 0x2b, 0x81, 0x04, 0, 6 };
            SecgOid7 = new byte[] { 0x2b, 0x81, 0x04, 0, 7 };
            SecgOid28 = new byte[] { 0x2b, 0x81, 0x04, 0, 0x1c };
            SecgOid29 = new byte[] { 0x2b, 0x81, 0x04, 0, 0x1d };

            SecgOid9 = new byte[] { 0x2b, 0x81, 0x04, 0, 9 };
            SecgOid8 = new byte[] { 0x2b, 0x81, 0x04, 0, 8 };
            SecgOid30 = new byte[] { 0x2b, 0x81, 0x04, 0, 30 };
            SecgOid31 = new byte[] { 0x2b, 0x81, 0x04, 0, 0x1f };

            // This has the same bytes as EcCharTwoOid1 but is a separate array. SelectOid returns
            // this one, so a reference comparison against EcCharTwoOid1 is false even though the
            // contents match.
            EcCharTwoOid1Alt = new byte[] { 42, 134, 0x48, 0xce, 0x3d, 3, 1, 1 };
            SecgOid32 = new byte[] { 0x2b, 0x81, 0x04, 0, 0x20 };
            SecgOid33 = new byte[] { 0x2b, 0x81, 0x04, 0, 0x21 };
            SecgOid10 = new byte[] { 0x2b, 0x81, 0x04, 0, 10 };
            // This has the same bytes as EcCharTwoOid7 but is a separate array. SelectOid index 0
            // returns this one, not EcCharTwoOid7.
            EcCharTwoOid7Alt = new byte[] { 42, 134, 0x48, 0xce, 0x3d, 3, 1, 7 };
            SecgOid34 = new byte[] { 0x2b, 0x81, 0x04, 0, 0x22 };

            SecgOid35 = new byte[] { 0x2b, 0x81, 0x04, 0, 0x23 };
            SecgOid4 = new byte[] { 0x2b, 0x81, 0x04, 0, 4 };
            SecgOid5 = new byte[] { 0x2b, 0x81, 0x04, 0, 5 };
            SecgOid22 = new byte[] { 0x2b, 0x81, 0x04, 0, 0x16 };

            SecgOid23 = new byte[] { 0x2b, 0x81, 0x04, 0, 0x17 };
            SecgOid1 = new byte[] { 0x2b, 0x81, 0x04, 0, 1 };
            SecgOid2 = new byte[] { 0x2b, 0x81, 0x04, 0, 2 };
            SecgOid15 = new byte[] { 0x2b, 0x81, 0x04, 0, 15 };
            SecgOid24 = new byte[] { 0x2b, 0x81, 0x04, 0, 0x18 };
            SecgOid25 = new byte[] { 0x2b, 0x81, 0x04, 0, 0x19 };

            SecgOid26 = new byte[] { 0x2b, 0x81, 0x04, 0, 0x1a };
            SecgOid27 = new byte[] { 0x2b, 0x81, 0x04, 0, 0x1b };
            SecgOid3 = new byte[] { 0x2b, 0x81, 0x04, 0, 3 };
            SecgOid16 = new byte[] { 0x2b, 0x81, 0x04, 0, 0x10 };

            SecgOid17= new byte[] { 0x2b, 0x81, 0x04, 0, 0x11 };
            SecgOid36 = new byte[] { 0x2b, 0x81, 0x04, 0, 0x24 };
            SecgOid37 = new byte[] { 0x2b, 0x81, 0x04, 0, 0x25 };
            SecgOid38 = new byte[] { 0x2b, 0x81, 0x04, 0, 0x26 };
            SecgOid39 = new byte[] { 0x2b, 0x81, 0x04, 0, 0x27 };
            WtlsSeriesOid0 = new byte[] { 42, 133, 3, 2, 2, 0x23, 0 };

            WtlsSeriesOid1 = new byte[] { 42, 133, 3, 2, 2, 0x23, 1 };
            WtlsSeriesOid2 = new byte[] { 42, 133, 3, 2, 2, 0x23, 2 };
            WtlsSeriesOid3 = new byte[] { 42, 133, 3, 2, 2, 0x23, 3 };
            WtlsAltOid0=new byte[] { 42, 133, 3, 2, 2, 0x24, 0 } ;
            WtlsAltOid1 = new byte[] { 42, 133, 3, 2, 2, 0x24, 1 };

            // Identifiers under the Brainpool arc 1.3.36.3.3.2.8.1.1, with the curve number as the
            // last byte.
            BrainpoolOid1 = new byte[] { 0x2b, 0x24, 3, 3, 2, 8, 1, 1, 1 };
            BrainpoolOid2 = new byte[] { 0x2b, 0x24, 3, 3, 2, 8, 1, 1, 2 };
            BrainpoolOid3 = new byte[] { 0x2b, 0x24, 3, 3, 2, 8, 1, 1, 3 };
            BrainpoolOid4 = new byte[] { 0x2b, 0x24, 3, 3, 2, 8, 1, 1, 4 };
            BrainpoolOid5 = new byte[] { 0x2b, 0x24, 3, 3, 2, 8, 1, 1, 5 };

            BrainpoolOid6= new byte[] { 0x2b, 0x24, 3, 3, 2, 8, 1, 1, 6 };
            BrainpoolOid7 = new byte[] { 0x2b, 0x24, 3, 3, 2, 8, 1, 1, 7 };
            BrainpoolOid8 = new byte[] { 0x2b, 0x24, 3, 3, 2, 8, 1, 1, 8 };
            BrainpoolOid9 = new byte[] { 0x2b, 0x24, 3, 3, 2, 8, 1, 1, 9 };
            BrainpoolOid10 = new byte[] { 0x2b, 0x24, 3, 3, 2, 8, 1, 1, 10 };
            BrainpoolOid11 = new byte[] { 0x2b, 0x24, 3, 3, 2, 8, 1, 1, 11 };
            BrainpoolOid12 = new byte[] { 0x2b, 0x24, 3, 3, 2, 8, 1, 1, 12 };
            BrainpoolOid13 = new byte[] { 0x2b, 0x24, 3, 3, 2, 8, 1, 1, 13 };
            BrainpoolOid14 = new byte[] { 0x2b, 0x24, 3, 3, 2, 8, 1, 1, 14 };
            ExtensionOid = new byte[] { 1, 3, 6, 1, 4, 1, 30, 0x1d, 1, 5, 1 };
        }
        public byte[] Prime;


        public byte[] CoefficientA;

        public byte[] CoefficientB;


        public byte[] GeneratorX;


        public byte[] GeneratorY;


        public byte[] Order;


        public byte[] Cofactor;

        public int Flags;
        public string CurveName;
        private int polyK1;
        private int polyK2;
        private int polyK3;
        public int EncodingMode;
        public int Phase;
        private int curveId;
        /// <summary>
        /// These three curves are filled in once by the static constructor and are shared by every
        /// user of the class.
        /// </summary>
        public static EcCurveParams PrimaryCurve;
        public static EcCurveParams SecondaryCurve;
        public static EcCurveParams TertiaryCurve;
        public static byte[] EcPrimeOid1;
        public static byte[] EcPrimeOid2;
        public static byte[] EcPrimeOid3;
        public static byte[] EcPrimeOid4;
        public static byte[] EcPrimeOid5;
        public static byte[] EcPrimeOid6;
        public static byte[] EcPrimeOid7;
        public static byte[] EcPrimeOid8;
        public static byte[] EcPrimeOid9;
        public static byte[] EcPrimeOid10;
        public static byte[] EcPrimeOid11;
        public static byte[] EcPrimeOid12;
        public static byte[] EcPrimeOid13;
        public static byte[] EcPrimeOid14;
        public static byte[] EcPrimeOid15;
        public static byte[] EcPrimeOid16;
        public static byte[] EcPrimeOid17;
        public static byte[] EcPrimeOid18;
        public static byte[] EcPrimeOid19;
        public static byte[] EcPrimeOid20;
        public static byte[] EcCharTwoOid1;
        public static byte[] EcCharTwoOid2;
        public static byte[] EcCharTwoOid3;
        public static byte[] EcCharTwoOid4;
        public static byte[] EcCharTwoOid5;
        public static byte[] EcCharTwoOid6;
        public static byte[] EcCharTwoOid7;
        public static byte[] SecgOid6;
        public static byte[] SecgOid7;
        public static byte[] SecgOid28;
        public static byte[] SecgOid29;
        public static byte[] SecgOid9;
        public static byte[] SecgOid8;
        public static byte[] SecgOid30;
        public static byte[] SecgOid31;
        public static byte[] EcCharTwoOid1Alt;
        public static byte[] SecgOid32;
        public static byte[] SecgOid33;
        public static byte[] SecgOid10;
        public static byte[] EcCharTwoOid7Alt;
        public static byte[] SecgOid34;
        public static byte[] SecgOid35;
        public static byte[] SecgOid4;
        public static byte[] SecgOid5;
        public static byte[] SecgOid22;
        public static byte[] SecgOid23;
        public static byte[] SecgOid1;
        public static byte[] SecgOid2;
        public static byte[] SecgOid15;
        public static byte[] SecgOid24;
        public static byte[] SecgOid25;
        public static byte[] SecgOid26;
        public static byte[] SecgOid27;
        public static byte[] SecgOid3;
        public static byte[] SecgOid16;
        public static byte[] SecgOid17;
        public static byte[] SecgOid36;
        public static byte[] SecgOid37;
        public static byte[] SecgOid38;
        public static byte[] SecgOid39;
        public static byte[] WtlsSeriesOid0;
        public static byte[] WtlsSeriesOid1;
        public static byte[] WtlsSeriesOid2;
        public static byte[] WtlsSeriesOid3;
        public static byte[] WtlsAltOid0;
        public static byte[] WtlsAltOid1;
        public static byte[] BrainpoolOid1;
        public static byte[] BrainpoolOid2;
        public static byte[] BrainpoolOid3;
        public static byte[] BrainpoolOid4;
        public static byte[] BrainpoolOid5;
        public static byte[] BrainpoolOid6;
        public static byte[] BrainpoolOid7;
        public static byte[] BrainpoolOid8;
        public static byte[] BrainpoolOid9;
        public static byte[] BrainpoolOid10;
        public static byte[] BrainpoolOid11;
        public static byte[] BrainpoolOid12;
        public static byte[] BrainpoolOid13;
        public static byte[] BrainpoolOid14;
        public static byte[] ExtensionOid;
        private KeyWrapAlgorithm.KeyPayload payload;
        /// <summary>
        /// Defaults: no parameters, both mode values set to 24576 (outside every range IsValid
        /// accepts), and curve id 79, which SelectOid maps to null.
        /// </summary>
        public EcCurveParams()
        {
            payload = new KeyWrapAlgorithm.KeyPayload();
            Prime = null;
            CoefficientA = null;
            CoefficientB = null;
            GeneratorX = null;
            GeneratorY = null;
            Order = null;
            Cofactor = null;
            Flags = 0;
            CurveName = StringTable.DecodeString(1115147795, 1, null);
            payload.Length = 0;
            polyK1 = 0;
            polyK2 = 0;
            polyK3 = 0;
            EncodingMode = 24576;
            Phase = 24576;
            curveId = 79;
            payload.Data = null;
        }

        /// <summary>
        /// Builds a curve from its numeric parameters. Each field first gets the same defaults as
        /// the parameterless constructor, and then each array goes through ByteConverter.Duplicate.
        /// </summary>
        public EcCurveParams(byte[] prime, byte[] coefficientA, byte[] coefficientB, byte[] generatorX, byte[] generatorY, byte[] order, byte[] cofactor, string curveName)
        {
            payload = new KeyWrapAlgorithm.KeyPayload();
            Prime = null;
            CoefficientA = null;
            CoefficientB = null;
            GeneratorX = null;
            GeneratorY = null;
            Order = null;
            Cofactor = null;
            Flags = 0;
            CurveName = StringTable.DecodeString(1115147794, 0, null);
            payload.Length = 0;
            polyK1 = 0;
            polyK2 = 0;
            polyK3 = 0;
            EncodingMode = 24576;
            Phase = 24576;
            curveId = 79;
            payload.Data = null;
            Prime = ByteConverter.Duplicate(prime);
            CoefficientA = ByteConverter.Duplicate(coefficientA);
            CoefficientB = ByteConverter.Duplicate(coefficientB);
            GeneratorX = ByteConverter.Duplicate(generatorX);
            GeneratorY = ByteConverter.Duplicate(generatorY);
            Order = ByteConverter.Duplicate(order);
            Cofactor = ByteConverter.Duplicate(cofactor);
            CurveName = curveName;
        }

        /// <summary>
        /// Stores the id and the identifier bytes for it. An id outside 0..78 stores null as the
        /// payload data.
        /// </summary>
        public void LoadCurveData(int id)
        {
            curveId = id;
            // SelectOid returns the shared static array, so any write to payload.Data changes that
            // identifier for every curve that uses it.
            payload.Data = SelectOid(id);
            Ⴍ(id, this);
        }

        public int GetLength() => curveId;

        /// <summary>
        /// Accepts only 24832..24842. Any other value throws before EncodingMode is assigned, so a
        /// failed call leaves the previous mode in place.
        /// </summary>
        public void SetMode(int mode)
        {
            switch (mode)
            {
                // This mode changes neither Phase nor Prime. It only records the mode.
                case 24832:
                    break;
                case 24833:
                    // The phase has to be set before LoadPayload runs, because LoadPayload derives
                    // the polynomial terms only when the phase is 24578.
                    SetPhase(24577);
                    LoadPayload(HexToBytes(StringTable2.DecodeString(1617503949, typeof(SubMainForm), 2), false, 0));
                    break;
                case 24834:
                    SetPhase(24577);
                    LoadPayload(HexToBytes(StringTable2.DecodeString(1617503804, typeof(ႣႭႷ), 6), false, 0));
                    break;
                case 24835:
                    SetPhase(24577);
                    LoadPayload(HexToBytes(StringTable2.DecodeString(1617503847, typeof(CertificateSlot), 6), false, 0));
                    break;
                case 24836:
                    SetPhase(24577);
                    LoadPayload(HexToBytes(StringTable2.DecodeString(1617504191, typeof(BufferReader), 3), false, 0));
                    break;
                case 24837:
                    SetPhase(24577);
                    LoadPayload(HexToBytes(StringTable2.DecodeString(1617504223, typeof(Base64Encoder), 4), false, 0));
                    break;
                case 24838:
                    // Phase 24578 makes LoadPayload derive the degree and the three terms from the
                    // bytes it loads.
                    SetPhase(24578);
                    LoadPayload(HexToBytes(StringTable2.DecodeString(1617504086, typeof(EncodingResolver), 3), false, 0));
                    break;
                case 24839:
                    SetPhase(24578);
                    LoadPayload(HexToBytes(StringTable2.DecodeString(1617502343, typeof(DsopHandler), 1), false, 0));
                    break;
                case 24840:
                    SetPhase(24578);
                    LoadPayload(HexToBytes(StringTable2.DecodeString(1617502409, typeof(InteropHelpers), 0), false, 0));
                    break;
                case 24841:
                    SetPhase(24578);
                    LoadPayload(HexToBytes(StringTable2.DecodeString(1617502234, typeof(ReflectiveCryptoProvider), 6), false, 0));
                    break;
                case 24842:
                    SetPhase(24578);
                    LoadPayload(HexToBytes(StringTable2.DecodeString(1617502647, typeof(ZalroRex.ServerOptionsForm.NumericInput), 4), false, 0));
                    break;
                default:
                    throw new CryptographicException(SecureBlobLoader.DecodeString(1, 1889560666, 't'));
            }
            EncodingMode = mode;
        }

        public void SetPhase(int phase) => Phase = phase;

        /// <summary>
        /// In phase 24578, every change to the degree or to a term rebuilds Prime at once. Setting
        /// them one at a time therefore rebuilds Prime several times, and the intermediate values
        /// do not form a complete set.
        /// </summary>
        public void SetCounter(int value)
        {
            payload.Length = value;
            if (Phase == 24578)
            {
                RecomputePrime();
            }
        }

        public void SetAuxA(int value)
        {
            // Negative values are ignored without any error, so the previous term stays in place.
            if (value < 0)
            {
                return;
            }
            polyK1 = value;
            if (Phase == 24578)
            {
                RecomputePrime();
            }
        }

        public void SetAuxB(int value)
        {
            if (value < 0)
            {
                return;
            }
            polyK2 = value;
            if (Phase == 24578)
            {
                RecomputePrime();
            }
        }

        public void SetAuxC(int value)
        {
            if (value < 0)
            {
                return;
            }
            polyK3 = value;
            if (Phase == 24578)
            {
                RecomputePrime();
            }
        }

        /// <summary>
        /// Sets Prime, and in phase 24578 also derives the degree and the three terms from it. This
        /// is the reverse of RecomputePrime.
        /// </summary>
        public void LoadPayload(byte[] value)
        {
            Prime = ByteConverter.Duplicate(value);
            // An empty input clears the degree and all three terms no matter which phase is set.
            if (Prime.Length == 0)
            {
                payload.Length = 0;
                polyK1 = 0;
                polyK2 = 0;
                polyK3 = 0;
                return;
            }
            if (Phase != 24578)
            {
                return;
            }
            BigInt polynomial = new BigInt();
            BigInt.FromBytes(Prime, polynomial);
            // One-element arrays act as in/out parameters. The current values go in, and the
            // results are read back from element 0.
            int[] degree = new int[] { payload.Length };
            int[] k1 = new int[] { polyK1 };
            int[] k2 = new int[] { polyK2 };
            int[] k3 = new int[] { polyK3 };
            Gf2Math.ExtendedGcdInts(polynomial, degree, k1, k2, k3);
            payload.Length = degree[0];
            polyK1 = k1[0];
            polyK2 = k2[0];
            polyK3 = k3[0];
        }

        /// <summary>
        /// Checks the ranges of the id and both modes, then checks that the six main parameters are
        /// non-empty. Cofactor and CurveName are not checked.
        /// </summary>
        public bool IsValid()
        {
            // 79 is accepted here even though SelectOid has no identifier for it.
            if (curveId < 0 || curveId > 79)
            {
                return false;
            }
            if (Phase != 24577 && Phase != 24578)
            {
                return false;
            }
            if (EncodingMode < 24832 || EncodingMode > 24842)
            {
                return false;
            }
            return CoefficientA.Length != 0
                && CoefficientB.Length != 0
                && Prime.Length != 0
                && Order.Length != 0
                && GeneratorX.Length != 0
                && GeneratorY.Length != 0;
        }

        /// <summary>
        /// Builds the field polynomial from its degree and the three term exponents, then stores
        /// its bytes as Prime.
        /// </summary>
        private void RecomputePrime()
        {
            BigInt polynomial = new BigInt();
            Gf2Math.SetWordsFromBits(polynomial, payload.Length, polyK1, polyK2, polyK3);
            Prime = Gf2Math.ToBytesCopy(polynomial);
        }

        /// <summary>
        /// Maps an index in 0..78 to a shared identifier array. Any other index returns null. The
        /// order of the cases is fixed, so inserting an entry would shift the meaning of every
        /// stored id after it.
        /// </summary>
        public static byte[] SelectOid(int id)
        {
            switch (id)
            {
                case 0: return EcCharTwoOid7Alt;
                case 1: return SecgOid34;
                case 2: return SecgOid35;
                case 3: return SecgOid6;
                case 4: return SecgOid7;
                case 5: return SecgOid28;
                case 6: return SecgOid29;
                case 7: return SecgOid9;
                case 8: return SecgOid8;
                case 9: return SecgOid30;
                case 10: return SecgOid31;
                case 11: return EcCharTwoOid1Alt;
                case 12: return SecgOid32;
                case 13: return SecgOid33;
                case 14: return SecgOid10;
                case 15: return SecgOid4;
                case 16: return SecgOid5;
                case 17: return SecgOid22;
                case 18: return SecgOid23;
                case 19: return SecgOid1;
                case 20: return SecgOid2;
                case 21: return SecgOid15;
                case 22: return SecgOid24;
                case 23: return SecgOid25;
                case 24: return SecgOid26;
                case 25: return SecgOid27;
                case 26: return SecgOid3;
                case 27: return SecgOid16;
                case 28: return SecgOid17;
                case 29: return SecgOid36;
                case 30: return SecgOid37;
                case 31: return SecgOid38;
                case 32: return SecgOid39;
                case 33: return EcCharTwoOid2;
                case 34: return EcCharTwoOid3;
                case 35: return EcCharTwoOid4;
                case 36: return EcCharTwoOid5;
                case 37: return EcCharTwoOid6;
                case 38: return EcPrimeOid1;
                case 39: return EcPrimeOid2;
                case 40: return EcPrimeOid3;
                case 41: return EcPrimeOid4;
                case 42: return EcPrimeOid5;
                case 43: return EcPrimeOid6;
                case 44: return EcPrimeOid7;
                case 45: return EcPrimeOid8;
                case 46: return EcPrimeOid9;
                case 47: return EcPrimeOid10;
                case 48: return EcPrimeOid11;
                case 49: return EcPrimeOid12;
                case 50: return EcPrimeOid13;
                case 51: return EcPrimeOid14;
                case 52: return EcPrimeOid15;
                case 53: return EcPrimeOid16;
                case 54: return EcPrimeOid17;
                case 55: return EcPrimeOid18;
                case 56: return EcPrimeOid19;
                case 57: return EcPrimeOid20;
                case 58: return WtlsSeriesOid0;
                case 59: return WtlsSeriesOid1;
                case 60: return WtlsSeriesOid2;
                case 61: return WtlsSeriesOid3;
                case 62: return WtlsAltOid0;
                case 63: return WtlsAltOid1;
                case 64: return BrainpoolOid1;
                case 65: return BrainpoolOid2;
                case 66: return BrainpoolOid3;
                case 67: return BrainpoolOid4;
                case 68: return BrainpoolOid5;
                case 69: return BrainpoolOid6;
                case 70: return BrainpoolOid7;
                case 71: return BrainpoolOid8;
                case 72: return BrainpoolOid9;
                case 73: return BrainpoolOid10;
                case 74: return BrainpoolOid11;
                case 75: return BrainpoolOid12;
                case 76: return BrainpoolOid13;
                case 77: return BrainpoolOid14;
                case 78: return ExtensionOid;
                default: return null;
            }
        }

        /// <summary>
        /// Parses data into result. If a template is given, it then zero-fills the words above the
        /// parsed length and sets result's word count to the template's, so that both numbers are
        /// handled at the same width.
        /// </summary>
        public static void ProcessBlock(byte[] data, BigInt template, ref BigInt result)
        {
            BigInt.FromByteRange(data, 0, data.Length, result);
            if (template == null)
            {
                return;
            }
            for (int index = result.WordCount; index < template.WordCount; index++)
            {
                result.Words[index] = 0u;
            }
            result.WordCount = template.WordCount;
        }

        /// <summary>
        /// Turns hex text into bytes, left-padded with zeros up to size. If size is less than or
        /// equal to the decoded length, the array has exactly the decoded length and is never
        /// truncated. The bool parameter is not read.
        /// </summary>
        public static byte[] HexToBytes(string hex, bool unused, int size)
        {
            // An odd number of digits gets a leading '0', so "ABC" is read as "0ABC" and becomes
            // the two bytes 0x0A, 0xBC.
            if ((LengthHelper.Ⴐ<string>(hex, 608, 585) & 1) != 0)
            {
                hex = ChunkEncoder.ConcatToString<object, object>('0', hex, '˂', 703);
            }
            int position = 0;
            int byteCount = LengthHelper.Ⴐ<string>(hex, 1010, 987) >> 1;
            byte[] result;
            // Example: "0ABC" with size 4 gives 00 00 0A BC. The same input with size 0 or 2 gives
            // 0A BC.
            if (size <= byteCount)
            {
                result = new byte[byteCount];
            }
            else
            {
                result = new byte[size];
                for (position = 0; position < size - byteCount; position++)
                {
                    result[position] = 0;
                }
            }
            // Each pass reads two hex digits into one byte, and position continues from the end of
            // the zero padding.
            for (int offset = 0; offset < LengthHelper.Ⴐ<string>(hex, 129, 168); offset += 2)
            {
                result[position++] = (byte)ByteConverter.ParseHexInt64(
                    MelmeTro.core.j2cs.Converter.GetSubstring(hex, offset, 2));
            }
            return result;
        }
    }
}
