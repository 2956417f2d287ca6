/*
 * Wraps one Jll node, hands itself to the visitor's WO, returns false from MO and Mk, and copies
 * itself by wrapping the same inner node.
 */
namespace cl220T
{
	internal sealed class JWS : JWr
	{
		private readonly Jll inner;

		public JWS(Jll innerNode)
		{
			inner = innerNode;
		}

		public override void Wl(Jua visitor)
		{
			visitor.WO(this);
		}

		public override bool MO()
		{
			bool result = false;
			return result;
		}

		public override Jrm MC()
		{
			Jrm result = Jrm.V();
			return result;
		}

		public override bool Mk()
		{
			bool result = false;
			return result;
		}

		public override void Mv()
		{
		}

		public Jll T()
		{
			Jll result = inner;
			return result;
		}

		public override object fX()
		{
			// Shallow copy: the new and old objects share the same Jll reference.
			object result = new JWS(T());
			return result;
		}
	}
}
