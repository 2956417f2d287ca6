/*
 * Drives a relay allocation on top of StunClient: it requests and refreshes the allocation,
 * creates peer permissions, binds channel numbers, and sends data as indications or as framed
 * channel data. Each public operation stores its arguments in fields and goes through DoConnect.
 * DoConnect lets only one action run at a time and dispatches to a Do method, which fills
 * ExtraAttributes, sends, and checks the reply in ReadResponse. The credentials, permission list
 * and channel table are shared with RefreshIfDue, which renews what is close to expiry. The
 * listener is told about removals and received data.
 */
using System;
using System.Collections;
using System.Threading;

namespace QueryRewriting
{
	internal class TurnAllocationClient : StunClient
	{
		private StunMessage conCredentials = null;
		/// <summary>
		/// GetRemainingLifetime counts this many seconds from conTimestamp; each successful
		/// allocate or refresh replaces it with the server's value.
		/// </summary>
		private int conMaxLifetime = 600; // 600 seconds
		/// <summary>
		/// Set to ArrayUtil.t() / 1000 after each successful allocate or refresh;
		/// GetRemainingLifetime subtracts the same expression.
		/// </summary>
		private long conTimestamp = 0;
		private bool conDontFragment = false;
		private bool conEvenPort = false;
		private bool conEvenPortReserveNext = false;
		private string conToken = "";
		/// <summary>
		/// Toggled by SetRefreshEnabled to gate RefreshIfDue, and also copied into each new
		/// permission's and channel's active flag, which RefreshIfDue checks before renewing them.
		/// </summary>
		private bool conDualAllocation = true;
		/// <summary>
		/// True while RefreshIfDue issues its requests, so an overlapping pass returns early.
		/// </summary>
		private bool conRequesting = false;
		/// <summary>
		/// Set by DoRefresh with lifetime 0 so that ReadResponse logs a 437 error instead of
		/// throwing.
		/// </summary>
		private bool conDieRequesting = false;
		private TextBuilder2 conTrace = new TextBuilder2();
		/// <summary>
		/// RefreshIfDue renews the allocation once its remaining lifetime falls to this many
		/// seconds; conChannelTimeout is the same threshold for channels and permissions.
		/// </summary>
		private int conAllocationTimeout = 60; //seconds
		private int conChannelTimeout = 60; //seconds
		/// <summary>
		/// Code of the action DoConnect is running, or 0 when idle: 1 refresh, 2 allocate, 3
		/// permission, 4 channel bind, 5 send indication, 6 channel data.
		/// </summary>
		private int conAction = 0;
		private int conLifetime = 0;
		/// <summary>
		/// conPeer, conPeerPort, conLastUrl and conData carry the pending action's arguments into
		/// DoConnect, which receives only the action code.
		/// </summary>
		private string conPeer = "";
		private int conPeerPort = 0;
		private string conLastUrl = "";
		private byte[] conData = CryptoSettings.a;
		private bool conFive = false;
		private int conFamily = 0;
		private ObjectList2 conPermissions = new ObjectList2();
		/// <summary>
		/// Channel records keyed by the channel number as a decimal string; each NonceState holds
		/// the number in NonceValue, the peer host in Realm and the peer port in UsageCount.
		/// </summary>
		private Hashtable conChannels = new Hashtable();
		private AllocationListener conRaw = null;

		public TurnAllocationClient(AllocationListener raw, object cli)
			: base(raw, cli)
		{
			if(raw != null)
			{
				conRaw = raw;
			}
		}

		public override void Reset()
		{
			conCredentials = null;
			conMaxLifetime = 600;
			conTimestamp = 0;
			conPermissions.Clear();
			conChannels.Clear();
			conDontFragment = false;
			conEvenPort = false;
			conEvenPortReserveNext = false;
			conToken = "";
			conDualAllocation = true;
			conDieRequesting = false;
			conLifetime = 0;
		}

