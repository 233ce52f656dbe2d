namespace JalsaVanMain.Mode
{
    /// <summary>
    /// One image of the report image reply: its file name and its content as base64.
    /// </summary>
    public class ReportImgData
    {
        public string fileName { get; set; }

        public string content { get; set; }
    }
}
