/*
 * Holds the whole configuration of one HTTP request as mutable fields and leaves the sending to
 * subclasses. Callers fill headers, form fields, query parameters and options through the paired
 * setters. They then call a verb method, which stores the method name (and, in the URL form, the
 * URL), calls the abstract PrepareRequest and returns the abstract ReadHost result. GetBody
 * decides the request content: explicit content text wins, otherwise the form fields are encoded.
 * Flush clears the per-request collections and content so the instance can be reused, while proxy,
 * certificate, timeout and other options stay.
 */
using SapConnector;
using System;

namespace SapConnector {
	abstract class HttpRequestTemplate : IRecordAccess {

		/// <summary>
		/// Action context available to subclasses; nothing in this class reads or assigns it.
		/// </summary>
		protected internal ActionContext Context;

		/// <summary>
		/// The request url.
		/// </summary>
		protected internal string Url  = null;

		/// <summary>
		/// The request header hashtable.
		/// </summary>
		protected internal NameValueStore Headers = new NameValueStore();

		/// <summary>
		/// This is used to cache the request header names.
		/// </summary>
		protected internal string[] HeaderNames = null;

		/// <summary>
		/// Flush resets ParamNames and HeaderNames to null, but leaves ValueNames as it is.
		/// </summary>
		protected internal string[] ParamNames = null;

		protected internal string[] ValueNames = null;

		protected internal string ContentType = null;

		protected internal string Referer = null;

		protected internal string Accept = "";

		protected internal string AcceptCharset = "";

		protected internal string UserAgent = "";

		protected internal string CacheControl = "";

		protected internal string Cookie = null;

		/// <summary>
		/// The keep-alive setting is kept as text, "false" by default, not as a bool.
		/// </summary>
		protected internal string KeepAlive = "false";

		/// <summary>
		/// RetryCount and MaxRedirects both start at -1; here they are only read and written
		/// through SetSize/ReadSize and PutLimit/GetLimit.
		/// </summary>
		protected internal int RetryCount = -1;

		/// <summary>
		/// ProxyUrl, ProxyHost and ProxyUser are written by SetFormat, SetMode and SetStatus, and
		/// read back by ReadFormat, ReadMode and ReadStatus.
		/// </summary>
		protected internal string ProxyUrl = null;

		protected internal string ProxyHost = null;

		protected internal string ProxyUser = null;

		/// <summary>
		/// FormatName is written by SetCode; CompressionMode is written by SetZone and starts as
		/// "auto".
		/// </summary>
		protected internal string FormatName = null;

		protected internal string CompressionMode = "auto";

		/// <summary>
		/// OutputFile is written by PutSection and returned by GetSection.
		/// </summary>
		protected internal string OutputFile = null;

		protected internal int MaxRedirects = -1;

		protected internal string MultipartBoundary = null;

		/// <summary>
		/// CertificatePath is written through PutAlias, and CertificatePassword through PutQuota.
		/// </summary>
		protected internal string CertificatePath = null;

		protected internal string CertificatePassword = null;

		/// <summary>
		/// SetPair adds entries to this store, PutStream replaces the whole store, and Flush swaps
		/// in an empty one.
		/// </summary>
		protected internal NameValueStore QueryParameters = new NameValueStore();

		/// <summary>
		/// This is the socket read time out.
		/// </summary>
		protected internal int Timeout = 60;

		/// <summary>
		/// BaseUrl is only returned by GetMessage; no method in this class assigns it.
		/// </summary>
		protected internal string BaseUrl = null;

		/// <summary>
		/// This is the request content data. This is used when the request content 
		/// is retrieved from local file.
		/// </summary>
		protected internal string RequestUrl = null;

		/// <summary>
		/// DownloadPath is written by PutBody and returned by GetPrefix.
		/// </summary>
		protected internal string DownloadPath = null;

		/// <summary>
		/// This is the request method.
		/// </summary>
		protected internal string HttpMethod = null;

		protected internal string FormFieldName = null;

		protected internal byte[]  RequestBody = null;

		/// <summary>
		/// This indicates if the reponse need to follow to redirect.
		/// </summary>
		protected internal bool FollowRedirects = true;

		/// <summary>
		/// ReadBlock and ReadPart return these same store objects, so a caller that adds entries
		/// changes this request's state.
		/// </summary>
		protected internal NameValueStore QueryTable = new NameValueStore();

