/*
 * Rewrites named @parameters in a statement into positional $1, $2, ... parameters, then reorders
 * the bound parameters to match. V must run first, to record the statement's two interval targets
 * and its assignment items. The Ok overrides then replace each parameter expression, giving one
 * shared position to each lower-cased name through the parameters map. G copies the caller's
 * parameters into position order with the recorded type and assigned flag, and T fails if a
 * recorded name has no bound parameter.
 */
using System;

namespace pelnefen
{
internal class QmQ : mB
{
    public void V (AmA statement)
    {
        if (statement is Asj)
        {
            firstIntervalTarget = ((Asj)statement).W();
            this.secondIntervalTarget = ((Asj)statement).K();
            Braretec<Amr> items = ((Asj)statement).Xe().o();
            try
            {
                while (items.MoveNext())
                {
                    Amr item = items.Current;

                    if (item is APl)
                    {
                        assignments.Add((APl)item);
                    }
                }
            }
            finally
            {
                if (items != null)
                {
                    ((IDisposable)items).Dispose();
                }
            }
        }
    }

    private Ann ToPositionalParameter (AmK expression, bool isAssigned)
    {
        Ann  named = (Ann)expression;
        string name = named.W();

        if (!hP.ul(name) && name.StartsWith("@"))
        {
            name = FeQ.n(name, 1);
        }

        string key = name.ToLower();
        Object[] entry;
        int position;

        if (parameters.ContainsKey(key))
        {
            entry = parameters.K(key);
            position = (int)entry[1];
        }
        else
        {
            position = nextPosition++;

            entry = new Object[]{ -99, position, isAssigned };
            parameters.o(key, entry);
        }

        // Either interval target sets type 16 on the shared entry, even when the name was first
        // seen elsewhere.
        if (firstIntervalTarget == expression || this.secondIntervalTarget == expression)
        {
            entry[0] = 16;
        }

        Ann positional = new Ann("$" + Convert.ToString(position));

        return positional;
    }

    /// <summary>
    /// An assignment whose value is a parameter keeps its target and gets the positional parameter.
    /// It counts as assigned only if V collected this exact item, compared by reference.
    /// </summary>
    protected override Amr Ok (Amr b)
    {
        Amr result;

        if (b is APl)
        {
            AmK value = ((APl)b).Xh();

            if (AyF.T(value))
            {
                bool  isAssigned = false;
                Braretec<APl> items = assignments.o();

                try
                {
                    while (items.MoveNext())
                    {
                        if (items.Current == b)
                        {
                            isAssigned = true;
                            break;
                        }
                    }
                }
                finally
                {
                    if (items != null)
                    {
                        ((IDisposable)items).Dispose();
                    }
                }

                var parameter = this.ToPositionalParameter(value, isAssigned);

                result = new APl(b.W(), parameter);
            }
            else
            {
                result = base.Ok(b);
            }
        }
        else
        {
            result = base.Ok(b);
        }

        return result;
    }

    /// <summary>
    /// Parameters outside assignments are never marked assigned.
    /// </summary>
    protected override AmK Ok (AmK b)
    {
        AmK result;

        if (!AyF.T(b))
        {
            result = base.Ok(b);
        }
        else
        {
            result = this.ToPositionalParameter(b, false);
        }

        return result;
    }

    /// <summary>
    /// Null entries, such as unfilled slots, are skipped; a name with no match under hP.@is throws.
    /// </summary>
    public void T (AeW boundParameters)
    {
        foreach(string name in parameters.H())
        {
            bool found = false;
            Braretec<AeV> items = boundParameters.o();

            try
            {
                while (items.MoveNext())
                {
                    AeV parameter = items.Current;

                    if (parameter == null)
                    {
                        continue;
                    }

                    found = hP.@is(parameter.l(), name);
                    if (found)
                    {
                        break;
                    }
                }
            }
            finally
            {
                if (items != null)
                {
                    ((IDisposable)items).Dispose();
                }
            }

            if (!found)
            {
                throw new Exception("Unable to bind the parameter  @" + name);
            }
        }
    }

    /// <summary>
    /// Source parameters with an unseen name are dropped. The rest are copied with d() and stored
    /// at position minus one, so $1 lands at index 0. T validates the result before it is returned.
    /// </summary>
    public AeW G (AeW source)
    {
        AeW ordered = new AeW(parameters.I());

        ordered.d(parameters.I());

        for(int n = 0; n < source.W(); n++)
        {
            AeV parameter = source.o(n);
            string key = parameter.l().ToLower();

            if (!parameters.ContainsKey(key))
            {
                continue;
            }

            Object[] entry = parameters.K(key);
            int  type = (int)entry[0];
            int  index = ((int)entry[1]) - 1;

            parameter = (AeV)parameter.d();
            // Only entries whose type was set, such as 16 for interval targets, change the copy's
            // type.
            if (type != -99)
            {
                parameter.A(type);
                parameter.F(parameter.x());
            }

            bool isAssigned = (bool)entry[2];

            if (isAssigned)
            {
                parameter.Q(2);
            }

            ordered.A(index,parameter);
        }

        this.T(ordered);

        AeW result = ordered;

        return result;
    }

    private AmK secondIntervalTarget;
    private AmK firstIntervalTarget;
    private int nextPosition = 1;
    private FFj <string, Object[]> parameters = new FFj <string, Object[]>();
    private Ams <APl> assignments = new Ams <APl>();
}
}
