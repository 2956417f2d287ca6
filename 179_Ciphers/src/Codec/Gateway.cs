using System;
using System.Text;
using System.ServiceProcess;

namespace Codec
{
    internal sealed class CertificateHelper : TransferWorker
    {
        public CertificateHelper()
        {
        }

        /// <summary>
        /// Returns the raw encoded certificate only when key XOR salt equals 57, for example key 57
        /// with salt 0, or key 59 with salt 2. Any other pair yields null.
        /// </summary>
        internal static byte[] GetCertificateBytes<T0>(T0 certificate, int key, short salt) where T0 : System.Security.Cryptography.X509Certificates.X509Certificate2
        {
            if (((key ^ salt) - 57) != 0)
            {
                return null;
            }
            return certificate.RawData;
        }

        internal static nint FindCertificate<T0>(nint certStore, T0 name, byte[] data, bool option, int key, int salt) where T0 : class
        {
            // When key XOR salt is not 47, the store handle is returned unchanged instead of a
            // search result. Callers cannot tell that apart from a found certificate by type
            // alone.
            if (((key ^ salt) - 47) != 0)
            {
                return certStore;
            }
            // The name is cast to string, so a T0 that is not a string throws InvalidCastException
            // here.
            return nsoftware.Sys.Internal.Public.CertLib.FindCert(certStore, (string)(object)name, data, option);
        }

        static CertificateHelper()
        {
            // Each codec type registers the resource resolver from its static constructor, so it
            // is in place before first use.
            PacketCodec.RegisterResourceResolver();
        }
    }

    internal sealed class ServiceInstallSequence : BufferedDecoder
    {
        public ServiceInstallSequence()
        {
            // 49 is the BER SET tag. The pending entries are wrapped as a set of CertificateHelper
            // elements.
            outputOffset = 49;
        }

        public override void WriteTo(BerCodec target)
        {
            BerCodec codec = new BerCodec();
            // Every pending entry must be a CertificateHelper. One entry of another type aborts
            // the whole write with error 222, and the target is left untouched because the body is
            // still only in the scratch codec.
            for (int index = 0; index < Pending.Size(); index++)
            {
                if (!(Pending.Get(index) is CertificateHelper))
                {
                    throw new DecodeException(222, ErrorFormatter.Format(12, 1143079799, null, 3));
                }
                ((CertificateHelper)Pending.Get(index)).WriteTo(codec);
            }
            codec.WriteTag(outputOffset);
            target.WriteEncoded(codec.ReadHeader());
        }

        /// <summary>
        /// Each element decoded from the set becomes a fresh CertificateHelper.
        /// </summary>
        protected internal override Base64Decoder CreateChunk()
        {
            return new CertificateHelper();
        }

        static ServiceInstallSequence()
        {
            PacketCodec.RegisterResourceResolver();
        }

        internal sealed class Components
        {
            internal System.ServiceProcess.ServiceProcessInstaller ServiceProcessInstaller;

            internal System.ServiceProcess.ServiceInstaller ServiceInstaller;

            internal Components()
            {
            }
        }
    }

    internal sealed class CachedKeyHolder : RawBytesValue
    {
        /// <summary>
        /// This is static and shared by every instance and thread, with no locking shown.
        /// </summary>
        internal static byte[] CachedData;

        public CachedKeyHolder()
        {
        }
    }

    internal sealed class SetupWizardPage : Base64Decoder
    {
        internal ConnectionPool Accounts;

        internal CompositeHandler Services;

        internal CertificateHelper Certificates;

        internal ListViewItemLoader PrimaryOptions;

        internal TransferWorker SecondaryCertificates;

        internal CachedKeyHolder TertiaryKeys;

        internal FinalDecoder BackupOptions;

        private ByteTransformerBase.StatusFlags status;

        public SetupWizardPage()
        {
            status = new ByteTransformerBase.StatusFlags();
            Accounts = new ConnectionPool();
            Services = new CompositeHandler();
            Certificates = new CertificateHelper();
            PrimaryOptions = new ListViewItemLoader();
            SecondaryCertificates = new CertificateHelper();
            TertiaryKeys = new CachedKeyHolder();
            BackupOptions = new FinalDecoder();
            // Both latches start cleared, so the first decode pass probes the optional tags.
            status.IsLocked = false;
            status.IsActive = false;
            outputOffset = 48;
            // Optional parts start absent. A page built in code writes neither until it is marked
            // ready.
            PrimaryOptions.SetReadyState(false);
            BackupOptions.SetReadyState(false);
            PrimaryOptions.outputOffset = 160;
            BackupOptions.outputOffset = 161;
        }

