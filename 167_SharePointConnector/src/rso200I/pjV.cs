/*
 * Abstract base that hands node handling to a subclass hook and returns fixed defaults: a null
 * string, int.MaxValue from both int methods, a one-element array holding itself, and false from
 * both flags.
 */
namespace rso200I
{
	internal abstract class pjV : pjo, pjI, pjl, pjW, pjY
	{
        protected abstract pjY cy(pjh node);

        protected pjV(string name, pjl parent)
			:base(name, parent)
		{
        }

		/// <summary>
		/// The override adds no logic of its own, so the node result comes entirely from each
		/// subclass's cy.
		/// </summary>
		protected override pjY kV(pjh node)
		{
			pjY result = cy(node);
			return result;
		}

		public override string WF()
		{
			string result = null;
			return result;
		}

		public override int Wp()
		{
			int result = int.MaxValue;
			return result;
		}

		public override int Wx()
		{
			int result = int.MaxValue;
			return result;
		}

		public override pjl[] Wo()
		{
			pjl[] result;
			pjl[] items = new pjl[1];
			result = items;
			items[0] = this;
			return result;
		}

		public bool Wc()
		{
			bool result = false;
			return result;
		}

		public bool WW()
		{
			bool result = false;
			return result;
		}
	}
}
