/*
 * Data access for dishes: builds SQL text against the menu table and its link tables (menuclass,
 * menustuff, menuoption) and runs it through the inherited SqlHelper calls DtQuery, ScalarQuery
 * and ExecNonQuery. Read methods return DataTables or single values. AddMenu and UpdateMenu take a
 * Model.Menu, write the main row and then rebuild the ingredient and attribute rows from its
 * comma-separated lists. Some ids are bound as SqlParameters and others are concatenated into the
 * text as numbers. Several methods call each other: GetMenuPriceById reads through
 * GetMenuById(short), and GetMenuRawStuffString reads through GetMenuRawStuff.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Data.SqlClient;
namespace SynoDex.DAL.Objects
{
    /// <summary>
    /// 菜谱
    /// </summary>
    public class Menu : SqlHelper
    {
        public Menu()
        {
        }
        /// <summary>
        /// 根据菜功能分类id查询该分类下的所有菜
        /// </summary>
        /// <param name="classid">菜功能分类id</param>
        /// <returns></returns>
        public DataTable GetMenuByClass(short classid)
        {
            // Lists active dishes that have an active menuclass link to the given class; the joins
            // to class and classmode only require those rows to exist. Featured dishes (Commend
            // descending) come first, then the per-class order kept in menuclass.
            string sql = " select a.id,a.menuname,a.unit,a.price from menu a,menuclass b,class c,classmode d where a.state = '1' and b.state = '1' and a.id = b.menuid "
                       + " and b.classid = c.id and c.classmodeid = d.id and b.classid = " + classid.ToString()
                       + " order by a.Commend desc,b.orderid ";                      
            return DtQuery(sql, null);
        }
        /// <summary>
        /// 根据菜功能分类类型id查询该分类类型下的所有菜
        /// </summary>
        /// <param name="classmodeid">菜功能分类类型id</param>
        /// <returns></returns>
        public DataTable GetMenuByClassMode(short classmodeid)
        {
            // Uses the same join as GetMenuByClass but filters on the class mode, so a dish linked
            // to two classes of that mode comes back once per link.
            string sql = " select a.id,a.menuname,a.unit,a.price from menu a,menuclass b,class c,classmode d where a.state = '1' and b.state = '1' and a.id = b.menuid "
                       + " and b.classid = c.id and c.classmodeid = d.id and d.id = " + classmodeid.ToString()
                       + " order by a.Commend desc,b.orderid  ";
            return DtQuery(sql, null);
        }
        /// <summary>
        /// 根据关键字模糊查询菜
        /// </summary>
        /// <param name="key">关键字</param>
        /// <returns></returns>
        public DataTable GetMenuByKey(string key)
        {
            // Matches when the key appears anywhere in the pinyin short name or the full name. A
            // null key becomes '', so the pattern is '%%' and every active dish with a non-null
            // shortname or menuname is returned.
            string sql = " select a.id,a.menuname,a.unit,a.price from menu a where a.state = '1' and (a.shortname like '%' + @key + '%'"
                       + " or menuname like '%' + @key + '%'"
                       + ") order by a.Commend desc ";
            return DtQuery(sql, new SqlParameter[] { new SqlParameter("@key", key ?? "") });
        }
        /// <summary>
        /// 根据菜的编码查询该菜的信息
        /// </summary>
        /// <param name="id">菜编码</param>
        /// <returns></returns>
        public DataTable GetMenuById(string id)
        {
            // Reads the v_menu view, unlike the Int16 overload, which reads the menu table
            // directly.
            string sql = " select * from v_menu where id = @id ";
            return DtQuery(sql, new SqlParameter[] { new SqlParameter("@id", id ?? "") });
        }
        /// <summary>
        /// 根据菜的编码查询菜的信息
        /// </summary>
        /// <param name="id">菜的编码</param>
        /// <returns></returns>
        public DataTable GetMenuById(Int16 id)
        {
            // GetMenuPriceById reads the price column from the first row of this result.
            string sql = " select * from menu where id = " + id.ToString();
            return DtQuery(sql, null);
        }
        /// <summary>
        /// 根据指定条件查询菜谱表
        /// </summary>
        /// <returns></returns>
        public DataTable GetMenu(params object[] values)
        {
            string condition = "";
            List<SqlParameter> param = new List<SqlParameter>();
            // Only the first argument is used; with no arguments, or with a null first argument,
            // all dishes are returned.
            if (values.Length>0 && values[0] !=null)
            {
                condition = " and a.id = @id";
                param.Add(new SqlParameter("@id", values[0].ToString()));
            }
            // Left joins keep dishes whose taste, printer or container code has no match. Each
            // systemoption join is limited to its own Eoption group, so the same code in different
            // groups does not mix. "where 1 = 1" lets the optional condition start with "and".
            string sql = " select a.*,b.optionname as tastename,c.optionname as printername,d.optionname as containername from menu a left join systemoption b on a.taste = b.optioncode and b.optionid  = " + ((int)Eoption.TASTE).ToString()
                       + " left join systemoption c on a.printto = c.optioncode and c.optionid = " + ((int)Eoption.PRINTER).ToString()
                       + " left join systemoption d on a.container = d.optioncode and d.optionid = " + ((int)Eoption.CONTAINER).ToString()
                       + " where 1 = 1 " + condition  + " order by orderid ";
            return DtQuery(sql, param.ToArray());
        }
        /// <summary>
        /// 查询菜里的所有菜
        /// </summary>
        public DataTable GetMenuAll()
        {
            string sql = " select * from menu order by orderid  ";
            return DtQuery(sql,null);
        }
        /// <summary>
        /// 根据菜的编码删除菜的信息
        /// </summary>
        /// <param name="id">菜的编码</param>
        /// <returns></returns>
        public bool DeleteMenuById(int id)
        {
            // Returns false on any exception and true otherwise; this deletes only from menu, not
            // from menustuff or menuoption.
            try
            {
                string sql = " delete from menu where id = " + id.ToString();
                ExecNonQuery(sql, null);
                return true;
            }
            catch (Exception er)
            {
                return false;
            }
        }
        /// <summary>
        /// 根据菜的编码查询大图像
        /// </summary>
        /// <param name="id">菜编码</param>
        /// <returns></returns>
        public byte[] GetImage(int id)
        {
            string sql = " select bigphoto from menu where id = " + id.ToString();
            DataTable dt = DtQuery(sql, null);
            // Returns null when there is no row or the column is DBNull; otherwise the stored
            // value is cast directly to byte[].
            if (dt != null && dt.Rows.Count > 0 && dt.Rows[0][0] != System.DBNull.Value)
            {
                return (byte[])dt.Rows[0][0];
            }
            return null;
        }
        /// <summary>
        /// 判断菜编码是否在菜表中存在
        /// </summary>
        /// <param name="id">菜编码</param>
        /// <returns></returns>
        public bool IsExistsMenuId(string id)
        {
            string sql = " select count(*) from menu where id = @id";
            // id must not be null, because id.ToString() is called on it; the count is parsed from
            // ScalarQuery's text form, so zero rows gives false.
            return (int.Parse(this.ScalarQuery(sql, new SqlParameter[] { new SqlParameter("@id", id.ToString()) }).ToString()) > 0);
        }
        /// <summary>
        /// 根据菜的编码查询大图像
        /// </summary>
        /// <param name="id">菜编码</param>
        /// <returns></returns>
        public byte[] GetImage(string id)
        {
            // Works like the int overload, but reads the v_menu view and binds the id as a
            // parameter, with null sent as ''.
            string sql = " select bigphoto from v_menu where id = @id ";
            DataTable dt = DtQuery(sql, new SqlParameter[] { new SqlParameter("@id", id ?? "") });
            if (dt != null && dt.Rows.Count > 0 && dt.Rows[0][0] != System.DBNull.Value)
            {
                return (byte[])dt.Rows[0][0];
            }
            return null;
        }
        /// <summary>
        /// 修改菜谱&菜谱原料表
        /// </summary>
        /// <param name="menu"></param>
        /// <returns></returns>
        public bool UpdateMenu(Model.Menu menu)
        {
            // Builds one batch that holds the update, the deletes of the old child rows and the
            // inserts of the new ones, and sends it in the single ExecNonQuery call at the end. An
            // exception while building, such as a null Stuffs, Assistant or Menuoption, therefore
            // returns false before anything is written.
            try
            {
                string sql = "";
                SqlParameter[] param;
                // Without a new big image, the photo columns are left out of the SET list so the
                // stored images stay. The array size in each branch, 13 or 15, matches the
                // placeholders in that branch's statement.
                if (menu.BigPhoto == null)
                {
                    sql = " update menu set menuname=@menuname,unit=@unit,price=@price,description=@description,orderid=@orderid,state=@state,taste=@taste,commend=@commend,promotion=@promotion,printto=@printto,shortname=@shortname,container=@container,staple=@staple "
                                + " where id = " + menu.Id.ToString();
                    param = new SqlParameter[13];

                }
                else
                {
                    sql = " update menu set menuname=@menuname,unit=@unit,price=@price,description=@description,orderid=@orderid,state=@state,taste=@taste,commend=@commend,promotion=@promotion,printto=@printto,shortname=@shortname,container=@container,staple=@staple,bigphoto=@bigphoto,smallphoto=@smallphoto "
                                + " where id = " + menu.Id.ToString();
                    param = new SqlParameter[15];
                }
                param[0] = new SqlParameter("@menuname", SqlDbType.VarChar);
                param[0].Value = menu.Menuname;
                param[1] = new SqlParameter("@unit", SqlDbType.VarChar);
                param[1].Value = menu.Unit;
                param[2] = new SqlParameter("@price", SqlDbType.Money);
                param[2].Value = menu.Price;
                param[3] = new SqlParameter("@description", SqlDbType.VarChar);
                param[3].Value = menu.Description;
                param[4] = new SqlParameter("@orderid", SqlDbType.Int);
                param[4].Value = menu.Orderid;
                param[5] = new SqlParameter("@state", SqlDbType.VarChar);
                param[5].Value = menu.State;
                param[6] = new SqlParameter("@taste", SqlDbType.VarChar);
                param[6].Value = menu.Taste;
                param[7] = new SqlParameter("@commend", SqlDbType.VarChar);
                param[7].Value = menu.Commend;
                param[8] = new SqlParameter("@promotion", SqlDbType.VarChar);
                param[8].Value = menu.Promotion;
                param[9] = new SqlParameter("@printto", SqlDbType.VarChar);
                param[9].Value = menu.PrintTo;
                param[10] = new SqlParameter("@shortname", SqlDbType.VarChar);
                param[10].Value = menu.ShortName;
                param[11] = new SqlParameter("@container", SqlDbType.VarChar);
                param[11].Value =menu.Container;
                param[12] = new SqlParameter("@staple", SqlDbType.VarChar);
                param[12].Value = menu.Staple;
                // Fills the last two slots, which exist only in the 15-slot case.
                if (menu.BigPhoto != null)
                {
                     param[13] = new SqlParameter("@bigphoto", SqlDbType.VarBinary);
                     param[13].Value = menu.BigPhoto;
                     param[14] = new SqlParameter("@smallphoto", SqlDbType.VarBinary);
                     param[14].Value = menu.SmallPhoto;
                   
                }
                // Removes the old ingredient and attribute rows first, so the inserts below
                // replace them instead of adding to them.
                sql += " delete from menustuff where menuid = " + menu.Id.ToString()+" ";
                sql += " delete from menuoption where menuid = " + menu.Id.ToString() + " ";
                //主料
                string[] s;
                string stuffs = menu.Stuffs;
                // Empty entries are dropped, so "12,,15," gives two rows. Single quotes are
                // doubled before each value is wrapped in quotes.
                s = stuffs.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if(s.Length > 0)
                foreach (string ss in s)
                {
                    // type 0 marks a main ingredient.
                    sql += " insert into menustuff(menuid,type,rawmaterialid,state) values("
                                + menu.Id.ToString() + ",0,'" + ss.Replace("'", "''") + "','1') ";
                }
                //辅料
                string assistant = menu.Assistant;
                s = assistant.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if(s.Length > 0)
                foreach (string ss in s)
                {
                    // type 1 marks an auxiliary ingredient; GetMenuRawStuff filters on this
                    // column.
                    sql += " insert into menustuff(menuid,type,rawmaterialid,state) values("
                                + menu.Id.ToString() + ",1,'" + ss.Replace("'", "''") + "','1') ";
                }
                //菜属性
                string menuoption = menu.Menuoption;
                s = menuoption.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (s.Length > 0)
                    foreach (string ss in s)
                    {
                        sql += " insert into menuoption(menuid,optionid,state) values("
                                    + menu.Id.ToString() + ",'" + ss.Replace("'", "''") + "','1') ";
                    }
                // param only covers the update statement; the deletes and inserts carry literal
                // values.
                this.ExecNonQuery(sql,param);
                return true;
            }
            catch(Exception er)
            {
                return false;
            }
        }
        /// <summary>
        /// 查询菜谱所需原料的分类树
        /// </summary>
        /// <returns></returns>
        public DataTable GetStuffTree()
        {
            // Returns a tree as a flat list. The first part gives the active ingredient classes
            // under the class mode stored in setting 'StuffClassMode', with parent ''. The second
            // part gives their active products, with parent set to the class id. Sorting by parent
            // puts the '' roots first, and each group is in orderid order.
            string sql = " select * from (  select '' as parent,a.id as optioncode,a.classname as optionname,a.orderid from class a,setting b where a.classmodeid = b.setting "
                        + " and b.identifier = 'StuffClassMode' and a.state = '1'  "
                        + " union all "
                        + " select a.classid as parent,a.code as optioncode,a.productname as optionname,a.orderid from product a,class b,setting c where a.classid = b.id and b.classmodeid = c.setting "
                        + " and c.identifier = 'StuffClassMode' and a.state = '1' ) a order by parent,orderid ";
            return DtQuery(sql, new SqlParameter[] { });
        }
        /// <summary>
        /// 根据指定条件查询菜谱原料
        /// </summary>
        /// <param name="id"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public DataTable GetMenuRawStuff(int id,string type)
        {
            // type selects main ("0") or auxiliary ("1") rows, as written by AddMenu and
            // UpdateMenu. Rows come back in menustuff id order, and only rows whose material code
            // exists in product appear.
            string sql = " select c.code as optioncode,c.productname as optionname from menu a,menustuff b ,product c where "
                       + " a.id = b.menuid and b.rawmaterialid = c.code "
                       + "  and b.type = @type and a.id = " + id.ToString() + " order by b.id  ";
            return DtQuery(sql, new SqlParameter[] { new SqlParameter("@type", type ?? "") });
        }
        /// <summary>
        /// 根据菜谱编码查询主料，用“ ”隔开，供打印用。
        /// </summary>
        /// <param name="id"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public string GetMenuRawStuffString(int id, string type)
        {
            // Joins the names with single spaces: names beef and onion give "beef onion", and no
            // rows give "".
            DataTable dt = this.GetMenuRawStuff(id, type);
            string rs = "";
            foreach (DataRow dr in dt.Rows)
            {
                rs += (rs == "" ? "" : " ") + dr["optionname"].ToString();
            }
            return rs;

        }
        /// <summary>
        /// 根据指定条件查询菜谱属性
        /// </summary>
        public DataTable GetMenuOption(int id)
        {
            // Keeps only systemoption rows in the Eoption.OPTION group, so attribute codes resolve
            // to their names.
            string sql = " select c.optioncode,c.optionname from menu a,MenuOption b ,systemoption c where "
                       + " a.id = b.menuid and b.optionid = c.optioncode and c.optionid = '" + ((int)Eoption.OPTION).ToString() + "'  and a.id = " + id.ToString()
                       + " order by b.id ";
            return DtQuery(sql, new SqlParameter[] { });
        }
        /// <summary>
        /// 查找和id中主料相关相似的菜谱编码字符串
        /// </summary>
        /// <param name="id"></param>
        /// <param name="menuNumber"></param>
        /// <returns></returns>
        public string[] GetRelationMenuById(int id, int menuNumber)
        {
            // Slots the query does not fill stay null, so callers always get menuNumber entries,
            // even when fewer related dishes exist.
            string [] menus = new string[menuNumber];
            //参数0菜谱id,参数1取几个菜谱
            //查询菜谱中所含的主料
            string sql = "  select rawmaterialid,b.classid as reserve1 from menustuff a,product b where  a.menuid = " + id.ToString() + " and a.rawmaterialid = b.code and a.type = '0'   ";
            DataTable dt = DtQuery(sql, new SqlParameter[] { });
            string stuff = "";
            string stuffClass = "";
            // Without main ingredients there is nothing to compare, so null is returned instead of
            // the array.
            if (dt.Rows.Count == 0) return null;
            foreach (DataRow dr in dt.Rows)
            {
                // Builds two OR lists from this dish's main ingredients: one matches the same
                // material codes, the other matches the same product classes.
                stuff += (stuff != "" ? " or " : "") + " stuffid = '" + dr["rawmaterialid"].ToString().Replace("'", "''") + "' ";
                stuffClass += (stuffClass != "" ? " or " : "") + " classid = '" + dr["reserve1"].ToString().Replace("'", "''") + "' ";
            }
            // Ranks every main-ingredient row of the other dishes by sorder (0 when it uses one of
            // this dish's materials), then corder (0 when its material is in one of the same
            // classes), then class order and product order. Each dish keeps its best-ranked row,
            // and the top menuNumber dishes are returned. For example, a dish that shares a
            // material ranks before one that shares only a class, and that one ranks before an
            // unrelated dish.
            sql = "  select top " + menuNumber.ToString() + " menuid from (  select row_number() over(order by b.sorder,b.corder,b.corderid,b.sorderid  ) as indexid,* from menustuff a,   "
                + " (   select stuffid,classid,case when " + stuff + " then 0 else 1 end as sorder,  case when " + stuffClass + " then 0 else 1 end as corder, corderid,sorderid"
                + "  from (   select b.code as stuffid,b.classid as classid,c.orderid as corderid,b.orderid as sorderid  "
                + " from product b,class c,setting d where b.classid = c.id and c.classmodeid = d.setting and d.identifier = 'StuffClassMode' ) b   ) b where a.type = '0' and a.rawmaterialid = b.stuffid   ) a where a.menuid <> " + id.ToString()
                + " group by a.menuid order by min(indexid)    ";
            dt = DtQuery(sql, new SqlParameter[] { });
            int j = 0;
            foreach (DataRow dr in dt.Rows)
            {
                // The top clause limits the rows to menuNumber, so j stays within the array.
                menus[j] = dr[0].ToString();
                j++;
            }
            return menus;
        }
        /// <summary>
        /// 根据菜谱编码查询菜的价格
        /// </summary>
        /// <param name="menuid">菜谱编码</param>
        /// <returns></returns>
        public decimal GetMenuPriceById(short menuid)
        {
            // Uses the Int16 overload, which reads the menu table; 0 is returned when the id has
            // no row.
            DataTable dt = GetMenuById(menuid);
            if (dt.Rows.Count > 0)
            {
                return decimal.Parse(dt.Rows[0]["price"].ToString());
            }
            return 0;
        }
        /// <summary>
        /// 根据菜分类类型ID和菜编码查询菜分类ID
        /// </summary>
        /// <param name="classmodeid">菜分类类型ID</param>
        /// <param name="menuid">菜编码</param>
        /// <returns></returns>
        public int GetClassidByModeidAndMenuid(int classmodeid, int menuid)
        {
            string sql = " select b.classid from class a,menuclass b where a.classmodeid = " + classmodeid.ToString()
                        +" and a.id =  b.classid and b.menuid = " + menuid.ToString() +"  ";
            DataTable dt = DtQuery(sql, new SqlParameter[] { });
            if (dt.Rows.Count > 0)
            {
                // Parses through double and then truncates, so "7" gives 7. Only the first
                // matching row is used, and 0 means no link was found.
                return (int)double.Parse(dt.Rows[0][0].ToString());
            }
            return 0;
        }
        /// <summary>
        /// 判断该编码是否不在菜表中（属于酒类）
        /// </summary>
        /// <param name="menuId">菜编码</param>
        /// <returns></returns>
        public bool IsAlcohol(string menuId)
        {
            string sql = " select count(*) from menu where id = @id";
            // True only when the id is absent from the menu table; null is sent as ''.
            return int.Parse(ScalarQuery(sql, new SqlParameter[] { new SqlParameter("@id", menuId ?? "") }).ToString()) == 0;
        }
        /// <summary>
        /// 查询明厨设备的菜分类
        /// </summary>
        /// <returns></returns>
        public DataTable GetDeviceClass()
        {
            // classdevice.classid can refer to either a class mode or a class, so the names come
            // from a union of both tables.
            string sql = " select a.classid,b.name from classdevice a, "
                         +" (  select id,modename as name from classmode "
                         +" union all "
                         +" select id,classname as name from class "
                         +" ) b where a.classid = b.id and a.state = '1' order by a.orderid ";
            return DtQuery(sql, new SqlParameter[] { });
        }
        /// <summary>
        /// 根据明厨设备分类查询菜
        /// </summary>
        /// <param name="classId">明厨设备分类ID</param>
        public DataTable GetDeviceMenuByClassId(int classId)
        {
            string sql = "";
            // Ids above 10000 are treated as class mode ids and served from the product table,
            // limited to products whose isShowPad is '01'.
            if (classId > 10000)
            {
                sql = " select a.code as id,a.productname as menuname,a.unit, "
                    +" 	a.price from product a,class b where b.classmodeid = " + classId.ToString() + "  " 
                    +" and a.classid = b.id and a.isShowPad = '01' order by a.orderid  ";
                
            }
            else           
            {
                // Classes whose attribute is '03' list the best sellers by consumecount instead of
                // their own linked dishes.
                if (this.isSortBySale(classId))//是否按销售排序
                {
                    string number = "12";
                    sql = " select setting from setting where identifier = 'SaleTopNumber' ";
                    // The row count comes from setting 'SaleTopNumber'; "12" is used only when
                    // ScalarQuery returns null.
                    number =(ScalarQuery(sql, new SqlParameter[] { }) ?? number).ToString();
                    sql = " select top "+number+" a.id,a.menuname,a.unit,a.price from " 
                        +"  menu a where state = '1' order by consumecount desc ";
                }
                else
                {
                    sql = " select a.id,a.menuname,a.unit,a.price from menu a,menuclass b where " 
                        +" a.id = b.menuid and a.state = '1' and b.state = '1' and b.classid = '" + classId.ToString() + "' order by b.orderid ";
                }
            }
            return DtQuery(sql, new SqlParameter[] { });
        }
        /// <summary>
        /// 是否按销售排序取菜
        /// </summary>
        /// <param name="classId">分类ID</param>
        /// <returns></returns>
        public bool isSortBySale(int classId)
        {
            string sql = " select attribute from class where id = " + classId.ToString();
            DataTable dt = DtQuery(sql, new SqlParameter[] { });
            // Checks only the first row's attribute; a class id with no row gives false.
            if (dt != null && dt.Rows.Count > 0 && dt.Rows[0][0].ToString() == "03")
            { return true; }
            return false;
        }
        /// <summary>
        /// 添加菜谱&菜谱原料表
        /// </summary>
        /// <param name="menu"></param>
        /// <returns></returns>
        public bool AddMenu(Model.Menu menu)
        {
            try
            {
                // The id column is not listed, so the database assigns it.
                string sql = " insert into menu(menuname,unit,price,description,markettime,orderid,state,taste,imagename,commend,promotion,printto,bigphoto,smallphoto,shortname,container,staple) values(@menuname,@unit,@price,@description,@markettime,@orderid,@state,@taste,@imagename,@commend,@promotion,@printto,@bigphoto,@smallphoto,@shortname,@container,@staple) ";
                SqlParameter[] param = new SqlParameter[17];
                param[0] = new SqlParameter("@menuname", SqlDbType.VarChar);
                param[0].Value = menu.Menuname;
                param[1] = new SqlParameter("@unit", SqlDbType.VarChar);
                param[1].Value = menu.Unit;
                param[2] = new SqlParameter("@price", SqlDbType.Money);
                param[2].Value = menu.Price;
                param[3] = new SqlParameter("@description", SqlDbType.VarChar);
                param[3].Value = menu.Description;
                param[4] = new SqlParameter("@markettime", SqlDbType.DateTime);
                // The market time is always set to the current time; menu.Markettime is not read.
                param[4].Value = DateTime.Now;
                param[5] = new SqlParameter("@orderid", SqlDbType.Int);
                param[5].Value = menu.Orderid;
                param[6] = new SqlParameter("@state", SqlDbType.VarChar);
                param[6].Value = menu.State;
                param[7] = new SqlParameter("@taste", SqlDbType.VarChar);
                param[7].Value = menu.Taste;
                param[8] = new SqlParameter("@imagename", SqlDbType.VarChar);
                param[8].Value = menu.Imagename;
                param[9] = new SqlParameter("@commend", SqlDbType.VarChar);
                param[9].Value = menu.Commend;
                param[10] = new SqlParameter("@promotion", SqlDbType.VarChar);
                param[10].Value = menu.Promotion;
                param[11] = new SqlParameter("@printto", SqlDbType.VarChar);
                param[11].Value = menu.PrintTo;
                param[12] = new SqlParameter("@bigphoto", SqlDbType.VarBinary);
                // A null image is stored as DBNull.
                param[12].Value = (object)menu.BigPhoto ?? DBNull.Value;
                param[13] = new SqlParameter("@smallphoto", SqlDbType.VarBinary);
                param[13].Value = (object)menu.SmallPhoto ?? DBNull.Value;
                param[14] = new SqlParameter("@shortname", SqlDbType.VarChar);
                param[14].Value = menu.ShortName;
                param[15] = new SqlParameter("@container", SqlDbType.VarChar);
                param[15].Value = menu.Container;
                param[16] = new SqlParameter("@staple", SqlDbType.VarChar);
                param[16].Value = menu.Staple;
                // SET NOCOUNT ON keeps the insert's row count out of the results. SELECT
                // @@IDENTITY returns the new id as the scalar value, and the child rows below need
                // that id.
                sql = "SET NOCOUNT ON;" + sql + ";SELECT @@IDENTITY";
                string id = this.ScalarQuery(sql, param).ToString();//取得该菜的菜编码
                //添加菜原料
                //主料
                string[] s;
                string stuffs = menu.Stuffs;
                s = stuffs.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                // The child rows go in a second batch, after the menu row has been inserted. An
                // exception here, such as a null Stuffs, returns false while the new menu row
                // stays in the table.
                sql = "";
                if (s.Length > 0)
                    foreach (string ss in s)
                    {
                        sql += " insert into menustuff(menuid,type,rawmaterialid,state) values("
                                    + id + ",0,'" + ss.Replace("'", "''") + "','1') ";
                    }
                //辅料
                string assistant = menu.Assistant;
                s = assistant.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (s.Length > 0)
                 foreach (string ss in s)
                    {
                        sql += " insert into menustuff(menuid,type,rawmaterialid,state) values("
                                    + id + ",1,'" + ss.Replace("'", "''") + "','1') ";
                    }
                //菜属性
                string menuoption = menu.Menuoption;
                s = menuoption.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (s.Length > 0)
                    foreach (string ss in s)
                    {
                        sql += " insert into menuoption(menuid,optionid,state) values("
                                    + id + ",'" + ss.Replace("'", "''") + "','1') ";
                    }


                               
                // Runs even when all three lists are empty, in which case sql is ''.
                this.ExecNonQuery(sql, new SqlParameter[] { });
                return true;//添加菜原料成功
            }
            catch (Exception er)
            { 
                return false;        
            }
        }
    }
}
