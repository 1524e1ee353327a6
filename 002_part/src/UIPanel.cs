/*
 * Builds a single textured quad mesh for a UI element and places it either against the edges of
 * the UI camera's view or against an anchor point of a parent panel. Start (unless noStart is set)
 * or Regenerate runs the Generate coroutine. Generate waits for a parent panel to finish, converts
 * width and height from their chosen units, positions the transform from the anchor and offset,
 * then builds vertices around the chosen pivot. It publishes finalWidth, finalHeight and nine
 * anchor points, then sets initialised, which child panels poll before reading those values.
 */
using UnityEngine;
using System.Collections;

public class UIPanel : MonoBehaviour
{
    /// <summary>
    /// Selects which point of the quad lies at the transform origin; the nine anchor points below
    /// are measured from it.
    /// </summary>
    public Pivot pivot;	//Pivot-point for the mesh?
    /// <summary>
    /// Selects where the transform is placed: on a parent's anchor point, on a point of the UI
    /// camera's view edge or centre, or, for Arbitrary, at the current position.
    /// </summary>
    public Anchor anchor;
    public float height;
    public Units heightUnit;
    public float width;
    public Units widthUnit;
    /// <summary>
    /// When set and a parent UIPanel exists, the anchor refers to the parent's anchor points
    /// instead of the camera view; scaleToParent separately makes ScreenHeight and ScreenWidth
    /// sizes a percentage of the parent's final size.
    /// </summary>
    public bool relativeToParent;
    public bool scaleToParent;
    /// <summary>
    /// Read in Awake to add a BoxCollider, and again at the end of Generate to size it.
    /// </summary>
    public bool has_collider;

    /// <summary>
    /// Added to the anchored position, with each axis converted by its own unit below; a zero
    /// offset skips the conversion entirely.
    /// </summary>
    public Vector2 offset;
    public Units offsetX;
    public Units offsetY;

    /// <summary>
    /// When set, Start does nothing and the panel stays unbuilt until Regenerate is called.
    /// </summary>
    public bool noStart;

    /// <summary>
    /// When set, texInfo gives a pixel rectangle within the material's main texture instead of
    /// mapping the whole texture; its y is counted down from the top edge.
    /// </summary>
    public bool atlas;
    public Rect texInfo;

    /// <summary>
    /// Anchor points as offsets from the pivot, y up, in the same units as finalWidth, refreshed on
    /// every Generate run; children add them to this panel's position.
    /// </summary>
    [System.NonSerialized]
    public Vector2 TopLeft;
    [System.NonSerialized]
    public Vector2 TopMid;
    [System.NonSerialized]
    public Vector2 TopRight;
    [System.NonSerialized]
    public Vector2 Left;
    [System.NonSerialized]
    public Vector2 Mid;
    [System.NonSerialized]
    public Vector2 Right;
    [System.NonSerialized]
    public Vector2 BotLeft;
    [System.NonSerialized]
    public Vector2 BotMid;
    [System.NonSerialized]
    public Vector2 BotRight;

    /// <summary>
    /// Set only as Generate's last step; children block on it before reading this panel's size and
    /// anchor points.
    /// </summary>
    [System.NonSerialized]
    public bool initialised;

    /// <summary>
    /// Scratch arrays for the four vertices, their UVs and the two triangles, reused across runs
    /// and handed to the mesh each time.
    /// </summary>
    Vector3[] v = new Vector3[4];
    Vector2[] u = new Vector2[4];
    int[] t = new int[6];

    MeshFilter meshFilter;
    Mesh mesh;
    Vector3[] verts;

    /// <summary>
    /// Width and height after unit conversion, which children read for percentage sizing.
    /// </summary>
    [System.NonSerialized]
    public float finalWidth;
    [System.NonSerialized]
    public float finalHeight;

    protected UICamera uiCam;

    void Awake()
    {
        // The collider is added once here; Generate only resizes it.
        if (has_collider)
        {
            gameObject.AddComponent<BoxCollider>();
        }

        meshFilter = GetComponent<MeshFilter>();
    }

    void Start()
    {
        if (!noStart)
        {
            StartCoroutine(Generate());
        }
    }

