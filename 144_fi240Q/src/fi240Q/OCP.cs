/*
 * Resolves a column to the descriptor at its position in a parallel array, or null if it is
 * absent; the table argument is ignored.
 */
using System;
namespace fi240Q
{
	internal sealed class OCP : eK
	{
		private FFt[] columns;
		private OLd<OYZ> items;

		public OCP(OLd<OYZ> items, FFt[] columns)
		{
			this.items = items;
			this.columns = columns;
		}
		public override FFt qU(FBO table, OYZ column)
		{
			int index = this.items.IndexOf(column);
			if (index > -1)
			{
				return this.columns[index];
			}
			return null;
		}
	}
}
