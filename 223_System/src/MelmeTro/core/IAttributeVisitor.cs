/*
 * Maps one attribute to a replacement, possibly the same instance.
 */
using System;

namespace MelmeTro.core
{
    interface IAttributeVisitor
    {
        Attribute Visit(Attribute attribute);
    }
}
