using System.Reflection;

namespace QueryEngine
{
    /// <summary>
    /// Provides token store.
    /// </summary>
    internal class TokenStoreFactory
    {
        /// <summary>
        /// Binds the token store interface and creates a token store delegate.
        /// </summary>
        /// <param name="name">Argument passed to the bound factory method.</param>
        /// <returns>ITokenStore wrapper of the object</returns>
        public IStringStore CreateTokenStore(string name)
        {
            object newObj = createMethod.Invoke(provider, new object[] { name });

            IStringStore result = new ReflectionTokenStore(newObj);

            return result;
        }

        private object provider = null;
        private MethodInfo createMethod;
    }
}
