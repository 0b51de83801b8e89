/*
 * Builds one button per table sprite, named by its index, and marks the chosen one, saving its
 * index to player prefs and showing it in the preview image.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TableSelection : MonoBehaviour {
    public GameObject tableObj;
    public Transform container;
    public Image currentTableSprite;
    private List<Transform> optionTables;

    /// <summary>
    /// Use this for initialization
    /// </summary>
    void Start () {
        optionTables = new List<Transform>();
        Sprite[] allTableSprite = GlobalGameManager.instance.tableSprites;
        for (int i = 0; i < allTableSprite.Length; i++)
        {
            GameObject option = Instantiate(tableObj, container);
            option.GetComponent<Image>().sprite = allTableSprite[i];
            option.name = "" + i;
            optionTables.Add(option.transform);
            // A per-iteration copy of the name, so each listener selects its own option.
            string optionName = option.name;
            option.GetComponent<Button>().onClick.AddListener(() =>
            {
                SelectTableOption(optionName);
            });
        }
        // Restores the saved index, defaulting to 0; an index with no matching option leaves none
        // selected.
        SelectTableOption("" + PlayerPrefsData.GetInt(PrefsKey.TableSpriteIndex, 0));
    }

    private void SelectTableOption(string name)
    {
        for (int i = 0; i < optionTables.Count; i++)
        {
            optionTables[i].Find("Select").gameObject.SetActive(optionTables[i].name == name);
            // The selected option's button is disabled, so tapping it again does nothing.
            optionTables[i].GetComponent<Button>().enabled = optionTables[i].name != name;
            if (optionTables[i].name == name)
            {
                // The name holds the sprite index as text, parsed back to save it and to pick the
                // preview sprite.
                PlayerPrefsData.SaveData(PrefsKey.TableSpriteIndex, int.Parse(name));
                currentTableSprite.sprite = GlobalGameManager.instance.tableSprites[int.Parse(name)];
            }
        }
    }
}
