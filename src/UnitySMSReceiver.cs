/*
 * Renames its GameObject to a fixed name in Awake, then turns each JSON string passed to
 * OnSMSReceive into sender and message and raises a static event with a null sender.
 */
using System;
using UnityEngine;

public class UnitySMSReceiver : MonoBehaviour
{
	private const string gameObjectName = "UnitySMSReceiver";

	public static event EventHandler<SMSReceiveEventArgs>   OnSMSReceiveHandler;

	public void Awake()
	{
		gameObject.name	= gameObjectName;
	}

	public void OnSMSReceive( string message )
	{	
		// JSON keys S and M fill the container fields of the same names.
		SMSContainer	_information	= JsonUtility.FromJson<SMSContainer>( message );
		// With no subscribers the event is skipped.
		OnSMSReceiveHandler?.Invoke( null, new SMSReceiveEventArgs( _information.S, _information.M ));
	}
}
public class SMSReceiveEventArgs : EventArgs
{
    public string Sender
    {
        get;
        private set;
    }

    public string Message
    {
        get;
        private set;
    }

    public SMSReceiveEventArgs( string sender, string message )
    {
		Sender		= sender;
        Message		= message;
    }
}
public class SMSContainer
{
	public string S; //Sender
	public string M; //Message   
}
