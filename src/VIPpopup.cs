/// <summary>
/// VIP popup states, with congratulations as zero.
/// </summary>
public enum VIPpopup
{
	congratulations,
	signup,
	loading
}
