/*
 * Runs the client side of a TURN session: creating, refreshing and deleting one relayed
 * allocation, and keeping the permissions and channel bindings that let peers be reached through
 * it. Each public request method stores its arguments in fields and calls do_request. do_request
 * allows one pending request at a time and dispatches by a numeric type to a do_ method. That
 * method builds attributes in an Xed, copies them into F(), sends with X or h, and usually blocks
 * in wait_response. The periodic nfa tick renews the allocation, channels and permissions as they
 * near expiry while auto-refresh is on. Incoming ChannelData frames are unpacked here for the
 * listener, other messages go to the base class, and state shared by requests and the tick is
 * touched under the elw lock.
 */
using System;
using System.Collections;

namespace rys250J
{
	/// <summary>
	/// Client implementation for TURN protocol.
	/// </summary>
	class XiY : Xig
	{
		// Current allocation
		private Xed allocation = null;
		// Current allocation's life time in seconds.
		private int life_time = 600;
		// The time when the allocation is created.
		private long allocate_time = 0;
		// Does allocate with DontFragment attribute.
		private bool client_dont_fragment = false;
		// Does allocate a even port number.
		private bool client_even_port = false;
		// Does allocate a next higher port number reserver if request port number is even.
		private bool client_even_port_reserve_next = false;
		// Reservation token.
		private String client_reservation_token = "";
		// Refresh allocation, permissions and channels automatically.
		private bool auto_refresh = true;
		// Refreshing is in progress.
		private bool refreshing = false;
		// Deallocating.
		private bool deallocate = false;
		// Buffer for logging received data.
		private hXc log_buffer = new hXc();

		// Remaining seconds of the allocation at which it is refreshed.
		private int allocate_retention_time = 60;
		// Remaining seconds of a permission or channel at which it is refreshed.
		private int peer_retention_time = 60;

		// Current pending request.
		private int current_request_type = 0;
		// Requested life time for refresh.
		private int refresh_lifetime = 0;
		// Current peer address.
		private string current_peer_address = "";
		// Current peer port.
		private int current_peer_port = 0;
		// Current channel id.
		private string current_channel_id = "";
		// Current data.
		private byte[] current_data = eBg.elh;
		// Use the whole channel number range.
		private bool full_channel_range = false;
		// Requested address family for allocate activities.
		private int allocate_address_family = 0;
		// Permissions.
		private eLF permissions = new eLF();
		// Channels by channel id.
		private Hashtable channels = new Hashtable();
		// Event listener.
		private Xeg listener = null;

		/// <summary>
		/// The listener field is set only for a non-null eventListener, so every fire_ and
		/// forwarding method below checks it before use.
		/// </summary>
		public XiY(Xeg eventListener, object source) : base(eventListener, source)
		{
			if (eventListener != null) {
				listener = eventListener;
			}
		}

		/// <summary>
		/// Returns the allocation, permissions, channels and allocate options to their starting
		/// values; retention times, address family, full_channel_range and the pending-request
		/// fields are kept as they are.
		/// </summary>
		public override void nfn() {
			allocation = null;
			life_time = 600;
			allocate_time = 0;
			permissions.Clear();
			channels.Clear();
			client_dont_fragment = false;
			client_even_port = false;
			client_even_port_reserve_next = false;
			client_reservation_token = "";
			auto_refresh = true;
			deallocate = false;
			refresh_lifetime = 0;
		}

