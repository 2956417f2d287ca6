using System;
using System.Collections.Generic;

namespace dlo150p
{
	/// <summary>
	/// Script object for the user profile; values are loaded and saved through the "rsbProfile"
	/// operation, with Ri filling the local cache from its reply.
	/// </summary>
	internal sealed class CJC : Cak, Coa
	{
		public string D = "*";
		private ChJ thread = null;
		private CyB profileValues = new CyB();

		public CJC(ChJ uriThread)
			: base()
		{
			thread = uriThread;
			M = N;
        }

		public override Cat Rf(string encode, bool isNamed)
		{
			CJC dyContext = new CJC(thread);
			dyContext.D = encode;
			Cat result = dyContext; ;

			return result;
		}

		/// <summary>
		/// Returns the value of the 'Value' attribute of the user profile
		/// </summary>
		/// <param name="Value">The attribute name.</param>
		/// <returns>The value of the attribute.</returns>
		public override string Ol(string Value, bool isNamed)
		{
			// Each read reissues a "get" so the cache reflects the store before the lookup.
			Cat pa = thread.g();
			pa.Ob("action", "get");

			Cat func = thread.g();
			Cat Return = thread.g();

			thread.g("rsbProfile", pa, this, func, Return);

			string returnString = (string)profileValues.D(Value);

			return returnString;
		}

		/// <summary>
		/// Sets the value of an attribute.
		/// </summary>
		/// <param name="Value">The attribute name</param>
		/// <param name="value">The value of the attribute</param>
		public override void Ob(string Value, string value)
		{
			Cat pa = thread.g();


			// A null value deletes the entry; any other value, including empty, updates it.
			if (value == null)
			{
				pa.Ob("action", "delete");
                pa.Ob("profile:" + Value, "");
			}
			else
			{
				pa.Ob("action", "update");
                pa.Ob("profile:" + Value, value);
			}

			Cat func = thread.g();
			Cat Return = thread.g();

			thread.g("rsbProfile", pa, this, func, Return);
		}

		/// <summary>
		/// Lists all the properties of the current context.
		/// </summary>
		/// <returns>List of properties of the current context.</returns>
		public override ObjectList OO(string pattern, bool nested)
		{
			if (pattern == null)
				pattern = "*";

			// A pattern given through Rf overrides the caller's pattern.
			if (!D.Equals("*"))
			{
				pattern = D;
            }

			ObjectList toReturn = new ObjectList();

			// Load failures are ignored so the listing falls back to whatever values are already
			// cached.
			try
			{
				Cat pa = thread.g();
				pa.Ob("action", "get");

				Cat func = thread.g();
				Cat Return = thread.g();

				thread.g("rsbProfile", pa, this, func, Return);
			}
			catch (Exception)
			{
            }

            ListEnumerator enumObject = profileValues.A();
            while (enumObject.jW())
            {
                string tmp = (string)enumObject.ji();
				if (Cre.c(tmp, pattern) && Cre.c(tmp, D))
				{
					toReturn.Add(tmp);
				}
			}

			toReturn.Sort();

			return toReturn;
		}

		/// <summary>
		/// Replaces the whole cache with the "profile:*" values of the reply, stripping the prefix,
		/// so "profile:name" is cached as "name".
		/// </summary>
		public void Ri(ChJ uriThread, Cat restBody)
		{
			ObjectList keys = restBody.K("profile:*");

			profileValues.Clear();

			for (int i = 0; i < keys.t(); ++i)
			{
				string key = (string)keys.u(i);
				string value = restBody.m(key);
				key = Cuo.c(key, "profile:".Length);

				profileValues.r(key, value);
			}
		}

		public static string N = "_profile";
	}
}
