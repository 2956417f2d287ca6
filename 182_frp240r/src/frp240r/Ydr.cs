using System;

namespace frp240r {
	/// <summary>
	/// Receive stream that throttles when buffered bytes exceed an adaptive limit and waits for
	/// data with a timeout. Errors from the receive side are stored and rethrown to the reader.
	/// </summary>
	class Ydr : OGX, Ydc
	{

		// Fields
		long bufferedBytes = 0;
		bool skipNext = false;
		int timeout;
		OGV ownerConnection;
		bool dataArrived = false;
		ReceiveBufferTuner bufferStats;
		object syncRoot = new object();
		bool throttled = false;
		bool streamReset = false;
		System.Exception lastError = null;
		/// <summary>
		/// The initial throttle limit is 51200 bytes and is recalculated by ReceiveBufferTuner after each
		/// throttled period.
		/// </summary>
		long bufferLimit = 51200;
		private static int timeoutCounter = 1;

		// Constructors
		public Ydr(OGV conn) : base()
		{
			timeout = conn.Ae();
			ownerConnection = conn;
			bufferStats = new ReceiveBufferTuner(conn.pi());
		}

		// Methods
		/// <summary>
		/// Checks for a timeout on a connection
		/// </summary>
		/// <param name="timeoutParam">The timeout value to check for.</param>
		private void checkTimeout(int timeoutParam)
		{
			string errMessage;

			if (timeoutParam <= 0) {
				errMessage = String.Format("{0} [{1}]", "Timeout has been expired. Connection will be closed.", timeoutCounter++);
				this.raiseError(new CommunicationBrokenException(errMessage));
			}
		}

		/// <summary>
		/// Alerts the user to the presence of an exception
		/// </summary>
		/// <param name="exceptionParam">Exception instance</param>
		private void raiseError(Exception exceptionParam)
		{
			this.lastError = exceptionParam;
			string initialMessage = CommunicationBrokenException.d(exceptionParam == null ? null :
				exceptionParam.Message);
			YTc.n(1, ownerConnection, initialMessage);
			throw new CommunicationBrokenException(initialMessage);
		}

		protected internal override int DX(bool canSkipParam) {
			int result;

			lock (syncRoot) {
				result = base.DX(canSkipParam);
				bufferedBytes += result;
				dataArrived = true;

				// After a stream reset the limit is no longer enforced.
				bool completed = bufferedBytes <= bufferLimit || streamReset;
				if (!completed) { throttled = true; }
				YTc.q(syncRoot);
			}

			//wait for receive thread to notify
			int n = 100;
			// Backs off for up to about 100 ms while throttled and data is pending, giving the
			// reader time to drain.
			while (throttled && n > 0 && base.B() > 0) {
				System.Threading.Thread.Sleep(1);
				n--;
			}
			
			return result;
		}

		protected internal override void GA(byte[] bytesParam, int offsetParam, int posPrefLenParam, bool semiManualParam) {
			// The caller's flag is ignored and a pending skip request from u() is used instead.
			// The request is consumed once.
			semiManualParam = skipNext;
			skipNext = false;
			base.GA(bytesParam, offsetParam, posPrefLenParam, semiManualParam);
		}

		protected internal override void Ar() {
			lock (syncRoot) {
				streamReset = true;
				throttled = false;
				bufferedBytes = 0;
				base.Ar();
			}
		}

		/// <summary>
		/// Errors never propagate from here: the first failure is stored and every later call
		/// returns false.
		/// </summary>
		public bool FS(byte[] b, int off, int len) {
			if (lastError != null) {
				return false;
			}
			try {
				this.L(b, off, len);
				return true;
			}
			catch (Exception e) {
				this.lastError = e;
				return false;
			} finally {
				skipNext = false;
			}			
		}

		public void u() {
			skipNext = true;
		}
		
		public OPu B() {
			lock (syncRoot) {
				try {
					int n = base.B();

					//wait until the receive thread returns something or
					//until the timeout occurs
					if (n < 1) {
						int i = timeout;
						// Waits in steps of about one tick until data arrives, an error is stored,
						// the connection check fails, or the timeout count runs out.
						while (lastError == null && !dataArrived && i > 0 && ownerConnection.PR(true)) {
							try {
								YTc.t(syncRoot, 1);
								i--;

							} catch (Exception) {
								raiseError(new CommunicationBrokenException("Communication thread interrupted. Connection will be closed."));
							}
						}
						// If the countdown reached zero, this throws a timeout error and closes
						// the connection.
						checkTimeout(i);
					}

					//either data or an error
					if (base.B() == 0) {
						raiseError(lastError);
					}

					OPu container = a();
					bufferedBytes -= container.P(); //Payload
					bufferStats.x(container.P()); //Payload
					OPu result = container;
					return result;				
				} finally {
					dataArrived = false;
					// Throttling ends only once buffered bytes fall below the limit, and then the
					// limit is recomputed.
					if (throttled && bufferedBytes < bufferLimit) {
						bufferLimit = bufferStats.a(bufferLimit, k());
						bufferStats.a();
						throttled = false;
					}
				}
			}
		}

		public void t(byte[] bArray, int i) {
			if (this.lastError != null) {
				// Any error stored by the receive side is raised before more data is sent.
				raiseError(this.lastError);
			}
			ownerConnection.AA().d(bArray, 0, i);
		}
		
		public void d(int c, bool s) {
			if (s) {
				this.E();
			}
			bufferStats.B(c, s);
		}
	}
} // namespace
