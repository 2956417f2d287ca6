using System;
using System.Security.Cryptography;
using System.Windows.Forms;
namespace Codec
{   
    internal sealed class ServiceNameReader
    {
        internal string resourceText = StringResolver.Decode(6, typeof(DualKeyBlock), 2007796686, null);
        internal string fallbackText = StringResolver.Decode(2, typeof(IRemoteWriter), 2007796682, null);
        internal CodecHelpers owner = null;
        public ServiceNameReader()
        {
        }
        static ServiceNameReader()
        {
            PacketCodec.RegisterResourceResolver();
        }
    }
    internal sealed class ConfigWrapper
    {
        private string providerName;
        private string serviceKey;
        private string hostLabel;
        private string path;
        private string mode;
        private ChunkDefaults.ChunkState state;
        internal ConfigWrapper()
        {
            this.state = new ChunkDefaults.ChunkState();
            this.state.Data = (byte[])SettingsStore.emptyBytes;
            this.state.Offset = 0;
            this.state.Name = StringResolver.Decode(8, typeof(CipherEncryptor), 2007796672, null);
            this.state.Path = StringResolver.Decode(7, typeof(BlockEncoder), 2007796687, null);
            this.state.Owner = StringResolver.Decode(6, typeof(ConstantLookup), 2007796686, null);
            this.state.Source = StringResolver.Decode(0, typeof(ArcBlockValue), 2007796680, null);
            this.state.Target = StringResolver.Decode(8, typeof(BerCodec), 2007796672, null);
            providerName = StringResolver.Decode(8, typeof(ChunkEncoder2), 2007796672, null);
            this.state.Comment = StringResolver.Decode(7, typeof(SignatureState), 2007796687, null);
            serviceKey = StringResolver.Decode(8, typeof(TeaCore), 2007796672, null);
            hostLabel = StringResolver.Decode(5, typeof(PathHelper.SettingKeyGroup), 2007796685, null);
            this.state.Label = StringResolver.Decode(6, typeof(MelmeTro.core.j2cs.JavaVector), 2007796686, null);
            this.path = StringResolver.Decode(2, typeof(IObservableSource), 2007796682, null);
            mode = StringResolver.Decode(4, typeof(ServiceNameReader), 2007796684, null);
            this.state.Tag = StringResolver.Decode(0, typeof(ErrorFormatter), 2007796680, null);
            this.state.IsComplete = false;
            this.state.Items = new MelmeTro.core.j2cs.JavaVector();
        }
        public byte[] GetPayload()
        {
            return this.state.Data;
        }
        public void SetPayload(byte[] b)
        {
            this.state.Data = DataConverter.CopyBytes(b) as byte[];
        }
        public void SetNotes(string b)
        {
            this.state.Name = b;
        }
        public string GetHostName()
        {
            return this.state.Path;
        }
        public void SetHostName(string b)
        {
            this.state.Path = b;
        }
        public MelmeTro.core.j2cs.JavaVector GetItems()
        {
            return this.state.Items;
        }
        public void SetItems(MelmeTro.core.j2cs.JavaVector b)
        {
            this.state.Items = b;
        }
        public string GetTitle()
        {
            return this.state.Owner;
        }
        public void SetTitle(string b)
        {
            this.state.Owner = b;
        }
        public string GetDescription()
        {
            return this.state.Source;
        }
        public void SetDescription(string b)
        {
            this.state.Source = b;
        }
        public string GetDisplayName()
        {
            return this.state.Target;
        }
        public void SetDisplayName(string b)
        {
            this.state.Target = b;
        }
        public void SetServiceType(int b)
        {
            this.state.Offset = b;
        }
        public string GetProviderName()
        {
            return providerName;
        }
        public void SetProviderName(string b)
        {
            providerName = b;
        }
        public void SetAlias(string b)
        {
            this.state.Comment = b;
        }
        public string GetServiceKey()
        {
            return serviceKey;
        }
        public void SetServiceKey(string b)
        {
            serviceKey = b;
        }
        public void SetHostLabel(string b)
        {
            hostLabel = b;
        }
        public void SetVersion(string b)
        {
            this.state.Label = b;
        }
        public void SetPath(string b)
        {
            this.path = b;
        }
        public string GetUrl()
        {
            return this.state.Tag;
        }
        public void SetUrl(string b)
        {
            this.state.Tag = b;
        }
        public void SetMode(string b)
        {
            mode = b;
        }
        public bool IsEnabled()
        {
            return this.state.IsComplete;
        }
        public void SetEnabled(bool b)
        {
            this.state.IsComplete = b;
        }
        static ConfigWrapper()
        {
            PacketCodec.RegisterResourceResolver();
        }
    }
    internal sealed class SymmetricDecryptor
    {
        public SymmetricDecryptor()
        {
        }
        static SymmetricDecryptor()
        {
            PacketCodec.RegisterResourceResolver();
        }
        internal sealed class DecryptionState
        {
            internal ႼႥ context;
            internal int keySize;
            internal DecryptionState()
            {
            }
        }
    }
    internal sealed class CryptoStubs
    {
        public static byte[] DecryptUnsupported(byte[] b, byte[] c)
        {
            throw new System.Exception(NumberHelper.Ⴅ(9, 1, 1108397273));
        }
        public static byte[] EncryptUnsupported(byte[] b, byte[] c)
        {
            throw new System.Exception(NumberHelper.Ⴅ(11, 7, 1108397279));
        }
        public CryptoStubs()
        {
        }
        static CryptoStubs()
        {
            PacketCodec.RegisterResourceResolver();
        }
    }
    internal sealed class CryptoUtilities
    {
        public CryptoUtilities()
        {
        }
        static CryptoUtilities()
        {
            PacketCodec.RegisterResourceResolver();
        }
    }
}
