/*
 * Merges the bricks of a settled tower layer into one physics body, then stacks several such
 * layers into a single larger body and can undo both steps. LayerCanBeApproxed decides whether a
 * layer is still enough to merge. LayerApprox picks a master brick, parents the other bricks to
 * it, turns off their physics, and grows a bounding box in the master's local frame.
 * SuperApprox_Layers and SuperApprox_Build then fold whole approximated layers above a base layer
 * into that base's master and add a pooled top collider. LayerRevert and the RevertAll methods
 * unparent the bricks and restore per-brick physics, working from the top down.
 */
using UnityEngine;

[System.Serializable]
public class Approx : MonoBehaviour
{
    /// <summary>
    /// Static, so every Approx instance shares the TowerSetUp found by the most recent Awake;
    /// almost every method here reads brick dimensions and layers from it.
    /// </summary>
    public static TowerSetUp towerSetUp;
    public static BrickSelect brickSelect;

    public GameObject SATop;
    /// <summary>
    /// Pool of top-collider objects indexed by the base layer's id; SuperApprox_Build activates one
    /// entry, and LayerRevert deactivates it again.
    /// </summary>
    public static GameObject[] SATopObj;
    
	/// <summary>
	/// Scratch buffer for Approx_ExpandBounds, which holds the four corners of one face of the
	/// added layer's box here.
	/// </summary>
	public Vector3[] cornersBB = new Vector3[4];
	/// <summary>
	/// Local-space corners of one brick-sized box, filled by Main; Approx_AddBrick reads them, so
	/// they must be set before any layer is merged.
	/// </summary>
	public Vector3[] corners = new Vector3[8];
	
	public static int maximumSASize = 5;
	
	/// <summary>
	/// Both components must sit on this same GameObject, because the casts below read them from it.
	/// </summary>
	public void Awake()
	{
		int i;
		int l;
		
		towerSetUp = (TowerSetUp)gameObject.GetComponent(typeof(TowerSetUp));
		brickSelect = (BrickSelect)gameObject.GetComponent(typeof(BrickSelect));
		
		l = towerSetUp.bricksMax;
		
		// The pool gets one entry per possible brick index (bricksMax), which covers any layer id
		// used as an index later; each clone starts inactive until a super approximation claims
		// it.
		SATopObj = new GameObject[l];
		
		for ( i = 0; i < l; i++ )
		{
			SATopObj[i] = (GameObject)Instantiate(SATop);
			SATopObj[i].active = false;
		}
	}
	
	/// <summary>
	/// Turns a brick into a passive child before it is parented to a master, so the child's
	/// rigidbody neither simulates nor collides while it rides along with the master's transform.
	/// </summary>
	public void BrickDisablePhysics( GameObject brickObj )
    {
        brickObj.rigidbody.isKinematic = true;
        brickObj.rigidbody.interpolation = RigidbodyInterpolation.None;
        brickObj.rigidbody.detectCollisions = false;
    }
    
    public void BrickEnablePhysics( GameObject brickObj )
    {

		// The wake-up always happens, but a brick that still has a parent returns early and stays
		// kinematic; only bricks that have been detached get full simulation back.
		brickObj.rigidbody.WakeUp();
		
		if ( brickObj.transform.parent != null )
			return;

		brickObj.rigidbody.interpolation = RigidbodyInterpolation.Interpolate;
        brickObj.rigidbody.isKinematic = false;
        brickObj.rigidbody.detectCollisions = true;
        brickObj.collider.isTrigger = false;
    }
    
    
    /// <summary>
    /// Restores a former master to single-brick physics: the collider shrinks back to one brick,
    /// the mass is set to 2, the centre of mass moves to the origin, and the inertia tensor goes
    /// back to fixed values.
    /// </summary>
    public void BrickRevertMaster( GameObject brickObj )
    {
    	BoxCollider b = null;
    	
    	b = (BoxCollider)brickObj.GetComponent(typeof(BoxCollider));
    	
    	float len = towerSetUp.brickLength;
    	float hei = towerSetUp.brickHeight;
    	float bsz = towerSetUp.brickSize;
    	
    	Vector3 size = b.size;
    	size.x = len;
        size.y = hei;
        size.z = bsz;
        b.size = size;
        b.center = new Vector3(0,0,0);
        
        brickObj.rigidbody.isKinematic = false;
		brickObj.rigidbody.mass = 2.0f;
		brickObj.rigidbody.centerOfMass = new Vector3(0,0,0);
		brickObj.rigidbody.inertiaTensor = new Vector3(0.7f, 6.65f, 6.3f);

    }
    
    
    /// <summary>
    /// Sizes the master's collider to the layer's box. Height follows the box only when there are
    /// three or more children; for example, with 2 children the collider stays one brick high.
    /// </summary>
    public void Approx_SetBoxCollider( GameObject brickObj, LayerData approx )
    {    

    	BoxCollider b = null;
    	
    	b = (BoxCollider)brickObj.GetComponent(typeof(BoxCollider));
    	
    	Vector3 size = b.size;
    	size.x = approx.boxMax.x - approx.boxMin.x;
        
        if ( approx.approxChildren >= 3 )
        	size.y = approx.boxMax.y - approx.boxMin.y;
        else
        	size.y = towerSetUp.brickHeight;
        	
        size.z = approx.boxMax.z - approx.boxMin.z;
        b.size = size;
        b.center = approx.boxCentre;

    }
    
