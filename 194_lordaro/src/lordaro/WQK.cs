/*
 * Runs one data connection for a transfer session, tracked by an integer state built from the
 * State constants. j starts either listening or an outgoing connect, then starts a foreground
 * thread that runs Run. Callers queue work with AH (a byte array), e (a source stream to send) or
 * F with N (receiving into a target stream). Connection callbacks promote pending states to active
 * ones. Run loops on the state while holding the efd lock, and HA writes incoming data. Both the
 * sending and the receiving paths end in W, and errors, progress and log lines are forwarded to
 * the session.
 */
using System.Net.Sockets;
using System.Threading;
using System.IO;
using System;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Xml.Schema;
using System.Xml.Serialization;


namespace lordaro
{
	/*
	 * Implementation of DI (data intake) channel for FTP class.
	 */
	internal sealed class WQK: WQT
	{
		/* Channel idle. */
		private const int StateIdle = 0;
		/* Channel establishing. Waiting for connecting. */
		private const int StateConnecting = 1;
		/* Incoming connection accepted. */
		private const int StateAccepted = 2;
		/* Channel connected. Ready for transfer. */
		private const int StateConnected = 3;
		/* Data package(s) in buffer, waiting for connection. */
		private const int StateSendPending = 4;
		/* Sending. */
		private const int StateSending = 5;
		/* Receiving requested, waiting for connection. */
		private const int StateReceivePending = 6;
		/* Receiving. */
		private const int StateReceiving = 7;
		/* Closed. */
		private const int StateClosed = 8;

		/// <summary>
		/// W sets this to null, which silences every method that forwards to the session and ends
		/// Run's loop on its next check.
		/// </summary>
		private WQl session = null;
		private byte[] pendingData = null;
		private WKT sourceStream = null;
		private WKT targetStream = null;
		private bool listening = true;
		private bool modeZEnabled = false;
		/// <summary>
		/// Applied to modeZ scaled to a 0–6 range and truncated, so the default 7 becomes (int)(7 /
		/// 9.0 * 6) = (int)4.67 = 4.
		/// </summary>
		private int modeZLevel = 7;
		private eUT modeZ = null;
		private Thread worker = null;
		/// <summary>
		/// Starts at StateIdle (0); it is changed by the worker thread and by the connection
		/// callbacks.
		/// </summary>
		private int state = 0;
		/// <summary>
		/// Run seeds this with restartOffset, so reported progress includes the bytes that were
		/// skipped on a restart.
		/// </summary>
		private long transferred = 0;
		private long restartOffset = 0;
		/// <summary>
		/// A value of 0 means no error; the finally blocks in HA and Run test it to decide whether
		/// to close and report.
		/// </summary>
		private int lastErrorCode = 0;
		private string lastErrorMessage = "";

		/// <summary>
		/// The 65536 passed to Ek is the same size Run uses for its read buffer when Yk() returns
		/// 0.
		/// </summary>
		public WQK(WQl session, object context) : base(context)
		{
			this.session = session;
			Wj(false);
			Eb(WNK.eeu);
			Ek(65536);
			this.g(100, 1);
			ega.LnZ(true);
		}

		/// <summary>
		/// Enabling builds a new eUT set to the current level; disabling calls Y on it and drops
		/// it, so HA and Run stop passing data through it.
		/// </summary>
		public void O(bool enabled)
		{
			modeZEnabled = enabled;
			if (modeZEnabled)
			{
				modeZ = new eUT();
				modeZ.W((int)(modeZLevel / 9.0 * 6));
				
				Wj(false);
				Eb(WNK.eeu);
			}
			else
			{
				if (modeZ != null)
				{
					modeZ.Y();
					modeZ = null;
				}
			}
		}
		
		public int k()
		{
			int level = modeZLevel;
			return level;
		}

		/// <summary>
		/// The level is applied at once only when modeZ exists; otherwise it is stored and used by
		/// the next O(true).
		/// </summary>
		public void l(int level)
		{
			modeZLevel = level;
			if (modeZ != null)
			{
				modeZ.W((int)(modeZLevel / 9.0 * 6));
			}
		}
				
		public long a()
		{
			long offset = restartOffset;
			return offset;
		}

		/// <summary>
		/// Run reads this once at start, and it is reset to 0 when Run exits.
		/// </summary>
		public void p(long offset)
		{
			restartOffset = offset;
		}
		
