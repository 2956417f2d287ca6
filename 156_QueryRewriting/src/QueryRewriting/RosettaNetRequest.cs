/*
 * Builds and posts a RosettaNet business message over HTTP, or writes it to a file, and for RNIF
 * version 1 parses the partner's reply. Two RnifMessageProcessor instances share the work. Most
 * getters and setters forward straight to the request processor, and the response processor is
 * loaded from the transport's reply after sending. Callers set fields, certificates and headers
 * first, then call SendRequest, and afterwards read the raw reply through GetResponseText or
 * GetResponseBytes. ComputeAttributeValue reads or applies named settings against both processors
 * and local flags. The Report methods pass transport events on to the owner when it implements
 * IItemWriter.
 */
using System;

namespace QueryRewriting
{
    // Posts an XML document to a web server or other Internet site.
    internal sealed class RosettaNetRequest : IProviderConnection
    {
        // Constructor.

        public RosettaNetRequest(object owner, object context) : base(owner, context)
        {
            // Both processors are built from the same context. ResetState below uses
            // requestMessage, so these assignments must come before it.
            requestMessage = new RnifMessageProcessor(context);
            responseMessage = new RnifMessageProcessor(context);

            // A PgpException thrown while resetting is swallowed, so construction still completes.
            // Any other exception type still propagates.
            try
            {
                this.ResetState();
            }
            catch (PgpException)
            {
                ;
            }

            // The owner is kept as the event sink only if it implements IItemWriter. Otherwise
            // itemWriter stays null and every Report method below does nothing.
            if (owner is IItemWriter)
            {
                itemWriter = (IItemWriter)owner;
            }
        }

        // properties

