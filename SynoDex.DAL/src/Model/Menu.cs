/*
 * Plain data holder for one dish record, passed between callers and the Objects.Menu data-access
 * class. AddMenu and UpdateMenu in that class copy its properties into SQL parameters and split
 * the comma-separated Stuffs, Assistant and Menuoption strings into child rows. The query methods
 * return DataTables and do not fill this type. Every property is a bare get/set over its backing
 * field with no checks, so null, empty or out-of-range values reach the database layer unchanged.
 */
using System;

namespace SynoDex.DAL.Model
{
    /// <summary>
    /// 菜谱
    /// </summary>
    public class Menu
    {
        private int id;//菜的编码。
        private string menuname;//菜谱名称
        private string unit;//菜单位
        /// <summary>
        /// AddMenu and UpdateMenu send this as SqlDbType.Money.
        /// </summary>
        private double price;//菜的价格。
        private string description;//菜谱描述
        /// <summary>
        /// AddMenu and UpdateMenu call Split on this, so it must be non-null; empty entries are
        /// dropped, so "3,,7" yields two menustuff rows with type 0.
        /// </summary>
        private string stuffs;//所需主料，“,”隔开。
        /// <summary>
        /// AddMenu stores DateTime.Now instead of this value, and UpdateMenu does not write it at
        /// all.
        /// </summary>
        private DateTime markettime;//上市时间。
        private int orderid;//菜的顺序号。
        /// <summary>
        /// The listing queries treat "1" as active.
        /// </summary>
        private string state;//状态
        /// <summary>
        /// Follows the same rules as stuffs, but each entry is stored as a menustuff row with type
        /// 1.
        /// </summary>
        private string assistant;//所需辅料，“,”隔开。
        private string taste;//口味代码。
        /// <summary>
        /// Only AddMenu writes this; UpdateMenu leaves the stored value as it is.
        /// </summary>
        private string imagename;//图像文件存放的位置，用“,”隔开。
        private string commend;//是否特色菜
        private string promotion;//是否是促销摧
        private string printTo;//打印到哪个打印机
        /// <summary>
        /// When null, UpdateMenu leaves both stored photos untouched and AddMenu stores DBNull.
        /// </summary>
        private byte[] bigPhoto;//大图像
        /// <summary>
        /// UpdateMenu writes this only together with bigPhoto, so a new small image is not saved
        /// while the big image is null.
        /// </summary>
        private byte[] smallPhoto;//小图像
        private string shortName;//菜拼音简称。
        private string container;//装菜盛器代码
        /// <summary>
        /// Must be non-null for AddMenu and UpdateMenu; each non-empty entry becomes one menuoption
        /// row.
        /// </summary>
        private string menuoption;//菜属性代码，“,”隔开。
        private string staple;//是否是主食
        /// <summary>
        /// 菜的编码。
        /// </summary>
        public int Id
        {
            get { return id; }
            set { id = value; }
        }
        /// <summary>
        /// 菜谱名称
        /// </summary>
        public string Menuname
        {
            get { return menuname; }
            set { menuname = value; }
        }
        /// <summary>
        /// 菜单位
        /// </summary>
        public string Unit
        {
            get { return unit; }
            set { unit = value; }
        }
        /// <summary>
        /// 菜的价格。
        /// </summary>
        public double Price
        {
            get { return price; }
            set { price = value; }
        }
        /// <summary>
        /// 菜谱描述
        /// </summary>
        public string Description
        {
            get { return description; }
            set { description = value; }
        }
        /// <summary>
        /// 所需主料，“,”隔开。
        /// </summary>
        public string Stuffs
        {
            get { return stuffs; }
            set { stuffs = value; }
        }
        /// <summary>
        /// 上市时间。
        /// </summary>
        public DateTime Markettime
        {
            get { return markettime; }
            set { markettime = value; }
        }
        /// <summary>
        /// 菜的顺序号。
        /// </summary>
        public int Orderid
        {
            get { return orderid; }
            set { orderid = value; }
        }
        /// <summary>
        /// 状态
        /// </summary>
        public string State
        {
            get { return state; }
            set { state = value; }
        }
        /// <summary>
        /// 所需辅料，“,”隔开。
        /// </summary>
        public string Assistant
        {
            get { return assistant; }
            set { assistant = value; }
        }
        /// <summary>
        /// 口味代码。
        /// </summary>
        public string Taste
        {
            get { return taste; }
            set { taste = value; }
        }
        /// <summary>
        /// 图像文件存放的位置，用“,”隔开。
        /// </summary>
        public string Imagename
        {
            get { return imagename; }
            set { imagename = value; }
        }
        /// <summary>
        /// 是否特色菜
        /// </summary>
        public string Commend
        {
            get { return commend; }
            set { commend = value; }
        }
        /// <summary>
        /// 是否是促销摧
        /// </summary>
        public string Promotion
        {
            get { return promotion; }
            set { promotion = value; }
        }
        /// <summary>
        /// 打印到哪个打印机
        /// </summary>
        public string PrintTo
        {
            get { return printTo; }
            set { printTo = value; }
        }
        /// <summary>
        /// 大图像
        /// </summary>
        public byte[] BigPhoto
        {
            get { return bigPhoto; }
            set { bigPhoto = value; }
        }
        /// <summary>
        /// 小图像
        /// </summary>
        public byte[] SmallPhoto
        {
            get { return smallPhoto; }
            set { smallPhoto = value; }
        }
        /// <summary>
        /// 菜拼音简称。
        /// </summary>
        public string ShortName
        {
            get { return shortName; }
            set { shortName = value; }
        }
        /// <summary>
        /// 装菜盛器代码
        /// </summary>
        public string Container
        {
            get { return container; }
            set { container = value; }
        }
        /// <summary>
        /// 菜属性代码，“,”隔开。
        /// </summary>
        public string Menuoption
        {
            get { return menuoption; }
            set { menuoption = value; }
        }
        /// <summary>
        /// 是否是主食
        /// </summary>
        public string Staple
        {
            get { return staple; }
            set { staple = value; }
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        public Menu()
        { 
            
        }
    }

}
