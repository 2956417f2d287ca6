/*
 * Orders YtX items with pinned ones first, then by lowercase name using pf.di; any pair that is
 * not two YtX items compares as equal (0).
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace fu220A {
	class YtX : IComparer {
		private readonly bool pinned;
		private readonly string name;

		public int Compare(object B, object R) {
			int num = 0;
			if (B is YtX && R is YtX) {
				YtX left = (YtX)B;
				YtX right = (YtX)R;
				if (left.pinned && !right.pinned)
					num = -1;
				else if (!left.pinned && right.pinned)
					num = 1;
				else {
					String s1 = left.f().ToLower();
					String s2 = right.f().ToLower();
					num = pf.di(s1, s2);
				}
			}
			return num;
		}

		public String f() {
			return name;
		}
	}
}
