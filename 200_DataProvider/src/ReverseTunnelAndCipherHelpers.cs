/*
 * Runs SSH reverse (remote) port forwarding. It asks the server to listen on remote ports, accepts
 * the forwarded-tcpip channels the server opens, and pipes each channel to a local TCP connection
 * through a buffered forwarder. ReverseTunnelHandler keeps per-port tables of targets. It
 * snapshots them when a session closes and replays the forward requests after an automatic
 * reconnect, with a retry count and state kept per port. A TunnelForwarder moves bytes between the
 * socket and the SSH channel, with high-water backpressure in both directions, and it is driven
 * from the idle timer until channel and socket are both closed. The helper classes map SSH cipher
 * and MAC names to sizes, compute an Adler-32 checksum and map an AES strength level to key and IV
 * lengths.
 */
using System;
namespace DataProvider
{
	using System.Collections;
	
	using System.Net.Sockets;
	using System.Security.Cryptography;
	
	
	/// <summary>
	/// The handler is an SSH client that owns the reverse-tunnel state and passes its events on to
	/// an optional ReverseTunnelComponent. Every forwarded channel whose remote port has a
	/// registered target gets a TunnelForwarder, which is kept in forwarders until
	/// ServiceForwarders finds it fully closed.
	/// </summary>
	internal sealed class ReverseTunnelHandler : SshClient
	{
		public void  SetForwardingHost(System.String host)
		{
			this.forwardingHost = host;
		}
		public System.String GetForwardingHost()
		{
			System.String host;
			host = this.forwardingHost;
			return host;
		}
		public void  SetForwardingPort(int port)
		{
			forwardingPort = port;
		}
		public int GetForwardingPort()
		{
			int port;
			port = forwardingPort;
			return port;
		}
		private ReverseTunnelComponent owner = null;
		/// <summary>
		/// Remote port of the most recent tcpip-forward request; when port 0 was requested, this
		/// holds the port the server allocated.
		/// </summary>
		private int forwardedPort = 0;
		private ItemList forwarders = new ItemList();
		private System.String forwardingHost = "";
		private int forwardingPort = 0;
		/// <summary>
		/// Maps each established remote port to the local host that connections on it are relayed
		/// to; HandleChannelOpen looks up incoming channels here.
		/// </summary>
		internal System.Collections.Hashtable forwardingHosts = new System.Collections.Hashtable(); // Reverse Tunnels.
		/// <summary>
		/// Maps each established remote port to the local target port, paired with forwardingHosts.
		/// </summary>
		internal System.Collections.Hashtable forwardingPorts = new System.Collections.Hashtable(); // Ports on local.
		/// <summary>
		/// Maps each established remote port to the bind address it was requested with, so the
		/// request can be repeated on reconnect.
		/// </summary>
		internal System.Collections.Hashtable bindAddresses = new System.Collections.Hashtable();
		/// <summary>
		/// Copies of the three live tables, taken in OnSessionClosed; ReconnectOnce walks
		/// savedBindAddresses and replays each port from these.
		/// </summary>
		internal System.Collections.Hashtable savedForwardingHosts = new System.Collections.Hashtable(); // Tunnels struct for re-establish.
		internal System.Collections.Hashtable savedForwardingPorts = new System.Collections.Hashtable();
		internal System.Collections.Hashtable savedBindAddresses = new System.Collections.Hashtable(); // Server machine ip when re-establishing.
		/// <summary>
		/// Per-port reconnect state: 0 means still to try, 1 re-established, 2 cancelled by the
		/// reconnect-attempt handler, 3 retry limit exceeded.
		/// </summary>
		internal System.Collections.Hashtable retryStates = new System.Collections.Hashtable();
		/// <summary>
		/// Per-port count of failed re-forward attempts; it is reset to 0 on success.
		/// </summary>
		internal System.Collections.Hashtable retryCounts = new System.Collections.Hashtable();
		internal bool reconnectPending = false;
		/// <summary>
		/// When nonzero, ReconnectOnce calls CloseZombieSessions after each failed re-forward that
		/// has not yet exhausted its retries.
		/// </summary>
		private int zombieTrigger = 0;
		/// <summary>
		/// Buffer limit given to each new forwarder through SetBufferLimit (256 KiB by default); it
		/// is the high-water mark for backpressure.
		/// </summary>
		private int connectionBufferSize = 262144;
		/// <summary>
		/// Socket timeout, in the units SetTimeout expects, applied to each new forwarder.
		/// </summary>
		private int connectionTimeout = 60;
		/// <summary>
		/// Re-entrancy guard so that an idle tick arriving while ServiceForwarders runs returns at
		/// once.
		/// </summary>
		private bool checking = false;
		/// <summary>
		/// When non-empty, passed to SetLocalHost on each new forwarder before it connects.
		/// </summary>
		private System.String forwardingLocalHost;
		public ReverseTunnelHandler(System.Object owner, System.Object syncRoot):base(owner, syncRoot)
		{
			if (owner is ReverseTunnelComponent)
				this.owner = (ReverseTunnelComponent) owner;
			Reset();
		}
		/// <summary>
		/// Restores defaults and empties the live tunnel tables. The saved tables and the retry
		/// tables are left alone, so a reconnect can still replay the tunnels after
		/// OnConnectionReset runs this. It also turns auto-reconnect on and sets a 30-unit
		/// keep-alive.
		/// </summary>
		private void  Reset()
		{
			forwardedPort = 0;
			forwarders = new ItemList();
			this.forwardingHost = "";
			forwardingPort = 0;
			connectionBufferSize = 262144;
			this.connectionTimeout = 60;
			this.checking = false;
			forwardingHosts = new System.Collections.Hashtable();
			forwardingPorts = new System.Collections.Hashtable();
			bindAddresses = new System.Collections.Hashtable();
			zombieTrigger = 0;
			this.SetAutoReconnect(1);
			SetKeepAliveInterval(30);
			forwardingLocalHost = "";
		}
		public override void  AttachHandlers(System.Object handlerOwner)
		{
			if (handlerOwner is ReverseTunnelComponent)
				owner = (ReverseTunnelComponent) handlerOwner;
			base.AttachHandlers(handlerOwner);
		}
		public override void  OnConnectionReset()
		{
			base.OnConnectionReset();
			Reset();
		}
		/// <summary>
		/// A bare key reads a value and returns it as a string. A key with a value sets it and then
		/// falls through to return "". Keys not listed here go to the base class. For
		/// MaxChannelTransferRate, when no forwarder is found for the indexed channel, both reading
		/// and writing return "" and change nothing.
		/// </summary>
		protected internal override System.String ApplyConfigOption(ConfigEntry entry)
		{
			if (entry.KeyIs("ForwardedPort") && entry.IsBareKey())
			{
				return forwardedPort + "";
			}
			else if (entry.KeyIs("ForwardingHost"))
			{
				if (entry.IsBareKey())
				{
					return GetForwardingHost();
				}
				SetForwardingHost(entry.GetRawValue());
			}
			else if (entry.KeyIs("ForwardingPort"))
			{
				if (entry.IsBareKey())
				{
					return GetForwardingPort() + "";
				}
				SetForwardingPort(entry.GetInt());
			}
			else if (entry.KeyIs("ForwardingConnectionTimeout"))
			{
				if (entry.IsBareKey())
				{
					return connectionTimeout + "";
				}
				this.connectionTimeout = entry.GetInt();
			}
			else if (entry.KeyIs("ForwardingConnectionBufferSize"))
			{
				if (entry.IsBareKey())
				{
					// Reports connectionBufferSize through this class's own getter, which returns
					// that field.
					return GetCompressionAlgorithms() + "";
				}
				SetConnectionBufferSize(entry.GetInt());
			}
			else if (entry.KeyIs("forwardingLocalHost"))
			{
				if (entry.IsBareKey())
				{
					return forwardingLocalHost + "";
				}
				forwardingLocalHost = entry.GetRawValue();
			}
			else if (entry.KeyIs("zombieTrigger"))
			{
				if (entry.IsBareKey())
				{
					return zombieTrigger + "";
				}
				zombieTrigger = entry.GetInt();
			}
			else if (entry.KeyIs("MaxChannelTransferRate"))
			{
				System.String channelName = entry.GetIndexText();
				TunnelForwarder forwarder = FindForwarder(GetChannel(channelName));
				if (forwarder != null)
				{
					if (entry.IsBareKey())
					{
						return forwarder.GetMaxTransferRate() + "";
					}
					forwarder.SetMaxTransferRate(entry.GetLong());
				}
			}
			else
			{
				return base.ApplyConfigOption(entry);
			}
			return "";
		}
		/// <summary>
		/// Sends an SSH global request (message 80) asking the server to listen on
		/// bindAddress:remotePort and relay connections back. It waits for request-success (81) or
		/// request-failure (82). Only on success are the port's target and bind address stored in
		/// the live tables, so later forwarded-tcpip channels for that port get a forwarder. A port
		/// that already has a string host entry is refused before anything is sent.
		/// </summary>
		private void  RequestRemoteForward(System.String bindAddress, int remotePort, System.String host, int port)
		{
			System.Object existing = SystemUtils.SyncGet(forwardingHosts, remotePort);
			if (existing != null && existing is System.String)
				throw new ArchiveException(1098, "The forwarding port already exists.");
			else
			{
				// These single-target fields are overwritten by every request; per-port lookups
				// use the tables filled below.
				forwardingHost = host;
				forwardingPort = port;
				forwardedPort = remotePort;
				PacketBuffer request = SshTransportBase.CreatePacket(80);
				request.WriteString("tcpip-forward");
				request.WriteBool(true);
				request.WriteString(bindAddress);
				request.WriteInt32(remotePort);
				System.Byte[] expected = new byte[]{81, 82};
				PacketBuffer reply = this.SendAndWait(request, expected);
				if (SshTransportBase.GetMessageType(reply) == 81)
				{
					// Requesting port 0 lets the server pick the port. Its reply carries the
					// chosen number, which then becomes the table key.
					if (remotePort == 0)
						forwardedPort = reply.ReadInt32();
					SystemUtils.SyncSet(forwardingHosts, forwardedPort, host);
					SystemUtils.SyncSet(forwardingPorts, forwardedPort, port);
					SystemUtils.SyncSet(bindAddresses, forwardedPort, bindAddress);
					OnHostEvent("TunnelConnected", 0, "SSH Reverse Tunnel on port " + forwardedPort + " established.", "");
				}
				else
					throw new ArchiveException(1098, "Peer rejected tcpip-forward request.");
			}
		}
		/// <summary>
		/// Answers a server-initiated channel open. The channel id, window and max packet fields
		/// are read first, then the type-specific fields. A forwarded-tcpip channel gets its target
		/// copied from the tables by connected port, and the owner may veto it through the accept
		/// flag. The reply is either an open confirmation (91) or an open failure (92).
		/// </summary>
		protected internal override void  HandleChannelOpen(PacketBuffer packet)
		{
            System.String channelType = packet.ReadString();
            int senderChannel = packet.ReadInt32();
            long windowSize = packet.ReadInt32();
            int maxPacket = packet.ReadInt32();
			ReverseTunnelChannel channel = null;
			try
			{
				// CreateChannel failures are reported but not rethrown; channel then stays null,
				// accept becomes false and the open is refused below.
				channel = ((ReverseTunnelChannel) this.CreateChannel(channelType));
			}
			catch (ArchiveException ex)
			{
				OnError(ex.GetCode(), ex.GetMessageText());
			}
			try
			{
				bool[] accept = new bool[]{channel != null};
				if (channel != null && StringHelper.AreEqual(channelType, "forwarded-tcpip"))
				{
					System.String connectedAddress = packet.ReadString();
					int connectedPort = packet.ReadInt32();
					System.String originatorAddress = packet.ReadString();
					int originatorPort = packet.ReadInt32();
					channel.SetRemoteAddress(connectedAddress);
					channel.SetRemotePort(connectedPort);
					channel.SetBoundAddress(originatorAddress);
					channel.SetBoundPort(originatorPort);
					System.Object host = SystemUtils.SyncGet(forwardingHosts, connectedPort);
					// A channel is linked to a local target only when its connected port was
					// registered by RequestRemoteForward. Later callbacks use HasOriginator to
					// tell such channels apart.
					if (host != null && host.ToString().Length > 0)
					{
						channel.SetOriginatorHost(host.ToString());
						channel.SetOriginatorPort((int) SystemUtils.SyncGet(forwardingPorts, connectedPort));
					}
					NotifyTunnelOpened(channel.GetChannelData(), channelType, connectedAddress, connectedPort, originatorAddress, originatorPort, accept);
				}
				if (accept[0])
				{
					channel.SetRemoteInfo(senderChannel, windowSize, maxPacket);
					packet = SshTransportBase.CreatePacket(91);
					packet.WriteInt32(channel.GetRemoteChannel());
					packet.WriteInt32(channel.GetLocalChannel());
					packet.WriteInt32(channel.GetRemoteWindow());
					packet.WriteInt32(channel.GetMaxPacket());
					OnChannelOpened(channel);
				}
				else
				{
					// Open failure with reason code 2, a description, and an empty language tag,
					// as the SSH connection protocol lays out the message.
					packet = SshTransportBase.CreatePacket(92);
					packet.WriteInt32(senderChannel);
					packet.WriteInt32(2);
					packet.WriteString("Connection denied by software.");
					packet.WriteString("");
					if (channel != null)
						FlushChannelData(channel);
				}
				SendPlainPacket(packet);
			}
			catch (ArchiveException ex)
			{
				FlushChannelData(channel);
				throw ex;
			}
		}
		protected internal override SshChannel CreateChannelObject(SshTransportBase transport, System.String channelType, System.String name)
		{
			SshChannel channel = new ReverseTunnelChannel(this, channelType, name == null?"":name);
			return channel;
		}
		
