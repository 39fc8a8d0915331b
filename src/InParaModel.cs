namespace BRARARIO.Common
{
    /// <summary>
    /// 入口参数
    /// </summary>
    public class InParaModel
    {
        /// <summary>
        /// 工号
        /// </summary>
        public string EmpCode { get; set; }
        /// <summary>
        /// 密码
        /// </summary>
        public string Password { get; set; }
        /// <summary>
        /// 科室代码
        /// </summary>
        public string DepartCode { get; set; }
        /// <summary>
        /// 功能代号
        /// </summary>
        public string FuctionCode { get; set; }
        /// <summary>
        /// 病人id
        /// </summary>
        public string VisitNo { get; set; }
    }
}