		/// <summary>
		/// Beyond the base call, does nothing while an action is running, while refresh is
		/// disabled, or while another pass is still requesting.
		/// </summary>
		internal override void RefreshIfDue(int conMilisecTimeout)
		{
			base.RefreshIfDue(conMilisecTimeout);

			if(conAction != 0)
			{
				return;
			}

			if(!conDualAllocation || conRequesting)
			{
				return;
			}

			bool gotten = false;

			try
			{
				Monitor.Enter(base.x, ref gotten);

				// With no credentials or an expired lifetime, the local state is dropped; within
				// conAllocationTimeout seconds of expiry, the same lifetime is requested again.
				// For example, with lifetime 600 stamped at 1000, remaining is 55 at 1545, so with
				// the default of 60 a refresh is sent.
				if(conCredentials == null || GetRemainingLifetime() <= 0)
				{
					DeleteAllocate();
				}
				else if(GetRemainingLifetime() <= conAllocationTimeout)
				{
					try
					{
						this.conRequesting = true;
						LogWithCategory("Refreshing allocation.", "REQUEST");
						RefreshAllocation(GetLifetime());
					}
					finally
					{
						this.conRequesting = false;
					}
				}
			}
			finally
			{
				if (gotten) Monitor.Exit(base.x); 
			}

			bool got = false;

			try
			{
				Monitor.Enter(base.x, ref got);

				try
				{
					this.conRequesting = true;

					// Peers renewed in this pass; a peer whose channel was rebound is also skipped
					// in the permission loop, because DoBindChannel updates that peer's permission
					// itself.
					ObjectList2 requestedPermissions = new ObjectList2();
					IEnumerator keys = DictionaryHelper.O(conChannels);
					while (keys.MoveNext())
					{
						NonceState channel = (NonceState)DictionaryHelper.Y(conChannels, keys.Current);
						if (channel.SecondsRemaining() <= 0)
						{
							DeleteChannel(channel);
						}
						else
						{
							if (channel.IsValid() && channel.SecondsRemaining() <= conChannelTimeout)
							{
								if (!requestedPermissions.Contains(channel.Realm()))
								{
									requestedPermissions.Add(channel.Realm());
									LogWithCategory("Refreshing channel.", "REQUEST");
									// UsageCount holds the peer port, so this rebinds the same
									// peer and port, and DoBindChannel reuses the existing channel
									// number.
									BindChannel(channel.Realm(), channel.UsageCount());
								}
							}
						}
					}

					// Iterates backwards so that UnInstallPermission removing an entry does not
					// shift the entries still to be visited.
					for (int i = conPermissions.Count - 1; i >= 0; i--)
					{
						PermissionState permission = (PermissionState)conPermissions[i];
						if (permission == null)
						{
							continue;
						}

						if (permission.SecondsRemaining() <= 0)
						{
							UnInstallPermission(permission);
						}
						else
						{
							if (permission.IsActive() && permission.SecondsRemaining() <= conChannelTimeout)
							{
								if (!requestedPermissions.Contains(permission.PeerAddress()))
								{
									requestedPermissions.Add(permission.PeerAddress());
									LogWithCategory("Refreshing permission.", "REQUEST");
									CreatePermission(permission.PeerAddress());
								}
							}
						}
					}
				}
				finally
				{
					this.conRequesting = false;
				}

			}
			finally
			{
				if (got)
				{
					Monitor.Exit(base.x); 
				}
			}
		}

		public void Allocate()
		{
			DoConnect(2);
		}

		public void RefreshAllocation(int conLifetime)
		{
			this.conLifetime = conLifetime;
			DoConnect(1);
		}

		/// <summary>
		/// Returns the channel number as a decimal string, which DoConnect stores in conLastUrl
		/// from DoBindChannel.
		/// </summary>
		public string BindChannel(string conPeer, int conPeerPort)
		{
			this.conPeer = conPeer;
			this.conPeerPort = conPeerPort;
			DoConnect(4);

			string result = conLastUrl;
			return result;
		}

