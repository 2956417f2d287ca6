/*
 * Parses a JSON metadata listing of entity definitions, with their attributes and their
 * one-to-many, many-to-many and many-to-one relationships, driven by structure-start, value and
 * structure-end callbacks from JsonStreamReader. MetadataJsonHandler keeps a path tracker and a
 * parse state, chosen by checking the tracker against a root path and four paths derived from it.
 * It fills at most one entity, one attribute record and one relationship at a time, and on each
 * closing object hands the finished object to an ITableSink or puts it into an EntityMap,
 * depending on the direct and streamed modes. Sink failures are parked and rethrown on the next
 * ReadChunk or ThrowIfParseError call, and callers set the maps, sink and modes, call
 * StartReading, then feed text through ReadChunk. MetadataTableProvider is a sink that builds the
 * entity query, runs it through the handler in direct mode and writes each accepted entity's table
 * properties into its execution context.
 */
using System;


namespace DataProvider.Metadata {

    /// <summary>
    /// Per-parse state survives across callbacks: each in-progress object is created at a structure
    /// start and cleared once OnStructureEnd has handed it on, so state must not be shared between
    /// two concurrent parses on one instance.
    /// </summary>
    internal class MetadataJsonHandler : JsonHandlerBase, IJsonCallbacks {
        /// <summary>
        /// Set by detectIfEntityOrRelationship; it decides which object OnStructureStart creates
        /// and which object OnStructureEnd copies buffered values into.
        /// </summary>
        internal enum ParseState
        {
            None = 0, Entity = 1, Attribute = 2, Relationship = 3
        };

        /// <summary>
        /// Receives finished entities, keyed by lowercased SchemaName, only when bStreamed is false
        /// and direct mode with a sink is not in use; it may be null otherwise, as
        /// MetadataTableProvider passes it.
        /// </summary>
        public EntityMap Output;
        /// <summary>
        /// Shares buffer with this handler; its b checks against requestToUri and the four derived
        /// URIs drive every state and finish decision in this class.
        /// </summary>
        JsonPathTracker staxStyleFieldName;
        EntityDefinition currentEntity = null;
        AttributeRecord currentEntityAttribute = null;
        RelationshipDefinition currentEntityRelationShip = null;
        ColumnMap<string, string> dColumnNameMap;
        protected internal JsonStreamReader jsonReader = null;
        string requestToUri = null;
        /// <summary>
        /// Holds the last value from OnValue, read by OnStructureEnd and cleared at each structure
        /// start, so a name with no value after the last start yields null.
        /// </summary>
        string bufferedField = null;
        /// <summary>
        /// Latches true the first time the tracker's b check against requestToUri holds in
        /// OnStructureStart and is never reset; until then no parse state is chosen and no object
        /// is created.
        /// </summary>
        bool bList = false;
        ExecutionContext m_oXDAV;
        ConnectionSettings oProv = null;
        protected internal ITableSink tableSink = null;
        ColumnMap<string, string> dTableNameMap;
        /// <summary>
        /// Holds the first failure thrown by the sink; once set, every callback returns at once,
        /// and it is never cleared, so each later ReadChunk or ThrowIfParseError throws again.
        /// </summary>
        Exception exceptionToThrow = null;
        protected internal CharBuffer buffer = new CharBuffer(2, 1);
        bool isProcessingEntityOrRelationship = false;
        bool bEndObject = false;
        bool arraySegmentsPresent = false;
        bool bRequestForSchemaInfo = false;
        ParseState parseState = ParseState.None;
        /// <summary>
        /// True by default: attributes and relationships then go to the sink rather than into the
        /// current entity.
        /// </summary>
        bool bStreamed = true;
        /// <summary>
        /// Set only by SetEntitySetIndex; when true, every finished entity adds a schema-name to
        /// entity-set-name pair to dTableNameMap.
        /// </summary>
        bool doNeedTableMapping = false;
        /// <summary>
        /// Direct mode: finished entities go to tableSink.EmitTable, and ChangeTrackingEnabled and
        /// label values are captured into the entity.
        /// </summary>
        bool serviceTableDefinitions = false;

        public MetadataJsonHandler(ExecutionContext oXDAV, EntityMap output)
        {
            this.Output = output;
            this.m_oXDAV = oXDAV;
            // The cast throws InvalidCastException if the context's connection entry is of another
            // type.
            oProv = (ConnectionSettings)m_oXDAV.RG("connection");
            this.staxStyleFieldName = new JsonPathTracker(buffer);
        }

        /// <summary>
        /// Must run before ReadChunk, which uses jsonReader; the uri is the path of the entity
        /// list, for example "/json/value", and the four child paths are derived from it.
        /// </summary>
        public void StartReading(string uri)
        {
            this.jsonReader = new JsonStreamReader(this);
            setDefaultOptions();
            this.requestToUri = uri;
            setURLForMetadata(uri);
        }

