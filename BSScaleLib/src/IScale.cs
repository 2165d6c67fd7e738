/*
 * Defines the contract each scale driver meets: a fixed Id, a display name, the latest WeightInfo,
 * and SetStream to attach its byte stream, plus enums describing a reading.
 */
using System;
using System.IO;

namespace BSScaleLib
{
    public enum StableState
    {
        Unknown = 0,
        Stable = 1,
        Unstable = 2,
        Overload = 3
    }

    public enum WeightUnit
    {
        Unknown = 0,
        kg = 1,
        g = 2,
        lb = 3,
        oz = 4,
        mg = 5,
        ct = 6,
    }

    public enum WeightType
    {
        Unknown = 0,
        Net = 1,
        Gross = 2,
    }

    public interface IScale
    {
        Guid Id { get; }

        string GetFriendlyName();

        WeightInfo GetWeightInfo();

        void SetStream( Stream stream );
    }
}