		/// <summary>
		/// Runs after the base class's own tick handling and does nothing while a request is
		/// pending, while auto-refresh is off or while a refresh is already running, so its refresh
		/// requests are not started on top of another request.
		/// </summary>
		internal override void nfa(int tick) {
			base.nfa(tick);
			if (current_request_type != 0) {
				return;
			}
			if (!(auto_refresh && !refreshing)) {
				return;
			}

			// The C# lock is re-entrant, so the lock on elw that do_request takes again on this
			// same thread does not block.
			lock(elw){
				// Do we need to refresh?
				if (allocation != null && d() > 0) {
					// Example: allocated at second 1000 with a 600-second life, at second 1550 d()
					// returns 50, which is within the default 60-second retention, so the
					// allocation is refreshed for its current life time N().
					if (d() <= allocate_retention_time) {
						try {
							// refreshing is true only while the request runs, which lets
							// do_send_indication and do_send_channel_data see that an automatic
							// refresh is in progress.
							refreshing = true;
							M("Refreshing allocation.", "REQUEST");
							M(N());
						} finally {
							refreshing = false;
						}
					}
				} else {
					// With no allocation, or once its time has run out, the allocation, every
					// channel and every permission are dropped and an expiration event of type 0
					// is fired.
					clear_allocation();
				}
			}

			lock(elw){
				// Do we need to refresh channels?
				try{
					refreshing = true;
					// Peers renewed in this tick: rebinding a channel also renews that peer's
					// permission in do_channel_bind, so the permission loop below skips those
					// peers.
					eLF refreshed_peers = new eLF();
					// Loop channels.
					IEnumerator keys = XYA.i(channels);
					while (keys.MoveNext()) {
						XeV ch = (XeV)XYA.e(channels, keys.Current);
						if (ch.j() > 0) {
							// Only channels with their own auto-refresh flag set and at most
							// peer_retention_time seconds left are rebound, and only once per peer
							// address.
							if (ch.e() && ch.j() <= peer_retention_time && !refreshed_peers.Contains(ch.M())) {
								refreshed_peers.Add(ch.M());
								M("Refreshing channel.", "REQUEST");
								this.e(ch.M(), ch.k());
							}
						} else {
							// A channel with zero or fewer seconds left is removed, firing an
							// expiration event of type 2 with its id, address and port.
							remove_channel(ch);
						}
					}

					// Loop permission.
					for (int i = permissions.Count - 1; i >= 0; i--) {
						// The loop runs from the end so that remove_permission taking an entry out
						// of the list does not shift entries still to be visited.
						XeF b = (XeF)permissions[i];
						if (b != null){
							if (b.V() > 0) {
								if (b.s() && b.V() <= peer_retention_time && !refreshed_peers.Contains(b.e())) {
									refreshed_peers.Add(b.e());
									M("Refreshing permission.", "REQUEST");
									// A permission is renewed by sending a fresh create-permission
									// request for that one address.
									N(b.e());
								}
							} else {
								// An expired permission fires an expiration event of type 1 with
								// its peer address and is dropped.
								remove_permission(b);
							}
						}
					}
				} finally {
					refreshing = false;
				}
			}
		}

		// Tells client to allocate.
		public void h() {
			// Requests a new allocation with the options set through nfK and returns once the
			// server's response has been checked.
			do_request(2);
		}

		/// <summary>
		/// A lifetime of 0 deletes the allocation (see do_refresh); the value is stored in
		/// refresh_lifetime first because the dispatcher reads it from that field.
		/// </summary>
		public void M(int lifetime) {
			this.refresh_lifetime = lifetime;
			do_request(1);
		}

		/// <summary>
		/// The channel id comes back as a decimal string read from current_channel_id, which
		/// do_request fills when the bind succeeds.
		/// </summary>
		public String e(String peer_address, int peer_port) {
			current_peer_address = peer_address;
			current_peer_port = peer_port;
			do_request(4);

			String rs = current_channel_id;
			return rs;
		}

		/// <summary>
		/// address may hold several peers separated by ';', all sent in one create-permission
		/// request.
		/// </summary>
		public void N(String address) {
			current_peer_address = address;
			do_request(3);
		}

		/// <summary>
		/// channel_id must be a decimal channel number already returned by e.
		/// </summary>
		public void V(String channel_id, byte[] data) {
			this.current_channel_id = channel_id;
			this.current_data = data;

			do_request(6);
		}

		/// <summary>
		/// A live permission for peer_address is needed first, or do_send_indication throws.
		/// </summary>
		public void l(String peer_address, int peer_port, byte[] data) {
			current_peer_address = peer_address;
			current_peer_port = peer_port;
			current_data = data;

			do_request(5);
		}

