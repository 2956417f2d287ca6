/*
 * Declares a journal that writes name, value and detail entries and opens sections by name and
 * mode. It also declares a lookup chain that resolves sources by name and finds sections.
 */
using System;


namespace SapConnector
{
    interface IJournalWriter
    {
        void WriteJournal(string name, String value, String detail);

        IJournalSection OpenSection(String name, int mode);
    }
    interface IChainedSource : ISourceLookup
    {
        ChainSource GetChain();
    }
    interface ISourceLookup
    {
        ISourceLookup Resolve(String name);

        IJournalSection Find(String name, int mode);
    }
}
