/*
 * Reads a JSON-based EDI schema and turns it into a tree of schema nodes. SchemaReader.LoadSchema
 * parses a schema document for its release, document type and nested transaction-set rules. It
 * then loads a dictionary document of qualifiers and segments and returns everything in an
 * EdiSchema. SchemaBuilder2.Build calls it and walks the rules recursively: rules with children
 * become LoopElement or AnySegmentGroup nodes, and leaves become EdiNodeValue segment nodes filled
 * from the matching Segment definitions. Dictionaries can be shared through a process-wide cache
 * keyed by path when UseCache is set. TeeStream and ForwardingStream wrap a StreamWrapper and copy
 * every byte read to a FileLogger or to a second stream.
 */
using System;
using System.IO;
using System.Resources;
using System.Collections;

namespace DataProvider
{
    /// <summary>
    /// Stateless static parser. The only state it shares is the UseCache switch and
    /// DictionaryCache, which outlive single calls and are shared by every caller in the process.
    /// </summary>
    internal sealed class SchemaReader : BaseComponent
    {
        /// <summary>
        /// Entry point used by SchemaBuilder2.Build. It configures a tokenizer, parses the schema
        /// and its dictionary through ParseSchema, and rethrows any IOException that escapes
        /// parsing as an ArchiveException.
        /// </summary>
        public static EdiSchema LoadSchema(string journalFile, StreamWrapper reader, string altJournalText)
        {
            // LoadDictionary applies the same four settings to its own tokenizer, so schema and
            // dictionary documents are tokenized with one configuration.
            EdiTokenizer loader = new EdiTokenizer(null, new Object());
            loader.buZ(true);
            loader.bbR(true);
            loader.bbb(true);
            loader.bbu(false);

            try
            {
                return ParseSchema(loader, journalFile, reader, altJournalText);
            }
            catch (System.IO.IOException ex)
            {
                throw new ArchiveException(ex);
            }
        }

        /// <summary>
        /// Locks the same object that GetCachedDictionary locks for its insert, so a clear cannot
        /// interleave with an insert. After clearing, the next cached load reads each dictionary
        /// again.
        /// </summary>
        public static void ClearCache()
        {
            lock (DictionaryCache)
            {
                DictionaryCache.Clear();
            }
        }

        /// <summary>
        /// Order matters: the document is loaded first, then Release and DocumentType are required,
        /// then the dictionary is located from the release value, and only then are transaction
        /// sets parsed. A missing Release or DocumentType path throws error 1044 before any
        /// dictionary is touched.
        /// </summary>
        private static EdiSchema ParseSchema(EdiTokenizer loader, String journalFile, StreamWrapper reader, string altJournalText)
        {
            EdiSchema journal = new EdiSchema();

            LoadDocument(loader, journalFile, reader);

            String docID = "";
            if (loader.bbJ("/json/Release"))
            {
                docID = loader.qh();
                journal.SetVersion(docID);
            }
            else
            {
                throw new ArchiveException(1044, "Invalid schema.");
            }

            if (loader.bbJ("/json/DocumentType"))
            {
                journal.SetName(loader.qh());
            }
            else
            {
                throw new ArchiveException(1044, "Invalid schema.");
            }

            // With no alternate name, the dictionary is searched for beside the schema. For
            // release R1 in directory D, the candidates are D/MelmeTro_R1.json and then D/R1.json.
            if (altJournalText == null || altJournalText.Length == 0)
            {
                // When no schema file name was given (a caller-supplied stream), the current
                // directory "./" is the search prefix. Otherwise the prefix is the x() result of
                // the schema's FileHandle plus '/'.
                String dicLoc = (journalFile == null) ? "./" : new FileHandle(journalFile).x() + '/';

                String dictFile = dicLoc + "MelmeTro_" + docID + ".json";
                // The prefixed name is kept only if EdiHelpers.IsValidUom accepts it. Otherwise
                // the plain name is tried, and if that is rejected too, error 1000 names both
                // candidates.
                if (!EdiHelpers.IsValidUom(dictFile))
                {
                    dictFile = dicLoc + docID + ".json";
                }

                if (!EdiHelpers.IsValidUom(dictFile))
                {
                    throw new ArchiveException(1000, "Could not find dictionary file MelmeTro_" + docID + ".json or " + docID + ".json.");
                }

                // UseCache is read on every call, and the cache key is the exact dictFile string.
                // The same file reached through two different path spellings therefore gets two
                // cache entries.
                if (UseCache)
                {
                    Hashtable dict = GetCachedDictionary(dictFile);
                    journal.SetDefinitionTable(dict);
                }
                else
                {
                    journal.SetDefinitionTable(LoadDictionary(dictFile));
                }
            }
            else
            {
                // altJournalText is passed on as a dictionary name, not as document text:
                // LoadDictionary hands it to LoadDocument with no reader. So it must be a file
                // path or a '*'-prefixed name.
                if (UseCache)
                {
                    Hashtable dict = GetCachedDictionary(altJournalText);
                    journal.SetDefinitionTable(dict);
                }
                else
                {
                    journal.SetDefinitionTable(LoadDictionary(altJournalText));
                }
            }

            // Top-level rules are collected from the chain that starts at the U() result of the
            // /json/TransactionSet node. Each rule becomes one Element, and its children are
            // parsed recursively.
            journal.SetSegments(ParseTransactionSets(loader.bbM("/json/TransactionSet").U()));

            return journal;
        }

