/*
 * Rewrites the attributes of a PropertyGrid's live entries in place, through reflection on
 * non-public WinForms members. ApplyFilterToEntries reads the grid's current entry collection, and
 * ApplyToCollection visits each entry and recurses into its child collection. ApplyToEntry then
 * runs every attribute of the entry through the filter. Whenever an expected member is missing or
 * of another type, the walk stops quietly, and any exception is swallowed, so a framework without
 * these members simply sees no change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using System.ComponentModel;

namespace QueryEngine
{
    /// <summary>
    /// Attributes Manager
    /// </summary>
    sealed class PasswordEntryUpdater
    {
        private AttributeFilterBase filter;
        private PropertyGrid propertyGrid;
        public PasswordEntryUpdater(PropertyGrid grid, AttributeFilterBase attributeFilter)
        {
            propertyGrid = grid;
            this.filter = attributeFilter;
        }

        /// <summary>
        /// Replaces attributes of the specified PropertyGridEntrys
        /// </summary>
        public void ApplyFilterToEntries()
        {
            try
            {
                // currentPropEntries is a private field of PropertyGrid; if it is absent, the
                // method returns without changes.
                FieldInfo fi = typeof(PropertyGrid).GetField("currentPropEntries", BindingFlags.NonPublic |
                    BindingFlags.Instance);
                if (fi == null)
                {
                    return;
                }
                ICollection col = fi.GetValue(propertyGrid) as ICollection;
                if (col == null)
                {
                    return;
                }
                this.ApplyToCollection(col);

            }
            catch (Exception)
            {
                //silently ignore internal errors
            }
        }

        private void ApplyToCollection(ICollection entries)
        {
            IEnumerator iEn = entries.GetEnumerator();

            while (iEn.MoveNext())
            {

                var item = iEn.Current;
                this.ApplyToEntry(item);
                // ChildCollection is read through its non-public getter, and nesting is followed
                // by recursion, one level per call.
                var fColl = item.GetType().GetProperty("ChildCollection", BindingFlags.NonPublic |
                  BindingFlags.Instance);
                if (fColl == null)
                {
                    continue;
                }
                var getter = fColl.GetGetMethod(true);
                if (getter == null)
                {
                    continue;
                }
                var coll = getter.Invoke(item, null) as ICollection;
                if (coll != null)
                {
                    this.ApplyToCollection(coll);
                }
            }
        }

        private void ApplyToEntry(object entry)
        {
            if (entry == null)
            {
                return;
            }

            var fAttr = entry.GetType().GetProperty("Attributes", BindingFlags.NonPublic |
              BindingFlags.Instance);
            if (fAttr == null)
            {
                return;
            }

            var getter = fAttr.GetGetMethod(true);
            if (getter == null)
            {
                return;
            }
            var attributes = getter.Invoke(entry, null) as AttributeCollection;
            if (attributes == null)
            {
                return;
            }

            // The private array behind the AttributeCollection is edited directly, so the
            // collection object the grid already holds sees the new attributes without being
            // replaced.
            var array = typeof(AttributeCollection).GetField("_attributes", BindingFlags.NonPublic |
             BindingFlags.Instance);
            if (array == null)
            {
                return;
            }
            var pairs = array.GetValue(attributes) as Attribute[];
            if (pairs == null)
            {
                return;
            }

            for (int i = 0; i < pairs.Length; ++i)
            {
                // A null filter stops before any element is replaced.
                if (this.filter == null)
                {
                    return;
                }
                var attr = pairs[i];
                pairs[i] = this.filter.ReplacePasswordAttribute(attr);
            }
        }
    }
}
