/*
 * Holds one record's settings: a name, page text, a JavaVector and a CertificateFields block that
 * most accessors read and write. The constructor fills every field with a default, and callers
 * then change single values through the Get/Set pairs. No accessor checks or converts its input,
 * so a null is stored as given. Accessor names differ from the fields they reach, so the mapping
 * noted below is what counts when changing one.
 */
using MelmeTro.core.j2cs;

namespace Ciphers
{
	internal sealed class ConfigStore
	{
        private string name;

        private string pageText;

        private MelmeTro.core.j2cs.JavaVector vector;

        internal static byte[] keyBytes;

        private ScratchBuffers.CertificateFields fields;

        /// <summary>
        /// Several fields share one StringTable entry: Subject, Issuer and pageText use the same
        /// key; Algorithm, Thumbprint, Password and Country share another; name matches Alias, and
        /// Label matches Organization.
        /// </summary>
        internal ConfigStore()
        {
            this.fields = new ScratchBuffers.CertificateFields();
            // The as cast leaves Buffer null if SettingNode.EmptyBuffer is not a byte array.
            this.fields.Buffer = SettingNode.EmptyBuffer as byte[];
            this.fields.Version = 0;
            this.fields.Subject = StringTable.DecodeString(1115147792, 2, null);
            this.fields.Issuer = StringTable.DecodeString(1115147792, 2, null);
            this.fields.Serial = StringTable.DecodeString(1115147802, 8, null);
            this.fields.Algorithm = StringTable.DecodeString(1115147796, 6, null);
            this.fields.Thumbprint = StringTable.DecodeString(1115147796, 6, null);
            this.name = StringTable.DecodeString(1115147793, 3, null);
            this.fields.Alias = StringTable.DecodeString(1115147793, 3, null);
            this.fields.Label = StringTable.DecodeString(1115147795, 1, null);
            this.fields.Password = StringTable.DecodeString(1115147796, 6, null);
            this.fields.Email = StringTable.DecodeString(1115147794, 0, null);
            this.fields.Country = StringTable.DecodeString(1115147796, 6, null);
            this.pageText = StringTable.DecodeString(1115147792, 2, null);
            this.fields.Organization = StringTable.DecodeString(1115147795, 1, null);
            this.fields.IsTrusted = false;
            this.vector = new MelmeTro.core.j2cs.JavaVector();
        }

        /// <summary>
        /// Returns the stored array itself, so a caller's changes to it show up in this store.
        /// </summary>
        public byte[] GetPayload()
        {
            return this.fields.Buffer;
        }

        public void SetPayload(byte[] b)
        {
            // Stores whatever ByteConverter.Duplicate returns for b; a result that is not a byte
            // array becomes null.
            this.fields.Buffer = ByteConverter.Duplicate(b) as byte[];
        }

        /// <summary>
        /// Writes Subject, not Alias; SetHeader is the one that writes Alias.
        /// </summary>
        public void SetAlias(string b)
        {
            this.fields.Subject = b;
        }

        /// <summary>
        /// Title maps to Issuer, Description to Serial, Content to Algorithm and Footer to
        /// Thumbprint.
        /// </summary>
        public string GetTitle()
        {
            return this.fields.Issuer;
        }

        public void SetTitle(string b)
        {
            this.fields.Issuer = b;
        }

        public JavaVector GetVector()
        {
            return this.vector;
        }

        public void SetVector(MelmeTro.core.j2cs.JavaVector b)
        {
            this.vector = b;
        }

        public string GetDescription()
        {
            return this.fields.Serial;
        }

        public void SetDescription(string b)
        {
            this.fields.Serial = b;
        }

        public string GetContent()
        {
            return this.fields.Algorithm;
        }

        public void SetContent(string b)
        {
            this.fields.Algorithm = b;
        }

        public string GetFooter()
        {
            return this.fields.Thumbprint;
        }

        public void SetFooter(string b)
        {
            this.fields.Thumbprint = b;
        }

        /// <summary>
        /// Writes Version, which the constructor sets to 0.
        /// </summary>
        public void SetIndex(int b)
        {
            this.fields.Version = b;
        }

        public string GetName()
        {
            return this.name;
        }

        public void SetName(string b)
        {
            this.name = b;
        }

        public void SetHeader(string b)
        {
            this.fields.Alias = b;
        }

        /// <summary>
        /// Code maps to Label; Note writes Password, Suffix maps to Email, Prefix writes Country
        /// and Tag maps to Organization.
        /// </summary>
        public string GetCode()
        {
            return this.fields.Label;
        }

        public void SetCode(string b)
        {
            this.fields.Label = b;
        }

        public void SetNote(string b)
        {
            this.fields.Password = b;
        }

        public string GetSuffix()
        {
            return this.fields.Email;
        }

        public void SetSuffix(string b)
        {
            this.fields.Email = b;
        }

        public void SetPrefix(string b)
        {
            this.fields.Country = b;
        }

        public string GetTag()
        {
            return this.fields.Organization;
        }

        public void SetTag(string b)
        {
            this.fields.Organization = b;
        }

        public void SetPageText(string b)
        {
            this.pageText = b;
        }

        /// <summary>
        /// Reports IsTrusted, which stays false until SetEnabled passes true.
        /// </summary>
        public bool IsEnabled()
        {
            return this.fields.IsTrusted;
        }

        public void SetEnabled(bool b)
        {
            this.fields.IsTrusted = b;
        }
	}
}
