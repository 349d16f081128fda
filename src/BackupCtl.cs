/*
 * Backs up and restores local save data in Firebase Storage under a per-user path, after signing
 * in to Firebase with a credential from an external login provider. StaticInitialize must run
 * first: it registers the provider controllers in a shared name-keyed table and waits for
 * Firebase's dependency check. An instance then runs Login, then SignInFirebase, then Backup,
 * Restore or Delete. Each step writes the result property, starting from Failure, and callers read
 * it after the coroutine ends. Firebase tasks are awaited by polling, once per frame, either
 * IsCompleted or a flag set in ContinueWith. Errors in Backup and Restore surface as
 * BackupException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Firebase.Auth;
using Firebase.Storage;


public class BackupCtl
{
    static Firebase.DependencyStatus dependencyStatus = Firebase.DependencyStatus.UnavailableInvalid; 
    /// <summary>
    /// Shared by all instances, with at most one controller per provider name; registering another
    /// controller under the same name replaces the first.
    /// </summary>
    static Dictionary<string, IAuthCtl> authDict = new Dictionary<string, IAuthCtl>();
    public enum Result
    {
        Success,
        Cancel,
        Failure,
    }
    public Result result { get; protected set; }
    public class BackupException : Exception
    {
        public BackupException(string message) : base(message) { }
        public BackupException(string message, Exception exception) : base(message, exception) { }
    }

    public static FirebaseAuth auth
    {
        get { return FirebaseAuth.DefaultInstance; }
    }

    public FirebaseUser user { get; protected set; }

    public static IEnumerator StaticInitialize()
    {
        EntryAuth(TwitterCtl.Initialize());
        EntryAuth(FacebookCtl.Initialize());
        // Failure is only logged, and dependencyStatus stays readable for callers to check once
        // this has finished.
        var check = Firebase.FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task => {
            dependencyStatus = task.Result;
            if (dependencyStatus != Firebase.DependencyStatus.Available)
            {
                Debug.LogError("Could not resolve all Firebase dependencies: " + dependencyStatus);
            }
        });
        while (!check.IsCompleted)
            yield return null;
    }

    static void EntryAuth(IAuthCtl authCtl)
    {
        authDict[authCtl.GetName()] = authCtl;
    }

    /// <summary>
    /// Returns true when any registered provider other than the given one is logged in. The given
    /// one is skipped, so re-linking the same service asks for no confirmation.
    /// </summary>
    static bool IsAlreadyLoginOther(IAuthCtl checkAuthCtl)
    {
        foreach (var pair in authDict)
        {
            var authCtl = pair.Value;
            if (authCtl != checkAuthCtl && authCtl.isLogined()) return true;
        }
        return false;
    }

    /// <summary>
    /// Signs out of Firebase first. It then logs out each logged-in provider one after another
    /// inside the main.LockEventSystemHandle() scope.
    /// </summary>
    public static IEnumerator LogOutAll()
    {
        auth.SignOut();
        using (main.LockEventSystemHandle())
        {
            foreach (var pair in authDict)
            {
                var authCtl = pair.Value;
                if (authCtl.isLogined())
                {
                    yield return authCtl.LogOut();
                }
            }
        }
    }

    public IEnumerator Login(IAuthCtl authCtl)
    {
        // Starts as Failure, so every early exit below reports failure unless a branch sets
        // something else.
        result = Result.Failure;
        if (IsAlreadyLoginOther(authCtl))
        {
            yield return main.sceneCtl.Dialog("DialogCommon", new Dictionary<string, object>() {
                { "title", authCtl.GetName() },
                { "message", "別サービスと連携済です。\n現在の連携を解除して連携しますか？" },
                { "ok", "OK" },
                { "cancel", "Cancel" },
            }, (_result) =>
            {
                // Any dialog answer other than "ok" marks the attempt as cancelled. On OK, every
                // current link is dropped before the new login.
                if ((string)_result != "ok") result = Result.Cancel;
            }, null);

            if(result == Result.Cancel) yield break;
            yield return LogOutAll();
        }

        user = null;
        yield return authCtl.Login();
        // Success is judged only by the provider's own isLogined state after its Login coroutine
        // finishes.
        if(!authCtl.isLogined())
        {
            yield break;
        }
        result = Result.Success;
    }

    public IEnumerator SignInFirebase(IAuthCtl authCtl)
    {
        yield return Login(authCtl);

        if (result != Result.Success)
        {
            yield break;
        }
        // Reset to Failure because the Firebase part has yet to run; SignIn sets the final value.
        result = Result.Failure;

        if (auth == null)
        {
            Debug.LogError("auth is null");
            yield break;
        }

        // Exceptions from GetCredential are logged and treated like a null credential, which leads
        // to the failure dialog below.
        Credential credential = null;
        try
        {
            credential = authCtl.GetCredential();
        }
        catch (Exception e)
        {
            Debug.LogError(authCtl.GetName() + " GetCredential error:" + e.Message);
        }
        if (credential == null)
        {
            Debug.LogError("credential取得失敗");
            yield return main.sceneCtl.Dialog("DialogCommon", new Dictionary<string, object>() {
                { "title", authCtl.GetName()},
                { "message", "認証に失敗しました"},
                { "ok", "OK"},
                { "cancel", string.Empty},
            }, (result) => { });
            yield break;
        }
        yield return SignIn(credential);
    }


    IEnumerator SignIn(Credential credential)
    {
        string message = null;
        var busy = true;

        // The continuation may run on a thread-pool thread, so it only sets captured variables.
        // The coroutine polls busy once per frame and shows any dialog afterwards on its own.
        auth.SignInWithCredentialAsync(credential).ContinueWith((task) =>
        {
            // Cancellation is checked before fault. Only these two cases set a message, so a
            // successful sign-in shows no dialog.
            if (task.IsCanceled)
            {
                result = Result.Cancel;
                message = "キャンセルされました";
            }
            else if (task.IsFaulted)
            {
                result = Result.Failure;
                message = "認証情報の取得に失敗しました\nネットワークの接続を確認してください";
            }
            else
            {
                user = task.Result;
                result = Result.Success;
            }
            Debug.Log("Login result:" + result.ToString());
            busy = false;
        });
        while (busy)
            yield return null;

        if (!string.IsNullOrEmpty(message))
        {
            yield return main.sceneCtl.Dialog("DialogCommon", new Dictionary<string, object>() {
                { "title", "Backup" },
                { "message", message },
                { "ok", "OK" },
                { "cancel", string.Empty },
            }, (result) => { });
        }
    }

    string backupDirectory
    {
        get
        {
            // Needs a signed-in Firebase user, because the path is built from auth.CurrentUser.
            // For example, user id abc gives ikaitanbouki/users/abc, and savedataFilePath then
            // appends /savedata.
            return string.Format("ikaitanbouki/users/{0}", auth.CurrentUser.UserId);
        }
    }

    string savedataFilePath
    {
        get
        {
            return backupDirectory + "/savedata";
        }
    }

    public IEnumerator Backup()
    {
        result = Result.Failure;

        // user is set only by a successful SignIn, so Backup needs SignInFirebase to have
        // succeeded on this same instance.
        if (user == null)
        {
            Debug.LogError("未認証です");
            yield break;
        }
        var storage = FirebaseStorage.DefaultInstance;
        var path = savedataFilePath;

        Debug.Log("Write to " + path);
        var reference = storage.GetReference(path);
        if (reference == null)
        {
            throw new BackupException("Reference取得失敗");
        }

        byte[] bytes = null;
        try
        {
            // A packing failure is rethrown as BackupException with the original as inner
            // exception, and result stays Failure.
            bytes = SaveDataCtl.PackSaveData();
        }
        catch (InvalidOperationException e)
        {
            throw new BackupException("セーブデータの変換に失敗しました", e);
        }

        var busy = true;
        BackupException error = null;
        // The continuation only records the outcome. The exception is thrown from the coroutine
        // after polling ends, so it reaches whoever runs the coroutine.
        reference.PutBytesAsync(bytes).ContinueWith(task =>
        {
            if (task.IsFaulted)
            {
                result = Result.Failure;
                error = new BackupException("アップロードに失敗しました");
            }
            else if (task.IsCanceled)
            {
                result = Result.Cancel;
                error = new BackupException("アップロードがキャンセルされました");
            }
            else
            {
                result = Result.Success;
            }
            busy = false;
        });
        while (busy)
            yield return null;
        if (error != null)
            throw error;
    }

    /// <summary>
    /// Depends on auth.CurrentUser through savedataFilePath instead of on user. Cancellation and
    /// fault only set result and throw nothing.
    /// </summary>
    public IEnumerator Delete()
    {
        result = Result.Failure;
        var storage = FirebaseStorage.DefaultInstance;
        var path = savedataFilePath;

        Debug.Log("Write to " + path);
        var reference = storage.GetReference(path);
        var task = reference.DeleteAsync();
        while (!task.IsCompleted)
            yield return null;
        if (task.IsCanceled)
        {
            result = Result.Cancel;
            yield break;
        }

        if (task.IsFaulted)
        {
            result = Result.Failure;
            yield break;
        }
        Debug.Log("Delete success!");
        result = Result.Success;
    }

    public IEnumerator Restore()
    {
        result = Result.Failure;

        if (user == null)
        {
            Debug.LogError("未認証です");
            yield break;
        }
        var storage = FirebaseStorage.DefaultInstance;
        var path = savedataFilePath;
        Debug.Log("Load from " + path);

        // Exceptions from building the reference are mapped by kind: a FirebaseException becomes a
        // fetch failure, and an InvalidOperationException a not-found error.
        StorageReference reference = null;
        try
        {
            reference = storage.GetReference(path);
            if (reference == null)
            {
                throw new BackupException("Reference取得失敗");
            }
        }
        catch (Firebase.FirebaseException f)
        {
            Debug.LogError(f.Message);
            throw new BackupException("バックアップの取得に失敗しました", f);
        }
        catch (InvalidOperationException i)
        {
            throw new BackupException("バックアップが見つかりませんでした", i);
        }

        // The download is capped at 1024 * 1024 bytes (1 MiB), and a task that faults ends in the
        // BackupException below.
        var task = reference.GetBytesAsync(1024 * 1024);
        while (!task.IsCompleted)
            yield return null;
        if (task.IsCanceled)
        {
            result = Result.Cancel;
            yield break;
        }

        if (task.IsFaulted)
        {
            throw new BackupException("バックアップが取得できませんでした");
        }
        Debug.Log("Load success!");
        try
        {
            // The local save is deleted only after the download succeeds and opens as an archive,
            // so a failed fetch or unreadable data leaves the device data as it was.
            using (new System.IO.Compression.ZipArchive(new System.IO.MemoryStream(task.Result))) { }
            SaveDataCtl.DeleteSaveData(false);
            SaveDataCtl.RestoreSaveData(task.Result);
        }
        catch (Exception e)
        {
            throw new BackupException("セーブデータの書き込みに失敗しました", e);
        }
        // Reached only after the restore step returns; any exception above leaves result at
        // Failure.
        result = Result.Success;
    }
}
