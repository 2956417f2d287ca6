/*
 * Holds the name and email for one trial-license attempt, plus an activated flag. The flag is
 * false until a handler calls SetActivated, and TrialLicenseForm reads it afterwards.
 */
namespace DataProvider
{
internal class TrialLicenseRequest
{
    public TrialLicenseRequest(string a, string c)
    {
        this.userName = a;
        this.email = c;
    }

    private string userName;
    private string email;
    private bool activated;

    public string GetUserName()
    {
        return this.userName;
    }

    public string GetEmail()
    {
        return this.email;
    }

    public bool IsActivated()
    {
        return this.activated;
    }

    public void SetActivated(bool a)
    {
        this.activated = a;
    }
}
}
