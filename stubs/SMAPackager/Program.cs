// Stands in for SMAPackager.exe, the packager that 008's SfxBuilder runs from <InstallDir>\Data to build
// an install package. It reads the file list named by -in: (one "source<TAB>name in archive" line per
// file) and writes the package named by -out: as a zip archive of those files, stored without
// compression when -cm:none is given. It writes no progress into the -ppn: mapping (the builder then
// only waits for it to exit) and makes no self-extracting stub: -pn:, -se:, -sa: and -pv: are ignored.
// Exit code 0 on success, 1 with the error on standard error otherwise.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace SMAPackager
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string list = Option(args, "-in:");
            string package = Option(args, "-out:");
            var level = args.Contains("-cm:none") ? CompressionLevel.NoCompression : CompressionLevel.Optimal;
            try
            {
                using (var archive = ZipFile.Open(package, ZipArchiveMode.Create))
                {
                    foreach (string line in File.ReadAllLines(list).Where(l => l.Length > 0))
                    {
                        string[] names = line.Split('\t');
                        archive.CreateEntryFromFile(names[0], names[1], level);
                    }
                }
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("SMAPackager: " + ex.Message);
                if (package != null) File.Delete(package);
                return 1;
            }
        }

        private static string Option(string[] args, string name) =>
            args.Where(a => a.StartsWith(name)).Select(a => a.Substring(name.Length).Trim('"')).LastOrDefault();
    }
}
