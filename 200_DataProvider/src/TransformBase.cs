/*
 * Extends SegmentParserBase with transform settings, logging and progress reporting. GetOption
 * answers bare keys with current values and applies values for the rest; a Transform key splits
 * the stored TransformOptions text into type, path and options, runs Transform on the entry value
 * and returns the result. Logging and progress calls end in the virtual OnMessage and OnProgress,
 * which do nothing here and are overridden by subclasses such as SignatureTransform. Reset sets
 * every setting to its default and runs from the constructor.
 */
using System;
using System.Net.Sockets;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel.Design;

namespace DataProvider
{
    internal class TransformBase : SegmentParserBase, ITransformSink
    {
        protected internal bool PreserveWhitespace;
        protected internal bool NormalizeLineEndings;
        protected internal bool ReadFromProgressEvent;
        protected internal bool ReportProgress;
        protected internal bool WriteToProgressEvent;
        protected internal bool Validating;
        protected internal int LogLevel;
        protected internal long Position;
        protected internal int CurrentValue;
        protected internal int MinimumValue;
        protected internal int MaximumValue;
        /// <summary>
        /// An ArchiveException from Reset during construction is ignored.
        /// </summary>
        public TransformBase(Object owner, Object context)
            : base(owner, context)
        {
            try
            {
                this.Reset();
            }
            catch (ArchiveException Ex)
            {
            }
        }
        /// <summary>
        /// Reads the TransformOptions text from e: the first comma-separated part is the type, the
        /// second the path, the third the options; type and path are cleared first, while options
        /// is only appended to.
        /// </summary>
        private void ParseTransformOptions(TextBuilder type, TextBuilder path, TextBuilder options)
        {
            StringList parts = new StringList();
            type.s();
            path.s();
            base.d(this.e.E(), ",", parts);
            if (parts.Count() == 0)
            {
                // An empty split result stops the transform with error 602.
                throw new ArchiveException(602, "Transform type must not be empty");
            }
            type.C(parts.GetItem(0));
            if (parts.Count() > 1)
            {
                path.C(parts.GetItem(1));
            }
            if (parts.Count() > 2)
            {
                options.C(parts.GetItem(2));
            }
        }
        public virtual void OnMessage(string message)
        {
        }
        public virtual void OnProgress(long position, int current, int total, bool[] cancel)
        {
        }

