/*
 * Declares a sealed internal subclass that adds no members of its own.
 */
namespace Records
{
    internal sealed class LabeledRecord : NamedRecord
    {
   
        /// <summary>
        /// Forwards both arguments unchanged to the base constructor.
        /// </summary>
        public LabeledRecord(int id, string name) : base(id,name) 
        {
          
        }

    }
}
