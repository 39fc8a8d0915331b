/*
 * Covers the web-page helpers using System.Web controls built in memory. JavaScript registers
 * scripts on a Page, XmlControl saves a Panel's input controls to XML and restores them, Stylize
 * lays out fixed-width print text in pages, and OperateXmlUtil keeps per-user settings in XML
 * files. Pages are rendered through Render, and XmlControl tests build their panels with NewPanel
 * and read controls back by index. Settings tests run inside InSettingsFolder, so each starts from
 * an empty folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml;
using BRARARIO.Common;
using Xunit;

namespace BRARARIO.Common.Tests
{
    public class PageHelperTests
    {
        // Renders the page's startup scripts through a form, as the page itself would.
        private static string Render(Page page)
        {
            // Static client IDs keep rendered IDs as given. Startup scripts registered through
            // ClientScript are written out while a server form renders, so a form is added first.
            page.ClientIDMode = ClientIDMode.Static;
            page.Controls.Add(new HtmlForm { ID = "form1" });
            StringWriter writer = new StringWriter();
            page.RenderControl(new HtmlTextWriter(writer));
            return writer.ToString();
        }

        [Fact]
        public void JavaScriptRegistersEncodedScriptsOnAPage()
        {
            Page page = new Page();
            JavaScript.Message(page, "it's \"ok\"\n");
            JavaScript.Confirm(page, "刪除</script>?");
            JavaScript.MsgAndRedirect(page, "done", "a.aspx?x='1'");

            string html = Render(page);

            Assert.Contains("alert('it\\u0027s \\\"ok\\\"\\n');", html);
            Assert.Contains("confirm('刪除\\u003c/script\\u003e?');", html);
            // The alert comes before the redirect in one script.
            Assert.Contains("alert('done');location.href='a.aspx?x=\\u00271\\u0027';", html);
            // ShowEditDialog takes width, then height: 300 becomes dialogWidth and 200 becomes
            // dialogHeight.
            Assert.Equal("var result=window.showModalDialog('p.aspx?a=\\u0027b\\u0027','','dialogHeight: 200px;dialogWidth: 300px;"
                + "edge: Sunken; center: Yes; help: No; resizable: No; status: No;');", JavaScript.ShowEditDialog("p.aspx?a='b'", 300, 200));
        }

        [Fact]
        public void JavaScriptRunsTheSameScriptAgainOnEachCall()
        {
            Page page = new Page();
            JavaScript.Message(page, "twice");
            // ClientScriptManager keeps only the first script registered under a given type and
            // key, so two alerts appear only if each call registers under its own key.
            JavaScript.Message(page, "twice");

            string html = Render(page);

            // Splitting on the alert text yields one more piece than there are occurrences.
            Assert.Equal(2, html.Split(new[] { "alert('twice');" }, StringSplitOptions.None).Length - 1);
        }

        [Fact]
        public void XmlControlSavesAPanelAndRestoresItIntoAFreshOne()
        {
            Panel saved = NewPanel();
            ((TextBox)saved.Controls[0]).Text = "王小明";
            ((CheckBoxList)saved.Controls[1]).Items[0].Selected = true;
            ((CheckBoxList)saved.Controls[1]).Items[2].Selected = true;
            ((DropDownList)saved.Controls[2]).SelectedValue = "B";

            // Each child is written as an element named after its control type, with ID, Value and
            // Name. Name comes from the control's ToolTip.
            string xml = XmlControl.ControlToXml(saved);
            Panel restored = NewPanel();
            XmlControl.XmlToControl(restored, xml);

            Assert.Contains("<TextBox ID=\"Name\" Value=\"王小明\" Name=\"姓名\" />", xml);
            Assert.Equal("王小明", ((TextBox)restored.Controls[0]).Text);
            // The several selected items of a CheckBoxList are expected back, matched by value.
            Assert.Equal("1,3", string.Join(",", ((CheckBoxList)restored.Controls[1]).Items.Cast<ListItem>().Where(i => i.Selected).Select(i => i.Value)));
            Assert.Equal("B", ((DropDownList)restored.Controls[2]).SelectedValue);
        }

        [Fact]
        public void XmlControlRestoresASingleValueThroughSelectedValue()
        {
            Panel restored = NewPanel();
            RadioButtonList sex = new RadioButtonList { ID = "Sex" };
            sex.Items.Add("M");
            sex.Items.Add("F");
            restored.Controls.Add(sex);

            // A single Value on a list is applied as its selected value, and an empty Name
            // attribute is accepted.
            XmlControl.XmlToControl(restored, "<Panel><CheckBoxList ID=\"Tags\" Value=\"2\" Name=\"\" /><RadioButtonList ID=\"Sex\" Value=\"F\" Name=\"F\" /></Panel>");

            Assert.Equal("2", ((CheckBoxList)restored.Controls[1]).SelectedValue);
            Assert.Equal("F", sex.SelectedValue);
        }

        [Fact]
        public void XmlControlSavesAndRestoresListsWithNothingSelected()
        {
            Panel saved = NewPanel();
            saved.Controls.Add(NewSexList());

            string xml = XmlControl.ControlToXml(saved);
            Panel restored = NewPanel();
            ((CheckBoxList)restored.Controls[1]).Items[0].Selected = true;
            RadioButtonList sex = NewSexList();
            sex.SelectedValue = "M";
            restored.Controls.Add(sex);
            // Restoring an empty Value must clear the selections made beforehand, not leave them.
            XmlControl.XmlToControl(restored, xml);

            Assert.Contains("<RadioButtonList ID=\"Sex\" Value=\"\" Name=\"\" />", xml);
            Assert.Equal(-1, ((CheckBoxList)restored.Controls[1]).SelectedIndex);
            Assert.Equal(-1, sex.SelectedIndex);
        }

        [Fact]
        public void XmlControlRestoresAControlWhoseIdHasAnUnderscore()
        {
            Panel saved = new Panel();
            saved.Controls.Add(new TextBox { ID = "txt_Bed", ToolTip = "床號", Text = "A-101" });

            string xml = XmlControl.ControlToXml(saved);
            Panel restored = new Panel();
            // Controls are matched by ID, and the underscore in the ID must not break the match.
            restored.Controls.Add(new TextBox { ID = "txt_Bed" });
            XmlControl.XmlToControl(restored, xml);

            Assert.Contains("<TextBox ID=\"txt_Bed\" Value=\"A-101\" Name=\"床號\" />", xml);
            Assert.Equal("A-101", ((TextBox)restored.Controls[0]).Text);
        }

        [Fact]
        public void XmlControlRestoresThePanelsOfTwoRequestsAtOnce()
        {
            // Two long-running tasks restore different names 500 times each. State shared between
            // XmlToControl calls would let one task read the other's name.
            Task[] requests = new[] { "王小明", "陳大文" }.Select(name => Task.Factory.StartNew(() =>
            {
                string xml = "<Panel><TextBox ID=\"Name\" Value=\"" + name + "\" Name=\"姓名\" /></Panel>";
                for (int i = 0; i < 500; i++)
                {
                    Panel restored = NewPanel();
                    XmlControl.XmlToControl(restored, xml);
                    Assert.Equal(name, ((TextBox)restored.Controls[0]).Text);
                }
            }, TaskCreationOptions.LongRunning)).ToArray();

            // WaitAll rethrows a failed assertion from either task inside an AggregateException.
            Task.WaitAll(requests);
        }

        private static RadioButtonList NewSexList()
        {
            RadioButtonList sex = new RadioButtonList { ID = "Sex" };
            sex.Items.Add("M");
            sex.Items.Add("F");
            return sex;
        }

        private static Panel NewPanel()
        {
            // Tests read these by index: 0 is the Name TextBox, 1 the Tags CheckBoxList with items
            // 1 to 3, and 2 the Ward DropDownList with A and B.
            Panel panel = new Panel();
            panel.Controls.Add(new TextBox { ID = "Name", ToolTip = "姓名" });
            CheckBoxList tags = new CheckBoxList { ID = "Tags" };
            tags.Items.Add("1");
            tags.Items.Add("2");
            tags.Items.Add("3");
            panel.Controls.Add(tags);
            DropDownList ward = new DropDownList { ID = "Ward" };
            ward.Items.Add("A");
            ward.Items.Add("B");
            panel.Controls.Add(ward);
            return panel;
        }

        [Fact]
        public void StylizeLaysOutColumnsWrapsLongTextAndRepeatsTheHeaderEachPage()
        {
            // Width 20 and three lines per page, the header line included.
            Stylize page = new Stylize(20) { PageLength = 3 };
            page.PrintHeader(1, "病歷號");
            page.PrintCol(1, "A1");
            page.Col(5, "B1");
            // From column 3 the first line takes 17 characters, up to column 19. The rest wraps to
            // the next line at the same column.
            page.PrintTxt(3, "abcdefghijklmnopqrstuvwxy");
            page.PrintCol(1, "A2");
            page.PrintCol(1, "A3");
            page.PrintCol(1, "A4");
            page.SetPageHeader();

            // Page one is header, the A1/B1 line and the first text line. Page two starts with the
            // header again, then the wrapped rest and A2. Page three is header, A3, A4. Columns
            // are 1-based, so B1 at column 5 leaves two spaces after A1. Pages are not split by
            // form feeds; a single \f ends the text.
            Assert.Equal("病歷號\r\nA1  B1\r\n  abcdefghijklmnopq\r\n病歷號\r\n  rstuvwxy\r\nA2\r\n病歷號\r\nA3\r\nA4\r\n\f\r\n", page.Text);
        }

        [Fact]
        public void StylizePrintTxtKeepsALineOfFullWidthAndDropsEmptyLines()
        {
            Stylize page = new Stylize(10);
            // Nine characters fill columns 1 to 9 of a width-10 line without wrapping, and the
            // empty line between the parts is dropped.
            page.PrintTxt(1, "123456789\r\n\r\nab");

            Assert.Equal("123456789\r\nab\r\n\f\r\n", page.Text);
        }

        [Fact]
        public void StylizePrintTxtWrapsAChineseRemarkWithinTheColumnInBig5Widths()
        {
            Stylize page = new Stylize(10);
            page.PrintTxt(2, "病人a姓名王小明");

            // Chinese characters count two Big5 bytes each. 病人a姓 takes columns 2 to 8, so 名 would
            // pass column 9 and moves to the next line.
            Assert.Equal(" 病人a姓\r\n 名王小明\r\n\f\r\n", page.Text);
        }

        [Fact]
        public void StylizePrintTxtPutsEachChineseCharacterOfAOneColumnFieldOnItsOwnLine()
        {
            Stylize page = new Stylize(10);
            // Only column 9 is left, narrower than one Chinese character. The thread and the
            // ten-second Join turn a PrintTxt that never returns into a failed assertion instead
            // of a hung run.
            Thread print = new Thread(() => page.PrintTxt(9, "病人"));
            print.Start();
            bool ended = print.Join(10000);
            if (!ended)
                print.Abort();

            Assert.True(ended);
            // Each character is expected alone on its own line at column 9, not dropped.
            Assert.Equal("        病\r\n        人\r\n\f\r\n", page.Text);
        }

        [Fact]
        public void StylizeGivesTheSameTextOnEachReadAndTakesMissingOrLongHeaders()
        {
            Stylize page = new Stylize(10) { PageLength = 3 };
            page.PrintCol(1, "A1");
            page.PrintCol(1, "A2");
            // Without PrintHeader, SetPageHeader adds no header line.
            page.SetPageHeader();

            Assert.Equal("A1\r\nA2\r\n\f\r\n", page.Text);
            // A second read must give the same text, so reading Text does not append another \f.
            Assert.Equal("A1\r\nA2\r\n\f\r\n", page.Text);
            page.PrintHeader(6, "病歷號碼姓名");
            // A header given later is printed at the current line from column 6 and cut to its
            // first five characters.
            Assert.Equal("A1\r\nA2\r\n     病歷號碼姓\r\n\f\r\n", page.Text);
        }

        [Fact]
        public void OperateXmlUtilKeepsPerUserSettingsInItsFile()
        {
            InSettingsFolder(() =>
            {
                // Site 01 of Stock maps to one file. Employee A01's node is saved as EmpA01.
                string path = OperateXmlUtil.GetConfigPath("Stock", "01");
                XmlNode printer = OperateXmlUtil.GetChildNode(path, OperateXmlUtil.GetSiteNode("Stock", "01", "A01"), "Printer");
                // Each setter returns true on success. Reading GetRootNode afterwards shows the
                // file holds the changes.
                Assert.True(OperateXmlUtil.SetNodeValue(path, printer, "LPT1"));
                Assert.True(OperateXmlUtil.InsertNodeAttribute(path, printer, "Copies", "2"));

                Assert.Equal("<EmpA01><Printer Copies=\"2\">LPT1</Printer></EmpA01>", OperateXmlUtil.GetRootNode(path).InnerXml);
            });
        }

        [Fact]
        public void OperateXmlUtilUpdatesAnExistingChildAndRejectsANonElement()
        {
            InSettingsFolder(() =>
            {
                string path = OperateXmlUtil.GetConfigPath("Stock", "02");
                XmlNode site = OperateXmlUtil.GetSiteNode("Stock", "02", "B02");
                Assert.True(OperateXmlUtil.InsertNode(path, site, "Zone", "1"));
                // A second InsertNode with the same name updates the existing child, so only Zone
                // 2 remains.
                Assert.True(OperateXmlUtil.InsertNode(path, site, "Zone", "2"));
                // Zone's FirstChild is its text node, not an element, so adding an attribute is
                // refused with false.
                Assert.False(OperateXmlUtil.InsertNodeAttribute(path, site.SelectSingleNode("Zone").FirstChild, "x", "y"));

                Assert.Equal("<EmpB02><Zone>2</Zone></EmpB02>", OperateXmlUtil.GetRootNode(path).InnerXml);
            });
        }

        [Fact]
        public void OperateXmlUtilKeepsTwoUsersSettingsInOneSiteFile()
        {
            InSettingsFolder(() =>
            {
                string path = OperateXmlUtil.GetConfigPath("Stock", "01");
                // Two employees of the same site end up as sibling elements in one file.
                Assert.True(OperateXmlUtil.InsertNode(path, OperateXmlUtil.GetSiteNode("Stock", "01", "A01"), "Printer", "LPT1"));
                Assert.True(OperateXmlUtil.InsertNode(path, OperateXmlUtil.GetSiteNode("Stock", "01", "B02"), "Printer", "LPT2"));

                Assert.Equal("<EmpA01><Printer>LPT1</Printer></EmpA01><EmpB02><Printer>LPT2</Printer></EmpB02>", OperateXmlUtil.GetRootNode(path).InnerXml);
            });
        }

        [Fact]
        public void OperateXmlUtilSavesChangesToNodesFetchedBeforeAnotherSiteWasRead()
        {
            InSettingsFolder(() =>
            {
                string path = OperateXmlUtil.GetConfigPath("Stock", "01");
                XmlNode site = OperateXmlUtil.GetSiteNode("Stock", "01", "A01");
                XmlNode printer = OperateXmlUtil.GetChildNode(path, site, "Printer");
                // Reading a site of another module in between must not detach the Stock nodes
                // fetched earlier from the file they save to.
                Assert.NotNull(OperateXmlUtil.GetSiteNode("Drug", "01", "A01"));

                Assert.True(OperateXmlUtil.SetNodeValue(path, printer, "LPT1"));
                Assert.True(OperateXmlUtil.InsertNodeAttribute(path, printer, "Copies", "2"));
                Assert.True(OperateXmlUtil.InsertNode(path, site, "Zone", "1"));

                Assert.Equal("<EmpA01><Printer Copies=\"2\">LPT1</Printer><Zone>1</Zone></EmpA01>", OperateXmlUtil.GetRootNode(path).InnerXml);
            });
        }

        // The settings files live under REC in the current directory; use a fresh one for each test.
        private static void InSettingsFolder(Action test)
        {
            // The current directory is process-wide, so it is restored in finally even when the
            // test fails.
            string previous = Directory.GetCurrentDirectory();
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "settings");
            // Deleting the folder left by an earlier test gives each test an empty settings tree.
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            Directory.CreateDirectory(folder);
            Directory.SetCurrentDirectory(folder);
            try
            {
                test();
            }
            finally
            {
                Directory.SetCurrentDirectory(previous);
            }
        }
    }
}
