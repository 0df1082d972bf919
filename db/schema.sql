-- Tables the site's jobs use (one column per entity property) and the procedure Proc_Zjgb.
-- MariaDB stands in for the ERP's SQL Server database.

-- staff, roles, outside units' logins
CREATE TABLE IF NOT EXISTS cb_User (
  orgid varchar(50), dzyid varchar(50) NOT NULL PRIMARY KEY, dzycode varchar(50), dzyname varchar(100),
  lgnname varchar(100), kl varchar(100), zjm varchar(100), sexid varchar(10), beactive varchar(10));
CREATE TABLE IF NOT EXISTS T_JueSe (
  Jsid int NOT NULL AUTO_INCREMENT PRIMARY KEY, JsName varchar(100), IsPrint tinyint(1), IsDelete tinyint(1),
  IsImport tinyint(1), IsUpload tinyint(1), Beactive tinyint(1), Gnid varchar(2000));
CREATE TABLE IF NOT EXISTS T_RoleAndUser (Jsid int NOT NULL, Dzyid varchar(50) NOT NULL);
CREATE TABLE IF NOT EXISTS T_ThirdRole (
  UserName varchar(100) NOT NULL PRIMARY KEY, Password varchar(100), Dwbh varchar(50));

-- ERP master data
CREATE TABLE IF NOT EXISTS spkfk (
  spid varchar(50) NOT NULL PRIMARY KEY, spbh varchar(50), spmch varchar(200), zjm varchar(100), beactive varchar(10),
  dw varchar(20), shpchd varchar(200), shpgg varchar(200), shengccj varchar(200), pizhwh varchar(200), dwbh varchar(50),
  ypfl varchar(50), is_sm varchar(10), is_smwc varchar(10), createtime varchar(30), lastmodifytime varchar(30));
CREATE TABLE IF NOT EXISTS sphwph (
  spid varchar(50), pihao varchar(100), pihao2 varchar(100), refdwbh varchar(50), rq varchar(30),
  shl decimal(18,4), hw varchar(50));
CREATE TABLE IF NOT EXISTS mchk (
  dwbh varchar(50) NOT NULL PRIMARY KEY, danwbh varchar(50), dwmch varchar(200), zjm varchar(100),
  is_sm varchar(10), is_smwc varchar(10));
CREATE TABLE IF NOT EXISTS mchk_hz (
  yjbh varchar(50) NOT NULL PRIMARY KEY, danwbh varchar(50), dwmch varchar(200), zjm varchar(100), kemuhao varchar(50),
  ywy varchar(50), kehulb varchar(50), isjh varchar(10), isxs varchar(10), kehufl varchar(50), beactive varchar(10),
  is_sm varchar(10), is_smwc varchar(10), createtime varchar(30), lastmodifytime varchar(30));
CREATE TABLE IF NOT EXISTS hzfamx (
  hzcode varchar(50), hzflbh varchar(50), hzflchina varchar(200), beiz varchar(200));

-- orders
CREATE TABLE IF NOT EXISTS jh_rkhz (
  djbh varchar(50) NOT NULL PRIMARY KEY, djbs varchar(50), djlx varchar(50), bendian varchar(50), rq varchar(30),
  dwbh varchar(50), ywy varchar(50), hsje decimal(18,4), is_sc int);
CREATE TABLE IF NOT EXISTS jh_rkmx (
  djbh varchar(50) NOT NULL, dj_sn int NOT NULL, rq varchar(30), spid varchar(50), pihao varchar(100), shl decimal(18,4),
  dj decimal(18,4), hshj decimal(18,4), hsje decimal(18,4), pici varchar(100), fapiaohao varchar(100), pihao2 varchar(100),
  is_sc int, is_th varchar(10), PRIMARY KEY (djbh, dj_sn));
CREATE TABLE IF NOT EXISTS pf_ckhz (
  djbh varchar(50) NOT NULL PRIMARY KEY, djbs varchar(50), djlx varchar(50), rq varchar(30), dwbh varchar(50),
  bm varchar(50), ywy varchar(50), hsje decimal(18,4), IsPrint varchar(10), beizhu varchar(200), iswc varchar(10));
