// Stand-in for Xceed.FileSystem (part of Xceed Zip for .NET, a commercial library): the file
// members the setup tool's Inspection calls, on disk files and on files inside a zip archive.
using System;
using System.IO;

namespace Xceed.FileSystem
{
    public abstract class AbstractFile
    {
        public abstract FileAttributes Attributes { get; set; }
        public abstract DateTime LastWriteDateTime { set; }
        /// <summary>
        /// Opens the file for writing from its start; with overwrite false an existing file with
        /// data is refused.
        /// </summary>
        public abstract Stream OpenWrite(bool overwrite);
        /// <summary>
        /// Read and write access to the whole file, for a zip archive kept in it.
        /// </summary>
        internal virtual Stream OpenReadWrite()
        {
            throw new NotSupportedException("A zip archive can only be kept in a disk file.");
        }
    }

    public class DiskFile : AbstractFile
    {
        private string full_name;

        public DiskFile(string fullName)
        {
            full_name = Path.GetFullPath(fullName);
        }

        public override FileAttributes Attributes
        {
            get { return File.GetAttributes(full_name); }
            set { File.SetAttributes(full_name, value); }
        }

        public override DateTime LastWriteDateTime
        {
            set { File.SetLastWriteTime(full_name, value); }
        }

        public override Stream OpenWrite(bool overwrite)
        {
            return new FileStream(full_name, overwrite ? FileMode.Create : FileMode.CreateNew, FileAccess.Write);
        }

        internal override Stream OpenReadWrite()
        {
            return new FileStream(full_name, FileMode.OpenOrCreate, FileAccess.ReadWrite);
        }
    }
}
