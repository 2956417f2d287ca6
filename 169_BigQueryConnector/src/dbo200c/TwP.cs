/*
 * Holds one map from int keys to TAc values, and reads, writes, sizes, compares, copies and merges
 * it, keeping any tag other than the map's in _unknownFields.
 */
namespace dbo200c {
	
	internal sealed class TwP : TTw<TwP>, TTI, System.IEquatable<TwP>, TTv<TwP> {
		
		/// <summary>
		/// Only tag 10, field 1 length-delimited, belongs to the map; every other tag goes to
		/// _unknownFields.
		/// </summary>
		public void sM(TTk input) {
			uint tag;
			while ((tag = input.u()) != 0) {
				switch (tag) {
					case 10: {
						entries_.g(input, _map_entries_codec);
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
		
		private static readonly TTZ<TwP> _parser;
		
		public static TTZ<TwP> Parser {
			get {
				return _parser;
			}
		}
		
		public static TDk Descriptor {
			get {
				return TwT.GetDescriptor().y()[3];
			}
		}
		
		private Tkk _unknownFields;
		
		private readonly TkP<int, TAc> entries_ = new TkP<int, TAc>();
		
		/// <summary>
		/// Assigned in the static constructor. Entry keys use tag 8 (field 1, varint) because they
		/// are ints. Values use tag 18 (field 2, length-delimited) with TAc.r, and the whole entry
		/// uses tag 10.
		/// </summary>
		private static readonly TkP<int, TAc>.XB _map_entries_codec;
		
		TDk TTI.r() {
			return Descriptor;
		}
		
		public TwP() {}
		
		/// <summary>
		/// entries_ is readonly but can be reassigned here because this is a constructor.
		/// </summary>
		public TwP(TwP other) : this() {
			entries_ = other.entries_.sW();
			_unknownFields = Tkk.x(other._unknownFields);
		}
		
		public TwP sW() {
			return new TwP(this);
		}
		
		public TkP<int, TAc> Entries {
			get {
				return entries_;
			}
		}
		
		public override bool Equals(object other) {
			return Equals(other as TwP);
		}
		
		public bool Equals(TwP other) {
			bool result;
			if (object.ReferenceEquals(other, null)) {
				result = false;
			} else {
				if (object.ReferenceEquals(other, this)) {
					result = true;
				} else {
					if (!Entries.Equals(other.Entries)) {
						result = false;
					} else {
						result = object.Equals(_unknownFields, other._unknownFields);
					}
				}
			}
			return result;
		}
		
		/// <summary>
		/// Starts at 1 and always XORs the map's hash, empty or not, unlike the scalar fields that
		/// are skipped when default.
		/// </summary>
		public override int GetHashCode() {
			int hash = 1;
			hash ^= Entries.GetHashCode();
			if (_unknownFields != null) {
				hash ^= _unknownFields.GetHashCode();
			}
			return hash;
		}
		
		public void sX(TTB output) {
			entries_.E(output, _map_entries_codec);
			if (_unknownFields != null) {
				_unknownFields.g(output);
			}
		}
		
		public int sV() {
			int size = 0;
			size += entries_.I(_map_entries_codec);
			if (_unknownFields != null) {
				size += _unknownFields.r();
			}
			return size;
		}
		
		public void sM(TwP other) {
			if (other == null) {
				return;
			}
			entries_.T(other.entries_);
			_unknownFields = Tkk.T(_unknownFields, other._unknownFields);
		}
		
		static TwP() {
			_parser = new TTZ<TwP>(() => new TwP());
			_map_entries_codec = new TkP<int, TAc>.XB(TTD.T(8u), TTD.k<TAc>(18u, TAc.r), 10u);
		}
	}
	
}
