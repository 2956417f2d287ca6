/*
 * Picks how LE runs for a table. If the table's kind is eub.hs or eub.xC and a matching .rsd file
 * is found under eiz.AW(), the query goes to base.B with that path and column info. Otherwise it
 * falls back to the base LE.
 */
using System.Runtime;

namespace rvp220H
{
	internal class PeZ : edj
	{
		public PeZ(Sgu h, ShY e) : base(h, e)
		{
		}

		private string FindSchemaFile(etC table)
		{
			string result;
			if (table.W() == eub.hs || table.W() == eub.xC)
			{
				string baseName = table.D().n();
				eKe<string> candidates = new eKe<string>();
				string extension = ShP.cE(baseName);
				if (!ShP.wL(extension))
				{
					// The base name loses its extension here, so the later plain candidate is
					// built from the stripped name too.
					baseName = ShP.cs(baseName);
					candidates.Add(baseName + ICY.J(extension, 1) + ".rsd");
				}
				candidates.Add(baseName + ".rsd");
				// The extension-based name is tried before the plain one, and the first path that
				// passes is returned.
				using (ICM<string> enumerator = candidates.l())
				{
					while (enumerator.MoveNext())
					{
						string current = enumerator.get_Current();
						string path = ShP.W(eiz.AW(), current);
						if ((ShP.cQ(path) || this.e().b(current)) && !ShP.hp(path))
						{
							result = path;
							return result;
						}
					}
				}
			}
			result = null;
			return result;
		}

		public override SdX LE(SYn query, Cel context, int options)
		{
			etC table = query.wc().o();
			string schemaFile = this.FindSchemaFile(table);
			SdX result;
			if (schemaFile != null)
			{
				if (!SZb.Xc(options))
				{
					SoS.n(table, context, eiz.hO());
				}
				result = base.B(query, query.wc(), context, options, schemaFile, this.GetColumnInfo(query, context, table));
			}
			else
			{
				result = base.LE(query, context, options);
			}
			return result;
		}

		private ICb GetColumnInfo(SYn query, Cel context, etC table)
		{
			ICb result;
			// This case yields an empty ICb. Otherwise g is used when H() is 4 or table.o() holds,
			// with I() passed only for SYh queries.
			if (SoS.Oi(eiz, query.wc()) && !SoS.Ob(query.wc(), eiz))
			{
				result = new ICb();
			}
			else
			{
				if (query.wc().H() == 4 || table.o())
				{
					edt source = null;
					if (query is SYh)
					{
						source = ((SYh)query).I();
					}
					result = this.g(query.wc(), context, source);
				}
				else
				{
					result = new eae(eiz).J(query.wc(), context);
				}
			}
			return result;
		}
	}
}
