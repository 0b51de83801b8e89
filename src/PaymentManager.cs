/*
 * Validates a deposit amount and opens a payment web page for it in a native web view.
 * OnClickOnPurchase checks the amount and calls ShowWebView, which switches to portrait, builds
 * the URL and shows paymentScreen. DestroyWebView undoes those steps and refetches user records.
 * The back key uses whether paymentScreen is active to decide if a web view is open.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Security.Cryptography;
using LitJson;
using System.Net.NetworkInformation;



public class PaymentManager : MonoBehaviour
{
    public static PaymentManager instance;
    public InputField amountField;
    const int MINIMUM_COINS_TO_DEPOSIT = 50;
    public GameObject virtualNumpad;

    public GameObject paymentScreen;

    void Awake()
    {
        instance = this;
    }
    // Start is called before the first frame update
    void Start()
    {

        paymentScreen.SetActive(false);
    }


    public void DestroyWebView()
    {
        Screen.orientation = ScreenOrientation.LandscapeLeft;
        paymentScreen.SetActive(false);
        NativeFunctionalityIntegration.SharedInstance.CloseWebView();

        MainMenuController.instance.FetchUserRecords(false,false);
    }

    public void ShowWebView()
    {
        Screen.orientation = ScreenOrientation.Portrait;
        string orderId =Utility.GetOrderId();
        // The URL is the payment base constant followed by the order id, user id, entered amount
        // and mobile number, joined with slashes.
        string url = GameConstants.PAYTM_PAYMENT_URL + orderId + "/" + GlobalGameManager.USER_ID + "/" + amountField.text + "/" + GlobalGameManager.instance.GetPlayerPersonalDetails().mobileNo;

        NativeFunctionalityIntegration.SharedInstance.OpenWebView(url);
        paymentScreen.SetActive(true);
        Debug.Log(url);

        FireBaseAnalyticsIntegration.LogEvent(FireBaseEvents.Add_Cash, int.Parse(amountField.text));
    }

    public void OnClickOnPurchase()
    {
        if(string.IsNullOrEmpty(amountField.text))
        {
            MainMenuController.instance.ShowMessage("Please enter valid amount",null,"OK");
            return;
        }
        // Accepted amounts run from 50 to 50000 inclusive; 49 and 50001 are refused with a
        // message.
        if ( int.Parse(amountField.text) < MINIMUM_COINS_TO_DEPOSIT)
        {
           MainMenuController.instance.ShowMessage("Minimum deposit amount is "+MINIMUM_COINS_TO_DEPOSIT, null, "OK");
            return;
        }
        if (int.Parse(amountField.text) > 50000)
        {
           MainMenuController.instance.ShowMessage("Maximum deposit amount is 50,000", null,"OK");
            return;
        }
        ShowWebView();
    }

    public void OnClickOnCancelPurchase()
    {
        MainMenuController.instance.ToggleScreen(ScreenType.MAIN_MENU, true);
    }

    public void OnClickOnRoundFigure(Transform t)
    {
        amountField.text = t.Find("Text").GetComponent<Text>().text;
    }

    public void ChangeAmount(string amountToSet)
    {
        amountField.text = amountToSet;
    }

    public void SetAmountFieldValue(string value)
    {
        // An empty value clears the field. Numpad values below 100 are ignored and leave the field
        // unchanged, so 75 is dropped while 250 is written.
        if (value == "")
        {
            amountField.text = "";
        }
        else
        {
            if (int.Parse(value) < 100)
            {
                return;
            }
            amountField.text = value;
        }
    }

    public void ShowNumpad()
    {
            virtualNumpad.SetActive(true);
            // The numpad reports through SetAmountFieldValue and is given 50000, the same figure
            // as the purchase ceiling.
            virtualNumpad.GetComponent<VirtualNumPad>().Init(VirtualKeyboardType.Amount, "Enter amount", SetAmountFieldValue, 50000);
    }

    public void OnClickOnBackKey()
    {
        // Back closes the web view first, then the numpad, and only then returns to the main menu.
        if (paymentScreen.activeInHierarchy)
        {
            DestroyWebView();
        }
        else
        {
            if (virtualNumpad.activeInHierarchy)
            {
                virtualNumpad.SetActive(false);
            }
            else
            {
                MainMenuController.instance.ToggleScreen(ScreenType.MAIN_MENU, true);
            }
        }
    }
}
