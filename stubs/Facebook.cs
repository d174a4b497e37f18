// Stand-in for the Facebook SDK for Unity: no sign-in or sharing service; a share comes back as closed without posting.
using System;

namespace Facebook.Unity;

public delegate void InitDelegate();
public delegate void HideUnityDelegate(bool isUnityShown);
public delegate void FacebookDelegate<T>(T result) where T : IResult;
public interface IResult { string Error { get; } bool Cancelled { get; } }
public interface IShareResult : IResult { string PostId { get; } }

public static class FB {
    static bool postNext;
    static string nextPostId;

    public static bool IsInitialized { get; private set; }
    public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity) { IsInitialized = true; onInitComplete?.Invoke(); }
    public static void ActivateApp() { }

    // A post removes the game's ads, so only a test can make a share come back posted.
    public static void ShareLink(Uri contentURL, string contentTitle, string contentDescription, Uri photoURL, FacebookDelegate<IShareResult> callback) {
        var r = postNext ? new Result { PostId = nextPostId } : new Result { Cancelled = true };
        (postNext, nextPostId) = (false, null);
        callback?.Invoke(r);
    }

    /// <summary>Only tests call this; the game never does. The next ShareLink, and only that one, answers
    /// as posted with this post id (not cancelled, no error).</summary>
    public static void PostNextShareForTest(string postId) => (postNext, nextPostId) = (true, postId);

    class Result : IShareResult { public string Error { get; set; } public bool Cancelled { get; set; } public string PostId { get; set; } }
}
