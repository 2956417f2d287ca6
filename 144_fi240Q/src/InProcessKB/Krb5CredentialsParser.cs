using System;

namespace InProcessKB
{
    /// <summary>
    /// Parses Kerberos configuration text one character at a time and reports realms, keys, values,
    /// nested blocks and section ends to the recorder, following include and includedir commands
    /// through child parsers.
    /// </summary>
    internal sealed class Krb5CredentialsParser : CG
    {     
        // Finite state machine
        //   state = 0 - start state. 
        //   state = 1 - Found '['. Accumulating realm name. Expect to see either a ']' or [0-9a-z].
        //   state = 2 - Found '[realm]'. Expect to see one of '[', '}', '#', or [0-9a-z].
        //   state = 3 - Found 'key'. Expect to see one of '=', [0-9a-z].
        //   state = 4 - Found 'key '. Expect to see a '='.
        //   state = 5 - Found 'key = '. Expect to see one of '{', or other value.
        //   state = 6 - Ignore the current line until EOL.
        //   state = 7 - Found a '#' within a section. Ignore the current line until EOL.
        //   state = 8 - Collecting a command name. Expect a 'include' or 'includedir'.
        //   state = 9 - Found the 'include' command.
        //   state = 10 - Found the 'includedir' command.
        //   state = 11 - Unknown command. Skip until EOL.
        //
        int state;
        // Interface to client to be notified of key/value pairs.
        CV configRecorder;
        // Decoding buffer that feeds the state machine.
        GL buffer;
        // Set when within a '%{'/'}' section.
        bool seenBrace = false;
        // Last seen tag. Used to detect syntax err.
        string lastTag = "";
        // Search directories for included files.
        OGI<string> includePaths;
        // A string buffer.
        hdR bufferObj;
        // Number of sections opened so far, -1 before the first one.
        int sectionLevel;

        //
        // Krb5CredentialsParser
        //   Instantiates a new Krb5CredentialsParser
        //
        public Krb5CredentialsParser(CV recorder)
        {
            this.configRecorder = recorder;
            // The decoding buffer holds this parser and feeds each decoded character back to
            // StateTransition through Write.
            buffer = new GL(0x400, this);
            state = 0;
            // Starts at -1 so that the first '[realm]' closes no earlier section; each later realm
            // first closes the previous one.
            sectionLevel = -1;
            bufferObj = new hdR(100);
        }

        //
        // AddIncludePaths
        //
        public void AddIncludePaths(string path)
        {
            if (includePaths == null)
            {
                includePaths = new OGI<string>();
            }
            includePaths.Add(path);
        }

        //
        // InspectFile
        //
        public void InspectFile(string fileName)
        {
            hte bfr = new hte(fileName);
            // Both checks on the path must pass, or the scan fails with an exception before
            // anything is read.
            if (bfr.Q() == false || bfr.x() == false)
            {
                Fail("Unable to open the file '" + fileName + "'");
            }

            hte fsbFile = new hte(fileName).A();
            String currInspStr = fsbFile.r();
            // The file's own folder becomes a search path, so later include lines with a bare name
            // are resolved next to this file.
            if (currInspStr != null && currInspStr.Length > 0)
            {
                AddIncludePaths(currInspStr);
            }
            ScanForField(fileName);
        }

        //
        // ScanForField
        //  Scan the specified file or input stream.
        //
        public void ScanForField(hFP file)
        {
            // Read bytes to buffer
            byte[] cBuf = new byte[1024];
            int cRead = -1;
            // Reading continues until the stream returns a negative count; a zero-length read
            // still goes to the buffer and does not end the loop.
            while ((cRead = file.s(cBuf)) > -1)
            {
                // Loop that feeds state machine
                buffer.e(cBuf, 0, cRead);
            }

            // A value on the last line with no trailing EOL is still in the string buffer, so it
            // is reported here. Leftover text in any other state is dropped.
            if (bufferObj.o() > 0)
            {
                switch (state)
                {    // Buffer leftover value
                    case 5: OnFieldValue(bufferObj.ToString());
                        bufferObj.v(0);
                        state = 2;
                        break;
                    default:
                        break;
                }
            }

            // At end of input the last open realm is closed once; blocks still open inside it are
            // not closed here.
            if (sectionLevel > -1)
            { // Close the last section
                OnEndOfSection();
            }
        }

        //
        // ScanForField
        //
        public void ScanForField(string fileName)
        {
            hde fileStream = new hde(fileName);
            // The stream is released even when the scan throws on bad syntax.
            try
            {
                ScanForField(fileStream);
            }
            finally
            {
                fileStream.GE();
            }
        }

