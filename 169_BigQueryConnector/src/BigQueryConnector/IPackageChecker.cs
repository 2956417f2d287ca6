/*
 * Verifies a package by name and stores named byte data.
 */
namespace BigQueryConnector
{
    internal interface IPackageChecker
    {
        bool Verify(Pkg package, string name);
        void Store(string name, byte[] data);
    }
}
