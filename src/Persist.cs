using System;
using System.IO;

/// <summary>
/// Write-with-backup storage: a save goes to the temp file first, the previous data file is kept
/// as the backup, then the temp file takes the data file's place.
/// </summary>
public static class Persist
{
	public static bool SaveDataWithBackup(string dataPath, string tempPath, string backupPath, Action<Stream> writer, bool log)
	{
		try {
			using (var output = File.Create(tempPath)) {
				writer(output);
			}
			if (File.Exists(dataPath)) {
				File.Replace(tempPath, dataPath, backupPath);
			} else {
				File.Move(tempPath, dataPath);
			}
			return true;
		} catch (Exception e) {
			if (log) {
				UnityEngine.Debug.LogWarning("Persist: saving " + dataPath + " failed: " + e.Message);
			}
			return false;
		}
	}

	/// <summary>
	/// Loads the data file, else the backup; false when neither loads.
	/// </summary>
	public static bool LoadDataOrBackup(string dataPath, string tempPath, string backupPath, Func<Stream, bool> reader, bool log)
	{
		return LoadFile(dataPath, reader, log) || LoadFile(backupPath, reader, log);
	}

	static bool LoadFile(string path, Func<Stream, bool> reader, bool log)
	{
		if (!File.Exists(path)) {
			return false;
		}
		try {
			using (var input = File.OpenRead(path)) {
				return reader(input);
			}
		} catch (Exception e) {
			if (log) {
				UnityEngine.Debug.LogWarning("Persist: loading " + path + " failed: " + e.Message);
			}
			return false;
		}
	}
}
