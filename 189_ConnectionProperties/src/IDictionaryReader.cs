using System.Collections;
using System.Collections.Generic;

namespace ConnectionProperties
{
	interface IDictionaryReader
	{
		/// <summary>
		/// Returns the nested type IValueSource declared inside OAuthManager.
		/// </summary>
		OAuthManager.IValueSource ReadDictionary(IDictionary values);
    }
}
