/*
 * Holds a flat record of settings: seven strings, three longs, an int, three booleans and one
 * nested TDc, with a static Parser that builds empty instances and a Descriptor taken from TAq.
 * Instances start empty, are filled through the property setters and are duplicated with sW, which
 * runs the copy constructor. Strings start as empty strings, numbers at zero and booleans at
 * false, while OAuthParams and _unknownFields start null. Twr holds one of these in its own
 * OAuthParams property.
 */
namespace dbo200c {
	
	internal sealed partial class TAm : TTw<TAm>, TTI, System.IEquatable<TAm>, TTv<TAm> {
		
		/// <summary>
		/// Runs before any static member is first used, so Parser is set before it is read; the
		/// factory it gives TTZ builds each TAm through the parameterless constructor.
		/// </summary>
		static TAm() {
			_parser = new TTZ<TAm>(() => new TAm());
		}
		
		public override string ToString() {
			return TTg.w(this);
		}
		
		public TAm() {}
		
		/// <summary>
		/// Copies every field of other. Sharing the strings is harmless because .NET strings are
		/// immutable. OAuthParams goes through the TDc's sW only when present, so a null source
		/// stays null.
		/// </summary>
		public TAm(TAm other) : this() {
			scope_ = other.scope_;
			redirectUri_ = other.redirectUri_;
			accessDuration_ = other.accessDuration_;
			approvalPromptTimeout_ = other.approvalPromptTimeout_;
			connectionTimeout_ = other.connectionTimeout_;
			oAuthVariables_ = other.oAuthVariables_;
			autoDiscoveryVariables_ = other.autoDiscoveryVariables_;
			appSettings_ = other.appSettings_;
			oAuthAuthorizationUrl_ = other.oAuthAuthorizationUrl_;
			OAuthParams = other.oAuthParams_ != null ? other.OAuthParams.sW() : null;
			interactive_ = other.interactive_;
			useWebProxy_ = other.useWebProxy_;
			azureCloud_ = other.azureCloud_;
			cacheExpiration_ = other.cacheExpiration_;
			refreshToken_ = other.refreshToken_;
			_unknownFields = Tkk.x(other._unknownFields);
		}
		
		/// <summary>
		/// Reassigning a property on the returned instance leaves this one unchanged.
		/// </summary>
		public TAm sW() {
			return new TAm(this);
		}
		
		public string Scope
		{
			get {
				return scope_;
			}
			
			set {
				scope_ = TkN.v<string>(value, "value");
			}
		}
		
		public string RedirectUri
		{
			get {
				return redirectUri_;
			}
			
			set {
				redirectUri_ = TkN.v<string>(value, "value");
			}
		}
		
		/// <summary>
		/// Like the other numeric and boolean setters here, this stores any value unchecked, so
		/// negative or zero values are kept as given.
		/// </summary>
		public long AccessDuration
		{
			get {
				return accessDuration_;
			}
			
			set {
				accessDuration_ = value;
			}
		}
		
		public int ApprovalPromptTimeout
		{
			get {
				return approvalPromptTimeout_;
			}
			
			set {
				approvalPromptTimeout_ = value;
			}
		}
		
		public long ConnectionTimeout
		{
			get {
				return connectionTimeout_;
			}
			
			set {
				connectionTimeout_ = value;
			}
		}
		
		public string OAuthVariables
		{
			get {
				return oAuthVariables_;
			}
			
			set {
				oAuthVariables_ = TkN.v<string>(value, "value");
			}
		}
		
		public string AutoDiscoveryVariables
		{
			get {
				return autoDiscoveryVariables_;
			}
			
			set {
				autoDiscoveryVariables_ = TkN.v<string>(value, "value");
			}
		}
		
		public string AppSettings
		{
			get {
				return appSettings_;
			}
			
			set {
				appSettings_ = TkN.v<string>(value, "value");
			}
		}
		
		public string OAuthAuthorizationUrl
		{
			get {
				return oAuthAuthorizationUrl_;
			}
			
			set {
				oAuthAuthorizationUrl_ = TkN.v<string>(value, "value");
			}
		}
		
		public TDc OAuthParams
		{
			get {
				return oAuthParams_;
			}
			
			set {
				oAuthParams_ = value;
			}
		}
		
		public bool Interactive
		{
			get {
				return interactive_;
			}
			
			set {
				interactive_ = value;
			}
		}
		
		public bool UseWebProxy
		{
			get {
				return useWebProxy_;
			}
			
			set {
				useWebProxy_ = value;
			}
		}
		
		public bool AzureCloud
		{
			get {
				return azureCloud_;
			}
			
			set {
				azureCloud_ = value;
			}
		}
		
		public long CacheExpiration
		{
			get {
				return cacheExpiration_;
			}
			
			set {
				cacheExpiration_ = value;
			}
		}
		
		public string RefreshToken
		{
			get {
				return refreshToken_;
			}
			
			set {
				refreshToken_ = TkN.v<string>(value, "value");
			}
		}
		
		private static readonly TTZ<TAm> _parser;
		
		public static TTZ<TAm> Parser {
			get {
				return _parser;
			}
		}
		
		/// <summary>
		/// Read on every access rather than cached; this message is entry 0 of the TAq.J().y()
		/// result.
		/// </summary>
		public static TDk Descriptor {
			get {
				return TAq.J().y()[0];
			}
		}
		
		private Tkk _unknownFields;
		
		private string scope_ = "";
		
		private string redirectUri_ = "";
		
		private long accessDuration_;
		
		private int approvalPromptTimeout_;
		
		private long connectionTimeout_;
		
		private string oAuthVariables_ = "";
		
		private string autoDiscoveryVariables_ = "";
		
		private string appSettings_ = "";
		
		private string oAuthAuthorizationUrl_ = "";
		
		private TDc oAuthParams_;
		
		private bool interactive_;
		
		private bool useWebProxy_;
		
		private bool azureCloud_;
		
		private long cacheExpiration_;
		
		private string refreshToken_ = "";
		
		public override bool Equals(object other) {
			return Equals(other as TAm);
		}
	}
	
}
