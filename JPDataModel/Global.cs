/*
 * Constants shared by ClientConfig: the default update version and the settings file name.
 */
namespace JPDataModel
{
	public class Global
	{
		public const string systemVersion = "4.3.2";

		/// <summary>
		/// Changing this makes Load write a fresh default file under the new name.
		/// </summary>
		public const string configName = "DoctorConfig.json";
	}
}