		public void CreatePermission(string conPeer)
		{
			this.conPeer = conPeer;
			DoConnect(3);
		}

		public void SendChannelData(string conChannel, byte[] data)
		{
			conLastUrl = conChannel;
			conData = data;
			DoConnect(6);
		}

		public void SendToPeer(string conPeer, int conPeerPort, byte[] data)
		{
			this.conPeer = conPeer;
			this.conPeerPort = conPeerPort;
			conData = data;
			DoConnect(5);
		}

		/// <summary>
		/// Only the busy check (error 2000) and the claim of conAction happen under the lock; the
		/// action runs after the lock is released, and the finally resets conAction so a failed
		/// action does not leave the client busy.
		/// </summary>
		private void DoConnect(int conAction)
		{
			bool got = false;
			try
			{
				Monitor.Enter(base.x, ref got);
				if (this.conAction != 0)
				{
					throw new PgpException(2000, "Busy performing current action.");
				}
				this.conAction = conAction;
			}
			finally
			{
				if (got)
				{
					Monitor.Exit(base.x); 
				}
			}

			try
			{
				switch(conAction)
				{
					case 2:
						DoAllocate();
						break;
					case 1:
						DoRefresh(conLifetime);
						break;
					case 4:
						conLastUrl = DoBindChannel(this.conPeer, conPeerPort);
						break;
					case 3:
						DoCreatePermission(this.conPeer);
						break;
					case 6:
						DoSendChannelData(conLastUrl, conData);
						break;
					case 5:
						DoSendIndication(this.conPeer, conPeerPort, conData);
						break;
				}
			}
			finally
			{
				this.conAction = 0;
			}
		}

		/// <summary>
		/// Builds the allocate attributes, sends the request and keeps the success response as
		/// conCredentials. The address-family attribute is added only for conFamily 1 or 2.
		/// Depending on StringHelper2.Ha(conToken), either a 0x0022 attribute from the token or,
		/// when EvenPort or EvenPortReserveNext is set, a one-byte 0x0018 attribute (value 128 for
		/// reserve-next) is added.
		/// </summary>
		private void DoAllocate()
		{
			if (!dji())
			{
				doo(true);
			}

			byte[] lifetime = new byte[4];
			lifetime[0] = 0x11;
			lifetime[1] = 0x00;
			lifetime[2] = 0x00;
			lifetime[3] = 0x00;

			bool gotten = false;
			try
			{
				Monitor.Enter(base.x, ref gotten);

				StunMessage allocate = new StunMessage();
				allocate.SetAttribute(0x0019, lifetime);
				if(this.conFamily==0x01)
				{
					byte[] addressFamily=new byte[4];
					addressFamily[0]=0x02;
					allocate.SetAttribute(0x0017, addressFamily);
				}
				else if(this.conFamily==0x02)
				{
					byte[] addressFamily=new byte[4];
					addressFamily[0]=0x02;
					allocate.SetAttribute(0x8000, addressFamily);
				}
				
				if(conDontFragment)
				{
					allocate.SetEmptyAttribute(26);
				}
				allocate.SetLifetime(conMaxLifetime);
				if(!StringHelper2.Ha(conToken))
				{
					byte[] reservationToken=StringHelper2.Us(conToken);
					allocate.SetAttribute(0x0022, reservationToken);
				}else
				{
					if(conEvenPort || conEvenPortReserveNext)
					{
						byte[] evenPort=new byte[1];
						if(conEvenPortReserveNext)
						{
							evenPort[0]=(byte)128;
						}
						allocate.SetAttribute(0x0018, evenPort);
					}
				}
				
				ExtraAttributes().Clear();
				ExtraAttributes().AddRange(allocate.Attributes());
				UpdateTransactionId();

				try
				{
					SendRequest(3);
					ReadResponse();
				}
				catch (PgpException ex)
				{
					// Only error code 401 gets a second attempt; any other error, or a second
					// failure, propagates to the caller.
					if (ex.D() != 401)
					{
						throw;
					}
					SendRequest(3);
					ReadResponse();
				}

				// conCredentials keeps a copy of the success response that MappedPort,
				// MappedAddress2 and GetThirdPartyData read; a returned reservation token is kept
				// for the next allocate.
				conCredentials = new StunMessage();
				conCredentials.CopyFrom(LastMessage);
				conTimestamp = ArrayUtil.t() / 1000;
				conMaxLifetime = LastMessage.Lifetime();
				StunAttribute fca = conCredentials.FindAttribute(0x0022);
				if(fca!=null)
				{
					conToken=StringHelper2.Ux(fca.GetValue());
				}
			}
			finally
			{
				if (gotten)
				{
					Monitor.Exit(base.x); 
				}
			}
		}

