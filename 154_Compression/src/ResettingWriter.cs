/*
 * Builds a translator whose component type is set to 0 at construction and again after every
 * ResetSettings call.
 */
namespace Compression
{
    internal sealed class ResettingWriter : EdiTranslator
    {
        public ResettingWriter(object listener, object settings) : base(listener, settings)
        {
            SetComponentType(0);
        }

        public override void ResetSettings()
        {
            base.ResetSettings();
            SetComponentType(0);
        }

    }
}
