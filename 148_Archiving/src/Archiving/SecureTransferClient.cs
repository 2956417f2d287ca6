/*
 * Turns one BlobRequestContext, created in the constructor and kept for the object's lifetime,
 * into flat getter, setter and action methods, and relays its callback methods to an optional
 * ClientListener. Each accessor reaches the context in one of four ways: directly, through a cast
 * view of it, through an object returned by one of its methods (Uy, GetLastResult, bP, pu, UJ,
 * UM), or through an indexed element of one of its collections. Setters and operations catch
 * EdiException and rethrow it as ClientException, while plain getters let exceptions through
 * unchanged. Paired Name methods translate integer codes to upper-case names and back through
 * switch tables. Dispose releases the context, after which members that touch it fail.
 */
using System;
#region Imports   

using System.Data.Common;
using System.IO;

#endregion



namespace Archiving
{
	/// <summary>
	///  Wraps a blob storage request context, exposes its settings and forwards its events to a listener.
	/// </summary>
	internal class SecureTransferClient: IBlobEventSink, IBlobRequestTarget, ISecureClient, IDisposable
	{ 
		#region Constructors

		/// <summary>
		/// Creates a new SecureTransferClient without a listener.
		/// </summary>
        public SecureTransferClient() : this((ClientListener)null)
		{
			// intentionally left blank...
		}

		/// <summary>
		/// Creates a new SecureTransferClient that reports its events to the given listener.
		/// </summary>
		/// <param name="listener">The listener that receives the events.</param>
        public SecureTransferClient(ClientListener listener) : this(listener, (object)null)
		{
			// intentionally left blank...
		}
		#endregion
		#region Fields 

        /// <summary>
        /// The single request context that every accessor and operation forwards to. It is set in
        /// the constructor and set back to null by Dispose, so any member that reads it after
        /// Dispose throws NullReferenceException.
        /// </summary>
        private BlobRequestContext context = null;

        /// <summary>
        /// Receiver for the Notify callbacks and assigned only in the constructor. It may be null,
        /// in which case every Notify method returns without doing anything.
        /// </summary>
        private ClientListener listener = null;

		#endregion
		#region Constructors

        /// <summary>
        /// Full constructor that the two shorter ones chain into, passing null for whatever they
        /// leave out. It stores the listener first and then builds and primes the context, so the
        /// listener field is already set when context setup runs.
        /// </summary>
        public SecureTransferClient(ClientListener listener, object owner)
        {
            this.listener = listener;
            try
            {
                // The context receives this object as its first argument, and again as its second
                // when owner is null; a non-null owner replaces only the second argument. For
                // example, new SecureTransferClient(l) passes (this, this), while new
                // SecureTransferClient(l, o) passes (this, o).
                this.context = new BlobRequestContext(this, owner == null ? this : owner);
                // The following calls seed the context directly, through the same entry points
                // that SetEngineTag, SetCipherMode, SetEngineHost, SetEngineEnabled,
                // SetTransferMode and SetTransferBufferSize use later with caller values, rather
                // than through those wrappers.
                this.context.SetRawRequestUri("");
                this.context.j(0);
                this.context.w("");
                this.context.V(false);
                this.context.su(0);
                this.context.ddE(60);
            }
            catch (EdiException)
            {
            }
        }

		#endregion
        #region IDispose

        /// <summary>
        /// Disposes the context once and drops the reference, so a second call finds the field null
        /// and returns without doing anything. The Notify callbacks still work afterwards because
        /// they touch only the listener, but every context-backed member then throws
        /// NullReferenceException.
        /// </summary>
        public void Dispose()
        {
            if (this.context != null)
            {
                this.context.Dispose();
                this.context = null;
            }
        }

		#endregion

		#region Public+Methods+for+Attributes

        /// <summary>
        /// Plain getters like this one read straight from the context without a try block. An
        /// EdiException raised while reading therefore reaches the caller unwrapped, unlike with
        /// the setters, which convert it.
        /// </summary>
        public virtual string GetEngineText()
        {
            string value = this.context.GetAccessKey();
            return value;
        }