        private void setURLForMetadata(String requestToUri)
        {
            // One trailing slash is dropped before appending, so "/json/value/" and "/json/value"
            // both give "/json/value/Attributes", "/json/value/OneToManyRelationships" and so on.
            bool endsWithSlash = requestToUri.LastIndexOf("/") == (requestToUri.Length - 1);
            if (endsWithSlash)
            {
                requestToUri = StringUtil2.V(requestToUri, 0, (requestToUri.Length - 1));
            }
            entityAttributeRelationshipUri = requestToUri + "/Attributes";
            entityOneToManyRelationshipsUri = requestToUri + "/OneToManyRelationships";
            entityManyToManyRelationshipsUri = requestToUri + "/ManyToManyRelationships";
            entityManyToOneRelationshipsUri = requestToUri + "/ManyToOneRelationships";
        }


        /// <summary>
        /// These are static, so each StartReading call replaces them for every handler instance,
        /// not only the one that called it.
        /// </summary>
        static string entityAttributeRelationshipUri = null;
        static string entityOneToManyRelationshipsUri = null;
        static string entityManyToManyRelationshipsUri = null;
        static string entityManyToOneRelationshipsUri = null;

        private void setDefaultOptions()
        {
            this.jsonReader.J(false);
            this.jsonReader.m("CacheContent=False");
            this.jsonReader.m("TrackNameStackIndexes=True");
            this.jsonReader.m("Charset=utf-8");
            this.jsonReader.m("InputFormat=0");
            this.jsonReader.m("FireEventsOnBrackets=True");
        }

        /// <summary>
        /// Reads the record by lowercased key, since AttributeRecord lowercases on both store and
        /// lookup, so the mixed-case names used here match what OnStructureEnd stored. Any
        /// exception while building yields null, and both callers pass that result on without a
        /// check.
        /// </summary>
        private AttributeDefinition processAttributeRecord(AttributeRecord attrRecord)
        {
            AttributeDefinition field;

            try
            {
                MetadataHelpers.AttributeType dataType = MetadataHelpers.ParseAttributeType(attrRecord.GetValue("attributetype"));

                bool bIsPrimaryKey = false;
                bool bReadable = true;
                bool bWriteable = !StringUtil.My(attrRecord.GetValue("isvalidforupdate"), true);
                bool bRequired = StringUtil.My(attrRecord.GetValue("required"), false);
                bReadable = StringUtil.Mx(attrRecord.GetValue("isvalidforread"), bReadable);

                bool bRecordIsOfTypeLookup = (!StringUtil.Xp(attrRecord.GetValue("SourceType"))) && (StringUtil.Mh(attrRecord.GetValue("SourceType"), "1") || StringUtil.Mh(attrRecord.GetValue("SourceType"), "2"));

                // The primary-key test compares ColumnName with the entity's m, which
                // OnStructureEnd fills from PrimaryIdAttribute; currentEntity must already exist,
                // or this throws and the method returns null.
                bool bIsPrimaryColumn = StringUtil.Mh(attrRecord.GetValue("ColumnName"), this.currentEntity.m);

                if (bIsPrimaryColumn)
                {
                    bIsPrimaryKey = true;
                }
                // When an attribute is not readable but counts as writeable, writeability is
                // recomputed from isvalidforcreate, overriding the value derived from
                // isvalidforupdate.
                if (!bReadable && bWriteable)
                {
                    bWriteable = !StringUtil.My(attrRecord.GetValue("isvalidforcreate"), true);
                }

                // Flags pack as bits: 1 key, 2 required, 4 writeable, 8 lookup, 16 readable; for
                // example, a readable, writeable, non-required primary key gives 1+4+16 = 21.
                field = new AttributeDefinition(MetadataHelpers.BuildColumnFlags(bIsPrimaryKey, bRequired, bWriteable, bRecordIsOfTypeLookup, bReadable));

                field.q = dataType;
                field.eab = attrRecord.GetValue("ColumnName");


                // A missing Description falls back to a fixed text instead of null.
                if (null == attrRecord.GetValue("Description"))
                {
                    field.eac = "This field is dynamic and maps to the column with the same name.";
                }
                else
                {
                    field.eac = attrRecord.GetValue("Description");
                }

                // The column takes the owning entity's v, the value filled from SchemaName.
                field.h = this.currentEntity.v;

                field.T = StringUtil.MN(attrRecord.GetValue("ColumnSize"), -1);

                field.Q = attrRecord.GetValue("displayname");
                // pluralablename was seeded from the entity's EntitySetName value (K) when the
                // record was created in OnStructureStart, unless a mapped column later overwrote
                // it.
                field.S = attrRecord.GetValue("pluralablename");
                attrRecord = null;

            }
            catch (Exception)
            {
                field = null;
            }
            return field;
        }

