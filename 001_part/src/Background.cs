/*
 * Draws a two-layer backdrop through the camera named FECam each frame: a fixed quad with the
 * background material, behind a larger quad that drifts with device tilt. Init fills the static
 * meshes, material, camera and task manager reference, so it must run before LateUpdate; SetBG
 * swaps the back quad's material when the type changes.
 */
using System;
using UnityEngine;

[System.Serializable]
public class Background : MonoBehaviour
{
    /// <summary>
    /// Starts at eBGTYPES, so the first SetBG call with any other value loads a material.
    /// </summary>
    public EBACKGROUND backgroundType = EBACKGROUND.eBGTYPES;

    public static TaskManagerScript taskMgrScript;
    public static Material destAlphaMaterial;

    public static Material bgMaterial;
    public static Mesh meshBase;
    public static Mesh meshSpec;

    public static Camera FECam;

    public static Vector3 specPosition;
    public static Vector3 temp;

    public void Init()
    {
        float alpha = 0.6f;
        taskMgrScript = (TaskManagerScript)GameObject.Find("ApplicationController").GetComponent(typeof(TaskManagerScript));

        // Init Effect
        // Alpha Init Material
        destAlphaMaterial = (Material)Resources.Load("Materials/woodbg 1");
        // Color is a struct, so each channel is changed on a copy and written back; red, green and
        // blue end at 0.6, and alpha keeps its loaded value.
        Color a = destAlphaMaterial.color;
        a.r = alpha;
        destAlphaMaterial.color = a;
        
        a = destAlphaMaterial.color;
        a.g = alpha;
        destAlphaMaterial.color = a;
        
        a = destAlphaMaterial.color;
        a.b = alpha;
        destAlphaMaterial.color = a;

        FECam = (Camera)GameObject.Find("FECam").GetComponent(typeof(Camera));  

        meshBase = new Mesh();
        meshSpec = new Mesh();

        Vector3[] vertices = new Vector3[4];
        Vector2[] uv = new Vector2[4];
        int[] triangles = new int[6];

        // The back quad is 480 tall and 384 wide on iPad, 320 wide otherwise.
        if(taskMgrScript.UIScreenSize==ScreenSize.GAME_SCREEN_IPAD)
        {
            vertices[0] = new Vector3(-192,240,5);
            vertices[1] = new Vector3(192,240,5);
            vertices[2] = new Vector3(-192,-240,5);
            vertices[3] = new Vector3(192,-240,5);
        }
        else
        {
            vertices[0] = new Vector3(-160,240,5);
            vertices[1] = new Vector3(160,240,5);
            vertices[2] = new Vector3(-160,-240,5);
            vertices[3] = new Vector3(160,-240,5);
        }
        
        uv[0] = new Vector2(0,1);
        uv[1] = new Vector2(1,1);
        uv[2] = new Vector2(0,0);
        uv[3] = new Vector2(1,0);

        // Triangles 0-1-2 and 2-1-3 cover the quad; these index and UV arrays are reused for the
        // second mesh.
        triangles[0] = 0;
        triangles[1] = 1;
        triangles[2] = 2;
        triangles[3] = 2;
        triangles[4] = 1;
        triangles[5] = 3;

        meshBase.vertices = vertices;
        meshBase.uv = uv;
        meshBase.triangles = triangles;

        vertices[0] = new Vector3(-300,300, 4);
        vertices[1] = new Vector3(300,300, 4);
        vertices[2] = new Vector3(-300,-300, 4);
        vertices[3] = new Vector3(300,-300, 4);

        meshSpec.vertices = vertices;
        meshSpec.uv = uv;
        meshSpec.triangles = triangles;

        vertices = null;
        uv = null;
        triangles = null;

        specPosition = Vector3.zero;
    }

    public void SetBG(EBACKGROUND type)
    {
        // Calls with the current type return without reloading.
        if(backgroundType==type) return;

        bgMaterial = null;
        if(type==EBACKGROUND.eTITLE) bgMaterial = (Material)Resources.Load("Materials/woodbg");
        else bgMaterial = (Material)Resources.Load("Materials/woodbgEmpty");
        backgroundType = type;
    }

    public void LateUpdate()
    {
        Matrix4x4 t = new Matrix4x4();
        Graphics.DrawMesh(meshBase, Matrix4x4.identity, bgMaterial, 0, FECam);

        specPosition.x = Input.acceleration.x;
        specPosition.y = -Input.acceleration.y;

        // Each axis moves a sixth of the way toward 300 times the tilt per frame, with the y tilt
        // negated: from 0 with acceleration.x 0.6 (target 180), temp.x goes to 30, then 55.
        temp.x=((temp.x*5)+(specPosition.x*300))/6;
        temp.y=((temp.y*5)+(specPosition.y*300))/6;
        temp.z=0;
        t.SetTRS(temp, Quaternion.identity, Vector3.one);
        Graphics.DrawMesh(meshSpec, t, destAlphaMaterial, 0, FECam);
    }
}
