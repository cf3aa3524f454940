/*
 * Data access for one table, whose name is passed to the BaseAuto constructor.
 */
using System.Data.SqlClient;

namespace SynoDex.DAL.Objects
{
	/// <summary>
	/// 通用表 数据访问实现
	/// </summary>
	public class CommonAuto : BaseAuto
    {
        private string _tableName = "";
        public CommonAuto(string tableName) : base(tableName) { _tableName = tableName; }
    }
}
