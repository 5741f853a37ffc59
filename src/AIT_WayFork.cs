/*
 * Acts as a trigger at a road fork and reacts to car colliders entering it. A car heading within
 * 30 degrees of the fork's forward direction, which is reversed when ZDirection is -1, is passed
 * with this fork to the path database found on Main Camera at Start. Any other entry is reported
 * as leaving the crossroad, if one is assigned. The two small classes hold per-fork point lists
 * and links to opposite forks for the inspector.
 */
using UnityEngine;

public class AIT_WayFork : MonoBehaviour {
	public bool TrafficShift; //Traffic already shifts earlier, before enter collider
	public bool OnlyRaceCars;
	public bool OnlyTrafficCars;
	public bool DisableBottomCollider;
	
	public float ZDirection = 1f;
	
	public int[] TurnLeftCrossLines; //Traffic will stop at crossroad
	public int CrossroadSideN; //Defines the position of the fork relative crossroad (front direction is generates from it)
	public AIT_CrossroadController CrossroadCntrl;
	
	
	
	public string[] TrafficExitDirections;
	public Transform TrafficStopLine;
	
	public int[] ExitTurnsDirection; //Define the direction of turns after fork
	
	public int ForcedFork= -1; //Forcing forking to fork N, overrides array information (for non-standart fork shapes);
	public int VisualDirectionK = 1; // Defines if player enters Fork from backward side
	
	public float[] ExitPointsDirection;
	public bool[] ExitPointsDrift;
	public int TurnLeftForkN= -1; //When traffic sees turns left = NULL, it take this fork index as next wpds target
	public float DistanceToCP=10f;
	
	public ExitPoints[] DriftAdditctivePoints;
	public GameObject[] EnterPoints;
	public ExitPoints[] ExitPoints;
	public OppositeForkStruct[] OppositeForks;
	public int[] NOC_DisabledCount;
	
	private AIT_PathDatabase PathDB;
	
	void Start () {
		PathDB = GameObject.Find("Main Camera").GetComponent<AIT_PathDatabase>();
	}
	
	void OnTriggerEnter(Collider _col)
	{
		// Only colliders named Collider count, and the car is taken as their root transform.
		if(_col.name=="Collider")
		{
			Transform _root = _col.transform.root;
			float _angle = Vector3.Angle(_root.forward, transform.forward*ZDirection);
			
			if(_angle < 30f)
			{
				if(_root.name=="TruckTraffic(Clone)")
				{
					Debug.Log("30degrees+ "+this.gameObject.name);
				}
				PathDB.ForkTriggerHandler(_root, this);
			}else{
				if(CrossroadCntrl!=null)
				{
					CrossroadCntrl.ExitFromCrossroad(_root);
				}
			}
		}
	}
}

[System.Serializable]
public class ExitPoints {
	public GameObject[] Points;
}

[System.Serializable]
public class OppositeForkStruct {
	public AIT_WayFork ForkData;
	public int ForkNum;
}
