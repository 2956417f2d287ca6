/*
 * Drives the sending side of a SOAP message exchange. Send, SendReceipt and IncludeX509Certificate
 * each build a SoapSecurityMessage through R and hand it to Post. Unless post-to-file output is
 * configured, each then reads the reply from the connection and checks it for errors. Post writes
 * the MIME headers, takes the body either from the message directly or from a temporary copy, and
 * sends it through ddB or through HttpTransport.p. GetPropertyByName maps named settings onto
 * fields and base members, and setting ResponseFile replays a stored response through
 * ProcessResponse. Group and event callbacks are copied to an IDataWriter when the constructor's
 * writer implements one.
 */
using System;
using System.IO;
using System.Xml;


namespace QueryRewriting
{
	internal sealed class As4Client:As4EdiComponent
	{
		/// <summary>
		/// Set only when the constructor's writer implements IDataWriter and null otherwise; every
		/// forwarding callback below checks it before use.
		/// </summary>
		private IDataWriter dataWriter = null;

		/// <summary>
		/// Target handed to HttpTransport.p in Post. When HasPostToFile returns true, Send,
		/// SendReceipt and IncludeX509Certificate return right after posting without reading a
		/// reply.
		/// </summary>
		private string postToFile = null;
		/// <summary>
		/// Passed to HttpTransport.p together with postToFile. It is read and set through the
		/// IncludeHeaders property, which reports it as "True" or "False".
		/// </summary>
		private bool includeHeaders = true;

		/// <summary>
		/// Filled by Post from Ne("POST") before the message's MIME parts are loaded. The
		/// MessageHeaders property can read it but not set it.
		/// </summary>
		private string messageHeaders = null;
		private string responseFile = null;
		/// <summary>
		/// Header text for a stored response. When ResponseFile is set and StringHelper2.Ha returns
		/// true for this field, the text is rebuilt from the file's leading lines.
		/// </summary>
		private string responseHeaders = null;
	    public As4Client(object writer, object context):base("AS4Client", writer, context)
	    {
	        // The writer is kept as dataWriter only when it implements IDataWriter; any other
	        // object is still passed to the base constructor unchanged.
	        var flag = !(writer is IDataWriter);
	        if (!flag)
	        {
	            dataWriter = (IDataWriter) writer;
	        }
	    }

