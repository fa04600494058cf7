/*
 * Static helpers build and edit 2D overlay geometry. CreateMesh allocates a Mesh of quads whose
 * vertex and UV arrays are kept alongside it. The SetQuad* methods write four corners per quad
 * into those arrays, and SubmitMesh copies the vertices into the Mesh and refreshes its bounds.
 * Quad n owns vertices 4n..4n+3, in the order top-left, top-right, bottom-left, bottom-right. The
 * positioning methods and PointInQuad subtract 240 from y and an orthoWidth offset from x, so
 * touch tests line up with drawn quads. UV writers push to the Mesh at once, while vertex writers
 * wait for SubmitMesh; the remaining helpers create GUIText and GUITexture objects placed through
 * FontCoord.
 */
using UnityEngine;
using System;


// OSD - On screen display (2D Rendering)

[Serializable]
public class OSDMeshUtils : MonoBehaviour
{
    // change this based on the ortho camera size. Currently size is 320,480

    public static GameObject guiTextPrefab;
    /// <summary>
    /// Subtracted from x by the positioning methods and PointInQuad; with 160, an input x of 160
    /// lands at mesh x 0.
    /// </summary>
    public static float orthoWidth = 160;
    /// <summary>
    /// Multiplies input x before the orthoWidth shift in SetQuadPosSize, SetQuadRectRight and
    /// PointInQuad; at 1 it has no effect.
    /// </summary>
    public static float orthoScale = 1; // used to position touch elements which are not on quad

    /// <summary>
    /// Returns count new OSD_Elements objects, with no null entries; a count of 0 yields an empty
    /// array.
    /// </summary>
    public static OSD_Elements[] CreateElements( int count )
    {
        OSD_Elements[] elements = new OSD_Elements[count];

        for( int i=0; i<count; i++ )
        elements[i] = new OSD_Elements();

        return elements;
    }

    // create quads
    public static OSD_Mesh CreateMesh( int quadCount, Material mat )
    {
        Mesh mesh = null;
        OSD_Mesh osdMesh = new OSD_Mesh();
        // Six indices per quad form the triangles (0,1,2) and (2,1,3) over its four vertices; e.g.
        // quad 1 uses vertices 4..7 and index slots 6..11.
        int[] tris = new int[quadCount*6];

        osdMesh.mesh = new Mesh();
        mesh = osdMesh.mesh;

        // The OSD_Mesh keeps its own verts and uvs arrays, so callers edit them in place and then
        // reassign them, because the Mesh holds its own copies.
        osdMesh.verts = new Vector3[quadCount*4];
        osdMesh.uvs = new Vector2[quadCount*4];
        osdMesh.material = mat;

        // Vertices must be assigned before triangles, since Unity rejects indices past the current
        // vertex count; every corner starts at zero until a SetQuad* call and SubmitMesh.
        mesh.vertices = osdMesh.verts;
        mesh.uv = osdMesh.uvs;

        for( int i=0; i<quadCount; i++ )
        {
            tris[i*6+0] = i*4+0;
            tris[i*6+1] = i*4+1;
            tris[i*6+2] = i*4+2;
            tris[i*6+3] = i*4+2;
            tris[i*6+4] = i*4+1;
            tris[i*6+5] = i*4+3;
        }

        mesh.triangles = tris;

        return osdMesh;
    }

    public static void SetQuad( OSD_Mesh mesh, int quadID, OSD_Elements ele )
    {
        int baseQuad = quadID * 4;
        float w;
        float h;

        // Element rects are in pixels and get divided by the main texture's size; e.g. on a
        // texture 256 wide, uvBL.x 64 gives u 0.25. Without a material or texture, the values pass
        // through unchanged, so they must already be in 0..1.
        if( mesh.material && mesh.material.mainTexture )
        {
            w = 1.0f / mesh.material.mainTexture.width;
            h = 1.0f / mesh.material.mainTexture.height;
        }
        else
        {
            w = 1;
            h = 1;
        }


        // Top corners take uvTR.y and bottom corners take uvBL.y, matching the vertex order
        // top-left, top-right, bottom-left, bottom-right.
        mesh.uvs[baseQuad+0].x = ele.uvBL.x * w;
        mesh.uvs[baseQuad+0].y = ele.uvTR.y * h;

        mesh.uvs[baseQuad+1].x = ele.uvTR.x * w;
        mesh.uvs[baseQuad+1].y = ele.uvTR.y * h;

        mesh.uvs[baseQuad+2].x = ele.uvBL.x * w;
        mesh.uvs[baseQuad+2].y = ele.uvBL.y * h;

        mesh.uvs[baseQuad+3].x = ele.uvTR.x * w;
        mesh.uvs[baseQuad+3].y = ele.uvBL.y * h;

        // Reassigning the whole uv array is what makes the change visible; editing uvs alone
        // doesn't reach the Mesh.
        mesh.mesh.uv = mesh.uvs;
    }


