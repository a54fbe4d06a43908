/*
 * Draws 2D metaballs by loading each ball's position, radius and color into a shared material,
 * once per frame in Update. Balls and lines are registered through addBall/addParticle and
 * addLine, and each is removed by swapping in the last entry. Awake picks one of two paths from
 * the GPU shader level. The texture path packs four Colors per ball into a one-row texture, and
 * the vertex path sets three float properties per ball. The static slots array gives each renderer
 * its own z offset, which init claims and OnDestroy frees.
 */
using UnityEngine;
using System.Collections.Generic;

public class MetaballRenderer : MonoBehaviour
{
	/// <summary>
	/// One step of a base-255 digit, used by EncodeFloatRGBA to remove each finer digit from the
	/// channel above it.
	/// </summary>
	private const float kEncodeBit = 1.0f / 255f;

    public            bool showBinsInHierarchy        = false;
    public            bool showMetaballsInHierarchy   = false;

    public            float height;
	public            float max_wh;

    private   Material binMaterial;
    
    public    Vector3 unsetValueVector;

	private			  int lineCount;
	/// <summary>
	/// Line property names are built only for indices 0 and 1 in staticInit, so Update can name at
	/// most two lines.
	/// </summary>
	public			  int maxLines					  = 2;
	private			  Line[] lines;
	private           Vector4 linePoints;
	private			  Vector4 lineFactors;

	public            int batchFloatSize;
    public            int textureSize;

    public            int maxMetaballs                = 100;
    public            float threshold                 = 0.001f;
    public            float edgeThickness             = 1.0f;
    public            float unsetValue                = 9999;
    public            float width;
    public            Ball[] balls;
    public            int particleCount;
    public            Color[] batchData;
    public            int dataIndex;
    public            int drawnParticleCount;
    public            List<GameObject> quads;

    private           int batchIndex;
    private           int batchRemaining;
    private           Texture2D tex;
    public            bool useShitRenderer;


    private int realZOrder;
    /// <summary>
    /// Shared z-order slots; a true entry means some renderer holds that index.
    /// </summary>
    public static bool[] slots = new bool[100];

    private static string[] lineFactorsStrings = new string[2];
    private static string[] linePointsStrings  = new string[2];
    private static string[] lineColorStrings   = new string[2];
	private static string[] drawLineStrings    = new string[2];

	public bool isGhostRenderer;
    /// <summary>
    /// Claims the lowest free slot as realZOrder. If all 100 slots are taken, the loop claims
    /// nothing and realZOrder stays 0.
    /// </summary>
    public void init(bool isLocalPlayer, bool isGhostRenderer = false){
        this.isGhostRenderer = isGhostRenderer;
        for (int i=0;i<MetaballRenderer.slots.Length;i++) {
            if (!slots[i]) {
                realZOrder = i;
                slots[i]   = true;
                break;
            }
        }
    }

    private static bool didStaticInit = false;
    /// <summary>
    /// Resets every slot and builds the per-line shader property names, such as "_LineFactors1" for
    /// index 0.
    /// </summary>
    public static void staticInit(){
        didStaticInit = true;
        slots = new bool[100];

        for(int i=0;i<2;i++){
        	lineFactorsStrings[i] = "_LineFactors" + (i+1);
        	linePointsStrings[i]  = "_LinePoints"  + (i+1);
        	lineColorStrings[i]   = "_LineColor"   + (i+1);
        	drawLineStrings[i]    = "_DrawLine"    + (i+1);
        }
    }

    public void Awake()
    {  
        if(!didStaticInit){
            staticInit();
        }
        if (!useShitRenderer) {
            // A shader level under 30 forces the vertex path even when it was not chosen in the
            // Inspector.
            useShitRenderer = SystemInfo.graphicsShaderLevel < 30;
        }

        lines = new Line[maxLines];
        balls = new Ball[maxMetaballs]; // Maximum per batch
        unsetValueVector = new Vector3(unsetValue, unsetValue, unsetValue);
		max_wh = Mathf.Max (width, height);

        // Set Shader
        if (useShitRenderer) {
            binMaterial = new Material(Shader.Find("BlobVertex"));
        }else{
            if (Application.platform == RuntimePlatform.Android) {
                binMaterial = new Material(Shader.Find("BlobAndroid"));
            }else{
                binMaterial = new Material(Shader.Find("Blob"));
            }
        }

        // Configure rendering platform
        if (useShitRenderer) {
            FLOATS_PER_METABALL = 3;
            batchFloatSize = maxMetaballs*FLOATS_PER_METABALL;
        }else{
            FLOATS_PER_METABALL = 4;
            batchFloatSize = maxMetaballs*FLOATS_PER_METABALL;
            // Rounds the float count up to a power of two for the texture width, e.g. 100 balls ×
            // 4 = 400 floats, log2(400) ≈ 8.64, ceil 9, width 512.
            textureSize =  (int)Mathf.Pow(2, Mathf.Ceil(Mathf.Log(batchFloatSize, 2)));
            batchData   = new Color[batchFloatSize];

            for (int i=0; i<batchFloatSize; i++) {
                batchData[i] = new Color();
            }

            tex = new Texture2D(textureSize, 1, TextureFormat.RGBA32, false, false);
            tex.filterMode      = FilterMode.Point;
            tex.wrapMode        = TextureWrapMode.Clamp;
            tex.anisoLevel      = 0;
        }

        batchRemaining = batchFloatSize;
    }