		protected internal NameValueStore CookieJar = new NameValueStore();

		protected internal byte[] BodyBytes = new byte[0];

		protected internal byte[] ResponseBytes = new byte[0];

		/// <summary>
		/// Form fields are collected by SetRecord; GetBody encodes them only when no explicit
		/// content text is set.
		/// </summary>
		protected internal NameValueStore FormFields = new NameValueStore();

		protected internal string Authorization = null;

		protected internal byte[] UploadData = null;

		/// <summary>
		/// This is the http protocol version, 1.0 and 1.1.
		/// </summary>
		protected internal string HttpVersion  = "1.1";

		/// <summary>
		/// This is the request content type, it can be "url" and multipart.
		/// </summary>
		protected internal string RequestKind = "URL";

		protected internal string SoapAction = null;

		protected internal bool ValidateCertificates = true;

		/// <summary>
		/// The default charset.
		/// </summary>
		protected internal string EncodingName = "utf-8";

		/// <summary>
		/// ResponseFilePath is written by PutSuffix and returned by GetSuffix.
		/// </summary>
		protected internal string ResponseFilePath = null;

		/// <summary>
		/// Username and Password are returned by ReadTitle and ReadUser and keep their empty
		/// defaults unless assigned elsewhere.
		/// </summary>
		protected internal string Username = "";
		
		protected internal string Password = "";

		protected internal string ProxyScheme = null;

		/// <summary>
		/// The forwarder is supplied through ApplyOptions.
		/// </summary>
		protected internal IHttpForwarder ResponseHandler = null;

		protected internal string AuthType = null;

		/// <summary>
		/// default thread pool size for connection.
		/// </summary>
		protected internal int ThreadCount = 1;

		protected internal string ClientIdentity = null;

		protected internal string ClientCertificate = null;

		protected internal bool IsAsync = false;

		public HttpRequestTemplate() : base(){
		}

		/// <summary>
		/// Joins the entries as name=value pairs with "&amp;" between them. Only the value goes
		/// through HttpUtil.UrlEncode; the name is written as is. A separator is added whenever the
		/// buffer already holds text, so {a: "1", b: "2"} gives "a=1&amp;b=2" in the store's key
		/// order. An empty store gives "".
		/// </summary>
		protected internal string BuildFormBody(NameValueStore values){
			TextBuffer sb = new TextBuffer();
			for(KeyEnumerator keys = values.Keys(); keys.HasMoreElements();){
				string name = (string)keys.NextElement();
				if(sb.Length() > 0){
					sb.Append("&");
				}
				sb.Append(name);
				sb.Append("=");
				sb.Append(HttpUtil.UrlEncode((String)values.Get(name)));
			}

			string retVal = sb.ToString();
			return retVal;
		}

		/// <summary>
		/// SetRecord, SetEntry and SetPair feed the form fields, the headers and the query
		/// parameters, in that order.
		/// </summary>
		public void SetRecord(String name, String value){
			this.FormFields.Put(name, value);
		}

		public void ApplyOptions(IHttpForwarder session) {
			this.ResponseHandler = session;
		}

		public void SetEntry(String name, String value){
			Headers.Put(name, value);
		}

		/// <summary>
		/// Subclass hooks; ReadHost supplies the string that every verb method below returns.
		/// </summary>
		public abstract void SetField(string name, string value);

		public abstract string ReadName();

		public abstract string ReadQuery();

		public abstract int ReadCount();

		public abstract string ReadLabel();

		public abstract string ReadHost();

		public abstract byte[] ReadBytes();

		public abstract System.IO.Stream OpenStream();

		/// <summary>
		/// The verb methods come in pairs: the parameterless form reuses the current Url, and the
		/// string form overwrites Url first. Each sets HttpMethod before calling PrepareRequest, so
		/// the subclass sees the chosen method, and only then reads the result with ReadHost.
		/// </summary>
		public string ReadLine(){
			this.HttpMethod = "get";
			this.PrepareRequest();
			string retVal = this.ReadHost();

			return retVal;
		}

		public string GetText(string url) {
			this.Url = url;
			this.HttpMethod = "get";
			this.PrepareRequest();
			string retVal = this.ReadHost();

			return retVal;
		}

