/*
 * Rewrites one worksheet part inside an xlsx package by streaming it. The bytes before the
 * sheetData content are copied to a temp file, with the dimension reference widened on the way.
 * New row XML is appended, the rest of the original part is copied, and the archive entry is
 * replaced by the temp file. Calls must follow the order BeginSheet, BeginWriting, WriteRow any
 * number of times, Finish, then Cleanup. BeginSheet loads the workbook and relationship parsers
 * and the extractor, which the later steps need. The scan result and sheetData span found while
 * copying the head are kept in fields for WriteRowData and WriteTail.
 */
using System;

namespace App.Failures
{
    internal class FastSheetWriter
    {
        private int headerRow = 0;
        private string sheetName = "";
        private WorkbookSession2 session;
        private RelationshipsParser relationships;
        private WorkbookParser workbook;
        private string encoding = "utf-8";
        private XlsxStreamExtractor extractor;
        private string tempFilePath = null;
        private SheetDataSpan sheetDataSpan = null;
        private XmlStreamWriter writer;
        private object syncRoot = new object();
        private string dimensionRef = null;
        private TagScanResult scanResult = null;
        /// <summary>
        /// Maps a sheet column index (from a header's column name) to that header's position in the
        /// row sources passed to WriteRow.
        /// </summary>
        private KeyValueMap<int, int> columnMap = new KeyValueMap<int, int>();
        private int maxColumn = 0;
        /// <summary>
        /// Starts at int.MaxValue so the first header column always lowers it. With no headers it
        /// stays there, and no column is treated as mapped.
        /// </summary>
        private int minColumn = 2147483647;

        public FastSheetWriter()
        {
            session = new WorkbookSession2(syncRoot);
        }

        public FastSheetWriter(string path)
        {
            session = new WorkbookSession2(syncRoot);
            session.Open(path);
        }

        public void BeginSheet(string name, RowSource<string> headers, int row)
        {
            if (StringUtil2.IsNullOrEmpty(name))
            {
                throw new QueryWrapperException("ExcelFastWriter", "The sheetName must be specified when using the ExcelFastWriter");
            }

            SetSheetName(name);
            ScanHeaderColumns(headers);
            SetHeaderRow(row);

            // The parsers and extractor are created only on the first BeginSheet and reused on
            // later calls.
            if (workbook == null)
            {
                workbook = session.OpenWorkbook();
                workbook.ProcessParts();
            }

            if (relationships == null)
            {
                relationships = session.OpenStyles();
                relationships.ProcessParts();
            }

            if (extractor == null)
            {
                extractor = new XlsxStreamExtractor(session.GetContext());
            }
        }

        public void BeginWriting()
        {
            TempFile tempFile = TempFile.Create("evdefen", ".xml");
            tempFilePath = tempFile.GetPath();
            writer = new XmlStreamWriter(tempFile);
            // The part path is resolved through the workbook and relationship parsers loaded in
            // BeginSheet. Before that it would be the empty string.
            extractor.OpenPart(GetSheetPartPath(sheetName));
            // Copies everything up to the sheetData insertion point into the temp file and leaves
            // the extractor positioned just after it.
            CopyHead(writer);
        }

        public void WriteRow(RowSource<string> values, RowSource<string> types)
        {
            WriteRowData(values, types, writer);
        }

        public void Finish()
        {
            // WriteTail closes the writer before UpdateArchive points the archive entry at the
            // temp file.
            WriteTail(writer);
            UpdateArchive();
        }

        public void Cleanup()
        {
            if (session != null)
            {
                session.Close();
            }

            if (workbook != null)
            {
                workbook.Close();
            }

            if (relationships != null)
            {
                relationships.Close();
            }

            if (writer != null)
            {
                writer.Close();
            }

            // The temp file is deleted only here, so Cleanup is needed even after a successful
            // Finish.
            if (StringUtil2.FileExists(tempFilePath))
            {
                StringUtil2.DeleteFile(tempFilePath);
            }
        }

