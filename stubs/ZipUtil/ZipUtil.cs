// Stands in for the UnityZip native plugin's ZipUtil (global namespace), on System.IO.Compression:
// Zip(zipPath, files) writes a new archive holding each existing file under its file name;
// Unzip(zipPath, dir) extracts every entry into dir, replacing files already there.
using System.IO;
using System.IO.Compression;

public class ZipUtil
{
	public static void Zip(string zipFileName, params string[] files)
	{
		string dir = Path.GetDirectoryName(zipFileName);
		if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
		if (File.Exists(zipFileName)) File.Delete(zipFileName);
		using (ZipArchive archive = ZipFile.Open(zipFileName, ZipArchiveMode.Create))
		{
			foreach (string file in files)
			{
				if (string.IsNullOrEmpty(file) || !File.Exists(file)) continue;
				archive.CreateEntryFromFile(file, Path.GetFileName(file));
			}
		}
	}

	public static void Unzip(string zipFilePath, string location)
	{
		Directory.CreateDirectory(location);
		ZipFile.ExtractToDirectory(zipFilePath, location, true);
	}
}
