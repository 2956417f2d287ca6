/*
 * Holds elliptic-curve key material: an optional point (Parts), an optional scalar (Exponent) and
 * the curve domain (Record). It also converts between these objects and byte or curve-parameter
 * forms. ParseKeyRecord and WriteRecord map between EcCurveParams and FileLocator in opposite
 * directions, and ParseKeyParts accepts the layout EncodeSequence produces. LoadKey needs Record
 * and at least one key part to be set before it is called.
 */
namespace Ciphers
{
    using System.Security;

    internal abstract class RsaCodecBase : ObjectBase
    {
        /// <summary>
        /// Point as a pair of big numbers; ComputeLength falls back to its left value when Exponent
        /// is null.
        /// </summary>
        protected internal KeyPair Parts = null;

        protected internal BigNumber Exponent = null;
        /// <summary>
        /// Curve domain; LoadKey refuses to run while this is null.
        /// </summary>
        protected internal FileLocator Record = null;

        protected internal RsaCodecBase()
        {
            base.Flags = 3;
        }

        /// <summary>
        /// Both checks run before any resolution, so a missing curve is reported even when no key
        /// part is set either. When both Parts and Exponent are set, both branches run, filling
        /// SourceInfo and then Metadata.
        /// </summary>
        protected internal void LoadKey(string b)
        {
            object e = default;

            object c;

            if (this.Record == null)
            {
                c = EncodedRecord.DecodeString(null, 2130591389, 2, 7);
                throw new TextCodecException(280, c as string);
            }
            if (this.Parts == null && this.Exponent == null)
            {
                c = StringTable2.DecodeString(1617507661, typeof(ChaCha20Core), 8);
                throw new TextCodecException(280, c as string);
            }
            try
            {
                e = ObjectBase.ResolveBinding(Program.DecryptString(620696875, typeof(ႣႭႳ), 8, b), b);
                if (this.Parts != null)
                {
                    SourceInfo = (e as ContentLoader).Parse(new DirectoryScanner(Parts, Record));
                }
                if (this.Exponent != null)
                {
                    base.Metadata = (e as ContentLoader).Transform(new CryptoTransformFactory(Exponent, Record));
                }
            }
            catch (System.Exception)
            {
                c = StringResolver.DecodeString(null, 8, null, 985242469);
                throw new TextCodecException(280, c as string);
            }
        }

        /// <summary>
        /// Exponent takes precedence over Parts; with neither set the length is 0.
        /// </summary>
        public override int ComputeLength()
        {
            int b = default;

            if (this.Exponent != null)
            {
                b = this.Exponent.ႠႳ();
            }
            else if (this.Parts != null)
            {
                b = this.Parts.GetLeftKey().ႠႳ();
            }
            else
            {
                b = 0;
            }
            return b;
        }

        /// <summary>
        /// Output is the byte 4 followed by b and c, each passed through the same size-based
        /// helper. This is the layout ParseKeyParts checks.
        /// </summary>
        public static byte[] EncodeSequence(byte[] b, byte[] c, int e)
        {
            object i = default;

            object h;
            h = new ByteBuffer2();
            (h as ByteBuffer2).WriteByte(4);
            (h as ByteBuffer2).AppendAll(CngRsaCipher.Ⴍ(b, CngRsaCipher.ႣႼ(e)));
            (h as ByteBuffer2).AppendAll(CngRsaCipher.Ⴍ(c, CngRsaCipher.ႣႼ(e)));

            i = (h as ByteBuffer2).ToArray();
            return (byte[])i;
        }

        public static KeyPair ParseKeyParts(byte[] b, string c)
        {
            int e = default;
            object h = default;

            if (b == null)
            {
                return null;
            }

            // The leading-zero stripping runs before the prefix and length checks, so those checks
            // apply to the stripped array.
            b = CryptoHelper2.StripLeadingZero(b);

            e = -1;

            e = CngRsaCipher.ႣႼ(CngRsaCipher.ႣႥ(c));
            if (e < 0)
            {
                throw new TextCodecException(280, SecureBlobLoader.DecodeString(4, 1889560217, '\u0012'));
            }
            // For e = 32 the input must be 65 bytes. Bytes 1..32 become the left value and bytes
            // 33..64 the right value, both read as non-negative (sign 1).
            if (b[0] != 4 || !(b.Length == 2 * e + 1))
            {
                throw new TextCodecException(280, ContextHolder.DecodeString(110437111, 6, typeof(ReaderFactory)));
            }

            h = new KeyPair(new BigNumber(1, ByteConverter.Slice(b, 1, e)), new BigNumber(1, ByteConverter.Slice(b, e + 1, e)));
            return (KeyPair)h;
        }

