/*
 * Pairs a dropout reason's API value with its display text, which ToString returns for list
 * controls.
 */
using System;

namespace HonestSign.Models
{
    [Serializable()]
    public class DropoutReason
    {
    public string ApiName { get; private set; }
    public string FrendlyName { get; private set; }

    public DropoutReason(string apiName, string frendlyName)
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
