/*
 * Declares the data classes used as socket and HTTP request payloads and socket responses, plus a
 * record describing one web request with its callbacks and retry count. Most are plain public
 * fields marked Serializable, so serializers that map fields by name turn each field name into a
 * payload key, and renaming one changes the wire format. LoginData and the generic RequestData
 * types add constructors that fill their fields, and LoginData.GetLoginData picks the login form
 * from stored player details.
 */
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class SocketRequest
{
    public object jsonDataToBeSend;
    public string plainDataToBeSend;
    public string emitEvent;
    public string requestDataStructure;
}
[System.Serializable]
public class SocketResponse
{
    public SocketEvetns eventType;
    public string data;
}
[System.Serializable]
public class JoiningRequestData
{
    public string roomId;
    public string players;
    public string value;
    public string userId;
    public string userName;
}
[System.Serializable]
public class JoinPrivateTableData
{
    public string roomId;
    public string players;
    public string value;
    public string userId;
    public string tableId;
}
[System.Serializable]
public class CardGetData
{
    public string cardThrow;
    public ServerCardObject getcard;
    public string userId;
    public string tableId;
    public string point;
    public ServerCardObject[] cards;
    /// <summary>
    /// The cardGroup shape, an int array plus a result string, is shared with SendCardData and
    /// CardDropData.
    /// </summary>
    public ResultStatus cardGroup;
    public bool isCard;
}
[System.Serializable]
public class SendCardData
{
    public bool isCard;
    /// <summary>
    /// Unlike CardGetData and CardDropData, point is an int here, so it serializes as a number
    /// rather than a string.
    /// </summary>
    public int point;
    public ServerCardObject[] cards;
    public ResultStatus cardGroup;
    public string userId;
    public string tableId;
}
[System.Serializable]
public class BotsCardData
{
    public int point;
    public int reservePoint;
    public string userId;
    public string tableId;
    public string senderId;
}
[System.Serializable]
public class ResultStatus
{
    public int[] groups;
    public string result;
}
[System.Serializable]
public class ReconnectData
{
    public string userId;
    public string tableId;
}
[System.Serializable]
public class RejoinData
{
    public string userId;
    public string tableId;
    public string points;
}
[System.Serializable]

public class CardDropData
{
    public string userId;
    public string tableId;
    public ServerCardObject card;
    public string point;
    public bool isCard;
    public ServerCardObject[] cards;
    public ResultStatus cardGroup;
}
[System.Serializable]
public class SendMessageData
{
    public string from;
    public string to;
    public string title;
    public string desc;
    public string tableId;
}
[System.Serializable]
public class RoomCodeRequestData
{
    public string roomId;
    public string players;
    public string value;
    public string userId;
}

[System.Serializable]
public class ShowCardRequestData
{
    public string userId;
    public string tableId;
    public ServerCardObject card;
}
[System.Serializable]
public class APIRequests
{
    public byte[] pdata;
    public string url;
    public bool isShowErrorMessage;
    public RequestType requestCode;
    public IEnumerator requestMethod;
    public IEnumerator timerMethod;
    public int retryCount;
    public System.Action<RequestType, string, bool, string> callbackMethod;
    public System.Action<float, RequestType> progressCallBackMethod;
}
public class RegistrationData
{
    public string userName;
    public string email;
    public string mobile;
    public string countryName;
    public string password;
    public string registrationType;
    public string deviceId;
    public string socialId;
    public string referalCode;
    public string deviceName;
    public string deviceOs;
    public string deviceRam;
    public string deviceModel;
    public string deviceProcessor;
}
public class LoginData
{
    public bool isOtpLogin;
    /// <summary>
    /// Empty-string defaults mean that fields a constructor leaves unset are sent as empty values
    /// rather than null.
    /// </summary>
    public string password = "";
    public string mobile = "";
    public string loginType = "";
    public string deviceId = "";
    public string otp = "";
    public string socialId = "";

