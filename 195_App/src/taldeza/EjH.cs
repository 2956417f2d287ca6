/*
 * Stores an integer pair and its handler in the next slot of the state's table, handing off to Ym
 * once the counter reaches 100.
 */
namespace taldeza
{
    internal partial class EjH
    {
        private static void gz(EjH.sA state,
          int first,
          int second,
          EjH.hc handler)
        {
            EjH.hu entry = new EjH.hu();
            // The counter advances before the check, so the slot after the current count gets
            // filled and index 99 is the last one written.
            state.t++;
            bool withinLimit = state.t < 100;
            if (!withinLimit)
            {
                EjH.Ym(state, handler);
            }
            else
            {
                state.F[state.t] = entry;
                entry.b = first;
                entry.l = second;
                entry.h = handler;
            }
        }
    }
}
