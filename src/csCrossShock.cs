using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;

public class csCrossShock : MonoBehaviour {

    /// <summary>
    /// Sent with every request through BaseData.
    /// </summary>
    public string AppKey = "YOUR_APP_KEY";	//웹관리자 AppKey로 바굽니다.
    /// <summary>
    /// Replaced by the device's android_id in Start. Any request sent earlier carries this default.
    /// </summary>
    string UserKey = "SampleUser";
    string WebResult = "";          //웹접속 결과
    string BaseIconUrl = "http://crossshock.com/Icon";  // 웹관리자 Icon 데이타폴더
    string BaseUrl = "http://crossshock.com:9696/Client/";//웹관리자 용 Url

    List<adItem> AdList = new List<adItem>();			//리스트 담을곳
    /// <summary>
    /// Each request passes its value as ReturnIndex. Icon downloads use 10000 plus the list slot,
    /// so only slot 0 maps to a named value.
    /// </summary>
    public enum eWebText{                                   //WWWForm용
        _Error=0,            //Error
        _Click=1,            //광고 Click
        _Done=2,             //Not Use
        _GetReward=3,        //광고 진행 체크
        _GetList=4,          //리스트
        _GameFeed = 5,       //GameFeed 아이템
        _RankingFeed = 6,    //Ranking값
        _ADTexture=10000,       //Icon 이미지 FileName(Async 구분용)
    }

    #region 웹호출루틴(GET,POST)    
    /// <summary> 웹에서 이미지 받아오기
    /// <para> ReturnIndex를 OnLoadWebTexture로 보냅니다.</para>
    /// </summary>
    public IEnumerator iLoadWebTexture(int ReturnIndex, string TextureUrl)
    {
        WWW www = new WWW(TextureUrl);
        yield return www;
        // A null error means success. Either way the handler runs once, then the request is
        // disposed.
        if (www.error == null) { OnLoadWebTexture(true, ReturnIndex, www.texture); }
        else { OnLoadWebTexture(false, ReturnIndex, null); }
        www.Dispose();
    }
    /// <summary> 웹에서 문자열 POST 전송
    /// <para>ReturnIndex를 OnLoadWebText로 보냅니다</para>
    /// </summary>
    public IEnumerator iLoadWebText(int ReturnIndex, string TextUrl, WWWForm wform)
    {
        WWW www = new WWW(TextUrl, wform);
        yield return www;
        // On failure the error text is passed on in place of the body, so the handler always
        // receives a string.
        if (www.error == null) { OnLoadWebText(true, ReturnIndex, System.Text.Encoding.UTF8.GetString(www.bytes).Trim()); }
        else { OnLoadWebText(false, ReturnIndex, www.error); }
        www.Dispose();
    }
    #endregion
    #region 안드로이드 Android_ID 받아오기
    /// <summary> 안드로이드 ID 받아오기 (UserKey)
    /// <para>Android 지원</para>
    /// </summary>
    void GetAndroid_ID()
    {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");
        AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure");
        UserKey = secure.CallStatic<string>("getString", contentResolver, "android_id");
    }
    #endregion

    #region 유니티 Default 기능
    //초기화
    void Start()
    {
        GetAndroid_ID();                    //Android 안드로이드ID 읽어오기
    }

    /// <summary> 
    /// 광고 완료 체크 루틴(앱이 멈췄다가 실행될 때)
    /// </summary>
    public void OnApplicationPause(bool pause)
    {
        // Runs on resume, not on pause, and reports a completed reward.
        if (!pause)
        {
            Get_RewardCheck(1);		//광고 플레이 완료 체크 게임에 따라 위치 다르게 조정 - 플레이 후 리워드 적용
        }
    }
    #endregion

