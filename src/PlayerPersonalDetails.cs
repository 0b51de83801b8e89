/*
 * Holds a player's profile and balances and fills them from a server JSON reply whose fields sit
 * under a "result" object. UpdateData overwrites most fields on each call and falls back to "000",
 * "0" or "" when a value is null or empty. It leaves password, otp, socialId, IsOtpVerified and
 * isKycApproved untouched.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using DG.Tweening;
using LitJson;

[System.Serializable]
public class PlayerPersonalDetails {
	public bool IsOtpVerified;
	public string userName;
	public string emailId;
	public string password;
	public string mobileNo;
	public string countryName;
	public string referralCode;
	public string userProfileImageUrl;
	/// <summary>
	/// Index 0 holds coins and index 1 the available balance. UpdateData writes both slots without
	/// creating the array, so it must already exist with at least two elements.
	/// </summary>
	public string[] gamePoints;
	public bool isKycApproved;
	public string fullName;
	public string city;
	public string state;
	public string pincode;
	public string gender;
	public string dob;
	public string mainWallet;
	public string winWallet;
	public string bonus;
	public string socialId;
	public bool isBlocked;
	public string otp;

	/// <summary>
	/// userName, emailId, mobile and countryName are read without a null check, unlike the fields
	/// that follow them.
	/// </summary>
	public void UpdateData (JsonData data) {
		// Nothing in the reply sets isBlocked, so each update resets it to false.
		isBlocked = false;
		userName = data["result"]["userName"].ToString();
		emailId = data["result"]["emailId"].ToString();
		mobileNo = data["result"]["mobile"].ToString();
		countryName = data["result"]["countryName"].ToString();
		// profile_img is used only when it is longer than 69 characters. Otherwise a non-empty
		// socialId yields a URL from GetFacebookImageURL, and if neither applies the URL is
		// cleared.
		if (data["result"]["profile_img"] != null && data["result"]["profile_img"].ToString().Length > 69) {
			userProfileImageUrl = data ["result"] ["profile_img"].ToString ();
		} else if (data ["result"] ["socialId"] != null && data["result"]["socialId"].ToString ().Length > 0) {
			userProfileImageUrl = GlobalGameManager.instance.GetFacebookImageURL (data ["result"] ["socialId"].ToString ());
		} else {
			userProfileImageUrl = "";
		}
		// If referalCode is absent or empty, the previous referralCode is kept.
		if (data["result"]["referalCode"] != null && data["result"]["referalCode"].ToString().Length > 0) {
			referralCode = data ["result"] ["referalCode"].ToString ();
		}
		// Missing balances become "000" in gamePoints but "0" for the wallets and bonus below.
		if (data["result"]["availableBalance"] != null && data["result"]["availableBalance"].ToString().Length > 0) {
			gamePoints [1] = Utility.DeleteDecimals(data ["result"] ["availableBalance"].ToString ());
		} else {
			gamePoints [1] = "000";
		}
		if (data["result"]["coins"] != null && data["result"]["coins"].ToString().Length > 0) {
			gamePoints [0] = Utility.DeleteDecimals(data ["result"] ["coins"].ToString());
		} else {
			gamePoints [0] = "000";
		}
		if(data["result"]["mainWallet"] != null && data["result"]["mainWallet"].ToString().Length > 0) {
			mainWallet = Utility.DeleteDecimals(data ["result"] ["mainWallet"].ToString());
		} else {
			mainWallet = "0";
		}
		if(data["result"]["winWallet"] != null && data["result"]["winWallet"].ToString().Length > 0) {
			winWallet = Utility.DeleteDecimals(data ["result"] ["winWallet"].ToString());
		} else {
			winWallet = "0";
		}
		if(data["result"]["bonus"] != null && data["result"]["bonus"].ToString().Length > 0) {
			bonus = Utility.DeleteDecimals(data ["result"] ["bonus"].ToString());
		} else {
			bonus = "0";
		}
		// A null value or the literal text "undefined" becomes an empty string.
		fullName = data ["result"] ["name"] == null || data ["result"] ["name"].ToString () == "undefined" ? "" : data["result"]["name"].ToString ();
		dob = data ["result"] ["dob"] == null || data["result"]["dob"].ToString () == "undefined" ? "" : data ["result"]["dob"].ToString ();
		gender = data ["result"] ["gender"] == null || data ["result"]["gender"].ToString () == "undefined" ? "" : data["result"]["gender"].ToString ();
		city = data ["result"] ["city"] == null || data ["result"]["city"].ToString () == "undefined" ? "" : data["result"]["city"].ToString ();
		state = data ["result"] ["state"] == null || data ["result"]["state"].ToString () == "undefined" ? "" : data ["result"] ["state"].ToString ();
		pincode = data ["result"] ["pincode"] == null || data ["result"] ["pincode"].ToString () == "undefined" ? "" : data ["result"] ["pincode"].ToString ();
	}
}
