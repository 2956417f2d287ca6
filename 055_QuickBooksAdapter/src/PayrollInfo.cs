/*
 * Holds an employee's payroll settings as one nested block: pay period, payroll class, a
 * clear-earnings flag, earnings lines, time-data choices, and sick and vacation time off. The
 * constructor creates the eight fields, registers them in apb and sets their option values.
 * SetUseTimeData keeps the enum and tri-state time-data fields in step. The earnings helpers back
 * Employee's ClearEarningsFlag option, and BuildXmlWithHours gives a value to the two time-off
 * blocks only while the base output is built.
 */
namespace QuickBooksAdapter
{
	internal sealed class PayrollInfo : LineItemBase
	{
		internal EnumField PayPeriod;

		internal ReferenceField PayrollClass;

		internal BoolField ClearEarnings;

		internal EarningsEntryList Earnings;

		internal EnumField UseTimeData;

		internal TriStateField IsUsingTimeData;

		internal PaidTimeOff SickHours;

		internal PaidTimeOff VacationHours;

		internal PayrollInfo(object owner, string name, string xmlName, int addMode, int modMode, int retMode) : base(owner, name, xmlName, addMode, modMode, retMode)
		{
			PayPeriod = new EnumField(owner, 0, "PayPeriod", "PayPeriod", 1, 0, 2, 7);
			PayrollClass = new ReferenceField(owner, "", "PayrollClass", "ClassRef", 1, 1, 2);
			ClearEarnings = new BoolField(owner, false, "ClearEarnings", "ClearEarnings", 2, 1, 2);
			Earnings = new EarningsEntryList(owner, "Earnings", "", "Earnings", "", 1, 1, 2);
			UseTimeData = new EnumField(owner, 0, "UseTimeDataToCreatePaychecks", "UseTimeDataToCreatePaychecks", 1, 1, 2, 2);
			// Unlike the other fields, the two time-off blocks get a null owner.
			SickHours = new PaidTimeOff((object)null, "SickHours", "SickHours", 1, 1, 2);
			VacationHours = new PaidTimeOff((object)null, "VacationHours", "VacationHours", 1, 1, 2);
			IsUsingTimeData = new TriStateField(owner, 0, "IsUsingTimeDataToCreatePaychecks", "IsUsingTimeDataToCreatePaychecks", 1, 1, 2);
			apb = new FieldDescriptor[8];
			apc = 0;
			apb[apc++] = PayPeriod;
			apb[apc++] = PayrollClass;
			apb[apc++] = ClearEarnings;
			apb[apc++] = Earnings;
			apb[apc++] = IsUsingTimeData;
			apb[apc++] = UseTimeData;
			apb[apc++] = SickHours;
			apb[apc++] = VacationHours;
			// Option values for PayPeriod and UseTimeData start at 0 (NotSet), unlike the Employee
			// enums, which start at 1.
			W("2.0");
			c();
			IsUsingTimeData.t("2.1");
			UseTimeData.W("3.0");
			UseTimeData.SetOption("NotSet", 0);
			UseTimeData.SetOption("UseTimeData", 1);
			UseTimeData.SetOption("DoNotUseTimeData", 2);
			PayPeriod.SetOption("NotSet", 0);
			PayPeriod.SetOption("Daily", 1);
			PayPeriod.SetOption("Weekly", 2);
			PayPeriod.SetOption("Biweekly", 3);
			PayPeriod.SetOption("Semimonthly", 4);
			PayPeriod.SetOption("Monthly", 5);
			PayPeriod.SetOption("Quarterly", 6);
			PayPeriod.SetOption("Yearly", 7);
		}

		/// <summary>
		/// The base handles the raw text first. The XML is then wrapped in a DummyTag element, so a
		/// fragment of several sibling earnings elements forms one rooted document before it is
		/// parsed and handed to Earnings.
		/// </summary>
		internal override void SetEarningsXml(string xml)
		{
			base.SetEarningsXml(xml);
			QbXmlParser parser = new QbXmlParser();
			parser.Sy(true);
			parser.SI("<DummyTag>" + xml + "</DummyTag>");
			Earnings.l(parser);
		}

		internal ItemList GetEarningsLines()
		{
			ItemList result = Earnings.GetLines();
			return result;
		}

		internal int GetPayPeriod()
		{
			int result = ((IntField)PayPeriod).GetValue();
			return result;
		}

		internal string GetPayrollClassId()
		{
			string result = PayrollClass.GetListId();
			return result;
		}

		internal string GetPayrollClassFullName()
		{
			string result = PayrollClass.GetFullName();
			return result;
		}

		internal int GetUseTimeData()
		{
			int result = ((IntField)UseTimeData).GetValue();
			return result;
		}

		internal bool GetClearEarnings()
		{
			bool result = ClearEarnings.GetValue();
			return result;
		}

		internal void SetPayPeriod(int value)
		{
			PayPeriod.AssignValue(value);
		}

		internal void SetPayrollClassId(string value)
		{
			PayrollClass.SetListId(value);
		}

		internal void SetPayrollClassFullName(string value)
		{
			PayrollClass.SetFullName(value);
		}

		/// <summary>
		/// Both time-data fields take the same number, for example 2 for DoNotUseTimeData. Only 0
		/// (NotSet) also calls IsUsingTimeData.f(false).
		/// </summary>
		internal void SetUseTimeData(int value)
		{
			UseTimeData.AssignValue(value);
			IsUsingTimeData.SetState(value);
			if (value == 0)
			{
				IsUsingTimeData.f(false);
			}
		}

		internal void SetClearEarnings(bool value)
		{
			ClearEarnings.AssignValue(value);
		}

		/// <summary>
		/// Returns the ClearEarnings flag, not a count of lines. A null Earnings gives false.
		/// </summary>
		public bool HasEarnings()
		{
			if (Earnings == null)
			{
				return false;
			}
			return GetClearEarnings();
		}

		/// <summary>
		/// A false argument does nothing, so this method can set the flag but never clear it.
		/// </summary>
		public void ResetEarnings(bool reset)
		{
			if (reset && Earnings != null)
			{
				SetClearEarnings(true);
				Earnings.GetLines().Clear();
			}
		}

		public override string GetModOpenTag()
		{
			string tag = "<" + this.MX() + "Mod>";
			return tag;
		}

		public override string GetModCloseTag()
		{
			string tag = "</" + this.MX() + "Mod>";
			return tag;
		}

		/// <summary>
		/// The s() result is handed to both time-off blocks only for the duration of the base call.
		/// Null is passed back afterward, so the blocks do not keep it after this method returns.
		/// </summary>
		internal override string BuildXmlWithHours()
		{
			if (SickHours != null)
			{
				SickHours.x(s());
			}
			if (VacationHours != null)
			{
				VacationHours.x(s());
			}
			string xml = base.BuildXmlWithHours();
			if (SickHours != null)
			{
				SickHours.x(null);
			}
			if (VacationHours != null)
			{
				VacationHours.x(null);
			}
			return xml;
		}

		/// <summary>
		/// Scans only the first apc slots and returns true at the first field that has a value.
		/// With none, or with apc at 0, it returns false.
		/// </summary>
		internal override bool HasAnyValue()
		{
			for (int i = 0; i < apc; i++)
			{
				if (apb[i].HasAnyValue())
				{
					return true;
				}
			}
			return false;
		}
	}
}
