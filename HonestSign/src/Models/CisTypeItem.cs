/*
 * Pairs a code type's API value with its display text, which ToString returns for list controls.
 */
using System;

namespace HonestSign.Models
{
    [Serializable()]
    public class CisTypeItem
    {
        public string ApiName { get; private set; }
        public string FrendlyName { get; private set; }

        public CisTypeItem(string apiName, string frendlyName)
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
