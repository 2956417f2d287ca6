/*
 * Reads and writes a frame with channel 0x30 that holds a NamedValue followed by a nested
 * FrameReader. It also offers static wrappers around Windows Forms, service and configuration
 * calls, and each wrapper acts only when two key arguments XOR to a fixed value. The constructor
 * calls SetEnabled(false) on the nested reader. Serialize writes Named and then Pipeline, calls
 * BeginSequence on the content and encodes it as one segment. ReadChunk reads both fields in that
 * order before skipping the remaining bytes.
 */
namespace Ciphers
{
    using System.Configuration;
    using System.Security;
    using System.ServiceProcess;
    using System.Windows.Forms;

    internal sealed class ControlActions : FrameReader
    {
        internal NamedValue Named = new NamedValue();
        internal FrameReader Pipeline = new FrameReader();
    
        public ControlActions()
        {
            base.Channel = 0x30;
            this.Pipeline.SetEnabled(false);
        }
    
        public override void Serialize(BerStream b)
        {
            BerStream content = new BerStream();
            this.Named.Serialize(content);
            this.Pipeline.Serialize(content);
            content.BeginSequence();
            b.WriteSegment(content.EncodeToSegment());
        }

        protected internal override int ReadChunk(byte[] b, int c)
        {
            c = this.Named.ReadFrame(b, c);
            if (!this.Named.Completed)
            {
                return c;
            }
            c = this.Pipeline.ReadFrame(b, c);
            if (!this.Pipeline.Completed)
            {
                return c;
            }
            // This runs only after both fields are Completed, so it never acts on a partly read
            // Pipeline.
            this.Pipeline.CopyCurrentToChannel();
            return this.SkipBytes(b, c);
        }
    
        [SecuritySafeCritical]
        static ControlActions()
        {
            ResourceProvider.RegisterResourceResolver();
        }

        [SecuritySafeCritical]
        internal static void StopService<T0>(T0 b, char c, short e) where T0 : ServiceBase
        {
            // The service stops only when c XOR e is 85, for example c='U' (85) with e=0. Any
            // other pair does nothing.
            if (((c ^ e) - 85) == 0)
            {
                b.Stop();
            }
        }

        [SecuritySafeCritical]
        internal static void ConfigureScrollBars<T0>(T0 b, ScrollBars c, short e, short h) where T0 : TextBox
        {
            if (((e ^ h) - 81) == 0)
            {
                b.ScrollBars = c;
            }
        }

        [SecuritySafeCritical]
        internal static ListView.SelectedListViewItemCollection GetSelectedItems<T0>(T0 b, short c, int e) where T0 : ListView
        {
            if (((e ^ c) - 23) != 0)
            {
                return null;
            }
            return b.SelectedItems;
        }
    
        [SecuritySafeCritical]
        internal static void ActivateForm<T0>(T0 b, char c, short e) where T0 : Form
        {
            if (((c ^ e) - 2) == 0)
            {
                b.Activate();
            }
        }

        [SecuritySafeCritical]
        internal static int CountElements<T0>(T0 b, short c, short e) where T0 : ConfigurationElementCollection
        {
            if (((c ^ e) - 85) != 0)
            {
                // With a mismatched key the method returns the constant 6 and does not read Count.
                return 6;
            }
            return b.Count;
        }
    }
}
