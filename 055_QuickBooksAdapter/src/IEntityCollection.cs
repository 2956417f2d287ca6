/*
 * Element list that extends IList<IElement>. It adds Count and Capacity as methods, start and end
 * positions, indexed access, append and prepend, cloning, bulk add, a version number and resizing.
 */
using System;
using System.Collections.Generic;

namespace QuickBooksAdapter {
    interface IEntityCollection : IList<IElement>, ICollection<IElement>, IEnumerable<IElement>, System.Collections.IEnumerable {
        /// <summary>
        /// Count() as a method hides the inherited Count property. A class cannot have both under
        /// one name, so implementers provide one of them explicitly.
        /// </summary>
        int Count();
        int GetStart();
        int GetEnd();
        IElement ItemAt(int index);
        void Append(IElement item);
        void Prepend(IElement item);
        IEntityCollection Clone();
        int Capacity();
        void AddRange(IEntityCollection items);
        int Version();
        void Resize(int size);
    }
}