    /// <summary>
    /// Turns the master into the body for the whole group. Its mass is 2 per brick, so 2 children
    /// plus the master give (2+1)*2 = 6.
    /// </summary>
    public void BrickBecomeMaster( GameObject brickObj, LayerData approx, bool kine )
    {
    
    	bool wakeup;
    	
    	// Holds whether the body was sleeping before isKinematic is changed; nothing later in the
    	// method reads it.
    	wakeup = brickObj.rigidbody.IsSleeping();
    	brickObj.rigidbody.isKinematic = false;
    	
    	

    	// A super approximation has superTop at or above its own id, and then its centre of mass
    	// comes from the stacked layers; it is converted from world space into the master's local
    	// frame on the next line.
    	if ( approx.superTop >= approx.id )
    	{
    		brickObj.rigidbody.centerOfMass = towerSetUp.COGlayers(approx.id, approx.superTop);
    		brickObj.rigidbody.centerOfMass = brickObj.transform.InverseTransformPoint(brickObj.rigidbody.centerOfMass);
    	}
    		
    	brickObj.rigidbody.mass = ( approx.approxChildren + 1) * 2.0f;
    	
    	
    	// inertia tensor
    	float x = towerSetUp.brickLength;
    	float y = (approx.boxMax.y - approx.boxMin.y) * 0.5f;
    	float z = towerSetUp.brickSize;
    	
    	Vector3 inertiatensor;
    	
    	// Solid-box inertia terms built from half the box height with the full brick length and
    	// width, divided by 3. For example, x=3, y=0.5 and z=1 give (1.25/3, 10/3, 9.25/3) before
    	// the scaling below.
    	inertiatensor = new Vector3( (y*y+z*z)/3, (x*x+z*z)/3, (x*x+y*y)/3 );
    	

    	inertiatensor *= brickObj.rigidbody.mass * 3.5f;
    	brickObj.rigidbody.inertiaTensor = inertiatensor; 
    	
    	
    	// fix rigidbody
    	if ( approx.approxChildren <= 3 )
    		return;
    	
    	brickObj.rigidbody.isKinematic = kine;

    }
    
    
    /// <summary>
    /// Merges the bricks of one layer into the master brick. Box growth runs before
    /// BrickBecomeMaster because the inertia depends on the final box height.
    /// </summary>
    public void LayerApprox( LayerData approx )
    {    

    	int i;
    	BrickData bm = null;
    	
    	// work out the master brick
    	bm = towerSetUp.Tower_GetNearestAveragePosition(approx);
    
    	// With only two bricks, the first one is the master, whatever the nearest-to-average
    	// result was.
    	if ( approx.brickCount == 2 )
    		bm = approx.bricks[0];
    
    	approx.brickMaster = bm;
    	
    	// approx is parent
    	approx.parentLayer = approx;
    
    	// set size of bb to min
    	approx.boxMin.x = -towerSetUp.brickLength * 0.5f;
        approx.boxMin.y = -towerSetUp.brickHeight * 0.5f;
        approx.boxMin.z = -towerSetUp.brickSize * 0.5f;
        
        approx.boxMax.x = towerSetUp.brickLength * 0.5f;
        approx.boxMax.y = towerSetUp.brickHeight * 0.5f;
        approx.boxMax.z = towerSetUp.brickSize * 0.5f;
        
        // grow bounding box and set bricks as child
    	for ( i = 0; i < approx.brickCount; i++ )
    	{
    		// Each brick other than the master widens the box before it is parented, so its
    		// corners are measured in the master's frame while it is still free.
    		if ( approx.bricks[i] != bm )
    		{
    			Approx_AddBrick(approx, approx.bricks[i]);
	    		BrickDisablePhysics(approx.bricks[i].obj);
    			// attach to parent
    			approx.bricks[i].obj.transform.parent = bm.obj.transform;
    			
    			approx.approxChildren++;
	    	}
    	}
    	
    	Approx_SetBoundsCentre(approx);
    	
    	BrickBecomeMaster(bm.obj, approx, false);
    	
    	Approx_SetBoxCollider(bm.obj, approx);
    
    	//Let's work out the centre of mass now that we've resized
    	
    	Vector3 com;
    	
    	com = towerSetUp.Tower_GetLayerAveragePosition(approx);
    	// The centre of mass is the layer's average world position, converted into the master's
    	// local frame because Unity takes centerOfMass in local coordinates.
    	bm.obj.rigidbody.centerOfMass = bm.obj.transform.InverseTransformPoint(com);

    }
    
    
    //////////////////////////////////////////////////////////////////////////////////////
    
    
    public void BrickBecomeMasterP( GameObject brickObj, LayerData approx )
    {    
    	BoxCollider b = null;
    	
    	b = (BoxCollider)brickObj.GetComponent(typeof(BoxCollider));
    	
    	Vector3 size = b.size;
    	size.x = approx.boxMax.x - approx.boxMin.x;
        
        if ( approx.approxChildren > 3 )
        	size.y = approx.boxMax.y - approx.boxMin.y;
        else
        	size.y = towerSetUp.brickHeight;
        	
        size.z = approx.boxMax.z - approx.boxMin.z;
        b.size = size;
        b.center = approx.boxCentre;
    }
    
