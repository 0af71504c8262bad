/*
 * Picks Korean when the system language is Korean and English otherwise, loads the fonts, then
 * builds the string table, which reads cc, so cc must be set before that call.
 */
using UnityEngine;

public class Locale
{
	public static Font font_kr;
	public static Font font_en;

	public static CountryCode cc = CountryCode.EN;
	public static bool initDone = false;

	public static void SetLocale()
	{
		if(Application.systemLanguage == SystemLanguage.Korean) {
			cc = CountryCode.KR;
			font_kr = Resources.Load("Font/GODOB") as Font;
		}
		font_en = Resources.Load("Font/kimberley bl") as Font;
        
        StringBag.SetStringBag();
		
		initDone = true;
	}
}
