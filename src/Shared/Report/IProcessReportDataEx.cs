using System.Data;

namespace Bralerio.Shared.Report
{
    /// <summary>
    /// A data source that fills a report by the named method from its process parameters.
    /// </summary>
    public interface IProcessReportDataEx
    {
        DataSet ProcessReportDataEx(ProcessParameters processParameters, string methodName);
    }
}
