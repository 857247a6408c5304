namespace DorteVan
{
    using System.Collections.Generic;

    /// <summary>
    /// Implemented by the application to receive the command line of a second instance.
    /// </summary>
    public interface ISingleInstanceApp
    {
        /// <summary>
        /// The argument list contains the command line passed to the second instance.
        /// </summary>
        bool SignalExternalCommandLineArgs(IList<string> args);
    }
}
