namespace JPDataModel.ClientConfigModel
{
	/// <summary>
	/// Report display options for the diagnosis result view.
	/// </summary>
	public class JalsaVan_DiagnosisResultInfo
	{
		/// <summary>
		/// 标注颜色
		/// </summary>
        public int AnnotationColor { get; set; }

		public int Position { get; set; }
		/// <summary>
        /// 适用病症列表
		/// </summary>
        public string DiseasesList { get; set; } = "";

        /// <summary>
        /// 结果_肺结节
        /// </summary>
        public int Diseases_feijiejie { get; set; } = 0;

        /// <summary>
        /// 结果_肺炎
        /// </summary>
        public int Diseases_feiyan { get; set; } = 0;

        /// <summary>
        /// 结果_胸水
        /// </summary>
        public int Diseases_xiongshui { get; set; } = 0;

        /// <summary>
        /// 结果_肺大疱
        /// </summary>
        public int Diseases_feidapao { get; set; } = 0;


        /// <summary>
        /// 结果_肋骨
        /// </summary>
        public int Diseases_leigu { get; set; } = 0;
	}
}