		public string ReadText(){
			this.HttpMethod = "post";
			this.PrepareRequest();
			string retVal = this.ReadHost();

			return retVal;
		}

		public string GetValue(string url) {
			this.Url = url;
			this.HttpMethod = "post";
			this.PrepareRequest();
			string retVal = this.ReadHost();

			return retVal;
		}

		public string ReadAll(){
			this.HttpMethod = "put";
			this.PrepareRequest();
			string retVal = this.ReadHost();

			return retVal;
		}

		public string GetBlob(string url) {
			this.Url = url;
			this.HttpMethod = "put";
			this.PrepareRequest();
			string retVal = this.ReadHost();

			return retVal;
		}

		public string ReadHeader(){
			this.HttpMethod = "delete";
			this.PrepareRequest();
			string retVal = this.ReadHost();

			return retVal;
		}

		public string GetPath(string url){
			this.Url = url;
			this.HttpMethod = "delete";
			this.PrepareRequest();
			string retVal = this.ReadHost();

			return retVal;
		}

		public string ReadFooter(){
			this.HttpMethod = "head";
			this.PrepareRequest();
			string retVal = this.ReadHost();

			return retVal;
		}

		public string GetTag(string url){
			this.Url = url;
			this.HttpMethod = "head";
			this.PrepareRequest();
			string retVal = this.ReadHost();

			return retVal;
		}

		/// <summary>
		/// The "upload" method has only the URL form, and it follows the same set, prepare and read
		/// sequence.
		/// </summary>
		public string GetUser(string url){
			this.Url = url;
			this.HttpMethod = "upload";
			this.PrepareRequest();
			string retVal = this.ReadHost();

			return retVal;
		}

		/// <summary>
		/// Clears the per-request state so the instance can send another request. Url, HttpMethod,
		/// Cookie, CookieJar, Authorization and the connection options are kept.
		/// </summary>
		public void Flush(){
			// New store objects are assigned instead of clearing in place, so stores handed out
			// earlier by ReadFile or GetStream keep their old contents.
			this.Headers = new NameValueStore();
			this.HeaderNames = null;
			this.ParamNames = null;
			this.QueryParameters = new NameValueStore();
			this.RequestUrl = null;
			this.FormFields = new NameValueStore();
		}

		public NameValueStore ReadBlock(){
			NameValueStore retVal = this.QueryTable;

			return retVal;
		}

		public NameValueStore ReadPart(){
			NameValueStore retVal = this.CookieJar;

			return retVal;
		}

		public string ReadTitle(){
			string retVal = this.Username;

			return retVal;
		}

		public string ReadUser(){
			string retVal = this.Password;

			return retVal;
		}

		public string ReadDescription() {
			string retVal = this.HttpVersion;

			return retVal;
		}

		/// <summary>
		/// Normalizes the version: null falls back to "1.1", "1.0" or "1" become "1.0", and "1.1"
		/// stays. Any other text, such as "2", throws TestFailureException and leaves HttpVersion
		/// unchanged.
		/// </summary>
		public void SetDescription(string version) {
			if (version == null){
				this.HttpVersion = "1.1";
			}
			else if (version.Equals("1.0") || version.Equals("1")){
				this.HttpVersion = "1.0";
			}
			else if (version.Equals("1.1")){
				this.HttpVersion = "1.1";
			}
			else{
				throw new TestFailureException("Unknown HTTP Protocol version: " + version);
			}
		}

		public string ReadEncoding(){
			string retVal = this.Url;

			return retVal;
		}

		public void SetEncoding(string url){
			this.Url = url;
		}

		/// <summary>
		/// Keeps the caller's store object itself, so later SetEntry calls write into that store.
		/// </summary>
		public void WriteFile(NameValueStore hashtable){
			this.Headers = hashtable;
		}

		public NameValueStore ReadFile(){
			NameValueStore retVal = this.Headers;

			return retVal;
		}

		public string ReadInfo(){
			string retVal = this.ContentType;

			return retVal;
		}

		public void SetInfo(string reason){
			this.ContentType = reason;
		}

		public string ReadKey(){
			string retVal = this.Referer;

			return retVal;
		}

		public void SetKey(string name){
			this.Referer = name;
		}

		public string ReadExtra(){
			string retVal = this.Accept;

			return retVal;
		}

		public void SetExtra(string name){
			this.Accept = name;
		}

