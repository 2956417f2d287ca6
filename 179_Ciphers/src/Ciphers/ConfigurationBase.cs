/*
 * Holds shared static byte constants built once when the type is first used, plus per-instance
 * state for a configurable codec: a required lock object, a settings store and two error slots.
 * The constructor stores the value and then seeds the store with the flag from the overridable
 * GetEncodingFlag. ReadSetting routes a named setting to get/set pairs for the shared boolean and
 * for the store's string and integer values. SetError and ThrowPendingError record errors and
 * later rethrow them while holding a lock on Value, and the compare helpers compare strings whole,
 * normalized or by prefix.
 */
namespace Ciphers
{

	internal class ConfigurationBase
	{
		protected static bool IsInitialized;
		public static byte[] EmptyBytes;
		public static char[] EmptyChars;
		public static byte[] CarriageReturn;
		public static byte[] LineFeed;
		public static byte[] CrLf;
		public static byte[] DoubleNewline;
		public static string NewlineText;
		public static byte[] NewlineBytes;
		public static string TypeName;
		public static bool CachedBool;
		public static bool IsEnabled;

		[System.Security.SecuritySafeCritical]
		static ConfigurationBase()
		{
			ResourceProvider.RegisterResourceResolver();
			IsInitialized = false;
			EmptyBytes = new byte[0];
			EmptyChars = new char[0];
			CarriageReturn = new byte[] { 13 };
			LineFeed = new byte[] { 10 };
			CrLf = new byte[] { 13, 10 };
			DoubleNewline = new byte[] { 13, 10, 13, 10 };
			CachedBool = true;
			IsEnabled = false;
			NewlineText = StringResolver.DecodeString(null, 1, null, 985241334);
			NewlineBytes = ByteConverter.EncodeDefault(NewlineText);
			TypeName = Program.DecryptString(620696349, typeof(FeedSession), 1, null);
			// Any exception from this lookup is swallowed, so a failure here cannot stop the
			// static constructor and the type stays usable.
			try
			{
				DsaKeyData.GetConfigSection<string>(StringTable.DecodeString(1115147797, 7, null), 900, '\u0391');
			}
			catch (System.Exception)
			{
			}
			// When this check is true, IsInitialized becomes true and CachedBool is cleared;
			// otherwise CachedBool keeps the true set above.
			if (SerializedEntry.IsDifferentType<System.Type, System.Type>(ListWriter.ResolveType<string>(StringTable2.DecodeString(1617506103, typeof(ResourceAnchor), 8), 980, 1020), null, '\u00A2', 155))
			{
				IsInitialized = true;
				CachedBool = false;
			}
		}

		public bool IsReady = false;

		protected internal TextSettings Store = new TextSettings(false);

		protected internal TextCodecException LastError = null;

		protected internal TextCodecException PendingError = null;

		protected internal bool IsOpen = false;

		protected internal object Value = null;

		/// <summary>
		/// SetValue runs first, so a null value throws before the store is configured. The virtual
		/// SetIntValue is called from this base constructor, so an override runs before the
		/// subclass constructor body.
		/// </summary>
		protected internal ConfigurationBase(object value)
		{
			SetValue(value);
			SetIntValue(GetEncodingFlag());
		}

		public void SetValue(object value)
		{
			// Value must not be null because SetError and ThrowPendingError lock on it.
			if (value == null)
			{
				throw new TextCodecException(202, StringTable2.DecodeString(1617506062, typeof(CharTableD), 0));
			}
			Value = value;
		}

		protected internal virtual int GetEncodingFlag()
		{
			// Returns 1 unless the code page reported for the UTF-8 encoding equals 932, in which
			// case it returns 0.
			int dataSize = 1;

			if (MelmeTro.core.j2cs.JavaArrayList.GetCodePage<System.Text.Encoding>(ByteConverter.GetUtf8Encoding(), 775, 812) == 932)
			{
				dataSize = 0;
			}
			return dataSize;
		}

		public virtual void SetEnabled(bool b)
		{
		}

		public virtual void SetIntValue(int newVal)
		{
			Store.Configure(newVal);
		}

		public virtual int GetIntValue()
		{
			int value = Store.GetMode();
			return value;
		}

		public virtual void SetStringValue(string s)
		{
			Store.SplitAtSeparator(s);
		}

		public virtual string GetStringValue()
		{
			object value = Store.GetValue();
			return value as string;
		}

