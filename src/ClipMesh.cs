/*
 * Builds one textured quad on this GameObject, with its size taken from a centimetre size scaled
 * by the clip factors. In LORVEZA_RECTANGLE mode it also frames the quad with eight child ClipMesh
 * pieces. Awake adds the MeshFilter and MeshRenderer, then applies the texture and the geometry.
 * Later changes go through the clipX/clipY, texture and color setters, which rebuild the mesh or
 * reapply the material. In frame mode UpdateMesh first creates the children once, then sizes them
 * and places them around the parent quad, while UpdateTexture passes them the per-side textures
 * and the shared color.
 */
using UnityEngine;

/// <summary>
/// ClipMesh.cs
/// 
/// usage: 
///  - Create AddCliper
///  - Component ClipMesh
///  - Set Texture, X and Y
///  - play 
/// 
/// Ver. 1.0
/// - 2014/12/30 
/// 
/// Ver. 1.1
/// - 2016/06/01 
/// - add AddClip function containing UV Mesh, vertices Mesh, bounding box Mesh
/// - add Color Control (alpha)
/// - add Texture Control
/// </summary>
public class ClipMesh : MonoBehaviour 
{
	/// <summary>
	/// RECTANGLE draws only the quad, while LORVEZA_RECTANGLE also adds the eight-piece frame.
	/// RECTANGLE is 0, so children added at run time default to it and never build frames of their
	/// own.
	/// </summary>
	public enum MeshType
	{
		RECTANGLE = 0,
		LORVEZA_RECTANGLE = 1,
	}

	/************ attribute shared start ************/
	public Texture _Texture; 
	public Color _Color = new Color(1f, 1f, 1f, 1f);
	
	public float _W;		// 寬  (world)
	public float _H;		// 高  (world)

	/// <summary>
	/// These sizes are in centimetres. UpdateWorldVer multiplies each by its clip factor and
	/// divides by 100 to get _W and _H.
	/// </summary>
	public float _Width;	// 寬  (1m = 100cm)
	public float _Height; 	// 高  (1m = 100cm)
	
	/// <summary>
	/// _X and _Y scale the geometry directly, and only the UV copy is clamped to 1. For example,
	/// 0.5 halves the quad and shows the matching half of the texture instead of squashing it.
	/// </summary>
	public float _X = 1f;	// 多少百分比  0%~100%
	public float _Y = 1f;	// 多少百分比  0%~100%

	/// <summary>
	/// This property is write-only, and each assignment rebuilds the mesh at once, so setting both
	/// axes rebuilds twice.
	/// </summary>
	public float clipX
	{
		set
		{
			_X = value;
			UpdateMesh();
		}
	}
	
	public float clipY
	{
		set
		{
			_Y = value;
			UpdateMesh();
		}
	}
	public ClipMesh.MeshType _MeshType;
	/************ attribute shared end ************/


	/************ attribute specific start ************/
	/* lorveza mode */
	public Texture _TextureUp; 
	public Texture _TextureDown; 
	public Texture _TextureLeft; 
	public Texture _TextureRight; 
	
	public Texture _TextureUpLeft; 
	public Texture _TextureUpRight; 
	public Texture _TextureDownLeft; 
	public Texture _TextureDownRight; 
	
	/// <summary>
	/// AddStaveRect creates these frame pieces all together. They stay null in RECTANGLE mode, and
	/// the Stave methods use that as their guard.
	/// </summary>
	ClipMesh clip_up;
	ClipMesh clip_down;
	ClipMesh clip_left;
	ClipMesh clip_right;
	
	ClipMesh clip_up_left;
	ClipMesh clip_up_right;
	ClipMesh clip_down_left;
	ClipMesh clip_down_right;
	
	/// <summary>
	/// Frame strip thickness and corner size in centimetres, which is 0.1 world units.
	/// </summary>
	float lorveza_width = 10f;
	float lorveza_height = 10f;
	/************ attribute specific end ************/


	public Texture texture
	{
		// Sets the material's texture and, in frame mode, the children's textures as well.
		set
		{
			_Texture = value;
			UpdateTexture();
		}

		get
		{
			return _Texture;
		}
	}

	public Color color
	{
		set
		{
			_Color = value;
			UpdateTexture();
		}

		get
		{
			return _Color;
		}
	}


	/// <summary>
	/// Create runs as soon as the component is added, so each child added by AddStaveRect gets its
	/// mesh and renderer before its size is assigned.
	/// </summary>
	void Awake() 
	{
		Create();
	}


