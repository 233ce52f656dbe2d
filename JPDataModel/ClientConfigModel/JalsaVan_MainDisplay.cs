/*
 * Holds a single main-display switch, set to true by default for new configs.
 */
namespace JPDataModel.ClientConfigModel
{
	public class JalsaVan_MainDisplay
	{
		/// <summary>
		/// 状态信息和病历状态栏显示
		/// </summary>
        public bool MedicalStatusVisible { get; set; } = true;
	}
}
