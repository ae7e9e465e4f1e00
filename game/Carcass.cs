/*
 * Tracks how much food is left on a carcass, shows it as body texture and animation stages, and
 * sinks the carcass into the ground and removes it once empty. Eating goes through Eat or
 * EatAndCreditPhysiology, which lower foodPoints locally, update the stage, and with networking on
 * send the amount eaten to other peers through ReduceNetworkPoints, which repeats the same steps
 * there. Reaching zero starts Vanish, which ends in RemoveFromScene; online that goes through the
 * buffered DestroyGameObjects RPC. Sinking happens only when vanishDestroyGO is assigned.
 */
using UnityEngine;
using System.Collections;

public class Carcass:MonoBehaviour {
	public float maxFoodPoints = 100;
	public float foodPoints = 100;

	public GameObject bodyRenderer;
	public string[] bodyTextureNames;
	public GameObject animationObject;
	public string[] animationStageNames;
	/// <summary>
	/// An animation plays only when the stage index drops below the last one played; starting at 4
	/// lets stage indices 0 to 3 play.
	/// </summary>
	int lastPlayedIndex = 4;
	
	public float vanishDuration = 2.5f; //the duration that the wolfkill is vanishing into the earth
	public float vanishDepth = 2f; //how far the wolfkill heads into the ground
	public GameObject vanishDestroyGO;
	
	public bool vanishing = false;
	bool firstBite = true;
	bool destroyCalled;

	public void Start() {
		if (foodPoints > 0) {
			StartCoroutine(SetTexture());
		}
		else {
			// A carcass that starts with no food is removed at once, with its root as the object
			// to destroy.
			vanishDestroyGO = transform.root.gameObject;
			RemoveFromScene();
		}
	}
	
	public void OnBitten(Transform sender) {
		if (firstBite) {
			MissionFSM.main.RegisterEvent(MissionFSM.Event.CarcassBitten);
			firstBite = false;
		}
	}

	public void SetFoodPoints(float fp) {
		foodPoints = fp;
		if (NetworkController.main.doNetworking) networkView.RPC("SetNetworkPoints", RPCMode.OthersBuffered, networkView.viewID, foodPoints);
	}
	
	[RPC]
	public void SetNetworkPoints(NetworkViewID vid, float fp) {
		if (vid == networkView.viewID) {
			foodPoints = fp;
		}
	}
	
	[RPC]
	public void ReduceNetworkPoints(NetworkViewID vid, float fp) {
		if (vid == networkView.viewID) {
			foodPoints = Mathf.Max(foodPoints - fp, 0);
			if (foodPoints <= 0 && !vanishing) StartCoroutine(Vanish());
			
			//adjust texture
			StartCoroutine(SetTexture());
		}
	}
	
	//if not online all phyiology crediting happens here
	public void EatAndCreditPhysiology(object args) {
		if (vanishing == true) return;
		IList argList = (IList) args;
		// Both amounts are per-second rates scaled by frame time; the list holds rate, eater and
		// credit in that order.
		float fpToTake = System.Convert.ToSingle(argList[0]) * Time.deltaTime;
		GameObject eater = (GameObject)argList[1];
		float physioCredit = System.Convert.ToSingle(argList[2]) * Time.deltaTime;

		foodPoints = Mathf.Max(foodPoints - fpToTake, 0);
		if (foodPoints <= 0) StartCoroutine(Vanish());
		
		//adjust texture
		StartCoroutine(SetTexture());
			
		//physio crediting below
		Physiology eaterPhysio = (Physiology) eater.GetComponent(typeof(Physiology));
		// A full-health eater recovers by the credit amount, otherwise by the food it took.
		if (eaterPhysio.isFullHealth()) eaterPhysio.Recover(physioCredit);
		else eaterPhysio.Recover(fpToTake);
		
		if (NetworkController.main.doNetworking) networkView.RPC("ReduceNetworkPoints", RPCMode.OthersBuffered, networkView.viewID, fpToTake);
	}
	
	public void Eat(float fp) {
		foodPoints = Mathf.Max(foodPoints - fp, 0);
		if (foodPoints <= 0 && !vanishing) StartCoroutine(Vanish());
		
		//adjust texture
		StartCoroutine(SetTexture());
		
		if (NetworkController.main.doNetworking) networkView.RPC("ReduceNetworkPoints", RPCMode.OthersBuffered, networkView.viewID, fp);
	}
	
	public IEnumerator SetTexture() {
		if (bodyRenderer && bodyTextureNames != null && foodPoints != maxFoodPoints) {
			// Example: with four textures and maxFoodPoints 100, 60 points gives 60*4/100-0.5 =
			// 1.9, truncated to stage 1; at 0 points, -0.5 truncates to stage 0.
			int stageIndex = (int) (foodPoints * bodyTextureNames.Length / maxFoodPoints - 0.5f);
			bodyRenderer.renderer.material.mainTexture = (Texture) Resources.Load(bodyTextureNames[stageIndex]);
			
			//body movement animation
			if (animationStageNames!=null && animationStageNames.Length > 0 && lastPlayedIndex > stageIndex) {
				lastPlayedIndex = stageIndex;
				animationObject.animation[animationStageNames[stageIndex]].wrapMode = WrapMode.Once;
				animationObject.animation.Play(animationStageNames[stageIndex]);
				yield return new WaitForSeconds(animationObject.animation.clip.length);
			}
		}
	}
	
	public IEnumerator Vanish() {
		if (vanishDestroyGO) {
			vanishing = true;
			float origY = vanishDestroyGO.transform.position.y;
			float time = 0;
			while (time < vanishDuration) {
				// With duration 2.5 and depth 2, the object is 1 unit lower after 1.25 seconds.
				float y = Mathf.Lerp(origY, origY - vanishDepth, time / vanishDuration);
				Vector3 pos = vanishDestroyGO.transform.position;
				pos.y = y;
				vanishDestroyGO.transform.position = pos;
				yield return null;
				time += Time.deltaTime;
			}
			RemoveFromScene();
		}
	}

	[RPC]
	public void DestroyGameObjects(NetworkViewID vid) {
		// destroyCalled stops repeated or buffered calls from destroying the objects a second
		// time.
		if (vid == networkView.viewID && !destroyCalled) {
			destroyCalled = true;
			Network.Destroy(gameObject);
			Destroy(vanishDestroyGO.transform.root.gameObject);
		}
	}

	public void RemoveFromScene() {
		// Online the RPC goes to all peers, this one included; offline the root is destroyed
		// directly.
		if (NetworkController.main.doNetworking && !destroyCalled) networkView.RPC("DestroyGameObjects", RPCMode.AllBuffered, networkView.viewID);
		else if (!NetworkController.main.doNetworking) Destroy(vanishDestroyGO.transform.root.gameObject);
	}

	public float getLifebarValue () {
		return foodPoints / maxFoodPoints;
	}
}
