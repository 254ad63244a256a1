/*
 * Right after Start, alternates between the normal and white appearance sets every 0.1 seconds
 * over nine steps, then stays on the normal set.
 */
using UnityEngine;

public class FlashBlinker : MonoBehaviour {
	public GameObject[] normalAppearances;
	public GameObject[] whiteAppearances;

	private int flashCount;
	private float flashDuration;
	private float FLASH_DURATION = 0.1f;

	// Use this for initialization
	void Start () {
		this.flashCount = 9;
		this.flashDuration = FLASH_DURATION;
	}
	
	// Update is called once per frame
	void Update () {
		if (this.flashCount > 0) {
			this.flashDuration -= Time.deltaTime;
			if (this.flashDuration <= 0) {
				this.flashCount--;

				// The final step forces the normal look, about 0.9 seconds after Start.
				if (this.flashCount == 0) {
					SetNormalAppearancesActive(true);
					SetWhiteAppearancesActive(false);
				}
				else {
					// After the decrement, even counts show normal and odd counts show white. From
					// 9 the steps run normal at 8, white at 7, down to white at 1, giving four
					// white flashes.
					SetNormalAppearancesActive(this.flashCount % 2 == 0);
					SetWhiteAppearancesActive(! (this.flashCount % 2 == 0));
				}
				
				this.flashDuration = FLASH_DURATION;
			}
		}
	}

	private void SetNormalAppearancesActive(bool active) {
		foreach (GameObject appearance in normalAppearances) {
			appearance.SetActive(active);
		}
	}

	private void SetWhiteAppearancesActive(bool active) {
		foreach (GameObject appearance in whiteAppearances) {
			appearance.SetActive(active);
		}
	}
}
