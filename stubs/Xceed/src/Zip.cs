// Stand-in for Xceed.Zip (Xceed Zip for .NET, a commercial library): the ZipArchive and Licenser
// members the setup tool's Inspection calls, handing on to System.IO.Compression.
using System;
using System.IO;
using Xceed.FileSystem;
using SysZip = System.IO.Compression;

namespace Xceed.Zip
{
    /// <summary>
    /// Holds the key the caller gives; this replacement has no licensing of its own.
    /// </summary>
    public static class Licenser
    {
        public static string LicenseKey { get; set; }
    }

    /// <summary>
    /// A zip archive kept in a file. Files created between BeginUpdate and EndUpdate are written to
    /// the archive file by EndUpdate.
    /// </summary>
    public class ZipArchive
    {
        private AbstractFile zip_file;
        private Stream zip_stream;
        private SysZip.ZipArchive archive;

        public ZipArchive(AbstractFile zipFile)
        {
            zip_file = zipFile;
        }

        public void BeginUpdate()
        {
            if (archive == null)
            {
                zip_stream = zip_file.OpenReadWrite();
                archive = new SysZip.ZipArchive(zip_stream, SysZip.ZipArchiveMode.Update);
            }
        }

        public void EndUpdate()
        {
            if (archive != null)
            {
                archive.Dispose();
                zip_stream.Close();
                archive = null;
                zip_stream = null;
            }
        }

        /// <summary>
        /// Creates the named file in the archive. Backslashes separate folders, as forward slashes
        /// do; a leading separator is dropped, as entry names are relative.
        /// </summary>
        public AbstractFile CreateFile(string name, bool overwrite)
        {
            if (archive == null)
            {
                throw new InvalidOperationException("CreateFile needs BeginUpdate first.");
            }
            string entry_name = name.Replace('\\', '/').TrimStart('/');
            SysZip.ZipArchiveEntry old_entry = archive.GetEntry(entry_name);
            if (old_entry != null)
            {
                if (!overwrite)
                {
                    throw new IOException("The file " + entry_name + " already exists in the archive.");
                }
                old_entry.Delete();
            }
            return new ZippedFile(archive.CreateEntry(entry_name));
        }
    }

    /// <summary>
    /// A file inside a zip archive; its attributes are the DOS attributes of the entry.
    /// </summary>
    public class ZippedFile : AbstractFile
    {
        private SysZip.ZipArchiveEntry entry;

        internal ZippedFile(SysZip.ZipArchiveEntry entry)
        {
            this.entry = entry;
        }

        public override FileAttributes Attributes
        {
            get { return (FileAttributes)(entry.ExternalAttributes & 0xFFFF); }
            set { entry.ExternalAttributes = (entry.ExternalAttributes & ~0xFFFF) | ((int)value & 0xFFFF); }
        }

        public override DateTime LastWriteDateTime
        {
            set { entry.LastWriteTime = value; }
        }

        /// <summary>
        /// The file was just created by CreateFile, so it has no data to keep or refuse.
        /// </summary>
        public override Stream OpenWrite(bool overwrite)
        {
            return entry.Open();
        }
    }
}
