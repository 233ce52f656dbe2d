/*
 * Plain data holder for a code, a name, resolution text and numeric hight and Width values.
 */
namespace JalsaVanMain.Mode
{
    public class MonitorData
    {
        public int code { get; set; }
        public string name { get; set; }

        public string resolution { get; set; }

        public double hight { get; set; }

        public double Width { get; set; }
    }
}
