/*
 * Declares delegate signatures and field-only structs nested in a partial class, pairing a
 * callback with an enable flag, holding two endpoints side by side, and attaching a metadata value
 * to an integer.
 */
namespace App.Connector.Metadata
{
    internal partial class Handlers
    {
        public delegate byte[] ByteTransform(byte[] data, int count);

        public delegate void VoidCallback();

        public delegate int CountProvider();

        public struct HandlerEntry
        {
            public Handlers.Handler Callback;

            public bool Enabled;
        }

        public struct EndpointPair
        {
            public Handlers.Endpoint First;

            public Handlers.Endpoint Second;
        }

        public struct Tagged
        {
            public int Value;

            public Handlers.Metadata2 Info;
        }
    }
}
