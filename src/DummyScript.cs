/*
 * Erases every saved PlayerPrefs key when this object's Start runs.
 */
using UnityEngine;

public class DummyScript : MonoBehaviour {
	void Start () {
        PlayerPrefs.DeleteAll ();
	}
}
