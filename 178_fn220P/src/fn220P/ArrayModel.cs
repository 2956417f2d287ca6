/*
 * Array schema model that records its type (initially "array"), its description and its item
 * schema; it exposes only setters, and the title, reference and extensions come from
 * AbstractModel.
 */
namespace fn220P
{
    internal class ArrayModel : AbstractModel
    {
        private string type;

        private string description;

        private Iuz items;

        public ArrayModel()
        {
            type = "array";
        }

        public void SetType(string value)
        {
            type = value;
        }

        public void SetDescription(string value)
        {
            this.description = value;
        }

        public void SetItems(Iuz value)
        {
            items = value;
        }
    }
}