    /// <summary>
    /// Computes the merged box into the given collider without parenting bricks or changing
    /// physics, and returns the chosen master. approx.brickMaster is cleared before returning, so
    /// the layer is not left marked as merged.
    /// </summary>
    public BrickData LayerApproxP( LayerData approx, BoxCollider bc )
    {
    
    	int i;
    	BrickData bm = null;
    	
    	// work out the master brick
    	bm = towerSetUp.Tower_GetNearestAveragePosition(approx);
    	approx.brickMaster = bm;
    	
    	// set size of bb to min
    	approx.boxMin.x = -towerSetUp.brickLength * 0.5f;
        approx.boxMin.y = -towerSetUp.brickHeight * 0.5f;
        approx.boxMin.z = -towerSetUp.brickSize * 0.5f;
        
        approx.boxMax.x = towerSetUp.brickLength * 0.5f;
        approx.boxMax.y = towerSetUp.brickHeight * 0.5f;
        approx.boxMax.z = towerSetUp.brickSize * 0.5f;
        
        // grow bounding box
    	for ( i = 0; i < approx.brickCount; i++ )
    	{
    		if ( approx.bricks[i] != bm )
	    		Approx_AddBrick(approx, approx.bricks[i]);
	   	}

    	Approx_SetBoundsCentre(approx);
    	// Cleared here, after Approx_AddBrick has used the master's transform as the reference
    	// frame.
    	approx.brickMaster = null;

    	Vector3 sizeVec = bc.size;
    	
    	sizeVec.x = approx.boxMax.x - approx.boxMin.x;

        // approxChildren is not incremented in this method, so the height choice depends on
        // whatever count the layer already holds.
        if ( approx.approxChildren > 3 )
        	sizeVec.y = approx.boxMax.y - approx.boxMin.y;
        else
        	sizeVec.y = towerSetUp.brickHeight;
        	
        sizeVec.z = approx.boxMax.z - approx.boxMin.z;
        bc.size = sizeVec;
        bc.center = approx.boxCentre;
    	
    	return bm;
    }

    //////////////////////////////////////////////////////////////////////////////////////

    
    
