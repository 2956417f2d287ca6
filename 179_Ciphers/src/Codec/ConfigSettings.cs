namespace Codec
{
    using System;
    using System.Reflection;
    using System.Threading;
    using MelmeTro.core;
    using MelmeTro.core.j2cs;

    internal class ConfigSettings : SettingsStore
    {
        private static bool defaultEnabled;
        internal static string[] Names;
        protected internal LayoutHelper Handle;
        protected internal int Level;
        protected internal long StartTime;
        protected internal bool Enabled;
        protected internal int Limit;
        protected internal int Interval;
        protected internal long ElapsedTime;
        protected internal Thread Worker;
        private JavaVector queue;
        protected internal bool Active;
        private bool writable;
        private string label;
        private FileWriterStream outputStream;
        protected internal ByteAccumulator Cache;
        internal int Retries;
        internal int Attempts;
        internal bool IsDirty;
        internal bool IsLocked;
        private JavaArrayList.Ⴅ state;

        static ConfigSettings()
        {
            PacketCodec.RegisterResourceResolver();
            defaultEnabled = true;
            Names = new string[3];
            Names[0] = BlockTransformer.DecodeString(208580103, null, 16, 4);
            Names[1] = NumberHelper.Ⴅ(14, 7, 1108397838);
            Names[2] = BlockTransformer.DecodeString(208580107, null, 8, 1);
        }

        internal ConfigSettings(object b) : base(b)
        {
            state = new JavaArrayList.Ⴅ();
            Handle = null;
            Level = 0;
            StartTime = 0L;
            Enabled = false;
            // A limit of 1000 is the default that the limit option restores when it is set to
            // false.
            Limit = 1000;
            Interval = 0;
            ElapsedTime = 0L;
            Worker = null;
            queue = new JavaVector();
            Active = false;
            // Both state flags get their defaults before SetEnabled below overwrites the supported
            // flag.
            state.Ⴀ = true;
            state.Ⴍ = false;
            writable = true;
            label = StringResolver.Decode(0, typeof(WideKeyEncryptor), 2007796680, null);
            outputStream = null;
            Cache = null;
            state.Ⴗ = StringResolver.Decode(5, typeof(ZalroRex.ServerOptionsForm.ႰႰ.ႰႷ), 2007796685, null) as string;
            state.Ⴐ = (string)StringResolver.Decode(1, typeof(ForwardStage), 2007796681, null);

            try
            {
                try
                {
                    // Support is enabled only when a synchronization context is present; if the
                    // check throws, the static default is used, and a decode error here is
                    // swallowed so construction still completes.
                    SetEnabled(ServiceStatusMonitor.CurrentSynchronizationContext('ΐ', 994) != null);
                    return;
                }
                catch (Exception)
                {
                }
                SetEnabled(defaultEnabled);
            }
            catch (DecodeException)
            {
            }
        }

        protected internal void SetFlagValue(bool b)
        {
            ConfigSettings settings = this;
            settings.state.Ⴀ = b;
        }

        protected internal bool GetFlag()
        {
            return state.Ⴀ;
        }

        protected internal void SetActive(bool b)
        {
            Active = b;
        }

        protected internal bool IsActive()
        {
            return Active;
        }

        public string GetTitle()
        {
            return state.Ⴗ as string;
        }

        public void SetTitle(string b)
        {
            ConfigSettings settings = this;
            settings.state.Ⴗ = b;
        }

        public string GetDescription()
        {
            return (string)state.Ⴐ;
        }

        public void SetDescription(string b)
        {
            ConfigSettings settings = this;
            settings.state.Ⴐ = b;
        }

        protected internal override string ReadSettingValue(ConfigSetting b)
        {
            object result;

            if (b.Matches(AssemblyLoader.DecodeString(127056852, 2, null)))
            {
                if (b.IsQuery())
                {
                    result = TextResourceEntry.ConcatenateValues<object, object>(StringResolver.Decode(3, typeof(SignatureWriter), 2007796683, null), (object)IsEnabled(), 341, 340);
                }
                else
                {
                    SetEnabled2(b.GetValueAsBoolean());
                    result = StringResolver.Decode(8, typeof(StringResolver), 2007796672, null);
                }
            }
            else if (b.Matches(ConstantLookup.Ⴍ(5, 824810531, 8)))
            {
                if (b.IsQuery())
                {
                    result = TextResourceEntry.ConcatenateValues<object, object>(StringResolver.Decode(5, typeof(JavaVector), 2007796685, null), (object)GetFlag(), 942, 943);
                }
                else
                {
                    SetFlagValue(b.GetValueAsBoolean());
                    result = StringResolver.Decode(8, typeof(StringResolver), 2007796672, null);
                }
            }
            else if (b.Matches(StringResolver.Decode(2, typeof(ResourceTable), 2007795412, null)))
            {
                if (b.IsQuery())
                {
                    result = TextResourceEntry.ConcatenateValues<object, object>(StringResolver.Decode(8, typeof(ChunkEncoder3), 2007796672, null), (object)IsActive(), 443, 442);
                }
                else
                {
                    SetActive(b.GetValueAsBoolean());
                    result = StringResolver.Decode(8, typeof(StringResolver), 2007796672, null);
                }
            }
            else if (b.Matches(NodeWriter.DecryptString(typeof(NumericEditor), 3, 2032559319, 'T')))
            {
                if (b.IsQuery())
                {
                    result = TextResourceEntry.ConcatenateValues<object, object>(StringResolver.Decode(1, typeof(TeaAlgorithm2), 2007796681, null), (object)(Limit == 1), 635, 634);
                }
                else
                {
                    // This option maps true to a limit of 1 and false to the default of 1000; a
                    // query reports true only when the limit is exactly 1.
                    Limit = b.GetValueAsBoolean() ? 1 : 1000;
                    result = StringResolver.Decode(8, typeof(StringResolver), 2007796672, null);
                }
            }
            else if (b.Matches(ErrorFormatter.Ⴈ(9, 1143085271, null, 1)))
            {
                if (b.IsQuery())
                {
                    result = TextResourceEntry.ConcatenateValues<object, object>(StringResolver.Decode(4, typeof(PatternFilter), 2007796684, null), (object)IsSupported(), 135, 134);
                }
                else
                {
                    // This option sets the supported flag through SetEnabled, so it takes the lock
                    // and the provider lookup; querying it reads IsSupported.
                    SetEnabled(b.GetValueAsBoolean());
                    result = StringResolver.Decode(8, typeof(StringResolver), 2007796672, null);
                }
            }
            else if (b.Matches(CollectionVisitor.DecodeString(1539194401, 7, 8, '\u0084')))
            {
                if (b.IsQuery())
                {
                    result = GetLabel();
                }
                else
                {
                    SetLabel(b.GetValueAsString());
                    result = StringResolver.Decode(8, typeof(StringResolver), 2007796672, null);
                }
            }
            else if (b.Matches(NodeWriter.DecryptString(typeof(AlgorithmIdentifier), 8, 2032559348, 'Þ')))
            {
                if (b.IsQuery())
                {
                    // With no buffer, the query returns a fixed decoded string instead of the
                    // buffered bytes.
                    result = Cache != null ? DataConverter.ႷႣ(Cache.ToArray()) : StringResolver.Decode(5, typeof(UserImpersonator), 2007796685, null);
                }
                else
                {
                    // A new empty accumulator replaces any buffered bytes when the value matches;
                    // any other value drops the buffer to null.
                    Cache = DataConverter.ႥႠ(b.GetValue(), AssemblyLoader.DecodeString(127056837, 1, null)) ? new ByteAccumulator() : null;
                    result = StringResolver.Decode(8, typeof(StringResolver), 2007796672, null);
                }
            }
            else if (b.Matches(CollectionVisitor.DecodeString(1539194431, 2, 5, '³')))
            {
                if (b.IsQuery())
                {
                    result = TextResourceEntry.ConcatenateValues<object, object>(StringResolver.Decode(4, typeof(ResettableStream), 2007796684, null), (object)IsWritable(), 546, 547);
                }
                else
                {
                    SetWritable(b.GetValueAsBoolean());
                    result = StringResolver.Decode(8, typeof(StringResolver), 2007796672, null);
                }
            }
            else if (b.Matches(AssemblyLoader.DecodeSecondary('2', 695925584, 8, 13)))
            {
                if (b.IsQuery())
                {
                    result = GetTitle();
                }
                else
                {
                    SetTitle(b.GetValueAsString());
                    result = StringResolver.Decode(8, typeof(StringResolver), 2007796672, null);
                }
            }
            else if (b.Matches(BlockTransformer.DecodeString(208580136, null, 15, 4)))
            {
                if (b.IsQuery())
                {
                    result = GetDescription();
                }
                else
                {
                    SetDescription(b.GetValueAsString());
                    result = StringResolver.Decode(8, typeof(StringResolver), 2007796672, null);
                }
            }
            else
            {
                // Names not matched here are handled by the base store.
                result = base.ReadSettingValue(b);
            }

            // Results that are not strings come back as null.
            return result as string;
        }

        public virtual void SetEnabled2(bool b)
        {
            Enabled = b;
        }

        public virtual bool IsEnabled()
        {
            return Enabled;
        }

        public void SetLabel(string b)
        {
            label = b;
        }

        public string GetLabel()
        {
            return label;
        }

        public virtual void SetLevel(int b)
        {
            object lockObject;
            FallbackWriter.LockObject<object>(lockObject = sourceObject, 944, 1001);
            try
            {
                Level = b;
                // The new level is stored and waiting threads are signalled while the lock is
                // held, so a woken thread reads the updated value.
                StringEquality.ႳႭ(sourceObject);
            }
            finally
            {
                PathDialog.ReleaseLock<object>(lockObject, 196, '\u0085');
            }
        }

        public bool IsWritable()
        {
            return writable;
        }

        public void SetWritable(bool b)
        {
            writable = b;
        }

        internal virtual void UpdateStartTime()
        {
            UpdateInterval();
            // StartTime is cleared to zero when Level is 0 and is otherwise stamped with the
            // current Unix time in milliseconds; ElapsedTime is refreshed first by the same rule
            // on Interval.
            StartTime = Level == 0 ? 0L : SystemUtils.GetUnixTimeMilliseconds();
        }

        internal virtual void UpdateInterval()
        {
            ElapsedTime = Interval == 0 ? 0L : SystemUtils.GetUnixTimeMilliseconds();
        }

        public virtual void Run()
        {
            RunLoop();
        }

        internal virtual void RunLoop()
        {
            object lockObject;
            FallbackWriter.LockObject<object>(lockObject = sourceObject, 981, 908);
            try
            {
                // An exception is recorded for waiting threads before they are signalled, so each
                // one that wakes sees the error when it checks for pending errors.
                SetException(new DecodeException(301, NumberHelper.Ⴅ(8, 7, 1108396281)));
                StringEquality.ႳႭ(sourceObject);
            }
            finally
            {
                PathDialog.ReleaseLock<object>(lockObject, 650, 'ˋ');
            }
        }

        private object ResolveProviderValue()
        {
            Version version = (Version)(object)Base64Helpers.Ⴜ(579, 603);
            object[] parts = new object[5];
            parts[0] = AssemblyLoader.DecodeString(127056846, 7, null);
            parts[1] = (object)PathResolver.Ⴈ<Version>(version, 'ƶ', 498);
            parts[2] = CollectionVisitor.DecodeString(1539191422, 15, 2, 'j');
            parts[3] = (object)Block9.Ⴃ<Version>(version, 153, 151);
            parts[4] = ErrorFormatter.Ⴈ(12, 1143085250, null, 5);

            object typeName = CompositeFrame.JoinToString(parts, 369, 314);
            Type type = SignatureState.Ⴅ<string>(typeName as string, 652, 765) as Type;
            // A type that cannot be found yields null rather than an exception.
            if (type == null)
            {
                return null;
            }

            PropertyInfo property = SignatureState.Ⴃ<Type, string>(type, ConfigSetting.Ⴅ(6, 233233426, typeof(ႰႤ)), 773, 883) as PropertyInfo;
            if (property == null)
            {
                return null;
            }

            // The property is read as a static one, with no target object and no index arguments.
            return property.GetValue(null, null);
        }

        private object TryResolveProviderValue()
        {
            // Any failure while looking up or reading the provider value counts as not found.
            try
            {
                return ResolveProviderValue();
            }
            catch
            {
                return null;
            }
        }

        public override void DisposeCore(bool b)
        {
            // Work runs only on an explicit dispose that has not already happened; finalizer-style
            // calls with false do nothing.
            if (b && !disposed)
            {
                RunLoop();
            }
        }

        public override void SetEnabled(bool b)
        {
            object lockObject;
            FallbackWriter.LockObject<object>(lockObject = sourceObject, 311, 366);
            try
            {
                // The flag is first set to the requested value, so disabling needs no lookup and
                // always leaves it false.
                state.Ⴍ = b;
                if (b)
                {
                    // Enabling succeeds only when no provider value is found; a found value, or a
                    // lookup that throws and yields null, decides the flag the other way.
                    state.Ⴍ = TryResolveProviderValue() == null;
                }
            }
            finally
            {
                PathDialog.ReleaseLock<object>(lockObject, 433, 'ǰ');
            }
        }

        public override bool IsSupported()
        {
            return state.Ⴍ;
        }

        public virtual void SetPriority(int b)
        {
            UpdateInterval();
            // The start time is restamped only when it was already set and the task is not
            // enabled.
            if (!Enabled && StartTime != 0L)
            {
                UpdateStartTime();
            }
        }

        internal virtual void Execute(int b)
        {
            object lockObject;
            FallbackWriter.LockObject<object>(lockObject = sourceObject, 835, 794);
            try
            {
                // A negative wait is rejected inside the lock; the finally block still releases it
                // when the exception is thrown.
                if (b < 0)
                {
                    throw new DecodeException(201, BlockTransformer.DecodeString(208580118, null, 13, 8));
                }
                // Any pending error is rethrown before waiting, and again after it, so a failure
                // recorded by another thread during the wait reaches the caller.
                RethrowPending();
                // Window messages are pumped only when the supported flag is set and a message
                // loop is running, so a UI thread keeps handling messages while it holds the lock.
                if (state.Ⴍ && CodecHelpers.IsMessageLoopRunning(797, '̯'))
                {
                    TeaAlgorithm.WaitAndPump(38, 118);
                }
                if (b > 0)
                {
                    // Each wait is capped at 20, so a request of 500 becomes 20 and a request of 7
                    // stays 7; a request of 0 skips the wait entirely.
                    StringEquality.Ⴗ(sourceObject, b > 20 ? 20 : b);
                }
                RethrowPending();
            }
            finally
            {
                // The lock taken above is released here with Monitor.Exit in the finally block, so
                // every path out of the method, including a throw, lets it go.
                Monitor.Exit(lockObject);
            }
        }
    }
}