    public void addQuad(GameObject quad)
    {
        // Every quad gets the same material instance, which lets Update set properties once
        // through whichever quad it reads the material from.
        quad.renderer.sharedMaterial = binMaterial;
        // Each slot lifts quads by 0.05 in z, so renderers in different slots sit at different
        // depths; ghost renderers are pushed a further 6 units.
        float z = realZOrder*0.05f;
        if(isGhostRenderer){
        	z += 6.0f;
        }
        quad.transform.localPosition = new Vector3(quad.transform.localPosition.x, quad.transform.localPosition.y, quad.transform.localPosition.z + z);
        quads.Add(quad);
    }

    void Update()
    {
        // Update Attributes
        Color metaData = new Color(threshold, edgeThickness, textureSize, max_wh);
		
		// Loop backwards to remove all non-existent quads
		for(int i=quads.Count-1;i>=0;i--){
			// Unity's overloaded null check is also true for destroyed objects, so quads destroyed
			// elsewhere are dropped here.
			if(quads[i] != null) continue;
			quads.RemoveAt(i);
		}

        if (quads.Count == 0) return;
        Material bm = quads[quads.Count-1].renderer.sharedMaterial;
        bm.SetColor("_MetaData", metaData);
        bm.SetVector("_Origin", transform.position);
        bm.SetColor("_Color", balls[0].color);
		
		
		// Lines
		float x1, x2, y1, y2;
		for(int i=0;i<lineCount;i++){
			Line l = lines[i];
			l.update();
			if(!l.disabled){
				x1 = l.start.x;
				y1 = l.start.y;
				x2 = l.end.x;
				y2 = l.end.y;

				// Packs the line as (dx, dy, cross term, length) for the shader. For example,
				// start (0,0) and end (3,4) give (3, 4, 0, 5).
				lineFactors.Set( x2-x1, y2-y1, x1*y2 - x2*y1, Mathf.Sqrt(Mathf.Pow(x2-x1, 2f) + Mathf.Pow(y2-y1, 2f)) );
				linePoints.Set( l.start.x, l.start.y, l.end.x, l.end.y );
				
				bm.SetVector(lineFactorsStrings[i], lineFactors);
				bm.SetVector(linePointsStrings[i], linePoints);
				bm.SetColor(lineColorStrings[i], l.color);
				bm.SetFloat(drawLineStrings[i], 1.0f);
			}else{
				bm.SetFloat(drawLineStrings[i], 0.0f);
			}
		}

        // Uses the transform's x plus ten widths, cut to a whole number.
        unsetValue = (int)(transform.position.x + width * 10);
        drawnParticleCount = 0;

		Vector3 parentPos = transform.position;

        for (int i=0;i<particleCount;i++) {
            Ball p = balls[i];
            p.update();
            Vector3 pos = p.position;

			// Disabled or out of quad range?
            if (p.disabled || pos.x < parentPos.x-width || pos.x > parentPos.x+width || pos.y < parentPos.y-height || pos.y > parentPos.y+height) continue;
            
            // Drawn balls are packed with no gaps, so the offset comes from how many have been
            // drawn, not from i; skipped balls leave no hole.
            int idAdjusted = drawnParticleCount * FLOATS_PER_METABALL;
            drawnParticleCount++;

            if (useShitRenderer) {
                // The vertex path sends world positions, while the texture path below sends
                // offsets from the transform scaled by max_wh.
                bm.SetFloat("_Datav"+(idAdjusted),   pos.x);
                bm.SetFloat("_Datav"+(idAdjusted+1), pos.y);
                bm.SetFloat("_Datav"+(idAdjusted+2), p.radius);
            }else{

				float x = pos.x - parentPos.x;
				float y = pos.y - parentPos.y;

                EncodeFloatRGBA(x/max_wh, ref batchData[idAdjusted]);
               	EncodeFloatRGBA(y/max_wh, ref batchData[idAdjusted+1]);
                EncodeFloatRGBA(p.radius/max_wh, ref batchData[idAdjusted+2]);
                batchData[idAdjusted+3] = p.color;
            }
        }
        
        // Limits the upload to the floats still free in the batch. For example, 10 drawn balls
        // need 40 floats, and with 400 remaining, count is 40.
        int count = batchRemaining < drawnParticleCount * FLOATS_PER_METABALL ? batchRemaining : drawnParticleCount * FLOATS_PER_METABALL;
        if (!useShitRenderer) {
            tex.SetPixels(batchIndex, 0, count, 1, batchData, 0);
            tex.Apply(false);
            bm.SetTexture("_Data", tex);
        }

        batchIndex += count;
        batchRemaining -= count;

        if (!useShitRenderer) {
            bm.SetFloat("_BatchSize", batchIndex);
        }
        
        // The batch is reset every frame, so _BatchSize always equals this frame's count.
        batchIndex = 0;
        batchRemaining = batchFloatSize;
    }
    /// 
    ///     Interface
    /// 

