-- The accounts-payable database: tables, procedures, functions, settings and a few masters.
-- Loaded by db/setup.sh for the start program, the tests and CI; it builds the database anew.
DROP DATABASE IF EXISTS ap;
CREATE DATABASE ap CHARACTER SET utf8mb4;
USE ap;

-- One row a setting: var_id is its name, var_name its value.
CREATE TABLE ame_sys_config (var_id VARCHAR(50) PRIMARY KEY, var_name VARCHAR(200));

CREATE TABLE ame_mt_ven (var_id VARCHAR(20) PRIMARY KEY, var_name VARCHAR(100), var_cur VARCHAR(10), tin_inactive TINYINT NOT NULL DEFAULT 0);
CREATE TABLE ame_mt_pmt_term (var_id VARCHAR(20) PRIMARY KEY, var_name VARCHAR(100), tin_inactive TINYINT NOT NULL DEFAULT 0);
CREATE TABLE ame_mt_cla (var_id VARCHAR(20) PRIMARY KEY, var_name VARCHAR(100), tin_inactive TINYINT NOT NULL DEFAULT 0);
CREATE TABLE ame_mt_emp (var_id VARCHAR(20) PRIMARY KEY, var_name VARCHAR(100), tin_inactive TINYINT NOT NULL DEFAULT 0);
CREATE TABLE ame_mt_loc (var_id VARCHAR(20) PRIMARY KEY, var_name VARCHAR(100), tin_inactive TINYINT NOT NULL DEFAULT 0);
CREATE TABLE ame_mt_acc (var_id VARCHAR(20) PRIMARY KEY, var_name VARCHAR(100), var_cur VARCHAR(10), tin_inactive TINYINT NOT NULL DEFAULT 0);
CREATE TABLE ame_sys_add_cost (var_id VARCHAR(20) PRIMARY KEY, var_name VARCHAR(100), tin_inactive TINYINT NOT NULL DEFAULT 0);
-- tin_vat and tin_wht are TINYINT(1), read as check box values; tin_lot = 1 asks for a lot.
CREATE TABLE ame_mt_ite (var_id VARCHAR(20) PRIMARY KEY, var_name VARCHAR(100), var_desc VARCHAR(200), var_uomid VARCHAR(10),
  tin_vat TINYINT(1) NOT NULL DEFAULT 0, tin_wht TINYINT(1) NOT NULL DEFAULT 0, tin_lot TINYINT NOT NULL DEFAULT 0, tin_inactive TINYINT NOT NULL DEFAULT 0);
CREATE TABLE ame_mt_ite_uom (var_id VARCHAR(20), var_uomid VARCHAR(10), dou_price DOUBLE NOT NULL DEFAULT 0, PRIMARY KEY (var_id, var_uomid));

CREATE TABLE ame_jc_job (var_id VARCHAR(20) PRIMARY KEY, var_name VARCHAR(100), var_status VARCHAR(20) NOT NULL DEFAULT 'Open');
-- Job planning lines: job, task, plan line, type (Item, Account, Text), its item or account.
CREATE TABLE ame_jc_job_2 (var_jobid VARCHAR(20), int_taskid INT, int_planline INT, var_type VARCHAR(20), var_itemid VARCHAR(20),
  var_desc VARCHAR(200), var_linetype VARCHAR(20) NOT NULL DEFAULT 'BUDGET', PRIMARY KEY (var_jobid, int_taskid, int_planline));

CREATE TABLE ame_sys_lot (int_lotid INT PRIMARY KEY, var_name VARCHAR(50), dat_from DATETIME, dat_to DATETIME, var_desc VARCHAR(200));

-- Stock movements: quantity on hand is their sum per item, location and UOM.
CREATE TABLE ame_ic_stock (int_id INT AUTO_INCREMENT PRIMARY KEY, var_doctype VARCHAR(20), var_docid VARCHAR(50), int_batchno INT,
  var_itemid VARCHAR(20), var_locid VARCHAR(20), var_uomid VARCHAR(10), var_lotnum VARCHAR(50), dou_qty DOUBLE NOT NULL);

-- Purchase requests (AP-PR) and purchase orders (AP-PO).
CREATE TABLE ame_ap_order (var_numtype VARCHAR(10), var_id VARCHAR(50), var_venid VARCHAR(20), var_cur VARCHAR(10),
  var_status VARCHAR(20) NOT NULL DEFAULT 'Open', PRIMARY KEY (var_numtype, var_id));
