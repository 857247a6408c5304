/*
 * Loads the user's document settings from the publishing config file into static fields and writes
 * them back. InitializeDocUserConfig reads the file. When that read yields null, it writes a fresh
 * config holding one default Document. Otherwise it keeps the loaded config and exposes its first
 * Document through the static document field. SaveUserDocumentConfig serializes the shared static
 * config under a lock, encrypting the protected values only while the file is written. Every
 * method apart from the constructor catches its own exceptions and logs the message, returning
 * false or null where it has a return value.
 */
using System;
using System.Threading;
using System.IO;
using System.Xml.Serialization;


namespace SeldaTra
{
    public class DocUserConfig
    {
        /// <summary>
        /// Shared by every instance and by the static save path. SaveDocConfig serializes this
        /// object, so it must be set before any save.
        /// </summary>
        static DocumentsConfig Documentconfig = null;

        /// <summary>
        /// First Document of Documentconfig. It is null before initialization or when the loaded
        /// config holds no documents.
        /// </summary>
        public static Document document = null;

        /// <summary>
        /// Clears both static fields, so creating a new instance discards settings loaded through
        /// an earlier one until InitializeDocUserConfig runs again.
        /// </summary>
        public DocUserConfig()
        {
            Documentconfig = null;
            document = null;
        }
        /// <summary>
        /// Serializes concurrent SaveDocConfig calls so that two writers never open the config file
        /// at the same time.
        /// </summary>
        static object LOCK = new object();

        /// <summary>
        /// add new atribute or chage the configration of DAT's
        /// </summary>
        /// <param name="pstrDocumentConfigFileName">config file path</param>
        public void InitializeDocUserConfig(string pstrDocumentConfigFileName)
        {
            try
            {
                Helper.WriteToLogFile("InitializeDocUserConfig::pstrDocumentConfigFileName::" + pstrDocumentConfigFileName);
                // A null result means the read failed or produced nothing, and the file is then
                // replaced by defaults.
                DocumentsConfig currentConfig = ReadUserDocumentConfig(pstrDocumentConfigFileName);
                if (currentConfig == null)
                {
                    Helper.GetDocumentPublishingConfigFile(true);
                    // The save happens inside this call, so afterwards the file on disk holds a
                    // single default Document.
                    InitializeDocUserConfigWithDefaultValues(Helper.GetDocumentPublishingConfigFile());
                }
                else
                { InitializeDocUserConfig(currentConfig); }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("InitializeDocUserConfig " + ex.Message);
            }
        }

        /// <summary>
        /// set  default document config values
        /// </summary>
        /// <param name="pstrDocumentConfigFileName"></param>
        /// <returns></returns>
        private bool InitializeDocUserConfigWithDefaultValues(string pstrDocumentConfigFileName)
        {
            try
            {
                // Replaces any loaded config. The new Document's constructor supplies all default
                // values, and it becomes the only entry in Documents.
                Documentconfig = new DocumentsConfig();

                document = new Document();
                Documentconfig.Documents.Add(document);

                // Returns false if writing failed; the in-memory defaults stay set either way.
                bool ret = SaveUserDocumentConfig();

                return ret;
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("InitializeDocUserConfigWithDefaultValues " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// get doc info from file
        /// </summary>
        /// <param name="ConfigFile">file path</param>
        private void InitializeDocUserConfig(DocumentsConfig ConfigFile)
        {
            try
            {
                // The loaded config becomes the shared state that later saves write out.
                Documentconfig = ConfigFile;

                document = GetDocumentDetails();
            }

            catch (Exception ex)
            {
                Helper.WriteToLogFile("InitializeDocUserConfig " + ex.Message);
            }
        }

        /// <summary>
        /// read document config file
        /// </summary>
        /// <param name="pstrDocumentConfigFileName"></param>
        /// <returns></returns>
        private DocumentsConfig ReadUserDocumentConfig(string pstrDocumentConfigFileName)
        {
            try
            {
                Serializer Serializer = new Serializer();
                // Exceptions from reading or deserializing are logged and turned into null, which
                // the caller treats as a missing config.
                return Serializer.ReadDocumentsConfig(Helper.GetDocumentPublishingConfigFile());
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("ReadUserDocumentConfig " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// get single doc info
        /// </summary>
        /// <returns></returns>
        private Document GetDocumentDetails()
        {
            try
            {
                // Example: a config with three documents yields the first one, while an empty or
                // null list falls through to return null.
                if (Documentconfig != null && Documentconfig.Documents != null)
                {
                    // The return inside the loop means only the first element is ever looked at.
                    foreach (Document user in Documentconfig.Documents)
                    {
                        return user;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("GetDocumentDetails " + ex.Message);
            }
            return null;
        }

        /// <summary>
        /// call function to bind doc config info to path
        /// </summary>
        /// <returns></returns>
        public static bool SaveUserDocumentConfig()
        {
            try
            {
                return SaveDocConfig(Helper.GetDocumentPublishingConfigFile());
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SaveUserDocumentConfig " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// binding doc info to path
        /// </summary>
        /// <returns></returns>
        private static bool SaveDocConfig(string pstrDocumentConfigFileName)
        {
            try
            {
                // Logged before entering the lock, so a long wait shows up in the log.
                Helper.WriteToLogFileForLock("Waiting For Lock to Acquire SaveDocConfig LOCK", LoggingLevel.ImportantMessages);

                lock (LOCK)
                {
                    // The static field is read once inside the lock, so the same object is
                    // encrypted, written and decrypted even if Documentconfig is reassigned
                    // meanwhile.
                    DocumentsConfig drfConfig = Documentconfig;
                    if (drfConfig != null)
                    {
                        System.IO.TextWriter tw = null;
                        try
                        {
                            Helper.WriteToLogFileForLock("Lock SaveDocumentsConfig LOCK", LoggingLevel.ImportantMessages);
                            // Encrypts the protected string fields in place. The object is shared,
                            // so it must be decrypted again on every path below, or other readers
                            // would see ciphertext.
                            drfConfig.Encrypt();
                            XmlSerializer x = new XmlSerializer(typeof(DocumentsConfig));
                            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                            // FileMode.Create truncates an existing file, and FileShare.Read lets
                            // others open it for reading during the write.
                            tw = new StreamWriter(new System.IO.FileStream(pstrDocumentConfigFileName, System.IO.FileMode.Create, System.IO.FileAccess.ReadWrite, System.IO.FileShare.Read));
                            x.Serialize(tw, drfConfig, ns);
                            // Restores plaintext in memory before reporting success.
                            drfConfig.Decrypt();
                            return true;
                        }
                        catch (Exception ex)
                        {
                            // Restores plaintext after a failure in encryption, file opening or
                            // serialization.
                            drfConfig.Decrypt();
                            Helper.WriteToLogFile("SaveDocConfig ex=Lock" + ex.Message);
                        }
                        finally
                        {
                            Helper.WriteToLogFileForLock("Released Lock SaveDocumentsConfig LOCK", LoggingLevel.ImportantMessages);

                            // tw stays null when the stream could not be created. Otherwise this
                            // block also runs after return true, so the file is flushed and closed
                            // before the caller sees success.
                            if (tw != null)
                            {
                                tw.Flush();
                                tw.Close();
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SaveDocConfig ex" + ex.Message);
            }
            // Reached when Documentconfig is null or when any step threw.
            return false;
        }
    }
}
