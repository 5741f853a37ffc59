/*
 * Turns a pressed slider arrow into a code from 0 to 3, worked out from the object's name, and
 * hands it to the suspension interface.
 */
using UnityEngine;

public class UISuspensionSliderArrowReturn : MonoBehaviour {

	public SuspensionInterface SuspControl;
	
	void OnPress(){

		bool _left = (name .Contains("Left"));
		bool _invert_dist = !(name.Contains("Dist"));

		// Left without "Dist" gives 0, left with "Dist" gives 1, right without "Dist" gives 2, and
		// right with "Dist" gives 3.
		int _switcher = 0;
		//Left arrow
		if(_left){
			if(!_invert_dist) _switcher = 1;
		}else{
			//right arrow
			if(_invert_dist)_switcher = 2;else _switcher = 3;
		}
		
		SuspControl.SetPressSliderArrows(_switcher);
	}
}
