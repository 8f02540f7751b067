/*
 * Simulates and draws a 2D water surface as a row of spring-driven nodes. Start reads the bottom
 * from WaterVolume and calls SpawnWater. SpawnWater spaces the nodes evenly across the width,
 * draws a line renderer along the top, and adds one quad mesh reaching down to the bottom plus one
 * trigger strip for each gap between nodes. Each trigger's WaterDetector feeds hits into Splash.
 * On each unpaused Update every node springs toward the rest height, then eight passes spread
 * height differences to neighbours before the meshes are rewritten. GetYInfo gives other code the
 * surface height and speed near an x position.
 */
using UnityEngine;

public class Water : MonoBehaviour
{
	public static Water instance;

    /// <summary>
    /// Stiffness, damping and neighbour coupling are applied once per Update call and are not
    /// scaled by delta time.
    /// </summary>
    const float springconstant = 0.02f;
    const float damping = 0.04f;
    const float spread = 0.05f;
	/// <summary>
	/// Every vertex and line point uses this z.
	/// </summary>
	const float z = -1f;

	// the line renderer
	LineRenderer Body;

	public Color dropletColor;
	public Color bubbleColor;
	public Color waterTankColor;
	public Color waterTopColor;
	public Color waterBodyColor;
	public Color waterLevelColor;


	//here is where the water is created
    float[] xpositions;
    float[] ypositions;
    float[] velocities;
    float[] accelerations;
	GameObject[] meshobjects;
	GameObject[] colliders;
	Mesh[] meshes;

	public Material mat;
	public GameObject watermesh;

	public float Left;
	public float Width;
	public float Top;
	public float Bottom;
	/// <summary>
	/// Rest height that the springs pull toward, set from Top in SpawnWater.
	/// </summary>
	float baseheight;
	float bottom;
	Transform xForm;
	public float UVTilingMultiplier = 8;

	public int renderOrder = 3000;

	/// <summary>
	/// Number of nodes per world unit of width.
	/// </summary>
	public int detail = 3;

    /// <summary>
    /// Scratch arrays holding each node's pull on its left and right neighbour during one spreading
    /// pass.
    /// </summary>
    float[] leftDeltas;
    float[] rightDeltas;


	void Awake ()
	{
		instance = this;
		xForm = transform;
		mat.SetColor ("_Color", waterTopColor);
	}

	void Start ()
	{
		// Bottom comes from WaterVolume's vertical scale, so WaterVolume.instance must already be
		// set when this Start runs.
		Bottom = WaterVolume.instance.xForm.localScale.y;

		SpawnWater (Left, Width, Top, Bottom);
	}

    public void Splash(float xpos, float velocity)
    {
		// Hits outside the node span are ignored. Example: 31 nodes from x 0 to 10 and a hit at x
		// 5 give index round(30 × 0.5) = 15. The impulse is scaled by remainingWater / 100, so
		// zero remaining water gives no splash.
		if (xpos >= xpositions [0] && xpos <= xpositions [xpositions.Length - 1]) {
			xpos -= xpositions [0];
			int index = Mathf.RoundToInt ((xpositions.Length - 1) * (xpos / (xpositions [xpositions.Length - 1] - xpositions [0])));
			velocities [index] += velocity * (WaterVolume.remainingWater / 100f);
		}
    }
	
