using System;
using System.Collections;
using SynoDex.DAL.Objects;
using SynoDex.DAL.Common;

namespace SynoDex.DAL
{
	/// <summary>
	/// Factory 工厂类，用于创建对象接口集
	/// </summary>
	public class Factory
	{
		/// 公用属性，对应系统对象
		private static Menu menu;
		/// <summary>
		/// 获取菜谱对象
		/// </summary>
		public static Menu GetMenu()
		{
			// Each getter in this class creates its object on the first call and returns that same
			// instance on every later call, so state held in one of them is shared by all callers.
			if (menu == null)
			{
				menu = new Menu();
			}
			return menu;
		}

		/// <summary>
		/// 获取菜谱分类对象
		/// </summary>
		private static MenuClass menuClass;
		/// <summary>
		/// 获取菜谱分类对象
		/// </summary>
		public static MenuClass GetMenuClass()
		{
			if (menuClass == null)
			{
				menuClass = new MenuClass();
			}
			return menuClass;
		}

		/// <summary>
		/// 系统菜单对象
		/// </summary>
		private static SystemMenu systemMenu;
		/// <summary>
		/// 获取系统菜单对象
		/// </summary>
		public static SystemMenu GetSystemMenu()
		{
			if (systemMenu == null)
			{
				systemMenu = new SystemMenu();
			}
			return systemMenu;
		}

		/// <summary>
		/// 系统选项对象
		/// </summary>
		private static SystemOption systemOption;
		/// <summary>
		/// 获取系统选项对象
		/// </summary>
		public static SystemOption GetSystemOption()
		{
			if (systemOption == null)
			{
				systemOption = new SystemOption();
			}
			return systemOption;
		}

		///<summary>
		///表mytest的访问对象
		///</summary>
		private static CommonAuto mytest;
		/// <summary>
		/// 公用部分，获取表管理对象
		/// </summary>
		/// <returns>CommonAuto</returns>
		public static CommonAuto GetMytest()
		{
			if (mytest == null)
			{
				// This object is bound to the fixed name "mytest" and is kept apart from the
				// per-id cache in commonAutos.
				mytest = new CommonAuto("mytest");
			}
			return mytest;
		}

		/// <summary>
		/// 表管理对象，公用属性
		/// </summary>
		private static Hashtable commonAutos = new Hashtable();
		/// <summary>
		/// 获取代码表访问对象
		/// </summary>
		/// <param name="tableId"> 编号</param>
		public static CommonAuto GetCommonByTableId(int tableId)
		{
			// Entries are keyed by table id. The table name is looked up only the first time an id
			// is requested, and the cached object keeps that name for the rest of the process.
			if(!commonAutos.Contains(tableId))
			{
				string tableName = (new BaseAuto()).GetTableNameById(tableId);
				// If the name lookup throws, nothing is stored for this id, so the next call tries
				// again.
				commonAutos[tableId] = new CommonAuto(tableName);
			}
			return commonAutos[tableId] as CommonAuto;
		}
		/// <summary>
		/// 用户类，公用属性，负责处理员工信息和系统权限
		/// </summary>
		private static User user;
		/// <summary>
		/// 公用方法，获取系统用户配置对象，
		/// </summary>
		/// <returns>User</returns>
		public static User GetUser()	
		{
			if (user == null)
			{
				user = new User();
			}
			return user;
		}
		/// <summary>
		/// 配置类,公用属性，负责系统数据库和网络连接的建立和管理
		/// </summary>
		private static Config config;
		/// <summary>
		/// 公用方法，取得系统配置对象
		/// </summary>
		/// <returns>Config</returns>
		public static Config GetConfig()
		{
			if (config == null)
			{
				config = new Config();
			}
			return config;
		}
		/// <summary>
		/// 用餐桌管理类，公用属性，负责用餐桌信息的增删改查管理
		/// </summary>
		private static Table table;
		/// <summary>
		/// 公用方法，获取用餐桌管理对象
		/// </summary>
		/// <returns>Table</returns>
		public static Table GetTable()
		{
			if (table ==null)
			{
				// Table receives the shared Config from GetConfig, which creates it here if no
				// caller has asked for it yet.
				table = new Table(GetConfig());
			}
			return table;
		}
		/// <summary>
		/// 会员管理类，公用属性，负责会员的信息管理
		/// </summary>
		private static Member member;
		/// <summary>
		/// 获取会员管理对象
		/// </summary>
		/// <returns>Member</returns>
		public static Member GetMember()
		{
			if (member == null)
			{
				member = new Member();
			}
			return member;
		}
		/// <summary>
		/// 服务信息类，公用属性，负责杂项服务信息的管理
		/// </summary>
		private static ServiceInfo serviceInfo;
		/// <summary>
		/// 获取服务管理对象
		/// </summary>
		/// <returns>ServiceInfo</returns>
		public static ServiceInfo GetServiceInfo()
		{
			if (serviceInfo == null)
			{
				serviceInfo = new ServiceInfo();
			}
			return serviceInfo;
		}

		/// 公用属性，预定部分
		private static Subscribe subscribe;
		/// <summary>
		/// 获取预定
		/// </summary>
		public static Subscribe GetSubscribe()
		{
			if (subscribe ==null)
			{
				subscribe = new Subscribe();
			}
			return subscribe;
		}

