/*
 * Sends the spoiler controller an item index parsed from the parent object's name; a non-numeric
 * name makes Convert.ToInt32 throw.
 */
using UnityEngine;

public class UISpoilerItemReceiver : MonoBehaviour {
	
	public SpoilersInterfaceController SpoilersController;
	
	void ReleaseItem(){
		SpoilersController.ItemReleaseHandler(System.Convert.ToInt32(transform.parent.name));
	}
}