	public void SpawnWater (float Left, float Width, float Top, float Bottom)
	{
		// The body trigger spans Left to Left + Width horizontally and Bottom to Top vertically.
		gameObject.AddComponent<BoxCollider2D> ();
		gameObject.GetComponent<BoxCollider2D> ().offset = new Vector2 (Left + Width / 2, (Top + Bottom) / 2);
		gameObject.GetComponent<BoxCollider2D> ().size = new Vector2 (Width, Top - Bottom);
		gameObject.GetComponent<BoxCollider2D> ().isTrigger = true;
		
		// Example: a width of 10.4 rounds to 10, and with detail 3 that gives 30 edges and 31
		// nodes, while the nodes still spread over the full 10.4.
		int edgecount = Mathf.RoundToInt (Width) * detail;
		int nodecount = edgecount + 1;

        // create the object
		Body = gameObject.AddComponent<LineRenderer>();
		Body.useWorldSpace = false;
		Body.material = mat;
		Body.sortingLayerName = "Water";
        // set point count
  		Body.SetVertexCount(nodecount);

        // this renderers width - we will use two, since for the water we will want the sides over the edges on both sides
  		Body.SetWidth(0.1f,0.1f);
  
        // series of initializating steps
        // we create the meshes and colliders
  		xpositions = new float[nodecount];
  		ypositions = new float[nodecount];
  		velocities = new float[nodecount];
  		accelerations = new float[nodecount];
		leftDeltas = new float[xpositions.Length];
		rightDeltas = new float[xpositions.Length];

		meshobjects = new GameObject[edgecount];
		meshes = new Mesh[edgecount];
		colliders = new GameObject[edgecount];
		
		baseheight = Top;
		bottom = Bottom;

		for(int i = 0;i < nodecount; i++) {
			ypositions[i] = Top;
			// Width × i is computed before dividing by edgecount, so the last node lands exactly
			// at Left + Width.
			xpositions[i] = Left + Width * i/edgecount;
			Body.SetPosition (i, new Vector3(xpositions[i], Top, z));
			accelerations[i]=0;
			velocities[i]=0;
		}
	  			
		//vertices :  
		//x0y1  x1y1
		//x0y0  x1y0
		//etc
		
		float mult = 1f / edgecount * UVTilingMultiplier;

		// The UV tiling multiplier is split evenly across the quads, so 30 edges with a multiplier
		// of 8 give each quad about 0.267 of texture width.
		float UVLeft = 0.0f;
		float UVRight = mult;


		for(int i = 0; i < edgecount; i++) {
			meshes[i] = new Mesh();
			
			Vector3[] Vertices = new Vector3[4];
			Vertices[0] = new Vector3(xpositions[i],ypositions[i],z);
			Vertices[1] =  new Vector3(xpositions[i+1],ypositions[i+1],z);
			Vertices[2] =  new Vector3(xpositions[i],bottom,z);
			Vertices[3] =  new Vector3(xpositions[i+1],bottom,z);
			
			Vector2[] UVs = new Vector2[4];
			UVs[0] = new Vector2(UVLeft,1);
			UVs[1] = new Vector2(UVRight,1);
			UVs[2] = new Vector2(UVLeft,0);
			UVs[3] = new Vector2(UVRight,0);

			UVLeft = UVRight;
			UVRight += mult;
			
			// Two triangles cover the quad, using the vertex layout given above.
			int[] tris = new int[6]{0,1,3,3,2,0};
			meshes[i].vertices = Vertices;
			meshes[i].uv = UVs;
			meshes[i].triangles = tris;
			
			
			// Each quad is a copy of the watermesh prefab, which must carry a MeshFilter and a
			// Renderer.
			meshobjects[i] = Instantiate(watermesh, Vector3.zero, Quaternion.identity) as GameObject;
			meshobjects[i].GetComponent<MeshFilter>().mesh = meshes[i];
			meshobjects[i].transform.parent = transform;
			meshobjects[i].GetComponent<Renderer>().sortingLayerName = "Water";
			
			
			colliders[i] = new GameObject();
			colliders[i].name = "Trigger";
			colliders[i].AddComponent<BoxCollider2D>();
			colliders[i].transform.parent = transform;
			// Each trigger is centred on its gap as a strip 0.2 tall that reaches down from the
			// rest surface.
			colliders[i].transform.position = new Vector3( Left  + Width * (i+0.5f) / edgecount , Top - 0.1f,0);
			colliders[i].transform.localScale = new Vector3(Width / edgecount, 0.2f, 1);
			colliders[i].GetComponent<BoxCollider2D>().isTrigger = true;
			colliders[i].AddComponent<WaterDetector>();
			colliders[i].GetComponent<WaterDetector>().parentWater = this;
			
		}

		tempVertices = new Vector3[4];
	}

	/// <summary>
	/// One vertex buffer is reused for every mesh, because assigning vertices copies the data into
	/// the mesh.
	/// </summary>
	Vector3[] tempVertices = new Vector3[4];

    void UpdateMeshes()
    {
        for (int i = 0; i < meshes.Length; i++)
        {
            tempVertices[0] = new Vector3(xpositions[i], ypositions[i], z);
            tempVertices[1] = new Vector3(xpositions[i + 1], ypositions[i + 1], z);
            tempVertices[2] = new Vector3(xpositions[i], bottom, z);
            tempVertices[3] = new Vector3(xpositions[i + 1], bottom, z);
            
            meshes[i].vertices = tempVertices;
        }
    }

	Vector2 yInfo = Vector2.zero;
	/// <summary>
	/// Returns the first node within half a unit of x as (world y of the surface, node velocity).
	/// With no match it returns the previous result again, which starts as zero.
	/// </summary>
	public Vector2 GetYInfo(Vector3 position)
	{
		for (int i = 0; i < xpositions.Length; i++) 
		{	
			if (position.x >= xpositions[i] - 0.5f && position.x <= xpositions[i] + 0.5f) 
			{
				yInfo.x = xForm.position.y + ypositions [i];
				yInfo.y = velocities [i];
				return yInfo;
			}
		}
		return yInfo;
	}

	void Update()
	{
		if (GameManager.paused) {
			return;
		}

		for (int i = 0; i < xpositions.Length; i++) {
			// Spring force: a node 0.5 above rest with no velocity gets an acceleration of -0.01.
			float r = springconstant * (ypositions [i] - baseheight) + velocities [i] * damping;
			accelerations [i] = -r;
			// Position moves by the old velocity before the new acceleration is added.
			ypositions [i] += velocities [i];
			velocities [i] += accelerations [i];
			Body.SetPosition(i, new Vector3(xpositions[i], ypositions[i], z));
		}

		// Eight spreading passes per frame let a disturbance travel further each frame.
		for (int j = 0; j < 8; j++) 
		{
			// All deltas in a pass are taken before any height changes, so the sweep direction
			// does not bias the result.
			for (int i = 0; i < xpositions.Length; i++) {
				if (i > 0) {
					leftDeltas [i] = spread * (ypositions [i] - ypositions [i - 1]);
					velocities [i - 1] += leftDeltas [i];
				}
				if (i < xpositions.Length - 1) {
					rightDeltas [i] = spread * (ypositions [i] - ypositions [i + 1]);
					velocities [i + 1] += rightDeltas [i];
				}
			}
			
			// Heights then move by the same deltas, which raises the lower neighbour of each pair
			// toward the higher node.
			for (int i = 0; i < xpositions.Length; i++) {
				if (i > 0) {
					ypositions [i - 1] += leftDeltas [i];
				}
				if (i < xpositions.Length - 1) {
					ypositions [i + 1] += rightDeltas [i];
				}
			}	
		}

        // The meshes use the heights after spreading, while the line points were set before it.
        UpdateMeshes();

	}

	void OnTriggerStay2D(Collider2D Hit)
	{
	}
}
