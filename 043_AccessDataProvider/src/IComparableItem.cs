/*
 * Makes items comparable to one another and gives access to their counter, integer value and
 * owning column, with Attach and Detach.
 */
using System;

namespace AccessDataProvider {
    internal interface IComparableItem : IComparable<IComparableItem> {
        CounterValueBase GetCounter();
        void SetCounter(CounterValueBase counter);
        IntegerValueBase GetIntegerValue();
        void SetIntegerValue(IntegerValueBase value);
        IDataColumn GetColumn();
        void Attach();
        void Detach();
    }
}
