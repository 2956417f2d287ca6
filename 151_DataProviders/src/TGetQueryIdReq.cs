/*
 * Carries the operation handle for a query-ID request and converts it to and from a protocol
 * stream as a struct with one required field. Read fills the handle from field 1, skips every
 * other field, and throws INVALID_DATA if field 1 never arrived with the Struct type. Write always
 * emits that field followed by a Stop marker.
 */
using System;
using System.Text;


        [Serializable]
        internal class TGetQueryIdReq : DataProviders.TBase, DataProviders.TAbstractBase
        {
            /// <summary>
            /// The single required member; it has no presence flag because Read demands it and
            /// Write always sends it.
            /// </summary>
            private TOperationHandle _operationHandle;

            public TOperationHandle GetOperationHandle()
            {
                return _operationHandle;
            }

            public void SetOperationHandle(TOperationHandle value)
            {
                _operationHandle = value;
            }

            public TGetQueryIdReq()
            {
            }

            /// <summary>
            /// A new handle is created for each occurrence of field 1, so a repeated field 1
            /// replaces the earlier handle.
            /// </summary>
            public void Read (DataProviders.TProtocol iprot)
            {
                // The nested handle read counts toward the protocol's recursion depth; the finally
                // block lowers it again even when the read throws.
                iprot.IncrementRecursionDepth();
                try
                {
                    // Set only when field 1 arrives typed as Struct; a field 1 of another type is
                    // skipped and leaves this false.
                    bool isset_operationHandle = false;
                    DataProviders.TField field;
                    iprot.ReadStructBegin();
                    while (true)
                    {
                        field = iprot.ReadFieldBegin();
                        if (field.Type == DataProviders.TType.Stop) { 
                            break;
                        }
                        // Only ID 1 is recognised; any other ID, such as 2, is consumed by Skip so
                        // the loop stays aligned on field headers.
                        switch (field.ID)
                        {
                            case 1:
                                if (field.Type == DataProviders.TType.Struct)
                                {
                                    SetOperationHandle(new TOperationHandle());
                                    GetOperationHandle().Read(iprot);
                                    isset_operationHandle = true;
                                }
                                else { 
                                    DataProviders.TProtocolUtil.Skip(iprot, field.Type);
                                }
                                break;
                            default: 
                                DataProviders.TProtocolUtil.Skip(iprot, field.Type);
                                break;
                        }
                        iprot.ReadFieldEnd();
                    }
                    iprot.ReadStructEnd();
                    // The check runs after the struct end has been read, so a struct containing
                    // only unknown fields is fully consumed and then rejected.
                    if (!isset_operationHandle)
                        throw new DataProviders.TProtocolException(DataProviders.TProtocolException.INVALID_DATA);
                }
                finally
                {
                    iprot.DecrementRecursionDepth();
                }
            }

            /// <summary>
            /// Emits field 1 unconditionally, then Stop; the Stop marker ends Read's loop on the
            /// receiving side.
            /// </summary>
            public void Write(DataProviders.TProtocol oprot) {
                oprot.IncrementRecursionDepth();
                try
                {
                    DataProviders.TStruct struc = new DataProviders.TStruct("TGetQueryIdReq");
                    oprot.WriteStructBegin(struc);
                    DataProviders.TField field = new DataProviders.TField();
                    field.Name = "operationHandle";
                    field.Type = DataProviders.TType.Struct;
                    field.ID = 1;
                    oprot.WriteFieldBegin(field);
                    GetOperationHandle().Write(oprot);
                    oprot.WriteFieldEnd();
                    oprot.WriteFieldStop();
                    oprot.WriteStructEnd();
                }
                finally
                {
                    oprot.DecrementRecursionDepth();
                }
            }

            /// <summary>
            /// The handle is printed as "&lt;null&gt;" when unset, otherwise through its own
            /// ToString.
            /// </summary>
            public override string ToString() {
                StringBuilder __sb = new StringBuilder("TGetQueryIdReq(");
                __sb.Append(", OperationHandle: ");
                __sb.Append(GetOperationHandle() == null ? "<null>" : GetOperationHandle().ToString());
                __sb.Append(")");
                return __sb.ToString();
            }
      }
