using System;
using System.IO;

namespace BSScaleLib.ScalePlugins.Emulator {
    /// <summary>
    /// Весы-эмулятор, простой синус
    /// </summary>
    public class Scale : IScale {

        /// <summary>
        /// Наименование весов, отображаемое в настройках библиотеки
        /// </summary>
        public string GetFriendlyName() {
            return "Эмулятор весов";
        }

        #region IScale Members

        public Guid Id {
            get { return new Guid( "{B24F5945-4511-485A-B853-E722D38F1252}" ); }
        }

        public static Guid EmulatorId {
            get { return new Guid( "{B24F5945-4511-485A-B853-E722D38F1252}" ); }
        }

        private int m_degrees;
        private WeightInfo m_weightInfo;
        private int m_ticks;
        private readonly Random m_rnd = new Random();

        public WeightInfo GetWeightInfo() {
            var now = Environment.TickCount;

            // Readings are cached for 500 ms of Environment.TickCount; the first one is made at once,
            // whatever the counter shows. The subtraction still gives the true gap when TickCount
            // wraps past int.MaxValue.
            if ( m_weightInfo != null && now - m_ticks < 500 )
                return (WeightInfo)m_weightInfo.Clone();

            m_ticks = now;
            
            // One degree per fresh reading; m_degrees runs 0..180 and then restarts at 0, so the weight
            // climbs from 0 to 10 and back to 0 over the half wave. Example: m_degrees = 90 gives
            // 10.000.
            double d = m_degrees * ( Math.PI / 180.0 ); // 1 дегр. шаг

            m_degrees++;

            if ( m_degrees > 180 )
                m_degrees = 0;

            // Next(0, 10) returns 0..9, so only 6..9 count as stable, which is four chances in
            // ten.
            m_weightInfo = new WeightInfo( Math.Round( (decimal)( Math.Sin( d ) * 10 ), 3 ), m_rnd.Next( 0, 10 ) > 5 ? StableState.Stable : StableState.Unstable );

            return (WeightInfo)m_weightInfo.Clone();
        }

        /// <summary>
        /// В эмуляторе этот метод не используется. Это просто имплементация метода интерфейса.
        /// </summary>
        public void SetStream( Stream stream ) {

        }
        #endregion
    }
}