		protected internal override ReceiptInfo BuildReceipt(DavXmlReader reader, XmlElement element, int start, int count)
		{
		    // Keeps the base result in receipt as well as returning it, so SendReceipt and
		    // IncludeX509Certificate later take their c() and U() arguments from it.
		    receipt = base.BuildReceipt(reader, element, start, count);
		    ReceiptInfo result = receipt;
            
		    return result;
		}
        /// <summary>
		/// Sends request to a remote URI and waits for a response.
        /// </summary>
		public void Send()
		{
            ResetStateOnReceive();
			SoapSecurityMessage message;
            // Posting needs the connection's MI value. When StringHelper2.Ha returns true for it,
            // the call fails with code 1211 before any message is built.
            var flag = !StringHelper2.Ha(((IProviderConnection) this).MI());

		    if (!flag)
		    {
		        J(0, "URL is required.");
		        throw new PgpException(1211, "URL is required.");
		    }
            // Cleared so the block after Post can fall back to messageId: if StringHelper2.Ha
            // still returns true for originalMessageId after SetOriginalSoapMessage, messageId is
            // copied into it.
            originalMessageId = "";

		    receipt.N();
		    // parseStage is zeroed before the message is built and posted, so the check after
		    // SendSoapMessage sees only stages set from here on.
		    parseStage = 0;

            // Built from refToMessageId, empty receipt fields and the flags false and true.
            // SendReceipt and IncludeX509Certificate pass the receipt's values instead.
            message = R(refToMessageId, "", "", false, true);

			try
			{
			    // Errors from Post pass straight out of this try. Only the inner block that
			    // records the sent message is rewrapped, as code 1206.
			    this.Post(message);


			    try
			    {
			        SetOriginalSoapMessage(message.Xa());

					flag = !StringHelper2.Ha(originalMessageId);

					if (!flag)
					{
						originalMessageId = messageId;
					}
				}
				catch (Exception e)
				{
                    J(0, "Could not build user message.");
                    throw new PgpException(1206, "Could not build user message.");
				}
			}
			finally
			{
                // Runs on success and on failure, so the message's state is reset even when Post
                // throws.
                flag = message == null;
				if (!flag)
				{
					message.ResetState();
				}
			}
            // With post-to-file output there is no live reply, so the method ends here without
            // reading, parsing or validating anything.
            flag = !HasPostToFile();
	        if (!flag)
	        {
	            return;
	        }
	        // The reply comes from the connection. Its input bytes become the input stream and its
	        // pull reference text is stored through SetPropertyValue, both before SendSoapMessage
	        // runs.
	        inputStream = new CmsContentInfo(((IProviderConnection) this).GetInputMessageId());
	        SetPropertyValue(((IProviderConnection) this).GetPullReference());
	        SendSoapMessage();
	        // ParseMessage runs only if parseStage is 1 at this point; any other stage goes
	        // straight to the error check.
	        flag = !(parseStage == 1);
        	if (!flag)
        	{
			    ParseMessage();
        	}
            // Here ThrowReceiveErrors takes its id from MR(), whereas SendReceipt passes
            // receiptMessageId and ProcessResponse passes GetPullMessageIdValue(). ValidateReceipt
            // runs only on this path.
            this.ThrowReceiveErrors(MR());
		    this.ValidateReceipt(this.receiptInfo);
		}
        /// <summary>
		/// Sends a response to the destination specified previously.
        /// </summary>
		public void IncludeX509Certificate()
		{
            ResetStateOnReceive();
			SoapSecurityMessage message;
			// receipt.N() is called only when receipt and receiptInfo are the same object; Send
			// calls it in every case.
			var flag = !(receipt == this.receiptInfo);
		    if (!flag)
		    {
		        receipt.N();
			}
			// Requires a non-null receipt, whose c() and U() values are passed with the flags true
			// and false.
			message = R("", receipt.c(), receipt.U(), true, false);
		    try
		    {
		        Post(message);
		    }
		    finally
		    {
		        flag = message == null;
		        if (!flag)
		        {
		            message.ResetState();
		        }
		    }
			// Unlike Send, this zeroes parseStage only after Post, so anything Post leaves in it
			// is discarded before the reply is read.
			parseStage = 0;

			flag = !HasPostToFile();

		    if (!flag)
		    {
		        return;
		    }
		 
		    inputStream = new CmsContentInfo(((IProviderConnection) this).GetInputMessageId());
		    SetPropertyValue(((IProviderConnection) this).GetPullReference());
		    // Unlike Send, this parses the reply every time, whatever parseStage holds.
		    ProcessResponse();
		}
	    /// <summary>
	    /// Reply path shared by IncludeX509Certificate and the ResponseFile setter. Callers must
	    /// first set inputStream and the stored header text. It then runs SendSoapMessage, always
	    /// parses, and raises errors keyed by GetPullMessageIdValue().
	    /// </summary>
	    private void ProcessResponse()
	    {
		    SendSoapMessage();
		    ParseMessage();
	        this.ThrowReceiveErrors(GetPullMessageIdValue());
	    }

		public void SendReceipt()
		{
            ResetStateOnReceive();
			SoapSecurityMessage message;
		    // Fails with code 705 when receipt is null, before any message is created.
		    var flag = !(receipt == null);
			if (!flag)
			{
			    throw new PgpException(705, "There is no receipt to send.");
			}
			message = R("", receipt.c(), receipt.U(), false, false);
		    try
		    {
		        Post(message);
		    }
		    finally
		    {
		        flag = message == null;
		        if (!flag)
		        {
		            message.ResetState();
		        }
		    }
			parseStage = 0;

			flag = !HasPostToFile();

		    if (!flag)
		    {
		        return;
		    }
		    inputStream = new CmsContentInfo(((IProviderConnection) this).GetInputMessageId());
		    SetPropertyValue(((IProviderConnection) this).GetPullReference());
			SendSoapMessage();
		    flag = !(parseStage == 1);
			if (!flag)
			{
			    ParseMessage();
			}
            // Errors are checked against receiptMessageId, and no ValidateReceipt call follows on
            // this path.
            this.ThrowReceiveErrors(receiptMessageId);
		}

