/*
 * Wires the shadow-projection pieces under this object to a target creature once, on Awake. The
 * creature's skinned mesh becomes the light-direction and draw target, a camera is assigned for
 * view clipping, the projector's constraint follows the creature's Pelvis bone, and the mesh
 * filter's constraint follows the projector. Each missing piece is reported with an error log
 * while the remaining steps still run.
 */
using UnityEngine;



[DisallowMultipleComponent]
public class DinoShadowProjector : MonoBehaviour {

	public GameObject targetDinoGO;
	
	private void Awake() {
		Initialze();
	}

	void Initialze() {
		
		// Without a target creature nothing is wired and no error is logged.
		if(targetDinoGO == null)
		{
			return;
		}
		var sm = targetDinoGO.GetComponentInChildren<SkinnedMeshRenderer>();
		
		var tDirection = GetComponentInChildren<TransformBasedLightDirection>();
		if(tDirection != null && sm != null){
			// The mesh moves onto the named layer only when both the light-direction component and
			// the mesh exist.
			sm.gameObject.layer = LayerMask.NameToLayer("Dinos");
			tDirection.target = sm.gameObject;
			tDirection.ForceApply();
		}else{
			Debug.LogError("TransformBasedLightDirection NOT SET");
		}
		var shadowRenderer = GetComponentInChildren<DynamicShadowProjector.ShadowTextureRenderer>();
		var vCam = FindObjectOfType<TALROVANCamRig>();
		// Prefers the camera inside an TALROVANCamRig and falls back to Camera.main.
		var cam = (vCam != null)? vCam.GetComponentInChildren<Camera>() : Camera.main;
		if(shadowRenderer != null && cam != null){
			shadowRenderer.camerasForViewClipTest = new Camera[]{cam};
		}else{
			Debug.LogError("CLIPPING CAMERA NOT SET");
		}
		
		
		var drawer = GetComponentInChildren<DynamicShadowProjector.DrawTargetObject>();
		if(drawer != null && sm != null){
			drawer.target = sm.transform;
		}else{
			Debug.LogError("RENDER TARGET NOT SET");
		}
		/// setup projector
		var pj = GetComponentInChildren<Projector>();
		var pelvis = targetDinoGO.transform.SearchChild("Pelvis", true, false, true);
		if(pj != null){
		var projectorParentConstraint = pj.GetComponent<ParentConstraint>();
			if(pelvis != null && projectorParentConstraint != null){
				projectorParentConstraint.parent = pelvis;
			}else{
				Debug.LogError("PROJECOTR PARENT NOT SET: " + pelvis);
			}
		/// setup mesh filter
		var mf = GetComponent<MeshFilter>();
			if(mf != null && pj != null){
				var meshFilterParentConstraint = mf.GetComponent<ParentConstraint>();
				if(meshFilterParentConstraint != null) {
					meshFilterParentConstraint.parent = pj.transform;
				}
			}
			
		}else{
			Debug.LogError("PROJECOTR NOT FOUND");
		}
	}
}