		/// <summary>
		/// Request types: 1 refresh, 2 allocate, 3 create permission, 4 channel bind, 5 send
		/// indication, 6 send channel data; any other value does nothing. The busy flag is set
		/// under elw so two callers cannot both start, and the second gets htc 2000.
		/// </summary>
		private void do_request(int request_type) {
			lock (elw) {
				if(current_request_type != 0) {
					throw new htc(2000,"Busy performing current action.");
				}
				current_request_type = request_type;
			}

			try {
				int nCurRequestType = request_type;
				switch(nCurRequestType) {
					case 2:
						// Create allocation.
						do_allocate();
						break;
					case 1:
						// Refresh allocation.
						do_refresh(this.refresh_lifetime);
						break;
					case 4:
						// Bind channel.
						current_channel_id = do_channel_bind(current_peer_address, current_peer_port);
						break;
					case 3:
						// Create permission.
						do_create_permission(current_peer_address);
						break;
					case 6:
						// Send channel data.
						do_send_channel_data(current_channel_id, current_data);
						break;
					case 5:
						// Send indication.
						do_send_indication(current_peer_address, current_peer_port, current_data);
						break;
				}
			} finally {
				// Cleared in finally so a request that throws does not leave the client marked
				// busy.
				current_request_type = 0;
			}
		}

		/// <summary>
		/// Builds the allocate request from the client options, sends it and, on success, keeps the
		/// response as the current allocation.
		/// </summary>
		private void do_allocate() {
			// The same nfD check with nuI(true) opens every request method below.
			if (!nfD()) {
				nuI(true);
			}

			byte[] transportdata = new byte[]{17, 0, 0, 0};
			lock(elw){
				// Allocate request message.
				Xed refreshm = new Xed();
				refreshm.U(25, transportdata);

				// Address family 1 puts the four-byte value under attribute 23 and family 2 puts
				// the same value under 32768; any other value adds neither.
				if (allocate_address_family == 1) {
					byte[] familydata = new byte[]{2, 0, 0, 0};
					refreshm.U(23, familydata);
				} else if (allocate_address_family == 2) {
					byte[] familydata = new byte[]{2, 0, 0, 0};
					refreshm.U(32768, familydata);
				}

				// Add attribute DONT-FRAGMENT.
				if (client_dont_fragment) {
					refreshm.xO(26);
				}
				refreshm.xq(life_time);

				// When XYn.nHS reports the stored token as false, the token is sent and EVEN-PORT
				// is left out; the even-port options apply only otherwise.
				if (!XYn.nHS(client_reservation_token)) {
					byte[] tokendata = XYn.nHE(client_reservation_token);
					refreshm.U(34, tokendata);
				} else if (client_even_port || client_even_port_reserve_next) {
					// Add attribute EVEN-PORT.
					byte[] evenportdata = new byte[1];
					if (client_even_port_reserve_next) {
						// 128 sets the top bit of the single EVEN-PORT byte to ask that the next
						// port be reserved too; without it the byte stays 0.
						evenportdata[0] = 128;
					}
					refreshm.U(24, evenportdata);
				}

				// F() holds the attributes of the outgoing message and is cleared and refilled for
				// each request.
				F().Clear();
				F().AddRange((ICollection)refreshm.d());
				IP();
				try {
					X(3);
					wait_response();
				} catch (htc e) {
					// A 401 error gets exactly one more attempt with the same request; a second
					// failure or any other code propagates to the caller.
					if (e.q() == 401) {
						X(3);
						wait_response();
					} else {
						throw;
					}
				}

				// The allocation is a new Xed filled from the last response lad through A, and
				// life_time takes lad.rd().
				allocation = new Xed();
				allocation.A(lad);
				allocate_time = XWP.V() / 1000L;
				life_time = lad.rd();
				// A reservation token in the response is kept and sent with the next allocate
				// request.
				XeP token = allocation.CV(34);
				if (token != null) {
					client_reservation_token = XYn.nHu(token.F());
				}
			}
		}

