/*
 * Pairs a report status's API value with its display text, which ToString returns for list
 * controls.
 */
using System;

namespace HonestSign.Models
{
    [Serializable()]
    public class ReportStatus
    {
        public string ApiName { get; private set; }
        public string FrendlyName { get; private set; }

        public ReportStatus(string apiName, string frendlyName)
        {
            ApiName = apiName;
            FrendlyName = frendlyName;
        }

        public override string ToString()
        {
            return FrendlyName;
        }
    }
}
