-- SynoDex database for MariaDB: the tables, v_* views and synodex.* functions that
-- the SynoDex DAL (SynoDex.DAL) uses. Loaded by .ci/run and the README's command:
--   mysql synodex < SynoDex.DAL/synodex.sql
-- into an existing database named synodex. Re-runnable: it drops and recreates everything.

SET NAMES utf8mb4 COLLATE utf8mb4_general_ci;
ALTER DATABASE synodex CHARACTER SET utf8mb4 COLLATE utf8mb4_general_ci;

-- ---------------------------------------------------------------- metadata

DROP TABLE IF EXISTS userinterface;
CREATE TABLE userinterface (
  id int AUTO_INCREMENT PRIMARY KEY,
  tableid int,
  optionid int,
  state char(1),
  ishidden char(1),
  isCanModify char(1),
  isquery char(1),
  isModify char(1),
  isshowgrid char(1),
  orderid int,
  fieldname varchar(50),
  ZhName varchar(50),
  valueType varchar(1),
  TreeSelect char(1),
  InputType varchar(1),
  InputTypeAttribute varchar(10),
  CheckFunctionDynamic varchar(200),
  AutoProcedureName varchar(500),
  numericdirection varchar(2),
  checkfunctionatserver varchar(100),
  checkfunctionatservererror varchar(200),
  defaultValue varchar(200),
  defaultFromsql varchar(500),
  RelationTable varchar(50),
  textField varchar(50),
  valueField varchar(50),
  conditionString varchar(500),
  conditionsymbol char(1),
  subtable varchar(50),
  subtablekey varchar(50),
  subtablevalue varchar(50),
  SubDefaultFieldName varchar(200),
  SubDefaultFieldValue varchar(200),
  subDefaultQuery char(1),
  CheckFunctionAtServerDelete varchar(100),
  CheckFunctionAtServerErrorDelete varchar(200),
  CheckFunctionDynamicDelete varchar(200)
);

DROP TABLE IF EXISTS tables;
CREATE TABLE tables (
  id int AUTO_INCREMENT PRIMARY KEY,
  tablename varchar(50),
  zhname varchar(100),
  pagestyle varchar(20),
  parentfield varchar(50),
  checksave varchar(200),
  cssfile varchar(200),
  disableAppendColumn varchar(50),
  deleteType varchar(10),
  CheckReadonly varchar(200),
  windowInitState varchar(20),
  AfterSave varchar(100),
  UpdateHook varchar(200),
  TotalColumn varchar(200),
  TempletName varchar(100),
  SortStyle varchar(100)
);

DROP TABLE IF EXISTS options;
CREATE TABLE options (
  id int PRIMARY KEY,
  optionname varchar(100),
  insertoptionid char(1),
  cssfile varchar(200),
  disableAppendColumn varchar(50),
  deleteType varchar(10),
  CheckReadonly varchar(200),
  windowInitState varchar(20),
  AfterSave varchar(100),
  UpdateHook varchar(200),
  TotalColumn varchar(200),
  TempletName varchar(100),
  SortStyle varchar(100)
);

DROP TABLE IF EXISTS systemoption;
CREATE TABLE systemoption (
  id int AUTO_INCREMENT PRIMARY KEY,
  optionid int,
  optioncode varchar(20),
  optionname varchar(100),
  shortname varchar(50),
  orderid int,
  memos varchar(200),
  reserve1 varchar(100),
  reserve2 varchar(100),
  reserve3 varchar(100),
  reserve4 varchar(100),
  reserve5 varchar(100),
  reserve6 varchar(20),
  state char(1),
  attribute varchar(20)
);

DROP TABLE IF EXISTS billconstruct;
CREATE TABLE billconstruct (
  id int AUTO_INCREMENT PRIMARY KEY,
  billtype varchar(10),
  optionid int,
  billname varchar(100),
  cssfile varchar(200),
  totalcolumn varchar(200),
  templetname varchar(100),
  checkprocedure varchar(100),
  tablemain varchar(50),
  tabledetail varchar(50),
  DetailMenuID varchar(20),
  billshortname varchar(20),
  numericdirection int
);