    /// <summary>
    /// Returns the same normalized region that SetQuad maps, as x, y, width, height; e.g. uvBL
    /// (64,0) and uvTR (128,32) on a 256x128 texture give (0.25, 0, 0.25, 0.25).
    /// </summary>
    public static Rect ELEGetRect( Material material, OSD_Elements ele )
    {
        float w;
        float h;

        if( material && material.mainTexture )
        {
            w = 1.0f / material.mainTexture.width;
            h = 1.0f / material.mainTexture.height;
        }
        else
        {
            w = 1;
            h = 1;
        }

        return new Rect( ele.uvBL.x * w, ele.uvBL.y*h, (ele.uvTR.x-ele.uvBL.x)*w, (ele.uvTR.y-ele.uvBL.y)*h );
    }
    //Set Full texture to the quad
    public static void SetQuad( OSD_Mesh mesh, int quadID )
    {
        // Maps the whole texture, 0..1 on both axes, using the same corner order as the element
        // overload, and also pushes the UVs immediately.
        int baseQuad = quadID * 4;

        mesh.uvs[baseQuad+0].x = 0;
        mesh.uvs[baseQuad+0].y = 1;

        mesh.uvs[baseQuad+1].x = 1;
        mesh.uvs[baseQuad+1].y = 1;

        mesh.uvs[baseQuad+2].x = 0;
        mesh.uvs[baseQuad+2].y = 0;

        mesh.uvs[baseQuad+3].x = 1;
        mesh.uvs[baseQuad+3].y = 0;

        mesh.mesh.uv = mesh.uvs;
    }

    //Set Quad Size to rect on left and bottom
    public static void SetQuadRectLeft( OSD_Mesh mesh, int quadID, Vector3 posBL, Vector3 vSize)
    {
        // posBL is the bottom-left corner and vSize the width and height, with no orthoScale; e.g.
        // posBL (10,20) and size (50,30) give top-left (-150,-190) and bottom-right (-100,-220)
        // when orthoWidth is 160.
        int baseQuad = quadID * 4;
        float z;
        z = posBL.z;

        mesh.verts[baseQuad+0].x = posBL.x-orthoWidth;
        mesh.verts[baseQuad+0].y = posBL.y+vSize.y - 240;
        mesh.verts[baseQuad+0].z = z;

        // baseQuad advances once per corner, so each block writes the next vertex of this quad.
        baseQuad++;
        mesh.verts[baseQuad+0].x = posBL.x-orthoWidth+vSize.x;
        mesh.verts[baseQuad+0].y = posBL.y+vSize.y - 240;
        mesh.verts[baseQuad+0].z = z;

        baseQuad++;
        mesh.verts[baseQuad+0].x = posBL.x-orthoWidth;
        mesh.verts[baseQuad+0].y = posBL.y - 240;
        mesh.verts[baseQuad+0].z = z;

        baseQuad++;
        mesh.verts[baseQuad+0].x = posBL.x-orthoWidth+vSize.x;
        mesh.verts[baseQuad+0].y = posBL.y - 240;
        mesh.verts[baseQuad+0].z = z;
    }

