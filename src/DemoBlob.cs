/*
 * Moves a displayed blob between positions supplied from outside. Each Tick stores the newest
 * position, turns the blob toward its horizontal movement and restarts the interpolation, and
 * Update then slides the blob from the previous position to the newest one. LateUpdate pins the
 * shadow and the name label near the ground.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class DemoBlob : MonoBehaviour {
	
	public GameObject nameDisplayPrefab;
	public Material greenMat;
	public Material yellowMat;
	
	private Transform shadowPlane;
	private Vector3 lastPos = Vector3.zero;
	private Vector3 curPos = Vector3.zero;
	private float interpol = 0;
	private Transform nameDisplay;
	private TextMesh nameDisplayText;
	private Renderer rndr;

		
	public void Start() {
		shadowPlane = transform.Find("shadowPlane");
		if(nameDisplayPrefab!=null) {
			GameObject display = (GameObject) Instantiate(nameDisplayPrefab, transform.position, Quaternion.identity);
			nameDisplayText = (TextMesh)display.GetComponentInChildren(typeof(TextMesh));
			nameDisplay = display.transform;
			nameDisplay.parent = transform;
			nameDisplayText.text = transform.name;
		}
		
		Transform spine = transform.Find("spine");
	    if (!spine)
	    	return;
	    
	    rndr = spine.renderer;
	}

	public void Tick( Vector3 newPos ) {
		lastPos = curPos;
		curPos = newPos;
		
		//check Rotation	
		Vector3 moveDir = curPos - lastPos;
		moveDir.y = 0;
		if(moveDir!=Vector3.zero) transform.rotation = Quaternion.LookRotation(moveDir);
		
		interpol = 0;
	}
	
	public void SetTeam(int team) {
		if (team == 0) {
			rndr.material = yellowMat;
	    } else {
		    rndr.material = greenMat;
		}
	}
	
	public IEnumerator FindBallShadow() {
		yield return null;
		
		// One frame after starting, this takes over the scene's ballShadow object, so LateUpdate
		// then moves that shadow instead of the blob's own.
		shadowPlane =  GameObject.Find("ballShadow").transform;
		shadowPlane.localScale = new Vector3( 3, 0, 3);
		
		yield break;
	}
	
	//Update is called once per frame
	public void Update() {
		// Dividing interpol by the buffer interval gives a fraction of that interval. With
		// bufferPerSecond 10, the blob reaches curPos 0.1 seconds after Tick, and Slerp holds it
		// there until the next Tick.
		transform.position = Vector3.Slerp(lastPos, curPos, interpol/(1f/Global.bufferPerSecond));
		interpol+= Time.deltaTime;
	}

	public void LateUpdate() {
		if(shadowPlane!=null) {
			if(transform.position.y > -1) {
				shadowPlane.position = transform.position;
				shadowPlane.position = new Vector3(shadowPlane.position.x, 0.025f, shadowPlane.position.z);
			} else {
				// Below a height of -1 the shadow is parked far under the field instead of
				// following the blob.
				shadowPlane.position = new Vector3(shadowPlane.position.x, -1000, shadowPlane.position.z);
			}
		}
		
		if(nameDisplay!=null) {
			nameDisplay.rotation = Quaternion.identity;
			nameDisplay.position = new Vector3(nameDisplay.position.x, 0.03f, nameDisplay.position.z);
		}
	}
}
