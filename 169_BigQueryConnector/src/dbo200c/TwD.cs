/*
 * Message with no declared fields: sM(TTk) puts every tag it reads into _unknownFields, and
 * serialization, size, equality, hashing, copying and merging all work on that holder alone.
 */
namespace dbo200c {
	
	internal sealed class TwD : TTw<TwD>, TTI, System.IEquatable<TwD>, TTv<TwD> {
		
		/// <summary>
		/// The tag is not switched on, since there is no known field to match.
		/// </summary>
		public void sM(TTk input) {
			while (input.u() != 0) {
				_unknownFields = Tkk.n(_unknownFields, input);
			}
		}
		
		public override string ToString() {
			return TTg.w(this);
		}
		
		private static readonly TTZ<TwD> _parser;
		
		public static TTZ<TwD> Parser {
			get {
				return _parser;
			}
		}
		
		public static TDk Descriptor {
			get {
				return TwT.GetDescriptor().y()[2];
			}
		}
		
		private Tkk _unknownFields;
		
		TDk TTI.r() {
			return Descriptor;
		}
		
		public TwD() {}
		
		public TwD(TwD other) : this() {
			_unknownFields = Tkk.x(other._unknownFields);
		}
		
		public TwD sW() {
			return new TwD(this);
		}
		
		public override bool Equals(object other) {
			return Equals(other as TwD);
		}
		
		public bool Equals(TwD other) {
			bool result;
			if (object.ReferenceEquals(other, null)) {
				result = false;
			} else {
				if (object.ReferenceEquals(other, this)) {
					result = true;
				} else {
					result = object.Equals(_unknownFields, other._unknownFields);
				}
			}
			return result;
		}
		
		public override int GetHashCode() {
			int hash = 1;
			if (_unknownFields != null) {
				hash ^= _unknownFields.GetHashCode();
			}
			return hash;
		}
		
		public void sX(TTB output) {
			if (_unknownFields != null) {
				_unknownFields.g(output);
			}
		}
		
		/// <summary>
		/// An instance that read nothing has size 0, and GetHashCode gives it 1.
		/// </summary>
		public int sV() {
			int size = 0;
			if (_unknownFields != null) {
				size += _unknownFields.r();
			}
			return size;
		}
		
		/// <summary>
		/// Null other leaves this instance unchanged.
		/// </summary>
		public void sM(TwD other) {
			if (other == null) {
				return;
			}
			_unknownFields = Tkk.T(_unknownFields, other._unknownFields);
		}
		
		/// <summary>
		/// Sets Parser before any static member is read; the factory makes empty instances.
		/// </summary>
		static TwD() {
			_parser = new TTZ<TwD>(() => new TwD());
		}
	}
	
}
