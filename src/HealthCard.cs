/*
 * Wraps the native cshis.dll card-reader API in public static methods, each of which calls one
 * exported function and turns its result into something a caller can show. Read methods allocate a
 * fixed-size byte buffer, pass its length by ref, and cut the returned bytes at hard-coded offsets
 * into DataTable rows keyed by Chinese column labels, decoding each slice with Encoding.Default.
 * Repeated records are walked with a fixed stride. Write, PIN and port methods forward their
 * strings and return only status text. Native return codes become messages through
 * GetResultMessage, except in GetCardStatus, which has its own table. The class holds no state, so
 * it enforces no call order between OpenCom, the readers and CloseCom.
 */
using System;
using System.Text;
using System.Data;
using System.Runtime.InteropServices;

namespace BRARARIO.Common
{
    /// <summary>
    /// Has no fields and only static members, so the managed side shares nothing between calls;
    /// every method is a self-contained call into the native library.
    /// </summary>
    public class HealthCard
    {
        #region API
        /// <summary>
        /// Most read imports share this shape: a caller-owned byte array, marshalled as a pointer
        /// to its first element, plus its length as ref Int32, which may come back changed. No
        /// CharSet is given, so string parameters on other imports go out as ANSI char pointers.
        /// </summary>
        [DllImport("cshis.dll")]
        private static extern int hisGetBasicData(
            Byte[] bBuffer,          // [OUT]回传资料
            ref Int32 iBufferLen);   // [IN, OUT]IN：传入bBuffer 长宽, OUT：实际回传资料长度

        /// <summary>
        /// GetRegisterBasic passes a 78-byte buffer. Its first 58 bytes use the same field offsets
        /// GetBasicData reads.
        /// </summary>
        [DllImport("cshis.dll")]
        private static extern int hisGetRegisterBasic(
            Byte[] bBuffer,          // [OUT]回传资料
            ref Int32 iBufferLen);   // [IN, OUT]IN：传入bBuffer 长宽, OUT：实际回传资料长度

        /// <summary>
        /// GetRegisterPrevent passes a 126-byte buffer and cuts the result into 21-byte records.
        /// </summary>
        [DllImport("cshis.dll")]
        private static extern int hisGetRegisterPrevent(
            Byte[] bBuffer,          // [OUT]回传资料
            ref Int32 iBufferLen);   // [IN, OUT]IN：传入bBuffer 长宽, OUT：实际回传资料长度

        /// <summary>
        /// GetRegisterPregnant passes a 209-byte buffer, read as 19-byte records.
        /// </summary>
        [DllImport("cshis.dll")]
        private static extern int hisGetRegisterPregnant(
            Byte[] bBuffer,          // [OUT]回传资料
            ref Int32 iBufferLen);   // [IN, OUT]IN：传入bBuffer 长宽, OUT：实际回传资料长度

        /// <summary>
        /// GetTreatmentNoNeedHPC passes a 498-byte buffer: an 84-byte head followed by six 69-byte
        /// records.
        /// </summary>
        [DllImport("cshis.dll")]
        private static extern int hisGetTreatmentNoNeedHPC(
            Byte[] bBuffer,          // [OUT]回传资料
            ref Int32 iBufferLen);   // [IN, OUT]IN：传入bBuffer 长宽, OUT：实际回传资料长度

        /// <summary>
        /// Filled into 134 bytes, which GetCumulativeData reads as 67-byte yearly records.
        /// </summary>
        [DllImport("cshis.dll")]
        private static extern int hisGetCumulativeData(
            Byte[] bBuffer,          // [OUT]回传资料
            ref Int32 iBufferLen);   // [IN, OUT]IN：传入bBuffer 长宽, OUT：实际回传资料长度

        /// <summary>
        /// Returns two 10-byte totals into a 20-byte buffer.
        /// </summary>
        [DllImport("cshis.dll")]
        private static extern int hisGetCumulativeFee(
            Byte[] bBuffer,          // [OUT]回传资料
            ref Int32 iBufferLen);   // [IN, OUT]IN：传入bBuffer 长宽, OUT：实际回传资料长度

        /// <summary>
        /// Read into 372 bytes: a 114-byte head of 19-byte entries, then six 43-byte records.
        /// </summary>
        [DllImport("cshis.dll")]
        private static extern int hisGetTreatmentNeedHPC(
            Byte[] bBuffer,          // [OUT]回传资料
            ref Int32 iBufferLen);   // [IN, OUT]IN：传入bBuffer 长宽, OUT：实际回传资料长度

        /// <summary>
        /// The two input strings are marshalled as ANSI copies. The wrapper supplies 167 bytes for
        /// the output.
        /// </summary>
        [DllImport("cshis.dll")]
        private static extern int hisGetSeqNumber(
            string sTreatItem,       // [IN]就医类别
            string sBabyTreat,       // [IN]新生儿就医注记
            Byte[] bBuffer,          // [OUT]回传资料
            ref Int32 iBufferLen);   // [IN, OUT]IN：传入bBuffer 长宽, OUT：实际回传资料长度

        /// <summary>
        /// Fills four separate buffers in one call. Each length is passed by ref, and
        /// GetReadPrescription uses each returned length as the loop bound for its own table.
        /// </summary>
        [DllImport("cshis.dll")]
        private static extern int hisReadPrescription(
            Byte[] bOutpatientPrescription,     // [OUT]门诊处方笺
            ref Int32 iBufferLenOutpatient,     // [IN, OUT]IN：传入bBuffer 长宽, OUT：实际回传资料长度	
            Byte[] bLongTermPrescription,       // [OUT]长期处方笺
            ref Int32 iBufferLenLongTerm,       // [IN, OUT]IN：传入bBuffer 长宽, OUT：实际回传资料长度	
            Byte[] bImportantTreatmentCode,     // [OUT]重要医令
            ref Int32 iBufferLenImportant,      // [IN, OUT]IN：传入bBuffer 长宽, OUT：实际回传资料长度
            Byte[] bIrritationDrug,             // [OUT]过敏药物
            ref Int32 iBufferLenIrritation);    // [IN, OUT]IN：传入bBuffer 长宽, OUT：实际回传资料长度

        /// <summary>
        /// Read into 1400 bytes of 35-byte records by GetInoculateData.
        /// </summary>
        [DllImport("cshis.dll")]
        private static extern int hisGetInoculateData(
            Byte[] bBuffer,          // [OUT]回传资料
            ref Int32 iBufferLen);   // [IN, OUT]IN：传入bBuffer 长宽, OUT：实际回传资料长度

        /// <summary>
        /// GetOrganDonate gives this a one-byte buffer.
        /// </summary>
        [DllImport("cshis.dll")]
        private static extern int hisGetOrganDonate(
            Byte[] buffer,           // [OUT]回传资料
            ref Int32 iBufferLen);   // [IN]IN：传入bBuffer长宽；OUT：实际传出资料长度	

        /// <summary>
        /// GetEmergentTel gives this a 14-byte buffer.
        /// </summary>
        [DllImport("cshis.dll")]
        private static extern int hisGetEmergentTel(
            Byte[] buffer,           // [OUT]回传资料
            ref Int32 iBufferLen);   // [IN]IN：传入bBuffer长宽；OUT：实际传出资料长度	

        /// <summary>
        /// GetLastSeqNum gives this a 7-byte buffer.
        /// </summary>
        [DllImport("cshis.dll")]
        private static extern int hisGetLastSeqNum(
            Byte[] buffer,           // [OUT]回传资料
            ref Int32 iBufferLen);   // [IN]IN：传入bBuffer长宽；OUT：实际传出资料长度	

        /// <summary>
        /// Takes no buffer. The return value is the status itself, which GetCardStatus maps with
        /// its own switch rather than through GetResultMessage.
        /// </summary>
        [DllImport("cshis.dll")]
        private static extern int hisGetCardStatus(int iCardType);

        /// <summary>
        /// WriteTreatmentCode allocates the output array as 1 * (10 + 1) = 11 bytes before the
        /// call.
        /// </summary>
        [DllImport("cshis.dll")]
        private static extern int hisWriteTreatmentCode(
            String sDateTime,        // [IN]写入卡片表Log的时间，格式为：yyyyMMddhhmmss
            String sPatientID,       // [IN]被写入档案的个人身份证号码, 10位
            String sPatientBirthDate,// [IN]被写入档案的个人生日, 6位西元年+2位月+2日
            String sDataWrite,       // 消耗一次可使用次数
            Byte[] bBufferDocID);    // [OUT]缓冲区传出健保IC 卡之摘要资料档, 11位

        /// <summary>
        /// The fee record goes across as raw bytes from the caller's array, unchanged. Its length
        /// and content are left to the caller.
        /// </summary>
        [DllImport("cshis.dll")]
        private static extern int hisWriteTreatmentFee(
            string sDateTime,        // [IN]写入卡片表Log的时间，格式为：yyyyMMddhhmmss
            string sPatientID,       // [IN]被写入档案的个人身份证号码, 10位
            string sPatientBirthDate,// [IN]被写入档案的个人生日, 6位西元年+2位月+2日
            Byte[] bDataWrite);      // [IN]58位 就医费用纪录

        /// <summary>
        /// Takes the whole record as one string, marshalled as an ANSI copy.
        /// </summary>
        [DllImport("cshis.dll")]
        private static extern int hisWritePrescription(
            string sDateTime,        // [IN]写入卡片表Log的时间，格式为：yyyyMMddhhmmss
            string sPatientID,       // [IN]被写入档案的个人身份证号码, 10位
            string sPatientBirthDate,// [IN]被写入档案的个人生日, 6位西元年+2位月+2日
            string sDataWrite);       // [IN]单笔门诊处方纪录

        /// <summary>
        /// All four inputs are strings passed through unchanged by WriteNewBorn.
        /// </summary>
        [DllImport("cshis.dll")]
        private static extern int hisWriteNewBorn(
            string sPatientID,       // [IN]被写入档案的个人身份证号码, 10位
            string sPatientBirthDate,// [IN]被写入档案的个人生日, 6位西元年+2位月+2日
            string sNewBornDate,     // [IN]新生儿出生日期(条码刷读的资料不含检查马码, 共6位数字, 格式为YYMMDD)
            string sNoOfDelivered);  // [IN]宜含新生儿是否为胞胎注记 (条码刷读的资料不含检查马码, 共1位数字, 1表示非胞胎或胞胎中的第一个, 2表示胞胎中的第二个, 3表示胞胎中的第三个, 4表示胞胎中的第四个...以此类推)

