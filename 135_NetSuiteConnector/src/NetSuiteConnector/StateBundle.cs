using System;
namespace NetSuiteConnector
{
	internal sealed class StateBundle : ICloneable
	{
		/// <summary>
		/// All nine slots are built together with the bundle, so each Read method and Reset has an
		/// object to call from the start.
		/// </summary>
		private Slot primary = new Slot();
		private Slot secondary = new Slot();
		private Slot tertiary = new Slot();
		private Slot quaternary = new Slot();
		private Slot extra = new Slot();
		private Slot sixth = new Slot();
		private Slot seventh = new Slot();
		private Slot eighth = new Slot();
		private Slot ninth = new Slot();
		/// <summary>
		/// Kept apart from the slots; it starts at zero, Reset sets it back to zero, and GetCounter
		/// returns it as it stands.
		/// </summary>
		private int counter;

		/// <summary>
		/// Calls i on each of the nine slots and puts counter back to zero.
		/// </summary>
		public void Reset()
		{
			primary.i();
			secondary.i();
			tertiary.i();
			quaternary.i();
			counter = 0;
			extra.i();
			sixth.i();
			seventh.i();
			eighth.i();
			ninth.i();
		}

		/// <summary>
		/// Each Read method returns whatever r yields for its own slot; nothing is cached or copied
		/// here.
		/// </summary>
		public string ReadPrimary()
		{
			string result = primary.r();
			return result;
		}

		public string ReadSecondary()
		{
			string result = secondary.r();
			return result;
		}

		public string ReadTertiary()
		{
			string result = tertiary.r();
			return result;
		}

		public string ReadQuaternary()
		{
			string result = quaternary.r();
			return result;
		}

		public int GetCounter()
		{
			int result = counter;
			return result;
		}

		public string ReadExtra()
		{
			string result = extra.r();
			return result;
		}

		public string ReadSixth()
		{
			string result = sixth.r();
			return result;
		}

		public string ReadSeventh()
		{
			string result = seventh.r();
			return result;
		}

		public string ReadEighth()
		{
			string result = eighth.r();
			return result;
		}

		public string ReadNinth()
		{
			string result = ninth.r();
			return result;
		}
		/// <summary>
		/// MemberwiseClone makes a shallow copy: counter is copied by value and each Slot field is
		/// copied as it stands, so if Slot is a class, the clone and the original share the same
		/// nine slot objects.
		/// </summary>
		public object Clone()
		{
			object result = MemberwiseClone();
			return result;
		}
	}
}
