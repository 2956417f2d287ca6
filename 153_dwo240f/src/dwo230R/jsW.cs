/*
 * Builds RSBException values through yc.Y using the single shared instance J. l looks value up in
 * the messages table when item equals yc.u, and keeps value as it is when the lookup gives text
 * for which KK.aG holds.
 */
using System;
using MelmeTro;

namespace dwo230R
{
	internal class jsW : B
	{
		public static RSBException W(string item, string value, params object[] args)
		{
			RSBException rSBException = yc.Y(J, item, value, args);
			return rSBException;
		}

		/// <summary>
		/// J is the only instance, since the constructor is private.
		/// </summary>
		public static jsW J = new jsW();

		private Nmy<string, string> messages;

		private jsW()
		{
			this.messages = new Nmy<string, string>();
		    this.messages.rB("Column {0} is required", "");
		    this.messages.rB("Operator {0} not supported", "");
		    this.messages.rB("The query field is not specified. When selecting files/folders without an Id, a query or a name to search by is required.", "");
		    this.messages.rB("When specifying the {0} you should also specify a search term.", "");
		}

		public string l(string item, string value)
		{
			string result = value;
			if (item.Equals(yc.u))
			{
				string text;
				text = this.messages.b(value);
				if (!KK.aG(text))
				{
					result = text;
				}
			}
			return result;
		}
	}
}
