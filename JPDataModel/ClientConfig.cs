/*
 * Keeps the client's settings as one JSON file made of seven section objects, found through
 * Utils.GetPath(Global.configName). Save writes the whole object to a side file first and then
 * swaps it in under a static lock, so that concurrent saves in this process do not interleave.
 * Load turns the file into an object. It creates a default file when none exists and falls back to
 * a bare instance on any failure. Calibration repairs the file itself by filling null sections
 * with defaults; Load does not, so a section missing from the JSON stays null unless Calibration
 * has run first.
 */
using System;
using JPTools;
using System.IO;

using JPDataModel.ClientConfigModel;

namespace JPDataModel
{
	/// <summary>
	/// Each section property can be null, because the parameterless constructor sets none of them.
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
        /// Only Save takes this lock; Load and Calibration read the file without it and reach the
        /// lock only when they call Save.
        /// </summary>
        static readonly object objLock = new object();
        /// <summary>
        /// Writes the entire config and replaces the file; a failure ends in a silent return or a
        /// log entry and is never thrown to the caller.
        /// </summary>
        public static void Save(ClientConfig config)
        {
            lock (objLock)
            {
                try
                {
                    string path = Utils.GetPath(Global.configName);
                    // The full JSON goes to this side file before the target is touched, so a
                    // failed write leaves the previous config in place.
                    string tempPath = path + "_temp";
                    // A non-zero result counts as failure: the method returns, the real file is
                    // unchanged and the temp file may be left behind.
                    if (Utils.ToJsonFile(config, tempPath, true) != 0)
                    {
                        return;
                    }
                    // File.Move throws if the target exists on .NET Framework, so an existing file is
                    // swapped by File.Replace, which never leaves the path without a file for Load.
                    if (File.Exists(path))
                    {
                        // The null third argument means no backup copy of the old file is kept.
                        File.Replace(tempPath, path, null);
                    }
                    else
                    {
                        File.Move(tempPath, path);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions from path lookup, writing or the swap end here, so callers cannot
                    // tell a failed save from a successful one.
                    Logger.Instance.Write("ToJsonFile", ex);
                }
            }
        }

        /// <summary>
        /// Returns the config read from disk. On an empty file, a null parse result or any
        /// exception, it returns a new ClientConfig whose seven sections are all null, so callers
        /// must check sections before use.
        /// </summary>
        public static ClientConfig Load()
        {
            try
            {
                string path = Utils.GetPath(Global.configName);
                if (!File.Exists(path))
                {
                    // On first run every section is built with its property defaults (for example
                    // WebJump.BrowserDefaultType 1 and IDCatch.DiagnosisResultTimeOut 10) and
                    // written out, then read back below like an existing file.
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
                // If the Save above failed, any exception from reading lands in the catch and
                // yields the bare fallback.
                string json = Utils.LoadResource(path);
                if (!Utils.IsNullOrEmpty(json))
                {
                    ClientConfig loadedConfig = Utils.FromJson<ClientConfig>(json);
                    if (loadedConfig == null)
                    {
                        return new ClientConfig();
                    }
                    return loadedConfig;
                }
                return new ClientConfig();
            }
            catch (Exception)
            {
                return new ClientConfig();
            }
        }

        /// <summary>
        /// Makes the file on disk hold all seven sections without changing sections that already
        /// exist. A missing, empty or unparseable file gets full defaults, and a file with some
        /// null sections gets only those filled. Because Load does not fill gaps, running this
        /// first lets Load return non-null sections as long as the repaired file parses.
        /// </summary>
        public static void Calibration()
        {
            try
            {
                string path = Utils.GetPath(Global.configName);
                // After a missing file is created, execution continues and re-reads it, so the new
                // file goes through the same checks below.
                if (!File.Exists(path))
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
                string json = Utils.LoadResource(path);
                if (!Utils.IsNullOrEmpty(json))
                {
                    ClientConfig loadedConfig = Utils.FromJson<ClientConfig>(json);
                    // Content that parses to null is overwritten with full defaults, and whatever
                    // the file held is discarded.
                    if (loadedConfig == null)
                    {
                        ClientConfig defaultConfig = new ClientConfig();
                        defaultConfig.DiagnosisResultInfo = new JalsaVan_DiagnosisResultInfo();
                        defaultConfig.IDCatch = new JalsaVan_IDCatch();
                        defaultConfig.MainDisplay = new JalsaVan_MainDisplay();
                        defaultConfig.ProgramUpdate = new JalsaVan_ProgramUpdate();
                        defaultConfig.WebJump = new JalsaVan_WebJump();
                        defaultConfig.MainSetting = new JalsaVan_MainSetting();
                        defaultConfig.SaveReportImg = new JalsaVan_SaveReportImg();
                        ClientConfig.Save(defaultConfig);
                    }
                    else
                    {
                        // The file is rewritten only when at least one section is null; a file
                        // with all seven sections present is left untouched.
                        if (loadedConfig.DiagnosisResultInfo == null || loadedConfig.IDCatch == null || loadedConfig.MainDisplay == null || loadedConfig.ProgramUpdate == null || loadedConfig.WebJump == null || loadedConfig.MainSetting == null || loadedConfig.SaveReportImg == null)
                        {
                            // For example, a file holding only WebJump and MainSetting keeps those
                            // two objects as loaded and gets fresh default objects for the other
                            // five.
                            ClientConfig repairedConfig = new ClientConfig();
                            if (loadedConfig.DiagnosisResultInfo == null)
                            {
                                repairedConfig.DiagnosisResultInfo = new JalsaVan_DiagnosisResultInfo();
                            }
                            else
                            {
                                repairedConfig.DiagnosisResultInfo = loadedConfig.DiagnosisResultInfo;
                            }
                            if (loadedConfig.IDCatch == null)
                            {
                                repairedConfig.IDCatch = new JalsaVan_IDCatch();
                            }
                            else
                            {
                                repairedConfig.IDCatch = loadedConfig.IDCatch;
                            }
                            if (loadedConfig.MainDisplay == null)
                            {
                                repairedConfig.MainDisplay = new JalsaVan_MainDisplay();
                            }
                            else
                            {
                                repairedConfig.MainDisplay = loadedConfig.MainDisplay;
                            }
                            if (loadedConfig.ProgramUpdate == null)
                            {
                                repairedConfig.ProgramUpdate = new JalsaVan_ProgramUpdate();
                            }
                            else
                            {
                                repairedConfig.ProgramUpdate = loadedConfig.ProgramUpdate;
                            }
                            if (loadedConfig.WebJump == null)
                            {
                                repairedConfig.WebJump = new JalsaVan_WebJump();
                            }
                            else
                            {
                                repairedConfig.WebJump = loadedConfig.WebJump;
                            }
                            if (loadedConfig.MainSetting == null)
                            {
                                repairedConfig.MainSetting = new JalsaVan_MainSetting();
                            }
                            else
                            {
                                repairedConfig.MainSetting = loadedConfig.MainSetting;
                            }
                            if (loadedConfig.SaveReportImg == null)
                            {
                                repairedConfig.SaveReportImg = new JalsaVan_SaveReportImg();
                            }
                            else
                            {
                                repairedConfig.SaveReportImg = loadedConfig.SaveReportImg;
                            }
                            // The repaired file goes through Save's temp-file swap and lock like
                            // any other write.
                            ClientConfig.Save(repairedConfig);
                        }
                    }
                }
                else
                {
                    // An empty file is replaced with full defaults.
                    ClientConfig defaultConfig = new ClientConfig();
                    defaultConfig.DiagnosisResultInfo = new JalsaVan_DiagnosisResultInfo();
                    defaultConfig.IDCatch = new JalsaVan_IDCatch();
                    defaultConfig.MainDisplay = new JalsaVan_MainDisplay();
                    defaultConfig.ProgramUpdate = new JalsaVan_ProgramUpdate();
                    defaultConfig.WebJump = new JalsaVan_WebJump();
                    defaultConfig.MainSetting = new JalsaVan_MainSetting();
                    defaultConfig.SaveReportImg = new JalsaVan_SaveReportImg();
                    ClientConfig.Save(defaultConfig);
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged. The file may keep its earlier state, and Load then
                // applies its own fallbacks.
                Logger.Instance.Write("Config Calibration Fail", ex);
            }
        }
    }
}