DROP TABLE IF EXISTS billconstructitem;
CREATE TABLE billconstructitem (
  id int AUTO_INCREMENT PRIMARY KEY,
  billconstructid int,
  valuetype varchar(10),
  subtype varchar(10),
  gridIndex int,
  state char(1),
  orderid int,
  treeselect char(1),
  wheretype char(1),
  reserve1 varchar(1000),
  reserve2 varchar(1000),
  reserve3 varchar(1000),
  reserve4 varchar(1000),
  reserve5 varchar(1000),
  reserve6 varchar(1000),
  reserve7 varchar(1000)
);

DROP TABLE IF EXISTS setting;
CREATE TABLE setting (
  identifier varchar(50),
  description varchar(200),
  setting varchar(200),
  state char(1)
);

-- ---------------------------------------------------------------- bills, stock, suppliers

DROP TABLE IF EXISTS goodsmain;
CREATE TABLE goodsmain (
  id int AUTO_INCREMENT PRIMARY KEY,
  billId varchar(20),
  billtype varchar(10),
  addtime datetime,
  state varchar(2),
  userid varchar(20),
  relationid varchar(20),
  storageID varchar(20),
  originalityID varchar(20),
  description varchar(200),
  systemTm datetime,
  attribute varchar(10),
  checkuserid varchar(20),
  checktime datetime
);

DROP TABLE IF EXISTS goodsitem;
CREATE TABLE goodsitem (
  id int AUTO_INCREMENT PRIMARY KEY,
  parentid int,
  code varchar(20),
  price decimal(19,4),
  num decimal(18,3),
  orderid int,
  state char(1)
);

DROP TABLE IF EXISTS orders;
CREATE TABLE orders (
  id int AUTO_INCREMENT PRIMARY KEY,
  billId varchar(20),
  billtype varchar(10),
  addtime datetime,
  state varchar(2),
  userid varchar(20),
  relationid varchar(20),
  storageID varchar(20),
  originalityID varchar(20),
  description varchar(200),
  systemTm datetime,
  attribute varchar(10)
);

DROP TABLE IF EXISTS orderitem;
CREATE TABLE orderitem (
  parentid int,
  code varchar(20),
  price decimal(19,4),
  num decimal(18,3),
  orderid int,
  state char(1)
);

DROP TABLE IF EXISTS inventorybillmain;
CREATE TABLE inventorybillmain (
  id int AUTO_INCREMENT PRIMARY KEY,
  inventoryId int,
  billId varchar(20),
  addtime datetime,
  state varchar(2),
  userid varchar(20),
  originalityID varchar(20),
  description varchar(200),
  systemTm datetime,
  attribute varchar(10)
);

DROP TABLE IF EXISTS inventorybillitem;
CREATE TABLE inventorybillitem (
  parentid int,
  code varchar(20),
  price decimal(19,4),
  num decimal(18,3),
  orderid int,
  state char(1)
);

DROP TABLE IF EXISTS inventory;
CREATE TABLE inventory (
  id int AUTO_INCREMENT PRIMARY KEY,
  storageid varchar(20),
  state varchar(2),
  inventorytime datetime,
  checkTime datetime,
  checkUser varchar(20)
);

DROP TABLE IF EXISTS inventoryitem;
CREATE TABLE inventoryitem (
  inventoryid int,
  code varchar(20),
  realnum decimal(18,3),
  accountnum decimal(18,3),
  discrepantnum decimal(18,3),
  stockprice decimal(19,4),
  storageid varchar(20)
);

-- Exactly these six columns in this order: Inventory.cs inserts positionally.
DROP TABLE IF EXISTS storage;
CREATE TABLE storage (
  storageid varchar(20) NOT NULL,
  code varchar(20) NOT NULL,
  num decimal(18,3),
  initialnum decimal(18,3),
  upnum decimal(18,3),
  downnum decimal(18,3),
  PRIMARY KEY (storageid, code)
);

