/*
 * Drives a health-certificate smart card through a native library. csOpenCom and csCloseCom open
 * and close the reader's serial port, and each card operation is one HCA_GNFuncCall. Its first
 * argument is a function identifier; the rest are an input buffer, a reference to the first byte
 * of an output buffer, and five integers whose meaning differs per call (input length, output
 * length or a selector). The wrappers turn the native return code into text through
 * GetErrorMessage, or, for card data, into a one-row DataTable that also carries that text. The
 * certificate getters write DER files into a caller-given directory, and GetLoadCert and
 * VerifySignMessage read such a file back and load it into the card library.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Runtime.InteropServices;

namespace BRARARIO.Common
{
    public class HealthSignaTure
    {
        /// <summary>
        /// These are function identifiers passed as HCA_GNFuncCall's first argument to select the
        /// card operation.
        /// </summary>
        private const int HCA_F_Finalize = 10216;
        private const int HCA_F_GetCardInfo = 10102;
        private const int HCA_F_GetCardVersion = 10217;
        private const int HCA_F_GetCardType = 10103;
        private const int HCA_F_GetCardSN = 10104;
        private const int HCA_F_GetBasicData = 10101;
        private const int HCA_F_VerifyPIN = 10105;
        private const int HCA_F_SetPIN = 10106;
        private const int HCA_F_SignMessage = 10202;
        private const int HCA_F_VerifySignMessage = 10203;
        private const int HCA_F_GetCert = 10201;
        private const int HCA_F_LoadCert = 10208;
        private const int HCA_F_PublicEncrypt = 10204;
        private const int HCA_F_PrivateDecrypt = 10205;
        private const int HCA_F_SetTSAddress = 10218;
        private const int HCA_F_TSQuery = 10209;
        private const int HCA_F_TSVerify = 10210;
        private const int HCA_F_GetTSInfo = 10213;
        private const int HCA_F_MessageDigest = 10211;
        private const int HCA_F_GetCertAttr = 10212;
        private const int HCA_F_CertValidate = 10214;
        private const int HCA_F_TestGNFunc = 10001;
        private const int HCA_F_VerifySignMessage_PKCS = 10206;
        private const int HCA_F_ResetHCAApplet = 10107;
        private const int HCA_F_CheckHCAApplet = 10108;
        private const int HCA_F_ReVerifyPIN = 10109;
        private const int HCA_F_PublicEncrypt_PKCS = 10207;

        /// <summary>
        /// This returns the native status code; GetcsOpenCom passes it through as text without
        /// translating it.
        /// </summary>
        [DllImport("CsHis.dll", EntryPoint = "csOpenCom")]
        public static extern int csOpenCom(int pComNum);

        [DllImport("CsHis.dll", EntryPoint = "csCloseCom")]
        public static extern int csCloseCom();

        /// <summary>
        /// OutBuf is declared as ref byte so that callers pass ref array[0]. The native side
        /// receives a pointer to that element and writes the following bytes, so the output length
        /// given must not exceed the array's size.
        /// </summary>
        [DllImport("CsHis.dll", EntryPoint = "HCA_GNFuncCall")]
        public static extern int HCA_GNFuncCall(int FuncID, byte[] InBuf,
ref byte OutBuf, int P1, int P2, int P3, int P4, int P5);

        public static string GetcsOpenCom(int iComport)
        {
            int iResult = csOpenCom(iComport);

            // The raw code is returned as a number string, e.g. "-1", unlike the other wrappers,
            // which translate failures; GetErrorMessage maps -1 to a port-opening failure.
            return iResult.ToString();

           
        }
        public static string GetcsCloseCom()
        {
            int iResult = csCloseCom();
           
            // Success is returned as "0", not the success text, so callers comparing results must
            // expect both forms across the wrappers.
            if (iResult != 0)
            {
                return GetErrorMessage(iResult);
            }
            else
            {
                return iResult.ToString();
            }
        }

        public static string GetHcaFinalize()
        {
            byte[] abOut = new byte[10];

            // No input and no lengths are passed; the 10-byte array only supplies a valid output
            // pointer.
            int iResult = HCA_GNFuncCall(HCA_F_Finalize, null, ref abOut[0], 0, 0, 0, 0, 0);

            if (iResult != 0)
            {
                return GetErrorMessage(iResult);
            }
            else
            {
                return iResult.ToString();
            }
        }
        /// <summary>
        /// 取得空卡的发卡相关资料
        /// </summary>
        /// <returns></returns>
        public static DataTable GetCardInfo()
        {
            byte[] abOut = new byte[21];         // Buffer for Card Information

            // P2 gives the library the output capacity, matching the 21-byte buffer that holds
            // three fixed 7-byte fields.
            int iResult = HCA_GNFuncCall(HCA_F_GetCardInfo, null, ref abOut[0], 0, 21, 0, 0, 0);

            DataTable dtHealthCard = new DataTable("HcaCardInfo");
            dtHealthCard.Columns.Add("卡片发行日期");
            dtHealthCard.Columns.Add("卡片有效日期启始日");
            dtHealthCard.Columns.Add("卡片有效日期结束日");
            dtHealthCard.Columns.Add("错误讯息");

            DataRow drHealthCard = dtHealthCard.NewRow();
            // The issue date and the validity start and end dates occupy bytes 0-6, 7-13 and
            // 14-20, decoded with Encoding.Default.
            drHealthCard["卡片发行日期"] = System.Text.Encoding.Default.GetString(abOut, 0, 7);
            drHealthCard["卡片有效日期启始日"] = System.Text.Encoding.Default.GetString(abOut, 7, 7);
            drHealthCard["卡片有效日期结束日"] = System.Text.Encoding.Default.GetString(abOut, 14, 7);
            // The row is built even when the call fails, so the date columns may then hold NUL
            // characters from the fresh buffer, and only this column reports the failure.
            drHealthCard["错误讯息"] = GetErrorMessage(iResult);

            dtHealthCard.Rows.Add(drHealthCard);

            return dtHealthCard;
        }
        /// <summary>
        /// 取得卡片的版本号
        /// </summary>
        /// <returns></returns>
        public static string GetHcaCardVersion()
        {
            byte abOut = 0;

            // The version is read from the return code, not from abOut: 1 and 2 are versions, and
            // any other code, including 0, is translated as an error message.
            int iResult = HCA_GNFuncCall(HCA_F_GetCardVersion, null, ref abOut, 0, 0, 0, 0, 0);

            if (iResult == 1)
            {

                return "HCA Version 1.0";
            }
            else
                if (iResult == 2)
                {
                    return "HCA Version 2.0";
                }
                else
                {
                    return GetErrorMessage(iResult);

                }
               


            

        }
        /// <summary>
        /// 取得医事凭证的卡别代号
        /// </summary>
        /// <returns></returns>
        public static  string GetHcaCardType()
        {
            byte abOut = 0;

            // Here the card type is the return code, so 0 means an institution card and 1 a
            // personnel card; only other codes reach GetErrorMessage.
            int iResult = HCA_GNFuncCall(HCA_F_GetCardType, null, ref abOut, 0, 0, 0, 0, 0);
            if (iResult == 0)
            {

                return "医事机构卡";
            }
            else
                if (iResult == 1)
                {
                    return "医事人员卡";
                }
                else
                {
                    return GetErrorMessage(iResult);

                }

        }
        /// <summary>
        /// 取得卡号
        /// </summary>
        /// <returns></returns>
        public static string GetCardSN()
        {
            byte[] abOut = new byte[12 + 1];

            // The buffer has one byte more than the 12 announced in P2.
            int iResult = HCA_GNFuncCall(HCA_F_GetCardSN, null, ref abOut[0], 0, 12, 0, 0, 0);


            if (iResult == 0)
            {
                // All 13 bytes are decoded, so the result is 13 characters long, the last one
                // coming from the extra byte.
                return System.Text.Encoding.ASCII.GetString(abOut);
            }
            else
            {
                return GetErrorMessage(iResult); 
                
            }
        }
        /// <summary>
        /// 取得版本为Hca2的医事人员资料
        /// </summary>
        /// <returns></returns>
        public static DataTable GetHca2BasicData()
        {
            byte[] abOut = new byte[1024];

            // This uses the same function id and buffer as GetHca1BasicData; only the field layout
            // below differs, so the caller must pick the method that matches the card version, for
            // instance from GetHcaCardVersion.
            int iResult = HCA_GNFuncCall(HCA_F_GetBasicData, null, ref abOut[0], 0, 1024, 0, 0, 0);

            DataTable dtBasicData = new DataTable("HcaBasicData");
            dtBasicData.Columns.Add("医事人员中文姓名");
            dtBasicData.Columns.Add("医事人员英文姓名");
            dtBasicData.Columns.Add("医事人员性别");
            dtBasicData.Columns.Add("医事人员出生日期");
            dtBasicData.Columns.Add("医事人员身份证号");
            dtBasicData.Columns.Add("医事人员类别");
            dtBasicData.Columns.Add("错误讯息");

            DataRow drBasicData = dtBasicData.NewRow();
            // Version-2 layout: Chinese name 40 bytes, English name 100, sex 1, birth date 7, ID
            // number 10, category 1, at offsets 0, 40, 140, 141, 148 and 158. Padding inside a
            // field stays in the string.
            drBasicData["医事人员中文姓名"] = System.Text.Encoding.Default.GetString(abOut, 0, 40);
            drBasicData["医事人员英文姓名"] = System.Text.Encoding.Default.GetString(abOut, 40, 100);
            drBasicData["医事人员性别"] = System.Text.Encoding.Default.GetString(abOut, 140, 1);
            drBasicData["医事人员出生日期"] = System.Text.Encoding.Default.GetString(abOut, 141, 7);
            drBasicData["医事人员身份证号"] = System.Text.Encoding.Default.GetString(abOut, 148, 10);
            drBasicData["医事人员类别"] = System.Text.Encoding.Default.GetString(abOut, 158, 1);
            drBasicData["错误讯息"] = GetErrorMessage(iResult);

            dtBasicData.Rows.Add(drBasicData);

            return dtBasicData;
        }
        public static DataTable GetHca1BasicData()
        {
            byte[] abOut = new byte[1024];

            int iResult = HCA_GNFuncCall(HCA_F_GetBasicData, null, ref abOut[0], 0, 1024, 0, 0, 0);

            DataTable dtBasicData = new DataTable("HcaBasicData");
            dtBasicData.Columns.Add("医事人员中文姓名");
            dtBasicData.Columns.Add("医事人员英文姓名");
            dtBasicData.Columns.Add("医事人员性别");
            dtBasicData.Columns.Add("医事人员出生日期");
            dtBasicData.Columns.Add("医事人员身份证号");
            dtBasicData.Columns.Add("医事人员类别");
            dtBasicData.Columns.Add("错误讯息");

            DataRow drBasicData = dtBasicData.NewRow();
            // Version-1 layout: 12, 30, 1, 7, 11 and 1 bytes at offsets 0, 12, 42, 43, 50 and 61,
            // so the data ends at byte 62 of the 1024-byte buffer.
            drBasicData["医事人员中文姓名"] = System.Text.Encoding.Default.GetString(abOut, 0, 12);
            drBasicData["医事人员英文姓名"] = System.Text.Encoding.Default.GetString(abOut, 12, 30);
            drBasicData["医事人员性别"] =System.Text.Encoding.Default.GetString(abOut, 42, 1);
            drBasicData["医事人员出生日期"] = System.Text.Encoding.Default.GetString(abOut, 43, 7);
            drBasicData["医事人员身份证号"] = System.Text.Encoding.Default.GetString(abOut, 50, 11);
            drBasicData["医事人员类别"] =System.Text.Encoding.Default.GetString(abOut, 61, 1) ;
            drBasicData["错误讯息"] = GetErrorMessage(iResult);

            dtBasicData.Rows.Add(drBasicData);

            return dtBasicData;
        }
        /// <summary>
        /// 卡片pin码的验证
        /// </summary>
        /// <returns></returns>
        public static string ReadCardVerifyPIN()
        {
            byte abOut = 0;
            
   
            // No PIN bytes are supplied here (null input, P1 0), unlike InputVerifyPIN, which
            // passes the PIN text.
            int iResult = HCA_GNFuncCall(HCA_F_VerifyPIN, null, ref abOut, 0, 1, 0, 0, 0);

            if (iResult == 0)
            {
                return "成功";
            }
            else
            {
                return GetErrorMessage(iResult);
            }
        }
        /// <summary>
        /// 手动输入的验证
        /// </summary>
        /// <param name="PinCode"></param>
        /// <returns></returns>
        public static string InputVerifyPIN(string PinCode)
        {
            byte abOut = 0;
        
            // P1 is fixed at 6, so the PIN is sent as exactly 6 ASCII bytes after trimming. A
            // longer PIN is cut to 6; a shorter one is padded with spaces to 6.
            // A null PinCode throws before the call.
            int iResult = HCA_GNFuncCall(HCA_F_VerifyPIN, System.Text.Encoding.ASCII.GetBytes(PinCode.Trim().PadRight(6).ToCharArray()), ref abOut, 6, 0, 0, 0, 0);

            if (iResult == 0)
            {
                return "成功";
            }
            else
            {
                return GetErrorMessage(iResult);
            }
        }

        /// <summary>
        /// The PUK goes in through the output buffer and the new PIN through the input buffer, with
        /// lengths 8 and 6. Both are trimmed, padded with spaces to those lengths and ASCII-encoded.
        /// A null argument throws.
        /// </summary>
        public static string SetPIN(string NewPinCode,string PukCode)
        {
            
            // The PUK array doubles as the output buffer, so it must exist before the call, and it
            // is passed by its first element.
            byte[] abOut = System.Text.Encoding.ASCII.GetBytes(PukCode.Trim().PadRight(8).ToCharArray());

            int iResult = HCA_GNFuncCall(HCA_F_SetPIN,
                                         System.Text.Encoding.ASCII.GetBytes(NewPinCode.Trim().PadRight(6).ToCharArray()),
                                         ref  abOut[0], 6, 8, 0, 0, 0);

            if (iResult == 0)
            {
                return "成功";
            }
            else
            {
                return GetErrorMessage(iResult);
            }
        }
        /// <summary>
        /// 进行有证签名，取得签名值，并传回字符串。
        /// </summary>
        /// <param name="Text">讯息内容</param>
        /// <returns></returns>
        public static string SignMessageString(string Text)
        {
            // The text is signed in the ANSI code page (Big5 on the hospital's hosts), in which the
            // card text is read, so Chinese characters are signed as written.
            byte[] abOriginalData  = System.Text.Encoding.Default.GetBytes(Text);
            
            byte[] abOut = new byte[128];

            // P1 is the encoded message length; P2 announces the 128-byte signature buffer.
            int iResult = HCA_GNFuncCall(HCA_F_SignMessage, abOriginalData, ref abOut[0],
                                        abOriginalData.Length, 128, 0, 0, 0);

            if (iResult == 0)
            {
                // The signature is binary, so it is decoded as Latin-1: one character per byte, none
                // lost, and VerifySignMessage turns the string back into the exact signature.
                return System.Text.Encoding.GetEncoding(28591).GetString(abOut);
            }
            else
            {
                return GetErrorMessage(iResult);   
            }
        }
        /// <summary>
        /// 进行有证签名，取得签名值，并传回Byte[]形式
        /// </summary>
        /// <param name="Text">讯息内容</param>
        /// <returns></returns>
        public static byte[] SignMessageByte(string Text)
        {
            byte[] abOriginalData = System.Text.Encoding.Default.GetBytes(Text);

            byte[] abOut = new byte[128];

            int iResult = HCA_GNFuncCall(HCA_F_SignMessage, abOriginalData, ref abOut[0],
                                        abOriginalData.Length, 128, 0, 0, 0);

            if (iResult == 0)
            {
                // The whole 128-byte buffer is returned. On failure, the encoded error text is
                // returned instead, so callers can only tell the two apart by content or length.
                return abOut ;
            }
            else
            {
                return System.Text.Encoding.Default.GetBytes(GetErrorMessage(iResult));  
            }
        }



        public static string VerifySignMessage(string originalText,string SigText,string SigPath)
        {
            //加载数字凭证至缓冲中

            int loadSigLen = 0;

            // The whole certificate file is read; loadSigLen receives the byte count and is passed
            // as P1 below.
            byte[] loadSigData = ReadBinaryFile(SigPath, ref loadSigLen);

            byte abOut = 0;

            // 加载签署者的公钥凭证 

            int iResult = HCA_GNFuncCall(HCA_F_LoadCert, loadSigData, ref abOut, loadSigLen, 0, 0, 0, 0);

            // The signature check is attempted only once the certificate load returns 0; otherwise
            // the load error is reported.
            if (iResult == 0)
            {

                // The text is encoded with the same Encoding.Default as the signing methods, so a
                // machine with a different default encoding produces different bytes for non-ASCII
                // text.
                byte[] abOriginalData = System.Text.Encoding.Default.GetBytes(originalText);
                // SigText carries one character per signature byte (Latin-1), as SignMessageString
                // returns it. An empty SigText throws on abSignature[0].
                byte[] abSignature = System.Text.Encoding.GetEncoding(28591).GetBytes(SigText);

                // Verify Sign Value

                iResult = HCA_GNFuncCall(HCA_F_VerifySignMessage, abOriginalData, ref abSignature[0],
                                                  abOriginalData.Length, abSignature.Length, 0, 0, 0);
                if (iResult == 0)
                {
                    return "成功";
                }
                else
                {
                    return GetErrorMessage(iResult);
                }
            }
            else
            {
                return GetErrorMessage(iResult);
            }
        }

        /// <summary>
        /// 取卡片中CA凭证
        /// </summary>
        /// <param name="txtCertDir"></param>
        /// <returns></returns>
        public static string GetCACert(string txtCertDir)
        {
            // Selector P1 = 0 asks for the CA certificate; the other getters use P1 1, 2 and 3,
            // each writing its own file name.
            byte[] abOut = new byte[4096];

            int iCertBufLen = 4096;

            //取得医事机构卡中CA凭证
         
            int iResult = HCA_GNFuncCall(HCA_F_GetCert,null , ref abOut[0],0, iCertBufLen, 0, 0, 0);

            if (iResult == 0)
            {

                // File.Create in WriteBinaryFile replaces any existing file of this name.
                string szCaPath = txtCertDir + "\\CA.cer";

                //转为ANSI,X509(3)的Binary格式

                int iLenByteCount , i;

                // The certificate is DER. The low nibble of byte 1 is the count of length bytes
                // that follow, and they are big-endian. Example: 30 82 03 1A gives iLenByteCount = 2 and
                // length 0x031A = 794, so 794 + 2 + 2 = 798 bytes are written.
                iLenByteCount = abOut[1] & 0xf;
                iCertBufLen = 0;

                for (i = 0; i < iLenByteCount; i++)
                {
                    iCertBufLen = iCertBufLen << 8 | abOut[2 + i];
                }

                // Adds the tag byte, the length-prefix byte and the iLenByteCount length bytes, giving the
                // full encoded size.
                iCertBufLen += 2 + iLenByteCount;

                // Only the computed DER size is written, so the unused bytes past the certificate
                // in the 4096-byte buffer are not saved.
                WriteBinaryFile(szCaPath, abOut, iCertBufLen);

                return "GetCA成功";

                 
            }
            else
            {
                return "GetCA"+GetErrorMessage(iResult);
            }
                        
        }

        /// <summary>
        /// P1 = 1 selects this certificate; the buffer is 1500 bytes, but P2 announces 1434 (1024 +
        /// 410).
        /// </summary>
        public static string GetSigCert(string txtCertDir)
        {
            byte[] abOut = new byte[1500];
            // Get Card Certificate */
            int iCertBufLen = 1024 + 410;

            //取得医事机构未签章凭证
            int iResult = HCA_GNFuncCall(HCA_F_GetCert, null, ref abOut[0], 1, iCertBufLen, 0, 0, 0);


            if (iResult == 0)
            {

                string szSigPath = txtCertDir + "\\sig.cer";

                //转为ANSI,X509(3)的Binary格式

              
                int iLenByteCount ,  i ;

                // This uses the same DER length decoding as GetCACert: the low nibble of byte 1
                // counts the big-endian length bytes that follow.
                iLenByteCount = abOut[1] & 0xf;
                iCertBufLen = 0;

                for (i = 0; i < iLenByteCount; i++)
                {
                    iCertBufLen = iCertBufLen << 8 | abOut[2 + i];
                }

                iCertBufLen += 2 + iLenByteCount;
                WriteBinaryFile(szSigPath, abOut, iCertBufLen);

                return "Sig成功";


            }
            else
            {
                return "Sig"+GetErrorMessage(iResult);
            }
        }

        /// <summary>
        /// P1 = 2 and the output goes to enc.cer; otherwise this matches GetSigCert.
        /// </summary>
        public static string GetEncCert(string txtCertDir)
        {

            byte[] abOut = new byte[1500];
            //Get Card Certificate */
            int iCertBufLen = 1024 + 410;


            //取得医事机构未签章凭证
            int iResult = HCA_GNFuncCall(HCA_F_GetCert, null, ref abOut[0], 2, iCertBufLen, 0, 0, 0);

            if (iResult == 0)
            {
                 string szEncPath = txtCertDir + "\\enc.cer";
                //转为ANSI,X509(3)的Binary格式

                
                int iLenByteCount , i ;

                iLenByteCount = abOut[1] & 0xf;
                iCertBufLen = 0;

                for (i = 0; i < iLenByteCount; i++)
                {
                    iCertBufLen = iCertBufLen << 8 | abOut[2 + i];
                }

                iCertBufLen += 2 + iLenByteCount;
                WriteBinaryFile(szEncPath, abOut, iCertBufLen);

                return "Enc成功";
            }
            else
            {
                return "Enc"+GetErrorMessage(iResult);
            }
         }

        /// <summary>
        /// P1 = 3 and the output goes to GRCA.cer; otherwise this matches GetSigCert.
        /// </summary>
        public static  string GetGRCACert(string txtCertDir)
        {
            byte[] abOut = new byte[1500];
            // Get Card Certificate */
            int iCertBufLen = 1024 + 410;

            //取得医事机构卡中CA凭证

            int iResult = HCA_GNFuncCall(HCA_F_GetCert, null, ref abOut[0], 3, iCertBufLen, 0, 0, 0);

            if (iResult == 0)
            {
               string szGRCAPath = txtCertDir + "\\GRCA.cer";

               //转为ANSI,X509(3)的Binary格式


               int  iLenByteCount, i;

                iLenByteCount = abOut[1] & 0xf;
                iCertBufLen = 0;

                for (i = 0; i < iLenByteCount; i++)
                {
                    iCertBufLen = iCertBufLen << 8 | abOut[2 + i];
                }

                iCertBufLen += 2 + iLenByteCount;

                 WriteBinaryFile(szGRCAPath, abOut, iCertBufLen);

                return "GRCA成功";
            }
            else
            {
                return "GRCA" + GetErrorMessage(iResult);
            }
        }

        /// <summary>
        /// This loads a certificate file into the card library, as the first step of
        /// VerifySignMessage does, but stops after loading.
        /// </summary>
        public static string GetLoadCert(string SigPath)
        {
          
            byte abOut = 0;
            

            int loadSigLen = 0;

            byte[] loadSigData = ReadBinaryFile(SigPath, ref loadSigLen);

            // P1 carries the file length; no output data is expected, so a single byte serves as
            // the output pointer.
            int iResult = HCA_GNFuncCall(HCA_F_LoadCert, loadSigData, ref abOut, loadSigLen, 0, 0, 0, 0);

            if (iResult == 0)
            {
                return "成功";

            }
            else
            {
                return GetErrorMessage(iResult);
            }

        }
        

        /// <summary>
        /// This writes the first buflen bytes of buf to a new or truncated file at path.
        /// </summary>
        private static void WriteBinaryFile(string path, Byte[] buf, int buflen)
        {
            System.IO.FileStream fs = System.IO.File.Create(path);
            // Write bytes to a file  
            fs.Write(buf, 0, buflen);
            // Close the stream  
            fs.Close();
        }

        /// <summary>
        /// The file is read into an array sized to its length, and len is set to the count returned
        /// by a single Read call.
        /// </summary>
        private static byte[] ReadBinaryFile(string path, ref int len)
        {
            // Create an instance of the FileStream class.  
            System.IO.FileStream fs = System.IO.File.OpenRead(path);
            // Create a byte array to read the data from the file.  
            byte[] buf = new byte[fs.Length];
            len = fs.Read(buf, 0, buf.Length);
            // Close the stream.  
            fs.Close();
            return buf;
        }

        /// <summary>
        /// Native codes are translated into messages: -1 is a port-opening failure, 0 success, 1 a
        /// card with a password set, and codes run from 30001 to 30038 with 30008 and 30009 absent.
        /// </summary>
        protected static string GetErrorMessage(int iResult)
        {
            switch (iResult)
            {
                case -1:
                    return "开启COM 埠失败";

                case 0:
                    return "成功";

                case 1:
                    return "卡片有设定密码";

                case 30001:
                    return "该函式尚未支持";

                case 30002:
                    return "未支持医事人员卡私钥加密";

                case 30003:
                    return "不合法的COM port Handle";

                case 30004:
                    return "不合法的函式标识符";

                case 30005:
                    return "不合法的参数";

                case 30006:
                    return "权限已过期";

                case 30007:
                    return "卡片 PIN码未验证";

                case 30010:
                    return "取卡片 UUID码失败";

                case 30011:
                    return "未执行动作";

                case 30012:
                    return "登入卡片失败";

                case 30013:
                    return "取卡别失败";

                case 30014:
                    return "取卡片序号(卡号)失败";

                case 30015:
                    return "取卡片金(私)钥失败!";

                case 30016:
                    return "取卡片公钥失败!";

                case 30017:
                    return "取卡片基本数据失败!";

                case 30018:
                    return "取卡片信息失败!";

                case 30019:
                    return "自卡片取凭证失败!";

                case 30020:
                    return "签章失败!";

                case 30021:
                    return "验章失败!";

                case 30022:
                    return "验卡片 PIN码失败!";
                case 30023:
                    return "hash动作失败!";

                case 30024:
                    return "公钥加密失败!";

                case 30025:
                    return "金(私)钥解密失败!";

                case 30026:
                    return "重设HPC卡片状态失败!";

                case 30027:
                    return "重设卡片PIN码失败!";

                case 30028:
                    return "加载凭证至内存失败!";

                case 30029:
                    return "TS Query 失败!";

                case 30030:
                    return "TS Verify 失败!";

                case 30031:
                    return "AppAPI 1.72 initial 失败，请安装卡片阅读机!";
                case 30032:
                    return "AppAPI 1.72 initial 失败，请正确安装卡片阅读机并插入医事凭证之卡片!";
                case 30033:
                    return "Get Cert Attrib 失败";
                
                case 30034:
                    return "取得 TS info 失败";
                case 30035:
                    return "取得 Hash 失败";
                case 30036:
                    return "凭证验证失败";
                case 30037:
                    return "检查卡片是否插入";
                case 30038:
                    return "已登入";


            }
            // This is reached for any code without a case, such as 30008.
            return "找无此号";
        }
    }
}
