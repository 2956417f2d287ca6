/*
 * Fronts a ZipEngine: the constructor creates it and applies defaults, scalar options forward to
 * engine getters and setters, and each action method forwards to exactly one engine call. Three
 * engine collections, returned by yC(), yp() and yo(), hold PgpKey items that the First, Second
 * and Third accessor sets reach by position with identical logic, and yG() holds AttachmentItem
 * entries reached by the Fourth accessors. Setters, actions and the key-text getters rethrow
 * EdiException as ClientException; other getters pass exceptions through. Entry, warning,
 * progress, load, failure, removal and size notices go to an optional listener.
 */
using Archiving;
using System;
using System.IO;
using System.Web;

#pragma warning disable 1591
#pragma warning disable 1572
#pragma warning disable 0168
#pragma warning disable 0252
#pragma warning disable 0618

namespace Archiving {
	internal class ZipArchive : ArchiveBase ,IDisposable {
	public ZipArchive():this(null){		}
	/// <summary>
	/// Chains with a null owner, which the main constructor replaces with this, so the engine is
	/// owned by this instance.
	/// </summary>
	public ZipArchive(ArchiveListener eventListener):this(eventListener,null){		}
	/// <summary>
	/// Null after Dispose; any later member that uses it throws NullReferenceException, though the
	/// Report methods keep working.
	/// </summary>
	private ZipEngine native_object;
	private ArchiveListener listener;

	public ZipArchive(ArchiveListener eventListener,object owner) {

		listener = eventListener;
		try 
		{
			native_object = new ZipEngine(this,(owner==null)?this:owner);
			// Each default goes through the engine setter its public counterpart uses: V for
			// SetEnabled, O for SetLevel, n(bool) for SetSealed, H for SetMethod, X for
			// SetStreaming, K for SetCipher, nd for SetPassword, nV for SetKey, ni for SetComment,
			// nn for SetSalt, t for SetCompactMode and nl for SetHashName. A new archive is thus
			// disabled, at level 0, unsealed, not streaming and not compact, with method "zip",
			// cipher "AES128", hash "SHA256" and an empty password, key, comment and salt.
			native_object.V(false);
			native_object.O(0);
			native_object.n(false);
			native_object.H("zip");
			native_object.X(false);
			native_object.K("AES128");
			native_object.nd("");
			native_object.nV(new byte[] { });
			native_object.ni("");
			native_object.nn(new byte[] { });
			native_object.t(false);
			native_object.nl("SHA256");
		}
		catch (EdiException e)    {    }

	}

	#region IDisposable Members

	/// <summary>
	/// Clearing the field after disposing makes a second Dispose call do nothing.
	/// </summary>
	public  void Dispose() {
		if (native_object!=null) {
			native_object.Dispose();
			native_object =null;
		}
	}

	#endregion

		public virtual bool IsEnabled() {
			bool retVal=native_object.r();
			return retVal;
		}

