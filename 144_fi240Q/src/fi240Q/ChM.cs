/*
 * Keeps name tables for columns described by FBO query info. v assigns a mapped name unique among
 * those recorded so far and stores both directions. C maps a mapped name back, case-insensitively.
 * D and k store and fetch a type string keyed by the lower-cased name. C and k return their
 * argument unchanged when no entry exists.
 */
using System;

namespace fi240Q
{
	internal class ChM
	{
		internal FMP<string, string> l = null;
		internal FMP<string, string> U = null;
		internal FMP<string, string> ean = null;
		internal FMP<string, string> Y = null;
		public ChM()
		{
			l = new FMP<string, string>();
			U = new FMP<string, string>();
			ean = new FMP<string, string>();
			Y = new FMP<string, string>();
		}

		/// <summary>
		/// A name already recorded in l is returned as is. Otherwise, when eu() is false, or eu()
		/// is true and u() equals D() ignoring case, suffixes _1, _2 and so on are appended to D()
		/// until the lower-cased result is absent from U. For example, with "col" taken the result
		/// is "col_1". When eu() is false, the unsuffixed first try is u() while the suffixed tries
		/// are built from D(). Any exception falls back to u() without a suffix.
		/// </summary>
		public string v(FBO queryInfo)
		{
			string mapped = l.u(queryInfo.D());
			if (!jF.oI(mapped))
			{
				return mapped;
			}
			try
			{
				if (queryInfo.eu())
				{
					if (queryInfo.u().ToLower().Equals(queryInfo.D().ToLower()))
					{
						mapped = queryInfo.D();
						int num = 1;
						while (U.ContainsKey(mapped.ToLower()))
						{
							mapped = queryInfo.D() + "_" + num;
							num++;
						}
					}
					else
					{
						mapped = queryInfo.D();
					}
				}
				else
				{
					mapped = queryInfo.u();
					int num = 1;
					while (U.ContainsKey(mapped.ToLower()))
					{
						mapped = queryInfo.D() + "_" + num;
						num++;
					}
				}
			}
			catch (Exception)
			{
				mapped = queryInfo.u();
			}
			l.T(queryInfo.D(), mapped);
			U.T(mapped.ToLower(), queryInfo.D());
			return mapped;
		}

		public string C(string mappingName)
		{
			string mapped = U.u(mappingName.ToLower());
			if (jF.oI(mapped))
			{
				return mappingName;
			}
			return mapped;
		}

		public void D(string mappingName, string type)
		{
			ean.T(mappingName.ToLower(), type);
		}

		public string k(string mappingName)
		{
			string mapped = ean.u(mappingName.ToLower());
			if (jF.oI(mapped))
			{
				return mappingName;
			}
			return mapped;
		}
	}
}
