/*
 * Reads and changes a restaurant's table orders, held as tableinfo rows with their lines in
 * tableitem. At checkout it copies them into sale, saleitem, pay, saleproduct and storage rows.
 * Each method builds SQL text and runs it through the inherited ScalarQuery, DtQuery or
 * ExecNonQuery, with parameters made by Param. An order moves through these steps: opened by
 * AddTableInfoByState, filled by the AddItem overloads, confirmed from NEW to UP when the print
 * methods run, served from UP to DOWN by Serving or ProcessServing, then copied and deleted by
 * Pay. Most table-based methods first resolve the table's current order with
 * GetTableInfoCurrentIdByTableId. The subscription variants get the order id from
 * Factory.GetSubscribe() and treat "" as not found. Many methods catch every exception and report
 * it as false, "0" or a negative code string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using SynoDex.DAL.Common;
namespace SynoDex.DAL.Objects
{
	/// <summary>
	/// Table 的摘要说明
	/// </summary>
	public class Table:SqlHelper
	{
        /// <summary>
        /// Table orders live in tableinfo and their lines in tableitem, joined on the order id and
        /// numbered by indexid. tableid is the table's optioncode in systemoption under
        /// Eoption.TABLE. States are compared as the string of the enum's int value.
        /// </summary>
        public Table(Config config): base(config) {}

        /// <summary>
        /// Wraps one value as a named SqlParameter, putting the empty string in place of null so
        /// callers can pass null strings as they are. Numbers and other objects are passed through
        /// unchanged, so AddItem's doubles and hurry int reach SQL as typed values.
        /// </summary>
        private static SqlParameter Param(string name, object value)
        {
            return new SqlParameter(name, value ?? "");
        }

        #region 开台操作

        /// <summary>
        /// 开台
        /// </summary>
        /// <param name="tableid"></param>
        /// <param name="number"></param>
        /// <param name="waiter"></param>
        /// <param name="memberid"></param>
        /// <param name="memo"></param>
        /// <param name="userid"></param>
        public bool AddTableInfo(string tableid, int number, string waiter, string memberid, string memo, string userid,string clientName) 
        {
            // The new order's id is received here only because the overload demands an out
            // argument; this method returns just the success flag.
            string tableinfoId = "";
            // Opens the table in the LOCK state, which is the state Pay, CombinationTable and
            // TransferTable require later. The period and business date come from the current
            // clock through the shorter AddTableInfoByState overload.
            return AddTableInfoByState(tableid, number, waiter, memberid, memo, ((int)Etableinfostate.LOCK).ToString(), userid, clientName,out tableinfoId);
        }

        /// <summary>
        /// Maps a line-state string to a display label by comparing it with the string form of each
        /// Emenuitemstate value in turn: NEW, CANCEL, DOWN, UP and DELETE. Any other input,
        /// including "" or null, gives "".
        /// </summary>
        public string GetMenuitemState(string state)
        {
            if (state == ((int)Emenuitemstate.NEW).ToString())
            {
                return "新单";
            }
            else if (state == ((int)Emenuitemstate.CANCEL).ToString())
            {
                return "退菜";
            }
            else if (state == ((int)Emenuitemstate.DOWN).ToString())
            {
                return "已下";
            }
            else if (state == ((int)Emenuitemstate.UP).ToString())
            {
                return "已上";
            }
            else if (state == ((int)Emenuitemstate.DELETE).ToString())
            {
                return "删除";
            }
            else
            {
                return "";
            }
        }

            /// <summary>
        /// 开台
        /// </summary>
        /// <param name="tableid"></param>
        /// <param name="number"></param>
        /// <param name="waiter"></param>
        /// <param name="memberid"></param>
        /// <param name="memo"></param>
        /// <param name="userid"></param>
        /// <param name="state">开台状态</param>
        /// <returns></returns>
        public bool AddTableInfoByState(string tableid, int number, string waiter, string memberid, string memo, string state, string userid, string clientName,out string tableinfoId, string periodId, string datetm)
        {
            // The out value is set before the try, so a failure still hands the caller an empty id
            // together with false.
            tableinfoId = "";
            string strSQL = "";

            try
            {
                // One batch declares @newid, fills it from
                // synodex.GenIdByTableAndDate('tableinfo'), inserts the header with intime set to
                // getdate(), outtime null and printcounter 0, and then selects @newid. That final
                // select is what ScalarQuery returns as the new order id.
                strSQL = " declare @newid varchar(12)  set @newid = synodex.GenIdByTableAndDate('tableinfo')  insert into tableinfo(id,tableid,datetm,period,intime,outtime,number," +
                                "useridopen,waiter,memberid,memo,state,printcounter,clientname)  select @newid,@tableid,@datetm,@periodId,getdate(),null,"
                + "@number,"
                                + "@userid,@waiter,@memberid,@memo,@state" +
                                ",0,@clientName ;  SELECT @newid ";


                // Every column value is bound as a parameter. number stays an int, and a null
                // waiter, memo or clientName arrives as "". If anything throws, including the
                // ToString on the scalar, tableinfoId keeps "" and the method returns false.
                tableinfoId =  this.ScalarQuery(strSQL, new[] { Param("@tableid", tableid), Param("@datetm", datetm), Param("@periodId", periodId), Param("@number", number),
                                Param("@userid", userid), Param("@waiter", waiter), Param("@memberid", memberid), Param("@memo", memo), Param("@state", state), Param("@clientName", clientName) }).ToString();
              
                // The insert does not check whether the table already has an open order;
                // CheckTableIsUsed provides that check. A second open order would be a second
                // non-CONSUME row, and GetTableInfoCurrentIdByTableId reads only the first row its
                // query returns.
                return true;
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// Edits the guest count, waiter, member, memo and client name of the table's current
        /// order. tableid, state, period and the timestamps are left as they are.
        /// </summary>
        public bool UpdateTableInfo(string tableid, int number, string waiter, string memberid, string memo, string clientName)
        {
            // With no open order the id is "", the update matches no row, and the method still
            // returns true.
            string id = this.GetTableInfoCurrentIdByTableId(tableid);
            string strSQL = "";
            try
            {
                strSQL = " update tableinfo set number = @number,waiter=@waiter,memberid=@memberid,memo=@memo,clientname=@clientName where id = @id ";
                ExecNonQuery(strSQL, new[] { Param("@number", number), Param("@waiter", waiter), Param("@memberid", memberid), Param("@memo", memo), Param("@clientName", clientName), Param("@id", id) });
                return true;
            }
            catch
            {
                return false;
            }
        }

       


        /// <summary>
        /// 开台
        /// </summary>
        /// <param name="tableid"></param>
        /// <param name="number"></param>
        /// <param name="waiter"></param>
        /// <param name="memberid"></param>
        /// <param name="memo"></param>
        /// <param name="userid"></param>
        /// <param name="state">开台状态</param>
        /// <returns></returns>
        public bool AddTableInfoByState(string tableid, int number, string waiter, string memberid, string memo, string state, string userid, string clientName, out string tableinfoId)
        {
            // Takes the business date as yyyyMMdd from the local clock and the period code that
            // covers the current minute. If no period covers the current minute, GetCurrentPeriod
            // returns "" and the order is stored with an empty period.
            string periodId = this.GetCurrentPeriod();
            string datetm = this.GetCurrentDatetm();
            tableinfoId = "";
            // Delegates to the full overload, which writes the new id to the out argument.
            return AddTableInfoByState(tableid, number, waiter, memberid, memo, state, userid, clientName,out tableinfoId, periodId, datetm);
        }


        /// <summary>
        /// 删除桌单
        /// </summary>
        /// <param name="tableinfoId"></param>
        /// <returns></returns>
        public bool DeleteTableinfo(string tableinfoId)
        {
            string strSQL = "";
            try
            {
                // Removes the header and its lines in one batch. tableitem.id holds the owning
                // order's id, so the same parameter selects both, and TranError follows each
                // statement.
                strSQL = " delete from tableinfo where id = @tableinfoId " + TranError
                    + " delete from tableitem where id = @tableinfoId " + TranError;
                strSQL = TranBegin + strSQL + TranEnd;
                // Any exception gives false. An id that matches nothing deletes no row and still
                // gives true.
                ExecNonQuery(strSQL, new[] { Param("@tableinfoId", tableinfoId) });
                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion

        #region 点单操作

        /// <summary>
        /// 添加菜单项目
        /// </summary>
        /// <param name="tableid"></param>
        /// <param name="menuid"></param>
        /// <param name="originalprice"></param>
        /// <param name="realprice"></param>
        /// <param name="number"></param>
        /// <returns></returns>
        public bool AddItem(string tableid,string menuid,double originalprice,double realprice,double number, string isalcohol)
        {
            // First link of the AddItem chain: it fixes the line state at NEW. The next overloads
            // default largess and pause to "0", then hurry to 0, and only the ten-argument
            // overload touches the database.
            return AddItem(tableid, menuid, originalprice, realprice, number, ((int)Emenuitemstate.NEW).ToString(), isalcohol);
        }

        /// <summary>
        /// 添加菜单项目
        /// </summary>
        /// <param name="tableid"></param>
        /// <param name="menuid"></param>
        /// <param name="originalprice"></param>
        /// <param name="realprice"></param>
        /// <param name="number"></param>
        /// <param name="state">项目状态</param>
        /// <returns></returns>
        public bool AddItem(string tableid, string menuid, double originalprice, double realprice, double number,string state, string isalcohol)
        {
            // Keeps the caller's state but marks the line as neither comped nor paused.
            return AddItem(tableid, menuid, originalprice, realprice, number, state, "0", "0", isalcohol);
        }


        /// <summary>
        /// 添加菜单项目
        /// </summary>
        /// <param name="tableid"></param>
        /// <param name="menuid"></param>
        /// <param name="originalprice"></param>
        /// <param name="realprice"></param>
        /// <param name="number"></param>
        /// <param name="state">项目状态</param>
        /// <param name="largess">免单</param>
        /// <returns></returns>
        public bool AddItem(string tableid, string menuid, double originalprice, double realprice, double number, string state, string largess, string pause, string isalcohol)
        {
            // Sets the hurry count to 0; CopyItem reaches the database through this path, so a
            // copied line never carries the source's hurry count.
            return AddItem(tableid, menuid, originalprice, realprice, number, state, largess, pause, 0, isalcohol);
        }

        /// <summary>
        /// 添加菜单项目
        /// </summary>
        /// <param name="tableid"></param>
        /// <param name="menuid"></param>
        /// <param name="originalprice"></param>
        /// <param name="realprice"></param>
        /// <param name="number"></param>
        /// <param name="state">项目状态</param>
        /// <param name="largess">免单</param>
        /// <returns></returns>
        public bool AddItem(string tableid, string menuid, double originalprice, double realprice, double number, string state, string largess, string pause, int hurry, string isalcohol)
        {
            string strSql = "";
            try
            {
                // The INSERT ... SELECT draws the order id from tableinfo, so one line is added
                // per non-CONSUME order of the table. A table with no open order gets no line, yet
                // the method still returns true. synodex.GetItemIndexId('tableitem', id) supplies
                // the indexid, and ensuretime is stamped with getdate().
                strSql = " insert into tableitem(id,indexid,menuid,originalprice,realprice,number,state,largess,pause,hurry,isalcohol,ensuretime) "
                            + " select id,synodex.GetItemIndexId('tableitem',id),@menuid,@originalprice,@realprice,@number,@state,@largess,@pause,@hurry,@isalcohol,getdate() from tableinfo where tableid = @tableid and state <> '" + ((int)Etableinfostate.CONSUME).ToString() + "' ";
                // Prices and quantity are bound as doubles, and the flag strings pass through as
                // given, so "1" and "0" are the values other queries test for largess and pause.
                ExecNonQuery(strSql, new[] { Param("@menuid", menuid), Param("@originalprice", originalprice), Param("@realprice", realprice), Param("@number", number), Param("@state", state),
                            Param("@largess", largess), Param("@pause", pause), Param("@hurry", hurry), Param("@isalcohol", isalcohol), Param("@tableid", tableid) });
                return true;
            }
            catch (System.Exception e)
            {
                // Any database or conversion error becomes false; no error detail leaves the
                // method.
                return false;
            }
        }
        /// <summary>
        /// 添加菜单项目
        /// </summary>
        /// <param name="tableid"></param>
        /// <param name="menuid"></param>
        /// <param name="originalprice"></param>
        /// <param name="realprice"></param>
        /// <param name="number"></param>
        /// <returns></returns>
        public bool AddItemByTableinfoId(string tableinfoId, string menuid, double originalprice, double realprice, double number, string isalcohol)
        {
            // Same chain as AddItem, but it addresses the order by its id, which the subscription
            // methods obtain from Factory.GetSubscribe().
            return AddItemByTableinfoId(tableinfoId, menuid, originalprice, realprice, number, ((int)Emenuitemstate.NEW).ToString(), isalcohol);
        }

        /// <summary>
        /// 添加菜单项目
        /// </summary>
        /// <param name="tableid"></param>
        /// <param name="menuid"></param>
        /// <param name="originalprice"></param>
        /// <param name="realprice"></param>
        /// <param name="number"></param>
        /// <param name="state">项目状态</param>
        /// <returns></returns>
        public bool AddItemByTableinfoId(string tableinfoId, string menuid, double originalprice, double realprice, double number, string state, string isalcohol)
        {
            // Defaults largess and pause to "0" before passing on.
            return AddItemByTableinfoId(tableinfoId, menuid, originalprice, realprice, number, state, "0", "0", isalcohol);
        }


        /// <summary>
        /// 添加菜单项目
        /// </summary>
        /// <param name="tableid"></param>
        /// <param name="menuid"></param>
        /// <param name="originalprice"></param>
        /// <param name="realprice"></param>
        /// <param name="number"></param>
        /// <param name="state">项目状态</param>
        /// <param name="largess">免单</param>
        /// <returns></returns>
        public bool AddItemByTableinfoId(string tableinfoId, string menuid, double originalprice, double realprice, double number, string state, string largess, string pause, string isalcohol)
        {
            // Defaults hurry to 0 before the insert overload.
            return AddItemByTableinfoId(tableinfoId, menuid, originalprice, realprice, number, state, largess, pause, 0, isalcohol);
        }

        /// <summary>
        /// 添加菜单项目
        /// </summary>
        /// <param name="tableid"></param>
        /// <param name="menuid"></param>
        /// <param name="originalprice"></param>
        /// <param name="realprice"></param>
        /// <param name="number"></param>
        /// <param name="state">项目状态</param>
        /// <param name="largess">免单</param>
        /// <returns></returns>
        public bool AddItemByTableinfoId(string tableinfoId, string menuid, double originalprice, double realprice, double number, string state, string largess, string pause, int hurry, string isalcohol)
        {
            string strSql = "";
            try
            {
                // Selects the order by id alone and never tests its state, so this path also adds
                // lines to orders that the tableid-based AddItem skips as CONSUME. An unknown id
                // inserts nothing and still returns true.
                strSql = " insert into tableitem(id,indexid,menuid,originalprice,realprice,number,state,largess,pause,hurry,isalcohol,ensuretime) "
                            + " select id,synodex.GetItemIndexId('tableitem',id),@menuid,@originalprice,@realprice,@number,@state,@largess,@pause,@hurry,@isalcohol,getdate() from tableinfo where id = @tableinfoId ";
                ExecNonQuery(strSql, new[] { Param("@menuid", menuid), Param("@originalprice", originalprice), Param("@realprice", realprice), Param("@number", number), Param("@state", state),
                            Param("@largess", largess), Param("@pause", pause), Param("@hurry", hurry), Param("@isalcohol", isalcohol), Param("@tableinfoId", tableinfoId) });
                return true;
            }
            catch (System.Exception e)
            {
                return false;
            }
        }


        /// <summary>
        /// True when the table's open orders hold a line with this menu id and indexid that is not
        /// DELETE. Both numbers are ints and are written into the SQL text as digits. A count of
        /// "0" gives false.
        /// </summary>
        public bool CheckItemExists(string tableid, int menuid, int indexid)
        {
            string strSQL = " select count(*) from tableinfo a,tableitem b where a.id = b.id and a.tableid = @tableid and b.menuid = " + menuid.ToString() + " and b.indexid = " + indexid.ToString() + " and a.state <> '" + ((int)Etableinfostate.CONSUME).ToString() + "' and b.state <> '" + ((int)Emenuitemstate.DELETE).ToString() + "' ";
            if (this.ScalarQuery(strSQL, new[] { Param("@tableid", tableid) }).ToString() != "0")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public bool CheckTableIsUsed(string tableid)
        {
            // Any non-CONSUME order counts as occupying the table, even one with no lines.
            string strSQL = " select count(*) from tableinfo a where a.tableid = @tableid and a.state <> '" + ((int)Etableinfostate.CONSUME).ToString() + "' ";
            if (this.ScalarQuery(strSQL, new[] { Param("@tableid", tableid) }).ToString() != "0")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 获取该桌的项目
        /// </summary>
        /// <param name="tableid"></param>
        /// <returns></returns>
        public DataTable GetItemByTableidAndState(string tableid,string state)
        {
            // An empty state means no state filter; @state is still bound, but the text never
            // references it.
            string strState = "";
            if (state != "")
            {
                strState = " and c.state = @state ";
            }
            // optionstring falls back to 0 when null, and indexid is exposed as keyId.
            string strSQL = " select a.id as menuId,a.pName as menuName,a.unit as unit,  c.state as state,c.number as number,isnull(c.optionstring,0) as optionstring";
            strSQL += "  , c.realprice as price ,a.printto as printto,c.indexid as keyId,c.largess,c.pause,c.hurry,c.isalcohol,a.canabate  from v_menu a,tableinfo b,tableitem c "; 
            // Lines in DELETE and orders in CONSUME are excluded, so this returns the current
            // order's visible lines sorted by indexid and then by state.
            strSQL += "  where a.id = c.menuid and b.id = c.id "
                    + "   and b.tableid = @tableid "
                    + " " + strState + " and b.state <> '" + ((int)Etableinfostate.CONSUME).ToString() + "' and c.state <> '" + ((int)Emenuitemstate.DELETE).ToString() + "' order by c.indexid asc,c.state ";

            return this.DtQuery(strSQL, new[] { Param("@tableid", tableid), Param("@state", state) });
        }


        /// <summary>
        /// GetTableInfoById takes a table id; its first row is the table's open order, and with
        /// none the method returns false before any update.
        /// </summary>
        public bool UpdateTableMemberByTableid(string tableid, string memberId)
        {
            DataTable dtInfo = GetTableInfoById(tableid);
            if (dtInfo == null || dtInfo.Rows.Count == 0)
            {
                return false;
            }

            string id = dtInfo.Rows[0]["id"].ToString();

            string strSQL = "";
            try
            {
                strSQL = " update tableinfo set memberid = @memberId where  id = @id ";
                ExecNonQuery(strSQL, new[] { Param("@memberId", memberId), Param("@id", id) });
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// A subscription resolves to its order through Factory.GetSubscribe(); "" means no order,
        /// and the method returns false without touching the database.
        /// </summary>
        public bool UpdateTableMemberBySubscribeId(string subscribeId, string memberId)
        {
            string tableinfoId = Factory.GetSubscribe().GetTableinfoIdBySubscribeId(subscribeId);
            if (tableinfoId == "")
            {
                return false;
            }
            string strSQL = "";
            try
            {
                strSQL = " update tableinfo set memberid = @memberId where  id = @id ";
                ExecNonQuery(strSQL, new[] { Param("@memberId", memberId), Param("@id", tableinfoId) });
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 确认下单
        /// </summary>
        /// <param name="tableid"></param>
        /// <returns></returns>
        public bool UpdateTableItemStateAllReadyPrint(string tableid,out DataTable dtEnsure)
        {
            // Confirms an order: it returns the lines being sent, with name, unit and printto, and
            // then marks them UP.
            string tableinfoId;
            string strSQL;
            try
            {
                tableinfoId = this.GetTableInfoCurrentIdByTableId(tableid);
                // This select has to run before the update, because once the update finishes none
                // of these lines is NEW any more and the list would come back empty.
                strSQL = " select a.id,a.indexid,c.pname,a.number,c.unit,c.printto from tableitem a ,tableinfo b,v_menu c where a.menuid = c.id " + "  and a.id = b.id and b.id=@id and a.state = '" + ((int)Emenuitemstate.NEW).ToString() + "'  ";
                dtEnsure = DtQuery(strSQL, new[] { Param("@id", tableinfoId) });
                // Moves every NEW line of the current order to UP and restamps ensureTime, which
                // GetServingInfo later compares with servingtime.
                strSQL = " update a set a.state = '" + ((int)Emenuitemstate.UP).ToString() + "',a.ensureTime = getdate() from tableitem a ,tableinfo b "
                        + "  where a.id = b.id and b.id=@id and a.state = '" + ((int)Emenuitemstate.NEW).ToString() + "' ";
                ExecNonQuery(strSQL, new[] { Param("@id", tableinfoId) });
                return true;
            }
            catch(System.Exception e)
            {
                // On failure the out table is null rather than empty, so callers have to test for
                // null.
                dtEnsure = null;
                return false;
            }
        }

        /// <summary>
        /// Same two steps as the all-lines version, limited to one indexid. If that line is not
        /// NEW, dtEnsure is empty, nothing is updated, and the method still returns true.
        /// </summary>
        public bool UpdateTableItemStateSingleReadyPrint(string tableid, string indexId,out DataTable dtEnsure)
        {
            string tableinfoId;
            string strSQL;
            try
            {
                tableinfoId = this.GetTableInfoCurrentIdByTableId(tableid);
                strSQL = " select a.id,a.indexid,c.pname,a.number,c.unit,c.printto from tableitem a ,tableinfo b,v_menu c where a.menuid = c.id " + "  and a.id = b.id and b.id = @id and a.state = '" + ((int)Emenuitemstate.NEW).ToString() + "' and a.indexid = @indexId ";
                dtEnsure = DtQuery(strSQL, new[] { Param("@id", tableinfoId), Param("@indexId", indexId) });
                strSQL = " update a set a.state = '" + ((int)Emenuitemstate.UP).ToString() + "',a.ensureTime = getdate() from tableitem a ,tableinfo b "
                        + "  where a.id = b.id and b.id = @id and a.state = '" + ((int)Emenuitemstate.NEW).ToString() + "' and a.indexid = @indexId  ";
                ExecNonQuery(strSQL, new[] { Param("@id", tableinfoId), Param("@indexId", indexId) });
                return true;
            }
            catch (System.Exception e)
            {
                dtEnsure = null;
                return false;
            }
        }

        /// <summary>
        /// 修改份数
        /// </summary>
        /// <param name="tableid"></param>
        /// <param name="indexid"></param>
        /// <param name="menuid"></param>
        /// <param name="number"></param>
        /// <returns></returns>
        public bool ChangeNumber(string tableid,string indexid,string menuid,string number)
        {
            // "-1" is the marker that sends ChangeNumber down the table-id path instead of the
            // subscription path.
            return ChangeNumber(tableid, indexid, menuid, number, "-1");
        }

        /// <summary>
        /// Adds number to the line's quantity as a signed delta, not a new total. For example, 3 on
        /// the line and a number of "-1" leaves 2. Lines already in UP or DOWN are refused with
        /// false, so only unconfirmed lines change here; ModifyNumber sets a confirmed line's
        /// quantity.
        /// </summary>
        public bool ChangeNumber(string tableid, string indexid, string menuid, string number, string subscribeId)
        {
            string infoId,state,subscribeState;
            string strSQL;
            try
            {
                infoId = "";
                if (subscribeId == "-1")
                {
                    // The state is read by tableid and indexid only, because GetTableItemState
                    // does not use its menuid argument. A missing line gives "", which passes this
                    // test.
                    state = GetTableItemState(tableid, indexid, menuid);
                    if (state == ((int)Emenuitemstate.UP).ToString() || state == ((int)Emenuitemstate.DOWN).ToString())
                    {
                        return false;
                    }
                    infoId = GetTableInfoCurrentIdByTableId(tableid);
                }
                else
                {
                    // Subscription path: the same UP/DOWN refusal, applied to the subscription's
                    // order.
                    subscribeState = GetTableItemStateBySubscribeId(subscribeId, indexid, menuid);
                    if (subscribeState == ((int)Emenuitemstate.UP).ToString() || subscribeState == ((int)Emenuitemstate.DOWN).ToString())
                    {
                        return false;
                    }
                    infoId = Factory.GetSubscribe().GetTableinfoIdBySubscribeId(subscribeId);
                }
                                
                // No order found on either path gives false before any update.
                if (infoId == "")
                {
                    return false;
                }

                // indexid and menuid must both match. If they do not, no row changes and the
                // method still returns true. The delta is bound as the caller's string.
                strSQL = " update a set a.number = a.number + @number from tableitem a where a.id = @id and a.indexid = @indexid and a.menuid = @menuid ";

                ExecNonQuery(strSQL, new[] { Param("@number", number), Param("@id", infoId), Param("@indexid", indexid), Param("@menuid", menuid) });
                return true;
            }
            catch (System.Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns "" when the current order has no line at this indexid; otherwise it returns the
        /// first matching row's state string.
        /// </summary>
        public string GetTableItemState(string tableid, string indexid, string menuid)
        {
            DataTable dtItems = GetTableItem(tableid, indexid);
            if (dtItems == null || dtItems.Rows.Count == 0)
            {
                return "";
            }

            return dtItems.Rows[0]["state"].ToString();
        }

        /// <summary>
        /// Same lookup through the subscription's order; "" means no line.
        /// </summary>
        public string GetTableItemStateBySubscribeId(string subscribeId, string indexid, string menuid)
        {
            DataTable dtItems = GetTableItemBySubscribeId(subscribeId, indexid);
            if (dtItems == null || dtItems.Rows.Count == 0)
            {
                return "";
            }

            return dtItems.Rows[0]["state"].ToString();
        }


        /// <summary>
        /// Passing "" as menuid leaves out the menu filter.
        /// </summary>
        public DataTable GetTableItem(string tableid, string indexid)
        {
            return GetTableItem(tableid, indexid, "");
        }

        public DataTable GetTableItem(string tableid, string indexid, string menuid)
        {
            string tableinfoId = GetTableInfoCurrentIdByTableId(tableid);
            string strWhere = "";
            if (!string.IsNullOrEmpty(menuid))
            {
                strWhere = " and a.menuid = @menuid ";
            }
            string strSQL = " select * from tableitem a where a.id = @id and a.indexid = @indexid " + strWhere;
            return DtQuery(strSQL, new[] { Param("@id", tableinfoId), Param("@indexid", indexid), Param("@menuid", menuid) });
        }

        /// <summary>
        /// Subscription form with no menu filter.
        /// </summary>
        public DataTable GetTableItemBySubscribeId(string subscribeId, string indexid)
        {
            return GetTableItemBySubscribeId(subscribeId, indexid, "");
        }

        /// <summary>
        /// Same query keyed by the order id that the subscription resolves to.
        /// </summary>
        public DataTable GetTableItemBySubscribeId(string subscribeId, string indexid, string menuid)
        {
            string tableinfoId = Factory.GetSubscribe().GetTableinfoIdBySubscribeId(subscribeId);
            string strWhere = "";
            if (!string.IsNullOrEmpty(menuid))
            {
                strWhere = " and a.menuid = @menuid ";
            }
            string strSQL = " select * from tableitem a where a.id = @id and a.indexid = @indexid " + strWhere;
            return DtQuery(strSQL, new[] { Param("@id", tableinfoId), Param("@indexid", indexid), Param("@menuid", menuid) });
        }

        /// <summary>
        /// 删除项目
        /// </summary>
        /// <param name="tableinfoid"></param>
        /// <param name="indexid"></param>
        /// <returns></returns>
        public bool RemoveItem(string tableid,int indexid)
        {
            // indexid -1 removes every NEW line of the current order outright. Any other indexid
            // soft-deletes that one line by setting its state to DELETE, whatever its state was.
            string id;
            string strSQL;
            try
            {

                id =GetTableInfoCurrentIdByTableId(tableid);
                strSQL = "";

                //如果indexid == -1删除所有暂存项目
                if (indexid == -1)
                {
                    // Only NEW lines are physically deleted; confirmed lines stay on the order.
                    strSQL = " delete tableitem where id = @id and state = '" + ((int)Emenuitemstate.NEW).ToString() + "' ";
                }
                else
                {
                    // The indexid int is written into the text. The row remains in tableitem, and
                    // queries that exclude DELETE no longer show it.
                    strSQL = " update tableitem set state = '" + ((int)Emenuitemstate.DELETE).ToString() + "' where id = @id and indexid = " + indexid.ToString();
                }
                ExecNonQuery(strSQL, new[] { Param("@id", id) });
                return true;
            }
            catch (System.Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// 删除项目
        /// </summary>
        /// <param name="tableinfoid"></param>
        /// <param name="indexid"></param>
        /// <returns></returns>
        public bool RemoveItemByMenuId(string tableid,string menuId)
        {
            // Removes every unconfirmed line of one dish from the current order. UP, DOWN and
            // other lines of that dish stay.
            string id;
            string strSQL;
            try
            {

                id = GetTableInfoCurrentIdByTableId(tableid);
           
                // Unlike RemoveItem with an indexid, this is a physical delete, limited to NEW
                // lines.
                strSQL = " delete tableitem where id = @id and menuid = @menuId and state = '" + ((int)Emenuitemstate.NEW).ToString() + "' ";

                ExecNonQuery(strSQL, new[] { Param("@id", id), Param("@menuId", menuId) });
                return true;
            }
            catch (System.Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// 删除所有不等于下该状态单的所有项目
        /// </summary>
        /// <param name="tableinfoid"></param>
        /// <returns></returns>
        public bool RemoveItemAllNew(string tableid)
        {
            // Has the same effect as RemoveItem(tableid, -1): every NEW line of the current order
            // is deleted, and all other lines stay.
            string id;
            string strSQL;
            try
            {

                id = GetTableInfoCurrentIdByTableId(tableid);
                // No open order makes @id "", so nothing is deleted, and the method still returns
                // true.
                strSQL = " delete tableitem where id = @id and state = '" + ((int)Emenuitemstate.NEW).ToString() + "' ";
             
                ExecNonQuery(strSQL, new[] { Param("@id", id) });
                return true;
            }
            catch (System.Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Physically deletes the line with this indexid from the subscription's order, whatever
        /// its state. It returns false when the subscription has no order.
        /// </summary>
        public bool RemoveItemBySubscribeId(string subscribeId, int indexid)
        {
            try
            {

                string infoId = Factory.GetSubscribe().GetTableinfoIdBySubscribeId(subscribeId);
                if (infoId == "")
                {
                    return false;
                }
                // The indexid int goes into the text; the order comes from the subscription, not
                // from a table.
                string strSQL = " delete a from tableitem a where a.id = @id and a.indexid = " + indexid.ToString();

                ExecNonQuery(strSQL, new[] { Param("@id", infoId) });
                return true;
            }
            catch (System.Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// 撤单 该桌相应菜品状态为退菜
        ///  如果退菜已上，删除菜品
        /// </summary>
        /// <param name="tableinfoid"></param>
        /// <returns></returns>
        public string CancelItem(string userid, string tableid, int indexId,string number,string cause)
        {
            // Returns "1" on success, "0" on any error or failed helper, and "-1025" when more is
            // cancelled than was ordered.
            try
            {

                string tableinfoId = GetTableInfoCurrentIdByTableId(tableid);

                // Rows[0] throws when the line does not exist, and the catch turns that into "0"
                // before anything is changed or logged.
                DataTable dtTableItem = GetTableItem(tableid, indexId.ToString());
                string menuid = dtTableItem.Rows[0]["menuid"].ToString();

                // The quantities are compared as doubles. For example, a line of 2 with number "2"
                // counts as a whole-line cancel, while "1.5" is partial.
                bool isWholeLine = double.Parse(number) == double.Parse(dtTableItem.Rows[0]["number"].ToString());

                // An over-cancel, such as 3 against a line of 2, stops here before any write or
                // log entry.
                if (double.Parse(number) > double.Parse(dtTableItem.Rows[0]["number"].ToString()))
                {
                    return "-1025";
                }

                string menuitemstate = dtTableItem.Rows[0]["state"].ToString();

                string strSQL;
                string result="1";

                // Confirmed lines (UP or DOWN) are never removed. A whole cancel keeps the row
                // with its quantity and switches its state to CANCEL, which GetTableState and
                // GetTable leave out of totals.
                if (menuitemstate == ((int)Emenuitemstate.UP).ToString() || menuitemstate == ((int)Emenuitemstate.DOWN).ToString())
                {
                    if (isWholeLine)
                    {
                        strSQL = " update a set a.state = '" + ((int)Emenuitemstate.CANCEL).ToString() + "' from tableitem a where a.id = @id and a.indexid = " + indexId.ToString();
                        ExecNonQuery(strSQL, new[] { Param("@id", tableinfoId) });
                    }
                    else
                    {
                        // A partial cancel sets the quantity that remains, as ChangeNumber
                        // refuses UP and DOWN lines. Example: 3 ordered, 1 cancelled leaves 2.
                        result = Factory.GetTable().ModifyNumber(tableid, indexId.ToString(), (double.Parse(dtTableItem.Rows[0]["number"].ToString()) - double.Parse(number)).ToString());
                    }
                }
                else if (menuitemstate == ((int)Emenuitemstate.NEW).ToString())
                {
                    // An unconfirmed line is soft-deleted through RemoveItem when cancelled whole.
                    if (isWholeLine)
                    {
                        result = Factory.GetTable().RemoveItem(tableid, indexId) ? "1" : "0";
                    }
                    else
                    {
                        // A partial cancel of a NEW line passes the negated amount as a delta. For
                        // example, 3 ordered with "1" cancelled gives -1, leaving 2.
                        result = Factory.GetTable().ChangeNumber(tableid, indexId.ToString(), menuid, (double.Parse(number) * (-1)).ToString()) ? "1" : "0";
                    }
                }

               // The cancel is logged whenever no exception occurs, even when a helper reported
               // "0". A line in CANCEL or DELETE state changes nothing, keeps result "1", and is
               // still logged.
               Factory.GetFrontlog().AddCancel(userid, tableinfoId, indexId.ToString(), "", number, cause);

                return result;
            }
            catch (System.Exception e)
            {
                return "0";
            }
        }


        #endregion

        #region 获取资料查询

        /// <summary>
        /// 获取所有有效的桌台状态
        /// </summary>
        /// <returns></returns>
        public System.Data.DataTable GetTableState()
        {
            // Builds the floor status, one row per table option.
            string strSQL = "";
            // Each table option left-joins an aggregate over two sets: open orders tagged t '1',
            // and orders closed in the current date and period tagged t '2'. Lines count toward
            // total only when they are not comped, not DELETE or CANCEL, and listed in the
            // BillItemValidState setting. A table with no matching order gets state '9',
            // printcounter 0, total 0 and an empty people value.
            strSQL = @"  select a.optioncode,isnull(b.state,'9') as state,isnull(b.printcounter,0) as printcounter,isnull(b.total,0) as total, " +
                    @"        a.optionname,a.reserve1 as deskclass,a.id,isnull(b.number,'') as people,isnull(b.clientname,'') as clientname " +
                    @"     from systemoption a left join " +
                    @"  (     select max(a.t) as t,a.id,a.tableid,max(a.printcounter) as printcounter,max(a.state) as state,isnull(sum(b.realprice*b.number),0)  as total, " +
                    @"            max(a.number) as number,max(a.clientname) as clientname " +
                    @"      from " +
                    @"     ( select '1' as t,* from tableinfo where state <> '" + (int)Etableinfostate.CONSUME + @"'  " +
                    @"      union all " +
                    @"      select '2' as t,* from tableinfo where datetm = @datetm and state = '" + (int)Etableinfostate.CONSUME + "' and period = @period " +
                    @"      )" + 
                    @"      a left join tableitem b on a.id = b.id "+
                    @"     and b.largess <> '1' and isnull(b.state,'" + (int)Emenuitemstate.NEW + "') not in ('" + (int)Emenuitemstate.DELETE + "','" + (int)Emenuitemstate.CANCEL + "') " +
                    @"    and isnull(b.state,'" + (int)Emenuitemstate.NEW + "') in (select setting from setting where identifier = 'BillItemValidState') group by a.id,a.tableid " +
                    @"     )  " +
                    @"     b on a.optioncode = b.tableid where a.optionid = " + (int)Eoption.TABLE + @"  order by b.tableid,b.t,b.id  ";

            // The date and period come from the clock now, so the t '2' set only covers orders
            // consumed in the current period.
            System.Data.DataTable dtTable = this.DtQuery(strSQL, new[] { Param("@datetm", GetCurrentDatetm()), Param("@period", GetCurrentPeriod()) });

            // 除最高优先级，其他均删除
            string previousOptionCode = "";
            // The query yields one row per order, and its ORDER BY puts a table's rows together
            // with t '1' first. Keeping the first row per optioncode therefore keeps the open
            // order. For example, an open order and an earlier consumed one on the same table give
            // rows t '1' and t '2', and the second is deleted.
            foreach (DataRow row in dtTable.Rows)
            {
                if (row["optioncode"].ToString() == previousOptionCode)
                {
                    row.Delete();
                }
                else
                {
                    previousOptionCode = row["optioncode"].ToString();
                }
            }

            // Commits the Delete calls made in the loop, so the table returned to the caller holds
            // only the kept rows.
            dtTable.AcceptChanges();

            return dtTable;
        }

        /// <summary>
        /// Returns a table's state string: its open order's state if it has one, else the state of
        /// an order consumed in the current date and period, else '9'.
        /// </summary>
        public string GetTableCurrentStateById(string id)
        {
            string strSQL = "";
            // top 1 ordered by t ranks an open order ahead of a consumed one. Note that the where
            // test uses the option code, so id here is the table's optioncode.
            strSQL = " select top 1 state from " +
                    @"  (  select b.t,a.optioncode,a.optionname,a.reserve1,a.orderid,isnull(b.state,'9') as state from systemoption a left join  "+
                    @" ( select '1' as t,* from tableinfo where  state <> '" + (int)Etableinfostate.CONSUME + @"'  " +
                    @"      union all " +
                    @"      select '2' as t,* from tableinfo where datetm = @datetm and state = '" + (int)Etableinfostate.CONSUME + "' and period = @period " +
                    @" ) b on a.optioncode = b.tableid " +
                    @"    where a.optionid = " + (int)Eoption.TABLE + @"  " +
                    @"  ) a where optioncode = @id order by a.t ";

            return this.ScalarQuery(strSQL, new[] { Param("@datetm", GetCurrentDatetm()), Param("@period", GetCurrentPeriod()), Param("@id", id) }).ToString();
        }

        /// <summary>
        /// Returns the guest count with the same ranking as GetTableCurrentStateById. It gives "0"
        /// when the table option is missing or the query fails. A table with no order yields
        /// DBNull, which ToString turns into "".
        /// </summary>
        public string GetTableCurrentNumberById(string id)
        {
            string strSQL = "";

            try
            {
                strSQL = " select top 1 number from " +
                        @"  (  select b.t,a.optioncode,a.optionname,a.reserve1,a.orderid,isnull(b.state,'9') as state,b.number from systemoption a left join  " +
                        @" ( select '1' as t,* from tableinfo where  state <> '" + (int)Etableinfostate.CONSUME + @"'  " +
                        @"      union all " +
                        @"      select '2' as t,* from tableinfo where datetm = @datetm and state = '" + (int)Etableinfostate.CONSUME + "' and period = @period " +
                        @" ) b on a.optioncode = b.tableid " +
                        @"    where a.optionid = " + (int)Eoption.TABLE + @"  " +
                        @"  ) a where optioncode = @id order by a.t ";

                DataTable dtTmp = DtQuery(strSQL, new[] { Param("@datetm", GetCurrentDatetm()), Param("@period", GetCurrentPeriod()), Param("@id", id) });
                if (dtTmp.Rows.Count > 0)
                {
                    return dtTmp.Rows[0][0].ToString();
                }
                else
                {
                    return "0";
                }
            }
            catch
            {
                return "0";
            }
        }
        /// <summary>
        /// 获取未开台的台号
        /// </summary>
        /// <returns></returns>
        public System.Data.DataTable GetUnUsedTable(string deskclass,string datetm, string period)
        {
            // An empty deskclass lists free tables of every class; otherwise it filters on
            // reserve1.
            string strWhere = "";
            if (deskclass != "")
            {
                strWhere = " and a.reserve1 = @deskclass ";
            }

            string strSQL = "";
            // A table is free only when neither an open order nor an order consumed in the given
            // date and period exists, which is what isnull(b.state,'9') = '9' picks out. Full
            // systemoption rows are returned in orderid order. The date and period are the
            // caller's, not the clock's.
            strSQL = " select a.* from systemoption a,( select a.optioncode,isnull(b.state,'9') as state from systemoption a left join " +
                    @"  (  select '1' as t,* from tableinfo where  state <> '" + (int)Etableinfostate.CONSUME + @"'  " +
                    @"      union all " +
                    @"      select '2' as t,* from tableinfo where datetm = @datetm and state = '" + (int)Etableinfostate.CONSUME + "' and period = @period " +
                    @" ) b on  a.optioncode = b.tableid " +
                    @"  where a.optionid = " + (int)Eoption.TABLE + @" " + strWhere + " ) b " +
                    @"  where a.optioncode = b.optioncode and b.state = '9' and a.optionid = " + (int)Eoption.TABLE + @" order by a.orderid ";

            return this.DtQuery(strSQL, new[] { Param("@datetm", datetm), Param("@period", period), Param("@deskclass", deskclass) });
        }

        /// <summary>
        /// 获取台号详情
        /// </summary>
        /// <returns></returns>
        public System.Data.DataTable GetTableDetail(string tableid)
        {
            string strSQL = "";
            // currentstate is min(state) over every tableinfo row of the table, with no date,
            // period or CONSUME filter, unlike the other status queries. The inner joins to
            // pb_staff on reserve2 and to the desk-class option on reserve1 mean a table lacking
            // either match returns no row.
            strSQL = " select a.*,b.state as currentstate,c.pb_name as username,d.optionname as classname from systemoption a,( select a.optioncode,isnull(b.state,'9') as state from systemoption a left join " +
                    @"  (  select tableid,min(state) as state from " +
                    @"  tableinfo a " +
                    @"  group by a.tableid " +
                    @"   )  " +
                    @"  b on a.optioncode = b.tableid " +
                    @"  where a.optionid = " + (int)Eoption.TABLE + @" " +
                    @" ) b,pb_staff c,Systemoption d " +
                    @"  where a.optioncode = b.optioncode " +
                    @" and a.reserve2 = c.pb_login_id " +
                    @" and a.reserve1 = d.optioncode and d.optionid = " + (int)Eoption.DESKCLASS + @" " +
                    @" and a.optionid = " + (int)Eoption.TABLE + @" " +
                    @" and a.optioncode = @tableid  ";

            return this.DtQuery(strSQL, new[] { Param("@tableid", tableid) });
        }

        /// <summary>
        /// 获取台号当前状态
        /// </summary>
        /// <param name="tableid">台号</param>
        /// <returns></returns>
        public string GetStateByTableId(string tableid)
        {
            // Same result as GetTableCurrentStateById, including '9' for a table with no relevant
            // order.
            return this.GetTableCurrentStateById(tableid);
        }
        /// <summary>
        /// 获取台号
        /// </summary>
        /// <returns></returns>
        public System.Data.DataTable GetTable(string deskClass, string state)
        {
            string strDeskclass = "";
            string strState = "";
            if (deskClass != "")
            {
                strDeskclass = " and a.reserve1 = @deskClass ";
            }
            if (state != "")
            {
                // The state filter compares against the '9' fallback too, so passing "9" selects
                // tables that have no open or current-period order.
                strState = " and isnull(b.state,'9') = @state ";
            }
            string strSQL = "";
        
            // Unlike GetTableState, rows are not reduced to one per table, and comped lines and
            // the BillItemValidState setting are not filtered. Removed and cancelled lines drop out
            // in the join, so an order with no live line still holds its table. Empty deskClass or
            // state drops that filter.
            strSQL = "  select a.optioncode,a.optionname,isnull(b.state,'9') as state,a.reserve1 as deskclass,a.id,isnull(b.printcounter,0) as printcounter,isnull(b.total,0) as total,isnull(b.number,'') as people,isnull(b.clientname,'') as clientname " +
                    @"     from systemoption a left join " +
                    @"  (     select max(a.t) as t,a.id,a.tableid,max(a.printcounter) as printcounter,max(a.state) as state,isnull(sum(b.realprice*b.number),0)  as total,max(a.number) as number,max(a.clientname) as clientname " +
                   @"      from " +
                    @"     ( select '1' as t,* from tableinfo where state <> '" + (int)Etableinfostate.CONSUME + @"'  " +
                    @"      union all " +
                    @"      select '2' as t,* from tableinfo where datetm = @datetm and state = '" + (int)Etableinfostate.CONSUME + "' and period = @period " +
                    @"      )" + 
                    @"      a left join tableitem b on a.id = b.id " +
                    @"       and isnull(b.state,'" + (int)Emenuitemstate.NEW + "') not in ('" + (int)Emenuitemstate.DELETE + "','" + (int)Emenuitemstate.CANCEL + "') group by a.id,a.tableid " +
                    @"     )  " +
                    @"     b on a.optioncode = b.tableid where a.optionid = " + (int)Eoption.TABLE + @"  "+
                    @" " + strDeskclass + " " +strState + " order by b.tableid,b.t,b.id  ";

            // Every parameter is bound whether or not its filter text is present.
            return this.DtQuery(strSQL, new[] { Param("@datetm", GetCurrentDatetm()), Param("@period", GetCurrentPeriod()), Param("@deskClass", deskClass), Param("@state", state) });
        }

        /// <summary>
        /// 获取台号
        /// </summary>
        /// <returns></returns>
        public System.Data.DataTable GetTable(string tableId)
        {
            // Single-table form of the listing above. It can return several rows, one per order,
            // with an open order sorted first, because nothing reduces them the way GetTableState
            // does.
            string strSQL;
            strSQL = "  select a.optioncode,a.optionname,isnull(b.state,'9') as state,a.reserve1 as deskclass,a.id,isnull(b.printcounter,0) as printcounter,isnull(b.total,0) as total,isnull(b.number,'') as people,isnull(b.clientname,'') as clientname " +
                    @"     from systemoption a left join " +
                    @"  (     select max(a.t) as t,a.id,a.tableid,max(a.printcounter) as printcounter,max(a.state) as state,isnull(sum(b.realprice*b.number),0)  as total,max(a.number) as number,max(a.clientname) as clientname " +
                   @"      from " +
                    @"     ( select '1' as t,* from tableinfo where state <> '" + (int)Etableinfostate.CONSUME + @"'  " +
                    @"      union all " +
                    @"      select '2' as t,* from tableinfo where datetm = @datetm and state = '" + (int)Etableinfostate.CONSUME + "' and period = @period " +
                    @"      )" + 
                    @"      a left join tableitem b on a.id = b.id " +
                    @"       and isnull(b.state,'" + (int)Emenuitemstate.NEW + "') not in ('" + (int)Emenuitemstate.DELETE + "','" + (int)Emenuitemstate.CANCEL + "') group by a.id,a.tableid " +
                    @"     )  " +
                    @"     b on a.optioncode = b.tableid where a.optionid = " + (int)Eoption.TABLE + @"  and a.optioncode = @tableId" +
                    @" order by b.tableid,b.t,b.id  ";
            return this.DtQuery(strSQL, new[] { Param("@datetm", GetCurrentDatetm()), Param("@period", GetCurrentPeriod()), Param("@tableId", tableId) });
        }

        /// <summary>
        /// 获取台号菜谱
        /// </summary>
        /// <param name="tableid"></param>
        /// <param name="isComplete">是否已结账</param>
        /// <returns></returns>
        public DataTable GetTableMenuByTableId(string tableid, bool isComplete)
        {
            // isComplete picks the source: false reads the lines of the table's current open order
            // from tableitem; true reads the saleitem rows of the sale whose id the table option's
            // reserve6 holds, which Pay writes at checkout.
            string strSQL;
            string tableinfoId = "";

            DataTable dtInfo = GetTableInfoById(tableid);
            if (!isComplete && (dtInfo == null || dtInfo.Rows.Count == 0))
            {
                // null is returned when the table has no open order. A completed bill needs none:
                // checkout deleted it.
                return null;
            }

            // Only the open-order branch uses tableinfoId; the completed branch keeps "" and
            // selects through @tableid instead.
            tableinfoId = isComplete ? "" : dtInfo.Rows[0]["id"].ToString();
            if (!isComplete)
            {
                // DELETE lines are dropped, but CANCEL lines stay, so cancelled dishes still
                // appear on the table's list.
                strSQL = " select a.id,a.pname as menuname,a.unit,b.optionstring,b.originalprice,b.realprice,b.number,b.state,b.largess,b.indexid,a.printto,b.pause,a.canabate,b.isalcohol from v_menu a,tableitem b,tableinfo c" +
                            " where  a.id = b.menuid and b.id = c.id and c.id = @tableinfoId" +
                            " and b.state <> '" + ((int)Emenuitemstate.DELETE).ToString() + "' " +
                            " order by b.indexid ";
            }
            else
            {
                // reserve6 links the table option to its last sale, so repeated checkouts always
                // show the most recent bill.
                strSQL = " select a.id,a.pname as menuname,a.unit,b.optionstring,b.originalprice,b.realprice,b.number,b.state,b.largess,b.indexid,a.printto,b.pause,a.canabate,b.isalcohol from v_menu a,saleitem b,systemoption c " +
                            " where  a.id = b.menuid and b.id = c.reserve6 and c.optioncode = @tableid" +
                            " and c.optionid = " + (int)Eoption.TABLE + " " +
                            " and b.state <> '" + ((int)Emenuitemstate.DELETE).ToString() + "' " +
                            " order by b.indexid ";
            }
            // Both parameters are bound, although each branch's text uses only one of them.
            return DtQuery(strSQL, new[] { Param("@tableinfoId", tableinfoId), Param("@tableid", tableid) });
        }

        /// <summary>
        /// 获取台号菜谱中餐厅有效删除项会员
        /// </summary>
        /// <param name="tableid"></param>
        /// <param name="isComplete">是否已结账</param>
        /// <returns></returns>
        public string GetTableMenuMemberByTableId(string tableid)
        {
            // Returns the open order's member id only when that id exists in the member table. It
            // returns "" when there is no open order or no matching member, so the "0" that Pay
            // stores for non-members never comes back here.
            string strSQL;
            string tableinfoId = "";

            DataTable dtInfo = GetTableInfoById(tableid);
            if (dtInfo == null || dtInfo.Rows.Count == 0)
            {
                return "";
            }

            tableinfoId = dtInfo.Rows[0]["id"].ToString();
            strSQL = " select a.id  from member a,tableinfo c" +
                        " where  a.id = c.memberid and c.id = @tableinfoId ";
            DataTable dt = DtQuery(strSQL, new[] { Param("@tableinfoId", tableinfoId) });
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0][0].ToString();
            }
            else
            {
                return "";
            }
        }


        /// <summary>
        /// 获取台号菜谱
        /// </summary>
        /// <param name="tableid"></param>
        /// <param name="isComplete">是否已结账</param>
        /// <returns></returns>
        public DataTable GetTableMenuBySubscribeId(string subscribeId, bool isComplete)
        {
            // isComplete is not read: the lines always come from tableitem of the subscription's
            // order, and null means no order. Unlike the table form, this select has no canabate
            // or isalcohol columns.
            string strSQL;
            string tableinfoId = "";
            tableinfoId = Factory.GetSubscribe().GetTableinfoIdBySubscribeId(subscribeId);
            if (tableinfoId == "")
            {
                return null;
            }
            strSQL = " select a.id,a.pname as menuname,a.unit,b.optionstring,b.originalprice,b.realprice,b.number,b.state,b.largess,b.indexid,a.printto,b.pause from v_menu a,tableitem b,tableinfo c" +
                        " where  a.id = b.menuid and b.id = c.id and c.id = @tableinfoId" +
                        " and b.state <> '" + ((int)Emenuitemstate.DELETE).ToString() + "' " +
                        " order by b.indexid ";
            return DtQuery(strSQL, new[] { Param("@tableinfoId", tableinfoId) });
        }

           /// <summary>
        /// 获取台号菜谱中餐厅有效删除项会员
        /// </summary>
        /// <param name="tableid"></param>
        /// <param name="isComplete">是否已结账</param>
        /// <returns></returns>
        public string GetTableMenuMemberBySubscribeId(string subscribeId, bool isComplete)
        {
            // isComplete is not read. It returns "" when the subscription has no order or its
            // memberid matches no member row.
            string strSQL;
            string tableinfoId = Factory.GetSubscribe().GetTableinfoIdBySubscribeId(subscribeId);
            if (tableinfoId == "")
            {
                return "";
            }
            strSQL = " select a.id from member a,tableinfo c "
                        + " where  a.id = c.memberid and c.id = @tableinfoId ";
            DataTable dt = DtQuery(strSQL, new[] { Param("@tableinfoId", tableinfoId) });
            if (dt.Rows.Count > 0)
            {
                return dt.Rows[0][0].ToString();
            }
            else
            {
                return "";
            }
        }

        /// <summary>
        /// 获取台号信息
        /// </summary>
        /// <param name="tableid"></param>
        /// <returns></returns>
        public DataTable GetTableInfo(string tableid, string memberid)
        {
            // rebate is a member level's reserve1, the percentage still paid, and it defaults to
            // "100" for no member or an unmatched level. The returned rebeate column is the
            // discount: total 200 at rebate 90 gives 200*(100-90)*0.01 = 20.
            string rebate;
            string strSQL = "";
            //会员折扣
            if (memberid != "")
            {
                strSQL = " select reserve1 as rebeate from member a left join systemoption b on a.level = b.optioncode where b.optionid = " + (int)Eoption.MEMBERLEVEL + " and a.id = @memberid";
                // A missing row makes the scalar null or DBNull, and Convert.ToString turns either
                // into "", which the next test replaces with "100".
                rebate = Convert.ToString(this.ScalarQuery(strSQL, new[] { Param("@memberid", memberid) }));
                if (rebate == "")
                {
                    rebate = "100";
                }
            }
            else
            {
                rebate = "100";
            }

            // Only DELETE lines are left out, so this total includes comped and CANCEL lines.
            // Pay's total excludes both. The rebate string is written into the SQL text as read.
            strSQL = " select sum(b.realprice*b.number) as total,sum(b.realprice*b.number)*(100-" + rebate + ")*0.01 as rebeate from tableinfo a,tableitem b where a.id = b.id and a.tableid = @tableid and a.state <> '" + (int)Etableinfostate.CONSUME + "' and b.state <> '" + ((int)Emenuitemstate.DELETE).ToString() + "' ";
            return this.DtQuery(strSQL, new[] { Param("@tableid", tableid) });
        }


        

        #endregion

        #region 结账操作

        /// <summary>
        /// 结账操作
        /// </summary>
        /// <param name="tableid"></param>
        /// <param name="memberid"></param>
        /// <param name="paystyle"></param>
        /// <returns></returns>
        public bool Pay(string tableid, string memberid, string paystyle, string userid)
        {
            // Returns true only when the whole checkout batch ran without an exception. Lookups
            // that fail before the batch, such as an unknown pay style, also give false, and in
            // that case nothing has been written.
            string strSQL;
            DataTable dtTmp;
            try
            {
                // level stays "" for non-members and for members whose level row is missing; it is
                // stored as the sale's memberlevel.
                string strRebate = "";
                string level = "";
                strSQL = "";
                //先获取会员折扣
                if (memberid != "")
                {
                    // Reads the member's level and that level's rebate percentage. A member with
                    // no matching level keeps rebate "100".
                    strSQL = " select reserve1 as rebeate,a.level from member a left join systemoption b on a.level = b.optioncode where b.optionid = " + (int)Eoption.MEMBERLEVEL + " and a.id = @memberid";
                    dtTmp = DtQuery(strSQL, new[] { Param("@memberid", memberid) });
                    if (dtTmp != null && dtTmp.Rows.Count > 0)
                    {
                        strRebate = dtTmp.Rows[0]["rebeate"].ToString();
                        level = dtTmp.Rows[0]["level"].ToString();
                    }
                    if (strRebate == "")
                    {
                        strRebate = "100";
                    }
                }
                else
                {
                    strRebate = "100";
                    // Non-members are recorded with memberid "0", which the later member tests
                    // treat the same as "".
                    memberid = "0";
                }

                

                DataTable dtStyle;
                // paystyle is a comma list of code_amount pairs. Each code's reserve1 is the rate
                // stored as exchangerate, and paymoney sums rate times amount. For example,
                // "A_100,B_20" with rates 1 and 6.5 gives 100 + 130 = 230. An unknown code or a
                // pair without "_" throws, so the method returns false.
                string[] styles = paystyle.Split(',');
                //修正实际收款
                double paymoney = 0;

                foreach (string styleItem in styles)
                {
                    string[] style = styleItem.Split('_');
                    dtStyle = Factory.GetSystemOption().GetSystemOptionByOptionCode(Eoption.PAYSTYLE, style[0]);
                    paymoney = paymoney + double.Parse(dtStyle.Rows[0]["reserve1"].ToString()) * double.Parse(style[1]);
                    
                }
                // The collected amount goes into the SQL text as the double's string form.
                string strPaymoney = paymoney.ToString();

                // Everything from here down to TranEnd is built into one SQL batch and run by a
                // single ExecNonQuery, so every statement shares these parameters. The sale row
                // reuses the order id (select a.id). Its total leaves out comped items; an order
                // with no billable line still gets its sale row, with totals of 0.
                // rebatemoney is the full amount minus the rounded discounted amount, and comped
                // lines count at full price on both sides, so they cancel out. Example with rebate
                // 90 and two uncomped lines at 50, only one of them discountable: 100 - round(45 +
                // 50) = 5.
                List<SqlParameter> parameters = new List<SqlParameter>();
                // The bound parameters are shared by every statement in the batch; the pay loop
                // adds one @paytypeN and @cashN pair per style.
                parameters.Add(Param("@tableid", tableid));
                parameters.Add(Param("@memberid", memberid));
                parameters.Add(Param("@level", level));
                parameters.Add(Param("@userid", userid));

                //插入sale
                strSQL = " insert into sale(id,tableid,intime,outtime,number,waiter,memo,total,paymoney,memberid,memberlevel,rebate,period,useridopen,useridcashier,printcounter,rebatemoney) " +
                    " select a.id,max(a.tableid),max(a.intime),getdate(),max(a.number),max(a.waiter),max(a.memo),isnull(sum(case when isnull(b.largess,'0') = '1' then 0 else b.realprice*b.number end),0) as total ," +
                    "" + strPaymoney + ",@memberid,@level," + strRebate + ",max(period),max(useridopen),@userid,max(printcounter), isnull(sum(b.realprice*b.number),0) - round(isnull(sum(b.realprice*b.number * (case when c.canabate = '1' and isnull(b.largess,'0') <> '1' then 0.01 * " + strRebate + " else 1 end) ),0),0)  from tableinfo a left join tableitem b on a.id = b.id and b.state in ( select setting from setting where identifier = 'BillItemValidState' )  " +
                    " left join v_menu c on b.menuid = c.id " +
                    " where a.tableid = @tableid and a.state = '" + ((int)Etableinfostate.LOCK).ToString() + @"'  group by a.id   " + TranError;

                //会员进行操作
                if (memberid != "" && memberid != "0")
                {
                    // Only LOCK orders get a sale row, while the saleitem copy and the later
                    // statements match every non-CONSUME order of the table. Here every line is
                    // copied whatever its state, with isabate '0'. The update then sets isabate
                    // '1' on discountable dishes in UP or DOWN, so a member's discount flag
                    // follows the menu only for confirmed lines.
                    strSQL = strSQL + " insert into saleitem(id,indexid,menuid,originalprice,realprice,number,optionstring,state,largess,isabate,isalcohol,ensureTime,servingTime) "
                        + " select b.id,b.indexid,b.menuid,b.originalprice,b.realprice,b.number,b.optionstring,b.state,b.largess,'0',b.isalcohol,b.ensureTime,b.servingTime from tableinfo a,tableitem b where a.id = b.id and a.tableid = @tableid and a.state <> '" + ((int)Etableinfostate.CONSUME).ToString() + "' " + TranError

                        + " update a set a.isabate = '1' from saleitem a,tableinfo b,v_menu c where a.id = b.id and a.menuid = c.id and  c.canabate = '1' "
                          + " and b.tableid = @tableid and a.state in ('" + ((int)Emenuitemstate.UP).ToString() + "','" + ((int)Emenuitemstate.DOWN).ToString() + "') " + TranError;

                    // These two statements find the sale through tableinfo, so they must come
                    // before the deletes at the end of the batch. memberrecord gets one row per
                    // sale with its total, and member.total is increased by the same amount.
                    strSQL = strSQL + " insert into memberrecord(memberId,tm,saleid,total) select @memberid,getdate(),a.id,a.total from sale a,tableinfo b where "
                        + " a.id=b.id and b.tableid = @tableid and b.state <> '" + ((int)Etableinfostate.CONSUME).ToString() + "' " + TranError;
                    strSQL = strSQL + " update c set c.total = c.total + a.total from member c,sale a,tableinfo b where "
                        + " a.id=b.id and b.tableid = @tableid and b.state <> '" + ((int)Etableinfostate.CONSUME).ToString() + "' and a.memberid = c.id  " + TranError;
                }
                else
                {
                    // Non-member lines take isabate straight from the menu's canabate. The inner
                    // join with v_menu means a line whose menu id has no v_menu row is not copied.
                    strSQL = strSQL + " insert into saleitem(id,indexid,menuid,originalprice,realprice,number,optionstring,state,largess,isabate,isalcohol,ensureTime,servingTime) "
                    + " select b.id,b.indexid,b.menuid,b.originalprice,b.realprice,b.number,b.optionstring,b.state,b.largess,c.canabate,b.isalcohol,b.ensureTime,b.servingTime from "
                    + " tableinfo a,tableitem b,v_menu c where a.id = b.id and b.menuid = c.id and a.tableid = @tableid and a.state <> '" + ((int)Etableinfostate.CONSUME).ToString() + "' " + TranError;
                }

                //插入付款方式
                int i = 1;
                // Pay rows are numbered from 1 in the order the styles appear, and saleid is the
                // order id that the sale row reuses.
                string[] payPair;
                foreach (string styleitem in styles)
                {
                    payPair = styleitem.Split('_');
                    // The style is looked up again so its rate can go into exchangerate. For
                    // example, "A_100,B_20" binds @paytype1 'A', @cash1 '100', @paytype2 'B' and
                    // @cash2 '20'.
                    dtStyle = Factory.GetSystemOption().GetSystemOptionByOptionCode(Eoption.PAYSTYLE, payPair[0]);
                    strSQL = strSQL + " insert into pay(saleid,indexid,paytype,cash,exchangerate) "
                        + " select id," + i.ToString() + ",@paytype" + i.ToString() + ",@cash" + i.ToString() + "," + dtStyle.Rows[0]["reserve1"].ToString() + " from tableinfo where  "
                        + "  tableid = @tableid and state <> '" + ((int)Etableinfostate.CONSUME).ToString() + "' " + TranError;
                    parameters.Add(Param("@paytype" + i.ToString(), payPair[0]));
                    parameters.Add(Param("@cash" + i.ToString(), payPair[1]));
                    i++;
                }

                // Stores the order id in the table option's reserve6. GetLastConsumeByTableid,
                // GetLastConsumeMemberByTableid, GetLastSaleIdByTableId and the completed branch
                // of GetTableMenuByTableId read it back as the last sale.
                strSQL = strSQL + " update a set a.reserve6 = b.id from systemoption a,tableinfo b where a.optionid = " + (int)Eoption.TABLE
                    + " and a.optioncode = b.tableid and b.tableid = @tableid and b.state <> '" + ((int)Etableinfostate.CONSUME).ToString() + "' " + TranError;

               //添加销售商品
                if (int.Parse(this.ScalarQuery(" select count(*) from tableinfo a,tableitem b where a.id = b.id and a.state <> '" + ((int)Etableinfostate.CONSUME).ToString() + "' and a.tableid = @tableid  and b.isalcohol = '1' and b.number <> 0 and b.state in ( select setting from setting where identifier = 'BillItemValidState' ) ", new[] { Param("@tableid", tableid) }).ToString())>0)
                {
                    // The count that guards this block runs immediately, outside the batch.
                    // Product statements are appended only when the table has at least one valid
                    // line with isalcohol '1' and a nonzero quantity. @saleproductid is generated
                    // once and shared by the statements below.
                    strSQL += " declare @saleproductid varchar(12)  set @saleproductid = synodex.GenSaleProductId() ";
                    // The saleproduct header starts with zero totals, which the sum two statements
                    // later overwrites.
                    strSQL = strSQL + " insert into saleproduct(id,saleid,saletime,total,originalTotal) select @saleproductid,id,getdate(),0,0 from tableinfo where tableid = @tableid and state = '" + ((int)Etableinfostate.LOCK).ToString() + "'   " + TranError;

                    // Each drink's realprice is 0 when comped; the rebate share when canabate &
                    // flag is 1, with the flag 1 only for members; else its price. For example, a
                    // member at rebate 90 pays 18 on a 20 drink, and a non-member pays 20. code
                    // takes the menu id and storageid comes from v_menu.
                    strSQL = strSQL + " insert into saleproductitem(id,indexid,code,storageId,originalprice,realprice,stockprice,gain,number,largess,isabate)  "
                                    + " select @saleproductid,b.indexid,b.menuid,c.storageid,b.originalprice, case when largess = '1' then 0 "
                                    + " when c.canabate & " + (memberid != "" && memberid != "0" ? "1" : "0") + " = 1 then realprice * " + strRebate + " * 0.01 "
                                    + " else realprice  "
                                    + " end  , 0,0,b.number,b.largess,c.canabate & " + (memberid != "" && memberid != "0" ? "1" : "0") + "  "
                                    + " from tableinfo a,tableitem b,v_menu c where a.id = b.id and b.menuid = c.id and " +
                                    "  a.tableid = @tableid and a.state <> '" + ((int)Etableinfostate.CONSUME).ToString() +
                                    "' and b.state in ( select setting from setting where identifier = 'BillItemValidState' )  and b.isalcohol = '1' and b.number <> 0 " + TranError;


                    // Cost and margin come from product by code. Lines with no product row keep
                    // stockprice 0 and gain 0.
                    strSQL = strSQL + " update a set a.stockprice = b.stockprice,a.gain = a.realprice - b.stockprice from saleproductitem a,product b "
                                    + " where a.code = b.code and a.id = @saleproductid " + TranError;

                    // Header totals are the sums of realprice*number and originalprice*number over
                    // this sale product's lines.
                    strSQL = strSQL + " update a set a.total = b.total,a.originalTotal=b.originalTotal from saleproduct a,(select id,sum(realprice*number) as total,  sum(originalprice*number) as originalTotal from saleproductitem where id = @saleproductid group by id ) b "
                                    + " where a.id = b.id " + TranError;

                    // Creates any missing storage row with zero counts, keyed by storageid|code.
                    // It runs before the decrement so that every sold code has a row to reduce.
                    strSQL = strSQL + " insert into storage(storageid,code,num,initialnum,upnum,downnum)  select storageid,code,0,0,0,0 from saleproductitem where id = @saleproductid " 
                                    + "  and storageid + '|' + code not in (select storageid + '|' + code from storage )   group by storageid,code  " + TranError;

                    // Stock falls by the total quantity sold per code and storage, and can go
                    // below zero.
                    strSQL = strSQL + " update a set a.num = a.num - b.num from storage a,(select code,storageid,sum(number) as num from saleproductitem where id = @saleproductid group by code,storageid) b where a.code = b.code and a.storageid = b.storageid " + TranError;
                }

                // Each billed dish line adds its quantity to the dish's consumecount, which the
                // sales-sorted device class orders by. Drink codes match no menu row.
                strSQL = strSQL + " update a set a.consumecount = a.consumecount + b.num from menu a,(select b.menuid,sum(b.number) as num from tableinfo a,tableitem b where a.id = b.id and a.tableid = @tableid and a.state = '" + ((int)Etableinfostate.LOCK).ToString() + "' "
                    + " and b.state in ( select setting from setting where identifier = 'BillItemValidState' ) group by b.menuid) b where convert(varchar(12),a.id) = b.menuid " + TranError;

                //清除开台表
                strSQL = strSQL + " delete b from tableinfo a,tableitem b where a.id = b.id and a.tableid = @tableid and a.state <> '" + ((int)Etableinfostate.CONSUME).ToString() + "' " + TranError;

                // The headers are deleted last because every earlier statement finds its rows by
                // joining tableinfo on the table id. After this the table has no non-CONSUME order
                // and shows state '9'.
                strSQL = strSQL + " delete from tableinfo where tableid = @tableid and state <> '" + ((int)Etableinfostate.CONSUME).ToString() + "' " + TranError;
                // TranBegin and TranEnd wrap the whole batch, and TranError follows each
                // statement.
                strSQL = TranBegin + strSQL + TranEnd;
              

                // Everything after the member and pay-style lookups and the drink count runs as
                // this single call.
                this.ExecNonQuery(strSQL, parameters.ToArray());
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// This reads the sale whose id checkout stored in reserve6, that is, the table's latest
        /// checkout. The rebate column is total*(1 - rebate/100), so 200 at 85 gives 30. givechange
        /// is paymoney less what was due, total - rebatemoney.
        /// </summary>
        public DataTable GetLastConsumeByTableid(string tableid)
        {
            //ID, 应收, 折扣, 实收, 找零, 会员...
            string strSQL = " select a.id,total,total-total*convert(money,rebate)*0.01 as rebate,paymoney,paymoney-(total-rebatemoney) as givechange,memberid " +
                            @" from sale a,systemoption b where " +
                            @" a.tableid = b.optioncode and b.optionid = " + (int)Eoption.TABLE +
                            @" and a.id = b.reserve6 and a.tableid = @tableid ";
            // Gives no row when reserve6 holds no sale of this table.
            return this.DtQuery(strSQL, new[] { Param("@tableid", tableid) });
        }

        /// <summary>
        /// The inner joins to member and the level option drop sales with memberid "0" or an
        /// unknown level. A row gives member id, level name, level rebate percentage and the
        /// member's accumulated total.
        /// </summary>
        public DataTable GetLastConsumeMemberByTableid(string tableid)
        {
            string strSQL = " select a.memberid,d.optionname,d.reserve1,c.total from sale a,systemoption b,member c,systemoption d where " +
                            @" a.tableid = b.optioncode and b.optionid = " + (int)Eoption.TABLE +
                            @" and a.id = b.reserve6 and a.memberid = c.id " +
                            @" and c.level = d.optioncode and d.optionid = " + (int)Eoption.MEMBERLEVEL +
                            @" and a.tableid = @tableid ";
            return this.DtQuery(strSQL, new[] { Param("@tableid", tableid) });
        }

        public string GetLastSaleIdByTableId(string tableid)
        {
            // Returns the sale id stored by the table's last checkout, or "" when the table option
            // is missing.
            string strSQL = " select reserve6 from systemoption where optioncode = @tableid and optionid = " + (int)Eoption.TABLE + " ";
            DataTable dtTmp;
            dtTmp = DtQuery(strSQL, new[] { Param("@tableid", tableid) });
            if (dtTmp != null && dtTmp.Rows.Count > 0)
            {
                return dtTmp.Rows[0][0].ToString();
            }
            else
            {
                return "";
            }
        }

        #endregion

        #region 统计操作

        /// <summary>
        /// 获取桌台使用情况
        /// </summary>
        /// <returns></returns>
        public DataTable GetDeskUsed()
        {
            // Lists the desk classes in display order with total, used and pre all set to 0; this
            // query computes no counts.
            string strSQL = " select optioncode,optionname,0 as total,0 as used,0 as pre from systemoption where optionid = " + (int)Eoption.DESKCLASS + " order by orderid ";
            return DtQuery(strSQL);
        }

        #endregion

        #region 界面查询方法

        /// <summary>
        /// 根据台号显示开台信息
        /// </summary>
        /// <param name="tableid"></param>
        /// <returns></returns>
        public DataTable GetTableInfoById(string tableid)
        {
            string strSQL;
            // The line state is tested in the join, so an open order whose lines are all deleted
            // is kept. menucount counts the non-deleted lines, with one row per open order.
            strSQL = " select a.id,max(a.intime) as intime,max(a.number) as number,max(a.memo) as memo,count(b.id) as menucount  from tableinfo a left join tableitem b on a.id = b.id and isnull(b.state,'" + ((int)Emenuitemstate.NEW).ToString() + "') <> '" + ((int)Emenuitemstate.DELETE).ToString() + "' where a.tableid = @tableid and a.state <> '" + ((int)Etableinfostate.CONSUME).ToString() + "' group by a.id ";
            // Despite its name, the argument is a table id matched against tableinfo.tableid, not
            // an order id.
            return DtQuery(strSQL, new[] { Param("@tableid", tableid) });
        }

        /// <summary>
        /// 查询列表
        /// </summary>
        /// <param name="tableid"></param>
        /// <returns></returns>
        public DataTable GetTableInfoBillListById(string tableid)
        {
            string strSQL;
            // Lists the table's open orders with member name, level name and rebate percentage.
            // The left joins keep non-member orders, with '' in those columns.
            strSQL = " select a.id,a.tableid,memberid,isnull(b.name,'') as membername,isnull(c.optionname,'') as level, isnull(c.reserve1,'') as rebate from tableinfo a left join member b on a.memberid = b.id " +
                    " left join systemoption c on b.level = c.optioncode and c.optionid = " + (int)Eoption.MEMBERLEVEL +
                    "  where a.state <> '" + (int)Etableinfostate.CONSUME + "' and a.tableid = @tableid ";
            return DtQuery(strSQL, new[] { Param("@tableid", tableid) });
        }

        /// <summary>
        /// 查询列表
        /// </summary>
        /// <param name="tableid"></param>
        /// <returns></returns>
        public DataTable GetTableInfoByInfoId(string tableinfoId)
        {
            string strSQL = "";
            // Resolves a single order by id together with its table name, period name and waiter
            // name. These are inner joins, so an order whose period or waiter has no match returns
            // no row, and ProcessServing then leaves its tableid empty.
            strSQL = "  select a.*,b.optionname as tablename,c.optionname as periodname,d.pb_name as username " +
                    "  from tableinfo a,systemoption b,systemoption c,pb_staff d " +
                    "  where   a.tableid = b.optioncode and a.period = c.optioncode and a.waiter = d.pb_login_id " +
                    "   and b.optionid = " + (int)Eoption.TABLE + " and c.optionid = " + (int)Eoption.PERIOD + "  and a.id = @tableinfoId ";
            return DtQuery(strSQL, new[] { Param("@tableinfoId", tableinfoId) });
        }
        /// <summary>
        /// 并单
        /// </summary>
        /// <param name="tableid"></param>
        /// <returns></returns>
        public DataTable GetCombinationAvailability(string tableid)
        {
            string strSQL;
            // Candidates are other tables whose order is LOCK, with or without lines, sorted by
            // desk class and display order.
            strSQL = " select * from " +
                            "  (  select a.optioncode,a.optionname,a.reserve1,a.orderid,isnull(b.state,'9') as state,b.total from systemoption a left join  " +
                            "  (  select a.id,max(tableid) as tableid,max(datetm) as datetm, max(period) as period,isnull(sum(b.realprice*b.number),0) as total,max(a.state) as state from tableinfo a left join tableitem b  " +
                            "  on a.id = b.id and a.state <> '" + (int)Etableinfostate.CONSUME + "' and b.state not in ('" + ((int)Emenuitemstate.DELETE).ToString() + "','" + ((int)Emenuitemstate.CANCEL).ToString() + "') group by a.id ) b on a.optioncode = b.tableid " +
                            "  where a.optionid = " + (int)Eoption.TABLE + "  " +
                            "  ) a where state = '" + (int)Etableinfostate.LOCK + "' and optioncode <> @tableid order by a.reserve1,a.orderid ";
            // The total column sums lines that are neither DELETE nor CANCEL.
            return DtQuery(strSQL, new[] { Param("@tableid", tableid) });
        }

        /// <summary>
        /// 转台
        /// </summary>
        /// <param name="tableid"></param>
        /// <returns></returns>
        public DataTable GetTransferAvailability(string tableid)
        {
            string strSQL;
            // A table is offered only when it has neither an open order nor an order consumed in
            // the current date and period. AND binds tighter than OR here, so the date and period
            // tests apply together to consumed rows.
            strSQL = " select * from " +
                "  (  select a.optioncode,a.optionname,a.reserve1,a.orderid,isnull(b.state,'9') as state from systemoption a left join tableinfo b on a.optioncode = b.tableid " +
                "  and (b.state <> '" + (int)Etableinfostate.CONSUME + "' or b.datetm = @datetm and b.period = @period) where a.optionid = " + (int)Eoption.TABLE + "  " +
                "  ) a where state = '9' and optioncode <> @tableid order by a.reserve1,a.orderid ";
            // The source table is excluded, and the list is sorted by desk class and then display
            // order.
            return DtQuery(strSQL, new[] { Param("@datetm", GetCurrentDatetm()), Param("@period", GetCurrentPeriod()), Param("@tableid", tableid) });
        }

        /// <summary>
        /// 根据台号返回当前开台单,系统应该只有一个
        /// </summary>
        /// <param name="tableid"></param>
        /// <returns></returns>
        public string GetTableInfoCurrentIdByTableId(string id)
        {
            // Returns the id of the first non-CONSUME order the query yields; there is no ORDER
            // BY. It returns "" when none exists, and methods that use it then run statements
            // matching id "", which change or return nothing.
            string tableinfoId = "";
            string strSQL = " select id from tableinfo where tableid = @id and state <> '" + ((int)Etableinfostate.CONSUME).ToString() + "'   ";
            DataTable dtTmp = DtQuery(strSQL, new[] { Param("@id", id) });
            if (dtTmp != null && dtTmp.Rows.Count > 0)
            {
                tableinfoId = dtTmp.Rows[0][0].ToString();
            }
            return tableinfoId;
        }

        /// <summary>
        /// Returns the earliest-opened CONSUME order of the table by intime, or "" if there is
        /// none.
        /// </summary>
        public string GetTableInfoCurrentIdScributeByTableId(string id)
        {
            string tableinfoId = "";
            string strSQL = " select top 1 id from tableinfo where tableid = @id and state = '" + ((int)Etableinfostate.CONSUME).ToString() + "' order by intime  ";
            DataTable dtTmp = DtQuery(strSQL, new[] { Param("@id", id) });
            if (dtTmp != null && dtTmp.Rows.Count > 0)
            {
                tableinfoId = dtTmp.Rows[0][0].ToString();
            }
            return tableinfoId;
        }

        /// <summary>
        /// 并台
        /// </summary>
        /// <param name="oldtableid"></param>
        /// <param name="tableid"></param>
        /// <returns></returns>
        public string CombinationTable(string oldtableid, string tableid,string userid)
        {
            //检查旧单和新单状态
            string oldTableState = this.GetTableCurrentStateById(oldtableid);
            // The source table must be LOCK by GetTableCurrentStateById ranking, otherwise
            // "-1011".
            if (oldTableState != ((int)Etableinfostate.LOCK).ToString())
            {
                return "-1011";
            }
            string tableState = this.GetTableCurrentStateById(tableid);
            // The target must also be LOCK, otherwise "-1012"; a free table ('9') cannot receive a
            // merge.
            if (tableState != ((int)Etableinfostate.LOCK).ToString())
            {
                return "-1012";
            }
            string oldTableinfoId = this.GetTableInfoCurrentIdByTableId(oldtableid);
            string tableinfoId = this.GetTableInfoCurrentIdByTableId(tableid);
            string strSQL = " select isnull(max(indexid),0) from tableitem where id = @tableinfoId ";

            // indexbegin is the target order's highest indexid, or 0 when it has no lines, and it
            // is used to renumber the source lines.
            int indexbegin = int.Parse(this.ScalarQuery(strSQL, new[] { Param("@tableinfoId", tableinfoId) }).ToString());

            // The guest counts are added while both headers still exist, which is why this update
            // comes before the delete.
            strSQL = " update a set a.number = a.number + b.number from tableinfo a,tableinfo b where " +
                " a.id = @tableinfoId and b.id = @oldTableinfoId " + TranError;

            strSQL = strSQL + " delete from tableinfo where id = @oldTableinfoId " + TranError;

            strSQL = strSQL + " update a set a.indexid = a.indexid + " + indexbegin + " from tableitem a where a.id = @oldTableinfoId " + TranError;

            // The source header is already gone; the lines are found by the old id directly, so
            // that does not matter.
            strSQL = strSQL + " update a set a.id = @tableinfoId from tableitem a where a.id = @oldTableinfoId " + TranError;

            strSQL = TranBegin + strSQL + TranEnd;

            try
            {


                ExecNonQuery(strSQL, new[] { Param("@tableinfoId", tableinfoId), Param("@oldTableinfoId", oldTableinfoId) });

                // The merge log runs after the batch. If it throws, the merge already stands and
                // the method returns "0".
                Factory.GetFrontlog().AddCombination(userid, oldtableid, tableid, oldTableinfoId);
                return "1";
            }
            catch
            {
                return "0";
            }
        }
        /// <summary>
        /// 换台
        /// </summary>
        /// <param name="oldtableid"></param>
        /// <param name="tableid"></param>
        /// <returns></returns>
        public string TransferTable(string oldtableid, string tableid,string userid)
        {
            //检查旧单和新单状态
            string oldTableState = this.GetTableCurrentStateById(oldtableid);
            // Only a LOCK order can move, otherwise "-1011".
            if (oldTableState != ((int)Etableinfostate.LOCK).ToString())
            {
                return "-1011";
            }
            string tableState = this.GetTableCurrentStateById(tableid);
            // The target must show '9': no open order and no order consumed in the current date
            // and period, otherwise "-1013".
            if (tableState != "9")
            {
                return "-1013";
            }
            string oldTableinfoId = this.GetTableInfoCurrentIdByTableId(oldtableid);
            // Only the header's tableid changes. The lines key on the order id, so they move with
            // it without being touched.
            string strSQL = " update a set a.tableid = @tableid from tableinfo a where  a.id = @oldTableinfoId " + TranError;
            
            

            strSQL = TranBegin + strSQL + TranEnd;

            try
            {


                ExecNonQuery(strSQL, new[] { Param("@tableid", tableid), Param("@oldTableinfoId", oldTableinfoId) });
                Factory.GetFrontlog().AddTransfer(userid, oldtableid, tableid, oldTableinfoId);
                return "1";
            }
            catch
            {
                return "0";
            }
        }

        /// <summary>
        /// 免单操作,可以反免
        /// </summary>
        /// <param name="tableid"></param>
        /// <param name="indexid"></param>
        /// <param name="userid"></param>
        /// <param name="islargess"></param>
        /// <returns></returns>
        public string Largess(string tableid, string indexid, bool islargess, string userid)
        {
            // Sets or clears the comp flag on one line and logs the action through AddLargessMenu
            // either way.
            string tableinfoId;
            string state;
            string strSQL;
            try
            {

                tableinfoId =GetTableInfoCurrentIdByTableId(tableid);
                state = GetTableItemState(tableid, indexid,"");
                // CANCEL lines cannot be comped, giving "-1019".
                if (state == ((int)Emenuitemstate.CANCEL).ToString())
                {
                    return "-1019";
                }

                // Unconfirmed and deleted lines give "-1043", so comps apply to UP and DOWN lines.
                // A missing line reads as "", passes both tests, updates nothing, and is still
                // logged with "1".
                if (state == ((int)Emenuitemstate.NEW).ToString()
                    || state == ((int)Emenuitemstate.DELETE).ToString())
                {
                    return "-1043";
                }

                strSQL =  " update a set a.largess = '" + (islargess ? "1" : "0") + "' from tableitem a where a.id = @id and a.indexid = @indexid";
                ExecNonQuery(strSQL, new[] { Param("@id", tableinfoId), Param("@indexid", indexid) });

                Factory.GetFrontlog().AddLargessMenu(userid, tableinfoId, indexid);
                return "1";
            }
            catch (System.Exception e)
            {
                return "0";
            }
        }

         /// <summary>
        /// 上菜
        /// </summary>
        /// <param name="tableid"></param>
        /// <param name="indexid"></param>
        /// <returns></returns>
        public string Serving(string tableid, string indexid)
        {
            // Marks one dish as served.
            string tableinfoId;
            string state;
            string strSQL;
            try
            {
                tableinfoId = GetTableInfoCurrentIdByTableId(tableid);
                state = GetTableItemState(tableid, indexid, "");

                // An already served line gives "-1042".
                if (state == ((int)Emenuitemstate.DOWN).ToString())
                {
                    return "-1042";
                }

                // Anything other than UP gives "-1041", so a line must be confirmed before it can
                // be served.
                if (state != ((int)Emenuitemstate.UP).ToString())
                {
                    return "-1041";
                }

                // Moves the line to DOWN and stamps servingTime, which GetServingInfo measures
                // against ensuretime.
                strSQL = " update a set a.state = '" + (int)Emenuitemstate.DOWN + "',a.servingTime = getdate() from tableitem a where a.id = @id and a.indexid = @indexid";
                ExecNonQuery(strSQL, new[] { Param("@id", tableinfoId), Param("@indexid", indexid) });
             
                return "1";
            }
            catch (System.Exception e)
            {
                return "0";
            }
        }

        /// <summary>
        /// 免单操作
        /// </summary>
        /// <param name="tableid"></param>
        /// <param name="indexid"></param>
        /// <returns></returns>
        public string Largess(string tableid, string indexid, string userid)
        {
            // Shortcut for comping one line.
            return this.Largess(tableid, indexid, true, userid);
        }

        /// <summary>
        /// 解免单操作
        /// </summary>
        /// <param name="tableid"></param>
        /// <param name="indexid"></param>
        /// <returns></returns>
        public string UnLargess(string tableid, string indexid, string userid)
        {
            // Shortcut for clearing the comp flag; it passes the same state checks and is logged
            // the same way.
            return this.Largess(tableid, indexid, false, userid);

        }

        /// <summary>
        /// 获取免单信息
        /// </summary>
        /// <param name="tableid"></param>
        /// <param name="indexid"></param>
        /// <returns></returns>
        public string GetLargess(string tableid, string indexid)
        {
            // Returns the line's largess flag as text.
            string tableinfoId = GetTableInfoCurrentIdByTableId(tableid);
            string strSQL = " select largess from tableitem a where a.id = @id and a.indexid = @indexid";
            return this.ScalarQuery(strSQL, new[] { Param("@id", tableinfoId), Param("@indexid", indexid) }).ToString();
        }

        /// <summary>
        /// 等叫操作
        /// </summary>
        /// <param name="tableid"></param>
        /// <param name="indexid"></param>
        /// <returns></returns>
        public string Pause(string tableid, string indexid, bool ispause)
        {
            // Sets or clears the pause flag on one line.
            string tableinfoId;
            string state;
            string strSQL;
            try
            {

                tableinfoId =GetTableInfoCurrentIdByTableId(tableid);
                state = GetTableItemState( tableid, indexid,"");
                // CANCEL gives "-1019". Every other state except NEW gives "-1044", so only
                // unconfirmed lines can be paused one at a time.
                if (state == ((int)Emenuitemstate.CANCEL).ToString())
                {
                    return "-1019";
                }
                if (state != ((int)Emenuitemstate.NEW).ToString())
                {
                    return "-1044";
                }

                strSQL = " update a set a.pause = '" + (ispause ? "1" : "0") + "' from tableitem a where a.id = @id and a.indexid = @indexid";
                ExecNonQuery(strSQL, new[] { Param("@id", tableinfoId), Param("@indexid", indexid) });

                return "1";
            }
            catch (System.Exception e)
            {
                return "0";
            }
        }

        /// <summary>
        /// 等叫操作
        /// </summary>
        /// <param name="tableid"></param>
        /// <param name="indexid"></param>
        /// <returns></returns>
        public string Pause(string tableid, string indexid)
        {
            // Shortcut that pauses one NEW line.
            return this.Pause(tableid, indexid, true);
        }

        /// <summary>
        /// 解等叫操作
        /// </summary>
        /// <param name="tableid"></param>
        /// <param name="indexid"></param>
        /// <returns></returns>
        public string UnPause(string tableid, string indexid)
        {
            // Shortcut that clears the pause flag on one NEW line.
            return this.Pause(tableid, indexid, false);

        }

        /// <summary>
        /// 获取等叫信息
        /// </summary>
        /// <param name="tableid"></param>
        /// <param name="indexid"></param>
        /// <returns></returns>
        public string GetPause(string tableid, string indexid)
        {
            // Returns the line's pause flag as text.
            string tableinfoId = GetTableInfoCurrentIdByTableId(tableid);
            string strSQL = " select pause from tableitem a where a.id = @id and a.indexid = @indexid";
            return this.ScalarQuery(strSQL, new[] { Param("@id", tableinfoId), Param("@indexid", indexid) }).ToString();
        }

        /// <summary>
        /// 全部等叫或者解等叫
        /// </summary>
        /// <param name="tableid"></param>
        /// <param name="indexid"></param>
        /// <returns></returns>
        public string PauseAll(string tableid, string attribute)
        {
            // Flips the pause flag on every UP line of the current order. An attribute of "0" sets
            // '1', and any other value sets '0'. Single-line Pause accepts only NEW lines, while
            // this one touches only UP lines.
            string tableinfoId;
            string strSQL;
            try
            {

                tableinfoId = GetTableInfoCurrentIdByTableId(tableid);

                strSQL = " update a set a.pause = '" + (attribute == "0" ? "1" : "0") + "' from tableitem a where a.id = @id"
               + " and a.state in ('" + ((int)Emenuitemstate.UP).ToString() + "') ";
                ExecNonQuery(strSQL, new[] { Param("@id", tableinfoId) });

                return "1";
            }
            catch (System.Exception e)
            {
                return "0";
            }
        }

        /// <summary>
        /// 更改菜品数量
        /// </summary>
        /// <param name="tableid"></param>
        /// <param name="indexid"></param>
        /// <param name="number"></param>
        /// <returns></returns>
        public string ModifyNumber(string tableid,string indexid,string number)
        {
            string tableinfoId;
            string strSQL;
            try
            {
                // Sets an absolute quantity without checking the state. CancelItem relies on this
                // for partial cancels of confirmed lines, for example 3 - 1 passed as "2".
                tableinfoId = GetTableInfoCurrentIdByTableId(tableid);
                strSQL = " update tableitem set number = @number where id = @id and indexid = @indexid";
                ExecNonQuery(strSQL, new[] { Param("@number", number), Param("@id", tableinfoId), Param("@indexid", indexid) });
                return "1";
            }
            catch
            {
                return "0";
            }
        }

        public string ModifyNumberBySubscribeId(string subscribeId, string indexid, string number)
        {
            string tableinfoId;
            string strSQL;
            try
            {
                // "" means the subscription has no order, which gives "0" before any update.
                tableinfoId = Factory.GetSubscribe().GetTableinfoIdBySubscribeId(subscribeId);
                if (tableinfoId == "")
                {
                    return "0";
                }
                strSQL = " update tableitem set number = @number where id = @id and indexid = @indexid";
                ExecNonQuery(strSQL, new[] { Param("@number", number), Param("@id", tableinfoId), Param("@indexid", indexid) });
                return "1";
            }
            catch
            {
                return "0";
            }
        }

        /// <summary>
        /// 更改菜品价格
        /// </summary>
        /// <param name="tableid"></param>
        /// <param name="indexid"></param>
        /// <param name="price"></param>
        /// <returns></returns>
        public string ModifyPrice(string tableid, string indexid, string price, string userid)
        {
            string tableinfoId;
            string strSQL;
            try
            {
                // The old price is read before the update so the log can record old and new. The
                // log receives the table id, not the order id.
                tableinfoId = GetTableInfoCurrentIdByTableId(tableid);
                string oldPrice = "";

                oldPrice = this.ScalarQuery(" select realprice from tableitem where id = @id and indexid = @indexid", new[] { Param("@id", tableinfoId), Param("@indexid", indexid) }).ToString();

                strSQL = " update tableitem set realprice = @price where id = @id and indexid = @indexid";
                ExecNonQuery(strSQL, new[] { Param("@price", price), Param("@id", tableinfoId), Param("@indexid", indexid) });

                Factory.GetFrontlog().AddChangePriceByUse(userid, tableid, indexid, oldPrice, price);
                return "1";
            }
            catch
            {
                return "0";
            }
        }

        public string ModifyPriceBySubscribeId(string subscribeId, string indexid, string price, string userid)
        {
            string tableinfoId;
            string strSQL;
            string oldPrice;
            try
            {
                // Same steps by subscription, but the log entry is written before the update. A
                // failing update therefore leaves a log entry while the method returns "0".
                tableinfoId = Factory.GetSubscribe().GetTableinfoIdBySubscribeId(subscribeId);
                if (tableinfoId == "")
                {
                    return "0";
                }
                strSQL = " update tableitem set realprice = @price where id = @id and indexid = @indexid";
                
                oldPrice = "";
                oldPrice = this.ScalarQuery(" select realprice from tableitem where id = @id and indexid = @indexid", new[] { Param("@id", tableinfoId), Param("@indexid", indexid) }).ToString();

                Factory.GetFrontlog().AddChangePriceBySubscribe(userid, subscribeId, indexid, oldPrice, price);

                ExecNonQuery(strSQL, new[] { Param("@price", price), Param("@id", tableinfoId), Param("@indexid", indexid) });
                return "1";
            }
            catch
            {
                return "0";
            }
        }

        /// <summary>
        /// 复集菜品
        /// </summary>
        /// <param name="tableid"></param>
        /// <param name="indexid"></param>
        /// <param name="price"></param>
        /// <returns></returns>
        public string CopyItem(string tableid, string indexid)
        {
            try
            {
                // Adds a new NEW line with the source's menu, prices, quantity, comp, pause and
                // drink flags. AddItem assigns the next indexid, and the chain resets hurry to 0.
                // "0" means the source line was missing or the insert failed.
                DataTable dt = GetTableItem(tableid,indexid);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return AddItem(tableid, dt.Rows[0]["menuid"].ToString(), double.Parse(dt.Rows[0]["originalprice"].ToString()), double.Parse(dt.Rows[0]["realprice"].ToString()), double.Parse(dt.Rows[0]["number"].ToString()), ((int)Emenuitemstate.NEW).ToString(), dt.Rows[0]["largess"].ToString(),dt.Rows[0]["pause"].ToString(), dt.Rows[0]["isalcohol"].ToString()) ? "1" : "0";
                }
                else
                {
                    return "0";
                }
            }
            catch
            {
                return "0";
            }
        }

        public string CopyItemBySubscribeId(string subscribeId, string indexid)
        {
            try
            {
                // The subscription's order is both where the source line is read and where the
                // copy is added.
                string tableinfoId = Factory.GetSubscribe().GetTableinfoIdBySubscribeId(subscribeId);

                DataTable dt = GetTableItemBySubscribeId(subscribeId, indexid);
                if (dt != null && dt.Rows.Count > 0)
                {
                    return AddItemByTableinfoId(tableinfoId, dt.Rows[0]["menuid"].ToString(), double.Parse(dt.Rows[0]["originalprice"].ToString()), double.Parse(dt.Rows[0]["realprice"].ToString()), double.Parse(dt.Rows[0]["number"].ToString()), ((int)Emenuitemstate.NEW).ToString(), dt.Rows[0]["largess"].ToString(), dt.Rows[0]["pause"].ToString(), dt.Rows[0]["isalcohol"].ToString()) ? "1" : "0";
                }
                else
                {
                    return "0";
                }
            }
            catch
            {
                return "0";
            }
        }

        /// <summary>
        /// 催菜操作
        /// </summary>
        /// <param name="tableid"></param>
        /// <param name="indexid"></param>
        /// <returns></returns>
        public string HurryItem(string tableid, string indexid)
        {
            try
            {
                // Increments the hurry count (null counts as 0), records the request with
                // fromposition "console", and returns the new count read back. For example, a line
                // never hurried returns "1".
                string tableinfoId = GetTableInfoCurrentIdByTableId(tableid);

                string strSQL = " update tableitem set hurry = isnull(hurry,0) + 1 where id = @id and indexid = @indexid";
                ExecNonQuery(strSQL, new[] { Param("@id", tableinfoId), Param("@indexid", indexid) });
                AddHurryRecord(tableinfoId, "console", indexid);
                // If the line does not exist, Rows[0] throws after the hurry row is already
                // inserted, and the method returns "0".
                DataTable dt = GetTableItem(tableid, indexid);
                return dt.Rows[0]["hurry"].ToString();
            }
            catch
            {
                return "0";
            }
        }

        /// <summary>
        /// 增加催菜记录
        /// </summary>
        /// <param name="tableinfoId"></param>
        /// <returns></returns>
        public bool AddHurryRecord(string tableinfoId, string fromposition, string indexid)
        {
            // Adds one hurry row with the order id, the time and the line's indexid; false on any
            // error.
            string strSQL = "";
            try
            {
                strSQL = " insert into hurry(tableinfoId,datetm,fromposition,tableitemIndexid) values(@tableinfoId,getdate(),@fromposition,@indexid)";
                ExecNonQuery(strSQL, new[] { Param("@tableinfoId", tableinfoId), Param("@fromposition", fromposition), Param("@indexid", indexid) });
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 转菜
        /// </summary>
        /// <param name="oldtableid"></param>
        /// <param name="tableid"></param>
        /// <param name="indexid"></param>
        /// <param name="menuid"></param>
        /// <returns></returns>
        public string TransferItem(string oldtableid, string tableid, string indexid, string userid)
        {
            try
            {
                string oldTableinfoId = GetTableInfoCurrentIdByTableId(oldtableid);
                string tableinfoId = GetTableInfoCurrentIdByTableId(tableid);
                // Both tables need an open order, otherwise "0" is returned before anything
                // changes.
                if (oldTableinfoId == "" || tableinfoId == "")
                {
                    return "0";
                }
                string strSQL;

                DataTable dt = GetTableItem(oldtableid, indexid);

                // Copies the line to the target with its state, comp, pause, hurry and drink flags
                // kept, under a new indexid. A null hurry makes int.Parse throw, which gives "0".
                if (AddItem(tableid, dt.Rows[0]["menuid"].ToString(), double.Parse(dt.Rows[0]["originalprice"].ToString()), double.Parse(dt.Rows[0]["realprice"].ToString()), double.Parse(dt.Rows[0]["number"].ToString()), dt.Rows[0]["state"].ToString(), dt.Rows[0]["largess"].ToString(), dt.Rows[0]["pause"].ToString(), int.Parse(dt.Rows[0]["hurry"].ToString()), dt.Rows[0]["isalcohol"].ToString()))
                {
                    // The source line is soft-deleted only after the copy succeeds.
                    strSQL = " update tableitem set state = '" + ((int)Emenuitemstate.DELETE).ToString() + "' where id = @id and indexid = @indexid";
                    ExecNonQuery(strSQL, new[] { Param("@id", oldTableinfoId), Param("@indexid", indexid) });
                    // The highest indexid on the target is read after the insert and logged as the
                    // moved line's new index.
                    strSQL = " select max(indexid) from tableitem where id = @id ";
                    string maxIndexId = this.ScalarQuery(strSQL, new[] { Param("@id", tableinfoId) }).ToString();

                    Factory.GetFrontlog().AddTransferMenu(userid, oldTableinfoId, tableinfoId, maxIndexId, oldtableid, tableid);

                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch
            {
                return "0";
            }
        }
        
        #endregion

        #region 部分方法的对外调用方法
        public string EnsureIntellective(string tableid, string menuids)
        {
           
            string id;
            string strSQL;
            string[] mids;
            DataTable dtTmp;
           
            try
            {

                // Replaces the current order's unconfirmed contents with the given dishes. The
                // first statement marks every line that is not UP or DOWN as DELETE, including
                // CANCEL lines.
                id = GetTableInfoCurrentIdByTableId(tableid);
                
                //删除列表中的所有项目
                strSQL = " update tableitem set state = '" + ((int)Emenuitemstate.DELETE).ToString() + "' where id = @id and state not in ('"
                    + ((int)Emenuitemstate.UP).ToString() + "','" + ((int)Emenuitemstate.DOWN).ToString() + "') ";
                ExecNonQuery(strSQL, new[] { Param("@id", id) });
                // menuids is a comma list. Each entry is parsed as short and added as its own NEW
                // line with quantity 1 at the menu price and isalcohol "0", so a repeated id adds
                // repeated lines. An entry that is not a number throws after the delete has
                // already run, so "0" is returned. Ids without a menu row are skipped.
                mids = menuids.Split(',');
               
                foreach (string menuid in mids)
                {
                    dtTmp = Factory.GetMenu().GetMenuById(short.Parse(menuid));
                    if (dtTmp != null && dtTmp.Rows.Count > 0)
                    {
                        this.AddItem(tableid, menuid, double.Parse(dtTmp.Rows[0]["price"].ToString()), double.Parse(dtTmp.Rows[0]["price"].ToString()), 1, ((int)Emenuitemstate.NEW).ToString(), "0");
                    }
                }
                return "1";
            }
            catch (System.Exception e)
            {
                return "0";
            }
        }


        public string EnsureIntellectiveBySubscribeId(string subscribeId, string menuids)
        {

            string id;
            string strSQL;
            string[] mids;
            DataTable dtTmp;

            try
            {

                // A subscription without an order gives "0" before any change.
                id = Factory.GetSubscribe().GetTableinfoIdBySubscribeId(subscribeId);
                if (id == "")
                {
                    return "0";
                }

                //删除列表中的所有项目
                strSQL = " delete from tableitem where id = @id ";
                // Unlike the table form, this physically deletes every line of the order,
                // confirmed ones included, before rebuilding it from menuids.
                ExecNonQuery(strSQL, new[] { Param("@id", id) });
                mids = menuids.Split(',');

                foreach (string menuid in mids)
                {
                    dtTmp = Factory.GetMenu().GetMenuById(short.Parse(menuid));
                    if (dtTmp != null && dtTmp.Rows.Count > 0)
                    {
                        this.AddItemByTableinfoId(id, menuid, double.Parse(dtTmp.Rows[0]["price"].ToString()), double.Parse(dtTmp.Rows[0]["price"].ToString()), 1, ((int)Emenuitemstate.NEW).ToString(), "0");
                    }
                }
                return "1";
            }
            catch (System.Exception e)
            {
                return "0";
            }
        }

        /// <summary>
        /// 打印菜单
        /// </summary>
        /// <param name="tableid"></param>
        /// <returns></returns>
        public string PrintMenuBill(string tableid)
        {
            try
            {
                // Increments the order's print counter and returns the new value, for example 0
                // becomes "1". With no open order the update matches nothing and the read fails,
                // which gives "0".
                string tableinfoId = GetTableInfoCurrentIdByTableId(tableid); 
                string strSQL = " update tableinfo set printcounter = printcounter + 1 where id = @id ";
                ExecNonQuery(strSQL, new[] { Param("@id", tableinfoId) });
                strSQL = " select printcounter from tableinfo where id = @id ";
                return this.ScalarQuery(strSQL, new[] { Param("@id", tableinfoId) }).ToString();
            }
            catch (System.Exception e)
            {
                return "0";
            }
        }

        /// <summary>
        /// 打印菜单
        /// </summary>
        /// <param name="tableid"></param>
        /// <returns></returns>
        public string GetPrintMenuBill(string tableid)
        {
            try
            {
                // Returns the current print counter without changing it.
                string tableinfoId = GetTableInfoCurrentIdByTableId(tableid);
                string strSQL = " select printcounter from tableinfo where id = @id ";
                return this.ScalarQuery(strSQL, new[] { Param("@id", tableinfoId) }).ToString();
            }
            catch (System.Exception e)
            {
                return "0";
            }
        }

        public string GetSaleItemNameByIndexid(string id, string indexId)
        {
            // Looks for the line in saleitem first, then in tableitem, so one id works before and
            // after checkout because the sale reuses the order id. It returns "" when neither has
            // the line.
            string strSQL;
            DataTable dt;
            strSQL = " select b.pname from saleitem a,v_menu b where a.menuid = b.id and a.id = @id and a.indexid = @indexId ";
            dt = DtQuery(strSQL, new[] { Param("@id", id), Param("@indexId", indexId) });
            if (dt != null && dt.Rows.Count > 0)
            {
                return dt.Rows[0][0].ToString();
            }
            strSQL = " select b.pname from tableitem a,v_menu b where a.menuid = b.id and a.id = @id and a.indexid = @indexId ";
            dt = DtQuery(strSQL, new[] { Param("@id", id), Param("@indexId", indexId) });
            if (dt != null && dt.Rows.Count > 0)
            {
                return dt.Rows[0][0].ToString();
            }
            return "";
        }

        public DataTable GetSaleItemByIndex(string id, string indexId)
        {
            // The same fallback as GetSaleItemNameByIndexid. The tableitem result is returned even
            // when it is empty.
            string strSQL;
            DataTable dt;
            strSQL = " select * from saleitem a where a.id = @id and a.indexid = @indexId ";
            dt = DtQuery(strSQL, new[] { Param("@id", id), Param("@indexId", indexId) });
            if (dt != null && dt.Rows.Count > 0)
            {
                return dt;
            }
            strSQL = " select * from tableitem a where a.id = @id and a.indexid = @indexId ";
            dt = DtQuery(strSQL, new[] { Param("@id", id), Param("@indexId", indexId) });
            return dt;
        }
        
        /// <summary>
        /// 根据销售Id优先显示销售单内容
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public DataTable GetSaleById(string id)
        {
            // The table option and both staff rows are inner joins, so a sale whose opener or
            // cashier has no pb_staff row returns nothing. Member and level are left joins
            // defaulting to "". integral is the sale total itself.
            string strSql = " select a.id,b.optionname,  a.intime,c.pb_name as useropen, a.outtime,d.pb_name as usercashier, a.total,a.paymoney,a.rebatemoney, a.number ,"
                            + @" isnull(e.id,'') as memberid,isnull(e.name,'') as membername,isnull(z.optionname,'') as level,a.rebate,a.total as integral "
                            + @" from sale a left join member e on a.memberid = e.id left join systemoption z on e.level = z.optioncode and z.optionid = " + (int)Eoption.MEMBERLEVEL
                            + @"  ,systemoption b,pb_staff c,pb_staff d "
                            + @" where a.tableid = b.optioncode and b.optionid  = " + (int)Eoption.TABLE + " "
                            + @" and a.useridopen = c.pb_login_id "
                            + @" and a.useridcashier = d.pb_login_id "
                            + @" and a.id = @id ";
            return DtQuery(strSql, new[] { Param("@id", id) });
        }
        public DataTable GetSaleItemById(string id)
        {
            // je is realprice*number for each line, and every state is included.
            string strSql = " select b.menuid,c.pname,c.unit,b.number,b.originalprice,b.realprice, b.realprice*b.number as je,b.largess,b.state "
                            + " from sale a,saleitem b,v_menu c where a.id = b.id and b.menuid = c.id and a.id = @id  order by b.indexid  ";
            return DtQuery(strSql, new[] { Param("@id", id) });
        }

        public DataTable GetPayItemById(string id)
        {
            // Lists the pay rows in the order they were written during checkout.
            string strSql = " select b.optionname,a.cash,a.exchangerate from pay a,systemoption b where a.paytype = b.optioncode " +
                    " and b.optionid = " + (int)Eoption.PAYSTYLE + " and saleid = @id order by indexid ";
            return DtQuery(strSql, new[] { Param("@id", id) });
        }
        #endregion

        #region 厨房服务生服务

        public string ProcessServing(string servingId, out string tableid)
        {
            tableid = "";
            string id;
            int indexid;
            string strSQL;
            DataTable dtTableItem;
            DataTable dtTableInfo;
            try
            {

                // "20" is prepended to the servingId's first ten characters to form the order id,
                // and characters 10 and 11 form the indexid. For example, a 12-character id ending
                // in "07" gives indexid 7. A shorter string or a non-numeric suffix throws and
                // gives "-1049".
                id = "20" + servingId.Substring(0, 10);
                indexid = int.Parse(servingId.Substring(10, 2));
                strSQL = " select * from tableitem where id = @id and indexid = " + indexid.ToString() + " ";
                dtTableItem = this.DtQuery(strSQL, new[] { Param("@id", id) });
                // An unknown line gives "-1049".
                if (dtTableItem.Rows.Count == 0)
                {
                    return "-1049";
                }
                
	            // tableid is filled before the served test, so callers get it even for "-1050". It
	            // stays "" when GetTableInfoByInfoId finds no row.
	            dtTableInfo = GetTableInfoByInfoId(id);
                if (dtTableInfo != null && dtTableInfo.Rows.Count > 0)
                {
                    tableid = dtTableInfo.Rows[0]["tableid"].ToString();
                }

                // A line that already has a servingtime gives "-1050", so each line can be served
                // only once this way.
                if (dtTableItem.Rows[0]["servingtime"] != System.DBNull.Value)
                {
                    return "-1050";
                }

                // Sets DOWN and the serving time whatever the line's state was, unlike Serving,
                // which accepts only UP lines.
                strSQL = " update tableitem set state = '" + (int)Emenuitemstate.DOWN + "',servingTime = getdate() where id = @id and indexid = " + indexid.ToString();


                try
                {
                    // A failure of this update alone is reported as "-1051" rather than as the
                    // outer code.
                    ExecNonQuery(strSQL, new[] { Param("@id", id) });
                    return "1";
                }
                catch (System.Exception e)
                {
                    return "-1051";
                }
            }
            catch
            {
                return "-1049";
            }
        }

        public DataTable GetServingInfo(string servingId)
        {
            string id;
            int indexid;
            string strSQL;

            // Same servingId decoding as ProcessServing, but with no try, so a malformed id throws
            // to the caller. The result holds the dish, quantity, table name and the minutes from
            // ensuretime to servingtime, and only for lines already served.
            id = "20" + servingId.Substring(0, 10);
            indexid = int.Parse(servingId.Substring(10, 2));
            strSQL = " select b.id,b.pname,a.number,b.unit,d.optionname,DATEdiff(mi, ensuretime,servingtime) "
                    + " from tableitem a,v_menu b,tableinfo c,systemoption d "
                    + " where a.id = c.id and   c.tableid = d.optioncode "
                    + " and d.optionid = " + ((int)Eoption.TABLE).ToString()
                    + " and a.menuid = b.id and a.id = @id and a.indexid = " + indexid.ToString() + " and not servingtime is null ";

            return this.DtQuery(strSQL, new[] { Param("@id", id) });

        }


        #endregion

        #region 获取当前日期
        public string GetCurrentDatetm()
        {
            // Local date as yyyyMMdd, the same form AddTableInfoByState stores in tableinfo.datetm
            // and the status queries compare.
            return DateTime.Now.ToString("yyyyMMdd");
        }

        /// <summary>
        /// 获取当前期
        /// </summary>
        /// <returns></returns>
        public string GetCurrentPeriod()
        {
            // Each Eoption.PERIOD option holds its start and end as "HH:mm" in reserve1 and
            // reserve2.
            DataTable dt = Factory.GetSystemOption().GetSystemOptionByOptionId((int)Eoption.PERIOD);
            // The current time is truncated to the minute and placed on a fixed date so that only
            // time of day is compared.
            DateTime time = Convert.ToDateTime("1900-01-01 " + DateTime.Now.ToString("HH:mm") + ":00");
            string current = "";
            foreach (DataRow row in dt.Rows)
            {
                // Both bounds are inclusive. For example, reserve1 "11:00", reserve2 "14:00" and a
                // current time of 12:30 match. A later matching row overwrites an earlier one. A
                // period whose start is after its end never matches, and no match leaves "".
                if (time >= Convert.ToDateTime("1900-01-01 " + row["reserve1"].ToString() + ":00") && time <= Convert.ToDateTime("1900-01-01 " + row["reserve2"].ToString() + ":00"))
                {
                    current = row["optioncode"].ToString();
                }
            }
            return current;
        }

        #endregion

	}
}
