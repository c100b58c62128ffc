namespace TorteMex.PPS.Plugin.RF7800S.GpsAudioReport
{
    /// <summary>
    /// Supplies localized display names for PttEnum values.
    /// </summary>
    static class PttEnumExtension
    {
        /// <summary>
        /// Display PTT enum string
        /// </summary>
        /// <param name="ptt"></param>
        /// <param name="dummy"></param> // dummy to fix recursive call
        /// <returns></returns>
        public static string ToString(this PttEnum ptt, int dummy)
        {
            string enumString = string.Empty;
            switch (ptt)
            {
                case PttEnum.OK_PTT2: enumString = GpsAudioReportResource.PttEnum_OK_PTT2; break;
                case PttEnum.PTT1_PTT2: enumString = GpsAudioReportResource.PttEnum_PTT1_PTT2; break;
            }
            // Values outside the enum return an empty string.
            return enumString;
        }
    }
}
