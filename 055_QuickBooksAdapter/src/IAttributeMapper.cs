/*
 * Maps one System.Attribute to another and returns the mapped attribute.
 */
using System;

namespace QuickBooksAdapter {
    interface IAttributeMapper {
        Attribute Map(Attribute attribute);
    }
}
