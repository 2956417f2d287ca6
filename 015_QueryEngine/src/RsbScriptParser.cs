/*
 * Turns RSBScript text into a tree of script elements and runs it. Initialize feeds the wrapper,
 * header, content and footer through a fresh DocumentContext built with this parser. Its
 * ITextWriter members put text into print nodes under documentContext.dxy and pass element nodes
 * to ElementFactory.Create, adding failures to errors instead of throwing. After feeding, any
 * collected error aborts the parse, and FindRoot takes the root node and its RootElement. Load
 * checks that the script file exists and parses it through ParseFile; Run applies Root, set by a
 * successful parse, inside a pushed scriptContext.
 */
using System;

namespace QueryEngine
{
    /**
     * The framework that parses RSBScript code
     */
    internal sealed class RsbScriptParser : ITextWriter, CompiledScript
    {
        /**
         * Text node that receives the current text
         */
        private TextNode currentText;
        /**
         * Parse errors
         */
        private string errors;
        /**
         * Parent node of the current text node
         */
        private NavigatorNode lastParent = null;
        /**
         * Document context of this parser
         */
        private DocumentContext documentContext;
        /**
         * Root element of the parsed script
         */
        public RootElement Root = null;
        /**
         * Root node of the parsed script
         */
        public NavigatorNode RootNode = null;
        /**
         * Name of the script file
         */
        private string scriptFile = null;
        /**
         * Context the script runs in
         */
        private string scriptContext = null;
        /**
         * Flag indicating the script is wrapped in an rsb:script element
         */
        public bool WrapInRoot = true;

        /**
         * Buffered RSBScript text content
         */
        private TextBuilder textBuffer = new TextBuilder();

        /// <summary>
        /// Set once text has gone to AddText or a print node was added since the last element
        /// boundary. WriteTextEntry and WriteTextFlagged call FlushText only while it is true.
        /// </summary>
        private bool hasText = false;
        private string content = "";
        private bool parseFlag = false;

        /// <summary>
        /// ParseFile branches on PathResolver.n of this value to choose between PathResolver.d and
        /// PathResolver.i.
        /// </summary>
        private string encoding = null;


        /**
         * Constructs a parser for a script file.
         * @param script path of the script file
         */
        public RsbScriptParser(string script)
        {

            // A null script leaves scriptFile and scriptContext null, so Load throws rsb:parse and
            // Run skips the context push.
            if (script != null)
            {

                this.scriptFile = PathResolver.p(null, script);
                this.scriptContext = PathResolver.V(scriptFile);

            }

            this.lastParent = null;

            this.currentText = null;
        }

        /**
         * Constructs a parser for a script file.
         * @param script path of the script file
         * @param context context the script runs in
         */
        public RsbScriptParser(string script, string context)
        {

            // This form stores both values unchanged; Initialize later overwrites scriptContext
            // with its own script argument.
            this.scriptFile = script;
            this.scriptContext = context;

            this.lastParent = null;

            this.currentText = null;
        }


        /**
         * Returns the root element of the parsed script.
         * @return root element
         */
        public RootElement GetResult()
        {

            return this.Root;
        }

        /**
         * Runs the parsed script.
         *@param  context context
         */
        public void Run(ExecutionContext context)
        {

            try
            {
                // The push here and the pop in finally test the same field, so they stay paired.
                // If Root is null, only the push and the pop happen.
                if (this.scriptContext != null)
                {
                    context.dna.r(this.scriptContext);
                }

                if (this.Root != null)
                {
                    this.Root.ApplyTo(context);
                }
            }
            finally
            {
                if (this.scriptContext != null)
                {
                    context.dna.n();
                }
            }
        }

        private void ParseFile(string uri)
        {

            string frozenTime = null;
            bool noEncoding = PathResolver.n(this.encoding);

            if (noEncoding)
            {
                frozenTime = PathResolver.d((IDocumentNode)null, uri, NullMarker.I);
            }
            else
            {
                frozenTime = PathResolver.i((IDocumentNode)null, uri, this.encoding);
            }

            // The text read above becomes the content argument of Initialize, with no header or
            // footer, and with scriptContext as the script argument.
            Initialize(this.scriptContext, uri, frozenTime, null, null);
        }

        private void FlushText()
        {
            // When textBuffer.a returns a position p other than -1 and the character at p-1 is
            // '\r', p is decreased by one before TextUtil.y(textBuffer, 0, p). With -1, the whole
            // buffer string goes to AddText. The p > 0 test keeps p-1 from going below zero.
            int newLinePosition = this.textBuffer.a("\n");
            string nameValue = null;
            if (newLinePosition != -1)
            {
                if (newLinePosition > 0 && this.textBuffer.i(newLinePosition - 1) == '\r')
                {
                    newLinePosition--;
                }

                nameValue = TextUtil.y(textBuffer, 0, newLinePosition);
            }
            else
            {

                nameValue = textBuffer.ToString();
            }

            AddText(nameValue);

        }

