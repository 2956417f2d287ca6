/*
 * Orders MailboxComparer objects so that ones with isPreferred set come first. Ties are settled by
 * StringUtil2.tg on lowercased sort keys, with null keys treated as empty strings.
 */
using System;
using System.Collections;

namespace Ado.Email {

	class MailboxComparer : IComparer {

		private readonly bool isPreferred;

		private readonly string sortKey;

		/// <summary>
		/// Any pair in which either argument is not a MailboxComparer compares as 0.
		/// </summary>
		public int Compare(object x, object y) {
			int t;
			if (x is MailboxComparer && y is MailboxComparer) {
				MailboxComparer left = (MailboxComparer)x;
				MailboxComparer right = (MailboxComparer)y;
				if (left.isPreferred && !right.isPreferred) t = -1;
				else if (!left.isPreferred && right.isPreferred) t = 1;
				else {
					string leftKey = (left.GetSortKey() ?? string.Empty).ToLower();
					string rightKey = (right.GetSortKey() ?? string.Empty).ToLower();
					t = StringUtil2.tg(leftKey, rightKey);
				}
			} else t = 0;
			return t;
		}

		public string GetSortKey() {
			string key = sortKey;
			return key;
		}
	}

}
