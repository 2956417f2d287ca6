/*
 * Maps relation text onto fourteen shared relation instances or onto custom types; a relation is
 * just its stored text plus a custom flag. GetName and GetValue both return that text, so each
 * Parse branch tests the same string twice.
 */
using System;
using QueryEngine;

namespace QueryEngine
{

	internal sealed class RelationType
	{
		/// <summary>
		/// Built-in names are lower case and some use hyphens, such as domestic-partner and
		/// referred-by; all are created with the custom flag false.
		/// </summary>
		public static readonly RelationType Assistant = new RelationType("assistant");
		public static readonly RelationType Brother = new RelationType("brother");
		public static readonly RelationType Child = new RelationType("child");
		public static readonly RelationType DomesticPartner = new RelationType("domestic-partner");
		public static readonly RelationType Father = new RelationType("father");
		public static readonly RelationType Friend = new RelationType("friend");
		public static readonly RelationType Manager = new RelationType("manager");
		public static readonly RelationType Mother = new RelationType("mother");
		public static readonly RelationType Parent = new RelationType("parent");
		public static readonly RelationType Partner = new RelationType("partner");
		public static readonly RelationType ReferredBy = new RelationType("referred-by");
		public static readonly RelationType Relative = new RelationType("relative");
		public static readonly RelationType Sister = new RelationType("sister");
		public static readonly RelationType Spouse = new RelationType("spouse");

		private string type;
		private bool isCustom = false;

		private RelationType(string sType)
		{
			this.type = sType;
		}
		/// <summary>
		/// Only Parse uses this constructor, always with true, for text it could not match.
		/// </summary>
		private RelationType(string sType, bool bIsCustomType)
		{
			this.type = sType;
			this.isCustom = bIsCustomType;
		}
		public string GetName()
		{
			return this.type;
		}
		public bool IsCustom()
		{
			return this.isCustom;
		}
		public static RelationType Parse(string sType)
		{
			string sComparison;
			RelationType oType;

			// Only the input is lowered; since every built-in name is already lower case, Father
			// becomes father and matches Father. Branches run in declared order and stop at the
			// first match.
			sComparison = sType.ToLower();
			if (Assistant.GetName().ToLower().Equals(sComparison) || Assistant.GetValue().ToLower().Equals(sComparison))
			{
				oType = Assistant;
			}
			else if (Brother.GetName().ToLower().Equals(sComparison) || Brother.GetValue().ToLower().Equals(sComparison))
			{
				oType = Brother;
			}
			else if (Child.GetName().ToLower().Equals(sComparison) || Child.GetValue().ToLower().Equals(sComparison))
			{
				oType = Child;
			}
			else if (DomesticPartner.GetName().ToLower().Equals(sComparison) || DomesticPartner.GetValue().ToLower().Equals(sComparison))
			{
				oType = DomesticPartner;
			}
			else if (Father.GetName().ToLower().Equals(sComparison) || Father.GetValue().ToLower().Equals(sComparison))
			{
				oType = Father;
			}
			else if (Friend.GetName().ToLower().Equals(sComparison) || Friend.GetValue().ToLower().Equals(sComparison))
			{
				oType = Friend;
			}
			else if (Manager.GetName().ToLower().Equals(sComparison) || Manager.GetValue().ToLower().Equals(sComparison))
			{
				oType = Manager;
			}
			else if (Mother.GetName().ToLower().Equals(sComparison) || Mother.GetValue().ToLower().Equals(sComparison))
			{
				oType = Mother;
			}
			else if (Parent.GetName().ToLower().Equals(sComparison) || Parent.GetValue().ToLower().Equals(sComparison))
			{
				oType = Parent;
			}
			else if (Partner.GetName().ToLower().Equals(sComparison) || Partner.GetValue().ToLower().Equals(sComparison))
			{
				oType = Partner;
			}
			else if (ReferredBy.GetName().ToLower().Equals(sComparison) || ReferredBy.GetValue().ToLower().Equals(sComparison))
			{
				oType = ReferredBy;
			}
			else if (Relative.GetName().ToLower().Equals(sComparison) || Relative.GetValue().ToLower().Equals(sComparison))
			{
				oType = Relative;
			}
			else if (Sister.GetName().ToLower().Equals(sComparison) || Sister.GetValue().ToLower().Equals(sComparison))
			{
				oType = Sister;
			}
			else if (Spouse.GetName().ToLower().Equals(sComparison) || Spouse.GetValue().ToLower().Equals(sComparison))
			{
				oType = Spouse;
			}
			else
			{
				// Unlike the email, phone and IM types there is no SchemaPrefix branch: any
				// unmatched text, prefixed or not, becomes a custom relation holding the caller's
				// exact text.
				oType = new RelationType(sType, true);
			}

			return oType;
		}
		/// <summary>
		/// Returns the same stored text as GetName; Parse calls both.
		/// </summary>
		public string GetValue()
		{
			return this.type;
		}
	}
}