        /// <summary>
        /// The write order must mirror the decode order. The optional parts are written only when
        /// ready, and their tags are reset to 160 and 161 just before writing.
        /// </summary>
        public override void WriteTo(BerCodec target)
        {
            BerCodec codec = new BerCodec();
            Accounts.WriteTo(codec);
            Services.WriteTo(codec);
            Certificates.WriteTo(codec);
            if (PrimaryOptions.GetReadyState())
            {
                PrimaryOptions.SetOutputOffset(160);
                PrimaryOptions.WriteTo(codec);
            }
            SecondaryCertificates.WriteTo(codec);
            TertiaryKeys.WriteTo(codec);
            if (BackupOptions.GetReadyState())
            {
                BackupOptions.SetOutputOffset(161);
                BackupOptions.WriteTo(codec);
            }
            // Children are encoded into a scratch codec first, so the outer tag (48, a BER
            // SEQUENCE) can wrap the finished body.
            codec.WriteTag(outputOffset);
            target.WriteEncoded(codec.ReadHeader());
        }

        /// <summary>
        /// Fields decode in fixed order: accounts, services, certificates, optional [0], secondary
        /// certificates, keys, optional [1]. Each required field must report complete before the
        /// next is touched. Otherwise the current offset is returned so decoding can resume from
        /// it.
        /// </summary>
        protected internal override int DecodeTail(byte[] buffer, int offset)
        {
            offset = Accounts.DecodeBytes(buffer, offset);
            if (!Accounts.isComplete)
            {
                return offset;
            }
            offset = Services.DecodeBytes(buffer, offset);
            if (!Services.isComplete)
            {
                return offset;
            }
            offset = Certificates.DecodeBytes(buffer, offset);
            if (!Certificates.isComplete)
            {
                return offset;
            }
            // The [0] check runs once per page. If the buffer ends here, the check is deferred, so
            // a call that brings more bytes can still make it.
            if (!status.IsLocked)
            {
                if (offset >= buffer.Length)
                {
                    return offset;
                }
                EnableFirstOption(buffer, offset);
            }
            if (PrimaryOptions.GetReadyState())
            {
                offset = PrimaryOptions.DecodeBytes(buffer, offset);
            }
            offset = SecondaryCertificates.DecodeBytes(buffer, offset);
            if (!SecondaryCertificates.isComplete)
            {
                return offset;
            }
            offset = TertiaryKeys.DecodeBytes(buffer, offset);
            if (!TertiaryKeys.isComplete)
            {
                return offset;
            }
            // The trailing [1] field is optional and may be left off entirely, so its tag byte is
            // probed only when bytes remain.
            if (offset < buffer.Length)
            {
                if (!status.IsActive)
                {
                    EnableSecondOption(buffer, offset);
                }
                if (BackupOptions.GetReadyState())
                {
                    offset = BackupOptions.DecodeBytes(buffer, offset);
                }
            }
            offset = DecodeGroup(buffer, offset);
            return offset;
        }

        protected internal void EnableFirstOption(byte[] buffer, int offset)
        {
            // The optional field is taken only when the next byte is exactly 160, the BER context
            // tag [0] with the constructed bit set. Any other byte leaves the field absent and
            // decoding continues with the secondary certificates.
            if (ReadUnsignedByte(buffer, offset) == 160)
            {
                PrimaryOptions.SetReadyState(true);
            }
            else
            {
                PrimaryOptions.SetReadyState(false);
            }
            // Latching the decision means a later call resumes with the same choice instead of
            // re-reading the byte at a shifted offset.
            status.IsLocked = true;
        }

        protected internal void EnableSecondOption(byte[] buffer, int offset)
        {
            if ((ReadUnsignedByte(buffer, offset) & 160) == 160)
            {
                BackupOptions.SetReadyState(true);
            }
            else
            {
                BackupOptions.SetReadyState(false);
            }
            status.IsActive = true;
        }

        static SetupWizardPage()
        {
            PacketCodec.RegisterResourceResolver();
        }

        internal static void ConfigureAccount<T0>(T0 installer, System.ServiceProcess.ServiceAccount account, int key, short salt) where T0 : System.ServiceProcess.ServiceProcessInstaller
        {
            // The account is set only when salt XOR key equals 107. Otherwise the installer keeps
            // its current account, with no error.
            if (((salt ^ key) - 107) == 0)
            {
                installer.Account = account;
            }
        }

        internal static System.Text.Encoding GetEncoding(char key, short salt)
        {
            // ASCII is returned only when key XOR salt equals 71, and null otherwise. Callers must
            // handle null.
            if (((key ^ salt) - 71) != 0)
            {
                return null;
            }
            return System.Text.Encoding.ASCII;
        }

        internal static void ConfigureGroupBox<T0>(T0 groupBox, bool tabStop, short key, short salt) where T0 : System.Windows.Forms.GroupBox
        {
            // TabStop changes only for the pair whose XOR is 27. Other pairs are ignored silently.
            if (((key ^ salt) - 27) == 0)
            {
                groupBox.TabStop = tabStop;
            }
        }

        internal static void ConfigureNumericUpDown<T0>(T0 upDown, decimal value, short key, short salt) where T0 : System.Windows.Forms.NumericUpDown
        {
            // The selector picks the property. 0 sets Value and 1 sets Maximum, so a key of 43
            // with salt 0 sets Value, and key 42 with salt 0 sets Maximum. Any other result does
            // nothing. Setting Value outside the current Minimum–Maximum range throws
            // ArgumentOutOfRangeException.
            int selector = (salt ^ key) - 43;
            if (selector == 0)
            {
                upDown.Value = value;
            }
            else if (selector == 1)
            {
                upDown.Maximum = value;
            }
        }

