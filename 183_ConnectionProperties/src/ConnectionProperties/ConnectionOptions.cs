/*
 * Holds the settings and credentials of one connection as private fields behind get and set
 * methods. Every string field starts empty, so a getter returns null only after a setter has
 * stored null. Setters keep their argument as given with no checks, except key data, which goes
 * through StringUtil.T first. The object list and key array are handed out by reference, so
 * whoever holds them shares one instance with these options.
 */
using System.Xml.XPath;

namespace ConnectionProperties {
#pragma warning disable
	internal sealed class ConnectionOptions {
		/// <summary>
		/// Starts as ConfigurableBase.EmptyBytes rather than null.
		/// </summary>
		private byte[] keyData = ConfigurableBase.EmptyBytes;
		private int length = 0;
		private string server = "";
		private string user = "";
		private string realm = "";
		private string nonce = "";
		private string authId = "";
		private string resource = "";
		private string hostName = "";
		private string password = "";
		private string agent = "";
		private string version = "";
		private string locale = "";
		private string proxy = "";
		private string token = "";
		private bool secure = false;
		private string sessionId = "";
		private string cookie = "";
		/// <summary>
		/// Each options object starts with its own new list, which SetStore can replace.
		/// </summary>
		private ObjectList store = new ObjectList();

		/// <summary>
		/// Internal, so only code in this assembly can create options.
		/// </summary>
		internal ConnectionOptions() {
		}

		public string GetSessionId() {
			string value = sessionId;
			return value;
		}

		public void SetSessionId(string value) {
			sessionId = value;
		}

		public string GetCookie() {
			string value = cookie;
			return value;
		}

		public void SetCookie(string value) {
			cookie = value;
		}

		/// <summary>
		/// Returns the stored array itself, so changing its bytes changes these options too.
		/// </summary>
		public byte[] GetKeyData() {
			byte[] value = keyData;
			return value;
		}

		/// <summary>
		/// Stores the result of StringUtil.T, not the argument, so GetKeyData returns whatever that
		/// call produced.
		/// </summary>
		public void SetKeyData(byte[] data) {
			keyData = StringUtil.T(data);
		}

		public string GetServer() {
			string value = server;
			return value;
		}

		public void SetServer(string value) {
			server = value;
		}

		public string GetUser() {
			string value = user;
			return value;
		}

		public void SetUser(string value) {
			user = value;
		}

		/// <summary>
		/// Returns the live list, so items a caller adds or removes are kept in these options.
		/// </summary>
		public ObjectList GetStore() {
			ObjectList value = store;
			return value;
		}

		/// <summary>
		/// Replaces the whole list, and a null argument is stored as is.
		/// </summary>
		public void SetStore(ObjectList value) {
			store = value;
		}

		public string GetRealm() {
			string value = realm;
			return value;
		}

		public void SetRealm(string value) {
			realm = value;
		}

		public string GetNonce() {
			string value = nonce;
			return value;
		}

		public void SetNonce(string value) {
			nonce = value;
		}

		public string GetAuthId() {
			string value = authId;
			return value;
		}

		public void SetAuthId(string value) {
			authId = value;
		}

		public void SetLength(int value) {
			length = value;
		}

		public string GetResource() {
			string value = resource;
			return value;
		}

		public void SetResource(string value) {
			resource = value;
		}

		public string GetHostName() {
			string value = hostName;
			return value;
		}

		public void SetHostName(string value) {
			hostName = value;
		}

		public string GetPassword() {
			string value = password;
			return value;
		}

		public void SetPassword(string value) {
			password = value;
		}

		public string GetAgent() {
			string value = agent;
			return value;
		}

		public void SetAgent(string value) {
			agent = value;
		}

		public string GetVersion() {
			string value = version;
			return value;
		}

		public void SetVersion(string value) {
			version = value;
		}

		public string GetLocale() {
			string value = locale;
			return value;
		}

		public void SetLocale(string value) {
			locale = value;
		}

		public string GetToken() {
			string value = token;
			return value;
		}

		public void SetToken(string value) {
			token = value;
		}

		public void SetProxy(string value) {
			proxy = value;
		}

		/// <summary>
		/// False until SetSecure is called.
		/// </summary>
		public bool IsSecure() {
			bool value = secure;
			return value;
		}

		public void SetSecure(bool value) {
			secure = value;
		}
	}
}
