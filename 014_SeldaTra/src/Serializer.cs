/*
 * Reads and writes the application's configuration objects as XML files with XmlSerializer, with
 * one save and one read method per config type. Most reads return a fresh default object when the
 * file is absent and null when reading or parsing fails, and every save reports the outcome as a
 * bool. Some types call their own Encrypt before being written and Decrypt after being written or
 * read, so callers keep plain values. The local cache file is instead encrypted as a whole through
 * Crypto. The sites, account, documents, drafts, recent-list and settings methods, the
 * site-dictionary read and both Office methods share one static lock; the remaining methods run
 * without it.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using ICSharpCode.SharpZipLib.Zip;
using System.Threading;
using HelperUtility = SeldaTra;
namespace SeldaTra
{    
    /// <summary>
    /// This Class used for serializing and deserializing the xml file
    /// </summary>
    public class Serializer
    {
        /// <summary>
        /// Default Cnostructor.
        /// </summary>
        public Serializer()
        {

        }
        /// <summary>
        /// Saves the local Cache settings to the LocalCacheConfig.xml file.
        /// </summary>
        /// <param name="poLocalCacheConfig">LocalCacheConfig object to be serialized</param>
        /// <param name="pstrSitesConfigFileName">LocalCacheConfig file to be saved.</param>
        /// <returns>True if operation succedes else returns false</returns>
        public bool SaveLocalCacheConfig(LocalCacheConfig poLocalCacheConfig, string pstrSitesConfigFileName)
        {
            // Serializes into memory first, encrypts that buffer as a whole with Crypto, and only
            // then opens the target file, so a failure in serialization or encryption returns
            // false before the existing file is opened or truncated.
            MemoryStream ms = null;
            StreamWriter streamWriter = null;
            try
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(LocalCacheConfig));
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                ms = new MemoryStream();
                xmlSerializer.Serialize(ms, poLocalCacheConfig, ns);
                // The returned string is the only thing written to disk, so the file holds Crypto
                // output rather than readable XML.
                string encryptedOutput = Crypto.TripleDESEncryptFile(ms);
                // FileMode.Create creates the file or replaces its old contents, and
                // FileShare.Read lets other handles read it while this one is writing.
                streamWriter = new StreamWriter(new FileStream(pstrSitesConfigFileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read));
                streamWriter.Write(encryptedOutput);
                return true;
            }
            catch
            {
                // Any exception from serialization, encryption or file access becomes false, and
                // the cause is not logged here.
                return false;
            }
            finally
            {
                // Closing the StreamWriter also closes the FileStream it wraps; after that the
                // memory buffer is released.
                if (streamWriter != null)
                {
                    streamWriter.Flush();
                    streamWriter.Close();
                }
                if (ms != null)
                {
                    ms.Flush();
                    ms.Close();
                }
            }
        }
        /// <summary>
        /// This method is used to Read the Local Cache Config.
        /// It deserializes the LocalCacheConfig.xml file if file is present
        /// else creates new LocalCacheConfig object.
        /// </summary>
        /// <param name="pstrLookUpDictConfigFileName">LocalCacheConfig.xml file</param>
        /// <returns>LocalCacheConfig object</returns>
        public LocalCacheConfig ReadLocalCacheConfig(string pstrLookUpDictConfigFileName)
        {
            FileStream fileStream = null;
            System.Xml.XmlTextReader xmlTextReader = null;
            try
            {
                // The whole file is decrypted into a string before any XML is parsed, so the file
                // must hold the encrypted text that SaveLocalCacheConfig produces.
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(LocalCacheConfig));
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                LocalCacheConfig oLocalCacheConfig;
                if (File.Exists(pstrLookUpDictConfigFileName))
                {
                    fileStream = new FileStream(pstrLookUpDictConfigFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    string decryptedOutput = Crypto.TripleDESDecrypt(fileStream);
                    xmlTextReader = new System.Xml.XmlTextReader(new StringReader(decryptedOutput));
                    // With XmlResolver set to null, the reader does not fetch external DTDs or
                    // entities named in the text; every reader in this class sets it the same way.
                    xmlTextReader.XmlResolver = null;
                    oLocalCacheConfig = (LocalCacheConfig)xmlSerializer.Deserialize(xmlTextReader);

                }
                else
                {
                    // A missing file is not an error: a default object is returned, so a first run
                    // works without any config file.
                    oLocalCacheConfig = new LocalCacheConfig();
                }
                return oLocalCacheConfig;
            }
            catch
            {
                // A decryption or parse failure yields null, which callers must handle separately
                // from a fresh default object.
                return null;
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
                if (xmlTextReader != null)
                {
                    xmlTextReader.Close();
                }
            }
        }

        /// <summary>
        /// This Method is used to Save the Sites Info to File.
        /// </summary>
        /// <param name="poSitesConfig">SitesConfig object to be serialized</param>
        /// <param name="pstrSitesConfigFileName">This is SitesConfig.xml file.</param>
        /// <returns>True if operation successed else returns false</returns>
        public bool SaveSitesConfig(SitesConfig poSitesConfig, string pstrSitesConfigFileName)
        {
            StreamWriter xmlTextWriter = null;
            bool isEncrypted = false;
            try
            {
                // The lock log lines come in three steps (waiting, taken, released), so the log
                // can show which caller held LOCK or waited for it.
                Helper.WriteToLogFileForLock("Waiting For Lock to Acquire SaveSitesConfig LOCK", LoggingLevel.ImportantMessages);
                // LOCK is the static object shared with the other sites, account and settings
                // methods, so this write cannot overlap a ReadSitesConfig running on another
                // thread.
                lock (LOCK)
                {
                    try
                    {
                            Helper.WriteToLogFileForLock("Lock SaveSitesConfig LOCK", LoggingLevel.ImportantMessages);
                            // The config is encrypted in place so the serializer writes the
                            // protected values; it is decrypted again after writing so the caller
                            // keeps plain values. If serialization throws, the catch decrypts the
                            // caller's object before reporting failure.
                            poSitesConfig.Encrypt();
                            isEncrypted = true;
                            XmlSerializer xmlSerializer = new XmlSerializer(typeof(SitesConfig));
                            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                            // FileMode.Create replaces any previous contents of the sites file as
                            // soon as it is opened.
                            xmlTextWriter = new StreamWriter(new FileStream(pstrSitesConfigFileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read));
                            xmlSerializer.Serialize(xmlTextWriter, poSitesConfig, ns);
                            poSitesConfig.Decrypt();
                            isEncrypted = false;
                    }
                    catch (Exception ex)
                    {
                        // The failure is logged and false is returned from inside the lock; the
                        // finally below still logs the release before the lock is left.
                        Helper.WriteToLogFile("SaveSitesConfig ex=Lock" + ex.Message, LoggingLevel.Errors, null, true);
                        if (isEncrypted)
                        {
                            poSitesConfig.Decrypt();
                        }
                        return false;
                    }
                    finally
                    {
                        Helper.WriteToLogFileForLock("Released Lock SaveSitesConfig LOCK", LoggingLevel.ImportantMessages);
                    }
                }
                // Reached only when the write inside the lock succeeded.
                return true;
            }
            catch
            {
                // Reached only when something outside the inner try throws, such as the log call
                // made before the lock is taken.
                return false;
            }
            finally
            {
                // Closing the StreamWriter also closes the FileStream it was built on.
                if (xmlTextWriter != null)
                {
                    xmlTextWriter.Flush();
                    xmlTextWriter.Close();
                }
            }
        }
        /// <summary>
        /// This Method is used to Read the SitesConfig object.
        /// It deserializes the SitesConfig.xml file if file is present
        /// else creates new SitesConfig object.
        /// </summary>
        /// <param name="pstrSitesConfigFileName">This is SitesConfig.xml file.</param>
        /// <returns>Returns SitesConfig object</returns>
        public SitesConfig ReadSitesConfig(string pstrSitesConfigFileName)
        {
            // Patches the file on disk before it is read, adding a Cookies element to each Site
            // that has none; this runs before LOCK is taken and ignores its own errors, including
            // a missing file.
            AddCookieAttribute(pstrSitesConfigFileName);
            // Stays null unless deserialization or the default branch assigns it, and the error
            // paths return whatever value it holds.
            SitesConfig poSitesConfig = null;
            FileStream fileStream = null;
            try
            {
                Helper.WriteToLogFileForLock("Waiting For Lock to Acquire ReadSitesConfig LOCK", LoggingLevel.ImportantMessages);
                lock (LOCK)
                {
                    try
                    {
                            Helper.WriteToLogFileForLock("Lock ReadSitesConfig LOCK", LoggingLevel.ImportantMessages);
                            XmlSerializer xmlSerializer = new XmlSerializer(typeof(SitesConfig));
                            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();

                            if (File.Exists(pstrSitesConfigFileName))
                            {
                                // FileShare.ReadWrite lets other handles keep the file open for
                                // writing, while saves made through this class still wait on LOCK.
                                fileStream = new FileStream(pstrSitesConfigFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                                System.Xml.XmlTextReader xmlTextReader = new System.Xml.XmlTextReader(fileStream);
                                xmlTextReader.XmlResolver = null;
                                // The values in the file are stored encrypted, so Decrypt runs
                                // right after deserialization; a missing file instead yields a new
                                // SitesConfig on which Decrypt is not called.
                                poSitesConfig = (SitesConfig)xmlSerializer.Deserialize(xmlTextReader);
                                poSitesConfig.Decrypt();

                            }
                            else
                            {
                                poSitesConfig = new SitesConfig();
                            }
                    }
                    catch (Exception ex)
                    {
                        // The error is logged and swallowed, and execution goes on to return
                        // poSitesConfig, which is null unless deserialization had already assigned
                        // it.
                        Helper.WriteToLogFile("ReadSitesConfig ex=Lock" + ex.Message, LoggingLevel.Errors, null, true);
                    }
                    finally
                    {
                        Helper.WriteToLogFileForLock("Released Lock ReadSitesConfig LOCK", LoggingLevel.ImportantMessages);
                    }
                }
                // This can be null when the inner catch ran, so a null result means the read
                // failed even though no exception reaches the caller.
                return poSitesConfig;
            }
            catch
            {
                return null;
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }
        }

        /// <summary>
        /// Writes the lookup dictionary config as XML after encrypting its values in place, without
        /// taking LOCK, and returns false on any failure.
        /// </summary>
        public bool SaveLookUpDictConfig(LookUpDictConfig pobjLookUpDictConfig, string pstrLookUpDictConfigFileName)
        {
            StreamWriter xmlTextWriter = null;
            bool isEncrypted = false;
            try
            {
                // Same encrypt, write, decrypt order as the sites save; a failed write decrypts the
                // object again.
                pobjLookUpDictConfig.Encrypt();
                isEncrypted = true;
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(LookUpDictConfig));
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                xmlTextWriter = new StreamWriter(new FileStream(pstrLookUpDictConfigFileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read));
                xmlSerializer.Serialize(xmlTextWriter, pobjLookUpDictConfig, ns);
                // isEncrypted is cleared before Decrypt, so if Decrypt itself throws, the catch
                // does not call it a second time.
                isEncrypted = false;
                pobjLookUpDictConfig.Decrypt();
                return true;
            }
            catch
            {
                // The restore runs only for a failure between Encrypt and clearing the flag; if
                // Encrypt itself throws, isEncrypted is still false and nothing is restored.
                if (isEncrypted)
                {
                    pobjLookUpDictConfig.Decrypt();
                }
                return false;
            }
            finally
            {
                if (xmlTextWriter != null)
                {
                    xmlTextWriter.Flush();
                    xmlTextWriter.Close();
                }
            }
        }
        
        /// <summary>
        /// Reads the lookup dictionary config without LOCK. Unlike most readers here it never
        /// returns null, because the catch returns whatever object poLookUpDictConfig holds, which
        /// starts as a fresh one.
        /// </summary>
        public LookUpDictConfig ReadLookUpDictConfig(string pstrLookUpDictConfigFileName)
        {
            LookUpDictConfig poLookUpDictConfig = new LookUpDictConfig();
            FileStream fileStream = null;
            try
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(LookUpDictConfig));
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();


                if (File.Exists(pstrLookUpDictConfigFileName))
                {
                    fileStream = new FileStream(pstrLookUpDictConfigFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    System.Xml.XmlTextReader xmlreader = new System.Xml.XmlTextReader(fileStream);
                    xmlreader.XmlResolver = null;
                    poLookUpDictConfig = (LookUpDictConfig)xmlSerializer.Deserialize(xmlreader);
                }
                else
                {
                    poLookUpDictConfig = new LookUpDictConfig();
                }
                // Decrypt runs after either branch, so a newly created default object also goes
                // through Decrypt.
                poLookUpDictConfig.Decrypt();

                return poLookUpDictConfig;
            }
            catch
            {
                // If reading or deserialization fails, the fresh object created at the top is
                // returned; if only Decrypt fails, the deserialized object is returned as it
                // stands.
                return poLookUpDictConfig;
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }
        }

        /// <summary>
        /// Writes the favorites config as plain XML, without encryption and without LOCK; any
        /// failure returns false without being logged.
        /// </summary>
        public bool SaveFavoritesConfig(FavoritesConfig pobjFavoritesConfig, string pstrSitesConfigFileName)
        {
            StreamWriter xmlTextWriter = null;
            try
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(FavoritesConfig));
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                xmlTextWriter = new StreamWriter(new FileStream(pstrSitesConfigFileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read));
                // FileMode.Create replaces the old contents when the file is opened.
                xmlSerializer.Serialize(xmlTextWriter, pobjFavoritesConfig, ns);
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                if (xmlTextWriter != null)
                {
                    xmlTextWriter.Flush();
                    xmlTextWriter.Close();
                }
            }
        }
        
        /// <summary>
        /// Reads the favorites config without LOCK: a missing file gives a new FavoritesConfig, and
        /// a file or parse error gives null. No Decrypt is applied.
        /// </summary>
        public FavoritesConfig ReadFavoritesConfig(string pstrFavoritesConfigFileName)
        {
            FileStream fileStream = null;
            try
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(FavoritesConfig));
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                FavoritesConfig poFavoritesConfig;

                // The existence check and the open are separate steps, so a file removed between
                // them throws, and the catch turns that into null.
                if (File.Exists(pstrFavoritesConfigFileName))
                {
                    fileStream = new FileStream(pstrFavoritesConfigFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    System.Xml.XmlTextReader xmlreader = new System.Xml.XmlTextReader(fileStream);
                    xmlreader.XmlResolver = null;
                    poFavoritesConfig = (FavoritesConfig)xmlSerializer.Deserialize(xmlreader);
                }
                else
                {
                    poFavoritesConfig = new FavoritesConfig();
                }
                return poFavoritesConfig;
            }
            catch
            {
                return null;
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }
        }

        /// <summary>
        /// This method is used to Read the Document Configuration file
        /// </summary>
        /// <param name="pstrDocumentsConfigFileName">Documents config file</param>
        /// <returns>DocumentsConfig Object</returns>
        public DocumentsConfig ReadDocumentsConfig(string pstrDocumentsConfigFileName)
        {
            FileStream fileStream = null;
            try
            {
                // Unlike the other readers, a missing file returns null here rather than a fresh
                // object.
                DocumentsConfig poDocumentsConfig = null;
                // Takes LOCK without the waiting, taken and released log lines used by the sites
                // and account methods.
                lock (LOCK)
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(DocumentsConfig));
                    XmlSerializerNamespaces ns = new XmlSerializerNamespaces();

                    if (File.Exists(pstrDocumentsConfigFileName))
                    {
                        try
                        {
                            fileStream = new FileStream(pstrDocumentsConfigFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                            System.Xml.XmlTextReader xmlreader = new System.Xml.XmlTextReader(fileStream);
                            xmlreader.XmlResolver = null;
                            poDocumentsConfig = (DocumentsConfig)xmlSerializer.Deserialize(xmlreader);
                            // Returning from inside the lock releases it on the way out; the outer
                            // finally then closes the stream.
                            poDocumentsConfig.Decrypt();
                            return poDocumentsConfig;
                        }
                        catch (Exception)
                        {
                            // On a read, parse or Decrypt failure the stream is closed here, and
                            // control leaves the lock and reaches the final return null.
                            if (fileStream != null)
                            {
                                fileStream.Close();
                            }
                        }
                    }
                }
            }
            catch
            {

            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }
            // Reached for a missing file, for a failure inside the lock, or for any exception the
            // empty outer catch absorbed.
            return null;
        }

        /// <summary>
        /// Reads the account config under LOCK, logging the lock steps, and decrypts it; unlike
        /// most readers, a damaged file gives an empty AccountConfig rather than null.
        /// </summary>
        public AccountConfig ReadAccountConfig(string pstrDocumentsConfigFileName)
        {
            // Null until deserialization assigns it; it is returned only when an exception escapes
            // the innermost handlers.
            AccountConfig poDocumentsConfig = null;
            FileStream fileStream = null;
            try
            {
                Helper.WriteToLogFileForLock("Waiting For Lock to Acquire ReadAccountConfig LOCK", LoggingLevel.ImportantMessages);
                lock (LOCK)
                {
                    try
                    {
                            Helper.WriteToLogFileForLock("Lock ReadAccountConfig LOCK", LoggingLevel.ImportantMessages);
                            XmlSerializer xmlSerializer = new XmlSerializer(typeof(AccountConfig));
                            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();

                            // There are three outcomes: a readable file gives the decrypted
                            // config, a missing file gives an empty AccountConfig, and an
                            // unreadable file also gives an empty AccountConfig after
                            // Helper.GetAccountPublishingConfigFile(true) has been called.
                            if (File.Exists(pstrDocumentsConfigFileName))
                            {
                                try
                                {
                                    fileStream = new FileStream(pstrDocumentsConfigFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                                    System.Xml.XmlTextReader xmlreader = new System.Xml.XmlTextReader(fileStream);
                                    xmlreader.XmlResolver = null;
                                    poDocumentsConfig = (AccountConfig)xmlSerializer.Deserialize(xmlreader);
                                    poDocumentsConfig.Decrypt();
                                    return poDocumentsConfig;
                                }
                                catch (Exception)
                                {
                                    // The stream is closed before calling into Helper, so this
                                    // method no longer holds the file open during that call.
                                    if (fileStream != null)
                                    {
                                        fileStream.Close();
                                    }
                                    Helper.GetAccountPublishingConfigFile(true);
                                    return new AccountConfig();
                                }
                            }
                            return new AccountConfig();
                    }
                    catch (Exception ex)
                    {
                        // Reached only if something outside the innermost try fails, such as
                        // building the serializer; the error is logged, and poDocumentsConfig,
                        // normally still null, is returned after the lock is released.
                        Helper.WriteToLogFile("ReadAccountConfig ex=Lock" + ex.Message, LoggingLevel.Errors, null, true);
                    }
                    finally
                    {
                        Helper.WriteToLogFileForLock("Released Lock ReadAccountConfig LOCK", LoggingLevel.ImportantMessages);
                    }
                }
                // Reached only through the logging catch above, because every other path returns
                // inside the lock.
                return poDocumentsConfig;
            }
            catch
            {
                return null;
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }
        }

        /// <summary>
        /// Static, so every Serializer instance shares this one lock. A C# lock can be re-entered
        /// by the thread that already holds it, so a holder that calls another locking method on
        /// the same thread does not block itself.
        /// </summary>
        static object LOCK = new object();
        /// <summary>
        /// Encrypts the account config in place, writes it as XML under LOCK, then decrypts it
        /// again; each failure inside the lock is logged and gives false.
        /// </summary>
        public bool SaveAccountConfig(AccountConfig poDocumentConfig, string pstrDocumentConfigFileName)
        {
            Helper.WriteToLogFileForLock("Waiting For Lock to Acquire SaveAccountConfig LOCK", LoggingLevel.ImportantMessages);
            lock (LOCK)
            {
            try
            {
                    Helper.WriteToLogFileForLock("Lock SaveAccountConfig LOCK", LoggingLevel.ImportantMessages);
                    bool isEncrypted = false;
                    StreamWriter xmlTextWriter = null;
                    try
                    {
                        // Encrypt has its own try, so a failure there returns false before the
                        // file is opened, which leaves the existing file untouched and skips any
                        // Decrypt.
                        poDocumentConfig.Encrypt();
                        isEncrypted = true;
                    }
                    catch (Exception exc)
                    {
                        Helper.WriteToLogFile("Serializer.cs SaveAccountConfig.cs " + exc.Message, LoggingLevel.Errors, null, true);

                        return false;
                    }
                    try
                    {
                        XmlSerializer xmlSerializer = new XmlSerializer(typeof(AccountConfig));
                        XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                        xmlTextWriter = new StreamWriter(new FileStream(pstrDocumentConfigFileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read));
                        xmlSerializer.Serialize(xmlTextWriter, poDocumentConfig, ns);
                        // Decrypt runs before isEncrypted is cleared, so if it throws, the catch
                        // below tries Decrypt once more.
                        poDocumentConfig.Decrypt();
                        isEncrypted = false;
                        return true;
                    }
                    catch (Exception e)
                    {
                        Helper.WriteToLogFile("Serializer.cs SaveAccountConfig.cs :: " + e.Message, LoggingLevel.Errors, null, true);
                        if (isEncrypted)
                        {
                            // A second failure while restoring is logged and swallowed, so the
                            // method still returns false instead of throwing.
                            try
                            {
                                poDocumentConfig.Decrypt();
                            }
                            catch (Exception dec_e)
                            {
                                Helper.WriteToLogFile("Serializer.cs - SaveAccountConfig.cs " + dec_e.Message, LoggingLevel.Errors, null, true);
                            }

                        }
                        return false;
                    }
                    finally
                    {
                        // This finally runs inside the lock, so the file is flushed and closed
                        // before LOCK is released.
                        if (xmlTextWriter != null)
                        {
                            xmlTextWriter.Flush();
                            xmlTextWriter.Close();
                        }
                    }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("SaveAccountConfig ex=Lock" + ex.Message, LoggingLevel.Errors, null, true);
            }
            finally
            {
                Helper.WriteToLogFileForLock("Released Lock SaveAccountConfig LOCK", LoggingLevel.ImportantMessages);
            }
            }
            // Reached only after the outer catch has handled an exception, so this false also
            // means failure.
            return false;
        }
        

        /// <summary>
        /// pstrPathType chooses the source: "LocalPath" reads a local file if it exists,
        /// "ServerPath" passes the string to XmlTextReader as a location, and any other value
        /// returns a new MOCVersionConfig. The comparison is exact and case-sensitive, so
        /// "localpath" takes the default branch. No Decrypt is applied.
        /// </summary>
        public MOCVersionConfig ReadMOCVersionConfig(string pstrMOCVersionConfigFileName, string pstrPathType)
        {
            FileStream fileStream = null;
            try
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(MOCVersionConfig));
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                MOCVersionConfig poMOCVersionConfig = null;

                if (pstrPathType == "LocalPath")
                {
                    // A missing local file leaves poMOCVersionConfig null, so this case returns
                    // null, while an unknown path type returns a default object.
                    if (File.Exists(pstrMOCVersionConfigFileName))
                    {
                        fileStream = new FileStream(pstrMOCVersionConfigFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                        System.Xml.XmlTextReader xmlreader = new System.Xml.XmlTextReader(fileStream);
                        xmlreader.XmlResolver = null;
                        poMOCVersionConfig = (MOCVersionConfig)xmlSerializer.Deserialize(xmlreader);
                    }
                }
                else if (pstrPathType == "ServerPath")
                {
                    // The XmlTextReader(string) constructor treats the argument as a URL or file
                    // path and opens it itself, so there is no existence check, and a source that
                    // cannot be reached throws, which the catch turns into null.
                    System.Xml.XmlTextReader xmlreader = new System.Xml.XmlTextReader(pstrMOCVersionConfigFileName);
                    xmlreader.XmlResolver = null;
                    poMOCVersionConfig = (MOCVersionConfig)xmlSerializer.Deserialize(xmlreader);
                }
                else
                {
                    poMOCVersionConfig = new MOCVersionConfig();
                }
                return poMOCVersionConfig;
            }
            catch
            {
                return null;
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }
        }
        
        /// <summary>
        /// Writes the version config as plain XML to a local file, without LOCK or encryption; any
        /// failure returns false.
        /// </summary>
        public bool SaveVersionConfig(MOCVersionConfig poMOCVersionConfig, string pstrMOCVersionConfigFileName)
        {
            StreamWriter xmlTextWriter = null;
            try
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(MOCVersionConfig));
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                xmlTextWriter = new StreamWriter(new FileStream(pstrMOCVersionConfigFileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read));
                xmlSerializer.Serialize(xmlTextWriter, poMOCVersionConfig, ns);
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                if (xmlTextWriter != null)
                {
                    xmlTextWriter.Flush();
                    xmlTextWriter.Close();
                }
            }
        }

        /// <summary>
        /// Updates a sites file in place: each Site element whose inner XML lacks the text Cookies
        /// gets a Cookies child holding an encrypted empty string, and the file is saved only if at
        /// least one element was added.
        /// </summary>
        public void AddCookieAttribute(string pstrSitesConfigFileName)
        {
            try
            {
                bool isAdded = false;
                XmlDocument xdoc = new XmlDocument();
                xdoc.XmlResolver = null;
                // Load throws for a missing or malformed file, and the empty catch at the end
                // turns that into a silent no-op.
                xdoc.Load(pstrSitesConfigFileName);
                
                XmlNodeList nodes = xdoc.GetElementsByTagName("Site");
                int i = 0;
                foreach (XmlNode uc in nodes)
                {
                    i++;
                    // This is a plain substring test on the Site's inner XML, so Cookies anywhere
                    // inside it counts as present: a Site containing <Cookies>x</Cookies> is
                    // skipped, while one containing only <URL> elements gets a new child.
                    if (!uc.InnerXml.Contains("Cookies"))
                    {
                        XmlElement node = xdoc.CreateElement("Cookies");
                        // The empty value is passed through TripleDESEncrypt with the key and IV
                        // from Helper, so the element holds encrypted text rather than empty text.
                        node.InnerText = Crypto.TripleDESEncrypt("", Helper.GetCryptoKey(), Helper.GetCryptoIV());
                        uc.AppendChild(node);
                        isAdded = true;
                    }
                }
                if (isAdded == true)
                {
                    // When nothing was added the save is skipped, so a file whose Sites all have
                    // Cookies is not rewritten.
                    xdoc.Save(pstrSitesConfigFileName);
                }
            }
            catch { 

            }
        }


        #region Office 365
        /// <summary>
        /// Saves the Office plugin's site settings into the account configuration rather than into
        /// a sites file.
        /// </summary>
        public bool SaveSitesConfigOfficePlugin(SitesConfigOffice poSitesConfig, string pstrSitesConfigFileName)
        {
            try
            {
                // Monitor.Enter with lockTaken, paired with the finally, releases LOCK only if it
                // was acquired; this is the same LOCK that the lock statements use.
                var lockTaken = false;
                try
                {
                    Monitor.Enter(LOCK, ref lockTaken);
                    // The settings go into the first account document of a new
                    // AccountConfiguration, which then saves itself.
                    AccountConfiguration myPublishAccountConfig = new AccountConfiguration(false);
                    // With no account documents nothing is saved, yet the method still returns
                    // true.
                    if (myPublishAccountConfig.accountDocuments.Count > 0)
                    {
                        AccountDocument objAccount = myPublishAccountConfig.accountDocuments[0];
                        // Only the first site is read, and only the service settings are copied;
                        // URL, user name, password, cookies and domain, which
                        // ReadSitesOfficeConfig fills in, are not written back here.
                        SiteOffice objSite = poSitesConfig.Sites[0];
                        objAccount.BoxClientId = objSite.BoxClientId;
                        objAccount.BoxNetID = objSite.BoxNetID;
                        objAccount.DropBoxAppKey = objSite.DropBoxAppKey;
                        objAccount.DropBoxAppSecretKey = objSite.DropBoxAppSecretKey;
                        objAccount.DropBoxID = objSite.DropBoxID;
                        objAccount.GoogleDocsID = objSite.GoogleDocsID;
                        objAccount.IsBoxEnabled = objSite.IsBoxEnabled;
                        objAccount.IsDropBoxEnabled = objSite.IsDropBoxEnabled;
                        objAccount.IsGoogleDocsEnabled = objSite.IsGoogleDocsEnabled;
                        objAccount.IsOffice365Enabled = objSite.IsOffice365Enabled;
                        objAccount.IsRefreshed = objSite.IsRefreshed;
                        objAccount.IsSharePointEnabled = objSite.IsSharePointEnabled;
                        objAccount.IsSkyDriveEnabled = objSite.IsSkyDriveEnabled;
                        objAccount.IsWindowsServerEnabled = objSite.IsWindowsServerEnabled;
                        objAccount.Office365ID = objSite.Office365ID;
                        objAccount.SharePointID = objSite.SharePointID;
                        objAccount.SkyDriveClientID = objSite.SkyDriveClientID;
                        objAccount.SkyDriveClientSecretKey = objSite.SkyDriveClientSecretKey;
                        objAccount.SkyDriveID = objSite.SkyDriveID;
                        objAccount.WindowsServerID = objSite.WindowsServerID;
                        objAccount.GoogleDriveClientId = objSite.GoogleDriveClientID;
                        objAccount.GoogleDocsID = objSite.GoogleDocsID;
                        objAccount.GoogleDriveClientSecretKey = objSite.GoogleDriveClientSecretKey;
                        objAccount.GoogleDriveRedirectURL = objSite.GoogleDriveRedirectURL;
                        
                        myPublishAccountConfig.Save();
                    }
                }
                finally
                {
                    if (lockTaken) { Monitor.Exit(LOCK); }
                }

                // Any exception from the copy or from Save is caught outside the lock and returns
                // false without being logged.
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion


        /// <summary>
        /// Writes the drafts config as plain XML under LOCK, without encryption; any failure
        /// returns false without being logged.
        /// </summary>
        public bool SaveDraftsConfig(DraftsConfig poDraftsConfig, string pstrSitesConfigFileName)
        {
            StreamWriter xmlTextWriter = null;
            try
            {
                lock (LOCK)
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(DraftsConfig));
                    XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                    xmlTextWriter = new StreamWriter(new FileStream(pstrSitesConfigFileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read));
                    xmlSerializer.Serialize(xmlTextWriter, poDraftsConfig, ns);

                    return true;
                }
            }
            catch
            {
                return false;
            }
            finally
            {
                if (xmlTextWriter != null)
                {
                    xmlTextWriter.Flush();
                    xmlTextWriter.Close();
                }
            }
        }
        
        /// <summary>
        /// Writes the recent-list config as plain XML under LOCK, without encryption; any failure
        /// returns false without being logged.
        /// </summary>
        public bool SaveRecentListConfig(RecentListConfig poRecentListConfig, string pstrSitesConfigFileName)
        {
            StreamWriter xmlTextWriter = null;
            try
            {
                lock (LOCK)
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(RecentListConfig));
                    XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                    xmlTextWriter = new StreamWriter(new FileStream(pstrSitesConfigFileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read));
                    xmlSerializer.Serialize(xmlTextWriter, poRecentListConfig, ns);

                    return true;
                }
            }
            catch
            {
                return false;
            }
            finally
            {
                if (xmlTextWriter != null)
                {
                    xmlTextWriter.Flush();
                    xmlTextWriter.Close();
                }
            }
        }
        /// <summary>
        /// Builds the Office plugin's sites view from the account configuration, the reverse of
        /// SaveSitesConfigOfficePlugin.
        /// </summary>
        public SitesConfigOffice ReadSitesOfficeConfig(string pstrSitesConfigFileName)
        {
            // Created up front, so even on failure the caller gets a non-null config, with no
            // sites.
            SitesConfigOffice poSitesConfig = new SitesConfigOffice();
            try
            {
                lock (LOCK)
                {
                    // Only the first account document becomes a site, so the result holds zero or
                    // one site.
                    AccountConfiguration myPublishAccountConfig = new AccountConfiguration(false);
                    if (myPublishAccountConfig.accountDocuments.Count > 0)
                    {
                        AccountDocument objAccountDocument = myPublishAccountConfig.accountDocuments[0];
                        SiteOffice site = new SiteOffice();
                        site.AuthenticationKey = objAccountDocument.pstrAuthenticationKey;
                        site.BoxClientId = objAccountDocument.BoxClientId;
                        site.BoxNetID = objAccountDocument.BoxNetID;
                        site.Cookies = objAccountDocument.pstrCookies;
                        site.Domain = objAccountDocument.pstrDomain;
                        site.DropBoxAppKey = objAccountDocument.DropBoxAppKey;
                        site.DropBoxAppSecretKey = objAccountDocument.DropBoxAppSecretKey;
                        site.DropBoxID = objAccountDocument.DropBoxID;
                        site.GoogleDocsID = objAccountDocument.GoogleDocsID;
                        site.GoogleDriveClientID = objAccountDocument.GoogleDriveClientId;
                        site.GoogleDriveClientSecretKey = objAccountDocument.GoogleDriveClientSecretKey;
                        site.GoogleDriveRedirectURL = objAccountDocument.GoogleDriveRedirectURL;
                        site.ID = objAccountDocument.pUserPrimaryID;
                        site.IsBoxEnabled = objAccountDocument.IsBoxEnabled;
                        site.IsDropBoxEnabled = objAccountDocument.IsDropBoxEnabled;
                        site.IsGoogleDocsEnabled = objAccountDocument.IsGoogleDocsEnabled;
                        site.IsOffice365Enabled = objAccountDocument.IsOffice365Enabled;
                        site.IsRefreshed = objAccountDocument.IsRefreshed;
                        site.IsSharePointEnabled = objAccountDocument.IsSharePointEnabled;
                        site.IsSkyDriveEnabled = objAccountDocument.IsSkyDriveEnabled;
                        site.IsWindowsServerEnabled = objAccountDocument.IsWindowsServerEnabled;
                        site.Name = objAccountDocument.pstrName;
                        site.Office365ID = objAccountDocument.Office365ID;
                        site.Password = objAccountDocument.pstrPassword;
                        site.SharePointID = objAccountDocument.SharePointID;
                        site.SkyDriveClientID = objAccountDocument.SkyDriveClientID;
                        site.SkyDriveClientSecretKey = objAccountDocument.SkyDriveClientSecretKey;
                        site.SkyDriveID = objAccountDocument.SkyDriveID;
                        site.URL = objAccountDocument.pstrURL;
                        if (site.URL.IndexOf("http") != 0)
                        {
                            site.URL = "https://" + site.URL;
                        }
                        site.UserID = objAccountDocument.pstrUserID;
                        site.UserName = objAccountDocument.pUserName;
                        site.WindowsServerID = objAccountDocument.WindowsServerID;


                        // The site is added last, so an exception in any mapping step above, such
                        // as a null URL, leaves Sites empty.
                        poSitesConfig.Sites.Add(site);
                    }
                }
            }
            catch
            {
            }
            return poSitesConfig;
        }

        /// <summary>
        /// Reads the drafts config under LOCK: a missing file gives a new DraftsConfig, and a file
        /// or parse error gives null; no Decrypt is applied.
        /// </summary>
        public DraftsConfig ReadDraftsConfig(string pstrSitesConfigFileName)
        {
            FileStream fileStream = null;
            try
            {
                lock (LOCK)
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(DraftsConfig));
                    XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                    DraftsConfig objDraftsConfig;

                    if (File.Exists(pstrSitesConfigFileName))
                    {
                        fileStream = new FileStream(pstrSitesConfigFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                        System.Xml.XmlTextReader xmlreader = new System.Xml.XmlTextReader(fileStream);
                        xmlreader.XmlResolver = null;
                        objDraftsConfig = (DraftsConfig)xmlSerializer.Deserialize(xmlreader);
                    }
                    else
                    {
                        objDraftsConfig = new DraftsConfig();
                    }
                    return objDraftsConfig;
                }
            }
            catch
            {
                return null;
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }
        }

        /// <summary>
        /// Reads the recent-list config under LOCK: a missing file gives a new RecentListConfig,
        /// and a file or parse error gives null; no Decrypt is applied.
        /// </summary>
        public RecentListConfig ReadRecentListConfig(string pstrSitesConfigFileName)
        {
            FileStream fileStream = null;
            try
            {
                lock (LOCK)
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(RecentListConfig));
                    XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                    RecentListConfig objRecentListConfig;

                    if (File.Exists(pstrSitesConfigFileName))
                    {
                        fileStream = new FileStream(pstrSitesConfigFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                        System.Xml.XmlTextReader xmlreader = new System.Xml.XmlTextReader(fileStream);
                        xmlreader.XmlResolver = null;
                        objRecentListConfig = (RecentListConfig)xmlSerializer.Deserialize(xmlreader);
                    }
                    else
                    {
                        objRecentListConfig = new RecentListConfig();
                    }
                    return objRecentListConfig;
                }
            }
            catch
            {
                return null;
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }
        }

        /// <summary>
        /// Reads the site dictionary under LOCK: a missing file gives a new SiteDictionaryConfig,
        /// and a file, parse or Decrypt error gives null.
        /// </summary>
        public SiteDictionaryConfig ReadSitesDictionaryConfig(string pstrSitesDictionaryConfigFileName)
        {
            FileStream fileStream = null;
            try
            {
                lock (LOCK)
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(SiteDictionaryConfig));
                    XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                    SiteDictionaryConfig poSitesConfig;
                    if (File.Exists(pstrSitesDictionaryConfigFileName))
                    {
                        fileStream = new FileStream(pstrSitesDictionaryConfigFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                        System.Xml.XmlTextReader xmlreader = new System.Xml.XmlTextReader(fileStream);
                        xmlreader.XmlResolver = null;
                        poSitesConfig = (SiteDictionaryConfig)xmlSerializer.Deserialize(xmlreader);
                        // Decrypt runs only after a successful load; the new default object in the
                        // else branch is returned as created.
                        poSitesConfig.Decrypt();
                    }
                    else
                    {
                        poSitesConfig = new SiteDictionaryConfig();
                    }
                    return poSitesConfig;
                }
            }
            catch
            {
                return null;
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }
        }
        /// <summary>
        /// Writes the site dictionary as XML without taking LOCK and without calling Encrypt; any
        /// failure returns false.
        /// </summary>
        public bool SaveSiteDictionary(SiteDictionaryConfig poSitesDictionaryConfig, string pstrSitesConfigFileName)
        {
            StreamWriter xmlTextWriter = null;
            try
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(SiteDictionaryConfig));
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                xmlTextWriter = new StreamWriter(new FileStream(pstrSitesConfigFileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read));
                xmlSerializer.Serialize(xmlTextWriter, poSitesDictionaryConfig, ns);
                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                if (xmlTextWriter != null)
                {
                    xmlTextWriter.Flush();
                    xmlTextWriter.Close();
                }
            }
        }

        /// <summary>
        /// Writes the settings config as plain XML under LOCK; any failure returns false without
        /// being logged.
        /// </summary>
        public bool SaveSettingsConfig(SettingsConfig poSettingsConfig, string pstrSettingsConfigFileName)
        {
            StreamWriter xmlTextWriter = null;
            try
            {
                lock (LOCK)
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(SettingsConfig));
                    XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                    xmlTextWriter = new StreamWriter(new FileStream(pstrSettingsConfigFileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read));
                    xmlSerializer.Serialize(xmlTextWriter, poSettingsConfig, ns);
                    return true;
                }
            }
            catch
            {
                return false;
            }
            finally
            {
                if (xmlTextWriter != null)
                {
                    xmlTextWriter.Flush();
                    xmlTextWriter.Close();
                }
            }
        }

        /// <summary>
        /// Reads the settings config under LOCK: a missing file gives a new SettingsConfig, and any
        /// failure gives null.
        /// </summary>
        public SettingsConfig ReadSettingsConfig(string pstrSettingsConfigFileName)
        {
            FileStream fileStream = null;
            try
            {
                lock (LOCK)
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(SettingsConfig));
                    XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                    SettingsConfig poSettingsConfig;

                    if (File.Exists(pstrSettingsConfigFileName))
                    {
                        fileStream = new FileStream(pstrSettingsConfigFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                        System.Xml.XmlTextReader xmlreader = new System.Xml.XmlTextReader(fileStream);
                        xmlreader.XmlResolver = null;
                        poSettingsConfig = (SettingsConfig)xmlSerializer.Deserialize(xmlreader);
                    }
                    else
                    {
                        // A missing settings file is logged as an important message, not as an
                        // error, before the default object is built.
                        Helper.WriteToLogFile("Serializer.cs-  ReadSettingsConfig else", LoggingLevel.ImportantMessages, null, false);
                        poSettingsConfig = new SettingsConfig();
                    }
                    return poSettingsConfig;
                }
            }
            catch (Exception exc)
            {
                // Unlike the other readers, the failure is logged with its message and stack trace
                // before null is returned.
                Helper.WriteToLogFile("Serializer.cs-  ReadSettingsConfig " + exc.Message + "::" + exc.StackTrace, LoggingLevel.Errors, null, true);
                return null;
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }
        }

    }
}
