/*
 * Compares two OrderingComparer objects. Preferred ones sort first, then keys are compared in
 * lower case with StringUtil.An, with a null key treated as empty. If either argument is not an
 * OrderingComparer, the result is 0.
 */
using System;
using System.Collections;
using dlb211e;
namespace QueryEngine{
	internal class OrderingComparer: IComparer
	{
		private readonly bool isPreferred;
		private readonly String sortKey;
		public int Compare(object a, object b)
		{
			if(a is OrderingComparer && b is OrderingComparer)
			{
				OrderingComparer o = (OrderingComparer) a;
				OrderingComparer u = (OrderingComparer) b;
				if(o.isPreferred && !u.isPreferred)
				{
					return -1;
				}
				else if(!o.isPreferred && u.isPreferred)
				{
					return 1;
				}
				else
				{
					String i_A = (o.GetSortKey() ?? String.Empty).ToLower();
					String i_B = (u.GetSortKey() ?? String.Empty).ToLower();
					return StringUtil.An(i_A, i_B);
				}
			}
			else
			{
				return 0;
			}
		}
		public String GetSortKey()
		{
			return sortKey;
		}
	}
}
