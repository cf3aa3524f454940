namespace SynoDex.DAL.Objects
{
	/// <summary>
	/// 数据备份与恢复
	/// </summary>
	public class Dbbak : SqlHelper
	{
	}
}