		/// <summary>
		/// Requires a live allocation. A lifetime of 0 means deletion: conDieRequesting makes a 437
		/// error non-fatal in ReadResponse, and after the exchange DeleteAllocate drops
		/// credentials, channels and permissions.
		/// </summary>
		private void DoRefresh(int lifetime)
		{
			if (!dji())
			{
				doo(true);
			}
			CheckAllocation();

			if (lifetime == 0)
			{
				conDieRequesting = true;
			}

			bool gotten = false;
			try
			{
				Monitor.Enter(base.x, ref gotten);
				
				StunMessage refresh = new StunMessage();
				refresh.SetLifetime(lifetime);
				
				ExtraAttributes().Clear();
				ExtraAttributes().AddRange(refresh.Attributes());
				
				SendRequest(4);
				ReadResponse();

				// On success the allocation clock restarts and the lifetime becomes the one in the
				// response.
				conTimestamp = ArrayUtil.t() / 1000;
				conMaxLifetime = LastMessage.Lifetime();
				if (lifetime <= 0)
				{
					DeleteAllocate();
				}
			}
			finally
			{
				if (gotten)
				{
					Monitor.Exit(base.x); 
				}
			}
		}

		/// <summary>
		/// Needs a permission for the peer: a missing one gives error 2502, and an expired one is
		/// removed and gives 2503. The indication carries the peer address and port in attribute
		/// 18, the empty attribute 26 when conDontFragment is set, and the data in attribute 19; no
		/// ReadResponse follows.
		/// </summary>
		private void DoSendIndication(string conPeer, int conPeerPort, byte[] data)
		{
			if (!dji())
			{
				doo(true);
			}
			CheckAllocation();

			bool got = false;
			try
			{
				Monitor.Enter(base.x, ref got);
				if (conDualAllocation && this.conRequesting)
				{
					@as();
				}
			}
			finally
			{
				if (got)
				{
					Monitor.Exit(base.x); 
				}
			}

			PermissionState permission = GetPermission(conPeer);
			if (permission == null)
			{
				throw new PgpException(2502, "Cannot find permission for peer:" + conPeer);
			}
			if (permission.SecondsRemaining() <= 0)
			{
				UnInstallPermission(permission);
				throw new PgpException(2503, "The permission has expired.");
			}

			bool gotten = false;
			try
			{
				Monitor.Enter(base.x, ref gotten);

				StunMessage indication = new StunMessage();
				indication.SetAddress(18, conPeer, conPeerPort);
				if(this.conDontFragment){
					indication.SetEmptyAttribute(26);
				}
				indication.SetAttribute(19, data);
				ExtraAttributes().Clear();
				ExtraAttributes().AddRange(indication.Attributes());

				SendIndication(6);
			}
			finally
			{
				if (gotten)
				{
					Monitor.Exit(base.x); 
				}
			}
		}