    //Set Quad Size to rect on right and bottom
    public static void SetQuadRectRight( OSD_Mesh mesh, int quadID, Vector3 posBL, Vector3 vSize)
    {
        int baseQuad = quadID * 4;
        float z;
        z = posBL.z;

        // The right edge (posBL.x+vSize.x) is scaled by orthoScale while the width stays unscaled;
        // at orthoScale 1 the result equals SetQuadRectLeft.
        mesh.verts[baseQuad+0].x = (posBL.x+vSize.x)*orthoScale-orthoWidth-vSize.x;
        mesh.verts[baseQuad+0].y = posBL.y+vSize.y - 240;
        mesh.verts[baseQuad+0].z = z;

        baseQuad++;
        mesh.verts[baseQuad+0].x = (posBL.x+vSize.x)*orthoScale-orthoWidth;
        mesh.verts[baseQuad+0].y = posBL.y+vSize.y - 240;
        mesh.verts[baseQuad+0].z = z;

        baseQuad++;
        mesh.verts[baseQuad+0].x = (posBL.x-160+vSize.x)*orthoScale-vSize.x;
        mesh.verts[baseQuad+0].y = posBL.y - 240;
        mesh.verts[baseQuad+0].z = z;

        baseQuad++;
        mesh.verts[baseQuad+0].x = (posBL.x-160+vSize.x)*orthoScale;
        mesh.verts[baseQuad+0].y = posBL.y - 240;
        mesh.verts[baseQuad+0].z = z;
    }

    public static void SetQuadPosSize( OSD_Mesh mesh, int quadID, Vector3 pPos, Vector3 vSize)
    {
        int baseQuad = quadID * 4;
        float z;
        z = pPos.z;

        // pPos is the center, and halving vSize gives the offset to each edge; e.g. pPos
        // (160,240), vSize (20,10) and orthoScale 1 give corners from (-10,5) to (10,-5).
        vSize = vSize * 0.5f;
        // Only x is scaled by orthoScale; y keeps its value and is shifted per corner below.
        pPos.x = pPos.x*orthoScale- orthoWidth;

        mesh.verts[baseQuad+0].x = pPos.x-vSize.x;
        mesh.verts[baseQuad+0].y = pPos.y+vSize.y - 240;
        mesh.verts[baseQuad+0].z = z;

        baseQuad++;
        mesh.verts[baseQuad+0].x = pPos.x+vSize.x;
        mesh.verts[baseQuad+0].y = pPos.y+vSize.y - 240;
        mesh.verts[baseQuad+0].z = z;

        baseQuad++;
        mesh.verts[baseQuad+0].x = pPos.x-vSize.x;
        mesh.verts[baseQuad+0].y = pPos.y-vSize.y - 240;
        mesh.verts[baseQuad+0].z = z;

        baseQuad++;
        mesh.verts[baseQuad+0].x = pPos.x+vSize.x;
        mesh.verts[baseQuad+0].y = pPos.y-vSize.y - 240;
        mesh.verts[baseQuad+0].z = z;
    }

    public static void SetQuadVertices( OSD_Mesh mesh, int quadID, Vector3 pPosTL, Vector3 pPosTR, Vector3 pPosBL, Vector3 pPosBR)
    {
        // Takes the four corners directly, so the quad need not be a rectangle; each corner gets
        // the same shift with no orthoScale and keeps its own z.
        int baseQuad = quadID * 4;

        mesh.verts[baseQuad+0].x = pPosTL.x-orthoWidth;
        mesh.verts[baseQuad+0].y = pPosTL.y - 240;
        mesh.verts[baseQuad+0].z = pPosTL.z;

        baseQuad++;
        mesh.verts[baseQuad+0].x = pPosTR.x-orthoWidth;
        mesh.verts[baseQuad+0].y = pPosTR.y - 240;
        mesh.verts[baseQuad+0].z = pPosTR.z;

        baseQuad++;
        mesh.verts[baseQuad+0].x = pPosBL.x-orthoWidth;
        mesh.verts[baseQuad+0].y = pPosBL.y - 240;
        mesh.verts[baseQuad+0].z = pPosBL.z;

        baseQuad++;
        mesh.verts[baseQuad+0].x = pPosBR.x-orthoWidth;
        mesh.verts[baseQuad+0].y = pPosBR.y - 240;
        mesh.verts[baseQuad+0].z = pPosBR.z;
    }

    public static int PointInQuad( OSD_Mesh mesh, Vector3 pPos )
    {
        int i;
        int idx=-1;

        // Converts the point exactly as SetQuadPosSize converts a center, so touches match quads
        // placed that way.
        pPos.x = pPos.x*orthoScale;
        pPos.x = pPos.x - orthoWidth;
        pPos.y = pPos.y - 240;

        for( i=0; i<mesh.mesh.vertexCount; i+=4 )
        {
            // A strict test uses vertices 0 and 1 for the x extent and vertices 0 and 2 for the y
            // extent, so a point on an edge misses. When quads overlap, the highest index wins,
            // and -1 means no quad was hit.
            if( mesh.verts[i].x < pPos.x && mesh.verts[i+1].x > pPos.x && mesh.verts[i].y > pPos.y && mesh.verts[i+2].y < pPos.y  )
                idx = (i/4);
        }

        return idx;
    }

