/*
 * Data holders for check and diagnosis results, with every field kept as a string, including dates
 * and statuses, so nothing here parses or checks formats.
 */
using System.Collections.Generic;

namespace JalsaVanMain.Mode
{
    public class checkResultData
    {
        public string studyUID { get; set;}

        public string checkResult { get; set; }

        public string checkResultWhole { get; set; }

        public string checkFullMsg { get; set; }

        public string checkStatus { get; set; }

        public string checkDate { get; set; }

        public string checkModality { get; set; }

        public string checkUrl { get; set; }

        public string checkPatientName { get; set; }

    }
    /// <summary>
    /// Carries the same kind of study, patient, time, modality and status details as
    /// checkResultData, but under different member names.
    /// </summary>
    public class DiagnosisResult
    {
        public string Result { get; set; }
        public string StudyInstanceUID { get; set; }

        public string PatientName { get; set; }

        public string CompletedTime { get; set; }

        public string Modality { get; set; }
        public string Status { get; set; }
    }

    public class DiagnosisResultList
    {
        /// <summary>
        /// Stays null until assigned, so callers must check it before iterating.
        /// </summary>
        public List<DiagnosisResult> data { get; set; }
    }


}
