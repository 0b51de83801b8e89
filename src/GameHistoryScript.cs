/*
 * Asks the server for the signed-in user's game history when the object starts, and fills a list
 * with one row per game. LoadGameHistory shows the loading screen and sends the user id as JSON.
 * OnServerResponseFound is the callback: it hides the loading screen, then either shows an error
 * and goes back to the main menu or, on success, makes a row from the prefab for each result
 * entry. ParseGameName turns the server's game type labels into display names.
 */
using System;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
public class GameHistoryScript : MonoBehaviour
{
    public GameObject gameHistoryObj;
    public Transform gameHistoryContainer;

    void Start()
    {
        LoadGameHistory();
    }

    private void LoadGameHistory()
    {
        MainMenuController.instance.ToggleScreen(ScreenType.LOADING, true);
        string jsonMessage = "{\"userId\":\"" + GlobalGameManager.USER_ID + "\"}";
        WebServices.instance.SendRequest(RequestType.GetGameHistory, jsonMessage, true, true, OnServerResponseFound);
    }

    public void OnServerResponseFound(RequestType requestType, string serverResponse, bool isShowErrorMessage, string errorMessage)
    {
        // An error or an empty response hides loading, shows a message and goes back to the main
        // menu before any JSON is parsed.
        if (isShowErrorMessage && errorMessage.Length > 0)
        {
            MainMenuController.instance.ToggleScreen(ScreenType.LOADING, false);
            MainMenuController.instance.ShowMessage(errorMessage, null);
            MainMenuController.instance.ToggleScreen(ScreenType.MAIN_MENU, true);

            return;
        }

        if (serverResponse.Length <= 0)
        {
            MainMenuController.instance.ToggleScreen(ScreenType.LOADING, false);
            MainMenuController.instance.ShowMessage("Server is not responding please try again later.", null);
            MainMenuController.instance.ToggleScreen(ScreenType.MAIN_MENU, true);
            return;
        }
        else if (requestType == RequestType.GetGameHistory)
        {
            JsonData serverData = JsonMapper.ToObject(serverResponse);
            MainMenuController.instance.ToggleScreen(ScreenType.LOADING, false);
            // Success is any success value whose text contains "1"; otherwise the server's message
            // is shown and no rows are added.
            if (serverData["success"].ToString().Contains("1"))
            {
                for (int i = 0; i < serverData["result"].Count; i++)
                {
                    // Rows are added under the container without removing earlier ones. Each child
                    // is found by name, so the prefab needs children called sr, tableid, gametype,
                    // betvalue, winloss, amount and date.
                    GameObject row = Instantiate(gameHistoryObj, gameHistoryContainer);
                    // The serial number counts from 1: the first entry shows 1.
                    row.transform.Find("sr").GetComponent<Text>().text = (i + 1) + "";
                    row.transform.Find("tableid").GetComponent<Text>().text = serverData["result"][i]["tableId"].ToString();
                    row.transform.Find("gametype").GetComponent<Text>().text = ParseGameName(serverData["result"][i]["gameType"].ToString());
                    row.transform.Find("betvalue").GetComponent<Text>().text = serverData["result"][i]["betValue"].ToString();
                    row.transform.Find("winloss").GetComponent<Text>().text = serverData["result"][i]["isWin"].ToString();
                    // The amount gets "-" only when isWin reads exactly "Loss"; any other value,
                    // e.g. "Win", gets "+".
                    string sign = serverData["result"][i]["isWin"].ToString() == "Loss" ? "-" : "+";
                    row.transform.Find("amount").GetComponent<Text>().text = sign + serverData["result"][i]["winOrLossAmount"].ToString();
                    DateTime date = DateTime.Parse(serverData["result"][i]["dateAndTime"].ToString());
                    row.transform.Find("date").GetComponent<Text>().text= Utility.ParseTimeToString(date);
                }
                
            }
            else
            {
                MainMenuController.instance.ShowMessage(serverData["message"].ToString(), null);
            }
        }
        else
        {
            Debug.LogError("Unexpected Request type found = " + requestType + "  expecting login ... ");
        }
        // Runs on every path that does not return early, logging the player's details.
        Debug.Log("Enter in PlayerProfileManager data = " + JsonMapper.ToJson(GlobalGameManager.instance.GetPlayerPersonalDetails()));
    }

    /// <summary>
    /// Labels not listed here pass through unchanged.
    /// </summary>
    private string ParseGameName(string name)
    {
        switch (name)
        {
            case "Bestof 2":
                return "2 Deal";
            case "Bestof 3":
                return "3 Deal";
            case "Point 0":
                return "Point Rummy";
            default:
                return name;
        }
    }
}
