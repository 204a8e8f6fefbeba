/*
 * Shows the current currency total each time the label is enabled.
 */
using UnityEngine;

public class TotalCoins : MonoBehaviour {
	public UILabel chestLabel;
	
	private void Awake() {
		chestLabel = GetComponent<UILabel>();
	}
	
	private void OnEnable() {
		chestLabel.text = "" + StatisticsTracker.GetCurrency();
	}
}
