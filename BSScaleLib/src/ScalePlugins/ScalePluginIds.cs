using System;

namespace BSScaleLib.ScalePlugins.MassaK_PTB
{
    /// <summary>
    /// Massa-K scales of the PTB series: they number their weighings (WeightInfo.Revision).
    /// </summary>
    public class Scale
    {
        public static Guid Guid
        {
            get { return new Guid("{3C0E6F5A-6B57-4B7E-9C7D-2F4A51D0B6E1}"); }
        }
    }
}

namespace BSScaleLib.ScalePlugins.CAS_PB
{
    /// <summary>
    /// CAS scales of the PB series: they number their weighings (WeightInfo.Revision).
    /// </summary>
    public class Scale
    {
        public static Guid Guid
        {
            get { return new Guid("{8E51A0C2-27D4-4F0B-A3E6-90C4B7D21F58}"); }
        }
    }
}
