/*
 * Result of MessageReader.ReadMessage for one message. It holds the parsed metadata table, where
 * that message's body starts in the source array, and how long the body is. The offset and length
 * are the same two int values that BuildRecordBatch and BuildDictionaryBatch take and hand to
 * RecordBatchBuilder.SetCounts, where data buffer entries are resolved against them.
 */
using System;

namespace DataProviders
{
    /// <summary>
    /// Metadata message containing schema and buffer layout/offset information.
    /// 
    /// See the <code>rbfArrow</code> Flatbuffer definition file for understanding the message structure.
    /// https://github.com/apache/arrow/blob/master/format/Message.fbs
    /// 
    /// Typically application code only needs to use:
    /// GetMessage() - to initialize the schema
    /// 
    /// For the curious, the exmaple protocol definition might look like:
    /// 
    /// Metadata Message
    /// | version: [short]
    /// | headerType: [byte] - (None:0, Schema:1, DictionaryBatch:2, RecordBatch:3, Tensor:4)
    /// | header: [message]
    /// | bodyLength: [long]
    /// | customMetadata: [TextEntry]
    /// 
    /// First Schema message
    /// | + version: [short] = 4
    /// | + headerType: [byte] = 1
    /// | + header: [Schema]
    /// |    -> endianess: [short] = 0
    /// |    -> fields: [Field]
    /// |       -> name: [string] = "column1"
    /// |       -> nullable: [boolean] = true
    /// |       -> type: [byte] = 2
    /// |       -> dictionary: [DictionaryEncoding] = null
    /// |       -> children: [Field] = []
    /// |       -> layout: [VectorBuffer]
    /// |          -> type: [byte] = 1 (VALIDITY)
    /// |          -> bitWidth: [int] = 1
    /// |       -> layout: [VectorBuffer]
    /// |          -> type: [byte] = 0 (TYPE)
    /// |          -> bitWidth: [int] = 32
    /// | + bodyLength = 0
    /// | + customMetadata = null
    /// 
    /// Second RecordBatch message
    /// | + version: [short] = 4
    /// | + headerType: [byte] = 3
    /// | + header: [RecordBatch]
    /// |    -> length: [long] = 5
    /// |    -> nodes: [FieldNode]
    /// |       -> length: [long] = 5
    /// |       -> nullCount: [long] = 1
    /// |    -> buffers: [Buffer]
    /// |       -> offset: [long] = 0
    /// |       -> length: [long] = 16
    /// |       -> offset: [long] = 16
    /// |       -> length: [long] = 64
    /// | + bodyLength: [long] = 80
    /// | + customMetadata: [TextEntry] = null
    /// </summary>
    internal class MessageInfo
    {
        /// <summary>
        /// Absolute index into the same byte array as the message. ReadMessage sets it to the
        /// metadata start plus the metadata length.
        /// </summary>
        private int bodyOffset;

        /// <summary>
        /// Body length taken from the metadata, narrowed from long to int by ReadMessage.
        /// </summary>
        private int bodyLength;

        private MessageTable message;

        /// <summary>
        /// The argument order is message, then offset, then length, matching the call in
        /// ReadMessage.
        /// </summary>
        public MessageInfo(MessageTable a, int b, int c)
        {
            this.bodyOffset = b;
            this.bodyLength = c;
            this.message = a;
        }

        /// <summary>
        /// Gets the message included in the metadata. Could be a schema or a recordIndex.
        /// </summary>
        /// <returns></returns>
        public MessageTable GetMessage()
        {
            MessageTable hsM = this.message;
            return hsM;
        }

        /// <summary>
        /// Gets the offset to the body length within the buffer.
        /// </summary>
        /// <returns></returns>
        public int GetBodyOffset()
        {
            // Example: metadata that starts at 8 and is 200 long gives 208.
            int a = this.bodyOffset;
            return a;
        }

        /// <summary>
        /// Gets the body length.
        /// </summary>
        /// <returns></returns>
        public int GetBodyLengthValue()
        {
            // This is 0 when the metadata has no body-length field.
            int a = this.bodyLength;
            return a;
        }
    }
}
