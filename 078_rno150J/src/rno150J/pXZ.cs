using System;
using System.IO;
using System.Net.Sockets;
using Boolean = System.Boolean;
using Byte = System.Byte;
using SByte = System.SByte;
using Char = System.Char;
using Double = System.Double;
using Decimal = System.Decimal;
using Int16 = System.Int16;
using Int32 = System.Int32;
using Int64 = System.Int64;
using Single = System.Single;
using UInt16 = System.UInt16;
using UInt32 = System.UInt32;
using UInt64 = System.UInt64;

namespace rno150J
{
	internal sealed class pXZ : XMY
	{
		private static object syncRoot = new object();
		private pXD server;
		private int state;

		private XOX receiveBuffer;

		private ppX tls;
		private ppG session;
		private ppT databases;
		private ppq context;

		private XOX packetBuffer;
		private short packetId;

		private pGp prepared;

		// SMP
		private bool smpEnabled;
		private pWT smpSession;

		private short spid;

		private int logLevel;

		private pGT transaction;

		private ppO fragments;

		private ppb cursors;

		private XOX sendBuffer;
		private bool hasSocket;

		public pXZ(XMZ owner, Socket socket, String name) : base(owner, socket, name, name)
		{
			bool notServer = !(owner is pXD);
			if (!notServer)
			{
				server = (pXD) owner;
			}
			hasSocket = !(socket == null);

			state = 0;
			receiveBuffer = new XOX();
			this.tls = null;
			packetBuffer = new XOX();
			packetId = 1;
			prepared = null;
			smpEnabled = false;
			smpSession = null;
		}

		public bool j(int level)
		{
			bool result;

			result = c(level, 1, false);

			return result;
		}

		public bool c(int level, int initialState, bool smp)
		{
			logLevel = level;
			state = initialState;
			this.session = new ppG();

			this.session.cot = pWi.J;
			this.session.a = 4096;

			bool noServer = server == null;
			if (!noServer)
			{
				pXM config;
				config = server.X();

				this.session.Q = config.Q;
				this.session.s = config.W;
				this.session.L = config.X;
				this.session.I = server.G();
				this.session.cow = server.Q();
			}

			this.session.cox = DateTime.Now;
			this.session.J = new ppJ();

			databases = new ppT(this.session);

			fragments = new ppO();

			context = new ppe(this);

			smpEnabled = smp;
			cursors = new ppb();
			sendBuffer = new XOX();

			bool result;
			result = true;

			return result;
		}

		public void N(short id)
		{
			spid = id;

			this.session.cow.D("@@SPID", id);
		}

		public override void eW(int code, string message)
		{
			server.r(base.j(), code, message);
		}

		public override void Rh()
		{
			server.Q(base.j());

			Byte[] pending;
			pending = sendBuffer.m();

			P(null, 0, 0, true, true);
		}

		public override void eq(Byte[] data, bool last)
		{
			ppp request;
			pWM message;

			lock (syncRoot)
			{
				server.S(base.j(), data);

				AppendReceived(data, false);

				while (true)
				{
					bool check;

					check = HasPendingInput();
					if (!check)
					{
						break;
					}

					check = !(state == 4);
					if (!check)
					{
						message = new pWM();

						message.V = data;

						// clear the receive buffer before handing the raw data over
						AppendReceived(null, true);

						ProcessMessage(message);
					}
					else
					{
						request = ReadRequest();
						switch (request.b)
						{
							case 1:
								break;

							case 2:
								ProcessMessage(request.L);
								break;

							case 4:
								return;

							default:
								// application error.
								Log(1, 10000, "Packet parsing error", null, null);
								SendError(16, pWK.WO);
								return;
						}
					}
				}
			}
		}

		public override void es(int code, string message)
		{
			server.v(base.j(), code, message);

			try
			{
				bool noTls;
				noTls = tls == null;
				if (!noTls)
				{
					tls.m();
				}
			}
			catch (Exception)
			{
			}
		}

		internal ppG o()
		{
			ppG current;
			current = session;

			return current;
		}

