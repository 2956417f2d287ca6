/*
 * Holds the settings of an XML signature and of its key information as public fields that callers
 * read and write directly. SignatureSettings owns a KeyInfoSettings object. Both constructors call
 * QAr, so a new object starts in the reset state with Modified false.
 */
namespace owo240q
{
    /// <summary>
    /// Key information settings.
    /// </summary>
    internal sealed class KeyInfoSettings : Gap
    {
        /// <summary>
        /// No code in this file ever sets Modified to true; the reset paths only set it back to
        /// false.
        /// </summary>
        public bool Modified;
        public GOi Name = new GOi();
        public GOi Type = new GOi();
        public GOi Id = new GOi();
        public GOi Uri = new GOi();
        public GOi Value = new GOi();
        public GOi Subject = new GOi();
        public GOi Issuer = new GOi();
        public GOi SerialNumber = new GOi();
        public GOi Extra = new GOi();
        public Oki Certificate = new Oki();

        public KeyInfoSettings()
        {
            QAr();
        }

        public override void QAr()
        {
            Name.R();
            Type.R();
            Id.R();
            Uri.R();
            Value.R();
            Subject.R();
            Issuer.R();
            SerialNumber.R();
            Certificate.E();
            Modified = false;
        }
    }

    /// <summary>
    /// Signature settings.
    /// </summary>
    internal sealed class SignatureSettings : Gap
    {
        public bool Modified;
        public GOi Id = new GOi();
        public GOi CanonicalizationMethod = new GOi();
        public GOi SignatureMethod = new GOi();
        public GOi Value = new GOi();
        public GOi Text = new GOi();
        public GOi Extra = new GOi();
        public NhN References = new NhN();
        public KeyInfoSettings KeyInfo = new KeyInfoSettings();

        public SignatureSettings()
        {
            QAr();
        }

        public override void QAr()
        {
            Reset(false);
        }

        /// <summary>
        /// CanonicalizationMethod and SignatureMethod are set back to C14N and RSA-SHA1 rather than
        /// emptied. With keepKeyInfo true, the key information, certificate included, survives
        /// while everything else is reset; QAr passes false.
        /// </summary>
        public void Reset(bool keepKeyInfo)
        {
            Id.R();
            CanonicalizationMethod.a("C14N");
            SignatureMethod.a("RSA-SHA1");
            Value.R();
            Text.R();
            References.Clear();
            Extra.R();
            if (!keepKeyInfo)
            {
                KeyInfo.QAr();
            }
            Modified = false;
        }
    }
}