		/// <summary>
		/// Needs an existing, unexpired allocation; after the response the lifetime clock restarts
		/// from the current second.
		/// </summary>
		private void do_refresh(int lifetime) {
			if (!nfD()) {
				nuI(true);
			}

			check_allocation();

			// deallocate makes wait_response log an allocation-mismatch response instead of
			// throwing; it stays set until nfn.
			if (lifetime == 0) {
				// Deallocate.
				deallocate = true;
			}

			lock(elw){
				// Refresh request message with LIFETIME attribute.
				Xed refreshm = new Xed();
				refreshm.xq(lifetime);
				F().Clear();
				F().AddRange((ICollection)refreshm.d());
				X(4);
				wait_response();
				allocate_time = XWP.V() / 1000L;
				life_time = lad.rd();
				// A lifetime of zero or less drops the allocation with all its channels and
				// permissions once the server has answered.
				if (lifetime <= 0) {
					clear_allocation();
				}
			}
		}

		/// <summary>
		/// Sends data to a peer in one message and does not call wait_response.
		/// </summary>
		private void do_send_indication(String peer_address, int peer_port, byte[] send_data)
		{
			if (!nfD())
			{
				nuI(true);
			}

			check_allocation();

			lock (elw)
			{
				// During an automatic refresh RD() is called once; wait_response repeats this same
				// call while it waits for a reply.
				if (auto_refresh && refreshing)
				{
					RD();
				}
			}

			// The lookup matches the stored address through XYn.lj; no permission at all fails
			// with 2502.
			XeF look_up_permission = find_permission(peer_address);
			if (look_up_permission == null)
			{
				throw new htc(2502, "Cannot find permission for peer:" + peer_address);
			}
			// A permission with no time left is removed, with its type 1 event, before failing
			// with 2503.
			if (look_up_permission.V() <= 0)
			{
				remove_permission(look_up_permission);
				throw new htc(2503, "The permission has expired.");
			}

			lock (elw)
			{
				Xed msg = new Xed();
				// Add XOR-PEER-ADDRESS attribute.
				msg.G(18, peer_address, peer_port);

				if (client_dont_fragment)
				{
					msg.xO(26);
				}

				// Add DATA attribute.
				msg.U(19, send_data);

				F().Clear();
				F().AddRange((ICollection)msg.d());
				// Sent as message type 6 through h rather than X, and no response is awaited.
				h(6);
			}
		}

		/// <summary>
		/// Creates permissions for a ';'-separated list of peer addresses in one request, then
		/// records or renews each one locally.
		/// </summary>
		private void do_create_permission(String peers) {
			if (!nfD()) {
				nuI(true);
			}

			check_allocation();

			// A missing or empty list fails before anything is sent.
			String[] peerh = XYn.P(peers, ";", true);
			if (peerh == null || peerh.Length <= 0) {
				throw new htc("PeerHost is invalid.");
			}

			lock(elw){
				F().Clear();
				Xed refreshm = new Xed();
				// Add multiple XOR-PEER-ADDRESS.
				for (int i = 0; i < peerh.Length; i++){
					String t = peerh[i];
					// Port 0 is used because permissions here are tracked by address alone, as
					// find_permission shows.
					refreshm.b(18, t, 0, true);
				}
				F().AddRange((ICollection)refreshm.d());
				X(8);
				wait_response();

				// Existing permissions are updated in place, so a repeated address adds no second
				// entry; each takes the current auto_refresh flag and the current second as its
				// time.
				for (int i = 0; i < peerh.Length; i++) {
					String t = peerh[i];
					XeF look_up_permission = find_permission(t);
					if (look_up_permission == null) {
						look_up_permission = new XeF();
						permissions.Add(look_up_permission);
					}
					look_up_permission.s(auto_refresh);
					look_up_permission.e(t);
					long create_time = (XWP.V() / 1000L);
					look_up_permission.V(create_time);
				}
			}
		}

