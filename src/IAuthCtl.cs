using System.Collections;

/// <summary>
/// A sign-in provider whose credential signs in to Firebase for the backup.
/// </summary>
public interface IAuthCtl
{
    string GetName();
    bool isLogined();
    IEnumerator Login();
    IEnumerator LogOut();
    Firebase.Auth.Credential GetCredential();
}

/// <summary>
/// A provider signed in through its SDK's session, named by GetName.
/// </summary>
public abstract class SignInAuthCtl : IAuthCtl
{
    public abstract string GetName();
    public abstract Firebase.Auth.Credential GetCredential();

    protected SignIn.Session session { get { return SignIn.SignInService.GetSession(GetName()); } }

    public bool isLogined() { return session != null; }

    public IEnumerator Login()
    {
        SignIn.SignInService.LogIn(GetName(), (_) => { });
        yield break;
    }

    public IEnumerator LogOut()
    {
        SignIn.SignInService.LogOut(GetName());
        yield break;
    }
}
