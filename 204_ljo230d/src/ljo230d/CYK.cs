/*
 * Collects entities. Each fb call takes the parser's current entity, applies vE.QK with the
 * parser's nv() value, and appends it to the list that s() returns. fG does nothing.
 */
namespace ljo230d
{
	internal sealed class CYK : SI, Su
	{
		#region Variables

		private IIP<ICF> entities = new IIP<ICF>();
		#endregion

		#region Properties


		public IIP<ICF> s()
		{
			IIP<ICF> returnValue = this.entities;
			return returnValue;
		}
		#endregion

		#region Events

		public void fb(uWB parser)
		{
			ICF virEntity = parser.nl();
			vE.QK(parser.nv(), virEntity, false);
			this.entities.Add(virEntity);
		}

		public void fG(Car<ICF> entityList)
		{
		}
		#endregion
	}
}
