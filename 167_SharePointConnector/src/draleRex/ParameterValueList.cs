/*
 * Gives oE of ParameterValue its own sealed name, adding no members.
 */
namespace draleRex {

    internal sealed class ParameterValueList : oE<ParameterValue>
    {
    }

}
