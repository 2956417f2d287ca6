/*
 * Stores two integers and a handler as an entry in the table at its incremented count.
 */
namespace DataProviderSettings
{
internal partial class EntryPusher
{
    private static void PushEntry(EntryTable table, int first, int second, Handler handler)
    {
        Entry entry = new Entry();
        table.S++;
        // Once the count reaches 100, nothing is stored and the table and handler go to DP.
        bool hasRoom = table.S < 100;
        if (!hasRoom)
        {
            DP(table, handler);
        }
        else
        {
            table.t[table.S] = entry;
            entry.o = first;
            entry.v = second;
            entry.O = handler;
        }
    }
}
}