DROP TABLE IF EXISTS adjustprice;
CREATE TABLE adjustprice (
  id int AUTO_INCREMENT PRIMARY KEY,
  billId varchar(20),
  originalityID varchar(20),
  priceType varchar(2),
  addtime datetime,
  userid varchar(20),
  description varchar(200),
  systemTm datetime,
  attribute varchar(10),
  checkuserid varchar(20),
  checktime datetime,
  state varchar(2)
);

DROP TABLE IF EXISTS adjustpriceitem;
CREATE TABLE adjustpriceitem (
  parentid int,
  code varchar(20),
  oldprice decimal(19,4),
  newprice decimal(19,4),
  orderid int
);

DROP TABLE IF EXISTS operatelog;
CREATE TABLE operatelog (
  userid varchar(20),
  tm datetime,
  operate varchar(50),
  logcontent varchar(200)
);

DROP TABLE IF EXISTS supply;
CREATE TABLE supply (
  code varchar(20),
  supplyname varchar(100)
);

-- ---------------------------------------------------------------- front of house

DROP TABLE IF EXISTS tableinfo;
CREATE TABLE tableinfo (
  id varchar(12) PRIMARY KEY,
  tableid varchar(20),
  datetm varchar(8),
  period varchar(20),
  intime datetime,
  outtime datetime,
  number int,
  useridopen varchar(20),
  waiter varchar(20),
  memberid varchar(20),
  memo varchar(200),
  state char(1),
  printcounter int,
  clientname varchar(50)
);

DROP TABLE IF EXISTS tableitem;
CREATE TABLE tableitem (
  id varchar(12) NOT NULL,
  indexid int NOT NULL,
  menuid varchar(20),
  originalprice decimal(19,4),
  realprice decimal(19,4),
  number decimal(18,3),
  state char(1),
  largess char(1),
  pause char(1),
  hurry int,
  isalcohol char(1),
  ensuretime datetime,
  optionstring varchar(200),
  servingTime datetime,
  PRIMARY KEY (id, indexid)
);

DROP TABLE IF EXISTS sale;
CREATE TABLE sale (
  id varchar(12) PRIMARY KEY,
  tableid varchar(20),
  intime datetime,
  outtime datetime,
  number int,
  waiter varchar(20),
  memo varchar(200),
  total decimal(19,4),
  paymoney decimal(19,4),
  memberid varchar(20),
  memberlevel varchar(20),
  rebate varchar(10),
  period varchar(20),
  useridopen varchar(20),
  useridcashier varchar(20),
  printcounter int,
  rebatemoney decimal(19,4)
);

DROP TABLE IF EXISTS saleitem;
CREATE TABLE saleitem (
  id varchar(12) NOT NULL,
  indexid int NOT NULL,
  menuid varchar(20),
  originalprice decimal(19,4),
  realprice decimal(19,4),
  number decimal(18,3),
  optionstring varchar(200),
  state char(1),
  largess char(1),
  isabate char(1),
  isalcohol char(1),
  ensureTime datetime,
  servingTime datetime,
  pause char(1),
  PRIMARY KEY (id, indexid)
);

DROP TABLE IF EXISTS pay;
CREATE TABLE pay (
  saleid varchar(12) NOT NULL,
  indexid int NOT NULL,
  paytype varchar(20),
  cash decimal(19,4),
  exchangerate decimal(18,4),
  PRIMARY KEY (saleid, indexid)
);

DROP TABLE IF EXISTS memberrecord;
CREATE TABLE memberrecord (
  memberId varchar(20),
  tm datetime,
  saleid varchar(12),
  total decimal(19,4)
);

DROP TABLE IF EXISTS member;
CREATE TABLE member (
  id int AUTO_INCREMENT PRIMARY KEY,
  name varchar(50),
  shortname varchar(20),
  sex varchar(2),
  birthday datetime,
  mobile varchar(20),
  level varchar(20),
  state char(1),
  memo varchar(200),
  total decimal(19,4) DEFAULT 0,
  registertime datetime,
  lasttime datetime
);

