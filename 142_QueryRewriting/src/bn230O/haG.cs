/*
 * Wires the provider's query pipeline and registers its operations and defaults. F stacks wrappers
 * around a base source and adds the CDa layer only when mode is SZP.O. The aggregate-rewriting hVo
 * layer sits below the executor and provider. The static constructor fills the shared settings
 * through w and maps each operation name to its implementing type. Because w is public, other code
 * can apply the same defaults to a fresh settings object.
 */
using System;


using bn230O;
using bn230O.haJ;

namespace bn230O
{
	internal class haG
	{
		public static CEX<string, Type> V = new CEX<string, Type>();

		public static CEX<string, Type> O = null;

		public static SZj eir = new SZj();

		public static kB F(DC connection, SZP mode)
		{
			kB source = new SEG(connection, null);
			kB cached = new SXt(connection, source);

			// In every other mode, ShC wraps the cached source directly.
			kB limited = new ShC(connection, (mode == SZP.O) ? new CDa(connection, cached) : cached);

			hVo aggregates = new hVo(connection, limited);

			ZX executor = new ZX(connection, aggregates, new ham());

			SGU provider = new SGU(connection, executor);

			return provider;
		}

		static haG()
		{
			haG.w(haG.eir);
			haG.V.aK("MELMETRO.SERVICENOWADOOPS.SELECT", typeof(hVV));
			haG.V.aK("MELMETRO.SERVICENOWADOOPS.INSERT", typeof(hVk));
			haG.V.aK("MELMETRO.SERVICENOWADOOPS.UPDATE", typeof(hVZ));
			haG.V.aK("MELMETRO.SERVICENOWADOOPS.DELETE", typeof(hVY));
			haG.V.aK("MELMETRO.SERVICENOWADOOPS.GETDELETED", typeof(hVl));
			haG.V.aK("MELMETRO.SERVICENOWADOOPS.EXECUTEOPERATION", typeof(hVP));
			haG.V.aK("MELMETRO.SERVICENOWADOOPS.LISTCOLUMNS", typeof(hVj));
			haG.V.aK("MELMETRO.SERVICENOWADOOPS.LISTTABLES", typeof(hVr));
			haG.V.aK("MELMETRO.SERVICENOWADOOPS.TESTCONNECTION", typeof(hVQ));
			haG.V.aK("COREOPS.CREATESCHEMA", typeof(ZP));
		}

		public static void w(SZj settings)
		{
			settings.O(SZX.J, SDU.w);
			settings.O(SZX.Ys, new string[]
			{
				"yyyy-MM-dd'T'HH:mm:sszzzz"
			});
			settings.O(SZX.distinct, "*");
			settings.O(SZX.rev, false);
			settings.O(SZX.ind, false);
			settings.O(SZX.u, true);
			settings.O(SZX.Yt, new string[]
			{
				"sys_updated_on"
			});
			settings.O(SZX.label, true);
			settings.O(SZX.Yb, typeof(hVU));
			settings.O(SZX.Yv, Shw.u);
			// hVo reads this list and treats a column as an aggregate when its lower-cased name
			// equals one of these entries.
			settings.O(SZX.Yj, new string[]
			{
				"avg",
				"min",
				"max",
				"count",
				"sum"
			});
			settings.O(SZX.Yd, "WithPrecedence");
			settings.O(SZX.proj, new string[]
			{
				"url"
			});
			settings.O(SZX.et, Slh.cfa);
			settings.O(SZX.tap, new string[]
			{
				"SupportGetDeleted=SupportGetDeleted"
			});
			settings.O(SZX.ax, new string[]
			{
				"CreateSchema.RSB"
			});
			settings.O(SZX.axis, typeof(haS));
			settings.O(SZX.sec, true);
			settings.O(SZX.member, true);
		}
	}
}