        public ObjectList2 GetAttachments()
        {
            // Most accessors from here on hold no state of their own and forward to
            // requestMessage, so they return whatever the request processor currently holds. Only
            // the response type, the RNIF version and three of the certificates are stored on this
            // class.
            ObjectList2 result = requestMessage.GetServiceAttachments();
            return result;
        }
        public string GetMessageId()
        {
            string result = requestMessage.GetServiceContent();
            return result;
        }
        public int GetRetryCount()
        {
            int result = requestMessage.GetEncryptionType();
            return result;
        }
        /// <summary>
        /// Defaults to 0, which SendRequest maps to the "sync" response-type header and to a full
        /// parse with ReadMessage.
        /// </summary>
        public int GetResponseType()
        {
            int result = responseType;
            return result;
        }
        /// <summary>
        /// Defaults to 1. With 1, SendRequest sends the V02.00 headers and parses the reply; with 0
        /// it takes the agent content-type path and leaves the reply unparsed.
        /// </summary>
        public int GetRnifVersion()
        {
            int result = rnifVersion;
            return result;
        }
        public string GetReceiverUrl()
        {
            string result = requestMessage.GetDigestAlgorithm();
            return result;
        }
        /// <summary>
        /// The signing and signer certificates are kept on this class rather than in
        /// requestMessage. SendRequest picks one of them on each call according to useSignerCert.
        /// </summary>
        public Certificate GetSigningCertificate()
        {
            Certificate result = signingCertificate;
            return result;
        }
        /// <summary>
        /// This is also the fallback certificate for the reply when no response certificate has
        /// been set.
        /// </summary>
        public Certificate GetEncryptionCertificate()
        {
            return requestMessage.GetChainCertificate();
        }
        public Certificate GetResponseCertificate()
        {
            Certificate result = responseCertificate;
            return result;
        }
        public Certificate GetSignerCertificate()
        {
            Certificate result = signerCertificate;
            return result;
        }
        public string GetMessageDigest()
        {
            // The hash algorithm value goes through TextUtility.p before being returned, unlike
            // the plain forwarders around it.
            string result = TextUtility.p(requestMessage.GetHashAlgorithm());
            return result;
        }
        public string GetContentId()
        {
            string result = requestMessage.GetPreambleFormatVersion();
            return result;
        }
        public string GetPartnerRoleCode()
        {
            string result = requestMessage.GetPreambleName();
            return result;
        }
        public string GetProcessCode()
        {
            string result = requestMessage.GetPreambleValue();
            return result;
        }
        public string GetSenderDuns()
        {
            string result = requestMessage.GetDeliveryName();
            return result;
        }
        public string GetReceiverDuns()
        {
            string result = requestMessage.GetVersionedSenderId();
            return result;
        }
        public string GetDocumentType()
        {
            string result = requestMessage.GetVersionedReceiverId();
            return result;
        }
        public string GetDocumentVersion()
        {
            string result = requestMessage.GetDeliveryValue();
            return result;
        }
        public string GetPipInstanceId()
        {
            return requestMessage.GetVersionedTimeout();
        }
        public string GetTransactionTimeout()
        {
            return requestMessage.GetDeliveryIdentifier();
        }
        public string GetPipName()
        {
            string result = requestMessage.GetVersionedDeliveryId();
            return result;
        }
        public bool IsResponseRequired()
        {
            bool result = requestMessage.IsDeliveryEnabled();
            return result;
        }
        /// <summary>
        /// Each of these one-line accessors reads a single value from requestMessage and returns it
        /// unchanged.
        /// </summary>
        public string GetAcknowledgeTimeout() { string result = requestMessage.GetServicePayloadId(); return result; }
        public string GetPayloadFormat() { string result = requestMessage.GetServiceBody(); return result; }
        public bool IsSignatureRequired() { bool result = requestMessage.IsServiceSigned(); return result; }
        public string GetSenderContactName() { string result = requestMessage.GetServiceMessageType(); return result; }
        public string GetSenderContactPhone() { string result = requestMessage.GetServiceStatus(); return result; }
        public string GetSenderEmail() { string result = requestMessage.GetServiceReason(); return result; }
        public bool IsEncryptionRequired() { bool result = requestMessage.IsServiceEncrypted(); return result; }
        public string GetReceiverContactName() { string result = requestMessage.GetServiceSignature(); return result; }
        public string GetReceiverContactPhone() { string result = requestMessage.GetServiceTimeLimit(); return result; }
        public string GetReceiverEmail() { string result = requestMessage.GetServiceSourceUri(); return result; }
        public string GetUserName() { string result = requestMessage.GetServiceTargetUri(); return result; }
        public bool IsAuthEnabled() { bool result = requestMessage.IsServiceAcknowledged(); return result; }
        public string GetPassword() { string result = requestMessage.GetServiceMetadata(); return result; }
        public string GetAuthScheme() { string result = requestMessage.GetServiceContentType(); return result; }
        public string GetRequestBody() { string result = requestMessage.GetServiceHash(); return result; }
        public string GetRequestHeaders() { string result = requestMessage.GetServiceCreatedOn(); return result; }
        public string GetTimeToPerform() { string result = requestMessage.GetServiceExpiry(); return result; }
        public string GetTimeToAcknowledge() { string result = requestMessage.GetServiceLocale(); return result; }
        public int GetMaxAttempts() { int result = requestMessage.GetVersionedRetryCount(); return result; }
        public string GetGlobalProcessCode() { string result = requestMessage.GetServiceCorrelationId(); return result; }
        public string GetFromClassificationCode() { string result = requestMessage.GetServiceOriginalId(); return result; }
        public string GetToClassificationCode() { string result = requestMessage.GetServiceReplyTo(); return result; }
        public string GetTransactionCode() { string result = requestMessage.GetServiceRouting(); return result; }
        public ObjectList2 GetTransactionHeaders() { return requestMessage.GetServiceHeaders(); }
        public bool IsDifferentContentType() { bool result = requestMessage.IsServiceTrusted(); return result; }
        public string GetTransactionId() { string result = requestMessage.GetServiceEndpoint(); return result; }
        public string GetSignerCertSubject() { string result = requestMessage.GetServiceCertificateId(); return result; }
        public string GetPostFilePath() { string result = requestMessage.GetServiceCompression(); return result; }

        // methods

