/*
 * Holds tunable defaults for the DAL. Each instance carries two front-end time values, stored as
 * strings. The smart-menu parameters are public static fields, so a change made by any code is
 * seen by every caller in the process.
 */
namespace SynoDex.DAL.Common
{
    public class Config
    {
        #region 前台应用参数
        /// <summary>
        /// Both defaults are the text "130", not a number; callers must parse it themselves.
        /// </summary>
        private string _preBeforValidTime = "130";
        private string _preAfterValidTime = "130";


        public string PreBeforValidTime
        {
            get
            {
                return _preBeforValidTime;
            }
            set
            {
                _preBeforValidTime = value;
            }
        }
        public string PreAfterValidTime
        {
            get
            {
                return _preAfterValidTime;
            }
            set
            {
                _preAfterValidTime = value;
            }
        }
        #endregion

        #region 智能菜品
        public static decimal MeatRate = 0.7m;//多材料菜品比例
        /// <summary>
        /// Used as a priceRange of 0.2 with a target price of 50, MakeMenu's queries accept dish
        /// prices within 50 * 0.2 = 10 of the target.
        /// </summary>
        public static decimal RangeRate = 0.2m;//成本价上下浮动比例

        //条件概率
        public static double[] ConditionProbability = new double[] { 0.9, 0.04, 0.04, 0.02 };
        //菜品口味概率
        public static double[] TasteProbability = new double[] { 0.8, 0.1, 0.05, 0.03, 0.02 };

        public static int BaseConsumeTimes = 2;//历史消费最少次数
        /// <summary>
        /// Used as menuRate, 0.51 keeps only dishes that appear in at least 51 of every 100 of a
        /// member's sales.
        /// </summary>
        public static decimal MenuRate = 0.51m;//历史菜品选择达到最低比例
        #endregion
    }
}
