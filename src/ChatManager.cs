/*
 * Keeps the table's chat list and connects the chat UI to the socket layer. Outgoing text gets the
 * sender's name as a prefix and the local time as a stamp, then is stored and sent. Incoming
 * server JSON is parsed; messages from other players that are not drop notices are stored and then
 * shown in the open chat window or counted as pending.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// Each table keeps its own chat history. The pending count is static, so it outlives this
/// component and is shared by every instance.
/// </summary>
public class ChatManager : MonoBehaviour
{
    [SerializeField]
	public List<ChatData> chatHistoryData = new List<ChatData>();
	[SerializeField]
    GamePlayManager _GamePlayManager;
    static int pendingMessageCount = 0;

    public void SendMessageToServer(string messageToSend)
    {
        // The stored and sent text already includes the name, so receivers show it as is.
        messageToSend = _GamePlayManager.InGameManager.GetMyPlayerObject().GetPlayerData().userName + " : " + messageToSend; // "UserName : Message";

        ChatData chatData = new ChatData();
        chatData.senderId = GlobalGameManager.USER_ID;
        chatData.message = messageToSend;
        // The title is the local time without zero padding; for example, 9:05:03 becomes 9:5:3.
        chatData.title = System.DateTime.Now.Hour + ":" + System.DateTime.Now.Minute + ":" + System.DateTime.Now.Second;

        // The message is stored locally because OnChatDataFound ignores messages carrying this
        // user's own id.
        chatHistoryData.Add(chatData);

        _GamePlayManager.SocketController.SendChatMessage(1, chatData.title, messageToSend);
        _GamePlayManager.InGameUiManager.GetChatUiManager()?.UpdateData(chatHistoryData);
    }

    public void OnChatDataFound(string serverResponse)
    {
        // Expects an array whose first element has from, desc and title fields. The from field
        // must parse as an int, or int.Parse throws.
        JsonData jsonData = JsonMapper.ToObject(serverResponse);

        ChatData chatData = new ChatData();
        chatData.senderId = int.Parse(jsonData[0]["from"].ToString());
        chatData.message = jsonData[0]["desc"].ToString();
        chatData.title = jsonData[0]["title"].ToString();

        if (chatData.senderId != GlobalGameManager.USER_ID) 
        {
            // Titles containing the drop marker never enter the history. They only trigger the
            // player lookup below.
            if (chatData.title.Contains(GameConstants.DROP_CONSTANT))
            {
                if (_GamePlayManager.InGameManager.GetPlayerObject(chatData.senderId) == null)
                {
                    Debug.LogError("Null reference exception found player object is null in chatManager");
                    return;
                }
            }
            else
            {
                // Only if the message is manual not automatic 
                chatHistoryData.Add(chatData);

                // If chat manager is open then only update the player data
                if (_GamePlayManager.InGameUiManager.GetChatUiManager() != null)
                {
                    _GamePlayManager.InGameUiManager.GetChatUiManager()?.UpdateData(chatHistoryData);
                }
                else
                {
                    pendingMessageCount++;
                }
            }
        }
	}

	public List<ChatData> GetChatHistory()
	{
		return chatHistoryData;
	}

	public static void ResetPendingMessageCounter()
	{
		pendingMessageCount = 0;
	}	
}

[System.Serializable]
public class ChatData
{
    public int senderId;
    public string message;
    public string title;
}
