using System;
using JPTools;
using System.IO;

using JPDataModel.ClientConfigModel;

namespace JPDataModel
{
	/// <summary>
	/// Root of the settings file, one property per section; each section serialises as a nested
	/// JSON object, so renaming a property orphans that section in existing files.
	/// </summary>
	public class ClientConfig
	{
		/// <summary>
		/// 报告信息配置
		/// </summary>
		public JalsaVan_DiagnosisResultInfo DiagnosisResultInfo { get; set; }
		/// <summary>
		/// ID抓取器
		/// </summary>
		public JalsaVan_IDCatch IDCatch { get; set; }
		/// <summary>
		/// 主界面显示
		/// </summary>
		public JalsaVan_MainDisplay MainDisplay { get; set; }
		/// <summary>
		/// 程序自动更新
		/// </summary>
		public JalsaVan_ProgramUpdate ProgramUpdate { get; set; }
		/// <summary>
		/// 第三方浏览器自动跳转
		/// </summary>
		public JalsaVan_WebJump WebJump { get; set; }
		/// <summary>
		/// 主界面设置
		/// </summary>
		public JalsaVan_MainSetting MainSetting { get; set; }
        /// <summary>
        /// 保存报告截图设置
        /// </summary>
        public JalsaVan_SaveReportImg SaveReportImg { get; set; }

        /// <summary>
        /// One lock shared by every Save call, so two writers never interleave on the temp file.
        /// </summary>
        static readonly object objLock = new object();
        /// <summary>
        /// Writes to a temp file first and only swaps it in after a successful write, so a failed
        /// write leaves the previous file untouched. Errors are logged, never thrown.
        /// </summary>
        public static void Save(ClientConfig config)
        {
            lock (objLock)
            {
                try
                {
                    string name = Utils.GetPath("DoctorConfig.json");
                    string name2 = name + "_temp";
                    // A non-zero result means the write failed; returning here keeps the old file
                    // and leaves the temp file behind.
                    if (Utils.ToJsonFile(config, name2, true) != 0)
                    {
                        return;
                    }
                    // File.Move throws if the target exists on .NET Framework, so an existing file is
                    // swapped by File.Replace, which never leaves the path without a file for Load.
                    if (File.Exists(name))
                    {
                        File.Replace(name2, name, null);
                    }
                    else
                    {
                        File.Move(name2, name);
                    }
                }
                catch (Exception structException_)
                {
                    Logger.Instance.Write("ToJsonFile", structException_);
                }
            }
        }

        /// <summary>
        /// Never throws and never returns null; any read or parse failure yields an empty config
        /// whose sections are all null.
        /// </summary>
        public static ClientConfig Load()
        {
            try
            {
                string name = Utils.GetPath("DoctorConfig.json");
                // First run: writes a file with every section filled with defaults, then reads it
                // back like any other file.
                if (!File.Exists(name))
                {
                    ClientConfig config = new ClientConfig();
                    config.DiagnosisResultInfo = new JalsaVan_DiagnosisResultInfo();
                    config.IDCatch = new JalsaVan_IDCatch();
                    config.MainDisplay = new JalsaVan_MainDisplay();
                    config.ProgramUpdate = new JalsaVan_ProgramUpdate();
                    config.WebJump = new JalsaVan_WebJump();
                    config.MainSetting = new JalsaVan_MainSetting();
                    config.SaveReportImg = new JalsaVan_SaveReportImg();
                    ClientConfig.Save(config);
                }
                string fullName = Utils.LoadResource(name);
                if (!Utils.IsNullOrEmpty(fullName))
                {
                    ClientConfig config2 = Utils.FromJson<ClientConfig>(fullName);
                    if (config2 == null)
                    {
                        // Unlike the first-run path, these fallbacks leave every section null, so
                        // callers must run Calibration first or check each section.
                        return new ClientConfig();
                    }
                    return config2;
                }
                return new ClientConfig();
            }
            catch (Exception)
            {
                return new ClientConfig();
            }
        }

