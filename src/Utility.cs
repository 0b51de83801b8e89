/*
 * Collects static helpers for the game's UI and forms: amount padding, field checks for email,
 * password and bank or ID details, and a reversible numeric encoding of strings. It also builds
 * order IDs, room titles and headings from room data, a readable copy of a texture, a player level
 * from match stats and a 12-hour timestamp. The methods share no state. The room-title helpers
 * read GlobalGameManager's game mode and the given GamePlayManager's room data and socket
 * controller.
 */
using Proyecto26;
using RestClient = Proyecto26.RestClient;
using UnityEngine.SceneManagement;
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using Newtonsoft.Json.Linq;

public class Utility : MonoBehaviour
{
    const int MINIMUM_COIN_TEXT_LENGTH = 3;

    /// <summary>
    /// Left-pads with zeros to at least MINIMUM_COIN_TEXT_LENGTH characters, so "5" becomes "005";
    /// longer text is returned unchanged.
    /// </summary>
    public static string ConvertAmountText(string enteredText)
    {
        string amountString = "";

        if (enteredText.Length < MINIMUM_COIN_TEXT_LENGTH)
        {
            int minTxtToAdded = MINIMUM_COIN_TEXT_LENGTH - enteredText.Length;
            for (int i = 0; i < minTxtToAdded; i++)
            {
                amountString += "0";
            }
        }

        amountString += enteredText;
        return amountString;
    }


    public static bool IsValidEmailId(string enteredText)
    {
        return new Regex(@"^([\w\.\-]+)@([\w\-]+)((\.(\w){2,3})+)$").Match(enteredText).Success;
    }

    /// <summary>
    /// Writes each character's code plus encodingKey, followed by "_"; "ab" with key 1 becomes
    /// "98_99_". DecodeData reverses this when given the same key.
    /// </summary>
    public static string EncodeData(string dataToEncode, int encodingKey)
    {
        if (dataToEncode.Length < 0)
            return "";

        string encodedString = "";

        for (int i = 0; i < dataToEncode.Length; i++)
        {
            int val = Convert.ToInt32(dataToEncode[i]);
            val = val + encodingKey;
            encodedString = encodedString + val + "_";
        }
        return encodedString;
    }

    public static string DecodeData(string dataToDecode, int decodingKey)
    {
        if (dataToDecode.Length < 0)
            return "";

        // The trailing "_" leaves an empty last piece, which the length check below skips.
        string[] chars = dataToDecode.Split('_');

        string str = "";

        for (int i = 0; i < chars.Length; i++)
        {
            if (chars[i].Length > 0)
            {
                // int.Parse throws on a piece that isn't a number.
                int val = int.Parse(chars[i]);
                val = val - decodingKey;
                str = str + ((char)val).ToString();
            }
        }
        return str;
    }

    public static string GetOrderId()
    {
        // Joins the local date and time fields with no padding or separators, then the user ID and
        // a random number from 1 to 9999.
        return System.DateTime.Now.Year + "" + System.DateTime.Now.Month + "" + System.DateTime.Now.Day + "" +
                System.DateTime.Now.Hour + "" + System.DateTime.Now.Minute + "" + System.DateTime.Now.Second + "" + GlobalGameManager.USER_ID + UnityEngine.Random.Range(1, 10000);
    }

    public static bool IsValidPassword(string password)
    {
        if (password.Length < 6)
            return false;

        return true;
    }

