/*
 * Describes one table field: a name, size, kind, level, index, description, comment, enabled flag,
 * and content held in a TextBuffer. The content comes in as a string through WriteString or as
 * bytes through WriteBlobPrefix or WriteBlobOrReset. LoadBytesWithCodePage can also record an
 * encoding name, which GetChars then uses to decode the content bytes through StringUtil2.gD.
 * Every constructor starts Level and Index at -1.
 */
using System;

namespace QueryRewriting
{
    internal class RfcTableField
    {
        private string codePage;
        internal int Size;
        internal int Kind;
        internal int Level;
        internal int Index;
        public string Name = "";
        private string description = "";
        private string comment = "";
        private bool enabled = true;
        public TextBuffer Content = new TextBuffer();

        public RfcTableField()
        {
            Name = "";
            comment = "";
            Content.Clear();
            Size = 0;
            Kind = 0;
            Level = -1;
            Index = -1;
            codePage = null;
        }

        public RfcTableField(string name, string content, int size)
        {
            Name = name;
            comment = "";
            Content.WriteString(content);
            Size = size;
            Kind = 0;
            Level = -1;
            Index = -1;
        }

        public RfcTableField(string name, string content, string description, int size, int kind, int level, string comment, bool enabled)
        {
            Name = name;
            this.comment = comment;
            Content.WriteString(content);
            Size = size;
            Kind = kind;
            Level = level;
            Index = -1;
            this.enabled = enabled;
            SetDescription(description);
        }

        public byte[] GetBytes()
        {
            return Content.ToBytes();
        }

        public char[] GetChars()
        {
            // The stored code page is used only when StringUtil2.CZ is false for it. Any exception
            // from the decode falls back to Content.ToText.
            if (StringUtil2.CZ(codePage))
            {
                return Content.ToText().ToCharArray();
            }
            try
            {
                return StringUtil2.gD(Content.ToBytes(), codePage).ToCharArray();
            }
            catch (Exception)
            {
                return Content.ToText().ToCharArray();
            }
        }

        public char[] GetCharsAs(string encodingName)
        {
            // An explicit encoding name takes priority over the stored code page. If CZ is true
            // for it, or decoding throws, the method falls back to GetChars.
            if (StringUtil2.CZ(encodingName))
            {
                return GetChars();
            }
            try
            {
                return StringUtil2.gD(Content.ToBytes(), encodingName).ToCharArray();
            }
            catch (Exception)
            {
                return GetChars();
            }
        }

        public string GetName()
        {
            return Name;
        }

        public int GetSize()
        {
            return Size;
        }

        public int GetKind()
        {
            return Kind;
        }

        public int GetLevel()
        {
            return Level;
        }

        public string GetText()
        {
            return Content.ToText();
        }

        internal int GetContentLength()
        {
            return Content.GetLength();
        }

        public int GetIndex()
        {
            return Index;
        }

        public string GetDescription()
        {
            return description;
        }

        public string GetComment()
        {
            return comment;
        }

        public bool IsEnabled()
        {
            return enabled;
        }

        public int SetName(string name)
        {
            Name = name;
            return 0;
        }

        public int SetContent(string content)
        {
            return Content.WriteString(content);
        }

        public int LoadBytes(byte[] bytes, int length)
        {
            return Content.WriteBlobPrefix(bytes, length);
        }

        public int LoadBytesWithCodePage(byte[] bytes, int length, string encodingName)
        {
            // The code page is replaced only when CZ is false for the new name, so a later load
            // without a usable name keeps the earlier code page.
            if (!StringUtil2.CZ(encodingName))
            {
                codePage = encodingName;
            }
            return Content.WriteBlobPrefix(bytes, length);
        }

        public int SetLevel(int level)
        {
            Level = level;
            return 0;
        }

        public int SetIndex(int index)
        {
            Index = index;
            return 0;
        }

        public int SetRawBytes(byte[] bytes)
        {
            return Content.WriteBlobOrReset(bytes);
        }

        public int SetSize(int size)
        {
            Size = size;
            return 0;
        }

        public int SetDescription(string description)
        {
            this.description = description;
            return 0;
        }
    }
}