		/// <summary>
		/// Create permission
		/// </summary>
		/// <param name="conPeers">Semicolon separated</param>
		private void DoCreatePermission(string conPeers)
		{
			if (!dji())
			{
				doo(true);
			}
			CheckAllocation();
			
			string[] vfs = StringHelper2.U(conPeers, ";", true);
			// A null or empty peer list is rejected before anything is sent.
			if(vfs == null || vfs.Length <= 0)
			{
				throw new PgpException("PeerHost is invalid.");
			}

			bool got = false;
			try
			{
				Monitor.Enter(base.x, ref got);

				ExtraAttributes().Clear();
				StunMessage permission = new StunMessage();
				// All peers go into one request, each as an address attribute 18 with port 0.
				for (int i = 0; i < vfs.Length; i++)
				{
					string peer = vfs[i];
					permission.SetXorAddress(18, peer, 0, true);
				}
				ExtraAttributes().AddRange(permission.Attributes());

				SendRequest(8);
				ReadResponse();
				
				// After success each peer's permission is reused or added, marked active according
				// to conDualAllocation, and stamped with the current time.
				for (int i = 0; i < vfs.Length; i++)
				{
					string peer = vfs[i];
					PermissionState cPermission = GetPermission(peer);
					if(cPermission==null)
					{
						cPermission = new PermissionState();
						conPermissions.Add(cPermission);
					}
					cPermission.SetActive(conDualAllocation);
					cPermission.SetPeerAddress(peer);
					long timestamp = ArrayUtil.t() / 1000;
					cPermission.SetCreatedAt(timestamp);
				}
			}
			finally
			{
				if (got)
				{
					Monitor.Exit(base.x); 
				}
			}
		}

		/// <summary>
		/// Checks that the channel exists (error 2504) and has not expired (2505, after removing
		/// it), then sends a frame of channel number and data length, both big-endian 16-bit,
		/// followed by the data; channel 16385 with 3 bytes gives 40 01 00 03 and then the bytes.
		/// </summary>
		private void DoSendChannelData(string conChannel, byte[] data)
		{
			if (!dji())
			{
				doo(true);
			}
			CheckAllocation();

			bool got = false;
			try
			{
				Monitor.Enter(base.x, ref got);
				if (conDualAllocation && this.conRequesting)
				{
					@as();
				}
			}
			finally
			{
				if (got)
				{
					Monitor.Exit(base.x); 
				}
			}

			NonceState channel = GetChannel(conChannel);
			if (channel == null)
			{
				throw new PgpException(2504, "No channel found for channel id:" + conChannel);
			}
			if (channel.SecondsRemaining() <= 0)
			{
				DeleteChannel(channel);
				throw new PgpException(2505, "The channel has expired, please request again.");
			}

			int channelNumber = int.Parse(conChannel);

			byte[] frame = new byte[data.Length + 4];
			frame[0] = (byte)(channelNumber >> 8 & 0xFF);
			frame[1] = (byte)(channelNumber & 0xFF);
			frame[2] = (byte)(data.Length >> 8 & 0xFF);
			frame[3] = (byte)(data.Length & 0xFF);
			ArrayUtil.U(data, 0, frame, 4, data.Length);
			doy(frame);
		}