    /// <summary>
    /// gamePlayManager is read in both branches below, so callers must pass it despite the null
    /// default.
    /// </summary>
    public static string GetRoomId(string serverGivenId, bool isGetGameMode = false, GamePlayManager gamePlayManager = null)
    {
        string tableId = serverGivenId;

        if (GlobalGameManager.instance.GetGameMode() == GameMode.OFFLINE)
        {
            // Offline rooms use the local room number instead of the server ID.
            tableId = "" + gamePlayManager.InGameManager.roomIdForOffline;
        }

        tableId = "#" + tableId;

        int PVTRoomIdLength = 9;

        // Friend rooms with server IDs shorter than 9 characters show as "PVT-" plus the raw ID,
        // replacing the "#" form built above.
        if (serverGivenId.Length < PVTRoomIdLength && GlobalGameManager.instance.GetGameMode() == GameMode.PLAY_WITH_FRIENDS)
            tableId = "PVT-" + serverGivenId;

        // With isGetGameMode, point games add the player count and heading. Deal games also add
        // the round number over gameOrPoint, and other types add the round number alone. Without
        // it, point games show only the ID.
        if (isGetGameMode)
        {
            if (gamePlayManager.RoomData.gameTypeEnum == GameType.POINT)
            {
                return $"{tableId}   {gamePlayManager.RoomData.players} Pl.   {GetHeading(gamePlayManager)}";
            }
            else if (gamePlayManager.RoomData.gameTypeEnum == GameType.DEAL)
            {
                return $"{tableId}-{gamePlayManager.RoomData.players}Pl.  {GetHeading(gamePlayManager)}  {gamePlayManager.SocketController.GetRoundNo()}/{gamePlayManager.RoomData.gameOrPoint}";
            }
            else
            {
                return $"{tableId}-{gamePlayManager.RoomData.players}Pl.  {GetHeading(gamePlayManager)}  {gamePlayManager.SocketController.GetRoundNo()}";
            }
        }
        else
        {
            if (gamePlayManager.RoomData.gameTypeEnum == GameType.POINT)
                return tableId;
            else if (gamePlayManager.RoomData.gameTypeEnum == GameType.DEAL)
                return $"{tableId}-{gamePlayManager.RoomData.players}Pl.  {GetHeading(gamePlayManager)}  {gamePlayManager.SocketController.GetRoundNo()}/{gamePlayManager.RoomData.gameOrPoint}";
            else
                return $"{tableId}-{gamePlayManager.RoomData.players}Pl.  {GetHeading(gamePlayManager)}  {gamePlayManager.SocketController.GetRoundNo()}";
        }
    }

    /// <summary>
    /// Pool shows "Pool-" then gameOrPoint, and deal shows gameOrPoint then "-Deal". An unknown
    /// type is logged and falls back to "Points".
    /// </summary>
    public static string GetHeading(GamePlayManager gamePlayManager)
    {
        GameType gameType = gamePlayManager.RoomData.gameTypeEnum;

        switch (gameType)
        {
            case GameType.POOL:
                return "Pool-" + gamePlayManager.RoomData.gameOrPoint;
            case GameType.DEAL:
                return gamePlayManager.RoomData.gameOrPoint + "-Deal";
            case GameType.POINT:
                return "Point Rummy";
            default:
                Debug.LogError("Unhadled event name found while getting headning in Utility = " + gamePlayManager.RoomData.gameType);
                return "Points";
        }
    }

    /// <summary>
    /// Same mapping, read from RoomData directly; a null room gives an empty string.
    /// </summary>
    public static string GetHeading(RoomData mRoomData)
    {
        if (mRoomData == null)
            return "";

        GameType gameType = mRoomData.gameTypeEnum;

        switch (gameType)
        {
            case GameType.POOL:
                return "Pool-" + mRoomData.gameOrPoint;
            case GameType.DEAL:
                return mRoomData.gameOrPoint + "-Deal";
            case GameType.POINT:
                return "Point Rummy";
            default:
                Debug.LogError("Unhadled event name found while getting headning in Utility = " + mRoomData.gameType);
                return "Points";
        }
    }

    public static string DeleteDecimals(string num)
    {
        // Formats with two decimals, so "7" gives "7.00"; unparsable text throws.
        return float.Parse(num).ToString("0.00");
    }

