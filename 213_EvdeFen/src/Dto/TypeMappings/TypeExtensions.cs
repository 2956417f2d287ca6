/*
 * Provides an extension that unwraps Nullable<T> to T, so int? gives int, and leaves every other
 * type unchanged.
 */
using System;

namespace Dto.TypeMappings
{
    internal static class TypeExtensions
    {
        public static Type GetNonNullableType(this Type type)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
            {
                return type.GetGenericArguments()[0];
            }

            return type;
        }
    }
}