		private string DoBindChannel(string conPeer, int conPeerPort)
		{
			string sChannel;

			if (!dji())
			{
				doo(true);
			}
			CheckAllocation();

			bool gotten = false;
			try
			{
				Monitor.Enter(base.x, ref gotten);

				StunMessage channel = new StunMessage();
				channel.SetAddress(0x12, conPeer, conPeerPort);

				Random random = new Random();
				int conChannel = 0;
				// A peer and port that already have a channel keep its number, so rebinding renews
				// the existing channel instead of adding one.
				IEnumerator keys = DictionaryHelper.O(conChannels);
				while (keys.MoveNext())
				{
					NonceState channel2 = (NonceState)DictionaryHelper.Y(conChannels, keys.Current);
					if(channel2.Realm().Equals(conPeer) && channel2.UsageCount()==conPeerPort)
					{
						conChannel=int.Parse(channel2.NonceValue());
						break;
					}
				}
				// New numbers are drawn from 0x4000 to max and drawn again while taken. With max
				// 0x4FFF the range holds 4096 values, so low 16 random bits of 5000 give 5000 %
				// 4096 = 904 and channel 0x4000 + 904 = 17288.
				int max = conFive ? 0x7FFF : 0x4FFF;
				if(conChannel==0)
				{
					do 
					{
						conChannel = 0x4000 + (random.Next() & 0xFFFF) % (max - 0x4000 + 1);
					} while(conChannels.ContainsKey(conChannel+""));
				}
				channel.SetChannelNumber(conChannel);

				ExtraAttributes().Clear();
				ExtraAttributes().AddRange(channel.Attributes());

				SendRequest(0x09);
				ReadResponse();

				// After success the channel is stored under its number, replacing any earlier
				// record, and the peer's permission is created if missing; its CreatedAt is set to
				// 300 past the current timestamp.
				NonceState cChannel = new NonceState();
				sChannel = conChannel+"";
				cChannel.SetNonceValue(sChannel);
				cChannel.SetRealm(conPeer);
				cChannel.SetUsageCount(conPeerPort);
				cChannel.SetValid(conDualAllocation);
				long timestamp = ArrayUtil.t() / 1000;
				cChannel.SetIssuedAt(timestamp);
				DictionaryHelper.D(conChannels, sChannel, cChannel);

				PermissionState permission = GetPermission(conPeer);
				if(permission==null)
				{
					permission = new PermissionState();
					permission.SetActive(conDualAllocation);
					permission.SetPeerAddress(conPeer);
					conPermissions.Add(permission);
				}
				permission.SetCreatedAt(timestamp + 300);
			}
			finally
			{
				if (gotten)
				{
					Monitor.Exit(base.x); 
				}
			}
			return sChannel;
		}

		/// <summary>
		/// Reports code 0 with no channel or peer to the listener, then forgets the credentials,
		/// channels and permissions; UnInstallPermission and DeleteChannel report codes 1 and 2 for
		/// single entries.
		/// </summary>
		private void DeleteAllocate()
		{
			NotifyStateChange(0, "", "", -1);
			conCredentials = null;
			conChannels.Clear();
			conPermissions.Clear();
		}

		private void UnInstallPermission(PermissionState permission)
		{
			NotifyStateChange(1, "", permission.PeerAddress(), -1);
			conPermissions.Remove(permission);
		}

		private void DeleteChannel(NonceState channel)
		{
			NotifyStateChange(2, channel.NonceValue(), channel.Realm(), channel.UsageCount());
			conChannels.Remove(channel.NonceValue());
		}

		/// <summary>
		/// Waits while the response is not yet valid and a request is still pending, then accepts
		/// only success responses. Error 437 is logged during a deletion and thrown otherwise,
		/// other errors are thrown with the server's code and reason, and any other message type
		/// gives 2011.
		/// </summary>
		private void ReadResponse()
		{
			while (!ResponseValid && IsPending)
			{
				@as();
			}

			int messageType = LastMessage.MessageType();
			if (!StunClient.IsSuccessResponse(messageType))
			{
				if (StunClient.IsErrorResponse(messageType))
				{
					if (LastMessage.ErrorCode() == 437)
					{
						if(conDieRequesting)
						{
							LogEntry(2, "Allocation mismatch received when deleting allocate.", "RESPONSE");
						}
						else
						{
							throw new PgpException(LastMessage.ErrorCode(), "Please try with a other LocalPort or wait 2 minutes until the server giving up the previous one.");
						}
					}
					else
					{
						throw new PgpException(LastMessage.ErrorCode(), LastMessage.ErrorReason());
					}
				}
				else
				{
					throw new PgpException(2011, "Unknown response type: " + messageType);
				}
			}
		}

		/// <summary>
		/// Seconds left, or -1 with no allocation; the value goes negative after expiry. Stamped at
		/// 1000 with lifetime 600, it returns 150 at 1450.
		/// </summary>
		public int GetRemainingLifetime()
		{
			int result;
			if(this.conCredentials==null)
			{
				result = -1;
			}else
			{
				result = (int) (conTimestamp + GetLifetime() - ArrayUtil.t() / 1000);
			}
			return result;
		}

