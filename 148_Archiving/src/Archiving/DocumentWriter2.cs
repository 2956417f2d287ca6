/*
 * Wraps a NativeWriter2 behind the IDocumentWriter and IWriterOptions interfaces, sending each
 * option and operation to a single native call. The mode, format and line-ending options are each
 * exposed both as a raw int and as a name, and fixed switch tables translate between the two. Most
 * members turn an EdiException from the native side into a ClientException, so callers catch one
 * type; the raw int getters, GetContent and GetText let it through unwrapped. The native writer is
 * given this object, or a supplied owner, when it is built, and the Notify methods pass status,
 * data and progress on to an optional IWriterCallback.
 */
using System;

namespace Archiving
{
    internal class DocumentWriter2 : IDocumentWriter, IWriterOptions, System.IDisposable {

        /// <summary>
        /// With no callback, the Notify methods below drop every notification.
        /// </summary>
        public DocumentWriter2() : this((IWriterCallback)null) {
        }

        /// <summary>
        /// Passes a null owner, which the main constructor replaces with this instance.
        /// </summary>
        public DocumentWriter2(IWriterCallback callback) : this(callback, (object)null) {
        }
        /// <summary>
        /// Owned by this instance; Dispose releases it and sets it to null, and every other member
        /// uses it without a null check, so they must be called before Dispose.
        /// </summary>
        private NativeWriter2 nativeWriter = null;

        /// <summary>
        /// May be null; each Notify method checks it before forwarding.
        /// </summary>
        private IWriterCallback callback = null;

        public DocumentWriter2(IWriterCallback callback, object owner) {
            this.callback = callback;
            try {
                // When no owner is given, the writer itself is handed to NativeWriter2 as the
                // owner.
                nativeWriter = new NativeWriter2(this, ((owner == null)
                                ? this
                                : owner));
                // These three calls are the same ones SetModeValue, SetText and SetFormatValue
                // make, so a new writer starts at mode 0 (CREATE) and format 0 (AUTOMATIC) in the
                // tables below, without going through the ClientException wrapping.
                nativeWriter.b(0);
                nativeWriter.D("");
                nativeWriter.P(0);
            } catch (EdiException) {
            }
        }

        /// <summary>
        /// Can be called more than once: after the first call the field is null and later calls do
        /// nothing.
        /// </summary>
        public void Dispose() {
            bool isDisposed = (nativeWriter == null);
            if ((!isDisposed)) {
                nativeWriter.Dispose();
                nativeWriter = null;
            }
        }

        /// <summary>
        /// Not wrapped, so an EdiException from the native read reaches the caller as it is.
        /// </summary>
        public virtual int GetModeValue() {
            int value;
            value = nativeWriter.j();
            return value;
        }

        /// <summary>
        /// Maps the raw mode through a fixed table, e.g. 2 gives "APPEND"; a value outside 0 to 2,
        /// such as 7, raises an EdiException with the message "The Enum value '7' is invalid.",
        /// which the catch below rethrows as a ClientException.
        /// </summary>
        public virtual string GetMode() {
            int value;
            string name;
            try {
                value = this.GetModeValue();
                switch (value) {
                    case 0:
                        name = "CREATE";
                        break;
                    case 1:
                        name = "OVERWRITE";
                        break;
                    case 2:
                        name = "APPEND";
                        break;
                    default:
                        throw new EdiException(("The Enum value \'"
                                        + (value + "\' is invalid.")));
                }
            } catch (EdiException error) {
                // An EdiException from GetModeValue is also caught here, so this getter, unlike
                // GetModeValue, only ever surfaces ClientException for native errors.
                throw new ClientException(error);
            }
            return name;
        }

        /// <summary>
        /// Sends the int to the native writer without checking its range; only the string form
        /// SetMode limits input to the known names.
        /// </summary>
        public virtual void SetModeValue(int value) {
            try {
                nativeWriter.b(value);
            } catch (EdiException error) {
                throw new ClientException(error);
            }
        }

