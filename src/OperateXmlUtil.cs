/*
 * Keeps small per-site, per-employee XML config files under the relative REC directory.
 * GetSiteNode builds the file path, writes a file holding an empty Root element when none exists,
 * and returns the EmpXXX element under Root, adding it if absent. Returned nodes belong to a
 * document loaded fresh by GetRootNode, and the write methods save a node's owner document to
 * whatever path the caller passes, so the same path must be passed each time. Apart from
 * GetConfigPath, each public method catches every exception and reports failure as false or null.
 */
using System.IO;
using System.Xml;


namespace BRARARIO.Common
{
    using BRARARIO.Common.ErrHandler;

    public class OperateXmlUtil
    {
        //  任何主配置檔案都會使用到的共用XML存放路徑目錄
        private static string DefaultPath = "REC";
        /// <summary>
        /// Shared by all callers in the process and created on first use by the getter; GetSiteNode
        /// loads each config file into it, but the nodes it returns come from GetRootNode's own
        /// document.
        /// </summary>
        static XmlDocument _xmlDoc;
        static XmlDocument xmlDoc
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
        /// 依照使用的配置檔, 取得啟用的設定檔根節點
        /// </summary>
        /// <param name="siteName">設定子系統的名稱(如料庫或衛材...)</param>
        /// <param name="siteNo">設定子系統的代號(如料庫或衛材...)</param>
        /// <param name="empCode">當前設定的使用者帳號</param>
        /// <returns></returns>
        public static XmlNode GetSiteNode(string siteName, string siteNo, string empCode)
        {
            //  組成配置檔的所在路徑字串
            string configPath = Path.Combine(DefaultPath, siteName + siteNo + ".xml");
            //  設定檔『不存在』
            try
            {
                // For a missing file, the directory is made first because saving into a folder
                // that does not exist fails. Then the Root-only file is written and the employee
                // element is added and saved, so the lookup below finds it. Example: "Store",
                // "01", "7" gives REC\Store01.xml holding Root/Emp7.
                if (!File.Exists(configPath))
                {
                    //  先確認是否存在此目錄結構?
                    #region 檢查目錄結構?
                    if (!Directory.Exists(DefaultPath))
                        Directory.CreateDirectory(DefaultPath); 
                    #endregion
                    //  建立新的配置檔
                    CreateConfigFile(configPath);
                    // GetRootNode loads the file into a new document, so the node passed to
                    // InsertNode belongs to it and saving writes it back.
                    XmlNode rootNode = GetRootNode(configPath);
                    InsertNode(configPath, rootNode, "Emp" + empCode, string.Empty);
                }
                //  設定檔『已存在』
                xmlDoc.Load(configPath);
                //  取得檔案的根節點
                XmlNode _rootNode = GetRootNode(configPath);
                //  取第一層結點
                XmlNode firstNode = _rootNode.SelectSingleNode("Emp" + empCode);
                // The file may already exist for other employees, so the element is added on
                // demand; InsertNode returns only a bool, hence the second lookup to fetch the new
                // node.
                if (firstNode == null)
                {
                    InsertNode(configPath, _rootNode, "Emp" + empCode, string.Empty);
                    firstNode = _rootNode.SelectSingleNode("Emp" + empCode);
                }
                return firstNode;
            }
            catch
            {
                // Any failure ends here, including a file GetRootNode cannot read (its null result
                // makes SelectSingleNode throw) and an employee code that does not form a valid
                // element name.
                return null;
            }
        }

