/*
 * Finds scale plugins by reflection and caches one instance of each in a static list, which
 * GetScaleById searches by Guid. The list is filled on the first lookup and rebuilt with fresh
 * instances on each Enumerate call. Until then, repeated lookups for the same id return the same
 * shared object.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BSScaleLib
{
    public class ScaleEnumerator
    {
        private static ScaleEnumerator mS_Enumerator;

        private static List<IScale> mS_scales;

        public ScaleEnumerator()
        {
        }

        public static ScaleEnumerator Instanse
        {
            get
            {
                if (mS_Enumerator == null) mS_Enumerator = new ScaleEnumerator();
                return mS_Enumerator;
            }
        }

        public static List<IScale> Enumerate()
        {
            mS_scales = new List<IScale>();
            var isinterface = typeof(IScale);
            foreach (
                var itype in
                    typeof (ScaleEnumerator).Assembly.GetTypes().Where(
                        x => x.GetInterfaces().Contains(isinterface)))
            {
                // Each plugin type needs a public parameterless constructor for
                // Activator.CreateInstance.
                var instance = Activator.CreateInstance(itype) as IScale;
                mS_scales.Add(instance);
            }
            return mS_scales;
        }

        public static int Count
        {
            get
            {
                // Zero until the first enumeration has run.
                if (mS_scales == null) return 0;
                return mS_scales.Count;
            }
        }

        public static IScale GetScaleById(string guidString)
        {
            if (string.IsNullOrEmpty(guidString)) return null;
            // A string that is not a valid Guid makes the Guid constructor throw FormatException.
            return GetScaleById(new Guid(guidString));
        }

        public static IScale GetScaleById(Guid guid)
        {
            if (mS_scales == null) Enumerate();
            return mS_scales.FirstOrDefault(x => x.Id == guid);
        }
    }
}