		/// <summary>
		/// Needs a live allocation and a bound, unexpired channel; a missing channel fails with
		/// 2504, and an expired one is removed and fails with 2505.
		/// </summary>
		private void do_send_channel_data(String channel_id, byte[] data)	{
			if (!nfD()) {
				nuI(true);
			}

			check_allocation();

			lock(elw){
				if (auto_refresh && refreshing) {
					RD();
				}
			}

			XeV look_up_channel = find_channel(channel_id);
			if (look_up_channel == null) {
				throw new htc(2504, "No channel found for channel id:" + channel_id);
			}
			if (look_up_channel.j() <= 0) {
				remove_channel(look_up_channel);
				throw new htc(2505, "The channel has expired, please request again.");
			}

			// Framing example: channel 16384 with 5 data bytes gives the header 0x40, 0x00, 0x00,
			// 0x05 followed by the data.
			int channel_number = int.Parse(channel_id);
			byte[] channeldata = new byte[data.Length + 4];
			// Bind channel id and data length to the head of data.
			channeldata[0] = (byte)(channel_number >> 8 & 0xFF);
			channeldata[1] = (byte)(channel_number & 0xFF);
			channeldata[2] = (byte)((data.Length >> 8) & 0xFF);
			channeldata[3] = (byte)(data.Length & 0xFF);
			// Copy data.
			XWP.h(data, 0, channeldata, 4, data.Length);
			// The framed bytes go out through nuo directly, not as a request message, and nothing
			// waits for an answer.
			nuo(channeldata);
		}

		// Tell request channel id for peer.
		private String do_channel_bind(String address, int port) {
			if (!nfD()) {
				nuI(true);
			}

			check_allocation();

			String rs;
			lock(elw){
				Xed refreshm = new Xed();
				refreshm.G(18, address, port);

				Random random = new Random();
				int channel_number = 0;
				// Reuse the channel number of an existing channel for the peer.
				IEnumerator keys = XYA.i(channels);
				while (keys.MoveNext()) {
					XeV ch = (XeV)XYA.e(channels, keys.Current);
					if (ch.M().Equals(address) && ch.k() == port) {
						channel_number = int.Parse(ch.l());
						break;
					}
				}

				int max_channel_number = full_channel_range ? 32767 : 20479;
				if (channel_number == 0) {
					do {
						// Drawn from 16384 to max_channel_number and redrawn while already a key
						// in channels. Example: random low 16 bits of 5000 in the default range
						// give 5000 % 4096 = 904, so channel 17288; with OfferPublic the modulus
						// is 16384.
						channel_number = 16384 + (random.Next() & 65535) % (max_channel_number - 16384 + 1);
					} while (channels.ContainsKey(channel_number + ""));
				}
				refreshm.xj(channel_number);

				F().Clear();
				F().AddRange((ICollection)refreshm.d());
				X(9);
				wait_response();

				XeV requestchannel = new XeV();
				String channelId = channel_number + "";
				requestchannel.e(channelId);
				requestchannel.s(address);
				requestchannel.V(port);
				requestchannel.q(auto_refresh);
				long current_time = (XWP.V() / 1000L);
				requestchannel.c(current_time);
				// Stored under its decimal id, the same key that find_channel and naB look up.
				XYA.q(channels, channelId, requestchannel);

				// Create permission if there's not a permission for the peer.
				XeF look_up_permission = find_permission(address);
				// Binding also makes sure the peer has a permission and sets that permission's
				// time value to the current second plus 300.
				if (look_up_permission == null) {
					look_up_permission = new XeF();
					look_up_permission.s(auto_refresh);
					look_up_permission.e(address);
					permissions.Add(look_up_permission);
				}
				look_up_permission.V(current_time + 300L);

				rs = channelId;
			}

			return rs;
		}

		/// <summary>
		/// Fires a single type 0 expiration and forgets the allocation, channels and permissions
		/// without firing per-item events.
		/// </summary>
		private void clear_allocation() {
			fire_expiration(0, "", "", -1);

			allocation = null;

			channels.Clear();
			permissions.Clear();
		}

		private void remove_permission(XeF p) {
			fire_expiration(1, "", p.e(), -1);

			permissions.Remove(p);
		}

		/// <summary>
		/// Event type 2 carries the channel id, peer address and port; the channel is removed by
		/// its id key.
		/// </summary>
		private void remove_channel(XeV ch) {
			fire_expiration(2, ch.l(), ch.M(), ch.k());

			channels.Remove(ch.l());
		}

