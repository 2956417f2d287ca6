/*
 * Wraps a column as a node that can copy itself over an index and range, and that renders its text
 * through a builder.
 */
namespace eo160G
{
	internal class BpU : BdX, BdA, BAM, BAg, BAB, BwI {
		public BpU(BoC column, BAg parent, BHp context) :
			base((BoM)column, parent, context) {
		}

		protected BpU(int index, BpH.ar.am range, BpU original) :
			base(index, range, (BdA)original) {
		}

		/// <summary>
		/// Each copy takes the given index and range and keeps this instance as its original.
		/// </summary>
		protected override Bdd Sa(int index, BpH.ar.am range)
		{
			Bdd copy = new BpU(index, range, this);
			return copy;
		}

		/// <summary>
		/// The builder gets a one-item collection holding only ag().
		/// </summary>
		public override string an()
		{
			BMX builder = BMX.G();
			BMz<BoM> columns = new BMz<BoM>();
			columns.Add(this.ag());
			string text = builder.GG(columns);
			return text;
		}

		/// <summary>
		/// Always true for this node.
		/// </summary>
		public override bool nS()
		{
			bool result = true;
			return result;
		}
	}
}
