/*
 * Turns dish-level order actions on a table or reservation into result codes: "1" for success, "0"
 * for failure, and negative codes when an item's state refuses the action. Each method first reads
 * what it needs through Factory (a menu row, a tableinfo id or an item state), then calls the
 * matching table operation. An indexId of "-1" means the dish has no item row yet. A subscribeId
 * of "-1" means the table id is used instead of a reservation. The class keeps no fields, so calls
 * can come in any order.
 */
using System;
using SynoDex.DAL.Objects;
using System.Data;

namespace SynoDex.DAL.Common
{
    public static class Command
    {
        /// <summary>
        /// 改变某道菜的数量
        /// </summary>
        public static string ChangeNumber(string tableid,string indexId, string menuid, string number,string isalcohol,string subscribeId)
        {
            // On this path a new item row is created with quantity 1, and the number argument is
            // not used. The dish's own menu row supplies the id and the price.
            if (indexId == "-1")
            {
                DataTable menu = Factory.GetMenu().GetMenuById(menuid);
                if (menu != null && menu.Rows.Count > 0)
                {
                    if (subscribeId == "-1")
                    {
                        // The price column is parsed with double.Parse and passed for both price
                        // arguments. A price that does not parse throws instead of returning "0".
                        if (Factory.GetTable().AddItem(tableid, menu.Rows[0]["id"].ToString(), double.Parse(menu.Rows[0]["price"].ToString()), double.Parse(menu.Rows[0]["price"].ToString()), 1, isalcohol))
                        {
                            return "1";
                        }
                        else
                        {
                            return "0";
                        }
                    }
                    else
                    {
                        // The reservation is resolved to its tableinfo id, and the item is added
                        // there rather than to tableid.
                        string tableinfoId = Factory.GetSubscribe().GetTableinfoIdBySubscribeId(subscribeId);

                        // A reservation with no tableinfo cannot take items.
                        if (tableinfoId == "")
                        {
                            return "0";
                        }
                        if (Factory.GetTable().AddItemByTableinfoId(tableinfoId, menu.Rows[0]["id"].ToString(), double.Parse(menu.Rows[0]["price"].ToString()), double.Parse(menu.Rows[0]["price"].ToString()), 1, isalcohol))
                        {
                            return "1";
                        }
                        else
                        {
                            return "0";
                        }
                    }
                }
                else
                {
                    return "0";
                }
            }
            else
            {
                string state = "";
                // The state lookup follows the same table-or-reservation choice as the add path.
                if (subscribeId == "-1")
                {
                    state = Factory.GetTable().GetTableItemState(tableid, indexId, menuid);
                }
                else
                {
                    state = Factory.GetTable().GetTableItemStateBySubscribeId(subscribeId, indexId, menuid);
                }
                // State 2 or 3 gives -1015 and state 0 gives -1020. Any other state value lets the
                // change through.
                if (state == "2" || state == "3")
                {
                    return "-1015";
                }
                else if (state == "0")
                {
                    return "-1020";
                }
                else
                {
                    // Both tableid and subscribeId are passed on, and the table object decides
                    // which one applies. Only a false result gives "0".
                    if (!Factory.GetTable().ChangeNumber(tableid, indexId, menuid, number, subscribeId))
                    {
                        return "0";
                    }
                }
                return "1";
            }
        }

        /// <summary>
        /// 删除某道点菜
        /// </summary>
        public static string DeleteItem(string tableid, string indexId, string menuid)
        {
            // With no item index, the dish is removed by menu id with no state check. Only an
            // existing index is checked for states 2 and 3, and unlike ChangeNumber, state 0 is
            // not refused here.
            if (indexId == "-1")
            {
                if (!Factory.GetTable().RemoveItemByMenuId(tableid, menuid))
                {
                    return "0";
                }
            }
            else
            {
                string state = Factory.GetTable().GetTableItemState(tableid, indexId, menuid);
                if (state == "2" || state == "3")
                {
                    return "-1015";
                }
                else
                {
                    // A non-numeric indexId throws FormatException from Int32.Parse instead of
                    // returning "0".
                    if (!Factory.GetTable().RemoveItem(tableid, Int32.Parse(indexId)))
                    {
                        return "0";
                    }
                }
            }
            return "1";
        }


        /// <summary>
        /// 删除某桌点的所有新菜
        /// </summary>
        public static string DeleteItemAllNew(string tableid)
        {
            // The table's new items are removed in a single table call, and a false result maps to
            // "0".
            if (!Factory.GetTable().RemoveItemAllNew(tableid))
            {
                return "0";
            }            
            return "1";
        }

        /// <summary>
        /// This is the reservation form of DeleteItem: the state is looked up by subscribeId, and
        /// the same refusal for states 2 and 3 applies.
        /// </summary>
        public static string DeleteItemBySubscribeId(string subscribeId, string indexId, string menuid)
        {
            string state = Factory.GetTable().GetTableItemStateBySubscribeId(subscribeId, indexId, menuid);
            if (state == "2" || state == "3")
            {
                return "-1015";
            }
            else
            {  
                // No "-1" branch exists here, so indexId must always parse as an int.
                if (!Factory.GetTable().RemoveItemBySubscribeId(subscribeId, Int32.Parse(indexId)))
                {
                    return "0";
                }
            }
            return "1";
        }

        /// <summary>
        /// 某桌下单
        /// </summary>
        public static int Ensure(string tableid,out DataTable dtEnsure)
        {
            // Any exception becomes -1007 with dtEnsure null. The out parameter has to be set in
            // the catch as well.
            try
            {
                // A true result from the table call gives 1 and false gives -1007, the same code
                // as an exception. dtEnsure keeps whatever the call set.
                return Factory.GetTable().UpdateTableItemStateAllReadyPrint(tableid,out dtEnsure) ? 1 : -1007;
            }
            catch (Exception)
            {
                dtEnsure = null;
                return -1007;
            }
        }

        /// <summary>
        /// 某道菜下单
        /// </summary>
        public static int Ensure(string tableid,string indexId,out DataTable dtEnsure)
        {
            try
            {
                // This uses the same mapping as the whole-table Ensure, limited to the one item at
                // indexId.
                return Factory.GetTable().UpdateTableItemStateSingleReadyPrint(tableid, indexId, out dtEnsure) ? 1 : -1007;
            }
            catch (Exception)
            {
                dtEnsure = null;
                return -1007;
            }
        }

        /// <summary>
        /// 取消某道菜
        /// </summary>
        public static string CancelItem(string userid,string tableid, string indexId, string menuid, string number,string cause)
        {
            // States are read the other way round from ChangeNumber: state 0 is refused with -1017
            // and states 1 to 3 may be cancelled. Any other value, an empty one included, gives
            // "0".
            string state = Factory.GetTable().GetTableItemState(tableid, indexId, menuid);

            if (state == "0")
            {
                return "-1017";
            }
            else if (state == "3" || state == "2" || state == "1")
            {
                // The table object's result string is returned unchanged rather than mapped to "0"
                // or "1".
                return Factory.GetTable().CancelItem(userid, tableid, Int32.Parse(indexId), number, cause);
            }

            return "0";
        }
    }
}
