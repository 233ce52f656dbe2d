namespace JPDataModel
{
	public class Global
	{
		/// <summary>
		/// Kept in step with the SystemVersion default in JalsaVan_ProgramUpdate.
		/// </summary>
		public const string systemVersion = "4.3.2";

		public const string configName = "DoctorConfig.json";
	}
}