	void UpdateWorldVer()
	{
		// Example: _Width 200 and _X 0.5 give _W = 200 * 0.5 / 100 = 1 world unit.
		_W = _Width * _X / 100f;		// 寬  (world)
		_H = _Height * _Y / 100f;		// 高  (world)
	}

	#region Mesh Control Here
	void Create()
	{
		UpdateWorldVer();
		Mesh mesh = new Mesh();
		// The filter and renderer are added unconditionally, so the GameObject is expected to have
		// neither one before Awake.
		this.gameObject.AddComponent<MeshFilter>().mesh = mesh;

		MeshRenderer renderer = this.gameObject.AddComponent<MeshRenderer>();
		// The material is built from the named shader, and UpdateTexture then writes its
		// mainTexture and color.
		renderer.material = new Material(Shader.Find("self_mod/Damage"));

		UpdateTexture();
		UpdateMesh();
	}


	void UpdateTexture()
	{
		// Nothing happens while no Renderer exists.
		if (base.GetComponent<Renderer>() != null)
		{
			base.GetComponent<Renderer>().material.mainTexture = _Texture;
			base.GetComponent<Renderer>().material.color = _Color;

			if(_MeshType == MeshType.LORVEZA_RECTANGLE)
			{
				UpdateTextureStaveRect();
			}
		}
	}


	public void UpdateMesh()
	{
		UpdateWorldVer();

		// The mesh assigned in Create is rewritten in place on every call.
		MeshFilter filter = base.GetComponent<MeshFilter>();
		Mesh mesh = filter.mesh;

		if (mesh != null)
		{
			// left-down (0, 0, 0)
			// left-up (0, h, 0)
			// right-up (w, h, 0)
			// right-down (w, 0, 0)
			Vector3[] vertices = new Vector3[] {
							new Vector3(0, 0, 0),
							new Vector3(0, _H, 0),
							new Vector3(_W, _H, 0), 
							new Vector3(_W, 0, 0)
											};
			
			// Two triangles share the 0-2 diagonal. The vertex order (left-down, left-up,
			// right-up, right-down) sets the winding and so decides which face is visible.
			var triangles = new int[]{
					0, 1, 2,
					0, 2, 3};
			
			// Clamping keeps UV inside the texture. With _X = 0.5 the right edge samples u = 0.5,
			// which clips the image; with _X = 2 the quad doubles in width but u stays at 1.
			float uv_width = _X;
			if(uv_width > 1f) uv_width = 1f;
			float uv_height = _Y;
			if(uv_height > 1f) uv_height = 1f;
			var uv = new Vector2[] {
										new Vector2(0, 0),
										new Vector2(0, uv_height),		// left-up
										new Vector2(uv_width, uv_height),		// right-up
										new Vector2(uv_width, 0)}; 	// right-down
			
			mesh.vertices = vertices;
			mesh.triangles = triangles;
			mesh.uv = uv;
			// Bounds are set by hand to the quad rectangle with a thin depth, centred at (_W/2,
			// _H/2).
			mesh.bounds = new Bounds(new Vector3(_W / 2f, _H / 2f, 0.001f), new Vector3(_W, _H, 0.001f));
			mesh.RecalculateNormals();
		}


		// The children are refreshed only after the parent's _W and _H are final, because their
		// placement reads those values.
		if(_MeshType == MeshType.LORVEZA_RECTANGLE)
		{
			AddStaveRect();
			UpdateMeshStaveRect();
		}
	}
	#endregion



