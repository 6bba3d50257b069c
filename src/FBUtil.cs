/// <summary>
/// Helpers for values the game exchanges with Facebook.
/// </summary>
public static class FBUtil
{
	/// <summary>
	/// The form of Facebook's dates ("created_time": 2016-03-01T17:05:09+0000), used for the dates
	/// the game saves beside them.
	/// </summary>
	public static string GetDateFormat()
	{
		return "yyyy-MM-dd'T'HH:mm:sszzz";
	}
}