    public LoginData(string mobile,string password)
    {
        this.mobile = mobile;
        this.password = password;
        this.loginType = "custom";
        this.deviceId = GlobalGameManager.instance.GetDeviceId();

    }
    /// <summary>
    /// Social login sends the social id both as socialId and as the password, with loginType
    /// Facebook.
    /// </summary>
    public LoginData(string socialId)
    {
        this.socialId = socialId;
        this.password = socialId;
        this.loginType ="Facebook";
        deviceId = GlobalGameManager.instance.GetDeviceId();
    }

    /// <summary>
    /// Always marks the login as OTP; mobile plus otp is sent and password stays empty.
    /// </summary>
    public LoginData(string mobile, string otp,bool isOtpLogin=true)
    {
        this.mobile = mobile;
        this.otp = otp;
        this.isOtpLogin = true;
        this.loginType = "custom";
        deviceId = GlobalGameManager.instance.GetDeviceId();
    }

    /// <summary>
    /// An OTP in the player details takes precedence over loginType. The explicit true is needed:
    /// with two strings alone, C# would pick the mobile and password constructor, because it needs
    /// no defaulted argument.
    /// </summary>
    public static LoginData GetLoginData(LoginType loginType, PlayerPersonalDetails playerPersonalDetails)
    {
        if (!string.IsNullOrEmpty(playerPersonalDetails.otp))
            return new LoginData(playerPersonalDetails.mobileNo, playerPersonalDetails.otp, true);
        if (loginType == LoginType.Facebook)
            return new LoginData(playerPersonalDetails.socialId);
        else
            return new LoginData(playerPersonalDetails.mobileNo, playerPersonalDetails.password);
    }

}
public class EmailIdData
{
    public string mobile;
}

public class OTPVerification
{
    public string mobile;
    public string otp;
}


public class Updates
{
    public string type;
}
public class ChangePasswordData
{
    public string userId;
    public string oldPassword;
    public string newPassword;
   public string confirmPassword;
}
public class ChangeEmailData
{
    public string old_emailId;
    public string updated_emailId;
    public string password;
}

public class SetPlayerProgressRequestData
{
    public string userId;
    public string playerProgress;
}

[System.Serializable]
public class RedeemRequestData
{
    public string userId;
    public string redeemAmount;
    public string withdrawAmountLimit;
    public string gameType;
}


[System.Serializable]
public class PreviousTableSessionData
{
    /// <summary>
    /// Both this class and UpdateSessionTableData send an array of table ids with a user id, under
    /// the keys tableIds and lastGameTableId respectively.
    /// </summary>
    public string[] tableIds;
    public string userId;
}

[System.Serializable]
public class UpdateSessionTableData
{
    public string[] lastGameTableId;
    public string userId;
}

[System.Serializable]
public class KYCStatusData
{
    public string emailId;
    public string userId;
}

[System.Serializable]
public class UpdateKYCData
{
    public string userId;
    public string mobile;
    public string aadharUserName;
    public string panUserName;
    public string aadharNo;
    public string panNo;

    public string aadharFrontImg;
    public string aadharBackImg;
    public string panImg;

    public string accno;
    public string accHolderName;
    public string ifsc;
    public string bankName;
    public string bankCity;
}

[System.Serializable]
public class RequestData<T>
{
    /// <summary>
    /// Generic so the user id can be sent as any type; the object serializes to a single userId
    /// key.
    /// </summary>
    public T userId;

    public RequestData(T userId)
    {
        this.userId = userId;
    }
}

[System.Serializable]
public class RequestData<T1, T2>
{
    /// <summary>
    /// Same as the one-argument form, with a tableId key added.
    /// </summary>
    public T1 userId;
    public T2 tableId;

    public RequestData(T1 userId, T2 tableId)
    {
        this.userId = userId;
        this.tableId = tableId;
    }
}

[System.Serializable]
public class UserSubmitCancelOrder
{
    public string userId;
    public string orderId;

    public UserSubmitCancelOrder(string userId, string orderId)
    {
        this.userId = userId;
        this.orderId = orderId;
    }
}
