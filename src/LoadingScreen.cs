/*
 * Fills the Image on this object from empty in steps of 0.05 per frame, so it reaches full after
 * about 20 frames.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LoadingScreen : MonoBehaviour
{
    Image bar;

   void Start()
    {
        bar = GetComponent<Image>();
        
        StartCoroutine(ProgressBar());
        
    }

    IEnumerator ProgressBar()
    {
        bar.fillAmount = 0;
        while (bar.fillAmount <= 0.98f)
        {
            bar.fillAmount += 0.05f;
            yield return null;
        }
    }
}
