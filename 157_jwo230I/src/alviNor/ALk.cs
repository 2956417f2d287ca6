using System;
using System.Net.Sockets;
using System.Threading;
using System.IO;

namespace alviNor
{
	/// <summary>
	/// <para>The data stream to transfer file or data. </para>
	/// </summary>
	internal sealed class ALk : ALg
	{
		/// <summary>
		/// The protocol interpreter that owns this data connection.
		/// </summary>
		private ALL core = null;

		/// <summary>
		/// The data to be transferred.
		/// </summary>
		private byte[] sendData = null;

		/// <summary>
		/// The file to be sent.
		/// </summary>
		private AHg sendFile = null;

		/// <summary>
		/// The file to be received.
		/// </summary>
		private AHg receiveFile = null;

		/// <summary>
		/// Represents whether the transfer type is passive.
		/// </summary>
		private bool passive = true;

		/// <summary>
		/// Represents whether Mode Z is enabled.
		/// </summary>
		private bool modeZ = false;

		/// <summary>
		/// The parameter of Mode Z.
		/// </summary>
		private int modeZLevel = 7;

		/// <summary>
		/// The Inflator and Deflator to be used in Mode Z.
		/// </summary>
		private tAg zlib = null;

		/// <summary>
		/// The data connection thread object. 
		/// </summary>
		private System.Threading.Thread dataThread = null;

		/// <summary>
		/// The operational status of data stream. 
		/// </summary>
		private int transferState = 0;

		/// <summary>
		/// Keeps the number of bytes transferred, starting at the restart point. 
		/// </summary>
		private long transferred = 0L;

		/// <summary>
		/// The restart point for data transfer.
		/// </summary>
		private long restartPoint = 0L;

		/// <summary>
		/// Keeps the transfer error code. 
		/// </summary>
		private int errorCode = 0;

		/// <summary>
		/// Keeps the transfer error message. 
		/// </summary>
		private string errorMessage = "";

