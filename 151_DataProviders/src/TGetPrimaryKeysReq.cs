/*
 * Holds the arguments of a primary-key lookup request and converts them to and from a protocol
 * stream of numbered, typed fields. The session handle (field 1) is required. Catalog, schema and
 * table names (fields 2–4) and a direct-results struct (field 1281) are optional, and each has a
 * flag in __isset that its setter raises. Read walks the incoming fields until a Stop marker,
 * fills members through the setters, and rejects the struct if field 1 never arrived. Write always
 * emits field 1 and emits each optional field only when its value is non-null and its flag is set;
 * ToString prints by the same rule.
 */
using System;
using System.Text;


        /// <summary>
        /// Both Read and Write raise the protocol's recursion depth and lower it again in a finally
        /// block, so the counter stays balanced when nested struct reads or writes throw.
        /// </summary>
        [Serializable]
        internal class TGetPrimaryKeysReq : DataProviders.TBase, DataProviders.TAbstractBase
        {
            /// <summary>
            /// Optional members; each pairs with the same-named flag in Isset and is reached only
            /// through its getter and setter.
            /// </summary>
            private string _catalogName;
            private string _schemaName;
            private string _tableName;
            private TSparkGetDirectResults _getDirectResults;

            /// <summary>
            /// Presence flags for the optional members. Setters set them to true and no method here
            /// resets them, so a flag stays true after its value is later replaced with null.
            /// </summary>
            public Isset __isset;
            [Serializable]
            public struct Isset {
              public bool catalogName;
              public bool schemaName;
              public bool tableName;
              public bool getDirectResults;
            }

            /// <summary>
            /// The session handle has no presence flag because it is required: Read throws without
            /// it and Write always emits it.
            /// </summary>
            private TSessionHandle _sessionHandle;

            public TSessionHandle GetSessionHandle()
            {
                return _sessionHandle;
            }

            public void SetSessionHandle(TSessionHandle value)
            {
                _sessionHandle = value;
            }

            public string GetCatalogName()
            {
                return _catalogName;
            }

            public void SetCatalogName(string value)
            {
                // The flag is raised even for a null value, but Write and ToString test both the
                // value and the flag, so SetCatalogName(null) leaves __isset.catalogName true and
                // still writes no field 2.
                __isset.catalogName = true;
                _catalogName = value;
            }

            public string GetSchemaName()
            {
                return _schemaName;
            }

            public void SetSchemaName(string value)
            {
                __isset.schemaName = true;
                _schemaName = value;
            }

            public string GetTableName()
            {
                return _tableName;
            }

            public void SetTableName(string value)
            {
                __isset.tableName = true;
                _tableName = value;
            }

            public TSparkGetDirectResults GetDirectResults()
            {
                return _getDirectResults;
            }

            public void SetDirectResults(TSparkGetDirectResults value)
            {
                __isset.getDirectResults = true;
                _getDirectResults = value;
            }

            public TGetPrimaryKeysReq()
            {
            }

            /// <summary>
            /// Sets only the required member; the optional members stay null with their flags
            /// false.
            /// </summary>
            public TGetPrimaryKeysReq(TSessionHandle sessionHandle) : this()
            {
                this.SetSessionHandle(sessionHandle);
            }

            /// <summary>
            /// Members absent from the input keep whatever value this instance already held,
            /// because nothing is reset before the loop.
            /// </summary>
            public void Read (DataProviders.TProtocol iprot)
            {
                iprot.IncrementRecursionDepth();
                try
                {
                    // The loop accepts a stream that lacks field 1; this local lets the check
                    // after the loop reject it.
                    bool isset_sessionHandle = false;
                    DataProviders.TField field;
                    iprot.ReadStructBegin();
                    while (true)
                    {
                        field = iprot.ReadFieldBegin();
                        if (field.Type == DataProviders.TType.Stop) { 
                            break;
                        }
                        // An ID that matches but arrives with the wrong wire type is skipped, not
                        // rejected: field 2 sent as an integer leaves the catalog name unset. If
                        // an ID repeats, the later value replaces the earlier one through the
                        // setter.
                        switch (field.ID)
                        {
                            case 1:
                                if (field.Type == DataProviders.TType.Struct)
                                {
                                    // A new handle is created and then filled from the stream,
                                    // replacing any handle set before Read.
                                    SetSessionHandle(new TSessionHandle());
                                    GetSessionHandle().Read(iprot);
                                    isset_sessionHandle = true;
                                }
                                else { 
                                    DataProviders.TProtocolUtil.Skip(iprot, field.Type);
                                }
                                break;
                            case 2:
                                if (field.Type == DataProviders.TType.String) {
                                    SetCatalogName(iprot.ReadString());
                                }
                                else { 
                                    DataProviders.TProtocolUtil.Skip(iprot, field.Type);
                                }
                                break;
                            case 3:
                                if (field.Type == DataProviders.TType.String) {
                                    SetSchemaName(iprot.ReadString());
                                }
                                else { 
                                    DataProviders.TProtocolUtil.Skip(iprot, field.Type);
                                }
                                break;
                            case 4:
                                if (field.Type == DataProviders.TType.String) {
                                    SetTableName(iprot.ReadString());
                                }
                                else { 
                                    DataProviders.TProtocolUtil.Skip(iprot, field.Type);
                                }
                                break;
                            // Field 1281 carries the direct-results struct; its setter raises the
                            // flag, but the struct is not required.
                            case 1281:
                                if (field.Type == DataProviders.TType.Struct)
                                {
                                    SetDirectResults(new TSparkGetDirectResults());
                                    GetDirectResults().Read(iprot);
                                }
                                else { 
                                    DataProviders.TProtocolUtil.Skip(iprot, field.Type);
                                }
                                break;
                            // Unknown IDs, such as 5, are consumed by Skip according to their
                            // type, so the next ReadFieldBegin starts on the following field.
                            default: 
                                DataProviders.TProtocolUtil.Skip(iprot, field.Type);
                                break;
                        }
                        iprot.ReadFieldEnd();
                    }
                    iprot.ReadStructEnd();
                    // The required check runs only after the whole struct has been consumed, so
                    // INVALID_DATA is thrown with the stream already positioned past this struct.
                    if (!isset_sessionHandle)
                        throw new DataProviders.TProtocolException(DataProviders.TProtocolException.INVALID_DATA);
                }
                finally
                {
                    iprot.DecrementRecursionDepth();
                }
            }

            /// <summary>
            /// Fields go out in ID order 1, 2, 3, 4, 1281, followed by a Stop marker.
            /// </summary>
            public void Write(DataProviders.TProtocol oprot) {
                oprot.IncrementRecursionDepth();
                try
                {
                    DataProviders.TStruct struc = new DataProviders.TStruct("TGetPrimaryKeysReq");
                    oprot.WriteStructBegin(struc);
                    // One TField is reused for every header; its name, type and ID are overwritten
                    // before each WriteFieldBegin.
                    DataProviders.TField field = new DataProviders.TField();
                    field.Name = "sessionHandle";
                    field.Type = DataProviders.TType.Struct;
                    field.ID = 1;
                    oprot.WriteFieldBegin(field);
                    // Field 1 is written unconditionally, matching the requirement that Read
                    // enforces.
                    GetSessionHandle().Write(oprot);
                    oprot.WriteFieldEnd();
                    // An optional field is written only when its value is non-null and its flag is
                    // set; failing either test omits it.
                    if (GetCatalogName() != null && __isset.catalogName)
                    {
                        field.Name = "catalogName";
                        field.Type = DataProviders.TType.String;
                        field.ID = 2;
                        oprot.WriteFieldBegin(field);
                        oprot.WriteString(GetCatalogName());
                        oprot.WriteFieldEnd();
                    }
                    if (GetSchemaName() != null && __isset.schemaName)
                    {
                        field.Name = "schemaName";
                        field.Type = DataProviders.TType.String;
                        field.ID = 3;
                        oprot.WriteFieldBegin(field);
                        oprot.WriteString(GetSchemaName());
                        oprot.WriteFieldEnd();
                    }
                    if (GetTableName() != null && __isset.tableName)
                    {
                        field.Name = "tableName";
                        field.Type = DataProviders.TType.String;
                        field.ID = 4;
                        oprot.WriteFieldBegin(field);
                        oprot.WriteString(GetTableName());
                        oprot.WriteFieldEnd();
                    }
                    if (GetDirectResults() != null && __isset.getDirectResults)
                    {
                        field.Name = "getDirectResults";
                        field.Type = DataProviders.TType.Struct;
                        field.ID = 1281;
                        oprot.WriteFieldBegin(field);
                        GetDirectResults().Write(oprot);
                        oprot.WriteFieldEnd();
                    }
                    // The Stop marker ends the field list; the Read loop depends on it to finish.
                    oprot.WriteFieldStop();
                    oprot.WriteStructEnd();
                }
                finally
                {
                    oprot.DecrementRecursionDepth();
                }
            }

            /// <summary>
            /// The session handle is always shown, as "&lt;null&gt;" when absent. Optional members
            /// follow Write's null-and-flag rule, so an unset catalog name is left out rather than
            /// printed as null.
            /// </summary>
            public override string ToString() {
                StringBuilder __sb = new StringBuilder("TGetPrimaryKeysReq(");
                __sb.Append(", SessionHandle: ");
                __sb.Append(GetSessionHandle() == null ? "<null>" : GetSessionHandle().ToString());
                if (GetCatalogName() != null && __isset.catalogName)
                {
                    __sb.Append(", CatalogName: ");
                    __sb.Append(GetCatalogName());
                }
                if (GetSchemaName() != null && __isset.schemaName)
                {
                    __sb.Append(", SchemaName: ");
                    __sb.Append(GetSchemaName());
                }
                if (GetTableName() != null && __isset.tableName)
                {
                    __sb.Append(", TableName: ");
                    __sb.Append(GetTableName());
                }
                if (GetDirectResults() != null && __isset.getDirectResults)
                {
                    __sb.Append(", GetDirectResults: ");
                    __sb.Append(GetDirectResults()== null ? "<null>" : GetDirectResults().ToString());
                }
                __sb.Append(")");
                return __sb.ToString();
            }
      }
