/*
 * Holds one ordered dish as text: its name, price, unit and quantity, none of which is parsed or
 * checked here.
 */
using System;

namespace Printer.Objects
{
    /// <summary>
    /// 点餐菜单对象
    /// </summary>
    public class CookMenu : BaseData
    {
        private String menuName;
        /// <summary>
        /// Price and number are strings, so any arithmetic on them needs parsing by the caller.
        /// </summary>
        private String price;
        private String unit;
        private String number;

        public CookMenu() { }

        /// <summary>
        /// 初始化CookMenu
        /// </summary>
        /// <param name="menuName">菜单名称</param>
        /// <param name="unit">菜单单位</param>
        /// <param name="number">菜单数量</param>
        public CookMenu(String menuName, String unit, String number, String price)
        {
            // Arguments arrive as name, unit, number, price, so the price must be the fourth
            // argument even though it is the second field.
            this.menuName = menuName;
            this.unit = unit;
            this.number = number;
            this.price = price;
        }

        public String MenuName
        {
            get { return menuName; }
            set { menuName = value; }
        }

        public String Price
        {
            get { return price; }
            set { price = value; }
        }

        public String Unit
        {
            get { return unit; }
            set { unit = value; }
        }

        public String Number
        {
            get { return number; }
            set { number = value; }
        }
    }
}
