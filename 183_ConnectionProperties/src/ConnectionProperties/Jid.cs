/*
 * Splits an address of the form local@domain/resource into parts and builds bare and full forms
 * from them. Two Jid objects are equal when their bare forms match, whatever their resources.
 */
using System;

namespace ConnectionProperties {
	#pragma warning disable
	internal sealed class Jid {
		internal string BareJid = "";
		internal string FullJid= "";
		internal string LocalPart = "";
		internal string Domain = "";
		internal string Resource = "";

		internal Jid(string jid) {
			Parse(jid, "", "");
		}

		internal Jid(string jid, string defaultDomain) {
			Parse(jid, defaultDomain, "");
		}

		internal Jid(string jid, string defaultDomain, string defaultResource) {
			Parse(jid, defaultDomain, defaultResource);
		}

		public void Reset() {
			BareJid = FullJid = LocalPart = Domain = Resource = "";
		}

		/// <summary>
		/// The "/" is found first, so an "@" after it stays in the resource. For example,
		/// "u@host/r" gives Resource "r", LocalPart "u", Domain "host", BareJid "u@host" and
		/// FullJid "u@host/r". A null jid throws on IndexOf.
		/// </summary>
		public void Parse(string jid, string defaultDomain, string defaultResource) {
			Reset();
			int i = jid.IndexOf("/", StringComparison.Ordinal);
			bool h = i < 0;
			if (!h) {
				Resource = StringUtil.DB(jid, i + 1);
				LocalPart = StringUtil.wt(jid, 0, i);
			} else {
				Resource = defaultResource;
				LocalPart = jid;
			}
			i = LocalPart.IndexOf("@", StringComparison.Ordinal);
			h = i < 0;
			if (!h) {
				Domain = StringUtil.DB(LocalPart, i + 1);
				LocalPart = StringUtil.wt(LocalPart, 0, i);
			} else {
				Domain = defaultDomain;
			}
			h = LocalPart.Length == 0;
			if (h) {
				BareJid = Domain;
			} else {
				h = Domain.Length == 0;
				if (h) {
					BareJid = LocalPart;
				} else {
					BareJid = LocalPart + "@" + Domain;
				}
			}
			h = Resource.Length == 0;
			if (h) {
				FullJid = BareJid;
			} else {
				FullJid = BareJid + "/" + Resource;
			}
		}

		/// <summary>
		/// Compares BareJid only, through StringUtil.DP, against another Jid or a plain string.
		/// </summary>
		public override bool Equals(object other) {
			bool result;
			bool h = other is Jid;
			if (!h) {
				h = other is string;
				if (!h) {
					result = false;
				} else {
					result = StringUtil.DP(BareJid, (string)other);
				}
			} else {
				result = StringUtil.DP(BareJid, ((Jid)other).BareJid);
			}
			return result;
		}

		/// <summary>
		/// Hashes BareJid ignoring case.
		/// </summary>
		public override int GetHashCode() {
			int hash = StringComparer.OrdinalIgnoreCase.GetHashCode(BareJid);
			return hash;
		}
	}
}
