/*
 * Provides the shared base for these API commands. It builds bearer-token requests, turns JSON
 * error replies into a single exception, emits result rows, and creates and checks collection
 * tokens. Subclasses call m to set E and r, use a or T for calls, and finish with L() or k() to
 * emit the j/A output pairs. Static helpers build API URLs from "other:apiPrefix" and
 * "other:apiPath", and C rules on a column's idkind against the table's owner, parent and
 * change-table settings.
 */
using System;

namespace alviNor
{
    class Wku : WBC
    {
		//~ Instance fields ------------------------------------------------------

		protected internal RCR<string> j;
		protected internal RCR<string> A;
		protected internal RCR<string> d;

		//~ Methods --------------------------------------------------------------

		protected internal override void ic(WWY item, bool option)
		{
      // Reset before base.ic so that names or values from an earlier execution never reach k() or
      // e().
      this.j = new RCR<string>();
      this.A = new RCR<string>();
      d = new RCR<string>();

			base.ic(item, option);
		}

		protected internal WL a(string url)
		{
			string token = dmz.Wy("token");

			WL request;
			xjF<string, string[]> errorPaths;
			WL result;
			// A token on which sR.TV holds stops here with the OAuth error, so no request is built
			// without a Bearer header.
			bool hasToken = !sR.TV(token);
			if (!hasToken)
			{
				throw WiL.n("AuthScheme=OAuth but no OAuth credentials found. Please set InitiateOAuth=GETANDREFRESH or provide an OAuthAccessToken.", new string[0]);
			}

			request = new WL(dmz, o.JA());
			request.B("Bearer " + token);
			request.yO(url);
      // Names the JSON nodes that hold the error message and error code, handed to the request
      // through ka.
      errorPaths = new xjF<string, string[]>();
      errorPaths.j("errormessagepath", new[] { "/json/error" });
      errorPaths.j("errorcodepath", new[] { "/json/code" });
			request.ka(errorPaths);
			result = request;

			return result;
		}

		protected internal Wkj T(string url, bool failOnNotFound)
		{
			WL request = a(url);
			Wkj handler = new Wkj();

			ARB call = new ARB(request, handler);
			Wkj result;
			try
			{
				call.R();
			}
			catch (Mu ex)
			{
				// Only a 404 with failOnNotFound true is rethrown. Other failures go through L,
				// report zero rows and return null, so callers must check for null.
				bool handle = call.Q().u() != 404 || !failOnNotFound;
				if (!handle)
				{
					throw WiL.V(ex);
				}

				this.L(call, ex);
				dmy.tN("@affectedrows", "0");
				dmy.XU();
				result = null;
				return result;
			}
			result = handler;

			return result;
		}

		/// <summary>
		/// Only non-aggregate columns for which sR.TV fails on both "other:operations" and
		/// "other:xpath" are considered. For those whose operations lack "UPDATE", the node at
		/// xpath is handed to document.Q, and a missing node is skipped.
		/// </summary>
		protected internal void k(WkH document)
		{
			for (int index = 0; index < r.P(); index++)
			{
				string operations = r.AF(index, "other:operations");
				string xpath = r.AF(index, "other:xpath");
				bool isAggregate = sR.RY(r.AF(index, "other:aggregate"), false);

				bool flag = !sR.TV(operations) && !sR.TV(xpath) && !isAggregate;
				if (!flag)
				{
					continue;
				}

				flag = operations.Contains("UPDATE");
				if (!flag)
				{
					RCR<object> path = WkH.T(xpath);
					Fs node = document.C(document.k(), path);
					flag = !(node == null);
					if (!flag)
					{
						continue;
					}
					document.Q(node, null);
				}
			}
		}

