/*
 * Shows the signed-in user's support conversation and sends new messages to it. Start requests the
 * thread, and sending posts the text from the input field. Both requests go through
 * WebServices.SendRequest with OnServerResponseFound as the callback, which hides the loading
 * screen and routes the reply by request type. The WaitAndShowMessages coroutine rebuilds a
 * fetched thread, and a send whose reply has status true fetches the thread again.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class SupportMessageUiManager : MonoBehaviour
{
    public GameObject incomingSupportMessagePrefab;
    public GameObject outGoingSupportMessagePrefab;
    public GameObject loadingScreen;
    public InputField inputField;
    public Transform container;
    public Scrollbar scrollBar;

    // Start is called before the first frame update
    void Start()
    {
        RequestForSupportMessage();
    }

    private void RequestForSupportMessage()
    {
        ToggleLoadingScreen(true);
        GetSupportMessageData getSupportMessageData = new GetSupportMessageData
        {
            userId = "" + GlobalGameManager.USER_ID,
            game = ""
        };
        string jsonData = JsonMapper.ToJson(getSupportMessageData);
        WebServices.instance.SendRequest(RequestType.GetSupportMessage, jsonData, true, true,OnServerResponseFound);
    }

    private void SendSupportMessages()
    {
        ToggleLoadingScreen(true);
        SendSupportMessageData sendSupportMessageData = new SendSupportMessageData
        {
            userId = "" + GlobalGameManager.USER_ID,
            message = inputField.text,
            requestFrom = "custom"
        };
        string jsonData = JsonMapper.ToJson(sendSupportMessageData);
        WebServices.instance.SendRequest(RequestType.SendSupportMessage, jsonData, true, true, OnServerResponseFound);
    }

    /// <summary>
    /// Any non-empty text, spaces included, is sent. The field is cleared right after the request
    /// is built, because the payload already holds the text.
    /// </summary>
    public void OnClickOnSendSupportMessage()
    {
        if(inputField.text.Length > 0)
        {
            SendSupportMessages();
            inputField.text = "";
        }
        else
        {
            MainMenuController.instance.ShowMessage("Please enter valid message to send");
        }
    }

    public void OnClickOnClose()
    {
        MainMenuController.instance.ToggleScreen(ScreenType.MAIN_MENU, true);
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so childCount does not shrink while this loop
    /// runs, and every old row is reached by index.
    /// </summary>
    IEnumerator WaitAndShowMessages(string serverResponse)
    {
        yield return new WaitForEndOfFrame();

        JsonData jsonData = JsonMapper.ToObject(serverResponse);

        for(int i = 0; i < container.childCount; i++)
        {
            Destroy(container.GetChild(i).gameObject);
        }

        // Rows are built only when success reads "0"; otherwise the server's message is shown. A
        // type containing "Us" becomes an outgoing "You" row, and any other type becomes an
        // incoming "Admin" row.
        if (jsonData["success"].ToString().Equals("0"))
        {
            for (int i = 0; i < jsonData["data"].Count; i++)
            {
                if (jsonData["data"][i]["type"].ToString().Contains("Us"))
                {
                    GameObject clone = Instantiate(outGoingSupportMessagePrefab, container);
                    clone.GetComponent<RectTransform>().Find("Text").GetComponent<Text>().text = "You: \n" + jsonData["data"][i]["message"];
                }
                else
                {
                    GameObject clone = Instantiate(incomingSupportMessagePrefab, container);
                    clone.GetComponent<RectTransform>().Find("Text").GetComponent<Text>().text = "Admin  : \n" + jsonData["data"][i]["message"];
                }

                // Pauses 0.1 s after rows 0, 10, 20 and so on, which spreads a long thread over
                // several frames.
                if( i % 10 == 0)
                {
                    yield return new WaitForSeconds(0.1f);
                }
                
            }
        }
        else
        {
            MainMenuController.instance.ShowMessage(jsonData["message"].ToString());
        }

        yield return new WaitForSeconds(0.1f);

        scrollBar.value = 0f;
    }

    public void ShowSupportMessages(string serverResponse)
    {
        StartCoroutine(WaitAndShowMessages(serverResponse));
    }

    public void OnAddSupportResponseFound(string serverResponse)
    {
        JsonData jsonData = JsonMapper.ToObject(serverResponse);
        // This reply is checked through its status field, unlike the fetch reply's success field;
        // on true the whole thread is fetched again.
        if (jsonData["status"].Equals(true))
        {
            RequestForSupportMessage();
        }
        else
        {
            MainMenuController.instance.ShowMessage(jsonData["message"].ToString());
        }
    }

  
    /// <summary>
    /// Every reply first hides the loading screen. An error message is shown only when it is
    /// flagged and non-empty; otherwise an empty reply gets a generic notice.
    /// </summary>
    public void OnServerResponseFound(RequestType requestType,string serverResponse, bool isShowErrorMessage, string errorMessage)
    {
        ToggleLoadingScreen(false);
        if (isShowErrorMessage && errorMessage.Length > 0)
        {
            MainMenuController.instance.ShowMessage(errorMessage);
        }
        else if (serverResponse.Length > 0)
        {
            if(requestType == RequestType.GetSupportMessage)
            {
                ShowSupportMessages(serverResponse);
            }
            else if( requestType == RequestType.SendSupportMessage)
            {
                OnAddSupportResponseFound(serverResponse);
            }
            else
            {
                Debug.LogError("Unhandled server response found = " + requestType);
            }

        }else
        {
            MainMenuController.instance.ShowMessage("Server is not responding please try again later.");
        }
    }

    private void ToggleLoadingScreen(bool isShow)
    {
        MainMenuController.instance.ToggleScreen(ScreenType.LOADING, isShow);
    }
}


[System.Serializable]
public class GetSupportMessageData
{
    public string userId;
    public string game;
}


[System.Serializable]
public class SendSupportMessageData
{
    public string userId;
    public string message;
    public string requestFrom;
}