        /// <summary>
        /// WriteAllergicMedicines supplies an 11-byte output array, sized like the one in
        /// WriteTreatmentCode.
        /// </summary>
        [DllImport("cshis.dll")]
        private static extern int hisWriteAllergicMedicines(
            String sPatientID,       // [IN]被写入档案的个人身份证号码, 10位
            String sPatientBirthDate,// [IN]被写入档案的个人生日, 6位西元年+2位月+2日
            String sDataWrite,       // [IN]消耗一次可使用次数
            Byte[] bBufferDocID);    // [OUT]缓冲区传出健保IC 卡之摘要资料档, 11位


        /// <summary>
        /// This and the write imports that follow take only input strings and report through the
        /// int return value alone.
        /// </summary>
        [DllImport("cshis.dll")]
        private static extern int hisWriteOrganDonate(
            string sPatientID,       // [IN]被写入档案的个人生份证号码(10 位)
            string sPatientBirthDate,// [IN]被写入档案的个人生日(6 位), 格式为YYMMDD
            string sOrganeDonate);   // [IN]刷读之同意捐赠器官及安宁缓和医疗意向注记资料, 1位
        
        [DllImport("cshis.dll")]
        private static extern int hisWriteHealthInsurance(
            string sPatientID,       // [IN]被写入档案的个人生份证号码(10 位)
            string sPatientBirthDate,// [IN]被写入档案的个人生日(6 位), 格式为YYMMDD
            string sServiceItem,     // [IN]服务项目代码, 2位数字
            string sServiceItemCode);// [IN]服务项目代码2，10位

        [DllImport("cshis.dll")]
        private static extern int hisWriteEmergentTel(
            string sPatientID,       // [IN]被写入档案的个人身份证号码(10 位)
            string sPatientBirthDate,// [IN]被写入档案的个人生日(6 位), 格式为YYMMDD
            string sEmergentTel);    // [IN]本人或植物人之紧急联络人之联络电话, 剩下未使用的部份填強空字串(0x20)
        
        [DllImport("cshis.dll")]
        private static extern int hisWritePredeliveryCheckup(
            string sPatientID,       // [IN]被写入档案的个人身份证号码(10 位)
            string sPatientBirthDate,// [IN]被写入档案的个人生日(6 位), 格式为YYMMDD
            string sCheckupCode);    // [IN]孕妇产前检查资料, 补0x20

        /// <summary>
        /// The only delete import here; it is identified by the two patient strings alone.
        /// </summary>
        [DllImport("cshis.dll")]
        private static extern int hisDeletePredeliveryData(
            string sPatientID,       // [IN]被写入档案的个人身份证号码(10 位)
            string sPatientBirthDate);// [IN]被写入档案的个人生日(6 位), 格式为YYMMDD
        
        [DllImport("cshis.dll")]
        private static extern int hisWriteInoculateData(
            string sPatientID,       // [IN]被写入档案的个人身份证号码(10 位)
            string sPatientBirthDate,// [IN]被写入档案的个人生日(6 位), 格式为YYMMDD
            string sItem,            // [IN]疫苗种类代码
            string sPackageNumber);  // [IN]疫苗批号

        /// <summary>
        /// The parameterless cs and hpc imports return only a status code, which their wrappers
        /// hand to GetResultMessage.
        /// </summary>
        [DllImport("cshis.dll")]
        private static extern int csVerifyHCPIN();

        [DllImport("cshis.dll")]
        private static extern int csInputHCPIN();

        [DllImport("cshis.dll")]
        private static extern int csDisableHCPIN();

        [DllImport("cshis.dll")]
        private static extern int csUpdateHCContents();

        /// <summary>
        /// Receives the port number unchanged from OpenCom. A return of -1 has its own message in
        /// GetResultMessage.
        /// </summary>
        [DllImport("cshis.dll")]
        private static extern int csOpenCom(int iComport);

        [DllImport("cshis.dll")]
        private static extern int csCloseCom();

        /// <summary>
        /// Filled into 114 bytes and read as 19-byte entries, the same layout as the head block in
        /// GetTreatmentNeedHPC.
        /// </summary>
        [DllImport("cshis.dll")]
        private static extern int hisGetCriticalIllness(
            Byte[] bBuffer,
            ref Int32 iBufferLen);

        /// <summary>
        /// The 13 bytes returned are split by GetDateTime into a 3-byte year and five 2-byte parts.
        /// </summary>
        [DllImport("cshis.dll")]
        private static extern int csGetDateTime(
            Byte[] bBuffer,          // [OUT]回传资料
            ref Int32 iBufferLen);   // [IN, OUT]IN：传入bBuffer 长宽, OUT：实际回传资料长度

        /// <summary>
        /// The card type goes across as a plain int. GetCardNo forwards the caller's value, and
        /// GetHPCNo always passes 3.
        /// </summary>
        [DllImport("cshis.dll")]
        private static extern int csGetCardNo(
            int iCardType,
            Byte[] bBuffer,
            ref Int32 iBufferLen);

        /// <summary>
        /// Its return code is reported by ISSetPIN, which turns a zero result into the string "0"
        /// instead of a message.
        /// </summary>
        [DllImport("cshis.dll")]
        private static extern int csISSetPIN();

        /// <summary>
        /// Adds a third input string to the inputs of hisGetSeqNumber. The wrapper gives it 296
        /// bytes to fill.
        /// </summary>
        [DllImport("cshis.dll")]
        private static extern int hisGetSeqNumber256(
            string sTreatItem,      // [IN]就医类别
            string sBabyTreat,      // [IN]新生儿就医注记
            string sTreatAfterCheck,// [IN]检验检查注记
            Byte[] bBuffer,         // [OUT]回传资料
            ref Int32 iBufferLen);  // [IN, OUT]IN：传入bBuffer 长宽, OUT：实际回传资料长度

        /// <summary>
        /// Returns 9 bytes, which GetRegisterBasic2 splits as 7 + 2.
        /// </summary>
        [DllImport("cshis.dll")]
        private static extern int hisGetRegisterBasic2(
            Byte[] bBuffer,         // [OUT]回传资料
            ref Int32 iBufferLen);  // [IN, OUT]IN：传入bBuffer 长宽, OUT：实际回传资料长度

        /// <summary>
        /// Takes one date string and reports only through its return code.
        /// </summary>
        [DllImport("cshis.dll")]
        private static extern int csUnGetSeqNumber(
            string sUnTreatDate);

        [DllImport("cshis.dll")]
        private static extern int csUpdateHCNoReset();

        /// <summary>
        /// Reads the inclusive record range iStartPos to iEndPos. iRecCount goes in as the
        /// requested count and comes back by ref, and the wrapper builds its rows from the returned
        /// value.
        /// </summary>
        [DllImport("cshis.dll")]
        private static extern int hisReadPrescriptMain(
            Byte[] bOutpatientPrescription,     // [OUT]门诊处方笺
            ref Int32 iBufferLenOutpatient,     // [IN, OUT]IN：传入bBuffer 长宽, OUT：实际回传资料长度	
            Int32 iStartPos,                    // 起始资料位置
            Int32 iEndPos,                      // 结束资料位置
            ref Int32 iRecCount);

        /// <summary>
        /// Same range and count contract as hisReadPrescriptMain, with 44-byte records.
        /// </summary>
        [DllImport("cshis.dll")]
        private static extern int hisReadPrescriptLongTerm(
            Byte[] bLongTermPrescription,       // [OUT]门诊处方笺
            ref Int32 iBufferLenLongTerm,       // [IN, OUT]IN：传入bBuffer 长宽, OUT：实际回传资料长度	
            Int32 iStartPos,                    // 起始资料位置
            Int32 iEndPos,                      // 结束资料位置
            ref Int32 iRecCount);

        /// <summary>
        /// Same range and count contract, with 36-byte records.
        /// </summary>
        [DllImport("cshis.dll")]
        private static extern int hisReadPrescriptHVE(
            Byte[] bImportantTreatmentCode,     // [OUT]重要医令
            ref Int32 iBufferLenImportant,      // [IN, OUT]IN：传入bBuffer 长宽, OUT：实际回传资料长度	
            Int32 iStartPos,                    // 起始资料位置
            Int32 iEndPos,                      // 结束资料位置
            ref Int32 iRecCount);               // [OUT]实际读取笔数

        /// <summary>
        /// Same range and count contract, with 40-byte records.
        /// </summary>
        [DllImport("cshis.dll")]
        private static extern int hisReadPrescriptAllergic(
            Byte[] bIrritationDrug,             // [OUT]过敏药物
            ref Int32 iBufferLenIrritation,     // [IN, OUT]IN：传入bBuffer 长宽, OUT：实际回传资料长度
            Int32 iStartPos,                    // 起始资料位置
            Int32 iEndPos,                      // 结束资料位置
            ref Int32 iRecCount);               // [OUT]实际读取笔数

        /// <summary>
        /// iWriteCount is passed by ref, so the native code can change it. The wrapper passes its
        /// own parameter, so any change stays inside the wrapper.
        /// </summary>
        [DllImport("cshis.dll")]
        private static extern int hisWriteMultiPrescript(
            String sDateTime,           // [IN]写入卡片表Log的时间，格式为：yyyyMMddhhmmss
            String sPatientID,          // [IN]被写入档案的个人身份证号码, 10位
            String sPatientBirthDate,   // [IN]被写入档案的个人生日, 6位西元年+2位月+2日
            String sDataWrite,          // [IN]单笔门诊处方纪录
            ref Int32 iWriteCount);

        /// <summary>
        /// Receives the records as raw bytes and their count as iNum by value, both unchanged from
        /// WriteAllergicNum.
        /// </summary>
        [DllImport("cshis.dll")]
        private static extern int hisWriteAllergicNum(
            String sPatientID,          // [IN]被写入档案的个人身份证号码, 10位
            String sPatientBirthDate,   // [IN]被写入档案的个人生日, 6位西元年+2位月+2日
            Byte[] bDataWrite,          // [IN]消耗一次可使用次数
            String sBufferDocID,        // [OUT]缓冲区传出健保IC 卡之摘要资料档, 11位
            Int32 iNum);                // [IN]写入过敏药物笔数

        /// <summary>
        /// WritePrescriptionSign passes a 40-byte output array and its length by ref.
        /// </summary>
        [DllImport("cshis.dll")]
        private static extern int hisWritePrescriptionSign(
            string pDateTime,           // [IN]写入卡片表Log的时间，格式为：yyyyMMddhhmmss
            string pPatientID,          // [IN]被写入档案的个人身份证号码, 10位
            string pPatientBirthDate,   // [IN]被写入档案的个人生日, 6位西元年+2位月+2日
            string pDataWrite,          // [IN]单笔门诊处方纪录
            Byte[] pBuffer,             // [OUT]健保IC 卡移入PDF417 编码字串与电子签章SVR 码，未补空白滚码之前长度为20
            ref Int32 iBufferLen);      // [OUT]实际检查码长度