		public string ReadOwner(){
			string retVal = this.Cookie;

			return retVal;
		}

		public void SetOwner(string code){
			this.Cookie = code;
		}

		public void SetSize(int value){
			this.RetryCount = value;
		}

		public int ReadSize(){
			int retVal = this.RetryCount;

			return retVal;
		}

		public void SetFormat(string keepAlive){
			this.ProxyUrl = keepAlive;
		}

		public string ReadFormat(){
			string retVal = this.ProxyUrl;

			return retVal;
		}

		public void SetMode(string status){
			this.ProxyHost = status;
		}

		public string ReadMode(){
			string retVal = this.ProxyHost;

			return retVal;
		}

		public void SetStatus(string contentType){
			this.ProxyUser = contentType;
		}

		public string ReadStatus(){
			string retVal = this.ProxyUser;

			return retVal;
		}

		public void SetCode(string encoding){
			this.FormatName = encoding;
		}

		public string ReadCode(){
			string retVal = this.FormatName;

			return retVal;
		}

		public void SetZone(string value) {
			this.CompressionMode = value;
		}

		public string ReadZone(){
			string retVal = this.CompressionMode;

			return retVal;
		}

		public void PutSection(string id){
			this.OutputFile = id;
		}

		public string GetSection(){
			string retVal = this.OutputFile;

			return retVal;
		}

		public void PutLimit(int max) {
			this.MaxRedirects = max;
		}

		public int GetLimit(){
			int retVal = this.MaxRedirects;

			return retVal;
		}

		public void PutRange(string value){
			this.MultipartBoundary = value;
		}

		public string GetRange(){
			string retVal = this.MultipartBoundary;

			return retVal;
		}

		public void PutAlias(string value){
			this.CertificatePath = value;
		}

		public string GetAlias(){
			string retVal = this.CertificatePath;

			return retVal;
		}

		public string GetQuota(){
			string retVal = this.CertificatePassword;

			return retVal;
		}

		public void PutQuota(string proxyUrl){
			this.CertificatePassword = proxyUrl;
		}

		public NameValueStore GetStream(){
			NameValueStore retVal = this.QueryParameters;

			return retVal;
		}

		public void PutStream(NameValueStore contents){
			this.QueryParameters = contents;
		}

		public void SetPair(String field, String value){
			this.QueryParameters.Put(field, value);
		}

		public int GetLevel(){
			int retVal = this.Timeout;

			return retVal;
		}

		public void PutLevel(int value){
			this.Timeout = value;
		}

		public string GetMessage(){
			string retVal = this.BaseUrl;

			return retVal;
		}

		public string GetSubject(){
			string retVal = this.RequestUrl;

			return retVal;
		}

		/// <summary>
		/// Delegates to PutSubject, so the text goes to RequestUrl, where GetSubject and GetBody
		/// read it.
		/// </summary>
		public void PutMessage(string text){
			this.PutSubject(text);
		}

		/// <summary>
		/// A non-empty RequestUrl is returned as the body. When RequestUrl is null or "" and at
		/// least one form field exists, BuildFormBody encodes the fields. With neither, RequestUrl
		/// comes back as is, null or "".
		/// </summary>
		public string GetBody() {
			string retVal;
			if ((RequestUrl == null || RequestUrl.Equals("")) && FormFields.Count() > 0){
				retVal = this.BuildFormBody(FormFields);
			}
			else{
				retVal = RequestUrl;
			}

			return retVal;
		}

		public void PutSubject(string text){
			if(!HttpUtil.IsNullOrEmpty(text)){
				if(text.StartsWith("file://")){
					RequestUrl = HttpUtil.ReadFile(StringUtil.Substring(text, "file://".Length));
				}
				else{
					RequestUrl = text;
				}
			}
		}

		public void PutBody(string file){
			this.DownloadPath = file;
		}

		public string GetPrefix(){
			string retVal = this.DownloadPath;

			return retVal;
		}

		public bool IsEnabled(){
			bool retVal = this.FollowRedirects;

			return retVal;
		}

		public void SetEnabled(bool status){
			this.FollowRedirects = status;
		}

		public string GetSuffix(){
			string retVal = this.ResponseFilePath;

			return retVal;
		}

		public void PutSuffix(string value){
			this.ResponseFilePath = value;
		}

		protected internal abstract void PrepareRequest();
	}
}
