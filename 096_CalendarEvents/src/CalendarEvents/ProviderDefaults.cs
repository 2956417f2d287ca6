/*
 * An empty class with only a public parameterless constructor and no fields or methods.
 */
namespace CalendarEvents
{
    class ProviderDefaults
    {
        public ProviderDefaults()
        {
        }
    }
}
