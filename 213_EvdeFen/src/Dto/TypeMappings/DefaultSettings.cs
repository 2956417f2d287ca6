/*
 * Declares an internal settings class with only an empty constructor.
 */
namespace Dto.TypeMappings
{
    internal class DefaultSettings {
        public DefaultSettings()
        {

        }
    }
}
