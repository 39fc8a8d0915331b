-- Informix inpatient billing database IPD (Odbc "IPD"): admissions, charges, prices and the ICD masters.
CREATE TABLE ptinp (ChartNo integer, CkinDate date, DuplicateNo integer, Ns char(6), Division char(4), DrgCode char(10), PtType char(1),
  VsDrcode1 char(10), Ckoutreason char(2), NextAcntSeq integer);
CREATE TABLE ptinfo (ChartNo integer PRIMARY KEY, Birthday date);
CREATE TABLE InpAcnt (ChartNo integer, CkInDate date, DuplicateNo integer, AcntSeq integer, StartUseDate date, EndUseDate date,
  PriceCode char(12), PriceCode2 char(12), PriceType char(1), AcntNo char(3), UseDate date, IsCopy char(1), RollbackAcntSeq varchar(20),
  GroupSeq varchar(20), IsCharge char(1), IsSelf char(1), IsEmg char(1), OrigAmt numeric(12,2), AddRate integer, DiscountRate integer,
  RealAmt numeric(12,2), HasPayOrAr char(1), Method char(10), RuleUse char(10), NonRuleUse char(10), ExecMunite varchar(20),
  StartDateTime timestamp, EndDateTime timestamp, SendPath char(10), Qty numeric(10,2), QtyNumerator varchar(20),
  QtyDenominator varchar(20), TQty numeric(10,2), StockCode char(10), IsAllPay char(1), DoctorCode char(10), Performer char(10),
  Performtime timestamp, ModifiedClerk char(10), ModifiedTime timestamp, CashClerk char(10), CashAmt varchar(20), Remark varchar(255),
  BillNo char(12), MainDiv char(4), DivCode char(4), CreateTime timestamp, ProcessSystem char(10), AvisoDate varchar(20),
  PRIMARY KEY (ChartNo, CkInDate, DuplicateNo, AcntSeq));
CREATE TRIGGER empty_as_null BEFORE INSERT OR UPDATE ON InpAcnt FOR EACH ROW
  EXECUTE FUNCTION empty_as_null('rollbackacntseq', 'groupseq', 'execmunite', 'qtynumerator', 'qtydenominator', 'cashamt', 'avisodate');
CREATE TABLE mprice (PriceCode varchar(12) PRIMARY KEY, PriceCode2 char(12), AcntNo char(3), hasemgadd char(1), haskidadd char(1),
  inpdrgcode char(10), minpriceqty integer, PriceType char(1));
CREATE TABLE Dprice (PriceCode char(12), PtType char(1), EffectDate date, Amt numeric(12,2), AddAmt integer, hlpricecode char(12),
  IsSelf char(1), inpspreadcode char(12), inpspreadmethod char(1), hasdelete char(1));
CREATE TABLE dpricespread (spreadcode char(12), PriceCode char(12), qty numeric(10,2), hasdelete char(1));
CREATE TABLE MedMethod (EngName char(50), Method char(10));
CREATE TABLE MedUse (EngName char(50), UseCode char(10));
CREATE TABLE Doctor (DrCode char(10), DrDegree char(4), ExpireDate date, HasDelete char(1));
CREATE TABLE BodyPosition (PositionCode char(10), instrument char(10), hasdelete char(1));
CREATE TABLE Dstatud (SheetType char(1), SheetNo varchar(12), CreateTime timestamp, ChartNo integer, CkInDate date, DuplicateNo integer,
  AcntSeq integer, UdCreateTime timestamp, PriceCode char(12), PriceCode2 char(12), PriceType char(1), AcntNo char(3), GroupSeq varchar(20),
  IsCharge char(1), StartTime timestamp, EndTime timestamp, IsSelf char(1), IsEmg char(1), Method char(10), RuleUse char(10),
  NonRuleUse char(10), SendPath char(10), Qty numeric(12,2), QtyNumerator varchar(20), QtyDenominator varchar(20), TQty numeric(12,2),
  RealTQty numeric(12,2), Stock char(10), DrCode char(10), Remark varchar(255), ModifiedClerk char(10), ModifiedTime timestamp);
CREATE TRIGGER empty_as_null BEFORE INSERT OR UPDATE ON Dstatud FOR EACH ROW
  EXECUTE FUNCTION empty_as_null('groupseq', 'qtynumerator', 'qtydenominator');
CREATE TABLE icdcm (cmcode char(10), engname varchar(255), chiname varchar(255), ismain char(1), sextype char(1), isbaby char(1),
  isspeccode char(1), iswestchronic char(1), severeicd char(1), effectdate date, modifiedtime timestamp, drgcode char(10), ctrlflag char(10),
  hasdelete char(1));
CREATE TABLE icdop (cpcode char(10), engname varchar(255), chiname varchar(255), ismain char(1), sextype char(1), isbaby char(1),
  effectdate date, modifiedtime timestamp, drgcode char(10), ctrlflag char(10), hasdelete char(1));