        public void SetDocumentName(string value)
        {
            // Setters below, like the getters, forward to requestMessage. Only the response type,
            // RNIF version and certificate setters check their argument here.
            requestMessage.SetServiceContent(value);
        }
        public void SetRetryCount(int value)
        {
            requestMessage.SetEncryptionType(value);
        }
        public void SetResponseType(int value)
        {
            // Only 0 and 1 are accepted. For example, 2 or -1 throws PgpException 3004 and leaves
            // responseType as it was.
            if (value < 0 || value >= 2)
            {
                throw new PgpException(3004, "Invalid response type value.");
            }

            responseType = value;
        }
        public void SetRnifVersion(int value)
        {
            // Uses the same 0-to-1 range as the response type. The check runs before both
            // assignments, so a rejected value changes neither the local field nor requestMessage.
            if (value < 0 || value >= 2)
            {
                throw new PgpException(3004, "Invalid RNIF version value.");
            }

            rnifVersion = value;
            requestMessage.SetRnifVersion(value);
        }
        public void SetMessageId(string value)
        {
            requestMessage.SetDigestName(value);
        }
        public void SetSigningCertificate(Certificate certificate)
        {
            // Null is accepted and clears the certificate. A non-null certificate must pass jB(),
            // or PgpException 10223 is thrown and the previous certificate is kept.
            if (certificate != null && !certificate.jB())
            {
                throw new PgpException(10223, "Certificate must have a private key.");
            }

            signingCertificate = certificate;
        }
        public void SetEncryptionCertificate(Certificate certificate)
        {
            // Unlike the signing certificates, this certificate lives in requestMessage, which is
            // where GetEncryptionCertificate reads it back.
            requestMessage.SetCertificate(certificate);
        }
        public void SetResponseCertificate(Certificate certificate)
        {
            // No check is made here. SendRequest prefers this certificate over the encryption
            // certificate when loading the reply.
            responseCertificate = certificate;
        }
        public void SetSignerCertificate(Certificate certificate)
        {
            // Follows the same rule as SetSigningCertificate: null clears, and a non-null
            // certificate that fails jB() raises 10223. This certificate is the one used when
            // useSignerCert is true, which is the default.
            if (certificate != null && !certificate.jB())
            {
                throw new PgpException(10223, "SignerCert must have a private key.");
            }

            signerCertificate = certificate;
        }
        public void SetReceiverUrl(string value)
        {
            // The argument goes through HttpTransport.F, and that result, not the raw string, is
            // handed to requestMessage.
            requestMessage.SetDigestAlgorithm(HttpTransport.F(value));
        }
        public void SetContentId(string value)
        {
            requestMessage.SetPreambleValue(value);
        }
        public void SetPartnerRoleCode(string value)
        {
            requestMessage.SetPreambleName(value);
        }
        public void SetProcessCode(string value)
        {
            requestMessage.SetPreambleFormat(value);
        }
        public void SetSenderDuns(string value)
        {
            requestMessage.SetDeliveryValue(value);
        }
        public void SetReceiverDuns(string value)
        {
            requestMessage.SetSenderIds(value);
        }
        public void SetDocumentType(string value)
        {
            requestMessage.SetServiceIdentity(value);
        }
        public void SetDocumentVersion(string value)
        {
            requestMessage.SetDeliveryId(value);
        }
        public void SetPipInstanceId(string value)
        {
            requestMessage.SetServiceSender(value);
        }
        public void SetTransactionTimeout(string value)
        {
            requestMessage.SetDeliveryReference(value);
        }
        public void SetPipName(string value)
        {
            requestMessage.SetServiceReceiver(value);
        }
        public void SetResponseRequired(bool value)
        {
            requestMessage.SetDeliveryEnabled(value);
        }
        public void SetAcknowledgeTimeout(string value)
        {
            requestMessage.SetServiceTimestamp(value);
        }
        public void SetPayloadFormat(string value)
        {
            requestMessage.SetServiceBody(value);
        }
        public void SetSignatureRequired(bool value)
        {
            requestMessage.SetServiceSigned(value);
        }
        public void SetSenderContactName(string value)
        {
            requestMessage.SetServiceMessageType(value);
        }
        public void SetSenderContactPhone(string value)
        {
            requestMessage.SetServiceStatus(value);
        }
        public void SetSenderEmail(string value)
        {
            requestMessage.SetServiceReason(value);
        }
        public void SetEncryptionRequired(bool value)
        {
            requestMessage.SetServiceEncrypted(value);
        }
        public void SetReceiverContactName(string value)
        {
            requestMessage.SetServiceSignature(value);
        }
        public void SetReceiverContactPhone(string value)
        {
            requestMessage.SetServiceTimeLimit(value);
        }
        public void SetReceiverEmail(string value)
        {
            requestMessage.SetServiceSourceUri(value);
        }
        public void SetUserName(string value)
        {
            requestMessage.SetServiceTargetUri(value);
        }
        public void SetAuthEnabled(bool value)
        {
            requestMessage.SetServiceAcknowledged(value);
        }
        public void SetPassword(string value)
        {
            requestMessage.SetServiceMetadata(value);
        }
        public void SetAuthScheme(string value)
        {
            requestMessage.SetServiceContentType(value);
        }
        public void SetRequestBody(string value)
        {
            requestMessage.SetServiceHash(value);
        }
        public void SetRequestHeaders(string value)
        {
            requestMessage.SetServiceCreatedOn(value);
        }
        public void SetTimeToPerform(string value)
        {
            requestMessage.SetServiceExpiry(value);
        }
        public void SetTimeToAcknowledge(string value)
        {
            requestMessage.SetServiceLocale(value);
        }
        public void SetMaxAttempts(int value)
        {
            requestMessage.SetVersionedRetryCount(value);
        }
        public void SetGlobalProcessCode(string value)
        {
            requestMessage.SetServiceCorrelationId(value);
        }
        public void SetFromClassificationCode(string value)
        {
            requestMessage.SetServiceOriginalId(value);
        }
        public void SetToClassificationCode(string value)
        {
            requestMessage.SetServiceReplyTo(value);
        }
        public void SetTransactionCode(string value)
        {
            requestMessage.SetServiceRouting(value);
        }
        public void SetDifferentContentType(bool value)
        {
            requestMessage.SetServiceTrusted(value);
        }
        public void SetTransactionId(string value)
        {
            requestMessage.SetServiceEndpoint(value);
        }
        public void SetSignerCertSubject(string value)
        {
            requestMessage.SetServiceCertificateId(value);
        }
        public void SetPostFilePath(string value)
        {
            requestMessage.SetServiceCompression(value);
        }

