/*
 * Runs a procedure-style call for one item. Each parameter of the named procedure is turned into
 * part of a JSON body, an output binding or the owner id, according to its "other:" settings. The
 * URL is built from the item, and the owner value fills its "{ID}" placeholder. Responses are read
 * by an Fj handler that gets the xpath-to-name output map, and failures go through Wku.L.
 */
using System;

namespace alviNor
{
    class WkO : Wku, LP
    {
		//~ Methods --------------------------------------------------------------

		public void Ug(WWY item)
		{
			XW(item);
			string dateFormats = o.JJ("PreferredDateFormats");
			string procedureName = Y.o().T();
			ReN parameters = Hk.j(item, procedureName);
			string ownerId = null;
			WkH body = WkH.e();
			WMN outputs = new WMN();
			bool flag;
			for (int index = 0; index < parameters.P(); index++)
			{
				string name = parameters.D(index);
				int direction = parameters.m(index);
				int dataType = parameters.T(index);
				bool isAggregate = sR.RY(parameters.AF(index, "other:aggregate"), false);
				string idKind = parameters.AF(index, "other:idkind");
				string xpath = parameters.AF(index, "other:xpath");
				string value = item.dd(name);

				// A parameter whose idkind matches "owner" never goes into the body. If sR.TV
				// holds on its value, the call stops with an error naming the input and the
				// procedure.
				flag = !sR.Rj(idKind, "owner");
				if (!flag)
				{
					ownerId = value;
					flag = !sR.TV(ownerId);
					if (!flag)
					{
						string format = "The input [{0}] must have a value to execute the [{1}] procedure.";
						string[] args = new string[2];
						args[0] = name;
						args[1] = procedureName;
						throw WiL.n(format, args);
					}
				}
				else
				{
					flag = !sR.TV(xpath);
					if (!flag)
					{
						continue;
					}
					// Only direction 1 with a non-null value is written to the body. Everything
					// else goes to the direction 6 check, so a direction 1 parameter with a null
					// value is dropped.
					flag = value == null || !(direction == 1);
					if (!flag)
					{
						RCR<object> path = WkH.T(xpath);
						// Aggregate parameters are written as their raw value through body.R. The
						// others are first converted by Wkk.Q using dataType and the preferred
						// date formats.
						flag = !isAggregate;
						if (!flag)
						{
							body.R(body.k(), path, value);
						}
						else
						{
							value = Wkk.Q(dataType, value, false, dateFormats);
							body.G(body.k(), path, Fe<Fs>.ajo, value);
						}
					}
					else
					{
						flag = !(direction == 6);
						if (!flag)
						{
							outputs.k(xpath, name.ToLower());
						}
					}
				}
			}

			string url = Wku.x(i, dne, item);
			flag = ownerId == null;
			if (!flag)
			{
				url = url.Replace("{ID}", sR.TT(ownerId));
			}

			Fj handler = new Fj(item);
			handler.vS(outputs);
			handler.o(false);
			handler.a("/json");
			WL request = a(url);
			request.kI("application/json");
			ARB call = new ARB(request, handler);
			call.B(body.ToString());
			try
			{
				call.j();
			}
			catch (Mu ex)
			{
				flag = !(call.Q().u() == 404);
				if (!flag)
				{
					throw WiL.V(ex);
				}

				L(call, ex);
			}
		}

		public string Uy()
		{
			string result = null;
			return result;
		}
    }
}