        /// <summary>
        /// Returns the negation of StringHelper2.Ha(postToFile). Every sending method and Post
        /// branch on this result to choose file output over the live connection.
        /// </summary>
        private bool HasPostToFile()
        {
            var flag = !StringHelper2.Ha(postToFile);
            return flag;
        }

		/// <summary>
		/// Sends a message to the server, and waits for a response.
        /// </summary>
		private void Post(SoapSecurityMessage message)
		{
            TextBuilder2 header = new TextBuilder2();
            TransformStream tempStream = null;
            CmsContent body;
            bool flag;
          
		    try
		    {
		        // The MIME header is written and handed to dnu first. Only then are the POST
		        // headers from Ne loaded into the message, so they exist before any body is
		        // produced.
		        message.WriteMimeHeader(header);
		        dnu(header.b());


		        messageHeaders = Ne("POST");
		        message.LoadMimeParts(messageHeaders);


		        body = null;

		        // When GetMgf1HashAlgorithm() returns true, the message's own outgoing stream
		        // becomes the body. Otherwise the whole message is first written to a temporary
		        // TransformStream under tempPath, and X() of that stream becomes the body.
		        flag = !((IProviderConnection)this).GetMgf1HashAlgorithm();

		        if (!flag)
		        {
		            body = message.OpenOutgoingStream();
		        } else {

		            tempStream = new TransformStream(tempPath, "");
		            message.SetSigningStream(tempStream.F());
		            message.WriteOutgoingMessage();
		            tempStream.G();

		            body = tempStream.X();
		        }


		        // The body goes to ddB for a live connection, or to HttpTransport.p with
		        // includeHeaders and the postToFile target.
		        flag = this.HasPostToFile();

		        if (!flag)
		        {
		            ddB(body);
		        }
		        else
		        {
		            HttpTransport.p(NR("POST"), this.includeHeaders, body, ((IProviderConnection) this).MY(), postToFile);
		        }

		        // For messageType 1, the sent message's Xa() value is parsed as a signal or user
		        // message right after sending.
		        if (messageType == 1)
		        {
		            ParseSignalOrUserMessage(message.Xa());
		        }

		        flag = this.HasPostToFile();

		        // b(MI()) runs only on the live-connection path, never for file output.
		        if (!flag)
		        {
		            this.b(((IProviderConnection)this).MI());
		        }
		        
		    }
		    catch (Exception e)
		    {
                // Any failure inside the try lands here. If GetReceiptInfo() contains "text/xml"
                // or "application/soap+xml", the exception is dropped and the caller goes on to
                // read the reply. For example, "application/soap+xml; charset=utf-8" returns
                // quietly, while "text/plain" reaches error 1212.
                string contentType = ((IProviderConnection) this).GetReceiptInfo();
                flag = ! contentType.Contains("text/xml") && !contentType.Contains("application/soap+xml");

		        if (!flag)
		        {
		            return;
		        }
		        string error = "Unable to post request: " + PgpException.D(e);
                J(0, error);

		        // Before throwing, the pull reference and the raw input bytes, passed through
		        // StringHelper2.aH, are each handed to J after the error text.
		        J(0, ((IProviderConnection) this).GetPullReference());

                byte[] response = ((IProviderConnection) this).GetInputMessageId();
		        J(0, StringHelper2.aH(response));
		        throw new PgpException(1212, error);

		    }
		    finally
		    {
                // Only the temporary-copy branch creates tempStream, so m() is called only when
                // that copy was made, on success or on failure.
                flag = tempStream == null;

		        if (!flag)
		        {
		            tempStream.m();
		        }
		    }
		}

