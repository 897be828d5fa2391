/*
 * Makes two texture layers on the renderer's material sway back and forth instead of scrolling.
 * Each frame advances per-axis phases by speed times deltaTime and sets each offset to amplitude
 * times sin (x) or cos (y). Pausing freezes the phases, so motion resumes where it stopped.
 */
using UnityEngine;

public class WaterScroller : MonoBehaviour {
	private bool m_Paused = false;
	public Vector2 scrollSpeedTexture1 = new Vector2(0.1f, 0.1f);
	public Vector2 scrollOffsetTexture1 = new Vector2(1.0f, 1.0f);
	private Vector2 scrollRadiansTexture1 = new Vector2(0.0f, 0.0f);
	public Vector2 scrollSpeedTexture2 = new Vector2(0.2f, 0.2f);
	public Vector2 scrollOffsetTexture2 = new Vector2(2.0f, 2.0f);
	private Vector2 scrollRadiansTexture2 = new Vector2(0.0f, 0.0f);

	public void OnPause (bool pStatus) {
		if (m_Paused != pStatus) {
			m_Paused = pStatus;
		}
	}

	void Update (){
		if (m_Paused) {
			return;
		}
		
		float dt = Time.deltaTime;

		scrollRadiansTexture1.x += dt * scrollSpeedTexture1.x;
		scrollRadiansTexture1.y += dt * scrollSpeedTexture1.y;
		renderer.material.SetTextureOffset ("_MainTex", new Vector2(scrollOffsetTexture1.x * Mathf.Sin (scrollRadiansTexture1.x), scrollOffsetTexture1.y * Mathf.Cos (scrollRadiansTexture1.y)));

		scrollRadiansTexture2.x += dt * scrollSpeedTexture2.x;
		scrollRadiansTexture2.y += dt * scrollSpeedTexture2.y;
		// The blend layer has its own speed and amplitude, which defaults to twice the main
		// layer's, so the two layers drift out of step.
		renderer.material.SetTextureOffset ("_BlendTex", new Vector2(scrollOffsetTexture2.x * Mathf.Sin (scrollRadiansTexture2.x), scrollOffsetTexture2.y * Mathf.Cos (scrollRadiansTexture2.y)));

	}
}
