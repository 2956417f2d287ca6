/*
 * Writes log text and byte chunks to files on disk and passes each chunk on to a FileWriter2, and
 * also builds a doubly linked EDI node tree that can be searched with XPath-style steps.
 * FileLogger expands %name% tokens in its directory and file-name templates, picks a free .log
 * name under a process-wide lock, and then appends each write to the base path plus an extension.
 * Disk writes only begin once CreateLogFile has set logFilePath; until then AppendToFile returns
 * at once, while forwarding to the writer still happens. EdiNode keeps parent, next and previous
 * links, and EdiListNode adds first, last and a child count. SelectNode walks those links one step
 * at a time, GetLocation climbs parents to build an indexed path, and EdiNodeFactory turns a
 * numeric kind into the matching node class.
 */
using System;
using System.Globalization;

namespace DataProviders
{
    /// <summary>
    /// Holds one log target: the directory and file-name templates, the expanded directory, the
    /// chosen base path, and flags that control append handling and error suppression.
    /// </summary>
    internal sealed class FileLogger : IChunkWriter
    {
        /// <summary>
        /// Expands the %Timestamp% token, which is also the default file name, by calling
        /// DateFormatter.A with an empty format string.
        /// </summary>
        public static string GetTimestamp()
        {
            string timestamp = DateFormatter.A("");
            return timestamp;
        }

        /// <summary>
        /// Base path with no extension. Extensions are added at each use. While it is empty,
        /// HasLogFile is false and AppendToFile writes nothing.
        /// </summary>
        private string logFilePath = "";
        /// <summary>
        /// Expanded directory template, set by CreateLogFile before separator handling or set
        /// directly through SetResolvedDirectory.
        /// </summary>
        private string resolvedDirectory = "";
        private string directoryTemplate = "";
        private bool enabled = false;
        /// <summary>
        /// Default file-name template. CreateLogFile also falls back to this token when the
        /// template has been set to null or empty.
        /// </summary>
        private string fileNameTemplate = "%Timestamp%";
        private bool appendMode = false;
        private FileWriter2 writer = null;
        /// <summary>
        /// When true, failures in CreateLogFile and AppendToFile end the call quietly instead of
        /// throwing StreamWriteException 701.
        /// </summary>
        private bool suppressErrors = false;

        public FileLogger(FileWriter2 writer)
        {
            this.writer = writer;
        }

        public void ResetLogFile()
        {
            // Clearing the path stops later disk writes until CreateLogFile runs again. Forwarding
            // to the writer is not affected.
            logFilePath = "";
        }

        public bool HasLogFile()
        {
            bool result = !logFilePath.Equals("");
            return result;
        }

        public bool IsDirectoryTemplateEmpty()
        {
            bool result = directoryTemplate.Length == 0;
            return result;
        }

        public bool GetSuppressErrors()
        {
            bool result = suppressErrors;
            return result;
        }

        public void SetSuppressErrors(bool value)
        {
            suppressErrors = value;
        }

        public string GetLogFilePath()
        {
            string result = logFilePath;
            return result;
        }

        /// <summary>
        /// Before a log file exists the raw template is returned, because no expansion has happened
        /// yet. Afterwards the expanded directory is returned.
        /// </summary>
        public string GetCurrentTarget()
        {
            string result;
            if (HasLogFile())
            {
                result = resolvedDirectory;
            }
            else
            {
                result = directoryTemplate;
            }
            return result;
        }

        public void SetResolvedDirectory(string value)
        {
            resolvedDirectory = value;
        }

        public string GetDirectoryTemplate()
        {
            string result = directoryTemplate;
            return result;
        }

        public void SetDirectoryTemplate(string value)
        {
            directoryTemplate = value;
        }

        public string GetFileNameTemplate()
        {
            string result = fileNameTemplate;
            return result;
        }

        public void SetFileNameTemplate(string value)
        {
            fileNameTemplate = value;
        }

        public bool IsAppendMode()
        {
            bool result = appendMode;
            return result;
        }

        public void SetAppendMode(bool value)
        {
            appendMode = value;
        }

        public void WriteString(string extension, string text)
        {
            // Null or empty text is dropped. Other text is turned into bytes once, written to
            // disk, and then forwarded with Buffers.H pairs trimmed from both ends.
            if (text != null && text.Length != 0)
            {
                byte[] data = StringHelper2.jo(text);
                AppendToFile(extension, data, 0, data.Length);
                ForwardToWriter(extension, data, 0, data.Length, true);
            }
        }

