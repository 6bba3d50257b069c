namespace Wellezo.Core.Net
{
	/// <summary>
	/// What a sent web request completes with.
	/// </summary>
	public class WebResult
	{
	}
}
