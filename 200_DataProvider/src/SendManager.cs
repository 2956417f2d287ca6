/*
 * Owns one PacketNumberSpace per space and the connection in u; it records sent ack-eliciting
 * packets, applies ACK frames and drives one loss detection timer. SetLossDetectionTimer stores in
 * LossDetectionDeadline either the earliest time-threshold loss time or a probe timeout.
 * OnLossDetectionTimeout then declares losses or schedules probe sends and raises PtoCount, which
 * doubles each later probe timeout until it is reset.
 */
namespace DataProvider
{
	using System.Data.Common;
	using System.Data.Odbc;

	/// <summary>
	/// Quic send manager
	/// </summary>
	internal sealed partial class SendManager
	{
		private PacketNumberSpace[] spaces = null;
		public long Timestamp = 0L;
		public long Generation = 0L;
		public long Epoch = 0L;
		internal RttEstimator Rtt = null;
		internal int PtoCount = 0;
		internal long LossDetectionDeadline = 0L;

		public SendManager(QuicConnection2 connection)
		{
			this.spaces = new PacketNumberSpace[3];
			this.Timestamp = 0L;
			this.Generation = 0L;
			this.Epoch = 0L;
			this.u = null;
			this.Rtt = null;
			this.PtoCount = 0;
			this.LossDetectionDeadline = 0L;
			this.u = connection;
			this.Rtt = this.u.GetCongestionState();
			this.spaces[0] = new PacketNumberSpace(this);
			this.spaces[1] = new PacketNumberSpace(this);
			this.spaces[2] = new PacketNumberSpace(this);
		}
		public void OnPacketSent(QuicPacket x)
		{
			// Packets without an ack-eliciting frame, or with a negative type code, are not
			// tracked at all.
			if (!x.HasAckElicitingFrame() || x.GetTypeCode() < 0)
			{
				return;
			}
			this.spaces[x.GetTypeCode()].RecordSentPacket(x);
			if (x.HasNonCloseFrames())
			{
				this.SetLossDetectionTimer();
			}
		}
		public void OnAckFrame(int w, AckFrame x, long C)
		{
			if (!this.spaces[w].OnAckReceived(x, C))
			{
				return;
			}
			this.u.GetTlsSession().d(w, true, this.spaces[w].LargestAcked);
			// PtoCount is reset only while ShouldSendAck holds; otherwise it keeps its value.
			if (this.u.ShouldSendAck())
			{
				this.PtoCount = 0;
			}
			this.SetLossDetectionTimer();
		}
		public SentPacketInfo GetFirstSentPacket(int x)
		{
			SentPacketInfo u = this.spaces[x].FindFirstAckEliciting();
			return u;
		}
		/// <summary>
		/// Precedence: a pending loss time wins; otherwise the deadline is cleared to 0 when
		/// nothing is in flight and ShouldSendAck holds; otherwise the probe time from
		/// GetPtoTimeAndSpace is used.
		/// </summary>
		public void SetLossDetectionTimer()
		{
			long[] u = this.FindEarliestLossTime();
			long x = u[0];
			if (x != 0L)
			{
				this.LossDetectionDeadline = x;
				if (this.u.IsLossLogEnabled())
				{
					this.LogMessage("Update the LossDetectionTimer to " + this.LossDetectionDeadline + "(Time Threshold Loss Detection)");
				}
			}
			else if (!this.HasAckElicitingInFlight() && this.u.ShouldSendAck())
			{
				this.LossDetectionDeadline = 0L;
			}
			else
			{
				long[] o = this.GetPtoTimeAndSpace();
				this.LossDetectionDeadline = o[0];
				if (this.u.IsLossLogEnabled())
				{
					this.LogMessage("Update the LossDetectionTimer to " + this.LossDetectionDeadline + "(PTO count(" + this.PtoCount + "))");
				}
			}
		}
		/// <summary>
		/// With a loss time pending, DetectLostPackets for that space must find at least one loss
		/// or it throws. Otherwise a probe is scheduled: with nothing in flight, on space 1 or 0
		/// depending on handshake state; else on the space GetPtoTimeAndSpace picks.
		/// </summary>
		public void OnLossDetectionTimeout()
		{
			long[] u = this.FindEarliestLossTime();
			long x = u[0];
			int r = (int) u[1];
			if (x != 0L)
			{
				ItemList C = this.spaces[r].DetectLostPackets();
				if (C.Count == 0)
				{
					throw new ArchiveException("BUG: lossPackets.size() == 0");
				}
				this.u.HandleLostPackets(C);
				if (this.u.IsLossLogEnabled())
				{
					this.LogMessage("Packets lost detected, Reason: Time threshold exceed.");
				}
				this.SetLossDetectionTimer();
			}
			else
			{
				if (!this.HasAckElicitingInFlight())
				{
					if (this.u.ShouldSendAck())
					{
						throw new ArchiveException("BUG: peerCompletedAddressValidation");
					}
					if (this.HasHandshakeState())
					{
						this.u.ScheduleSend(1, false);
					}
					else
					{
						this.u.ScheduleSend(0, false);
					}
				}
				else
				{
					if (this.u.IsLossLogEnabled())
					{
						this.LogMessage("PTO timeout, Try to send one/two more packets");
					}
					long[] d = this.GetPtoTimeAndSpace();
					this.u.ScheduleSend((int) d[1], true);
				}
				this.PtoCount++;
				this.SetLossDetectionTimer();
			}
		}
		/// <summary>
		/// The application space, 2, cannot be discarded. The packets are returned and the list is
		/// replaced, but LargestAcked and LargestSent are kept.
		/// </summary>
		public ItemList DiscardSpace(int a)
		{
			if (a == 2)
			{
				throw new ArchiveException("BUG: discard APP Packet Number Space");
			}
			PacketNumberSpace u = this.spaces[a];
			ItemList d = u.SentPackets.ToList();
			u.SentPackets = new SortedNodeList();
			u.LastAckElicitingSent = 0L;
			u.LossTime2 = 0L;
			this.PtoCount = 0;
			this.SetLossDetectionTimer();
			return d;
		}
		/// <summary>
		/// Returns {time, space} for the smallest nonzero LossTime2. Example: 0, 500, 300 gives
		/// {300, 2}; all zero gives {0, 2}.
		/// </summary>
		private long[] FindEarliestLossTime()
		{
			int r = 0;
			long u = this.spaces[0].LossTime2;
			PacketNumberSpace s = this.spaces[1];
			if (u == 0L || (s.LossTime2 != 0L && s.LossTime2 < u))
			{
				r = 1;
				u = s.LossTime2;
			}
			PacketNumberSpace C = this.spaces[2];
			if (u == 0L || (C.LossTime2 != 0L && C.LossTime2 < u))
			{
				r = 2;
				u = C.LossTime2;
			}
			return new long[]
			{
				u,
				(long) r
			};
		}
		/// <summary>
		/// C is the base probe duration shifted by PtoCount: 100 with PtoCount 1 gives 200. With
		/// packets in flight it picks the earliest LastAckElicitingSent + C. Space 2 counts only
		/// once the handshake is done and adds MaxAckDelay times 2^PtoCount, so a send at 1000 with
		/// MaxAckDelay 26 gives 1252. If no space qualifies it returns {0, 0}.
		/// </summary>
		private long[] GetPtoTimeAndSpace()
		{
			PacketNumberSpace p = this.spaces[0];
			PacketNumberSpace P = this.spaces[1];
			PacketNumberSpace t = this.spaces[2];
			long C = this.Rtt.GetPtoDuration(0L) * (1L << this.PtoCount);
			if (!this.HasAckElicitingInFlight())
			{
				if (this.u.ShouldSendAck())
				{
					throw new ArchiveException("BUG: peerCompletedAddressValidation");
				}
				if (this.HasHandshakeState())
				{
					return new long[]
					{
						IoUtil.UtcNowMillis() + C,
						1L
					};
				}
				return new long[]
				{
					IoUtil.UtcNowMillis() + C,
					0L
				};
			}
			else
			{
				long u = 0L;
				int d = 0;
				if (p.HasInFlight())
				{
					long r = p.LastAckElicitingSent + C;
					if (u == 0L || (r > 0L && r < u))
					{
						u = r;
						d = 0;
					}
				}
				if (P.HasInFlight())
				{
					long r = P.LastAckElicitingSent + C;
					if (u == 0L || (r > 0L && r < u))
					{
						u = r;
						d = 1;
					}
				}
				if (this.u.IsHandshakeDone() && t.HasInFlight())
				{
					long r = t.LastAckElicitingSent + C + (long) this.u.GetPeerSettings().MaxAckDelay * (1L << this.PtoCount);
					if (u == 0L || (r > 0L && r < u))
					{
						u = r;
						d = 2;
					}
				}
				return new long[]
				{
					u,
					(long) d
				};
			}
		}
		private bool HasHandshakeState()
		{
			return this.u.GetTlsSession().n() != null || this.u.GetTlsSession().m() != null;
		}
		public bool HasAckElicitingInFlight()
		{
			return this.spaces[0].HasInFlight() || this.spaces[1].HasInFlight() || this.spaces[2].HasInFlight();
		}
		public ItemList CollectAppStreamPackets(long a)
		{
			ItemList d = this.spaces[2].TakeStreamPackets(a);
			return d;
		}
		public void LogMessage(string u)
		{
			this.u.LogDebug("[Send Manager] " + u);
		}
	}
}
