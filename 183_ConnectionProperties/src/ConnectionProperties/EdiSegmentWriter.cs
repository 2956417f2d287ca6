/*
 * A sealed EdiSegmentBase that calls E(0) once it is constructed and again after every base
 * ReleaseSegment, so both paths end in the same way.
 */
namespace ConnectionProperties
{
    internal sealed class EdiSegmentWriter : EdiSegmentBase
    {
        public EdiSegmentWriter(object parent, object owner) : base(parent, owner)
        {
            E(0);
        }

        public override void ReleaseSegment()
        {
            base.ReleaseSegment();
            E(0);
        }
    }
}
