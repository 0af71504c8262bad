/*
 * Drives the options screen: music, sound and graphics toggles, Facebook login, friend lookup,
 * like and share actions, purchase restore and a redeem code. Enter refreshes button labels and
 * icons from SoundManager and MyPlayerPrefs each time the screen opens, and the click handlers
 * update the same widgets directly when a setting changes. Each Facebook action pays a one-time
 * coin bonus through OnFacebookBonus, guarded by its own saved flag. Results from the Facebook and
 * in-app purchase managers arrive in callbacks that update the UI afterwards.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Facebook.Unity;

public class OptionUI : MonoBehaviour {

	public UILabel codeLabel;
	public GameObject bgmButton;
	public GameObject sfxButton;
	public GameObject graphicButton;
	public GameObject facebookButton;
	public GameObject facebookLikeButton;
	public GameObject facebookShareButton;
	public GameObject restoreButton;
	public GameObject creditObject;

	public void Enter() {

		bool isBgmOn = SoundManager.Instance.isBgmEnabled;
		bool isSfxOn = SoundManager.Instance.isSfxEnabled;

		// Each toggle button has two icons, "icon" for on and "icon2" for off, and exactly one of
		// them is enabled.
		bgmButton.GetComponentInChildren<UILabel>().text = StringBag.GetString("bgm")+" "+(isBgmOn?"On":"Off");
		bgmButton.transform.Find("icon").GetComponent<UITexture>().enabled = isBgmOn;
		bgmButton.transform.Find("icon2").GetComponent<UITexture>().enabled = !isBgmOn;

		sfxButton.GetComponentInChildren<UILabel>().text = StringBag.GetString("sfx")+" "+(isSfxOn?"On":"Off");
		sfxButton.transform.Find("icon").GetComponent<UITexture>().enabled = isSfxOn;
		sfxButton.transform.Find("icon2").GetComponent<UITexture>().enabled = !isSfxOn;

		// 아이템 리스토어 버튼은 표시하지 않는다.
		restoreButton.SetActive(false);

		// The "Balloon" marker stays visible until the like bonus has been paid.
		facebookLikeButton.transform.Find("Balloon").gameObject.SetActive(MyPlayerPrefs.GetInt("FacebookLikeBonus", 0) == 0);

		// A stored isGraphicLow of 1 shows the low label; anything else, including the default 0,
		// shows high.
		graphicButton.GetComponentInChildren<UILabel>().text = StringBag.GetString("graphic")+"\n"+(MyPlayerPrefs.GetInt("isGraphicLow", 0)==1 ? StringBag.GetString("low") : StringBag.GetString("high"));
	}

	void SetFacebookButton(bool isLoggedIn) {
		facebookButton.GetComponentInChildren<UILabel>().text = isLoggedIn ? "Facebook\nLogout" : "Facebook\nLogin";
		// On this button icon2 holds the profile photo loaded at login, so it is visible only
		// while logged in.
		facebookButton.transform.Find("icon2").GetComponent<UITexture>().enabled = isLoggedIn;
	}

	void OnClickExit() {
		SoundManager.Instance.PlaySound("Click");
		PlayManager.Instance.optionUI.gameObject.SetActive(false);
	}

	void OnClickBGM() {
		SoundManager.Instance.PlaySound("Click");
		// The label and icons are set from the toggled value before SetBgmEnable is called, so
		// they show the new state.
		bool isBgmOn = SoundManager.Instance.isBgmEnabled;
		isBgmOn = !isBgmOn;
		bgmButton.GetComponentInChildren<UILabel>().text = StringBag.GetString("bgm")+" "+(isBgmOn?"On":"Off");
		bgmButton.transform.Find("icon").GetComponent<UITexture>().enabled = isBgmOn;
		bgmButton.transform.Find("icon2").GetComponent<UITexture>().enabled = !isBgmOn;
		SoundManager.Instance.SetBgmEnable(isBgmOn);
	}

	void OnClickSFX() {
		SoundManager.Instance.PlaySound("Click");
		bool isSfxOn = SoundManager.Instance.isSfxEnabled;
		isSfxOn = !isSfxOn;
		sfxButton.GetComponentInChildren<UILabel>().text = StringBag.GetString("sfx")+" "+(isSfxOn?"On":"Off");
		sfxButton.transform.Find("icon").GetComponent<UITexture>().enabled = isSfxOn;
		sfxButton.transform.Find("icon2").GetComponent<UITexture>().enabled = !isSfxOn;
		SoundManager.Instance.SetSfxEnable(isSfxOn);
	}

	void OnFacebookBonus(string prefStr, int coin) {
		// The flag is written before the coins are added, and callers check it first, so each
		// bonus is paid once.
		MyPlayerPrefs.SetInt(prefStr, 1, true);
		// Read-modify-write on the saved total; for example, 2000 saved coins plus a 1000 bonus
		// saves 3000.
		MyPlayerPrefs.SetInt("CurrentCoin", MyPlayerPrefs.GetInt("CurrentCoin",0)+coin, true);
		DialogManager.Instance.ShowSimpleMessage("+"+coin+" "+StringBag.GetString("coins"), 2.0f);	
	}

	// 로그인, 로그아웃 버튼
	void OnClickFacebook() {
		// Logging out stores 0 in LastFacebookLogin, and a successful login below stores 1.
		if( MyFacebookManager.Instance.IsLoggedIn ) {
			MyFacebookManager.Instance.Logout();
			SetFacebookButton( false );
			// Plain PlayerPrefs: the same store that MyPlayerPrefs wraps.
			PlayerPrefs.SetInt("LastFacebookLogin", 0);
		}
		// 로그인 버튼
		else {
			// The callback runs after the login attempt completes; on failure nothing changes, so
			// the button keeps its logged-out text.
			MyFacebookManager.Instance.Login(delegate(bool isSuccess) {
				if( isSuccess ) {
					// 페이스북 로그인 버튼 누르면 보너스 얻는 Flag value가 0인 경우에만
					if( MyPlayerPrefs.GetInt("FacebookLoginBonus", 0) == 0 ) {
						OnFacebookBonus("FacebookLoginBonus", 1000);
						facebookButton.transform.Find("Balloon").gameObject.SetActive(false);
					}

					SetFacebookButton( true );
					PlayerPrefs.SetInt("LastFacebookLogin", 1);

					// 프로필 이미지 가져오고
					MyFacebookManager.Instance.GetProfilePhoto(delegate(Texture2D profilePhoto) {
						if( profilePhoto != null ) {
							facebookButton.transform.Find("icon2").GetComponent<UITexture>().mainTexture = profilePhoto;
						}
					});
				}
			});
		}
	}

	void OnClickFacebookFriend() {
		if( MyFacebookManager.Instance.IsLoggedIn ) {
			// Does nothing while logged out; the friend list is handled asynchronously in the
			// callback.
			MyFacebookManager.Instance.RequestFriend(100, true, delegate(IGraphResult result) {

				Debug.Log(result.RawResult);

				if(MyFacebookManager.Instance.IsValidFBResult(result)) {
					Debug.Log(result.RawResult);
					// 네임레이블에 친구 이름 보여주기
					UILabel nameLabel = transform.Find("Dialog").Find("FacebookFriend").GetComponentInChildren<UILabel>();
					// 프레임에 프로필 사진 보여주기
					UITexture friendTexture = transform.Find("Dialog").Find("FacebookFriend").GetComponentInChildren<UITexture>();

					// 페이스북 친구 리스트를 JSON형태로 받아와서 List MyFacebookUser Type으로 파싱한다.
					List<MyFacebookUser> friends = MyFacebookManager.Instance.ParseFriendsFromJson(result.RawResult, true);

					// 프로필 화면에 표시할 값을 Random으로 가져온다.
					if( friends.Count > 0 ) {
						// The integer Random.Range excludes its upper bound, so any index from 0
						// to Count-1 can be picked; the Count check above keeps that range
						// non-empty.
						MyFacebookUser friend = friends[UnityEngine.Random.Range(0, friends.Count)];

						if( friend != null ) {
							nameLabel.text = friend.first_name;

							// The image arrives later and is assigned to the texture captured
							// above.
							friend.RequestProfileImage(false, delegate(Texture2D tex) {
								friendTexture.mainTexture = tex;	
							});
						}
					}
				}
			});
		}
	}

	// 페이스북 Like하기 버튼
	void OnClickLike() {
		// The like bonus depends only on its saved flag, so it is paid on the first click after
		// the page is opened.
		Application.OpenURL("https://page.example/game-page");

		if( MyPlayerPrefs.GetInt("FacebookLikeBonus", 0) == 0 ) {
			OnFacebookBonus("FacebookLikeBonus", 1000);

			facebookLikeButton.transform.Find("Balloon").gameObject.SetActive(false);
		}			
	}

	// 페이스북 Share하기 버튼
	void OnClickFacebookShare() {
		string takenImagePath				= string.Empty;
		string storeAddress					= Application.platform == RuntimePlatform.Android ? "https://store.example/app/android" : "https://store.example/app/ios";
		string appName						= "Mr.Taxi: Grand Taxi Auto";
		string storeName					= Application.platform == RuntimePlatform.Android ? "Google Play" : "App Store";
		string caption						= "Exciting Mobile Game. Could you play with me??";
		string shareImageLink				= "https://images.example/share.png";
		string linkMediaFile				= string.Empty;
		
		// The share result goes to HandleResult, which decides whether the share bonus is paid.
		FB.FeedShare(
			takenImagePath, new Uri(storeAddress), appName,	
			storeName, caption, new Uri(shareImageLink), linkMediaFile,
			delegate(IShareResult result) { 
				HandleResult(result);
			}
		);

	}

	/// <summary>
	/// Pays the 5000-coin share bonus once, and only for a non-null result with no error, not
	/// cancelled, and with a non-empty raw response.
	/// </summary>
	protected void HandleResult(IResult result) {
		if (result == null) {
			return;
		}

		if (!String.IsNullOrEmpty(result.Error) || result.Cancelled) {
			return;
		}

		if (!String.IsNullOrEmpty(result.RawResult)) {
			if( MyPlayerPrefs.GetInt("FacebookShareBonus", 0) == 0 ) {
				OnFacebookBonus("FacebookShareBonus", 5000);
				facebookShareButton.transform.Find("Balloon").gameObject.SetActive(false);
			}
		}
	}

	void OnClickShadow() {
		SoundManager.Instance.PlaySound("Click");
	}

	void OnClickRestore() {
		SoundManager.Instance.PlaySound("Click");

		// Loading starts here and ends in OnPurchasesRestoreFinishedAction, so the loading state
		// lasts until the restore reports back.
		LoadingUI.Instance.StartLoading(null);

		// 상점을 Attach해 줘야 함
		PlayManager.Instance.menuUI.gameObject.SetActive(false);
		PlayManager.Instance.carUI.gameObject.SetActive(true);
		PlayManager.Instance.carUI.GetComponent<CarShop>().AttachCars();
		PlayManager.Instance.carUI.GetComponent<CarShop>().Enter();
		// The handler is subscribed just before the request and unsubscribes itself when called; a
		// second click before it finishes would subscribe it twice.
		UM_InAppPurchaseManager.OnPurchasesRestoreFinishedAction += OnPurchasesRestoreFinishedAction;
		UM_InAppPurchaseManager.Instance.RestorePurchases();
	}

	void OnPurchasesRestoreFinishedAction(UM_BaseResult result) {
		UM_InAppPurchaseManager.OnPurchasesRestoreFinishedAction -= OnPurchasesRestoreFinishedAction;
		
		// A result that has neither succeeded nor failed shows no message, but loading still ends.
		if(result.IsSucceeded) {
			DialogManager.Instance.ShowSimpleMessage("Restore Success", 2.0f);
		}
		else if(result.IsFailed) {
			DialogManager.Instance.ShowSimpleMessage("Restore Fail", 2.0f);
		}

		LoadingUI.Instance.EndLoading();
	}

	void OnClickCode() {
		SoundManager.Instance.PlaySound("Click");

		string code = codeLabel.text;

		// The redeemed flag is read with PlayerPrefs and written with MyPlayerPrefs, which wraps
		// the same store.
		if( code == "TAXI" && PlayerPrefs.GetInt("CODE:TAXI", 0) == 0 ) {
			MyPlayerPrefs.SetInt("CurrentCoin", MyPlayerPrefs.GetInt("CurrentCoin",0)+5000, true);
			MyPlayerPrefs.SetInt("CODE:TAXI", 1, true);
		}

		// Refreshes the menu so the coin total reflects any redeemed amount.
		PlayManager.Instance.SetMenuValue();
	}

	void OnClickCredit() {
		SoundManager.Instance.PlaySound("Click");
		creditObject.SetActive(true);
	}

	void OnClickCreditExit() {
		SoundManager.Instance.PlaySound("Click");
		creditObject.SetActive(false);
	}

	void OnClickGraphic() {
		SoundManager.Instance.PlaySound("Click");
		int value = MyPlayerPrefs.GetInt("isGraphicLow", 0);
		// Alternates between 0 and 1: (0+1)%2 is 1 and (1+1)%2 is 0.
		value = (value + 1) % 2;
		MyPlayerPrefs.SetInt("isGraphicLow", value, true);
		graphicButton.GetComponentInChildren<UILabel>().text = StringBag.GetString("graphic")+"\n"+(MyPlayerPrefs.GetInt("isGraphicLow", 0)==1 ? StringBag.GetString("low") : StringBag.GetString("high"));
		// High graphics (0) selects quality level 2 and low (1) selects level 1; true also applies
		// the expensive settings changes immediately.
		QualitySettings.SetQualityLevel((value==0) ? 2 : 1, true);
	}
}
