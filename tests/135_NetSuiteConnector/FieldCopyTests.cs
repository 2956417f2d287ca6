using Xunit;

namespace Backend.Tests.NetSuite135
{
    /// <summary>
    /// The field descriptor copy of part 135 derives the short name on the copy, not the source.
    /// </summary>
    public class FieldCopyTests
    {
        [Fact]
        public void CopyDerivesShortNameOnTarget()
        {
            var source = new global::dno230Y.qJs { D = "Parent_name", c = "_listRecord" };
            var target = new global::dno230Y.qJs { u = "stale" };
            source.a(target);
            Assert.Equal("parent", target.u);
            Assert.Equal("", source.u);
        }
    }
}