		/// <summary>
		/// The thread is not a background thread, so it keeps the process alive until Run returns.
		/// If Ac, DP or p throws IgK, the thread is never started, and state stays StateConnecting
		/// when the exception is rethrown.
		/// </summary>
		public void j(bool listen)
		{
			listening = listen;

			state = StateConnecting;
			try
			{
				worker = new Thread(new ThreadStart(this.Run));
				worker.IsBackground = false;
				if (listening)
				{
					/* Listen for the port. */
					this.Ac(false);
					this.DP(true);
				}
				else
				{
					this.Ac(false);
	                this.p(true, false);
				}
					
				worker.Start();
			}
			catch (IgK)
			{
				worker = null;
				throw;
			}
		}

		/* Add a data pack to buffer and wait */
		public override void AH(byte[] data)
		{
			// If already connected, Run sends on its next pass; otherwise Hq later turns
			// StateSendPending into StateSending.
			pendingData = data;
			state = state != StateConnected ? StateSendPending : StateSending;
		}		
		
		public void F()
		{
			// When already connected, receiving starts here; otherwise Hq calls StartReceiving
			// once the connection succeeds.
			state = state != StateConnected ? StateReceivePending : StateReceiving;
			if (state == StateReceiving)
			{
				this.StartReceiving();
			}		
		}

		/// <summary>
		/// The session null check makes repeated calls do nothing; each close exception is
		/// swallowed, so both streams are always released and the state becomes StateClosed.
		/// </summary>
		public void W()
		{			
			if (session != null)
			{			
				this.LogDebug("Destroying the DI immediately. Closing input and output stream.");
				if (this.j())
				{
					this.DP(false);
					this.LogDebug("Destroying the DI immediately. Stop listening for DI.");
				}
				session = null;
				state = StateClosed;
				this.Ai(false);
				if (sourceStream != null)
				{
					try
					{
						sourceStream.LfP();
					}
					catch (Exception)
					{
					}
					finally
					{
						sourceStream = null;
					}
				}
				if (targetStream != null)
				{
					try
					{
						targetStream.LfP();
					}
					catch (Exception)
					{
					}
					finally
					{
						targetStream = null;
					}
				}
			}
		}

		public bool C()
		{
			bool idle = state == StateIdle;
			return idle;
		}

		/// <summary>
		/// An accepted connection counts as ready as well as a fully connected one.
		/// </summary>
		public bool s()
		{
			bool ready = state == StateConnected || state == StateAccepted;
			return ready;
		}

		public bool b()
		{
			bool sending = state == StateSending;
			return sending;
		}

		public void e(WKT stream)
		{
			sourceStream = stream;
		}
		public void N(WKT stream)
		{
			targetStream = stream;
		}

		/// <summary>
		/// Only a null error triggers the calls on egd under the efd lock, the same lock Run, Hq
		/// and HT take.
		/// </summary>
		public override void uL(IgK error)
		{
			base.uL(error);
			if (error == null)
			{
				lock (efd)
				{
					egd.d(efd);
					egd.g(efd, 1);
				}
			}
		}
		
		public override void qZ(Exception error)
		{
			if (error != null && session != null)
			{
				session.qZ(error);
			}
		}
		
		protected internal override bool LLw()
		{
			bool result = !this.Ty();
			return result;
		}

		/// <summary>
		/// If the peer address equals session.CF() but differs from session.TH() and session.p() is
		/// true, TH() is recorded instead of the socket's address. This method always returns true.
		/// </summary>
		protected internal override bool Di(Socket socket)
		{
			this.LogDebug("Begin registerSocket");
			string rAddr = egd.g(socket);
			if (rAddr.Equals(session.CF()) && !rAddr.Equals(session.TH()) && session.p())
				this.AP(session.TH());
			else
				this.AP(rAddr);
			this.Ep(egd.r(socket));
			this.Y(false);
			this.GQ(socket);
			this.p(true, false);

			this.LogDebug("End registerSocket");
			return true;
		}
		
		/// <summary>
		/// A pending send or receive keeps its state here so that Hq can promote it later.
		/// </summary>
		protected internal override void AZ(object argument)
		{
			if (state != StateSendPending && state != StateReceivePending)
			{
				state = StateAccepted;
			}
		}

		/* Connection result */
		public override void Hq(int code, string description)
		{
			// Code 0 means success: StateSendPending becomes StateSending, StateReceivePending
			// becomes StateReceiving, and any other state becomes StateConnected. A nonzero code
			// closes the channel, which ends Run's loop.
			if (code == 0)
			{
				state = state == StateReceivePending ? StateReceiving : (state == StateSendPending ? StateSending : StateConnected);
				
				this.LogVerbose("DI connected.");
				if (state == StateReceiving)
				{
					this.StartReceiving();
				}
				lock (efd)
				{
					egd.d(efd);
				}
			}
			else
			{
				this.LogVerbose("DI failed to connect. " + description);
				state = StateClosed;
			}
		}

