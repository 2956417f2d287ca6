/*
 * Adds parse settings and progress reporting on top of the element filtering in EdiReader. Each
 * setting is a field with get and set methods and can also be reached by name through ReadOption.
 * A get returns the value as text, a set returns an empty string, and unknown names go to the base
 * class. ResetState restores the defaults and registers this object through RegisterOptions.
 * Progress and message calls end in ReportProgress and ReportMessage.
 */
namespace ConnectionProperties
{
    using System;

    internal class ParseOptions : EdiReader, IParseOptions
    {
        protected internal bool preserveWhitespace = false;

        /// <summary>
        /// Has no initializer, but ResetState sets it to true.
        /// </summary>
        protected internal bool normalizeLineEndings;

        protected internal bool readFromProgressEvent = false;

        protected internal bool writeToProgressEvent = false;

        protected internal bool skipValidation = false;

        protected internal bool ignoreErrors = false;

        /// <summary>
        /// Threshold used by WarnIfBelowLevel; ResetState sets it to 1.
        /// </summary>
        protected internal int logLevel = 0;

        protected internal long progressPosition = 0L;

        /// <summary>
        /// The value last reported. When UpdateProgress gets a percent from 0 to 100, this value
        /// lies between progressStart and progressEnd.
        /// </summary>
        protected internal int currentProgress = 0;

        protected internal int progressStart = 0;

        protected internal int progressEnd = 0;

        public bool GetPreserveWhitespace()
        {
            bool value = preserveWhitespace;
            return value;
        }

        public void SetPreserveWhitespace(bool value)
        {
            preserveWhitespace = value;
        }

        public bool GetNormalizeLineEndings()
        {
            bool value = normalizeLineEndings;
            return value;
        }

        public void SetNormalizeLineEndings(bool value)
        {
            normalizeLineEndings = value;
        }

        public bool GetReadFromProgressEvent()
        {
            bool value = readFromProgressEvent;
            return value;
        }

        public void SetReadFromProgressEvent(bool value)
        {
            readFromProgressEvent = value;
        }

        public bool GetWriteToProgressEvent()
        {
            bool value = writeToProgressEvent;
            return value;
        }

        public void SetWriteToProgressEvent(bool value)
        {
            writeToProgressEvent = value;
        }

        public bool GetIgnoreErrors()
        {
            bool value = ignoreErrors;
            return value;
        }

        public void SetIgnoreErrors(bool value)
        {
            ignoreErrors = value;
        }

        public bool GetSkipValidation()
        {
            bool value = skipValidation;
            return value;
        }

        public void SetSkipValidation(bool value)
        {
            skipValidation = value;
        }

        public int GetLogLevel()
        {
            int value = logLevel;
            return value;
        }

        /// <summary>
        /// This SetMode hides EdiReader.SetMode instead of overriding it and sets the log level.
        /// Calls made through an EdiReader reference still reach the filter mode.
        /// </summary>
        public void SetMode(int value)
        {
            logLevel = value;
        }

        public long GetProgressPosition()
        {
            long value = progressPosition;
            return value;
        }

        public void SetProgressPosition(long value)
        {
            progressPosition = value;
        }

        public int GetProgressStart()
        {
            int value = progressStart;
            return value;
        }

        public void SetProgressStart(int value)
        {
            progressStart = value;
        }

        public int GetProgressEnd()
        {
            int value = progressEnd;
            return value;
        }

        public void SetProgressEnd(int value)
        {
            progressEnd = value;
        }

        /// <summary>
        /// Reports when level is at or below the log level. With the reset level of 1, levels 0 and
        /// 1 are reported and level 2 is not.
        /// </summary>
        public void WarnIfBelowLevel(string message, int level)
        {
            if (level <= logLevel)
            {
                ReportMessage(message);
            }
        }

        /// <summary>
        /// Maps a percentage into the range from start to end using integer arithmetic. Start 20,
        /// end 60 and percent 50 give 20 + 40 * 50 / 100 = 40.
        /// </summary>
        public void UpdateProgress(long position, int start, int end, int percent, int step, bool[] cancel)
        {
            progressPosition = position;
            progressStart = start;
            progressEnd = end;
            currentProgress = progressStart + ((progressEnd - progressStart) * percent) / 100;
            ReportProgress(progressPosition, currentProgress, step, cancel);
        }

        /// <summary>
        /// Sets the reported value directly and keeps the stored position.
        /// </summary>
        public void ReportPercent(int progress, int step, bool[] cancel)
        {
            currentProgress = progress;
            ReportProgress(progressPosition, currentProgress, step, cancel);
        }

        /// <summary>
        /// Reports a new position without storing it and keeps the last progress value.
        /// </summary>
        public void ReportPosition(long position, int step, bool[] cancel)
        {
            ReportProgress(position, currentProgress, step, cancel);
        }

        public void ProcessText(string text)
        {
            ProcessInput(text);
        }

        public string GetText()
        {
            string text = GetInput();
            return text;
        }

        public void SetText(string text)
        {
            SetInput(text);
        }

        private void ApplyTransform(string text, string type, string subType, string options, TextBuilder result)
        {
            this.TransformSegment(text, type, subType, options, result);
        }

