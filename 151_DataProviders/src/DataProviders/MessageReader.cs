/*
 * Walks length-prefixed messages in a slice of a byte array that begins at offset. A position
 * cursor is advanced by ReadMessage past each message's metadata and body. ReadSchema and the two
 * batch builders then interpret a returned message's header. ReadSchema also registers one builder
 * per dictionary id. HasMoreData bounds the walk to the slice.
 */
using System;

namespace DataProviders
{
    internal class MessageReader
    {
        private int length;

        private int position;

        private int offset;

        private byte[] data;

        /// <summary>
        /// Created on the first dictionary-encoded field that ReadSchema meets. It stays null for
        /// schemas without dictionaries.
        /// </summary>
        private TypeMap<long, ArrayBuilder> dictionaries;

        public MessageReader(byte[] a, int b, int c)
        {
            this.position = 0;
            this.length = c;
            this.data = a;
            this.offset = b;
        }

        public MessageInfo ReadMessage()
        {
            int a;
            int b;
            int c;
            MessageTable message;
            int version;
            int h;
            int j;
            MessageInfo H;
            bool flag = this.data != null;
            if (!flag)
            {
                H = null;
            }
            else
            {
                flag = this.HasMoreData();
                if (!flag)
                {
                    H = null;
                }
                else
                {
                    // A leading -1 means the real metadata length follows in the next 4 bytes.
                    // Otherwise the first value already is that length.
                    a = LittleEndianReader.T(this.data, this.offset + this.position);
                    this.position = this.position + 4;
                    b = a;
                    flag = a == -1;
                    if (flag)
                    {
                        b = LittleEndianReader.T(this.data, this.offset + this.position);
                        this.position = this.position + 4;
                    }
                    // A metadata length of zero ends the walk and yields null.
                    flag = b == 0;
                    if (flag)
                    {
                        H = null;
                    }
                    else
                    {
                        flag = this.HasMoreData();
                        if (!flag)
                        {
                            H = null;
                        }
                        else
                        {
                            c = LittleEndianReader.T(this.data, this.offset + this.position);
                            // The value at the metadata start is the root table's offset relative
                            // to that start, so adding the absolute start gives the MessageTable
                            // root.
                            message = new MessageTable(c + this.offset + this.position, this.data);
                            version = message.GetVersionNumber();
                            // Only versions 1 through 4 are read. Version 0, which is also what an
                            // absent version field reads as, and anything above 4 both throw.
                            flag = version != 0 && version <= 4;
                            if (!flag)
                            {
                                throw new NotSupportedException2("ArrowReader", "Received metadata with an incompatible version number. Version: [" + version + "]");
                            }
                            h = -1;
                            j = (int) message.GetBodyLength();
                            flag = j <= 0;
                            if (!flag)
                            {
                                // Example: with offset 0, a marker at 0 and length 200 at 4,
                                // position becomes 8. A body of 80 then sets h to 8 and moves
                                // position to 88 and then to 288. The body is reported at 208 with
                                // length 80.
                                h = this.offset + this.position;
                                this.position = this.position + j;
                            }
                            this.position = this.position + b;
                            H = new MessageInfo(message, h + b, j);
                        }
                    }
                }
            }
            return H;
        }

        /// <summary>
        /// Additional done to create own representation of the schema.
        /// </summary>
        /// <param name="a"></param>
        /// <returns></returns>
        public SchemaTable ReadSchema(MessageTable a)
        {
            FlatTable J = a.GetHeader();
            SchemaTable M = new SchemaTable(J.rootOffset, J.data, a.GetVersionNumber());
            int E = M.GetFieldCount();
            for (int G = 0; G < E; G++)
            {
                FieldTable H = M.GetField(G);
                // Only dictionary-encoded fields register a builder, keyed by their dictionary id.
                // That builder comes from the field's own type, not from its index type.
                DictionaryEncoding K = H.GetDictionary();
                if (K != null)
                {
                    if (this.dictionaries == null)
                    {
                        this.dictionaries = new TypeMap<long, ArrayBuilder>();
                    }
                    long F0 = K.GetId();
                    FieldType L = FieldType.CreateType(H);
                    this.dictionaries.e(F0, L.CreateBuilder());
                }
            }
            SchemaTable N = M;
            return N;
        }

        public RecordBatchBuilder BuildRecordBatch(MessageTable a, int b, int c, SchemaTable e)
        {
            FlatTable F = a.GetHeader();
            // The batch is read with the schema's version, so its entry sizes follow the schema
            // message rather than the batch's own metadata.
            RecordBatchBuilder H = new RecordBatchBuilder(F.rootOffset, F.data, e.GetVersion());
            // SetCounts must come before LoadFields, because LoadFields creates the data buffers
            // from the body offset that is set here.
            H.SetCounts(b, c);
            H.LoadFields(e);
            RecordBatchBuilder G = H;
            return G;
        }

        public RecordBatchBuilder BuildDictionaryBatch(MessageTable a, int b, int c, NamedFieldList e)
        {
            FlatTable F = a.GetHeader();
            // GetElementSize returns 4, so dictionary batches are always read with the version-4
            // entry sizes.
            RecordBatchBuilder H = new RecordBatchBuilder(F.rootOffset, F.data, e.GetElementSize());
            H.SetCounts(b, c);
            H.LoadDictionaryFields(e);
            RecordBatchBuilder G = H;
            return G;
        }

        public bool HasMoreData()
        {
            bool Q = true;
            bool flag = this.position >= this.length;
            if (flag)
            {
                Q = false;
            }
            // The walk also stops when the slice given by offset and length would run past the end
            // of the array.
            flag = this.offset + this.length > this.data.Length;
            if (flag)
            {
                Q = false;
            }
            return Q;
        }
    }
}
