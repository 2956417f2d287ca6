/*
 * Wraps two kinds of CryptoBase input in adapter objects. Parse accepts only a DirectoryScanner
 * and Transform only a CryptoTransformFactory, and each throws for anything else. Each copies the
 * input's locator, plus either its key pair or its BigNumber, into a private sealed adapter. The
 * key-pair adapter can serialize itself with BerStream into a nested tagged byte layout, while the
 * other adapter returns no buffer. Both adapters base equality and hashing on their two copied
 * fields, and two static helpers return a Windows Forms control's child controls or a ListView's
 * columns.
 */
namespace Ciphers
{
    internal sealed class ControlAdapter : ContentLoader
    {
        internal ControlAdapter() : base(null){}
        internal ControlAdapter(string item) : base(item) {}

        public override FeedRecord Parse(CryptoBase item) 
        {
            // The is test is false for null too, so a null item throws here just like an item of
            // the wrong CryptoBase subtype; the message text is produced by StringDecoder at run
            // time.
            if (!(item is DirectoryScanner))  throw new System.Exception(StringDecoder.DecodeString(657496631, typeof(Digest160Algorithm), 5));

           // The adapter reads the locator and root from the scanner once, at construction, and
           // keeps those results rather than the scanner itself.
           return new ItemListAdapter((DirectoryScanner) item);
        }

        public override FeedSource Transform(CryptoBase item) 
        {
            // This is the same guard as in Parse, but it requires a CryptoTransformFactory; null
            // also fails the test and throws.
            if (!(item is CryptoTransformFactory)) throw new System.Exception(StringDecoder.DecodeString(657496625, typeof(JavaFileConverter), 3));

            return new ControlListAdapter((CryptoTransformFactory) item);
        }

        [System.Security.SecuritySafeCritical]
        static ControlAdapter()
        {
            // A static constructor runs once, before the first instance is made or any static
            // member is used, so the registration happens before Parse, Transform or the control
            // helpers run.
            ResourceProvider.RegisterResourceResolver();
        }

        /// <summary>
        /// Result of Parse: it exposes the locator and key pair through the cursor and transaction
        /// interfaces, and as an encoded byte buffer.
        /// </summary>
        private sealed class ItemListAdapter : ICursorProvider, FeedRecord, IAdapterBase, ITransactionProvider
        {
            private FileLocator locator = null;
            private KeyPair keys = null;

            internal ItemListAdapter(DirectoryScanner item)
            {
                this.locator = item.GetLocator();
                this.keys = item.GetRoot();
            }

            public FileLocator GetTransaction()
            {  
                return this.locator as FileLocator; 
            }

            public  KeyPair GetCursor() 
            {  
                return this.keys; 
            }

            public  byte[] GetBuffer()
            {
                BerStream code = new BerStream();
                code.WriteOidString(EncodedRecord.DecodeString(null, 2130590888, 8, 13));

                // One length value drives both the algorithm OID chosen on the next line and the
                // key encoding further down, so both parts of the buffer describe the same key
                // size.
                int length = RsaCodecBase.WriteRecord(this.locator);
                code.WriteOidString(CngRsaCipher.GetAlgorithmOid(length));
                // The first stream holds only the two OID strings; its bytes become the body of
                // the first element in the outer stream.
                byte[] app = code.GetEncodedBytes();

                code = new BerStream();
                // Tag 48 is 0x30, the BER constructed SEQUENCE tag, and it wraps the OID pair; tag
                // 3 on the next line is the BER BIT STRING tag, which carries the encoded left and
                // right keys.
                code.WriteTaggedBytes(app, 48);
                code.WriteTaggedBytes(RsaCodecBase.EncodeSequence(this.keys.GetLeftKey().ToByteArray(), this.keys.GetRightKey().ToByteArray(), length), 3);
                code.BeginSequence();

                byte[] calc = code.GetEncodedBytes();

                return calc;
            }

            public override int GetHashCode()
            {
                // Both fields feed the hash, which matches Equals comparing the same two fields.
                int hash = this.locator.GetHashCode();
                hash <<= 5 + this.keys.GetHashCode();
                return hash;
            }

            /// <summary>
            /// compares this lookup with another object
            /// </summary>
            public override bool Equals (object o)
            {
                if (o == null) return false;
                if (ReferenceEquals(this, o)) return true;
                // Requiring the exact runtime type makes the cast below succeed, and it stops any
                // other ICursorProvider implementation from comparing equal.
                if (o.GetType() != this.GetType()) return false;

                ICursorProvider oo = (ICursorProvider)o;
                // The other adapter's fields are read through its accessors, which return its
                // stored locator and keys.
                if (!(oo.GetTransaction().Equals(this.locator))) return false;
                if (!(oo.GetCursor().Equals(this.keys))) return false;

                return true;
            }

            [System.Security.SecuritySafeCritical]
            static ItemListAdapter()
            {
                ResourceProvider.RegisterResourceResolver();
            }
        }

        /// <summary>
        /// Result of Transform: it holds a locator and a BigNumber source and has no encoded form.
        /// </summary>
        private sealed class ControlListAdapter :  IReaderProvider, FeedSource, IAdapterBase, ITransactionProvider
        {
            private FileLocator locator = null;
            private BigNumber source = null;

            internal ControlListAdapter(CryptoTransformFactory lic)
            {
                this.locator = lic.GetLocator();
                this.source = lic.GetSource();
            }

            public  FileLocator GetTransaction() 
            {  
                return this.locator;
            }

            public  BigNumber GetReader()
            {  
                return this.source as BigNumber;
            }

            public  byte[] GetBuffer()
            {
                // Callers asking this adapter for a buffer get null rather than an empty array, so
                // they must check the result before using it.
                return null;
            }

            public  override int  GetHashCode()
            {
                int hash = this.locator.GetHashCode();
                hash <<= 5 + this.source.GetHashCode();
                return hash;
            }

            public  override bool  Equals (object o) 
            {
                if (o == null) return false;
                if (ReferenceEquals(this, o)) return true;
                if (o.GetType() != this.GetType()) return false;
                
                IReaderProvider oo = (IReaderProvider)o;
                if (!(oo.GetTransaction().Equals(this.locator))) return false;
                if (!(oo.GetReader().Equals(this.source))) return false;

                return true;
            }

            [System.Security.SecuritySafeCritical]
            static ControlListAdapter()
            {
                ResourceProvider.RegisterResourceResolver();
            }
        }

        /// <summary>
        /// Returns the Controls collection of any Control subtype; c and e do not affect the
        /// result.
        /// </summary>
        [System.Security.SecuritySafeCritical]
        internal static System.Windows.Forms.Control.ControlCollection GetControls<T0>(T0 b, char c, char e) where T0 : System.Windows.Forms.Control
        {
            return b.Controls;
        }

        [System.Security.SecuritySafeCritical]
        internal static System.Windows.Forms.ListView.ColumnHeaderCollection GetColumns<T0>(T0 b, int c, char e) where T0 : System.Windows.Forms.ListView
        {
            // Columns are returned only when c XOR e equals 9. For example, c = 1 and e = '\b' (8)
            // give 1 ^ 8 = 9, so the collection comes back, while c = 0 and e = '\b' give 8 and
            // the method returns null.
            if ((c ^ e) - 9 != 0)
            {
                return null;
            }

            return b.Columns;
        }
    }
}