        /// <summary>
        /// data is dereferenced here for its length, so a null array fails before the null check in
        /// WriteBytesRange.
        /// </summary>
        public void WriteBytes(string extension, byte[] data)
        {
            WriteBytesRange(extension, data, 0, data.Length);
        }

        public void WriteBytesRange(string extension, byte[] data, int offset, int count)
        {
            // Nothing is written for null data, an offset at or past the end, or a non-positive
            // count. The count is then clamped to the bytes left: with length 10, offset 7 and
            // count 5 it becomes 3.
            if (data != null && offset < data.Length && count > 0)
            {
                count = Math.Min(data.Length - offset, count);
                if (count > 0)
                {
                    AppendToFile(extension, data, offset, count);
                    ForwardToWriter(extension, data, offset, count, false);
                }
            }
        }

        /// <summary>
        /// Expands the directory template, makes sure it ends in the path separator, and calls JG()
        /// on it. It then tries base.log and base-2.log through base-2000.log, accepting the first
        /// candidate for which C() is false and P() is true. On success logFilePath holds the
        /// accepted base with no extension.
        /// </summary>
        public void CreateLogFile()
        {
            resolvedDirectory = ExpandTemplate(writer, directoryTemplate);
            string directory = resolvedDirectory;

            try
            {
                directory = new FileSystemPath(directory).JQ();
                string separator = FileSystemPath.JB().ToString();
                // The separator is added so the file name can be joined directly below. For
                // example, with separator '/', "logs" becomes "logs/".
                if (!directory.EndsWith(separator, StringComparison.Ordinal))
                {
                    directory = directory + separator;
                }

                FileSystemPath directoryPath = new FileSystemPath(directory);
                directoryPath.JG();
            }
            catch (Exception ex)
            {
                // Returning here leaves logFilePath unchanged, so any path from an earlier
                // successful call stays in use.
                if (suppressErrors)
                {
                    return;
                }

                string message = "Cannot create log directory \"" + directory + "\": " + StreamWriteException.O(ex);
                throw new StreamWriteException(701, message);
            }

            string baseName = fileNameTemplate;
            if (baseName == null || baseName.Length == 0)
            {
                baseName = "%Timestamp%";
            }

            // From here on baseName is a full path without an extension.
            baseName = directory + ExpandTemplate(writer, baseName);
            // SyncRoot is static, so the candidate checks of every FileLogger instance in the
            // process run one at a time.
            lock (SyncRoot)
            {
                FileSystemPath file = new FileSystemPath(baseName + ".log");
                try
                {
                    if (file.C() || !file.P())
                    {
                        bool found = false;
                        int suffix;
                        // Example: if base.log is rejected and base-2.log is accepted, the loop
                        // breaks with suffix 2 and baseName becomes base-2. If all 1999 numbered
                        // tries are rejected, found stays false.
                        for (suffix = 2; suffix <= 2000; suffix++)
                        {
                            file = new FileSystemPath(baseName + "-" + suffix + ".log");
                            if (!file.C() && file.P())
                            {
                                found = true;
                                break;
                            }
                        }

                        if (!found)
                        {
                            if (suppressErrors)
                            {
                                return;
                            }

                            string message = "Cannot create log file in directory \"" + directory + "\": access denied or too many duplicate logs detected.";
                            throw new StreamWriteException(701, message);
                        }

                        // suffix still holds the accepted number because break leaves the loop
                        // before the increment.
                        baseName = baseName + "-" + suffix;
                    }
                }
                catch (Exception ex)
                {
                    if (suppressErrors)
                    {
                        return;
                    }

                    // This catch also receives the exception thrown above when the suffixes run
                    // out, so that case is rethrown from here with this message.
                    string message = "Cannot create log file in directory \"" + directory + "\": " + StreamWriteException.O(ex);
                    throw new StreamWriteException(701, message);
                }
            }

            // Set only after a candidate passes, so a failed or suppressed attempt never changes
            // the current path.
            logFilePath = baseName;
            if (appendMode)
            {
                try
                {
                    new FileSystemPath(logFilePath + ".log").X();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Scans the template once, copying plain characters and replacing %name% tokens with
        /// Timestamp, Date, date:FORMAT, or whatever variables.ES appends for that name. For
        /// example, "log_%Date%" gives "log_" followed by DateFormatter.A("yyyy-MM-dd").
        /// </summary>
        private string ExpandTemplate(FileWriter2 variables, string template)
        {
            // Templates of zero or one character, and null, are returned as they are, since a
            // token needs two % signs.
            if (template == null || template.Length <= 1)
            {
                return template;
            }

            TextBuffer2 output = new TextBuffer2();
            TextBuffer2 token = new TextBuffer2();
            bool inToken = false;
            char[] chars = template.ToCharArray();
            for (int index = 0; index < chars.Length; index++)
            {
                char ch = chars[index];
                if (inToken)
                {
                    if (ch == '%')
                    {
                        inToken = false;
                        string name = token.v();
                        token.O(0);
                        if (StringHelper2.xp(name, "Timestamp"))
                        {
                            output.JVp(GetTimestamp());
                        }
                        else if (StringHelper2.xp(name, "Date"))
                        {
                            output.JVp(DateFormatter.A("yyyy-MM-dd"));
                        }
                        else if (name.ToLower(CultureInfo.InvariantCulture).StartsWith("date:", StringComparison.Ordinal))
                        {
                            string format = StringHelper2.xR(name, 5);
                            output.JVp(DateFormatter.A(format));
                        }
                        else if (!variables.ES(output, name))
                        {
                            output.JVp("%" + name);
                            inToken = true;
                        }
                    }
                    else
                    {
                        token.JVp(ch);
                    }
                }
                else
                {
                    if (ch == '%')
                    {
                        inToken = true;
                    }
                    else
                    {
                        output.JVp(ch);
                    }
                }
            }

            // An unclosed token at the end is put back as '%' followed by the text it collected,
            // so "a%b" comes out as "a%b".
            if (inToken)
            {
                output.JVp('%');
            }
            if (token.O() > 0)
            {
                output.JVp(token.v());
            }
            return output.v();
        }

        /// <summary>
        /// Drops one leading dot and upper-cases the rest with the invariant culture, so ".dat"
        /// gives "DAT" and "log" gives "LOG". The extension must not be empty, because its first
        /// character is read.
        /// </summary>
        private string NormalizeExtension(string extension)
        {
            string result;
            if (extension[0] == '.')
            {
                result = StringHelper2.xR(extension, 1).ToUpper(CultureInfo.InvariantCulture);
            }
            else
            {
                result = extension.ToUpper(CultureInfo.InvariantCulture);
            }
            return result;
        }

        /// <summary>
        /// No file stays open between calls: each write creates a FileAppender for the base path
        /// plus extension, and Jon is called in finally. Exceptions from Jon are ignored so they
        /// cannot replace the write error.
        /// </summary>
        private void AppendToFile(string extension, byte[] data, int offset, int count)
        {
            if (logFilePath.Length == 0)
            {
                return;
            }

            FileAppender appender = null;
            try
            {
                // The extension is added exactly as given, so callers include the dot themselves,
                // such as ".dat" plus a name.
                appender = new FileAppender(logFilePath + extension, true);
                appender.df(data, offset, count);
            }
            catch (Exception ex)
            {
                if (suppressErrors)
                {
                    return;
                }

                string message = "Unable to write log file " + logFilePath + ": " + StreamWriteException.O(ex);
                throw new StreamWriteException(701, message);
            }
            finally
            {
                if (appender != null)
                {
                    try
                    {
                        appender.Jon();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Passes the range to writer.Ef under the normalized extension. When trimLineBreaks is
        /// set, Buffers.H byte pairs are stripped first from the front and then from the back until
        /// neither end matches. For example, with P standing for the pair, "P P x P" is reduced to
        /// just x.
        /// </summary>
        private void ForwardToWriter(string extension, byte[] data, int offset, int count, bool trimLineBreaks)
        {
            if (writer == null)
            {
                return;
            }

            if (trimLineBreaks)
            {
                while (count >= 2)
                {
                    if (data[offset] == Buffers.H[0] && data[offset + 1] == Buffers.H[1])
                    {
                        offset += 2;
                        count -= 2;
                    }
                    else if (data[offset + count - 2] == Buffers.H[0] && data[offset + count - 1] == Buffers.H[1])
                    {
                        count -= 2;
                    }
                    else
                    {
                        break;
                    }
                }

                // A chunk made only of such pairs is not forwarded at all.
                if (count <= 0)
                {
                    return;
                }
            }

            // A full array is passed on as is. A sub-range is first moved into a new array of
            // exactly count bytes by ArrayCopier2.W.
            if (offset == 0 && count == data.Length)
            {
                writer.Ef(NormalizeExtension(extension), data);
            }
            else
            {
                byte[] slice = new byte[count];
                ArrayCopier2.W(data, offset, slice, 0, count);
                writer.Ef(NormalizeExtension(extension), slice);
            }
        }

        /// <summary>
        /// The extension becomes ".dat" plus name, so name "1" writes to the base path plus ".dat1"
        /// and is forwarded under "DAT1".
        /// </summary>
        public void WriteDataFile(string name, byte[] data, int offset, int count)
        {
            WriteBytesRange(".dat" + name, data, offset, count);
        }

        /// <summary>
        /// name is used as the whole extension, so any dot must be part of it.
        /// </summary>
        public void WriteFile(string name, byte[] data, int offset, int count)
        {
            WriteBytesRange(name, data, offset, count);
        }

        public bool IsEnabled()
        {
            bool result = enabled;
            return result;
        }

        public void SetEnabled(bool value)
        {
            enabled = value;
        }

        public int GetRetryCount()
        {
            int result = 0;
            return result;
        }

        public void LogMessage(int level, string category, string message)
        {
        }

        /// <summary>
        /// Shared by every FileLogger. CreateLogFile locks on it while checking candidate file
        /// names.
        /// </summary>
        private static object SyncRoot = new object();
        private static string lastLogName = "";
        private static int logCounter = 0;
    }

    /// <summary>
    /// Base of the EDI tree. It owns the parent and sibling links, while child storage and data
    /// come from overrides. The defaults describe a leaf: no children, empty tag and name, kind 0
    /// and no data.
    /// </summary>
    internal class EdiNode : NodeBase2
    {
        public EdiNode GetParent()
        {
            EdiNode result = parent;
            return result;
        }

        public void SetParent(EdiNode node)
        {
            parent = node;
        }

        public virtual int GetChildCount()
        {
            int result = 0;
            return result;
        }

        public virtual EdiNode GetFirstChild()
        {
            EdiNode result = null;
            return result;
        }

        public virtual EdiNode GetLastChild()
        {
            EdiNode result = null;
            return result;
        }

        public virtual string GetNodeTag()
        {
            string result = "";
            return result;
        }

        public virtual string GetNodeName()
        {
            string result = "";
            return result;
        }

        public virtual int GetNodeKind()
        {
            int result = 0;
            return result;
        }

        public EdiNode GetNextSibling()
        {
            EdiNode result = this.next;
            return result;
        }

        /// <summary>
        /// Also points node.previous back at this node, so the forward and backward links agree.
        /// The previous link of the old next node is left as it was.
        /// </summary>
        public void SetNextSibling(EdiNode node)
        {
            this.next = node;
            if (node != null)
            {
                node.previous = this;
            }
        }

        /// <summary>
        /// Mirror of SetNextSibling: node.next is pointed back at this node.
        /// </summary>
        public void SetPreviousSibling(EdiNode node)
        {
            previous = node;
            if (node != null)
            {
                node.next = this;
            }
        }

        public virtual void AppendChild(EdiNode child)
        {
        }

        public virtual void InsertChild(EdiNode child, int position)
        {
        }

        public virtual EdiSegmentData GetData()
        {
            EdiSegmentData result = null;
            return result;
        }

        /// <summary>
        /// Source of element values for predicate matching. EdiElementNode overrides it to read
        /// from its first child's segment.
        /// </summary>
        public virtual EdiSegmentData GetLookupData()
        {
            EdiSegmentData result = null;
            return result;
        }

        public bool MatchesElementValue(string elementId, string value)
        {
            EdiSegmentData data = GetLookupData();
            if (data == null)
            {
                return false;
            }

            EdiElementData element = data.U(elementId);
            if (element == null)
            {
                return false;
            }

            return StringHelper2.xp(value, element.v());
        }

        /// <summary>
        /// Differs from MatchesElementValue only in that a null value matches any node where the
        /// element exists.
        /// </summary>
        public bool MatchesOptionalElementValue(string elementId, string value)
        {
            EdiSegmentData data = GetLookupData();
            if (data == null)
            {
                return false;
            }

            EdiElementData element = data.U(elementId);
            if (element == null)
            {
                return false;
            }

            return value == null || StringHelper2.xp(value, element.v());
        }

        /// <summary>
        /// Null, empty and "*" match every node. Otherwise the tag is tried first and then the
        /// name, so an interchange can be selected either by "IX" or by its name.
        /// </summary>
        public virtual bool MatchesTag(string tag)
        {
            if (tag == null || tag.Length == 0 || tag.Equals("*"))
            {
                return true;
            }

            if (StringHelper2.xp(tag, GetNodeTag()))
            {
                return true;
            }

            return StringHelper2.xp(tag, GetNodeName());
        }

        /// <summary>
        /// Resolves one path step. With matchSelf false it searches this node's children for the
        /// name and predicate. With matchSelf true it only tests this node and returns it or null.
        /// If step.B() is true and a node was found, the same step is applied to that node with
        /// matchSelf false.
        /// </summary>
        public EdiNode SelectNode(XPathStep step, bool matchSelf)
        {
            EdiNode current = null;
            string name = step.C();
            // "." and ".." skip predicate parsing. With matchSelf true the later assignment still
            // returns this node for both.
            if (name.Equals("."))
            {
                current = this;
            }
            else if (name.Equals(".."))
            {
                current = parent;
            }
            else
            {
                string predicate = "";
                // start and end mark the first '[' and the next ']'. RR is called with those
                // bounds to split the predicate text from the name.
                int start = name.IndexOf("[", StringComparison.Ordinal);
                if (start > -1)
                {
                    int end = name.IndexOf("]", start, StringComparison.Ordinal);
                    predicate = StringHelper2.RR(name, start + 1, end).Trim();
                    name = StringHelper2.RR(name, 0, start).Trim();
                }

                // When testing this node itself, a non-empty name that does not match rejects the
                // node before any predicate work.
                if (name.Length > 0 && matchSelf && !MatchesTag(name))
                {
                    return null;
                }

                // When this node has no children the predicate is ignored: a child search finds
                // nothing, and a self test passes on the name alone.
                if (predicate.Length > 0 && GetFirstChild() != null)
                {
                    // 1-based position among children matching name, and positions above the total
                    // child count are rejected early. For example, [2] with children A, B, A and
                    // name A counts down 1, 1, 0 and returns the third child. With matchSelf true
                    // only [1] passes.
                    if (IsNumber(predicate))
                    {
                        int position = ParseNumber(predicate);
                        if (position < 1 || position > GetChildCount())
                        {
                            return null;
                        }

                        if (!matchSelf)
                        {
                            current = GetFirstChild();
                            while (current != null)
                            {
                                if (current.MatchesTag(name))
                                {
                                    position--;
                                }
                                if (position == 0)
                                {
                                    break;
                                }
                                current = current.next;
                            }
                        }
                        else if (position != 1)
                        {
                            return null;
                        }
                    }
                    else if (predicate.StartsWith("@", StringComparison.Ordinal))
                    {
                        string elementId = "";
                        string elementValue = "";
                        // The search starts after '@' and needs equals above 1, so "@=x" takes
                        // "=x" as the id.
                        int equals = predicate.IndexOf("=", 1, StringComparison.Ordinal);
                        if (equals > 1)
                        {
                            elementId = StringHelper2.RR(predicate, 1, equals).Trim();
                            int valueStart = equals + 1;
                            int valueEnd = predicate.Length - 1;
                            // Only when the last character is a quote are repeated copies of that
                            // same quote skipped at the start and then at the end, so @01="AB"
                            // leaves the value AB.
                            char quote = predicate[valueEnd];
                            if (quote == '"' || quote == '\'')
                            {
                                while (valueStart <= valueEnd && predicate[valueStart] == quote)
                                {
                                    valueStart++;
                                }
                            }
                            quote = predicate[valueEnd];
                            if (quote == '"' || quote == '\'')
                            {
                                while (valueEnd >= valueStart && predicate[valueEnd] == quote)
                                {
                                    valueEnd--;
                                }
                            }
                            elementValue = StringHelper2.RR(predicate, valueStart, valueEnd + 1).Trim();
                        }
                        else
                        {
                            elementId = StringHelper2.xR(predicate, 1).Trim();
                        }

                        if (!matchSelf)
                        {
                            current = GetFirstChild();
                            while (current != null && !(current.MatchesTag(name) && current.MatchesElementValue(elementId, elementValue)))
                            {
                                current = current.next;
                            }
                        }
                        else if (!MatchesElementValue(elementId, elementValue))
                        {
                            return null;
                        }
                    }
                    else if (predicate.StartsWith("last()", StringComparison.Ordinal))
                    {
                        int offsetFromEnd = 0;
                        int dash = predicate.IndexOf("-", StringComparison.Ordinal);
                        if (dash > -1)
                        {
                            string offsetText = StringHelper2.xR(predicate, dash + 1).Trim();
                            if (IsNumber(offsetText))
                            {
                                offsetFromEnd = ParseNumber(offsetText);
                            }
                            else
                            {
                                return null;
                            }
                        }

                        current = GetLastChild();
                        while (current != null)
                        {
                            if (current.MatchesTag(name))
                            {
                                if (offsetFromEnd == 0)
                                {
                                    break;
                                }
                                offsetFromEnd--;
                            }
                            current = current.previous;
                        }
                    }
                    else
                    {
                        // Any other predicate is id=value or a bare id, tested with
                        // MatchesOptionalElementValue. A bare id gets an empty value rather than
                        // null, so it is still compared.
                        string elementId = "";
                        string elementValue = "";
                        int equals = predicate.IndexOf("=", StringComparison.Ordinal);
                        if (equals > 0)
                        {
                            elementId = StringHelper2.RR(predicate, 0, equals).Trim();
                            int valueStart = equals + 1;
                            int valueEnd = predicate.Length - 1;
                            char quote = predicate[valueEnd];
                            if (quote == '"' || quote == '\'')
                            {
                                while (predicate[valueStart] == quote)
                                {
                                    valueStart++;
                                }
                            }
                            quote = predicate[valueEnd];
                            if (quote == '"' || quote == '\'')
                            {
                                while (predicate[valueEnd] == quote)
                                {
                                    valueEnd--;
                                }
                            }
                            elementValue = StringHelper2.RR(predicate, valueStart, valueEnd + 1).Trim();
                        }
                        else
                        {
                            elementId = predicate.Trim();
                            elementValue = "";
                        }

                        if (!matchSelf)
                        {
                            current = GetFirstChild();
                            while (current != null && !(current.MatchesTag(name) && current.MatchesOptionalElementValue(elementId, elementValue)))
                            {
                                current = current.next;
                            }
                        }
                        else if (!MatchesOptionalElementValue(elementId, elementValue))
                        {
                            return null;
                        }
                    }
                }
                else if (!matchSelf)
                {
                    // With no predicate, the first child whose tag or name matches is chosen.
                    current = GetFirstChild();
                    while (current != null && !current.MatchesTag(name))
                    {
                        current = current.next;
                    }
                }
            }

            if (matchSelf)
            {
                current = this;
            }

            // The recursive call searches the found node's children with the same step, one level
            // further down.
            if (step.B() && current != null)
            {
                return current.SelectNode(step, false);
            }
            return current;
        }

        /// <summary>
        /// Builds a path such as /IX[1]/FG[2]/TX[1] by asking each parent for its own location plus
        /// this node's indexed tag. The node with no parent yields an empty string.
        /// </summary>
        public virtual string GetLocation()
        {
            string result;
            if (parent != null)
            {
                result = parent.BuildPath(this);
            }
            else
            {
                result = "";
            }
            return result;
        }

        /// <summary>
        /// The index counts siblings whose tag matches child's, up to and including child. With
        /// children TX, TX, TX and child as the third, the index is 3. If child is not found, only
        /// this node's own location is returned.
        /// </summary>
        protected internal string BuildPath(EdiNode child)
        {
            string location = GetLocation();
            int index = 0;
            string tag = child.GetNodeTag();
            for (EdiNode node = GetFirstChild(); node != null; node = node.GetNextSibling())
            {
                if (StringHelper2.xp(tag, node.GetNodeTag()))
                {
                    index++;
                }

                if (ReferenceEquals(node, child))
                {
                    return location + "/" + tag + "[" + index + "]";
                }
            }
            return location;
        }

        /// <summary>
        /// Uses char.IsDigit on each character. Empty text passes, and ParseNumber then yields 0.
        /// </summary>
        private static bool IsNumber(string text)
        {
            for (int index = 0; index < text.Length; index++)
            {
                if (!char.IsDigit(text[index]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Accumulates digits left to right, so "12" gives 1*10+2 = 12. Callers check IsNumber
        /// first.
        /// </summary>
        private static int ParseNumber(string text)
        {
            int value = 0;
            for (int index = 0; index < text.Length; index++)
            {
                value = value * 10 + (text[index] - '0');
            }
            return value;
        }

        private EdiNode parent = null;
        private EdiNode next = null;
        private EdiNode previous = null;
    }

    /// <summary>
    /// Keeps children as a doubly linked chain from first to last, with childCount alongside. Its
    /// kind stays 0, the same as a plain node.
    /// </summary>
    internal class EdiListNode : EdiNode
    {
        public override int GetChildCount()
        {
            int result = childCount;
            return result;
        }

        public override EdiNode GetFirstChild()
        {
            EdiNode result = first;
            return result;
        }

        public override EdiNode GetLastChild()
        {
            EdiNode result = last;
            return result;
        }

        public override int GetNodeKind()
        {
            int result = 0;
            return result;
        }

        /// <summary>
        /// Sets the parent and then links the child after last. On an empty list InsertAfter falls
        /// back to Prepend.
        /// </summary>
        public override void AppendChild(EdiNode child)
        {
            child.SetParent(this);
            InsertAfter(last, child);
        }

        /// <summary>
        /// Position 1 sets first, last and childCount to this single child without linking it to
        /// any earlier children. Every other position appends at the end.
        /// </summary>
        public override void InsertChild(EdiNode child, int position)
        {
            child.SetParent(this);
            if (position == 1)
            {
                first = last = child;
                childCount = 1;
            }
            else
            {
                AppendChild(child);
            }
        }

        /// <summary>
        /// childCount is raised before linking. With a non-empty list and an anchor, child goes
        /// between after and its old next, and last moves only when child ends up at the tail.
        /// </summary>
        private void InsertAfter(EdiNode after, EdiNode child)
        {
            childCount++;
            if (first != null && last != null && after != null)
            {
                EdiNode following = after.GetNextSibling();
                after.SetNextSibling(child);
                child.SetNextSibling(following);
                if (following == null)
                {
                    last = child;
                }
            }
            else
            {
                Prepend(child);
            }
        }

        /// <summary>
        /// On an empty list child becomes both first and last with cleared links. Otherwise it is
        /// placed in front of the old first.
        /// </summary>
        private void Prepend(EdiNode child)
        {
            EdiNode oldFirst = first;
            if (oldFirst == null)
            {
                first = last = child;
                child.SetPreviousSibling(null);
                child.SetNextSibling(null);
            }
            else
            {
                child.SetNextSibling(oldFirst);
                child.SetPreviousSibling(null);
                // This also sets child.next to oldFirst, the same link set two lines above.
                oldFirst.SetPreviousSibling(child);
                first = child;
            }
        }

        private EdiNode first = null;
        private EdiNode last = null;
        private int childCount = 0;
    }

    /// <summary>
    /// Top node of the tree, with kind 6 and empty tag and name. It matches only the exact tag
    /// "root", not "*" or an empty name.
    /// </summary>
    internal sealed class EdiRootNode : EdiListNode
    {
        public override string GetNodeTag()
        {
            string result = "";
            return result;
        }

        public override string GetNodeName()
        {
            string result = "";
            return result;
        }

        public override int GetNodeKind()
        {
            int result = 6;
            return result;
        }

        public override EdiSegmentData GetData()
        {
            EdiSegmentData result = null;
            return result;
        }

        public override bool MatchesTag(string tag)
        {
            bool result = "root".Equals(tag);
            return result;
        }
    }

    internal sealed class EdiInterchangeNode : EdiListNode
    {
        private EdiSegmentData data;

        public EdiInterchangeNode(EdiSegmentData data)
        {
            this.data = data;
        }

        public override string GetNodeTag()
        {
            string result = "IX";
            return result;
        }

        public override string GetNodeName()
        {
            string result = data.l();
            return result;
        }

        public override int GetNodeKind()
        {
            int result = 3;
            return result;
        }

        public override EdiSegmentData GetData()
        {
            EdiSegmentData result = data;
            return result;
        }

        public override EdiSegmentData GetLookupData()
        {
            EdiSegmentData result = data;
            return result;
        }
    }

    /// <summary>
    /// Group level: tag FG, kind 4, and name from data.l(). Its own data is used for lookups.
    /// </summary>
    internal sealed class EdiGroupNode : EdiListNode
    {
        private EdiSegmentData data;

        public EdiGroupNode(EdiSegmentData data)
        {
            this.data = data;
        }

        public override string GetNodeTag()
        {
            string result = "FG";
            return result;
        }

        public override string GetNodeName()
        {
            string result = data.l();
            return result;
        }

        public override int GetNodeKind()
        {
            int result = 4;
            return result;
        }

        public override EdiSegmentData GetData()
        {
            EdiSegmentData result = data;
            return result;
        }

        public override EdiSegmentData GetLookupData()
        {
            EdiSegmentData result = data;
            return result;
        }
    }

    /// <summary>
    /// Transaction level: tag TX, kind 5, and name from data.l(). Its own data is used for lookups.
    /// </summary>
    internal sealed class EdiTransactionNode : EdiListNode
    {
        private EdiSegmentData data;

        public EdiTransactionNode(EdiSegmentData data)
        {
            this.data = data;
        }

        public override string GetNodeTag()
        {
            string result = "TX";
            return result;
        }

        public override string GetNodeName()
        {
            string result = data.l();
            return result;
        }

        public override int GetNodeKind()
        {
            int result = 5;
            return result;
        }

        public override EdiSegmentData GetData()
        {
            EdiSegmentData result = data;
            return result;
        }

        public override EdiSegmentData GetLookupData()
        {
            EdiSegmentData result = data;
            return result;
        }
    }

    /// <summary>
    /// Leaf node for one segment, with kind 1 and tag from data.s(). It derives from EdiNode, so it
    /// never holds children.
    /// </summary>
    internal sealed class EdiSegmentNode : EdiNode
    {
        private EdiSegmentData data;

        public EdiSegmentNode(EdiSegmentData data)
        {
            this.data = data;
        }

        public override string GetNodeTag()
        {
            string result = data.s();
            return result;
        }

        public override string GetNodeName()
        {
            string result = data.l();
            return result;
        }

        public override int GetNodeKind()
        {
            int result = 1;
            return result;
        }

        public override EdiSegmentData GetData()
        {
            EdiSegmentData result = data;
            return result;
        }

        public override EdiSegmentData GetLookupData()
        {
            EdiSegmentData result = data;
            return result;
        }
    }

    /// <summary>
    /// Its tag is the stored Value. Lookups read the data of the first child, which is cast to
    /// EdiSegmentNode, so a first child of any other node type makes lookups throw
    /// InvalidCastException.
    /// </summary>
    internal sealed class EdiElementNode : EdiListNode
    {
        public string Value = "";

        public EdiElementNode(string value)
        {
            Value = value;
        }

        public override string GetNodeTag()
        {
            string result = Value;
            return result;
        }

        public override string GetNodeName()
        {
            string result = "";
            return result;
        }

        public override int GetNodeKind()
        {
            int result = 2;
            return result;
        }

        public override EdiSegmentData GetLookupData()
        {
            EdiSegmentNode segment = (EdiSegmentNode)GetFirstChild();
            EdiSegmentData result = segment != null ? segment.GetData() : null;
            return result;
        }
    }

    internal sealed class EdiNodeFactory : NodeBase2
    {
        public EdiNode CreateNode(int kind)
        {
            EdiNode node = CreateNodeOfKind(kind, null, "");
            return node;
        }

        public EdiNode CreateNodeWithValue(int kind, string value)
        {
            EdiNode node = CreateNodeOfKind(kind, null, value);
            return node;
        }

        public EdiNode CreateNodeWithData(int kind, EdiSegmentData data)
        {
            EdiNode node = CreateNodeOfKind(kind, data, "");
            return node;
        }

        /// <summary>
        /// Maps each kind to the class whose GetNodeKind returns it: 0 list, 1 segment, 2 element,
        /// 3 interchange, 4 group, 5 transaction, 6 root. data reaches only the segment-backed
        /// kinds and value only the element.
        /// </summary>
        public EdiNode CreateNodeOfKind(int kind, EdiSegmentData data, string value)
        {
            EdiNode node;
            switch (kind)
            {
                case 0:
                    node = new EdiListNode();
                    break;
                case 1:
                    node = new EdiSegmentNode(data);
                    break;
                case 6:
                    node = new EdiRootNode();
                    break;
                case 3:
                    node = new EdiInterchangeNode(data);
                    break;
                case 4:
                    node = new EdiGroupNode(data);
                    break;
                case 5:
                    node = new EdiTransactionNode(data);
                    break;
                case 2:
                    node = new EdiElementNode(value);
                    break;
                default:
                    // Any other kind throws StreamWriteException with code 1099.
                    throw new StreamWriteException(1099, "Invalid EDINode type.");
            }
            return node;
        }
    }
}
