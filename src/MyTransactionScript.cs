/*
 * Shows the player's transaction history and lets a pending withdrawal be cancelled.
 * GetTransactions records the requested type and posts it; the reply reaches
 * OnServerResponseFound, which rebuilds one row per entry. Pending withdrawals get a cancel button
 * that, after a Yes/No prompt, posts a cancel request to the same callback. On success it reloads
 * the list using the stored type and refetches user records. The panel switches between an option
 * screen and the list screen, and back navigation goes from the list to the options and then
 * closes the transactions screen.
 */
using UnityEngine;
using LitJson;
using UnityEngine.UI;
using System;

public class MyTransactionScript : MonoBehaviour
{
    public static MyTransactionScript instance;

    public GameObject transactionDataObj;
    public Transform transactionDataContainer;

    public GameObject listScreen;
    public GameObject optionScreen;
    /// <summary>
    /// Remembered so that a successful cancel can reload the same kind of transaction list.
    /// </summary>
    string currentDataType = "";
    

    void Awake()
    {
        instance = this;
        // Opens on the option screen, with the list hidden until data arrives.
        ToggleScreen(false);
    }
    
    public void GetTransactions(string transactionType)
    {
        currentDataType=transactionType;
        // The body is assembled by string concatenation, so the type value is inserted unchanged
        // between quotes.
        string postData = "{\"userId\":\"" + GlobalGameManager.USER_ID + "\",\"type\":\"" + transactionType + "\"}";
        MainMenuController.instance.ToggleScreen(ScreenType.LOADING, true);
        WebServices.instance.SendRequest(RequestType.GetTransaction, postData, true, true, OnServerResponseFound);
    }
    void ToggleScreen(bool isShowListScreen)
    {
        listScreen.SetActive(isShowListScreen);
        optionScreen.SetActive(!isShowListScreen);
    }

    public void OnServerResponseFound(RequestType requestType, string serverResponse,bool isShowErrorMessage,string errorMessage)
    {
        // Both failure paths hide the loader, show a message and return to the main menu before
        // any parsing.
        if(isShowErrorMessage && errorMessage.Length>0)
        {
            MainMenuController.instance.ToggleScreen(ScreenType.LOADING, false);
            MainMenuController.instance.ShowMessage(errorMessage,null,"OK");
            MainMenuController.instance.ToggleScreen(ScreenType.MAIN_MENU, true);
            return;
        }

        if (serverResponse.Length <= 0)
        {
            MainMenuController.instance.ToggleScreen(ScreenType.LOADING, false);
            MainMenuController.instance.ShowMessage("Server is not responding please try again later.", null,"OK");
            MainMenuController.instance.ToggleScreen(ScreenType.MAIN_MENU, true);
            return;
        }

        switch (requestType)
        {
            case RequestType.GetTransaction:
            JsonData jsonData = JsonMapper.ToObject(serverResponse);
            MainMenuController.instance.ToggleScreen(ScreenType.LOADING, false);
            // Success is decided by the success field's text containing 1, not by an exact match.
            if (jsonData["success"].ToString().Contains("1"))
            {
                Vector2 transactionDataSize = transactionDataObj.GetComponent<RectTransform>().sizeDelta;
                // Rows keep the template's height but take the container's current width.
                transactionDataSize.x = transactionDataContainer.GetComponent<RectTransform>().rect.width;
                // Old rows are removed before new ones are added; Destroy takes effect at the end
                // of the frame, so iterating by index still reaches every child.
                for (int i = 0; i < transactionDataContainer.childCount; i++)
                {
                    Destroy(transactionDataContainer.GetChild(i).gameObject);
                }
                ToggleScreen(true);
                for (int i = 0; i < jsonData["response"].Count; i++)
                {
                    var row = Instantiate(transactionDataObj, transactionDataContainer);
                    row.GetComponent<RectTransform>().sizeDelta = transactionDataSize;
                    row.transform.Find("SrNo").GetComponent<Text>().text = (i + 1) + "";
                    row.transform.Find("Type").GetComponent<Text>().text = jsonData["response"][i]["type"].ToString()+"\n("+ jsonData["response"][i]["paymentType"].ToString()+")";
                    row.transform.Find("Amount").GetComponent<Text>().text = jsonData["response"][i]["amount"].ToString();
                    row.transform.Find("TransactionId").GetComponent<Text>().text = jsonData["response"][i]["orderId"].ToString();
                    row.transform.Find("Status/Text").GetComponent<Text>().text = jsonData["response"][i]["status"].ToString();

                    DateTime _date = DateTime.Parse(jsonData["response"][i]["created"].ToString());
                    Debug.Log(_date);
                    row.transform.Find("Date").GetComponent<Text>().text = Utility.ParseTimeToString(_date);
                    // Only entries whose type contains Withdraw and whose status contains Pending
                    // get the cancel button.
                    if (jsonData["response"][i]["type"].ToString().Contains("Withdraw") && jsonData["response"][i]["status"].ToString().Contains("Pending"))
                    {
                        Button cancelButton = row.transform.Find("Status/Button").GetComponent<Button>();
                        cancelButton.gameObject.SetActive(true);
                        // orderId is a fresh local on each pass, so each button's listener cancels
                        // its own order.
                        string orderId = jsonData["response"][i]["orderId"].ToString();
                        cancelButton.onClick.AddListener(() => CancelThisOrder(orderId));
                    }

                    // Moving each new row to the top reverses the order. A response of A, B, C
                    // displays C, B, A, and since serial numbers follow response order they read
                    // 3, 2, 1 downward.
                    row.transform.SetAsFirstSibling();
                }
            }
            else
            {
               MainMenuController.instance.ShowMessage(jsonData["message"].ToString(),null,"OK");
            }
                break;
            case RequestType.CancelWithdrawOrder:
                MainMenuController.instance.ToggleScreen(ScreenType.LOADING, false);
                JsonData cancelOrderResponse = JsonMapper.ToObject(serverResponse);
                // Cancel success is read from the msg field containing success.
                if (cancelOrderResponse["msg"].ToString().Contains("success"))
                {
                   // The list reload and the user-record fetch run from the message's callback,
                   // not immediately.
                   MainMenuController.instance.ShowMessage("Withdraw request canceled successfully.", ()=> {
                       GetTransactions(currentDataType);
                       MainMenuController.instance.FetchUserRecords(false, false);
                   },"OK");
                }
                else
                {
                   MainMenuController.instance.ShowMessage("Something went wrong.", null,"OK");
                }
                break;
            default:
                Debug.LogError("Unexpected Request type found = " + requestType);
                break;
        }
    }

    void CancelThisOrder(string orderId)
    {
        // The No choice runs an empty action, leaving the order untouched.
        MainMenuController.instance.ShowMessage("Cancel withraw request " + orderId + "?", ()=> {
            string postData = JsonMapper.ToJson(new UserSubmitCancelOrder(GlobalGameManager.USER_ID + "", orderId));
            MainMenuController.instance.ToggleScreen(ScreenType.LOADING, true);
            WebServices.instance.SendRequest(RequestType.CancelWithdrawOrder, postData, true, true, OnServerResponseFound);
        }, () => { }, "Yes", "No");
    }

    public void OnClickOnBack()
    {
        // From the list, back returns to the options; from the options it closes the transactions
        // screen.
        if (listScreen.activeInHierarchy)
        {
            ToggleScreen(false);
        }
        else
        {
            MainMenuController.instance.ToggleScreen(ScreenType.TRANSACTIONS, false);
        }
    }
}
