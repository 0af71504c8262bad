/*
 * Maps text ids to display strings for the current language. stringBag is a table of rows, each an
 * id followed by one text per language column. SetStringBag copies the column picked by Locale.cc
 * into the id2String dictionary, and GetString reads from that dictionary. Locale.SetLocale sets
 * cc before calling SetStringBag, so the dictionary holds the language chosen at that moment.
 * Callers usually go through SB.GET.
 */
using System.Collections.Generic;

public class StringBag
{
    /// <summary>
    /// Each row is { id, English text, Korean text }, and column 0 serves only as the lookup key.
    /// Every row needs a column at index countryCode + 1 for each language in use, or SetStringBag
    /// fails when it reads that column. Texts keep their {0} placeholders and bracketed tags such
    /// as [FFFF00]...[-] exactly as written; this class substitutes nothing, so callers fill {0}
    /// themselves. Adding a language means appending a column to every row.
    /// </summary>
    public static string[][] stringBag = new string[][] {
        new string[] { "title", "Mr.Taxi", "미스터택시"},
        new string[] { "menu_garage", "Cars", "차고"},
        new string[] { "menu_passengers", "Passengers", "마을 사람들"},
        new string[] { "menu_play", "PLAY", "게임시작"},
        new string[] { "best_score", "Best", "최고점수"},
        new string[] { "score", "score", "점수"},
        new string[] { "coin", "coin", "코인"},
        new string[] { "coins", "coins", "코인"},
        new string[] { "not_enough_coin", "Not enough coins.", "코인이 부족합니다."},
        new string[] { "Loading", "Loading...", "로딩중..."},
        new string[] { "combo", "Combo", "콤보"},
        new string[] { "fuel", "FUEL", "연료"},
        new string[] { "GetCoins", "Get [FFFF00]{0}[-] coins", "[FFFF00]{0}[-] 코인 획득"},
        new string[] { "retentionNoti", "Passengers are waiting for you.", "마을 사람들이 당신을 기다리고 있어요."},
        new string[] { "RateUs", "Please Rate Us ★★★★★ (1000 coin)", "좋은 리뷰 부탁드립니다 ★★★★★ (1000코인)"},
        new string[] { "GoRate", "Rate app", "리뷰쓰러가기"},
        new string[] { "Later", "Later", "나중에"},
        new string[] { "NoThanks", "No, thanks", "취소"},
        new string[] { "restoreData", "Restore Data", "데이터 복구"},
        new string[] { "restoreDataMsg", "Your data is already exist. Do you want to overwrite the new data ?\n(If you select No, the existing data will be permanently deleted)", "이전에 저장된 기록이 이미 존재합니다. 이전 기록은 불러오시겠습니까? (아니오를 선택하면 이전 기록은 삭제됩니다)"},
        new string[] { "yes", "Yes", "네"},
        new string[] { "no", "No", "아니오"},
        new string[] { "freeCoinAvailable", "Get Free Coin", "무료코인 선물"},
        new string[] { "leftTime", "Next Bonus", "다음 보너스까지"},
        new string[] { "hours", "H", "시간"},
        new string[] { "minutes", "M", "분"},
        new string[] { "bgm", "BGM", "음악"},
        new string[] { "sfx", "SFX", "사운드"},
        new string[] { "graphic", "Graphic", "그래픽"},
        new string[] { "credit", "Credit", "크레딧"},
        new string[] { "high", "High", "높음"},
        new string[] { "low", "Low", "낮음"},
        new string[] { "car_stats", "Max Speed\nFuel Efficiency\nSeating Capacity\nBonus\nSkill", "최고 속도\n연료 효율\n좌석 수\n보너스\n스킬"},
        new string[] { "buy", "Buy", "구매하기"},
        new string[] { "draw_a_car", "Draw a Car", "차량 뽑기"},
        new string[] { "free_coin_label", "Free [FFFF00]500 Coin[-]", "무료 [FFFF00]500 코인[-]"},
        new string[] { "roll", "Roll", "뽑기"},
        new string[] { "passenger_info", "Level\nPerfect Condition\nEarned Coin\nKill Count", "레벨\n퍼펙트 조건\n택시비 합계\n총 죽인 횟수"},
        new string[] { "Fast_transport", "Fast transport", "누구보다 급해. 빠르게빠르게"},
        new string[] { "Do_not_bump", "Do not bump", "난 예민하다구. 부딪히지마"},
        new string[] { "Give_close_down", "Give close down", "걷기 귀찮아. 가운데 내려줘"},
        new string[] { "Not_enough_EXP", "Not enough EXP", "경험치 부족"},
        new string[] { "LevelUp", "LevelUp", "레벨업"},
        new string[] { "BRONZE", "BRONZE", "브론즈"},
        new string[] { "SILVER", "SILVER", "실버"},
        new string[] { "GOLD", "GOLD", "골드"},
        new string[] { "PLATINUM", "PLATINUM", "플래티넘"},
        new string[] { "NEW_CAR", "NEW CAR", "새로운 차량 획득"},
        new string[] { "freeCoinNoti", "Free coin is ready.", "무료 코인 선물이 도착했습니다. 새로운 택시를 장만할 찬스!"},
        new string[] { "touch_to_start", "Touch to Start", "화면을 탭하여 시작"},
        new string[] { "new_record", "NEW RECORD", "최고기록 갱신"},
        new string[] { "record_title", "Score\nCoin\nPassenger\nKill\n", "점수\n코인\n승객\n죽인 횟수\n"},
        new string[] { "SUCCESS", "SUCCESS", "성공"},
        new string[] { "FAIL", "FAIL", "실패"},
        new string[] { "BONUS", "BONUS", "보너스"},
        new string[] { "ARRESTED", "ARRESTED", "불량택시 검거"},
        new string[] { "WASTED", "WASTED", "차량 훼손"},
        new string[] { "FUEL_SHORTAGE", "FUEL SHORTAGE", "연료 부족"},
        new string[] { "All", "Total", "전체"},
        new string[] { "Today", "Today", "오늘"},
        new string[] { "tutorial", "Tutorial", "튜토리얼"},
        new string[] { "tutorial1", "You can change of direction. First, move the taxi and take the passenger.", "화면 오른쪽아래 위아래 화살표를 누르면 차량이 앞뒤로 이동하며 화면 왼쪽아래 좌우 화살표로 방향전환이 가능합니다. 차량을 이동시켜서 승객을 태웁니다."},
        new string[] { "tutorial2", "Take the passengers to the required destination in a short time by using minimap and arrow indicating. Don't be so late.", "화살표와 미니맵을 이용하여 승객이 가려고 하는 목적지까지 빠른 시간내에 도착하면 점수와 코인을 획득할 수 있습니다. 너무 늦으면 안되겠죠?"},
        new string[] { "tutorial3", "The game will be over if you kill any of passenger or, If you fall into water or, If you are running out of fuel. Challenge the high score now!!", "사람을 죽여서 경찰에게 잡히거나 운전이 서툴러 물에 빠지거나 연료가 다 떨어지면 게임이 종료됩니다. 많은 승객을 태워주고 고득점에 도전하세요."},
        new string[] { "Mega_Mall", "Mega Mall", "메가몰"},
        new string[] { "Colombia_Coffee", "Colombia Coffee", "콜롬비아 커피"},
        new string[] { "Sushi_House", "Sushi House", "스시 하우스"},
        new string[] { "Drug_Store", "Drug Store", "약국"},
        new string[] { "Video_Shop", "Video Shop", "비디오샵"},
        new string[] { "Western_Beach", "Western Beach", "웨스턴 해변"},
        new string[] { "Eastern_Beach", "Eastern Beach", "이스턴 해변"},
        new string[] { "Town_Hall", "Town Hall", "시청"},
        new string[] { "Garage", "Garage", "차고"},
        new string[] { "Car_Repair", "Car Repair", "정비소"},
        new string[] { "Sexy_Club", "Sexy Club", "섹시클럽"},
        new string[] { "Office", "Office", "사무실"},
        new string[] { "Barber_Shop", "Barber Shop", "이발소"},
        new string[] { "Cinema", "Cinema", "영화관"},
        new string[] { "Bakery", "Bakery", "빵집"},
        new string[] { "Royal_Cafe", "Royal Cafe", "로얄 카페"},
        new string[] { "Seafood_Restaurant", "Seafood Restaurant", "해산물 뷔페"},
        new string[] { "Ocean_Town", "Ocean Town", "오션 타운"},
        new string[] { "Golden_Town", "Golden Town", "골든 타운"},        
        new string[] { "Hill_Town", "Hill Town", "힐 타운"},
        new string[] { "China_Town", "China Town", "차이나타운"},
        new string[] { "City_Bank", "City Bank", "씨티은행"},
        new string[] { "Pizza_Place", "Pizza Place", "피자플레이스"},
        new string[] { "Gas_Station", "Gas Station", "주유소"},  
        new string[] { "mission", "MISSION", "미션"},
        new string[] { "mission_score", "Get more than score {0}.", "점수 {0}점 이상 달성하기"},
        new string[] { "mission_coin", "Get more than {0} coins.", "{0} 코인 이상 획득하기"},
        new string[] { "mission_passenger", "Take more than {0} passengers.", "승객 {0}명 이상 데려다주기"},
        new string[] { "mission_kill", "Kill more than {0} people.", "마을사람 {0}명 이상 죽이기"},
        new string[] { "mission_donotkill", "Do NOT kill anyone.", "마을사람 죽이지 않기"},
        new string[] { "mission_donotlost", "Do NOT let any passenger to get off.", "중도하차없이 모든 승객 데려다주기"},
        new string[] { "mission_combo", "Record more than {0} combo.", "{0} 콤보 이상 달성하기"},
        new string[] { "mission_fuel", "Get more than {0} fuel items.", "연료아이템 {0}개 이상 먹기"},
        new string[] { "Bikini_Girl", "Bikini Girl", "비키니걸"},
        new string[] { "Salaried_Man", "Salaried Man", "회사원"},
        new string[] { "Nurse", "Nurse", "간호사"},
        new string[] { "FireFighter", "FireFighter", "소방수"},
        new string[] { "Hobo", "Hobo", "부랑자"},
        new string[] { "HouseWife", "HouseWife", "아줌마"},
        new string[] { "Singer", "Singer", "무명 가수"},
        new string[] { "PoliceMan", "PoliceMan", "경찰관"},
        new string[] { "Gymnast", "Gymnast", "손연자"},
        new string[] { "Gangster", "Gangster", "깍두기"},
        new string[] { "Special_Agent", "Special Agent", "특공대"},
        new string[] { "Road_Worker", "Road Worker", "공사장 인부"},
        new string[] { "Robber", "Robber", "도둑"},
        new string[] { "Sheriff", "Sheriff", "보안관"},
        new string[] { "Rapper", "Rapper", "데프곤"},
        new string[] { "Trucker", "Trucker", "트럭 운전사"},
        new string[] { "Waitress", "Waitress", "웨이트리스"},            
    };
	
