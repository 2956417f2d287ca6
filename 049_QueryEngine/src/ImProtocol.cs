/*
 * Maps instant messaging protocol text onto eight shared protocol instances or onto custom ones,
 * each carrying a name and a custom flag. GetFullName puts SchemaPrefix in front of the name.
 */
using System;
using QueryEngine;

namespace QueryEngine
{

	internal sealed class ImProtocol
	{
		/// <summary>
		/// Built-in names are stored in upper case, so every comparison in Parse lowers both sides
		/// first.
		/// </summary>
		public static readonly ImProtocol GoogleTalk = new ImProtocol("GOOGLE_TALK");
		public static readonly ImProtocol Aim = new ImProtocol("AIM");
		public static readonly ImProtocol Yahoo = new ImProtocol("YAHOO");
		public static readonly ImProtocol Skype = new ImProtocol("SKYPE");
		public static readonly ImProtocol Msn = new ImProtocol("MSN");
		public static readonly ImProtocol Icq = new ImProtocol("ICQ");
		public static readonly ImProtocol Jabber = new ImProtocol("JABBER");
		public static readonly ImProtocol Qq = new ImProtocol("QQ");
		public static readonly string SchemaPrefix = "http://schemas.google.com/g/2005#";

		private string type = "";
		private bool isCustom = false;

		private ImProtocol(string sType)
		{
			this.type = sType;
		}
		private ImProtocol(string sType, bool bIsCustomType)
		{
			this.type = sType;
			this.isCustom = bIsCustomType;
		}
		public string GetFullName()
		{
			return SchemaPrefix + type;
		}
		public bool IsCustom()
		{
			return this.isCustom;
		}
		public string GetName()
		{
			return type;
		}
		public static ImProtocol Parse(string sType)
		{
			string sComparison;
			ImProtocol oType;
			string googTalk;

			sComparison = sType.ToLower();
			// GOOGLE_TALK also matches without its underscore, so googletalk in any case yields
			// GoogleTalk.
			googTalk = GoogleTalk.GetName().ToLower();
			// Checks run in declared order and stop at the first match.
			if (GoogleTalk.GetFullName().ToLower().Equals(sComparison) || GoogleTalk.GetName().ToLower().Equals(sComparison) || googTalk.Replace("_", "").Equals(sComparison))
			{
				oType = GoogleTalk;
			}
			else if (Aim.GetFullName().ToLower().Equals(sComparison) || Aim.GetName().ToLower().Equals(sComparison))
			{
				oType = Aim;
			}
			else if (Yahoo.GetFullName().ToLower().Equals(sComparison) || Yahoo.GetName().ToLower().Equals(sComparison))
			{
				oType = Yahoo;
			}
			else if (Skype.GetFullName().ToLower().Equals(sComparison) || Skype.GetName().ToLower().Equals(sComparison))
			{
				oType = Skype;
			}
			else if (Msn.GetFullName().ToLower().Equals(sComparison) || Msn.GetName().ToLower().Equals(sComparison))
			{
				oType = Msn;
			}
			else if (Icq.GetFullName().ToLower().Equals(sComparison) || Icq.GetName().ToLower().Equals(sComparison))
			{
				oType = Icq;
			}
			else if (Jabber.GetFullName().ToLower().Equals(sComparison) || Jabber.GetName().ToLower().Equals(sComparison))
			{
				oType = Jabber;
			}
			else if (Qq.GetFullName().ToLower().Equals(sComparison) || Qq.GetName().ToLower().Equals(sComparison))
			{
				oType = Qq;
			}
			else if (sComparison.StartsWith(SchemaPrefix))
			{
				oType = new ImProtocol(StringUtil2.S(sType, SchemaPrefix.Length), true);
			}
			else
			{
				// Anything else becomes a custom protocol that keeps the caller's exact text, so
				// Xmpp stays Xmpp.
				oType = new ImProtocol(sType, true);
			}

			return oType;
		}
	}
}