		/// <summary>
		/// Constructs the data stream object. 
		/// </summary>
		/// <param name="owner">The protocol interpreter to be used to transfer. </param>
		/// <param name="syncRoot">The synchronous object. </param>
		public ALk(ALL owner, object syncRoot) : base(syncRoot)
		{
			// The session is kept for callbacks; once it is cleared, all notifications are
			// silently dropped.
			core = owner;
			Pr(false);
			dB(AWk.K);
			ss(65536);
			x(100, 1);
			eaf.vAb(true);
		}
		/// <summary>
		/// Enables or disables ZLIB based stream compression (Mode Z) for the data channel.
		/// </summary>
		/// <param name="enable">True if enabled, false otherwise. </param>
		public void R(bool enable)
		{
			modeZ = enable;
			bool disable = !enable;
			if (!disable)
			{
				zlib = new tAg();
				// Maps the 0..9 level onto 0..6, truncating; the default 7 gives (int)(7/9*6) = 4,
				// and 9 gives 6.
				zlib.k((int)(modeZLevel / 9d * 6d));
				Pr(false);
				dB(AWk.K);
				return;
			}
			// Disabling releases the zlib object so a later enable starts with fresh compression
			// state.
			disable = zlib == null;
			if (!disable)
			{
				zlib.j();
				zlib = null;
			}
		}
		/// <summary>
		/// Gets the ModeZ level used for ZLIB compression. 
		/// </summary>
		/// <returns>Returns the ZLIB compression level. </returns>
		public int k()
		{
			int level = modeZLevel;
			return level;
		}
		/// <summary>
		/// Sets the ModeZ level used for ZLIB compression. 
		/// </summary>
		/// <param name="level">The ZLIB compression level. </param>
		public void k(int level)
		{
			modeZLevel = level;
			bool noZlib = zlib == null;
			if (!noZlib)
			{
				// Only an existing zlib object is updated; otherwise the level applies at the next
				// enable.
				zlib.k((int)(modeZLevel / 9d * 6d));
			}
		}
		/// <summary>
		/// Gets the restart point of data transfer. 
		/// </summary>
		/// <returns>Returns the restart point of data transfer. </returns>
		public long e()
		{
			long point = restartPoint;
			return point;
		}
		/// <summary>
		/// Sets the restart point of data transfer. 
		/// </summary>
		/// <param name="point">The restart point of data transfer. Specifying a positive value resumes the transfer.  </param>
		public void u(long point)
		{
			restartPoint = point;
		}
		/// <summary>
		/// Establishes data connection. It's only used by the protocol interpreter. 
		/// </summary>
		/// <param name="isPassive">Passive if true, active otherwise. </param>
		public void x(bool isPassive)
		{
			// State 1 is set before the thread starts, so Run never sees the idle state 0 for this
			// connection.
			passive = isPassive;
			transferState = 1;
			try
			{
				dataThread = new System.Threading.Thread(new System.Threading.ThreadStart(Run));
				// A foreground thread, so the process waits for the transfer to finish before
				// exiting.
				dataThread.IsBackground = false;
				bool active = !passive;
				if (!active)
				{
					qS(false);
					SF(true);
				}
				else
				{
					qS(false);
					s(true, false);
				}
				dataThread.Start();
			}
			catch (Fsk ex)
			{
				// On failure the thread reference is cleared so the connection counts as not
				// started.
				dataThread = null;
				throw ex;
			}
		}
		/// <summary>
		/// Sets the data to be sent over the data connection.
		/// </summary>
		/// <param name="data">The data to be transferred. </param>
		public override void qd(byte[] data)
		{
			sendData = data;
			// State 3 (connected, nothing queued) becomes 5 (send now); otherwise 4 (send once
			// connected), which KA later turns into 5.
			transferState = (transferState != 3 ? 4 : 5);
		}
		/// <summary>
		/// Prepares the data connection for receiving and starts receiving if it is already connected. 
		/// </summary>
		public void L()
		{
			// Mirrors qd: 3 becomes 7 (receive now), otherwise 6 (receive once connected).
			transferState = (transferState != 3 ? 6 : 7);
			bool notReceiving = !(transferState == 7);
			if (!notReceiving)
			{
				StartReceiving();
			}
		}
		/// <summary>
		/// Closes DI (Data Interface) and its related object properly. 
		/// </summary>
		public void I()
		{
			// A null session means the connection was already torn down, so repeated calls do
			// nothing.
			bool hasCore = core != null;
			if (!hasCore)
			{
				return;
			}
			LogDebug("Destroying the DI immediately. Closing input and output stream.");
			bool notListening = !Q();
			if (!notListening)
			{
				SF(false);
				LogDebug("Destroying the DI immediately. Stop listening for DI.");
			}
			// The session is cleared before the files are closed, so close errors produce no
			// callbacks.
			core = null;
			// State 8 ends the Run loop on its next check.
			transferState = 8;
			qH(false);
			bool noFile = sendFile == null;
			if (!noFile)
			{
				try
				{
					sendFile.vNd();
				}
				catch (System.Exception)
				{
				}
				finally
				{
					sendFile = null;
				}
			}
			noFile = receiveFile == null;
			if (!noFile)
			{
				try
				{
					receiveFile.vNd();
				}
				catch (System.Exception)
				{
				}
				finally
				{
					receiveFile = null;
				}
			}
		}
		/// <summary>
		/// Returns whether the DI is idle.
		/// </summary>
		/// <returns>True if it is idle, false otherwise. </returns>
		public bool s()
		{
			bool idle = transferState == 0;
			return idle;
		}
		/// <summary>
		/// Returns whether the DI is connected. 
		/// </summary>
		/// <returns>True if it is in this state, false otherwise. </returns>
		public bool h()
		{
			// State 2 (socket accepted) and state 3 (established, idle) both count as connected.
			bool connected = transferState == 3 || transferState == 2;
			return connected;
		}
		/// <summary>
		/// Returns whether the DI is connected and has data to send. 
		/// </summary>
		/// <returns>True if it is in this state, false otherwise. </returns>
		public bool a()
		{
			bool sending = transferState == 5;
			return sending;
		}
		/// <summary>
		/// Sets the sending file object. 
		/// </summary>
		/// <param name="file">The file to set.  </param>
		public void V(AHg file)
		{
			sendFile = file;
		}
		/// <summary>
		/// Sets the receiving file object. 
		/// </summary>
		/// <param name="file">The file to set. </param>
		public void s(AHg file)
		{
			receiveFile = file;
		}
		/// <summary>
		/// Sets the error of the data connection. Wakes up waiting threads when the error is cleared. 
		/// </summary>
		/// <param name="error">The error to set.  </param>
		public override void Fp(Fsk error)
		{
			base.Fp(error);
			bool hasError = !(error == null);
			if (!hasError)
			{
				// Clearing the error wakes the thread waiting on the shared lock so it re-checks
				// its state.
				lock (dzh)
				{
					tsB.P(dzh);
					tsB.T(dzh, 1);
				}
			}
		}
		/// <summary>
		/// Processes errors that are related to a listening socket.
		/// </summary>
		/// <param name="error">The error that occurred. </param>
		public override void qb(System.Exception error)
		{
			bool ignore = error == null || core == null;
			if (!ignore)
			{
				core.qb(error);
			}
		}
		/// <summary>
		/// Returns whether the data socket should be connected.   
		/// </summary>
		/// <returns> True if the data socket should connect, false otherwise. </returns>
		protected internal override bool vvt()
		{
			bool shouldConnect = !Hr();
			return shouldConnect;
		}
		/// <summary>
		/// Registers a socket to the main process. It's only used by the protocol interpreter. 
		/// </summary>
		/// <param name="socket">The socket to register. </param>
		/// <returns>True if the socket is registered successfully, otherwise false. </returns>
		protected internal override bool SH(System.Net.Sockets.Socket socket)
		{
			LogDebug("Begin registerSocket");
			string address = tsB.w(socket);
			bool registered;
			// For example, when the peer address equals core.Yx(), differs from core.Hc() and
			// core.o() is true, core.Hc() is used in its place.
			bool useAddress = !address.Equals(core.Yx()) || address.Equals(core.Hc()) || !core.o();
			if (!useAddress)
			{
				qF(core.Hc());
			}
			else
			{
				qF(address);
			}
			dT(tsB.I(socket));
			Y(false);
			dw(socket);
			s(true, false);
			LogDebug("End registerSocket");
			registered = true;
			return registered;
		}
		/// <summary>
		/// Notification that a new connection is available; marks the DI as connected. 
		/// </summary>
		/// <param name="connection">The object associated with the new connection. </param>
		protected internal override void Fb(object connection)
		{
			if (transferState != 4 && transferState != 6)
			{
				transferState = 2;
			}
		}
		/// <summary>
		/// Notification handler when establishing the connection is done. It's only used by the protocol interpreter. 
		/// </summary>
		/// <param name="code">The error code meaning success or failure of the establishment. </param> 
		/// <param name="description">The error message of the error code. </param>
		public override void KA(int code, string description)
		{
			// Pending requests are promoted on connect: 6 to 7 and 4 to 5; anything else becomes
			// 3.
			bool failed = !(code == 0);
			if (!failed)
			{
				bool other = !(transferState == 6);
				if (!other)
				{
					transferState = 7;
				}
				else
				{
					other = !(transferState == 4);
					if (!other)
					{
						transferState = 5;
					}
					else
					{
						transferState = 3;
					}
				}
				LogVerbose("DI connected.");
				other = !(transferState == 7);
				if (!other)
				{
					StartReceiving();
				}
				// Wakes the data thread so it acts on the new state.
				lock (dzh)
				{
					tsB.P(dzh);
				}
			}
			else
			{
				LogVerbose("DI failed to connect. " + description);
				transferState = 8;
			}
		}
		/// <summary>
		/// Notification handler when breaking a connection. It's only used by the protocol interpreter. 
		/// </summary>
		/// <param name="code">The error code meaning success or failure of the connection breaking. </param>
		/// <param name="description">The error message of the error code.  </param>
		public override void Kb(int code, string description)
		{
			// The zlib object is released first so a later transfer does not reuse compression
			// state.
			bool skip = zlib == null;
			if (!skip)
			{
				zlib.j();
				zlib = null;
			}
			// Only an active download is finished here; its end is reported with the last error
			// code, 0 on success.
			skip = !(transferState == 7);
			if (!skip)
			{
				try
				{
					skip = receiveFile == null;
					if (!skip)
					{
						receiveFile.vNd();
					}
				}
				catch (System.IO.IOException)
				{
					p(305, "Filed to close receiving file stream.");
				}
				receiveFile = null;
				e(0, errorCode, errorMessage);
			}
			transferState = 8;
			LogVerbose("DI disconnected.");
			I();
			lock (dzh)
			{
				tsB.P(dzh);
			}
		}
		/// <summary>
		/// Handler of data receiving. It's only used by the protocol interpreter.
		/// </summary>
		/// <param name="data">The data received. </param>
		/// <param name="more">The flag passed with the received data. </param>
		public override void Ky(byte[] data, bool more)
		{
			// Data arriving in any state other than 7 is dropped.
			string reason;
			bool notReceiving = !(transferState == 7);
			if (!notReceiving)
			{
				bool noZlib = zlib == null;
				if (!noZlib)
				{
					// Decompression happens before counting, so the transferred count and progress
					// use the decompressed size.
					data = zlib.k(data, 0, data.Length);
				}
				transferred += data.Length;
				try
				{
					receiveFile.by(data, 0, data.Length);
					I(0, transferred, data);
				}
				catch (System.IO.IOException ex)
				{
					reason = "Can't write to LocalFile: " + Fsk.k(ex);
					errorCode = 206;
					errorMessage = "Error on receiving data: " + reason;
					p(errorCode, errorMessage);
				}
				finally
				{
					// On a write error the file is closed, the failure is reported once, and the
					// connection is torn down.
					bool ok = errorCode == 0;
					if (!ok)
					{
						try
						{
							receiveFile.vNd();
						}
						catch (System.IO.IOException)
						{
							p(305, "Filed to close receiving file stream.");
						}
						receiveFile = null;
						e(0, errorCode, errorMessage);
						I();
					}
				}
			}
		}
		/// <summary>
		/// Notification handler when error is occured in data connection. 
		/// </summary>
		/// <param name="code">The error code. </param>
		/// <param name="description">The error message of the error code. </param>
		public override void p(int code, string description)
		{
			// Code 10053 (the connection-aborted socket error) is only logged, not passed to the
			// session as an error.
			bool notAborted = !(code == 10053);
			if (!notAborted)
			{
				LogInfo(description);
				return;
			}
			bool hasCore = core != null;
			if (!hasCore)
			{
				return;
			}
			core.a(this, code, description);
		}
		/// <summary>
		/// Notification handler notifying that the data connection has its connection socket destroyed. 
		/// It's only used by the protocol interpreter. 
		/// </summary>
		/// <param name="value">The value passed on to the protocol interpreter. </param>
		public override void qK(int value)
		{
			base.qK(value);
			bool hasCore = core != null;
			if (!hasCore)
			{
				return;
			}
			core.Q(this, value);
		}
		/// <summary>
		/// Callback function invoked with informative messages generated while processing a request. 
		/// </summary>
		/// <param name="message">The informative messages. </param>
		public override void U(string message)
		{
			bool noCore = core == null;
			if (!noCore)
			{
				core.C(this, message);
			}
		}
		/// <summary>
		/// Callback function invoked for logging messages. 
		/// </summary>
		/// <param name="level">The log-level. </param>
		/// <param name="message">The informative message for log. </param>
		/// <param name="entryType">A string that identifies the entry type, such as "Info", "Debug" or "Verb". </param>
		public override void Ji(int level, string message, string entryType)
		{
			bool noCore = core == null;
			if (!noCore)
			{
				core.e(this, level, message, entryType);
			}
		}
		/// <summary>
		/// Notification handler notifying that the transfer begins. 
		/// </summary>
		/// <param name="direction">The transfer kind. 0 represents DOWNLOAD; 1 represents UPLOAD. </param>
		public void m(int direction)
		{
			bool noCore = core == null;
			if (!noCore)
			{
				core.j(direction);
			}
		}
		/// <summary>
		/// Notification handler notifying that information about the progress of the transfer is available. 
		/// </summary>
		/// <param name="direction">The transfer kind. 0 represents DOWNLOAD; 1 represents UPLOAD. </param>
		/// <param name="offset">The offset within the entire file which has been transferred. </param>
		/// <param name="data">The data that is transferred. </param>
		public void I(int direction, long offset, byte[] data)
		{
			bool noCore = core == null;
			if (!noCore)
			{
				core.s(direction, offset, data);
			}
		}
		/// <summary>
		/// Notification handler notifying that the transfer has ended. 
		/// </summary>
		/// <param name="direction">The transfer kind. 0 represents DOWNLOAD; 1 represents UPLOAD. </param>
		/// <param name="code">The error code of the transfer. The number 0 represents successful, others represent failed. </param>
		/// <param name="description">The error message of the error code. </param>
		public void e(int direction, int code, string description)
		{
			bool noCore = core == null;
			if (!noCore)
			{
				core.P(direction, code, description);
			}
		}
		/// <summary>
		/// For logging. 
		/// </summary>
		/// <param name="message">The message of Info priority used for logging. </param>
		private void LogInfo(string message)
		{
			Ji(1, message, "Info");
		}
		/// <summary>
		/// For logging. 
		/// </summary>
		/// <param name="message">The message of Verb priority used for logging. </param>
		private void LogVerbose(string message)
		{
			Ji(2, message, "Verb");
		}
		/// <summary>
		/// For logging. 
		/// </summary>
		/// <param name="message">The message of Debug priority used for logging. </param>
		private void LogDebug(string message)
		{
			Ji(3, message, "Debug");
		}
		/// <summary>
		/// Starts receiving data. 
		/// </summary>
		private void StartReceiving()
		{
			LogVerbose("DI starting to receive data.");
			errorCode = 0;
			errorMessage = "";
			bool noZlib = zlib == null;
			if (!noZlib)
			{
				LogDebug("DI ModeZ enabled for receiving file. ModeZLevel = " + k());
			}
			m(0);
			qS(true);
		}
		/// <summary>
		/// The data connection thread: sends the data or the file, or waits while receiving. 
		/// </summary>
		private void Run()
		{
			lock (dzh)
			{
				LogDebug("DI starting connection...");
				// A positive restart point makes progress offsets include bytes transferred before
				// the resume.
				transferred = 0L;
				bool noRestart = restartPoint <= 0L;
				if (!noRestart)
				{
					transferred = restartPoint;
				}
				bool running;
				do
				{
					switch (transferState)
					{
						case 8:
							break;
						case 5:
							bool noData = sendData == null;
							if (!noData)
							{
								try
								{
									LogVerbose("DI starting to send data. data is " + sendData.Length + " bytes");
									// The full buffer is written to the debug log.
									LogDebug("DI send data:\r\n" + tsD.kf(sendData));
									bool noZlib = zlib == null;
									if (!noZlib)
									{
										LogDebug("DI ModeZ enabled for sending data. ModeZLevel = " + k());
										byte[] compressed = zlib.w(sendData, 0, sendData.Length);
										R(compressed, 0, compressed.Length, 3);
									}
									else
									{
										R(sendData, 0, sendData.Length, 3);
									}
									LogDebug("DI finished sending data.");
								}
								catch (System.Exception ex)
								{
									errorCode = 204;
									errorMessage = "Error on sending data: " + Fsk.k(ex);
									p(errorCode, errorMessage);
								}
								finally
								{
									// Buffered data is sent once; the connection is always closed
									// afterwards, whether or not sending failed.
									sendData = null;
									I();
								}
							}
							else
							{
								bool noFile = sendFile == null;
								if (!noFile)
								{
									errorCode = 0;
									errorMessage = "";
									try
									{
										// A read size of 0 falls back to 64 KiB.
										byte[] buffer = new byte[Yw() == 0 ? 65536 : Yw()];
										int read = 0;
										m(1);
										LogVerbose("DI starting to send file.");
										bool noZlib = zlib == null;
										if (!noZlib)
										{
											LogDebug("DI ModeZ enabled for sending file. ModeZLevel = " + k());
										}
										// The loop stops at end of file, or when sendFile becomes
										// null because another thread tore the connection down.
										while (sendFile != null && (read = sendFile.bA(buffer, 0, buffer.Length)) > 0)
										{
											// Stops when the connection should no longer be
											// connected (vvt returns !Hr()).
											if (!Hr())
											{
												errorCode = 204;
												errorMessage = "Connection closed before the file was sent.";
												break;
											}
											noZlib = zlib == null;
											if (!noZlib)
											{
												// Each chunk is compressed separately; progress
												// counts uncompressed bytes read from the file.
												byte[] compressed = zlib.w(buffer, 0, read);
												R(compressed, 0, compressed.Length, 3);
											}
											else
											{
												R(buffer, 0, read, 3);
											}
											transferred += read;
											I(1, transferred, AWk.K);
										}
									}
									catch (Fsk ex)
									{
										// An Fsk error does not replace an error code that is
										// already set.
										bool hasError = !(errorCode == 0);
										if (!hasError)
										{
											errorCode = ex.G();
											errorMessage = ex.V();
										}
									}
									catch (System.IO.IOException ex)
									{
										errorCode = 303;
										errorMessage = "Could not read LocalFile: " + Fsk.k(ex);
									}
									catch (System.Exception ex)
									{
										errorCode = 204;
										errorMessage = "Could not read LocalFile: " + Fsk.k(ex);
									}
									finally
									{
										bool ok = errorCode == 0;
										if (!ok)
										{
											p(errorCode, errorMessage);
										}
										LogVerbose("DI finished sending file." + (errorCode == 0 ? "" : "Error: " + errorMessage));
										try
										{
											bool closed = sendFile == null;
											if (!closed)
											{
												sendFile.vNd();
											}
										}
										catch (System.IO.IOException)
										{
											p(305, "Failed to close sending file stream.");
										}
										sendFile = null;
										// The end of the upload is always reported, with code 0 on
										// success.
										e(1, errorCode, errorMessage);
										I();
									}
								}
								else
								{
									FH();
								}
							}
							break;
						case 7:
							// While receiving, this thread only waits; Ky does the work and a
							// state change ends the loop.
							while (transferState == 7)
							{
								FH();
							}
							break;
						default:
							FH();
							break;
					}
					// The loop ends on state 8, when the session is gone, or when the session
					// reports false.
					running = transferState != 8 && core != null && core.Hr();
				}
				while (running);
				bool closedByState = transferState == 8;
				if (!closedByState)
				{
					// Leaving without state 8 means the session went away, so error 211 is
					// recorded.
					errorCode = 211;
					errorMessage = "PI disconnected";
				}
				LogVerbose("DI exit.");
				I();
				dataThread = null;
				// The connection returns to idle and the restart point is reset, so the next
				// transfer starts from 0 unless it is set again.
				transferState = 0;
				restartPoint = 0L;
			}
		}
	}
}
