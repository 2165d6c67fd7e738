/*
 * Produces synthetic readings without any device: weight follows a sine curve and stability is
 * random, so ScaleControl can poll it with no serial port.
 */
using System;
using GuiLib.Scale;
using System.IO;



namespace GuiLib.ScalePlugins.Emulator
{
    public class Scale : IScale
    {
        #region IScale

        #region IScale. Properties

        public Guid Id
        {
            get { return EmulatorId; }
        }

        #endregion

        #region IScale. Methods

        public string GetFriendlyName()
        {
            return "Эмулятор весов";
        }

        private int m_r;
        private readonly Random m_rnd = new Random();

        public WeightInfo GetWeightInfo()
        {
            // Converts m_r from degrees to radians. m_r runs 0 to 180 and wraps, so weights rise
            // from 0 to 10 and fall back; for example, 30 gives sin 0.5 and a weight of 5.000.
            double a = m_r*0.017453292519943295;
            m_r++;
            if(m_r > 180)
            {
                m_r = 0;    
            }

            // Stable when Next returns 6 to 9, four outcomes in ten.
            return new WeightInfo(decimal.Round((decimal)(Math.Sin(a) * 10), 3), m_rnd.Next(0,10) > 5? StableState.Stable: StableState.Unstable);
        }

        /// <summary>
        /// Ignores the stream, since readings need no device.
        /// </summary>
        public void SetStream(Stream stream)
        {
        }

        #endregion

        #endregion

        public static Guid EmulatorId
        {
            get { return new Guid("{b24f5945-4511-485a-b853-e722d38f1252}"); }
        }
    }
}
