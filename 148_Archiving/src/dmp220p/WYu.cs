using System;

namespace dmp220p
{
	 /// <summary>
	 /// Connection implementation for MySQL. The communication and reading/writing are handled via socket.
	 /// </summary>
	 internal sealed class WYu : WYC
	 {
		 /* The comm buffer */
		 private WYh buffer;
		 /* The last response */
		 private WYW lastResponse;
		 /* Keep track of the underlying resources */
		 private WVB transport;
		 private bool asyncReading;

		 /// <summary>
		 /// Constructor for the comm.
		 /// </summary>
		 /// <param name="host"> Server DNS name or IP address </param>
		 /// <param name="port"> Port number </param>
		 public WYu(string host, int port)
		 {
			 this.transport = new WVB(host, port);
			 // The socket reader pushes data into f through the listener registered with n.
			 this.transport.o("ReduceMemoryAllocation=true");
			 this.transport.n(this);
			 this.buffer = new WYh();
			 this.lastResponse = null;
		 }

		 /* --------- method ------------- */

		 public void q(Jr value)
		 {
			 if (value != null)
			 {
				 this.transport.D(value);
			 }
		 }

		 public WYh H()
		 {
			 WYh result = buffer;
			 return result;
		 }

		 public void E(byte[] packet)
		 {
			 buffer.i(packet);
		 }

		 public void c(bool enabled)
		 {
			 asyncReading = enabled;
			 // The listener is registered again after the read mode changes.
			 this.transport.v(enabled);
			 this.transport.n(this);
		 }

		 public void X(hF listener)
		 {
			 this.transport.QP(listener);
		 }

		 public void D(string value)
		 {
			 this.transport.M(value);
		 }

		 public void P(int value)
		 {
			 this.transport.E(value);
		 }

		 public void k(string value)
		 {
			 this.transport.j(value);
		 }

		 public void s(string value)
		 {
			 this.transport.P(value);
		 }

		 public void T(string value)
		 {
			 this.transport.k(value);
		 }

		 public void w(int kind, string first, string second, string third)
		 {
			 this.transport.k(kind, first, second, third);
		 }

		 public void G(string value)
		 {
			 this.transport.H(value);
		 }

		 public void j(string value)
		 {
			 this.transport.X(value);
		 }

		 public void U(int value)
		 {
			 this.transport.i(value);
		 }

		 public void Z(WFV value)
		 {
			 this.transport.f(value);
		 }

		 /// <summary>
		 /// Feeds received bytes into the comm buffer.
		 /// </summary>
		 /// <param name="data"> received bytes </param>
		 /// <param name="flag"> unused </param>
		 /// <param name="offset"> offset of the bytes in data </param>
		 /// <param name="count"> number of bytes </param>
		 public void f(byte[] data, bool flag, int offset, int count)
		 {
			 buffer.X(data, offset, count);
		 }

		 /// <summary>
		 /// Retrieves the next body in the response query. </summary>
		 /// <returns> next body in the query response. </returns>
		 /// <exception cref="Exception"> </exception>
		 public WYW q()
		 {
			 if (this.s() != null)
			 {
				 throw this.s();
			 }

			 // The timeout is in seconds; with a value of zero or less the loop waits until data
			 // arrives or the connection closes.
			 long deadline = hQF.U() + 1000 * this.transport.M();

			 while (!buffer.s())
			 {
				 long now = hQF.U();
				 if (now > deadline && this.transport.M() > 0)
				 {
					 // Asynchronous reading is stopped before the timeout is reported, so no
					 // further bytes are fed in.
					 if (this.transport.D())
					 {
						 this.transport.v();
					 }

					 throw Wam.M("Receiving", "The operation timed out.");
				 }

				 if (!this.transport.D())
				 {
					 throw Wam.M("Receiving", "The connection has been closed.");
				 }

				 // Wait for more data
				 buffer.H();
			 }

			 // Check for command timeout
			 if (buffer.P() != null && buffer.P().ee() == WYg.a)
			 {
				 throw Wam.M(null, "The query timed out. Please specify a larger value for QueryTimeout and try again.");
			 }

			 // All buffered packets move to a new response; earlier packets left in the previous
			 // response are not merged.
			 lastResponse = new WYW(this);
			 buffer.w(lastResponse);
			 return lastResponse;
		 }

		 /// <summary>
		 /// Sends a request and, when asked, retrieves the response from the server.
		 /// </summary>
		 /// <param name="request"> request buffer </param>
		 /// <param name="waitForResponse"> <code>true</code> to read the response </param>
		 /// <returns> response buffer
		 /// </returns>
		 public WYW H(byte[] request, bool waitForResponse)
		 {
			 // Leftover state from the previous exchange is discarded before sending, so stale
			 // packets are not read as this reply.
			 buffer.j();
			 qP(request);
			 if (waitForResponse)
			 {
				 return q();
			 }
			 else
			 {
				 return null;
			 }
		 }

		 public WYW c()
		 {
			 WYW result = lastResponse;
			 return result;
		 }

		 public string qh(string value)
		 {
			 string result = this.transport.o(value);
			 return result;
		 }

		 public void qq(string value)
		 {
			 this.transport.L(value);
		 }

		 public void qN(string value)
		 {
			 this.transport.QY(value);
		 }

		 public void qm(int value)
		 {
			 this.transport.Qj(value);
		 }

		 public void qE(int value)
		 {
			 this.transport.c(value);
			 buffer.s(value);
		 }

		 public void ql(string value)
		 {
			 this.transport.QD(value);
		 }

		 public void qc(string value)
		 {
			 this.transport.QQ(value);
		 }

		 public void qX(int value)
		 {
			 this.transport.Qv(value);
		 }

		 public void qr(string value)
		 {
			 this.transport.QM(value);
		 }

		 public void qD(string value)
		 {
			 this.transport.QS(value);
		 }

		 public void qB(int value)
		 {
			 this.transport.Qt(value);
		 }

		 public void G(int kind, string first, string second, string third)
		 {
			 this.transport.D(kind, first, second, third);
		 }

		 public void qW(bool enabled)
		 {
			 if (enabled)
			 {
				 this.transport.QE(enabled);
				 // The transport is switched before reading restarts when enabling, and reading
				 // stops before switching when disabling.
				 if (asyncReading)
				 {
					 this.transport.j();
				 }
			 }
			 else
			 {
				 if (asyncReading)
				 {
					 this.transport.v();
				 }
				 this.transport.QE(enabled);
			 }
		 }

		 public bool T()
		 {
			 bool connected = this.transport.D();
			 return connected;
		 }

		 public void i()
		 {
			 this.transport.E();
		 }

		 /// <summary>
		 /// Reports an exception that was encountered during an asynchronous read or write.
		 /// </summary>
		 public uI s()
		 {
			 uI error = this.transport.P();
			 return error;
		 }

		 /// <summary>
		 /// Sends a message/request to the MySQL database engine via the underlying socket. </summary>
		 /// <param name="request"> request buffer </param>
		 /// <exception cref="Exception"> </exception>
		 public void qP(byte[] request)
		 {
			 this.transport.Z(request);
		 }

		 public bool CJ(byte[] data, int offset, int count)
		 {
			 // Always reports the bytes as handled, whatever the buffer did with them.
			 this.f(data, true, offset, count);
			 bool handled = true;
			 return handled;
		 }
	 }
}