	/// <summary>
	/// Stays null until SetStringBag runs, so GetString needs that call to have happened first.
	/// </summary>
	public static Dictionary<string,string> id2String;

	/// <summary>
	/// Builds a new dictionary on each call, so calling it again after cc changes switches every
	/// lookup to the new language.
	/// </summary>
	public static void SetStringBag()
	{
		id2String = new Dictionary<string,string>();
        // The enum's integer value picks the column: value 0 reads column 1 and value 1 reads
        // column 2, because column 0 holds the id.
        var countryCode = (int)Locale.cc;

        // Rows are walked in declaration order, which decides which row wins when an id repeats.
        foreach(var item in stringBag)
        {
            // A repeated id keeps its first row; later rows with the same id are skipped instead
            // of making Dictionary.Add throw.
            if (!id2String.ContainsKey(item[0]))
            {
                // Example: with cc cast to 1, the row { "yes", "Yes", "네" } stores "네" under
                // "yes".
                id2String.Add(item[0], item[countryCode + 1]);
            }
        }
	}
	
	/// <summary>
	/// Looks the id up in the dictionary; an unknown id returns an empty string instead of
	/// throwing, so a missing row shows up as blank text.
	/// </summary>
	public static string GetString(string id)
	{
		if(id2String.ContainsKey(id))
		{
			return id2String[id];
		}
		return string.Empty;
	}
}
