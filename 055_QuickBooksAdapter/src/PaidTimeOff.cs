/*
 * Holds a paid-time-off record as seven field objects: three hour totals, hours used, an accrual
 * period enum, a yearly-reset flag and an accrual start date. InitializeFields builds them and
 * fills Fields. The getters and setters forward to them, and hour values are parsed by
 * ParseColonFormat. HasInvalidChild reports whether any of them has been modified.
 */
namespace QuickBooksAdapter
{
	using System;
	using System.Runtime.CompilerServices;
	internal sealed class PaidTimeOff : LineAggregate, ICloneable
	{
		private DurationField hoursAvailable;
		private EnumField accrualPeriod;
		private DurationField hoursAccrued;
		private DurationField maximumHours;
		private BoolField hoursResetEachYear;
		private DurationField hoursUsed;
		private DateField accrualStartDate;
		internal bool IsInitialized = false;

		public PaidTimeOff()
		{
			Initialize("Hours", 1, 1, 2);
			return;
		}

		/// <summary>
		/// Passes all its arguments to LineAggregate and does no setup of its own.
		/// </summary>
		public PaidTimeOff(object owner, string defaultValue, string name, int mode, int queryMode, int updateMode) : base(owner, defaultValue, name, mode, queryMode, updateMode)
		{
			return;
		}

		/// <summary>
		/// Shallow copy: the clone and the original share the same field objects.
		/// </summary>
		public object Clone()
		{
			object result = MemberwiseClone();
			return result;
		}

		protected internal override void InitializeFields()
		{
			hoursAvailable = new DurationField((object)null, 0, "HoursAvailable", "HoursAvailable", 1, 1, 2);
			// AccrualPeriod maps the empty string to 0 and three named periods to 1 through 3.
			accrualPeriod = new EnumField(null, 0, "AccrualPeriod", "AccrualPeriod", 1, 0, 2, 3);
			hoursAccrued = new DurationField((object)null, 0, "HoursAccrued", "HoursAccrued", 1, 1, 2);
			maximumHours = new DurationField((object)null, 0, "MaximumHours", "MaximumHours", 1, 1, 2);
			// The property name differs from its XML element, IsResettingHoursEachNewYear.
			hoursResetEachYear = new BoolField(null, false, "HoursResetEachYear", "IsResettingHoursEachNewYear", 1, 0, 2);
			hoursUsed = new DurationField((object)null, 0, "HoursUsed", "HoursUsed", 1, 1, 2);
			accrualStartDate = new DateField((object)null, "", "AccrualStartDate", "AccrualStartDate", 1, 1, 2);
			accrualPeriod.SetOption("", 0);
			accrualPeriod.SetOption("BeginningOfYear", 1);
			accrualPeriod.SetOption("EveryHourOnPaycheck", 2);
			accrualPeriod.SetOption("EveryPaycheck", 3);
			hoursUsed.SetMinVersion("5.0");
			accrualStartDate.SetMinVersion("5.0");
			// FieldCount is set to 7 directly because the lines below fill every slot by index.
			Fields = new FieldDescriptor[7];
			FieldCount = 7;
			Fields[0] = hoursAvailable;
			Fields[1] = accrualPeriod;
			Fields[2] = hoursAccrued;
			Fields[3] = maximumHours;
			Fields[4] = hoursResetEachYear;
			Fields[5] = hoursUsed;
			Fields[6] = accrualStartDate;
		}

		/// <summary>
		/// The cast selects IntField's GetValue, which returns an int; the result is the option
		/// number, such as 3 for EveryPaycheck.
		/// </summary>
		public int GetAccrualPeriodIndex()
		{
			int result = ((IntField)accrualPeriod).GetValue();
			return result;
		}

		public string GetAccrualStartDate()
		{
			string result = accrualStartDate.GetValue();
			return result;
		}

		public string GetHoursAccrued()
		{
			string result = hoursAccrued.GetValue();
			return result;
		}

		public string GetHoursAvailable()
		{
			string result = hoursAvailable.GetValue();
			return result;
		}

		public string GetMaximumHours()
		{
			string result = maximumHours.GetValue();
			return result;
		}

		public bool IsHoursResetEachYear()
		{
			bool result = hoursResetEachYear.GetValue();
			return result;
		}

		public string GetHoursUsed()
		{
			string result = hoursUsed.GetValue();
			return result;
		}

		public void SetAccrualPeriod(int value)
		{
			accrualPeriod.AssignValue(value);
			return;
		}

		public void SetAccrualStartDate(string value)
		{
			accrualStartDate.SetLimitedValue(value);
			return;
		}

		public void SetHoursAccrued(string value)
		{
			hoursAccrued.ParseColonFormat(value);
			return;
		}

		public void SetHoursAvailable(string value)
		{
			hoursAvailable.ParseColonFormat(value);
			return;
		}

		public void SetMaximumHours(string value)
		{
			maximumHours.ParseColonFormat(value);
			return;
		}

		public void SetHoursUsed(string value)
		{
			hoursUsed.ParseColonFormat(value);
			return;
		}

		/// <summary>
		/// The assignment is skipped only when value is false and the field already reads false.
		/// True is always assigned, and a change from true to false is also assigned.
		/// </summary>
		public void SetHoursResetEachYear(bool value)
		{
			bool changed = value || !(hoursResetEachYear.GetValue() == value);
			if (!changed)
			{
			}
			else
			{
				hoursResetEachYear.AssignValue(value);
			}
			return;
		}

		/// <summary>
		/// Returns true at the first of the FieldCount fields that reports IsModified, and false if
		/// none does.
		/// </summary>
		internal override bool HasInvalidChild()
		{
			for (int index = 0; index < FieldCount; index++)
			{
				if (Fields[index].IsModified())
				{
					return true;
				}
			}
			return false;
		}
	}
}
