/*
 * Holds one Facebook user's profile, parsed from a JSON object given either as text or as an
 * already decoded dictionary. Both constructors hand the dictionary to InitializeData, which
 * copies only the keys present and leaves the rest at their defaults. RequestProfileImage picks a
 * picture URL, starts a WWWTextureLoader, and passes the loaded texture to the stored callback
 * once the loader's OnLoad fires.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ANMiniJSON;
using UnityEngine;
using Facebook.Unity;

public class MyFacebookUser
{

    public string id = string.Empty;
    public string name = string.Empty;
    public string first_name = string.Empty;
    public string last_name = string.Empty;
    public string username = string.Empty;
    public string link = string.Empty;
    public string picture = string.Empty;
    public string email = string.Empty;
    public string location = string.Empty;
    public string locale = string.Empty;
    /// <summary>
    /// Stays at default(DateTime) when the JSON has no birthday key.
    /// </summary>
    private DateTime Birthday = new DateTime();
    /// <summary>
    /// Keeps the enum's zero value when no gender key is present.
    /// </summary>
    private SEX sex;

    public Texture2D profileImage;
    Action<Texture2D> profileCallback;

    public MyFacebookUser(string data)
    {
        // If the deserialized value is not a dictionary, the as cast yields null.
        IDictionary JSON = Json.Deserialize(data) as IDictionary;
        InitializeData(JSON);
    }

    public MyFacebookUser(IDictionary JSON)
    {
        InitializeData(JSON);
    }

    void InitializeData(IDictionary JSON)
    {
        if (JSON.Contains("id"))
            id = Convert.ToString(JSON["id"]);

        // Parsed with the invariant culture, so a birthday string that cannot be parsed throws out
        // of the constructor.
        if (JSON.Contains("birthday"))
            Birthday = DateTime.Parse(Convert.ToString(JSON["birthday"]), System.Globalization.CultureInfo.InvariantCulture);

        if (JSON.Contains("name"))
            name = Convert.ToString(JSON["name"]);

        if (JSON.Contains("first_name"))
            first_name = Convert.ToString(JSON["first_name"]);

        if (JSON.Contains("last_name"))
            last_name = Convert.ToString(JSON["last_name"]);

        if (JSON.Contains("username"))
            username = Convert.ToString(JSON["username"]);

        if (JSON.Contains("link"))
            link = Convert.ToString(JSON["link"]);

        if (JSON.Contains("picture"))
        {
            // Expects the nested shape picture → data → url, as returned for the picture field of
            // MyFacebookManager's invitable-friends query.
            IDictionary pictureData = (JSON["picture"] as IDictionary)["data"] as IDictionary;
            picture = Convert.ToString(pictureData["url"]);
            Debug.Log("============" + picture);
        }

        if (JSON.Contains("email"))
            email = Convert.ToString(JSON["email"]);

        if (JSON.Contains("locale"))
            locale = Convert.ToString(JSON["locale"]);

        if (JSON.Contains("location"))
        {
            // Location arrives as an object, and only its name is kept.
            IDictionary location_data = JSON["location"] as IDictionary;
            location = Convert.ToString(location_data["name"]);
        }

        if (JSON.Contains("gender"))
        {
            string gender = Convert.ToString(JSON["gender"]);
            // The comparison is exact and case-sensitive, so any value other than "male",
            // including an empty string, sets FEMALE.
            if (gender.Equals("male"))
                sex = SEX.MALE;
            else
                sex = SEX.FEMALE;
        }
    }

    /// <summary>
    /// 프로필 url 가져오기
    /// </summary>
    public string GetProfileUrl()
    {
        // Built from id alone, so id 123 gives a graph path ending in /123/picture?type=square.
        return "https://graph.facebook.com/" + id + "/picture?type=square";
    }

    /// <summary>
    /// 친구의 프로필 url(picture)을 가져오기
    /// </summary>
    public string GetFriendsProfileUrl()
    {
        return picture;
    }

    /// <summary>
    /// 프로필 이미지 문자열로서 requestProfileImage() 호출 시 최적화 해 호출
    /// </summary>
    public void RequestProfileImage(bool usingCache, Action<Texture2D> callback)
    {
        // Only one callback is held, so a second request made before the first load finishes
        // redirects both results to the newer callback.
        profileCallback = callback;

        WWWTextureLoader loader = WWWTextureLoader.Create();
        loader.OnLoad += ProfileImageLoaded;
        // picture is filled only when the JSON carried a picture object, as friend-list entries
        // do; otherwise the id-based URL is used.
        loader.LoadTexture(string.IsNullOrEmpty(picture) ? GetProfileUrl() : GetFriendsProfileUrl());
    }

    /// <summary>
    /// 이미지 불러왔을 시 호출
    /// </summary>
    void ProfileImageLoaded(Texture2D image)
    {
        // With no callback set, the loaded texture is dropped.
        if (profileCallback != null)
            profileCallback(image);
    }

}
