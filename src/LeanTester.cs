using UnityEngine;
using System.Collections;

public class LeanTester : MonoBehaviour {
	
	public float timeout = 15f;

	#if (UNITY_4_3 || UNITY_4_5 || UNITY_4_6 || UNITY_4_7)
	public new bool useGUILayout = false;
	#endif	

	public void Start() {
		StartCoroutine( timeoutCheck() );
	}

	private IEnumerator timeoutCheck() {
		float pauseEndTime = Time.realtimeSinceStartup + timeout;
		while (Time.realtimeSinceStartup < pauseEndTime) {
			yield return 0;
		}
		if (!LeanTest.testsFinished) {
			Debug.Log( LeanTest.formatB("Tests timed out!"));
			LeanTest.overview();
		}
	}	

}