        /// <summary>
        /// Matching ignores case because the input is upper-cased first: "append" becomes "APPEND"
        /// and is stored as 2. Null and unknown names raise an EdiException here, which becomes a
        /// ClientException.
        /// </summary>
        public virtual void SetMode(string value) {
            try {
                bool isNull = (value == null);
                if (isNull) {
                    throw new EdiException("The Enum string value can\'t be null.");
                }
                switch (value.ToUpper()) {
                    case "CREATE":
                        this.SetModeValue(0);
                        break;
                    case "OVERWRITE":
                        this.SetModeValue(1);
                        break;
                    case "APPEND":
                        this.SetModeValue(2);
                        break;
                    default:
                        throw new EdiException(("The Enum string value \'"
                                        + (value + "\' is invalid.")));
                }
            } catch (EdiException error) {
                throw new ClientException(error);
            }
        }

        /// <summary>
        /// Returns whatever array the native writer gives back, without wrapping errors.
        /// </summary>
        public virtual System.Byte[] GetContent() {
            System.Byte[] content;
            content = nativeWriter.U();
            return content;
        }

        /// <summary>
        /// Reads the same value SetText writes; native errors are not wrapped here.
        /// </summary>
        public virtual string GetText() {
            string text;
            text = nativeWriter.b();
            return text;
        }

        /// <summary>
        /// The constructor's initial text goes through this same native call.
        /// </summary>
        public virtual void SetText(string value) {
            try {
                nativeWriter.D(value);
            } catch (EdiException error) {
                throw new ClientException(error);
            }
        }

        /// <summary>
        /// Raw format code for GetFormat and SetFormatValue; native errors pass through unwrapped.
        /// </summary>
        public virtual int GetFormatValue() {
            int value;
            value = nativeWriter.G();
            return value;
        }

        /// <summary>
        /// Table runs 0 to 6, e.g. 3 gives "SEF" and 6 gives "JSON"; any other code is reported as
        /// invalid and rethrown as a ClientException.
        /// </summary>
        public virtual string GetFormat() {
            int value;
            string name;
            try {
                value = this.GetFormatValue();
                switch (value) {
                    case 0:
                        name = "AUTOMATIC";
                        break;
                    case 1:
                        name = "BINARY";
                        break;
                    case 2:
                        name = "BIZ_TALK";
                        break;
                    case 3:
                        name = "SEF";
                        break;
                    case 4:
                        name = "BOTS";
                        break;
                    case 5:
                        name = "ALTOVA";
                        break;
                    case 6:
                        name = "JSON";
                        break;
                    default:
                        throw new EdiException(("The Enum value \'"
                                        + (value + "\' is invalid.")));
                }
            } catch (EdiException error) {
                throw new ClientException(error);
            }
            return name;
        }

        /// <summary>
        /// Takes any int; range checks exist only in SetFormat's name table.
        /// </summary>
        public virtual void SetFormatValue(int value) {
            try {
                nativeWriter.P(value);
            } catch (EdiException error) {
                throw new ClientException(error);
            }
        }

        /// <summary>
        /// Inverse of GetFormat's table, so a name read from GetFormat can be passed back here
        /// unchanged; for example "biz_talk" is upper-cased and stored as 2.
        /// </summary>
        public virtual void SetFormat(string value) {
            try {
                bool isNull = (value == null);
                if (isNull) {
                    throw new EdiException("The Enum string value can\'t be null.");
                }
                switch (value.ToUpper()) {
                    case "AUTOMATIC":
                        this.SetFormatValue(0);
                        break;
                    case "BINARY":
                        this.SetFormatValue(1);
                        break;
                    case "BIZ_TALK":
                        this.SetFormatValue(2);
                        break;
                    case "SEF":
                        this.SetFormatValue(3);
                        break;
                    case "BOTS":
                        this.SetFormatValue(4);
                        break;
                    case "ALTOVA":
                        this.SetFormatValue(5);
                        break;
                    case "JSON":
                        this.SetFormatValue(6);
                        break;
                    default:
                        throw new EdiException(("The Enum string value \'"
                                        + (value + "\' is invalid.")));
                }
            } catch (EdiException error) {
                throw new ClientException(error);
            }
        }