        /// <summary>
        /// WriteMultiPrescriptSign allocates 40 output bytes per requested record and passes both
        /// the count and the length by ref.
        /// </summary>
        [DllImport("cshis.dll")]
        private static extern int hisWriteMultiPrescriptSign(
            string pDateTime,           // [IN]写入卡片表Log的时间，格式为：yyyyMMddhhmmss
            string pPatientID,          // [IN]被写入档案的个人身份证号码, 10位
            string pPatientBirthDate,   // [IN]被写入档案的个人生日, 6位西元年+2位月+2日
            string pDataWrite,          // [IN]单笔门诊处方纪录
            ref Int32 iWriteCount,      // [IN]写入数目
            Byte[] pBuffer,             // [OUT]健保IC 卡移入PDF417 编码字串与电子签章SVR 码，未补空白滚码之前长度为20
            ref Int32 iBufferLen);      // [OUT]实际检查码长度

        [DllImport("cshis.dll")]
        private static extern int csVerifySAMDC();

        /// <summary>
        /// Three input strings and an output buffer. UploadData supplies 50 bytes for the output
        /// and returns only the status text.
        /// </summary>
        [DllImport("cshis.dll")]
        private static extern int csUploadData(
            string sUploadFileName,     // [IN]IN：要上传送至IDC 档案名称(含档案路径DocPath)
            string sFileSize,           // [IN]IN：上传档案大小, 单位为Byte
            string sNumber,             // [IN]IN：回传0 成功取得档案名称表示传送正常, 否则请参第6 项说明
            Byte[] bBuffer,             // [OUT]Buffer：safeness module sends public key when HCRW connected with IDC
            ref Int32 iBufferLen
            );

        /// <summary>
        /// iReq goes by value and Status by ref. StatusHPC sets both before the call.
        /// </summary>
        [DllImport("cshis.dll")]
        private static extern int hpcGetHPCStatus(int iReq, ref Int32 Status);

        [DllImport("cshis.dll")]
        private static extern int hpcVerifyHPCPIN();

        [DllImport("cshis.dll")]
        private static extern int hpcInputHPCPIN();

        [DllImport("cshis.dll")]
        private static extern int hpcUnlockHPC();

        /// <summary>
        /// The wrapper methods SN, SSN, CNAME and ENAME pass 12, 11, 12 and 30 bytes to this and
        /// the next three imports.
        /// </summary>
        [DllImport("cshis.dll")]
        private static extern int hpcSN(Byte[] bSN, ref Int32 iLen_SN);

        [DllImport("cshis.dll")]
        private static extern int hpcGetHPCSSN(Byte[] bSSN, ref Int32 iLen_SSN);

        [DllImport("cshis.dll")]
        private static extern int hpcCNAME(Byte[] bCNAME, ref Int32 iLen_CNAME);

        [DllImport("cshis.dll")]
        private static extern int hpcENAME(Byte[] bENAME, ref Int32 iLen_ENAME);

        #endregion API

        /// <summary>
        /// 基本資料, 用以提供所置入IC 卡的一般資料
        /// </summary>
        /// <returns>
        ///  卡片號碼, 
        ///  姓名, 
        ///  身分證號碼, 
        ///  出生日期, 
        ///  性別, 
        ///  發卡日期, 
        ///  卡片註銷註記, 
        ///  緊急聯絡電話
        /// </returns>
        public static DataTable GetBasicData()
        {
            // 72 is the sum of the eight field widths cut below: 12 + 20 + 10 + 7 + 1 + 7 + 1 +
            // 14.
            byte[] bBuffer = new byte[72];
            Int32 iLen = 72;

            // The return code is kept but not checked. The row is built from the buffer either
            // way, so after a failure the fields decode whatever bytes are there, which is zero
            // bytes wherever the call wrote nothing.
            int iResult = hisGetBasicData(bBuffer, ref iLen);

            // Column names are also the keys used by the row indexer below, so a rename has to
            // change both places.
            DataTable dt = new DataTable("BasicData");
            dt.Columns.Add("卡片号码");
            dt.Columns.Add("姓名");
            dt.Columns.Add("身分证号");
            dt.Columns.Add("出生日期");
            dt.Columns.Add("性别");
            dt.Columns.Add("发卡日期");
            dt.Columns.Add("卡片注销注记");
            dt.Columns.Add("紧急联络电话");
            dt.Columns.Add("回传讯息");

            DataRow row = dt.NewRow();

            // Offsets count bytes in the raw buffer, so each field is cut before it is decoded.
            // Encoding.Default is the system ANSI code page on .NET Framework and UTF-8 on .NET
            // Core and later, so a field of n bytes can decode to fewer than n characters. Padding
            // is not trimmed.
            row["卡片号码"] = Encoding.Default.GetString(bBuffer, 0, 12);
            row["姓名"] = Encoding.Default.GetString(bBuffer, 12, 20);
            row["身分证号"] = Encoding.Default.GetString(bBuffer, 32, 10);
            row["出生日期"] = Encoding.Default.GetString(bBuffer, 42, 7);
            row["性别"] = Encoding.Default.GetString(bBuffer, 49, 1);
            row["发卡日期"] = Encoding.Default.GetString(bBuffer, 50, 7);
            row["卡片注销注记"] = Encoding.Default.GetString(bBuffer, 57, 1);
            row["紧急联络电话"] = Encoding.Default.GetString(bBuffer, 58, 14);
            // The message column is the only place the return code shows up, already converted to
            // text.
            row["回传讯息"] = GetResultMessage(iResult);

            dt.Rows.Add(row);

            return dt;
        }

        /// <summary>
        /// Returns one row. The first 58 bytes are read at the same offsets as GetBasicData,
        /// followed by six more fields that end at byte 78.
        /// </summary>
        public static DataTable GetRegisterBasic()
        {
            byte[] bBuffer = new byte[78];
            Int32 iLen = 78;

            int iResult = hisGetRegisterBasic(bBuffer, ref iLen);

            DataTable dt = new DataTable("RegisterBasic");
            dt.Columns.Add("卡片号码");
            dt.Columns.Add("姓名");
            dt.Columns.Add("身分证号");
            dt.Columns.Add("出生日期");
            dt.Columns.Add("性别");
            dt.Columns.Add("发卡日期");
            dt.Columns.Add("卡片注销注记");
            dt.Columns.Add("保险人代码");
            dt.Columns.Add("身份注记");
            dt.Columns.Add("有效期限");
            dt.Columns.Add("就医可用次数");
            dt.Columns.Add("新生儿出生日期");
            dt.Columns.Add("新生儿胞胎注记");
            dt.Columns.Add("回传讯息");

            DataRow row = dt.NewRow();

            row["卡片号码"] = Encoding.Default.GetString(bBuffer, 0, 12);
            row["姓名"] = Encoding.Default.GetString(bBuffer, 12, 20);
            row["身分证号"] = Encoding.Default.GetString(bBuffer, 32, 10);
            row["出生日期"] = Encoding.Default.GetString(bBuffer, 42, 7);
            row["性别"] = Encoding.Default.GetString(bBuffer, 49, 1);
            row["发卡日期"] = Encoding.Default.GetString(bBuffer, 50, 7);
            row["卡片注销注记"] = Encoding.Default.GetString(bBuffer, 57, 1);
            // From byte 58 this differs from GetBasicData: instead of a 14-byte phone field it
            // reads 2 + 1 + 7 + 2 + 7 + 1 = 20 bytes, and 58 + 20 = 78.
            row["保险人代码"] = Encoding.Default.GetString(bBuffer, 58, 2);
            row["身份注记"] = Encoding.Default.GetString(bBuffer, 60, 1);
            row["有效期限"] = Encoding.Default.GetString(bBuffer, 61, 7);
            row["就医可用次数"] = Encoding.Default.GetString(bBuffer, 68, 2);
            row["新生儿出生日期"] = Encoding.Default.GetString(bBuffer, 70, 7);
            row["新生儿胞胎注记"] = Encoding.Default.GetString(bBuffer, 77, 1);
            row["回传讯息"] = GetResultMessage(iResult);

            dt.Rows.Add(row);

            return dt;
        }

        public static DataTable GetRegisterPrevent()
        {
            byte[] bBuffer = new byte[126];
            Int32 iLen = 126;

            int iResult = hisGetRegisterPrevent(bBuffer, ref iLen);

            DataTable dt = new DataTable("RegisterPrevent");
            dt.Columns.Add("保健注记");
            dt.Columns.Add("检查日期");
            dt.Columns.Add("医院代码");
            dt.Columns.Add("检查项目");
            dt.Columns.Add("回传讯息");

            // One row per 21-byte record (2 + 7 + 10 + 2), bounded by the length the call leaves
            // in iLen. With all 126 bytes that is six rows at offsets 0, 21, …, 105. A returned
            // length of zero gives a table with no rows, so the message is not reported at all.
            for (int i = 0; i < iLen; i = i + 21)
            {
                DataRow row = dt.NewRow();

                row["保健注记"] = Encoding.Default.GetString(bBuffer, i, 2);
                row["检查日期"] = Encoding.Default.GetString(bBuffer, i + 2, 7);
                row["医院代码"] = Encoding.Default.GetString(bBuffer, i + 9, 10);
                row["检查项目"] = Encoding.Default.GetString(bBuffer, i + 19, 2);
                // Every row carries the same message text, because there is only one return code
                // per call.
                row["回传讯息"] = GetResultMessage(iResult);

                dt.Rows.Add(row);
            }

            return dt;
        }

        public static DataTable GetRegisterPregnant()
        {
            byte[] bBuffer = new byte[209];
            Int32 iLen = 209;

            int iResult = hisGetRegisterPregnant(bBuffer, ref iLen);

            DataTable dt = new DataTable("RegisterPregnant");
            dt.Columns.Add("检查日期");
            dt.Columns.Add("医院代码");
            dt.Columns.Add("检查项目");
            dt.Columns.Add("回传讯息");

            // 209 bytes is 11 records of 7 + 10 + 2 = 19 bytes, read at offsets 0, 19, …, 190 when
            // the call returns the full length.
            for (int i = 0; i < iLen; i = i + 19)
            {
                DataRow row = dt.NewRow();

                row["检查日期"] = Encoding.Default.GetString(bBuffer, i, 7);
                row["医院代码"] = Encoding.Default.GetString(bBuffer, i + 7, 10);
                row["检查项目"] = Encoding.Default.GetString(bBuffer, i + 17, 2);
                row["回传讯息"] = GetResultMessage(iResult);

                dt.Rows.Add(row);
            }

            return dt;
        }

