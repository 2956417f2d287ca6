/*
 * Declares a sealed internal class, derived from ParameterSetBase, holding a private string array.
 */
namespace dwo240f
{
    internal sealed partial class ParameterSet : ParameterSetBase
    {
        /// <summary>
        /// Has no initializer, so it is null until assigned.
        /// </summary>
        private string[] values;
    }
}