		internal void P(Byte[] data, int offset, int count, bool quiet, bool flush)
		{
			Log(3, 0, "TDS Response: ", null, data);

			bool skip;
			Byte[] pending;
			int errorCode;
			int sent;

			skip = data == null || !(count > 0);
			if (!skip)
			{
				XOX locked;
				lock (locked = sendBuffer)
				{
					sendBuffer.aW(data, offset, count);
				}
			}

			skip = sendBuffer.X() < 5242880;
			if (!skip)
			{
				flush = true;
			}

			skip = !flush;
			if (!skip)
			{
				XOX locked;
				lock (locked = sendBuffer)
				{
					pending = sendBuffer.m();
					sendBuffer.o();
				}

				try
				{
					skip = pending == null || !(pending.Length > 0);
					if (!skip)
					{
						skip = !(hasSocket == true);
						if (!skip)
						{
							Ec(pending);
						}
						server.Q(base.j(), pending);
					}
				}
				catch (XTv ex)
				{
					errorCode = ex.y();

					skip = !(errorCode == 10035 || errorCode == 135);
					if (!skip)
					{
						sent = rD();
						lock (locked = sendBuffer)
						{
							sendBuffer.aW(pending, sent, pending.Length - sent);
						}
					}
					else
					{
						skip = quiet;
						if (!skip)
						{
							Log(1, 10000, XTv.c(ex), null, null);
							try
							{
								G();
							}
							catch (Exception)
							{
							}
						}
					}
				}
			}
		}

		internal void w(Int16 id, Int16 type, Byte[] data)
		{
			SendPacket(id, type, data, -1, 3, false);
		}

		internal bool H(Int16 type, Byte[] data, Int32 status, bool canDefer)
		{
			int maxPayload;
			maxPayload = (Int32) session.a - pWi.C;

			try
			{
				bool empty;
				empty = data == null || !(data.Length > 0);
				if (!empty)
				{
					packetBuffer.BF(data);
				}
			}
			catch (IOException ex)
			{
				Log(1, 10000, XTv.c(ex), null, null);
			}

			while (true)
			{
				int buffered;
				buffered = (Int32) packetBuffer.X();

				Byte[] packet;
				bool stopped;
				bool full;

				full = buffered >= maxPayload;
				Int16 id;

				if (full)
				{
					packet = packetBuffer.m();
					packetId = (Int16) ((id = packetId) + 1);
					stopped = SendPacket(id, type, packet, maxPayload, status, canDefer);
					if (packetId == 256)
					{
						packetId = 1;
					}
					packetBuffer.o();

					packetBuffer.aW(packet, maxPayload, packet.Length - maxPayload);

					if (stopped)
					{
						return true;
					}
				}
				else if (status == 3)
				{
					packet = packetBuffer.m();
					packetId = (Int16) ((id = packetId) + 1);

					stopped = SendPacket(id, type, packet, packet.Length, 3, canDefer);
					if (packetId == 256)
					{
						packetId = 1;
					}
					packetBuffer.o();

					if (stopped)
					{
						return true;
					}
					break;
				}
				else
				{
					break;
				}
			}

			return false;
		}

		internal DX H(String name)
		{
			var database = databases.v(name);
			return database;
		}

		internal string H(pXA statement, bool allowNone)
		{
			String name = null;
			YY target;

			bool check = statement != null;
			if (check)
			{
				target = statement.f();
				check = target != null;
				if (check)
				{
					check = target.O != null && target.O.Length > 0;
					if (check)
					{
						try
						{
							var source = pXA.p(target.O);
							name = source.j;
						}
						catch (Exception ex)
						{
							Log(1, 10001, XTv.c(ex), null, null);
						}
					}
					else
					{
						allowNone = true;
					}
				}
			}
			
			if (name != null && name.Length > 0)
			{
				return name;
			}
			if (session.d != null)
			{
				return session.d;
			}
			if (!allowNone)
			{
				throw new pWR(16, pWK.R);
			}
			return null;
		}