        /// <summary>
        /// Repairs the file on disk only; it returns nothing, so callers reload afterwards. It runs
        /// the same first-run step as Load.
        /// </summary>
        public static void Calibration()
        {
            try
            {
                string name = Utils.GetPath("DoctorConfig.json");
                if (!File.Exists(name))
                {
                    ClientConfig config = new ClientConfig();
                    config.DiagnosisResultInfo = new JalsaVan_DiagnosisResultInfo();
                    config.IDCatch = new JalsaVan_IDCatch();
                    config.MainDisplay = new JalsaVan_MainDisplay();
                    config.ProgramUpdate = new JalsaVan_ProgramUpdate();
                    config.WebJump = new JalsaVan_WebJump();
                    config.MainSetting = new JalsaVan_MainSetting();
                    config.SaveReportImg = new JalsaVan_SaveReportImg();
                    ClientConfig.Save(config);
                }
                string fullName = Utils.LoadResource(name);
                if (!Utils.IsNullOrEmpty(fullName))
                {
                    ClientConfig config2 = Utils.FromJson<ClientConfig>(fullName);
                    // Unparseable content is replaced by a full default file, discarding whatever
                    // was there.
                    if (config2 == null)
                    {
                        ClientConfig config6 = new ClientConfig();
                        config6.DiagnosisResultInfo = new JalsaVan_DiagnosisResultInfo();
                        config6.IDCatch = new JalsaVan_IDCatch();
                        config6.MainDisplay = new JalsaVan_MainDisplay();
                        config6.ProgramUpdate = new JalsaVan_ProgramUpdate();
                        config6.WebJump = new JalsaVan_WebJump();
                        config6.MainSetting = new JalsaVan_MainSetting();
                        config6.SaveReportImg = new JalsaVan_SaveReportImg();
                        ClientConfig.Save(config6);
                    }
                    else
                    {
                        // Only rewrites when a section is missing; a complete file is left as it
                        // is.
                        if (config2.DiagnosisResultInfo == null || config2.IDCatch == null || config2.MainDisplay == null || config2.ProgramUpdate == null || config2.WebJump == null || config2.MainSetting == null || config2.SaveReportImg == null)
                        {
                            // Keeps every section that was read and fills only the missing ones
                            // with defaults.
                            ClientConfig config3 = new ClientConfig();
                            if (config2.DiagnosisResultInfo == null)
                            {
                                config3.DiagnosisResultInfo = new JalsaVan_DiagnosisResultInfo();
                            }
                            else
                            {
                                config3.DiagnosisResultInfo = config2.DiagnosisResultInfo;
                            }
                            if (config2.IDCatch == null)
                            {
                                config3.IDCatch = new JalsaVan_IDCatch();
                            }
                            else
                            {
                                config3.IDCatch = config2.IDCatch;
                            }
                            if (config2.MainDisplay == null)
                            {
                                config3.MainDisplay = new JalsaVan_MainDisplay();
                            }
                            else
                            {
                                config3.MainDisplay = config2.MainDisplay;
                            }
                            if (config2.ProgramUpdate == null)
                            {
                                config3.ProgramUpdate = new JalsaVan_ProgramUpdate();
                            }
                            else
                            {
                                config3.ProgramUpdate = config2.ProgramUpdate;
                            }
                            if (config2.WebJump == null)
                            {
                                config3.WebJump = new JalsaVan_WebJump();
                            }
                            else
                            {
                                config3.WebJump = config2.WebJump;
                            }
                            if (config2.MainSetting == null)
                            {
                                config3.MainSetting = new JalsaVan_MainSetting();
                            }
                            else
                            {
                                config3.MainSetting = config2.MainSetting;
                            }
                            if (config2.SaveReportImg == null)
                            {
                                config3.SaveReportImg = new JalsaVan_SaveReportImg();
                            }
                            else
                            {
                                config3.SaveReportImg = config2.SaveReportImg;
                            }
                            ClientConfig.Save(config3);
                        }
                    }
                }
                else
                {
                    ClientConfig config5 = new ClientConfig();
                    config5.DiagnosisResultInfo = new JalsaVan_DiagnosisResultInfo();
                    config5.IDCatch = new JalsaVan_IDCatch();
                    config5.MainDisplay = new JalsaVan_MainDisplay();
                    config5.ProgramUpdate = new JalsaVan_ProgramUpdate();
                    config5.WebJump = new JalsaVan_WebJump();
                    config5.MainSetting = new JalsaVan_MainSetting();
                    config5.SaveReportImg = new JalsaVan_SaveReportImg();
                    ClientConfig.Save(config5);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Write("Config Calibration Fail", ex);
            }
        }

        public ClientConfig()
        {
        }
    }
}
