/// <summary>
/// User来源于完整Json中"user"段的解析。
/// </summary>
public class UserProfile : BaseModel
{
	
	// 此Token在服务器端用于判定用户身份
	public string token = "YOUR_TOKEN";
	public string uid = "YOUR_UID";
	/// <summary>
	/// Not computed from uid and token here, so it must be set together with them.
	/// </summary>
	public string authorization = "Basic YOUR_CREDENTIALS"; // Basic(UID+Token)
}