        public static DataTable GetTreatmentNoNeedHPC()
        {
            byte[] bBuffer = new byte[498];
            Int32 iLen = 498;
            // iRepCount counts loop passes and picks the record in the second block. iSum holds
            // that record's start relative to the block.
            int iSum = 0;
            int iRepCount = 0;

            int iResult = hisGetTreatmentNoNeedHPC(bBuffer, ref iLen);

            DataTable dt = new DataTable("TreatmentNoNeedHPC");
            dt.Columns.Add("有效日期");
            dt.Columns.Add("终止日期");
            dt.Columns.Add("就医类别");
            dt.Columns.Add("新生儿就医注记");
            dt.Columns.Add("就诊时间");
            dt.Columns.Add("补卡注记");
            dt.Columns.Add("就医序号");
            dt.Columns.Add("医院代码");
            dt.Columns.Add("门诊医疗费用");
            dt.Columns.Add("门诊部分负担费用");
            dt.Columns.Add("住院医疗费用");
            dt.Columns.Add("住院部分负担费用急性<30Day");
            dt.Columns.Add("住院部分负担费用急性>30Day");
            dt.Columns.Add("回传讯息");

            // Bounded by the fixed 84-byte head (7 * 12), not by iLen. A step of 14 gives six
            // passes at i = 0, 14, 28, 42, 56 and 70, each reading a 7-byte date pair from the
            // head.
            for (int i = 0; i < 7 * 12; i = i + 14)
            {
                DataRow row = dt.NewRow();

                row["有效日期"] = Encoding.Default.GetString(bBuffer, i, 7);
                row["终止日期"] = Encoding.Default.GetString(bBuffer, i + 7, 7);

                // Each pass also reads one 69-byte record after the head, indexed by iRepCount
                // rather than i. On the second pass iSum is 69, so the first field starts at 69 +
                // 84 = 153. The widths are 2+1+13+1+4+10+8+8+8+7+7 = 69, and 84 + 6 × 69 = 498
                // fills the buffer exactly.
                iSum = iRepCount * 69;
                // Each offset is written as a running sum, so every field starts where the
                // previous field's start plus width ends. Changing one width means changing every
                // later sum.
                row["就医类别"] = Encoding.Default.GetString(bBuffer, iSum + 7 * 12, 2);
                row["新生儿就医注记"] = Encoding.Default.GetString(bBuffer, iSum + 7 * 12 + 2, 1);
                row["就诊时间"] = Encoding.Default.GetString(bBuffer, iSum + 7 * 12 + 3, 13);
                row["补卡注记"] = Encoding.Default.GetString(bBuffer, iSum + 7 * 12 + 3 + 13, 1);
                row["就医序号"] = Encoding.Default.GetString(bBuffer, iSum + 7 * 12 + 3 + 13 + 1, 4);
                row["医院代码"] = Encoding.Default.GetString(bBuffer, iSum + 7 * 12 + 3 + 13 + 1 + 4, 10);
                row["门诊医疗费用"] = Encoding.Default.GetString(bBuffer, iSum + 7 * 12 + 3 + 13 + 1 + 4 + 10, 8);
                row["门诊部分负担费用"] = Encoding.Default.GetString(bBuffer, iSum + 7 * 12 + 3 + 13 + 1 + 4 + 10 + 8, 8);
                row["住院医疗费用"] = Encoding.Default.GetString(bBuffer, iSum + 7 * 12 + 3 + 13 + 1 + 4 + 10 + 8 + 8, 8);
                row["住院部分负担费用急性<30Day"] = Encoding.Default.GetString(bBuffer, iSum + 7 * 12 + 3 + 13 + 1 + 4 + 10 + 8 + 8 + 8, 7);
                row["住院部分负担费用急性>30Day"] = Encoding.Default.GetString(bBuffer, iSum + 7 * 12 + 3 + 13 + 1 + 4 + 10 + 8 + 8 + 8 + 7, 7);
                row["回传讯息"] = GetResultMessage(iResult);

                // Incremented after the reads, so the first row uses iSum 0 and the sixth uses 5 ×
                // 69 = 345.
                iRepCount++;

                dt.Rows.Add(row);
            }

            return dt;
        }

        public static DataTable GetCumulativeData()
        {
            byte[] bBuffer = new byte[134];
            Int32 iLen = 134;

            int iResult = hisGetCumulativeData(bBuffer, ref iLen);

            DataTable dt = new DataTable("CumulativeData");
            dt.Columns.Add("年");
            dt.Columns.Add("门住诊就医累计次数");
            dt.Columns.Add("门诊医疗费用累计");
            dt.Columns.Add("住诊医疗费用累计");
            dt.Columns.Add("门诊部分负担费用累计");
            dt.Columns.Add("住诊急性30天");
            dt.Columns.Add("住诊急性31天");
            dt.Columns.Add("门诊+住诊部分负担费用累计");
            dt.Columns.Add("门诊+住诊(急性30天)部分负担费用累计");
            dt.Columns.Add("回传讯息");

            // Each record is 3 + 4 + 10 + 10 + 8 × 5 = 67 bytes. The full 134 bytes give two rows,
            // at offsets 0 and 67.
            for (int i = 0; i < iLen; i = i + 67)
            {
                DataRow row = dt.NewRow();

                row["年"] = Encoding.Default.GetString(bBuffer, i, 3);
                row["门住诊就医累计次数"] = Encoding.Default.GetString(bBuffer, i + 3, 4);
                row["门诊医疗费用累计"] = Encoding.Default.GetString(bBuffer, i + 7, 10);
                row["住诊医疗费用累计"] = Encoding.Default.GetString(bBuffer, i + 17, 10);
                row["门诊部分负担费用累计"] = Encoding.Default.GetString(bBuffer, i + 27, 8);
                row["住诊急性30天"] = Encoding.Default.GetString(bBuffer, i + 35, 8);
                row["住诊急性31天"] = Encoding.Default.GetString(bBuffer, i + 43, 8);
                row["门诊+住诊部分负担费用累计"] = Encoding.Default.GetString(bBuffer, i + 51, 8);
                row["门诊+住诊(急性30天)部分负担费用累计"] = Encoding.Default.GetString(bBuffer, i + 59, 8);
                row["回传讯息"] = GetResultMessage(iResult);

                dt.Rows.Add(row);
            }

            return dt;
        }

        public static DataTable GetCumulativeFee()
        {
            Byte[] bBuffer = new Byte[20];
            Int32 iLen = 20;

            int iResult = hisGetCumulativeFee(bBuffer, ref iLen);

            DataTable dt = new DataTable("CumulativeFee");
            dt.Columns.Add("门诊医疗费用总累计");
            dt.Columns.Add("住诊医疗费用总累计");
            dt.Columns.Add("回传讯息");

            DataRow row = dt.NewRow();
            // Two adjacent 10-byte totals, at offsets 0 and 10.
            row["门诊医疗费用总累计"] = Encoding.Default.GetString(bBuffer, 0, 10);
            row["住诊医疗费用总累计"] = Encoding.Default.GetString(bBuffer, 10, 10);
            row["回传讯息"] = GetResultMessage(iResult);

            dt.Rows.Add(row);

            return dt;
        }

        public static DataTable GetTreatmentNeedHPC()
        {
            byte[] bBuffer = new byte[372];
            Int32 iLen = 372;
            int iSum = 0;
            int iRepCount = 0;

            int iResult = hisGetTreatmentNeedHPC(bBuffer, ref iLen);

            DataTable dt = new DataTable("TreatmentNeedHPC");
            dt.Columns.Add("重大伤病代码");
            dt.Columns.Add("有效日期");
            dt.Columns.Add("终止日期");
            dt.Columns.Add("就诊时间");
            dt.Columns.Add("主要诊断码");
            dt.Columns.Add("次要诊断码1");
            dt.Columns.Add("次要诊断码2");
            dt.Columns.Add("次要诊断码3");
            dt.Columns.Add("次要诊断码4");
            dt.Columns.Add("次要诊断码5");
            dt.Columns.Add("回传讯息");

            // The head is 6 × 19 = 114 bytes of 19-byte entries (5 + 7 + 7). The bound is fixed,
            // not iLen, so there are always six passes.
            for (int i = 0; i < 6 * 19; i = i + 19)
            {
                DataRow row = dt.NewRow();

                row["重大伤病代码"] = Encoding.Default.GetString(bBuffer, i, 5);
                row["有效日期"] = Encoding.Default.GetString(bBuffer, i + 5, 7);
                row["终止日期"] = Encoding.Default.GetString(bBuffer, i + 12, 7);

                // The second block holds 43-byte records: 13 bytes followed by six 5-byte codes.
                // On the third pass iSum is 86, so the first field starts at 86 + 114 = 200, and
                // 114 + 6 × 43 = 372 fills the buffer.
                iSum = iRepCount * 43;
                row["就诊时间"] = Encoding.Default.GetString(bBuffer, iSum + 6 * 19, 13);
                row["主要诊断码"] = Encoding.Default.GetString(bBuffer, iSum + 6 * 19 + 13, 5);
                row["次要诊断码1"] = Encoding.Default.GetString(bBuffer, iSum + 6 * 19 + 13 + 5, 5);
                row["次要诊断码2"] = Encoding.Default.GetString(bBuffer, iSum + 6 * 19 + 13 + 5 + 5, 5);
                row["次要诊断码3"] = Encoding.Default.GetString(bBuffer, iSum + 6 * 19 + 13 + 5 + 5 + 5, 5);
                row["次要诊断码4"] = Encoding.Default.GetString(bBuffer, iSum + 6 * 19 + 13 + 5 + 5 + 5 + 5, 5);
                row["次要诊断码5"] = Encoding.Default.GetString(bBuffer, iSum + 6 * 19 + 13 + 5 + 5 + 5 + 5 + 5, 5);
                row["回传讯息"] = GetResultMessage(iResult);

                iRepCount++;

                dt.Rows.Add(row);
            }

            return dt;
        }

        public static DataTable GetSeqNumber(string sTreatItem, string sBabyTreat)
        {
            Byte[] bBuffer = new byte[167];
            Int32 iLen = 167;

            int iResult = hisGetSeqNumber(sTreatItem, sBabyTreat, bBuffer, ref iLen);

            DataTable dt = new DataTable("SeqNumber");
            dt.Columns.Add("就诊时间");
            dt.Columns.Add("就医序号");
            dt.Columns.Add("医院代码");
            dt.Columns.Add("安全签章");
            dt.Columns.Add("安全模块");
            dt.Columns.Add("回传讯息");

            DataRow row = dt.NewRow();
            // 13 + 4 + 10 + 128 + 12 = 167. The offsets are written as sums from 0, so each start
            // is the total width of the fields before it.
            row["就诊时间"] = Encoding.Default.GetString(bBuffer, 0, 13);
            row["就医序号"] = Encoding.Default.GetString(bBuffer, 0 + 13, 4);
            row["医院代码"] = Encoding.Default.GetString(bBuffer, 0 + 13 + 4, 10);
            row["安全签章"] = Encoding.Default.GetString(bBuffer, 0 + 13 + 4 + 10, 128);
            row["安全模块"] = Encoding.Default.GetString(bBuffer, 0 + 13 + 4 + 10 + 128, 12);
            row["回传讯息"] = GetResultMessage(iResult);

            dt.Rows.Add(row);

            return dt;
        }

