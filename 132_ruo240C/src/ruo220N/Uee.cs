/*
 * Runs the plain login sequence: prelogin request, helper setup, then a login sent with a null
 * payload whose reply UYa.t reads. base.G is set to each phase in turn. When connection.h is
 * false, dao.m(null) runs after the logged-in state is set.
 */
namespace  ruo220N
{
	sealed class Uee : UlH
	{
		private readonly UHn connection;

		public Uee(UeD dao, Uei dap, UHn connection) : base(dao, dap)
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
			USe response = this.w(this.connection, this.dao, null);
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
