/*
 * Holds a named entry with optional TIg metadata, a string map, a list of Twr options and an
 * enabled flag. sM(TTk) fills fields by tag and keeps unmatched tags in _unknownFields. sX writes
 * the non-default fields in field order, and sV counts the bytes sX writes. Copying, merging,
 * Equals and GetHashCode all cover the same five fields plus _unknownFields.
 */
namespace dbo200c {
	
	internal sealed class TwB : TTw<TwB>, TTI, System.IEquatable<TwB>, TTv<TwB> {
		
		private static readonly TTZ<TwB> _parser = new TTZ<TwB>(() => new TwB());
		
		private Tkk _unknownFields;
		
		private TIg metadata_;
		
		/// <summary>
		/// Map entries use tag 26, which is field 3 length-delimited ((3 &lt;&lt; 3) | 2); tags 10
		/// and 18 are the entry's fields 1 and 2.
		/// </summary>
		private static readonly TkP<string, string>.XB _map_properties_codec =
			new TkP<string, string>.XB(TTD.q(10u), TTD.q(18u), 26u);
		
		/// <summary>
		/// List elements use tag 34, field 4 length-delimited, with Twr.Parser.
		/// </summary>
		private static readonly TTP<Twr> _repeated_options_codec = TTD.k<Twr>(34u, Twr.Parser);
		
		private bool enabled_;
		
		public static TTZ<TwB> Parser {
			get {
				return _parser;
			}
		}
		
		public static TDk Descriptor {
			get {
				return TwT.GetDescriptor().y()[1];
			}
		}
		
		TDk TTI.r() {
			return Descriptor;
		}
		
		private string name_ = "";
		
		private readonly TkP<string, string> properties_ = new TkP<string, string>();
		
		private readonly Tkw<Twr> options_ = new Tkw<Twr>();
		
		public TwB() {
		}
		
		/// <summary>
		/// The readonly collections can be reassigned here only because this is a constructor; the
		/// source's sW results replace the empty ones from the initializers.
		/// </summary>
		public TwB(TwB other) : this() {
			name_ = other.name_;
			Metadata = other.metadata_ != null ? other.Metadata.sW() : null;
			properties_ = other.properties_.sW();
			options_ = other.options_.sW();
			enabled_ = other.enabled_;
			_unknownFields = Tkk.x(other._unknownFields);
		}
		
		public TwB sW() {
			return new TwB(this);
		}
		
		public string Name {
			get {
				return name_;
			}
			set {
				name_ = TkN.v<string>(value, "value");
			}
		}
		
		public TIg Metadata {
			get {
				return metadata_;
			}
			set {
				metadata_ = value;
			}
		}
		
		public TkP<string, string> Properties {
			get {
				return properties_;
			}
		}
		
		public Tkw<Twr> Options {
			get {
				return options_;
			}
		}
		
		public bool Enabled {
			get {
				return enabled_;
			}
			set {
				enabled_ = value;
			}
		}
		
		public override bool Equals(object other) {
			return Equals(other as TwB);
		}
		
		/// <summary>
		/// Compares fields in number order and returns false at the first difference; object.Equals
		/// on unknown fields treats two nulls as equal.
		/// </summary>
		public bool Equals(TwB other) {
			bool result;
			if (object.ReferenceEquals(other, null)) {
				result = false;
			} else {
				if (object.ReferenceEquals(other, this)) {
					result = true;
				} else {
					if (Name != other.Name) {
						result = false;
					} else {
						if (!object.Equals(Metadata, other.Metadata)) {
							result = false;
						} else {
							if (!Properties.Equals(other.Properties)) {
								result = false;
							} else {
								if (!options_.Equals(other.options_)) {
									result = false;
								} else {
									if (Enabled != other.Enabled) {
										result = false;
									} else {
										result = object.Equals(_unknownFields, other._unknownFields);
									}
								}
							}
						}
					}
				}
			}
			return result;
		}
		
		public override int GetHashCode() {
			int hash = 1;
			if (Name.Length != 0) {
				hash ^= Name.GetHashCode();
			}
			if (metadata_ != null) {
				hash ^= Metadata.GetHashCode();
			}
			hash ^= Properties.GetHashCode();
			hash ^= options_.GetHashCode();
			if (Enabled) {
				hash ^= Enabled.GetHashCode();
			}
			if (_unknownFields != null) {
				hash ^= _unknownFields.GetHashCode();
			}
			return hash;
		}
		
		public override string ToString() {
			return TTg.w(this);
		}
		
		/// <summary>
		/// Tag 10 is field 1 length-delimited, 18 is field 2, and 40 is field 5 as a varint ((5
		/// &lt;&lt; 3) | 0); unknown fields go last.
		/// </summary>
		public void sX(TTB output) {
			if (Name.Length != 0) {
				output.ry(10);
				output.rn(Name);
			}
			if (metadata_ != null) {
				output.ry(18);
				output.rv(Metadata);
			}
			properties_.E(output, _map_properties_codec);
			options_.T(output, _repeated_options_codec);
			if (Enabled) {
				output.ry(40);
				output.rP(Enabled);
			}
			if (_unknownFields != null) {
				_unknownFields.g(output);
			}
		}
		
		/// <summary>
		/// Must match sX: each 1 is a one-byte tag, and Enabled adds 2, which is a tag byte plus
		/// one byte for true.
		/// </summary>
		public int sV() {
			int size = 0;
			if (Name.Length != 0) {
				size += 1 + TTB.o(Name);
			}
			if (metadata_ != null) {
				size += 1 + TTB.c(Metadata);
			}
			size += properties_.I(_map_properties_codec);
			size += options_.I(_repeated_options_codec);
			if (Enabled) {
				size += 2;
			}
			if (_unknownFields != null) {
				size += _unknownFields.r();
			}
			return size;
		}
		
		/// <summary>
		/// Null other is ignored. Name and Enabled are copied only when non-default, so a merge
		/// never clears them. Metadata merges into this instance's own, which is created empty
		/// first if missing.
		/// </summary>
		public void sM(TwB other) {
			if (other == null) {
				return;
			}
			if (other.Name.Length != 0) {
				Name = other.Name;
			}
			if (other.metadata_ != null) {
				if (metadata_ == null) {
					metadata_ = new TIg();
				}
				Metadata.sM(other.Metadata);
			}
			properties_.T(other.properties_);
			options_.b(other.options_);
			if (other.Enabled) {
				Enabled = other.Enabled;
			}
			_unknownFields = Tkk.T(_unknownFields, other._unknownFields);
		}
		
		/// <summary>
		/// Loops until the tag is 0. A repeated Name or Enabled overwrites the earlier value, and a
		/// repeated Metadata is read into the same TIg.
		/// </summary>
		public void sM(TTk input) {
			uint tag;
			while ((tag = input.u()) != 0) {
				switch (tag) {
					case 10: {
						Name = input.Hc();
						break;
					}
					case 18: {
						if (metadata_ == null) {
							metadata_ = new TIg();
						}
						input.x(metadata_);
						break;
					}
					case 26: {
						properties_.g(input, _map_properties_codec);
						break;
					}
					case 34: {
						options_.r(input, _repeated_options_codec);
						break;
					}
					case 40: {
						Enabled = input.Hi();
						break;
					}
					default: {
						_unknownFields = Tkk.n(_unknownFields, input);
						break;
					}
				}
			}
		}
	}
}
