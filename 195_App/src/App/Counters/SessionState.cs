namespace App.Counters {
	internal sealed class SessionState : System.ICloneable {
		/// <summary>
		/// Within this class only Reset assigns this field, so GetPosition returns 0 both before
		/// and after a Reset.
		/// </summary>
		int position;
		/// <summary>
		/// Each of the nine slots is created along with the object, so the Read methods and Reset
		/// never meet a null slot.
		/// </summary>
		TextSlot first = new TextSlot();

		TextSlot second = new TextSlot();

		TextSlot third = new TextSlot();

		TextSlot fourth = new TextSlot();

		TextSlot fifth = new TextSlot();

		TextSlot sixth = new TextSlot();

		TextSlot seventh = new TextSlot();

		TextSlot eighth = new TextSlot();

		TextSlot ninth = new TextSlot();

		public void Reset() {
			first.B();
			second.B();
			third.B();
			fourth.B();
			position = 0;
			fifth.B();
			sixth.B();
			seventh.B();
			eighth.B();
			ninth.B();
		}

		public string ReadFirst() {
			string result = first.k();
			return result;
		}

		public string ReadSecond() {
			string result = second.k();
			return result;
		}

		public string ReadThird() {
			string result = third.k();
			return result;
		}

		public string ReadFourth() {
			string result = fourth.k();
			return result;
		}

		public int GetPosition() {
			int result = position;
			return result;
		}

		public string ReadFifth() {
			string result = fifth.k();
			return result;
		}

		public string ReadSixth() {
			string result = sixth.k();
			return result;
		}

		public string ReadSeventh() {
			string result = seventh.k();
			return result;
		}

		public string ReadEighth() {
			string result = eighth.k();
			return result;
		}

		public string ReadNinth() {
			string result = ninth.k();
			return result;
		}

		/// <summary>
		/// MemberwiseClone makes a shallow copy: position is copied by value, but the clone holds
		/// the same nine TextSlot instances, so calling Reset on either object calls B on slots
		/// that both share.
		/// </summary>
		public object Clone() {
			object result = MemberwiseClone();
			return result;
		}
	}
}