CREATE TABLE IF NOT EXISTS pf_ckmx (
  djbh varchar(50) NOT NULL, dj_sn int NOT NULL, rq varchar(30), spid varchar(50), pihao varchar(100), shl decimal(18,4),
  hshj decimal(18,4), hsje decimal(18,4), pihao2 varchar(100), is_th varchar(10), PRIMARY KEY (djbh, dj_sn));

-- qualification categories
CREATE TABLE IF NOT EXISTS spzzlx (zzid varchar(50) NOT NULL PRIMARY KEY, zzbh varchar(50), zzname varchar(100));
CREATE TABLE IF NOT EXISTS dwzzlx (zzid varchar(50) NOT NULL PRIMARY KEY, zzbh varchar(50), zzname varchar(100));
CREATE TABLE IF NOT EXISTS T_OtherFileType (zzid varchar(50) NOT NULL PRIMARY KEY, zzbh varchar(50), zzname varchar(100));

-- scanned documents
CREATE TABLE IF NOT EXISTS sphwimg (
  dzyid varchar(50), rq varchar(30), spph varchar(100), phurl varchar(500), ontime varchar(30), spid varchar(50),
  oldurl varchar(500), wzlj varchar(500));
CREATE TABLE IF NOT EXISTS fapiaoimg (
  dzyid varchar(50), djbh varchar(50), dj_sn int, spid varchar(50), pihao varchar(100), rq varchar(30),
  ontime varchar(30), wzjl varchar(500), phurl varchar(500), flbh varchar(100));
CREATE TABLE IF NOT EXISTS T_Shtximg (
  dzyid varchar(50), djbh varchar(50), dj_sn int, spid varchar(50), pihao varchar(100), rq varchar(30),
  ontime varchar(30), wzjl varchar(500), phurl varchar(500), flbh varchar(100));
CREATE TABLE IF NOT EXISTS dwimg (
  dzyid varchar(50), yjbh varchar(50), bhurl varchar(500), rq varchar(30), ontime varchar(30), tplx varchar(50),
  oldurl varchar(500), wzlj varchar(500));
CREATE TABLE IF NOT EXISTS spimg (
  dzyid varchar(50), spid varchar(50), bhurl varchar(500), rq varchar(30), ontime varchar(30), tplx varchar(50),
  oldurl varchar(500), wzlj varchar(500));
CREATE TABLE IF NOT EXISTS T_OtherFile (
  Id int NOT NULL AUTO_INCREMENT PRIMARY KEY, FileName varchar(200), RiQi varchar(30), OnTime varchar(30),
  FilePath varchar(500), Dzyid varchar(50), Flbh varchar(50));

-- licence images of one goods (type 'sp', spid = bh) or one unit (type 'dw', yjbh = bh) with their
-- category; cont not empty keeps that category (zzbh) only. Read by ShowImage.aspx.
DELIMITER //
CREATE OR REPLACE PROCEDURE Proc_Zjgb(IN type varchar(10), IN bh varchar(50), IN cont varchar(50))
BEGIN
  IF type = 'sp' THEN
    SELECT z.zzbh, z.zzname, i.wzlj FROM spimg i JOIN spzzlx z ON TRIM(i.tplx) = TRIM(z.zzbh)
    WHERE TRIM(i.spid) = bh AND (cont = '' OR z.zzbh = cont) ORDER BY z.zzbh, i.ontime;
  ELSEIF type = 'dw' THEN
    SELECT z.zzbh, z.zzname, i.wzlj FROM dwimg i JOIN dwzzlx z ON TRIM(i.tplx) = TRIM(z.zzbh)
    WHERE TRIM(i.yjbh) = bh AND (cont = '' OR z.zzbh = cont) ORDER BY z.zzbh, i.ontime;
  ELSE
    SELECT '' AS zzbh, '' AS zzname, '' AS wzlj FROM DUAL WHERE 1 = 0;
  END IF;
END //
DELIMITER ;
