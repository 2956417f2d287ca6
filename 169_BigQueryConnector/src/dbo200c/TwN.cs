/*
 * Holds two strings and two boolean flags, with the same read, write, size, compare, copy and
 * merge members as the other messages here. Every method skips empty strings and false flags, so
 * on the wire a default value and an absent one look the same, and merging can set a value but
 * never reset one. Twr keeps one in Constraints.
 */
namespace dbo200c {
	
	internal sealed class TwN : TTw<TwN>, TTI, System.IEquatable<TwN>, TTv<TwN> {
		
		/// <summary>
		/// Tags 10 and 18 are fields 1 and 2 length-delimited; 24 and 32 are fields 3 and 4 as
		/// varints ((3 &lt;&lt; 3) | 0 = 24). A repeated field keeps its last value.
		/// </summary>
		public void sM(TTk input) {
			uint tag;
			while ((tag = input.u()) != 0) {
				switch (tag) {
					case 10: {
						MaximumLength = input.Hc();
						break;
					}
					case 18: {
						RequireOptimisticConcurrencyCheck = input.Hc();
						break;
					}
					case 24: {
						Cacheable = input.Hi();
						break;
					}
					case 32: {
						RequireRefresh = input.Hi();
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
		
		public bool Cacheable
		{
			get {
				return cacheable_;
			}
			
			set {
				cacheable_ = value;
			}
		}
		
		public string MaximumLength
		{
			get {
				return maximumLength_;
			}
			
			set {
				maximumLength_ = TkN.v<string>(value, "value");
			}
		}
		
		public string RequireOptimisticConcurrencyCheck
		{
			get {
				return requireOptimisticConcurrencyCheck_;
			}
			
			set {
				requireOptimisticConcurrencyCheck_ = TkN.v<string>(value, "value");
			}
		}
		
		public bool RequireRefresh
		{
			get {
				return requireRefresh_;
			}
			
			set {
				requireRefresh_ = value;
			}
		}
		
		private static readonly TTZ<TwN> _parser;
		
		public static TTZ<TwN> Parser {
			get {
				return _parser;
			}
		}
		
		/// <summary>
		/// Entry 1 of TAZ's list; Twr and Twf use entries 0 and 2.
		/// </summary>
		public static TDk Descriptor {
			get {
				return TAZ.GetDescriptor().y()[1];
			}
		}
		
		private Tkk _unknownFields;
		
		private string maximumLength_ = "";
		
		private string requireOptimisticConcurrencyCheck_ = "";
		
		private bool cacheable_;
		
		private bool requireRefresh_;
		
		TDk TTI.r() {
			return Descriptor;
		}
		
		public TwN() {}
		
		/// <summary>
		/// Strings are shared, which is harmless because .NET strings are immutable.
		/// </summary>
		public TwN(TwN other) : this() {
			maximumLength_ = other.maximumLength_;
			requireOptimisticConcurrencyCheck_ = other.requireOptimisticConcurrencyCheck_;
			cacheable_ = other.cacheable_;
			requireRefresh_ = other.requireRefresh_;
			_unknownFields = Tkk.x(other._unknownFields);
		}
		
		public TwN sW() {
			return new TwN(this);
		}
		
		public override bool Equals(object other) {
			return Equals(other as TwN);
		}
		
		/// <summary>
		/// Checks fields in field order and returns false at the first difference, then compares
		/// unknown fields with null-tolerant object.Equals.
		/// </summary>
		public bool Equals(TwN other) {
			bool result;
			if (object.ReferenceEquals(other, null)) {
				result = false;
			} else {
				if (object.ReferenceEquals(other, this)) {
					result = true;
				} else {
					if ((MaximumLength != other.MaximumLength)) {
						result = false;
					} else {
						if ((RequireOptimisticConcurrencyCheck != other.RequireOptimisticConcurrencyCheck)) {
							result = false;
						} else {
							if ((Cacheable != other.Cacheable)) {
								result = false;
							} else {
								if ((RequireRefresh != other.RequireRefresh)) {
									result = false;
								} else {
									result = object.Equals(_unknownFields, other._unknownFields);
								}
							}
						}
					}
				}
			}
			return result;
		}
		
		/// <summary>
		/// XORs each non-default field into 1. Because true hashes to 1, Cacheable alone gives 1 ^
		/// 1 = 0, and both flags give 1, the same as a default instance. That collision is allowed
		/// because Equals still tells the two apart.
		/// </summary>
		public override int GetHashCode() {
			int hash = 1;
			if (MaximumLength.Length != 0) {
				hash ^= MaximumLength.GetHashCode();
			}
			if (RequireOptimisticConcurrencyCheck.Length != 0) {
				hash ^= RequireOptimisticConcurrencyCheck.GetHashCode();
			}
			if (Cacheable != false) {
				hash ^= Cacheable.GetHashCode();
			}
			if (RequireRefresh != false) {
				hash ^= RequireRefresh.GetHashCode();
			}
			if (_unknownFields != null) {
				hash ^= _unknownFields.GetHashCode();
			}
			return hash;
		}
		
		public void sX(TTB output) {
			if (MaximumLength.Length != 0) {
				output.ry(10);
				output.rn(MaximumLength);
			}
			if (RequireOptimisticConcurrencyCheck.Length != 0) {
				output.ry(18);
				output.rn(RequireOptimisticConcurrencyCheck);
			}
			if (Cacheable != false) {
				output.ry(24);
				output.rP(Cacheable);
			}
			if (RequireRefresh != false) {
				output.ry(32);
				output.rP(RequireRefresh);
			}
			if (_unknownFields != null) {
				_unknownFields.g(output);
			}
		}
		
		/// <summary>
		/// Each 1 is a one-byte tag and a true flag adds one value byte, so both flags set, with
		/// empty strings and no unknown fields, gives 4.
		/// </summary>
		public int sV() {
			int size = 0;
			if (MaximumLength.Length != 0) {
				size += 1 + TTB.o(MaximumLength);
			}
			if (RequireOptimisticConcurrencyCheck.Length != 0) {
				size += 1 + TTB.o(RequireOptimisticConcurrencyCheck);
			}
			if (Cacheable != false) {
				size += 1 + 1;
			}
			if (RequireRefresh != false) {
				size += 1 + 1;
			}
			if (_unknownFields != null) {
				size += _unknownFields.r();
			}
			return size;
		}
		
		/// <summary>
		/// Null other is ignored.
		/// </summary>
		public void sM(TwN other) {
			if (other == null) {
				return;
			}
			if (other.MaximumLength.Length != 0) {
				MaximumLength = other.MaximumLength;
			}
			if (other.RequireOptimisticConcurrencyCheck.Length != 0) {
				RequireOptimisticConcurrencyCheck = other.RequireOptimisticConcurrencyCheck;
			}
			if (other.Cacheable != false) {
				Cacheable = other.Cacheable;
			}
			if (other.RequireRefresh != false) {
				RequireRefresh = other.RequireRefresh;
			}
			_unknownFields = Tkk.T(_unknownFields, other._unknownFields);
		}
		
		/// <summary>
		/// Runs before Parser is first read; the factory makes empty TwN instances.
		/// </summary>
		static TwN() {
			_parser = new TTZ<TwN>(() => new TwN());
		}
	}
	
}