        /// <summary>
        /// All setters follow one pattern: they forward the value to the context, and if the
        /// context throws EdiException they rethrow it as a ClientException built from the caught
        /// exception. Other exception types are not caught and pass through as they are.
        /// </summary>
        public virtual void SetEngineText(string value)
        {
            try
            {
                this.context.SetAccessKey(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The index selects an element of the list returned by the context's GetSignedIdentifiers
        /// and is not range-checked here. The element is cast to ClientItem, so an element of
        /// another type throws InvalidCastException.
        /// </summary>
        public virtual string GetItemText(int index)
        {
            string value = ((ClientItem)this.context.GetSignedIdentifiers()[index]).b();
            return value;
        }

        /// <summary>
        /// Writes through the same indexed ClientItem that GetItemText reads from. Only an
        /// EdiException from the element's setter is converted; a bad index or a failed cast
        /// surfaces as its own exception type, even though both happen inside the try.
        /// </summary>
        public virtual void SetItemText(int index, string value)
        {
            try
            {
                ((ClientItem)this.context.GetSignedIdentifiers()[index]).s(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// GetItemValue and SetItemValue pair the element's q reader with its w writer. The
        /// identifier list is looked up again on each call, so if the list changes between calls,
        /// the same index can reach a different element.
        /// </summary>
        public virtual string GetItemValue(int index)
        {
            string value = ((ClientItem)this.context.GetSignedIdentifiers()[index]).q();
            return value;
        }

        public virtual void SetItemValue(int index, string value)
        {
            try
            {
                ((ClientItem)this.context.GetSignedIdentifiers()[index]).w(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The label and caption accessors below repeat the same indexed ClientItem access with
        /// other element members (M with c, and A with L). The index has to be valid for the
        /// identifier list at the moment of each call.
        /// </summary>
        public virtual string GetItemLabel(int index)
        {
            string value = ((ClientItem)this.context.GetSignedIdentifiers()[index]).M();
            return value;
        }

        public virtual void SetItemLabel(int index, string value)
        {
            try
            {
                ((ClientItem)this.context.GetSignedIdentifiers()[index]).c(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetItemCaption(int index)
        {
            string value = ((ClientItem)this.context.GetSignedIdentifiers()[index]).A();
            return value;
        }

        public virtual void SetItemCaption(int index, string value)
        {
            try
            {
                ((ClientItem)this.context.GetSignedIdentifiers()[index]).L(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads the account through the context's GetAccount; SetEngineInfo writes the same
        /// property through SetAccount, so the two form a matched pair despite their names.
        /// </summary>
        public virtual string GetEngineInfo()
        {
            string value = this.context.GetAccount();
            return value;
        }

        public virtual void SetEngineInfo(string value)
        {
            try
            {
                this.context.SetAccount(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the raw request URI. The constructor sets this through SetRawRequestUri before
        /// any caller can change it with SetEngineTag.
        /// </summary>
        public virtual string GetEngineTag()
        {
            string value = this.context.GetRawRequestUri();
            return value;
        }

        public virtual void SetEngineTag(string value)
        {
            try
            {
                this.context.SetRawRequestUri(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the array that the context's GetRequestBody gives back, without making a copy
        /// here.
        /// </summary>
        public virtual byte[] GetEngineBytes()
        {
            byte[] value = this.context.GetRequestBody();
            return value;
        }

        /// <summary>
        /// Hands the caller's array to SetRequestBody as it is. Unlike the certificate byte
        /// setters, no Clone is made here, so whether later changes to the array by the caller show
        /// up depends on SetRequestBody.
        /// </summary>
        public virtual void SetEngineBytes(byte[] value)
        {
            try
            {
                this.context.SetRequestBody(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Passes the array, offset and length through ByteConverter.BQ and stores what BQ returns
        /// as the request body. No offset or length check is done in this method.
        /// </summary>
        public virtual void SetEngineBytesRange(byte[] value, int offset, int length)
        {
            try
            {
                this.context.SetRequestBody(ByteConverter.BQ(value, offset, length));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Converts the text with TextCodec2.V, passing as the second argument whatever the
        /// context's ov returns at that moment, and stores the result as the request body. The same
        /// text can therefore produce a different body if ov reports something else.
        /// </summary>
        public virtual void SetEngineEncodedText(string value)
        {
            try
            {
                this.context.SetRequestBody(TextCodec2.V(value, this.context.ov()));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The delimiter accessors are one-to-one forwards to the context's GetDelimiter and
        /// SetDelimiter.
        /// </summary>
        public virtual string GetEngineTitle()
        {
            string value = this.context.GetDelimiter();
            return value;
        }

        public virtual void SetEngineTitle(string value)
        {
            try
            {
                this.context.SetDelimiter(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The marker accessors are one-to-one forwards to GetMarker and SetMarker on the context.
        /// </summary>
        public virtual string GetEngineName()
        {
            string value = this.context.GetMarker();
            return value;
        }

        public virtual void SetEngineName(string value)
        {
            try
            {
                this.context.SetMarker(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The entry accessors index into the list from the context's GetBlobItems and cast each
        /// element to SessionState. GetEntryText has no setter counterpart, so the summary text is
        /// read-only through this class.
        /// </summary>
        public virtual string GetEntryText(int index)
        {
            string value = ((SessionState)this.context.GetBlobItems()[index]).GetSummaryText();
            return value;
        }

        public virtual string GetEntryKey(int index)
        {
            string value = ((SessionState)this.context.GetBlobItems()[index]).GetNotesText();
            return value;
        }

        /// <summary>
        /// Writes the notes text that GetEntryKey reads, on the SessionState at the given index.
        /// The list is looked up afresh on every call.
        /// </summary>
        public virtual void SetEntryKey(int index, string value)
        {
            try
            {
                ((SessionState)this.context.GetBlobItems()[index]).SetNotesText(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// GetEntryData and SetEntryData pair SessionState's GetUrlText and SetUrlText on the
        /// indexed element.
        /// </summary>
        public virtual string GetEntryData(int index)
        {
            string value = ((SessionState)this.context.GetBlobItems()[index]).GetUrlText();
            return value;
        }

        public virtual void SetEntryData(int index, string value)
        {
            try
            {
                ((SessionState)this.context.GetBlobItems()[index]).SetUrlText(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the entry's GetLastTick value as a long. Nothing is computed here; the value is
        /// passed on unchanged.
        /// </summary>
        public virtual long GetEntrySize(int index)
        {
            long value = ((SessionState)this.context.GetBlobItems()[index]).GetLastTick();
            return value;
        }

        /// <summary>
        /// The path accessors pair SessionState's GetTagText and SetTagText.
        /// </summary>
        public virtual string GetEntryPath(int index)
        {
            string value = ((SessionState)this.context.GetBlobItems()[index]).GetTagText();
            return value;
        }

        public virtual void SetEntryPath(int index, string value)
        {
            try
            {
                ((SessionState)this.context.GetBlobItems()[index]).SetTagText(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The value accessors pair SessionState's GetKeyText and SetKeyText.
        /// </summary>
        public virtual string GetEntryValue(int index)
        {
            string value = ((SessionState)this.context.GetBlobItems()[index]).GetKeyText();
            return value;
        }

        public virtual void SetEntryValue(int index, string value)
        {
            try
            {
                ((SessionState)this.context.GetBlobItems()[index]).SetKeyText(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Read-only: there is no setter wrapper for the entry's GetValueText. The same holds for
        /// the hash, directory, read-only, mode, modified, length, created, exists and attribute
        /// accessors that follow.
        /// </summary>
        public virtual string GetEntryOwner(int index)
        {
            string value = ((SessionState)this.context.GetBlobItems()[index]).GetValueText();
            return value;
        }

        public virtual string GetEntryHash(int index)
        {
            string value = ((SessionState)this.context.GetBlobItems()[index]).GetNameText();
            return value;
        }

        /// <summary>
        /// The boolean comes straight from the indexed entry's GetIsLocked and is returned
        /// unchanged.
        /// </summary>
        public virtual bool GetEntryIsDirectory(int index)
        {
            bool value = ((SessionState)this.context.GetBlobItems()[index]).GetIsLocked();
            return value;
        }

        /// <summary>
        /// Returns the indexed entry's GetIsHidden flag unchanged.
        /// </summary>
        public virtual bool GetEntryIsReadOnly(int index)
        {
            bool value = ((SessionState)this.context.GetBlobItems()[index]).GetIsHidden();
            return value;
        }

        /// <summary>
        /// Returns the entry's GetRetryCount as the mode value. No name table exists for this code
        /// in this class.
        /// </summary>
        public virtual int GetEntryMode(int index)
        {
            int value = ((SessionState)this.context.GetBlobItems()[index]).GetRetryCount();
            return value;
        }

        /// <summary>
        /// Returns the entry's GetCodeText string as it is.
        /// </summary>
        public virtual string GetEntryModified(int index)
        {
            string value = ((SessionState)this.context.GetBlobItems()[index]).GetCodeText();
            return value;
        }

        public virtual string GetEntryAccessed(int index)
        {
            string value = ((SessionState)this.context.GetBlobItems()[index]).GetTypeText();
            return value;
        }

        /// <summary>
        /// Writes through SetTypeText, the counterpart of the GetTypeText read in GetEntryAccessed;
        /// this is the only writable one among the later entry fields.
        /// </summary>
        public virtual void SetEntryAccessed(int index, string value)
        {
            try
            {
                ((SessionState)this.context.GetBlobItems()[index]).SetTypeText(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the entry's GetDeadline as a long, passed through without conversion.
        /// </summary>
        public virtual long GetEntryLength(int index)
        {
            long value = ((SessionState)this.context.GetBlobItems()[index]).GetDeadline();
            return value;
        }

        public virtual string GetEntryCreated(int index)
        {
            string value = ((SessionState)this.context.GetBlobItems()[index]).GetLabelText();
            return value;
        }

        public virtual bool GetEntryExists(int index)
        {
            bool value = ((SessionState)this.context.GetBlobItems()[index]).GetIsEnabled();
            return value;
        }

        /// <summary>
        /// Returns the entry's GetLevel as the attributes value; no bit decoding is done here.
        /// </summary>
        public virtual int GetEntryAttributes(int index)
        {
            int value = ((SessionState)this.context.GetBlobItems()[index]).GetLevel();
            return value;
        }

        /// <summary>
        /// The counter accessors index into the list from GetBlockList and cast each element to
        /// TextCursor. Text and limit have setters, while the value, taken from GetPosition, is
        /// read-only here.
        /// </summary>
        public virtual string GetCounterText(int index)
        {
            string value = ((TextCursor)this.context.GetBlockList()[index]).GetText();
            return value;
        }

        public virtual void SetCounterText(int index, string value)
        {
            try
            {
                ((TextCursor)this.context.GetBlockList()[index]).SetText(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual int GetCounterValue(int index)
        {
            int value = ((TextCursor)this.context.GetBlockList()[index]).GetPosition();
            return value;
        }

        public virtual int GetCounterLimit(int index)
        {
            int value = ((TextCursor)this.context.GetBlockList()[index]).GetLength();
            return value;
        }

        /// <summary>
        /// Writes SetLength on the indexed TextCursor, which is the value that GetCounterLimit
        /// reads back through GetLength.
        /// </summary>
        public virtual void SetCounterLimit(int index, int value)
        {
            try
            {
                ((TextCursor)this.context.GetBlockList()[index]).SetLength(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The remark accessors forward to GetContainer and SetContainer on the context.
        /// </summary>
        public virtual string GetEngineRemark()
        {
            string value = this.context.GetContainer();
            return value;
        }

        public virtual void SetEngineRemark(string value)
        {
            try
            {
                this.context.SetContainer(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The label accessors forward to GetContainerMarker and SetContainerMarker on the context.
        /// </summary>
        public virtual string GetEngineLabel()
        {
            string value = this.context.GetContainerMarker();
            return value;
        }

        public virtual void SetEngineLabel(string value)
        {
            try
            {
                this.context.SetContainerMarker(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The flag accessors index into the list from GetContainerItems and cast each element to
        /// RequestOptions. All of them are read-only, with no setter wrappers in this class.
        /// </summary>
        public virtual string GetFlagText(int index)
        {
            string value = ((RequestOptions)this.context.GetContainerItems()[index]).GetHostText();
            return value;
        }

        public virtual bool GetFlagIsSet(int index)
        {
            bool value = ((RequestOptions)this.context.GetContainerItems()[index]).GetIsOpen();
            return value;
        }

        public virtual bool GetFlagIsEnabled(int index)
        {
            bool value = ((RequestOptions)this.context.GetContainerItems()[index]).GetIsSecure();
            return value;
        }

        public virtual bool GetFlagIsVisible(int index)
        {
            bool value = ((RequestOptions)this.context.GetContainerItems()[index]).GetIsCompressed();
            return value;
        }

        public virtual bool GetFlagIsLocked(int index)
        {
            bool value = ((RequestOptions)this.context.GetContainerItems()[index]).GetIsCached();
            return value;
        }

        /// <summary>
        /// Returns the indexed element's GetMaxRetries as the code.
        /// </summary>
        public virtual int GetFlagCode(int index)
        {
            int value = ((RequestOptions)this.context.GetContainerItems()[index]).GetMaxRetries();
            return value;
        }

        public virtual string GetFlagDescription(int index)
        {
            string value = ((RequestOptions)this.context.GetContainerItems()[index]).GetRouteText();
            return value;
        }

        public virtual string GetFlagTitle(int index)
        {
            string value = ((RequestOptions)this.context.GetContainerItems()[index]).GetTokenText();
            return value;
        }

        /// <summary>
        /// Returns the indexed element's GetTimeoutSeconds as the level.
        /// </summary>
        public virtual int GetFlagLevel(int index)
        {
            int value = ((RequestOptions)this.context.GetContainerItems()[index]).GetTimeoutSeconds();
            return value;
        }

        /// <summary>
        /// Reads s() on the context viewed as ChannelCore. If the context is not a ChannelCore, the
        /// cast throws InvalidCastException, and that exception is not wrapped.
        /// </summary>
        public virtual int GetSettingsCode()
        {
            int value = ((ChannelCore)this.context).s();
            return value;
        }

        /// <summary>
        /// Reads zd() on the BlobClientCore view of the context. GetCipherName decodes this same
        /// value, while SetCipherMode writes through the context's j, so reading and writing go
        /// through different calls.
        /// </summary>
        public virtual int GetSettingsMode()
        {
            int value = ((BlobClientCore)this.context).zd();
            return value;
        }

        /// <summary>
        /// Maps the code from GetSettingsMode to a name through the switch below. A code outside 0
        /// to 12 raises EdiException inside the try, which is then rethrown as ClientException. For
        /// example, a code of 9 returns "TWOFISH", while 13 ends in a ClientException built from an
        /// EdiException whose message reads "The Enum value '13' is invalid.".
        /// </summary>
        public virtual string GetCipherName()
        {
            string name;
            try
            {
                // Because the read happens inside the try, an EdiException from reading the mode
                // is also converted here, unlike with a direct call to GetSettingsMode.
                int mode = GetSettingsMode();
                switch (mode)
                {
                    case 0:
                        name = "AES";
                        break;
                    case 1:
                        name = "BLOWFISH";
                        break;
                    case 2:
                        name = "CAST";
                        break;
                    case 3:
                        name = "DES";
                        break;
                    case 4:
                        name = "IDEA";
                        break;
                    case 5:
                        name = "RC2";
                        break;
                    case 6:
                        name = "RC4";
                        break;
                    case 7:
                        name = "TEA";
                        break;
                    case 8:
                        name = "TRIPLE_DES";
                        break;
                    case 9:
                        name = "TWOFISH";
                        break;
                    case 10:
                        name = "RIJNDAEL";
                        break;
                    case 11:
                        name = "CHA_CHA";
                        break;
                    case 12:
                        name = "XSALSA_20";
                        break;
                    // Codes not listed above end here. The message includes the numeric code, so
                    // the failing value can be read from the EdiException.
                    default:
                        throw new EdiException("The Enum value '" + mode + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
            // name is definitely assigned at this point, because every switch branch either sets
            // it or throws.
            return name;
        }

        /// <summary>
        /// Forwards the raw code to the context's j without any range check here, so codes outside
        /// the name table reach the context unchanged. The constructor makes this same j call with
        /// 0.
        /// </summary>
        public virtual void SetCipherMode(int value)
        {
            try
            {
                this.context.j(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Translates a name back to its code and calls SetCipherMode. The input is upper-cased
        /// before matching, so "aes", "Aes" and "AES" all become code 0, and "triple_des" becomes
        /// 8.
        /// </summary>
        public virtual void SetCipherName(string value)
        {
            try 
            {
                // A null name is rejected with EdiException before ToUpper would dereference it,
                // and the catch below turns that into ClientException.
                if (value == null) 
                {
                    throw new EdiException("The Enum string value can't be null.");
                }
                switch (value.ToUpper()) 
                {
                    case "AES":
                        SetCipherMode(0);
                        break;
                    case "BLOWFISH":
                        SetCipherMode(1);
                        break;
                    case "CAST":
                        SetCipherMode(2);
                        break;
                    case "DES":
                        SetCipherMode(3);
                        break;
                    case "IDEA":
                        SetCipherMode(4);
                        break;
                    case "RC2":
                        SetCipherMode(5);
                        break;
                    case "RC4":
                        SetCipherMode(6);
                        break;
                    case "TEA":
                        SetCipherMode(7);
                        break;
                    case "TRIPLE_DES":
                        SetCipherMode(8);
                        break;
                    case "TWOFISH":
                        SetCipherMode(9);
                        break;
                    case "RIJNDAEL":
                        SetCipherMode(10);
                        break;
                    case "CHA_CHA":
                        SetCipherMode(11);
                        break;
                    case "XSALSA_20":
                        SetCipherMode(12);
                        break;
                    // Any name not listed ends here, for example "AES-256", or " AES" with a
                    // leading space, since no trimming is done.
                    default:
                        throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads zg() on the BlobClientCore view of the context; SetSettingsKey writes through the
        /// context's c instead.
        /// </summary>
        public virtual string GetSettingsKey()
        {
            string value = ((BlobClientCore)this.context).zg();
            return value;
        }

        public virtual void SetSettingsKey(string value)
        {
            try
            {
                this.context.c(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Hands a newly constructed ResetRequest to the context's wR. Each call builds its own
        /// ResetRequest, so no instance is shared between calls.
        /// </summary>
        public virtual void ResetEngineState()
        {
            try
            {
                this.context.wR(new ResetRequest());
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns true when the context's Uy() returns null. The accessors below dereference Uy()
        /// without checking, so call them only while this method returns false.
        /// </summary>
        public virtual bool IsEngineStateEmpty()
        {
            try
            {
                return this.context.Uy() == null;
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads M() on the object from Uy(). If Uy() returns null, this throws
        /// NullReferenceException, which is not converted.
        /// </summary>
        public virtual bool GetEngineFlag()
        {
            bool value = this.context.Uy().M();
            return value;
        }

        /// <summary>
        /// Writes D on the Uy() object. A NullReferenceException caused by a null Uy() passes the
        /// EdiException catch unchanged.
        /// </summary>
        public virtual void SetEngineFlag(bool value)
        {
            try
            {
                this.context.Uy().D(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// GetProxyType and SetProxyType share the overloaded K on the Uy() object: the
        /// parameterless form reads and the int form writes.
        /// </summary>
        public virtual int GetProxyType()
        {
            int value = this.context.Uy().K();
            return value;
        }

        /// <summary>
        /// The table has a gap: codes 0 to 3 and code 10 are named. For example, 3 gives "SOCKS5"
        /// and 10 gives "SOCKS4A", while 4 through 9 throw and end as ClientException.
        /// </summary>
        public virtual string GetProxyTypeName()
        {
            string name;
            try
            {
                int mode = GetProxyType();
                switch (mode)
                {
                    case 0:
                        name = "NONE";
                        break;
                    case 1:
                        name = "TUNNEL";
                        break;
                    case 2:
                        name = "SOCKS4";
                        break;
                    case 3:
                        name = "SOCKS5";
                        break;
                    case 10:
                        name = "SOCKS4A";
                        break;
                    default:
                        throw new EdiException("The Enum value '" + mode + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
            return name;
        }

        /// <summary>
        /// No range check is done here, so a code such as 7, which has no name, still reaches the K
        /// setter unchanged.
        /// </summary>
        public virtual void SetProxyType(int value)
        {
            try
            {
                this.context.Uy().K(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reverses the table above after upper-casing; for example, "socks4a" becomes
        /// SetProxyType(10).
        /// </summary>
        public virtual void SetProxyTypeName(string value)
        {
            try 
            {
                if (value == null) 
                {
                    throw new EdiException("The Enum string value can't be null.");
                }
                switch (value.ToUpper()) 
                {
                    case "NONE":
                        SetProxyType(0);
                        break;
                    case "TUNNEL":
                        SetProxyType(1);
                        break;
                    case "SOCKS4":
                        SetProxyType(2);
                        break;
                    case "SOCKS5":
                        SetProxyType(3);
                        break;
                    case "SOCKS4A":
                        SetProxyType(10);
                        break;
                    default:
                        throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The proxy host, user, port and password accessors each read and write through a
        /// differently named pair of members on the Uy() object, such as f and n for the host.
        /// Every one of them needs Uy() to be non-null.
        /// </summary>
        public virtual string GetProxyHost()
        {
            string value = this.context.Uy().f();
            return value;
        }

        public virtual void SetProxyHost(string value)
        {
            try
            {
                this.context.Uy().n(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The user name is read through L() and written through G(string).
        /// </summary>
        public virtual string GetProxyUser()
        {
            string value = this.context.Uy().L();
            return value;
        }

        public virtual void SetProxyUser(string value)
        {
            try
            {
                this.context.Uy().G(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The port is read through t() and written through c(int). No range check on the port is
        /// made here.
        /// </summary>
        public virtual int GetProxyPort()
        {
            int value = this.context.Uy().t();
            return value;
        }

        public virtual void SetProxyPort(int value)
        {
            try
            {
                this.context.Uy().c(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The password is read through b() and written through I(string), and is returned as the
        /// Uy() object gives it.
        /// </summary>
        public virtual string GetProxyPassword()
        {
            string value = this.context.Uy().b();
            return value;
        }

        public virtual void SetProxyPassword(string value)
        {
            try
            {
                this.context.Uy().I(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Read-only state from the context's bT(); no setter wrapper exists for it.
        /// </summary>
        public virtual bool GetIsConnected()
        {
            bool value = this.context.bT();
            return value;
        }

        /// <summary>
        /// The address accessors forward to GetLeaseId and SetLeaseId on the context.
        /// </summary>
        public virtual string GetEngineAddress()
        {
            string value = this.context.GetLeaseId();
            return value;
        }

        public virtual void SetEngineAddress(string value)
        {
            try
            {
                this.context.SetLeaseId(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads zk() on the BlobClientCore view. SetEngineHost writes through the context's w,
        /// which the constructor also calls during setup.
        /// </summary>
        public virtual string GetEngineHost()
        {
            string value = ((BlobClientCore)this.context).zk();
            return value;
        }

        public virtual void SetEngineHost(string value)
        {
            try
            {
                this.context.w(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads pY() on the context; SetEngineDomain writes through ddv.
        /// </summary>
        public virtual string GetEngineDomain()
        {
            string value = this.context.pY();
            return value;
        }

        public virtual void SetEngineDomain(string value)
        {
            try
            {
                this.context.ddv(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The header accessors index into GetMetadataHeaders and cast each element to TextPair.
        /// GetHeaderValue reads the left side and GetHeaderName the right side of the same pair, so
        /// swapping these two wrappers would swap name and value.
        /// </summary>
        public virtual string GetHeaderValue(int index)
        {
            string value = ((TextPair)this.context.GetMetadataHeaders()[index]).GetLeftText();
            return value;
        }

        /// <summary>
        /// Writes the left side of the indexed pair, the same side that GetHeaderValue reads.
        /// </summary>
        public virtual void SetHeaderValue(int index, string value)
        {
            try
            {
                ((TextPair)this.context.GetMetadataHeaders()[index]).SetLeftText(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetHeaderName(int index)
        {
            string value = ((TextPair)this.context.GetMetadataHeaders()[index]).GetRightText();
            return value;
        }

        /// <summary>
        /// Writes the right side of the indexed pair, the same side that GetHeaderName reads.
        /// </summary>
        public virtual void SetHeaderName(int index, string value)
        {
            try
            {
                ((TextPair)this.context.GetMetadataHeaders()[index]).SetRightText(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual bool HasCredential()
        {
            try
            {
                return this.context.GetLastResult() == null;
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The credential, auth, grant, token, client and scope accessors all work on the object
        /// returned by the context's GetLastResult. That object is fetched again on every call and
        /// never null-checked here, so a null result makes them throw NullReferenceException.
        /// </summary>
        public virtual string GetCredentialUser()
        {
            string value = this.context.GetLastResult().j();
            return value;
        }

        /// <summary>
        /// The user name is written with V(string) and read back through j().
        /// </summary>
        public virtual void SetCredentialUser(string value)
        {
            try
            {
                this.context.GetLastResult().V(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetCredentialPassword()
        {
            string value = this.context.GetLastResult().O();
            return value;
        }

        /// <summary>
        /// The password is written with U(string) and read back through O().
        /// </summary>
        public virtual void SetCredentialPassword(string value)
        {
            try
            {
                this.context.GetLastResult().U(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetCredentialDomain()
        {
            string value = this.context.GetLastResult().I();
            return value;
        }

        /// <summary>
        /// The domain is written with r(string) and read back through I().
        /// </summary>
        public virtual void SetCredentialDomain(string value)
        {
            try
            {
                this.context.GetLastResult().r(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetCredentialRealm()
        {
            string value = this.context.GetLastResult().c();
            return value;
        }

        /// <summary>
        /// The realm is written with G(string) and read back through c().
        /// </summary>
        public virtual void SetCredentialRealm(string value)
        {
            try
            {
                this.context.GetLastResult().G(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads the auth code with w() on the GetLastResult object; SetAuthType writes it with y.
        /// </summary>
        public virtual int GetAuthType()
        {
            int value = this.context.GetLastResult().w();
            return value;
        }

        /// <summary>
        /// Only 0 ("APPLICATION") and 1 ("WEB") have names; any other code becomes a
        /// ClientException.
        /// </summary>
        public virtual string GetAuthTypeName()
        {
            string name;
            try
            {
                int mode = GetAuthType();
                switch (mode)
                {
                    case 0:
                        name = "APPLICATION";
                        break;
                    case 1:
                        name = "WEB";
                        break;
                    default:
                        throw new EdiException("The Enum value '" + mode + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
            return name;
        }

        public virtual void SetAuthType(int value)
        {
            try
            {
                this.context.GetLastResult().y(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// For example, "web" upper-cases to "WEB" and calls SetAuthType(1). Null and unknown names
        /// are rejected before any setter runs.
        /// </summary>
        public virtual void SetAuthTypeName(string value)
        {
            try 
            {
                if (value == null) 
                {
                    throw new EdiException("The Enum string value can't be null.");
                }
                switch (value.ToUpper()) 
                {
                    case "APPLICATION":
                        SetAuthType(0);
                        break;
                    case "WEB":
                        SetAuthType(1);
                        break;
                    default:
                        throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The auth token is read with r() and written with b(string) on the GetLastResult object.
        /// </summary>
        public virtual string GetAuthToken()
        {
            string value = this.context.GetLastResult().r();
            return value;
        }

        public virtual void SetAuthToken(string value)
        {
            try
            {
                this.context.GetLastResult().b(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The grant code is read with G() and written with O(int).
        /// </summary>
        public virtual int GetGrantType()
        {
            int value = this.context.GetLastResult().G();
            return value;
        }

        /// <summary>
        /// Names codes 0 to 3; for example, 3 returns "CLIENT_CREDENTIALS" and 4 throws.
        /// </summary>
        public virtual string GetGrantTypeName()
        {
            string name;
            try
            {
                int mode = GetGrantType();
                switch (mode)
                {
                    case 0:
                        name = "AUTHORIZATION_CODE";
                        break;
                    case 1:
                        name = "IMPLICIT";
                        break;
                    case 2:
                        name = "PASSWORD";
                        break;
                    case 3:
                        name = "CLIENT_CREDENTIALS";
                        break;
                    default:
                        throw new EdiException("The Enum value '" + mode + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
            return name;
        }

        public virtual void SetGrantType(int value)
        {
            try
            {
                this.context.GetLastResult().O(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Matches on the upper-cased name, so "password" calls SetGrantType(2).
        /// </summary>
        public virtual void SetGrantTypeName(string value)
        {
            try 
            {
                if (value == null) 
                {
                    throw new EdiException("The Enum string value can't be null.");
                }
                switch (value.ToUpper()) 
                {
                    case "AUTHORIZATION_CODE":
                        SetGrantType(0);
                        break;
                    case "IMPLICIT":
                        SetGrantType(1);
                        break;
                    case "PASSWORD":
                        SetGrantType(2);
                        break;
                    case "CLIENT_CREDENTIALS":
                        SetGrantType(3);
                        break;
                    default:
                        throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The access token is read with V() and written with P(string). GetClientSecret reads
        /// through a parameterless P(), which is a different overload of the same name.
        /// </summary>
        public virtual string GetAccessToken()
        {
            string value = this.context.GetLastResult().V();
            return value;
        }

        public virtual void SetAccessToken(string value)
        {
            try
            {
                this.context.GetLastResult().P(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The refresh token is read with H() and written with M(string).
        /// </summary>
        public virtual string GetRefreshToken()
        {
            string value = this.context.GetLastResult().H();
            return value;
        }

        public virtual void SetRefreshToken(string value)
        {
            try
            {
                this.context.GetLastResult().M(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The client id is read with q() and written with s(string). SetClientSecret reuses the
        /// name q with a string argument.
        /// </summary>
        public virtual string GetClientId()
        {
            string value = this.context.GetLastResult().q();
            return value;
        }

        public virtual void SetClientId(string value)
        {
            try
            {
                this.context.GetLastResult().s(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetClientSecret()
        {
            string value = this.context.GetLastResult().P();
            return value;
        }

        public virtual void SetClientSecret(string value)
        {
            try
            {
                this.context.GetLastResult().q(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Scope is read-only here: it is read through n(), and no setter wrapper exists.
        /// </summary>
        public virtual string GetScope()
        {
            string value = this.context.GetLastResult().n();
            return value;
        }

        /// <summary>
        /// The note accessors forward to GetRawResponseHeaders and SetRawResponseHeaders on the
        /// context.
        /// </summary>
        public virtual string GetEngineNote()
        {
            string value = this.context.GetRawResponseHeaders();
            return value;
        }

        public virtual void SetEngineNote(string value)
        {
            try
            {
                this.context.SetRawResponseHeaders(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads zl() on the BlobClientCore view. SetEngineEnabled writes through V, the call the
        /// constructor makes with false.
        /// </summary>
        public virtual bool GetEngineEnabled()
        {
            bool value = ((BlobClientCore)this.context).zl();
            return value;
        }

        public virtual void SetEngineEnabled(bool value)
        {
            try
            {
                this.context.V(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The block accessors index into GetPageRanges and cast each element to RangeState.
        /// GetBlockSize returns the range's start and GetBlockOffset its end, both as stored, and
        /// no length is computed from them.
        /// </summary>
        public virtual long GetBlockSize(int index)
        {
            long value = ((RangeState)this.context.GetPageRanges()[index]).GetStart();
            return value;
        }

        public virtual long GetBlockOffset(int index)
        {
            long value = ((RangeState)this.context.GetPageRanges()[index]).GetEnd();
            return value;
        }

        /// <summary>
        /// The record accessors index into the list from the context's RG() and cast each element
        /// to AttachmentItem. Text pairs G() with A(string), and value pairs r() with b(string).
        /// </summary>
        public virtual string GetRecordText(int index)
        {
            string value = ((AttachmentItem)this.context.RG()[index]).G();
            return value;
        }

        public virtual void SetRecordText(int index, string value)
        {
            try
            {
                ((AttachmentItem)this.context.RG()[index]).A(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetRecordValue(int index)
        {
            string value = ((AttachmentItem)this.context.RG()[index]).r();
            return value;
        }

        public virtual void SetRecordValue(int index, string value)
        {
            try
            {
                ((AttachmentItem)this.context.RG()[index]).b(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The status accessors forward to GetPrefix and SetPrefix on the context.
        /// </summary>
        public virtual string GetEngineStatus()
        {
            string value = this.context.GetPrefix();
            return value;
        }

        public virtual void SetEngineStatus(string value)
        {
            try
            {
                this.context.SetPrefix(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Each filter method builds a new AuthorizationEntry and passes it to the context's jP.
        /// This one uses the parameterless constructor; the next two pass a name and mode, and then
        /// a name, mode and two strings.
        /// </summary>
        public virtual void ResetEngineFilter()
        {
            try
            {
                this.context.jP(new AuthorizationEntry());
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Passes the name and mode to the two-argument AuthorizationEntry constructor; mode is not
        /// checked against any table here.
        /// </summary>
        public virtual void AddEngineFilter(string name, int mode)
        {
            try
            {
                this.context.jP(new AuthorizationEntry(name, mode));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Passes both extra strings, in the order given, to the four-argument AuthorizationEntry
        /// constructor.
        /// </summary>
        public virtual void AddEngineFilterRange(string name, int mode, string first, string second)
        {
            try
            {
                this.context.jP(new AuthorizationEntry(name, mode, first, second));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual bool HasEngineOptions()
        {
            try
            {
                return this.context.bP() == null;
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The options accessors work on the object from the context's bP(), which is fetched on
        /// every call and not null-checked, so they throw NullReferenceException when bP() returns
        /// null.
        /// </summary>
        public virtual int GetOptionsCode()
        {
            int value = this.context.bP().n();
            return value;
        }

        /// <summary>
        /// Names codes 0 to 5; for example, 4 gives "NTLM", while 6 or a negative code throws.
        /// </summary>
        public virtual string GetOptionsName()
        {
            string name;
            try
            {
                int mode = GetOptionsCode();
                switch (mode)
                {
                    case 0:
                        name = "BASIC";
                        break;
                    case 1:
                        name = "DIGEST";
                        break;
                    case 2:
                        name = "PROPRIETARY";
                        break;
                    case 3:
                        name = "NONE";
                        break;
                    case 4:
                        name = "NTLM";
                        break;
                    case 5:
                        name = "NEGOTIATE";
                        break;
                    default:
                        throw new EdiException("The Enum value '" + mode + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
            return name;
        }

        /// <summary>
        /// Writes the code with U(int) on the bP() object. The parameterless U() read in
        /// GetOptionsLimit is a different overload.
        /// </summary>
        public virtual void SetOptionsCode(int value)
        {
            try
            {
                this.context.bP().U(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Upper-cases the name and matches it, so "negotiate" calls SetOptionsCode(5).
        /// </summary>
        public virtual void SetOptionsName(string value)
        {
            try 
            {
                if (value == null) 
                {
                    throw new EdiException("The Enum string value can't be null.");
                }
                switch (value.ToUpper()) 
                {
                    case "BASIC":
                        SetOptionsCode(0);
                        break;
                    case "DIGEST":
                        SetOptionsCode(1);
                        break;
                    case "PROPRIETARY":
                        SetOptionsCode(2);
                        break;
                    case "NONE":
                        SetOptionsCode(3);
                        break;
                    case "NTLM":
                        SetOptionsCode(4);
                        break;
                    case "NEGOTIATE":
                        SetOptionsCode(5);
                        break;
                    default:
                        throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The flag is read with w() and written with q(bool) on the bP() object.
        /// </summary>
        public virtual bool GetOptionsFlag()
        {
            bool value = this.context.bP().w();
            return value;
        }

        public virtual void SetOptionsFlag(bool value)
        {
            try
            {
                this.context.bP().q(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The text is read with X() and written with K(string). GetOptionsLabel reads the
        /// parameterless K(), another overload of the same name.
        /// </summary>
        public virtual string GetOptionsText()
        {
            string value = this.context.bP().X();
            return value;
        }

        public virtual void SetOptionsText(string value)
        {
            try
            {
                this.context.bP().K(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The limit is read with U() and written with s(int); no range check is made here.
        /// </summary>
        public virtual int GetOptionsLimit()
        {
            int value = this.context.bP().U();
            return value;
        }

        public virtual void SetOptionsLimit(int value)
        {
            try
            {
                this.context.bP().s(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The label is read with K() and written with H(string).
        /// </summary>
        public virtual string GetOptionsLabel()
        {
            string value = this.context.bP().K();
            return value;
        }

        public virtual void SetOptionsLabel(string value)
        {
            try
            {
                this.context.bP().H(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The mode is read with t() and written with M(int).
        /// </summary>
        public virtual int GetOptionsMode()
        {
            int value = this.context.bP().t();
            return value;
        }

        /// <summary>
        /// Names codes 0 to 3. Here "TUNNEL" is code 3, while the proxy table uses "TUNNEL" for
        /// code 1, so the two tables are not interchangeable.
        /// </summary>
        public virtual string GetOptionsModeName()
        {
            string name;
            try
            {
                int mode = GetOptionsMode();
                switch (mode)
                {
                    case 0:
                        name = "AUTOMATIC";
                        break;
                    case 1:
                        name = "ALWAYS";
                        break;
                    case 2:
                        name = "NEVER";
                        break;
                    case 3:
                        name = "TUNNEL";
                        break;
                    default:
                        throw new EdiException("The Enum value '" + mode + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
            return name;
        }

        public virtual void SetOptionsMode(int value)
        {
            try
            {
                this.context.bP().M(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Upper-cases the name and matches it, so "never" calls SetOptionsMode(2).
        /// </summary>
        public virtual void SetOptionsModeName(string value)
        {
            try 
            {
                if (value == null) 
                {
                    throw new EdiException("The Enum string value can't be null.");
                }
                switch (value.ToUpper()) 
                {
                    case "AUTOMATIC":
                        SetOptionsMode(0);
                        break;
                    case "ALWAYS":
                        SetOptionsMode(1);
                        break;
                    case "NEVER":
                        SetOptionsMode(2);
                        break;
                    case "TUNNEL":
                        SetOptionsMode(3);
                        break;
                    default:
                        throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The value is read with O() and written with b(string).
        /// </summary>
        public virtual string GetOptionsValue()
        {
            string value = this.context.bP().O();
            return value;
        }

        public virtual void SetOptionsValue(string value)
        {
            try
            {
                this.context.bP().b(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The path accessors index into GetQueryParams and cast each element to HeaderEntry. Text
        /// pairs f() with c(string), and value pairs b() with n(string).
        /// </summary>
        public virtual string GetPathText(int index)
        {
            string value = ((HeaderEntry)this.context.GetQueryParams()[index]).f();
            return value;
        }

        public virtual void SetPathText(int index, string value)
        {
            try
            {
                ((HeaderEntry)this.context.GetQueryParams()[index]).c(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetPathValue(int index)
        {
            string value = ((HeaderEntry)this.context.GetQueryParams()[index]).b();
            return value;
        }

        public virtual void SetPathValue(int index, string value)
        {
            try
            {
                ((HeaderEntry)this.context.GetQueryParams()[index]).n(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The root accessors forward to GetRange and SetRange on the context.
        /// </summary>
        public virtual string GetPathRoot()
        {
            string value = this.context.GetRange();
            return value;
        }

        public virtual void SetPathRoot(string value)
        {
            try
            {
                this.context.SetRange(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The current-path accessors forward to GetSnapshot and SetSnapshot on the context.
        /// </summary>
        public virtual string GetPathCurrent()
        {
            string value = this.context.GetSnapshot();
            return value;
        }

        public virtual void SetPathCurrent(string value)
        {
            try
            {
                this.context.SetSnapshot(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The certificate is replaced rather than edited: each reset or load builds a new
        /// KeyMaterial and passes it to the context's ddY. This form uses the parameterless
        /// constructor.
        /// </summary>
        public virtual void ResetCertificate()
        {
            try
            {
                this.context.ddY(new KeyMaterial());
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Builds the KeyMaterial from a single string and hands it to ddY.
        /// </summary>
        public virtual void LoadCertificateText(string value)
        {
            try
            {
                this.context.ddY(new KeyMaterial(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Clones the caller's array first, so changing the array after the call does not alter the
        /// bytes given to KeyMaterial. A null array is passed on as null rather than cloned.
        /// </summary>
        public virtual void LoadCertificateBytes(byte[] value)
        {
            try
            {
                this.context.ddY(new KeyMaterial(value != null ? (byte[])value.Clone() : null));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Passes store type, store, password and subject to the four-argument KeyMaterial
        /// constructor. storeType is not checked against the name table here.
        /// </summary>
        public virtual void LoadCertificateFields(int storeType, string store, string password, string subject)
        {
            try
            {
                this.context.ddY(new KeyMaterial(storeType, store, password, subject));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Works like the four-field load, with one more string passed to a five-argument
        /// KeyMaterial constructor.
        /// </summary>
        public virtual void LoadCertificateFieldsExtended(int storeType, string store, string password, string subject, string extra)
        {
            try
            {
                this.context.ddY(new KeyMaterial(storeType, store, password, subject, extra));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The encoded bytes are cloned when non-null before they reach KeyMaterial, while the
        /// store stays a string.
        /// </summary>
        public virtual void LoadCertificateWithKey(int storeType, string store, string password, byte[] encoded)
        {
            try
            {
                this.context.ddY(new KeyMaterial(storeType, store, password, encoded != null ? (byte[])encoded.Clone() : null));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Here the store itself is a byte array, cloned when non-null; the other arguments pass
        /// through unchanged.
        /// </summary>
        public virtual void LoadCertificateWithData(int storeType, byte[] store, string password, string subject)
        {
            try
            {
                this.context.ddY(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, password, subject));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Works like the byte-store load, with the extra string added as a fifth constructor
        /// argument.
        /// </summary>
        public virtual void LoadCertificateWithDataExtended(int storeType, byte[] store, string password, string subject, string extra)
        {
            try
            {
                this.context.ddY(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, password, subject, extra));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Clones both byte arrays independently, and either one may be null.
        /// </summary>
        public virtual void LoadCertificateWithBinary(int storeType, byte[] store, string password, byte[] encoded)
        {
            try
            {
                this.context.ddY(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, password, encoded != null ? (byte[])encoded.Clone() : null));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual bool HasCertificate()
        {
            try
            {
                return this.context.pu() == null;
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The certificate accessors work on the object from the context's pu(), which is fetched
        /// on every call and not null-checked, so they throw NullReferenceException when pu()
        /// returns null.
        /// </summary>
        public virtual string GetCertificateSubject()
        {
            string value = this.context.pu().dWW();
            return value;
        }

        /// <summary>
        /// Returns the array from ddu() as it is, without cloning, even though the setters below
        /// clone what they store.
        /// </summary>
        public virtual byte[] GetCertificateBytes()
        {
            byte[] value = this.context.pu().ddu();
            return value;
        }

        /// <summary>
        /// Clones the array before K stores it; null passes on as null.
        /// </summary>
        public virtual void SetCertificateBytes(byte[] value)
        {
            try
            {
                this.context.pu().K(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Stores what ByteConverter.BQ returns for the array, offset and length. No clone is made
        /// here, unlike in the whole-array setter.
        /// </summary>
        public virtual void SetCertificateBytesRange(byte[] value, int offset, int length)
        {
            try
            {
                this.context.pu().K(ByteConverter.BQ(value, offset, length));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Converts the text with ByteConverter.sQ and stores the result through the same K that
        /// the byte setters use.
        /// </summary>
        public virtual void SetCertificateText(string value)
        {
            try
            {
                this.context.pu().K(ByteConverter.sQ(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetCertificateIssuer()
        {
            string value = this.context.pu().dWi();
            return value;
        }

        public virtual string GetCertificateSerial()
        {
            string value = this.context.pu().dWm();
            return value;
        }

        /// <summary>
        /// Writes through y(string); the matching read is dWm().
        /// </summary>
        public virtual void SetCertificateSerial(string value)
        {
            try
            {
                this.context.pu().y(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetCertificateThumbprint()
        {
            string value = this.context.pu().dih();
            return value;
        }

        public virtual string GetCertificateFriendlyName()
        {
            string value = this.context.pu().dik();
            return value;
        }

        public virtual string GetCertificatePublicKey()
        {
            string value = this.context.pu().diR();
            return value;
        }

        public virtual string GetCertificateNotBefore()
        {
            string value = this.context.pu().dWR();
            return value;
        }

        public virtual string GetCertificateNotAfter()
        {
            string value = this.context.pu().dWB();
            return value;
        }

        public virtual bool GetCertificateHasPrivateKey()
        {
            bool value = this.context.pu().dWS();
            return value;
        }

        public virtual string GetCertificateAlgorithm()
        {
            string value = this.context.pu().dWl();
            return value;
        }

        public virtual string GetCertificateContainer()
        {
            string value = this.context.pu().dWN();
            return value;
        }

        public virtual string GetCertificatePassword()
        {
            string value = this.context.pu().dWx();
            return value;
        }

        /// <summary>
        /// Writes through j(string); the matching read is dWx().
        /// </summary>
        public virtual void SetCertificatePassword(string value)
        {
            try
            {
                this.context.pu().j(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual int GetCertificateKeyType()
        {
            int value = this.context.pu().dWY();
            return value;
        }

        public virtual string GetCertificateFileName()
        {
            string value = this.context.pu().dWa();
            return value;
        }

        public virtual string GetCertificateFormat()
        {
            string value = this.context.pu().dWF();
            return value;
        }

        /// <summary>
        /// Returns the ddS() array uncloned; the setters that follow store into the same slot
        /// through H.
        /// </summary>
        public virtual byte[] GetCertificateKeyBytes()
        {
            byte[] value = this.context.pu().ddS();
            return value;
        }

        /// <summary>
        /// The key bytes go through H, cloned when non-null. The range and text variants below also
        /// end in H, but without a clone.
        /// </summary>
        public virtual void SetCertificateKeyBytes(byte[] value)
        {
            try
            {
                this.context.pu().H(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void SetCertificateKeyBytesRange(byte[] value, int offset, int length)
        {
            try
            {
                this.context.pu().H(ByteConverter.BQ(value, offset, length));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void SetCertificateKeyText(string value)
        {
            try
            {
                this.context.pu().H(ByteConverter.sQ(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetCertificateKeyPath()
        {
            string value = this.context.pu().ddB();
            return value;
        }

        /// <summary>
        /// The key path is read with ddB() and written with X(string).
        /// </summary>
        public virtual void SetCertificateKeyPath(string value)
        {
            try
            {
                this.context.pu().X(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads the store code with ddN(); SetCertificateStoreType writes it with n(int).
        /// </summary>
        public virtual int GetCertificateStoreType()
        {
            int value = this.context.pu().ddN();
            return value;
        }

        /// <summary>
        /// Names codes 0 to 23 plus 99 for "AUTO"; codes 24 to 98 and negative codes throw. For
        /// example, 2 gives "PFXFILE" and 99 gives "AUTO".
        /// </summary>
        public virtual string GetCertificateStoreName()
        {
            string name;
            try
            {
                int mode = GetCertificateStoreType();
                switch (mode)
                {
                    case 0:
                        name = "USER";
                        break;
                    case 1:
                        name = "MACHINE";
                        break;
                    case 2:
                        name = "PFXFILE";
                        break;
                    case 3:
                        name = "PFXBLOB";
                        break;
                    case 4:
                        name = "JKSFILE";
                        break;
                    case 5:
                        name = "JKSBLOB";
                        break;
                    case 6:
                        name = "PEMKEY_FILE";
                        break;
                    case 7:
                        name = "PEMKEY_BLOB";
                        break;
                    case 8:
                        name = "PUBLIC_KEY_FILE";
                        break;
                    case 9:
                        name = "PUBLIC_KEY_BLOB";
                        break;
                    case 10:
                        name = "SSHPUBLIC_KEY_BLOB";
                        break;
                    case 11:
                        name = "P7BFILE";
                        break;
                    case 12:
                        name = "P7BBLOB";
                        break;
                    case 13:
                        name = "SSHPUBLIC_KEY_FILE";
                        break;
                    case 14:
                        name = "PPKFILE";
                        break;
                    case 15:
                        name = "PPKBLOB";
                        break;
                    case 16:
                        name = "XMLFILE";
                        break;
                    case 17:
                        name = "XMLBLOB";
                        break;
                    case 18:
                        name = "JWKFILE";
                        break;
                    case 19:
                        name = "JWKBLOB";
                        break;
                    case 20:
                        name = "SECURITY_KEY";
                        break;
                    case 21:
                        name = "BCFKSFILE";
                        break;
                    case 22:
                        name = "BCFKSBLOB";
                        break;
                    case 23:
                        name = "PKCS11";
                        break;
                    // 99 is the only code outside the unbroken run from 0 to 23.
                    case 99:
                        name = "AUTO";
                        break;
                    default:
                        throw new EdiException("The Enum value '" + mode + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
            return name;
        }

        /// <summary>
        /// No range check is done here, so a code such as 50, which has no name, still reaches n
        /// unchanged.
        /// </summary>
        public virtual void SetCertificateStoreType(int value)
        {
            try
            {
                this.context.pu().n(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reverses the table after upper-casing, so "pkcs11" calls SetCertificateStoreType(23) and
        /// "auto" calls it with 99.
        /// </summary>
        public virtual void SetCertificateStoreName(string value)
        {
            try 
            {
                if (value == null) 
                {
                    throw new EdiException("The Enum string value can't be null.");
                }
                switch (value.ToUpper()) 
                {
                    case "USER":
                        SetCertificateStoreType(0);
                        break;
                    case "MACHINE":
                        SetCertificateStoreType(1);
                        break;
                    case "PFXFILE":
                        SetCertificateStoreType(2);
                        break;
                    case "PFXBLOB":
                        SetCertificateStoreType(3);
                        break;
                    case "JKSFILE":
                        SetCertificateStoreType(4);
                        break;
                    case "JKSBLOB":
                        SetCertificateStoreType(5);
                        break;
                    case "PEMKEY_FILE":
                        SetCertificateStoreType(6);
                        break;
                    case "PEMKEY_BLOB":
                        SetCertificateStoreType(7);
                        break;
                    case "PUBLIC_KEY_FILE":
                        SetCertificateStoreType(8);
                        break;
                    case "PUBLIC_KEY_BLOB":
                        SetCertificateStoreType(9);
                        break;
                    case "SSHPUBLIC_KEY_BLOB":
                        SetCertificateStoreType(10);
                        break;
                    case "P7BFILE":
                        SetCertificateStoreType(11);
                        break;
                    case "P7BBLOB":
                        SetCertificateStoreType(12);
                        break;
                    case "SSHPUBLIC_KEY_FILE":
                        SetCertificateStoreType(13);
                        break;
                    case "PPKFILE":
                        SetCertificateStoreType(14);
                        break;
                    case "PPKBLOB":
                        SetCertificateStoreType(15);
                        break;
                    case "XMLFILE":
                        SetCertificateStoreType(16);
                        break;
                    case "XMLBLOB":
                        SetCertificateStoreType(17);
                        break;
                    case "JWKFILE":
                        SetCertificateStoreType(18);
                        break;
                    case "JWKBLOB":
                        SetCertificateStoreType(19);
                        break;
                    case "SECURITY_KEY":
                        SetCertificateStoreType(20);
                        break;
                    case "BCFKSFILE":
                        SetCertificateStoreType(21);
                        break;
                    case "BCFKSBLOB":
                        SetCertificateStoreType(22);
                        break;
                    case "PKCS11":
                        SetCertificateStoreType(23);
                        break;
                    case "AUTO":
                        SetCertificateStoreType(99);
                        break;
                    default:
                        throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetCertificateStoreLocation()
        {
            string value = this.context.pu().dWh();
            return value;
        }

        /// <summary>
        /// Writes U(string); the matching read is dWh().
        /// </summary>
        public virtual void SetCertificateStoreLocation(string value)
        {
            try
            {
                this.context.pu().U(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetCertificateStoreLabel()
        {
            string value = this.context.pu().dda();
            return value;
        }

        public virtual string GetCertificateStoreSubject()
        {
            string value = this.context.pu().dWo();
            return value;
        }

        public virtual string GetCertificateStoreIssuer()
        {
            string value = this.context.pu().dWp();
            return value;
        }

        public virtual string GetCertificateStoreSerial()
        {
            string value = this.context.pu().dWv();
            return value;
        }

        public virtual string GetCertificateStoreThumbprint()
        {
            string value = this.context.pu().dWz();
            return value;
        }

        /// <summary>
        /// Writes b(string), which is read back with dWz().
        /// </summary>
        public virtual void SetCertificateStoreThumbprint(string value)
        {
            try
            {
                this.context.pu().b(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual int GetCertificateStoreIndex()
        {
            int value = this.context.pu().dim();
            return value;
        }

        /// <summary>
        /// Writes nV(int), which is read back with dim().
        /// </summary>
        public virtual void SetCertificateStoreIndex(int value)
        {
            try
            {
                this.context.pu().nV(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetCertificateStoreAlias()
        {
            string value = this.context.pu().did();
            return value;
        }

        /// <summary>
        /// Uses the same replace-with-a-new-KeyMaterial pattern as the certificate loads, but hands
        /// the object to the context's sQ instead of ddY, so these methods go through a different
        /// context entry point.
        /// </summary>
        public virtual void ResetCertificateStore()
        {
            try
            {
                this.context.sQ(new KeyMaterial());
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void LoadCertificateStoreText(string value)
        {
            try
            {
                this.context.sQ(new KeyMaterial(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Clones the bytes when non-null, as the matching certificate load does.
        /// </summary>
        public virtual void LoadCertificateStoreBytes(byte[] value)
        {
            try
            {
                this.context.sQ(new KeyMaterial(value != null ? (byte[])value.Clone() : null));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Passes the four fields to the KeyMaterial constructor and then to sQ; storeType is not
        /// validated here.
        /// </summary>
        public virtual void LoadCertificateStoreFields(int storeType, string store, string password, string subject)
        {
            try
            {
                this.context.sQ(new KeyMaterial(storeType, store, password, subject));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void LoadCertificateStoreFieldsExtended(int storeType, string store, string password, string subject, string extra)
        {
            try
            {
                this.context.sQ(new KeyMaterial(storeType, store, password, subject, extra));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The encoded bytes are cloned when non-null; the store remains a string.
        /// </summary>
        public virtual void LoadCertificateStoreWithKey(int storeType, string store, string password, byte[] encoded)
        {
            try
            {
                this.context.sQ(new KeyMaterial(storeType, store, password, encoded != null ? (byte[])encoded.Clone() : null));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The byte store is cloned when non-null before it reaches KeyMaterial.
        /// </summary>
        public virtual void LoadCertificateStoreWithData(int storeType, byte[] store, string password, string subject)
        {
            try
            {
                this.context.sQ(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, password, subject));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void LoadCertificateStoreWithDataExtended(int storeType, byte[] store, string password, string subject, string extra)
        {
            try
            {
                this.context.sQ(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, password, subject, extra));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Clones both arrays independently; either may be null.
        /// </summary>
        public virtual void LoadCertificateStoreWithBinary(int storeType, byte[] store, string password, byte[] encoded)
        {
            try
            {
                this.context.sQ(new KeyMaterial(storeType, store != null ? (byte[])store.Clone() : null, password, encoded != null ? (byte[])encoded.Clone() : null));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual bool HasCertificateStore()
        {
            try
            {
                return this.context.UJ() == null;
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The store accessors call the same member names used on pu() (dWW, ddu, K, H and the
        /// rest) on the object from UJ(), which is fetched on every call and not null-checked. The
        /// wrapper names here differ from the pu() ones even where the member called is the same.
        /// </summary>
        public virtual string GetCertificateStoreSubjectName()
        {
            string value = this.context.UJ().dWW();
            return value;
        }

        /// <summary>
        /// Returns ddu() uncloned.
        /// </summary>
        public virtual byte[] GetCertificateStoreBytes()
        {
            byte[] value = this.context.UJ().ddu();
            return value;
        }

        /// <summary>
        /// Clones before K; null stays null.
        /// </summary>
        public virtual void SetCertificateStoreBytes(byte[] value)
        {
            try
            {
                this.context.UJ().K(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Stores BQ's result for the array, offset and length through K, with no clone.
        /// </summary>
        public virtual void SetCertificateStoreBytesRange(byte[] value, int offset, int length)
        {
            try
            {
                this.context.UJ().K(ByteConverter.BQ(value, offset, length));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Converts the text with ByteConverter.sQ and stores it through K.
        /// </summary>
        public virtual void SetCertificateStoreText(string value)
        {
            try
            {
                this.context.UJ().K(ByteConverter.sQ(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetCertificateStoreKeyPath()
        {
            string value = this.context.UJ().dWi();
            return value;
        }

        public virtual string GetCertificateStoreKeyName()
        {
            string value = this.context.UJ().dWm();
            return value;
        }

        /// <summary>
        /// Writes y(string), which GetCertificateStoreKeyName reads back through dWm().
        /// </summary>
        public virtual void SetCertificateStoreKeyName(string value)
        {
            try
            {
                this.context.UJ().y(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetCertificateStoreKeyType()
        {
            string value = this.context.UJ().dih();
            return value;
        }

        public virtual string GetCertificateStoreKeyFormat()
        {
            string value = this.context.UJ().dik();
            return value;
        }

        public virtual string GetCertificateStoreKeyContainer()
        {
            string value = this.context.UJ().diR();
            return value;
        }

        public virtual string GetCertificateStoreKeyAlgorithm()
        {
            string value = this.context.UJ().dWR();
            return value;
        }

        public virtual string GetCertificateStoreKeySize()
        {
            string value = this.context.UJ().dWB();
            return value;
        }

        public virtual bool GetCertificateStoreHasPrivateKey()
        {
            bool value = this.context.UJ().dWS();
            return value;
        }

        public virtual string GetCertificateStoreKeyPassword()
        {
            string value = this.context.UJ().dWl();
            return value;
        }

        public virtual string GetCertificateStoreKeyFile()
        {
            string value = this.context.UJ().dWN();
            return value;
        }

        public virtual string GetCertificateStoreKeyBlob()
        {
            string value = this.context.UJ().dWx();
            return value;
        }

        /// <summary>
        /// Writes j(string), which is read back through dWx().
        /// </summary>
        public virtual void SetCertificateStoreKeyBlob(string value)
        {
            try
            {
                this.context.UJ().j(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual int GetCertificateStoreKeyCount()
        {
            int value = this.context.UJ().dWY();
            return value;
        }

        public virtual string GetCertificateStoreKeyLabel()
        {
            string value = this.context.UJ().dWa();
            return value;
        }

        public virtual string GetCertificateStoreKeyAlias()
        {
            string value = this.context.UJ().dWF();
            return value;
        }

        public virtual byte[] GetCertificateStoreKeyBytes()
        {
            byte[] value = this.context.UJ().ddS();
            return value;
        }

        /// <summary>
        /// Clones before H; the range and text forms below also end in H.
        /// </summary>
        public virtual void SetCertificateStoreKeyBytes(byte[] value)
        {
            try
            {
                this.context.UJ().H(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void SetCertificateStoreKeyBytesRange(byte[] value, int offset, int length)
        {
            try
            {
                this.context.UJ().H(ByteConverter.BQ(value, offset, length));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void SetCertificateStoreKeyText(string value)
        {
            try
            {
                this.context.UJ().H(ByteConverter.sQ(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetCertificateStoreKeyPath2()
        {
            string value = this.context.UJ().ddB();
            return value;
        }

        /// <summary>
        /// Writes X(string), which GetCertificateStoreKeyPath2 reads back through ddB().
        /// </summary>
        public virtual void SetCertificateStoreKeyPath2(string value)
        {
            try
            {
                this.context.UJ().X(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads ddN() on the UJ() object. The next method decodes it with the same table used for
        /// the certificate store type.
        /// </summary>
        public virtual int GetCertificateStoreKeyMode()
        {
            int value = this.context.UJ().ddN();
            return value;
        }

        /// <summary>
        /// Uses the same table of 0 to 23 plus 99; for example, 18 gives "JWKFILE" and 24 throws.
        /// </summary>
        public virtual string GetCertificateStoreKeyModeName()
        {
            string name;
            try
            {
                int mode = GetCertificateStoreKeyMode();
                switch (mode)
                {
                    case 0:
                        name = "USER";
                        break;
                    case 1:
                        name = "MACHINE";
                        break;
                    case 2:
                        name = "PFXFILE";
                        break;
                    case 3:
                        name = "PFXBLOB";
                        break;
                    case 4:
                        name = "JKSFILE";
                        break;
                    case 5:
                        name = "JKSBLOB";
                        break;
                    case 6:
                        name = "PEMKEY_FILE";
                        break;
                    case 7:
                        name = "PEMKEY_BLOB";
                        break;
                    case 8:
                        name = "PUBLIC_KEY_FILE";
                        break;
                    case 9:
                        name = "PUBLIC_KEY_BLOB";
                        break;
                    case 10:
                        name = "SSHPUBLIC_KEY_BLOB";
                        break;
                    case 11:
                        name = "P7BFILE";
                        break;
                    case 12:
                        name = "P7BBLOB";
                        break;
                    case 13:
                        name = "SSHPUBLIC_KEY_FILE";
                        break;
                    case 14:
                        name = "PPKFILE";
                        break;
                    case 15:
                        name = "PPKBLOB";
                        break;
                    case 16:
                        name = "XMLFILE";
                        break;
                    case 17:
                        name = "XMLBLOB";
                        break;
                    case 18:
                        name = "JWKFILE";
                        break;
                    case 19:
                        name = "JWKBLOB";
                        break;
                    case 20:
                        name = "SECURITY_KEY";
                        break;
                    case 21:
                        name = "BCFKSFILE";
                        break;
                    case 22:
                        name = "BCFKSBLOB";
                        break;
                    case 23:
                        name = "PKCS11";
                        break;
                    case 99:
                        name = "AUTO";
                        break;
                    default:
                        throw new EdiException("The Enum value '" + mode + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
            return name;
        }

        /// <summary>
        /// Writes n(int) on the UJ() object without a range check.
        /// </summary>
        public virtual void SetCertificateStoreKeyMode(int value)
        {
            try
            {
                this.context.UJ().n(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// For example, "xmlblob" upper-cases to "XMLBLOB" and calls
        /// SetCertificateStoreKeyMode(17).
        /// </summary>
        public virtual void SetCertificateStoreKeyModeName(string value)
        {
            try 
            {
                if (value == null) 
                {
                    throw new EdiException("The Enum string value can't be null.");
                }
                switch (value.ToUpper()) 
                {
                    case "USER":
                        SetCertificateStoreKeyMode(0);
                        break;
                    case "MACHINE":
                        SetCertificateStoreKeyMode(1);
                        break;
                    case "PFXFILE":
                        SetCertificateStoreKeyMode(2);
                        break;
                    case "PFXBLOB":
                        SetCertificateStoreKeyMode(3);
                        break;
                    case "JKSFILE":
                        SetCertificateStoreKeyMode(4);
                        break;
                    case "JKSBLOB":
                        SetCertificateStoreKeyMode(5);
                        break;
                    case "PEMKEY_FILE":
                        SetCertificateStoreKeyMode(6);
                        break;
                    case "PEMKEY_BLOB":
                        SetCertificateStoreKeyMode(7);
                        break;
                    case "PUBLIC_KEY_FILE":
                        SetCertificateStoreKeyMode(8);
                        break;
                    case "PUBLIC_KEY_BLOB":
                        SetCertificateStoreKeyMode(9);
                        break;
                    case "SSHPUBLIC_KEY_BLOB":
                        SetCertificateStoreKeyMode(10);
                        break;
                    case "P7BFILE":
                        SetCertificateStoreKeyMode(11);
                        break;
                    case "P7BBLOB":
                        SetCertificateStoreKeyMode(12);
                        break;
                    case "SSHPUBLIC_KEY_FILE":
                        SetCertificateStoreKeyMode(13);
                        break;
                    case "PPKFILE":
                        SetCertificateStoreKeyMode(14);
                        break;
                    case "PPKBLOB":
                        SetCertificateStoreKeyMode(15);
                        break;
                    case "XMLFILE":
                        SetCertificateStoreKeyMode(16);
                        break;
                    case "XMLBLOB":
                        SetCertificateStoreKeyMode(17);
                        break;
                    case "JWKFILE":
                        SetCertificateStoreKeyMode(18);
                        break;
                    case "JWKBLOB":
                        SetCertificateStoreKeyMode(19);
                        break;
                    case "SECURITY_KEY":
                        SetCertificateStoreKeyMode(20);
                        break;
                    case "BCFKSFILE":
                        SetCertificateStoreKeyMode(21);
                        break;
                    case "BCFKSBLOB":
                        SetCertificateStoreKeyMode(22);
                        break;
                    case "PKCS11":
                        SetCertificateStoreKeyMode(23);
                        break;
                    case "AUTO":
                        SetCertificateStoreKeyMode(99);
                        break;
                    default:
                        throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetCertificateStoreKeyHost()
        {
            string value = this.context.UJ().dWh();
            return value;
        }

        /// <summary>
        /// Writes U(string), which is read back through dWh().
        /// </summary>
        public virtual void SetCertificateStoreKeyHost(string value)
        {
            try
            {
                this.context.UJ().U(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetCertificateStoreKeyUser()
        {
            string value = this.context.UJ().dda();
            return value;
        }

        public virtual string GetCertificateStoreKeyDomain()
        {
            string value = this.context.UJ().dWo();
            return value;
        }

        public virtual string GetCertificateStoreKeyRealm()
        {
            string value = this.context.UJ().dWp();
            return value;
        }

        public virtual string GetCertificateStoreKeyToken()
        {
            string value = this.context.UJ().dWv();
            return value;
        }

        public virtual string GetCertificateStoreKeySecret()
        {
            string value = this.context.UJ().dWz();
            return value;
        }

        /// <summary>
        /// Writes b(string), which is read back through dWz().
        /// </summary>
        public virtual void SetCertificateStoreKeySecret(string value)
        {
            try
            {
                this.context.UJ().b(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual int GetCertificateStoreKeyTimeout()
        {
            int value = this.context.UJ().dim();
            return value;
        }

        /// <summary>
        /// Writes nV(int), which is read back through dim().
        /// </summary>
        public virtual void SetCertificateStoreKeyTimeout(int value)
        {
            try
            {
                this.context.UJ().nV(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetCertificateStoreKeyNote()
        {
            string value = this.context.UJ().did();
            return value;
        }

        /// <summary>
        /// Reads Uw() on the context. SetTransferMode writes through su, the call the constructor
        /// makes with 0.
        /// </summary>
        public virtual int GetTransferMode()
        {
            int value = this.context.Uw();
            return value;
        }

        /// <summary>
        /// Names codes 0 to 2; for example, 1 gives "PLATFORM" and 3 throws.
        /// </summary>
        public virtual string GetTransferModeName()
        {
            string name;
            try
            {
                int mode = GetTransferMode();
                switch (mode)
                {
                    case 0:
                        name = "AUTOMATIC";
                        break;
                    case 1:
                        name = "PLATFORM";
                        break;
                    case 2:
                        name = "INTERNAL";
                        break;
                    default:
                        throw new EdiException("The Enum value '" + mode + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
            return name;
        }

        /// <summary>
        /// No range check is done here, so any int reaches su unchanged.
        /// </summary>
        public virtual void SetTransferMode(int value)
        {
            try
            {
                this.context.su(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// For example, "internal" calls SetTransferMode(2).
        /// </summary>
        public virtual void SetTransferModeName(string value)
        {
            try 
            {
                if (value == null) 
                {
                    throw new EdiException("The Enum string value can't be null.");
                }
                switch (value.ToUpper()) 
                {
                    case "AUTOMATIC":
                        SetTransferMode(0);
                        break;
                    case "PLATFORM":
                        SetTransferMode(1);
                        break;
                    case "INTERNAL":
                        SetTransferMode(2);
                        break;
                    default:
                        throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual bool HasCertificateStoreKey()
        {
            try
            {
                return this.context.UM() == null;
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// A third copy of the same accessor set, this time on the object from the context's UM(),
        /// which is fetched on every call and not null-checked.
        /// </summary>
        public virtual string GetCertificateStoreKeyName2()
        {
            string value = this.context.UM().dWW();
            return value;
        }

        /// <summary>
        /// Returns ddu() from the UM() object uncloned.
        /// </summary>
        public virtual byte[] GetCertificateStoreKeyBytes2()
        {
            byte[] value = this.context.UM().ddu();
            return value;
        }

        /// <summary>
        /// Clones before K; null stays null.
        /// </summary>
        public virtual void SetCertificateStoreKeyBytes2(byte[] value)
        {
            try
            {
                this.context.UM().K(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Stores BQ's result for the array, offset and length through K, with no clone.
        /// </summary>
        public virtual void SetCertificateStoreKeyBytes2Range(byte[] value, int offset, int length)
        {
            try
            {
                this.context.UM().K(ByteConverter.BQ(value, offset, length));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Converts the text with ByteConverter.sQ and stores it through K on the UM() object.
        /// </summary>
        public virtual void SetCertificateStoreKeyText2(string value)
        {
            try
            {
                this.context.UM().K(ByteConverter.sQ(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetCertificateStoreKeyPath3()
        {
            string value = this.context.UM().dWi();
            return value;
        }

        public virtual string GetCertificateStoreKeyLabel2()
        {
            string value = this.context.UM().dWm();
            return value;
        }

        /// <summary>
        /// Writes y(string), which GetCertificateStoreKeyLabel2 reads back through dWm().
        /// </summary>
        public virtual void SetCertificateStoreKeyLabel2(string value)
        {
            try
            {
                this.context.UM().y(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetCertificateStoreKeyIssuer()
        {
            string value = this.context.UM().dih();
            return value;
        }

        public virtual string GetCertificateStoreKeySerial()
        {
            string value = this.context.UM().dik();
            return value;
        }

        public virtual string GetCertificateStoreKeyBlob2()
        {
            string value = this.context.UM().diR();
            return value;
        }

        public virtual string GetCertificateStoreKeyAlgorithm2()
        {
            string value = this.context.UM().dWR();
            return value;
        }

        public virtual string GetCertificateStoreKeySize2()
        {
            string value = this.context.UM().dWB();
            return value;
        }

        public virtual bool GetCertificateStoreKeyHasPrivate()
        {
            bool value = this.context.UM().dWS();
            return value;
        }

        public virtual string GetCertificateStoreKeyContainer2()
        {
            string value = this.context.UM().dWl();
            return value;
        }

        public virtual string GetCertificateStoreKeyFormat2()
        {
            string value = this.context.UM().dWN();
            return value;
        }

        public virtual string GetCertificateStoreKeyFile2()
        {
            string value = this.context.UM().dWx();
            return value;
        }

        /// <summary>
        /// Writes j(string), which GetCertificateStoreKeyFile2 reads back through dWx().
        /// </summary>
        public virtual void SetCertificateStoreKeyFile2(string value)
        {
            try
            {
                this.context.UM().j(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual int GetCertificateStoreKeyCount2()
        {
            int value = this.context.UM().dWY();
            return value;
        }

        public virtual string GetCertificateStoreKeyLabel3()
        {
            string value = this.context.UM().dWa();
            return value;
        }

        public virtual string GetCertificateStoreKeyAlias2()
        {
            string value = this.context.UM().dWF();
            return value;
        }

        public virtual byte[] GetCertificateStoreKeyBytes3()
        {
            byte[] value = this.context.UM().ddS();
            return value;
        }

        /// <summary>
        /// Clones before H; the range and text forms below skip the clone.
        /// </summary>
        public virtual void SetCertificateStoreKeyBytes3(byte[] value)
        {
            try
            {
                this.context.UM().H(value != null ? (byte[])value.Clone() : null);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void SetCertificateStoreKeyBytes3Range(byte[] value, int offset, int length)
        {
            try
            {
                this.context.UM().H(ByteConverter.BQ(value, offset, length));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual void SetCertificateStoreKeyText3(string value)
        {
            try
            {
                this.context.UM().H(ByteConverter.sQ(value));
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetCertificateStoreKeyPath4()
        {
            string value = this.context.UM().ddB();
            return value;
        }

        /// <summary>
        /// Writes X(string), which GetCertificateStoreKeyPath4 reads back through ddB().
        /// </summary>
        public virtual void SetCertificateStoreKeyPath4(string value)
        {
            try
            {
                this.context.UM().X(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads ddN() on the UM() object, decoded by the same store-type table as the other two
        /// copies.
        /// </summary>
        public virtual int GetCertificateStoreKeyMode2()
        {
            int value = this.context.UM().ddN();
            return value;
        }

        /// <summary>
        /// For example, 14 gives "PPKFILE", while codes 24 to 98 throw.
        /// </summary>
        public virtual string GetCertificateStoreKeyModeName2()
        {
            string name;
            try
            {
                int mode = GetCertificateStoreKeyMode2();
                switch (mode)
                {
                    case 0:
                        name = "USER";
                        break;
                    case 1:
                        name = "MACHINE";
                        break;
                    case 2:
                        name = "PFXFILE";
                        break;
                    case 3:
                        name = "PFXBLOB";
                        break;
                    case 4:
                        name = "JKSFILE";
                        break;
                    case 5:
                        name = "JKSBLOB";
                        break;
                    case 6:
                        name = "PEMKEY_FILE";
                        break;
                    case 7:
                        name = "PEMKEY_BLOB";
                        break;
                    case 8:
                        name = "PUBLIC_KEY_FILE";
                        break;
                    case 9:
                        name = "PUBLIC_KEY_BLOB";
                        break;
                    case 10:
                        name = "SSHPUBLIC_KEY_BLOB";
                        break;
                    case 11:
                        name = "P7BFILE";
                        break;
                    case 12:
                        name = "P7BBLOB";
                        break;
                    case 13:
                        name = "SSHPUBLIC_KEY_FILE";
                        break;
                    case 14:
                        name = "PPKFILE";
                        break;
                    case 15:
                        name = "PPKBLOB";
                        break;
                    case 16:
                        name = "XMLFILE";
                        break;
                    case 17:
                        name = "XMLBLOB";
                        break;
                    case 18:
                        name = "JWKFILE";
                        break;
                    case 19:
                        name = "JWKBLOB";
                        break;
                    case 20:
                        name = "SECURITY_KEY";
                        break;
                    case 21:
                        name = "BCFKSFILE";
                        break;
                    case 22:
                        name = "BCFKSBLOB";
                        break;
                    case 23:
                        name = "PKCS11";
                        break;
                    case 99:
                        name = "AUTO";
                        break;
                    default:
                        throw new EdiException("The Enum value '" + mode + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
            return name;
        }

        public virtual void SetCertificateStoreKeyMode2(int value)
        {
            try
            {
                this.context.UM().n(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// For example, "security_key" calls SetCertificateStoreKeyMode2(20).
        /// </summary>
        public virtual void SetCertificateStoreKeyModeName2(string value)
        {
            try 
            {
                if (value == null) 
                {
                    throw new EdiException("The Enum string value can't be null.");
                }
                switch (value.ToUpper()) 
                {
                    case "USER":
                        SetCertificateStoreKeyMode2(0);
                        break;
                    case "MACHINE":
                        SetCertificateStoreKeyMode2(1);
                        break;
                    case "PFXFILE":
                        SetCertificateStoreKeyMode2(2);
                        break;
                    case "PFXBLOB":
                        SetCertificateStoreKeyMode2(3);
                        break;
                    case "JKSFILE":
                        SetCertificateStoreKeyMode2(4);
                        break;
                    case "JKSBLOB":
                        SetCertificateStoreKeyMode2(5);
                        break;
                    case "PEMKEY_FILE":
                        SetCertificateStoreKeyMode2(6);
                        break;
                    case "PEMKEY_BLOB":
                        SetCertificateStoreKeyMode2(7);
                        break;
                    case "PUBLIC_KEY_FILE":
                        SetCertificateStoreKeyMode2(8);
                        break;
                    case "PUBLIC_KEY_BLOB":
                        SetCertificateStoreKeyMode2(9);
                        break;
                    case "SSHPUBLIC_KEY_BLOB":
                        SetCertificateStoreKeyMode2(10);
                        break;
                    case "P7BFILE":
                        SetCertificateStoreKeyMode2(11);
                        break;
                    case "P7BBLOB":
                        SetCertificateStoreKeyMode2(12);
                        break;
                    case "SSHPUBLIC_KEY_FILE":
                        SetCertificateStoreKeyMode2(13);
                        break;
                    case "PPKFILE":
                        SetCertificateStoreKeyMode2(14);
                        break;
                    case "PPKBLOB":
                        SetCertificateStoreKeyMode2(15);
                        break;
                    case "XMLFILE":
                        SetCertificateStoreKeyMode2(16);
                        break;
                    case "XMLBLOB":
                        SetCertificateStoreKeyMode2(17);
                        break;
                    case "JWKFILE":
                        SetCertificateStoreKeyMode2(18);
                        break;
                    case "JWKBLOB":
                        SetCertificateStoreKeyMode2(19);
                        break;
                    case "SECURITY_KEY":
                        SetCertificateStoreKeyMode2(20);
                        break;
                    case "BCFKSFILE":
                        SetCertificateStoreKeyMode2(21);
                        break;
                    case "BCFKSBLOB":
                        SetCertificateStoreKeyMode2(22);
                        break;
                    case "PKCS11":
                        SetCertificateStoreKeyMode2(23);
                        break;
                    case "AUTO":
                        SetCertificateStoreKeyMode2(99);
                        break;
                    default:
                        throw new EdiException("The Enum string value '" + value + "' is invalid.");
                }
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetCertificateStoreKeyHost2()
        {
            string value = this.context.UM().dWh();
            return value;
        }

        /// <summary>
        /// Writes U(string) on the UM() object, which is read back through dWh().
        /// </summary>
        public virtual void SetCertificateStoreKeyHost2(string value)
        {
            try
            {
                this.context.UM().U(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetCertificateStoreKeyUser2()
        {
            string value = this.context.UM().dda();
            return value;
        }

        public virtual string GetCertificateStoreKeyDomain2()
        {
            string value = this.context.UM().dWo();
            return value;
        }

        public virtual string GetCertificateStoreKeyRealm2()
        {
            string value = this.context.UM().dWp();
            return value;
        }

        public virtual string GetCertificateStoreKeyToken2()
        {
            string value = this.context.UM().dWv();
            return value;
        }

        public virtual string GetCertificateStoreKeySecret2()
        {
            string value = this.context.UM().dWz();
            return value;
        }

        /// <summary>
        /// Writes b(string), which is read back through dWz().
        /// </summary>
        public virtual void SetCertificateStoreKeySecret2(string value)
        {
            try
            {
                this.context.UM().b(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual int GetCertificateStoreKeyTimeout2()
        {
            int value = this.context.UM().dim();
            return value;
        }

        /// <summary>
        /// Writes nV(int), which is read back through dim().
        /// </summary>
        public virtual void SetCertificateStoreKeyTimeout2(int value)
        {
            try
            {
                this.context.UM().nV(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        public virtual string GetCertificateStoreKeyNote2()
        {
            string value = this.context.UM().did();
            return value;
        }

        /// <summary>
        /// Reads zB() on the BlobClientCore view as a long; SetTransferOffset writes through the
        /// context's q(long).
        /// </summary>
        public virtual long GetTransferOffset()
        {
            long value = ((BlobClientCore)this.context).zB();
            return value;
        }

        public virtual void SetTransferOffset(long value)
        {
            try
            {
                this.context.q(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Reads pd(). SetTransferBufferSize writes through ddE, the call the constructor makes
        /// with 60.
        /// </summary>
        public virtual int GetTransferBufferSize()
        {
            int value = this.context.pd();
            return value;
        }

        public virtual void SetTransferBufferSize(int value)
        {
            try
            {
                this.context.ddE(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Forwards to GetUseHttps and SetUseHttps on the context, whatever the wrapper names
        /// suggest.
        /// </summary>
        public virtual bool GetTransferIsActive()
        {
            bool value = this.context.GetUseHttps();
            return value;
        }

        public virtual void SetTransferIsActive(bool value)
        {
            try
            {
                this.context.SetUseHttps(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }
#endregion
		#region Public+Methods+for+Connection

        /// <summary>
        /// From here on, each operation wrapper makes exactly one context call and converts
        /// EdiException to ClientException. This one calls AbortCopyBlob with both strings in the
        /// order given.
        /// </summary>
        public virtual void RenameTransferSource(string name, string value)
        {
            try
            {
                this.context.AbortCopyBlob(name, value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Calls AddBlockListEntry with the name and the int unchanged.
        /// </summary>
        public virtual void SetTransferPriority(string name, int value)
        {
            try
            {
                this.context.AddBlockListEntry(name, value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Calls AddMetadataHeader with the name and value, in that order.
        /// </summary>
        public virtual void SetTransferTarget(string name, string value)
        {
            try
            {
                this.context.AddMetadataHeader(name, value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Calls AddQueryParameter with the name and value, in that order.
        /// </summary>
        public virtual void SetTransferRoute(string name, string value)
        {
            try
            {
                this.context.AddQueryParameter(name, value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Calls AppendBlock with the single name.
        /// </summary>
        public virtual void SetTransferRouteName(string name)
        {
            try
            {
                this.context.AppendBlock(name);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Calls FinishRequest; no other step is added here.
        /// </summary>
        public virtual void StartTransfer()
        {
            try
            {
                this.context.FinishRequest();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Calls the context's P() with no arguments.
        /// </summary>
        public virtual void CommitTransfer()
        {
            try
            {
                this.context.P();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Calls ClearPages with the name and the start and end offsets. No check that start is at
        /// most end is made here.
        /// </summary>
        public virtual void WriteTransferRange(string name, long start, long end)
        {
            try
            {
                this.context.ClearPages(name, start, end);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the string from the context's ddB(name) unchanged.
        /// </summary>
        public virtual string GetTransferValue(string name)
        {
            try
            {
                return this.context.ddB(name);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns StartCopyFromUrl's string result unchanged, passing name, source and options in
        /// that order.
        /// </summary>
        public virtual string ComputeTransferKey(string name, string source, string options)
        {
            try
            {
                return this.context.StartCopyFromUrl(name, source, options);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Calls CreateBlob with name, kind and size; kind is not validated here.
        /// </summary>
        public virtual void WriteTransferBlock(string name, int kind, long size)
        {
            try
            {
                this.context.CreateBlob(name, kind, size);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Calls CreateContainer with no arguments.
        /// </summary>
        public virtual void FlushTransfer()
        {
            try
            {
                this.context.CreateContainer();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns CreateSnapshot's string for the given name.
        /// </summary>
        public virtual string GetTransferStatus(string name)
        {
            try
            {
                return this.context.CreateSnapshot(name);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Calls DeleteBlob with the name and mode; mode is not validated here.
        /// </summary>
        public virtual void SetTransferStatus(string name, int mode)
        {
            try
            {
                this.context.DeleteBlob(name, mode);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Calls DeleteContainer with no arguments.
        /// </summary>
        public virtual void CloseTransfer()
        {
            try
            {
                this.context.DeleteContainer();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Calls DownloadBlob with the name and returns nothing to the caller.
        /// </summary>
        public virtual void SetTransferLocation(string name)
        {
            try
            {
                this.context.DownloadBlob(name);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Calls GetBlobProperties for the name; no value is returned to the caller.
        /// </summary>
        public virtual void SetTransferHost(string name)
        {
            try
            {
                this.context.GetBlobProperties(name);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns the int from GetContainerAcl.
        /// </summary>
        public virtual int GetTransferCount()
        {
            try
            {
                return this.context.GetContainerAcl();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Calls GetContainerProperties; no value is returned to the caller.
        /// </summary>
        public virtual void ResetTransfer()
        {
            try
            {
                this.context.GetContainerProperties();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns GenerateSasToken's string, with name, permissions, start and expiry passed as
        /// given. No format check is made here.
        /// </summary>
        public virtual string BuildTransferUrl(string name, string permissions, string start, string expiry)
        {
            try
            {
                return this.context.GenerateSasToken(name, permissions, start, expiry);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Calls ReservedForFutureUse with both strings in the order given.
        /// </summary>
        public virtual void SetTransferFormat(string name, string value)
        {
            try
            {
                this.context.ReservedForFutureUse(name, value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Calls the context's pi() with no arguments.
        /// </summary>
        public virtual void PauseTransfer()
        {
            try
            {
                this.context.pi();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Passes name, action, lease id and duration to ManageLease unchanged.
        /// </summary>
        public virtual void QueueTransfer(string name, int action, string leaseId, int duration)
        {
            try
            {
                this.context.ManageLease(name, action, leaseId, duration);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Calls ListBlobs with no arguments.
        /// </summary>
        public virtual void ResumeTransfer()
        {
            try
            {
                this.context.ListBlobs();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Calls PutBlockList with the name and mode.
        /// </summary>
        public virtual void SetTransferQueue(string name, int mode)
        {
            try
            {
                this.context.PutBlockList(name, mode);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Calls ListContainers with no arguments.
        /// </summary>
        public virtual void ClearTransferQueue()
        {
            try
            {
                this.context.ListContainers();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Calls ListPageRanges for the name.
        /// </summary>
        public virtual void SetTransferDestination(string name)
        {
            try
            {
                this.context.ListPageRanges(name);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Returns StageBlock's string for the name and value.
        /// </summary>
        public virtual string ResolveTransferPath(string name, string value)
        {
            try
            {
                return this.context.StageBlock(name, value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Calls CommitBlockList with the name and value.
        /// </summary>
        public virtual void SetTransferMapping(string name, string value)
        {
            try
            {
                this.context.CommitBlockList(name, value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Calls UpdatePageRange with the name and the long value.
        /// </summary>
        public virtual void SetTransferLimit(string name, long value)
        {
            try
            {
                this.context.UpdatePageRange(name, value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Calls ResetState on the context with no arguments.
        /// </summary>
        public virtual void RefreshTransfer()
        {
            try
            {
                this.context.ResetState();
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Passes method, resource and query to ExecuteRequest in that order.
        /// </summary>
        public virtual void SetTransferOptions(string method, string resource, string query)
        {
            try
            {
                this.context.ExecuteRequest(method, resource, query);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Calls SetContainerAcl with the int unchanged.
        /// </summary>
        public virtual void SetTransferRetries(int value)
        {
            try
            {
                this.context.SetContainerAcl(value);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// The stream is cast to NativeStream before Z receives it, so the argument must be a
        /// NativeStream. Any other Stream throws InvalidCastException, which the EdiException catch
        /// does not convert; null passes the cast as null.
        /// </summary>
        public virtual void UploadStream(System.IO.Stream stream)
        {
            try
            {
                this.context.Z((NativeStream)stream);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Same NativeStream requirement as UploadStream, with the cast stream passed to jl.
        /// </summary>
        public virtual void DownloadStream(System.IO.Stream stream)
        {
            try
            {
                this.context.jl((NativeStream)stream);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Calls UndeleteBlob for the name.
        /// </summary>
        public virtual void SetStreamTarget(string name)
        {
            try
            {
                this.context.UndeleteBlob(name);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Calls SetBlobProperties for the name.
        /// </summary>
        public virtual void SetStreamSource(string name)
        {
            try
            {
                this.context.SetBlobProperties(name);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Calls SetMetadata for the name.
        /// </summary>
        public virtual void SetStreamPath(string name)
        {
            try
            {
                this.context.SetMetadata(name);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        /// <summary>
        /// Passes name, size, kind and sequence to ResizePageBlob in that order.
        /// </summary>
        public virtual void WriteStreamRange(string name, long size, int kind, long sequence)
        {
            try
            {
                this.context.ResizePageBlob(name, size, kind, sequence);
            }
            catch (EdiException ex)
            {
                throw new ClientException(ex);
            }
        }

        #endregion
        #region Callbacks 
		
        /// <summary>
        /// The callbacks check the listener for null on every call and otherwise forward all
        /// arguments, in the same order, to the matching listener overload. They do not use the
        /// context, so they keep working after Dispose, and they catch nothing, so a listener
        /// exception reaches whoever invoked the callback. This one passes all twelve values to m.
        /// </summary>
        public virtual void NotifyFullEvent(string name, string snapshot, int kind, string contentType, long length, string encoding, string etag, string modified, string state, bool deleted, bool current, int tier) 
		{
			if (listener != null) 
			{
				listener.m(name, snapshot, kind, contentType, length, encoding, etag, modified, state, deleted, current, tier);
			}
		}
		
		/// <summary>
		/// Forwards name, size and kind to the three-argument m overload.
		/// </summary>
		public virtual void NotifyBlockEvent(string name, int size, int kind) 
		{
			if (listener != null) 
			{
				listener.m(name, size, kind);
			}
		}
		
		/// <summary>
		/// Forwards the five values to the m overload taking two strings, two more strings, a bool
		/// and an int.
		/// </summary>
		public virtual void NotifyStatusEvent(string name, string modified, string etag, bool flag, int code) 
		{
			if (listener != null) 
			{
				listener.m(name, modified, etag, flag, code);
			}
		}
		
		/// <summary>
		/// Forwards the single code to m(int); with a null listener, the code is dropped.
		/// </summary>
		public virtual void NotifyCodeEvent(int code) 
		{
			if (listener != null) 
			{
				listener.m(code);
			}
		}
		
		/// <summary>
		/// Forwards the code and message to m(int, string).
		/// </summary>
		public virtual void NotifyMessageEvent(int code, string message) 
		{
			if (listener != null) 
			{
				listener.m(code, message);
			}
		}
		
		/// <summary>
		/// Forwards code, count and the flags array to d. The array is passed as the same
		/// reference, not a copy.
		/// </summary>
		public virtual void NotifyFlagsEvent(int code, int count, bool[] flags) 
		{
			if (listener != null) 
			{
				listener.d(code, count, flags);
			}
		}
		
		/// <summary>
		/// Forwards name and value to d(string, string).
		/// </summary>
		public virtual void NotifyPairEvent(string name, string value) 
		{
			if (listener != null) 
			{
				listener.d(name, value);
			}
		}
		
		/// <summary>
		/// Forwards level, message and detail to the three-argument W overload.
		/// </summary>
		public virtual void NotifyTripleEvent(int level, string message, string detail) 
		{
			if (listener != null) 
			{
				listener.W(level, message, detail);
			}
		}
		
		/// <summary>
		/// Forwards all five strings to the five-argument d overload in the order received.
		/// </summary>
		public virtual void NotifyQuintEvent(string first, string second, string third, string fourth, string fifth) 
		{
			if (listener != null) 
			{
				listener.d(first, second, third, fourth, fifth);
			}
		}
		
		/// <summary>
		/// Forwards the text to the single-string d overload.
		/// </summary>
		public virtual void NotifyTextEvent(string text) 
		{
			if (listener != null) 
			{
				listener.d(text);
			}
		}
		
		/// <summary>
		/// Forwards direction, done, total and percent to the four-argument m overload. No percent
		/// is computed here; the caller's value is passed as it is.
		/// </summary>
		public virtual void NotifyProgressEvent(int direction, long done, long total, int percent) 
		{
			if (listener != null) 
			{
				listener.m(direction, done, total, percent);
			}
		}
		
		/// <summary>
		/// Forwards the data array, three strings and the flags array to the five-argument W
		/// overload; both arrays go through as the same references.
		/// </summary>
		public virtual void NotifyDataEvent(byte[] data, string first, string second, string third, bool[] flags) 
		{
			if (listener != null) 
			{
				listener.W(data, first, second, third, flags);
			}
		}
		
		/// <summary>
		/// Forwards the line to the single-string W overload.
		/// </summary>
		public virtual void NotifyLineEvent(string line) 
		{
			if (listener != null) 
			{
				listener.W(line);
			}
		}
		
		/// <summary>
		/// Forwards the index to i(int).
		/// </summary>
		public virtual void NotifyIndexEvent(int index) 
		{
			if (listener != null) 
			{
				listener.i(index);
			}
		}
		
		/// <summary>
		/// Forwards direction, offset, length and the data array to the four-argument d overload;
		/// length is not checked against the array here.
		/// </summary>
		public virtual void NotifyBinaryEvent(int direction, long offset, int length, byte[] data) 
		{
			if (listener != null) 
			{
				listener.d(direction, offset, length, data);
			}
		}
		#endregion
	}
}
