/*
 * Captures diagnosis from an entry tree; IEntryVisitor declares the same member.
 */
using System.Security.Cryptography;

namespace DataProviderSettings {
    internal interface IVisitorBase {
        void CaptureDiagnosis(IEntryTree tree);
    }
}