		private bool SendPacket(Int16 id, Int16 type, Byte[] data, Int32 length, int status, bool canDefer)
		{
			bool deferred = false;

			bool hasData = !(data == null);
			if (!hasData)
			{
				return deferred;
			}

			Int16 flags;
			flags = pWi.q;

			if (status == 3)
			{
				flags = pWi.cmt;
			}

			if (length == -1)
			{
				length = data.Length;
			}

			Byte[] packet;
			packet = pWi.c(type, flags, spid, id, data, length);

			if (smpEnabled && smpSession != null)
			{
				bool sendNow;
				sendNow = smpSession.t != smpSession.c || canDefer;

				if (!sendNow)
				{
					smpSession.P.Add(packet);
					packet = new Byte[0];
				}
				else
				{
					bool defer;
					defer = smpSession.t >= smpSession.c && canDefer;

					if (defer)
					{
						deferred = true;
						status = 2;

						smpSession.e = new Byte[packet.Length];
						XAY.T(packet, 0, smpSession.e, 0, packet.Length);
						packet = new Byte[0];
					}
					else
					{
						packet = pWA.F((Byte) pWA.p, (short) smpSession.a, ((Int32) smpSession.t) + 1, (Int32) smpSession.J, packet, packet.Length);
						smpSession.t++;
					}
				}
			}

			P(packet, 0, packet.Length, false, (status & 2) > 0);

			return deferred;
		}

		private void ProcessMessage(pWM message)
		{
			bool check;
			check = !(message == null);
			if (!check)
			{
				return;
			}

			check = !(message.E == null);
			if (!check)
			{
				SendError(16, pWK.WO);
				return;
			}

			packetId = message.E.f;

			session.f = new ppA();

			switch (state)
			{
				case 1:
					Log(2, 0, "Connection: PreLogin", null, null);
					try
					{
						HandlePreLogin(message);
						state = 2;
					}
					catch (pWR ex)
					{
						SendError(ex.o(), XTv.c(ex));
					}
					break;

				case 2:
					Log(2, 0, "Connection: TLS Negotiation Hello", null, null);

					pev certificate;
					certificate = server.Rt();
					if (certificate == null)
					{
						SendError(19, "The ssl-cert is required.");
						break;
					}

					tls = new ppX(this);
					tls.l(certificate);

					try
					{
						tls.i(message.V);

						state = 3;
					}
					catch (XTv ex)
					{
						SendError(ex.y(), XTv.c(ex));
					}
					break;

				case 3:
					Log(2, 0, "Connection: TLS Key Exchange", null, null);

					check = !(tls == null);
					if (!check)
					{
						SendError(16, pWK.cmb);
						break;
					}

					try
					{
						tls.i(message.V);

						state = 4;
					}
					catch (XTv ex)
					{
						SendError(ex.y(), XTv.c(ex));
					}
					break;

				case 4:
					Log(2, 0, "Connection: Application Data", null, null);

					check = !(tls == null);
					if (!check)
					{
						SendError(16, pWK.cmb);
						break;
					}

					try
					{
						tls.i(message.V);
					}
					catch (XTv ex)
					{
						SendError(ex.y(), XTv.c(ex));
					}

					Byte[] decrypted;
					decrypted = tls.c();
					
					check = !(decrypted == null);
					if (!check)
					{
						SendError(16, pWK.WP);
						break;
					}

					state = 5;

					eq(decrypted, true);
					break;

				case 5:
					Log(2, 0, "Connection: Login", null, null);
					try
					{
						HandleLogin(message);
						state = 6;
					}
					catch (pWR ex)
					{
						SendError(ex.o(), XTv.c(ex));
					}
					break;

				case 6:
					check = message.r() && (!fragments.r() || !message.r());
					if (!check)
					{
						fragments.j(message);

						Log(3, 20000, "Fragment: ", null, message.V);

						bool assembled;
						assembled = false;
						check = !message.r();
						if (!check)
						{
							try
							{
								message = fragments.w();

								assembled = true;
							}
							catch (pWR ex)
							{
								SendError(ex.o(), pWK.WJ + XTv.c(ex));
							}
						}

						check = assembled;
						if (!check)
						{
							break;
						}
					}

					try
					{
						check = message.E.G == pWi.cmo;
						if (check)
						{
							HandleSqlBatch(message);
						}
						else
						{
							check = message.E.G == pWi.cmp;
							if (check)
							{
								HandleRpc(message);
							}
							else
							{
								check = message.E.G == pWi.W;
								if (check)
								{
									HandleTransaction(message);
								}
								else
								{
									check = message.E.G == pWi.p;
									if (check)
									{
										HandleAttention();
									}
									else
									{
										SendError(16, pWK.c("" + message.E.G));
									}
								}
							}
						}
					}
					catch (pWR ex)
					{
						SendError(ex.o(), XTv.c(ex));
					}
					break;

				default:
					SendError(16, pWK.m(message.E.G));
					break;
			}
		}

