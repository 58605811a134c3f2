using System.Data;

namespace Bralerio.Shared.Report
{
    /// <summary>
    /// A data source that fills a report from its process parameters.
    /// </summary>
    public interface IProcessReportData
    {
        DataSet ProcessReportData(ProcessParameters processParameters);
    }
}
