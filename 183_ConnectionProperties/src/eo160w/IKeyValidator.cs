/*
 * Contract that checks a string value against a cAZ key and answers true or false.
 */
namespace eo160w
{
	internal interface IKeyValidator
	{
		bool Validate(cAZ key, string value);
	}
}
