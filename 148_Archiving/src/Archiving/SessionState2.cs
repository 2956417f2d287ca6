/*
 * Holds a session's revision, starting at zero, plus its own option list and text registry.
 */
namespace Archiving
{
    internal sealed class SessionState2:ClaimBase
    {
        public int Revision;
        public ObjectList Options=new ObjectList();
        public TextBuffer Registry=new TextBuffer();
        public SessionState2()
        {
            this.Revision=0;
        }
    }
}