    public void addBall(Ball p)
    {
        GameObject newObject = p.ob;

        if (!showMetaballsInHierarchy){
            newObject.hideFlags = HideFlags.HideInHierarchy;
        }

        addParticle(p);
    }

	public void addLine(Line line)
	{
		// Appends with no capacity check; lineCount also marks how many entries Update walks.
		lines[lineCount] = line;
		lineCount++;
	}
	public void removeLine(Line line)
	{
		for(int i=lineCount-1;i>=0;i--){

			if(lines[i] != line) continue;

			// Swap-remove: the last line fills the gap, so order is not kept.
			lines[i] = lines[lineCount-1];
			lineCount--;

			return;
		}
	}

	public static int FLOATS_PER_METABALL = 4;
    public void addParticle(Ball p)
    {
        // Balls beyond maxMetaballs are dropped without notice.
        if (particleCount == maxMetaballs) return;
        balls[particleCount] = p;

        // Add to Data
        if (!useShitRenderer) {
            Vector3 parentPosition = gameObject.transform.position;
            // dataIndex stays equal to particleCount × FLOATS_PER_METABALL, so this writes the
            // ball's four Colors at the slot matching balls[particleCount].
            EncodeFloatRGBA((p.position.x-parentPosition.x)/max_wh, ref batchData[dataIndex]);
            EncodeFloatRGBA((p.position.y-parentPosition.y)/max_wh, ref batchData[dataIndex+1]);
            EncodeFloatRGBA(p.radius/max_wh, ref batchData[dataIndex+2]);
            batchData[dataIndex+3] = p.color;
        }

        particleCount++;
        dataIndex += FLOATS_PER_METABALL;
    }

    public void removeBall(GameObject ob)
    {
        // Find
        for (int i=particleCount-1;i>=0;i--) {
            if (balls[i].ob == ob) {
                // The data offset is derived from the ball index, which keeps balls and batchData
                // in step.
                removeParticle(i, i*FLOATS_PER_METABALL);
                return;
            }
        }
    }
    public void removeBall(Ball b)
    {
        // Find
        for (int i=particleCount-1;i>=0;i--) {
            if (balls[i] == b) {
                removeParticle(i, i*FLOATS_PER_METABALL);
                return;
            }
        }
    }

    public void removeParticle(int i, int dataOffset)
    {
        // An offset at or past dataIndex means no stored ball, so nothing is removed.
        if (dataOffset >= dataIndex) return;

        // Swap-remove: the last ball and its four Colors move into the freed index, which keeps
        // both arrays packed in the same order.
        balls[i] = balls[particleCount-1];

        // Remove by replacing with previous
        if (!useShitRenderer) {
            batchData[dataOffset]   = batchData[dataIndex-FLOATS_PER_METABALL];
            batchData[dataOffset+1] = batchData[dataIndex-FLOATS_PER_METABALL+1];
            batchData[dataOffset+2] = batchData[dataIndex-FLOATS_PER_METABALL+2];
            batchData[dataOffset+3] = batchData[dataIndex-FLOATS_PER_METABALL+3];
        }
        
        // Reduce count
        particleCount--;
        dataIndex -= FLOATS_PER_METABALL;
    }

    /// 
    ///     Data Encoding
    /// 
    private static float[] kEncodeMul = new float[4];

    /// <summary>
    /// Splits val into four base-255 digits scaled by 1, 255, 255² and 255³. Each channel keeps its
    /// fraction minus the next digit's share, so a shader can rebuild val by adding the channels
    /// weighted 1, 1/255, 1/255² and 1/255³. The kEncodeMul scratch array is static and shared by
    /// every call.
    /// </summary>
    private static void EncodeFloatRGBA(float val, ref Color c)
    {
        kEncodeMul[0] = 1.0f * val;
        kEncodeMul[0] = kEncodeMul[0] - (int)kEncodeMul[0];
        kEncodeMul[1] = 255.0f * val;
        float r_1 = kEncodeMul[1] - (int)kEncodeMul[1];
        kEncodeMul[2] = 65025.0f * val;
        float r_2 = kEncodeMul[2] - (int)kEncodeMul[2];
        kEncodeMul[3] = 16581375f * val;
        float r_3 = kEncodeMul[3] - (int)kEncodeMul[3];

        float low = r_3 * kEncodeBit;
        c.r = kEncodeMul[0] - r_1 * kEncodeBit;
        c.g = r_1 - r_2 * kEncodeBit;
        c.b = r_2 - low;
        c.a = r_3 - low;
    }

    /// <summary>
    /// Frees the slot so a later init can reuse this z offset.
    /// </summary>
    void OnDestroy(){
        // Free this zOrder for other metaball renderers
        slots[realZOrder] = false;
    }
}
