/*
 * Sets Bar's fill to curCharge/maxCharge, so a charge of 3 of 4 gives 0.75.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIChargebar : MonoBehaviour
{
  [SerializeField] private Image Bar;

  public void SetCharge(int curCharge, int maxCharge)
  {
    var fillAmount = (float)curCharge / (float)maxCharge;
    Bar.fillAmount = fillAmount;
  }
}