        public int GetRowCount()
        {
            // Returns 0 if no dimension element was found while copying the head.
            if (StringUtil2.IsNullOrEmpty(dimensionRef))
            {
                return 0;
            }

            // dimensionRef keeps the reference as read from the original part, so this is element
            // 3 of the unwidened range, not of the rewritten one.
            int[] bounds = RangeHelpers.ParseRange(dimensionRef);
            return bounds[3];
        }

        protected void WriteRowData(RowSource<string> values, RowSource<string> types, ByteStream output)
        {
            if (output == null)
            {
                return;
            }

            // For an empty sheetData element the self-closing tag was dropped from the copy, so an
            // opening tag is written before the first row only. Clearing HasContent keeps it from
            // being written again.
            if (GetScanResult().IsEmpty && GetScanResult().HasContent)
            {
                output.Write(StringUtil2.EncodeString("<sheetData>", encoding));
                GetScanResult().HasContent = false;
            }

            output.Write(StringUtil2.EncodeString(BuildRowXml(values, types), encoding));
        }

        protected TagScanResult ParseChunk(byte[] buffer, int offset, int count, ByteStream output)
        {
            int length = count;
            // When the encoding is not UTF-8 and the byte count is odd, the last byte is left out
            // of decoding so decoding stays on even byte boundaries. That byte remains in the
            // buffer as leftover.
            if (!StringUtil2.EqualsIgnoreCase(encoding, "utf-8") && (count & 1) != 0)
            {
                length = count - 1;
            }

            char[] chars = StringUtil2.DecodeBytes(buffer, offset, length, encoding).ToCharArray();
            TagScanResult result = ScanTags(chars, length);
            // Writes only the bytes known to come before any partly matched or found tag. The rest
            // waits for the next chunk or for special handling below.
            output.Write(buffer, offset, result.Offset);

            // A dimension reference was found. The original reference bytes are skipped and
            // replaced by the widened dimension, and then the rest of the chunk is scanned for
            // sheetData.
            if (!StringUtil2.IsNullOrEmpty(result.Reference))
            {
                int referenceLength = StringUtil2.EncodeString(result.Reference, encoding).Length;
                dimensionRef = result.Reference;
                // consumed is the absolute buffer offset just past the old reference, so
                // ScanRemainder can turn its relative offset back into a buffer position.
                int consumed = result.Offset + referenceLength;
                string dimension = BuildDimension(result.Reference, minColumn, maxColumn, headerRow);
                output.Write(StringUtil2.EncodeString(dimension, encoding));
                result = ScanRemainder(buffer, result.Offset + referenceLength, count - result.Offset - referenceLength, consumed, output);
            }

            // When sheetData is found, the bytes from that point to the end of the chunk are kept
            // for WriteTail. For the empty form the self-closing tag is skipped; otherwise the
            // span starts at the closing tag, so new rows land before it.
            if (result.IsComplete)
            {
                sheetDataSpan = new SheetDataSpan();
                sheetDataSpan.Bytes = buffer;
                int tagLength = 0;
                if (result.IsEmpty)
                {
                    tagLength = StringUtil2.EncodeString("<sheetData/>", encoding).Length;
                }
                sheetDataSpan.Start = result.Offset + tagLength;
                sheetDataSpan.Length = count - result.Offset - tagLength;
                SetScanResult(result);
            }
            else
            {
                // Moves the unwritten tail of the chunk to the front of the buffer, so that a tag
                // split across reads can be matched once more bytes arrive.
                ShiftBuffer(buffer, result.Offset, count);
            }

            return result;
        }

        private void SetSheetName(string name)
        {
            sheetName = name;
        }

        /// <summary>
        /// Works like ParseChunk on the bytes after the old reference, but returns an offset
        /// measured from the start of the whole buffer.
        /// </summary>
        private TagScanResult ScanRemainder(byte[] buffer, int offset, int count, int consumed, ByteStream output)
        {
            int length = count;
            if (!StringUtil2.EqualsIgnoreCase(encoding, "utf-8") && (count & 1) != 0)
            {
                length = count - 1;
            }

            char[] chars = StringUtil2.DecodeBytes(buffer, offset, length, encoding).ToCharArray();
            TagScanResult result = ScanTags(chars, length);
            output.Write(buffer, offset, result.Offset);
            result.Offset = result.Offset + consumed;
            return result;
        }