		public int GetLifetime()
		{
			int result = conMaxLifetime;
			return result;
		}

		/// <summary>
		/// XorMappedAddress returns the port through the one-element array; without an allocation
		/// the result is 0.
		/// </summary>
		public override int MappedPort()
		{
			int result;
			if(conCredentials!=null)
			{
				int[] port = new int[1];
				conCredentials.XorMappedAddress(port);
				result = port[0];
			}else
			{
				result=0;
			}
			return result;
		}

		public override string MappedAddress2()
		{
			string result;
			if(conCredentials!=null)
			{
				result = conCredentials.XorMappedAddress(null);
			}else
			{
				result="";
			}
			return result;
		}
		
		/// <summary>
		/// Only forwards the value to SetPort; the conAllocationTimeout field is not changed.
		/// </summary>
		public void RequestLifetime(int conAllocationTimeout)
		{
			SetPort(conAllocationTimeout);
		}

		/// <summary>
		/// Only forwards the value to SetHost.
		/// </summary>
		public void NotifyMessage(string conPeer)
		{
			SetHost(conPeer);
		}
		
		public string GetThirdPartyData()
		{
			string result;
			if(conCredentials!=null)
			{
				result=conCredentials.Software();
			}else
			{
				result="";
			}
			return result;
		}

		public void SetRefreshEnabled(bool conDualAllocation)
		{
			this.conDualAllocation = conDualAllocation;
		}

		/// <summary>
		/// Each named setting reads or writes one field. AllocationRetentionTime and
		/// PeerRetentionTime set the two RefreshIfDue thresholds, and AllocateAddressFamily,
		/// DontFragment, EvenPort, EvenPortReserveNext and ReservationToken feed DoAllocate. Names
		/// no branch takes go to the base class.
		/// </summary>
		protected internal override string GetProperty(ConfigReader ini)
		{
			string result = "";
			if(ini.U("RemoteSoftware"))
			{
				if(ini.k())
				{
					result=GetThirdPartyData();
				}
			}else if(ini.U("AllocationRetentionTime"))
			{
				if(ini.k())
				{
					result=conAllocationTimeout+"";
				}else
				{
					conAllocationTimeout=ini.l();
				}
			}else if(ini.U("PeerRetentionTime"))
			{
				if(ini.k())
				{
					result=conChannelTimeout+"";
				}else
				{
					conChannelTimeout=ini.l();
				}
			}else if(ini.U("AllocateAddressFamily"))
			{
				if(ini.k())
				{
					result=conFamily+"";
				}else
				{
					conFamily=ini.l();
				}
			}else if(ini.U("DontFragment"))
			{
				if(ini.k())
				{
					result=conDontFragment+"";
				}else
				{
					conDontFragment=ini.X();
				}
			}else if(ini.U(""))
			{
				if(ini.k())
				{
					result=conFive+"";
				}else
				{
					conFive=ini.X();
				}
			}else if(ini.U("EvenPort"))
			{
				if(ini.k())
				{
					result=conEvenPort+"";
				}else
				{
					conEvenPort=ini.X();
				}
			}else if(ini.U("EvenPortReserveNext"))
			{
				if(ini.k())
				{
					result=conEvenPortReserveNext+"";
				}else
				{
					conEvenPortReserveNext=ini.X();
				}
			}else if(ini.U("ReservationToken"))
			{
				if(ini.k())
				{
					result=conToken==null?"":conToken;
				}else
				{
					conToken=ini.m();
				}
			}else
			{
				result = base.GetProperty(ini);
			}
			return result;
		}

		private void DeliverData(string conPeer, int conPeerPort, string conChannel, byte[] data)
		{
			if(conRaw != null)
			{
				this.conRaw.D(conPeer, conPeerPort, conChannel, data);
			}
		}
		
		private void NotifyStateChange(int trans, string conChannel, string conPeer, int conPeerPort)
		{
			if(conRaw != null)
			{
				this.conRaw.M(trans, conChannel, conPeer, conPeerPort);
			}
		}
		
