/*
 * Three parameterless members, each returning a WRc; WfW's QJ returns this type.
 */
namespace rxo220u
{
    internal interface WfS
    {
        WRc Qu();
        WRc Qk();
        WRc QM();

    }
}
