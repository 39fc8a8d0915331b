/*
 * Holds four enums inside a static class with no other members. Only the two SearchZone members
 * and Pregnancy carry a Description attribute.
 */
using System.Web.UI;
using System.Data.SqlClient;
using System.ComponentModel;
using System.ServiceModel;
using System.Web;
using System.Web.UI.WebControls;

namespace BRARARIO.Common
{
    public static class Public
    {
        public enum ComboBoxEnum
        {
            /// <summary>
            /// 院區
            /// </summary>
            [Description("院区")]
            SearchZone,
            Zone,

            /// <summary>
            /// 怀孕分级
            /// </summary>
            [Description("怀孕分级")]
            Pregnancy = 2,

            /// <summary>
            /// Numbering continues from the explicit Pregnancy = 2, so ItemFeeFlag is 3 and
            /// WoundLevel is 8.
            /// </summary>
            ItemFeeFlag,
            OpdUseType,
            InpUseType,
            EmgUseType,
            OperationLevel,
            WoundLevel,
        }

        /// <summary>
        /// SearchZone and Zone have values 0 and 1 here, as in ComboBoxEnum, so casting between the
        /// two enums keeps them matched.
        /// </summary>
        public enum ComboBoxExec
        {
            /// <summary>
            /// 院區
            /// </summary>
            [Description("院区")]
            SearchZone,
            Zone
        }

        /// <summary>
        /// Members take values by position, from 0 upward, so reordering them changes their
        /// numbers.
        /// </summary>
        public enum SearchEnum
        {
            品项代码,
            旧的代码,
            健保代码,
            库存代码,
            医嘱类别,
            医疗类别,
            品项名称
        }

        public enum SearchExec
        {
            医嘱类别库存代码, 
            医嘱类别库存名称, 
            执行地点代码, 
            执行地点名称
        }
    }
}
