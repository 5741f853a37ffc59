/*
 * Keeps a shadow object at a fixed height above its parent each frame, facing straight down and
 * turned to match the parent's heading.
 */
using UnityEngine;

public class BlobShadowController : MonoBehaviour {
		
	private Transform mTranform;
			
	void Start () {
	 	 mTranform = transform;
	}
		
	void Update () {
	 
	     mTranform.position = mTranform.parent.position + Vector3.up * 8.246965f;
		 mTranform.rotation = Quaternion.LookRotation(-Vector3.up,mTranform.parent.forward);	
		 
	}
		
}
