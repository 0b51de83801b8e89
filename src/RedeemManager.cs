/*
 * Runs the withdrawal screen. On start it fills the limits from the cached player details and
 * sends a Login request to read the KYC status. That Login response then chains a GetKycDetails
 * request, which sets the bank-verified flag and the account and IFSC texts. Submit checks the
 * input and sends a SendRedeemRequest; when that succeeds, a second Login request refreshes the
 * balances and returns to the main menu. Every response goes through OnServerResponseFound, which
 * switches on the request type, and the two private flags decide what a Login response does.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using LitJson;

public class RedeemManager : MonoBehaviour
{
    #region Private Section

    /// <summary>
    /// Lowest amount OnClickOnSubmit accepts; Start and UpdateAllText also show it in
    /// minimumWithdrawAmountText.
    /// </summary>
    private const int MIN_WITHDRAW_LIMIT = 100;
    /// <summary>
    /// Highest allowed amount, taken from winWallet cut down to a whole number: "250.75" parses to
    /// 250.75 and the cast gives 250.
    /// </summary>
    private int MAX_WITHDRAW_LIMIT;

    #endregion

    #region Public Section

    public GameObject paytmWithdrawScreen;
    public GameObject bankWithdrawScreen;

    public Text maximumWithdrawAmuntText;
    public Text minimumWithdrawAmountText;

    public Text accountNumberText;
    public Text ifscNumberText;

    public InputField amountToWithdraw;
    public InputField mobileNumber;

    public Dropdown dropDown;

    #endregion

    #region Private Section

    /// <summary>
    /// Cached copy from GlobalGameManager; the balance-refresh Login response changes it in place
    /// and writes it back.
    /// </summary>
    private PlayerPersonalDetails playerPersonalDetails;

    /// <summary>
    /// Set true only when a Login response reports a kycStatus containing "Verified"; submit
    /// refuses every withdrawal while this is false.
    /// </summary>
    [SerializeField]
    private bool isKycApproved = false;
    /// <summary>
    /// Set by each GetKycDetails response, so it can also go back to false; only bank withdrawals
    /// (dropdown index 0) need it.
    /// </summary>
    [SerializeField]
    private bool isBankVerified = false;

    /// <summary>
    /// Set along with isUpdateUserBalance after a successful redeem, so the next Login response
    /// switches to the main menu; cleared once used.
    /// </summary>
    private bool isRedirectToMainMenu = false;

    /// <summary>
    /// Decides how a Login response is handled: true refreshes balances, false goes on to fetch KYC
    /// details. It is reset after every Login response.
    /// </summary>
    private bool isUpdateUserBalance = false;

    #endregion

    #region Default Method

    private void Start()
    {
        playerPersonalDetails = GlobalGameManager.instance.GetPlayerPersonalDetails();
        MAX_WITHDRAW_LIMIT = (int)float.Parse(playerPersonalDetails.winWallet);
        bankWithdrawScreen.SetActive(true);
        paytmWithdrawScreen.SetActive(false);

        minimumWithdrawAmountText.text = MIN_WITHDRAW_LIMIT + "";

        accountNumberText.text = "";
        ifscNumberText.text = "";

        amountToWithdraw.text = "";
        mobileNumber.text = playerPersonalDetails.mobileNo;
        maximumWithdrawAmuntText.text = MAX_WITHDRAW_LIMIT+"";

        // This first Login runs with isUpdateUserBalance false, so its response leads on to
        // GetKycDetails and not to a balance refresh.
        string str = JsonMapper.ToJson(LoginData.GetLoginData(GlobalGameManager.instance.GetLoginType(), playerPersonalDetails));
        MainMenuController.instance.ToggleScreen(ScreenType.LOADING, true);
        WebServices.instance.SendRequest(RequestType.Login, str, true, true, OnServerResponseFound);
    }

    #endregion

    #region Public Method

    /// <summary>
    /// Recomputes the maximum after winWallet has been refreshed; only the balance-refresh branch
    /// of the Login response calls it.
    /// </summary>
    private void UpdateAllText()
    {
        MAX_WITHDRAW_LIMIT = (int)float.Parse(playerPersonalDetails.winWallet);
        minimumWithdrawAmountText.text = MIN_WITHDRAW_LIMIT + "";
        maximumWithdrawAmuntText.text = MAX_WITHDRAW_LIMIT + "";
    }

    /// <summary>
    /// Index 0 means bank and any higher index means paytm; OnClickOnSubmit and the request's
    /// paymentType follow the same rule.
    /// </summary>
    public void OnDropDownValueChange()
    {
        if (dropDown.value < 1)
        {
            bankWithdrawScreen.SetActive(true);
            paytmWithdrawScreen.SetActive(false);
        }
        else
        {
            bankWithdrawScreen.SetActive(false);
            paytmWithdrawScreen.SetActive(true);
        }
    }

    /// <summary>
    /// Checks run in order and the first one that fails shows its message and stops, so KYC is
    /// reported before any amount problem.
    /// </summary>
    public void OnClickOnSubmit()
    {
        if (!isKycApproved)
        {
            MainMenuController.instance.ShowMessage("Please complete your KYC verification to withdraw your winnings");
            return;
        }

        if (dropDown.value < 1 && !isBankVerified)
        {
            MainMenuController.instance.ShowMessage("Please submit your bank details to withdraw by bank or use paytm withdraw method");
            return;
        }

        if (string.IsNullOrEmpty(amountToWithdraw.text))
        {
            MainMenuController.instance.ShowMessage("Please enter amount to withdraw");
            return;
        }

        // The text must be a whole number in int range for int.Parse.
        int amount = int.Parse(amountToWithdraw.text);
        // With winWallet 250, an amount of 99 fails the minimum, 300 gives "Insufficient balance"
        // and 150 passes; if the maximum is below 100, no amount can pass.
        if (amount < MIN_WITHDRAW_LIMIT)
        {
            MainMenuController.instance.ShowMessage("Minimum withdraw limit is " + MIN_WITHDRAW_LIMIT);
            return;
        }
        else if(amount > MAX_WITHDRAW_LIMIT)
        {
            MainMenuController.instance.ShowMessage("Insufficient balance");
            return;
        }

        // The mobile number length is checked only for paytm, yet the field's text is sent for
        // bank withdrawals too.
        if(dropDown.value > 0)
        {
            if(mobileNumber.text.Length != 10)
            {
                MainMenuController.instance.ShowMessage("Please enter valid mobile number");
                return;
            }
        }

        //Send Data to Server
        JsonData gameDetailsData = new JsonData();
        gameDetailsData["withdrawAmount"] = amount + "";
        gameDetailsData["orderId"] = Utility.GetOrderId() + "";
        gameDetailsData["userId"] = GlobalGameManager.USER_ID + "";
        gameDetailsData["userMobileNo"] = mobileNumber.text;

        if (dropDown.value < 1)
        {
            gameDetailsData["paymentType"] = "bank";
        }
        else
        {
            gameDetailsData["paymentType"] = "paytm";
        }

        string gameDetails = gameDetailsData.ToJson();

        // The loading screen stays up until OnServerResponseFound hides it as its first step.
        MainMenuController.instance.ToggleScreen(ScreenType.LOADING, true);
        WebServices.instance.SendRequest(RequestType.SendRedeemRequest, gameDetails, true, true, OnServerResponseFound);
    }

    public void CloseScreen()
    {
        MainMenuController.instance.ToggleScreen(ScreenType.REDEEM, false);
    }

    /// <summary>
    /// One callback serves Login, SendRedeemRequest and GetKycDetails. An error message takes
    /// priority over the body; an empty body without an error is treated as maintenance.
    /// </summary>
    public void OnServerResponseFound(RequestType requestType, string serverResponse, bool isShowErrorMessage, string errorMessage)
    {
        MainMenuController.instance.ToggleScreen(ScreenType.LOADING, false);
        if (errorMessage.Length > 0)
        {
            MainMenuController.instance.ShowMessage(errorMessage, () =>
            {
                CloseScreen();
            });
        }
        else if (serverResponse.Length > 0)
        {
            if(requestType == RequestType.Login)
            {
                JsonData jsonData = JsonMapper.ToObject(serverResponse);
                // The status must be the JSON boolean true; anything else closes the screen with
                // an error.
                if (jsonData["status"].Equals(true))
                {
                    // A substring match, so any kycStatus text containing "Verified" counts as
                    // approved.
                    if (jsonData["result"]["kycStatus"] != null && jsonData["result"]["kycStatus"].ToString().Contains("Verified"))
                    {
                        isKycApproved = true;
                    }

                    // Only the Login after a successful redeem takes this branch; the first Login
                    // from Start goes to the else branch.
                    if (isUpdateUserBalance)
                    {
                        if (jsonData["result"]["availableBalance"] != null && jsonData["result"]["availableBalance"].ToString().Length > 0)
                        {
                            // gamePoints[1] holds the available balance and gamePoints[0] the
                            // coins; a missing or empty field becomes the placeholder "000", while
                            // the wallets and bonus fall back to "0".
                            playerPersonalDetails.gamePoints[1] = Utility.DeleteDecimals(jsonData["result"]["availableBalance"].ToString());
                        } else
                        {
                            playerPersonalDetails.gamePoints[1] = "000";
                        }

                        if (jsonData["result"]["coins"] != null && jsonData["result"]["coins"].ToString().Length > 0)
                        {
                            playerPersonalDetails.gamePoints[0] = Utility.DeleteDecimals(jsonData["result"]["coins"].ToString());
                        }
                        else
                        {
                            playerPersonalDetails.gamePoints[0] = "000";
                        }

                        if (jsonData["result"]["mainWallet"] != null && jsonData["result"]["mainWallet"].ToString().Length > 0)
                        {
                            playerPersonalDetails.mainWallet = Utility.DeleteDecimals(jsonData["result"]["mainWallet"].ToString());
                        }
                        else
                        {
                            playerPersonalDetails.mainWallet = "0";
                        }

                        if (jsonData["result"]["winWallet"] != null && jsonData["result"]["winWallet"].ToString().Length > 0)
                        {
                            playerPersonalDetails.winWallet = Utility.DeleteDecimals(jsonData["result"]["winWallet"].ToString());
                        }
                        else
                        {
                            playerPersonalDetails.winWallet = "0";
                        }

                        if (jsonData["result"]["bonus"] != null && jsonData["result"]["bonus"].ToString().Length > 0)
                        {
                            playerPersonalDetails.bonus = Utility.DeleteDecimals(jsonData["result"]["bonus"].ToString());
                        }
                        else
                        {
                            playerPersonalDetails.bonus = "0";
                        }

                        // Writing the details back and refreshing both this screen and the main
                        // menu keeps the new winWallet and the withdrawal limit in step.
                        GlobalGameManager.instance.SetPlayerPersonalDetails(playerPersonalDetails);
                        UpdateAllText();
                        MainMenuController.instance.UpdateAllText();

                        if (isRedirectToMainMenu)
                        {
                            isRedirectToMainMenu = false;
                            MainMenuController.instance.ToggleScreen(ScreenType.MAIN_MENU, true);
                            MainMenuController.instance.ToggleScreen(ScreenType.REDEEM, false);
                        }
                    }
                    else
                    {
                        // The request body is built by joining strings around the user id.
                        string bankRequest = "{\"userId\":\"" + GlobalGameManager.USER_ID + "\"}";
                        MainMenuController.instance.ToggleScreen(ScreenType.LOADING, true);
                        WebServices.instance.SendRequest(RequestType.GetKycDetails, bankRequest, true, true, OnServerResponseFound);
                    }
                }
                else
                {
                    CloseScreen();
                    MainMenuController.instance.ShowMessage("Error while getting server response");
                }
                // Cleared after both success and failure, so a later Login response falls back to
                // fetching KYC details.
                isUpdateUserBalance = false;
            }
            else if(requestType == RequestType.SendRedeemRequest)
            {
                JsonData jsonData = JsonMapper.ToObject(serverResponse);
                // Success is read as text, and any value containing "1" counts.
                if (jsonData["success"].ToString().Contains("1"))
                {
                    // The balance refresh waits until the user dismisses this message; both flags
                    // are set before the Login request so that its response refreshes and
                    // navigates.
                    MainMenuController.instance.ShowMessage("Withdrawal request is successfully submitted", () =>
                    {
                        string str = JsonMapper.ToJson(LoginData.GetLoginData(GlobalGameManager.instance.GetLoginType(), playerPersonalDetails));
                        isUpdateUserBalance = true;
                        isRedirectToMainMenu = true;
                        MainMenuController.instance.ToggleScreen(ScreenType.LOADING, true);
                        WebServices.instance.SendRequest(RequestType.Login, str, true, true, OnServerResponseFound);
                    });
                }
                else
                {
                    MainMenuController.instance.ShowMessage(jsonData["msg"].ToString());
                }
            }
            else if(requestType == RequestType.GetKycDetails)
            {
                JsonData jsonData = JsonMapper.ToObject(serverResponse);
                if (jsonData["success"].ToString().Contains("1"))
                {
                    // Worked out again on every response, so a bank that was verified earlier can
                    // turn unverified.
                    if (jsonData["data"]["is_bankVerified"] != null && jsonData["data"]["is_bankVerified"].ToString().Contains("Verified"))
                    {
                        isBankVerified = true;
                    }
                    else
                    {
                        isBankVerified = false;
                    }

                    // When a field is absent its text keeps the empty value set in Start.
                    if (jsonData["data"]["accno"] != null)
                    {
                        accountNumberText.text = jsonData["data"]["accno"].ToString();
                    }

                    if (jsonData["data"]["ifsc"] != null)
                    {
                        ifscNumberText.text = jsonData["data"]["ifsc"].ToString();
                    }
                }
                else
                {
                    CloseScreen();
                    MainMenuController.instance.ShowMessage("Error while getting server response");
                }
            }
            else
            {
                // Only the three handled request types are expected; anything else is logged and
                // leaves the loading screen hidden.
                Debug.LogError("Unexpected Request type found = " + requestType);
            }
        }
        else
        {
            // Reached when the server sends neither an error nor a body; dismissing the message
            // closes the redeem screen.
            MainMenuController.instance.ShowMessage("Server is under maintenance please try again later", () =>
            {
                CloseScreen();
            });
        }
    }

    #endregion
}