        public static DataSet GetReadPrescription()
        {
            // Each buffer holds a whole number of records: 3660 = 60 × 61, 1320 = 30 × 44, 360 =
            // 10 × 36 and 120 = 3 × 40.
            byte[] bOutpatientPrescription = new byte[3660];
            byte[] bLongTermPrescription = new byte[1320];
            byte[] bImportantTreatmentCode = new byte[360];
            byte[] bIrritationDrug = new byte[120];

            Int32 iLenOutpatient = 3660;
            Int32 iLenLongTerm = 1320;
            Int32 iLenImportant = 360;
            Int32 iLenIrritation = 120;

            // Receives four tables in a fixed order: outpatient, long-term, important orders,
            // allergy drugs. Callers can find them by table name or by index.
            DataSet ds = new DataSet();

            int iResult = hisReadPrescription(
                bOutpatientPrescription, ref iLenOutpatient,
                bLongTermPrescription, ref iLenLongTerm,
                bImportantTreatmentCode, ref iLenImportant,
                bIrritationDrug, ref iLenIrritation);

            DataTable dt = new DataTable("PatientPrescription");
            dt.Columns.Add("就诊时间");
            dt.Columns.Add("医令类别");
            dt.Columns.Add("诊疗项目代号");
            dt.Columns.Add("诊疗部位");
            dt.Columns.Add("用法");
            dt.Columns.Add("天数");
            dt.Columns.Add("总量");
            dt.Columns.Add("交付处方注记");
            dt.Columns.Add("回传讯息");

            // Bounded by the outpatient length the call returns. Each 61-byte record is
            // 13+1+12+6+18+2+7+2.
            for (int i = 0; i < iLenOutpatient; i = i + 61)
            {
                DataRow row = dt.NewRow();
                row["就诊时间"] = Encoding.Default.GetString(bOutpatientPrescription, i, 13);
                row["医令类别"] = Encoding.Default.GetString(bOutpatientPrescription, i + 13, 1);
                row["诊疗项目代号"] = Encoding.Default.GetString(bOutpatientPrescription, i + 14, 12);
                row["诊疗部位"] = Encoding.Default.GetString(bOutpatientPrescription, i + 26, 6);
                row["用法"] = Encoding.Default.GetString(bOutpatientPrescription, i + 32, 18);
                row["天数"] = Encoding.Default.GetString(bOutpatientPrescription, i + 50, 2);
                row["总量"] = Encoding.Default.GetString(bOutpatientPrescription, i + 52, 7);
                row["交付处方注记"] = Encoding.Default.GetString(bOutpatientPrescription, i + 59, 2);
                row["回传讯息"] = GetResultMessage(iResult);

                dt.Rows.Add(row);
            }

            ds.Tables.Add(dt);

            // This table and the next two have no message column, so the return code reaches the
            // caller only through PatientPrescription's rows, and not at all when that table is
            // empty.
            DataTable dtLongTerm = new DataTable("LongTermPrescription");
            dtLongTerm.Columns.Add("开立日期");
            dtLongTerm.Columns.Add("药品代码");
            dtLongTerm.Columns.Add("用法");
            dtLongTerm.Columns.Add("天数");
            dtLongTerm.Columns.Add("总量");

            // 44-byte records: 7 + 10 + 18 + 2 + 7, bounded by the returned long-term length.
            for (int i = 0; i < iLenLongTerm; i = i + 44)
            {
                DataRow row = dtLongTerm.NewRow();
                row["开立日期"] = Encoding.Default.GetString(bLongTermPrescription, i, 7);
                row["药品代码"] = Encoding.Default.GetString(bLongTermPrescription, i + 7, 10);
                row["用法"] = Encoding.Default.GetString(bLongTermPrescription, i + 17, 18);
                row["天数"] = Encoding.Default.GetString(bLongTermPrescription, i + 35, 2);
                row["总量"] = Encoding.Default.GetString(bLongTermPrescription, i + 37, 7);

                dtLongTerm.Rows.Add(row);
            }

            ds.Tables.Add(dtLongTerm);

            DataTable dtImportant = new DataTable("ImportantTreatmentCode");
            dtImportant.Columns.Add("实施日期");
            dtImportant.Columns.Add("医院代码");
            dtImportant.Columns.Add("重要医令项目代码");
            dtImportant.Columns.Add("实施部位代码");
            dtImportant.Columns.Add("总量");

            // 36-byte records: 7 + 10 + 6 + 6 + 7, bounded by the returned important-order length.
            for (int i = 0; i < iLenImportant; i = i + 36)
            {
                DataRow row = dtImportant.NewRow();
                row["实施日期"] = Encoding.Default.GetString(bImportantTreatmentCode, i, 7);
                row["医院代码"] = Encoding.Default.GetString(bImportantTreatmentCode, i + 7, 10);
                row["重要医令项目代码"] = Encoding.Default.GetString(bImportantTreatmentCode, i + 17, 6);
                row["实施部位代码"] = Encoding.Default.GetString(bImportantTreatmentCode, i + 23, 6);
                row["总量"] = Encoding.Default.GetString(bImportantTreatmentCode, i + 29, 7);

                dtImportant.Rows.Add(row);
            }

            ds.Tables.Add(dtImportant);

            DataTable dtIrritation = new DataTable("IrritationDrug");
            dtIrritation.Columns.Add("过敏药物成份名称");

            // Each 40-byte record becomes a single column, decoded whole.
            for (int i = 0; i < iLenIrritation; i = i + 40)
            {
                DataRow row = dtIrritation.NewRow();
                row["过敏药物成份名称"] = Encoding.Default.GetString(bIrritationDrug, i, 40);

                dtIrritation.Rows.Add(row);
            }

            ds.Tables.Add(dtIrritation);

            return ds;
        }

        public static DataTable GetInoculateData()
        {
            Byte[] bBuffer = new Byte[1400];
            Int32 iLen = 1400;

            int iResult = hisGetInoculateData(bBuffer, ref iLen);

            DataTable dt = new DataTable("InoculateData");
            dt.Columns.Add("疫苗种类");
            dt.Columns.Add("接种日期");
            dt.Columns.Add("医院代码");
            dt.Columns.Add("疫苗批号");
            dt.Columns.Add("回传讯息");

            // 35-byte records: 6 + 7 + 10 + 12. The full 1400 bytes give 40 rows.
            for (int i = 0; i < iLen; i = i + 35)
            {
                DataRow row = dt.NewRow();
                row["疫苗种类"] = Encoding.Default.GetString(bBuffer, i, 6);
                row["接种日期"] = Encoding.Default.GetString(bBuffer, i + 6, 7);
                row["医院代码"] = Encoding.Default.GetString(bBuffer, i + 13, 10);
                row["疫苗批号"] = Encoding.Default.GetString(bBuffer, i + 23, 12);
                row["回传讯息"] = GetResultMessage(iResult);

                dt.Rows.Add(row);
            }

            return dt;
        }

        public static string GetOrganDonate()
        {
            Byte[] bBuffer = new Byte[1];
            Int32 iLen = 1;

            int iResult = hisGetOrganDonate(bBuffer, ref iLen);

            // Only a return of 0 yields the data byte. Any other code yields its message in the
            // same string, so a caller tells data from message by content alone.
            if (iResult != 0)
                return GetResultMessage(iResult);
            else
                return Encoding.Default.GetString(bBuffer, 0, 1);
        }

        /// <summary>
        /// On success this returns the phone text (all 14 bytes of the field), otherwise the message.
        /// </summary>
        public static string GetEmergentTel()
        {
            // 14 bytes, the same width as the phone field GetBasicData reads at offset 58.
            Byte[] bBuffer = new Byte[14];
            Int32 iLen = 14;

            int iResult = hisGetEmergentTel(bBuffer, ref iLen);

            if (iResult != 0)
                return GetResultMessage(iResult);
            else
                return Encoding.Default.GetString(bBuffer, 0, 14);
        }

        public static string GetLastSeqNum()
        {
            Byte[] bBuffer = new Byte[7];
            Int32 iLen = 7;

            int iResult = hisGetLastSeqNum(bBuffer, ref iLen);

            // Same success-or-message pattern as GetOrganDonate, over all 7 bytes regardless of
            // the length the call reports.
            if (iResult != 0)
                return GetResultMessage(iResult);
            else
                return Encoding.Default.GetString(bBuffer, 0, 7);
        }

        public static string GetCardStatus(int iCardType)
        {
            int iResult = hisGetCardStatus(iCardType);

            // Uses its own table, which does not match GetResultMessage for small codes. Here 1
            // means not yet authenticated, while GetResultMessage(1) reports a card password. Only
            // 4000 and the default text are the same in both.
            switch (iResult)
            {
                case 0:
                    return "卡片未置入";
                case 1:
                    return "尚未认证";
                case 2:
                    return "认证成功";
                case 3:
                    return "健保IC卡与医事人员卡认证成功 or 医事人员卡PIN 认证成功";
                case 9:
                    return "所置入卡错误";
                case 4000:
                    return "卡片阅读机Timeout";
                default:
                    return "找无此号";
            }
        }

        #region 核心功能

        public static string WriteTreatmentCode(
            string sDateTime,
            string sPatientID,
            string sPatientBirthDate,
            string sDataWrite)
        {
            // 1 * (10 + 1) = 11 bytes for the native call to write into. The method returns only
            // the status text.
            Byte[] bBufferDocID = new Byte[1 * (10 + 1)];

            int iResult = hisWriteTreatmentCode(
                sDateTime,
                sPatientID,
                sPatientBirthDate,
                sDataWrite,
                bBufferDocID);

            return GetResultMessage(iResult);
        }

        public static string WriteTreatmentFee(
            string sDateTime,
            string sPatientID,
            string sPatientBirthDate,
            Byte[] bDataWrite)
        {
            // The caller's array is passed to the native call as it is.
            int iResult = hisWriteTreatmentFee(
                sDateTime,
                sPatientID,
                sPatientBirthDate,
                bDataWrite);

            return GetResultMessage(iResult);
        }

        public static string WritePrescription(
            string sDateTime,
            string sPatientID,
            string sPatientBirthDate,
            string sDataWrite)
        {
            // The prescription record goes across as one string. Whatever format the record needs
            // is left to the caller.
            int iResult = hisWritePrescription(
               sDateTime,
               sPatientID,
               sPatientBirthDate,
               sDataWrite);

            return GetResultMessage(iResult);
        }