        //
        // StateTransition
        //
        public void StateTransition(char c)
        {
            switch (state)
            {
                case 0: // Initial state

                    if (IsCharBlank(c))
                    {
                        // Ignore leading whitespace chars.
                        break;
                    }

                    // A '[' seen before any realm starts a realm name; '#' starts a comment line;
                    // anything else starts a command word such as 'include'.
                    if ('[' == c)
                    {
                        state = 1;
                    }
                    else if ('#' == c)
                    {
                        state = 6;
                    }
                    else
                    {
                        bufferObj.GM(c);
                        state = 8;
                    }

                    break;

                case 1: // Found '['. Start collecting realm name.
                    if (']' == c)
                    {
                        // Realm sections do not nest, so a new '[realm]' ends the previous one
                        // before it is announced.
                        if (sectionLevel > -1)
                        {
                            OnEndOfSection(); // close the previous section
                        }
                        sectionLevel++;
                        // Found a valid field. Pass this realm name to client.
                        OnFieldName(bufferObj.ToString());
                        bufferObj.v(0);
                        state = 2;
                    }
                    else
                    {
                        bufferObj.GM(c);
                    }
                    break;
                case 2: // Received '[realm]'.
                    if (IsCharBlank(c))
                    {
                        // Ignore white spaces						
                        break;
                    }
                    else if ('#' == c && bufferObj.o() == 0)
                    {
                        state = 7; // Found a '#' char.
                    }
                    else if ('[' == c)
                    { // Found the start of another realm.
                        state = 1;
                    }
                    else if ('}' == c)
                    { // Found a '}'. Exiting a block.
                        // A '}' closes the current nested block and stays in state 2, so the rest
                        // of the enclosing realm keeps parsing.
                        OnEndOfSection();
                        state = 2;
                    }
                    else
                    {
                        // Collection each non-white char as part of a key.
                        bufferObj.GM(c);
                        state = 3;
                    }

                    break;

                case 3: // Collecting of key has started.
                    if (IsCharEol(c))
                    {
                        // A key must be followed by '=' on the same line; a line break inside a
                        // key is a syntax error.
                        Fail("Invalid format. It expects no EOL in tag name.");
                    }
                    else if ('=' == c)
                    { // One form.
                        // The key is reported as soon as it ends, before its value is known, so
                        // the recorder always gets the key before the value or block.
                        OnAssignment(bufferObj.ToString());
                        bufferObj.v(0);
                        state = 5; // Wait for '{' or others.
                    }
                    else if (IsCharWhitespace(c))
                    {
                        // Another form.
                        OnAssignment(bufferObj.ToString());
                        bufferObj.v(0);
                        state = 4;
                    }
                    else
                    {
                        // Still collecting
                        bufferObj.GM(c);
                    }

                    break;
                case 4: // Really want to find a '='
                    if (IsCharWhitespace(c))
                    {
                        break;
                    }
                    if ('=' == c)
                    {
                        state = 5; // Found.
                    }
                    else
                    { // Well, doesn't look like a line of 'x = y'
                        String tn = "Invalid format. It expects a '=' but found '" + c + "'. Tag is: " + lastTag;
                        Fail(tn);
                    }

                    break;
                case 5: // Expecting '{' char or a literal value.
                    // Blanks are skipped only before the value starts; once text is collected,
                    // spaces and tabs stay part of the value.
                    if (IsCharWhitespace(c) && bufferObj.o() == 0)
                    {
                        break; // Trim leading blank chars.
                    }
                    if ('{' == c)
                    { // Check if this is a '%{' override.
                        // A '%{' pair belongs to the value text and does not open a block; the
                        // flag keeps the matching '}' in the value too. For example, "x = %{user}"
                        // gives the value "%{user}".
                        if (bufferObj.o() > 0)
                        {
                            char preC = bufferObj.k(bufferObj.o() - 1);
                            if ('%' == preC)
                            {
                                seenBrace = true;
                                bufferObj.GM(c);
                                break;
                            }
                        }
                        // Found the start of a block.
                        OnFieldName(null);
                        state = 2;
                    }
                    else if ('}' == c)
                    {
                        if (seenBrace)
                        {
                            bufferObj.GM(c);
                            seenBrace = false;
                        }
                        else
                        {
                            bufferObj.v(0);
                            OnEndOfSection(); // End of a block.
                            state = 2;
                        }
                    }
                    else if (IsCharEol(c))
                    {
                        // The value ends at EOL, and its trailing blanks are kept.
                        OnFieldValue(bufferObj.ToString());
                        bufferObj.v(0);
                        state = 2;
                    }
                    else
                    {
                        bufferObj.GM(c);
                    }

                    break;

                case 6:
                    if (IsCharEol(c))
                    {
                        state = 0;
                    }
                    break;
                case 7:
                    if (IsCharEol(c))
                    {
                        state = 2;
                    }
                    break;
                case 8:
                    if (IsCharWhitespace(c))
                    {
                        String cmd = bufferObj.ToString();
                        bufferObj.v(0);
                        // 'includedir' is checked before 'include'.
                        if (hdP.C(cmd, "includedir"))
                        {
                            state = 10;
                        }
                        else if (hdP.C(cmd, "include"))
                        {
                            state = 9;
                        }
                        else
                        {
                            state = 11;
                        }
                    }
                    else if (IsCharEol(c))
                    {
                        // A command word followed directly by EOL has no argument and is rejected.
                        Fail("Invalid 'include' command. It expects a filename.");
                    }
                    else
                    {
                        bufferObj.GM(c);
                    }
                    break;
                case 9:     // Collecting filename to 'include'
                    if (IsCharEol(c))
                    {
                        // The file name is the rest of the line as collected, so leading blanks
                        // after the command stay part of it.
                        String infile = bufferObj.ToString();
                        bufferObj.v(0);
                        ProcessIncludeFile(infile);
                        state = 0;
                    }
                    else
                    {
                        bufferObj.GM(c);
                    }
                    break;
                case 10:    // Collecting include dir
                    if (IsCharEol(c))
                    {
                        String incfile = bufferObj.ToString();
                        bufferObj.v(0);
                        ProcessIncludeDir(incfile);
                        state = 0;
                    }
                    else
                    {
                        bufferObj.GM(c);
                    }
                    break;
                case 11:
                    if (IsCharEol(c))
                    {
                        state = 2;
                    }
                    break;
            }
        }

