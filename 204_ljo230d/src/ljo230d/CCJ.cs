/*
 * Holds per-operation settings: a name, a culture that falls back to the current culture and a
 * data culture that falls back to the invariant culture when unset, plus the RealDB setting read
 * through CN.Q.
 */
using System;
using System.Globalization;

namespace ljo230d
{
	internal class CCJ
	{
		private Type sourceType;

		private Type targetType;

		private string name = null;

		private bool? realDb = null;

		private bool option = false;

		private CultureInfo culture = null;

		private CultureInfo dataCulture = null;

		public string L()
		{
			return this.name;
		}

		public void N(string value)
		{
			this.name = value;
		}

		public Type r()
		{
			return this.sourceType;
		}

		public Type Y()
		{
			return this.targetType;
		}

		public CultureInfo d()
		{
			bool notSet = this.culture == null;
			CultureInfo result;
			if (notSet)
			{
				result = CultureInfo.CurrentCulture;
			}
			else
			{
				result = this.culture;
			}
			return result;
		}

		public void F(CultureInfo value)
		{
			this.culture = value;
		}

		public CultureInfo Q()
		{
			bool notSet = this.dataCulture == null;
			CultureInfo result;
			if (notSet)
			{
				result = CultureInfo.InvariantCulture;
			}
			else
			{
				result = this.dataCulture;
			}
			return result;
		}

		public void x(CultureInfo value)
		{
			this.dataCulture = value;
		}

		public bool B()
		{
			// realDb is filled on the first call and reused afterwards, so a later change to the
			// RealDB setting is not seen by this instance.
			bool notRead = !this.realDb.HasValue;
			if (notRead)
			{
				this.realDb = new bool?(vE.pb(CN.Q("RealDB"), "TRUE"));
			}
			return this.realDb.Value;
		}

		public void K(bool value)
		{
			this.option = value;
		}

		public bool J()
		{
			return this.option;
		}
	}
}
