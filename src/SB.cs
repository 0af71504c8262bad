/// <summary>
/// Short alias: GET forwards an id to StringBag.GetString, which returns empty for an unknown id.
/// </summary>
public class SB
{
	public static string GET(string id)
	{
		return StringBag.GetString(id);
	}
}
