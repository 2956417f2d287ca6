/*
 * Base for loaders that hold an optional Source (a Bounds pair), an optional Target (a BitReader)
 * and a Descriptor (a SessionContext), and turn them into a reader and/or writer through a client
 * resolved by name. Callers must set Descriptor and at least one of Source or Target before
 * calling LoadSettings. The static helpers convert between byte arrays, BitReader pairs and
 * Block72 registry records. ComputeDigest and ParseSegments are inverse layouts, as are
 * ParseDescriptor and ResolveCode.
 */
using System;

namespace Codec
{
    internal abstract class SettingsLoaderBase : StoreBase
    {
        /// <summary>
        /// When set, LoadSettings builds a reader from it, and GetCount measures its start value if
        /// Target is unset.
        /// </summary>
        protected internal Bounds Source = null;

        /// <summary>
        /// When set, LoadSettings builds a writer from it, and GetCount uses it ahead of Source.
        /// </summary>
        protected internal BitReader Target = null;

        protected internal SessionContext Descriptor = null;

        static SettingsLoaderBase()
        {
            // Runs once, before the first use of this type.
            PacketCodec.RegisterResourceResolver();
        }

        protected internal SettingsLoaderBase()
        {
            Counter = 3;
        }

        protected internal void LoadSettings(string name)
        {
            // Every failure in this method is reported as DecodeException code 280.
            if (Descriptor == null)
            {
                throw new DecodeException(280, MelmeTro.core.ConfigSetting.Ⴅ(3, 233234063, typeof(MelmeTro.core.j2cs.DotNetOutputStream)));
            }
            if (Source == null && Target == null)
            {
                throw new DecodeException(280, CollectionVisitor.DecodeString(1539193996, 10, 1, '-'));
            }
            try
            {
                // Both a reader and a writer are created when Source and Target are both set.
                ClientBase client = (ClientBase)StoreBase.ResolveEntry(CollectionVisitor.DecodeString(1539191166, 4, 3, '¦'), name);
                if (Source != null)
                {
                    base.ExceptionMessage = client.CreateReader(new SessionWrapper(Source, Descriptor));
                }
                if (Target != null)
                {
                    base.Primary = client.CreateWriter(new RoleGuard(Target, Descriptor));
                }
            }
            catch (Exception)
            {
                // Any failure above, including a failed cast to ClientBase, is replaced by this
                // exception, and the original exception is discarded.
                throw new DecodeException(280, MelmeTro.core.ConfigSetting.Ⴅ(6, 233226621, typeof(PayloadTables)));
            }
        }

        /// <summary>
        /// Target takes precedence over Source, and the result is 0 when neither is set.
        /// </summary>
        public override int GetCount()
        {
            if (Target != null)
            {
                return Target.GetBitLength();
            }
            if (Source != null)
            {
                return Source.GetStart().GetBitLength();
            }
            return 0;
        }

        /// <summary>
        /// Output is one 4 byte followed by x and y, each left-padded to the key size for size.
        /// With a key size of 32 the result is 1 + 32 + 32 = 65 bytes. ParseSegments reads this
        /// layout back.
        /// </summary>
        public static byte[] ComputeDigest(byte[] x, byte[] y, int size)
        {
            ByteAccumulator accumulator = new ByteAccumulator();
            accumulator.AppendByte(4);
            accumulator.AppendBytes(SignatureWriter.PadLeft(x, SignatureWriter.GetKeySize(size)));
            accumulator.AppendBytes(SignatureWriter.PadLeft(y, SignatureWriter.GetKeySize(size)));
            return accumulator.ToArray();
        }

        public static Bounds ParseSegments(byte[] data, string name)
        {
            if (data == null)
            {
                return null;
            }
            data = CryptoSetup.Unwrap(data);
            // A negative length means the name gave no usable key size.
            int length = SignatureWriter.GetKeySize(SignatureWriter.FindId(name));
            if (length < 0)
            {
                throw new DecodeException(280, ErrorFormatter.Format(6, 1143080823, name, 6));
            }
            // With length 32, data must be exactly 65 bytes with a leading 4. Bytes 1 to 32 become
            // the first reader and bytes 33 to 64 the second.
            if (data[0] != 4 || data.Length != 2 * length + 1)
            {
                throw new DecodeException(280, ErrorFormatter.Format(11, 1143080768, null, 0));
            }
            return new Bounds(new BitReader(1, DataConverter.ReadRange(data, 1, length)), new BitReader(1, DataConverter.ReadRange(data, length + 1, length)));
        }

        protected internal static SessionContext ParseDescriptor(string name)
        {
            Block72 record = SignatureWriter.GetRecord(SignatureWriter.FindId(name));
            if (record == null)
            {
                throw new DecodeException(280, AssemblyLoader.DecodeString(127051652, 5, null));
            }
            // Modulus, CoefficientA, CoefficientB and Token fill the Credential. StartValue and
            // EndValue form the Bounds, and Order becomes the context's own value. ResolveCode
            // writes the same fields back in this order.
            Credential credential = new Credential(new RecordView(new BitReader(1, record.Modulus)), new BitReader(1, record.CoefficientA), new BitReader(1, record.CoefficientB), record.Token);
            return new SessionContext(credential, new Bounds(new BitReader(1, record.StartValue), new BitReader(1, record.EndValue)), new BitReader(1, record.Order), 1);
        }

        /// <summary>
        /// Matches case-insensitively against three keywords in turn, and the first match wins. A
        /// null or unmatched keyword returns null.
        /// </summary>
        public static string NormalizeKeyword(string keyword)
        {
            if (keyword == null)
            {
                return null;
            }
            if (MelmeTro.core.j2cs.Converter.GetEqualsIgnoreCase(keyword, CollectionVisitor.DecodeString(1539194052, 8, 4, 'p')))
            {
                return BlockTransformer.DecodeString(208577145, null, 3, 3);
            }
            if (MelmeTro.core.j2cs.Converter.GetEqualsIgnoreCase(keyword, NodeWriter.DecryptString(typeof(IArchiveWriter), 3, 2032564841, '\u0003')))
            {
                return CollectionVisitor.DecodeString(1539191145, 0, 5, 'È');
            }
            if (MelmeTro.core.j2cs.Converter.GetEqualsIgnoreCase(keyword, NumberHelper.DecodeString(6, 1, 1108397368)))
            {
                return AssemblyLoader.DecodeString(127054115, 0, null);
            }
            return null;
        }

        /// <summary>
        /// A null context gives -1. Otherwise this rebuilds a record in the field order
        /// ParseDescriptor reads and returns the code assigned by SignatureWriter.Register. The
        /// credential's source must be a RecordView, or the cast throws.
        /// </summary>
        public static int ResolveCode(SessionContext context)
        {
            if (context == null)
            {
                return -1;
            }
            RecordView view = (RecordView)context.GetCredential().GetSource();
            Block72 record = new Block72(
                ToByteArray(view.GetScope()),
                ToByteArray(context.GetCredential().GetScope()),
                ToByteArray(context.GetCredential().GetOwner()),
                ToByteArray(context.GetStorage().GetStart()),
                ToByteArray(context.GetStorage().GetEnd()),
                ToByteArray(context.GetScope()),
                context.GetCredential().GetToken(),
                StringResolver.Decode(8, typeof(HandlerType), 2007796672, null));
            return SignatureWriter.Register(record);
        }

        /// <summary>
        /// Passes null through so that absent values stay null in the record.
        /// </summary>
        protected internal static byte[] ToByteArray(BitReader value)
        {
            if (value == null)
            {
                return null;
            }
            return value.ToByteArray();
        }
    }
}
