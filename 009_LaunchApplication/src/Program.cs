/*
 * A Windows Forms entry point that does its work and exits without showing a form. When any
 * command-line argument contains either upgrade keyword, it only checks for a running "DorteVan"
 * process and, if one is found, starts the DorteVan executable beside this one with the upgrade
 * argument. Otherwise it kills running DorteVan and FenroDorSync processes, deletes the sync
 * configuration folder, then opens the document's application path in Explorer.
 */
using SeldaTra;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;


namespace Launch_Application
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            StringBuilder stringBuilder = new StringBuilder();

            // Arguments are joined one per line so a single Contains check covers all of them,
            // including the executable path that comes first.
            string[] args = Environment.GetCommandLineArgs();
            foreach (string arg in args)
            {
                stringBuilder.AppendLine(arg);
            }
            string joinedArgs = stringBuilder.ToString();
            if (joinedArgs != string.Empty && 
                (joinedArgs.Contains("UPGRADEMFW") || joinedArgs.Contains("UPGRADEOFFICECHAT")))
            {
                bool isDorteVanInstance = false;
                // If listing processes throws, the flag stays false and nothing is started.
                try
                {
                    Process[] processes = Process.GetProcesses();
                    foreach (Process process in processes)
                    {
                        if (process.ProcessName == "DorteVan")
                        {
                            isDorteVanInstance = true;
                            break;
                        }

                    }
                }
                catch { }
                if (isDorteVanInstance)
                {
                    SeldaTra.DocumentConfiguration documentConfiguration = new DocumentConfiguration();
                    documentConfiguration.GetDocumentDetails();

                    string newPath = Assembly.GetExecutingAssembly().Location;
                    // The sibling path comes from swapping this program's file name, e.g.
                    // C:\App\Launch Application.exe becomes C:\App\DorteVan.exe.
                    newPath = newPath.Replace("Launch Application.exe", "DorteVan.exe");
                    if (newPath != string.Empty)
                        Process.Start(newPath, "UPGRADEMFW");
                    isDorteVanInstance = false;
                    return;
                }
                return;
            }
            // Kills and folder deletion share one try, so an exception stops the remaining steps
            // silently, yet the Explorer step below still runs.
            try
            {
                Process[] processes = Process.GetProcesses();
                foreach (Process process in processes)
                {
                    if (process.ProcessName == "DorteVan" || 
                        process.ProcessName == "FenroDorSync")
                    {
                        process.Kill();
                    }
                }
                if (System.IO.Directory.Exists(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH))
                {
                    System.IO.Directory.Delete(Constants.FENRODORSYNC_CONFIG_FOLDER_PATH, true);
                }
            }
            catch { }
            try
            {
                SeldaTra.DocumentConfiguration documentConfiguration = new DocumentConfiguration();
                SeldaTra.Document document = documentConfiguration.GetDocumentDetails();
                string mangoFolderPath = string.Empty;
                if (document != null)
                    mangoFolderPath = document.fenroDorApplicationPath;

                // The path stays empty when no document is returned, and Explorer is then not
                // started; exceptions here are logged instead of rethrown.
                if (mangoFolderPath != string.Empty)
                    Helper.StartProcess("explorer.exe", mangoFolderPath, true, false);
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("Launch_Application ex ::" + ex.Message, LoggingLevel.Error, null, true);
            }
        }
    }
}