DROP TABLE IF EXISTS saleproduct;
CREATE TABLE saleproduct (
  id varchar(12) PRIMARY KEY,
  saleid varchar(12),
  saletime datetime,
  total decimal(19,4),
  originalTotal decimal(19,4)
);

DROP TABLE IF EXISTS saleproductitem;
CREATE TABLE saleproductitem (
  id varchar(12) NOT NULL,
  indexid int NOT NULL,
  code varchar(20),
  storageId varchar(20),
  originalprice decimal(19,4),
  realprice decimal(19,4),
  stockprice decimal(19,4),
  gain decimal(19,4),
  number decimal(18,3),
  largess char(1),
  isabate int,
  PRIMARY KEY (id, indexid)
);

DROP TABLE IF EXISTS hurry;
CREATE TABLE hurry (
  tableinfoId varchar(12),
  datetm datetime,
  fromposition varchar(20),
  tableitemIndexid int
);

DROP TABLE IF EXISTS subscribe;
CREATE TABLE subscribe (
  id int AUTO_INCREMENT PRIMARY KEY,
  name varchar(50),
  phone varchar(30),
  period varchar(20),
  tm datetime,
  tableid varchar(20),
  deposit decimal(19,4),
  memo varchar(200),
  number int,
  userid varchar(20),
  receivetm datetime,
  state char(1),
  saleid varchar(12),
  subscribetype varchar(20),
  opentime datetime
);

DROP TABLE IF EXISTS serviceinfo;
CREATE TABLE serviceinfo (
  id int AUTO_INCREMENT PRIMARY KEY,
  tm datetime,
  tableid varchar(20),
  content varchar(50),
  state char(1)
);

DROP TABLE IF EXISTS cashrecord;
CREATE TABLE cashrecord (
  billDate datetime,
  payDate datetime,
  payStyle varchar(20),
  payNumber decimal(19,4),
  exchangeRate decimal(18,4),
  cashierUser varchar(20),
  financeUser varchar(20)
);

-- ---------------------------------------------------------------- menu, products, classes, suggestions

DROP TABLE IF EXISTS menu;
CREATE TABLE menu (
  id int AUTO_INCREMENT PRIMARY KEY,
  menuname varchar(100),
  unit varchar(20),
  price decimal(19,4),
  description varchar(500),
  markettime datetime,
  orderid int,
  state char(1),
  taste varchar(20),
  imagename varchar(200),
  commend varchar(2),
  promotion varchar(2),
  printto varchar(20),
  bigphoto longblob,
  smallphoto longblob,
  shortname varchar(20),
  container varchar(20),
  staple char(1),
  consumecount int DEFAULT 0,
  canabate int DEFAULT 0,
  productdepartment varchar(20) DEFAULT ''
);

DROP TABLE IF EXISTS menuclass;
CREATE TABLE menuclass (
  id int AUTO_INCREMENT PRIMARY KEY,
  menuid int,
  classid int,
  orderid int,
  state char(1)
);

DROP TABLE IF EXISTS class;
CREATE TABLE class (
  id int AUTO_INCREMENT PRIMARY KEY,
  classname varchar(50),
  classmodeid int,
  orderid int,
  state char(1),
  attribute varchar(2)
);

-- Ids above 10000: Menu.cs treats a class id > 10000 as a classmode id.
DROP TABLE IF EXISTS classmode;
CREATE TABLE classmode (
  id int AUTO_INCREMENT PRIMARY KEY,
  modename varchar(50),
  orderid int,
  state char(1)
) AUTO_INCREMENT = 10001;

DROP TABLE IF EXISTS classdevice;
CREATE TABLE classdevice (
  classid int,
  state char(1),
  orderid int
);

DROP TABLE IF EXISTS menustuff;
CREATE TABLE menustuff (
  id int AUTO_INCREMENT PRIMARY KEY,
  menuid int,
  type char(1),
  rawmaterialid varchar(20),
  state char(1)
);

DROP TABLE IF EXISTS menuoption;
CREATE TABLE menuoption (
  id int AUTO_INCREMENT PRIMARY KEY,
  menuid int,
  optionid varchar(20),
  state char(1)
);

