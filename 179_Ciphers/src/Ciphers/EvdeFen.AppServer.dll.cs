/*
 * Exposes a set of flags, timing fields and text values through a string-keyed setting interface.
 * GetSettingValue compares each setting name with encoded names; on a match it either returns the
 * current value as text or applies the new value, and unmatched names go to the base class.
 * SetPosition, RunWorker, OnChanged and Synchronize change state only while holding the lock on
 * the inherited Value object. The dirty flag comes from OnChanged, which on true keeps it set only
 * when a reflected property lookup yields null.
 */
using System;

namespace Ciphers
{
	internal class QueryConfigurator : SettingNode
	{
		/// <summary>
		/// Set to true in the static constructor after the resolver is registered. The instance
		/// constructor passes it to OnChanged when the sync-context probe throws.
		/// </summary>
		private static bool resolverRegistered;
		internal static string[] resourceNames;
		protected internal BoundaryFactory session;
		protected internal int position;
		protected internal long startTicks;
		protected internal bool enabled;
		protected internal int pollInterval;
		protected internal int markTicks;
		protected internal long elapsedTicks;
		protected internal System.Threading.Thread worker;
		private MelmeTro.core.j2cs.JavaVector items;
		protected internal bool isPaused;
		private bool active;
		private bool dirty;
		private bool ready;
		private string label;
		protected internal ByteBuffer2 cache;
		private ExpandedKeyEncryptor.ResultHolder result;
		internal int retryLimit;
		internal int readTimeout;
		internal int writeTimeout;
		internal bool isDisposed;

		[System.Security.SecuritySafeCritical]
		static QueryConfigurator()
		{
			ResourceProvider.RegisterResourceResolver();
			resolverRegistered = true;
			resourceNames = new string[3]
			{
				StringTable2.DecodeString(1617504422, typeof(EncryptTransform), 6),
				StringTable.DecodeString(1115146739, 7, null),
				StringTable2.DecodeString(1617504447, typeof(ResourceKeyType), 6)
			};
		}

		internal QueryConfigurator(object parent) : base(parent)
		{
			session = null;
			position = 0;
			startTicks = 0L;
			this.enabled = false;
			// GetSettingValue switches this between 1 and 1000 and reports true only when it is 1.
			pollInterval = 1000;
			markTicks = 0;
			elapsedTicks = 0L;
			worker = null;
			items = new MelmeTro.core.j2cs.JavaVector();
			isPaused = false;
			active = true;
			dirty = false;
			ready = true;
			label = StringTable.DecodeString(1115147802, 8, null);
			result.Status = null;
			cache = null;
			result.FirstText = StringTable.DecodeString(1115147793, 3, null);
			result.SecondText = StringTable.DecodeString(1115147795, 1, null);
			// The inner catch takes any exception from the probe and retries OnChanged with
			// resolverRegistered. The outer catch swallows only a TextCodecException thrown by
			// that fallback call.
			try
			{
				try
				{
					OnChanged(OutputFilter.GetSyncContext(114, 71) != null);
				}
				catch (Exception)
				{
					OnChanged(resolverRegistered);
				}
			}
			catch (TextCodecException)
			{
			}
		}

		protected internal void SetActive(bool value)
		{
			active = value;
		}

		protected internal bool IsActive()
		{
			return active;
		}

		protected internal void SetPaused(bool value)
		{
			isPaused = value;
		}

		protected internal bool IsPaused()
		{
			return isPaused;
		}

		public string GetTitle()
		{
			return result.FirstText;
		}

		public void SetTitle(string value)
		{
			result.FirstText = value;
		}

		public string GetDescription()
		{
			return result.SecondText;
		}

		public void SetDescription(string value)
		{
			result.SecondText = value;
		}

