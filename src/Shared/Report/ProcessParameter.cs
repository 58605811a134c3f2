namespace Bralerio.Shared.Report
{
    /// <summary>
    /// One named input of a report call; Value is the object the caller gave.
    /// </summary>
    public class ProcessParameter
    {
        private object parameterValue = null;

        public ProcessParameter(object value)
        {
            parameterValue = value;
        }

        public object Value
        {
            get
            {
                return parameterValue;
            }
        }
    }
}
