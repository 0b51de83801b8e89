/*
 * Wraps PlayerPrefs so each key is the name of a PrefsKey value, and builds player progress data
 * from a JSON string given by the caller or, when that is empty, from the copy saved in prefs.
 */
using UnityEngine;
using LitJson;

public class PlayerPrefsData : MonoBehaviour
{
	private const int ENCRIPTION_KEY = 10;
    public static void SaveData(PrefsKey prefsKey, string data)
    {
        // Concatenating with an empty string turns the enum value into its name, which is the key
        // every method here writes and reads.
        PlayerPrefs.SetString(prefsKey + "", data);
    }

    public static void SaveData(PrefsKey prefsKey, int data)
    {
        PlayerPrefs.SetInt(prefsKey + "", data);
    }

    public static string GetString(PrefsKey prefsKey, string deraultValue = "")
    {
        return PlayerPrefs.GetString(prefsKey + "", deraultValue);
    }

    public static int GetInt(PrefsKey prefsKey, int deraultValue = 0)
    {
        return PlayerPrefs.GetInt(prefsKey + "", deraultValue);
    }

    public static bool HasKey(PrefsKey prefsKey)
    {
        return PlayerPrefs.HasKey(prefsKey + "");
    }

 
    public static void SaveAll()
    {
        PlayerPrefs.Save();
    }

    /// <summary>
    /// This method is used to return player progress data, from server of local 
    /// </summary>
    /// <param name="serverResponse"></param>
    /// <returns></returns>
    public static PlayerProgressData GetPlayerProgressData(string serverResponse = "")
    {
        PlayerProgressData playerProgressData = new PlayerProgressData();

        string progressData = serverResponse;

        // An empty serverResponse falls back to the locally saved copy.
        if (progressData.Length <= 0)
        {
            progressData = GetString(PrefsKey.PlayerProgressData);
        }

        // Both arrays get one slot per GameType name, so three game types give two arrays of
        // length 3.
        int length = System.Enum.GetNames(typeof(GameType)).Length;
        playerProgressData.totalMatches = new int[length];
        playerProgressData.winMatches = new int[length];

        if (progressData.Length > 0)
        {
            JsonData jsonData = JsonMapper.ToObject(progressData);

            // The loop runs over the JSON totalMatches count and reads winMatches at the same
            // index.
            for (int i =0; i < jsonData["totalMatches"].Count; i++)
            {
                playerProgressData.totalMatches[i] = int.Parse(jsonData["totalMatches"][i].ToString());                
                playerProgressData.winMatches[i] = int.Parse(jsonData["winMatches"][i].ToString());
            }
        }
        else
        {
            for(int i = 0; i < length; i++)
            {
                playerProgressData.totalMatches[i] = playerProgressData.winMatches[i] = 0;
            }

            // With nothing stored, the zeroed arrays are saved, so later calls read them back.
            SaveData(PrefsKey.PlayerProgressData, JsonMapper.ToJson(playerProgressData));
        }

        return playerProgressData;
    }
}
