/*
 * GLj and GLo queries go to a GTN transfer built from the query's location and the connection, and
 * both are refused with Ad when dcd.IG(WE.s) is false. Any other query becomes the GLp whose uY()
 * text is stored in c, after fY(true), before the base Jd runs.
 */
namespace EvdeFen.ODBCm.Snowflake
{
	// Runs GET statements; other statements go through the base command.
	internal sealed class GTh : GTG
	{
		public GTh(dG connection, XsB statement) : base(connection, statement)
		{
			this.c = statement.k().o();
		}

		public override BT Jd(XsG parameters, int options)
		{
			XLm query = this.cP().k().a();
			bool flag = query is GLj;
			BT result;
			if (flag)
			{
				bool flag2 = !this.dcd.IG(WE.s);
				if (flag2)
				{
					throw new Ad("CoreException", "Tht GET command is not available");
				}
				GLj getCommand = (GLj)query;
				string location = getCommand.um();
				GTB settings = GTN.a(location, this.dcd);
				GTN transfer = GTN.e(getCommand.h(), settings, this.dcd);
				result = transfer.Vf((GLj)query);
			}
			else
			{
				bool flag3 = query is GLo;
				if (flag3)
				{
					bool flag4 = !this.dcd.IG(WE.s);
					if (flag4)
					{
						throw new Ad("CoreException", "Tht GET command is not available");
					}
					GLo getCommand = (GLo)query;
					string location = getCommand.um();
					GTB settings = GTN.a(location, this.dcd);
					GTN transfer = GTN.e(getCommand.x(), settings, this.dcd);
					result = transfer.Vc((GLo)query);
				}
				else
				{
					this.fY(true);
					// The cast throws InvalidCastException when the query is neither GLj, GLo nor
					// GLp.
					this.c = ((GLp)query).uY();
					result = base.Jd(parameters, options);
				}
			}
			return result;
		}
	}
}
