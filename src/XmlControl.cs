using System;
using System.IO;
using System.Xml;
using System.Collections.Generic;
using System.Web.UI.WebControls;

namespace BRARARIO.Common
{
    public class XmlControl
    {
        // One document per thread, so requests restoring panels at the same time do not load
        // into each other's document.
        [ThreadStatic]
        private static XmlDocument _xmlDoc;
        private static XmlDocument xmlDoc
        {
            get
            {
                if (_xmlDoc == null)
                {
                    _xmlDoc = new XmlDocument();
                }
                return _xmlDoc;
            }
            set
            {
                _xmlDoc = value;
            }
        }

        /// <summary>
        /// 控制項(子)轉換XML
        /// </summary>
        /// <param name="Container">輸入介面容器-Panel(父)</param>
        public static string ControlToXml(Panel Container)
        {
            // Keyed by "type_ID|text": a control ID holds no '|', so an underscore in the ID or
            // text does not shift the parts; two controls producing the same key make Add throw.
            Dictionary<string, string> XmlElement = new Dictionary<string, string>();

            // Only direct children of the panel are read; controls nested inside other containers
            // are skipped, as are unlisted control types.
            for (int i = 0; i < Container.Controls.Count; i++)
            {
                System.Web.UI.Control myc = Container.Controls[i];

                #region Type

                if (myc is CheckBoxList)
                {
                    CheckBoxList MyCBL = myc as CheckBoxList;
                    string Value = string.Empty;
                    string Text = string.Empty;

                    foreach (ListItem li in MyCBL.Items)
                    {
                        if (li.Selected.Equals(true))
                        {
                            // Builds ",a,b" then strips the leading comma, e.g. selected values 1
                            // and 3 give "1,3"; with nothing selected both stay empty.
                            Value += "," + li.Value;
                            Text += "," + li.Text;
                        }
                    }

                    if (Value.StartsWith(","))
                    {
                        Value = Value.Remove(0, 1);
                    }

                    if (Text.StartsWith(","))
                    {
                        Text = Text.Remove(0, 1);
                    }

                    // The display text is packed into the key after the ID.
                    XmlElement.Add("CheckBoxList" + "_" + MyCBL.ID + "|" + Text, Value);
                }
                else if (myc is TextBox)
                {
                    TextBox MyTB = myc as TextBox;
                    XmlElement.Add("TextBox" + "_" + MyTB.ID + "|" + MyTB.ToolTip, MyTB.Text);
                }
                else if (myc is RadioButtonList)
                {
                    RadioButtonList MyRBL = myc as RadioButtonList;
                    // SelectedItem is null when nothing is selected; the text and value are then
                    // saved empty, and the same holds for DropDownList below.
                    XmlElement.Add("RadioButtonList" + "_" + MyRBL.ID + "|" + MyRBL.SelectedItem?.Text, MyRBL.SelectedValue);
                }
                else if (myc is DropDownList)
                {
                    DropDownList MyDDL = myc as DropDownList;
                    XmlElement.Add("DropDownList" + "_" + MyDDL.ID + "|" + MyDDL.SelectedItem?.Text, MyDDL.SelectedValue);
                }

                #endregion
            }

            return WriteXml(XmlElement);
        }

        /// <summary>
        /// 產生XML
        /// </summary>
        /// <param name="XmlElement">寫入Xml</param>
        private static string WriteXml(Dictionary<string, string> XmlElement)
        {
            StringWriter stringWrite = new StringWriter();
            XmlTextWriter xmlWrite = new XmlTextWriter(stringWrite);
            xmlWrite.WriteStartDocument();
            xmlWrite.Formatting = Formatting.Indented;
            xmlWrite.Indentation = 3;

            xmlWrite.WriteStartElement("Panel");

            string type, id, name;
            foreach (KeyValuePair<string, string> kvp in XmlElement)
            {
                // The type ends at the first underscore and the ID at the first '|'.
                type = kvp.Key.Split('_')[0];
                id = kvp.Key.Substring(type.Length + 1, kvp.Key.IndexOf('|') - type.Length - 1);
                name = kvp.Key.Substring(kvp.Key.IndexOf('|') + 1);

                xmlWrite.WriteStartElement(type);
                xmlWrite.WriteAttributeString("ID", id);
                xmlWrite.WriteAttributeString("Value", kvp.Value);
                xmlWrite.WriteAttributeString("Name", name);
                xmlWrite.WriteEndElement();
            }

            xmlWrite.WriteEndElement();

            stringWrite.Close();

            // StringWriter always declares utf-16; the header text is rewritten to utf-8 while the
            // content stays a .NET string.
            return stringWrite.GetStringBuilder().ToString().Replace("utf-16", "utf-8");
        }