		private void HandlePreLogin(pWM message)
		{
			bool expected = message.E.G == pWi.e;
			if (!expected)
			{
				throw new pWR(16, pWK.E(pWi.e, message.E.G));
			}

			pXC reader;
			reader = new pXC(message.V);
			this.session.cou = pWi.D(reader);
			smpEnabled = (this.session.cou.d == 1);

			var response = new pXK();
			pWi.S(response, this.session.s, this.session.L, smpEnabled);
			w(1, pWi.cmq, response.r());
		}

		private void HandleLogin(pWM message)
		{
			bool check;
			check = message.E.G == pWi.cmr;
			if (!check)
			{
				throw new pWR(16, pWK.E(pWi.cmr, message.E.G));
			}

			pXC reader;
			reader = new pXC(message.V);
			pXW login;
			login = pWi.o(reader);

			server.N(login.E, login.D);

			Log(2, 0, ppF.r(login.E), null, null);

			check = login.C >= this.session.cot;
			if (!check)
			{
				this.session.cot = login.C;
			}

			var response = new pXK();

			string oldDatabase;
			oldDatabase = this.session.d;

			if (login.c != null)
			{
				UseDatabase(login.c);
			}

			pWi.f(response, 1, oldDatabase, this.session.d);

			// collation and language
			string oldLanguage;
			oldLanguage = session.n;

			session.j = pWl.m(38735446068L);

			session.J.v("COLLATIONNAME", session.j.j());
			session.n = "us_english";
			pWi.Y(response, 7, null, session.j.D());
			pWi.f(response, 2, oldLanguage, session.n);
			pWi.H(response, session.cot, 5703, 1, 0, "Changed language setting to " + session.n, session.cov, null, 1);

			pWi.P(response, session.cot, 1, session.Q, session.s);

			//packet size
			if (login.q > pWi.C)
			{
				Int64 oldSize;
				oldSize = this.session.a;

				check = oldSize == login.q;
				if (!check)
				{
					session.a = login.q;

					pWi.f(response, 4, "" + oldSize, "" + session.a);
				}
			}

			pWi.O(response, session.cot, 0, 0, 0);

			w(1, pWi.cmq, response.r());
		}

		private void HandleSqlBatch(pWM message)
		{
			String sql;
			sql = null;

			var reader = new pXC(message.V);
			pXX batch;
			batch = pWi.i(reader);
			sql = batch.v;

			Log(2, 0, "SQL Batch: {0}", new string[] {sql}, null);

			pXA[] statements;
			statements = null;

			try
			{
				statements = pXA.l(sql);
			}
			catch (Exception ex)
			{
				Log(1, 10001, XTv.c(ex), null, null);
				throw new pWR(16, XTv.c(ex));
			}

			int count;
			count = 0;

			for (int i = 0; i < statements.Length; i++)
			{
				pXA statement;
				statement = statements[i];

				count += ExecuteStatement(context, statement);
			}
		}

