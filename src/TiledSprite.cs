/*
 * Shows a sprite's texture on a generated quad that repeats the texture along X and/or Y to match
 * the object's scale. DetectChanges runs on enable and every frame. It rebuilds the mesh and
 * material when the filter's mesh is missing or no longer the one built here. Otherwise it
 * re-tiles after a scale change, or reassigns the texture when the material's texture differs from
 * the sprite's, in that order of priority and one of these per call. The sprite and tiling
 * properties apply their changes at once.
 */
using UnityEngine;


[ExecuteInEditMode]
[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class TiledSprite : MonoBehaviour
{
	public Sprite sprite
	{
		get
		{
			return _sprite;
		}
		set
		{
			SetSprite(value);
		}
	}
	public bool tileX
	{
		get
		{
			return _tileX;
		}
		set
		{
			_tileX = value;
			SetTiling();
		}
	}
	public bool tileY
	{
		get
		{
			return _tileY;
		}
		set
		{
			_tileY = value;
			SetTiling();
		}
	}

	[SerializeField] private Sprite _sprite;
	[SerializeField] private bool _tileX;
	[SerializeField] private bool _tileY;

	private MeshFilter _filter;
	private MeshRenderer _renderer;

	private Mesh _mesh;

	[SerializeField][HideInInspector]
	private CMeshGrid _meshGrid;

	private Vector3 _size;


	private void Awake()
	{
		_filter = GetComponent<MeshFilter>();
		_renderer = GetComponent<MeshRenderer>();
	}

	private void OnEnable()
	{
		if(_sprite != null)
		{
			DetectChanges();
		}
	}

	private void Update()
	{
		if(_sprite != null)
		{
			DetectChanges();
		}
	}

	private void GenerateMesh()
	{
		// A single-cell CMeshGrid, one unit on each side, so the texture scale alone sets how
		// often the texture repeats.
		_meshGrid = new CMeshGrid(1, 1, 1.0f, 1.0f);
		_meshGrid.Generate();

		_size = transform.localScale;

		_mesh = _meshGrid.GetMesh();		
		CreateMaterial();

		_filter.mesh = _mesh;

		SetSprite(_sprite);

		SetTiling();
	}


	private bool DetectChanges()
	{
		// A different mesh on the filter means this one was replaced, so the quad and material are
		// rebuilt from scratch.
		if(_mesh == null || _mesh != _filter.mesh)
		{
			GenerateMesh();
			return true;
		}
		else if(_size != transform.localScale)
		{
			SetTiling();
			return true;
		}
		else if(_renderer.material.mainTexture != _sprite.texture)
		{
			SetSprite(_sprite);
			return true;
		}

		return false;
	}

	private void SetTiling()
	{
		_size = transform.localScale;

		// Reading renderer.material gives this renderer its own material instance, so the tiling
		// does not leak to other objects.
		Material tMaterial = _renderer.material;

		Vector2 tScale = Vector2.one;
		if(_tileX)
		{
			// Texture width in world units. For example, 256 px at 100 pixels per unit is 2.56
			// units, so an X scale of 5.12 repeats the texture twice. The whole texture is used,
			// not the sprite's rect.
			float tPixels = _sprite.texture.width / _sprite.pixelsPerUnit;
            tScale.x = _size.x / tPixels;
		}
		if(_tileY)
		{
			float tPixels = _sprite.texture.height / _sprite.pixelsPerUnit;
			tScale.y = _size.y / tPixels;
		}

		tMaterial.mainTextureScale = tScale;
	}

	public void SetTiling(bool aTileX, bool aTileY)
	{
		_tileX = aTileX;
		_tileY = aTileY;

		SetTiling();
	}

	private void SetSprite(Sprite aSprite)
	{
		// A null sprite leaves the current texture and sprite unchanged.
		if(aSprite != null)
		{
			_renderer.material.mainTexture = aSprite.texture;
			
			_sprite = aSprite;
		}
	}

	private void CreateMaterial()
	{
		// Each rebuild makes a new Unlit/Transparent material and installs it as the shared
		// material.
		Material tMaterial = new Material(Shader.Find("Unlit/Transparent"));

		if(_sprite != null)
		{
			tMaterial.mainTexture = _sprite.texture;
		}

		_renderer.sharedMaterial = tMaterial;
	}
}
