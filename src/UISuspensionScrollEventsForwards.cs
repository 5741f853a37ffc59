/*
 * Forwards click, drag and press events alike to the suspension interface, so any of them makes it
 * recompute its percentages.
 */
using UnityEngine;

public class UISuspensionScrollEventsForwards : MonoBehaviour {
	
	public SuspensionInterface SuspControl;
	
	public void OnClick(){
		SharedHandler();
	}
	
	public void OnDrag(){
		SharedHandler();
	}
	
	public void OnPress(){
		SharedHandler();
	}
	
	void SharedHandler(){
		SuspControl.UpdatePercents();
	}
}
