/*
 * Extends BBQ with one more void method taking an int and a string array.
 */
namespace fn200a
{
    internal interface BBC : BBQ
    {
        void i(int p0, string[] p1);
    }
}