        public static string WriteNewBorn(
            string sPatientID,
            string sPatientBirthDate,
            string sNewBornDate,
            string sNoOfDelivered)
        {
            // All four strings are forwarded as they are. A null string is marshalled as a null
            // pointer.
            int iResult = hisWriteNewBorn(
                sPatientID,
                sPatientBirthDate,
                sNewBornDate,
                sNoOfDelivered);

            return GetResultMessage(iResult);
        }

        public static string WriteAllergicMedicines(
            string sPatientID,
            string sPatientBirthDate,
            string sDataWrite)
        {
            // Another 11-byte output array, sized like the one in WriteTreatmentCode. Only the
            // status text comes back.
            Byte[] bBufferDocID = new Byte[1 * (10 + 1)];

            int iResult = hisWriteAllergicMedicines(
                sPatientID,
                sPatientBirthDate,
                sDataWrite,
                bBufferDocID);

            return GetResultMessage(iResult);
        }

        public static string WriteOrganDonate(
            string sPatientID,
            string sPatientBirthDate,
            string sOrganeDonate)
        {
            // Forwards the one-character flag string unchanged.
            int iResult = hisWriteOrganDonate(
                sPatientID,
                sPatientBirthDate,
                sOrganeDonate);

            return GetResultMessage(iResult);
        }

        public static string WriteHealthInsurance(
            string sPatientID,
            string sPatientBirthDate,
            string sServiceItem,
            string sServiceItemCode)
        {
            // The two service strings are forwarded unchanged; their widths are not checked here.
            int iResult = hisWriteHealthInsurance(
                sPatientID,
                sPatientBirthDate,
                sServiceItem,
                sServiceItemCode);

            return GetResultMessage(iResult);
        }

        public static string WriteEmergentTel(
            string sPatientID,
            string sPatientBirthDate,
            string sEmergentTel)
        {
            // The phone string is sent as given, so any padding has to be done by the caller.
            int iResult = hisWriteEmergentTel(
                sPatientID,
                sPatientBirthDate,
                sEmergentTel);

            return GetResultMessage(iResult);
        }

        public static string WritePredeliveryCheckup(
            string sPatientID,
            string sPatientBirthDate,
            string sCheckupCode)
        {
            // The checkup string is forwarded unchanged. Padding is left to the caller.
            int iResult = hisWritePredeliveryCheckup(
                sPatientID,
                sPatientBirthDate,
                sCheckupCode);

            return GetResultMessage(iResult);
        }

        public static string DeletePredeliveryData(
            string sPatientID,
            string sPatientBirthDate)
        {
            // Deletes by patient ID and birth date only. Any failure shows up as message text.
            int iResult = hisDeletePredeliveryData(
                sPatientID,
                sPatientBirthDate);

            return GetResultMessage(iResult);
        }

        public static string WriteInoculateData(
            string sPatientID,
            string sPatientBirthDate,
            string sItem,
            string sPackageNumber)
        {
            // Vaccine type and batch strings are forwarded unchanged.
            int iResult = hisWriteInoculateData(
                sPatientID,
                sPatientBirthDate,
                sItem,
                sPackageNumber);

            return GetResultMessage(iResult);
        }

        #endregion 核心功能

        public static string VerifyHCPIN()
        {
            // Reports only the message for the PIN check's return code.
            int iResult = csVerifyHCPIN();

            return GetResultMessage(iResult);
        }

        public static string InputHCPIN()
        {
            // Same pass-through pattern as VerifyHCPIN, for PIN entry.
            int iResult = csInputHCPIN();

            return GetResultMessage(iResult);
        }

        public static string DisableHCPIN()
        {
            // Same pass-through pattern, for disabling the PIN.
            int iResult = csDisableHCPIN();

            return GetResultMessage(iResult);
        }

        public static string UpdateHCContents()
        {
            // The content update result comes back as message text only.
            int iResult = csUpdateHCContents();

            return GetResultMessage(iResult);
        }

        public static string OpenCom(int iComport)
        {
            // Sends the port number unchanged. GetResultMessage maps -1 to its COM-open failure
            // text and 0 to success.
            int iResult = csOpenCom(iComport);

            return GetResultMessage(iResult);
        }

        public static string CloseCom()
        {
            // Needs no argument. Only the message text for the close result comes back.
            int iResult = csCloseCom();

            return GetResultMessage(iResult);
        }

        public static DataTable GetCriticalIllness()
        {
            Byte[] bBuffer = new Byte[114];
            Int32 iLen = 114;

            int iResult = hisGetCriticalIllness(bBuffer, ref iLen);

            // The table is named after the native function rather than after this method.
            DataTable dt = new DataTable("hisGetCriticalIllness");
            dt.Columns.Add("重大伤病代码");
            dt.Columns.Add("有效日期");
            dt.Columns.Add("终止日期");
            dt.Columns.Add("回传讯息");

            // 114 = 6 × 19. Each entry is 5 + 7 + 7 bytes, bounded by the returned length.
            for (int i = 0; i < iLen; i = i + 19)
            {
                DataRow row = dt.NewRow();

                row["重大伤病代码"] = Encoding.Default.GetString(bBuffer, i, 5);
                row["有效日期"] = Encoding.Default.GetString(bBuffer, i + 5, 7);
                row["终止日期"] = Encoding.Default.GetString(bBuffer, i + 12, 7);
                row["回传讯息"] = GetResultMessage(iResult);

                dt.Rows.Add(row);
            }

            return dt;
        }

        public static DataTable GetDateTime()
        {
            Byte[] bBuffer = new Byte[13];
            Int32 iLen = 13;

            int iResult = csGetDateTime(bBuffer, ref iLen);

            DataTable dt = new DataTable("csGetDateTime");
            dt.Columns.Add("民国年");
            dt.Columns.Add("月");
            dt.Columns.Add("日");
            dt.Columns.Add("时");
            dt.Columns.Add("分");
            dt.Columns.Add("秒");
            dt.Columns.Add("回传讯息");

            DataRow row = dt.NewRow();

            // The 13 bytes split into a 3-byte year and five 2-byte fields: offsets 0, 3, 5, 7, 9
            // and 11.
            row["民国年"] = Encoding.Default.GetString(bBuffer, 0, 3);
            row["月"] = Encoding.Default.GetString(bBuffer, 3, 2);
            row["日"] = Encoding.Default.GetString(bBuffer, 5, 2);
            row["时"] = Encoding.Default.GetString(bBuffer, 7, 2);
            row["分"] = Encoding.Default.GetString(bBuffer, 9, 2);
            row["秒"] = Encoding.Default.GetString(bBuffer, 11, 2);
            row["回传讯息"] = GetResultMessage(iResult);

            dt.Rows.Add(row);

            return dt;
        }

        public static string GetCardNo(int iCardType)
        {
            Byte[] bBuffer = new Byte[12];
            Int32 iLen = 12;

            int iResult = csGetCardNo(iCardType, bBuffer, ref iLen);

            // Returns the 12-byte number on code 0 and the message text otherwise, in the same
            // string.
            if (iResult != 0)
                return GetResultMessage(iResult);
            else
                return Encoding.Default.GetString(bBuffer, 0, 12);
        }

        /// <summary>
        /// Same as GetCardNo with the card type fixed at 3, except that failure returns
        /// string.Empty instead of a message, so callers test for an empty string.
        /// </summary>
        public static string GetHPCNo()
        {
            Byte[] bBuffer = new Byte[12];
            Int32 iLen = 12;

            int iResult = csGetCardNo(3, bBuffer, ref iLen);

            if (iResult != 0)
                return string.Empty;
            else
                return Encoding.Default.GetString(bBuffer, 0, 12);
        }

        public static string ISSetPIN()
        {
            int iResult = csISSetPIN();
            
            // On success this returns the text "0", not GetResultMessage(0). Any other code
            // returns its message, so a caller checks for exactly "0".
            if (iResult != 0)
                return GetResultMessage(iResult);
            else
                return iResult.ToString();

        }

        public static DataTable GetSeqNumber256(string sTreatItem, string sBabyTreat, string sTreatAfterCheck)
        {
            Byte[] bBuffer = new byte[296];
            Int32 iLen = 296;

            int iResult = hisGetSeqNumber256(sTreatItem, sBabyTreat, sTreatAfterCheck, bBuffer, ref iLen);

            DataTable dt = new DataTable("hisGetSeqNumber");
            dt.Columns.Add("就诊时间");
            dt.Columns.Add("就医序号");
            dt.Columns.Add("医院代码");
            dt.Columns.Add("安全签章");
            dt.Columns.Add("安全模块");
            dt.Columns.Add("同日就诊");
            dt.Columns.Add("回传讯息");

            DataRow row = dt.NewRow();

            // 296 = 13 + 4 + 10 + 256 + 12 + 1. The first three fields match GetSeqNumber, but the
            // 256-byte signature moves the module field to 283 and adds a one-byte field at 295.
            row["就诊时间"] = Encoding.Default.GetString(bBuffer, 0, 13);
            row["就医序号"] = Encoding.Default.GetString(bBuffer, 13, 4);
            row["医院代码"] = Encoding.Default.GetString(bBuffer, 17, 10);
            row["安全签章"] = Encoding.Default.GetString(bBuffer, 27, 256);
            row["安全模块"] = Encoding.Default.GetString(bBuffer, 283, 12);
            row["同日就诊"] = Encoding.Default.GetString(bBuffer, 295, 1);
            row["回传讯息"] = GetResultMessage(iResult);

            dt.Rows.Add(row);

            return dt;
        }

        public static DataTable GetRegisterBasic2()
        {
            Byte[] bBuffer = new Byte[9];
            Int32 iLen = 9;

            int iResult = hisGetRegisterBasic2(bBuffer, ref iLen);

            DataTable dt = new DataTable("hisGetRegisterBasic2");
            dt.Columns.Add("有效期限");
            dt.Columns.Add("就医可用次数");
            dt.Columns.Add("回传讯息");

            DataRow row = dt.NewRow();
            // The same two fields GetRegisterBasic reads at offsets 61 and 68, here at 0 and 7.
            row["有效期限"] = Encoding.Default.GetString(bBuffer, 0, 7);
            row["就医可用次数"] = Encoding.Default.GetString(bBuffer, 7, 2);
            row["回传讯息"] = GetResultMessage(iResult);

            dt.Rows.Add(row);

            return dt;
        }

        public static string UnGetSeqNumber(string sUnTreatDate)
        {
            // Forwards the date string and returns only the message.
            int iResult = csUnGetSeqNumber(sUnTreatDate);

            return GetResultMessage(iResult);
        }

