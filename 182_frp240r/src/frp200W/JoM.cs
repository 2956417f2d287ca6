/*
 * Picks the next handler for a Jcl command: JJP first when the command's H() was true at
 * construction, else JJU; JJU follows JJP, and null ends the chain.
 */
namespace frp200W
{
	internal sealed class JoM : JoV<Jcl>
	{
		private bool usePrepareFirst;
		protected internal JoM(Jcl b) : base(b)
		{
			this.usePrepareFirst = b.H();
		}
		protected internal override JPZ<Jcl> UE(JPZ<Jcl> b)
		{
			JPZ<Jcl> result;
			bool flag = b == null;
			if (flag)
			{
				JPZ<Jcl> jPZ;
				if (!this.usePrepareFirst)
				{
					jPZ = new JJU();
				}
				else
				{
					jPZ = new JJP();
				}
				result = jPZ;
			}
			else
			{
				bool flag2 = b is JJP;
				if (flag2)
				{
					result = new JJU();
				}
				else
				{
					result = null;
				}
			}
			return result;
		}
	}
}
