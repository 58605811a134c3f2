namespace Bralerio.AppServices.Exception
{
    /// <summary>
    /// The error that the application services throw, such as for an unknown method name.
    /// </summary>
    public class Exception : System.Exception
    {
        public Exception(string message) : base(message)
        {
        }
    }
}
