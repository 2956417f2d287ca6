/*
 * Parses a byte array with BerCodec into a two-field RecordStore, stepping through optional layers
 * chosen by flag bits. It also holds small helpers for service installers, controls and
 * certificate stores, plus a holder for an impersonation context.
 */
namespace Codec
{
    internal sealed class ChunkReader : RecordStore
    {
        public ChunkReader(byte[] data, string name)
        {
            BerCodec reader = new BerCodec(data);
            byte[] value = null;
            try
            {
                reader.Compact();
                value = reader.ReadAllBytes();
            }
            catch (System.Exception)
            {
                System.Collections.Generic.IEnumerable<char> message = CollectionVisitor.DecodeString(1539194018, 9, 1, '\u0005');
                throw new DecodeException(280, (string)(object)message);
            }
            // With bit 16 set, the first block is read as an OID and a null, and the following
            // block replaces value.
            if ((reader.ReadCurrentByte() & 16) == 16)
            {
                BerCodec algorithm = new BerCodec(value);
                algorithm.ReadOid();
                algorithm.ReadNull();
                value = reader.ReadAllBytes();
            }
            // Both bits 1 and 2 must be set. The leading byte of value is dropped and the
            // remaining Length - 1 bytes are parsed as a new BerCodec. An empty value makes
            // value[0] throw outside any try block.
            if ((reader.ReadCurrentByte() & 3) == 3)
            {
                int unusedBits = value[0];
                reader = new BerCodec(DataConverter.ReadRange(value, 1, value.Length - 1));
                reader.Compact();
                value = reader.ReadAllBytes();
            }
            // After the swap above, this tests the inner reader's current byte.
            if ((reader.ReadCurrentByte() & 2) != 2)
            {
                System.Collections.Generic.IEnumerable<char> message = NumberHelper.Ⴅ(14, 8, 1108397341);
                throw new DecodeException(280, (object)message as string);
            }
            try
            {
                // Header comes from value and Body from the next block, in that order.
                Header = new BitReader(1, value);
                Body = new BitReader(1, reader.ReadAllBytes());
            }
            catch (System.Exception)
            {
                System.Collections.Generic.IEnumerable<char> message = CollectionVisitor.DecodeString(1539194027, 11, 8, 'D');
                throw new DecodeException(280, (string)(object)message);
            }
            Initialize(name);
        }


        static ChunkReader() => PacketCodec.RegisterResourceResolver();


        internal static void ApplyServiceDependencies<T>(T installer, string[] dependencies, short tag1, short tag2) where T : System.ServiceProcess.ServiceInstaller
        {
            // The array is assigned as given.
            installer.ServicesDependedOn = dependencies;
        }


        internal static void RefreshControl<T>(T control, char tag1, char tag2) where T : System.Windows.Forms.Control
        {
            // This queues a repaint; it does not paint at once.
            control.Invalidate();
        }


        internal static void RemoveCertificates(System.IntPtr store, char tag1, char tag2)
        {
            nsoftware.Sys.Internal.Public.CertLib.DeleteCertificatesFromStore(store);
        }


        internal sealed class ImpersonationHolder
        {
            /// <summary>
            /// Stays null until code assigns it.
            /// </summary>
            internal System.Security.Principal.WindowsImpersonationContext ImpersonationContext;

            internal ImpersonationHolder()
            {
            }
        }
    }
}