        /// <summary>
        /// Picks one branch by calling setting.U with each name in turn; the first call that
        /// returns true wins, and if none does, the base implementation supplies the result. Inside
        /// most branches, when setting.k() is true the current value is read into the returned
        /// string. Otherwise a value taken from setting is applied and the starting empty string is
        /// returned. Boolean reads use string concatenation, which yields "True" or "False".
        /// </summary>
        protected internal override string ComputeAttributeValue(ConfigReader setting)
        {
            string value = "";
            // MessageDigest and HTTPStatusLine need both U and k() to be true. If only U holds,
            // evaluation moves on to the later names and can end in the base class.
            if (setting.U("MessageDigest") && setting.k())
            {
                value = StringHelper2.Uz(requestMessage.GetSignature());
            }
            else if (setting.U("PrependMessageWithCRLF"))
            {
                // The whole setting object is handed to the request processor whatever k()
                // returns, and that call's result is returned.
                value = requestMessage.GetMessagePrefix(setting);
            }
            else if (setting.U("HTTPStatusLine") && setting.k())
            {
                value = ID();
            }
            else if (setting.U("ContentIdWithBrackets"))
            {
                if (setting.k())
                {
                    value = "" + requestMessage.GetWrapContentIds();
                }
                else
                {
                    // The same flag goes to both processors, so built requests and parsed replies
                    // keep the same setting.
                    requestMessage.SetWrapContentIds(setting.X());
                    responseMessage.SetWrapContentIds(setting.X());
                }
            }
            else if (setting.U("IncludePrologueAndDTD"))
            {
                if (setting.k())
                {
                    value = "" + requestMessage.IsPreambleEnabled();
                }
                else
                {
                    requestMessage.SetSignatureEnabled(setting.X());
                }
            }
            else if (setting.U("FreeFormTextAttribute"))
            {
                if (setting.k())
                {
                    value = requestMessage.GetServiceName() ?? "";
                }
                else
                {
                    requestMessage.SetServiceName(setting.J());
                }
            }
            else if (setting.U("RequestHeaders"))
            {
                // RequestHeaders and RequestBody are only read. When k() is false the branch still
                // matches, nothing is applied, and "" is returned.
                if (setting.k())
                {
                    value = requestMessage.GetHttpHeaders();
                }
            }
            else if (setting.U("RequestBody"))
            {
                if (setting.k())
                {
                    // Converts, through StringHelper2.Uz, the same GetRawSignature value that
                    // SendRequest passes to NA.
                    value = StringHelper2.Uz(requestMessage.GetRawSignature());
                }
            }
            else if (setting.U("AuthScheme"))
            {
                if (setting.k())
                {
                    // AuthScheme, Password and User work through this object's own inherited
                    // members, not through requestMessage as the SetAuthScheme, SetPassword and
                    // SetUserName methods do.
                    value = "" + this.MH();
                }
                else
                {
                    this.RR(setting.l());
                }
            }
            else if (setting.U("Password"))
            {
                if (setting.k())
                {
                    value = this.Be();
                }
                else
                {
                    this.dno(setting.J());
                }
            }
            else if (setting.U("User"))
            {
                if (setting.k())
                {
                    value = this.Bf();
                }
                else
                {
                    this.dnP(setting.J());
                }
            }
            else if (setting.U("ApplyBase64Encoding"))
            {
                if (setting.k())
                {
                    value = "" + requestMessage.IsContentSigned();
                }
                else
                {
                    requestMessage.SetDetachedSignature(setting.X());
                }
            }
            else if (setting.U("GlobalProcessCode"))
            {
                if (setting.k())
                {
                    // From here to TransactionId, each setting reads through one requestMessage
                    // getter and writes through one setter with the string from setting.J(). These
                    // are separate entry points from the public accessors above.
                    value = requestMessage.GetServiceQualifier();
                }
                else
                {
                    requestMessage.SetServiceQualifier(setting.J());
                }
            }
            else if (setting.U("FromPartnerClassificationCode"))
            {
                if (setting.k())
                {
                    value = requestMessage.GetServiceReceiverDuns();
                }
                else
                {
                    requestMessage.SetServiceProcessCode(setting.J());
                }
            }
            else if (setting.U("ToPartnerClassificationCode"))
            {
                if (setting.k())
                {
                    value = requestMessage.GetServiceTimestamp();
                }
                else
                {
                    requestMessage.SetServiceAction(setting.J());
                }
            }
            else if (setting.U("TimeToAcknowledgeAcceptance"))
            {
                if (setting.k())
                {
                    value = requestMessage.GetServiceInstanceId();
                }
                else
                {
                    requestMessage.SetServiceHeaderValue(setting.J());
                }
            }
            else if (setting.U("TimeToAcknowledgeReceipt"))
            {
                if (setting.k())
                {
                    value = requestMessage.GetServiceVersion();
                }
                else
                {
                    requestMessage.SetServiceRoutingValue(setting.J());
                }
            }
            else if (setting.U("TimeToPerform"))
            {
                if (setting.k())
                {
                    value = requestMessage.GetServiceSenderDuns();
                }
                else
                {
                    requestMessage.SetServiceKeyValue(setting.J());
                }
            }
            else if (setting.U("TransactionCode"))
            {
                if (setting.k())
                {
                    value = requestMessage.GetServiceAction();
                }
                else
                {
                    requestMessage.SetServiceInstanceId(setting.J());
                }
            }
            else if (setting.U("TransactionId"))
            {
                if (setting.k())
                {
                    value = requestMessage.GetServiceProcessCode();
                }
                else
                {
                    requestMessage.SetServiceVersion(setting.J());
                }
            }
            else if (setting.U("AllowDifferentContentType"))
            {
                if (setting.k())
                {
                    // AllowDifferentContentType, RequireEncryption and RequireSignature configure
                    // responseMessage. They therefore affect only how SendRequest parses a reply
                    // under RNIF version 1.
                    value = "" + responseMessage.IsUnsignedResponseAllowed();
                }
                else
                {
                    responseMessage.SetUnsignedResponseAllowed(setting.X());
                }
            }
            else if (setting.U("UseSignerCert"))
            {
                if (setting.k())
                {
                    value = "" + useSignerCert;
                }
                else
                {
                    // Stored locally and read at the start of each SendRequest to choose between
                    // signerCertificate and signingCertificate.
                    useSignerCert = setting.X();
                }
            }
            else if (setting.U("RequireEncryption"))
            {
                if (setting.k())
                {
                    value = "" + responseMessage.IsEncryptionRequired();
                }
                else
                {
                    responseMessage.SetEncryptionRequired(setting.X());
                }
            }
            else if (setting.U("RequireSignature"))
            {
                if (setting.k())
                {
                    value = "" + responseMessage.IsSignatureRequired();
                }
                else
                {
                    responseMessage.SetSignatureRequired(setting.X());
                }
            }
            else if (setting.U("PostToFile"))
            {
                if (setting.k())
                {
                    value = postFilePath;
                }
                else
                {
                    // Setting a path switches SendRequest to the file branch. ResetState clears it
                    // back to null.
                    postFilePath = setting.m();
                }
            }
            else if (setting.U("IncludeHeaders"))
            {
                if (setting.k())
                {
                    // Written out explicitly, giving the same "True"/"False" text as the boolean
                    // branches above.
                    value = includeHeaders ? "True" : "False";
                }
                else
                {
                    includeHeaders = setting.X();
                }
            }
            else
            {
                // Names not handled here go to the base class, and its string is returned as it
                // is.
                value = base.ComputeAttributeValue(setting);
            }

            return value;
        }

