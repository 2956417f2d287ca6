/*
 * Three classes derived from Wku each build a request URL, pair it with a reader in an ARB call
 * and run it, passing any Mu failure and the call to L. Wzt reads rows page by page, WzM makes one
 * request to a "Currencies" REST endpoint, and Wze sends a JSON body using the method named by
 * "other:updateMethod". Wzs and WzC are small holders: Wzs keeps a kind with a name, key and
 * value, and WzC links a node to a parent WzC.
 */
using System;
using System.Web;
using System.Windows.Forms;

namespace alviNor
{
	internal class Wzt : Wku, LP, FY
	{
		
		public void Ug(WWY context)
		{
			XW(context);
			string nextPage;
			nextPage = context.dd("rows@next");
			int pageSize;
			// PageSize defaults to 100 and is kept only within 1 to 100, so 0, -5 or 250 all
			// become 100.
			pageSize = o.Av("PageSize", 100);
			if (!(pageSize > 0 && pageSize <= 100))
			{
				pageSize = 100;
			}
			RxH pageProvider;
			pageProvider = (RxH)context.dH("pageprovider");
			RLB columns;
			columns = Y.o();
			m(columns);
			Wkk builder = new Wkk(i, dne, columns, E, r);
			builder.ok(pageSize);
			builder.w(o.JJ("PreferredDateFormats"));
			builder.a(nextPage);
			((WBO)builder).V();
			j = builder.n();
			A = builder.u();
			{
				int index;
				index = 0;
				while (index < r.P())
				{
					bool isCollectionToken;
					// A column goes into d, lowercased, only when it is a collectionToken and not
					// filterable; both flags default to false.
					isCollectionToken = sR.RY(r.AF(index, "other:collectionToken"), false);
					bool isFilterable;
					isFilterable = sR.RY(r.AF(index, "other:filterable"), false);
					if (isCollectionToken && !isFilterable)
					{ d.Add(r.L(index).ToLower()); }
					index++;
				}
			}
			bool hasMorePages;
			hasMorePages = builder.V();
			bool isFirstPage;
			// Whether this is the first page is judged from the rows@next token read above.
			isFirstPage = sR.TV(nextPage);
			WzW reader = new WzW(dmy);
			reader.s(this);
			reader.vS(builder.P());
			reader.o(false);
			reader.Y(false);
			reader.G(builder.m());
			reader.a(builder.B());
			WL request;
			request = a(((WBO)builder).C());
			ARB call = new ARB(request, reader);
			try
			{
				call.R();
			}
			catch (Mu error)
			{
				L(call, error);
				// The call fails with RWv, carrying sR.lY's text for the error.
				throw new RWv(sR.lY(error));
			}
			// The page provider gets the reader's results only on the first page and only when the
			// builder reported more pages.
			if (isFirstPage && hasMorePages)
			{
				builder.D(pageProvider, reader.T(), reader.L());
			}
		}

		
		
		public void vX(WWY context)
		{
			k();
			e();
			context.XU();
		}		

		
		public string Uy()
		{
			string result;
			result = "";
			return result;
		}
	}
	
	internal class WzM : Wku, LP
	{
		
		public void Ug(WWY context)
		{
			XW(context);
			xWP endpoint;
			endpoint = Hk.M(o, o.yz(), "REST", "Currencies", true, true);
			string urlTemplate;
			urlTemplate = Wku.P(i, dne, endpoint);
			string url;
			// The "{ID}" placeholder is replaced with nothing, so no record id appears in the URL.
			url = urlTemplate.Replace("{ID}", "");
			WL request;
			request = a(url);
			ARB call = new ARB(request, (FA)null);
			try
			{
				call.R();
			}
			catch (Mu error)
			{
				L(call, error);
				throw new RWv(sR.lY(error));
			}
		}

		
		public string Uy()
		{
			string result;
			result = "";
			return result;
		}
	}
	
	internal class Wze : Wku, LP, FY
	{
		
		public void Ug(WWY context)
		{
			XW(context);
			RLB columns;
			columns = Y.o();
			m(columns);
			// Child records (a parent table is set) are handed to a separate writer, and only
			// records without a parent table use the builder path below.
			if (!(sR.TV(E.KO("other:parentTable"))))
			{
				new Wkv().s(context, columns, E, r);
			}
			else
			{
				Wkk builder = new Wkk(i, dne, columns, E, r);
				builder.w(o.JJ("PreferredDateFormats"));
				((WBO)builder).V();
				j = builder.n();
				A = builder.u();
				string updateMethod = E.KO("other:updateMethod");
				// string.Equals is ordinal and case-sensitive, so "put" does not take the PUT
				// path.
				bool isPut = updateMethod.Equals("PUT");
				WkH body;
				if (isPut)
				{
					Wkj existing = T(builder.qg(), false);
					// With no record from T, the update ends without sending a request.
					if (existing == null)
					{
						return;
					}
					body = existing.o();
					k(body);
				}
				else
				{ body = WkH.e(); }
				WzY reader = new WzY(context);
				reader.s(this);
				reader.vS(builder.P());
				reader.o(false);
				reader.a("/json");
				WL request;
				request = a(((WBO)builder).C());
				request.kI("application/json");
				ARB call = new ARB(request, reader);
				// builder.f fills the body before it is serialized into the call.
				builder.f(body, body.k());
				call.B(body.ToString());
				try
				{
					call.L(updateMethod);
				}
				catch (Mu error)
				{
					L(call, error);
					// A failure sets the affected-row count to "0" and calls context.XU instead of
					// throwing.
					context.tN("@affectedrows", "0");
					context.XU();
				}
			}
		}

		
		
		public void vX(WWY context)
		{
			L();
		}	

		public string Uy()
		{
			string result;
			result = "";
			return result;
		}
	}
	
	internal partial class Wzs
	{
		
		public readonly cQ M;		
		public readonly string dtk;		
		public readonly string k;		
		public readonly string e;		

		public Wzs(cQ kind, string name, string key, string value)
		{
			M = kind;
			dtk = name;
			k = key;
			e = value;
		}
	}
	
	internal class WzC
	{
		internal WzC M = null;
		internal ARt dti = null;
		internal string dtj = null;
		internal string k = null;

		/// <summary>
		/// The constructor leaves dtj null.
		/// </summary>
		public WzC(ARt node, WzC parent, string name)
		{
			dti = node;
			M = parent;
			k = name;
		}
	}
}
