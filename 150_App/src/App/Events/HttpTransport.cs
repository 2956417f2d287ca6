using System;
using System.Windows.Forms;
using System.IO;
using System.Net.Sockets;
using System.Security;
using System.Web;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Transactions;
namespace App.Events
{
    /// <summary>
    /// An implementation of the <code>TTransport</code> interface for
    /// using HTTP for transport.
    /// </summary>
    internal class HttpTransport : Transport
    {

        // urlConnection
        private readonly qt InStream;

        // response headers
        private UserInputStore wrapper;

        // outputStream
        private readonly qfW creator = new qfW();

        // The response buffer used to store the output from predio.
        private qDm result = null;

        // Indicate if it needs to verify the server.
        private bool serverVerification = false;

        // Output log file
        private string LogFile = null;
        private int LogLevel = 0;
        private ConnectionLogger logger = null;

        public HttpTransport(string apiPath, qyA pProp, IConnectionNotifier conn)
        {
            try
            {
                this.InStream = new qt(pProp, conn.uS());

                if (!KeywordValidator.gx(apiPath))
                {
                    this.InStream.XJ(apiPath);
                }

                // First, send the request type of the Content of message body.
                this.InStream.bX("application/x-thrift");

                // Second, indicate that the client can accept the response
                //      with Thrift Serialized format.
                this.InStream.y("application/x-thrift");
                if (KeywordValidator.EX(conn.ud("EnableXSRF"), false))
                {
                    this.InStream.Q("X-XSRF-HEADER", "valid");
                }

                this.InStream.QR(true);

                // Check if need to high the security level of https connection.
                if (!KeywordValidator.gx(pProp.gq(resource.OU("com.pointbase.xalan.xsltc.trax.TransletXPath5"))) || !KeywordValidator.gx(pProp.gq(resource.OU("com.pointbase.xalan.xsltc.trax.TransletXPath52"))))
                {
                    this.serverVerification = true;
                }

                // Get the log file, log level and setup the logger.
                LogFile = pProp.gq("logfile");
                LogLevel = KeywordValidator.ED(pProp.gq("verbosity"), 0);
                if (!KeywordValidator.gx(LogFile))
                {
                    this.logger = conn.uS();
                    InStream.Qy(this.logger);
                }
            }
            catch (System.Exception ex)
            {
                throw new TransportException(ex.Message);
            }
        }

        public override void Open()
        {
            // The response buffer is created lazily by Flush,
            //      if no data had been written to the server, no response buffer 
            //      should be created.
        }

        public override void Close()
        {
            if (null != result)
            {
                try
                {
                    this.result.Xt();
                }
                catch (IOException)
                {
                }

                result = null;
            }
        }

        #region TTransport Members

        /// <summary>
        /// Check whether the request url connection has been set.
        /// Always returns true.
        /// </summary>
        /// <returns>True</returns>
        [System.Runtime.CompilerServices.SpecialName]
        public override bool IsOpen()
        {
            return true;
        }

        /// <summary>
        /// Reads data from the response buffer. 
        /// The response buffer needs to be created by <code>Flush</code> method.
        /// </summary>
        /// <param name="buf">The buffer to store the  data read.</param>
        /// <param name="off">The start position on the data buffer passed.</param>
        /// <param name="len">The length should be read from the response buffer.</param>
        /// <returns>The read count actually.</returns>
        public override int Read(byte[] buf, int off, int len)
        {
            if (null == result)
            {
                throw new TransportException("Response buffer is empty, no request.");
            }

            try
            {
                int iRead = result.Sg(buf, off, len);

                if (-1 == iRead)
                {
                    throw new TransportException("No more data available.");
                }

                return iRead;
            }
            catch (IOException xferEx)
            {
                throw new TransportException(xferEx.Message);
            }
        }

        /// <summary>
        /// Write the specific message into the output stream, no http connection created so far.
        /// Because the url connection only can send a post request each time.
        /// The http connection will be created at flush method.
        /// </summary>
        /// <param name="buf">The specific message.</param>
        /// <param name="off">The start position of the message to write.</param>
        /// <param name="len">The length will be written.</param>
        public override void Write(byte[] buf, int off, int len)
        {
            // Write to the memory
            this.creator.C(buf, off, len);
        }

        public virtual qW CreateHeaders()
        {
            qW result = new qW();
            return result;
        }

        /// <summary>
        /// The flush method will call the post method of url connection, 
        /// and the response buffer will be created if response code is equal to 200 and, 
        /// the response stream as the data source for response buffer creation.
        /// </summary>
        public override void Flush()
        {
            if (null == InStream)
            {
                throw new TransportException("Null HttpClient, aborting.");
            }

            qo request = null;
            try
            {
                // Get the memory resident from output stream.
                request = new qo(InStream);
                byte[] requestBody = creator.o();

                creator.V();

                request.A(requestBody);

                // Build the Thrift transport data
                qW headers = this.CreateHeaders();
                byte[] responseBody = headers.s(request, "POST");

                if (LogLevel >= 3)
                {
                    this.LogPayload("Request Data", requestBody, true);
                    this.LogPayload("Response Data", responseBody, true);
                }

                // Sending the HTTP request and get the HTTP response
                int responseCode = request.J();

                if (null == wrapper)
                {
                    wrapper = request.A();
                    RegistryEnumerator aa = wrapper.Q();
                    while (aa.Mt())
                    {
                        string key = (string)aa.Mu();
                        string value = (string)wrapper.i(key);
                        InStream.b(key, value);
                    }
                }

                // Check the HTTP Response code.
                if (responseCode != 200)
                    throw new TransportException("HTTP Response code: " + responseCode);

                // Create new memory resident to load the response content.
                this.result = new qfA(responseBody);
            }
            catch (HiveException e)
            {
                string msg = e.Message;
                TransportException xferException = null;
                if (e is ConnectionException)
                {
                    xferException = new TransportException(msg, e);
                }
                else
                {
                    xferException = new TransportException(msg);
                }

                throw xferException;
            }
            finally
            {
                if (null != request)
                {
                    request.T();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // There is no references to the HttpClient even it has not been destroyed.
        }

        #endregion

        /// <summary>
        /// Log the given data to the log file.
        /// </summary>
        /// <param name="title">The title to log out.</param>
        /// <param name="data">The binary data need to dump.</param>
        /// <param name="append">Indicate it needs to convert the binary data before it is appended to the title.</param>
        protected internal void LogPayload(string title, byte[] data, bool append)
        {
            try
            {
                if ((LogLevel >= 4) && null != this.logger)
                {
                    // Only convert the binary data when we need to append them.
                    if (append)
                    {
                        data = KeywordValidator.Ke(data);
                    }

                    this.logger.c(4, fm.eO, "HttpClient " + title + " " + data, new object[] { 0, data.Length });
                }
            }
            catch (System.Exception)
            {
                // We don't need to manage the exceptions happened in logging to file.
            }
        }
    }
}
