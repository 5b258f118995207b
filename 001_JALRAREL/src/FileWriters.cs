/*
 * Appends text lines to a file whose path is fixed when the writer is built. Each CSV method opens
 * its own writer and closes it before returning. Each CSV method creates an empty file first if
 * none exists, so the methods can be called in any order.
 */
using System;
using System.IO;

namespace JALRAREL
{
    class XmlFileWriter
    {
        // generic StreamWriter delcaration
        private StreamWriter csvWriter;
        private string strFilePath = "";
        private XmlFileWriter(string xmlfilenameName) 
        {
            //create file
            strFilePath = xmlfilenameName;
            // Append mode keeps any existing contents and creates the file if it is missing.
            csvWriter = new StreamWriter(strFilePath, true);
        }
        public void writeToFile(string data)
        {
           
        }
    }
    public class CSVFileWriter
    {
        // generic StreamWriter delcaration
        private StreamWriter csvWriter;
        private string strFilePath = "";
        public CSVFileWriter(string csvfilenameName)
        {
            strFilePath = csvfilenameName;
        }
        public void WriteHeader(string[] headerString)
        {
            // An empty file is created and closed here so that the append below always opens an
            // existing file.
            if (File.Exists(strFilePath) == false)
            {
                csvWriter = new StreamWriter(strFilePath, true, System.Text.Encoding.UTF8);
                csvWriter.Close();
            }
            csvWriter = File.AppendText(strFilePath);
            // The blank line sets this header apart from any rows already in the file.
            csvWriter.WriteLine("");
            for (int i = 0; i < headerString.Length; i++)
            {
                // Each name is followed by a space, a comma and a space, so {"a","b"} gives "a , b
                // , " with a trailing comma.
                csvWriter.Write(String.Format("{0} {1} ", headerString[i], @","));
            }
            csvWriter.WriteLine("");
            csvWriter.Close();
            csvWriter.Dispose();

        }
        public void WriteData(string data)
        {
            // A failed write closes the file and hands the exception on to the caller.
            try
            {
                if (File.Exists(strFilePath) == false)
                {
                    csvWriter = new StreamWriter(strFilePath, true);
                    csvWriter.Close();
                }
                csvWriter = File.AppendText(strFilePath);
                csvWriter.WriteLine(data);
                csvWriter.Close();
                csvWriter.Dispose();
            }
            catch(Exception ex)
            {
                ex.ToString();
                if (csvWriter != null)
                    csvWriter.Dispose();
                throw;
            }
        }
        /// <summary>
        /// Works like WriteData but has no catch, so an exception goes straight to the caller.
        /// </summary>
        public void WriteLine(string data)
        {
           
            if (File.Exists(strFilePath) == false)
            {
                csvWriter = new StreamWriter(strFilePath, true, System.Text.Encoding.UTF8);
                csvWriter.Close();
            }
            csvWriter = File.AppendText(strFilePath);
            csvWriter.WriteLine(data);
            csvWriter.Close();
            csvWriter.Dispose();

        }

    }
}