        /// <summary>
        /// Each known name is matched with property.U. Inside a match, a true property.k() returns
        /// the current value, and a false one stores or forwards the supplied value. Names that
        /// match nothing fall through to the base class.
        /// </summary>
        protected internal override string GetPropertyByName(ConfigReader property)
        {
            CmsContent reader;

            string line, value = "";

            var flag = !property.U("AuthScheme");

		    if (!flag)
		    {
		        flag = !property.k();
		        if (!flag)
		        {
		            // string.Concat on a single object yields "" for null, so a missing
		            // GetEncryptionCerts() result reads as an empty string.
		            value = string.Concat((object)((IProviderConnection) this).GetEncryptionCerts());
		        } else
		        {
		            // The write side passes property.l() to RR instead of storing it in this
		            // class.
		            this.RR(property.l());


		        }
		    }
		    else
		    {
		        flag = !property.U("User");

		        if (!flag)
		        {
		            flag = !property.k();
		            if (!flag)
		            {
		                // Null results from Bf here, and from Be for Password, are reported as
		                // empty strings.
		                value = (Bf() ?? "");
		            }
		            else
		            {
		                this.dnP(property.m());
		            }
		        }
		        else
		        {
		            flag = !property.U("Password");

		            if (!flag)
		            {
		                flag = !property.k();
		                if (!flag)
		                {
		                    value = (Be() ?? "");
		                }
		                else
		                {
		                    this.dno(property.m());
		                }
		            } else {
		                flag = !property.U("PostToFile");

		                if (!flag)
		                {
		                    flag = !property.k();
		                    if (!flag)
		                    {
		                        value = postToFile;
		                    }
		                    else
		                    {
		                        postToFile = property.m();
		                    }
		                }
		                else
		                {
		                    flag = !property.U("IncludeHeaders");

		                    if (!flag)
		                    {
		                        flag = !property.k();
		                        if (!flag)
		                        {
		                            value = includeHeaders ? "True" : "False";
		                        }
		                        else
		                        {
		                            this.includeHeaders = property.X();
		                        }
		                    }
		                    else
		                    {
		                        // MessageHeaders can only be read. With property.k() false the
		                        // name fails every remaining check and ends at
		                        // base.GetPropertyByName.
		                        flag = !property.U("MessageHeaders") || !property.k();

		                        if (!flag)
		                        {
		                            value = messageHeaders;
		                        } else {
		                            flag = !property.U("ResponseHeaders");
		                            if (!flag)
		                            {
		                                flag = !property.k();
		                                if (!flag)
		                                {
		                                    value = responseHeaders;
		                                }
		                                else
		                                {
		                                    responseHeaders = property.m();
		                                }
		                            }
		                            else
		                            {
		                                flag = !property.U("ResponseFile");

		                                if (!flag)
		                                {
		                                    flag = !property.k();
		                                    if (!flag)
		                                    {
		                                        value = responseFile;
		                                    } else {
		                                        // Setting ResponseFile replays a stored response at
		                                        // once. The file is opened, header lines are
		                                        // gathered if needed, and the reader becomes
		                                        // inputStream for ProcessResponse.
		                                        reader = null;
		                                        responseFile = property.m();

		                                        try
		                                        {
		                                            reader = new FileReader(responseFile);
		                                            // Header lines are taken from the file only when
		                                            // StringHelper2.Ha returns true for responseHeaders.
		                                            // Otherwise the existing headers are kept and the
		                                            // reader is handed over at its start.
		                                            flag = !StringHelper2.Ha(responseHeaders);
		                                            if (!flag)
		                                            {
		                                                responseHeaders = "";
		                                                // Lines are joined with CRLF until ReadAllText
		                                                // returns an empty string or djg() is no longer
		                                                // positive. For example, the lines "A", "B" and ""
		                                                // give "A\r\nB\r\n".
		                                                do
		                                                {
		                                                    line = As4EdiComponent.ReadAllText(reader);
		                                                    flag = line.Length <= 0;
		                                                    if (!flag)
		                                                    {
			                                                    responseHeaders = responseHeaders + line;
			                                                    responseHeaders = responseHeaders + "\r\n";
		                                                    } else {
		                                                        break;
		                                                    }
		                                                    flag = reader.djg() > 0;
		                                                } while (flag);
		                                            }
		                                            this.SetPropertyValue(responseHeaders);
		                                            inputStream = reader;
			                                        ProcessResponse();
		                                        }
		                                        catch (Exception e)
		                                        {
			                                        // Every failure, including those raised inside
			                                        // ProcessResponse, is rewrapped as a PgpException.
			                                        throw new PgpException(e);
		                                        }
		                                        finally
		                                        {
		                                            // The reader is passed to djr() whatever the
		                                            // outcome. An IOException there is swallowed, so it
		                                            // cannot replace the result or the exception already
		                                            // in flight.
		                                            flag = reader == null;
		                                            if (!flag)
		                                            {
		                                                try
		                                                {
		                                                    reader.djr();
		                                                }
		                                                catch (IOException e)
		                                                {
		                                                }
		                                            }
		                                        }
		                                    }
		                                }
		                                else
		                                {
		                                    value = base.GetPropertyByName(property);
		                                }
		                            }
		                        }
		                    }
		                }
		            }
		        }
		    }
            return value;
        }
        
