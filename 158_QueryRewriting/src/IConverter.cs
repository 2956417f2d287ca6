/*
 * Generic conversion from a ConfigSource into a value of type T.
 */
namespace QueryRewriting {
	internal interface IConverter<T>
	{
		T Convert(ConfigSource source);
	}
}
