/*
 * Keeps one of the indication objects active to match the scrollbar position. Scrollbar changes go
 * through ListenerMethod to ShowIndications, which maps the value to an index using the parallel
 * scrollBarValues list, and ActiveThisIndicator then enables just that entry. currentIndex, which
 * ShowThisTab also sets, lets a repeat of the same index skip the work.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GuideManager : MonoBehaviour
{
  
    public float offset = 0.05f;
    public ScrollRect myScrollRect;
    public Scrollbar scrollbar;
    public float transitionTime = 0.2f;

    public List<GameObject> indications;
    public List<float> scrollBarValues;

    int currentIndex;

    // Start is called before the first frame update
    void Start()
    {
        scrollbar.onValueChanged.AddListener(ListenerMethod);
        ShowThisTab(0);
        // currentIndex starts at 0, so a request for index 0 returns before any indicator is
        // touched; these calls run the matching again with 0.9 and 1.
        ListenerMethod(0.9f);
        ListenerMethod(1);
    }

    public void ListenerMethod(float value)
    {
        ShowIndications(value);
    }

    private void ShowIndications(float value)
    {
        // With scrollBarValues {1, 0.5, 0}: 0 picks index 2, 0.505 picks 1, and 0.7 matches
        // nothing and changes nothing.
        if (value <= scrollBarValues[scrollBarValues.Count - 1])
        {
            ActiveThisIndicator(indications.Count - 1);
        }
        else
        {
            for (int i = 0; i < scrollBarValues.Count-1; i++)
            {
                if (CloseEnoughForMe(value, scrollBarValues[i]))
                {
                    ActiveThisIndicator(i);
                    break;
                }
            }
        }
    }

    void ActiveThisIndicator(int index)
    {
        if (currentIndex == index)
        {
            return;
        }

        currentIndex = index;

        for(int i = 0; i < indications.Count; i++)
        {
            indications[i].SetActive(i == index);
        }
    }

    public void ShowThisTab(int index)
    {
        scrollbar.value =  scrollBarValues[index];
        currentIndex = index;
    }
        
    public void OnClickOnClose()
    {
        MainMenuController.instance.DestroyOldScreens(ScreenType.TUTORIAL);
    }

    static bool CloseEnoughForMe(double value1, double value2, float acceptableDifference = 0.01f)
    {
        return System.Math.Abs(value1 - value2) <= acceptableDifference;
    }
}
