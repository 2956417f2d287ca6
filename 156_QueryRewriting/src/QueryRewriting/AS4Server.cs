/*
 * Handles the receiving side of one exchange. IncludeX509Certificate reads the request's header
 * lines and hands the stream to SendSoapMessage, ParseMessage runs through ReadAndAcknowledge or
 * Commit, SendAcknowledgement writes a plain 200 OK, and SendResponse builds and writes a reply
 * message. The integer parseStage carries progress between these calls: reading is skipped at 1 or
 * more, Commit reads only below 2, PostResponse checks for 2 and then zeroes it, and
 * SendAcknowledgement sets it to 4. Output goes to responseToFile when StringHelper2.Ha returns
 * false for it, to the response strings when responseToString is on, and fails with 721 otherwise.
 */
using System;
using System.IO;
using System.Text;

namespace QueryRewriting
{
	/// <summary>
	/// Represents a server handling AS4 requests.
	/// Each instance handles a single request.
    /// </summary>
	internal sealed class As4Server : As4EdiComponent
	{
		private bool usePrintWriter = true;
		/// <summary>
		/// When StringHelper2.Ha returns false for this path, WriteResponse and WriteAck write to
		/// the file and ignore responseToString.
		/// </summary>
		private string responseToFile = "";
		/// <summary>
		/// Second output mode: headers and body are kept in responseHeaders and responseBody. With
		/// neither this nor a file, writing fails with code 721.
		/// </summary>
		private bool responseToString = false;
		private string responseHeaders = "";
		private string responseBody = "";
		/// <summary>
		/// When StringHelper2.Ha returns false for it, IncludeX509Certificate opens this file as
		/// inputStream, replacing any stream given to SetRequestStream.
		/// </summary>
		private string requestFile = "";
		/// <summary>
		/// When true, PostResponse stores the sent message's Xa() value through
		/// SetOriginalSoapMessage after the response has been written.
		/// </summary>
		private bool updateOriginalSoapMessage = false;
		private bool useResponseEnd = false;
		private int responseCode = 0;

		/// <summary>
		/// Set only when the constructor's writer implements IListWriter. The group callbacks below
		/// check it before forwarding.
		/// </summary>
		private IListWriter listWriter = null;
        public As4Server(object writer, object context):base("AS4Server", writer, context)
        {
            var flag = !(writer is IListWriter);
            if (!flag)
            {
                listWriter = (IListWriter) writer;
            }
        }

        /// <summary>
		/// Reads the request and parses it into the various parts of an ebMS message.
        /// </summary>
		public void IncludeX509Certificate()
		{
			// Reading happens at most once per cycle: any parseStage of 1 or more returns at once,
			// before any state is reset.
			var flag = parseStage < 1;
		    if (!flag)
		    {
		        return;
		    }

		    ResetStateOnReceive();

			J(1, "Reading request.");

			// inputStreamOpen records whether this call opened the request file. A failure to open
			// it becomes code 751.
			inputStreamOpen = false;
			flag = StringHelper2.Ha(requestFile);
		    if (!flag)
		    {
		        try
		        {
		            inputStream = new FileReader(requestFile);
		            inputStreamOpen = true;
		        }
		        catch (IOException e)
		        {
		            throw new PgpException(751, PgpException.D(e));
		        }
		    }

		    // Neither a request file nor SetRequestStream supplied a stream, so there is nothing
		    // to read and the call fails with code 704.
		    flag = inputStream == null;
		    if (flag)
		    {
		        J(2, "Getting request stream from HTTP context.");
		        throw new PgpException(704, "There is not a current HTTP Context.");
		    }

		    // Header lines are read only when attributesStore is empty. In that case they must
		    // come from the request file, so a stream from SetRequestStream alone fails with 704.
		    flag = attributesStore.Count > 0;

		    if (!flag)
		    {
		        flag = !inputStreamOpen;

		        if (flag)
		        {
		            throw new PgpException(704, "There is not a current HTTP Context.");
		        }
		        StringBuilder headers = new StringBuilder();

		        try
		        {
		            J(2, "Reading header string from stream.");

		            // Lines are joined with CRLF until an empty line arrives or djg() is no longer
		            // positive, and SendSoapMessage then works on the same stream.
		            do
		            {
		                string line;

		                line = ReadAllText(inputStream);
		                flag = line.Length <= 0;
		                if (!flag)
		                {
		                    headers.Append(line);
		                    headers.Append("\r\n");
		                }
		                else
		                {
		                    break;
		                }
		                flag = inputStream.djg() > 0;
		            } while (flag);
		        }
		        catch (Exception e)
		        {
		            // Any read failure is rewrapped as a PgpException. The header text is stored
		            // through ParseHeaders only after the loop completes.
		            throw new PgpException(e);
		        }

		        ParseHeaders(headers.ToString());
		    }
		    SendSoapMessage();
		    J(1, "Finished reading request.");
        }

