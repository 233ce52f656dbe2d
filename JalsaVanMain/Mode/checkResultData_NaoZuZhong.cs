/*
 * Holds an error code and message, both as text.
 */
namespace JalsaVanMain.Mode
{
    public class checkResultData_NaoZuZhong
    {
        public string errCode { get; set; }
        public string errMsg { get; set; }
    }
}
