namespace JPDataModel.ClientConfigModel
{
    /// <summary>
    /// Options for saving report screenshots and cleaning them up.
    /// </summary>
    public class JalsaVan_SaveReportImg
    {
        /// <summary>
        /// 是否启用报告截图保存功能
        /// </summary>
        public bool IsUseImgSave { get; set; } = false;

        /// <summary>
        /// 获取Url轮训间隔时间
        /// </summary>
        public int GetUrlInterval { get; set; } = 60;

        /// <summary>
        /// 截图请求路径
        /// </summary>
        public string ImgGetUrl { get; set; } = "";

        /// <summary>
        /// 截图保存路径
        /// </summary>
        public string ImgSavePath { get; set; } = "";

        /// <summary>
        /// 是否保存截图data数据 为了检查数据之用
        /// </summary>
        public bool IsSaveImgData { get; set; } = false;

        /// <summary>
        ///  是否开机自动删除截图保存目录下的content文件
        /// </summary>
        public bool IsBootingDeleteSaveImg { get; set; } = false;

        /// <summary>
        ///  是否自动清理截图保存目录下的content文件
        /// </summary>
        public bool IsAutoDeleteSaveImg { get; set; } = false;

        /// <summary>
        ///  自动清理截图保存目录下的content文件 时间 Hour
        /// </summary>
        public int AutoDeleteSaveTime_Hour { get; set; } = 12;

        /// <summary>
        ///  自动清理截图保存目录下的content文件 时间 Min
        /// </summary>
        public int AutoDeleteSaveTime_Min { get; set; } = 0;

        /// <summary>
        ///  删除截图保存目录下的主目录下的content文件 天  0 不删除
        /// </summary>
        public int AutoDeleteExceptionTime { get; set; } = 0;
    }
}
