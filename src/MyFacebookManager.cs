using System;
using System.Collections;
using System.Collections.Generic;
using ANMiniJSON;
using Facebook.Unity;
using UnityEngine;

public class MyFacebookManager : MonoBehaviour
{
    static MyFacebookManager instance;

    /// <summary>
    /// The first access creates its own host GameObject, so no scene needs to contain this
    /// component. An instance placed in a scene is not picked up here.
    /// </summary>
    public static MyFacebookManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("MyFacebookManager").AddComponent<MyFacebookManager>();
            }

            return instance;
        }
    }


    public bool IsLoggedIn
    {
        get
        {
            return FB.IsLoggedIn;
        }
    }

    #region 커뮤니티 기본 기능
    // Calling FB.Init() initiliazes the Facebook SDK. You will need this in a MonoBehaviour's Awake method.
    public void Init()
    {
        // Init runs once. Later calls only report an app activation.
        if (!FB.IsInitialized)
        {
            FB.Init(OnInitComplete, OnHideUnity);
        }
        else
        {
            FB.ActivateApp();
        }
    }

    System.Action<bool> loginCallback;
    public void Login(System.Action<bool> callback)
    {
        // There is one pending slot. A second Login before the first completes replaces the
        // callback, and the first caller is never answered.
        loginCallback = callback;
        // Read permissions come first. OnLogin asks for publish permissions as a second step.
        var perms = new List<string>() { "public_profile", "email", "user_friends" };
        FB.LogInWithReadPermissions(perms, OnLogin);
    }

    public void Logout()
    {
        FB.LogOut();
    }

    System.Action<Texture2D> profilePhotoCallback;
    /// <summary>
    /// 자신의 아바타 불러오기
    /// </summary>
    /// <param name="callback">결과 핸들러</param>
    public void GetProfilePhoto(System.Action<Texture2D> callback)
    {
        if (IsLoggedIn == false)
        {
            callback(null);
            return;
        }

        // There is a single slot here too. Overlapping requests answer only the latest callback,
        // once per response.
        profilePhotoCallback = callback;
        FB.API("/me/picture", HttpMethod.GET, ProfilePhotoCallback);
    }

    /// <summary>
    /// ** PARAM = INT, BOOL, CALLBACK
    /// 친구 OR 초대 가능 친구 불러오기
    /// </summary>
    /// <param name="number">불러올 개수</param>
    /// <param name="invitable">초대 가능 친구일 때</param>
    /// <param name="callback">결과 핸들러</param>
    public void RequestFriend(int number, bool invitable, FacebookDelegate<IGraphResult> callback)
    {
        string url = string.Empty;
        // Only the invitable query asks for picture.data.url, which MyFacebookUser reads. Plain
        // friends carry no picture, so their images fall back to the id-based URL.
        if (invitable)
            url = "/me?fields=invitable_friends.limit(" + number + ").fields(first_name,id,last_name,name,picture.width(150).height(150),gender,locale,location)";
        else
            url = "/me?fields=friends.limit(" + number + ").fields(first_name,id,last_name,name,link,gender,locale,location)";

        FB.API(url, HttpMethod.GET, callback);
    }

    /// <summary>
    /// ** PARAM = STRING, BOOL ** PARSE FRIENDS DATA FROM JSON
    /// 문자열을 MyFacebookUser 리스트 데이터로 파싱
    /// </summary>
    /// <returns>파싱된 유저 리스트</returns>
    public List<MyFacebookUser> ParseFriendsFromJson(string data, bool invitable = false)
    {
        Debug.Log("ParceFriendsData");
        Debug.Log(data);
        List<MyFacebookUser> users = new List<MyFacebookUser>();

        try
        {
            // A missing key or an unexpected shape throws inside the try. The list then holds the
            // users parsed before the failure, or none.
            IDictionary dictionary = Json.Deserialize(data) as IDictionary;
            IDictionary dataDict;

            if (invitable)
                dataDict = dictionary["invitable_friends"] as IDictionary;
            else
                dataDict = dictionary["friends"] as IDictionary;

            IList dataList = dataDict["data"] as IList;

            for (int i = 0; i < dataList.Count; i++)
            {
                MyFacebookUser user = new MyFacebookUser(dataList[i] as IDictionary);
                users.Add(user);
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning("Parsing Friends Data failed");
            Debug.LogWarning(e.Message);
        }

        return users;
    }
#endregion
    public bool IsValidFBResult(IResult result)
    {
        // Valid means non-null, no error, not cancelled and a non-empty raw body. All four must
        // hold.
        if (result != null && string.IsNullOrEmpty(result.Error) == true && result.Cancelled == false && string.IsNullOrEmpty(result.RawResult) == false)
            return true;
        else
            return false;
    }


    void OnLogin(IResult result)
    {
        // A cancelled or failed first login ends here, without asking for publish permissions.
        if (IsValidFBResult(result) == false)
        {
            // The same completion path runs, so the caller still hears false.
            OnLoginComplete(result);
            return;
        }
        var perms = new List<string>() { "publish_actions" };
        FB.LogInWithPublishPermissions(perms, OnLoginComplete);
    }
    void OnLoginComplete(IResult result)
    {
        if (loginCallback != null)
            loginCallback(IsValidFBResult(result));
        // Cleared after one answer, so a later result cannot reach an old caller.
        loginCallback = null;

    }
    /// <summary>
    /// Getprofilepicture으로 받은 이미지 핸들러
    /// </summary>
    /// <param name="result">The result.</param>
    void ProfilePhotoCallback(IGraphResult result)
    {
        // A failed request hands on null, as GetProfilePhoto does when logged out.
        if (profilePhotoCallback != null)
            profilePhotoCallback(string.IsNullOrEmpty(result.Error) == true ? result.Texture : null);
    }

    void OnInitComplete()
    {
    }

    void OnHideUnity(bool isGameShown)
    {
        // The game stays frozen while the SDK UI hides it. Resuming sets the scale to 1, replacing
        // any scale set before the pause.
        if (!isGameShown)
        {
            //pause the game - we will need to hide
            Time.timeScale = 0;
        }
        else
        {
            //start the game back up - we're getting focus again
            Time.timeScale = 1;
        }
    }
}