		/// <summary>
		/// A 404 returns at once. A non-CC error, an unparsable body, or a body with no
		/// errors/[1]/error node rethrows the original error wrapped by WiL.V. The method also
		/// returns quietly when MM handles the reply or the first error text contains "not found:
		/// ". Otherwise all entries are joined. Example: two errors, the first with code C and path
		/// P, give "Multiple errors occurred:\n - [C] text. Field: P\n - text\n".
		/// </summary>
		protected internal void L(ARB call, System.Exception error)
		{
			bool flag = !(call.Q().u() == 404);
			if (!flag)
			{
				return;
			}

			flag = !(error is CC);
			if (!flag)
			{
				throw WiL.V(error);
			}

			xe json = new xe();
			json.M(true);
			try
			{
				json.s(sR.ki(call.o(), sR.avh));
				json.S();
			}
			catch (System.Exception)
			{
				throw WiL.V(error);
			}

			flag = json.B("/json/errors/[1]");
			if (!flag)
			{
				throw WiL.V(error);
			}

			json.W("/json/errors/[1]");
			flag = json.B("./error");
			if (!flag)
			{
				throw WiL.V(error);
			}

			// MM gets the cursor on the first error entry. An override that moves it must put it
			// back before returning false.
			flag = !this.MM(json);
			if (!flag)
			{
				return;
			}

			json.W("./error");
			string message = sR.TS(json.n());
			flag = !message.Contains("not found: ");
			if (!flag)
			{
				return;
			}

			Wee text = new Wee();
			json.W("/json/errors");
			int count = json.w();
			flag = count <= 1;
			if (!flag)
			{
				text.WF("Multiple errors occurred:\n");
			}

			int index;
			for (index = 1; index <= count; ++index)
			{
				json.W("/json/errors/[" + index + "]");
				flag = count <= 1;
				if (!flag)
				{
					text.WF(" - ");
				}

				flag = !json.B("./code");
				if (!flag)
				{
					json.W("./code");
					text.WF("[");
					sR.wn(json.n(), true, text);
					text.WF("] ");
					json.W("..");
				}

				json.W("./error");
				sR.wn(json.n(), true, text);
				json.W("..");
				flag = !json.B("./path");
				if (!flag)
				{
					json.W("./path");
					// This checks the whole buffer so far, so a period is added only when the text
					// just appended lacks one.
					flag = text.ToString().EndsWith(".");
					if (!flag)
					{
						text.WF(".");
					}

					text.WF(" Field: ");
					sR.wn(json.n(), true, text);
					json.W("..");
				}

				flag = count <= 1;
				if (!flag)
				{
					text.WF("\n");
				}
			}

			throw new Mu("Workday", text.ToString(), error);
		}

		/// <summary>
		/// Subclasses override this hook; returning true makes L swallow the error.
		/// </summary>
		protected internal virtual bool MM(xe json)
		{
			bool handled = false;
			return handled;
		}

		/// <summary>
		/// Catalog and schema come from the command target, with o.yz() and "REST" as the second
		/// arguments to sR.RL. r is derived from values read off E, so E must be set first, and m
		/// must run before either is used.
		/// </summary>
		protected internal void m(RLB command)
		{
			Rzk target = command.cp();
			string catalog = sR.RL(target.I(), o.yz());
			string schema = sR.RL(target.k(), "REST");
			E = Hk.M(o, catalog, schema, target.G(), true, true);
			r = Hk.a(o, E.f(), E.n(), E.Q());
		}

		/// <summary>
		/// Example: tableName "workers" returns only "WORKERS.RSD" when scripts.P finds it.
		/// Otherwise, or when sR.TV holds on tableName, every name from scripts.L().V() is
		/// returned.
		/// </summary>
		protected internal string[] P(ik scripts, string tableName)
		{
			string fileName;
			string[] result;
			bool isEmpty = sR.TV(tableName);
			if (!isEmpty)
			{
				fileName = tableName.ToUpper() + ".RSD";
				bool missing = scripts.P(fileName) == null;
				if (!missing)
				{
					string[] single = new string[1];
					single[0] = fileName;
					result = single;
					return result;
				}
			}
			result = scripts.L().V();

			return result;
		}

		/// <summary>
		/// Pairs j[i] with A[i], so A must hold at least as many entries as j.
		/// </summary>
		protected internal void k()
		{
			for (int index = 0; index < this.j.iU(); index++)
			{
				dmy.tN(this.j.tX(index), this.A.tX(index));
			}
		}

		/// <summary>
		/// Each name in d whose input value fails sR.TV is overwritten with a token bound to that
		/// value and E.Q(). The enumerator is disposed even if a write throws.
		/// </summary>
		protected internal void e()
		{
			WFQ inputs = dmy.Xy();
			WMi<string> names = d.T();
			try
			{
				while (names.MoveNext())
				{
					string name = names.get_Current();
					string value = inputs.Wy(name);
					if (!sR.TV(value))
					{
						dmy.tN(name, BuildCollectionToken(value, E.Q()));
					}
				}
			}
			finally
			{
				if (names != null)
				{
					((IDisposable)names).Dispose();
				}
			}
		}

		protected internal void L()
		{
			bool flag = dmy.Xy().Xr();
			WFQ copy = dmy.Xb();
			copy.Wt(flag);
			sR.KX(dmy.Xy(), copy, false);
			dmy.tN("@affectedrows", "1");
			dmy.XU();
			dmy.Xy().Wt(flag);
			k();
			sR.KX(copy, dmy.Xy(), false);
			dmy.XU();
		}

