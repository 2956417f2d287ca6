/*
 * Declares five methods that each take a string; D also takes an int first.
 */
namespace App.CertificateSelection
{
    interface IMessageSink
    {
        void M(string data);

        void V(string data);

        void D(int context, string reason);

        void Y(string data);

        void A(string data);
    }
}
