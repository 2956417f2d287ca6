/*
 * Keeps nine ValueSlot fields and one generation counter, each exposed through its own getter; the
 * string getters return whatever C gives for their slot, unchanged. Reset calls m on every slot
 * and sets the counter to zero, and Clone makes a shallow copy.
 */
using System;
using System.Data.Common;
using System.Windows.Forms;



namespace App.Events
{
	sealed class SessionState : ICloneable
	{
		public void Reset()
		{
			primary.m();
			secondary.m();
			tertiary.m();
			quaternary.m();
			generation = 0;
			quinary.m();
			senary.m();
			septenary.m();
			octonary.m();
			nonary.m();
		}

		public string GetPrimary()
		{
			string s = primary.C();
			return s;
		}

		public string GetSecondary()
		{
			string s = secondary.C();
			return s;
		}

		public string GetTertiary()
		{
			string s = tertiary.C();
			return s;
		}

		public string GetQuaternary()
		{
			string s = quaternary.C();
			return s;
		}

		/// <summary>
		/// Returns zero for a new instance, because an int field starts at zero, and zero again
		/// after Reset.
		/// </summary>
		public int GetGeneration()
		{
			int i = generation;
			return i;
		}

		public string GetQuinary()
		{
			string s = quinary.C();
			return s;
		}

		public string GetSenary()
		{
			string s = senary.C();
			return s;
		}

		public string GetSeptenary()
		{
			string s = septenary.C();
			return s;
		}

		public string GetOctonary()
		{
			string s = octonary.C();
			return s;
		}

		public string GetNonary()
		{
			string s = nonary.C();
			return s;
		}

		public object Clone()
		{
			// MemberwiseClone copies the fields one by one, so if ValueSlot is a reference type,
			// the clone and its source share the same slot objects.
			object obj = MemberwiseClone();
			return obj;
		}

		/// <summary>
		/// The slots are created along with the instance and are never reassigned in this class.
		/// </summary>
		private ValueSlot primary = new ValueSlot();

		private ValueSlot secondary = new ValueSlot();

		private ValueSlot tertiary = new ValueSlot();

		private ValueSlot quaternary = new ValueSlot();

		private int generation;

		private ValueSlot quinary = new ValueSlot();

		private ValueSlot senary = new ValueSlot();

		private ValueSlot septenary = new ValueSlot();

		private ValueSlot octonary = new ValueSlot();

		private ValueSlot nonary = new ValueSlot();
	}
}