		/// <summary>
		/// The token is the 4-byte hash followed by the value encoded with sR.avh, passed through
		/// sR.Tz. Because the hash chains "wdtokenkey", the table name and the value, f rejects a
		/// token checked against a different table.
		/// </summary>
		private string BuildCollectionToken(string value, string tableName)
		{
			int hash = Hash((int)offsetBasis, "wdtokenkey");
			hash = Hash(hash, tableName);
			hash = Hash(hash, value);
			try
			{
				Wjg writer = new WjH(4 + value.Length);
				writer.Xy(hash);
				writer.ib(value, sR.avh);
				return sR.Tz(writer.Mq());
			}
			catch (System.Exception ex)
			{
				throw WiL.V(ex);
			}
		}

		public static string P(string baseUrl, string tenant, xWP table)
		{
			string url = baseUrl + "/ccx/api" + table.KO("other:apiPrefix") + "/" + tenant + table.KO("other:apiPath");
			return url;
		}

		public static string I(string baseUrl, string tenant, WFQ table)
		{
			string url = baseUrl + "/ccx/api" + table.Wy("other:apiPrefix") + "/" + tenant + table.Wy("other:apiPath");
			return url;
		}

		public static string x(string baseUrl, string tenant, WWY table)
		{
			string url = baseUrl + "/ccx/api" + table.dd("other:apiPrefix") + "/" + tenant + table.dd("other:apiPath");
			return url;
		}
		
		/// <summary>
		/// Trace: an idkind on which sR.TV holds gives false, and a changeTableMode on which sR.TV
		/// fails gives true. After that, an owner table with idkind "owner" gives true and
		/// collectionOnly gives false. Otherwise a parent table needs idkind "parent", a table with
		/// neither owner nor parent needs "id", and any other owner-table case gives false.
		/// </summary>
		public static bool C(xWP table, xxY column)
		{
			bool hasOwner = !sR.TV(table.KO("other:ownerTable"));
			bool hasParent = !sR.TV(table.KO("other:parentTable"));
			string changeTableMode = table.KO("other:changeTableMode");
			bool collectionOnly = sR.Rh(table.KO("other:collectionOnly"), false);
			string idKind = column.KO("other:idkind");

			bool result;
			bool flag = !sR.TV(idKind);
			if (!flag)
			{
				result = false;
			}
			else
			{
				flag = sR.TV(changeTableMode);
				if (!flag)
				{
					result = true;
				}
				else
				{
					flag = !hasOwner || !sR.Rj(idKind, "owner");
					if (!flag)
					{
						result = true;
					}
					else
					{
						flag = collectionOnly;
						if (!flag)
						{
							flag = !hasParent;
							if (!flag)
							{
								result = sR.Rj(idKind, "parent");
								return result;
							}
							flag = hasOwner;
							if (!flag)
							{
								result = sR.Rj(idKind, "id");
								return result;
							}
						}
						result = false;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Reverses BuildCollectionToken. The decoded bytes must be longer than the 4-byte hash,
		/// the value is taken from byte 4 on, and the hash recomputed with tableName must equal the
		/// int at offset 0. A decode failure, short input or mismatch all give the same message.
		/// </summary>
		public static string f(string token, string tableName)
		{
			byte[] bytes;
			try
			{
				bytes = sR.lR(token);
			}
			catch (System.Exception)
			{
				throw WiL.n("Could not validate collection token. Must be generated by a SELECT from the same table.", new string[0]);
			}

			bool invalid = bytes.Length <= 4;
			if (invalid)
			{
				throw WiL.n("Could not validate collection token. Must be generated by a SELECT from the same table.", new string[0]);
			}

			string value = sR.Kr(bytes, 4, bytes.Length - 4);
			int expected = Hash((int)offsetBasis, "wdtokenkey");
			expected = Hash(expected, tableName);
			expected = Hash(expected, value);
			int actual;
			try
			{
				actual = Wjj.V(bytes, 0);
			}
			catch (System.Exception ex)
			{
				throw WiL.V(ex);
			}

			invalid = actual != expected;
			if (invalid)
			{
				throw WiL.n("Could not validate collection token. Must be generated by a SELECT from the same table.", new string[0]);
			}

			string result = value;

			return result;
		}

		/// <summary>
		/// Performs an FNV-1a style step: each UTF-16 char is xored in, then multiplied by fnvPrime
		/// with int wrap-around. Calling it with several strings in turn continues one running
		/// hash.
		/// </summary>
		private static int Hash(int hash, string text)
		{
			for (int index = 0; index < text.Length; index++)
			{
				hash ^= text[index];
				hash *= (int)fnvPrime;
			}

			return hash;
		}

		//~ Static fields/initializers -------------------------------------------

		private static long fnvPrime = 16777619L;
		private static long offsetBasis = 2166136261L;
	}
}
