namespace JPDataModel.ClientConfigModel
{
	/// <summary>
	/// How and where a report is opened in a browser.
	/// </summary>
	public class JalsaVan_WebJump
	{
		/// <summary>
		/// 跳转浏览器类型 默认1：内置浏览器 2:系统浏览器 3：外置浏览器
		/// </summary>
        public int BrowserDefaultType { get; set; } = 1;

		/// <summary>
		/// 是否启用自动跳转，true:启用，false: 不启用
		/// </summary>
        public bool BrowserOpenAuto { get; set; } = true;

		/// <summary>
		/// 是否启用截取本地URL，内置浏览器时才有效
		/// </summary>
        public bool BrowserSourceReplace { get; set; } = false;

        /// <summary>
        /// 浏览器界面所在屏幕
        /// </summary>
        public int BrowserDefaultMonitor { get; set; } = 0;

		/// <summary>
		/// 外置浏览器的程序路径地址
		/// </summary>
        public string BrowserProgramPath { get; set; } = "";
	}
}
