namespace SynoDex.DAL.Objects
{
	/// <summary>
	/// 菜品评价
	/// </summary>
	public class Appraise : SqlHelper
	{
	}
}