    /// <summary>
    /// Stops any Generate run still in progress, including one waiting for its parent, so two runs
    /// never interleave writes to the shared vertex and UV arrays; any other coroutine started by
    /// this component is stopped too.
    /// </summary>
    public void Regenerate()
    {
        StopAllCoroutines();
        StartCoroutine(Generate());
    }

    IEnumerator Generate()
    {
        // Paired with Utilities.RemovePanel as the final step of a completed run.
        Utilities.AddPanel(this);

        uiCam = Utilities.uiCam;
        // The mesh is created on the first run, then cleared and refilled on later ones.
        if (mesh == null)
        {
            mesh = new Mesh();
        }

        UIPanel parent = null;
        // Only the direct transform parent is checked; a parent without a UIPanel counts as no
        // parent, so the panel falls back to camera anchoring and screen-based units.
        if (transform.parent != null)
        {
            parent = transform.parent.GetComponent<UIPanel>();
        }

        if (relativeToParent || scaleToParent)
        {
            if (parent != null)
            {
                // Yields one frame at a time until the parent's Generate has finished, because its
                // finalWidth, finalHeight and anchor points are read below; if the parent never
                // completes, this run keeps waiting.
                while (!parent.initialised)
                {
                    yield return null;
                }
            }
        }

        // Converts width to world units. With scaleToParent and a parent, ScreenHeight and
        // ScreenWidth treat width as a percentage of the parent's final height or width: width 50
        // with a parent 600 high gives 50 * 6 = 300. Otherwise each unit multiplies by its
        // Utilities factor, and Pixels or an unknown value keeps width unchanged.
        switch (widthUnit)
        {
            case Units.Scaled_Pixels:
                finalWidth = width * Utilities.scale;
                break;
            case Units.CM:
                finalWidth = width * Utilities.dpc;
                break;
            case Units.Inches:
                finalWidth = width * Utilities.dpi;
                break;
            case Units.ScreenHeight:
                if (scaleToParent && parent != null)
                {
                    float pHeight = parent.finalHeight / 100;
                    finalWidth = width * pHeight;
                    break;
                }
                finalWidth = width * Utilities.heightP;
                break;
            case Units.ScreenWidth:
                if (scaleToParent && parent != null)
                {
                    float pWidth = parent.finalWidth / 100;
                    finalWidth = width * pWidth;
                    break;
                }
                finalWidth = width * Utilities.widthP;
                break;
            case Units.Pixels:
            default:
                finalWidth = width;
                break;
        }

        // Same conversion for height; ScreenWidth scales height by the width measure, so both
        // dimensions can be sized against one screen measure.
        switch (heightUnit)
        {
            case Units.Scaled_Pixels:
                finalHeight = height * Utilities.scale;
                break;
            case Units.CM:
                finalHeight = height * Utilities.dpc;
                break;
            case Units.Inches:
                finalHeight = height * Utilities.dpi;
                break;
            case Units.ScreenHeight:
                if (scaleToParent && parent != null)
                {
                    float pHeight = parent.finalHeight / 100;
                    finalHeight = height * pHeight;
                    break;
                }
                finalHeight = height * Utilities.heightP;
                break;
            case Units.ScreenWidth:
                if (scaleToParent && parent != null)
                {
                    float pWidth = parent.finalWidth / 100;
                    finalHeight = height * pWidth;
                    break;
                }
                finalHeight = height * Utilities.widthP;
                break;
            case Units.Pixels:
            default:
                finalHeight = height;
                break;
        }

        Vector3 camPos = uiCam.transform.position;
        Vector3 pos;

        // Anchoring to a parent adds the parent's stored anchor offset to the parent's world x and
        // y, ignoring its rotation and scale, and keeps this panel's own z.
        if (relativeToParent && parent != null)
        {
            switch (anchor)
            {
                case Anchor.Top_Left:
                    pos = new Vector3(parent.transform.position.x + parent.TopLeft.x,
                        parent.transform.position.y + parent.TopLeft.y, transform.position.z);
                    break;
                case Anchor.Top_Centre:
                    pos = new Vector3(parent.transform.position.x + parent.TopMid.x,
                        parent.transform.position.y + parent.TopMid.y, transform.position.z);
                    break;
                case Anchor.Top_Right:
                    pos = new Vector3(parent.transform.position.x + parent.TopRight.x,
                        parent.transform.position.y + parent.TopRight.y, transform.position.z);
                    break;
                case Anchor.Left:
                    pos = new Vector3(parent.transform.position.x + parent.Left.x,
                        parent.transform.position.y + parent.Left.y, transform.position.z);
                    break;
                case Anchor.Right:
                    pos = new Vector3(parent.transform.position.x + parent.Right.x,
                        parent.transform.position.y + parent.Right.y, transform.position.z);
                    break;
                case Anchor.Bot_Left:
                    pos = new Vector3(parent.transform.position.x + parent.BotLeft.x,
                        parent.transform.position.y + parent.BotLeft.y, transform.position.z);
                    break;
                case Anchor.Bot_Centre:
                    pos = new Vector3(parent.transform.position.x + parent.BotMid.x,
                        parent.transform.position.y + parent.BotMid.y, transform.position.z);
                    break;
                case Anchor.Bot_Right:
                    pos = new Vector3(parent.transform.position.x + parent.BotRight.x,
                        parent.transform.position.y + parent.BotRight.y, transform.position.z);
                    break;
                case Anchor.Centre:
                    pos = new Vector3(parent.transform.position.x + parent.Mid.x,
                        parent.transform.position.y + parent.Mid.y, transform.position.z);
                    break;
                case Anchor.Arbitrary:
                default:
                    // Arbitrary leaves the current world position as it is.
                    pos = transform.position;
                    break;
            }
        }
        else
        {
            // Without a parent, positions come from the UI camera centre and half its width and
            // height; a camera at (0, 0) with width 800 and height 600 puts Top_Left at (-400,
            // 300).
            switch (anchor)
            {
                case Anchor.Top_Left:
                    pos = new Vector3(camPos.x - uiCam.width / 2, camPos.y + uiCam.height / 2,
                        transform.position.z);
                    break;
                case Anchor.Top_Centre:
                    pos = new Vector3(camPos.x, camPos.y + uiCam.height / 2, transform.position.z);
                    break;
                case Anchor.Top_Right:
                    pos = new Vector3(camPos.x + uiCam.width / 2, camPos.y + uiCam.height / 2,
                        transform.position.z);
                    break;
                case Anchor.Left:
                    pos = new Vector3(camPos.x - uiCam.width / 2, camPos.y, transform.position.z);
                    break;
                case Anchor.Right:
                    pos = new Vector3(camPos.x + uiCam.width / 2, camPos.y, transform.position.z);
                    break;
                case Anchor.Bot_Left:
                    pos = new Vector3(camPos.x - uiCam.width / 2, camPos.y - uiCam.height / 2,
                        transform.position.z);
                    break;
                case Anchor.Bot_Centre:
                    pos = new Vector3(camPos.x, camPos.y - uiCam.height / 2, transform.position.z);
                    break;
                case Anchor.Bot_Right:
                    pos = new Vector3(camPos.x + uiCam.width / 2, camPos.y - uiCam.height / 2,
                        transform.position.z);
                    break;
                case Anchor.Centre:
                    pos = new Vector3(camPos.x, camPos.y, transform.position.z);
                    break;
                case Anchor.Arbitrary:
                default:
                    pos = transform.position;
                    break;
            }
        }

        transform.position = pos;

        // The offset is applied after anchoring, so it moves the panel away from the anchor point;
        // unlike the size, ScreenHeight and ScreenWidth here never use the parent's size.
        if (offset != Vector2.zero)
        {
            Vector3 newPos = transform.position;
            switch (offsetX)
            {
                case Units.CM:
                    newPos.x += offset.x * Utilities.dpc;
                    break;
                case Units.Inches:
                    newPos.x += offset.x * Utilities.dpi;
                    break;
                case Units.Scaled_Pixels:
                    newPos.x += offset.x * Utilities.scale;
                    break;
                case Units.ScreenHeight:
                    newPos.x += offset.x * Utilities.heightP;
                    break;
                case Units.ScreenWidth:
                    newPos.x += offset.x * Utilities.widthP;
                    break;
                case Units.Pixels:
                default:
                    newPos.x += offset.x;
                    break;
            }
            switch (offsetY)
            {
                case Units.CM:
                    newPos.y += offset.y * Utilities.dpc;
                    break;
                case Units.Inches:
                    newPos.y += offset.y * Utilities.dpi;
                    break;
                case Units.Scaled_Pixels:
                    newPos.y += offset.y * Utilities.scale;
                    break;
                case Units.ScreenHeight:
                    newPos.y += offset.y * Utilities.heightP;
                    break;
                case Units.ScreenWidth:
                    newPos.y += offset.y * Utilities.widthP;
                    break;
                case Units.Pixels:
                default:
                    newPos.y += offset.y;
                    break;
            }

            transform.position = newPos;
        }

        // Offset from the quad's centre to its pivot; it is subtracted from each vertex below so
        // the pivot lands at the local origin.
        Vector2 meshPivot;

        switch (pivot)
        {
            // For Top_Left with a 200 by 100 panel, meshPivot is (-100, 50) and BotRight is (200,
            // -100), the bottom-right corner measured from the top-left pivot.
            case Pivot.Top_Left:
                meshPivot = new Vector2(-finalWidth / 2, finalHeight / 2);
                this.TopLeft = new Vector2(0, 0);
                this.TopMid = new Vector2(finalWidth / 2, 0);
                this.TopRight = new Vector2(finalWidth, 0);
                this.Left = new Vector2(0, -finalHeight / 2);
                this.Mid = new Vector2(finalWidth / 2, -finalHeight / 2);
                this.Right = new Vector2(finalWidth, -finalHeight / 2);
                this.BotLeft = new Vector2(0, -finalHeight);
                this.BotMid = new Vector2(finalWidth / 2, -finalHeight);
                this.BotRight = new Vector2(finalWidth, -finalHeight);
                break;
            case Pivot.Top_Centre:
                meshPivot = new Vector2(0, finalHeight / 2);
                this.TopLeft = new Vector2(-finalWidth / 2, 0);
                this.TopMid = new Vector2(0, 0);
                this.TopRight = new Vector2(finalWidth / 2, 0);
                this.Left = new Vector2(-finalWidth / 2, -finalHeight / 2);
                this.Mid = new Vector2(0, -finalHeight / 2);
                this.Right = new Vector2(finalWidth / 2, -finalHeight / 2);
                this.BotLeft = new Vector2(-finalWidth / 2, -finalHeight);
                this.BotMid = new Vector2(0, -finalHeight);
                this.BotRight = new Vector2(finalWidth / 2, -finalHeight);
                break;
            case Pivot.Top_Right:
                meshPivot = new Vector2(finalWidth / 2, finalHeight / 2);
                this.TopLeft = new Vector2(-finalWidth, 0);
                this.TopMid = new Vector2(-finalWidth / 2, 0);
                this.TopRight = new Vector2(0, 0);
                this.Left = new Vector2(-finalWidth, -finalHeight / 2);
                this.Mid = new Vector2(-finalWidth / 2, -finalHeight / 2);
                this.Right = new Vector2(0, -finalHeight / 2);
                this.BotLeft = new Vector2(-finalWidth, -finalHeight);
                this.BotMid = new Vector2(-finalWidth / 2, -finalHeight);
                this.BotRight = new Vector2(0, -finalHeight);
                break;
            case Pivot.Left:
                meshPivot = new Vector2(-finalWidth / 2, 0);
                this.TopLeft = new Vector2(0, finalHeight / 2);
                this.TopMid = new Vector2(finalWidth / 2, finalHeight / 2);
                this.TopRight = new Vector2(finalWidth, finalHeight / 2);
                this.Left = new Vector2(0, 0);
                this.Mid = new Vector2(finalWidth / 2, 0);
                this.Right = new Vector2(finalWidth, 0);
                this.BotLeft = new Vector2(0, -finalHeight / 2);
                this.BotMid = new Vector2(finalWidth / 2, -finalHeight / 2);
                this.BotRight = new Vector2(finalWidth, -finalHeight / 2);
                break;
            case Pivot.Right:
                meshPivot = new Vector2(finalWidth / 2, 0);
                this.TopLeft = new Vector2(-finalWidth, finalHeight / 2);
                this.TopMid = new Vector2(-finalWidth / 2, finalHeight / 2);
                this.TopRight = new Vector2(0, finalHeight / 2);
                this.Left = new Vector2(-finalWidth, 0);
                this.Mid = new Vector2(-finalWidth / 2, 0);
                this.Right = new Vector2(0, 0);
                this.BotLeft = new Vector2(-finalWidth, -finalHeight / 2);
                this.BotMid = new Vector2(-finalWidth / 2, -finalHeight / 2);
                this.BotRight = new Vector2(0, -finalHeight / 2);
                break;
            case Pivot.Bot_Left:
                meshPivot = new Vector2(-finalWidth / 2, -finalHeight / 2);
                this.TopLeft = new Vector2(0, finalHeight);
                this.TopMid = new Vector2(finalWidth / 2, finalHeight);
                this.TopRight = new Vector2(finalWidth, finalHeight);
                this.Left = new Vector2(0, finalHeight / 2);
                this.Mid = new Vector2(finalWidth / 2, finalHeight / 2);
                this.Right = new Vector2(finalWidth, finalHeight / 2);
                this.BotLeft = new Vector2(0, 0);
                this.BotMid = new Vector2(finalWidth / 2, 0);
                this.BotRight = new Vector2(finalWidth, 0);
                break;
            case Pivot.Bot_Centre:
                meshPivot = new Vector2(0, -finalHeight / 2);
                this.TopLeft = new Vector2(-finalWidth / 2, finalHeight);
                this.TopMid = new Vector2(0, finalHeight);
                this.TopRight = new Vector2(finalWidth / 2, finalHeight);
                this.Left = new Vector2(-finalWidth / 2, finalHeight / 2);
                this.Mid = new Vector2(0, finalHeight / 2);
                this.Right = new Vector2(finalWidth / 2, finalHeight / 2);
                this.BotLeft = new Vector2(-finalWidth / 2, 0);
                this.BotMid = new Vector2(0, 0);
                this.BotRight = new Vector2(finalWidth / 2, 0);
                break;
            case Pivot.Bot_Right:
                meshPivot = new Vector2(finalWidth / 2, -finalHeight / 2);
                this.TopLeft = new Vector2(-finalWidth, finalHeight);
                this.TopMid = new Vector2(-finalWidth / 2, finalHeight);
                this.TopRight = new Vector2(0, finalHeight);
                this.Left = new Vector2(-finalWidth, finalHeight / 2);
                this.Mid = new Vector2(-finalWidth / 2, finalHeight / 2);
                this.Right = new Vector2(0, finalHeight / 2);
                this.BotLeft = new Vector2(-finalWidth, 0);
                this.BotMid = new Vector2(-finalWidth / 2, 0);
                this.BotRight = new Vector2(0, 0);
                break;
            case Pivot.Centre:
            default:
                meshPivot = Vector2.zero;
                this.TopLeft = new Vector2(-finalWidth / 2, finalHeight / 2);
                this.TopMid = new Vector2(0, finalHeight / 2);
                this.TopRight = new Vector2(finalWidth / 2, finalHeight / 2);
                this.Left = new Vector2(-finalWidth / 2, 0);
                this.Mid = new Vector2(0, 0);
                this.Right = new Vector2(finalWidth / 2, 0);
                this.BotLeft = new Vector2(-finalWidth / 2, -finalHeight / 2);
                this.BotMid = new Vector2(0, -finalHeight / 2);
                this.BotRight = new Vector2(finalWidth / 2, -finalHeight / 2);
                break;
        }

        // Vertices are filled row by row from the bottom: index 0 bottom-left, 1 bottom-right, 2
        // top-left, 3 top-right. The triangles 0-2-3 and 3-1-0 below run clockwise when viewed
        // from negative z, which Unity renders as the front face, so reordering vertices or
        // indices can flip the quad away from the camera.
        int index = 0;

        for (float y = 0; y < 2; y += 1.0f)
        {
            for (float x = 0; x < 2; x += 1.0f)
            {
                // Corner relative to the quad centre, shifted by the pivot: for Top_Left at 200 by
                // 100, vertex 0 is (0 - 100 + 100, 0 - 50 - 50) = (0, -100) and vertex 3 is (200,
                // 0), so the quad extends right and down from the origin.
                v[index] = new Vector3(x * finalWidth - finalWidth / 2 - meshPivot.x,
                    y * finalHeight - finalHeight / 2 - meshPivot.y, 0);
                index++;
            }
        }

        //triangle 1
        t[0] = 0;
        t[1] = 2;
        t[2] = 3;
        //triangle 2
        t[3] = 3;
        t[4] = 1;
        t[5] = 0;

        if (!atlas)
        {
            // Maps the whole texture, each UV corner matching the vertex with the same index.
            u[0] = new Vector2(0, 0);
            u[1] = new Vector2(1, 0);
            u[2] = new Vector2(0, 1);
            u[3] = new Vector2(1, 1);
        }
        else
        {
            // Reads the texture size from the shared material, so the renderer must have a
            // material with a main texture when atlas is set.
            float tWidth = renderer.sharedMaterial.mainTexture.width;
            float tHeight = renderer.sharedMaterial.mainTexture.height;

            // Converts the pixel rectangle to UV space, flipping y because texInfo counts from the
            // top and UVs from the bottom; a 512 by 512 texture with texInfo (64, 128, 32, 64)
            // gives xPos 0.125, yPos 0.75, xEnd 0.1875 and yEnd 0.625.
            float xPos = texInfo.x / tWidth;
            float yPos = 1 - texInfo.y / tHeight;
            float xEnd = xPos + texInfo.width / tWidth;
            float yEnd = yPos - texInfo.height / tHeight;

            // Bottom vertices take the lower v value yEnd and top vertices take yPos, so the
            // region appears upright.
            u[0] = new Vector2(xPos, yEnd);
            u[1] = new Vector2(xEnd, yEnd);
            u[2] = new Vector2(xPos, yPos);
            u[3] = new Vector2(xEnd, yPos);
        }

        // Clearing first discards the previous data, so the new vertices are in place before the
        // triangles that index them are assigned.
        mesh.Clear();
        mesh.vertices = v;
        mesh.uv = u;
        mesh.triangles = t;

        meshFilter.mesh = mesh;

        // Bounds are recalculated so the collider centre below reflects the new vertices.
        meshFilter.mesh.RecalculateBounds();

        if (has_collider)
        {
            BoxCollider col = GetComponent<BoxCollider>();
            // A depth of 0.1 gives the flat quad a thin collision box; the centre follows the
            // bounds, so it sits offset from the origin by the pivot, e.g. (100, -50, 0) for a 200
            // by 100 Top_Left panel.
            col.size = new Vector3(finalWidth, finalHeight, 0.1f);
            col.center = new Vector3(mesh.bounds.center.x, mesh.bounds.center.y, mesh.bounds.center.z);
        }

        // Set only after the mesh and anchor points are complete, which releases any child panels
        // waiting on it.
        initialised = true;

        Utilities.RemovePanel(this);
    }

    /// <summary>
    /// Where the panel is placed; Arbitrary keeps the transform's existing position, and Pivot has
    /// no such member.
    /// </summary>
    public enum Anchor
    {
        Top_Left,
        Top_Centre,
        Top_Right,
        Left,
        Centre,
        Right,
        Bot_Left,
        Bot_Centre,
        Bot_Right,
        Arbitrary
    }

    public enum Pivot
    {
        Top_Left,
        Top_Centre,
        Top_Right,
        Left,
        Centre,
        Right,
        Bot_Left,
        Bot_Centre,
        Bot_Right
    }

    /// <summary>
    /// How width, height and offsets are interpreted; ScreenHeight and ScreenWidth become a
    /// parent-relative percentage only for sizes, and only with scaleToParent.
    /// </summary>
    public enum Units
    {
        Pixels,
        Scaled_Pixels,
        Inches,
        CM,
        ScreenHeight,
        ScreenWidth
    }
}
