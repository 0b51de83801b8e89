/*
 * Mirrors this object's active state to the in-game UI: enabling calls ToggleOpenDeck(true),
 * disabling calls ToggleOpenDeck(false), and both are skipped when InGameUiManager is null.
 */
using UnityEngine;

public class OpenDeckButton : MonoBehaviour {
	
	[SerializeField]private GamePlayManager _GamePlayManager;


	void OnEnable()
	{
		if (_GamePlayManager.InGameUiManager != null)
		{
			_GamePlayManager.InGameUiManager.ToggleOpenDeck (true);
		}
	}

	void OnDisable()
	{
		if (_GamePlayManager.InGameUiManager != null)
		{
			_GamePlayManager.InGameUiManager.ToggleOpenDeck (false);
		}
	}
}
