/*
 * Declares resolving a format from arrays of names and values, plus a getter.
 */
using System;

namespace SapConnector
{
    interface IFormatResolver
    {
        String ResolveFormat(String[] names, String[] values);
        String GetFormat();

    }
}
