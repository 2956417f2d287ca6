/*
 * Holds eight independent public boolean flags that carry no logic of their own and all start
 * false.
 */
namespace QueryEngine
{
    internal class OptionFlags
    {

        public bool enabled;

        public bool readOnly;

        public bool cached;

        public bool hidden;

        public bool temporary;

        public bool persistent;

        public bool shared;

        public bool locked;

    }

}