		/// 公用属性，评价部分
		private static Appraise appraise;
		/// <summary>
		/// 获取菜品评价
		/// </summary>
		public static Appraise GetAppraise()
		{
			if (appraise ==null)
			{
				appraise = new Appraise();
			}
			return appraise;
		}
		/// 公用属性，订单菜单部分
		private static MakeMenu makeMenu;
		/// <summary>
		/// 获取订单菜单
		/// </summary>
		public static MakeMenu GetMakeMenu()
		{
			if (makeMenu ==null)
			{
				makeMenu = new MakeMenu();
			}
			return makeMenu;
		}

		/// 公用属性，能量部分
		private static Health health;
		/// <summary>
		/// 获取能量
		/// </summary>
		public static Health GetHealth()
		{
			if (health ==null)
			{
				health = new Health();
			}
			return health;
		}



		/// 公用属性，单据基类部分
		private static BillBase billBase;
		/// <summary>
		/// 获取单据基类
		/// </summary>
		public static BillBase GetBillBase()
		{
			if (billBase ==null)
			{
				// This instance is separate from every object cached by GetBill, even though all
				// of them are BillBase.
				billBase = new BillBase("", "","ca_bils");
			}
			return billBase;
		}

		/// 公用属性，单据自动类部分
		private static BillAuto billAuto;
		private static string billAutoType;
		/// <summary>
		/// 获取单据自动类
		/// </summary>
		public static BillAuto GetBillAuto(string billType)
		{
			if (billAuto ==null || billAutoType != billType)
			{
				billAuto = new BillAuto(billType);
				billAutoType = billType;
			}
			return billAuto;
		}

		/// <summary>
		/// 创建单据类
		/// </summary>
		public static BillBase GetBill(string billType)
		{
			// Upper-casing first makes "pb" and "PB" resolve to the same cached bill object. A
			// null billType throws here.
			billType = billType.ToUpper();
			// The bills Hashtable is declared further down, but static field initializers run
			// before any static method, so it is never null here.
			if(!bills.ContainsKey(billType))
			{
				// Only PB and CG have their own classes; every other type code gets a BillAuto
				// built for that code, one per distinct code.
				if(billType =="PB")
				{
					bills.Add(billType,new BillPb());
				}
				else if(billType =="CG")
				{
					bills.Add(billType,new BillCG());
				}
				else
				{
					bills.Add(billType,new BillAuto(billType));
				}
			}
			return bills[billType] as BillBase;
		}

		/// <summary>
		/// 公用属性，单据部分
		/// </summary>
		private static Hashtable bills = new Hashtable();

		/// 公用属性，存储部分
		private static Storage storage;
		/// <summary>
		/// 获取存储
		/// </summary>
		public static Storage GetStorage()
		{
			if (storage ==null)
			{
				storage = new Storage();
			}
			return storage;
		}

		/// 公用属性，后厨部分
		private static Frontlog frontlog;
		/// <summary>
		/// 获取后厨
		/// </summary>
		public static Frontlog GetFrontlog()
		{
			if (frontlog ==null)
			{
				frontlog = new Frontlog();
			}
			return frontlog;
		}
		/// 公用属性，打印部分
		private static Print print;
		/// <summary>
		/// 获取打印
		/// </summary>
		public static Print GetPrint()
		{
			if (print ==null)
			{
				print = new Print();
			}
			return print;
		}
		/// 公用属性，盘点表部分
		private static Inventory inventory;
		/// <summary>
		/// 获取盘点
		/// </summary>
		public static Inventory GetInventory()
		{
			if (inventory ==null)
			{
				inventory = new Inventory();
			}
			return inventory;
		}
		/// <summary>
		/// 公用属性，商品
		/// </summary>
		private static Product product;
		/// <summary>
		/// 获取商品
		/// </summary>
		public static Product GetProduct()
		{
			if (product ==null)
			{
				product = new Product();
			}
			return product;
		}

		/// <summary>
		/// 公用属性，营业
		/// </summary>
		private static Business business;
		/// <summary>
		/// 获取营业
		/// </summary>
		public static Business GetBusiness()
		{
			if (business ==null)
			{
				business = new Business();
			}
			return business;
		}

		/// <summary>
		/// 存储设置部分
		/// </summary>
		private static Setting setting;
		/// <summary>
		/// 存储设置对象
		/// </summary>
		public static Setting GetSetting()
		{
			if (setting ==null)
			{
				setting = new Setting();
			}
			return setting;
		}
		/// 公用属性，销售部分
		private static Sale sale;
		/// <summary>
		/// 获取销售
		/// </summary>
		public static Sale GetSale()
		{
			if (sale == null)
			{
				sale = new Sale();
			}
			return sale;
		}

		/// <summary>
		/// 财务账单
		/// </summary>
		private static Finance finance;
		/// <summary>
		/// 获取财务对象
		/// </summary>
		public static Finance GetFinance()
		{
			if (finance == null)
			{
				finance = new Finance();
			}
			return finance;
		}
		/// <summary>
		/// 数据备份还原
		/// </summary>
		private static Dbbak dbbak;
		/// <summary>
		/// 数据备份与还原对象
		/// </summary>
		public static Dbbak GetDbbak()
		{
			if (dbbak==null)
			{
				dbbak = new Dbbak();
			}
			return dbbak;
		}
	}
}
