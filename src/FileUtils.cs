/*
 * Resolves the folder that asset bundles load from, derives dependency-list file names and splits
 * their contents, and writes or reads files on disk. CreateFile logs a write failure and returns
 * false instead of throwing.
 */
using UnityEngine;
using System.IO;

public class FileUtils
{
	public static string GetAssetBundlePath(string fileName)
	{
		// A copy under persistentDataPath/StreamingAssets wins over the bundled one; the result is
		// a folder URL ending in '/' and does not include fileName.
		if (File.Exists(Application.persistentDataPath + "/StreamingAssets/" + fileName))
		{
			return "file:///" + Application.persistentDataPath + "/StreamingAssets/";
		}
		else
		{
			//android下的路径就不能使用file:///，
			if (Application.platform == RuntimePlatform.Android)
			{
				return Application.streamingAssetsPath + "/";
			}
			else
			{
				return "file:///" + Application.streamingAssetsPath + "/";
			}
		}
	}

	public static string GetAssetBundleDependFileName(string fileName)
	{
		char[] trimNames = { '.' };
		string[] fN = fileName.Split(trimNames, System.StringSplitOptions.RemoveEmptyEntries);
		// Inserts "_dep" before the extension, e.g. "ui/main.bundle" splits into "ui/main" and
		// "bundle" and becomes "ui/main_dep.bundle".
		return fN[0] + "_dep." + fN[1];
	}

	public static string[] GetDependFileList(TextAsset text)
	{
		char[] trimNames = { '\r', '\n' };
		// Files with \r\n, \n or \r line endings all split the same way, because the empty entries
		// between separators are dropped.
		string[] fileNames = text.text.Split(trimNames, System.StringSplitOptions.RemoveEmptyEntries);
		return fileNames;
	}

	public static bool CreateFile(string path, string fileName, byte[] bytes)
	{
		Stream sw = null;
		string tp = path + fileName;
		// path + fileName must contain a '/', because this runs outside the try block.
		string dir = tp.Substring(0, tp.LastIndexOf("/"));
		bool result = false;
		try
		{
			System.IO.DirectoryInfo tDir = new System.IO.DirectoryInfo(dir);
			if(!tDir.Exists){
			   tDir.Create();
			}
			System.IO.FileInfo file = new System.IO.FileInfo(tp);
			// FileMode.Create truncates a file that already exists.
			sw = new FileStream(file.FullName, FileMode.Create, FileAccess.Write);

			sw.Write(bytes, 0, bytes.Length);

			sw.Flush();

			result = true;

		}
		catch (System.Exception ex)
		{
            OutLog.Error(string.Empty, ex.Message);
			result = false;
		}
		finally
		{
			if(sw != null){
				sw.Close();
				sw.Dispose();
			}
		}
		return result;
	}

	public static string GetDirectoryName(string fileName)
	{
		return fileName.Substring(0, fileName.LastIndexOf('/'));
	}

	static public string LoadFile(string fileName)
	{
		// If the file exists
		if (File.Exists(fileName))
		{
			using (StreamReader sr = File.OpenText(fileName))
			{
				return sr.ReadToEnd();
			}
		}
		// The item doesn't exist? Return an empty string
		return string.Empty;
	}
}
