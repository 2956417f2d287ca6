/*
 * Holds four Segment buffers created with the object; ClearBuffers calls W on each of them in
 * turn, and no other member shown here reads or writes them.
 */
namespace QueryRewriting
{
#region Using directives

    using System;
    using Object = System.Object;
    using Type   = System.Type;

#endregion

    internal class SchemaBuffers
    {

        private Segment firstBuffer = new Segment();
        private Segment secondBuffer = new Segment();
        private Segment thirdBuffer = new Segment();
        private Segment fourthBuffer = new Segment();

        public SchemaBuffers() {}

        public void ClearBuffers()
        {
            firstBuffer.W();
            secondBuffer.W();
            thirdBuffer.W();
            fourthBuffer.W();
        }

    }
}
