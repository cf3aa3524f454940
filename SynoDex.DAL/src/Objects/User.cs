namespace SynoDex.DAL.Objects
{
	/// <summary>
	/// 用户：员工信息及系统权限
	/// </summary>
	public class User : SqlHelper
	{
	}
}