    #region Web 접속결과 UI 출력
    /// <summary> Web[이미지] 를 화면에 출력
    /// <para>이미지는 최초 10000 범위에서 배정됨</para>
    /// </summary>
    void OnLoadWebTexture(bool Sucess, int ReturnIndex, object ReturnValue)
    {
        // Recovers the list slot, e.g. 10003 gives slot 3. A GetList reply that arrives in between
        // rebuilds AdList, so the slot may name a different item or fall out of range.
        int ListIndex = ReturnIndex - 10000;
        string ImageUrl;
        eWebText ResultValue=(eWebText)ReturnIndex;
        Debug.Log(Sucess + "] OnLoadWebTexture:" + ResultValue);

        if (!Sucess)
        {
            Debug.Log("[Error] OnLoadWebTexture:" + ResultValue);
            return;
        }
        //각각의 이미지 할당후 저장하는 루틴 ***** 서버에 부담을 주므로,수정해서 사용하시기 바랍니다. ******
        ImageUrl = GetIconFilePath(AdList[ListIndex].IconName);
        // The file is saved only when the name resolves inside persistentDataPath. The texture is
        // still assigned either way.
        if (ImageUrl != null)
            SaveTextureFile(ImageUrl, ReturnValue as Texture2D);
        AdList[ListIndex].Texture = ReturnValue as Texture2D;
    }
    /// <summary> persistentDataPath 안의 Icon 파일 경로 (폴더 밖이면 null)
    /// </summary>
    static string GetIconFilePath(string iconName)
    {
        if (string.IsNullOrEmpty(iconName)) { return null; }
        string baseDir = Path.GetFullPath(Application.persistentDataPath);
        // The trailing separator stops a sibling folder sharing the same leading characters from
        // passing the prefix test.
        string prefix = baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()) ? baseDir : baseDir + Path.DirectorySeparatorChar;
        // GetFullPath resolves "..", and Combine returns a rooted name unchanged. Both are then
        // caught by the prefix test.
        string fullPath = Path.GetFullPath(Path.Combine(baseDir, iconName));
        if (!fullPath.StartsWith(prefix, System.StringComparison.Ordinal)) { return null; }
        return fullPath;
    }
    public static void SaveTextureFile(string fileName, Texture2D SaveImage)
    {
        byte[] bytes = SaveImage.EncodeToPNG();
        File.WriteAllBytes(fileName, bytes);
    }
    public static Texture2D LoadTextureFile(string fileName)
    {
        // A 4x4 placeholder. LoadImage resizes it to the decoded image.
        Texture2D tex = new Texture2D(4, 4, TextureFormat.ARGB32, false);
        // Throws when the file is missing. The caller checks File.Exists first.
        byte[] bytes = File.ReadAllBytes(fileName);
        if (!tex.LoadImage(bytes))
            return null;
        return tex;
    }

    /// <summary> Web[문자열 Get/Post] 결과를 화면에 반영
    /// <para>- 문자열을 분석하여 리스트를 생성합니다.</para>
    /// <para>- 클릭 브라우져 열기.</para>
    /// <para>- 리워드 결과 알림.</para>
    /// </summary>
    void OnLoadWebText(bool Sucess, int ReturnIndex, object ReturnValue)
    {
        eWebText ResultValue = (eWebText) ReturnIndex;
        string ResultText = ((string)ReturnValue).Trim();
        // Shown by OnGUI, and set even when the request failed.
        WebResult = ResultText;

        if (!Sucess)
        {
            Debug.Log("[Error] OnLoadWebText:" + ResultValue + " / " + ResultText);
            return;
        }
        Debug.Log("OnLoadWebText:" + ResultValue + " / " + Sucess + " / " + ResultText);

        // Replies are pipe-separated, with a status in the first field.
        string[] WebTexts = ResultText.Split('|');                  //WEB 반환 |단위 구분
        switch (ResultValue)
        {
            case eWebText._GetList:											//광고 리스트
                // Status "0" keeps the previous list.
                if (WebTexts[0] == "0"){break;}
				Debug.Log("OnLoadWebText:Log 출력");
                AdList.Clear();
                for (int i = 1; i < WebTexts.Count(); i++)
                {
                    // Skips fragments under 5 characters, such as the empty piece after a trailing
                    // pipe.
                    if (WebTexts[i].Trim().Length < 5) { continue; }
                    AdList.Add(new adItem(WebTexts[i]));   //추가*****
                    var SavePath = GetIconFilePath(AdList[AdList.Count() - 1].IconName);
                    // A cached icon is reused. Otherwise it is downloaded, though a name that
                    // fails the path check is not saved afterwards.
                    if (SavePath == null || !System.IO.File.Exists(SavePath))          //해당 파일이 없으면,
                        RevEventImage(AdList.Count() - 1, AdList[AdList.Count()-1].IconName);
                    else
                        AdList[AdList.Count() - 1].Texture = LoadTextureFile(SavePath);
                }
                break;
            case eWebText._Click:	                                    //광고 살펴보기
                // Needs a second field in the reply, or this throws.
                Application.OpenURL(WebTexts[1]);
                break;
            case eWebText._GetReward:									//리워드 체크 
                break;
        }
    }
    /// <summary> WEB에서 Icon 이미지 가져옵니다.
    /// </summary>
    public void RevEventImage(int index, string FileName)
    {
        // The 10000 offset lets OnLoadWebTexture recover the slot. The file name is appended
        // unescaped.
        StartCoroutine(iLoadWebTexture(10000 + index,BaseIconUrl + "/" + FileName));
    }
    #endregion


    #region 기본 호출함수 (POST)
    /// <summary> POST 송신 시 Basedata 작성하기
    /// </summary>
    public void BaseData(WWWForm wform)
    {
        wform.AddField("UserKey", UserKey);
        wform.AddField("AppKey", AppKey);
    }
    /// <summary> 리스트 가져오기
    /// </summary>
    public void Get_GetList()
    {
        WWWForm _form = new WWWForm();
        BaseData(_form);
        StartCoroutine(iLoadWebText((int)eWebText._GetList, BaseUrl + "GetList.aspx", _form));
    }
    /// <summary> 1.하루 가장 처음 프로그램 실행 DB 연결 OR 신규 USER 등록
    /// </summary>
    public void Get_GameStart()
    {
        WWWForm _form = new WWWForm();
        BaseData(_form);
        // The reply is routed as _GetList, so it is parsed as an ad list.
        StartCoroutine(iLoadWebText((int)eWebText._GetList, BaseUrl + "GameStart.aspx", _form));
    }
    /// <summary> 2.광고 click 했을 때 정보 가져오기
    /// </summary>
    public void Get_Click(string DestAppKey)
    {
        WWWForm _form = new WWWForm();
        BaseData(_form);
        _form.AddField("DestAppKey", DestAppKey);
        StartCoroutine(iLoadWebText((int)eWebText._Click, BaseUrl + "Click.aspx", _form));
    }
    /// <summary> 3.광고 진행 체크 - 광고 진행 후에 보상을 준다.
    /// </summary>
    public void Get_RewardCheck(int RewardClear)
    {
        WWWForm _form = new WWWForm();
        BaseData(_form);
        _form.AddField("RewardClear", RewardClear);
        StartCoroutine(iLoadWebText((int)eWebText._GetReward, BaseUrl + "RewardCheck.aspx", _form));
    }
    /// <summary> 4.게임 정보 전송
    /// </summary>
    public void Get_GameFeed(int FeedType, string GameFeed)
    {
        WWWForm _form = new WWWForm();
        BaseData(_form);
        _form.AddField("FeedType", FeedType);
        _form.AddField("GameFeed", GameFeed);
        StartCoroutine(iLoadWebText((int)eWebText._GameFeed, BaseUrl + "GameFeed.aspx", _form));
    }
    /// <summary> 5.랭킹 정보 전송
    /// </summary>
    public void Get_RankingFeed(int RankingFeed)
    {
        WWWForm _form = new WWWForm();
        BaseData(_form);
        _form.AddField("RankingFeed", RankingFeed);
        StartCoroutine(iLoadWebText((int)eWebText._RankingFeed, BaseUrl + "RankingFeed.aspx", _form));
    }
    #endregion

    #region 캡쳐용 OnGUI
    void OnGUI()
    {// 웹관리자 AppKey
        // Test panel. PosY grows before each use, so rows sit 70 px apart starting at y = 70.
        GUI.Label(new Rect(0, 50, 1000f, 100), "Appkey : " + AppKey);
        // 안드로이드ID
        float interval = 70, PosY = 0;
        GUI.Label(new Rect(0, PosY += interval, 1000f, interval), "AndroidId>" + UserKey);
        // 1.하루 가장 처음 프로그램 실행 DB 연결 OR 신규 USER 등록
        if (GUI.Button(new Rect(0, PosY += interval, 300, interval), "프로그램시작\nGet_GameStart"))
        {
            Get_GameStart();
        }
        // 리스트 데이터 받기
        if (GUI.Button(new Rect(0, PosY += interval, 300, interval), "리스트\n(GetList)"))
        {
            Get_GetList();
        }
        // 광고 진행 체크
        if (GUI.Button(new Rect(0, PosY += interval, 300, interval), "광고진행체크\nRewardCheck(0)"))
        {
            Get_RewardCheck(0);
        }
        // 광고 진행 완료.
        if (GUI.Button(new Rect(0, PosY += interval, 300, interval), "광고진행완료\nRewardCheck(1)"))
        {
            Get_RewardCheck(1);
        }
        // GameFeed 정보 전송
        if (GUI.Button(new Rect(0, PosY += interval, 300, interval), "게임정보\nGameFeed('5 Level Up')"))
        {
            Get_GameFeed(1, "Level up 5");
        }
        // RankingFeed 정보 전송
        if (GUI.Button(new Rect(0, PosY += interval, 300, interval), "랭킹정보\nRankingFeed(100)"))
        {
            Get_RankingFeed(Random.Range(100, 1000));
        }
        // 종료
        if (GUI.Button(new Rect(0, PosY += interval, 300, interval), "종료"))
        {
            Application.Quit();
        }
        // 수신결과
        GUI.Label(new Rect(0, PosY += interval, 1000, interval), "Result>" + WebResult);
        // 하단 리스트 용 버튼 
        int ListPos = 0;
        // Entries are stacked 90 px apart, with the icon at x = 350 and the button at x = 1000.
        foreach (adItem _adItem in AdList)
        {
            GUI.Label(new Rect(450, 100 + ListPos, 200f, 30), _adItem.Name);
            GUI.Label(new Rect(450, 130 + ListPos, 550f, 60), _adItem.Introduce);
            if (GUI.Button(new Rect(1000, 100 + ListPos, 75, 75), "Click"))
            {
                Get_Click(_adItem.AppKey);
            }
            if (_adItem.Texture != null)
            {
                GUI.DrawTexture(new Rect(350, 100 + ListPos, 75, 75), _adItem.Texture);
            }
            ListPos += 90;
        }
    }
    #endregion
}

#region 리스트에 담을 ClassItem
/// <summary> 리스트에 담을 ClassItem
/// <para>- Name      : 표시할 게임 이름</para>
/// <para>- AppKey    : 상호 체크용 KEY </para>
/// <para>- IconName  : 웹에서 최초 이미지 체크 </para>
/// <para>- Introduce : 설명 문자열 </para>
/// <para>- Reward    : 리워드 서로 주고 받는 갯수</para>
/// </summary>
public class adItem
{
    public string Name;
    public string AppKey;
    public string IconName;
    public string Introduce;
    public string a_Detail;
    public int a_Reward;
    public Texture2D Texture;

    /// <summary>
    /// Expects Name&amp;AppKey&amp;IconName&amp;Introduce&amp;Reward. Fewer than five fields or a
    /// non-integer reward throws, which ends the GetList loop and keeps the items added before it.
    /// </summary>
    public adItem(string data)
    {
        string[] item = data.Split('&');
        Name = item[0];
        AppKey = item[1];
        IconName = item[2];
        Introduce = item[3];
        a_Reward = int.Parse(item[4]);
    }
}
#endregion