        public static string UpdateHCNoReset()
        {
            // Same pass-through pattern as UpdateHCContents.
            int iResult = csUpdateHCNoReset();

            return GetResultMessage(iResult);
        }

        public static DataTable ReadPrescriptMain(int iStart, int iEndPos)
        {
            // The range is inclusive: iStart 1 and iEndPos 5 give 5 records and a 305-byte buffer.
            // iEndPos equal to iStart - 1 gives 0 and an empty table. Anything lower makes the
            // array size negative, and new Byte[] throws OverflowException before the native call.
            Int32 iRecCount = iEndPos - iStart + 1;

            Int32 iLen = iRecCount * 61;
            Byte[] bBuffer = new Byte[iRecCount * 61];

            // iRecCount comes back by ref. The loop bound uses the returned value times 61, so the
            // rows follow the count the call reports rather than the requested range.
            int iResult = hisReadPrescriptMain(bBuffer, ref iLen, iStart, iEndPos, ref iRecCount);

            DataTable dt = new DataTable("patientPrescription");
            dt.Columns.Add("就诊时间");
            dt.Columns.Add("医令类别");
            dt.Columns.Add("诊疗项目代号");
            dt.Columns.Add("诊疗部位");
            dt.Columns.Add("用法");
            dt.Columns.Add("天数");
            dt.Columns.Add("总量");
            dt.Columns.Add("交付处方注记");
            dt.Columns.Add("回传讯息");

            // Cuts 61-byte records with the same field layout as the outpatient table in
            // GetReadPrescription, but adds a message column to every row.
            for (int i = 0; i < iRecCount * 61; i = i + 61)
            {
                DataRow row = dt.NewRow();
                row["就诊时间"] = Encoding.Default.GetString(bBuffer, i, 13);
                row["医令类别"] = Encoding.Default.GetString(bBuffer, i + 13, 1);
                row["诊疗项目代号"] = Encoding.Default.GetString(bBuffer, i + 14, 12);
                row["诊疗部位"] = Encoding.Default.GetString(bBuffer, i + 26, 6);
                row["用法"] = Encoding.Default.GetString(bBuffer, i + 32, 18);
                row["天数"] = Encoding.Default.GetString(bBuffer, i + 50, 2);
                row["总量"] = Encoding.Default.GetString(bBuffer, i + 52, 7);
                row["交付处方注记"] = Encoding.Default.GetString(bBuffer, i + 59, 2);
                row["回传讯息"] = GetResultMessage(iResult);

                dt.Rows.Add(row);
            }

            return dt;
        }

        public static DataTable ReadPrescriptLongTerm(int iStart, int iEndPos)
        {
            // Same inclusive-range arithmetic as ReadPrescriptMain. iStart 3 and iEndPos 4 give 2
            // records and 88 bytes.
            Int32 iRecCount = iEndPos - iStart + 1;

            Int32 iLen = iRecCount * 44;
            Byte[] bBuffer = new Byte[iRecCount * 44];

            int iResult = hisReadPrescriptLongTerm(bBuffer, ref iLen, iStart, iEndPos, ref iRecCount);

            DataTable dt = new DataTable("LongTermPrescription");
            dt.Columns.Add("开立日期");
            dt.Columns.Add("药品代码");
            dt.Columns.Add("用法");
            dt.Columns.Add("天数");
            dt.Columns.Add("总量");
            dt.Columns.Add("回传讯息");

            // Bounded by the returned iRecCount times 44. The layout matches the long-term table
            // in GetReadPrescription, plus a message column.
            for (int i = 0; i < iRecCount * 44; i = i + 44)
            {
                DataRow row = dt.NewRow();
                row["开立日期"] = Encoding.Default.GetString(bBuffer, i, 7);
                row["药品代码"] = Encoding.Default.GetString(bBuffer, i + 7, 10);
                row["用法"] = Encoding.Default.GetString(bBuffer, i + 17, 18);
                row["天数"] = Encoding.Default.GetString(bBuffer, i + 35, 2);
                row["总量"] = Encoding.Default.GetString(bBuffer, i + 37, 7);
                row["回传讯息"] = GetResultMessage(iResult);

                dt.Rows.Add(row);
            }

            return dt;
        }

        public static DataTable ReadPrescriptHVE(int iStart, int iEndPos)
        {
            // Inclusive range at 36 bytes per record. A single record (iStart equal to iEndPos)
            // gives 36 bytes.
            Int32 iRecCount = iEndPos - iStart + 1;

            Int32 iLen = iRecCount * 36;
            Byte[] bBuffer = new Byte[iRecCount * 36];

            int iResult = hisReadPrescriptHVE(bBuffer, ref iLen, iStart, iEndPos, ref iRecCount);

            DataTable dt = new DataTable("ImportantTreatmentCode");
            dt.Columns.Add("实施日期");
            dt.Columns.Add("医院代码");
            dt.Columns.Add("重要医令项目代码");
            dt.Columns.Add("实施部位代码");
            dt.Columns.Add("总量");
            dt.Columns.Add("回传讯息");

            // The 36-byte layout is 7 + 10 + 6 + 6 + 7, bounded by the count the call returns.
            for (int i = 0; i < iRecCount * 36; i = i + 36)
            {
                DataRow row = dt.NewRow();
                row["实施日期"] = Encoding.Default.GetString(bBuffer, i, 7);
                row["医院代码"] = Encoding.Default.GetString(bBuffer, i + 7, 10);
                row["重要医令项目代码"] = Encoding.Default.GetString(bBuffer, i + 17, 6);
                row["实施部位代码"] = Encoding.Default.GetString(bBuffer, i + 23, 6);
                row["总量"] = Encoding.Default.GetString(bBuffer, i + 29, 7);
                row["回传讯息"] = GetResultMessage(iResult);

                dt.Rows.Add(row);
            }

            return dt;
        }

        public static DataTable ReadPrescriptAllergic(int iStart, int iEndPos)
        {
            // Inclusive range at 40 bytes per record. Three records give 120 bytes, the same size
            // GetReadPrescription uses for this data.
            Int32 iRecCount = iEndPos - iStart + 1;

            Int32 iLen = iRecCount * 40;
            Byte[] bBuffer = new Byte[iRecCount * 40];

            int iResult = hisReadPrescriptAllergic(bBuffer, ref iLen, iStart, iEndPos, ref iRecCount);

            DataTable dt = new DataTable("IrritationDrug");
            dt.Columns.Add("过敏药物成份名称");
            dt.Columns.Add("回传讯息");

            // Each 40-byte record is decoded whole into one column, with the message on every row.
            for (int i = 0; i < iRecCount * 40; i = i + 40)
            {
                DataRow row = dt.NewRow();
                row["过敏药物成份名称"] = Encoding.Default.GetString(bBuffer, i, 40);
                row["回传讯息"] = GetResultMessage(iResult);

                dt.Rows.Add(row);
            }

            return dt;
        }

        public static string WriteMultiPrescript(
            string sDateTime,
            string sPatientID,
            string sPatientBirthDate,
            string sDataWrite,
            int iWriteCount)
        {
            // iWriteCount is this method's by-value parameter, so passing it by ref lets the
            // native code change only the local copy. The caller never sees an updated count.
            int iResult = hisWriteMultiPrescript(
               sDateTime,
               sPatientID,
               sPatientBirthDate,
               sDataWrite,
               ref iWriteCount);

            return GetResultMessage(iResult);
        }

        public static string WriteAllergicNum(
            string sPatientID,
            string sPatientBirthDate,
            Byte[] bDataWrite,
            string sBufferDocID,
            int iNum)
        {
            // All five arguments go across unchanged. The method returns only the status text.
            int iResult = hisWriteAllergicNum(
                sPatientID,
                sPatientBirthDate,
                bDataWrite,
                sBufferDocID,
                iNum);

            return GetResultMessage(iResult);
        }

        public static DataTable WritePrescriptionSign(
            string sDateTime,
            string sPatientID,
            string sPatientBirthDate,
            string sDataWrite)
        {
            // 40 bytes of output. All 40 are decoded below, whatever length the call leaves in
            // iLen.
            Byte[] bBuffer = new Byte[40];
            Int32 iLen = 40;

            int iResult = hisWritePrescriptionSign(
                sDateTime,
                sPatientID,
                sPatientBirthDate,
                sDataWrite,
                bBuffer,
                ref iLen);

            DataTable dt = new DataTable("hisWritePrescriptionSign");
            dt.Columns.Add("回传签章");
            dt.Columns.Add("回传讯息");

            DataRow row = dt.NewRow();
            row["回传签章"] = Encoding.Default.GetString(bBuffer, 0, 40);
            row["回传讯息"] = GetResultMessage(iResult);

            dt.Rows.Add(row);

            return dt;
        }

        public static DataTable WriteMultiPrescriptSign(
            string sDateTime,
            string sPatientID,
            string sPatientBirthDate,
            string sDataWrite,
            int iWriteCount)
        {
            // 40 bytes per requested record: an iWriteCount of 3 gives 120 bytes, zero gives an
            // empty buffer and table, and a negative count throws before the call.
            Byte[] bBuffer = new Byte[40 * iWriteCount];
            Int32 iLen = 40 * iWriteCount;

            int iResult = hisWriteMultiPrescriptSign(
                sDateTime,
                sPatientID,
                sPatientBirthDate,
                sDataWrite,
                ref iWriteCount,
                bBuffer,
                ref iLen);

            DataTable dt = new DataTable("hisWriteMultiPrescriptSign");
            dt.Columns.Add("回传签章");
            dt.Columns.Add("回传讯息");

            // Bounded by iWriteCount as returned by the call. Each row takes the 40-byte slice at
            // i * 40, so a count of 3 gives rows at 0, 40 and 80.
            for (int i = 0; i < iWriteCount; i++)
            {
                DataRow row = dt.NewRow();
                row["回传签章"] = Encoding.Default.GetString(bBuffer, i * 40, 40);
                row["回传讯息"] = GetResultMessage(iResult);

                dt.Rows.Add(row);
            }

            return dt;
        }

        public static string VerifySAMDC()
        {
            // Returns the message for the module check's return code.
            int iResult = csVerifySAMDC();

            return GetResultMessage(iResult);
        }

        public static string UploadData(string sUploadFileName, string sFileSize, string sNumber)
        {
            Byte[] bBuffer = new Byte[50];
            Int32 iBufferLen = 50;

            // The three strings go across as ANSI copies. Only the status text is returned, not
            // the buffer.
            int iResult = csUploadData(sUploadFileName, sFileSize, sNumber, bBuffer, ref iBufferLen);

            return GetResultMessage(iResult);
        }

