-- Demo rows for example/Dal: one desk, an all-day period, cash as pay style, two dishes, a cashier.
insert into systemoption(optionid, optioncode, optionname, reserve1, reserve2, state) values
  (10, 'A01', '一号桌', '01', '', '1'),
  (13, '01', '全天', '00:00', '23:59', '1'),
  (8, 'XJ', '现金', '1', '', '1');
insert into menu(id, menuname, unit, price, printto, state, canabate) values
  (1, '宫保鸡丁', '份', 28, '1', '1', 1),
  (2, '鱼香肉丝', '份', 22.5, '1', '1', 1);
insert into setting(identifier, description, setting, state) values
  ('BillItemValidState', '', '1', '1'), ('BillItemValidState', '', '2', '1'), ('BillItemValidState', '', '3', '1');
insert into pb_staff(pb_login_id, pb_name) values ('u01', '赵收银');
