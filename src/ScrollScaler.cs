/*
 * Scales each assigned element by its horizontal distance from a middle object: largest at the
 * middle, shrinking linearly to minScale at minDistanceToScale or beyond. SetElements must come
 * first and takes the start scale from the first element. OnScrollValueChanged then rescales all
 * elements and does nothing before they are set. The middle x is read once in Start.
 */
using UnityEngine;

public class ScrollScaler : MonoBehaviour
{
    #region New Code Here
    public float minScale = 0.8f;
    public float minDistanceToScale = 1;
    #endregion

    #region TESTING BLOCK
    private Transform[] elements;
    private bool isIterate = true;
    const float UPDATE_DELAY = 0.03f;
    #endregion

    #region Public and Static Variables
    public static ScrollScaler instance = null;
    public Transform middleObject;
    float middlePos;
    float inititalScale;
    #endregion

    private void Awake() { instance = this; }

    private void Start() { middlePos = middleObject.transform.position.x; }

    private void OnDestroy()
    {
        instance = null;
        isIterate = false;
    }

    #region Assigning Elements
    public void SetElements(Transform[] elementsToAssign)
    {
        elements = elementsToAssign;
        inititalScale = elements[0].transform.localScale.x;
    }
    #endregion

    public void OnScrollValueChanged()
    {
        if (elements != null)
        {
            for (int i = 0; i < elements.Length; i++)
            {
                // Vector3.one times the scale sets x, y and z alike.
                elements[i].localScale = Vector3.one * GetScale(GetDistance(elements[i].position.x, middlePos));
            }
        }
    }

    #region TESTING CODE
    /// <summary>
    /// Every branch comes to Mathf.Abs(firstPos - secondPos): -2 and 3 give 5, and -2 and -5 give
    /// 3.
    /// </summary>
    private float GetDistance(float firstPos, float secondPos)
    {
        if (firstPos < 0 && secondPos < 0)
        {
            firstPos *= -1;
            secondPos *= -1;

            if (firstPos > secondPos)
            {
                return firstPos - secondPos;
            }

            return secondPos - firstPos;
        }

        if (firstPos < 0) { firstPos *= -1; }
        else { secondPos *= -1; }

        return Mathf.Abs(firstPos + secondPos);
    }

    /// <summary>
    /// With a start scale of 1, minScale 0.8 and a threshold of 1, a distance of 0.25 gives 0.8 +
    /// 0.75 * 0.2 = 0.95. A threshold of 0 returns minScale before any division.
    /// </summary>
    private float GetScale(float distance)
    {
        if (distance >= minDistanceToScale) { return minScale; }

        distance /= minDistanceToScale;
        distance = 1 - distance;
        distance *= inititalScale - minScale;

        return minScale + distance;
    }
    #endregion
}
