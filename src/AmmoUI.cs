/*
 * Shows the local player's ammo as a "current/max" label and a fill image, through a static
 * instance so any code can call SetAmmoText without holding a reference. Start registers the
 * instance and shows a full count. SetAmmoText then redraws the label and tweens the fill only
 * when the count changes, unless forced.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AmmoUI : MonoBehaviour
{
    public TextMeshProUGUI tmpText;
    public static AmmoUI instance;
    public Image imageIndicator;

    /// <summary>
    /// Last count drawn. SetAmmoText compares against it to skip redundant redraws, and Start
    /// overwrites it with the full count.
    /// </summary>
    public static int lastAmmo = 4;
    void Start()
    {
        instance = this;
        int maxAmmo = 3;
        if (CPlayerManager.myPlayer != null)
        {
            maxAmmo = CPlayerManager.myPlayer.maxAmmo;
        }
        if (tmpText != null)
        {
            // The max is drawn smaller through a TMP size tag, e.g. a max of 3 shows "3" followed
            // by a small "/3".
            tmpText.text = maxAmmo + "<size=7>/" + maxAmmo + "</size>";
            lastAmmo = maxAmmo;
            if (instance.imageIndicator)
            {
                instance.imageIndicator.fillAmount = 1;
            }
        }
    }

    public static void SetAmmoText(int amount, bool force = false)
    {
        if (instance != null)
        {
            // force redraws even when the count has not changed.
            if (amount != lastAmmo || force)
            {
                int maxAmmo = 10;
                if (CPlayerManager.myPlayer != null)
                {
                    maxAmmo = CPlayerManager.myPlayer.maxAmmo;
                }
                lastAmmo = amount;

                // A max of zero hides the counter: the label is emptied and the fill image
                // disabled.
                if (maxAmmo == 0)
                {
                    instance.tmpText.text = string.Empty;
                    if (instance.imageIndicator && instance.imageIndicator.enabled)
                    {
                        instance.imageIndicator.enabled = false;
                    }
                }
                else if (instance.tmpText != null)
                {
                    instance.tmpText.text = (amount == 0 ? "<color=red>" : string.Empty) + amount + (amount == 0 ? "</color>" : string.Empty) + "<size=7>/" + maxAmmo + "</size>";
                }

                // Stops any fill tween still running so the new one does not compete with it.
                instance.imageIndicator.DOKill();
                if (instance.imageIndicator != null && CPlayerManager.myPlayer != null)
                {
                    if (amount == 0)
                    {
                        instance.imageIndicator.DOFillAmount(0, 0.25f);
                    }
                    else
                    {
                        // Fill is the fraction left, e.g. 2 of 4 tweens to 0.5 over a quarter
                        // second.
                        instance.imageIndicator.DOFillAmount((float)amount / CPlayerManager.myPlayer.maxAmmo, 0.25f);
                    }
                }
            }
        }
    }
}
