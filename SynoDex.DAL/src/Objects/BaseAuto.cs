/*
 * Builds and runs SQL for one business table from a description of its fields. The description
 * lives in the userinterface and tables rows: value type, sub-table link, defaults, check
 * procedures and visibility flags. The GetUserInterface…ByOptionId lookups load that description,
 * and AddData, UpdateData, GetData and CheckDelete use it to build statement text plus
 * SqlParameter lists, which run through the inherited DtQuery, ScalarQuery and ExecNonQuery.
 * Multi-valued tree-select fields are stored as rows of a separate sub-table, written in a second
 * batch after the main row. Dynamic checks and hooks are found by reflection in a side-by-side
 * assembly, while server checks are stored procedures that pass only when they return 1.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlClient;
using System.IO;

namespace SynoDex.DAL.Objects
{
	/// <summary>
	/// 自动化类
	/// </summary>
	public class BaseAuto:SqlHelper
	{
		/// <summary>
		/// Target table spliced into most generated statements. It stays "" with the parameterless
		/// constructor, so any method that reads it needs the table-name constructor.
		/// </summary>
		private string _tableName = "";

		/// <summary>
		/// Leaves the table name empty, which fits only the calls that take an id or table name
		/// explicitly, such as GetUserInterfaceById or GetTableNameById.
		/// </summary>
		public BaseAuto()
		{ }

		public BaseAuto(string tablename)
		{
			this._tableName = tablename;
		}
		/// <summary>
		/// 获取用户界面表内信息
		/// </summary>
		/// <returns>有用户界面表内信息则返回DataTable，无则返回null</returns>
		public DataTable GetUserInterfaceById(int id)
		{
			// Reads one complete field-description row by its primary key, independent of the
			// table name this instance was built with.
			string strSql=" select a.* from userinterface a where id = "+id.ToString();
			return this.DtQuery(strSql,null);
		}

		/// <summary>
		/// 获取BillConstructitem表内信息
		/// </summary>
		/// <returns>有BillConstructitem表内信息则返回DataTable，无则返回null</returns>
		public DataTable GetBillConstructitemById(int id)
		{
			// Same single-row read as GetUserInterfaceById, against billconstructitem.
			string strSql=" select a.* from billconstructitem a where id = "+id.ToString();
			return this.DtQuery(strSql,null);
		}

		/// <summary>
		/// 根据参数获取用户界面表内信息
		/// </summary>
		/// <returns>有用户界面表内信息则返回DataTable，无则返回null</returns>
		public DataTable GetUserInterfaceByOptionId(params object[] argument)
		{
			string strwhere="";
			// The option filter is added only when a first argument exists, is not null and its
			// text is not "-1". For example, argument 12 yields " and optionid = 12 ", while no
			// argument or -1 returns the fields of every option for the table.
			if(argument.Length>0&&argument[0]!=null&&argument[0].ToString()!="-1")
			{
				strwhere=" and optionid = "+argument[0].ToString()+" ";
			}
			// Joins each field description to its table row by tableid and keeps active (state
			// '1') fields that are not hidden, in orderid order. AddData and CheckDelete use this
			// as their full field list.
			string strSql=
				" select a.* from userinterface a,tables b where a.tableid = b.id and b.tablename = '"+
				this._tableName+"' and state = '1' and tablename = '"+this._tableName+
				"' and ishidden <> '1' "+strwhere + " order by orderid " ;
			return this.DtQuery(strSql,null);
		}

		/// <summary>
		/// 获取自定义sql语句返回的结果集，一般用于查询系统选项使用
		/// </summary>
		/// <returns>有符合条件的结果集则返回DataTable，无则返回null</returns>
		public DataTable GetDataFromSql(string sql)
		{
			// The caller's SQL runs exactly as given with an empty parameter array, so the text
			// must be a complete statement.
			return this.DtQuery(sql,new SqlParameter[]{});
		}

		/// <summary>
		/// 根据参数获取用户界面表内允许编辑的信息
		/// </summary>
		/// <returns>有用户界面表内信息则返回DataTable，无则返回null</returns>
		public DataTable GetUserInterfaceEditByOptionId(params object[] argument)
		{
			string strwhere="";
			if(argument.Length>0&&argument[0]!=null&&argument[0].ToString()!="-1")
			{
				strwhere=" and optionid = "+argument[0].ToString()+" ";
			}
			// Same as GetUserInterfaceByOptionId plus isCanModify = '1', so only editable visible
			// fields are returned.
			string strSql=
				" select a.* from userinterface a,tables b where a.tableid = b.id and b.tablename = '"+
				this._tableName+"' and state = '1' and tablename = '"+this._tableName+
				"' and ishidden <> '1' and isCanModify = '1' "+strwhere+
				" order by orderid " ;
			return this.DtQuery(strSql,null);
		}

		/// <summary>
		/// 根据参数获取用户界面表内可以做为查询条件的信息
		/// </summary>
		/// <returns>有用户界面表内信息则返回DataTable，无则返回null</returns>
		public DataTable GetUserInterfaceQueryByOptionId(params object[] argument)
		{
			string strwhere="";
			if(argument.Length>0&&argument[0]!=null&&argument[0].ToString()!="-1")
			{
				strwhere=" and optionid = "+argument[0].ToString()+" ";
			}
			// Unlike the other lookups there is no state or ishidden test here: any field flagged
			// isquery counts as a search field, even an inactive or hidden one.
			string strSql=
				" select a.* from userinterface a,tables b where a.tableid = b.id and b.tablename = '"+
				this._tableName+"' and tablename = '"+this._tableName+
				"' and isquery = '1' "+strwhere+
				" order by orderid " ;
			return this.DtQuery(strSql,null);
		}

		/// <summary>
		/// 根据参数获取用户界面表内允许修改的信息
		/// </summary>
		/// <returns>有用户界面表内信息则返回DataTable，无则返回null</returns>
		public DataTable GetUserInterfaceModifyByOptionId(params object[] argument)
		{
			string strwhere="";
			if(argument.Length>0&&argument[0]!=null&&argument[0].ToString()!="-1")
			{
				strwhere=" and optionid = "+argument[0].ToString()+" ";
			}
			// UpdateData takes its field list from here, so a field lacking either ismodify or
			// iscanmodify is never written by an update. Hidden fields are not excluded.
			string strSql=
				" select a.* from userinterface a,tables b where a.tableid = b.id and b.tablename = '"+
				this._tableName+"' and state = '1' and tablename = '"+this._tableName+
				"' and ismodify = '1' and iscanmodify = '1' "+strwhere+
				" order by orderid " ;
			return this.DtQuery(strSql,null);
		}

		/// <summary>
		/// 根据参数获取用户界面表内需要隐藏的信息
		/// </summary>
		/// <returns>有用户界面表内信息则返回DataTable，无则返回null</returns>
		public DataTable GetUserInterfaceHiddenByOptionId(params object[] argument)
		{
			string strwhere="";
			if(argument.Length>0&&argument[0]!=null&&argument[0].ToString()!="-1")
			{
				strwhere=" and optionid = "+argument[0].ToString()+" ";
			}
			// Returns only hidden active fields; AddData appends these columns after the visible
			// ones and fills them from auto procedures, defaults, SQL or posted values.
			string strSql=
				" select a.* from userinterface a,tables b where a.tableid = b.id and b.tablename = '"+
				this._tableName+"' and state = '1' and tablename = '"+this._tableName+
				"' and ishidden = '1' "+strwhere + " order by orderid " ;
			return this.DtQuery(strSql,null);
		}

		/// <summary>
		/// 获取自定义表内的结果
		/// </summary>
		/// <returns>有信息则返回DataTable，无则返回null</returns>
		public DataTable GetCustomResult(string tableName,string conditionString, string orderbyString)
		{
			// The table is queried without an alias, so the [__alias__] marker is removed: " and
			// [__alias__]state = '1'" becomes " and state = '1'". conditionString follows "where 1
			// = 1", so it must start with an operator, and a non-empty orderbyString must carry
			// its own "order by".
			conditionString = conditionString.Replace("[__alias__]","");
			string strSql=" select * from "+tableName+" where 1 = 1 "+conditionString+" "+orderbyString;
			return this.DtQuery(strSql,new SqlParameter[]{});
		}

		/// <summary>
		/// 获取系统选项表内的结果
		/// </summary>
		/// <returns>有信息则返回DataTable，无则返回null</returns>
		public DataTable GetSystemOptionByOptionId(int optionId)
		{
			// Active system options of one option id in orderid order; the int argument is spliced
			// in as a number.
			string strSql=" select * from systemoption where optionid = "+optionId.ToString()+" and state = '1' order by orderid ";
			return this.DtQuery(strSql,new SqlParameter[]{});
		}

		/// <summary>
		/// 获取自定义表内的结果
		/// </summary>
		/// <returns>有信息则返回文本，无则返回空</returns>
		public string GetCustomText(string tableName,string textField,string valueField, string v,string conditionString)
		{
			string retValue="";
			conditionString = conditionString.Replace("[__alias__]","");
			// Only the lookup value travels as the @value parameter, with null turned into "".
			// Table, field names and the extra condition are spliced in as text, with [__alias__]
			// removed as in GetCustomResult.
			string strSql=" select "+textField+" from "+tableName+" where 1 = 1 and "+valueField+" = @value "+conditionString+" ";
			DataTable dt = this.DtQuery(strSql,new SqlParameter[]{new SqlParameter("@value",v==null?"":v)});
			// Only the first column of the first row, the text field, is returned; no match or a
			// null table gives "".
			if(dt!=null && dt.Rows.Count>0)
			{
				retValue=dt.Rows[0][0].ToString();
			}

			return retValue;
		}

		/// <summary>
		/// 获取自定义表内的字表结果
		/// </summary>
		/// <returns>有信息则返回DataTable，无则返回null</returns>
		public DataTable GetSubResult(int id,string textField,string valueField,string tableName,string conditionString,string subTable,string subTableKey,string subTableValue)
		{
			// The short overload passes empty default names, so the extra sub-table filter loop is
			// skipped even though subDefaultQuery is "1".
			return GetSubResult( id,textField,valueField,tableName, conditionString,subTable,subTableKey,subTableValue,"","","1");
		}
		/// <summary>
		/// 获取自定义表内的字表结果（增加自定义小条件）
		/// </summary>
		/// <returns>有信息则返回DataTable，无则返回null</returns>
		public DataTable GetSubResult(int id,string textField,string valueField,string tableName,
			string conditionString,string subTable,string subTableKey,string subTableValue,
			string subDefaultFieldName,string subDefaultFieldValue,string subDefaultQuery)
		{
			// The relation table is aliased a here, so [__alias__] becomes "a." and condition
			// columns resolve against it.
			conditionString = conditionString.Replace("[__alias__]","a.");
			// Selects the value column and then the text column, so in each result row column 0 is
			// the value and column 1 the text; the two Get…Value readers below index rows by that
			// order. conditionString is appended directly after the id, so it must begin with a
			// space and an operator.
			string strSql=" select a."+valueField+",a."+textField+" from "+tableName+" a,"+subTable+" b where a."+valueField+"=b."+subTableValue+" and b."+subTableKey+"="+id+conditionString ;
			// Extra equality filters on the sub-table apply unless subDefaultQuery is "0". Names
			// and values are comma lists paired by index: "type,kind" with "1,A" adds " and b.type
			// = '1'  and b.kind = 'A' ". The value list therefore needs at least as many entries
			// as the name list.
			if(subDefaultQuery != "0" && subDefaultFieldName!="")
			{
				string [] s1 = subDefaultFieldName.Split(',');
				string [] s2 = subDefaultFieldValue.Split(',');
				for(int i = 0;i<s1.Length;i++)
				{
					strSql = strSql + " and b."+s1[i]+" = '"+s2[i]+"' ";
				}
			}

			// Rows come back in sub-table row id order, which fixes the order of the joined string
			// built by the callers.
			strSql=strSql+" order by b.id ";
			
			return this.DtQuery(strSql,new SqlParameter[]{});
		}
		/// <summary>
		/// 通过自定义表链接取得相应字段的值
		/// </summary>
		/// <returns>有信息则返回结果，无则返回空</returns>
		public string GetSubResultTextOrValue(int userinterfaceId,int keyId,short type)
		{
			// Reads the field's full description to learn its relation table, sub-table and
			// filters; an unknown id leaves the result "".
			string strSql=" select * from userinterface where id = "+userinterfaceId.ToString();
			DataTable dt = this.DtQuery(strSql,new SqlParameter[]{});
			string retValue="";
			if(dt!=null && dt.Rows.Count>0)
			{
				string subDefaultFieldName="";
				string subDefaultFieldValue="";
				string subDefaultQuery="";
				// The three default-filter columns may be NULL and fall back to "". GetSubResult
				// treats an empty name list as no extra filter.
				if(	dt.Rows[0]["subDefaultFieldName"]!=DBNull.Value )
				{
					subDefaultFieldName = dt.Rows[0]["subDefaultFieldName"].ToString();
				}
				if( dt.Rows[0]["subDefaultFieldValue"] != DBNull.Value )
				{
					subDefaultFieldValue = dt.Rows[0]["subDefaultFieldValue"].ToString();
				}
				if(dt.Rows[0]["subDefaultQuery"]!= DBNull.Value)
				{
					subDefaultQuery = dt.Rows[0]["subDefaultQuery"].ToString();
				}
				// The remaining description columns are read without NULL checks, so ToString on
				// DBNull supplies "" for any that are NULL.
				DataTable resultDt=this.GetSubResult(keyId,dt.Rows[0]["textField"].ToString(),dt.Rows[0]["valueField"].ToString(),
					dt.Rows[0]["RelationTable"].ToString(),dt.Rows[0]["conditionString"].ToString(),
					dt.Rows[0]["subtable"].ToString(),dt.Rows[0]["subtablekey"].ToString(),dt.Rows[0]["subtablevalue"].ToString(),
					subDefaultFieldName,subDefaultFieldValue,subDefaultQuery);

				foreach(DataRow childRow in resultDt.Rows)
				{
					// type selects column 0 (value) or 1 (text) of each linked row. Values are
					// bracketed and comma-joined, so ids 3 and 7 give "[3],[7]", the same shape
					// AddData and UpdateData later split on commas and strip of brackets. Texts
					// are joined plainly, for example "Red,Blue".
					if(type == 0)
					{
						retValue=retValue+(retValue!=""?",":"")+"["+childRow[type].ToString()+"]";
					}
					else
					{
						retValue=retValue+(retValue!=""?",":"")+childRow[type].ToString();
					}
				}
			}

			return retValue;
		}

		/// <summary>
		/// Repeats GetSubResultTextOrValue step for step: same description lookup, same
		/// GetSubResult call and same joining by type.
		/// </summary>
		public string GetUserinterfaceValue(int userinterfaceId,int keyId,short type)
		{
			string strSql=" select * from userinterface where id = "+userinterfaceId.ToString();
			DataTable dt = this.DtQuery(strSql,new SqlParameter[]{});
			string retValue="";
			if(dt!=null && dt.Rows.Count>0)
			{
				string subDefaultFieldName="";
				string subDefaultFieldValue="";
				string subDefaultQuery="";
				if(	dt.Rows[0]["subDefaultFieldName"]!=DBNull.Value )
				{
					subDefaultFieldName = dt.Rows[0]["subDefaultFieldName"].ToString();
				}
				if( dt.Rows[0]["subDefaultFieldValue"] != DBNull.Value )
				{
					subDefaultFieldValue = dt.Rows[0]["subDefaultFieldValue"].ToString();
				}
				if(dt.Rows[0]["subDefaultQuery"]!= DBNull.Value)
				{
					subDefaultQuery = dt.Rows[0]["subDefaultQuery"].ToString();
				}
				DataTable resultDt=this.GetSubResult(keyId,dt.Rows[0]["textField"].ToString(),dt.Rows[0]["valueField"].ToString(),
					dt.Rows[0]["RelationTable"].ToString(),dt.Rows[0]["conditionString"].ToString(),
					dt.Rows[0]["subtable"].ToString(),dt.Rows[0]["subtablekey"].ToString(),dt.Rows[0]["subtablevalue"].ToString(),
					subDefaultFieldName,subDefaultFieldValue,subDefaultQuery);

				foreach(DataRow childRow in resultDt.Rows)
				{
					// As above, type 0 yields bracketed values like "[3],[7]" and type 1 yields
					// plain texts.
					if(type == 0)
					{
						retValue=retValue+(retValue!=""?",":"")+"["+childRow[type].ToString()+"]";
					}
					else
					{
						retValue=retValue+(retValue!=""?",":"")+childRow[type].ToString();
					}
				}
			}

			return retValue;
		}
			
		/// <summary>
		/// 更新数据
		/// </summary>
		/// <param name="id"></param>
		/// <param name="hb">hashtable</param>
		/// <param name="errorMsg">错误消息</param>
		/// <returns></returns>
		public bool UpdateData(int id,Hashtable hb,out string errorMsg,params object[] argument)
		{
			// The out message is assigned first so that every return path, including the early
			// validation failures, leaves it set.
			errorMsg="";
			try
			{
				// "-1" or a missing argument means no option. Non-numeric text makes int.Parse
				// throw, which the catch below turns into errorMsg.
				int optionId=-1;
				if(argument.Length>0&&argument[0]!=null&&argument[0].ToString()!="-1")
				{
					optionId = int.Parse(argument[0].ToString());
				}
				// Only active fields that are both modifiable and editable are considered, scoped
				// by the same option id.
				DataTable dt = this.GetUserInterfaceModifyByOptionId(optionId);

				// Four collections are filled while walking the fields. strFieldValues holds the
				// SET list, strSqlList the sub-table statements for a second batch, valueParms the
				// scalar and auto-procedure parameters, and binaryParmNames the byte[] fields that
				// are bound at the end.
				string strSql=" update "+this._tableName+" set ";
				string strFieldValues = "";
				ArrayList strSqlList = new ArrayList();
				ArrayList binaryParmNames = new ArrayList();
				ArrayList valueParms = new ArrayList();
				ArrayList subParms = new ArrayList();
				foreach(DataRow row in dt.Rows)
				{
					bool bWrite = true;
					if(row["isModify"].ToString()=="1")
					{
						string _valueType=row["valueType"].ToString();
						string  _fieldName=row["fieldname"].ToString().ToLower();
						string _treeSelect = row["TreeSelect"].ToString();
						string _inputType = row["InputType"].ToString();
						string _inputTypeAttribute = row["InputTypeAttribute"].ToString();
						string _fieldValuesForCommand="";

						string dynamicCheckFunction = row["CheckFunctionDynamic"].ToString();
						// The reflection check runs with this record's id before the field is
						// processed. A false result aborts the whole update with the field's
						// display name and the returned message, and nothing has been executed
						// yet.
						if(dynamicCheckFunction !="")
						{
							string msg="";							
							if(!this.InvokeCheck(dynamicCheckFunction,optionId,id,_fieldName,hb,out msg))
							{
								errorMsg = row["ZhName"].ToString()+"错误！"+msg;
								return false;
							}
						}

						// Tree-select fields of type 8 are not columns of the main table. Their
						// links are deleted and re-inserted in the sub-table, and bWrite=false
						// keeps them out of the SET list.
						if(_valueType=="8" && _treeSelect=="1")
						{
							string _subTableDeleteSql="";
							// The delete is limited to this record's key and, when default pairs
							// exist, to rows carrying those defaults. Links belonging to other
							// default groups in the same sub-table are left in place.
							_subTableDeleteSql=" delete from "+row["subtable"].ToString()+" where "+row["subtablekey"].ToString()+" = "+id.ToString()+" ";
							if(row["SubDefaultFieldName"] != DBNull.Value && row["SubDefaultFieldName"].ToString()!="")
							{
								string [] s1 = row["SubDefaultFieldName"].ToString().Split(',');
								string [] s2 = row["SubDefaultFieldValue"].ToString().Split(',');
								for(int i = 0;i<s1.Length;i++)
								{
									_subTableDeleteSql = _subTableDeleteSql + " and "+s1[i]+" = '"+s2[i]+"' ";
								}
							}
							strSqlList.Add(_subTableDeleteSql);

							// hb must contain this field because ToString is called on its value.
							// The value is a comma list such as "[3],[7]"; each item is stripped
							// of brackets, and empty items are skipped.
							string [] _fieldValues = hb[_fieldName].ToString().Split(',');
							foreach(string _fieldValue in _fieldValues)
							{
								string tempFieldValue = _fieldValue;
								tempFieldValue = tempFieldValue.TrimStart("[".ToCharArray());
								tempFieldValue = tempFieldValue.TrimEnd("]".ToCharArray());
								string _subTableInsertSql="";
								if(tempFieldValue!="")
								{
									// Sub-table parameters are numbered by subParms.Count across
									// all fields (@s0, @s1, …), so names stay unique within the
									// single second batch.
									string subParmName = "@s"+subParms.Count.ToString();
									if(row["SubDefaultFieldName"] != DBNull.Value && row["SubDefaultFieldName"].ToString()!="")
									{
										string [] s1 = row["SubDefaultFieldName"].ToString().Split(',');
										string [] s2 = row["SubDefaultFieldValue"].ToString().Split(',');
										string _subTableInsertSqlField = row["subtablekey"].ToString()+","+row["subtablevalue"].ToString();
										// The record id is written as a literal, the linked value
										// as a parameter, and each default value as a quoted
										// literal in the same order as its column name.
										string _subTableInsertSqlValue = " "+id.ToString()+","+subParmName;
										for(int i = 0;i<s1.Length;i++)
										{
											_subTableInsertSqlField = _subTableInsertSqlField + ","+s1[i];
											_subTableInsertSqlValue = _subTableInsertSqlValue + ",'"+s2[i]+"'";
										}
										_subTableInsertSql=" insert into "+row["subtable"].ToString()+"("+_subTableInsertSqlField+")  values("+_subTableInsertSqlValue+") ";
									}
									else
									{
										_subTableInsertSql=" insert into "+row["subtable"].ToString()+"("+row["subtablekey"].ToString()+","+row["subtablevalue"].ToString()+") values("+id.ToString()+","+subParmName+")";
									}
									subParms.Add(new SqlParameter(subParmName,tempFieldValue));
									strSqlList.Add(_subTableInsertSql);	
								}
							}
							bWrite=false;
						}
						else
						{
							// An AutoProcedureName replaces the posted value with a SQL
							// expression.
							if(row["AutoProcedureName"].ToString()!="")
							{
								string q =row["AutoProcedureName"].ToString();
								// One [__parameter__:name] marker is swapped for a parameter bound
								// to hb[name]: "dbo.f([__parameter__:user])" becomes "dbo.f(@a0)"
								// with @a0 = hb["user"]. The cut uses the first '[' and first ']'
								// in the expression, so no bracket may come before the marker.
								if(q.IndexOf("[__parameter__:")>-1)
								{		
									//[__parameter__:user]
									string p = q.Substring(q.IndexOf("[__parameter__:")+15);
									p = p.Substring(0,p.IndexOf("]"));
									string autoParmName = "@a"+valueParms.Count.ToString();
									q = q.Substring(0,q.IndexOf("["))+autoParmName+q.Substring(q.IndexOf("]")+1);
									valueParms.Add(new SqlParameter(autoParmName,hb[p].ToString()));
								}
								_fieldValuesForCommand = q;
							}
							else
							{
								// Types 0, 1, 2 and 8 take their value from hb, and only type 1 is
								// numeric. A missing key starts as "0" but is later replaced by
								// the literal default below, so the column is still overwritten.
								if(_valueType == "0"||_valueType == "1" || _valueType == "2" || _valueType == "8")
								{				
									bool bIsNumeric = (row["valueType"].ToString()=="1");
									string fieldValue="";
									string sign="";
									if(!hb.ContainsKey(_fieldName))
									{
										fieldValue="0";
									}
									else
									{
										fieldValue = hb[_fieldName].ToString();
									}
									// Brackets from the list format are trimmed, so "[12]" becomes
									// "12".
									fieldValue=fieldValue.TrimStart("[".ToCharArray());
									fieldValue=fieldValue.TrimEnd("]".ToCharArray());

									if(bIsNumeric)
									{
										// Thousands separators are dropped, so "1,234.50" becomes
										// "1234.50". With numericdirection -1, the SET expression
										// is prefixed with -1*, which stores the negated amount.
										fieldValue = fieldValue.Replace(",","");
										if(row["numericdirection"].ToString()=="-1")
										{
											sign = "-1*";
										}
									}
									//假如输入方式为时间并且为时间格式，后面要加HH:mm:ss，凡是所有含有HH:mm:ss的正则以前缀为空格区分。
									if(_inputType =="5" && _inputTypeAttribute=="2" )
									{
										// Input type 5 with attribute 2 gets the current server
										// time appended after a space, so a date value "D" is
										// saved as "D 14:05:09".
										fieldValue = fieldValue + " "+DateTime.Now.ToString("HH:mm:ss");
									}								
					
									if(row["checkfunctionatserver"].ToString()!="")
									{
										// The stored procedure named in checkfunctionatserver
										// receives the signed text as @value, for example
										// "-1*1234.50". The connection is opened before the try
										// and closed in finally, and the return value parameter is
										// read afterwards.
										string _functionName = row["checkfunctionatserver"].ToString();
										SqlConnection conn = null;
										conn = new SqlConnection(this.connectString);
										SqlCommand cmd = new SqlCommand(_functionName,conn);
										conn.Open();
										cmd.CommandType = CommandType.StoredProcedure;
										cmd.Parameters.Add(new SqlParameter("@value",SqlDbType.VarChar));
										cmd.Parameters["@value"].Value = sign+fieldValue;
										cmd.Parameters.Add(new SqlParameter("@return",SqlDbType.VarChar)); 
										cmd.Parameters["@return"].Direction = ParameterDirection.ReturnValue;
										try
										{
											cmd.ExecuteNonQuery();
										}
										finally
										{
											conn.Close();
										}
										// Any return other than 1 rejects the field with its
										// display name and the configured error text, ending the
										// update before any SQL runs.
										if(cmd.Parameters["@return"].Value.ToString()!="1")
										{
											string checkServerErrorMsg="";
											if(row["checkfunctionatservererror"] != DBNull.Value)
											{
												checkServerErrorMsg = row["checkfunctionatservererror"].ToString();
											}
											errorMsg = row["ZhName"].ToString()+"错误！"+checkServerErrorMsg;
											return false;
										}										
									}
									if(hb.Contains(_fieldName))
									{
										if(bIsNumeric)
										{
											// Numeric values are bound as decimal through
											// NumericValue, while the sign stays in the SQL text,
											// giving amount=-1*@v_amount. Parameter names come
											// from the lower-cased field name.
											_fieldValuesForCommand=sign+"@v_"+_fieldName;
											valueParms.Add(new SqlParameter("@v_"+_fieldName,NumericValue(fieldValue)));
										}
										else
										{
											_fieldValuesForCommand="@v_"+_fieldName;
											valueParms.Add(new SqlParameter("@v_"+_fieldName,fieldValue));
										}
									}
									else
									{
										//非数值默认值为'',数值默认值为0
										_fieldValuesForCommand= (!bIsNumeric?"''":"0");
									}
								}
								else if (_valueType == "X")
								{
									;//do nothing
								}
								else if(_valueType == "9")
								{
									// A type 9 value must be a byte[], because any other type
									// fails the cast, and that exception ends in errorMsg. A null
									// or empty array leaves the stored column untouched.
									if(hb[_fieldName]!=null && ((byte[])hb[_fieldName]).Length>0)
									{
										//获取参数名
										_fieldValuesForCommand = _fieldValuesForCommand+(_fieldValuesForCommand!=""?",":"")+"@"+_fieldName;
										//获取参数
										binaryParmNames.Add("@"+_fieldName);
									}
									else
									{
										//byte[] 不在hashtable，则改field不更新
										bWrite=false;
									}
								}
							}

							if(bWrite)
							{
								// Each kept field adds "name=expression" to the comma-joined SET
								// list, for example "qty=@v_qty,amount=-1*@v_amount".
								strFieldValues=strFieldValues+(strFieldValues!=""?",":"")+_fieldName+"="+_fieldValuesForCommand;
							}
						}
					}
				}

				SqlParameter[] parms=null;
				// parms stays null when nothing needs binding. Otherwise the value parameters come
				// first and the binary ones are appended.
				if(binaryParmNames.Count>0 || valueParms.Count>0)
				{
					ArrayList parmList = new ArrayList(valueParms);
					for(int i =0;i<binaryParmNames.Count;i++)
					{
						SqlParameter parm = new SqlParameter();
						parm.ParameterName = binaryParmNames[i].ToString();
						// Each binary value is looked up in hb by the parameter name without its
						// leading @, so @photo reads hb["photo"].
						parm.Value = hb[binaryParmNames[i].ToString().Substring(1)];
						parmList.Add(parm);
					}
					parms = (SqlParameter[])parmList.ToArray(typeof(SqlParameter));
				}
		
				// The main row is updated by id in its own call before any sub-table statement
				// runs.
				strSql = strSql + strFieldValues +" where id = "+id.ToString();
				this.ExecNonQuery(strSql,parms);
				
				strSql="";
				for(int i=0;i<strSqlList.Count;i++)
				{
					// All sub-table deletes and inserts are concatenated into one batch that
					// shares subParms. Each field's delete precedes its inserts because they were
					// queued in that order.
					strSql+=strSqlList[i].ToString();
				}
				if(strSql!="")
				{
					this.ExecNonQuery(strSql,(SqlParameter[])subParms.ToArray(typeof(SqlParameter)));
				}
				return true;
			}
			catch(Exception ex)
			{
				// Any exception, including parse and cast failures, becomes errorMsg with a false
				// result instead of propagating.
				errorMsg=ex.Message;
				return false;
			}
		}

		/// <summary>
		/// insert id to addnewwindows
		/// </summary>
		/// <returns></returns>
		public bool InsertOptionId(int optionId)
		{
			// An option id of -1 never inserts. Otherwise options.insertoptionid decides, and only
			// the text "1" means AddData writes the option id into the new row.
			if(optionId==-1)
			{
				return false;
			}
			string strSql=" select insertoptionid from options where id = "+optionId.ToString();

			return this.ScalarQuery(strSql,new SqlParameter[]{}).ToString()=="1";
		}
	
		/// <summary>
		/// 获取额外的CSS文件
		/// </summary>
		/// <returns></returns>
		public string GetOptionCssFile(int id)
		{
			string strSql=" select cssfile from options where id = "+id.ToString();

			DataTable dt = this.DtQuery(strSql,new SqlParameter[]{});
			// A missing options row or a NULL cssfile both return "".
			if(dt!=null && dt.Rows.Count>0)
			{
				if(dt.Rows[0][0]!=DBNull.Value)
				{
					return dt.Rows[0][0].ToString();
				}
				else
				{
					return "";
				}
			}
			else
			{
				return "";
			}
		}

		/// <summary>
		/// 执行对保存内容的动态校验
		/// </summary>
		/// <returns></returns>
		public bool InvokeCheck(string functionName,int optionid,int id,string fieldName,Hashtable hb  ,out string msg)
		{
			//typename
			string[] s = functionName.Split('.');
			// functionName is a dotted path whose last segment is the method: "A.B.Check" gives
			// type "A.B" and method "Check".
			string typeName = "";
			string methodName="";
			for(int i=0;i<s.Length-1;i++)
			{
				typeName= typeName+(typeName==""?"":".")+s[i];
			}
			methodName = s[s.Length-1];

			//find type
			string p=System.Reflection.Assembly.GetExecutingAssembly().CodeBase; 
			if (p.IndexOf("file:///")==0)  
				p=p.Substring(8);  
			p=p.Replace("/","\\");  
			System.IO.FileInfo f=new System.IO.FileInfo(p); 
			System.Reflection.Assembly b = System.Reflection.Assembly.LoadFrom(f.DirectoryName+"\\SynoDex.Web.dll");
 
			Type type=b.GetType(typeName); 
			// The method is matched by its exact signature (table name, option id, record id,
			// field name, Hashtable, out string). GetMethod returns null for a mismatch, and
			// Activator.CreateInstance needs a public parameterless constructor.
			System.Reflection.MethodInfo method=type.GetMethod(methodName,new Type[]{Type.GetType("System.String"),Type.GetType("System.Int32"),Type.GetType("System.Int32"),Type.GetType("System.String"),Type.GetType("System.Collections.Hashtable"),Type.GetType("System.String&")});
			object obj=Activator.CreateInstance(type); 
			msg="";
			// The out message travels through the argument array, because Invoke writes the by-ref
			// result back into parms[5]. AddData passes -1 as the record id for a row not yet
			// created.
			object[] parms = new object[]{this._tableName,optionid,id,fieldName,hb,msg};
			object retObj = method.Invoke(obj,parms); 	
			msg=parms[5].ToString();

			// The method's return value is converted with Convert.ToBoolean, so a false result
			// signals a failed check.
			return System.Convert.ToBoolean(retObj);
		}		

		/// <summary>
		/// 执行对按钮执行保存前的校验
		/// </summary>
		/// <returns></returns>
		public bool InvokeCheckSave(string functionName,int optionid,int id,Hashtable hb  ,out string msg)
		{
			//typename
			string[] s = functionName.Split('.');
			// Same path splitting as InvokeCheck; this variant checks a whole save, not one field.
			string typeName = "";
			string methodName="";
			for(int i=0;i<s.Length-1;i++)
			{
				typeName= typeName+(typeName==""?"":".")+s[i];
			}
			methodName = s[s.Length-1];

			//find type
			string p=System.Reflection.Assembly.GetExecutingAssembly().CodeBase; 
			if (p.IndexOf("file:///")==0)  
				p=p.Substring(8);  
			p=p.Replace("/","\\");  
			System.IO.FileInfo f=new System.IO.FileInfo(p); 
			System.Reflection.Assembly b = System.Reflection.Assembly.LoadFrom(f.DirectoryName+"\\SynoDex.Web.dll");
 
			Type type=b.GetType(typeName); 
			// The signature has no field name (table, option id, record id, Hashtable, out
			// string), so the message comes back in parms[4].
			System.Reflection.MethodInfo method=type.GetMethod(methodName,new Type[]{Type.GetType("System.String"),Type.GetType("System.Int32"),Type.GetType("System.Int32"),Type.GetType("System.Collections.Hashtable"),Type.GetType("System.String&")});
			object obj=Activator.CreateInstance(type); 
			msg="";
			object[] parms = new object[]{this._tableName,optionid,id,hb,msg};
			object retObj = method.Invoke(obj,parms); 	
			msg=parms[4].ToString();

			return System.Convert.ToBoolean(retObj);
		}	

		/// <summary>
		/// 执行更新后的操作
		/// </summary>
		/// <returns></returns>
		public bool InvokeUpdateHook(string functionName,int optionid,int id,Hashtable hb ,DataRow oldrow,string userid,out string msg)
		{
			//typename
			string[] s = functionName.Split('.');
			string typeName = "";
			string methodName="";
			for(int i=0;i<s.Length-1;i++)
			{
				typeName= typeName+(typeName==""?"":".")+s[i];
			}
			methodName = s[s.Length-1];

			//find type
			string p=System.Reflection.Assembly.GetExecutingAssembly().CodeBase; 
			if (p.IndexOf("file:///")==0)  
				p=p.Substring(8);  
			p=p.Replace("/","\\");  
			System.IO.FileInfo f=new System.IO.FileInfo(p); 
			System.Reflection.Assembly b = System.Reflection.Assembly.LoadFrom(f.DirectoryName+"\\SynoDex.Web.dll");
 
			Type type=b.GetType(typeName); 
			// The post-update hook also receives the row before the change and the user id.
			// DataRow's type is resolved from an assembly-qualified name, and the message returns
			// in parms[6].
			System.Reflection.MethodInfo method=type.GetMethod(methodName,
				new Type[]{Type.GetType("System.String"),
							  Type.GetType("System.Int32"),
							  Type.GetType("System.Int32"),
							  Type.GetType("System.Collections.Hashtable"),
							  Type.GetType("System.Data.DataRow,System.Data,Version=2.0.0.0,   Culture=neutral,   PublicKeyToken=b77a5c561934e089"),
							  Type.GetType("System.String"),
							  Type.GetType("System.String&")});
			object obj=Activator.CreateInstance(type); 
			msg="";
			object[] parms = new object[]{this._tableName,optionid,id,hb,oldrow,userid,msg};
			object retObj = method.Invoke(obj,parms); 	
			msg=parms[6].ToString();

			return System.Convert.ToBoolean(retObj);
		}	
		
		/// <summary>
		/// 执行对删除内容的动态校验
		/// </summary>
		/// <returns></returns>
		public bool InvokeCheckForDelete(string functionName,int optionid,int id ,out string msg)
		{
			msg="";
			return true;
		}		

		/// <summary>
		/// 执行只读校验
		/// </summary>
		/// <returns></returns>
		public bool InvokeCheckReadonly(string functionName,int optionid,int id,out string msg)
		{
			//typename
			string[] s = functionName.Split('.');
			string typeName = "";
			string methodName="";
			for(int i=0;i<s.Length-1;i++)
			{
				typeName= typeName+(typeName==""?"":".")+s[i];
			}
			methodName = s[s.Length-1];

			//find type
			string p=System.Reflection.Assembly.GetExecutingAssembly().CodeBase; 
			if (p.IndexOf("file:///")==0)  
				p=p.Substring(8);  
			p=p.Replace("/","\\");  
			System.IO.FileInfo f=new System.IO.FileInfo(p); 
			System.Reflection.Assembly b = System.Reflection.Assembly.LoadFrom(f.DirectoryName+"\\SynoDex.Web.dll");
 
			Type type=b.GetType(typeName); 
			// The read-only check takes only table, option id and record id plus the out message,
			// which comes back in parms[3].
			System.Reflection.MethodInfo method=type.GetMethod(methodName,new Type[]{Type.GetType("System.String"),Type.GetType("System.Int32"),Type.GetType("System.Int32"),Type.GetType("System.String&")});
			object obj=Activator.CreateInstance(type); 
			msg="";
			object[] parms = new object[]{this._tableName,optionid,id,msg};
			object retObj = method.Invoke(obj,parms); 	
			msg=parms[3].ToString();

			return System.Convert.ToBoolean(retObj);
		}	



		/// <summary>
		/// 添加数据
		/// </summary>
		/// <param name="hb">hashtable</param>
		/// <param name="newId">新增记录id</param>
		/// <param name="errorMsg">错误消息</param>
		/// <returns></returns>
		public bool AddData(Hashtable hb,out string newId,out string errorMsg,params object[] argument)
		{
			// Both out values must be set on every path, so newId is also assigned at each early
			// return and in the catch.
			errorMsg="";
			try
			{
				int optionId=-1;
				if(argument.Length>0&&argument[0]!=null&&argument[0].ToString()!="-1")
				{
					optionId = int.Parse(argument[0].ToString());
				}
				// Unlike UpdateData, all active visible fields are processed here, not only the
				// modifiable ones.
				DataTable dt = this.GetUserInterfaceByOptionId(optionId);

				// The INSERT … SELECT form needs strFieldInsert and strFieldValuesInsert to stay
				// in the same order and count as they grow.
				string strSql=" insert into "+this._tableName+"  ";
				ArrayList strSqlList = new ArrayList();
				// When the option is flagged, optionid becomes the first column with the option id
				// as a literal. InsertOptionId is queried separately for each list.
				string strFieldInsert =  this.InsertOptionId(optionId) ? "optionid" : "";
				string strFieldValuesInsert = this.InsertOptionId(optionId) ? optionId.ToString() : "";
				ArrayList binaryParmNames = new ArrayList();
				ArrayList valueParms = new ArrayList();
				ArrayList subParms = new ArrayList();

				foreach(DataRow row in dt.Rows)
				{
					string _valueType=row["valueType"].ToString();
					string _fieldName=row["fieldname"].ToString().ToLower();
					string _treeSelect = row["TreeSelect"].ToString();
					string _inputType = row["InputType"].ToString();
					string _inputTypeAttribute = row["InputTypeAttribute"].ToString();

					string dynamicCheckFunction = row["CheckFunctionDynamic"].ToString();
					if(dynamicCheckFunction !="")
					{
						string msg="";
						// -1 stands in as the record id because the row does not exist yet.
						if(!this.InvokeCheck(dynamicCheckFunction,optionId,-1,_fieldName,hb,out msg))
						{
							newId="";
							errorMsg = row["ZhName"].ToString()+"错误！"+msg;
							return false;
						}
					}
					
					if(_valueType=="8" && _treeSelect=="1")//字表操作
					{
						// Sub-table links are built before the main row exists, so they refer to
						// the placeholder @newid. "[3],[7]" yields two inserts with @s0='3' and
						// @s1='7'.
						string [] _fieldValues = hb[_fieldName].ToString().Split(',');
						foreach(string _fieldValue in _fieldValues)
						{
							string tempFieldValue = _fieldValue;
							tempFieldValue = tempFieldValue.TrimStart("[".ToCharArray());
							tempFieldValue = tempFieldValue.TrimEnd("]".ToCharArray());
							string _subTableInsertSql="";
							if(tempFieldValue!="")
							{
								string subParmName = "@s"+subParms.Count.ToString();
								if(row["SubDefaultFieldName"] != DBNull.Value && row["SubDefaultFieldName"].ToString()!="")
								{
									string [] s1 = row["SubDefaultFieldName"].ToString().Split(',');
									string [] s2 = row["SubDefaultFieldValue"].ToString().Split(',');
									string _subTableInsertSqlField = row["subtablekey"].ToString()+","+row["subtablevalue"].ToString();
									string _subTableInsertSqlValue = " @newid,"+subParmName;
									for(int i = 0;i<s1.Length;i++)
									{
										_subTableInsertSqlField = _subTableInsertSqlField + ","+s1[i];
										_subTableInsertSqlValue = _subTableInsertSqlValue + ",'"+s2[i]+"'";
									}
									_subTableInsertSql=" insert into "+row["subtable"].ToString()+"("+_subTableInsertSqlField+")  values("+_subTableInsertSqlValue+") ";
								}
								else
								{
									_subTableInsertSql=" insert into "+row["subtable"].ToString()+"("+row["subtablekey"].ToString()+","+row["subtablevalue"].ToString()+") values(@newid,"+subParmName+")";

								}

								subParms.Add(new SqlParameter(subParmName,tempFieldValue));
								strSqlList.Add(_subTableInsertSql);	
							}
						}
					}
					else
					{
						// Type X fields take no part in the insert at all.
						if(_valueType=="X")//跳过不处理
						{
							continue;
						}
						// A column is listed when hb has it, an auto procedure exists, or its type
						// is 0, 1, 2 or 8, which all have defaults. Type 9 binary fields are
						// listed only when hb has them and are then bound as @fieldname at the
						// end.
						if(hb.ContainsKey(_fieldName)||row["AutoProcedureName"].ToString()!=""||_valueType == "0"||_valueType == "1" || _valueType == "2"  || _valueType == "8")
						{
							strFieldInsert=strFieldInsert+(strFieldInsert!=""?",":"")+_fieldName;
						}

						if(row["AutoProcedureName"].ToString()!="")
						{	
							// An auto procedure applies only when no non-empty value was posted.
							// Its expression, with any [__parameter__:name] marker bound as @a<n>
							// as in UpdateData, becomes the value, and the row is done. A posted
							// value skips this and is handled below.
							if(!hb.ContainsKey(_fieldName) || hb[_fieldName].ToString()=="")//如果hashtable里没有传数据或数据为空
							{
								string q =row["AutoProcedureName"].ToString();
								if(q.IndexOf("[__parameter__:")>-1)
								{		
									//[__parameter__:user]
									string p = q.Substring(q.IndexOf("[__parameter__:")+15);
									p = p.Substring(0,p.IndexOf("]"));
									string autoParmName = "@a"+valueParms.Count.ToString();
									q = q.Substring(0,q.IndexOf("["))+autoParmName+q.Substring(q.IndexOf("]")+1);
									valueParms.Add(new SqlParameter(autoParmName,hb[p].ToString()));
								}

								strFieldValuesInsert=strFieldValuesInsert+(strFieldValuesInsert!=""?",":"")+q;
								continue;
							}
						}
						
						if(_valueType == "0"||_valueType == "1" || _valueType == "2"  || _valueType == "8")//数值
						{				
							bool bIsNumeric = (_valueType=="1");
							string fieldValue="";
							string sign="";
							// A missing key starts as "0". Unlike UpdateData, brackets are not
							// trimmed here.
							if(!hb.ContainsKey(_fieldName))
							{
								fieldValue="0";
							}
							else
							{
								fieldValue = hb[_fieldName].ToString();
							}

							if(bIsNumeric)
							{
								// Thousands separators are removed, and numericdirection -1
								// prefixes "-1*", as in UpdateData.
								fieldValue = fieldValue.Replace(",","");
								if(row["numericdirection"].ToString()=="-1")
								{
									sign = "-1*";
								}
							}
							//假如输入方式为时间并且为时间格式，后面要加HH:mm:ss，凡是所有含有HH:mm:ss的正则以前缀为空格区分。
							if(_inputType =="5" && _inputTypeAttribute=="2" )
							{
								fieldValue = fieldValue + " "+DateTime.Now.ToString("HH:mm:ss");
							}
							if(row["checkfunctionatserver"].ToString()!="")//server端检查
							{
								// Same stored-procedure check as in UpdateData; a return other
								// than 1 ends the insert before anything is written.
								string _functionName = row["checkfunctionatserver"].ToString();
								SqlConnection conn = null;
								conn = new SqlConnection(this.connectString);
								SqlCommand cmd = new SqlCommand(_functionName,conn);
								conn.Open();
								cmd.CommandType = CommandType.StoredProcedure;
								cmd.Parameters.Add(new SqlParameter("@value",SqlDbType.VarChar));
								cmd.Parameters["@value"].Value = sign+fieldValue;
								cmd.Parameters.Add(new SqlParameter("@return",SqlDbType.VarChar)); 
								cmd.Parameters["@return"].Direction = ParameterDirection.ReturnValue;
								try
								{
									cmd.ExecuteNonQuery();
								}
								finally
								{
									conn.Close();
								}
								if(cmd.Parameters["@return"].Value.ToString()!="1")
								{
									string checkServerErrorMsg="";
									if(row["checkfunctionatservererror"] != DBNull.Value)
									{
										checkServerErrorMsg = row["checkfunctionatservererror"].ToString();
									}
									newId="";
									errorMsg = row["ZhName"].ToString()+"错误！"+checkServerErrorMsg;
									return false;
								}										
							}
							if(hb.Contains(_fieldName))
							{
								if(bIsNumeric)
								{
									// The value is bound as @v_fieldname, with a decimal for
									// numerics and the text otherwise; the sign stays in the SQL
									// text.
									strFieldValuesInsert=strFieldValuesInsert+(strFieldValuesInsert!=""?",":"")+sign+"@v_"+_fieldName;
									valueParms.Add(new SqlParameter("@v_"+_fieldName,NumericValue(fieldValue)));
								}
								else
								{
									strFieldValuesInsert=strFieldValuesInsert+(strFieldValuesInsert!=""?",":"")+"@v_"+_fieldName;
									valueParms.Add(new SqlParameter("@v_"+_fieldName,fieldValue));
								}
							}
							else if (_valueType == "2")
							{
								// Type 2 without a posted value inserts the text '0', where the
								// other types get '' or 0.
								strFieldValuesInsert=strFieldValuesInsert+(strFieldValuesInsert!=""?",":"")+"'0'";
							}
							else
							{
								//非数值默认值为'',数值默认值为0
								strFieldValuesInsert=strFieldValuesInsert+(strFieldValuesInsert!=""?",":"")+(!bIsNumeric?"''":"0");
							}
						}
						else if(_valueType == "9")
						{
							//检查FieldName是否存在于传入的Hashtable
							if(hb.ContainsKey(_fieldName))
							{
								//获取参数名
								strFieldValuesInsert = strFieldValuesInsert+(strFieldValuesInsert!=""?",":"")+"@"+_fieldName;
								//获取参数
								binaryParmNames.Add("@"+_fieldName);
							}
						}
					}
				}

				//Hidden Field;
				DataTable dtHidden = this.GetUserInterfaceHiddenByOptionId(optionId);
				// Hidden fields are appended after the visible ones, and type X is again skipped.
				foreach(DataRow rowHidden in dtHidden.Rows)
				{
					string _valueType=rowHidden["valueType"].ToString();
					if(_valueType=="X")//跳过不处理
					{
						continue;
					}
					// The comma is added unconditionally, so this relies on the column list
					// already holding at least one name.
					strFieldInsert=strFieldInsert+","+rowHidden["fieldname"].ToString();

					// The value source follows a priority order: auto-procedure expression, then
					// defaultValue, then defaultFromsql, then the posted value, then 0 or ''.
					if(rowHidden["AutoProcedureName"].ToString()!="")
					{
						string q =rowHidden["AutoProcedureName"].ToString();
						if(q.IndexOf("[__parameter__:")>-1)
						{		
							//[__parameter__:user]
							string p = q.Substring(q.IndexOf("[__parameter__:")+15);
							p = p.Substring(0,p.IndexOf("]"));
							string autoParmName = "@a"+valueParms.Count.ToString();
							q = q.Substring(0,q.IndexOf("["))+autoParmName+q.Substring(q.IndexOf("]")+1);
							valueParms.Add(new SqlParameter(autoParmName,hb[p].ToString()));
						}
						strFieldValuesInsert=strFieldValuesInsert+(strFieldValuesInsert!=""?",":"")+q;
					}
					else if(rowHidden["defaultValue"].ToString()!="")
					{
						
						// defaultValue is inserted as a literal, bare for numerics and quoted for
						// everything else.
						bool bIsNumeric = (rowHidden["valueType"].ToString()=="1");
						if(bIsNumeric)
						{
							strFieldValuesInsert=strFieldValuesInsert+(strFieldValuesInsert!=""?",":"")+rowHidden["defaultValue"].ToString();
						}
						else
						{
							strFieldValuesInsert=strFieldValuesInsert+(strFieldValuesInsert!=""?",":"")+"'"+rowHidden["defaultValue"].ToString()+"'";
						}

					}
					else if(rowHidden["defaultFromsql"].ToString()!="")
					{
						// defaultFromsql is wrapped in parentheses so it acts as a scalar subquery
						// inside the SELECT list.
						strFieldValuesInsert=strFieldValuesInsert+(strFieldValuesInsert!=""?",":"")+"("+rowHidden["defaultFromsql"].ToString()+")";
					}
					else if(hb.ContainsKey(rowHidden["fieldname"].ToString()))
					{
						// A posted hidden value is bound as @h_<fieldname>, decimal for numerics.
						// Here the key is the field name exactly as stored, not lower-cased.
						bool bIsNumeric = (rowHidden["valueType"].ToString()=="1");
						if(bIsNumeric)
						{
							strFieldValuesInsert=strFieldValuesInsert+(strFieldValuesInsert!=""?",":"")+"@h_"+rowHidden["fieldname"].ToString();
							valueParms.Add(new SqlParameter("@h_"+rowHidden["fieldname"].ToString(),NumericValue(hb[rowHidden["fieldname"].ToString()].ToString())));
						}
						else
						{
							string hiddenParmName = "@h_"+rowHidden["fieldname"].ToString();
							strFieldValuesInsert=strFieldValuesInsert+(strFieldValuesInsert!=""?",":"")+hiddenParmName;
							valueParms.Add(new SqlParameter(hiddenParmName,hb[rowHidden["fieldname"].ToString()].ToString()));
						}
					}
					else
					{
						// With no source at all, numerics get 0 and everything else ''.
						strFieldValuesInsert=strFieldValuesInsert+(strFieldValuesInsert!=""?",":"")+(rowHidden["valueType"].ToString()=="1"?"0":"''");
					}

				}

				SqlParameter[] parms=null;
				if(binaryParmNames.Count>0 || valueParms.Count>0)
				{
					ArrayList parmList = new ArrayList(valueParms);
					for(int i =0;i<binaryParmNames.Count;i++)
					{
						SqlParameter parm = new SqlParameter();
						parm.ParameterName = binaryParmNames[i].ToString();
						// A binary parameter whose key is absent is still added, with no value
						// set.
						if(hb.ContainsKey(binaryParmNames[i].ToString().Substring(1)))
						{
							parm.Value = hb[binaryParmNames[i].ToString().Substring(1)];
						}
						parmList.Add(parm);
					}
					parms = (SqlParameter[])parmList.ToArray(typeof(SqlParameter));
				}

				// The final statement looks like " insert into t  (optionid,name,qty) select
				// 12,@v_name,@v_qty".
				strSql = strSql +"("+ strFieldInsert +") select "+ strFieldValuesInsert;
				// NOCOUNT suppresses row-count messages, and SELECT @@IDENTITY returns the last
				// identity value generated in the session, which becomes newId.
				strSql="SET NOCOUNT ON;"+strSql+";SELECT @@IDENTITY";
				newId=this.ScalarQuery(strSql,parms).ToString();

				
				strSql="";
				for(int i=0;i<strSqlList.Count;i++)
				{
					// @newid is replaced as text with the new id in every queued statement before
					// the single sub-table batch runs.
					strSql+=strSqlList[i].ToString().Replace("@newid",newId);
				}
				if(strSql!="")
				{
					this.ExecNonQuery(strSql,(SqlParameter[])subParms.ToArray(typeof(SqlParameter)));
				}
				return true;
			}
			catch(Exception ex)
			{
				newId="";
				errorMsg=ex.Message;
				return false;
			}
		}

		/// <summary>
		/// 获取表名
		/// </summary>
		/// <returns></returns>
		public string GetTableNameById(int tableId)
		{
			// Single value by tables.id; the result is turned into text with ToString.
			string strSql=" select tablename from tables where id = "+tableId.ToString();

			return this.ScalarQuery(strSql,new SqlParameter[]{}).ToString();
		}

		/// <summary>
		/// 获取表对应窗个用界面生成的模式
		/// </summary>
		/// <returns></returns>
		public string GetTablePageStyle()
		{
			// The following three readers each return one column of the tables row matching this
			// instance's table name.
			string strSql=" select pagestyle from tables where tablename = '"+this._tableName+"' ";

			return this.ScalarQuery(strSql,new SqlParameter[]{}).ToString();
		}

		/// <summary>
		/// 获取父子表类
		/// </summary>
		/// <returns>字表关联字段，如果为空则表示没有该属性</returns>
		public string GetTableParentfield()
		{
			string strSql=" select parentfield from tables where tablename = '"+this._tableName+"' ";

			return this.ScalarQuery(strSql,new SqlParameter[]{}).ToString();
		}

		/// <summary>
		/// 获取表对保存操作执行前的校验
		/// </summary>
		/// <returns>有-返回校验方法，无-返回空</returns>
		public string GetTableCheckSave()
		{
			string strSql=" select checksave from tables where tablename = '"+this._tableName+"' ";

			return this.ScalarQuery(strSql,new SqlParameter[]{}).ToString();
		}
		/// <summary>
		/// 获取表名中文
		/// </summary>
		/// <returns></returns>
		/// 
		public string GetTableNameZhNameById(int tableId,params object[] argument)
		{
			string strSql="";
			// With an option id the option's own name is returned; otherwise the table's zhname.
			// The argument must parse as an int.
			if(argument.Length>0&&argument[0]!=null&&argument[0].ToString()!="-1")
			{
				strSql=" select optionname from options where id = "+int.Parse(argument[0].ToString());
			}
			else
			{
				strSql=" select zhname from tables where id = "+tableId.ToString();
			}
			return this.ScalarQuery(strSql,new SqlParameter[]{}).ToString();
		}

		/// <summary>
		/// Chr(ASCII Code).
		/// </summary>
		public static string Chr(int asciiCode)   
		{   
			// Only 0–255 are accepted. A single byte is decoded with ASCIIEncoding, so Chr(98) is
			// "b", while bytes above 127 lie outside ASCII and decode to the encoding's
			// replacement character.
			if(asciiCode>= 0 && asciiCode<=255)
			{
				System.Text.ASCIIEncoding asciiEncoding = new System.Text.ASCIIEncoding();
				byte[] byteArray =  new byte[]{(byte)asciiCode};
				string strCharacter = asciiEncoding.GetString(byteArray);
				return (strCharacter);
			}
			else   
			{
				throw new Exception("ASCII Code is not valid.");  
			}
		}

		/// <summary>
		/// 根据参数获取用户界面表内需要显示在列表模式的相关字段
		/// </summary>
		/// <returns>有用户界面表内信息则返回DataTable，无则返回null</returns>
		public DataTable GetFieldByOptionId(params object[] argument)
		{
			string strwhere="";
			if(argument.Length>0&&argument[0]!=null&&argument[0].ToString()!="-1")
			{
				strwhere=" and optionid = "+argument[0].ToString()+" ";
			}
			// Same grid-field filter as GetData uses, here with an unprefixed optionid.
			string strSql=
				" select a.* from userinterface a,tables b where a.tableid = b.id and b.tablename = '"+
				this._tableName+"' and state = '1' and isshowgrid = '1' "+strwhere + " order by orderid " ;
			return this.DtQuery(strSql,new SqlParameter[]{});
		}
		/// <summary>
		/// 根据表名，获取列表
		/// </summary>
		/// <returns>DataTable，无则返回null</returns>
		public DataTable GetData(params object[] argument)
		{
			// No filter table is passed, so only the option and grid settings shape the list.
			return GetData(null,argument);
		}
		/// <summary>
		/// 根据表名，返回表ID
		/// </summary>
		/// <returns>表ID，无则返回-1</returns>
		public int GetTableIdByName(string tableName)
		{
			string strSql = " select id from tables where tablename = '"+tableName+"' ";
			DataTable dt=this.DtQuery(strSql,new SqlParameter[]{});
			// -1 when no tables row carries that name; otherwise the first id found.
			if(dt.Rows.Count>0)
			{
				return int.Parse(dt.Rows[0][0].ToString()); 
			}
			return -1 ;
		}
		/// <summary>
		/// 根据条件获取列表
		/// </summary>
		/// <returns>DataTable，无则返回null</returns>
		public DataTable GetData(Hashtable hb,params object[] argument)
		{
			string strwhere="";
			int optionId=-1;
			if(argument.Length>0&&argument[0]!=null&&argument[0].ToString()!="-1")
			{
				// The filter is prefixed with a. because the description query joins two tables.
				strwhere=" and a.optionid = "+argument[0].ToString()+" ";
				optionId=int.Parse(argument[0].ToString());
			}
			string strSql=
				" select a.* from userinterface a,tables b where a.tableid = b.id and b.tablename = '"+
				this._tableName+"' and state = '1' and isshowgrid = '1' "+strwhere + " order by orderid " ;
			DataTable dtInterface = this.DtQuery(strSql,new SqlParameter[]{});
			if(dtInterface != null)
			{
				string strFields="";
				string strFromRelationTable="";
				string strWhereRelationTable=" ";
				ArrayList queryParms = new ArrayList();
				// Relation-table aliases are Chr(j+i) with i incremented before use. The first
				// join is therefore 98 ("b"), the next "c", and so on, leaving a for the main
				// table.
				int j = 97;
				int i = 0;
				foreach(DataRow row in dtInterface.Rows)
				{
					string valuetype=row["valuetype"].ToString();
					string treeselect=row["treeselect"].ToString();
					if(valuetype=="8" && treeselect=="1")
					{
						// Tree-select fields become a literal marker column holding the
						// description row id, for example '__querysubtable__15', under the field's
						// display name.
						strFields=strFields+(strFields!=""?",":"")+"'__querysubtable__"+row["id"].ToString()+"' as "+row["zhname"].ToString()+" ";  
					}
					else
					{
						if(row["RelationTable"].ToString()=="")
						{
							// Plain fields are selected from the main table and aliased by their
							// display name zhname.
							strFields=strFields+(strFields!=""?",":"")+"a."+row["FieldName"].ToString()+" as "+row["zhname"].ToString()+" ";  
						}
						else
						{
							i++;
							string tableAlias = Chr(j+i);
							// A related field shows the relation table's text field. The table
							// joins in the WHERE clause through the stored value field, and its
							// condition's [__alias__] becomes that table's alias.
							strFields=strFields+(strFields!=""?",":"")+tableAlias+"."+row["textfield"].ToString()+" as "+row["zhname"].ToString()+" ";  
							strFromRelationTable=strFromRelationTable+","+row["RelationTable"].ToString()+" "+tableAlias+" ";
							strWhereRelationTable=strWhereRelationTable+" and a."+row["FieldName"].ToString()+" = "+tableAlias+"."+row["valuefield"].ToString()+" ";
							if(row["conditionstring"].ToString()!="")
							{
								strWhereRelationTable +=row["conditionstring"].ToString().Replace("[__alias__]",tableAlias+".");
							}
						}
					}
					// Search values in hb are keyed by the description row id as text, and empty
					// values are ignored.
					if(hb!=null && hb.Contains(row["id"].ToString()) && hb[row["id"].ToString()].ToString()!="")
					{
						string strSymbol=row["conditionsymbol"].ToString();
						string strSymbolOperate="";
						// conditionsymbol "0" means equality and "1" means like; the value is
						// passed through unchanged, so any wildcards must already be in it.
						if(strSymbol=="0")
						{
							strSymbolOperate= " = ";
						}
						else if(strSymbol=="1")
						{
							strSymbolOperate=" like ";
						}
						string strField="";
						string strFieldValue = hb[row["id"].ToString()].ToString();
						// Tree-select searches match main rows whose sub-table links contain any
						// chosen value. hb["15"]="3,7" adds " and a.id in (select key from sub
						// where value in (@q15_0,@q15_1))".
						if(valuetype=="8" && treeselect=="1")
						{
							strSymbolOperate=" in ";
							string [] fieldValues = hb[row["id"].ToString()].ToString().Split(',');
							string inFieldValues="";
							for(int k=0;k<fieldValues.Length ;k++)
							{
								string inParmName = "@q"+row["id"].ToString()+"_"+k.ToString();
								inFieldValues=inFieldValues+(inFieldValues==""?"":",")+inParmName;
								queryParms.Add(new SqlParameter(inParmName,fieldValues[k].ToString()));
							}
							strWhereRelationTable = strWhereRelationTable+(" and a.id "+
								strSymbolOperate +" ( select "+row["subtablekey"].ToString()+" from "+row["subtable"].ToString()+" where "+row["subtablevalue"].ToString()+" in ("+inFieldValues+") ) ");
						}
						else
						{
							strField=" a."+row["FieldName"].ToString();
							// Each scalar search value becomes the parameter @q<descriptionId>.
							string queryParmName = "@q"+row["id"].ToString();
							strWhereRelationTable=strWhereRelationTable+" and "+strField+strSymbolOperate+queryParmName+" ";
							queryParms.Add(new SqlParameter(queryParmName,strFieldValue));
						}
					}
				}
				string strOrderby = "";
				// The table's or option's SortStyle text is appended after the order column, for
				// example " desc".
				strOrderby = " "+this.GetSortStyle(this.GetTableIdByName(this._tableName).ToString(),optionId.ToString())+" ";
				// a.id is always the last column. Rows whose state is 'X', the soft-deletion mark
				// set by DeleteDataAsXById, are excluded, and ordering uses orderid when the table
				// has it, otherwise id.
				strSql=" select "+strFields+",a.id from "+this._tableName+" a "+strFromRelationTable+" where a.state <> 'X' "+strwhere+strWhereRelationTable+" order by a."+(this.CheckExistsField(this._tableName,"orderid")?"orderid":"id")+strOrderby;
				return this.DtQuery(strSql,(SqlParameter[])queryParms.ToArray(typeof(SqlParameter)));
			}
			
			// null is returned only when the description query itself gave null.
			return null;
		}

		/// <summary>
		/// 获取列表模式下指定序号字段的用户界面设置值
		/// </summary>
		/// <returns>有则返回值，无则返回空</returns>
		public string GetUserinterfaceField(int fieldIndex,string valueName,params object[] argument)
		{
			string strwhere="";
			int optionId=-1;
			if(argument.Length>0&&argument[0]!=null&&argument[0].ToString()!="-1")
			{
				strwhere=" and a.optionid = "+argument[0].ToString()+" ";
				optionId=int.Parse(argument[0].ToString());
			}
			string strSql=
				" select a.* from userinterface a,tables b where a.tableid = b.id and b.tablename = '"+
				this._tableName+"' and state = '1' and isshowgrid = '1' "+strwhere + " order by orderid " ;
			DataTable dtInterface = this.DtQuery(strSql,new SqlParameter[]{});
			// fieldIndex counts grid columns in orderid order, the same order GetData selects
			// them; an index past the end gives "".
			if(fieldIndex >= dtInterface.Rows.Count)
			{
				return "";
			}
			return dtInterface.Rows[fieldIndex][valueName].ToString();
		}
	
		/// <summary>
		/// 获取额外的CSS下拉菜单文件的中文名（从系统选项或表内获取,id或tableid）
		/// </summary>
		/// <returns></returns>
		public string GetCssFile(string tableId,string optionId)
		{
			// These wrappers differ only in the settings column they ask GetSetting for.
			return this.GetSetting(tableId,optionId,"cssfile");
		}
		public string GetDisableAppendColumn(string tableId,string optionId)
		{
			return this.GetSetting(tableId,optionId,"disableAppendColumn");
		}
		public string GetDeleteType(string tableId,string optionId)
		{
			return this.GetSetting(tableId,optionId,"deleteType");
		}
		public string GetCheckReadonly(string tableId,string optionId)
		{
			return this.GetSetting(tableId,optionId,"CheckReadonly");
		}
		/// <summary>
		/// 获取窗口初始状态
		/// </summary>
		/// <returns></returns>
		public string GetWindowInitState(string tableId,string optionId)
		{
			return this.GetSetting(tableId,optionId,"windowInitState");
		}

		/// <summary>
		/// 获取execAfterSave 值
		/// </summary>
		/// <returns></returns>
		public string GetAfterSave(string tableId,string optionId)
		{
			return this.GetSetting(tableId,optionId,"AfterSave");
		}
		/// <summary>
		/// 获取更新后执行JS方法JS
		/// </summary>
		/// <returns></returns>
		public string GetUpdateHook(string tableId,string optionId)
		{
			return this.GetSetting(tableId,optionId,"UpdateHook");
		}
		/// <summary>
		/// 获取TotalColumn 值
		/// </summary>
		/// <returns></returns>
		public string GetTotalColumn(string tableId,string optionId)
		{
			return this.GetSetting(tableId,optionId,"TotalColumn");
		}
		/// <summary>
		/// 获取TemplateName 值
		/// </summary>
		/// <returns></returns>
		public string GetTempletName(string tableId,string optionId)
		{
			return this.GetSetting(tableId,optionId,"TempletName");
		}
		/// <summary>
		/// 获取SortStyle 值
		/// </summary>
		/// <returns></returns>
		public string GetSortStyle(string tableId,string optionId)
		{
			return this.GetSetting(tableId,optionId,"SortStyle");
		}
		/// <summary>
		/// 获取设置值（先从系统选项取，无则从表内取）
		/// </summary>
		/// <returns></returns>
		public string GetSetting(string tableId,string optionId,string fieldName)
		{
			string strSql="";
			// An option id other than "-1" reads the column from options first, and a NULL or ""
			// value falls back to the tables row for tableId. Option 5 with an empty cssfile
			// therefore returns the table's cssfile, while "-1" reads tables only.
			if(optionId != "-1")
			{
				strSql=" select "+fieldName+" from options where id = "+optionId;
			}
			else
			{
				strSql=" select "+fieldName+" from tables where id = "+tableId;
			}
			DataTable dt = this.DtQuery(strSql,new SqlParameter[]{});
			if(dt!=null && dt.Rows.Count>0)
			{
				if(dt.Rows[0][0]!=DBNull.Value && dt.Rows[0][0].ToString()!="")
				{
					return dt.Rows[0][0].ToString();
				}
			}

			if(optionId != "-1")
			{
				strSql=" select "+fieldName+" from tables where id = "+tableId;
				dt = this.DtQuery(strSql,new SqlParameter[]{});
				if(dt!=null && dt.Rows.Count>0)
				{
					if(dt.Rows[0][0]!=DBNull.Value && dt.Rows[0][0].ToString()!="")
					{
						return dt.Rows[0][0].ToString();
					}	
				}
				return "";
			}
			return "";			
		}
		/// <summary>
		/// 获取单条信息
		/// </summary>
		/// <returns></returns>
		public DataTable GetDataById(int id,params object[] argument)
		{
			string strwhere="";
			if(argument.Length>0&&argument[0]!=null&&argument[0].ToString()!="-1")
			{
				// The option filter only narrows the lookup, so a record of another option returns
				// an empty table.
				strwhere=" and optionid = "+argument[0].ToString()+" ";
				int optionId = int.Parse(argument[0].ToString());
			}
			string strSql=
				" select * from "+this._tableName+" where id = "+id.ToString()+strwhere;
			return this.DtQuery(strSql,new SqlParameter[]{});
			
		}

		/// <summary>
		/// 获取自定义sql的结果
		/// </summary>
		/// <returns></returns>
		public string GetSql(string sql)
		{
			// Returns the first column of the first row of the caller's SQL as text.
			return this.ScalarQuery(sql,new SqlParameter[]{}).ToString();
		}

		/// <summary>
		/// 更新信息
		/// </summary>
		/// <returns></returns>
		public bool UpdateDataOrderById(int id,string direction)
		{
			try
			{
				//可以实现更新的前提是，表必须有orderid
				string strSql = "";
				// The record is read first to learn its orderid and, if present, its optionid,
				// which limits the swap to records of the same option.
				strSql= " select * from "+this._tableName+" where id = "+id.ToString();
				DataTable dt = this.DtQuery(strSql,new SqlParameter[]{});

				if(dt!=null && dt.Rows.Count>0)
				{
				
					//所有可以允许修改记录排序的表，判断是否存在按类更新排序
					string strWhere="";
					if(dt.Columns.Contains("optionid"))
					{
						strWhere = " and optionid = "+dt.Rows[0]["optionid"].ToString()+" ";
					}

					//update order asc
					string offSetField="";
					string offSetFieldValue="";
					
					offSetField="orderid";
					offSetFieldValue=dt.Rows[0]["orderid"].ToString();

					// Swaps positions with the neighbour. For "up" with orderid 5, this record
					// gets 4 and the other record that had 4 gets 5; any other direction moves
					// down symmetrically. Both updates run in one batch.
					strSql=" update "+this._tableName+" set "+offSetField+" = "+offSetField+" "+(direction=="up"?"-":"+")+" 1  where id = "+id.ToString()+"  "+strWhere;
					strSql=strSql
						+" update "+this._tableName+" set "+offSetField+" = "+offSetField+" "+(direction=="up"?"+":"-")+" 1  where id <> "+id.ToString()+" and "+offSetField+" = "+(int.Parse(offSetFieldValue)+(direction=="up"?-1:1)).ToString()+" "+strWhere;
					this.ExecNonQuery(strSql,new SqlParameter[]{});
				}
				return true;
			}
			catch(Exception ex)
			{
				// Any failure, including a missing orderid column, returns false. A missing record
				// also returns true without changes.
				return false;
			}
		}

		/// <summary>
		/// 删除信息
		/// </summary>
		/// <returns></returns>
		public bool DeleteDataById(int id)
		{
			try
			{
				string strSql="";
				// Physical delete by id, unlike DeleteDataAsXById.
				strSql=" delete from "+this._tableName+" where id = "+id.ToString()+"";
				this.ExecNonQuery(strSql,new SqlParameter[]{});
				return true;
			}
			catch(Exception ex)
			{
				return false;
			}
		}

		/// <summary>
		/// 删除前的验证
		/// </summary>
		/// <returns></returns>
		public bool CheckDelete(int id,string optionid,out string errorMsg)
		{
			errorMsg="";
			// The field list comes from the visible active fields of the option, and the record is
			// read without an option filter.
			DataTable dt = this.GetUserInterfaceByOptionId(optionid);
			DataTable datadt=this.GetDataById(id);
			if(datadt==null || datadt.Rows.Count==0)
			{
				errorMsg="没有相应的数据！";
				return  false;
			}
			DataRow datarow = datadt.Rows[0];

			// Every stored-procedure check runs before any dynamic check. Each procedure receives
			// this record's value of its own field as @value, and any return other than 1 blocks
			// the delete with the configured message.
			foreach(DataRow row in dt.Rows)
			{
				//静态存储过程
				if(row["CheckFunctionAtServerDelete"]!=DBNull.Value &&row["CheckFunctionAtServerDelete"].ToString()!="")
				{
					string _functionName = row["CheckFunctionAtServerDelete"].ToString();
					SqlConnection conn = null;
					conn = new SqlConnection(this.connectString);
					SqlCommand cmd = new SqlCommand(_functionName,conn);
					conn.Open();
					cmd.CommandType = CommandType.StoredProcedure;
					cmd.Parameters.Add(new SqlParameter("@value",SqlDbType.VarChar));
					cmd.Parameters["@value"].Value = datarow[row["fieldname"].ToString()].ToString();
					cmd.Parameters.Add(new SqlParameter("@return",SqlDbType.VarChar)); 
					cmd.Parameters["@return"].Direction = ParameterDirection.ReturnValue;
					try
					{
						cmd.ExecuteNonQuery();
					}
					finally
					{
						conn.Close();
					}
					if(cmd.Parameters["@return"].Value.ToString()!="1")
					{
						string checkServerErrorMsg="";
						if(row["CheckFunctionAtServerErrorDelete"] != DBNull.Value)
						{
							checkServerErrorMsg = row["CheckFunctionAtServerErrorDelete"].ToString();
						}
						errorMsg = row["ZhName"].ToString()+"错误！"+checkServerErrorMsg;
						return false;
					}										
				}
			}

			foreach(DataRow row in dt.Rows)
			{
				//动态存储过程
				if(row["CheckFunctionDynamicDelete"]!=DBNull.Value && row["CheckFunctionDynamicDelete"].ToString()!="")
				{
					string dynamicCheckFunction = row["CheckFunctionDynamicDelete"].ToString();
					string msg="";
					
					// optionid must parse as an int here.
					if(!this.InvokeCheckForDelete(dynamicCheckFunction,int.Parse(optionid),id,out msg))
					{
						errorMsg = row["ZhName"].ToString()+"删除错误！"+msg;
						return false;
					}
				}
			}
			
			return true;
		}

		/// <summary>
		/// 删除信息标识状态位（注意，需要有state字段更新为X）
		/// </summary>
		/// <returns></returns>
		public bool DeleteDataAsXById(int id)
		{
			try
			{
				string strSql="";
				// Soft delete: state 'X' hides the row from GetData, which lists only rows whose
				// state is not 'X'. The table needs a state column.
				strSql=" update "+this._tableName+" set state = 'X' where id = "+id.ToString()+"";
				this.ExecNonQuery(strSql,new SqlParameter[]{});
				return true;
			}
			catch(Exception ex)
			{
				return false;
			}
		}

		/// <summary>
		/// 根据hashtable生成字段条件（字段名作为标识符，值作为参数）
		/// </summary>
		private static string BuildFieldWhere(Hashtable hb)
		{
			string where="";
			int i=0;
			// Each hb key becomes a bracket-quoted column with any ] doubled and compared to
			// @c<i>, so {"parentid":4} gives " and [parentid] = @c0 ". BuildFieldParms numbers
			// values in the same enumeration order, so hb must not change between the two calls.
			foreach(DictionaryEntry node in hb)
			{
				where = where+" and ["+node.Key.ToString().Replace("]","]]")+"] = @c"+i.ToString()+" ";
				i++;
			}
			return where;
		}

		/// <summary>
		/// The value of a numeric field for its parameter, read the way a SQL literal is read
		/// (invariant culture); a blank field counts as 0.
		/// </summary>
		private static decimal NumericValue(string value)
		{
			// Callers pass text already stripped of brackets and thousands separators, so
			// "1,234.5" arrives as "1234.5" and becomes 1234.5m.
			return value==""?0m:decimal.Parse(value,System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// 根据hashtable生成字段条件对应的参数
		/// </summary>
		private static SqlParameter[] BuildFieldParms(Hashtable hb)
		{
			ArrayList list = new ArrayList();
			int i=0;
			foreach(DictionaryEntry node in hb)
			{
				// Null values are sent as DBNull. Each query call builds a fresh array whose @c
				// names match BuildFieldWhere's.
				list.Add(new SqlParameter("@c"+i.ToString(),node.Value==null?(object)DBNull.Value:node.Value));
				i++;
			}
			return (SqlParameter[])list.ToArray(typeof(SqlParameter));
		}

		/// <summary>
		/// 获取当前表id的上一个id，根据orderid排列，无则返回空
		/// </summary>
		/// <returns></returns>
		public string GetPreIdById(int id,Hashtable hb,params object[] argument )
		{
			string strSql="";

			string gendWhere="";
			if(argument.Length>0&&argument[0]!=null&&argument[0].ToString()!="-1")
			{
				gendWhere=" and optionid = "+argument[0].ToString()+" ";
				int optionId = int.Parse(argument[0].ToString());
			}

			//自定义的表查询点
			string customerWhere=BuildFieldWhere(hb);

			string whereStr="";
			// With a real id, the first query finds that record's orderid, and 0 if it is not
			// active. With id -1 it takes the highest orderid among the filtered rows, so the
			// second query returns the last record.
			if(id!=-1)
			{
				whereStr=" and id = "+id.ToString()+" ";
			}
			strSql = " select isnull(max(orderid),0) from "+this._tableName+" where state = '1' "+whereStr+gendWhere+customerWhere;

			string orderid=this.ScalarQuery(strSql,BuildFieldParms(hb)).ToString();
			// A lower orderid, highest first with id breaking ties, gives the previous record; ""
			// when there is none.
			strSql=" select top 1 id from "+this._tableName+" where orderid "+(id!=-1?" < ":"=")+" "+orderid+" and state = '1' "+gendWhere+customerWhere+" order by orderid desc,id desc ";

			DataTable dt=this.DtQuery(strSql,BuildFieldParms(hb));
			if(dt!=null && dt.Rows.Count>0  && dt.Rows[0][0]!=DBNull.Value)
			{
				return dt.Rows[0][0].ToString();
			}
			return "";
		}

		/// <summary>
		/// 获取当前表id的下一个id，根据orderid排列，无则返回空
		/// </summary>
		/// <returns></returns>
		public string GetNextIdById(int id,Hashtable hb,params object[] argument )
		{
			string strSql="";

			string gendWhere="";
			if(argument.Length>0&&argument[0]!=null&&argument[0].ToString()!="-1")
			{
				gendWhere=" and optionid = "+argument[0].ToString()+" ";
				int optionId = int.Parse(argument[0].ToString());
			}

			//自定义的表查询点
			string customerWhere=BuildFieldWhere(hb);

			string whereStr="";
			if(id!=-1)
			{
				whereStr=" and id = "+id.ToString()+" ";
			}
			// Mirror of GetPreIdById: min instead of max. With id -1 this gives the first record,
			// otherwise the next one with a higher orderid.
			strSql = " select isnull(min(orderid),0) from "+this._tableName+" where state = '1' "+whereStr+gendWhere+customerWhere;
			string orderid=this.ScalarQuery(strSql,BuildFieldParms(hb)).ToString();
			strSql=" select top 1 id from "+this._tableName+" where orderid "+(id!=-1?" > ":"=")+" "+orderid+" and state = '1' "+gendWhere+customerWhere+" order by orderid,id ";

			DataTable dt=this.DtQuery(strSql,BuildFieldParms(hb));
			if(dt!=null && dt.Rows.Count>0  && dt.Rows[0][0]!=DBNull.Value)
			{
				return dt.Rows[0][0].ToString();
			}
			return "";
		}


		/// <summary>
		/// 获取当前表id的上一个id，根据父表字段排序，无则返回空
		/// </summary>
		/// <returns></returns>
		public string GetPreIdById2(int id,string parentField,Hashtable hb,params object[] argument)
		{
			string strSql="";

			string gendWhere="";
			if(argument.Length>0&&argument[0]!=null&&argument[0].ToString()!="-1")
			{
				gendWhere=" and optionid = "+argument[0].ToString()+" ";
				int optionId = int.Parse(argument[0].ToString());
			}

			//自定义的表查询点
			string customerWhere=BuildFieldWhere(hb);

			string whereStr="";
			if(id!=-1)
			{
				whereStr=" and id = "+id.ToString()+" ";
			}
			// Navigation is confined to rows sharing a parentField value with the filtered set.
			// With a real id, that is the siblings of the current record.
			strSql = " select isnull(max(orderid),0) from "+this._tableName+" where state = '1' "+whereStr+" and "+parentField+" in ( "+
						" select "+parentField+" from "+this._tableName+" where 1=1 "+whereStr+gendWhere+customerWhere+" ) ";

			string orderid=this.ScalarQuery(strSql,BuildFieldParms(hb)).ToString();
			strSql=" select top 1 id from "+this._tableName+" where orderid "+(id!=-1?" < ":"=")+" "+orderid+" and state = '1' and "+parentField+" in ( "+
						" select "+parentField+" from "+this._tableName+" where 1=1 "+whereStr+gendWhere+customerWhere+" ) order by orderid desc,id desc ";

			DataTable dt=this.DtQuery(strSql,BuildFieldParms(hb));
			if(dt!=null && dt.Rows.Count>0  && dt.Rows[0][0]!=DBNull.Value)
			{
				return dt.Rows[0][0].ToString();
			}
			return "";
		}

		/// <summary>
		/// 获取当前表id的下一个id，根据父表字段排序，无则返回空
		/// </summary>
		/// <returns></returns>
		public string GetNextIdById2(int id,string parentField,Hashtable hb,params object[] argument)
		{
			string strSql="";

			string gendWhere="";
			if(argument.Length>0&&argument[0]!=null&&argument[0].ToString()!="-1")
			{
				gendWhere=" and optionid = "+argument[0].ToString()+" ";
				int optionId = int.Parse(argument[0].ToString());
			}

			//自定义的表查询点
			string customerWhere=BuildFieldWhere(hb);

			string whereStr="";
			if(id!=-1)
			{
				whereStr=" and id = "+id.ToString()+" ";
			}
			// Same sibling scope as GetPreIdById2, moving to the next higher orderid.
			strSql = " select isnull(min(orderid),0) from "+this._tableName+" where state = '1' "+whereStr+" and "+parentField+" in ( "+
						" select "+parentField+" from "+this._tableName+" where 1=1 "+whereStr+gendWhere+customerWhere+" ) ";
			string orderid=this.ScalarQuery(strSql,BuildFieldParms(hb)).ToString();
			strSql=" select top 1 id from "+this._tableName+" where orderid "+(id!=-1?" > ":"=")+" "+orderid+" and state = '1' and "+parentField+" in ( "+
				" select "+parentField+" from "+this._tableName+" where 1=1 "+whereStr+gendWhere+customerWhere+" ) order by orderid,id ";
			DataTable dt=this.DtQuery(strSql,BuildFieldParms(hb));
			if(dt!=null && dt.Rows.Count>0  && dt.Rows[0][0]!=DBNull.Value)
			{
				return dt.Rows[0][0].ToString();
			}
			return "";
		}

		/// <summary>
		/// 删除行（无须验证）
		/// </summary>
		/// <returns></returns>
		public bool DeleteRowById(int id,Hashtable hb,params object[] argument )
		{
			try
			{
				string strSql="";

				string gendWhere="";
				if(argument.Length>0&&argument[0]!=null&&argument[0].ToString()!="-1")
				{
					gendWhere=" and optionid = "+argument[0].ToString()+" ";
					int optionId = int.Parse(argument[0].ToString());
				}

				//自定义的表查询点
				string customerWhere=BuildFieldWhere(hb);

				string whereStr="";
				if(id!=-1)
				{
					whereStr=" and id = "+id.ToString()+" ";
				}
				// Deletes every row matching the option, hb equalities and id together. With id
				// -1, an empty hb and no option, the statement "where 1 = 1" removes all rows of
				// the table.
				strSql = " delete from "+this._tableName+" where 1 = 1 "+gendWhere+customerWhere+whereStr;
				this.ExecNonQuery(strSql,BuildFieldParms(hb));
				return true;
			}
			catch(Exception ex)
			{
				return false;
			}
		}

		/// <summary>
		/// 执行自定义存储过程
		/// </summary>
		/// <returns></returns>
		public bool ExecAfterSave(string procedureName,short id,string isAdd)
		{
			SqlCommand cmd = null; 
			SqlConnection conn = null;
			conn = new SqlConnection(this.connectString);
			// The stored procedure receives the record id and the add/update flag. Only a return
			// value of 1 counts as success, and the connection is closed in finally whether or not
			// it throws.
			cmd = new SqlCommand(procedureName,conn);
			conn.Open();
			cmd.CommandType = CommandType.StoredProcedure;
			cmd.Parameters.Add(new SqlParameter("@id",SqlDbType.Int));
			cmd.Parameters["@id"].Value = id;
			cmd.Parameters.Add(new SqlParameter("@isadd",SqlDbType.VarChar));
			cmd.Parameters["@isadd"].Value = isAdd;
			cmd.Parameters.Add(new SqlParameter("@return",SqlDbType.VarChar)); 
			cmd.Parameters["@return"].Direction = ParameterDirection.ReturnValue;
			try
			{
				cmd.ExecuteNonQuery();
			}
			finally
			{
				conn.Close();
			}
			if(cmd.Parameters["@return"].Value.ToString()!="1")
			{
				return false;
			}
			return true;
		}
    }


}
