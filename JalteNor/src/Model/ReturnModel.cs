namespace JalteNor.Model
{
    /// <summary>
    /// 返回类型
    /// </summary>
    public class ReturnModel
    {
        /// <summary>
        /// 默认初始化
        /// </summary>
        public ReturnModel()
        {
            // ErrorCode stays 404 unless a caller sets it, so a reply returned without being
            // filled in carries 404.
            ErrorCode=404;
            Status =0;
            // ErrorMsg starts as an empty string rather than null, so string operations on it need
            // no null check. Result stays null until set.
            ErrorMsg = "";
        }

        /// <summary>
        /// 错误码
        /// </summary>
        public int ErrorCode { get; set; }

        /// <summary>
        /// 描述（错误原因）
        /// </summary>
        public string ErrorMsg { get; set; }

        /// <summary>
        /// 返回结果
        /// </summary>
        public object Result { get; set; }

        /// <summary>
        /// 状态码：0 或 1
        /// </summary>
        public int Status { get; set; }
    }
}
