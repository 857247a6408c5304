using System;
using System.Data;
using System.IO;
using SeldaTra;

namespace DorteVan
{
    /// <summary>
    /// Reads a DataTable saved as XML (DataTable.WriteXml, with or without its schema), such as the sync
    /// activity summary.
    /// </summary>
    public static class DataTable_ExportImport
    {
        /// <summary>
        /// The table in the file; an empty table when the file is missing or cannot be read, so the sync
        /// activity list starts empty.
        /// </summary>
        public static DataTable GetDataSourceFromFile(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    DataSet dataSet = new DataSet();
                    dataSet.ReadXml(filePath, XmlReadMode.Auto);
                    if (dataSet.Tables.Count > 0)
                    {
                        DataTable dataTable = dataSet.Tables[0];
                        dataSet.Tables.Remove(dataTable);
                        return dataTable;
                    }
                }
            }
            catch (Exception ex)
            {
                Helper.WriteToLogFile("DataTable_ExportImport.GetDataSourceFromFile " + ex.Message, LoggingLevel.Error);
            }
            return new DataTable();
        }
    }
}
