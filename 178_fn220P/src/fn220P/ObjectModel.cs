/*
 * Object schema model holding a name, a type, a list of required names and a map of property
 * schemas. Required marks are kept in sync in both directions, so SetRequired and AddProperty can
 * be called in either order.
 */
using System;

namespace fn220P
{
    internal class ObjectModel : AbstractModel
    {
        private string type;

        private kty<string> required;

        private kuf<string, Iuz> properties;

        private string name;

        public void SetName(string value)
        {
            this.name = value;
        }

        public void SetType(string value)
        {
            type = value;
        }

        /// <summary>
        /// value must not be null once properties exist, since it is iterated; names with no
        /// matching property are skipped.
        /// </summary>
        public void SetRequired(kty<string> value)
        {
            required = value;
            if (properties != null)
            {
                foreach (string propertyName in value)
                {
                    Iuz property = properties.t(propertyName);
                    if (property != null)
                    {
                        property.wy(true);
                    }
                }
            }
        }

        public void AddProperty(string key, Iuz property)
        {
            // A null property is dropped silently and never added to the map.
            if (property == null)
            {
                return; 
            }

            if (properties == null)
            {
                properties = new kuf<string, Iuz>();
            }

            // Example: after SetRequired with "id", adding "id" calls wy(true) on that property,
            // while adding "name" leaves its flag as it was.
            if (required != null)
            {
                foreach (string requiredName in required)
                {
                    if (key.Equals(requiredName))
                    {
                        property.wy(true);
                    }
                }
            }

            properties.a(key, property);
        }

        public kuf<string, Iuz> GetProperties()
        {
            kuf<string, Iuz> result = properties;
            return result;
        }

        /// <summary>
        /// A null map is ignored; otherwise every entry goes through AddProperty, so entries are
        /// added to the current map and required marks apply.
        /// </summary>
        public void SetProperties(kuf<string, Iuz> value)
        {
            if (value != null)
            {
                ktg keys = value.e();
                while (keys.wk())
                {
                    string key = (string)keys.ww();
                    AddProperty(key, value.t(key));
                }
            }
        }

        private bool isSimple = false;

        public ObjectModel()
        {
        }
    }
}
