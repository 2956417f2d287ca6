/*
 * Adds signature settings to ParseOptions and passes messages and progress on to the owner when
 * the owner implements IEdiEventSink; otherwise those calls do nothing. ReadOption handles the
 * signature names itself, returning the stored value on a get and an empty string after a set, and
 * passes any other name to ParseOptions. ResetState restores the defaults and switches the
 * inherited filter to mode 2, so no events are suppressed.
 */
namespace ConnectionProperties
{
    internal sealed class SignatureOptions : ParseOptions
    {
        private int state = 0;

        private int relationship;

        private bool started;

        private SignatureState signature = new SignatureState();

        private StringList names = new StringList();

        private TextBuilder path = new TextBuilder();

        private FileContent content = new FileContent();

        private NodeList items = new NodeList();

        /// <summary>
        /// Set in the constructor body after the base constructors have run, so it is still null
        /// during the resets they perform.
        /// </summary>
        private IEdiEventSink sink = null;

        public SignatureOptions(object owner, object context) : base(owner, context)
        {
            if (owner is IEdiEventSink)
            {
                sink = (IEdiEventSink)owner;
            }
            try
            {
                ResetState();
            }
            catch (EdiException)
            {
            }
            started = false;
        }

        protected internal override string ReadOption(ChannelRequest request)
        {
            // GetNormalizeLineEndings in this class returns the signature ID text.
            if (request.IsNamed("SignatureID") == true)
            {
                if (request.IsSet() == false)
                {
                    return this.GetNormalizeLineEndings();
                }
                this.SetSignatureId(request.GetValue());
            }
            else if (request.IsNamed("SignatureXML") == true)
            {
                if (request.IsSet() == false)
                {
                    return this.GetSignatureXml();
                }
                this.SetSignatureXml(request.GetValue());
            }
            else if (request.IsNamed("KeyInfoXML") == true)
            {
                if (request.IsSet() == false)
                {
                    return signature.keyInfo.xml.GetText();
                }
                signature.keyInfo.xml.Assign(request.GetValue());
            }
            else if (request.IsNamed("KeyName") == true)
            {
                if (request.IsSet() == false)
                {
                    return signature.keyInfo.keyName.GetText();
                }
                signature.keyInfo.keyName.Assign(request.GetValue());
            }
            else if (request.IsNamed("SignatureRelationship") == true)
            {
                if (request.IsSet() == false)
                {
                    return string.Concat(relationship);
                }
                relationship = request.GetIntValue();
            }
            else if (request.IsNamed("SignerCertCount") == true && request.IsSet() == true)
            {
                return string.Concat(signature.keyInfo.signerCerts.Size());
            }
            else if (request.IsNamed("SignerCertEncoded") == true && request.IsSet() == true)
            {
                int index = request.GetIndex();
                // An index outside the certificate list gives an empty string.
                if (index < 0 || index >= signature.keyInfo.signerCerts.Size())
                {
                    return "";
                }
                return signature.keyInfo.signerCerts.Get(index);
            }
            else if (request.IsNamed("WSTrustXMLSig") == true)
            {
                if (request.IsSet() == false)
                {
                    return string.Concat(signature.wsTrustXmlSig);
                }
                signature.wsTrustXmlSig = request.GetBoolValue();
            }
            else
            {
                return base.ReadOption(request);
            }
            return "";
        }

        public override void ForwardProgress(int code, string message)
        {
            if (sink != null)
            {
                sink.ForwardProgress(code, message);
            }
        }

        public void NotifyStatus(string message, bool flag)
        {
            if (sink != null)
            {
                sink.NotifyStatus(message, flag);
            }
        }

        public override void ReportMessage(string message)
        {
            if (sink != null)
            {
                sink.ReportMessage(message);
            }
        }

        public override void ReportProgress(long position, int progress, int step, bool[] cancel)
        {
            if (sink != null)
            {
                sink.ReportProgress(position, progress, step, cancel);
            }
        }

        public string GetNormalizeLineEndings()
        {
            string value = signature.signatureId.GetText();
            return value;
        }

        public string GetSignatureXml()
        {
            string value = signature.signatureXml.GetText();
            return value;
        }

        public void SetSignatureId(string value)
        {
            signature.signatureId.Assign(value);
        }

        public void SetSignatureXml(string value)
        {
            signature.signatureXml.Assign(value);
        }

        /// <summary>
        /// Runs the ParseOptions reset first. The cast to EdiReader is needed because
        /// ParseOptions.SetMode sets the log level; called through EdiReader, SetMode sets the
        /// filter mode to 2, under which IsSuppressed forwards every event. The null checks
        /// recreate any missing helper before it is cleared.
        /// </summary>
        public override void ResetState()
        {
            base.ResetState();
            state = 1;
            relationship = 0;
            if (signature == null)
            {
                signature = new SignatureState();
            }
            if (names == null)
            {
                names = new StringList();
            }
            if (content == null)
            {
                content = new FileContent();
            }
            if (path == null)
            {
                path = new TextBuilder();
            }
            names.RemoveAll();
            content.Reset();
            ((EdiReader)this).SetMode(2);
            signature.Reset();
            signature.SetUriMapper(this.GetUriMapper());
            path.Assign("/");
        }
    }
}
