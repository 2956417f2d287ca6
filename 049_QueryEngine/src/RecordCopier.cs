/*
 * Copies one record into another. The target is first reset with eF(null) and given the source's
 * NN() value, then every indexed value of each name from Ne() is copied to the same index.
 */
using System;
using dlb211e;
namespace QueryEngine
{
	internal class RecordCopier
	{
        public static void CopyRecord(ColumnSpec2 v_LB, ColumnSpec2 v_MB)
		{
			v_MB.eF(null);
            v_MB.eb(v_LB.NN());
			String i_NB;
			int i_OB;
			String[] i_PB = v_LB.Ne();
			for(int i_QB = 0; i_QB < i_PB.Length; i_QB++)
			{
				i_NB = i_PB[i_QB];
                i_OB = 0;
				while(i_OB < v_LB.em(i_NB))
				{
					v_MB.Iy(i_NB, v_LB.HN(i_NB, i_OB), i_OB);
					i_OB++;
				}
			}
		}
		public RecordCopier()
		{
        }
	}
}
