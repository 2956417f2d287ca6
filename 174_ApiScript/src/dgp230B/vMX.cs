/*
 * Builds a count command naming dqy.D(), with filter e under query and U's output appended, and
 * returns its bytes.
 */
namespace dgp230B
{
	internal sealed class vMX : vMW
	{
		public vMX(MH connection, vTL statement) : base(connection, statement, new vkk())
		{
		}

		protected internal override byte[] Yu()
		{
			vsH writer = new vsH(null);
			writer.L();
			writer.c("count", 2);
			writer.W(dqy.D());
			writer.v();
			writer.c("query", 3);
			f(writer, this.e);
			writer.v();
			U(writer);
			writer.S();
			byte[] command = writer.J();
			return command;
		}
	}
}
