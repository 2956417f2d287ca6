/*
 * Serializable parameter whose location is set to "formData".
 */
namespace fn220P
{
    internal class FormParameter : AbstractSerializableParameter<FormParameter>
    {
        public FormParameter()
        {
            this.wf("formData");
        }
    }
}