        /// <summary>
        /// Raw line-ending code; native errors are not wrapped.
        /// </summary>
        public virtual int GetLineEndingValue() {
            int value;
            value = nativeWriter.L();
            return value;
        }

        /// <summary>
        /// Codes 0 to 3 map to NONE, CR, LF and CRLF; 3 gives "CRLF", and 4 or more is rejected as
        /// invalid.
        /// </summary>
        public virtual string GetLineEnding() {
            int value;
            string name;
            try {
                value = this.GetLineEndingValue();
                switch (value) {
                    case 0:
                        name = "NONE";
                        break;
                    case 1:
                        name = "CR";
                        break;
                    case 2:
                        name = "LF";
                        break;
                    case 3:
                        name = "CRLF";
                        break;
                    default:
                        throw new EdiException(("The Enum value \'"
                                        + (value + "\' is invalid.")));
                }
            } catch (EdiException error) {
                throw new ClientException(error);
            }
            return name;
        }

        /// <summary>
        /// No range check here; SetLineEnding is the checked path.
        /// </summary>
        public virtual void SetLineEndingValue(int value) {
            try {
                nativeWriter.j(value);
            } catch (EdiException error) {
                throw new ClientException(error);
            }
        }

        /// <summary>
        /// Case-insensitive, so "crlf" stores 3; null or an unknown name ends in a ClientException.
        /// </summary>
        public virtual void SetLineEnding(string value) {
            try {
                bool isNull = (value == null);
                if (isNull) {
                    throw new EdiException("The Enum string value can\'t be null.");
                }
                switch (value.ToUpper()) {
                    case "NONE":
                        this.SetLineEndingValue(0);
                        break;
                    case "CR":
                        this.SetLineEndingValue(1);
                        break;
                    case "LF":
                        this.SetLineEndingValue(2);
                        break;
                    case "CRLF":
                        this.SetLineEndingValue(3);
                        break;
                    default:
                        throw new EdiException(("The Enum string value \'"
                                        + (value + "\' is invalid.")));
                }
            } catch (EdiException error) {
                throw new ClientException(error);
            }
        }

        /// <summary>
        /// Forwards the name/value pair as given; this class does no checks on either string.
        /// </summary>
        public virtual void AddAttribute(string name, string value) {
            try {
                nativeWriter.ui(name, value);
            } catch (EdiException error) {
                throw new ClientException(error);
            }
        }

        /// <summary>
        /// Returns the native result for the path directly, wrapping only EdiException.
        /// </summary>
        public virtual string ReadValue(string path) {
            try {
                return nativeWriter.ddB(path);
            } catch (EdiException error) {
                throw new ClientException(error);
            }
        }

        /// <summary>
        /// Open through Sync are each a single forward to the native writer with the same exception
        /// translation; this class keeps no state or ordering checks between these calls.
        /// </summary>
        public virtual void Open() {
            try {
                nativeWriter.wj();
            } catch (EdiException error) {
                throw new ClientException(error);
            }
        }

        public virtual void Close() {
            try {
                nativeWriter.wE();
            } catch (EdiException error) {
                throw new ClientException(error);
            }
        }

        public virtual void Flush() {
            try {
                nativeWriter.ww();
            } catch (EdiException error) {
                throw new ClientException(error);
            }
        }

        /// <summary>
        /// Returns the native writer's string result directly.
        /// </summary>
        public virtual string Finish() {
            try {
                return nativeWriter.Mj();
            } catch (EdiException error) {
                throw new ClientException(error);
            }
        }

        public virtual void Reset() {
            try {
                nativeWriter.wt();
            } catch (EdiException error) {
                throw new ClientException(error);
            }
        }

        public virtual void Begin() {
            try {
                nativeWriter.wq();
            } catch (EdiException error) {
                throw new ClientException(error);
            }
        }

        public virtual void Prepare() {
            try {
                nativeWriter.P();
            } catch (EdiException error) {
                throw new ClientException(error);
            }
        }

