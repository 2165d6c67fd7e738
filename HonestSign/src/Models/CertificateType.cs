/*
 * Pairs a certificate document type's API value with its display text, which ToString returns for
 * list controls.
 */
using System;

namespace HonestSign.Models
{
    [Serializable()]
    public class CertificateType
    {
        public string ApiName { get; private set; }
        public string FrendlyName { get; private set; }

        public CertificateType(string apiName, string frendlyName)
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