        public void OnStructureStart(string functionCall)
        {
            // After a parked sink failure, all further structure events are ignored.
            if (exceptionToThrow != null)
            {
                return;
            }
            this.isProcessingEntityOrRelationship = false;
            this.arraySegmentsPresent = false;
            // The state is chosen from the tracker before this token reaches it, so it reflects
            // the enclosing path, not the new token.
            detectIfEntityOrRelationship();

            if (functionCall.Equals("{"))
            {
                this.isProcessingEntityOrRelationship = true;
            }
            else if (functionCall.Equals("["))
            {
                this.arraySegmentsPresent = true;
            }
            // A "[" returns here, before any object is created and before bufferedField is
            // cleared; a "{" is not passed to the tracker's o, but any other token is.
            if (arraySegmentsPresent)
            {
                return;
            }

            if (!this.isProcessingEntityOrRelationship)
            {
                this.staxStyleFieldName.o(functionCall);
            }

            if (!bList && this.staxStyleFieldName.b(this.requestToUri))
            {
                this.bList = true;
            }

            if (bList)
            {
                // Objects are created only when none is in progress, so repeated starts under the
                // same path keep filling the current object until OnStructureEnd clears it.
                if (parseState == ParseState.Entity && currentEntity == null)
                {
                    currentEntity = new EntityDefinition();
                }
                // Reading K requires currentEntity to be non-null here; the new record starts with
                // pluralablename set to the entity's EntitySetName value.
                if (parseState == ParseState.Attribute && currentEntityAttribute == null && staxStyleFieldName.b(entityAttributeRelationshipUri))
                {
                    currentEntityAttribute = new AttributeRecord();
                    currentEntityAttribute.SetValue("pluralablename", currentEntity.K);
                }
                // The kind follows the relationship URI whose check holds; the three checks run in
                // one-to-many, many-to-many, many-to-one order, and the first hit wins because the
                // later checks need currentEntityRelationShip to still be null.
                if (parseState == ParseState.Relationship && currentEntityRelationShip == null && staxStyleFieldName.b(entityOneToManyRelationshipsUri))
                {
                    currentEntityRelationShip = new RelationshipDefinition(MetadataHelpers.RelationshipKind.ONE_TO_MANY);
                }
                if (parseState == ParseState.Relationship && currentEntityRelationShip == null && staxStyleFieldName.b(entityManyToManyRelationshipsUri))
                {
                    currentEntityRelationShip = new RelationshipDefinition(MetadataHelpers.RelationshipKind.MANY_TO_MANY);
                }
                if (parseState == ParseState.Relationship && currentEntityRelationShip == null && staxStyleFieldName.b(entityManyToOneRelationshipsUri))
                {
                    currentEntityRelationShip = new RelationshipDefinition(MetadataHelpers.RelationshipKind.MANY_TO_ONE);
                }
            }

            // Clearing here means a value seen before this start is not credited to a name that
            // closes after it.
            this.bufferedField = null;
            return;
        }

        public void OnValue(string s)
        {
            if (exceptionToThrow != null)
            {
                return;
            }
            // When the reader's F() returns 5, the value is dropped, so the name that closes next
            // gets null; every other value is stored after passing through StringUtil.Gd with
            // true.
            if (this.jsonReader.F() == 5)
            {
                this.bufferedField = null;
            }
            else
            {
                this.bufferedField = StringUtil.Gd(s, true);
            }
        }

