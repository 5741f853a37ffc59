/*
 * Adds a shadow blob, two front spot lights and engine sound to a car when it starts. Other code
 * sets the hidden flags before Start runs, and they choose which parts are added. The body is
 * looked for at Body/body first, then under Body/kit_standart. Each light is placed at the
 * matching LeftFrontLight or RightFrontLight marker under Body/LensLights. In Studio mode a
 * separate light prefab is used. Sound needs a SoundController on the same object, and rival cars
 * are played at a volume divided by 1.7.
 */
using UnityEngine;

public class TestAddBlobs : MonoBehaviour {
    [HideInInspector]
    public  bool  SoundEnable = false, RivalCar = false;
    [HideInInspector]
    public bool ShadowEnable = true, FrontLightsEnable = true;
    [HideInInspector]
    public Transform[] FLs = new Transform[ 2 ];

    void Start () {
        Object shadow = Resources.Load ("CarShadowBlob", typeof (GameObject));
        Object light = Resources.Load ("FrontSpotLight", typeof (GameObject));

        Transform body = transform.FindChild ("Body").FindChild ("body");
        if (body == null) {
            body = transform.FindChild ("Body").FindChild ("kit_standart").FindChild ("body");
        }
        Vector3 sizes = body.renderer.bounds.size;

        if (ShadowEnable) {
            Transform blob = ((GameObject)Object.Instantiate (shadow)).transform;
            blob.gameObject.layer = 10;
            // The blob sits 0.03 above the car's origin and is turned 90 degrees about Y.
            blob.parent = transform;
            blob.localPosition = new Vector3 (0, 0.03f, 0);
            blob.localRotation = Quaternion.Euler (new Vector3 (0, 90, 0));
        }
        if (FrontLightsEnable) 
        {
            string[] sides = new string[] {"Left", "Right"};
            Transform lens = transform.FindChild( "Body" ).FindChild( "LensLights" );
            bool designer = Configuration.Mode == GameModeE.Studio;
            if( designer )
                light = Resources.Load( "FrontSpotLightStudio", typeof(GameObject) );
            for( int i = 0; i < 2; i++ )
            {
                Transform fl = FLs[ i ];
                Transform lens_front = lens.FindChild( sides[ i ] + "FrontLight" );
                fl = ((GameObject)Object.Instantiate( light )).transform;
                // The light and the marker share the LensLights parent, so copying the local
                // position puts them in the same spot.
                fl.parent = lens;
                fl.localPosition = lens_front.localPosition;
                fl.localRotation = new Quaternion();                
            }
        }
        if (SoundEnable) {
            SoundController soundCor = (SoundController)gameObject.GetComponent (typeof (SoundController));
            soundCor.engineThrottle = (AudioClip)Resources.Load ("EngineSound", typeof (AudioClip));
            soundCor.engineThrottlePitchFactor = 0.9f;
            soundCor.InitSound ();
            if (RivalCar)
                soundCor.SoundLevel /= 1.7f;
        }
    }
}
