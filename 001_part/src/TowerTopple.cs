using UnityEngine;

[System.Serializable]
///<description>
/// Main component simplifier component. Had to set this up to minimize the references required for every script...
///</description>
public class TowerTopple : MonoBehaviour
{
	/// Main Game Components
	public static GameFlow gameFlow;
	public static TowerSetUp towerSetUp;
	public static BrickSelect brickSelect;
	public static DragRigidbody dragRigidbody;
	/// Cameras in use
	public static MasterCamera camMaster;
	public static UserCamera userCamera;
	public static ZoomCamera zoomCamera;

	public static Approx approx;
	public static InputMgr inputMgr;
	public float gravDest;
	public Vector3 fallDirection;
	public int pivotPoint;
	public bool gavityBoost;
	public float heading;
	public float camDirection;
	public float timer;

	/// Setup our testimate components
    public virtual void Awake()
	{
		gameFlow        = (GameFlow)GetComponent(typeof(GameFlow));
		towerSetUp      = (TowerSetUp)GetComponent(typeof(TowerSetUp));
		approx          = (Approx)GetComponent(typeof(Approx));
		brickSelect     = (BrickSelect)GetComponent(typeof(BrickSelect));
		inputMgr		= (InputMgr)GetComponent(typeof(InputMgr));
		dragRigidbody   = (DragRigidbody)GetComponent(typeof(DragRigidbody));
		// The camera components are looked up on Camera.main, so a main camera must exist when
		// Awake runs or these lines throw.
		camMaster		= (MasterCamera)Camera.main.GetComponent(typeof(MasterCamera));
		userCamera		= (UserCamera)Camera.main.GetComponent(typeof(UserCamera));
		zoomCamera		= (ZoomCamera)Camera.main.GetComponent(typeof(ZoomCamera));
		fallDirection   = Vector3.zero;
		// A pivot of -1 means no layer has been set; Sstart still uses it, giving a focal height
		// of about 1.42.
		pivotPoint      = -1;
	}
    
    public virtual void ToppleCam(float dir)
    {
    	float heading135;
    	float heading225;
        // The two candidate headings are the fall heading rotated by 135 and 225 degrees, so the
        // camera views the fall from either diagonal side.
        heading135	= dir + 90 + 45;
        heading225  = dir + 270 - 45;
        
        // Pick whichever candidate needs the smaller turn from the current heading.
        if(Mathf.Abs(camMaster.Cam_AngDiff(heading135)) < Mathf.Abs(camMaster.Cam_AngDiff(heading225)))
        	camMaster.camDestHeading = heading135;
        else
			camMaster.camDestHeading = heading225;
		
		// camDirection keeps the sign of the remaining turn, so Topple keeps orbiting the same way
		// at one degree per frame.
		if(camMaster.Cam_AngDiff(camMaster.camDestHeading) > 0)
	        camDirection  = 1;
    	else
    		camDirection  = -1;
    		
    }
    
	///<description>
	/// We are start doing things after we collpased, and setup our cam so we can top it over slowly after
	///</description>
	public virtual void Sstart ()
	{
		//LOG: Count this tower
		StatLog.LogStat (EStatItem.COLLAPSED_TOWER, 0);

		gravDest = -180;
		userCamera.enabled = false;
		zoomCamera.enabled = false;
		
        camMaster.camDestFocalPoint.x   = fallDirection.x * 5;
        camMaster.camDestFocalPoint.z   = fallDirection.z * 5;
        // The fall direction is flattened after the focal point is set, so any vertical part is
        // dropped before the heading and gravity boost use it.
        fallDirection.y					= 0;
        dragRigidbody.Terminate();
    	// Each layer is taken as 0.58 units high; pivot layer 10 puts the camera and focus at 7.8.
    	camMaster.camDestPosition.y		= pivotPoint * .58f + 2;
    	camMaster.camDestFocalPoint.y	= pivotPoint *.58f + 2;
    	camMaster.camDestPitch      	= 15;
    	
    	// Atan2 takes x first, so the heading is measured from +Z toward +X, in radians.
    	heading     					= Mathf.Atan2(fallDirection.x, fallDirection.z);
    
		// The divisor is slightly above pi, so the degrees come out a little high, about 180.03
		// for pi radians.
		ToppleCam(heading * 180 / 3.141f);
        camMaster.camDestDistance	= 17f;
        
        if(gavityBoost)
        	Physics.gravity+= fallDirection * 52;
        timer = 0;
	}
	
	///<description>
	/// Simulate gravity still mostly horizontal, and zoom over to see the topple
	///</description>
    public virtual void Topple()
	{
		timer += Time.deltaTime;
		
		// Each frame y moves one eighth of the way toward gravDest, so it approaches -180 smoothly
		// and never jumps.
		float newGravY = (gravDest + Physics.gravity.y * 7) / 8;
		Vector3 grav = Physics.gravity;
		grav.y = newGravY;
		Physics.gravity = grav;
		
		// The horizontal pull shrinks by 2% per frame, which after 100 frames leaves about 13% of
		// it.
		float newGravX = Physics.gravity.x * .98f;
		Vector3 gravX = Physics.gravity;
		gravX.x = newGravX;
		Physics.gravity = gravX;
		
		float newGravZ = Physics.gravity.z * .98f;
		Vector3 gravZ = Physics.gravity;
		gravZ.z = newGravZ;
		Physics.gravity= gravZ;
		
		Debug.DrawRay(Vector3.zero, fallDirection * 4,Color.green);
	   	Environment.Shadow_Fade();
	   	
		// The orbit only advances once the camera reaches its target and is not in LOOKAT mode.
		if(camMaster.Cam_IsAtTarget() && camMaster.camMode != ECamModes.LOOKAT)
		{
        	camMaster.camDestHeading+= camDirection;
		}
		
	}

	///<description>
	///We pass a topple direction according to the layer that decides to topple 
	///</description>
	public virtual void SetDirection ( Vector3 dir)
	{
		// A zero vector normalizes to zero, which leaves no horizontal pull and a heading of zero.
		fallDirection = dir.normalized;
	}
	
	///<description>
	///We pass the height of the layer that the tower pivots on
	///</description>
	public virtual void SetLayer (int height)
	{
		pivotPoint = height;
	}
	
	///<description>
	///Boost the gravity
	///</description>
	public virtual void SetGravityBoost (bool flag)
	{
		gavityBoost = flag;
	}

	public virtual void Main() {}
}