		/// <summary>
		/// Every matched branch has the same shape: a query returns the current value as text (bool
		/// values as "True" or "False"), and any other setting applies the value and returns the
		/// same encoded reply.
		/// </summary>
		protected internal override string GetSettingValue(MelmeTro.core.ConfigSetting setting)
		{
			if (setting.Matches(CertificateSlot.ResolveString(1L, 5, 417225440)))
			{
				if (setting.IsQuery())
					return this.IsEnabled2().ToString();
				SetEnabled(setting.GetValueAsBoolean());
				return StringTable.DecodeString(1115147797, 7, null);
			}
			if (setting.Matches(SecureBlobLoader.DecodeString(5, 1889562404, '\u00B2')))
			{
				if (setting.IsQuery())
					return this.IsActive().ToString();
				SetActive(setting.GetValueAsBoolean());
				return StringTable.DecodeString(1115147797, 7, null);
			}
			if (setting.Matches(StringResolver.DecodeString(null, 0, null, 985241203)))
			{
				if (setting.IsQuery())
					return this.IsPaused().ToString();
				SetPaused(setting.GetValueAsBoolean());
				return StringTable.DecodeString(1115147797, 7, null);
			}
			if (setting.Matches(ConfigWriter.DecodeString(1221376891, 7L, 8)))
			{
				if (setting.IsQuery())
					return (pollInterval == 1).ToString();
				// True selects 1 and false selects 1000, so a later query reports True only after
				// a true set.
				pollInterval = setting.GetValueAsBoolean() ? 1 : 1000;
				return StringTable.DecodeString(1115147797, 7, null);
			}
			if (setting.Matches(ContextHolder.DecodeString(110438508, 0, typeof(SerializedEntry))))
			{
				if (setting.IsQuery())
					return IsDirty().ToString();
				// Setting this to true goes through OnChanged, so a following query can still
				// report False when the reflected property is found and non-null.
				OnChanged(setting.GetValueAsBoolean());
				return StringTable.DecodeString(1115147797, 7, null);
			}
			if (setting.Matches(StringTable.DecodeString(1115146690, 2, null)))
			{
				if (setting.IsQuery())
					return this.GetLabel();
				SetLabel(setting.GetValueAsString());
				return StringTable.DecodeString(1115147797, 7, null);
			}
			if (setting.Matches(EncodedRecord.DecodeString(null, 2130590029, 5, 1)))
			{
				if (setting.IsQuery())
					return (cache != null) ? ByteConverter.DecodeUtf8(cache.ToArray()) : StringTable.DecodeString(1115147799, 5, null);
				if (ByteConverter.EqualsOrdinal(setting.GetValue(), StringTable.DecodeString(1115146742, 5, null)))
					cache = new ByteBuffer2();
				else
					cache = null;
				return StringTable.DecodeString(1115147797, 7, null);
			}
			if (setting.Matches(SecureBlobLoader.DecodeString(6, 1889562425, 'N')))
			{
				if (setting.IsQuery())
					return this.IsReady().ToString();
				SetReady(setting.GetValueAsBoolean());
				return StringTable.DecodeString(1115147797, 7, null);
			}
			if (setting.Matches(StringResolver.DecodeString(null, 6, null, 985241193)))
			{
				if (setting.IsQuery())
					return this.GetTitle();
				SetTitle(setting.GetValueAsString());
				return StringTable.DecodeString(1115147797, 7, null);
			}
			if (setting.Matches(ConfigWriter.DecodeString(1221376793, 12L, 2)))
			{
				if (setting.IsQuery())
					return this.GetDescription();
				SetDescription(setting.GetValueAsString());
				return StringTable.DecodeString(1115147797, 7, null);
			}
			// Names matching none of the branches above are handled by the base class.
			return base.GetSettingValue(setting);
		}

		public virtual void SetEnabled(bool value)
		{
			enabled = value;
		}

		public virtual bool IsEnabled2()
		{
			return enabled;
		}

		public void SetLabel(string value)
		{
			label = value;
		}

		public string GetLabel()
		{
			return label;
		}

		public virtual void SetPosition(int value)
		{
			// The flag records whether the lock was actually taken, so the finally block releases
			// it only in that case.
			bool flag = false;
			object lockObject = Value;
			try
			{
				KeyDeriver.EnterLock(lockObject, ref flag, '\u0107', 322);
				position = value;
				ObjectHelpers.Synchronize(Value);
			}
			finally
			{
				if (flag)
					SubMainForm.ReleaseLock(lockObject, 903, 1003);
			}
		}

		public bool IsReady()
		{
			return ready;
		}

		public void SetReady(bool value)
		{
			ready = value;
		}

		/// <summary>
		/// UpdateElapsed runs first. startTicks then becomes the current Unix milliseconds when
		/// position is non-zero, and 0 otherwise.
		/// </summary>
		internal virtual void RefreshTiming()
		{
			this.UpdateElapsed();
			startTicks = ((0 != position) ? GeneralHelpers.GetUnixTimeMilliseconds() : 0L);
		}

		internal virtual void UpdateElapsed()
		{
			// The field stores the current timestamp rather than a difference, and only while
			// markTicks is non-zero.
			elapsedTicks = ((markTicks != 0) ? GeneralHelpers.GetUnixTimeMilliseconds() : 0L);
		}

		public virtual void Start()
		{
			this.RunWorker();
		}

