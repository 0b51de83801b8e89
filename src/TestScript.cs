/*
 * Logs an error-level message when its object is destroyed; four empty classes follow.
 */
using UnityEngine;

public class TestScript : MonoBehaviour {
	
    void OnDestroy()
    {
        Debug.LogError("OnDestroy");
    }
}
class NormalClass { }
abstract class AbstractClass { }
sealed class SealedClass { }
class PartialClass { }
