using UnityEngine;
using System.IO;

public class LocalStorage {

	#region getter/setter
	/// <summary>
	/// Gets the documents file.
	/// persistentDataPath is accessible by Build.
	/// </summary>
	/// <returns>The documents file.</returns>
	public static string GetDocumentsFile() {
		return Application.persistentDataPath + "/" + AppConfigurationScript.LocalStorageFileName;
	}
		#endregion

	#region local data file functions
	/// <summary>
	/// Saves the player data.
	/// </summary>
	/// <param name="playerData">Player data.</param>
	public static void SavePlayerData(string playerData) {
		try{
			// This constructor truncates the file, so each save replaces the whole content.
			using (StreamWriter sw = new StreamWriter(GetDocumentsFile())) {
				sw.WriteLine(playerData);
				sw.Close();
			}
		} catch (IOException e) {
			Debug.LogError("Save error: " + e.Message);
		}
	}

	/// <summary>
	/// Deletes the player data.
	/// </summary>
	public static void DeletePlayerData() {
		// File.Delete does nothing when the file is absent.
		File.Delete (GetDocumentsFile ());
	}


	/// <summary>
	/// Loads the player data from local storage. Returns an empty string if there is no data file.
	/// </summary>
	/// <returns>The player data.</returns>
	public static string LoadPlayerData() {
		string playerData = string.Empty;

		if(isFileExists())
		{
			Debug.Log ("Loading player data from file");
			using (StreamReader sr = new StreamReader(GetDocumentsFile())) {
				// ReadLine drops line breaks, so a multi-line save comes back joined into one line.
				// The trailing newline from WriteLine is also lost.
				while(sr.EndOfStream == false) {
					playerData += sr.ReadLine();
				}

				sr.Close();
			}
		}
		else
		{
			Debug.Log ("Data file does not exists");
		}

		return playerData;
	}

		#endregion

	#region private functions
	private static bool isFileExists() {
		return File.Exists (GetDocumentsFile ());
	}
		#endregion
}
