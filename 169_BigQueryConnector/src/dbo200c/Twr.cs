/*
 * Holds one option: descriptive strings, optional TIg metadata, nested TwN, Twf and TAm settings,
 * two TPI arrays, a TJv value, a string map, and one value slot for a TDe, a string or a TPB. The
 * slot is value_ plus optionKindCase_, so setting MessageValue, StringValue or ListValue replaces
 * whichever was set before. TwB keeps these in its Options list.
 */
namespace dbo200c {
	
	internal sealed partial class Twr : TTw<Twr>, TTI, System.IEquatable<Twr>, TTv<Twr> {
		
		/// <summary>
		/// Afterwards MessageValue and ListValue read null and StringValue reads an empty string.
		/// </summary>
		public void ClearKind() {
			optionKindCase_ = yt.None;
			value_ = null;
		}
		
		public override string ToString() {
			return TTg.w(this);
		}
		
		public string Category
		{
			get {
				return category_;
			}
			
			set {
				category_ = TkN.v<string>(value, "value");
			}
		}
		
		public string SubCategory
		{
			get {
				return subCategory_;
			}
			
			set {
				subCategory_ = TkN.v<string>(value, "value");
			}
		}
		
		public string Description
		{
			get {
				return description_;
			}
			
			set {
				description_ = TkN.v<string>(value, "value");
			}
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
		
		public TIg Metadata
		{
			get {
				return metadata_;
			}
			
			set {
				metadata_ = value;
			}
		}
		
		/// <summary>
		/// Reads null unless the case is MessageValue. Setting null clears the case to None, so
		/// StringValue = "a" followed by MessageValue = null leaves StringValue empty.
		/// </summary>
		public TDe MessageValue
		{
			get {
				return optionKindCase_ == yt.MessageValue ? (TDe)value_ : null;
			}
			
			set {
				value_ = value;
				optionKindCase_ = value == null ? yt.None : yt.MessageValue;
			}
		}
		
		/// <summary>
		/// The setter always marks the case StringValue; under another case the getter returns an
		/// empty string, not null.
		/// </summary>
		public string StringValue
		{
			get {
				return optionKindCase_ == yt.StringValue ? (string)value_ : "";
			}
			
			set {
				value_ = TkN.v<string>(value, "value");
				optionKindCase_ = yt.StringValue;
			}
		}
		
		public TPB ListValue
		{
			get {
				return optionKindCase_ == yt.ListValue ? (TPB)value_ : null;
			}
			
			set {
				value_ = value;
				optionKindCase_ = value == null ? yt.None : yt.ListValue;
			}
		}
		
		public TwN Constraints
		{
			get {
				return constraints_;
			}
			
			set {
				constraints_ = value;
			}
		}
		
		public Twf OAuthCacheOptions
		{
			get {
				return oAuthCacheOptions_;
			}
			
			set {
				oAuthCacheOptions_ = value;
			}
		}
		
		public TAm OAuthParams
		{
			get {
				return oAuthParams_;
			}
			
			set {
				oAuthParams_ = value;
			}
		}
		
		public TPI StringArray
		{
			get {
				return stringArray_;
			}
			
			set {
				stringArray_ = value;
			}
		}
		
		public TPI StructArray
		{
			get {
				return structArray_;
			}
			
			set {
				structArray_ = value;
			}
		}
		
		public TJv VisibilityType
		{
			get {
				return visibilityType_;
			}
			
			set {
				visibilityType_ = value;
			}
		}
		
		public TkP<string, string> StringOptions
		{
			get {
				return stringOptions_;
			}
		}
		
		public yt OptionKindCase
		{
			get {
				return optionKindCase_;
			}
		}
		
		private static readonly TTZ<Twr> _parser;
		
		public static TTZ<Twr> Parser {
			get {
				return _parser;
			}
		}
		
		public static TDk Descriptor {
			get {
				return TAZ.GetDescriptor().y()[0];
			}
		}
		
		private Tkk _unknownFields;
		
		private string name_ = "";
		
		private TIg metadata_;
		
		private TPI structArray_;
		
		private TPI stringArray_;
		
		private TJv visibilityType_ = TJv.c;
		
		private string description_ = "";
		
		private TAm oAuthParams_;
		
		private readonly TkP<string, string> stringOptions_ = new TkP<string, string>();
		
		private TwN constraints_;
		
		private string category_ = "";
		
		private string subCategory_ = "";
		
		private Twf oAuthCacheOptions_;
		
		/// <summary>
		/// optionKindCase_ says which cast in the getters is valid.
		/// </summary>
		private object value_;
		
		private yt optionKindCase_ = yt.None;
		
		/// <summary>
		/// Assigned in the static constructor. Tag 90 is field 11 length-delimited ((11 &lt;&lt; 3)
		/// | 2), with the entry key and value under tags 10 and 18.
		/// </summary>
		private static readonly TkP<string, string>.XB _map_stringOptions_codec;
		
		public override bool Equals(object other) {
			return Equals(other as Twr);
		}
		
		/// <summary>
		/// Runs before any static member is read, so Parser and the map codec are set first.
		/// </summary>
		static Twr() {
			_parser = new TTZ<Twr>(() => new Twr());
			_map_stringOptions_codec = new TkP<string, string>.XB(TTD.q(10u), TTD.q(18u), 90u);
		}
		
		public Twr() {}
		
		public Twr sW() {
			return new Twr(this);
		}
	}
	
}
