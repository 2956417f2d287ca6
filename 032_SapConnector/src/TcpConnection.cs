/*
 * Runs one TCP connection. It resolves and stores the remote and local endpoints, and it keeps
 * socket options such as buffer sizes, linger, keep-alive, TCP debug and blocking in fields until
 * a socket exists, then applies them once the socket connects. OnConnect creates or adopts a
 * socket and hands binding and connecting to a thread-pool worker, which ends in CompleteConnect.
 * ClearFlags starts each BeginReceive, and OnReceive passes the byte count to CommitWrite. SendRaw
 * sends in a loop and falls back to a pool worker that polls for writability. Callers wait by
 * looping on owner.q() until a worker sets a field and calls BufferCopier.M(abd).
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace SapConnector
{
	/// <summary>
	/// The IValueStore accessors below cover the remote and local host and port and the socket
	/// options; go by the fields each one touches, not by its name.
	/// </summary>
	internal class TcpConnection : BufferedConnection, IValueStore
	{
		/// <summary>
		/// Identity token for the pending remote lookup. ResolveRemoteHost ignores a callback whose
		/// state is not this exact object, so a late lookup cannot overwrite remoteAddress after
		/// its setter has returned.
		/// </summary>
		private object remoteResolveToken = null;
		private IPAddress remoteAddress = null;
		private object localResolveToken = null;
		private IPAddress localAddress = null;
		private string remoteHost = "";
		private int remotePort = 0;
		private bool useIPv6 = false;
		private string localHost = "";
		private int localPort = 0;
		/// <summary>
		/// 65536 when PlatformInfo.o() is below 6, otherwise 0. ApplySocketOptions only applies
		/// sizes above 2048, so 0 leaves the socket's own buffer size in place.
		/// </summary>
		private int receiveBufferSize = PlatformInfo.o() < 6 ? 65536 : 0;
		private int sendBufferSize = PlatformInfo.o() < 6 ? 65536 : 0;
		/// <summary>
		/// With lingerTime 0, enabled maps to LingerOption(false, 0), and disabled maps to
		/// LingerOption(true, 0), under which Close discards unsent data.
		/// </summary>
		private bool lingerEnabled = true;
		private int lingerTime = 0;
		private bool tcpDebug = false;
		private bool keepAlive = false;
		private int keepAliveTime = 0;
		private int keepAliveInterval = 0;
		/// <summary>
		/// Set by ConnectWorker and cleared by CompleteConnect. OnClosed skips both shutdowns while
		/// this is set and the socket is not yet connected.
		/// </summary>
		private bool connecting = false;
		private AsyncCallback receiveCallback = null;
		private WaitCallback resolveRemoteCallback = null;
		private WaitCallback resolveLocalCallback = null;
		private WaitCallback writableCallback = null;
		private WaitCallback connectCallback = null;

		/// <summary>
		/// The delegates are built once, so every BeginReceive and every ThreadPool call passes the
		/// same instances.
		/// </summary>
		internal TcpConnection(IMessagePump pump, System.Net.Sockets.Socket socket, Object state) : base(pump, socket, state)
		{
			receiveCallback = new AsyncCallback(OnReceive);
			resolveLocalCallback = new WaitCallback(ResolveLocalHost);
			resolveRemoteCallback = new WaitCallback(ResolveRemoteHost);
			writableCallback = new WaitCallback(WaitForWritable);
			connectCallback = new WaitCallback(ConnectWorker);
		}

		/// <summary>
		/// Returns the live socket's remote IP. Before a socket exists it returns the configured
		/// remoteHost string, which may be a name rather than an address.
		/// </summary>
		public String GetAltStringValue()
		{
			lock (abd)
			{
				if (activeSocket != null && activeSocket.RemoteEndPoint != null)
				{
					try
					{
						return ((IPEndPoint)activeSocket.RemoteEndPoint).Address.ToString();
					}
					catch (Exception ex)
					{
						throw new RfcException2(ex);
					}
				}
				else
				{
					return remoteHost;
				}
			}
		}

		/// <summary>
		/// Allowed only while no socket exists. An IP literal is parsed directly and "" clears the
		/// address. A name is resolved on a pool thread while this call loops until remoteAddress
		/// is set or the lookup fails.
		/// </summary>
		public void SetAltStringValue(String value)
		{
			lock (abd)
			{
				if (activeSocket != null)
					throw new RfcException2(101, "Cannot change the RemoteHost at this time. A connection is in progress.");
				remoteHost = (value != null) ? value : "";
				remoteAddress = null;
				if (remoteHost.Length == 0)
					return;
				if (IPAddress.TryParse(remoteHost, out remoteAddress))
					return;
				remoteAddress = null;
				// A fresh token for each lookup, so each worker can tell whether it is still
				// current.
				remoteResolveToken = new Object();
				try
				{
					owner.e();
					ThreadPool.QueueUserWorkItem(resolveRemoteCallback, remoteResolveToken);
					// Like the local-host loop, this loop exits when remoteAddress is set or a
					// failed lookup sets owner.abb.
					while (remoteAddress == null && owner.abb == null)
						owner.q();
				}
				finally
				{
					// Clearing the token in finally makes any late worker for this lookup return
					// without writing.
					remoteResolveToken = null;
				}
			}
		}

		public Int32 GetAltIntValue()
		{
			lock (abd)
			{
				if (activeSocket != null && activeSocket.RemoteEndPoint != null)
				{
					try
					{
						return ((IPEndPoint)activeSocket.RemoteEndPoint).Port;
					}
					catch (Exception ex)
					{
						throw new RfcException2(ex);
					}
				}
				else
				{
					return remotePort;
				}
			}
		}

		/// <summary>
		/// Prefers the live socket's local IP, then the configured localHost, and returns the
		/// machine's host name when localHost is empty.
		/// </summary>
		public String GetStringValue()
		{
			lock (abd)
			{
				if (activeSocket != null && activeSocket.LocalEndPoint != null)
				{
					try
					{
						return ((IPEndPoint)activeSocket.LocalEndPoint).Address.ToString();
					}
					catch (Exception ex)
					{
						throw new RfcException2(ex);
					}
				}
				else if (localHost.Length > 0)
				{
					return localHost;
				}
				else
				{
					return Dns.GetHostName();
				}
			}
		}

		/// <summary>
		/// Same flow as the remote-host setter, but uses localResolveToken, which ResolveLocalHost
		/// also clears itself.
		/// </summary>
		public void SetStringValue(String value)
		{
			lock (abd)
			{
				if (activeSocket != null)
				{
					String message = "Cannot change the LocalHost at this time. A connection is in progress.";
					throw new RfcException2(1119, message);
				}
				if (value == null)
					value = "";
				localHost = value;
				localAddress = null;
				if (localHost.Length == 0)
					return;
				if (IPAddress.TryParse(localHost, out localAddress))
					return;
				localResolveToken = new Object();
				try
				{
					owner.e();
					ThreadPool.QueueUserWorkItem(resolveLocalCallback, localResolveToken);
					while (localAddress == null && owner.abb == null)
						owner.q();
				}
				finally
				{
					localResolveToken = null;
				}
			}
		}

		public Int32 GetIntValue()
		{
			lock (abd)
			{
				if (activeSocket != null && activeSocket.LocalEndPoint != null)
				{
					try
					{
						return ((IPEndPoint)activeSocket.LocalEndPoint).Port;
					}
					catch (Exception ex)
					{
						throw new RfcException2(ex);
					}
				}
				else
				{
					return localPort;
				}
			}
		}

		/// <summary>
		/// Like the other endpoint setters, it refuses changes while any socket exists, connected
		/// or not.
		/// </summary>
		public void SetAltIntValue(Int32 value)
		{
			lock (abd)
			{
				if (activeSocket == null)
					remotePort = value;
				else
					throw new RfcException2(100, "Cannot change the RemotePort at this time. A connection is in progress.");
			}
		}

		/// <summary>
		/// A local port of 0 lets ConnectWorker pick a port, either by searching a range or by
		/// binding port 0.
		/// </summary>
		public void SetIntValue(Int32 value)
		{
			lock (abd)
			{
				if (activeSocket != null)
				{
					String message = "Cannot change the LocalPort at this time. A connection is in progress.";
					throw new RfcException2(106, message);
				}
				localPort = value;
			}
		}

		/// <summary>
		/// Only affects later DNS lookups; an address that is already resolved keeps its family.
		/// </summary>
		public void SetHidden(bool value)
		{
			useIPv6 = value;
		}

		public bool GetFlagValue()
		{
			return useIPv6;
		}

		public Int32 GetReceiveBufferLength()
		{
			lock (abd)
			{
				return receiveBuffer.Length;
			}
		}

		/// <summary>
		/// Unlike SetScale, this refuses a connected socket and replaces receiveBuffer with a new
		/// array of exactly value bytes.
		/// </summary>
		public void SetReceiveBufferSize(Int32 value)
		{
			lock (abd)
			{
				if (activeSocket != null && activeSocket.Connected)
					throw new RfcException2(0, "Cannot change the RecvBufferSize at this time. A connection is in progress.");
				if (activeSocket != null)
					activeSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, value);
				receiveBufferSize = value;
				receiveBuffer = new byte[value];
			}
		}

		/// <summary>
		/// Changes only the recorded size and, above 2048, the live socket option; receiveBuffer
		/// keeps its length, and errors are ignored.
		/// </summary>
		public void SetScale(Int32 value)
		{
			lock (abd)
			{
				if (activeSocket != null && activeSocket.Connected)
				{
					try
					{
						if (value > 2048)
							activeSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, value);
					}
					catch { }
				}
				receiveBufferSize = value;
			}
		}

		public Int32 GetPrecision()
		{
			lock (abd)
			{
				return receiveBufferSize;
			}
		}

		/// <summary>
		/// Send-buffer counterpart of SetScale: the field always changes, and the live option
		/// changes only above 2048.
		/// </summary>
		public void SetLength(Int32 value)
		{
			lock (abd)
			{
				if (activeSocket != null && activeSocket.Connected)
				{
					try
					{
						if (value > 2048)
							activeSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, value);
					}
					catch { }
				}
				sendBufferSize = value;
			}
		}

		public Int32 GetScale()
		{
			lock (abd)
			{
				return sendBufferSize;
			}
		}

		/// <summary>
		/// Takes effect only on a connected socket. Nothing is stored otherwise, and
		/// ApplySocketOptions does not set this option on connect.
		/// </summary>
		public void SetVisible(bool value)
		{
			lock (abd)
			{
				if (IsConnected())
				{
					try
					{
						activeSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.OutOfBandInline, value ? 1 : 0);
					}
					catch (Exception ex)
					{
						String message = "Could not set OutOfBand: " + ex.Message;
						throw new RfcException2(202, message);
					}
				}
			}
		}

		public bool GetOrdinalFlag()
		{
			lock (abd)
			{
				if (IsConnected())
				{
					return ((int)activeSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.OutOfBandInline)) != 0;
				}
				else
				{
					return false;
				}
			}
		}

		/// <summary>
		/// The live option follows the mapping noted at lingerEnabled. For example, enabled with
		/// lingerTime 5 gives LingerOption(true, 5), so Close waits up to 5 seconds. Failures are
		/// ignored, and the flag is still stored.
		/// </summary>
		public void SetEnabled(bool value)
		{
			lock (abd)
			{
				if (activeSocket != null && activeSocket.Connected)
				{
					try
					{
						LingerOption linger = null;
						if (value)
						{
							if (lingerTime == 0)
							{
								linger = new LingerOption(false, 0);
							}
							else
							{
								linger = new LingerOption(true, lingerTime);
							}
						}
						else
						{
							linger = new LingerOption(true, 0);
						}
						activeSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, linger);
					}
					catch { }
				}
				lingerEnabled = value;
			}
		}

		public bool IsHiddenFlag()
		{
			lock (abd)
			{
				return lingerEnabled;
			}
		}

		/// <summary>
		/// Stores the time and then reapplies the current enabled flag, so a connected socket picks
		/// up the new time at once.
		/// </summary>
		public void SetOrdinal(Int32 value)
		{
			lingerTime = value;
			SetEnabled(lingerEnabled);
		}

		public Int32 GetEnabledCount()
		{
			lock (abd)
			{
				return lingerTime;
			}
		}

		/// <summary>
		/// Enabling with a custom time or interval uses the KeepAliveValues control; otherwise it
		/// uses the plain KeepAlive option. Errors are ignored, and keepAlive is updated either
		/// way.
		/// </summary>
		public void SetEditable(bool value)
		{
			lock (abd)
			{
				if (activeSocket != null && activeSocket.Connected)
				{
					try
					{
						if (value && (keepAliveTime > 0 || keepAliveInterval > 0))
						{
							// Three 32-bit values: the on flag, the idle time and the interval,
							// both in milliseconds. For example, keepAliveTime 30000 with interval
							// 0 gives {1, 30000, 1000}.
							byte[] keepAliveValues = new byte[3 * 4];

							// value is true inside this branch, so the first word is 1.
							BitConverter.GetBytes((UInt32)(value ? 1 : 0)).CopyTo(keepAliveValues, 0);
							BitConverter.GetBytes((UInt32)(keepAliveTime > 0 ? keepAliveTime : 7200000)).CopyTo(keepAliveValues, 4);
							BitConverter.GetBytes((UInt32)(keepAliveInterval > 0 ? keepAliveInterval : 1000)).CopyTo(keepAliveValues, 8);
							activeSocket.IOControl(IOControlCode.KeepAliveValues, keepAliveValues, null);
						}
						else
						{
							activeSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, value ? 1 : 0);
						}
					}
					catch { }
				}
				keepAlive = value;
			}
		}

		public bool IsRequired()
		{
			lock (abd)
			{
				return keepAlive;
			}
		}

		/// <summary>
		/// Any positive time or interval turns keep-alive on. For example, with keepAlive false,
		/// SetWidth(60000) calls SetEditable(true). Setting both time and interval to 0 leaves
		/// keepAlive unchanged.
		/// </summary>
		public void SetWidth(Int32 value)
		{
			lock (abd)
			{
				keepAliveTime = value;
				SetEditable(value > 0 || keepAliveInterval > 0 || keepAlive);
			}
		}

		public Int32 GetEditableCount()
		{
			lock (abd)
			{
				return keepAliveTime;
			}
		}

		public void SetPrecision(Int32 value)
		{
			lock (abd)
			{
				keepAliveInterval = value;
				SetEditable(keepAliveTime > 0 || value > 0 || keepAlive);
			}
		}

		public Int32 GetWidth()
		{
			lock (abd)
			{
				return keepAliveInterval;
			}
		}

		public void SetRequired(bool value)
		{
			lock (abd)
			{
				if (activeSocket != null && activeSocket.Connected)
				{
					try
					{
						activeSocket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug, value);
					}
					catch { }
				}
				tcpDebug = value;
			}
		}

		public bool IsVisible()
		{
			lock (abd)
			{
				return tcpDebug;
			}
		}

		/// <summary>
		/// Applied to the live socket when connected, and also kept as the default that
		/// ApplySocketOptions sets on the next connection.
		/// </summary>
		public void SetFlagValue(bool value)
		{
			lock (abd)
			{
				if (IsConnected())
					activeSocket.Blocking = value;
				defaultBlocking = value;
			}
		}

		public bool GetAltIntFlag()
		{
			lock (abd)
			{
				if (activeSocket != null)
					return activeSocket.Blocking;
				else
					return defaultBlocking;
			}
		}

		public bool GetBoolValue()
		{
			return HasPendingData();
		}

		/// <summary>
		/// Starts the next receive. wroteData is cleared before the receive is started, so repeated
		/// calls do nothing until it is set again.
		/// </summary>
		public override void ClearFlags()
		{
			if (wroteData == false)
				return;
			Int32 freeSpace = GetFreeSpace();
			if (freeSpace > 0)
			{
				wroteData = false;
				byte[] target = receiveBuffer;
				Int32 targetOffset = writePos;
				// With a readHandler, when hJ() is true, data comes from readHandler.r straight
				// into the free space. writePos then advances through WrapIndex, and no socket
				// receive starts. Otherwise the socket read goes into overflowBuffer from offset
				// 0.
				if (readHandler != null)
				{
					if (readHandler.hJ())
					{
						Int32 read = readHandler.r(target, targetOffset, freeSpace);
						owner.w(1, target, targetOffset, read);
						writePos = WrapIndex(writePos, read);
						wroteData = true;
						ClearIndex();
						return;
					}
					target = overflowBuffer;
					targetOffset = 0;
					freeSpace = overflowBuffer.Length;
				}
				try
				{
					activeSocket.BeginReceive(target, targetOffset, freeSpace, SocketFlags.None, receiveCallback, activeSocket);
				}
				catch (Exception ex)
				{
					// The failure is recorded, not thrown. If the connection is paused with data
					// still pending, only pauseRequested is set.
					SetPending(new RfcException2(ex));
					try
					{
						if (isPaused && GetBoolValue())
							pauseRequested = true;
						else
							SetFlags(false, false);
					}
					catch { }
				}
			}
		}

		/// <summary>
		/// Sends urgent data synchronously. An empty array or an unconnected socket sends nothing
		/// and raises no error.
		/// </summary>
		public void SetRawBytes(byte[] value)
		{
			if (value != null && value.Length > 0 && IsConnected())
			{
				try
				{
					activeSocket.Send(value, 0, value.Length, SocketFlags.OutOfBand);
				}
				catch (Exception ex)
				{
					String message = "Error sending TCP urgent data: " + ex.Message;
					throw new RfcException2(0, message);
				}
			}
		}

		/// <summary>
		/// lastCount totals the bytes this call sent. sendSocket is captured so that, if
		/// activeSocket changes mid-send, the call fails with 1117 instead of writing to the new
		/// socket.
		/// </summary>
		public override void SendRaw(byte[] buffer, Int32 offset, Int32 count, Int32 mode, bool blocking)
		{
			lastCount = 0;
			try
			{
				reconnectAllowed = true;
				worker = BufferCopier.N();
				Socket sendSocket = activeSocket;
				// Send may accept less than asked. For example, count 10000 with Send returning
				// 4000 leaves offset +4000, count 6000 and lastCount 4000, and a blocking call
				// loops for the rest.
				while (count > 0)
				{
					lock (abd)
					{
						while (pendingError == null && blocking && activeSocket != null && sendSocket == activeSocket)
						{
							// Poll takes microseconds, so each check waits up to 1 ms before
							// owner.q() runs.
							if (activeSocket.Poll(1000, SelectMode.SelectWrite))
								break;
							owner.q();
						}
						if (pendingError != null)
							throw pendingError;
						WaitForDelay();
						if (sendSocket != activeSocket || activeSocket == null)
							throw new RfcException2(1117, "Action impossible while not connected.");
					}
					try
					{
						Int32 sent = activeSocket.Send(buffer, offset, count, SocketFlags.None);
						owner.EJ(sent);
						if (mode != 1)
						{
							byte[] sentData = (sent < buffer.Length) ? CertificateEncoder.P(buffer, offset, sent) : buffer;
							SetIndexedBytes(sent, sentData);
						}
						lastCount += sent;
						offset += sent;
						count -= sent;
						lock (abd)
						{
							sampleStart = ArrayHelper.f();
							bytesInSample += sent;
						}
						// A non-blocking call returns after the first Send, and lastCount may be
						// partial.
						if (!blocking)
							break;
					}
					catch (Exception ex)
					{
						// Error code 10035 is treated as retryable: a worker polls for
						// writability. Any other error closes the socket, records the error and
						// rethrows it.
						if (!(ex is SocketException && ((SocketException)ex).ErrorCode == 10035))
						{
							RfcException2 error = new RfcException2(ex);
							lock (abd)
							{
								reconnectAllowed = false;
								if (activeSocket != null && activeSocket.Connected)
								{
									OnClosed();
									SetErrorDetail(error);
								}
							}
							throw error;
						}
						lock (abd)
						{
							SendContext context = new SendContext(activeSocket, blocking);
							ThreadPool.QueueUserWorkItem(writableCallback, context);
							if (!blocking)
								throw new RfcException2(135, "Operation would block.");
							while (!skipBlock)
							{
								try
								{
									owner.q();
								}
								catch (Exception waitEx)
								{
									// Tells the WaitForWritable worker that no sender is waiting
									// any longer.
									context.AllowBlocking = false;
									throw waitEx;
								}
							}
							skipBlock = false;
						}
					}
				}
				// After a complete send, skipBlock stays true.
				skipBlock = true;
			}
			finally
			{
				// OnClosed's wait loop reads reconnectAllowed and worker, so both are reset
				// however the send ends.
				reconnectAllowed = false;
				worker = null;
			}
		}

		/// <summary>
		/// Resets owner.abb and the ring indices. Requires remoteAddress to have been resolved by
		/// the remote-host setter.
		/// </summary>
		protected override void OnConnect()
		{
			owner.abb = null;
			readPos = scanPos = writePos = 0;
			connectionState = 0;
			if (remoteAddress == null)
				throw new RfcException2(102, "The RemoteHost address is invalid.");
			// With no local host set, binding uses the wildcard address of the remote address's family,
			// which is the family of the socket created below.
			if (localAddress == null)
				localAddress = remoteAddress.AddressFamily == AddressFamily.InterNetworkV6 ? IPAddress.IPv6Any : IPAddress.Any;
			// A socket passed to the constructor is adopted once and then dropped. An already
			// connected socket completes synchronously, and any other socket connects on a pool
			// thread.
			if (socket != null)
			{
				activeSocket = socket;
				socket = null;
			}
			else
				activeSocket = new System.Net.Sockets.Socket(remoteAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
			if (activeSocket.Connected == false)
				ThreadPool.QueueUserWorkItem(connectCallback, activeSocket);
			else
				CompleteConnect(activeSocket);
		}

		/// <summary>
		/// Runs on a pool thread. Bind and connect errors go into pendingError instead of being
		/// thrown, and CompleteConnect always runs so they are reported there.
		/// </summary>
		private void ConnectWorker(Object state)
		{
			lock (abd)
			{
				if (state != activeSocket)
					return;
				connecting = true;
			}
			try
			{
				if (activeSocket.Connected == false)
				{
					if (localPort == 0 && IsBoolSet())
					{
						bool bound = false;
						// Tries ports upward from 512 + ArrayHelper.f() % 300 and stops before
						// 1000. For example, a remainder of 100 starts at 612 and tries up to 388
						// ports.
						Int32 port = 512 + (Int32)(ArrayHelper.f() % 300);
						while (bound == false && port < 1000)
						{
							try
							{
								activeSocket.Bind(new IPEndPoint(localAddress, port));
								bound = true;
							}
							catch (SocketException) { owner.EJ(0); }
							++port;
						}
						if (bound == false)
							pendingError = new RfcException2(5001, "All addresses are in use at this moment.");
					}
					else
					{
						try
						{
							activeSocket.Bind(new IPEndPoint(localAddress, localPort));
						}
						catch (Exception ex)
						{
							pendingError = new RfcException2(ex, 5001, "Could not bind to LocalPort.");
						}
					}
					if (pendingError == null)
					{
						try
						{
							activeSocket.Connect(new IPEndPoint(remoteAddress, remotePort));
						}
						catch (Exception ex)
						{
							pendingError = new RfcException2(ex, 700, "Connection failed: " + ex.Message);
						}
					}
				}
				CompleteConnect(activeSocket);
			}
			catch { }
		}

		/// <summary>
		/// Called from CompleteConnect under lock (abd). Each option is applied on its own; if one
		/// fails, the socket's actual value is read back into the field so the getters match the
		/// socket.
		/// </summary>
		private void ApplySocketOptions()
		{
			activeSocket.Blocking = defaultBlocking;
			try
			{
				activeSocket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug, tcpDebug ? 1 : 0);
			}
			catch
			{
				try
				{
					tcpDebug = ((int)activeSocket.GetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.Debug)) == 1;
				}
				catch { }
			}
			try
			{
				// SetEditable takes lock (abd) again, which C# allows on the same thread.
				SetEditable(keepAlive);
			}
			catch
			{
				try
				{
					keepAlive = ((int)activeSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive)) == 1;
				}
				catch { }
			}
			try
			{
				if (receiveBufferSize > 2048)
					activeSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, receiveBufferSize);
			}
			catch
			{
				try
				{
					receiveBufferSize = (Int32)activeSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer);
				}
				catch { }
			}
			try
			{
				if (sendBufferSize > 2048)
					activeSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, sendBufferSize);
			}
			catch
			{
				try
				{
					sendBufferSize = (Int32)activeSocket.GetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer);
				}
				catch { }
			}
			LingerOption linger = null;
			try
			{
				if (lingerEnabled)
				{
					if (lingerTime == 0)
					{
						linger = new LingerOption(false, 0);
					}
					else
					{
						linger = new LingerOption(true, lingerTime);
					}
				}
				else
				{
					linger = new LingerOption(true, 0);
				}
				activeSocket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Linger, linger);
			}
			catch { }
		}

		/// <summary>
		/// Errors from each shutdown and from Close go to SetPending, so the close continues. The
		/// indices are always reset, even with no socket.
		/// </summary>
		protected override void OnClosed()
		{
			wroteData = writeEnabled = false;
			if (activeSocket != null)
			{
				if (!connecting || activeSocket.Connected)
				{
					try
					{
						activeSocket.Shutdown(SocketShutdown.Receive);
					}
					catch (Exception ex)
					{
						SetPending(new RfcException2(ex));
					}
					// Between the two shutdowns, it waits while a SendRaw has reconnectAllowed set
					// and connectionState is neither 0 nor 2. The wait ends early when worker
					// equals BufferCopier.N().
					while (reconnectAllowed && connectionState != 0 && connectionState != 2)
					{
						if (worker == BufferCopier.N())
							break;
						owner.q();
					}
					try
					{
						activeSocket.Shutdown(SocketShutdown.Send);
					}
					catch (Exception ex)
					{
						SetPending(new RfcException2(ex));
					}
				}
				try
				{
					activeSocket.Close();
				}
				catch (Exception ex)
				{
					SetPending(new RfcException2(ex));
				}
				activeSocket = null;
			}
			readPos = scanPos = writePos = 0;
			connectionState = 0;
		}

		/// <summary>
		/// Picks the first address of the preferred family (IPv6 when useIPv6 is set, otherwise
		/// IPv4) and falls back to the first entry. For example, an IPv6 entry followed by an IPv4
		/// entry yields the IPv4 one when useIPv6 is false. An empty list throws and sets
		/// owner.abb, which ends the setter's wait.
		/// </summary>
		private void ResolveLocalHost(Object state)
		{
			lock (abd)
			{
				if (state != localResolveToken)
					return;
				try
				{
					IPHostEntry entry = Dns.GetHostEntry(localHost);
					localAddress = entry.AddressList[0];
					for (int index = 0; index < entry.AddressList.Length; ++index)
					{
						if (entry.AddressList[index].AddressFamily == (useIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork))
						{
							localAddress = entry.AddressList[index];
							break;
						}
					}
				}
				catch (Exception ex)
				{
					owner.abb = new RfcException2(ex);
				}
				localResolveToken = null;
				BufferCopier.M(abd);
			}
		}

		/// <summary>
		/// Same selection as ResolveLocalHost. The token is cleared by the setter's finally block,
		/// not here.
		/// </summary>
		private void ResolveRemoteHost(Object state)
		{
			lock (abd)
			{
				if (state != remoteResolveToken)
					return;
				try
				{
					IPHostEntry entry = Dns.GetHostEntry(remoteHost);
					remoteAddress = entry.AddressList[0];
					for (int index = 0; index < entry.AddressList.Length; ++index)
					{
						if (entry.AddressList[index].AddressFamily == (useIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork))
						{
							remoteAddress = entry.AddressList[index];
							break;
						}
					}
				}
				catch (Exception ex)
				{
					owner.abb = new RfcException2(ex);
				}
				BufferCopier.M(abd);
			}
		}

		/// <summary>
		/// Copies the culture names from owner.Y() and owner.j() onto the callback thread when
		/// CertificateEncoder.vO returns false for them, ignoring failures.
		/// </summary>
		private void OnReceive(IAsyncResult result)
		{
			lock (abd)
			{
				try
				{
					if (CertificateEncoder.vO(owner.Y()) == false)
						Thread.CurrentThread.CurrentUICulture = new CultureInfo(owner.Y());
					if (CertificateEncoder.vO(owner.j()) == false)
						Thread.CurrentThread.CurrentCulture = new CultureInfo(owner.j());
				}
				catch { }
				// A completion from a socket that is no longer active is ignored.
				if (result.AsyncState != activeSocket)
					return;
				Int32 received = 0;
				try
				{
					received = activeSocket.EndReceive(result);
				}
				catch (Exception ex)
				{
					// When IsLongSet() is true, the listed socket errors are dropped unless a send
					// has reconnectAllowed set. CommitWrite still runs, with 0 on any failure.
					if (IsLongSet())
					{
						if (ex is SocketException)
						{
							switch (((SocketException)ex).ErrorCode)
							{
								case 995:
								case 10052:
								case 10053:
								case 10054:
									if (reconnectAllowed == false)
										ex = null;
									break;
								default:
									break;
							}
						}
					}
					if (ex != null)
					{
						pendingError = new RfcException2(ex);
					}
				}
				CommitWrite(received);
			}
		}

		/// <summary>
		/// Polls for up to 1 ms per pass and calls BufferCopier.t(abd, 10) between polls. It
		/// returns quietly if the socket is replaced. Once writable, it sets skipBlock, the flag
		/// SendRaw waits on.
		/// </summary>
		private void WaitForWritable(Object state)
		{
			lock (abd)
			{
				SendContext context = (SendContext)state;
				Object target = context.Socket;
				while (skipBlock == false)
				{
					if (activeSocket == null || target != activeSocket)
						return;
					try
					{
						skipBlock = activeSocket.Poll(1000, SelectMode.SelectWrite);
						BufferCopier.t(abd, 10);
						// When the sender has stopped waiting, owner.P(1) is called on each pass
						// and ClearState runs at the end.
						if (context.AllowBlocking == false)
							owner.P(1);
					}
					catch (Exception) { }
				}
				if (target != activeSocket)
					return;
				skipBlock = true;
				if (context.AllowBlocking == false)
					ClearState();
				BufferCopier.M(abd);
			}
		}

		/// <summary>
		/// On success, it applies options, sets connectionState to 1, and sets skipBlock and
		/// wroteData so sends don't wait and ClearFlags can start a receive. On failure, it resets
		/// state, reports pendingError and clears it.
		/// </summary>
		private void CompleteConnect(Object state)
		{
			try
			{
				lock (abd)
				{
					connecting = false;
					if (activeSocket != null && activeSocket.Connected)
					{
						ApplySocketOptions();
						connectionState = 1;
						skipBlock = wroteData = true;
						ShutdownSocket();
						// If the socket was replaced, this returns before ClearIndex and before
						// BufferCopier.M(abd).
						if (state != activeSocket)
							return;
						ClearIndex();
					}
					else
					{
						ResetState();
						HandleError(pendingError);
						pendingError = null;
					}
					BufferCopier.M(abd);
				}
			}
			catch { }
		}

		/// <summary>
		/// Passed to WaitForWritable. It pairs the socket the send used with whether the sender is
		/// still waiting.
		/// </summary>
		private sealed class SendContext
		{
			public Object Socket = null;
			public bool AllowBlocking = false;

			public SendContext(Object socket, bool allowBlocking)
			{
				Socket = socket;
				AllowBlocking = allowBlocking;
			}
		}
	}
}
