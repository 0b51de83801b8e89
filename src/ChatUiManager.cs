/*
 * A chat window that rebuilds its message rows from the shared history on every update, using the
 * own-message or other-message prefab based on the sender id.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChatUiManager : MonoBehaviour
{
	GamePlayManager _GamePlayManager;
    public GameObject myMsg;
    public GameObject opMsg;
    public Transform container;
    public InputField inputField;


    void Start()
	{
		_GamePlayManager = GetComponent<ScreenScript>().GetGamePlayManager();
		// Opening the window shows the whole history and clears the pending message count.
		UpdateData(_GamePlayManager.ChatManager.GetChatHistory());
		ChatManager.ResetPendingMessageCounter();
        FireBaseAnalyticsIntegration.LogEvent(FireBaseEvents.Message_View, 0);
    }
	public void UpdateData(List<ChatData> chatData)
	{
		// Destroy takes effect at the end of the frame, so the old rows still exist while the new
		// ones are added after them.
		for (int i = 0; i < container.childCount; i++)
		{
			Destroy(container.GetChild(i).gameObject);
		}

		for (int i = 0; i < chatData.Count; i++)
        {
            Debug.Log("Chat data  " + i + "    title =   " + chatData[i].title + "  message " + chatData[i].message);
            GameObject messagePrefab = null;

			if (chatData[i].senderId == GlobalGameManager.USER_ID)
			{ messagePrefab = myMsg; }
            else
            { messagePrefab = opMsg; }

            GameObject go = Instantiate(messagePrefab, container);
			// Both prefabs need children named Text and Time that carry Text components.
			Text msgText = go.transform.Find("Text").GetComponent<Text>();
            Text time = go.transform.Find("Time").GetComponent<Text>();
            msgText.text = chatData[i].message;
            time.text = chatData[i].title;
		}
	}

	public void OnClickOnSend()
	{
		if (inputField.text.Length > 0)
		{
			_GamePlayManager.ChatManager.SendMessageToServer(inputField.text);
			// Sending a message also closes the chat screen.
			_GamePlayManager.InGameUiManager.DestroyOldScreen(InGameScreens.Chat, false);
            FireBaseAnalyticsIntegration.LogEvent(FireBaseEvents.Message_Send, 0);
        }
		else
		{
			Debug.LogError("Please enter any message to send");
		}
	}

	public void OnClickOnMessage()
    {
        _GamePlayManager.InGameUiManager.DestroyOldScreen(InGameScreens.Chat, false);
    }
}