    public static Texture2D DuplicateTexture(Texture2D source)
    {
        // Source pixels are copied on the GPU into a temporary render texture and then read back
        // into a new Texture2D, so the copy can be read on the CPU.
        RenderTexture renderTex = RenderTexture.GetTemporary(
                    source.width,
                    source.height,
                    0,
                    RenderTextureFormat.Default,
                    RenderTextureReadWrite.Linear);

        Graphics.Blit(source, renderTex);
        // The active render texture is saved and restored so the caller's rendering state is left
        // as it was, and the temporary texture is released afterwards.
        RenderTexture previous = RenderTexture.active;
        RenderTexture.active = renderTex;
        Texture2D readableTexture = new Texture2D(source.width, source.height);
        readableTexture.ReadPixels(new Rect(0, 0, renderTex.width, renderTex.height), 0, 0);
        readableTexture.Apply();
        RenderTexture.active = previous;
        RenderTexture.ReleaseTemporary(renderTex);
        return readableTexture;
    }

    public static int[] GetUserLevel(PlayerProgressData playerProgressData)
    {
        int totalWinPoints = 0;
        // Each index scores two points per win plus one per match played; totalMatches is read at
        // the same indexes as winMatches.
        for (int i = 0; i < playerProgressData.winMatches.Length; i++)
        {
            totalWinPoints += playerProgressData.winMatches[i] * 2 + playerProgressData.totalMatches[i];
        }

        bool levelFound = false;
        // Thresholds start at 10 and double with each level. For example, 3 wins in 5 matches
        // gives 11 points, which reaches level 2, and 11 is below 20, so the result is {2, 11,
        // 20}: level, points, and points needed for the next level.
        int pointsForNextLevel = 10;
        int levelCalculated = 1;

        while (!levelFound)
        {
            if (totalWinPoints >= pointsForNextLevel)
            {
                levelCalculated++;
                pointsForNextLevel *= 2;
                continue;
            }

            levelFound = true;
        }

        return new int[] { levelCalculated, totalWinPoints, pointsForNextLevel };
    }

    public static bool IsValidAdharNo(string enteredText)
    {
        // Accepts exactly 12 characters, all digits.
        if (enteredText.Length < 12 || enteredText.Length > 12)
            return false;

        for (int i = 0; i < enteredText.Length; i++)
        {
            if (!char.IsDigit(enteredText[i]))
                return false;
        }

        return true;
    }

    public static bool IsValidPanNo(string enteredText)
    {
        // Only the length is checked.
        if (enteredText.Length != 10)
            return false;

        return true;
    }

    public static bool IsValidAccountNo(string enteredText)
    {
        // Accepts at least 6 characters, all digits.
        if (enteredText.Length < 6)
            return false;

        for (int i = 0; i < enteredText.Length; i++)
        {
            if (!char.IsDigit(enteredText[i]))
                return false;
        }

        return true;
    }

    public static bool IsValidAccountHolderName(string enteredText)
    {
        if (enteredText.Length < 1)
            return false;

        return true;
    }

    public static bool IsValidIFSC(string enteredText)
    {
        // Only the length is checked: 6 to 11 characters.
        if (enteredText.Length < 6 || enteredText.Length > 11)
            return false;

        return true;
    }

    public static bool IsValidBannkName(string enteredText)
    {
        if (enteredText.Length < 1)
            return false;

        return true;
    }

    public static bool IsValidbankAddress(string enteredText)
    {
        if (enteredText.Length < 5)
            return false;

        return true;
    }

    public static bool IsValidBranchName(string enteredText)
    {
        if (enteredText.Length < 3)
            return false;

        return true;
    }

    public static string ParseTimeToString(DateTime t)
    {
        // Converts to 12-hour form, so hour 0 shows as 12 AM and hour 13 as 01 PM; AM or PM comes
        // from the original hour.
        int hour = t.Hour;

        if (hour == 0)
            hour = 12;
        else if (hour > 12)
        {
            hour -= 12;
        }

        // The date is day/month/year, then a line break, then the time.
        return (
            t.Day.ToString("00") + "/" +
            t.Month.ToString("00") + "/" +
            t.Year + "\n" +
            hour.ToString("00") + ":" +
            t.Minute.ToString("00") + ":" +
            t.Second.ToString("00") +
            (t.Hour >= 12 ? " PM" : " AM")
        );
    }

}
