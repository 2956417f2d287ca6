/*
 * Gives these DynamoDB provider properties a string form, built by a property reader over this
 * object and its mode.
 */
namespace evdefen.amazondynamodb {

    internal class AmazonDynamoDBProperties : evdefen.provider.ProviderProperties {

        /// <summary>
        /// Handed to the reader on every ToString call; the default is 1.
        /// </summary>
        internal int mode = 1;
        internal AmazonDynamoDBProperties() { }

        public override string ToString() {
            evdefen.provider.ProviderPropertyReader reader = new evdefen.provider.ProviderPropertyReader(this, this.mode);
            string retValue = reader.ToString();
            return retValue;
        }
    }
}