		private void HandleRpc(pWM message)
		{
			ppK handler;

			pXv parameter;

			String paramDefinitions, sql;

			pXG rpc;
			rpc = null;

			var reader = new pXC(message.V);
			Exception error;
			try
			{
				rpc = pWi.D(reader, session.cot);
			}
			catch (Exception ex)
			{
				error = ex;
				throw new pWR(10001, XTv.c(error));
			}

			if (logLevel >= 2)
			{
				if (rpc.O != null)
				{
					Log(2, 6, "RPCBatch: {0}", new string[] {rpc.O}, null);
				}
				else
				{
					Log(2, 6, "RPCBatch: {0}", new string[] {"" + rpc.cnm}, null);
				}

				if (rpc.P != null)
				{
					foreach (pXv item in rpc.P)
					{
						parameter = item;

						Log(2, 6, "Parameter: {0} - {1}", new[] {parameter.u, parameter.v == null ? "<NULL>" : parameter.v.ToString()}, null);
					}
				}
			}

			switch (rpc.cnm)
			{
				case 11:

					paramDefinitions = null;
					sql = null;
					try
					{
						paramDefinitions = (String) rpc.P[1].v;
						sql = (String) rpc.P[2].v;
					}
					catch (Exception ex)
					{
						error = ex;
						throw new pWR(16, XTv.c(error));
					}
					PrepareStatement(context, paramDefinitions, sql);
					break;

				case 15:
					try
					{
						Unprepare(context);
					}
					catch (Exception ex)
					{
						error = ex;
						throw new pWR(16, XTv.c(error));
					}
					break;

				case 13:
					paramDefinitions = null;
					sql = null;

					try
					{
						paramDefinitions = (String) rpc.P[1].v;
						sql = (String) rpc.P[2].v;
					}
					catch (Exception ex)
					{
						error = ex;
						throw new pWR(16, XTv.c(error));
					}
					PrepareAndExecute(context, paramDefinitions, sql);
					break;

				case 12:
					bool option;
					option = rpc.S();
					ExecutePrepared(context, option);
					break;

				case 1:
					CursorOperation(context, rpc.P);
					break;

				case 2:
					OpenCursor(context, rpc.P);
					break;

				case 9:
					CloseCursor(context, rpc.P);
					break;

				default:

					pXA statement;
					statement = null;
					try
					{
						statement = pXA.D(rpc.O);
					}
					catch (Exception ex)
					{
						error = ex;
						throw new pWR(16, XTv.c(error));
					}

					handler = new pGC(session);
					handler.tq(context, statement, rpc.P);
					break;
			}
		}

		private void PrepareStatement(ppq target, String paramDefinitions, String sql)
		{
			Exception error;

			bool check;
			check = !(prepared == null);
			if (check)
			{
				try
				{
					prepared.l();
				}
				catch (Exception ex)
				{
					error = ex;
				}

				prepared = null;
			}

			check = !(sql == null);
			if (!check)
			{
				throw new pWR(16, pWK.b("<NULL>"));
			}

			pXA statement;
			statement = null;

			DX database;
			database = null;

			try
			{
				statement = pXA.f(sql);
				database = databases.v(H(statement, false));
			}
			catch (Exception ex)
			{
				error = ex;
				throw new pWR(16, XTv.c(error));
			}

			try
			{
				prepared = new pGp(session, database);
				prepared.K(target, statement, null);
			}
			catch (Exception ex)
			{
				error = ex;
				throw new pWR(16, XTv.c(error));
			}
		}

		private void Unprepare(ppq target)
		{
			bool check;
			check = !(prepared == null);
			if (!check)
			{
				throw new pWR(16, pWK.N("sp_unprepare"));
			}

			try
			{
				prepared.u(target);
				prepared.l();
			}
			catch (Exception)
			{
			}

			prepared = null;
		}

		private void PrepareAndExecute(ppq target, String paramDefinitions, String sql)
		{
			Exception error;

			bool hasPrepared;
			hasPrepared = !(prepared == null);
			if (hasPrepared)
			{
				try
				{
					prepared.l();
				}
				catch (Exception ex)
				{
					error = ex;
				}
			}

			bool check;
			check = !(sql == null);
			if (!check)
			{
				throw new pWR(16, pWK.b("<NULL>"));
			}

			pXA statement;
			statement = null;

			DX database;
			database = null;

			try
			{
				statement = pXA.f(sql);
				database = databases.v(H(statement, false));
			}
			catch (Exception ex)
			{
				error = ex;
				throw new pWR(16, XTv.c(error));
			}

			try
			{
				prepared = new pGp(session, database);
				prepared.tq(target, statement, null);
			}
			catch (Exception ex)
			{
				error = ex;
				throw new pWR(16, XTv.c(error));
			}
		}

