/*
 * Draws its Sprites as quads of one shared mesh with one material. Sprite k owns entries 4k to
 * 4k+3 of the vertex, UV and colour arrays it gets through SetBuffers; a removed sprite's slot is
 * reused by the next AddSprite, and the arrays double when every slot is taken. Each LateUpdate
 * steps every sprite's animation, re-transforms the sprites when autoUpdateTransforms is set, and
 * writes what changed into the mesh, with the triangles ordered back to front by
 * SpriteDrawLayerComparer.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpriteManager : MonoBehaviour
{
	public enum SpritePlane
	{
		XY,
		XZ,
		YZ,
	}

	public Material material;
	public bool autoUpdateBounds;
	public bool autoUpdateTransforms;

	static readonly IComparer<Sprite> drawOrder = new SpriteDrawLayerComparer();

	Mesh mesh;
	MeshRenderer meshRenderer;

	Sprite[] sprites = new Sprite[0];
	Stack<int> freeSlots = new Stack<int>();
	List<Sprite> sorted = new List<Sprite>();

	Vector3[] vertices = new Vector3[0];
	Vector2[] uvs = new Vector2[0];
	Color[] colors = new Color[0];

	bool sizeChanged;
	bool positionsChanged;
	bool uvsChanged;
	bool colorsChanged;

	void Awake()
	{
		mesh = new Mesh();
		gameObject.AddComponent<MeshFilter>().mesh = mesh;
		meshRenderer = gameObject.AddComponent<MeshRenderer>();
	}

	void Start()
	{
		// The material is set by the creator after Awake.
		meshRenderer.material = material;
	}

	/// <summary>
	/// The new sprite lies in the XY plane, centred on the client, and shows one atlas cell.
	/// </summary>
	public Sprite AddSprite(GameObject client, float width, float height, Vector2 lowerLeftUV, Vector2 uvDimensions)
	{
		if (freeSlots.Count == 0)
		{
			Grow();
		}
		int slot = freeSlots.Pop();
		Sprite sprite = new Sprite(this);
		sprites[slot] = sprite;
		sprite.SetBuffers(slot, vertices, uvs, colors);
		sprite.Initialize(client, lowerLeftUV, uvDimensions);
		sprite.SetSize(width, height, SpritePlane.XY);
		return sprite;
	}

	/// <summary>
	/// A sprite that this manager does not hold is ignored, so Clear calling back here is harmless.
	/// </summary>
	public void RemoveSprite(Sprite sprite)
	{
		int slot = sprite.meshIndex1 / 4;
		if (slot >= sprites.Length || sprites[slot] != sprite)
		{
			return;
		}
		// The slot is freed before Clear, which can call back here.
		sprites[slot] = null;
		freeSlots.Push(slot);
		sprite.Clear();
		UpdatePositions();
	}

	public void UpdatePositions()
	{
		positionsChanged = true;
	}

	public void UpdateUVs()
	{
		uvsChanged = true;
	}

	public void UpdateColors()
	{
		colorsChanged = true;
	}

	/// <summary>
	/// Doubles the slots (16 at first), moving every sprite onto the new arrays at its old slot.
	/// </summary>
	void Grow()
	{
		int oldCount = sprites.Length;
		int count = Mathf.Max(16, oldCount * 2);
		System.Array.Resize(ref sprites, count);
		System.Array.Resize(ref vertices, count * 4);
		System.Array.Resize(ref uvs, count * 4);
		System.Array.Resize(ref colors, count * 4);
		for (int i = 0; i < oldCount; i++)
		{
			if (sprites[i] != null)
			{
				sprites[i].SetBuffers(i, vertices, uvs, colors);
			}
		}
		// Pushed from the top, so the lowest free slot is taken first.
		for (int i = count - 1; i >= oldCount; i--)
		{
			freeSlots.Push(i);
		}
		sizeChanged = true;
	}

	void LateUpdate()
	{
		// Removal only empties an entry, so a sprite removed during this loop is simply skipped.
		for (int i = 0; i < sprites.Length; i++)
		{
			if (sprites[i] != null)
			{
				sprites[i].StepAnim(Time.deltaTime);
			}
			if (autoUpdateTransforms && sprites[i] != null)
			{
				sprites[i].Transform();
			}
		}
		UpdateMesh();
	}

	void UpdateMesh()
	{
		if (sizeChanged)
		{
			// Clearing first keeps the old triangles from indexing past the new vertex count.
			mesh.Clear();
			positionsChanged = uvsChanged = colorsChanged = true;
			sizeChanged = false;
		}
		if (positionsChanged)
		{
			mesh.vertices = vertices;
		}
		if (uvsChanged)
		{
			mesh.uv = uvs;
		}
		if (colorsChanged)
		{
			mesh.colors = colors;
		}
		if (positionsChanged)
		{
			// Only sprites in use get triangles, so free slots draw nothing.
			mesh.triangles = SortedTriangles();
			if (autoUpdateBounds)
			{
				mesh.RecalculateBounds();
			}
		}
		positionsChanged = uvsChanged = colorsChanged = false;
	}

	/// <summary>
	/// Two clockwise triangles per sprite, back to front, so sprites in front are drawn last.
	/// </summary>
	int[] SortedTriangles()
	{
		sorted.Clear();
		foreach (Sprite sprite in sprites)
		{
			if (sprite != null)
			{
				sorted.Add(sprite);
			}
		}
		sorted.Sort(drawOrder);
		int[] triangles = new int[sorted.Count * 6];
		for (int i = 0; i < sorted.Count; i++)
		{
			Sprite sprite = sorted[i];
			triangles[i * 6] = sprite.meshIndex1;
			triangles[i * 6 + 1] = sprite.meshIndex4;
			triangles[i * 6 + 2] = sprite.meshIndex3;
			triangles[i * 6 + 3] = sprite.meshIndex1;
			triangles[i * 6 + 4] = sprite.meshIndex3;
			triangles[i * 6 + 5] = sprite.meshIndex2;
		}
		return triangles;
	}
}
