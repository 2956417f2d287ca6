using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;

namespace EvdeFen
{
    /// <summary>
    /// The typed settings behind a connection-string builder. A derived class declares one field a
    /// setting and lists them, in keyword order, as "field=Display Name"; each setting starts at
    /// the DefaultValue that the builder's property of that display name declares. Setting names
    /// are matched without case and whitespace, so "Auth Scheme", "authscheme" and "AUTH SCHEME"
    /// are one setting.
    /// </summary>
    internal abstract class BuilderSettings
    {
        private static readonly Regex whitespace = new Regex(@"\s+");

        private readonly FieldInfo[] fields;
        private readonly string[] displayNames;
        private readonly object[] defaults;
        private readonly Dictionary<string, int> index = new Dictionary<string, int>();

        protected BuilderSettings(Type builder, string[] settings)
        {
            fields = new FieldInfo[settings.Length];
            displayNames = new string[settings.Length];
            defaults = new object[settings.Length];
            var declared = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            foreach (PropertyDescriptor property in TypeDescriptor.GetProperties(builder))
            {
                var value = (DefaultValueAttribute)property.Attributes[typeof(DefaultValueAttribute)];
                if (value != null && property.ComponentType == builder)
                    declared[property.DisplayName] = value.Value;
            }
            for (int i = 0; i < settings.Length; i++)
            {
                int eq = settings[i].IndexOf('=');
                fields[i] = GetType().GetField(settings[i].Substring(0, eq), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                displayNames[i] = settings[i].Substring(eq + 1);
                object value;
                declared.TryGetValue(displayNames[i], out value);
                defaults[i] = value;
                index[Normalize(displayNames[i])] = i;
            }
            ResetAll();
        }

        private static string Normalize(string name)
        {
            return whitespace.Replace(name ?? "", "").ToLowerInvariant();
        }

        private int Find(string name)
        {
            int i;
            return index.TryGetValue(Normalize(name), out i) ? i : -1;
        }

        /// <summary>
        /// Gives every setting its declared default.
        /// </summary>
        protected void ResetAll()
        {
            for (int i = 0; i < fields.Length; i++)
                fields[i].SetValue(this, defaults[i]);
        }

        /// <summary>
        /// Gives one setting its declared default; false for a name that is no setting.
        /// </summary>
        protected bool Reset(string name)
        {
            int i = Find(name);
            if (i < 0)
                return false;
            fields[i].SetValue(this, defaults[i]);
            return true;
        }

        /// <summary>
        /// The display names of all settings, in keyword order.
        /// </summary>
        protected List<string> Names()
        {
            return new List<string>(displayNames);
        }

        protected bool Has(string name)
        {
            return Find(name) >= 0;
        }

        protected bool TryGet(string name, out object value)
        {
            int i = Find(name);
            value = i < 0 ? null : fields[i].GetValue(this);
            return i >= 0;
        }

        /// <summary>
        /// Stores the value, converted to the setting's type with the invariant culture, so that
        /// "True" and "60" read from a connection string set a bool and an int.
        /// </summary>
        protected bool TrySet(string name, object value)
        {
            int i = Find(name);
            if (i < 0)
                return false;
            Type type = fields[i].FieldType;
            fields[i].SetValue(this, value == null || type.IsInstanceOfType(value) ? value : Convert.ChangeType(value, type, CultureInfo.InvariantCulture));
            return true;
        }

        /// <summary>
        /// The display name of a setting, or null for a name that is no setting.
        /// </summary>
        protected string DisplayName(string name)
        {
            int i = Find(name);
            return i < 0 ? null : displayNames[i];
        }
    }
}