		private void ExecutePrepared(ppq target, bool option)
		{
			bool check;
			check = !(prepared == null);
			if (!check)
			{
				throw new pWR(16, pWK.N("sp_exec"));
			}

			pXA statement;
			try
			{
				statement = prepared.r();
				prepared.j(option);

				prepared.tq(target, statement, null);
			}
			catch (Exception ex)
			{
				throw new pWR(16, XTv.c(ex));
			}
		}

		private void OpenCursor(ppq target, pXv[] parameters)
		{
			var cursor = new ppi(target, parameters);
			cursor.c();
			cursors.S(cursor);
		}

		private void CloseCursor(ppq target, pXv[] parameters)
		{
			int cursorId;
			bool check;
			check = !(parameters.Length > 1 || parameters[0].v == null);
			if (!check)
			{
				throw new pWR(16, "CursorClose invalid");
			}

			cursorId = (int) parameters[0].v;

			var cursor = cursors.G(cursorId);
			check = !(cursor == null);
			if (!check)
			{
				throw new pWR(16, "Unable to find cursor.");
			}

			cursor.X();
		}

		private void CursorOperation(ppq target, pXv[] parameters)
		{
			int cursorId;
			bool check;
			check = !(parameters.Length == 0 || parameters[0].v == null);
			if (!check)
			{
				throw new pWR(16, "Cursor operation invalid");
			}

			cursorId = (int) parameters[0].v;

			var cursor = cursors.G(cursorId);
			check = !(cursor == null);
			if (!check)
			{
				throw new pWR(16, "Unable to find cursor.");
			}

			cursor.y(parameters);
		}

		private void HandleTransaction(pWM message)
		{
			var reader = new pXC(message.V);
			pXJ request;
			request = pWi.v(reader, session.cot);
			short kind = request.v;

			switch (kind)
			{
				case 5:
					// Start
					bool check;
					check = !(transaction == null);
					if (check)
					{
						throw new pWR(16, pWK.Q());
					}

					transaction = new pGT(context);
					transaction.m();
					break;

				case 7:
					// Commit
					check = transaction == null || !(transaction.S() == request.c.s);
					if (check)
					{
						throw new pWR(16, pWK.QQ(request.c.s));
					}

					transaction.c();
					transaction = null;
					break;

				case 8:
					// Rollback
					check = transaction == null || !(transaction.S() == request.c.s);
					if (check)
					{
						throw new pWR(16, pWK.QQ(request.c.s));
					}

					transaction.l();
					transaction = null;
					break;

				default:
					throw new pWR(16, pWK.OI);
			}
		}

		private void HandleAttention()
		{
			// drop pending SMP output
			if (smpSession != null)
			{
				if (context.Rs() != null)
				{
					context.RF(null);
				}

				if (smpSession.P.c() != 0)
				{
					smpSession.P = new XAZ();
				}
			}

			packetBuffer.o();

			var done = new pXK();

			pWi.O(done, session.cot, pWi.cmx, ppK.FQ, 0);
			w(1, pWi.cmq, done.r());

			done.c();
		}

		private pWF ParseSmpHeader(Byte[] data)
		{
			bool check;
			pWF header;
			check = data.Length >= pWA.S;
			if (!check)
			{
				return null;
			}

			header = pWA.i(data);
			check = !header.c();
			if (!check)
			{
				check = !(data.Length >= header.y);
				if (!check)
				{
					pWA.r(header, data);
				}
				else
				{
					return null;
				}
			}

			return header;
		}

