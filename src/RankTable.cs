/*
 * Fills a ten-row leaderboard from Google Play scores. Each tab button attaches a handler to
 * GooglePlayManager.ActionScoresListLoaded, requests player-centred scores for today or all time,
 * and recolours the two buttons. The handler detaches itself and hides the loading indicator. On
 * success it clears the rows, sorts the manager's cached list by rank and writes one row per
 * score, with the local player's row in yellow.
 */
using UnityEngine;
using System.Collections.Generic;

public class RankTable : MonoBehaviour {
	const string LeaderboardId = "YOUR_LEADERBOARD_ID";
	
	public UILabel[] rankLabels;
	public UILabel[] nameLabels;
	public UILabel[] scoreLabels;
	
	public GameObject allButton;
	public GameObject todayButton;
	
	public GameObject loadingObject;
	
	/// <summary>
	/// Expects every label array to hold at least ten entries. Each row goes back to "-" in white
	/// and the loading indicator is hidden.
	/// </summary>
	public void Reset() {
		for(int i = 0;i < 10; i++) {
			rankLabels[i].text = "-";
			nameLabels[i].text = "-";
			scoreLabels[i].text = "-";

			rankLabels[i].color = Color.white;
			nameLabels[i].color = Color.white;
			scoreLabels[i].color = Color.white;
		}
		
		loadingObject.SetActive(false);
	}
	
	public void OnClickToday() {
		SoundManager.Instance.PlaySound("Click");
		
		loadingObject.SetActive(true);
		
		GooglePlayManager.ActionScoresListLoaded += OnTodayScoreLoaded;
		SA_Singleton<GooglePlayManager>.Instance.LoadPlayerCenteredScores(LeaderboardId, GPBoardTimeSpan.TODAY, GPCollectionType.GLOBAL, 10);
		
		// The chosen tab gets the strong orange tint and the other tab a pale one.
		todayButton.GetComponentInChildren<UITexture>().color = new Color(234f/255f, 94f/255f, 43f/255f);
		allButton.GetComponentInChildren<UITexture>().color = new Color(240f/255f, 175f/255f, 152f/255f);
	}
	
	public void OnClickAll() {
		SoundManager.Instance.PlaySound("Click");
		
		loadingObject.SetActive(true);
		
		GooglePlayManager.ActionScoresListLoaded += OnAllScoreLoaded;
		SA_Singleton<GooglePlayManager>.Instance.LoadPlayerCenteredScores(LeaderboardId, GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL, 10);
		
		allButton.GetComponentInChildren<UITexture>().color = new Color(234f/255f, 94f/255f, 43f/255f);
		todayButton.GetComponentInChildren<UITexture>().color = new Color(240f/255f, 175f/255f, 152f/255f);
	}
	
	void OnTodayScoreLoaded(GP_LeaderboardResult result) {
		loadingObject.SetActive(false);
		
		// Removing itself means each click's subscription handles exactly one result.
		GooglePlayManager.ActionScoresListLoaded -= OnTodayScoreLoaded;
		if(result.IsSucceeded) {
			Reset();
			// Scores are read from the manager's cached leaderboard rather than from the result
			// object, then sorted by ascending rank so rank 1 fills the first row.
			List<GPScore> rankData = SA_Singleton<GooglePlayManager>.Instance.GetLeaderBoard(LeaderboardId).GetScoresList(GPBoardTimeSpan.TODAY, GPCollectionType.GLOBAL);
			rankData.Sort(CompareScore);
			
			int i = 0;
			foreach(GPScore score in rankData) {
				// The local player is recognised by comparing display names.
				if(SA_Singleton<GooglePlayManager>.Instance.player.name == score.Player.name) {
					rankLabels[i].color = Color.yellow;
					nameLabels[i].color = Color.yellow;
					scoreLabels[i].color = Color.yellow;
				} else {
					rankLabels[i].color = Color.white;
					nameLabels[i].color = Color.white;
					scoreLabels[i].color = Color.white;
				}
				
				rankLabels[i].text = score.Rank.ToString();
				nameLabels[i].text = score.Player.name;
				scoreLabels[i].text = ((int)score.LongScore).ToString();
				i++;
			}
		}
	}
	
	void OnAllScoreLoaded(GP_LeaderboardResult result) {
		loadingObject.SetActive(false);
		
		GooglePlayManager.ActionScoresListLoaded -= OnAllScoreLoaded;
		if(result.IsSucceeded) {
			Reset();
			List<GPScore> rankData = SA_Singleton<GooglePlayManager>.Instance.GetLeaderBoard(LeaderboardId).GetScoresList(GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL);
			rankData.Sort(CompareScore);
			int i = 0;
			foreach(GPScore score in rankData) {
				if(SA_Singleton<GooglePlayManager>.Instance.player.name == score.Player.name) {
					rankLabels[i].color = Color.yellow;
					nameLabels[i].color = Color.yellow;
					scoreLabels[i].color = Color.yellow;
				} else {
					rankLabels[i].color = Color.white;
					nameLabels[i].color = Color.white;
					scoreLabels[i].color = Color.white;
				}
				
				rankLabels[i].text = score.Rank.ToString();
				nameLabels[i].text = score.Player.name;
				scoreLabels[i].text = ((int)score.LongScore).ToString();
				i++;
			}
		}
	}
	
	/// <summary>
	/// Orders by ascending rank. Ranks 3 and 1 return 1, which puts rank 1 first; equal ranks
	/// return 0.
	/// </summary>
	int CompareScore(GPScore c1, GPScore c2) {
	    if(c1.Rank > c2.Rank) {
	        return 1;
		} else if(c1.Rank < c2.Rank) {
	        return -1;
	    }
	
	    return 0;
	} 
}
