/*
 * Attached to the selected brick, it plays a dragging sound whose loudness follows the brick's
 * speed and the number of objects it touches. FixedUpdate zeroes the contact count,
 * OnCollisionStay adds each non-ground contact during the physics step, and LateUpdate reads the
 * count after the step.
 */
using System;
using UnityEngine;

[Serializable]
public class BrickSelectedScript : MonoBehaviour
{
    public static GameFlow gameFlow;
    public static TowerSetUp towerSetUp;
    public static BrickSelect brickSelect;
    public static DragRigidbody dragger;
    public static GameObject ground;
    public static Replace replace;
    public static AudioManager audioMgr;
    public int collisionCountA;
    public int collisionCount2;
    public int updated;
    public float contactVolumeScale;
    public float previousFrameVolume;
    public Vector3 previous;
    public float delta;

    public virtual void Awake()
    {
        gameFlow = (GameFlow)GameObject.Find("GameControlObj").GetComponent(typeof(GameFlow));
        towerSetUp = (TowerSetUp)GameObject.Find("GameControlObj").GetComponent(typeof(TowerSetUp));
        brickSelect = (BrickSelect)GameObject.Find("GameControlObj").GetComponent(typeof(BrickSelect));
        dragger = (DragRigidbody)GameObject.Find("GameControlObj").GetComponent(typeof(DragRigidbody));
        replace = (Replace)GameObject.Find("GameControlObj").GetComponent(typeof(Replace));
        ground = GameObject.Find("GroundPlane");
        audioMgr = (AudioManager)GameObject.Find("ApplicationController").GetComponent(typeof(AudioManager));
        updated = 0;
        collisionCount2 = 10;
        collisionCountA = 10;
        previousFrameVolume = 0;
    }

    public virtual void Start()
    {
        previous = transform.position;
        delta = 0;
    }

    public virtual void FixedUpdate() => collisionCountA = 0;

    public virtual void Update()
    {
        Vector3 position = new Vector3();
        updated = checked(updated + 1);
        position = transform.position;
        // Distance moved since the last frame. Start seeds the previous position, so the first
        // value is not measured from the origin.
        delta = Vector3.Magnitude(position - previous);
        previous = position;
    }

    public virtual void OnCollisionStay(Collision collisionInfo)
    {
        if (collisionInfo.gameObject != ground) collisionCountA = checked(collisionCountA + 1);
    }

    public virtual void LateUpdate()
    {
        collisionCount2 = collisionCountA;
        // Moving average that keeps 7/8 of the old value per frame, so a steady 3 contacts brings
        // the scale toward 3.
        contactVolumeScale = (contactVolumeScale * 7f + collisionCount2) * 0.125f;
        float volume = 0;
        // Worked case: speed 10 and scale 3 give 0.15, then 0.075, which is below the cap of 1,
        // then 0.06 after the 0.8 factor.
        volume = rigidbody.velocity.magnitude * 0.015f;
        volume *= contactVolumeScale * 0.16666667f;
        if (!(volume <= 1)) volume = 1;
        volume *= 0.8f;
        // Eases 30 percent per frame toward the target. At or below 0.01 the drag sound is stopped
        // instead of played.
        previousFrameVolume = Mathf.Lerp(previousFrameVolume, volume, 0.3f);
        if (!(previousFrameVolume <= 0.01f))
        {
            AudioManager.Play(AudioTag.SOUNDFX, (int)SoundEffectsIDs.DRAG, 1, previousFrameVolume, false);
            AudioManager.Volume(AudioTag.SOUNDFX, (int)SoundEffectsIDs.DRAG, previousFrameVolume);
        }
        else
            AudioManager.StopSoundEffect((int)SoundEffectsIDs.DRAG);
    }

    public virtual void Main()
    {
    }
}