		private ppp ReadRequest()
		{
			var request = new ppp();
			request.b = 0;

			Byte[] buffer = null;
			Byte[] smpPayload;
			int consumed;
			Byte[] tdsData, head, rest;

			bool check;
			check = smpEnabled && state == 6;
			if (check)
			{
				buffer = receiveBuffer.m();

				check = pWA.c(buffer);
				if (check)
				{
					request.b = 1;
					try
					{
						request.u = ParseSmpHeader(buffer);
						check = request.u != null;
						if (check)
						{
							check = logLevel >= 2;
							if (check)
							{
								Log(3, 0, "SMP Request Raw: ", null, request.u.b);
								Log(2, 0, "SMP Request: {0}", new[] {"" + request.u.i}, null);
							}
							HandleSmp(request.u);
						}
						else
						{
							Log(2, 0, "TDS Request Raw(Fragment): ", null, buffer);
							request.b = 4;
							return request;
						}
					}
					catch (Exception ex)
					{
						SendError(1, XTv.c(ex));
					}
				}
			}

			smpPayload = null;
			consumed = 0;

			if (request.b == 1 && request.u != null)
			{
				consumed += pWA.S;

				if ((request.u.i & pWA.p) > 0)
				{
					smpPayload = request.u.cma;
				}
			}

			if (buffer == null)
			{
				buffer = receiveBuffer.m();
			}

			if (request.b == 0 || (request.b == 1 && smpPayload != null))
			{
				tdsData = smpPayload == null ? buffer : smpPayload;

				if (tdsData.Length > pWi.C)
				{
					try
					{
						request.L = pWi.f(tdsData);
						if (request.L != null)
						{
							request.b = 2;
							if (logLevel >= 2)
							{
								Log(3, 0, "TDS Request Raw: ", null, tdsData);
								Log(2, 0, "TDS Request: {0} ", new[] {"" + request.L.E.r}, null);
							}
						}
						else
						{
							Log(2, 0, "TDS Request Raw(Fragment): ", null, tdsData);
							request.b = 4;
						}
					}
					catch (pWR ex)
					{
						SendError(ex.o(), XTv.c(ex));
					}
				}
				else
				{
					Log(2, 0, "TDS Request Raw(Fragment): ", null, tdsData);
					request.b = 4;
				}
			}

			if (request.b == 2 && request.L != null)
			{
				consumed += request.L.E.r;
			}

			if (consumed > 0)
			{
				head = new Byte[consumed];
				rest = new Byte[buffer.Length - consumed];

				XAY.T(buffer, 0, head, 0, consumed);
				XAY.T(buffer, consumed, rest, 0, buffer.Length - consumed);

				AppendReceived(rest, true);
			}

			return request;
		}

		private void HandleSmp(pWF header)
		{
			bool check;
			check = (header.i & pWA.l) > 0;
			if (check)
			{
				smpSession = new pWT();
				smpSession.D();
				smpSession.a = header.t;
			}
			else
			{
				check = (header.i & pWA.p) > 0 || (header.i & pWA.f) > 0;
				if (check)
				{
					check = !(smpSession == null);
					if (!check)
					{
						check = (header.i & pWA.p) > 0;
						if (check)
						{
							smpSession = new pWT();
							smpSession.D();
							smpSession.a = header.t;
							smpSession.t = header.N - 1;
							smpSession.J = header.D;
						}
						else
						{
							Log(1, 0, "The SYN SMP packet is missed ", null, null);
							throw new ProtocolException(2, PacketMessages.u);
						}
					}

					check = (header.i & pWA.p) > 0;
					if (check)
					{
						smpSession.J++;
						check = !(header.N == smpSession.m + 1);
						if (!check)
						{
							smpSession.m = header.N;
						}
					}

					check = header.D <= smpSession.c;
					if (!check)
					{
						smpSession.c = header.D;
					}

					check = context.RF();
					if (check)
					{
						check = smpSession.e != null;
						if (check)
						{
							Byte[] pending;
							pending = smpSession.e;
							smpSession.t++;
							pending = pWA.F((Byte) pWA.p, (short) smpSession.a, (Int32) smpSession.t, (Int32) smpSession.J, pending, pending.Length);
							P(pending, 0, pending.Length, false, false);
							smpSession.e = null;
						}

						ppU resume;
						resume = context.Rs();
						try
						{
							resume.p(context);
						}
						catch (pWR ex)
						{
							context.RF(null);

							throw ex;
						}
					}
					else
					{
						FlushSmpQueue();
					}
				}
				else
				{
					check = (header.i & pWA.D) > 0;
					if (check)
					{
						smpSession = null;
					}
				}
			}
		}