        /// <summary>
        /// Looks up curve parameters by name and throws code 280 when none are found. The prime, A,
        /// B and cofactor form the CacheKey. The generator (X, Y) becomes a KeyPair, and it is
        /// stored with the order and 1 in the FileLocator.
        /// </summary>
        protected internal static FileLocator ParseKeyRecord(string b)
        {
            object h = default;

            object c = default;
            c = null;

            object e = CngRsaCipher.ႣႷ(CngRsaCipher.ႣႥ(b));
            if ((EcCurveParams)e == null)
            {
                throw new TextCodecException(280, Program.DecryptString(620699521, typeof(ႨႼႥ), 0, b));
            }

            h = new CacheKey(new ControlWrapper(new BigNumber(1, (e as EcCurveParams).Prime)), new BigNumber(1, (e as EcCurveParams).CoefficientA), new BigNumber(1, ((EcCurveParams)e).CoefficientB), (e as EcCurveParams).Cofactor);

            c = new FileLocator((CacheKey)h, new KeyPair(new BigNumber(1, ((EcCurveParams)e).GeneratorX), new BigNumber(1, ((EcCurveParams)e).GeneratorY)), new BigNumber(1, ((EcCurveParams)e).Order), 1);
            object i = c as FileLocator;
            return (FileLocator)i;
        }

        /// <summary>
        /// Compares the name against three strings, ignoring case, and returns the mapped string
        /// for the first match. It returns null for null input or when nothing matches.
        /// </summary>
        public static string DecodeText(string b)
        {
            System.IConvertible c = default;
            object e = default;

            if (b == null)
            {
                e = null;
                return e as string;
            }

            c = null;
            if (MelmeTro.core.j2cs.Converter.GetEqualsIgnoreCase(b, Program.DecryptString(620698033, typeof(ManagedDsa), 2, b)))
            {
                c = StringTable2.DecodeString(1617503564, typeof(SymmetricCipher3), 8);
            }
            else if (MelmeTro.core.j2cs.Converter.GetEqualsIgnoreCase(b, ContextHolder.DecodeString(110437063, 1, typeof(FallbackTypeInfo))))
            {
                c = Program.DecryptString(620696848, typeof(TextHelpers.LayoutBlock128), 2, null);
            }
            else if (MelmeTro.core.j2cs.Converter.GetEqualsIgnoreCase(b, StringTable.DecodeString(1115145000, 1, b)))
            {
                c = CertificateSlot.ResolveString(6L, 8, 417226304);
            }

            e = (object)c as string;
            return e as string;
        }

        /// <summary>
        /// Reverses ParseKeyRecord by turning each curve and generator field back into bytes with
        /// ToBytes. It returns -1 for null input and otherwise the integer result of
        /// CngRsaCipher.ႣႭ.
        /// </summary>
        public static int WriteRecord(FileLocator b)
        {
            object c = default, e = default;
            int h = default;

            if (b == null)
            {
                h = -1;
                return h;
            }

            c = (object)b.GetContext().GetFirst() as ControlWrapper;

            e = new EcCurveParams(ToBytes((c as ControlWrapper).GetSource()), ToBytes(b.GetContext().GetSecond()), ToBytes(b.GetContext().GetHolderValue()), ToBytes(b.GetRoot().GetLeftKey()), ToBytes(b.GetRoot().GetRightKey()), ToBytes(b.GetSource()), b.GetContext().GetSaltBytes(), StringTable.DecodeString(1115147794, 0, null));

            h = CngRsaCipher.ႣႭ(e as EcCurveParams);
            return h;
        }

        /// <summary>
        /// A null number gives a null array, so absent fields pass through as null.
        /// </summary>
        protected internal static byte[] ToBytes(BigNumber b)
        {
            System.Array c = default;

            if (b == null)
            {
                c = null;
            }
            else
            {
                c = b.ႠႨ();
            }
            return (byte[])(object)c;
        }

        /// <summary>
        /// Registers the resource resolver once, before any member of this type is used.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        static RsaCodecBase()
        {
            ResourceProvider.RegisterResourceResolver();
        }
    }
}
