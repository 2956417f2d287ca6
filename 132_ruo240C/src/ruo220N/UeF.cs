/*
 * Runs a login through the UlH base steps, setting base.G to each UlF state in turn: begin,
 * waiting, processing, SSPI, logged-in. The payload it sends comes from auth.K() on a Ugp built
 * over the stored token, and UYa.d fills a token list from the reply before UYa.t reads it. When
 * connection.h is false, dao.m(null) runs last.
 */
using System;

namespace  ruo220N
{
	sealed class UeF : UlH
	{
		private readonly UHn connection;
		private readonly FQ token;

		protected internal UeF(UeD dao, Uei dap, UHn connection, FQ token) : base(dao, dap)
		{
			this.connection = connection;
			this.token = token;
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
			Ugp auth = new Ugp(this.token);
			USe response = this.w(this.connection, this.dao, auth.K());
			
			base.G = UlF.STATE_SSPI;
			RMS<UFi> tokens = new RMS<UFi>();
			try
			{
				UYa.d(response, tokens, this.connection.k);
			}
			catch (System.Exception ex)
			{
				// Any exception from UYa.d is rethrown as a tg tagged "Protocol".
				throw new tg("Protocol", Sc.jH(ex));
			}
			((Ueg) response).Or();

			UOn rsp = UYa.t(response, this.connection.k);
			this.q(rsp, this.connection);

			base.G = UlF.STATE_LOGGEDIN;

			usingWinAuth = this.connection.h;
			if (!usingWinAuth)
			{
				this.dao.m(null);
			}
		}
        override internal void OI()
		{
        }
	}
}
