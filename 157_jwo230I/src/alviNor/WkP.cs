/*
 * Sends a request with no body for one item, or passes the work to Wkv.s depending on sR.TV for
 * "other:parentTable". If the call fails, Wku.L runs and zero affected rows are reported. On
 * success Wku.L() emits the result.
 */
namespace alviNor
{
    class WkP : Wku, LP
    {
		//~ Methods --------------------------------------------------------------

		public void Ug(WWY item)
		{
			XW(item);
			RLB command = Y.o();
			m(command);
			bool flag = sR.TV(E.KO("other:parentTable"));
			if (!flag)
			{
				new Wkv().s(item, command, E, r);
			}
			else
			{
				Wkk builder = new Wkk(i, dne, command, E, r);
				builder.V();
				this.j = builder.n();
				this.A = builder.u();
				WL request = a(builder.C());
				ARB call = new ARB(request, (FA)null);
				try
				{
					call.B();
				}
				catch (Mu ex)
				{
					L(call, ex);
					item.tN("@affectedrows", "0");
					item.XU();
					return;
				}
				L();
			}
		}

		public string Uy()
		{
			string result = "";
			return result;
		}
    }
}
