/*
 * Supplies column metadata for a find command. mF yields no columns. mJ hands the work to a second
 * resolver, chosen from the command's prefix tokens.
 */
namespace mivavik170S
{
	internal sealed class IOA : IAI
    {
		protected internal IOA(IIU connection,string table,Idz command) : base(connection, table)
		{
		}
		protected internal override EvdeFen.Sql.ColumnInfo[] mF(string table, string command)
		{
			EvdeFen.Sql.ColumnInfo[] columns = new EvdeFen.Sql.ColumnInfo[0];
			return columns;
		}
		protected internal override EvdeFen.Sql.ColumnInfo[] mJ(string table, object command)
		{
			if(!(command is IOs))
            {
				return new EvdeFen.Sql.ColumnInfo[0];
            }
			IOs findCommand = (IOs)command;
			IAI resolver;
			// Builds IOU when findCommand.o().L() exceeds 1 and IAR otherwise. Either one gets
			// this resolver's y and bnz, and also W when it is set.
			if(findCommand.o().L() > 1)
            {
				resolver = new IOU(this.y, bnz);
			}else
            {
				resolver = new IAR(this.y, bnz);
			}
			if(W != null)
			{
				resolver.j(W);
            }
			// Rz.xk combines bny.K with the prefixes as a string array, and mF receives that text
			// as its command.
			string target = Rz.xk(bny.K, findCommand.o().f(typeof(string)));
			EvdeFen.Sql.ColumnInfo[] columns = resolver.mF(table, target);
			return columns;
		}
	}
}