		public void AddHeader(string name, string value)
		{
			// headerNames and headerValues are parallel lists. A name already present keeps its
			// position and only the value call at that index runs, so a name is never stored
			// twice. Repeated SendRequest calls therefore do not duplicate the x-RN headers.
			int index = headerNames.IndexOf(name);
			if (index == -1)
			{
				headerNames.Add(name);
				headerValues.Add(value);
			}
			else
			{
				headerValues.I(value, index);
			}
        }

        private string BuildHeaderBlock()
        {
            // Each pair becomes one "name: value" line ending in CRLF, in insertion order. For
            // example, x-RN-Response-Type with value sync yields "x-RN-Response-Type: sync\r\n".
            HeaderWriter writer = new HeaderWriter();

            for (int i = 0; i < headerNames.Count; i++)
            {
                writer.dCL(headerNames[i] + ": " + headerValues[i] + "\r\n");
            }

            string result = writer.W();
            return result;
        }

        public void SendRequest()
        {
            // The choice depends only on the flag. With useSignerCert true, the default,
            // signerCertificate is used even when it is null and signingCertificate is set.
            requestMessage.SetSigningCertificate(useSignerCert ? signerCertificate : signingCertificate);

            // Version 0 sets the agent content type through dnn and adds no headers. Any other
            // value, which SetRnifVersion limits to 1, adds the version and response-type headers
            // through AddHeader.
            switch (rnifVersion)
            {
                case (0):
                    {
                        this.dnn("application/x-rosettanet-agent; version=1.0");
                        break;
                    }
                default:
                    { this.AddHeader("x-RN-Version", "RosettaNet/V02.00");
                      this.AddHeader("x-RN-Response-Type", responseType == 0 ? "sync" : "async"); 
                      break; }
            }

            // The message is built before its headers and raw body are read. The locally added
            // headers come before the processor's own headers in the combined block.
            requestMessage.BuildMessage();
            dnu(BuildHeaderBlock() + requestMessage.GetHttpHeaders());
            NA(requestMessage.GetRawSignature());
            // Clearing the response processor before the exchange keeps a reply from an earlier
            // call out of this one.
            responseMessage.ResetState();

            // With a post file, the request goes to HttpTransport.p together with includeHeaders
            // and the path, and no reply is parsed.
            if (HasPostFile())
            {
                HttpTransport.p(NR("POST"), includeHeaders, null, this.MY(), this.postFilePath);
            }
            else
            {
                base.b(MI());

                // Only RNIF version 1 replies are parsed. For version 0, the raw reply stays
                // available through GetResponseText and GetResponseBytes.
                if (rnifVersion == 1)
                {
                    responseMessage.SetHttpHeaders(IY());
                    responseMessage.SetRawMessage(IK());
                    // The response processor receives signingCertificate whatever useSignerCert
                    // says.
                    responseMessage.SetSigningCertificate(signingCertificate);

                    // The response certificate takes precedence. Without one, the request's
                    // encryption certificate is passed instead.
                    if (responseCertificate != null)
                    {
                        responseMessage.SetEncryptionCertificate(responseCertificate);
                    }
                    else
                    {
                        responseMessage.SetEncryptionCertificate(GetEncryptionCertificate());
                    }
                    try
                    {
                        // Type 0 replies are parsed with true and then read; type 1 replies are
                        // only parsed, with false.
                        if (responseType == 0)
                        {
                            responseMessage.ParseMessage(true);
                            responseMessage.ReadMessage();
                        }
                        else
                        {
                            responseMessage.ParseMessage(false);
                        }
                    }
                    catch (PgpException ex)
                    {
                        // A parse failure is rethrown as a PgpException wrapping the original,
                        // with the text from ex.I() appended after the "Unable to parse response:
                        // " prefix.
                        throw new PgpException(ex, "Unable to parse response: " + ex.I());
                    }
                }
            }
        }