        //
        // Write
        //
        public void Write(char[] cBuf, int off, int len)
        {
            if (cBuf != null)
            {
                // The loop runs up to len as an index, so len acts as an end position and not a
                // count when off is not zero.
                for (int i = off; i < len; ++i)
                {
                    StateTransition(cBuf[i]);
                }
            }
        }

        //
        // OnFieldName
        //
        private void OnFieldName(string realmName)
        {
            if (configRecorder != null)
            {
                configRecorder.MY(realmName);
            }
        }
        //
        // OnEndOfSection
        //
        private void OnEndOfSection()
        {
            if (configRecorder != null)
            {
                configRecorder.Z();
            }
        }
        //
        // OnAssignment
        //
        private void OnAssignment(string toField)
        {
            if (configRecorder != null)
            {
                configRecorder.MV(toField);
                // lastTag is kept only to name the key in the "expects a '='" error.
                lastTag = toField;
            }
        }
        //
        // OnFieldValue
        //
        private void OnFieldValue(string aValue)
        {
            if (configRecorder != null)
            {
                configRecorder.MS(aValue);
            }
        }

        private void ProcessIncludeFile(string fileName)
        {
            hte bfr = new hte(fileName);
            string name = bfr.o();
            string folder = bfr.r();
            // Only a name with no folder part is looked up through the include paths; the first
            // path that gives an existing file is used.
            if (jF.oI(folder))
            {
                // Try each include path
                if (includePaths != null)
                {
                    for (int i = 0; i < includePaths.fU(); i++)
                    {
                        hte testFile = new hte(jF.n(includePaths.US(i), name));
                        if (testFile.Q() == true)
                        {
                            bfr = testFile;
                            break;
                        }
                    }
                }
            }
            // A missing file, or a name that is a directory, is skipped silently.
            if (bfr.Q() == true && bfr.h() == false)
            {
                try
                {
                    Krb5CredentialsParser inner = CreateChildParser();
                    inner.ScanForField(bfr.g());
                }
                finally
                {
                    // The state is reset even if the child parser throws, so this parser goes on
                    // from the start state.
                    state = 0;
                }
            }
        }

        private Krb5CredentialsParser CreateChildParser()
        {
            Krb5CredentialsParser child = new Krb5CredentialsParser(configRecorder);
            // The child shares this parser's list of include paths, so folders it adds are also
            // seen here.
            child.includePaths = this.includePaths;

            return child;
        }

        private void ProcessIncludeDir(string dirName)
        {
            hte bf = new hte(dirName);
            if (bf.Q() == true && bf.h() == true)
            {
                string[] names = bf.z();
                if (names != null)
                {
                    for (int i = 0; i < names.Length; i++)
                    {
                        // Each name the directory returns goes through the same lookup as an
                        // include line.
                        ProcessIncludeFile(names[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Every syntax or file error surfaces as a plain Exception carrying a message.
        /// </summary>
        private static void Fail(string message)
        {
            throw new Exception(message);
        }

        private static bool IsCharBlank(char c)
        {
            bool result = IsCharWhitespace(c) || IsCharEol(c);
            return result;
        }

        //
        // IsCharWhitespace
        //
        private static bool IsCharWhitespace(char c)
        {
            bool result = ' ' == c || '\t' == c;
            return result;
        }

        private static bool IsCharEol(char c)
        {
            bool result = '\r' == c || '\n' == c;
            return result;
        }
    }
}
