/*
 * Makes a character sprite wander across the loading screen. Loop picks random targets and walks
 * to them with Move, then idles for one to two seconds. A click interrupts this to play a tap
 * animation and afterwards restarts Loop. The last movement direction chooses the left/right and
 * back/front variant of every animation.
 */
using UnityEngine;
using System.Collections;

public class LoadingChara : MonoBehaviour {

	public CharaAnimeManager anime;
	
	private Vector2 targetPos;
	private Vector2 direction;
	
	void Start(){
		// z is set to -10, and the x scale of 2 also doubles the walking speed in Move.
		gameObject.transform.localPosition = new Vector3(0f, 0f, -10f);
		gameObject.transform.localScale = new Vector3(2, 2, 1);
		direction = Vector2.zero;
		
		anime.InitData(gameObject, 0);
		anime.SetVisible(true);
			
		StartCoroutine(Loop());
	}
	
	IEnumerator Loop(){
		
		while(true){
			yield return null;
			// Targets fall in x from -390 to 390 and y from -120 to 80. The y range uses the int
			// overload of Random.Range, so the exclusive upper bound makes the highest y 79.
			targetPos = new Vector2(Random.Range(-390f, 390f), Random.Range(-120, 80));
			yield return StartCoroutine(Move());
			SetIdleAnimation();
			yield return new WaitForSeconds(Random.Range(1.0f, 2.0f));
		}
	}
	
	IEnumerator Move(){
		while(true){
			Vector2 velocity = targetPos - new Vector2(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y);
			direction = velocity;
			SetMoveAnimation();
			// Speed is 32 units per second times the x scale. At scale 2 that is 64 per second.
			float step = Time.deltaTime * 32.0f * gameObject.transform.localScale.x;
			Vector2 newPos = gameObject.transform.localPosition;
			newPos += (velocity).normalized * step;
			gameObject.transform.localPosition = new Vector3(newPos.x, newPos.y, gameObject.transform.localPosition.z);
			Vector2 velocity2 = targetPos - newPos;
			// A dot product of zero or less means this step reached or passed the target, so the
			// walk ends. The final position can overshoot by up to one step.
			if(Vector2.Dot(velocity, velocity2) <= 0){
				yield break;
			}
			yield return null;
		}
	}
	
	/// <summary>
	/// Stopping all coroutines halts Loop and Move mid-walk. Tap restarts Loop once its animation
	/// stops playing.
	/// </summary>
	void OnClick(){
		StopAllCoroutines();
		
		StartCoroutine(Tap());
	}

	IEnumerator Tap(){
		SetTapAnimation();
		while(anime.CurrentAnimation.isPlaying){
			yield return null;
		}
		
		StartCoroutine(Loop());
	}
	
	private void SetIdleAnimation(){
		// An x of exactly 0 counts as left, and a y of 0 counts as front.
		if(direction.x > 0){
			anime.CurrentAnimeNo = direction.y > 0 ? CharaAnimeManager.AnimeNo.IDLE_BACK_R : CharaAnimeManager.AnimeNo.IDLE_FRONT_R;
		}
		else{
			anime.CurrentAnimeNo = direction.y > 0 ? CharaAnimeManager.AnimeNo.IDLE_BACK_L : CharaAnimeManager.AnimeNo.IDLE_FRONT_L;
		}
	}
	
	private void SetMoveAnimation(){
		if(direction.x > 0){
			anime.CurrentAnimeNo = direction.y > 0 ? CharaAnimeManager.AnimeNo.WALK_BACK_R : CharaAnimeManager.AnimeNo.WALK_FRONT_R;
		}
		else{
			anime.CurrentAnimeNo = direction.y > 0 ? CharaAnimeManager.AnimeNo.WALK_BACK_L : CharaAnimeManager.AnimeNo.WALK_FRONT_L;
		}
	}
	
	private void SetTapAnimation(){
		if(direction.x > 0){
			anime.CurrentAnimeNo = CharaAnimeManager.AnimeNo.ACT_R;
		}
		else{
			anime.CurrentAnimeNo = CharaAnimeManager.AnimeNo.ACT_L;
		}
	}
}
