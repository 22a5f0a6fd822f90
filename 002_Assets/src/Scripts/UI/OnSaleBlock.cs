/*
 * Badge holder with three mutually exclusive blocks: small sale, big sale and extra present. Each
 * Show method activates its own block, deactivates the other two and writes the value as a
 * percentage, so 25 becomes "25%".
 */
using UnityEngine;

public class OnSaleBlock : MonoBehaviour
{
    public GameObject extraPresentBlock;
    public UILabel extraPresentLabel;
    public GameObject onSaleSmallBlock;
    public UILabel onSaleSmallLabel;
    public GameObject onSaleBigBlock;
    public UILabel onSaleBigLabel;
    public void ShowOnSaleSmall(int onSaleValue)
    {
        NGUITools.SetActive(onSaleSmallBlock, true);
        NGUITools.SetActive(onSaleBigBlock, false);
        NGUITools.SetActive(extraPresentBlock, false);
        onSaleSmallLabel.text = string.Format("{0}%", onSaleValue);
    }

    public void ShowOnSaleBig(int onSaleValue)
    {
        NGUITools.SetActive(onSaleSmallBlock, false);
        NGUITools.SetActive(onSaleBigBlock, true);
        NGUITools.SetActive(extraPresentBlock, false);
        onSaleBigLabel.text = string.Format("{0}%", onSaleValue);
    }

    public void ShowExtraPresent(int extraPresentValue)
    {
        NGUITools.SetActive(onSaleBigBlock, false);
        NGUITools.SetActive(onSaleSmallBlock, false);
        NGUITools.SetActive(extraPresentBlock, true);
        extraPresentLabel.text = string.Format("{0}%", extraPresentValue);
    }
}