		public virtual void SetError(System.Exception cause)
		{
			lock (Value)
			{
				// A null cause clears the stored error. A non-null cause is kept only if no error
				// is already stored, so the first error wins; other exception types are wrapped in
				// TextCodecException.
				if (cause == null)
				{
					LastError = null;
				}
				else if (LastError == null)
				{
					LastError = cause is TextCodecException ? (TextCodecException)cause : new TextCodecException(cause);
				}
			}
		}

		protected internal void ThrowPendingError()
		{
			lock (Value)
			{
				// LastError is thrown before PendingError, so one call throws at most one of them.
				// Each finally clears the slot it threw, so the error is not thrown twice, and a
				// set PendingError waits for the next call.
				if (LastError != null)
				{
					try
					{
						throw LastError;
					}
					finally
					{
						LastError = null;
					}
				}
				if (PendingError != null)
				{
					try
					{
						throw PendingError;
					}
					finally
					{
						PendingError = null;
					}
				}
			}
		}

		protected internal virtual string ReadSetting(MelmeTro.core.ConfigSetting setting)
		{
			// A query returns the current value; otherwise the new value is applied and control
			// falls to the shared return at the end. The first two names read CachedBool with
			// opposite sense: setting true through the first stores false, and a query through the
			// second then returns true.
			if (setting.Matches(StringResolver.DecodeString(null, 7, null, 985241333)))
			{
				if (setting.IsQuery())
				{
					return KeyStore.DecodeText<object>((object)CachedBool, 357, '\u012A');
				}
				CachedBool = !setting.GetValueAsBoolean();
			}
			else if (setting.Matches(Program.DecryptString(620696346, typeof(AesCipher2), 2, null)))
			{
				if (setting.IsQuery())
				{
					return KeyStore.DecodeText<object>((object)!CachedBool, 848, '\u031F');
				}
				CachedBool = setting.GetValueAsBoolean();
			}
			else if (setting.Matches(StringTable2.DecodeString(1617506151, typeof(IAdapterBase), 0)) || setting.Matches(EncodedRecord.DecodeString(null, 2130590004, 1, 14)))
			{
				if (setting.IsQuery())
				{
					return GetStringValue();
				}
				SetStringValue(setting.GetValueAsString());
			}
			else if (setting.Matches(StringTable.DecodeString(1115146718, 8, null)))
			{
				if (setting.IsQuery())
				{
					return KeyStore.DecodeText<object>((object)GetIntValue(), 609, '\u022E');
				}
				SetIntValue(setting.GetValueAsInteger());
			}
			else
			{
				// An unrecognised setting name throws code 202, with the setting's property text
				// in the message.
				throw new TextCodecException(202, ConfigWriter.ConcatThree<string, string, string>(CertificateSlot.ResolveString(6L, 2, 417225220), setting.GetProperty(), Program.DecryptString(620696360, typeof(ContextHolder), 8, null), 395, '\u01F0'));
			}
			return StringTable.DecodeString(1115147792, 2, null);
		}

		public void ReportError(TextCodecException error)
		{
			// A null error is reported as code 0 with a fixed message.
			if (error == null)
			{
				HandleError(0, StringDecoder.DecodeString(657490303, typeof(SignedPayload2), 1));
			}
			else
			{
				HandleError(error.GetCode(), error.GetDescription());
			}
		}

		public virtual void HandleError(int code, string message)
		{
		}

		public virtual int CompareSettings(string first, string second)
		{
			int result = ResourceDecryptor.CompareValues<string, string>(first, second, 479, '\u01EF');
			return result;
		}

		public virtual int CompareNames(string first, string second)
		{
			// Both names are normalized before comparing, and string.CompareTo uses the current
			// culture's rules.
			int result = CipherHelpers.NormalizeName<string>(first, 29, 50).CompareTo(CipherHelpers.NormalizeName<string>(second, 420, 395));
			return result;
		}

		public virtual int CompareSegment(string first, string second, int length)
		{
			// Each string is cut to the smaller of its own length and the given length, so with
			// length 2, "abcd" and "abx" both compare as "ab" and the result is 0.
			int firstLength = ReflectionHelper.MinOf(LengthHelper.GetLength<string>(first, 237, 196), length, 241, 130);
			int secondLength = ReflectionHelper.MinOf(LengthHelper.GetLength<string>(second, 827, 786), length, 993, 914);
			return ByteConverter.SubstringRange(first, 0, firstLength).CompareTo(ByteConverter.SubstringRange(second, 0, secondLength));
		}
	}

}
