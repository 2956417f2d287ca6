using System;

namespace cos160A {
	internal sealed class MiH : Mid { // EnumType
		public string I = "Edm.Int32"; // UnderlyingType
		public bool b = false; // IsFlags - if true the enum can act as a bitfield
		/// <summary>
		/// Values are stored as text exactly as read from the document.
		/// </summary>
		public MNK E = new MNK(); // Member names to values
		
		public MiH(){ }
	}
}