DROP TABLE IF EXISTS product;
CREATE TABLE product (
  id int AUTO_INCREMENT PRIMARY KEY,
  code varchar(20),
  productname varchar(100),
  classid int,
  orderid int,
  state char(1),
  unit varchar(20),
  price decimal(19,4),
  isShowPad varchar(2),
  ProductPhoto longblob,
  stockprice decimal(19,4),
  shortname varchar(20),
  printto varchar(20),
  canabate int,
  productdepartment varchar(20),
  storageid varchar(20)
);

DROP TABLE IF EXISTS health;
CREATE TABLE health (
  id int AUTO_INCREMENT PRIMARY KEY,
  type char(1),
  healthvalue int
);

DROP TABLE IF EXISTS healthitem;
CREATE TABLE healthitem (
  healthid int,
  flagid int,
  stuffid varchar(20)
);

DROP TABLE IF EXISTS strategy;
CREATE TABLE strategy (
  id int AUTO_INCREMENT PRIMARY KEY,
  peoplemin int,
  peoplemax int,
  moneymin decimal(19,4),
  moneymax decimal(19,4),
  state char(1),
  menunumber int
);

DROP TABLE IF EXISTS strategystuff;
CREATE TABLE strategystuff (
  StrategyId int
);

DROP TABLE IF EXISTS strategycontainer;
CREATE TABLE strategycontainer (
  StrategyId int
);

DROP TABLE IF EXISTS priority;
CREATE TABLE priority (
  menuid int
);

DROP TABLE IF EXISTS strategypriority;
CREATE TABLE strategypriority (
  menuid int,
  strategyid int
);

-- ---------------------------------------------------------------- system menu, print templates

DROP TABLE IF EXISTS systemmenu;
CREATE TABLE systemmenu (
  menuid varchar(20),
  menuname varchar(50),
  menutype varchar(10),
  address varchar(200),
  icon varchar(100),
  target varchar(20),
  state char(1),
  orderid int
);

DROP TABLE IF EXISTS printtable;
CREATE TABLE printtable (
  id int AUTO_INCREMENT PRIMARY KEY,
  mainsql longtext,
  detailsql longtext
);

DROP TABLE IF EXISTS printtabledetail;
CREATE TABLE printtabledetail (
  printid int,
  ptype int,
  orderid int
);

-- ---------------------------------------------------------------- Purview framework tables

DROP TABLE IF EXISTS pb_module;
CREATE TABLE pb_module (
  pb_id varchar(20),
  pb_name varchar(50)
);

DROP TABLE IF EXISTS pb_staff;
CREATE TABLE pb_staff (
  pb_login_id varchar(20),
  pb_name varchar(50)
);

DROP TABLE IF EXISTS pb_department;
CREATE TABLE pb_department (
  pb_id varchar(20),
  pb_name varchar(50)
);

-- ---------------------------------------------------------------- generic BaseAuto test table

DROP TABLE IF EXISTS mytest;
CREATE TABLE mytest (
  id int AUTO_INCREMENT PRIMARY KEY,
  state char(1),
  orderid int,
  optionid int
);

-- ---------------------------------------------------------------- required rows

-- Factory.GetCommonByTableId(1) needs a tables row with id 1, and BillBase.GetNullTableId
-- needs one named 'nulltable'; one row serves both.
INSERT INTO tables (id, tablename) VALUES (1, 'nulltable');

-- ---------------------------------------------------------------- views

-- Dishes (menu) and drinks (products in the AlcoholClassMode classes) as one list.
CREATE OR REPLACE VIEW v_menu AS
SELECT CAST(m.id AS char(20)) AS id, m.menuname AS pname, m.unit, m.price, m.printto,
       m.canabate, m.bigphoto, CAST(NULL AS char(20)) AS storageid, m.productdepartment,
       (SELECT MIN(mc.classid) FROM menuclass mc WHERE mc.menuid = m.id) AS classid
