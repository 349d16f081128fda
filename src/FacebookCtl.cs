/*
 * Facebook sign-in provider, kept as one lazily created instance that Initialize hands out as an
 * IAuthCtl.
 */
using Firebase.Auth;

public class FacebookCtl : SignInAuthCtl
{
    public static FacebookCtl instance { get; protected set; }

    public static IAuthCtl Initialize()
    {
        if (instance == null) { instance = new FacebookCtl(); }
        return instance;
    }

    public override string GetName() { return "Facebook"; }

    public override Credential GetCredential()
    {
        // Null while no session exists.
        return session == null ? null : FacebookAuthProvider.GetCredential(session.token);
    }
}