		/// <summary>
		/// Opens a throwaway connection in mode 5 to the server host on the tunnel port and drops
		/// it at once. All errors are swallowed so the retry loop goes on.
		/// </summary>
		private void  CloseZombieSessions(int port)
		{
			LogInfo("Attempting to close remote zombie sessions.");
			try
			{
				ChannelInfo probe = new ChannelInfo(null, new System.Object());
				probe.SetMode(5);
				probe.Connect(((SshTransportBase) this).GetRemoteIdentity(), port);
				probe.Disconnect();
			}
			catch (System.Exception)
			{
				// If we can't connect to close remote tunnel, sound exit.
			}
		}
		/// <summary>
		/// After the base reconnect, replays each saved tunnel once the session is authenticated
		/// and OnReconnected has set reconnectPending. base.GetCompressionAlgorithms() is the
		/// SshClient method, not this class's buffer getter, and it acts as a per-port retry limit;
		/// zero or less means unlimited. A port counts as handled once its state is nonzero or its
		/// retries are used up. When every saved port is handled, the saved and retry tables are
		/// cleared and reconnectPending drops.
		/// </summary>
		protected internal override void  ReconnectOnce()
		{
            base.ReconnectOnce();
			if (IsAuthenticated() && reconnectPending)
			{
				lock (SyncRoot)
				{
					System.Collections.IEnumerator ports = SystemUtils.GetSafeKeyEnumerator(savedBindAddresses);
					int handled = 0;
					while (ports.MoveNext())
					{
						int port = (int) ports.Current;
						System.Object stateValue = SystemUtils.SyncGet(retryStates, port);
						int state = 0;
						if (stateValue != null)
							state = (int) stateValue;
						if (state != 0)
						{
							// 3 or 2
							handled++;
						}
						else
						{
							int retries = 0;
							if (base.GetCompressionAlgorithms() > 0)
							{
								System.Object retriesValue = SystemUtils.SyncGet(retryCounts, port);
								if (retriesValue != null)
									retries = (int) retriesValue;
								if (retries >= base.GetCompressionAlgorithms())
								{
									handled++;
									continue;
								}
							}
							try
							{
								bool[] cancel = new bool[1];
								// Attempts left after this one. Example: limit 3 and 2 earlier
								// failures gives remaining 1, so attempt 3 is reported with 0
								// left.
								int remaining = base.GetCompressionAlgorithms() <= 0?0:(base.GetCompressionAlgorithms() - retries);
								CheckReconnectAllowed(((SshTransportBase) this).GetRemoteIdentity(), this.GetSocketTimeout(), retries + 1, remaining - 1, base.GetCompressionAlgorithms(), this.GetRetryInterval(), 1, port, cancel);
								// The owner's reconnect-attempt handler can cancel one port. That
								// port is marked state 2 and is skipped without waiting.
								if (cancel[0])
								{
									handled++;
									SystemUtils.SyncSet(retryStates, port, 2);
									continue;
								}
								RequestRemoteForward(SystemUtils.SyncGet(savedBindAddresses, port).ToString(), port, SystemUtils.SyncGet(savedForwardingHosts, port).ToString(), (int) SystemUtils.SyncGet(savedForwardingPorts, port));
								SystemUtils.SyncSet(retryCounts, port, 0);
								SystemUtils.SyncSet(retryStates, port, 1);
								handled++;
							}
							catch (System.Exception ex)
							{
								retries++;
								SystemUtils.SyncSet(retryCounts, port, retries);
								SystemUtils.SyncSet(retryStates, port, 0);
								OnError(ArchiveException.GetCode(ex), ArchiveException.GetMessageText(ex));
								LogInfo("Re-establishing SSH Reverse Tunnel on port " + port + " failed.");
								// Example: limit 3 and a third failure makes retries 3, so the
								// port is marked 3, counted as handled and reported once with code
								// 1057.
								if (base.GetCompressionAlgorithms() > 0 && retries >= base.GetCompressionAlgorithms())
								{
									SystemUtils.SyncSet(retryStates, port, 3);
									handled++;
									OnError(1057, "Retry count for port:" + port + " has exceeded.");
									continue;
								}
								if (zombieTrigger != 0)
									CloseZombieSessions(port);
							}
							// Reached after a successful re-forward and after a failure that can
							// still be retried; cancelled and exhausted ports skip the wait.
							WaitRetry();
						}
					}
					if (handled == SystemUtils.GetCount(savedBindAddresses))
					{
						savedForwardingHosts.Clear();
						savedForwardingPorts.Clear();
						savedBindAddresses.Clear();
						retryStates.Clear();
						retryCounts.Clear();
						reconnectPending = false;
						LogInfo("All the tunnels are re-established.");
					}
				}
			}
		}
		/// <summary>
		/// Starts a fresh retry round for every saved port; the next ReconnectOnce will replay the
		/// tunnels.
		/// </summary>
		protected internal override void  OnReconnected()
		{
			retryStates = new System.Collections.Hashtable();
			retryCounts = new System.Collections.Hashtable();
			reconnectPending = true;
		}
		public override void  OnSessionError(int code, System.String message)
		{
			base.OnSessionError(code, message);
			if (owner != null)
				owner.FireSessionError(code, message);
		}
		public override void  OnHostEvent(System.String eventName, int code, System.String message, System.String data)
		{
			base.OnHostEvent(eventName, code, message, data);
			if (owner != null)
				owner.FireHostEvent(eventName, code, message);
		}
		protected internal override void  CheckReconnectAllowed(System.String host, int port, int attempt, int remaining, int maxRetries, int interval, int kind, int tunnelPort, bool[] cancel)
		{
			if (owner != null)
				owner.FireReconnectAttempt(host, port, attempt, remaining, maxRetries, interval, kind, tunnelPort, cancel);
		}
		/// <summary>
		/// When IsLogSftpFileData() is positive, the live tunnel tables are cloned into the saved
		/// tables before being cleared, which is what lets ReconnectOnce restore them. Otherwise
		/// the tunnels are simply forgotten.
		/// </summary>
		public override void  OnSessionClosed(int code, System.String message)
		{
			base.OnSessionClosed(code, message);
			if (this.IsLogSftpFileData() > 0)
			{
				savedForwardingHosts = ((System.Collections.Hashtable) forwardingHosts.Clone());
				savedForwardingPorts = ((System.Collections.Hashtable) forwardingPorts.Clone());
				savedBindAddresses = ((System.Collections.Hashtable) bindAddresses.Clone());
			}
			retryStates = new System.Collections.Hashtable();
			forwardingHosts.Clear();
			forwardingPorts.Clear();
			bindAddresses.Clear();
			if (owner != null)
				owner.FireDisconnected(code, message);
		}
		/// <summary>
		/// Does not call the base implementation; errors only reach the owner's FireError.
		/// </summary>
		public override void  OnError(int code, System.String message)
		{
			if (owner != null)
				owner.FireError(code, message);
		}
		/// <summary>
		/// The owner can set accept[0] to false to refuse the channel; HandleChannelOpen reads it
		/// after this returns.
		/// </summary>
		public void  NotifyTunnelOpened(System.String channelId, System.String channelType, System.String connectedAddress, int connectedPort, System.String originatorAddress, int originatorPort, bool[] accept)
		{
			if (owner != null)
				owner.FireTunnelOpened(channelId, channelType, connectedAddress, connectedPort, originatorAddress, originatorPort, accept);
		}
		/// <summary>
		/// For a channel with a target, creates a forwarder, connects it to the target host and
		/// port, and enables its flow. A connect failure is reported as an error and no forwarder
		/// is kept. The owner is told the channel opened either way.
		/// </summary>
		protected internal override void  OnChannelOpened(SshChannel channel)
		{
			ReverseTunnelChannel tunnelChannel = ((ReverseTunnelChannel) channel);
			if (HasOriginator(tunnelChannel))
			{
				TunnelForwarder forwarder = null;
				try
				{
					forwarder = CreateForwarder(tunnelChannel);
					if (!StringHelper.IsNullOrEmpty(forwardingLocalHost))
						forwarder.SetLocalHost(forwardingLocalHost);
					forwarder.Connect(tunnelChannel.GetOriginatorHost(), tunnelChannel.GetOriginatorPort());
					forwarder.SetFlowEnabled(true);
				}
				catch (ArchiveException ex)
				{
					OnError(ex.GetCode(), "Error when creating forwarding connection: " + ArchiveException.GetMessageText(ex));
					forwarder = null;
				}
				if (forwarder != null)
					AddForwarder(forwarder);
			}
			if (owner != null)
				owner.FireChannelOpened(tunnelChannel.GetLocalChannel() + "");
		}
		
