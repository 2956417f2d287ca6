/*
 * Keeps an enumerable, named set of parameters that can be found, read, set, added, removed and
 * cleared by name.
 */
using System.Collections;
using System.Collections.Generic;
using System.Security;

namespace AccessDataProvider {
    internal interface IParameterList : IEnumerable<IParameterItem>, IEnumerable {
        string GetName();
        int GetCount();
        bool IsReadOnly();

        IParameterItem Find(string name);

        object GetValue(string name);

        /// <summary>
        /// SetValue returns an object rather than void.
        /// </summary>
        object SetValue(string name, object value);

        IParameterItem Add(string name, object value);

        /// <summary>
        /// The typed Add overload fixes a JetDataType; the two-argument form leaves the type to the
        /// implementation.
        /// </summary>
        IParameterItem Add(
            string name,
            JetDataType dataType,
            object value
        );

        void AddRange(IEnumerable<IParameterItem> items);

        /// <summary>
        /// Remove returns an IParameterItem instead of a bool.
        /// </summary>
        IParameterItem Remove(string name);

        void Clear();
    }
}
