/*
 * Set-command variant that takes its value from the element's own text instead of running its
 * children.
 */
namespace dxo150O
{
	internal sealed class LCA : LCB
	{
		public LCA(Lkm node) : base(node)
		{
		}

		protected internal override string Hy()
		{
			string name = "rsb:setc";
			return name;
		}

		protected internal override string nC(LOW context)
		{
			string value = "";
			// Unlike the base nC, a value attribute is returned through ToString rather than
			// evaluated against the context.
			if (c == null && u != null)
			{
				value = u.x();
			}
			else
			{
				if (c != null)
				{
					value = c.ToString();
				}
			}
			string result = value;
			return result;
		}
	}
}