        /// <summary>
        /// 建立設定檔
        /// </summary>
        /// <param name="filePath">設定檔檔案路徑+名稱</param>
        /// <returns></returns>
        public static bool CreateConfigFile(string filePath)
        {
            // Overwrites any file already at filePath with a document holding only an empty Root,
            // the element name GetRootNode looks for.
            try
            {
                XmlDocument doc = new XmlDocument();
                //  新增第一層的元素
                var element = doc.CreateElement("Root");
                doc.AppendChild(element);
                doc.Save(filePath);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 取得設定檔根節點
        /// </summary>
        /// <param name="filePath">設定檔檔案路徑+名稱</param>
        /// <returns></returns>
        public static XmlNode GetRootNode(string filePath)
        {
            // Yields null when the file is missing or malformed, or when its top element is not
            // named Root.
            try
            {
                // Loads the file into a new document each time, so a later load does not detach
                // the nodes handed out by earlier calls, and saving their document keeps changes.
                XmlDocument doc = new XmlDocument();
                doc.Load(filePath);
                //  取根節點
                XmlNode rootNode = doc.SelectSingleNode("Root");
                return rootNode;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 取得配置檔的所在路徑
        /// </summary>
        /// <param name="siteName">設定子系統的名稱(如料庫或衛材...)</param>
        /// <param name="siteNo">設定子系統的代號(如料庫或衛材...)</param>
        /// <returns>路徑</returns>
        public static string GetConfigPath(string siteName, string siteNo)
        {
            //  組成配置檔的所在路徑字串
            string configPath = Path.Combine(DefaultPath, siteName + siteNo + ".xml");
            // Same formula as GetSiteNode, so callers can get the path that matches a node it
            // returned.
            return configPath;
        }

        /// <summary>
        /// 建立一筆新的結點到配置檔中
        /// </summary>
        /// <param name="configPath">配置檔所在路徑</param>
        /// <param name="ParentNode">XML結構中的父節點</param>
        /// <param name="nodeName">XML結構中的新的節點名稱</param>
        /// <param name="value">XML結構中的新的節點所對應的值</param>
        /// <returns>執行結果是否成功?</returns>
        public static bool InsertNode(string configPath, XmlNode ParentNode, string nodeName, string value)
        {
            try
            {
                // Works as an upsert: an existing child gets its text replaced, otherwise a new
                // element is appended, and either way the whole owner document is written to
                // configPath. nodeName is used both as an XPath and as an element name, so a name
                // that is invalid for either throws and yields false.
                XmlDocument doc = ParentNode.OwnerDocument;
                // 如果已經在父節點中找到同名節點，則改為更新此節點的內容
                XmlNode node = ParentNode.SelectSingleNode(nodeName);
                if (node != null)
                {
                    node.InnerText = value;
                    doc.Save(configPath);
                    return true;
                }
                else
                {
                    //  沒找到同名節點的話，就新建一個節點
                    XmlElement element = doc.CreateElement(nodeName);
                    element.InnerText = value;
                    ParentNode.AppendChild(element);
                    //  xml物件存檔
                    doc.Save(configPath);
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 設置XmlNode的InnerText值內容
        /// </summary>
        /// <param name="configPath">配置檔所在路徑</param>
        /// <param name="node">XmlNode它目前所屬的父類節點</param>
        /// <param name="value">自訂的值</param>
        /// <returns>執行結果是否成功?</returns>
        public static bool SetNodeValue(string configPath, XmlNode node, string value)
        {
            // Setting InnerText removes every existing child of the node, child elements included,
            // so calling this on a site node wipes the settings stored beneath it.
            try
            {
                //  設定節點的值為指定的值
                node.InnerText = value;
                //  儲存設定檔
                node.OwnerDocument.Save(configPath);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 傳入欲加入節點的XML路徑及XmlNode節點以及屬性資訊，並將屬性資訊加入
        /// </summary>
        /// <param name="configPath">XML路徑</param>
        /// <param name="node">XmlNode節點</param>
        /// <param name="attributeName">屬性名稱</param>
        /// <param name="attributeValue">屬性資訊</param>
        /// <returns>執行結果是否成功?</returns>
        public static bool InsertNodeAttribute(string configPath, XmlNode node, string attributeName, string attributeValue)
        {
            try
            {
                // The cast throws for anything other than an element, which gives false;
                // SetAttribute replaces an attribute that already exists.
                XmlElement element = (XmlElement)node;
                //  新增屬性及屬性值
                element.SetAttribute(attributeName, attributeValue);
                //  儲存設定檔
                node.OwnerDocument.Save(configPath);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 取得節點中某個設定檔子節點
        /// </summary>
        /// <param name="configPath">配置檔所在路徑</param>
        /// <param name="parentNode">父節點</param>
        /// <param name="childNodeName">取得的子節點名稱</param>
        /// <returns>返回所要查找的XmlNode節點</returns>
        public static XmlNode GetChildNode(string configPath, XmlNode parentNode, string childNodeName)
        {
            try
            {
                // Get-or-create: a missing child is added empty and saved through InsertNode, then
                // looked up again; if that insert failed, the second lookup returns null.
                XmlNode childNode = parentNode.SelectSingleNode(childNodeName);
                if (childNode == null)
                {
                    InsertNode(configPath, parentNode, childNodeName, string.Empty);
                    childNode = parentNode.SelectSingleNode(childNodeName);
                }
                return childNode;
            }
            catch
            {
                return null;
            }
        }
    }
}
