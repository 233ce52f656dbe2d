/*
 * Shape of an OCR response: a count, a status text and a list of per-file results, each pairing a
 * file name with its recognised text.
 */
using System.Collections.Generic;

namespace JalsaVanMain.Mode
{
    internal class PaddleOCR_Data
    {
    }

    public class PaddleOCR_Data_Response
    {
        public int count { get; set; }

        public string status { get; set; }

        public List<PaddleOCR_Data_Response_results> results { get; set; }
    }

    public class PaddleOCR_Data_Response_results
    {
        public string FileName { get; set; }

        //OCR识别结果
        public string Result { get; set; }
    }
}