FROM menu m
UNION ALL
SELECT p.code, p.productname, p.unit, p.price, p.printto,
       p.canabate, p.ProductPhoto, p.storageid, p.productdepartment, p.classid
FROM product p JOIN class c ON c.id = p.classid
WHERE CAST(c.classmodeid AS char(20)) IN (SELECT setting FROM setting WHERE identifier = 'AlcoholClassMode');

CREATE OR REPLACE VIEW v_product AS
SELECT p.code, p.productname AS pname, p.shortname, p.unit AS unitname, p.stockprice,
       p.classid, c.classname
FROM product p LEFT JOIN class c ON c.id = p.classid;

CREATE OR REPLACE VIEW v_class AS
SELECT c.id AS classid, c.classname
FROM class c
WHERE c.state = '1'
  AND CAST(c.classmodeid AS char(20)) IN (SELECT setting FROM setting
        WHERE identifier IN ('ProductClassMode', 'StuffClassMode', 'AlcoholClassMode'));

-- Active non-staple dishes with a main ingredient in a meat class (attribute '01').
CREATE OR REPLACE VIEW v_menumeat AS
SELECT a.id
FROM menu a
WHERE a.state = '1' AND a.staple = '0'
  AND EXISTS (SELECT 1 FROM menustuff b
              JOIN product d ON d.code = b.rawmaterialid
              JOIN class c ON c.id = d.classid
              WHERE b.menuid = a.id AND b.type = '0' AND c.attribute = '01'
                AND CAST(c.classmodeid AS char(20)) IN (SELECT setting FROM setting WHERE identifier = 'StuffClassMode'));

CREATE OR REPLACE VIEW v_menucole AS
SELECT a.id
FROM menu a
WHERE a.state = '1' AND a.staple = '0' AND a.id NOT IN (SELECT id FROM v_menumeat);

-- One row per (active dish, main ingredient).
CREATE OR REPLACE VIEW v_menustuffcontainer AS
SELECT a.id AS menuid, d.classid AS stuffclassid, a.price
FROM menu a
JOIN menustuff b ON b.menuid = a.id AND b.type = '0'
JOIN product d ON d.code = b.rawmaterialid
WHERE a.state = '1';

-- The MenuClassMode and AlcoholClassMode modes plus the MenuClassMode classes.
CREATE OR REPLACE VIEW v_menualcohol AS
SELECT id, modename AS name
FROM classmode
WHERE CAST(id AS char(20)) IN (SELECT setting FROM setting WHERE identifier IN ('MenuClassMode', 'AlcoholClassMode'))
UNION ALL
SELECT a.id, a.classname
FROM class a
WHERE a.state = '1'
  AND CAST(a.classmodeid AS char(20)) IN (SELECT setting FROM setting WHERE identifier = 'MenuClassMode');

-- ---------------------------------------------------------------- functions

DROP FUNCTION IF EXISTS GenIdByTableAndDate;
DROP FUNCTION IF EXISTS GetItemIndexId;
DROP FUNCTION IF EXISTS GenSaleProductId;
DROP FUNCTION IF EXISTS gengoodsbillid;
DROP FUNCTION IF EXISTS genordersbillid;
DROP FUNCTION IF EXISTS GenInventoryBillId;

DELIMITER //

-- New order id: yyyyMMdd + 4-digit sequence of the day, unique over tableinfo, sale and subscribe
-- (a paid order's id lives on in sale, a cancelled or deleted booking's in subscribe.saleid).
CREATE FUNCTION GenIdByTableAndDate(p_table varchar(50)) RETURNS varchar(12)
NOT DETERMINISTIC READS SQL DATA
BEGIN
  DECLARE d char(8) DEFAULT DATE_FORMAT(NOW(), '%Y%m%d');
  DECLARE m varchar(12);
  IF p_table <> 'tableinfo' THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'GenIdByTableAndDate: only tableinfo is supported';
  END IF;
  SELECT MAX(x) INTO m FROM (
    SELECT MAX(id) AS x FROM tableinfo WHERE id LIKE CONCAT(d, '%') AND id REGEXP '^[0-9]{12}$'
    UNION ALL
    SELECT MAX(id) FROM sale WHERE id LIKE CONCAT(d, '%') AND id REGEXP '^[0-9]{12}$'
    UNION ALL
    SELECT MAX(saleid) FROM subscribe WHERE saleid LIKE CONCAT(d, '%') AND saleid REGEXP '^[0-9]{12}$'
  ) t;
  RETURN CONCAT(d, LPAD(IFNULL(CAST(RIGHT(m, 4) AS unsigned), 0) + 1, 4, '0'));