        public static string StatusHPC()
        {
            int iReq = 1;
            int iStatus = 4;

            // Only the message for the return code reaches the caller.
            int iResult = hpcGetHPCStatus(iReq, ref iStatus);

            return GetResultMessage(iResult);
        }

        public static string VerifyHPCPIN()
        {
            // Same pass-through pattern as VerifyHCPIN, for the other card's PIN.
            int iResult = hpcVerifyHPCPIN();

            return GetResultMessage(iResult);
        }

        public static string WriteHPCPIN()
        {
            // Calls the PIN input import and returns its message.
            int iResult = hpcInputHPCPIN();

            return GetResultMessage(iResult);
        }

        public static string UnlockHPC()
        {
            // Returns the message for the unlock result.
            int iResult = hpcUnlockHPC();

            return GetResultMessage(iResult);
        }

        public static string SN()
        {
            Byte[] bSN = new Byte[12];
            Int32 iLen_SN = 12;

            // Returns the 12 bytes as text on code 0 and the message otherwise.
            int iResult = hpcSN(bSN, ref iLen_SN);

            if (iResult != 0)
                return GetResultMessage(iResult);
            else
                return Encoding.Default.GetString(bSN, 0, 12);
        }

        public static string SSN()
        {
            Byte[] bSSN = new Byte[11];
            Int32 iLen_SSN = 11;

            // 11 bytes on success, otherwise the message.
            int iResult = hpcGetHPCSSN(bSSN, ref iLen_SSN);

            if (iResult != 0)
                return GetResultMessage(iResult);
            else
                return Encoding.Default.GetString(bSSN, 0, 11);
        }

        public static string CNAME()
        {
            Byte[] bCNAME = new Byte[12];
            Int32 iLen_CNAME = 12;

            // 12 bytes are decoded with Encoding.Default, so the number of characters depends on
            // the code page.
            int iResult = hpcCNAME(bCNAME, ref iLen_CNAME);

            if (iResult != 0)
                return GetResultMessage(iResult);
            else
                return Encoding.Default.GetString(bCNAME, 0, 12);
        }

        public static string ENAME()
        {
            Byte[] bENAME = new Byte[30];
            Int32 iLen_ENAME = 30;

            // 30 bytes on success, otherwise the message, decoded without trimming.
            int iResult = hpcENAME(bENAME, ref iLen_ENAME);

            if (iResult != 0)
                return GetResultMessage(iResult);
            else
                return Encoding.Default.GetString(bENAME, 0, 30);
        }

        #region 訊息

        /// <summary>
        /// Maps a native return code to fixed Chinese text. Every wrapper here except GetCardStatus
        /// and GetHPCNo reports through it. Codes are grouped by region by their thousands, and any
        /// value not listed, even one inside a listed range, gets the default text.
        /// </summary>
        protected static string GetResultMessage(int iResult)
        {
            switch (iResult)
            {
                #region 一般处理
                // 0 is the only success code. The string-returning readers compare against it
                // before deciding whether to decode data or return this text.
                case -1: return "开启COM 埠失败";
                case 0: return "成功";
                case 1: return "卡片有设定密码";
                case 4000: return "卡片阅读机Timeout";
                case 4012: return "未置入安全模块卡";
                case 4013: return "未置入健保IC卡";
                case 4014: return "未置入医事人员卡";
                case 4029: return "IC卡权限不足";
                case 4032: return "所插入非安全模块卡";
                case 4033: return "所置入非健保IC卡";
                case 4034: return "所置入非医事人员卡";
                case 4042: return "医事人员卡PIN尚未认证成功";
                case 4050: return "安全模块尚未与IDC认证";
                case 4051: return "安全模块与IDC认证失败";
                case 4061: return "网络不通";
                case 4071: return "健保IC卡与IDC认证失败";
                case 5001: return "就医可用次数不足";
                case 5002: return "卡片已注销";
                case 5003: return "卡片已过有限期限";
                case 5004: return "非新生儿一个月内就诊";
                case 5005: return "卡片阅读机的日期时间读取失败";
                case 5006: return "读取安全模块内的「医院代码」失败";
                case 5007: return "写入一组新的「就医数据输入」失败";
                case 5008: return "安全模块签章失败";
                case 5009: return "无写入就医相关纪录之权限";
                case 5010: return "同一天看诊两科(含)以上";
                case 5012: return "此人未在保";
                case 5015: return "「门诊处方笺」读取失败";
                case 5016: return "「长期处方笺」读取失败";
                case 5017: return "「重要医令」读取失败";
                case 5020: return "要写入的资料和健保IC 卡不是属于同一人";
                case 5022: return "找不到「就医数据输入」中的该组数据";
                case 5023: return "「就医数据输入」写入失败";
                case 5028: return "HC 卡「就医费用纪录」写入失败";
                case 5033: return "「门诊处方笺」写入失败";
                case 5051: return "新生儿注记写入失败";
                case 5052: return "有新生儿出生日期，但无新生儿胞胎注记数据";
                case 5056: return "读取医事人员ID 失败";
                case 5057: return "过敏药物写入失败";
                case 5061: return "同意器官捐赠及安宁缓和医疗注记写入失败写入失败";
                case 5062: return "放弃同意器官捐赠及安宁缓和医疗注记输入";
                case 5067: return "安全模块卡「医院代码」读取失败";
                case 5068: return "预防保健数据写入失败";
                case 5071: return "紧急联络电话写失败";
                case 5078: return "产前检查资料写入失败";
                case 5079: return "性别不符，健保IC 卡记载为男性";
                case 5081: return "最近24 小时内同院所未曾就医，故不可取消就医（就医类别输入ZA/ZB 时检查）";
                case 5082: return "最近24 小时内同院所未曾执行产检服务纪录，故不可取消产检（输入XA 时检查）";
                case 5083: return "最近6 次就医不含就医类别AC，不可单独写入预防保健或产检纪录";
                case 5084: return "最近24 小时内同院所未曾执行保健服务项目纪录，故不可取消保健服务（输入YA~YF 时检查）";
                case 5087: return "删除「孕妇产前检查(限女性」全部11 组的资料失败";
                case 5093: return "预防接种数据写入失败";
                case 5102: return "使用者所输入之pin 值，与卡上之pin 值不合";
                case 5105: return "原PIN 码尚未通过认证";
                case 5107: return "使用者输入两次新PIN 值，两次PIN 值不合";
                case 5108: return "密码变更失败";
                case 5109: return "密码输入过程按『取消』键";
                case 5110: return "变更健保IC 卡密码时, 请移除医事人员卡";
                case 5111: return "停用失败，且健保IC 卡之Pin 码输入功能仍启用";
                case 5122: return "被锁住的医事人员卡仍未解开";
                case 5130: return "更新健保IC 卡内容失败";
                case 5141: return "未置入医事人员卡, 仅能读取重大伤病有效起讫日期";
                case 5150: return "卡片中无此笔就医记录";
                case 5151: return "就医类别为数值才可退挂";
                case 5152: return "医疗院所不同，不可退挂";
                case 5153: return "本笔就医记录已经退挂过，不可重复退挂";
                case 5154: return "退挂日期不符合规定";
                case 5160: return "就医可用次数不合理";
                case 5161: return "最近一次就医年不合理";
                case 5162: return "最近一次就医序号不合理";
                case 5163: return "住诊费用总累计不合理";
                case 5164: return "门诊费用总累计不合理";
                case 5165: return "就医累计资料年不合理";
                case 5166: return "门住诊就医累计次数不合理";
                case 5167: return "门诊部分负担费用累计不合理";
                case 5168: return "住诊急性30 天、慢性180 天以下部分负担费用累计不合理";
                case 5169: return "住诊急性31 天、慢性181 天以上部分负担费用累计不合理";
                case 5170: return "门诊+住诊部分负担费用累计不合理";
                case 5171: return "[门诊+住诊(急性30 天、慢性180 天以下]部分负担费用累计不合理";
                case 5172: return "门诊医疗费用累计不合理";
                case 5173: return "住诊医疗费用累计不合理";
                #endregion 一般处理

                #region IDC 订阅服务功能
                // The 6000-range codes are grouped apart from the general codes above and the 9000
                // range below.
                case 6005: return "安全模块卡的外部认证失败";
                case 6006: return "IDC 的外部认证失败";
                case 6007: return "安全模块卡的内部认证失败";
                case 6008: return "写入卡片阅读机日期时间失败";

                case 6014: return "IDC 验证签章失败";
                case 6015: return "档案大小不合或文件传输失败";
                case 6016: return "内存空间不足";
                case 6017: return "权限不足无法开启档案或找不到档案";
                case 6018: return "参数错误";
                #endregion IDC 订阅服务功能

                #region IDC 资料格式
                // The 9000-range codes form their own block. As everywhere in this switch, a gap
                // in the numbering falls to the default.
                case 9001: return "送至IDC Message Header 检核不符";
                case 9002: return "送至IDC 语法不符";
                case 9003: return "与IDC 作业逾时";
                case 9004: return "IDC 异常无法Service";
                case 9010: return "IDC 无法验证该卡片";
                case 9011: return "IDC 验证健保IC 卡失败";
                case 9012: return "IDC 无该卡片数据";
                case 9013: return "无效的安全模块卡";
                case 9014: return "IDC 对安全模块卡认证失败";
                case 9015: return "安全模块卡对IDC 认证失败";
                case 9020: return "IDC 验章错误";
                case 9030: return "无法执行卡片管理系统的认证";
                case 9040: return "无法执行健保IC 卡Applet Perso 认证";
                case 9041: return "健保IC 卡Applet Perso 认证失败";
                case 9050: return "无法执行安全模块卡世代码更新认证";
                case 9051: return "安全模块卡世代码更新认证失败";
                case 9060: return "安全模块卡遭停约处罚";
                case 9061: return "安全模块卡不在有效期内";
                case 9062: return "安全模块卡合约逾期或尚未生效";
                case 9070: return "上传数据大小不符无法接收档案";
                case 9071: return "上传日期与 Data Center 不一致";
                case 9081: return "卡片可用次数大于3 次, 未达可更新标准";
                case 9082: return "此卡已被注销, 无法进行卡片更新作业";
                case 9083: return "不在保";
                case 9084: return "停保中";
                case 9085: return "已退保";
                case 9086: return "个人欠费";
                case 9087: return "负责人欠费";
                case 9088: return "投保单位欠费";
                case 9089: return "个人及单位均欠费";
                case 9090: return "欠费且未在保";
                case 9091: return "声明不实";
                case 9092: return "其他";
                case 9100: return "保留";
                #endregion IDC 资料格式

                // Uses the same default text as GetCardStatus, so an unknown code reads the same
                // from either method.
                default:
                    return "找无此号";
            }
        }

        #endregion 訊息
    }
}
