/*
 * Describes one file to be installed into a terminal: the path of its source copy, the file name
 * taken from that path, and a file type that decides where it goes.
 */
using System.IO;
using Common.Primitives.Enums;

namespace MetaTrader.Lib.Services.Installation.Models
{
    public class MtFile
    {
        public string SourceFilePath { get; set; }
        public string SourceFileName => Path.GetFileName(SourceFilePath);
        public MtFileType FileType { get; set; }
    }
}