		/* Disconnection */
		public override void HT(int code, string description)
		{
			// While receiving, the target stream is closed and completion is reported with
			// lastErrorCode, which stays 0 unless a write failed in HA.
			if (modeZ != null)
			{
				modeZ.Y();
				modeZ = null;
			}
			
			if (state == StateReceiving)
			{
				try
				{
					if (targetStream != null)
					{
						targetStream.LfP();
					}
				}
				catch (IOException)
				{
					this.G(305, "Filed to close receiving file stream.");
				}
				targetStream = null;
				this.Y(0, lastErrorCode, lastErrorMessage);
			}
			
			state = StateClosed;
			this.LogVerbose("DI disconnected.");
			this.W();
			lock (efd)
			{
				egd.d(efd);
			}
		}

		/* Data received. */
		public override void HA(byte[] data, bool last)
		{
			// Chunks that arrive outside StateReceiving are dropped. With modeZ set, the converted
			// length is what is counted.
			if (state == StateReceiving)
			{
				if (modeZ != null)
				{
					data = modeZ.Y(data, 0, data.Length);
				}
				transferred += data.Length;
				try
				{
					/* Save to local file. */
					targetStream.Xn(data, 0, data.Length);
					this.t(0, transferred, data);
				}
				catch (IOException ex)
				{
					string rc = "Can't write to LocalFile: " + IgK.M(ex);
					lastErrorCode = 206;
					lastErrorMessage = "Error on receiving data: " + rc;
					this.G(lastErrorCode, lastErrorMessage);
				}
				finally
				{
					// Any recorded error ends the transfer here: the stream is closed, the failure
					// is reported for direction 0 and the channel is shut down.
					if (lastErrorCode != 0)
					{
						try
						{
							targetStream.LfP();
						}
						catch (IOException)
						{
							this.G(305, "Filed to close receiving file stream.");
						}
						targetStream = null;
						this.Y(0, lastErrorCode, lastErrorMessage);
						this.W();
					}
				}
			}
		}

		public override void G(int code, string message)
		{
			// Code 10053 is only logged at the info level and is not passed to the session.
			if (code == 10053)
			{
				this.LogInfo(message);
			}
			else
			{
				if (session != null)
				{
					session.U(this, code, message);
				}
			}
		}

		public override void Am(int value)
		{
			base.Am(value);
			if (session != null)
			{
				session.a(this, value);
			}
		}
		
		public override void w(string text)
		{
			if (session != null)
			{
				session.d(this, text);
			}
		}
		
		public override void BG(int level, string text, string category)
		{
			if (session != null)
			{
				session.N(this, level, text, category);
			}
		}
		
		/// <summary>
		/// Direction 0 is used by the receiving path and 1 by the file sending path.
		/// </summary>
		public void C(int direction)
        {
            if (session != null)
            {
				session.a(direction);
            }
        }

		public void t(int direction, long count, byte[] data)
        {
            if (session != null)
            {
				session.W(direction, count, data);
            }
        }

		public void Y(int direction, int code, string message)
        {
            if (session != null)
            {
				session.I(direction, code, message);
            }
        }
		
		/// <summary>
		/// Log levels are 1 Info, 2 Verb and 3 Debug.
		/// </summary>
		private void LogInfo(string text)
        {
            this.BG(1, text, "Info");
        }
		
		private void LogVerbose(string text)
        {
            this.BG(2, text, "Verb");
        }
		
		private void LogDebug(string text)
        {
            this.BG(3, text, "Debug");
        }

		/* Ask PI to start sending. */
		private void StartReceiving()
		{
			this.LogVerbose("DI starting to receive data.");
			if (modeZ != null)
			{
				this.LogDebug("DI ModeZ enabled for receiving file. ModeZLevel = " + this.k());
			}
			/* Tell PI it's ready.*/
			this.C(0);
			// The session is notified through C(0) before Ac(true) is called.
			this.Ac(true);
		}
		
