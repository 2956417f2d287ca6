/*
 * Models one payroll earnings line with a wage item reference and either a rate or a rate percent,
 * serialized between fixed Earnings tags. The setters forward to three field objects and keep the
 * two rate fields apart.
 */
namespace QuickBooksAdapter
{
	using System;
	using System.Runtime.CompilerServices;
	internal sealed class PayrollEarnings : LineBase, ICloneable
	{
		internal ReferenceField PayrollItemWage;
		internal DecimalField Rate;
		internal DecimalField RatePercent;
		internal bool IsAdjusted = false;

		public PayrollEarnings()
		{
			Initialize("Earnings", 1, 1, 2);
			return;
		}

		public PayrollEarnings(string xml)
		{
			Initialize("Earnings", 1, 1, 2);
			ParseValue(xml);
			return;
		}

		/// <summary>
		/// Shallow copy: the clone shares its field objects with this line.
		/// </summary>
		public object Clone()
		{
			object result = MemberwiseClone();
			return result;
		}

		public override string GetItemName()
		{
			string result = "Earnings";
			return result;
		}

		public override string GetOpeningTag()
		{
			string result = "<Earnings>";
			return result;
		}

		public override string GetClosingTag()
		{
			string result = "</Earnings>";
			return result;
		}

		/// <summary>
		/// Both tag-text methods return the same fixed tags as GetOpeningTag and GetClosingTag.
		/// </summary>
		public override string GetOpeningTagText()
		{
			string result = this.GetOpeningTag();
			return result;
		}

		public override string GetClosingTagText()
		{
			string result = GetClosingTag();
			return result;
		}

		protected internal override void InitializeFields()
		{
			PayrollItemWage = new ReferenceField(null, "", "PayrollItemWage", "PayrollItemWageRef", 0, 1, 2);
			Rate = new DecimalField((object)null, "", "Rate", "Rate", 1, 1, 2);
			RatePercent = new DecimalField((object)null, "", "RatePercent", "RatePercent", 1, 1, 2);
			// Three fields are counted up from 0, so FieldCount ends at 3.
			FieldCount = 0;
			Fields = new FieldDescriptor[3];
			Fields[FieldCount++] = PayrollItemWage;
			Fields[FieldCount++] = Rate;
			Fields[FieldCount++] = RatePercent;
		}

		/// <summary>
		/// SetWageRef sets the wage item's full name and SetWageName its list id.
		/// </summary>
		public void SetWageRef(string value)
		{
			PayrollItemWage.SetFullName(value);
			return;
		}

		public void SetWageName(string value)
		{
			PayrollItemWage.SetListId(value);
			return;
		}

		/// <summary>
		/// The other rate is blanked before this one is set. For example, SetRate("12.5") leaves
		/// RatePercent empty and Rate at 12.5, and passing "" leaves both empty.
		/// </summary>
		public void SetRate(string value)
		{
			RatePercent.SetValue("");
			Rate.SetValue(value);
			return;
		}

		public void SetRatePercent(string value)
		{
			Rate.SetValue("");
			RatePercent.SetValue(value);
			return;
		}

		public string GetWageRef()
		{
			string result = PayrollItemWage.GetFullName();
			return result;
		}

		public string GetWageName()
		{
			string result = PayrollItemWage.GetListId();
			return result;
		}

		public string GetRate()
		{
			string result = Rate.GetValue();
			return result;
		}

		public string GetRatePercent()
		{
			string result = RatePercent.GetValue();
			return result;
		}
	}
}