        /// <summary>
        /// Runs in three steps: it finishes any entity, attribute or relationship whose path check
        /// holds, then copies bufferedField into the current object by the closing name s, and then
        /// calls the tracker's A unless s was "}".
        /// </summary>
        public void OnStructureEnd(string s)
        {
            Exception oOptimizedRows;
            if (exceptionToThrow != null)
            {
                return;
            }

            bRequestForSchemaInfo = false;
            bEndObject = false;

            if (s.Equals("}"))
            {
                bEndObject = true;
            }
            else if (s.Equals("]"))
            {
                bRequestForSchemaInfo = true;
            }

            // A "]" or an empty token stops here, so no object is finished, no value is copied and
            // A is not called.
            if (bRequestForSchemaInfo || s.Equals(""))
            {
                return;
            }

            // In direct mode with a sink the entity goes to EmitTable; otherwise it is added to
            // Output only when not streamed. In any other combination it is stored nowhere, though
            // table mapping still applies.
            if (this.staxStyleFieldName.b(this.requestToUri) && this.currentEntity != null)
            {
                if (this.serviceTableDefinitions && this.tableSink != null)
                {
                    try
                    {
                        this.tableSink.EmitTable(this.currentEntity);
                    }
                    catch (Exception oCreator)
                    {
                        exceptionToThrow = oCreator;
                    }
                }
                else if (!bStreamed)
                {
                    Output.v.E(currentEntity.v.ToLower(), currentEntity);
                }

                if (doNeedTableMapping)
                {
                    // Example: SchemaName "Account" and EntitySetName "accounts" are passed to
                    // dTableNameMap.E as "account" and "accounts".
                    this.dTableNameMap.E(currentEntity.v.ToLower(), currentEntity.K.ToLower());
                }
                // Clearing lets the next entity start create a fresh EntityDefinition.
                this.currentEntity = null;
            }
            else if (staxStyleFieldName.b(entityAttributeRelationshipUri) && currentEntityAttribute != null)
            {
                // Unstreamed attributes go into the current entity through i; streamed ones reach
                // the sink only if one is set and are otherwise dropped.
                if (!bStreamed)
                {
                    this.currentEntity.i(processAttributeRecord(currentEntityAttribute));
                }
                else
                {
                    if ((currentEntityAttribute != null) && (tableSink != null))
                    {
                        try
                        {
                            tableSink.EmitColumn(processAttributeRecord(currentEntityAttribute));
                        }
                        catch (Exception oTableCreator)
                        {
                            oOptimizedRows = oTableCreator;
                            exceptionToThrow = oOptimizedRows;
                        }

                    }
                }

                currentEntityAttribute = null;
            }
            else if ((staxStyleFieldName.b(entityOneToManyRelationshipsUri) ||
                    staxStyleFieldName.b(entityManyToManyRelationshipsUri) ||
                    staxStyleFieldName.b(entityManyToOneRelationshipsUri)) &&
                    currentEntityRelationShip != null
                    )
            {
                if (!bStreamed)
                {
                    this.currentEntity.I.Add(currentEntityRelationShip);
                }
                else
                {
                    if (currentEntityRelationShip != null && tableSink != null)
                    {
                        currentEntityRelationShip.SetValue("parententityname", currentEntity.K);
                        currentEntityRelationShip.SetValue("parentschemaname", currentEntity.v);
                        try
                        {
                            tableSink.EmitRelationship(currentEntityRelationShip);
                        }
                        catch (Exception oReferenceCreator)
                        {
                            oOptimizedRows = oReferenceCreator;
                            exceptionToThrow = oOptimizedRows;
                        }
                    }
                }
                currentEntityRelationShip = null;
            }

            // In Entity state the closing name picks the field: EntitySetName, SchemaName and
            // PrimaryIdAttribute feed K, v and m, which later steps use for the table mapping, the
            // Output key and primary-key detection.
            if (this.parseState == ParseState.Entity)
            {
                if (s.Equals("EntitySetName"))
                {
                    this.currentEntity.K = bufferedField;
                }
                else if (s.Equals("SchemaName"))
                {
                    this.currentEntity.v = bufferedField;
                }
                else if (s.Equals("PrimaryIdAttribute"))
                {
                    this.currentEntity.m = bufferedField;
                }
                if (this.serviceTableDefinitions)
                {
                    if (s.Equals("ChangeTrackingEnabled"))
                    {
                        // Any value other than exactly "true" becomes "false"; EmitTable writes
                        // the result as other:supportschangetracking.
                        this.currentEntity.Q = bufferedField.Equals("true") ? "true" : "false";
                    }
                    else if (StringUtil.i(staxStyleFieldName.ToString(), "UserLocalizedLabel/Label", false))
                    {
                        this.currentEntity.b = bufferedField;
                    }
                }
            }

            else if (this.parseState == ParseState.Attribute)
            {
                // dColumnNameMap is keyed by the tracker's text and gives the record key to store
                // under; SetColumnNameMap must have run before Attribute or Relationship state is
                // reached, or ContainsKey on the null map throws.
                if (dColumnNameMap.ContainsKey(staxStyleFieldName.ToString()))
                {
                    currentEntityAttribute.SetValue(dColumnNameMap.K(staxStyleFieldName.ToString()).ToLower(), bufferedField);
                }
            }
            else if (this.parseState == ParseState.Relationship && dColumnNameMap.ContainsKey(staxStyleFieldName.ToString()))
            {
                if (currentEntityRelationShip.kind == MetadataHelpers.RelationshipKind.ONE_TO_MANY ||
                    currentEntityRelationShip.kind == MetadataHelpers.RelationshipKind.MANY_TO_MANY ||
                    currentEntityRelationShip.kind == MetadataHelpers.RelationshipKind.MANY_TO_ONE)
                {
                    // The mapped key is not lowercased here, but RelationshipDefinition.SetValue
                    // lowercases it anyway, so lookups by any casing still match.
                    currentEntityRelationShip.SetValue(dColumnNameMap.K(staxStyleFieldName.ToString()), bufferedField);
                }
            }
            // After "}" the tracker is left as it is; for every other closing token A is called.
            if (!bEndObject)
            {
                this.staxStyleFieldName.A();
            }
        }
        /// <summary>
        /// These empty callbacks leave begin, comment, whitespace, keyword, finish, raw-character,
        /// flush and reset events without effect on the parse.
        /// </summary>
        public void OnBegin()
        { }

        public void OnComment(int iState, string sName)
        { }

        public void OnWhitespace(string sName)
        { }

        public void OnKeyword(string val)
        { }

        public void OnFinish()
        { }

        /// <summary>
        /// Keys are tracker path strings and values are record keys; without this map, attribute
        /// and relationship parsing throws.
        /// </summary>
        public void SetColumnNameMap(ColumnMap<string, string> aMap)
        {
            dColumnNameMap = aMap;
        }

        /// <summary>
        /// Setting an index also turns mapping on for every later finished entity; no member turns
        /// it off again.
        /// </summary>
        public void SetEntitySetIndex(ColumnMap<string, string> aMap)
        {
            dTableNameMap = aMap;
            doNeedTableMapping = true;
        }

        /// <summary>
        /// The sink receives entities only in direct mode, and columns and relationships only in
        /// streamed mode.
        /// </summary>
        public void SetSink(ITableSink oCreator)
        {
            this.tableSink = oCreator;
        }
        public void SetDirectMode(bool serviceTableDefinitions)
        {
            this.serviceTableDefinitions = serviceTableDefinitions;
        }
        public void OnRawChars(char[] chars)
        { }

