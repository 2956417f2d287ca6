/*
 * Tests a connection. For a Url not ending in $metadata (any case), it sends the request through
 * IH with this as callback, and Nf then requires an href in the response or an earlier success.
 * For a $metadata Url it parses the metadata directly. It sets x if any entry has items and
 * records the detected version when none is stored yet. x still false throws.
 */
using System;

namespace belmelia
{
	internal class QpO : QFF, Yl, zY
	{
		public string WI()
		{
			string result = "";
			return result;
		}

		public void Wf(QQU request)
		{
			D(request);
			h(request);
		}

		public void h(QQU request)
		{
			N.gx("addHeadersToOutput", "true");
			if (rH.Le(dsu.aI("Url")) || !dsu.aI("Url").ToLower().EndsWith("$metadata"))
			{
				// The Fetch value for X-CSRF-Token is requested only when T is set.
				if (T && rH.Le(dsu.aI("")))
				{
					N.gH("header:name", "X-CSRF-Token");
					N.gH("header:value", "Fetch");
				}
				request.IH(new Qpe(), N, this);
			}
			else
			{
				QGc metadata = QFF.HO(request, N);
				if (metadata != null && metadata.dyl.F() > 0)
				{
					for (int i = 0; i < metadata.dyl.F(); i++)
					{
						if (metadata.dyl.e(i).ead.F() > 0)
						{
							x = true;
						}
					}
				}
				if (metadata != null && rH.Le(dsu.aI("_DetectedODataVersion")))
				{
					dsu.Jz("_DetectedODataVersion", "" + metadata.F);
				}
			}
			if (!x)
			{
				throw QzQ.D("Test Connection", "Unrecognized response from the server.", new object[0]);
			}
		}

		public virtual void Nf(QdM response)
		{
			// x set by an earlier metadata check also counts as success.
			bool hasTables = response.Ba("href") != 0 || x;
			if (!hasTables)
			{
				throw QzQ.D("Test Connection", "The server did not return any tables.", new object[0]);
			}
			x = true;
			QFF.n(T, dsu, response);
		}

		protected internal bool x = false;
	}
}
