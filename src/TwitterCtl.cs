/*
 * Keeps one shared Twitter sign-in controller, made by the first Initialize call and returned
 * again on every later call.
 */
using Firebase.Auth;

public class TwitterCtl : SignInAuthCtl
{
    public static TwitterCtl instance { get; protected set; }

    public static IAuthCtl Initialize()
    {
        if (instance == null) { instance = new TwitterCtl(); }
        return instance;
    }

    public override string GetName() { return "Twitter"; }

    public override Credential GetCredential()
    {
        // Without a session there is nothing to build from, so the credential is null.
        return session == null ? null : TwitterAuthProvider.GetCredential(session.token, session.secret);
    }
}
