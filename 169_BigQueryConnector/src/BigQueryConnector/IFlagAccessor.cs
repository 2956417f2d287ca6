/*
 * Controls an on-off switch, with start, stop, reset and loading from bytes.
 */
namespace BigQueryConnector
{
    internal interface IFlagAccessor
    {
        bool IsEnabled();
        void SetEnabled(bool enabled);
        void Start();
        void Stop();
        void Load(byte[] data);
        void Reset();
    }
}
