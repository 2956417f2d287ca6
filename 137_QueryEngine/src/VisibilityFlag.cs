/*
 * Holds one visibility flag, read through IsVisible.
 */
namespace QueryEngine
{
    class VisibilityFlag
    {
        private bool visible;

        public bool IsVisible() => visible;


    }
}
