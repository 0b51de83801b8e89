/*
 * Draws the coloured bar under one group of cards in the hand and labels it by how that group
 * counts under the meld rules. SetStrip must run first: it stores the manager, fixes the group
 * type and a sort order, stretches the middle piece between the left and right card edges, and
 * sets the label to "Invalid". SetGroupMessage then relabels and recolours the strip from counts
 * of every group type in the hand, so those counts must be complete before it is called. Two
 * static counters tally the valid pure and impure sequences across all strips.
 */
using UnityEngine;

public class CardStrip : MonoBehaviour
{
    GamePlayManager _GamePlayManager;
    public SpriteRenderer[] childObjects;
    public SpriteRenderer icon;
    public Transform middleTransform;
    public Transform rightTransform;
    public Transform leftTransform;
    public TextMesh text;
    CardsGroupType cardGroupType = CardsGroupType.NORMAL;
    /// <summary>
    /// The sort rank comes from the group type: pure sequence 0, impure sequence 1, set 2, anything
    /// else 3. It stays -1 until SetStrip runs.
    /// </summary>
    public int cardGroupOrder = -1;
    /// <summary>
    /// These counters are static, so every strip adds to the same totals. This class only ever
    /// increments them.
    /// </summary>
    public static int totalPureSequenceCount;
    public static int totalImpureSequenceCount;
    /// <summary>
    /// Only SetGroupMessage reads this, to build the labels of invalid groups, so it must be
    /// assigned before that call.
    /// </summary>
    public int groupPoints;


    public void SetStrip(Vector3 parentPos, float scale, float leftCardPos, float rightCardPos,
           CardsGroupType groupType, GamePlayManager mGamePlayManager)
    {
        _GamePlayManager = mGamePlayManager;

        switch (groupType)
        {
            case CardsGroupType.PURE_SEQUENCE:
                cardGroupOrder = 0;
                break;

            case CardsGroupType.IMPURE_SEQUENCE:
                cardGroupOrder = 1;
                break;

            case CardsGroupType.SET:
                cardGroupOrder = 2;
                break;

            default:
                cardGroupOrder = 3;
                break;
        }

        cardGroupType = groupType;

        transform.position = parentPos;
        // Only the middle piece is stretched on x, so the end caps keep their size. The caps are
        // then moved to the world x of the outer cards, keeping their own y and z.
        middleTransform.localScale = new Vector3(scale, 1, 1);
        leftTransform.position = new Vector3(leftCardPos, leftTransform.position.y, leftTransform.position.z);
        rightTransform.position = new Vector3(rightCardPos, rightTransform.position.y, rightTransform.position.z);

        // This is a placeholder. SetGroupMessage overwrites it for each of the four group types it
        // handles.
        text.text = "Invalid";
    }

    /// <summary>
    /// cardGroupCounts is indexed by the CardsGroupType value cast to int, so it needs entries at
    /// least up to the PURE_SEQUENCE and IMPURE_SEQUENCE positions.
    /// </summary>
    public void SetGroupMessage(int[] cardGroupCounts, int totalSequenceCount)
    {
        switch (cardGroupType)
        {
            case CardsGroupType.PURE_SEQUENCE:
                totalPureSequenceCount++;
                text.text = "Pure Sequence";
                icon.sprite = _GamePlayManager.CardsManager.validGroupIcon;
                for (int i = 0; i < childObjects.Length; i++)
                {
                    childObjects[i].color = _GamePlayManager.CardsManager.colors[1];
                }
                break;

            case CardsGroupType.IMPURE_SEQUENCE:
                // An impure sequence is valid only once the hand holds at least one pure sequence.
                // Otherwise it is shown with its points and the invalid icon.
                if (cardGroupCounts[(int)CardsGroupType.PURE_SEQUENCE] > 0)
                {
                    totalImpureSequenceCount++;
                    text.text = "ImPure Sequence";
                    icon.sprite = _GamePlayManager.CardsManager.validGroupIcon;
                    for (int i = 0; i < childObjects.Length; i++)
                    {
                        childObjects[i].color = _GamePlayManager.CardsManager.colors[2];
                    }
                }
                else
                {
                    text.text = "Sequence(" + groupPoints + ")";
                    icon.sprite = _GamePlayManager.CardsManager.inValidGroupIcon;
                    for (int i = 0; i < childObjects.Length; i++)
                    {
                        childObjects[i].color = _GamePlayManager.CardsManager.colors[3];
                    }
                }

                break;

            case CardsGroupType.SET:
                // A set needs a pure sequence and more than one sequence in total. Example: pure 1
                // and impure 1 give 1+1 = 2 > 1, so it is valid; pure 1 and impure 0 give 1, so it
                // is not.
                if (cardGroupCounts[(int)CardsGroupType.PURE_SEQUENCE] > 0 && cardGroupCounts[(int)CardsGroupType.PURE_SEQUENCE] + cardGroupCounts[(int)CardsGroupType.IMPURE_SEQUENCE] > 1)
                {
                    text.text = "Set";
                    icon.sprite = _GamePlayManager.CardsManager.validGroupIcon;
                    for (int i = 0; i < childObjects.Length; i++)
                    {
                        childObjects[i].color = _GamePlayManager.CardsManager.colors[0];
                    }
                }
                else if (cardGroupCounts[(int)CardsGroupType.PURE_SEQUENCE] > 0)
                {
                    text.text = "Set(" + groupPoints + ")";
                    icon.sprite = _GamePlayManager.CardsManager.inValidGroupIcon;
                    for (int i = 0; i < childObjects.Length; i++)
                    {
                        childObjects[i].color = _GamePlayManager.CardsManager.colors[3];
                    }
                }
                else
                {
                    text.text = "Set(" + groupPoints + ")";
                    icon.sprite = _GamePlayManager.CardsManager.inValidGroupIcon;
                    for (int i = 0; i < childObjects.Length; i++)
                    {
                        childObjects[i].color = _GamePlayManager.CardsManager.colors[3];
                    }
                }

                break;

            case CardsGroupType.NORMAL:
                // Cards outside any group are always shown as invalid, with their points.
                text.text = "Invalid(" + groupPoints + ")";
                icon.sprite = _GamePlayManager.CardsManager.inValidGroupIcon;
                for (int i = 0; i < childObjects.Length; i++)
                {
                    childObjects[i].color = _GamePlayManager.CardsManager.colors[3];
                }
                break;

            default:
                Debug.LogError("Unhandled Strip Color found in CardStrip");
                break;
        }
    }
}
