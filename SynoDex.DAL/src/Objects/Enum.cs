namespace SynoDex.DAL.Objects
{
	/// <summary>
	/// 系统配置项目枚举
	/// </summary>
	public enum Eoption
	{
		/// <summary>
		/// 口味
		/// </summary>
		TASTE				= 1,		
		/// <summary>
		/// 打印机
		/// </summary>
		PRINTER				= 5,		
		/// <summary>
		/// 退货原因
		/// </summary>
		CANCELCAUSE			= 6,		
		/// <summary>
		/// 客户类型
		/// </summary>
		DESKCLASS			= 7,		
		/// <summary>
		/// 支付方式
		/// </summary>
		PAYSTYLE			= 8,		
		/// <summary>
		/// 职员类型
		/// </summary>
		WORKERTYPE			= 9,		
		/// <summary>
		/// 桌牌
		/// </summary>
		TABLE				= 10,		
		/// <summary>
		/// 选项
		/// </summary>
		OPTION				= 11,		
		/// <summary>
		/// 会员等级
		/// </summary>
		MEMBERLEVEL			= 12,		
		/// <summary>
		/// 时段
		/// </summary>
		PERIOD				= 13,		
		/// <summary>
		/// 机器终端
		/// </summary>
		MACHINE				= 14,		
		/// <summary>
		/// 容器
		/// </summary>
		CONTAINER			= 17,		
		/// <summary>
		/// 仓库
		/// </summary>
		STORAGE				= 20,		
		/// <summary>
		/// 状态值
		/// </summary>
		STATEVALUE			= 31,		
		/// <summary>
		/// 供应商查询
		/// </summary>
		SUPPLYQUERY			= 34,		
		/// <summary>
		/// 用餐人数
		/// </summary>
		PEOPLENUMBER		= 19,
		/// <summary>
		/// 开台、买单日志
		/// </summary>
		FRONTLOG			= 41	,
		/// <summary>
		/// 预约类型
		/// </summary>
		SUBSCRIBETYPE		= 45,
		/// <summary>
		/// 菜类
		/// </summary>
		PRODUCTDEPARTMENT	= 46
	}


	/// <summary>
	/// Values start at 1, so an unset EpriceType (0) matches no member.
	/// </summary>
	public enum EpriceType
	{
		/// <summary>
		/// 进货价格
		/// </summary>
		STOCKPRICE	=1,
		/// <summary>
		/// 原价
		/// </summary>
		PRICE		= 2
	}

	/// <summary>
	/// 产品状态
	/// </summary>
	public enum MenuItemState
	{
		/// <summary>
		/// 已退菜
		/// </summary>
		Cancel = 0,
		/// <summary>
		/// 等待调度
		/// </summary>
		New,
		/// <summary>
		/// 已上菜
		/// </summary>
		Serving,
		/// <summary>
		/// 核实，结账以后或者特价
		/// </summary>
		Ensure,
		/// <summary>
		/// 已经删除：主要是用来搞过渡
		/// </summary>
		Deleted
	}

	/// <summary>
	/// tableinfo（订单）状态
	/// </summary>
	public enum Etableinfostate
	{
		/// <summary>
		/// 开台
		/// </summary>
		LOCK = 1,
		/// <summary>
		/// 预约
		/// </summary>
		CONSUME = 2
	}

	/// <summary>
	/// tableitem（点菜）状态
	/// </summary>
	public enum Emenuitemstate
	{
		CANCEL = 0,
		NEW = 1,
		DOWN = 2,
		UP = 3,
		DELETE = 4
	}
}

namespace SynoDex.DAL.Common
{
	/// <summary>
	/// ALL is 0, so an unset value of this type means ALL.
	/// </summary>
	public enum MeatCole
	{
		ALL = 0,
		MEAT = 1,
		COLE = 2
	}
}
