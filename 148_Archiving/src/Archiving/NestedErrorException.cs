/*
 * Carries a chain of ErrorReport frames in m, with the last item as the innermost frame, plus an
 * optional message override in cgj and an ErrorDetail context. Lookups, enumeration and full
 * formatting all walk the chain from innermost to outermost. Message falls back to the innermost
 * frame's text, ToString shows only that frame, and WriteToLog writes every frame.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics.CodeAnalysis;

namespace Archiving {
    internal partial class NestedErrorException : LogException {
        private string GetMessageText() {
            string result;
            // cgj is used when StringUtil.lS is false for it; otherwise the innermost frame's
            // message is used, which needs at least one frame in m.
            if (StringUtil.lS(this.cgj)) {
                result = this.GetInnermostFrame().Message();
            } else {
                result = this.cgj;
            }
            return result;
        }

        public override string Message {
            get {
                return this.GetMessageText();
            }
        }

        public ErrorDetail GetErrorContext() {
            return this.cgk;
        }

        public NestedErrorException WithContext(ErrorDetail context) {
            this.cgk = context;
            return this;
        }

        /// <summary>
        /// Searches from the innermost frame outward and returns the first non-null detail, so an
        /// inner frame's value hides an outer frame's value for the same key; returns null when no
        /// frame has the key.
        /// </summary>
        public string FindValue(string key) {
            int num = this.m.GetLength() - 1;
            while (num >= 0) {
                string text = this.m.GetItem(num).GetDetail(key);
                if (text != null) {
                    return text;
                }
                num--;
            }
            return null;
        }

        public IEnumerable<ErrorReport> EnumerateFrames() {
            return new NestedErrorException.ReverseEnumerator<ErrorReport>(this.m);
        }

        public ErrorReport GetInnermostFrame() {
            return this.m.GetItem(this.m.GetLength() - 1);
        }

        /// <summary>
        /// Changes the given exception in place and returns the same instance; the new report
        /// becomes the innermost frame.
        /// </summary>
        public static NestedErrorException Append(NestedErrorException error, ErrorReport report) {
            error.m.Add(report);
            return error;
        }

        public void WriteToLog(ConnectionLogger logger, CertificateInfo entry) {
            if (logger == null || !logger.Wh(1, entry)) {
                return;
            }
            logger.dd(1, entry, this.FormatStack(false), new object[0]);
        }

        public string FormatStack(bool innermostOnly) {
            HtmlWriter writer = new HtmlWriter();
            if (innermostOnly) {
                this.GetInnermostFrame().WriteTo(writer, false);
            } else {
                int num = this.m.GetLength() - 1;
                while (num >= 0) {
                    // Skips the separator before the first frame written. Example with three
                    // frames: item 2, CRLF, item 1, CRLF, item 0.
                    if (num < this.m.GetLength() - 1) {
                        writer.pF("\r\n");
                    }
                    this.m.GetItem(num).WriteTo(writer, true);
                    num--;
                }
            }
            return writer.ToString();
        }

        public override string ToString() {
            return this.FormatStack(true);
        }

        /// <summary>
        /// One object serves as both sequence and cursor; GetEnumerator hands out a fresh clone
        /// that starts at the end, so each foreach walks the whole list again.
        /// </summary>
        private sealed class ReverseEnumerator<T> : IEnumerable<T>, IEnumerable, IEnumerator<T>, IDisposable, IEnumerator {
            public ReverseEnumerator(ItemList2<T> items) {
                this.items = items;
                this.position = items.GetLength();
            }

            public IEnumerator<T> GetEnumerator() {
                return this.Clone();
            }

            public void Dispose() {
            }

            public void Reset() {
                throw new NotSupportedException();
            }

            public T Current {
                get {
                    return this.items[this.position];
                }
            }

            IEnumerator IEnumerable.GetEnumerator() {
                return this.GetEnumerator();
            }

            object IEnumerator.Current {
                get {
                    return this.Current;
                }
            }

            /// <summary>
            /// position starts at the list length and is decremented before Current is read, so the
            /// first item returned is the last in the list and item 0 comes last; an empty list
            /// returns false at once.
            /// </summary>
            public bool MoveNext() {
                if (this.position == 0) {
                    return false;
                }
                this.position--;
                return true;
            }

            private NestedErrorException.ReverseEnumerator<T> Clone() {
                return new NestedErrorException.ReverseEnumerator<T>(this.items);
            }

            private readonly ItemList2<T> items;

            private int position;
        }
    }
}