        public virtual void StartElement(string name) {
            try {
                nativeWriter.dSB(name);
            } catch (EdiException error) {
                throw new ClientException(error);
            }
        }

        /// <summary>
        /// The stream must really be a NativeStream: any other Stream fails the cast with an
        /// InvalidCastException, which the EdiException catch does not turn into a ClientException.
        /// </summary>
        public virtual void ReadStream(System.IO.Stream stream) {
            try {
                nativeWriter.dSN(((NativeStream)(stream)));
            } catch (EdiException error) {
                throw new ClientException(error);
            }
        }

        public virtual void Rewind() {
            try {
                nativeWriter.wd();
            } catch (EdiException error) {
                throw new ClientException(error);
            }
        }

        public virtual void Commit() {
            try {
                nativeWriter.I();
            } catch (EdiException error) {
                throw new ClientException(error);
            }
        }

        /// <summary>
        /// Same cast rule as ReadStream: only a NativeStream gets past the cast to the native call.
        /// </summary>
        public virtual void WriteStream(System.IO.Stream stream) {
            try {
                nativeWriter.gf(((NativeStream)(stream)));
            } catch (EdiException error) {
                throw new ClientException(error);
            }
        }

        public virtual void Discard() {
            try {
                nativeWriter.wK();
            } catch (EdiException error) {
                throw new ClientException(error);
            }
        }

        public virtual void Undo() {
            try {
                nativeWriter.wx();
            } catch (EdiException error) {
                throw new ClientException(error);
            }
        }

        public virtual void Validate() {
            try {
                nativeWriter.wV();
            } catch (EdiException error) {
                throw new ClientException(error);
            }
        }

        public virtual void Sync() {
            try {
                nativeWriter.H();
            } catch (EdiException error) {
                throw new ClientException(error);
            }
        }

        /// <summary>
        /// SetEncoding through SetSchema forward a string to the native writer unchanged, with the
        /// same EdiException-to-ClientException translation and no checks on the value.
        /// </summary>
        public virtual void SetEncoding(string value) {
            try {
                nativeWriter.gb(value);
            } catch (EdiException error) {
                throw new ClientException(error);
            }
        }

        public virtual void SetNamespace(string value) {
            try {
                nativeWriter.gs(value);
            } catch (EdiException error) {
                throw new ClientException(error);
            }
        }

        public virtual void SetVersion(string value) {
            try {
                nativeWriter.gL(value);
            } catch (EdiException error) {
                throw new ClientException(error);
            }
        }

        public virtual void SetDoctype(string value) {
            try {
                nativeWriter.gP(value);
            } catch (EdiException error) {
                throw new ClientException(error);
            }
        }

        public virtual void SetPrefix(string value) {
            try {
                nativeWriter.gM(value);
            } catch (EdiException error) {
                throw new ClientException(error);
            }
        }

        public virtual void SetSchema(string value) {
            try {
                nativeWriter.gj(value);
            } catch (EdiException error) {
                throw new ClientException(error);
            }
        }

        /// <summary>
        /// Passes the code and message on to the callback when one exists, otherwise does nothing;
        /// exceptions from the callback are not caught here.
        /// </summary>
        public virtual void NotifyStatus(int code, string message) {
            bool hasCallback = (callback != null);
            if (hasCallback) {
                callback.s(code, message);
            }
        }

        /// <summary>
        /// Hands the same byte array reference to the callback when one exists.
        /// </summary>
        public virtual void NotifyData(System.Byte[] data) {
            bool hasCallback = (callback != null);
            if (hasCallback) {
                callback.m(data);
            }
        }

        /// <summary>
        /// Forwards all seven arguments, in the same order, to the callback when one exists,
        /// otherwise drops them.
        /// </summary>
        public virtual void NotifyProgress(int code, string text, int index, string first, string second, string third, 
                int count) {
            bool hasCallback = (callback != null);
            if (hasCallback) {
                callback.A(code, text, index, first, second, third, count);
            }
        }
    }
}
