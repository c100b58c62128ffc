/*
 * Reportable, XML-exportable plan data holding SWODs as a flat int array and MWODs as a jagged int
 * array, each with its own enable flag.
 */
using TorteMex.PPS.CPA.Contracts;

namespace TorteMex.PPS.Core.Contracts {
    public interface ICommonWordsOfDay : ICommunicationPlanData2, IReportable, IExportableToXml {
        bool SWODEnabled { set; get; }
        int[] SWODs { set; get; }
        bool MWODEnabled { set; get; }
        int[][] MWODs { set; get; } 
    }
}