    public void LayerRevertP ( LayerData layer )
    {
		int i;

		for ( i = 0; i < layer.brickCount; i++ )
			if ( layer.bricks[i] != layer.brickMaster )
			{
			}
    }
    
    
    /// <summary>
    /// Undoes a merge. The first branch handles a plain layer that was folded into another layer's
    /// group. The second handles a layer that is itself merged, and it may merge the layer again.
    /// </summary>
    public void LayerRevert( LayerData layer )
    {
    	int i;

    	// Each released brick takes on the group master's velocity, so it keeps moving with the
    	// stack it came from instead of starting at rest.
    	if ( layer.usingApprox == false && layer.parentLayer != null && layer.parentLayer != layer )
    	{	
	    	for ( i = 0; i < layer.brickCount; i++ )
	    	{
	    		layer.bricks[i].obj.transform.parent = null;
	    		BrickEnablePhysics(layer.bricks[i].obj);
	    		layer.bricks[i].obj.rigidbody.velocity = layer.parentLayer.brickMaster.obj.rigidbody.velocity;
	    		// The parent's count drops by one for each brick, which matches ApproxAddLayer,
	    		// where every brick of the layer (its own master too) was counted.
	    		layer.parentLayer.approxChildren--;
	    	}
	    	layer.parentLayer = null;
    	}
    	
    	if ( layer.usingApprox == true )
    	{
    		if ( layer.parentLayer != null && layer.parentLayer != layer )
    		{
	    		for ( i = 0; i < layer.brickCount; i++ )
	    		{
	    			layer.bricks[i].obj.transform.parent = null;
	    			BrickEnablePhysics(layer.bricks[i].obj);
	    			layer.bricks[i].obj.rigidbody.velocity = layer.parentLayer.brickMaster.obj.rigidbody.velocity;
	    			layer.parentLayer.approxChildren--;
	    		}
	    		
	    		// No kids? we're the parent
	    		layer.approxChildren = 0;
	    	
	    		// Consider the case where we've just revert a top brick and we can reapprox
	    		if ( layer.brickCount == 3 )
	    		{
	    			LayerApprox( layer );
	    			layer.usingApprox = true;
	    			return;
	    		}
	    			
	    		layer.usingApprox = false;
    		
    		}
    		
     		// Inside the layer's own group, the non-master bricks are freed, and the master is
     		// restored to single-brick size, mass and inertia.
     		for ( i = 0; i < layer.brickCount; i++ )
    			if ( layer.bricks[i] != layer.brickMaster )
	    		{
	    			layer.bricks[i].obj.transform.parent = null;
	    			BrickEnablePhysics(layer.bricks[i].obj);
	    			layer.bricks[i].obj.rigidbody.velocity = layer.brickMaster.obj.rigidbody.velocity;
	    		}
	    		else
	    			BrickRevertMaster(layer.bricks[i].obj);
    		
    		towerSetUp.Layer_VisualiseLoad(layer);
    		
    		// No kids? we're the parent
    		layer.approxChildren = 0;
    		layer.usingApprox = false;
    	
    		// A base layer of a super group also gives back its pooled top collider: the collider
    		// is made a trigger and deactivated, and the layer is then merged again as a single
    		// layer.
    		if ( layer.superApprox == true )
    		{
    			SATopObj[layer.id].transform.parent = null;
    			BoxCollider b = (BoxCollider)SATopObj[layer.id].GetComponent(typeof(BoxCollider));
    			b.isTrigger = true;
    			SATopObj[layer.id].active = false;
    			layer.superApprox = false;
    			layer.parentLayer.approxChildren = 0;
    			layer.parentLayer = null;

    			LayerApprox(layer);
    			layer.usingApprox = true;
    		}
    		else 
    			layer.parentLayer = null;
    	}
    }
    