		private void FlushSmpQueue()
		{
			Int64 count;
			int sent;

			bool check;
			check = smpSession.P.c() > 0;
			if (!check)
			{
				return;
			}

			count = smpSession.P.c();
			sent = 0;

			int index;
			index = 0;
			while (index < count)
			{
				Object item;
				Byte[] packet;

				check = smpSession.t >= smpSession.c;
				if (!check)
				{
					item = smpSession.P.K(index);
					smpSession.t++;
					packet = (Byte[]) item;
					packet = pWA.F((Byte) pWA.p, (short) smpSession.a, (Int32) smpSession.t, (Int32) smpSession.J, packet, packet.Length);
					P(packet, 0, packet.Length, false, false);
					sent++;
					index++;
				}
				else
				{
					break;
				}
			}

			P(null, 0, 0, false, true);

			index = 0;
			while (index < sent)
			{
				smpSession.P.Q(0);
				index++;
			}
		}

		private bool HasPendingInput()
		{
			bool pending;
			pending = receiveBuffer.X() > 0;

			return pending;
		}

		private void AppendReceived(Byte[] data, bool reset)
		{
			bool check;
			check = reset;
			if (check)
			{
				receiveBuffer.o();
			}

			try
			{
				check = data != null;
				if (check)
				{
					receiveBuffer.BF(data);
				}
			}
			catch (IOException ex)
			{
				SendError(16, XTv.c(ex));
			}
		}

		private void SendError(int code, string message)
		{
			bool check;
			check = server != null;
			if (check)
			{
				Log(1, code, message, null, null);
			}

			try
			{
				var response = new pXK();
				int number;
				number = 0;
				Byte errorState;
				errorState = 1;

				pWi.i(response, session.cot, number, errorState, (Byte) code, message, session.cov, null, 1);
				w(1, pWi.cmq, response.r());
			}
			catch (Exception)
			{
			}

			try
			{
				G();
			}
			catch (Exception)
			{
			}
		}

		private void Log(int level, int code, string message, string[] args, Byte[] data)
		{
			bool skip;
			skip = logLevel < level;
			if (!skip)
			{
				server.p(level, base.j(), code, message, args, data);
			}
		}

		private void UseDatabase(string name)
		{
			try
			{
				databases.v(name);
			}
			catch (Exception ex)
			{
				Log(1, 10000, XTv.c(ex), null, null);
			}

			session.d = name;
		}

		private bool MatchesCatalogSource(pXl source)
		{
			bool result;
			bool matches;
			matches = source != null && source.c(null, null, pGJ.h);
			if (matches)
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		private bool MatchesDefaultSource(pXl source)
		{
			bool result;
			bool matches;
			matches = source == null || source.c(null, null, "");
			if (matches)
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		private int ExecuteStatement(ppq target, pXA statement)
		{
			ppK handler;
			handler = CreateHandler(statement);

			handler.tq(target, statement, null);

			int count;
			count = 1;

			return count;
		}

		private ppK CreateHandler(pXA statement)
		{
			YY target;
			target = statement.f();
			bool check;
			check = target is pXF;
			if (check)
			{
				pXF select;
				select = (pXF) target;
				check = select.a;
				if (check)
				{
					return new pGG(session);
				}
				pXl source;
				source = null;
				try
				{
					source = pXA.p(select.O);
				}
				catch (Exception ex)
				{
					throw new pWR(16, XTv.c(ex));
				}
				check = MatchesCatalogSource(source);
				if (check)
				{
					return new pGJ(session);
				}
				check = MatchesDefaultSource(source);
				if (check)
				{
					return new pGW();
				}
				try
				{
					return new pGX();
				}
				catch (Exception ex)
				{
					throw new pWR(16, XTv.c(ex));
				}
			}
			check = target is pXT;
			if (check)
			{
				return new pGG(session);
			}
			check = target is pXb;
			if (check)
			{
				return new pGG(session);
			}
			check = target is MF;
			if (check)
			{
				return new pGA(session);
			}
			throw new pWR(16, pWK.b(statement.l()));
		}

	}
}