		private void  AddForwarder(TunnelForwarder forwarder)
		{
			forwarders.Add(forwarder);
		}
		private void  RemoveForwarderAt(int index)
		{
			forwarders.RemoveAt(index);
		}
		/// <summary>
		/// Disables the forwarder's flow instead of closing its socket, so ServiceForwarders can
		/// first drain the queued output and then disconnect.
		/// </summary>
		protected internal override void  OnChannelClosed(SshChannel channel)
		{
			if (HasOriginator(((ReverseTunnelChannel) channel)))
			{
				TunnelForwarder forwarder = FindForwarder(channel);
				if (forwarder != null)
					forwarder.SetFlowEnabled(false);
			}
			if (owner != null)
				owner.FireChannelClosed(channel.GetLocalChannel() + "");
		}
		/// <summary>
		/// Lets the forwarder send socket data into the channel again; it is re-enabled after
		/// PumpInput turned it off on error code 135.
		/// </summary>
		protected internal override void  OnChannelDataAvailable(SshChannel channel)
		{
			if (HasOriginator(((ReverseTunnelChannel) channel)))
			{
				TunnelForwarder forwarder = FindForwarder(channel);
				if (forwarder != null)
					forwarder.SetWriteEnabled(true);
			}
			if (owner != null)
				owner.FireChannelReady(channel.GetChannelData());
		}
		protected internal override void  OnChannelRequest(SshChannel channel, System.String requestType, PacketBuffer packet, bool[] accept)
		{
			base.OnChannelRequest(channel, requestType, packet, accept);
			if (owner != null)
				owner.FireChannelRequest(channel.GetChannelData(), requestType, packet.ToArray(), accept);
		}
		protected internal override void  OnUnhandledChannelRequest(SshChannel channel, System.String requestType, PacketBuffer packet)
		{
			base.OnUnhandledChannelRequest(channel, requestType, packet);
			if (owner != null)
				owner.FireUnhandledChannelRequest(channel.GetChannelData(), requestType, packet.ToArray());
		}
		protected internal override void  OnChannelEof(SshChannel channel)
		{
			if (HasOriginator(((ReverseTunnelChannel) channel)))
			{
				TunnelForwarder forwarder = FindForwarder(channel);
				if (forwarder != null)
					forwarder.SetFlowEnabled(false);
			}
			if (owner != null)
				owner.FireChannelEof(channel.GetLocalChannel() + "");
		}
		/// <summary>
		/// The payload goes both to the local socket queue, when a forwarder exists, and to the
		/// owner's data event.
		/// </summary>
		protected internal override void  OnChannelDataReceived(SshChannel channel, PacketBuffer packet)
		{
			System.Byte[] data = packet.ReadBlock();
			if (HasOriginator(((ReverseTunnelChannel) channel)))
			{
				TunnelForwarder forwarder = FindForwarder(channel);
				if (forwarder != null)
					forwarder.SendData(data);
			}
			if (owner != null)
				owner.FireChannelData(channel.GetChannelData(), data);
		}
		/// <summary>
		/// Returns connectionBufferSize; ApplyConfigOption reports ForwardingConnectionBufferSize
		/// through it.
		/// </summary>
		public int GetCompressionAlgorithms()
		{
			int size;
			size = connectionBufferSize;
			return size;
		}
		public void  SetConnectionBufferSize(int size)
		{
			connectionBufferSize = size;
		}
		/// <summary>
		/// Each idle tick services all forwarders. The checking flag drops a tick that overlaps one
		/// still running, and the finally block clears it even if servicing throws.
		/// </summary>
		internal override void  OnIdleTimer(int elapsed)
		{
			base.OnIdleTimer(elapsed);
			if (!this.checking)
				this.checking = true;
			else
				return ;
			try
			{
				ServiceForwarders();
			}
			finally
			{
				this.checking = false;
			}
		}
		/// <summary>
		/// Linear search by reference identity of the channel; returns null when no forwarder holds
		/// it.
		/// </summary>
		private TunnelForwarder FindForwarder(SshChannel channel)
		{
			for (int index = 0; index < forwarders.Count; index++)
			{
				TunnelForwarder forwarder = (TunnelForwarder) forwarders[index];
				if (forwarder != null && ((System.Object) forwarder.GetChannel() == (System.Object) channel))
				{

					return forwarder;

				}
			}
			return null;
		}
		private bool HasOriginator(ReverseTunnelChannel channel)
		{
			return !StringHelper.IsNullOrEmpty(channel.GetOriginatorHost());
		}
		/// <summary>
		/// Creates a non-blocking forwarder using this handler's timeout and buffer limit. The
		/// second SetInputBufferSize call replaces the 64 K value with the channel buffer size.
		/// </summary>
		private TunnelForwarder CreateForwarder(SshChannel channel)
		{
			TunnelForwarder forwarder = new TunnelForwarder(owner, SyncRoot, channel, this);
			forwarder.SetTimeout(connectionTimeout);
			forwarder.SetBlocking(false);
			forwarder.SetInputBufferSize(65536); // 64 K
			forwarder.SetOutputBufferSize(131072); // 128 K
			forwarder.SetSocketBufferSize(131072); // 128 K
			forwarder.SetBufferLimit(connectionBufferSize);
			forwarder.SetInputBufferSize(GetChannelBufferSize());
			TunnelForwarder result = forwarder;
			return result;
		}
		/// <summary>
		/// Pumps every forwarder under SyncRoot and then steps it through teardown. A pump failure
		/// disables flow and disconnects the socket. A socket with flow disabled and nothing left
		/// to write is disconnected. A disconnected socket with nothing left to send flushes its
		/// channel. A forwarder that is disconnected and has sent its channel EOF is removed. The
		/// loop runs from the end so RemoveAt does not skip the next entry. Paused forwarders skip
		/// the teardown steps.
		/// </summary>
		private void  ServiceForwarders()
		{
			lock (SyncRoot)
			{
				for (int index = forwarders.Count - 1; index >= 0; index--)
				{
					TunnelForwarder forwarder = ((TunnelForwarder) forwarders[index]);
					try
					{
						forwarder.Pump();
					}
					catch (System.Exception)
					{
						try
						{
							forwarder.SetFlowEnabled(false);
						}
						catch (System.Exception)
						{
							// ignores failure
						}
						try
						{
							forwarder.Disconnect();
						}
						catch (System.Exception)
						{
							// ignores failure
						}
					}
					finally
					{
						if (!forwarder.IsPaused())
						{
							if (!forwarder.IsFlowEnabled())
							{
								try
								{
									if (forwarder.IsConnected() && forwarder.IsOutputEmpty())
									// ready, empty
									{
										forwarder.Disconnect();
									}
								}
								catch (System.Exception)
								{
									// ignores failure
								}
							}
							
							if (!forwarder.IsConnected())
							{
								// not ready
								try
								{
									if (!forwarder.GetChannel().IsEofSent() && forwarder.IsInputEmpty())
									{
										FlushChannelData(forwarder.GetChannel());
									}
								}
								catch (System.Exception)
								{
									// ignores failure
								}
							}
							
							if (!forwarder.IsConnected() && forwarder.GetChannel().IsEofSent())
							{
								RemoveForwarderAt(index);
							}
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Base class for a socket connection paired with two byte queues. outboundBuffer holds bytes
	/// waiting to be written to the socket, and inboundBuffer holds bytes read from the socket
	/// waiting to be sent on. Each queue is bounded by bufferLimit using flow control:
	/// SetWindowOpen for outbound, and socket receiving for inbound.
	/// </summary>
	internal abstract class BufferedChannelBase : ChannelInfo
	{
		private ByteBuffer inboundBuffer = new ByteBuffer();
		private ByteBuffer outboundBuffer = new ByteBuffer();
		/// <summary>
		/// High-water mark for both queues; TunnelForwarder usually gets this replaced through
		/// SetBufferLimit.
		/// </summary>
		private int bufferLimit = 16 * 1024 * 1024; // 16 MB.
		private int timeout = 60; // 60 SECONDS.
		/// <summary>
		/// Set while PumpOutput is writing so that a nested call returns without writing the same
		/// bytes twice.
		/// </summary>
		private bool writing = false;
		/// <summary>
		/// Gates PumpOutput. It is cleared when a socket write fails with code 135 and set again by
		/// OnEndOfStream.
		/// </summary>
		private bool readEnabled = true;
		/// <summary>
		/// Gates PumpInput. It is cleared on send error code 135 and set again through
		/// SetWriteEnabled.
		/// </summary>
		private bool writeEnabled = true;
		/// <summary>
		/// 1 while data may flow and 0 once the channel has closed or hit EOF; ServiceForwarders
		/// uses it to decide when to disconnect.
		/// </summary>
		private int flowState = 0;
		public BufferedChannelBase(System.Object owner, System.Object syncRoot):base(owner, syncRoot)
		{
		}
		protected internal abstract void  SetWindowOpen(bool open);
		protected internal abstract void  SendBuffered(System.Byte[] data);
		public void  SetFlowEnabled(bool enabled)
		{
			if (enabled)
				flowState = 1;
			else
				flowState = 0;
		}
		public bool IsFlowEnabled()
		{
			bool enabled = flowState == 1;
			return enabled;
		}
		public void  SetBufferLimit(int limit)
		{
			bufferLimit = limit;
		}
		public override int GetTimeout()
		{
			int value;
			value = timeout;
			return value;
		}
		public override void  SetTimeout(int value)
		{
			this.timeout = value;
		}
		public void  SetWriteEnabled(bool enabled)
		{
			lock (this.SyncRoot)
			{
				writeEnabled = enabled;
			}
		}
		public void  SetReadEnabled(bool enabled)
		{
			readEnabled = enabled;
		}
		private void  AppendOutbound(System.Byte[] data)
		{
			lock (outboundBuffer)
			{
				outboundBuffer.Append(data);
			}
		}
		private void  AppendInbound(System.Byte[] data)
		{
			lock (this.inboundBuffer)
			{
				this.inboundBuffer.Append(data);
			}
		}
		/// <summary>
		/// Writes the whole outbound queue to the socket, then removes the bytes that were written.
		/// Code 135 is treated as a partial write: the count comes from GetBytesWritten and writing
		/// pauses. Any other error is rethrown. Example: 100 bytes queued and 40 written leaves 60.
		/// Afterwards the channel window is opened or closed depending on whether the queue is
		/// below bufferLimit.
		/// </summary>
		protected internal virtual void  PumpOutput()
		{
            if (writing || !IsConnected())
			{ // not handshake-ready
				return ;
			}
			if (readEnabled)
			{
				writing = true;
				
				System.Byte[] data = null;
				lock (outboundBuffer)
				{
					data = outboundBuffer.ToArray();
				}
                
				int written = data.Length;
				try
				{
					if (data != null && data.Length > 0)
						WriteToSocket(data);
				}
				catch (ArchiveException ex)
				{
					if (ex.GetCode() == 135)
					{
						readEnabled = false;
						written = this.GetBytesWritten();
					}
					else
						throw ex;
				}
				finally
				{
					writing = false;
				}
				
				lock (outboundBuffer)
				{
					// A full drain only resets the buffer's capacity and removes no range.
					if (written == outboundBuffer.Length())
						outboundBuffer.ResetCapacity();
					else
						outboundBuffer.RemoveRange(0, written);
				}
				
				SetWindowOpen(outboundBuffer.Length() < bufferLimit);
			}
		}
		/// <summary>
		/// Sends the whole inbound queue through SendBuffered and then removes what was taken. On
		/// code 135, sending stops until re-enabled. Socket receiving resumes once the queue is
		/// back under bufferLimit, which undoes the pause made in OnInputReceived.
		/// </summary>
		protected internal virtual void  PumpInput()
		{
            if (writeEnabled)
			{
				System.Byte[] data = null;
				int sent = - 1;
				try
				{
					lock (this.inboundBuffer)
					{
						data = this.inboundBuffer.ToArray();
						sent = data.Length;
					}
					
					if (data != null && data.Length > 0)
						SendBuffered(data);
				}
				catch (ArchiveException ex)
				{
					if (ex.GetCode() == 135)
					{
						writeEnabled = false;
					}
					else
						throw ex;
				}
				lock (this.inboundBuffer)
				{
					this.inboundBuffer.RemoveRange(0, sent);
				}
				
				if (this.inboundBuffer.Length() < bufferLimit && this.IsConnected() && !this.IsReceiving())
					SetReceiving(true);
			}
		}
		/// <summary>
		/// Drains the fuller queue first. Example: 10 KB outbound and 2 KB inbound writes to the
		/// socket before sending on the channel.
		/// </summary>
		public void  Pump()
		{
			if (outboundBuffer.Length() > this.inboundBuffer.Length())
			{
				PumpOutput();
				this.PumpInput();
			}
			else
			{
				this.PumpInput();
				PumpOutput();
			}
		}
		/// <summary>
		/// Queues bytes for the socket only while connected or paused; otherwise they are dropped.
		/// The channel window closes once the queue reaches bufferLimit.
		/// </summary>
		public void  SendData(System.Byte[] data)
		{
			if (this.IsConnected() || this.IsPaused())
			{
				AppendOutbound(data);
				SetWindowOpen(outboundBuffer.Length() < bufferLimit);
			}
		}
		public bool IsOutputEmpty()
		{
			bool empty;
			empty = outboundBuffer.Length() == 0;
			return empty;
		}
		public bool IsInputEmpty()
		{
			bool empty;
			empty = this.inboundBuffer.Length() == 0;
			return empty;
		}
		/// <summary>
		/// Queues socket bytes and stops reading from the socket once the queue is over
		/// bufferLimit, which bounds memory when the SSH side is slow.
		/// </summary>
		public override void  OnInputReceived(System.Byte[] data, bool last)
		{
			AppendInbound(data);
			if (this.inboundBuffer.Length() > bufferLimit && this.IsConnected() && this.IsReceiving())
				SetReceiving(false);
			base.OnInputReceived(data, last);
		}
		public override void  OnEndOfStream()
		{
			SetReadEnabled(true);
			base.OnEndOfStream();
		}
		/// <summary>
		/// Each base processing tick also pumps both queues.
		/// </summary>
		internal override void  ProcessPending(int elapsed)
		{
			base.ProcessPending(elapsed);
			this.Pump();
		}
	}
	// all netoworks-specific implementations(handling of data available at socket and transferring them through remote tunnel)
	internal sealed class TunnelForwarder : BufferedChannelBase
	{
		/// <summary>
		/// Feeds the socket's bytes into this SSH channel and receives the channel's bytes through
		/// SendData. Once the channel has sent EOF, nothing more is sent on it.
		/// </summary>
		private SshChannel channel = null;
		private ReverseTunnelHandler handler = null;
		public TunnelForwarder(System.Object owner, System.Object syncRoot, SshChannel channel, ReverseTunnelHandler handler):base(owner, syncRoot)
		{
			Attach(channel, handler);
			SetMode(0);
		}
		public void  Attach(SshChannel channel, ReverseTunnelHandler handler)
		{
			this.channel = channel;
			this.handler = handler;
		}
		public SshChannel GetChannel()
		{
			SshChannel result;
			result = channel;
			return result;
		}
		/// <summary>
		/// True only while key exchange has finished and no renegotiation is running, so channel
		/// data is held back during rekeying.
		/// </summary>
		protected internal bool IsOwnerActive()
		{
			bool active = handler != null && handler.IsKeysEstablished() && !handler.IsKeyRenegotiating();
			return active;
		}
		/// <summary>
		/// Changes the channel's accepting state only when it differs from the wanted one, and
		/// never after EOF has been sent.
		/// </summary>
		protected internal override void  SetWindowOpen(bool open)
		{
			if (channel == null || channel.IsEofSent())
				return ;
			if (channel.IsAccepting() != open)
				channel.SetAccepting(open);
		}
		protected internal override void  PumpInput()
		{
			if (handler != null && handler.IsKeyExchangeRunning())
				return ;
			if (channel == null || channel.IsEofSent() || !IsOwnerActive())
			{
				return ;
			}
			base.PumpInput();
		}
		protected internal override void  SendBuffered(System.Byte[] data)
		{
			if (channel == null || channel.IsEofSent())
				return ;
			channel.Send(data);
		}
		/// <summary>
		/// A nonzero disconnect code while not connected is passed to the handler's error event.
		/// </summary>
		public override void  NotifyDisconnect(int code, System.String message)
		{
			base.NotifyDisconnect(code, message);
			if (code != 0 && !this.IsConnected())
			{
				handler.OnError(code, message);
			}
		}
	}
	
    /// <summary>
    /// Channel opened by the server for a forwarded connection. The remote and bound fields record
    /// the addresses from the open request. The originator fields hold the local target from the
    /// handler's tables, and a non-empty originator host marks the channel as one the handler
    /// forwards.
    /// </summary>
    internal sealed class ReverseTunnelChannel:SshChannel
    {
        private System.String remoteAddress = "";
        private int remotePort = 0;
        private System.String boundAddress = "";
        private int boundPort = 0;
        private System.String originatorHost = "";
        private int originatorPort = 0;
        /// <summary>
        /// Cloning always throws with code 702.
        /// </summary>
        public override System.Object Clone()
        {
            throw new ArchiveException(702, "Clone is not supported by SSHRTChannel.");
        }
        public void SetRemoteAddress(System.String address)
        {
            remoteAddress = address;
        }
        public void SetRemotePort(int port)
        {
            remotePort = port;
        }
        public void SetBoundAddress(System.String address)
        {
            boundAddress = address;
        }
        public void SetBoundPort(int port)
        {
            boundPort = port;
        }
        public System.String GetOriginatorHost()
        {
            System.String host;
            host = originatorHost;
            return host;
        }
        public void SetOriginatorHost(System.String host)
        {
            originatorHost = host;
        }
        public int GetOriginatorPort()
        {
            int port;
            port = originatorPort;
            return port;
        }
        public void SetOriginatorPort(int port)
        {
            originatorPort = port;
        }
        internal ReverseTunnelChannel(SshTransportBase transport, System.String channelType, System.String name):base(transport, channelType, name)
        {
        }
    }
	
	/// <summary>
	/// Maps SSH algorithm names to sizes in bytes by exact, case-sensitive match; any name not
	/// listed throws code 1005.
	/// </summary>
	internal sealed class CipherAlgorithms
    {
        /// <summary>
        /// Example: "aes128-ctr" gives 16, "3des-cbc" gives 8, and the arcfour family gives 0.
        /// </summary>
        public static int GetBlockSize(System.String algorithm)
        {

            System.String message;
            int size;
            if (algorithm.Equals("aes256-cbc") || algorithm.Equals("aes256-ctr") || algorithm.Equals("aes192-cbc") || algorithm.Equals("aes192-ctr") || algorithm.Equals("aes128-cbc") || algorithm.Equals("aes128-ctr"))
                size = 16;
            else if (algorithm.Equals("3des-cbc") || algorithm.Equals("3des-ctr")) // cbc and ctr use same block size.
                size = 8;
            else if (algorithm.Equals("cast128-cbc"))
                size = 8;
            else if (algorithm.Equals("blowfish-cbc"))
                size = 8;
            else if (algorithm.Equals("arcfour") || algorithm.Equals("arcfour128") || algorithm.Equals("arcfour256"))
                size = 0;
            else if (algorithm.Equals("aes128-gcm@openssh.com") || algorithm.Equals("aes256-gcm@openssh.com"))
                size = 12;
            else if (algorithm.Equals("chacha20-poly1305@openssh.com"))
                size = 8;
            else
            {
                message = "Cipher algorithm \"" + algorithm + "\" not supported.";
                throw new ArchiveException(1005, message);
            }
            return size;
        }
		
		public CipherAlgorithms()
		{
		}
		
		/// <summary> Returns KeyLength of specific CipherAlgorithmName.
		/// 
		/// </summary>
		/// <param name="algorithm">CipherAlgorithmName
		/// </param>
		/// <returns> Length of Associated Key size
		/// </returns>
		/// <exception cref="ArchiveException">The algorithm is not supported.</exception>
        public static int GetKeySize(System.String algorithm)
        {

            System.String message;
            int size;
            if (algorithm.Equals("aes256-cbc") || algorithm.Equals("aes256-ctr") || algorithm.Equals("aes256-gcm@openssh.com"))
                size = 32;
            else if (algorithm.Equals("aes192-cbc") || algorithm.Equals("aes192-ctr"))
                size = 24;
            else if (algorithm.Equals("aes128-cbc") || algorithm.Equals("aes128-ctr") || algorithm.Equals("aes128-gcm@openssh.com"))
                size = 16;
            else if (algorithm.Equals("3des-cbc") || algorithm.Equals("3des-ctr"))
                size = 24;
            else if (algorithm.Equals("cast128-cbc"))
                size = 16;
            else if (algorithm.Equals("blowfish-cbc"))
                size = 16;
            else if (algorithm.Equals("arcfour") || algorithm.Equals("arcfour128"))
                size = 16;
            else if (algorithm.Equals("arcfour256"))
                size = 32;
            else if (algorithm.Equals("chacha20-poly1305@openssh.com"))
                size = 64;
            else
            {
                message = "Cipher algorithm \"" + algorithm + "\" not supported.";
                throw new ArchiveException(1005, message);
            }
            return size;
        }
		
		/// <summary>
		/// Matches by prefix, so suffixed variants such as names ending in "-96" fall into the same
		/// case. The truncated flag only matters for hmac-sha1 (16 instead of 20).
		/// </summary>
		public static int GetMacSize(System.String algorithm, bool truncated)
        {

            System.String message;
            int size;
            if (algorithm.StartsWith("hmac-sha1", System.StringComparison.Ordinal))
                size = truncated ? 16 : 20;
            else if (algorithm.StartsWith("hmac-md5", System.StringComparison.Ordinal))
                size = 16;
            else if (algorithm.StartsWith("hmac-sha2-256", System.StringComparison.Ordinal))
                size = 32;
            else if (algorithm.StartsWith("hmac-sha2-512", System.StringComparison.Ordinal))
                size = 64;
            else if (algorithm.StartsWith("hmac-ripemd160", System.StringComparison.Ordinal))
                size = 20;
            else if (algorithm.StartsWith("umac-", System.StringComparison.Ordinal))
                size = 16;
            else
            {
                message = "HMAC algorithm \"" + algorithm + "\" not supported.";
                throw new ArchiveException(1005, message);
            }
            return size;
        }
    }
    /// <summary>
    /// Adler-32 running checksum: sumA starts at 1 and adds each byte, while sumB adds each new
    /// sumA, both modulo 65521.
    /// </summary>
    internal sealed class Adler32Checksum:Checksum
    {
        public Adler32Checksum()
        {
            sumA = 1;
            sumB = 0;
        }

        /// <summary>
        /// Processes buffer[offset] up to offset+count-1 and can be called repeatedly to continue
        /// the same sum. Example: the single byte 97 gives sumA 98 and sumB 98.
        /// </summary>
        public void Update(byte[] buffer, int offset, int count)
        {
            int index = offset;
            while (index < offset + count)
            {
                sumA = (sumA + (buffer[index] & 0xFF)) % modulus;
                sumB = (sumB + sumA) % modulus;
                index++;
            }
        }

        /// <summary>
        /// Packs sumB into the high 16 bits and sumA into the low 16. Example: sums 98 and 98 give
        /// 0x00620062.
        /// </summary>
        public long ComputeValue()
        {
            long value = ((long)sumB << 16) + sumA;
            return value;
        }

        /// <summary>
        /// Big-endian: the shift is 24, then 16, 8 and 0 because subtraction binds tighter than the
        /// shift. 0x00620062 becomes 00 62 00 62.
        /// </summary>
        public byte[] ToBytes()
        {
            long value = this.ComputeValue();
            byte[] bytes = new byte[4];
            int index = 0;
            while (index < 4)
            {
                bytes[index] = (byte)(value >> 24 - 8 * index & 0xFF);
                index++;
            }
            byte[] result;
            result = bytes;
            return result;
        }

        internal int modulus = 65521;
        internal int sumA;
        internal int sumB;
    }
	
    /// <summary>
    /// Turns a strength level into byte lengths: 1, 2 and 3 give key lengths 16, 24 and 32. Any
    /// other level throws IOException.
    /// </summary>
    internal sealed class AesKeyStrength
    {
        public int GetKeyLength()
        {
            int length = keyLength;
            return length;
        }

        public int GetIvLength()
        {
            int length = ivLength;
            return length;
        }

        public AesKeyStrength(int strength)
        {
            if (3 == strength)
                keyLength = 32;
            else if (2 == strength)
                keyLength = 24;
            else if (1 == strength)
                keyLength = 16;
            else
                throw new System.IO.IOException("Unknown level of AES encryption strength.");
            // The IV length is half the key length, so 8, 12 or 16.
            ivLength = keyLength / 2;
        }

        private int keyLength = 0;
        private int ivLength = 0;
    }
}
