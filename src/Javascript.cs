/*
 * Builds JavaScript snippets for Web Forms pages and registers them as startup scripts through
 * Script. Script targets an UpdatePanel named upTitle when one is found, so the code also runs
 * after partial postbacks. Most dialog helpers open a modal dialog and decode its returned string,
 * turning the marker _' into a double quote and _ln into a newline. They then write the result
 * into an element found by id. Text placed inside single-quoted literals is first escaped with
 * JavaScriptStringEncode. smallWin, Interlocution and WinFill instead paste their arguments as raw
 * expressions. The three methods returning string hand the script to the caller instead of
 * registering it.
 */
namespace BRARARIO.Common
{
    using System;
    using System.Text;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public class JavaScript
    {
        /// <summary>
        /// Shows a browser alert. The text is escaped so that quotes and line breaks in it cannot
        /// end the single-quoted literal early.
        /// </summary>
        public static void Message(Page Page, string Message)
        {
            Message = HttpUtility.JavaScriptStringEncode(Message);
            Script(Page, "alert('" + Message + "');");
        }

        /// <summary>
        /// Calls the client function addr, which the page itself must define before startup scripts
        /// run.
        /// </summary>
        public static void SetHiddenField(Page Page)
        {
            Script(Page, "addr()");
        }

        /// <summary>
        /// Width and Height are pasted in unquoted. For example, "400" and "300" give
        /// smallWin(400,300). Any other text must already be valid JavaScript, and smallWin must
        /// exist on the page.
        /// </summary>
        public static void smallWin(Page Page, string Width, string Height)
        {
            StringBuilder JS = new StringBuilder();
            JS.Append("smallWin(");
            JS.Append(Width);
            JS.Append(",");
            JS.Append(Height);
            JS.Append(")");
            Script(Page, JS.ToString());
        }

        /// <summary>
        /// All three arguments are raw expressions, so string values need their own quotes. For
        /// example, Question "'Save?'" with Yes "f1" and No "f2" gives
        /// interlocution('Save?',f1,f2).
        /// </summary>
        public static void Interlocution(Page Page, string Question, string Yes, string No)
        {
            StringBuilder JS = new StringBuilder();
            JS.Append("interlocution(");
            JS.Append(Question);
            JS.Append(",");
            JS.Append(Yes);
            JS.Append(",");
            JS.Append(No);
            JS.Append(")");
            Script(Page, JS.ToString());
        }

        /// <summary>
        /// Shows a confirm box with the escaped question.
        /// </summary>
        public static void Confirm(Page Page, string Question)
        {
            Question = HttpUtility.JavaScriptStringEncode(Question);
            Script(Page, "confirm('" + Question + "');");
        }

        /// <summary>
        /// Writes the user's answer into the value of the element with id ClientId. The id is
        /// escaped as well, because it sits inside a quoted literal.
        /// </summary>
        public static void Prompt(Page Page, string Question, string ClientId)
        {
            Question = HttpUtility.JavaScriptStringEncode(Question);
            ClientId = HttpUtility.JavaScriptStringEncode(ClientId);
            StringBuilder JS = new StringBuilder();
            JS.Append("document.getElementById('");
            JS.Append(ClientId);
            JS.Append("').value=prompt('");
            JS.Append(Question);
            JS.Append("');");
            Script(Page, JS.ToString());
        }

        /// <summary>
        /// Opens a new browser window with fixed features: no menu bar, not resizable, scrollbars
        /// on. For example, URL "a.aspx" with 400 and 300 gives
        /// window.open('a.aspx','_blank','width=400,height=300,...').
        /// </summary>
        public static void OpneNewWindow(Page Page, string URL, int Width, int Height)
        {
            URL = HttpUtility.JavaScriptStringEncode(URL);
            string Function = string.Format("window.open('{0}','_blank','width={1},height={2},menubar=no,toolbar=yes,location=no,directories=no,status=no,history=no,resizable=0,scrollbars=1');", URL, Width.ToString(), Height.ToString());
            Script(Page, Function);
        }

        /// <summary>
        /// Same call as OpneNewWindow, except the feature string turns on the menu bar and allows
        /// resizing.
        /// </summary>
        public static void OpneNewWindowWithMenuBar(Page Page, string URL, int Width, int Height)
        {
            URL = HttpUtility.JavaScriptStringEncode(URL);
            string Function = string.Format("window.open('{0}','_blank','width={1},height={2},menubar=yes,toolbar=yes,location=no,directories=no,status=no,history=no,resizable=1,scrollbars=1');", URL, Width.ToString(), Height.ToString());
            Script(Page, Function);
        }

        /// <summary>
        /// The dialog size comes from the int arguments. Width 400 and Height 300 give
        /// "dialogHeight: 300px;dialogWidth: 400px;". The dialog's return value is not read.
        /// </summary>
        public static void ShowModalDialog(Page Page, string URL, int Width, int Height)
        {
            URL = HttpUtility.JavaScriptStringEncode(URL);
            StringBuilder JS = new StringBuilder();
            JS.AppendFormat("window.showModalDialog('{0}','','", URL);
            JS.AppendFormat("dialogHeight: {0}px;", Height);
            JS.AppendFormat("dialogWidth: {0}px;", Width);
            // The feature text has no format braces, so AppendFormat with an empty argument array
            // appends it unchanged.
            JS.AppendFormat("edge: Sunken; center: Yes; help: No; resizable: No; status: No;');", new object[0]);
            Script(Page, JS.ToString());
        }

        /// <summary>
        /// URL, Width and Height are raw expressions, like in smallWin. A URL therefore has to be
        /// passed with its own quotes.
        /// </summary>
        public static void WinFill(Page Page, string URL, string Width, string Height)
        {
            StringBuilder JS = new StringBuilder();
            JS.Append("WinFill(");
            JS.Append(URL);
            JS.Append(",");
            JS.Append(Width);
            JS.Append(",");
            JS.Append(Height);
            JS.Append(")");
            Script(Page, JS.ToString());
        }

        /// <summary>
        /// Registers window.close(), closing the current browser window when the startup script
        /// runs.
        /// </summary>
        public static void WinClose(Page Page)
        {
            StringBuilder JS = new StringBuilder();
            JS.Append("window.close(");
            JS.Append(");");
            Script(Page, JS.ToString());
        }

        /// <summary>
        /// Every helper that takes a Page registers its script here. When a panel is found,
        /// ScriptManager registers the script against it so partial postbacks of that panel run it
        /// too. Otherwise ClientScript registers it for a full page load. The final true wraps the
        /// code in script tags.
        /// </summary>
        public static void Script(Page Page, string Function)
        {
            UpdatePanel panel = null;
            try
            {
                // A page without a master makes Page.Master null, and a control of another type
                // fails the cast. In both cases the exception is caught and the page itself is
                // searched. A master that has no upTitle returns null without throwing, so the
                // page is then never searched.
                panel = (UpdatePanel)Page.Master.FindControl("upTitle");
            }
            catch
            {
                // If this lookup also fails, panel stays null and the page-level registration
                // below is used.
                try
                {
                    panel = (UpdatePanel)Page.FindControl("upTitle");
                }
                catch
                {
                }
            }
            // A fresh key on every call keeps repeated calls with identical script from being
            // treated as duplicates and dropped.
            string key = Guid.NewGuid().ToString();
            if (panel == null)
            {
                Page.ClientScript.RegisterStartupScript(Page.GetType(), key, Function, true);
            }
            else
            {
                ScriptManager.RegisterStartupScript(panel, Page.GetType(), key, Function, true);
            }
        }

        /// <summary>
        /// Sets focus to the element with the escaped id. If no element has that id, getElementById
        /// returns null and the script fails in the browser.
        /// </summary>
        public static void FocusControl(Page Page, string ControlID)
        {
            ControlID = HttpUtility.JavaScriptStringEncode(ControlID);
            string script = string.Format("document.getElementById('{0}').focus();", ControlID);
            Script(Page, script);
        }

        /// <summary>
        /// Opens a fixed 600 by 500 dialog and appends its decoded result to the current value of
        /// the target element. A null result, such as a dialog closed without a return value,
        /// leaves the element unchanged.
        /// </summary>
        public static void ShowPhraseDialog(Page Page, string ResultId, string URL)
        {
            ResultId = HttpUtility.JavaScriptStringEncode(ResultId);
            URL = HttpUtility.JavaScriptStringEncode(URL);
            StringBuilder JS = new StringBuilder();
            JS.AppendFormat("var result=window.showModalDialog('{0}','','", URL);
            JS.Append("dialogHeight: 500px;");
            JS.Append("dialogWidth: 600px;");
            JS.AppendFormat("edge: Sunken; center: Yes; help: No; resizable: No; status: No;');", new object[0]);
            JS.AppendFormat("var obj = document.getElementById('{0}');", ResultId);
            JS.Append("if(result!=null)");
            JS.Append("{");
            JS.Append("do");
            JS.Append("{");
            // String replace in JavaScript swaps only the first match, so the loop repeats until
            // search finds no marker left. For example, "a_'b_lnc" becomes a"b, a newline, then c
            // in one pass, and the next check breaks out. search treats its argument as a pattern,
            // and neither marker contains special characters.
            JS.Append("result=result.replace(\"_'\",'\"');");
            JS.Append("result=result.replace(\"_ln\",\"\\n\");");
            JS.Append("if(result.search(\"_'\")<0 && result.search(\"_ln\")<0)");
            JS.Append("{");
            JS.Append("break;");
            JS.Append("}");
            JS.Append("}");
            JS.Append("while(true)");
            JS.Append("obj.value=obj.value + result;");
            JS.Append("}");
            Script(Page, JS.ToString());
        }

        /// <summary>
        /// Splits the decoded dialog result on _&amp; and fills four elements in order. SubId,
        /// ObjId, AssId and ReqId are element ids, and each is escaped.
        /// </summary>
        public static void ShowSoapTempDialog(Page Page, string SubId, string ObjId, string AssId, string ReqId, string URL)
        {
            SubId = HttpUtility.JavaScriptStringEncode(SubId);
            ObjId = HttpUtility.JavaScriptStringEncode(ObjId);
            AssId = HttpUtility.JavaScriptStringEncode(AssId);
            ReqId = HttpUtility.JavaScriptStringEncode(ReqId);
            URL = HttpUtility.JavaScriptStringEncode(URL);
            StringBuilder JS = new StringBuilder();
            JS.AppendFormat("var result=window.showModalDialog('{0}','','", URL);
            JS.Append("dialogHeight: 500px;");
            JS.Append("dialogWidth: 600px;");
            JS.AppendFormat("edge: Sunken; center: Yes; help: No; resizable: No; status: No;');", new object[0]);
            JS.AppendFormat("var SubId = document.getElementById('{0}');", SubId);
            JS.AppendFormat("var ObjId = document.getElementById('{0}');", ObjId);
            JS.AppendFormat("var AssId = document.getElementById('{0}');", AssId);
            JS.AppendFormat("var ReqId = document.getElementById('{0}');", ReqId);
            JS.Append("if(result!=null)");
            JS.Append("{");
            JS.Append("do");
            JS.Append("{");
            JS.Append("result=result.replace(\"_'\",'\"');");
            JS.Append("result=result.replace(\"_ln\",\"\\n\");");
            JS.Append("if(result.search(\"_'\")<0 && result.search(\"_ln\")<0)");
            JS.Append("{");
            JS.Append("break;");
            JS.Append("}");
            JS.Append("}");
            JS.Append("while(true);");
            JS.Append("var results;");
            // "1_&2_&3_&4" yields four parts. Fewer parts leave later results undefined, which is
            // then assigned to the remaining elements.
            JS.Append("results=result.split('_&');");
            JS.Append("SubId.value=results[0];");
            JS.Append("ObjId.value=results[1];");
            JS.Append("AssId.value=results[2];");
            JS.Append("ReqId.value=results[3];");
            JS.Append("}");
            Script(Page, JS.ToString());
        }

        /// <summary>
        /// Same fixed 600 by 500 dialog as ShowPhraseDialog, but the decoded result replaces the
        /// element's value instead of being appended.
        /// </summary>
        public static void ShowReportTempDialog(Page Page, string ResultId, string URL)
        {
            ResultId = HttpUtility.JavaScriptStringEncode(ResultId);
            URL = HttpUtility.JavaScriptStringEncode(URL);
            StringBuilder JS = new StringBuilder();
            JS.AppendFormat("var result=window.showModalDialog('{0}','','", URL);
            JS.Append("dialogHeight: 500px;");
            JS.Append("dialogWidth: 600px;");
            JS.AppendFormat("edge: Sunken; center: Yes; help: No; resizable: No; status: No;');", new object[0]);
            JS.AppendFormat("var obj = document.getElementById('{0}');", ResultId);
            JS.Append("if(result!=null)");
            JS.Append("{");
            JS.Append("do");
            JS.Append("{");
            JS.Append("result=result.replace(\"_'\",'\"');");
            JS.Append("result=result.replace(\"_ln\",\"\\n\");");
            JS.Append("if(result.search(\"_'\")<0 && result.search(\"_ln\")<0)");
            JS.Append("{");
            JS.Append("break;");
            JS.Append("}");
            JS.Append("}");
            JS.Append("while(true)");
            JS.Append("obj.value=result;");
            JS.Append("}");
            Script(Page, JS.ToString());
        }

        /// <summary>
        /// Opens a small fixed-size calendar dialog and writes a non-null result into the element.
        /// The element is focused whether or not a value came back.
        /// </summary>
        public static void ShowCalendarDialog(Page Page, string ResultId, string URL)
        {
            ResultId = HttpUtility.JavaScriptStringEncode(ResultId);
            URL = HttpUtility.JavaScriptStringEncode(URL);
            StringBuilder JS = new StringBuilder();
            JS.AppendFormat("var srcFile = '{0}';", URL);
            JS.AppendFormat("var winFeatures = 'dialogHeight:248px; dialogWidth:245px;help:no;status:no';", new object[0]);
            JS.AppendFormat("var obj = document.getElementById('{0}');", ResultId);
            // The target element is passed as the dialog arguments, so the dialog page can read
            // it, for example its current value.
            JS.AppendFormat("var result=window.showModalDialog(srcFile, obj, winFeatures);", new object[0]);
            JS.AppendFormat("if(result!=null) obj.value=result;", new object[0]);
            JS.AppendFormat("obj.focus();", new object[0]);
            Script(Page, JS.ToString());
        }

        /// <summary>
        /// Defines a global GetSelectText function that copies the selected text into the element.
        /// It uses document.selection, so where that object is missing the function does nothing.
        /// </summary>
        public static void RegisterGetSelectText(Page Page, string ResultId)
        {
            ResultId = HttpUtility.JavaScriptStringEncode(ResultId);
            StringBuilder JS = new StringBuilder();
            JS.Append("function GetSelectText()");
            JS.Append("{");
            JS.AppendFormat("var obj = document.getElementById('{0}');", ResultId);
            JS.Append("      if ( document.selection )");
            JS.Append("      {");
            JS.Append("         obj.value = document.selection.createRange().text;");
            JS.Append("      }");
            JS.Append("}");
            Script(Page, JS.ToString());
        }

        /// <summary>
        /// Returns, without registering, a script meant to run inside a client event handler,
        /// because it reads the global event object. The dialog is 300 by 120.
        /// </summary>
        public static string ShowTempNameDialog(string ResultId, string URL)
        {
            ResultId = HttpUtility.JavaScriptStringEncode(ResultId);
            URL = HttpUtility.JavaScriptStringEncode(URL);
            StringBuilder JS = new StringBuilder();
            JS.AppendFormat("var result=window.showModalDialog('{0}','','", URL);
            JS.Append("dialogHeight: 120px;");
            JS.Append("dialogWidth: 300px;");
            JS.AppendFormat("edge: Sunken; center: Yes; help: No; resizable: No; status: No;');", new object[0]);
            JS.AppendFormat("var obj = document.getElementById('{0}');", ResultId);
            JS.Append("if(result!=null)");
            JS.Append("{");
            JS.Append("do");
            JS.Append("{");
            JS.Append("result=result.replace(\"_'\",'\"');");
            JS.Append("result=result.replace(\"_ln\",\"\\n\");");
            JS.Append("if(result.search(\"_'\")<0 && result.search(\"_ln\")<0)");
            JS.Append("{");
            JS.Append("break;");
            JS.Append("}");
            JS.Append("}");
            JS.Append("while(true)");
            JS.Append("obj.value=result;");
            // Setting event.returnValue to false cancels the event's default action. This happens
            // when the result decodes to an empty string, and in the else branch when the dialog
            // returns null.
            JS.Append("if(result=='') ");
            JS.Append("{event.returnValue=false;} ");
            JS.Append("}else");
            JS.Append("{event.returnValue=false; }");
            return JS.ToString();
        }

        /// <summary>
        /// Sized variant of ShowPhraseDialog: the decoded result is appended to the element's
        /// existing value.
        /// </summary>
        public static void ShowReturnValueDialog(Page Page, string ResultId, string URL, int Width, int Height)
        {
            ResultId = HttpUtility.JavaScriptStringEncode(ResultId);
            URL = HttpUtility.JavaScriptStringEncode(URL);
            StringBuilder JS = new StringBuilder();
            JS.AppendFormat("var result=window.showModalDialog('{0}','','", URL);
            JS.AppendFormat("dialogHeight: {0}px;", Height);
            JS.AppendFormat("dialogWidth: {0}px;", Width);
            JS.AppendFormat("edge: Sunken; center: Yes; help: No; resizable: No; status: No;');", new object[0]);
            JS.AppendFormat("var obj = document.getElementById('{0}');", ResultId);
            JS.Append("if(result!=null)");
            JS.Append("{");
            JS.Append("do");
            JS.Append("{");
            JS.Append("result=result.replace(\"_'\",'\"');");
            JS.Append("result=result.replace(\"_ln\",\"\\n\");");
            JS.Append("if(result.search(\"_'\")<0 && result.search(\"_ln\")<0)");
            JS.Append("{");
            JS.Append("break;");
            JS.Append("}");
            JS.Append("}");
            JS.Append("while(true)");
            JS.Append("obj.value = obj.value + result;}");
            Script(Page, JS.ToString());
        }

        /// <summary>
        /// Identical to the Page overload of ShowReturnValueDialog, except that the decoded result
        /// overwrites the element's value.
        /// </summary>
        public static void ShowReturnValueDialog2(Page Page, string ResultId, string URL, int Width, int Height)
        {
            ResultId = HttpUtility.JavaScriptStringEncode(ResultId);
            URL = HttpUtility.JavaScriptStringEncode(URL);
            StringBuilder JS = new StringBuilder();
            JS.AppendFormat("var result=window.showModalDialog('{0}','','", URL);
            JS.AppendFormat("dialogHeight: {0}px;", Height);
            JS.AppendFormat("dialogWidth: {0}px;", Width);
            JS.AppendFormat("edge: Sunken; center: Yes; help: No; resizable: No; status: No;');", new object[0]);
            JS.AppendFormat("var obj = document.getElementById('{0}');", ResultId);
            JS.Append("if(result!=null)");
            JS.Append("{");
            JS.Append("do");
            JS.Append("{");
            JS.Append("result=result.replace(\"_'\",'\"');");
            JS.Append("result=result.replace(\"_ln\",\"\\n\");");
            JS.Append("if(result.search(\"_'\")<0 && result.search(\"_ln\")<0)");
            JS.Append("{");
            JS.Append("break;");
            JS.Append("}");
            JS.Append("}");
            JS.Append("while(true)");
            JS.Append("obj.value = result;}");
            Script(Page, JS.ToString());
        }

        /// <summary>
        /// Splits the decoded result on _&amp; and writes the first two parts into the elements
        /// with ids Param1 and Param2. "x_&amp;y" sets them to x and y, and any further parts are
        /// ignored.
        /// </summary>
        public static void ShowReturnTwoValue(Page Page, string Param1, string Param2, string URL, int Width, int Height)
        {
            Param1 = HttpUtility.JavaScriptStringEncode(Param1);
            Param2 = HttpUtility.JavaScriptStringEncode(Param2);
            URL = HttpUtility.JavaScriptStringEncode(URL);
            StringBuilder JS = new StringBuilder();
            JS.AppendFormat("var result=window.showModalDialog('{0}','','", URL);
            JS.AppendFormat("dialogHeight: {0}px;", Height);
            JS.AppendFormat("dialogWidth: {0}px;", Width);
            JS.AppendFormat("edge: Sunken; center: Yes; help: No; resizable: No; status: No;');", new object[0]);
            JS.AppendFormat("var obj1 = document.getElementById('{0}');", Param1);
            JS.AppendFormat("var obj2 = document.getElementById('{0}');", Param2);
            JS.Append("if(result!=null)");
            JS.Append("{");
            JS.Append("do");
            JS.Append("{");
            JS.Append("result=result.replace(\"_'\",'\"');");
            JS.Append("result=result.replace(\"_ln\",\"\\n\");");
            JS.Append("if(result.search(\"_'\")<0 && result.search(\"_ln\")<0)");
            JS.Append("{");
            JS.Append("break;");
            JS.Append("}");
            JS.Append("}");
            JS.Append("while(true)");
            JS.Append("var results;");
            JS.Append("results=result.split('_&');");
            JS.Append("obj1.value=results[0];");
            JS.Append("obj2.value=results[1];");
            JS.Append("}");
            Script(Page, JS.ToString());
        }

        /// <summary>
        /// Returns the overwrite-and-cancel script of ShowTempNameDialog with a caller-chosen size,
        /// instead of registering it.
        /// </summary>
        public static string ShowReturnValueDialog(string ResultId, string URL, int Width, int Height)
        {
            ResultId = HttpUtility.JavaScriptStringEncode(ResultId);
            URL = HttpUtility.JavaScriptStringEncode(URL);
            StringBuilder JS = new StringBuilder();
            JS.AppendFormat("var result=window.showModalDialog('{0}','','", URL);
            JS.AppendFormat("dialogHeight: {0}px;", Height);
            JS.AppendFormat("dialogWidth: {0}px;", Width);
            JS.AppendFormat("edge: Sunken; center: Yes; help: No; resizable: No; status: No;');", new object[0]);
            JS.AppendFormat("var obj = document.getElementById('{0}');", ResultId);
            JS.Append("if(result!=null)");
            JS.Append("{");
            JS.Append("do");
            JS.Append("{");
            JS.Append("result=result.replace(\"_'\",'\"');");
            JS.Append("result=result.replace(\"_ln\",\"\\n\");");
            JS.Append("if(result.search(\"_'\")<0 && result.search(\"_ln\")<0)");
            JS.Append("{");
            JS.Append("break;");
            JS.Append("}");
            JS.Append("}");
            JS.Append("while(true)");
            JS.Append("obj.value=result;");
            JS.Append("if(result=='') ");
            JS.Append("{event.returnValue=false;} ");
            JS.Append("}else");
            JS.Append("{event.returnValue=false; }");
            return JS.ToString();
        }

        /// <summary>
        /// Returns only the sized showModalDialog call. The returned value is stored in result,
        /// which this snippet never reads.
        /// </summary>
        public static string ShowEditDialog(string URL, int Width, int Height)
        {
            URL = HttpUtility.JavaScriptStringEncode(URL);
            StringBuilder JS = new StringBuilder();
            JS.AppendFormat("var result=window.showModalDialog('{0}','','", URL);
            JS.AppendFormat("dialogHeight: {0}px;", Height);
            JS.AppendFormat("dialogWidth: {0}px;", Width);
            JS.AppendFormat("edge: Sunken; center: Yes; help: No; resizable: No; status: No;');", new object[0]);
            return JS.ToString();
        }

        /// <summary>
        /// An onerror handler that returns true suppresses the browser's own reporting of later
        /// script errors on the page.
        /// </summary>
        public static void IgnoreError(Page Page)
        {
            string Javascript = "function ignoreError() {    return true;}window.onerror = ignoreError;";
            Script(Page, Javascript);
        }

        /// <summary>
        /// alert blocks until the user dismisses it, so navigation to Url happens only after the
        /// message is closed. Both values are escaped for their quoted literals.
        /// </summary>
        public static void MsgAndRedirect(Page Page, string Msg, string Url)
        {
            Msg = HttpUtility.JavaScriptStringEncode(Msg);
            Url = HttpUtility.JavaScriptStringEncode(Url);
            string Javascript = string.Format("alert('{0}');location.href='{1}';", Msg, Url);
            Script(Page, Javascript);
        }
    }
}