        private void AddText(string t)
        {
            try
            {
                NavigatorNode node = documentContext.dxy;

                // Without a current node from documentContext.dxy, the text is dropped without an
                // error.
                if (node == null)
                {
                    return;
                }

                // Consecutive text under the same parent goes through currentText.o into one
                // TextNode instead of into a new print node.
                if (this.lastParent == node && this.currentText != null)
                {
                    this.currentText.o(t);
                    return;
                }

                NavigatorNode newTextNode = new NavigatorNode(node, "http://www.melmetro.com/ns?RsbOps/v2/",
                                 "rsb:print", "rsb", "print", new NodeList(),
                                 new NodeList(), -1, -1, documentContext, documentContext.dyh);
                newTextNode.TextBuffer.Ys(t);
                // ElementFactory.Create runs before the node is appended. currentText is then read
                // from the node's UserData cast to TextNode.
                ElementFactory.Create(newTextNode);
                node.AppendChild(newTextNode);
                lastParent = node;

                this.currentText = (TextNode)newTextNode.UserData;
            }

            catch (ConnectionException e)
            {
                // Errors are collected here rather than thrown; Initialize throws rsb:parse once
                // feeding ends if errors is not empty.
                this.errors += "Code: " + e.j() + "\nMessage: " + (CryptoException.e(e)) + "\n";

            }
        }

        public void WriteLineText(string data)
        {

            if (data == null || data.Length == 0)
            {

                return;
            }

            this.textBuffer.Ys(data);

            // The whole buffer goes to AddText together with data, including any text that
            // WriteTextRaw placed there earlier.
            this.AddText(this.textBuffer.ToString());

            this.hasText = true;

            this.textBuffer.d(0);
        }

        public void WriteHeaderText(string systemId)
        {
        }

        public void WriteTextEntry(string uri, string localName, string qName, bool raw)
        {

            //commit the text content
            if (this.hasText)
            {
                this.FlushText();
            }

            // The buffer is reset and hasText cleared even when nothing was flushed, so raw text
            // held back before an element boundary does not carry past it.
            this.textBuffer.d(0);

            this.hasText = false;



            NavigatorNode rsbScriptNode = documentContext.dxy;

            try
            {

                ElementFactory.Create(rsbScriptNode);

                // Clearing currentText makes the next AddText start a new print node after this
                // element instead of adding to text before it.
                if (this.currentText != null)
                {
                    this.currentText = null;

                }
            }

            catch (ConnectionException e)
            {
                this.errors += e.j() + " -- " + e.S() + " -- " + CryptoException.e(e) + "\n";
            }


        }

        public void WriteFooterText(string target)
        {
        }

        public void WriteTextIndexed(int level, string targetURIStr)
        {
        }

        public void WriteTextList(string consumeTagName, string[] attrList)
        {

        }

        public void WriteTextRaw(string comment)
        {
            // Raw text is only buffered; it reaches the tree when a later WriteLineText or
            // FlushText hands the buffer to AddText.
            textBuffer.Ys(comment);

        }

        public void WriteTextBlock(string doctypeString)
        {
            // Like WriteTextTag, this turns the text into a print node holding "<!" + text + ">"
            // under the current node. It skips empty input and a missing current node.
            if (doctypeString == null || doctypeString.Length == 0)
            {
                return;
            }

            NavigatorNode parentNode = documentContext.dxy;

            if (parentNode == null)
            {
                //no doctype declaration outside the script
                return;
            }


            try
            {
                NavigatorNode contextSentence = new NavigatorNode(parentNode, "http://www.melmetro.com/ns?RsbOps/v2/",
                                                  "rsb:print", "rsb", "print", new NodeList(),
                                                  new NodeList(), -1, -1, documentContext, documentContext.dyh);
                contextSentence.TextBuffer.Ys("<!" + doctypeString + ">");
                ElementFactory.Create(contextSentence);
                parentNode.AppendChild(contextSentence);

            }

            catch (ConnectionException e)
            {
                this.errors += "Code: " + e.j() + "\nMessage: " + (CryptoException.e(e)) + "\n";

            }

            // hasText is set even though nothing was buffered, so the next WriteTextEntry or
            // WriteTextFlagged still calls FlushText.
            hasText = true;
        }

