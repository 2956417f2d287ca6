/*
 * Wraps one As3Sender in flat accessor methods, so callers can read and set its settings, its
 * indexed payloads and headers, and several KeyMaterial slots without walking the sender's object
 * graph. Setters and actions run inside a try that rethrows any EdiException as a ClientException,
 * while most plain getters call straight through unwrapped. Integer codes for store type, proxy
 * type, compression, file mode and auth policy also get name forms, built from nested comparisons,
 * and most of them can be set by name as well. The sender is told to report back to this object,
 * and each listener callback forwards to the SessionHost given at construction, or is dropped when
 * there is none. Dispose releases the sender, after which every member that reaches the sender
 * fails on the null field.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;

namespace Archiving
{
	/// <summary>
	/// Holds no state of its own besides the sender and the host. Every value lives in the sender
	/// or in objects the sender hands out, so two methods that reach the same sender member share
	/// one value even when their own names differ.
	/// </summary>
	internal class SessionFacade : ISenderListener, ISecureClient, IDisposable

	{
		/// <summary>
		/// The single backing object. It is created in the constructor, cleared by Dispose, and
		/// dereferenced with no null check by every accessor and action below.
		/// </summary>
		private As3Sender sender = null;

		/// <summary>
		/// Receives forwarded callbacks. It may be null, in which case each On method returns
		/// without doing anything; it is assigned only in the constructor.
		/// </summary>
		private SessionHost host = null;

		/// <summary>
		/// Builds a facade with no host, so every callback the sender raises is dropped.
		/// </summary>
		public SessionFacade() : this(null)
		{
		}
		
		/// <summary>
		/// Chains with a null owner, which makes the facade itself the owner handed to the sender.
		/// </summary>
		public SessionFacade(SessionHost sessionHost) : this(sessionHost, null)
		{
		}
		
		/// <summary>
		/// Creates the sender and gives it a fixed set of starting values. The host is stored first
		/// and the sender created second, so the order of the two steps matters for callbacks.
		/// </summary>
		public SessionFacade(SessionHost sessionHost, object owner)
		{
			// Assigned before the sender exists, so any callback the As3Sender constructor raises
			// through this listener already finds the host.
			host = sessionHost;
			// If any call in this block throws EdiException, the calls after it are skipped and
			// the exception is discarded, so construction still succeeds. If the As3Sender
			// constructor itself throws, sender stays null and every later accessor fails with
			// NullReferenceException.
			try
			{
				// The facade is always passed as the listener; the second argument is the caller's
				// owner, or the facade again when owner is null.
				sender = new As3Sender(this, (owner == null) ? this : owner);
				// The calls that follow seed the sender. Several are read back through differently
				// named getters below: the 3 given to SetBufferSize reads back through
				// GetAuthPolicyName as NONE, and the 0 given to SetFileMode reads back through
				// GetFileModeName as AUTOMATIC.
				sender.SetHeaderValue("1.0");
				((NativeSession)sender).SetAuthMethod("");
				sender.SetFileName("");
				// SetConnected is the member SetLogging writes, and IsConnected is the one
				// IsCompressionEnabled reads, so a fresh facade starts with that flag set to true.
				sender.SetConnected(true);
				sender.SetCredential("");
				sender.SetLocalPath("");
				sender.SetHostName("");
				// A zero-length array is passed here rather than null; SetSessionBytes later
				// replaces it.
				sender.SetSessionBytes(new byte[0]);
				sender.SetSessionId("");
				sender.SetFileMode(0);
				// Starts the auth policy code at 3, the value GetAuthPolicyName maps to NONE.
				sender.SetBufferSize(3);
				// 60 is the starting value of the member SetKeepAliveInterval writes through
				// SetTimeout.
				sender.SetTimeout(60);
				sender.SetAuthentication("");
			}
			catch (EdiException)
			{
			}
		}
		
		/// <summary>
		/// Can be called more than once: the first call disposes and clears the sender, and later
		/// calls see null and return. The host reference is kept.
		/// </summary>
		public void Dispose()
		{
			bool noSender = this.sender == null;
			if (!noSender)
			{
				this.sender.Dispose();
				// Clearing the field is what turns a repeated Dispose into a no-op. Any accessor
				// called afterwards dereferences null and throws NullReferenceException, which is
				// not wrapped in ClientException.
				this.sender = null;
			}
		}
		
		/// <summary>
		/// Reads sender.GetMessageSender(). SetVersion writes through SetHeaderValue instead, so
		/// the two methods reach different sender members. No try here, so any exception from the
		/// sender passes through as is.
		/// </summary>
		public virtual string GetVersion()
		{
			string text = this.sender.GetMessageSender();
			return text;
		}
		
		/// <summary>
		/// Reads sender.GetMdnHeader() with no try; an EdiException from it reaches the caller
		/// unwrapped.
		/// </summary>
		public virtual string GetAlgorithm()
		{
			string text = this.sender.GetMdnHeader();
			return text;
		}
		
		/// <summary>
		/// Reads sender.GetRequestName(); this class has no setter for that member.
		/// </summary>
		public virtual string GetHostKey()
		{
			string text = this.sender.GetRequestName();
			return text;
		}
		
		/// <summary>
		/// Reads sender.GetSubject(). GetKeySubject and the other Subject getters read from a
		/// KeyMaterial, not from the sender.
		/// </summary>
		public virtual string GetFingerprint()
		{
			string text = this.sender.GetSubject();
			return text;
		}
		
		/// <summary>
		/// Writes through SetHeaderValue, the setter the constructor seeds with "1.0".
		/// </summary>
		public virtual void SetVersion(string value)
		{
			try
			{
				this.sender.SetHeaderValue(value);
			}
			catch (EdiException ex)
			{
				// The original EdiException is handed to the ClientException constructor, so its
				// details travel with the new exception. Every catch block below follows this same
				// pattern.
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Indexes the sender's payload list and casts the element to RoutedPayload. There is no
		/// try, so an index the list rejects or an element of another type throws straight to the
		/// caller.
		/// </summary>
		public virtual string GetItemName(int index)
		{
			string text = ((RoutedPayload)this.sender.GetPayloads()[index]).GetName();
			return text;
		}
		
		/// <summary>
		/// Sets the text of the payload at index. Only EdiException is rewrapped, so a failing
		/// index or cast keeps its own exception type.
		/// </summary>
		public virtual void SetItemText(int index, string value)
		{
			try
			{
				((RoutedPayload)this.sender.GetPayloads()[index]).SetText(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Returns the payload bytes exactly as the RoutedPayload hands them out; this getter makes
		/// no copy of its own.
		/// </summary>
		public virtual byte[] GetItemBytes(int index)
		{
			byte[] array = ((RoutedPayload)this.sender.GetPayloads()[index]).GetPayloadBytes();
			return array;
		}
		
		/// <summary>
		/// Decodes the payload bytes with TextCodec2 using the sender's current encoding. The same
		/// bytes can therefore give different text once the sender's encoding changes.
		/// </summary>
		public virtual string GetItemText(int index)
		{
			string text;
			try
			{
				// The lookup, the cast and the decode all sit inside the try, so an EdiException
				// from any of them becomes a ClientException.
				text = TextCodec2.Decode(((RoutedPayload)this.sender.GetPayloads()[index]).GetPayloadBytes(), this.sender.GetEncoding());
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
			return text;
		}
		
		/// <summary>
		/// Clones the caller's array before storing it, so later edits to that array do not reach
		/// the payload. A null array is passed on as null.
		/// </summary>
		public virtual void SetItemBytes(int index, byte[] data)
		{
			try
			{
				((RoutedPayload)this.sender.GetPayloads()[index]).SetPayloadBytes((data != null) ? ((byte[])data.Clone()) : null);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Stores the slice that ByteConverter.CopyRange builds from data, offset and length. Any
		/// check on the bounds is left to that helper.
		/// </summary>
		public virtual void SetItemBytesRange(int index, byte[] data, int offset, int length)
		{
			try
			{
				((RoutedPayload)this.sender.GetPayloads()[index]).SetPayloadBytes(ByteConverter.CopyRange(data, offset, length));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Converts with ByteConverter.ToBytes, which takes no encoding argument, whereas
		/// GetItemText decodes with the sender's encoding through TextCodec2.
		/// </summary>
		public virtual void SetItemString(int index, string value)
		{
			try
			{
				((RoutedPayload)this.sender.GetPayloads()[index]).SetPayloadBytes(ByteConverter.ToBytes(value));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the content type of the payload at index; SetItemKind writes the same field
		/// through SetContentType.
		/// </summary>
		public virtual string GetItemType(int index)
		{
			string text = ((RoutedPayload)this.sender.GetPayloads()[index]).GetContentType();
			return text;
		}
		
		/// <summary>
		/// Writes the content type that GetItemType reads back.
		/// </summary>
		public virtual void SetItemKind(int index, string value)
		{
			try
			{
				((RoutedPayload)this.sender.GetPayloads()[index]).SetContentType(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the payload label. It uses the same index-and-cast lookup as GetItemName, with the
		/// same unwrapped failures.
		/// </summary>
		public virtual string GetItemLabel(int index)
		{
			string text = ((RoutedPayload)this.sender.GetPayloads()[index]).GetLabel();
			return text;
		}
		
		/// <summary>
		/// Writes the payload format through SetFormat and wraps EdiException.
		/// </summary>
		public virtual void SetItemFormat(int index, string value)
		{
			try
			{
				((RoutedPayload)this.sender.GetPayloads()[index]).SetFormat(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Casts the object returned by GetPrimaryAddress to Stream before returning it. The cast
		/// is outside any try, so a failed cast throws InvalidCastException directly.
		/// </summary>
		public virtual Stream GetItemStream(int index)
		{
			Stream stream = (Stream)((RoutedPayload)this.sender.GetPayloads()[index]).GetPrimaryAddress();
			return stream;
		}
		
		/// <summary>
		/// The caller's Stream is cast to NativeStream before it is stored. A failed cast is not an
		/// EdiException, so it escapes without being wrapped.
		/// </summary>
		public virtual void SetItemStream(int index, Stream stream)
		{
			try
			{
				((RoutedPayload)this.sender.GetPayloads()[index]).SetPrimaryAddress((NativeStream)stream);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the payload tag that SetItemTag writes.
		/// </summary>
		public virtual string GetItemTag(int index)
		{
			string text = ((RoutedPayload)this.sender.GetPayloads()[index]).GetTag();
			return text;
		}
		
		/// <summary>
		/// Writes the tag read by GetItemTag; a failing index or cast is not rewrapped.
		/// </summary>
		public virtual void SetItemTag(int index, string value)
		{
			try
			{
				((RoutedPayload)this.sender.GetPayloads()[index]).SetTag(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the secondary address slot, the one SetItemReader writes. GetItemStream and
		/// SetItemStream use the primary slot instead.
		/// </summary>
		public virtual Stream GetItemReader(int index)
		{
			Stream stream = (Stream)((RoutedPayload)this.sender.GetPayloads()[index]).GetSecondaryAddress();
			return stream;
		}
		
		/// <summary>
		/// Stores the stream in the secondary slot after the same NativeStream cast that
		/// SetItemStream uses.
		/// </summary>
		public virtual void SetItemReader(int index, Stream stream)
		{
			try
			{
				((RoutedPayload)this.sender.GetPayloads()[index]).SetSecondaryAddress((NativeStream)stream);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		

		/// <summary>
		/// Hands a new KeyMaterial built with no arguments to sender.SetKey. Whatever GetKey then
		/// returns is the object that HasNoKey tests and that every GetKey and SetKey member below
		/// works on.
		/// </summary>
		public virtual void AddEmptyEntry()
		{
			try
			{
				this.sender.SetKey(new KeyMaterial());
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Builds the KeyMaterial from a single string and hands it to SetKey.
		/// </summary>
		public virtual void AddNamedEntry(string value)
		{
			try
			{
				this.sender.SetKey(new KeyMaterial(value));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Clones the array before the KeyMaterial is built, so the caller may reuse its buffer; a
		/// null array is passed as null.
		/// </summary>
		public virtual void AddBinaryEntry(byte[] data)
		{
			try
			{
				this.sender.SetKey(new KeyMaterial((data != null) ? ((byte[])data.Clone()) : null));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Passes storeType as a raw int with no range check here. The numbering matches the names
		/// used by GetKeyStoreTypeName, for example 0 is USER and 2 is PFXFILE.
		/// </summary>
		public virtual void AddEntryWithDetails(int storeType, string store, string password, string content)
		{
			try
			{
				this.sender.SetKey(new KeyMaterial(storeType, store, password, content));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Same as AddEntryWithDetails, with flags passed as a fifth argument to the KeyMaterial
		/// constructor.
		/// </summary>
		public virtual void AddEntryWithFlags(int storeType, string store, string password, string content, string flags)
		{
			try
			{
				this.sender.SetKey(new KeyMaterial(storeType, store, password, content, flags));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Content arrives as bytes and is cloned; store and password stay strings.
		/// </summary>
		public virtual void AddEntryWithBytes(int storeType, string store, string password, byte[] content)
		{
			try
			{
				this.sender.SetKey(new KeyMaterial(storeType, store, password, (content != null) ? ((byte[])content.Clone()) : null));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Here the store arrives as bytes and is cloned, while content stays a string. This picks
		/// a different KeyMaterial overload from AddEntryWithBytes, even though both take four
		/// arguments.
		/// </summary>
		public virtual void AddEntryKeyFirst(int storeType, byte[] store, string password, string content)
		{
			try
			{
				this.sender.SetKey(new KeyMaterial(storeType, (store != null) ? ((byte[])store.Clone()) : null, password, content));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// The byte-store variant with flags; only the store array is cloned.
		/// </summary>
		public virtual void AddEntryKeyFlags(int storeType, byte[] store, string password, string content, string flags)
		{
			try
			{
				this.sender.SetKey(new KeyMaterial(storeType, (store != null) ? ((byte[])store.Clone()) : null, password, content, flags));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Both arrays are cloned independently, and each one is left as null when it is null.
		/// </summary>
		public virtual void AddEntryTwoBlobs(int storeType, byte[] store, string password, byte[] content)
		{
			try
			{
				this.sender.SetKey(new KeyMaterial(storeType, (store != null) ? ((byte[])store.Clone()) : null, password, (content != null) ? ((byte[])content.Clone()) : null));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// True when sender.GetKey() returns null. Check this first: the GetKey and SetKey members
		/// below dereference the key without a null test and throw NullReferenceException when it
		/// is missing.
		/// </summary>
		public virtual bool HasNoKey()
		{
			bool flag;
			try
			{
				// Wrapped in a try even though it only reads, so an EdiException from GetKey
				// surfaces as ClientException here, while the plain getters below let it through.
				flag = (this.sender.GetKey() == null);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
			return flag;
		}
		
		/// <summary>
		/// Reads the current key's comment; this getter has no try.
		/// </summary>
		public virtual string GetKeyComment()
		{
			string text = this.sender.GetKey().GetComment();
			return text;
		}
		
		/// <summary>
		/// Returns the key's data array as the KeyMaterial gives it. SetKeyData, SetKeyDataRange
		/// and SetKeyText all write this same field.
		/// </summary>
		public virtual byte[] GetKeyData()
		{
			byte[] array = this.sender.GetKey().GetData();
			return array;
		}
		
		/// <summary>
		/// Clones before storing, the same rule as the other array setters; null goes through as
		/// null.
		/// </summary>
		public virtual void SetKeyData(byte[] data)
		{
			try
			{
				this.sender.GetKey().SetData((data != null) ? ((byte[])data.Clone()) : null);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Stores the CopyRange slice as the key data, replacing any earlier value written by the
		/// other data setters.
		/// </summary>
		public virtual void SetKeyDataRange(byte[] data, int offset, int length)
		{
			try
			{
				this.sender.GetKey().SetData(ByteConverter.CopyRange(data, offset, length));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Turns the string into bytes with ByteConverter.ToBytes and stores them as the key data
		/// that GetKeyData returns.
		/// </summary>
		public virtual void SetKeyText(string value)
		{
			try
			{
				this.sender.GetKey().SetData(ByteConverter.ToBytes(value));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the key algorithm; this class has no setter for it.
		/// </summary>
		public virtual string GetKeyAlgorithm()
		{
			string text = this.sender.GetKey().GetAlgorithm();
			return text;
		}
		
		/// <summary>
		/// Reads the key format; this class has no setter for it.
		/// </summary>
		public virtual string GetKeyFormat()
		{
			string text = this.sender.GetKey().GetFormat();
			return text;
		}
		
		/// <summary>
		/// Writes the key path through SetPath.
		/// </summary>
		public virtual void SetKeyPath(string value)
		{
			try
			{
				this.sender.GetKey().SetPath(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the key fingerprint. This is different from GetFingerprint above, which reads the
		/// sender's subject.
		/// </summary>
		public virtual string GetKeyFingerprintText()
		{
			string text = this.sender.GetKey().GetFingerprint();
			return text;
		}
		
		/// <summary>
		/// Reads GetPublicName on the current key.
		/// </summary>
		public virtual string GetKeyPublicName()
		{
			string text = this.sender.GetKey().GetPublicName();
			return text;
		}
		
		/// <summary>
		/// Reads the user stored on the current key.
		/// </summary>
		public virtual string GetKeyUser()
		{
			string text = this.sender.GetKey().GetUser();
			return text;
		}
		
		/// <summary>
		/// Reads the protocol stored on the current key.
		/// </summary>
		public virtual string GetKeyProtocol()
		{
			string text = this.sender.GetKey().GetProtocol();
			return text;
		}
		
		/// <summary>
		/// Reads the curve stored on the current key.
		/// </summary>
		public virtual string GetKeyCurve()
		{
			string text = this.sender.GetKey().GetCurve();
			return text;
		}
		
		/// <summary>
		/// Reads the key's encrypted flag without a try.
		/// </summary>
		public virtual bool IsKeyEncrypted()
		{
			bool flag = this.sender.GetKey().IsEncrypted();
			return flag;
		}
		
		/// <summary>
		/// Reads the key label; SetKeyName writes a name field through SetName, not this label.
		/// </summary>
		public virtual string GetKeyLabel()
		{
			string text = this.sender.GetKey().GetLabel();
			return text;
		}
		
		/// <summary>
		/// Reads the key hash string.
		/// </summary>
		public virtual string GetKeyHash()
		{
			string text = this.sender.GetKey().GetHash();
			return text;
		}
		
		/// <summary>
		/// Reads the version stored on the key, not the sender's version.
		/// </summary>
		public virtual string GetKeyVersion()
		{
			string text = this.sender.GetKey().GetVersion();
			return text;
		}
		
		/// <summary>
		/// Writes the key name through SetName.
		/// </summary>
		public virtual void SetKeyName(string value)
		{
			try
			{
				this.sender.GetKey().SetName(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the key length as an int.
		/// </summary>
		public virtual int GetKeyLength()
		{
			int num = this.sender.GetKey().GetLength();
			return num;
		}
		
		/// <summary>
		/// Reads the subject from the key.
		/// </summary>
		public virtual string GetKeySubject()
		{
			string text = this.sender.GetKey().GetSubject();
			return text;
		}
		
		/// <summary>
		/// Reads the issuer from the key.
		/// </summary>
		public virtual string GetKeyIssuer()
		{
			string text = this.sender.GetKey().GetIssuer();
			return text;
		}
		
		/// <summary>
		/// Returns the thumbprint array as the key gives it; no copy is made here.
		/// </summary>
		public virtual byte[] GetKeyThumbprint()
		{
			byte[] array = this.sender.GetKey().GetThumbprint();
			return array;
		}
		
		/// <summary>
		/// Writes the blob field, which is separate from the data field behind SetKeyData. The
		/// array is cloned first.
		/// </summary>
		public virtual void SetKeyBlob(byte[] data)
		{
			try
			{
				this.sender.GetKey().SetBlob((data != null) ? ((byte[])data.Clone()) : null);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Stores the CopyRange slice as the key blob.
		/// </summary>
		public virtual void SetKeyBlobRange(byte[] data, int offset, int length)
		{
			try
			{
				this.sender.GetKey().SetBlob(ByteConverter.CopyRange(data, offset, length));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Converts with ByteConverter.ToBytes and stores the result as the blob, not as the data.
		/// </summary>
		public virtual void SetKeyBlobText(string value)
		{
			try
			{
				this.sender.GetKey().SetBlob(ByteConverter.ToBytes(value));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the key's own encoding string. This is separate from the sender encoding that
		/// GetItemText and SetSessionText use.
		/// </summary>
		public virtual string GetKeyEncoding()
		{
			string text = this.sender.GetKey().GetEncoding();
			return text;
		}
		
		/// <summary>
		/// Writes the encoding field read by GetKeyEncoding.
		/// </summary>
		public virtual void SetKeyEncoding(string value)
		{
			try
			{
				this.sender.GetKey().SetEncoding(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Returns the raw store-type code. GetKeyStoreTypeName calls this virtual method, so an
		/// override changes both.
		/// </summary>
		public virtual int GetKeyStoreType()
		{
			int num = this.sender.GetKey().GetStoreType();
			return num;
		}
		
		/// <summary>
		/// Translates the stored code into its name through nested comparisons: 0 USER, 1 MACHINE,
		/// 2 PFXFILE and so on up to 23 PKCS11, plus 99 AUTO. Any other code, such as 24 or -1,
		/// throws an EdiException that quotes the value, and the catch turns it into
		/// ClientException. For example, code 5 passes the tests for 0 through 4, matches 5, and
		/// returns JKSBLOB.
		/// </summary>
		public virtual string GetKeyStoreTypeName()
		{
			string text;
			try
			{
				// Reads through GetKeyStoreType rather than the key directly; a missing key throws
				// NullReferenceException here, and that is not rewrapped.
				int value = this.GetKeyStoreType();
				int num = value;
				if (num != 0)
				{
					if (num != 1)
					{
						if (num != 2)
						{
							if (num != 3)
							{
								if (num != 4)
								{
									if (num != 5)
									{
										if (num != 6)
										{
											if (num != 7)
											{
												if (num != 8)
												{
													if (num != 9)
													{
														if (num != 10)
														{
															if (num != 11)
															{
																if (num != 12)
																{
																	if (num != 13)
																	{
																		if (num != 14)
																		{
																			if (num != 15)
																			{
																				if (num != 16)
																				{
																					if (num != 17)
																					{
																						if (num != 18)
																						{
																							if (num != 19)
																							{
																								if (num != 20)
																								{
																									if (num != 21)
																									{
																										if (num != 22)
																										{
																											if (num != 23)
																											{
																												if (num != 99)
																												{
																													// Reached only when the code matched none of 0 to 23
																													// or 99.
																													throw new EdiException("The Enum value '" + value + "' is invalid.");
																												}
																												// 99 is the only named code outside the run 0 to 23.
																												text = "AUTO";
																											}
																											else
																											{
																												text = "PKCS11";
																											}
																										}
																										else
																										{
																											text = "BCFKSBLOB";
																										}
																									}
																									else
																									{
																										text = "BCFKSFILE";
																									}
																								}
																								else
																								{
																									text = "SECURITY_KEY";
																								}
																							}
																							else
																							{
																								text = "JWKBLOB";
																							}
																						}
																						else
																						{
																							text = "JWKFILE";
																						}
																					}
																					else
																					{
																						text = "XMLBLOB";
																					}
																				}
																				else
																				{
																					text = "XMLFILE";
																				}
																			}
																			else
																			{
																				text = "PPKBLOB";
																			}
																		}
																		else
																		{
																			text = "PPKFILE";
																		}
																	}
																	else
																	{
																		text = "SSHPUBLIC_KEY_FILE";
																	}
																}
																else
																{
																	text = "P7BBLOB";
																}
															}
															else
															{
																text = "P7BFILE";
															}
														}
														else
														{
															text = "SSHPUBLIC_KEY_BLOB";
														}
													}
													else
													{
														text = "PUBLIC_KEY_BLOB";
													}
												}
												else
												{
													text = "PUBLIC_KEY_FILE";
												}
											}
											else
											{
												text = "PEMKEY_BLOB";
											}
										}
										else
										{
											text = "PEMKEY_FILE";
										}
									}
									else
									{
										text = "JKSBLOB";
									}
								}
								else
								{
									text = "JKSFILE";
								}
							}
							else
							{
								text = "PFXBLOB";
							}
						}
						else
						{
							text = "PFXFILE";
						}
					}
					else
					{
						text = "MACHINE";
					}
				}
				else
				{
					text = "USER";
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
			return text;
		}
		
		/// <summary>
		/// Stores the int without any range check in this method. If the key then holds a code
		/// outside the named set, say 50, GetKeyStoreTypeName throws for it.
		/// </summary>
		public virtual void SetKeyStoreType(int value)
		{
			try
			{
				this.sender.GetKey().SetStoreType(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reverse of GetKeyStoreTypeName. The name is upper-cased with the current culture's rules
		/// and then compared exactly, so "pfxfile" and "PfxFile" both select 2, while " USER" with
		/// a leading space matches nothing and throws.
		/// </summary>
		public virtual void SetKeyStoreTypeName(string value)
		{
			try
			{
				bool flag = value == null;
				if (flag)
				{
					// A null name is rejected before ToUpper is called; the EdiException is caught
					// below and rewrapped like the other failures.
					throw new EdiException("The Enum string value can't be null.");
				}
				string text;
				// Only the upper-cased copy is used for matching; the original value is kept for
				// the error message.
				text = value.ToUpper();
				string text2 = text;
				if (text2 != null)
				{
					// The names are tested in code order, USER for 0 first and AUTO for 99 last;
					// the first match decides.
					if (!(text2 == "USER")) {
						if (!(text2 == "MACHINE")) {
							if (!(text2 == "PFXFILE")) {
								if (!(text2 == "PFXBLOB")) {
									if (!(text2 == "JKSFILE")) {
										if (!(text2 == "JKSBLOB")) {
											if (!(text2 == "PEMKEY_FILE")) {
												if (!(text2 == "PEMKEY_BLOB")) {
													if (!(text2 == "PUBLIC_KEY_FILE")) {
														if (!(text2 == "PUBLIC_KEY_BLOB")) {
															if (!(text2 == "SSHPUBLIC_KEY_BLOB")) {
																if (!(text2 == "P7BFILE")) {
																	if (!(text2 == "P7BBLOB")) {
																		if (!(text2 == "SSHPUBLIC_KEY_FILE")) {
																			if (!(text2 == "PPKFILE")) {
																				if (!(text2 == "PPKBLOB")) {
																					if (!(text2 == "XMLFILE")) {
																						if (!(text2 == "XMLBLOB")) {
																							if (!(text2 == "JWKFILE")) {
																								if (!(text2 == "JWKBLOB")) {
																									if (!(text2 == "SECURITY_KEY")) {
																										if (!(text2 == "BCFKSFILE")) {
																											if (!(text2 == "BCFKSBLOB")) {
																												if (!(text2 == "PKCS11")) {
																													if (!(text2 == "AUTO")) {
																														// Reached when no listed name matched. The message
																														// quotes the caller's original spelling, not the
																														// upper-cased form.
																														throw new EdiException("The Enum string value '" + value + "' is invalid.");
																													}
																													// Each branch goes through the virtual
																													// SetKeyStoreType, so that method's own try and any
																													// override also apply to setting by name.
																													SetKeyStoreType(99);
																												}
																												else {
																													SetKeyStoreType(23);
																												}
																											}
																											else {
																												SetKeyStoreType(22);
																											}
																										}
																										else {
																											SetKeyStoreType(21);
																										}
																									}
																									else {
																										SetKeyStoreType(20);
																									}
																								}
																								else {
																									SetKeyStoreType(19);
																								}
																							}
																							else {
																								SetKeyStoreType(18);
																							}
																						}
																						else {
																							SetKeyStoreType(17);
																						}
																					}
																					else {
																						SetKeyStoreType(16);
																					}
																				}
																				else {
																					SetKeyStoreType(15);
																				}
																			}
																			else {
																				SetKeyStoreType(14);
																			}
																		}
																		else {
																			SetKeyStoreType(13);
																		}
																	}
																	else {
																		SetKeyStoreType(12);
																	}
																}
																else {
																	SetKeyStoreType(11);
																}
															}
															else {
																SetKeyStoreType(10);
															}
														}
														else {
															SetKeyStoreType(9);
														}
													}
													else {
														SetKeyStoreType(8);
													}
												}
												else {
													SetKeyStoreType(7);
												}
											}
											else {
												SetKeyStoreType(6);
											}
										}
										else {
											SetKeyStoreType(5);
										}
									}
									else {
										SetKeyStoreType(4);
									}
								}
								else {
									SetKeyStoreType(3);
								}
							}
							else {
								SetKeyStoreType(2);
							}
						}
						else {
							SetKeyStoreType(1);
						}
					}
					else {
						// USER selects 0, the first code in the table.
						SetKeyStoreType(0);
					}
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the store path of the current key.
		/// </summary>
		public virtual string GetKeyStorePath()
		{
			string text = this.sender.GetKey().GetStorePath();
			return text;
		}
		
		/// <summary>
		/// Writes the store path that GetKeyStorePath reads.
		/// </summary>
		public virtual void SetKeyStorePath(string value)
		{
			try
			{
				this.sender.GetKey().SetStorePath(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Returns the key's password string exactly as the KeyMaterial holds it.
		/// </summary>
		public virtual string GetKeyPassword()
		{
			string text = this.sender.GetKey().GetPassword();
			return text;
		}

		/// <summary>
		/// Reads the certificate string from the key.
		/// </summary>
		public virtual string GetKeyCertificate()
		{
			string text = this.sender.GetKey().GetCertificate();
			return text;
		}


		
		/// <summary>
		/// Reads GetPrivate from the key.
		/// </summary>
		public virtual string GetKeyPrivate()
		{
			string text = this.sender.GetKey().GetPrivate();
			return text;
		}
		
		/// <summary>
		/// Reads GetPublic from the key.
		/// </summary>
		public virtual string GetKeyPublic()
		{
			string text = this.sender.GetKey().GetPublic();
			return text;
		}
		
		/// <summary>
		/// Reads the key parameter that SetKeyParameter writes.
		/// </summary>
		public virtual string GetKeyParameter()
		{
			string text = this.sender.GetKey().GetParameter();
			return text;
		}
		
		/// <summary>
		/// Writes the key parameter and wraps EdiException.
		/// </summary>
		public virtual void SetKeyParameter(string value)
		{
			try
			{
				this.sender.GetKey().SetParameter(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the key count that SetKeyCount writes.
		/// </summary>
		public virtual int GetKeyCount()
		{
			int num = this.sender.GetKey().GetCount();
			return num;
		}
		
		/// <summary>
		/// Writes the count field of the key with no range check here.
		/// </summary>
		public virtual void SetKeyCount(int value)
		{
			try
			{
				this.sender.GetKey().SetCount(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the info string of the key; this class has no setter for it.
		/// </summary>
		public virtual string GetKeyInfo()
		{
			string text = this.sender.GetKey().GetInfo();
			return text;
		}

		/// <summary>
		/// Reads sender.GetCompressionType(). This class has no setter for the code; only
		/// GetCompressionTypeName reads it.
		/// </summary>
		public virtual int GetCompressionType()
		{
			int num = this.sender.GetCompressionType();
			return num;
		}
		
		/// <summary>
		/// Maps 0 to NONE and 1 to ZLIB. Any other value, for example 2, throws EdiException, which
		/// leaves as ClientException.
		/// </summary>
		public virtual string GetCompressionTypeName()
		{
			string text;
			try
			{
				int value = this.GetCompressionType();
				int num = value;
				if (num != 0)
				{
					if (num != 1)
					{
						throw new EdiException("The Enum value '" + value + "' is invalid.");
					}
					text = "ZLIB";
				}
				else
				{
					text = "NONE";
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
			return text;
		}
		
		/// <summary>
		/// Reads sender.IsConnected(), the flag the constructor sets to true and SetLogging writes
		/// through SetConnected.
		/// </summary>
		public virtual bool IsCompressionEnabled()
		{
			bool flag = this.sender.IsConnected();
			return flag;
		}
		
		/// <summary>
		/// Writes sender.SetSecure(value). That is a different member from the one
		/// IsCompressionEnabled reads.
		/// </summary>
		public virtual void SetCompressionEnabled(bool value)
		{
			try
			{
				this.sender.SetSecure(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// True when the sender holds no stream object; the GetStream members below dereference it
		/// without a check. No method in this class installs one.
		/// </summary>
		public virtual bool HasNoStream()
		{
			bool flag;
			try
			{
				flag = (this.sender.GetStream() == null);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
			return flag;
		}
		
		/// <summary>
		/// Returns the stream object's data array as it is handed out.
		/// </summary>
		public virtual byte[] GetStreamData()
		{
			byte[] array = this.sender.GetStream().GetData();
			return array;
		}
		
		/// <summary>
		/// Clones the array before handing it to the stream object.
		/// </summary>
		public virtual void SetStreamData(byte[] data)
		{
			try
			{
				this.sender.GetStream().SetData((data != null) ? ((byte[])data.Clone()) : null);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Stores the CopyRange slice as the stream object's data.
		/// </summary>
		public virtual void SetStreamDataRange(byte[] data, int offset, int length)
		{
			try
			{
				this.sender.GetStream().SetData(ByteConverter.CopyRange(data, offset, length));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Converts with ByteConverter.ToBytes and stores the result as the stream object's data.
		/// </summary>
		public virtual void SetStreamText(string value)
		{
			try
			{
				this.sender.GetStream().SetData(ByteConverter.ToBytes(value));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads GetContent from the stream object; this class has no setter for content.
		/// </summary>
		public virtual string GetStreamContent()
		{
			string text = this.sender.GetStream().GetContent();
			return text;
		}
		
		/// <summary>
		/// Writes the stream object's name through SetName.
		/// </summary>
		public virtual void SetStreamName(string value)
		{
			try
			{
				this.sender.GetStream().SetName(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the flag string that SetStreamFlagText writes.
		/// </summary>
		public virtual string GetStreamFlag()
		{
			string text = this.sender.GetStream().GetFlag();
			return text;
		}
		
		/// <summary>
		/// Writes the flag through SetFlagText.
		/// </summary>
		public virtual void SetStreamFlagText(string value)
		{
			try
			{
				this.sender.GetStream().SetFlagText(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Casts the result of GetInput to Stream; the cast is outside any try.
		/// </summary>
		public virtual Stream GetStreamInput()
		{
			Stream stream = (Stream)this.sender.GetStream().GetInput();
			return stream;
		}
		
		/// <summary>
		/// Casts the caller's Stream to NativeStream before storing it as the input. A failed cast
		/// is not an EdiException, so it is not rewrapped.
		/// </summary>
		public virtual void SetStreamInput(Stream stream)
		{
			try
			{
				this.sender.GetStream().SetInput((NativeStream)stream);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the owner string of the stream object.
		/// </summary>
		public virtual string GetStreamOwner()
		{
			string text = this.sender.GetStream().GetOwner();
			return text;
		}
		
		/// <summary>
		/// Writes the owner string read by GetStreamOwner.
		/// </summary>
		public virtual void SetStreamOwner(string value)
		{
			try
			{
				this.sender.GetStream().SetOwner(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Casts the result of GetOutput to Stream, as GetStreamInput does for the input.
		/// </summary>
		public virtual Stream GetStreamOutput()
		{
			Stream stream = (Stream)this.sender.GetStream().GetOutput();
			return stream;
		}
		
		/// <summary>
		/// Stores the output after the NativeStream cast.
		/// </summary>
		public virtual void SetStreamOutput(Stream stream)
		{
			try
			{
				this.sender.GetStream().SetOutput((NativeStream)stream);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Installs a new ResetRequest through sender.SetStatus. That status object is what
		/// HasNoProxy tests and what every Proxy member below reads and writes, so call this first
		/// on a sender that has none.
		/// </summary>
		public virtual void AddEmptyStream()
		{
			try
			{
				this.sender.SetStatus(new ResetRequest());
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// True when sender.GetStatus() is null. The Proxy getters and setters dereference it
		/// without checking.
		/// </summary>
		public virtual bool HasNoProxy()
		{
			bool flag;
			try
			{
				flag = (this.sender.GetStatus() == null);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
			return flag;
		}
		
		/// <summary>
		/// Reads the enabled flag of the status object.
		/// </summary>
		public virtual bool IsProxyEnabled()
		{
			bool flag = this.sender.GetStatus().IsEnabled();
			return flag;
		}
		
		/// <summary>
		/// Writes the enabled flag that IsProxyEnabled reads.
		/// </summary>
		public virtual void SetProxyEnabled(bool value)
		{
			try
			{
				this.sender.GetStatus().SetEnabled(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Returns the raw proxy code; GetProxyTypeName reads it through this virtual method.
		/// </summary>
		public virtual int GetProxyType()
		{
			int num = this.sender.GetStatus().GetProxyType();
			return num;
		}
		
		/// <summary>
		/// Maps 0, 1, 2, 3 and 10 to NONE, TUNNEL, SOCKS4, SOCKS5 and SOCKS4A. Codes 4 to 9 have no
		/// name, so 4 throws and reaches the caller as ClientException.
		/// </summary>
		public virtual string GetProxyTypeName()
		{
			string text;
			try
			{
				int value = this.GetProxyType();
				int num = value;
				if (num != 0)
				{
					if (num != 1)
					{
						if (num != 2)
						{
							if (num != 3)
							{
								if (num != 10)
								{
									// Reached for any code other than 0, 1, 2, 3 or 10.
									throw new EdiException("The Enum value '" + value + "' is invalid.");
								}
								text = "SOCKS4A";
							}
							else
							{
								text = "SOCKS5";
							}
						}
						else
						{
							text = "SOCKS4";
						}
					}
					else
					{
						text = "TUNNEL";
					}
				}
				else
				{
					text = "NONE";
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
			return text;
		}
		
		/// <summary>
		/// Stores the code on the status object with no range check here.
		/// </summary>
		public virtual void SetProxyType(int value)
		{
			try
			{
				this.sender.GetStatus().SetProxyType(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Upper-cases the name and matches it against the five names: "socks4a" becomes SOCKS4A
		/// and selects 10, not 4. A null or unknown name throws EdiException, which is rewrapped.
		/// </summary>
		public virtual void SetProxyTypeName(string value)
		{
			try
			{
				bool flag = value == null;
				if (flag)
				{
					throw new EdiException("The Enum string value can't be null.");
				}
				string text;
				text = value.ToUpper();
				string text2 = text;
				if (text2 != null)
				{
					if (!(text2 == "NONE"))
					{
						if (!(text2 == "TUNNEL"))
						{
							if (!(text2 == "SOCKS4"))
							{
								if (!(text2 == "SOCKS5"))
								{
									if (!(text2 == "SOCKS4A"))
									{
										// The message quotes the caller's original text.
										throw new EdiException("The Enum string value '" + value + "' is invalid.");
									}
									// SOCKS4A jumps to 10; the codes in between are never produced
									// by name.
									this.SetProxyType(10);
								}
								else
								{
									this.SetProxyType(3);
								}
							}
							else
							{
								this.SetProxyType(2);
							}
						}
						else
						{
							this.SetProxyType(1);
						}
					}
					else
					{
						this.SetProxyType(0);
					}
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the proxy host from the status object.
		/// </summary>
		public virtual string GetProxyHost()
		{
			string text = this.sender.GetStatus().GetHost();
			return text;
		}
		
		/// <summary>
		/// Writes the proxy host read by GetProxyHost.
		/// </summary>
		public virtual void SetProxyHost(string value)
		{
			try
			{
				this.sender.GetStatus().SetHost(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the proxy user from the status object.
		/// </summary>
		public virtual string GetProxyUser()
		{
			string text = this.sender.GetStatus().GetUser();
			return text;
		}
		
		/// <summary>
		/// Writes the proxy user read by GetProxyUser.
		/// </summary>
		public virtual void SetProxyUser(string value)
		{
			try
			{
				this.sender.GetStatus().SetUser(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the proxy port as an int.
		/// </summary>
		public virtual int GetProxyPort()
		{
			int num = this.sender.GetStatus().GetPort();
			return num;
		}
		
		/// <summary>
		/// Writes the proxy port with no range check here.
		/// </summary>
		public virtual void SetProxyPort(int value)
		{
			try
			{
				this.sender.GetStatus().SetPort(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Returns the proxy password string as the status object holds it.
		/// </summary>
		public virtual string GetProxyPassword()
		{
			string text = this.sender.GetStatus().GetPassword();
			return text;
		}
		
		/// <summary>
		/// Writes the proxy password read by GetProxyPassword.
		/// </summary>
		public virtual void SetProxyPassword(string value)
		{
			try
			{
				this.sender.GetStatus().SetPassword(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Writes sender.SetAccountName(value). GetHostName reads a different member, GetLocalHost.
		/// </summary>
		public virtual void SetHost(string value)
		{
			try
			{
				this.sender.SetAccountName(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads sender.GetLocalHost(); this class has no setter that writes that member.
		/// </summary>
		public virtual string GetHostName()
		{
			string text = this.sender.GetLocalHost();
			return text;
		}
		
		/// <summary>
		/// Reads the target name, the value SetHostAlias writes.
		/// </summary>
		public virtual string GetHostIdentity()
		{
			string text = this.sender.GetTargetName();
			return text;
		}
		
		/// <summary>
		/// Writes sender.SetTargetName, the value GetHostIdentity reads back.
		/// </summary>
		public virtual void SetHostAlias(string value)
		{
			try
			{
				this.sender.SetTargetName(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the auth method straight from the sender, with no cast.
		/// </summary>
		public virtual string GetAuthMethod()
		{
			string text = this.sender.GetAuthMethod();
			return text;
		}
		
		/// <summary>
		/// Writes through the NativeSession cast, the same call the constructor makes.
		/// </summary>
		public virtual void SetAuthMethod(string value)
		{
			try
			{
				((NativeSession)this.sender).SetAuthMethod(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the auth user; this class has no matching setter.
		/// </summary>
		public virtual string GetAuthUser()
		{
			string text = this.sender.GetAuthUser();
			return text;
		}

		/// <summary>
		/// Installs a new, empty MimeMessage through sender.SetMessage. Every Credential member
		/// below works on the message returned by GetMessage.
		/// </summary>
		public virtual void AddEmptyCredential()
		{
			try
			{
				this.sender.SetMessage(new MimeMessage());
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Builds the message from a name and a cloned copy of data; a null array is passed as
		/// null.
		/// </summary>
		public virtual void AddCredential(string name, byte[] data)
		{
			try
			{
				this.sender.SetMessage(new MimeMessage(name, (data != null) ? ((byte[])data.Clone()) : null));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// True when the sender holds no message; the Credential getters below dereference it
		/// without checking.
		/// </summary>
		public virtual bool HasNoCredential()
		{
			bool flag;
			try
			{
				flag = (this.sender.GetMessage() == null);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
			return flag;
		}
		
		/// <summary>
		/// Returns the message body array as the message hands it out.
		/// </summary>
		public virtual byte[] GetCredentialData()
		{
			byte[] array = this.sender.GetMessage().GetBody();
			return array;
		}
		
		/// <summary>
		/// Clones the array before it becomes the message body.
		/// </summary>
		public virtual void SetCredentialData(byte[] data)
		{
			try
			{
				this.sender.GetMessage().SetBody((data != null) ? ((byte[])data.Clone()) : null);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Stores the CopyRange slice as the message body.
		/// </summary>
		public virtual void SetCredentialDataRange(byte[] data, int offset, int length)
		{
			try
			{
				this.sender.GetMessage().SetBody(ByteConverter.CopyRange(data, offset, length));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Converts with ByteConverter.ToBytes and stores the bytes as the body.
		/// </summary>
		public virtual void SetCredentialText(string value)
		{
			try
			{
				this.sender.GetMessage().SetBody(ByteConverter.ToBytes(value));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads GetPartCount on the message.
		/// </summary>
		public virtual int GetCredentialNumber()
		{
			int num = this.sender.GetMessage().GetPartCount();
			return num;
		}
		
		/// <summary>
		/// Reads GetCurrentPartName on the message.
		/// </summary>
		public virtual string GetCredentialLabel()
		{
			string text = this.sender.GetMessage().GetCurrentPartName();
			return text;
		}
		
		/// <summary>
		/// Reads the part index that SetCredentialKind writes.
		/// </summary>
		public virtual int GetCredentialKind()
		{
			int num = this.sender.GetMessage().GetPartIndex();
			return num;
		}
		
		/// <summary>
		/// Writes SetPartIndex with no bounds check here; any range check belongs to the message.
		/// </summary>
		public virtual void SetCredentialKind(int value)
		{
			try
			{
				this.sender.GetMessage().SetPartIndex(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the content type header of the message.
		/// </summary>
		public virtual string GetCredentialName()
		{
			string text = this.sender.GetMessage().GetContentTypeHeader();
			return text;
		}
		
		/// <summary>
		/// Writes the content type header that GetCredentialName reads.
		/// </summary>
		public virtual void SetCredentialNameText(string value)
		{
			try
			{
				this.sender.GetMessage().SetContentTypeHeader(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads GetCurrentPartBody on the message.
		/// </summary>
		public virtual string GetCredentialOwner()
		{
			string text = this.sender.GetMessage().GetCurrentPartBody();
			return text;
		}
		
		/// <summary>
		/// Reads GetPlainText on the message.
		/// </summary>
		public virtual string GetCredentialSecret()
		{
			string text = this.sender.GetMessage().GetPlainText();
			return text;
		}
		
		/// <summary>
		/// Reads GetHumanReadable on the message.
		/// </summary>
		public virtual string GetCredentialToken()
		{
			string text = this.sender.GetMessage().GetHumanReadable();
			return text;
		}
		
		/// <summary>
		/// Reads GetReceivedMic on the message.
		/// </summary>
		public virtual string GetCredentialHint()
		{
			string text = this.sender.GetMessage().GetReceivedMic();
			return text;
		}
		
		/// <summary>
		/// Reads GetProtocolType on the message.
		/// </summary>
		public virtual string GetCredentialSource()
		{
			string text = this.sender.GetMessage().GetProtocolType();
			return text;
		}
		
		/// <summary>
		/// Reads sender.GetLogPath(). SetLogPath writes through SetFileName, the member the
		/// constructor first seeds.
		/// </summary>
		public virtual string GetLogPath()
		{
			string text = this.sender.GetLogPath();
			return text;
		}
		
		/// <summary>
		/// Writes sender.SetFileName(value).
		/// </summary>
		public virtual void SetLogPath(string value)
		{
			try
			{
				this.sender.SetFileName(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the sender's log text; this class has no setter for it.
		/// </summary>
		public virtual string GetLogText()
		{
			string text = this.sender.GetLogText();
			return text;
		}

		/// <summary>
		/// Reads sender.IsSecureChannel(). SetLogging writes SetConnected instead, and
		/// IsCompressionEnabled reads that flag.
		/// </summary>
		public virtual bool IsLogging()
		{
			bool flag = this.sender.IsSecureChannel();
			return flag;
		}
		
		/// <summary>
		/// Writes SetConnected, the flag the constructor sets to true.
		/// </summary>
		public virtual void SetLogging(bool value)
		{
			try
			{
				this.sender.SetConnected(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads sender.GetResponseText(); SetLogFile writes SetCredential.
		/// </summary>
		public virtual string GetLogFile()
		{
			string text = this.sender.GetResponseText();
			return text;
		}
		
		/// <summary>
		/// Writes sender.SetCredential(value), the member the constructor seeds.
		/// </summary>
		public virtual void SetLogFile(string value)
		{
			try
			{
				this.sender.SetCredential(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads sender.GetHostName(). SetLogOwner writes SetLocalPath, while SetLogTargetName
		/// writes SetHostName.
		/// </summary>
		public virtual string GetLogOwner()
		{
			string text = this.sender.GetHostName();
			return text;
		}
		
		/// <summary>
		/// Writes sender.SetLocalPath(value).
		/// </summary>
		public virtual void SetLogOwner(string value)
		{
			try
			{
				this.sender.SetLocalPath(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads sender.GetCertificateName().
		/// </summary>
		public virtual string GetLogTarget()
		{
			string text = this.sender.GetCertificateName();
			return text;
		}
		
		/// <summary>
		/// Writes sender.SetHostName(value), the member GetLogOwner reads.
		/// </summary>
		public virtual void SetLogTargetName(string value)
		{
			try
			{
				this.sender.SetHostName(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads sender.GetRetryCount(); SetLogLevel writes SetRetryInterval.
		/// </summary>
		public virtual int GetLogLevel()
		{
			int num = this.sender.GetRetryCount();
			return num;
		}
		
		/// <summary>
		/// Writes sender.SetRetryInterval(value) with no range check here.
		/// </summary>
		public virtual void SetLogLevel(int value)
		{
			try
			{
				this.sender.SetRetryInterval(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Returns the sender's session bytes as it hands them out.
		/// </summary>
		public virtual byte[] GetSessionBytes()
		{
			byte[] array = this.sender.GetSessionBytes();
			return array;
		}
		
		/// <summary>
		/// Hands the caller's array to the sender without cloning it in this method, unlike the
		/// other array setters here.
		/// </summary>
		public virtual void SetSessionBytes(byte[] data)
		{
			try
			{
				this.sender.SetSessionBytes(data);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Stores the CopyRange slice as the session bytes.
		/// </summary>
		public virtual void SetSessionBytesRange(byte[] data, int offset, int length)
		{
			try
			{
				this.sender.SetSessionBytes(ByteConverter.CopyRange(data, offset, length));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Encodes with TextCodec2 using the sender's current encoding, unlike the
		/// ByteConverter.ToBytes used by the other text setters.
		/// </summary>
		public virtual void SetSessionText(string value)
		{
			try
			{
				this.sender.SetSessionBytes(TextCodec2.Encode(value, this.sender.GetEncoding()));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Indexes the sender's header list and casts the element to AttachmentItem. A rejected
		/// index or a failed cast throws unwrapped, since there is no try.
		/// </summary>
		public virtual string GetEntryValue(int index)
		{
			string text = ((AttachmentItem)this.sender.GetHeaders()[index]).GetValue();
			return text;
		}
		
		/// <summary>
		/// Writes the value of the header at index; only EdiException is rewrapped.
		/// </summary>
		public virtual void SetEntryValue(int index, string value)
		{
			try
			{
				((AttachmentItem)this.sender.GetHeaders()[index]).SetValue(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the name of the header at index.
		/// </summary>
		public virtual string GetEntryName(int index)
		{
			string text = ((AttachmentItem)this.sender.GetHeaders()[index]).GetName();
			return text;
		}
		
		/// <summary>
		/// Writes the name of the header at index.
		/// </summary>
		public virtual void SetEntryName(int index, string value)
		{
			try
			{
				((AttachmentItem)this.sender.GetHeaders()[index]).SetName(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the session id that SetSessionId writes.
		/// </summary>
		public virtual string GetSessionId()
		{
			string text = this.sender.GetSessionId();
			return text;
		}
		
		/// <summary>
		/// Writes the session id, the member the constructor seeds.
		/// </summary>
		public virtual void SetSessionId(string value)
		{
			try
			{
				this.sender.SetSessionId(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the sender's session count; this class has no setter for it.
		/// </summary>
		public virtual int GetSessionCount()
		{
			int num = this.sender.GetSessionCount();
			return num;
		}
		
		/// <summary>
		/// Installs an argument-less KeyMaterial through sender.SetSessionKey. The SessionKey
		/// members below work on the object GetSessionKey returns, which is a separate slot from
		/// the one behind GetKey.
		/// </summary>
		public virtual void AddEmptySession()
		{
			try
			{
				this.sender.SetSessionKey(new KeyMaterial());
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Builds the session KeyMaterial from one string.
		/// </summary>
		public virtual void AddNamedSession(string value)
		{
			try
			{
				this.sender.SetSessionKey(new KeyMaterial(value));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Clones the array before the session KeyMaterial is built.
		/// </summary>
		public virtual void AddBinarySession(byte[] data)
		{
			try
			{
				this.sender.SetSessionKey(new KeyMaterial((data != null) ? ((byte[])data.Clone()) : null));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Passes storeType as a raw int in the same numbering as GetSessionKeyStoreTypeName, with
		/// no check here.
		/// </summary>
		public virtual void AddSessionWithDetails(int storeType, string store, string password, string content)
		{
			try
			{
				this.sender.SetSessionKey(new KeyMaterial(storeType, store, password, content));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Same as AddSessionWithDetails with flags as the fifth argument.
		/// </summary>
		public virtual void AddSessionWithFlags(int storeType, string store, string password, string content, string flags)
		{
			try
			{
				this.sender.SetSessionKey(new KeyMaterial(storeType, store, password, content, flags));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Clones the byte content; store and password stay strings.
		/// </summary>
		public virtual void AddSessionWithBytes(int storeType, string store, string password, byte[] content)
		{
			try
			{
				this.sender.SetSessionKey(new KeyMaterial(storeType, store, password, (content != null) ? ((byte[])content.Clone()) : null));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Clones the byte store; content stays a string.
		/// </summary>
		public virtual void AddSessionKeyFirst(int storeType, byte[] store, string password, string content)
		{
			try
			{
				this.sender.SetSessionKey(new KeyMaterial(storeType, (store != null) ? ((byte[])store.Clone()) : null, password, content));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Byte store with flags; only the store is cloned.
		/// </summary>
		public virtual void AddSessionKeyFlags(int storeType, byte[] store, string password, string content, string flags)
		{
			try
			{
				this.sender.SetSessionKey(new KeyMaterial(storeType, (store != null) ? ((byte[])store.Clone()) : null, password, content, flags));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Clones both arrays independently, keeping null as null.
		/// </summary>
		public virtual void AddSessionTwoBlobs(int storeType, byte[] store, string password, byte[] content)
		{
			try
			{
				this.sender.SetSessionKey(new KeyMaterial(storeType, (store != null) ? ((byte[])store.Clone()) : null, password, (content != null) ? ((byte[])content.Clone()) : null));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// True when no session key is installed. The SessionKey members below throw
		/// NullReferenceException in that state.
		/// </summary>
		public virtual bool HasNoSessionKey()
		{
			bool flag;
			try
			{
				flag = (this.sender.GetSessionKey() == null);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
			return flag;
		}
		
		/// <summary>
		/// Reads the comment of the session key.
		/// </summary>
		public virtual string GetSessionKeyComment()
		{
			string text = this.sender.GetSessionKey().GetComment();
			return text;
		}
		
		/// <summary>
		/// Returns the session key data array; the three SetSessionKeyData-style setters write this
		/// field.
		/// </summary>
		public virtual byte[] GetSessionKeyData()
		{
			byte[] array = this.sender.GetSessionKey().GetData();
			return array;
		}
		
		/// <summary>
		/// Clones before storing the session key data.
		/// </summary>
		public virtual void SetSessionKeyData(byte[] data)
		{
			try
			{
				this.sender.GetSessionKey().SetData((data != null) ? ((byte[])data.Clone()) : null);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Stores the CopyRange slice as the session key data.
		/// </summary>
		public virtual void SetSessionKeyDataRange(byte[] data, int offset, int length)
		{
			try
			{
				this.sender.GetSessionKey().SetData(ByteConverter.CopyRange(data, offset, length));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Converts with ByteConverter.ToBytes into the session key data.
		/// </summary>
		public virtual void SetSessionKeyText(string value)
		{
			try
			{
				this.sender.GetSessionKey().SetData(ByteConverter.ToBytes(value));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the session key algorithm.
		/// </summary>
		public virtual string GetSessionKeyAlgorithm()
		{
			string text = this.sender.GetSessionKey().GetAlgorithm();
			return text;
		}
		
		/// <summary>
		/// Reads the session key format.
		/// </summary>
		public virtual string GetSessionKeyFormat()
		{
			string text = this.sender.GetSessionKey().GetFormat();
			return text;
		}
		
		/// <summary>
		/// Writes the session key path.
		/// </summary>
		public virtual void SetSessionKeyPath(string value)
		{
			try
			{
				this.sender.GetSessionKey().SetPath(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the session key fingerprint.
		/// </summary>
		public virtual string GetSessionKeyFingerprint()
		{
			string text = this.sender.GetSessionKey().GetFingerprint();
			return text;
		}
		
		/// <summary>
		/// Reads GetPublicName on the session key.
		/// </summary>
		public virtual string GetSessionKeyPublicName()
		{
			string text = this.sender.GetSessionKey().GetPublicName();
			return text;
		}
		
		/// <summary>
		/// Reads the session key user.
		/// </summary>
		public virtual string GetSessionKeyUser()
		{
			string text = this.sender.GetSessionKey().GetUser();
			return text;
		}
		
		/// <summary>
		/// Reads the session key protocol.
		/// </summary>
		public virtual string GetSessionKeyProtocol()
		{
			string text = this.sender.GetSessionKey().GetProtocol();
			return text;
		}
		
		/// <summary>
		/// Reads the session key curve.
		/// </summary>
		public virtual string GetSessionKeyCurve()
		{
			string text = this.sender.GetSessionKey().GetCurve();
			return text;
		}
		
		/// <summary>
		/// Reads the session key's encrypted flag.
		/// </summary>
		public virtual bool IsSessionKeyEncrypted()
		{
			bool flag = this.sender.GetSessionKey().IsEncrypted();
			return flag;
		}
		
		/// <summary>
		/// Reads the session key label.
		/// </summary>
		public virtual string GetSessionKeyLabel()
		{
			string text = this.sender.GetSessionKey().GetLabel();
			return text;
		}
		
		/// <summary>
		/// Reads the session key hash.
		/// </summary>
		public virtual string GetSessionKeyHash()
		{
			string text = this.sender.GetSessionKey().GetHash();
			return text;
		}
		
		/// <summary>
		/// Reads the session key version.
		/// </summary>
		public virtual string GetSessionKeyVersion()
		{
			string text = this.sender.GetSessionKey().GetVersion();
			return text;
		}
		
		/// <summary>
		/// Writes the session key name.
		/// </summary>
		public virtual void SetSessionKeyName(string value)
		{
			try
			{
				this.sender.GetSessionKey().SetName(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the session key length.
		/// </summary>
		public virtual int GetSessionKeyLength()
		{
			int num = this.sender.GetSessionKey().GetLength();
			return num;
		}
		
		/// <summary>
		/// Reads the session key subject.
		/// </summary>
		public virtual string GetSessionKeySubject()
		{
			string text = this.sender.GetSessionKey().GetSubject();
			return text;
		}
		
		/// <summary>
		/// Reads the session key issuer.
		/// </summary>
		public virtual string GetSessionKeyIssuer()
		{
			string text = this.sender.GetSessionKey().GetIssuer();
			return text;
		}
		
		/// <summary>
		/// Returns the session key thumbprint array as handed out.
		/// </summary>
		public virtual byte[] GetSessionKeyThumbprint()
		{
			byte[] array = this.sender.GetSessionKey().GetThumbprint();
			return array;
		}
		
		/// <summary>
		/// Clones before storing the blob, a separate field from the data.
		/// </summary>
		public virtual void SetSessionKeyBlob(byte[] data)
		{
			try
			{
				this.sender.GetSessionKey().SetBlob((data != null) ? ((byte[])data.Clone()) : null);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Stores the CopyRange slice as the session key blob.
		/// </summary>
		public virtual void SetSessionKeyBlobRange(byte[] data, int offset, int length)
		{
			try
			{
				this.sender.GetSessionKey().SetBlob(ByteConverter.CopyRange(data, offset, length));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Converts with ByteConverter.ToBytes into the session key blob.
		/// </summary>
		public virtual void SetSessionKeyBlobText(string value)
		{
			try
			{
				this.sender.GetSessionKey().SetBlob(ByteConverter.ToBytes(value));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the session key's own encoding string.
		/// </summary>
		public virtual string GetSessionKeyEncoding()
		{
			string text = this.sender.GetSessionKey().GetEncoding();
			return text;
		}
		
		/// <summary>
		/// Writes the session key encoding.
		/// </summary>
		public virtual void SetSessionKeyEncoding(string value)
		{
			try
			{
				this.sender.GetSessionKey().SetEncoding(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Returns the raw store code used by GetSessionKeyStoreTypeName.
		/// </summary>
		public virtual int GetSessionKeyStoreType()
		{
			int num = this.sender.GetSessionKey().GetStoreType();
			return num;
		}
		
		/// <summary>
		/// Uses the same code-to-name table as GetKeyStoreTypeName, read from the session key: for
		/// example 23 gives PKCS11 and 99 gives AUTO. Any code outside 0 to 23 and 99 becomes a
		/// ClientException.
		/// </summary>
		public virtual string GetSessionKeyStoreTypeName()
		{
			string text;
			try
			{
				int value = this.GetSessionKeyStoreType();
				int num = value;
				if (num != 0)
				{
					if (num != 1)
					{
						if (num != 2)
						{
							if (num != 3)
							{
								if (num != 4)
								{
									if (num != 5)
									{
										if (num != 6)
										{
											if (num != 7)
											{
												if (num != 8)
												{
													if (num != 9)
													{
														if (num != 10)
														{
															if (num != 11)
															{
																if (num != 12)
																{
																	if (num != 13)
																	{
																		if (num != 14)
																		{
																			if (num != 15)
																			{
																				if (num != 16)
																				{
																					if (num != 17)
																					{
																						if (num != 18)
																						{
																							if (num != 19)
																							{
																								if (num != 20)
																								{
																									if (num != 21)
																									{
																										if (num != 22)
																										{
																											if (num != 23)
																											{
																												if (num != 99)
																												{
																													// Reached only for a code with no name in the table.
																													throw new EdiException("The Enum value '" + value + "' is invalid.");
																												}
																												text = "AUTO";
																											}
																											else
																											{
																												text = "PKCS11";
																											}
																										}
																										else
																										{
																											text = "BCFKSBLOB";
																										}
																									}
																									else
																									{
																										text = "BCFKSFILE";
																									}
																								}
																								else
																								{
																									text = "SECURITY_KEY";
																								}
																							}
																							else
																							{
																								text = "JWKBLOB";
																							}
																						}
																						else
																						{
																							text = "JWKFILE";
																						}
																					}
																					else
																					{
																						text = "XMLBLOB";
																					}
																				}
																				else
																				{
																					text = "XMLFILE";
																				}
																			}
																			else
																			{
																				text = "PPKBLOB";
																			}
																		}
																		else
																		{
																			text = "PPKFILE";
																		}
																	}
																	else
																	{
																		text = "SSHPUBLIC_KEY_FILE";
																	}
																}
																else
																{
																	text = "P7BBLOB";
																}
															}
															else
															{
																text = "P7BFILE";
															}
														}
														else
														{
															text = "SSHPUBLIC_KEY_BLOB";
														}
													}
													else
													{
														text = "PUBLIC_KEY_BLOB";
													}
												}
												else
												{
													text = "PUBLIC_KEY_FILE";
												}
											}
											else
											{
												text = "PEMKEY_BLOB";
											}
										}
										else
										{
											text = "PEMKEY_FILE";
										}
									}
									else
									{
										text = "JKSBLOB";
									}
								}
								else
								{
									text = "JKSFILE";
								}
							}
							else
							{
								text = "PFXBLOB";
							}
						}
						else
						{
							text = "PFXFILE";
						}
					}
					else
					{
						text = "MACHINE";
					}
				}
				else
				{
					text = "USER";
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
			return text;
		}
		
		/// <summary>
		/// Stores the session key store code with no range check here.
		/// </summary>
		public virtual void SetSessionKeyStoreType(int value)
		{
			try
			{
				this.sender.GetSessionKey().SetStoreType(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Upper-cases the name and selects the same codes as SetKeyStoreTypeName, but applies them
		/// to the session key: "bcfksblob" selects 22. A null or unknown name is rewrapped as
		/// ClientException.
		/// </summary>
		public virtual void SetSessionKeyStoreTypeName(string value)
		{
			try
			{
				bool flag = value == null;
				if (flag)
				{
					// Rejects null before ToUpper is called.
					throw new EdiException("The Enum string value can't be null.");
				}
				string text;
				text = value.ToUpper();
				string text2 = text;
				if (text2 != null)
				{
					if (!(text2 == "USER"))
					{
						if (!(text2 == "MACHINE"))
						{
							if (!(text2 == "PFXFILE")) {
								if (!(text2 == "PFXBLOB")) {
									if (!(text2 == "JKSFILE")) {
										if (!(text2 == "JKSBLOB")) {
											if (!(text2 == "PEMKEY_FILE")) {
												if (!(text2 == "PEMKEY_BLOB")) {
													if (!(text2 == "PUBLIC_KEY_FILE")) {
														if (!(text2 == "PUBLIC_KEY_BLOB")) {
															if (!(text2 == "SSHPUBLIC_KEY_BLOB")) {
																if (!(text2 == "P7BFILE")) {
																	if (!(text2 == "P7BBLOB")) {
																		if (!(text2 == "SSHPUBLIC_KEY_FILE")) {
																			if (!(text2 == "PPKFILE")) {
																				if (!(text2 == "PPKBLOB")) {
																					if (!(text2 == "XMLFILE")) {
																						if (!(text2 == "XMLBLOB")) {
																							if (!(text2 == "JWKFILE")) {
																								if (!(text2 == "JWKBLOB")) {
																									if (!(text2 == "SECURITY_KEY")) {
																										if (!(text2 == "BCFKSFILE")) {
																											if (!(text2 == "BCFKSBLOB")) {
																												if (!(text2 == "PKCS11")) {
																													if (!(text2 == "AUTO")) {
																														// Quotes the caller's original spelling.
																														throw new EdiException("The Enum string value '" + value + "' is invalid.");
																													}
																													// Routed through the virtual SetSessionKeyStoreType,
																													// like the other name setters.
																													SetSessionKeyStoreType(99);
																												}
																												else {
																													SetSessionKeyStoreType(23);
																												}
																											}
																											else {
																												SetSessionKeyStoreType(22);
																											}
																										}
																										else {
																											SetSessionKeyStoreType(21);
																										}
																									}
																									else {
																										SetSessionKeyStoreType(20);
																									}
																								}
																								else {
																									SetSessionKeyStoreType(19);
																								}
																							}
																							else {
																								SetSessionKeyStoreType(18);
																							}
																						}
																						else {
																							SetSessionKeyStoreType(17);
																						}
																					}
																					else {
																						SetSessionKeyStoreType(16);
																					}
																				}
																				else {
																					SetSessionKeyStoreType(15);
																				}
																			}
																			else {
																				SetSessionKeyStoreType(14);
																			}
																		}
																		else {
																			SetSessionKeyStoreType(13);
																		}
																	}
																	else {
																		SetSessionKeyStoreType(12);
																	}
																}
																else {
																	SetSessionKeyStoreType(11);
																}
															}
															else {
																SetSessionKeyStoreType(10);
															}
														}
														else {
															SetSessionKeyStoreType(9);
														}
													}
													else {
														SetSessionKeyStoreType(8);
													}
												}
												else {
													SetSessionKeyStoreType(7);
												}
											}
											else {
												SetSessionKeyStoreType(6);
											}
										}
										else {
											SetSessionKeyStoreType(5);
										}
									}
									else {
										SetSessionKeyStoreType(4);
									}
								}
								else {
									SetSessionKeyStoreType(3);
								}
							}
							else {
								SetSessionKeyStoreType(2);
							}
						}
						else {
							SetSessionKeyStoreType(1);
						}
					}
					else {
						SetSessionKeyStoreType(0);
					}
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the session key store path.
		/// </summary>
		public virtual string GetSessionKeyStorePath()
		{
			string text = this.sender.GetSessionKey().GetStorePath();
			return text;
		}
		
		/// <summary>
		/// Writes the session key store path.
		/// </summary>
		public virtual void SetSessionKeyStorePath(string value)
		{
			try
			{
				this.sender.GetSessionKey().SetStorePath(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Returns the session key password as held.
		/// </summary>
		public virtual string GetSessionKeyPassword()
		{
			string text = this.sender.GetSessionKey().GetPassword();
			return text;
		}
		
		/// <summary>
		/// Reads the session key certificate string.
		/// </summary>
		public virtual string GetSessionKeyCertificate()
		{
			string text = this.sender.GetSessionKey().GetCertificate();
			return text;
		}
		
		/// <summary>
		/// Reads GetPrivate on the session key.
		/// </summary>
		public virtual string GetSessionKeyPrivate()
		{
			string text = this.sender.GetSessionKey().GetPrivate();
			return text;
		}
		
		/// <summary>
		/// Reads GetPublic on the session key.
		/// </summary>
		public virtual string GetSessionKeyPublic()
		{
			string text = this.sender.GetSessionKey().GetPublic();
			return text;
		}
		
		/// <summary>
		/// Reads the session key parameter.
		/// </summary>
		public virtual string GetSessionKeyParameter()
		{
			string text = this.sender.GetSessionKey().GetParameter();
			return text;
		}
		
		/// <summary>
		/// Writes the session key parameter.
		/// </summary>
		public virtual void SetSessionKeyParameter(string value)
		{
			try
			{
				this.sender.GetSessionKey().SetParameter(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the session key count.
		/// </summary>
		public virtual int GetSessionKeyCount()
		{
			int num = this.sender.GetSessionKey().GetCount();
			return num;
		}
		
		/// <summary>
		/// Writes the session key count with no range check here.
		/// </summary>
		public virtual void SetSessionKeyCount(int value)
		{
			try
			{
				this.sender.GetSessionKey().SetCount(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the session key info string.
		/// </summary>
		public virtual string GetSessionKeyInfo()
		{
			string text = this.sender.GetSessionKey().GetInfo();
			return text;
		}
		
		/// <summary>
		/// Installs an argument-less KeyMaterial through sender.SetCertificate. The KeyEntry
		/// members below read that slot through GetCertificate, so this family of Add methods feeds
		/// them.
		/// </summary>
		public virtual void AddEmptyKey()
		{
			try
			{
				this.sender.SetCertificate(new KeyMaterial());
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Builds the certificate-slot KeyMaterial from one string.
		/// </summary>
		public virtual void AddNamedKey(string value)
		{
			try
			{
				this.sender.SetCertificate(new KeyMaterial(value));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Clones the array before building the certificate-slot KeyMaterial.
		/// </summary>
		public virtual void AddBinaryKey(byte[] data)
		{
			try
			{
				this.sender.SetCertificate(new KeyMaterial((data != null) ? ((byte[])data.Clone()) : null));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Raw storeType in the shared numbering, installed in the certificate slot.
		/// </summary>
		public virtual void AddKeyWithDetails(int storeType, string store, string password, string content)
		{
			try
			{
				this.sender.SetCertificate(new KeyMaterial(storeType, store, password, content));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Adds flags as the fifth argument; installed through SetCertificate.
		/// </summary>
		public virtual void AddKeyWithFlags(int storeType, string store, string password, string content, string flags)
		{
			try
			{
				this.sender.SetCertificate(new KeyMaterial(storeType, store, password, content, flags));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Clones the byte content; store and password stay strings.
		/// </summary>
		public virtual void AddKeyWithBytes(int storeType, string store, string password, byte[] content)
		{
			try
			{
				this.sender.SetCertificate(new KeyMaterial(storeType, store, password, (content != null) ? ((byte[])content.Clone()) : null));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Clones the byte store; content stays a string.
		/// </summary>
		public virtual void AddKeyKeyFirst(int storeType, byte[] store, string password, string content)
		{
			try
			{
				this.sender.SetCertificate(new KeyMaterial(storeType, (store != null) ? ((byte[])store.Clone()) : null, password, content));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Byte store with flags; only the store is cloned.
		/// </summary>
		public virtual void AddKeyKeyFlags(int storeType, byte[] store, string password, string content, string flags)
		{
			try
			{
				this.sender.SetCertificate(new KeyMaterial(storeType, (store != null) ? ((byte[])store.Clone()) : null, password, content, flags));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Clones both arrays independently for the certificate slot.
		/// </summary>
		public virtual void AddKeyTwoBlobs(int storeType, byte[] store, string password, byte[] content)
		{
			try
			{
				this.sender.SetCertificate(new KeyMaterial(storeType, (store != null) ? ((byte[])store.Clone()) : null, password, (content != null) ? ((byte[])content.Clone()) : null));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// True when sender.GetCertificate() is null, the slot filled by the AddKey methods above.
		/// The KeyEntry getters below would throw NullReferenceException in that state.
		/// </summary>
		public virtual bool HasNoKeyEntry()
		{
			bool flag;
			try
			{
				flag = (this.sender.GetCertificate() == null);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
			return flag;
		}
		
		/// <summary>
		/// Reads the comment from the certificate slot.
		/// </summary>
		public virtual string GetKeyEntryComment()
		{
			string text = this.sender.GetCertificate().GetComment();
			return text;
		}
		
		/// <summary>
		/// Returns the data array of the certificate-slot key as handed out.
		/// </summary>
		public virtual byte[] GetKeyEntryData()
		{
			byte[] array = this.sender.GetCertificate().GetData();
			return array;
		}
		
		/// <summary>
		/// Clones before storing the data of the certificate-slot key.
		/// </summary>
		public virtual void SetKeyEntryData(byte[] data)
		{
			try
			{
				this.sender.GetCertificate().SetData((data != null) ? ((byte[])data.Clone()) : null);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Stores the CopyRange slice as the data of the certificate-slot key.
		/// </summary>
		public virtual void SetKeyEntryDataRange(byte[] data, int offset, int length)
		{
			try
			{
				this.sender.GetCertificate().SetData(ByteConverter.CopyRange(data, offset, length));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Converts with ByteConverter.ToBytes into the data of the certificate-slot key.
		/// </summary>
		public virtual void SetKeyEntryText(string value)
		{
			try
			{
				this.sender.GetCertificate().SetData(ByteConverter.ToBytes(value));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the algorithm of the certificate-slot key.
		/// </summary>
		public virtual string GetKeyEntryAlgorithm()
		{
			string text = this.sender.GetCertificate().GetAlgorithm();
			return text;
		}
		
		/// <summary>
		/// Reads the format of the certificate-slot key.
		/// </summary>
		public virtual string GetKeyEntryFormat()
		{
			string text = this.sender.GetCertificate().GetFormat();
			return text;
		}
		
		/// <summary>
		/// Writes the path of the certificate-slot key.
		/// </summary>
		public virtual void SetKeyEntryPath(string value)
		{
			try
			{
				this.sender.GetCertificate().SetPath(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the fingerprint of the certificate-slot key.
		/// </summary>
		public virtual string GetKeyEntryFingerprint()
		{
			string text = this.sender.GetCertificate().GetFingerprint();
			return text;
		}
		
		/// <summary>
		/// Reads GetPublicName on the certificate-slot key.
		/// </summary>
		public virtual string GetKeyEntryPublicName()
		{
			string text = this.sender.GetCertificate().GetPublicName();
			return text;
		}
		
		/// <summary>
		/// Reads the user of the certificate-slot key.
		/// </summary>
		public virtual string GetKeyEntryUser()
		{
			string text = this.sender.GetCertificate().GetUser();
			return text;
		}
		
		/// <summary>
		/// Reads the protocol of the certificate-slot key.
		/// </summary>
		public virtual string GetKeyEntryProtocol()
		{
			string text = this.sender.GetCertificate().GetProtocol();
			return text;
		}
		
		/// <summary>
		/// Reads the curve of the certificate-slot key.
		/// </summary>
		public virtual string GetKeyEntryCurve()
		{
			string text = this.sender.GetCertificate().GetCurve();
			return text;
		}
		
		/// <summary>
		/// Reads the encrypted flag of the certificate-slot key.
		/// </summary>
		public virtual bool IsKeyEntryEncrypted()
		{
			bool flag = this.sender.GetCertificate().IsEncrypted();
			return flag;
		}
		
		/// <summary>
		/// Reads the label of the certificate-slot key.
		/// </summary>
		public virtual string GetKeyEntryLabel()
		{
			string text = this.sender.GetCertificate().GetLabel();
			return text;
		}
		
		/// <summary>
		/// Reads the hash of the certificate-slot key.
		/// </summary>
		public virtual string GetKeyEntryHash()
		{
			string text = this.sender.GetCertificate().GetHash();
			return text;
		}
		
		/// <summary>
		/// Reads the version of the certificate-slot key.
		/// </summary>
		public virtual string GetKeyEntryVersion()
		{
			string text = this.sender.GetCertificate().GetVersion();
			return text;
		}
		
		/// <summary>
		/// Writes the name of the certificate-slot key.
		/// </summary>
		public virtual void SetKeyEntryName(string value)
		{
			try
			{
				this.sender.GetCertificate().SetName(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the length of the certificate-slot key.
		/// </summary>
		public virtual int GetKeyEntryLength()
		{
			int num = this.sender.GetCertificate().GetLength();
			return num;
		}
		
		/// <summary>
		/// Reads the subject of the certificate-slot key.
		/// </summary>
		public virtual string GetKeyEntrySubject()
		{
			string text = this.sender.GetCertificate().GetSubject();
			return text;
		}
		
		/// <summary>
		/// Reads the issuer of the certificate-slot key.
		/// </summary>
		public virtual string GetKeyEntryIssuer()
		{
			string text = this.sender.GetCertificate().GetIssuer();
			return text;
		}
		
		/// <summary>
		/// Returns the thumbprint array of the certificate-slot key.
		/// </summary>
		public virtual byte[] GetKeyEntryThumbprint()
		{
			byte[] array = this.sender.GetCertificate().GetThumbprint();
			return array;
		}
		
		/// <summary>
		/// Clones before storing the blob of the certificate-slot key.
		/// </summary>
		public virtual void SetKeyEntryBlob(byte[] data)
		{
			try
			{
				this.sender.GetCertificate().SetBlob((data != null) ? ((byte[])data.Clone()) : null);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Stores the CopyRange slice as the blob of the certificate-slot key.
		/// </summary>
		public virtual void SetKeyEntryBlobRange(byte[] data, int offset, int length)
		{
			try
			{
				this.sender.GetCertificate().SetBlob(ByteConverter.CopyRange(data, offset, length));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Converts with ByteConverter.ToBytes into the blob of the certificate-slot key.
		/// </summary>
		public virtual void SetKeyEntryBlobText(string value)
		{
			try
			{
				this.sender.GetCertificate().SetBlob(ByteConverter.ToBytes(value));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the encoding of the certificate-slot key.
		/// </summary>
		public virtual string GetKeyEntryEncoding()
		{
			string text = this.sender.GetCertificate().GetEncoding();
			return text;
		}
		
		/// <summary>
		/// Writes the encoding of the certificate-slot key.
		/// </summary>
		public virtual void SetKeyEntryEncoding(string value)
		{
			try
			{
				this.sender.GetCertificate().SetEncoding(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Returns the raw store code of the certificate-slot key.
		/// </summary>
		public virtual int GetKeyEntryStoreType()
		{
			int num = this.sender.GetCertificate().GetStoreType();
			return num;
		}
		
		/// <summary>
		/// Same table as GetKeyStoreTypeName, applied to the certificate slot: for example 1 gives
		/// MACHINE and 14 gives PPKFILE. Other codes throw and are rewrapped as ClientException.
		/// </summary>
		public virtual string GetKeyEntryStoreTypeName()
		{
			string text;
			try
			{
				int value = this.GetKeyEntryStoreType();
				int num = value;
				if (num != 0)
				{
					if (num != 1)
					{
						if (num != 2)
						{
							if (num != 3)
							{
								if (num != 4)
								{
									if (num != 5)
									{
										if (num != 6)
										{
											if (num != 7)
											{
												if (num != 8)
												{
													if (num != 9)
													{
														if (num != 10)
														{
															if (num != 11)
															{
																if (num != 12)
																{
																	if (num != 13)
																	{
																		if (num != 14)
																		{
																			if (num != 15)
																			{
																				if (num != 16)
																				{
																					if (num != 17)
																					{
																						if (num != 18)
																						{
																							if (num != 19)
																							{
																								if (num != 20)
																								{
																									if (num != 21)
																									{
																										if (num != 22)
																										{
																											if (num != 23)
																											{
																												if (num != 99)
																												{
																													// Reached for a code outside 0 to 23 and 99.
																													throw new EdiException("The Enum value '" + value + "' is invalid.");
																												}
																												text = "AUTO";
																											}
																											else
																											{
																												text = "PKCS11";
																											}
																										}
																										else
																										{
																											text = "BCFKSBLOB";
																										}
																									}
																									else
																									{
																										text = "BCFKSFILE";
																									}
																								}
																								else
																								{
																									text = "SECURITY_KEY";
																								}
																							}
																							else
																							{
																								text = "JWKBLOB";
																							}
																						}
																						else
																						{
																							text = "JWKFILE";
																						}
																					}
																					else
																					{
																						text = "XMLBLOB";
																					}
																				}
																				else
																				{
																					text = "XMLFILE";
																				}
																			}
																			else
																			{
																				text = "PPKBLOB";
																			}
																		}
																		else
																		{
																			text = "PPKFILE";
																		}
																	}
																	else
																	{
																		text = "SSHPUBLIC_KEY_FILE";
																	}
																}
																else
																{
																	text = "P7BBLOB";
																}
															}
															else
															{
																text = "P7BFILE";
															}
														}
														else
														{
															text = "SSHPUBLIC_KEY_BLOB";
														}
													}
													else
													{
														text = "PUBLIC_KEY_BLOB";
													}
												}
												else
												{
													text = "PUBLIC_KEY_FILE";
												}
											}
											else
											{
												text = "PEMKEY_BLOB";
											}
										}
										else
										{
											text = "PEMKEY_FILE";
										}
									}
									else
									{
										text = "JKSBLOB";
									}
								}
								else
								{
									text = "JKSFILE";
								}
							}
							else
							{
								text = "PFXBLOB";
							}
						}
						else
						{
							text = "PFXFILE";
						}
					}
					else
					{
						text = "MACHINE";
					}
				}
				else
				{
					text = "USER";
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
			return text;
		}
		
		/// <summary>
		/// Stores the store code of the certificate-slot key with no range check here.
		/// </summary>
		public virtual void SetKeyEntryStoreType(int value)
		{
			try
			{
				this.sender.GetCertificate().SetStoreType(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Name-to-code mapping for the certificate slot. The name is upper-cased first, so
		/// "xmlfile" selects 16; null and unknown names end as ClientException.
		/// </summary>
		public virtual void SetKeyEntryStoreTypeName(string value)
		{
			try
			{
				bool flag = value == null;
				if (flag)
				{
					// Null is rejected before ToUpper is called.
					throw new EdiException("The Enum string value can't be null.");
				}
				string text;
				text = value.ToUpper();
				string text2 = text;
				if (text2 != null)
				{
					if (!(text2 == "USER"))
					{
						if (!(text2 == "MACHINE"))
						{
							if (!(text2 == "PFXFILE"))
							{
								if (!(text2 == "PFXBLOB"))
								{
									if (!(text2 == "JKSFILE"))
									{
										if (!(text2 == "JKSBLOB"))
										{
											if (!(text2 == "PEMKEY_FILE"))
											{
												if (!(text2 == "PEMKEY_BLOB"))
												{
													if (!(text2 == "PUBLIC_KEY_FILE"))
													{
														if (!(text2 == "PUBLIC_KEY_BLOB"))
														{
															if (!(text2 == "SSHPUBLIC_KEY_BLOB"))
															{
																if (!(text2 == "P7BFILE"))
																{
																	if (!(text2 == "P7BBLOB"))
																	{
																		if (!(text2 == "SSHPUBLIC_KEY_FILE"))
																		{
																			if (!(text2 == "PPKFILE"))
																			{
																				if (!(text2 == "PPKBLOB"))
																				{
																					if (!(text2 == "XMLFILE"))
																					{
																						if (!(text2 == "XMLBLOB"))
																						{
																							if (!(text2 == "JWKFILE"))
																							{
																								if (!(text2 == "JWKBLOB"))
																								{
																									if (!(text2 == "SECURITY_KEY"))
																									{
																										if (!(text2 == "BCFKSFILE"))
																										{
																											if (!(text2 == "BCFKSBLOB"))
																											{
																												if (!(text2 == "PKCS11"))
																												{
																													if (!(text2 == "AUTO"))
																													{
																														// Quotes the caller's original text.
																														throw new EdiException("The Enum string value '" + value + "' is invalid.");
																													}
																													// Routed through the virtual SetKeyEntryStoreType.
																													SetKeyEntryStoreType(99);
																												}
																												else
																												{
																													SetKeyEntryStoreType(23);
																												}
																											}
																											else
																											{
																												SetKeyEntryStoreType(22);
																											}
																										}
																										else
																										{
																											SetKeyEntryStoreType(21);
																										}
																									}
																									else
																									{
																										SetKeyEntryStoreType(20);
																									}
																								}
																								else
																								{
																									SetKeyEntryStoreType(19);
																								}
																							}
																							else
																							{
																								SetKeyEntryStoreType(18);
																							}
																						}
																						else
																						{
																							SetKeyEntryStoreType(17);
																						}
																					}
																					else
																					{
																						SetKeyEntryStoreType(16);
																					}
																				}
																				else
																				{
																					SetKeyEntryStoreType(15);
																				}
																			}
																			else
																			{
																				SetKeyEntryStoreType(14);
																			}
																		}
																		else
																		{
																			SetKeyEntryStoreType(13);
																		}
																	}
																	else
																	{
																		SetKeyEntryStoreType(12);
																	}
																}
																else
																{
																	SetKeyEntryStoreType(11);
																}
															}
															else
															{
																SetKeyEntryStoreType(10);
															}
														}
														else
														{
															SetKeyEntryStoreType(9);
														}
													}
													else
													{
														SetKeyEntryStoreType(8);
													}
												}
												else
												{
													SetKeyEntryStoreType(7);
												}
											}
											else
											{
												SetKeyEntryStoreType(6);
											}
										}
										else
										{
											SetKeyEntryStoreType(5);
										}
									}
									else
									{
										SetKeyEntryStoreType(4);
									}
								}
								else
								{
									SetKeyEntryStoreType(3);
								}
							}
							else
							{
								SetKeyEntryStoreType(2);
							}
						}
						else
						{
							SetKeyEntryStoreType(1);
						}
					}
					else
					{
						SetKeyEntryStoreType(0);
					}
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the store path of the certificate-slot key.
		/// </summary>
		public virtual string GetKeyEntryStorePath()
		{
			string text = this.sender.GetCertificate().GetStorePath();
			return text;
		}
		
		/// <summary>
		/// Writes the store path of the certificate-slot key.
		/// </summary>
		public virtual void SetKeyEntryStorePath(string value)
		{
			try
			{
				this.sender.GetCertificate().SetStorePath(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Returns the password of the certificate-slot key as held.
		/// </summary>
		public virtual string GetKeyEntryPassword()
		{
			string text = this.sender.GetCertificate().GetPassword();
			return text;
		}
		
		/// <summary>
		/// Reads the certificate string of the key held in the certificate slot.
		/// </summary>
		public virtual string GetKeyEntryCertificate()
		{
			string text = this.sender.GetCertificate().GetCertificate();
			return text;
		}
		
		/// <summary>
		/// Reads GetPrivate on the certificate-slot key.
		/// </summary>
		public virtual string GetKeyEntryPrivate()
		{
			string text = this.sender.GetCertificate().GetPrivate();
			return text;
		}
		
		/// <summary>
		/// Reads GetPublic on the certificate-slot key.
		/// </summary>
		public virtual string GetKeyEntryPublic()
		{
			string text = this.sender.GetCertificate().GetPublic();
			return text;
		}
		
		/// <summary>
		/// Reads the parameter of the certificate-slot key.
		/// </summary>
		public virtual string GetKeyEntryParameter()
		{
			string text = this.sender.GetCertificate().GetParameter();
			return text;
		}
		
		/// <summary>
		/// Writes the parameter of the certificate-slot key.
		/// </summary>
		public virtual void SetKeyEntryParameter(string value)
		{
			try
			{
				this.sender.GetCertificate().SetParameter(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the count of the certificate-slot key.
		/// </summary>
		public virtual int GetKeyEntryCount()
		{
			int num = this.sender.GetCertificate().GetCount();
			return num;
		}
		
		/// <summary>
		/// Writes the count of the certificate-slot key with no range check.
		/// </summary>
		public virtual void SetKeyEntryCount(int value)
		{
			try
			{
				this.sender.GetCertificate().SetCount(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the info string of the certificate-slot key.
		/// </summary>
		public virtual string GetKeyEntryInfo()
		{
			string text = this.sender.GetCertificate().GetInfo();
			return text;
		}
		
		/// <summary>
		/// Installs an argument-less KeyMaterial through sender.SetCredentials. The AgentKey
		/// members further down read that slot through GetCredentials, so this family of Add
		/// methods feeds them, not the KeyEntry getters.
		/// </summary>
		public virtual void AddEmptyKeyEntry()
		{
			try
			{ 
				this.sender.SetCredentials(new KeyMaterial());
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Builds the credentials-slot KeyMaterial from one string.
		/// </summary>
		public virtual void AddNamedKeyEntry(string value)
		{
			try
			{
				this.sender.SetCredentials(new KeyMaterial(value));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Clones the array before building the credentials-slot KeyMaterial.
		/// </summary>
		public virtual void AddBinaryKeyEntry(byte[] data)
		{
			try
			{
				this.sender.SetCredentials(new KeyMaterial((data != null) ? ((byte[])data.Clone()) : null));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Raw storeType in the shared numbering, installed in the credentials slot.
		/// </summary>
		public virtual void AddKeyEntryWithDetails(int storeType, string store, string password, string content)
		{
			try
			{
				this.sender.SetCredentials(new KeyMaterial(storeType, store, password, content));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Adds flags as the fifth argument; installed through SetCredentials.
		/// </summary>
		public virtual void AddKeyEntryWithFlags(int storeType, string store, string password, string content, string flags)
		{
			try
			{
				this.sender.SetCredentials(new KeyMaterial(storeType, store, password, content, flags));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Clones the byte content; store and password stay strings.
		/// </summary>
		public virtual void AddKeyEntryWithBytes(int storeType, string store, string password, byte[] content)
		{
			try
			{
				this.sender.SetCredentials(new KeyMaterial(storeType, store, password, (content != null) ? ((byte[])content.Clone()) : null));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Clones the byte store; content stays a string.
		/// </summary>
		public virtual void AddKeyEntryKeyFirst(int storeType, byte[] store, string password, string content)
		{
			try
			{
				this.sender.SetCredentials(new KeyMaterial(storeType, (store != null) ? ((byte[])store.Clone()) : null, password, content));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Byte store with flags; only the store is cloned.
		/// </summary>
		public virtual void AddKeyEntryKeyFlags(int storeType, byte[] store, string password, string content, string flags)
		{
			try
			{
				this.sender.SetCredentials(new KeyMaterial(storeType, (store != null) ? ((byte[])store.Clone()) : null, password, content, flags));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Clones both arrays independently for the credentials slot.
		/// </summary>
		public virtual void AddKeyEntryTwoBlobs(int storeType, byte[] store, string password, byte[] content)
		{
			try
			{
				this.sender.SetCredentials(new KeyMaterial(storeType, (store != null) ? ((byte[])store.Clone()) : null, password, (content != null) ? ((byte[])content.Clone()) : null));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// True when sender.GetPublicKey() is null. No method in this class fills that slot, so it
		/// holds whatever the sender itself sets, and the PublicKey members below throw
		/// NullReferenceException while it is null.
		/// </summary>
		public virtual bool HasNoPublicKey()
		{
			bool flag;
			try
			{
				flag = (this.sender.GetPublicKey() == null);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
			return flag;
		}
		
		/// <summary>
		/// Reads the public key comment.
		/// </summary>
		public virtual string GetPublicKeyComment()
		{
			string text = this.sender.GetPublicKey().GetComment();
			return text;
		}
		
		/// <summary>
		/// Returns the public key data array as handed out.
		/// </summary>
		public virtual byte[] GetPublicKeyData()
		{
			byte[] array = this.sender.GetPublicKey().GetData();
			return array;
		}
		
		/// <summary>
		/// Clones before storing the public key data.
		/// </summary>
		public virtual void SetPublicKeyData(byte[] data)
		{
			try
			{
				this.sender.GetPublicKey().SetData((data != null) ? ((byte[])data.Clone()) : null);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Stores the CopyRange slice as the public key data.
		/// </summary>
		public virtual void SetPublicKeyDataRange(byte[] data, int offset, int length)
		{
			try
			{
				this.sender.GetPublicKey().SetData(ByteConverter.CopyRange(data, offset, length));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Converts with ByteConverter.ToBytes into the public key data.
		/// </summary>
		public virtual void SetPublicKeyText(string value)
		{
			try
			{
				this.sender.GetPublicKey().SetData(ByteConverter.ToBytes(value));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the public key algorithm.
		/// </summary>
		public virtual string GetPublicKeyAlgorithm()
		{
			string text = this.sender.GetPublicKey().GetAlgorithm();
			return text;
		}
		
		/// <summary>
		/// Reads the public key format.
		/// </summary>
		public virtual string GetPublicKeyFormat()
		{
			string text = this.sender.GetPublicKey().GetFormat();
			return text;
		}
		
		/// <summary>
		/// Writes the public key path.
		/// </summary>
		public virtual void SetPublicKeyPath(string value)
		{
			try
			{
				this.sender.GetPublicKey().SetPath(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the public key fingerprint.
		/// </summary>
		public virtual string GetPublicKeyFingerprint()
		{
			string text = this.sender.GetPublicKey().GetFingerprint();
			return text;
		}
		
		/// <summary>
		/// Reads GetPublicName on the public key.
		/// </summary>
		public virtual string GetPublicKeyPublicName()
		{
			string text = this.sender.GetPublicKey().GetPublicName();
			return text;
		}
		
		/// <summary>
		/// Reads the public key user.
		/// </summary>
		public virtual string GetPublicKeyUser()
		{
			string text = this.sender.GetPublicKey().GetUser();
			return text;
		}
		
		/// <summary>
		/// Reads the public key protocol.
		/// </summary>
		public virtual string GetPublicKeyProtocol()
		{
			string text = this.sender.GetPublicKey().GetProtocol();
			return text;
		}
		
		/// <summary>
		/// Reads the public key curve.
		/// </summary>
		public virtual string GetPublicKeyCurve()
		{
			string text = this.sender.GetPublicKey().GetCurve();
			return text;
		}
		
		/// <summary>
		/// Reads the public key's encrypted flag.
		/// </summary>
		public virtual bool IsPublicKeyEncrypted()
		{
			bool flag = this.sender.GetPublicKey().IsEncrypted();
			return flag;
		}
		
		/// <summary>
		/// Reads the public key label.
		/// </summary>
		public virtual string GetPublicKeyLabel()
		{
			string text = this.sender.GetPublicKey().GetLabel();
			return text;
		}
		
		/// <summary>
		/// Reads the public key hash.
		/// </summary>
		public virtual string GetPublicKeyHash()
		{
			string text = this.sender.GetPublicKey().GetHash();
			return text;
		}
		
		/// <summary>
		/// Reads the public key version.
		/// </summary>
		public virtual string GetPublicKeyVersion()
		{
			string text = this.sender.GetPublicKey().GetVersion();
			return text;
		}
		
		/// <summary>
		/// Writes the public key name.
		/// </summary>
		public virtual void SetPublicKeyName(string value)
		{
			try
			{
				this.sender.GetPublicKey().SetName(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the public key length.
		/// </summary>
		public virtual int GetPublicKeyLength()
		{
			int num = this.sender.GetPublicKey().GetLength();
			return num;
		}
		
		/// <summary>
		/// Reads the public key subject.
		/// </summary>
		public virtual string GetPublicKeySubject()
		{
			string text = this.sender.GetPublicKey().GetSubject();
			return text;
		}
		
		/// <summary>
		/// Reads the public key issuer.
		/// </summary>
		public virtual string GetPublicKeyIssuer()
		{
			string text = this.sender.GetPublicKey().GetIssuer();
			return text;
		}
		
		/// <summary>
		/// Returns the public key thumbprint array.
		/// </summary>
		public virtual byte[] GetPublicKeyThumbprint()
		{
			byte[] array = this.sender.GetPublicKey().GetThumbprint();
			return array;
		}
		
		/// <summary>
		/// Clones before storing the public key blob.
		/// </summary>
		public virtual void SetPublicKeyBlob(byte[] data)
		{
			try
			{
				this.sender.GetPublicKey().SetBlob((data != null) ? ((byte[])data.Clone()) : null);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Stores the CopyRange slice as the public key blob.
		/// </summary>
		public virtual void SetPublicKeyBlobRange(byte[] data, int offset, int length)
		{
			try
			{
				this.sender.GetPublicKey().SetBlob(ByteConverter.CopyRange(data, offset, length));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Converts with ByteConverter.ToBytes into the public key blob.
		/// </summary>
		public virtual void SetPublicKeyBlobText(string value)
		{
			try
			{
				this.sender.GetPublicKey().SetBlob(ByteConverter.ToBytes(value));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the public key's encoding string.
		/// </summary>
		public virtual string GetPublicKeyEncoding()
		{
			string text = this.sender.GetPublicKey().GetEncoding();
			return text;
		}
		
		/// <summary>
		/// Writes the public key encoding.
		/// </summary>
		public virtual void SetPublicKeyEncoding(string value)
		{
			try
			{
				this.sender.GetPublicKey().SetEncoding(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Returns the raw store code of the public key.
		/// </summary>
		public virtual int GetPublicKeyStoreType()
		{
			int num = this.sender.GetPublicKey().GetStoreType();
			return num;
		}
		
		/// <summary>
		/// Same code-to-name table as the other key slots, read from the public key: for example 8
		/// gives PUBLIC_KEY_FILE and 13 gives SSHPUBLIC_KEY_FILE. Unknown codes throw and are
		/// rewrapped.
		/// </summary>
		public virtual string GetPublicKeyStoreTypeName()
		{
			string text;
			try
			{
				int value = this.GetPublicKeyStoreType();
				int num = value;
				if (num != 0)
				{
					if (num != 1)
					{
						if (num != 2)
						{
							if (num != 3)
							{
								if (num != 4)
								{
									if (num != 5)
									{
										if (num != 6)
										{
											if (num != 7)
											{
												if (num != 8)
												{
													if (num != 9)
													{
														if (num != 10)
														{
															if (num != 11)
															{
																if (num != 12)
																{
																	if (num != 13)
																	{
																		if (num != 14)
																		{
																			if (num != 15)
																			{
																				if (num != 16)
																				{
																					if (num != 17)
																					{
																						if (num != 18)
																						{
																							if (num != 19)
																							{
																								if (num != 20)
																								{
																									if (num != 21)
																									{
																										if (num != 22)
																										{
																											if (num != 23)
																											{
																												if (num != 99)
																												{
																													// Reached for a code with no entry.
																													throw new EdiException("The Enum value '" + value + "' is invalid.");
																												}
																												text = "AUTO";
																											}
																											else
																											{
																												text = "PKCS11";
																											}
																										}
																										else
																										{
																											text = "BCFKSBLOB";
																										}
																									}
																									else
																									{
																										text = "BCFKSFILE";
																									}
																								}
																								else
																								{
																									text = "SECURITY_KEY";
																								}
																							}
																							else
																							{
																								text = "JWKBLOB";
																							}
																						}
																						else
																						{
																							text = "JWKFILE";
																						}
																					}
																					else
																					{
																						text = "XMLBLOB";
																					}
																				}
																				else
																				{
																					text = "XMLFILE";
																				}
																			}
																			else
																			{
																				text = "PPKBLOB";
																			}
																		}
																		else
																		{
																			text = "PPKFILE";
																		}
																	}
																	else
																	{
																		text = "SSHPUBLIC_KEY_FILE";
																	}
																}
																else
																{
																	text = "P7BBLOB";
																}
															}
															else
															{
																text = "P7BFILE";
															}
														}
														else
														{
															text = "SSHPUBLIC_KEY_BLOB";
														}
													}
													else
													{
														text = "PUBLIC_KEY_BLOB";
													}
												}
												else
												{
													text = "PUBLIC_KEY_FILE";
												}
											}
											else
											{
												text = "PEMKEY_BLOB";
											}
										}
										else
										{
											text = "PEMKEY_FILE";
										}
									}
									else
									{
										text = "JKSBLOB";
									}
								}
								else
								{
									text = "JKSFILE";
								}
							}
							else
							{
								text = "PFXBLOB";
							}
						}
						else
						{
							text = "PFXFILE";
						}
					}
					else
					{
						text = "MACHINE";
					}
				}
				else
				{
					text = "USER";
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
			return text;
		}
		
		/// <summary>
		/// Stores the public key store code with no range check.
		/// </summary>
		public virtual void SetPublicKeyStoreType(int value)
		{
			try
			{
				this.sender.GetPublicKey().SetStoreType(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Name-to-code mapping for the public key. "ssHpublic_key_blob" upper-cases to
		/// SSHPUBLIC_KEY_BLOB and selects 10; null and unknown names end as ClientException.
		/// </summary>
		public virtual void SetPublicKeyStoreTypeName(string value)
		{
			try
			{
				bool flag = value == null;
				if (flag)
				{
					// Null is rejected before ToUpper is called.
					throw new EdiException("The Enum string value can't be null.");
				}
				string text;
				text = value.ToUpper();
				string text2 = text;
				if (text2 != null)
				{
					if (!(text2 == "USER"))
					{
						if (!(text2 == "MACHINE"))
						{
							if (!(text2 == "PFXFILE"))
							{
								if (!(text2 == "PFXBLOB"))
								{
									if (!(text2 == "JKSFILE"))
									{
										if (!(text2 == "JKSBLOB"))
										{
											if (!(text2 == "PEMKEY_FILE"))
											{
												if (!(text2 == "PEMKEY_BLOB"))
												{
													if (!(text2 == "PUBLIC_KEY_FILE"))
													{
														if (!(text2 == "PUBLIC_KEY_BLOB"))
														{
															if (!(text2 == "SSHPUBLIC_KEY_BLOB"))
															{
																if (!(text2 == "P7BFILE"))
																{
																	if (!(text2 == "P7BBLOB"))
																	{
																		if (!(text2 == "SSHPUBLIC_KEY_FILE"))
																		{
																			if (!(text2 == "PPKFILE"))
																			{
																				if (!(text2 == "PPKBLOB"))
																				{
																					if (!(text2 == "XMLFILE"))
																					{
																						if (!(text2 == "XMLBLOB"))
																						{
																							if (!(text2 == "JWKFILE"))
																							{
																								if (!(text2 == "JWKBLOB"))
																								{
																									if (!(text2 == "SECURITY_KEY"))
																									{
																										if (!(text2 == "BCFKSFILE"))
																										{
																											if (!(text2 == "BCFKSBLOB"))
																											{
																												if (!(text2 == "PKCS11"))
																												{
																													if (!(text2 == "AUTO"))
																													{
																														// Quotes the caller's original text.
																														throw new EdiException("The Enum string value '" + value + "' is invalid.");
																													}
																													// Routed through the virtual SetPublicKeyStoreType.
																													SetPublicKeyStoreType(99);
																												}
																												else
																												{
																													SetPublicKeyStoreType(23);
																												}
																											}
																											else
																											{
																												SetPublicKeyStoreType(22);
																											}
																										}
																										else
																										{
																											SetPublicKeyStoreType(21);
																										}
																									}
																									else
																									{
																										SetPublicKeyStoreType(20);
																									}
																								}
																								else
																								{
																									SetPublicKeyStoreType(19);
																								}
																							}
																							else
																							{
																								SetPublicKeyStoreType(18);
																							}
																						}
																						else
																						{
																							SetPublicKeyStoreType(17);
																						}
																					}
																					else
																					{
																						SetPublicKeyStoreType(16);
																					}
																				}
																				else
																				{
																					SetPublicKeyStoreType(15);
																				}
																			}
																			else
																			{
																				SetPublicKeyStoreType(14);
																			}
																		}
																		else
																		{
																			SetPublicKeyStoreType(13);
																		}
																	}
																	else
																	{
																		SetPublicKeyStoreType(12);
																	}
																}
																else
																{
																	SetPublicKeyStoreType(11);
																}
															}
															else
															{
																SetPublicKeyStoreType(10);
															}
														}
														else
														{
															SetPublicKeyStoreType(9);
														}
													}
													else
													{
														SetPublicKeyStoreType(8);
													}
												}
												else
												{
													SetPublicKeyStoreType(7);
												}
											}
											else
											{
												SetPublicKeyStoreType(6);
											}
										}
										else
										{
											SetPublicKeyStoreType(5);
										}
									}
									else
									{
										SetPublicKeyStoreType(4);
									}
								}
								else
								{
									SetPublicKeyStoreType(3);
								}
							}
							else
							{
								SetPublicKeyStoreType(2);
							}
						}
						else
						{
							SetPublicKeyStoreType(1);
						}
					}
					else
					{
						SetPublicKeyStoreType(0);
					}
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the public key store path.
		/// </summary>
		public virtual string GetPublicKeyStorePath()
		{
			string text = this.sender.GetPublicKey().GetStorePath();
			return text;
		}
		
		/// <summary>
		/// Writes the public key store path.
		/// </summary>
		public virtual void SetPublicKeyStorePath(string value)
		{
			try
			{
				this.sender.GetPublicKey().SetStorePath(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Returns the public key password as held.
		/// </summary>
		public virtual string GetPublicKeyPassword()
		{
			string text = this.sender.GetPublicKey().GetPassword();
			return text;
		}
		
		/// <summary>
		/// Reads the public key certificate string.
		/// </summary>
		public virtual string GetPublicKeyCertificate()
		{
			string text = this.sender.GetPublicKey().GetCertificate();
			return text;
		}
		
		/// <summary>
		/// Reads GetPrivate on the public key.
		/// </summary>
		public virtual string GetPublicKeyPrivate()
		{
			string text = this.sender.GetPublicKey().GetPrivate();
			return text;
		}
		
		/// <summary>
		/// Reads GetPublic on the public key.
		/// </summary>
		public virtual string GetPublicKeyPublic()
		{
			string text = this.sender.GetPublicKey().GetPublic();
			return text;
		}
		
		/// <summary>
		/// Reads the public key parameter.
		/// </summary>
		public virtual string GetPublicKeyParameter()
		{
			string text = this.sender.GetPublicKey().GetParameter();
			return text;
		}
		
		/// <summary>
		/// Writes the public key parameter.
		/// </summary>
		public virtual void SetPublicKeyParameter(string value)
		{
			try
			{
				this.sender.GetPublicKey().SetParameter(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the public key count.
		/// </summary>
		public virtual int GetPublicKeyCount()
		{
			int num = this.sender.GetPublicKey().GetCount();
			return num;
		}
		
		/// <summary>
		/// Writes the public key count with no range check.
		/// </summary>
		public virtual void SetPublicKeyCount(int value)
		{
			try
			{
				this.sender.GetPublicKey().SetCount(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the public key info string.
		/// </summary>
		public virtual string GetPublicKeyInfo()
		{
			string text = this.sender.GetPublicKey().GetInfo();
			return text;
		}
		
		/// <summary>
		/// Reads the file mode code the constructor seeds with 0.
		/// </summary>
		public virtual int GetFileMode()
		{
			int num = this.sender.GetFileMode();
			return num;
		}
		
		/// <summary>
		/// Maps 0 to AUTOMATIC, 1 to PLATFORM and 2 to INTERNAL. A fresh facade therefore reports
		/// AUTOMATIC, and a code such as 3 ends as ClientException.
		/// </summary>
		public virtual string GetFileModeName()
		{
			string text;
			try
			{
				int value = this.GetFileMode();
				int num = value;
				if (num != 0)
				{
					if (num != 1)
					{
						if (num != 2)
						{
							throw new EdiException("The Enum value '" + value + "' is invalid.");
						}
						text = "INTERNAL";
					}
					else
					{
						text = "PLATFORM";
					}
				}
				else
				{
					text = "AUTOMATIC";
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
			return text;
		}
		
		/// <summary>
		/// Writes the file mode code with no range check here.
		/// </summary>
		public virtual void SetFileMode(int value)
		{
			try
			{
				this.sender.SetFileMode(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Upper-cases the name and selects 0, 1 or 2, so "platform" selects 1. Null and unknown
		/// names throw EdiException, which is rewrapped.
		/// </summary>
		public virtual void SetFileModeName(string value)
		{
			try
			{
				bool flag = value == null;
				if (flag)
				{
					// Null is rejected before ToUpper is called.
					throw new EdiException("The Enum string value can't be null.");
				}
				string text;
				text = value.ToUpper();
				string text2 = text;
				if (text2 != null)
				{
					if (!(text2 == "AUTOMATIC"))
					{
						if (!(text2 == "PLATFORM"))
						{
							if (!(text2 == "INTERNAL"))
							{
								// Quotes the caller's original text.
								throw new EdiException("The Enum string value '" + value + "' is invalid.");
							}
							this.SetFileMode(2);
						}
						else
						{
							this.SetFileMode(1);
						}
					}
					else
					{
						this.SetFileMode(0);
					}
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// True when sender.GetCredentials() is null, the slot the AddKeyEntry methods fill. The
		/// AgentKey members below dereference it without checking.
		/// </summary>
		public virtual bool HasNoAgentKey()
		{
			bool flag;
			try
			{
				flag = (this.sender.GetCredentials() == null);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
			return flag;
		}
		
		/// <summary>
		/// Reads the comment of the credentials-slot key.
		/// </summary>
		public virtual string GetAgentKeyComment()
		{
			string text = this.sender.GetCredentials().GetComment();
			return text;
		}
		
		/// <summary>
		/// Returns the data array of the credentials-slot key.
		/// </summary>
		public virtual byte[] GetAgentKeyData()
		{
			byte[] array = this.sender.GetCredentials().GetData();
			return array;
		}
		
		/// <summary>
		/// Clones before storing the data of the credentials-slot key.
		/// </summary>
		public virtual void SetAgentKeyData(byte[] data)
		{
			try
			{
				this.sender.GetCredentials().SetData((data != null) ? ((byte[])data.Clone()) : null);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Stores the CopyRange slice as the data of the credentials-slot key.
		/// </summary>
		public virtual void SetAgentKeyDataRange(byte[] data, int offset, int length)
		{
			try
			{
				this.sender.GetCredentials().SetData(ByteConverter.CopyRange(data, offset, length));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Converts with ByteConverter.ToBytes into the data of the credentials-slot key.
		/// </summary>
		public virtual void SetAgentKeyText(string value)
		{
			try
			{
				this.sender.GetCredentials().SetData(ByteConverter.ToBytes(value));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the algorithm of the credentials-slot key.
		/// </summary>
		public virtual string GetAgentKeyAlgorithm()
		{
			string text = this.sender.GetCredentials().GetAlgorithm();
			return text;
		}
		
		/// <summary>
		/// Reads the format of the credentials-slot key.
		/// </summary>
		public virtual string GetAgentKeyFormat()
		{
			string text = this.sender.GetCredentials().GetFormat();
			return text;
		}
		
		/// <summary>
		/// Writes the path of the credentials-slot key.
		/// </summary>
		public virtual void SetAgentKeyPath(string value)
		{
			try
			{
				this.sender.GetCredentials().SetPath(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the fingerprint of the credentials-slot key.
		/// </summary>
		public virtual string GetAgentKeyFingerprint()
		{
			string text = this.sender.GetCredentials().GetFingerprint();
			return text;
		}
		
		/// <summary>
		/// Reads GetPublicName on the credentials-slot key.
		/// </summary>
		public virtual string GetAgentKeyPublicName()
		{
			string text = this.sender.GetCredentials().GetPublicName();
			return text;
		}
		
		/// <summary>
		/// Reads the user of the credentials-slot key.
		/// </summary>
		public virtual string GetAgentKeyUser()
		{
			string text = this.sender.GetCredentials().GetUser();
			return text;
		}
		
		/// <summary>
		/// Reads the protocol of the credentials-slot key.
		/// </summary>
		public virtual string GetAgentKeyProtocol()
		{
			string text = this.sender.GetCredentials().GetProtocol();
			return text;
		}
		
		/// <summary>
		/// Reads the curve of the credentials-slot key.
		/// </summary>
		public virtual string GetAgentKeyCurve()
		{
			string text = this.sender.GetCredentials().GetCurve();
			return text;
		}
		
		/// <summary>
		/// Reads the encrypted flag of the credentials-slot key.
		/// </summary>
		public virtual bool IsAgentKeyEncrypted()
		{
			bool flag = this.sender.GetCredentials().IsEncrypted();
			return flag;
		}
		
		/// <summary>
		/// Reads the label of the credentials-slot key.
		/// </summary>
		public virtual string GetAgentKeyLabel()
		{
			string text = this.sender.GetCredentials().GetLabel();
			return text;
		}
		
		/// <summary>
		/// Reads the hash of the credentials-slot key.
		/// </summary>
		public virtual string GetAgentKeyHash()
		{
			string text = this.sender.GetCredentials().GetHash();
			return text;
		}
		
		/// <summary>
		/// Reads the version of the credentials-slot key.
		/// </summary>
		public virtual string GetAgentKeyVersion()
		{
			string text = this.sender.GetCredentials().GetVersion();
			return text;
		}
		
		/// <summary>
		/// Writes the name of the credentials-slot key.
		/// </summary>
		public virtual void SetAgentKeyName(string value)
		{
			try
			{
				this.sender.GetCredentials().SetName(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the length of the credentials-slot key.
		/// </summary>
		public virtual int GetAgentKeyLength()
		{
			int num = this.sender.GetCredentials().GetLength();
			return num;
		}
		
		/// <summary>
		/// Reads the subject of the credentials-slot key.
		/// </summary>
		public virtual string GetAgentKeySubject()
		{
			string text = this.sender.GetCredentials().GetSubject();
			return text;
		}
		
		/// <summary>
		/// Reads the issuer of the credentials-slot key.
		/// </summary>
		public virtual string GetAgentKeyIssuer()
		{
			string text = this.sender.GetCredentials().GetIssuer();
			return text;
		}
		
		/// <summary>
		/// Returns the thumbprint array of the credentials-slot key.
		/// </summary>
		public virtual byte[] GetAgentKeyThumbprint()
		{
			byte[] array = this.sender.GetCredentials().GetThumbprint();
			return array;
		}
		
		/// <summary>
		/// Clones before storing the blob of the credentials-slot key.
		/// </summary>
		public virtual void SetAgentKeyBlob(byte[] data)
		{
			try
			{
				this.sender.GetCredentials().SetBlob((data != null) ? ((byte[])data.Clone()) : null);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Stores the CopyRange slice as the blob of the credentials-slot key.
		/// </summary>
		public virtual void SetAgentKeyBlobRange(byte[] data, int offset, int length)
		{
			try
			{
				this.sender.GetCredentials().SetBlob(ByteConverter.CopyRange(data, offset, length));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Converts with ByteConverter.ToBytes into the blob of the credentials-slot key.
		/// </summary>
		public virtual void SetAgentKeyBlobText(string value)
		{
			try
			{
				this.sender.GetCredentials().SetBlob(ByteConverter.ToBytes(value));
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the encoding of the credentials-slot key.
		/// </summary>
		public virtual string GetAgentKeyEncoding()
		{
			string text = this.sender.GetCredentials().GetEncoding();
			return text;
		}
		
		/// <summary>
		/// Writes the encoding of the credentials-slot key.
		/// </summary>
		public virtual void SetAgentKeyEncoding(string value)
		{
			try
			{
				this.sender.GetCredentials().SetEncoding(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Returns the raw store code of the credentials-slot key.
		/// </summary>
		public virtual int GetAgentKeyStoreType()
		{
			int num = this.sender.GetCredentials().GetStoreType();
			return num;
		}
		
		/// <summary>
		/// Same table as the other key slots, applied to the credentials slot: for example 3 gives
		/// PFXBLOB and 21 gives BCFKSFILE. Other codes throw and leave as ClientException.
		/// </summary>
		public virtual string GetAgentKeyStoreTypeName()
		{
			string text;
			try
			{
				int value = this.GetAgentKeyStoreType();
				int num = value;
				if (num != 0)
				{
					if (num != 1)
					{
						if (num != 2)
						{
							if (num != 3)
							{
								if (num != 4)
								{
									if (num != 5)
									{
										if (num != 6)
										{
											if (num != 7)
											{
												if (num != 8)
												{
													if (num != 9)
													{
														if (num != 10)
														{
															if (num != 11)
															{
																if (num != 12)
																{
																	if (num != 13)
																	{
																		if (num != 14)
																		{
																			if (num != 15)
																			{
																				if (num != 16)
																				{
																					if (num != 17)
																					{
																						if (num != 18)
																						{
																							if (num != 19)
																							{
																								if (num != 20)
																								{
																									if (num != 21)
																									{
																										if (num != 22)
																										{
																											if (num != 23)
																											{
																												if (num != 99)
																												{
																													// Reached for a code outside 0 to 23 and 99.
																													throw new EdiException("The Enum value '" + value + "' is invalid.");
																												}
																												text = "AUTO";
																											}
																											else
																											{
																												text = "PKCS11";
																											}
																										}
																										else
																										{
																											text = "BCFKSBLOB";
																										}
																									}
																									else
																									{
																										text = "BCFKSFILE";
																									}
																								}
																								else
																								{
																									text = "SECURITY_KEY";
																								}
																							}
																							else
																							{
																								text = "JWKBLOB";
																							}
																						}
																						else
																						{
																							text = "JWKFILE";
																						}
																					}
																					else
																					{
																						text = "XMLBLOB";
																					}
																				}
																				else
																				{
																					text = "XMLFILE";
																				}
																			}
																			else
																			{
																				text = "PPKBLOB";
																			}
																		}
																		else
																		{
																			text = "PPKFILE";
																		}
																	}
																	else
																	{
																		text = "SSHPUBLIC_KEY_FILE";
																	}
																}
																else
																{
																	text = "P7BBLOB";
																}
															}
															else
															{
																text = "P7BFILE";
															}
														}
														else
														{
															text = "SSHPUBLIC_KEY_BLOB";
														}
													}
													else
													{
														text = "PUBLIC_KEY_BLOB";
													}
												}
												else
												{
													text = "PUBLIC_KEY_FILE";
												}
											}
											else
											{
												text = "PEMKEY_BLOB";
											}
										}
										else
										{
											text = "PEMKEY_FILE";
										}
									}
									else
									{
										text = "JKSBLOB";
									}
								}
								else
								{
									text = "JKSFILE";
								}
							}
							else
							{
								text = "PFXBLOB";
							}
						}
						else
						{
							text = "PFXFILE";
						}
					}
					else
					{
						text = "MACHINE";
					}
				}
				else
				{
					text = "USER";
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
			return text;
		}
		
		/// <summary>
		/// Stores the store code of the credentials-slot key with no range check.
		/// </summary>
		public virtual void SetAgentKeyStoreType(int value)
		{
			try
			{
				this.sender.GetCredentials().SetStoreType(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Name-to-code mapping for the credentials slot; "security_key" selects 20. Null and
		/// unknown names end as ClientException.
		/// </summary>
		public virtual void SetAgentKeyStoreTypeName(string value)
		{
			try
			{
				bool flag = value == null;
				if (flag)
				{
					// Null is rejected before ToUpper is called.
					throw new EdiException("The Enum string value can't be null.");
				}
				string text;
				text = value.ToUpper();
				string text2 = text;
				if (text2 != null)
				{
					if (!(text2 == "USER"))
					{
						if (!(text2 == "MACHINE"))
						{
							if (!(text2 == "PFXFILE"))
							{
								if (!(text2 == "PFXBLOB"))
								{
									if (!(text2 == "JKSFILE"))
									{
										if (!(text2 == "JKSBLOB"))
										{
											if (!(text2 == "PEMKEY_FILE"))
											{
												if (!(text2 == "PEMKEY_BLOB"))
												{
													if (!(text2 == "PUBLIC_KEY_FILE"))
													{
														if (!(text2 == "PUBLIC_KEY_BLOB"))
														{
															if (!(text2 == "SSHPUBLIC_KEY_BLOB"))
															{
																if (!(text2 == "P7BFILE"))
																{
																	if (!(text2 == "P7BBLOB"))
																	{
																		if (!(text2 == "SSHPUBLIC_KEY_FILE"))
																		{
																			if (!(text2 == "PPKFILE"))
																			{
																				if (!(text2 == "PPKBLOB"))
																				{
																					if (!(text2 == "XMLFILE"))
																					{
																						if (!(text2 == "XMLBLOB"))
																						{
																							if (!(text2 == "JWKFILE"))
																							{
																								if (!(text2 == "JWKBLOB"))
																								{
																									if (!(text2 == "SECURITY_KEY"))
																									{
																										if (!(text2 == "BCFKSFILE"))
																										{
																											if (!(text2 == "BCFKSBLOB"))
																											{
																												if (!(text2 == "PKCS11"))
																												{
																													if (!(text2 == "AUTO"))
																													{
																														// Quotes the caller's original text.
																														throw new EdiException("The Enum string value '" + value + "' is invalid.");
																													}
																													// Routed through the virtual SetAgentKeyStoreType.
																													SetAgentKeyStoreType(99);
																												}
																												else
																												{
																													SetAgentKeyStoreType(23);
																												}
																											}
																											else
																											{
																												SetAgentKeyStoreType(22);
																											}
																										}
																										else
																										{
																											SetAgentKeyStoreType(21);
																										}
																									}
																									else
																									{
																										SetAgentKeyStoreType(20);
																									}
																								}
																								else
																								{
																									SetAgentKeyStoreType(19);
																								}
																							}
																							else
																							{
																								SetAgentKeyStoreType(18);
																							}
																						}
																						else
																						{
																							SetAgentKeyStoreType(17);
																						}
																					}
																					else
																					{
																						SetAgentKeyStoreType(16);
																					}
																				}
																				else
																				{
																					SetAgentKeyStoreType(15);
																				}
																			}
																			else
																			{
																				SetAgentKeyStoreType(14);
																			}
																		}
																		else
																		{
																			SetAgentKeyStoreType(13);
																		}
																	}
																	else
																	{
																		SetAgentKeyStoreType(12);
																	}
																}
																else
																{
																	SetAgentKeyStoreType(11);
																}
															}
															else
															{
																SetAgentKeyStoreType(10);
															}
														}
														else
														{
															SetAgentKeyStoreType(9);
														}
													}
													else
													{
														SetAgentKeyStoreType(8);
													}
												}
												else
												{
													SetAgentKeyStoreType(7);
												}
											}
											else
											{
												SetAgentKeyStoreType(6);
											}
										}
										else
										{
											SetAgentKeyStoreType(5);
										}
									}
									else
									{
										SetAgentKeyStoreType(4);
									}
								}
								else
								{
									SetAgentKeyStoreType(3);
								}
							}
							else
							{
								SetAgentKeyStoreType(2);
							}
						}
						else
						{
							SetAgentKeyStoreType(1);
						}
					}
					else
					{
						SetAgentKeyStoreType(0);
					}
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the store path of the credentials-slot key.
		/// </summary>
		public virtual string GetAgentKeyStorePath()
		{
			string text = this.sender.GetCredentials().GetStorePath();
			return text;
		}
		
		/// <summary>
		/// Writes the store path of the credentials-slot key.
		/// </summary>
		public virtual void SetAgentKeyStorePath(string value)
		{
			try
			{
				this.sender.GetCredentials().SetStorePath(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Returns the password of the credentials-slot key as held.
		/// </summary>
		public virtual string GetAgentKeyPassword()
		{
			string text = this.sender.GetCredentials().GetPassword();
			return text;
		}
		
		/// <summary>
		/// Reads the certificate string of the credentials-slot key.
		/// </summary>
		public virtual string GetAgentKeyCertificate()
		{
			string text = this.sender.GetCredentials().GetCertificate();
			return text;
		}
		
		/// <summary>
		/// Reads GetPrivate on the credentials-slot key.
		/// </summary>
		public virtual string GetAgentKeyPrivate()
		{
			string text = this.sender.GetCredentials().GetPrivate();
			return text;
		}
		
		/// <summary>
		/// Reads GetPublic on the credentials-slot key.
		/// </summary>
		public virtual string GetAgentKeyPublic()
		{
			string text = this.sender.GetCredentials().GetPublic();
			return text;
		}
		
		/// <summary>
		/// Reads the parameter of the credentials-slot key.
		/// </summary>
		public virtual string GetAgentKeyParameter()
		{
			string text = this.sender.GetCredentials().GetParameter();
			return text;
		}
		
		/// <summary>
		/// Writes the parameter of the credentials-slot key.
		/// </summary>
		public virtual void SetAgentKeyParameter(string value)
		{
			try
			{
				this.sender.GetCredentials().SetParameter(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the count of the credentials-slot key.
		/// </summary>
		public virtual int GetAgentKeyCount()
		{
			int num = this.sender.GetCredentials().GetCount();
			return num;
		}
		
		/// <summary>
		/// Writes the count of the credentials-slot key with no range check.
		/// </summary>
		public virtual void SetAgentKeyCount(int value)
		{
			try
			{
				this.sender.GetCredentials().SetCount(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads the info string of the credentials-slot key.
		/// </summary>
		public virtual string GetAgentKeyInfo()
		{
			string text = this.sender.GetCredentials().GetInfo();
			return text;
		}
		
		/// <summary>
		/// Reads sender.GetBufferSize(), the member the constructor seeds with 3 and SetAuthPolicy
		/// writes.
		/// </summary>
		public virtual int GetAuthPolicy()
		{
			int num = this.sender.GetBufferSize();
			return num;
		}
		
		/// <summary>
		/// Maps 0 to AUTOMATIC, 1 to IMPLICIT, 2 to EXPLICIT and 3 to NONE. A fresh facade
		/// therefore reports NONE, and 4 ends as ClientException.
		/// </summary>
		public virtual string GetAuthPolicyName()
		{
			string text;
			try
			{
				int value = this.GetAuthPolicy();
				int num = value;
				if (num != 0)
				{
					if (num != 1)
					{
						if (num != 2)
						{
							if (num != 3)
							{
								throw new EdiException("The Enum value '" + value + "' is invalid.");
							}
							text = "NONE";
						}
						else
						{
							text = "EXPLICIT";
						}
					}
					else
					{
						text = "IMPLICIT";
					}
				}
				else
				{
					text = "AUTOMATIC";
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
			return text;
		}
		
		/// <summary>
		/// Writes sender.SetBufferSize(value) with no range check here.
		/// </summary>
		public virtual void SetAuthPolicy(int value)
		{
			try
			{
				this.sender.SetBufferSize(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Upper-cases the name and selects 0 to 3; "explicit" selects 2. Null and unknown names
		/// throw EdiException, which is rewrapped.
		/// </summary>
		public virtual void SetAuthPolicyName(string value)
		{
			try
			{
				bool flag = value == null;
				if (flag)
				{
					// Null is rejected before ToUpper is called.
					throw new EdiException("The Enum string value can't be null.");
				}
				string text;
				text = value.ToUpper();
				string text2 = text;
				if (text2 != null)
				{
					if (!(text2 == "AUTOMATIC"))
					{
						if (!(text2 == "IMPLICIT"))
						{
							if (!(text2 == "EXPLICIT"))
							{
								if (!(text2 == "NONE"))
								{	
									// Quotes the caller's original text.
									throw new EdiException("The Enum string value '" + value + "' is invalid.");
								}
								SetAuthPolicy(3);
							}
							else
							{
								SetAuthPolicy(2);
							}
						}
						else
						{
							SetAuthPolicy(1);
						}
					}
					else
					{
						SetAuthPolicy(0);
					}
				}
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads sender.GetPort(). SetKeepAliveInterval writes SetTimeout, the member the
		/// constructor seeds with 60.
		/// </summary>
		public virtual int GetKeepAliveInterval()
		{
			int num = this.sender.GetPort();
			return num;
		}
		
		/// <summary>
		/// Writes sender.SetTimeout(value) with no range check here.
		/// </summary>
		public virtual void SetKeepAliveInterval(int value)
		{
			try
			{
				this.sender.SetTimeout(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Reads sender.GetStatusText(); SetBanner writes SetAuthentication.
		/// </summary>
		public virtual string GetBanner()
		{
			string text = this.sender.GetStatusText();
			return text;
		}
		
		/// <summary>
		/// Writes sender.SetAuthentication(value), the member the constructor seeds.
		/// </summary>
		public virtual void SetBanner(string value)
		{
			try
			{
				this.sender.SetAuthentication(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Calls sender.DisconnectIfNeeded(); the sender decides whether there is anything to
		/// close.
		/// </summary>
		public virtual void Disconnect()
		{
			try
			{
				this.sender.DisconnectIfNeeded();
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Writes sender.SetUserName(value).
		/// </summary>
		public virtual void SetLocale(string value)
		{
			try
			{
				this.sender.SetUserName(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Returns the sender's conversion of value; an EdiException becomes ClientException.
		/// </summary>
		public virtual string ConvertEncoding(string value)
		{
			string text;
			try
			{
				text = this.sender.ConvertEncoding(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
			return text;
		}
		
		/// <summary>
		/// Passes all three strings to sender.Configure unchanged.
		/// </summary>
		public virtual void ConfigureTarget(string name, string value, string option)
		{
			try
			{
				this.sender.Configure(name, value, option);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Writes sender.SetServer(value).
		/// </summary>
		public virtual void SetRemoteRoot(string value)
		{
			try
			{
				this.sender.SetServer(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Calls sender.GetFileSize(value) and discards the result, so only its side effects and
		/// exceptions matter here.
		/// </summary>
		public virtual void SetPattern(string value)
		{
			try
			{
				this.sender.GetFileSize(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Calls sender.GetRemoteFileInfo(value) and discards the result.
		/// </summary>
		public virtual void SetWorkingFolder(string value)
		{
			try
			{
				this.sender.GetRemoteFileInfo(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Calls sender.ConnectTo(value).
		/// </summary>
		public virtual void SetRemoteFile(string value)
		{
			try
			{
				this.sender.ConnectTo(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Calls sender.LoginTo(value).
		/// </summary>
		public virtual void SetLocalFile(string value)
		{
			try
			{
				this.sender.LoginTo(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Calls sender.Abort().
		/// </summary>
		public virtual void CloseStream()
		{
			try
			{
				this.sender.Abort();
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Calls sender.CloseSession().
		/// </summary>
		public virtual void ResetStream()
		{
			try
			{
				this.sender.CloseSession();
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Calls sender.Clear().
		/// </summary>
		public virtual void ClearSession()
		{
			try
			{
				this.sender.Clear();
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Calls sender.ResetRequest(), a method on the sender, not the ResetRequest object that
		/// AddEmptyStream creates.
		/// </summary>
		public virtual void Reconnect()
		{
			try
			{
				this.sender.ResetRequest();
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Calls sender.SendFile(value).
		/// </summary>
		public virtual void OpenPath(string value)
		{
			try
			{
				this.sender.SendFile(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Calls sender.ResetConnection().
		/// </summary>
		public virtual void Reset()
		{
			try
			{
				this.sender.ResetConnection();
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}
		
		/// <summary>
		/// Calls sender.SendMdn(value).
		/// </summary>
		public virtual void Execute(string value)
		{
			try
			{
				this.sender.SendMdn(value);
			}
			catch (EdiException ex)
			{
				throw new ClientException(ex);
			}
		}

		/// <summary>
		/// Forwards to the host when one was given; with a null host the message is dropped. The
		/// callbacks below follow the same rule and add no wrapping, so an exception thrown by a
		/// host handler goes back to the sender.
		/// </summary>
		public virtual void OnLogMessage(string source, int level, string message)
		{
			bool flag = host == null;
			if (!flag)
			{
				host.RaiseLogMessage(source, level, message);
			}
		}

		/// <summary>
		/// Passes all five progress values through unchanged.
		/// </summary>
		public virtual void OnTransferProgress(string direction, string fileName, bool done, long bytesTransferred, string detail)
		{
			bool flag = host == null;
			if (!flag)
			{
				host.RaiseTransferProgress(direction, fileName, done, bytesTransferred, detail);
			}
		}

		/// <summary>
		/// Forwards the status code when a host exists.
		/// </summary>
		public virtual void OnStatusCode(int code)
		{
			bool flag = host == null;
			if (!flag)
			{
				host.RaiseStatusCode(code);
			}
		}

		/// <summary>
		/// Forwards the error code and description; nothing is thrown from here.
		/// </summary>
		public virtual void OnError(int code, string description)
		{
			bool flag = host == null;
			if (!flag)
			{
				host.RaiseError(code, description);
			}
		}

		/// <summary>
		/// The data array is passed on without a copy, so the host sees the same array the sender
		/// gave.
		/// </summary>
		public virtual void OnDataSent(string text, byte[] data)
		{
			bool flag = host == null;
			if (!flag)
			{
				host.RaiseDataSent(text, data);
			}
		}

		/// <summary>
		/// Forwards the code and text when a host exists.
		/// </summary>
		public virtual void OnProgressText(int code, string text)
		{
			bool flag = host == null;
			if (!flag)
			{
				host.RaiseProgressText(code, text);
			}
		}

		/// <summary>
		/// Forwards the authentication details, passing the data array by reference.
		/// </summary>
		public virtual void OnAuthenticate(string user, string method, string challenge, byte[] data)
		{
			bool flag = host == null;
			if (!flag)
			{
				host.RaiseAuthenticate(user, method, challenge, data);
			}
		}

		/// <summary>
		/// The accept array is handed to the host by reference, so any element the host sets is
		/// visible to the sender once this returns; with no host it is left as the sender passed
		/// it.
		/// </summary>
		public virtual void OnHostKeyVerify(byte[] hostKey, string fingerprint, string algorithm, string certificate, bool[] accept)
		{
			bool flag = host == null;
			if (!flag)
			{
				host.RaiseHostKeyVerify(hostKey, fingerprint, algorithm, certificate, accept);
			}
		}

		/// <summary>
		/// Forwards the prompt text when a host exists.
		/// </summary>
		public virtual void OnPrompt(string text)
		{
			bool flag = host == null;
			if (!flag)
			{
				host.RaisePrompt(text);
			}
		}

		/// <summary>
		/// Forwards the count when a host exists.
		/// </summary>
		public virtual void OnProgressCount(int count)
		{
			bool flag = host == null;
			if (!flag)
			{
				host.RaiseProgressCount(count);
			}
		}

		/// <summary>
		/// Forwards direction, offset, length and data unchanged; any check that length fits data
		/// is left to the host.
		/// </summary>
		public virtual void OnStreamData(int direction, long offset, int length, byte[] data)
		{
			bool flag = host == null;
			if (!flag)
			{
				host.RaiseStreamData(direction, offset, length, data);
			}
		}

	}
}