        /// <summary>
        /// A parked sink failure is rethrown before more text is fed, so a failure raised while
        /// handling one chunk stops the next chunk from being fed.
        /// </summary>
        public void ReadChunk(char[] chars, int offset, int length)
        {
            ThrowIfParseError();

            try
            {
                jsonReader.o(chars, offset, length);
            }
            catch (Exception e)
            {
                // Reader exceptions are rewrapped: a message containing "Invalid JSON" becomes the
                // ErrorFactory.K error carrying that text, and anything else becomes
                // HttpStatusException with "500".
                bool bIsInvalidJson = StringUtil.lH(e).Contains("Invalid JSON");
                if (bIsInvalidJson)
                {
                    throw ErrorFactory.K("500", "{0} Expected json, but could not parse the response.", new object[] { StringUtil.lH(e) });
                }
                throw new HttpStatusException("500", StringUtil.lH(e));
            }
        }

        /// <summary>
        /// A failure parked while handling the last chunk only surfaces if this is called after
        /// feeding ends, since ReadChunk checks only before it feeds.
        /// </summary>
        public void ThrowIfParseError()
        {
            if (exceptionToThrow != null)
            {

                // A parked HttpStatusException is rethrown as the same object; any other exception
                // is wrapped with the message "JSON parsing error.".
                bool bNoFurtherProcessingGreen = exceptionToThrow is HttpStatusException;
                if (bNoFurtherProcessingGreen)
                {
                    throw (HttpStatusException)exceptionToThrow;
                }
                throw new HttpStatusException("JSON parsing error.", StringUtil.lH(exceptionToThrow));

            }
        }

        public void OnFlush()
        { }

        public void OnReset()
        { }