		/*
		 * Connect socket with PI. Send/Recv data or file dependent on user request.
		 */
		private void Run()
		{
			// The efd lock is held for the whole life of the loop.
			lock (efd)
			{
				this.LogDebug("DI starting connection...");
				if (restartOffset > 0)
				{
					transferred = restartOffset;
				}
				do
                {
                    switch (state)
                    {
                        case StateClosed:
                            break;

                        case StateSending:
                            /* Send data. */
                            if (pendingData != null)
							{
								try
								{
									this.LogVerbose("DI starting to send data. data is " + pendingData.Length + " bytes");
									this.LogDebug("DI send data:\r\n" + egS.Wb(pendingData));
									if (modeZ != null)
									{
										this.LogDebug("DI ModeZ enabled for sending data. ModeZLevel = " + this.k());
										byte[] rt = modeZ.d(pendingData, 0, pendingData.Length);
										this.M(rt, 0, rt.Length, 3);
									}
									else
									{
										this.M(pendingData, 0, pendingData.Length, 3);
									}
									this.LogDebug("DI finished sending data.");
								}
								catch (Exception ex)
								{
									lastErrorCode = 204;
									lastErrorMessage = "Error on sending data: " + IgK.M(ex);
									this.G(lastErrorCode, lastErrorMessage);
								}
								finally
								{
									pendingData = null;
									this.W();
								}
							}
							else if (sourceStream != null)
							{
								lastErrorCode = 0;
								lastErrorMessage = "";
								try
								{
									int len;
									// A chunk size of 0 from Yk() falls back to 65536 bytes.
									byte[] datum = new byte[Yk() == 0 ? 65536 : Yk()];
									/* Send file. */
									this.C(1);

									this.LogVerbose("DI starting to send file.");
									if (modeZ != null)
									{
										this.LogDebug("DI ModeZ enabled for sending file. ModeZLevel = " + this.k());
									}
									
									// Reading stops when XL returns 0 or less. The connection is
									// checked before each chunk, and a dropped connection is
									// recorded as error 204.
									while (sourceStream != null && (len = sourceStream.XL(datum, 0, datum.Length)) > 0)
									{
										if (!this.Ty())
										{
											lastErrorCode = 204;
											lastErrorMessage = "Connection closed before the file was sent.";
											break;
										}
										if (modeZ != null)
										{
											byte[] packed = modeZ.d(datum, 0, len);
											this.M(packed, 0, packed.Length, 3);
										}
										else
										{
											this.M(datum, 0, len, 3);
										}
										// The raw length is counted, not the packed one; for
										// example, with restartOffset 1000 and one full 65536-byte
										// chunk, 66536 is reported.
										transferred += len;
										this.t(1, transferred, WNK.eeu);
									}
								}
								catch (IgK ex)
								{
								    // An error recorded earlier in the loop, such as 204, takes
								    // precedence over the exception's code.
								    if (lastErrorCode == 0)
								    {
								        lastErrorCode = ex.g();
								        lastErrorMessage = ex.M();
								    }
								}
								catch (IOException ex)
								{
									lastErrorCode = 303;
									lastErrorMessage = "Could not read LocalFile: " + IgK.M(ex);
								}
								catch (Exception ex)
								{
									lastErrorCode = 204;
									lastErrorMessage = "Could not read LocalFile: " + IgK.M(ex);
								}
								finally
								{
									// Whether it succeeded or failed, the source is closed,
									// completion is reported for direction 1 and the channel is
									// shut down.
									if (lastErrorCode != 0)
									{
										this.G(lastErrorCode, lastErrorMessage);
									}
									this.LogVerbose("DI finished sending file." + (lastErrorCode == 0 ? "" : ("Error: " + lastErrorMessage)));
									try
									{
										if (sourceStream != null)
										{
											sourceStream.LfP();
										}
									}  
									catch (IOException)
									{
										this.G(305, "Failed to close sending file stream.");
									}
									sourceStream = null;
									this.Y(1, lastErrorCode, lastErrorMessage);
									this.W();
								}
							}
							else
							{
								this.uA();
							}
							break;
                        case StateReceiving:
                            // Waits in uA until HT, or W called from HA, moves the state away from
                            // StateReceiving.
                            while (state == StateReceiving)
                            {
                                this.uA();
                            }
                            break;
                        default:
                            this.uA();
                            break;
                    }
                }
                while (state != StateClosed && session != null && session.Ty());
                // Since W sets StateClosed, a state still open here means the loop ended because
                // session.Ty() returned false.
                if (state != StateClosed)
                {
                    lastErrorCode = 211;
                    lastErrorMessage = "PI disconnected";
                }
                this.LogVerbose("DI exit.");
                this.W();
                
                // Resetting to StateIdle with a zero offset lets C() report idle and lets j be
                // called again.
                worker = null;
                state = StateIdle;
                restartOffset = 0;
            }
        }
	}
}
