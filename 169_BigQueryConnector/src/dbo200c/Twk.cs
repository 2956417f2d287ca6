/*
 * Holds a single Name string and has the same read, write, size, compare, copy and merge members
 * as the other messages here, with its Descriptor at entry 0 of TwT's list.
 */
namespace dbo200c {
	
	internal sealed class Twk : TTw<Twk>, TTI, System.IEquatable<Twk>, TTv<Twk> {
		
		/// <summary>
		/// Tag 10 is field 1, length-delimited. A repeated Name keeps its last value, and any other
		/// tag goes to _unknownFields.
		/// </summary>
		public void sM(TTk input) {
			uint tag;
			while ((tag = input.u()) != 0) {
				switch (tag) {
					case 10: {
						Name = input.Hc();
						break;
					}
					default: {
						_unknownFields = Tkk.n(_unknownFields, input);
						break;
					}
				}
			}
		}
		
		public override string ToString() {
			return TTg.w(this);
		}
		
		public string Name
		{
			get {
				return name_;
			}
			
			set {
				name_ = TkN.v<string>(value, "value");
			}
		}
		
		private static readonly TTZ<Twk> _parser;
		
		public static TTZ<Twk> Parser {
			get {
				return _parser;
			}
		}
		
		public static TDk Descriptor {
			get {
				return TwT.GetDescriptor().y()[0];
			}
		}
		
		private Tkk _unknownFields;
		
		private string name_ = "";
		
		TDk TTI.r() {
			return Descriptor;
		}
		
		public Twk() {}
		
		public Twk(Twk other) : this() {
			name_ = other.name_;
			_unknownFields = Tkk.x(other._unknownFields);
		}
		
		public Twk sW() {
			return new Twk(this);
		}
		
		public override bool Equals(object other) {
			return Equals(other as Twk);
		}
		
		public bool Equals(Twk other) {
			bool result;
			if (object.ReferenceEquals(other, null)) {
				result = false;
			} else {
				if (object.ReferenceEquals(other, this)) {
					result = true;
				} else {
					if ((Name != other.Name)) {
						result = false;
					} else {
						result = object.Equals(_unknownFields, other._unknownFields);
					}
				}
			}
			return result;
		}
		
		/// <summary>
		/// Starts at 1; an empty Name adds nothing, matching sX, which skips it.
		/// </summary>
		public override int GetHashCode() {
			int hash = 1;
			if (Name.Length != 0) {
				hash ^= Name.GetHashCode();
			}
			if (_unknownFields != null) {
				hash ^= _unknownFields.GetHashCode();
			}
			return hash;
		}
		
		public void sX(TTB output) {
			if (Name.Length != 0) {
				output.ry(10);
				output.rn(Name);
			}
			if (_unknownFields != null) {
				_unknownFields.g(output);
			}
		}
		
		/// <summary>
		/// The 1 counts the one-byte tag 10 ahead of the Name; an empty Name with no unknown fields
		/// gives 0.
		/// </summary>
		public int sV() {
			int size = 0;
			if (Name.Length != 0) {
				size += 1 + TTB.o(Name);
			}
			if (_unknownFields != null) {
				size += _unknownFields.r();
			}
			return size;
		}
		
		/// <summary>
		/// Null other is ignored, and an empty Name in other leaves this Name unchanged rather than
		/// clearing it.
		/// </summary>
		public void sM(Twk other) {
			if (other == null) {
				return;
			}
			if (other.Name.Length != 0) {
				Name = other.Name;
			}
			_unknownFields = Tkk.T(_unknownFields, other._unknownFields);
		}
		
		/// <summary>
		/// Sets Parser with a factory for empty Twk instances before any static member is read.
		/// </summary>
		static Twk() {
			_parser = new TTZ<Twk>(() => new Twk());
		}
	}
	
}