        /// <summary>
        /// Applies the element's rules in document order. Rule names are matched after
        /// ToLowerInvariant, so "ID" and "Id" both match "id", and unknown names are ignored.
        /// Components and syntax are only remembered during the loop and processed afterwards, so
        /// the final title is known before components derive their names from it. Syntax is applied
        /// only when components exist.
        /// </summary>
        private static SchemaLoop ParseElement(JsonNode2 setNode, Hashtable dict, string segName, int segLevel)
        {
            SchemaLoop elem = new SchemaLoop();

            JsonNode2 ruleNode = setNode.U();

            JsonNode2 syntaxNode = null;
            JsonNode2 componentNode = null;
            while (ruleNode != null)
            {
                string ruleName = EdiHelpers.ToLowerInvariant(ruleNode.T());
                string ruleValue = ruleNode.le();

                if (ruleName.Equals("id"))
                {
                    elem.SetTag(ruleValue);
                }
                else if (ruleName.Equals("name"))
                {
                    elem.SetTitle(ruleValue);
                }
                else if (ruleName.Equals("desc"))
                {
                    elem.SetDescription(ruleValue);
                }
                else if (ruleName.Equals("required"))
                {
                    elem.SetRequiredFromText(ruleValue);
                }
                else if (ruleName.Equals("repeat"))
                {
                    elem.SetOccurrences(EdiHelpers.ParseInt(ruleNode.le()));
                }
                else if (ruleName.Equals("datatype"))
                {
                    elem.SetName(ruleValue);
                }
                else if (ruleName.Equals("length"))
                {
                    // "length" sets both bounds: length "2" gives min 2 and max 2. A later
                    // minlength or maxlength rule then overrides one bound, because rules are
                    // applied in the order they appear.
                    elem.SetMinCount(EdiHelpers.ParseInt(ruleValue));
                    elem.SetMaxCount(elem.GetMinCount());
                }
                else if (ruleName.Equals("minlength"))
                {
                    elem.SetMinCount(EdiHelpers.ParseInt(ruleValue));
                }
                else if (ruleName.Equals("maxlength"))
                {
                    elem.SetMaxCount(EdiHelpers.ParseInt(ruleValue));
                }
                else if (ruleName.Equals("qualifiers"))
                {
                    // An inline qualifier is parsed from this rule node itself. CreateSimpleNode
                    // later reads only the element's first qualifier (index 0), so when an element
                    // has both qualifiers and qualifierref, whichever comes first in the document
                    // wins.
                    elem.AddElement(ParseQualifier(ruleNode));
                }
                else if (ruleName.Equals("count"))
                {
                    elem.SetLevel(EdiHelpers.ParseInt(ruleValue));
                }
                else if (ruleName.Equals("components"))
                {
                    componentNode = ruleNode;
                }
                else if (ruleName.Equals("syntax"))
                {
                    syntaxNode = ruleNode;
                }
                else if (ruleName.Equals("qualifierref"))
                {
                    // The reference is trimmed and then looked up in dict. When called from
                    // ParseSegment, dict is the qualifier map that LoadDictionary builds before
                    // any segment is parsed. So a reference must name a qualifier declared under
                    // /json/Qualifiers in the same dictionary document; otherwise error 1044
                    // quotes the name.
                    String qualifierID = ruleValue;
                    qualifierID = qualifierID.Trim();

                    Qualifier qualifierRule = (Qualifier) SystemUtils.SyncGet(dict, qualifierID);
                    if (qualifierRule == null)
                    {
                        throw new ArchiveException(1044, "Invalid schema: Cannot find Qualifier \"" + qualifierID + "\".");
                    }
                    elem.AddElement(qualifierRule);
                }

                ruleNode = ruleNode.n();
            }

            // Both fields are rewritten after the rule loop. A given name or id has '#' replaced
            // by '_'. With no name, the title is derived from the segment name and position, and
            // with no id the tag becomes "".
            elem.SetTitle(BuildElementName(elem, segName, segLevel));
            elem.SetTag(BuildElementCode(elem));

            if (componentNode != null)
            {
                // Components are parsed with this element's final title as their segment name, so
                // an unnamed component is named after its parent title and its own position.
                ParseComponents(elem, componentNode, dict);

                if (syntaxNode != null)
                {
                    elem.SetValueList(ParseSyntax(syntaxNode, elem.GetTitle()));
                }
            }

            return elem;
        }

        /// <summary>
        /// Passes parentElem.GetChildCount() before each AddChild, so components get positions 0,
        /// 1, 2… and BuildElementName turns those into 1, 2, 3… after the parent's title. The walk
        /// stops when n() yields null.
        /// </summary>
        private static void ParseComponents(SchemaLoop parentElem, JsonNode2 componentsSectionNode, Hashtable dict)
        {
            JsonNode2 componentNode = componentsSectionNode.U();

            while (componentNode != null)
            {
                SchemaLoop componentElem = ParseElement(componentNode, dict, parentElem.GetTitle(), parentElem.GetChildCount());
                if (componentElem == null)
                {
                    break;
                }
                parentElem.AddChild(componentElem);

                componentNode = componentNode.n();
            }
        }

