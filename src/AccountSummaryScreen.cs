/*
 * Shows the player's win, deposit and bonus balances with their sum, and lets one of the contents
 * panels be opened at a time. Start closes every panel first, then fills the texts from the
 * details held by GlobalGameManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class AccountSummaryScreen : MonoBehaviour
{
    public GameObject[] contents;

    public Text winAmount;
    public Text depositAmount;
    public Text totalAmount;
    public Text bonusText;
    // Start is called before the first frame update
    void Start()
    {
        // No panel has index -1, so this call switches every panel off.
        ShowContent(-1);

        PlayerPersonalDetails playerPersonalDetails = GlobalGameManager.instance.GetPlayerPersonalDetails();

        winAmount.text = playerPersonalDetails.winWallet;
        depositAmount.text = playerPersonalDetails.mainWallet;
        bonusText.text = playerPersonalDetails.bonus;
        // Each balance goes through float.Parse, so a non-numeric value throws here. For example,
        // "10", "5.5" and "2" sum to 17.5 and show as "17.50".
        totalAmount.text = (float.Parse(playerPersonalDetails.winWallet) + float.Parse(playerPersonalDetails.mainWallet) + float.Parse(playerPersonalDetails.bonus)).ToString("0.00");
            
    }

    public void ShowContent(int index)
    {
        if (index >= contents.Length)
            return;

        for (int i = 0; i < contents.Length; i++)
        {
            if (i == index)
            {
                // Passing the index of the open panel closes it again, and every other panel is
                // always switched off. An index at or past the array length changes nothing, while
                // a negative index closes all of them.
                contents[i].SetActive(!contents[i].activeSelf);
            }
            else
            {

                contents[i].SetActive(false);
            }
        }
    }

  
}
