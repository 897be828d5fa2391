/*
 * Shakes the player while a falling-environment controller reports that objects are falling,
 * scaling the shake by how near the nearest falling object is. GoNuts starts two coroutines that
 * share m_Effect: one refreshes it every 2/60 s from squared distance, and the other reads it at
 * the start of each shake cycle. Both stop once ObjectsFalling turns false, and m_Paused freezes
 * the offsets.
 */
using UnityEngine;
using System.Collections;

public class ShakeyCam : MonoBehaviour {
	
	public FallingEnvironmentController m_FallingEnvironmentController;
	
	private GameStage CGameStage { get { return GameManager.instance.current_stage; } }
	private PlayerCharacter CPlayer { get { return CGameStage.pc; } }
	
	private bool m_Paused = false;
	
	public Vector2 m_ShakeSpeedRange = new Vector2(50.0f,60f);
	public Vector2 m_ShakeDistRangeX = new Vector2(-0.25f,0.25f);
	public Vector2 m_ShakeDistRangeZ = new Vector2(-0.25f,0.25f);
	
	public Vector2 m_EffectDistance = new Vector2(100.0f,400f);
	public Vector2 m_EffectRange = new Vector2(0.0f,1.0f);
	
	private float m_Effect = 1.0f;
	
	public void OnPause(bool pStatus) {
		if(m_Paused != pStatus) {
			m_Paused = pStatus;
		}
	}
	
	public void GoNuts() {
		StartCoroutine(ShakeTheCamera());
		StartCoroutine(CheckDist());
	}
	
	private IEnumerator CheckDist() {
		
		while(m_FallingEnvironmentController.ObjectsFalling)
		{
			float minDist = -1.0f;
			m_FallingEnvironmentController.m_FallingEnvironments.ForEach(delegate(FallingEnvironment fe) {
				if (fe == null) return;
				float dist = Vector3.SqrMagnitude(fe.transform.position - CPlayer.TheTransform.position);
				if(minDist < 0.0f || dist < minDist) {
					minDist = dist;
				}
			});

			// minDist is squared. With the defaults (100, 400), a squared distance of 10100 gives
			// 1 - 10000/160000 = 0.9375 as the blend value. With no falling object, minDist stays
			// -1.
			m_Effect = MathS.Lerp(m_EffectRange.x, m_EffectRange.y, 1.0f-((minDist-m_EffectDistance.x)/(m_EffectDistance.y*m_EffectDistance.y)));
			
			yield return new WaitForSeconds(2.0f/60.0f);
		}
		
		yield return null;
	}
	
	private IEnumerator ShakeTheCamera() {
		Camera gameCam = null;
		if (CGameStage!=null)
			gameCam = CGameStage.main_camera;
		if (gameCam != null)
		{
			// The camera is only checked for existence; the offsets move the player's transform.
			Transform tMove = CPlayer.TheTransform;
			float timer = 0.0f;
			
			while(m_FallingEnvironmentController.ObjectsFalling)
			{
				if(!m_Paused) {
					float startTime = Time.time;
					Vector2 amplitude = new Vector2(Random.Range(m_ShakeDistRangeX.x,m_ShakeDistRangeX.y)*m_Effect, Random.Range(m_ShakeDistRangeZ.x,m_ShakeDistRangeZ.y)*m_Effect);
					float shakeSpeed = Random.Range(m_ShakeSpeedRange.x,m_ShakeSpeedRange.y);
					
					Vector2 cumulativeOffset = Vector2.zero;
					
					// Each cycle lasts until timer passes 2π, which is 2π/shakeSpeed seconds after
					// startTime, pauses included (about 0.13 s at speed 50). Offsets are added to
					// the current position every frame, so they accumulate rather than oscillate
					// about a fixed point.
					do {
						if(!m_Paused) {
							timer = (Time.time - startTime) * shakeSpeed;
							
							Vector3 tPos = tMove.localPosition;
			
							Vector2 offset;
							offset.x = Mathf.Sin(timer) * amplitude.x;
							offset.y = Mathf.Cos(timer) * amplitude.y;
							
							cumulativeOffset.x += offset.x;
							cumulativeOffset.y += offset.y;
							
							tPos.x += offset.x;
							tPos.z += offset.y;
							
							tMove.localPosition = tPos;
						}
						yield return null;
					} while(timer <=(2*Mathf.PI));
					
					// The summed offsets are subtracted so the cycle's net displacement is removed
					// before the next cycle picks a new random amplitude and speed.
					Vector3 tPos2 = tMove.localPosition;
						
					tPos2.x -= cumulativeOffset.x;
					tPos2.z -= cumulativeOffset.y;
					tMove.localPosition = tPos2;
				}
				
				yield return null;
			}

			yield return null;
		}
	}
}
