namespace JPDataModel.ClientConfigModel
{
	/// <summary>
	/// Login and startup options.
	/// </summary>
	public class JalsaVan_MainSetting
	{
		/// <summary>
		/// 登陆账号
		/// </summary>
        public string UserCode { get; set; } = "";

		/// <summary>
		/// 开机自动启动
		/// </summary>
        public bool BootsAutomaticallyVisible { get; set; } = false;

		/// <summary>
		/// 是否启用脑卒中
		/// </summary>
        public bool IsUseNaoCuZhong { get; set; } = false;
	}
}