        private void WriteTail(ByteStream output)
        {
            // Closes the sheetData element that WriteRowData opened in place of the empty
            // self-closing tag.
            if (GetScanResult().IsEmpty)
            {
                output.Write(StringUtil2.EncodeString("</sheetData>", encoding));
            }

            // Writes back the part of the last head chunk that follows the insertion point, then
            // streams the rest of the original part unchanged.
            output.Write(sheetDataSpan.Bytes, sheetDataSpan.Start, sheetDataSpan.Length);

            if (extractor != null)
            {
                byte[] buffer = new byte[4096];
                int read;
                while ((read = extractor.ReadInto(buffer, 0, 4096)) > 0)
                {
                    output.Write(buffer, 0, read);
                }
            }

            if (output != null)
            {
                output.Close();
            }
        }

        private void CopyHead(ByteStream output)
        {
            byte[] buffer = new byte[4096];
            int read;
            int leftover = 0;
            // Each read fills the buffer after the bytes carried over from the previous chunk.
            // Example: if 4096 bytes are read and the scan offset is 4090, 6 bytes are shifted to
            // the front and the next read asks for 4090 bytes at offset 6.
            while ((read = extractor.ReadInto(buffer, leftover, 4096 - leftover)) > 0)
            {
                read += leftover;
                TagScanResult result = ParseChunk(buffer, 0, read, output);
                leftover = read - result.Offset;
                if (result.IsComplete)
                {
                    break;
                }
            }
        }

        private void UpdateArchive()
        {
            // The old entry for the sheet part is removed and a new entry, added at the last
            // index, takes the same name and uses the temp file as its source.
            string partPath = GetSheetPartPath(sheetName);
            ((PartReaderBase)extractor).Options.RemoveEntry(partPath);
            ((PartReaderBase)extractor).Options.AddEntry();
            int index = ((PartReaderBase)extractor).Options.GetEntryCount() - 1;
            ((PartReaderBase)extractor).Options.SetEntryName(index, partPath);
            ((PartReaderBase)extractor).Options.SetEntrySource(index, tempFilePath);
            ((PartReaderBase)extractor).Options.Save();
        }

        private string GetSheetPartPath(string name)
        {
            string path = "";
            // Returns the empty string unless a name is given and both parsers have been loaded.
            if (!StringUtil2.IsNullOrEmpty(name) && relationships != null && workbook != null)
            {
                path = relationships.GetTargetPath(workbook.ResolveReference(name, true));
            }
            return path;
        }

        private byte[] ShiftBuffer(byte[] buffer, int start, int end)
        {
            // Copies bytes start through end - 1 to the front of the buffer and zero-fills the
            // rest. The buffer is changed in place and also returned.
            for (int index = 0; index < buffer.Length; index++)
            {
                if (start < buffer.Length && start < end)
                {
                    buffer[index] = buffer[start++];
                }
                else
                {
                    buffer[index] = 0;
                }
            }
            return buffer;
        }