        /// <summary>
		/// Sends acknowledgement that a request has been received.
        /// </summary>

		public void SendAcknowledgement()
		{
            // parseStage 4 marks an acknowledgement already handled, so a second call only calls J
            // and writes nothing.
            var flag = parseStage < 4;
		    if (!flag)
		    {
		        J(2, "Request was already acknowledged, no Ack will be sent.");
			}
			else
			{
                // messageType 0 returns without writing anything and leaves parseStage unchanged.
                flag = !(messageType == 0);
				if (!flag)
				{
				    return;
				}

				// Types 2 and 1 only choose the text passed to J. Every nonzero type, including
				// any other value, goes on to WriteAck.
				flag = !(messageType == 2);
			    if (!flag)
			    {
			        J(1, "200 OK returned to client (no receipt requested).");
			    }
			    else
			    {

				flag = !(messageType == 1);
			    if (!flag)
			    {
			        J(1, "200 OK returned to client.\r\nAsynchronous receipt to sender requested.");
			    }
			    }

				try
				{
				    WriteAck();
				}
				finally
                {
                    // parseStage becomes 4 and logWriter.t() runs even if WriteAck throws, so a
                    // later call will not attempt the acknowledgement again.
                    parseStage = 4;
                    logWriter.t();
                }
			}
		}

		public void Commit()
		{
            // Below stage 2 the request is read and parsed first; at 2 or more Commit goes
            // straight to ValidateReceipt.
            var flag = parseStage >= 2;

		    if (!flag)
		    {
		        ReadAndAcknowledge();
			}

			this.ValidateReceipt(this.receiptInfo);
		}
        public void SetRequestStream(CmsContent stream)
		{
			// Replaces inputStream. A requestFile for which StringHelper2.Ha returns false still
			// takes precedence, because IncludeX509Certificate reopens the file.
			inputStream = stream;
		}

		public ObjectList2 GetResponseStream()
		{
			// Returns the attributesStore reference itself. Its count is what decides whether
			// IncludeX509Certificate reads header lines.
			ObjectList2 result = attributesStore;

			return result;
		}

