/*
 * Animates per-vertex mesh colors. Every `time` seconds, a coroutine picks a target color for each
 * vertex, and Update eases the current colors toward those targets and writes them to the mesh.
 * StartEffect can also spawn a light as a child. StopEffect stops picking new targets, sets every
 * target to white and shrinks and destroys the light.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class GradientEffect : MonoBehaviour {

	private GameObject current_light;
	public bool start_on_awake;

	private MeshFilter mesh_filter;

	public Color[] colors;
	private Color[] new_colors;
	private bool run_effect;

	private float max_boundary;
	private float min_boundary;

	private float time;

	private void Awake () {
		time = 0.25f;
		min_boundary = 0.45f;
		mesh_filter = this.GetComponent<MeshFilter> ();
		// Both arrays are sized to the vertex count. colors starts as default Color (0, 0, 0, 0),
		// so vertices blend in from transparent black.
		new_colors = new Color[mesh_filter.mesh.vertexCount];
		colors = new Color[mesh_filter.mesh.vertexCount];
		// Makes sure a GameObject named Lights exists in the scene.
		if(!GameObject.Find("Lights")){
			GameObject lights = new GameObject ();
			lights.name = "Lights";
		}

		if (start_on_awake) {
			StartEffect ();
		}
	}

	public void StartEffect(bool with_light = false){
		if(with_light){
			GameObject prefab = Resources.Load ("Prefabs/Detalles/Light", typeof(GameObject)) as GameObject;
			// Places the light half a unit forward of this object.
			current_light = Instantiate (prefab, transform.position + 0.50f * Vector3.forward, Quaternion.identity);
			current_light.name = "Light";
			current_light.transform.parent = transform;
		}

		if(!GetComponent<MeshRenderer>().enabled){
			GetComponent<MeshRenderer>().enabled = true;
		}

		run_effect = true;
		StartCoroutine ("ChangeColors");
	}

	public void StopEffect(){
		StopCoroutine ("ChangeColors");
		if(current_light){
			current_light.transform.DOScale (0f, 1f).OnComplete (DestroyLight);
		}

		// run_effect stays true, so Update keeps blending every vertex toward white.
		for (int i = 0; i < mesh_filter.mesh.vertexCount; i++) {
			new_colors [i] = Color.white;
		}
	}

	void DestroyLight(){
		Destroy (current_light);
	}

	IEnumerator ChangeColors(){
		while (run_effect) {
			for (int d = 0; d < mesh_filter.mesh.vertexCount; d++) {
				// The integer Range excludes its upper bound, giving 0, 1 or 2: the channel set to
				// full while the other two stay between 0.15 and min_boundary.
				int random_color = UnityEngine.Random.Range (0, 3);

				float r = 0f;
				float g = 0f;
				float b = 0f;

				switch(random_color){
				case 0:
					r = 1f;
					g = UnityEngine.Random.Range (0.15f, min_boundary);
					b = UnityEngine.Random.Range (0.15f, min_boundary);
					break;
				case 1:
					r = UnityEngine.Random.Range (0.15f, min_boundary);
					g = 1f;
					b = UnityEngine.Random.Range (0.15f, min_boundary);
					break;
				case 2:
					r = UnityEngine.Random.Range (0.15f, min_boundary);
					g = UnityEngine.Random.Range (0.15f, min_boundary);
					b = 1f;
					break;
				}

				Color new_col = new Color (r, g, b);
				new_colors [d] = new_col;
			}

			yield return new WaitForSeconds (time);
		}
	}

	void Update(){
		if(run_effect){
			for (int i = 0; i < mesh_filter.mesh.vertexCount; i++) {
				// The factor 2.5 × deltaTime is about 0.042 at 60 fps, so each frame covers
				// roughly 4% of the remaining distance.
				colors [i] = Color.Lerp(colors[i], new_colors[i], 2.50f * Time.deltaTime);
			}

			mesh_filter.mesh.colors = colors;
		}
	}

}
