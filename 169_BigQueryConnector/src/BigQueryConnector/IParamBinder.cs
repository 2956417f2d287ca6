/*
 * Binds an array of values to an array of parameters.
 */
namespace BigQueryConnector
{
    internal interface IParamBinder
    {
        void Bind(mCP[] parameters, object[] values);
    }
}
