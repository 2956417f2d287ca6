/*
 * Holds one key and its value as read from a configuration file; both are set once in the
 * constructor and are only read afterwards.
 */
using System;

namespace ConnectionProperties
{
    internal sealed class ConfigRelation
    {
        private string key;

        private string value;

        public ConfigRelation(String relationKey, String relationValue)
        {
            key = relationKey;
            value = relationValue;
        }

        public String GetKey()
        {
            return key;
        }

        public String GetValue()
        {
            return value;
        }
    }
}