		// Waits for the response and checks it.
		private void wait_response() {
			// RD() is called repeatedly until base.t becomes true or laj becomes false; lad is
			// then checked.
			while (!base.t && laj){
				RD();
			}

			int response_type = lad.c();
			// Success-class responses return normally. Error-class ones throw htc with the
			// server's code and text, except code 437 during a deallocation, which is only logged
			// at level 2. Any other class throws 2011.
			if (!Xig.kc(response_type)) {
				if (Xig.kk(response_type)) {
					if (lad.A() == 437) {
						if(deallocate){
							tp(2, "Aloocation mismatch received when deleteing allocate.", "RESPONSE");
						}else{
							throw new htc(lad.A(), "Please try with a other LocalPort or wait 2 minutes until the server giving up the previous one.");
						}
					} else {
						throw new htc(lad.A(), lad.k());
					}
				} else {
					throw new htc(2011, "Unknown response type: " + response_type);
				}
			}
		}

		/**
	     * Returns the remaining life time.
	     * @return int seconds 
	     */
		public int d(){
			// Computed as allocate_time + N() minus the current second from XWP.V() / 1000, so it
			// goes negative after expiry and is -1 with no allocation.
			int rs;
			if (allocation == null) {
				rs = -1;
			} else {
				rs = (int)(allocate_time + N() - (XWP.V() / 1000L));
			}
			return rs;
		}

		/**
	     * Returns the allocation's life time.
	     * @return int seconds 
	     */
		public int N(){
			int rs = life_time;
			return rs;
		}

		/**
		 * Returns relayed port.
		 * @return int relay port
		 */
		public override int nER() {
			// The port comes back through the one-element array passed to xr; 0 means there is no
			// allocation.
			if (allocation != null) {
				int[] array = new int[1];
				allocation.xr(array);
				return array[0];
			} else {
				return 0;
			}
		}

		/**
		 * Returns relayed address.
		 * @return String relay address
		 */
		public override string nES(){
			String rs;
			if (allocation != null)
			{
				// The same xr call with a null array returns the relayed address.
				rs = allocation.xr(null);
			}
			else
			{
				rs = "";
			}
			return rs;
		}

		public void d(int value) {
			c(value);
		}

		public void c(string value) {
			k(value);
		}

		public string q() {
			string rs;
			// Text from allocation.rn(), empty without an allocation; nfK returns it for
			// RemoteSoftware.
			if (allocation != null) {
				rs = allocation.rn();
			} else {
				rs = "";
			}
			return rs;
		}

		/// <summary>
		/// Permissions and channels created later take this flag while existing ones keep theirs,
		/// and nfa skips all refreshing while it is false.
		/// </summary>
		public void A(Boolean doAutoRefresh) {
			auto_refresh = doAutoRefresh;
		}

		/// <summary>
		/// When item.i() is true the named setting is returned as text. Otherwise it is set from
		/// item.c(), item.W() or item.d() and an empty string is returned. RemoteSoftware can only
		/// be read, and names not listed here go to the base class.
		/// </summary>
		protected internal override string nfK(XYk item)
		{
			if (item.T("RemoteSoftware")) {
				if (item.i()) {
					return q();
				}
			} else if (item.T("AllocationRetentionTime")) {
				if (item.i()) {
					return (allocate_retention_time + "");
				} else {
					allocate_retention_time = item.c();
				}
			} else if (item.T("PeerRetentionTime")) {
				if (item.i()) {
					return (peer_retention_time + "");
				} else {
					peer_retention_time = item.c();
				}
			} else if (item.T("AllocateAddressFamily")) {
				if (item.i()) {
					return (allocate_address_family + "");
				} else {
					allocate_address_family = item.c();
				}
			} else if (item.T("DontFragment")) {
				if (item.i()) {
					return (client_dont_fragment + "");
				} else {
					client_dont_fragment = item.W();
				}
			} else if (item.T("OfferPublic")) {
				if (item.i()) {
					return (full_channel_range + "");
				} else {
					// OfferPublic widens the channel numbers picked in do_channel_bind from
					// 16384–20479 to 16384–32767.
					full_channel_range = item.W();
				}
			} else if (item.T("EvenPort")) {
				if (item.i()) {
					return (client_even_port + "");
				} else {
					client_even_port = item.W();
				}
			} else if (item.T("EvenPortReserveNext")) {
				if (item.i()) {
					return (client_even_port_reserve_next + "");
				} else {
					client_even_port_reserve_next = item.W();
				}
			} else if (item.T("ReservationToken")) {
				if (item.i()) {
					return (client_reservation_token == null ? "" : client_reservation_token);
				} else {
					client_reservation_token = item.d();
				}
			} else {
				return base.nfK(item);
			}
			return "";
		}

