/*
 * Forwards each press to the Main Camera's handler, identifying the sensor by its object's name.
 */
using UnityEngine;

public class AITSensorReceiver : MonoBehaviour {
	TestAITSensorController SControl;
	void Start () {
	
		SControl=GameObject.Find("Main Camera").GetComponent<TestAITSensorController>();
	}
	
	public void OnPress () {
		
		SControl.SharedHandler(gameObject.name);
	}
}
