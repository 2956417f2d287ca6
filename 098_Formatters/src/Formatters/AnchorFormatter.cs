/*
 * Wraps the input text in an HTML anchor element whose name attribute is the first parameter, and
 * describes itself as markup with one required url input.
 */
using System;

namespace Formatters {
    class AnchorFormatter : FormatterBase, IFormatter {
        public string Describe() {
            string info = "<mirorel:info title='[rss:attr | " + HttpUtil.GetFormatterName(this) + "(url)]' desc='Creates a named an" +
            "chor.'>" +
            "<ns prefix=HTML             name=http://www.melmetro.com/formatters/" +
            "html />" +
            "<input name='url' desc='The location of the resourc" +
            "e.' required='true' /> " +
            "<output desc='The named anchor.' /></mirorel:info>";
            return info;
        }

    override public string Apply(String inputString, String[] parameters) {
        string outputString;

        // At least one parameter is required and extra ones are ignored; a null array throws on
        // the Length access before this check can report.
        if(parameters.Length < 1)
            throw new ConfigException(HttpUtil.GetFormatterName(this), "You must set one parameter.");

        // For parameter "top" and input "Back" the result is <a name="top">Back</a>.
        outputString = "<a name=\"" + parameters[0] + "\">" + inputString + "</a>";
        return outputString;
    }
    }

}