        /// <summary>
        /// Text under 256 bytes that contains no '&lt;' is handled as a snippet; longer text, or
        /// text containing '&lt;', goes through ProcessSequence. The writer takes the whitespace
        /// and line-ending settings, and its result replaces the contents of result.
        /// </summary>
        public void TransformSegment(string text, string type, string subType, string options, TextBuilder result)
        {
            bool isSnippet = this.GetByteLength(text) < 256 && this.IndexOf(text, "<", 0) < 0;

            TransformWriter writer = new TransformWriter();
            writer.Configure(type, subType, preserveWhitespace, normalizeLineEndings, options);

            if (isSnippet == true)
            {
                writer.ProcessSnippet(text);
            }
            else
            {
                writer.ProcessSequence(text, true);
            }

            result.Assign(writer.GetResult());
        }

        /// <summary>
        /// The EdiReader and ParseOptions constructors both dispatch to this virtual override, so
        /// it runs more than once per object and must be repeatable. The base reset runs first,
        /// then the defaults are set, then RegisterOptions is called.
        /// </summary>
        public override void ResetState()
        {
            base.ResetState();
            preserveWhitespace = false;
            normalizeLineEndings = true;
            readFromProgressEvent = false;
            writeToProgressEvent = false;
            skipValidation = false;
            ignoreErrors = false;
            logLevel = 1;
            progressPosition = 0L;
            currentProgress = 0;
            progressStart = 0;
            progressEnd = 0;
            this.RegisterOptions(this);
        }

        public virtual void Flush()
        {
        }

        /// <summary>
        /// Splits transformOptions at commas into type, subType and options. "a,b,c" fills all
        /// three and "a" fills only type; parts after the third are ignored. An empty split throws
        /// error 602.
        /// </summary>
        private void ParseTransformOptions(TextBuilder type, TextBuilder subType, TextBuilder options)
        {
            StringList parts = new StringList();
            type.Clear();
            subType.Clear();
            this.Split(transformOptions.GetText(), ",", parts);
            if (parts.Size() == 0)
            {
                throw new EdiException(602, "Transform type must not be empty");
            }
            type.Assign(parts.Get(0));
            if (parts.Size() > 1)
            {
                subType.Assign(parts.Get(1));
            }
            if (parts.Size() > 2)
            {
                options.Assign(parts.Get(2));
            }
        }

        /// <summary>
        /// Repeats the reset after the EdiReader constructor has run; an EdiException from it is
        /// ignored.
        /// </summary>
        public ParseOptions(object owner, object context) : base(owner, context)
        {
            try
            {
                ResetState();
            }
            catch (EdiException)
            {
            }
        }

        /// <summary>
        /// A Transform get runs the transform on the request's value using the stored
        /// TransformOptions and returns the result held in output. A Transform set is not handled
        /// here and falls through to the base. Every other name answers a get with its value as
        /// text and a set with an empty string.
        /// </summary>
        protected internal override string ReadOption(ChannelRequest request)
        {
            if (request.IsNamed("Transform") == true && request.IsSet() == false)
            {
                TextBuilder type = new TextBuilder();
                TextBuilder subType = new TextBuilder();
                TextBuilder options = new TextBuilder();
                ParseTransformOptions(type, subType, options);
                // Checked again after parsing, because the first part can be present but empty.
                if (type.GetLength() == 0)
                {
                    throw new EdiException(602, "Transform type must not be empty");
                }
                ResolveType(type.GetText(), type);
                this.ApplyTransform(request.GetValue(), type.GetText(), subType.GetText(), options.GetText(), output);
                return output.GetText();
            }
            if (request.IsNamed("TransformOptions") == true)
            {
                if (request.IsSet() == false)
                {
                    return transformOptions.GetText();
                }
                transformOptions.Assign(request.GetValue());
                return "";
            }
            if (request.IsNamed("LogLevel") == true)
            {
                if (request.IsSet() == false)
                {
                    return string.Concat(GetLogLevel());
                }
                // This is ParseOptions.SetMode, so it changes logLevel, not the filter mode.
                SetMode(request.GetIntValue());
                return "";
            }
            if (request.IsNamed("PreserveWhitespace") == true)
            {
                if (request.IsSet() == false)
                {
                    return string.Concat(this.GetPreserveWhitespace());
                }
                SetPreserveWhitespace(request.GetBoolValue());
                return "";
            }
            if (request.IsNamed("NormalizeLineEndings") == true)
            {
                if (request.IsSet() == false)
                {
                    return string.Concat(this.GetNormalizeLineEndings());
                }
                SetNormalizeLineEndings(request.GetBoolValue());
                return "";
            }
            if (request.IsNamed("ReadFromProgressEvent") == true)
            {
                if (request.IsSet() == false)
                {
                    return string.Concat(GetReadFromProgressEvent());
                }
                SetReadFromProgressEvent(request.GetBoolValue());
                return "";
            }
            if (request.IsNamed("WriteToProgressEvent") == true)
            {
                if (request.IsSet() == false)
                {
                    return string.Concat(GetWriteToProgressEvent());
                }
                this.SetWriteToProgressEvent(request.GetBoolValue());
                return "";
            }

            return base.ReadOption(request);
        }

        // implemented by subclass
        public virtual void ReportMessage(string message)
        {
        }

        // implemented by subclass
        public virtual void ReportProgress(long position, int progress, int step, bool[] cancel)
        {
        }
    }
}
