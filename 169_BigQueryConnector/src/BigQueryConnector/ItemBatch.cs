/*
 * ItemBatch is a message type holding an optional SchemaMessage and a repeated list of mwz items.
 * Decoding reads tag 10 into the schema and passes each tag 18 to the items list through
 * itemsCodec, keeping every other tag in unknownFields.
 */
namespace BigQueryConnector {
    internal sealed partial class ItemBatch : IMessage<ItemBatch>, IHasDescriptor, System.IEquatable<ItemBatch>, IDeepCloneable<ItemBatch> {
        private static readonly MessageParser<ItemBatch> parser;
        private UnknownFieldSet unknownFields;
        private SchemaMessage schema;
        private static readonly FieldCodec<mwz> itemsCodec;
        private static System.Func<ItemBatch> factory;

        public static MessageParser<ItemBatch> Parser {
            get {
                MessageParser<ItemBatch> result = parser;
                return result;
            }
        }

        public static Descriptor Descriptor {
            get {
                Descriptor result = mwI.r().W()[12];
                return result;
            }
        }

        /// <summary>
        /// The list is readonly and created up front, so Items never returns null, and callers
        /// change the list in place rather than replace it.
        /// </summary>
        private readonly RepeatedField<mwz> items = new RepeatedField<mwz>();
        public ItemBatch() {
        }

        public ItemBatch Clone() {
            ItemBatch result = new ItemBatch(this);
            return result;
        }

        public SchemaMessage Schema {
            get {
                SchemaMessage result = schema;
                return result;
            }

            set {
                schema = value;
            }
        }

        /// <summary>
        /// Returns the same list instance every time; there is no setter.
        /// </summary>
        public RepeatedField<mwz> Items {
            get {
                RepeatedField<mwz> result = items;
                return result;
            }
        }

        public override bool Equals(object other) {
            bool result = Equals(other as ItemBatch);
            return result;
        }

        public override string ToString() {
            string result = MessageFormatter.D((IHasDescriptor)this);
            return result;
        }

        public void MergeFrom(CodedInput input) {
            uint tag;
            while ((tag = input.s()) != 0u) {
                switch (tag) {
                case 10u:
                    // The schema is created only when absent, so a second tag 10 in the same input
                    // is read into the existing SchemaMessage instance, not a new one.
                    if (schema == null) {
                        schema = new SchemaMessage();
                    }

                    input.N(schema);
                    break;
                case 18u:
                    // Each tag 18 is handed to items.t with itemsCodec. Tag 18 is field 2 with the
                    // length-delimited wire type, (2 << 3) | 2.
                    items.t(input, itemsCodec);
                    break;
                default:
                    unknownFields = UnknownFieldSet.E(unknownFields, input);
                    break;
                }
            }
        }

        private static ItemBatch CreateInstance() {
            ItemBatch result = new ItemBatch();
            return result;
        }
    }
}
