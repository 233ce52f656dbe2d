namespace JPDataModel.ClientConfigModel
{
	/// <summary>
	/// Update settings; credentials are stored in the JSON file as plain text.
	/// </summary>
	public class JalsaVan_ProgramUpdate
	{
		/// <summary>
		/// 版本信息
		/// </summary>
        public string SystemVersion { get; set; } = Global.systemVersion;

		/// <summary>
		/// FTP用户信息
		/// </summary>
        public string FTPUserName { get; set; } = "";

		/// <summary>
		/// FTP密码
		/// </summary>
        public string FTPPassword { get; set; } = "";

		/// <summary>
		/// FTP中的文件上级目录名
		/// </summary>
        public string FTPFilePath { get; set; } = "";

		/// <summary>
		/// 更新检查Api
		/// </summary>
        public string UpdateAPIUrl { get; set; } = "";
    }
}
