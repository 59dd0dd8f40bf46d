/*
 * Fills one wheel slice with its icon, the larger of the item's coin and money amounts as text,
 * and the given background and text colors.
 */
using UnityEngine;
using UnityEngine.UI;

using RenneVo.Tools;

public class WheelSlice : MonoBehaviour {
    [SerializeField] private Text value = null;
    [SerializeField] private Image icon = null;

    public void Set(Sprite icon, PWheelItem item, Color backColor, Color textColor) {
        this.icon.sprite = icon;
        value.text = SolmebexUtilities.MoneyToString(Mathf.Max(item.pCoins, item.pMoney), false, true);
        GetComponent<Image>().color = backColor;
        value.color = textColor;
    }
}
