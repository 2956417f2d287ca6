/*
 * Turns the input text into an HTML hyperlink whose href is the first parameter, and describes
 * itself as markup with one required url input.
 */
using System;

namespace Formatters {
    class LinkFormatter : FormatterBase, IFormatter {
        public string Describe() {
            string info = "<mirorel:info title='[rss:attr | " + HttpUtil.GetFormatterName(this) + "(url)]' desc='Creat" +
            "es a link to the resource specified by the paramete" +
            "r. The text represented by the attribute value is d" +
            "isplayed as a hyperlink.'>" +
            "<ns prefix=HTML             name=http://www.melmetro.com/formatters/" +
            "html />" +
            "<input name='url' desc='The location of the resourc" +
            "e.' required='true' /> " +
            "<output desc='The text represented by the attribut" +
            "e value displayed as a hyperlink.' /></mirorel:info>";
            return info;
        }

    override public String Apply(String inputString, String[] parameters) {
        string outputString;

        // Fewer than one parameter raises a ConfigException named after the formatter; a null
        // array throws on the Length access instead.
        if(parameters.Length < 1)
            throw new ConfigException(HttpUtil.GetFormatterName(this), "You must set one parameter.");

        // For parameter "/docs" and input "Docs" the result is <a href="/docs">Docs</a>; any
        // parameters after the first are ignored.
        outputString = "<a href=\"" + parameters[0] + "\">" + inputString + "</a>";
        return outputString;
    }
    }

}
