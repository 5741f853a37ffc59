/*
 * Loads scene index 1 ten seconds after starting.
 */
using UnityEngine;

public	class	TestLoadScene	:	MonoBehaviour	{
	private	float	time;

	void	Start()	{	}

	void	Update()	{	
		time+=Time.deltaTime;
		if(time>10){
			Application.LoadLevel(1);
			time=-111111;
		}
	}

}