        public void WriteTextTag(string piString)
        {
            if (piString == null || piString.Length == 0)
            {
                return;
            }

            NavigatorNode parentNode = documentContext.dxy;

            if (parentNode == null)
            {
                //no processing instruction outside the script
                return;
            }


            try
            {
                NavigatorNode sharp = new NavigatorNode(parentNode, "http://www.melmetro.com/ns?RsbOps/v2/",
                                                  "rsb:print", "rsb", "print", new NodeList(),
                                                  new NodeList(), -1, -1, documentContext, documentContext.dyh);
                sharp.TextBuffer.Ys("<?" + piString + "?>");
                ElementFactory.Create(sharp);
                parentNode.AppendChild(sharp);

            }

            catch (ConnectionException e)
            {
                this.errors += "Code: " + e.j() + "\nMessage: " + (CryptoException.e(e)) + "\n";

            }

            hasText = true;
        }

        public void WriteTextPair(String prefix, String uri)
        {
        }

        public void WriteTextFlagged(string uri, string localName, string qName, bool raw)
        {
            //commit the text content
            if (this.hasText)
            {
                // Boundary handling matches WriteTextEntry, but no node goes to
                // ElementFactory.Create and currentText is kept.
                this.FlushText();
            }

            this.textBuffer.d(0);

            this.hasText = false;
        }

        public void WriteTextNamed(String prefix, String uri)
        {

        }

        /**
         * Parses the RSBScript file
         *
         */
        public void Load()
        {

            // Both null and empty names are rejected before any file access.
            if (this.scriptFile == null || this.scriptFile.Equals(""))
            {

                throw new ConnectionException("rsb:parse", "The script filename should be specified.");
            }

            string file = this.scriptFile;


            IFileStore fileCheck = new FileOpener(null);


            try
            {
                // A false result from Ns and any IOException it throws both end up as the same
                // does-not-exist error.
                if (!fileCheck.Ns(file, ""))
                {

                    throw new System.IO.IOException();
                }

            }

            catch (System.IO.IOException e)
            {
                throw new ConnectionException("rsb:parse", "The file '" + scriptFile + "' does not exist.");
            }


            ParseFile(this.scriptFile);
        }

        /**
         * Parses a RSBScript
         */
        public void Initialize(string script, string uri, string content,
                 string header, string footer)
        {

            try
            {
                // Initialize overwrites scriptContext with this script argument, so Run later
                // pushes that value.
                this.scriptContext = script;

                // A new DocumentContext per call means each parse starts from an empty document.
                // The ITextWriter members read dxy from it while text is fed.
                documentContext = new DocumentContext(this, this);
                documentContext.H(parseFlag);

                //indicate that this is a RSBScript
                documentContext.j(true);

                if (uri == null)
                {

                    uri = "";
                }

                documentContext.dyk = uri;

                documentContext.dyl = script;

                // RegisterPrefixes runs before the first V call, so whatever it sets on
                // documentContext is in place for all fed text.
                KeywordDescriptor.RegisterPrefixes(documentContext);

                // errors is reset before feeding, so errors from an earlier Initialize call do not
                // fail this one.
                errors = "";

                this.content = content;

                // With WrapInRoot, the opening tag is fed before the header and the closing tag
                // after the footer. Header, content and footer therefore all sit inside one script
                // element.
                if (WrapInRoot)
                {
                    documentContext.V("<rsb:script xmlns:rsb=\"http://www.melmetro.com/ns?RsbOps/v2/\"" +
                        " xmlns:RSB=\"http://www.melmetro.com/ns?RsbOps/v2/\">");


                }

                if (header != null)
                {

                    documentContext.V(header);
                }

                // These assignments sit between header and content, so dyi and dyj take
                // documentContext's dyh and dye as they stand once the header has been fed. dyi is
                // one less than dyh.
                documentContext.dyi = documentContext.dyh - 1;
                documentContext.dyj = documentContext.dye;

                documentContext.V(content);

                if (footer != null)
                {

                    documentContext.V(footer);
                }

                if (WrapInRoot)
                {
                    documentContext.V("</rsb:script>");
                }

                if (!errors.Equals(""))
                {

                    throw new ConnectionException("rsb:parse", "\n" + errors);

                }

                FindRoot();

                if (Root == null)
                {

                    throw new ConnectionException("rsb:parse", "The RSBScript being parsed is not a well structured XML document.");
                }
            }
            catch (Exception e)
            {

                // Every exception from the try, including the rsb:parse ones thrown above, is
                // rewrapped as a new rsb:parse exception whose message starts with the collected
                // errors.
                throw new ConnectionException("rsb:parse", "\n" + errors + "\n " + (CryptoException.e(e)));
            }
        }



        private void FindRoot()
        {

            // FindRoot calls documentContext.t("/") and then reads dxy as the root node. A
            // UserData that is not a RootElement makes the cast throw, which Initialize rewraps as
            // rsb:parse, while a null UserData leaves Root null.
            documentContext.t("/");

            RootNode = documentContext.dxy;

            Root = (RootElement)RootNode.UserData;
        }

    }
}
