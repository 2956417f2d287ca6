/*
 * A node that holds a CAI, a kind, an object E and a list of child nodes, which are read by count
 * and by index.
 */
namespace eo160m
{
	internal partial class CyW
	{
		protected internal object E;
		private CAI info;
		private CyW.KM kind;
		private CGr<CyW> children;
		internal CyW()
		{
		}
		public virtual int b()
		{
			int count = children.O();
			return count;
		}

		public virtual CyW c(int index)
		{
			CyW child = children.EB(index);
			return child;
		}

		public virtual void A(CyW child)
		{
			children.Add(child);
		}

		public virtual CyW F()
		{
			CyW copy = new CyW();
			copy.I(this);
			CyW result = copy;
			return result;
		}

		/// <summary>
		/// Copies each field from the source, assigning the children reference itself rather than
		/// copying its items one by one.
		/// </summary>
		protected internal void I(CyW source)
		{
			E = source.E;
			info = source.info;
			kind = source.kind;
			E = source.E;
			children = source.children;
		}
	}
}