		protected internal override string GetPropertyByName(ConfigReader property)
		{
            // Names are matched with property.U, and property.k() picks between returning and
            // storing, as in the client. Names here differ in leading case, for example
            // "UsePrintWriter" versus "responseToFile". Null strings are returned as empty
            // strings.
            string value = "";

            var flag = !property.U("UsePrintWriter");
		    if (!flag)
		    {
		        flag = !property.k();
		        if (!flag)
		        {
		            value = usePrintWriter.ToString();
		        }
		        else
		        {
		            usePrintWriter = property.X();
		        }
		    }
		    else
		    {
		        flag = !property.U("responseToFile");

		        if (!flag)
		        {
		            flag = !property.k();
		            if (!flag)
		            {
		                value = (responseToFile ?? "");
		            }
		            else
		            {
		                responseToFile = property.m();
		            }
		        }
		        else
		        {
		            flag = !property.U("responseToString");

		            if (!flag)
		            {
		                flag = !property.k();
		                if (!flag)
		                {
		                    value = responseToString.ToString();
		                }
		                else
		                {
		                    // Turning responseToString on also calls Y(2); turning it off calls
		                    // nothing further.
		                    responseToString = property.X();
		                    flag = !responseToString;

		                    if (!flag)
		                    {
		                        Y(2);
		                    }
		                }
		            } else {
		                flag = !property.U("responseHeaders");

		                if (!flag)
		                {
		                    flag = !property.k();
		                    if (!flag)
		                    {
		                        value = (responseHeaders ?? "");
		                    }
		                    else
		                    {
		                        responseHeaders = property.m();
		                    }
		                }
		                else
		                {
		                    flag = !property.U("responseBody");

		                    if (!flag)
		                    {
		                        flag = !property.k();
		                        if (!flag)
		                        {
		                            value = (responseBody ?? "");
		                        }
		                        else
		                        {
		                            responseBody = property.m();
		                        }
		                    } else {
		                        flag = !property.U("RequestFile");

		                        if (!flag)
		                        {
		                            flag = !property.k();
		                            if (!flag)
		                            {
		                                value = (requestFile ?? "");
		                            }
		                            else
		                            {
		                                requestFile = property.m();
		                            }
		                        }
		                        else
		                        {
		                            flag = !property.U("updateOriginalSoapMessage");

		                            if (!flag)
		                            {
		                                flag = !property.k();
		                                if (!flag)
		                                {
		                                    value = updateOriginalSoapMessage.ToString();
		                                }
		                                else
		                                {
		                                    updateOriginalSoapMessage = property.X();
		                                }
		                            }
		                            else
		                            {
		                                flag = !property.U("responseCode");

		                                if (!flag)
		                                {
		                                    flag = !property.k();
		                                    if (!flag)
		                                    {
		                                        value = responseCode.ToString();
		                                    }
		                                    else
		                                    {
		                                        // responseCode is stored from property.l() and read
		                                        // back through ToString.
		                                        responseCode = property.l();
		                                    }
		                                } else {
		                                    flag = !property.U("UseResponseEnd");

		                                    if (!flag)
		                                    {
		                                        flag = !property.k();
		                                        if (!flag)
		                                        {
		                                            value = useResponseEnd.ToString();
		                                        }
		                                        else
		                                        {
		                                            useResponseEnd = property.X();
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
		    }
            return value;
		}
    
		/// <summary>
		/// Sends a response.
        /// </summary>
		private void PostResponse()
		{
            originalMessageId = "";

			// Whether parseStage was 2 is captured before it is zeroed. Only in that case can the
			// empty-channel error below be added.
			var receiptRequested = parseStage == 2;
			parseStage = 0;

            var found = false;

            // found becomes true at the first payload partition whose dor() returns true. It also
            // becomes the last argument to R.
            var flag = payloads != null;
		    if (flag)
		    {
		        for (var index = 0; index < payloads.Count; index++)
		        {
		            MessagePartition partition = (MessagePartition) payloads[index];

		            flag = !partition.dor();

		            if (!flag)
		            {
		                found = true;
		                break;
		            }
		        }
		    }

            // EBMS:0006 is added only when the captured stage was 2, no partition matched, and bit
            // 0 of IZ() is set. For example, IZ() of 3 gives 3 & 1 = 1 and adds the error, while 2
            // gives 0 and does not.
            flag = !(receiptRequested && !found && (1 == (1 & IZ())));
		    if (!flag)
		    {
		        var error = new ErrorInfo("EBMS:0006", 0, "The MPC " + mpc + " is empty.", "EmptyMessagePartitionChannel");

		        error.Y(GetPullMessageIdValue());

		        errors.Add(error);
			}

			string receiptId = "";
			string receiptRef = "";
		    // The receipt id and reference are filled only for messageType 0 with a non-null
		    // receipt whose F() is false; otherwise both stay empty.
		    flag = messageType != 0 || receipt == null || receipt.F();
		    if (!flag)
		    {
		        receiptId = receipt.c();
		        receiptRef = receipt.U();
			}

			SoapSecurityMessage message = R(ist, receiptId, receiptRef, false, found);

			TransformStream tempStream = null;

			try
			{
			    TextBuilder2 header = new TextBuilder2();
			    message.WriteMimeHeader(header);

			    // The whole message is written to a temporary TransformStream first, so
			    // WriteResponse can copy the complete body into a file or a string.
			    tempStream = new TransformStream(tempPath, "");
			    message.SetSigningStream(tempStream.F());
			    message.WriteOutgoingMessage();
			    tempStream.G();

			    flag = messageType == 1;

			    if (flag)
			    {
			        ParseSignalOrUserMessage(message.Xa());
			    }
			    WriteResponse(header.ToString(), tempStream);
			    // updateOriginalSoapMessage is applied only after WriteResponse has succeeded.
			    flag = updateOriginalSoapMessage;
			    if (flag)
			    {
			        SetOriginalSoapMessage(message.Xa());
			    }
			}
			catch (Exception e)
			{

			    // Any failure, including a 721 from WriteResponse, is rewrapped with code 1206 and
			    // the original message text.
			    string error = "Could not send response: " + PgpException.D(e);
			    J(0, error);
			    throw new PgpException(1206, error);
			}
			finally
			{
                // Both the message reset and tempStream.m() run on success or failure. tempStream
                // is null only if creating it failed.
                flag = message == null;

		        if (!flag)
		        {
		            message.ResetState();
		        }
                flag = tempStream == null;

		        if (!flag)
		        {
		            tempStream.m();
		        }
			}
		}

        protected internal override void ResetPendingState()
        {
			base.ResetPendingState();
			// After the base reset, pullMessageId is emptied as well.
			pullMessageId = "";
			x = "";
		}

        public override void WriteGroupPair(string name, string value)
        {
            // The base call runs before listWriter here, while WriteGroupQuad and WriteGroupBlob
            // call listWriter first.
            base.WriteGroupPair(name, value);
            var flag = listWriter == null;

		    if (!flag)
		    {
		        listWriter.WriteListPair(name, value);
		    }
		}

        public override void WriteGroupQuad(string first, string second, string third, string fourth)
		{
            var flag = listWriter == null;

		    if (!flag)
		    {
		        listWriter.WriteListQuad(first, second, third, fourth);
		    }

		    base.WriteGroupQuad(first, second, third, fourth);
		}

        public override void WriteGroupBlob(string first, string second, string third, byte[] data)
		{
            var flag = listWriter == null;

		    if (!flag)
		    {
		        listWriter.WriteListBlob(first, second, third, data);
		    }

		    base.WriteGroupBlob(first, second, third, data);
		}

        public override void WriteGroupCode(int code, string text)
		{
            // WriteGroupCode and WriteGroupMixed go only to listWriter, never to the base class.
            var flag = listWriter == null;

		    if (!flag)
		    {
		        listWriter.WriteListCode(code, text);
		    }
		}

        public override void WriteGroupMixed(string name, string[] values, string type, bool[] options)
		{
            var flag = listWriter == null;
		    if (!flag)
		    {
		        listWriter.WriteListMixed(name, values, type, options);
		    }
		}

        public string GetMessageText()
		{
			// Returns the text stored through SetPropertyValue, such as the header lines that
			// ParseHeaders saved from the request.
			string text = GetPropertyValue();

			return text;
		}
		public void ParseHeaders(string headers)
		{
            SetPropertyValue(headers);
		}
		/// <summary>
		/// Sends a response on behalf of a receipt, if applicable.
        /// </summary>
		public void SendResponse()
		{
            // logWriter.t() runs after PostResponse whether or not it throws.
            try
            {
			    PostResponse();
            }
            finally
			{
			    logWriter.t();
            }
		}
        /// <summary>
        /// Writes a response to the configured file or to the response strings.
        /// </summary>
        protected internal void WriteResponse(string headers, TransformStream stream)
        {
            // A response file takes priority. The stream is copied into a ByteBuffer2 and written
            // with the headers by HttpTransport.F, and any failure is rewrapped.
            var flag = StringHelper2.Ha(responseToFile);
            if (!flag)
            {
                var buffer = new ByteBuffer2();
                try
                {
                    stream.X(buffer);

		            HttpTransport.F(headers, buffer.b(), responseToFile);
                } catch (Exception e)
                {
                    throw new PgpException(e);
                }
			} else {
                // Without a file, responseToString keeps the headers as given and the body bytes
                // converted by StringHelper2.Uz. With neither, code 721 is thrown.
                flag = !responseToString;
                if (!flag)
                {
		            responseHeaders = headers;
                    var bodyBuffer = new ByteBuffer2();
                     try
                    {
                        stream.X(bodyBuffer);

		                responseBody = StringHelper2.Uz(bodyBuffer.b());
                    } catch (Exception e)
                    {
                        throw new PgpException(e);
                    }
			    } else {
		            throw new PgpException(721, "There is no HTTP environment in which to send a response.");
                    }
			}
        }

		/// <summary>
		/// Writes an acknowledgement to the configured file or to the response strings.
		/// </summary>
		protected internal void WriteAck()
		{
			var flag = StringHelper2.Ha(responseToFile);
			// The status text is fixed. In string mode the headers report its length, so "200 OK"
			// gives "Content-Length: 6". In file mode it goes through StringHelper2.aG with empty
			// headers.
			string status = "200 OK";

            byte[] data;
		    if (!flag)
		    {
		        data = StringHelper2.aG(status);
		        HttpTransport.F("", data, responseToFile);
		    }
		    else
		    {
		        flag = !responseToString;
		        if (!flag)
		        {
		            responseHeaders = "Content-Length: " + status.Length;

		            responseBody = status;
			    } else {
		            throw new PgpException(721, "There is no HTTP environment in which to send a response.");
                    }
			}
		}

		public void ReadAndAcknowledge()
		{
		    // IncludeX509Certificate returns early once parseStage is at least 1, but ParseMessage
		    // is called every time. No acknowledgement is written here.
		    IncludeX509Certificate();

		    ParseMessage();
        }
	}
}
