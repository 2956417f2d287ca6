using System;
using System.Collections.Generic;

namespace dlo150p
{
	/// <summary>
	/// Log object of the current request. It keeps the last info, error and warning
	/// messages and passes them to the logger. "_log" is a reserved word.
	/// </summary>
	internal sealed class CJP : Cak
	{
		/// <summary>
		/// p is taken from the thread on first write and kept; x, S and b hold the last info, error
		/// and warning messages.
		/// </summary>
		internal Chw p = null;
		internal ChJ H = null;

		internal string x = "";
		internal string S = "";
		internal string b = "";

		public CJP(ChJ T)
			: base()
		{
			M = k;
			H = T;
		}

		/// <summary>
		/// Returns this same instance rather than a copy, so the last messages stay shared.
		/// </summary>
		public override Cat Rf(string encode, bool isNamed)
		{
			Cat dyContext = this;
			return dyContext;
		}

		/// <summary>
		/// Returns the value of the 'Value' attribute of the _log object
		/// </summary>
		/// <param name="Value">The attribute name.</param>
		/// <returns>The value of the attribute.</returns>
		public override string Ol(string Value, bool isNamed)
		{
			string returnString;

			if (Value.ToLower().Equals("info"))
			{
				returnString = (string)this.x;
			}
			else if (Value.ToLower().Equals("error"))
			{
				returnString = (string)this.S;
			}
			else if (Value.ToLower().Equals("warning"))
			{
				returnString = (string)this.b;
			}
			else
			{
				returnString = null;
			}

			return returnString;
		}
		
		/// <summary>
		/// Writes a new value to the log under the designated 'Value'
		/// </summary>
		/// <param name="Value">The log level: info, error or warning.</param>
		/// <param name="value">The message to write.</param>
		public override void Ob(string Value, string value)
		{
			// If no logger is available the message is dropped and the last value is not stored.
			if (this.p == null)
				p = this.H.j;

			if (this.p != null)
			{
				// Levels are matched case-insensitively; unknown levels are ignored silently.
				if (Value.ToLower().Equals("info"))
				{
					this.x = value;
					p.g(H.bxw.J, "info", value);
				}
				else if (Value.ToLower().Equals("error"))
				{
					this.S = value;
					p.g(H.bxw.J, "error", value);
				}
				else if (Value.ToLower().Equals("warning"))
				{
					this.b = value;
					p.g(H.bxw.J, "warning", value);
				}
			}
		}

		/// <summary>
		/// Lists all the properties of the current context.
		/// </summary>
		/// <returns>List of properties of the current context.</returns>
		public override ObjectList OO(string pattern, bool nested)
		{
			ObjectList toReturn = new ObjectList();

			toReturn.Add("error");
			toReturn.Add("info");
			toReturn.Add("warning");

			return toReturn;
		}

		/// <summary>
		/// Name of the log object.
		/// </summary>
		public static string k = "_log";
	}
}
