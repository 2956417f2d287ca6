/*
 * Pairs a gLt with an LAy fixed at construction; x and i return those same stored references
 * rather than copies, and neither field can be reassigned.
 */
using dds240O;

namespace dds240O
{
/// <summary>
/// DmlStmtGenerator class.
/// </summary>
public sealed class gtz
{
    private readonly gLt command;
    private readonly LAy statement;

    public gtz(gLt cmd, LAy delSt)
    {
        command = cmd;
        this.statement = delSt;
    }

    public gLt x()
    {
        gLt clone_v = command;
        return clone_v;
    }

    public LAy i()
    {
        LAy clone_n = this.statement;
        return clone_n;
    }
}
}