		public virtual void SetEnabled(bool enabled) {
			try 
			{
				native_object.V(enabled);
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		public virtual int GetLevel() {
			int retVal=native_object.yr();
			return retVal;
		}

		/// <summary>
		/// level goes to O without any range check in this class; the constructor starts it at 0.
		/// </summary>
		public virtual void SetLevel(int level) {
			try 
			{
				native_object.O(level);
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		public virtual bool IsSealed() {
			bool retVal=native_object.y();
			return retVal;
		}

		public virtual void SetSealed(bool sealedFlag) {
			try 
			{
				native_object.n(sealedFlag);
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// Reads the engine's parameterless n(); the n(bool) overload is the one SetSealed calls.
		/// </summary>
		public virtual string GetMethod() {
			string retVal=native_object.n();
			return retVal;
		}

		public virtual void SetMethod(string method) {
			try 
			{
				native_object.H(method);
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		public virtual bool IsStreaming() {
			bool retVal=native_object.G();
			return retVal;
		}

		public virtual void SetStreaming(bool streaming) {
			try 
			{
				native_object.X(streaming);
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// Reads the parameterless V(), a different overload from the V(bool) that SetEnabled
		/// calls.
		/// </summary>
		public virtual string GetCipher() {
			string retVal=native_object.V();
			return retVal;
		}

		public virtual void SetCipher(string cipher) {
			try 
			{
				native_object.K(cipher);
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// Getters and setters in this class call different engine members, here yW() to read and
		/// nd to write, so a change to one side needs the matching member on the other.
		/// </summary>
		public virtual string GetPassword() {
			string retVal=native_object.yW();
			return retVal;
		}

		public virtual void SetPassword(string pass) {
			try 
			{
				native_object.nd(pass);
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		public virtual byte[] GetKey() {
			byte[] retVal=native_object.yT();
			return retVal;
		}

		public virtual void SetKey(byte[] key) {
			try 
			{
				native_object.nV(key);
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// ByteConverter.BQ picks the bytes from key using start and len, and its result is stored
		/// as the key; SetSaltRange works the same way with nn.
		/// </summary>
		public virtual void SetKeyRange(byte[] key,int start,int len) {
			try 
			{
				native_object.nV(ByteConverter.BQ(key,start,len));
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// The string becomes bytes through TextCodec2.V with the engine's ov() value; SetSaltText
		/// does the same before calling nn.
		/// </summary>
		public virtual void SetKeyText(string key) {
			try 
			{
				native_object.nV(TextCodec2.V(key,native_object.ov()));
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// Every First accessor calls yC() again, indexes it with pos and casts the element to
		/// PgpKey. No range check happens here, and an element that is not a PgpKey fails the cast
		/// with InvalidCastException; the plain getters do not wrap either failure in
		/// ClientException.
		/// </summary>
		public virtual string GetFirstName(int pos) {
			string retVal=((PgpKey)native_object.yC()[pos]).GetKeyFingerprint();
			return retVal;
		}

		public virtual string GetFirstTitle(int pos) {
			string retVal=((PgpKey)native_object.yC()[pos]).ExportKey();
			return retVal;
		}

		public virtual byte[] GetFirstRaw(int pos) {
			byte[] retVal=((PgpKey)native_object.yC()[pos]).ExportKeyBytes();
			return retVal;
		}

		/// <summary>
		/// Alone among the First getters it wraps EdiException, because TextCodec2.n converts
		/// ExportKeyBytes() with the engine's ov() value inside the try; GetFirstRaw returns the
		/// same bytes unconverted.
		/// </summary>
		public virtual string GetFirstText(int pos) {
			try 
			{
				string retVal=TextCodec2.n(((PgpKey)native_object.yC()[pos]).ExportKeyBytes(),native_object.ov());
				return retVal;
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// A non-null bin is cloned before loading, so later edits to the caller's array cannot
		/// reach the key; null is passed through as null.
		/// </summary>
		public virtual void SetFirstRaw(int pos,byte[] bin ) {
			try 
			{
				((PgpKey)native_object.yC()[pos]).LoadFromByteArray((bin==null)?null:(byte[])bin.Clone());
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// Loads whatever ByteConverter.BQ returns for bin, start and len, with no extra Clone.
		/// </summary>
		public virtual void SetFirstRawRange(int pos,byte[] bin,int start,int len ) {
			try 
			{
				((PgpKey)native_object.yC()[pos]).LoadFromByteArray(ByteConverter.BQ(bin,start,len));
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// Converts with ByteConverter.sQ alone; unlike GetFirstText and the key and salt text
		/// setters, no ov() value is passed.
		/// </summary>
		public virtual void SetFirstText(int pos,string str ) {
			try 
			{
				((PgpKey)native_object.yC()[pos]).LoadFromByteArray(ByteConverter.sQ(str));
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		public virtual string GetFirstSummary(int pos) {
			string retVal=((PgpKey)native_object.yC()[pos]).ExportKeyBlock();
			return retVal;
		}

		public virtual string GetFirstNote(int pos) {
			string retVal=((PgpKey)native_object.yC()[pos]).ExportKeyPackets();
			return retVal;
		}

		public virtual string GetFirstLabel(int pos) {
			string retVal=((PgpKey)native_object.yC()[pos]).ExportCertificate();
			return retVal;
		}

		public virtual string GetFirstTag(int pos) {
			string retVal=((PgpKey)native_object.yC()[pos]).ExportUserIdBlock();
			return retVal;
		}

		/// <summary>
		/// Reads GetUserId(); SetFirstNote is the member that calls SetUserId on the same key.
		/// </summary>
		public virtual string GetFirstKind(int pos) {
			string retVal=((PgpKey)native_object.yC()[pos]).GetUserId();
			return retVal;
		}

		public virtual void SetFirstNote(int pos,string note) {
			try 
			{
				((PgpKey)native_object.yC()[pos]).SetUserId(note);
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		public virtual string GetFirstStamp(int pos) {
			string retVal=((PgpKey)native_object.yC()[pos]).ExportPublicKeyString();
			return retVal;
		}

		public virtual string GetFirstOwner(int pos) {
			string retVal=((PgpKey)native_object.yC()[pos]).GetKeyName();
			return retVal;
		}

		public virtual int GetFirstSize(int pos) {
			int retVal=((PgpKey)native_object.yC()[pos]).GetKeyStrength();
			return retVal;
		}

		public virtual bool IsFirstHidden(int pos) {
			bool retVal=((PgpKey)native_object.yC()[pos]).IsEncryptionCapable();
			return retVal;
		}

		public virtual string GetFirstPath(int pos) {
			string retVal=((PgpKey)native_object.yC()[pos]).ExportSecretKeyString();
			return retVal;
		}

		public virtual bool IsFirstLocked(int pos) {
			bool retVal=((PgpKey)native_object.yC()[pos]).HasSecretKey();
			return retVal;
		}

		public virtual string GetFirstComment(int pos) {
			string retVal=((PgpKey)native_object.yC()[pos]).ExportKeyWithTag();
			return retVal;
		}

		public virtual int GetFirstIndex(int pos) {
			int retVal=((PgpKey)native_object.yC()[pos]).GetSecretKeyBits();
			return retVal;
		}

		public virtual string GetFirstSource(int pos) {
			string retVal=((PgpKey)native_object.yC()[pos]).ExportSubkeyBlock();
			return retVal;
		}

		/// <summary>
		/// Calls SelectUserId(tag) on the key, while GetFirstSummary reads ExportKeyBlock(), so
		/// this pair use different key members.
		/// </summary>
		public virtual void SetFirstSummary(int pos,string tag ) {
			try 
			{
				((PgpKey)native_object.yC()[pos]).SelectUserId(tag);
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// The Fourth accessors index the yG() collection and cast to AttachmentItem: text is read
		/// with G() and written with A(), the caption read with r() and written with b(); pos gets
		/// no range check.
		/// </summary>
		public virtual string GetFourthText(int pos) {
			string retVal=((AttachmentItem)native_object.yG()[pos]).G();
			return retVal;
		}

		/// <summary>
		/// Writes through A(text) on the attachment at pos; any EdiException becomes
		/// ClientException, whereas GetFourthText lets exceptions through.
		/// </summary>
		public virtual void SetFourthText(int pos,string text ) {
			try 
			{
				((AttachmentItem)native_object.yG()[pos]).A(text);
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		public virtual string GetFourthCaption(int pos) {
			string retVal=((AttachmentItem)native_object.yG()[pos]).r();
			return retVal;
		}

		public virtual void SetFourthCaption(int pos,string caption ) {
			try 
			{
				((AttachmentItem)native_object.yG()[pos]).b(caption);
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		public virtual string GetComment() {
			string retVal=native_object.yh();
			return retVal;
		}

		public virtual void SetComment(string comment) {
			try 
			{
				native_object.ni(comment);
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// Reads yk(); SetSalt, SetSaltRange and SetSaltText all write through nn.
		/// </summary>
		public virtual byte[] GetSalt() {
			byte[] retVal=native_object.yk();
			return retVal;
		}

		public virtual void SetSalt(byte[] salt) {
			try 
			{
				native_object.nn(salt);
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		public virtual void SetSaltRange(byte[] salt,int start,int len ) {
			try 
			{
				native_object.nn(ByteConverter.BQ(salt,start,len));
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		public virtual void SetSaltText(string salt) {
			try 
			{
				native_object.nn(TextCodec2.V(salt,native_object.ov()));
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// Reads Z(); SetCompactMode writes through t, which the constructor calls with false.
		/// </summary>
		public virtual bool IsCompactMode() {
			bool retVal=native_object.Z();
			return retVal;
		}

		public virtual void SetCompactMode(bool compact) {
			try 
			{
				native_object.t(compact);
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// The Second accessors repeat the First ones member for member over the yp() collection,
		/// with the same PgpKey cast, no range check and unwrapped getter exceptions.
		/// </summary>
		public virtual string GetSecondName(int pos) {
			string retVal=((PgpKey)native_object.yp()[pos]).GetKeyFingerprint();
			return retVal;
		}

		public virtual string GetSecondTitle(int pos) {
			string retVal=((PgpKey)native_object.yp()[pos]).ExportKey();
			return retVal;
		}

		public virtual byte[] GetSecondRaw(int pos) {
			byte[] retVal=((PgpKey)native_object.yp()[pos]).ExportKeyBytes();
			return retVal;
		}

		/// <summary>
		/// Wraps EdiException like GetFirstText, since the TextCodec2.n conversion with ov() runs
		/// inside the try.
		/// </summary>
		public virtual string GetSecondText(int pos) {
			try 
			{
				string retVal=TextCodec2.n(((PgpKey)native_object.yp()[pos]).ExportKeyBytes(),native_object.ov());
				return retVal;
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// Clones a non-null bin before loading so later edits to the caller's array do not reach
		/// the key; null passes through.
		/// </summary>
		public virtual void SetSecondRaw(int pos,byte[] bin ) {
			try 
			{
				((PgpKey)native_object.yp()[pos]).LoadFromByteArray((bin==null)?null:(byte[])bin.Clone());
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		public virtual void SetSecondRawRange(int pos,byte[] bin,int start,int len ) {
			try 
			{
				((PgpKey)native_object.yp()[pos]).LoadFromByteArray(ByteConverter.BQ(bin,start,len));
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// Uses ByteConverter.sQ without the engine's ov() value, as SetFirstText does.
		/// </summary>
		public virtual void SetSecondText(int pos,string str ) {
			try 
			{
				((PgpKey)native_object.yp()[pos]).LoadFromByteArray(ByteConverter.sQ(str));
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		public virtual string GetSecondSummary(int pos) {
			string retVal=((PgpKey)native_object.yp()[pos]).ExportKeyBlock();
			return retVal;
		}

		public virtual string GetSecondNote(int pos) {
			string retVal=((PgpKey)native_object.yp()[pos]).ExportKeyPackets();
			return retVal;
		}

		public virtual string GetSecondLabel(int pos) {
			string retVal=((PgpKey)native_object.yp()[pos]).ExportCertificate();
			return retVal;
		}

		public virtual string GetSecondTag(int pos) {
			string retVal=((PgpKey)native_object.yp()[pos]).ExportUserIdBlock();
			return retVal;
		}

		public virtual string GetSecondKind(int pos) {
			string retVal=((PgpKey)native_object.yp()[pos]).GetUserId();
			return retVal;
		}

		public virtual void SetSecondNote(int pos,string note) {
			try 
			{
				((PgpKey)native_object.yp()[pos]).SetUserId(note);
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		public virtual string GetSecondStamp(int pos) {
			string retVal=((PgpKey)native_object.yp()[pos]).ExportPublicKeyString();
			return retVal;
		}

		public virtual string GetSecondOwner(int pos) {
			string retVal=((PgpKey)native_object.yp()[pos]).GetKeyName();
			return retVal;
		}

		public virtual int GetSecondSize(int pos) {
			int retVal=((PgpKey)native_object.yp()[pos]).GetKeyStrength();
			return retVal;
		}

		public virtual bool IsSecondHidden(int pos) {
			bool retVal=((PgpKey)native_object.yp()[pos]).IsEncryptionCapable();
			return retVal;
		}

		public virtual string GetSecondPath(int pos) {
			string retVal=((PgpKey)native_object.yp()[pos]).ExportSecretKeyString();
			return retVal;
		}

		public virtual bool IsSecondLocked(int pos) {
			bool retVal=((PgpKey)native_object.yp()[pos]).HasSecretKey();
			return retVal;
		}

		public virtual string GetSecondComment(int pos) {
			string retVal=((PgpKey)native_object.yp()[pos]).ExportKeyWithTag();
			return retVal;
		}

		public virtual int GetSecondIndex(int pos) {
			int retVal=((PgpKey)native_object.yp()[pos]).GetSecretKeyBits();
			return retVal;
		}

		public virtual string GetSecondSource(int pos) {
			string retVal=((PgpKey)native_object.yp()[pos]).ExportSubkeyBlock();
			return retVal;
		}

		public virtual void SetSecondSummary(int pos,string tag ) {
			try 
			{
				((PgpKey)native_object.yp()[pos]).SelectUserId(tag);
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// The Third accessors repeat the First set over yo(), with the same casts, lack of range
		/// checks and wrapping rules.
		/// </summary>
		public virtual string GetThirdName(int pos) {
			string retVal=((PgpKey)native_object.yo()[pos]).GetKeyFingerprint();
			return retVal;
		}

		public virtual string GetThirdTitle(int pos) {
			string retVal=((PgpKey)native_object.yo()[pos]).ExportKey();
			return retVal;
		}

		public virtual byte[] GetThirdRaw(int pos) {
			byte[] retVal=((PgpKey)native_object.yo()[pos]).ExportKeyBytes();
			return retVal;
		}

		/// <summary>
		/// Wraps EdiException because the TextCodec2.n conversion using ov() runs inside the try.
		/// </summary>
		public virtual string GetThirdText(int pos) {
			try 
			{
				string retVal=TextCodec2.n(((PgpKey)native_object.yo()[pos]).ExportKeyBytes(),native_object.ov());
				return retVal;
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// Clones a non-null bin before loading, so the caller's array stays separate from what the
		/// key receives.
		/// </summary>
		public virtual void SetThirdRaw(int pos,byte[] bin ) {
			try 
			{
				((PgpKey)native_object.yo()[pos]).LoadFromByteArray((bin==null)?null:(byte[])bin.Clone());
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		public virtual void SetThirdRawRange(int pos,byte[] bin,int start,int len ) {
			try 
			{
				((PgpKey)native_object.yo()[pos]).LoadFromByteArray(ByteConverter.BQ(bin,start,len));
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// ByteConverter.sQ converts the text without ov(), matching SetFirstText and
		/// SetSecondText.
		/// </summary>
		public virtual void SetThirdText(int pos,string str ) {
			try 
			{
				((PgpKey)native_object.yo()[pos]).LoadFromByteArray(ByteConverter.sQ(str));
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		public virtual string GetThirdSummary(int pos) {
			string retVal=((PgpKey)native_object.yo()[pos]).ExportKeyBlock();
			return retVal;
		}

		public virtual string GetThirdNote(int pos) {
			string retVal=((PgpKey)native_object.yo()[pos]).ExportKeyPackets();
			return retVal;
		}

		public virtual string GetThirdLabel(int pos) {
			string retVal=((PgpKey)native_object.yo()[pos]).ExportCertificate();
			return retVal;
		}

		public virtual string GetThirdTag(int pos) {
			string retVal=((PgpKey)native_object.yo()[pos]).ExportUserIdBlock();
			return retVal;
		}

		public virtual string GetThirdKind(int pos) {
			string retVal=((PgpKey)native_object.yo()[pos]).GetUserId();
			return retVal;
		}

		public virtual void SetThirdNote(int pos,string note) {
			try 
			{
				((PgpKey)native_object.yo()[pos]).SetUserId(note);
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		public virtual string GetThirdStamp(int pos) {
			string retVal=((PgpKey)native_object.yo()[pos]).ExportPublicKeyString();
			return retVal;
		}

		public virtual string GetThirdOwner(int pos) {
			string retVal=((PgpKey)native_object.yo()[pos]).GetKeyName();
			return retVal;
		}

		public virtual int GetThirdSize(int pos) {
			int retVal=((PgpKey)native_object.yo()[pos]).GetKeyStrength();
			return retVal;
		}

		public virtual bool IsThirdHidden(int pos) {
			bool retVal=((PgpKey)native_object.yo()[pos]).IsEncryptionCapable();
			return retVal;
		}

		public virtual string GetThirdPath(int pos) {
			string retVal=((PgpKey)native_object.yo()[pos]).ExportSecretKeyString();
			return retVal;
		}

		public virtual bool IsThirdLocked(int pos) {
			bool retVal=((PgpKey)native_object.yo()[pos]).HasSecretKey();
			return retVal;
		}

		public virtual string GetThirdComment(int pos) {
			string retVal=((PgpKey)native_object.yo()[pos]).ExportKeyWithTag();
			return retVal;
		}

		public virtual int GetThirdIndex(int pos) {
			int retVal=((PgpKey)native_object.yo()[pos]).GetSecretKeyBits();
			return retVal;
		}

		public virtual string GetThirdSource(int pos) {
			string retVal=((PgpKey)native_object.yo()[pos]).ExportSubkeyBlock();
			return retVal;
		}

		public virtual void SetThirdSummary(int pos,string tag ) {
			try 
			{
				((PgpKey)native_object.yo()[pos]).SelectUserId(tag);
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// Read-only here: ym() supplies the value and this class has no setter for it.
		/// </summary>
		public virtual string GetTempPath() {
			string retVal=native_object.ym();
			return retVal;
		}

		/// <summary>
		/// Write-only here: nl stores the name, which the constructor first sets to "SHA256", and
		/// this class offers no getter.
		/// </summary>
		public virtual void SetHashName(string hash) {
			try 
			{
				native_object.nl(hash);
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// Forwards utf to the engine's ddB and returns its result; the same call backs
		/// TransformText in KeyDerivationSettings and TransformCipherText in CipherSettings.
		/// </summary>
		public virtual string TransformText(string utf) {
			try 
			{
				return native_object.ddB(utf);
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// Forwards to yQ; like every action below it calls one engine member and converts
		/// EdiException to ClientException, and this class itself enforces no call order between
		/// them.
		/// </summary>
		public virtual void StartWriting() {
			try 
			{
				native_object.yQ();
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		public virtual void FinishWriting() {
			try 
			{
				native_object.yu();
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		public virtual void FlushBuffer() {
			try 
			{
				native_object.yB();
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// Calls yd on the engine; this class does not re-apply the defaults its constructor set.
		/// </summary>
		public virtual void ResetState() {
			try 
			{
				native_object.yd();
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		public virtual void ReadHeader() {
			try 
			{
				native_object.yZ();
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		public virtual void WriteTrailer() {
			try 
			{
				native_object.yf();
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// The Stream must be a NativeStream; anything else fails the cast with
		/// InvalidCastException, which is not converted to ClientException. WriteToStream has the
		/// same rule.
		/// </summary>
		public virtual void ReadFromStream(Stream str) {
			try 
			{
				native_object.nU((NativeStream)str);
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		public virtual void WriteToStream(Stream str) {
			try 
			{
				native_object.nK((NativeStream)str);
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		public virtual void CloseArchive() {
			try 
			{
				native_object.yI();
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		public virtual void ValidateArchive() {
			try 
			{
				native_object.yl();
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		public virtual void CommitArchive() {
			try 
			{
				native_object.yV();
			}
			catch (EdiException e)	{
				throw new ClientException(e);
			}
		}

		/// <summary>
		/// Each Report method forwards its arguments to one listener member and does nothing when
		/// no listener was supplied.
		/// </summary>
		public virtual void ReportEntry(int code, string text)
		{
			if(listener!=null) {
				listener.g(code, text);
			}
		}
		/// <summary>
		/// values is the same array the caller passed, so the listener sees and can change its
		/// contents.
		/// </summary>
		public virtual void ReportWarning(string name, string text, string[] values)
		{
			if(listener!=null) {
				listener.O(name, text, values);
			}
		}
		/// <summary>
		/// The cancel array is handed over by reference, so an element the listener sets is visible
		/// to the caller once this returns; with no listener the array is left untouched.
		/// </summary>
		public virtual void ReportProgress(long position, int current, int total, bool[] cancel)
		{
			if(listener!=null) {
				listener.s(position, current, total, cancel);
			}
		}
		public virtual void ReportLoaded(string name, string path)
		{
			if(listener!=null) {
				listener.L(name, path);
			}
		}
		public virtual void ReportFailed(string name, string path, string reason)
		{
			if(listener!=null) {
				listener.q(name, path, reason);
			}
		}
		public virtual void ReportRemoved(string name)
		{
			if(listener!=null) {
				listener.m(name);
			}
		}
		public virtual void ReportSized(string name, int size)
		{
			if(listener!=null) {
				listener.Q(name, size);
			}
		}


	}
}
