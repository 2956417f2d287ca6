/*
 * Holds a parameterised statement that is prepared once and then executed. ha builds the prepare
 * command only when none is cached, and gX builds the execute command carrying the cached one. x
 * swaps in new parameters and resets when their types change. te converts reported update counts
 * for ht, and hf releases the statement name.
 */
using System;

namespace pelnefen
{
internal class Qmx : QIj
{
    public Qmx (string b, bool c, QIy e, string f) : base(e, b, f)
    {
        useStatementName = c;
    }

    /// <summary>
    /// Only current parameters whose F() is 2 are compared. Any of these counts as a change: the
    /// new list is too short, the new F() at that index is not 2, or A() differs.
    /// </summary>
    private bool ParametersChanged (AeW newParameters)
    {
        bool changed = false;

        for(int index = 0; index < parameters.W() && !changed; ++index)
        {
            AeV current = parameters.o(index);

            if (current.F() != 2)
            {
                continue;
            }

            changed = newParameters.W() <= index || newParameters.o(index).F() != 2 || newParameters.o(index).A() != current.A();
        }

        bool result = changed;

        return result;
    }

    internal void x (AeW b, int c, bool e)
    {
        bool reset = preparedCommand == null || parameters == null || this.ParametersChanged(b);

        if (reset)
        {
            this.F();
        }

        parameters = b;
        this.commandFlags = c;
        this.F(e);
    }

    protected internal override void hq ()
    {
        preparedCommand = null;
        parameters = null;
        updateCounts = null;
    }

    protected internal override Qsl gX (QsK b, bool c)
    {
        Qsh  command = new Qsh(QsK.deI, c, this.H(), this.Q(), this, parameters, preparedCommand, statementName, this.commandFlags);

        return command;
    }

    /// <summary>
    /// Returns null while a prepared command is cached, meaning there is nothing to prepare. The
    /// new command is cached only when its x() is false; otherwise preparation repeats on the next
    /// call.
    /// </summary>
    protected internal override Qsl ha ()
    {
        Qsl  result;

        if (preparedCommand != null)
        {
            result =  null;
        }
        else
        {
            statementName = this.d()?this.n() : "";

            Qsh command = new Qsh(QsK.dfc, false, this.H(), this.Q(), this, parameters, null, statementName, this.commandFlags);

            if (!command.x())
            {
                preparedCommand = command;
            }

            result = command;
        }

        return result;
    }

    /// <summary>
    /// Counts that Qhe.Q cannot read become -1; a null array leaves the previous counts.
    /// </summary>
    protected internal override void te (long[] b)
    {
        if (b == null)
        {
            return;
        }

        updateCounts = new int[b.Length];

        for(int index = 0; index < b.Length; index++)
        {
            string count = this.Q().wJ(Convert.ToString(b[index]));

            updateCounts[index] = Qhe.Q(count, -1);
        }
    }

    protected internal override int[] ht ()
    {
        int[]  result = this.updateCounts;

        return result;
    }

    public bool d ()
    {
        bool result = this.useStatementName;

        return result;
    }

    protected internal override void hf ()
    {
        this.Q().G(statementName, this);
        statementName = null;
    }

    private AeW parameters;
    private bool useStatementName;
    private int[] updateCounts;
    private string statementName;
    private Qsh preparedCommand;
    private int     commandFlags = 0;
}
}
