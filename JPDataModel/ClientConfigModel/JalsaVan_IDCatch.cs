using System.Drawing;
namespace JPDataModel.ClientConfigModel
{
	/// <summary>
	/// Settings for capturing a patient ID from the screen and requesting its report.
	/// </summary>
	public class JalsaVan_IDCatch
	{
		/// <summary>
		/// 接单超时丢弃时，间(单位：分钟)[默认：10分钟]
		/// </summary>
        public int DiagnosisResultTimeOut { get; set; } = 10;

		/// <summary>
		/// ID截图识别内容的字段
		/// </summary>
        public string IDField { get; set; } = "";

		/// <summary>
		/// 截图类型
		/// </summary>
        public string IDCapType { get; set; } = "";

		/// <summary>
		/// 截图位置
		/// </summary>
		public Rectangle IDRectPosttion
        {
            get;
            set;
        }

		/// <summary>
		/// 身份证确认框和基本框的尺寸比例
		/// </summary>
        public double IDBitmapRatio { get; set; } = 1.61;

		/// <summary>
		/// ID正则表达式
		/// </summary>
        public string IDRegex { get; set; } = "";

		/// <summary>
		/// OCR服务器URL
		/// </summary>
        public string OCRServerUrl { get; set; } = "";

		/// <summary>
		/// 报告请求URL
		/// </summary>
        public string DiagnosisResultUrl_AccessionNumber { get; set; } = "";

        /// <summary>
        /// 报告请求URL
        /// </summary>
        public string DiagnosisResultUrl_PatientId { get; set; } = "";

        /// <summary>
        /// 报告请求URL
        /// </summary>
        public string DiagnosisResultUrl_StudyID { get; set; } = "";

		/// <summary>
		/// 添加一个用户名值
		/// </summary>
        public string TokenUser { get; set; } = "";

		/// <summary>
		/// 添加密码值
		/// </summary>
        public string TokenPassword { get; set; } = "";

		/// <summary>
		/// 添加Url连接
		/// </summary>
        public string TokenUrl { get; set; } = "";

		/// <summary>
		/// 连接系统的Url
		/// </summary>
        public string SystemUrl { get; set; } = "";

	}
}
