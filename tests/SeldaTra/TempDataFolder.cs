using System;
using System.IO;
using SeldaTra;
using Xunit;

namespace FenroDor.Tests.SeldaTraTests
{
    /// <summary>
    /// Points the program's data folder at a fresh temp folder for each test, so no test writes
    /// outside it. Tests that use it share one collection: the data folder is process-wide state.
    /// </summary>
    public abstract class TempDataFolder : IDisposable
    {
        protected readonly string Root;
        private readonly string mstrOldAppData;

        protected TempDataFolder()
        {
            Root = Path.Combine(Path.GetTempPath(), "seldatra-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Root);
            mstrOldAppData = Constants.FENRODOR_APPDATA_PATH;
            Constants.FENRODOR_APPDATA_PATH = Root;
            new DocUserConfig();
        }

        public void Dispose()
        {
            new DocUserConfig();
            Constants.FENRODOR_APPDATA_PATH = mstrOldAppData;
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }

    [CollectionDefinition(Name, DisableParallelization = true)]
    public class DataFolderCollection
    {
        public const string Name = "SeldaTra data folder";
    }
}
