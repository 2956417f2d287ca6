/*
 * Holds the reply to a primary-key lookup and moves it to and from a protocol stream of numbered,
 * typed fields. Status (field 1) is required. The operation handle (field 2) and direct results
 * (field 1281) are optional and are tracked by __isset flags that their setters raise. Read loops
 * over the fields until Stop, fills members through the setters, skips unknown IDs and mismatched
 * types, and throws INVALID_DATA if no status arrived. Write always emits status and includes each
 * optional struct only when it is non-null and flagged; ToString prints by the same rule.
 */
using System;
using System.Text;


        [Serializable]
        internal class TGetPrimaryKeysResp : DataProviders.TBase, DataProviders.TAbstractBase
        {
            /// <summary>
            /// Status is required and so has no presence flag; the other two members do.
            /// </summary>
            private TStatus _status;
            private TOperationHandle _operationHandle;
            private TSparkDirectResults _directResults;

            /// <summary>
            /// Flags raised by SetOperationHandle and SetDirectResults. Nothing here clears them,
            /// so a later null assignment leaves the flag true while Write still omits the field.
            /// </summary>
            public Isset __isset;
            [Serializable]
            public struct Isset {
              public bool operationHandle;
              public bool directResults;
            }

            public TStatus GetStatus()
            {
                return _status;
            }

            public void SetStatus(TStatus value)
            {
                _status = value;
            }

            public TOperationHandle GetOperationHandle()
            {
                return _operationHandle;
            }

            public void SetOperationHandle(TOperationHandle value)
            {
                __isset.operationHandle = true;
                _operationHandle = value;
            }

            public TSparkDirectResults GetDirectResults()
            {
                return _directResults;
            }

            public void SetDirectResults(TSparkDirectResults value)
            {
                __isset.directResults = true;
                _directResults = value;
            }

            public TGetPrimaryKeysResp()
            {
            }

            /// <summary>
            /// Members absent from the input keep their previous values, because Read does not
            /// reset the instance first.
            /// </summary>
            public void Read (DataProviders.TProtocol iprot)
            {
                iprot.IncrementRecursionDepth();
                try
                {
                    // Records whether field 1 was read with the Struct type; a status sent with
                    // any other type is skipped and leaves this false.
                    bool isset_status = false;
                    DataProviders.TField field;
                    iprot.ReadStructBegin();
                    while (true)
                    {
                        field = iprot.ReadFieldBegin();
                        if (field.Type == DataProviders.TType.Stop) { 
                            break;
                        }
                        // A repeated ID replaces the earlier value through the setter. A matching
                        // ID with a non-Struct type is skipped, so field 2 sent as a string leaves
                        // the operation handle unset.
                        switch (field.ID)
                        {
                            case 1:
                                if (field.Type == DataProviders.TType.Struct)
                                {
                                    SetStatus(new TStatus());
                                    GetStatus().Read(iprot);
                                    isset_status = true;
                                }
                                else { 
                                    DataProviders.TProtocolUtil.Skip(iprot, field.Type);
                                }
                                break;
                            case 2:
                                if (field.Type == DataProviders.TType.Struct)
                                {
                                    SetOperationHandle(new TOperationHandle());
                                    GetOperationHandle().Read(iprot);
                                }
                                else { 
                                    DataProviders.TProtocolUtil.Skip(iprot, field.Type);
                                }
                                break;
                            // Field 1281 holds the direct-results struct. It is optional and is
                            // read only when typed as Struct.
                            case 1281:
                                if (field.Type == DataProviders.TType.Struct)
                                {
                                    SetDirectResults(new TSparkDirectResults());
                                    GetDirectResults().Read(iprot);
                                }
                                else { 
                                    DataProviders.TProtocolUtil.Skip(iprot, field.Type);
                                }
                                break;
                            // Skip consumes the unknown field's payload by its type so the stream
                            // stays aligned for the next header.
                            default: 
                                DataProviders.TProtocolUtil.Skip(iprot, field.Type);
                                break;
                        }
                        iprot.ReadFieldEnd();
                    }
                    iprot.ReadStructEnd();
                    // Checked after ReadStructEnd, so the stream has been consumed past the struct
                    // before the exception is thrown.
                    if (!isset_status)
                        throw new DataProviders.TProtocolException(DataProviders.TProtocolException.INVALID_DATA);
                }
                finally
                {
                    iprot.DecrementRecursionDepth();
                }
            }

            /// <summary>
            /// Fields are written in ID order 1, 2, 1281, then Stop; one TField is relabelled for
            /// each header.
            /// </summary>
            public void Write(DataProviders.TProtocol oprot) {
                oprot.IncrementRecursionDepth();
                try
                {
                    DataProviders.TStruct struc = new DataProviders.TStruct("TGetPrimaryKeysResp");
                    oprot.WriteStructBegin(struc);
                    DataProviders.TField field = new DataProviders.TField();
                    field.Name = "status";
                    field.Type = DataProviders.TType.Struct;
                    field.ID = 1;
                    oprot.WriteFieldBegin(field);
                    // Status is written unconditionally, matching Read's requirement for field 1.
                    GetStatus().Write(oprot);
                    oprot.WriteFieldEnd();
                    // An optional struct is written only when it is non-null and its flag is set.
                    if (GetOperationHandle() != null && __isset.operationHandle)
                    {
                        field.Name = "operationHandle";
                        field.Type = DataProviders.TType.Struct;
                        field.ID = 2;
                        oprot.WriteFieldBegin(field);
                        GetOperationHandle().Write(oprot);
                        oprot.WriteFieldEnd();
                    }
                    if (GetDirectResults() != null && __isset.directResults)
                    {
                        field.Name = "directResults";
                        field.Type = DataProviders.TType.Struct;
                        field.ID = 1281;
                        oprot.WriteFieldBegin(field);
                        GetDirectResults().Write(oprot);
                        oprot.WriteFieldEnd();
                    }
                    oprot.WriteFieldStop();
                    oprot.WriteStructEnd();
                }
                finally
                {
                    oprot.DecrementRecursionDepth();
                }
            }

            /// <summary>
            /// Status always appears, as "&lt;null&gt;" when missing; the optional parts appear
            /// only under Write's null-and-flag rule.
            /// </summary>
            public override string ToString() {
                StringBuilder __sb = new StringBuilder("TGetPrimaryKeysResp(");
                __sb.Append(", Status: ");
                __sb.Append(GetStatus() == null ? "<null>" : GetStatus().ToString());
                if (GetOperationHandle() != null && __isset.operationHandle)
                {
                    __sb.Append(", OperationHandle: ");
                    __sb.Append(GetOperationHandle()== null ? "<null>" : GetOperationHandle().ToString());
                }
                if (GetDirectResults() != null && __isset.directResults)
                {
                    __sb.Append(", DirectResults: ");
                    __sb.Append(GetDirectResults()== null ? "<null>" : GetDirectResults().ToString());
                }
                __sb.Append(")");
                return __sb.ToString();
            }
      }
