using System;

namespace TorteMex.PPS.Plugin.RF7800S.AudioPromptsDownloadTool
{
    /// <summary>
    /// The CVSD codec and raw CVSD file of TorteMex.SUS.Radio, taken with this plug-in's CvsdMode
    /// and SoundManagerException, which SoundFileConverter and SoundManager use.
    /// </summary>
    public class CvsdFile : TorteMex.SUS.Radio.CvsdFile
    {
        public void Create(string fileName, CvsdMode cvsdMode)
        {
            try
            {
                base.Create(fileName, (TorteMex.SUS.Utility.CvsdMode)(int)cvsdMode);
            }
            catch (TorteMex.SUS.Utility.SoundManagerException e)
            {
                throw new SoundManagerException(fileName, e.Message, e.InnerException);
            }
        }

        public new void Open(string fileName)
        {
            try
            {
                base.Open(fileName);
            }
            catch (TorteMex.SUS.Utility.SoundManagerException e)
            {
                throw new SoundManagerException(fileName, e.Message, e.InnerException);
            }
        }
    }
}