        /// <summary>
        /// Checks the root path first, then Attributes, then the three relationship paths. Nothing
        /// changes before bList latches, and when no check holds the previous state stays, so once
        /// set the state never returns to None.
        /// </summary>
        private void detectIfEntityOrRelationship()
        {
            bool bCondition = this.bList && this.staxStyleFieldName.b(this.requestToUri);
            if (bCondition)
            {
                this.parseState = ParseState.Entity;
            }
            else
            {
                bCondition = this.bList && this.staxStyleFieldName.b(entityAttributeRelationshipUri);
                if (bCondition)
                {
                    this.parseState = ParseState.Attribute;
                }
                else
                {
                    bCondition = this.bList && this.staxStyleFieldName.b(entityOneToManyRelationshipsUri);
                    if (bCondition)
                    {
                        this.parseState = ParseState.Relationship;
                    }
                    else
                    {
                        bCondition = this.bList && this.staxStyleFieldName.b(entityManyToManyRelationshipsUri);
                        if (bCondition)
                        {

                            this.parseState = ParseState.Relationship;
                        }
                        else
                        {
                            bCondition = this.bList && this.staxStyleFieldName.b(entityManyToOneRelationshipsUri);

                            if (bCondition)
                            {
                                this.parseState = ParseState.Relationship;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// With false, attributes and relationships are collected inside the entity, which then
        /// goes to Output, unless direct mode with a sink sends it to EmitTable instead.
        /// </summary>
        public void SetStreamed(bool streamed)
        {
            this.bStreamed = streamed;
        }

        /// <summary>
        /// Stores strings by lowercased key, each key mapping to one position in values; a repeated
        /// key overwrites in place. Example: SetValue("ColumnName","a") then
        /// SetValue("columnname","b") leaves "b" at index 0, and GetValue("COLUMNNAME") returns
        /// "b".
        /// </summary>
        internal sealed class AttributeRecord
        {
            private FacetList<string> values = new FacetList<string>();
            private ColumnMap<string, int> indexByName = new ColumnMap<string, int>();

            public void SetValue(string sColumnName, string sValue)
            {
                int columnValueIndex = -1;
                // A null column name throws NullReferenceException at ToLower, both here and in
                // GetValue.
                sColumnName = sColumnName.ToLower();
                bool bIsReferenceIndex = indexByName.ContainsKey(sColumnName);

                if (bIsReferenceIndex)
                {
                    columnValueIndex = indexByName.K(sColumnName);
                }

                if (columnValueIndex != -1)
                {
                    values[columnValueIndex] = sValue;
                }
                else
                {
                    values.Add(sValue);
                    indexByName.E(sColumnName, values.K() - 1);
                }
            }

            public string GetValue(string sColumnName)
            {
                sColumnName = sColumnName.ToLower();
                int columnValueIndex = indexByName.ContainsKey(sColumnName) ? indexByName.K(sColumnName) : -1;
                string value;

                // Both an unknown key and an index past the list's end give null rather than
                // throwing.
                if (columnValueIndex > -1 && values.K() > columnValueIndex)
                {
                    value = values.V(columnValueIndex);
                }
                else
                {
                    value = null;
                }
                return value;
            }
        }
    }
    internal class ParserConstants
    {
        internal static char[] SeparatorChars;
    }
    /// <summary>
    /// Uses the same lowercased key store as AttributeRecord plus a kind; UNDEF_REL is only the
    /// initial value, and the constructor always replaces it.
    /// </summary>
    internal class RelationshipDefinition
    {
        internal MetadataHelpers.RelationshipKind kind = MetadataHelpers.RelationshipKind.UNDEF_REL;
        internal FacetList<string> values = new FacetList<string>();
        internal ColumnMap<string, int> indexByName = new ColumnMap<string, int>();

        public RelationshipDefinition(MetadataHelpers.RelationshipKind headerRelationType)
        {
            kind = headerRelationType;
        }
        public void SetValue(string sColumnName, string sValue)
        {
            int columnValueIndex = -1;
            sColumnName = sColumnName.ToLower();
            bool bIsReferenceIndex = indexByName.ContainsKey(sColumnName);

            if (bIsReferenceIndex)
            {
                columnValueIndex = indexByName.K(sColumnName);
            }

            if (columnValueIndex != -1)
            {
                values[columnValueIndex] = sValue;
            }
            else
            {
                values.Add(sValue);
                indexByName.E(sColumnName, values.K() - 1);
            }
        }

        public string GetValue(string sColumnName)
        {
            sColumnName = sColumnName.ToLower();
            int columnValueIndex = indexByName.ContainsKey(sColumnName) ? indexByName.K(sColumnName) : -1;
            string value;

            if (columnValueIndex > -1 && values.K() > columnValueIndex)
            {
                value = values.V(columnValueIndex);
            }
            else
            {
                value = null;
            }
            return value;
        }
    }
    internal class MetadataHelpers
    {
        public enum RelationshipKind
        {
            MANY_TO_MANY = 0, ONE_TO_MANY = 1, MANY_TO_ONE = 3, UNDEF_REL = 4
        };
        public enum AttributeType
        {
            MANAGED_PROPERTY_TYPE = 0, PARTY_LIST_TYPE = 1, PICKLIST_TYPE = 2, CUSTOMER_TYPE = 3, DATETIME_TYPE = 4, INT_TYPE = 5, UNKNOWN_TYPE = 6, BOOL_TYPE = 7, BIG_INT_TYPE = 8, DECIMAL_TYPE = 9, STRING_TYPE = 10, DOUBLE_TYPE = 11, LOOKUP_TYPE = 12, STATUS_TYPE = 13, STATE_TYPE = 14, OWNER_TYPE = 15, MONEY_TYPE = 16, UNIQUE_IDENTIFIER = 17,
        };
        /// <summary>
        /// Builds the request from the connection through ConnectionHelper.yC, then passes user,
        /// request URI and content type to KM, Mw and z in that order, and returns the object yC
        /// produced.
        /// </summary>
        public static HttpRequest CreateTableInfo(ConnectionSettings prov, string user, string contentType, string requestUri)
        {
            HttpRequest oConnection = ConnectionHelper.yC(prov);
            oConnection.KM(user);
            oConnection.Mw(requestUri);
            oConnection.z(contentType);
            HttpRequest outerCon = oConnection;
            return outerCon;
        }
        /// <summary>
        /// Each flag has its own bit, so all five set gives 31 and none set gives 0;
        /// processAttributeRecord is the caller here.
        /// </summary>
        public static byte BuildColumnFlags(bool isPrimaryKey, bool required, bool writeable, bool isLookup, bool readable)
        {
            byte bflags = 0;

            if (isPrimaryKey)
                bflags |= 1;

            if (required)
                bflags |= 2;

            if (writeable)
                bflags |= 4;

            if (isLookup)
                bflags |= 8;

            if (readable)
                bflags |= 16;

            return bflags;
        }
        /// <summary>
        /// retFormat 0 selects the Edm names and any other value the short names; types with no
        /// branch, such as STRING_TYPE, UNKNOWN_TYPE or PARTY_LIST_TYPE, keep the string default.
        /// Example: MONEY_TYPE gives "Edm.Decimal" or "decimal", and LOOKUP_TYPE gives "Edm.Guid"
        /// or "string".
        /// </summary>
        public static string ToEdmTypeName(MetadataHelpers.AttributeType iDataType, int retFormat)
        {
            string sReturnTypeName = retFormat == 0 ? "Edm.String" : "string";
            bool bCondition = iDataType == MetadataHelpers.AttributeType.INT_TYPE ||
                iDataType == MetadataHelpers.AttributeType.STATUS_TYPE ||
                iDataType == MetadataHelpers.AttributeType.PICKLIST_TYPE ||
                iDataType == MetadataHelpers.AttributeType.STATE_TYPE;
            if (bCondition)
            {
                sReturnTypeName = retFormat == 0 ? "Edm.Int32" : "integer";
            }
            else
            {
                bCondition = iDataType == MetadataHelpers.AttributeType.DATETIME_TYPE;
                if (bCondition)
                {
                    sReturnTypeName = retFormat == 0 ? "Edm.DateTimeOffset" : "datetime";
                }
                else
                {
                    bCondition = iDataType == MetadataHelpers.AttributeType.DECIMAL_TYPE || iDataType == MetadataHelpers.AttributeType.MONEY_TYPE;
                    if (bCondition)
                    {
                        sReturnTypeName = retFormat == 0 ? "Edm.Decimal" : "decimal";
                    }
                    else
                    {
                        bCondition = iDataType == MetadataHelpers.AttributeType.BOOL_TYPE;
                        if (bCondition)
                        {
                            sReturnTypeName = retFormat == 0 ? "Edm.Boolean" : "bool";
                        }
                        else
                        {
                            bCondition = iDataType == MetadataHelpers.AttributeType.BIG_INT_TYPE;
                            if (bCondition)
                            {
                                sReturnTypeName = retFormat == 0 ? "Edm.Int64" : "long";
                            }
                            else
                            {
                                bCondition = iDataType == MetadataHelpers.AttributeType.UNIQUE_IDENTIFIER ||
                                    iDataType == MetadataHelpers.AttributeType.LOOKUP_TYPE ||
                                    iDataType == MetadataHelpers.AttributeType.CUSTOMER_TYPE ||
                                    iDataType == MetadataHelpers.AttributeType.OWNER_TYPE;
                                if (bCondition)
                                {
                                    sReturnTypeName = retFormat == 0 ? "Edm.Guid" : "string";
                                }
                                else
                                {
                                    bCondition = iDataType == MetadataHelpers.AttributeType.DOUBLE_TYPE;
                                    if (bCondition)
                                    {
                                        sReturnTypeName = retFormat == 0 ? "Edm.Double" : "double";
                                    }
                                }
                            }
                        }
                    }
                }
            }
            string returnTypeName = sReturnTypeName;
            return returnTypeName;
        }
        /// <summary>
        /// The text passes through StringUtil.Hg and is then tested with StringUtil.Mh against each
        /// name in the listed order; the first hit wins, and no hit yields UNKNOWN_TYPE.
        /// </summary>
        public static MetadataHelpers.AttributeType ParseAttributeType(string type)
        {
            type = StringUtil.Hg(type);
            bool bCondition = StringUtil.Mh(type, "ManagedProperty");
            MetadataHelpers.AttributeType eReturnType;
            if (bCondition)
            {
                eReturnType = MetadataHelpers.AttributeType.MANAGED_PROPERTY_TYPE;
            }
            else
            {
                bCondition = StringUtil.Mh(type, "UniqueIdentifier");
                if (bCondition)
                {
                    eReturnType = MetadataHelpers.AttributeType.UNIQUE_IDENTIFIER;
                }
                else
                {
                    bCondition = StringUtil.Mh(type, "PartyList");
                    if (bCondition)
                    {
                        eReturnType = MetadataHelpers.AttributeType.PARTY_LIST_TYPE;
                    }
                    else
                    {
                        bCondition = StringUtil.Mh(type, "Customer");
                        if (bCondition)
                        {
                            eReturnType = MetadataHelpers.AttributeType.CUSTOMER_TYPE;
                        }
                        else
                        {
                            bCondition = StringUtil.Mh(type, "integer");
                            if (bCondition)
                            {
                                eReturnType = MetadataHelpers.AttributeType.INT_TYPE;
                            }
                            else
                            {
                                bCondition = StringUtil.Mh(type, "picklist");
                                if (bCondition)
                                {
                                    eReturnType = MetadataHelpers.AttributeType.PICKLIST_TYPE;
                                }
                                else
                                {
                                    bCondition = StringUtil.Mh(type, "datetime");
                                    if (bCondition)
                                    {
                                        eReturnType = MetadataHelpers.AttributeType.DATETIME_TYPE;
                                    }
                                    else
                                    {
                                        bCondition = StringUtil.Mh(type, "decimal");
                                        if (bCondition)
                                        {
                                            eReturnType = MetadataHelpers.AttributeType.DECIMAL_TYPE;
                                        }
                                        else
                                        {
                                            bCondition = StringUtil.Mh(type, "bigint");
                                            if (bCondition)
                                            {
                                                eReturnType = MetadataHelpers.AttributeType.BIG_INT_TYPE;
                                            }
                                            else
                                            {
                                                bCondition = StringUtil.Mh(type, "boolean");
                                                if (bCondition)
                                                {
                                                    eReturnType = MetadataHelpers.AttributeType.BOOL_TYPE;
                                                }
                                                else
                                                {
                                                    bCondition = StringUtil.Mh(type, "double");
                                                    if (bCondition)
                                                    {
                                                        eReturnType = MetadataHelpers.AttributeType.DOUBLE_TYPE;
                                                    }
                                                    else
                                                    {
                                                        bCondition = StringUtil.Mh(type, "string");
                                                        if (bCondition)
                                                        {
                                                            eReturnType = MetadataHelpers.AttributeType.STRING_TYPE;
                                                        }
                                                        else
                                                        {
                                                            bCondition = StringUtil.Mh(type, "Lookup");
                                                            if (bCondition)
                                                            {
                                                                eReturnType = MetadataHelpers.AttributeType.LOOKUP_TYPE;
                                                            }
                                                            else
                                                            {
                                                                bCondition = StringUtil.Mh(type, "status");
                                                                if (bCondition)
                                                                {
                                                                    eReturnType = MetadataHelpers.AttributeType.STATUS_TYPE;
                                                                }
                                                                else
                                                                {
                                                                    bCondition = StringUtil.Mh(type, "state");
                                                                    if (bCondition)
                                                                    {
                                                                        eReturnType = MetadataHelpers.AttributeType.STATE_TYPE;
                                                                    }
                                                                    else
                                                                    {
                                                                        bCondition = StringUtil.Mh(type, "Owner");
                                                                        if (bCondition)
                                                                        {
                                                                            eReturnType = MetadataHelpers.AttributeType.OWNER_TYPE;
                                                                        }
                                                                        else
                                                                        {
                                                                            bCondition = StringUtil.Mh(type, "money");
                                                                            if (bCondition)
                                                                            {
                                                                                eReturnType = MetadataHelpers.AttributeType.MONEY_TYPE;
                                                                            }
                                                                            else
                                                                            {
                                                                                eReturnType = MetadataHelpers.AttributeType.UNKNOWN_TYPE;
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return eReturnType;
        }
    }

    /// <summary>
    /// Takes each entity definition from the handler and writes its properties into the source's
    /// execution context; columns and relationships it receives are ignored.
    /// </summary>
    internal class MetadataTableProvider : ITableSink
    {
        ExecutionContext m_oXDAV;
        IMetadataSource m_oTable;
        string htmlPrefix;
        ITableWriter meta;
        TextBuilder sbf = new TextBuilder();

        public MetadataTableProvider(IMetadataSource tbl)
        {
            m_oTable = tbl;
            m_oXDAV = m_oTable.Un();
            meta = m_oTable.Od();
        }

        /// <summary>
        /// Runs only when ConnectionHelper.yG holds for the context. The handler gets a null
        /// EntityMap, but with direct mode, this object as sink and streaming left at its default,
        /// finished entities reach EmitTable and Output is not touched.
        /// </summary>
        public void Execute()
        {
            if (ConnectionHelper.yG(m_oXDAV))
            {
                MetadataJsonHandler oJsonReader = new MetadataJsonHandler(m_oXDAV, null);
                oJsonReader.SetSink(this);
                oJsonReader.SetDirectMode(true);
                oJsonReader.StartReading("/json/value");
                // BuildEntityQuery runs here, before the runner starts, and it assigns htmlPrefix,
                // which EmitTable reads.
                HttpRequest oRequest = MetadataHelpers.CreateTableInfo((ConnectionSettings)m_oXDAV.RG("connection"), m_oTable.UG(), "application/json", BuildEntityQuery());
                JsonRequestRunner oParser = new JsonRequestRunner(oRequest, oJsonReader);
                oParser.b();
            }
        }
        /// <summary>
        /// Example: with UR() returning P and Uj() true, the result is P +
        /// "EntityDefinitions?$select=SchemaName,EntitySetName,LogicalName,IsCustomEntity,Description,ChangeTrackingEnabled&amp;$filter="
        /// followed by StringUtil.Xf of the filter text. Only this method assigns htmlPrefix, so an
        /// override must assign it too.
        /// </summary>
        public virtual string BuildEntityQuery()
        {
            htmlPrefix = m_oTable.UR();
            TextBuilder sb = new TextBuilder();
            sb.wn(htmlPrefix).wn("EntityDefinitions?$select=SchemaName,EntitySetName,LogicalName,IsCustomEntity,Description");
            if (m_oTable.Uj())
            {
                sb.wn(",ChangeTrackingEnabled");
            }
            sb.wn("&$filter=").wn(StringUtil.Xf("IsPrivate eq false"));
            string serviceDefinitionURI = sb.ToString();
            return serviceDefinitionURI;
        }
        public void EmitTable(EntityDefinition oColumnInitiazlier)
        {
            // sbf is one builder kept across calls, and F(0) is called on it before each href is
            // built.
            sbf.F(0);
            string tableName = oColumnInitiazlier.K;
            string actualTableName = oColumnInitiazlier.v;
            // Entities for which m_oTable.CB holds, given entity set name and schema name, are
            // skipped, and no properties are set for them.
            bool bIsTableDataValid = !m_oTable.CB(tableName, actualTableName);
            if (!bIsTableDataValid)
            {
                return;
            }
            // TableHref is the prefix plus the entity set name, for example P + "accounts".
            sbf.wn(htmlPrefix).wn(tableName);

            m_oXDAV.HZ("TableName", actualTableName);
            m_oXDAV.HZ("other:TableRealName", actualTableName);
            m_oXDAV.HZ("other:TableHref", sbf.ToString());
            m_oXDAV.HZ("other:TableKind", "EntitySet");
            m_oXDAV.HZ("TableType", "TABLE");
            m_oXDAV.HZ("other:ContentType", "JSON");

            // b and Q are filled by the handler only in direct mode, which Execute turns on.
            m_oXDAV.HZ("Description", oColumnInitiazlier.b);
            m_oXDAV.HZ("other:supportschangetracking", oColumnInitiazlier.Q);
            m_oXDAV.HZ("other:entitysetname", tableName);
            m_oXDAV.HZ("other:schemanamespace", EntityDefinition.E);
            // entityname is the lowercased schema name, the same form the handler uses for Output
            // and dTableNameMap keys.
            m_oXDAV.HZ("other:entityname", actualTableName.ToLower());

            // The writer is called only when the source supplied one; Bq runs either way, after
            // all properties are set.
            bool bIsMetaDectector = meta != null;
            if (bIsMetaDectector)
            {
                meta.F(m_oXDAV, m_oXDAV.Be());
            }

            m_oXDAV.Bq();
            oColumnInitiazlier = null;
        }

        /// <summary>
        /// Empty: streamed columns and relationships handed over by the handler end here.
        /// </summary>
        public void EmitColumn(AttributeDefinition oColumnInitiazlier)
        { }
        public void EmitRelationship(RelationshipDefinition oColumnInitiazlier)
        { }
    }
}
