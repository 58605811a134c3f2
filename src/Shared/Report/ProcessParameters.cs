using System.Collections.Generic;

namespace Bralerio.Shared.Report
{
    /// <summary>
    /// The named inputs of a report call, looked up by name.
    /// </summary>
    public class ProcessParameters
    {
        private Dictionary<string, ProcessParameter> parameters = new Dictionary<string, ProcessParameter>();

        /// <summary>
        /// Adds the parameter of that name with the value given.
        /// </summary>
        public void Add(string name, object value)
        {
            parameters.Add(name, new ProcessParameter(value));
        }

        /// <summary>
        /// Returns the parameter of that name, or null when there is none.
        /// </summary>
        public ProcessParameter Item(string name)
        {
            ProcessParameter parameter = null;
            parameters.TryGetValue(name, out parameter);
            return parameter;
        }
    }
}