    /// <summary>
    /// Only the first three bricks are checked, so a layer needs at least three bricks; fewer
    /// always returns false.
    /// </summary>
    public bool LayerCanBeApproxed( LayerData layer )
    {
    	int i;
    	int sleep = 0;
    	bool rtn;
    	
    	if ( layer.brickCount < 3 )
    	{
    		rtn = false;	// NO
    		return rtn;
    	}
    	
    	// IF any one of these bricks are moving they may in the future flip instead of sliding
		// and then we'll have all sorts of trouble....
		// so only approx if all of these bricks are sleeping or barely awake
		for ( i = 0; i < 3; i++ )
		if ( layer.bricks[i].obj.rigidbody.IsSleeping() )
		{
			// A brick counts as still if it is asleep or its squared speed is under 0.0009, which
			// is a speed of 0.03.
			sleep++;
		}
		else if ( layer.bricks[i].obj.rigidbody.velocity.sqrMagnitude < 0.0009f )
		{
			sleep++;
		}

		if ( sleep == 3 )
		{
			rtn = true; 	// YES
			return rtn;
		}
		
    	Vector3 vr;
    	Vector3 av;
    	float dif;
    	// Squared limit for the relative velocity and relative angular velocity; 0.0484 is 0.22
    	// squared.
    	dif = 0.0484f;
    	
    	vr = layer.bricks[0].obj.rigidbody.velocity - layer.bricks[1].obj.rigidbody.velocity;
    	av = layer.bricks[0].obj.rigidbody.angularVelocity - layer.bricks[1].obj.rigidbody.angularVelocity;
    	
    	Vector3 localpos1;
    	Vector3 localpos2;
    	

    	// Positions of bricks 1 and 2 in brick 0's local frame. Both must lie within ±0.02
    	// vertically of brick 0, so a brick resting tilted or raised blocks merging. Moving bricks
    	// merge only when bricks 0 and 1 move and turn together (squared differences within dif).
    	localpos1 = layer.bricks[0].obj.transform.InverseTransformPoint(layer.bricks[1].obj.rigidbody.position) ;
    	localpos2 = layer.bricks[0].obj.transform.InverseTransformPoint(layer.bricks[2].obj.rigidbody.position) ; 
    		    	
   		if ( localpos1.y > 0.02f || localpos1.y < -0.02f || localpos2.y > 0.02f || localpos2.y < -0.02f || vr.sqrMagnitude > dif || av.sqrMagnitude > dif )
    	{
    		rtn = false;	// NO
    		return rtn;
    	}
    	else
    	{
    		rtn = true; 	// YES
    		return rtn;
    	}
    }
    
    
    /// <summary>
    /// Grows approx's box to hold add's box. Add's eight corners are mapped from add's master frame
    /// through world space into approx's master frame, so the result stays correct when the two
    /// masters are rotated relative to each other.
    /// </summary>
    public void Approx_ExpandBounds( LayerData approx, LayerData add )
    {
    	int i;
    	Vector3 v = new Vector3(0,0,0);
    	Transform tapprox = null;
    	Transform tadd = null;
    	
    	tapprox = approx.brickMaster.obj.transform;
    	tadd = add.brickMaster.obj.transform;

		cornersBB[0].x = add.boxMin.x;
        cornersBB[0].y = add.boxMin.y;
        cornersBB[0].z = add.boxMin.z;

        cornersBB[1].x = add.boxMax.x;
        cornersBB[1].y = add.boxMin.y;
        cornersBB[1].z = add.boxMin.z;

        cornersBB[2].x = add.boxMax.x;
        cornersBB[2].y = add.boxMin.y;
        cornersBB[2].z = add.boxMax.z;

        cornersBB[3].x = add.boxMin.x;
        cornersBB[3].y = add.boxMin.y;
        cornersBB[3].z = add.boxMax.z;
    		    
	    for ( i = 0; i < 4; i++ )
    		{
    			v = tadd.TransformPoint(cornersBB[i]);
    			v = tapprox.InverseTransformPoint(v);
    			
	    	if ( approx.boxMax.x < v.x )
    			approx.boxMax.x = v.x;
    				    		
    		if ( approx.boxMax.y < v.y )
    			approx.boxMax.y = v.y;
    		
    		if ( approx.boxMax.z < v.z )
    			approx.boxMax.z = v.z;
    		    		
			if ( approx.boxMin.x > v.x )
    			approx.boxMin.x = v.x;
    				    		
    		if ( approx.boxMin.y > v.y )
    			approx.boxMin.y = v.y;
    		
    		if ( approx.boxMin.z > v.z )
    			approx.boxMin.z = v.z;
    
    		}
    		
    		// The same four x/z corners are reused with the top y, which covers the upper face
    		// after the lower one.
    		cornersBB[0].y = add.boxMax.y;
    		cornersBB[1].y = add.boxMax.y;
    		cornersBB[2].y = add.boxMax.y;
    		cornersBB[3].y = add.boxMax.y;
    		
    		for ( i = 0; i < 4; i++ )
    		{
    			v = tadd.TransformPoint(cornersBB[i]);
    			v = tapprox.InverseTransformPoint(v);
    			
    		if ( approx.boxMax.x < v.x )
    			approx.boxMax.x = v.x;
    				    		
    		if ( approx.boxMax.y < v.y )
    			approx.boxMax.y = v.y;
    		
    		if ( approx.boxMax.z < v.z )
    			approx.boxMax.z = v.z;
    		    		
			if ( approx.boxMin.x > v.x )
    			approx.boxMin.x = v.x;
    				    		
    		if ( approx.boxMin.y > v.y )
    			approx.boxMin.y = v.y;
    		
    		if ( approx.boxMin.z > v.z )
    			approx.boxMin.z = v.z;
    
    		}
    		
    		
    }
    
