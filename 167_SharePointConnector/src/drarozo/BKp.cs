/*
 * Rewrites one IN comparison on the slice column into an equality against the single slice value.
 * Every other condition goes to the base dy handling. BKM builds one instance per IN value.
 */
using rs0913;
using CoreLibrary.AA.BE;
using CoreLibrary.Data.BE;
using CoreLibrary.Text.BE;
using Com.Interfaces.Redistributable;

namespace drarozo
{
	sealed class BKp : dy
	{
		internal BKp(GIM column, GIv value)
		{
			sliceColumn = column;
			sliceValue = value;
		}
        protected override GIK WP(GIK condition)
        {
            if(condition is GIw)
            {
                GIw comparison = (GIw)condition;
                if(comparison.x() is GEv && comparison.Q() == GqG.In && comparison.N() is GEh)
                {
                    GEv column = (GEv)comparison.x();
                    if(lT.DW(column.T(), sliceColumn.T()))
                    {
                        if(comparison.N() is GEh)
                        {
                            // The operator becomes Eq, while K() and m() of the original
                            // comparison carry over unchanged.
                            return new GIw(comparison.x(), GqG.Eq, comparison.K(), sliceValue, comparison.m());
                        }
                    }
                }
            }
            return base.WP(condition);
        }
		private GIM sliceColumn;
		private GIv sliceValue;
	}
}
