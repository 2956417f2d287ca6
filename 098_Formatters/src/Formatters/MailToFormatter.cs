/*
 * Builds a mailto hyperlink around the input text, using the first parameter as the recipient and
 * an optional second parameter as the subject, and describes both inputs as markup.
 */
using System;

namespace Formatters {
    class MailToFormatter : FormatterBase, IFormatter {
        public string Describe() {
            string info = "<mirorel:info title='[rss:attr | " + HttpUtil.GetFormatterName(this) + "(email[, subject])]' d" +
            "esc='Creates a mail-to link to the email address sp" +
            "ecified by the parameter. The text represented by t" +
            "he attribute value is displayed as a hyperlink.'>" +
            "<ns prefix=HTML             name=http://www.melmetro.com/formatters/" +
            "html />" +
            "<input name='email' desc='The email address of the" +
            " recipient.' required='true' />" +
            "<input name='subject' desc='The optional default su" +
            "bject to use for the email.' />" +
            "<output desc='The text represented by the attribut" +
            "e value displayed as a hyperlink.' /></mirorel:info>";
            return info;
        }

    override public String Apply(String inputString, String[] parameters) {
        string outputString;

        // The recipient parameter is required; without it a ConfigException named after the
        // formatter is raised.
        if(parameters.Length < 1)
            throw new ConfigException(HttpUtil.GetFormatterName(this), "You must set at least one parameter.");

        // With two or more parameters the subject is appended as a query string, so "x" and "Hi"
        // give href="mailto:x?subject=Hi"; with one only the recipient is used, and a third
        // parameter is ignored.
        if(parameters.Length > 1)
            outputString = "<a href=\"mailto:" + parameters[0] + "?subject=" + parameters[1] + "\">" + inputString + "</a>";
        else
            outputString = "<a href=\"mailto:" + parameters[0] + "\">" + inputString + "</a>";

        return outputString;
    }
    }

}