    public void Approx_SetBoundsCentre( LayerData approx )
    {
    	approx.boxCentre = (approx.boxMin + approx.boxMax ) * 0.5f;
    }
    
    /// <summary>
    /// Grows the box with the eight corners of one brick, using the master's frame. The y bounds
    /// grow only while the brick's up axis is within one degree, in radians, of the master's.
    /// </summary>
    public void Approx_AddBrick( LayerData approx, BrickData brick )
    {
    	int i;
    	Vector3 v;
    	float upAngle;
    	Transform tapprox = null;
    	
    	tapprox = approx.brickMaster.obj.transform;
    	
    	upAngle = towerSetUp.UpVec_Diff((Vector3)brick.obj.transform.localToWorldMatrix.GetColumn(1), (Vector3)approx.brickMaster.obj.transform.localToWorldMatrix.GetColumn(1));
    	
	    	for ( i = 0; i < 8; i++ )
    		{
    			v = new Vector3(0,0,0);
    			// Syncs the rigidbody position with the transform before the corners are measured.
    			brick.obj.rigidbody.position = brick.obj.transform.position;
    			
    			v = brick.obj.transform.TransformPoint(corners[i]);
    			
    			v = tapprox.InverseTransformPoint(v);
    			
    			if ( approx.boxMax.x < v.x )
    				approx.boxMax.x = v.x;
    				
    			else if ( approx.boxMin.x > v.x )
    				approx.boxMin.x = v.x;
    				    		
    		if ( upAngle < 1.0f * Mathf.Deg2Rad)
    		if ( approx.boxMax.y < v.y )
    			approx.boxMax.y = v.y;
    		else if ( approx.boxMin.y > v.y )
    				approx.boxMin.y = v.y;
    		    		
    		if ( approx.boxMax.z < v.z )
    			approx.boxMax.z = v.z;
    			
    		else if ( approx.boxMin.z > v.z )
    				approx.boxMin.z = v.z;
    		}
    }
    
    
    ///////////////////////////////////////////////////////////////////////////////////////////////
    
    
    public void ApproxAddLayer( LayerData approx, LayerData layer, bool kine )
    {    

    	int i;
    	
    	// layer has an approximation, let's expand the box to fit to the layer
    	if ( layer.usingApprox )
    			Approx_ExpandBounds(approx, layer );
    	
    	// let's make sure we include all the bricks
    	else 
    	{
	    	for ( i = 0; i < layer.brickCount; i++ )
	    	{
	    		Approx_AddBrick(approx, layer.bricks[i]);
	    	}
    	}
    	
    	
    	for ( i = 0; i < layer.brickCount; i++ )
	    	{
	    		BrickDisablePhysics(layer.bricks[i].obj);
    			layer.bricks[i].obj.transform.parent = approx.brickMaster.obj.transform;
    			approx.approxChildren++;
	    	}
    	
    	Approx_SetBoundsCentre(approx);
    	
    	// set ourselves as someone that has a parent
    	layer.parentLayer = approx;

    	approx.superApprox = true;
    	
    }
    
    
    //////////////////////////////////////////////////////////////////////////////////////////
    
    public void SuperApprox_FindSuperTop( LayerData layerBase, int max, int maxLayersCombine )
    {
    	int i = 0;
    	LayerData layer = null;
    	
    	layer = towerSetUp.layers[layerBase.id+1];
    	
    	// 0 here means no layer was found; callers test superTop > id.
    	layerBase.superTop = 0;
    	
    	
    	while ( i < maxLayersCombine && layer.id < max )
    	{
    		
    		if ( !layer.usingApprox && LayerCanBeApproxed(layer) )
    		{
    			LayerApprox(layer);
    			layer.usingApprox = true;
    		}
    		
    		if ( layer.usingApprox )
    		{
    			layerBase.superTop = layer.id;
    			layer = towerSetUp.layers[layer.id+1];
    			i++;
    		}
    		else
    			break;
    	}
    }
    
    /// <summary>
    /// Same walk without any checks. Base 2 with max 10 and maxLayersCombine 5 gives superTop=7.
    /// </summary>
    public void SuperApprox_FindSuperTop2( LayerData layerBase, int max, int maxLayersCombine )
    {
    	int i = 0;
    	LayerData layer = null;
    	
    	layer = towerSetUp.layers[layerBase.id+1];
    	
    	layerBase.superTop = 0;
    	
    	while ( i < maxLayersCombine && layer.id < max )
    	{
    			layerBase.superTop = layer.id;
    			layer = towerSetUp.layers[layer.id+1];
    			i++;
    	}
    }

