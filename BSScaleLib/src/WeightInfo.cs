/*
 * Holds one scale reading: magnitude, stability, net/gross type, unit and a revision count.
 * Plugins build one per parsed frame and hand out copies through Clone. The constructors set every
 * enum to Unknown unless given a stability.
 */
using System;

namespace BSScaleLib
{
	public class WeightInfo: System.ICloneable
	{
		public decimal Weight { get; set; }
		public StableState StableState { get; set; }
		public WeightType WeightType { get; set; }
		public WeightUnit WeightUnit { get; set; }
		/// <summary>
		/// The scale's count of weighings, for scales that number them; 0 otherwise.
		/// </summary>
		public ulong Revision { get; set; }
		/// <summary>
		/// Copies all five properties into a new object, so the copy can be changed without
		/// touching the source.
		/// </summary>
		public object Clone()
		{
			return new WeightInfo
			{
				Weight = this.Weight,
				StableState = this.StableState,
				WeightType = this.WeightType,
				WeightUnit = this.WeightUnit,
				Revision = this.Revision,
			};
		}

		/// <summary>
		/// Revision keeps its default of 0 in every constructor.
		/// </summary>
		public WeightInfo()
		{
			Weight = 0;
			
			StableState = StableState.Unknown;
			WeightType = WeightType.Unknown;
			WeightUnit = WeightUnit.Unknown;

		}

		public WeightInfo(decimal weight)
		{
			Weight = weight;
			
			StableState = StableState.Unknown;
			WeightType = WeightType.Unknown;
			WeightUnit = WeightUnit.Unknown;

		}

		/// <summary>
		/// The emulator builds its readings with this overload.
		/// </summary>
		public WeightInfo(decimal weight, StableState isStable)
		{
			Weight = weight;

			StableState = isStable;
			WeightType = WeightType.Unknown;
			WeightUnit = WeightUnit.Unknown;

		}

		/// <summary>
		/// Compares all five fields. The cast throws InvalidCastException when obj is not a
		/// WeightInfo.
		/// </summary>
		public override bool Equals(object obj)
		{
			if(obj == null) return false;
			if (ReferenceEquals(this, obj)) return true;
			var other = (WeightInfo) obj;
			return (Weight == other.Weight) && (StableState == other.StableState) && (WeightType == other.WeightType) && (WeightUnit == other.WeightUnit) && (Revision == other.Revision);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
