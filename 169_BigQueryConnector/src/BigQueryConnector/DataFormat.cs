/*
 * Data formats, each tagged by XQH with an uppercase string; Unspecified is 0, the value of any
 * unset DataFormat field.
 */
namespace BigQueryConnector
{
    internal enum DataFormat
    {
        [XQH("DATA_FORMAT_UNSPECIFIED")] Unspecified = 0,
        [XQH("AVRO")] Avro = 1,
        [XQH("ARROW")] Arrow = 2,
    }
}