		/// <summary>
		/// Start and OnDisposing both route here. While holding the lock, this passes a new
		/// TextCodecException with code 301 to SetException; it does not create the worker thread.
		/// </summary>
		internal virtual void RunWorker()
		{
			bool flag = false;
			object lockObject = Value;
			try
			{
				KeyDeriver.EnterLock(lockObject, ref flag, '\u00A1', 228);
				SetException(new TextCodecException(301, CertificateSlot.ResolveString(1L, 8, 417225467)));
				ObjectHelpers.Synchronize(Value);
			}
			finally
			{
				if (flag)
					SubMainForm.ReleaseLock(lockObject, 426, 454);
			}
		}

		/// <summary>
		/// Builds a type name by joining two encoded parts with the runtime version's major and
		/// minor numbers and a third encoded part, then resolves that type. It returns null if the
		/// resolved type fails the check against null or lacks the named property; otherwise it
		/// reads the property statically with a null target.
		/// </summary>
		private object ResolveVersionedProperty()
		{
			System.Version version = ValueProvider.GetRuntimeVersion(729, 668) as System.Version;
			object[] obj = new object[5]
			{
				CertificateSlot.ResolveString(10L, 6, 417225410),
				CipherHelpers.GetMajorPart(version, 736, 727),
				StringTable.DecodeString(1115147776, 7, null),
				CryptoUtil.GetMinorPart(version, 139, 151),
				SecureBlobLoader.DecodeString(6, 1889562320, '\u0016')
			};
			string typeName = StringHelpers.JoinValues(obj, 'ˉ', 'ʽ') as string;
			System.Type type = (System.Type)ListWriter.ResolveType(typeName, 763, 723);
			if (!SerializedEntry.IsDifferentType<System.Type, System.Type>(type, null, '\u0302', 827))
			{
				return null;
			}
			System.Reflection.PropertyInfo property = ReflectionHelper.FindProperty<string, System.Type>(type, EncodedRecord.DecodeString(null, 2130590041, 0, 12), 840, '\u0342') as System.Reflection.PropertyInfo;
			if (property == null)
			{
				return null;
			}
			return property.GetValue(null, null);
		}

		/// <summary>
		/// Any exception becomes null, so OnChanged treats a failing lookup the same as a missing
		/// property.
		/// </summary>
		private object TryResolveVersionedProperty()
		{
			try
			{
				return ResolveVersionedProperty();
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Acts only when value is true and the object is not yet disposed.
		/// </summary>
		public override void OnDisposing(bool value)
		{
			if (value && !Disposed)
			{
				this.RunWorker();
			}
		}

		public override void OnChanged(bool value)
		{
			bool flag = false;
			object lockObject = Value;
			try
			{
				KeyDeriver.EnterLock(lockObject, ref flag, ':', 127);
				dirty = value;
				if (value)
				{
					// True stays true only if the lookup returns null; false is stored unchanged.
					dirty = ((null == this.TryResolveVersionedProperty()) ? true : false);
				}
			}
			finally
			{
				if (flag)
					SubMainForm.ReleaseLock(lockObject, 501, 409);
			}
		}

		public override bool IsDirty()
		{
			return dirty;
		}

		/// <summary>
		/// The argument is unused. When disabled and startTicks is non-zero, RefreshTiming runs
		/// UpdateElapsed a second time and then resets startTicks.
		/// </summary>
		public virtual void Process(int value)
		{
			this.UpdateElapsed();
			if (!this.enabled && startTicks != 0L)
			{
				this.RefreshTiming();
			}
		}

		/// <summary>
		/// A negative value throws code 201 carrying that value. Pending exceptions are rethrown
		/// both before and after the work. Messages are pumped only while dirty and the message
		/// loop is running. A positive value sets a capacity capped at 20, so 35 becomes 20 and 7
		/// stays 7, while 0 skips that step.
		/// </summary>
		internal virtual void Synchronize(int value)
		{
			bool flag = false;
			object lockObject = Value;
			try
			{
				KeyDeriver.EnterLock(lockObject, ref flag, '\u0193', 470);
				if (value < 0)
				{
					throw new TextCodecException(201, EncodedRecord.DecodeString(null, 2130590034, 1, value));
				}
				this.RethrowPending();
				if (dirty && CipherBase.IsMessageLoopRunning(501, 496))
				{
					OutputFilter.PumpMessages('\u0108', 325);
				}
				if (value > 0)
					ObjectHelpers.SetCapacity(Value, (value > 20) ? 20 : value);
				this.RethrowPending();
			}
			finally
			{
				// Unlike the other locked methods, this releases the lock with Monitor.Exit
				// directly.
				if (flag)
					global::System.Threading.Monitor.Exit(lockObject);
			}
		}
	}
}