    public void SuperApprox_Build( LayerData layerBase )
    {
    	int i;
    	
    	i = layerBase.id + 1;
    	
    	// The top layer has to be merged so that its master and collider exist; they are copied
    	// onto the pooled top collider below.
    	if ( !towerSetUp.layers[layerBase.superTop].usingApprox )
    		{
    			LayerApprox(towerSetUp.layers[layerBase.superTop]);
    			towerSetUp.layers[layerBase.superTop].usingApprox = true;
    		}
    		
    	for ( ; i <= layerBase.superTop; i++ )
    	{
    		ApproxAddLayer(layerBase, towerSetUp.layers[i], false );
    	}
    	
   	    // The pooled collider takes the top master's pose before it is parented to the base
   	    // master, so it keeps that world pose and then moves with the whole stack.
   	    SATopObj[layerBase.id].transform.position = towerSetUp.layers[layerBase.superTop].brickMaster.obj.transform.position;
    	SATopObj[layerBase.id].transform.rotation = towerSetUp.layers[layerBase.superTop].brickMaster.obj.transform.rotation;
    	SATopObj[layerBase.id].transform.parent = layerBase.brickMaster.obj.transform;
    	SATopObj[layerBase.id].active = true;
    	
    	BoxCollider superTopCollider = (BoxCollider)SATopObj[layerBase.id].GetComponent(typeof(BoxCollider));
    	superTopCollider.isTrigger = false;
    	
    	BoxCollider topCollider = (BoxCollider)towerSetUp.layers[layerBase.superTop].brickMaster.obj.GetComponent(typeof(BoxCollider));
    	

    	superTopCollider.center = topCollider.center;
    	superTopCollider.size = topCollider.size;

   		BrickBecomeMaster(layerBase.brickMaster.obj, layerBase, false);
    	superTopCollider.material.staticFriction = 0;
    	superTopCollider.material.dynamicFriction = 0;
    	
    	// The top collider's friction is the mean over the top layer's bricks; frictions of 0.4,
    	// 0.6 and 0.5 give 0.5.
    	for ( i = 0; i < towerSetUp.layers[layerBase.superTop].brickCount; i++ )
    	{
    		superTopCollider.material.staticFriction += towerSetUp.layers[layerBase.superTop].bricks[i].obj.collider.material.staticFriction;
    		superTopCollider.material.dynamicFriction += towerSetUp.layers[layerBase.superTop].bricks[i].obj.collider.material.dynamicFriction;
    	}
    	
    	superTopCollider.material.staticFriction = superTopCollider.material.staticFriction / towerSetUp.layers[layerBase.superTop].brickCount;
    	superTopCollider.material.dynamicFriction = superTopCollider.material.dynamicFriction / towerSetUp.layers[layerBase.superTop].brickCount;
    	
    	superTopCollider.isTrigger = false;
    	
    	brickSelect.DebugRigidBody(layerBase.brickMaster);

    }
    
    /// <summary>
    /// Scans the layers upward. Each base that can be merged absorbs the run of merged layers above
    /// it, and the scan resumes above that run; a base that absorbed nothing moves on by one layer.
    /// </summary>
    public void SuperApprox_Layers( int layerMin, int layerMax, int maxLayersCombine )
    {
    	LayerData layer = null;
    	int i;
    	
    	while ( layerMin < layerMax )
    	{
    	
    	layer = towerSetUp.layers[layerMin];
    	
    	if ( !layer.usingApprox && LayerCanBeApproxed(layer) )
    			{
    				LayerApprox(layer);
    				layer.usingApprox = true;
    			}
    	
    	if ( layer.usingApprox )
    	{
    		SuperApprox_FindSuperTop( layer, layerMax, maxLayersCombine );
    	if ( layer.superTop > layer.id )
    		{
    			SuperApprox_Build( layer );
    			layerMin = layer.superTop +1;
    		}
    		
    		else
    			layerMin = layerMin + 1;
    	}
    	
    	else
    	{
    		layerMin = layerMin + 1;
    	}
    	
    	}

    }
    
