/*
 * Walks a PropertyGrid's current entries through reflection on non-public members and replaces
 * each entry's attributes with whatever the visitor returns. Modify reads the grid's
 * currentPropEntries field. VisitGridEntryCollection visits each entry and recurses into its
 * ChildCollection, and VisitAttributeCollection overwrites the slots of the array behind each
 * entry's AttributeCollection. Because that array is edited in place, no new collection has to be
 * assigned to the entry; the caller repaints afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;

namespace MelmeTro.core
{
    class PropertyGridEntryModifier
    {
        private PropertyGrid _propertyGrid;
        private IAttributeVisitor _visitor;

        public PropertyGridEntryModifier(PropertyGrid propertyGrid, IAttributeVisitor visitor)
        {
            _propertyGrid = propertyGrid;
            _visitor = visitor;
        }

        public void Modify()
        {
            // Any exception from reflection or from the visitor is caught and ignored, so the walk
            // stops there and entries already visited keep their new attributes; a missing member
            // returns quietly.
            try
            {
                var propEntries = typeof(PropertyGrid).GetField("currentPropEntries", BindingFlags.NonPublic | BindingFlags.Instance);
                if (propEntries == null)
                    return;

                var myEntries = propEntries.GetValue(_propertyGrid) as ICollection;
                if (myEntries == null)
                    return;
                VisitGridEntryCollection(myEntries);
            }
            catch (Exception)
            {
            }
        }

        private void VisitGridEntryCollection(ICollection collection)
        {
            var enumerator = collection.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var gridEntry = enumerator.Current;
                VisitAttributeCollection(gridEntry);
                // Each parent is visited before its children, depth first; an entry without a
                // readable ChildCollection is treated as a leaf.
                var childCollectionProperty = gridEntry.GetType().GetProperty("ChildCollection", BindingFlags.NonPublic | BindingFlags.Instance);
                if (childCollectionProperty == null)
                    continue;
                var childCollectionGetMethod = childCollectionProperty.GetGetMethod(true);
                if (childCollectionGetMethod == null)
                    continue;
                var childCollection = childCollectionGetMethod.Invoke(gridEntry, null) as ICollection;
                if (childCollection != null)
                {
                    VisitGridEntryCollection(childCollection);
                }
            }
        }

        private void VisitAttributeCollection(object gridEntry)
        {
            if (gridEntry == null)
                return;
            var attributesProperty = gridEntry.GetType().GetProperty("Attributes", BindingFlags.NonPublic | BindingFlags.Instance);
            if (attributesProperty == null)
                return;
            var attributesGetMethod = attributesProperty.GetGetMethod(true);
            if (attributesGetMethod == null)
                return;
            var attributesCollection = attributesGetMethod.Invoke(gridEntry, null) as AttributeCollection;
            if (attributesCollection == null)
                return;

            // The private _attributes array of AttributeCollection is fetched so its slots can be
            // reassigned, while the collection object stays the same.
            var attributesField = typeof(AttributeCollection).GetField("_attributes", BindingFlags.Instance | BindingFlags.NonPublic);
            if (attributesField == null)
                return;

            var attributes = attributesField.GetValue(attributesCollection) as Attribute[];
            if (attributes == null)
                return;

            for (int i = 0; i < attributes.Length; i++)
            {
                if (_visitor == null)
                    return;
                var attribute = attributes[i];
                // Each slot receives the visitor's result, which may be the instance it already
                // held.
                attributes[i] = _visitor.Visit(attribute);
            }
        }
    }
}
