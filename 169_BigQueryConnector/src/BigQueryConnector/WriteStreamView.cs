/*
 * Stream view levels, each tagged by XQH; Unspecified is 0, the value of an unset field.
 */
namespace BigQueryConnector
{
    internal enum WriteStreamView
    {
        [XQH("WRITE_STREAM_VIEW_UNSPECIFIED")] Unspecified = 0,
        [XQH("BASIC")] Basic = 1,
        [XQH("FULL")] Full = 2,
    }
}
