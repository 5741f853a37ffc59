/*
 * Logs a debug message when a slider release event arrives; nothing else happens.
 */
using UnityEngine;

public class UISliderEventReceiver : MonoBehaviour {
	
	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void OnRelease(){
	
		Debug.Log("OnRelease");
	}
}
