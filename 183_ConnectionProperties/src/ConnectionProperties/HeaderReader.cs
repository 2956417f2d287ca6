using System;

namespace ConnectionProperties
{
    // Header List Parser Class
    internal sealed class HeaderReader
    {
        // Method: Constructor
        internal HeaderReader()
        {
        }
        
        // Method: Initialize object with a string and parse it.
        internal HeaderReader(string text)
        {
            SetText(text);
            Parse();
        }
        
        // Method: Assign the text to parse.
        public void SetText(string text)
        {
            this.text = text;
        }

        // Method: Get number of headers.
        public int HeaderCount()
        {
            return headers.Count;
        }
        
        // Method: Get header name by index.
        public string GetValue(int index)
        {
            // Despite its name this returns the field's O() result, and GetName below returns g();
            // the two are crossed compared with the method comments.
            return ((HeaderField)headers[index]).O();
        }
        
        // Method: Get header value by index.
        public string GetName(int index)
        {
            return ((HeaderField)headers[index]).g();
        }
        
        
        // Method: Parse text into list of headers.
        public void Parse()
        {
            ParseHeaders(headers, this.text);
        }

        // Method: Returns True if c is either Space or Tab
        private static bool IsWhitespace(char ch)
        {
           return ch == ' ' || ch == '\t';
        }
        
        // Method: Get header name.  
        internal static string ExtractName(string line)
        {
            // A line that is empty or begins with whitespace is a continuation line and has no
            // name.
            if (line == null || line.Length == 0 || IsWhitespace(line[0]))
                return "";
            
            int i = line.IndexOf(':');
            if (i == -1)
                 i = line.Length;
            
            return StringUtil.wt(line, 0, i);
        }
        
        // Method: Get header value.
        internal static string ExtractValue(string line)
        {
            if (line == null || line.Length == 0 || IsWhitespace(line[0]))
                return StringUtil.DB(line, 0);
            
            // The separator ": " is tried before a bare ':' so one space after the colon is not
            // kept in the value.
            int i = line.IndexOf(": ", System.StringComparison.Ordinal);
            if (i != -1)
                return StringUtil.DB(line, i + 2);
            
            i = line.IndexOf(':');
            if (i != -1)
                return StringUtil.DB(line, i + 1);
            
            
            return "";
        }

        // M: Parse text as list of name:value pairs into header list.
        public static void ParseHeaders(ObjectList list, string text)
        {
            ParseHeadersInto(list, text, null);
        }

        // Method: Parse text as list of name:value pairs into header list.
        public static void ParseHeadersInto(ObjectList list, string text, string[] error)
        {
            // Any earlier contents of the list are always discarded, even when the text is null or
            // empty.
            list.Clear();
            
            if (text == null || text.Length == 0)
                    return;
            
            
            for (int pos = 0; pos < text.Length; )
            {
                string line = "";
                
                while (pos < text.Length)
                {
                    int end = text.IndexOf("\r\n", pos, System.StringComparison.Ordinal);
                    
                    if (end == -1)
                    {
                        int start = pos;
                        pos = text.Length;
                        
                        line += StringUtil.DB(text, start);
                        break;
                    }
                    
                    line += StringUtil.wt(text, pos, end);
                    pos = end + 2;
                    
                    // A CRLF followed by a space or tab continues the current header; the CRLF is
                    // kept within the joined line.
                    if (pos == text.Length || !IsWhitespace(text[pos]))
                        break;
                    
                    line += "\r\n";
                }
                
                if (line.Length == 0)
                    continue;
                
                int idx = 0;
                bool quoted = false;
                
                while (idx < line.Length)
                {
                    char ch = line[idx];
                    // A colon inside double quotes does not end the name.
                    if (ch == '\"')
                        quoted = !quoted;
                    if (ch == ':' && !quoted)
                        break;
                    idx++;
                }
                
                if (idx == line.Length)
                {
                    
                    // A line without a colon is skipped; the message is reported only when an
                    // error slot is supplied, and a later bad line overwrites an earlier one.
                    if (error != null)
                        error[0] = "Invalid header line '" + line + "'.";
                }
                else
                {
                    string name = StringUtil.wt(line, 0, idx++);
                    name = name.Trim();
                    
                    while (idx < line.Length && IsWhitespace(line[idx]))
                        idx++;
                    
                    string value = StringUtil.DB(line, idx);
                    value = value.Trim();
                    
                    // An empty name (a line such as ": x") joins its value onto the last header
                    // added.
                    if (name.Length == 0)
                    {
                        // add folding header
                        HeaderField h = (HeaderField)ListHelper.a(list);
                        h.M(value);
                        continue;
                    }
                    
                    list.Add(new HeaderField(name, value));
                }
            }
        }
        
        // Method: Return all headers separated by CRLF.
        public static string Format(ObjectList list)
        {
            string val = "";
            
            for (int i = 0; i < list.Count; i++)
            {
                HeaderField h = (HeaderField)list[i];
                // A header with an empty name is written as just its value after a leading space,
                // like a continuation line.
                if (h.O().Length > 0)
                    val += h.O() + ":";
                
                val += " " + h.g() + "\r\n";
            }
            
            return val;
        }
        
        // Method: Return true if headerlist contains the specified header name. 
        public static bool ContainsName(ObjectList list, string name)
        {
            for (int i = 0; i < list.Count; i++)
            {
                HeaderField h = (HeaderField)list[i];
                if (h.D(name))
                    return true;
            }
            
            return false;
        }
        
        // Method: Get first header given name in list.  Returns null if header not found.
        public static HeaderField FindHeader(ObjectList list, string name)
        {
            if (list == null)
                return null;
            
            for (int i = 0; i < list.Count; i++)
            {
                HeaderField h = (HeaderField)list[i];
                if (h.D(name))
                    return h;
            }
            
            return null;
        }
        
        // Method: Get first header's value given name in list.  Returns "" if header not found.
        public static string GetHeaderValue(ObjectList list, string name)
        {
            HeaderField h = FindHeader(list, name);

            return (h == null) ? ("") : (h.g());
        }
        
        // Method: Get unfolded value -- CRLFs followed by a space or tab are removed.
        public static string Unfold(string value)
        {
            string r = "";
            
            for (int i = 0; i < value.Length; )
            {
                int j = value.IndexOf("\r\n", i, System.StringComparison.Ordinal);
                if (j < 0)
                {
                    r += StringUtil.DB(value, i);
                    i = value.Length;
                }
                else
                {
                    r += StringUtil.wt(value, i, j);
                    // unfold
                    i = j + 2;
                    // The CRLF is dropped only when whitespace follows; a CRLF at the very end is
                    // also dropped.
                    if (i < value.Length && !IsWhitespace(value[i]))
                        r += "\r\n";
                }
            }
            
            return r;
        }

        private string text = "";
        private ObjectList headers = new ObjectList();
    }
}