        public bool GetPreserveWhitespace()
        {
            bool value = PreserveWhitespace;
            return value;
        }
        public void SetPreserveWhitespace(bool value)
        {
            PreserveWhitespace = value;
        }
        public bool GetNormalizeLineEndings()
        {
            bool value = NormalizeLineEndings;
            return value;
        }
        public void SetNormalizeLineEndings(bool value)
        {
            NormalizeLineEndings = value;
        }
        public bool GetReadFromProgressEvent()
        {
            bool value = ReadFromProgressEvent;
            return value;
        }
        public void SetReadFromProgressEvent(bool value)
        {
            ReadFromProgressEvent = value;
        }
        public bool GetWriteToProgressEvent()
        {
            bool value = this.WriteToProgressEvent;
            return value;
        }
        public void SetWriteToProgressEvent(bool value)
        {
            this.WriteToProgressEvent = value;
        }
        public bool GetReportProgress()
        {
            bool value = ReportProgress;
            return value;
        }
        public void SetReportProgress(bool value)
        {
            ReportProgress = value;
        }
        public bool GetValidating()
        {
            bool value = Validating;
            return value;
        }
        public void SetValidating(bool value)
        {
            Validating = value;
        }
        public int GetLogLevel()
        {
            int value = LogLevel;
            return value;
        }
        public void SetLogLevel(int value)
        {
            LogLevel = value;
        }
        public long GetPosition()
        {
            long value = Position;
            return value;
        }
        public void SetPosition(long value)
        {
            Position = value;
        }
        public int GetMinimumValue()
        {
            int value = MinimumValue;
            return value;
        }
        public void SetMinimumValue(int value)
        {
            MinimumValue = value;
        }
        public int GetMaximumValue()
        {
            int value = MaximumValue;
            return value;
        }
        public void SetMaximumValue(int value)
        {
            MaximumValue = value;
        }
        /// <summary>
        /// A message is passed on only when its level is at or below LogLevel; with the default of
        /// 1, levels 0 and 1 pass and 2 does not.
        /// </summary>
        public void LogMessage(string message, int level)
        {
            if (level <= LogLevel)
            {
                this.OnMessage(message);
            }
        }
        /// <summary>
        /// Stores the range and maps percent onto it in integer arithmetic: minimum 10, maximum 50
        /// and percent 25 give 10 + 40 * 25 / 100 = 20, and percent 33 gives 10 + 1320 / 100 = 23.
        /// </summary>
        public void UpdateProgress(long position, int minimum, int maximum, int percent, int total, bool[] cancel)
        {
            Position = position;
            MinimumValue = minimum;
            MaximumValue = maximum;
            CurrentValue = MinimumValue + ((MaximumValue - MinimumValue) * percent / 100);
            this.OnProgress(Position, CurrentValue, total, cancel);
        }
        /// <summary>
        /// Reports with the stored Position and leaves the range untouched.
        /// </summary>
        public void ReportCurrent(int current, int total, bool[] cancel)
        {
            CurrentValue = current;
            this.OnProgress(Position, CurrentValue, total, cancel);
        }
        /// <summary>
        /// Reports the given position without storing it, so Position and CurrentValue keep their
        /// last values.
        /// </summary>
        public void ReportPosition(long position, int total, bool[] cancel)
        {
            this.OnProgress(position, CurrentValue, total, cancel);
        }
        public void Write(string text)
        {
            this.H(text);
        }
        public string ReadText()
        {
            string text = this.p();
            return text;
        }
        public void WriteText(string text)
        {
            A(text);
        }
        /// <summary>
        /// Defaults: whitespace not preserved, line endings normalised, progress events off,
        /// validation off, log level 1 and all progress counters zero; the base Reset has already
        /// set the filter mode to 0.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            PreserveWhitespace = false;
            NormalizeLineEndings = true;
            ReadFromProgressEvent = false;
            this.WriteToProgressEvent = false;
            Validating = false;
            ReportProgress = false;
            LogLevel = 1;
            Position = 0;
            CurrentValue = 0;
            MinimumValue = 0;
            MaximumValue = 0;
            this.H(this);
        }
        public virtual void SegmentCount()
        {
        }
        private void ApplyTransform(string text, string type, string path, string options, TextBuilder result)
        {
            Transform(text, type, path, options, result);
        }
        public void Transform(string text, string type, string path, string options, TextBuilder result)
        {
            // pretty holds when this.m(text) is below 256 and this.v(text, "<", 0) is negative; it
            // selects the one-argument builder.q call, otherwise q is called with true.
            bool pretty = (this.m(text) < 256 && this.v(text, "<", 0) < 0);
            ContentBuilder builder = new ContentBuilder();
            // The whitespace and line-ending settings are read at this point, so they must be set
            // before the Transform option is read.
            builder.Du(type, path, PreserveWhitespace, NormalizeLineEndings, options);
            if (pretty == true)
            {
                builder.q(text);
            }
            else
            {
                builder.q(text, true);
            }
            result.C(builder.l());
        }
        protected internal override string GetOption(ConfigEntry entry)
        {
            // Only a Transform entry with a value runs a transform; a bare Transform key matches
            // none of the branches and goes to the base class.
            if (entry.KeyIs("Transform") && (!entry.IsBareKey()))
            {
                TextBuilder ch = new TextBuilder();
                TextBuilder path = new TextBuilder();
                TextBuilder options = new TextBuilder();
                this.ParseTransformOptions(ch, path, options);
                // ParseTransformOptions throws only when the split yields no parts; this check
                // also rejects a first part that is empty.
                if (ch.x() == 0)
                {
                    throw new ArchiveException(602, "Transform type must not be empty");
                }
                this.q(ch.E(), ch);
                // The result goes into u, whose text is returned.
                ApplyTransform(entry.GetValue(), ch.E(), path.E(), options.E(), u);
                return u.E();
            }
            else if (entry.KeyIs("TransformOptions"))
            {
                if (entry.IsBareKey())
                {
                    return this.e.E();
                }
                else
                {
                    // TransformOptions is only stored here and split when a Transform entry is
                    // read, so it must be set first.
                    this.e.C(entry.GetValue());
                }
                return "";

            }
            else if (entry.KeyIs("LogLevel"))
            {
                if (entry.IsBareKey())
                {
                    return LogLevel.ToString();
                }
                else
                {
                    SetLogLevel(entry.GetInt());
                }
            }
            else if (entry.KeyIs("PreserveWhitespace"))
            {
                if (entry.IsBareKey())
                {
                    return PreserveWhitespace.ToString();
                }
                else
                {
                    this.SetPreserveWhitespace(entry.GetBoolean());
                }
                return "";
            }
            else if (entry.KeyIs("NormalizeLineEndings"))
            {
                if (entry.IsBareKey())
                {
                    return NormalizeLineEndings.ToString();
                }
                else
                {
                    SetNormalizeLineEndings(entry.GetBoolean());
                }
                return "";
            }
            else if (entry.KeyIs("ReadFromProgressEvent"))
            {
                if (entry.IsBareKey())
                {
                    return ReadFromProgressEvent.ToString();
                }
                else
                {
                    SetReadFromProgressEvent(entry.GetBoolean());
                }
            }
            else if (entry.KeyIs("WriteToProgressEvent"))
            {
                if (entry.IsBareKey())
                {
                    return WriteToProgressEvent.ToString();
                }
                else
                {
                    SetWriteToProgressEvent(entry.GetBoolean());
                }
            }
            else
            {
                return base.GetOption(entry);
            }
            // Writes to LogLevel and to the two progress-event flags end here with empty text.
            return "";
        }
    }
}