        /// <summary>
        /// Reads a whole document into the tokenizer. A caller's reader is read as is and left
        /// open. With no reader, the document is opened from its name: a '*' prefix sends the rest
        /// of the name through StringHelper into a BufferStream, and any other name is opened as a
        /// file. An open or read IOException becomes error 1000.
        /// </summary>
        private static void LoadDocument(EdiTokenizer loader, String journalFile, StreamWrapper reader)
        {
            bool isFileReadMode = false;
            if (reader == null)
            {
                if (journalFile.StartsWith("*", StringComparison.Ordinal))
                {
                    String resName = StringHelper.ss(journalFile, 1);
                    reader = new BufferStream(StringHelper.wC(resName));
                }
                else
                {
                    try
                    {
                        journalFile = new FileHandle(journalFile).rP();
                        reader = new FileReadStream(journalFile);
                    }
                    catch (System.IO.IOException ex)
                    {
                        throw new ArchiveException(1000, "Could not parse file: " + ArchiveException.A(ex));
                    }
                }
                isFileReadMode = true;
            }

            try
            {
                // The buffer size caps only each chunk, not the document. Each chunk of rc bytes
                // is converted by StringHelper and passed to bbk until ReadBuffer returns 0 or
                // less.
                byte[] buf = new byte[10000];

                int rc;
                while ((rc = reader.ReadBuffer(buf)) > 0)
                {
                    loader.bbk(StringHelper.yO(buf, 0, rc));
                }
            }
            catch (System.IO.IOException ex)
            {
                throw new ArchiveException(1000, "Could not parse file: " + ArchiveException.A(ex));
            }
            finally
            {
                // Only a stream opened here is closed, and failures while closing it are ignored.
                // A reader passed in by the caller stays open and remains the caller's to close.
                if (isFileReadMode && reader != null)
                {
                    try
                    {
                        reader.CloseStream();
                    }
                    catch (System.IO.IOException e)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Builds a segment table from one dictionary document. The optional /json/Qualifiers
        /// section is read first into a local map keyed by qualifier name, so segments can resolve
        /// qualifierref entries. The /json/Segments section is required, else error 1044 is thrown,
        /// and each segment is stored under its name. Only the segment table is returned; the
        /// qualifier map is discarded.
        /// </summary>
        private static Hashtable LoadDictionary(String path)
        {
            Hashtable dict = new Hashtable();

            EdiTokenizer xLoader = new EdiTokenizer(null, new Object());
            xLoader.buZ(true);
            xLoader.bbR(true);
            xLoader.bbb(true);
            xLoader.bbu(false);

            LoadDocument(xLoader, path, null);

            Hashtable qMap = new Hashtable();

            JsonNode2 qNode = xLoader.bbM("/json/Qualifiers");
            JsonNode2 subqNode = null;
            if (qNode != null)
            {
                subqNode = qNode.U();
                while (subqNode != null)
                {
                    Qualifier qualRule = ParseQualifier(subqNode);
                    SystemUtils.SyncSet(qMap, qualRule.GetName(), qualRule);

                    subqNode = subqNode.n();
                }
            }

            JsonNode2 segRulesNode = xLoader.bbM("/json/Segments");
            if (segRulesNode == null)
            {
                throw new ArchiveException(1044, "Invalid schema.");
            }

            subqNode = segRulesNode.U();
            while (subqNode != null)
            {
                // ParseSegment returns null for a node whose T() value is null, and that ends the
                // segment scan at that point.
                Segment segmentDef = ParseSegment(subqNode, qMap);
                if (segmentDef == null)
                {
                    break;
                }
                SystemUtils.SyncSet(dict, segmentDef.GetName(), segmentDef);

                subqNode = subqNode.n();
            }

            return dict;
        }

        /// <summary>
        /// The qualifier name comes from the node's T() value. Each child then adds one key and one
        /// value together, which keeps the two lists the same length; Qualifier.GetLookup relies on
        /// that when it pairs them by index.
        /// </summary>
        private static Qualifier ParseQualifier(JsonNode2 qualifierNode)
        {
            Qualifier qualRule = new Qualifier();

            JsonNode2 n = qualifierNode;
            qualRule.SetName(n.T());

            n = n.U();
            while (n != null)
            {
                qualRule.AddKey(n.T());
                qualRule.AddValue(n.le());

                n = n.n();
            }

            return qualRule;
        }

        /// <summary>
        /// Recognises the desc, elements and syntax rules and ignores everything else. It returns
        /// null only when the node has no T() value.
        /// </summary>
        private static Segment ParseSegment(JsonNode2 segmentNode, Hashtable qDict)
        {
            String namecode = segmentNode.T();

            if (namecode == null)
            {
                return null;
            }

            Segment segmentDef = new Segment(namecode);

            JsonNode2 segmentRulesNode = segmentNode.U();
            while (segmentRulesNode != null)
            {
                String ruleName = EdiHelpers.ToLowerInvariant(segmentRulesNode.T());
                if (ruleName.Equals("desc"))
                {
                    segmentDef.SetDescription(segmentRulesNode.le());
                }
                else if (ruleName.Equals("elements"))
                {
                    JsonNode2 elementsNode = segmentRulesNode.U();
                    while (elementsNode != null)
                    {
                        // GetIsDirectory returns the current element count, so each element's
                        // position is its 0-based index. An unnamed third element of segment N1 is
                        // named from N1 and position 3.
                        SchemaLoop elemRule = ParseElement(elementsNode, qDict, namecode, segmentDef.GetIsDirectory());
                        if (elemRule == null)
                        {
                            break;
                        }

                        segmentDef.AddElement(elemRule);

                        elementsNode = elementsNode.n();
                    }
                }
                else if (ruleName.Equals("syntax"))
                {
                    segmentDef.SetSyntax(ParseSyntax(segmentRulesNode, namecode));
                }

                segmentRulesNode = segmentRulesNode.n();
            }

            return segmentDef;
        }

        /// <summary>
        /// Walks the n() chain starting at the given node and adds one Element for every node. An
        /// empty chain (a null start) gives an empty list.
        /// </summary>
        private static ItemList ParseTransactionSets(JsonNode2 subSetNode)
        {
            ItemList ts = new ItemList();

            JsonNode2 subSetListNode = subSetNode;
            JsonNode2 transNode = subSetListNode;
            while (transNode != null)
            {
                Element transactionSetRule = ParseTransactionSet(transNode);

                ts.Add(transactionSetRule);

                transNode = transNode.n();
            }

            return ts;
        }

        /// <summary>
        /// Starts from the Element defaults (min 1, max 1, not a choice) and applies the rules in
        /// order. Both loop and choice rules recurse through ParseLoop, so nesting depth follows
        /// the document. Syntax is applied after the loop so that the final id is the prefix,
        /// wherever the syntax rule appears.
        /// </summary>
        private static Element ParseTransactionSet(JsonNode2 transactionSetNode)
        {
            Element transactionSetRule = new Element();

            JsonNode2 transSetRulesNode = transactionSetNode.U();
            JsonNode2 syntaxNode = null;
            while (transSetRulesNode != null)
            {
                String ruleName = EdiHelpers.ToLowerInvariant(transSetRulesNode.T());
                String ruleValue = transSetRulesNode.le();

                if (ruleName.Equals("id"))
                {
                    transactionSetRule.SetId(ruleValue);
                }
                else if (ruleName.Equals("min"))
                {
                    int minInt = EdiHelpers.ParseInt(ruleValue);
                    transactionSetRule.SetMinOccurs(minInt);
                }
                else if (ruleName.Equals("max"))
                {
                    // Quotes are stripped before the value is checked. "unbounded" becomes 999999,
                    // a number like "5" stays 5, and "0" or "-3" becomes 1, so the maximum is
                    // always at least 1.
                    String maxStr = ruleValue.Replace("\"", "");
                    if (StringHelper.sj(maxStr, "unbounded"))
                    {
                        transactionSetRule.SetMaxOccurs(999999);
                    }
                    else
                    {
                        int maxInt = EdiHelpers.ParseInt(maxStr);
                        transactionSetRule.SetMaxOccurs((maxInt <= 0) ? 1 : maxInt);
                    }
                }
                else if (ruleName.Equals("syntax"))
                {
                    syntaxNode = transSetRulesNode;
                }
                else if (ruleName.Equals("loop"))
                {
                    ParseLoop(transSetRulesNode, transactionSetRule);
                }
                else if (ruleName.Equals("choice"))
                {
                    // Marks the rule as a choice. AddNode then builds an AnySegmentGroup instead
                    // of a LoopElement for it, as long as the rule has children.
                    transactionSetRule.SetChoice(true);
                    ParseLoop(transSetRulesNode, transactionSetRule);
                }

                transSetRulesNode = transSetRulesNode.n();
            }

            if (syntaxNode != null)
            {
                transactionSetRule.SetSyntaxItems(ParseSyntax(syntaxNode, transactionSetRule.GetText()));
            }

            return transactionSetRule;
        }

        /// <summary>
        /// Every entry under the loop node becomes a child Element of the parent rule, parsed with
        /// the same ParseTransactionSet, which allows loops inside loops.
        /// </summary>
        private static void ParseLoop(JsonNode2 subLoopListNode, Element parentTransactionSetRule)
        {
            JsonNode2 transactionSetNode = subLoopListNode.U();
            while (transactionSetNode != null)
            {
                Element subTransactionSetRule = ParseTransactionSet(transactionSetNode);
                if (subTransactionSetRule == null)
                {
                    break;
                }
                parentTransactionSetRule.AddChild(subTransactionSetRule);

                transactionSetNode = transactionSetNode.n();
            }
        }

        /// <summary>
        /// Checks for the key without a lock, loads on a miss, and holds the lock only for the
        /// insert. Every schema loaded from the same path receives the same Hashtable instance.
        /// </summary>
        private static Hashtable GetCachedDictionary(String path)
        {
            Hashtable dict;

            if (DictionaryCache.ContainsKey(path))
            {
                dict = (Hashtable) SystemUtils.SyncGet(DictionaryCache, path);
            }
            else
            {
                dict = LoadDictionary(path);

                lock (DictionaryCache)
                {
                    SystemUtils.SyncSet(DictionaryCache, path, dict);
                }
            }

            return dict;
        }

        /// <summary>
        /// Keeps only statements that ParseSyntaxRule accepts and whose q() result is positive; all
        /// other statements are dropped.
        /// </summary>
        private static ItemList ParseSyntax(JsonNode2 syntaxNode, string firstCompName)
        {
            ItemList syntax = new ItemList();

            JsonNode2 rule = syntaxNode.U();
            while (rule != null)
            {
                Component syntaxStmt = ParseSyntaxRule(rule, firstCompName);
                if (syntaxStmt != null && syntaxStmt.q() > 0)
                {
                    syntax.Add(syntaxStmt);
                }

                rule = rule.n();
            }

            return syntax;
        }

        /// <summary>
        /// A rule string is one operator letter followed by two-character position codes, so its
        /// length must be odd and at least 3. For "P0203" with prefix N1, the operator is 2 and two
        /// entries are added: N1 plus the yN result for positions 1–3, and N1 plus the result for
        /// positions 3–5. A string of length 4 or 1 returns null.
        /// </summary>
        private static Component ParseSyntaxRule(JsonNode2 syntaxLogicalExpr, string firstCompName)
        {
            String syntaxLogicalStr = syntaxLogicalExpr.le();

            if (syntaxLogicalStr == null || syntaxLogicalStr.Length < 3 ||
                (syntaxLogicalStr.Length % 2) == 0)
            {
                return null;
            }

            Component syntaxStmt = new Component();
            syntaxStmt.bQk(ToSyntaxOperator(syntaxLogicalStr[0]));

            for (int i = 1; i < syntaxLogicalStr.Length; i += 2)
            {
                syntaxStmt.bQL(firstCompName + StringHelper.yN(syntaxLogicalStr, i, i + 2));
            }

            return syntaxStmt;
        }

        /// <summary>
        /// Letters are matched case-sensitively. A lowercase or unknown letter gives 0, and the
        /// statement is still built with that operator.
        /// </summary>
        private static int ToSyntaxOperator(char logical)
        {
            int op;

            switch (logical)
            {
                case 'E':
                    op = 1;
                    break;
                case 'P':
                    op = 2;
                    break;
                case 'R':
                    op = 3;
                    break;
                case 'O':
                    op = 4;
                    break;
                case 'C':
                    op = 5;
                    break;
                case 'L':
                    op = 6;
                    break;
                case 'F':
                    op = 7;
                    break;
                default:
                    op = 0;
                    break;
            }

            return op;
        }

        /// <summary>
        /// An explicit title is kept, with '#' turned into '_'. Otherwise the name is the segment
        /// name concatenated with level+1; for example, N1 at level 0 gives
        /// ConcatTwoDigitNumber("N1", 1).
        /// </summary>
        private static string BuildElementName(SchemaLoop elem, string namecode, int segmentLevel)
        {
            string name;

            if (!EdiHelpers.IsEmpty(elem.GetTitle()))
            {
                name = NormalizeName(elem.GetTitle());
            }
            else
            {
                name = EdiHelpers.ConcatTwoDigitNumber(namecode, segmentLevel + 1);
            }

            return name;
        }

        private static string BuildElementCode(SchemaLoop elem)
        {
            string code;

            if (!EdiHelpers.IsEmpty(elem.GetTag()))
            {
                code = NormalizeName(elem.GetTag());
            }
            else
            {
                code = "";
            }

            return code;
        }

        /// <summary>
        /// Only '#' is replaced, so "A#B" becomes "A_B" and every other character is kept.
        /// </summary>
        private static string NormalizeName(string namecode)
        {
            string resultNamecode = namecode.Replace('#', '_');

            return resultNamecode;
        }

        /// <summary>
        /// Read on each ParseSchema call, so changing it affects only loads that start afterwards.
        /// </summary>
        public static bool UseCache = false;

        /// <summary>
        /// Process-wide map from dictionary path to segment table. Entries are removed only by
        /// ClearCache.
        /// </summary>
        private static Hashtable DictionaryCache = new Hashtable();
    }

    /// <summary>
    /// Holds a qualifier as parallel key and value lists. GetLookup builds the key-to-value map on
    /// its first call and keeps returning that same map, so pairs added after the first call are
    /// not reflected in it.
    /// </summary>
    internal sealed class Qualifier : BaseComponent
    {
        public string GetName()
        {
            string result = name;
            return result;
        }

        public void SetName(string name)
        {
            this.name = name;
        }

        public void AddValue(string value)
        {
            values.Add(value);
        }

        public void AddKey(string att)
        {
            keys.Add(att);
        }

        public int GetKeyCount()
        {
            int result = keys.Count;
            return result;
        }

        /// <summary>
        /// Returns the internal list object itself, so a caller that changes it changes this
        /// qualifier.
        /// </summary>
        public ItemList GetKeys()
        {
            ItemList result = keys;
            return result;
        }

        /// <summary>
        /// Iterates GetKeyCount() times, so values must hold at least as many entries as keys;
        /// ParseQualifier guarantees this by adding them in pairs.
        /// </summary>
        public Hashtable GetLookup()
        {
            if (this.lookup != null)
            {
                return this.lookup;
            }

            Hashtable dict = new Hashtable();

            int count = GetKeyCount();
            for (int i = 0; i < count; i++)
            {
                SystemUtils.SyncSet(dict, keys[i], values[i]);
            }

            this.lookup = dict;

            return this.lookup;
        }

        private string name = "";
        private ItemList keys = new ItemList();
        private ItemList values = new ItemList();
        private Hashtable lookup = null;
    }

    /// <summary>
    /// Converts a parsed EdiSchema into an EdiReader node tree. keyTable lives as long as the
    /// builder and is passed to every NextUniqueKey call made by this instance.
    /// </summary>
    internal sealed class SchemaBuilder2 : BaseComponent
    {
        /// <summary>
        /// Loads the schema first, sets the format marker, tag and version on the reader, then
        /// names it and attaches every transaction set as a top-level child.
        /// </summary>
        public EdiReader Build(String journalFile, StreamWrapper reader, string altJournalText)
        {
            EdiSchema journal = SchemaReader.LoadSchema(journalFile, reader, altJournalText);

            EdiReader dmd = new EdiReader();
            dmd.T("JSON");
            dmd.SetTag(journal.GetName());
            dmd.d(journal.GetVersion());

            // The name is assembled only after the three setters above have run, from three
            // getters joined by underscores.
            string name = dmd.GetPath() + "_" + dmd.g() + "_" + dmd.r();
            dmd.SetName(name);

            AddTransactionSets(dmd, journal);

            return dmd;
        }

        /// <summary>
        /// Visits every top-level rule, counting GetIsDirectory() on the EdiSchema. A null entry
        /// stops the build with error 1044.
        /// </summary>
        private void AddTransactionSets(SchemaNode2 dmdTransactionSetsNode, EdiSchema journal)
        {
            for (int setIdx = 0; setIdx < journal.GetIsDirectory(); setIdx++)
            {
                Element transactionSetRule = journal.GetSegment(setIdx);
                if (transactionSetRule == null)
                {
                    throw new ArchiveException(1044, "Cannot find schema.");
                }
                AddNode(dmdTransactionSetsNode, journal, transactionSetRule);
            }
        }

        /// <summary>
        /// Recursive step. A rule with children becomes a group node and its children are added to
        /// that group. A rule without children is a segment reference: its id must match a
        /// dictionary segment, or a validation error is thrown. A rule's own syntax list takes
        /// precedence over the segment's syntax whenever it is non-empty.
        /// </summary>
        private void AddNode(SchemaNode2 dmdParentNode, EdiSchema journal, Element transactionSetRule)
        {
            if (transactionSetRule.HasChildren())
            {
                SchemaNode2 dmdNode = null;
                if (!transactionSetRule.IsChoice())
                {
                    dmdNode = new LoopElement();
                }
                else
                {
                    dmdNode = new AnySegmentGroup();
                }
                // The group is attached to its parent before its children are built, so the tree
                // is assembled top-down.
                dmdParentNode.AddChild(dmdNode);

                string name = transactionSetRule.GetText();
                if (!EdiHelpers.IsEmpty(name))
                {
                    dmdNode.SetName(name);
                }

                // Element.GetIsDirectory returns maxOccurs, so these two lines copy max and then
                // min; an unbounded loop arrives here as 999999.
                dmdNode.SetMaxOccurs(transactionSetRule.GetIsDirectory());
                dmdNode.SetMinOccurs(transactionSetRule.GetMinOccurs());

                ItemList transactionSetChildRules = transactionSetRule.GetChildren();
                for (int childIdx = 0; childIdx < transactionSetChildRules.Count; childIdx++)
                {
                    Element childTransactionSetRule = (Element) (transactionSetChildRules[childIdx]);
                    AddNode(dmdNode, journal, childTransactionSetRule);
                }
            }
            else
            {
                EdiNodeValue dmdSegNode = new EdiNodeValue();
                dmdParentNode.AddChild(dmdSegNode);
                dmdSegNode.U(transactionSetRule.GetText());
                dmdSegNode.SetMinOccurs(transactionSetRule.GetMinOccurs());
                dmdSegNode.SetMaxOccurs(transactionSetRule.GetIsDirectory());
                // The same segment id used at several places in the tree is given distinct names
                // through the shared keyTable.
                dmdSegNode.SetName(EdiHelpers.NextUniqueKey(keyTable, transactionSetRule.GetText(), false));

                Segment segmentDef = journal.FindDefinition(transactionSetRule.GetText());
                if (segmentDef == null)
                {
                    throw EdiHelpers.ValidationError("Could not find segment " + transactionSetRule.GetText());
                }
                this.AddElements(dmdSegNode, segmentDef);

                dmdSegNode.SetTag(segmentDef.GetDescription());

                // GetSyntaxItemCount is 0 when no syntax rule was parsed, because the default list
                // is empty; the segment's own syntax is then used instead.
                if (transactionSetRule.GetSyntaxItemCount() > 0)
                {
                    dmdSegNode.s(transactionSetRule.GetSyntaxItems());
                }
                else
                {
                    dmdSegNode.s(segmentDef.GetSyntax());
                }
            }
        }

        /// <summary>
        /// For each element of the segment definition, GetLevel() nodes are emitted: a composite
        /// when the element has components, otherwise a simple node. A level of 3 adds three
        /// identical nodes and a level of 0 adds none.
        /// </summary>
        private void AddElements(EdiNodeValue dmdSegNode, Segment segmentDef)
        {
            SchemaNode3 dmdElem = null;

            for (int elemIdx = 0; elemIdx < segmentDef.GetIsDirectory(); elemIdx++)
            {
                SchemaLoop componentElem = segmentDef.GetElement(elemIdx);

                for (int subCompIdx = 0; subCompIdx < componentElem.GetLevel(); subCompIdx++)
                {
                    if (componentElem.HasChildren())
                    {
                        dmdElem = CreateComposite(componentElem);
                    }
                    else
                    {
                        dmdElem = CreateSimpleNode(componentElem);
                    }

                    dmdSegNode.I(dmdElem);
                }
            }
        }

        /// <summary>
        /// Builds children first, recursing for nested composites and repeating each child
        /// GetLevel() times, then copies the element's own fields. A required element gets a
        /// minimum of 1, otherwise 0.
        /// </summary>
        private CompositeSchemaNode CreateComposite(SchemaLoop componentElem)
        {
            CompositeSchemaNode dmdComposite = new CompositeSchemaNode();

            for (int subCompIdx = 0; subCompIdx < componentElem.GetChildCount(); subCompIdx++)
            {
                SchemaLoop subComponentElem = componentElem.GetChild(subCompIdx);

                for (int subSubCompIdx = 0; subSubCompIdx < subComponentElem.GetLevel(); subSubCompIdx++)
                {
                    if (subComponentElem.HasChildren())
                    {
                        dmdComposite.AddChild(CreateComposite(subComponentElem));
                    }
                    else
                    {
                        dmdComposite.AddChild(CreateSimpleNode(subComponentElem));
                    }
                }
            }

            dmdComposite.SetName(componentElem.GetTitle());
            dmdComposite.SetValue(componentElem.GetTag());
            dmdComposite.SetDescription(componentElem.IsEnabled());
            dmdComposite.SetMinOccurs(ToRequiredFlag(componentElem.IsRequired()));
            dmdComposite.SetMaxOccurs(componentElem.GetOccurrences());
            dmdComposite.SetParts(componentElem.GetValueList());

            return dmdComposite;
        }

        /// <summary>
        /// Copies the element's fields onto a new simple node. When qualifiers are attached, only
        /// the first one supplies the ordered key list and the key-to-value lookup.
        /// </summary>
        private SimpleNode CreateSimpleNode(SchemaLoop element)
        {
            SimpleNode dmdDataElem = new SimpleNode();
            dmdDataElem.SetName(element.GetTitle());
            ((SchemaNode3) dmdDataElem).SetValue(element.GetTag());
            ((SchemaNode3) dmdDataElem).SetDescription(element.IsEnabled());
            dmdDataElem.W(element.GetMinCount());
            dmdDataElem.SetMaxOccurs(element.GetMaxCount());
            dmdDataElem.m(EdiHelpers.GetFieldTypeCode(element.GetText()));
            ((SchemaNode3) dmdDataElem).SetMinOccurs(ToRequiredFlag(element.IsRequired()));
            ((SchemaNode3) dmdDataElem).SetMaxOccurs(element.GetOccurrences());

            if (element.GetElementCount() > 0)
            {
                Qualifier qualifierRule = element.GetElement(0);
                dmdDataElem.E(qualifierRule.GetKeys());
                dmdDataElem.B(qualifierRule.GetLookup());
            }

            return dmdDataElem;
        }

        /// <summary>
        /// Turns the required flag into the minimum-occurrence value used by both node builders:
        /// true gives 1, false gives 0.
        /// </summary>
        private int ToRequiredFlag(bool required)
        {
            int dmdRequired;

            if (required)
            {
                dmdRequired = 1;
            }
            else
            {
                dmdRequired = 0;
            }

            return dmdRequired;
        }

        private Hashtable keyTable = new Hashtable();
    }

    /// <summary>
    /// One dictionary segment: a name fixed at construction, a description, ordered element rules,
    /// and a syntax list that SetSyntax replaces as a whole.
    /// </summary>
    internal sealed class Segment : BaseComponent
    {
        private string name = "";
        private string description = "";
        private ItemList elements = new ItemList();
        private ItemList syntax = new ItemList();

        public Segment()
        {
        }

        public Segment(string namecode)
        {
            this.name = namecode;
        }

        public string GetName()
        {
            string result = this.name;
            return result;
        }

        public string GetDescription()
        {
            string result = this.description;
            return result;
        }

        public void SetDescription(string desc)
        {
            this.description = desc;
        }

        /// <summary>
        /// Returns the element count. ParseSegment uses it as the next element's position, and
        /// AddElements uses it as its loop bound.
        /// </summary>
        public int GetIsDirectory()
        {
            int result = elements.Count;
            return result;
        }
        public SchemaLoop GetElement(int param)
        {
            SchemaLoop result = (SchemaLoop) elements[param];
            return result;
        }
        public void AddElement(SchemaLoop eRule)
        {
            elements.Add(eRule);
        }
        public void SetSyntax(ItemList syntaxStmts)
        {
            syntax = syntaxStmts;
        }
        public ItemList GetSyntax()
        {
            ItemList result = syntax;
            return result;
        }
    }

    /// <summary>
    /// One transaction-set rule. It defaults to exactly one occurrence and no choice; GetText
    /// returns the id, GetIsDirectory returns maxOccurs, and children hold nested rules.
    /// </summary>
    internal sealed class Element : BaseComponent
    {
        private int minOccurs;
        private int maxOccurs;
        private bool isChoice;

        private string id = "";
        private ItemList children = new ItemList();
        private ItemList syntaxItems = new ItemList();

        public Element()
        {
            minOccurs = 1;
            this.maxOccurs = 1;
            isChoice = false;
        }

        public string GetText()
        {
            string result = id;
            return result;
        }

        public void SetId(String name)
        {
            id = name;
        }

        public int GetMinOccurs()
        {
            int result = minOccurs;
            return result;
        }

        public void SetMinOccurs(int param)
        {
            minOccurs = param;
        }

        public int GetIsDirectory()
        {
            int result = this.maxOccurs;
            return result;
        }

        public void SetMaxOccurs(int param)
        {
            this.maxOccurs = param;
        }

        public bool IsChoice()
        {
            bool result = isChoice;
            return result;
        }

        public void SetChoice(bool param)
        {
            isChoice = param;
        }

        public ItemList GetChildren()
        {
            ItemList result = children;
            return result;
        }

        public void AddChild(Element param)
        {
            children.Add(param);
        }

        public bool HasChildren()
        {
            bool result = children.Count > 0;
            return result;
        }

        /// <summary>
        /// Replaces the whole list. Until this is called, the list is empty and GetSyntaxItemCount
        /// returns 0.
        /// </summary>
        public void SetSyntaxItems(ItemList rules)
        {
            syntaxItems = rules;
        }

        public ItemList GetSyntaxItems()
        {
            ItemList result = syntaxItems;
            return result;
        }

        public int GetSyntaxItemCount()
        {
            int result = syntaxItems.Count;
            return result;
        }
    }

    /// <summary>
    /// Passes reads through to the wrapped stream and copies every byte actually read to the tracer
    /// under tracePath. With a null tracer it is a plain pass-through. The tracer itself is never
    /// closed here.
    /// </summary>
    internal sealed class TeeStream : StreamWrapper
    {
        public TeeStream(StreamWrapper reader, FileLogger tracer, String tpath)
            :
            this(reader, tracer, tpath, null, true)
        {
        }

        public TeeStream(StreamWrapper reader, FileLogger tracer, String tpath, String alt, bool autoClose)
        {
            source = reader;
            this.tracer = tracer;
            // A null trace path is stored as "", so the tracer never receives null as a path.
            if (tpath == null)
            {
                tpath = "";
            }
            tracePath = tpath;
            this.autoClose = autoClose;

            // The alt text is written once, at construction and before any read, and only when a
            // tracer exists and the text is non-empty.
            if (this.tracer != null && alt != null && alt.Length > 0)
            {
                this.tracer.WriteString(tracePath, alt);
            }
        }

        public override int RemainingLength()
        {
            int result = source.RemainingLength();
            return result;
        }

        /// <summary>
        /// The end marker -1 is not traced. Other values are masked to one byte in a reused buffer,
        /// so a read of 0x41 writes the single byte 0x41.
        /// </summary>
        public override int ReadNextByte()
        {
            int result = source.ReadNextByte();

            if (result != -1)
            {
                singleByte[0] = (byte) (result & 0xFF);
                if (tracer != null)
                {
                    tracer.WriteRange(tracePath, singleByte, 0, 1);
                }
            }

            return result;
        }

        /// <summary>
        /// Only the count the source actually returned is traced, starting at the caller's offset.
        /// A return of 0 or less writes nothing.
        /// </summary>
        public override int ReadInto(byte[] dst, int offset, int len)
        {
            len = source.ReadInto(dst, offset, len);
            if (len > 0 && tracer != null)
            {
                tracer.WriteRange(tracePath, dst, offset, len);
            }

            return len;
        }

        /// <summary>
        /// A wrapped TeeStream is closed even when autoClose is false, so closing the outer tracer
        /// also closes the one inside. IOExceptions while closing are ignored.
        /// </summary>
        public override void CloseStream()
        {
            if (autoClose || source is TeeStream)
            {
                try
                {
                    source.CloseStream();
                }
                catch (System.IO.IOException ex)
                {
                }
            }
        }

        private string tracePath = "";

        private FileLogger tracer = null;

        private StreamWrapper source = null;

        private bool autoClose = true;

        private byte[] singleByte = new byte[1];
    }

    /// <summary>
    /// Like TeeStream, but copies every byte read into a second StreamWrapper. On close, the target
    /// is always flushed and closed, whatever autoClose says.
    /// </summary>
    internal sealed class ForwardingStream : StreamWrapper
    {
        private StreamWrapper target = null;
        private StreamWrapper source = null;
        private bool autoClose = true;

        public ForwardingStream(StreamWrapper reader, StreamWrapper writer, bool autoClose)
        {
            source = reader;
            target = writer;
            this.autoClose = autoClose;
        }

        public override int RemainingLength()
        {
            int result = source.RemainingLength();
            return result;
        }

        public override int ReadNextByte()
        {
            int result = source.ReadNextByte();
            if (result != -1)
            {
                // Forwards the byte value as an int in the range 0–255; the end marker is never
                // written.
                target.Write(result);
            }

            return result;
        }

        public override int ReadInto(byte[] dst, int offset, int len)
        {
            len = source.ReadInto(dst, offset, len);
            if (len > 0)
            {
                target.WriteRange(dst, offset, len);
            }
            return len;
        }

        /// <summary>
        /// Closes the source first, then flushes the target before closing it so buffered bytes are
        /// written out. Each step swallows its own errors, so a failure in one step does not skip
        /// the later ones.
        /// </summary>
        public override void CloseStream()
        {
            if (autoClose || source is TeeStream)
            {
                try
                {
                    source.CloseStream();
                }
                catch (System.IO.IOException ex)
                {
                }
            }

            try
            {
                target.FlushStream();
            }
            catch (System.IO.IOException ex)
            {
            }
            catch (System.ObjectDisposedException ex)
            {
            }

            try
            {
                target.CloseStream();
            }
            catch (System.IO.IOException ex)
            {
            }
        }
    }

    /// <summary>
    /// Schema node for a loop. Its display tag is taken from the first entry that exists (element 0
    /// when IsLoopAt(0) holds, otherwise the first child), and it is "" for an empty loop.
    /// </summary>
    internal sealed class LoopElement : SchemaNode2
    {
        public LoopElement()
        {
            this.Reset(2);
        }

        public override string DisplayTag()
        {
            string result;

            if (this.IsLoopAt(0))
            {
                result = GetElement(0).DisplayTag();
            }
            else
            {
                if (GetChildCount() > 0)
                {
                    result = this.GetChild(0).DisplayTag();
                }
                else
                {
                    result = "";
                }
            }

            return result;
        }

        public override string ToString()
        {
            // A loop tagged N1 with min 0 and max 200 prints as "{ N1[0,200] }".
            string result = "{ " + DisplayTag() + "[" + GetMinOccurs() + "," + GetMaxOccurs() + "] }";
            return result;
        }

        /// <summary>
        /// Emits a "loop" node carrying name, minOccurs and maxOccurs attributes, then writes the
        /// children into that node.
        /// </summary>
        public override ElementDefinition ToElement()
        {
            ItemList attributes = new ItemList();
            attributes.Add(NodeFactory.CreateAttribute("name", this.GetName()));
            attributes.Add(NodeFactory.CreateIntAttribute("minOccurs", GetMinOccurs()));
            attributes.Add(NodeFactory.CreateIntAttribute("maxOccurs", GetMaxOccurs()));

            ElementDefinition node = NodeFactory.CreateNode("loop", attributes, "");
            WriteChildren(node);

            ElementDefinition childNodes = node;
            return childNodes;
        }
    }
}