        public string GetResponseText()
        {
            // Returns the same IY() value that SendRequest loads into the response processor.
            string result = IY();
            return result;
        }
        public byte[] GetResponseBytes()
        {
            byte[] result = IK();
            return result;
        }

        /// <summary>
        /// Resets only the request processor, the post file path and includeHeaders, then calls
        /// djf(60). Added headers, certificates, response type, RNIF version and useSignerCert keep
        /// their values.
        /// </summary>
        public override void ResetState()
        {
            requestMessage.ResetState();
            this.postFilePath = null;
            includeHeaders = true;
            this.djf(60);
        }

        private bool HasPostFile()
        {
            // Decides between file output and transport posting in SendRequest. The field starts
            // as null and returns to null on ResetState.
            bool result = !StringHelper2.Ha(this.postFilePath);
            return result;
        }

        public override void ReportWarning(int code, string message)
        {
            // Every Report method is a no-op when the owner does not implement IItemWriter.
            if (itemWriter != null)
            {
                itemWriter.WriteItemCode(code, message);
            }
        }
        public override void ReportError(int code, string message)
        {
            if (itemWriter != null)
            {
                itemWriter.WriteItemTag(code, message);
            }
        }
        public override void ReportFlags(string text, bool[] flags)
        {
            if (itemWriter != null)
            {
                itemWriter.WriteItemFlags(text, flags);
            }
        }
        public override void ReportTransfer(string first, string second, string third, string fourth, string fifth, bool flag)
        {
            // Transfer records have an extra condition: they are forwarded only when Q, read
            // through a CryptoSettings cast of this object, is null.
            if (itemWriter != null && ((CryptoSettings)this).Q == null)
            {
                itemWriter.WriteItemRecord(first, second, third, fourth, fifth, flag);
            }
        }
        public override void ReportChunk(int index, long offset, int length, byte[] data)
        {
            if (itemWriter != null)
            {
                itemWriter.WriteItemBlob(index, offset, length, data);
            }
        }
        public override void ReportText(string text)
        {
            if (itemWriter != null)
            {
                itemWriter.g(text);
            }
        }
        public override void ReportBinary(byte[] data, string first, string second, string third, bool[] flags)
        {
            if (itemWriter != null)
            {
                itemWriter.j(data, first, second, third, flags);
            }
        }
        public override void ReportStatus(int code, string message)
        {
            if (itemWriter != null)
            {
                itemWriter.WriteItemText(code, message);
            }
        }

