/*
 * Customizes a jel-based client for XML or JSON listings. nd and je pick a page provider from the
 * default or returned content type. CreatePageProvider points it at the XML continuation token or
 * the JSON next_url. nZ adds a bearer token or passes the keys to jsm.t. nx picks the JSON or XML
 * type from isJobs, and sa turns a 404 into a not-found error.
 */
using dwo230R;
using System;
using MelmeTro;

namespace dwo230R
{
	internal class jsT : jel
	{
		private bool usePageProvider = true;

		public jsT()
		{
		}

		public override jFp nd()
		{
			jFp jFp3;
			// A provider is built up front only when both defaultcontenttype and __httptestfile
			// pass the KK.aG check; otherwise the base provider stands until je sees a
			// content-type header.
			if (!KK.aG(V.GetInput("defaultcontenttype")) && !KK.aG(V.GetInput("__httptestfile")))
			{
				jFp3 = CreatePageProvider(V.GetInput("defaultcontenttype"));
			}
			else
			{
				jFp3 = base.nd();
			}
			return jFp3;
		}

		public override void je(string item, string value)
		{
			try
			{
				if (KK.Rd(item, "content-type"))
				{
					// An RSBException here is kept in base.x instead of being thrown, and base.je
					// still runs.
					P = CreatePageProvider(value);
				}
			}
			catch (RSBException rSBException)
			{
				base.x = rSBException;
			}
			base.je(item, value);
		}

		private jFp CreatePageProvider(string proposedContentType)
		{
			jFp result;
			// usePageProvider becomes false when there is no context, no PAGEPROVIDER object, or
			// disablePageProvider is set; nothing sets it back to true.
			if (V == null || V.GetObject("PAGEPROVIDER") == null || KK.Rk(V.GetInput("disablePageProvider"), false))
				usePageProvider = false;
			
			if (KK.mY(proposedContentType, "xml", true))
			{
				jep pageProvider = new jep(V);
				SetNextPagePath(pageProvider, "/ListBucketResult/NextContinuationToken");
				pageProvider.P.H('_');
				pageProvider.nn();
				pageProvider.sy(this);
				result = pageProvider;
			}
			else
			{
				jeK jsonPageProvider = new jeK(V);
				SetNextPagePath(jsonPageProvider, "/json/next_url");
				jsonPageProvider.nn();
				result = jsonPageProvider;
			}
			return result;
		}

		private void SetNextPagePath(jFp provider, string path)
		{
			if (usePageProvider)
			{
				if (provider is jep)
				{
					((jep) provider).P.X(path);
				}
				else if (provider is jeK)
				{
					((jeK) provider).g.z(path);
				}
			}
			else
			{
				// Without a page provider the path is registered under rows@next instead.
				provider.dgr.W(path, "rows@next");
			}
		}

		public override void nZ()
		{
			// token takes precedence; without it, AccessKey, SecretKey and Region must all be
			// given or the request fails.
			if (!KK.aG(V.GetInput("token")))
			{
				l.X(String.Concat("Bearer ", V.GetInput("token")));
			}
			else if (!KK.aG(V.GetInput("AccessKey")) && !KK.aG(V.GetInput("SecretKey")) && !KK.aG(V.GetInput("Region")))
			{
				jsm.t(l, l.pV(), V.GetInput("AccessKey"), V.GetInput("SecretKey"), V.GetInput("Region"));
			}
			else
			{
				throw jsy.R("500", "Access Token is null.");
			}
			if (!KK.aG(V.GetInput("ibm-service-instance-id")))
			{
				l.C("ibm-service-instance-id", V.GetInput("ibm-service-instance-id"));
			}
		}

		public override void nx()
		{
			if (KK.Rk(V.GetInput("isJobs"), false))
			{
				l.VN("application/json");
			}
			else
			{
				l.VN("application/xml");
			}
		}

		public override void sa(Exception exception)
		{
			if (N.Y() == 404)
			{
				throw new BGG("The resource you tried to select was not found");
			}
			// Errors whose text contains Interrupted are not passed on to the base handler.
			if (exception != null && !KK.BG(exception).Contains("Interrupted"))
			{
				base.sa(exception);
			}
		}
	}
}