        /// <summary>
        /// Character state machine. State 0 waits for '&lt;'. State 1 either moves on to state 2 or
        /// 3 or matches the closing sheetData tag itself. State 2 matches the self-closing
        /// sheetData tag, and state 3 reads the dimension reference value. matched counts
        /// characters of the current candidate tag, and spaces inside states 1 and 2 are ignored.
        /// The scan stops at the first complete sheetData tag or the first reference.
        /// </summary>
        private TagScanResult ScanTags(char[] chars, int byteCount)
        {
            TagScanResult result = new TagScanResult();
            int matched = 0;
            int position = 0;
            int length = chars.Length;
            int state = 0;
            int tagStart = 0;

            while (position < length && !result.IsComplete && StringUtil2.IsNullOrEmpty(result.Reference))
            {
                char ch = chars[position];
                switch (state)
                {
                    case 0:
                        if (ch == '<')
                        {
                            state = 1;
                            tagStart = position;
                            matched++;
                        }
                        break;
                    case 1:
                        // After '<', an 's' can only lead to the self-closing form and a 'd' to
                        // the dimension element. A '/' begins the closing tag, which is matched
                        // character by character against "/sheetData".
                        if (matched == 1 && ch == 's')
                        {
                            state = 2;
                            matched++;
                        }
                        else if (matched == 1 && ch == 'd')
                        {
                            state = 3;
                            matched++;
                        }
                        else if (matched >= 1 && matched <= 10 && ch == "/sheetData"[matched - 1])
                        {
                            matched++;
                        }
                        else if (matched == 11 && ch == '>')
                        {
                            result.IsComplete = true;
                            matched = 0;
                        }
                        else if (ch != ' ')
                        {
                            state = 0;
                            matched = 0;
                        }
                        break;
                    case 2:
                        if (matched >= 2 && matched <= 10 && ch == "sheetData/"[matched - 1])
                        {
                            matched++;
                        }
                        else if (matched == 11 && ch == '>')
                        {
                            result.IsComplete = true;
                            result.IsEmpty = true;
                            matched = 0;
                        }
                        else if (ch != ' ')
                        {
                            state = 0;
                            matched = 0;
                        }
                        break;
                    case 3:
                        // Matches the characters after "<d" up to the opening quote of the ref
                        // attribute, which together make 16 characters including the '<'.
                        if (matched >= 2 && matched <= 15 && ch == "dimension ref=\""[matched - 1])
                        {
                            matched++;
                        }
                        else if (matched >= 16)
                        {
                            if (ch == '"')
                            {
                                // Moves tagStart past the 16 characters before the quote so it
                                // marks the first character of the value. The value length is
                                // matched - 16; for example, "A1:C5" leaves matched at 21 and
                                // yields 5 characters.
                                tagStart += 16;
                                result.Reference = new string(chars, tagStart, matched - 16);
                                matched = 0;
                            }
                            else
                            {
                                matched++;
                            }
                        }
                        else
                        {
                            state = 0;
                            matched = 0;
                        }
                        break;
                }
                position++;
            }

            // In state 0 no tag is pending, so every byte is safe to write. Otherwise the offset
            // is the byte count minus the encoded length of the characters from tagStart onward,
            // which is where the matched or partial tag begins.
            if (state == 0)
            {
                result.Offset = byteCount;
            }
            else
            {
                result.Offset = byteCount - GetByteLength(chars, tagStart, length, encoding);
            }

            return result;
        }

        protected string BuildRowXml(RowSource<string> values, RowSource<string> types)
        {
            XmlBuilder builder = new XmlBuilder();
            builder.Append("<row>");

            // Emits one cell for every column from 0 to maxColumn. Columns without a mapped header
            // get an inline string with an empty value.
            for (int column = 0; column <= maxColumn; column++)
            {
                string cellType = "inlineStr";
                string value = "";

                if (column >= minColumn && columnMap.ContainsKey(column))
                {
                    // The type text is parsed as an int, and unparsable text becomes -99, which
                    // GetCellType maps to inlineStr. The value is XML-escaped before it is
                    // appended.
                    cellType = GetCellType(StringUtil2.ParseInt(types.Get(columnMap.Get(column)), -99));
                    value = StringUtil2.EscapeXml(values.Get(columnMap.Get(column)));
                }

                builder.Append("").Append(cellType).Append("\">");

                if (StringUtil2.EqualsIgnoreCase(cellType, "inlineStr"))
                {
                    if (IsEmptyValue(value))
                    {
                        builder.Append("<is></is></c>");
                    }
                    else
                    {
                        builder.Append("<is><t>").Append(value).Append("</t></is></c>");
                    }
                }
                else
                {
                    if (IsEmptyValue(value))
                    {
                        builder.Append("");
                    }
                    else
                    {
                        builder.Append("<v>").Append(value).Append("");
                    }
                }
            }

            builder.Append("</row>");
            return builder.ToString();
        }