        protected internal override void ResetPendingState()
        {
		    base.ResetPendingState();
        }

        protected internal override void ResetAllState()
        {
		    base.ResetAllState();
        }

        public override void WriteGroupPair(string name, string value)
        {
            // Here the base call runs before the writer, while WriteGroupQuad and WriteGroupBlob
            // call the writer first and the base second.
            base.WriteGroupPair(name, value);

            var flag = dataWriter == null;

		    if (!flag)
		    {
		        dataWriter.WriteDataPair(name, value);
		    }
        }
        public override void WriteGroupQuad(string first, string second, string third, string fourth)
		{
            var flag = dataWriter == null;

		    if (!flag)
		    {
		        dataWriter.WriteDataQuad(first, second, third, fourth);
		    }
		    base.WriteGroupQuad(first, second, third, fourth);
		}

        public override void WriteGroupBlob(string first, string second, string third, byte[] data)
		{
            var flag = dataWriter == null;

		    if (!flag)
		    {
		        dataWriter.WriteDataBlob(first, second, third, data);
		    }
		    base.WriteGroupBlob(first, second, third, data);
		}

        /// <summary>
        /// This callback and the ones below reach only dataWriter and never the base class, so
        /// without an IDataWriter they do nothing.
        /// </summary>
        public override void OnErrorCode(int code, string message)
		{
            var flag = dataWriter == null;

		    if (!flag)
		    {
		        dataWriter.WriteDataCode(code, message);
		    }
		}

        public override void OnWarning(int code, string message)
		{
            var flag = dataWriter == null;

		    if (!flag)
		    {
		        dataWriter.WriteDataTag(code, message);
		    }
		}

        public override void OnStatus(int status)
		{
            var flag = dataWriter == null;

		    if (!flag)
		    {
		        dataWriter.WriteDataCount(status);
		    }
		}

        public override void WriteGroupCode(int code, string text)
		{
            var flag = dataWriter == null;

		    if (!flag)
		    {
		        dataWriter.WriteDataText(code, text);
		    }
		}

        public override void OnHeader(string name, string value)
		{
            var flag = dataWriter == null;

		    if (!flag)
		    {
		        dataWriter.WriteDataName(name, value);
		    }
		}

        public override void OnEnvelope(string first, string second, string third, string fourth, string fifth, bool option)
		{
            var flag = dataWriter == null;

		    if (!flag)
		    {
		        dataWriter.WriteDataRecord(first, second, third, fourth, fifth, option);
		    }
		}

        public override void OnRetry(int count)
		{
            var flag = dataWriter == null;

		    if (!flag)
		    {
		        dataWriter.WriteDataEnd(count);
		    }
		}

        public override void OnChunk(int index, long offset, int length, byte[] data)
		{
            var flag = dataWriter == null;

		    if (!flag)
		    {
		        dataWriter.WriteDataChunk(index, offset, length, data);
		    }
		}

        public override void WriteGroupMixed(string name, string[] values, string type, bool[] options)
		{
            var flag = dataWriter == null;
		    if (!flag)
		    {
		        dataWriter.WriteDataMixed(name, values, type, options);
		    }
		}
        }
}
