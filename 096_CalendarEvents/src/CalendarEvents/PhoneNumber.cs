/*
 * Holds one phone number with its kind and primary flag. ToXml puts the number in the element body
 * and tags it with a label or a rel chosen by kind.d(), and WriteFields maps the kind to a fixed
 * key.
 */
using System;
using System.Security;

namespace CalendarEvents
{
	internal sealed class PhoneNumber
	{
		private string number = "";
		private bool primary = false;
		private PhoneKind kind = PhoneKind.i;
		
		public PhoneNumber(string number, PhoneKind kind, bool isPrimary)
		{
			this.number = number;
			this.kind = kind;
			primary = isPrimary;
		}
		
		public string ToXml()
		{
			string result;
			if (!StringUtil2.LC(number))
			{
				if (kind.d())
				{
					result = "<gd:phoneNumber label='" + SecurityElement.Escape(kind.T()) + "' " + (primary ? "primary='true'" : "") + ">" + StringUtil2.LD(number) + "</gd:phoneNumber>";
				}
				else
				{
					result = "<gd:phoneNumber rel='" + kind.x() + "' " + (primary ? "primary='true'" : "") + ">" + StringUtil2.LD(number) + "</gd:phoneNumber>";
				}
			}
			else
			{
				result = "";
			}
			return result;
		}
		
		public PhoneKind GetKind()
		{
			PhoneKind result = kind;
			return result;
		}

		public bool IsPrimary()
		{
			bool result = primary;
			return result;
		}

		/// <summary>
		/// Picks a key from seven listed kinds, with phonenumber_customtype# as the fallback.
		/// Whenever kind.d() holds, except for Q, the pair of custom keys is written instead of
		/// that key, so Q keeps its googlevoice key even when d() is true. Unlike ToXml, this
		/// writes the number even when it is empty.
		/// </summary>
		public void WriteFields(ContactWriter paths)
		{
			string column = "";
			if (kind == PhoneKind.F)
			{
				column = "phonenumber_home#";
			}
			else if (kind == PhoneKind.i)
			{
				column = "phonenumber_mobile#";
			}
			else if (kind == PhoneKind.U)
			{
				column = "phonenumber_work#";
			}
			else if (kind == PhoneKind.g)
			{
				column = "homefax#";
			}
			else if (kind == PhoneKind.L)
			{
				column = "workfax#";
			}
			else if (kind == PhoneKind.O)
			{
				column = "pager#";
			}
			else if (kind == PhoneKind.Q)
			{
				column = "phonenumber_googlevoice#";
			}
			else
			{
				column = "phonenumber_customtype#";
			}
			if (kind.d() && kind != PhoneKind.Q)
			{
				paths.tD("phonenumber_customtype#", kind.T().ToLower());
				paths.tD("phonenumber_custom#", number);
			}
			else
			{
				paths.tD(column, number);
			}
		}
	}
}