		// Tell notify function.
		private void fire_data(String address, int port, String channel_id, byte[] data) {
			if (listener != null) {
				listener.K(address, port, channel_id, data);
			}
		}

		private void fire_expiration(int event_type, String channel_id, String peer_address, int peer_port) {
			if (listener != null) {
				listener.M(event_type, channel_id, peer_address, peer_port);
			}
		}

		/// <summary>
		/// Logs the received bytes at level 3 and above, then either unpacks a ChannelData frame or
		/// passes the message to the base class.
		/// </summary>
		protected internal override void naB(byte[] data) {
			if (this.SS() >= 3) {
				log_buffer.c();
				log_buffer.Gn(data);
				tp(3, log_buffer.V(), "RECEIVED");
			}

			if (Xig.kF(data)) {
				// Processing ChannelData messages;
				int channel_id = (data[0] << 8 | data[1]);
				string str_channel_id = (channel_id + "");
				tp(1, "Received channel[" + str_channel_id + "] data.", "RECEIVED");
				int ReceivedBufferLength = (data[2] << 8 | data[3]);
				XeV look_up_channel = (XeV)XYA.e(channels, str_channel_id);
				// Data for an unknown channel, or a length field larger than the bytes received,
				// is dropped without an event.
				if (look_up_channel != null && ReceivedBufferLength <= data.Length - 4) {
					byte[] ReceivedBufferLength_data = XYn.q(data, 4, ReceivedBufferLength);

					fire_data(look_up_channel.M(), look_up_channel.k(), str_channel_id, ReceivedBufferLength_data);
				}
			} else {
				// Handling other messages.
				base.naB(data);
			}
		}

		/// <summary>
		/// Linear search returning the first permission whose address XYn.lj matches, or null.
		/// </summary>
		private XeF find_permission(String address) {
			for (int i = 0; i < permissions.Count; i++){
				XeF p = (XeF)permissions[i];
				if (XYn.lj(p.e(), address)) {
					return p;
				}
			}
			return null;
		}

		/// <summary>
		/// Fails with 2500 without an allocation; an expired one is set to null and reported as a
		/// type 0 expiration before failing with 2501.
		/// </summary>
		private void check_allocation() {
			if (allocation == null) {
				throw new htc(2500, "Please request an allocation first.");
			}

			if (d() <= 0) {
				allocation = null;
				fire_expiration(0, "", "", -1);
				throw new htc(2501, "The allocation has expired, please request an allocation again.");
			}
		}

		private XeV find_channel(String channel_id) {
			XeV rs = (XeV)XYA.e(channels, channel_id);
			return rs;
		}

		/// <summary>
		/// A message is forwarded only when its level is at most SS().
		/// </summary>
		protected internal override void tp(int transaction_level, string message, string types) {
			if (this.SS() >= transaction_level && listener != null) {
				listener.B(transaction_level, message, types);
			}
		}

		public override void xn(int event_type, byte[] eventData, bool skip, bool[] returned) {
			if(listener!=null){
				listener.N(event_type, eventData, skip, returned);
			}
		}

		/// <summary>
		/// Data reported here has no channel, so the channel id passed on is empty.
		/// </summary>
		public override void tR(String address, int port, byte[] data) {
			fire_data(address, port, "", data);
		}

		public override void ug(String[] full_user_msg, string[] user_msg, string[] user_msg1, long[] lenarray, byte[] data) {
			if(listener!=null){
				listener.m(full_user_msg, user_msg, user_msg1, lenarray, data);
			}
		}
	}
}
