/*
 * Named string table that gives values by key, has a variant that takes a default, and lists its
 * keys.
 */
using CodeMessages;
namespace CodeMessages
{
    internal interface IStringLookup
    {
        string GetValue(string key);
        string GetValueOrDefault(string key, string defaultValue);
        string[] GetKeys();
        string GetName();
    }
}