		/// <summary>
		/// Bytes that StunClient.IsStunPacket accepts are read as a channel frame: the first two
		/// bytes give the channel and the next two the length (-1 with fewer than four bytes). For
		/// example, 40 01 00 02 AA BB delivers AA BB for channel 16385's peer and port. A frame for
		/// an unknown channel or with a bad length is only logged; other bytes go to
		/// base.HandleResponse.
		/// </summary>
		protected internal override void HandleResponse(byte[] conOkayStream)
		{
			if (aP() >= 3)
			{
				conTrace.c();
				conTrace.Rw(conOkayStream);
				LogEntry(3, conTrace.b(), "RECEIVED");
			}
			if (StunClient.IsStunPacket(conOkayStream))
			{
				int channel = conOkayStream[0] << 8 | conOkayStream[1];
				string sChannel = channel+"";
				LogEntry(1, "Received channel[" + sChannel + "] data.", "RECEIVED");
				int length = conOkayStream.Length >= 4 ? (conOkayStream[2] << 8 | conOkayStream[3]) : -1;
				NonceState sChannel2 = (NonceState)DictionaryHelper.Y(conChannels, sChannel);
				if(sChannel2!=null && length >= 0 && length <= conOkayStream.Length - 4)
				{
					byte[] data = StringHelper2.W(conOkayStream, 4, length);
					DeliverData(sChannel2.Realm(), sChannel2.UsageCount(), sChannel, data);
				}
			}
			else
			{
				base.HandleResponse(conOkayStream);
			}
		}
		
		/// <summary>
		/// Linear search returning the first permission for which StringHelper2.GM(peer address,
		/// conPeer) holds, or null.
		/// </summary>
		private PermissionState GetPermission(string conPeer)
		{
			for(int i=0;i<conPermissions.Count;i++)
			{
				PermissionState permission = (PermissionState)conPermissions[i];
				if(StringHelper2.GM(permission.PeerAddress(), conPeer))
				{
					return permission;
				}
			}
			return null;
		}

		/// <summary>
		/// Called by every action except allocate. Without credentials it raises 2500. When the
		/// allocation has expired it drops the credentials, reports code 0 and raises 2501, while
		/// channels and permissions remain until DeleteAllocate runs.
		/// </summary>
		private void CheckAllocation()
		{
			if (conCredentials==null)
			{
				throw new PgpException(2500, "Please request an allocation first.");
			}

			if (GetRemainingLifetime() <= 0)
			{
				conCredentials = null;
				NotifyStateChange(0, "", "", -1);
				throw new PgpException(2501, "The allocation has expired, please request an allocation again.");
			}
		}

		private NonceState GetChannel(string channel)
		{
			NonceState result = (NonceState)DictionaryHelper.Y(conChannels, channel);
			return result;
		}

		/// <summary>
		/// A message of level trans reaches the listener only when aP() returns at least trans and
		/// a listener is set.
		/// </summary>
		protected internal override void LogEntry(int trans, string conOkayStream, string hostPort)
		{
			if (aP() >= trans && conRaw != null)
			{
				this.conRaw.D(trans, conOkayStream, hostPort);
			}
		}

		public override void NotifyAttribute(int channel, byte[] data, bool rur, bool[] wur)
		{
			if(this.conRaw!=null)
			{
				this.conRaw.I(channel, data, rur, wur);
			}
		}

		/// <summary>
		/// Passes channel and agent to the listener as peer host and port, with an empty channel
		/// id.
		/// </summary>
		public override void OnPeerAddress(string channel, int agent, byte[] data)
		{
			DeliverData(channel, agent, "", data);
		}

		public override void NotifyThirdPartyAuth(string[] conPorts, string[] raddrs, string[] reason, long[] ret, byte[] send)
		{
			if(this.conRaw!=null)
			{
				this.conRaw.D(conPorts, raddrs, reason, ret, send);
			}
		}
	}
}
