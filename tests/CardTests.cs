/*
 * Drives HealthCard and HealthSignaTure against a reader whose card is a folder named by the
 * CSHIS_CARD environment variable. Each test writes the files a call reads, makes the call, then
 * checks the returned table, string or bytes. It also checks, through the matching .in file, what
 * the call passed to the reader. A .rc file next to an entry point or function id sets the result
 * code the call sees, which is how the tests reach the failure messages. The constructor rebuilds
 * the folder for every test, so no card content carries over from one test to the next.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using BRARARIO.Common;
using Xunit;

namespace BRARARIO.Common.Tests
{
    // J19 HealthCard, J20 HealthSignaTure, through the card-reader stand-in (stubs/cshis.c): each test
    // puts a card image in the reader, a folder with one file per entry point or HCA function id.
    public class CardTests
    {
        /// <summary>
        /// One fixed folder under the test output directory, shared by every test of this class and
        /// wiped by the constructor before each one.
        /// </summary>
        private readonly string _card = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "card");

        /// <summary>
        /// Deletes and recreates the folder, then points CSHIS_CARD back at it. The last test moves
        /// the variable to another path, and this reset undoes that for any test run after it.
        /// </summary>
        public CardTests()
        {
            if (Directory.Exists(_card))
                Directory.Delete(_card, true);
            Directory.CreateDirectory(_card);
            Environment.SetEnvironmentVariable("CSHIS_CARD", _card);
        }

        /// <summary>
        /// Writes the fields back to back with no separators, so each field must already have the
        /// width the call reads it at. That is why the tests pad names and phone numbers with
        /// PadRight. Given reads with the same Encoding.Default, so text written and read keeps the
        /// same bytes.
        /// </summary>
        private void Card(string file, params string[] fields)
        {
            File.WriteAllText(Path.Combine(_card, file), string.Concat(fields), Encoding.Default);
        }

        /// <summary>
        /// Reads what a call handed to the reader, saved in the file's .in twin. The his entry
        /// points show their arguments joined by | and ending in a newline, while the HCA functions
        /// put each argument on its own line.
        /// </summary>
        private string Given(string file)
        {
            return File.ReadAllText(Path.Combine(_card, file + ".in"), Encoding.Default);
        }

        [Fact]
        public void BasicDataAndRegisterPreventAreReadAtTheirFieldOffsets()
        {
            // Eight fields of 12, 20, 10, 7, 1, 7, 1 and 14 characters, 72 in all; a wrong width
            // here would shift every field after it.
            Card("hisGetBasicData", "000012345678", "WANG DA MING".PadRight(20), "A123456789", "0750101", "M", "1100101", "N", "0912345678".PadRight(14));
            // Two records of 2 + 7 + 10 + 2 = 21 characters each.
            Card("hisGetRegisterPrevent", "01", "1120301", "3501200000", "A1", "02", "1120415", "3501200000", "B2");

            DataRow basic = HealthCard.GetBasicData().Rows[0];
            // Padding is kept in the returned values, and a ninth column carries the call's
            // message, the same string every successful call in these tests returns.
            Assert.Equal(new object[] { "000012345678", "WANG DA MING        ", "A123456789", "0750101", "M", "1100101", "N", "0912345678    ", "成功" }, basic.ItemArray);

            // Two records on the card give two rows, not the six the buffer holds.
            DataTable prevent = HealthCard.GetRegisterPrevent();
            Assert.Equal(2, prevent.Rows.Count);
            // The second row is built from characters 21 to 41, so records are read at consecutive
            // offsets.
            Assert.Equal(new object[] { "02", "1120415", "3501200000", "B2", "成功" }, prevent.Rows[1].ItemArray);
        }

        [Fact]
        public void SeqNumberReadsTheModuleIdRightAfterTheSignatureInBothForms()
        {
            // A 128-byte signature sits between the 10-character field and the 12-character module
            // id. The 256 form has a 256-byte signature and one more trailing flag, so the module
            // id starts at a different offset in each form.
            Card("hisGetSeqNumber", "1120301083000", "0012", "3501200000", new string('S', 128), "SAM000000001");
            Card("hisGetSeqNumber256", "1120301083000", "0013", "3501200000", new string('S', 256), "SAM000000002", "Y");

            DataRow seq = HealthCard.GetSeqNumber("01", "N").Rows[0];
            Assert.Equal("0012", seq["就医序号"]);
            Assert.Equal("SAM000000001", seq["安全模块"]);
            Assert.Equal("成功", seq["回传讯息"]);
            // The two arguments reach the reader joined by | and ending in a newline.
            Assert.Equal("01|N\n", Given("hisGetSeqNumber"));

            DataRow seq256 = HealthCard.GetSeqNumber256("01", "N", "1").Rows[0];
            Assert.Equal(new object[] { "0013", "SAM000000002", "Y" }, new[] { seq256["就医序号"], seq256["安全模块"], seq256["同日就诊"] });
        }

        [Fact]
        public void ReadPrescriptMainGivesTheAskedRangeAndNoMoreThanTheCardHolds()
        {
            // Each record is 61 characters: 13 for the time ending in n, 1 flag, a 12-character
            // code, 6 blanks, 18 for the usage, then 2 + 7 + 2. Records 1 to 3 differ only in n.
            Func<int, string> record = n => "112030108300" + n + "1" + ("A00" + n).PadRight(12) + "".PadRight(6) + "TID".PadRight(18) + "07" + "0000021" + "01";
            Card("hisReadPrescriptMain", record(1), record(2), record(3));

            // The range is 1-based and inclusive: (2, 3) gives records 2 and 3.
            DataTable range = HealthCard.ReadPrescriptMain(2, 3);
            Assert.Equal(new[] { "A002        ", "A003        " }, range.Rows.Cast<DataRow>().Select(r => (string)r["诊疗项目代号"]));
            Assert.Equal("TID".PadRight(18), range.Rows[0]["用法"]);

            // Asking for records 1 to 5 with three on the card gives three rows, not five.
            Assert.Equal(3, HealthCard.ReadPrescriptMain(1, 5).Rows.Count);
        }

        [Fact]
        public void WritePrescriptionHandsTheRecordToTheCardAndMapsItsResult()
        {
            // With no .rc file the call returns the success message, and its four arguments reach
            // the reader joined by |.
            Assert.Equal("成功", HealthCard.WritePrescription("20230301083000", "A123456789", "19860101", "A001 TID 07"));
            Assert.Equal("20230301083000|A123456789|19860101|A001 TID 07\n", Given("hisWritePrescription"));

            // Result code 5033 makes the call return a message string of its own instead of the
            // code.
            Card("hisWritePrescription.rc", "5033");
            Assert.Equal("「门诊处方笺」写入失败", HealthCard.WritePrescription("20230301083000", "A123456789", "19860101", "A001 TID 07"));
        }

        [Fact]
        public void HcaCardVersionAndBasicDataOfBothLayouts()
        {
            // Result code 1 from function 10217 is reported as this version string.
            Card("10217.rc", "1");
            Assert.Equal("HCA Version 1.0", HealthSignaTure.GetHcaCardVersion());

            // Layout 1 reads widths 12, 30, 1, 7, 11 and 1. Layout 2, below, reads the same file
            // 10101 with the first two fields widened to 40 and 100 and the fifth narrowed to 10.
            Card("10101", "LIN".PadRight(12), "LIN XIAO".PadRight(30), "F", "0650707", "B223456789 ", "3");
            Assert.Equal(new object[] { "LIN".PadRight(12), "LIN XIAO".PadRight(30), "F", "0650707", "B223456789 ", "3", "成功" }, HealthSignaTure.GetHca1BasicData().Rows[0].ItemArray);

            Card("10101", "LIN".PadRight(40), "LIN XIAO".PadRight(100), "F", "0650707", "B223456789", "4");
            DataRow v2 = HealthSignaTure.GetHca2BasicData().Rows[0];
            Assert.Equal(new object[] { "B223456789", "4" }, new[] { v2["医事人员身份证号"], v2["医事人员类别"] });
        }

        [Fact]
        public void HcaPinIsSentTrimmedAndAMessageIsSignedOnTheCard()
        {
            // The PIN is trimmed before it is sent, so 10105.in holds 123456 without the spaces.
            Assert.Equal("成功", HealthSignaTure.InputVerifyPIN(" 123456 "));
            Assert.Equal("123456\n", Given("10105"));
            // Result code 30022 maps to the PIN failure message.
            Card("10105.rc", "30022");
            Assert.Equal("验卡片 PIN码失败!", HealthSignaTure.InputVerifyPIN("654321"));

            // Bytes 1 to 128, so the returned signature can be compared byte for byte.
            byte[] signature = Enumerable.Range(0, 128).Select(i => (byte)(i + 1)).ToArray();
            File.WriteAllBytes(Path.Combine(_card, "10202"), signature);
            // The bytes of file 10202 come back unchanged, and the message text goes to the reader
            // as input.
            Assert.Equal(signature, HealthSignaTure.SignMessageByte("order 42"));
            Assert.Equal("order 42\n", Given("10202"));
        }

        [Fact]
        public void AShortPinOrPukIsSentAtTheLengthTheCardReads()
        {
            // A four-digit PIN goes out padded with spaces to 6 characters. In SetPIN the first
            // argument is padded to 6 and the second to 8.
            HealthSignaTure.InputVerifyPIN("1234");
            Assert.Equal("1234  \n", Given("10105"));

            HealthSignaTure.SetPIN("4321", "87654");
            Assert.Equal("4321  \n87654   \n", Given("10106"));
        }

        [Fact]
        public void AChineseMessageIsSignedAsWrittenAndItsSignatureStringVerifies()
        {
            // Even values 0 to 254, so the signature includes a zero byte and bytes above 127.
            byte[] signature = Enumerable.Range(0, 128).Select(i => (byte)(i * 2)).ToArray();
            File.WriteAllBytes(Path.Combine(_card, "10202"), signature);
            // VerifySignMessage is given this file by path.
            Card("sig.cer", "CERT");

            // SignMessageString returns the signature as a string, while the message reaches the
            // reader as written, Chinese characters included.
            string signed = HealthSignaTure.SignMessageString("王大明 A123456789");
            Assert.Equal("王大明 A123456789\n", Given("10202"));

            Assert.Equal("成功", HealthSignaTure.VerifySignMessage("王大明 A123456789", signed, Path.Combine(_card, "sig.cer")));
            // Verification hands function 10203 the message line, then the raw signature bytes,
            // then a newline. This shows the string returned by signing turns back into exactly
            // the 128 bytes that were signed.
            Assert.Equal(Encoding.Default.GetBytes("王大明 A123456789\n").Concat(signature).Concat(new[] { (byte)'\n' }),
                         File.ReadAllBytes(Path.Combine(_card, "10203.in")));
        }

        [Fact]
        public void WithNoCardInTheReaderCallsGiveTheNoCardMessage()
        {
            // A folder that does not exist reads as no card inserted. The his entry points and the
            // HCA functions report this with different messages.
            Environment.SetEnvironmentVariable("CSHIS_CARD", Path.Combine(_card, "none"));

            Assert.Equal("未置入健保IC卡", HealthCard.GetCardNo(1));
            Assert.Equal("检查卡片是否插入", HealthSignaTure.GetHcaCardVersion());
        }
    }
}
