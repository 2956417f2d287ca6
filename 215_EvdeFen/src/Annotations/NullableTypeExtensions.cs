/*
 * Unwraps Nullable<T> to T, e.g. int? to int; any other type is returned unchanged.
 */
using System;

namespace Annotations
{
	internal static class NullableTypeExtensions
	{
		public static Type GetUnderlyingType(this Type type)
		{
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
			{
				return type.GetGenericArguments()[0];
			}
			return type;
		}
	}
}