        private static string GetCellType(int typeCode)
        {
            string cellType;
            switch (typeCode)
            {
                case 2:
                case 7:
                case 8:
                case 10:
                case 11:
                case 12:
                case 15:
                case 21:
                    cellType = "n";
                    break;
                case 3:
                    cellType = "b";
                    break;
                case 5:
                case 6:
                case 17:
                    cellType = "d";
                    break;
                default:
                    cellType = "inlineStr";
                    break;
            }
            return cellType;
        }

        private static int GetByteLength(char[] chars, int start, int end, string charset)
        {
            // Encodes the characters from start up to end in the given charset and returns the
            // byte count, which turns a character position into a byte offset.
            return StringUtil2.EncodeString(new string(chars, start, end - start), charset).Length;
        }

        private static bool IsEmptyValue(string value)
        {
            // A string holding only a single NUL character counts as empty, the same as null or
            // "".
            return value == null || value.Length == 0 || (value.Length == 1 && value[0] == '\0');
        }

        private void SetScanResult(TagScanResult result)
        {
            scanResult = result;
        }

        private TagScanResult GetScanResult()
        {
            return scanResult;
        }

        protected void ScanHeaderColumns(RowSource<string> headers)
        {
            // Headers that are null or empty are ignored. A repeated column name replaces the
            // earlier index in columnMap while minColumn and maxColumn keep their bounds.
            for (int index = 0; index < headers.GetCount(); index++)
            {
                if (!StringUtil2.IsNullOrEmpty(headers.Get(index)))
                {
                    int column = ColumnIndex.FromName(headers.Get(index));
                    maxColumn = System.Math.Max(maxColumn, column);
                    minColumn = System.Math.Min(minColumn, column);
                    columnMap.Put(column, index);
                }
            }
        }

        private string BuildDimension(string reference, int firstColumn, int lastColumn, int rowOffset)
        {
            // Widens the original range to cover the header columns and shifts its last row by the
            // header row. Example: bounds [1, 3, 1, 5] with columns 0 to 4 and header row 2 become
            // [0, 4, 1, 7]. These are formatted as name(bounds[0]) bounds[2] ":" name(bounds[1])
            // bounds[3].
            int[] bounds = RangeHelpers.ParseRange(reference);
            bounds[0] = System.Math.Min(bounds[0] - 1, firstColumn);
            bounds[1] = System.Math.Max(bounds[1] - 1, lastColumn);
            bounds[3] = bounds[3] + rowOffset;
            return FormatDimension(bounds);
        }

        private string FormatDimension(int[] bounds)
        {
            XmlBuilder builder = new XmlBuilder();
            // Anything other than a four-element array produces an empty string.
            if (bounds != null && bounds.Length == 4)
            {
                builder.Append(ColumnIndex.ToName(bounds[0])).Append(StringUtil2.IntToString(bounds[2])).Append(":").Append(ColumnIndex.ToName(bounds[1])).Append(StringUtil2.IntToString(bounds[3]));
            }
            return builder.ToString();
        }

        protected void SetHeaderRow(int row)
        {
            headerRow = row;
        }

        public sealed class TagScanResult
        {
            public bool IsComplete;
            public bool IsEmpty;
            public bool HasContent;
            public int Offset;
            /// <summary>
            /// Reference starts empty. ScanTags keeps scanning only while it stays empty, so a
            /// non-empty value means a dimension reference was found.
            /// </summary>
            public string Reference = "";

            public TagScanResult()
            {
                IsComplete = false;
                IsEmpty = false;
                // HasContent starts true so that WriteRowData writes the opening sheetData tag
                // once for an empty sheet.
                HasContent = true;
                Offset = 0;
            }
        }

        private class SheetDataSpan
        {
            public byte[] Bytes;
            public int Start;
            public int Length;
        }
    }
}
