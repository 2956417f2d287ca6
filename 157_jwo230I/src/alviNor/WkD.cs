/*
 * Sends one item's write to the table's API. Ug either passes the work to Wkv.s or builds and
 * sends a JSON body itself, depending on sR.TV for the "other:parentTable" setting. A failed call
 * goes through Wku.L, which asks the MM override here whether the error is handled. When MM
 * recognises the "processing user" rejection it sets isProcessingUser. Ug then resends the same
 * body through RetryAsProcessingUser with "?type=me" added to the URL.
 */
using System;

namespace alviNor
{
    class WkD : Wku, LP, FY
    {
		//~ Instance fields ------------------------------------------------------

		private bool isProcessingUser;

		//~ Methods --------------------------------------------------------------

		public void Ug(WWY item)
		{
			isProcessingUser = false;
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
				builder.w(o.JJ("PreferredDateFormats"));
				builder.V();
				this.j = builder.n();
				this.A = builder.u();
				WzY handler = new WzY(item);
				handler.s(this);
				handler.vS(builder.P());
				handler.o(false);
				handler.a("/json");
				WL request = a(builder.C());
				request.kI("application/json");
				ARB call = new ARB(request, handler);
				WkH body = WkH.e();
				builder.f(body, body.k());
				string content = body.ToString();
				call.B(content);
				try
				{
					call.j();
				}
				catch (Mu ex)
				{
					// A 404 skips Wku.L and is rethrown wrapped by WiL.V.
					flag = !(call.Q().u() == 404);
					if (!flag)
					{
						throw WiL.V(ex);
					}

					L(call, ex);
					flag = isProcessingUser;
					if (!flag)
					{
						item.tN("@affectedrows", "0");
						item.XU();
					}
				}
				flag = isProcessingUser;
				if (flag)
				{
					this.RetryAsProcessingUser(request, handler, content);
				}
			}
		}

		private void RetryAsProcessingUser(WL request, WzY handler, string content)
		{
			request.yO(request.yg() + "?type=me");
			handler.B();
			ARB call = new ARB(request, handler);
			call.B(content);
			try
			{
				call.j();
			}
			catch (Mu ex)
			{
				bool flag = !(call.Q().u() == 404);
				if (!flag)
				{
					throw WiL.V(ex);
				}

				this.L(call, ex);
				dmy.tN("@affectedrows", "0");
				dmy.XU();
			}
		}

		protected internal override bool MM(xe json)
		{
			// The scan runs only for the table named WorkersBusinessTitleChanges and only before a
			// retry. A failing retry therefore falls through to the base rules.
			bool skip = isProcessingUser || !E.Q().Equals("WorkersBusinessTitleChanges");
			if (!skip)
			{
				json.W("/json/errors");
				int count = json.w();
				for (int index = 1; index <= count; ++index)
				{
					json.W("/json/errors/[" + index + "]");
					bool hasError = json.B("./error");
					if (!hasError)
					{
						continue;
					}
					json.W("./error");
					string message = json.n();
					bool matches = message.Contains("Worker submitted is the processing user.");
					if (matches)
					{
						isProcessingUser = true;
						return true;
					}
				}
				// The cursor goes back to the first entry because Wku.L goes on with a relative
				// "./error" step when MM returns false.
				json.W("/json/errors/[1]");
			}

			bool result;
			result = base.MM(json);

			return result;
		}

		public void vX(WWY item)
		{
			this.L();
		}

		public string Uy()
		{
			string result = "";
			return result;
		}
    }
}
