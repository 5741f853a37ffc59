/*
 * Turns on-screen button toggles into throttle and steering values for driving tests. The buttons
 * are also used to reload the first scene, switching off the FPS counter that Start turns on. Gas
 * raises Accel by 1 per second and brake lowers it by 2 per second. With neither pressed, Accel
 * decays toward zero at 1 per second; steering behaves the same way. Both values stay within
 * -1..1.
 */
using UnityEngine;

public  class TestAITSensorController : MonoBehaviour 
{
    public bool GasPedalPressed, BrakePedalPressed, LeftArrowPressed, RightArrowPressed;
    public float Accel, Steer;

    private void Start()
    {
        GameObject.Find( "Advanced FPS Counter" ).GetComponent< CodeStage.AdvancedFPSCounter.AFPSCounter >().enabled = true;
    }

    public  void  SharedHandler( string _button )
    {
        switch( _button )
        {
            case "GasPedal": GasPedalPressed = !GasPedalPressed; break;
            case "BrakePedal": BrakePedalPressed = !BrakePedalPressed; break;
            case "LeftSteerArrow": LeftArrowPressed = !LeftArrowPressed; break;
            case "RightSteerArrow": RightArrowPressed = !RightArrowPressed; break;
            case "ReloadLevel":
                GameObject.Find( "Advanced FPS Counter" ).GetComponent< CodeStage.AdvancedFPSCounter.AFPSCounter >().enabled = false;
                Application.LoadLevel( 0 ); break;
        }
    }
	
    void  Update (){
            if(GasPedalPressed) Accel += Time.deltaTime;		
            else if(BrakePedalPressed) Accel -= Time.deltaTime*2;
            else if(Accel != 0.0f){
                    // Decay snaps to zero once it would cross the sign. For example, Accel 0.05
                    // with a 0.1 s frame would reach -0.05, so it becomes 0.
                    float sign = Mathf.Sign(Accel);
                    Accel -= Time.deltaTime * sign;
                    if(Mathf.Sign(Accel) != sign)
                            Accel = 0.0f;
            }		
		
            if(RightArrowPressed) Steer += Time.deltaTime;		
            else if(LeftArrowPressed) Steer -= Time.deltaTime;
            else if(Steer != 0.0f){
                    float sign = Mathf.Sign(Steer);
                    Steer -= Time.deltaTime * sign;
                    if(Mathf.Sign(Steer) != sign)
                            Steer = 0.0f;
            }		
		
            Accel = Mathf.Clamp(Accel, -1.0f, 1.0f);
            Steer = Mathf.Clamp(Steer, -1.0f, 1.0f);
    }
}
