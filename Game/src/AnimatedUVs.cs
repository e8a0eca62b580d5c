/*
 * Scrolls one material texture's offset continuously at a constant UV rate.
 */
using UnityEngine;

public class AnimatedUVs : MonoBehaviour
{
	private Vector2 uvOffset = Vector2.zero;
	
	public Vector2 uvAnimationRate = new Vector2( 1.0f, 0.0f );
	public string textureName = "_MainTex";
	public int materialIndex = 0;
	
	private Renderer cachedRenderer = null;
	private Renderer renderer {
	    get {
	        if (cachedRenderer == null) {
	            cachedRenderer = (Renderer)GetComponent(typeof(Renderer));
	        }
	        return cachedRenderer; 
	    }
	}
	
	private void LateUpdate()
	{
		// Keeps accumulating while the renderer is disabled, so scrolling resumes where it would
		// have been.
		uvOffset += (uvAnimationRate * Time.deltaTime);
		if (renderer.enabled)
		{
			renderer.materials[ materialIndex ].SetTextureOffset( textureName, uvOffset );
		}
	}
}