CREATE TABLE ame_ap_order_det (var_numtype VARCHAR(10), var_id VARCHAR(50), int_poline INT, var_itemid VARCHAR(20), var_locid VARCHAR(20),
  var_uomid VARCHAR(10), dou_qty DOUBLE, dou_foc DOUBLE, PRIMARY KEY (var_numtype, var_id, int_poline));

CREATE TABLE ame_ap_in (var_id VARCHAR(50) PRIMARY KEY, var_type VARCHAR(30), var_venid VARCHAR(20), var_cur VARCHAR(10), var_empid VARCHAR(20), dte_docdate DATE);
CREATE TABLE ame_ap_in_det (var_id VARCHAR(50), int_line INT, int_batchno INT, var_order VARCHAR(50), int_poline INT, var_itemid VARCHAR(20),
  var_locid VARCHAR(20), var_uomid VARCHAR(10), dou_qty DOUBLE, dou_foc DOUBLE, dou_orderqty DOUBLE, dou_orderfoc DOUBLE, dou_price DOUBLE, dou_amt DOUBLE,
  PRIMARY KEY (var_id, int_line));

-- Stock staging rows of a check: line, document, item, amount, job, task, plan line come first (AddRefRow).
CREATE TABLE ame_sys_tem_stock (int_line INT, var_id VARCHAR(50), var_itemid VARCHAR(20), dou_amt DOUBLE, var_jobid VARCHAR(20), int_taskid INT,
  int_planline INT, var_locid VARCHAR(20), var_lotnum VARCHAR(50), var_uomid VARCHAR(10), dou_qty DOUBLE, int_id INT AUTO_INCREMENT PRIMARY KEY);
-- Cost rows staged on REPOST and DELETEPOST.
CREATE TABLE ame_sys_tem_ap_in (int_id INT AUTO_INCREMENT PRIMARY KEY, Batch_No INT, Batch_No_Inv INT, int_line INT, var_docunum VARCHAR(50),
  var_itemid VARCHAR(20), var_locid VARCHAR(20), var_lotnum VARCHAR(50), dou_qty DOUBLE, dte_trnsdate DATE, var_uomid VARCHAR(10),
  var_actnum VARCHAR(100), var_jobnum VARCHAR(20), var_tasknum VARCHAR(20), var_plansrl VARCHAR(20), var_classid VARCHAR(20), var_empid VARCHAR(20),
  var_venid VARCHAR(20), var_curcode VARCHAR(10), var_recordby VARCHAR(50), dat_recordtime DATETIME, var_comp_prefix VARCHAR(20),
  var_costtype VARCHAR(20), var_source VARCHAR(20), dte_updatetime DATETIME, dec_curramt DECIMAL(18, 6));

-- Debit note detail, in the order AP_DN's AddInventoryLine writes it.
CREATE TABLE ame_ap_dn_det (var_id VARCHAR(50), var_type VARCHAR(30), int_line INT, var_itemid VARCHAR(20), var_desc VARCHAR(200), var_locid VARCHAR(20),
  var_classid VARCHAR(20), var_uomid VARCHAR(10), dou_qty DOUBLE, dou_cost DOUBLE, dou_amt DOUBLE, dou_disper DOUBLE, dou_disdol DOUBLE,
  dou_taxper DOUBLE, dou_taxdol DOUBLE, dou_taxper1 DOUBLE, dou_taxdol1 DOUBLE, dou_netamt DOUBLE, dou_foc DOUBLE, tin_vat TINYINT(1),
  tin_wht TINYINT(1), dou_funcost DOUBLE, dou_funamt DOUBLE, dou_fundisdol DOUBLE, dou_funtaxdol DOUBLE, dou_funtaxdol1 DOUBLE,
  dou_funnetamt DOUBLE, int_lotid INT, var_jobid VARCHAR(20), int_taskid INT, int_refline INT, int_planline INT, PRIMARY KEY (var_id, int_line));

DELIMITER //

