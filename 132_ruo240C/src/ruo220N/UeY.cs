/*
 * Performs a two-message login. After the shared prelogin steps, it sends bytes from login.h() and
 * collects the reply tokens. It then passes challenge.b from the UOw token back into the same Xaj
 * object and sends the bytes from login.G(). Any server message tokens in the reply abort the
 * login with an error.
 */
using System;

namespace  ruo220N
{
	sealed class UeY : UlH
	{
		private readonly UHn connection;

		protected internal UeY(UeD dao, Uei dap, UHn connection) : base(dao, dap)
		{
			this.connection = connection;
		}

		override internal void Ob()
		{
			base.G = UlF.STATE_LOGIN_BEGIN;
			UlM request = this.DV(this.dao, this.connection.h);
			this.De(request, this.connection);

			base.G = UlF.STATE_LOGIN_WAITING;
			Uln helper = new UlX(this.dao, this.connection);
			this.w(helper);
			this.dao.m(helper);

			bool usingWinAuth = this.connection.h;
			if (usingWinAuth)
			{
				this.dap.K(helper);
			}

			base.G = UlF.STATE_LOGIN_PROCESSING;

			Xaj login = new Xaj();
			login.x(this.connection.c);
			if (Sc.Cu(this.connection.B))
			{
				login.q(this.connection.f);
			}
			else
			{
				login.q(this.connection.B + "\\" + this.connection.f);
			}
			login.U(this.connection.J);
			login.q();
			byte[] clientMessage = Sc.ku(login.h());

			USe response = this.w(this.connection, this.dao, clientMessage);

			base.G = UlF.STATE_SSPI;
			RMS<UFi> tokens = new RMS<UFi>();
			try
			{
				UYa.d(response, tokens, this.connection.k);
			}
			catch (System.Exception ex)
			{
				throw new tg("Protocol", Sc.jH(ex));
			}

			RMS<Uwi> serverMessages = new RMS<Uwi>();
			UOw challenge = null;
			// Uwi tokens are all collected; if several UOw tokens arrive, the last one becomes the
			// challenge.
			foreach (UFi token in tokens)
			{
				if (token is Uwi)
				{
					serverMessages.Add((Uwi)token);
				}
				else if (token is UOw)
				{
					challenge = (UOw)token;
				}
			}

			// All message texts (y) are joined with Sc.l between them, while only the N of the
			// last message is reported as the first argument.
			if (0 < serverMessages.Sy())
			{
				nDj sb = new nDj();
				string error = "";
				foreach (Uwi message in serverMessages)
				{
					if (0 < sb.K())
					{
						sb.yl(Sc.l);
					}
					error = message.N;
					sb.yl(message.y);
				}
				string wkd = "SPNEGO login";
				string wks = "Failed to login '{0}', {1}";
				object[] args = { error, sb.ToString() };
				throw UYk.f(wkd, wks, args);
			}

			login.B(Sc.kS(challenge.b));
			login.o();
			byte[] serverMessage = Sc.ku(login.G());

			// Here dao.m(null) runs before the final send, not after the logged-in state as in Uee
			// and UeF.
			usingWinAuth = this.connection.h;
			if (!usingWinAuth)
			{
				this.dao.m(null);
			}

			USe loginResponse = this.dao.m(serverMessage, 17);
			UOn rsp = UYa.t(loginResponse, this.connection.k);
			this.q(rsp, this.connection);

			base.G = UlF.STATE_LOGGEDIN;
		}
        override internal void OI()
		{
        }
	}
}