END //

-- Next line number of an order: max(indexid) + 1, 1 for the first line.
CREATE FUNCTION GetItemIndexId(p_table varchar(50), p_id varchar(12)) RETURNS int
NOT DETERMINISTIC READS SQL DATA
BEGIN
  DECLARE n int;
  IF p_table <> 'tableitem' THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'GetItemIndexId: only tableitem is supported';
  END IF;
  SELECT IFNULL(MAX(indexid), 0) + 1 INTO n FROM tableitem WHERE id = p_id;
  RETURN n;
END //

-- New saleproduct id: yyyyMMdd + 4-digit sequence of the day.
CREATE FUNCTION GenSaleProductId() RETURNS varchar(12)
NOT DETERMINISTIC READS SQL DATA
BEGIN
  DECLARE d char(8) DEFAULT DATE_FORMAT(NOW(), '%Y%m%d');
  DECLARE m varchar(12);
  SELECT MAX(id) INTO m FROM saleproduct WHERE id LIKE CONCAT(d, '%') AND id REGEXP '^[0-9]{12}$';
  RETURN CONCAT(d, LPAD(IFNULL(CAST(RIGHT(m, 4) AS unsigned), 0) + 1, 4, '0'));
END //

-- goodsmain.billId: 'GD' + yyyyMMdd + 4-digit sequence of the day.
CREATE FUNCTION gengoodsbillid() RETURNS varchar(20)
NOT DETERMINISTIC READS SQL DATA
BEGIN
  DECLARE p varchar(10) DEFAULT CONCAT('GD', DATE_FORMAT(NOW(), '%Y%m%d'));
  DECLARE m varchar(20);
  SELECT MAX(billId) INTO m FROM goodsmain WHERE billId LIKE CONCAT(p, '%') AND billId REGEXP '^GD[0-9]{12}$';
  RETURN CONCAT(p, LPAD(IFNULL(CAST(RIGHT(m, 4) AS unsigned), 0) + 1, 4, '0'));
END //

-- orders.billId: 'CG' + yyyyMMdd + 4-digit sequence of the day.
CREATE FUNCTION genordersbillid() RETURNS varchar(20)
NOT DETERMINISTIC READS SQL DATA
BEGIN
  DECLARE p varchar(10) DEFAULT CONCAT('CG', DATE_FORMAT(NOW(), '%Y%m%d'));
  DECLARE m varchar(20);
  SELECT MAX(billId) INTO m FROM orders WHERE billId LIKE CONCAT(p, '%') AND billId REGEXP '^CG[0-9]{12}$';
  RETURN CONCAT(p, LPAD(IFNULL(CAST(RIGHT(m, 4) AS unsigned), 0) + 1, 4, '0'));
END //

-- inventorybillmain.billId: 'PB' + yyyyMMdd + 4-digit sequence of the day.
CREATE FUNCTION GenInventoryBillId() RETURNS varchar(20)
NOT DETERMINISTIC READS SQL DATA
BEGIN
  DECLARE p varchar(10) DEFAULT CONCAT('PB', DATE_FORMAT(NOW(), '%Y%m%d'));
  DECLARE m varchar(20);
  SELECT MAX(billId) INTO m FROM inventorybillmain WHERE billId LIKE CONCAT(p, '%') AND billId REGEXP '^PB[0-9]{12}$';
  RETURN CONCAT(p, LPAD(IFNULL(CAST(RIGHT(m, 4) AS unsigned), 0) + 1, 4, '0'));
END //

DELIMITER ;