-- Lines of the quoted order list P2 ('A','B') in currency P4: purchase requests for AP-IN-PR-PI,
-- purchase orders for AP-IN-PO-PI, with what other invoices than P3 have not yet taken.
CREATE PROCEDURE AME_PRO_LOAD_ORDER(P1 VARCHAR(20), P2 TEXT, P3 VARCHAR(50), P4 VARCHAR(10))
BEGIN
  SELECT d.var_numtype AS NumType, d.var_id, d.int_poline, d.var_itemid, d.var_locid, d.var_uomid,
    d.dou_qty - COALESCE((SELECT SUM(i.dou_qty) FROM ame_ap_in_det i WHERE i.var_order = d.var_id AND i.int_poline = d.int_poline AND i.var_id <> P3), 0) AS dou_qty,
    d.dou_foc - COALESCE((SELECT SUM(i.dou_foc) FROM ame_ap_in_det i WHERE i.var_order = d.var_id AND i.int_poline = d.int_poline AND i.var_id <> P3), 0) AS dou_foc
  FROM ame_ap_order_det d JOIN ame_ap_order h ON h.var_numtype = d.var_numtype AND h.var_id = d.var_id
  WHERE d.var_numtype = IF(P1 = 'AP-IN-PR-PI', 'AP-PR', 'AP-PO') AND h.var_status = 'Open' AND h.var_cur = P4
    AND LOCATE(CONCAT(',''', REPLACE(d.var_id, '''', ''''''), ''','), CONCAT(',', P2, ',')) > 0
  ORDER BY d.var_id, d.int_poline;
END //

-- Lookups: P1 is the line's current value, listed first; P2 = 'TRUE' leaves inactive rows out.
CREATE PROCEDURE AME_PRO_DIALOG_MT_ITE(P1 VARCHAR(50), P2 VARCHAR(10))
BEGIN
  SELECT var_id AS `Item Id`, var_name AS `Item Name`, var_uomid AS `UOM` FROM ame_mt_ite
  WHERE P2 <> 'TRUE' OR tin_inactive = 0 ORDER BY var_id = COALESCE(P1, '') DESC, var_id;
END //

CREATE PROCEDURE AME_PRO_DIALOG_MT_CLA(P1 VARCHAR(50), P2 VARCHAR(10))
BEGIN
  SELECT var_id AS `Class Id`, var_name AS `Class` FROM ame_mt_cla
  WHERE P2 <> 'TRUE' OR tin_inactive = 0 ORDER BY var_id = COALESCE(P1, '') DESC, var_id;
END //

CREATE PROCEDURE AME_PRO_DIALOG_MT_ACC(P1 VARCHAR(50), P2 VARCHAR(10))
BEGIN
  SELECT var_id AS `Account Id`, var_name AS `Account Name`, var_cur AS `Currency` FROM ame_mt_acc
  WHERE P2 <> 'TRUE' OR tin_inactive = 0 ORDER BY var_id = COALESCE(P1, '') DESC, var_id;
END //

CREATE PROCEDURE AME_PRO_DIALOG_SYS_ADD_COST(P1 VARCHAR(50), P2 VARCHAR(10))
BEGIN
  SELECT var_id AS `AC Id`, var_name AS `AC Name` FROM ame_sys_add_cost
  WHERE P2 <> 'TRUE' OR tin_inactive = 0 ORDER BY var_id = COALESCE(P1, '') DESC, var_id;
END //

-- Locations with the quantity on hand of item P1.
CREATE PROCEDURE AME_PRO_DIALOG_MT_LOC(P1 VARCHAR(50), P2 VARCHAR(10))
BEGIN
  SELECT l.var_id AS `Location Id`, l.var_name AS `Location`, COALESCE(SUM(s.dou_qty), 0) AS `QOH`
  FROM ame_mt_loc l LEFT JOIN ame_ic_stock s ON s.var_locid = l.var_id AND s.var_itemid = P1
  WHERE P2 <> 'TRUE' OR l.tin_inactive = 0 GROUP BY l.var_id, l.var_name ORDER BY l.var_id;
END //

-- The UOMs of item P2, the line's UOM P1 first.
CREATE PROCEDURE AME_PRO_DIALOG_MT_ITE_UOM(P1 VARCHAR(50), P2 VARCHAR(50))
BEGIN
  SELECT var_uomid AS `Uom Id`, dou_price AS `Price` FROM ame_mt_ite_uom WHERE var_id = P2 ORDER BY var_uomid = COALESCE(P1, '') DESC, var_uomid;
END //

-- Batches of item P2 still in stock, newest first (the line's batch P1 before them), with their location.
CREATE PROCEDURE AME_PRO_DIALOG_SL_IC_BATCH(P1 VARCHAR(50), P2 VARCHAR(50))
BEGIN
  SELECT int_batchno AS `Batch No`, var_locid AS `Location Id`, SUM(dou_qty) AS `QOH` FROM ame_ic_stock
  WHERE var_itemid = P2 GROUP BY int_batchno, var_locid HAVING SUM(dou_qty) > 0
  ORDER BY CAST(int_batchno AS CHAR) = COALESCE(P1, '') DESC, int_batchno DESC, var_locid;
END //

CREATE PROCEDURE AME_PRO_DIALOG_JC_JOB(P1 VARCHAR(50))
BEGIN
  SELECT var_id AS `Job No.`, var_name AS `Job` FROM ame_jc_job WHERE var_status <> 'Deleted' ORDER BY var_id = COALESCE(P1, '') DESC, var_id;
END //

-- The tasks of job P2.
CREATE PROCEDURE AME_PRO_DIALOG_JC_TASK(P1 VARCHAR(50), P2 VARCHAR(50))
BEGIN
  SELECT int_taskid AS `Job Task No.`, var_jobid AS `Job No.` FROM ame_jc_job_2 WHERE var_jobid = P2
  GROUP BY int_taskid, var_jobid ORDER BY CAST(int_taskid AS CHAR) = COALESCE(P1, '') DESC, int_taskid;
END //

-- The planning lines of job P2, task P3, of line type P4.
CREATE PROCEDURE AME_PRO_DIALOG_JC_JPL(P1 VARCHAR(50), P2 VARCHAR(50), P3 VARCHAR(50), P4 VARCHAR(20))
BEGIN
  SELECT int_planline AS `Job Planning Line No.`, var_desc AS `Description`, var_type AS `Type`, var_itemid AS `No.` FROM ame_jc_job_2
  WHERE var_jobid = P2 AND CAST(int_taskid AS CHAR) = P3 AND var_linetype = P4 ORDER BY CAST(int_planline AS CHAR) = COALESCE(P1, '') DESC, int_planline;
END //

-- Negative stock of document P2 of type P1: the stock of the staged rows' items without this
-- document's own movements, plus the staged quantities (none on DELETEPOST). Reads the stock
-- staging rows on PURCHASE_SAVE / PURCHASE_POST and the cost rows on REPOST / DELETEPOST, and
-- deletes what it read. Answers '' or "message;flag": flag 1 (a warning) on PURCHASE_SAVE, else 0.
CREATE FUNCTION AME_FUN_ITEM_NEG(P1 VARCHAR(20), P2 VARCHAR(50), P3 VARCHAR(20)) RETURNS TEXT
MODIFIES SQL DATA
BEGIN
  DECLARE l_list TEXT;
  DROP TEMPORARY TABLE IF EXISTS tmp_neg;
  CREATE TEMPORARY TABLE tmp_neg (var_itemid VARCHAR(20), var_locid VARCHAR(20), var_uomid VARCHAR(10), dou_qty DOUBLE);
  IF P3 IN ('REPOST', 'DELETEPOST') THEN
    INSERT INTO tmp_neg SELECT var_itemid, var_locid, var_uomid, IF(P3 = 'REPOST', dou_qty, 0) FROM ame_sys_tem_ap_in WHERE var_docunum = P2;
    DELETE FROM ame_sys_tem_ap_in WHERE var_docunum = P2;
  ELSE
    -- Permission_Save stages its rows without the document id.
    INSERT INTO tmp_neg SELECT var_itemid, var_locid, var_uomid, dou_qty FROM ame_sys_tem_stock WHERE COALESCE(var_id, P2) = P2;
    DELETE FROM ame_sys_tem_stock WHERE COALESCE(var_id, P2) = P2;
  END IF;
  SELECT GROUP_CONCAT(CONCAT(q.var_itemid, ' at ', q.var_locid, ': ', q.l_qty, ' ', q.var_uomid) SEPARATOR '\r\n') INTO l_list FROM (
    SELECT t.var_itemid, t.var_locid, t.var_uomid, SUM(t.dou_qty) + COALESCE((SELECT SUM(s.dou_qty) FROM ame_ic_stock s
      WHERE s.var_itemid = t.var_itemid AND s.var_locid = t.var_locid AND s.var_uomid = t.var_uomid AND NOT (s.var_doctype = P1 AND s.var_docid = P2)), 0) AS l_qty
    FROM tmp_neg t GROUP BY t.var_itemid, t.var_locid, t.var_uomid) q WHERE q.l_qty < 0;
  DROP TEMPORARY TABLE tmp_neg;
  RETURN IF(l_list IS NULL, '', CONCAT('The stock goes below zero:\r\n', l_list, '\r\n;', IF(P3 = 'PURCHASE_SAVE', '1', '0')));
END //

DELIMITER ;

INSERT INTO ame_sys_config VALUES ('RECEIVE', 'TRUE'), ('ENABLE_SERVICES', 'FALSE'), ('ENABLE_LOT', 'TRUE'), ('LC_CUR', 'USD'),
  ('COMP_PREFIX', 'AP01'), ('DEC_PER_SYS', '2'), ('USE_CLASS', 'TRUE'), ('CLOSING_DATE', '2025-12-31');
INSERT INTO ame_mt_ven (var_id, var_name, var_cur) VALUES ('V001', 'Local Supplies', 'USD'), ('V002', 'Euro Parts', 'EUR');
INSERT INTO ame_mt_pmt_term (var_id, var_name) VALUES ('N30', 'Net 30 days');
INSERT INTO ame_mt_cla (var_id, var_name) VALUES ('ADM', 'Administration'), ('OPS', 'Operations');
INSERT INTO ame_mt_emp (var_id, var_name) VALUES ('E01', 'Buyer One');
INSERT INTO ame_mt_loc (var_id, var_name) VALUES ('MAIN', 'Main Warehouse'), ('STORE', 'Shop Store');
INSERT INTO ame_mt_acc (var_id, var_name, var_cur) VALUES ('5000', 'Purchases', 'USD'), ('5100', 'Freight', NULL), ('5200', 'Euro Services', 'EUR');
INSERT INTO ame_sys_add_cost (var_id, var_name) VALUES ('FRT', 'Freight In');
INSERT INTO ame_mt_ite (var_id, var_name, var_desc, var_uomid, tin_vat, tin_wht, tin_lot) VALUES
  ('IT-A', 'Bolt', 'Steel bolt M8', 'PCS', 1, 0, 0), ('IT-B', 'Paint', 'White paint', 'CAN', 1, 1, 0), ('IT-L', 'Resin', 'Resin by lot', 'KG', 0, 0, 1);
INSERT INTO ame_mt_ite_uom VALUES ('IT-A', 'PCS', 2.5), ('IT-A', 'BOX', 240), ('IT-B', 'CAN', 12), ('IT-L', 'KG', 8.75);
INSERT INTO ame_jc_job VALUES ('J001', 'Shop fit-out', 'Open'), ('J009', 'Old job', 'Deleted');
INSERT INTO ame_jc_job_2 VALUES ('J001', 10, 1, 'Item', 'IT-A', 'Bolts for racks', 'BUDGET'), ('J001', 10, 2, 'Account', '5000', 'Labour', 'BUDGET'),
  ('J001', 10, 3, 'Text', NULL, 'Notes', 'BUDGET');
INSERT INTO ame_sys_lot VALUES (1, 'LOT-2026-01', '2026-01-05', '2027-01-05', 'First resin lot');
INSERT INTO ame_ic_stock (var_doctype, var_docid, int_batchno, var_itemid, var_locid, var_uomid, var_lotnum, dou_qty) VALUES
  ('OPEN', 'OB-1', 1, 'IT-A', 'MAIN', 'PCS', '', 100), ('OPEN', 'OB-1', 1, 'IT-A', 'STORE', 'PCS', '', 20), ('OPEN', 'OB-1', 2, 'IT-B', 'MAIN', 'CAN', '', 5),
  ('SALE', 'SO-1', 2, 'IT-B', 'MAIN', 'CAN', '', -3), ('OPEN', 'OB-1', 3, 'IT-L', 'MAIN', 'KG', '1', 50);
INSERT INTO ame_ap_order VALUES ('AP-PR', 'PR-001', 'V001', 'USD', 'Open'), ('AP-PO', 'PO-001', 'V001', 'USD', 'Open');
INSERT INTO ame_ap_order_det VALUES ('AP-PR', 'PR-001', 1, 'IT-A', 'MAIN', 'PCS', 10, 2), ('AP-PO', 'PO-001', 1, 'IT-A', 'MAIN', 'PCS', 10, 2);
INSERT INTO ame_ap_in VALUES ('IN-001', 'Purchase Inventory', 'V001', 'USD', 'E01', '2026-02-01');
INSERT INTO ame_ap_in_det VALUES ('IN-001', 1, 7, 'PR-001', 1, 'IT-A', 'MAIN', 'PCS', 10, 2, 10, 2, 2.5, 25);
INSERT INTO ame_ic_stock (var_doctype, var_docid, int_batchno, var_itemid, var_locid, var_uomid, var_lotnum, dou_qty) VALUES
  ('AP-IN', 'IN-001', 7, 'IT-A', 'MAIN', 'PCS', '', 12);

CREATE USER IF NOT EXISTS 'ap'@'localhost' IDENTIFIED BY 'ap';
CREATE USER IF NOT EXISTS 'ap'@'127.0.0.1' IDENTIFIED BY 'ap';
GRANT ALL PRIVILEGES ON ap.* TO 'ap'@'localhost';
GRANT ALL PRIVILEGES ON ap.* TO 'ap'@'127.0.0.1';
