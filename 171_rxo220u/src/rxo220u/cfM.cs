/*
 * h returns a string array, G maps a string to a string, and j takes two strings.
 */
namespace rxo220u
{
    internal interface cfM
    {
        string[] h();
        string G(string input);
        void j(string input1, string input2);

    }
}