    /// <summary>
    /// Merges every layer regardless of motion and groups them in fixed runs of maxLayersCombine
    /// layers.
    /// </summary>
    public void SuperApprox_LayersForce( int layerMin, int layerMax, int maxLayersCombine )
    {
    	LayerData layer = null;
    	int i;
    	
    	while ( layerMin < layerMax )
    	{
    	
    	layer = towerSetUp.layers[layerMin];
    	
    	if ( !layer.usingApprox )
    			{
    				LayerApprox(layer);
    				layer.usingApprox = true;
    			}
    	
    	if ( layer.usingApprox )
    	{
    		SuperApprox_FindSuperTop2( layer, layerMax, maxLayersCombine );
    	if ( layer.superTop > layer.id )
    		{
    			SuperApprox_Build( layer );
    			layerMin = layer.superTop +1;
    		}
    		
    		else
    			layerMin = layerMin + 1;
    	}
    	
    	else
    	{
    		layerMin = layerMin + 1;
    	}
    	
    	}

    }
    
    
    /// <summary>
    /// Reverts from superTop down to the base, so upper layers release their bricks before the base
    /// layer is taken apart.
    /// </summary>
    public void SuperApprox_Revert( LayerData approx )
    {
    	int i;

    	i = approx.superTop;
    	for ( ; i >= approx.id; i-- )
    		LayerRevert(towerSetUp.layers[i]);

	  	// -1 keeps the check superTop >= id in BrickBecomeMaster from passing later.
	  	approx.superTop = -1;
	  	approx.superApprox = false;
	  }
    
    public void SuperApprox_RevertAll()
    {
    	int i;
    	
    	// Runs from towerSetUp.height down to 0 inclusive; a layer is reverted if it is a super
    	// base or if its parentLayer is not itself (which includes null).
    	i = towerSetUp.height;
    	
    	for ( ; i >= 0; i-- )
    	{
    		if ( towerSetUp.layers[i].superApprox  || towerSetUp.layers[i].parentLayer != towerSetUp.layers[i])
    			LayerRevert(towerSetUp.layers[i]);
    	}
    }
   
    public void Approx_RevertAll ()
    {
    	int i;
    	
    	i = towerSetUp.height;
    	
    	for ( ; i >= 0; i-- )
    	{
    			LayerRevert(towerSetUp.layers[i]);
    	}
    }
    
    
    ///////////////////////////////////////////////////////////////////////////////////////////////
        
        
        
    public void AllPhysicsOff()
    {
    	// Covers the first 54 entries of newBricks.
    	int i;
    	for ( i = 0; i < 54; i++ )
    		BrickDisablePhysics(towerSetUp.newBricks[i].obj);
    }
    
     public void AllPhysicsOn()
    {
    	int i;
    	for ( i = 0; i < 54; i++ )
    		BrickEnablePhysics(towerSetUp.newBricks[i].obj);
    }
    
    /// <summary>
    /// Fills corners with the eight corners of one brick centred at its origin: the four at
    /// +height/2 first, then the four at -height/2.
    /// </summary>
    public void Main()
    {
    	corners[0] = new Vector3(-towerSetUp.brickLength / 2, towerSetUp.brickHeight / 2, towerSetUp.brickSize / 2);
    	corners[1] = new Vector3(towerSetUp.brickLength / 2, towerSetUp.brickHeight / 2, -towerSetUp.brickSize / 2);
    	corners[2] = new Vector3(-towerSetUp.brickLength / 2, towerSetUp.brickHeight / 2, -towerSetUp.brickSize / 2);
    	corners[3] = new Vector3(towerSetUp.brickLength / 2, towerSetUp.brickHeight / 2, towerSetUp.brickSize / 2);
    	corners[4] = new Vector3(-towerSetUp.brickLength / 2, -towerSetUp.brickHeight / 2, towerSetUp.brickSize / 2);
    	corners[5] = new Vector3(towerSetUp.brickLength / 2, -towerSetUp.brickHeight / 2, -towerSetUp.brickSize / 2);
    	corners[6] = new Vector3(-towerSetUp.brickLength / 2, -towerSetUp.brickHeight / 2, -towerSetUp.brickSize / 2);
    	corners[7] = new Vector3(towerSetUp.brickLength / 2, -towerSetUp.brickHeight / 2, towerSetUp.brickSize / 2);
    }
    
    
}

/// <summary>
/// Plain data record with a centre, colour, layer index and scale.
/// </summary>
[System.Serializable]
public class TFlash
{
	public Vector3 center;
	public Color col;
	public int layer;
	public float scale;
}
