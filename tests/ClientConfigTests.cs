/*
 * Checks ClientConfig against the file the program reads: the defaults written on first load, a
 * Save and Load round trip, Calibration filling missing sections while keeping present values, and
 * an unparseable file.
 */
using System.Drawing;
using System.IO;
using JPDataModel;
using JPTools;
using Newtonsoft.Json.Linq;
using Xunit;

namespace JalsaVan.Tests
{
    public class ClientConfigTests
    {
        /// <summary>
        /// The constructor deletes this file so each test begins without one.
        /// </summary>
        private static readonly string ConfigPath = Utils.GetPath(Global.configName);

        public ClientConfigTests()
        {
            File.Delete(ConfigPath);
        }

        [Fact]
        public void FirstLoadWritesFullDefaultFileThatLoadsBack()
        {
            ClientConfig config = ClientConfig.Load();

            Assert.True(File.Exists(ConfigPath));
            Assert.Equal(Global.systemVersion, config.ProgramUpdate.SystemVersion);
            Assert.Equal(1.61, config.IDCatch.IDBitmapRatio);
            Assert.NotNull(config.DiagnosisResultInfo);
            Assert.NotNull(config.MainDisplay);
            Assert.NotNull(config.WebJump);
            Assert.NotNull(config.MainSetting);
            Assert.NotNull(config.SaveReportImg);

            // A Rectangle must survive Save and a fresh Load.
            config.IDCatch.IDRectPosttion = new Rectangle(10, 20, 300, 40);
            ClientConfig.Save(config);
            Assert.Equal(new Rectangle(10, 20, 300, 40), ClientConfig.Load().IDCatch.IDRectPosttion);
        }

        [Fact]
        public void CalibrationFillsOnlyMissingSections()
        {
            // The C# literal writes the JSON string "\\d+", which parses to the regex \d+; only
            // the IDCatch section is present.
            File.WriteAllText(ConfigPath, "{\"IDCatch\":{\"IDRegex\":\"\\\\d+\",\"DiagnosisResultTimeOut\":3}}");

            ClientConfig.Calibration();

            ClientConfig config = ClientConfig.Load();
            Assert.Equal("\\d+", config.IDCatch.IDRegex);
            // Values in the file win over defaults: the timeout stays 3, where a rewritten file
            // gets 10, while missing sections take defaults such as a GetUrlInterval of 60.
            Assert.Equal(3, config.IDCatch.DiagnosisResultTimeOut);
            Assert.Equal(60, config.SaveReportImg.GetUrlInterval);
            Assert.NotNull(config.DiagnosisResultInfo);
            Assert.NotNull(config.WebJump);
        }

        [Fact]
        public void UnparseableFileLoadsEmptyAndCalibrationReplacesIt()
        {
            File.WriteAllText(ConfigPath, "{ not json");

            // Load does not throw on bad JSON; it returns a config whose IDCatch is null.
            Assert.Null(ClientConfig.Load().IDCatch);

            ClientConfig.Calibration();

            JObject written = JObject.Parse(File.ReadAllText(ConfigPath));
            // Calibration replaces the bad file with a full default one holding seven top-level
            // sections.
            Assert.Equal(7, written.Count);
            Assert.Equal(10, ClientConfig.Load().IDCatch.DiagnosisResultTimeOut);
        }
    }
}