	void AddStaveRect()
	{
		// The child named "up" marks that the frame already exists, so repeated UpdateMesh calls
		// build the eight children only once.
		if(transform.Find("up") != null) return;

		// vertical
		GameObject go_up = new GameObject("up");
		go_up.transform.parent = transform;

		GameObject go_down = new GameObject("down");
		go_down.transform.parent = transform;

		GameObject go_left = new GameObject("left");
		go_left.transform.parent = transform;

		GameObject go_right = new GameObject("right");
		go_right.transform.parent = transform;

		// corner
		GameObject go_up_left = new GameObject("upleft");
		go_up_left.transform.parent = transform;
		
		GameObject go_up_right = new GameObject("upright");
		go_up_right.transform.parent = transform;
		
		GameObject go_down_left = new GameObject("downleft");
		go_down_left.transform.parent = transform;
		
		GameObject go_down_right = new GameObject("downright");
		go_down_right.transform.parent = transform;


		// Each AddComponent runs that child's Awake, which builds a zero-sized RECTANGLE quad
		// until UpdateMeshStaveRect gives it a size.
		clip_up = go_up.AddComponent<ClipMesh>();
		clip_down = go_down.AddComponent<ClipMesh>();
		clip_left = go_left.AddComponent<ClipMesh>();
		clip_right = go_right.AddComponent<ClipMesh>();

		clip_up_left = go_up_left.AddComponent<ClipMesh>();
		clip_up_right = go_up_right.AddComponent<ClipMesh>();
		clip_down_left = go_down_left.AddComponent<ClipMesh>();
		clip_down_right = go_down_right.AddComponent<ClipMesh>();


		// Textures are applied right away, so the new pieces do not wait for the next
		// UpdateTexture.
		UpdateTextureStaveRect();
	}


	/// <summary>
	/// Returns early until AddStaveRect has run. All eight references are set together, so checking
	/// clip_up covers all of them.
	/// </summary>
	void UpdateTextureStaveRect()
	{
		// update texture
		if(clip_up == null) return;

		// Going through the texture and color setters makes each child reapply its own material.
		clip_up.texture = _TextureUp;
		clip_down.texture = _TextureDown;
		clip_left.texture = _TextureLeft;
		clip_right.texture = _TextureRight;

		clip_up_left.texture = _TextureUpLeft;
		clip_up_right.texture = _TextureUpRight;
		clip_down_left.texture = _TextureDownLeft;
		clip_down_right.texture = _TextureDownRight;
			
		clip_up.color = _Color;
		clip_down.color = _Color;
		clip_left.color = _Color;
		clip_right.color = _Color;
		
		clip_up_left.color = _Color;
		clip_up_right.color = _Color;
		clip_down_left.color = _Color;
		clip_down_right.color = _Color;
	}


	void UpdateMeshStaveRect()
	{
		// update mesh
		if(clip_up == null) return;

		var width = _Width;
		var height = _Height;

		
		// Edge strips span the full unclipped _Width/_Height, while corners and strip thickness
		// use the fixed lorveza size in centimetres.
		clip_up._Width = width;
		clip_up._Height = lorveza_height;
		
		clip_down._Width = width;
		clip_down._Height = lorveza_height;
		
		clip_left._Width = lorveza_width;
		clip_left._Height = height;
		
		clip_right._Width = lorveza_width;
		clip_right._Height = height;


		clip_up_left._Width = lorveza_width;
		clip_up_left._Height = lorveza_height;
		
		clip_up_right._Width = lorveza_width;
		clip_up_right._Height = lorveza_height;

		clip_down_left._Width = lorveza_width;
		clip_down_left._Height = lorveza_height;
		
		clip_down_right._Width = lorveza_width;
		clip_down_right._Height = lorveza_height;


		
		// Each child keeps its own default clip factors of 1, so its quad is built at its full
		// size in world units.
		clip_up.UpdateMesh();
		clip_down.UpdateMesh();
		clip_left.UpdateMesh();
		clip_right.UpdateMesh();

		clip_up_left.UpdateMesh();
		clip_up_right.UpdateMesh();
		clip_down_left.UpdateMesh();
		clip_down_right.UpdateMesh();

		// Placement uses the parent's clipped _W and _H. With the default 10 cm size the stit
		// values are 0.1, so the bottom strip spans y -0.1 to 0, the left strip spans x -0.1 to 0,
		// and the top and right pieces start at the clipped edge.
		var stit_height_world = lorveza_height / 100f;
		var stit_width_world = lorveza_width / 100f;
		clip_up.transform.localPosition = new Vector3(0f, _H, 0f);
		clip_down.transform.localPosition = new Vector3(0f, -stit_height_world, 0f);
		clip_left.transform.localPosition = new Vector3(-stit_width_world, 0f, 0f);
		clip_right.transform.localPosition = new Vector3(_W, 0f);
		
		clip_up_left.transform.localPosition = new Vector3(-stit_width_world, _H, 0f);
		clip_up_right.transform.localPosition = new Vector3(_W, _H, 0f);
		clip_down_left.transform.localPosition = new Vector3(-stit_width_world, -stit_height_world, 0f);
		clip_down_right.transform.localPosition = new Vector3(_W, -stit_height_world, 0f);
	}
}
