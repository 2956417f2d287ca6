/*
 * Represents a variable reference whose name fills both names of the base class. It clones by
 * copying base state and compares by name; NN reports false and NF gives no value.
 */
namespace ruo240C;

internal class KqJ : vdd, vdv
{
    private readonly string name;

    public KqJ(string variableName)
        : base(variableName, variableName, false)
    {
        name = variableName;
    }

    public override object Nl()
    {
        KqJ copy = new KqJ(name);
        copy.MK(this);
        object result = copy;
        return result;
    }

    public override bool Equals(string other)
    {
        if (!UK.Eq(other))
        {
            if (!KOR.O(other, this.I()))
            {
                return false;
            }
            return true;
        }
        return false;
    }

    public override bool NN()
    {
        bool result = false;
        return result;
    }

    public override GHU NF()
    {
        GHU result = null;
        return result;
    }
}
