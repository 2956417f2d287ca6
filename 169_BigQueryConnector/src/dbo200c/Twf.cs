/*
 * Holds two strings, FilePath and Password, and a long MaximumInactiveTime, with a Parser, a
 * Descriptor at entry 2 of TAZ's list, and a copy constructor behind sW.
 */
namespace dbo200c {
	
	internal sealed partial class Twf : TTw<Twf>, TTI, System.IEquatable<Twf>, TTv<Twf> {
		
		public override string ToString() {
			return TTg.w(this);
		}
		
		public string FilePath
		{
			get {
				return filePath_;
			}
			
			set {
				filePath_ = TkN.v<string>(value, "value");
			}
		}
		
		public long MaximumInactiveTime
		{
			get {
				return maximumInactiveTime_;
			}
			
			set {
				maximumInactiveTime_ = value;
			}
		}
		
		public string Password
		{
			get {
				return password_;
			}
			
			set {
				password_ = TkN.v<string>(value, "value");
			}
		}
		
		private static readonly TTZ<Twf> _parser;
		
		public static TTZ<Twf> Parser {
			get {
				return _parser;
			}
		}
		
		public static TDk Descriptor {
			get {
				return TAZ.GetDescriptor().y()[2];
			}
		}
		
		private Tkk _unknownFields;
		
		private string filePath_ = "";
		
		private long maximumInactiveTime_;
		
		private string password_ = "";
		
		TDk TTI.r() {
			return Descriptor;
		}
		
		public Twf() {}
		
		/// <summary>
		/// sW relies on this. The two strings start as empty strings, not null, so a copy of a
		/// fresh instance has empty strings too.
		/// </summary>
		public Twf(Twf other) : this() {
			filePath_ = other.filePath_;
			maximumInactiveTime_ = other.maximumInactiveTime_;
			password_ = other.password_;
			_unknownFields = Tkk.x(other._unknownFields);
		}
		
		public Twf sW() {
			return new Twf(this);
		}
		
		public override bool Equals(object other) {
			return Equals(other as Twf);
		}
		
		/// <summary>
		/// Runs before any static member is read, so Parser is set before its first use.
		/// </summary>
		static Twf() {
			_parser = new TTZ<Twf>(() => new Twf());
		}
	}
	
}
