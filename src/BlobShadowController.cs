/*
 * Keeps a shadow object at a fixed height above its parent each frame, facing straight down and
 * turned to match the parent's heading.
 */
using UnityEngine;

public class BlobShadowController : MonoBehaviour {
		
	private Transform mTransform;
			
	void Start () {
	 	 mTransform = transform;
	}
		
	void Update () {
	 
	     mTransform.position = mTransform.parent.position + Vector3.up * 8.246965f;
		 mTransform.rotation = Quaternion.LookRotation(-Vector3.up,mTransform.parent.forward);	
		 
	}
		
}
