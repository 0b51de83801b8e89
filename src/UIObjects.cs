/*
 * Serializable pair of an input field and a dropdown, editable in the Inspector.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class UIObjects 
{
    public InputField inputField;
    public Dropdown dropDown;
}
