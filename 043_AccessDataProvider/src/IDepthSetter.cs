/*
 * Sets an integer depth on the implementing object.
 */
namespace AccessDataProvider {
    internal interface IDepthSetter {
        void SetDepth(int depth);
    }
}