        /// <summary>
        /// XML轉換控制項(子)
        /// </summary>
        /// <param name="Container">輸入介面容器-panel(父)</param>
        public static void XmlToControl(Panel Container, string Context)
        {
            Dictionary<string, string> XmlElement = new Dictionary<string, string>();

            // A null resolver stops external entities or DTDs from being fetched while parsing.
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(Context);
            // Only the first Panel element is read; a document with none throws on the [0] index.
            int Xcount = xmlDoc.SelectNodes("//Panel")[0].ChildNodes.Count;
            var Xml = xmlDoc.SelectNodes("//Panel")[0].ChildNodes;

            for (int i = 0; i < Xcount; i++)
            {
                // Relies on attribute order written by WriteXml: ID first, Value second. Reordered
                // attributes load the wrong data.
                XmlElement.Add(Xml[i].Name + "_" + Xml[i].Attributes[0].Value, Xml[i].Attributes[1].Value);
            }

            SetPanelControls(Container, XmlElement);
        }

        /// <summary>
        /// 設定控制項值
        /// </summary>
        /// <param name="Container">輸入介面容器-Panel(父)</param>
        /// <param name="XmlElement">寫入Xml</param> 
        private static void SetPanelControls(Panel Container, Dictionary<string, string> XmlElement)
        {
            string type, id;
            foreach (KeyValuePair<string, string> kvp in XmlElement)
            {
                type = kvp.Key.Split('_')[0];
                // The ID is all after the type, underscores included.
                id = kvp.Key.Substring(type.Length + 1);

                for (int i = 0; i < Container.Controls.Count; i++)
                {
                    System.Web.UI.Control myc = Container.Controls[i];

                    // Matching is by ID only within direct children; the type part picks the cast,
                    // so a type that does not match the control gives a null cast.
                    if (myc.ID == id)
                    {
                        #region Type

                        switch (type)
                        {
                            case "CheckBoxList":
                                // The existing selection is cleared first. A comma-joined value
                                // is applied item by item; a single value goes through
                                // SelectedValue, which throws if no item has it; an empty value
                                // (nothing ticked) leaves the list clear.
                                (myc as CheckBoxList).ClearSelection();
                                if (kvp.Value.Contains(","))
                                {
                                    string[] ListV = kvp.Value.Split(',');
                                    foreach (var v in ListV)
                                    {
                                        foreach (ListItem li in (myc as CheckBoxList).Items)
                                        {
                                            if (li.Value == v.ToString())
                                            {
                                                li.Selected = true;
                                            }
                                        }
                                    }
                                }
                                else if (kvp.Value.Length > 0)
                                {
                                    (myc as CheckBoxList).SelectedValue = kvp.Value;
                                }
                                break;
                            case "TextBox":
                                (myc as TextBox).Text = kvp.Value;
                                break;
                            case "RadioButtonList":
                                // An empty value, saved when nothing was selected, clears the list.
                                (myc as RadioButtonList).ClearSelection();
                                if (kvp.Value.Length > 0)
                                    (myc as RadioButtonList).SelectedValue = kvp.Value;
                                break;
                            case "DropDownList":
                                (myc as DropDownList).SelectedValue = kvp.Value;
                                break;
                            default: break;
                        }

                        #endregion
                    }
                }
            }
        }
    }
}
