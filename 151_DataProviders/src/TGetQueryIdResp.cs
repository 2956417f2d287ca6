/*
 * Carries the query ID returned for a query-ID request and converts it to and from a protocol
 * stream as a struct with one required string field. Read accepts field 1 only when it is typed as
 * String, skips everything else, and throws INVALID_DATA if no query ID was read. Write always
 * emits field 1 followed by Stop.
 */
using System;
using System.Text;


        [Serializable]
        internal class TGetQueryIdResp : DataProviders.TBase, DataProviders.TAbstractBase
        {
            /// <summary>
            /// Required string member; it has no presence flag because Read enforces it and Write
            /// always sends it.
            /// </summary>
            private string _queryId;

            public string GetQueryId()
            {
                return _queryId;
            }

            public void SetQueryId(string value)
            {
                _queryId = value;
            }

            public TGetQueryIdResp()
            {
            }

            /// <summary>
            /// Recursion depth is raised for the duration of the read and lowered in finally, even
            /// though this struct nests no other struct.
            /// </summary>
            public void Read (DataProviders.TProtocol iprot)
            {
                iprot.IncrementRecursionDepth();
                try
                {
                    // Becomes true only when field 1 arrives typed as String; the same ID with
                    // another type is skipped and does not count.
                    bool isset_QueryId = false;
                    DataProviders.TField field;
                    iprot.ReadStructBegin();
                    while (true)
                    {
                        field = iprot.ReadFieldBegin();
                        if (field.Type == DataProviders.TType.Stop) { 
                            break;
                        }
                        // A repeated field 1 overwrites the earlier query ID, and unknown IDs are
                        // consumed by Skip to keep the stream aligned.
                        switch (field.ID)
                        {
                            case 1:
                                if (field.Type == DataProviders.TType.String) {
                                    SetQueryId(iprot.ReadString());
                                    isset_QueryId = true;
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
                    // Checked after the whole struct is consumed, so a reply holding only unknown
                    // fields is read fully and then rejected.
                    if (!isset_QueryId)
                        throw new DataProviders.TProtocolException(DataProviders.TProtocolException.INVALID_DATA);
                }
                finally
                {
                    iprot.DecrementRecursionDepth();
                }
            }

            public void Write(DataProviders.TProtocol oprot) {
                oprot.IncrementRecursionDepth();
                try
                {
                    DataProviders.TStruct struc = new DataProviders.TStruct("TGetQueryIdResp");
                    oprot.WriteStructBegin(struc);
                    DataProviders.TField field = new DataProviders.TField();
                    field.Name = "queryId";
                    field.Type = DataProviders.TType.String;
                    field.ID = 1;
                    oprot.WriteFieldBegin(field);
                    // Written without a flag test, matching Read's requirement that field 1 be
                    // present.
                    oprot.WriteString(GetQueryId());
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
            /// A null query ID makes StringBuilder.Append add nothing, so the result shows an empty
            /// value after the "QueryId:" label.
            /// </summary>
            public override string ToString() {
                StringBuilder __sb = new StringBuilder("TGetQueryIdResp(");
                __sb.Append(", QueryId: ");
                __sb.Append(GetQueryId());
                __sb.Append(")");
                return __sb.ToString();
            }
      }
