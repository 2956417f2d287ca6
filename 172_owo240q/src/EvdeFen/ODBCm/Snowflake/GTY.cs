/*
 * Replaces a table for which EO() holds, unless its source is already "TABLE" or "NativeQuery",
 * with a TABLE(...) source wrapping the original as one XoV argument.
 */
namespace EvdeFen.ODBCm.Snowflake
{
	internal class GTY : BN
	{
		protected override Xjm Xf(Xjm table)
		{
			bool flag = table.EO();
			Xjm result = table;
			if (flag)
			{
				Xjs source = table.t();
				bool flag2 = !IF.Uj(source.t(), "TABLE") && !IF.Uj(source.t(), "NativeQuery");
				if (flag2)
				{
					XpG<XpI> arguments = new XpG<XpI>();
					arguments.Add(new XoV(source.t(), source.D(), source.C()));
					result = new Xjm(new Xjs("TABLE", arguments));
				}
			}
			return result;
		}
	}
}
