/*
 * Adds nothing to AoF, exposing its behaviour under another class name.
 */
namespace valritec
{
    #region fromdatetime
    internal class Ali : AoF
    {
    }
    #endregion
}