    /* Flip the quad's horizondal position */
    public static void QuadFlipX( OSD_Mesh mesh, int quadID )
    {
        // Swaps the left and right x of both rows while the UVs stay put, so the texture draws
        // mirrored; SubmitMesh must follow for it to show.
        int baseQuad = quadID * 4;
        float tempPos;
        tempPos = mesh.verts[baseQuad+0].x;
        mesh.verts[baseQuad+0].x = mesh.verts[baseQuad+1].x;
        mesh.verts[baseQuad+1].x = tempPos;
        tempPos = mesh.verts[baseQuad+2].x;
        mesh.verts[baseQuad+2].x = mesh.verts[baseQuad+3].x;
        mesh.verts[baseQuad+3].x = tempPos;
    }

    public static void SubmitMesh( OSD_Mesh mesh )
    {
        // Vertex writers only touch verts; this pushes them and recalculates bounds so culling
        // uses the new extent.
        mesh.mesh.vertices = mesh.verts;
        mesh.mesh.RecalculateBounds();
    }

    public static Vector3 FontCoord( Vector3 pos )
    {
        // Scales a pixel position in 320x480 space to 0..1 and keeps z; e.g. (160,240,5) becomes
        // (0.5,0.5,5).
        pos.x *= (1/320f );
        pos.y *= (1/480f );
        return pos;
    }

    public static void SetTextPrefab( GameObject prefab )
    {
        // Must run before CreateText, which instantiates this shared prefab.
        guiTextPrefab = prefab;
    }
    public static OSD_TextElement CreateText( string text, int layer)
    {
        TaskManagerScript taskMgrScript = null;
        GameObject appControl = GameObject.Find("ApplicationController");

        if( appControl )
        taskMgrScript = (TaskManagerScript)appControl.GetComponent(typeof(TaskManagerScript));

        OSD_TextElement textElement = new OSD_TextElement();
        // The prefab needs a GUIText component; the new object is named after its text and placed
        // on the given layer.
        textElement.go = (GameObject)Instantiate( guiTextPrefab, Vector3.zero, Quaternion.identity );
        textElement.go.name = text;
        textElement.go.layer = layer;
        textElement.guiText = (GUIText)textElement.go.GetComponent(typeof(GUIText));
        textElement.guiText.text = text;
        // With LowerLeft, the transform position set by callers marks the text's bottom-left
        // corner.
        textElement.guiText.anchor = TextAnchor.LowerLeft;
        textElement.go.transform.localScale = new Vector3(0.3115f,0.21f,1);
        return textElement;
    }

    public static void TextHide( OSD_TextElement text )
    {
        // Deactivates the whole GameObject, so the text stops rendering while the element stays
        // available to TextShow.
        text.go.active = false;
    }

    public static void TextShow(OSD_TextElement text)
    {
        text.go.active = true;
    }

    public static OSD_ImageElement CreateImage(Texture2D texture, int layer, Vector2 scale)
    {
        OSD_ImageElement imageElement = new OSD_ImageElement();
        float width;
        float height;
        Vector3 localScale;
        Rect inset;

        imageElement.go = new GameObject();
        imageElement.go.name = "image";
        imageElement.go.layer = layer;
        localScale = imageElement.go.transform.localScale;
        // Zero x and y scale leaves the pixel inset, set below, as the only source of on-screen
        // size.
        localScale.x = 0;
        localScale.y = 0;
        localScale.z = 1;
        imageElement.go.transform.localScale = localScale;
        imageElement.guiTexture = (GUITexture)imageElement.go.AddComponent(typeof(GUITexture));

        // The size in pixels is the texture size times scale; e.g. a 100x40 texture at scale (2,2)
        // gives 200x80. pixelInset is a struct, so it is read, changed and written back for each
        // field.
        width = texture.width * scale.x;
        inset = imageElement.guiTexture.pixelInset;
        inset.width = width;
        imageElement.guiTexture.pixelInset = inset;
        height = texture.height * scale.y;
        inset = imageElement.guiTexture.pixelInset;
        inset.height = height;
        imageElement.guiTexture.pixelInset = inset;
        imageElement.guiTexture.texture = texture;

        return imageElement;
    }
}
