/*
 * Holds a dollar amount as text and writes it out as an XML element. ParseDollarAmount checks and
 * normalises input before storing it, while AssignValue and SetValue store text exactly as given.
 * HasChanged compares the current text with the value the constructor set.
 */
using System;
using System.Data;
using System.Resources;
using System.Security.Cryptography;
using System.Web;
using System.Windows.Forms;

namespace QuickBooksAdapter
{
	internal class DollarAmountField : FieldDescriptor
	{
		internal DollarAmountField()
		{
		}

		/// <summary>
		/// Value and InitialValue both start as defaultValue, so a new field reports no change
		/// until Value is replaced.
		/// </summary>
		internal DollarAmountField(object owner, string defaultValue, string name, string tagName, int kind, int addFlag, int modFlag) : base(owner, name, tagName, kind, addFlag, modFlag)
		{
			this.Value = defaultValue;
			this.InitialValue = defaultValue;
		}

		internal void AssignValue(string value)
		{
			this.SetValue(value);
		}

		/// <summary>
		/// Accepts an optional leading minus, digits, at most one dot, and a percent sign only as
		/// the last character; anything else throws RequestException 106. The result is padded to
		/// two decimals: "7" becomes "7.00", "3." becomes "3.00" and "12.5%" becomes "12.50%". Null
		/// or empty input leaves Value as "" but still marks the field assigned.
		/// </summary>
		internal void ParseDollarAmount(string text)
		{
			this.MarkAssigned(true);
			this.Value = "";
			bool flag = text == null || text.Length == 0;
			checked
			{
				if (!flag) {
					int num = -1;
					bool flag2 = false;
					int i = (text[0] == '-') ? 1 : 0;
					while (i < text.Length) {
						char c = text[i];
						bool flag3 = c == '.';
						if (flag3) {
							flag3 = (num == -1);
							if (!flag3) {
								throw new RequestException(106, "Failure to parse " + text + " as dollar amount.");
							}
							num = i;
						}
						else {
							bool flag4 = c >= '0' && c <= '9';
							if (!flag4) {
								// The percent sign is stripped before padding and added back
								// afterwards, so the dot index found in text still lines up with
								// Value.
								flag4 = (c == '%' && i == text.Length - 1);
								if (flag4) {
									flag2 = true;
								}
								else {
									throw new RequestException(106, "Failure to parse " + text + " as dollar amount.");
								}
							}
						}
						i++;
					}
					this.MarkAssigned(true);
					this.Value = text;
					bool flag5 = flag2;
					if (flag5) {
						this.Value = this.Value.Substring(0, this.Value.Length - 1);
					}
					bool flag6 = num == -1;
					if (flag6) {
						this.Value += ".00";
					}
					else {
						flag6 = (num == this.Value.Length - 1);
						if (flag6) {
							this.Value += "00";
						}
						else {
							flag6 = (num == this.Value.Length - 2);
							if (flag6) {
								this.Value += "0";
							}
						}
					}
					flag5 = flag2;
					if (flag5) {
						this.Value += "%";
					}
				}
			}
		}

		internal override void SetValue(string value)
		{
			this.Value = value;
		}

		internal override string GetValue()
		{
			string result = this.Value;
			return result;
		}

		internal string GetText()
		{
			string result = this.Value;
			return result;
		}

		internal override bool HasChanged()
		{
			bool result = !this.Value.Equals(this.InitialValue);
			return result;
		}

		internal override string ToXml()
		{
			string result = checked("<" + this.GetTagName() + ">" + this.GetValue() + "</" + this.GetTagName() + ">");
			return result;
		}

		protected internal string Value;

		protected internal string InitialValue;
	}
}