        // private fields

        private int responseType = 0, rnifVersion = 1;

        /// <summary>
        /// Both are replaced in the constructor. requestMessage holds the outgoing message and most
        /// public properties, and responseMessage is refilled by each SendRequest.
        /// </summary>
        private RnifMessageProcessor requestMessage = null, responseMessage = null;

        /// <summary>
        /// AddHeader keeps these two lists the same length, so the name at index i belongs to the
        /// value at index i.
        /// </summary>
        private ObjectList2 headerNames = new ObjectList2();
        private ObjectList2 headerValues = new ObjectList2();

        /// <summary>
        /// Null means posting over the transport; a path switches SendRequest to file output.
        /// </summary>
        private string postFilePath = null;

        /// <summary>
        /// Used only in the file branch of SendRequest, where it is passed to HttpTransport.p.
        /// </summary>
        private bool includeHeaders = true;

        /// <summary>
        /// Set only in the constructor.
        /// </summary>
        private IItemWriter itemWriter = null;

        /// <summary>
        /// signingCertificate and signerCertificate must pass jB() when non-null.
        /// responseCertificate has no such check.
        /// </summary>
        private Certificate signingCertificate = null, signerCertificate = null, responseCertificate = null;

        /// <summary>
        /// True by default, so signerCertificate is the one used unless the UseSignerCert setting
        /// turns it off.
        /// </summary>
        private bool useSignerCert = true;
    }
}