        internal static string GetPublicKeyAlgorithmName(nint certificate, short key, int salt)
        {
            // The lookup runs only when salt XOR key equals 39. Otherwise null is returned without
            // touching the certificate handle.
            if (((salt ^ key) - 39) != 0)
            {
                return null;
            }
            System.IComparable algorithm = nsoftware.Sys.Internal.Public.CertLib.GetPublicKeyAlgorithm(certificate);
            // A result that is not a string also comes back as null.
            return algorithm as string;
        }

        internal sealed class SetupFormControls
        {
            internal System.Windows.Forms.ToolStrip ToolBar;

            internal System.Windows.Forms.ToolStripSeparator ToolBarSeparator;

            internal System.Windows.Forms.ToolStripButton ToolBarButton;

            internal System.Windows.Forms.TabPage SetupTabPage;

            internal System.Windows.Forms.GroupBox OptionsGroupBox;

            internal System.Windows.Forms.CheckBox EnableCheckBox;

            internal System.Windows.Forms.Label StatusLabel;

            internal System.Windows.Forms.RadioButton SelectRadioButton;

            internal System.Windows.Forms.GroupBox ServiceGroupBox;

            internal System.Windows.Forms.TextBox PathTextBox;

            internal System.Windows.Forms.CheckBox ServiceCheckBox;

            internal System.Windows.Forms.Label DescriptionLabel;

            internal System.Windows.Forms.Label InfoLabel;

            internal System.Windows.Forms.Button ActionButton;

            internal System.Windows.Forms.MenuItem MenuItem1;

            internal System.Windows.Forms.MenuItem MenuItem2;

            internal System.Windows.Forms.MenuItem MenuItem3;

            internal System.Windows.Forms.MenuItem MenuItem4;

            internal System.Windows.Forms.MenuItem MenuItem5;

            internal System.Windows.Forms.MenuItem MenuItem6;

            internal System.Windows.Forms.MenuItem MenuItem7;

            internal System.Windows.Forms.MenuItem MenuItem8;

            internal System.Windows.Forms.MenuItem MenuItem9;

            internal System.Windows.Forms.Button SecondaryButton;

            internal System.Windows.Forms.NumericUpDown ValueUpDown;

            internal System.Windows.Forms.TextBox ValueTextBox;

            internal System.Windows.Forms.Label ValueLabel;

            internal System.Windows.Forms.Label UnitLabel;

            internal System.Windows.Forms.CheckBox OptionCheckBox;

            internal System.Windows.Forms.Timer RefreshTimer;

            internal string[] Lines;

            internal ButtonBinding Binding;

            internal bool IsEnabledA;

            internal bool IsEnabledB;

            internal bool IsEnabledC;

            internal System.Windows.Forms.ToolStripMenuItem ContextMenuItem;

            internal System.Windows.Forms.TabPage AccountTabPage;

            internal System.Windows.Forms.GroupBox AccountGroupBox;

            internal System.Windows.Forms.CheckBox AccountCheckBox;

            internal System.Windows.Forms.Button BrowseButton;

            internal System.Windows.Forms.ComboBox AccountComboBox;

            internal System.Windows.Forms.TextBox PasswordTextBox;

            internal System.Windows.Forms.TextBox HostTextBox;

            internal System.Windows.Forms.Button TestButton;

            internal System.Windows.Forms.TextBox DomainTextBox;

            internal System.Windows.Forms.Label DomainLabel;

            internal System.Windows.Forms.TextBox NameTextBox;

            internal System.Windows.Forms.Label NameLabel;

            internal System.Windows.Forms.Label PasswordLabel;

            internal System.Windows.Forms.NumericUpDown RetryCount;

            internal System.Windows.Forms.Label HostLabel;

            internal System.Windows.Forms.Label RetryLabel;

            internal System.Windows.Forms.Label AccountLabel;

            internal System.Windows.Forms.ToolTip ToolTip;

            internal SetupFormControls()
            {
            }
        }
    }

    internal sealed class ServiceAccountStep : BufferedDecoder
    {
        public ServiceAccountStep()
        {
            outputOffset = 49;
        }

        public override void WriteTo(BerCodec target)
        {
            BerCodec codec = new BerCodec();
            // Same rule as the certificate set: only SetupWizardPage entries may be written, and
            // any other type throws before the target is written.
            for (int index = 0; index < Pending.Size(); index++)
            {
                if (!(Pending.Get(index) is SetupWizardPage))
                {
                    throw new DecodeException(222, ErrorFormatter.Format(8, 1143079757, null, 0));
                }
                ((SetupWizardPage)Pending.Get(index)).WriteTo(codec);
            }
            codec.WriteTag(outputOffset);
            target.WriteEncoded(codec.ReadHeader());
        }

        protected internal override Base64Decoder CreateChunk()
        {
            return new SetupWizardPage();
        }

        static ServiceAccountStep()
        {
            PacketCodec.RegisterResourceResolver();
        }

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct ChecksumBlock
        {
            internal uint[] Words;
        }
    }
}
